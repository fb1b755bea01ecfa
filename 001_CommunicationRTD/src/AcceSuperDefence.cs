/*
 * Adds the record's num_01 to the equipment's special defence rate.
 */
using UnityEngine;

/// <summary>
/// 奥義ダメージ[指定%]プラス
/// </summary>
public class AcceSuperDefence : AccessoryBase
{
	public override void CalcFixedParams(AccessoryEquipment ae)
	{
		ae.AddSpDefenceRate(m_AcceMaster.num_01);
	}
}
