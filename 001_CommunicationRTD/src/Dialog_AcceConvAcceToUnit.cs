using UnityEngine;

/// <summary>
/// Confirmation before turning an accessory back into the unit it came from; the caller polls
/// m_isClose and then reads m_isConvert to learn the choice.
/// </summary>
public sealed class Dialog_AcceConvAcceToUnit : UniqueDialog
{
	public UILabel m_LabelAccessoryName;
	public UILabel m_LabelUnitName;
	public UISprite m_ConvAcceIcon;
	public UISprite m_ConvUnitIcon;
	public bool m_isClose;
	public bool m_isConvert;

	public void Open(MasterDataRTD.AccessoryData acceData)
	{
		this.Open();
		ResidentManager.SetDialogCollider(true);
		// An accessory without master data shows the empty slot name; the unit is looked up by
		// the accessory's unit id.
		MasterDataRTD.AccessoryMaster accessoryMaster = acceData.master;
		if (accessoryMaster != null)
		{
			this.m_LabelAccessoryName.text = accessoryMaster.name;
			Singleton<AccessoryIconManager>.Instance.SetUpAccessoryIconSprite(this.m_ConvAcceIcon, accessoryMaster.GetAcceIconName());
		}
		else
		{
			this.m_LabelAccessoryName.text = GameText.Get("ACCE_EQUIP_NONE_SLOT_NAME");
		}
		MasterDataRTD.UnitMaster unitMaster = (acceData.u_master != null) ? acceData.u_master : ClientData.GetUnitMasterRecord(acceData.unit_id);
		if (unitMaster != null)
		{
			this.m_LabelUnitName.text = unitMaster.name;
			Singleton<UnitIconManager>.Instance.SetUpUnitIconSprite(this.m_ConvUnitIcon, unitMaster.GetIconSpriteName());
		}
		else
		{
			this.m_LabelUnitName.text = string.Empty;
		}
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
		// Clicks are ignored while the open or close animation plays, so one press cannot close
		// twice.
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
