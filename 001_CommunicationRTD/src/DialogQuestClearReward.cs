using UnityEngine;

/// <summary>
/// Shows one present a cleared quest gave (present type 1 money, 2 friend points, 3 and 5 stones,
/// 4 a unit). The result screen opens it, waits for IsClosed after the player's OK, and hides it.
/// </summary>
public class DialogQuestClearReward : AnimatedDialog
{
	public UILabel m_LabelMessage;
	public UISprite m_UnitIcon;

	public void Open(int presentType, int param0, int param1)
	{
		gameObject.SetActiveRecursively(true);
		ResidentManager.SetDialogCollider(true);
		string key;
		switch (presentType)
		{
		case 1:
			key = "DLG_PRESENT_UN1";
			break;
		case 2:
			key = "DLG_PRESENT_UN3";
			break;
		case 4:
			key = "DLG_PRESENT_UN4";
			break;
		default:
			key = "DLG_PRESENT_UN2";
			break;
		}
		if (m_LabelMessage != null)
		{
			m_LabelMessage.text = string.Format(GameText.Get(key), param0);
		}
		// A unit present (unit id in param0, level in param1) also shows the unit's icon.
		if (m_UnitIcon != null)
		{
			MasterDataRTD.UnitMaster unitMaster = (presentType == 4) ? ClientData.GetUnitMasterRecord(param0) : null;
			m_UnitIcon.enabled = (unitMaster != null);
			if (unitMaster != null)
			{
				Singleton<UnitIconManager>.Instance.SetUpUnitIconSprite(m_UnitIcon, unitMaster.GetIconSpriteName());
			}
		}
		PlayOpen();
	}
}
