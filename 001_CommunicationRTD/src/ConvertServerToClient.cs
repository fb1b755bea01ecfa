/*
 * Maps integer codes back to client enums and book colour numbers, mirroring
 * ConvertClientToServer. Unrecognised codes fall back to NONE, KNIGHT, Sword or 0 instead of
 * throwing.
 */
using UnityEngine;

public class ConvertServerToClient : MonoBehaviour
{
	public static PlayerUnitData.UnitAttribute ConvertAttribute(int attribute)
	{
		PlayerUnitData.UnitAttribute result;
		switch (attribute)
		{
		case 1:
			result = PlayerUnitData.UnitAttribute.NONE;
			break;
		case 2:
			result = PlayerUnitData.UnitAttribute.FIRE;
			break;
		case 3:
			result = PlayerUnitData.UnitAttribute.WATER;
			break;
		case 4:
			result = PlayerUnitData.UnitAttribute.LIGHT;
			break;
		case 5:
			result = PlayerUnitData.UnitAttribute.DARK;
			break;
		default:
			result = PlayerUnitData.UnitAttribute.NONE;
			break;
		}
		return result;
	}

	public static PlayerUnitData.Class ConvertStyleToClass(int style)
	{
		switch (style)
		{
		case 1:
			return PlayerUnitData.Class.KNIGHT;
		case 2:
			return PlayerUnitData.Class.LANCER;
		case 3:
			return PlayerUnitData.Class.ARCHER;
		case 4:
			return PlayerUnitData.Class.WIZARD;
		default:
			return PlayerUnitData.Class.KNIGHT;
		}
	}

	/// <summary>
	/// Style codes 1 to 4 line up with ConvertStyleToClass. Code 5 adds Heal, which has no class
	/// case, so ConvertStyleToClass turns 5 into KNIGHT.
	/// </summary>
	public static GlobalDefines.PANEL_ACTION_CLASS ConvertStyleToPanelActionClass(int style)
	{
		switch (style)
		{
		case 1:
			return GlobalDefines.PANEL_ACTION_CLASS.Sword;
		case 2:
			return GlobalDefines.PANEL_ACTION_CLASS.Lance;
		case 3:
			return GlobalDefines.PANEL_ACTION_CLASS.Archer;
		case 4:
			return GlobalDefines.PANEL_ACTION_CLASS.Magic;
		case 5:
			return GlobalDefines.PANEL_ACTION_CLASS.Heal;
		default:
			return GlobalDefines.PANEL_ACTION_CLASS.Sword;
		}
	}

	/// <summary>
	/// This is the inverse of BookColorToUnitEnemySymbol for 10 to 15; for example, 12 gives 3.
	/// Unknown symbols return 0 here, while the forward map sends unknown colours to 15, so 0
	/// becomes 15 and comes back as 6.
	/// </summary>
	public static int UnitEnemySymbolToBookColor(int unitRank)
	{
		switch (unitRank)
		{
		case 10:
			return 1;
		case 11:
			return 2;
		case 12:
			return 3;
		case 13:
			return 4;
		case 14:
			return 5;
		case 15:
			return 6;
		default:
			return 0;
		}
	}
}
