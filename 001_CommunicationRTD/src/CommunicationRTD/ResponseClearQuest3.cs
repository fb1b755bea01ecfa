using System;
namespace CommunicationRTD
{
	/// <summary>
	/// One entry per cleared floor, in the order of the request's list, with the experience each
	/// party unit gained and the rewards the server settled.
	/// </summary>
	[Serializable]
	public class ResponseClearQuest3 : ResponseCommon
	{
		[Serializable]
		public class ClearQuest3
		{
			public ComPlayerData user;
			public UnitInfo[] get_units;
			public GrownUnit[] grown_units;           //!< 経験値を得たユニット
			public int     present_type;
			public int     present_param;
			public int     present_param_1;
			public int     add_game_money;            //!< ボーナスのゴールド
			public int     reward_game_money;         //!< 獲得ゴールド
			public int     reward_pp;                 //!< 獲得経験値
		}

		public ClearQuest3[] result;
	}
}
