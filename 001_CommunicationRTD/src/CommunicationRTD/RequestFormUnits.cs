/*
 * Sends a party formation as a PartyInfo; ResponseFormUnits carries a PartyInfo back.
 */
using System;
namespace CommunicationRTD
{
	[Serializable]
	public class RequestFormUnits : RequestCommon
	{
		public MasterDataRTD.PartyInfo party;	//!< パーティ編成

		public RequestFormUnits(int retryCount, String requestToken)
			: base(retryCount, requestToken)
		{
		}
	}
}
