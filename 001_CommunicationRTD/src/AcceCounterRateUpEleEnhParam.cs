/*
 * Adds num_01 to num_03 as life, attack and heal enhancements and num_04 for the record's
 * attribute.
 */
using UnityEngine;

/// <summary>
/// 属性ステータスカウンター発動確率アップ
/// HPパネルアップ×N% HPパネルアップ×N% HPパネルアップ×N% 指定属性+N%
/// パラメータ(HPアップ、こうげきアップ、かいふくアップ、属性アップ、カウンター発動確率)
/// </summary>
public class AcceCounterRateUpEleEnhParam : AccessoryBase
{
	public override void CalcFixedParams(AccessoryEquipment ae)
	{
		ae.AddLifeEnhance(m_AcceMaster.num_01);
		ae.AddAtkEnhance(m_AcceMaster.num_02);
		ae.AddHealEnhance(m_AcceMaster.num_03);
		ae.AddElementEnhance((int)m_AcceMaster.attribute, m_AcceMaster.num_04);
		// The counter rate is read from su_a1 because num_04 already holds the attribute bonus.
		ae.AddCounterRate(m_AcceMaster.su_a1);
	}
}
