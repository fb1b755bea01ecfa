/*
 * Adds base life, attack and heal enhancements. The first unmarked copy then scans all accessories
 * and adds one bonus from the highest values among the matches, but only if a linked unit record
 * is found.
 */
using UnityEngine;

/// <summary>
/// 召喚者ステータス属性強化
/// HPパネルアップ×N% HPパネルアップ×N% HPパネルアップ×N% 召喚者属性一致で属性アップ
/// パラメータ(HPアップ、こうげきアップ、かいふくアップ)
/// </summary>
public class AcceSynergyEnhanceEnhParam : AccessoryBase
{
	/// <summary>
	/// Returning 0 makes CheckMultiple mark neither copy, so every copy runs CalcFixedParams and
	/// the duplicate handling happens below instead.
	/// </summary>
	public override int Compare(AccessoryBase acce)
	{
		return 0;
	}

	public override void CalcFixedParams(AccessoryEquipment ae)
	{
		ae.AddLifeEnhance(m_AcceMaster.num_01);
		ae.AddAtkEnhance(m_AcceMaster.num_02);
		ae.AddHealEnhance(m_AcceMaster.num_03);

		// A copy already marked by an earlier scan keeps only the base enhancements above.
		if (IsMultiple()){
			return;
		}

		bool AcceEquip = false;
		int MaxEquipLife = 0;
		int MaxEquipAtk = 0;
		int MaxEquipHeal = 0;

		ae.ForEachAccessory( (AccessoryBase acce) =>
							{
								MasterDataRTD.AccessoryMaster master = acce.m_AcceMaster;
								if (master != null){
									if(!AcceEquip){
										// Looks up a unit record by the accessory's id; the bonus
										// needs one whose ui_id equals this num_04.
										MasterDataRTD.UnitMaster master01 = ClientData.GetUnitMasterRecord(master.id);
										if (master01 != null && m_AcceMaster.num_04 == master01.ui_id){
											AcceEquip = true;
										}
									}

									// Same type and num_04 counts as a match: keep the highest
									// attribute, su_a1 and style, and mark the match so that it
									// skips this bonus.
									if (m_AcceMaster.type == master.type && m_AcceMaster.num_04 == master.num_04){
										if(MaxEquipLife < master.attribute){
											MaxEquipLife = master.attribute;
										}
										if(MaxEquipAtk < master.su_a1){
											MaxEquipAtk = master.su_a1;
										}
										if(MaxEquipHeal < master.style){
											MaxEquipHeal = master.style;
										}
										acce.SetMultiple(true);
									}
								}
							} );

		if (AcceEquip){
			// Maxima are scaled by 100; for example, a highest attribute of 3 adds 300 life
			// enhancement.
			ae.AddLifeEnhance(MaxEquipLife * 100);
			ae.AddAtkEnhance(MaxEquipAtk * 100);
			ae.AddHealEnhance(MaxEquipHeal * 100);
		}
	}
}
