namespace CommunicationRTD
{
	/// <summary>
	/// ServerBattleInfo.quest_status. QUEST_RETRY is a quest still in progress on the server, which
	/// the client resumes (ComManager then keeps its continue count).
	/// </summary>
	public enum QUEST_STATUS
	{
		QUEST_RETRY = 1,
	}
}
