/*
 * Marks the record's attribute as an element enchant on the equipment.
 */
using UnityEngine;

/// <summary>
/// 指定属性のパネルを
/// 属性化
/// </summary>
public class AcceElementalAttack : AccessoryBase
{
	public override void CalcFixedParams(AccessoryEquipment ae)
	{
		ae.AddElementEnchant((int)m_AcceMaster.attribute);
	}
}
