/*
 * Runs the client's server calls as coroutines on a singleton component and keeps nearly all
 * request and response state in static fields. Each public sequence waits until m_SeqEnd is true,
 * clears it, prepares the call, runs SequenceCoroutine_Common or an authorize coroutine, and then
 * sets m_SeqEnd again. The calls therefore run one after another. A call is prepared by writing
 * m_ReqJson and/or a builder delegate in m_CreateRequestJsonFunc, and by choosing an endpoint from
 * the PhpData table with SetAddress. CheckReturnCode maps raw server result codes to PROC_CODE
 * values. SetDelayDialog drives a connecting dialog whose text is fed through m_DelayDialogText.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public partial class ComManager : Singleton<ComManager>
{
	/// <summary>
	/// True while a caller wants the connecting dialog shown. Coroutine_DelayDialog reads it to
	/// decide whether to open the dialog and when to close it.
	/// </summary>
	public bool m_DelayDialogSw;

	/// <summary>
	/// The dialog opened by Coroutine_DelayDialog. It is null before the dialog opens and again
	/// after it closes.
	/// </summary>
	public Dialog m_DelayDialog;

	private int m_LoadedMDBCount;

	private int m_LoadFileNum;

	public bool m_CoroutineDownloadEnd;

	private bool isTimeOut;

	/// <summary>
	/// Most recent PROC_CODE from a server call. The authorize loops switch on it, and
	/// GetReturnCode returns it.
	/// </summary>
	public static CommunicationRTD.PROC_CODE m_LastError;

	public static string m_ErrorMsg;

	public static bool[] m_MasterHash;

	public static CommunicationRTD.ResponseData m_Response;

	/// <summary>
	/// Sent as the "retry" value in request bodies. The static constructor starts it at 0.
	/// </summary>
	private static int RetryCount;

	private static ProductData m_BuyProduct;

	public static List<int> m_QuestPresentType;

	public static List<int> m_QuestPresentParam0;

	public static List<int> m_QuestPresentParam1;

	public static uint m_OriginalUserID;

	public static string m_OriginalPass;

	public static string m_ChangeUserName;

	public static int m_NotifyNum;

	public static ulong m_AcceConvInstanceID;

	public static ulong m_AcceEquipUnitInstanceID;

	public static ulong m_AcceEquipAcceInstanceID;

	public static bool m_push_enable_flag;

	public const string HostName = "Release_EN";

	public const string APIHostName = "https://rtd.game-api.example/rtd/";

	public const string TextAddress = "https://rtd.game-api.example/rtd/6.0.2/en/com_text8.json";

	public const string HttpAddress = "https://rtd.game-api.example/rtd/6.0.2/api/";

	public const string HttpAddressSSL = "https://rtd.game-api.example/rtd/6.0.2/api/";

	public const float AUTO_AUTHRIZE_TIME = 1800f;

	public const float FRIENDS_GET_TIME = 300f;

	public const float FRIENDS_POST_TIME = 60f;

	public const float FRIENDS_APPLY_TIME = 60f;

	public const float HELPERS_GET_TIME = 120f;

	public const float HELPERS_RELOAD_BUTTON_TIME = 7f;

	public const float PRESENTS_GET_TIME = 180f;

	/// <summary>
	/// Shared retry ceiling of 5, the same value most PhpData entries carry as their own limit.
	/// </summary>
	public const int RETRY_MAX = 5;

	/// <summary>
	/// Eleven master tables, including the unit, skill-rank, accessory and main asset bundle
	/// masters, grouped under one name for the main menu hash check.
	/// </summary>
	private static readonly MasterDataRTD.MASTERDB[] MDB_HASHES_CHECK_DL_MAIN_MENU = new MasterDataRTD.MASTERDB[11]
	{
		MasterDataRTD.MASTERDB.UNIT_MASTER,
		MasterDataRTD.MASTERDB.PARTY_SKILL_MASTER,
		MasterDataRTD.MASTERDB.PARTY_SKILL_RANK_MASTER,
		MasterDataRTD.MASTERDB.ACTIVE_SKILL_MASTER,
		MasterDataRTD.MASTERDB.ACTIVE_SKILL_RANK_MASTER,
		MasterDataRTD.MASTERDB.PANEL_SKILL_MASTER,
		MasterDataRTD.MASTERDB.PANEL_SKILL_RANK_MASTER,
		MasterDataRTD.MASTERDB.ACCESSORY_MASTER,
		MasterDataRTD.MASTERDB.LIMIT_SKILL_MASTER,
		MasterDataRTD.MASTERDB.LIMIT_SKILL_RANK_MASTER,
		MasterDataRTD.MASTERDB.MAIN_ASSET_BUNDLE_MASTER
	};

	/// <summary>
	/// Pending text for the connecting dialog. Request builders set it, and Coroutine_DelayDialog
	/// copies it into the dialog's first message line, then resets it to null so each text is
	/// applied once.
	/// </summary>
	public static string m_DelayDialogText;

	/// <summary>
	/// While true, SetDelayDialog ignores every call, and the open dialog is kept open even after
	/// m_DelayDialogSw is cleared.
	/// </summary>
	public static bool m_DelayDialogLock;

	public static bool m_LevelMasterStatic = false;

	private static readonly string CONTENT_TYPE_KEY;

	private static readonly string CONTENT_TYPE_MSGPACK;

	public static bool GET_LEVEL_DATA_USE_JSON;

	/// <summary>
	/// Retry limit copied from the PhpData entry of the endpoint last chosen by SetAddress or
	/// SetAddressSSL.
	/// </summary>
	private static int m_RetryLimit;

	/// <summary>
	/// Endpoint table indexed by the integer value of a PHP enum. Each entry holds a retry limit
	/// and the script name used to build the request address.
	/// </summary>
	private static PhpSetting[] PhpData;

	/// <summary>
	/// Session id taken from the RTDSESSID response header, or set directly by the public overload.
	/// </summary>
	private static string m_SessionID;

	public static int m_QuestID;

	public static uint m_HelperID;

	public static int m_ResumeID;

	public static string m_Token;

	public static string m_AuthToken;

	public static string m_PlayerName;

	public static int m_FirstUnitNo;

	/// <summary>
	/// Busy flag that serializes sequences. A value of true means no sequence is running. Every
	/// sequence polls until it is true and then sets it to false, so two sequences never overlap
	/// even when started together.
	/// </summary>
	public static bool m_SeqEnd;

	public static string m_Result;

	public static byte[] m_ResultBytes;

	public static int m_MasterID;

	public static string m_MasterHashCode;

	public static PHP m_LastPHP;

	/// <summary>
	/// JSON body of the current request, either written directly by a sequence or produced by the
	/// builder in m_CreateRequestJsonFunc.
	/// </summary>
	public static string m_ReqJson;

	public static string m_Address;

	/// <summary>
	/// Last server result code as four uppercase hex digits, written by CheckReturnCode for
	/// display.
	/// </summary>
	public static string m_DisplayErrorCode;

	/// <summary>
	/// Request-body builder for the current sequence. A null value means the sequence wrote
	/// m_ReqJson itself, as GetTutorialUnit does.
	/// </summary>
	private static CreateRequestJsonFunc m_CreateRequestJsonFunc;

	private static uint m_FindUserCode;

	private static uint m_RequestedFriendCode;

	private static uint[] m_AcceptFriendCode;

	private static uint[] m_DeleteFriendCode;

	private static ulong[] m_SaleUnits;

	public static int m_ContinueCount;

	public static bool m_MasterHashOnly = false;

	public static MasterDataRTD.MASTERDB[] m_tempMasters = null;

	public static CommunicationRTD.SearchedFriend m_SearchUserResult;

	public static DateTime m_LastAuthorizeTime;

	private static ulong m_ComposeBaseInstance;

	private static List<ulong> m_ComposeMaterialInstances;

	public static int m_ComposeUnitResultExp;

	public static int m_ComposeUnitResultType;

	private static ulong m_EvolveBaseInstance;

	private static List<ulong> m_EvolveMaterialInstances;

	public static int m_EvolvePoint;

	private static bool m_EvolveTutoFlag;

	public static int m_EvoAttribute;

	private static ulong m_SpComposeDstInstance;

	private static ulong m_SpComposeSrcInstance;

	private static string m_Receipt;

	private static string m_Price;

	private static string m_Signature;

	private static string m_OrijinalJson;

	public static uint m_SendPresentUserID;

	public static ulong m_SendPresentUnitInstanceID;

	public static ulong[] m_OpenPresentNo;

	public static ulong m_DeletePresentNo;

	public static CommunicationRTD.ServerBattleInfo m_ServerBattleInfo;

	public static CommunicationRTD.QuestChallengeState[] m_QuestChallengeState;

	public static int m_ChallengeID;

	public static MasterDataRTD.LevelDataMaster m_LevelDataMasterTmp;

	public static Texture2D m_LastLoadTexture;

	public static byte[] m_LastLoadTexBinary;

	public static bool m_DownloadTextureEnd;

	public static int m_RecoverPoint;

	public static uint m_BonusBitIndex;

	public static int m_GachaID;

	public static bool m_TutorialFlag;

	private static uint m_FriendUserId;

	private static bool m_IsFavorite;

	private static float m_LoginTime_from_AppStart;

	private static int s_UserID;

	private static string s_Pass;

	/// <summary>
	/// Maps a raw result code to the PROC_CODE the sequences act on. Known codes map to specific
	/// PROC_CODEs. SERVER_ERROR, BAD_REQUEST, AUTH_FAILED, LOGIC_ERROR, PERMISSION_ERROR,
	/// SYSTEM_ERROR, DB_ERROR and PAID_POINT_NOT_ENOUGH fall through to ERROR. Any code none of the
	/// switches lists becomes RETRY.
	/// </summary>
	private static CommunicationRTD.PROC_CODE CheckReturnCode(int _code)
	{
		// Records the code before mapping it. For example, 255 is stored as "00FF" and 4096 as
		// "1000".
		m_DisplayErrorCode = _code.ToString("X4");
		switch ((CommunicationRTD.COM_RESULT)_code)
		{
		case CommunicationRTD.COM_RESULT.INVALID_VERSION:
			return CommunicationRTD.PROC_CODE.INVALID_VERSION;
		case CommunicationRTD.COM_RESULT.INVALID_USER:
			return CommunicationRTD.PROC_CODE.INVAILD_USR;
		case CommunicationRTD.COM_RESULT.SERVER_ERROR:
		case CommunicationRTD.COM_RESULT.BAD_REQUEST:
		case CommunicationRTD.COM_RESULT.AUTH_FAILED:
		case CommunicationRTD.COM_RESULT.LOGIC_ERROR:
		case CommunicationRTD.COM_RESULT.PERMISSION_ERROR:
			break;
		case CommunicationRTD.COM_RESULT.AUTH_REQUIRED:
			return CommunicationRTD.PROC_CODE.RETRY;
		case CommunicationRTD.COM_RESULT.MASTER_DATA_CHANGED:
			return CommunicationRTD.PROC_CODE.RESTART;
		case CommunicationRTD.COM_RESULT.MASTER_DATA_NO_CHANGE:
			return CommunicationRTD.PROC_CODE.NO_CHANGE;
		case CommunicationRTD.COM_RESULT.NO_USER:
			// A friend search that finds nobody still counts as success. The previous search
			// result is cleared so that no stale user is shown.
			ClientData.m_SearchedFriend = null;
			return CommunicationRTD.PROC_CODE.OK;
		case CommunicationRTD.COM_RESULT.PURCHASE_FUNCTION_FAILD:
			return CommunicationRTD.PROC_CODE.INVALID_PURCHASE;
		case CommunicationRTD.COM_RESULT.PURCHASE_USER_DIFFERENT:
			return CommunicationRTD.PROC_CODE.PURCHASE_DIFFERENT;
		case CommunicationRTD.COM_RESULT.PURCHASE_OUT_OF_PERIOD:
			return CommunicationRTD.PROC_CODE.PURCHASE_OUT_OF_PERIOD;
		case CommunicationRTD.COM_RESULT.PURCHASE_OVER_LIMIT:
			return CommunicationRTD.PROC_CODE.PURCHASE_OVER_LIMIT;
		default:
			switch ((CommunicationRTD.COM_RESULT)_code)
			{
			case CommunicationRTD.COM_RESULT.SYSTEM_ERROR:
			case CommunicationRTD.COM_RESULT.DB_ERROR:
				break;
			case CommunicationRTD.COM_RESULT.DB_ERROR_DEADLOCK:
				return CommunicationRTD.PROC_CODE.DB_DEADLOCK;
			case CommunicationRTD.COM_RESULT.MY_FRIENDS_FULL:
			// A full friend list on either side and an already received request are all reported
			// as OK rather than as errors.
			case CommunicationRTD.COM_RESULT.TARGET_FRIENDS_FULL:
			case CommunicationRTD.COM_RESULT.FRIEND_REQUEST_RECEIVED:
				return CommunicationRTD.PROC_CODE.OK;
			default:
				switch ((CommunicationRTD.COM_RESULT)_code)
				{
				case CommunicationRTD.COM_RESULT.ACTION_POINT_FULL:
					return CommunicationRTD.PROC_CODE.ACTION_POINT_FULL;
				case CommunicationRTD.COM_RESULT.BUY_MAX_FRIEND_LIMIT:
					return CommunicationRTD.PROC_CODE.BUY_MAX_FRIEND_LIMIT;
				case CommunicationRTD.COM_RESULT.DIFF_TIME_CL_SV:
					return CommunicationRTD.PROC_CODE.DIFF_TIME_CL_SV;
				case CommunicationRTD.COM_RESULT.GACHA_OUT_OF_PERIOD:
					return CommunicationRTD.PROC_CODE.GACHA_OUT_OF_PERIOD;
				default:
					switch ((CommunicationRTD.COM_RESULT)_code)
					{
					case CommunicationRTD.COM_RESULT.SERVER_MENTENANCE:
						return CommunicationRTD.PROC_CODE.SERVER_MENTENANCE;
					case CommunicationRTD.COM_RESULT.PAID_POINT_NOT_ENOUGH:
						break;
					case CommunicationRTD.COM_RESULT.PURCHASE_STOP:
						return CommunicationRTD.PROC_CODE.PURCHASE_STOP;
					case CommunicationRTD.COM_RESULT.QUEST_BAD_CONDITION:
						return CommunicationRTD.PROC_CODE.QUEST_BAD_CONDITION;
					case CommunicationRTD.COM_RESULT.NG_NAME:
						return CommunicationRTD.PROC_CODE.NG_NAME;
					case CommunicationRTD.COM_RESULT.MOVE_DATA_DEF_PLATFORM:
						return CommunicationRTD.PROC_CODE.MOVE_DATA_DEF_PLATFORM;
					case CommunicationRTD.COM_RESULT.MOVESAVEDATA_EQUAL_USERID:
						return CommunicationRTD.PROC_CODE.MOVE_SAME_USER_ID;
					case CommunicationRTD.COM_RESULT.SUCCESS:
						return CommunicationRTD.PROC_CODE.OK;
					case CommunicationRTD.COM_RESULT.YORITREE_TIME_SLIPPED:
						return CommunicationRTD.PROC_CODE.YORITREE_RETURN_TITLE;
					case CommunicationRTD.COM_RESULT.SERVICE_CLOSE:
						return CommunicationRTD.PROC_CODE.SERVICE_CLOSE;
					// Unlisted codes are treated as retryable, not as fatal errors.
					default:
						return CommunicationRTD.PROC_CODE.RETRY;
					}
					break;
				}
				break;
			}
			break;
		}
		return CommunicationRTD.PROC_CODE.ERROR;
	}

	/// <summary>
	/// Selects an endpoint. It records the index in m_LastPHP, takes that entry's retry limit, and
	/// builds the address from the fixed API base plus the entry's script name and ".php". For
	/// example, an index whose entry is "login" ends in "login.php", or in "login.php?user_id=42"
	/// for user 42.
	/// </summary>
	public static void SetAddress(PHP index)
	{
		m_LastPHP = index;
		// The index must lie within the 76 table entries. Table order alone decides which script a
		// PHP value reaches.
		PhpSetting phpSetting = PhpData[(int)index];
		m_RetryLimit = phpSetting.retryLimit;
		string text = "https://rtd.game-api.example/rtd/6.0.2/api/";
		m_Address = text + phpSetting.phpAddress + ".php";
		// A user id of 0 means no account exists yet, as during user creation, so no user_id query
		// is added.
		if (ClientData.m_ComPlayerData.user_id != 0)
		{
			m_Address = m_Address + "?user_id=" + ClientData.m_ComPlayerData.user_id;
		}
	}

	/// <summary>
	/// Builds the address in exactly the same way as SetAddress, from the same base string.
	/// </summary>
	public static void SetAddressSSL(PHP index)
	{
		m_LastPHP = index;
		PhpSetting phpSetting = PhpData[(int)index];
		m_RetryLimit = phpSetting.retryLimit;
		string text = "https://rtd.game-api.example/rtd/6.0.2/api/";
		m_Address = text + phpSetting.phpAddress + ".php";
		if (ClientData.m_ComPlayerData.user_id != 0)
		{
			m_Address = m_Address + "?user_id=" + ClientData.m_ComPlayerData.user_id;
		}
	}

	public static void SetSessionID(string id)
	{
		m_SessionID = id;
	}

	/// <summary>
	/// Takes the session id from the RTDSESSID response header. A null response or a missing header
	/// clears the stored id.
	/// </summary>
	private void SetSessionID(WWW www)
	{
		if (www == null)
		{
			m_SessionID = null;
		}
		else if (www.responseHeaders.ContainsKey("RTDSESSID"))
		{
			m_SessionID = www.responseHeaders["RTDSESSID"];
		}
		else
		{
			m_SessionID = null;
		}
	}

	/// <summary>
	/// Truncates the stored seconds toward zero, so 12.9 becomes 12.
	/// </summary>
	public int GetPassedSecond_from_AppStart()
	{
		int num = (int)m_LoginTime_from_AppStart;
		return num;
	}

	/// <summary>
	/// Only a change from off to on starts Coroutine_DelayDialog, so repeated calls with true never
	/// start a second dialog. Turning the switch off only clears the flag, and the coroutine
	/// notices this and closes the dialog itself.
	/// </summary>
	public void SetDelayDialog(bool sw)
	{
		if (m_DelayDialogLock)
		{
			return;
		}
		if (sw)
		{
			if (!m_DelayDialogSw)
			{
				m_DelayDialogSw = true;
				StartCoroutine(Coroutine_DelayDialog());
			}
		}
		else if (m_DelayDialogSw)
		{
			m_DelayDialogSw = false;
		}
	}

	/// <summary>
	/// Opens a connecting dialog only if the switch is still on after half a second, so short calls
	/// show nothing. While the dialog is open, it applies pending text every 0.01 seconds and
	/// closes the dialog once both the switch and the lock are off.
	/// </summary>
	private IEnumerator Coroutine_DelayDialog()
	{
		// When a loading dialog is already open, no connecting dialog is added on top of it.
		if (Singleton<ResidentManager>.Instance.IsOpenLoadingDialog())
		{
			StopCoroutine("Coroutine_DelayDialog");
		}
		else
		{
			yield return new WaitForSeconds(0.5f);
			if (m_DelayDialogSw)
			{
				// The Yorishiro Tree scene gets its own transfer dialog instead of the generic
				// connecting dialog.
				if (Util.CheckNowSceneYorishiroTree())
				{
					m_DelayDialog = Dialog.OpenYTTrans();
				}
				else
				{
					m_DelayDialog = Dialog.OpenConnecting();
				}
				while (true)
				{
					if (m_DelayDialogText != null)
					{
						// Text is written only when the dialog has a first message element. The
						// pending text is dropped either way.
						if (m_DelayDialog.Messages != null && m_DelayDialog.Messages[0] != null)
						{
							m_DelayDialog.Messages[0].text = m_DelayDialogText;
						}
						m_DelayDialogText = null;
					}
					yield return new WaitForSeconds(0.01f);
					if (!m_DelayDialogSw && !m_DelayDialogLock)
					{
						if (m_DelayDialog != null)
						{
							m_DelayDialog.Close();
						}
						m_DelayDialog = null;
						break;
					}
				}
			}
		}
	}

	public static CommunicationRTD.ResponseData GetResponseData()
	{
		return m_Response;
	}

	public static bool IsEnd()
	{
		if (!m_SeqEnd)
		{
			return false;
		}
		return true;
	}

	public static CommunicationRTD.PROC_CODE GetReturnCode()
	{
		return m_LastError;
	}

	/// <summary>
	/// Reloads the save data first, so the result reflects what is stored. It returns null while
	/// the stored UUID still equals the UUID_NA marker.
	/// </summary>
	public static string GetUUID()
	{
		SaveDataManager.Load();
		if (SaveDataManager.m_UUID == SaveDataManager.UUID_NA)
		{
			return null;
		}
		return SaveDataManager.m_UUID;
	}

	/// <summary>
	/// Creates the singleton only when none exists and marks its GameObject to survive scene loads.
	/// </summary>
	private static void CreateInstance()
	{
		if (Singleton<ComManager>.Instance == null)
		{
			ComManager comManager = new ComManager();
			UnityEngine.Object.DontDestroyOnLoad(comManager.gameObject);
		}
	}

	/// <summary>
	/// Starts user creation directly, without waiting on m_SeqEnd. It only sets the flag to false,
	/// so every other sequence waits until the flag is set true again.
	/// </summary>
	public static void CreateUUID(string playerName, int unitNo)
	{
		m_SeqEnd = false;
		m_PlayerName = playerName;
		m_FirstUnitNo = unitNo;
		CreateInstance();
		SetAddressSSL(PHP.ADRS_CREATE_USER);
		Singleton<ComManager>.Instance.StartCoroutine(Singleton<ComManager>.Instance.ResponseCoroutine_CreateUser());
	}

	public void EntryTutorialUnit(int unitNo)
	{
		StartCoroutine("GetTutorialUnit", unitNo);
	}

	/// <summary>
	/// Waits for any running sequence, then sends the chosen tutorial unit number with the current
	/// token. The body is built here once, so no builder delegate is set.
	/// </summary>
	public IEnumerator GetTutorialUnit(int unitNo)
	{
		while (!m_SeqEnd)
		{
			yield return new WaitForSeconds(0.01f);
		}
		m_SeqEnd = false;
		CommunicationRTD.RequestGetTutorialUnit request = new CommunicationRTD.RequestGetTutorialUnit(RetryCount, (uint)unitNo, m_Token);
		string req_json = LitJson.JsonMapper.ToJson(request);
		m_ReqJson = req_json;
		SetAddress(PHP.ADRS_GET_TUTORIAL_UNIT);
		m_CreateRequestJsonFunc = null;
		yield return StartCoroutine(SequenceCoroutine_Common());
		m_SeqEnd = true;
	}

	public IEnumerator Login()
	{
		while (!m_SeqEnd)
		{
			yield return new WaitForSeconds(0.01f);
		}
		m_SeqEnd = false;
		Dictionary<string, string> req = new Dictionary<string, string>();
		req.Add("ver", "6.0.2");
		req.Add("retry", RetryCount.ToString());
		// This version-and-retry body is set first. CreateRequest_Login, set as the builder just
		// below, writes a fuller body with device, time and language fields.
		string reqJson = (m_ReqJson = LitJson.JsonMapper.ToJson(req));
		SetAddress(PHP.ADRS_LOGIN);
		m_CreateRequestJsonFunc = CreateRequest_Login;
		yield return StartCoroutine(SequenceCoroutine_Common());
		m_SeqEnd = true;
	}

	/// <summary>
	/// Builds the login body. It includes the game version, the retry count, platform "1", the
	/// device model, the current time and time zone, the client version, the system language and
	/// the standard time zone name.
	/// </summary>
	private static void CreateRequest_Login()
	{
		m_DelayDialogText = GameText.Get("LD_CHECK");
		Dictionary<string, string> dictionary = new Dictionary<string, string>();
		dictionary.Add("ver", "6.0.2");
		dictionary.Add("retry", RetryCount.ToString());
		dictionary.Add("platform", "1");
		dictionary.Add("model_name", SystemInfo.deviceModel);
		dictionary.Add("now", SystemUtility.GetNowTime());
		dictionary.Add("time_zone", SystemUtility.GetTimeZone());
		dictionary.Add("client_ver", "1.7.0.0");
		dictionary.Add("sys_lang", Application.systemLanguage.ToString());
		dictionary.Add("std_timezone", TimeZone.CurrentTimeZone.StandardName);
		m_ReqJson = LitJson.JsonMapper.ToJson(dictionary);
		// The dictionary is cleared only after it has been serialized into m_ReqJson, so clearing
		// it does not change the request.
		dictionary.Clear();
	}

	public IEnumerator SaveLocalFlags()
	{
		while (!m_SeqEnd)
		{
			yield return new WaitForSeconds(0.01f);
		}
		m_SeqEnd = false;
		m_CreateRequestJsonFunc = CreateRequest_SaveLocalFlags;
		SetAddress(PHP.ADRS_SAVE_LOCAL_FLAGS);
		yield return StartCoroutine(SequenceCoroutine_Common());
		m_SeqEnd = true;
	}

	/// <summary>
	/// Sends the unit collection unlock flags from the save data as a byte array, together with the
	/// token.
	/// </summary>
	private static void CreateRequest_SaveLocalFlags()
	{
		m_DelayDialogText = GameText.Get("LD_CHECK");
		CommunicationRTD.RequestSaveLocalFlags requestSaveLocalFlags = new CommunicationRTD.RequestSaveLocalFlags(RetryCount, m_Token);
		requestSaveLocalFlags.unit_collection_flags = SaveDataManager.m_UnitUnlockFlag.bytes;
		m_ReqJson = LitJson.JsonMapper.ToJson(requestSaveLocalFlags);
	}

	public IEnumerator DiffFavoriteFlag()
	{
		while (!m_SeqEnd)
		{
			yield return new WaitForSeconds(0.01f);
		}
		m_SeqEnd = false;
		m_CreateRequestJsonFunc = CreateRequest_DiffFavoriteFlag;
		SetAddress(PHP.ADRS_SAVE_UNIT_FAVORITE_FLAGS);
		yield return StartCoroutine(SequenceCoroutine_Common());
		m_SeqEnd = true;
	}

	/// <summary>
	/// Sends only the favorite changes listed in ClientData.m_DiffUnitFavorite. The array is sized
	/// to that count, so an empty list sends an empty array.
	/// </summary>
	private static void CreateRequest_DiffFavoriteFlag()
	{
		m_DelayDialogText = GameText.Get("LD_CHECK");
		int count = ClientData.m_DiffUnitFavorite.Count;
		CommunicationRTD.RequestSaveUnitFavoriteFlags requestSaveUnitFavoriteFlags = new CommunicationRTD.RequestSaveUnitFavoriteFlags(RetryCount, m_Token);
		requestSaveUnitFavoriteFlags.flags = new CommunicationRTD.RequestSaveUnitFavoriteFlags.UnitInstanceFavoriteInfo[count];
		for (int i = 0; i < count; i++)
		{
			requestSaveUnitFavoriteFlags.flags[i].instance_id = ClientData.m_DiffUnitFavorite[i].instance_id;
			// The server receives favorites as integers: true becomes 1 and false becomes 0.
			requestSaveUnitFavoriteFlags.flags[i].flag = (ClientData.m_DiffUnitFavorite[i].flag ? 1 : 0);
		}
		m_ReqJson = LitJson.JsonMapper.ToJson(requestSaveUnitFavoriteFlags);
	}

	/// <summary>
	/// Authorizes the user in a loop, with a fresh GUID as m_AuthToken for the whole attempt. After
	/// each try it looks at m_LastError. It shows a reconnect dialog and tries again for errors,
	/// retries, restarts, timeouts, invalid users and, unless b_first is set, maintenance. It
	/// leaves the loop for OK and any other code.
	/// </summary>
	public IEnumerator AuthorizeUser(bool b_first = false)
	{
		while (!m_SeqEnd)
		{
			yield return new WaitForSeconds(0.01f);
		}
		m_SeqEnd = false;
		float waitTime = Singleton<ResidentManager>.Instance.GetApiTimeOutTime();
		m_AuthToken = Guid.NewGuid().ToString();
		while (true)
		{
			m_DelayDialogText = GameText.Get("LD_CHECK");
			yield return StartCoroutine(ResponseCoroutine_Authorize(waitTime));
			switch (m_LastError)
			{
			// Plain ERROR is retried here, unlike in FirstAuthorizeUser, where ERROR ends the
			// loop.
			case CommunicationRTD.PROC_CODE.ERROR:
			case CommunicationRTD.PROC_CODE.RETRY:
			case CommunicationRTD.PROC_CODE.RESTART:
			case CommunicationRTD.PROC_CODE.TIMEOUT_RETRY:
			{
				Dialog retryError = Dialog.OpenNetError("ER_RETRY", "BTN_RECON");
				while (retryError.button == Dialog.BUTTON.NONE)
				{
					yield return new WaitForSeconds(0.01f);
				}
				continue;
			}
			// When b_first is true, maintenance ends the loop without a dialog, and the sequence
			// finishes with SERVER_MENTENANCE left in m_LastError.
			case CommunicationRTD.PROC_CODE.SERVER_MENTENANCE:
				if (!b_first)
				{
					Dialog retryError = Dialog.OpenNetError("ER_SERVER", "BTN_RECON");
					while (retryError.button == Dialog.BUTTON.NONE)
					{
						yield return new WaitForSeconds(0.01f);
					}
					continue;
				}
				break;
			// An outdated version never leaves this loop. Each press of OK opens the store address
			// from ResidentManager and then shows the dialog again.
			case CommunicationRTD.PROC_CODE.INVALID_VERSION:
			{
				while (true)
				{
					Dialog googlePlay = Dialog.OpenNetError("ER_VER_ANDROID", "BTN_OK");
					while (googlePlay.button == Dialog.BUTTON.NONE)
					{
						yield return new WaitForSeconds(0.01f);
					}
					Application.OpenURL(Singleton<ResidentManager>.Instance.GetAppAddress());
				}
			}
			case CommunicationRTD.PROC_CODE.INVAILD_USR:
			{
				Dialog retryError = Dialog.OpenNetError("ER_NG_USER", "BTN_RECON");
				while (retryError.button == Dialog.BUTTON.NONE)
				{
					yield return new WaitForSeconds(0.01f);
				}
				continue;
			}
			}
			break;
		}
		m_SeqEnd = true;
	}

	/// <summary>
	/// Works like AuthorizeUser, except that ERROR ends the loop at once and maintenance always
	/// shows a reconnect dialog and retries.
	/// </summary>
	public IEnumerator FirstAuthorizeUser()
	{
		while (!m_SeqEnd)
		{
			yield return new WaitForSeconds(0.01f);
		}
		m_SeqEnd = false;
		float waitTime = Singleton<ResidentManager>.Instance.GetApiTimeOutTime();
		m_AuthToken = Guid.NewGuid().ToString();
		while (true)
		{
			m_DelayDialogText = GameText.Get("LD_CHECK");
			yield return StartCoroutine(ResponseCoroutine_Authorize(waitTime));
			switch (m_LastError)
			{
			case CommunicationRTD.PROC_CODE.RETRY:
			case CommunicationRTD.PROC_CODE.RESTART:
			case CommunicationRTD.PROC_CODE.TIMEOUT_RETRY:
			{
				Dialog retryError2 = Dialog.OpenNetError("ER_RETRY", "BTN_RECON");
				while (retryError2.button == Dialog.BUTTON.NONE)
				{
					yield return new WaitForSeconds(0.01f);
				}
				continue;
			}
			case CommunicationRTD.PROC_CODE.ERROR:
				break;
			case CommunicationRTD.PROC_CODE.INVALID_VERSION:
			{
				while (true)
				{
					Dialog googlePlay = Dialog.OpenNetError("ER_VER_ANDROID", "BTN_OK");
					while (googlePlay.button == Dialog.BUTTON.NONE)
					{
						yield return new WaitForSeconds(0.01f);
					}
					Application.OpenURL(Singleton<ResidentManager>.Instance.GetAppAddress());
				}
			}
			case CommunicationRTD.PROC_CODE.SERVER_MENTENANCE:
			{
				Dialog retryError = Dialog.OpenNetError("ER_SERVER", "BTN_RECON");
				while (retryError.button == Dialog.BUTTON.NONE)
				{
					yield return new WaitForSeconds(0.01f);
				}
				continue;
			}
			case CommunicationRTD.PROC_CODE.INVAILD_USR:
			{
				Dialog retryError = Dialog.OpenNetError("ER_NG_USER", "BTN_RECON");
				while (retryError.button == Dialog.BUTTON.NONE)
				{
					yield return new WaitForSeconds(0.01f);
				}
				continue;
			}
			}
			break;
		}
		m_SeqEnd = true;
	}

	/// <summary>
	/// Fetches the unit list, then reloads the local new-unit flags. Favorite flags are loaded from
	/// save data or reset, depending on one tutorial bit.
	/// </summary>
	public IEnumerator GetUnits()
	{
		while (!m_SeqEnd)
		{
			yield return new WaitForSeconds(0.01f);
		}
		m_SeqEnd = false;
		m_CreateRequestJsonFunc = CreateRequest_Common;
		SetAddress(PHP.ADRS_GET_UNITS);
		yield return StartCoroutine(SequenceCoroutine_Common());
		SaveDataManager.LoadPlayerUnitNewFlag();
		// When the Util.GET_BIT(5) mask is clear in the first tutorial flag byte, the saved
		// favorites are loaded. When it is set, the favorites are reset to their initial state.
		if (((byte)Util.GET_BIT(5) & ClientData.m_ComPlayerData.tutorial_flags[0]) == 0)
		{
			SaveDataManager.LoadPlayerUnitFavoriteFlag();
		}
		else
		{
			SaveDataManager.InitPlayerUnitFavoriteFlag();
		}
		m_SeqEnd = true;
	}

	/// <summary>
	/// Sets every static field to its starting value when the class is first used. The endpoint
	/// table is also built here, and its order must match the PHP enum values.
	/// </summary>
	static ComManager()
	{
		RetryCount = 0;
		CONTENT_TYPE_KEY = "CONTENT-TYPE";
		CONTENT_TYPE_MSGPACK = "application/x-msgpack";
		GET_LEVEL_DATA_USE_JSON = false;
		// Entry 0 has retry limit 0 and the script name "null". Every other entry allows 5
		// retries.
		PhpData = new PhpSetting[76]
		{
			new PhpSetting(0, "null"),
			new PhpSetting(5, "create_user"),
			new PhpSetting(5, "auth_user"),
			new PhpSetting(5, "login"),
			new PhpSetting(5, "get_friends"),
			new PhpSetting(5, "send_friend_request"),
			new PhpSetting(5, "accept_friend_request"),
			new PhpSetting(5, "delete_friend"),
			new PhpSetting(5, "get_master"),
			new PhpSetting(5, "get_helpers"),
			new PhpSetting(5, "order_quest"),
			new PhpSetting(5, "clear_quest"),
			new PhpSetting(5, "continue_quest"),
			new PhpSetting(5, "get_units"),
			new PhpSetting(5, "form_units"),
			new PhpSetting(5, "compose_unit"),
			new PhpSetting(5, "evolve_unit"),
			new PhpSetting(5, "sale_unit"),
			new PhpSetting(5, "get_shop_list"),
			new PhpSetting(5, "buy_recover_ap"),
			new PhpSetting(5, "buy_max_unit"),
			new PhpSetting(5, "buy_max_friend"),
			new PhpSetting(5, "buy_gacha"),
			new PhpSetting(5, "get_presents"),
			new PhpSetting(5, "send_present"),
			new PhpSetting(5, "open_present"),
			new PhpSetting(5, "app_store_purchase_point"),
			new PhpSetting(5, "save_tutorial_flags"),
			new PhpSetting(5, "accept_invite_usercode"),
			new PhpSetting(5, "select_user_code"),
			new PhpSetting(5, "get_level_master"),
			new PhpSetting(5, "get_quest_info"),
			new PhpSetting(5, "app_store_purchase_begin"),
			new PhpSetting(5, "google_play_bill_begin"),
			new PhpSetting(5, "google_play_bill_point"),
			new PhpSetting(5, "post_review_present"),
			new PhpSetting(5, "sp_compose_unit"),
			new PhpSetting(5, "save_local_flags"),
			new PhpSetting(5, "post_quest_challenge_reward"),
			new PhpSetting(5, "clear_quest2"),
			new PhpSetting(5, "make_password"),
			new PhpSetting(5, "move_save_data"),
			new PhpSetting(5, "save_unit_favorite_flags"),
			new PhpSetting(5, "change_user_name"),
			new PhpSetting(5, "ultimate_evolve"),
			new PhpSetting(5, "save_quest_new_flags"),
			new PhpSetting(5, "post_bonus"),
			new PhpSetting(5, "buy_gacha_special"),
			new PhpSetting(5, "notify_tutorial_progress"),
			new PhpSetting(5, "notify_gameover_retire"),
			new PhpSetting(5, "convert_unit_to_accessory"),
			new PhpSetting(5, "convert_accessory_to_unit"),
			new PhpSetting(5, "equip_accessory"),
			new PhpSetting(5, "unequip_accessory"),
			new PhpSetting(5, "buy_max_accessory"),
			new PhpSetting(5, "purchase_cancel"),
			new PhpSetting(5, "push_notification_setting"),
			new PhpSetting(5, "get_talk_dialog"),
			new PhpSetting(5, "save_talk_dialog_flags"),
			new PhpSetting(5, "clear_quest3"),
			new PhpSetting(5, "get_tutorial_unit"),
			new PhpSetting(5, "save_quest_area_new_flags"),
			new PhpSetting(5, "save_quest_field_new_flags"),
			new PhpSetting(5, "get_gacha_banner"),
			new PhpSetting(5, "post_map_event"),
			new PhpSetting(5, "favorite_friend"),
			new PhpSetting(5, "spirits_login"),
			new PhpSetting(5, "spirits_add"),
			new PhpSetting(5, "spirits_convert"),
			new PhpSetting(5, "spirits_add_nuts"),
			new PhpSetting(5, "spirits_tree_levelup"),
			new PhpSetting(5, "spirits_command"),
			new PhpSetting(5, "spirits_dead"),
			new PhpSetting(5, "get_product_list"),
			new PhpSetting(5, "get_field_crash_master"),
			new PhpSetting(5, "get_status")
		};
		m_QuestID = 0;
		m_HelperID = 0u;
		m_ResumeID = 0;
		m_Token = null;
		m_AuthToken = null;
		m_PlayerName = null;
		m_FirstUnitNo = 0;
		// Starts as true, so the first sequence runs without waiting.
		m_SeqEnd = true;
		m_Result = null;
		m_ResultBytes = null;
		m_MasterID = 0;
		m_MasterHashCode = "0";
		m_LastPHP = PHP.NONE;
		m_ReqJson = null;
		m_Address = null;
		m_DisplayErrorCode = "0000";
		m_CreateRequestJsonFunc = null;
		m_MasterHashOnly = false;
		m_tempMasters = null;
		m_ComposeBaseInstance = 0uL;
		m_ComposeMaterialInstances = null;
		m_ComposeUnitResultExp = 0;
		m_ComposeUnitResultType = 0;
		m_EvolveBaseInstance = 0uL;
		m_EvolveMaterialInstances = null;
		m_EvolvePoint = 0;
		m_EvolveTutoFlag = false;
		m_EvoAttribute = 0;
		m_SpComposeDstInstance = 0uL;
		m_SpComposeSrcInstance = 0uL;
		m_Receipt = null;
		m_Price = null;
		m_Signature = null;
		m_OrijinalJson = null;
		m_SendPresentUserID = 0u;
		m_SendPresentUnitInstanceID = 0uL;
		m_OpenPresentNo = null;
		m_DeletePresentNo = 0uL;
		m_ServerBattleInfo = null;
		m_QuestChallengeState = null;
		m_ChallengeID = 0;
		m_LevelDataMasterTmp = null;
		m_LastLoadTexture = null;
		m_LastLoadTexBinary = null;
		// Starts as true, meaning no texture download is in progress.
		m_DownloadTextureEnd = true;
		m_SessionID = null;
		m_RecoverPoint = 0;
		m_BonusBitIndex = 0u;
		m_GachaID = 0;
		m_TutorialFlag = false;
		m_FriendUserId = 0u;
		m_IsFavorite = false;
		m_ContinueCount = 0;
		m_FindUserCode = 0u;
		m_RequestedFriendCode = 0u;
		m_AcceptFriendCode = null;
		m_DeleteFriendCode = null;
		m_SaleUnits = null;
		m_SearchUserResult = null;
		m_LastAuthorizeTime = DateTime.MinValue;
		m_RetryLimit = 0;
	}
}
