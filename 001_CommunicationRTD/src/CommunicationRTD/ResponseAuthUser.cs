using System;
namespace CommunicationRTD
{
	[Serializable]
	public class ResponseAuthUser : ResponseCommon
	{
		public AuthResult	result;
	}

	/// <summary>
	/// Authentication payload. Only the three flag arrays have defaults; the counters read 0 when
	/// absent.
	/// </summary>
	[Serializable]
	public class AuthResult
	{
		public uint		user_id;						//!< ユーザー固有ID
		public String	user_name;						//!< ユーザー名
		public int		user_code;						//!< ユーザーID
		public int		action_point;					//!< アクションポイント
		public int		max_action_point;				//!< アクションポイント最大値
		public ulong	action_point_recover;			//!< アクションポイント回復時間
		public int		game_money;						//!< ゲーム内通貨
		public int		total_paid_point;				//!< 有償石最大数
		public int		paid_point;						//!< 有償石
		public int		free_paid_point;				//!< 無償石
		public int		friend_point;					//!< 友人ポイント
		public int		rank;							//!< ユーザーランク
		public int		exp;							//!< ユーザー経験値
		public int		max_unit;						//!< キャラ最大数
		public int		max_cost;						//!< プレイヤーマックス時のプレイヤーコスト
		public int		max_friend;						//!< 最大フレンド数
		public int		max_accessory;					//!< 最大アクセサリ数

		public int		login_days;						//!< 累積ログイン日数
		public int		sequence_login_days;			//!< 連続ログイン日数

		public int 		quest_id;						//!< 進行中クエスト
		public int 		quest_status;					//!< 進行中クエスト状態
		public int 		quest_continue;					//!< 進捗値
		
		//受信データに含まれない場合に備えて0で初期化しておく
		public byte[]	tutorial_flags = new byte[256];				//!< チュートリアルフラグ
		/// <summary>
		/// Preset to 1024 zero bytes, but a value in the reply replaces it at whatever length the
		/// server sends.
		/// </summary>
		public byte[]	quest_clear_flags = new byte[1024];			//!< クエストクリアフラグ
		public byte[]	quest_new_flags = new byte[1024];				// クエストのNewフラグ
	}
}
