/*
 * Holds a serializable snapshot of a quest battle in progress: quest progress, enemy state, party
 * state and per-member data. UnitRestoreData copies part of a CharacterData out with Save and back
 * with Restore. The nested EnemyRestoreData does the same for an Enemy. The active-skill and
 * party-skill integer tables are read and written through accessor pairs. These first make sure
 * the array exists, so a snapshot loaded with a missing or short array still reads as zero instead
 * of failing.
 */
using System;
using UnityEngine;

/// <summary>
/// Snapshot of one party member's battle state. Restore writes back the same fields that Save read.
/// </summary>
[Serializable]
public class UnitRestoreData
{
	public int    m_LimitSkillPoint;
	public int[]  m_LimitSkillCount;
	public int    m_StateFlag;
	public int    m_DragonEnhance;
	public int    m_AttackUp;
	public int    m_MultiAttackNum;
	public int    m_MultiAttackSkillMasterId;
	public int    m_SealSkillSaveTurn;

    /// <summary>
    /// The limit-skill array is reused when it already has exactly three slots and is replaced
    /// otherwise, so after Save it always holds three counts.
    /// </summary>
    public void Save(CharacterData charaData)
    {
        m_LimitSkillPoint = (int)charaData.m_LimitPoint;
        int skillAreaLength = 3;
        if (m_LimitSkillCount == null || m_LimitSkillCount.Length != skillAreaLength)
        {
			m_LimitSkillCount = new int[skillAreaLength];
        }

        for (int skillIndex = 0; skillIndex < skillAreaLength; skillIndex++)
        {
            // Slot i is cast to LimitSkillManager.SkillIndex, so slots 0, 1 and 2 read the enum
            // values 0, 1 and 2.
            m_LimitSkillCount[skillIndex] = charaData.GetLimitSkillCount((LimitSkillManager.SkillIndex)skillIndex);
        }
        m_StateFlag = charaData.m_StateFlag;
        m_DragonEnhance = charaData.m_DragonEnhance;
        m_AttackUp = charaData.AttackUp;
        m_MultiAttackNum = charaData.MultiAttackNum;
        m_MultiAttackSkillMasterId = charaData.m_MultiAttackSkillMasterId;
        m_SealSkillSaveTurn = charaData.GetSealSkillEffectiveTurn();

    }

    public void Restore(CharacterData charaData)
    {
        // A null character makes Restore a no-op.
        if (charaData == null) return;

        charaData.m_LimitPoint = m_LimitSkillPoint;
        int size1 = (m_LimitSkillCount == null) ? 0 : m_LimitSkillCount.Length;
        int size2 = (charaData.m_LimitSkillCount == null)
                       ? 0 : charaData.m_LimitSkillCount.Length;
        // Copies only the overlap of both arrays. For example, a saved length of 3 against a
        // character array of length 2 copies indices 0 and 1 and leaves the rest untouched. A null
        // array on either side copies nothing.
        for (int i = 0; i < size1 && i < size2; ++i)
        {
            charaData.m_LimitSkillCount[i] = m_LimitSkillCount[i];
        }
        charaData.m_StateFlag = m_StateFlag;
        charaData.m_DragonEnhance = m_DragonEnhance;
        charaData.AttackUp = m_AttackUp;
        charaData.MultiAttackNum = m_MultiAttackNum;
        charaData.m_MultiAttackSkillMasterId = m_MultiAttackSkillMasterId;
        // The attack name is not stored. It is rebuilt from master data by skill id, and an id
        // with no master entry leaves the name null.
        MasterDataRTD.ActiveSkillMaster info = ClientData.GetActiveSkillMaster(m_MultiAttackSkillMasterId);
        if (info != null) {
            charaData.m_MultiAttackName = info.name;
        } else {
            charaData.m_MultiAttackName = null;
        }
        charaData.SetSealSkillEffectiveTurn(m_SealSkillSaveTurn);
    }
}

/// <summary>
/// Whole-battle snapshot. Fields with initializers keep those values until a load or the game
/// overwrites them.
/// </summary>
[Serializable]
public class SaveGameRestore
{
	public int        m_QuestID;
	public int        m_GamePhase;
	public CommunicationRTD.ComPlayerData m_ComPlayerData;
	public int        m_ContinueCt;
	public int        m_GetMoney;
	public DropManager.BookData[] m_GetBooks;
	public int        m_GetBookCount;
	public int        m_GetUnitExp;
	public int        m_GetEventPoint;
	public int        m_EnemyActive;
	public int        m_EnemyPosX;
	public int        m_EnemyPosY;
	/// <summary>
	/// A freshly built snapshot starts with enemy life 10 of 10 on turn 1.
	/// </summary>
	public int        m_EnemyLifeMax = 10;
	public int        m_EnemyLifeNow = 10;
	public int        m_EnemyTurn    = 1;
	public int        m_EnemyAtkEnhanse;
	public int        m_EnemyDefEnhanse;
	public bool       m_EnemyDeathFlag;
	public int        m_BtlTurnCnt;
	public int        m_BtlDamageCnt;
	public int        m_BtlAttackCnt;
	public int[]      m_EnemyAtkLogics;
	public int[]      m_EnemyAtkLogicParams;
	public bool       m_LastTurnCenter = false;	//! 最終生存値が５パネルダメージの判定を補正するフラグ
    public int[]      m_LogicsAtkEnhances; //原因不明の致命的なバグにより入れた。
	public int        m_StoreDamage;
	public SaveCellUnit[] m_CellUnit;
	public int        m_CommandCount;
	public bool       m_DropEvent;
	public bool       m_ClearFlg;
	/// <summary>
	/// Per-member arrays have GlobalDefines.PartyMemberMax entries. The arrays of class type start
	/// with every entry null, so they must be filled before members are read.
	/// </summary>
	public int[]      m_MemberElement = new int[GlobalDefines.PartyMemberMax];
	public MasterDataRTD.UnitData[] m_MemberData = new MasterDataRTD.UnitData[GlobalDefines.PartyMemberMax];
	public UnitRestoreData[] m_MemberRestoreData = new UnitRestoreData[GlobalDefines.PartyMemberMax];
    public CommunicationRTD.HelperData m_MemberHelper = new CommunicationRTD.HelperData();
    public Challenge.ChallengeData m_ChallengeData = new Challenge.ChallengeData();

	public int        m_PartySoul;
	public int        m_PartyLifeMax;
	public int        m_PartyLifeNow;
	public int        m_PartyDefUp;
	public int        m_PartyPosX;
	public int        m_PartyPosY;
	public int        m_PartySkillState;
    public int        m_AccumulationDamage;
    /// <summary>
    /// Indexed by GlobalDefines.E_ACTIVESKILL_SAVE_INFO. Use Get/SetActiveSkillSaveInfo, which
    /// replace a missing or short array before indexing.
    /// </summary>
    public int[]      m_ActiveSkillInfo = new  int[23];

    /// <summary>
    /// Indexed by PassiveSkillManager.E_PASSIVESKILL_SAVE_INFO through Get/SetPartySkillSaveInfo.
    /// </summary>
    public int[]      m_PartySkillInfo = new  int[1];
	public int[]      m_CounterAttackUp = new int[GlobalDefines.PartyMemberMax];
	public int[]      m_NextAttackUp = new int[GlobalDefines.PartyMemberMax];
	public int[]      m_Accessories;
	public int[]      m_NextChainSupport = new int[GlobalDefines.PartyMemberMax];

    //追加セーブ、リストア要素
    public int m_FinalMovePanelActive = 0;		// ラストパネルかどうか
	public int m_FinalMovePanelWay = 0;			// ラストパネルで動けるかどうか
	public int m_FinalMovePanelAtk = 0;			// ラストパネルでの攻撃許可
	public int m_FinalMovePrevX = 0;				// 降る直前のX値
	public int m_FinalMovePrevY = 0;				// 降る直前のY値
	public PanelWay.WayType     m_WayBit;
	public int m_QuestFieldEventID = 0; 		//クエストイベントID
	//上書き予約用 ドロップ情報
    public MasterDataRTD.IntVector2[] m_OpneCellArray = null;

	//ステック画面、難易度選択画面に戻ったときにペナ対象か否か
	public bool m_StaminaHalf;
    public bool m_PreAccessoryFlag;

    public bool m_DoubleMoney;
	public bool m_DoubleExp;
	public bool m_DoubleSoul;
	public bool m_DoubleDrop;
	public int m_QuestHierarchy;
	public ClientData.QuestResultData[] m_DoubleQuestResult;

	public int m_DeathDropCount; //キャラ死亡したときの契約書の枚数
	public bool m_Evasion;	//回避判定
    public int m_MaxLifePanelSkillUp;	//パッシブスキルでのパネルHP直接増加
    public int m_QuestStepCount;    //クエストマップ移動回数
	public int m_Count_StepUp;  //クエストマップで上移動した回数
	public int m_Count_StepDown;    //クエストマップで下移動した回数
    public int m_AtkEnhance_AtkUpUsePanel;    //戦闘時にパネルで攻撃力変更（上昇）
    public int m_BossRushIndex;

    //属性熟練度
    public int[]      m_AttributeExp = new int[5];

    //マルチバトルパネルID
    public int[] m_PanelWay = new int[8];
    /// <summary>
    /// The three multi-battle panel arrays have eight entries each and share one index per panel.
    /// </summary>
    public int[] m_PanelAtk = new int[8];
    public bool[] m_PanelSP = new bool[8];

    public int m_EnemyAtkLogicGroupIndex = -1;

    public EnemyRestoreData[] m_EnemyRestoreData;

    [Serializable]
    public class EnemyRestoreData
    {
        public int m_ActAddCntByElementBind;
        public int m_ActAddCntByDragonBind;    // ドラゴンの束縛状態
        public int m_AddWeakAttribute;
        public void SaveEnemyData(Enemy enemy)
        {
            m_ActAddCntByElementBind = enemy.actionAddCountByElementBind;
            m_ActAddCntByDragonBind = enemy.actionAddCountByDragonBind;
            m_AddWeakAttribute = enemy.addWeakAttribute;
        }

        public void RestoreEnemyData(Enemy enemy)
        {
            enemy.actionAddCountByElementBind = m_ActAddCntByElementBind;
            enemy.actionAddCountByDragonBind = m_ActAddCntByDragonBind;
            enemy.addWeakAttribute = m_AddWeakAttribute;
        }

        public void CopyFrom(EnemyRestoreData srcData)
        {
            m_ActAddCntByElementBind = srcData.m_ActAddCntByElementBind;
            m_ActAddCntByDragonBind = srcData.m_ActAddCntByDragonBind;
            m_AddWeakAttribute = srcData.m_AddWeakAttribute;
        }
    }

    /// <summary>
    /// One entry per party member in m_PanelSkillTable, pairing a panel-skill type with that type's
    /// saved data.
    /// </summary>
    public struct PanelSkillSaveTable
    {
        /* パネルスキルの種類 */
        public int m_Type;
        /* 種類別のセーブデータ */
        public PanelSkillManager.PanelSkillSaveData m_Data;
    }

    public PanelSkillSaveTable[] m_PanelSkillTable = new PanelSkillSaveTable[GlobalDefines.PartyMemberMax];

    /// <summary>
    /// A null array becomes 23 zeros. A shorter array is widened to 23 with its values kept: a
    /// length-20 array keeps indices 0–19 and gains zeros at 20–22. A longer array is left as it
    /// is.
    /// </summary>
    void SetupActiveSkillInfo()
    {
        int used = 23;

        if (m_ActiveSkillInfo == null)
        {
            m_ActiveSkillInfo = new int[used];
        }
        else if (m_ActiveSkillInfo.Length < used)
        {
            int[] tmp = new int[used];
            for (int i = 0; i < m_ActiveSkillInfo.Length && i < used; ++i)
            {
                tmp[i] = m_ActiveSkillInfo[i];
            }
            m_ActiveSkillInfo = tmp;
        }
    }
    
    /// <summary>アクティブスキルのセーブを取得</summary>
    public int GetActiveSkillSaveInfo(GlobalDefines.E_ACTIVESKILL_SAVE_INFO  info)
    {
        SetupActiveSkillInfo();
        // An index at or past the array's end reads as 0 instead of throwing.
        if (m_ActiveSkillInfo != null && m_ActiveSkillInfo.Length > (int)info)
        {
            return m_ActiveSkillInfo[(int)info];
        }
        return 0;
    }

    /// <summary>アクティブスキルのセーブを設定</summary>
    public void SetActiveSkillSaveInfo(GlobalDefines.E_ACTIVESKILL_SAVE_INFO info, int param)
    {
        SetupActiveSkillInfo();
        // An index at or past the end is ignored and nothing is written.
        if (m_ActiveSkillInfo != null && m_ActiveSkillInfo.Length > (int)info)
        {
            m_ActiveSkillInfo[(int)info] = param;
        }
    }

    void SetUpPartySkillInfo()
    {
        // Only a null array is rebuilt. An existing array is kept whatever its length, so the
        // bounds checks in the accessors decide what is reachable.
        if (m_PartySkillInfo != null)
        {
            return;
        }
        int used = 1;

        m_PartySkillInfo = new int[used];

        for (int i = 0; i < used; ++i)
        {
            m_PartySkillInfo[i] = 0;
        }
        
    }


    ///<summary>
    //パーティスキルセーブ取得
    //</summary>
    public int GetPartySkillSaveInfo(PassiveSkillManager.E_PASSIVESKILL_SAVE_INFO info)
    {
        SetUpPartySkillInfo();
        // Past the end reads as 0.
        if ((int)info >= m_PartySkillInfo.Length)
        {
            return 0;
        }
        return m_PartySkillInfo[(int)info];
    }

    ///<summary>
    //パーティスキルセーブ保存
    //</summary>
    public bool SetPartySkillSaveInfo(PassiveSkillManager.E_PASSIVESKILL_SAVE_INFO info, int param)
    {
        SetUpPartySkillInfo();
        // Returns false and writes nothing when past the end, and true after storing.
        if ((int)info >= m_PartySkillInfo.Length)
        {
            return false;            
        }
        m_PartySkillInfo[(int)info] = param;
        return true;
    }
}
