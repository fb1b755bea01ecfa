/*
 * Sets or clears the favorite mark on one friend; FriendData.SetFavorite then copies the flag
 * locally.
 */
using System;
namespace CommunicationRTD
{
	[Serializable]
	public class RequestFavoriteFriend : RequestCommon
	{
		public uint friend_user_id;
		public uint favorite;				//!< 1: お気に入り 0: 解除

		public RequestFavoriteFriend(int retryCount, String requestToken)
			: base(retryCount, requestToken)
		{
		}
	}
}
