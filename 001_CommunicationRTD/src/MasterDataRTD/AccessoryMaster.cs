namespace MasterDataRTD
{
	/// <summary>
	/// Row of the accessory table. An accessory is made from a unit and has that unit's id.
	/// type is its AccessoryType; num_01 to num_04, attribute, su_a1 and style are the
	/// values its effect class reads. conv_money is what making it from the unit costs.
	/// </summary>
	[System.Serializable]
	public class AccessoryMaster
	{
		public int id;
		public string name;
		public string detail;
		public int type;
		public int style;
		public int attribute;
		public int su_a1;
		public int num_01;
		public int num_02;
		public int num_03;
		public int num_04;
		public int conv_money;

		/// <summary>
		/// Sprite name of the accessory's icon in the accessory icon atlases: the icon name of
		/// the unit it is made from (same id), or "icon_empty" when that unit is not loaded.
		/// </summary>
		public string GetAcceIconName()
		{
			UnitMaster unit = UnitData.FindUnitMaster(id);
			return (unit != null && !string.IsNullOrEmpty(unit.icon_name)) ? unit.icon_name : UnitMaster.EMPTY_ICON;
		}
	}
}
