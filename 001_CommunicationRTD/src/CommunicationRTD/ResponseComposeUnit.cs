/*
 * Result of a compose: the experience the base unit gained and the kind of result.
 */
using System;
namespace CommunicationRTD
{
	[Serializable]
	public class ResponseComposeUnit : ResponseCommon
	{
		[Serializable]
		public class Result
		{
			public int     add_exp;                  //!< 獲得した経験値
			public int     type;                     //!< 合成結果の種類
		}

		public Result result;
	}
}
