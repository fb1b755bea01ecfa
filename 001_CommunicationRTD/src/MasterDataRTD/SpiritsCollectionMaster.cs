namespace MasterDataRTD
{
	/// <summary>
	/// Row of the spirit collection (library): the unit it shows, its accessory and colour.
	/// </summary>
	[System.Serializable]
	public class SpiritsCollectionMaster
	{
		public uint unit_id;
		public int g_id;
		public uint acce_id;
		public byte unit_r;
		public byte unit_g;
		public byte unit_b;
		public string memo;
		public string story;
	}
}
