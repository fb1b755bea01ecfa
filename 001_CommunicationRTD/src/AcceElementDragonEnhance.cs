/*
 * Adds num_01 as dragon enhancement and num_02 as enhancement for the record's attribute.
 */
using UnityEngine;

/// <summary>
/// 属性ドラゴン強化
/// </summary>
public class AcceElementDragonEnhance : AccessoryBase
{
	public override void CalcFixedParams(AccessoryEquipment ae)
	{
		ae.AddDragonEnhance(m_AcceMaster.num_01);
		//属性強化
		ae.AddElementEnhance((int)m_AcceMaster.attribute, m_AcceMaster.num_02);
	}
}
