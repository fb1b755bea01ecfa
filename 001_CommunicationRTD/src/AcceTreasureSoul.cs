/*
 * Empty override, so this accessory adds no fixed parameters at all.
 */
using UnityEngine;

/// <summary>
/// パネルを[指定秒数]長く留まらせる(ただし、大砲パネルは伸びない)
/// </summary>
public class AcceTreasureSoul : AccessoryBase
{
	public override void CalcFixedParams(AccessoryEquipment ae)
	{
	}
}
