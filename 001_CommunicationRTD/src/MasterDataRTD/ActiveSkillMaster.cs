namespace MasterDataRTD
{
	/// <summary>
	/// Row of the active skill table.
	/// </summary>
	[System.Serializable]
	public class ActiveSkillMaster
	{
		public int id;
		public string name;
		public string text;
		public int type;
		public int attribute;
		public int style;
		public int num;
		public int num_01;
		public int soul;
		public int limit_num;
	}
}
