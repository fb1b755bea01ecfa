/*
 * Holds the client's whole session state in static fields: the player profile, owned units and
 * accessories, friends, presents, helpers, the party being formed, battle and quest results, and
 * every master data table. Master tables arrive as JSON or MessagePack through SaveMasterData or
 * LoadMasterDB_fromMsgPack and are then searched linearly by the Get* lookups, several of which
 * index a table without a null check, so that table must be loaded first. Edits to the unit and
 * accessory lists end with SortUnit or SortAccessory, which rebuild separate sorted copies. Party
 * slots in m_UnitParty feed CreateBattleParty and the HP, recovery and attack totals, and
 * timestamps drive the freshness and login checks.
 */
using UnityEngine;

using System.Collections.Generic;


using MasterDataRTD;

using CommunicationRTD;

/// <summary>
/// Every member except GetTutorialFlags is static, so one copy of this state is shared by every
/// scene. Bulk resets happen through Clear, ListDataClear, ClearMasterData, ClearBattleResult,
/// QuestHierarchyClear and the Copy* methods that replace whole lists.
/// </summary>
public class ClientData

{

	public static bool isDownload = false;

	

    public static string m_UneiInfo = "[FF00FF]TEST[-]0001";

    /// <summary>
    /// The player's stored parties. GetUnitPrty, SetupLeader, CopyUnitData, PartyMemberCheck,
    /// DeleteUnit and DeleteUnits all read it without a null check, so it must be set before any of
    /// them runs. CreateDummyPartyInfo fills it only when it is still null.
    /// </summary>
    public  static PartyInfo				m_PartyInfo = null;
	/// <summary>
	/// Fetch times for each kind of server data. MinValue means the data has never been received.
	/// IsNeedLogin and the IsNewest* checks compare against MinValue, and Clear sets every one of
	/// these except m_PlayerLoginTime back to it.
	/// </summary>
	public static System.DateTime			m_PlayerLoginTime = System.DateTime.MinValue;
	public static System.DateTime			m_ComPlayerDataTime = System.DateTime.MinValue;
	public static System.DateTime			m_UnitDataTime = System.DateTime.MinValue;
	public static System.DateTime			m_FriendDataTime = System.DateTime.MinValue;
	public static System.DateTime			m_PresentDataTime = System.DateTime.MinValue;
	public static System.DateTime			m_HelperDataTime = System.DateTime.MinValue;
	public static AuthResult				m_AuthUserData = null;
	/// <summary>
	/// Starts as an empty object so its fields can be read before login. The ComPlayerData overload
	/// of CopyComPlayerData replaces this reference with the caller's object. The AuthResult
	/// overload instead writes fields into whatever object is already here.
	/// </summary>
	public static ComPlayerData				m_ComPlayerData = new ComPlayerData();
	public static LoginData					m_PlayerLogin = null;
	public static MasterDataRTD.UnitData	m_PlayerLeaderUnit = null;
	/// <summary>
	/// Holds the same unit objects as m_PlayerUnits, reordered by SortUnit according to the current
	/// sort kind. Because the two lists share references, an edit made to a unit through either
	/// list shows in both.
	/// </summary>
	public static List<MasterDataRTD.UnitData>	m_PlayerUnitsSort = null;
	/// <summary>
	/// Owned units in the order they were added or copied. The add and copy methods create it with
	/// room for 1400 entries on first use, and it stays null until then. GetUnitPrty,
	/// SetUnitMemberID and UpdatePlayerUnits read it without a null check.
	/// </summary>
	public static List<MasterDataRTD.UnitData>	m_PlayerUnits = null;
	/// <summary>
	/// CopyFriendData fills these three lists according to friend_status. The capacities are only
	/// initial sizes, not limits.
	/// </summary>
	public static List<FriendData>			m_Friends = new List<FriendData>(300);
	public static List<FriendData>			m_FriendsPost = new List<FriendData>(100);
	public static List<FriendData>			m_FriendsApply = new List<FriendData>(100);
	public static List<PresentData>			m_Presents = new List<PresentData>(200);
	/// <summary>
	/// CopyHelperData stores the caller's array here as it is, and ListDataClear sets it back to
	/// null.
	/// </summary>
	public static HelperData[]				m_Helpers = null;
	/// <summary>
	/// Party slots being edited or played. UpdateUnitParty fills five player slots, and
	/// CreateUnitPartyFromUnitList adds a sixth for a friend or helper. An empty slot is a null
	/// entry rather than a missing one, because SetUnitMemberID and the party calculations index
	/// the list by position.
	/// </summary>
	public static List<UnitParty>			m_UnitParty = new List<UnitParty>(6);
	public static bool 						m_Battling = false;
	public static SearchedFriend			m_SearchedFriend = null;

    public static UIAtlas m_IconAtlas1 = null;
    public static UIAtlas m_IconAtlas2 = null;
    
	public  static string					m_CreateUserTime;

    public static bool mb_UpdateMaster      = false;
    public static bool mb_RequestLogin      = false;
    public static bool mb_LoginTimestampCheck = true;

    public static List<MasterDataRTD.AccessoryData> m_PlayerAccessories = null;
    public static List<MasterDataRTD.AccessoryData> m_PlayerAcceSort = null;
    public static CharacterData[] m_BattleParty = null;
    /// <summary>
    /// One instance ID per party position; the array is sized by GlobalDefines.PartyMemberMax.
    /// </summary>
    public static ulong[] m_uBattleUnitInstanceIds = new ulong[GlobalDefines.PartyMemberMax];
    public static MasterDataRTD.QuestMaster m_SelectedQuest = null;
    public static MasterDataRTD.EnemyTableMaster m_EnemyTable = null;
    public static MasterDataRTD.EnemyArrangeTable m_EnemyArrange = null;
    public static bool m_StaminaHalf = false;
    public static bool m_DoubleMoney = false;
    public static bool m_DoubleExp = false;
    public static bool m_DoubleSoul = false;
    public static bool m_DoubleDrop = false;
    public static List<MasterDataRTD.UnitFlag> m_DiffUnitFavorite = new List<MasterDataRTD.UnitFlag>();
    public static List<ClientData.DropBooks> m_Books = null;
    /// <summary>
    /// Results of the current battle. ClearBattleResult resets the win flag, the drops and the exp,
    /// money and soul totals, and NowQuestResultSave copies them into a QuestResultData.
    /// </summary>
    public static bool m_BattleWin = false;
    public static uint m_GotExp = 0;
    public static uint m_GotMoney = 0;
    public static uint m_GotSoul = 0;
    public static int m_KillCount = 0;
    /// <summary>
    /// m_ChallengeState is searched by GetQuesutChallengeFlag, and m_ChallengeID is copied into
    /// each saved quest result.
    /// </summary>
    public static List<int> m_ChallengeID = null;
    public static QuestChallengeState[] m_ChallengeState = null;
    /// <summary>
    /// Floor progress and the per-floor results list. QuestHierarchyClear resets both, and
    /// NowQuestResultSave appends one entry to the list per call.
    /// </summary>
    public static bool m_QuestNextHierarchy = false;
    public static int m_QuestHierarchy = 0;
    public static List<ClientData.QuestResultData> m_QuestResult = null;
    public static List<ComPlayerDataQC> m_QuestResultPlayer = null;
    public static EnemyInfo[] m_LastGetEnemyInfo = null;
    public static int m_DeathDropCount = 0;
    public static uint m_QuestClearTalkID = 0;
    public static UITalkManager.TalkData m_TalkDataTemp = null;
    public static uint m_RequestTalkID = 0;
    public static uint m_RequestMapEventID = 0;

    /// <summary>
    /// AP value seen on the previous RecoverPlayerAP call. A lower value on the next call means AP
    /// was spent, and the recovery baseline is then rebuilt.
    /// </summary>
    public static int m_APRecoverCheckAP        = 0;
    /// <summary>
    /// The last server recovery time used to build the baseline, in Unix seconds. A larger
    /// action_point_recover from the server triggers a rebuild.
    /// </summary>
    public static double m_APRecoverSaverUpdate = 0;
    /// <summary>
    /// Unix second from which the next 300-second recovery step is counted.
    /// </summary>
    public static double m_APRecoverBaseSecond  = 0;
    /// <summary>
    /// Seconds until AP is full, counted down on every RecoverPlayerAP call and clamped at zero.
    /// </summary>
    public static double m_APRecoverRemainSecondAll = 0;
    /// <summary>
    /// Seconds until the next single point, which is the full countdown modulo 300.
    /// </summary>
    public static double m_APRecoverRemainSecond = 0;
    /// <summary>
    /// UTC time of the previous RecoverPlayerAP pass. The time elapsed since then is subtracted
    /// from the full-recovery countdown.
    /// </summary>
    public static System.DateTime m_APBeforeTime = System.DateTime.Now.ToUniversalTime();

    /// <summary>
    /// The tomorrow_timestamp that last made IsNeedLogin request a login. When the same value
    /// triggers again, mb_ReLoginTimeStamp is set. TimeStampLogin exposes it until the next
    /// IsNeedLogin call clears it.
    /// </summary>
    private static int m_PreTommorowTimeStamp   = 0;
    private static bool mb_ReLoginTimeStamp     = false;

    public static bool TimeStampLogin
    {
        get { return mb_ReLoginTimeStamp; }
    }

    /// <summary>
    /// Master tables, null until SaveMasterData or LoadMasterDB_fromMsgPack stores them.
    /// IsLoadedMasterDB tests exactly this null state.
    /// </summary>
    public static UnitMaster[]					m_UnitMaster = null;
	public static PartySkillMaster[]			m_PartySkillMaster = null;
	public static PartySkillRankMaster[]		m_PartySkillRankMaster = null;
	public static ActiveSkillMaster[]			m_ActiveSkillMaster = null;
	public static ActiveSkillRankMaster[]		m_ActiveSkillRankMaster = null;
	public static EnemyUnitMaster[]				m_EnemyUnitMaster = null;
	public static EnemyTableMaster[]			m_EnemyTableMaster = null;
	public static QuestMaster[]					m_QuestMaster = null;
	public static UserRankMaster[]				m_UserRankMaster = null;
	public static MonthlyLoginBonusMaster[]		m_MonthlyLoginBonusMaster = null;
	public static SequenceLoginBonusMaster[]	m_SequenceLoginBonusMaster = null;
	public static ShopProductMaster[]			m_ShopProductMaster = null;
	public static GlobalParamsMaster[]			m_GlobalParamsMaster = null;
	public static QuestChallengeMaster[]		m_QuestChallengeMaster = null;
	public static QuestChallengeRewardMaster[]	m_QuestChallengeRewardMaster = null;
	public static SpEventMaster[]				m_SpEventMaster = null;
	public static PanelSkillMaster[]			m_PanelSkillMaster = null;
	public static PanelSkillRankMaster[]		m_PanelSkillRankMaster = null;
	public static AccessoryMaster[]				m_AccessoryMaster = null;
	public static LimitSkillMaster[]			m_LimitSkillMaster = null;
	public static LimitSkillRankMaster[]		m_LimitSkillRankMaster = null;
	public static TalkDialogHeaderMaster[]		m_TalkDialogHeaderMaster = null;
	public static QuestAreaMaster[]				m_QuestAreaMaster = null;
	public static QuestFieldMaster[]			m_QuestFieldMaster = null;
	public static QuestWorldMaster[]			m_QuestWorldMaster = null;
	public static MapEventMaster[]				m_MapEventMaster = null;
	public static GachaItemMaster[]				m_GachaItemMaster = null;
	/// <summary>
	/// Both asset bundle tables use the same record type but are loaded under separate MASTERDB
	/// kinds.
	/// </summary>
	public static AssetBundleMaster[]			m_MainAssetBundleMaster = null;
	public static AssetBundleMaster[]			m_QuestAssetBundleMaster = null;
    /// <summary>
    /// Per-event counters. MapEventCountUp grows this array by one element for each new event ID,
    /// and ClearMasterData sets it back to null.
    /// </summary>
    public static MapEventCount[]               m_MapEventCount = null;

    /// <summary>
    /// Spirits tree tables. ClearMasterData does not null these, so they keep their last loaded
    /// contents after it runs.
    /// </summary>
    public static SpiritsTreeMaster[]           m_SpiritsTreeMaster = null;
    public static SpiritsNutsMaster[]           m_SpiritsNutsMaster = null;
    public static SpiritsNutsPositionMaster[]   m_SpiritsNutsPositionMaster = null;
    public static SpiritsAddMaster[]            m_SpiritsAddMaster = null;
    public static SpiritsCollectionMaster[]     m_SpiritsCollectionMaster = null;
    public static SpiritsActionMaster[]         m_SpiritsActionMaster = null;
    public static SpiritsPositionMaster[]       m_SpiritsPositionMaster = null;
    public static SpiritsParamMaster[]          m_SpiritsParamMaster = null;
    public static SpiritsNutsQueueMaster[]      m_SpiritsNutsQueueMaster = null;


    public static bool						sm_OpenedAccessory = false;

    /// <summary>
    /// Enemy data keyed by EnemyData.ID, rebuilt from m_EnemyUnitMaster whenever that table is
    /// loaded. Dictionary.Add throws on a repeated key, so the enemy table's IDs must be unique.
    /// </summary>
    public    static Dictionary<int, EnemyData>     m_Enemies = null;

    /// <summary>
    /// One MessagePack packer shared by every pack and unpack in this class.
    /// </summary>
    public static MsgPack.ObjectPacker sm_MsgPack = new MsgPack.ObjectPacker();

    public static bool						mb_AccessoryOpened = false;
	/// <summary>
	/// Current unit sort kind. SortUnit with E_SORT.MAX advances it to the next kind, and the add,
	/// delete and copy methods re-sort with it.
	/// </summary>
	public static E_SORT                    m_UnitSortKind     = E_SORT.DEFAULT;
    public static E_SORT                    m_FriendSortKind   = E_SORT.DEFAULT;

	/// <summary>
	/// Shared placeholder returned by GetUnitMasterRecord for ID -1. Its id is set back to -1 on
	/// each such call, but any other change a caller makes to it persists for every later caller.
	/// </summary>
	public static UnitMaster                dummyUnitMaster    = new UnitMaster();

    /// チャレンジの達成状態を取得する
    public static bool GetQuesutChallengeFlag(int challenge_ID)
    {
        // Scans the challenge states in order and lets the first entry with this ID decide: state
        // 1 counts as achieved and any other state as not. With no states loaded, or no entry for
        // the ID, the result is false.
        if (m_ChallengeState == null)
        {
            return false;
        }

        for (int i = 0; i < m_ChallengeState.Length; i++)
        {
            if (m_ChallengeState[i].challenge_id == challenge_ID)
            {
                if (m_ChallengeState[i].state == 1)
                {
                    return true;
                }
                return false;
            }
        }

        return false;
    }

    /// 編成中のキャラの個性でユニットマスターデータを取得する
    public	static PartySkillMaster GetPartySkillMaster(UnitMaster unitMaster, int level) {
		
		// Resolves a party skill in two steps: the unit's p_skill_id names a rank row, and that
		// row holds one skill ID for each ten-level band. m_PartySkillMaster is null-checked here,
		// but the rank table is read directly, so it must already be loaded. Any missing step
		// returns null.
		if (unitMaster == null) {
			
			return null;
			
		}
		
		if (unitMaster.p_skill_id == 0) {
			
			return null;
			
		}
		
		if(m_PartySkillMaster == null)
		{
			return null;
		}
		
		PartySkillRankMaster tmpPartySkillRank = null;
		
		// The first rank row with a matching id wins; later rows with the same id are never
		// examined.
		for (int i=0; i<m_PartySkillRankMaster.Length; i++) {
			
			if (m_PartySkillRankMaster[i].id == unitMaster.p_skill_id) {
				
				tmpPartySkillRank = m_PartySkillRankMaster[i];
				
				break;				
				
			}
			
		}
		
		if (tmpPartySkillRank == null) {
			
			return null;
			
		}
		
		int tmpId = 0;
		
		// The bands do not overlap, so at most one assignment runs. Example: level 37 takes
		// skill_30_39 and level 100 takes skill_100. A level of 0, a negative level or a level
		// above 100 leaves tmpId at 0 and produces null.
		if (1<= level && level <= 9)	{ tmpId = tmpPartySkillRank.skill_01_09;	}
		if (10<= level && level <= 19)	{ tmpId = tmpPartySkillRank.skill_10_19;	}
		if (20<= level && level <= 29)	{ tmpId = tmpPartySkillRank.skill_20_29;	}
		if (30<= level && level <= 39)	{ tmpId = tmpPartySkillRank.skill_30_39;	}
		if (40<= level && level <= 49)	{ tmpId = tmpPartySkillRank.skill_40_49;	}
		if (50<= level && level <= 59)	{ tmpId = tmpPartySkillRank.skill_50_59;	}
		if (60<= level && level <= 69)	{ tmpId = tmpPartySkillRank.skill_60_69;	}
		if (70<= level && level <= 79)	{ tmpId = tmpPartySkillRank.skill_70_79;	}
		if (80<= level && level <= 89)	{ tmpId = tmpPartySkillRank.skill_80_89;	}
		if (90<= level && level <= 99)	{ tmpId = tmpPartySkillRank.skill_90_99;	}
		if (level == 100)				{ tmpId = tmpPartySkillRank.skill_100;	}
		
		// A zero ID in the band means the unit has no party skill at this level.
		if (tmpId == 0) {
			
			return null;
			
		}
		
		// Returns the first skill row whose id equals the band's ID, or null when that ID is
		// absent from the table.
		for (int i=0; i<m_PartySkillMaster.Length; i++) {
			
			if (m_PartySkillMaster[i].id == tmpId) {
				
				return m_PartySkillMaster[i];
				
			}
			
		}
		
		return null;
		
	}
	
	/// アクティブスキルIDで、アクティブスキルマスターデータを取得する
	public	static ActiveSkillMaster GetActiveSkillMaster(int id) {
		
		// Zero stands for "no skill" and is never searched for. The active skill table is read
		// without a null check here, so callers need it loaded.
		if (id == 0) {
			
			return null;
			
		}

		for (int i=0; i<m_ActiveSkillMaster.Length; i++) {
			
			if (m_ActiveSkillMaster[i].id == id) {
				
				return m_ActiveSkillMaster[i];
				
			}
			
		}
		
		return null;
		
	}
	
	/// 編成中のキャラのアクティブスキルスキルでユニットマスターデータを取得する
	public	static ActiveSkillMaster GetActiveSkillMaster(UnitMaster unitMaster, int level) {
		
		// Same two-step resolution as GetPartySkillMaster, using a_skill_id and the active skill
		// rank table. It returns null at any missing step, and the rank table must already be
		// loaded.
		if (unitMaster == null) {

			return null;
			
		}
		
		if (unitMaster.a_skill_id == 0) {
			
			return null;
			
		}
		
		if(m_ActiveSkillMaster == null)
		{
			return null;			
		}
		
		ActiveSkillRankMaster tmpActiveSkillRank = null;
		
		for (int i=0; i<m_ActiveSkillRankMaster.Length; i++) {
			
			if (m_ActiveSkillRankMaster[i].id == unitMaster.a_skill_id) {
				
				tmpActiveSkillRank = m_ActiveSkillRankMaster[i];
				
				break;				
				
			}
			
		}
		
		if (tmpActiveSkillRank == null) {
			
			return null;
			
		}
		
		int tmpId = 0;
		
		// Example: level 12 picks skill_10_19. If that field is 0, the method returns null at the
		// check below.
		if (1<= level && level <= 9)	{ tmpId = tmpActiveSkillRank.skill_01_09;	}
		if (10<= level && level <= 19)	{ tmpId = tmpActiveSkillRank.skill_10_19;	}
		if (20<= level && level <= 29)	{ tmpId = tmpActiveSkillRank.skill_20_29;	}
		if (30<= level && level <= 39)	{ tmpId = tmpActiveSkillRank.skill_30_39;	}
		if (40<= level && level <= 49)	{ tmpId = tmpActiveSkillRank.skill_40_49;	}
		if (50<= level && level <= 59)	{ tmpId = tmpActiveSkillRank.skill_50_59;	}
		if (60<= level && level <= 69)	{ tmpId = tmpActiveSkillRank.skill_60_69;	}
		if (70<= level && level <= 79)	{ tmpId = tmpActiveSkillRank.skill_70_79;	}
		if (80<= level && level <= 89)	{ tmpId = tmpActiveSkillRank.skill_80_89;	}
		if (90<= level && level <= 99)	{ tmpId = tmpActiveSkillRank.skill_90_99;	}
		if (level == 100)				{ tmpId = tmpActiveSkillRank.skill_100;	}
		
		if (tmpId == 0) {
			
			return null;
			
		}
		
		for (int i=0; i<m_ActiveSkillMaster.Length; i++) {
			
			if (m_ActiveSkillMaster[i].id == tmpId) {
				
				return m_ActiveSkillMaster[i];
				
			}
			
		}
		
		return null;

	}
	
	/// <summary>
	/// Answers at what level the active skill appears when the unit has none at its current level.
	/// It returns 0 when the current band already has a skill, or when the unit, its skill ID or
	/// its rank row is missing. Otherwise it returns the lower bound of the lowest band, from 10
	/// upward, whose ID is nonzero, or 0 when no band has one. The rank table is read without a
	/// null check.
	/// </summary>
	public static int GetActiveSkillMasterLevel(UnitMaster unitMaster, int level)
	{
		if (unitMaster == null) {
			return 0;
		}
		
		if (unitMaster.a_skill_id == 0) {
			return 0;
		}
		
		ActiveSkillRankMaster tmpActiveSkillRank = null;
		
		for (int i=0; i<m_ActiveSkillRankMaster.Length; i++) {
			
			if (m_ActiveSkillRankMaster[i].id == unitMaster.a_skill_id) {
				
				tmpActiveSkillRank = m_ActiveSkillRankMaster[i];
				
				break;				
				
			}
			
		}
		
		if (tmpActiveSkillRank == null) {
			return 0;
		}
		
		int tmpId = 0;
		
		if (1<= level && level <= 9)	{ tmpId = tmpActiveSkillRank.skill_01_09;	}
		if (10<= level && level <= 19)	{ tmpId = tmpActiveSkillRank.skill_10_19;	}
		if (20<= level && level <= 29)	{ tmpId = tmpActiveSkillRank.skill_20_29;	}
		if (30<= level && level <= 39)	{ tmpId = tmpActiveSkillRank.skill_30_39;	}
		if (40<= level && level <= 49)	{ tmpId = tmpActiveSkillRank.skill_40_49;	}
		if (50<= level && level <= 59)	{ tmpId = tmpActiveSkillRank.skill_50_59;	}
		if (60<= level && level <= 69)	{ tmpId = tmpActiveSkillRank.skill_60_69;	}
		if (70<= level && level <= 79)	{ tmpId = tmpActiveSkillRank.skill_70_79;	}
		if (80<= level && level <= 89)	{ tmpId = tmpActiveSkillRank.skill_80_89;	}
		if (90<= level && level <= 99)	{ tmpId = tmpActiveSkillRank.skill_90_99;	}
		if (level == 100)				{ tmpId = tmpActiveSkillRank.skill_100;		}

		// A nonzero ID means a skill already exists at the current level, so there is no level to
		// report.
		if( tmpId != 0 )
		{
			return 0;
		}
		
		int offLevel = 0;
		
		// skill_01_09 is never looked at here, and the chain starts at the lowest band whatever
		// the current level is. Example: a unit at level 3 whose skill_01_09 is 0 but whose
		// skill_10_19 is set gets 10.
		if( tmpActiveSkillRank.skill_10_19 != 0 )	{ offLevel = 10;}
		else if( tmpActiveSkillRank.skill_20_29 != 0 )	{ offLevel = 20;}
		else if( tmpActiveSkillRank.skill_30_39 != 0 )	{ offLevel = 30;}
		else if( tmpActiveSkillRank.skill_40_49 != 0 )	{ offLevel = 40;}
		else if( tmpActiveSkillRank.skill_50_59 != 0 )	{ offLevel = 50;}
		else if( tmpActiveSkillRank.skill_60_69 != 0 )	{ offLevel = 60;}
		else if( tmpActiveSkillRank.skill_70_79 != 0 )	{ offLevel = 70;}
		else if( tmpActiveSkillRank.skill_80_89 != 0 )	{ offLevel = 80;}
		else if( tmpActiveSkillRank.skill_90_99 != 0 )	{ offLevel = 90;}
		else if( tmpActiveSkillRank.skill_100 != 0 )		{ offLevel = 100;}
		
		return offLevel;
	}
	
	/// <summary>
	/// Same rule as GetActiveSkillMasterLevel, applied to p_skill_id and the party skill rank
	/// table. The result is 0 when a skill exists at this level or data is missing; otherwise it is
	/// the lower bound of the lowest nonzero band from 10 upward.
	/// </summary>
	public static int GetPartySkillMasterLevel(UnitMaster unitMaster, int level)
	{
		if (unitMaster == null) {
			return 0;
		}
		
		if (unitMaster.p_skill_id == 0) {
			return 0;
		}
		
		PartySkillRankMaster tmpPartySkillRank = null;
		
		for (int i=0; i<m_PartySkillRankMaster.Length; i++) {
			
			if (m_PartySkillRankMaster[i].id == unitMaster.p_skill_id) {
				
				tmpPartySkillRank = m_PartySkillRankMaster[i];
				
				break;				
				
			}
			
		}
		
		if (tmpPartySkillRank == null) {
			return 0;
		}
		
		int tmpId = 0;
		
		if (1<= level && level <= 9)	{ tmpId = tmpPartySkillRank.skill_01_09;	}
		if (10<= level && level <= 19)	{ tmpId = tmpPartySkillRank.skill_10_19;	}
		if (20<= level && level <= 29)	{ tmpId = tmpPartySkillRank.skill_20_29;	}
		if (30<= level && level <= 39)	{ tmpId = tmpPartySkillRank.skill_30_39;	}
		if (40<= level && level <= 49)	{ tmpId = tmpPartySkillRank.skill_40_49;	}
		if (50<= level && level <= 59)	{ tmpId = tmpPartySkillRank.skill_50_59;	}
		if (60<= level && level <= 69)	{ tmpId = tmpPartySkillRank.skill_60_69;	}
		if (70<= level && level <= 79)	{ tmpId = tmpPartySkillRank.skill_70_79;	}
		if (80<= level && level <= 89)	{ tmpId = tmpPartySkillRank.skill_80_89;	}
		if (90<= level && level <= 99)	{ tmpId = tmpPartySkillRank.skill_90_99;	}
		if (level == 100)				{ tmpId = tmpPartySkillRank.skill_100;		}
		
		if( tmpId != 0 )
		{
			return 0;
		}
		
		int offLevel = 0;

		// Example: a level 50 unit whose skill_50_59 is 0 but whose skill_30_39 is set gets 30,
		// because the chain does not start from the unit's own band.
		if( tmpPartySkillRank.skill_10_19 != 0 )	{ offLevel = 10;}
		else if( tmpPartySkillRank.skill_20_29 != 0 )	{ offLevel = 20;}
		else if( tmpPartySkillRank.skill_30_39 != 0 )	{ offLevel = 30;}
		else if( tmpPartySkillRank.skill_40_49 != 0 )	{ offLevel = 40;}
		else if( tmpPartySkillRank.skill_50_59 != 0 )	{ offLevel = 50;}
		else if( tmpPartySkillRank.skill_60_69 != 0 )	{ offLevel = 60;}
		else if( tmpPartySkillRank.skill_70_79 != 0 )	{ offLevel = 70;}
		else if( tmpPartySkillRank.skill_80_89 != 0 )	{ offLevel = 80;}
		else if( tmpPartySkillRank.skill_90_99 != 0 )	{ offLevel = 90;}
		else if( tmpPartySkillRank.skill_100 != 0 )		{ offLevel = 100;}

		return offLevel;
	}

    /// 編成中のキャラのパネルスキルレベルを取得する
    public static int GetPanelSkillMasterLevel(UnitMaster unitMaster, int level)
    {
        // Same level rule as GetActiveSkillMasterLevel, applied to panel_skill_id and the panel
        // skill rank table, which is read without a null check.
        if (unitMaster == null)
        {
            return 0;
        }

        if (unitMaster.panel_skill_id == 0)
        {
            return 0;
        }

        PanelSkillRankMaster tmpPanelSkillRank = null;

        for (int i = 0; i < m_PanelSkillRankMaster.Length; i++)
        {

            if (m_PanelSkillRankMaster[i].id == unitMaster.panel_skill_id)
            {

                tmpPanelSkillRank = m_PanelSkillRankMaster[i];

                break;

            }

        }

        if (tmpPanelSkillRank == null)
        {
            return 0;
        }

        int tmpId = 0;

        if (1 <= level && level <= 9) { tmpId = tmpPanelSkillRank.skill_01_09; }
        if (10 <= level && level <= 19) { tmpId = tmpPanelSkillRank.skill_10_19; }
        if (20 <= level && level <= 29) { tmpId = tmpPanelSkillRank.skill_20_29; }
        if (30 <= level && level <= 39) { tmpId = tmpPanelSkillRank.skill_30_39; }
        if (40 <= level && level <= 49) { tmpId = tmpPanelSkillRank.skill_40_49; }
        if (50 <= level && level <= 59) { tmpId = tmpPanelSkillRank.skill_50_59; }
        if (60 <= level && level <= 69) { tmpId = tmpPanelSkillRank.skill_60_69; }
        if (70 <= level && level <= 79) { tmpId = tmpPanelSkillRank.skill_70_79; }
        if (80 <= level && level <= 89) { tmpId = tmpPanelSkillRank.skill_80_89; }
        if (90 <= level && level <= 99) { tmpId = tmpPanelSkillRank.skill_90_99; }
        if (level == 100) { tmpId = tmpPanelSkillRank.skill_100; }

        if (tmpId != 0)
        {
            return 0;
        }

        int offLevel = 0;

        // Example: a rank row with only skill_100 set, for a unit at level 40. tmpId is 0 and
        // every field before skill_100 is 0, so the result is 100.
        if (tmpPanelSkillRank.skill_10_19 != 0) { offLevel = 10; }
        else if (tmpPanelSkillRank.skill_20_29 != 0) { offLevel = 20; }
        else if (tmpPanelSkillRank.skill_30_39 != 0) { offLevel = 30; }
        else if (tmpPanelSkillRank.skill_40_49 != 0) { offLevel = 40; }
        else if (tmpPanelSkillRank.skill_50_59 != 0) { offLevel = 50; }
        else if (tmpPanelSkillRank.skill_60_69 != 0) { offLevel = 60; }
        else if (tmpPanelSkillRank.skill_70_79 != 0) { offLevel = 70; }
        else if (tmpPanelSkillRank.skill_80_89 != 0) { offLevel = 80; }
        else if (tmpPanelSkillRank.skill_90_99 != 0) { offLevel = 90; }
        else if (tmpPanelSkillRank.skill_100 != 0) { offLevel = 100; }

        return offLevel;
    }

    /// 編成中のキャラのパネルスキルスキルでユニットマスターデータを取得する
    public static PanelSkillMaster GetPanelSkillMaster(UnitMaster unitMaster, int level)
    {
        // Same two-step resolution as GetPartySkillMaster, using panel_skill_id, the panel skill
        // rank table and the panel skill table. It returns null when the unit, its skill ID, the
        // skill table, the rank row or the band's ID is missing.
        if (unitMaster == null)
        {
            return null;
        }

        if (unitMaster.panel_skill_id == 0)
        {
            return null;
        }

        if (m_PanelSkillMaster == null)
        {
            return null;
        }

        PanelSkillRankMaster tmpPanelSkillRank = null;

        for (int i = 0; i < m_PanelSkillRankMaster.Length; i++)
        {

            if (m_PanelSkillRankMaster[i].id == unitMaster.panel_skill_id)
            {

                tmpPanelSkillRank = m_PanelSkillRankMaster[i];

                break;

            }

        }

        if (tmpPanelSkillRank == null)
        {

            return null;

        }

        int tmpId = 0;

        if (1 <= level && level <= 9) { tmpId = tmpPanelSkillRank.skill_01_09; }
        if (10 <= level && level <= 19) { tmpId = tmpPanelSkillRank.skill_10_19; }
        if (20 <= level && level <= 29) { tmpId = tmpPanelSkillRank.skill_20_29; }
        if (30 <= level && level <= 39) { tmpId = tmpPanelSkillRank.skill_30_39; }
        if (40 <= level && level <= 49) { tmpId = tmpPanelSkillRank.skill_40_49; }
        if (50 <= level && level <= 59) { tmpId = tmpPanelSkillRank.skill_50_59; }
        if (60 <= level && level <= 69) { tmpId = tmpPanelSkillRank.skill_60_69; }
        if (70 <= level && level <= 79) { tmpId = tmpPanelSkillRank.skill_70_79; }
        if (80 <= level && level <= 89) { tmpId = tmpPanelSkillRank.skill_80_89; }
        if (90 <= level && level <= 99) { tmpId = tmpPanelSkillRank.skill_90_99; }
        if (level == 100) { tmpId = tmpPanelSkillRank.skill_100; }

        // A zero band ID means no panel skill at this level.
        if (tmpId == 0)
        {

            return null;

        }

        for (int i = 0; i < m_PanelSkillMaster.Length; i++)
        {

            if (m_PanelSkillMaster[i].id == tmpId)
            {

                return m_PanelSkillMaster[i];

            }

        }

        return null;

    }

    /// 現レベルのリミットスキルレベルを取得する
    public static int GetLimitSkillMasterLevel(UnitMaster unitMaster, int level)
    {
        // Same level rule as GetActiveSkillMasterLevel, applied to limit_skill_id. The local holds
        // a LimitSkillRankMaster despite its name.
        if (unitMaster == null)
        {
            return 0;
        }

        if (unitMaster.limit_skill_id == 0)
        {
            return 0;
        }

        LimitSkillRankMaster tmpPanelSkillRank = null;

        for (int i = 0; i < m_LimitSkillRankMaster.Length; i++)
        {

            if (m_LimitSkillRankMaster[i].id == unitMaster.limit_skill_id)
            {

                tmpPanelSkillRank = m_LimitSkillRankMaster[i];

                break;

            }

        }

        if (tmpPanelSkillRank == null)
        {
            return 0;
        }

        int tmpId = 0;

        if (1 <= level && level <= 9) { tmpId = tmpPanelSkillRank.skill_01_09; }
        if (10 <= level && level <= 19) { tmpId = tmpPanelSkillRank.skill_10_19; }
        if (20 <= level && level <= 29) { tmpId = tmpPanelSkillRank.skill_20_29; }
        if (30 <= level && level <= 39) { tmpId = tmpPanelSkillRank.skill_30_39; }
        if (40 <= level && level <= 49) { tmpId = tmpPanelSkillRank.skill_40_49; }
        if (50 <= level && level <= 59) { tmpId = tmpPanelSkillRank.skill_50_59; }
        if (60 <= level && level <= 69) { tmpId = tmpPanelSkillRank.skill_60_69; }
        if (70 <= level && level <= 79) { tmpId = tmpPanelSkillRank.skill_70_79; }
        if (80 <= level && level <= 89) { tmpId = tmpPanelSkillRank.skill_80_89; }
        if (90 <= level && level <= 99) { tmpId = tmpPanelSkillRank.skill_90_99; }
        if (level == 100) { tmpId = tmpPanelSkillRank.skill_100; }

        if (tmpId != 0)
        {
            return 0;
        }

        int offLevel = 0;

        // Example: a level 25 unit whose skill_20_29 is 0, with skill_10_19 also 0 and skill_40_49
        // set, gets 40.
        if (tmpPanelSkillRank.skill_10_19 != 0) { offLevel = 10; }
        else if (tmpPanelSkillRank.skill_20_29 != 0) { offLevel = 20; }
        else if (tmpPanelSkillRank.skill_30_39 != 0) { offLevel = 30; }
        else if (tmpPanelSkillRank.skill_40_49 != 0) { offLevel = 40; }
        else if (tmpPanelSkillRank.skill_50_59 != 0) { offLevel = 50; }
        else if (tmpPanelSkillRank.skill_60_69 != 0) { offLevel = 60; }
        else if (tmpPanelSkillRank.skill_70_79 != 0) { offLevel = 70; }
        else if (tmpPanelSkillRank.skill_80_89 != 0) { offLevel = 80; }
        else if (tmpPanelSkillRank.skill_90_99 != 0) { offLevel = 90; }
        else if (tmpPanelSkillRank.skill_100 != 0) { offLevel = 100; }

        return offLevel;
    }

    /// 編成中のキャラのリミットスキルでユニットマスターデータを取得する
    public static LimitSkillMaster GetLimitSkillMaster(UnitMaster unitMaster, int level)
    {

        // Same two-step resolution as GetPartySkillMaster, using limit_skill_id, the limit skill
        // rank table and the limit skill table.
        if (unitMaster == null)
        {

            return null;

        }

        if (unitMaster.limit_skill_id == 0)
        {

            return null;

        }

        if (m_LimitSkillMaster == null)
        {
            return null;
        }

        LimitSkillRankMaster tmpPanelSkillRank = null;

        for (int i = 0; i < m_LimitSkillRankMaster.Length; i++)
        {

            if (m_LimitSkillRankMaster[i].id == unitMaster.limit_skill_id)
            {

                tmpPanelSkillRank = m_LimitSkillRankMaster[i];

                break;

            }

        }

        if (tmpPanelSkillRank == null)
        {

            return null;

        }

        int tmpId = 0;

        // Example: level 9 takes skill_01_09 and level 10 takes skill_10_19.
        if (1 <= level && level <= 9) { tmpId = tmpPanelSkillRank.skill_01_09; }
        if (10 <= level && level <= 19) { tmpId = tmpPanelSkillRank.skill_10_19; }
        if (20 <= level && level <= 29) { tmpId = tmpPanelSkillRank.skill_20_29; }
        if (30 <= level && level <= 39) { tmpId = tmpPanelSkillRank.skill_30_39; }
        if (40 <= level && level <= 49) { tmpId = tmpPanelSkillRank.skill_40_49; }
        if (50 <= level && level <= 59) { tmpId = tmpPanelSkillRank.skill_50_59; }
        if (60 <= level && level <= 69) { tmpId = tmpPanelSkillRank.skill_60_69; }
        if (70 <= level && level <= 79) { tmpId = tmpPanelSkillRank.skill_70_79; }
        if (80 <= level && level <= 89) { tmpId = tmpPanelSkillRank.skill_80_89; }
        if (90 <= level && level <= 99) { tmpId = tmpPanelSkillRank.skill_90_99; }
        if (level == 100) { tmpId = tmpPanelSkillRank.skill_100; }

        if (tmpId == 0)
        {

            return null;

        }

        for (int i = 0; i < m_LimitSkillMaster.Length; i++)
        {

            if (m_LimitSkillMaster[i].id == tmpId)
            {

                return m_LimitSkillMaster[i];

            }

        }

        return null;

    }

    /// リミットスキルレベルとスキルINDEXで、アクティブスキルを取得する
    public static ActiveSkillMaster GetActiveSkillMaster(LimitSkillMaster lsMaster, LimitSkillManager.SkillIndex skillIndex)
    {
        // Picks one of the limit skill's three active skill IDs by index and looks it up in the
        // active skill table. lsMaster must be non-null. An index outside Skill0 to Skill2 gives
        // ID 0, and a missing active skill table gives null.
        ActiveSkillMaster activeSkillMaster = null;

        int tmpId = 0;

        // リミットスキルレベルに応じて、アクティブスキルIDを取得
        switch (skillIndex)
        {
            case LimitSkillManager.SkillIndex.Skill0:
                tmpId = lsMaster.skill_id_00;       // 召喚スキル
                break;
            case LimitSkillManager.SkillIndex.Skill1:
                tmpId = lsMaster.skill_id_01;       // 発動スキル
                break;
            case LimitSkillManager.SkillIndex.Skill2:
                tmpId = lsMaster.skill_id_02;       // 効果スキル
                break;
            default:
                tmpId = 0;
                break;
        }

        // Returns the first row whose id matches, or null when no row matches.
        if (null != m_ActiveSkillMaster)
        {
            for (int i = 0; i < m_ActiveSkillMaster.Length; i++)
            {
                if (m_ActiveSkillMaster[i].id == tmpId)
                {
                    activeSkillMaster = m_ActiveSkillMaster[i];
                    break;
                }
            }
        }

        return activeSkillMaster;
    }

	/// 各タイマーのリセット
	public	static void Clear() {
		
		// Resets the fetch times of player data, units, friends, presents and helpers. IsNeedLogin
		// and all the IsNewest* checks then report the data as missing. The login time itself is
		// kept.
		m_ComPlayerDataTime = System.DateTime.MinValue;
		m_UnitDataTime = System.DateTime.MinValue;
		m_FriendDataTime = System.DateTime.MinValue;
		m_PresentDataTime = System.DateTime.MinValue;
		m_HelperDataTime = System.DateTime.MinValue;
		
	}
	
	/// リストデータの初期化
	public	static void ListDataClear() {
		
		// The lists are emptied in place, so any code holding a reference to them sees them empty.
		// The helper array is dropped instead. Each timestamp goes back to MinValue so
		// IsNewestFriends, IsNewestPresents and IsNewestHelpers report stale data.
		m_Friends.Clear();
		m_FriendsPost.Clear();
		m_FriendsApply.Clear();
		m_FriendDataTime = System.DateTime.MinValue;
		m_Presents.Clear();
		m_PresentDataTime = System.DateTime.MinValue;
		m_Helpers = null;
		m_HelperDataTime = System.DateTime.MinValue;
		
	}
	
	/// マスターデータクリア
	public	static void ClearMasterData() {
		
		// Nulls the listed tables so IsLoadedMasterDB reports them as not loaded. m_Enemies and
		// the Spirits tables are left as they are.
		m_UnitMaster = null;
		m_PartySkillMaster = null;
		m_PartySkillRankMaster = null;
		m_ActiveSkillMaster = null;
		m_ActiveSkillRankMaster = null;
		m_EnemyUnitMaster = null;
		m_EnemyTableMaster= null;
		m_QuestMaster = null;
		m_UserRankMaster = null;
		m_MonthlyLoginBonusMaster = null;
		m_SequenceLoginBonusMaster = null;
		m_ShopProductMaster = null;
		m_GlobalParamsMaster = null;
		m_QuestChallengeMaster = null;
		m_QuestChallengeRewardMaster = null;
		m_SpEventMaster = null;
		m_PanelSkillMaster = null;
		m_PanelSkillRankMaster = null;
		m_AccessoryMaster = null;
		m_LimitSkillMaster = null;
		m_LimitSkillRankMaster = null;
		m_TalkDialogHeaderMaster = null;
		m_QuestAreaMaster = null;
		m_QuestFieldMaster = null;
		m_QuestWorldMaster = null;
		m_MapEventMaster = null;
		m_MapEventCount = null;
		m_GachaItemMaster = null;
		m_MainAssetBundleMaster = null;
		m_QuestAssetBundleMaster = null;
	}
	
	/// マスターDBのロード状態を調べる
	public	static bool IsLoadedMasterDB(MASTERDB kind) {
		
		// Both shop product kinds map to the single m_ShopProductMaster field, so either kind
		// reports loaded once one of them has been stored. An unlisted kind logs an error and
		// returns false.
		bool result = false;
		
		switch (kind) {
			
		case MASTERDB.UNIT_MASTER:  result = (m_UnitMaster != null);break;
		case MASTERDB.PARTY_SKILL_MASTER:  result = (m_PartySkillMaster != null);break;
		case MASTERDB.PARTY_SKILL_RANK_MASTER:  result = (m_PartySkillRankMaster != null);break;
		case MASTERDB.ACTIVE_SKILL_MASTER:  result = (m_ActiveSkillMaster != null);break;
		case MASTERDB.ACTIVE_SKILL_RANK_MASTER:  result = (m_ActiveSkillRankMaster != null);break;
		case MASTERDB.ENEMY_UNIT_MASTER:  result = (m_EnemyUnitMaster != null);break;
		case MASTERDB.PANEL_SKILL_MASTER:  result = (m_PanelSkillMaster != null);break;
		case MASTERDB.PANEL_SKILL_RANK_MASTER:  result = (m_PanelSkillRankMaster != null);break;
		case MASTERDB.ACCESSORY_MASTER:  result = (m_AccessoryMaster != null);break;
		case MASTERDB.TALK_DIALOG_MASTER: result = (null != m_TalkDialogHeaderMaster); break;
		
		case MASTERDB.QUEST_MASTER:  result = (m_QuestMaster != null);break;
			
		case MASTERDB.USER_RANK_MASTER:  result = (m_UserRankMaster != null);break;
		case MASTERDB.LOGIN_BONUS_MASTER:  result = (m_MonthlyLoginBonusMaster != null);break;
		case MASTERDB.SEQUENCE_LOGIN_BONUS_MASTER:  result = (m_SequenceLoginBonusMaster != null);break;
		case MASTERDB.SHOP_PRODUCT_MASTER:  result = (m_ShopProductMaster != null);break;
		case MASTERDB.SHOP_PRODUCT_MASTER_ANDROID:  result = (m_ShopProductMaster != null);break;
		case MASTERDB.GLOBAL_PARAM_MASTER:  result = (m_GlobalParamsMaster != null);break;
		case MASTERDB.QUEST_CHALLENGE_MASTER:  result = (m_QuestChallengeMaster != null);break;
		case MASTERDB.QUEST_CHALLENGE_REWARD_MASTER:  result = (m_QuestChallengeRewardMaster != null);break;
		case MASTERDB.SP_EVENT_MASTER:  result = (m_SpEventMaster != null);break;
		case MASTERDB.LIMIT_SKILL_MASTER:  result = (m_LimitSkillMaster != null);break;
		case MASTERDB.LIMIT_SKILL_RANK_MASTER:  result = (m_LimitSkillRankMaster != null);break;
		case MASTERDB.QUEST_AREA_MASTER:  result = (null != m_QuestAreaMaster);break;
		case MASTERDB.QUEST_FIELD_MASTER:  result = (null != m_QuestFieldMaster);break;
		case MASTERDB.QUEST_WORLD_MASTER:  result = (null != m_QuestWorldMaster);break;
		case MASTERDB.MAP_EVENT_MASTER:  result = (null != m_MapEventMaster);break;
		case MASTERDB.GACHA_ITEM_MASTER:  result = (null != m_GachaItemMaster);break;
		case MASTERDB.MAIN_ASSET_BUNDLE_MASTER:  result = (null != m_MainAssetBundleMaster);break;
		case MASTERDB.QUEST_ASSET_BUNDLE_MASTER:  result = (null != m_QuestAssetBundleMaster);break;
        case MASTERDB.SPIRITS_TREE: result = (null != m_SpiritsTreeMaster);break;
        case MASTERDB.SPIRITS_TREE_NUTS: result = (null != m_SpiritsNutsMaster);break;
        case MASTERDB.SPIRITS_TREE_NUTS_POS: result = (null != m_SpiritsNutsPositionMaster);break;
        case MASTERDB.SPIRITS_TREE_ADD: result = (null != m_SpiritsAddMaster);break;
        case MASTERDB.SPIRITS_TREE_COLLECTION: result = (null != m_SpiritsCollectionMaster);break;
        case MASTERDB.SPIRITS_TREE_ACTION: result = (null != m_SpiritsActionMaster);break;
        case MASTERDB.SPIRITS_TREE_CHIBI_POS: result = (null != m_SpiritsPositionMaster);break;
        case MASTERDB.SPIRITS_TREE_PARAM: result = (null != m_SpiritsParamMaster);break;
        case MASTERDB.SPIRITS_TREE_NUTS_QUEUE: result = (null != m_SpiritsNutsQueueMaster);break;
        default:  Debug.LogError(">Undefined MAsterData.");break;
			
		}

		return result;
		
	}
	
	//システム日時
	public	static System.DateTime GetNowTime() {
        // This is the device's local clock, not server time. The freshness checks for friends,
        // presents and helpers measure age against it.
        return System.DateTime.Now;           //端末の時間を返す
    }

	//システム日時
	public	static System.DayOfWeek GetNowDayOfWeek() {
		// Day of the week of the server's login time, not of the device clock.
		return GetLoginTime().DayOfWeek;
	}

	//システム日時
	public static System.DateTime GetNowTimeUTC() {
		return System.DateTime.UtcNow;
	}

	/// Loginで受け取ったサーバ時刻を返す
	public static System.DateTime GetLoginTime() {

		// Parses the server's local date string from the login data, or the user creation time
		// before login. DateTime.Parse uses the current culture and throws on a null or unreadable
		// string, so the source chosen must hold a valid date.
		System.DateTime nowTime;
		
		if (m_PlayerLogin != null) {
			
			nowTime = System.DateTime.Parse(m_PlayerLogin.sv_local_now_date);
			
		}
		else {
			
			nowTime = System.DateTime.Parse(m_CreateUserTime);
			
		}

		return nowTime;
		
	}
	
	/// サーバ時刻にStartUpからの誤差を足したシステム時刻を返す
	public static System.DateTime GetNowTime_from_Login() {
		
		// Estimates the current server time: the login time plus the whole seconds since app
		// start, minus the seconds ComManager reports from GetPassedSecond_from_AppStart. Example:
		// login time 12:00:00, realtimeSinceStartup 160.7 truncated to 160, and a ComManager value
		// of 100 give 12:01:00. Without a ComManager instance the full time since start is added.
		System.DateTime nowTime = GetLoginTime();
		
		int offsetSec = (int)Time.realtimeSinceStartup;
		if( Singleton<ComManager>.Instance != null )
		{
			offsetSec -= Singleton<ComManager>.Instance.GetPassedSecond_from_AppStart();
		}
		
		nowTime = nowTime.AddSeconds((double)offsetSec);
		
		return nowTime;
		
	}
	
	/// プレイヤーユニットに追加
	public	static void AddUnits(UnitInfo[] units) {

		// Builds UnitData records from server UnitInfo entries and appends them. Null entries, and
		// entries whose unit ID has no master record, are skipped before anything is stored. Each
		// kept unit gets a New flag, is added to the login collection data when logged in, and
		// unlocks its library entry. The flags are saved and the list re-sorted once, after the
		// loop.
		if (m_PlayerUnits == null) {
			
			m_PlayerUnits = new List<MasterDataRTD.UnitData>(1400);
			
		}

        for (int i = 0; i < units.Length; i++)
        {
            if (units[i] == null)
            {
                continue;
            }

            MasterDataRTD.UnitData tmpData = new MasterDataRTD.UnitData();

            tmpData.instance_id = units[i].instance_id;
            tmpData.user_id     = m_ComPlayerData.user_id;
            tmpData.unit_id     = units[i].unit_id;
            tmpData.member_id   = units[i].member_id;
            tmpData.level       = units[i].level;
            tmpData.total_exp   = units[i].exp;
            tmpData.bonus_limit = units[i].bonus_limit;
            tmpData.bonus_life  = units[i].bonus_life;
            tmpData.bonus_attack = units[i].bonus_attack;
            tmpData.bonus_heal = units[i].bonus_heal;
            tmpData.attribute_exp = units[i].attribute_exp;

            tmpData.SetMasterRecord();

            // SetMasterRecord leaves master null when the unit cannot be resolved. Such a unit is
            // neither stored nor flagged.
            if (tmpData.master == null)
            {
                continue;
            }

            m_PlayerUnits.Add(tmpData);

            //初めて取得したユニットはNewマーク付ける
            UnitFlag newFlag = new UnitFlag(units[i].instance_id, true);
            SaveDataManager.m_PlayerUnitNewFlag.Add(newFlag);
            
            if (m_PlayerLogin != null)
            {
                // The (byte) cast keeps only the low 8 bits of the level.
                m_PlayerLogin.AddCollectData((uint)tmpData.unit_id, (byte)tmpData.level);
            }
            //図鑑開放
            SaveDataManager.OpenUnitLibraryUnlock(tmpData.master.flag_no);
        }

        SaveDataManager.SavePlayerUnitNewFlag();
        SortUnit(m_UnitSortKind);
    }

	/// プレイヤーユニットに追加
	public static MasterDataRTD.UnitData AddUnit(UnitInfo info) {
		
		// Single-unit form of AddUnits that also returns the stored record. Its master record is
		// used for the library unlock, so the unit ID must exist in the unit master. The New flag
		// is saved on every call.
		if (info == null) {

			return null;
			
		}
		
		if (m_PlayerUnits == null) {
			
			m_PlayerUnits = new List<MasterDataRTD.UnitData>(1400);
			
		}

        MasterDataRTD.UnitData addUnit = new MasterDataRTD.UnitData();
        addUnit.instance_id = info.instance_id;
        addUnit.user_id     = m_ComPlayerData.user_id;
        addUnit.unit_id     = info.unit_id;
        addUnit.member_id   = info.member_id;
        addUnit.level       = info.level;
        addUnit.total_exp   = info.exp;
        addUnit.bonus_limit = info.bonus_limit;
        addUnit.bonus_life  = info.bonus_life;
        addUnit.bonus_attack = info.bonus_attack;
        addUnit.bonus_heal = info.bonus_heal;
        addUnit.attribute_exp = info.attribute_exp;

        addUnit.SetMasterRecord();

        m_PlayerUnits.Add(addUnit);

        //初めて取得したユニットはNewマーク付ける
        UnitFlag newFlag = new UnitFlag(info.instance_id, true);
        SaveDataManager.m_PlayerUnitNewFlag.Add(newFlag);
        SaveDataManager.SavePlayerUnitNewFlag();

        if (m_PlayerLogin != null)
        {
            m_PlayerLogin.AddCollectData((uint)addUnit.unit_id, (byte)addUnit.level);
        }

        SaveDataManager.OpenUnitLibraryUnlock(addUnit.master.flag_no);
        SortUnit(m_UnitSortKind);
        return addUnit;
		
	}
	
	/// プレイヤーユニットに追加
	public static MasterDataRTD.UnitData AddUnitData(MasterDataRTD.UnitData data) {
		
		// Adds an already built record and re-sorts. Unlike AddUnit, it does not create the list,
		// set a New flag or touch collection data, and it returns null while the list does not
		// exist.
		if (data == null || m_PlayerUnits == null) {
			return null;			
		}
		
		data.SetMasterRecord();
		m_PlayerUnits.Add(data);
		
		SortUnit(m_UnitSortKind);
		
		return data;
		
	}
	
	/// プレイヤーユニットから削除
	public	static void DeleteUnit(ulong instance_id, bool delete_party = true) {
		
		// Removes one owned unit by instance ID. With delete_party set, every stored party
		// position holding the ID is zeroed and the unit's accessories are unequipped; with it
		// clear, both steps are skipped. Any m_UnitParty slot showing the unit becomes null and
		// its New and favourite flags are removed. Preferences are committed and the list
		// re-sorted even when no unit matched.
		if (m_PlayerUnits == null || m_PlayerUnits.Count == 0) {
			
			return;
			
		}
		
		if ( delete_party ) {
			
			for (int i=0; i<m_PartyInfo.party.Length; i++) {
				
				for (int j=0; j<m_PartyInfo.party[i].instanceIds.Length; j++) {
					
					if (m_PartyInfo.party[i].instanceIds[j] == instance_id) {
						
						m_PartyInfo.party[i].instanceIds[j] = 0;
						
					}
					
				}
				
			}
			
		}
		
		// Searches from the end and stops at the first match, so only one record is removed.
		for (int i=m_PlayerUnits.Count - 1; i>=0; i--) {
			
			if (m_PlayerUnits[i] == null) {
				
				continue;
				
			}
			
			if (m_PlayerUnits[i].instance_id == instance_id) {

				for (int j=0; j<m_UnitParty.Count; j++) {

					if (m_UnitParty[j] == null) {
						
						continue;
						
					}

					if (m_PlayerUnits[i].instance_id == m_UnitParty[j].unit.instance_id) {
						
						m_UnitParty[j] = null;
						
					}

				}
				
				SaveDataManager.DeletePlayerUnitNewFlag(instance_id);
                SaveDataManager.RemovePlayerUnitFavoriteFlag(instance_id);
                if ( delete_party ) {
                    UnEquipAllAccessory(m_PlayerUnits[i].instance_id);
                }
				m_PlayerUnits.Remove(m_PlayerUnits[i]);
				
				break;
			}
		}
        MySharedPrefsCalls_iOS.Commit();
        SortUnit(m_UnitSortKind);

    }
	
	/// プレイヤーユニットから削除
	public	static void DeleteUnits(MasterDataRTD.UnitData[] units) {

		// Batch form of DeleteUnit with delete_party always on. For each non-null entry, the
		// stored parties are cleaned, matching m_UnitParty slots are nulled, the flags are removed
		// and the accessories unequipped. Preferences are committed and the units re-sorted once
		// at the end, not once per unit.
		if (m_PlayerUnits == null || m_PlayerUnits.Count == 0) {
			
			return;
			
		}
		
		for (int i=0; i<units.Length; i++) {
			
			if (units[i] != null) {

				for (int j=0; j<m_PartyInfo.party.Length; j++) {
					
					for (int k=0; k<m_PartyInfo.party[j].instanceIds.Length; k++) {
						
						if (m_PartyInfo.party[j].instanceIds[k] == units[i].instance_id) {
							
							m_PartyInfo.party[j].instanceIds[k] = 0;
							
						}
						
					}
					
				}
				
			}

			for (int j=m_PlayerUnits.Count - 1; j>= 0; j--) {

				if (m_PlayerUnits[j] == null || units[i] == null) {

					continue;

				}

				if (m_PlayerUnits[j].instance_id == units[i].instance_id) {
					
					for (int k=0; k<m_UnitParty.Count; k++) {
						
						if (m_UnitParty[k] == null) {
							
							continue;
							
						}
						
						if (units[i].instance_id == m_UnitParty[k].unit.instance_id) {
							
							m_UnitParty[k] = null;
							
						}
						
					}
					
					SaveDataManager.DeletePlayerUnitNewFlag(units[i].instance_id);
                    SaveDataManager.RemovePlayerUnitFavoriteFlag(units[i].instance_id);
                    //装備の解除
                    UnEquipAllAccessory(m_PlayerUnits[j].instance_id);

					m_PlayerUnits.Remove(m_PlayerUnits[j]);
					
					break;
					
				}
				
			}
			
		}

        MySharedPrefsCalls_iOS.Commit();
        SortUnit(m_UnitSortKind);

    }
	
	/// ユニットをソートする
	public static void SortUnit(E_SORT kind) {
		
		// Rebuilds m_PlayerUnitsSort as a sorted copy of m_PlayerUnits. It does nothing at all
		// when there are no units.
		if (m_PlayerUnits == null || m_PlayerUnits.Count == 0) {

			return;
			
		}
		
		// ELEMENT is a friend sort kind with no unit comparer, so units fall back to DEFAULT.
		if (kind == E_SORT.ELEMENT) {
			kind = E_SORT.DEFAULT;
		}

		if (m_PlayerUnitsSort == null) {
			m_PlayerUnitsSort = new List<MasterDataRTD.UnitData>(1400);
		}
		else {
			m_PlayerUnitsSort.Clear();
		}

		// MAX means "next kind": the stored kind steps forward and wraps at MAX. Example: DEFAULT
		// (0) becomes DATE (1), and ELEMENT (12) becomes 13 % 13 = 0, which is DEFAULT. Stepping
		// on from RARE lands on LOG_IN_LATE, which has no comparer below, so the copy keeps
		// insertion order.
		if (kind == E_SORT.MAX) {
			m_UnitSortKind++;
			int sortno = (int)(m_UnitSortKind) % (int)(E_SORT.MAX);
			m_UnitSortKind = (E_SORT)sortno;
			kind = (E_SORT)sortno;
		}

		for (int i = 0; i < m_PlayerUnits.Count; i++) {
			m_PlayerUnitsSort.Add(m_PlayerUnits[i]);
		}

		// List.Sort is not stable, but every comparer here ends on instance_id, so units with
		// distinct IDs land in the same order every time.
		System.Comparison<MasterDataRTD.UnitData> tmpComp = null;
		
		switch (kind) {
			
		case E_SORT.DEFAULT:	 tmpComp = new System.Comparison<MasterDataRTD.UnitData>(Compare_default);break;
		case E_SORT.DATE:		 tmpComp = new System.Comparison<MasterDataRTD.UnitData>(Compare_date);break;
		case E_SORT.HP:			 tmpComp = new System.Comparison<MasterDataRTD.UnitData>(Compare_hp);break;
		case E_SORT.STR:		 tmpComp = new System.Comparison<MasterDataRTD.UnitData>(Compare_str);break;
		case E_SORT.HEAL:		 tmpComp = new System.Comparison<MasterDataRTD.UnitData>(Compare_heal);break;
		case E_SORT.CLASS:		 tmpComp = new System.Comparison<MasterDataRTD.UnitData>(Compare_class);break;
		case E_SORT.LEVEL:		 tmpComp = new System.Comparison<MasterDataRTD.UnitData>(Compare_level);break;
		case E_SORT.RARE:		 tmpComp = new System.Comparison<MasterDataRTD.UnitData>(Compare_rare);break;
			
		}

		if (tmpComp != null) {
			m_PlayerUnitsSort.Sort(tmpComp);
		}
		
	}

	/// <summary>
	/// 中のユニットを同じ条件でソートする
	/// </summary>
	public static void UnitSortCurType()
	{
		SortUnit(m_UnitSortKind);
	}

	/// <summary>
	/// Ascending instance_id.
	/// </summary>
	private static int Compare_date(MasterDataRTD.UnitData a, MasterDataRTD.UnitData b) {
		
		if (a.instance_id < b.instance_id) { return -1; }
		if (a.instance_id > b.instance_id) { return 1; }
		return 0;

    }
	
	/// <summary>
	/// Shared tie-breaker for unit sorts: attribute ascending, then g_id descending, then level
	/// descending, then instance_id ascending. Both units must have a master record.
	/// </summary>
	private static int Compare_common(MasterDataRTD.UnitData a, MasterDataRTD.UnitData b) {

        if (a.master.attribute < b.master.attribute) { return -1; }
		if (a.master.attribute > b.master.attribute) { return 1; }
		
		if (a.master.g_id < b.master.g_id) { return 1; }
		if (a.master.g_id > b.master.g_id) { return -1; }
		
		if (a.level < b.level) { return 1; }
		if (a.level > b.level) { return -1; }

		if (a.instance_id < b.instance_id) { return -1; }
		if (a.instance_id > b.instance_id) { return 1; }
		
		return 0;

	}

    /// <summary>
    /// Puts members of the active party ahead of other units, in slot order. Each unit's slot index
    /// plus one is used, so an index of -1 becomes 0, meaning not in the party. Outside six-member
    /// mode, values above 3 also count as 0. Example: a in slot 0 (1) and b in slot 2 (3) give -2,
    /// so a sorts first; if only b is a member, the result is 1. When neither is a member the
    /// result is 0 and the caller's next key decides.
    /// </summary>
    private static int PartyMemberCheck(ref MasterDataRTD.UnitData a, ref MasterDataRTD.UnitData b)
    {
        int ret = 0;

        int aMenber = m_PartyInfo.GetActivePartyMemberID(a.instance_id) + 1;
        int bMenber = m_PartyInfo.GetActivePartyMemberID(b.instance_id) + 1;

        if (!MMUnitPartyList.QUEST_CONFIRM_MODE_6)
        {
            if (aMenber > 3) { aMenber = 0; }
            if (bMenber > 3) { bMenber = 0; }
        }

        if (aMenber != 0 || bMenber != 0)
        {
            if (aMenber == 0) { ret = 1; }
            else if (bMenber == 0) { ret = -1; }
            else { ret = aMenber - bMenber; }
        }

        return ret;
    }

    /// <summary>
    /// Active party members first, in slot order, then Compare_common for everyone else.
    /// </summary>
    private static int Compare_default(MasterDataRTD.UnitData a, MasterDataRTD.UnitData b) {

        int ret = PartyMemberCheck(ref a, ref b);
        if (ret != 0)
        {
            return ret;
        }

        return Compare_common(a, b);
    }

	/// <summary>
	/// Higher hp first, then Compare_common. Compare_str and Compare_heal below follow the same
	/// pattern for attack and heal.
	/// </summary>
	private static int Compare_hp(MasterDataRTD.UnitData a, MasterDataRTD.UnitData b) {
		
		if (a.hp < b.hp) { return 1; }
		if (a.hp > b.hp) { return -1; }
		return Compare_common(a, b);
		
	}

	private static int Compare_str(MasterDataRTD.UnitData a, MasterDataRTD.UnitData b) {
		
		if (a.attack < b.attack) { return 1; }
		if (a.attack > b.attack) { return -1; }
		return Compare_common(a, b);
		
	}
	
	private static int Compare_heal(MasterDataRTD.UnitData a, MasterDataRTD.UnitData b) {
		
		if (a.heal < b.heal) { return 1; }
		if (a.heal > b.heal) { return -1; }
		return Compare_common(a, b);
		
	}
#region 図鑑用比較
    /// <summary>
    /// 指定した二つのユニットを図鑑順で比べる
    /// </summary>
    /// <param name="a">左側のユニット</param>
    /// <param name="b">右側のユニット</param>
    /// <returns></returns>
    public static int Compare_zukan(MasterDataRTD.UnitData a, MasterDataRTD.UnitData b)
    {
        // Ascending g_id. Once g_id is equal, Compare_common's own g_id step also ties, so its
        // level and instance ID steps decide.
        if (a.master.g_id < b.master.g_id) { return -1; }
        if (a.master.g_id > b.master.g_id) { return 1; }
        return Compare_common(a, b);
    }
#endregion
    /// <summary>
    /// 指定した二つのユニットを指定した方法で比べる
    /// </summary>
    /// <param name="a">左側のユニット</param>
    /// <param name="b">右側のユニット</param>
    /// <param name="types">比べる順番の配列</param>
    /// <returns></returns>
    private static int Compare_custom(MasterDataRTD.UnitData a, MasterDataRTD.UnitData b, COMPARE_TYPE[] types)
    {
        // Walks the keys in order and returns at the first key where the two units differ. It
        // returns 0 when every key ties or no keys are given. Directions: instance_id, g_id,
        // attribute and style ascending; level, hp, attack, heal and category descending. ALL and
        // unknown keys add no ordering.
        if (types == null)
        {
            return 0;
        }

        for (int i = 0; i < types.Length; i++)
        {
            switch (types[i])
            {
                case COMPARE_TYPE.INSTANCEID:	///プレイヤーユニット固有ID
		            if (a.instance_id < b.instance_id) { return -1; }
		            if (a.instance_id > b.instance_id) { return 1; }
                    break;

                case COMPARE_TYPE.ZUKAN:	///図鑑ID
                    if (a.master.g_id < b.master.g_id) { return -1; }
                    if (a.master.g_id > b.master.g_id) { return 1; }
                    break;

                case COMPARE_TYPE.LEVEL:	///レベル
                    if (a.level < b.level) { return 1; }
                    if (a.level > b.level) { return -1; }
                    break;

                case COMPARE_TYPE.ATTRIBUTE:	///属性
                    if (a.master.attribute < b.master.attribute) { return -1; }
                    if (a.master.attribute > b.master.attribute) { return 1; }
                    break;

                case COMPARE_TYPE.HP:	///HP
                    if (a.hp < b.hp) { return 1; }
                    if (a.hp > b.hp) { return -1; }
                    break;

                case COMPARE_TYPE.ATTACK:	///攻撃
                    if (a.attack < b.attack) { return 1; }
                    if (a.attack > b.attack) { return -1; }
                    break;

                case COMPARE_TYPE.HEAL:	///回復
                    if (a.heal < b.heal) { return 1; }
                    if (a.heal > b.heal) { return -1; }
                    break;

                case COMPARE_TYPE.CLASS:	///武器種
                    if (a.master.style < b.master.style) { return -1; }
                    if (a.master.style > b.master.style) { return 1; }
                    break;

                case COMPARE_TYPE.RERA:	///レア度
                    if (a.master.category < b.master.category) { return 1; }
                    if (a.master.category > b.master.category) { return -1; }
                    break;

                default:
                    break;
            }
        }

        return 0;
    }
	
	private static int Compare_class(MasterDataRTD.UnitData a, MasterDataRTD.UnitData b)
    {
        // Order: style, then attribute, then level, then instance_id.
        COMPARE_TYPE[] comp = {
            COMPARE_TYPE.CLASS, 
            COMPARE_TYPE.ATTRIBUTE,
            COMPARE_TYPE.LEVEL,
            COMPARE_TYPE.INSTANCEID,
        };
        return Compare_custom(a, b, comp);
    }
	
	private static int Compare_level(MasterDataRTD.UnitData a, MasterDataRTD.UnitData b) {
        // Order: level descending, then attribute, then style, then instance_id.
        COMPARE_TYPE[] comp = {
            COMPARE_TYPE.LEVEL, 
            COMPARE_TYPE.ATTRIBUTE,
            COMPARE_TYPE.CLASS,
            COMPARE_TYPE.INSTANCEID,
        };
        return Compare_custom(a, b, comp);		
	}
	
	private static int Compare_rare(MasterDataRTD.UnitData a, MasterDataRTD.UnitData b) {
        // Order: category descending, then instance_id.
        COMPARE_TYPE[] comp = {
            COMPARE_TYPE.RERA, 
            COMPARE_TYPE.INSTANCEID,
        };
        return Compare_custom(a, b, comp);		

	}

	///プレイヤーユニットのパーティ位置を設定する
	///
	public	static void SetUnitMemberID(ulong instance_id, int member_id, bool autoSwap) {

        // Moves an owned unit to party position member_id (1-based), or out of the party when
        // member_id is 0 or less, keeping the unit's member_id and the m_UnitParty slots in step.
        // m_UnitParty must already hold an entry at every position indexed, since slots are
        // addressed as member_id - 1.
        int srcUnitIndex = -1;              //交換させるユニットの配列位置
        int destUnitIndex = -1;             //交換で配置替えするユニットの配列位置

		// One pass finds both the moved unit and any unit already carrying the target member_id,
		// and stops once both are found. If the moved unit already has that member_id, both
		// indexes point at it.
		for (int i=0; i<m_PlayerUnits.Count; i++) {

			if (m_PlayerUnits[i].instance_id == instance_id) {
                srcUnitIndex = i;
			}

            if (member_id > 0 && m_PlayerUnits[i].member_id == member_id)
            {
                destUnitIndex = i;
            }

            if (destUnitIndex != -1 && srcUnitIndex != -1)
            {
                break;
            }
		}


        if (srcUnitIndex == -1)
        {
            return;
        }

        //PlayerからPartyの編成状態に更新
        m_PlayerUnits[srcUnitIndex].member_id = member_id;

        // The moved unit's member_id has already been rewritten at this point. That is why the
        // slot search below excludes the moved unit's own instance ID when looking for the unit it
        // displaces.
        int srcUnitPartyNum = -1;           //[編成変更する]ユニットのパーティー位置
        int destUnitPartyNum = -1;          //[交換する]ユニットのパーティー位置

        //パーティー位置取得
        for (int i = 0; i < m_UnitParty.Count; i++)
        {
            if (m_UnitParty[i] == null) { continue; }
            if (m_UnitParty[i].unit == null) { continue; }

            if (instance_id == m_UnitParty[i].unit.instance_id)
            {
                srcUnitPartyNum = i;
            }

            if (instance_id != m_UnitParty[i].unit.instance_id && member_id == m_UnitParty[i].unit.member_id)
            {
                destUnitPartyNum = i;
            }
        }

        //現在編成にInstanceIDがある場合
        if (member_id > 0)
        {
            // Target position above 0 and the unit is not currently in any slot.
            if (srcUnitPartyNum == -1)
            {
                //交換相手がプレイヤー配置であった場合、プレイヤー編成から移す
                if (destUnitIndex != -1)
                {
                    // Another owned unit carried this member_id. That unit's member_id drops to 0,
                    // and the existing slot object at member_id - 1 takes the moved unit, keeping
                    // the slot's kind. That slot must be non-null. Without such a unit, a new
                    // PLAYER slot is created at the position instead.
                    m_PlayerUnits[destUnitIndex].member_id = 0;
                    m_UnitParty[member_id - 1].unit = m_PlayerUnits[srcUnitIndex];
                }
                else
                {
                    if (destUnitIndex != -1)
                    {
                        m_PlayerUnits[destUnitIndex].member_id = 0;

                        for ( int b = 0; b < m_UnitParty.Count; b++ )
                        {
                            if( m_UnitParty[b] != null && m_UnitParty[b].unit.instance_id == m_PlayerUnits[destUnitIndex].instance_id )
                            {
                                m_UnitParty[b] = null;
                                break;
                            }
                        }
                    }

                    UnitParty uParty = new UnitParty();

                    uParty.kind = UnitParty.E_KIND.PLAYER;
                    uParty.unit = m_PlayerUnits[srcUnitIndex];

                    m_UnitParty[member_id - 1] = uParty;
                }
            }
            else
            {
                // The unit is already in the target slot, so only the slot's unit reference is
                // refreshed.
                if (member_id == srcUnitPartyNum + 1)
                {
                    //変化なし
                    m_UnitParty[member_id - 1].unit = m_PlayerUnits[srcUnitIndex];
                }
                else if (srcUnitPartyNum == 5)
                {                    
                    //友達からドロップ
                    m_UnitParty[srcUnitPartyNum] = null;

                    // Reached when the unit came from index 5, the sixth slot that
                    // CreateUnitPartyFromUnitList uses for a friend or helper. It has been taken
                    // out of that slot and is placed in the target only when the target is empty.
                    if (m_UnitParty[member_id - 1] == null)
                    {
                        UnitParty uParty = new UnitParty();
                        uParty.kind     = UnitParty.E_KIND.PLAYER;
                        uParty.unit     = m_PlayerUnits[srcUnitIndex];

                        m_UnitParty[member_id - 1] = uParty;
                    }
                }
                else
                {
                    //交換の場合
                    //交換相手のIDをsrcUnitの位置に移す.
                    //ドラッグしたユニットを交換IDに置く.
                    if (destUnitPartyNum == -1)
                    {
                        // With no displaced unit found by member_id, the target position itself is
                        // the destination.
                        destUnitPartyNum = member_id - 1;
                    }
                    // Swap between two slots. Example: the unit in slot 1 (member 2) dropped on
                    // member 4, where unit X sits in slot 3. Slot 1 takes X and X's member_id
                    // becomes 2, then slot 3 takes the moved unit. If the target slot is empty,
                    // the source slot is cleared and a new PLAYER slot is made at the target.
                    if (m_UnitParty[destUnitPartyNum] != null)
                    {
                        m_UnitParty[srcUnitPartyNum].unit = m_UnitParty[destUnitPartyNum].unit;
                        m_UnitParty[srcUnitPartyNum].unit.member_id = srcUnitPartyNum + 1;
                    }
                    else
                    {
                        m_UnitParty[srcUnitPartyNum] = null;

                        UnitParty uParty = new UnitParty();
                        uParty.kind = UnitParty.E_KIND.PLAYER;

                        m_UnitParty[destUnitPartyNum] = uParty;
                    }
                    m_UnitParty[destUnitPartyNum].unit = m_PlayerUnits[srcUnitIndex];
                }
            }
        }
        else
        {
            //編成からもちものに移動
            if (srcUnitPartyNum != -1)
            {
                // The unit leaves its slot, which becomes null. Its member_id was already set to
                // the given value above.
                m_UnitParty[srcUnitPartyNum] = null;
            }
        }
    }

	///アクティブパーティからユニットパーティを作り直す
	///
	public	static void UpdateUnitParty() {
		
		// Rebuilds m_UnitParty from the active stored party as five entries, null where a position
		// is empty, with no sixth friend slot. SetupLeader then refreshes the leader unit.
		MasterDataRTD.UnitData unit = null;
		
		m_UnitParty.Clear();
		
		for (int i=0; i<5; i++) {
			
			unit = GetUnitActiveParty(i);
			
			if (unit == null) {

				m_UnitParty.Add(null);

			}
			else {

				UnitParty uParty = new UnitParty();

				uParty.kind = UnitParty.E_KIND.PLAYER;
				uParty.unit = unit;

				m_UnitParty.Add(uParty);

			}
			
		}
		
		unit = null;

		SetupLeader();
		
	}

	/// PresentDataからUnitData型のデータを作成する
	public static MasterDataRTD.UnitData CreateUnitFromPresent(PresentData present) {
		
		// Builds a display record from a present. Only present_type 4 carries a unit ID, read from
		// present_param_0. Other types get unit ID 0 and no master lookup. present_param_1 becomes
		// the level in both cases, and the instance ID is 0.
		MasterDataRTD.UnitData unit = new MasterDataRTD.UnitData();

		if (present.present_type == 4)
		{
			unit.unit_id = present.present_param_0;
		}
		else
		{
			unit.unit_id = 0;
		}
		
		unit.instance_id = 0;
		unit.level = present.present_param_1;
		unit.total_exp = 0;
		unit.member_id = 0;
		unit.bonus_limit = 0;
		unit.bonus_life = 0;
		unit.bonus_attack = 0;
		unit.bonus_heal = 0;

		if (unit.unit_id != 0) {
			
			unit.SetMasterRecord();
			
		}
		
		return unit;
		
	}
	
	/// HelperDataからUnitData型のデータを作成する
	public	static MasterDataRTD.UnitData CreateUnitFromHelper(HelperData helper) {
		
		// Builds a unit record for a helper with its level, bonuses and equipped accessories.
		// Instance ID and member_id are 0, and total_exp is not carried over.
		MasterDataRTD.UnitData unit = new MasterDataRTD.UnitData();

		unit.instance_id = 0;
		unit.unit_id = helper.unit_id;
		unit.level = helper.unit_level;
		unit.total_exp = 0;
		unit.member_id = 0;
		unit.bonus_limit = 0;
		unit.bonus_life = helper.unit_bonus_life;
		unit.bonus_attack = helper.unit_bonus_attack;
		unit.bonus_heal = helper.unit_bonus_heal;
		
		unit.SetFriendEquipAcceData(helper.equip_acce);

		unit.SetMasterRecord();

		return unit;
		
	}
	
	public	static void ClearBattleResult() {
		
		// Resets drops, the win flag and the gained exp, money and soul before a new battle.
		m_Books = null;
		m_BattleWin = false;
		m_GotExp = 0;
		m_GotMoney = 0;
		m_GotSoul = 0;

	}

    /// パーティ情報からバトルパーティへクリエイトする
    public static void CreateBattleParty() {
		
        // Converts m_UnitParty into six CharacterData slots after clearing the previous battle
        // result. Positions past the end of the list, null slots and slots without a unit all
        // become null, so a five-entry list leaves the sixth position empty. SetupLeader runs last
        // to refresh m_PlayerLeaderUnit.
        int partyMax = 6;

		ClearBattleResult();

        m_BattleParty = new CharacterData[partyMax];
		
        for (int i = 0; i < partyMax; i++)
        {
            if (i >= m_UnitParty.Count)
            {
                m_BattleParty[i] = null;
            }
            else if (m_UnitParty[i] == null || m_UnitParty[i].unit == null)
            {
                m_BattleParty[i] = null;
            }
            else
            {
                CharacterData chara = new CharacterData();
                chara.Init(m_UnitParty[i].unit);
                m_BattleParty[i] = chara;
            }
        }

        SetupLeader();
    }
	
	/// プレイヤーパーティのユニット数を返す
	public static int PartyMenberCount() {
		
		// Counts only PLAYER slots that hold a unit, so a friend or helper in the sixth slot is
		// not included.
		int num = 0;
		
		for (int i=0; i<m_UnitParty.Count; i++) {
			
			if (m_UnitParty[i] != null && m_UnitParty[i].unit != null && m_UnitParty[i].kind == UnitParty.E_KIND.PLAYER) {
				
				num++;
				
			}
			
		}
		
		return num;
		
	}
        
        static public int GetPartyCost(ref List<ClientData.UnitParty> party)
        {

            // Sums master cost over every slot in the list, friend and helper slots included,
            // skipping slots without a unit or master record. Example: three units costing 10, 12
            // and 8 give 30.
            int partyCost = 0;
            for (int i = 0; i < party.Count; i++)
            {
                if (party[i] != null && party[i].unit != null && party[i].unit.master != null)
                {
                    partyCost += party[i].unit.master.cost;
                }
            }
            return partyCost;
        }

    /// <summary>
    /// パーティ内の対象ユニット数を取得する
    /// </summary>
    /// <param name="party">パーティ</param>
    static public int GetMindNumber(ref List<ClientData.UnitParty> party)
    {
        // Counts units in the whole list whose master flag_no is one of the four listed values and
        // which have a party skill. It ignores any slot limit the caller is working with.
        int nNum = 0;

        for (int i = 0; i < party.Count; i++)
        {
            if (party[i] == null)
            {
                continue;
            }

            if (party[i].unit == null)
            {
                continue;
            }

            if (party[i].unit.master == null)
            {
                continue;
            }

            if (party[i].unit.partySkill == null)
            {
                continue;
            }

            if (party[i].unit.master.flag_no == 425 ||
                party[i].unit.master.flag_no == 426 ||
                party[i].unit.master.flag_no == 427 ||
                party[i].unit.master.flag_no == 428)
            {
                nNum++;
            }
        }

        return nNum;
    }

    /// <summary>
    /// パーティ内の対象ユニット数を取得する
    /// </summary>
    /// <param name="party">パーティ</param>
    static public int GetAkibaNumber(ref List<ClientData.UnitParty> party)
    {
        // Same as GetMindNumber, for flag_no 616 to 623 inclusive.
        int nNum = 0;

        for (int i = 0; i < party.Count; i++)
        {
            if (party[i] == null)
            {
                continue;
            }

            if (party[i].unit == null)
            {
                continue;
            }

            if (party[i].unit.master == null)
            {
                continue;
            }

            if (party[i].unit.partySkill == null)
            {
                continue;
            }

            if (party[i].unit.master.flag_no >= 616 &&
                party[i].unit.master.flag_no <= 623)
            {
                nNum++;
            }
        }

        return nNum;
    }

    static public int GetAkibaNumber(ref List<ClientData.UnitParty> party, int party_num)
    {
        // Looks only at the first party_num slots. party_num must not exceed the list's Count.
        int nNum = 0;

        for (int i = 0; i < party_num; i++)
        {
            if (party[i] == null)
            {
                continue;
            }

            if (party[i].unit == null)
            {
                continue;
            }

            if (party[i].unit.master == null)
            {
                continue;
            }

            if (party[i].unit.partySkill == null)
            {
                continue;
            }

            if (party[i].unit.master.flag_no >= 616 &&
                party[i].unit.master.flag_no <= 623)
            {
                nNum++;
            }
        }

        return nNum;
    }

    /// HelperDataから、友軍ユニットデータを作成して、UnitPartyを作る
    /// (members: the party's own units in order as a battle's restore save keeps them; none: the active party)
    public static void CreateUnitPartyFromUnitList(HelperData helper, MasterDataRTD.UnitData[] members = null) {
		
		// Rebuilds m_UnitParty as five player slots followed by one friend or helper slot. When
		// members is given, it must have at least five entries, and each non-null unit in it has
		// its master record refreshed.
		MasterDataRTD.UnitData unit = null;
		
		m_UnitParty.Clear();

        int nCount = 5;

        for (int i = 0; i < nCount; i++)
        {
			// Slots 0 to 4 come from members when given, otherwise from the active stored party.
			unit = members == null ? GetUnitActiveParty(i) : members[i];
			if (members != null && unit != null) unit.SetMasterRecord();
			
			if (unit == null) {
				
				m_UnitParty.Add(null);
				
			}
			else {
				
				UnitParty uParty = new UnitParty();
				
				uParty.kind = UnitParty.E_KIND.PLAYER;
				uParty.unit = unit;
				
				m_UnitParty.Add(uParty);
				
			}
			
		}

        // The helper gets kind FRIEND or HELPER from its friend flag, member_id 6 (the five player
        // entries plus one) and isHelper set. Without a helper, the sixth slot is null.
        if (helper != null) {
			
			UnitParty uParty = new UnitParty();

            if (helper.friend)
            {
				uParty.kind = UnitParty.E_KIND.FRIEND;
            }
            else
            {
				uParty.kind = UnitParty.E_KIND.HELPER;
            }
			
			unit = new MasterDataRTD.UnitData();
			
			unit.instance_id = 0;
			unit.unit_id = helper.unit_id;
			unit.level = helper.unit_level;
			unit.total_exp = 0;
			unit.bonus_limit = 0;
			unit.bonus_life = helper.unit_bonus_life;
			unit.bonus_attack = helper.unit_bonus_attack;
			unit.bonus_heal = helper.unit_bonus_heal;
			unit.member_id = m_UnitParty.Count + 1;
			
			unit.SetFriendEquipAcceData(helper.equip_acce);
			
			unit.SetMasterRecord();
			unit.isHelper = true;
			
			uParty.unit = unit;
			
			m_UnitParty.Add(uParty);
			
		}
		else {
			
			m_UnitParty.Add(null);
			
		}
        
        //6人パーティのクエスト以外では友軍の位置を入れ替える
        bool mapChange = true;
		// The quest is taken from MainMenu's selection first, then from m_SelectedQuest, and last
		// from the quest ID in the restore save. A PT_NUM of 6 keeps the order as built.
		if( MainMenu.m_SelectedQuest != null )
		{
			if( MainMenu.m_SelectedQuest.PT_NUM == 6 )
	            mapChange = false;
        }
		else if( m_SelectedQuest != null )
		{
			if( m_SelectedQuest.PT_NUM == 6 )
	            mapChange = false;
        }
		else
		{
			QuestMaster wms = GetQuestMaster(SaveDataManager.m_GameRestore.m_QuestID);
			if( wms != null && wms.PT_NUM == 6 )
	            mapChange = false;
		}

        if ( mapChange)
        {
            // The copy is needed because the three assignments overwrite entries that later
            // assignments read. Example: [A, B, C, D, E, H] becomes [A, B, C, H, D, E]. The
            // helper's member_id stays 6 after the move.
            List<UnitParty> unit_party_save = new List<UnitParty>(m_UnitParty);

            m_UnitParty[3] = unit_party_save[5];
            m_UnitParty[4] = unit_party_save[3];
            m_UnitParty[5] = unit_party_save[4];
            unit_party_save = null;
		}
		
	}

	/// エリアIDからエリアのデータを取得
	public static string GetQuestAreaName(int id) 
	{
		// Returns "N/A" when the area table is missing or has no row with the ID; otherwise
		// returns the first matching row's name.
		if( m_QuestAreaMaster == null )
			return "N/A";

		for (int i=0; i<m_QuestAreaMaster.Length; i++) 
		{
			if (m_QuestAreaMaster[i].id == id) {				
				return m_QuestAreaMaster[i].name;				
			}
		}
		
		return "N/A";
		
	}
	
	/// プレイヤー情報データを引数からcopyする
	public	static void CopyComPlayerData(System.DateTime time, ComPlayerData data) {			
		// Stores the caller's object itself, not a copy. The challenge states are handed to the
		// login data first and only then cleared. Because data and m_ComPlayerData are the same
		// object, swapping the two steps would pass nulls to the login data.
		m_ComPlayerDataTime = time;
		m_ComPlayerData = data;
		CopyComPlayerDataForLoginData(data);
		m_ComPlayerData.quest_challenge_state = null;
		m_ComPlayerData.quest_challenge_reward_state = null;
	}
	/// プレイヤー情報データを引数からcopyする
	public	static void CopyComPlayerData(System.DateTime time, ref AuthResult data) {
		// Writes the listed fields into the existing m_ComPlayerData. Fields not listed, such as
		// tutorial_new_500 and the area and field new-flag arrays, keep their previous values. A
		// null result changes nothing, the timestamp included.
		if( data != null )
		{
			m_ComPlayerDataTime = time;
			
			m_ComPlayerData.user_id = data.user_id;
			m_ComPlayerData.user_name = data.user_name;
			m_ComPlayerData.action_point = data.action_point;
			m_ComPlayerData.max_action_point = data.max_action_point;
			m_ComPlayerData.action_point_recover = data.action_point_recover;
			m_ComPlayerData.game_money = data.game_money;
			m_ComPlayerData.total_paid_point = data.total_paid_point;
			m_ComPlayerData.paid_point = data.paid_point;
			m_ComPlayerData.free_paid_point = data.free_paid_point;
			m_ComPlayerData.friend_point = data.friend_point;
			
			m_ComPlayerData.rank = data.rank;
			m_ComPlayerData.exp = data.exp;
			m_ComPlayerData.max_unit = data.max_unit;
			m_ComPlayerData.max_cost = data.max_cost;
			m_ComPlayerData.max_friend = data.max_friend;
			m_ComPlayerData.login_days = data.login_days;
			m_ComPlayerData.sequence_login_days = data.sequence_login_days;
			
			m_ComPlayerData.tutorial_flags = data.tutorial_flags;
			m_ComPlayerData.quest_clear_flags = data.quest_clear_flags;
			m_ComPlayerData.quest_new_flags = data.quest_new_flags;
		}
	}
	
	public	static void CopyComPlayerDataForLoginData(ComPlayerData data) {

		// Does nothing before login, while m_PlayerLogin is null.
		if (m_PlayerLogin != null) {
			
			m_PlayerLogin.quest_challenge_state = data.quest_challenge_state;
			m_PlayerLogin.quest_challenge_reward_state = data.quest_challenge_reward_state;
			
		}
		
	}

    /// ユニットデータからリーダーの情報を設定する
    public static void SetupLeader()
    {
        // Points m_PlayerLeaderUnit at the owned unit whose instance ID is the stored party's
        // leader. When no unit matches, the previous value is kept. m_PartyInfo must be set.
        if (m_PlayerUnits != null)
        {
            for (int i = 0; i < m_PlayerUnits.Count; i++)
            {
                if( m_PlayerUnits[i] != null)
        		{
                    if (m_PlayerUnits[i].instance_id == m_PartyInfo.GetLeaderInstanceID())
                	    {
                		    m_PlayerLeaderUnit = m_PlayerUnits[i];
                		    return;
                	    }
	            }
            }
        }
    }

    /// プレイヤーユニット情報データを引数からcopyする
    public	static void CopyUnitData(System.DateTime time, MasterDataRTD.UnitData[] units) {			

		// Replaces the owned units with the given records, which must all be non-null, resolving
		// each master record and finding the leader in the same pass. The leader is reset to null
		// first, so it stays null when the leader's ID is not among the records. The list is
		// re-sorted at the end.
		m_UnitDataTime = time;
		
		if (m_PlayerUnits == null) {
			m_PlayerUnits = new List<MasterDataRTD.UnitData>(1400);
		}
		else {
			m_PlayerUnits.Clear();
		}
        m_PlayerLeaderUnit = null;
        ulong leaderId = m_PartyInfo.GetLeaderInstanceID();
		for (int i=0; i<units.Length; i++) {					
			m_PlayerUnits.Add(units[i]);
			m_PlayerUnits[i].SetMasterRecord();

            if (m_PlayerUnits[i].instance_id == leaderId)
            {
                m_PlayerLeaderUnit = m_PlayerUnits[i];
            }
		}
		
        SortUnit(m_UnitSortKind);
	}

	///ユニット情報
	///
	public	static MasterDataRTD.UnitData GetUnitData(ulong instance_id) {
		
		// Returns the first owned unit with the instance ID, or null when the list is missing or
		// no unit matches.
		if (m_PlayerUnits == null) {

			return null;
			
		}
		
		for (int i=0; i<m_PlayerUnits.Count; i++) {
			
			if (m_PlayerUnits[i].instance_id == instance_id) {

				return m_PlayerUnits[i];
				
			}
			
		}
		
		return null;
		
	}
	
	///ユニットマスターデータ
	///
	public	static UnitMaster GetUnitMasterRecord(int id) {

		// ID -1 gives the shared dummy record, and a missing table gives null. An ID not in the
		// table gives the first row, so a non-null result does not prove the ID exists.
		if (id == -1) {
			
			dummyUnitMaster.id = -1;
			return dummyUnitMaster;
			
		}
		
		if(m_UnitMaster == null)
		{
			return null;	
		}
		
		for (int i=0; i<m_UnitMaster.Length; i++) {
			
			if (m_UnitMaster[i].id == id) {
				
				return m_UnitMaster[i];				
				
			}
			
		}
		
		return m_UnitMaster[0];
		
	}
	
	///エネミーユニットマスターデータ
	///
	public	static EnemyUnitMaster GetEnemyUnitMasterRecord(int enemy_id) {
		
		// Returns the first row with the enemy ID, or null. The table is read without a null
		// check.
		for (int i=0; i<m_EnemyUnitMaster.Length; i++) {
			
			if (m_EnemyUnitMaster[i].id == enemy_id) {
				
				return m_EnemyUnitMaster[i];				
				
			}
			
		}
		
		return null;
		
	}

	///エネミーテーブルユニットマスターデータ
	///
	public	static EnemyTableMaster GetEnemyTableMasterRecord(int enemy_table_id) {
		
		// Returns the first enemy table row with the ID, or null. The table is read without a null
		// check.
		for (int i=0; i<m_EnemyTableMaster.Length; i++) {
			
			if (m_EnemyTableMaster[i].id == enemy_table_id) {
				
				return m_EnemyTableMaster[i];				
				
			}
			
		}
		
		return null;
		
	}

	///リーダーユニットマスターデータ
	///
	public	static UnitMaster GetLeaderUnitMasterRecord() {
		
		// Finds the leader through each unit's IsLeader rather than through m_PartyInfo, then
		// looks up its master by unit ID, with GetUnitMasterRecord's fallback rules.
		if(m_UnitMaster == null || m_PlayerUnits == null)
		{
			return null;	
		}
		
		for (int i=0; i< m_PlayerUnits.Count; i++) {
			
			if (m_PlayerUnits[i].IsLeader()) {
				
				return GetUnitMasterRecord(m_PlayerUnits[i].unit_id);
			}
			
		}
		
		return null;
		
	}
	
	///GlobalParamsMasterデータ
	///
	public	static GlobalParamsMaster GetGlobalParamsMasterRecord(int id) {
		
		// Returns the first row with the ID, or null. The table must be loaded.
		for (int i=0; i<m_GlobalParamsMaster.Length; i++) {
			
			if (m_GlobalParamsMaster[i].id == id) {
				
				return m_GlobalParamsMaster[i];				
				
			}
			
		}

		return null;
		
	}
	
	/// SP_EVENTMasterデータ
	public static SpEventMaster GetSpEventMasterRecord(int event_id) {
		
		// Matched on sp_event_id, not on a row id. Returns the first match or null.
		for (int i=0; i<m_SpEventMaster.Length; i++) {
			
			if (m_SpEventMaster[i].sp_event_id == event_id) {
				
				return m_SpEventMaster[i];				
				
			}
			
		}
		
		return null;
		
	}
	
	// シーケンスログインボーナスの取得
	public static SequenceLoginBonusMaster GetSequenceLoginBonusMaster(int numDays)
	{
		// Only days 1 to 7 are looked up; other values return null before the table is read. The
		// first row whose add_day equals the day is returned.
		if(numDays <= 0 || numDays > 7)
			return null;

		for (int i=0; i<m_SequenceLoginBonusMaster.Length; i++)
		{
			if(m_SequenceLoginBonusMaster[i].add_day == numDays)
			{
				return m_SequenceLoginBonusMaster[i];
			}
		}
		
		return null;
	}
	
	/// ガチャアイテムマスターデータ
	public static GachaItemMaster GetGachaItemMasterRecord(int item_type, int count_type) {
		// Returns the first row of the item type that is currently open, also matching count_type
		// unless count_type is negative. Example: with count_type -1 and two rows of the type, the
		// first row is returned if open, else the second if open, else null.
		if (m_GachaItemMaster == null) return null;
		for (int i=0; i<m_GachaItemMaster.Length; i++) {
			if (m_GachaItemMaster[i].item_type == item_type) {
				if(count_type < 0 || m_GachaItemMaster[i].count_type == count_type){										
					if(CheckGachaOpen(m_GachaItemMaster[i]))
					{
						return m_GachaItemMaster[i];
					}								
				}				
			}
		}
		return null;
	}
	
	/// ガチャアイテムマスターデータの検索
	public static GachaItemMaster GetGachaItemMasterRecordByID(int item_id) {
		// Matches on id alone and ignores the open period that GetGachaItemMasterRecord applies.
		if (m_GachaItemMaster == null) return null;
		for (int i=0; i<m_GachaItemMaster.Length; i++) {
			if (m_GachaItemMaster[i].id == item_id) {
				return m_GachaItemMaster[i];				
			}
		}
		return null;
	}

    public static SpiritsCollectionMaster GetSpiritsCollectionMasterRecord(uint id)
    {
        // Matched on unit_id. Returns the first match, or null when the table is missing.
        if (m_SpiritsCollectionMaster == null) return null;
        for (int i = 0; i < m_SpiritsCollectionMaster.Length; i++)
        {
            if (m_SpiritsCollectionMaster[i].unit_id == id)
            {
                return m_SpiritsCollectionMaster[i];
            }
        }
        return null;
    }

    public static SpiritsTreeMaster GetSpiritsTreeMasterRecord(ushort level)
    {
        // Matched on level. Returns the first row for that tree level, or null.
        if (m_SpiritsTreeMaster == null) return null;
        for (int i = 0; i < m_SpiritsTreeMaster.Length; i++)
        {
            if (m_SpiritsTreeMaster[i].level == level)
            {
                return m_SpiritsTreeMaster[i];
            }
        }
        return null;
    }

    public static SpiritsActionMaster GetSpiritsActionMasterRecord(uint id)
    {
        // Matched on action_id. Returns the first match, or null.
        if (m_SpiritsActionMaster == null) return null;
        for (int i = 0; i < m_SpiritsActionMaster.Length; i++)
        {
            if (m_SpiritsActionMaster[i].action_id == id)
            {
                return m_SpiritsActionMaster[i];
            }
        }
        return null;
    }

    public static SpiritsParamMaster GetSpiritsParamMasterRecord(ushort param)
    {
        // Returns the first row whose inclusive min-to-max range contains param. Returns null when
        // none does or the table is missing.
        if (m_SpiritsParamMaster == null) return null;
        for (int i = 0; i < m_SpiritsParamMaster.Length; i++)
        {
            if (m_SpiritsParamMaster[i].min <= param && m_SpiritsParamMaster[i].max >= param)
            {
                return m_SpiritsParamMaster[i];
            }
        }
        return null;
    }

    public static SpiritsParamMaster GetSpiritsParamMasterNearRecord(ushort param)
    {
        // Like GetSpiritsParamMasterRecord, but when no range contains param it returns the row
        // whose nearer edge is closest. Ties keep the earlier row, because only a strictly smaller
        // distance replaces the current choice. Example: rows 0-10 and 20-30 with param 14 give
        // distances 4 and 6, so the first row is returned.
        if (m_SpiritsParamMaster == null) return null;

        SpiritsParamMaster record = null;
        ushort minDiff = ushort.MaxValue;
        for (int i = 0; i < m_SpiritsParamMaster.Length; i++)
        {
            if (m_SpiritsParamMaster[i].min <= param && m_SpiritsParamMaster[i].max >= param)
            {
                return m_SpiritsParamMaster[i];
            }
            else
            {
                ushort diff = 0;
                if (m_SpiritsParamMaster[i].min > param)
                {
                    diff = (ushort)(m_SpiritsParamMaster[i].min - param);
                }
                else if (m_SpiritsParamMaster[i].max < param)
                {
                    diff = (ushort)(param - m_SpiritsParamMaster[i].max);
                }
                if (minDiff > diff)
                {
                    record = m_SpiritsParamMaster[i];
                    minDiff = diff;
                }
            }
        }
        return record;
    }

    public static SpiritsNutsMaster GetSpiritsNutsMasterRecord(uint id)
    {
        if (m_SpiritsNutsMaster == null) return null;
        // Matched on nuts_id. Returns the first match, or null.
        for (int i = 0; i < m_SpiritsNutsMaster.Length; i++)
        {
            if (m_SpiritsNutsMaster[i].nuts_id == id)
            {
                return m_SpiritsNutsMaster[i];
            }
        }
        return null;
    }

    public static SpiritsNutsMaster GetSpiritsNutsMasterFromQueue(uint queue_index)
    {
        SpiritsNutsMaster nutsMaster = null;

        // Reads the nuts ID at queue_index in the queue table and looks it up in the nuts table.
        // queue_index is unsigned, so only the upper bound matters. An index past the end, a null
        // queue entry or a missing table gives null.
        if (m_SpiritsNutsMaster != null && m_SpiritsNutsQueueMaster != null && 0 <= queue_index && queue_index < m_SpiritsNutsQueueMaster.Length)
        {
            var queueMaster = m_SpiritsNutsQueueMaster[queue_index];
            if (queueMaster != null)
            {
                nutsMaster = GetSpiritsNutsMasterRecord(queueMaster.nuts_id);
            }
        }

        return nutsMaster;
    }

	/// ガチャが開催期間内かをチェックする
	static public bool CheckGachaOpen(GachaItemMaster master)
	{
		// Zero in both dates means no period, so the item is always open. Otherwise each nonzero
		// bound is converted by ResidentManager and compared with the current UTC time. Both
		// bounds are inclusive, so a time equal to begin or end still counts as open. A period
		// with only one bound set is open on the other side.
		if(master.begin_date == 0 && master.end_date == 0)
		{
			return true;
		}

		if( master.begin_date != 0 )
		{
			System.DateTime begin_date = Singleton<ResidentManager>.Instance.ConvertIntToDateTime(master.begin_date);
			if( GetNowTimeUTC() < begin_date )
			{
				return false;
			}
		}
		
		if(master.end_date != 0 )
		{
			System.DateTime end_date = Singleton<ResidentManager>.Instance.ConvertIntToDateTime(master.end_date);
			if( GetNowTimeUTC() > end_date )
			{
				return false;
			}
		}
		
		return true;
	}

	/// アクティブパーティのユニットを返す
	public	static MasterDataRTD.UnitData GetUnitActiveParty(int member_num) {
		
		MasterDataRTD.UnitData unit = null;

		// Index of the active stored party, which GetUnitPrty then resolves for the given
		// position.
		int active = m_PartyInfo.ActivePartyNum();

        unit = GetUnitPrty(active, member_num);
		
		return unit;
		
	}
	
	/// 指定した番号のパーティユニットを返す
	public	static MasterDataRTD.UnitData GetUnitPrty(int party_num, int member_num) {
		
		MasterDataRTD.UnitData unit = null;
		
		// Scans every owned unit without stopping, so the last match wins. Returns null when no
		// unit has the slot's ID. m_PlayerUnits must exist.
		ulong instance_id = m_PartyInfo.GetInstanceID(party_num, member_num);
		
		for (int i=0; i<m_PlayerUnits.Count; i++) {
			
			if (m_PlayerUnits[i].instance_id == instance_id) {
				
				unit = m_PlayerUnits[i];
				
			}
			
		}

		return unit;
		
	}
	
	/// ヘルパーユニットデータを引数からcopyする
	public	static void CopyHelperData(System.DateTime time, HelperData[] helpers) {
		
		// Keeps the caller's array itself; later changes to it show here.
		m_HelperDataTime = time;
		
		m_Helpers = helpers;
		
	}
	
	public static bool RecoverPlayerAP()
    {
        // Advances action points locally between server updates, one point per 300 seconds, and
        // keeps the countdowns up to date. It returns true only when this call added points.
        // action_point_recover is handled as a Unix time in seconds, since it is compared against
        // now_rawtime.
        System.DateTime  now_dt = System.DateTime.Now.ToUniversalTime();
        System.TimeSpan now_rawtime = now_dt - new System.DateTime(1970, 1, 1, 0, 0, 0, System.DateTimeKind.Utc);
        bool RetAPRecover = false;

        // The baseline is rebuilt when the server sends a newer recovery time or when AP has gone
        // down since the last call. Otherwise the previous baseline carries on.
        if (m_ComPlayerData.action_point_recover > m_APRecoverSaverUpdate)     //サーバから受け取る時間が更新
        {
            RetAPRecover = true;
        }
        if (m_ComPlayerData.action_point < m_APRecoverCheckAP)                 //行動力が消費された
        {
            RetAPRecover = true;
        }

        m_APRecoverCheckAP = m_ComPlayerData.action_point;                         

        if (RetAPRecover == true)
        {
            m_APRecoverBaseSecond = m_ComPlayerData.action_point_recover;
            m_APRecoverSaverUpdate = m_ComPlayerData.action_point_recover;

            System.TimeSpan rawtime = System.TimeSpan.FromSeconds(m_ComPlayerData.action_point_recover);
            // Full recovery takes 300 seconds per missing point, less the time already passed
            // since the server's recovery time. Example: 10 of 50 AP with the recovery time 100
            // seconds ago gives 40 * 300 - 100 = 11900 seconds.
            m_APRecoverRemainSecondAll = (m_ComPlayerData.max_action_point - (double)m_ComPlayerData.action_point) * 300.0d;

            m_APRecoverRemainSecondAll -= (now_rawtime.TotalSeconds - rawtime.TotalSeconds);

            if (m_APRecoverRemainSecondAll < 0.0d)
            {
                m_APRecoverRemainSecondAll = 0.0d;
            }

            m_APBeforeTime = now_dt;
        }

        //回復不要 最大の状態．
        if (m_ComPlayerData.action_point >= m_ComPlayerData.max_action_point)
        {
            // At or above the maximum, AP is clamped to it, both countdowns are zeroed and the
            // step base moves to now.
            if(m_ComPlayerData.action_point > m_ComPlayerData.max_action_point)
            {
                m_ComPlayerData.action_point = m_ComPlayerData.max_action_point;
            }
            m_APRecoverRemainSecond = 0.0d;
            m_APRecoverRemainSecondAll = 0.0d;
            m_APRecoverBaseSecond = now_rawtime.TotalSeconds;

            return false;
        }

        // The time since the previous call is subtracted from the full-recovery countdown, clamped
        // at zero.
        System.TimeSpan time = now_dt - m_APBeforeTime;

        m_APRecoverRemainSecondAll -= time.TotalSeconds;
        if (m_APRecoverRemainSecondAll < 0.0d)
        {
            m_APRecoverRemainSecondAll = 0.0d;
        }
        m_APBeforeTime = now_dt;

        System.TimeSpan okRawtime = System.TimeSpan.FromSeconds(m_APRecoverBaseSecond);
        // Seconds since the current step base.
        double subtimeSeconds = now_rawtime.TotalSeconds - okRawtime.TotalSeconds;
        double modmiddle;

        //5分回復していた場合．
        if (subtimeSeconds >= 300.0d)
        {
            // One or more whole steps have passed. The base moves forward by the whole steps only,
            // keeping the partial step, and AP rises by the step count, capped at the maximum.
            // Example: base 1000 and now 1710 give 710 seconds and a remainder of 110, so the base
            // becomes 1600 and AP rises by 2.
            modmiddle = subtimeSeconds % 300.0d;

            m_APRecoverBaseSecond = now_rawtime.TotalSeconds - modmiddle;
            m_ComPlayerData.action_point += (int)(subtimeSeconds / 300.0d);

            if (m_ComPlayerData.action_point > m_ComPlayerData.max_action_point)
            {
                m_ComPlayerData.action_point = m_ComPlayerData.max_action_point;
            }

            return true;
        }
        else                    //5分たたないとき．
        {
            // Less than one step has passed. The time to the next point is the full-recovery
            // countdown modulo 300. Example: 1130 seconds left overall gives 3 whole steps and 230
            // seconds to the next point.
            System.TimeSpan spanRemainTime = System.TimeSpan.FromSeconds(m_APRecoverRemainSecondAll);
            double modseconds = spanRemainTime.TotalSeconds;
            double restSecond = 300.0d;

            int restime = (int)(modseconds / restSecond);
            System.TimeSpan subTime = System.TimeSpan.FromSeconds((double)restime * restSecond);
            spanRemainTime = spanRemainTime.Subtract(subTime);
            m_APRecoverRemainSecond = spanRemainTime.TotalSeconds;
        }

        return false;
    }

	/// フレンドデータを引数からcopyする
	public	static void CopyFriendData(System.DateTime time, FriendData[] friends) {
		
		// The timestamp is set even when the friend list is null and the method returns early. The
		// three lists are emptied and refilled from the array.
		m_FriendDataTime = time;
		
		if (m_Friends == null) {
			
			return;
			
		}
		
		m_Friends.Clear();
		m_FriendsPost.Clear();
		m_FriendsApply.Clear();
		
		for (int i=0; i<friends.Length; i++) {
			
			switch (friends[i].friend_status) {
				
			// Status 0 goes to the friend list, 2 (a request received) to m_FriendsPost and 1 (a
			// request sent) to m_FriendsApply. Any other status is kept in none of the lists, but
			// still gets a unit built.
			case 0: m_Friends.Add(friends[i]);break;
			case 2: m_FriendsPost.Add(friends[i]);break;
			case 1: m_FriendsApply.Add(friends[i]);break;
				
			}

			// A fresh UnitData is built for every friend in the array, from its level data,
			// bonuses and equipped accessories. It replaces any unit the friend object already
			// had.
			friends[i].unit = new MasterDataRTD.UnitData();
			friends[i].unit.SetLevelData(friends[i].unit_id, friends[i].unit_level);
			friends[i].unit.bonus_life = friends[i].unit_bonus_life;
			friends[i].unit.bonus_attack = friends[i].unit_bonus_attack;			
			friends[i].unit.bonus_heal = friends[i].unit_bonus_heal;
			friends[i].unit.SetFriendEquipAcceData(friends[i].equip_acce);
			friends[i].unit.SetMasterRecord();
			
		}

	}
	
	/// ヘルパーユニットで友軍に指定されているものを削除
	public static void ClearHelperInParty() {

	}

	/// プレゼントデータを引数からcopyする
	public	static void CopyPresentData(System.DateTime time, PresentData[] presents) {
		
		// Stores the given present objects themselves, in array order, replacing the previous
		// contents.
		m_PresentDataTime = time;

		if (m_Presents == null) {

			m_Presents = new List<PresentData>(200);
			
		}
		else {

			m_Presents.Clear();

		}
		
		for (int i=0; i<presents.Length; i++) {
			
			m_Presents.Add(presents[i]);
			
		}
		
	}
	
	/// FlagCheck ユニットデータが最新か	
	public static bool IsNewestUnits() {
		
		// Unit data has no age limit: any fetch since the last reset counts as current.
		if (m_UnitDataTime == System.DateTime.MinValue) {
			
			return false;
			
		}
		
		return true;
	}

    /// FlagCheck フレンドデータが最新か     //300秒で
    public static bool IsNewestFriends()
    {
        // Friends count as current for 300 seconds after m_FriendDataTime. Age is measured against
        // the device's local clock, so the stored time must come from the same clock. Example:
        // stored 10:00:00 means 10:04:59 is current and 10:05:00 is not.
        if (m_FriendDataTime == System.DateTime.MinValue)
        {   
            return false;
        }

        if ((ClientData.GetNowTime() - m_FriendDataTime).TotalSeconds >= 300.0)
        {
            return false;
        }

        return true;

    }

    /// <summary>
    /// Decides whether a fresh login is needed, checking in order: an explicit request, missing
    /// player or login data, then either the server's next-day timestamp or, with that check off, a
    /// day change in estimated server time. Every call first clears mb_ReLoginTimeStamp.
    /// </summary>
    public static bool IsNeedLogin()
    {
        mb_ReLoginTimeStamp = false;

        if (mb_RequestLogin == true)
        {
            return true;
        }

        if (m_ComPlayerDataTime   == System.DateTime.MinValue ||
            m_PlayerLoginTime     == System.DateTime.MinValue) 
        {
            return true;
        }

        if (mb_LoginTimestampCheck == true)
        {
            // Current UTC time in Unix seconds is past the login's tomorrow_timestamp. The first
            // time a given timestamp is passed, it is remembered. If it is passed again with the
            // same value, mb_ReLoginTimeStamp is set. Both cases request a login. m_PlayerLogin
            // must be set here.
            if ((ClientData.GetNowTimeUTC() - GlobalDefines.UNIX_EPOCH).TotalSeconds > m_PlayerLogin.tomorrow_timestamp)
            {
                //一回やったよの制御
                if (m_PreTommorowTimeStamp != m_PlayerLogin.tomorrow_timestamp)
                {
                    m_PreTommorowTimeStamp = m_PlayerLogin.tomorrow_timestamp;
                }
                else
                {
                    mb_ReLoginTimeStamp = true;
                }

                return true;
            }
        }
        else
        {
            // With the check off, a different day of the month between estimated server time and
            // the saved login-bonus check time only switches the check back on. This call still
            // returns false.
            System.DateTime dt = SaveDataManager.m_LoginBonusChkTime;

            if (GetNowTime_from_Login().Day != dt.Day)
            {
                mb_LoginTimestampCheck = true;
            }
        }

        return false;
    }

    public static bool IsUpdateTomorrowTimeStamp()
    {
        // True when the login's tomorrow_timestamp differs from the one IsNeedLogin last
        // remembered. m_PlayerLogin must be set.
        bool bUpdate = false;

        if (m_PreTommorowTimeStamp != m_PlayerLogin.tomorrow_timestamp)
        {
            bUpdate = true;
        }

        return bUpdate;
    }

	/// FlagCheck プレゼントデータが最新か	
	public static bool IsNewestPresents() {
		
		// Presents count as current for 180 seconds, measured on the device's local clock like the
		// friend check.
		if (m_PresentDataTime == System.DateTime.MinValue) {
			
			return false;
			
		}
		
		if ((ClientData.GetNowTime() - m_PresentDataTime).TotalSeconds >= 180.0) {
			
			return false;
			
		}
		
		return true;
	}	

    /// FlagCheck ヘルパーデータが最新か
    public static bool IsNewestHelpers()
    {
        // Helpers count as current for 120 seconds, measured on the device's local clock.
        if (m_HelperDataTime == System.DateTime.MinValue)
        {
            return false;
        }

        if ((ClientData.GetNowTime() - m_HelperDataTime).TotalSeconds >= 120.0)
        {
            return false;
        }
		
		return true;
	}	
	
	///図鑑フラグを取得する
	public	static bool GetUnitNewFlag(int no) {

        // Reads the bit from the locally saved library flag set.
        return SaveDataManager.m_UnitNewFlag.GetBit(no);		
		
	}

    public static bool GetQuestFirstSelectFlag(int no)
    {
        return SaveDataManager.m_QuestFirstSelectFlag.GetBit(no);
    }

    public static void SetQuestFirstSelectFlag(int no, bool sw)
    {
        // Updates the saved bit, writes the whole flag set under its key and commits preferences
        // straight away.
        SaveDataManager.m_QuestFirstSelectFlag.SetBit(no, sw);
        SaveDataManager.SaveBitFlag("QUEST_FIRST_SELECT_FLAG", SaveDataManager.m_QuestFirstSelectFlag);
        MySharedPrefsCalls_iOS.Commit();
    }

	///フラグを取得する　[tutorial_flags]
	public	static bool GetTutorialFlag(int no) {
		
		// Reads bit no % 8 of byte no / 8. Example: no 15 reads byte 1 with mask 0x80. Numbers
		// above 256 return false without reading the array.
		if (no > 256) {
			
			return false;
			
		}
		
		byte data = m_ComPlayerData.tutorial_flags[no / 8];
		int bit = no % 8;
		
		return ((1 << bit) & data) != 0;
		
	}

    /// <summary>
    /// 新チュートリアルの完了フラグを取得する
    /// </summary>
    /// <param name="type"></param>
    /// <returns></returns>
    public static bool GetNewTutoCompFlag(GlobalDefines.E_TUTO_NEW_500 type)
    {
        bool bFlag = false;
        int tuto_type = (int)type;

        // Same bit layout as GetTutorialFlag, applied to tutorial_new_500 and indexed by the
        // enum's integer value, with no range check.
        byte tuto_data = m_ComPlayerData.tutorial_new_500[tuto_type / 8];
        int tutoBit = tuto_type % 8;
        bFlag = !(((1 << tutoBit) & tuto_data) == 0);

        return bFlag;
    }

    public static void SetNewTutoCompFlag(GlobalDefines.E_TUTO_NEW_500 type)
    {
        // Sets the bit in the in-memory m_ComPlayerData only and logs a warning on each call. Bits
        // cannot be cleared through this method.
        Debug.LogWarning(">Set NewTutoFlag : "+type.ToString());
        int tuto_type = (int)type;
        byte tuto_data = m_ComPlayerData.tutorial_new_500[tuto_type / 8];
        int tutoBit = tuto_type % 8;

        int result = (1 << tutoBit) | tuto_data;

        m_ComPlayerData.tutorial_new_500[tuto_type / 8] = (byte)result;
    }

    public static bool GetExiTutoCompFlag(GlobalDefines.E_TUTO_EXI_500 type)
    {
        bool bFlag = false;
        
        int tuto_type = (int)type;
        // Same bit layout, applied to tutorial_exi_500.
        byte tuto_data = m_ComPlayerData.tutorial_exi_500[tuto_type / 8];
        int tutoBit = tuto_type % 8;
        bFlag = !(((1 << tutoBit) & tuto_data) == 0);

        return bFlag;
    }

	/// クエストフラグを取得する
	public	static bool GetQuestClearFlag(int no) {
		
		// Numbers above 8192 return false. Example: flag 10 reads byte 1 with mask 0x04.
		if (no > 8192) {
			
			return false;
			
		}
		
		byte data = m_ComPlayerData.quest_clear_flags[no / 8];		
		int bit = no % 8;
		
		return ((1 << bit) & data) != 0;
		
	}
	
	/// クエストフラグを立てる
	public	static void SetQuestClearFlag(int no) {
        // Sets the bit with OR in the in-memory flags. Numbers above 8192 are ignored.
        if (no > 8192) {
			
			return;
			
		}
		
		int bit = no % 8;
		
		m_ComPlayerData.quest_clear_flags[no / 8] |= (byte)(1 << bit);
		
	}
	
	/// New_複数フラグを取得する
	public	static bool GetQuestNewFlag(int no) {
		
		// Same bit layout as GetQuestClearFlag, applied to quest_new_flags.
		if (no > 8192) {
			
			return false;
			
		}
		
		byte data = m_ComPlayerData.quest_new_flags[no / 8];
		int bit = no % 8;
		
		return ((1 << bit) & data) != 0;
		
	}	
	
	/// New_複数フラグを立てたり、下げたり
	public	static void SetQuestNewFlag(int no, bool sw) {
		
		// true sets the bit with OR; false clears it by ANDing with the inverted mask, leaving the
		// other seven bits of the byte alone. Example: flag 10 with false ANDs byte 1 with 0xFB.
		if (no > 8192) {
			
			return;
			
		}
		
		int bit = no % 8;
		
		if (sw) {
			
			m_ComPlayerData.quest_new_flags[no / 8] |= (byte)(1 << bit);
			
		}
		else {
			
			m_ComPlayerData.quest_new_flags[no / 8] &= (byte)~(1 << bit);
			
		}
		
	}
	
	/// プレイヤーアクセサリーに追加
	public static AccessoryData AddAccessory(AccessoryData accessory) {
		
		// Adds the accessory, resolves its master record after adding it, and rebuilds the sorted
		// copy. Null input returns null without creating the list.
		if (accessory == null) {
			return null;
			
		}
		
		if (m_PlayerAccessories == null) {
			m_PlayerAccessories = new List<AccessoryData>(1400);
		}
		
		m_PlayerAccessories.Add(accessory);
        accessory.SetMasterRecord();
		
		SortAccessory();
		
		return accessory;
		
	}

    /// プレイヤーアクセサリーから削除
    public static void DeleteAccessories(AccessoryData[] accessories)
    {

        // Removes each listed accessory by instance ID, searching from the end and stopping at the
        // first match. The unit that had it equipped gets UpdateAccessoryMaster right after the
        // removal, and again after SortAccessory has rebuilt the sorted copy. The second pass
        // skips entries with instance ID 0.
        if (m_PlayerAccessories == null || m_PlayerAccessories.Count == 0)
        {
            return;
        }

        for (int i = 0; i < accessories.Length; i++)
        {

            for (int j = m_PlayerAccessories.Count - 1; j >= 0; j--)
            {

                if (m_PlayerAccessories[j] == null || accessories[i] == null)
                {

                    continue;

                }

                if (m_PlayerAccessories[j].instance_id == accessories[i].instance_id)
                {
                    MasterDataRTD.UnitData data = ClientData.GetUnitData(accessories[i].equip_instance_id);

                    m_PlayerAccessories.Remove(m_PlayerAccessories[j]);

                    if (data != null)
                    {
                        data.UpdateAccessoryMaster();
                    }

                    break;

                }

            }

        }

        SortAccessory();

        for (int i = 0; i < accessories.Length; i++)
        {

            if (accessories[i] == null || accessories[i].instance_id == 0)
            {

                continue;

            }

            MasterDataRTD.UnitData data = ClientData.GetUnitData(accessories[i].equip_instance_id);
            if (data != null)
            {
                data.UpdateAccessoryMaster();
            }

        }
    }

    /// プレイヤーアクセサリー情報データを引数からcopyする
    public static void CopyAccessoryData(AccessoryData[] accessories)
    {
        // Replaces the owned accessories with the given ones, which must be non-null, resolving
        // each master record and rebuilding the sorted copy.
        if (ClientData.m_PlayerAccessories == null)
        {
            ClientData.m_PlayerAccessories = new List<AccessoryData>(600);
        }
        else
        {
            ClientData.m_PlayerAccessories.Clear();
        }

        for (int i = 0; i < accessories.Length; i++)
        {

            ClientData.m_PlayerAccessories.Add(accessories[i]);
            ClientData.m_PlayerAccessories[i].SetMasterRecord();

        }

        SortAccessory();

    }

	public static void UnEquipAllAccessory(ulong unit_instance)
    {
        // Calls UnEquip on every accessory equipped to the unit, then rebuilds the sorted copy. An
        // empty or missing list returns early without sorting.
        if (m_PlayerAccessories == null || m_PlayerAccessories.Count == 0)
        {
            return;
        }

        for (int j = m_PlayerAccessories.Count - 1; j >= 0; j--)
        {
            if (m_PlayerAccessories[j] == null)
            {
                continue;
            }

            if (m_PlayerAccessories[j].equip_instance_id == unit_instance)
            {
                m_PlayerAccessories[j].UnEquip();
            }
        }

        SortAccessory();
    }

	public static void SortAccessory()
    {
        // The sorted copy is cleared before the empty check, so with no accessories
        // m_PlayerAcceSort ends up empty.
        if (m_PlayerAcceSort == null)
        {
            m_PlayerAcceSort = new List<AccessoryData>(600);
        }
        else
        {
            m_PlayerAcceSort.Clear();
        }

        if (m_PlayerAccessories == null || m_PlayerAccessories.Count == 0)
        {

            return;

        }

        for (int i = 0; i < m_PlayerAccessories.Count; i++)
        {
            m_PlayerAcceSort.Add(m_PlayerAccessories[i]);
        }

        // Sorts a copy, so m_PlayerAccessories keeps its insertion order.
        System.Comparison<AccessoryData> tmpComp = new System.Comparison<AccessoryData>(Compare_Accessory);
        m_PlayerAcceSort.Sort(tmpComp);

    }


    private static int Compare_Accessory(AccessoryData a, AccessoryData b)
    {
        // sort_priority descending first. Then, only when both have a unit master, attribute
        // ascending and g_id descending. instance_id ascending breaks any remaining tie.
        if (a.sort_priority < b.sort_priority) { return 1; }
        if (a.sort_priority > b.sort_priority) { return -1; }

        if (a.u_master != null && b.u_master != null)
        {
            if (a.u_master.attribute < b.u_master.attribute) { return -1; }
            if (a.u_master.attribute > b.u_master.attribute) { return 1; }

            if (a.u_master.g_id < b.u_master.g_id) { return 1; }
            if (a.u_master.g_id > b.u_master.g_id) { return -1; }
        }

        if (a.instance_id < b.instance_id) { return -1; }
        if (a.instance_id > b.instance_id) { return 1; }

        return 0;
    }



	///マスターデータの取得
	///
	public	static UserRankMaster[] GetUserRankMaster() {
		
		// These getters return the stored arrays themselves, null when not loaded. Writing into
		// the returned array changes the shared table.
		return m_UserRankMaster;
		
	}
	
	/// ログインボーナスマスターデータの取得
	public	static MonthlyLoginBonusMaster[] GetLoginBonusMaster() {
		
		return m_MonthlyLoginBonusMaster;
		
	}

	/// ユニットマスターデータの取得
	public	static UnitMaster[] GetUnitMaster() {
		
		return m_UnitMaster;
		
	}

	/// 個性マスターデータの取得
	public	static PartySkillMaster[] GetPartySkillMaster() {
		
		return m_PartySkillMaster;
		
	}

	/// アクティブスキルマスターデータの取得
	public	static ActiveSkillMaster[] GetActiveSkillMaster() {
		
		return m_ActiveSkillMaster;
		
	}

	///QuestMasterデータ
	///
	public	static QuestMaster[] GetQuestMaster() {
		
		return m_QuestMaster;
		
	}

    ///QuestAreaMasterデータ
    ///
    public static QuestAreaMaster[] GetQuestAreaMaster()
    {
        return m_QuestAreaMaster;
    }

    ///QuestFieldMasterデータ
    ///
    public static QuestFieldMaster[] GetQuestFieldMaster()
    {
        return m_QuestFieldMaster;
    }

    ///QuestWorldMasterデータ
    ///
    public static QuestWorldMaster[] GetQuestWorldMaster()
    {
        return m_QuestWorldMaster;
    }

    ///MapEventMasterデータ
    ///
    public static MapEventMaster[] GetMapEventMaster()
    {
        return m_MapEventMaster;
    }

	///エネミーテーブルマスターデータ
	///
	public	static EnemyTableMaster[] GetEnemyTableMaster() {
		
		return m_EnemyTableMaster;
		
	}

	///エネミーユニットマスターデータ
	///
	public	static EnemyUnitMaster[] GetEnemyUnitMaster() {
		
		return m_EnemyUnitMaster;
		
	}

	///課金アイテムマスターデータ
	///
	public	static ShopProductMaster[] GetShopProductMaster() {
		
		return m_ShopProductMaster;
		
	}
	
	///リミットスキルマスターデータ
	///
	public	static LimitSkillMaster[] GetLimitSkillMaster() {
		
		return m_LimitSkillMaster;
		
	}

    public static void LoadMasterDB_fromMsgPack(MASTERDB db, byte[] data)
    {
        // Unpacks a MessagePack master response of the type matching db and stores its records.
        // UNIT_MASTER also prepares icons for every unit record, and ENEMY_UNIT_MASTER rebuilds
        // m_Enemies. Both shop kinds fill the same field, and unlisted kinds are ignored. Unlike
        // SaveMasterData, no session ID is copied and no binary save is made.
        switch (db)
        {
            case MASTERDB.UNIT_MASTER:
                m_UnitMaster = sm_MsgPack.Unpack<CommunicationRTD.ResponseGetMaster_UnitMaster>(data).GetMaster();
                ReadyIcons();
                break;
            case MASTERDB.PARTY_SKILL_MASTER:
                m_PartySkillMaster = sm_MsgPack.Unpack<CommunicationRTD.ResponseGetMaster_PartySkillMaster>(data).GetMaster();
                break;
            case MASTERDB.PARTY_SKILL_RANK_MASTER:
                m_PartySkillRankMaster = sm_MsgPack.Unpack<CommunicationRTD.ResponseGetMaster_PartySkillRankMaster>(data).GetMaster();
                break;
            case MASTERDB.ACTIVE_SKILL_MASTER:
                m_ActiveSkillMaster = sm_MsgPack.Unpack<CommunicationRTD.ResponseGetMaster_ActiveSkillMaster>(data).GetMaster();
                break;
            case MASTERDB.ACTIVE_SKILL_RANK_MASTER:
                m_ActiveSkillRankMaster = sm_MsgPack.Unpack<CommunicationRTD.ResponseGetMaster_ActiveSkillRankMaster>(data).GetMaster();
                break;
            case MASTERDB.ENEMY_UNIT_MASTER:
                m_EnemyUnitMaster = sm_MsgPack.Unpack<CommunicationRTD.ResponseGetMaster_EnemyUnitMaster>(data).GetMaster();
                // A new dictionary replaces the old one; a repeated enemy ID makes Add throw.
                m_Enemies = new Dictionary<int, EnemyData>();
                for (int i = 0; i < m_EnemyUnitMaster.Length; i++)
                {
                    EnemyData enemy_data = new EnemyData(m_EnemyUnitMaster[i]);
                    m_Enemies.Add(enemy_data.ID, enemy_data);
                }
                break;
            case MASTERDB.QUEST_MASTER:
                m_QuestMaster = sm_MsgPack.Unpack<CommunicationRTD.ResponseGetMaster_QuestMaster>(data).GetMaster();
                break;
            case MASTERDB.USER_RANK_MASTER:
                m_UserRankMaster = sm_MsgPack.Unpack<CommunicationRTD.ResponseGetMaster_UserRankMaster>(data).GetMaster();
                break;
            case MASTERDB.LOGIN_BONUS_MASTER:
                m_MonthlyLoginBonusMaster = sm_MsgPack.Unpack<CommunicationRTD.ResponseGetMaster_LoginBonusMaster>(data).GetMaster();
                break;
            case MASTERDB.SEQUENCE_LOGIN_BONUS_MASTER:
                m_SequenceLoginBonusMaster = sm_MsgPack.Unpack<CommunicationRTD.ResponseGetMaster_SequenceLoginBonusMaster>(data).GetMaster();
                break;
            case MASTERDB.SHOP_PRODUCT_MASTER:
                m_ShopProductMaster = sm_MsgPack.Unpack<CommunicationRTD.ResponseGetMaster_ShopProductMaster>(data).GetMaster();
                break;
            case MASTERDB.SHOP_PRODUCT_MASTER_ANDROID:
                m_ShopProductMaster = sm_MsgPack.Unpack<CommunicationRTD.ResponseGetMaster_ShopProductMaster>(data).GetMaster();
                break;
            case MASTERDB.GLOBAL_PARAM_MASTER:
                m_GlobalParamsMaster = sm_MsgPack.Unpack<CommunicationRTD.ResponseGetMaster_GlobalParamMaster>(data).GetMaster();
                break;
            case MASTERDB.QUEST_CHALLENGE_MASTER:
                m_QuestChallengeMaster = sm_MsgPack.Unpack<CommunicationRTD.ResponseGetMaster_ChallengeMaster>(data).GetMaster();
                break;
            case MASTERDB.QUEST_CHALLENGE_REWARD_MASTER:
                m_QuestChallengeRewardMaster = sm_MsgPack.Unpack<CommunicationRTD.ResponseGetMaster_ChallengeRewardMaster>(data).GetMaster();
                break;
            case MASTERDB.SP_EVENT_MASTER:
                m_SpEventMaster = sm_MsgPack.Unpack<CommunicationRTD.ResponseGetMaster_SpEventMaster>(data).GetMaster();
                break;
            case MASTERDB.QUEST_AREA_MASTER:
                m_QuestAreaMaster = sm_MsgPack.Unpack<CommunicationRTD.ResponseGetMaster_QuestAreaMaster>(data).GetMaster();
                break;
            case MASTERDB.QUEST_FIELD_MASTER:
                m_QuestFieldMaster = sm_MsgPack.Unpack<CommunicationRTD.ResponseGetMaster_QuestFieldMaster>(data).GetMaster();
                break;
            case MASTERDB.QUEST_WORLD_MASTER:
                m_QuestWorldMaster = sm_MsgPack.Unpack<CommunicationRTD.ResponseGetMaster_QuestWorldMaster>(data).GetMaster();
                break;
            case MASTERDB.GACHA_ITEM_MASTER:
                m_GachaItemMaster = sm_MsgPack.Unpack<CommunicationRTD.ResponseGetMaster_GachaItemMaster>(data).GetMaster();
                break;
            case MASTERDB.PANEL_SKILL_MASTER:
                m_PanelSkillMaster = sm_MsgPack.Unpack<CommunicationRTD.ResponseGetMaster_PanelSkillMaster>(data).GetMaster();
                break;
            case MASTERDB.PANEL_SKILL_RANK_MASTER:
                m_PanelSkillRankMaster = sm_MsgPack.Unpack<CommunicationRTD.ResponseGetMaster_PanelSkillRankMaster>(data).GetMaster();
                break;
            case MASTERDB.ACCESSORY_MASTER:
                m_AccessoryMaster = sm_MsgPack.Unpack<CommunicationRTD.ResponseGetMaster_AccessoryMaster>(data).GetMaster();
                break;
            case MASTERDB.LIMIT_SKILL_MASTER:
                m_LimitSkillMaster = sm_MsgPack.Unpack<CommunicationRTD.ResponseGetMaster_LimitSkillMaster>(data).GetMaster();
                break;
            case MASTERDB.LIMIT_SKILL_RANK_MASTER:
                m_LimitSkillRankMaster = sm_MsgPack.Unpack<CommunicationRTD.ResponseGetMaster_LimitSkillRankMaster>(data).GetMaster();
                break;
            case MASTERDB.TALK_DIALOG_MASTER:
                m_TalkDialogHeaderMaster = sm_MsgPack.Unpack<CommunicationRTD.ResponseGetMaster_TalkDialogMaster>(data).GetMaster();
                break;
            case MASTERDB.MAP_EVENT_MASTER:
                m_MapEventMaster = sm_MsgPack.Unpack<CommunicationRTD.ResponseGetMaster_MapEventMaster>(data).GetMaster();
                break;
			case MASTERDB.MAIN_ASSET_BUNDLE_MASTER:
				m_MainAssetBundleMaster = sm_MsgPack.Unpack<CommunicationRTD.ResponseGetMaster_MainAssetBundleMaster>(data).GetMaster();
                break;
			case MASTERDB.QUEST_ASSET_BUNDLE_MASTER:
				m_QuestAssetBundleMaster = sm_MsgPack.Unpack<CommunicationRTD.ResponseGetMaster_QuestAssetBundleMaster>(data).GetMaster();
                break;
            case MASTERDB.SPIRITS_TREE:            m_SpiritsTreeMaster = sm_MsgPack.Unpack<CommunicationRTD.ResponseGetMaster<MasterDataRTD.SpiritsTreeMaster>>(data).GetMaster(); break;
            case MASTERDB.SPIRITS_TREE_NUTS:       m_SpiritsNutsMaster = sm_MsgPack.Unpack<CommunicationRTD.ResponseGetMaster<MasterDataRTD.SpiritsNutsMaster>>(data).GetMaster(); break;
            case MASTERDB.SPIRITS_TREE_NUTS_POS:   m_SpiritsNutsPositionMaster = sm_MsgPack.Unpack<CommunicationRTD.ResponseGetMaster<MasterDataRTD.SpiritsNutsPositionMaster>>(data).GetMaster(); break;
            case MASTERDB.SPIRITS_TREE_ADD:        m_SpiritsAddMaster = sm_MsgPack.Unpack<CommunicationRTD.ResponseGetMaster<MasterDataRTD.SpiritsAddMaster>>(data).GetMaster(); break;
            case MASTERDB.SPIRITS_TREE_COLLECTION: m_SpiritsCollectionMaster = sm_MsgPack.Unpack<CommunicationRTD.ResponseGetMaster<MasterDataRTD.SpiritsCollectionMaster>>(data).GetMaster(); break;
            case MASTERDB.SPIRITS_TREE_ACTION:     m_SpiritsActionMaster = sm_MsgPack.Unpack<CommunicationRTD.ResponseGetMaster<MasterDataRTD.SpiritsActionMaster>>(data).GetMaster(); break;
            case MASTERDB.SPIRITS_TREE_CHIBI_POS:  m_SpiritsPositionMaster = sm_MsgPack.Unpack<CommunicationRTD.ResponseGetMaster<MasterDataRTD.SpiritsPositionMaster>>(data).GetMaster(); break;
            case MASTERDB.SPIRITS_TREE_PARAM:      m_SpiritsParamMaster = sm_MsgPack.Unpack<CommunicationRTD.ResponseGetMaster<MasterDataRTD.SpiritsParamMaster>>(data).GetMaster(); break;
            case MASTERDB.SPIRITS_TREE_NUTS_QUEUE: m_SpiritsNutsQueueMaster = sm_MsgPack.Unpack<CommunicationRTD.ResponseGetMaster<MasterDataRTD.SpiritsNutsQueueMaster>>(data).GetMaster(); break;
            default:
                break;
        }
    }

	public static bool SaveMasterData(MASTERDB db, string str, byte[] bytes, bool sessionCopy)
	{
		// Parses a master response, from the JSON string when one is given and otherwise from the
		// MessagePack bytes, and stores its records in the matching field. The return value is
		// whatever SaveDataManager.SaveMasterDB_Binary reports for the response and its header's
		// hash. It is false when nothing parsed or the response had no header.
		bool isCreated = false;
		CommunicationRTD.ResponseGetMaster responseClass = null;
		CommunicationRTD.MasterDataCommon commonClass = null;

		switch (db)
        {
            case MASTERDB.UNIT_MASTER:
                m_UnitMaster = GetMaster<MasterDataRTD.UnitMaster>(str, bytes, out responseClass, out commonClass);
                break;
            case MASTERDB.PARTY_SKILL_MASTER:
                m_PartySkillMaster = GetMaster<MasterDataRTD.PartySkillMaster>(str, bytes, out responseClass, out commonClass);
                break;
            case MASTERDB.PARTY_SKILL_RANK_MASTER:
                m_PartySkillRankMaster = GetMaster<MasterDataRTD.PartySkillRankMaster>(str, bytes, out responseClass, out commonClass);
                break;
            case MASTERDB.ACTIVE_SKILL_MASTER:
                m_ActiveSkillMaster = GetMaster<MasterDataRTD.ActiveSkillMaster>(str, bytes, out responseClass, out commonClass);
                break;
            case MASTERDB.ACTIVE_SKILL_RANK_MASTER:
                m_ActiveSkillRankMaster = GetMaster<MasterDataRTD.ActiveSkillRankMaster>(str, bytes, out responseClass, out commonClass);
                break;
            case MASTERDB.ENEMY_UNIT_MASTER:
                m_EnemyUnitMaster = GetMaster<MasterDataRTD.EnemyUnitMaster>(str, bytes, out responseClass, out commonClass);
                // The old dictionary is released and a garbage collection requested before the new
                // one is built.
                m_Enemies = null;

                Util.GcCollect();

                m_Enemies = new Dictionary<int, EnemyData>();
                for (int i = 0; i < m_EnemyUnitMaster.Length; i++)
                {
                    EnemyData enemy_data = new EnemyData(m_EnemyUnitMaster[i]);
                    m_Enemies.Add(enemy_data.ID, enemy_data);
                }

                break;
            case MASTERDB.QUEST_MASTER:
                m_QuestMaster = GetMaster<MasterDataRTD.QuestMaster>(str, bytes, out responseClass, out commonClass);
                break;
            case MASTERDB.USER_RANK_MASTER:
                m_UserRankMaster = GetMaster<MasterDataRTD.UserRankMaster>(str, bytes, out responseClass, out commonClass);
                break;
            case MASTERDB.LOGIN_BONUS_MASTER:
                m_MonthlyLoginBonusMaster = GetMaster<MasterDataRTD.MonthlyLoginBonusMaster>(str, bytes, out responseClass, out commonClass);
                break;
            case MASTERDB.SEQUENCE_LOGIN_BONUS_MASTER:
                m_SequenceLoginBonusMaster = GetMaster<MasterDataRTD.SequenceLoginBonusMaster>(str, bytes, out responseClass, out commonClass);
                break;
            case MASTERDB.SHOP_PRODUCT_MASTER:
                m_ShopProductMaster = GetMaster<MasterDataRTD.ShopProductMaster>(str, bytes, out responseClass, out commonClass);
                break;
            case MASTERDB.SHOP_PRODUCT_MASTER_ANDROID:
                m_ShopProductMaster = GetMaster<MasterDataRTD.ShopProductMaster>(str, bytes, out responseClass, out commonClass);
                break;
            case MASTERDB.GLOBAL_PARAM_MASTER:
                m_GlobalParamsMaster = GetMaster<MasterDataRTD.GlobalParamsMaster>(str, bytes, out responseClass, out commonClass);
                break;
            case MASTERDB.QUEST_CHALLENGE_MASTER:
                m_QuestChallengeMaster = GetMaster<MasterDataRTD.QuestChallengeMaster>(str, bytes, out responseClass, out commonClass);
                break;
            case MASTERDB.QUEST_CHALLENGE_REWARD_MASTER:
                m_QuestChallengeRewardMaster = GetMaster<MasterDataRTD.QuestChallengeRewardMaster>(str, bytes, out responseClass, out commonClass);
                break;
            case MASTERDB.SP_EVENT_MASTER:
                m_SpEventMaster = GetMaster<MasterDataRTD.SpEventMaster>(str, bytes, out responseClass, out commonClass);
                break;
            case MASTERDB.QUEST_AREA_MASTER:
                m_QuestAreaMaster = GetMaster<MasterDataRTD.QuestAreaMaster>(str, bytes, out responseClass, out commonClass);
                break;
            case MASTERDB.QUEST_FIELD_MASTER:
                m_QuestFieldMaster = GetMaster<MasterDataRTD.QuestFieldMaster>(str, bytes, out responseClass, out commonClass);
                break;
            case MASTERDB.QUEST_WORLD_MASTER:
                m_QuestWorldMaster = GetMaster<MasterDataRTD.QuestWorldMaster>(str, bytes, out responseClass, out commonClass);
                break;
            case MASTERDB.GACHA_ITEM_MASTER:
                m_GachaItemMaster = GetMaster<MasterDataRTD.GachaItemMaster>(str, bytes, out responseClass, out commonClass);
                break;
            case MASTERDB.PANEL_SKILL_MASTER:
                m_PanelSkillMaster = GetMaster<MasterDataRTD.PanelSkillMaster>(str, bytes, out responseClass, out commonClass);
                break;
            case MASTERDB.PANEL_SKILL_RANK_MASTER:
                m_PanelSkillRankMaster = GetMaster<MasterDataRTD.PanelSkillRankMaster>(str, bytes, out responseClass, out commonClass);
                break;
            case MASTERDB.ACCESSORY_MASTER:
                m_AccessoryMaster = GetMaster<MasterDataRTD.AccessoryMaster>(str, bytes, out responseClass, out commonClass);
                break;
            case MASTERDB.LIMIT_SKILL_MASTER:
                m_LimitSkillMaster = GetMaster<MasterDataRTD.LimitSkillMaster>(str, bytes, out responseClass, out commonClass);
                break;

            case MASTERDB.LIMIT_SKILL_RANK_MASTER:
                m_LimitSkillRankMaster = GetMaster<MasterDataRTD.LimitSkillRankMaster>(str, bytes, out responseClass, out commonClass);
                break;
            case MASTERDB.TALK_DIALOG_MASTER:
                m_TalkDialogHeaderMaster = GetMaster<MasterDataRTD.TalkDialogHeaderMaster>(str, bytes, out responseClass, out commonClass);
                break;
            case MASTERDB.MAP_EVENT_MASTER:
                m_MapEventMaster = GetMaster<MasterDataRTD.MapEventMaster>(str, bytes, out responseClass, out commonClass);
                break;
            case MASTERDB.MAIN_ASSET_BUNDLE_MASTER:
                m_MainAssetBundleMaster = GetMaster<MasterDataRTD.AssetBundleMaster>(str, bytes, out responseClass, out commonClass);
                break;
            case MASTERDB.QUEST_ASSET_BUNDLE_MASTER:
                m_QuestAssetBundleMaster = GetMaster<MasterDataRTD.AssetBundleMaster>(str, bytes, out responseClass, out commonClass);
                break;

            case MASTERDB.SPIRITS_TREE: m_SpiritsTreeMaster = GetMaster<MasterDataRTD.SpiritsTreeMaster>(str, bytes, out responseClass, out commonClass); break;
            case MASTERDB.SPIRITS_TREE_NUTS: m_SpiritsNutsMaster = GetMaster<MasterDataRTD.SpiritsNutsMaster>(str, bytes, out responseClass, out commonClass); break;
            case MASTERDB.SPIRITS_TREE_NUTS_POS: m_SpiritsNutsPositionMaster = GetMaster<MasterDataRTD.SpiritsNutsPositionMaster>(str, bytes, out responseClass, out commonClass); break;
            case MASTERDB.SPIRITS_TREE_ADD: m_SpiritsAddMaster = GetMaster<MasterDataRTD.SpiritsAddMaster>(str, bytes, out responseClass, out commonClass); break;
            case MASTERDB.SPIRITS_TREE_COLLECTION: m_SpiritsCollectionMaster = GetMaster<MasterDataRTD.SpiritsCollectionMaster>(str, bytes, out responseClass, out commonClass); break;
            case MASTERDB.SPIRITS_TREE_ACTION: m_SpiritsActionMaster = GetMaster<MasterDataRTD.SpiritsActionMaster>(str, bytes, out responseClass, out commonClass); break;
            case MASTERDB.SPIRITS_TREE_CHIBI_POS: m_SpiritsPositionMaster = GetMaster<MasterDataRTD.SpiritsPositionMaster>(str, bytes, out responseClass, out commonClass); break;
            case MASTERDB.SPIRITS_TREE_PARAM: m_SpiritsParamMaster = GetMaster<MasterDataRTD.SpiritsParamMaster>(str, bytes, out responseClass, out commonClass); break;
            case MASTERDB.SPIRITS_TREE_NUTS_QUEUE: m_SpiritsNutsQueueMaster = GetMaster<MasterDataRTD.SpiritsNutsQueueMaster>(str, bytes, out responseClass, out commonClass); break;
			default:  break;
		}
		// With sessionCopy set, the response's session ID goes to ComManager even when there is no
		// header to save with.
		if( responseClass != null )
		{
			if( sessionCopy )
			{
				ComManager.SetSessionID(responseClass.session_id);
			}
			if( commonClass != null )
			{
				isCreated = SaveDataManager.SaveMasterDB_Binary(db, commonClass.hash, responseClass);
			}
		}
		
		return isCreated;

	}

	private static T[] GetMaster<T>(string str, byte[] bytes, out CommunicationRTD.ResponseGetMaster baseClass, out CommunicationRTD.MasterDataCommon common)
	{
		// A non-null string wins over bytes. With neither given, every output stays null. The
		// header is the first element of the response's result array.
		CommunicationRTD.ResponseGetMaster_Common<T> respClass = null;
		T[] response = null;
		baseClass = null;
		common = null;

		if (str != null) {
				respClass = LitJson.JsonMapper.ToObject<CommunicationRTD.ResponseGetMaster_Common<T>>(str);
		}
		else if( bytes != null)
		{
			respClass = sm_MsgPack.Unpack<CommunicationRTD.ResponseGetMaster_Common<T>>(bytes);
		}

		if( respClass != null )
		{
			response = respClass.GetMaster();
			baseClass = respClass;

			common = respClass.result[0];
		}

		return response;
	}

	///ID指定で取得
	///
	public	static EnemyData GetEnemyDataFromMasterID(int id) {
		
		// ID 0 returns null at once. A missing key or a null dictionary both throw inside the try,
		// and either exception becomes null.
		if ( 0 == id ) {
			return null;
		}
		
		try {
		
			return m_Enemies[id];
		
		}
		catch {
			
			return null;

		}
		
	}
	
	///ID指定で取得
	///
	public	static EnemyData GetEnemyData(int id) {

		// Checks the dictionary for null up front and does not treat ID 0 specially; a missing key
		// still becomes null through the catch.
		if ( m_Enemies == null ) {
			return null;
		}

		EnemyData retVal;

		try {
		
			retVal = m_Enemies[id];
		
		}
		catch {
			
			retVal = null;

		}

		return retVal;

	}

	// クエスト情報関係
    private static void _QuestCheck()
    {
        // Falls back to the first quest row when none is selected, so the LD_ getters below return
        // that quest's values rather than failing on null. The quest table must be loaded.
        if (m_SelectedQuest == null)
        {
            m_SelectedQuest = m_QuestMaster[0];
        }
    }
    public static MasterDataRTD.QuestMaster GetQuestMaster(int questID)
    {
        // Returns the first quest with the ID, or null. The table is read without a null check.
        MasterDataRTD.QuestMaster retMaster = null;

        for (int i = 0; i < m_QuestMaster.Length; i++)
        {
            if (m_QuestMaster[i].id == questID)
            {
                retMaster = m_QuestMaster[i];
				break;
            }
        }
		
		return retMaster;
    }

    /// <summary>
    /// 強制復帰専用のクエスト設定処理
    /// </summary>
    /// <param name="nQuestID">クエストのID</param>
    public static void LD_SetupRestoreQuest(int nQuestID)
    {
        // Selects the quest with the given ID for resuming a battle. If it is not found, the
        // selection is left null and no flags change. Otherwise the battling and win flags are set
        // before SetupChooseQuest loads its level data.
        m_SelectedQuest = null;

        for (int i = 0; i < m_QuestMaster.Length; i++)
        {
            if (m_QuestMaster[i].id == nQuestID)
            {
                m_SelectedQuest = m_QuestMaster[i];
                break;
            }
        }

        if (m_SelectedQuest == null)
        {
            // 問題外のエラー
            return;
        }

        ClientData.m_Battling = true;
		ClientData.m_BattleWin = true;
        SetupChooseQuest();
    }
    /// <summary>
    /// チュートリアル専用のクエスト設定処理
    /// </summary>
    public static void LD_SetupTutorialQuest()
    {
        // Always uses the first quest row, whatever its ID.
        ClientData.m_Battling = true;
		ClientData.m_BattleWin = true;
        m_SelectedQuest = m_QuestMaster[0];
        SetupChooseQuest();
    }
	public static void LD_SetupTutorialQuest(int quest_id)
    {
        // If quest_id is not found, m_SelectedQuest becomes null, and SetupChooseQuest's call into
        // _QuestCheck then selects the first quest row instead.
        ClientData.m_Battling = true;
		ClientData.m_BattleWin = true;
        m_SelectedQuest = GetQuestMaster(quest_id);
        SetupChooseQuest();
    }
	
    ///■ m_SelectedQuestから各種変数をセットアップ
    public static void SetupChooseQuest()
    {
        // Level data is loaded by the quest ID written in decimal, so quest 10000 reads the entry
        // named 10000. The enemy arrangement is built from the loaded enemy table, so the two
        // match.
        string file_name = LD_GetCurrentQuestID().ToString();
		
        MasterDataRTD.LevelDataMaster level_data = SaveDataManager.LoadLevelDataMasterDB(file_name);

		m_EnemyTable = level_data.enemy_table_master;

        m_EnemyArrange = new MasterDataRTD.EnemyArrangeTable(m_EnemyTable);
		
		m_QuestClearTalkID = level_data.clear_talk_id;
    }
	
	public static string LD_GetCurrentLevelName()
	{
		_QuestCheck();
		return m_SelectedQuest.name;
	}
	
	public static int LD_GetCurrentQuestID()
	{
		_QuestCheck();
        return m_SelectedQuest.id;
	}
	public static int GetCurrentMapID(){
		_QuestCheck();
		return m_SelectedQuest.map;
	}

    public static string GetBannerSpriteName(int mapNo)
    {
        // Map numbers not listed, such as 56 to 58 and anything above 73, fall to the default
        // banner.
        string retVal = null;

        switch (mapNo)
        {
            //平原のクエスト
            case 1:
            case 2:
            case 3:
                retVal = "banner_field";
                break;
            //海辺のクエスト
            case 4:
            case 5:
            case 6:
                retVal = "banner_beach";
                break;
            //高地のクエスト
            case 7:
            case 8:
            case 9:
            case 10:
            case 11:
            case 12:
                retVal = "banner_highland";
                break;
            //深山のクエスト
            case 13:
            case 14:
            case 15:
            case 16:
		    case 17:
            case 18:
                retVal = "banner_mountain";
                break;
            //砂漠のクエスト
            case 19:
            case 20:
            case 21:
            case 22:
            case 23:
            case 24:
                retVal = "banner_desert";
                break;
            //雪原のクエスト
            case 25:
            case 26:
            case 27:
            case 28:
            case 29:
            case 30:
            case 31:
            case 32:
		    case 33:
            case 34:
		    case 35:
            case 36:
                retVal = "banner_snow";
                break;
            //火山のクエスト
            case 37:
            case 38:
                retVal = "banner_volcano";
                break;
            //洞窟のクエスト
            case 39:
                retVal = "banner_cavern";
                break;
            //地下迷宮のクエスト
            case 40:
                retVal = "banner_dungeon";
                break;
            //平原単独のクエスト
            case 41:
                retVal = "banner_field_mono";
                break;
            //深山単独のクエスト
            case 42:
                retVal = "banner_mountain_mono";
                break;
            //砂漠単独のクエスト
            case 43:
                retVal = "banner_desert_mono";
                break;
            //雪原単独のクエスト
            case 44:
                retVal = "banner_snow_mono";
                break;
            //火山単独のクエスト
            case 45:
                retVal = "banner_volcano_mono";
                break;
            //洞窟単独のクエスト
            case 46:
                retVal = "banner_cavern_mono";
                break;
            //地下迷宮単独のクエスト
            case 47:
                retVal = "banner_dungeon_mono";
                break;
            //サクラ
            case 48:
                retVal = "banner_ev_sakura";
                break;
		    //赤鬼
            case 49:
                retVal = "banner_akukan";
                break;
		    //遺跡
            case 50:
                retVal = "banner_iseki";
                break;
		    //塔報酬
		    case 51:
		    case 52:
		    case 53:
                retVal = "banner_tower";
                break;
            //心ダンジョン
            case 54:
                retVal = "banner_mind";
                break;

            //和ノ国
            case 55:
                retVal = "banner_wanokuni";
                break;
            //海境
		    case 59:
		    case 60:
		    case 61:
                retVal = "banner_sea";
                break;

		    //帝国攻略戦(魔晶機関)
		    case 62:
		    case 63:
		    case 64:
		    case 65:
				retVal = "banner_empire";
				break;

		    //廃墓攻略戦
            case 66:
				retVal = "banner_grave";
				break;

		    //仙人攻略戦
            case 67:
            case 68:
            case 69:
				retVal = "banner_sen";
				break;

		    //スカイタワー
            case 70:
            case 71:
            case 72:
				retVal = "banner_sky";
				break;
		    //コラボ
    		case 73:
				retVal = "banner_akb";
				break;

            //上記以外
            default:
                retVal = "banner_field";
                break;
        }

        return retVal;
    }

    public static int GetQuartzNum(int index)
    {
        // Reads paid_point of the store's sale product at index and casts it to int. index must
        // lie within the StoreManager list.
        int quartz = (int)Singleton<StoreManager>.Instance.saleProductList[index].paid_point;

        return quartz;
    }

    /// <summary>
    /// 各ユニットマスターの情報から、アイコンのロードをする
    /// </summary>
    static public void ReadyIcons()
    {
        // Each unit record prepares its own icons; nothing happens before the unit table is
        // loaded.
        if( m_UnitMaster == null )
        {
            return;
        }

        for (int i = 0; i < m_UnitMaster.Length; i++)
        {
            m_UnitMaster[i].ReadyIcons();
        }
    }
    
    /// <summary>
    /// チャレンジのマスターデータの返却
    /// </summary>
    /// <param name="id">取得対象のid</param>
    /// <returns>取得結果</returns>
    static public QuestChallengeMaster GetChallengeMaster(int id)
    {
        // Returns the first challenge row with the ID, or null when the table is missing or no row
        // matches.
        if( m_QuestChallengeMaster == null )
        {
            return null;
        }
		
        for(int i = 0; i < m_QuestChallengeMaster.Length; i++ )
        {
            if( id == m_QuestChallengeMaster[i].id )
            {
                return m_QuestChallengeMaster[i];
            }
        }

        return null;
    }
    
    /// <summary>
    /// クリア報酬マスターの報酬チェック
    /// </summary>
    /// <param name="_Category">対象カテゴリーのid</param>
    /// <returns>取得OK判定</returns>
    static public bool GetCategoryReward(int _Category)
    {
        // True when any reward row has the category; false for a missing table.
        if(m_QuestChallengeRewardMaster == null)
        {
            return false;
        }

        for (int i = 0; i < m_QuestChallengeRewardMaster.Length; i++)
        {
            if(_Category == m_QuestChallengeRewardMaster[i].category)
            {
                return true;
            }
        }
        return false;
    }
    
    /// <summary>
    /// チャレンジ完了判定(Masterからクリア列挙)
    /// </summary>
    /// <param name="questMaster">個別チャレンジマスター情報</param>
    /// <returns>チャレンジ完了判定</returns>
	static public bool GetQuestChallengeComplete( MasterDataRTD.QuestMaster questMaster )
    {		
        // All three challenge slots must be flagged in the login data. Slots holding ID 0 are
        // checked too, so their result depends on how LoginData answers for 0.
        if(!m_PlayerLogin.GetQuesutChallengeFlag(questMaster.id, questMaster.challenge_id_0))
        {
            return false;
        }
		
        if(!m_PlayerLogin.GetQuesutChallengeFlag(questMaster.id, questMaster.challenge_id_1))
        {
            return false;
        }
		
        if(!m_PlayerLogin.GetQuesutChallengeFlag(questMaster.id, questMaster.challenge_id_2))
        {
            return false;
        }
		
        return true;
    }

    /// <summary>
    /// エリア内のチャレンジが全てクリアしているかをチェック
    /// </summary>
    /// <param name="areaId">対象のエリアid</param>
    /// <returns>クリア結果</returns>
    static public bool GetAreaChallengeComplete(int areaId, bool OpenQuestOnly)
    {
        // True only when every nonzero challenge of every quest in the area is flagged and at
        // least one was counted. With OpenQuestOnly, quests that UtilQuest does not report as open
        // are left out. Example: an area whose quests have no challenges returns false.
        int IntChalNum = 0;
        for (int i = 0; i < m_QuestMaster.Length; i++)
        {
            if (m_QuestMaster[i].parent_area_id == areaId)
            {
                if (OpenQuestOnly)
                {
                    if (!UtilQuest.GetOpenQuest(m_QuestMaster[i].id))
                    {
                        continue;
                    }
                }

                if (m_QuestMaster[i].challenge_id_0 != 0)
                {
                    if (!m_PlayerLogin.GetQuesutChallengeFlag(m_QuestMaster[i].id, m_QuestMaster[i].challenge_id_0))
                    {
                        return false;
                    }

                    IntChalNum++;
                }

                if (m_QuestMaster[i].challenge_id_1 != 0)
                {
                    if (!m_PlayerLogin.GetQuesutChallengeFlag(m_QuestMaster[i].id, m_QuestMaster[i].challenge_id_1))
                    {
                        return false;
                    }

                    IntChalNum++;
                }

                if (m_QuestMaster[i].challenge_id_2 != 0)
                {
                    if (!m_PlayerLogin.GetQuesutChallengeFlag(m_QuestMaster[i].id, m_QuestMaster[i].challenge_id_2))
                    {
                        return false;
                    }

                    IntChalNum++;
                }
            }
        }
        if (IntChalNum == 0)
        {
            return false;
        }

        return true;
    }
    
    /// <summary>
    /// クエストがクリアできているかどうか
    /// </summary>
    /// <param name="areaId">対象のエリアid</param>
    /// <returns>クリア結果</returns>
    static public bool GetAreaClearComplete(int areaId, bool OpenQuestOnly)
    {
        // True when every counted quest in the area has its clear flag and at least one quest was
        // counted. Any uncleared quest returns false at once.
        int IntChalNum = 0;
        for (int i = 0; i < m_QuestMaster.Length; i++)
        {
            if (m_QuestMaster[i].parent_area_id == areaId)
            {
                if (OpenQuestOnly)
                {
                    if (!UtilQuest.GetOpenQuest(m_QuestMaster[i].id))
                    {
                        continue;
                    }
                }

                if (GetQuestClearFlag(m_QuestMaster[i].flag_no)) {
                    IntChalNum++;
                }
                else {
						return false;
				}
            }
        }
        if (IntChalNum == 0)
        {
            return false;
        }

        return true;
    }
	
    /// <summary>
    /// クエストがクリアできているかどうか
    /// </summary>
    /// <param name="questID">クエストID</param>
    /// <returns>クリア結果</returns>
	static public bool GetClearQuest( int questID )
    {
        // クエストが存在しているか調査
        for (int i = 0; i < m_QuestMaster.Length; i++)
        {
            // Stops at the first quest with the ID and answers with its clear flag, which is
            // looked up by flag_no rather than by quest ID.
            if (m_QuestMaster[i].id == questID)
            {
                //クエストが存在していたらクリアフラグを調査
                if (GetQuestClearFlag(m_QuestMaster[i].flag_no))
                {
                    return true;
                }
                return false;
            }
        }
		return false;
    }
	
    /// <summary>
    /// カテゴリー報酬が受け取れるかどうか
    /// </summary>
    /// <param name="category">カテゴリーid</param>
    /// <returns>受け取れるかどうか</returns>
	public static bool GetAreaPresentComplete(int category)
    {
        // True when every reward row of the category has been received according to the login data
        // and the category has at least one row. The reward table is read without a null check.
        int rewardId = 0;
        for (int i = 0; i < m_QuestChallengeRewardMaster.Length; i++)
        {
            if (m_QuestChallengeRewardMaster[i].category == category)
            {
                if(!m_PlayerLogin.GetChallengeRewardPresentFlag(m_QuestChallengeRewardMaster[i].id))
                {
                    return false;
                }
                rewardId++;
            }
        }
		
        if( rewardId == 0 )
        {
            return false;
        }

        return true;
    }
	
    /// <summary>
    /// 次の報酬情報の取得
    /// </summary>
    /// <param name="totalNum">クリアナンバー</param>
    /// <param name="category">カテゴリ</param>
    /// <returns>報酬情報</returns>
    static public QuestChallengeRewardMaster GetNextAreaRewardMaster(int totalNum, int category)
    {
        // Returns the first row, in table order, of the category whose point requirement has been
        // reached and which has not been received. Example: rows needing 5, 10 and 20 with
        // totalNum 12, and the 5 row already received, give the 10 row.
        if(m_QuestChallengeRewardMaster == null)
        {
            return null;
        }

        for (int i = 0; i < m_QuestChallengeRewardMaster.Length; i++)
        {
            if ( m_QuestChallengeRewardMaster[i].category == category &&
                 totalNum >= m_QuestChallengeRewardMaster[i].point &&
                 !m_PlayerLogin.GetChallengeRewardPresentFlag(m_QuestChallengeRewardMaster[i].id))
            {
                return m_QuestChallengeRewardMaster[i];
            }
        }
        return null;
    }

    /// <summary>
    /// 次の報酬情報の取得
    /// </summary>
    /// <param name="category">カテゴリ</param>
    /// <returns>報酬情報</returns>
    static public QuestChallengeRewardMaster GetNextAreaRewardMaster(int category)
    {
        // Ignores points and returns the first unreceived row of the category. The table is read
        // without a null check.
        for (int i = 0; i < m_QuestChallengeRewardMaster.Length; i++)
        {
            if(m_QuestChallengeRewardMaster[i].category == category &&
               !m_PlayerLogin.GetChallengeRewardPresentFlag(m_QuestChallengeRewardMaster[i].id))
            {
                return m_QuestChallengeRewardMaster[i];
            }
        }
        return null;
    }
    
    /// <summary>
    /// エリアのチャレンジ達成数
    /// </summary>
    /// <param name="areaId">クリア数を確認したいエリアID</param>
    /// <returns>クリア数</returns>
	static public int GetAreaChallengeClearNumber( int areaId )
    {
        // Counts flagged challenge slots across the area's quests, including slots whose ID is 0,
        // and without the open-quest filter the completion checks offer.
        int AreaClearNumber = 0;
        for (int i = 0; i < m_QuestMaster.Length; i++)
        {
            if (m_QuestMaster[i].parent_area_id == areaId)
            {
                if(m_PlayerLogin.GetQuesutChallengeFlag(m_QuestMaster[i].id, m_QuestMaster[i].challenge_id_0))
                {
                    AreaClearNumber++;
                }
				if(m_PlayerLogin.GetQuesutChallengeFlag(m_QuestMaster[i].id, m_QuestMaster[i].challenge_id_1))
                {
                    AreaClearNumber++;
                }
                if(m_PlayerLogin.GetQuesutChallengeFlag(m_QuestMaster[i].id, m_QuestMaster[i].challenge_id_2))
                {
                    AreaClearNumber++;
                }
            }
        }
        return AreaClearNumber;
    }
	
    ///アクセサリーマスター
    public static MasterDataRTD.AccessoryMaster GetAccessoryMaster(int id)
    {
        // Returns the first accessory row with the ID, or null. The table is read without a null
        // check.
        for (int i = 0; i < m_AccessoryMaster.Length; i++)
        {

            if (m_AccessoryMaster[i].id == id)
            {

                return m_AccessoryMaster[i];

            }

        }

        return null;
    }
	
    /// <summary>
    /// ダイアログの内容を取得
    /// </summary>
    /// <param name="id">ダイアログヘッダID</param>
    /// <returns></returns>
	public static TalkDialogHeaderMaster GetTalkDialogHeaderMaster(uint id)
    {
        // Returns the first dialog header with the ID, or null when the table is missing.
        if(m_TalkDialogHeaderMaster != null )
        {
            for(int i = 0; i < m_TalkDialogHeaderMaster.Length; i++)
            {
		        if(id == m_TalkDialogHeaderMaster[i].id)
		        {
			        return m_TalkDialogHeaderMaster[i];
		        }
            }
        }
        return null;
    }
	
 	/// <summary>
    /// ダイアログの内容を取得
    /// </summary>
    /// <param name="type">タイプ</param>
    /// <param name="param"></param>
    /// <returns></returns>
	public static uint GetTalkDialogHeaderMasterID(byte type, uint param)
    {
        // Returns the ID of the first header matching both type and param. Returns 0 when none
        // matches or the table is missing.
        if(m_TalkDialogHeaderMaster != null )
        {
            for(int i = 0; i < m_TalkDialogHeaderMaster.Length; i++)
            {
		        if( type  == m_TalkDialogHeaderMaster[i].type &&
					param == m_TalkDialogHeaderMaster[i].param)
		        {
			        return m_TalkDialogHeaderMaster[i].id;
		        }
            }
        }
        return 0;
    }
	
    /// <summary>
    /// 階層クリア時の情報を初期化する
    /// </summary>
    public static void QuestHierarchyClear()
    {
		// Resets floor progress and empties the results list, creating it when needed.
		m_QuestNextHierarchy = false;
        m_QuestHierarchy = 0;

        if (m_QuestResult == null)
        {
            m_QuestResult = new List<QuestResultData>(4);
        }
        else
        {
            m_QuestResult.Clear();
        }
    }

    public static void NowQuestResultSave()
    {
        // Appends a snapshot of the current quest's results to m_QuestResult, creating the list
        // when needed. m_Books must be non-null because its Count is read. At most the first five
        // drops are copied, each into a new DropBooks.
        QuestResultData retBuff = new QuestResultData();

        retBuff.m_QuestID = m_SelectedQuest.id;
        retBuff.m_QuestHierarchy = m_QuestHierarchy;
        retBuff.m_GetMoney = m_GotMoney;
        retBuff.m_GetExp = m_GotExp;
        retBuff.m_PartySoul = m_GotSoul;

        int nBooksCount = m_Books.Count;
        if (nBooksCount > 5)
        {
            nBooksCount = 5;
        }

        if (nBooksCount > 0)
        {
            if (retBuff.m_Books == null)
            {
                retBuff.m_Books = new List<DropBooks>(nBooksCount);
            }
            else
            {
                retBuff.m_Books.Clear();
            }

            for (int i = 0; i < nBooksCount; i++)
            {
                DropBooks BookBuff = new DropBooks();
                BookBuff.id = m_Books[i].id;
                BookBuff.level = m_Books[i].level;
                retBuff.m_Books.Add(BookBuff);
            }
        }
        else
        {
            retBuff.m_Books = null;
        }

        // The challenge ID list is copied, so later changes to m_ChallengeID do not alter the
        // snapshot.
        if (m_ChallengeID != null)
        {
            retBuff.m_ChallengeID = new List<int>(m_ChallengeID);
        }

        retBuff.m_GetEventPoint = PlayerData.GetEventPoint();
		
        // Five attribute experience values, one per index, taken from PlayerData.
        for(int i=0;i<5;i++)
		{
			retBuff.m_AttributeExp[i] = PlayerData.GetAttributeExp(i);		
		}
			
        retBuff.m_GetUnitExp = (uint)PlayerData.GetUnitExp();

        retBuff.m_KillEnemyCount = m_KillCount;

        if (m_QuestResult == null)
        {
            QuestHierarchyClear();
        }

        m_QuestResult.Add(retBuff);
    }

    public static QuestMaster GetQuestMasterFromQuestID(int questID)
    {
		QuestMaster[] QuestMasters = GetQuestMaster();
		
        for (int i = 0; i < QuestMasters.Length; i++)
        {
            if (QuestMasters[i].id == questID)
            {
                return QuestMasters[i];
            }
        }

        //値が合うものが無かったらnullを返す
        return null;
    }

    /// <summary>
    /// AreaIDからAreaMasterDataを取得
    /// </summary>
    /// <param name="areaId">areaid</param>
    /// <returns></returns>
    public static QuestAreaMaster GetQuestAreaMaster(int areaId)
    {
        if (m_QuestAreaMaster == null) return null;

        QuestAreaMaster retData = null;
        foreach (var data in m_QuestAreaMaster)
        {
            if (data.id == areaId)
            {
                retData = data;
				break;
            }
        }

        return retData;
    }

    /// <summary>
    /// プレイヤーユニットのマスターデータを更新する
    /// </summary>
    public static void UpdatePlayerUnits()
    {
        // Re-resolves every owned unit's master record from the current tables. m_PlayerUnits must
        // exist.
        for (int i = 0; i < m_PlayerUnits.Count; i++)
        {
            m_PlayerUnits[i].SetMasterRecord();
        }
    }

	//テストコードで追加
	public static void CreateDummyPartyInfo() {
		
		// Only when no party info exists: creates one active party whose five positions hold
		// instance IDs 1, 2, 3, 0, 0.
		if (m_PartyInfo == null) {
			
			m_PartyInfo = new MasterDataRTD.PartyInfo();
			m_PartyInfo.active = 0;
			m_PartyInfo.party = new MasterDataRTD.PartyInfo.Units[1];
			m_PartyInfo.party[0].instanceIds = new ulong[5];
			for (int i=0; i<m_PartyInfo.party[0].instanceIds.Length; i++) {
				
				if (i < 3) {
					
					m_PartyInfo.party[0].instanceIds[i] = (ulong)i + 1;
					
				}
				else {
					
					m_PartyInfo.party[0].instanceIds[i] = 0;
					
				}
				
			}
			
		}
		
	}

    public static MasterDataRTD.UnitData GetFriendUnit()
    {
        // Returns the unit of the first FRIEND or HELPER slot, or null when the party has none.
        MasterDataRTD.UnitData unit = null;

        for (int i = 0; i < m_UnitParty.Count; i++) {

			if (m_UnitParty[i] != null) {

				if (m_UnitParty[i].kind == UnitParty.E_KIND.FRIEND || m_UnitParty[i].kind == UnitParty.E_KIND.HELPER) {

					unit = m_UnitParty[i].unit;
					break;

				}

			}

		}

		return unit;
    }
	
	public static bool CheckGachaHit()
	{
		// True when the first gacha result has a null entry in its unit list. False when there are
		// no results or the first has no list.
		bool is_hit = false;
		
		if( m_GachaGetUnits != null )
		{
			if( m_GachaGetUnits[0].m_GetUnits != null )
			{
				for( int i = 0; i < m_GachaGetUnits[0].m_GetUnits.Length; i++ )
				{
					if(m_GachaGetUnits[0].m_GetUnits[i] == null )
					{
						is_hit = true;
						break;
					}
				}
			}
		}
		return is_hit;
	}
	public static MasterDataRTD.AccessoryData[] GetEquipAccessories(ulong unitInstanceId)
	{
		// Collects up to six accessories equipped to the unit, in the order of m_PlayerAcceSort,
		// into a six-entry array padded with nulls. Example: three equipped accessories fill
		// indices 0 to 2 and leave 3 to 5 null.
		AccessoryData[] retAccessories = new AccessoryData[6];
		
		int nMaxNum = 0;
		if( m_PlayerAcceSort != null)
		{
			nMaxNum = m_PlayerAcceSort.Count;	
		}
		
		int befor_push_num = 0;
		for( int i = 0; i < nMaxNum; i++ )
		{
			if( m_PlayerAcceSort[ i ].equip_instance_id == unitInstanceId )
			{
				AccessoryData data = m_PlayerAcceSort[ i ];
				if( data != null )
				{
					retAccessories[befor_push_num] = data;
					befor_push_num += 1;
				}
			}
			
			if( befor_push_num >= 6 )
			{
				//ループ終了．
				break;
			}
		}
		
		return retAccessories;
	}

    public static MasterDataRTD.AccessoryData[] GetFriendEquipAccessories(FriendEquipAccessory[] equip_acce)
    {

        // Builds unowned accessory records (instance ID 0) from a friend's equipped unit IDs,
        // keeping only those with a master record, up to six. A null input gives six nulls.
        AccessoryData[] retAccessories = new AccessoryData[6];

        if (equip_acce == null)
        {
            return retAccessories;
        }

        int nMaxNum = 0;
        if (equip_acce != null)
        {
            nMaxNum = equip_acce.Length;
        }

        int befor_push_num = 0;

        for (int i = 0; i < nMaxNum; i++)
        {

            AccessoryData data = new AccessoryData();
            data.instance_id = 0;
            data.unit_id = equip_acce[i].unit_id;
            data.SetMasterRecord();

            if (data.master != null)
            {

                retAccessories[befor_push_num] = data;
                befor_push_num += 1;

            }

            if (befor_push_num >= 6)
            {
                //ループ終了．
                break;
            }

        }

        // Pairwise exchange sort with Compare_Accessory. Kept records fill the front contiguously,
        // so the null entries skipped here are only at the end.
        for (int i = 0; i < retAccessories.Length - 1; i++)
        {
            if (retAccessories[i] == null)
            {

                continue;

            }

            for (int j = i + 1; j < retAccessories.Length; j++)
            {

                if (retAccessories[j] == null)
                {

                    continue;

                }

                int ret = Compare_Accessory(retAccessories[i], retAccessories[j]);

                if (ret > 0)
                {

                    AccessoryData kari = retAccessories[i];
                    retAccessories[i] = retAccessories[j];
                    retAccessories[j] = kari;

                }

            }

        }

        return retAccessories;
    }
	
    public static void StoreData_MsgPack(object data, string file_name)
    {
    }

    // デバッグ用。オブジェクト(RESTKITのレスポンスデータなど)をMessagePackに変換して保存する
    //
    public static void StoreDataToPC_MsgPack(object data, string path)
    {
        // Packs any object with the shared MessagePack packer and writes the bytes to the given
        // path.
        var bytes = sm_MsgPack.Pack(data);
        Util.SaveBinaryFile(path, bytes);
    }
	
	public static bool openAccessory
	{
		get
		{
			bool retVal = false;
			
			// Accessories count as open once tutorial flag 15 is set.
			retVal = GetTutorialFlag(15);
			
			return retVal;
		}
	}


	public static void SortFriend(E_SORT sortType)
    {
        // Sorts m_Friends in place; the request lists are not touched. Kinds without a case use
        // BeFriendComparer.
        switch (sortType)
        { 
            case E_SORT.DATE:
                m_Friends.Sort(new FriendData.BeFriendComparer());
                break;
            case E_SORT.LOG_IN_LATE:
                m_Friends.Sort(new FriendData.LogInComparer_Late());
                break;
            case E_SORT.LOG_IN_FIRST:
                m_Friends.Sort(new FriendData.LogInComparer_First());
                break;
            case E_SORT.RANK_LOW:
                m_Friends.Sort(new FriendData.RankComparer_Low());
                break;
            case E_SORT.RANK_HIGH:
                m_Friends.Sort(new FriendData.RankComparer_High());
                break;
            case E_SORT.ELEMENT:
                m_Friends.Sort(new FriendData.ElementComparer());
                break;
            case E_SORT.CLASS:
                m_Friends.Sort(new FriendData.WeaponComparer());
                break;
            default:
                m_Friends.Sort(new FriendData.BeFriendComparer());
                break;
        }

    }

    #region ダイアログクリアデータの消去
    public static void ClearTalkData()
    {
        // Clears the stored clear-talk ID and the held talk data.
        m_QuestClearTalkID = 0;
        m_TalkDataTemp = null;
    }

    #endregion

    /// チュートリアルフラグを取得する
    public bool GetTutorialFlags(byte index)
    {
        bool bFlag = false;
        // Reads bit index % 8 of byte index / 8 of tutorial_flags. Indexes from flagMax - 1 up
        // return false. Unlike the static methods here, this one is called on an instance.
        int flagMax = m_ComPlayerData.tutorial_flags.Length * 8;

        if (index >= 0 && index < flagMax - 1)
        {
            int bit = index % 8;
            byte data = m_ComPlayerData.tutorial_flags[index / 8];
            bFlag = !(((1 << bit) & data) == 0);
        }

        return bFlag;
    }

    /// 旧ユーザーかどうか
    public static bool IsClassicUser()
    {
        bool retVal = false;

        // Decided by tutorial flag 1 alone.
        if (GetTutorialFlag(1))
        {
            retVal = true;
        }

        return retVal;
    }

    /// 最初のチュートリアルクエストをクリアしているか
    public static bool IsFirstTutoQuestClear()
    {
        // True when either the new or the existing tutorial flow recorded the first quest as
        // cleared.
        bool bNew = GetNewTutoCompFlag(GlobalDefines.E_TUTO_NEW_500.QUEST_01_CLEAR);
        bool bExi = GetExiTutoCompFlag(GlobalDefines.E_TUTO_EXI_500.QUEST_01_CLEAR);

        return bNew || bExi;
    }

    /// メインユニットを取得しているか
    public static bool IsGetMainUnit()
    {
        bool retVal = false;
        // True when either flow recorded its main unit step as done.
        bool bNew = GetNewTutoCompFlag(GlobalDefines.E_TUTO_NEW_500.CREATE_USER);
        bool bExi = GetExiTutoCompFlag(GlobalDefines.E_TUTO_EXI_500.SELECT_UNIT);

        retVal = bNew || bExi;

        return retVal;
    }

    /// 旧ユーザーかどうか（クエストクリア状況とメインユニットの所持から判定）
    public static bool IsOldUser()
    {
        bool retVal = false;

        // Without login, logs a warning and returns false. Otherwise the result is true if quest
        // 10000 is cleared, then if any of the four main unit IDs is in the login's unit
        // collection, then if any of them is among the owned units. m_PlayerUnits must exist for
        // the last check.
        if (m_PlayerLogin != null)
        {
            retVal = GetClearQuest(10000);

            if (!retVal)
            {
                int unitId = 0;

                if (m_PlayerLogin.unit_collection.Count > 0)
                {
                    for (int i = 0; i < m_PlayerLogin.unit_collection.Count; i++)
                    {
                        unitId = (int)m_PlayerLogin.unit_collection[i].unit_id;

                        for (int j = 0; j < 4; j++)
                        {
                            if (GlobalDefines.getMainUnitID(j) == unitId)
                            {
                                retVal = true;
                                break;
                            }
                        }

                        if (retVal)
                        {
                            break;
                        }
                    }
                }

                if (!retVal)
                {
                    for (int i = 0; i < m_PlayerUnits.Count; i++)
                    {
                        unitId = m_PlayerUnits[i].unit_id;

                        for (int j = 0; j < 4; j++)
                        {
                            if (GlobalDefines.getMainUnitID(j) == unitId)
                            {
                                retVal = true;
                                break;
                            }
                        }

                        if (retVal)
                        {
                            break;
                        }
                    }
                }
            }
        }
        else
        {
            Debug.LogWarning(">Not Login...");
        }

        return retVal;
    }

    /// 選択中のクエストがチュートリアルクエストか
    public static bool IsTutorialQuest()
    {
        bool retVal = false;

        if (m_SelectedQuest != null)
        {
            // Nine quest IDs count as tutorial quests; IsNewTutorialQuest below accepts four of
            // them.
            if (m_SelectedQuest.id == 80000 ||
                m_SelectedQuest.id == 80001 ||
                m_SelectedQuest.id == 80002 ||
                m_SelectedQuest.id == 80005 ||
                m_SelectedQuest.id == 80003 ||
                m_SelectedQuest.id == 80006 ||
                m_SelectedQuest.id == 80007 ||
                m_SelectedQuest.id == 80008 ||
                m_SelectedQuest.id == 80004)
            {
                retVal = true;
            }
        }

        return retVal;
    }

    /// 旧チュートリアル1をクリアしているか
    public static bool IsCleared_OLD_Tutorial_1()
    {
        bool bClear = false;

        // True when any of the four listed quests is cleared or the existing flow recorded its
        // first quest clear.
        if (GetClearQuest(80003) || GetClearQuest(80006) || GetClearQuest(80007) || GetClearQuest(80008))
        {
            bClear = true;
        }

        bool bExi = GetExiTutoCompFlag(GlobalDefines.E_TUTO_EXI_500.QUEST_01_CLEAR);

        return bClear || bExi;
    }

    /// 旧ユーザー用のチュートリアルクエストIDを取得する
    public static int GetOldUserTutorialID_1()
    {
        int questId = 0;

        // The first main unit, in SOWRD, LANCE, ARROW, ROD order, found in the login collection
        // picks the quest: 80003, 80006, 80007 or 80008 in the same order. With none found the
        // result is 80003. m_PlayerLogin must be set.
        int[] mainUnitIds = new int[] {
            GlobalDefines.GetMainUnitID(GlobalDefines.E_MAIN_UNIT_ID.SOWRD),
            GlobalDefines.GetMainUnitID(GlobalDefines.E_MAIN_UNIT_ID.LANCE),
            GlobalDefines.GetMainUnitID(GlobalDefines.E_MAIN_UNIT_ID.ARROW),
            GlobalDefines.GetMainUnitID(GlobalDefines.E_MAIN_UNIT_ID.ROD),
        };

        UnitMaster master = null;

        for (int i = 0; i < mainUnitIds.Length; i++)
        {
            master = GetUnitMasterRecord(mainUnitIds[i]);

            if (master != null)
            {
                if (m_PlayerLogin.GetCollectData((uint)master.id) != null)
                {
                    switch (i)
                    {
                        case 0: questId = 80003; break;
                        case 1: questId = 80006; break;
                        case 2: questId = 80007; break;
                        case 3: questId = 80008; break;
                    }
                }

                if (questId != 0)
                {
                    break;
                }
            }
        }

        if (questId == 0)
        {
            questId = 80003;
        }

        return questId;
    }

    /// 選択中のクエストが新チュートリアルクエストか
    public static bool IsNewTutorialQuest()
    {
        bool retVal = false;

        if (m_SelectedQuest != null)
        {
            // Only these four IDs count as new-flow tutorial quests.
            if (m_SelectedQuest.id == 80000 ||
                m_SelectedQuest.id == 80001 ||
                m_SelectedQuest.id == 80002 ||
                m_SelectedQuest.id == 80005)
            {
                retVal = true;
            }
        }

        return retVal;
    }

	/// <summary>
	/// Drop entry with its ID and level; NowQuestResultSave copies these into new instances.
	/// </summary>
	public class DropBooks{
		public int id;
		public int level;
	}

    //セーブ情報
    public class QuestResultData
    {
        //クエストID
        public int m_QuestID;

        //階層
        public int m_QuestHierarchy;

        //獲得したお金
        public uint m_GetMoney;

        //獲得した経験値
        public uint m_GetExp;

        //ドロップ
        public List<DropBooks> m_Books = null;

        //獲得したソウル
        public uint m_PartySoul;

        //達成したチャレンジ
        public List<int> m_ChallengeID = null;
        
        //獲得したイベントポイント
        public int m_GetEventPoint = 0;
		//属性経験値
		public int[] m_AttributeExp = new int[5];
		
		//獲得したユニット経験値
		public uint m_GetUnitExp = 0;
		
        //倒した敵の数
        public int m_KillEnemyCount;

        //成長したユニット
        public CommunicationRTD.GrownUnit[] m_GrownUnits = null;

        //追加のゲームマネー
        public uint m_AddGameMoney;
    }
	
	
	/// <summary>
    /// ユニット図鑑の取得状態 (UnitCollection.status: 0 未取得, 100 取得)
    /// </summary>
    public enum UnitCollectionStatus : byte {
        ITEM_COLLECTION_STATUS_CLOSE = 0,
        ITEM_COLLECTION_STATUS_OPEN = 100,
    }

	/// <summary>
    /// COMPARE TYPE列挙
    /// </summary>
    public enum COMPARE_TYPE : byte {
        /// <summary>
        /// Keys for Compare_custom. ALL has no case there, so it adds no ordering.
        /// </summary>
        INSTANCEID,	///プレイヤーユニット固有ID
        ZUKAN,		///図鑑ID
        LEVEL,		///レベル
        ATTRIBUTE,	///属性
        HP,			///HP
        ATTACK,		///攻撃
        HEAL,		///回復
        CLASS,		///武器種
        RERA,		///レア度
        ALL,		///全部ソート
    }

    /// 定数ソート基本型列挙
    public enum E_SORT : int {

        /// <summary>
        /// DEFAULT to RARE have unit comparers in SortUnit, and the later kinds are used by
        /// SortFriend. MAX is the kind count, and passing it to SortUnit requests the next kind.
        /// </summary>
        DEFAULT,
        DATE,
        HP,
        STR,
        HEAL,
        CLASS,
        LEVEL,
        RARE,

		LOG_IN_LATE,
		LOG_IN_FIRST,

		RANK_LOW,
		RANK_HIGH,
		ELEMENT,
		MAX,

    }

    /// <summary>
    /// One party slot. kind tells whose unit it holds. New slots start as NONE with no unit, and
    /// the methods in this class set a kind when they store one.
    /// </summary>
    [System.Serializable]
    public class UnitParty
    {
        public enum E_KIND
        {
            NONE,
            PLAYER,
            FRIEND,
            HELPER,
        }

        public E_KIND kind;
        public MasterDataRTD.UnitData unit;

        public UnitParty()
        {
            this.kind = E_KIND.NONE;
            this.unit = null;
        }
    }

	/// <summary>
	/// Tells which of m_QuestAreaID and m_MapEventID is current; set by SetQuestAreaID and
	/// SetMapEventID.
	/// </summary>
	public enum eQuestGroup
	{
        AREA_MASTER,
        MAPEVENT_MASTER,
    }    

    /// <summary>
    /// Delegates created once, on first use, and then reused. They only touch the static
    /// enhancement arrays, which each update zeroes first, so reuse carries no values over.
    /// </summary>
    private static ClientData.Action                        sm_LifeAttrEnhanceAction;
    private static ClientData.Action                        sm_AttackAttrEnhanceAction;
    private static ClientData.Action                        sm_LifeClassEnhanceAction;
    private static ClientData.Action                        sm_AttackClassEnhanceAction;
	
	//属性適正
	public static int[] m_LifeAttrEnhance = null;
	public static int[] m_AttackAttrEnhance = null;
	
	/// <summary>
	/// Refills m_LifeAttrEnhance from the first partyNum slots of m_UnitParty, which ForEachUnit
	/// walks. Each unit whose party skill has type 103 adds its num to its skill attribute's entry,
	/// and to its sub attribute's entry when one is set.
	/// </summary>
	private static void UpdateLife_LifeAndAtkAttrEnhance(List<ClientData.UnitParty> partyList, int partyNum)
	{
		int attrMax = 5;
		if ( null == m_LifeAttrEnhance) {
			m_LifeAttrEnhance = new int[attrMax];
		}
		for (int i = 0; i < attrMax; i++) {
			m_LifeAttrEnhance[i] = 0;
		}
		if (null == sm_LifeAttrEnhanceAction)
            sm_LifeAttrEnhanceAction = ( unitPt ) => {
                // Units without a party skill add nothing.
                MasterDataRTD.PartySkillMaster ps = unitPt.unit.partySkill;
                if ( null == ps ) {
					return;
				}
				if ((int)ps.type == 103) {
					PlayerUnitData.UnitAttribute atributeData = ConvertServerToClient.ConvertAttribute(ps.attribute);
					m_LifeAttrEnhance[(int)atributeData] += ps.num;
					if ((int)ps.sub_attr != 0) {
						atributeData = ConvertServerToClient.ConvertAttribute(ps.sub_attr);
						m_LifeAttrEnhance[(int)atributeData] += ps.num;
					}
				}
            };
        ClientData.ForEachUnit(sm_LifeAttrEnhanceAction, partyNum);
		
	}
	
	/// <summary>
	/// Same as UpdateLife_LifeAndAtkAttrEnhance for m_AttackAttrEnhance, adding num_01 instead of
	/// num.
	/// </summary>
	private static void UpdateAttack_LifeAndAtkAttrEnhance(List<ClientData.UnitParty> partyList, int partyNum)
	{
		int attrMax = 5;
		if ( null == m_AttackAttrEnhance) {
			m_AttackAttrEnhance = new int[attrMax];
		}
		for (int i = 0; i < attrMax; i++) {
			m_AttackAttrEnhance[i] = 0;
		}
		if (null == sm_AttackAttrEnhanceAction)
            sm_AttackAttrEnhanceAction = ( unitPt ) => {
                MasterDataRTD.PartySkillMaster ps = unitPt.unit.partySkill;
                if ( null == ps ) {
					return;
				}
				if ((int)ps.type == 103) {
					PlayerUnitData.UnitAttribute atributeData = ConvertServerToClient.ConvertAttribute(ps.attribute);
					m_AttackAttrEnhance[(int)atributeData] += ps.num_01;
					if ((int)ps.sub_attr != 0) {
						atributeData = ConvertServerToClient.ConvertAttribute(ps.sub_attr);
						m_AttackAttrEnhance[(int)atributeData] += ps.num_01;
					}
				}
            };
        ClientData.ForEachUnit(sm_AttackAttrEnhanceAction, partyNum);
		
	}
	
	/// <summary>
	/// Sums, over the first partyNum slots of m_UnitParty, the life enhancement for each unit's
	/// attribute plus its sub attribute when set. Example: an enhancement of 50 at one attribute
	/// index and two units of that attribute give 100. UpdateLife_LifeAndAtkAttrEnhance must have
	/// filled the array first.
	/// </summary>
	private static int GetLife_LifeAndAtkAttrEnhance_InMenu(List<ClientData.UnitParty> partyList, int partyNum)
	{
		int lifeEnhance = 0;
		
		ClientData.ForEachUnit((unitPt) => {
                MasterDataRTD.UnitMaster um = unitPt.unit.master;
				PlayerUnitData.UnitAttribute atributeData = ConvertServerToClient.ConvertAttribute(um.attribute);
				lifeEnhance += m_LifeAttrEnhance[(int)atributeData];
				if (um.sub_a1 != 0) {
					atributeData = ConvertServerToClient.ConvertAttribute(um.sub_a1);
					lifeEnhance += m_LifeAttrEnhance[(int)atributeData];
				}
		}, partyNum);
		
		
		return lifeEnhance;
	}
	/// <summary>
	/// Attack enhancement for one unit: its attribute's entry plus its sub attribute's entry when
	/// set.
	/// </summary>
	private static int GetAttack_LifeAndAtkAttrEnhance_InMenu(MasterDataRTD.UnitData unitData)
	{
		int atkEnhance = 0;
		
		MasterDataRTD.UnitMaster um = unitData.master;
		PlayerUnitData.UnitAttribute atributeData = ConvertServerToClient.ConvertAttribute(um.attribute);
		atkEnhance += m_AttackAttrEnhance[(int)atributeData];
		if (um.sub_a1 != 0) {
			atributeData = ConvertServerToClient.ConvertAttribute(um.sub_a1);
			atkEnhance += m_AttackAttrEnhance[(int)atributeData];
		}
		
		return atkEnhance;
	}

	//武器種適正
	
	public static int[] m_LifeClassEnhance = null;
	public static int[] m_AttackClassEnhance = null;
	
	/// <summary>
	/// Refills m_LifeClassEnhance, four entries indexed by class. Each unit whose party skill has
	/// type 111 adds its num to the entry for the skill's style converted to a class.
	/// </summary>
	private static void UpdateLife_LifeAndAtkClassEnhance(List<ClientData.UnitParty> partyList, int partyNum)
	{
		int classMax = 4;
		if ( null == m_LifeClassEnhance) {
			m_LifeClassEnhance = new int[classMax];
		}
		for (int i = 0; i < classMax; i++) {
			m_LifeClassEnhance[i] = 0;
		}
		if (null == sm_LifeClassEnhanceAction)
            sm_LifeClassEnhanceAction = ( unitPt ) => {
                MasterDataRTD.PartySkillMaster ps = unitPt.unit.partySkill;
                if ( null == ps ) {
					return;
				}
				if ((int)ps.type == 111) {
					PlayerUnitData.Class classData = ConvertServerToClient.ConvertStyleToClass(ps.style);
					m_LifeClassEnhance[(int)classData] += ps.num;
				}
            };
        ClientData.ForEachUnit(sm_LifeClassEnhanceAction, partyNum);
		
	}
	
	/// <summary>
	/// Same as UpdateLife_LifeAndAtkClassEnhance for m_AttackClassEnhance, adding num_01.
	/// </summary>
	private static void UpdateAttack_LifeAndAtkClassEnhance(List<ClientData.UnitParty> partyList, int partyNum)
	{
		int classMax = 4;
		if ( null == m_AttackClassEnhance) {
			m_AttackClassEnhance = new int[classMax];
		}
		for (int i = 0; i < classMax; i++) {
			m_AttackClassEnhance[i] = 0;
		}
		if (null == sm_AttackClassEnhanceAction)
            sm_AttackClassEnhanceAction = ( unitPt ) => {
                MasterDataRTD.PartySkillMaster ps = unitPt.unit.partySkill;
                if ( null == ps ) {
					return;
				}
				if ((int)ps.type == 111) {
					PlayerUnitData.Class classData = ConvertServerToClient.ConvertStyleToClass(ps.style);
					m_AttackClassEnhance[(int)classData] += ps.num_01;
				}
            };
        ClientData.ForEachUnit(sm_AttackClassEnhanceAction, partyNum);
		
	}
	
	/// <summary>
	/// Sums each unit's class entry from m_LifeClassEnhance over the first partyNum slots of
	/// m_UnitParty. The lambda captures a local total, so a new one is created on each call.
	/// </summary>
	private static int GetLife_LifeAndAtkClassEnhance_InMenu(List<ClientData.UnitParty> partyList, int partyNum)
	{
		int lifeEnhance = 0;
		
		ClientData.ForEachUnit((unitPt) => {
                MasterDataRTD.UnitMaster um = unitPt.unit.master;
				PlayerUnitData.Class classData = ConvertServerToClient.ConvertStyleToClass(um.style);
                lifeEnhance += m_LifeClassEnhance[(int)classData];
		}, partyNum);
		
		
		return lifeEnhance;
	}
	/// <summary>
	/// Attack enhancement for one unit's class.
	/// </summary>
	private static int GetAttack_LifeAndAtkClassEnhance_InMenu(MasterDataRTD.UnitData unitData)
	{
		int atkEnhance = 0;
		
		MasterDataRTD.UnitMaster um = unitData.master;
		PlayerUnitData.Class classData = ConvertServerToClient.ConvertStyleToClass(um.style);
		atkEnhance += m_AttackClassEnhance[(int)classData];
		
		return atkEnhance;
	}
	
    // キャラクラスごとのライフUP開始---------------------------
    public static int GetLifeUpByUnitClass_InMenu(List<ClientData.UnitParty> partyList, int partyNum)
	{
		// partyNum is clamped to the list length, then the four classes' contributions are added
		// together.
		if (partyList.Count < partyNum){
            partyNum = partyList.Count;
        }
		int ret = 0;
        ret += GetLifeUpByUnitClass_InMenu(partyList, partyNum, PlayerUnitData.Class.SWORD);
        ret += GetLifeUpByUnitClass_InMenu(partyList, partyNum, PlayerUnitData.Class.ARROW);
        ret += GetLifeUpByUnitClass_InMenu(partyList, partyNum, PlayerUnitData.Class.WAND);
        ret += GetLifeUpByUnitClass_InMenu(partyList, partyNum, PlayerUnitData.Class.LANCE);
		return ret;
	}	
	
	private static int GetLifeUpByUnitClass_InMenu(List<ClientData.UnitParty> partyList, int partyNum, PlayerUnitData.Class unitClass)
	{
		// Unit count of the class times the class's non-overlapping life-up value from
		// PartySkillUtil. Example: three units of a class and a value of 20 give 60.
		int unitClassNum = PartySkillUtil.GetUnitClassNum_InMenu(partyList, partyNum, unitClass);
		int unitClassUpVal = PartySkillUtil.GetNonOverlapNum_InMenu(PassiveSkillManager.PassiveSkillType.LIFE_UP_BY_UNITCLASS, unitClass);
		return unitClassUpVal * unitClassNum;
	}
	
	// キャラクラスごとのライフUP終了---------------------------
	
    #region パーティのパラメータ算出
    /// <summary>
    /// パーティのHPを取得する
    /// </summary>
    public static int GetPartyHP(ref List<ClientData.UnitParty> party, int num = 6)
    {
        // Total party HP: the units' hp, plus percentage and flat bonuses from party skills, class
        // and attribute enhancements, and the login bonus life values. num is clamped to the list
        // length, and only the first num slots count, except in GetMindNumber, which counts the
        // whole list. Slots without a unit or master record are skipped.
        if (party.Count < num) { num = party.Count; }

        // 最終決定HP
        int nLife = 0;

        // キャラクターのHP合計
        for (int i = 0; i < num; i++)
        {
            if (party[i] == null)
            {
                continue;
            }

            if (party[i].unit == null)
            {
                continue;
            }

            if (party[i].unit.master == null)
            {
                continue;
            }

            nLife += party[i].unit.hp;
        }

        // ライフアップ取得
        int LifeSupportMagnif = GetLifeSupport(party, num);

        // 倍率から値を算出
        LifeSupportMagnif = LifeSupportMagnif * nLife / 100;

        // LifeSupportMagnif already holds HP from the GetLifeSupport percentage: percent * total /
        // 100 with integer division. Example: 5000 total hp and 15 percent give 750.
        int attrLifeUp      = 0;
        int mindLifeUp      = 0;
        int akibaLifeUp     = 0;

        for (int i = 0; i < num; i++)
        {
            if (party[i] == null)
            {
                continue;
            }

            if (party[i].unit == null)
            {
                continue;
            }

            if (party[i].unit.master == null)
            {
                continue;
            }

            if (party[i].unit.partySkill == null)
            {
                continue;
            }

            // Type 21: each carrier adds its num once for every party unit whose main or sub
            // attribute matches the skill's main or sub attribute. One carrier and three matching
            // units add num three times, and a second carrier adds again.
            if ((int)(party[i].unit.partySkill.type) == 21)
            {
                PlayerUnitData.UnitAttribute eChangeAttr    = ConvertServerToClient.ConvertAttribute(party[i].unit.partySkill.attribute);
                PlayerUnitData.UnitAttribute eChangeSubAttr = PlayerUnitData.UnitAttribute.NONE;
				
                if ((int)party[i].unit.partySkill.sub_attr != 0) { eChangeSubAttr = ConvertServerToClient.ConvertAttribute(party[i].unit.partySkill.sub_attr); }

                for (int j = 0; j < num; j++)
                {
                    if (party[j] == null)
                    {
                        continue;
                    }

                    if (party[j].unit == null)
                    {
                        continue;
                    }

                    if (party[j].unit.master == null)
                    {
                        continue;
                    }

                    PlayerUnitData.UnitAttribute eAttr      = ConvertServerToClient.ConvertAttribute(party[j].unit.master.attribute);
                    PlayerUnitData.UnitAttribute eSubAttr   = PlayerUnitData.UnitAttribute.NONE;
					
                    if (party[j].unit.master.sub_a1 != 0) { eSubAttr = ConvertServerToClient.ConvertAttribute(party[j].unit.master.sub_a1); }

                    // 属性が一致したら、性能を加算する処理
                    if (eAttr == eChangeAttr)                           { attrLifeUp += party[i].unit.partySkill.num; }
                    else if (eChangeSubAttr != 0 && eAttr == eChangeSubAttr) { attrLifeUp += party[i].unit.partySkill.num; }
                    else if (eSubAttr != 0 && eSubAttr == eChangeAttr) { attrLifeUp += party[i].unit.partySkill.num; }
                    else if (eSubAttr != 0 && eChangeSubAttr != 0 && eSubAttr == eChangeSubAttr) { attrLifeUp += party[i].unit.partySkill.num; }
                }
            }
            else if ((int)party[i].unit.partySkill.type == 45)
            {
                // Types 45 and 71 keep only the highest num, which is later multiplied by the
                // count of qualifying units.
                if (mindLifeUp < party[i].unit.partySkill.num)
                {
                    mindLifeUp = party[i].unit.partySkill.num;
                }

            }
            else if ((int)party[i].unit.partySkill.type == 71)
            { 
                if (akibaLifeUp < party[i].unit.partySkill.num)
                {
                    akibaLifeUp = party[i].unit.partySkill.num;
                }
            }
        }

        // Class life-up and the attribute and class enhancements are added as flat values. Each
        // Update call must run before its getter, because the getter reads the array the update
        // fills.
        LifeSupportMagnif += GetLifeUpByUnitClass_InMenu(party, num);

        // 属性耐性
        UpdateLife_LifeAndAtkAttrEnhance(party, num);
        LifeSupportMagnif += GetLife_LifeAndAtkAttrEnhance_InMenu(party, num);
        // 武器種耐性
        UpdateLife_LifeAndAtkClassEnhance(party, num);
        LifeSupportMagnif += GetLife_LifeAndAtkClassEnhance_InMenu(party, num);

        // Final total: base hp, the flat login bonus, the converted percentage and the flat
        // bonuses, the type 21 sums, and the two per-count bonuses.
        nLife += m_ExtLife.fix + LifeSupportMagnif + attrLifeUp + mindLifeUp * GetMindNumber(ref party) + akibaLifeUp * GetAkibaNumber(ref party, num);

        return nLife;
    }

    /// <summary>
    /// パーティの回復力を取得する
    /// </summary>
    public static int GetPartyRecover(ref List<ClientData.UnitParty> party, int num = 6)
    {
        // Party recovery: the units' heal raised by a summed percentage, then flat bonuses. Type 3
        // skills all add up. Types 30 and 32 (num_02) and 62 (num) each add only their highest
        // value. Types 43 and 69 keep their highest num for the per-count bonuses.
        if (party.Count < num) { num = party.Count; }

        // 最終決定回復
        int nHeal = 0;

        int HealMagnif = 0;

        for (int i = 0; i < num; i++)
        {
            if (party[i] == null)
            {
                continue;
            }

            if (party[i].unit == null)
            {
                continue;
            }

            if (party[i].unit.master == null)
            {
                continue;
            }

            if (party[i].unit.partySkill == null)
            {
                continue;
            }

            // 回復力アップ
            if ((int)(party[i].unit.partySkill.type) == 3)
            {
                HealMagnif += party[i].unit.partySkill.num;
            }
        }

        int classHealUp = 0;
        for (int i = 0; i < num; i++)
        {
            if (party[i] == null || party[i].unit == null || party[i].unit.master == null || party[i].unit.partySkill == null) { continue; }

            if ((int)party[i].unit.partySkill.type == 30 && classHealUp < party[i].unit.partySkill.num_02)
            {
                classHealUp = party[i].unit.partySkill.num_02;
            }
        }
        HealMagnif += classHealUp;

        int classHealUp2 = 0;
        for (int i = 0; i < num; i++)
        {
            if (party[i] == null || party[i].unit == null || party[i].unit.master == null || party[i].unit.partySkill == null) { continue; }

            if ((int)party[i].unit.partySkill.type == 32 && classHealUp2 < party[i].unit.partySkill.num_02)
            {
                classHealUp2 = party[i].unit.partySkill.num_02;
            }
        }
        HealMagnif += classHealUp2;

        int partyHealUp = 0;
        for (int i = 0; i < num; i++)
        {
            if (party[i] == null || party[i].unit == null || party[i].unit.master == null || party[i].unit.partySkill == null) { continue; }

            if ((int)party[i].unit.partySkill.type == 62 && partyHealUp < party[i].unit.partySkill.num)
            {
                partyHealUp = party[i].unit.partySkill.num;
            }
        }
        HealMagnif += partyHealUp;

        int mindHealUp = 0;
        for (int i = 0; i < num; i++)
        {
            if (party[i] == null || party[i].unit == null || party[i].unit.master == null || party[i].unit.partySkill == null) { continue; }

            if ((int)party[i].unit.partySkill.type == 43 && mindHealUp < party[i].unit.partySkill.num)
            {
                mindHealUp = party[i].unit.partySkill.num;
            }
        }

        int akibaHealUp = 0;
        for (int i = 0; i < num; i++)
        {
            if (party[i] == null || party[i].unit == null || party[i].unit.master == null || party[i].unit.partySkill == null) { continue; }

            if ((int)party[i].unit.partySkill.type == 69 && akibaHealUp < party[i].unit.partySkill.num)
            {
                akibaHealUp = party[i].unit.partySkill.num;
            }
        }

        for (int i = 0; i < num; i++)
        {
            if (party[i] == null)
            {
                continue;
            }

            if (party[i].unit == null)
            {
                continue;
            }

            if (party[i].unit.master == null)
            {
                continue;
            }

            nHeal += party[i].unit.heal;
        }

        HealMagnif += m_ExtHeal.rate;
        // Example: heal 1000 with HealMagnif 25 becomes 1000 + 250 = 1250 with integer division,
        // and m_ExtHeal.fix is added next.
        nHeal += nHeal * HealMagnif / 100;
        nHeal += m_ExtHeal.fix;
        return nHeal + mindHealUp * GetMindNumber( ref party ) + akibaHealUp * GetAkibaNumber( ref party, num );
    }

    /// <summary>
    /// パーティのクラス別攻撃力を取得する
    /// </summary>
    public static int[] GetPartyClassAttack( List<ClientData.UnitParty> party, int num = 6 )
    {
        // Returns attack per class in a four-entry array, indexed by ConvertStyleToClass's value
        // for each unit's style. num is clamped to the list length.
        if (party.Count < num) { num = party.Count; }

        int classMax = 4;
        int[] nClassAttack  = new int[ classMax ];
        int[] classBuff     = new int[ classMax ];
        int[] classCount    = new int[ classMax ];

        for ( int i = 0; i < classMax; i++ )
        {
            nClassAttack[ i ] = 0;
            classBuff[ i ] = 0;
            classCount[ i ] = 0;
        }
		
        // Counts units per class; type 90 below multiplies by these counts.
        for ( int i = 0; i < num; i++ )
        {
            if (party[i] == null || party[i].unit == null || party[i].unit.master == null) { continue; }
			
            int nClassPosID = (byte)(ConvertServerToClient.ConvertStyleToClass( party[ i ].unit.master.style ));
            if ( nClassPosID >= 0 && nClassPosID < classMax )
            {
                classCount[ nClassPosID ]++;
            }
        }

        // パーティ全体の補正値
        int nClassUpper = 0;
        // Party-wide percentage: the highest type 2 num, plus the highest num_01 of type 30 and of
        // type 31, the highest type 62 num, and the login bonus attack rate. Example: 10 + 5 + 0 +
        // 0 + 5 gives 20.
        for ( int i = 0; i < num; i++ )
        {
            if (party[i] == null || party[i].unit == null || party[i].unit.master == null || party[i].unit.partySkill == null) { continue; }

            if ( (int)party[i].unit.partySkill.type == 2 && nClassUpper < party[i].unit.partySkill.num )
            {
                nClassUpper = party[i].unit.partySkill.num;
            }
        }

        int upper30 = 0;
		for (int i = 0; i < num; i++)
		{
			if (party[i] == null || party[i].unit == null || party[i].unit.master == null || party[i].unit.partySkill == null) { continue; }

			if ((int)party[i].unit.partySkill.type == 30 && upper30 < party[i].unit.partySkill.num_01)
			{
				upper30 = party[i].unit.partySkill.num_01;
			}
		}
		nClassUpper += upper30;

        int upper31 = 0;
		for (int i = 0; i < num; i++)
		{
			if (party[i] == null || party[i].unit == null || party[i].unit.master == null || party[i].unit.partySkill == null) { continue; }

			if ((int)party[i].unit.partySkill.type == 31 && upper31 < party[i].unit.partySkill.num_01)
			{
				upper31 = party[i].unit.partySkill.num_01;
			}
		}
		nClassUpper += upper31;

        int upper62 = 0;
		for (int i = 0; i < num; i++)
		{
			if (party[i] == null || party[i].unit == null || party[i].unit.master == null || party[i].unit.partySkill == null) { continue; }

			if ((int)party[i].unit.partySkill.type == 62 && upper62 < party[i].unit.partySkill.num)
			{
				upper62 = party[i].unit.partySkill.num;
			}
		}
		nClassUpper += upper62;

        nClassUpper += m_ExtAttack.rate;

        // クラス別の補正値
		for (int i = 0; i < num; i++)
		{
			// Type 90: the first carrier for a class sets that class's buff to num times the
			// number of units of the class. Later carriers for the same class leave it unchanged
			// while it is positive. Example: num 10 with three units of that class gives 30.
			if (party[i] == null || party[i].unit == null || party[i].unit.master == null || party[i].unit.partySkill == null) { continue; }

			if ((int)party[i].unit.partySkill.type == 90)
			{
				PlayerUnitData.Class skillClass = ConvertServerToClient.ConvertStyleToClass(party[i].unit.partySkill.style);
				if (classBuff[(int)skillClass] <= 0)
				{
					classBuff[(int)skillClass] = party[i].unit.partySkill.num * classCount[(int)skillClass];
				}
			}
		}

        // Types 44 and 70 keep their highest num for the per-count flat bonuses.
        int mindAttackUp = 0;
		for (int i = 0; i < num; i++)
		{
			if (party[i] == null || party[i].unit == null || party[i].unit.master == null || party[i].unit.partySkill == null) { continue; }

			if ((int)party[i].unit.partySkill.type == 44 && mindAttackUp < party[i].unit.partySkill.num)
			{
				mindAttackUp = party[i].unit.partySkill.num;
			}
		}

        int akibaAttackUp = 0;
		for (int i = 0; i < num; i++)
		{
			if (party[i] == null || party[i].unit == null || party[i].unit.master == null || party[i].unit.partySkill == null) { continue; }

			if ((int)party[i].unit.partySkill.type == 70 && akibaAttackUp < party[i].unit.partySkill.num)
			{
				akibaAttackUp = party[i].unit.partySkill.num;
			}
		}

        // Refill the attack enhancement arrays from m_UnitParty before the per-unit loop reads
        // them.
        UpdateAttack_LifeAndAtkAttrEnhance(party, num);
        UpdateAttack_LifeAndAtkClassEnhance(party, num);

        // キャラクターの攻撃力
        for (int i = 0; i < num; i++)
        {
            if (party[i] == null)
            {
                continue;
            }

            if (party[i].unit == null)
            {
                continue;
            }

            if (party[i].unit.master == null)
            {
                continue;
            }
            int classUpMagnif = 0;
			int styleUpValue = 0;
            // For each unit, the highest type 54 num whose attribute matches the unit's main or
            // sub attribute becomes a percentage, and the highest type 74 num for the unit's style
            // becomes a flat bonus.
            for (int j = 0; j < num; j++)
            {
                if (party[j] == null)
                {
                    continue;
                }

                if (party[j].unit == null)
                {
                    continue;
                }

                if (party[j].unit.master == null)
                {
                    continue;
                }

                if (party[j].unit.partySkill == null)
                {
                    continue;
                }

                if ((int)(party[j].unit.partySkill.type) == 54)
                {
                    if ((party[i].unit.master.attribute == party[j].unit.partySkill.attribute ||
                        party[i].unit.master.sub_a1 == party[j].unit.partySkill.attribute)
                        && classUpMagnif < party[j].unit.partySkill.num)
                    {
                        classUpMagnif = party[j].unit.partySkill.num;
                    }
                }
				if ((int)(party[j].unit.partySkill.type) == 74)
				{
					if (party[i].unit.master.style == party[j].unit.partySkill.style)
					{
						if (styleUpValue < party[j].unit.partySkill.num)
						{
							styleUpValue = party[j].unit.partySkill.num;
						}
					}
				}
            }

            MasterDataRTD.UnitData unitData = party[i].unit;

            int attrEnhance = GetAttack_LifeAndAtkAttrEnhance_InMenu(unitData);
            int classEnhance = GetAttack_LifeAndAtkClassEnhance_InMenu(unitData);

            PlayerUnitData.Class unitClass = ConvertServerToClient.ConvertStyleToClass(party[i].unit.master.style);
            int unitClassCount = (byte)unitClass;
            float unitClassUpVal = 0f;
            // The class buff from type 90 is added only for a unit whose own party skill is type
            // 90.
            if (unitData.partySkill != null && (int)unitData.partySkill.type == 90)
            {
                unitClassUpVal = classBuff[(int)unitClass];
            }

            // Example: attack 1000 with nClassUpper 20 and no class buff gives 200.
            float totalClassUpVal = (nClassUpper + unitClassUpVal) * 0.01f * party[i].unit.attack;

            // Each unit adds to its class entry: base attack, the party and class percentage, the
            // type 54 percentage, the mind and akiba flat bonuses, the login flat bonus, the type
            // 74 bonus and both enhancements. Classes outside 0 to 3 are left out.
            if (unitClassCount >= 0 && unitClassCount <= 3) {
				nClassAttack[unitClassCount] += party[i].unit.attack;
				nClassAttack[unitClassCount] += (int)(totalClassUpVal);
				nClassAttack[unitClassCount] += classUpMagnif * party[i].unit.attack / 100;
				nClassAttack[unitClassCount] += mindAttackUp * GetMindNumber( ref party ) + akibaAttackUp * GetAkibaNumber( ref party, num );
				nClassAttack[unitClassCount] += m_ExtAttack.fix;
				nClassAttack[unitClassCount] += styleUpValue;
                nClassAttack[unitClassCount] += attrEnhance + classEnhance;
            }
        }

        return nClassAttack;
    }
    #endregion

    public static GachaBanner[] m_GachaBanner = null;

    /// <summary>
    /// Four starter sets, each holding three unit ID and level pairs in the order of
    /// FirstPlayerUnit's constructor.
    /// </summary>
    public static FirstPlayerUnit[] firstPlayerUnit = new FirstPlayerUnit[]{ 
		new FirstPlayerUnit(17270, 5, 11102, 5, 10030, 2),//火
		new FirstPlayerUnit(17264, 5, 11112, 5, 10033, 2),//氷
		new FirstPlayerUnit(17273, 5, 11100, 5, 10021, 2),//土
		new FirstPlayerUnit(17267, 5, 11133, 5, 10000, 2)//風
	};

    public class FirstPlayerUnit
    {
        /// <summary>
        /// Parallel arrays: ids[i] is paired with levels[i].
        /// </summary>
        public int[] ids = new int[3];
        public int[] levels = new int[3];
        public FirstPlayerUnit(int id1, int lv1, int id2, int lv2, int id3, int lv3)
        {
            ids[0] = id1;
            levels[0] = lv1;
            ids[1] = id2;
            levels[1] = lv2;
            ids[2] = id3;
            levels[2] = lv3;
        }
    }

    /// <summary>
    /// This is a struct. The static fields below are changed in place when written through their
    /// own names, but a copy taken into a local would not write back.
    /// </summary>
    public struct SeqLoginBonus
    {
        public int fix;
        public int rate;
        
        public void InitPram()
        {
            fix = 0;
            rate = 0;
        }
    }

    public static ClientData.SeqLoginBonus m_ExtLife   = new ClientData.SeqLoginBonus();
    public static ClientData.SeqLoginBonus m_ExtAttack = new ClientData.SeqLoginBonus();
    public static ClientData.SeqLoginBonus m_ExtHeal   = new ClientData.SeqLoginBonus();
    public static ClientData.SeqLoginBonus m_ExtFriendPt = new ClientData.SeqLoginBonus();

    public static void SetUpSeqLoginBonus()
    { 
        // Recomputes all four bonuses from zero. Every row whose add_day is at most the player's
        // consecutive login days adds its num, so bonuses stack. Example: 3 days and life rows for
        // days 1, 3 and 5 with num 5, 5 and 10 give a life rate of 10. Unknown types are skipped.
        m_ExtLife.InitPram();
		m_ExtAttack.InitPram();
		m_ExtHeal.InitPram();
		m_ExtFriendPt.InitPram();
        
        if (m_SequenceLoginBonusMaster != null)
        {
            for (int i = 0; i < m_SequenceLoginBonusMaster.Length; i++)
            {
                if (m_SequenceLoginBonusMaster[i] != null && m_SequenceLoginBonusMaster[i].add_day <= m_ComPlayerData.sequence_login_days)
                {
                    int num = m_SequenceLoginBonusMaster[i].num;
                    switch ((GlobalDefines.E_LOGIN_BONUS_TYPE)(m_SequenceLoginBonusMaster[i].type))
                    {
						case GlobalDefines.E_LOGIN_BONUS_TYPE.LIFE:    m_ExtLife.rate = m_ExtLife.rate + num; break;
						case GlobalDefines.E_LOGIN_BONUS_TYPE.ATTACK:    m_ExtAttack.rate = m_ExtAttack.rate  + num; break;
						case GlobalDefines.E_LOGIN_BONUS_TYPE.HEAL:    m_ExtHeal.rate = m_ExtHeal.rate + num; break;
						case GlobalDefines.E_LOGIN_BONUS_TYPE.FRIEND_PT:    m_ExtFriendPt.fix = m_ExtFriendPt.fix + num; break;
                        default:
                            break;
                    }
                }
            }
        }
    }


    /// <summary>
    /// 選択中のクエストに指定のイベントフラグが立っているかを確認する
    /// </summary>
    /// <param name="type">調査対象のイベント種別</param>
    /// <returns>result</returns>
    public static bool CheckQuestEventFlag(GlobalDefines.E_QUEST_EVENT_TYPE type)
    {
        // True when any bit of the type's value is set in the selected quest's event_effect_flag;
        // false with no quest selected.
        bool bRet = false;

        if (m_SelectedQuest != null)
        {
            int chk = m_SelectedQuest.event_effect_flag & (int)type;
            if (chk != 0)
            {
                bRet = true;
            }
        }

        return bRet;
    }

    /// <summary>
    /// クエストエリアID→クエストエリアマスタ
    /// </summary>
    /// <param name="id">クエストエリアID</param>
    /// <returns>指定したIDと一致するクエストエリアマスターデータ</returns>
    public static QuestAreaMaster GetQuestAreaMaster(uint id)
    {
        if (null != m_QuestAreaMaster)
        {
            // Returns the first area row with the ID, or null when the table is missing.
            for (int i = m_QuestAreaMaster.Length, j = 0; j < i; j++)
            {
                if (id == m_QuestAreaMaster[j].id)
                {
                    return m_QuestAreaMaster[j];
                }
            }
        }
        return null;
    }

    /// <summary>
    /// クエストフィールドID→クエストフィールドマスタ
    /// </summary>
    /// <param name="id">クエストフィールドID</param>
    /// <returns>指定したIDと一致するクエストフィールドマスターデータ</returns>
    public static QuestFieldMaster GetQuestFieldMaster(uint id)
    {
		if (null != m_QuestFieldMaster)
		{
			// Returns the first field row with the ID, or null when the table is missing.
			for (int i = m_QuestFieldMaster.Length, j = 0; j < i; j++)
			{
				if (id == m_QuestFieldMaster[j].id)
				{
					return m_QuestFieldMaster[j];
				}
			}
		}
    	return null;
    }

    /// <summary>
    /// クエストワールドID→クエストワールドマスタ
    /// </summary>
    /// <param name="id">クエストワールドID</param>
    /// <returns>指定したIDと一致するクエストワールドマスターデータ</returns>
    public static QuestWorldMaster GetQuestWorldMaster(uint id)
    {
		if (null != m_QuestWorldMaster)
		{
			// Returns the first world row with the ID, or null when the table is missing.
			for (int i = m_QuestWorldMaster.Length, j = 0; j < i; j++)
			{
				if (id == m_QuestWorldMaster[j].id)
				{
					return m_QuestWorldMaster[j];
				}
			}
		}
        return null;
    }

    // フラグ
    public static bool GetQuestAreaNewFlag(ushort flagNo)
    {
        // Flags are stored 8 per byte in bytes 0 to 511, so flag numbers 0 to 4095. Example: 4095
        // reads byte 511 bit 7, while 4096 maps to byte 512 and returns false.
        uint no = flagNo / 8u;
        if (512 <= no) { return (false); }
        byte data = m_ComPlayerData.quest_area_new_flags[no];
        int bit = flagNo % 8;
        return (0 != ((1 << bit) & data));
    }
    public static void SetQuestAreaNewFlag(ushort flagNo, bool sw)
    {
        uint no = flagNo / 8u;
        if (512 <= no) { return; }
        // Returns without marking an edit when the bit already has the requested state, so
        // m_IsEditAreaNewFlag turns true only on a real change.
        if (sw == GetQuestAreaNewFlag(flagNo)) { return; }
        int bit = flagNo % 8;
        if (sw)
        {
            m_ComPlayerData.quest_area_new_flags[no] |= (byte)(1 << bit);
        }
        else
        {
            m_ComPlayerData.quest_area_new_flags[no] &= (byte)~(1 << bit);
        }
        m_IsEditAreaNewFlag = true;
    }
    public static bool GetQuestFieldNewFlag(ushort flagNo)
    {
        // Same layout and range as the area flags, applied to quest_field_new_flags.
        uint no = flagNo / 8u;
        if (512 <= no) { return (false); }
        byte data = m_ComPlayerData.quest_field_new_flags[no];
        int bit = flagNo % 8;
        return (0 != ((1 << bit) & data));
    }
    public static void SetQuestFieldNewFlag(ushort flagNo, bool sw)
    {
        uint no = flagNo / 8u;
        if (512 <= no) { return; }
        // As with the area flags, m_IsEditFieldNewFlag is set only when a bit actually changes.
        if (sw == GetQuestFieldNewFlag(flagNo)) { return; }
        int bit = flagNo % 8;
        if (sw)
        {
            m_ComPlayerData.quest_field_new_flags[no] |= (byte)(1 << bit);
        }
        else
        {
            m_ComPlayerData.quest_field_new_flags[no] &= (byte)~(1 << bit);
        }
        m_IsEditFieldNewFlag = true;
    }

    public static MasterDataRTD.MapEventMaster GetMapEventMaster(uint id)
    {
		// Returns the first map event row with the ID, or null when the table is missing.
		if (null != m_MapEventMaster)
		{
			for (int i = m_MapEventMaster.Length, j = 0; j < i; j++)
			{
				if (id == m_MapEventMaster[j].id)
				{
					return m_MapEventMaster[j];
				}
			}
		}
	    return null;
    }
	
	/// <summary>
	/// マップイベントのカウントを上げる
	/// </summary>
	/// <param name="map_event_id">マップイベントとドロップイベントのID</param>
	public static void MapEventCountUp(uint map_event_id) 
	{
        // ID 0 is ignored. An existing counter is incremented. A new ID is appended with count 1
        // by copying the array into a list and back, so the array grows by one element.
        if (0 == map_event_id) { return; } 
		
        int count = m_MapEventCount == null ? 0 : m_MapEventCount.Length; 
        bool hit = false; 
        for (int i = 0; i < count; i++) 
        {
			if (map_event_id == m_MapEventCount[i].event_id) 
			{
				m_MapEventCount[i].count++; 
				hit = true; 
				break;
			}
		}
		
		if (false == hit) 
		{
			MapEventCount data = new MapEventCount();
			data.event_id = map_event_id;
			data.count = 1;

			List<MapEventCount> l_count = (m_MapEventCount == null) ? new List<MapEventCount>() : new List<MapEventCount>(m_MapEventCount);
			l_count.Add(data);
			m_MapEventCount = l_count.ToArray();

            l_count = null;
        }
	}

    /// <summary>
    /// チュートリアル終了の判定
    /// </summary>
    /// <returns>ガチャまでの終了かどうか</returns>
    public static bool IsNewTutoGachaEnd()
    {
        // True when the new flow's current step is QUEST_FINAL_INST, or when the RARE_GACHA flag
        // is set in player data.
        bool retVal = false;

        Debug.LogWarning(">FlowCheck : " + MainMenu.curTutoFlow_New.ToString());
        //新チュートリアルの場合
        if (MainMenu.curTutoFlow_New == GlobalDefines.E_TUTO_NEW_500.QUEST_FINAL_INST)
        {
            retVal = true;
        }

        //新フローのみ
        if (!retVal && m_ComPlayerData != null)
        {
            retVal = GetNewTutoCompFlag(GlobalDefines.E_TUTO_NEW_500.RARE_GACHA);
        }

        return retVal;
    }

    /// <summary>
    /// ユニット進化チュートリアル終了の判定
    /// </summary>
    /// <returns>進化チュートリアルまで終了しているかどうか</returns>
    public static bool IsTutoEvoEnd()
    {
        // Counted as finished when there is no player data. Otherwise the UNIT_EVO flag decides,
        // with the saved tutorial step as a fallback.
        bool retVal = true;

        if (m_ComPlayerData != null)
        {
            retVal = GetNewTutoCompFlag(GlobalDefines.E_TUTO_NEW_500.UNIT_EVO);
        }

        Debug.Log(">Now Step : " + MainMenu.curTutoFlow_New.ToString());

        if(!retVal)
        {
            retVal = SaveDataManager.m_Tutorial >= GlobalDefines.PREFS_TUTO_EVO_END;
        }

        return retVal;
    }

    /// <summary>
    /// チュートリアルが完了しているかどうか
    /// </summary>
    /// <returns>完了判定</returns>
    public static bool IsTutorialCompleat()
    {
        // The stored keychain count decides first: at or above PREFS_TUTO_COMP, both flows are
        // marked complete. int.Parse throws if the stored value is not an integer. Otherwise
        // either flow counts as complete through its flag or its current step, and a set flag also
        // moves that flow's step to COMPLEAT.
        bool retVal = false;
        if (LocalStorage.GetKeyChainItem(GlobalDefines.TUTO_KEY, true) != null)
        {
            int tuto_count = int.Parse(LocalStorage.GetKeyChainItem(GlobalDefines.TUTO_KEY, true));
            retVal = tuto_count >= GlobalDefines.PREFS_TUTO_COMP;

            if (retVal)
            {
                MainMenu.curTutoFlow_New = GlobalDefines.E_TUTO_NEW_500.COMPLEAT;
                MainMenu.curTutoFlow_Exi = GlobalDefines.E_TUTO_EXI_500.COMPLEAT;
            }
        }

        if (!retVal)
        {
            bool bNewTutoFlag = GetNewTutoCompFlag(GlobalDefines.E_TUTO_NEW_500.COMPLEAT);
            if (!bNewTutoFlag)
            {
                bNewTutoFlag = MainMenu.curTutoFlow_New == GlobalDefines.E_TUTO_NEW_500.COMPLEAT;
            }
            else
            {
                MainMenu.curTutoFlow_New = GlobalDefines.E_TUTO_NEW_500.COMPLEAT;
            }

            bool bExiTutoFlag = GetExiTutoCompFlag(GlobalDefines.E_TUTO_EXI_500.COMPLEAT);
            if (!bExiTutoFlag)
            {
                bExiTutoFlag = MainMenu.curTutoFlow_Exi == GlobalDefines.E_TUTO_EXI_500.COMPLEAT;
            }
            else
            {
                MainMenu.curTutoFlow_Exi = GlobalDefines.E_TUTO_EXI_500.COMPLEAT;
            }

            retVal = bNewTutoFlag || bExiTutoFlag;
        }

        return retVal;
    }


    public static uint m_QuestWorldID = 0;
    public static uint m_QuestFieldID = 0;
    public static uint m_QuestAreaID = 0;
    /// <summary>
    /// Records the area and marks the area group as current. SetMapEventID does the same for a map
    /// event, so m_QuestGroupType tells which of the two IDs is in use.
    /// </summary>
    public static void SetQuestAreaID(uint id)
    {
        m_QuestAreaID = id;
        m_QuestGroupType = eQuestGroup.AREA_MASTER;
    }
    public static uint m_MapEventID = 0;
    public static void SetMapEventID(uint id)
    {
        m_MapEventID = id;
        m_QuestGroupType = eQuestGroup.MAPEVENT_MASTER;
    }
    public static eQuestGroup m_QuestGroupType = eQuestGroup.AREA_MASTER;

    public static bool m_useLastMapWorld = true;
    public static bool m_useLastEventList = false;
    /// <summary>
    /// Set by SetQuestAreaNewFlag and SetQuestFieldNewFlag when a bit actually changes.
    /// </summary>
    public static bool m_IsEditAreaNewFlag = false;
    public static bool m_IsEditFieldNewFlag = false;

	
	/// マップイベントのカウント情報を取得する
	public static MapEventCount GetMapEventCountData(uint map_event_id) 
	{
		// Returns the first counter with the event ID, or null when there is none.
		MapEventCount data = null;
		if (m_MapEventCount != null && 0 < m_MapEventCount.Length)
		{
			for (int i = 0; i < m_MapEventCount.Length; i++)
			{
				if ( map_event_id == m_MapEventCount[i].event_id)
				{
					data = m_MapEventCount[i];
					break;
				}
			}
		}
		return data;
	}

	/// マップイベントのカウント数を取得する
	public static int GetMapEventCount(uint map_event_id) 
	{
		// Scans every entry without stopping, so the last matching entry's count is returned.
		// Returns 0 when there is none.
		int ret = 0;
		if (m_MapEventCount != null && 0 < m_MapEventCount.Length)
		{
			for (int i = 0; i < m_MapEventCount.Length; i++)
			{
				if ( map_event_id == m_MapEventCount[i].event_id)
				{
					ret = (int)m_MapEventCount[i].count;
				}
			}
		}
		return ret;
	}

	public static MasterDataRTD.UnitData m_GachaUnit = null;
	public static MasterDataRTD.UnitData m_PresentUnit = null;

	public static MasterDataRTD.GachaGetUnitDatas[] m_GachaGetUnits = null;//ガチャで出てきたユニット

    // アクション関係
    public delegate void Action(UnitParty unit);
    /// <summary>
    /// Calls action for each non-null slot of m_UnitParty. It returns without calling anything
    /// while m_PlayerUnits is null, even if party slots exist.
    /// </summary>
    public static void ForEachUnit(Action action)
    {
        if (null == ClientData.m_PlayerUnits) { return; }
        int num = m_UnitParty.Count;
        UnitParty up = null;
        for (int i = 0; i < num; i++ )
        {
            up = m_UnitParty[i];
            if (up != null)
			{
				action(up);
			}
        }
    }
    /// <summary>
    /// Same, limited to the first num slots. num is clamped to the list length, and zero or a
    /// negative num calls nothing.
    /// </summary>
    public static void ForEachUnit(Action action, int num)
    {
        if (null == ClientData.m_PlayerUnits) { return; }
        num = UnityEngine.Mathf.Min(num, m_UnitParty.Count);
        UnitParty up = null;
        for (int i = 0; i < num; i++)
        {
            up = m_UnitParty[i];
            if (up != null)
			{
				action(up);
			}
        }
    }

    /// パラメータ算出で使用する処理（ライフアップ倍率）
    private static int GetLifeSupport(List<ClientData.UnitParty> party, int num)
    {
        // Life percentage for GetPartyHP: every type 1 num summed, plus the highest num of each of
        // types 31, 32 and 62, plus the login bonus life rate. num must not exceed the list
        // length. Example: two type 1 carriers with 10 each, one type 31 carrier with 5 and a rate
        // of 0 give 25.
        int nParam = 0;//ライフUp総合算出数

        for (int i = 0; i < num; i++)
        {
            if (party[i] == null)
            {
                continue;
            }

            if (party[i].unit == null)
            {
                continue;
            }

            if (party[i].unit.master == null)
            {
                continue;
            }

            if (party[i].unit.partySkill == null)
            {
                continue;
            }

            if ((int)party[i].unit.partySkill.type == 1)
            {
                nParam += party[i].unit.partySkill.num;
            }
        }

        int nParam2 = 0;
        for (int i = 0; i < num; i++)
        {
            if (party[i] == null || party[i].unit == null || party[i].unit.master == null || party[i].unit.partySkill == null) { continue; }

            if ((int)party[i].unit.partySkill.type == 31 && nParam2 < party[i].unit.partySkill.num)
            {
                nParam2 = party[i].unit.partySkill.num;
            }
        }
        nParam += nParam2;

        int nParam3 = 0;
        for (int i = 0; i < num; i++)
        {
            if (party[i] == null || party[i].unit == null || party[i].unit.master == null || party[i].unit.partySkill == null) { continue; }

            if ((int)party[i].unit.partySkill.type == 32 && nParam3 < party[i].unit.partySkill.num)
            {
                nParam3 = party[i].unit.partySkill.num;
            }
        }
        nParam += nParam3;
		
        int nParam4 = 0;
        for (int i = 0; i < num; i++)
        {
            if (party[i] == null || party[i].unit == null || party[i].unit.master == null || party[i].unit.partySkill == null) { continue; }

            if ((int)party[i].unit.partySkill.type == 62 && nParam4 < party[i].unit.partySkill.num)
            {
                nParam4 = party[i].unit.partySkill.num;
            }
        }
        nParam += nParam4;

        return nParam + m_ExtLife.rate;
    }
}
