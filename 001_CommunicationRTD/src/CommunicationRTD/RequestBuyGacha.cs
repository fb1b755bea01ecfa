/*
 * Gacha draw request: which gacha, whether it is the tutorial draw, the stones the client holds,
 * and its master hashes.
 */
using System;
using System.Collections.Generic;
namespace CommunicationRTD
{
	[Serializable]
	public class RequestBuyGacha : RequestCommon
	{
		public int gacha_id;
		public bool tutorial_flag;
		public int paid_point;				//!< 所持している石の数
		public String client_date;			//!< UTC yyyyMMddHH
		public Dictionary<string, string> hashes;

		public RequestBuyGacha(int retryCount, String requestToken)
			: base(retryCount, requestToken)
		{
		}
	}
}
