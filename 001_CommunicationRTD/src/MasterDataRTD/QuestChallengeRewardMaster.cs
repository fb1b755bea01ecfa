namespace MasterDataRTD
{
	/// <summary>
	/// Row of the challenge reward table: the reward of a category once point challenges are
	/// cleared.
	/// </summary>
	[System.Serializable]
	public class QuestChallengeRewardMaster
	{
		public int id;
		public int category;
		public int point;
	}
}
