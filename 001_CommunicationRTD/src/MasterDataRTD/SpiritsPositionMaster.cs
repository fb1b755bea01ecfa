namespace MasterDataRTD
{
	/// <summary>
	/// Row of the table of places where spirits can stand.
	/// </summary>
	[System.Serializable]
	public class SpiritsPositionMaster
	{
		public uint id;
	}
}
