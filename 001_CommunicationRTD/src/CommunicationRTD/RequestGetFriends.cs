using System;
using System.Collections.Generic;
namespace CommunicationRTD
{
	/// <summary>
	/// Only the common fields and the master hashes; also sent for the helper and present lists.
	/// </summary>
	[Serializable]
	public class RequestGetFriends : RequestCommon
	{
		public Dictionary<string, string> hashes;		//!< 保持しているマスターのハッシュ値

		public RequestGetFriends(int retryCount, String requestToken)
			: base(retryCount, requestToken)
		{
		}
	}
}
