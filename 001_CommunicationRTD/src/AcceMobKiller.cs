/*
 * Adds the record's num_01 to the equipment's mob killer enhancement.
 */
using UnityEngine;

/// <summary>
/// モブキラーゼ
/// </summary>
public class AcceMobKiller : AccessoryBase
{
	public override void CalcFixedParams(AccessoryEquipment ae)
	{
		ae.AddMobKillerEnhance(m_AcceMaster.num_01);
	}
}
