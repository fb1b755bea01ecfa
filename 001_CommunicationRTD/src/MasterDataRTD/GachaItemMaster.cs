namespace MasterDataRTD
{
	/// <summary>
	/// Row of the gacha table. begin_date and end_date are dates as ints; 0 means no bound.
	/// </summary>
	[System.Serializable]
	public class GachaItemMaster
	{
		public int id;
		public string name;
		public int type;
		public int item_type;
		public int count_type;
		public int price;
		public int begin_date;
		public int end_date;
		public string dialog_caption;
		public string information;
		public string bg_color;
	}
}
