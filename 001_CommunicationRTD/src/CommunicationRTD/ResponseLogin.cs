/*
 * Models the login reply and the per-player tables it returns, with helpers that look up and
 * update those tables in place. LoginData keeps unit collection, mission progress and mission
 * reward state as lists searched linearly by id. The Set and Add helpers change the first match or
 * append a new entry, and the Get helpers return false or null when nothing matches. GetBonusFlags
 * reads bonus_flags as a bit array, eight flags per byte.
 */
using System;
using System.Collections.Generic;
namespace CommunicationRTD
{
	/// <summary>
	/// Declares code and session_id itself instead of deriving from ResponseCommon, so it cannot be
	/// handled through that base type.
	/// </summary>
	[Serializable]
	public class ResponseLogin
	{
		public int     code;            //!< 処理結果コード
		public String  session_id;      //!< サーバーのセッションID
		public LoginData  result;       //!< ログイン情報

	}
	
	[Serializable]
	public class LoginData
	{
		public int		friend_point;
		public int		help_count;
		public int		received_friend_point;		//!< 受進行した友人ポイント数
		public int		login_days;					//!< 累積ログイン日数
		public bool     login_bonus;                //!< ログインボーナスフラグ
		public int		sequence_login_days;		//!< 連続ログイン日数
		public bool     review_bonus;               //!< レビューボーナスフラグ
		public string   move_password;              //!< 引越しパスワード
		public int		payment_total;				//!< 累計リブート回数
		public byte[]	bonus_flags;				//!< ログインシーケンスボーナスフラグ
		public bool		push_enable_flag;			//!< Push許可フラグ
		public int		tomorrow_timestamp;			//!< 明日時間
		public string	sv_local_now_date;	// サーバーの現在日時(ローカル時間)
		/// <summary>
		/// These four lists start empty rather than null. Every helper below except
		/// GetTotalOpenCollectCount still checks its list for null before use.
		/// </summary>
		public List<CommunicationRTD.UnitCollection> unit_collection = new List<CommunicationRTD.UnitCollection>(); // 新しいユニット情報
		public List<CommunicationRTD.QuestChallengeState> quest_challenge_state = new List<CommunicationRTD.QuestChallengeState>();	// ミッションの達成度
		public List<CommunicationRTD.QuestChallengeRewardState> quest_challenge_reward_state = new List<CommunicationRTD.QuestChallengeRewardState>();	// ミッション報酬の獲得状況
		public List<CommunicationRTD.SpEventPointList> sp_event_point_list = new List<CommunicationRTD.SpEventPointList>();	// SPイベント獲得ポイント
		public MapEventCount[] map_event_count;			//!< マップイベント進行回数

		/// <summary>
		/// Scans linearly and returns the first entry whose unit_id equals serch_id. It returns
		/// null when there is no match or the list is null.
		/// </summary>
		public UnitCollection GetCollectData (uint serch_id){
			UnitCollection data = null;

			if(null != unit_collection){
				for (int i = 0; i < unit_collection.Count; i++) {
					if(unit_collection[i].unit_id == serch_id) {
						data = unit_collection[i];
						break;
					}
				}
			}
			
			return data;
		}

		/// <summary>
		/// Adds an entry with status 100 only when the unit_id is not already present, so a repeat
		/// call leaves the existing entry's level and status unchanged. Nothing happens when the
		/// list is null.
		/// </summary>
		public void AddCollectData (uint add_unit_id,byte level){
			if (null != unit_collection) {
				for(int i = 0; i < unit_collection.Count; i++) {
					if(unit_collection[i].unit_id == add_unit_id) {
						return;					
					}
				}
				UnitCollection resetColldata = new UnitCollection();
				resetColldata.unit_id = add_unit_id;
				resetColldata.level   = level;
				resetColldata.status  = 100;
				
				unit_collection.Add(resetColldata);
			}
		}
		
		/// <summary>
		/// Counts entries whose status is anything other than the CLOSE value. With zukan true,
		/// units that have no master record or whose g_id is 0 are skipped. A null unit_collection
		/// throws here.
		/// </summary>
		public int GetTotalOpenCollectCount(bool zukan) {
			int totalCount = 0;
			foreach (var colldata in unit_collection){
                if (zukan) {
                    MasterDataRTD.UnitMaster unit = ClientData.GetUnitMasterRecord((int)colldata.unit_id);
                    if (unit == null || unit.g_id == 0) {
                        continue;
                    }
                }
                
                if(colldata.status != (int)ClientData.UnitCollectionStatus.ITEM_COLLECTION_STATUS_CLOSE) totalCount++;
			}
			
			return totalCount;
		}
		
		/// <summary>
		/// True only when the first entry matching both ids has state 1. A null list, no match or
		/// any other state gives false.
		/// </summary>
		public bool GetQuesutChallengeFlag(int quest_ID, int challenge_ID){
			if(quest_challenge_state == null) return false;
			for (int i = 0; i < quest_challenge_state.Count; i++)
			{
				if(quest_challenge_state[i].quest_id == quest_ID &&
		           quest_challenge_state[i].challenge_id == challenge_ID)
				{
					if(quest_challenge_state[i].state == 1) return true;
					else return false;
				}
			}
			
			return false;
		}
		
		/// <summary>
		/// Sets state 1 on the first entry matching both ids, or appends a new entry with state 1
		/// when none matches. With a null list it does nothing and the flag is not recorded.
		/// </summary>
		public void SetQuesutChallengeFlag(int quest_ID, int challenge_ID){
			if(quest_challenge_state == null) return;
			for (int i = 0; i < quest_challenge_state.Count; i++)
			{
				if(quest_challenge_state[i].quest_id == quest_ID &&
				   quest_challenge_state[i].challenge_id == challenge_ID)
				{
					quest_challenge_state[i].state = 1;
					return;
				}
			}
			
			// 見つからなかったので追加
			CommunicationRTD.QuestChallengeState comQCS = new CommunicationRTD.QuestChallengeState();
			comQCS.quest_id = quest_ID;
			comQCS.challenge_id = challenge_ID;
			comQCS.state = 1;
			quest_challenge_state.Add(comQCS);
		}
		
		/// <summary>
		/// Same lookup, keyed by reward_id alone: true only if the first matching entry has state
		/// 1.
		/// </summary>
		public bool GetChallengeRewardPresentFlag(int rewardID){
			if(quest_challenge_reward_state == null) return false;
			for (int i = 0; i < quest_challenge_reward_state.Count; i++)
			{
				if(quest_challenge_reward_state[i].reward_id == rewardID)
				{
					if(quest_challenge_reward_state[i].state == 1) return true;
					else return false;
				}
			}
			
			return false;
		}
		
		/// <summary>
		/// Sets state 1 on the first entry with this reward_id, appending one if it is absent. A
		/// null list makes the call a no-op.
		/// </summary>
		public void SetQuestChallengeRewardFlag(int reward_ID){
			if(quest_challenge_reward_state == null) return;
			for (int i = 0; i < quest_challenge_reward_state.Count; i++)
			{
				if(quest_challenge_reward_state[i].reward_id == reward_ID)
				{
					quest_challenge_reward_state[i].state = 1;
					return;
				}
			}
			
			// 見つからなかったので追加
			CommunicationRTD.QuestChallengeRewardState comQCRS = new CommunicationRTD.QuestChallengeRewardState();
			comQCRS.reward_id = reward_ID;
			comQCRS.state = 1;
			quest_challenge_reward_state.Add(comQCRS);
		}
		
		/// <summary>
		/// Bit 0 is the lowest bit of byte 0. For example, bit 10 reads byte 10/8 = 1 with mask 1
		/// &lt;&lt; (10 % 8) = 4. Returns false when the array is null or empty, or when the byte
		/// index falls past its end.
		/// </summary>
		public bool GetBonusFlags(int bit){
			bool flag = false;
			
			int length = bonus_flags == null ? 0 : bonus_flags.Length;
			int data_idx = bit/8;
			
			if(length > 0 && data_idx < length){
				flag = ((bonus_flags[data_idx] & (1 << (bit%8))) ==0) ? false : true;
			}
			
			return flag;
		}
		
	}
	
	[Serializable]
	public class LoginBonus
	{
		public int type;				// ボーナスアイテムタイプ
		public int num;					// ボーナスアイテム数量
		public int add_day;				// 加算日数
		public String text;				// ログインボーナスメッセージ
	}
	
	
	[Serializable]
	public class UnitCollection
	{
		public uint     unit_id;      // ユニットマスターのマスターID
		public byte     status;       // 0:未取得	100:取得
		public byte     level;        // ユニットレベル

		/// <summary>
		/// Checks only for the OPEN status value, so an entry in any other state, not just CLOSE,
		/// reports false.
		/// </summary>
		public bool IsRelease(){
			bool ret = false;
			ret = (status == (int)ClientData.UnitCollectionStatus.ITEM_COLLECTION_STATUS_OPEN); 
			return ret;
		}
		
	}
	
	/// <summary>
	/// State 1 is the value the helpers above read as set; any other value reads as unset.
	/// </summary>
	public class QuestChallengeState
	{
		public int quest_id;
		public int challenge_id;
		public byte state;
	}
	
	public class QuestChallengeRewardState
	{
		public int reward_id;
		public byte state;
	}
	
	public class SpEventPointList
	{
		public int sp_event_id;
		public int point;
	}
	public class MapEventCount
	{
		public uint event_id;
		public uint count;
	}
	
}
