/*
 * Adds the record's num_01 to the equipment's cut-in grade-up.
 */
using UnityEngine;

/// <summary>
/// カットイン強化
/// </summary>
public class AcceCutInGradeUp : AccessoryBase
{
	public override void CalcFixedParams(AccessoryEquipment ae)
	{
		ae.AddCutInGradeUp(m_AcceMaster.num_01);
	}
}
