using System;
namespace CommunicationRTD
{
	/// <summary>
	/// Player state after one cleared quest of a multi-quest clear; MMResult copies entry i back
	/// into ClientData.m_ComPlayerData when it shows the result of quest i.
	/// </summary>
	[Serializable]
	public class ComPlayerDataQC
	{
		public int         action_point;                 //!< アクションポイント
		public ulong       action_point_recover;         //!< アクションポイント回復時間
		public int         max_action_point;             //!< アクションポイント最大値
		public int         game_money;                   //!< ゲーム内通貨
		public int         total_paid_point;             //!< 有償石最大数
		public int         paid_point;                   //!< 有償石
		public int         free_paid_point;              //!< 無償石
		public int         friend_point;                 //!< 友人ポイント
		public int         rank;                         //!< ユーザーランク
		public int         exp;                          //!< ユーザー経験値
		public int         max_unit;                     //!< キャラ最大数
		public int         max_cost;                     //!< プレイヤーコスト最大値
		public int         max_friend;                   //!< 最大フレンド数
		public int         login_days;                   //!< 累積ログイン日数
		public int         sequence_login_days;          //!< 連続ログイン日数
	}
}
