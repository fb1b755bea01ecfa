namespace MasterDataRTD
{
	/// <summary>
	/// Row of the quest field table (a field on the world map).
	/// </summary>
	[System.Serializable]
	public class QuestFieldMaster
	{
		public uint id;
		public string name;
		public string name_short;
		public ushort flag_no;
		public float icon_pos_x;
		public float icon_pos_y;
		public float icon_col_w;
		public float icon_col_h;
		public float icon_col_ofs_x;
		public float icon_col_ofs_y;
		public string icon_texture;
		public string map_texture;
		public uint parent_world_id;
	}
}
