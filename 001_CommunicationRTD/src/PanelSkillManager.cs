/*
 * Keeps the party's panel skills in a small table and runs the matching skills each time special
 * (SP) panels are taken. InitSkillTable builds m_SkillTable from the party, merging members whose
 * skills share a type. ExecPanelSkill then points m_ExecTable at each entry for the current phase
 * and dispatches on its type through ExecSkill. The handlers add into shared totals (m_HealPoint,
 * m_SoulPoint, m_EnemyDamage, m_AttackUp) or stage work that later calls from the battle flow
 * consume, such as ExecEnemyDamage, ProgressBeforeCutin and UnlimitedWeapon_Start. ProgressTurn
 * counts down timed effects and advances each entry's SaveTable.Turn, and RestorePanelSkill uses
 * those saved counters to rebuild state after a resumed game.
 */
using UnityEngine;

public sealed class PanelSkillManager : Singleton<PanelSkillManager> {

    /// <summary>
    /// One merged entry per skill type. Attribute-coloured attack-up gets one entry per attribute,
    /// and item-collection entries are never merged. What num to num_03 mean depends on the type
    /// and is read by that type's handler through m_ExecTable.
    /// </summary>
    public class PanelSkillTable {
        public string name;
        public int nameCheck;
        public int type;
        public int attribute;
        public int style;
        public int num;
        public int num_01;
        public int num_02;
        public int num_03;
        public int phase;
        /// <summary>
        /// SaveTable is a struct field inside a class, so writes through an m_SkillTable element
        /// change the stored entry in place. Its Buff slot is used per type: the accumulated
        /// percent for DEFENCE_PREPARATIONS, the attribute index for LIMIT_ATTACKUP_COLOR, 1 while
        /// LIMIT_LIFE_GUARD is active, and the remaining hit count for LIMIT_ENEMY_DAMAGE.
        /// </summary>
        public PanelSkillSaveData SaveTable;
    }
    /// <summary>
    /// パネルスキルタイプ
    /// </summary>
    public enum SkillType : int
    {
        /// <summary>
        /// The numeric values match the int type field copied from master data into
        /// PanelSkillTable.type. ExecSkill casts that int back to this enum, and a value with no
        /// case runs nothing and returns false.
        /// </summary>
        LIFERECOVER_CALC = 1,           // [必殺回復A]ライフを回復する[率で小数点以下切り上げ／割合式（自身の最大ライフに応じて回復量が変化）]
        LIFERECOVER_FIX = 2,            // [必殺回復B]ライフを回復する[率で小数点以下切り上げ／固定式]
        SOULGET = 3,                    // [アイテム回収A]ソウルを獲得する[率で小数点以下切り上げ／固定式]
        CHASE_ATTACK = 4,               // [追撃効果]演出のみ
        ENEMY_DEFENCE_DOWN = 5,         // [守備力ダウン]敵の守備力を、自身の防御力を基準にダウンさせる[率で小数点以下切り上げ]
        ENEMY_DAMAGE = 6,               // [必至攻撃]指定したパネルを獲得すると敵に固定ダメージを与える
        LIFE_AND_SOUL = 7,              // [呪印ソウル吸収]ライフを回復し、その際に敵の呪印を吸収して、ソウルを獲得する[パネル獲得数*回復値]
        ATTACK_UP = 8,                  // [攻撃力UP]攻撃力をUPさせる
        GRAVITY = 9,                    // [連携封印]敵は一定ターンスキルを使用できず、１ターンに1行動している時は、その行動も奪う[一度に2パネル以上獲得]
        SHUFFLE = 10,                   // [パネルシャッフル]盤上のパネルの位置をシャッフルする
        ATTRIBUTE_ADD = 11,             // [攻撃汎用力UP]自身の攻撃汎用力をUPさせる
        SOULGET_2 = 12,                 // [アイテム回収B]ソウルを獲得する[率で小数点以下切り捨て／固定式]
        CURSE = 13,                     // [スキルダメージ]敵にスキルダメージを与える
        ARCANE = 14,                    // [奥義の絆]１ターンに行える行動回数を増やし、行動ごとにスキル発動が可能
        LIMIT_ENHANCE = 15,             // [極技の絆]属性攻撃をUPさせる
        LIMIT_SUPERATTACK = 16,         // [極撃の絆]属性攻撃のダメージをUPさせる
        MOVESOUL_OR_BATTLELIFE = 17,    // [アイテム回収Ｃ]ソウルを獲得する。バトル中の場合、ライフが回復する。[パネル獲得数*ソウル獲得値]
        BATTLE_EVASION = 18,            // [守護の絆]バトル発生エリアでバトルを発生させない[通常エネミー]
        LIMIT_LIFERECOVER_FIX = 19,     // [極癒の絆]ターン終了後の回復効果をUPさせる[効果は持ってるすべてのCHARAに適用]
        LIFE_UP_LIMIT = 20,             // [ライフ限界UP]ライフの限界値をUPさせるバトル後もUPした分のライフは残る（バトル終了後ターン数で上がり対応）※バトル
        RANDOM_EFFECT = 21,             // [ランダム効果汎用付加]ランダムで効果が発動する
        ENEMY_DAMAGE_AND_DEFENCE_DOWN = 22,// [攻性スキル]敵に固定ダメージを与える、さらに守備力をダウンさせる[率で小数点以下切り捨て]
        HEAL_CANON = 23,                // [自爆砲]敵にダメージを与える。ダメージ値は自分残りライフと補正値を使用して計算する[パネル獲得数*百分率]
        DEFENCE_PREPARATIONS = 24,      // [防御態勢]ダメージを受けると敵に報復ダメージを一定割合与える
        LIMIT_ATTACKUP_COLOR = 25,      // [攻撃レベルアップ]指定した属性を保持している際に攻撃力を上昇させる（数値はキャラに加算して計算）
        IGNORE_DEFENCE = 26,            // [アナフィラキシー]敵から与えられるダメージを０にする[一度に2パネル以上獲得]
        UNLIMITED_WEAPON = 27,          // [無限の武器]時間停止【自身の武器を無限に】[一度に2パネル以上獲得]
        DAMAGE_AND_UNLIMITED = 28,      // [ダメージページ&無限の武器]一定のダメージを与える＋一度に2パネル以上でさらに、指定したパネルに数ターン変化させる
        ONE_SOULGET_TWO_LIFEFULLHEAL = 29,// [ソウル回収（一定ダメージ）&ライフ全回復]ソウルを獲得＋一度に2パネル以上でライフ全回復
        PANEL_CHANGE_RANDOM = 30,       // [パネル変化(特定パネル指定+ランダム)]指定したパネルに数ターン変化させる
        PANEL_CHANGE_UPPER = 31,        // [パネル変化(上側)]指定したパネルに数ターン変化させる
        PANEL_CHANGE_LOWER = 32,        // [パネル変化(下側)]指定したパネルに数ターン変化させる
        LIMIT_LIFE_GUARD = 33,          // [積み荷防御]ライフが一定値以下になると、効果発動指定したターンまでダメージを"0"にする
        SPPANEL_USE_ATTACK_UP = 34,     // [灼炎解放Ａ]SPパネルを使用して攻撃した時だけ攻撃力UPさせる
        SPPANEL_USE_LIFERECOVER_FIX = 35,// [灼炎解放Ｂ]SPパネルを使用して攻撃した時だけライフ回復
        SPPANEL_USE_ENEMY_DAMAGE = 36,   // [灼炎解放Ｃ]SPパネルを使用した時だけ敵にダメージを与える
        LIMIT_ENEMY_DAMAGE = 37,        // [アイテム回収]ソロフェイズの間スキルで敵に攻撃できる回数
    };

    /// <summary>
    /// パネル限界攻撃力アップ[属性毎5つ分確保]
    /// </summary>
    private struct TurnValue
    {
        /// <summary>
        /// Held by value in m_LimitAttackColor, so a change must be written to the array element
        /// itself. LimitAttackUpColor_Start copies the element, edits it and stores it back; the
        /// other methods edit through the indexer.
        /// </summary>
        public int value;   // 加算値
        public int turn;    // 持続ターン数
    };

    /// <summary>
    /// ALL is MOVE and BATTLE combined. ExecPanelSkill treats a table phase of 3 as valid in either
    /// phase and any other value only when it equals the phase passed in.
    /// </summary>
    public enum SkillPhase : int
    {
        MOVE = 0x0001,      // ソロフェイズ
        BATTLE = 0x0002,    // ペアフェイズ
        ALL = 0x0003,       // 全てのフェイズ
    }

    /// <summary>
    /// RestorePanelSkill replaces this whole struct from saved game data, so all four counters must
    /// stay meaningful across a save and reload.
    /// </summary>
    public struct PanelSkillSaveData
    {
        public int UsePanel;        // パネルが割り当てられた数
        public int UsePanelBattle;  // バトルで割り当てられたパネルが入った数…敵討伐、もしくは行動終わりで0、なのでターン処理で個別に保持しているUsePanelBattleは0になるタイミングがある
        public int Turn;           // スキル使用したターンを記数していく
        public int Buff;           // 汎用的に使用するバフ用数値
    }

    /// <summary>
    /// Set only by ExecPanelSkill and zeroed by ResetBeforeExec. Most handlers multiply their
    /// per-panel values by it, and several need it to be at least 2.
    /// </summary>
    public int m_PanelUseNum;                                               // SPパネル獲得数
    /// <summary>
    /// The total panel count for the current call. Only the SPPANEL_USE handlers scale by it
    /// instead of the SP count.
    /// </summary>
    public int m_AllPanelUseNum;                                            // 獲得パネル数
    /// <summary>
    /// Lets MoveSoulOrBattleLife pick soul in the move phase or healing in the battle phase.
    /// </summary>
    public SkillPhase m_PanelUsePhase = SkillPhase.ALL;                     // 移動フェイズ時バトル専用スキルになっているスキルの使用を飛ばすために使用

    /// <summary>
    /// Filled from index 0 with no gaps by InitSkillTable, with unused slots left null; every loop
    /// over it skips null slots. Because it has PartyMemberMax slots, even unmerged types fit one
    /// entry per member.
    /// </summary>
    public PanelSkillTable[] m_SkillTable = new PanelSkillTable[GlobalDefines.PartyMemberMax]; // キャラのパネルスキルパラメータ
    /// <summary>
    /// Must point at the entry being run before ExecSkill is called, because every handler reads
    /// its numbers from here. It keeps pointing at the last entry run after ExecPanelSkill returns.
    /// </summary>
    public PanelSkillTable m_ExecTable = null;

    /// <summary>
    /// Set by ChaseAttack; this class never clears it.
    /// </summary>
    public bool m_ChaseFlag;
    /// <summary>
    /// Raised by every handler that adds to m_EnemyDamage. ExecEnemyDamage lowers it when it
    /// applies the total, and PreEnemyDamageIgnoreCombo only adjusts the total while it is set.
    /// </summary>
    public bool m_DamageFlag;
    /// <summary>
    /// Summed by the handlers during one ExecPanelSkill call and applied once by ExecHealLife at
    /// the end of that call.
    /// </summary>
    public int m_HealPoint;
    /// <summary>
    /// Summed like m_HealPoint and applied once by ExecSoulGet at the end of ExecPanelSkill.
    /// </summary>
    public int m_SoulPoint;
    /// <summary>
    /// Not reset by ResetBeforeExec, so damage from several ExecPanelSkill calls piles up. It is
    /// cleared only when ExecEnemyDamage applies it or ExecOnPartyTurnEnd runs.
    /// </summary>
    public int m_EnemyDamage;
    /// <summary>
    /// Grows with each AttackUp and is reset only by InitParam. RestoreExecSkill rebuilds it from
    /// num times SaveTable.UsePanel.
    /// </summary>
    public int m_AttackUp;

    /// <summary>
    /// Set by Arcane. ResetBeforeExec leaves it alone while BattleManager's time stop is active, so
    /// the effect outlasts the repeated exec calls made during a stop.
    /// </summary>
    public bool m_BloodDrain;           // 吸血フラグ

    public int m_BloodDrainNum;         // 吸血数値

    // 極技の絆
    public int m_LimitEnhanceTurn;      // 持続ターン
    /// <summary>
    /// The duration counts down in battle turns in ProgressTurn, and the effect ends when the turn
    /// goes below zero. A start value of 2 ends on the third battle-turn update (2, 1, 0, then -1).
    /// </summary>
    public int m_LimitEnhanceNum;       // 増加属性パネルのパーセンテージ(_num)
    // 極斬の絆
    public int m_LimitSuperAttackTurn;      // 持続ターン
    public int m_LimitSuperAttackNum;       // 増加属性パネルのパーセンテージ(_num)
    // 極癒の絆
    public int m_LimitLifeRecoverFixTurn;   // 持続ターン
    public int m_LimitLifeRecoverFixNum;    // 回復のパーセンテージ(_num)

    // 攻性スキル
    private int m_AttackMagOnce;        // 攻撃値一度だけ倍率

    // アナフィラキシー
    private bool m_IgnoreDefenceOnce;   // 敗北までは挾んだ攻撃を一度だけ、与えられるダメージを「０」とする

    // 無限の武器
    public bool m_StartUnlimitedWpn;            // 時間停止無限の武器起動事前チェック用フラグ
    /// <summary>
    /// Raised by UnlimitedWeapon and lowered only by UnlimitedWeapon_End, so the skill cannot start
    /// again until the battle ends.
    /// </summary>
    private bool m_IsRunningUnlimitedWpn;       // 時間停止無限の武器起動中
    /// <summary>
    /// Damage added by UnlimitedWeapon_AddDamage for each qualifying panel group sent during the
    /// time stop.
    /// </summary>
    public int m_UnlimitedWpnDamage;
    /// <summary>
    /// The smallest group size in the panelCount array that counts as a hit in
    /// UnlimitedWeapon_ProgressSendPanelsInTimeStop.
    /// </summary>
    public int m_UnlimitedWpnChainNum;
    /// <summary>
    /// Passed to BattleManager.ExecSkillTimeStop when the staged stop starts.
    /// </summary>
    public int m_UnlimitedWpnStopTime;

    // パネル変化(ランダム)
    private int m_PanelChangeRandom_Num;

    // 積み荷防御
    public int m_LimitLifeGuardTurn;			// 持続ターン
	/// <summary>
	/// While this is true, LimitLifeGuard_Update counts m_LimitLifeGuardTurn down each battle turn.
	/// </summary>
	public bool m_LimitLifeGuardFlag;			// 発動フラグ
	/// <summary>
	/// Kept so the start and end popups show the name of the entry that started the guard.
	/// </summary>
	public string m_LimitLifeGuardName = string.Empty;

    // 灼炎解放Ａ
    public int m_SPPanelUseAttackUp;

    // [灼炎解放]持っているキャラクタ数
    private int m_PanelSkillUnitNum;

    // 強化合成のSPパネル発生割合
    private int m_QuestSpPanelRate;

    // パネル限界攻撃力アップ[属性毎]
    private TurnValue[] m_LimitAttackColor = new TurnValue[5];

    //----------------------------- 汎用スキル
    /// <summary>
    /// パネルスタイルを取得
    /// </summary>
    public GlobalDefines.PANEL_ACTION_CLASS GetPanelStyle(PanelSkillTable panelSkillTable)
    {
        // Heal is the fallback for a style of 0 or any value outside 1 to 4. Because All is never
        // returned, the panel-change start methods always stage a change.
        GlobalDefines.PANEL_ACTION_CLASS style = GlobalDefines.PANEL_ACTION_CLASS.Heal;
        switch (panelSkillTable.style)
        {
            case 1: style = GlobalDefines.PANEL_ACTION_CLASS.Sword;     break;
            case 2: style = GlobalDefines.PANEL_ACTION_CLASS.Lance;     break;
            case 3: style = GlobalDefines.PANEL_ACTION_CLASS.Archer;    break;
            case 4: style = GlobalDefines.PANEL_ACTION_CLASS.Magic;     break;
        }

        return style;
    }

    //-----------------------------
    // 実行前リセット
    private void ResetBeforeExec()
    {
        // 一ターンでのみ有効なものをリセット
        m_PanelUseNum = 0;
        // Per-call totals are cleared even when ExecPanelSkill then returns early because no SP
        // panels were taken.
        m_AllPanelUseNum = 0;
        m_PanelUsePhase = SkillPhase.ALL;
        // m_EnemyDamage, m_DamageFlag and m_AttackUp are not reset here. They carry across calls
        // until ExecEnemyDamage, ExecOnPartyTurnEnd or InitParam clears them.
        m_HealPoint = 0;
        m_SoulPoint = 0;
		if( ! Singleton<BattleManager>.Instance.TimeStopFlg )
		{
			m_BloodDrain = false;				// keep until timestop ends
			m_BloodDrainNum = 0;				// keep until timestop ends
		}
    }

    //----------------------------- [GAME START]
    /// <summary>
    /// パラメータの初期化
    /// </summary>
    public void InitParam()
    {
        // [灼炎解放]持っているキャラクタ数
        m_PanelSkillUnitNum = 0;
        // Counts members whose panel-skill master is present and has a non-zero id. A count of
        // zero makes IsAvailableSpPanel refuse all SP panel rolls.
        for (int i = 0; i < Party.PartyUnit.Length; i++)
        {
            Character unit = Party.PartyUnit[i];
            if (unit != null
                && unit.CharaData.m_PanelSkillMaster != null
                && unit.CharaData.m_PanelSkillMaster.id != 0)
            {
                m_PanelSkillUnitNum++;
            }
        }

        // The selected quest's base SP panel chance in percent. A value of 0 or less turns SP
        // panels off through IsAvailableSpPanel.
        m_QuestSpPanelRate = ClientData.GetQuestMaster(ClientData.m_SelectedQuest.id).panel_sp;

        // パネル使用カウンタクリア
        m_PanelUseNum = 0;
        m_AllPanelUseNum = 0;
        m_PanelUsePhase = SkillPhase.ALL;

        m_HealPoint = 0;
        m_SoulPoint = 0;
        m_EnemyDamage = 0;
        m_AttackUp = 0;

        // Clears all five attribute boosts without the end popup.
        LimitAttackUpColor_End( false );
    }

    /// <summary>
    /// パネルスキル管理用セーブデータのイニシャライザ
    /// </summary>
    public void InitSaveTable()
    {
        // Resets only the three usage counters. Buff is left to InitDefencePreparations,
        // SetSaveTableBuff and LimitEnemyDamage_Init.
        for (int i = 0; i < m_SkillTable.Length; i++)
        {
            if (m_SkillTable[i] != null)
            {
                m_SkillTable[i].SaveTable.UsePanel = 0;
                m_SkillTable[i].SaveTable.UsePanelBattle = 0;
                m_SkillTable[i].SaveTable.Turn = 0;
            }
        }
    }

    /// <summary>
    /// Added to by AddAttackMagOnce and zeroed in ExecOnPartyTurnEnd, so it holds for one party
    /// turn only.
    /// </summary>
    public int GetAttackMagOnce()
    {
        return m_AttackMagOnce;
    }

    public void AddAttackMagOnce( int mag )
    {
        m_AttackMagOnce += mag;
    }

    /// <summary>
    /// True from a successful IgnoreDefence until ExecOnPartyTurnEnd clears it.
    /// </summary>
    public bool ignoreDefenceOnce
    {
        get{	return m_IgnoreDefenceOnce;   }
    }

    /// <summary>
    /// パネルのスキルテーブルを設定
    /// </summary>
    public void InitSkillTable()
    {
        // The number of filled slots. New entries are appended at this index, and only slots below
        // it are searched for a merge. For a party with types 8, 8 and 3, the first 8 fills slot
        // 0, the second merges into slot 0, and 3 fills slot 1.
        int skillTableCount = 0;
        int partyUnitLength = Party.PartyUnit.Length;
        for (int i = 0; i < partyUnitLength; i++)
        {
            if (Party.PartyUnit[i] == null)
            {
                continue;
            }
            var single = Party.PartyUnit[i].CharaData.m_PanelSkillMaster;
            if (single == null)
            {
                continue;
            }

            // スキルテーブル参照
            PanelSkillTable skillTable = null;
            for (int j = 0; j < skillTableCount; j++)
            {
                PanelSkillTable panelSkillTable = m_SkillTable[j];
                if (panelSkillTable == null)
                {
                    continue;
                }

                // Only an entry that IsPanelSkillCalc accepts is merged. Otherwise the search goes
                // on, and a new slot is made if none matches.
                if (!IsPanelSkillCalc(ref panelSkillTable, ref single))
                {
                    continue;
                }

                skillTable = panelSkillTable;
                // skillTable refers to the same object as the stored slot, so the merge changes
                // the table in place.
                CalcPanelSkillTable(ref skillTable, ref single);
                break;
            }

            if (skillTable == null)
            {
                // 新規で格納
                skillTable = new PanelSkillTable();

                // A new entry copies the master values. Its SaveTable starts at zero for every
                // counter, as a default struct does.
                skillTable.type = single.type;
                skillTable.attribute = single.attribute;
                skillTable.style = single.style;
                skillTable.phase = single.phase;
                skillTable.num = single.num;
                skillTable.num_01 = single.num_01;
                skillTable.num_02 = single.num_02;
                skillTable.num_03 = single.num_03;
                skillTable.name = single.name;
                skillTable.nameCheck = 0;

                m_SkillTable[skillTableCount] = skillTable;
                skillTableCount++;
            }
        }
    }

    /// <summary>
    /// 計算条件を満たす場合trueを返す
    /// </summary>
    private bool IsPanelSkillCalc(ref PanelSkillTable panelSkillTable, ref MasterDataRTD.PanelSkillMaster panelSkillMaster)
    {
        // Entries merge only when the types are equal. The two checks below then narrow this for
        // specific types.
        bool isCalc = panelSkillTable.type == panelSkillMaster.type;

        // 攻撃力アップ(色限定)
        if (isCalc && panelSkillTable.type == (int)SkillType.LIMIT_ATTACKUP_COLOR)
        {
            // Attack-up for a colour merges only with the same attribute, so each colour keeps its
            // own entry and its own Buff index.
            if (panelSkillTable.attribute != panelSkillMaster.attribute) {
                return false;
            }
        }

        // アイテム回収
        if (isCalc && panelSkillTable.type == (int)SkillType.LIMIT_ENEMY_DAMAGE)
        {
            // Item-collection entries never merge, so each member with it keeps a separate entry.
            // LimitEnemyDamage_Exec then makes one hit per active entry.
            return false;
        }

        return isCalc;
    }

    /// <summary>
    /// パネルスキルの計算を行う
    /// </summary>
    private void CalcPanelSkillTable(ref PanelSkillTable panelSkillTable, ref MasterDataRTD.PanelSkillMaster panelSkillMaster)
    {
        // exec marks the types with their own merge rule below. All other types fall through to
        // the rule chosen by the master's duplication flag.
        bool exec = false;

        //パネルスキル未使用用の通知用の名称を作成
        CalcPanelSkillTableName(ref panelSkillTable, ref panelSkillMaster);

        // 攻撃力アップ(色限定)
        if (panelSkillTable.type == (int)SkillType.LIMIT_ATTACKUP_COLOR)
        {
            exec = true;
            // Attack-up power adds up while the duration takes the longer one. Members with num 10
            // and 15 give 25.
            panelSkillTable.num += panelSkillMaster.num;
            panelSkillTable.num_01 = Mathf.Max(panelSkillTable.num_01, panelSkillMaster.num_01);
            panelSkillTable.num_02 = 0; // 属性指定は重複しない
            panelSkillTable.num_03 = 0; // 属性指定は重複しない
        }
        // ダメージ&無限の武器
        else if (panelSkillTable.type == (int)SkillType.DAMAGE_AND_UNLIMITED)
        {
            exec = true;
            // Only the damage value adds up here; the other three fields are cleared.
            panelSkillTable.num += panelSkillMaster.num;
            panelSkillTable.num_01 = 0; // 使用しない
            panelSkillTable.num_02 = 0; // 使用しない
            panelSkillTable.num_03 = 0; // 使用しない
        }
        // 無限の武器
        else if (panelSkillTable.type == (int)SkillType.UNLIMITED_WEAPON)
        {
            exec = true;

            // 時間停止
            panelSkillTable.num = Mathf.Max(panelSkillTable.num, panelSkillMaster.num);

            // パネル数
            panelSkillTable.num_01 = Mathf.Min(panelSkillTable.num_01, panelSkillMaster.num_01);

            // ダメージ
            panelSkillTable.num_02 += panelSkillMaster.num_02;

            // 使用しない
            panelSkillTable.num_03 = 0;
        }

        // 重複は許可せず
        else if (panelSkillTable.type == (int)SkillType.PANEL_CHANGE_RANDOM
            || panelSkillTable.type == (int)SkillType.PANEL_CHANGE_UPPER
            || panelSkillTable.type == (int)SkillType.PANEL_CHANGE_LOWER) {
                // Panel-change entries keep the first member's values unchanged.
                exec = true;
        }

        if (!exec)
        {
            // A duplication flag of 1 adds each field; any other value keeps the larger of each
            // field. For num 20 and 30, the merged value is 50 when adding and 30 otherwise.
            if (1 == panelSkillMaster.duplication)
            {
                panelSkillTable.num += panelSkillMaster.num;
                panelSkillTable.num_01 += panelSkillMaster.num_01;
                panelSkillTable.num_02 += panelSkillMaster.num_02;
                panelSkillTable.num_03 += panelSkillMaster.num_03;
            }
            else
            {
                panelSkillTable.num = Mathf.Max(panelSkillTable.num, panelSkillMaster.num);
                panelSkillTable.num_01 = Mathf.Max(panelSkillTable.num_01, panelSkillMaster.num_01);
                panelSkillTable.num_02 = Mathf.Max(panelSkillTable.num_02, panelSkillMaster.num_02);
                panelSkillTable.num_03 = Mathf.Max(panelSkillTable.num_03, panelSkillMaster.num_03);
            }
        }
    }

    /// <summary>
    /// パネルスキルテーブルの名称を取得する
    /// </summary>
    /// <param name="panelSkillTable"></param>
    /// <param name="panelSkillMaster"></param>
    private void CalcPanelSkillTableName(ref PanelSkillTable panelSkillTable, ref MasterDataRTD.PanelSkillMaster panelSkillMaster)
    {
        // Compares the stored values with the incoming ones field by field and keeps only the sign
        // of each difference. This runs before the values merge, so it sees the entry as it was.
        int num = panelSkillTable.num - panelSkillMaster.num;
        int num_01 = panelSkillTable.num_01 - panelSkillMaster.num_01;
        int num_02 = panelSkillTable.num_02 - panelSkillMaster.num_02;
        int num_03 = panelSkillTable.num_03 - panelSkillMaster.num_03;

        if (0 < num) { num = 1; } else if (0 > num) { num = -1; }
        if (0 < num_01) { num_01 = 1; } else if (0 > num_01) { num_01 = -1; }
        if (0 < num_02) { num_02 = 1; } else if (0 > num_02) { num_02 = -1; }
        if (0 < num_03) { num_03 = 1; } else if (0 > num_03) { num_03 = -1; }

        // The incoming name is taken when the incoming values are larger in more fields than they
        // are smaller. Stored (10, 3, 0, 0) against incoming (15, 3, 5, 0) gives signs -1, 0, -1,
        // 0, a sum of -2, so the incoming name is used; a tie keeps the stored name.
        if ((num + num_01 + num_02 + num_03) < 0)
        {
            panelSkillTable.name = panelSkillMaster.name;
        }
    }

    /// <summary>
    /// パネルスキルを持つキャラクターの人数を取得する
    /// </summary>
    public int GetSpPanelSkillUnit()
    {
        return m_PanelSkillUnitNum;
    }


    /// <summary>
    /// True when any party member can attack the class of any currently selected panel.
    /// IgnoreDefence uses it as its second condition.
    /// </summary>
    public bool IsExistAttackableUnit()
    {
        bool ret = false;
        // A return or break inside the lambda cannot stop ForEachUnit, so later units are still
        // visited. Once ret is true it never goes back to false.
        Party.ForEachUnit((unit) => {
            for (int i = 0, maxPanelNum = Singleton<SelectPanelManager>.Instance.selectedPanelNum; i < maxPanelNum; i++)
            {
                Panel panel = Singleton<SelectPanelManager>.Instance.GetSelectedPanel(i);
                if (panel != null
                    && unit.CharaData.IsCanAttackClass(panel.CharacterClass))
                {
                    ret = true;
                    break;
                }
                
                // For units after the one that set ret, this check ends the inner loop after their
                // first panel.
                if(ret)
                {
                    break;
                }
            }
        });
        return ret;
    }

    /// <summary>
    /// SPパネルの発生
    /// </summary>
    public bool GetSpPanelFlag()
    {
        // SPパネル判定処理を使用可能
        if (!IsAvailableSpPanel())
        {
            return false;
        }

        // [GM-3865]強化合成の発生割合（ダウンロードシリーズ版）
        // QuestMasterから取得した発生割合に、監督スキルの発生率アップの効果を加えたものを使用する
        int sppanelRate = m_QuestSpPanelRate;
        // IsAvailableSpPanel has already rejected a base of 0 or less, so the passive party bonus
        // is always added on top of a positive base.
        if (sppanelRate > 0)
        {
            sppanelRate += PassiveSkillManager.GetNonOverRapPartySkill(PassiveSkillManager.PassiveSkillType.SP_PANEL_UP, PassiveSkillManager.PassiveSkillParam.PS_Param_num);
        }

        // SPパネル発生確率にパネルの枚数を考慮
        int sppanelRate2 = sppanelRate / (Singleton<SelectPanelManager>.Instance.GetSpPanelCount() + 1);

        //SPパネル発動判定
        if (sppanelRate2 > UnityEngine.Random.Range(0, 100))
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// SPパネル判定処理を使用するかどうか
    /// </summary>
    public bool IsAvailableSpPanel()
    {
        // スキル持っているキャラ人数
        if (0 >= GetSpPanelSkillUnit())
        {
            return false;
        }

        // 時間停止中
        if (Singleton<BattleManager>.Instance.TimeStopFlg)
        {
            return false;
        }

        // チュートリアルクエストである
        if (true == ClientData.IsTutorialQuest())
        {
            return false;
        }

        // SPパネル発生割合０％
        if ( m_QuestSpPanelRate <= 0)
        {
            return false;
        }

        // Reached only when a member has a panel skill, no time stop is active, the quest is not a
        // tutorial and the quest rate is positive.
        return true;
    }

    /// <summary>
    /// パネルスキルの実行
    /// </summary>
    /// <param name="phase">呼び出し相</param>
    public void ExecPanelSkill(SkillPhase phase, int sppanel_num, int totalpanel_num)
    {
        // The reset comes before the zero check, so a call with no SP panels still clears the
        // per-call totals. It also skips every skill and the heal and soul flush.
        ResetBeforeExec();

        if (sppanel_num == 0)
        {
            return;
        }
        m_PanelUseNum = sppanel_num;
        m_AllPanelUseNum = totalpanel_num;
        m_PanelUsePhase = phase;

        for (int i = 0; i < m_SkillTable.Length; i++)
        {
            if (m_SkillTable[i] != null)
            {
                // 3 is SkillPhase.ALL. In a BATTLE call, entries with phase 1 are skipped, while
                // entries with 2 or 3 run.
                if (3 == m_SkillTable[i].phase || (int)phase == m_SkillTable[i].phase)
                {
                    // The handlers read their values from m_ExecTable, so it has to be set before
                    // the dispatch.
                    m_ExecTable = m_SkillTable[i];
                    if (ExecSkill((PanelSkillManager.SkillType)m_SkillTable[i].type))
                    {
                        // Only a successful run resets Turn and adds usage. Turn counts turns
                        // since the last use, which the restore code subtracts from durations, and
                        // UsePanel is what ATTACK_UP is rebuilt from.
                        m_SkillTable[i].SaveTable.Turn = 0;
                        m_SkillTable[i].SaveTable.UsePanel += m_PanelUseNum;
                        if (phase == SkillPhase.BATTLE)
                        {
                            // Only battle-phase use is counted here. ProgressBattleEnds zeroes
                            // this counter, and the restore methods need it above zero.
                            m_SkillTable[i].SaveTable.UsePanelBattle += m_PanelUseNum;
                        }
                    }
                }
            }
        }
        // Heal and soul from all entries in this call are applied together, each as a single popup
        // and a single party update.
        ExecHealLife();
        ExecSoulGet();

        // Asks both status displays to refresh, since many handlers change party or enemy values.
        Singleton<UIStatusManager>.Instance.CheckPlayerUI = true;
        Singleton<UIStatusManager>.Instance.CheckEnemyUI = true;
    }

    /// <summary>
    /// ライフ回復実行
    /// </summary>
    public void ExecHealLife()
    {
        // Nothing happens when the total is zero, so calls with no healing skill show no popup.
        if (0 < m_HealPoint)
        {
            Singleton<BattleManager>.Instance.SkillPanel.Open(SkillPanel.UI_TEXT.SP_LIFE_RECOVER);
            Party.HealLifeSkill(m_HealPoint, true);
        }
    }

    /// <summary>
    /// ソウル獲得実行
    /// </summary>
    public void ExecSoulGet()
    {
        if (0 < m_SoulPoint)
        {
            Singleton<BattleManager>.Instance.SkillPanel.Open(SkillPanel.UI_TEXT.SP_SOUL_GET);
            // m_SoulPoint is passed negated to both the party change and the counter UI.
            Party.FluctuationSoul(-m_SoulPoint);
            UICounterFactory.SoulSubCreate(-m_SoulPoint, false);
        }
    }

    /// <summary>
    /// 指定したパネルスキルを実行する
    /// </summary>
    /// <param name="type">Type.</param>
    public bool ExecSkill(SkillType type)
    {
        // Stays false for any type without a case. ExecPanelSkill records usage only when this
        // returns true.
        bool ret = false;

        switch (type)
        {
            case SkillType.LIFERECOVER_CALC:    ret = LifeRecover_Calc();   break;  // ライフ回復[最大ライフの割合]
            case SkillType.LIFERECOVER_FIX:     ret = LifeRecover_Fix();    break;  // ライフ回復[獲得ライフ記載通りO]
            case SkillType.SOULGET:             ret = SoulGet();            break;  // ソウル獲得[見返りなし]
            case SkillType.CHASE_ATTACK:        ret = ChaseAttack();        break;  // 攻撃直後行動前に攻撃[見返りなし]
            case SkillType.ENEMY_DEFENCE_DOWN:  ret = EnemyDefenceDown();   break;  // 指定した属性で攻撃をしていると受けるダメージが増える
            case SkillType.ENEMY_DAMAGE:        ret = EnemyDamage();        break;  // 指定したパネルを獲得すると敵に固定ダメージを与える
            case SkillType.LIFE_AND_SOUL:       ret = LifeAndSoul();        break;  // ライフ回復＋ソウル獲得
            case SkillType.ATTACK_UP:           ret = AttackUp();           break;  // 攻撃ＵＰ
            case SkillType.GRAVITY:             ret = Gravity();            break;  // 敵スキル封印
            case SkillType.SHUFFLE:             ret = Shuffle();            break;  // パネルシャッフル
            case SkillType.ATTRIBUTE_ADD:       ret = AttributeAdd();       break;  // バトル特性値上昇
            case SkillType.SOULGET_2:           ret = SoulGet2();           break;  // ソウル獲得[見返りなし]
            case SkillType.CURSE:               ret = Curse();              break;  // 敵にスキルダメージ
            case SkillType.ARCANE:              ret = Arcane();             break;  // 吸血し、ライフへ加算する
            case SkillType.LIMIT_ENHANCE:       ret = LimitEnhance();       break;  // クラス相性有利数値加算
            case SkillType.LIMIT_SUPERATTACK:   ret = LimitSuperAttack();   break;  // クラス相性有利ダメージアップ
            case SkillType.MOVESOUL_OR_BATTLELIFE: ret = MoveSoulOrBattleLife(); break; // ソウル獲得、戦闘中の場合ライフ増加
            case SkillType.BATTLE_EVASION:      ret = BattleEvasion();      break;  // バトルの発生の抑制
            case SkillType.LIMIT_LIFERECOVER_FIX: ret = LimitLifeRecoverFix();  break;  // 帯剣の回復力アップ
            case SkillType.LIFE_UP_LIMIT:       ret = LifeUpLimit();        break;  // ライフの限界を超えてUP 
            case SkillType.RANDOM_EFFECT:       ret = RandomEffect();       break;  // 攻撃スキル
            case SkillType.ENEMY_DAMAGE_AND_DEFENCE_DOWN: ret = EnemyDamageAndDefenceDown(); break; // 敵のライフ削り＋守備力ダウン
            case SkillType.HEAL_CANON:          ret = HealCanon();          break;  // 自分のライフ割合参照の百分率計算のダメージ
            case SkillType.DEFENCE_PREPARATIONS: ret = DefencePreparations(); break; // 防御態勢
            case SkillType.LIMIT_ATTACKUP_COLOR: ret = LimitAttackUpColor_Start(); break; //          指定色のクラスの攻撃力アップ
            case SkillType.IGNORE_DEFENCE:      ret = IgnoreDefence();      break;  // [アナフィラキシー]敵から与えられるダメージを０にする[一度に2パネル以上獲得]
            case SkillType.UNLIMITED_WEAPON:    ret = UnlimitedWeapon();    break;  // [無限の武器]時間停止【自身の武器を無限に】[一度に2パネル以上獲得]
            case SkillType.DAMAGE_AND_UNLIMITED: ret = DamageAndUnlimited(); break; // [ダメージページ&無限の武器]一定のダメージを与える＋一度に2パネル以上でさらに、指定したパネルに数ターン変化させる
            case SkillType.ONE_SOULGET_TWO_LIFEFULLHEAL: ret = OneSoulGetTwoLifeFullheal(); break; // [ソウル回収（一定ダメージ）&ライフ全回復]ソウルを獲得＋一度に2パネル以上でライフ全回復
            case SkillType.PANEL_CHANGE_RANDOM: ret = PanelChangeRandom_Start(); break; // パネル変化(ランダム)
            case SkillType.PANEL_CHANGE_UPPER:  ret = PanelChangeUpper_Start(); break;  // パネル変化(上側)
            case SkillType.PANEL_CHANGE_LOWER:  ret = PanelChangeLower_Start(); break;  // パネル変化(下側)
            case SkillType.LIMIT_LIFE_GUARD:    ret = LimitLifeGuard();         break;  // 積み荷防御
            case SkillType.SPPANEL_USE_ATTACK_UP:    ret = SPPanelUseAttackUp();      break;  // 灼炎解放Ａ
            case SkillType.SPPANEL_USE_LIFERECOVER_FIX:    ret = SPPanelUseLifeRecoverFix();      break;  // 灼炎解放Ｂ
            case SkillType.SPPANEL_USE_ENEMY_DAMAGE:    ret = SPPanelUseEnemyDamage();      break;  // 灼炎解放Ｃ
            case SkillType.LIMIT_ENEMY_DAMAGE:    ret = LimitEnemyDamage();      break;  // アイテム回収
        }

        return ret;
    }

    /// <summary>
    /// Clears the effects that last one party turn: the one-shot attack multiplier, the zero-damage
    /// shield and any enemy damage not yet applied.
    /// </summary>
    public void ExecOnPartyTurnEnd()
    {
        m_AttackMagOnce = 0;

        m_IgnoreDefenceOnce = false;        // アナフィラキシー

        m_EnemyDamage = 0;                  // 敵への固定ダメージをカウンターリセット
    }

    /// <summary>
    /// Passes the panel group sizes sent during a time stop to the unlimited-weapon hit counter.
    /// </summary>
    public void ExecOnSendPanelsInTimeStop(int[] panelCount)
    {
        UnlimitedWeapon_ProgressSendPanelsInTimeStop(panelCount);
    }

    public bool LifeRecover_Calc()
    {
        Singleton<BattleManager>.Instance.SkillPanel.Open(SkillPanel.UI_TEXT.SP_EXEC);

        // The cast truncates the per-panel percentage of HealLifeCalc before multiplying by the SP
        // count, so fractions are dropped once per panel and never rounded up.
        m_HealPoint += (int)(ActiveSkillManager.HealLifeCalc() * m_ExecTable.num * 0.01f) * m_PanelUseNum;

        return true;
    }

    public bool LifeRecover_Fix()
    {
        Singleton<BattleManager>.Instance.SkillPanel.Open(SkillPanel.UI_TEXT.SP_EXEC);

        // Flat healing per SP panel. With num 30 and 3 panels, 90 is added.
        m_HealPoint += m_ExecTable.num * m_PanelUseNum;

        return true;
    }

    public bool SoulGet()
    {
        Singleton<BattleManager>.Instance.SkillPanel.Open(SkillPanel.UI_TEXT.SP_EXEC);

        // Flat soul per SP panel, added to the total applied by ExecSoulGet.
        m_SoulPoint += m_ExecTable.num * m_PanelUseNum;

        return true;
    }

    public bool ChaseAttack()
    {
        // Only raises the flag; there is no popup and the panel count is not used.
        m_ChaseFlag = true;
        return true;
    }

    public bool EnemyDefenceDown()
    {
        // Without a target enemy nothing happens, and false leaves usage unrecorded.
        if (null != Singleton<BattleManager>.Instance.targetEnemy)
        {
            Singleton<BattleManager>.Instance.SkillPanel.Open(SkillPanel.UI_TEXT.SP_EXEC);
            Singleton<BattleManager>.Instance.SkillPanel.Open(SkillPanel.UI_TEXT.SP_DEFENCE_DOWN);
            // Lowers DefenceEnhance by num percent of the enemy's GetDefense(true) for each SP
            // panel, truncated to an int.
            Singleton<BattleManager>.Instance.targetEnemy.DefenceEnhance -= (int)(m_ExecTable.num * m_PanelUseNum * 0.01f * (Singleton<BattleManager>.Instance.targetEnemy.GetDefense(true)));
            return true;
        }
        return false;
    }

    public bool EnemyDamage()
    {
        Singleton<BattleManager>.Instance.SkillPanel.Open(SkillPanel.UI_TEXT.SP_EXEC);
        Singleton<BattleManager>.Instance.SkillPanel.Open(SkillPanel.UI_TEXT.SP_DAMAGE);

        m_DamageFlag = true;
        // Damage is only added up here. ExecEnemyDamage applies it later with the hit effects.
        m_EnemyDamage += m_ExecTable.num * m_PanelUseNum;
        return true;
    }

    public void PreEnemyDamageIgnoreCombo()
    {
        if (m_DamageFlag)
        {
            // Passes the running total by reference so BattleManager can change it based on the
            // combo count before ExecEnemyDamage applies it.
            Singleton<BattleManager>.Instance.CheckDamageByIgnoreComboCount(ref m_EnemyDamage);
        }
    }

    // パネルの砲撃エフェクト、敵へのダメージ表記の処理
    public void ExecEnemyDamage()
    {
        // Does nothing unless some handler added damage since the last apply. targetEnemy must be
        // non-null whenever the flag is set, because it is used without a check.
        if (m_DamageFlag)
        {
            m_DamageFlag = false;
            Enemy enemy = Singleton<BattleManager>.Instance.targetEnemy;
            Vector3 effectPos = enemy.transform.position;
            effectPos.z -= 0.72f;
            Singleton<ParticleManager>.Instance.CreateAutoDestroyParticle(EffectData.EffectID.ATTACK_MAGIC2, effectPos, true);
            // The total-damage display is created only when none exists, so skill damage joins one
            // already on screen.
            if (null == UICounterFactory.Total)
            {
                Singleton<BattleManager>.Instance.CreateTotalDamageUI();
            }
            // The total is taken and zeroed before it is applied, so damage added later starts
            // from zero.
            var damage = m_EnemyDamage;
            m_EnemyDamage = 0;

            Singleton<BattleManager>.Instance.AddFinishCount(GlobalDefines.BattleEffectDelay);
            var pos = Singleton<BattleManager>.Instance.AddDamageToEnemyBySkill(damage, 0);
            // The finish effect appears only when the enemy has no life left and this hit is the
            // last one counted (damageCount equals damageMaxCount - 1).
            if (Singleton<BattleManager>.Instance.targetEnemy.Life <= 0
                && (Singleton<BattleManager>.Instance.targetEnemy.damageMaxCount - 1) == Singleton<BattleManager>.Instance.targetEnemy.damageCount)
            {
                Singleton<BattleManager>.Instance.CreateFinishEffectUI();
            }

            pos.x -= 0.2f;
            // The hit effect's delay grows with damageCount, which is then increased, so later
            // hits on the same enemy play later.
            Singleton<ParticleManager>.Instance.CreateAutoDestroyParticle(EffectData.EffectID.HIT, pos
                , GlobalDefines.BattleEffectStartDelay + Singleton<BattleManager>.Instance.targetEnemy.damageCount * GlobalDefines.BattleEffectDelay);
            Singleton<BattleManager>.Instance.targetEnemy.damageCount++;

            Singleton<SoundManager>.Instance.PlaySE(SoundManager.SEID.SEIDAttackSlash);
        }
    }

    public bool LifeAndSoul()
    {
        // num heals and num_01 gives soul, both per SP panel.
        m_HealPoint += m_ExecTable.num * m_PanelUseNum;
        m_SoulPoint += m_ExecTable.num_01 * m_PanelUseNum;
        Singleton<BattleManager>.Instance.SkillPanel.Open(SkillPanel.UI_TEXT.SP_EXEC);
        Singleton<BattleManager>.Instance.SkillPanel.Open(SkillPanel.UI_TEXT.SP_SOUL_GET);
        Singleton<BattleManager>.Instance.SkillPanel.Open(SkillPanel.UI_TEXT.SP_LIFE_RECOVER);
        return true;
    }

    public bool AttackUp()
    {
        Singleton<BattleManager>.Instance.SkillPanel.Open(SkillPanel.UI_TEXT.SP_EXEC);
        Singleton<BattleManager>.Instance.SkillPanel.Open(SkillPanel.UI_TEXT.SP_ATTACK_UP);

        // Keeps adding across calls and turns. Nothing here removes it apart from InitParam.
        m_AttackUp += m_ExecTable.num * m_PanelUseNum;

        return true;
    }

    public bool Gravity()
    {
        // Needs two or more SP panels in one call. With fewer it returns false, so usage and Turn
        // stay as they were.
        if (2 <= m_PanelUseNum)
        {
            Singleton<BattleManager>.Instance.SkillPanel.Open(SkillPanel.UI_TEXT.SP_EXEC);
            Singleton<BattleManager>.Instance.SkillPanel.Open(SkillPanel.UI_TEXT.SP_GRAVITY);
            // Passes num to BattleManager.DelayEnemyTurn along with two fixed flags.
            Singleton<BattleManager>.Instance.DelayEnemyTurn(m_ExecTable.num, false, true);
            return true;
        }
        return false;
    }

    public bool Shuffle()
    {
        // Runs whatever the panel count, always with the fixed argument 1.
        Singleton<SelectPanelManager>.Instance.RandomChangePanel(1);
        Singleton<BattleManager>.Instance.SkillPanel.Open(SkillPanel.UI_TEXT.SP_SHUFFLE);
        return true;
    }

    public bool AttributeAdd()
    {
        // Raises the party's GENERAL attribute by num per SP panel right away rather than through
        // a total.
        Party.FluctuationAttribute(PlayerUnitData.UnitAttribute.GENERAL, m_ExecTable.num * m_PanelUseNum);
        Singleton<BattleManager>.Instance.SkillPanel.Open(SkillPanel.UI_TEXT.SP_EXEC);
        Singleton<BattleManager>.Instance.SkillPanel.Open(SkillPanel.UI_TEXT.SP_ATTRIBUTE_UP);

        return true;
    }

    public bool SoulGet2()
    {
        // Needs two or more SP panels but adds a flat num no matter how many there are, so 2 and 5
        // panels give the same soul.
        if (2 <= m_PanelUseNum)
        {
            Singleton<BattleManager>.Instance.SkillPanel.Open(SkillPanel.UI_TEXT.SP_EXEC);
            Singleton<BattleManager>.Instance.SkillPanel.Open(SkillPanel.UI_TEXT.SP_SOUL_GET);

            m_SoulPoint += m_ExecTable.num;
            return true;
        }
        return false;
    }

    public bool Curse()
    {
        // m_PanelUseNum - 1 above zero means at least two SP panels. The new value is written only
        // when it is larger than the enemy's current mStatusDamage, so a stronger one already
        // applied is kept.
        if (0 < (m_PanelUseNum - 1) 
            && null != Singleton<BattleManager>.Instance.targetEnemy
            && Singleton<BattleManager>.Instance.targetEnemy.mStatusDamage < m_ExecTable.num)
        {
            Singleton<BattleManager>.Instance.SkillPanel.Open(SkillPanel.UI_TEXT.SP_EXEC);
            Singleton<BattleManager>.Instance.SkillPanel.Open(SkillPanel.UI_TEXT.SP_CURSE);

            Singleton<BattleManager>.Instance.targetEnemy.mStatusDamage = m_ExecTable.num;
            Singleton<BattleManager>.Instance.targetEnemy.mStatusAttribute = 1;
            return true;
        }

        return false;
    }

    public bool Arcane()
    {
        // Adds up BattleManager.classParam[j].AttackCnt for each of the five class indices that
        // each member can attack. The skill works only if that sum is positive.
        int cnt = 0;
        Party.ForEachUnit((Character unit) => {
            int len = 5;
            for (int j = 0; j < len; ++j)
            {
                if (unit.CharaData.IsCanAttackClass((GlobalDefines.PANEL_ACTION_CLASS)j))
                {
                    cnt += Singleton<BattleManager>.Instance.classParam[j].AttackCnt;
                }
            }
        });
        if (cnt > 0)
        {
            Singleton<BattleManager>.Instance.SkillPanel.Open(SkillPanel.UI_TEXT.SP_EXEC);
            Singleton<BattleManager>.Instance.SkillPanel.Open(SkillPanel.UI_TEXT.SP_ARCANE);

            m_BloodDrain = true;
            // Replaced rather than added to, so the last Arcane entry run in a call sets the drain
            // value.
            m_BloodDrainNum = m_ExecTable.num;
            return true;
        }
        return false;
    }

    public bool LimitEnhance()
    {
        Singleton<BattleManager>.Instance.SkillPanel.Open(SkillPanel.UI_TEXT.SP_EXEC);
        Singleton<BattleManager>.Instance.SkillPanel.Open(SkillPanel.UI_TEXT.SP_LIMIT_ENHANCE_S);

        // Replaces both values, so running it again restarts the duration instead of extending it.
        m_LimitEnhanceNum = m_ExecTable.num;
        m_LimitEnhanceTurn = m_ExecTable.num_01;
        return true;
    }

    public bool LimitSuperAttack()
    {
        Singleton<BattleManager>.Instance.SkillPanel.Open(SkillPanel.UI_TEXT.SP_EXEC);
        Singleton<BattleManager>.Instance.SkillPanel.Open(SkillPanel.UI_TEXT.SP_LIMIT_SUPERATTACK_S);

        m_LimitSuperAttackNum = m_ExecTable.num;
        m_LimitSuperAttackTurn = m_ExecTable.num_01;
        return true;
    }

    public bool MoveSoulOrBattleLife()
    {
        // The move phase gives soul from num_01 and the battle phase heals with num. If called
        // with ALL, neither branch runs, yet it still returns true.
        if (m_PanelUsePhase == SkillPhase.MOVE)
        {
            Singleton<BattleManager>.Instance.SkillPanel.Open(SkillPanel.UI_TEXT.SP_EXEC);

            m_SoulPoint += m_ExecTable.num_01 * m_PanelUseNum;
        }
        else if(m_PanelUsePhase == SkillPhase.BATTLE)
        {
            Singleton<BattleManager>.Instance.SkillPanel.Open(SkillPanel.UI_TEXT.SP_EXEC);

            m_HealPoint += m_ExecTable.num * m_PanelUseNum;
        }

        return true;
    }

    public bool BattleEvasion()
    {
        // Only sets the flag; CheckEvasionEnemyType decides which enemy types it covers.
        Singleton<LevelPanelManager>.Instance.BattleEvasionFlag = true;
        return true;
    }

    public bool LimitLifeRecoverFix()
    {
        Singleton<BattleManager>.Instance.SkillPanel.Open(SkillPanel.UI_TEXT.SP_EXEC);
        Singleton<BattleManager>.Instance.SkillPanel.Open(SkillPanel.UI_TEXT.SP_LIMIT_LIFERECOVER_FIX_S);

        // Replaces the recovery percentage and duration. Unlike the other two timed effects,
        // ProgressTurn counts this one down in both phases.
        m_LimitLifeRecoverFixNum = m_ExecTable.num;
        m_LimitLifeRecoverFixTurn = m_ExecTable.num_01;
        return true;
    }

    public bool LifeUpLimit()
    {
        // num_01 caps the total extra life this skill can add. The increase is the smaller of num
        // per SP panel and the room left under that cap. With num 50, 3 panels, a cap of 200 and
        // 100 already added, it adds min(150, 100) = 100, and later calls fail.
        if (m_ExecTable.num_01 > Party.MaxLifePanelSkillUp)
        {
            int up = Mathf.Min(m_ExecTable.num * m_PanelUseNum, (m_ExecTable.num_01 - Party.MaxLifePanelSkillUp));
            Party.MaxLife += up;
            Party.MaxLifePanelSkillUp += up;
            // When the result would pass GlobalDefines.PartyMaxLife, MaxLife is clamped, but
            // MaxLifePanelSkillUp still counts the full increase, and the method returns false
            // with no popup.
            if (Party.MaxLife > GlobalDefines.PartyMaxLife)
            {
                Party.MaxLife = GlobalDefines.PartyMaxLife;
            }
            else
            {
                Singleton<BattleManager>.Instance.SkillPanel.Open(SkillPanel.UI_TEXT.SP_EXEC);
                Singleton<BattleManager>.Instance.SkillPanel.Open(SkillPanel.UI_TEXT.SP_LIFE_UP);
                return true;
            }
        }
        return false;
    }

    public bool RandomEffect()
    {
        Singleton<BattleManager>.Instance.SkillPanel.Open(SkillPanel.UI_TEXT.SP_EXEC);

        // The int overload gives 0, 1 or 2 with equal chance: heal from num, soul from num_01, or
        // a GENERAL attribute rise from num_02, each scaled by the SP panel count.
        int r = (int)UnityEngine.Random.Range(0, 3);
        switch (r)
        {
            case 0:
                m_HealPoint += m_ExecTable.num * m_PanelUseNum;
                break;

            case 1:
                m_SoulPoint += m_ExecTable.num_01 * m_PanelUseNum;
                break;

            case 2:
                Party.FluctuationAttribute(PlayerUnitData.UnitAttribute.GENERAL, m_ExecTable.num_02 * m_PanelUseNum);
                Singleton<BattleManager>.Instance.SkillPanel.Open(SkillPanel.UI_TEXT.SP_EXEC);
                Singleton<BattleManager>.Instance.SkillPanel.Open(SkillPanel.UI_TEXT.SP_ATTRIBUTE_UP);
                break;
        }
        return true;
    }

    public bool EnemyDamageAndDefenceDown()
    {
        if (null != Singleton<BattleManager>.Instance.targetEnemy)
        {
            Singleton<BattleManager>.Instance.SkillPanel.Open(SkillPanel.UI_TEXT.SP_EXEC);
            Singleton<BattleManager>.Instance.SkillPanel.Open(SkillPanel.UI_TEXT.SP_DAMAGE);
            Singleton<BattleManager>.Instance.SkillPanel.Open(SkillPanel.UI_TEXT.SP_DEFENCE_DOWN);                
            m_DamageFlag = true;
            // Damage is added to the total applied later, while the defence drop of num_01 per SP
            // panel goes to the enemy at once.
            m_EnemyDamage += m_ExecTable.num * m_PanelUseNum;
            Singleton<BattleManager>.Instance.targetEnemy.DefenceDown(m_ExecTable.num_01 * m_PanelUseNum);
            return true;
        }
        return false;
    }

    /// <summary>
    /// 自爆砲
    /// </summary>
    public bool HealCanon()
    {
        Singleton<BattleManager>.Instance.SkillPanel.Open(SkillPanel.UI_TEXT.SP_EXEC);
        Singleton<BattleManager>.Instance.SkillPanel.Open(SkillPanel.UI_TEXT.SP_DAMAGE);

        // 自分の残りライフ
        int healPoint = ActiveSkillManager.HealLifeCalc();

        // ライフ参照ダメージの百分率
        int ratio = m_ExecTable.num * m_PanelUseNum;

        // 基本ダメージを計算
        int damage = 0;
        // ratio is a percentage: num 20 with 3 SP panels means 60 percent of that life, truncated.
        int damage_1 = (int)( healPoint * (ratio * 0.01f) );
        damage = damage_1;

        // 補正値を計算
        int damageRevise = 0;
        // The int overload returns 0 to 9, which adds 0 to 9 percent of the same life as a random
        // bonus.
        int damage_2 = (int)( healPoint * (Random.Range(0,10) * 0.01f) ); // ０から９％の間
        damageRevise = damage_2;

        // ダメージを代入
        int hitDamage = damage + damageRevise;
        
        m_DamageFlag = true;
        m_EnemyDamage += hitDamage;

        return true;
    }

    // 防御態勢
    public bool DefencePreparations()
    {
        // Buff adds up across uses and is capped at 100. With Buff 90, num 8 and 2 panels, it
        // becomes min(106, 100) = 100.
        int usenum = m_ExecTable.num * m_PanelUseNum;

        // 防御力ＵＰ実行
        if (m_ExecTable.SaveTable.Buff < 100)
        {
            Singleton<BattleManager>.Instance.SkillPanel.Open(SkillPanel.UI_TEXT.SP_EXEC);
            Singleton<BattleManager>.Instance.SkillPanel.Open(SkillPanel.UI_TEXT.SP_DEFENCE_UP);

            m_ExecTable.SaveTable.Buff = Mathf.Min( (m_ExecTable.SaveTable.Buff + usenum), 100 );
        }
        
        // Still returns true once the cap is reached, so Turn and usage are updated even though
        // nothing changes.
        return true;
    }

    public void InitDefencePreparations()
    {
        // Zeroes the stored percentage of every defence-preparation entry; the other SaveTable
        // counters are left as they are.
        for (int i = 0; i < m_SkillTable.Length; i++)
        {
            if (m_SkillTable[i] != null)
            {
                if (m_SkillTable[i].type == (int)SkillType.DEFENCE_PREPARATIONS)
                {
                    m_SkillTable[i].SaveTable.Buff = 0;
                }
            }
        }
    }

    /// <summary>
    /// 防御態勢：防御力ＵＰを取得
    /// </summary>
    public int GetDefencePreparationsNum()
    {
        // Returns the Buff of the first defence-preparation entry. Entries of one type merge, so
        // there is normally just one.
        for (int i = 0; i < m_SkillTable.Length; i++)
        {
            if (m_SkillTable[i] != null)
            {
                if (m_SkillTable[i].type == (int)SkillType.DEFENCE_PREPARATIONS)
                {
                    return m_SkillTable[i].SaveTable.Buff;
                }
            }
        }

        return 0;
    }

    /// <summary>
    /// パネル限界攻撃力アップ開始
    /// </summary>
    private bool LimitAttackUpColor_Start()
    {
        // Also guards against being called with m_ExecTable unset or pointing at another type.
        if (m_ExecTable == null) {
            return false;
        }
        if (m_ExecTable.type != (int)SkillType.LIMIT_ATTACKUP_COLOR) {
            return false;
        }

        // The converted attribute is used as an index into the five-slot array, so the conversion
        // must give a value below 5.
        PlayerUnitData.UnitAttribute attribute = ConvertServerToClient.ConvertAttribute(m_ExecTable.attribute);
        TurnValue data = m_LimitAttackColor[(byte)attribute];
        // The boost for that colour is replaced, not added to; adding only happens when merging
        // and restoring.
        data.value = m_ExecTable.num;
        data.turn = m_ExecTable.num_01 + 1; // 入力開始したターンで実行されるのでその分＋１
        // The attribute index is saved in Buff so LimitAttackUpColor_Restore can find the slot
        // again.
        m_ExecTable.SaveTable.Buff = (int)(byte)attribute;

        m_LimitAttackColor[(byte)attribute] = data;

        Singleton<BattleManager>.Instance.SkillPanel.Open(SkillPanel.UI_TEXT.SP_EXEC);
        Singleton<BattleManager>.Instance.SkillPanel.Open(SkillPanel.UI_TEXT.SP_LIMIT_ATK_UP_COLOR_S);

        // UIの色情報を更新する
        Singleton<UIStatusManager>.Instance.CheckPlayerUI = true;

        return true;
    }

    /// <summary>
    /// パネル限界攻撃力アップ終了[完全終了]
    /// </summary>
    private void LimitAttackUpColor_End(bool enableUI)
    {
        bool existAttack = false; // 終了メッセージのUIを表示するかどうかの判断用

        int len = m_LimitAttackColor.Length;
        for (int i = 0; i < len; i++)
        {
            // Remembers whether any slot was active so the end popup shows only if a boost was
            // really cleared.
            if (0 < m_LimitAttackColor[i].turn)
            {
                existAttack = true;
            }

            m_LimitAttackColor[i].turn = 0;
            m_LimitAttackColor[i].value = 0;
        }

        // パワーアップ終了UI(実際にパワーアップ処理がある場合だけ)
        if (enableUI && existAttack)
        {
            Singleton<BattleManager>.Instance.SkillPanel.Open(SkillPanel.UI_TEXT.SP_LIMIT_ATK_UP_COLOR_E);
        }
    }

    /// <summary>
    /// パネル限界攻撃力アップ[ターン経過のみ]
    /// </summary>
    private void LimitAttackUpColor_Update()
    {
        // Counts down each active colour slot once per battle turn and clears its value when it
        // reaches zero.
        bool existAttack = false; // 終了メッセージのUIを表示するかどうかの判断用
        int sum = 0; // 経過後の全ターン数を算出

        int len = m_LimitAttackColor.Length;
        for (int i = 0; i < len; i++)
        {
            // Slots already at zero are skipped, so they neither count as active nor end again.
            if (0 >= m_LimitAttackColor[i].turn) {
                continue;
            }

            existAttack = true;
            --m_LimitAttackColor[i].turn;
            if (0 == m_LimitAttackColor[i].turn) {
                m_LimitAttackColor[i].value = 0;
                Singleton<UIStatusManager>.Instance.CheckPlayerUI = true; // UIの色情報を更新する
            }
            sum += m_LimitAttackColor[i].turn;
        }

        // パワーアップ終了UI(実際にパワーアップ処理があった場合&&全ターン数＝０の場合だけ)
        if (existAttack && 0 == sum) {
            Singleton<BattleManager>.Instance.SkillPanel.Open(SkillPanel.UI_TEXT.SP_LIMIT_ATK_UP_COLOR_E);
        }
    }

    /// <summary>
    /// パネル限界攻撃力アップ[中断復元]
    /// </summary>
    private void LimitAttackUpColor_Restore(PanelSkillTable panelSkill)
    {
        // Restores only when the save had an active enemy and this entry had been used in that
        // battle.
        if (0 == SaveDataManager.m_GameRestore.m_EnemyActive
            || 0 == panelSkill.SaveTable.UsePanelBattle)
        {
            return;
        }

        // Remaining turns are the duration minus the turns since last use: a duration of 3 and
        // Turn 1 give 2. The value is added and the turn count takes the larger, so several
        // entries for one colour combine.
        int ratio = panelSkill.num_01 - panelSkill.SaveTable.Turn;
        if (0 < ratio)
        {
            int attribute = panelSkill.SaveTable.Buff;
            m_LimitAttackColor[attribute].value += panelSkill.num;
            m_LimitAttackColor[attribute].turn = Mathf.Max(m_LimitAttackColor[attribute].turn, ratio);
        }
    }

    /// <summary>
    /// 指定クラスに限界攻撃力アップパネルスキルを返します[攻撃力取得用]
    /// </summary>
    public int GetLimitAttackUpColor(int in_attribute, int in_subAttribute)
    {
        // Adds the boosts for the main attribute and, when the sub-attribute is positive, for the
        // sub-attribute as well; zero or less means there is no sub-attribute.
        int total = 0;

        PlayerUnitData.UnitAttribute attribute = ConvertServerToClient.ConvertAttribute(in_attribute);
        total += m_LimitAttackColor[(byte)attribute].value;

        if (0 < in_subAttribute)
        {
            PlayerUnitData.UnitAttribute subAttribute = ConvertServerToClient.ConvertAttribute(in_subAttribute);
            total += m_LimitAttackColor[(byte)subAttribute].value;
        }

        return total;
    }

    // アナフィラキシー
    private bool IgnoreDefence()
    {
        // 使用条件
        bool use_condition1 = false;
        bool use_condition2 = false;

        // パネル獲得数が2個以上
        use_condition1 =  ( 2 <= m_PanelUseNum );

        // パネル獲数が2個以上の場合は、さらに生存しているキャラクターが取得した属性のアタッカーである
        if ( use_condition1 )
        {
            // Checked only when two or more SP panels were taken.
            use_condition2 = IsExistAttackableUnit();
        }

        if ( false == use_condition2 
            || false == use_condition1 )
        {
            return false;
        }

        // The shield holds until ExecOnPartyTurnEnd clears it and is exposed through
        // ignoreDefenceOnce.
        m_IgnoreDefenceOnce = true;
        Singleton<BattleManager>.Instance.SkillPanel.Open(SkillPanel.UI_TEXT.SP_EXEC);
        Singleton<BattleManager>.Instance.SkillPanel.Open(SkillPanel.UI_TEXT.SP_ANAPHYLAXIS_STOCK);
        return true;
    }

    // 無限の武器
    private bool UnlimitedWeapon()
    {
        // Cannot start again while a run is active or during any time stop.
        if(UnlimitedWeapon_IsRunning())
        {
            return false;
        }

        // 時間停止中は使用できず
        if(Singleton<BattleManager>.Instance.TimeStopFlg)
        {
            return false;
        }

        // 使用条件
        if(2 <= m_PanelUseNum)
        {
            Singleton<BattleManager>.Instance.SkillPanel.Open(SkillPanel.UI_TEXT.SP_EXEC);

            // Only stores the values and raises both flags; the time stop itself starts when
            // UnlimitedWeapon_Start is called later.
            m_UnlimitedWpnStopTime = m_ExecTable.num;
            m_UnlimitedWpnChainNum = m_ExecTable.num_01;
            m_UnlimitedWpnDamage = m_ExecTable.num_02;
            m_StartUnlimitedWpn = true;
            m_IsRunningUnlimitedWpn = true;
            return true;
        }
        return false;
    }

    public void UnlimitedWeapon_AddDamage()
    {
        Singleton<BattleManager>.Instance.SkillPanel.Open(SkillPanel.UI_TEXT.SP_DAMAGE);
        m_DamageFlag = true;
        // Each call adds the fixed per-hit damage to the total that ExecEnemyDamage applies.
        m_EnemyDamage += m_UnlimitedWpnDamage;
    }

    public bool UnlimitedWeapon_IsRunning()
    {
        return m_IsRunningUnlimitedWpn;
    }

    public void UnlimitedWeapon_Start()
    {
        // Runs only once per staged use, because the start flag is cleared at the end.
        if (!m_StartUnlimitedWpn)
        {
            return;
        }

        // Only members whose own panel skill is UNLIMITED_WEAPON are marked for the time stop.
        Party.ForEachUnit((unit)=>{
            var panelSkillMaster = unit.CharaData.m_PanelSkillMaster;
            if( null != panelSkillMaster 
               && (int)SkillType.UNLIMITED_WEAPON == panelSkillMaster.type)
            {
                unit.CharaData.TimeStopFlg = true;
            }
        });
        Singleton<BattleManager>.Instance.ExecSkillTimeStop(m_UnlimitedWpnStopTime,false);

        m_StartUnlimitedWpn = false;
    }

    private void UnlimitedWeapon_ProgressSendPanelsInTimeStop(int[] panelCount)
    {
        if (UnlimitedWeapon_IsRunning())
        {
            // Every group size that reaches the chain value adds one hit. With chain 3 and counts
            // {4, 2, 3}, two hits are added.
            int chain = m_UnlimitedWpnChainNum;

            for (int i = 0; i < panelCount.Length; i++)
            {
                if (panelCount[i] >= chain)
                {
                    UnlimitedWeapon_AddDamage();
                }
            }
        }
    }

    public void UnlimitedWeapon_End()
    {
        // Called from ProgressBattleEnds, so a run covers at most one battle.
        m_IsRunningUnlimitedWpn = false;
        m_StartUnlimitedWpn = false;
    }

    private bool DamageAndUnlimited()
    {
        Singleton<BattleManager>.Instance.SkillPanel.Open(SkillPanel.UI_TEXT.SP_EXEC);
        Singleton<BattleManager>.Instance.SkillPanel.Open(SkillPanel.UI_TEXT.SP_DAMAGE);
        m_DamageFlag = true;
        // Damage per SP panel is always added; the panel change is staged only when two or more SP
        // panels were taken.
        m_EnemyDamage += m_ExecTable.num * m_PanelUseNum;

        if (2 <= m_PanelUseNum)
        {
            // The same style mapping as GetPanelStyle, so a staged change is never All.
            GlobalDefines.PANEL_ACTION_CLASS style = GlobalDefines.PANEL_ACTION_CLASS.Heal;
            switch (m_ExecTable.style)
            {
                case 1: style = GlobalDefines.PANEL_ACTION_CLASS.Sword; break;
                case 2: style = GlobalDefines.PANEL_ACTION_CLASS.Lance; break;
                case 3: style = GlobalDefines.PANEL_ACTION_CLASS.Archer; break;
                case 4: style = GlobalDefines.PANEL_ACTION_CLASS.Magic; break;
            }
            // Used by ProgressBeforeCutin_DamageAndUnlimited, where All means nothing is staged.
            m_ChangePanel_DamageAndUnlimited = style;
        }
        return true;
    }

    public void ProgressBeforeCutin_DamageAndUnlimited()
    {
        // Applies the staged class change once and then puts the All marker back.
        if (m_ChangePanel_DamageAndUnlimited != GlobalDefines.PANEL_ACTION_CLASS.All)
        {
            Singleton<SelectPanelManager>.Instance.ChangeClassPanel(
                m_ChangePanel_DamageAndUnlimited
                , 8);
            m_ChangePanel_DamageAndUnlimited = GlobalDefines.PANEL_ACTION_CLASS.All;
        }
    }

    public void Reset_DamageAndUnlimited()
    {
        m_ChangePanel_DamageAndUnlimited = GlobalDefines.PANEL_ACTION_CLASS.All;
    }

    /// <summary>
    /// All is the marker for no pending change; ProgressBeforeCutin reads it to cancel the other
    /// panel changes.
    /// </summary>
    public GlobalDefines.PANEL_ACTION_CLASS m_ChangePanel_DamageAndUnlimited = GlobalDefines.PANEL_ACTION_CLASS.All;

    // ソウル獲得
    public bool OneSoulGetTwoLifeFullheal()
    {
        Singleton<BattleManager>.Instance.SkillPanel.Open(SkillPanel.UI_TEXT.SP_EXEC);

        m_SoulPoint += m_ExecTable.num * m_PanelUseNum;
        if (2 <= m_PanelUseNum)
        {
            // Overwrites the heal total instead of adding to it, so healing from entries run
            // earlier in the same call is dropped for a full MaxLife heal.
            m_HealPoint = Party.MaxLife;
        }
        return true;
    }

    // ランダム
    private bool PanelChangeRandom_Start()
    {
        // Stages the class and per-call count. The change happens in PanelChangeRandom, called
        // through ProgressBeforeCutin or ProgressFieldPhaseLast.
        m_PanelChangeRandom = GetPanelStyle(
            m_ExecTable);
        m_PanelChangeRandom_Num = m_ExecTable.num;

        return true;
    }

    private void PanelChangeRandom()
    {
        // All means nothing is staged or the change was cancelled by ProgressBeforeCutin.
        if (m_PanelChangeRandom == GlobalDefines.PANEL_ACTION_CLASS.All)
        {
            return;
        }
        int execNum = m_PanelChangeRandom_Num;
        // Uses m_PanelUseNum as it is when this runs, not when the change was staged, making one
        // ChangeClassPanel call per SP panel.
        for(int i=0; i < m_PanelUseNum; i++)
        {
            Singleton<SelectPanelManager>.Instance.ChangeClassPanel(m_PanelChangeRandom, execNum);
        }
        Singleton<BattleManager>.Instance.SkillPanel.Open(SkillPanel.UI_TEXT.SP_PANEL_CHANGE);
        m_PanelChangeRandom = GlobalDefines.PANEL_ACTION_CLASS.All;
    }

    /// <summary>
    /// All marks that no random panel change is pending.
    /// </summary>
    private GlobalDefines.PANEL_ACTION_CLASS m_PanelChangeRandom = GlobalDefines.PANEL_ACTION_CLASS.All;

    // 上
    private bool PanelChangeUpper_Start()
    {
        // Only stages the class; PanelChangeUpper applies it with the row flag true.
        m_PanelChangeUpper = GetPanelStyle(
            m_ExecTable);
        return true;
    }

    private void PanelChangeUpper()
    {
        if (m_PanelChangeUpper == GlobalDefines.PANEL_ACTION_CLASS.All)
        {
            return;
        }
        // The true argument selects the upper side in ChangeClassPanel_Row; PanelChangeLower
        // passes false.
        Singleton<SelectPanelManager>.Instance.ChangeClassPanel_Row(
            m_PanelChangeUpper
            , true);
        Singleton<BattleManager>.Instance.SkillPanel.Open(SkillPanel.UI_TEXT.SP_PANEL_CHANGE);
        m_PanelChangeUpper = GlobalDefines.PANEL_ACTION_CLASS.All;
    }

    /// <summary>
    /// All marks that no upper-row change is pending.
    /// </summary>
    private GlobalDefines.PANEL_ACTION_CLASS m_PanelChangeUpper = GlobalDefines.PANEL_ACTION_CLASS.All;

    // 下
    private bool PanelChangeLower_Start()
    {
        // Only stages the class; PanelChangeLower applies it with the row flag false.
        m_PanelChangeLower = GetPanelStyle(
            m_ExecTable);
        return true;
    }

    private void PanelChangeLower()
    {
        if( m_PanelChangeLower == GlobalDefines.PANEL_ACTION_CLASS.All)
        {
            return;
        }
        Singleton<SelectPanelManager>.Instance.ChangeClassPanel_Row(
           m_PanelChangeLower
           , false);
        Singleton<BattleManager>.Instance.SkillPanel.Open(SkillPanel.UI_TEXT.SP_PANEL_CHANGE);
        m_PanelChangeLower = GlobalDefines.PANEL_ACTION_CLASS.All;
    }

    /// <summary>
    /// All marks that no lower-row change is pending.
    /// </summary>
    private GlobalDefines.PANEL_ACTION_CLASS m_PanelChangeLower = GlobalDefines.PANEL_ACTION_CLASS.All;

    /// <summary>
    /// Applies the staged changes in a fixed order, random first, then upper, then lower, so a
    /// later change can overwrite panels an earlier one set.
    /// </summary>
    public void ProgressBeforeCutin_PanelChange()
    {
        PanelChangeRandom();
        PanelChangeUpper();
        PanelChangeLower();
    }

    // 積み荷防御
    public bool LimitLifeGuard()
    {
        // num sets the duration in battle turns. Buff is set to 1 so LimitLifeGuard_Restore knows
        // the guard was active.
        m_LimitLifeGuardTurn = m_ExecTable.num;
        m_LimitLifeGuardName = m_ExecTable.name;
        m_ExecTable.SaveTable.Buff = 1;
        m_LimitLifeGuardFlag = true;

        Singleton<BattleManager>.Instance.SkillPanel.Open(SkillPanel.UI_TEXT.SP_EXEC);
        Singleton<BattleManager>.Instance.SkillPanel.Open(SkillPanel.UI_TEXT.SP_SKILLNAME_S, m_LimitLifeGuardName, false);

        return true;
    }

    // 持続時間有効化
    public void LimitLifeGuard_Update()
    {
        if (m_LimitLifeGuardFlag)
        {
            // Ends when the count goes below zero: a num of 2 lasts through updates 2, 1 and 0 and
            // ends on the third.
            m_LimitLifeGuardTurn--;
            if (m_LimitLifeGuardTurn < 0)
            {
                m_LimitLifeGuardTurn = 0;
                // Clears Buff on every entry of this type so a later restore does not bring the
                // guard back.
                SetSaveTableBuff(PanelSkillManager.SkillType.LIMIT_LIFE_GUARD, 0);
                m_LimitLifeGuardFlag = false;

                Singleton<BattleManager>.Instance.SkillPanel.Open(SkillPanel.UI_TEXT.SP_SKILLNAME_E, m_LimitLifeGuardName, false);
            }
        }
    }

    // 強制終了実行
    public void LimitLifeGuard_End()
    {
        // Forced stop at turn change; the end popup shows only if the guard was active.
        if (m_LimitLifeGuardFlag)
        {
            m_LimitLifeGuardTurn = 0;
            SetSaveTableBuff(PanelSkillManager.SkillType.LIMIT_LIFE_GUARD, 0);
            m_LimitLifeGuardFlag = false;

            Singleton<BattleManager>.Instance.SkillPanel.Open(SkillPanel.UI_TEXT.SP_SKILLNAME_E, m_LimitLifeGuardName, false);
        }
    }

    // 万が一中断が入った場合
    public void LimitLifeGuard_Restore(PanelSkillManager.PanelSkillTable SkillTable)
    {
        // Restored only with an active enemy in the save and battle use of this entry. The
        // remaining turns are num minus Turn, and zero is still accepted.
        if (0 != SaveDataManager.m_GameRestore.m_EnemyActive
                && 0 < SkillTable.SaveTable.UsePanelBattle)
        {
            var ratio = SkillTable.num - SkillTable.SaveTable.Turn;
            if (0 <= ratio && 1 == SkillTable.SaveTable.Buff)
            {
                m_LimitLifeGuardTurn = ratio;
                m_LimitLifeGuardFlag = true;
                m_LimitLifeGuardName = SkillTable.name;
            }
        }
    }

    //-----------------------------灼炎解放
    // スキルを使用
    public bool SPPanelUseAttackUp()
    {
        // Scales by the total panels taken and keeps the largest value seen instead of adding. It
        // is cleared by ProgressPlayerAttackEnd and InitTurnSkill and has no popup until
        // ShowSPPanelUseAttackUpUI.
        int sppanel = m_ExecTable.num * m_AllPanelUseNum;
        if (sppanel > m_SPPanelUseAttackUp)
        {
            m_SPPanelUseAttackUp = sppanel;
        }

        return true;
    }

    // UI表示
    public void ShowSPPanelUseAttackUpUI()
    {
        if (0 < m_SPPanelUseAttackUp)
        {
            // The popup uses the name of the first entry of this type.
            PanelSkillTable skillTable = GetSkillTable(PanelSkillManager.SkillType.SPPANEL_USE_ATTACK_UP);
            if (null != skillTable)
            {
                Singleton<BattleManager>.Instance.SkillPanel.Open(SkillPanel.UI_TEXT.SP_EXEC);
                Singleton<BattleManager>.Instance.SkillPanel.Open(SkillPanel.UI_TEXT.SP_SKILLNAME_EXEC, skillTable.name, false);
            }
        }
    }

    public bool SPPanelUseLifeRecoverFix()
    {
        Singleton<BattleManager>.Instance.SkillPanel.Open(SkillPanel.UI_TEXT.SP_EXEC);
        Singleton<BattleManager>.Instance.SkillPanel.Open(SkillPanel.UI_TEXT.SP_SKILLNAME_EXEC, m_ExecTable.name, false);

        // Heals num per panel of any kind taken, not only SP panels.
        m_HealPoint += m_ExecTable.num * m_AllPanelUseNum;

        return true;
    }

    public bool SPPanelUseEnemyDamage()
    {
        Singleton<BattleManager>.Instance.SkillPanel.Open(SkillPanel.UI_TEXT.SP_EXEC);
        Singleton<BattleManager>.Instance.SkillPanel.Open(SkillPanel.UI_TEXT.SP_DAMAGE);

        m_DamageFlag = true;
        // A flat num, plus num_01 when two or more SP panels were taken. num 100 and num_01 50
        // give 150 with two panels.
        m_EnemyDamage += m_ExecTable.num;

        // 二個以上で発動
        if (2 <= m_PanelUseNum)
        {
            m_EnemyDamage += m_ExecTable.num_01;
        }

        return true;
    }

    //-----------------------------アイテム回収
    // スキル実行
    public bool LimitEnemyDamage()
    {
        Singleton<BattleManager>.Instance.SkillPanel.Open(SkillPanel.UI_TEXT.SP_EXEC);
        Singleton<BattleManager>.Instance.SkillPanel.Open(SkillPanel.UI_TEXT.SP_SKILLNAME_S, m_ExecTable.name, false);
        // Buff becomes the number of hits left, used up one per call to LimitEnemyDamage_Exec.
        m_ExecTable.SaveTable.Buff = m_ExecTable.num_01;

        return true;
    }

    // スキル実行（プレイヤーターン）
    public void LimitEnemyDamage_Exec()
    {
        // Needs a living target; with no target, or one at zero life, no hit is spent.
        Enemy enemy = Singleton<BattleManager>.Instance.targetEnemy;
        if (null == enemy)
        {
            return;
        }

        // 敵が倒されているのでスキルは発動しない
        if (0 >= enemy.Life)
        {
            return;
        }

        for (int i = 0; i < m_SkillTable.Length; i++)
        {
            // Each item-collection entry with hits left makes one hit per call.
            if (m_SkillTable[i] != null && m_SkillTable[i].type == (int)SkillType.LIMIT_ENEMY_DAMAGE && m_SkillTable[i].SaveTable.Buff > 0)
            {
                int damage = m_SkillTable[i].num;
                bool isWeakness = false;
                int weaknessNumber = 0;

                // 敵に属性相性判定依頼
                // スキルパネルの属性
                PlayerUnitData.UnitAttribute attribute = PlayerUnitData.UnitAttribute.NONE;
                PlayerUnitData.UnitAttribute style = PlayerUnitData.UnitAttribute.NONE;
                PlayerUnitData.UnitAttribute attribute_weak = PlayerUnitData.UnitAttribute.NONE;

                // パネル色で計算
                attribute = ConvertServerToClient.ConvertAttribute(m_SkillTable[i].attribute);
                // The panel attribute is tried first for a weakness, then the style when it is
                // non-zero. attribute_weak records which one matched and is used for the effect
                // colour.
                isWeakness = ActiveSkillManager.CheckAttributeWeak(attribute, ref weaknessNumber);

                // パネル色で無ければクラス色で再計算
                attribute_weak = attribute;
                if ( false == isWeakness && m_SkillTable[i].style != 0 )
                {
                    style = ConvertServerToClient.ConvertAttribute(m_SkillTable[i].style);
                    isWeakness = ActiveSkillManager.CheckAttributeWeak(style, ref weaknessNumber);

                    if (isWeakness)
                    {
                        attribute_weak = style;
                    }
                }

                // 弱点相性判定
                if (isWeakness)
                {
                    // The weakness scale is multiplied in as a float and truncated back to an int.
                    float fdam = damage * GlobalDefines.BattleSkillWeeknessScale;
                    damage = (int)fdam;
                }

                // 残りライフを超えるダメーの場合
                if (enemy.Life <= damage)
                {
                    // Damage is capped to leave the enemy at 1 life, so this skill never finishes
                    // an enemy. At 80 life, 120 damage becomes 79, and at 1 life it becomes 0.
                    damage = enemy.Life - 1;
                }

                // The combo counter is lowered before the damage call.
                Singleton<BattleManager>.Instance.DecrementIgnoreComboCount();
                var hitpos = Singleton<BattleManager>.Instance.AddDamageToEnemyBySkill(damage, weaknessNumber, true);
                hitpos.x -= 0.2f;
                var ef = Singleton<ParticleManager>.Instance.CreateAutoDestroyParticle(EffectData.EffectID.HIT, hitpos, 0);
                UnityEngine.ParticleSystem[] pss = null;
                pss = ef.GetComponentsInChildren<UnityEngine.ParticleSystem>();
                foreach (UnityEngine.ParticleSystem ps in pss)
                {
                    // The hit effect is coloured with the matched attribute, used as a byte index
                    // into GlobalDefines.EffectAttributeColor.
                    ps.startColor = GlobalDefines.EffectAttributeColor[(byte)attribute_weak];
                }
                Singleton<SoundManager>.Instance.PlaySE(SoundManager.SEID.SEIDAttackSlash);

                // One hit is used up per call; the end popup shows when the last one is spent.
                m_SkillTable[i].SaveTable.Buff--;

                if (m_SkillTable[i].SaveTable.Buff <= 0)
                {
                    Singleton<BattleManager>.Instance.SkillPanel.Open(SkillPanel.UI_TEXT.SP_SKILLNAME_E, m_SkillTable[i].name, false);
                }
            }
        }
    }

    public void LimitEnemyDamage_Init()
    {
        // Cancels any hits left on every item-collection entry and shows the end popup only for
        // entries that still had some.
        for (int i = 0; i < m_SkillTable.Length; i++)
        {
            if (m_SkillTable[i] != null && m_SkillTable[i].type == (int)SkillType.LIMIT_ENEMY_DAMAGE && m_SkillTable[i].SaveTable.Buff > 0)
            {
                m_SkillTable[i].SaveTable.Buff = 0;

                Singleton<BattleManager>.Instance.SkillPanel.Open(SkillPanel.UI_TEXT.SP_SKILLNAME_E, m_SkillTable[i].name, false);
            }
        }
    }

    //-----------------------------
    // ターン経過
    public void ProgressTurn(bool battleTurn)
    {
        //戦闘ターン限定
        if (battleTurn)
        {
            //極技の絆
            if (0 != m_LimitEnhanceNum) {
                // Like the other timed effects here, this ends only after the turn count goes
                // below zero.
                m_LimitEnhanceTurn--;

                if (0 > m_LimitEnhanceTurn) {
                    m_LimitEnhanceNum = 0;
                    m_LimitEnhanceTurn = 0;

                    Singleton<BattleManager>.Instance.SkillPanel.Open(SkillPanel.UI_TEXT.SP_LIMIT_ENHANCE_E);
                    Singleton<UIStatusManager>.Instance.CheckPlayerUI = true;
                }
            }

            //極斬の絆
            if (0 != m_LimitSuperAttackNum) {
                m_LimitSuperAttackTurn--;

                if (0 > m_LimitSuperAttackTurn) {
                    m_LimitSuperAttackNum = 0;
                    m_LimitSuperAttackTurn = 0;

                    Singleton<BattleManager>.Instance.SkillPanel.Open(SkillPanel.UI_TEXT.SP_LIMIT_SUPERATTACK_E);
                }
            }

            // パネル限界攻撃力アップ
            LimitAttackUpColor_Update();

            // 積み荷防御
            LimitLifeGuard_Update();
        }

        //戦闘、移動共通
        //極癒の絆
        if (0 != m_LimitLifeRecoverFixNum) {
            // Counts down in both battle and move turns, unlike the two effects above.
            m_LimitLifeRecoverFixTurn--;
            
            if (0 > m_LimitLifeRecoverFixTurn) {
                m_LimitLifeRecoverFixNum = 0;
                m_LimitLifeRecoverFixTurn = 0;

                Singleton<BattleManager>.Instance.SkillPanel.Open(SkillPanel.UI_TEXT.SP_LIMIT_LIFERECOVER_FIX_E);
            }
        }

        //テーブルのターン進行
        for (int i = 0; i < m_SkillTable.Length; i++)
        {
            if (m_SkillTable[i] != null)
            {
                // Turn counts every update for every entry and is reset to zero only on a
                // successful use. The restore methods subtract it from the durations.
                m_SkillTable[i].SaveTable.Turn++;
            }
        }
    }

    /// <summary>
    /// 被ダメージスキルで変化するパネルが元に戻る直前に呼ぶ処理
    /// </summary>
    public void ProgressBeforeCutin()
    {
        // A pending damage-and-unlimited change cancels all three staged panel changes, so only
        // its change is applied in this cut-in.
        if (m_ChangePanel_DamageAndUnlimited != GlobalDefines.PANEL_ACTION_CLASS.All)
        {
            // 他のをキャンセルしておく
            m_PanelChangeRandom_Num = 0;
            m_PanelChangeRandom = GlobalDefines.PANEL_ACTION_CLASS.All;
            m_PanelChangeLower = GlobalDefines.PANEL_ACTION_CLASS.All;
            m_PanelChangeUpper= GlobalDefines.PANEL_ACTION_CLASS.All;
        }

        ProgressBeforeCutin_DamageAndUnlimited();
        // The staged row and random changes run last so they apply after the damage-and-unlimited
        // change.
        ProgressBeforeCutin_PanelChange();  // 一番最後
    }

    public void ProgressFieldPhaseLast()
    {
        // In the field phase only the staged row and random panel changes apply.
        ProgressBeforeCutin_PanelChange();
    }


    //ソロマップにスキルを出現させたい場合は
    //ここに処理を入れてください
    public void ProgressPanelAttack()
    {
        // 灼炎解放Ａ
        ShowSPPanelUseAttackUpUI();
    }

    /// <summary>
    /// The SP attack-up applies to one attack and is cleared when that attack ends.
    /// </summary>
    public void ProgressPlayerAttackEnd()
    {
        // 灼炎解放Ａ
        m_SPPanelUseAttackUp = 0;
    }

    
    //-----------------------------
    // ターンごとに行うスキルの終了操作
    public void InitTurnSkill()
    {
        //極技の絆
        if(0 != m_LimitEnhanceNum)
        {
            // Force-ends the timed effects with their end popups, no matter how many turns they
            // had left.
            m_LimitEnhanceNum = 0;
            m_LimitEnhanceTurn = 0;
            Singleton<BattleManager>.Instance.SkillPanel.Open(SkillPanel.UI_TEXT.SP_LIMIT_ENHANCE_E);
        }
        //極斬の絆
        if (0 != m_LimitSuperAttackNum)
        {
            m_LimitSuperAttackNum = 0;
            m_LimitSuperAttackTurn = 0;
            Singleton<BattleManager>.Instance.SkillPanel.Open(SkillPanel.UI_TEXT.SP_LIMIT_SUPERATTACK_E);
        }
        // パネル限界攻撃力アップ
        LimitAttackUpColor_End(true);

        // 積み荷防御
        LimitLifeGuard_End();

        // 灼炎解放Ａ
        m_SPPanelUseAttackUp = 0;

        // アイテム回収
        LimitEnemyDamage_Init();
    }

    /// <summary>
    /// バトル終了時に呼ばれる処理
    /// </summary>
    public void ProgressBattleEnds()
    {
        // Zeroing battle usage makes the restore checks skip effects from a battle that has ended.
        for (int i = 0; i < m_SkillTable.Length; i++)
        {
            if (m_SkillTable[i] != null)
            {
                m_SkillTable[i].SaveTable.UsePanelBattle = 0;
            }
        }
        UnlimitedWeapon_End();
    }

    /// <summary>
    /// メンバーがパネルスキルを所持してるかを返す
    /// </summary>
    public bool PartyHoldPanelSkill(SkillType skill)
    {
        // Matches any entry of the given type, including merged and per-colour entries.
        for (int i = 0; i < m_SkillTable.Length; i++)
        {
            if (m_SkillTable[i] != null)
            {
                if(m_SkillTable[i].type == (int)skill)
                {
                    return true;
                }
            }
        }

        return false;
    }

    //守護の絆
    public bool CheckEvasionEnemyType(EnemyData.ENEMY_TYPE type)
    {
        //守護の絆の発動条件
        switch (type)
        {
            // These enemy types are never avoided; any type not listed returns true.
            case EnemyData.ENEMY_TYPE.TREASURE:
            case EnemyData.ENEMY_TYPE.STAIRS:
            case EnemyData.ENEMY_TYPE.MOVING_PANEL:
            case EnemyData.ENEMY_TYPE.EVENT_EXP_N:
            case EnemyData.ENEMY_TYPE.EVENT_EXP_SP:
                return false;

            default:
                return true;
        }
    }

    /// <summary>
    /// パネルスキルの状態を復帰します
    /// </summary>
    public void RestorePanelSkill()
    {
        // Runs only when a game restore is active and its saved table is present.
        if (SaveDataManager.CheckGameRestoreActive() == true
            && SaveDataManager.m_GameRestore != null
            && m_SkillTable != null
            )
        {
            for (int i = 0; i < m_SkillTable.Length; i++)
            {
                if (m_SkillTable[i] == null)
                {
                    continue;
                }

                // Takes the first saved record of the same type. A record whose type is 0 has
                // already been used or was empty.
                for (int j = 0; j < SaveDataManager.m_GameRestore.m_PanelSkillTable.Length; j++)
                {
                    if (SaveDataManager.m_GameRestore.m_PanelSkillTable[j].m_Type == 0)
                    {
                        continue;
                    }

                    if (m_SkillTable[i].type == SaveDataManager.m_GameRestore.m_PanelSkillTable[j].m_Type)
                    {
                        m_SkillTable[i].SaveTable = SaveDataManager.m_GameRestore.m_PanelSkillTable[j].m_Data;
                        // The used record is marked with type 0 so that several entries of one
                        // type, such as colour attack-ups, each get their own record in order.
                        SaveDataManager.m_GameRestore.m_PanelSkillTable[j].m_Type = 0;
                        break;
                    }
                }
                // Runs even when no saved record matched, with whatever SaveTable the entry
                // already has.
                RestoreExecSkill(m_SkillTable[i]);
            }
        }
    }

    /// <summary>
    /// パネルスキル個別の状態を復帰します
    /// </summary>
    private void RestoreExecSkill(PanelSkillTable SkillTable)
    {
        switch ((SkillType)SkillTable.type)
        {
            // ↓上限が存在するパネル
            case SkillType.DEFENCE_PREPARATIONS:    // 防御態勢
                // Nothing more to do, because the saved Buff has already come back with the
                // SaveTable.
                break;

            case SkillType.LIMIT_ATTACKUP_COLOR:    // 攻撃レベルアップ
                LimitAttackUpColor_Restore(SkillTable);
                break;

            // ↓値を保存しておき再開する形式のパネル
            case SkillType.ATTACK_UP:               // 攻撃力ＵＰ
                // Rebuilt by adding num times the SP panels recorded for this entry, the same as
                // AttackUp adds per use.
                m_AttackUp += (SkillTable.num * SkillTable.SaveTable.UsePanel);
                break;

            case SkillType.LIMIT_ENHANCE:           // 極技の絆
                if (0 != SaveDataManager.m_GameRestore.m_EnemyActive
                    && 0 < SkillTable.SaveTable.UsePanelBattle)
                {
                    // Remaining turns are the duration minus the turns since last use. Zero is
                    // still accepted, and the count then runs out on the next battle-turn update.
                    int ratio = SkillTable.num_01 - SkillTable.SaveTable.Turn;
                    if (0 <= ratio)
                    {
                        m_LimitEnhanceNum = SkillTable.num;
                        m_LimitEnhanceTurn = ratio;
                    }
                }
                break;

            case SkillType.LIMIT_LIFE_GUARD:          // 積み荷防御
                LimitLifeGuard_Restore(SkillTable);
                break;

            // デフォルトでは何もしない
        }
    }

    /// <summary>
    /// スキルテーブルの buffの値を設定する
    /// </summary>
    private void SetSaveTableBuff(SkillType skillType, int value)
    {
        // Sets every entry of the type, unlike the getters below, which return the first match.
        for (int i = 0; i < m_SkillTable.Length; i++)
        {
            if (m_SkillTable[i] != null && m_SkillTable[i].type == (int)skillType)
            {
                m_SkillTable[i].SaveTable.Buff = value;
            }
        }
    }

    /// <summary>
    /// スキルテーブルの buffの値を返す
    /// </summary>
    private int GetSaveTableBuff(SkillType skillType)
    {
        // Returns the first matching entry's Buff, or 0 when no entry has the type.
        for (int i = 0; i < m_SkillTable.Length; i++)
        {
            if (m_SkillTable[i] != null && m_SkillTable[i].type == (int)skillType)
            {
                return m_SkillTable[i].SaveTable.Buff;
            }
        }

        return 0;
    }

    /// <summary>
    /// 指定タイプのスキルテーブルを返す
    /// </summary>
    private PanelSkillTable GetSkillTable(SkillType skillType)
    {
        // Returns the first matching entry, or null when no party member has the type.
        for (int i = 0; i < m_SkillTable.Length; i++)
        {
            if (m_SkillTable[i] != null && m_SkillTable[i].type == (int)skillType)
            {
                return m_SkillTable[i];
            }
        }

        return null;
    }
}
