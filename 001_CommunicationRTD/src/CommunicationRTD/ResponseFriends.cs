/*
 * Friend list reply; friend_status sorts each entry into its list.
 */
using System;
namespace CommunicationRTD
{
	[Serializable]
	public class ResponseFriends : ResponseCommon
	{
		public FriendData[] result;		//!< フレンド、申請中、申請された人
	}
}
