/*
 * Reply to RequestFormUnits: the party, wrapped in a result object.
 */
using System;
namespace CommunicationRTD
{
	[Serializable]
	public class ResponseFormUnits : ResponseCommon
	{
		[Serializable]
		public class Result
		{
			public MasterDataRTD.PartyInfo party;
		}

		public Result result;
	}
}
