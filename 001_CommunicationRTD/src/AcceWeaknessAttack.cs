/*
 * Adds the record's num_01 to the equipment's weakness enhancement.
 */
using UnityEngine;

/// <summary>
/// 弱点[指定%]アップ
/// </summary>
public class AcceWeaknessAttack : AccessoryBase
{
	public override void CalcFixedParams(AccessoryEquipment ae)
	{
		ae.AddWeaknessEnhance(m_AcceMaster.num_01);
	}
}
