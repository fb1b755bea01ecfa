/*
 * Shows the unit a harvest gave. The unit is stored before the base open because Open reads it to
 * fill the name and icon.
 */
using UnityEngine;

/// <summary>
/// 収穫の結果。手に入れたユニットを見せる。
/// </summary>
public class UIDialogChibiHarvest : UIDialogBase
{
	[SerializeField]
	private UILabel m_UnitName;			// 手に入れたユニットの名前
	[SerializeField]
	private UISprite m_UnitIcon;		// 手に入れたユニットのアイコン

	private MasterDataRTD.UnitMaster m_Unit;

	/// <summary>
	/// 開く
	/// </summary>
	/// <param name="unit">手に入れたユニット</param>
	public void DialogOpen(MasterDataRTD.UnitMaster unit)
	{
		// A null unit, or a dialog that is not closed, leaves it untouched, so m_Unit never
		// changes while shown.
		if (null == unit || IsStatus() != eDialogState.NONE)
		{
			return;
		}
		m_Unit = unit;
		base.DialogOpen();
	}

	protected override void Open()
	{
		if (null != m_UnitName)
		{
			m_UnitName.text = m_Unit.name;
		}
		if (null != m_UnitIcon && null != Singleton<UnitIconManager>.Instance)
		{
			Singleton<UnitIconManager>.Instance.SetUpUnitIconSprite(m_UnitIcon, m_Unit.icon_name);
		}
	}

	public void OnButton_Close()
	{
		if (IsStatus() != eDialogState.SHOW)
		{
			return;
		}
		SoundManager.Instance.PlaySE(SoundManager.SEID.SEIDButtonOK);
		CloseRequest();
	}
}
