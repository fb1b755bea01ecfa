/*
 * Sells several units at once; ResponseSaleUnit reports the action points the sale recovered.
 */
using System;
namespace CommunicationRTD
{
	[Serializable]
	public class RequestSaleUnit : RequestCommon
	{
		public ulong[] unit_instance_id;	//!< 売却するユニット

		public RequestSaleUnit(int retryCount, String requestToken)
			: base(retryCount, requestToken)
		{
		}
	}
}
