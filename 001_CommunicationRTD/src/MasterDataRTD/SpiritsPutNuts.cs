namespace MasterDataRTD
{
	/// <summary>
	/// Nuts lying on the tree field at a place.
	/// </summary>
	[System.Serializable]
	public class SpiritsPutNuts
	{
		public uint nuts_id;
		public uint num;
		public uint pos_id;
	}
}
