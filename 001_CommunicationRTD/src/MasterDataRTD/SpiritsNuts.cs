namespace MasterDataRTD
{
	/// <summary>
	/// Nuts the player holds.
	/// </summary>
	[System.Serializable]
	public class SpiritsNuts
	{
		public uint nuts_id;
		public uint num;
	}
}
