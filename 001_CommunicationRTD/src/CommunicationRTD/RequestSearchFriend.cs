/*
 * Looks up one user by user code; the reply ResponseSearchFriend carries a single SearchedFriend.
 */
using System;
using System.Collections.Generic;
namespace CommunicationRTD
{
	[Serializable]
	public class RequestSearchFriend : RequestCommon
	{
		public String user_id;				//!< 検索するユーザーコード (10進の文字列)
		public Dictionary<string, string> hashes;

		public RequestSearchFriend(int retryCount, String requestToken)
			: base(retryCount, requestToken)
		{
		}
	}
}
