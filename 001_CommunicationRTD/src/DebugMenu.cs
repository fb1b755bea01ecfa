/*
 * Holds the static menu tables the debug menu pages through, plus helpers that wipe the stored
 * user identity and record a chosen server. Each table is an array of MenuItem entries. An entry
 * pairs a Dmode action with the name of the button that selects it and a Group that decides which
 * editing panel SetObjActive shows. The list-of-arrays fields turn these arrays into pages: one
 * set for ordinary scenes, one for the "Main" scene and one for the "YorishiroTree" scene. Wakeup
 * picks one list by scene, and PushButton matches pressed button names against the array of the
 * page on show. DeleteUserInfo and SaveServerInfo run together when a server entry is confirmed,
 * just before the title scene is loaded.
 */
using UnityEngine;

/// <summary>
/// デバッグメニュー
/// </summary>
public partial class DebugMenu : Singleton<DebugMenu>
{
    //----------------------------------
    //メニュー項目
    //----------------------------------

    public static DebugMenuDefine.MenuItem[] m_MainMenuItem_1 = new DebugMenuDefine.MenuItem[]
    {
      new DebugMenuDefine.MenuItem( DebugMenuDefine.Dmode.Info,                     "01_info",                DebugMenuDefine.Group.OnOff),         
      new DebugMenuDefine.MenuItem( DebugMenuDefine.Dmode.SERVER_SELECT,      "02_ServerSelect",       DebugMenuDefine.Group.OnOff), 
      new DebugMenuDefine.MenuItem( DebugMenuDefine.Dmode.Stamina,              "03_stamina",              DebugMenuDefine.Group.Button2),
      new DebugMenuDefine.MenuItem( DebugMenuDefine.Dmode.DeleteAssetBundle,    "04_DeleteAssetBundle",       DebugMenuDefine.Group.Button2),
      new DebugMenuDefine.MenuItem( DebugMenuDefine.Dmode.Library,                  "05_unitLibrary",             DebugMenuDefine.Group.OnOff),
      new DebugMenuDefine.MenuItem( DebugMenuDefine.Dmode.AllQuestUnlock,      "06_questUnlock",      DebugMenuDefine.Group.OnOff),
      new DebugMenuDefine.MenuItem( DebugMenuDefine.Dmode.DeleteSaveData,           "99_deleteSavedata",          DebugMenuDefine.Group.Button2),
      new DebugMenuDefine.MenuItem( DebugMenuDefine.Dmode.DeleteKeyChain,           "00_deleteKeyChain",          DebugMenuDefine.Group.OnOff),
      new DebugMenuDefine.MenuItem( DebugMenuDefine.Dmode.FpsSwitchng,              "0A_SwitchFPS",          DebugMenuDefine.Group.OnOff),
    };
    /// <summary>
    /// Each button-name string must equal the name of a GameObject on the matching page, because
    /// PushButton finds the selected entry by comparing go.name with buttonName. An entry whose
    /// name matches nothing can never be selected. Array order inside m_MainMenuItemList sets the
    /// page, so this array is page index 1 of the main menu.
    /// </summary>
    public static DebugMenuDefine.MenuItem[] m_MainMenuItem_2 = new DebugMenuDefine.MenuItem[]
    {        
      new DebugMenuDefine.MenuItem( DebugMenuDefine.Dmode.CHANGE_GAME_SPEED,    "07_ChangeGameSpeed",    DebugMenuDefine.Group.Button2),
      new DebugMenuDefine.MenuItem( DebugMenuDefine.Dmode.CHANGE_PARTY_NUM,     "08_PartyMember",        DebugMenuDefine.Group.Button2),
      new DebugMenuDefine.MenuItem( DebugMenuDefine.Dmode.GOOGLE_PLUS_SIGNOUT,    "09_Google+SignOut",      DebugMenuDefine.Group.OnOff),
      new DebugMenuDefine.MenuItem( DebugMenuDefine.Dmode.RESET_ACHIEVEMENT,    "10_ResetAchievement",       DebugMenuDefine.Group.EditString),
      new DebugMenuDefine.MenuItem( DebugMenuDefine.Dmode.RESET_LEADERBOARD,    "11_ResetLeaderboard",       DebugMenuDefine.Group.EditString),
      new DebugMenuDefine.MenuItem( DebugMenuDefine.Dmode.UNIT_MOTION_DIALOG,   "12_UnitMotionDialog",       DebugMenuDefine.Group.OnOff),
      new DebugMenuDefine.MenuItem( DebugMenuDefine.Dmode.DEBUG_TALK_SYSTEM,   "13_DebugTalkSystem",    DebugMenuDefine.Group.EditNum),
      new DebugMenuDefine.MenuItem( DebugMenuDefine.Dmode.LAST_BATTLE_CHECK,     "14_LastBattle",      DebugMenuDefine.Group.OnOff),
      new DebugMenuDefine.MenuItem( DebugMenuDefine.Dmode.DELETE_EVENTAREABANNER,     "15_Del_EvAreaBanner",      DebugMenuDefine.Group.OnOff),
    };
    /// <summary>
    /// Third main page. The page count comes from the page-object array, while the entries come
    /// from this list by the same index. If there are more page objects than arrays, paging to an
    /// extra page keeps the previous m_MenuItem.
    /// </summary>
    public static DebugMenuDefine.MenuItem[] m_MainMenuItem_3 = new DebugMenuDefine.MenuItem[]
    {
      new DebugMenuDefine.MenuItem( DebugMenuDefine.Dmode.FIRSTTIME_FORCE_TIMEOUT,     "16_FirstTimeForceTimeout",      DebugMenuDefine.Group.OnOff),
      new DebugMenuDefine.MenuItem( DebugMenuDefine.Dmode.DELETE_GACHABANNER,  "17_Del_GachaBanner",  DebugMenuDefine.Group.OnOff),
      new DebugMenuDefine.MenuItem( DebugMenuDefine.Dmode.SELECT_QUEST_AREA,  "18_SelectQuestArea",  DebugMenuDefine.Group.OnOff),
      new DebugMenuDefine.MenuItem( DebugMenuDefine.Dmode.SHOW_ASSETBUNDLE_INFO,  "19_ShowAssetBundleInfo",  DebugMenuDefine.Group.OnOff),
      new DebugMenuDefine.MenuItem( DebugMenuDefine.Dmode.SHOW_DEBUG_LOGGER,  "20_ShowDebugLogger",  DebugMenuDefine.Group.OnOff),
      new DebugMenuDefine.MenuItem( DebugMenuDefine.Dmode.CHANGE_DLC_SERVER, "21_ChangeDLCServer", DebugMenuDefine.Group.OnOff),
    };
    /// <summary>
    /// メニュー項目リスト
    /// </summary>
    public static DebugMenuDefine.MenuItem[][] m_MainMenuItemList =
    { m_MainMenuItem_1, m_MainMenuItem_2, m_MainMenuItem_3 };

    /// <summary>
    /// Not part of any page list: PushButton swaps this array into m_MenuItem when SERVER_SELECT is
    /// pressed ON. The next press on one of these labels then matches a server entry. Paging away
    /// puts the page's own array back.
    /// </summary>
    public static DebugMenuDefine.MenuItem[] m_ServerChangeMenu =
    {
      new DebugMenuDefine.MenuItem( DebugMenuDefine.Dmode.SERVER_109,    "Label_Intra109",     DebugMenuDefine.Group.OnOff),
      new DebugMenuDefine.MenuItem( DebugMenuDefine.Dmode.SERVER_115,    "Label_Intra115",     DebugMenuDefine.Group.OnOff),
      new DebugMenuDefine.MenuItem( DebugMenuDefine.Dmode.SERVER_116,    "Label_Intra116",     DebugMenuDefine.Group.OnOff),
      new DebugMenuDefine.MenuItem( DebugMenuDefine.Dmode.SERVER_Staging, "Label_Staging", DebugMenuDefine.Group.OnOff),
    };

    //バトルシーン用メニュー項目
    public static DebugMenuDefine.MenuItem[] m_BattleMenuItem_1 = new DebugMenuDefine.MenuItem[]
    {
      new DebugMenuDefine.MenuItem( DebugMenuDefine.Dmode.Info,"01_info",DebugMenuDefine.Group.OnOff),  
      new DebugMenuDefine.MenuItem( DebugMenuDefine.Dmode.PlayerInv,"02_playerInv", DebugMenuDefine.Group.OnOff),         
      new DebugMenuDefine.MenuItem( DebugMenuDefine.Dmode.Recover,    "03_recover", DebugMenuDefine.Group.Button2),          
      new DebugMenuDefine.MenuItem( DebugMenuDefine.Dmode.EnemyInv,    "04_enemyInv", DebugMenuDefine.Group.OnOff),           
      new DebugMenuDefine.MenuItem( DebugMenuDefine.Dmode.KillEnemy, "05_killEnemy", DebugMenuDefine.Group.OnOff),          
      new DebugMenuDefine.MenuItem( DebugMenuDefine.Dmode.QuestClear, "06_QuestClear",   DebugMenuDefine.Group.Button2),      
      new DebugMenuDefine.MenuItem( DebugMenuDefine.Dmode.QuestFailed, "07_QuestFailed",  DebugMenuDefine.Group.Button2),     
      new DebugMenuDefine.MenuItem( DebugMenuDefine.Dmode.ShufflePanel,"08_ShufflePanel", DebugMenuDefine.Group.Button2),     
      new DebugMenuDefine.MenuItem( DebugMenuDefine.Dmode.SoulNum,"09_soul", DebugMenuDefine.Group.EditNum),               
    };

    /// <summary>
    /// Battle pages are chosen only when the loaded scene is named "Main". Several entries here
    /// work on battle singletons such as LevelCellManager and UIStatusManager.
    /// </summary>
    public static DebugMenuDefine.MenuItem[] m_BattleMenuItem_2 = new DebugMenuDefine.MenuItem[]
    {
      new DebugMenuDefine.MenuItem( DebugMenuDefine.Dmode.FpsSwitchng,     "10_SwitchFPS",        DebugMenuDefine.Group.OnOff),
      new DebugMenuDefine.MenuItem( DebugMenuDefine.Dmode.GO_TO_BOSS,      "12_GoToBoss",         DebugMenuDefine.Group.OnOff),
      new DebugMenuDefine.MenuItem( DebugMenuDefine.Dmode.STATUS_UI_FULL,  "13_StatusUIFull",    DebugMenuDefine.Group.OnOff),
      new DebugMenuDefine.MenuItem( DebugMenuDefine.Dmode.DEBUG_BATTEL,    "14_DebugBattle",      DebugMenuDefine.Group.OnOff),
      new DebugMenuDefine.MenuItem( DebugMenuDefine.Dmode.CHANGE_GAME_SPEED,       "15_ChangeGameSpeed",  DebugMenuDefine.Group.Button2),
      new DebugMenuDefine.MenuItem( DebugMenuDefine.Dmode.CHANGE_SP_PANEL_ALL,     "16_SpPanel_ALL",      DebugMenuDefine.Group.OnOff),
      new DebugMenuDefine.MenuItem( DebugMenuDefine.Dmode.DEBUG_TALK_SYSTEM,       "17_DebugTalkSystem",  DebugMenuDefine.Group.EditNum),
      new DebugMenuDefine.MenuItem( DebugMenuDefine.Dmode.LAST_QUEST_CHECK,        "18_LastQuestCheck",  DebugMenuDefine.Group.OnOff),
      new DebugMenuDefine.MenuItem( DebugMenuDefine.Dmode.STAR_DUST_SAMPLE,        "19_StarDustSample",  DebugMenuDefine.Group.OnOff),
    };

    /// <summary>
    /// LIMIT_POINT_MAX acts the moment it is selected. PushButton raises every party unit's limit
    /// points and closes the menu without waiting for an ON or OFF press.
    /// </summary>
    public static DebugMenuDefine.MenuItem[] m_BattleMenuItem_3 = new DebugMenuDefine.MenuItem[]
    {
      new DebugMenuDefine.MenuItem( DebugMenuDefine.Dmode.LIMIT_POINT_MAX,        "20_LimitPointMax",  DebugMenuDefine.Group.OnOff),
      new DebugMenuDefine.MenuItem( DebugMenuDefine.Dmode.RESTLESSNESS_CHECK,     "21_PrestlessnessCheck",  DebugMenuDefine.Group.OnOff),
      new DebugMenuDefine.MenuItem( DebugMenuDefine.Dmode.SHOW_DVG_PANEL_BACK,    "22_Show_DvG_PanelBack",  DebugMenuDefine.Group.OnOff),
      new DebugMenuDefine.MenuItem( DebugMenuDefine.Dmode.SHOW_ASSETBUNDLE_INFO,  "23_Show_AssetBundleInfo",  DebugMenuDefine.Group.OnOff),
      new DebugMenuDefine.MenuItem( DebugMenuDefine.Dmode.SHOW_DEBUG_LOGGER,      "24_Show_DebugLogger",  DebugMenuDefine.Group.OnOff),
      new DebugMenuDefine.MenuItem( DebugMenuDefine.Dmode.CHANGE_DLC_SERVER, "25_ChangeDLCServer", DebugMenuDefine.Group.OnOff),
    };

    /// <summary>
    /// バトルシーンのメニュー項目リスト
    /// </summary>
    public static DebugMenuDefine.MenuItem[][] m_BattleMenuItemList =
    { m_BattleMenuItem_1, m_BattleMenuItem_2, m_BattleMenuItem_3 };


    //夜刀神の樹用メニュー項目
    public static DebugMenuDefine.MenuItem[] m_BYTMenuItem_1 = new DebugMenuDefine.MenuItem[]
    {
      new DebugMenuDefine.MenuItem( DebugMenuDefine.Dmode.Info,"01_info", DebugMenuDefine.Group.OnOff),  
      new DebugMenuDefine.MenuItem( DebugMenuDefine.Dmode.DeleteAssetBundle,    "02_DeleteAssetBundle", DebugMenuDefine.Group.Button2),  
      new DebugMenuDefine.MenuItem( DebugMenuDefine.Dmode.EditYoriTreeTime,    "03_EditGameTime", DebugMenuDefine.Group.EditString), 
      new DebugMenuDefine.MenuItem( DebugMenuDefine.Dmode.YorishiroLibrary,    "04_YorishiroLibrary", DebugMenuDefine.Group.OnOff),  
      new DebugMenuDefine.MenuItem( DebugMenuDefine.Dmode.Dummy,    "05_Dummy", DebugMenuDefine.Group.Button2),  
      new DebugMenuDefine.MenuItem( DebugMenuDefine.Dmode.Dummy,    "06_Dummy", DebugMenuDefine.Group.Button2),  
      new DebugMenuDefine.MenuItem( DebugMenuDefine.Dmode.Dummy,    "07_Dummy", DebugMenuDefine.Group.Button2),  
      new DebugMenuDefine.MenuItem( DebugMenuDefine.Dmode.Dummy,    "08_Dummy", DebugMenuDefine.Group.Button2),  
      new DebugMenuDefine.MenuItem( DebugMenuDefine.Dmode.Dummy,    "09_Dummy", DebugMenuDefine.Group.Button2)  
    };
    /// <summary>
    /// 夜刀神の樹のメニュー項目リスト
    /// </summary>
    public static DebugMenuDefine.MenuItem[][] m_YorishiroTreeMenuItemList =
    { m_BYTMenuItem_1 };

    //----データ------------------------
    private void DeleteKeyChain()
    {
        // On Android the device-side save file is removed through AndroidDeviceInfo. On other
        // platforms the four keychain entries named by GlobalDefines are deleted one key at a
        // time.
        if (Application.platform == RuntimePlatform.Android)
        {
            Singleton<AndroidDeviceInfo>.Instance.DeleteSaveFile();
        }
        else
        {
            // KeyChainに保存されているものを全て削除
            LocalStorage.DeleteKeyChainItem(GlobalDefines.UUID_KEY);
            LocalStorage.DeleteKeyChainItem(GlobalDefines.HOST_KEY);
            LocalStorage.DeleteKeyChainItem(GlobalDefines.TUTO_KEY);
            LocalStorage.DeleteKeyChainItem(GlobalDefines.USERID_KEY);
        }
    }

    /// <summary>
    /// Returns the identity to the SaveDataManager "not assigned" markers, both in PlayerPrefs and
    /// in the in-memory statics. It then saves and removes the stored keychain copies, so the next
    /// title scene starts without the old user.
    /// </summary>
    private void DeleteUserInfo()
    {
        // A PlayerPrefs key is overwritten only if it already exists. The in-memory field below it
        // is reset in every case.
        if (PlayerPrefs.HasKey("UUID") == true)
        {
            PlayerPrefs.SetString("UUID", SaveDataManager.UUID_NA);
        }

        SaveDataManager.m_UUID = SaveDataManager.UUID_NA;

        if (PlayerPrefs.HasKey("USERID") == true)
        {
            PlayerPrefs.SetString("USERID", SaveDataManager.USERID_NA);
        }

        SaveDataManager.m_UserID = SaveDataManager.USERID_NA;

        // Tutorial progress goes back to 0 in both places. A user who had reached any tutorial
        // step starts over at 0.
        if (PlayerPrefs.HasKey("TUTO") == true)
        {
            PlayerPrefs.SetInt("TUTO", 0);
        }

        SaveDataManager.m_Tutorial = 0;

        // Save is called only after all three fields hold their reset values. The keychain or
        // device file is cleared after that.
        SaveDataManager.Save();

        DeleteKeyChain();
    }

    /// <summary>
    /// Writes the server display name and its three URLs under fixed PlayerPrefs keys, then calls
    /// SaveDataManager.Save. The SERVER_* cases pass the game-data JSON URL as url_text and the
    /// same api URL for both url_http and url_https.
    /// </summary>
    private void SaveServerInfo(string sv_name, string url_text, string url_http, string url_https)
    {
        // The key names here are the contract with whatever reads the server settings. Renaming
        // one alone would split the stored values.
        PlayerPrefs.SetString("HOST_NAME", sv_name);
        PlayerPrefs.SetString("URL_TEXT", url_text);
        PlayerPrefs.SetString("URL_HTTP", url_http);
        PlayerPrefs.SetString("URL_HTTPS", url_https);

        SaveDataManager.Save();
    }

}
