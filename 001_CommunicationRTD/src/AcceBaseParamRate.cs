/*
 * Adds num_01 to num_03 as life, attack and heal multipliers, not enhancements, plus num_04 for
 * the record's attribute.
 */
using UnityEngine;

/// <summary>
/// 所持パネル [指定値]倍化
/// </summary>
public class AcceBaseParamRate : AccessoryBase
{
	public override void CalcFixedParams(AccessoryEquipment ae)
	{
		ae.AddLifeMag(m_AcceMaster.num_01);
		ae.AddAtkMag(m_AcceMaster.num_02);
		ae.AddHealMag(m_AcceMaster.num_03);
		ae.AddElementEnhance((int)m_AcceMaster.attribute, m_AcceMaster.num_04);
	}
}
