/*
 * Adds num_01 to num_03 as life, attack and heal enhancements, then adds their scale values.
 */
using UnityEngine;

/// <summary>
/// ステータス倍層強化
/// パラメータ(HPアップ、こうげきアップ、かいふくアップ、命倍層、攻倍層、回倍層)
/// </summary>
public class AcceEnhanceDoublingEnhParam : AccessoryBase
{
	public override void CalcFixedParams(AccessoryEquipment ae)
	{
		ae.AddLifeEnhance(m_AcceMaster.num_01);
		ae.AddAtkEnhance(m_AcceMaster.num_02);
		ae.AddHealEnhance(m_AcceMaster.num_03);
		// The three scales come from attribute, su_a1 and style, not from num_ fields.
		ae.AddLifeEnhanceScale(m_AcceMaster.attribute);
		ae.AddAtkEnhanceScale(m_AcceMaster.su_a1);
		ae.AddHealEnhanceScale(m_AcceMaster.style);
	}
}
