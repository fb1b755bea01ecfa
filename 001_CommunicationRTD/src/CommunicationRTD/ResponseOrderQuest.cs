/*
 * Quest start reply: action points after paying, their recovery time, and the enemies the server
 * placed.
 */
using System;
namespace CommunicationRTD
{
	[Serializable]
	public class ResponseOrderQuest : ResponseCommon
	{
		[Serializable]
		public class Result
		{
			public int     action_point;             //!< 消費後のアクションポイント
			public ulong   action_point_recover;     //!< アクションポイント回復時間
			public EnemyInfo[] enemy_info_list;      //!< 出現する敵の情報
		}

		public Result result;
	}
}
