namespace MasterDataRTD
{
	/// <summary>
	/// Row of the level data list table.
	/// </summary>
	[System.Serializable]
	public class LevelDataListMaster
	{
		public int id;
	}
}
