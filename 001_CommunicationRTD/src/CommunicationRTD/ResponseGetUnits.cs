/*
 * Everything the player owns in one reply: units, accessories and the party formation.
 */
using System;
namespace CommunicationRTD
{
	[Serializable]
	public class ResponseGetUnits : ResponseCommon
	{
		[Serializable]
		public class Result
		{
			public MasterDataRTD.UnitData[] units;             //!< 所持ユニット
			public MasterDataRTD.AccessoryData[] accessories;  //!< 所持アクセサリ
			public MasterDataRTD.PartyInfo party;
		}

		public Result result;
	}
}
