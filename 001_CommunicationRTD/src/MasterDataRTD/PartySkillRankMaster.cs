namespace MasterDataRTD
{
	/// <summary>
	/// Row of the party skill rank table: for the rank row id a unit master points at, the party skill id
	/// that applies in each unit level band (1-9, 10-19, ... 90-99, 100). 0 means none in that band.
	/// </summary>
	[System.Serializable]
	public class PartySkillRankMaster
	{
		public int id;
		public int skill_01_09;
		public int skill_10_19;
		public int skill_20_29;
		public int skill_30_39;
		public int skill_40_49;
		public int skill_50_59;
		public int skill_60_69;
		public int skill_70_79;
		public int skill_80_89;
		public int skill_90_99;
		public int skill_100;
	}
}
