/*
 * Reply to a sale: action points afterwards, their recovery time, and how many the sale restored.
 */
using System;
namespace CommunicationRTD
{
	[Serializable]
	public class ResponseSaleUnit : ResponseCommon
	{
		[Serializable]
		public class Result
		{
			public int     action_point;
			public ulong   action_point_recover;
			public int     recover_point;            //!< 売却で回復したアクションポイント
		}

		public Result result;
	}
}
