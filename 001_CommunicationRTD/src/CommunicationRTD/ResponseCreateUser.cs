/*
 * Defines the reply to user creation. ResponseCreateUser wraps a Result_CreateUser holding the new
 * player's starting resources, limits, initial units, party and flag tables, and UnitInfo
 * describes one owned unit. Every flag array and both challenge lists are allocated at
 * declaration, so until something assigns them they read as zeroed flags or empty lists rather
 * than null.
 */
using System;
using System.Collections.Generic;
namespace CommunicationRTD
{
	[Serializable]
	public class ResponseCreateUser : ResponseCommon
	{
		/// <summary>
		/// Starts null, so code reading a reply must check result before touching any user field.
		/// </summary>
		public Result_CreateUser result = null;
		
		public class Result_CreateUser
		{
			public uint                  user_id;                      //!< ユーザー固有ID
			public String                user_name;                    //!< ユーザー名
			public int                   action_point;                 //!< アクションポイント
			public int                   max_action_point;             //!< アクションポイント最大値
			public ulong                 action_point_recover;         //!< アクションポイント回復時間
			public int                   game_money;                   //!< ゲーム内通貨
			public int                   total_paid_point;             //!< 有償石最大数
			public int                   paid_point;                   //!< 有償石
			public int                   free_paid_point;              //!< 無償石
			public int                   friend_point;                 //!< 友人ポイント
			public int                   rank;                         //!< ユーザーランク
			public int                   exp;                          //!< ユーザー経験値
			public int                   max_unit;                     //!< キャラ最大数
			public int                   max_cost;                     //!< プレイヤーマックス時のプレイヤーコスト
			public int                   max_friend;                   //!< 最大フレンド数
			public int                   max_accessory;                //!< 最大アクセサオリ数
			public int                   login_days;                   //!< 累積ログイン日数	
			public int                   sequence_login_days;          //!< 連続ログイン日数
			public UnitInfo[]            get_units;                    //!< ユニットに関する情報
			public MasterDataRTD.PartyInfo party;                      //!< パーティ
			/// <summary>
			/// Server local time is kept as the raw string, and nothing here parses it.
			/// </summary>
			public String                sv_local_now_date;            //!< サーバーのローカル時間
			public String[]              ver_folder;					// 各データのバージョン保存フォルダ
			public byte[]				 tutorial_flags = new byte[256];	//!< チュートリアルフラグ
			public byte[]				 quest_clear_flags = new byte[1024];	//!< クエストクリアフラグ
			public byte[]				 quest_new_flags = new byte[1024];		// クエストのNewフラグ
			public byte[]				 talk_dialog_read_flags = new byte[1024];	//!< ダイアログ読了フラグ
			/// <summary>
			/// These two flag arrays are only 4 bytes long, giving 32 bit positions each, far fewer
			/// than the 1024-byte quest tables.
			/// </summary>
			public byte[]				 tutorial_new_500 = new byte[4];	// チュートリアルNEWフラグ（500クエスト一括判定用）
			public byte[]				 tutorial_exi_500 = new byte[4];	// チュートリアルEXIフラグ（500クエスト一括判定用）
			/// <summary>
			/// Both challenge lists start empty rather than null, so callers can enumerate them or
			/// add to them without a null check.
			/// </summary>
			public List<CommunicationRTD.QuestChallengeState> quest_challenge_state = new List<CommunicationRTD.QuestChallengeState>();	// ミッションの達成度
			public List<CommunicationRTD.QuestChallengeRewardState> quest_challenge_reward_state = new List<CommunicationRTD.QuestChallengeRewardState>();	// ミッション報酬の獲得状況
			public byte[]				 quest_area_new_flags = new byte[512];		// エリアのNewフラグ
			public byte[]				 quest_field_new_flags = new byte[512];		// フィールドのNewフラグ
		}
	}

	/// <summary>
	/// One owned unit as sent in get_units. The three date fields are kept as unparsed strings, so
	/// comparing or sorting them needs a parse first.
	/// </summary>
	[Serializable]
	public class UnitInfo
	{
		public ulong   instance_id;      //!< ユニットインスタンスインスタンスID
		public ulong   user_id;          //!< ユーザー固有ID
		public int     unit_id;          //!< ユニットID
		public int     member_id;        //!< 初期メンバーID
		public int     leader;           //!< 初期頭数
		public int     level;            //!< ユニットレベル
		public int     exp;              //!< 経験値
		public int     bonus_life;       //!< 体力初期値増減分
		public int     bonus_attack;     //!< 攻撃力初期値増減分
		public int     bonus_heal;       //!< 回復力初期値増減分
		public int     bonus_limit;      //!< リミットボーナス
		public int     attribute_exp;    //!< 属性ボーナス
		public String  last_active_date; //!< 最後にアクティブにした日時
		public String  last_use_date;    //!< 最後にデッキに入れた日時
		public String  last_breed_date;  //!< 最後に素材に使用した日時

	}
}
