namespace MasterDataRTD
{
	/// <summary>
	/// Row of the user rank table. need_exp is the total player experience at which the next
	/// rank is reached; the rest is granted on reaching this rank.
	/// </summary>
	[System.Serializable]
	public class UserRankMaster
	{
		public int rank;
		public int need_exp;
		public int friend_point;
		public int game_money;
		public int flags;
	}
}
