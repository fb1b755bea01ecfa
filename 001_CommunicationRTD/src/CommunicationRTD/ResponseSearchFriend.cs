/*
 * Search reply holding the one SearchedFriend that matched the code.
 */
using System;
namespace CommunicationRTD
{
	[Serializable]
	public class ResponseSearchFriend : ResponseCommon
	{
		public SearchedFriend result;	//!< 見つかったユーザー
	}
}
