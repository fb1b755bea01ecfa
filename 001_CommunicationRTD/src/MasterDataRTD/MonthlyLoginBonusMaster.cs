namespace MasterDataRTD
{
	/// <summary>
	/// Row of the monthly login bonus table: what is given on a day of the month.
	/// </summary>
	[System.Serializable]
	public class MonthlyLoginBonusMaster
	{
		public string day;
		public int present_type;
		public int present_param;
	}
}
