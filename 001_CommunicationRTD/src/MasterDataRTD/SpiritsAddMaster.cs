namespace MasterDataRTD
{
	/// <summary>
	/// Row of the table of spirit additions.
	/// </summary>
	[System.Serializable]
	public class SpiritsAddMaster
	{
		public uint id;
		public uint nuts_id;				// ちびしろを作るのに使う実
		public uint nuts_num;				// 使う実の数
	}
}
