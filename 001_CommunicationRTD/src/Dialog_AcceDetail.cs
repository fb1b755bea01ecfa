/*
 * Shows an accessory's name, detail and icon, and records in m_ClickButton which of three buttons
 * closed it: Button1 from ClickConvUnit, Button2 from ClickSellAcce, Cancel from ClickClose. Open
 * raises the dialog collider and resets m_ClickButton to None and m_isClose to false. Disable
 * lowers the collider.
 */
using UnityEngine;

public sealed class Dialog_AcceDetail : UniqueDialog
{
	public UILabel m_LabelAcceName;
	public UILabel m_LabelAcceDetail;
	public UISprite m_AcceIcon;
	public DlgButton m_ClickButton;
	public bool m_isClose;

	public void Open(MasterDataRTD.AccessoryData acceData)
	{
		this.Open();
		ResidentManager.SetDialogCollider(true);
		MasterDataRTD.AccessoryMaster master = acceData.master;
		// With a null master, the labels and icon keep whatever they showed the last time the
		// dialog was used.
		if (master != null)
		{
			this.m_LabelAcceName.text = master.name;
			this.m_LabelAcceDetail.text = master.detail;
			string acceIconName = master.GetAcceIconName();
			Singleton<AccessoryIconManager>.Instance.SetUpAccessoryIconSprite(this.m_AcceIcon, acceIconName);
		}
		this.m_ClickButton = DlgButton.None;
		this.m_isClose = false;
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

	public void ClickConvUnit()
	{
		// The animation check means a second tap during the close animation cannot overwrite the
		// button already recorded.
		if (!base.animation.isPlaying)
		{
			Singleton<SoundManager>.Instance.PlaySE(SoundManager.SEID.SEIDButtonOK);
			this.m_ClickButton = DlgButton.Button1;
			this.Close();
		}
	}

	public void ClickSellAcce()
	{
		if (!base.animation.isPlaying)
		{
			Singleton<SoundManager>.Instance.PlaySE(SoundManager.SEID.SEIDButtonOK);
			this.m_ClickButton = DlgButton.Button2;
			this.Close();
		}
	}

	public void ClickClose()
	{
		if (!base.animation.isPlaying)
		{
			Singleton<SoundManager>.Instance.PlaySE(SoundManager.SEID.SEIDButtonOK);
			this.m_ClickButton = DlgButton.Cancel;
			this.Close();
		}
	}
}
