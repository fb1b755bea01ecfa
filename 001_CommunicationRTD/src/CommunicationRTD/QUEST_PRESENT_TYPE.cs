namespace CommunicationRTD
{
	/// <summary>
	/// present_type of a quest clear reply; NONE means the quest gave no present.
	/// </summary>
	public enum QUEST_PRESENT_TYPE
	{
		NONE = 0,
	}
}
