/*
 * Adds the record's num_01 to the equipment's special attack grade-up.
 */
using UnityEngine;

/// <summary>
/// 奥義強化
/// </summary>
public class AcceSuperAttackGradeUp : AccessoryBase
{
	public override void CalcFixedParams(AccessoryEquipment ae)
	{
		ae.AddSpAttackGradeUp(m_AcceMaster.num_01);
	}
}
