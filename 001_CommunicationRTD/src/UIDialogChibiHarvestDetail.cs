/*
 * Asks whether to harvest a waiting chibi and shows the unit it would become. DialogOpen stores
 * both before the base open fills the labels. Each button only records the choice and starts
 * closing; Hide, after the close animation, releases the touch wait and requests the harvest if it
 * was chosen.
 */
using UnityEngine;

/// <summary>
/// 収穫の確認。ちびしろがどのユニットになるかを見せ、「収穫する」なら閉じた後に収穫を始める。
/// ちびしろはステータス画面から会話待ちのまま渡され、やめたときはここで解放する。
/// </summary>
public class UIDialogChibiHarvestDetail : UIDialogBase
{
	[SerializeField]
	private UILabel m_UnitName;			// なるユニットの名前
	[SerializeField]
	private UISprite m_UnitIcon;		// なるユニットのアイコン

	private ChibiAI m_SelectedAI;
	private MasterDataRTD.UnitMaster m_Unit;
	private bool m_Harvest;				// 収穫するが選ばれた

	/// <summary>
	/// 開く
	/// </summary>
	/// <param name="ai">収穫するちびしろ(会話待ち)</param>
	/// <param name="unit">なるユニット(無ければnull)</param>
	public void DialogOpen(ChibiAI ai, MasterDataRTD.UnitMaster unit)
	{
		if (null == ai || IsStatus() != eDialogState.NONE)
		{
			return;
		}
		m_SelectedAI = ai;
		m_Unit = unit;
		m_Harvest = false;
		base.DialogOpen();
	}

	protected override void Open()
	{
		if (null != m_UnitName)
		{
			m_UnitName.text = (null != m_Unit) ? m_Unit.name : "";
		}
		if (null != m_UnitIcon)
		{
			// With no unit the icon hides and the name is empty, yet Harvest still works and
			// passes a null unit on.
			m_UnitIcon.gameObject.SetActive(null != m_Unit);
			if (null != m_Unit && null != Singleton<UnitIconManager>.Instance)
			{
				Singleton<UnitIconManager>.Instance.SetUpUnitIconSprite(m_UnitIcon, m_Unit.icon_name);
			}
		}
	}

	/// <summary>
	/// 閉じた後に、選ばれた方を行う
	/// </summary>
	protected override void Hide()
	{
		// The chibi is taken and cleared first, so the release and the request run once per
		// opening.
		ChibiAI ai = m_SelectedAI;
		m_SelectedAI = null;
		if (null == ai)
		{
			return;
		}

		// 会話待ちを解いてから収穫する
		ai.SetTouchWait(false);
		if (m_Harvest)
		{
			SceneYorishiroTree.RequestHarvest(ai, m_Unit);
		}
	}

	public void OnButton_Harvest()
	{
		if (IsStatus() != eDialogState.SHOW || m_Harvest)
		{
			return;
		}
		SoundManager.Instance.PlaySE(SoundManager.SEID.SEIDButtonOK);
		m_Harvest = true;
		CloseRequest();
	}

	public void OnButton_Close()
	{
		if (IsStatus() != eDialogState.SHOW || m_Harvest)
		{
			return;
		}
		SoundManager.Instance.PlaySE(SoundManager.SEID.SEIDButtonOK);
		CloseRequest();
	}
}
