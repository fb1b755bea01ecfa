namespace MasterDataRTD
{
	/// <summary>
	/// Row of the nuts queue: the order in which the tree makes nuts.
	/// </summary>
	[System.Serializable]
	public class SpiritsNutsQueueMaster
	{
		public uint nuts_id;
	}
}
