/*
 * Request that accepts received friend requests, several at once, by their user ids.
 */
using System;
namespace CommunicationRTD
{
	[Serializable]
	public class RequestAcceptFriendRequest : RequestCommon
	{
		public uint[] friend_user_id;		//!< 承認するユーザー

		public RequestAcceptFriendRequest(int retryCount, String requestToken)
			: base(retryCount, requestToken)
		{
		}
	}
}
