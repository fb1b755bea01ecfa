/*
 * Keeps the client's local state between runs: settings and flags go into a key-value preference
 * store, master-data hashes go into named preference sets, master tables and level data go into
 * MessagePack files in the cache directory, and a mid-quest snapshot is kept so a quest can be
 * resumed. Every field and method is static. The store has one active preference set at a time, so
 * many methods select a named set, write, and then switch back to the default set.
 * SaveDateInitialize should run first, because it creates the restore objects and fills in the
 * version numbers that the restore and local-version checks compare against. Load and Save handle
 * the main state at startup and when saving; SaveFuncGameRestore and LoadFuncGameRestore handle
 * the quest snapshot as JSON in the GAME set.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.IO;
using LitJson;

//===========================================
//  Summary : セーブデータの読込・保存管理
//===========================================

public class SaveDataManager
{
	/// <summary>
	/// Subdirectory of the cache path that holds the per-hierarchy level data files.
	/// LoadLevelDataMasterDB, Delete and SaveFuncGameRestoreClear build the same directory from the
	/// literal "Restore/", so both spellings must stay identical.
	/// </summary>
	private const string	RESTORE_LDM_DIR = "Restore";

	/// <summary>
	/// Last login-bonus check day. SaveLoginBonus stores only its year, month and day as JSON under
	/// LOGINBONUS, so any time of day is dropped on a save and reload. LoadLoginBonus falls back to
	/// a fixed past day when nothing is stored.
	/// </summary>
	public static DateTime					m_LoginBonusChkTime;
	/// <summary>
	/// SaveLoginBonusParam fills this from the ClientData Ext values and stores it as JSON under
	/// LOGINBONUS_PARAM_2. LoadLoginBonusParam either replaces it with the parsed JSON or resets
	/// every parameter in place.
	/// </summary>
	public static SaveBonusParam			m_LoginBonusParam;
	/// <summary>
	/// Hash per master table, keyed by the int value of MasterDataRTD.MASTERDB. It is stored in the
	/// MDB set under "MDB" plus that int, and "0" marks a missing hash. It stays null until Load or
	/// SaveMasterDB_Binary creates it, and ClearMasterHash sets it back to null.
	/// </summary>
	public static Dictionary<int, string>	m_MasterHash;
	/// <summary>
	/// Level data hash keyed by id. It is stored in the LDB set under "LDB" plus the id.
	/// LoadLevelDataMasterHash fills it from quest ids, while SetLevelDataMasterHash writes by
	/// level_data_id.
	/// </summary>
	public static Dictionary<int, string>	m_LevelDataMasterHash;
	/// <summary>
	/// Serialized with LitJson under YT_DATA in the default set. Save creates an empty instance
	/// when this is null, so the key is written on every Save.
	/// </summary>
	public static SaveYorishiroTree			m_YTData;

	/// <summary>
	/// Each value is an index into PREFS_NAME, and GetPrefsName reads the array by casting the
	/// value. The enum order and the string array must therefore match entry by entry. MAX is the
	/// entry count, and Delete walks every set up to it. The first five entries are group sets; the
	/// MDBS_ entries are the per-table sets chosen in SetMDBSPreferences.
	/// </summary>
	public enum PrefsName
	{
		MDB = 0,
		MDBS,
		LDB,
		LDBS,
		GAME,

		MDBS_USER_RANK,
		MDBS_UNIT,
		MDBS_PARTY_SKILL,
		MDBS_PARTY_SKILL_RANK,
		MDBS_ACTIVE_SKILL,
		MDBS_ACTIVE_SKILL_RANK,
		MDBS_ENEMY_UNIT,
		MDBS_ENEMY_TABLE,
		MDBS_ENEMY_DROP,
		MDBS_QUEST,
		MDBS_QUEST_CATEGORY,
		MDBS_GACHA_ITEM,
		MDBS_GACHA_TABLE,
		MDBS_SHOP_PRODUCT,
		MDBS_SHOP_PRODUCT_ANDROID,
		MDBS_LOGIN_BONUS,
		MDBS_SEQUENCE_LOGIN_BONUS,
		MDBS_LEVELDATA_LIST,
		MDBS_UNIT_TALK,
		MDBS_GLOBAL_PARAM,
		MDBS_QUEST_CHALLENGE,
		MDBS_QUEST_CHALLENGE_REWARD,
		MDBS_SP_EVENT,
		MDBS_PANEL_SKILL,
		MDBS_PANEL_SKILL_RANK,
		MDBS_ACCESSORY_MASTER,
		MDBS_LIMIT_SKILL_MASTER,
		MDBS_LIMIT_SKILL_RANK_MASTER,
		MDBS_TALK_DIALOG_MASTER,
		MDBS_QUEST_AREA,
		MDBS_QUEST_FIELD,
		MDBS_QUEST_WORLD,
		MDBS_MAIN_ASSET_BUNDLE_MASTER,
		MDBS_QUEST_ASSET_BUNDLE_MASTER,
		MDBS_SPIRITS_TREE,
		MDBS_SPIRITS_TREE_NUTS,
		MDBS_SPIRITS_TREE_NUTS_POS,
		MDBS_SPIRITS_TREE_ADD,
		MDBS_SPIRITS_TREE_COLLECTION,
		MDBS_SPIRITS_TREE_ACTION,
		MDBS_SPIRITS_TREE_CHIBI_POS,
		MDBS_SPIRITS_TREE_EVENT,
		MDBS_SPIRITS_TREE_PARAM,
		MDBS_SPIRITS_TREE_NUTS_QUEUE,
		MAX
	}

	/// <summary>
	/// Preference set names, in the same order as PrefsName. The MDB, LDB and LDBS strings also
	/// serve as key and file prefixes: "MDB"+code, "LDB"+id and "LDBS"+hierarchy. Renaming one of
	/// them changes where the data already stored is looked up.
	/// </summary>
	private static readonly string[] PREFS_NAME = new string[]
	{
		"MDB",
		"MDBS",
		"LDB",
		"LDBS" ,
		"GAME",
		"MDBS_USER_RANK",
		"MDBS_UNIT",
		"MDBS_PARTY_SKILL",
		"MDBS_PARTY_SKILL_RANK",
		"MDBS_ACTIVE_SKILL",
		"MDBS_ACTIVE_SKILL_RANK",
		"MDBS_ENEMY_UNIT",
		"MDBS_ENEMY_TABLE",
		"MDBS_ENEMY_DROP",
		"MDBS_QUEST",
		"MDBS_QUEST_CATEGORY",
		"MDBS_GACHA_ITEM",
		"MDBS_GACHA_TABLE",
		"MDBS_SHOP_PRODUCT",
		"MDBS_SHOP_PRODUCT_ANDROID",
		"MDBS_LOGIN_BONUS",
		"MDBS_SEQUENCE_LOGIN_BONUS",
		"MDBS_LEVELDATA_LIST",
		"MDBS_UNIT_TALK",
		"MDBS_GLOBAL_PARAM",
		"MDBS_QUEST_CHALLENGE",
		"MDBS_QUEST_CHALLENGE_REWARD",
		"MDBS_SP_EVENT",
		"MDBS_PANEL_SKILL",
		"MDBS_PANEL_SKILL_RANK",
		"MDBS_ACCESSORY_MASTER",
		"MDBS_LIMIT_SKILL_MASTER",
		"MDBS_LIMIT_SKILL_RANK_MASTER",
		"MDBS_TALK_DIALOG_MASTER",
		"MDBS_QUEST_AREA",
		"MDBS_QUEST_FIELD",
		"MDBS_QUEST_WORLD",
		"MDBS_MAIN_ASSET_BUNDLE_MASTER",
		"MDBS_QUEST_ASSET_BUNDLE_MASTER",
		"MDBS_SPIRITS_TREE",
		"MDBS_SPIRITS_TREE_NUTS",
		"MDBS_SPIRITS_TREE_NUTS_POS",
		"MDBS_SPIRITS_TREE_ADD",
		"MDBS_SPIRITS_TREE_COLLECTION",
		"MDBS_SPIRITS_TREE_ACTION",
		"MDBS_SPIRITS_TREE_CHIBI_POS",
		"MDBS_SPIRITS_TREE_EVENT",
		"MDBS_SPIRITS_TREE_PARAM",
		"MDBS_SPIRITS_TREE_NUTS_QUEUE"
	};

	// MasterDataRTD.MASTERDBの並びと合わせる必要があります
	private static readonly MasterDataRTD.MASTERDB[] BINARY_NAME =
	{
		MasterDataRTD.MASTERDB.USER_RANK_MASTER,
		MasterDataRTD.MASTERDB.UNIT_MASTER,
		MasterDataRTD.MASTERDB.PARTY_SKILL_MASTER,
		MasterDataRTD.MASTERDB.PARTY_SKILL_RANK_MASTER,
		MasterDataRTD.MASTERDB.ACTIVE_SKILL_MASTER,
		MasterDataRTD.MASTERDB.ACTIVE_SKILL_RANK_MASTER,
		MasterDataRTD.MASTERDB.ENEMY_UNIT_MASTER,
		MasterDataRTD.MASTERDB.ENEMY_DROP_MASTER,
		MasterDataRTD.MASTERDB.QUEST_MASTER,
		MasterDataRTD.MASTERDB.GACHA_ITEM_MASTER,
		MasterDataRTD.MASTERDB.GACHA_TABLE_MASTER,
		MasterDataRTD.MASTERDB.SHOP_PRODUCT_MASTER,
		MasterDataRTD.MASTERDB.SHOP_PRODUCT_MASTER_ANDROID,
		MasterDataRTD.MASTERDB.LOGIN_BONUS_MASTER,
		MasterDataRTD.MASTERDB.SEQUENCE_LOGIN_BONUS_MASTER,
		MasterDataRTD.MASTERDB.LEVELDATA_LIST_MASTER,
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
		MasterDataRTD.MASTERDB.MAIN_ASSET_BUNDLE_MASTER,
		MasterDataRTD.MASTERDB.QUEST_ASSET_BUNDLE_MASTER,
		MasterDataRTD.MASTERDB.SPIRITS_TREE,
		MasterDataRTD.MASTERDB.SPIRITS_TREE_NUTS,
		MasterDataRTD.MASTERDB.SPIRITS_TREE_NUTS_POS,
		MasterDataRTD.MASTERDB.SPIRITS_TREE_ADD,
		MasterDataRTD.MASTERDB.SPIRITS_TREE_COLLECTION,
		MasterDataRTD.MASTERDB.SPIRITS_TREE_ACTION,
		MasterDataRTD.MASTERDB.SPIRITS_TREE_CHIBI_POS,
		MasterDataRTD.MASTERDB.SPIRITS_TREE_PARAM,
		MasterDataRTD.MASTERDB.SPIRITS_TREE_NUTS_QUEUE
	};



	/// <summary>
	/// Casts the enum to an int and indexes PREFS_NAME with it. A value outside the array,
	/// including MAX, throws IndexOutOfRangeException.
	/// </summary>
	private static string GetPrefsName( PrefsName prefsName ) {
		return PREFS_NAME[(int)prefsName];
	}

	// 復帰用データビジョン管理
	public static int RESTOREDATA_VERSION_0 = 0;


	public static int	APP_VER { get { return mAppVer; } }
	/// <summary>
	/// SaveDateInitialize sets RESTOREDATA_VERSION_0 to _2 from its three-part build string.
	/// CheckGameRestoreActive compares them with the m_Version fields of the restore header, and
	/// CheckLocalData_AppVer compares them with the stored VER string.
	/// </summary>
	public static int RESTOREDATA_VERSION_1 = 0;
	public static int RESTOREDATA_VERSION_2 = 0;


	//--------------------------------------------------------------------
	// 非セーブ対象データ
	//--------------------------------------------------------------------

	// ユーザーID（サーバから取得したその端末で一意のID）
	public static readonly	string	UUID_NA	= "n/a";
	/// <summary>
	/// The UUID_NA sentinel means no UUID has been stored. Load reads the UUID key with UUID_NA as
	/// the default, and ConvertUUID acts only when the stored value differs from it.
	/// </summary>
	public static string	m_UUID	= UUID_NA;

	// BGMフラグ
	public static bool	m_BGM	= true;

	// SEフラグ
	public static bool	m_SE	= true;

	// ガイドフラグ
	public static bool	m_GUIDE	= true;

	/// <summary>
	/// Push setting. Save writes it under PUSH, and Load defaults it to true when the key is
	/// absent.
	/// </summary>
	public static bool	m_PUSH = true;

	// チュートリアルフラグ
	public static int		m_Tutorial	= 0;

	//対話出力フラグ
	public static bool m_TALKDIALOG = true;

	//Tips
	public static int TipsNum = 0;

	//ユニオンTutorial 合成Tutorial
	public static int Tutorial_Union = 0;
	/// <summary>
	/// Save and SaveUnionTutorial write this under SPCOMP, next to Tutorial_Union under UNION. Load
	/// defaults both to 0.
	/// </summary>
	public static int Tutorial_SpComp = 0;

	/// <summary>
	/// Capacity of 256 with true as the second argument. Load passes the same true as the ini
	/// argument of GetBitFlag for UNIT_NEW_FLAG, and CleareLibralyNewFlags rebuilds it with the
	/// same arguments. Keep all three in step when changing one.
	/// </summary>
	public static BitFlag	m_UnitNewFlag	= new BitFlag( 256, true );
	/// <summary>
	/// Same pattern with 16 bits. Load reads YORISHIRO_NEW_FLAG with ini true, and
	/// ClearYorishiroLibralyNewFlags rebuilds it as BitFlag(16, true).
	/// </summary>
	public static BitFlag	m_YorishiroNewFlag = new BitFlag( 16, true );
	/// <summary>
	/// Unlike the other flags, this one uses false both here and as the ini value in Load.
	/// OpenUnitLibraryUnlock and CorrectUnitUnlockFlag set its bits by the units' flag_no values.
	/// </summary>
	public static BitFlag	m_UnitUnlockFlag = new BitFlag( 256, false );
	/// <summary>
	/// 1024-bit quest flags. Load reads them with ini true, Save writes them under QUEST_NEW_FLAG,
	/// and CleareQuestNewFlags rebuilds them with the same arguments.
	/// </summary>
	public static BitFlag	m_QuestNewFlag	= new BitFlag( 1024, true );
	/// <summary>
	/// Same layout as m_QuestNewFlag, stored under QUEST_FIRST_SELECT_FLAG.
	/// CleareQuestFirstSelectFlags rebuilds it.
	/// </summary>
	public static BitFlag	m_QuestFirstSelectFlag = new BitFlag( 1024, true );
	/// <summary>
	/// Holds (instance_id, flag) pairs. After LoadPlayerUnitNewFlag, it contains only units whose
	/// PU_&lt;instance_id&gt; preference was true. Lookups are linear, and the 1400 only sets the
	/// starting capacity.
	/// </summary>
	public static List<MasterDataRTD.UnitFlag>	m_PlayerUnitNewFlag		= new List<MasterDataRTD.UnitFlag>( 1400 );
	/// <summary>
	/// Filled either by LoadPlayerUnitFavoriteFlag from the PU_FAVORITE_&lt;instance_id&gt; keys or
	/// by InitPlayerUnitFavoriteFlag from each unit's favorite field. Load chooses between them.
	/// </summary>
	public static List<MasterDataRTD.UnitFlag>	m_PlayerUnitFavoriteFlag	= new List<MasterDataRTD.UnitFlag>( 1400 );
	public	static bool		msb_ShowExDragon_Tips = false;				// エクストラなドラゴンTipsの表示フラグ
	public	static bool		msb_ShowExDragon_Tips_Confirm = false;		// エクストラなドラゴンConfirmの表示フラグ

	/// <summary>
	/// Counter behind CreateDummyInstance. It is saved under INSTANCE and restored by Load, so the
	/// ids it hands out keep counting up across restarts.
	/// </summary>
	public	static int	m_DummyInstance = 0;

	//--------------------------------------------------------------------
	// セーブ対象データ
	//--------------------------------------------------------------------
	// ユーザーID（サーバから取得したユーザーを一意に判別可能なID）
	public static readonly string	USERID_NA		= "n/a";
	/// <summary>
	/// The USERID_NA sentinel marks a missing id. ConvertUUID reads the stored USERID and uses it
	/// as the key for encrypting the stored UUID, but only when it is not the sentinel.
	/// </summary>
	public static string	m_UserID		= USERID_NA;


	// 利用規約
	private static bool mb_SaveRestoreData = true;
	/// <summary>
	/// Stored under TermsOfUseVersion in the default set. Load returns 0 when the key is absent.
	/// </summary>
	public static int m_TermsOfUseVersion = 0;

	// 利用規約の同意状況
	// 同意したら、ローカルの値を、サーバ上の最新バージョンで更新する
	// ゲーム開始時に、ローカルとサーバ上のバージョンが異なる場合は、常に同意を聞く。

	public  static	bool					mb_OverWriteNG_MapGim = false;		// ゲームリストア上書き禁止フラグ
	private	static  int					mAppVer = 0;

	/// <summary>
	/// Version stamp plus the m_Enable switch for the quest snapshot. It is stored as JSON under
	/// RESTORE_H in the GAME set. When m_Enable is 0, CheckGameRestoreActive rejects the snapshot,
	/// whatever RESTORE contains.
	/// </summary>
	public static SaveGameRestoreHeader m_GameRestoreHeader = null;
	/// <summary>
	/// Full mid-quest snapshot, stored as JSON under RESTORE in the GAME set. SetUpOtherPrefs fills
	/// it from the live game state, and LoadFuncGameRestore replaces it with the parsed copy.
	/// </summary>
	public static SaveGameRestore m_GameRestore = null;
	/// <summary>
	/// The four app version parts, parsed by SaveDateInitialize from its four-part string.
	/// CheckGameRestoreActive requires all four to equal the m_AppVersion fields of the restore
	/// header.
	/// </summary>
	public static int RESTOREDATA_APP_VERSION_0 = 0;
	public static int RESTOREDATA_APP_VERSION_1 = 0;
	public static int RESTOREDATA_APP_VERSION_2 = 0;
	public static int RESTOREDATA_APP_VERSION_3 = 0;

	/// <summary>
	/// Picks the level data file Restore/LDBS&lt;n&gt;_Msg.bytes that LoadLevelDataMasterDB and
	/// SaveLevelDataMasterDB use. Delete and ClearQuestHierarchyCount reset it to 0, and
	/// LoadFuncGameRestore sets it to the restored hierarchy.
	/// </summary>
	private static int m_SaveHierarchyCount = 0;

	// 最後のクエストが終わっていればTrue
	public static bool mb_LastQuestClear = false;


	/// <summary>
	/// Increments before returning, so the first call after a fresh start returns 1. After Load,
	/// numbering continues from the stored INSTANCE value.
	/// </summary>
	public static ulong CreateDummyInstance() {
		m_DummyInstance++;
		return (ulong)m_DummyInstance;
	}

	/// <summary>
	/// 初期化
	/// </summary>
	public static void SaveDateInitialize() {
		// ゲームリストア起動の可否判定用
		m_GameRestoreHeader = new SaveGameRestoreHeader();
		// ゲームリストア用data
		m_GameRestore = new SaveGameRestore();

		// GameResotore用のバージョンと、MDBS,MDBSの作成のバージョン規則が異なる。
		// 通常は、下のバージョンのみを修正する。

		// GameResotore用のバージョン初期化
		// バージョン更新ごとにソースを更新する
		string buildVer = "6.0.2";
		// Splits at the first two dots. For "6.0.2", i is 1 and j is 3, so the parts are
		// Substring(0,1)="6", Substring(2,1)="0" and Substring(4)="2". The string needs at least
		// two dots, or a Substring call throws.
		int i = buildVer.IndexOf('.');
		int j = buildVer.IndexOf('.', i + 1);
		string appVer0 = buildVer.Substring(0, i);
		string appVer1 = buildVer.Substring (i + 1, j - i - 1);
		string appVer2 = buildVer.Substring(j + 1);
		int restoreVer0 = 0;	// 数字以外が文字列にあるとエラー
		int restoreVer1 = 0;	// 数字以外が文字列にあるとエラー
		int restoreVer2 = 0;	// 数字以外が文字列にあるとエラー
		bool checka = true;
		// int.TryParse writes 0 to its out argument when parsing fails, so a non-numeric part
		// becomes version 0.
		checka &= int.TryParse (appVer0, out restoreVer0);
		checka &= int.TryParse (appVer1, out restoreVer1);
		checka &= int.TryParse (appVer2, out restoreVer2);

		// These must match the VER literal written by Save. Otherwise CheckLocalData_AppVer
		// returns false for data this same build saved.
		RESTOREDATA_VERSION_0 = restoreVer0;
		RESTOREDATA_VERSION_1 = restoreVer1;
		RESTOREDATA_VERSION_2 = restoreVer2;



		// ゲームリストア起動の可否判定用バージョン
		buildVer = "6.0.2.0";
		i = buildVer.IndexOf('.');
		j = buildVer.IndexOf('.', i + 1);
		int k = buildVer.IndexOf('.', j + 1);
		string appVar0 = buildVer.Substring(0, i);
		string appVar1 = buildVer.Substring(i + 1, j - i - 1);
		string appVar2 = buildVer.Substring(j + 1, k - j - 1);
		string appVar3 = buildVer.Substring(k + 1);
		int RestoreAppVer0 = 0;	// 数字以外が文字列にあるとエラー
		int RestoreAppVer1 = 0;	// 数字以外が文字列にあるとエラー
		int RestoreAppVer2 = 0;	// 数字以外が文字列にあるとエラー
		int RestoreAppVer3 = 0;	// 数字以外が文字列にあるとエラー
		bool checkb = true;
		checkb &= int.TryParse(appVar0, out RestoreAppVer0);
		checkb &= int.TryParse(appVar1, out RestoreAppVer1);
		checkb &= int.TryParse(appVar2, out RestoreAppVer2);
		checkb &= int.TryParse(appVar3, out RestoreAppVer3);

		// SaveFuncGameRestore and SaveFuncGameRestoreClear stamp these into the header, and
		// CheckGameRestoreActive requires them back. A snapshot saved under other values cannot be
		// resumed.
		RESTOREDATA_APP_VERSION_0 = RestoreAppVer0;
		RESTOREDATA_APP_VERSION_1 = RestoreAppVer1;
		RESTOREDATA_APP_VERSION_2 = RestoreAppVer2;
		RESTOREDATA_APP_VERSION_3 = RestoreAppVer3;


	}


	//--------------------------------------
	//
	// オンメモリに存在するhashデータを返す
	//
	// return : (int)MasterCode : "MDB"+(int)MasterCode (Debug : "0" Or "無し" form save data)
	//--------------------------------------
	public static string GetMasterHash(MasterDataRTD.MASTERDB masterCode) {
		// Returns the "0" marker with a warning when no hashes have been loaded. The same marker
		// is used for missing keys here, for Load's defaults and by ClearMasterHash, so callers
		// cannot tell these cases apart.
		if (m_MasterHash == null) {
			Debug.LogWarning(masterCode.ToString() + ":HashList Null");
			return "0";
		}
		string hash = null;
		// A kind that Load does not list and SaveMasterDB_Binary never saved has no entry, and it
		// also gets "0".
		if (m_MasterHash.TryGetValue ((int)masterCode, out hash) == false) {
			Debug.LogWarning(masterCode.ToString() + ":TryGetValue false");
			return "0";
		}
		Debug.Log (masterCode.ToString() + ":TryGetValue true Hash = " + hash);
		return hash;
	}

	//--------------------------------------
	//
	// オンメモリに存在するhashデータを返す (MDBでのみ使用)
	//
	// return : (int)MasterCode : "MDB"+(int)MasterCode
	//--------------------------------------
	public static string[] GetMasterHash(MasterDataRTD.MASTERDB[] codeArray) {
		// Returns null, not an empty array, for a null or empty code list and when no hashes are
		// loaded. Callers must handle null here, unlike the single-code overload, which returns
		// "0".
		if (codeArray == null || codeArray.Length < 1) {
			return null;
		}

		if (m_MasterHash == null) {
			return null;
		}

		string[]	hashArray = new string[codeArray.Length];
		for (int i = 0; i < codeArray.Length; i++) {
			hashArray[i] = "0";
			if(!m_MasterHash.TryGetValue((int)codeArray[i], out hashArray[i]))
			{
				// TryGetValue writes null into the out slot on a miss, overwriting the "0" preset
				// just above. This line puts "0" back, so the result never holds null.
				hashArray[i] = "0";
			}
		}

		return hashArray;
	}

	//--------------------------------------
	//
	// オンメモリに存在するhashデータを返す
	//
	// return : "LDB"+(quest_id) 
	//--------------------------------------
	public static string GetLevelDataMasterHash(int quest_id) {
		// Returns "0" both before LoadLevelDataMasterHash or SetLevelDataMasterHash has created
		// the dictionary and for an unknown id.
		if (m_LevelDataMasterHash == null) {
			return "0";
		}
		string hash = null;
		if (m_LevelDataMasterHash.TryGetValue (quest_id, out hash) == false) {
			return "0";
		}
		return hash;
	}

	/******************************************
	BinaryDataのhash管理

	LDB : LevelData
	例：LDB11000

	******************************************/

	public static void LoadLevelDataMasterHash() {
		// The dictionary is rebuilt only when the quest master has entries; otherwise the previous
		// dictionary, possibly null, is left as it was. Dictionary.Add throws on a repeated key,
		// so the quest ids must be unique. The LDB set is selected for the reads and the default
		// set is selected again afterwards.
		string hash;
		if (ClientData.m_QuestMaster != null && ClientData.m_QuestMaster.Length > 0) {
			SetOtherPreferences (PrefsName.LDB);
			m_LevelDataMasterHash = new Dictionary<int, string> ();
			for (int i = 0; i < ClientData.m_QuestMaster.Length; ++i) {
				hash = GetString_OtherPrefs (PREFS_NAME[(int)PrefsName.LDB] + ClientData.m_QuestMaster [i].id, "0");
				m_LevelDataMasterHash.Add (ClientData.m_QuestMaster [i].id, hash);
			}
			SetDefaultPreferences ();
		}
	}

	/// <summary>
	/// Writes every entry into the LDB set and switches back without committing. Save calls this
	/// and commits at its end.
	/// </summary>
	public static void SaveLevelDataMasterHash() {
		if (m_LevelDataMasterHash != null) {
			SetOtherPreferences (PrefsName.LDB);
			foreach (KeyValuePair<int, string> keyVal in m_LevelDataMasterHash) {
				SaveString_OtherPrefs (PREFS_NAME[(int)PrefsName.LDB] + keyVal.Key.ToString(), keyVal.Value);
			}
			SetDefaultPreferences ();
		}
	}

	/// <summary>
	/// The indexer overwrites an existing hash for the same level_data_id. The change stays in
	/// memory until SaveLevelDataMasterHash writes it.
	/// </summary>
	public static void SetLevelDataMasterHash(MasterDataRTD.LevelDataMaster master) {
		if (m_LevelDataMasterHash == null) {
			m_LevelDataMasterHash = new Dictionary<int, string> ();
		}
		m_LevelDataMasterHash [master.level_data_id] = master.hash;
	}

	/// <summary>
	/// マスターデータをBinaryで保存
	/// </summary>
	public static bool SaveMasterDB_Binary(MasterDataRTD.MASTERDB masterCode, string hash, System.Object masterData) {
		// The hash is recorded in memory before the file write and stays there even if the write
		// fails. It reaches preferences only through a later Save. The return value is
		// Util.SaveBinaryFile's result.
		bool	ret = false;

		// hash値を格納
		if (m_MasterHash == null) {
			m_MasterHash = new Dictionary<int, string>();
		}
		m_MasterHash[(int)masterCode] = hash;

		// For UNIT_MASTER the path is the cache path plus "UNIT_MASTER_Msg.bytes".
		// LoadMasterDB_Binary, Delete and ClearMasterHashAndBinary rebuild the same name from the
		// enum's ToString, so renaming an enum member orphans its file.
		string path = Util.GetCachePath () + masterCode.ToString () + "_Msg.bytes";
		byte[] masterbin = ClientData.sm_MsgPack.Pack (masterData);
		ret = Util.SaveBinaryFile (path, masterbin);
		return ret;
	}



	/// <summary>
	/// Resets the counter that selects which LDBS&lt;n&gt; level data file is read and written.
	/// </summary>
	public static void ClearQuestHierarchyCount() {
		m_SaveHierarchyCount = 0;
	}

	public static void IncrementQuestHierarchyCount() {
		m_SaveHierarchyCount++;
	}

	public static int saveQuestHierarchyCount{
		get{
			return m_SaveHierarchyCount;
		}
	}
	//ロード処理
	public static MasterDataRTD.LevelDataMaster LoadLevelDataMasterDB(string quest_id) {

		// Looks in three places in order. First the restore file for the current hierarchy, then
		// the bundled asset for quest_id, then the bundled asset for quest 11000. With hierarchy 1
		// and quest "12000", it tries <cache>Restore/LDBS1_Msg.bytes, then LevelData/12000_Msg,
		// then LevelData/11000_Msg. When the restore file exists it is used whatever quest_id is
		// passed.
		float t = Time.realtimeSinceStartup;

		MasterDataRTD.LevelDataMaster	masterData = null;

		int hierarchyCount = m_SaveHierarchyCount;
		string saveLDBSKey = PREFS_NAME[(int)PrefsName.LDBS] + hierarchyCount + "_Msg.bytes";
		string path = Util.GetCachePath() + "Restore/";
		path += saveLDBSKey;
		Debug.LogWarning (">Load : " + path);
		byte[] masterbin = Util.LoadBinaryFile(path);
		if ( null == masterbin ) {
			// Assetから読み込み
			Debug.LogWarning(">Temp LevelDataMasterDB Load Error : " + path);
			string loadName = "LevelData/" + quest_id + "_Msg";

			Debug.LogWarning(">Load BundleMaster : " + loadName);
			masterbin = AssetLoader.LoadBinary(loadName);
			if (masterbin == null)
			{
				Debug.Log("LevelData is not found. [" + quest_id + "]");

				loadName = "LevelData/" + "11000" + "_Msg";
				masterbin = AssetLoader.LoadBinary(loadName);
			}
		}
		// Deserializes whichever bytes were found with the shared MessagePack instance. The timing
		// measured with realtimeSinceStartup is only logged.
		masterData = ClientData.sm_MsgPack.Unpack<MasterDataRTD.LevelDataMaster>(masterbin);

		t = Time.realtimeSinceStartup - t;
		Debug.LogWarning (">LoadTime : " + t);
		return masterData;
	}






	/// <summary>
	/// LevelDataMasterをBinaryで保存
	/// </summary>
	public static bool SaveLevelDataMasterDB(MasterDataRTD.LevelDataMaster master, bool isCreateBundle = false) {

		// Serializes once and writes the same bytes to up to two places. With isCreateBundle, it
		// writes Assets/Resources/LevelData/<level_data_id>_Msg.bytes, the name the asset fallback
		// of LoadLevelDataMasterDB loads. It always tries the restore file for the current
		// hierarchy. The result reflects only the restore file write.
		float t = Time.realtimeSinceStartup;

		bool	ret = false;
		byte[] masterbin = ClientData.sm_MsgPack.Pack (master);
		// エディタツール用
		if (isCreateBundle) {
			string creboPath = Application.dataPath + "/Resources/LevelData/" + master.level_data_id.ToString ();
			if (masterbin != null) {
				creboPath += "_Msg.bytes";
				Util.SaveBinaryFile (creboPath, masterbin);
			}
		}
			

		if (masterbin != null) {
			int hierarchyCount = m_SaveHierarchyCount;
			string saveLDBSKey = PREFS_NAME[(int)PrefsName.LDBS] + hierarchyCount + "_Msg.bytes";

			string savePath = Util.GetCachePath() + RESTORE_LDM_DIR;
			// When this check returns false, nothing is written and the method returns false.
			bool filecheck = Util.CheckDirectory (savePath, true);		// 存在チェックを実施
			if (filecheck == true) {
				savePath = savePath + "/" + saveLDBSKey;
				ret = Util.SaveBinaryFile (savePath, masterbin);
				Debug.Log (">Save File : " + savePath);
			}

		}

		t = Time.realtimeSinceStartup - t;
		Debug.LogWarning (">SaveTime : " + t);
		return ret;
	}






	/// <summary>
	/// 消去
	/// </summary>
	public static void Delete() {
		// Wipes local data in this order: every named preference set, the default set, Unity
		// PlayerPrefs, the cached master binaries named in BINARY_NAME, and then the restore state
		// in memory and the hierarchy-0 level data file. A master kind written by
		// SaveMasterDB_Binary loses its file here only if BINARY_NAME lists it.
		int end = (int)PrefsName.MAX;
		int i;
		// Prefs分消去
		for (i = 0; i < end; i++) {
			// Each set is selected by name before it is cleared and committed. The default set is
			// selected separately after the loop.
			MySharedPrefsCalls_iOS.SetPreferences (PREFS_NAME [i]);
			MySharedPrefsCalls_iOS.Clear ();
			MySharedPrefsCalls_iOS.Commit ();
		}

		// デフォルト分
		MySharedPrefsCalls_iOS.SetDefaultPreferences ();
		MySharedPrefsCalls_iOS.Clear ();
		MySharedPrefsCalls_iOS.Commit ();

		PlayerPrefs.DeleteAll();

		// Binary分消去
		end = BINARY_NAME.Length;
		for (i = 0; i < end; i++) {
			string path = Util.GetCachePath () + BINARY_NAME [i].ToString () + "_Msg.bytes";
			Util.DeleteBinaryFile (path);
		}

		// Fresh restore objects with m_Enable explicitly 0, so CheckGameRestoreActive returns
		// false until a new snapshot is saved.
		m_GameRestore = new SaveGameRestore ();
		m_GameRestoreHeader = new SaveGameRestoreHeader ();
		m_GameRestoreHeader.m_Enable = 0;
		m_SaveHierarchyCount = 0;
		string saveLDBSKey = PREFS_NAME[(int)PrefsName.LDBS] + 0 + "_Msg.bytes";
		string path2 = Util.GetCachePath() + "Restore/";
		path2 += saveLDBSKey;
		Debug.LogWarning (">Delete : " + path2);
		Util.DeleteBinaryFile(path2);



	}

	//================================================================

	/// <summary>
	/// ユニット図鑑の新規取得フラグ保存
	/// </summary>
	public static void SaveUnitNewFlag() {
		// Writes into whichever set is active and does not commit. Save calls it while the default
		// set is active and commits at its end.
		SaveBitFlag( "UNIT_NEW_FLAG", m_UnitNewFlag );
	}
	/// <summary>
	/// 依代図鑑の新規取得フラグ保存
	/// </summary>
	public static void SaveYorishiroNewFlag() {
		// Same as SaveUnitNewFlag, for the 16-bit flag under YORISHIRO_NEW_FLAG, with no commit.
		SaveBitFlag( "YORISHIRO_NEW_FLAG", m_YorishiroNewFlag );
	}

	//================================================================

	/// <summary>
	/// ユニット図鑑の解放フラグを有効にする
	/// </summary>
	/// <param name="bit_pos"></param>
	public static void OpenUnitLibraryUnlock( int bit_pos )
	{
		// フラグがOFFならば
		if (m_UnitUnlockFlag.GetBit(bit_pos) == false)
		{
			// 現在の解放フラグをONにする
			m_UnitUnlockFlag.SetBit(bit_pos, true);
			// フラグを含めユニット図鑑情報をセーブする
			SaveUnitUnlockFlag();
		}
	}

	/// <summary>
	/// ユニット図鑑の解放フラグを保存
	/// </summary>
	public static void SaveUnitUnlockFlag() {
		// ユニット開放フラグの状態を保存
		SaveBitFlag( "UNIT_UNLOCK_FLAG", m_UnitUnlockFlag );
		// フラグを含めユニット図鑑情報をセーブする
		MySharedPrefsCalls_iOS.Commit();
	}

	//================================================================

	/// <summary>
	/// ユニット図鑑解放フラグの補正
	/// </summary>
	public static void CorrectUnitUnlockFlag() {
		// Returns without saving when the player unit list is missing.
		if( null == ClientData.m_PlayerUnits ) {
			return;
		}

		MasterDataRTD.UnitData	unitData = null;
		for( int i = 0; i < ClientData.m_PlayerUnits.Count; ++i ) {
			unitData = ClientData.m_PlayerUnits[ i ];

			// Sets the bit for each owned unit's own flag_no, so the unit library shows every
			// owned unit as unlocked.
			if( false == m_UnitUnlockFlag.GetBit( unitData.master.flag_no ) ) {
				// まだ未解禁だが持ってると修正
				m_UnitUnlockFlag.SetBit( unitData.master.flag_no, true );
			}

			// 属性違いも同様に修正する
			if( 3 == unitData.master.flag_no ) {		// 通常_火
				// flag_no values come in groups of three per attribute: 1–3, 4–6, 7–9 and 10–12.
				// Owning the highest number of a group also sets the other two, owning the middle
				// one also sets the lowest, and owning the lowest sets only itself. For example,
				// owning 9 sets 9, 7 and 8, and owning 8 sets 8 and 7. The branches exclude each
				// other, so each unit matches at most one.
				m_UnitUnlockFlag.SetBit( 1, true );		// 特殊_火
				m_UnitUnlockFlag.SetBit( 2, true );		// 超レア_火
			} else if( 6 == unitData.master.flag_no ) {	// 通常_水
				m_UnitUnlockFlag.SetBit( 4, true );		// 特殊_水
				m_UnitUnlockFlag.SetBit( 5, true );		// 超レア_水
			} else if( 9 == unitData.master.flag_no ) {	// 通常_空
				m_UnitUnlockFlag.SetBit( 7, true );		// 特殊_空
				m_UnitUnlockFlag.SetBit( 8, true );		// 超レア_空
			} else if( 12 == unitData.master.flag_no ) {// 通常_闇
				m_UnitUnlockFlag.SetBit( 10, true );	// 特殊_闇
				m_UnitUnlockFlag.SetBit( 11, true );	// 超レア_闇
			} else if( 2 == unitData.master.flag_no ) {	// 特殊_火
				m_UnitUnlockFlag.SetBit( 1, true );		// 通常_火 を持っていたら
			} else if( 5 == unitData.master.flag_no ) {	// 特殊_水
				m_UnitUnlockFlag.SetBit( 4, true );		// 通常_水 を持っていたら
			} else if( 8 == unitData.master.flag_no ) {	// 特殊_空
				m_UnitUnlockFlag.SetBit( 7, true );		// 通常_空 を持っていたら
			} else if( 11 == unitData.master.flag_no ) {// 特殊_闇
				m_UnitUnlockFlag.SetBit( 10, true );	// 通常_闇 を持っていたら
			}
			
		}

		// Saves and commits once after the loop, even if no bit changed.
		SaveUnitUnlockFlag();
	}

	//================================================================

	/// <summary>
	/// データ保存
	/// </summary>
	public static void Save() {
		// Selects the default set first so that every plain key below lands in it. The MDB hash
		// block and SaveLevelDataMasterHash switch sets and return to the default set before the
		// final commit. Several helpers called here commit on their own as well.
		SetDefaultPreferences();

		// This literal must parse to the same three numbers that SaveDateInitialize assigns to
		// RESTOREDATA_VERSION_0 to _2. CheckLocalData_AppVer compares exactly these.
		SaveString( "VER", "6.0.2" );

		SaveString( "UUID", m_UUID );

		// サウンド関係
		SaveBool( "BGM", m_BGM );
		SaveBool( "SE", m_SE );

		// フラグ系
		SaveInt( "TUTO", m_Tutorial );

		// Persisting the counter lets CreateDummyInstance continue after a restart instead of
		// reusing values from 1.
		SaveInt( "INSTANCE", m_DummyInstance );

		// ユーザーID
		SaveString( "USERID", m_UserID );

		// These helpers write without selecting a set, so they rely on the default set selected
		// above.
		SaveUnitNewFlag();
		SaveYorishiroNewFlag();
		SaveUnitUnlockFlag();

		SaveBitFlag( "QUEST_NEW_FLAG", m_QuestNewFlag );
		SaveBitFlag( "QUEST_FIRST_SELECT_FLAG", m_QuestFirstSelectFlag );

		SaveBool( "GUIDE", m_GUIDE );
		SaveBool( "PUSH", m_PUSH );
		SaveBool( "TALK_DIALOG", m_TALKDIALOG );

		SaveInt("TIPS", TipsNum);

		SaveInt ( "UNION",Tutorial_Union);
		SaveInt ("SPCOMP", Tutorial_SpComp);
		SaveBool( "EX_DRAGON_TIPS", msb_ShowExDragon_Tips );
		SaveBool( "EX_DRAGON_CONFIRM", msb_ShowExDragon_Tips_Confirm );

		// MasterData
		if( null != m_MasterHash ) {
			// Keys are "MDB" plus the int code; a code of 5 is stored under "MDB5" in the MDB set.
			// Only kinds present in m_MasterHash are written.
			SetOtherPreferences( PrefsName.MDB );
			foreach( KeyValuePair<int, string> keyVal in m_MasterHash ) {
				SaveString_OtherPrefs( PREFS_NAME[(int)PrefsName.MDB] + keyVal.Key.ToString(), keyVal.Value );
			}
			SetDefaultPreferences();
		}

		// LevelDataMaster 
		SaveLevelDataMasterHash();

		// SavePlayerUnitNewFlag writes PU_<id> for every entry. SavePlayerUnitFavoriteFlag writes
		// only entries whose flag is true. Both commit.
		SavePlayerUnitNewFlag();
		SavePlayerUnitFavoriteFlag();


		// 最後のクエストが終わっていればTrue
		SaveBool( "LAST_QUEST_CLEAR", mb_LastQuestClear );

		// ユニットの成長データを保存する
		if( null == m_YTData ) {
			// Creating an empty instance here means YT_DATA always holds JSON after a Save.
			m_YTData = new SaveYorishiroTree();
		}

		string	strYTData = JsonMapper.ToJson( m_YTData );
		SaveString( "YT_DATA", strYTData );

		// 利用規約のバージョン
		SaveInt ("TermsOfUseVersion", m_TermsOfUseVersion);

		// セレクトワールドマップ
		SaveInt( "SELECTED_WORLDMAP", (int)ClientData.m_QuestWorldID );

		// 保存
		MySharedPrefsCalls_iOS.Commit();
	}



	/// <summary>
	///UnionTutorial,合成Tutorial 保存処理
	/// </summary>
	public static void SaveUnionTutorial() {
		// Writes only the two tutorial keys and commits. It selects no set first, so it relies on
		// the default set being active.
		SaveInt ( "UNION",Tutorial_Union);
		SaveInt ("SPCOMP", Tutorial_SpComp);
		MySharedPrefsCalls_iOS.Commit ();
	}

	/// <summary>
	/// Same single-key pattern as SaveUnionTutorial, for TIPS.
	/// </summary>
	public static void SaveTipsNumber() {
		SaveInt("TIPS" , TipsNum);
		MySharedPrefsCalls_iOS.Commit();
	}

	public static void CompleteExtraDragonTips()
	{
		// Sets the flag and writes it without committing. It becomes permanent at the next commit
		// of the default set.
		msb_ShowExDragon_Tips = true;
		SaveBool( "EX_DRAGON_TIPS", msb_ShowExDragon_Tips );
	}

	public static bool GetExDragonTipsFlag()
	{
		return msb_ShowExDragon_Tips;
	}

	public static void CompleteExDragonTips_Confirm()
	{
		// Same as CompleteExtraDragonTips, for the confirm flag under EX_DRAGON_CONFIRM, also
		// without a commit.
		msb_ShowExDragon_Tips_Confirm = true;
		SaveBool( "EX_DRAGON_CONFIRM", msb_ShowExDragon_Tips_Confirm );
	}

	public static bool GetExDragonTipsFlag_Confirm()
	{
		return msb_ShowExDragon_Tips_Confirm;
	}

	/// <summary>
	/// Linear search over the loaded entries. An id with no entry counts as false.
	/// </summary>
	public static bool GetPlayerUnitNewFlag( ulong instance_id ) {
		for( int i = 0; i < m_PlayerUnitNewFlag.Count; ++i ) {
			if( instance_id == m_PlayerUnitNewFlag[i].instance_id ) {
				return m_PlayerUnitNewFlag[i].flag;
			}
		}

		return false;
	}

	/// <summary>
	/// Returns early and keeps the current list when the player units are missing. Otherwise it
	/// clears the old list, which also empties it for any other holder of that reference, and
	/// builds a new one. Only units whose PU_&lt;instance_id&gt; key reads true get an entry, so
	/// the list never holds false entries after loading.
	/// </summary>
	public static void LoadPlayerUnitNewFlag() {
		if( null == ClientData.m_PlayerUnits ) {
			return;
		}

		if( null != m_PlayerUnitNewFlag ) {
			m_PlayerUnitNewFlag.Clear();
		}
		
		m_PlayerUnitNewFlag = new List<MasterDataRTD.UnitFlag>( 1400 );

		bool	newF = false;
		ulong id = 0;
		for( int i = 0; i < ClientData.m_PlayerUnits.Count; ++i ) {
			if (ClientData.m_PlayerUnits [i] != null) {
				id = ClientData.m_PlayerUnits [i].instance_id;
				newF = GetBool ("PU_" + id, false);
				if (newF) {
					MasterDataRTD.UnitFlag PlayerUnitNewFlag = new MasterDataRTD.UnitFlag (id, newF);
					m_PlayerUnitNewFlag.Add (PlayerUnitNewFlag);
				}
			}
		}
	}

	/// <summary>
	/// Writes every entry's flag to PU_&lt;instance_id&gt; in the active set and then commits.
	/// </summary>
	public static void SavePlayerUnitNewFlag() {
		for( int i = 0; i < m_PlayerUnitNewFlag.Count; ++i ) {
			SaveBool( "PU_" + m_PlayerUnitNewFlag[i].instance_id, m_PlayerUnitNewFlag[i].flag );
		}

		MySharedPrefsCalls_iOS.Commit();
	}

	
	/// <summary>
	/// Removes only the first entry matching instance_id, together with its stored key, and
	/// commits. When nothing matches, nothing is written or committed.
	/// </summary>
	public static void DeletePlayerUnitNewFlag( ulong instance_id ) {
		for( int i = 0; i < m_PlayerUnitNewFlag.Count; ++i ) {
			if( instance_id == m_PlayerUnitNewFlag[ i ].instance_id ) {
				DeleteBool ("PU_" + instance_id);
				m_PlayerUnitNewFlag.Remove( m_PlayerUnitNewFlag[ i ] );

				MySharedPrefsCalls_iOS.Commit();

				break;
			}
		}
	}

	/// <summary>
	/// Walks backwards so that RemoveAt does not shift entries not yet visited. It does not commit;
	/// ClearLocalSaveData commits after calling it.
	/// </summary>
	public static void DeletePlayerUnitNewFlagAll() {
		for( int i = m_PlayerUnitNewFlag.Count - 1; i >= 0; --i ) {
			DeleteBool ("PU_" + m_PlayerUnitNewFlag[i].instance_id);
			m_PlayerUnitNewFlag.RemoveAt( i );
		}
	}


	//----------------
	// お気に入りフラグ
	//----------------
	public static bool InitPlayerUnitFavoriteFlag() {
		// Builds one entry per unit from the unit's favorite field, with a nonzero value giving
		// true, so false entries are included. It returns false and leaves the list untouched when
		// the player units are missing.
		if( null == ClientData.m_PlayerUnits ) {
			return false;
		}

		m_PlayerUnitFavoriteFlag.Clear();
		for( int i = 0; i < ClientData.m_PlayerUnits.Count; ++i ) {
			m_PlayerUnitFavoriteFlag.Add( new MasterDataRTD.UnitFlag( ClientData.m_PlayerUnits[ i ].instance_id, ClientData.m_PlayerUnits[ i ].favorite == 0 ? false : true ) );
		}

		return true;
	}

	/// <summary>
	/// The list is replaced before the null check, so it ends up empty when the player units are
	/// missing.
	/// </summary>
	public static void LoadPlayerUnitFavoriteFlag() {
		m_PlayerUnitFavoriteFlag = new List<MasterDataRTD.UnitFlag>( 1400 );
		if( null == ClientData.m_PlayerUnits ) {
			return;
		}

		bool	newF = false;

		// 全ての要素にfalseをSaveした上で、trueのみフラグを下す(エラー時でもfalseになる様に)
		for( int i = 0; i < ClientData.m_PlayerUnits.Count; ++i ) {
			// Reads PU_FAVORITE_<instance_id> with a default of false. The result is also written
			// back into the unit below.
			newF = GetBool( "PU_FAVORITE_" + ClientData.m_PlayerUnits[ i ].instance_id, false );

			if (newF) {
				MasterDataRTD.UnitFlag	PlayerUnitNewFlag	= new MasterDataRTD.UnitFlag( ClientData.m_PlayerUnits[ i ].instance_id, newF );
				m_PlayerUnitFavoriteFlag.Add( PlayerUnitNewFlag );
			}
			// Overwrites the unit's favorite field from the local key, so a unit with no stored
			// key ends up with 0.
			ClientData.m_PlayerUnits[ i ].favorite = !newF ? 0 : 1;
		}
	}

	/// <summary>
	/// Only true flags are written, so clearing a favorite depends on RemovePlayerUnitFavoriteFlag
	/// deleting the key.
	/// </summary>
	public static void SavePlayerUnitFavoriteFlag() {
		for( int i = 0; i < m_PlayerUnitFavoriteFlag.Count; ++i ) {
			if (m_PlayerUnitFavoriteFlag[i].flag) {
				SaveBool ("PU_FAVORITE_" + m_PlayerUnitFavoriteFlag [i].instance_id, m_PlayerUnitFavoriteFlag [i].flag);
			}
		}

		MySharedPrefsCalls_iOS.Commit();
	}

	/// <summary>
	/// Deletes the stored key and the first matching entry, without committing.
	/// </summary>
	public static void RemovePlayerUnitFavoriteFlag( ulong instance_id ) {
		for( int i = 0; i < m_PlayerUnitFavoriteFlag.Count; ++i ) {
			if( instance_id == m_PlayerUnitFavoriteFlag[ i ].instance_id ) {
				MySharedPrefsCalls_iOS.Remove( "PU_FAVORITE_" + instance_id );//今後のパフォーマンスを考慮し、キーを消す
				m_PlayerUnitFavoriteFlag.Remove( m_PlayerUnitFavoriteFlag[ i ] );
				break;
			}
		}
	}

	/// <summary>
	/// Removes only the stored keys; the list entries stay in memory.
	/// </summary>
	public static void RemovePlayerUnitFavoriteFlagAll() {
		for( int i = 0; i < m_PlayerUnitFavoriteFlag.Count; ++i ) {
			MySharedPrefsCalls_iOS.Remove( "PU_FAVORITE_" + m_PlayerUnitFavoriteFlag[i].instance_id );
		}
		//ユーザーユニット削除の時呼び出されるため、Commitしません
	}

	/// <summary>
	/// 暗号形式の修正
	/// 
	/// 新しく追加される暗号の変更を実施する
	/// </summary>
	public static void ConvertUUID() {
		// Reads UUID and USERID from the default set. Only when both are present and not the
		// sentinel does it write back the UUID encrypted with Rijndael, keyed by the user id. It
		// does not commit. Each call encrypts whatever UUID string is stored at that moment.
		SetDefaultPreferences();
		string saveUuid = GetString( "UUID", UUID_NA );

		if (saveUuid != null && saveUuid != UUID_NA) {
			string saveUserId = GetString ("USERID", USERID_NA);

			if (saveUserId != null && saveUserId != USERID_NA) {

				// 下記にてそれぞれ暗号化する
				saveUuid = Util.EncryptString_Rijndael (saveUuid, saveUserId);	// 追加して更新処理

				// データを戻す
				SaveString ("UUID", saveUuid);			// ローカルに保存

			}
		}

	}


	/// <summary>
	/// データ読込
	/// </summary>
	public static void Load() {
		// Reads the default-set values first. Then, in order, it reads unit flags, master hashes
		// and binaries from the MDB set, the level data hashes from the LDB set, and the remaining
		// default-set keys. ClientData.m_PlayerUnits and m_ComPlayerData must be ready before this
		// runs, because the unit flag loaders and the tutorial bit check read them.
		SetDefaultPreferences();

		m_BGM = GetBool( "BGM", true );

		m_SE = GetBool( "SE", true );

		m_Tutorial = GetInt( "TUTO", 0 );

		m_DummyInstance = GetInt( "INSTANCE", 0 );


		m_UserID		= GetString( "USERID", USERID_NA );

		m_UUID			= GetString( "UUID", UUID_NA );

		
		// セーブデータ追加部分
		GetBitFlag( "UNIT_NEW_FLAG", ref m_UnitNewFlag, true );
		GetBitFlag( "YORISHIRO_NEW_FLAG", ref m_YorishiroNewFlag, true ); // 依代図鑑新規フラグ取得
		GetBitFlag( "UNIT_UNLOCK_FLAG", ref m_UnitUnlockFlag, false );
		GetBitFlag( "QUEST_NEW_FLAG", ref m_QuestNewFlag, true );
		GetBitFlag( "QUEST_FIRST_SELECT_FLAG", ref m_QuestFirstSelectFlag, true );

		TipsNum = GetInt("TIPS", 0);

		m_GUIDE = GetBool( "GUIDE", true );

		m_PUSH = GetBool( "PUSH", true );

		m_TALKDIALOG = GetBool("TALK_DIALOG" , true);

		//UnionTutorial,合成Tutorial
		Tutorial_Union = GetInt("UNION", 0);
		Tutorial_SpComp = GetInt ("SPCOMP", 0);

		msb_ShowExDragon_Tips = GetBool( "EX_DRAGON_TIPS", false );

		msb_ShowExDragon_Tips_Confirm = GetBool( "EX_DRAGON_CONFIRM", false );
		LoadPlayerUnitNewFlag();
		// When the bit masked by Util.GET_BIT(5) is clear in the first tutorial_flags word,
		// favorites come from the local PU_FAVORITE_ keys. When it is set, they come from each
		// unit's favorite field.
		if (0 == (Util.GET_BIT (5) & ClientData.m_ComPlayerData.tutorial_flags [0])) {
			LoadPlayerUnitFavoriteFlag ();
		} else {
			InitPlayerUnitFavoriteFlag ();
		}

		// MasterData
		SetOtherPreferences(PrefsName.MDB);
		// Rebuilt on every Load from an explicit list of kinds, with "0" for a missing key. Add
		// throws on a duplicate kind. Kinds not listed here have no entry, so GetMasterHash gives
		// "0" for them until SaveMasterDB_Binary records one.
		m_MasterHash = new Dictionary<int, string>();
		m_MasterHash.Add((int)MasterDataRTD.MASTERDB.USER_RANK_MASTER			,GetString_OtherPrefs(PREFS_NAME[(int)PrefsName.MDB] + (int)MasterDataRTD.MASTERDB.USER_RANK_MASTER			, "0"));
		m_MasterHash.Add((int)MasterDataRTD.MASTERDB.LOGIN_BONUS_MASTER			,GetString_OtherPrefs(PREFS_NAME[(int)PrefsName.MDB] + (int)MasterDataRTD.MASTERDB.LOGIN_BONUS_MASTER		, "0"));
		m_MasterHash.Add((int)MasterDataRTD.MASTERDB.SEQUENCE_LOGIN_BONUS_MASTER,GetString_OtherPrefs(PREFS_NAME[(int)PrefsName.MDB] + (int)MasterDataRTD.MASTERDB.SEQUENCE_LOGIN_BONUS_MASTER	, "0"));
		m_MasterHash.Add((int)MasterDataRTD.MASTERDB.UNIT_MASTER				,GetString_OtherPrefs(PREFS_NAME[(int)PrefsName.MDB] + (int)MasterDataRTD.MASTERDB.UNIT_MASTER				, "0"));
		m_MasterHash.Add((int)MasterDataRTD.MASTERDB.PARTY_SKILL_MASTER			,GetString_OtherPrefs(PREFS_NAME[(int)PrefsName.MDB] + (int)MasterDataRTD.MASTERDB.PARTY_SKILL_MASTER		, "0"));
		m_MasterHash.Add((int)MasterDataRTD.MASTERDB.PARTY_SKILL_RANK_MASTER	,GetString_OtherPrefs(PREFS_NAME[(int)PrefsName.MDB] + (int)MasterDataRTD.MASTERDB.PARTY_SKILL_RANK_MASTER, "0"));
		m_MasterHash.Add((int)MasterDataRTD.MASTERDB.ACTIVE_SKILL_MASTER		,GetString_OtherPrefs(PREFS_NAME[(int)PrefsName.MDB] + (int)MasterDataRTD.MASTERDB.ACTIVE_SKILL_MASTER		, "0"));
		m_MasterHash.Add((int)MasterDataRTD.MASTERDB.ACTIVE_SKILL_RANK_MASTER	,GetString_OtherPrefs(PREFS_NAME[(int)PrefsName.MDB] + (int)MasterDataRTD.MASTERDB.ACTIVE_SKILL_RANK_MASTER, "0"));
		m_MasterHash.Add((int)MasterDataRTD.MASTERDB.QUEST_MASTER				,GetString_OtherPrefs(PREFS_NAME[(int)PrefsName.MDB] + (int)MasterDataRTD.MASTERDB.QUEST_MASTER				, "0"));
		m_MasterHash.Add((int)MasterDataRTD.MASTERDB.ENEMY_UNIT_MASTER			,GetString_OtherPrefs(PREFS_NAME[(int)PrefsName.MDB] + (int)MasterDataRTD.MASTERDB.ENEMY_UNIT_MASTER		, "0"));
		m_MasterHash.Add((int)MasterDataRTD.MASTERDB.SHOP_PRODUCT_MASTER_ANDROID,GetString_OtherPrefs(PREFS_NAME[(int)PrefsName.MDB] + (int)MasterDataRTD.MASTERDB.SHOP_PRODUCT_MASTER_ANDROID, "0"));
		m_MasterHash.Add((int)MasterDataRTD.MASTERDB.GLOBAL_PARAM_MASTER		,GetString_OtherPrefs(PREFS_NAME[(int)PrefsName.MDB] + (int)MasterDataRTD.MASTERDB.GLOBAL_PARAM_MASTER	, "0"));
		m_MasterHash.Add((int)MasterDataRTD.MASTERDB.QUEST_CHALLENGE_MASTER		 ,GetString_OtherPrefs(PREFS_NAME[(int)PrefsName.MDB] + (int)MasterDataRTD.MASTERDB.QUEST_CHALLENGE_MASTER		, "0"));
		m_MasterHash.Add((int)MasterDataRTD.MASTERDB.QUEST_CHALLENGE_REWARD_MASTER	,GetString_OtherPrefs(PREFS_NAME[(int)PrefsName.MDB] + (int)MasterDataRTD.MASTERDB.QUEST_CHALLENGE_REWARD_MASTER, "0"));	// クエストチャレンジ報酬マスタ
		m_MasterHash.Add((int)MasterDataRTD.MASTERDB.SP_EVENT_MASTER		,		GetString_OtherPrefs(PREFS_NAME[(int)PrefsName.MDB] + (int)MasterDataRTD.MASTERDB.SP_EVENT_MASTER, "0"));
		m_MasterHash.Add((int)MasterDataRTD.MASTERDB.PANEL_SKILL_MASTER		,		GetString_OtherPrefs(PREFS_NAME[(int)PrefsName.MDB] + (int)MasterDataRTD.MASTERDB.PANEL_SKILL_MASTER, "0"));
		m_MasterHash.Add((int)MasterDataRTD.MASTERDB.PANEL_SKILL_RANK_MASTER		,	GetString_OtherPrefs(PREFS_NAME[(int)PrefsName.MDB] + (int)MasterDataRTD.MASTERDB.PANEL_SKILL_RANK_MASTER, "0"));
		m_MasterHash.Add((int)MasterDataRTD.MASTERDB.ACCESSORY_MASTER	,GetString_OtherPrefs(PREFS_NAME[(int)PrefsName.MDB] + (int)MasterDataRTD.MASTERDB.ACCESSORY_MASTER	, "0"));
		m_MasterHash.Add((int)MasterDataRTD.MASTERDB.LIMIT_SKILL_MASTER	,GetString_OtherPrefs(PREFS_NAME[(int)PrefsName.MDB] + (int)MasterDataRTD.MASTERDB.LIMIT_SKILL_MASTER	, "0"));
		m_MasterHash.Add((int)MasterDataRTD.MASTERDB.LIMIT_SKILL_RANK_MASTER	,GetString_OtherPrefs(PREFS_NAME[(int)PrefsName.MDB] + (int)MasterDataRTD.MASTERDB.LIMIT_SKILL_RANK_MASTER	, "0"));
		m_MasterHash.Add((int)MasterDataRTD.MASTERDB.TALK_DIALOG_MASTER	,GetString_OtherPrefs(PREFS_NAME[(int)PrefsName.MDB] + (int)MasterDataRTD.MASTERDB.TALK_DIALOG_MASTER	, "0"));
		m_MasterHash.Add((int)MasterDataRTD.MASTERDB.QUEST_AREA_MASTER	,	GetString_OtherPrefs(PREFS_NAME[(int)PrefsName.MDB] + (int)MasterDataRTD.MASTERDB.QUEST_AREA_MASTER, "0"));
		m_MasterHash.Add((int)MasterDataRTD.MASTERDB.QUEST_FIELD_MASTER	,GetString_OtherPrefs(PREFS_NAME[(int)PrefsName.MDB] + (int)MasterDataRTD.MASTERDB.QUEST_FIELD_MASTER, "0"));
		m_MasterHash.Add((int)MasterDataRTD.MASTERDB.QUEST_WORLD_MASTER	,GetString_OtherPrefs(PREFS_NAME[(int)PrefsName.MDB] + (int)MasterDataRTD.MASTERDB.QUEST_WORLD_MASTER, "0"));
		m_MasterHash.Add((int)MasterDataRTD.MASTERDB.MAP_EVENT_MASTER	,GetString_OtherPrefs(PREFS_NAME[(int)PrefsName.MDB] + (int)MasterDataRTD.MASTERDB.MAP_EVENT_MASTER, "0"));
		m_MasterHash.Add((int)MasterDataRTD.MASTERDB.MAIN_ASSET_BUNDLE_MASTER ,GetString_OtherPrefs(PREFS_NAME[(int)PrefsName.MDB] + (int)MasterDataRTD.MASTERDB.MAIN_ASSET_BUNDLE_MASTER, "0"));
		m_MasterHash.Add((int)MasterDataRTD.MASTERDB.QUEST_ASSET_BUNDLE_MASTER ,GetString_OtherPrefs(PREFS_NAME[(int)PrefsName.MDB] + (int)MasterDataRTD.MASTERDB.QUEST_ASSET_BUNDLE_MASTER, "0"));


		// The spirits-tree kinds use the same "MDB"+code key scheme. This list must match sArray
		// below, which loads their binaries.
		MasterDataRTD.MASTERDB[] array = {
			MasterDataRTD.MASTERDB.SPIRITS_TREE,
			MasterDataRTD.MASTERDB.SPIRITS_TREE_NUTS,
			MasterDataRTD.MASTERDB.SPIRITS_TREE_NUTS_POS,
			MasterDataRTD.MASTERDB.SPIRITS_TREE_ADD,
			MasterDataRTD.MASTERDB.SPIRITS_TREE_COLLECTION,
			MasterDataRTD.MASTERDB.SPIRITS_TREE_ACTION,
			MasterDataRTD.MASTERDB.SPIRITS_TREE_CHIBI_POS,
			MasterDataRTD.MASTERDB.SPIRITS_TREE_PARAM,
			MasterDataRTD.MASTERDB.SPIRITS_TREE_NUTS_QUEUE
		};
		int i;
		for(i = 0; i < array.Length; ++i){
			string name = PREFS_NAME[(int)PrefsName.MDB]+((int)array[i]).ToString();
			m_MasterHash.Add ((int)array[i], GetString_OtherPrefs (name, "0"));
		}



		// Each call reads <cache><KIND>_Msg.bytes when the file exists. A missing file makes the
		// call return false, which is ignored here, and nothing is loaded for that kind.
		LoadMasterDB_Binary (MasterDataRTD.MASTERDB.USER_RANK_MASTER);
		LoadMasterDB_Binary (MasterDataRTD.MASTERDB.LOGIN_BONUS_MASTER);
		LoadMasterDB_Binary (MasterDataRTD.MASTERDB.SEQUENCE_LOGIN_BONUS_MASTER);
		LoadMasterDB_Binary (MasterDataRTD.MASTERDB.UNIT_MASTER);
		LoadMasterDB_Binary (MasterDataRTD.MASTERDB.PARTY_SKILL_MASTER);
		LoadMasterDB_Binary (MasterDataRTD.MASTERDB.PARTY_SKILL_RANK_MASTER);
		LoadMasterDB_Binary (MasterDataRTD.MASTERDB.ACTIVE_SKILL_MASTER);
		LoadMasterDB_Binary (MasterDataRTD.MASTERDB.ACTIVE_SKILL_RANK_MASTER);
		LoadMasterDB_Binary (MasterDataRTD.MASTERDB.QUEST_MASTER);

		LoadMasterDB_Binary (MasterDataRTD.MASTERDB.ENEMY_UNIT_MASTER);
		LoadMasterDB_Binary (MasterDataRTD.MASTERDB.SHOP_PRODUCT_MASTER_ANDROID);
		LoadMasterDB_Binary (MasterDataRTD.MASTERDB.GLOBAL_PARAM_MASTER);
		LoadMasterDB_Binary (MasterDataRTD.MASTERDB.QUEST_CHALLENGE_MASTER);
		LoadMasterDB_Binary (MasterDataRTD.MASTERDB.QUEST_CHALLENGE_REWARD_MASTER);
		LoadMasterDB_Binary (MasterDataRTD.MASTERDB.SP_EVENT_MASTER);
		LoadMasterDB_Binary (MasterDataRTD.MASTERDB.PANEL_SKILL_MASTER);
		LoadMasterDB_Binary (MasterDataRTD.MASTERDB.PANEL_SKILL_RANK_MASTER);
		LoadMasterDB_Binary (MasterDataRTD.MASTERDB.ACCESSORY_MASTER);
		LoadMasterDB_Binary (MasterDataRTD.MASTERDB.LIMIT_SKILL_MASTER);
		LoadMasterDB_Binary (MasterDataRTD.MASTERDB.LIMIT_SKILL_RANK_MASTER);

		LoadMasterDB_Binary (MasterDataRTD.MASTERDB.TALK_DIALOG_MASTER);

		LoadMasterDB_Binary (MasterDataRTD.MASTERDB.QUEST_AREA_MASTER);
		LoadMasterDB_Binary (MasterDataRTD.MASTERDB.QUEST_FIELD_MASTER);
		LoadMasterDB_Binary (MasterDataRTD.MASTERDB.QUEST_WORLD_MASTER);
		LoadMasterDB_Binary (MasterDataRTD.MASTERDB.MAP_EVENT_MASTER);

		LoadMasterDB_Binary (MasterDataRTD.MASTERDB.MAIN_ASSET_BUNDLE_MASTER);
		LoadMasterDB_Binary (MasterDataRTD.MASTERDB.QUEST_ASSET_BUNDLE_MASTER);

		{
			// Same kinds as the array above. Keep both lists equal so that every hash read here
			// has its binary loaded.
			MasterDataRTD.MASTERDB[] sArray = {
				MasterDataRTD.MASTERDB.SPIRITS_TREE,
				MasterDataRTD.MASTERDB.SPIRITS_TREE_NUTS,
				MasterDataRTD.MASTERDB.SPIRITS_TREE_NUTS_POS,
				MasterDataRTD.MASTERDB.SPIRITS_TREE_ADD,
				MasterDataRTD.MASTERDB.SPIRITS_TREE_COLLECTION,
				MasterDataRTD.MASTERDB.SPIRITS_TREE_ACTION,
				MasterDataRTD.MASTERDB.SPIRITS_TREE_CHIBI_POS,
				MasterDataRTD.MASTERDB.SPIRITS_TREE_PARAM,
				MasterDataRTD.MASTERDB.SPIRITS_TREE_NUTS_QUEUE
			};
			int k;
			for(k = 0; k < sArray.Length; k++){
				LoadMasterDB_Binary (sArray[k]);
			}
		}


		// Switching back here is required because the reads that follow (LAST_QUEST_CLEAR,
		// YT_DATA, TermsOfUseVersion and SELECTED_WORLDMAP) live in the default set.
		SetDefaultPreferences();

		// Runs only after every master binary above has been loaded. LoadLevelDataMasterHash then
		// selects the LDB set and switches back to the default set by itself.
		AssetBundleDefine.SetupAssetBundleInfoByMDB();
		LoadLevelDataMasterHash();


		mb_LastQuestClear = GetBool( "LAST_QUEST_CLEAR", false );

		// An empty or missing value keeps any existing object or creates an empty one. Any other
		// value replaces the object with the parsed JSON, and a parse failure from LitJson is not
		// caught here.
		string ytData = GetString( "YT_DATA", string.Empty );
		if( null == ytData || 0 == ytData.Length ) {
			if( null == m_YTData ) {
				m_YTData = new SaveYorishiroTree();
			}
		} else {
			m_YTData = JsonMapper.ToObject<SaveYorishiroTree>( ytData );
		}

		// 利用規約の状態

		m_TermsOfUseVersion = GetInt ("TermsOfUseVersion", 0);

		// セレクトワールドマップ
		ClientData.m_QuestWorldID = (uint)GetInt ("SELECTED_WORLDMAP", 0);		// 0指定：ワールド00(旧01)
	}

	public static bool CheckLocalData_AppVer()
	{
		// Returns false when VER was never stored. Otherwise it splits VER at its first two dots,
		// as SaveDateInitialize does. "6.0.2" matches when the build versions are 6, 0 and 2. A
		// value with fewer than two dots makes Substring throw, and a non-numeric part such as
		// "2.1" in the third place fails TryParse and gives false.
		SetDefaultPreferences();
		string saveVerStr = GetString("VER", null);

		if (saveVerStr != null) {
			int i = saveVerStr.IndexOf ('.');
			int j = saveVerStr.IndexOf ('.', i + 1);
			string appVer0 = saveVerStr.Substring (0, i);
			string appVer1 = saveVerStr.Substring (i + 1, j - i - 1);
			string appVer2 = saveVerStr.Substring (j + 1);
			int saveVer0 = 0;
			int saveVer1 = 0;
			int saveVer2 = 0;
			bool check = true;
			check &= int.TryParse (appVer0, out saveVer0);
			check &= int.TryParse (appVer1, out saveVer1);
			check &= int.TryParse (appVer2, out saveVer2);

			if (check == true && saveVer0 == RESTOREDATA_VERSION_0 && saveVer1 == RESTOREDATA_VERSION_1 && saveVer2 == RESTOREDATA_VERSION_2) {
				return true;
			}
		
		}

		return false;
	}

	/// <summary>
	/// Builds the same &lt;cache&gt;&lt;KIND&gt;_Msg.bytes path as SaveMasterDB_Binary. It returns
	/// true only when the file was read and handed to ClientData.LoadMasterDB_fromMsgPack.
	/// </summary>
	private static bool LoadMasterDB_Binary(MasterDataRTD.MASTERDB kind)
	{
		const string	FILE_NAME	= "_Msg.bytes";

		string path = Util.GetCachePath () + kind.ToString() + FILE_NAME;
		byte[] masterbin = Util.LoadBinaryFile(path);
		if (null != masterbin) {
			ClientData.LoadMasterDB_fromMsgPack(kind, masterbin);
			return true;
		}
		return false;
	}


	//================================================================
	// ログインボーナス用の増加率一覧を保存
	//================================================================
	public static void SaveLoginBonusParam() {
		// Copies only the four Ext values from ClientData; the other parameters keep what the
		// object already held. It writes into the active set without selecting one and then
		// commits.
		if( null == m_LoginBonusParam ) {
			m_LoginBonusParam = new SaveBonusParam();
		}

		m_LoginBonusParam.m_ExtLife = ClientData.m_ExtLife;
		m_LoginBonusParam.m_ExtAttack = ClientData.m_ExtAttack;
		m_LoginBonusParam.m_ExtHeal = ClientData.m_ExtHeal;
		m_LoginBonusParam.m_ExtFriend_Pt = ClientData.m_ExtFriendPt;

		string	json = JsonMapper.ToJson( m_LoginBonusParam );

		SaveString( "LOGINBONUS_PARAM_2", json );

		// 保存
		MySharedPrefsCalls_iOS.Commit();
	}

	/// <summary>
	/// With nothing stored, it resets all twelve parameters of the existing or new object in place.
	/// With stored JSON, it replaces the whole object with the parsed one.
	/// </summary>
	public static void LoadLoginBonusParam() {
		string json = GetString( "LOGINBONUS_PARAM_2", string.Empty );

		if( null == json || 0 == json.Length ) {
			if( null == m_LoginBonusParam ) {
				m_LoginBonusParam = new SaveBonusParam();
			}

			m_LoginBonusParam.m_ExtLife.InitPram();
			m_LoginBonusParam.m_ExtAttack.InitPram();
			m_LoginBonusParam.m_ExtHeal.InitPram();
			m_LoginBonusParam.m_ExtEvo_Pt.InitPram();
			m_LoginBonusParam.m_ExtSoul.InitPram();
			m_LoginBonusParam.m_ExtCritical.InitPram();
			m_LoginBonusParam.m_ExtRareDrop.InitPram();
			m_LoginBonusParam.m_ExtMoney_Quest.InitPram();
			m_LoginBonusParam.m_ExtMoney_Enemy.InitPram();
			m_LoginBonusParam.m_ExtExp_Quest.InitPram();
			m_LoginBonusParam.m_ExtExp_Enemy.InitPram();
			m_LoginBonusParam.m_ExtFriend_Pt.InitPram();
		} else {
			m_LoginBonusParam = JsonMapper.ToObject<SaveBonusParam>( json );
		}
	}

	//================================================================
	// シーケンスボーナス・イベントボーナスのログイン時間を保存
	//================================================================
	public static void SaveLoginBonus() {
		// Only the date part is stored, so the check time comes back at midnight of the same day.
		SaveBonusTime	bonusTime = new SaveBonusTime();

		bonusTime.m_Year	= m_LoginBonusChkTime.Year; 
		bonusTime.m_Month	= m_LoginBonusChkTime.Month;
		bonusTime.m_Day		= m_LoginBonusChkTime.Day;

		string	json = JsonMapper.ToJson( bonusTime );

		SaveString( "LOGINBONUS", json );

		// 保存
		MySharedPrefsCalls_iOS.Commit();
	}

	public static void LoadLoginBonus() {
		string json = GetString( "LOGINBONUS", string.Empty );

		if( null == json || 0 == json.Length ) {
			// Nothing stored gives a fixed past day.
			m_LoginBonusChkTime = new DateTime( 2000, 1, 1 );
		} else {
			SaveBonusTime	bonusTime = JsonMapper.ToObject<SaveBonusTime>( json );

			// Stored values that do not form a valid date make the DateTime constructor throw
			// ArgumentOutOfRangeException.
			m_LoginBonusChkTime = new DateTime( bonusTime.m_Year, bonusTime.m_Month, bonusTime.m_Day );
		}
	}

	//--------------------------------------------------------------------

	private static void SaveBool( string key, bool value ) {
		// These Save wrappers and the Get wrappers below pass straight through to
		// MySharedPrefsCalls_iOS. They act on whichever preference set was selected last, which is
		// why callers select a set first.
		MySharedPrefsCalls_iOS.PutBoolean( key, value );
	}

	private static void SaveInt( string key, int value ) {
		MySharedPrefsCalls_iOS.PutInt( key, value );
	}

	private static void SaveFloat( string key, float value ) {
		MySharedPrefsCalls_iOS.PutFloat( key, value );
	}

	private static void SaveString( string key, string value ) {
		MySharedPrefsCalls_iOS.PutString( key, value );
	}

	/// <summary>
	/// Stores the BitFlag as the string from GetFlagString. GetBitFlag reads it back with
	/// LoadFromString.
	/// </summary>
	public static void SaveBitFlag( string key, BitFlag bf ) {
		string	strFlag = bf.GetFlagString();
		MySharedPrefsCalls_iOS.PutString( key, strFlag );
	}

	//--------------------------------------------------------------------

	private static void EncryptText( ref string text, string pw ) {
	}

	// 【内部処理】チュートリアル保存関数
	// チュートリアルフラグを保存します。
	public static void SaveTutoFlags() {
		// TUTOタグで保存
		SaveInt( "TUTO", m_Tutorial );
	}

	//--------------------------------------------------------------------

	private static bool GetBool( string key, bool value ) {
		// The second argument is the default passed to the store for a missing key.
		return MySharedPrefsCalls_iOS.GetBoolean( key, value );
	}


	/// <summary>
	/// Checks Contains first, so a missing key is skipped rather than removed.
	/// </summary>
	private static void DeleteBool( string key ) {
		if (MySharedPrefsCalls_iOS.Contains (key)) {
			MySharedPrefsCalls_iOS.Remove (key);
		}

	}
	private static int GetInt( string key, int value ) {
		return MySharedPrefsCalls_iOS.GetInt( key, value );
	}

	/// <summary>
	/// Loads into the existing BitFlag in place; despite the ref parameter, the object is never
	/// replaced. A missing key or an empty string leaves bf unchanged, and ini is passed on to
	/// LoadFromString.
	/// </summary>
	public static void GetBitFlag( string key, ref BitFlag bf, bool ini ) {
		if( MySharedPrefsCalls_iOS.Contains( key ) ) {
			string	strFlag = MySharedPrefsCalls_iOS.GetString( key, string.Empty );
			if( 0 < strFlag.Length ) {
				bf.LoadFromString( strFlag, ini );
			}
		}
	}

	private static float GetFloat( string key, float value ) {
		return MySharedPrefsCalls_iOS.GetFloat( key, value );
	}

	private static string GetString( string key, string value ) {
		return MySharedPrefsCalls_iOS.GetString( key, value );
	}

	private static void DecryptText( ref string text, string pw ) {
	}

	/// <summary>
	/// Selects a named set, so later Put and Get calls go to it until SetDefaultPreferences or
	/// another selection.
	/// </summary>
	private static void SetOtherPreferences( PrefsName prefsName ) {
		MySharedPrefsCalls_iOS.SetPreferences(GetPrefsName(prefsName));
	}

	/// <summary>
	/// Maps a master kind to its own MDBS_ set; for example, ENEMY_DROP_MASTER selects
	/// "MDBS_ENEMY_DROP". A kind missing from the switch, such as MAP_EVENT_MASTER, falls back to
	/// the shared "MDBS" set.
	/// </summary>
	private static void SetMDBSPreferences( MasterDataRTD.MASTERDB kind ) {
		PrefsName prefsName = PrefsName.MDBS;
		switch ((int)kind){
		case (int)MasterDataRTD.MASTERDB.USER_RANK_MASTER				: prefsName =	PrefsName.MDBS_USER_RANK				; break;
		case (int)MasterDataRTD.MASTERDB.UNIT_MASTER						: prefsName =	PrefsName.MDBS_UNIT						; break;
		case (int)MasterDataRTD.MASTERDB.PARTY_SKILL_MASTER				: prefsName =	PrefsName.MDBS_PARTY_SKILL				; break;
		case (int)MasterDataRTD.MASTERDB.PARTY_SKILL_RANK_MASTER			: prefsName =	PrefsName.MDBS_PARTY_SKILL_RANK			; break;
		case (int)MasterDataRTD.MASTERDB.ACTIVE_SKILL_MASTER				: prefsName =	PrefsName.MDBS_ACTIVE_SKILL				; break;
		case (int)MasterDataRTD.MASTERDB.ACTIVE_SKILL_RANK_MASTER			: prefsName =	PrefsName.MDBS_ACTIVE_SKILL_RANK		; break;
		case (int)MasterDataRTD.MASTERDB.ENEMY_UNIT_MASTER				: prefsName =	PrefsName.MDBS_ENEMY_UNIT				; break;
		case (int)MasterDataRTD.MASTERDB.ENEMY_DROP_MASTER				: prefsName =	PrefsName.MDBS_ENEMY_DROP				; break;
		case (int)MasterDataRTD.MASTERDB.QUEST_MASTER					: prefsName =	PrefsName.MDBS_QUEST					; break;
		case (int)MasterDataRTD.MASTERDB.GACHA_ITEM_MASTER				: prefsName =	PrefsName.MDBS_GACHA_ITEM				; break;
		case (int)MasterDataRTD.MASTERDB.GACHA_TABLE_MASTER				: prefsName =	PrefsName.MDBS_GACHA_TABLE				; break;
		case (int)MasterDataRTD.MASTERDB.SHOP_PRODUCT_MASTER			: prefsName =	PrefsName.MDBS_SHOP_PRODUCT				; break;
		case (int)MasterDataRTD.MASTERDB.SHOP_PRODUCT_MASTER_ANDROID	: prefsName =	PrefsName.MDBS_SHOP_PRODUCT_ANDROID		; break;
		case (int)MasterDataRTD.MASTERDB.LOGIN_BONUS_MASTER				: prefsName =	PrefsName.MDBS_LOGIN_BONUS				; break;
		case (int)MasterDataRTD.MASTERDB.SEQUENCE_LOGIN_BONUS_MASTER		: prefsName =	PrefsName.MDBS_SEQUENCE_LOGIN_BONUS		; break;
		case (int)MasterDataRTD.MASTERDB.LEVELDATA_LIST_MASTER			: prefsName =	PrefsName.MDBS_LEVELDATA_LIST			; break;
		case (int)MasterDataRTD.MASTERDB.GLOBAL_PARAM_MASTER				: prefsName =	PrefsName.MDBS_GLOBAL_PARAM				; break;
		case (int)MasterDataRTD.MASTERDB.QUEST_CHALLENGE_MASTER			: prefsName =	PrefsName.MDBS_QUEST_CHALLENGE			; break;
		case (int)MasterDataRTD.MASTERDB.QUEST_CHALLENGE_REWARD_MASTER	: prefsName =	PrefsName.MDBS_QUEST_CHALLENGE_REWARD	; break;
		case (int)MasterDataRTD.MASTERDB.SP_EVENT_MASTER				: prefsName =	PrefsName.MDBS_SP_EVENT					; break;
		case (int)MasterDataRTD.MASTERDB.PANEL_SKILL_MASTER			: prefsName =	PrefsName.MDBS_PANEL_SKILL				; break;
		case (int)MasterDataRTD.MASTERDB.PANEL_SKILL_RANK_MASTER	: prefsName =	PrefsName.MDBS_PANEL_SKILL_RANK			; break;
		case (int)MasterDataRTD.MASTERDB.ACCESSORY_MASTER			: prefsName =	PrefsName.MDBS_ACCESSORY_MASTER		; break;
		case (int)MasterDataRTD.MASTERDB.LIMIT_SKILL_MASTER			: prefsName =	PrefsName.MDBS_LIMIT_SKILL_MASTER		; break;
		case (int)MasterDataRTD.MASTERDB.LIMIT_SKILL_RANK_MASTER		: prefsName =	PrefsName.MDBS_LIMIT_SKILL_RANK_MASTER		; break;
		case (int)MasterDataRTD.MASTERDB.TALK_DIALOG_MASTER		: prefsName =	PrefsName.MDBS_TALK_DIALOG_MASTER		; break;
		case (int)MasterDataRTD.MASTERDB.QUEST_AREA_MASTER		: prefsName =	PrefsName.MDBS_QUEST_AREA		; break;
		case (int)MasterDataRTD.MASTERDB.QUEST_FIELD_MASTER		: prefsName =	PrefsName.MDBS_QUEST_FIELD		; break;
		case (int)MasterDataRTD.MASTERDB.QUEST_WORLD_MASTER		: prefsName =	PrefsName.MDBS_QUEST_WORLD		; break;

		case (int)MasterDataRTD.MASTERDB.MAIN_ASSET_BUNDLE_MASTER :prefsName = PrefsName.MDBS_MAIN_ASSET_BUNDLE_MASTER; break;
		case (int)MasterDataRTD.MASTERDB.QUEST_ASSET_BUNDLE_MASTER :prefsName = PrefsName.MDBS_QUEST_ASSET_BUNDLE_MASTER; break;

		case (int)MasterDataRTD.MASTERDB.SPIRITS_TREE :prefsName = PrefsName.MDBS_SPIRITS_TREE; break;
		case (int)MasterDataRTD.MASTERDB.SPIRITS_TREE_NUTS :prefsName = PrefsName.MDBS_SPIRITS_TREE_NUTS; break;
		case (int)MasterDataRTD.MASTERDB.SPIRITS_TREE_NUTS_POS :prefsName = PrefsName.MDBS_SPIRITS_TREE_NUTS_POS; break;
		case (int)MasterDataRTD.MASTERDB.SPIRITS_TREE_ADD :prefsName = PrefsName.MDBS_SPIRITS_TREE_ADD; break;
		case (int)MasterDataRTD.MASTERDB.SPIRITS_TREE_COLLECTION :prefsName = PrefsName.MDBS_SPIRITS_TREE_COLLECTION; break;
		case (int)MasterDataRTD.MASTERDB.SPIRITS_TREE_ACTION :prefsName = PrefsName.MDBS_SPIRITS_TREE_ACTION; break;
		case (int)MasterDataRTD.MASTERDB.SPIRITS_TREE_CHIBI_POS :prefsName = PrefsName.MDBS_SPIRITS_TREE_CHIBI_POS; break;
		case (int)MasterDataRTD.MASTERDB.SPIRITS_TREE_PARAM :prefsName = PrefsName.MDBS_SPIRITS_TREE_PARAM; break;
		case (int)MasterDataRTD.MASTERDB.SPIRITS_TREE_NUTS_QUEUE :prefsName = PrefsName.MDBS_SPIRITS_TREE_NUTS_QUEUE; break;

		default: prefsName =	PrefsName.MDBS;	break;
		}

		MySharedPrefsCalls_iOS.SetPreferences(GetPrefsName(prefsName));
	}

	private static void SetDefaultPreferences() {
		MySharedPrefsCalls_iOS.SetDefaultPreferences();
	}

	/// <summary>
	/// Returns the store's commit result; the callers in this class ignore it.
	/// </summary>
	private static bool CommitPrefs() {
		return MySharedPrefsCalls_iOS.Commit();
	}

	private static void SaveString_OtherPrefs(string key, string value) {
		MySharedPrefsCalls_iOS.PutString(key, value);
	}

	private static string GetString_OtherPrefs(string key, string value) {
		return MySharedPrefsCalls_iOS.GetString(key, value);
	}

	private static void RemoveValue_OtherPrefs(string key) {
		MySharedPrefsCalls_iOS.Remove(key);
	}



	/// <summary>
	/// ゲームリストア起動の可否判定用
	/// </summary>
	/// <returns><c>true</c> if this instance can restore; otherwise, <c>false</c>.</returns>
	public static bool CheckGameRestoreActive(){
		if (m_GameRestoreHeader == null) {
			return false;
		}

		if (m_GameRestoreHeader.m_Enable == 0) {
			return false;
		}

		// クエストの最下層からの復帰用処理追加
		if (ClientData.m_QuestNextHierarchy)
		{
			return false;
		}

		if(m_GameRestoreHeader.m_Version0 != RESTOREDATA_VERSION_0)
		{
			return false;
		}
		if(m_GameRestoreHeader.m_Version1 != RESTOREDATA_VERSION_1)
		{
			return false;
		}
		if(m_GameRestoreHeader.m_Version2 != RESTOREDATA_VERSION_2)
		{
			return false;
		}

		// AppVersion用のチェックを実施する
		if(m_GameRestoreHeader.m_AppVersion0 != RESTOREDATA_APP_VERSION_0)
		{
			return false;
		}
		if(m_GameRestoreHeader.m_AppVersion1 != RESTOREDATA_APP_VERSION_1)
		{
			return false;
		}
		if(m_GameRestoreHeader.m_AppVersion2 != RESTOREDATA_APP_VERSION_2)
		{
			return false;
		}
		if(m_GameRestoreHeader.m_AppVersion3 != RESTOREDATA_APP_VERSION_3)
		{
			return false;
		}

		return true;
	}


	/// <summary>
	/// GameRestoreのBossRush判定
	/// 
	/// BossRushでのタイトル、ログイン画面への復帰遷移対応
	/// </summary>
	/// <returns><c>true</c> if this instance check game restore boss rush; otherwise, <c>false</c>.</returns>
	public static bool CheckGameRestoreBossRush(){
		// A boss-rush resume needs an active restore and a boss rush index above 0.
		if (m_GameRestore == null) {
			return false;
		}

		return CheckGameRestoreActive () && 0 < m_GameRestore.m_BossRushIndex;
	}




	/// <summary>
	/// GameRestoreの初期化
	/// </summary>
	public static void SaveFuncGameRestoreClear(){
		// When the snapshot object is missing, SaveDateInitialize creates both objects and also
		// recomputes the version numbers.
		if (m_GameRestore == null) {
			SaveDateInitialize ();
		}

		m_GameRestore.m_ClearFlg = false;
		m_GameRestore.m_DropEvent = false;
		m_GameRestore.m_StaminaHalf = false;
		m_GameRestore.m_DoubleMoney = false;
		m_GameRestore.m_DoubleExp = false;
		m_GameRestore.m_DoubleSoul = false;
		m_GameRestore.m_DoubleDrop = false;
		m_GameRestore.m_ChallengeData.Init();
		ClientData.m_LastGetEnemyInfo = null;

		// BossShuffle
		m_GameRestore.m_BossRushIndex = 0;

		// The header is written disabled but stamped with the current versions. The old RESTORE
		// JSON is left in place; with m_Enable at 0, CheckGameRestoreActive rejects it anyway.
		if (m_GameRestoreHeader == null) {
			m_GameRestoreHeader = new SaveGameRestoreHeader();
		}

		m_GameRestoreHeader.m_Enable = 0;
		m_GameRestoreHeader.m_Version0 = RESTOREDATA_VERSION_0;
		m_GameRestoreHeader.m_Version1 = RESTOREDATA_VERSION_1;
		m_GameRestoreHeader.m_Version2 = RESTOREDATA_VERSION_2;

		// AppVersion用のバージョンセーブを実施する
		m_GameRestoreHeader.m_AppVersion0 = RESTOREDATA_APP_VERSION_0;
		m_GameRestoreHeader.m_AppVersion1 = RESTOREDATA_APP_VERSION_1;
		m_GameRestoreHeader.m_AppVersion2 = RESTOREDATA_APP_VERSION_2;
		m_GameRestoreHeader.m_AppVersion3 = RESTOREDATA_APP_VERSION_3;
		string json = JsonMapper.ToJson( m_GameRestoreHeader );

		SetOtherPreferences(PrefsName.GAME);


		// GameRestore用LDBの削除
		for(int i = 0; i < 2; i++){
			string removeLDBKey = PREFS_NAME[(int)PrefsName.LDBS] + i;
			RemoveValue_OtherPrefs (removeLDBKey);
			string removeLDBBin = PREFS_NAME[(int)PrefsName.LDBS] + i + "_Msg.bytes";
			string removeLDBPath = Util.GetCachePath() + "Restore/";
			removeLDBPath += removeLDBBin;
			Debug.LogWarning (">Delete : " + removeLDBPath);
			Util.DeleteBinaryFile(removeLDBPath);
		}


		SaveString_OtherPrefs( "RESTORE_H", json );
		// Commits the GAME set and switches back to the default set. The two assignments below
		// change only the object in memory, after its header JSON has been written.
		CommitPrefs();
		SetDefaultPreferences();
		m_GameRestore.m_QuestFieldEventID = 0;
		m_GameRestore.m_OpneCellArray = null;
	}


	/// <summary>
	/// Copies the live quest state into m_GameRestore and enables the header. The caller must have
	/// created both objects and checked that a quest is selected. Writing happens only when
	/// mb_SaveRestoreData is set, and committing is left to the caller.
	/// </summary>
	private static void SetUpOtherPrefs(){
		
		// 設定する
		m_GameRestoreHeader.m_Enable = 1;	// 起動する
		m_GameRestore.m_ComPlayerData = ClientData.m_ComPlayerData;
		m_GameRestore.m_QuestID = ClientData.m_SelectedQuest.id;

		m_GameRestore.m_ContinueCt = PlayerData.ContinueCount;

		m_GameRestore.m_StaminaHalf = ClientData.m_StaminaHalf;
		m_GameRestore.m_DoubleMoney = ClientData.m_DoubleMoney;
		m_GameRestore.m_DoubleExp = ClientData.m_DoubleExp;
		m_GameRestore.m_DoubleSoul = ClientData.m_DoubleSoul;
		m_GameRestore.m_DoubleDrop = ClientData.m_DoubleDrop;
		m_GameRestore.m_GetMoney = PlayerData.GetMoney();
		m_GameRestore.m_GetBooks = null;
		m_GameRestore.m_GetBookCount = 0;
		m_GameRestore.m_GetEventPoint = PlayerData.GetEventPoint();

		for(int i = 0; i < m_GameRestore.m_AttributeExp.Length; i++){
			m_GameRestore.m_AttributeExp[i] = PlayerData.GetAttributeExp(i);
		}

		m_GameRestore.m_GetUnitExp = PlayerData.GetUnitExp();
		// The dropped books are capped at 5 unless the quest is cleared or a boss rush is running.
		// With 8 books, not cleared and a boss rush index of 0, only the first 5 are stored; once
		// cleared, all 8 are stored.
		if(Singleton<DropManager>.Instance.BookCount > 0){

			int bookCount = Singleton<DropManager>.Instance.BookCount;

			if(Singleton<DropManager>.Instance.BookCount > 5)
			{
				if (m_GameRestore.m_ClearFlg == false && m_GameRestore.m_BossRushIndex == 0) {
					bookCount = 5;
				}
			}
				

			m_GameRestore.m_GetBooks = new DropManager.BookData[bookCount];


			for(int i = 0; i < bookCount; i++){
				m_GameRestore.m_GetBooks[i] = new DropManager.BookData();
				m_GameRestore.m_GetBooks[i].id = Singleton<DropManager>.Instance.DropBooks[i].id;
				m_GameRestore.m_GetBooks[i].level = Singleton<DropManager>.Instance.DropBooks[i].level;
				m_GameRestore.m_GetBooks[i].category = Singleton<DropManager>.Instance.DropBooks[i].category;
				m_GameRestore.m_GetBooks[i].style = Singleton<DropManager>.Instance.DropBooks[i].style;
			}
			m_GameRestore.m_GetBookCount = bookCount;
		}

		m_GameRestore.m_ChallengeData.CopyChallengeData( Singleton<BattleManager>.Instance.m_BattleChallengeData.m_ChallengeData );

		m_GameRestore.m_PartySoul = Party.Soul;
		m_GameRestore.m_PartyLifeMax = Party.MaxLife;
		m_GameRestore.m_PartyLifeNow = Party.Life;
		m_GameRestore.m_PartyDefUp = Party.DefenceUp;
		m_GameRestore.m_AccumulationDamage = Party.accumulationDamage;
		// Indexed by party slot. Empty slots are skipped and keep their previous values.
		for(int i = 0; i < Party.PartyUnit.Length; i++){
			if (Party.PartyUnit [i] == null) {
				continue;
			}
			m_GameRestore.m_MemberElement[i] = Party.PartyUnit[i].CharaData.AttributeCnt;
		}

		// 配列の長さが違う場合初期化してから代入
		if (m_GameRestore.m_MemberRestoreData == null || m_GameRestore.m_MemberRestoreData.Length != Party.PartyUnit.Length) {
			m_GameRestore.m_MemberRestoreData = new UnitRestoreData[Party.PartyUnit.Length];
		} 
		for(int i = 0; i < Party.PartyUnit.Length; i++){
			if (m_GameRestore.m_MemberRestoreData[i] == null) {
				m_GameRestore.m_MemberRestoreData[i] = new UnitRestoreData ();
			}
			if (Party.PartyUnit [i] == null) {
				continue;
			}
			m_GameRestore.m_MemberRestoreData[i].Save(Party.PartyUnit[i].CharaData);
		}


		// Own units are packed into m_MemberData from index 0 in slot order, and friend or helper
		// slots are skipped with their index remembered. For slots [own, own, helper, own],
		// entries 0–2 come from slots 0, 1 and 3, and helperId becomes 2. Slots beyond
		// ClientData.m_UnitParty.Count count as own units.
		int numberForMemberData = 0;
		int helperId = 0;

		for(int i = 0; i < m_GameRestore.m_MemberData.Length; i++){
			m_GameRestore.m_MemberData[i] = null;
		}

		for(int i = 0; i < Party.PartyUnit.Length; i++){

			CharacterData partyUnitCharaData = null;
			MasterDataRTD.UnitData partyUnitData = null;
			if (Party.PartyUnit [i] != null) {
				partyUnitCharaData = Party.PartyUnit [i].CharaData;
				if (partyUnitCharaData != null) {
					partyUnitData = partyUnitCharaData.m_UnitData;
				}
			}
			
			if(partyUnitCharaData == null || partyUnitData == null)
			{
				continue;
			}

			if(i < ClientData.m_UnitParty.Count){
				if(ClientData.m_UnitParty[i].kind == ClientData.UnitParty.E_KIND.FRIEND 
					|| ClientData.m_UnitParty[i].kind == ClientData.UnitParty.E_KIND.HELPER){
					helperId = i;
					continue;
				}
			}

			m_GameRestore.m_MemberData[numberForMemberData] = new MasterDataRTD.UnitData();

			m_GameRestore.m_MemberData[numberForMemberData].instance_id = partyUnitData.instance_id;
			m_GameRestore.m_MemberData[numberForMemberData].user_id = partyUnitData.user_id;
			m_GameRestore.m_MemberData[numberForMemberData].unit_id = partyUnitData.unit_id;
			m_GameRestore.m_MemberData[numberForMemberData].member_id = partyUnitData.member_id;
			m_GameRestore.m_MemberData[numberForMemberData].level = partyUnitData.level;
			m_GameRestore.m_MemberData[numberForMemberData].total_exp = partyUnitData.total_exp;
			m_GameRestore.m_MemberData[numberForMemberData].bonus_life = partyUnitData.bonus_life;
			m_GameRestore.m_MemberData[numberForMemberData].bonus_attack = partyUnitData.bonus_attack;
			m_GameRestore.m_MemberData[numberForMemberData].bonus_heal = partyUnitData.bonus_heal;
			m_GameRestore.m_MemberData[numberForMemberData].bonus_limit = partyUnitData.bonus_limit;
			m_GameRestore.m_MemberData[numberForMemberData].attribute_exp = partyUnitData.attribute_exp;
			m_GameRestore.m_MemberData[numberForMemberData].attackTurnCount = partyUnitCharaData.m_AttackTurnCount;

			// Master links, skills and computed stats are cleared, so the JSON carries only the
			// ids, level, experience, bonuses and turn count copied above.
			m_GameRestore.m_MemberData[numberForMemberData].master = null;
			m_GameRestore.m_MemberData[numberForMemberData].activeSkill = null;
			m_GameRestore.m_MemberData[numberForMemberData].partySkill = null;

			m_GameRestore.m_MemberData[numberForMemberData].hp = 0;
			m_GameRestore.m_MemberData[numberForMemberData].attack = 0;
			m_GameRestore.m_MemberData[numberForMemberData].heal = 0;

			numberForMemberData++;
		}

		m_GameRestore.m_MemberHelper = MainMenu.m_HelperData;
		// Takes the helper's attack turn count from the slot found above. If no slot was a friend
		// or helper, helperId is still 0 and slot 0 is read.
		m_GameRestore.m_MemberHelper.attackTurnCount = Party.PartyUnit[helperId].CharaData.m_AttackTurnCount;

		// Six accessory ids per party slot in one flat array: slot t, accessory i is at t*6+i. The
		// third accessory of slot 2 lands at index 14. Accessories past the sixth are ignored, and
		// empty places stay 0.
		m_GameRestore.m_Accessories = new int[GlobalDefines.PartyMemberMax * 6];

		for(int t = 0; t < Party.PartyUnit.Length; t++){
			if (Party.PartyUnit [t] == null) {
				continue;
			}
			MasterDataRTD.UnitData array = Party.PartyUnit[t].CharaData.m_UnitData;
			if (array == null) {
				continue;
			}
			if (array.accessories == null) {
				continue;
			}
			for(int i = 0, max = array.accessories.Length; i < max && i < 6; i++){
				if (array.accessories[i] == null) {
					continue;
				}
				if (array.accessories[i].master == null) {
					continue;
				}
				m_GameRestore.m_Accessories[t * 6 + i] = array.accessories[i].master.id;
			}
		}

		// Stores skill state into the same snapshot object before the panel, position and enemy
		// data are added.
		SaveFuncGameRestore_Skill(m_GameRestore);

		LevelPanelManager levelPanelManager = Singleton<LevelPanelManager>.Instance;
		// Records whether a final move panel is pending. The full way bits are copied only when
		// its way index is -1.
		if (levelPanelManager != null) {
			if (levelPanelManager.FinalMovePanel == null) {
				m_GameRestore.m_FinalMovePanelActive = 0;
			} else {
				m_GameRestore.m_FinalMovePanelActive = 1;
				m_GameRestore.m_FinalMovePanelWay = levelPanelManager.FinalMovePanel.WayIndex;
				m_GameRestore.m_FinalMovePanelAtk = 0;
				m_GameRestore.m_FinalMovePrevX = levelPanelManager.FinalMovePrevX;
				m_GameRestore.m_FinalMovePrevY = levelPanelManager.FinalMovePrevY;

				if (m_GameRestore.m_FinalMovePanelWay == -1) {
					m_GameRestore.m_WayBit = levelPanelManager.FinalMovePanel.Way.WayBit;
				}
			}
		}

		LevelCellManager levelCellManager = Singleton<LevelCellManager>.Instance;
		if (levelCellManager != null) {
			// A pending final move uses the move's previous cell as the party position; otherwise
			// the current cell is used.
			if (levelPanelManager != null && levelPanelManager.FinalMovePanel != null) {
				m_GameRestore.m_PartyPosX = levelPanelManager.FinalMovePrevX;
				m_GameRestore.m_PartyPosY = levelPanelManager.FinalMovePrevY;
			} else {
				m_GameRestore.m_PartyPosX = levelCellManager.CurrentX;
				m_GameRestore.m_PartyPosY = levelCellManager.CurrentY;
			}
		}

		SelectPanelManager selectPanelManager = Singleton<SelectPanelManager>.Instance;
		// Walks each right-end panel leftward through LeftPanel until it reaches null, writing
		// into one shared index. Two chains of three panels fill entries 0–2 and then 3–5. Writing
		// stops at the length of m_PanelWay, so m_PanelAtk and m_PanelSP must be at least that
		// long.
		if (selectPanelManager != null) {
			int num = 0;
			for (int j = 0; j < selectPanelManager.m_RightEndPanels.Length; j++) {
				SelectPanel selectPanel = selectPanelManager.m_RightEndPanels [j];
				for (int k = 0; ; k++) {
					if (selectPanel == null || num >= m_GameRestore.m_PanelWay.Length) {
						break;
					}
					m_GameRestore.m_PanelWay [num] = selectPanel.PanelData.WayIndex;
					m_GameRestore.m_PanelAtk [num] = (byte)selectPanel.PanelData.CharacterClass;
					m_GameRestore.m_PanelSP [num] = selectPanel.isSpPanel;
					num++;
					selectPanel = selectPanel.LeftPanel;
				}
			}
		}

		Enemy targetEnemy = (!(null != Singleton<BattleManager>.Instance)) ? null : Singleton<BattleManager>.Instance.targetEnemy;
		// When the battle manager has restore data flagged, the enemy state comes from its
		// m_Restore statics. Otherwise it is taken from the live target enemy, but only in battle
		// phase 2; in any other case the enemy is stored as inactive. In both paths, an enemy life
		// of zero or below is stored as 1; for example, -30 becomes 1.
		if (BattleManager.m_RestoreEnemyActive == 1) {
			m_GameRestore.m_EnemyActive = 1;
			m_GameRestore.m_EnemyLifeMax = BattleManager.m_RestoreEnemyLifeMax;
			if (BattleManager.m_RestoreEnemyLifeNow <= 0) {
				m_GameRestore.m_EnemyLifeNow = 1;
			} else {
				m_GameRestore.m_EnemyLifeNow = BattleManager.m_RestoreEnemyLifeNow;
			}
			m_GameRestore.m_EnemyPosX = BattleManager.m_RestoreEnemyPosX;
			m_GameRestore.m_EnemyPosY = BattleManager.m_RestoreEnemyPosY;
			m_GameRestore.m_EnemyTurn = BattleManager.m_RestoreEnemyTurn;
			m_GameRestore.m_EnemyDeathFlag = BattleManager.m_RestoreEnemyDeathFlag;
			m_GameRestore.m_EnemyAtkLogics = BattleManager.m_RestoreEnemyAtkPtns;
			m_GameRestore.m_EnemyAtkLogicParams = BattleManager.m_RestoreEnemyAtkParams;
			m_GameRestore.m_EnemyAtkLogicGroupIndex = BattleManager.m_RestoreEnemyAtkLogicGroupIndex;
			m_GameRestore.m_LastTurnCenter = BattleManager.m_RestoreLastTurnCenter;
			m_GameRestore.m_StoreDamage = BattleManager.m_RestoreStoreDamage;
			m_GameRestore.m_LogicsAtkEnhances = BattleManager.m_RestoreLogicsAtkEnhances;
			m_GameRestore.m_CommandCount = BattleManager.m_RestoreCommandCount;
			m_GameRestore.m_EnemyAtkEnhanse = BattleManager.m_RestoreEnemyAtkEnhanse;
			m_GameRestore.m_EnemyDefEnhanse = BattleManager.m_RestoreEnemyDefEnhanse;

			m_GameRestore.m_BtlTurnCnt =  BattleManager.m_RestoreTotalBattleTurn;
			m_GameRestore.m_BtlDamageCnt = BattleManager.m_RestorePartyDamageCount;
			m_GameRestore.m_BtlAttackCnt = BattleManager.m_RestorePartyAttackCount;

			int enemyNum = BattleManager.m_RestoreEnemyData == null ? 0 : BattleManager.m_RestoreEnemyData.Length;
			m_GameRestore.m_EnemyRestoreData = new SaveGameRestore.EnemyRestoreData[enemyNum];

			for (int i = 0; i < enemyNum; ++i) {
				SaveGameRestore.EnemyRestoreData data = new SaveGameRestore.EnemyRestoreData();
				data.CopyFrom( BattleManager.m_RestoreEnemyData[i] );
				m_GameRestore.m_EnemyRestoreData[i] = data;
			}
		} else {
			if (null != targetEnemy && m_GameRestore.m_GamePhase == 2) {
				m_GameRestore.m_EnemyActive = 1;
				m_GameRestore.m_EnemyLifeMax = targetEnemy.MaxLife;
				if (targetEnemy.Life <= 0) {
					m_GameRestore.m_EnemyLifeNow = 1;
				} else {
					m_GameRestore.m_EnemyLifeNow = targetEnemy.Life;
				}
				m_GameRestore.m_EnemyPosX = targetEnemy.CellIndexX;
				m_GameRestore.m_EnemyPosY = targetEnemy.CellIndexY;
				m_GameRestore.m_EnemyTurn = targetEnemy.currentActionCnt;
				m_GameRestore.m_EnemyDeathFlag = targetEnemy.IsDeath;

				m_GameRestore.m_EnemyAtkLogics = targetEnemy.attackLogicManager.GetContinuousAttakPatternsRestore();
				m_GameRestore.m_EnemyAtkLogicParams = targetEnemy.attackLogicManager.GetAttackLogicRestoreParams();
				m_GameRestore.m_EnemyAtkLogicGroupIndex = targetEnemy.GetEnemyAttackLogicGroupIndex();
				m_GameRestore.m_LastTurnCenter = Singleton<BattleManager>.Instance.GetTurnCenter();
				m_GameRestore.m_StoreDamage = BattleManager.m_RestoreStoreDamage;
				m_GameRestore.m_LogicsAtkEnhances = targetEnemy.attackLogicManager.GetAttackEnhancesOnRestore();
				m_GameRestore.m_CommandCount = targetEnemy.CommandCount;
				m_GameRestore.m_EnemyAtkEnhanse = targetEnemy.AttackEnhance;
				m_GameRestore.m_EnemyDefEnhanse = targetEnemy.DefenceEnhance;
				m_GameRestore.m_BtlTurnCnt = Singleton<BattleManager>.Instance.TotalBattleTurn;
				// When TurnAddFlag is set, the stored turn count is one higher than
				// TotalBattleTurn.
				if (Singleton<BattleManager>.Instance.TurnAddFlag) {
					m_GameRestore.m_BtlTurnCnt++;
				}
				m_GameRestore.m_BtlDamageCnt = Singleton<BattleManager>.Instance.PartyDamageCount;
				m_GameRestore.m_BtlAttackCnt = Singleton<BattleManager>.Instance.PartyAttackCount;

				int enemyNum = Singleton<BattleManager>.Instance.GetEnemyNum ();
				m_GameRestore.m_EnemyRestoreData = new SaveGameRestore.EnemyRestoreData[ enemyNum ];

				for (int i = 0; i < enemyNum; ++i) {
					SaveGameRestore.EnemyRestoreData data = new SaveGameRestore.EnemyRestoreData();
					data.SaveEnemyData( Singleton<BattleManager>.Instance.GetEnemy( i ) );
					m_GameRestore.m_EnemyRestoreData[ i ] = data;
				}
			} else {
				m_GameRestore.m_EnemyActive = 0;
			}
		}
		// Sized to the number of enemy cells plus treasure cells, so a cell with both yields two
		// entries, enemy first. Entries follow LevelCellArray order. Type 1 is an enemy and type 2
		// a treasure, with the treasure id stored in m_UnitLevel. Type 0 is a placeholder used
		// when the manager is missing or the cell's row is below the current one: with CurrentY 4,
		// an enemy at IndexY 3 gives type 0 and one at IndexY 5 gives type 1.
		if (levelCellManager == null) {
			m_GameRestore.m_CellUnit = null;
		} else {
			int cellEnemyCount = 0;
			int cellTreasureCount = 0;
			for (int i = 0; i < levelCellManager.LevelCellArray.Length; ++i) {
				if (levelCellManager.LevelCellArray [i].EnemyID > 0) {
					cellEnemyCount++;
				}
				if (levelCellManager.LevelCellArray [i].TreasureID > 0) {
					cellTreasureCount++;
				}
			}
			m_GameRestore.m_CellUnit = null;
			m_GameRestore.m_CellUnit = new SaveCellUnit[ (cellEnemyCount + cellTreasureCount) ];
			int cellUnitIndex = 0;
			for (int i = 0; i < levelCellManager.LevelCellArray.Length; ++i) {
				if (levelCellManager.LevelCellArray [i].EnemyID > 0) {
					bool isMatch = true;
					if (Singleton<EnemyManager>.Instance == null) {
						isMatch = false;
					} else if (Singleton<LevelCellManager>.Instance.CurrentY > Singleton<LevelCellManager>.Instance.LevelCellArray[i].IndexY) {
						isMatch = false;
					}

					if (isMatch == true) {
						m_GameRestore.m_CellUnit [cellUnitIndex] = new SaveCellUnit ();
						m_GameRestore.m_CellUnit [cellUnitIndex].m_UnitType = 1;
						int enemyId = levelCellManager.LevelCellArray [i].EnemyID;
						m_GameRestore.m_CellUnit [cellUnitIndex].m_UnitID = enemyId;
						m_GameRestore.m_CellUnit [cellUnitIndex].m_UnitLevel = levelCellManager.LevelCellArray [i].EnemyLevel;
						m_GameRestore.m_CellUnit [cellUnitIndex].m_UnitPosX = levelCellManager.LevelCellArray [i].IndexX;
						m_GameRestore.m_CellUnit [cellUnitIndex].m_UnitPosY = levelCellManager.LevelCellArray [i].IndexY;
						cellUnitIndex++;
					} else {
						m_GameRestore.m_CellUnit [cellUnitIndex] = new SaveCellUnit ();
						m_GameRestore.m_CellUnit [cellUnitIndex].m_UnitType = 0;
						cellUnitIndex++;
					}

				}
				if (levelCellManager.LevelCellArray [i].TreasureID > 0) {
					bool isMatch = true;
					if (Singleton<TreasureManager>.Instance == null) {
						isMatch = false;
					} else if (Singleton<LevelCellManager>.Instance.CurrentY > levelCellManager.LevelCellArray [i].IndexY) {
						isMatch = false;
					}
					if (isMatch == true) {
						m_GameRestore.m_CellUnit [cellUnitIndex] = new SaveCellUnit ();
						m_GameRestore.m_CellUnit [cellUnitIndex].m_UnitType = 2;
						m_GameRestore.m_CellUnit [cellUnitIndex].m_UnitLevel = levelCellManager.LevelCellArray [i].TreasureID;
						m_GameRestore.m_CellUnit [cellUnitIndex].m_UnitPosX = levelCellManager.LevelCellArray [i].IndexX;
						m_GameRestore.m_CellUnit [cellUnitIndex].m_UnitPosY = levelCellManager.LevelCellArray [i].IndexY;

						cellUnitIndex++;
					} else {
						m_GameRestore.m_CellUnit [cellUnitIndex] = new SaveCellUnit ();
						m_GameRestore.m_CellUnit [cellUnitIndex].m_UnitType = 0;
						cellUnitIndex++;
					}
				}
			}
		}

		// Hierarchy, quest results and death drop count are copied so that LoadFuncGameRestore can
		// put them back into ClientData.
		m_GameRestore.m_QuestHierarchy = ClientData.m_QuestHierarchy;
		m_GameRestore.m_DoubleQuestResult = ClientData.m_QuestResult.ToArray ();
		m_GameRestore.m_DeathDropCount = ClientData.m_DeathDropCount;


		m_GameRestore.m_PreAccessoryFlag = ClientData.openAccessory;


		// Reads the map gimmick event id and open cells; MapGimmickManager's instance must exist
		// at this point.
		m_GameRestore.m_QuestFieldEventID = Singleton<MapGimmickManager>.Instance.eventCountID;

		// ギミック回避後の開示セル
		m_GameRestore.m_OpneCellArray = Singleton<MapGimmickManager>.Instance.openCellList.ToArray ();

		string json = JsonMapper.ToJson( m_GameRestore );
		string jsonHeader = JsonMapper.ToJson( m_GameRestoreHeader );

		// When mb_SaveRestoreData is false, the snapshot is built in memory but not written.
		if (mb_SaveRestoreData) {
			SetOtherPreferences (PrefsName.GAME);
			// GAMEのデータにIsInAppではないデータが存在しているのでGAMEのみ扱う
			SaveString_OtherPrefs ("RESTORE", json);
			SaveString_OtherPrefs ("RESTORE_H", jsonHeader);
		} 
	}

	/// <summary>
	/// ゲームリストアデータの保存、変更点[マジックナンバーの排除]
	/// </summary>
	public static void SaveFuncGameRestore(bool appQuit)
	{

		// Returns without saving in title, pause, menu, game-start and result states. It also
		// returns without saving when no quest is selected, in a tutorial quest, when a move to
		// the next hierarchy is pending, or while mb_OverWriteNG_MapGim is set.
		bool isSaveBreak = false;
		// 非対象の状態である
		if (AppSingleton<GameStatusManager.StatusManager>.Instance == null) {
			isSaveBreak = true;
		} else {
			switch (AppSingleton<GameStatusManager.StatusManager>.Instance.CurrentGameState) {
			case GameStatusManager.GameState.GameStateTitleStart: isSaveBreak = true; break;
			case GameStatusManager.GameState.GameStateTitle: isSaveBreak = true; break;
			case GameStatusManager.GameState.GameStatePause: isSaveBreak = true; break;
			case GameStatusManager.GameState.GameStateMenu: isSaveBreak = true; break;
			case GameStatusManager.GameState.GameStateGameStart: isSaveBreak = true; break;
			case GameStatusManager.GameState.GameStateResult: isSaveBreak = true; break;
			default: break;
			}
		}

		// 非対象の状態である
		if (ClientData.m_SelectedQuest == null || ClientData.IsTutorialQuest( ) ) {
			isSaveBreak = true;
		}

		// ボスラッシュ判定を実施すること
		if (ClientData.m_QuestNextHierarchy) {
			isSaveBreak = true;
		}

		// 通常のGameRestoreの保存を実施しない場合
		if (isSaveBreak == true || mb_OverWriteNG_MapGim == true) {
			return;
		}


		if (m_GameRestoreHeader == null) {
			m_GameRestoreHeader = new SaveGameRestoreHeader ();
		}
		if (m_GameRestore == null) {
			m_GameRestore = new SaveGameRestore ();
		}
		// Cleared first so that a snapshot without an active enemy does not carry the previous
		// enemy array.
		m_GameRestore.m_EnemyRestoreData = null;

		if (AppSingleton<GameStatusManager.StatusManager>.Instance == null) {
			// Battle and GameOver map to phase 2, Field and GameClear to phase 1, FieldObject to
			// 4, and anything else to 0. The phase is set before SetUpOtherPrefs runs, because its
			// live-enemy branch checks for phase 2.
			m_GameRestore.m_GamePhase = 0;
		} else {
			switch (AppSingleton<GameStatusManager.StatusManager>.Instance.CurrentGameState) {
			case GameStatusManager.GameState.GameStateBattle: m_GameRestore.m_GamePhase = 2; break;
			case GameStatusManager.GameState.GameStateField: m_GameRestore.m_GamePhase = 1; break;
			case GameStatusManager.GameState.GameStateGameStart: m_GameRestore.m_GamePhase = 0; break;
			case GameStatusManager.GameState.GameStateGameClear: m_GameRestore.m_GamePhase = 1; break;
			case GameStatusManager.GameState.GameStateGameOver: m_GameRestore.m_GamePhase = 2; break;
			case GameStatusManager.GameState.GameStateFieldObject: m_GameRestore.m_GamePhase = 4; break;
			default: m_GameRestore.m_GamePhase = 0; break;
			}
		}
		m_GameRestoreHeader.m_Version0 = RESTOREDATA_VERSION_0;
		m_GameRestoreHeader.m_Version1 = RESTOREDATA_VERSION_1;
		m_GameRestoreHeader.m_Version2 = RESTOREDATA_VERSION_2;

		// AppVersion用のバージョンセーブを実施する
		m_GameRestoreHeader.m_AppVersion0 = RESTOREDATA_APP_VERSION_0;
		m_GameRestoreHeader.m_AppVersion1 = RESTOREDATA_APP_VERSION_1;
		m_GameRestoreHeader.m_AppVersion2 = RESTOREDATA_APP_VERSION_2;
		m_GameRestoreHeader.m_AppVersion3 = RESTOREDATA_APP_VERSION_3;

		// Phase 0 writes only a disabled header, which blocks resuming. Any other phase builds the
		// full snapshot.
		if (m_GameRestore.m_GamePhase == 0) {
			m_GameRestoreHeader.m_Enable = 0;
			string jsonHeader = JsonMapper.ToJson( m_GameRestoreHeader );

			SetOtherPreferences(PrefsName.GAME);
			SaveString_OtherPrefs( "RESTORE_H", jsonHeader );
		} else {
			SetUpOtherPrefs();
		}

		// The commit and the switch back to the default set both depend on mb_SaveRestoreData.
		if (mb_SaveRestoreData) {
			CommitPrefs();
			SetDefaultPreferences();
		}
	}



	/// <summary>
	/// Lets the active and passive skill managers save their state, then copies the per-slot attack
	/// modifiers, level panel counters and the panel skill table into saveData. Empty party slots
	/// are skipped.
	/// </summary>
	public static void SaveFuncGameRestore_Skill(SaveGameRestore saveData){

		Singleton<ActiveSkillManager>.Instance.SaveActiveSkill();

		PassiveSkillManager.SavePartySkill(saveData);


		for(int i = 0; i < Party.PartyUnit.Length; i++){
			if (Party.PartyUnit [i] == null) {
				continue;
			}
			saveData.m_CounterAttackUp[i] = Party.PartyUnit[i].CharaData.CounterAttackUp;
			saveData.m_NextAttackUp[i] = Party.PartyUnit[i].CharaData.NextAttackUp;
			saveData.m_NextChainSupport[i] = Party.PartyUnit[i].CharaData.NextChainSupport;
		}

		saveData.m_Evasion = Singleton<LevelPanelManager>.Instance.BattleEvasionFlag;
		saveData.m_QuestStepCount = Singleton<LevelPanelManager>.Instance.QuestStepCount;
		saveData.m_Count_StepUp = Singleton<LevelPanelManager>.Instance.m_Count_StepUp;
		saveData.m_Count_StepDown = Singleton<LevelPanelManager>.Instance.m_Count_StepDown;

		// Bounded by the length of saveData's table, so PanelSkillManager.m_SkillTable must be at
		// least as long. An empty skill gets type 0 and keeps its previous data.
		for (int i = 0; i < saveData.m_PanelSkillTable.Length; ++i) {

			if(Singleton<PanelSkillManager>.Instance.m_SkillTable[i] != null)
			{
				saveData.m_PanelSkillTable[i].m_Type = Singleton<PanelSkillManager>.Instance.m_SkillTable[i].type;
				saveData.m_PanelSkillTable[i].m_Data = Singleton<PanelSkillManager>.Instance.m_SkillTable[i].SaveTable;
			}
			else
			{
				saveData.m_PanelSkillTable[i].m_Type = 0;
			}
		}

		saveData.m_MaxLifePanelSkillUp = Party.MaxLifePanelSkillUp;
		saveData.m_PartySkillState = Party.m_SkillStateFlag;
	}

	/// <summary>
	/// LastEnemyInfo　Save
	/// </summary>
	public static void SaveLastEnemyInfo() {
		// A null enemy list is stored as an empty string. It writes into the active set and
		// commits.
		string jsonEnemyInfo = string.Empty;
		if (ClientData.m_LastGetEnemyInfo != null) {
			jsonEnemyInfo = JsonMapper.ToJson (ClientData.m_LastGetEnemyInfo);
		}
		SaveString( "QUEST_ENEMY_INFO", jsonEnemyInfo );

		// 保存
		MySharedPrefsCalls_iOS.Commit();
	}

	public static void LoadFuncGameRestore()
	{

		// A header that fails to parse is logged and treated as missing, so CheckGameRestoreActive
		// rejects it. The method then switches back to the default set and returns.
		SetOtherPreferences(PrefsName.GAME);
		string jsonHeader = GetString_OtherPrefs( "RESTORE_H", string.Empty );
		m_GameRestoreHeader = null;
		try
		{
			m_GameRestoreHeader = JsonMapper.ToObject<SaveGameRestoreHeader>( jsonHeader );
		}
		catch(Exception e)
		{
			Debug.LogError(e.Message + "\n" + e.StackTrace);
			m_GameRestoreHeader = null;
		}


		if(!CheckGameRestoreActive())
		{

			SetDefaultPreferences();
			return;
		}

		// The previous snapshot's arrays are emptied and the reference dropped before the stored
		// JSON is parsed.
		if (m_GameRestore != null) {
			if (m_GameRestore.m_CellUnit != null) {
				for (int i = 0; i < m_GameRestore.m_CellUnit.Length; i++) {
					m_GameRestore.m_CellUnit [i] = null;
				}
			}
			m_GameRestore.m_CellUnit = null;
			if (m_GameRestore.m_MemberData != null) {
				for (int i = 0; i < m_GameRestore.m_MemberData.Length; i++) {
					m_GameRestore.m_MemberData [i] = null;
				}
			}
			m_GameRestore = null;
		}

		string json = GetString_OtherPrefs( "RESTORE", string.Empty );
		try
		{
			// A snapshot that fails to parse also clears the header, which disables resuming,
			// before returning with the default set selected.
			m_GameRestore = JsonMapper.ToObject<SaveGameRestore>( json );
		}
		catch(Exception e)
		{
			Debug.LogError(e.Message + "\n" + e.StackTrace);
			m_GameRestoreHeader = null;
			SetDefaultPreferences();
			return;
		}

		// ボスラッシュ回避のための変更
		Debug.LogWarning (">First Restore : " + m_GameRestore.m_QuestFieldEventID);

		//クエスト最下層情報をロード
		ClientData.QuestHierarchyClear();
		// Clears the quest hierarchy state in ClientData, then copies the stored hierarchy and
		// results back. A result with a null m_ChallengeID gets an empty list.
		ClientData.m_QuestHierarchy = m_GameRestore.m_QuestHierarchy;
		for (int i = 0; i < m_GameRestore.m_DoubleQuestResult.Length; ++i) {
			if (m_GameRestore.m_DoubleQuestResult [i].m_ChallengeID == null) {
				m_GameRestore.m_DoubleQuestResult [i].m_ChallengeID = new List<int>();
			}
			ClientData.m_QuestResult.Add (m_GameRestore.m_DoubleQuestResult [i]);
		}
		// Points LoadLevelDataMasterDB at the level data file of the restored hierarchy.
		m_SaveHierarchyCount = m_GameRestore.m_QuestHierarchy;

		SetDefaultPreferences();


		// QUEST_ENEMY_INFO lives in the default set, so this read must come after
		// SetDefaultPreferences.
		LoadLastEnemyInfo ();

		ClientData.m_DeathDropCount = m_GameRestore.m_DeathDropCount;
	}



	/// <summary>
	/// LastEnemyInfo　Load
	/// </summary>
	public static void LoadLastEnemyInfo() {

		// Reads the JSON written by SaveLastEnemyInfo from the active set and replaces
		// ClientData's enemy info with the parsed array.
		string jsonEnemyInfo = GetString( "QUEST_ENEMY_INFO", string.Empty );
		ClientData.m_LastGetEnemyInfo = JsonMapper.ToObject<CommunicationRTD.EnemyInfo[]>( jsonEnemyInfo );

	}

	/// <summary>
	/// Returns 0 when there is no snapshot; otherwise it delegates to the snapshot.
	/// </summary>
	public static int GetActiveSkillSaveInfo(GlobalDefines.E_ACTIVESKILL_SAVE_INFO info){
		int data = 0;
		if (m_GameRestore != null) {
			data = m_GameRestore.GetActiveSkillSaveInfo(info);
		}
		return data;
	}

	/// <summary>
	/// Does nothing when there is no snapshot.
	/// </summary>
	public static void SetActiveSkillSaveInfo(GlobalDefines.E_ACTIVESKILL_SAVE_INFO info, int param){
		if (m_GameRestore != null) {
			m_GameRestore.SetActiveSkillSaveInfo(info, param);
		}
	}


	/// <summary>
	/// 選択DLCサーバの保存
	/// </summary>
	public static void SaveSelectedDLC(AssetBundleDefine.DLCServer dlc) {
		// Stores the enum member's name in the default set and commits.
		SetDefaultPreferences();
		SaveString("SelectedDLC", dlc.ToString());
		CommitPrefs();
	}

	/// <summary>
	/// An empty stored value gives the default server. An unknown name makes Enum.Parse throw
	/// ArgumentException, which is caught and logged, and the default server is kept.
	/// </summary>
	public static AssetBundleDefine.DLCServer LoadSelectedDLC() {
		SetDefaultPreferences();
		string selStr = GetString("SelectedDLC" , string.Empty);

		AssetBundleDefine.DLCServer result = AssetBundleDefine.GetDefaultDLCServer();
		if (string.IsNullOrEmpty(selStr) == false)
		{
			try
			{
				result = (AssetBundleDefine.DLCServer)System.Enum.Parse(typeof(AssetBundleDefine.DLCServer), selStr);
			}
			catch (System.Exception e)
			{
				Debug.LogError(e.Message + "\n" + e.Message);
			}
		}
		return result;
	}

	/// <summary>
	/// ユニット図鑑の情報を初期化
	/// (一括削除のメソッドを使用はバグにつながるため、フラグごとに削除を実施する)
	/// </summary>
	public static void CleareLibralyNewFlags() {
		// Replaces the BitFlag object rather than clearing it, so any other holder of the old
		// reference keeps the old bits. It writes without committing.
		m_UnitNewFlag = new BitFlag( 256, true );
		SaveUnitNewFlag();
	}
	/// <summary>
	/// 依代図鑑の情報を初期化
	/// (一括削除のメソッドを使用はバグにつながるため、フラグごとに削除を実施する)
	/// </summary>
	public static void ClearYorishiroLibralyNewFlags() {
		// Same replace-and-write pattern as CleareLibralyNewFlags, for the 16-bit flag.
		m_YorishiroNewFlag = new BitFlag(16, true );
		SaveYorishiroNewFlag();
	}
	/// <summary>
	/// ユニット図鑑の情報を初期化
	/// (一括削除のメソッドを使用はバグにつながるため、フラグごとに削除を実施する)
	/// </summary>
	public static void CleareLibralyFlags() {
		// Rebuilds the unlock flags with false, as Load uses, and saves them with a commit through
		// SaveUnitUnlockFlag.
		m_UnitUnlockFlag = new BitFlag( 256, false );
		SaveUnitUnlockFlag();
	}

	/// <summary>
	/// クエストの今回新しく解放されたクエストの情報を初期化
	/// </summary>
	public static void CleareQuestNewFlags() {
		// Rebuilds the 1024-bit quest flag and writes it without committing.
		m_QuestNewFlag = new BitFlag( 1024, true );
		SaveBitFlag( "QUEST_NEW_FLAG", m_QuestNewFlag );
	}
	/// <summary>
	/// クエストの今回新しく解放されたクエストの情報を初期化
	/// </summary>
	public static void CleareQuestFirstSelectFlags() {
		// Same as CleareQuestNewFlags, for QUEST_FIRST_SELECT_FLAG.
		m_QuestFirstSelectFlag = new BitFlag( 1024, true );
		SaveBitFlag( "QUEST_FIRST_SELECT_FLAG", m_QuestFirstSelectFlag );
	}

	/// <summary>
	/// 情報の初期化項目
	/// </summary>
	public static void ClearLocalSaveData() {
		// Runs the flag resets, then removes the stored favorite keys and new-unit keys, and
		// commits once at the end for the steps that do not commit themselves.
		CleareLibralyNewFlags();
		ClearYorishiroLibralyNewFlags();
		CleareLibralyFlags();
		CleareQuestNewFlags();
		CleareQuestFirstSelectFlags();

		// ユニットのお気に入りフラグを削除する
		RemovePlayerUnitFavoriteFlagAll();

		// ユニットの今回新しく解放されたユニットの情報を初期化に下記の処理が必要
		DeletePlayerUnitNewFlagAll();

		MySharedPrefsCalls_iOS.Commit();
	}
		
		
	/// <summary>
	/// Sets every known hash to "0" instead of removing the keys, then drops the dictionary.
	/// GetMasterHash returns "0" until Load or SaveMasterDB_Binary rebuilds it. The binary files
	/// are kept.
	/// </summary>
	public static void ClearMasterHash() {
		if (m_MasterHash != null) {
			SetOtherPreferences (PrefsName.MDB);
			foreach (KeyValuePair<int, string> keyVal in m_MasterHash) {
				SaveString_OtherPrefs (PREFS_NAME[(int)PrefsName.MDB] + keyVal.Key.ToString(), "0");
			}
			m_MasterHash = null;
			CommitPrefs ();
			SetDefaultPreferences ();
		}
	}

	/// <summary>
	/// LeaveLobby時に呼ばれる　"マスターデータのHash削除" + Binary削除
	/// </summary>
	public static void ClearMasterHashAndBinary() {
		// For each kind in BINARY_NAME, deletes the cache file and sets its MDB key to "0". For
		// UNIT_MASTER this removes <cache>UNIT_MASTER_Msg.bytes and writes "0" to "MDB" plus its
		// int code. The dictionary in memory is not changed.
		SetOtherPreferences (PrefsName.MDB);
		int end = BINARY_NAME.Length;
		for (int i = 0; i < end; ++i) {
			string path = Util.GetCachePath () + BINARY_NAME [i].ToString () + "_Msg.bytes";
			Util.DeleteBinaryFile (path);
			SaveString_OtherPrefs (PREFS_NAME[(int)PrefsName.MDB] + (int)BINARY_NAME [i], "0");
		}
		CommitPrefs ();
		SetDefaultPreferences ();
	}

	//----------------

	/// <summary>
	/// セーブデータの消去
	/// </summary>
	/// <returns></returns>
	private static bool DeleteOldData(string key) {
		return false;
	}

	/// <summary>
	/// クライアントバージョン2.4.0未満からバージョンアップするときに呼ぶ
	/// </summary>
	public static void DeleteOldData() {
		Debug.Log ("#### SaveDataManager.DeleteOldData()" );
		// && binds tighter than ||, so this reads (major ≥ 2 and minor ≥ 4) or major ≥ 3. 2.3
		// gives false, while 2.4 and 6.0 give true.
		if (RESTOREDATA_APP_VERSION_0 >= 2 && RESTOREDATA_APP_VERSION_1 >= 4 || RESTOREDATA_APP_VERSION_0 >= 3) {
			DeleteOldData_240 ();
		}
	}

	/// <summary>
	/// バージョン2.4.0専用
	/// </summary>
	private static void DeleteOldData_240() {
	}

	/// <summary>
	/// Sets mb_SaveRestoreData, which starts out true. It controls whether SetUpOtherPrefs writes
	/// RESTORE and RESTORE_H, and whether SaveFuncGameRestore commits and switches back to the
	/// default set.
	/// </summary>
	public static void SetRestoreSave(bool flag) {
		mb_SaveRestoreData = flag;
	}

}
