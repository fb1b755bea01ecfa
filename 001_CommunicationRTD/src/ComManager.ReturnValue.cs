/*
 * Turns the raw text reply of the last server request into client state. ChangeReturnValue first
 * sorts the reply into an empty body, a transport error, a body too short to read, an unparsable
 * body, or a result code that CheckReturnCode rejects, and records a retry or error state in
 * m_LastError and m_DisplayErrorCode. Only replies that pass those checks, plus a product-list
 * reply flagged PURCHASE_STOP, are deserialized with LitJson into the response type chosen by
 * m_LastPHP, which must already name the request this reply answers. Each branch then copies
 * fields into the static ClientData store, into other singletons, or into ComManager's own fields
 * such as the quest present lists. Callers read the outcome afterwards through m_LastError,
 * m_Result and whatever fields the matching branch filled.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public partial class ComManager : Singleton<ComManager>
{
	/// <summary>
	/// Static, so it works only on static state. It returns nothing and reports through
	/// m_LastError, m_DisplayErrorCode, m_Result and the fields each branch fills. str is the reply
	/// body; err is non-null when the request itself failed.
	/// </summary>
	private static void ChangeReturnValue(string str, string err)
	{
		// Default display code. Each early exit below either keeps it or replaces it with a
		// COM_RESULT text, and the accepted path leaves it unchanged.
		m_DisplayErrorCode = "0001";
		// m_Result keeps the raw text even when the reply is rejected. Branches below deserialize
		// from either m_Result or str, which hold the same string from here on. Clearing
		// m_ResultBytes keeps a byte payload from an earlier reply from surviving this call.
		m_Result = str;
		m_ResultBytes = null;
		// A null or empty body, or any error text, is treated as retryable. The display code
		// becomes CLIENT_ERROR only when err is set, so an empty body with no err keeps the
		// default code.
		if (str == null || str.Length < 1 || err != null)
		{
			m_LastError = CommunicationRTD.PROC_CODE.RETRY;
			if (err != null)
			{
				// Concatenating with string.Empty gives the enum value's ToString text, not its
				// number.
				m_DisplayErrorCode = string.Empty + CommunicationRTD.COM_RESULT.CLIENT_ERROR;
			}
			return;
		}
		// Kept in scope for the whole method because the friend branches below compare it against
		// specific codes.
		int result_code = 0;
		// The header parse reads a fixed 16-character prefix, so a shorter body cannot be read and
		// is retried with PARSE_FAILED.
		if (str.Length < 16)
		{
			m_LastError = CommunicationRTD.PROC_CODE.RETRY;
			m_DisplayErrorCode = string.Empty + CommunicationRTD.COM_RESULT.PARSE_FAILED;
			return;
		}
		// The result code is the text after the first colon of the prefix's first comma-separated
		// field. For example, a body starting {"code":4096,"result" gives the prefix
		// {"code":4096,"re and the first field {"code":4096. That field splits into {"code" and
		// 4096, so result_code becomes 4096.
		string s = str.Substring(0, 16);
		string[] prefixFields = s.Split(","[0]);
		string[] codeParts = prefixFields[0].Split(":"[0]);
		// Unlike the checks above, a prefix with no colon or a non-integer after it is reported as
		// ERROR, not RETRY. Any parts after the second are ignored.
		if (codeParts.Length < 2 || !int.TryParse(codeParts[1], out result_code))
		{
			m_LastError = CommunicationRTD.PROC_CODE.ERROR;
			m_DisplayErrorCode = string.Empty + CommunicationRTD.COM_RESULT.PARSE_FAILED;
			return;
		}
		// CheckReturnCode maps the server code to a PROC_CODE, and zero means the reply is
		// accepted. m_ErrorMsg is reset here, so within this method only the product-list branch
		// can leave a message for this reply.
		m_LastError = CheckReturnCode(result_code);
		m_ErrorMsg = null;
		// Rejected codes stop here without applying any data. There are two exceptions: a
		// move-save-data ERROR is renamed MOVE_DATA_FAILD before returning, and a product-list
		// PURCHASE_STOP falls through so its body is still read.
		if (m_LastError != 0)
		{
			switch (m_LastPHP)
			{
			// Only ERROR is renamed; other rejected codes for this request return with their
			// CheckReturnCode value.
			case PHP.ADRS_MOVE_SAVE_DATA:
				if (m_LastError == CommunicationRTD.PROC_CODE.ERROR)
				{
					m_LastError = CommunicationRTD.PROC_CODE.MOVE_DATA_FAILD;
				}
				return;
			// break leaves the switch and continues to the apply step below; the return exits the
			// method.
			case PHP.ADRS_GET_PRODUCT_LIST:
				if (m_LastError != CommunicationRTD.PROC_CODE.PURCHASE_STOP)
				{
					return;
				}
				break;
			default:
				return;
			}
		}
		// Stamped before the dispatch, so it is set even when a branch later overwrites
		// m_LastError. That happens in CREATE_USER, the friend request branches, field crash
		// master and status.
		m_LastAuthorizeTime = ClientData.GetNowTime();
		// Dispatch on the request kind. Each case deserializes the body into the matching
		// CommunicationRTD response type. Kinds with an empty case, and any kind not listed,
		// change nothing beyond the timestamp above.
		switch (m_LastPHP)
		{
		case PHP.ADRS_CONTINUE_QUEST:
		{
			// Overwrites the cached profile field by field. Fields not listed, such as tutorial
			// and quest flags or payment_total, keep their previous values.
			CommunicationRTD.ResponseContinueQuest responseContinueQuest = LitJson.JsonMapper.ToObject<CommunicationRTD.ResponseContinueQuest>(str);
			ClientData.m_ComPlayerData.user_id = responseContinueQuest.result.user_id;
			ClientData.m_ComPlayerData.user_name = responseContinueQuest.result.user_name;
			ClientData.m_ComPlayerData.action_point = responseContinueQuest.result.action_point;
			ClientData.m_ComPlayerData.max_action_point = responseContinueQuest.result.max_action_point;
			ClientData.m_ComPlayerData.action_point_recover = responseContinueQuest.result.action_point_recover;
			ClientData.m_ComPlayerData.game_money = responseContinueQuest.result.game_money;
			ClientData.m_ComPlayerData.total_paid_point = responseContinueQuest.result.total_paid_point;
			ClientData.m_ComPlayerData.paid_point = responseContinueQuest.result.paid_point;
			ClientData.m_ComPlayerData.free_paid_point = responseContinueQuest.result.free_paid_point;
			ClientData.m_ComPlayerData.friend_point = responseContinueQuest.result.friend_point;
			ClientData.m_ComPlayerData.rank = responseContinueQuest.result.rank;
			ClientData.m_ComPlayerData.exp = responseContinueQuest.result.exp;
			ClientData.m_ComPlayerData.max_unit = responseContinueQuest.result.max_unit;
			ClientData.m_ComPlayerData.max_cost = responseContinueQuest.result.max_cost;
			ClientData.m_ComPlayerData.max_friend = responseContinueQuest.result.max_friend;
			ClientData.m_ComPlayerData.login_days = responseContinueQuest.result.login_days;
			ClientData.m_ComPlayerData.sequence_login_days = responseContinueQuest.result.sequence_login_days;
			break;
		}
		case PHP.ADRS_CREATE_USER:
		{
			CommunicationRTD.ResponseCreateUser responseCreateUser = LitJson.JsonMapper.ToObject<CommunicationRTD.ResponseCreateUser>(str);
			// When the parsed code equals 8193, m_LastError becomes RETRY and the break skips
			// every assignment, so no partial profile is stored.
			if (responseCreateUser.code == 8193)
			{
				m_LastError = CommunicationRTD.PROC_CODE.RETRY;
				break;
			}
			// Unlike the continue-quest copy, this one also sets tutorial, clear and new flags.
			ClientData.m_ComPlayerData.user_id = responseCreateUser.result.user_id;
			ClientData.m_ComPlayerData.user_name = responseCreateUser.result.user_name;
			ClientData.m_ComPlayerData.action_point = responseCreateUser.result.action_point;
			ClientData.m_ComPlayerData.action_point_recover = responseCreateUser.result.action_point_recover;
			ClientData.m_ComPlayerData.max_action_point = responseCreateUser.result.max_action_point;
			ClientData.m_ComPlayerData.game_money = responseCreateUser.result.game_money;
			ClientData.m_ComPlayerData.total_paid_point = responseCreateUser.result.total_paid_point;
			ClientData.m_ComPlayerData.paid_point = responseCreateUser.result.paid_point;
			ClientData.m_ComPlayerData.free_paid_point = responseCreateUser.result.free_paid_point;
			ClientData.m_ComPlayerData.friend_point = responseCreateUser.result.friend_point;
			ClientData.m_ComPlayerData.rank = responseCreateUser.result.rank;
			ClientData.m_ComPlayerData.exp = responseCreateUser.result.exp;
			ClientData.m_ComPlayerData.max_unit = responseCreateUser.result.max_unit;
			ClientData.m_ComPlayerData.max_cost = responseCreateUser.result.max_cost;
			ClientData.m_ComPlayerData.max_friend = responseCreateUser.result.max_friend;
			ClientData.m_ComPlayerData.login_days = responseCreateUser.result.login_days;
			ClientData.m_ComPlayerData.sequence_login_days = responseCreateUser.result.sequence_login_days;
			ClientData.m_ComPlayerData.tutorial_flags = responseCreateUser.result.tutorial_flags;
			ClientData.m_ComPlayerData.quest_clear_flags = responseCreateUser.result.quest_clear_flags;
			// Challenge state is written to the login record, so it is skipped when no login
			// record has been stored.
			if (ClientData.m_PlayerLogin != null)
			{
				ClientData.m_PlayerLogin.quest_challenge_state = responseCreateUser.result.quest_challenge_state;
				ClientData.m_PlayerLogin.quest_challenge_reward_state = responseCreateUser.result.quest_challenge_reward_state;
			}
			// The new flags for quests, areas and fields replace the cached ones.
			ClientData.m_ComPlayerData.quest_new_flags = responseCreateUser.result.quest_new_flags;
			ClientData.m_ComPlayerData.quest_area_new_flags = responseCreateUser.result.quest_area_new_flags;
			ClientData.m_ComPlayerData.quest_field_new_flags = responseCreateUser.result.quest_field_new_flags;
			// Existing units are cleared before AddUnits, so the reply's units replace the held
			// ones instead of joining them.
			if (ClientData.m_PlayerUnits != null)
			{
				ClientData.m_PlayerUnits.Clear();
			}
			ClientData.m_PartyInfo = responseCreateUser.result.party;
			ClientData.AddUnits(responseCreateUser.result.get_units);
			// Records both the server's local creation time and Time.realtimeSinceStartup;
			// ADRS_LOGIN sets the same realtime field.
			ClientData.m_CreateUserTime = responseCreateUser.result.sv_local_now_date;
			m_LoginTime_from_AppStart = Time.realtimeSinceStartup;
			break;
		}
		case PHP.ADRS_GET_TUTORIAL_UNIT:
		{
			CommunicationRTD.ResponseGetTutorialUnit responseGetTutorialUnit = LitJson.JsonMapper.ToObject<CommunicationRTD.ResponseGetTutorialUnit>(str);
			// Sets the party and adds the reply's units without clearing existing ones first.
			ClientData.m_PartyInfo = responseGetTutorialUnit.result.party;
			ClientData.AddUnits(responseGetTutorialUnit.result.get_units);
			break;
		}
		case PHP.ADRS_AUTH_USER:
			// The whole auth reply is kept in m_Response; nothing else is applied.
			m_Response = LitJson.JsonMapper.ToObject<CommunicationRTD.ResponseData>(str);
			break;
		case PHP.ADRS_LOGIN:
		{
			CommunicationRTD.ResponseLogin responseLogin = LitJson.JsonMapper.ToObject<CommunicationRTD.ResponseLogin>(str);
			// The login record is stored first because the following lines read payment_total,
			// sequence_login_days and the push flag from it.
			ClientData.m_PlayerLogin = responseLogin.result;
			ClientData.m_PlayerLoginTime = ClientData.GetLoginTime();
			// Seconds since application start, taken at the moment the login reply is applied.
			m_LoginTime_from_AppStart = Time.realtimeSinceStartup;
			ClientData.m_ComPlayerData.payment_total = ClientData.m_PlayerLogin.payment_total;
			ClientData.m_ComPlayerData.sequence_login_days = ClientData.m_PlayerLogin.sequence_login_days;
			// Copies the server's push flag into SaveDataManager.m_PUSH.
			SaveDataManager.m_PUSH = ClientData.m_PlayerLogin.push_enable_flag;
			ClientData.m_MapEventCount = responseLogin.result.map_event_count;
			break;
		}
		case PHP.ADRS_GET_MASTER:
			// Only the hash-only form of the master reply is handled here. When m_MasterHashOnly
			// is false, the body is left in m_Result unparsed.
			if (m_MasterHashOnly)
			{
				CommunicationRTD.ResponseGetMaster_Hash response = LitJson.JsonMapper.ToObject<CommunicationRTD.ResponseGetMaster_Hash>(m_Result);
				ProcessAfterGetMaster(response);
			}
			break;
		case PHP.ADRS_GET_LEVEL_DATA_MASTER:
		{
			CommunicationRTD.ResponseGetLevelDataMaster responseGetLevelDataMaster = LitJson.JsonMapper.ToObject<CommunicationRTD.ResponseGetLevelDataMaster>(m_Result);
			// Stored in a temporary field; nothing else is done with it in this method.
			m_LevelDataMasterTmp = responseGetLevelDataMaster.result;
			break;
		}
		case PHP.ADRS_GET_FRIENDS:
		{
			CommunicationRTD.ResponseFriends responseFriends = LitJson.JsonMapper.ToObject<CommunicationRTD.ResponseFriends>(m_Result);
			// The list copy is stamped with DateTime.Now, which is local time. ClearHelperInParty
			// then runs after the list is replaced, in the same order as the helpers branch.
			ClientData.CopyFriendData(DateTime.Now, responseFriends.result);
			ClientData.ClearHelperInParty();
			break;
		}
		case PHP.ADRS_SELECT_USER_CODE:
			// Only 4096 yields a search result. Any other accepted code sets m_SearchedFriend to
			// null, so an earlier search result does not remain.
			if (result_code == 4096)
			{
				CommunicationRTD.ResponseSearchFriend responseSearchFriend = LitJson.JsonMapper.ToObject<CommunicationRTD.ResponseSearchFriend>(m_Result);
				ClientData.m_SearchedFriend = responseSearchFriend.result;
			}
			else
			{
				ClientData.m_SearchedFriend = null;
			}
			break;
		case PHP.ADRS_SEND_FRIEND_REQUEST:
			// 4096 leaves m_LastError at its accepted value. 8704 and 8706 passed CheckReturnCode
			// but are rewritten here into specific friend errors; any other accepted code is left
			// as is.
			if (result_code == 4096)
			{
				break;
			}
			if (result_code == 8704)
			{
				m_LastError = CommunicationRTD.PROC_CODE.FRIEND_OVER;
			}
			else if (result_code == 8706)
			{
				m_LastError = CommunicationRTD.PROC_CODE.ALREADY_FRIEND;
			}
			break;
		case PHP.ADRS_ACCEPT_FRIEND_REQUEST:
			// Same scheme as sending a request, except that 8705 maps to FRIEND_OVER2 where
			// sending maps 8706 to ALREADY_FRIEND.
			if (result_code == 4096)
			{
				break;
			}
			if (result_code == 8704)
			{
				m_LastError = CommunicationRTD.PROC_CODE.FRIEND_OVER;
			}
			else if (result_code == 8705)
			{
				m_LastError = CommunicationRTD.PROC_CODE.FRIEND_OVER2;
			}
			break;
		case PHP.ADRS_DELETE_FRIEND:
			break;
		case PHP.ADRS_APP_STORE_PURCHASE_POINT:
		{
			// Only the paid point balances and payment_total change; every other profile field
			// keeps its value.
			CommunicationRTD.ResponseAppStorePurchasePoint responseAppStorePurchasePoint = LitJson.JsonMapper.ToObject<CommunicationRTD.ResponseAppStorePurchasePoint>(m_Result);
			ClientData.m_ComPlayerData.total_paid_point = responseAppStorePurchasePoint.result.total_paid_point;
			ClientData.m_ComPlayerData.paid_point = responseAppStorePurchasePoint.result.paid_point;
			ClientData.m_ComPlayerData.free_paid_point = responseAppStorePurchasePoint.result.free_paid_point;
			ClientData.m_ComPlayerData.payment_total = responseAppStorePurchasePoint.result.payment_total;
			break;
		}
		case PHP.ADRS_GET_HELPERS:
		{
			CommunicationRTD.ResponseHelpers responseHelpers = LitJson.JsonMapper.ToObject<CommunicationRTD.ResponseHelpers>(m_Result);
			// Same order as the friends branch: the copy is stamped with DateTime.Now, then
			// ClearHelperInParty runs.
			ClientData.CopyHelperData(DateTime.Now, responseHelpers.result);
			ClientData.ClearHelperInParty();
			break;
		}
		case PHP.ADRS_ORDER_QUEST:
		{
			CommunicationRTD.ResponseOrderQuest responseOrderQuest = LitJson.JsonMapper.ToObject<CommunicationRTD.ResponseOrderQuest>(m_Result);
			// Stamps the profile time together with the new action point values. Not every branch
			// that writes action_point does this: SALE_UNIT, CONTINUE_QUEST and CREATE_USER leave
			// m_ComPlayerDataTime unchanged.
			ClientData.m_ComPlayerDataTime = DateTime.Now;
			ClientData.m_ComPlayerData.action_point = responseOrderQuest.result.action_point;
			ClientData.m_ComPlayerData.action_point_recover = responseOrderQuest.result.action_point_recover;
			// The enemy list from the reply replaces m_LastGetEnemyInfo.
			ClientData.m_LastGetEnemyInfo = responseOrderQuest.result.enemy_info_list;
			break;
		}
		case PHP.ADRS_CLEAR_QUEST:
		{
			// Single-result form. The profile is refreshed from result.user, then the present
			// lists and m_QuestResultPlayer are rebuilt with exactly one entry each.
			CommunicationRTD.ResponseClearQuest responseClearQuest = LitJson.JsonMapper.ToObject<CommunicationRTD.ResponseClearQuest>(m_Result);
			ClientData.m_ComPlayerDataTime = DateTime.Now;
			ClientData.m_ComPlayerData.user_id = responseClearQuest.result.user.user_id;
			ClientData.m_ComPlayerData.user_name = responseClearQuest.result.user.user_name;
			ClientData.m_ComPlayerData.total_paid_point = responseClearQuest.result.user.total_paid_point;
			ClientData.m_ComPlayerData.action_point = responseClearQuest.result.user.action_point;
			ClientData.m_ComPlayerData.free_paid_point = responseClearQuest.result.user.free_paid_point;
			ClientData.m_ComPlayerData.action_point_recover = responseClearQuest.result.user.action_point_recover;
			ClientData.m_ComPlayerData.max_action_point = responseClearQuest.result.user.max_action_point;
			ClientData.m_ComPlayerData.game_money = responseClearQuest.result.user.game_money;
			ClientData.m_ComPlayerData.paid_point = responseClearQuest.result.user.paid_point;
			ClientData.m_ComPlayerData.friend_point = responseClearQuest.result.user.friend_point;
			ClientData.m_ComPlayerData.rank = responseClearQuest.result.user.rank;
			ClientData.m_ComPlayerData.exp = responseClearQuest.result.user.exp;
			ClientData.m_ComPlayerData.max_unit = responseClearQuest.result.user.max_unit;
			ClientData.m_ComPlayerData.max_cost = responseClearQuest.result.user.max_cost;
			ClientData.m_ComPlayerData.max_friend = responseClearQuest.result.user.max_friend;
			ClientData.m_ComPlayerData.login_days = responseClearQuest.result.user.login_days;
			ClientData.m_ComPlayerData.sequence_login_days = responseClearQuest.result.user.sequence_login_days;
			ClientData.m_ComPlayerData.quest_clear_flags = responseClearQuest.result.user.quest_clear_flags;
			ClientData.m_ComPlayerData.quest_new_flags = responseClearQuest.result.user.quest_new_flags;
			// Each list is created on first use and cleared otherwise. The same list objects are
			// reused, and each starts empty before this reply's entries are added.
			if (m_QuestPresentType == null)
			{
				m_QuestPresentType = new List<int>();
			}
			else
			{
				m_QuestPresentType.Clear();
			}
			if (m_QuestPresentParam0 == null)
			{
				m_QuestPresentParam0 = new List<int>();
			}
			else
			{
				m_QuestPresentParam0.Clear();
			}
			if (m_QuestPresentParam1 == null)
			{
				m_QuestPresentParam1 = new List<int>();
			}
			else
			{
				m_QuestPresentParam1.Clear();
			}
			if (ClientData.m_QuestResultPlayer == null)
			{
				ClientData.m_QuestResultPlayer = new List<CommunicationRTD.ComPlayerDataQC>();
			}
			else
			{
				ClientData.m_QuestResultPlayer.Clear();
			}
			m_QuestPresentType.Add(responseClearQuest.result.present_type);
			m_QuestPresentParam0.Add(responseClearQuest.result.present_param);
			// This reply carries one present parameter, so the second parameter list gets 0 to
			// keep all three lists the same length.
			m_QuestPresentParam1.Add(0);
			// A snapshot of the user's stats after the quest, kept apart from the live profile. It
			// leaves out user_id, user_name and the flag fields.
			CommunicationRTD.ComPlayerDataQC comPlayerDataQC = new CommunicationRTD.ComPlayerDataQC();
			comPlayerDataQC.total_paid_point = responseClearQuest.result.user.total_paid_point;
			comPlayerDataQC.action_point = responseClearQuest.result.user.action_point;
			comPlayerDataQC.free_paid_point = responseClearQuest.result.user.free_paid_point;
			comPlayerDataQC.action_point_recover = responseClearQuest.result.user.action_point_recover;
			comPlayerDataQC.max_action_point = responseClearQuest.result.user.max_action_point;
			comPlayerDataQC.game_money = responseClearQuest.result.user.game_money;
			comPlayerDataQC.paid_point = responseClearQuest.result.user.paid_point;
			comPlayerDataQC.friend_point = responseClearQuest.result.user.friend_point;
			comPlayerDataQC.rank = responseClearQuest.result.user.rank;
			comPlayerDataQC.exp = responseClearQuest.result.user.exp;
			comPlayerDataQC.max_unit = responseClearQuest.result.user.max_unit;
			comPlayerDataQC.max_cost = responseClearQuest.result.user.max_cost;
			comPlayerDataQC.max_friend = responseClearQuest.result.user.max_friend;
			comPlayerDataQC.login_days = responseClearQuest.result.user.login_days;
			comPlayerDataQC.sequence_login_days = responseClearQuest.result.user.sequence_login_days;
			ClientData.m_QuestResultPlayer.Add(comPlayerDataQC);
			// Units granted by the server are added first.
			ClientData.AddUnits(responseClearQuest.result.get_units);
			// A further unit is built locally and added like a server-sent unit. It uses
			// yorisiro_instance_id, the fixed unit_id 50000, level 1, zero bonuses, and exp from
			// MMResult.GetYorishiroExp().
			CommunicationRTD.UnitInfo unitInfo = new CommunicationRTD.UnitInfo();
			unitInfo.instance_id = responseClearQuest.result.yorisiro_instance_id;
			unitInfo.unit_id = 50000;
			unitInfo.member_id = 0;
			unitInfo.leader = 0;
			unitInfo.level = 1;
			unitInfo.exp = MMResult.GetYorishiroExp();
			unitInfo.bonus_limit = 0;
			unitInfo.bonus_life = 0;
			unitInfo.bonus_attack = 0;
			unitInfo.bonus_heal = 0;
			ClientData.AddUnit(unitInfo);
			break;
		}
		case PHP.ADRS_GET_UNITS:
		{
			CommunicationRTD.ResponseGetUnits responseGetUnits = LitJson.JsonMapper.ToObject<CommunicationRTD.ResponseGetUnits>(m_Result);
			// Party, accessories and units are all replaced from one reply, with accessories
			// copied before units and the unit copy stamped with DateTime.Now.
			ClientData.m_PartyInfo = responseGetUnits.result.party;
			ClientData.CopyAccessoryData(responseGetUnits.result.accessories);
			ClientData.CopyUnitData(DateTime.Now, responseGetUnits.result.units);
			break;
		}
		case PHP.ADRS_FORM_UNIT:
		{
			CommunicationRTD.ResponseFormUnits responseFormUnits = LitJson.JsonMapper.ToObject<CommunicationRTD.ResponseFormUnits>(m_Result);
			// Forming units only replaces the party record.
			ClientData.m_PartyInfo = responseFormUnits.result.party;
			break;
		}
		case PHP.ADRS_COMPOSE_UNIT:
		{
			CommunicationRTD.ResponseComposeUnit responseComposeUnit = LitJson.JsonMapper.ToObject<CommunicationRTD.ResponseComposeUnit>(m_Result);
			// When the reply has no result, both outputs are set to 0 so values from an earlier
			// compose do not carry over.
			if (responseComposeUnit.result != null && responseComposeUnit.result != null)
			{
				m_ComposeUnitResultExp = responseComposeUnit.result.add_exp;
				m_ComposeUnitResultType = responseComposeUnit.result.type;
			}
			else
			{
				m_ComposeUnitResultExp = 0;
				m_ComposeUnitResultType = 0;
			}
			break;
		}
		case PHP.ADRS_EVOLVE_UNIT:
			break;
		case PHP.ADRS_SALE_UNIT:
		{
			CommunicationRTD.ResponseSaleUnit responseSaleUnit = LitJson.JsonMapper.ToObject<CommunicationRTD.ResponseSaleUnit>(m_Result);
			// Selling writes action points into the profile, and the sale's recover_point goes to
			// m_RecoverPoint.
			ClientData.m_ComPlayerData.action_point = responseSaleUnit.result.action_point;
			ClientData.m_ComPlayerData.action_point_recover = responseSaleUnit.result.action_point_recover;
			m_RecoverPoint = responseSaleUnit.result.recover_point;
			break;
		}
		case PHP.ADRS_GET_SHOP_LIST:
			break;
		case PHP.ADRS_BUY_ACTION_POINT:
		// All four purchase kinds share one reply shape and are read with ResponseBuyActionPoint.
		// Unlike the other profile copies, this one also writes max_accessory, and it does not
		// write sequence_login_days.
		case PHP.ADRS_BUY_MAX_UNIT:
		case PHP.ADRS_BUY_MAX_FRIEND:
		case PHP.ADRS_BUY_MAX_ACCESSORY:
		{
			CommunicationRTD.ResponseBuyActionPoint responseBuyActionPoint = LitJson.JsonMapper.ToObject<CommunicationRTD.ResponseBuyActionPoint>(m_Result);
			ClientData.m_ComPlayerDataTime = DateTime.Now;
			ClientData.m_ComPlayerData.user_id = responseBuyActionPoint.result.user_id;
			ClientData.m_ComPlayerData.user_name = responseBuyActionPoint.result.user_name;
			ClientData.m_ComPlayerData.action_point = responseBuyActionPoint.result.action_point;
			ClientData.m_ComPlayerData.action_point_recover = responseBuyActionPoint.result.action_point_recover;
			ClientData.m_ComPlayerData.max_action_point = responseBuyActionPoint.result.max_action_point;
			ClientData.m_ComPlayerData.game_money = responseBuyActionPoint.result.game_money;
			ClientData.m_ComPlayerData.total_paid_point = responseBuyActionPoint.result.total_paid_point;
			ClientData.m_ComPlayerData.paid_point = responseBuyActionPoint.result.paid_point;
			ClientData.m_ComPlayerData.free_paid_point = responseBuyActionPoint.result.free_paid_point;
			ClientData.m_ComPlayerData.friend_point = responseBuyActionPoint.result.friend_point;
			ClientData.m_ComPlayerData.rank = responseBuyActionPoint.result.rank;
			ClientData.m_ComPlayerData.exp = responseBuyActionPoint.result.exp;
			ClientData.m_ComPlayerData.max_unit = responseBuyActionPoint.result.max_unit;
			ClientData.m_ComPlayerData.max_cost = responseBuyActionPoint.result.max_cost;
			ClientData.m_ComPlayerData.max_friend = responseBuyActionPoint.result.max_friend;
			ClientData.m_ComPlayerData.max_accessory = responseBuyActionPoint.result.max_accessory;
			ClientData.m_ComPlayerData.login_days = responseBuyActionPoint.result.login_days;
			break;
		}
		case PHP.ADRS_BUY_GACHA:
		{
			// Same profile copy as the buy branches, but without max_accessory.
			CommunicationRTD.ResponseBuyGacha responseBuyGacha = LitJson.JsonMapper.ToObject<CommunicationRTD.ResponseBuyGacha>(m_Result);
			ClientData.m_ComPlayerDataTime = DateTime.Now;
			ClientData.m_ComPlayerData.user_id = responseBuyGacha.result.user_id;
			ClientData.m_ComPlayerData.user_name = responseBuyGacha.result.user_name;
			ClientData.m_ComPlayerData.action_point = responseBuyGacha.result.action_point;
			ClientData.m_ComPlayerData.action_point_recover = responseBuyGacha.result.action_point_recover;
			ClientData.m_ComPlayerData.max_action_point = responseBuyGacha.result.max_action_point;
			ClientData.m_ComPlayerData.game_money = responseBuyGacha.result.game_money;
			ClientData.m_ComPlayerData.total_paid_point = responseBuyGacha.result.total_paid_point;
			ClientData.m_ComPlayerData.paid_point = responseBuyGacha.result.paid_point;
			ClientData.m_ComPlayerData.free_paid_point = responseBuyGacha.result.free_paid_point;
			ClientData.m_ComPlayerData.friend_point = responseBuyGacha.result.friend_point;
			ClientData.m_ComPlayerData.rank = responseBuyGacha.result.rank;
			ClientData.m_ComPlayerData.exp = responseBuyGacha.result.exp;
			ClientData.m_ComPlayerData.max_unit = responseBuyGacha.result.max_unit;
			ClientData.m_ComPlayerData.max_cost = responseBuyGacha.result.max_cost;
			ClientData.m_ComPlayerData.max_friend = responseBuyGacha.result.max_friend;
			ClientData.m_ComPlayerData.login_days = responseBuyGacha.result.login_days;
			// GetUnitData fills m_GachaGetUnits through an out parameter, replacing whatever it
			// held.
			responseBuyGacha.GetUnitData(out ClientData.m_GachaGetUnits);
			break;
		}
		case PHP.ADRS_GET_PRESENTS:
		{
			CommunicationRTD.ResponseGetPresents responseGetPresents = LitJson.JsonMapper.ToObject<CommunicationRTD.ResponseGetPresents>(m_Result);
			// Presents are copied with the current local time.
			ClientData.CopyPresentData(DateTime.Now, responseGetPresents.result);
			break;
		}
		case PHP.ADRS_GET_QUEST_INFO:
		{
			CommunicationRTD.ResponseGetQuestInfo responseGetQuestInfo = LitJson.JsonMapper.ToObject<CommunicationRTD.ResponseGetQuestInfo>(m_Result);
			// Picks the entry at index m_QuestHierarchy. If the list is empty or too short, a
			// newly constructed ServerBattleInfo is used instead. With three entries and
			// m_QuestHierarchy 3 the new one is used; with m_QuestHierarchy 2 the last entry is
			// taken.
			if (responseGetQuestInfo.result.Length <= 0 || responseGetQuestInfo.result.Length <= ClientData.m_QuestHierarchy)
			{
				m_ServerBattleInfo = new CommunicationRTD.ServerBattleInfo();
			}
			else
			{
				m_ServerBattleInfo = responseGetQuestInfo.result[ClientData.m_QuestHierarchy];
			}
			// A null challenge state leaves ClientData.m_ChallengeState as it was.
			if (m_ServerBattleInfo.quest_challenge_state != null)
			{
				ClientData.m_ChallengeState = m_ServerBattleInfo.quest_challenge_state;
			}
			// The continue count is taken only when quest_status is 1; every other status resets
			// it to 0.
			if (m_ServerBattleInfo.quest_status == 1)
			{
				m_ContinueCount = m_ServerBattleInfo.quest_continue;
			}
			else
			{
				m_ContinueCount = 0;
			}
			// Runs for every quest info reply, including the fallback case, and receives the whole
			// reply rather than the chosen entry.
			AssetBundleDefine.SetupVersionDirByGetQuestInfo(responseGetQuestInfo);
			break;
		}
		case PHP.ADRS_SEND_PRESENT:
			break;
		case PHP.ADRS_OPEN_PRESENT:
		{
			CommunicationRTD.ResponseOpenPresent responseOpenPresent = LitJson.JsonMapper.ToObject<CommunicationRTD.ResponseOpenPresent>(m_Result);
			// Full profile copy from the opened present's user record, stamped with the current
			// time.
			ClientData.m_ComPlayerDataTime = DateTime.Now;
			ClientData.m_ComPlayerData.user_id = responseOpenPresent.result.user.user_id;
			ClientData.m_ComPlayerData.user_name = responseOpenPresent.result.user.user_name;
			ClientData.m_ComPlayerData.action_point = responseOpenPresent.result.user.action_point;
			ClientData.m_ComPlayerData.action_point_recover = responseOpenPresent.result.user.action_point_recover;
			ClientData.m_ComPlayerData.max_action_point = responseOpenPresent.result.user.max_action_point;
			ClientData.m_ComPlayerData.game_money = responseOpenPresent.result.user.game_money;
			ClientData.m_ComPlayerData.total_paid_point = responseOpenPresent.result.user.total_paid_point;
			ClientData.m_ComPlayerData.paid_point = responseOpenPresent.result.user.paid_point;
			ClientData.m_ComPlayerData.free_paid_point = responseOpenPresent.result.user.free_paid_point;
			ClientData.m_ComPlayerData.friend_point = responseOpenPresent.result.user.friend_point;
			ClientData.m_ComPlayerData.rank = responseOpenPresent.result.user.rank;
			ClientData.m_ComPlayerData.exp = responseOpenPresent.result.user.exp;
			ClientData.m_ComPlayerData.max_unit = responseOpenPresent.result.user.max_unit;
			ClientData.m_ComPlayerData.max_cost = responseOpenPresent.result.user.max_cost;
			ClientData.m_ComPlayerData.max_friend = responseOpenPresent.result.user.max_friend;
			ClientData.m_ComPlayerData.login_days = responseOpenPresent.result.user.login_days;
			// A null or empty get_units skips unit handling entirely and leaves m_PresentUnit
			// unchanged.
			if (responseOpenPresent.result.get_units != null && responseOpenPresent.result.get_units.Length > 0)
			{
				// Sized to the reply, so slot i is filled on pass i of the loop.
				CommunicationRTD.UnitInfo[] presentUnits = new CommunicationRTD.UnitInfo[responseOpenPresent.result.get_units.Length];
				for (int i = 0; i < responseOpenPresent.result.get_units.Length; i++)
				{
					// m_PresentUnit is overwritten on each pass, so after the loop it holds the
					// reply's last unit. SetMasterRecord is called on each unit in turn.
					ClientData.m_PresentUnit = responseOpenPresent.result.get_units[i];
					ClientData.m_PresentUnit.SetMasterRecord();
					// The server's total_exp becomes the local exp and bonuses start at 0. All
					// built units are added in one AddUnits call after the loop.
					CommunicationRTD.UnitInfo unitInfo = new CommunicationRTD.UnitInfo();
					unitInfo.instance_id = responseOpenPresent.result.get_units[i].instance_id;
					unitInfo.unit_id = responseOpenPresent.result.get_units[i].unit_id;
					unitInfo.member_id = responseOpenPresent.result.get_units[i].member_id;
					unitInfo.level = responseOpenPresent.result.get_units[i].level;
					unitInfo.exp = responseOpenPresent.result.get_units[i].total_exp;
					unitInfo.bonus_limit = 0;
					unitInfo.bonus_life = 0;
					unitInfo.bonus_attack = 0;
					unitInfo.bonus_heal = 0;
					presentUnits[i] = unitInfo;
				}
				ClientData.AddUnits(presentUnits);
			}
			break;
		}
		case PHP.ADRS_APP_STORE_PURCHASE_BEGIN:
			break;
		case PHP.ADRS_GOOGLE_PLAY_BILL_BEGIN:
			break;
		case PHP.ADRS_GOOGLE_PLAY_BILL_POINT:
		{
			CommunicationRTD.ResponseGooglePlayBillPoint responseGooglePlayBillPoint = LitJson.JsonMapper.ToObject<CommunicationRTD.ResponseGooglePlayBillPoint>(m_Result);
			// Same fields as the store purchase branch: paid point balances and payment_total
			// only.
			ClientData.m_ComPlayerData.total_paid_point = responseGooglePlayBillPoint.result.total_paid_point;
			ClientData.m_ComPlayerData.paid_point = responseGooglePlayBillPoint.result.paid_point;
			ClientData.m_ComPlayerData.free_paid_point = responseGooglePlayBillPoint.result.free_paid_point;
			ClientData.m_ComPlayerData.payment_total = responseGooglePlayBillPoint.result.payment_total;
			break;
		}
		case PHP.ADRS_POST_REVIEW_PRESENT:
		{
			CommunicationRTD.ResponseReviewPresent responseReviewPresent = LitJson.JsonMapper.ToObject<CommunicationRTD.ResponseReviewPresent>(m_Result);
			// Only tutorial_flags is taken from this reply.
			ClientData.m_ComPlayerData.tutorial_flags = responseReviewPresent.result.tutorial_flags;
			break;
		}
		case PHP.ADRS_SP_COMPOSE_UNIT:
			break;
		case PHP.ADRS_SAVE_LOCAL_FLAGS:
			break;
		case PHP.ADRS_POST_QUEST_CHALLENGE_REWARD:
			break;
		case PHP.ADRS_CLEAR_QUEST2:
		{
			CommunicationRTD.ResponseClearQuest2 responseClearQuest2 = LitJson.JsonMapper.ToObject<CommunicationRTD.ResponseClearQuest2>(m_Result);
			// The first entry supplies stats such as action points, money and rank. The last
			// supplies user_id, user_name and the quest, tutorial and challenge flags. With three
			// entries, stats come from result[0] and flags from result[2]. At least one entry is
			// required, because result[0] is read unconditionally.
			CommunicationRTD.ResponseClearQuest2.ClearQuest2 clearQuest = responseClearQuest2.result[0];
			CommunicationRTD.ResponseClearQuest2.ClearQuest2 clearQuest2 = responseClearQuest2.result[responseClearQuest2.result.Length - 1];
			ClientData.m_ComPlayerDataTime = DateTime.Now;
			ClientData.m_ComPlayerData.user_id = clearQuest2.user.user_id;
			ClientData.m_ComPlayerData.user_name = clearQuest2.user.user_name;
			ClientData.m_ComPlayerData.action_point = clearQuest.user.action_point;
			ClientData.m_ComPlayerData.action_point_recover = clearQuest.user.action_point_recover;
			ClientData.m_ComPlayerData.max_action_point = clearQuest.user.max_action_point;
			ClientData.m_ComPlayerData.game_money = clearQuest.user.game_money;
			ClientData.m_ComPlayerData.total_paid_point = clearQuest.user.total_paid_point;
			ClientData.m_ComPlayerData.paid_point = clearQuest.user.paid_point;
			ClientData.m_ComPlayerData.free_paid_point = clearQuest.user.free_paid_point;
			ClientData.m_ComPlayerData.friend_point = clearQuest.user.friend_point;
			ClientData.m_ComPlayerData.rank = clearQuest.user.rank;
			ClientData.m_ComPlayerData.exp = clearQuest.user.exp;
			ClientData.m_ComPlayerData.max_unit = clearQuest.user.max_unit;
			ClientData.m_ComPlayerData.max_cost = clearQuest.user.max_cost;
			ClientData.m_ComPlayerData.max_friend = clearQuest.user.max_friend;
			ClientData.m_ComPlayerData.login_days = clearQuest.user.login_days;
			ClientData.m_ComPlayerData.sequence_login_days = clearQuest.user.sequence_login_days;
			ClientData.m_ComPlayerData.quest_clear_flags = clearQuest2.user.quest_clear_flags;
			ClientData.m_ComPlayerData.quest_new_flags = clearQuest2.user.quest_new_flags;
			ClientData.m_ComPlayerData.tutorial_flags = clearQuest2.user.tutorial_flags;
			// Skipped when no login record has been stored, as in CREATE_USER.
			if (ClientData.m_PlayerLogin != null)
			{
				ClientData.m_PlayerLogin.quest_challenge_state = clearQuest2.user.quest_challenge_state;
				ClientData.m_PlayerLogin.quest_challenge_reward_state = clearQuest2.user.quest_challenge_reward_state;
			}
			// The capacity of 8 only presizes new lists; more entries still fit.
			if (m_QuestPresentType == null)
			{
				m_QuestPresentType = new List<int>(8);
			}
			else
			{
				m_QuestPresentType.Clear();
			}
			if (m_QuestPresentParam0 == null)
			{
				m_QuestPresentParam0 = new List<int>(8);
			}
			else
			{
				m_QuestPresentParam0.Clear();
			}
			if (m_QuestPresentParam1 == null)
			{
				m_QuestPresentParam1 = new List<int>(8);
			}
			else
			{
				m_QuestPresentParam1.Clear();
			}
			if (ClientData.m_QuestResultPlayer == null)
			{
				ClientData.m_QuestResultPlayer = new List<CommunicationRTD.ComPlayerDataQC>(8);
			}
			else
			{
				ClientData.m_QuestResultPlayer.Clear();
			}
			// Per entry and in reply order, appends one present triple, one unit batch and one
			// stats snapshot. Index j therefore lines up across the three present lists and
			// m_QuestResultPlayer.
			for (int j = 0; j < responseClearQuest2.result.Length; j++)
			{
				m_QuestPresentType.Add(responseClearQuest2.result[j].present_type);
				m_QuestPresentParam0.Add(responseClearQuest2.result[j].present_param);
				m_QuestPresentParam1.Add(responseClearQuest2.result[j].present_param_1);
				ClientData.AddUnits(responseClearQuest2.result[j].get_units);
				CommunicationRTD.ComPlayerDataQC comPlayerDataQC2 = new CommunicationRTD.ComPlayerDataQC();
				comPlayerDataQC2.action_point = responseClearQuest2.result[j].user.action_point;
				comPlayerDataQC2.action_point_recover = responseClearQuest2.result[j].user.action_point_recover;
				comPlayerDataQC2.max_action_point = responseClearQuest2.result[j].user.max_action_point;
				comPlayerDataQC2.game_money = responseClearQuest2.result[j].user.game_money;
				comPlayerDataQC2.total_paid_point = responseClearQuest2.result[j].user.total_paid_point;
				comPlayerDataQC2.paid_point = responseClearQuest2.result[j].user.paid_point;
				comPlayerDataQC2.free_paid_point = responseClearQuest2.result[j].user.free_paid_point;
				comPlayerDataQC2.friend_point = responseClearQuest2.result[j].user.friend_point;
				comPlayerDataQC2.rank = responseClearQuest2.result[j].user.rank;
				comPlayerDataQC2.exp = responseClearQuest2.result[j].user.exp;
				comPlayerDataQC2.max_unit = responseClearQuest2.result[j].user.max_unit;
				comPlayerDataQC2.max_cost = responseClearQuest2.result[j].user.max_cost;
				comPlayerDataQC2.max_friend = responseClearQuest2.result[j].user.max_friend;
				comPlayerDataQC2.login_days = responseClearQuest2.result[j].user.login_days;
				comPlayerDataQC2.sequence_login_days = responseClearQuest2.result[j].user.sequence_login_days;
				ClientData.m_QuestResultPlayer.Add(comPlayerDataQC2);
			}
			break;
		}
		case PHP.ADRS_MAKE_PASSWORD:
		{
			CommunicationRTD.ResponseMakePassword responseMakePassword = LitJson.JsonMapper.ToObject<CommunicationRTD.ResponseMakePassword>(m_Result);
			// m_PlayerLogin is used here without a null check, so a login reply must have been
			// applied before this request's reply arrives.
			ClientData.m_PlayerLogin.move_password = responseMakePassword.result.password;
			break;
		}
		case PHP.ADRS_MOVE_SAVE_DATA:
			break;
		case PHP.ADRS_ULTIMATE_EVOLVE:
			break;
		case PHP.ADRS_SAVE_QUEST_NEW_FLAGS:
			break;
		case PHP.ADRS_POST_BONUS:
		{
			CommunicationRTD.ResponsePostBonus responsePostBonus = LitJson.JsonMapper.ToObject<CommunicationRTD.ResponsePostBonus>(m_Result);
			// The login record takes the bonus_flags array, then the response's own reference is
			// cleared; the array stays reachable through m_PlayerLogin, which must already be set.
			ClientData.m_PlayerLogin.bonus_flags = responsePostBonus.result.bonus_flags;
			responsePostBonus.result.bonus_flags = null;
			break;
		}
		case PHP.ADRS_BUY_GACHA_SPECIAL:
		{
			// Same profile copy and unit output as ADRS_BUY_GACHA, read from the special gacha
			// reply type.
			CommunicationRTD.ResponseBuyGachaSpecial responseBuyGachaSpecial = LitJson.JsonMapper.ToObject<CommunicationRTD.ResponseBuyGachaSpecial>(m_Result);
			ClientData.m_ComPlayerDataTime = DateTime.Now;
			ClientData.m_ComPlayerData.user_id = responseBuyGachaSpecial.result.user_id;
			ClientData.m_ComPlayerData.user_name = responseBuyGachaSpecial.result.user_name;
			ClientData.m_ComPlayerData.action_point = responseBuyGachaSpecial.result.action_point;
			ClientData.m_ComPlayerData.action_point_recover = responseBuyGachaSpecial.result.action_point_recover;
			ClientData.m_ComPlayerData.max_action_point = responseBuyGachaSpecial.result.max_action_point;
			ClientData.m_ComPlayerData.game_money = responseBuyGachaSpecial.result.game_money;
			ClientData.m_ComPlayerData.total_paid_point = responseBuyGachaSpecial.result.total_paid_point;
			ClientData.m_ComPlayerData.paid_point = responseBuyGachaSpecial.result.paid_point;
			ClientData.m_ComPlayerData.free_paid_point = responseBuyGachaSpecial.result.free_paid_point;
			ClientData.m_ComPlayerData.friend_point = responseBuyGachaSpecial.result.friend_point;
			ClientData.m_ComPlayerData.rank = responseBuyGachaSpecial.result.rank;
			ClientData.m_ComPlayerData.exp = responseBuyGachaSpecial.result.exp;
			ClientData.m_ComPlayerData.max_unit = responseBuyGachaSpecial.result.max_unit;
			ClientData.m_ComPlayerData.max_cost = responseBuyGachaSpecial.result.max_cost;
			ClientData.m_ComPlayerData.max_friend = responseBuyGachaSpecial.result.max_friend;
			ClientData.m_ComPlayerData.login_days = responseBuyGachaSpecial.result.login_days;
			responseBuyGachaSpecial.GetUnitData(out ClientData.m_GachaGetUnits);
			break;
		}
		case PHP.ADRS_NOTIFY_TUTORIAL_PROGRESS:
			break;
		case PHP.ADRS_NOTIFY_GAMEOVER_RETIRE:
			break;
		case PHP.ADRS_CONVERT_UNIT_TO_ACCESSORY:
		{
			// Both conversion branches deserialize from str, which equals m_Result here, and each
			// adds the single converted item from the reply.
			CommunicationRTD.ResponseConvertUnitToAccessory responseConvertUnitToAccessory = LitJson.JsonMapper.ToObject<CommunicationRTD.ResponseConvertUnitToAccessory>(str);
			ClientData.AddAccessory(responseConvertUnitToAccessory.result.conv_acce);
			break;
		}
		case PHP.ADRS_CONVERT_ACCESSORY_TO_UNIT:
		{
			CommunicationRTD.ResponseConvertAccessoryToUnit responseConvertAccessoryToUnit = LitJson.JsonMapper.ToObject<CommunicationRTD.ResponseConvertAccessoryToUnit>(str);
			ClientData.AddUnitData(responseConvertAccessoryToUnit.result.conv_unit);
			break;
		}
		case PHP.ADRS_EQUIP_ACCESSORY:
			break;
		case PHP.ADRS_UNEQUIP_ACCESSORY:
			break;
		case PHP.ADRS_PURCHASE_CANCEL:
			break;
		case PHP.ADRS_PUSH_SETTING:
			break;
		case PHP.ADRS_GET_TALK_DATA:
		{
			CommunicationRTD.ResponseGetTalkDialog responseGetTalkDialog = LitJson.JsonMapper.ToObject<CommunicationRTD.ResponseGetTalkDialog>(m_Result);
			// ConvertTalkData is passed m_RequestTalkID and the result field by reference. The ID
			// is therefore cleared only after the call, and clearing it first would pass 0.
			ClientData.m_TalkDataTemp = UITalkManager.ConvertTalkData(ref responseGetTalkDialog.result, ClientData.m_RequestTalkID);
			ClientData.m_RequestTalkID = 0u;
			break;
		}
		case PHP.ADRS_READ_TALK_DIALOG:
			// Reading a dialog clears the requested talk ID without parsing the body.
			ClientData.m_RequestTalkID = 0u;
			break;
		case PHP.ADRS_CLEAR_QUEST3:
		{
			// Same first-entry and last-entry split as ADRS_CLEAR_QUEST2, with the same
			// requirement of at least one entry. This reply type also carries per-entry rewards
			// and grown units.
			CommunicationRTD.ResponseClearQuest3 responseClearQuest = LitJson.JsonMapper.ToObject<CommunicationRTD.ResponseClearQuest3>(m_Result);
			CommunicationRTD.ResponseClearQuest3.ClearQuest3 clearQuest3 = responseClearQuest.result[0];
			CommunicationRTD.ResponseClearQuest3.ClearQuest3 clearQuest4 = responseClearQuest.result[responseClearQuest.result.Length - 1];
			ClientData.m_ComPlayerDataTime = DateTime.Now;
			ClientData.m_ComPlayerData.user_id = clearQuest4.user.user_id;
			ClientData.m_ComPlayerData.user_name = clearQuest4.user.user_name;
			ClientData.m_ComPlayerData.action_point = clearQuest3.user.action_point;
			ClientData.m_ComPlayerData.action_point_recover = clearQuest3.user.action_point_recover;
			ClientData.m_ComPlayerData.max_action_point = clearQuest3.user.max_action_point;
			ClientData.m_ComPlayerData.game_money = clearQuest3.user.game_money;
			ClientData.m_ComPlayerData.total_paid_point = clearQuest3.user.total_paid_point;
			ClientData.m_ComPlayerData.paid_point = clearQuest3.user.paid_point;
			ClientData.m_ComPlayerData.free_paid_point = clearQuest3.user.free_paid_point;
			ClientData.m_ComPlayerData.friend_point = clearQuest3.user.friend_point;
			ClientData.m_ComPlayerData.rank = clearQuest3.user.rank;
			ClientData.m_ComPlayerData.exp = clearQuest3.user.exp;
			ClientData.m_ComPlayerData.max_unit = clearQuest3.user.max_unit;
			ClientData.m_ComPlayerData.max_cost = clearQuest3.user.max_cost;
			ClientData.m_ComPlayerData.max_friend = clearQuest3.user.max_friend;
			ClientData.m_ComPlayerData.login_days = clearQuest3.user.login_days;
			ClientData.m_ComPlayerData.sequence_login_days = clearQuest3.user.sequence_login_days;
			ClientData.m_ComPlayerData.quest_clear_flags = clearQuest4.user.quest_clear_flags;
			ClientData.m_ComPlayerData.quest_new_flags = clearQuest4.user.quest_new_flags;
			ClientData.m_ComPlayerData.tutorial_flags = clearQuest4.user.tutorial_flags;
			if (ClientData.m_PlayerLogin != null)
			{
				ClientData.m_PlayerLogin.quest_challenge_state = clearQuest4.user.quest_challenge_state;
				ClientData.m_PlayerLogin.quest_challenge_reward_state = clearQuest4.user.quest_challenge_reward_state;
			}
			// Lists are created with capacity 8 or cleared for reuse, as in the CLEAR_QUEST2
			// branch.
			if (m_QuestPresentType == null)
			{
				m_QuestPresentType = new List<int>(8);
			}
			else
			{
				m_QuestPresentType.Clear();
			}
			if (m_QuestPresentParam0 == null)
			{
				m_QuestPresentParam0 = new List<int>(8);
			}
			else
			{
				m_QuestPresentParam0.Clear();
			}
			if (m_QuestPresentParam1 == null)
			{
				m_QuestPresentParam1 = new List<int>(8);
			}
			else
			{
				m_QuestPresentParam1.Clear();
			}
			if (ClientData.m_QuestResultPlayer == null)
			{
				ClientData.m_QuestResultPlayer = new List<CommunicationRTD.ComPlayerDataQC>(8);
			}
			else
			{
				ClientData.m_QuestResultPlayer.Clear();
			}
			// Appends presents, units and a stats snapshot per entry in reply order, as in the
			// CLEAR_QUEST2 loop.
			for (int k = 0; k < responseClearQuest.result.Length; k++)
			{
				m_QuestPresentType.Add(responseClearQuest.result[k].present_type);
				m_QuestPresentParam0.Add(responseClearQuest.result[k].present_param);
				m_QuestPresentParam1.Add(responseClearQuest.result[k].present_param_1);
				ClientData.AddUnits(responseClearQuest.result[k].get_units);
				// Per-entry rewards go into ClientData.m_QuestResult only where that list already
				// has a slot; entries beyond its Count still get presents and snapshots. With two
				// reply entries and a Count of 1, only m_QuestResult[0] is updated. The reward
				// values are cast to uint for the result record.
				if (ClientData.m_QuestResult.Count > k)
				{
					ClientData.m_QuestResult[k].m_GrownUnits = responseClearQuest.result[k].grown_units;
					ClientData.m_QuestResult[k].m_AddGameMoney = (uint)responseClearQuest.result[k].add_game_money;
					ClientData.m_QuestResult[k].m_GetExp = (uint)responseClearQuest.result[k].reward_pp;
					ClientData.m_QuestResult[k].m_GetMoney = (uint)responseClearQuest.result[k].reward_game_money;
				}
				CommunicationRTD.ComPlayerDataQC comPlayerDataQC = new CommunicationRTD.ComPlayerDataQC();
				comPlayerDataQC.action_point = responseClearQuest.result[k].user.action_point;
				comPlayerDataQC.action_point_recover = responseClearQuest.result[k].user.action_point_recover;
				comPlayerDataQC.max_action_point = responseClearQuest.result[k].user.max_action_point;
				comPlayerDataQC.game_money = responseClearQuest.result[k].user.game_money;
				comPlayerDataQC.total_paid_point = responseClearQuest.result[k].user.total_paid_point;
				comPlayerDataQC.paid_point = responseClearQuest.result[k].user.paid_point;
				comPlayerDataQC.free_paid_point = responseClearQuest.result[k].user.free_paid_point;
				comPlayerDataQC.friend_point = responseClearQuest.result[k].user.friend_point;
				comPlayerDataQC.rank = responseClearQuest.result[k].user.rank;
				comPlayerDataQC.exp = responseClearQuest.result[k].user.exp;
				comPlayerDataQC.max_unit = responseClearQuest.result[k].user.max_unit;
				comPlayerDataQC.max_cost = responseClearQuest.result[k].user.max_cost;
				comPlayerDataQC.max_friend = responseClearQuest.result[k].user.max_friend;
				comPlayerDataQC.login_days = responseClearQuest.result[k].user.login_days;
				comPlayerDataQC.sequence_login_days = responseClearQuest.result[k].user.sequence_login_days;
				ClientData.m_QuestResultPlayer.Add(comPlayerDataQC);
			}
			break;
		}
		case PHP.ADRS_SEND_AREA_NEW_FLAGS:
			break;
		case PHP.ADRS_SEND_FIELD_NEW_FLAGS:
			break;
		case PHP.ADRS_GET_MAPEVENT_REWARD:
		{
			CommunicationRTD.ResponseGetMapEventReward responseGetMapEventReward = LitJson.JsonMapper.ToObject<CommunicationRTD.ResponseGetMapEventReward>(m_Result);
			// map_event_count is read from the top level of the reply, not from a result object as
			// in the login branch.
			ClientData.m_MapEventCount = responseGetMapEventReward.map_event_count;
			break;
		}
		case PHP.ADRS_GET_GACHA_BANNER:
		{
			CommunicationRTD.ResponseGetGachaBanner responseGetGachaBanner = LitJson.JsonMapper.ToObject<CommunicationRTD.ResponseGetGachaBanner>(m_Result);
			// The banner list from the reply replaces ClientData.m_GachaBanner.
			ClientData.m_GachaBanner = responseGetGachaBanner.result.get_gacha_banner;
			break;
		}
		case PHP.ADRS_FAVORITE_FRIEND:
			break;
		case PHP.ADRS_YORISHIRO_TREE_LOGIN:
		{
			// Every tree reply is first passed by reference to SetupResponse_YorishiroTree with
			// true. The steps after it work on the YorishiroTreeData instance and are skipped when
			// GetInstance returns null.
			CommunicationRTD.ResponseLoginYorishiroTree responseLoginYorishiroTree = LitJson.JsonMapper.ToObject<CommunicationRTD.ResponseLoginYorishiroTree>(m_Result);
			SetupResponse_YorishiroTree(ref responseLoginYorishiroTree.result, true);
			YorishiroTreeData treeData = YorishiroTreeData.GetInstance();
			if (null != treeData)
			{
				// is_tutorial is a number, and any value above 0 sets the tutorial flag.
				treeData.m_IsTutorial = 0 < responseLoginYorishiroTree.result.is_tutorial;
			}
			break;
		}
		case PHP.ADRS_YORISHIRO_TREE_ADD:
		{
			CommunicationRTD.ResponseAddSpirits responseAddSpirits = LitJson.JsonMapper.ToObject<CommunicationRTD.ResponseAddSpirits>(m_Result);
			SetupResponse_YorishiroTree(ref responseAddSpirits.result, true);
			YorishiroTreeData treeData = YorishiroTreeData.GetInstance();
			if (null != treeData)
			{
				// Keeps the instance ID of the added spirits for later reads of the tree data.
				treeData.m_AddSpiritsInstanceID = responseAddSpirits.result.add_spirits_instance_id;
			}
			break;
		}
		case PHP.ADRS_YORISHIRO_TREE_CONVERT:
		{
			CommunicationRTD.ResponseConvertSpirits responseConvertSpirits = LitJson.JsonMapper.ToObject<CommunicationRTD.ResponseConvertSpirits>(m_Result);
			SetupResponse_YorishiroTree(ref responseConvertSpirits.result, true);
			YorishiroTreeData treeData = YorishiroTreeData.GetInstance();
			if (null != treeData)
			{
				// Keeps the unit ID produced by the conversion.
				treeData.m_ConvertResultUnitID = responseConvertSpirits.result.unit_id;
			}
			break;
		}
		case PHP.ADRS_YORISHIRO_TREE_ADD_NUTS:
		{
			CommunicationRTD.ResponseGetNuts responseGetNuts = LitJson.JsonMapper.ToObject<CommunicationRTD.ResponseGetNuts>(m_Result);
			SetupResponse_YorishiroTree(ref responseGetNuts.result, true);
			YorishiroTreeData treeData = YorishiroTreeData.GetInstance();
			if (null != treeData)
			{
				// After nuts are added, m_GetNutsList is emptied.
				treeData.m_GetNutsList.Clear();
			}
			break;
		}
		case PHP.ADRS_YORISHIRO_TREE_LEVELUP:
		{
			CommunicationRTD.ResponseLevelupTree responseLevelupTree = LitJson.JsonMapper.ToObject<CommunicationRTD.ResponseLevelupTree>(m_Result);
			SetupResponse_YorishiroTree(ref responseLevelupTree.result, true);
			YorishiroTreeData treeData = YorishiroTreeData.GetInstance();
			if (null != treeData)
			{
				// Units listed by GetTreeLevelupUnits are removed one by one from the local unit
				// store, with false as DeleteUnit's second argument. A null list removes nothing.
				ulong[] treeLevelupUnits = treeData.GetTreeLevelupUnits();
				if (treeLevelupUnits != null)
				{
					for (int l = 0; l < treeLevelupUnits.Length; l++)
					{
						ClientData.DeleteUnit(treeLevelupUnits[l], false);
					}
				}
			}
			Singleton<TreeManager>.GetInstance();
			break;
		}
		case PHP.ADRS_YORISHIRO_TREE_COMMAND:
		{
			CommunicationRTD.ResponseSpiritsCommand responseSpiritsCommand = LitJson.JsonMapper.ToObject<CommunicationRTD.ResponseSpiritsCommand>(m_Result);
			// Command and dead replies only go through the shared tree setup.
			SetupResponse_YorishiroTree(ref responseSpiritsCommand.result, true);
			break;
		}
		case PHP.ADRS_YORISHIRO_TREE_DEAD:
		{
			CommunicationRTD.ResponseSpiritsDead responseSpiritsDead = LitJson.JsonMapper.ToObject<CommunicationRTD.ResponseSpiritsDead>(m_Result);
			SetupResponse_YorishiroTree(ref responseSpiritsDead.result, true);
			break;
		}
		case PHP.ADRS_GET_PRODUCT_LIST:
		{
			CommunicationRTD.ResponseGetProductList responseGetProductList = LitJson.JsonMapper.ToObject<CommunicationRTD.ResponseGetProductList>(m_Result);
			// Also reached for PURCHASE_STOP replies. The server's error text goes into
			// m_ErrorMsg. The product list and its server UTC time go to StoreManager only if that
			// singleton exists.
			m_ErrorMsg = responseGetProductList.result.error;
			if (Singleton<StoreManager>.Instance != null)
			{
				Singleton<StoreManager>.Instance.productListTime = responseGetProductList.result.sv_now_utc_date;
				Singleton<StoreManager>.Instance.serverProductArray = responseGetProductList.result.get_product_list;
			}
			break;
		}
		case PHP.ADRS_GET_FIELD_CRASH_MASTER:
		{
			CommunicationRTD.ResponseGetFieldCrashMaster responseGetFieldCrashMaster = LitJson.JsonMapper.ToObject<CommunicationRTD.ResponseGetFieldCrashMaster>(m_Result);
			// This branch and the status branch recompute m_LastError from the parsed code field,
			// replacing the value derived from the 16-character prefix. The event data is assigned
			// only when the result is OK.
			m_LastError = CheckReturnCode(responseGetFieldCrashMaster.code);
			if (m_LastError == CommunicationRTD.PROC_CODE.OK)
			{
				Singleton<MapGimmickManager>.Instance.m_EventData = responseGetFieldCrashMaster.result.fc_event_data;
			}
			break;
		}
		case PHP.ADRS_GET_STATUS:
		{
			CommunicationRTD.ResponseGetStatus responseGetStatus = LitJson.JsonMapper.ToObject<CommunicationRTD.ResponseGetStatus>(m_Result);
			// Only the error state is taken from a status reply; its other contents are not
			// applied here.
			m_LastError = CheckReturnCode(responseGetStatus.code);
			break;
		}
		}
	}
}
