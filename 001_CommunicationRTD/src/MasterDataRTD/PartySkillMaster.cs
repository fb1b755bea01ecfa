namespace MasterDataRTD
{
	/// <summary>
	/// Row of the party (passive) skill table; text is the description shown with the name.
	/// </summary>
	[System.Serializable]
	public class PartySkillMaster
	{
		public int id;
		public string name;
		public string text;
		public int type;
		public int attribute;
		public int sub_attr;
		public int style;
		public int num;
		public int num_01;
		public int num_02;
		public int num_03;
		public int num_04;
		public int num_05;
	}
}
