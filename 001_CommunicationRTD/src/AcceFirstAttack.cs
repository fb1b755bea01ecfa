/*
 * Adds the record's num_01 to the equipment's first-attack rate.
 */
using UnityEngine;

/// <summary>
/// 初撃ボーナス[指定倍]
/// </summary>
public class AcceFirstAttack : AccessoryBase
{
	public override void CalcFixedParams(AccessoryEquipment ae)
	{
		ae.AddFirstAtkRate(m_AcceMaster.num_01);
	}
}
