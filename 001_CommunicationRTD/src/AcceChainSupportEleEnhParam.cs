/*
 * Passes num_01 to num_03 to the equipment as life, attack and heal enhancements, and num_04 as
 * enhancement for the element given by the record's attribute.
 */
using UnityEngine;

/// <summary>
/// 属性ステータスドラゴン強化(5連鎖以上)
/// HPパネルアップ×N% HPパネルアップ×N% HPパネルアップ×N% 指定属性+N%
/// パラメータ(HPアップ、こうげきアップ、かいふくアップ、属性アップ)
/// </summary>
public class AcceChainSupportEleEnhParam : AccessoryBase
{
	public override void CalcFixedParams(AccessoryEquipment ae)
	{
		ae.AddLifeEnhance(m_AcceMaster.num_01);
		ae.AddAtkEnhance(m_AcceMaster.num_02);
		ae.AddHealEnhance(m_AcceMaster.num_03);
		ae.AddElementEnhance((int)m_AcceMaster.attribute, m_AcceMaster.num_04);
	}
}
