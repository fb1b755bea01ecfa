/*
 * Adds num_01 to num_03 as fixed life, attack and heal enhancements, and num_04 as enhancement for
 * the record's attribute.
 */
using UnityEngine;

/// <summary>
/// 所持パネル [指定値%] アップ
/// </summary>
public class AcceBaseParamFixed : AccessoryBase
{
	public override void CalcFixedParams(AccessoryEquipment ae)
	{
		ae.AddLifeEnhance(m_AcceMaster.num_01);
		ae.AddAtkEnhance(m_AcceMaster.num_02);
		ae.AddHealEnhance(m_AcceMaster.num_03);
		ae.AddElementEnhance((int)m_AcceMaster.attribute, m_AcceMaster.num_04);
	}
}
