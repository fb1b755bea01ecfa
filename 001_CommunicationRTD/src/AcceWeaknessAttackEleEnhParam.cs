/*
 * Adds num_01 to num_03 as life, attack and heal enhancements and num_04 for the record's
 * attribute.
 */
using UnityEngine;

/// <summary>
/// 属性ステータス弱点ダメージ強化
/// HPパネルアップ×N% HPパネルアップ×N% HPパネルアップ×N% 指定属性+N%
/// パラメータ(HPアップ、こうげきアップ、かいふくアップ、属性アップ、弱点ダメージアップ)
/// </summary>
public class AcceWeaknessAttackEleEnhParam : AccessoryBase
{
	public override void CalcFixedParams(AccessoryEquipment ae)
	{
		ae.AddLifeEnhance(m_AcceMaster.num_01);
		ae.AddAtkEnhance(m_AcceMaster.num_02);
		ae.AddHealEnhance(m_AcceMaster.num_03);
		ae.AddElementEnhance((int)m_AcceMaster.attribute, m_AcceMaster.num_04);
		// The weakness bonus is read from su_a1 because num_04 already holds the attribute bonus.
		ae.AddWeaknessEnhance(m_AcceMaster.su_a1);
	}
}
