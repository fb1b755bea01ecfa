/*
 * Holds the player's full state from a data response and derives experience progress from it.
 * ComPlayerData stores balances, limits, counters and flag tables. exp_cur and exp_next look up
 * need_exp in ClientData.m_UserRankMaster by the current rank, so that table must be loaded before
 * either property is read.
 */
using System;
using System.Collections.Generic;
namespace CommunicationRTD
{
	[Serializable]
	public class ResponseData : ResponseCommon
	{
		public ComPlayerData result;

	}
	
	[Serializable]
	public class ComPlayerData
	{
		public uint        user_id;                      //!< ユーザー固有ID
		public String      user_name;                    //!< ユーザー名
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
		public int         max_cost;                     //!< プレイヤーマックス時のプレイヤーコスト
		public int         max_friend;                   //!< 最大フレンド数
		public int         max_accessory;                //!< 最大アクセサオリ数
		public int         login_days;                   //!< 累積ログイン (全体のログインBounus変更に適用)
		public int         sequence_login_days;          //!< 連続ログイン日数
		public int         system_flag;					// システムフラグ
		public int         payment_total;					// 累計リブート回数
		public int         remaining_sec;
		public byte[]				 tutorial_flags = new byte[256];	//!< チュートリアルフラグ
		public byte[]				 quest_clear_flags = new byte[1024];	//!< クエストクリアフラグ
		public byte[]				 quest_new_flags = new byte[1024];		// クエストのNewフラグ
		public byte[]				 talk_dialog_read_flags = new byte[1024];	//!< ダイアログ読了フラグ
		public byte[]				 quest_area_new_flags = new byte[512];		// エリアのNewフラグ
		public byte[]				 quest_field_new_flags = new byte[512];		// フィールドのNewフラグ
		public List<CommunicationRTD.QuestChallengeState> quest_challenge_state = new List<CommunicationRTD.QuestChallengeState>();	// ミッションの達成度
		public List<CommunicationRTD.QuestChallengeRewardState> quest_challenge_reward_state = new List<CommunicationRTD.QuestChallengeRewardState>();	// ミッション報酬の獲得状況
		public byte[]				 tutorial_new_500 = new byte[4];	// チュートリアルNEWフラグ（500クエスト一括判定用）
		public byte[]				 tutorial_exi_500 = new byte[4];	// チュートリアルEXIフラグ（500クエスト一括判定用）

		
		public ComPlayerData(){
			user_id = 0;
		}
		
		/// <summary>
		/// Experience earned since reaching the current rank, found by subtracting the need_exp of
		/// entry rank - 1 from total exp. For rank 3, with entry 2 needing 500 and exp at 620, this
		/// gives 120. Rank 0 indexes -1 and throws.
		/// </summary>
		public int exp_cur {
			get {
				int need_exp_prev = GetNeedExp(rank - 1);
				int cur = (int)(exp - need_exp_prev);
				
				return cur;
			}
		}
		
		/// <summary>
		/// Width of the current rank's band: need_exp of entry rank minus need_exp of entry rank -
		/// 1, for example 800 - 500 = 300 for rank 3. Once rank reaches the table length there is
		/// no next entry, so it returns the fixed 9999999 instead of reading past the end.
		/// </summary>
		public int exp_next {
			get {
				int need_exp_span = 0;
				if(rank < ClientData.m_UserRankMaster.Length) {
					need_exp_span = ClientData.m_UserRankMaster[rank].need_exp - ClientData.m_UserRankMaster[rank - 1].need_exp;
				} else {
					need_exp_span = 9999999;
				}
				
				return need_exp_span;
			}
		}
		
		/// <summary>
		/// Indexes the rank table with no bounds check, so lv must lie between 0 and the table
		/// length minus one.
		/// </summary>
		int GetNeedExp(int lv){
			return ClientData.m_UserRankMaster[lv].need_exp;
		}
		
		public void ExpTest(int testRank){
			int bkRank = rank;
			rank = testRank;
			rank = bkRank;
		}
	}
}
