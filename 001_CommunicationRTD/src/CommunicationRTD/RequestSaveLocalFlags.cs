/*
 * Uploads the unit collection unlock flags the client keeps, as one raw byte array.
 */
using System;
namespace CommunicationRTD
{
	[Serializable]
	public class RequestSaveLocalFlags : RequestCommon
	{
		public byte[] unit_collection_flags;	//!< 図鑑の開放フラグ

		public RequestSaveLocalFlags(int retryCount, String requestToken)
			: base(retryCount, requestToken)
		{
		}
	}
}
