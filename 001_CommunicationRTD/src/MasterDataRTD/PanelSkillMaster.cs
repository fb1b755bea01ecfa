namespace MasterDataRTD
{
	/// <summary>
	/// Row of the panel skill table; text is the description shown with the name.
	/// </summary>
	[System.Serializable]
	public class PanelSkillMaster
	{
		public int id;
		public string name;
		public string text;
		public int type;
		public int attribute;
		public int style;
		public int num;
		public int num_01;
		public int num_02;
		public int num_03;
		public int duplication;
		public int phase;
	}
}
