namespace MasterDataRTD
{
	/// <summary>
	/// Row of an asset bundle table (main or quest bundles).
	/// </summary>
	[System.Serializable]
	public class AssetBundleMaster
	{
		public int id;
		public int type;
		public string name;
		public int version;
	}
}
