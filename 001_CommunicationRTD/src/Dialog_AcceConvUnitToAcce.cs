/*
 * Shows a confirmation dialog for turning a unit into its accessory, filling the labels and icons
 * from the accessory master found by the unit's master id. The player's answer is reported through
 * two public flags. Open must run first: it raises the shared dialog collider and clears both
 * flags. Close sets m_isClose, and Disable lowers the collider again. A caller can poll m_isClose
 * and then read m_isConvert to learn which button closed the dialog.
 */
using UnityEngine;

public sealed class Dialog_AcceConvUnitToAcce : UniqueDialog
{
	public UILabel m_LabelAccessoryName;
	public UILabel m_LabelAccessoryDetail;
	public UILabel m_LabelAccessoryPrice;
	public UILabel m_LabelAccessoryInfo;
	public UISprite m_ConvUnitIcon;
	public UISprite m_ConvAcceIcon;
	public bool m_isClose;
	public bool m_isConvert;

	public void Open(MasterDataRTD.UnitData unitData)
	{
		this.Open();
		ResidentManager.SetDialogCollider(true);
		// The lookup is keyed by the unit's master id. When it returns null, all four labels are
		// blanked, but the unit icon is still set and the accessory icon keeps whatever sprite it
		// showed before.
		MasterDataRTD.AccessoryMaster accessoryMaster = ClientData.GetAccessoryMaster(unitData.master.id);
		string iconSpriteName = unitData.master.GetIconSpriteName();
		Singleton<UnitIconManager>.Instance.SetUpUnitIconSprite(this.m_ConvUnitIcon, iconSpriteName);
		if (accessoryMaster != null)
		{
			this.m_LabelAccessoryName.text = accessoryMaster.name;
			this.m_LabelAccessoryDetail.text = accessoryMaster.detail;
			// The conversion money is comma-formatted first and then placed into the localized
			// check text.
			this.m_LabelAccessoryPrice.text = string.Format(GameText.Get("DLG_ACCE_CONV_CHECK_01"), Util.GetCommnaFormatString(accessoryMaster.conv_money));
			this.m_LabelAccessoryInfo.text = GameText.Get("DLG_ACCE_CONV_CHECK_02");
			iconSpriteName = accessoryMaster.GetAcceIconName();
			Singleton<AccessoryIconManager>.Instance.SetUpAccessoryIconSprite(this.m_ConvAcceIcon, iconSpriteName);
		}
		else
		{
			this.m_LabelAccessoryName.text = string.Empty;
			this.m_LabelAccessoryDetail.text = string.Empty;
			this.m_LabelAccessoryPrice.text = string.Empty;
			this.m_LabelAccessoryInfo.text = string.Empty;
		}
		// Both flags are cleared on every open, so a result left over from an earlier use is never
		// read as the new answer.
		this.m_isClose = false;
		this.m_isConvert = false;
	}

	public override void Close()
	{
		base.Close();
		this.m_isClose = true;
	}

	public override void Disable()
	{
		base.Disable();
		ResidentManager.SetDialogCollider(false);
	}

	public void ClickOK()
	{
		// Taps are ignored while the open or close animation plays. Both buttons close the dialog
		// and differ only in the m_isConvert value they leave behind.
		if (!base.animation.isPlaying)
		{
			Singleton<SoundManager>.Instance.PlaySE(SoundManager.SEID.SEIDButtonOK);
			this.m_isConvert = true;
			this.Close();
		}
	}

	public void ClickCancel()
	{
		if (!base.animation.isPlaying)
		{
			Singleton<SoundManager>.Instance.PlaySE(SoundManager.SEID.SEIDButtonOK);
			this.m_isConvert = false;
			this.Close();
		}
	}
}
