namespace MasterDataRTD
{
	/// <summary>
	/// An event cut-in of a level: when the party reaches map row <c>point</c>, the banners in
	/// cutin_master are shown. cutin_flag bit 2 makes them loop, bit 4 only closes the banners
	/// already showing.
	/// </summary>
	[System.Serializable]
	public class EventCutinMaster
	{
		public int point;
		public int cutin_flag;
		public CutinMaster[] cutin_master;

		/// <summary>
		/// One banner: icon and text, where it is drawn (draw_pos 0 picks a free slot, otherwise
		/// the 1-based slot) and the time window in milliseconds it stays up.
		/// </summary>
		[System.Serializable]
		public class CutinMaster
		{
			public int flag;
			public int draw_pos;
			public string icon;
			public string text;
			public int start_msec;
			public int end_msec;
		}
	}
}
