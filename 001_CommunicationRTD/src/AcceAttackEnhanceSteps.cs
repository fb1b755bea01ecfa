/*
 * Empty override, so this accessory adds no fixed parameters to the equipment.
 */
using UnityEngine;

/// <summary>
/// 鼓舞時の攻撃力[指定割合]代わりに継続ターン数が１延びる
/// </summary>
public class AcceAttackEnhanceSteps : AccessoryBase
{
	public override void CalcFixedParams(AccessoryEquipment ae)
	{
	}
}
