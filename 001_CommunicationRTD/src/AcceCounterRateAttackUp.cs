/*
 * Adds num_01 to the counter trigger rate and num_02 to counter attack enhancement.
 */
using UnityEngine;

/// <summary>
/// カウンター発動確率&カウンター威力アップ
/// パラメータ(割合、攻撃力増加)
/// </summary>
public class AcceCounterRateAttackUp : AccessoryBase
{
	public override void CalcFixedParams(AccessoryEquipment ae)
	{
		ae.AddCounterRate(m_AcceMaster.num_01);
		ae.AddCounterAtkEnhance(m_AcceMaster.num_02);
	}
}
