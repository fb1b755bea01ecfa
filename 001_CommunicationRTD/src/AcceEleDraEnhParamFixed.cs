/*
 * Adds num_01 to num_03 as life, attack and heal enhancements, then applies num_04 twice.
 */
using UnityEngine;

/// <summary>
/// 属性ステータスドラゴン強化
/// HPパネルアップ×N% HPパネルアップ×N% HPパネルアップ×N% ドラゴン+N% 指定属性+N%
/// パラメータ(HPアップ、こうげきアップ、かいふくアップ、ドラゴンアップ、属性アップ)
/// </summary>
public class AcceEleDraEnhParamFixed : AccessoryBase
{
	public override void CalcFixedParams(AccessoryEquipment ae)
	{
		ae.AddLifeEnhance(m_AcceMaster.num_01);
		ae.AddAtkEnhance(m_AcceMaster.num_02);
		ae.AddHealEnhance(m_AcceMaster.num_03);
		ae.AddDragonEnhance(m_AcceMaster.num_04);
		// The same num_04 feeds both this and the dragon enhancement above.
		ae.AddElementEnhance((int)m_AcceMaster.attribute, m_AcceMaster.num_04);
	}
}
