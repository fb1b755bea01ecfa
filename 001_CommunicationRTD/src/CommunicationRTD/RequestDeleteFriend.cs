/*
 * Removes friends or refuses received requests, several users in one call, by user id.
 */
using System;
namespace CommunicationRTD
{
	[Serializable]
	public class RequestDeleteFriend : RequestCommon
	{
		public uint[] friend_user_id;		//!< 削除・拒否するユーザー

		public RequestDeleteFriend(int retryCount, String requestToken)
			: base(retryCount, requestToken)
		{
		}
	}
}
