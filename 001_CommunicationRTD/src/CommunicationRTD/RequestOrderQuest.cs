using System;
using System.Collections.Generic;
namespace CommunicationRTD
{
	/// <summary>
	/// Quest start. The ids are sent as decimal strings; hashes carries the client's hashes of
	/// the masters the quest uses, so the server can tell when they are out of date.
	/// </summary>
	[Serializable]
	public class RequestOrderQuest : RequestCommon
	{
		public String quest_id;
		public int floor;					//!< 階層
		public String helper_user_id;
		public int helper_unit_id;
		public int helper_unit_lv;
		public int resume_id;				//!< 再開するクエスト (0: 新規)
		public int bonus_stamina;			//!< 1: スタミナ半減
		public String level_data_hash;
		public Dictionary<string, string> hashes;

		public RequestOrderQuest(int retryCount, String requestToken)
			: base(retryCount, requestToken)
		{
		}
	}
}
