namespace MasterDataRTD
{
	/// <summary>
	/// Row of the nuts table: a nut and its colour (0-1 per channel).
	/// </summary>
	[System.Serializable]
	public class SpiritsNutsMaster
	{
		public uint nuts_id;
		public float nuts_r;
		public float nuts_g;
		public float nuts_b;
	}
}
