namespace MasterDataRTD
{
	/// <summary>
	/// Row of the map event table. open_timezone and close_timezone bound the hours the event
	/// icon is shown.
	/// </summary>
	[System.Serializable]
	public class MapEventMaster
	{
		public uint id;
		public string name;
		public string text;
		public int event_type;
		public uint parent_field_id;
		public int max_count;
		public string icon;
		public int icon_type;
		public string icon_texture;
		public float icon_pos_x;
		public float icon_pos_y;
		public string dialog_banner;
		public string dialog_text;
		public string banner_bg_texture;
		public int open_timezone;
		public int close_timezone;
	}
}
