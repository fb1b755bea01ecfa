namespace MasterDataRTD
{
	/// <summary>
	/// Row of the limit skill table. A limit skill has three stages, each an active skill
	/// (skill_id_00 to _02) that costs limit_pt_00 to _02 of the limit gauge (in hundreds of
	/// gauge points). coefficient is the percent applied to the gauge points the unit earns.
	/// </summary>
	[System.Serializable]
	public class LimitSkillMaster
	{
		public int id;
		public string name;
		public string text;
		public int skill_id_00;
		public int skill_id_01;
		public int skill_id_02;
		public int limit_pt_00;
		public int limit_pt_01;
		public int limit_pt_02;
		public int coefficient;

		/// <summary>
		/// Gauge cost of stage index (0 to 2) as shown to the player; 0 for any other index.
		/// </summary>
		public int GetGaugeCost(int index)
		{
			switch (index)
			{
			case 0:
				return limit_pt_00;
			case 1:
				return limit_pt_01;
			case 2:
				return limit_pt_02;
			default:
				return 0;
			}
		}
	}
}
