namespace MasterDataRTD
{
	/// <summary>
	/// Row of the table of places where nuts can lie.
	/// </summary>
	[System.Serializable]
	public class SpiritsNutsPositionMaster
	{
		public uint id;
	}
}
