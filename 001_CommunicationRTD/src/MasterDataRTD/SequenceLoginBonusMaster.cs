namespace MasterDataRTD
{
	/// <summary>
	/// Row of the consecutive login bonus table: the bonus for add_day days in a row (1-7).
	/// </summary>
	[System.Serializable]
	public class SequenceLoginBonusMaster
	{
		public int add_day;
		public int type;
		public int num;
		public string text;
	}
}
