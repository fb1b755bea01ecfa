/*
 * Maps client-side unit enums and book colour numbers to the integer codes used on the server
 * side. ConvertServerToClient holds the matching reverse tables. Unknown inputs fall back to a
 * default instead of failing.
 */
using UnityEngine;

public class ConvertClientToServer : MonoBehaviour
{
	public static int ConvertAttribute(PlayerUnitData.UnitAttribute attribute)
	{
		switch (attribute)
		{
		case PlayerUnitData.UnitAttribute.NONE:
			return 1;
		case PlayerUnitData.UnitAttribute.FIRE:
			return 2;
		case PlayerUnitData.UnitAttribute.WATER:
			return 3;
		case PlayerUnitData.UnitAttribute.LIGHT:
			return 4;
		case PlayerUnitData.UnitAttribute.DARK:
			return 5;
		default:
			return 1;
		}
	}

	public static int ConvertClassToStyle(PlayerUnitData.Class cls)
	{
		switch (cls)
		{
		case PlayerUnitData.Class.KNIGHT:
			return 1;
		case PlayerUnitData.Class.LANCER:
			return 2;
		case PlayerUnitData.Class.ARCHER:
			return 3;
		case PlayerUnitData.Class.WIZARD:
			return 4;
		default:
			return 1;
		}
	}

	/// <summary>
	/// Book colours 1 to 6 map to 10 to 15, which is bookColor + 9. Any other value, 0 included,
	/// gives 15.
	/// </summary>
	public static int BookColorToUnitEnemySymbol(int bookColor)
	{
		switch (bookColor)
		{
		case 1:
			return 10;
		case 2:
			return 11;
		case 3:
			return 12;
		case 4:
			return 13;
		case 5:
			return 14;
		case 6:
			return 15;
		default:
			return 15;
		}
	}
}
