/*
 * Runs a per-frame state machine, driven by m_Mode, that signs in to the server and then saves
 * master data into the project's Resources folder. It loads a saved UUID or registers a new one,
 * authorizes the user and logs in. It then asks ComManager for each master listed in m_masters,
 * one at a time. ConvertToMasterData decodes each reply into its typed response, and the result is
 * written as a MessagePack file under Resources/DataBaseBin. Decoding QUEST_MASTER fills the
 * static m_QuestMaster array. That array's length later caps the loop that fetches level data by
 * the ids in GlobalDefines.BUNDLE_LEVEL_DATA_MASTER_ID.
 */
using UnityEngine;

/// <summary>
/// Each request to ComManager is started in one state and polled in the next with
/// ComManager.IsEnd(). Only one request is in flight at a time, and the mode advances only once it
/// has finished.
/// </summary>
public class DownLoadMasterDB : UIBase
{
	/// <summary>注入するリストのインデックス</summary>
	int m_count = 0;

	/// <summary>ローカルクエストマスター(UNIT_MASTER取得用)</summary>
	static MasterDataRTD.QuestMaster[] m_QuestMaster = null;
	/// <summary>
	/// Index into GlobalDefines.BUNDLE_LEVEL_DATA_MASTER_ID for the level-data loop in states 600
	/// and 601. State 300 resets it to 0 before that loop starts.
	/// </summary>
	int m_questCount = 0;

	/// <summary>
	/// Masters fetched in states 100 and 101, in this order, one request each; the list has 27
	/// entries. QUEST_MASTER must stay in this list and be decoded successfully, because the
	/// level-data loop reads m_QuestMaster.Length as its upper bound. Any id added here needs a
	/// matching case in ConvertToMasterData; an id without one yields null and no file is written.
	/// </summary>
	public static MasterDataRTD.MASTERDB[] m_masters = new MasterDataRTD.MASTERDB[]
	{
		MasterDataRTD.MASTERDB.USER_RANK_MASTER,
		MasterDataRTD.MASTERDB.UNIT_MASTER,
		MasterDataRTD.MASTERDB.PARTY_SKILL_MASTER,
		MasterDataRTD.MASTERDB.PARTY_SKILL_RANK_MASTER,
		MasterDataRTD.MASTERDB.ACTIVE_SKILL_MASTER,
		MasterDataRTD.MASTERDB.ACTIVE_SKILL_RANK_MASTER,
		MasterDataRTD.MASTERDB.ENEMY_UNIT_MASTER,
		MasterDataRTD.MASTERDB.QUEST_MASTER,
		MasterDataRTD.MASTERDB.LOGIN_BONUS_MASTER,
		MasterDataRTD.MASTERDB.SEQUENCE_LOGIN_BONUS_MASTER,
		MasterDataRTD.MASTERDB.GLOBAL_PARAM_MASTER,
		MasterDataRTD.MASTERDB.QUEST_CHALLENGE_MASTER,
		MasterDataRTD.MASTERDB.QUEST_CHALLENGE_REWARD_MASTER,
		MasterDataRTD.MASTERDB.SP_EVENT_MASTER,
		MasterDataRTD.MASTERDB.PANEL_SKILL_MASTER,
		MasterDataRTD.MASTERDB.PANEL_SKILL_RANK_MASTER,
		MasterDataRTD.MASTERDB.ACCESSORY_MASTER,
		MasterDataRTD.MASTERDB.LIMIT_SKILL_MASTER,
		MasterDataRTD.MASTERDB.LIMIT_SKILL_RANK_MASTER,
		MasterDataRTD.MASTERDB.TALK_DIALOG_MASTER,
		MasterDataRTD.MASTERDB.QUEST_AREA_MASTER,
		MasterDataRTD.MASTERDB.QUEST_FIELD_MASTER,
		MasterDataRTD.MASTERDB.QUEST_WORLD_MASTER,
		MasterDataRTD.MASTERDB.GACHA_ITEM_MASTER,
		MasterDataRTD.MASTERDB.MAP_EVENT_MASTER,
		MasterDataRTD.MASTERDB.MAIN_ASSET_BUNDLE_MASTER,
		MasterDataRTD.MASTERDB.QUEST_ASSET_BUNDLE_MASTER,
	};

	protected override void Start()
	{
		base.Start();
	}

	/// <summary>
	/// The mode numbers are grouped by phase: 0 to 13 handle UUID, authorization and login; 100 and
	/// 101 handle the master downloads; 300 to 601 handle quest level data; 900 is the idle end
	/// state.
	/// </summary>
	protected void Update()
	{
		// When BaseUpdate returns false, the whole frame is skipped and m_Mode stays as it is.
		if(!BaseUpdate())
			return;

		switch (m_Mode)
		{
			case 0:
				// Load uuid
				SaveDataManager.Load();
				// A saved UUID equal to SaveDataManager.UUID_NA means none is stored yet. In that
				// case an API token is created before the UUID request is sent.
				if (SaveDataManager.m_UUID == SaveDataManager.UUID_NA)
				{
	                // create　APItoken for uuid
					ComManager.CreateAPIToken();
					ComManager.CreateUUID("CreateMDB", GlobalDefines.MainUnitNumber[0]);
					// State 1 polls the UUID request started just above.
					m_Mode = 1;
				}
				else
				{
					m_Mode = 10; //10 is Load UUID form database success.
				}
				break;


			case 1:
					// On failure the same UUID request is sent again and the state stays at 1. The
					// loop repeats until the return code is RestKit.ERROR_CODE.OK.
					if (ComManager.IsEnd())
					{
						if (ComManager.GetReturnCode() == RestKit.ERROR_CODE.OK)
						{
							m_Mode = 10; //10 is Load UUID form database success.
						}
						else
						{
							ComManager.CreateUUID("CreateMDB", GlobalDefines.MainUnitNumber[0]);
						}
					}
					break;


			case 10: //10 is Load UUID form database success.
				// AuthorizeUser runs as a coroutine, so its result arrives over later frames.
				// State 11 waits for ComManager.IsEnd() before the login starts.
				StartCoroutine(Singleton<ComManager>.Instance.AuthorizeUser(false));
				m_Mode++;
				break;

			case 11:
				if (ComManager.IsEnd())
				{
					m_Mode++;
				}
				break;
			case 12:
				// Login also runs as a coroutine, started only after authorization has finished,
				// and state 13 waits for it.
				StartCoroutine(Singleton<ComManager>.Instance.Login());
				m_Mode++;
				break;

			case 13:
				if (ComManager.IsEnd())
				{
					// 初期化
					m_count = 0;

					// m_count is reset to 0 just above, so the master download loop always starts
					// from the first entry of m_masters.
					m_Mode = 100;
				}
				break;

			case 100:
				// Requests the master at m_count. State 101 then polls for the result in
				// ComManager.m_Result (JSON text) and ComManager.m_ResultBytes (MessagePack
				// bytes).
				ComManager.GetMasterDB(m_masters[m_count], "0");

				m_Mode++;
				break;

			case 101:
				if (ComManager.IsEnd())
				{
					object work = null;

					// マスタデータを一時的な場所に格納する
					work = ConvertToMasterData(m_masters[m_count], ComManager.m_Result, ComManager.m_ResultBytes);

					// A null result means the payload in the expected format was missing, or the
					// master has no decoding case. No file is written, but m_count still advances,
					// so that master is skipped.
					if (work != null)
					{
						// バイナリ状態
						string dataPath = Application.dataPath + "/Resources/DataBaseBin/";
						// The file name is built from the enum name. For example, UNIT_MASTER is
						// saved as Application.dataPath +
						// "/Resources/DataBaseBin/UNIT_MASTER_Msg.bytes".
						string path = dataPath + m_masters[m_count].ToString() + "_Msg.bytes";
						// The decoded response object itself is serialized, not the raw reply
						// bytes, so the file holds the typed response as a MessagePack file.
						ClientData.StoreDataToPC_MsgPack(work, path);
					}

					m_count++;

					// 全部取れたのでクリア
					if (m_count == m_masters.Length)
					{
						// With 27 masters, the request for index 26 raises m_count to 27, which
						// equals m_masters.Length, so the loop moves to state 300. Every other
						// count returns to state 100 for the next master.
						m_Mode = 300;
					}
					else
						m_Mode = 100;
				}
				break;
			
			// クエストデータ取得前処理
			case 300:
					m_questCount = 0;
					// From here the flow goes straight to the per-id loop in state 600, not to
					// state 500.
					m_Mode = 600;
				break;

			////// クエストデータ取得
			case 500:
				// State 500 copies the decoded quest master into ClientData, then fetches all
				// level data in a single request. State 501 waits for that request to end and then
				// goes to 900.
				ClientData.m_QuestMaster = m_QuestMaster;

				Singleton<ComManager>.Instance.GetLevelDataMasterAll(true);
				m_Mode++;
				break;

			case 501:
				if (ComManager.IsEnd())
				{
					m_Mode = 900;
				}
				break;

			case 600:
				// Requests the level data whose id sits at m_questCount in
				// GlobalDefines.BUNDLE_LEVEL_DATA_MASTER_ID. State 601 waits for it to finish
				// before moving on.
				Singleton<ComManager>.Instance.GetLevelDataMaster(GlobalDefines.BUNDLE_LEVEL_DATA_MASTER_ID[m_questCount], true);
				m_Mode++;
				break;

			case 601:
				if (ComManager.IsEnd())
				{
					m_questCount++;
					// The loop stops at whichever is shorter, the id table or the quest master
					// array. For example, with 5 ids and 3 quest masters, the count runs 1, 2, 3
					// and stops at 3, so only the first 3 ids are requested.
					if (m_questCount >= GlobalDefines.BUNDLE_LEVEL_DATA_MASTER_ID.Length || m_questCount >= m_QuestMaster.Length)
						m_Mode = 900;
					else
						m_Mode = 600;
				}
				break;

			// End state. Nothing more is requested, and each later frame falls through here.
			case 900:
				break;
		}
	}

	// OS用マスターデータに渡せる形に変換する
	private static object ConvertToMasterData(MasterDataRTD.MASTERDB masterId, string json, byte[] msgPack)
	{
		// Decodes one master reply into its typed response object, chosen by masterId, and returns
		// it as object for the caller to serialize. It returns null when the payload in the
		// required format is absent or when masterId has no case. Every case follows the same
		// steps: decode from JSON with LitJson or from MessagePack with ClientData.sm_MsgPack,
		// pass the response's session_id to ComManager.SetSessionID, and return the response.
		object work = null;

		// Whether a master arrives as JSON or as MessagePack is decided per master by
		// MasterDBFormat.IsUseJSON. Only the payload for that format is checked and decoded; the
		// other one is ignored.
		bool useJson = MasterDataRTD.MasterDBFormat.IsUseJSON(masterId);

		// そのフォーマットで値が来てるかチェック
		if ((useJson && json == null) || (!useJson && msgPack == null))
			return null;

		switch (masterId)
		{
			case MasterDataRTD.MASTERDB.USER_RANK_MASTER:
				{
					CommunicationRTD.ResponseGetMaster_UserRankMaster recvJs = null;
					if (useJson)
						recvJs = LitJson.JsonMapper.ToObject<CommunicationRTD.ResponseGetMaster_UserRankMaster>(json);
					else
						recvJs = ClientData.sm_MsgPack.Unpack<CommunicationRTD.ResponseGetMaster_UserRankMaster>(msgPack);

					// The session id carried in each master reply is handed to ComManager as soon
					// as the reply is decoded, in this case and in every case below.
					ComManager.SetSessionID(recvJs.session_id);
					work = recvJs;
				}
				break;

			case MasterDataRTD.MASTERDB.UNIT_MASTER:
				{
					CommunicationRTD.ResponseGetMaster_UnitMaster recvJs = null;
					if (useJson)
						recvJs = LitJson.JsonMapper.ToObject<CommunicationRTD.ResponseGetMaster_UnitMaster>(json);
					else
						recvJs = ClientData.sm_MsgPack.Unpack<CommunicationRTD.ResponseGetMaster_UnitMaster>(msgPack);

					ComManager.SetSessionID(recvJs.session_id);
					work = recvJs;
				}
				break;

			case MasterDataRTD.MASTERDB.PARTY_SKILL_MASTER:
				{
					CommunicationRTD.ResponseGetMaster_PartySkillMaster recvJs = null;
					if (useJson)
						recvJs = LitJson.JsonMapper.ToObject<CommunicationRTD.ResponseGetMaster_PartySkillMaster>(json);
					else
						recvJs = ClientData.sm_MsgPack.Unpack<CommunicationRTD.ResponseGetMaster_PartySkillMaster>(msgPack);

					ComManager.SetSessionID(recvJs.session_id);
					work = recvJs;
				}
				break;

			case MasterDataRTD.MASTERDB.PARTY_SKILL_RANK_MASTER:
				{
					CommunicationRTD.ResponseGetMaster_PartySkillRankMaster recvJs = null;
					if (useJson)
						recvJs = LitJson.JsonMapper.ToObject<CommunicationRTD.ResponseGetMaster_PartySkillRankMaster>(json);
					else
						recvJs = ClientData.sm_MsgPack.Unpack<CommunicationRTD.ResponseGetMaster_PartySkillRankMaster>(msgPack);

					ComManager.SetSessionID(recvJs.session_id);
					work = recvJs;
				}
				break;

			case MasterDataRTD.MASTERDB.ACTIVE_SKILL_MASTER:
				{
					CommunicationRTD.ResponseGetMaster_ActiveSkillMaster recvJs = null;
					if (useJson)
						recvJs = LitJson.JsonMapper.ToObject<CommunicationRTD.ResponseGetMaster_ActiveSkillMaster>(json);
					else
						recvJs = ClientData.sm_MsgPack.Unpack<CommunicationRTD.ResponseGetMaster_ActiveSkillMaster>(msgPack);

					ComManager.SetSessionID(recvJs.session_id);
					work = recvJs;
				}
				break;

			case MasterDataRTD.MASTERDB.ACTIVE_SKILL_RANK_MASTER:
				{
					CommunicationRTD.ResponseGetMaster_ActiveSkillRankMaster recvJs = null;
					if (useJson)
						recvJs = LitJson.JsonMapper.ToObject<CommunicationRTD.ResponseGetMaster_ActiveSkillRankMaster>(json);
					else
						recvJs = ClientData.sm_MsgPack.Unpack<CommunicationRTD.ResponseGetMaster_ActiveSkillRankMaster>(msgPack);

					ComManager.SetSessionID(recvJs.session_id);
					work = recvJs;
				}
				break;

			case MasterDataRTD.MASTERDB.ENEMY_UNIT_MASTER:
				{
					CommunicationRTD.ResponseGetMaster_EnemyUnitMaster recvJs = null;
					if (useJson)
						recvJs = LitJson.JsonMapper.ToObject<CommunicationRTD.ResponseGetMaster_EnemyUnitMaster>(json);
					else
						recvJs = ClientData.sm_MsgPack.Unpack<CommunicationRTD.ResponseGetMaster_EnemyUnitMaster>(msgPack);

					ComManager.SetSessionID(recvJs.session_id);
					work = recvJs;
				}
				break;


			case MasterDataRTD.MASTERDB.QUEST_MASTER:
				{
					CommunicationRTD.ResponseGetMaster_QuestMaster recvJs = null;
					if (useJson)
						recvJs = LitJson.JsonMapper.ToObject<CommunicationRTD.ResponseGetMaster_QuestMaster>(json);
					else
						recvJs = ClientData.sm_MsgPack.Unpack<CommunicationRTD.ResponseGetMaster_QuestMaster>(msgPack);

					ComManager.SetSessionID(recvJs.session_id);
					// クエストマスター取得
					m_QuestMaster = recvJs.GetMaster();
					work = recvJs;
				}
				break;

			case MasterDataRTD.MASTERDB.SEQUENCE_LOGIN_BONUS_MASTER:
				{
					CommunicationRTD.ResponseGetMaster_SequenceLoginBonusMaster recvJs = null;
					if (useJson)
						recvJs = LitJson.JsonMapper.ToObject<CommunicationRTD.ResponseGetMaster_SequenceLoginBonusMaster>(json);
					else
						recvJs = ClientData.sm_MsgPack.Unpack<CommunicationRTD.ResponseGetMaster_SequenceLoginBonusMaster>(msgPack);

					ComManager.SetSessionID(recvJs.session_id);
					work = recvJs;
				}
				break;

			case MasterDataRTD.MASTERDB.LOGIN_BONUS_MASTER:
				{
					CommunicationRTD.ResponseGetMaster_LoginBonusMaster recvJs = null;
					if (useJson)
						recvJs = LitJson.JsonMapper.ToObject<CommunicationRTD.ResponseGetMaster_LoginBonusMaster>(json);
					else
						recvJs = ClientData.sm_MsgPack.Unpack<CommunicationRTD.ResponseGetMaster_LoginBonusMaster>(msgPack);

					ComManager.SetSessionID(recvJs.session_id);
					work = recvJs;
				}
				break;

			case MasterDataRTD.MASTERDB.SHOP_PRODUCT_MASTER:
				{
					CommunicationRTD.ResponseGetMaster_ShopProductMaster recvJs = null;
					if (useJson)
						recvJs = LitJson.JsonMapper.ToObject<CommunicationRTD.ResponseGetMaster_ShopProductMaster>(json);
					else
						recvJs = ClientData.sm_MsgPack.Unpack<CommunicationRTD.ResponseGetMaster_ShopProductMaster>(msgPack);

					ComManager.SetSessionID(recvJs.session_id);
					work = recvJs;
				}
				break;

			// The Android shop product master is decoded with the same response type as
			// SHOP_PRODUCT_MASTER; only the enum id differs.
			case MasterDataRTD.MASTERDB.SHOP_PRODUCT_MASTER_ANDROID:
				{
					CommunicationRTD.ResponseGetMaster_ShopProductMaster recvJs = null;
					if (useJson)
						recvJs = LitJson.JsonMapper.ToObject<CommunicationRTD.ResponseGetMaster_ShopProductMaster>(json);
					else
						recvJs = ClientData.sm_MsgPack.Unpack<CommunicationRTD.ResponseGetMaster_ShopProductMaster>(msgPack);

					ComManager.SetSessionID(recvJs.session_id);
					work = recvJs;
				}
				break;

			case MasterDataRTD.MASTERDB.GLOBAL_PARAM_MASTER:
				{
					CommunicationRTD.ResponseGetMaster_GlobalParamMaster recvJs = null;
					if (useJson)
						recvJs = LitJson.JsonMapper.ToObject<CommunicationRTD.ResponseGetMaster_GlobalParamMaster>(json);
					else
						recvJs = ClientData.sm_MsgPack.Unpack<CommunicationRTD.ResponseGetMaster_GlobalParamMaster>(msgPack);

					ComManager.SetSessionID(recvJs.session_id);
					work = recvJs;
				}
				break;

			case MasterDataRTD.MASTERDB.QUEST_CHALLENGE_MASTER:
				{
					CommunicationRTD.ResponseGetMaster_ChallengeMaster recvJs = null;
					if (useJson)
						recvJs = LitJson.JsonMapper.ToObject<CommunicationRTD.ResponseGetMaster_ChallengeMaster>(json);
					else
						recvJs = ClientData.sm_MsgPack.Unpack<CommunicationRTD.ResponseGetMaster_ChallengeMaster>(msgPack);

					ComManager.SetSessionID(recvJs.session_id);
					work = recvJs;
				}
				break;

			case MasterDataRTD.MASTERDB.QUEST_CHALLENGE_REWARD_MASTER:
				{
					CommunicationRTD.ResponseGetMaster_ChallengeRewardMaster recvJs = null;
					if (useJson)
						recvJs = LitJson.JsonMapper.ToObject<CommunicationRTD.ResponseGetMaster_ChallengeRewardMaster>(json);
					else
						recvJs = ClientData.sm_MsgPack.Unpack<CommunicationRTD.ResponseGetMaster_ChallengeRewardMaster>(msgPack);

					ComManager.SetSessionID(recvJs.session_id);
					work = recvJs;
				}
				break;

			case MasterDataRTD.MASTERDB.SP_EVENT_MASTER:
				{
					CommunicationRTD.ResponseGetMaster_SpEventMaster recvJs = null;
					if (useJson)
						recvJs = LitJson.JsonMapper.ToObject<CommunicationRTD.ResponseGetMaster_SpEventMaster>(json);
					else
						recvJs = ClientData.sm_MsgPack.Unpack<CommunicationRTD.ResponseGetMaster_SpEventMaster>(msgPack);

					ComManager.SetSessionID(recvJs.session_id);
					work = recvJs;
				}
				break;

			case MasterDataRTD.MASTERDB.PANEL_SKILL_MASTER:
				{
					CommunicationRTD.ResponseGetMaster_PanelSkillMaster recvJs = null;
					if (useJson)
						recvJs = LitJson.JsonMapper.ToObject<CommunicationRTD.ResponseGetMaster_PanelSkillMaster>(json);
					else
						recvJs = ClientData.sm_MsgPack.Unpack<CommunicationRTD.ResponseGetMaster_PanelSkillMaster>(msgPack);

					ComManager.SetSessionID(recvJs.session_id);
					work = recvJs;
				}
				break;

			case MasterDataRTD.MASTERDB.PANEL_SKILL_RANK_MASTER:
				{
					CommunicationRTD.ResponseGetMaster_PanelSkillRankMaster recvJs = null;
					if (useJson)
						recvJs = LitJson.JsonMapper.ToObject<CommunicationRTD.ResponseGetMaster_PanelSkillRankMaster>(json);
					else
						recvJs = ClientData.sm_MsgPack.Unpack<CommunicationRTD.ResponseGetMaster_PanelSkillRankMaster>(msgPack);

					ComManager.SetSessionID(recvJs.session_id);
					work = recvJs;
				}
				break;

			case MasterDataRTD.MASTERDB.ACCESSORY_MASTER:
				{
					CommunicationRTD.ResponseGetMaster_AccessoryMaster recvJs = null;
					if (useJson)
						recvJs = LitJson.JsonMapper.ToObject<CommunicationRTD.ResponseGetMaster_AccessoryMaster>(json);
					else
						recvJs = ClientData.sm_MsgPack.Unpack<CommunicationRTD.ResponseGetMaster_AccessoryMaster>(msgPack);

					ComManager.SetSessionID(recvJs.session_id);
					work = recvJs;
				}
				break;

			// The SPIRITS_TREE cases decode into the generic ResponseGetMaster<T>, with T set to
			// the matching MasterDataRTD type, rather than into a dedicated response class.
			case MasterDataRTD.MASTERDB.SPIRITS_TREE:
				{
					CommunicationRTD.ResponseGetMaster<MasterDataRTD.SpiritsTreeMaster> recvJs = null;
					if (useJson)
						recvJs = LitJson.JsonMapper.ToObject<CommunicationRTD.ResponseGetMaster<MasterDataRTD.SpiritsTreeMaster>>(json);
					else
						recvJs = ClientData.sm_MsgPack.Unpack<CommunicationRTD.ResponseGetMaster<MasterDataRTD.SpiritsTreeMaster>>(msgPack);

					ComManager.SetSessionID(recvJs.session_id);
					work = recvJs;
				}
				break;

			case MasterDataRTD.MASTERDB.SPIRITS_TREE_NUTS:
				{
					CommunicationRTD.ResponseGetMaster<MasterDataRTD.SpiritsNutsMaster> recvJs = null;
					if (useJson)
						recvJs = LitJson.JsonMapper.ToObject<CommunicationRTD.ResponseGetMaster<MasterDataRTD.SpiritsNutsMaster>>(json);
					else
						recvJs = ClientData.sm_MsgPack.Unpack<CommunicationRTD.ResponseGetMaster<MasterDataRTD.SpiritsNutsMaster>>(msgPack);

					ComManager.SetSessionID(recvJs.session_id);
					work = recvJs;
				}
				break;

			case MasterDataRTD.MASTERDB.SPIRITS_TREE_NUTS_POS:
				{
					CommunicationRTD.ResponseGetMaster<MasterDataRTD.SpiritsNutsPositionMaster> recvJs = null;
					if (useJson)
						recvJs = LitJson.JsonMapper.ToObject<CommunicationRTD.ResponseGetMaster<MasterDataRTD.SpiritsNutsPositionMaster>>(json);
					else
						recvJs = ClientData.sm_MsgPack.Unpack<CommunicationRTD.ResponseGetMaster<MasterDataRTD.SpiritsNutsPositionMaster>>(msgPack);

					ComManager.SetSessionID(recvJs.session_id);
					work = recvJs;
				}
				break;

			case MasterDataRTD.MASTERDB.SPIRITS_TREE_ADD:
				{
					CommunicationRTD.ResponseGetMaster<MasterDataRTD.SpiritsAddMaster> recvJs = null;
					if (useJson)
						recvJs = LitJson.JsonMapper.ToObject<CommunicationRTD.ResponseGetMaster<MasterDataRTD.SpiritsAddMaster>>(json);
					else
						recvJs = ClientData.sm_MsgPack.Unpack<CommunicationRTD.ResponseGetMaster<MasterDataRTD.SpiritsAddMaster>>(msgPack);

					ComManager.SetSessionID(recvJs.session_id);
					work = recvJs;
				}
				break;

			case MasterDataRTD.MASTERDB.SPIRITS_TREE_COLLECTION:
				{
					CommunicationRTD.ResponseGetMaster<MasterDataRTD.SpiritsCollectionMaster> recvJs = null;
					if (useJson)
						recvJs = LitJson.JsonMapper.ToObject<CommunicationRTD.ResponseGetMaster<MasterDataRTD.SpiritsCollectionMaster>>(json);
					else
						recvJs = ClientData.sm_MsgPack.Unpack<CommunicationRTD.ResponseGetMaster<MasterDataRTD.SpiritsCollectionMaster>>(msgPack);

					ComManager.SetSessionID(recvJs.session_id);
					work = recvJs;
				}
				break;

			case MasterDataRTD.MASTERDB.SPIRITS_TREE_ACTION:
				{
					CommunicationRTD.ResponseGetMaster<MasterDataRTD.SpiritsActionMaster> recvJs = null;
					if (useJson)
						recvJs = LitJson.JsonMapper.ToObject<CommunicationRTD.ResponseGetMaster<MasterDataRTD.SpiritsActionMaster>>(json);
					else
						recvJs = ClientData.sm_MsgPack.Unpack<CommunicationRTD.ResponseGetMaster<MasterDataRTD.SpiritsActionMaster>>(msgPack);

					ComManager.SetSessionID(recvJs.session_id);
					work = recvJs;
				}
				break;

			case MasterDataRTD.MASTERDB.SPIRITS_TREE_CHIBI_POS:
				{
					CommunicationRTD.ResponseGetMaster<MasterDataRTD.SpiritsPositionMaster> recvJs = null;
					if (useJson)
						recvJs = LitJson.JsonMapper.ToObject<CommunicationRTD.ResponseGetMaster<MasterDataRTD.SpiritsPositionMaster>>(json);
					else
						recvJs = ClientData.sm_MsgPack.Unpack<CommunicationRTD.ResponseGetMaster<MasterDataRTD.SpiritsPositionMaster>>(msgPack);

					ComManager.SetSessionID(recvJs.session_id);
					work = recvJs;
				}
				break;

			case MasterDataRTD.MASTERDB.SPIRITS_TREE_PARAM:
				{
					CommunicationRTD.ResponseGetMaster<MasterDataRTD.SpiritsParamMaster> recvJs = null;
					if (useJson)
						recvJs = LitJson.JsonMapper.ToObject<CommunicationRTD.ResponseGetMaster<MasterDataRTD.SpiritsParamMaster>>(json);
					else
						recvJs = ClientData.sm_MsgPack.Unpack<CommunicationRTD.ResponseGetMaster<MasterDataRTD.SpiritsParamMaster>>(msgPack);

					ComManager.SetSessionID(recvJs.session_id);
					work = recvJs;
				}
				break;

			case MasterDataRTD.MASTERDB.SPIRITS_TREE_NUTS_QUEUE:
				{
					CommunicationRTD.ResponseGetMaster<MasterDataRTD.SpiritsNutsQueueMaster> recvJs = null;
					if (useJson)
						recvJs = LitJson.JsonMapper.ToObject<CommunicationRTD.ResponseGetMaster<MasterDataRTD.SpiritsNutsQueueMaster>>(json);
					else
						recvJs = ClientData.sm_MsgPack.Unpack<CommunicationRTD.ResponseGetMaster<MasterDataRTD.SpiritsNutsQueueMaster>>(msgPack);

					ComManager.SetSessionID(recvJs.session_id);
					work = recvJs;
				}
				break;

			case MasterDataRTD.MASTERDB.QUEST_AREA_MASTER:
				{
					CommunicationRTD.ResponseGetMaster_QuestAreaMaster recvJs = null;
					if (useJson)
						recvJs = LitJson.JsonMapper.ToObject<CommunicationRTD.ResponseGetMaster_QuestAreaMaster>(json);
					else
						recvJs = ClientData.sm_MsgPack.Unpack<CommunicationRTD.ResponseGetMaster_QuestAreaMaster>(msgPack);

					ComManager.SetSessionID(recvJs.session_id);
					work = recvJs;
				}
				break;

			case MasterDataRTD.MASTERDB.QUEST_FIELD_MASTER:
				{
					CommunicationRTD.ResponseGetMaster_QuestFieldMaster recvJs = null;
					if (useJson)
						recvJs = LitJson.JsonMapper.ToObject<CommunicationRTD.ResponseGetMaster_QuestFieldMaster>(json);
					else
						recvJs = ClientData.sm_MsgPack.Unpack<CommunicationRTD.ResponseGetMaster_QuestFieldMaster>(msgPack);

					ComManager.SetSessionID(recvJs.session_id);
					work = recvJs;
				}
				break;

			case MasterDataRTD.MASTERDB.QUEST_WORLD_MASTER:
				{
					CommunicationRTD.ResponseGetMaster_QuestWorldMaster recvJs = null;
					if (useJson)
						recvJs = LitJson.JsonMapper.ToObject<CommunicationRTD.ResponseGetMaster_QuestWorldMaster>(json);
					else
						recvJs = ClientData.sm_MsgPack.Unpack<CommunicationRTD.ResponseGetMaster_QuestWorldMaster>(msgPack);

					ComManager.SetSessionID(recvJs.session_id);
					work = recvJs;
				}
				break;

			case MasterDataRTD.MASTERDB.GACHA_ITEM_MASTER:
				{
					CommunicationRTD.ResponseGetMaster_GachaItemMaster recvJs = null;
					if (useJson)
						recvJs = LitJson.JsonMapper.ToObject<CommunicationRTD.ResponseGetMaster_GachaItemMaster>(json);
					else
						recvJs = ClientData.sm_MsgPack.Unpack<CommunicationRTD.ResponseGetMaster_GachaItemMaster>(msgPack);

					ComManager.SetSessionID(recvJs.session_id);
					work = recvJs;
				}
				break;

			case MasterDataRTD.MASTERDB.LIMIT_SKILL_MASTER:
				{
					CommunicationRTD.ResponseGetMaster_LimitSkillMaster recvJs = null;
					if (useJson)
						recvJs = LitJson.JsonMapper.ToObject<CommunicationRTD.ResponseGetMaster_LimitSkillMaster>(json);
					else
						recvJs = ClientData.sm_MsgPack.Unpack<CommunicationRTD.ResponseGetMaster_LimitSkillMaster>(msgPack);

					ComManager.SetSessionID(recvJs.session_id);
					work = recvJs;
				}
				break;

			case MasterDataRTD.MASTERDB.LIMIT_SKILL_RANK_MASTER:
				{
					CommunicationRTD.ResponseGetMaster_LimitSkillRankMaster recvJs = null;
					if (useJson)
						recvJs = LitJson.JsonMapper.ToObject<CommunicationRTD.ResponseGetMaster_LimitSkillRankMaster>(json);
					else
						recvJs = ClientData.sm_MsgPack.Unpack<CommunicationRTD.ResponseGetMaster_LimitSkillRankMaster>(msgPack);

					ComManager.SetSessionID(recvJs.session_id);
					work = recvJs;
				}
				break;

			case MasterDataRTD.MASTERDB.TALK_DIALOG_MASTER:
				{
					CommunicationRTD.ResponseGetMaster_TalkDialogMaster recvJs = null;
					if (useJson)
						recvJs = LitJson.JsonMapper.ToObject<CommunicationRTD.ResponseGetMaster_TalkDialogMaster>(json);
					else
						recvJs = ClientData.sm_MsgPack.Unpack<CommunicationRTD.ResponseGetMaster_TalkDialogMaster>(msgPack);

					ComManager.SetSessionID(recvJs.session_id);
					work = recvJs;
				}
				break;

			case MasterDataRTD.MASTERDB.MAP_EVENT_MASTER:
				{
					CommunicationRTD.ResponseGetMaster_MapEventMaster recvJs = null;
					if (useJson)
						recvJs = LitJson.JsonMapper.ToObject<CommunicationRTD.ResponseGetMaster_MapEventMaster>(json);
					else
						recvJs = ClientData.sm_MsgPack.Unpack<CommunicationRTD.ResponseGetMaster_MapEventMaster>(msgPack);

					ComManager.SetSessionID(recvJs.session_id);
					work = recvJs;
				}
				break;

			case MasterDataRTD.MASTERDB.MAIN_ASSET_BUNDLE_MASTER:
				{
					CommunicationRTD.ResponseGetMaster_MainAssetBundleMaster recvJs = null;
					if (useJson)
						recvJs = LitJson.JsonMapper.ToObject<CommunicationRTD.ResponseGetMaster_MainAssetBundleMaster>(json);
					else
						recvJs = ClientData.sm_MsgPack.Unpack<CommunicationRTD.ResponseGetMaster_MainAssetBundleMaster>(msgPack);

					ComManager.SetSessionID(recvJs.session_id);
					work = recvJs;
				}
				break;

			case MasterDataRTD.MASTERDB.QUEST_ASSET_BUNDLE_MASTER:
				{
					CommunicationRTD.ResponseGetMaster_QuestAssetBundleMaster recvJs = null;
					if (useJson)
						recvJs = LitJson.JsonMapper.ToObject<CommunicationRTD.ResponseGetMaster_QuestAssetBundleMaster>(json);
					else
						recvJs = ClientData.sm_MsgPack.Unpack<CommunicationRTD.ResponseGetMaster_QuestAssetBundleMaster>(msgPack);

					ComManager.SetSessionID(recvJs.session_id);
					work = recvJs;
				}
				break;
		}

		// work stays null if masterId matched no case, and the caller then skips writing a file
		// for it.
		return work;
	}
}
