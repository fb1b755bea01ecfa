/*
 * Adds life, attack and heal enhancements, then enchants the record's attribute once enough
 * equipped accessories share this one's type and attribute.
 */
using UnityEngine;

/// <summary>
/// パネル属性強化
/// HPパネルアップ×N% HPパネルアップ×N% HPパネルアップ×N% 指定パネル個数以上所持していると自動で属性化
/// パラメータ(HPアップ、こうげきアップ、かいふくアップ)
/// </summary>
public class AcceElementAttackEnhParam : AccessoryBase
{
	public override void CalcFixedParams(AccessoryEquipment ae)
	{
		ae.AddLifeEnhance(m_AcceMaster.num_01);
		ae.AddAtkEnhance(m_AcceMaster.num_02);
		ae.AddHealEnhance(m_AcceMaster.num_03);

		// If the attribute is already enchanted, the count is skipped and this copy adds nothing
		// more.
		if (ae.IsElementEnchant(m_AcceMaster.attribute)){
			return;
		}

		int attributeCount = 0;
		// Counts every equipped accessory with a master record whose type and attribute both match
		// this one.
		ae.ForEachAccessory( (AccessoryBase acce) =>
							{
								MasterDataRTD.AccessoryMaster master = acce.m_AcceMaster;
								if (master != null){
									if (m_AcceMaster.type == master.type && m_AcceMaster.attribute == master.attribute){
										++attributeCount;
									}
								}
							} );
		// For example, num_04 = 3 needs a count of three; a count of two leaves the attribute
		// unenchanted.
		if (m_AcceMaster.num_04 <= attributeCount){
			ae.AddElementEnchant((int)m_AcceMaster.attribute);
		}
	}
}
