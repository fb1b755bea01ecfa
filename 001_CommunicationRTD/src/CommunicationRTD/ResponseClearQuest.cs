/*
 * Reply to a single quest clear: the player after the clear, units gained, the quest present, and
 * the yorisiro unit's instance id.
 */
using System;
namespace CommunicationRTD
{
	[Serializable]
	public class ResponseClearQuest : ResponseCommon
	{
		[Serializable]
		public class Result
		{
			public ComPlayerData user;                //!< クリア後のプレイヤー情報
			public UnitInfo[] get_units;              //!< 獲得したユニット
			public int     present_type;              //!< QUEST_PRESENT_TYPE
			public int     present_param;
			public ulong   yorisiro_instance_id;      //!< よりしろのユニットインスタンスID
		}

		public Result result;
	}
}
