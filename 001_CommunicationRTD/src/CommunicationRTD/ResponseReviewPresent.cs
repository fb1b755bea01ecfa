/*
 * Reply to the review present: only the updated tutorial flags come back.
 */
using System;
namespace CommunicationRTD
{
	[Serializable]
	public class ResponseReviewPresent : ResponseCommon
	{
		[Serializable]
		public class Result
		{
			public byte[]  tutorial_flags;           //!< 更新後のチュートリアルフラグ
		}

		public Result result;
	}
}
