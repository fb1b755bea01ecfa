namespace MasterDataRTD
{
	/// <summary>
	/// Row of the global parameter table: one tunable value per id.
	/// </summary>
	[System.Serializable]
	public class GlobalParamsMaster
	{
		public int id;
		public int val;
	}
}
