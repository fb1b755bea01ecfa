namespace MasterDataRTD
{
	/// <summary>
	/// Row of the quest area table (an area on a field map).
	/// </summary>
	[System.Serializable]
	public class QuestAreaMaster
	{
		public uint id;
		public string name;
		public string text;
		public ushort flag_no;
		public int display_order;
		public float icon_pos_x;
		public float icon_pos_y;
		public string icon_texture;
		public string banner_texture;
		public string banner_bg_texture;
		public uint connect_area_id;
		public uint parent_field_id;
		public int move_field_id;
		public string lock_dialog_msg;
	}
}
