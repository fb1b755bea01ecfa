using System;
namespace CommunicationRTD
{
	/// <summary>
	/// Results of all floors cleared in one run, one Quest per floor, with the party that played.
	/// Unlike RequestClearQuest2 each floor reports unit experience instead of yorishiro
	/// experience. party_instance_id is allocated here with one slot per party member, and
	/// ComManager fills it.
	/// </summary>
	[Serializable]
	public class RequestClearQuest3 : RequestCommon
	{
		[Serializable]
		public class Quest : RequestClearQuest2.Floor
		{
			public uint unit_exp;				//!< ユニット経験値
		}

		public Quest[] list;
		public ulong[] party_instance_id;

		public RequestClearQuest3(int retryCount, String requestToken)
			: base(retryCount, requestToken)
		{
			party_instance_id = new ulong[GlobalDefines.PartyMemberMax];
		}
	}
}
