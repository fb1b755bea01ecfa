using UnityEngine;

/// <summary>
/// A unit's icon with its level, as the sell and get-unit dialogs list them. Bonus is the label
/// for the unit's bonus points; the dialogs fill or hide it after InitIcon.
/// </summary>
public class SellUnitIcon : MonoBehaviour
{
	public UISprite Icon;
	public UILabel Level;
	public UILabel Bonus;

	public void InitIcon(MasterDataRTD.UnitData unit)
	{
		gameObject.SetActiveRecursively(true);
		if (unit == null || unit.master == null)
		{
			if (Icon != null)
			{
				Singleton<UnitIconManager>.Instance.SetUpUnitIconSprite(Icon, MasterDataRTD.UnitMaster.EMPTY_ICON);
			}
			if (Level != null)
			{
				Level.text = string.Empty;
			}
			return;
		}
		if (Icon != null)
		{
			Singleton<UnitIconManager>.Instance.SetUpUnitIconSprite(Icon, unit.master.GetIconSpriteName());
		}
		if (Level != null)
		{
			Level.text = GameText.Get("UT_LV") + unit.level;
		}
	}
}
