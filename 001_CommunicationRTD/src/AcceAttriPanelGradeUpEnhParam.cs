/*
 * Adds the record's num_01, num_02 and num_03 to the equipment as life, attack and heal
 * enhancements, and num_04 as the attribute panel grade-up.
 */
using UnityEngine;

/// <summary>
/// 属性ステータス所持パネル強化
/// HPパネルアップ×N% HPパネルアップ×N% HPパネルアップ×N% 所持パネル強化
/// パラメータ(HPアップ、こうげきアップ、かいふくアップ、所持パネル強化)
/// </summary>
public class AcceAttriPanelGradeUpEnhParam : AccessoryBase
{
	public override void CalcFixedParams(AccessoryEquipment ae)
	{
		ae.AddLifeEnhance(m_AcceMaster.num_01);
		ae.AddAtkEnhance(m_AcceMaster.num_02);
		ae.AddHealEnhance(m_AcceMaster.num_03);
		ae.AddAttriPanelGradeUp(m_AcceMaster.num_04);
	}
}
