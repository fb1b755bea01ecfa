namespace MasterDataRTD
{
	/// <summary>
	/// Row of the quest world table.
	/// </summary>
	[System.Serializable]
	public class QuestWorldMaster
	{
		public uint id;
		public string name;
		public string map_texture;
	}
}
