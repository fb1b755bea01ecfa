using System;
using System.Collections.Generic;
namespace CommunicationRTD
{
	/// <summary>
	/// Result of one cleared quest: what the party earned, the books (units) it picked up and the
	/// missions it achieved.
	/// </summary>
	[Serializable]
	public class RequestClearQuest : RequestCommon
	{
		[Serializable]
		public class GotBook
		{
			public int unit_id;
			public int level;
		}

		public uint quest_id;
		public uint exp;						//!< 獲得経験値
		public uint game_money;					//!< 獲得ゴールド
		public uint yorisiro_exp;				//!< よりしろの経験値
		public List<GotBook> units;				//!< 獲得した本
		public List<int> challenge_id_list;		//!< 達成したミッション

		public RequestClearQuest(int retryCount, String requestToken)
			: base(retryCount, requestToken)
		{
		}
	}
}
