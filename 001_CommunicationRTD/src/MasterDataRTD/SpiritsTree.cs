namespace MasterDataRTD
{
	/// <summary>
	/// State of the player's tree.
	/// </summary>
	[System.Serializable]
	public class SpiritsTree
	{
		public int level;
		public ushort create_nuts_index;
		public ulong last_create_date;
	}
}
