/*
 * Receives presents from the present box, several at once, named by their serial numbers.
 */
using System;
namespace CommunicationRTD
{
	[Serializable]
	public class RequestOpenPresent : RequestCommon
	{
		public ulong[] serial_number_list;	//!< 受け取るプレゼント

		public RequestOpenPresent(int retryCount, String requestToken)
			: base(retryCount, requestToken)
		{
		}
	}
}
