using System;
using System.Collections.Generic;
namespace CommunicationRTD
{
	/// <summary>
	/// Results of all floors cleared in one run, one Quest per floor, with the party that played.
	/// party_instance_id is allocated here with one slot per party member, and ComManager fills it.
	/// </summary>
	[Serializable]
	public class RequestClearQuest2 : RequestCommon
	{
		/// <summary>
		/// What one cleared floor reports, in clear_quest2 and clear_quest3 alike.
		/// </summary>
		[Serializable]
		public class Floor
		{
			[Serializable]
			public class GotBook
			{
				public int unit_id;
				public int level;
			}

			public uint quest_id;
			public uint exp;
			public uint game_money;
			public List<GotBook> units;
			public List<int> challenge_id_list;
			public int sp_event_point;			//!< イベントポイント
			public int attribute_exp_none;		//!< 属性経験値
			public int attribute_exp_fire;
			public int attribute_exp_water;
			public int attribute_exp_shine;
			public int attribute_exp_dark;
		}

		[Serializable]
		public class Quest : Floor
		{
			public uint yorisiro_exp;
		}

		public Quest[] list;
		public ulong[] party_instance_id;

		public RequestClearQuest2(int retryCount, String requestToken)
			: base(retryCount, requestToken)
		{
			party_instance_id = new ulong[GlobalDefines.PartyMemberMax];
		}
	}
}
