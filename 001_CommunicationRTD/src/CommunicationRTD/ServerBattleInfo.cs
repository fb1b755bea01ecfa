using System;
namespace CommunicationRTD
{
	/// <summary>
	/// Server side progress of the selected quest, one entry per floor (get_quest_info reply).
	/// </summary>
	[Serializable]
	public class ServerBattleInfo
	{
		public int     quest_status;                     //!< 進行状態 (QUEST_STATUS)
		public int     quest_continue;                   //!< コンティニュー回数
		public QuestChallengeState[] quest_challenge_state;	//!< ミッションの達成度
	}
}
