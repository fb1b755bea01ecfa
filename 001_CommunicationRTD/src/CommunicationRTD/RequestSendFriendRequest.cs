/*
 * Sends a friend request to one user, whose code is a decimal string as in the search, with master
 * hashes.
 */
using System;
using System.Collections.Generic;
namespace CommunicationRTD
{
	[Serializable]
	public class RequestSendFriendRequest : RequestCommon
	{
		public String friend_user_id;		//!< 申請相手のユーザーコード (10進の文字列)
		public Dictionary<string, string> hashes;

		public RequestSendFriendRequest(int retryCount, String requestToken)
			: base(retryCount, requestToken)
		{
		}
	}
}
