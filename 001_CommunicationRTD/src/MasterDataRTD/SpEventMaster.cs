namespace MasterDataRTD
{
	/// <summary>
	/// Row of the special event table. The messages are format strings filled with counts and
	/// target_name.
	/// </summary>
	[System.Serializable]
	public class SpEventMaster
	{
		public int sp_event_id;
		public string icon;
		public string target_name;
		public string info_message_0;
		public string info_message_1;
		public string lock_message;
		public string unlock_message;
	}
}
