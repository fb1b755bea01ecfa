namespace MasterDataRTD
{
	/// <summary>
	/// An accessory the player (or a friend's unit) has. unit_id is the id of the unit it was
	/// made from, which is also its accessory master id; equip_instance_id is the unit wearing
	/// it (0 when none). A friend's accessory has no instance (instance_id 0).
	/// </summary>
	[System.Serializable]
	public class AccessoryData
	{
		public ulong instance_id;
		public int unit_id;
		public ulong equip_instance_id;

		/// <summary>The accessory's master row, set by SetMasterRecord.</summary>
		public AccessoryMaster master;
		/// <summary>The master row of the unit it was made from, set by SetMasterRecord.</summary>
		public UnitMaster u_master;

		/// <summary>
		/// Sort key of the accessory lists, larger first: worn accessories before the others.
		/// </summary>
		public int sort_priority
		{
			get { return IsEquip() ? 1 : 0; }
		}

		/// <summary>
		/// Looks up the accessory and unit master rows of unit_id; either is null when its table
		/// is not loaded or has no such id.
		/// </summary>
		public void SetMasterRecord()
		{
			master = (ClientData.m_AccessoryMaster != null) ? ClientData.GetAccessoryMaster(unit_id) : null;
			u_master = UnitData.FindUnitMaster(unit_id);
		}

		/// <summary>True when a unit wears the accessory.</summary>
		public bool IsEquip()
		{
			return equip_instance_id != 0;
		}

		/// <summary>Puts the accessory on the unit with the given instance id.</summary>
		public void Equip(ulong unit_instance_id)
		{
			equip_instance_id = unit_instance_id;
		}

		/// <summary>Takes the accessory off its unit.</summary>
		public void UnEquip()
		{
			equip_instance_id = 0;
		}

		/// <summary>
		/// Money the accessory sells for: the sale price of the unit it was made from (as a level
		/// 1 unit); 0 when that unit is unknown.
		/// </summary>
		public int GetSalePrice()
		{
			return (u_master != null) ? u_master.sale : 0;
		}
	}
}
