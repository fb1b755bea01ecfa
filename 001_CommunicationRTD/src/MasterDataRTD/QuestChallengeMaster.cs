namespace MasterDataRTD
{
	/// <summary>
	/// Row of the quest challenge (mission) table; param_0 to param_3 are the condition
	/// values for its type.
	/// </summary>
	[System.Serializable]
	public class QuestChallengeMaster
	{
		public int id;
		public int type;
		public int grade;
		public string text;
		public int param_0;
		public int param_1;
		public int param_2;
		public int param_3;
	}
}
