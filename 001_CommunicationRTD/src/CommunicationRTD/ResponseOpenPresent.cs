/*
 * Reply to opening presents: the player after receiving them, and the units the presents gave.
 */
using System;
namespace CommunicationRTD
{
	[Serializable]
	public class ResponseOpenPresent : ResponseCommon
	{
		[Serializable]
		public class Result
		{
			public ComPlayerData user;                         //!< 受け取り後のプレイヤー情報
			public MasterDataRTD.UnitData[] get_units;         //!< 受け取ったユニット
		}

		public Result result;
	}
}
