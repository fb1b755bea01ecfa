/*
 * Runs one battle of the panel-linking quest as a per-frame state machine on a singleton
 * component. Update calls UpdateSequence, which waits out any pending delay and then runs either
 * the one-off BattleHandler stored in BattleEvent or the Seq_ method selected by m_BattleSeq. Each
 * step picks its successor through SetNextSequence, so only one step is pending at a time. A
 * battle runs from the battle-state handler through StartBattle, the party's panel attack with
 * optional cut-ins, the finish-count wait, the enemy action and the turn-end check, and then on to
 * kill, book drop, clear, move, boss rush or game over. Static m_Restore fields carry a saved
 * battle from Start into the restore path. Party, skill, panel and UI managers are called
 * throughout and share many flags stored here.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Other code reaches this object through Singleton&lt;BattleManager&gt;.Instance, and several
/// methods below use that same accessor on themselves. Turn state is kept in fields rather than
/// passed between steps, so the order in which steps run decides which values they see.
/// </summary>
public sealed class BattleManager : Singleton<BattleManager>
{
	/// <summary>
	/// Signature of the delegate steps stored in BattleEvent. UpdateSequence calls the stored
	/// handler every frame until the handler replaces itself through SetNextSequence or clears it
	/// with SetEmptySequence, so a handler that does neither keeps running each frame.
	/// </summary>
	public delegate void BattleHandler();
	/// <summary>
	/// Named steps dispatched by the switch in UpdateSequence. Every value except Idle has a case
	/// there. Idle has none, so with no BattleEvent pending nothing happens per frame.
	/// </summary>
	private enum BattleSequence
	{
		Idle                           = 0,
		StartBattle                    = 1,
		StartBattle_Sub1               = 2,
		StartBattle_Sub2               = 3,
		StartBattle_Sub3               = 4,
		DropUnitBookOnRestore          = 5,
		ChangeToClearQuestPhase        = 6,
		ChangeToClearQuestPhase_Sub1   = 7,
		ChangeToMovePhase              = 8,
		ChangeToMovePhase_Sub1         = 9,
		CheckDeathPartyEnemy           = 10,
		KillEnemy                      = 11,
		ReturnToPartyTurn              = 12,
		PartyResurrection              = 13,
		DropUnitBook_To_Tuto           = 14,
		WaitUnitBookDropAnimation      = 15,
		UnitBookDropAnim_To_Tuto       = 16,
		UnitBookDropAnim_Sub1          = 17,
		ChangeToGameOverPhase          = 18,
		ChangeToGameOverPhase_Sub1     = 19,
		PartyPanelAttack               = 20,
		WaitCutinAnimation             = 21,
		StartPartyAttack               = 22,
		StartEnemyAction               = 23,
		StartEnemyAction_Sub1          = 24,
		EnemyAttack                    = 25,
		CounterAttack                  = 26,
		ExecAllUnitAttack              = 27,
		ExecSkillAttack                = 28,
		WaitFinishCount                = 29,
		ExtendedEnemyAction            = 30,
		UseActiveSkill                 = 31,
		WaitActiveSkill                = 32,
		WaitActiveSkill_Sub1           = 33,
		BossRush                       = 34
	}
	/// <summary>
	/// Sub-steps of Seq_BossRush, held in m_BossRushStep. START_RESTORE is entered only from the
	/// restore handler and then falls back to START. END has no case, so Seq_BossRush does nothing
	/// once it is reached and the battle carries on through the sequence set at WAIT_BOSS_APPEAR.
	/// </summary>
	private enum eBossRushStep
	{
		START                  = 0,
		START_RESTORE          = 1,
		WAIT_NOTICE_UI_START   = 2,
		WAIT_NOTICE_UI_PLAYING = 3,
		WAIT_NOTICE_UI_AFTER   = 4,
		WAIT_FADEOUT           = 5,
		WAIT_FADEIN            = 6,
		WAIT_BOSS_APPEAR       = 7,
		END                    = 8
	}
	/// <summary>
	/// The one enemy every step acts on. CreateEnemy, the enemy-setting step and the boss-rush code
	/// set it, and ClearEnemy nulls it after a kill. The boss-rush START step creates a new boss
	/// when it finds it null.
	/// </summary>
	private Enemy m_targetEnemy;
	/// <summary>
	/// Set here only to a one-element array holding m_targetEnemy. ClearEnemy walks it to zero each
	/// entry's RefCount.
	/// </summary>
	private Enemy[] m_currentEnemies;
	/// <summary>
	/// Loop bound for the turn-counter updates over m_UISet. Set to 1 wherever enemies are set up
	/// here, which matches the single BattleUISet that Start creates.
	/// </summary>
	private int m_enemyNum;
	/// <summary>
	/// Per-panel-class tally for the current attack, indexed 0 to 4 by PANEL_ACTION_CLASS. Index 4
	/// is the class Proc_ExecPartyAttack uses for healing, while Proc_StartAllUnitAttack fills only
	/// indices 0 to 3.
	/// </summary>
	public struct ClassParam
	{
		/// <summary>
		/// Panels of this class used this turn. It is a byte, so GetUsePanelsNum adds the counts
		/// into an int.
		/// </summary>
		public byte	AttackCnt;
		public float AttackScale;
		/// <summary>
		/// Consecutive links of this class. Proc_BeforePanelAttack compares it with
		/// BattleCutInPanelLink - 1 to decide whether critical rolls are made.
		/// </summary>
		public int AttackLinkCnt;
	}
	/// <summary>
	/// Allocated with five entries in Start. InitPanelData, CanUnitAttack and the damage loops all
	/// assume exactly five, so any read before Start would hit null.
	/// </summary>
	[HideInInspector]
	public ClassParam[] classParam;
	/// <summary>
	/// Set from outside when the player commits a selection. Seq_PartyPanelAttack polls it every
	/// frame and clears it as soon as it starts the attack.
	/// </summary>
	[HideInInspector]
	public bool ActionFlg;
	/// <summary>
	/// Index into MonsterLife that SetupBattleUISet takes as the enemy's LifeBarLength minus one.
	/// </summary>
	[HideInInspector]
	public int MonsterLifeScale;
	/// <summary>
	/// Raised when class-4 panels heal a damaged party. UpdateHealEffect lowers Healcnt by one each
	/// frame and clears the flag after 60 frames.
	/// </summary>
	public bool HealFlg;
	/// <summary>
	/// Seconds left before the current attack's effects count as finished. CreateTotalDamageUI
	/// resets it to BattleFinishFirstCount, each shown hit adds BattleEffectDelay, and the wait
	/// steps subtract Time.deltaTime. IsEndFinishCount holds the threshold.
	/// </summary>
	private float FinishCount ;
	private int Healcnt = 60;
	/// <summary>
	/// Adds up frame time while the predicted damage is nonzero, so the predicted gauge shows only
	/// once it reaches 0.1 s. It goes back to zero whenever the prediction drops to zero.
	/// </summary>
	private float touchTime;
	/// <summary>
	/// Enemy life sampled before the party's hits and used by the blood-drain heal in
	/// ProcSkill_OnEndWaitFinishCount. The sample is skipped for one attack while
	/// PreEnemyLifeUpdatePass is set.
	/// </summary>
	private int PrevEnemyLife;
	/// <summary>
	/// Separate life sample for the AUTO_ARCANE passive. It is refreshed at the end of each finish
	/// wait and each enemy attack, so each heal covers only the life lost since the previous
	/// refresh.
	/// </summary>
	private int PrevEnemyLife_AutoArcane;//AutoArcane用
	
	/// <summary>
	/// Length of the current panel selection, written from outside. It adds to the double-attack
	/// chance and multiplies the fixed recovery, and is set back to zero after each party attack
	/// and in ProcSkill_InitSkillSuport.
	/// </summary>
	public int SelectBattlePanelLength;
	/// <summary>
	/// While false, Update still adjusts the camera FOV and the fade but skips the sequence and the
	/// heal timer. The book-count dialog paths set it false.
	/// </summary>
	[HideInInspector]
	public bool Active = true;
	/// <summary>
	/// Created and initialised in Start, then released and nulled in UnLoad.
	/// </summary>
	public BattleChallengeData	m_BattleChallengeData;
	/// <summary>
	/// While set, ActionCntCountDown leaves the enemy's action count alone, the party attack skips
	/// its turn-damage step and turn progress is not advanced. The end of Proc_ExecPartyAttack and
	/// battle entry clear it.
	/// </summary>
	private bool				m_SkipTurnCountDown;
	/// <summary>
	/// Guard for ProcSkill_DelayEnemyTurnByThrust: the delay sets it true when it runs, and the end
	/// of ProcSkill_BeforeCheckDeath clears it. If the extended enemy phase has already applied the
	/// delay, the turn-end check that follows does not apply it a second time.
	/// </summary>
	private bool				m_CompleteBeforeDeathCheck;
	/// <summary>
	/// Start through SetEnemy: Start copies the saved battle into these statics, and a nonzero
	/// value here makes the next SetEnemy apply them. SetEnemy then resets it to 0 so the snapshot
	/// is applied once. Being static, the values outlive this component.
	/// </summary>
	[HideInInspector]
	public static int 			m_RestoreEnemyActive = 0;
	[HideInInspector]
	public static int 			m_RestoreEnemyLifeMax = 10;
	[HideInInspector]
	public static int 			m_RestoreEnemyLifeNow = 10;
	/// <summary>
	/// RestoreEnemyParam applies the snapshot only to an enemy whose cell matches this saved X and
	/// Y pair.
	/// </summary>
	[HideInInspector]
	public static int 			m_RestoreEnemyPosX = 0;
	[HideInInspector]
	public static int 			m_RestoreEnemyPosY = 0;
	[HideInInspector]
	public static int 			m_RestoreEnemyTurn = 1;
	[HideInInspector]
	public static int			m_RestoreCommandCount = 0;
	[HideInInspector]
	public static int			m_RestoreEnemyAtkEnhanse = 0;
	[HideInInspector]
	public static int			m_RestoreEnemyDefEnhanse = 0;
	[HideInInspector]
	public static bool			m_RestoreEnemyDeathFlag = false;
	[HideInInspector]
	public static int			m_RestoreTotalBattleTurn = 0;
	[HideInInspector]
	public static int			m_RestorePartyDamageCount = 0;
	[HideInInspector]
	public static int			m_RestorePartyAttackCount = 0;
	/// <summary>
	/// Saved continuous attack-pattern ids and their parameters. An INVISIBLE entry among them also
	/// hides the turn counter again on restore.
	/// </summary>
	public static int[]			m_RestoreEnemyAtkPtns	 = null;
	public static int[]			m_RestoreEnemyAtkParams	 = null;
	/// <summary>
	/// -1 means there is no saved logic group, and RestoreEnemyParam skips negative values.
	/// </summary>
	public static int			m_RestoreEnemyAtkLogicGroupIndex = -1;
	public static bool			m_RestoreLastTurnCenter	 =false;
	public static int			m_RestoreStoreDamage = 0;
	public static int[]			m_RestoreLogicsAtkEnhances = null;
	/// <summary>
	/// Per-enemy extra restore data, copied entry by entry in Start. The enemy-setting loop reads
	/// it by loop index, and SetEnemy reads only entry 0.
	/// </summary>
	public static SaveGameRestore.EnemyRestoreData[]	m_RestoreEnemyData = null;
	/// <summary>
	/// Makes StartBattle_Sub2 call ExecOnBattleRestore instead of ExecOnBattleStart. SetEnemy sets
	/// it only while a game restore is active, and otherwise it keeps its last value.
	/// </summary>
	private bool				m_RestoreFlag = false;
	/// <summary>
	/// Delay rate added up by ExecUnitAttack from the accessories of units that attack, outside
	/// all-unit attacks. CheckDelayEnemyAttack adds it to the gravity rate.
	/// </summary>
	private int 				m_AcceParam_DelayEnemyRate;
	/// <summary>
	/// Accessory life recovery from this attack's units. It is healed together with the arcane
	/// bonus through EffectAttackLifeRecover.
	/// </summary>
	private int 				m_AcceParam_HealLife;
	/// <summary>
	/// Hits counted this turn by the ignore-combo helpers. ResetIgnoreComboCount zeroes it, and the
	/// combo evaluation at the end of the finish wait shows it.
	/// </summary>
	private int					m_TotalComboCount = 0;
	/// <summary>
	/// Remaining shake frames and seconds. The shake runs in LateUpdate while either is positive,
	/// and a new shake is accepted only after both are used up.
	/// </summary>
	private int moveLastCount;
	private float moveLastTime;
	/// <summary>
	/// Camera position the shake offsets from and returns to at the end.
	/// </summary>
	private Vector3 basePos;
	/// <summary>
	/// Largest random offset applied to x and y on each shake frame.
	/// </summary>
	private float VibrationPower = 0.1f;
	/// <summary>
	/// True when a restored battle finds the quest already cleared. It lets the clear jingle play
	/// even in a BOSS_RESTRESSNESS quest.
	/// </summary>
	public bool m_RestoreBossKill;
	/// <summary>
	/// Entrance clip loaded for non-boss unit enemies without a book colour. The enemy-setting step
	/// appends "_6" to it when PT_NUM is 6.
	/// </summary>
	private readonly string UNIT_ENEMY_TOB = "ms01_unit_tob";
	/// <summary>
	/// Spawn point for boss-rush bosses. WAIT_FADEOUT later moves them to this object's position.
	/// </summary>
	private readonly Vector3 POS_SCREEN_OUT = new Vector3(0, 100, 0);
	/// <summary>
	/// True from Seq_StartEnemyAction until the end of Seq_EnemyAttack.
	/// </summary>
	private bool		m_IsEnemyActionPhase		= false;
	public bool isEnemyActionPhase	{ get { return m_IsEnemyActionPhase; } }
	/// <summary>
	/// The step that UpdateSequence runs while BattleEvent is null.
	/// </summary>
	private BattleSequence	m_BattleSeq					= BattleSequence.Idle;
	/// <summary>
	/// Step that Seq_WaitActiveSkill_Sub1 jumps to instead of the turn-end check.
	/// SetNextSeqToPartyAttack_FromActiveSkill sets it, and it is reset to Idle as soon as it is
	/// used.
	/// </summary>
	private BattleSequence	NextBattleEventOnActiveSkill= BattleSequence.Idle;
	/// <summary>
	/// Delegate step that takes priority over m_BattleSeq when non-null. Each SetNextSequence
	/// overload sets one of the two and clears the other.
	/// </summary>
	private BattleHandler	BattleEvent					= null;
	
	/// <summary>
	/// Raised only by AddBattleTurn while TurnAddFlag is set. Zero means the first turn, which
	/// IsFirstBattleTurn and the first-attack checks test.
	/// </summary>
	public int TotalBattleTurn { get; private set; }// 累計何ターンたったか
	public int PartyDamageCount { get; private set; }// パーティーが攻撃を受けた回数
	public int PartyAttackCount { get; private set; }// パーティーが攻撃した回数
	/// <summary>
	/// Set when the enemy's action count is stepped down or the enemy attacks. AddBattleTurn
	/// consumes it, so one pending flag adds exactly one turn.
	/// </summary>
	public bool TurnAddFlag { get; private set; }
	/// <summary>
	/// Seconds to wait before the next step runs. UpdateSequence counts it down and returns early
	/// while it is positive.
	/// </summary>
	private float			m_UpdateInterval			= 0f;
	/// <summary>
	/// Remaining time of the enemy's brightness flash before its attack, started at 0.5 s.
	/// </summary>
	private float			m_EnemyAction_BrightnessTime= 0f;
	/// <summary>
	/// Drop object and boss flag kept by Proc_DropUnitBookOnKillEnemy for
	/// Seq_WaitUnitBookDropAnimation. A boss target may already have been cleared by then.
	/// </summary>
	private GameObject		m_Drop_UnitBook				= null;
	private bool			m_Drop_IsBoss				= false;
	/// <summary>
	/// Arguments of AttackSkillEvent, kept here until Seq_ExecSkillAttack runs after its 0.3 s
	/// delay.
	/// </summary>
	private int				m_AttackSkill_Damage;
	private PlayerUnitData.UnitAttribute	m_AttackSkill_Attribute;
	private bool			m_AttackSkill_Weekness;
	private bool			m_AttackSkill_ComboIgnore;
	/// <summary>
	/// Caption chosen by Proc_StartAllUnitAttack and shown by Seq_ExecAllUnitAttack once the cut-in
	/// ends.
	/// </summary>
	private SkillPanel.UI_TEXT	m_AllUnitAttack_Text	= SkillPanel.UI_TEXT.QUICK_BRAST;

	//バトル関連のゲームオブジェ挿す
	public GameObject TurnCounter;
	/// <summary>
	/// Banner animation for a gained unit. The clear and boss-rush steps wait while it is playing.
	/// </summary>
	public GameObject GetUnitSprite;
	/// <summary>
	/// Anchor for damage popups, the total-damage label and drain effects.
	/// </summary>
	public Transform EffectPos;
	public Transform GetUnitExpPos;
	public GameObject GuardUI;
	public Combo m_Combo;
	public Chain m_Chain;
	public SkillPanel SkillPanel;
	public Tips Tips;
	public SlotAnimation m_SlotAnimation; 
	public UISkillCounter m_UISkillCounter;
	public UILifeEnemy[] MonsterLife;
	
	//タップで攻撃する時レベルが２になると能力アップスキルを無効化するための変数です。
	public bool TimeStopFlg = false;
	/// <summary>
	/// Cleared when the soul attack finishes dealing its panels.
	/// </summary>
	public bool PanelCopyFlg = false;
	/// <summary>
	/// Rolled in Proc_ExecPartyAttack through ProcSkill_CheckDoubleAttack. CheckChaseAttack
	/// consumes it to start an all-unit chase attack.
	/// </summary>
	public bool ChaseFlg = false;
	/// <summary>
	/// Rolled on each attack that lands hits. After the finish wait it becomes a one-turn enemy
	/// delay if the enemy is still alive.
	/// </summary>
	public bool DelayEnemyAttackFlg = false;
	/// <summary>
	/// When set, the end of the finish wait passes -1 to FluctuationSoul, shows SOUL_HUNT and then
	/// clears the flag.
	/// </summary>
	public bool SoulHuntFlg = false;
	/// <summary>
	/// Blood drain on and its percentage. At the end of the wait the higher of this and the panel
	/// skill's value is used.
	/// </summary>
	public bool BloodDrain = false;
	public int BloodDrainNum = 0;
	/// <summary>
	/// Result of the quick-blast check in SetEnemy. When set, StartBattle_Sub2 runs the quick blast
	/// instead of waiting for input.
	/// </summary>
	public bool m_PartyFirstAttack = false;
	/// <summary>
	/// Adds the enemy's attack to reflected damage. It is cleared once a reflect has been applied.
	/// </summary>
	public bool GodReflect = false;
	/// <summary>
	/// When set, the next party turn is an automatic one-hit DELAY_ATTACK and panel input is not
	/// enabled.
	/// </summary>
	public bool DelayAttack = false;

	/// <summary>
	/// Requests the same one-turn delay as DelayEnemyAttackFlg after the finish wait.
	/// </summary>
	public bool WeakDelay = false;

	/// <summary>
	/// Sum of the class and attribute difference bonuses. It is recomputed at each party attack and
	/// zeroed afterwards.
	/// </summary>
	public int DifferAttackUp = 0;
	public int DifferAttributeATtack = 0;

	/// <summary>
	/// Damage per hit and hit counts for each of five attributes, with the index cast to
	/// UnitAttribute. SetAttrCorrection fills them and PartyAttack_AttrCorrectionAttack uses them.
	/// </summary>
	private int[] m_AttrCorrectionDamage = new int[5];
	private int[] m_AttrCorrectionCount = new int[5];

	/// <summary>
	/// Crossfire and jump follow-ups that CheckChaseAttack may start. While either is set,
	/// Seq_ExecAllUnitAttack recomputes FinishCount from the hit count.
	/// </summary>
	public bool CrossfireFlag = false;
	public bool JumpAttackFlag = false;
	/// <summary>
	/// Set by RunShuffleAttack. While true, the class-4 heal is skipped. Turn end and battle entry
	/// clear it.
	/// </summary>
	private bool		m_IsRunningShuffleAttack = false;
	/// <summary>
	/// Marks the all-unit attack started by the slot skill, so that its end also advances turn
	/// progress.
	/// </summary>
	public bool SlotOfZeroAttack = false;
	/// <summary>
	/// Rolled in ProcSkill_DelayEnemyTurnOnSetActionCnt and applied once as a one-turn delay by
	/// ProcSkill_DelayEnemyTurnByThrust.
	/// </summary>
	private bool		m_DelayEnemyTurnByThrust = false;

	/// <summary>
	/// Five scale values refreshed from PassiveSkillManager before each attack.
	/// </summary>
	public int[] m_RetentionPanelAttackUp = {0,0,0,0,0};
	/// <summary>
	/// Makes the next party attack keep the existing PrevEnemyLife instead of sampling it again.
	/// Time stop sets it when the unlimited weapon is running.
	/// </summary>
	private bool PreEnemyLifeUpdatePass = false;
	/// <summary>
	/// Set from PassiveSkillManager at each party attack. CheckChaseAttack consumes it to start the
	/// DvG normal skill.
	/// </summary>
	public bool m_DvGNormalSkill = false;
	
	/// <summary>
	/// Hits the enemy ignores. While the "Less" budget is positive each hit is zeroed, and every
	/// hit lowers it by one. The "More" limit zeroes hits once the running combo reaches it, and -1
	/// or 0 turns that off.
	/// </summary>
	private int		m_ignoreComboCountLess		 = 0;
	private int		m_ignoreComboCountMore		 = 0;
	/// <summary>
	/// Panel count of the current selection, recomputed every frame by Seq_PartyPanelAttack.
	/// </summary>
	private int		m_hopeComboCount			 = 0;
	public int HopeComboCount
	{
		get { return m_hopeComboCount; }
	}

	/// <summary>
	/// When set, Seq_PartyPanelAttack forces the predicted damage to zero, so no preview gauge is
	/// shown.
	/// </summary>
	public bool UIEnemyHPGageHopeDamageCut {get; set;}
	
	public int TotalComboCount
	{
		get { return m_TotalComboCount; }
	}

	/// <summary>
	/// Icon and counter for the panel-difference turns, driven by SetPanelDifferCounterTurn.
	/// </summary>
	[SerializeField]	private GameObject	m_PanelDifferCounterIcon	= null;
	[SerializeField]	private UICounterStatic	m_PanelDifferCounter	= null;

	public Enemy targetEnemy{ get { return m_targetEnemy;} }
	/// <summary>
	/// UI pair of the current target, taken from m_UISet[0] by CreateEnemy. The life-bar and
	/// turn-counter getters read it directly.
	/// </summary>
	private BattleUISet			m_targetUISet;
	/// <summary>
	/// Start allocates one entry. SetupBattleUISet fills it with clones of the templates.
	/// </summary>
	private BattleUISet[]			m_UISet;

	/// <summary>
	/// Current boss-rush sub-step, the index into bossList of the boss being fought, and the
	/// sub-step timer.
	/// </summary>
	private eBossRushStep	m_BossRushStep = eBossRushStep.START;
	private int				m_BossRushIndex = 0;
	private float			m_BossRushTimer = 0f;
	/// <summary>
	/// Last camera clip used on battle entry. IsChangeCameraAnim compares the next boss's clip with
	/// it and skips the fade when they match.
	/// </summary>
	public  string			m_BossRushCameraAnimName = string.Empty;
	/// <summary>
	/// Whether the next boss needs a fade and a camera or party reset.
	/// </summary>
	private bool			m_BossRushChangeCamera = true;
	/// <summary>
	/// Tunable boss-rush timings in seconds: the wait before the notice, the pause after it, the
	/// delay and length of the BGM fade, and the fade-out and fade-in lengths.
	/// </summary>
	[SerializeField] private float		BOSSRUSH_UI_WAIT_TIME = 1.0f;
	[SerializeField] private float		BOSSRUSH_UI_AFTER_TIME = 0.3f;
	[SerializeField] private float		BOSSRUSH_BGM_FADEOUT_DELAY = 0.2f;
	[SerializeField] private float		BOSSRUSH_BGM_FADEOUT  = 1.0f;
	[SerializeField] private float		BOSSRUSH_FADEOUT_TIME = 1.0f;
	[SerializeField] private float		BOSSRUSH_FADEIN_TIME = 0.5f;
	/// <summary>
	/// The fade runs between opaque white and the same white at zero alpha, so only opacity
	/// changes.
	/// </summary>
	private readonly Color FADE_COLOR_WHITE = Color.white;
	private readonly Color FADE_COLOR_CLEAR = new Color(1,1,1,0);
	/// <summary>
	/// Full-screen texture tinted by the fade. Every fade method returns early when it is
	/// unassigned.
	/// </summary>
	[SerializeField] private UITexture	m_ScreenMask = null;
	/// <summary>
	/// Running flag, length, elapsed time and end colours of the fade that UpdateFade plays.
	/// </summary>
	private bool			m_PlayingFade = false;
	private float			m_FadeTimeLimit = 0f;
	private float			m_FadeTime = 0f;
	private Color			m_FadeColorStart = Color.white;
	private Color			m_FadeColorEnd = Color.white;

	/// <summary>
	/// Life bar and turn counter cloned from template objects for one displayed enemy. Setup
	/// creates the clones and Release destroys them.
	/// </summary>
	[Serializable]
	private class BattleUISet
	{
		public UILifeEnemy		m_lifeBar = null;
		public UITurnCounter	m_turnCounter = null;
		public BattleUISet(){}
		/// <summary>
		/// Clones each template under the same parent and shifts the copy by idx in local space: x
		/// moves by -100 and y by +30 per index. Index 0 lands on the template, index 1 at (-100,
		/// +30). The templates themselves are not moved.
		/// </summary>
		public void Setup( int idx, UILifeEnemy orgLifeEnemy, UITurnCounter orgTurnCounter )
		{
			// life
			{
				UnityEngine.Object     t_obj       = UnityEngine.Object.Instantiate( orgLifeEnemy.gameObject );
				GameObject             t_go        = t_obj as GameObject;
				UILifeEnemy            t_lifeBar   = t_go.GetComponent<UILifeEnemy>();
				Transform              t_trans     = t_go.transform;
				Transform              t_orgTrans  = orgLifeEnemy.transform;
				// The world position is copied first and then replaced by the offset local
				// position, so the localPosition assignment decides where the clone sits.
				t_trans.parent        = t_orgTrans.parent;
				t_trans.position      = t_orgTrans.position;
				Vector3                pos         = t_orgTrans.localPosition;
				pos.x += ( -100 * idx );
				pos.y += (   30 * idx );
				t_trans.localPosition = pos;
				t_trans.localScale    = t_orgTrans.localScale;
				m_lifeBar             = t_lifeBar;
				
			}
			// turn
			{
				UnityEngine.Object     t_obj       = UnityEngine.Object.Instantiate( orgTurnCounter.gameObject );
				GameObject             t_go        = t_obj as GameObject;
				UITurnCounter          t_turnCounter= t_go.GetComponent<UITurnCounter>();
				Transform              t_trans     = t_go.transform;
				Transform              t_orgTrans  = orgTurnCounter.transform;
				t_trans.parent        = t_orgTrans.parent;
				t_trans.position      = t_orgTrans.position;
				Vector3                pos         = t_orgTrans.localPosition;
				pos.x += ( -100 * idx );
				pos.y += (   30 * idx );
				t_trans.localPosition = pos;
				t_trans.localScale    = t_orgTrans.localScale;
				m_turnCounter         = t_turnCounter;
			}
		}
		/// <summary>
		/// Destroys both clones and nulls the references, so later Release or SetActive calls pass
		/// over them through the null checks.
		/// </summary>
		public void Release()
		{
			if( null != m_lifeBar )
			{
				UnityEngine.Object.Destroy( m_lifeBar.gameObject );
				m_lifeBar = null;
			}
			if( null != m_turnCounter )
			{
				UnityEngine.Object.Destroy( m_turnCounter.gameObject );
				m_turnCounter = null;
			}
		}
		/// <summary>
		/// Toggles both clones. When showing, it also re-enables the pre-damage line of the life
		/// bar.
		/// </summary>
		public void SetActive( bool sw )
		{
			if( null != m_lifeBar )
			{
				m_lifeBar.gameObject.SetActive( sw );
				//  追加が入ったことでUILifeBarの横線が表示されなくなるので再度表示する.
				if( sw ){
					m_lifeBar.SetActivePreDamage(sw);
				}
			}
			if( null != m_turnCounter )
			{
				m_turnCounter.gameObject.SetActive( sw );
			}
		}
	}

	/// <summary>
	/// Lets skill code lengthen the finish wait. A negative value shortens it.
	/// </summary>
	public void AddFinishCount( float addCount )
	{
		FinishCount += addCount;
	}

	/// <summary>
	/// True until AddBattleTurn has counted the first turn.
	/// </summary>
	public bool IsFirstBattleTurn()
	{
		return ( TotalBattleTurn <= 0 );
	}
	/// <summary>
	/// Takes effect on the next Proc_ExecPartyAttack, which clears it when it ends.
	/// </summary>
	public void SkipTurnCountDown()
	{
		m_SkipTurnCountDown = true;
	}

	/// <summary>
	/// Stops every step first, so nothing runs against the references nulled below. It expects
	/// m_BattleChallengeData to be set, as it is from Start on. ReleaseBattleUISet also destroys
	/// the MonsterLife templates.
	/// </summary>
	public void UnLoad()
	{
		SetEmptySequence();
		TurnCounter = null;
		GetUnitSprite = null;
		EffectPos = null;
		GuardUI = null;
		Tips = null;
		m_BattleChallengeData.UnLoad();
		m_BattleChallengeData = null;
		ReleaseBattleUISet();
	}
	/// <summary>
	/// Total panels used this turn across all classes: counts {3,0,2,0,1} give 6.
	/// </summary>
	public int GetUsePanelsNum()
	{
		int attackClassNum = this.classParam.Length;
		int total = 0;
		for( int i = 0;i < attackClassNum;i++ ){
			total += this.classParam[i].AttackCnt;
		}
		return total;
	}

	// バトルスタートのシーケンスを全クリアしつつ、何も処理が行われないシーケンスにする
	private void SetEmptySequence()
	{
		// Idle together with a null BattleEvent makes UpdateSequence do nothing until another
		// SetNextSequence call.
		m_BattleSeq	= BattleSequence.Idle;
		BattleEvent	= null;
	}
	/// <summary>
	/// Seq_UseActiveSkill uses this to tell whether the skill scheduled a step of its own.
	/// </summary>
	private bool IsEmptySequence()
	{
		return ( null == BattleEvent && BattleSequence.Idle == m_BattleSeq );
	}
	// バトルのシーケンスを次に進める
	private void SetNextSequence( BattleSequence seq, float delayTime = 0f )
	{
		// BattleEvent is cleared because UpdateSequence checks the delegate first. A leftover
		// handler would otherwise keep running instead of seq.
		m_BattleSeq		= seq;
		BattleEvent		= null;
		m_UpdateInterval= delayTime;
	}
	//
	private void SetNextSequence( BattleHandler battleHandler, float delayTime = 0f )
	{
		// m_BattleSeq becomes Idle, so when the handler later clears itself with SetEmptySequence
		// nothing else runs.
		BattleEvent		= battleHandler;
		m_BattleSeq		= BattleSequence.Idle;
		m_UpdateInterval= delayTime;
	}

	/// <summary>
	/// バトル中の処理を遅らせる( 特殊攻撃演出をする時に仕かっているが、これは再考するかもしれないので、他で使うのはあまり推奨しない )
	/// </summary>
	///
	[System.ObsoleteAttribute]
	private void DelayEvent( BattleHandler battleHandler, float delayTime )
	{
		// Same as the delegate overload of SetNextSequence.
		SetNextSequence( battleHandler, delayTime );
	}

	/// <summary>
	/// One-time setup. The restore snapshot is read before the battle-state handler is registered,
	/// because m_BossRushIndex from the save decides which handler is used.
	/// </summary>
	void Start () 
	{
		// One entry per panel class.
		classParam = new ClassParam[ 5 ];

//		クエストシーン開始したらターンの数やUIを非表示にする。
		foreach(UILifeEnemy LifeEnemy in MonsterLife)
		{
			LifeEnemy.gameObject.SetActive( false );
		}
		TurnCounter.gameObject.SetActive( false );
		// A single UI set, matching the one enemy handled at a time.
		m_UISet			= new BattleUISet[1];
		int t_maxEnemyNum = m_UISet.Length;
		for( int i = 0;i < t_maxEnemyNum;i++ )
		{
			m_UISet[i] = new BattleUISet();
		}
		// シーケンスの初期化
		SetEmptySequence();


		// Only an active restore with an enemy in progress fills the snapshot. Otherwise every
		// static is reset, so values from an earlier battle do not carry over, and the boss-rush
		// index is still taken from any save object.
		if( SaveDataManager.CheckGameRestoreActive() && null != SaveDataManager.m_GameRestore &&
		    0 != SaveDataManager.m_GameRestore.m_EnemyActive )
		{
			SaveGameRestore t_input = SaveDataManager.m_GameRestore;
			m_RestoreEnemyActive       = 1;
			m_RestoreEnemyLifeMax      = t_input.m_EnemyLifeMax;
			m_RestoreEnemyLifeNow      = t_input.m_EnemyLifeNow;
			m_RestoreEnemyPosX         = t_input.m_EnemyPosX;
			m_RestoreEnemyPosY         = t_input.m_EnemyPosY;
			m_RestoreEnemyTurn         = t_input.m_EnemyTurn;
			m_RestoreCommandCount      = t_input.m_CommandCount;
			m_RestoreEnemyAtkEnhanse   = t_input.m_EnemyAtkEnhanse;
			m_RestoreEnemyDefEnhanse   = t_input.m_EnemyDefEnhanse;
			m_RestoreEnemyDeathFlag    = t_input.m_EnemyDeathFlag;
			m_RestoreTotalBattleTurn   = t_input.m_BtlTurnCnt;
			m_RestorePartyDamageCount  = t_input.m_BtlDamageCnt;
			m_RestorePartyAttackCount  = t_input.m_BtlAttackCnt;
			m_RestoreEnemyAtkPtns      = t_input.m_EnemyAtkLogics;
			m_RestoreEnemyAtkParams    = t_input.m_EnemyAtkLogicParams;
			m_RestoreEnemyAtkLogicGroupIndex = t_input.m_EnemyAtkLogicGroupIndex;
			m_RestoreLastTurnCenter    = t_input.m_LastTurnCenter;
			m_RestoreStoreDamage       = t_input.m_StoreDamage;
			m_RestoreLogicsAtkEnhances = t_input.m_LogicsAtkEnhances;
			if( null != t_input.m_EnemyRestoreData )
			{
				// Each entry is copied into a new object through CopyFrom instead of keeping the
				// save's array.
				int t_length = t_input.m_EnemyRestoreData.Length;
				m_RestoreEnemyData = new SaveGameRestore.EnemyRestoreData[t_length];
				for( int i = 0;i < t_length;i++ )
				{
					m_RestoreEnemyData[i] = new SaveGameRestore.EnemyRestoreData();
					m_RestoreEnemyData[i].CopyFrom( t_input.m_EnemyRestoreData[i] );
				}
			}
			//BossRush.
			m_BossRushIndex        = t_input.m_BossRushIndex;
		}
		else
		{
			m_RestoreEnemyActive       = 0;
			m_RestoreEnemyLifeMax      = 0;
			m_RestoreEnemyLifeNow      = 0;
			m_RestoreEnemyPosX         = 0;
			m_RestoreEnemyPosY         = 0;
			m_RestoreEnemyTurn         = 0;
			m_RestoreCommandCount      = 0;
			m_RestoreEnemyAtkEnhanse   = 0;
			m_RestoreEnemyDefEnhanse   = 0;
			m_RestoreTotalBattleTurn   = 0;
			m_RestorePartyDamageCount  = 0;
			m_RestorePartyAttackCount  = 0;
			m_RestoreEnemyAtkPtns      = null;
			m_RestoreEnemyAtkParams    = null;
			m_RestoreEnemyAtkLogicGroupIndex = -1;
			m_RestoreLastTurnCenter    = false;
			m_RestoreStoreDamage       = 0;
			m_RestoreLogicsAtkEnhances = null;
			m_RestoreEnemyData         = null;
			m_BossRushIndex            = 0;
			if( null != SaveDataManager.m_GameRestore )
			{
				m_BossRushIndex            = SaveDataManager.m_GameRestore.m_BossRushIndex;
			}
		}

		{//メソッドの登録
			GameStatusManager.StatusManager _statusmgr = AppSingleton<GameStatusManager.StatusManager>.Instance;
			// A nonzero boss-rush index sends battle entry through the boss-rush restore handler.
			if( 0 < m_BossRushIndex )
			{
				_statusmgr.AddChangeGameStateHandler(GameStatusManager.GameState.GameStateBattle, 
				                                     new GameStatusManager.StatusManager.ChangeGameStateHandler(this.ChangeGameStateBattleHandler_RestoreBossRush));
			}
			else
			{
				_statusmgr.AddChangeGameStateHandler(GameStatusManager.GameState.GameStateBattle,
				                                     new GameStatusManager.StatusManager.ChangeGameStateHandler(this.ChangeGameStateBattleHandler));
			}
			

			// バトルチャレンジデータの初期化処理
			m_BattleChallengeData = new BattleChallengeData();
			m_BattleChallengeData.Init();


			// Starts from cleared skill state and zeroed turn counters.
			ProcSkill_InitSkillSuport();//大戦スキル・秘奥義のサポートを初期化するよ

			m_BossRushStep = eBossRushStep.START;
			m_BossRushTimer = 0f;
			m_BossRushChangeCamera = true;
			
			InitFade();
		}
	}

	/// <summary>
	/// FOV and fade keep updating while Active is false, so a fade that has started still
	/// completes.
	/// </summary>
	void Update()
	{
		SetCameraFOV();
		UpdateFade();
		
		if (!Active)
		{
			return;
		}

		UpdateSequence();
		UpdateHealEffect();
	}

	/// <summary>
	/// Example: after SetNextSequence(X, 0.15f) with 0.1 s frames, the first frame leaves 0.05 and
	/// returns, and the second reaches -0.05 and runs X in that same frame. A step scheduled with
	/// no delay runs on the next Update.
	/// </summary>
	private void UpdateSequence()
	{
		if( 0f < m_UpdateInterval )
		{
			m_UpdateInterval -= Time.deltaTime;
		}

		if( 0f < m_UpdateInterval )
		{
			return;
		}
		else if( null != BattleEvent )
		{
			// The handler runs every frame until it schedules something else.
			BattleEvent();
		}
		else
		{
			// Idle matches no case and does nothing.
			switch( m_BattleSeq )
			{
				case BattleSequence.StartBattle:                    Seq_StartBattle();					break;
				case BattleSequence.StartBattle_Sub1:               Seq_StartBattle_Sub1();				break;
				case BattleSequence.StartBattle_Sub2:               Seq_StartBattle_Sub2();				break;
				case BattleSequence.StartBattle_Sub3:               Seq_StartBattle_Sub3();				break;
				case BattleSequence.ChangeToClearQuestPhase:        Seq_ChangeToClearQuestPhase();		break;
				case BattleSequence.ChangeToClearQuestPhase_Sub1:   Seq_ChangeToClearQuestPhase_Sub1();	break;
				case BattleSequence.ChangeToMovePhase:              Seq_ChangeToMovePhase();			break;
				case BattleSequence.ChangeToMovePhase_Sub1:         Seq_ChangeToMovePhase_Sub1();		break;
				case BattleSequence.StartPartyAttack:               Seq_StartPartyAttack();				break;
				case BattleSequence.StartEnemyAction:               Seq_StartEnemyAction();				break;
				case BattleSequence.StartEnemyAction_Sub1:          Seq_StartEnemyAction_Sub1();		break;
				case BattleSequence.EnemyAttack:                    Seq_EnemyAttack();					break;
				case BattleSequence.CheckDeathPartyEnemy:           Seq_CheckDeathPartyEnemy();			break;
				case BattleSequence.KillEnemy:                      Seq_KillEnemy();					break;
				case BattleSequence.ReturnToPartyTurn:              Seq_ReturnToPartyTurn();			break;
				case BattleSequence.CounterAttack:                  Seq_CounterAttack();				break;
				case BattleSequence.PartyResurrection:              Seq_PartyResurrection();			break;
				case BattleSequence.WaitFinishCount:                Seq_WaitFinishCount();				break;
				case BattleSequence.DropUnitBookOnRestore:          Seq_DropUnitBookOnRestore();		break;
				case BattleSequence.DropUnitBook_To_Tuto:           Seq_DropUnitBook_To_Tuto();			break;
				case BattleSequence.WaitUnitBookDropAnimation:      Seq_WaitUnitBookDropAnimation();	break;
				case BattleSequence.UnitBookDropAnim_To_Tuto:       Seq_UnitBookDropAnim_To_Tuto();		break;
				case BattleSequence.UnitBookDropAnim_Sub1:          Seq_UnitBookDropAnim_Sub1();		break;
				case BattleSequence.ChangeToGameOverPhase:          Seq_ChangeToGameOverPhase();		break;
				case BattleSequence.ChangeToGameOverPhase_Sub1:     Seq_ChangeToGameOverPhase_Sub1();	break;
				case BattleSequence.PartyPanelAttack:               Seq_PartyPanelAttack();				break;
				case BattleSequence.WaitCutinAnimation:             Seq_WaitCutinAnimation();			break;
				case BattleSequence.ExecAllUnitAttack:              Seq_ExecAllUnitAttack();			break;
				case BattleSequence.ExecSkillAttack:                Seq_ExecSkillAttack();				break;
				case BattleSequence.ExtendedEnemyAction:            Seq_ExtendedEnemyAction();			break;
				case BattleSequence.UseActiveSkill:                 Seq_UseActiveSkill();				break;
				case BattleSequence.WaitActiveSkill:                Seq_WaitActiveSkill();				break;
				case BattleSequence.WaitActiveSkill_Sub1:           Seq_WaitActiveSkill_Sub1();			break;
				case BattleSequence.BossRush:                       Seq_BossRush();			            break;
			}
		}
	}

	// 各種演出の終端はここ
	private void LateUpdate()
	{
		// LateUpdate runs after Unity applies animations, so the shake offset sits on top of any
		// camera animation for this frame.
		if( 0 < moveLastCount || 0f < moveLastTime ){
			CameraVibration();
		}
	}

	//ここにある変数初期化関数は必ずバトルの始まりで呼ぶようにしてね
	public void InitPanelData()
	{
		// Zeroes counts and links and restores the default scale for all five classes. It is
		// called at battle entry and after every attack, so counts left from one turn never feed
		// the next turn's damage.
		for(byte i = 0 ; i < 5 ; i++)
		{
			//タッチしたポイント数
			classParam[i].AttackCnt = 0;
			//ダメージの倍率
			classParam[i].AttackScale = GlobalDefines.BattlePanelAttackDefaultScale;
			//パネルが連続している数
			classParam[i].AttackLinkCnt = 0;
		}
	}

	// カメラの振動演出
	public void StartVibration()
	{
		// Ten frames at 0.1 units.
		StartVibration( 10, 0.1f );
	}
	/// <summary>
	/// Frame-based shake. It is ignored while another shake is in progress, so requests neither
	/// stack nor move basePos.
	/// </summary>
	public void StartVibration( int  num,  float power )
	{
		if( 0 == moveLastCount && moveLastTime <= 0f )
		{
			moveLastCount   = num;
			basePos         = Camera.main.transform.position;
			VibrationPower = power;
		}
	}
	/// <summary>
	/// Time-based shake in seconds, with the same no-overlap rule.
	/// </summary>
	public void StartVibration( float time, float power )
	{
		if( 0 == moveLastCount && moveLastTime <= 0f )
		{
			moveLastTime     = time;
			basePos         = Camera.main.transform.position;
			VibrationPower   = power;
		}
	}
	/// <summary>
	/// Each call offsets the camera randomly within ±VibrationPower on x and y and uses up one
	/// frame and deltaTime. When both run out, the camera snaps back to basePos.
	/// </summary>
	private void CameraVibration()
	{
		Vector3 pos;
		// While a camera animation plays, the base follows it every frame, so the shake is
		// relative to the animated position.
		if( Camera.main.animation.isPlaying ){
			basePos = Camera.main.transform.position;
			pos     = basePos;
		}else{
			pos = basePos;
		}

		pos.x += UnityEngine.Random.Range(-VibrationPower,VibrationPower);
		pos.y += UnityEngine.Random.Range(-VibrationPower,VibrationPower);

		Camera.main.transform.position = pos;

		if( 0 < moveLastCount ){ --moveLastCount; }
		if( 0f < moveLastTime ){ moveLastTime -= Time.deltaTime; }
		
		//揺らす前の位置情報に戻す
		if( 0 == moveLastCount && moveLastTime <= 0f )
		{
			// Both counters are set to exact zero, so IsCameraVibration and StartVibration see the
			// shake as over.
			Camera.main.transform.position = basePos;
			moveLastCount                  = 0;
			moveLastTime                   = 0f;
		}
	}
	/// <summary>
	/// True while any frames or seconds of shake remain.
	/// </summary>
	public bool IsCameraVibration()
	{
		if( 0 == moveLastCount && moveLastTime <= 0f ){
			return false;
		}
		return true;
	}
	/// <summary>
	/// Widens the view on tall screens. For a 1080×1920 portrait screen the ratio is about 1.78,
	/// which gives a FOV near 53.3. At a ratio of 1.5 or less the FOV is left as it is.
	/// </summary>
	public void SetCameraFOV()
	{
		float ScreenWidth = (float)Screen.width;
		float ScreenHeight = (float)Screen.height;

		float ScreenFormat = ScreenHeight / ScreenWidth;

		if( ScreenFormat > 1.5f)
		{
			Camera.main.fieldOfView = 30f * ScreenFormat;
		}
	}

	//---------------------------------------------------------------------
	// バトル状態へのステータス変更ハンドラ
	//---------------------------------------------------------------------
	private void ChangeGameStateBattleHandler( GameStatusManager.GameState oldState )
	{
		// Runs when the game enters the battle state. Coming from Continue keeps the existing
		// enemy and UI. Coming from Battle, which is how boss rush re-enters, does the setup but
		// does not restart the sequence, because Seq_BossRush schedules StartBattle itself.
		bool _bRestoreMode  = GameStatusManager.GameState.GameStateContinue == oldState;
		bool _isSameState = GameStatusManager.GameState.GameStateBattle == oldState;

		// Per-battle flags reset before any setup reads them.
		ActionFlg = false;
		m_SkipTurnCountDown = false;
		m_IsRunningShuffleAttack = false;
		NextBattleEventOnActiveSkill = BattleSequence.Idle;

		// True tells the party setup that this is a restore.
		Party.InitOnStartBattle(oldState == GameStatusManager.GameState.GameStateContinue);
		Singleton<SelectPanelManager>.Instance.DisableSelect();

		if(!_bRestoreMode)
		{
			CreateEnemy();
		}
		
		ResetIgnoreComboCount();
		
		// Must come after CreateEnemy, since the life-bar template is picked from the target's
		// LifeBarLength.
		if(!_bRestoreMode)
		{
			//ゲーム開始した当初に初期化する変数群
			SetupBattleUISet();
		}
		
		// Resets the action count, applies any pending restore, and takes the AUTO_ARCANE sample.
		SetEnemy();
		
		UpdateEnemyLifeBar();
		
		// Also clears the thrust-delay guard and the counter flag before the battle starts.
		ProcSkill_BeforeCheckDeath();

		InitPanelData();

		// Boss-rush re-entry stops here with everything set up.
		if( _isSameState )
		{
			return;
		}
		
		SetNextSequence(BattleSequence.StartBattle, 0f);

		//==============================================================================
		// ここからレストア専用処理.
		//==============================================================================
		m_RestoreBossKill = false;
		// Reads the save object without a null check, so this path expects one. A save that
		// already marks the quest cleared hides the enemy and skips the fight: with a pending book
		// drop it goes to the restore drop step, otherwise straight to the clear phase.
		if( SaveDataManager.m_GameRestore.m_ClearFlg )
		{
			m_RestoreBossKill = true;
			m_targetEnemy.gameObject.SetActiveRecursively( false );

			if( SaveDataManager.m_GameRestore.m_DropEvent )
			{
				SetNextSequence( BattleSequence.DropUnitBookOnRestore, 0f );
			}
			else
			{
				SetNextSequence( BattleSequence.ChangeToClearQuestPhase, 0f );
			}
		}
	}

	private void ChangeGameStateBattleHandler_RestoreBossRush( GameStatusManager.GameState oldState )
	{
		// Continue still goes through the normal handler. Any other entry rebuilds the current
		// boss from bossList[m_BossRushIndex] off screen and resumes at START_RESTORE, which waits
		// BattleStartMotionTime before the normal boss-rush steps.
		if( GameStatusManager.GameState.GameStateContinue == oldState )
		{
			ChangeGameStateBattleHandler(GameStatusManager.GameState.GameStateContinue);
			return;
		}

		// Input stays off through the restored boss intro.
		Singleton<SelectPanelManager>.Instance.DisableSelect();

		if( SaveDataManager.m_GameRestore.m_ClearFlg )
		{
			SetNextSequence( BattleSequence.ChangeToClearQuestPhase, 0f );
			return;
		}

		EnemyManager  _enemymgr = Singleton<EnemyManager>.Instance;
		LevelCell  _currentCell = Singleton<LevelCellManager>.Instance.CurrentLevelCell;
		MasterDataRTD.EnemyArrange _arrange = ClientData.m_EnemyArrange.bossList[m_BossRushIndex];
		Enemy  _enemy = _enemymgr.AddBoss(_arrange.enemy_id, _arrange,
		                                  _currentCell.IndexX, _currentCell.IndexY, POS_SCREEN_OUT);
		_enemymgr.SetCurrentEnemy(_enemy);
		m_targetEnemy = _enemy;
		SetupBossRush_Units(m_targetEnemy, false, false);
		PlayPartyAnim(MotionAssign.MotionLabel.RUN);
		// In a BOSS_RESTRESSNESS quest the event is run here, because the enemy-setting step skips
		// it while boss rush is enabled.
		bool m_RestoreBossKill = ClientData.CheckQuestEventFlag(GlobalDefines.E_QUEST_EVENT_TYPE.BOSS_RESTRESSNESS);
		if( m_RestoreBossKill )
		{
			Singleton<RestlessnessManager>.Instance.ExecEvent();
		}

		//==============================================================================
		// ここからレストア専用処理.
		//==============================================================================
		BossRushInit();
		// The party's run animation lasts this long before START_RESTORE switches the party to the
		// wait motion.
		m_BossRushTimer = GlobalDefines.BattleStartMotionTime;
		m_BossRushStep = eBossRushStep.START_RESTORE;
		SetNextSequence(BattleSequence.BossRush, 0f);
	}

	//---------------------------------------------------------------------
	// エネミー生成と戦闘開始処理.
	//---------------------------------------------------------------------
	private void Seq_StartBattle()
	{
		// Entrance animations come first. Then enemy setting runs, which may replace
		// m_targetEnemy, so the tutorial receives the enemy only after it.
		Proc_StartBattle_BeginProduction();
		Proc_StartBattle_EnemySetting();

		//[ISM] 敵取得後に呼ぶ
		if(null != Singleton<TutorialManager>.Instance)
		{
			Singleton<TutorialManager>.Instance.SetEnemyState( m_targetEnemy );
		}

		// Boss rush has already played its entrance behind the fade, so no wait is needed.
		float _waitTime = GlobalDefines.BattleStartMotionTime;
		if( 0 < m_BossRushIndex )
		{
			_waitTime = 0f;
		}
		SetNextSequence(BattleSequence.StartBattle_Sub1, _waitTime);
	}

	/// <summary>
	/// Shows the battle UI, except for ARNOLD-type enemies. A party already at zero life goes
	/// straight to game over.
	/// </summary>
	private void Seq_StartBattle_Sub1()
	{
		PlayPartyAnim(MotionAssign.MotionLabel.WAIT);

        if( m_targetEnemy.Type != (int)Enemy.EnemyType.ARNOLD )
        {
			SetActiveBattleUI( true );
			UpdateTurnCounterSprite();
			Singleton<UIStatusManager>.Instance.SetUIEnable(true);
			Singleton<UIStatusManager>.Instance.CheckPlayerUI = true;
			Singleton<UIStatusManager>.Instance.CheckEnemyUI = true;
		}
		
		// A restore can start a battle with an empty life bar.
		if( Party.Life <= 0 )
		{
			SetNextSequence( BattleSequence.ChangeToGameOverPhase, 0f );
		}
		else
		{
			float _delayTime = 0.15f;
			SetNextSequence( BattleSequence.StartBattle_Sub2, _delayTime );
		}
	}

	/// <summary>
	/// Sets up the enemy for its first turn and decides who acts first.
	/// </summary>
	private void Seq_StartBattle_Sub2()
	{
		//==============================================================================
		// バトルスキルのUI表示
		//==============================================================================
		SetBattleSetUpSkillUI();

		// 敵の初期化処理
		if( m_RestoreFlag )
		{
			m_targetEnemy.ExecOnBattleRestore();
		}
		else
		{
			m_targetEnemy.ExecOnBattleStart();
		}
		//  先制攻撃(1ターン目はすべて自分が攻撃できる）
		if( m_targetEnemy.CheckMiscFlagBit( Enemy.MiscFlagBit.FIRST_ACTION ) && 0 == TotalBattleTurn )
		{
			// A FIRST_ACTION enemy on turn 0 gets its action count set to 0 so it acts at once,
			// and the party's quick blast and pending thrust delay are cancelled.
			m_PartyFirstAttack = false;
			targetEnemy.SetActionCnt( 0 );
			m_DelayEnemyTurnByThrust = false;
		}
		//あくまでも通過点番兵の場合ここでストップ
		if ( ( byte )Enemy.EnemyType.ARNOLD == m_targetEnemy.Type )
		{
			// ARNOLD-type enemies only run past. After 1.9 s, Sub3 kills them without a fight.
			m_targetEnemy.CharacterAnimation( MotionAssign.MotionLabel.RUN );
			float _waitTime = 1.9f;
			SetNextSequence( BattleSequence.StartBattle_Sub3, _waitTime );
		}
		//チュートリアル・先制攻撃はない
		else if ( targetEnemy.IsRemainActionCnt() )
		{
			// The party acts first: the quick blast if it was rolled, else the tutorial's scripted
			// turn, else normal input, which is left disabled while a delayed attack is pending.
			if( m_PartyFirstAttack )
			{
				ProcSkill_ExecFirstAttack();
			}
			else if(null != Singleton<TutorialManager>.Instance)
			{
				Singleton<TutorialManager>.Instance.TutorialEvent_Battle();
			}
			else
			{
				if( DelayAttack == false)
				{
					Singleton<SelectPanelManager>.Instance.EnableSelect();
				}
				SetNextSequence( BattleSequence.PartyPanelAttack, 0f );
			}
		}
		else
		{
			// Called directly, so the enemy action starts in this same frame.
			Seq_StartEnemyAction();
		}
	}

	private void Seq_StartBattle_Sub3()
	{
		// The turn-end check is scheduled before the kill, so it runs next frame, sees a dead
		// enemy and moves to KillEnemy.
		SetNextSequence( BattleSequence.CheckDeathPartyEnemy, 0f );
		KillEnemyInCurrentCell();
	}

	//==============================================================================
	// Seq_StartBattle関連の独自関数
	//==============================================================================
    // ユニットとエネミーの演出再生
	private void Proc_StartBattle_BeginProduction()
	{
        // Boss-performance enemies get the "toBoss" entrance for the units in the range starting
        // at 1. In boss rush the entrance was already played behind the fade, so both branches
        // skip it.
        if( true == m_targetEnemy.IsBossPerformance() )
        {
            // ボスパフォーマンス再生
			if( false == EnableBossRush() )
			{
				string anim_name = "toBoss" ;
				if (IsLastBattle()) anim_name = "toLast" ; //4期魔王
	            Party.ForEachUnit( 1, Party.PartyUnit.Length, (Character unit) =>
	            {
	                AnimationClip clip = unit.animation.GetClip( anim_name );

					unit.animation.clip = clip;
					unit.animation.Play();
					unit.PlayAnimation( MotionAssign.MotionLabel.RUN );
					unit.SetVisible( true );
	            });
	            m_targetEnemy.CharacterAnimation( MotionAssign.MotionLabel.RUN, MotionAssign.MotionLabel.WAIT );
			}
        }
        else // 先制戦、通常戦
        {
			if( false == EnableBossRush() )
			{
				// Normal battles play "toBattle" for every unit, or "toLast" for the last-battle
				// bosses, and start the matching camera clip.
				string anim_name = "toBattle";
				if (IsLastBattle()) { anim_name = "toLast"; Debug.LogError(">Play UnitAnim LastBattle."); }  //4期魔王判定
				Party.ForEachUnit( ( Character unit ) =>
				{
					AnimationClip clip = unit.animation.GetClip( anim_name );

					unit.animation.clip = clip;
					unit.animation.Play();
					unit.PlayAnimation( MotionAssign.MotionLabel.RUN );
					unit.SetVisible( true );
				});

				//パーティ戦闘開始演出
				string strAnimationName = "Cam_Anim_toBattle";
				int questMap = ClientData.m_SelectedQuest.PT_NUM;
				switch(questMap){
				case 6: //13期背景
					strAnimationName += "_6";//６はツールのMap割り振りの意味で13期背景。
					break;
				}
				if (IsLastBattle()) strAnimationName = "Cam_Anim_toLastboss_6" ; //4期魔王
				Camera.main.animation.Play( strAnimationName );
				// Stored so IsChangeCameraAnim can tell whether the next boss needs a different
				// camera.
				m_BossRushCameraAnimName = strAnimationName;
			}
        }
	}

    // エネミーセッティング
	private void Proc_StartBattle_EnemySetting()
	{
		// GetEnemies returns a one-element array, so this loop handles just the target. When the
		// loop is done, m_targetEnemy is read again from EnemyManager, replacing whatever was set
		// inside.
		Enemy []    _enemyList  = GetEnemies();
		int         _length     = _enemyList.Length;
		List<Enemy> _aliveList  = new List<Enemy>();
		for( int i = 0; i < _length; ++i )
		{
			Enemy _enemy = _enemyList[i];
			if( null == _enemy )
			{
				continue;
			}

			// bGone marks enemies that play the gene effect at the end of the loop. DvG non-boss
			// enemies change body and get it.
			bool bGone = false;
			if( Singleton<GameManager>.Instance.questSytemType == GlobalDefines.E_QUEST_SYSTEM_TYPE.DvG && _enemy.IsBoss == false )
			{
				_enemy.ChangeEnemyBody();
				bGone = true;
			}

			if( false == EnableBossRush() )
			{
			if( _enemy.m_EnemyData.IsUnitEnemy() )
			{
				// Outside boss rush, unit enemies with a nonzero book colour turn into books.
				// Non-boss books and unit towers play the gene effect.
				int bookType = ConvertServerToClient.UnitEnemySymbolToBookColor( _enemy.m_EnemyData.Enemy_Symbol );
				bGone = false;
				if( 0 != bookType )
				{
					_enemy = Singleton<EnemyManager>.Instance.ChangeUnitEnemy( _enemy, _enemy.gameObject.transform.position );//登場時に本になる敵を本に変化させる
					if( false == _enemy.IsBoss || 
					    (int)Enemy.EnemyType.UNITTOWER == _enemy.Type )
					{
						bGone = true;
					}
				}
				else
				{
					// Unit enemies without a book colour: a boss is changed in place, while others
					// get the entrance clip loaded under the name "toBattle".
					if( _enemy.IsBoss )
					{
						_enemy = Singleton<EnemyManager>.Instance.ChangeUnitEnemy( _enemy, _enemy.gameObject.transform.position );
					}
					else
					{
					//先制攻撃用の専ブレ攻撃モーションセット
					string strUnitEnemyAnimName = this.UNIT_ENEMY_TOB;
					int questMap = ClientData.m_SelectedQuest.PT_NUM;
					switch(questMap){
					case 6: //13期背景
						strUnitEnemyAnimName = this.UNIT_ENEMY_TOB + "_6";//６はツールのMap割り振りの意味で13期背景。
						break;
					}
					AnimationClip clip = AssetLoader.Load(GlobalDefines.DIR_ANIM_PATH + strUnitEnemyAnimName) as AnimationClip;
					_enemy.animation.AddClip(clip, "toBattle");
					_enemy.animation.clip = clip;
					_enemy.animation.cullingType = AnimationCullingType.AlwaysAnimate;
				}
				}
				
				// During a restore, the saved data at this loop index is applied to the enemy.
				if( SaveDataManager.CheckGameRestoreActive() )
				{
					SaveGameRestore.EnemyRestoreData t_enemyRestoreData = null;
					if( null != m_RestoreEnemyData && i<m_RestoreEnemyData.Length )
					{
						t_enemyRestoreData = m_RestoreEnemyData[i];
						RestoreEnemyParam( _enemy, t_enemyRestoreData );
					}
				}
				m_targetEnemy = _enemy;
				SetupBattleUISet_AfterChangeUnitEnemy();

				// Both kinds of unit enemy end up with a clip named "toBattle" to play here.
				_enemy.animation.Play( "toBattle" );
			}
			else if( null != _enemy.animation.clip )
			{
				//13期背景用のストーリーモードのボス演出。
				string strBossAnimationPath = GlobalDefines.DIR_ANIM_PATH;
				// Other enemies with a clip reload it with "_6" added when PT_NUM is 6. When the
				// load returns null, the current clip is kept.
				int questMap = ClientData.m_SelectedQuest.PT_NUM;
				switch(questMap){
				case 6: //13期背景
					strBossAnimationPath +=  _enemy.animation.clip.name + "_6";//６はツールのMap割り振りの意味で13期背景。
					break;
				default://基本該当なし
					strBossAnimationPath +=  _enemy.animation.clip.name;
					break;
				}
				AnimationClip bossClip = AssetLoader.Load<AnimationClip>( strBossAnimationPath );//ロード
				if( bossClip != null )
				{
					// Every clip is removed before the loaded one is added, so the enemy's
					// animation holds just that clip.
					_enemy.animation.clip = null;
					foreach ( AnimationState state in _enemy.animation ) {
						_enemy.animation.RemoveClip(state.name);
					}
					_enemy.animation.clip = bossClip;
					_enemy.animation.AddClip( bossClip, bossClip.name );
					_enemy.animation.Play( bossClip.name );
				}
			}
			}

			// The effect object is stored on the enemy.
			if( bGone )
			{
				_enemy.m_TransGeneEffect = Singleton<ParticleManager>.Instance.PlayEffect_GeneUnit( _enemy.transform.position );
			}

			_aliveList.Add( _enemy );
		}
		m_targetEnemy   = Singleton<EnemyManager>.Instance.GetCurrentEnemy();
		m_currentEnemies= new Enemy[]{ m_targetEnemy };
		m_enemyNum      = 1;


		//==============================================================================
		// ボス戦開始時のQuestUI表示 と BGM再生
		//==============================================================================
		{
			// Outside boss rush, a boss in a BOSS_RESTRESSNESS quest starts the event here. The
			// restore handler covers the boss-rush case.
			bool isQuestEventRTD = ClientData.CheckQuestEventFlag(GlobalDefines.E_QUEST_EVENT_TYPE.BOSS_RESTRESSNESS);
			if( m_targetEnemy.IsBoss )
			{
				if( isQuestEventRTD && !EnableBossRush() )
				{
					Singleton<RestlessnessManager>.Instance.ExecEvent();
				}
			}
			Singleton<CommentManager>.Instance.Action_BattleStart();
		}
	}

	//---------------------------------------------------------------------
	// クエスト再入場したら本を入手していた場合の処理.
	//---------------------------------------------------------------------
	private void Seq_DropUnitBookOnRestore()
	{
		// After a restore into a battle whose drop was already taken: a boss goes on to clear and
		// other enemies to the move phase. With more than five books, the dialog opens and Active
		// is set false, which stops the sequence until something sets it true again.
		if( null != m_targetEnemy )
		{
			if( m_targetEnemy.IsBoss )
			{
				SetNextSequence( BattleSequence.ChangeToClearQuestPhase, 0f );
				if( 5 < Singleton<DropManager>.Instance.BookCount )
				{
					Active = false;
					Singleton<DropManager>.Instance.OpenDialog();
				}
			}
			else
			{
				// 移動フェイズに移行する
				SetNextSequence( BattleSequence.ChangeToMovePhase, 0f );
				if( 5 < Singleton<DropManager>.Instance.BookCount )
				{
					Active = false;
					Singleton<DropManager>.Instance.OpenDialog();
				}
			}
		}
	}

	//---------------------------------------------------------------------
	// クリアフェイズへの移行。
	//---------------------------------------------------------------------
	private void Seq_ChangeToClearQuestPhase()
	{
		// Waits, returning each frame, while the get-unit banner is still playing.
		if(	null != GetUnitSprite                    && 
			null != GetUnitSprite.animation          && 
			GetUnitSprite.animation.isPlaying == true   ){ return; }

		//==============================================================================
		// キャンセル出来ないようにフラグをleaveにしておく
		//==============================================================================
		if ( ClientData.IsTutorialQuest() == false )
		{
			// The clear flag is saved before the effects play, so a restore after this point takes
			// the cleared-quest path in the battle handler.
			SaveDataManager.m_GameRestore.m_ClearFlg = true;
			SaveDataManager.SaveFuncGameRestore( false );
		}

		//==============================================================================
		// 演出実行
		//==============================================================================
		PlayPartyAnim(MotionAssign.MotionLabel.SKILL, MotionAssign.MotionLabel.WAIT);
		Singleton<QuestUIManager>.Instance.PlayClearQuest();
		Singleton<QuestUIManager>.Instance.PlayClearEffect();
		bool m_questEventType = ClientData.CheckQuestEventFlag(GlobalDefines.E_QUEST_EVENT_TYPE.BOSS_RESTRESSNESS);
		// A BOSS_RESTRESSNESS quest plays no clear jingle here, unless this is a restore of a
		// quest already cleared.
		if( m_questEventType == false || m_RestoreBossKill ){
			Singleton<SoundManager>.Instance.PlayJingle( SoundManager.BGMID.BGMIDStageClear );
		}
		float _delayTime = 1f;
		SetNextSequence( BattleSequence.ChangeToClearQuestPhase_Sub1, _delayTime );
	}
	
	/// <summary>
	/// After the 1 s delay: tips open, the game state becomes GameClear, and the battle sequence
	/// stops.
	/// </summary>
	private void Seq_ChangeToClearQuestPhase_Sub1()
	{
		this.Tips.Open();
		AppSingleton<GameStatusManager.StatusManager>.Instance.CurrentGameState = GameStatusManager.GameState.GameStateGameClear;
		SetEmptySequence();
	}

	//---------------------------------------------------------------------
	// ダンジョンフェイズへの移行(逃走画面)。
	//---------------------------------------------------------------------
	//移動フェイズへの移行
	private void Seq_ChangeToMovePhase()
	{

		// Camera clip for the escape, with the "_6" variant when PT_NUM is 6.
		int questMap = ClientData.m_SelectedQuest.PT_NUM;
		switch(questMap){
		case 6: //13期背景
			Camera.main.animation.Play( "Cam_Anim_toMove_6" );//６はツールのMap割り振りの意味で13期背景。
			break;
		default : //基本該当なし
			Camera.main.animation.Play( "Cam_Anim_toMove" );
			break;
		}
		
		// Units in the range starting at 1 play the jump motion, and every unit plays "toMove".
		// Then the game state returns to the field.
		int s = 1;
		int e = Party.PartyUnit.Length;
		Party.ForEachUnit( s, e, ( Character unit ) =>
		{
			//逃走演出を再生する
			unit.PlayAnimation( MotionAssign.MotionLabel.JUMP );
		});
		
		Party.ForEachUnit( ( Character unit ) => 
		{
			unit.animation.Play( "toMove" );
		});
		
		AppSingleton<GameStatusManager.StatusManager>.Instance.CurrentGameState = GameStatusManager.GameState.GameStateField;
		
		SetNextSequence(BattleSequence.ChangeToMovePhase_Sub1);
	}
	
	private void Seq_ChangeToMovePhase_Sub1()
	{
		//LeaderUnitがアニメーション を再生中は下の処理をやらない
		if( Party.PartyUnit[0].animation.isPlaying == false )
		{
			// Runs once the leader's animation has finished. The other units are parked at (-10,
			// 0, 100), stopped and hidden.
			SetEmptySequence();
			
			int s = 1;
			int e = Party.PartyUnit.Length;
			Party.ForEachUnit( s, e, ( Character unit ) =>
			{
				//１～２キャラを見えないようにして、撤退モーションを終わらせる
				unit.transform.position = new Vector3( -10, 0, 100 );
				unit.AnimeControl.animation.Stop();
				unit.SetVisible( false );
			});
		}
	}

	//---------------------------------------------------------------------
	// ターン終了.
	//---------------------------------------------------------------------
	private void Seq_CheckDeathPartyEnemy()
	{
		// Turn-end check reached after party attacks, enemy attacks, extended phases and active
		// skills. It refreshes the bar, ends the combo, runs the turn-end skill hooks and
		// counters, then picks the outcome.
		UpdateEnemyLifeBar();

		if ( Combo.isActive )
		{
			m_Combo.End();
		}

		// Runs the thrust delay unless the extended phase already applied it.
		ProcSkill_BeforeCheckDeath();

		if ((int)Enemy.EnemyType.ARNOLD != m_targetEnemy.Type)
		{
			UpdateTurnCounter();
		}
		Singleton<PanelSkillManager>.Instance.ExecOnPartyTurnEnd();
		
		m_IsRunningShuffleAttack = false;
		
		bool _deadEnemy = IsDeadEnemy();
		if ( _deadEnemy )
		{
			// A boss pauses 1.2 s before the kill step, other enemies none.
			float _delayTime = ( !m_targetEnemy.IsBoss) ? 0f : 1.2f;
			SetNextSequence( BattleSequence.KillEnemy, _delayTime );
		}
		else if ( 0 >= Party.Life )
		{
			// A stored resurrection revives the party after 0.7 s. Without one, the game is saved
			// and game over is reported, then game over starts in this frame.
			if ( ProcSkill_CheckOnPartyDied() )
			{
				float _delayTime = 0.7f;
				SetNextSequence( BattleSequence.PartyResurrection, _delayTime );
			}
			else
			{
				SaveDataManager.SaveFuncGameRestore( false );  // クエスト中データセーブ(ゲームオーバー)
				StartCoroutine( Singleton<ComManager>.Instance.NotifyGameoverRetire( 0 ));
				Seq_ChangeToGameOverPhase();
			}
		}
		else
		{
			// ラストターンでアタック演出をしているスキルへ向けて
			// エネミーの攻撃ロジックへデメリットを教えるイベント
			m_targetEnemy.CheckAttackLogicTriggerLifeReduce();

			// Both alive: an enemy with no actions left attacks at once; otherwise the tutorial or
			// the party's turn follows. The turn counter and the enemy's last-phase hook still run
			// below in this same call.
			if(targetEnemy != null && targetEnemy.IsRemainActionCnt() == false)
			{
				Seq_StartEnemyAction();
			}
			else if(null != Singleton<TutorialManager>.Instance)
			{
				SetNextSequence( new BattleHandler(Singleton<TutorialManager>.Instance.TutorialEvent_Battle), 0f);
			}
			else
			{
				SetNextSequence( BattleSequence.ReturnToPartyTurn, 0f );
			}

			AddBattleTurn();

			if (null != targetEnemy)
				targetEnemy.ExecTurnLastPhase();
		}		
	}

	//---------------------------------------------------------------------
	// エネミー死亡.
	//---------------------------------------------------------------------
	private void Seq_KillEnemy()
	{
		// Rewards first, then the drop, which decides the next step.
		Proc_ResultOnKillEnemy();
		Proc_DropUnitBookOnKillEnemy();
	}

	//---------------------------------------------------------------------
	// パーティ自動復活.
	//---------------------------------------------------------------------
	private void Seq_PartyResurrection()
	{
		// Heals and consumes the resurrection, then hands control back to the party.
		ProcSkill_ExecOnPartyDied();

		SetNextSequence( BattleSequence.ReturnToPartyTurn, 0f );
	}

	private void Seq_ReturnToPartyTurn()
	{
		// [HACK]
		// ここにはDelegateを呼ぶ現状のはてなマーク変更を扱うメソッドを呼ぶ
		Singleton<CommentManager>.Instance.Action_BattlePhase();
		// Ends the party's heal offset before the new turn starts.
		Party.ResetHealOffset();

        // A pending delayed attack replaces the turn with an automatic one-hit attack on every
        // unit, with input kept disabled.
        if( true == DelayAttack )
		{
            Singleton<SelectPanelManager>.Instance.DisableSelect();
			Proc_StartAllUnitAttack( 1, SkillPanel.UI_TEXT.DELAY_ATTACK );

			DelayAttack = false;
		}
		else
		{
			Singleton<SelectPanelManager>.Instance.EnableSelect();
			SetNextSequence( BattleSequence.PartyPanelAttack, 0f );
		}
	}

	//==============================================================================
	// Seq_CheckDeathPartyEnemy関連の独自関数
	//==============================================================================
	// エネミー死亡 処理
	private void Proc_ResultOnKillEnemy()
	{
		// Gives the rewards for the defeated target. Money is scaled by the DROP_MONEYUP
		// percentage with integer division, so Gold 200 at 150 gives 300. The matching entry in
		// ClientData.m_LastGetEnemyInfo then supplies event points, attribute exp and unit exp.
		Singleton<SelectPanelManager>.Instance.DisableSelect();

		if (null != m_BattleChallengeData.m_ChallengeData)
		{
			m_BattleChallengeData.m_ChallengeData.Add_KnockDown_EnemyCount();
		}

		SetActiveBattleUI( false );
		m_targetEnemy.GetSoul();

		//---------- 金額加算

		if (PassiveSkillManager.FindPartySkill(PassiveSkillManager.PassiveSkillType.DROP_MONEYUP))
		{
			int addMoneyPer = PassiveSkillManager.GetNonOverRapPartySkill(PassiveSkillManager.PassiveSkillType.DROP_MONEYUP, PassiveSkillManager.PassiveSkillParam.PS_Param_num);
			PlayerData.AddMoney(m_targetEnemy.Gold * addMoneyPer / 100);
		}
		else
		{
			PlayerData.AddMoney(m_targetEnemy.Gold);
		}


		// 戦闘結果のエネミー情報を取得する.
		CommunicationRTD.EnemyInfo	_lastGetEnemyInfo = null;
		// A boss is matched to the first boss entry with the same set id.
		if( m_targetEnemy.IsBoss )
		{
			if( null != ClientData.m_LastGetEnemyInfo )
			{
				for( int i = 0;i < ClientData.m_LastGetEnemyInfo.Length;i++ )
				{
					CommunicationRTD.EnemyInfo _getEnemyInfo = ClientData.m_LastGetEnemyInfo[i];
					// 敵のボスフラグ
					if( !_getEnemyInfo.IsBoss() )
					{
						continue;
					}
					// 敵の種別
					if( m_targetEnemy.GetSetID() != _getEnemyInfo.enemy_id )
					{
						continue;
					}

					// ここに通ったらボス.
					_lastGetEnemyInfo = _getEnemyInfo;
					break;
				}
			}
		}
		else if( m_targetEnemy.IsDeath )
		{
			// A death enemy takes the m_DeathDropCount-th death entry. With a count of 2, the
			// first death entry counts down to 1 and is skipped, and the second reaches 0 and is
			// used. Counts of 0 or 1 take the first one.
			if( 0 <= ClientData.m_DeathDropCount )
			{
				int _dropCountDown = ClientData.m_DeathDropCount;
				for( int i = 0;i < ClientData.m_LastGetEnemyInfo.Length;i++ )
				{
					CommunicationRTD.EnemyInfo _getEnemyInfo = ClientData.m_LastGetEnemyInfo[i];
					// 死神のフラグ
					if( !_getEnemyInfo.IsDeath() )
					{
						continue;
					}
					--_dropCountDown;
					if( 0 < _dropCountDown )
					{
						continue;
					}
					
					// ここに通ったら死神.
					_lastGetEnemyInfo = _getEnemyInfo;
					break;
				}
			}
		}
		else
		{
			// Other enemies are matched by cell position, skipping boss and death entries.
			for( int i = 0;i < ClientData.m_LastGetEnemyInfo.Length;i++ )
			{
				CommunicationRTD.EnemyInfo _getEnemyInfo = ClientData.m_LastGetEnemyInfo[i];
				// 敵のフラグ
				if( _getEnemyInfo.IsBoss() || _getEnemyInfo.IsDeath() )
				{
					continue;
				}
				// 敵の場所
				if( m_targetEnemy.CellIndexX != _getEnemyInfo.x ||
				    m_targetEnemy.CellIndexY != _getEnemyInfo.y )
				{
					continue;
				}

				_lastGetEnemyInfo = _getEnemyInfo;
				break;
			}
		}

		// 戦闘結果加算・反映処理
		if( null != _lastGetEnemyInfo )
		{
			//---------- イベントポイント加算

			if (ClientData.m_SelectedQuest.sp_event_id != 0)
			{
				PlayerData.AddEventPoint(_lastGetEnemyInfo.sp_event_point);
			}


			//---------- 属性経験値加算

			PlayerData.AddAttributeExp( (byte)ConvertServerToClient.ConvertAttribute( m_targetEnemy.Attribute ),
			                            _lastGetEnemyInfo.add_attribute_exp );
			Party.AddAttributeExp     ( (byte)ConvertServerToClient.ConvertAttribute( m_targetEnemy.Attribute ),
			                            _lastGetEnemyInfo.add_attribute_exp );



			//---------- UI表示

			// ユニット経験値表示
			if( 0 < _lastGetEnemyInfo.unit_exp )
			{
				Vector3 t_addUnitExpPos              = GetUnitExpPos.position;
				bool    t_isCenter                   = false;
				// With no unit drop, the exp counter is centred.
				if( _lastGetEnemyInfo.drop_unit_id == 0 )
				{
					t_isCenter = true;
				}
				UIExpCounter                t_exp    = UICounterFactory.ExpCreate( _lastGetEnemyInfo.unit_exp, t_addUnitExpPos, t_isCenter, UIExpCounter.E_TYPE.MAX , false);
				t_exp.SetColor( GlobalDefines.GetExpColor );
				PlayerData.AddUnitExp( _lastGetEnemyInfo.unit_exp );
			}
		}

		// Kill hooks run before skill state is cleared for the next battle. The turn counter is
		// then closed and the difference counter hidden.
		ProcSkill_ExecOnKillEnemy();
		
		ProcSkill_InitSkillSuport();
		Singleton<UIStatusManager>.Instance.InitUI();
		EndTurnCounter();
		SetPanelDifferCounterTurn( 0 );
	}

	/// <summary>
	/// Decides what follows a kill. A boss in a multi-boss arrangement moves m_BossRushIndex
	/// forward and stores it in the save. Without a drop, the next step is the tutorial, the next
	/// boss, clear or the move phase, and the enemy is released. With a drop, a boss drop outside
	/// the tutorial records the book event, and possibly the clear, in the save before the drop
	/// animation is awaited.
	/// </summary>
	private void  Proc_DropUnitBookOnKillEnemy()
	{
		Singleton<CommentManager>.Instance.Action_BattleFinish();

		GameObject  _drop   = Singleton<DropManager>.Instance.GetDropUnit( m_targetEnemy );
		bool        _isBoss = m_targetEnemy.IsBoss;

		m_Drop_UnitBook = _drop;
		m_Drop_IsBoss   = _isBoss;
		
		// The index moves before CheckBossRushNext runs. With three bosses, the first kill makes
		// the index 1 and the check passes. After the third kill the index is 3 and the check
		// fails, so the quest clears.
		if( _isBoss && 1 < ClientData.m_EnemyArrange.bossList.Count )
		{
			++m_BossRushIndex;
			SaveDataManager.m_GameRestore.m_BossRushIndex = m_BossRushIndex;
		}

	    if (_drop == null) 
	    {
			if( _isBoss )
			{
				if( null != Singleton<TutorialManager>.Instance )
				{
					Debug.LogWarning( ">Boss Beat." );
					SetNextSequence(BattleSequence.DropUnitBook_To_Tuto, 0f);
				}
				else if( CheckBossRushNext() )
				{
					BossRushInit();
					SetNextSequence(BattleSequence.BossRush, 0f);
				}
	            else
	            {
					SetNextSequence(BattleSequence.ChangeToClearQuestPhase, 0f);
				}

				// The boss is deleted after its next step is chosen, and ClearEnemy follows for
				// every kind of enemy.
				Singleton<EnemyManager>.Instance.DeleteBoss( m_targetEnemy );
			}
			else
			{
				SetNextSequence(BattleSequence.ChangeToMovePhase, 0f);
			}
			
			ClearEnemy();
		}
		else
		{
			//==============================================================================
			// ドロップしていたらここに
			//  (本ボスを各クエストで一度しか倒せない仕様なのでドロップ時にボスを死亡扱いに設定。セーブも行っておく)
			//==============================================================================
			if ( ClientData.IsTutorialQuest() == false )
			{
				if( _isBoss )
				{
					// The boss is released at once, which is why m_Drop_IsBoss was kept. A save
					// taken now restores into the drop step instead of the boss fight.
					SaveDataManager.m_GameRestore.m_DropEvent = true;	// クエストセーブの本必須取得済みフラグ
					Singleton<EnemyManager>.Instance.DeleteBoss( m_targetEnemy );
					ClearEnemy();
					//次に戦うボスがいない場合
					if( CheckBossRushNext() == false )
					{
						SaveDataManager.m_GameRestore.m_ClearFlg = true;
					}
				}
				SaveDataManager.SaveFuncGameRestore( false );  // クエスト中データセーブ
			}
			// The tutorial skips the save but still waits for the drop animation.
			SetNextSequence(BattleSequence.WaitUnitBookDropAnimation, 0f);
			
		}
    }

	//---------- 本入手フェーズに移行する準備
	private void Seq_DropUnitBook_To_Tuto()
	{
		Singleton<TutorialManager>.Instance.TutorialEvent_BeatBoss();
	}

	//＝＝ドロップアニメーションが終わるのを待つ
	private void Seq_WaitUnitBookDropAnimation()
	{
		// Polls until the drop object's animation stops. Then the book is destroyed with a
		// particle, the banner and sound play, and the menu book count is refreshed.
		bool _isBoss = m_Drop_IsBoss;

		if ( m_Drop_UnitBook.animation.isPlaying == false )
		{
			Singleton<ParticleManager>.Instance.CreateAutoDestroyParticle(EffectData.EffectID.GET2, m_Drop_UnitBook.transform.position );
			Destroy( m_Drop_UnitBook );
			m_Drop_UnitBook = null;
			
			//＝＝本の下に現れる黄色のUIの処理を入れる
			GetUnitSprite.animation.Play() ;
			Singleton<SoundManager>.Instance.PlaySE(SoundManager.SEID.SEIDGetTreasure);

			Singleton<BattleMenuManager>.Instance.UpdateMenuBooks();
			
			//＝＝倒した敵の種類によって進む処理が異なる
			if( _isBoss )
			{
				if( null != Singleton<TutorialManager>.Instance )
				{
					Debug.LogWarning( ">Get Item." );
					SetNextSequence(BattleSequence.UnitBookDropAnim_To_Tuto, 0f);
				}
				else
				{
					Debug.LogWarning( ">Get CHECK." );
					if( CheckBossRushNext() )
					{
						BossRushInit();
						SetNextSequence(BattleSequence.BossRush, 0f);
					}
					else
					{
						// ボスは撤退フェーズに移行しない->クリアフェーズ
						SetNextSequence(BattleSequence.ChangeToClearQuestPhase, 0f);
					}
					if( 5 < Singleton<DropManager>.Instance.BookCount )
					{
						Active = false;
						Singleton<DropManager>.Instance.OpenDialog();
					}
				}
			}
			else
			{
				//ユニットはがあったらどんな本だろうと撤退フェーズに移行.
				float _delayTime = 1.2f;
				SetNextSequence(BattleSequence.UnitBookDropAnim_Sub1, _delayTime);
			}
		}
	}
	//---------- 本入手フェーズに移行
	private void Seq_UnitBookDropAnim_To_Tuto()
	{
		Singleton<TutorialManager>.Instance.TutorialEvent_BeatBoss();
	}
	//＝＝ユニットはがあったらどんな本だろうと逃走するぜ
	private void Seq_UnitBookDropAnim_Sub1()
	{
		// Outside the tutorial, the party escapes to the move phase. More than five books opens
		// the dialog and pauses the sequence.
		if ( ClientData.IsTutorialQuest() == false )
		{
			SetNextSequence(BattleSequence.ChangeToMovePhase, 0f);
			if( 5 < Singleton<DropManager>.Instance.BookCount )
			{
				Active = false;
				Singleton<DropManager>.Instance.OpenDialog();
			}
		}
	}

	//---------------------------------------------------------------------
	// ゲームオーバーフェイズへの移行。
	//---------------------------------------------------------------------
	private void Seq_ChangeToGameOverPhase()
	{
        // Short pause before the game-over screen.
        float _waitTime = 0.35f;
		SetNextSequence(BattleSequence.ChangeToGameOverPhase_Sub1, _waitTime);
	}

	//---------------------------------------------------------------------
	// ゲームオーバーフェイズへの移行(プレイヤーのライフが０になったら)。
	//---------------------------------------------------------------------
	private void Seq_ChangeToGameOverPhase_Sub1()
	{
		// Shows game over, locks input, sets the GameOver state and pauses every animation, then
		// stops the sequence.
		Singleton<CommentManager>.Instance.Action_GameOver();
		
		Singleton<SelectPanelManager>.Instance.DisableSelect();
		
		Singleton<QuestUIManager>.Instance.PlayGameOver();
		
		AppSingleton<GameStatusManager.StatusManager>.Instance.CurrentGameState = GameStatusManager.GameState.GameStateGameOver;
		
		PausePartyEnemyAnim( false );
		
		SetEmptySequence();
	}

	//---------------------------------------------------------------------
	// パネル入力情報を集計して演出開始.
	//---------------------------------------------------------------------
	private void Seq_PartyPanelAttack()
	{
		// Runs every frame of the party's input turn. It recomputes the predicted damage from the
		// current selection for the enemy gauge and, once ActionFlg is set, locks input and starts
		// the attack.
		int _totalDamage	= 0;
		m_hopeComboCount	= 0;
		int _ignoreCmbCntLess = (null == m_targetEnemy) ? 0 : m_targetEnemy.GetIgnorePartyAttackCountLess();
		// -1 means the enemy has no GUARD_COMBO_MORE pattern.
		int _ignoreCmbCntMore = -1;
		if ( m_targetEnemy.attackLogicManager.IsFindAttackPattern( Enemy.AttackPattern.GUARD_COMBO_MORE ) )
		{
			_ignoreCmbCntMore = (null == m_targetEnemy) ? 0 : m_targetEnemy.GetIgnorePartyAttackCountMore();
		}

		foreach ( Character _unit in Party.PartyUnit )
		{
			if ( null == _unit )
			{
				continue;
			}
			for ( int i = 0; i < 5; ++i )
			{
				if ( false == _unit.CharaData.IsCanAttackClass( ( GlobalDefines.PANEL_ACTION_CLASS )( byte )i ) )
				{
					continue;
				}
				
				_totalDamage       += _unit.GetHopeDamage( m_targetEnemy, classParam[i], _ignoreCmbCntLess, _ignoreCmbCntMore );
				// Each class's panels use up the ignore budget before the next class is counted:
				// with a budget of 3, a class of 2 panels leaves 1, and a further class of 2
				// leaves 0 after clamping.
				_ignoreCmbCntLess   = Mathf.Max( _ignoreCmbCntLess - classParam[i].AttackCnt, 0 );
				if( 0 < _ignoreCmbCntMore )
				{
					_ignoreCmbCntMore = Mathf.Max( _ignoreCmbCntMore - classParam[i].AttackCnt, 0 );
				}
				//ハートチェーン時の為に追加
				this.m_hopeComboCount += classParam[i].AttackCnt;
			}
		}
		
		if(Singleton<BattleManager>.Instance.UIEnemyHPGageHopeDamageCut == true){
			_totalDamage = 0;
		}

		//=== When the HOPE damage is zero, the LifeBar instantly transform. ===
		if( 0 == _totalDamage )
		{
			// Zero prediction updates the bar at once and restarts the 0.1 s delay.
			touchTime = 0f;
			UpdateEnemyLifeBar(0);
			
		}
		else if( 0.1f >= touchTime )
		{
			touchTime += Time.deltaTime;
		}

		// A nonzero prediction is shown only after 0.1 s of accumulated frame time.
		if( 0.1f <= touchTime )
		{
			UpdateEnemyLifeBar(_totalDamage);
		}
		
		if ( true == ActionFlg )
		{
			if(null != Singleton<TutorialManager>.Instance)
			{
				Singleton<TutorialManager>.Instance.ArrowSlide_Deactive();
			}
			// The attack starts with fresh ignore budgets and a zero combo.
			ResetIgnoreComboCount();

			// タイムストップを使用していたら残りを減らさない
			if (PassiveSkillManager.IsTurnCostZero())
			{
				SkipTurnCountDown();
			}
			
			bool _totalDamageFlag = false;

			if( 0 < _totalDamage ){ _totalDamageFlag = true; }
			m_Chain.FadeOut( _totalDamageFlag );
			
			// Hides the predicted-damage gauge as the chain fades.
			UpdateEnemyLifeBar( 0 );//ダメージ見込みのゲージを消そう、どうしてもチェインと連動しないとだめ
			
			ActionFlg = false;
			
			//イベントオブジェクト全部に、オブジェクトを動かせないようにするメソッド
			Singleton<SelectPanelManager>.Instance.DisableSelect();
			
			Proc_BeforePanelAttack();
		}
	}
	//==============================================================================
	// Seq_PartyPanelAttack関連の独自関数
	//==============================================================================
	// 攻撃開始
	//
	// カットインフェイズがあれば待ち
	private void Proc_BeforePanelAttack()
	{
		// Rolls critical cut-ins per unit and then schedules the cut-in wait or the attack. A unit
		// using a class whose links reach BattleCutInPanelLink - 1 rolls 0..99 against a
		// super-critical chance of 10 + 10 × (links + 1 - BattleCutInPanelLink) + addRate, capped
		// at 100. If that fails, it tries a normal critical with 50 as the base.
		bool                    CutInFlg        = false;
		CutInDirector.E_CUTIN_TYPE  CompulsionCutin = CutInDirector.E_CUTIN_TYPE.NORMAL;
		
		//チェイン強化
		if( 0 < PassiveSkillManager.GetExecPanelChainEnhance() )
		{
			// An active chain enhance forces a super-critical cut-in for units that used panels.
			CompulsionCutin = CutInDirector.E_CUTIN_TYPE.SUPER_CRITICAL;
		}
		
		if( 0 < m_targetEnemy.Life )
		{
			int addRateBase   = PartySkillUtil.GetTotalNum_InQuest( PassiveSkillManager.PassiveSkillType.SUPERCRITICAL_GRADEUP,
			                                                        PassiveSkillManager.PassiveSkillParam.PS_Param_num );
			int addRate       = 0;
			int unitNumber    = 0;
			// unitNumber is the cut-in slot in ForEachUnit order. Every path through the lambda
			// raises it exactly once per unit.
			Party.ForEachUnit(( Character unit ) =>
			{
				addRate         = addRateBase;
				if( unit.CharaData.IsJumpping() ){
					unitNumber++;
					return;
				}

				// 必要数もしくはそれ以上のパネルをつないでいたら、アクセサリによるクリティカル抽選を行う.
				if( 0 < unit.GetAttackCount() && null != unit.CharaData.m_UnitData.acceEquip )
				{
					// An accessory adds its cut-in bonus only when the unit attacks this turn.
					addRate += unit.CharaData.m_UnitData.acceEquip.cutInGradeUp;
				}
				for( int i = 0; i < 5; ++i )
				{
					if( true == unit.CharaData.IsCanAttackClass( (GlobalDefines.PANEL_ACTION_CLASS)(byte)i ) )
					{
						//スーパークリティカル !
						if( ( GlobalDefines.BattleCutInPanelLink - 1 ) <= classParam[i].AttackLinkCnt )
						{
							int Rand = UnityEngine.Random.Range(0, 100);
							// At exactly BattleCutInPanelLink - 1 links the link term is zero, so
							// the chances are 10 + addRate and 50 + addRate.
							int Param  = 10 + (classParam[i].AttackLinkCnt + 1 - GlobalDefines.BattleCutInPanelLink) * 10 + addRate;
							if( 100 < Param ) Param = 100;
							//スーパークリティカル発生 !
							if( Param > Rand )
							{
								CutInFlg                = true;
								unit.CriticalScale      = GlobalDefines.BattleSuperCriticalScale;
								Singleton<CutInDirector>.Instance.SetCriticalFlag(unitNumber, CutInDirector.E_CUTIN_TYPE.SUPER_CRITICAL );
								unitNumber++;
								// A super critical ends this unit's rolls, and its remaining
								// classes are not checked.
								return;
							}
							else if( (GlobalDefines.BattleCriticalScale) > unit.CriticalScale )
							{
								//  通常のクリティカルは、既にスーパークリティカルしているなら抽選しない
								int Param2 = 50 + (classParam[i].AttackLinkCnt + 1 - GlobalDefines.BattleCutInPanelLink) * 10 + addRate;
								// Rolled only when the unit is not already at the critical scale.
								if( 100 < Param2 ) Param2 = 100;
								//クリティカル発生 !
								if( Param2 > Rand )
								{
									CutInFlg                = true;
									unit.CriticalScale      = GlobalDefines.BattleCriticalScale;
									Singleton<CutInDirector>.Instance.SetCriticalFlag(unitNumber, CutInDirector.E_CUTIN_TYPE.CRITICAL );
								}
							}
						}
						else if( 0 < addRate    && //クリティカル発生する倍率で 
						         0 < classParam[i].AttackCnt )//入力があったら発生
						{
							// Below the link threshold, addRate on its own is the super-critical
							// chance for a class with panels.
							int Param = addRate;
							int Rand = UnityEngine.Random.Range(0, 100);
							if( Param > Rand )
							{
								//スーパークリティカル発生 !
								CutInFlg = true;
								unit.CriticalScale      = GlobalDefines.BattleSuperCriticalScale;
								Singleton<CutInDirector>.Instance.SetCriticalFlag(unitNumber, CutInDirector.E_CUTIN_TYPE.SUPER_CRITICAL );
								unitNumber++;
								return;
							}
						}
					}
				}
				//強制カットインが起動して、指定ユニットの時はカットインに入る
				if( CompulsionCutin != CutInDirector.E_CUTIN_TYPE.NORMAL )
					{
						//レベルの対象ユニットを調査
						for( int i = 0; i < 5; ++i )
						{
							// A forced cut-in applies to the first class of the unit that has
							// panels.
							if( unit.CharaData.IsCanAttackClass( (GlobalDefines.PANEL_ACTION_CLASS)(byte)i ))
							{
								if( classParam[i].AttackCnt > 0 )
								{
									CutInFlg = true;
									Singleton<CutInDirector>.Instance.SetCriticalFlag(unitNumber, CompulsionCutin );
									break;
								}
							}
						}	
					}
				unitNumber++;
			} );
		}

		Singleton<PanelSkillManager>.Instance.ProgressBeforeCutin();
		
		PassiveSkillManager.ProcessBeforeCutin();
		
		// A cut-in is waited for through WaitCutinAnimation, otherwise the attack starts next
		// frame.
		if ( true == CutInFlg )
		{
			Singleton<CutInDirector>.Instance.StartCutinAnimation();
			SetNextSequence( BattleSequence.WaitCutinAnimation, 0f );
		}
		else
		{
			SetNextSequence( BattleSequence.StartPartyAttack, 0f );
		}
	}

	// カットインフェイズの終了待ち
	private void Seq_WaitCutinAnimation()
	{
		//スーパーのカットインを再生中はここに入ってはダメ
		if( Singleton<CutInDirector>.Instance.EndFlg == true )
		{
			// EndFlg is reset so the next cut-in starts from false.
			SetNextSequence( BattleSequence.StartPartyAttack, 0f );
			Singleton<CutInDirector>.Instance.EndFlg = false;
		}
	}

	/// <summary>
	/// Runs the whole party attack in Proc_ExecPartyAttack and then waits for its effects through
	/// WaitFinishCount.
	/// </summary>
	private void Seq_StartPartyAttack()
	{
		Proc_ExecPartyAttack();
		
		SetNextSequence(BattleSequence.WaitFinishCount);
	}
	//==============================================================================
	// Seq_StartPartyAttack関連の独自関数
	//==============================================================================
	// 攻撃開始
	private void Proc_ExecPartyAttack()
	{
		////記憶パネル追加
		PassiveSkillManager.CheckDamage_DependedUsingPanels();

		//マジックポイント変動・回復
		if( !m_IsRunningShuffleAttack  &&
		    0 < classParam[4].AttackCnt )
		{
			// Class-4 panels heal by their panel count, except during a shuffle attack. HealFlg
			// only drives the heal effect when the party was below max.
			if( Party.MaxLife > Party.Life )
			{
				HealFlg = true;
			}
			// 現状MAGICはHEALになっているが、クラスによって回復・ハートになるようにすること.
			Party.HealLife(this.classParam[4].AttackCnt);
		}

		//チェイン数に応じて回復
		PassiveSkillManager.ExecPanelHealer();

		// Recomputed from zero, so bonuses never carry over from an earlier attack.
		DifferAttackUp = 0;

		// 【属性・クラス違い攻撃up】掛けて繋げるかどうか調べる。
		DifferAttackUp += PassiveSkillManager.CheckDifferClassAttack();//クラス
		DifferAttackUp += PassiveSkillManager.CheckDifferAttriAttack();//属性
		
		
		//苦手属性の効果
		PassiveSkillManager.CheckBeforePartyAttack_ElmMixWeakAtk();

		// The hit count expected this attack: units attacking 2, 3 and 0 times with the panel
		// damage flag set give 6, before the passive bonus is added.
		targetEnemy.damageMaxCount = 0;
		Party.ForEachUnit(( Character unit ) =>
		{
			unit.m_PlayerAttackCount = unit.GetAttackCount();
			targetEnemy.damageMaxCount	+= unit.m_PlayerAttackCount;
		});
			

		if( true == Singleton<PanelSkillManager>.Instance.m_DamageFlag )
		{
			targetEnemy.damageMaxCount++;
		}
		
		//支援スキル：パネル連鎖＜攻撃力＞アップ
		targetEnemy.damageMaxCount+= PassiveSkillManager.CalcDamageMaxCount();

		UICounterFactory.Release();
		
		// Chase and DvG follow-ups are rolled now and started by CheckChaseAttack once the hits
		// are shown.
		ChaseFlg                = ProcSkill_CheckDoubleAttack();
		m_DvGNormalSkill		= PassiveSkillManager.IsExecDvgNormalSkill();

		// Fixed recovery per panel times the selection length, e.g. 2 × 5 gives 10, plus link
		// healing when anything attacks.
		int dropReCoverPanelNum = Singleton<PanelSkillManager>.Instance.m_LimitLifeRecoverFixNum * SelectBattlePanelLength;
		
		if( 0 < targetEnemy.damageMaxCount )
		{
			DelayEnemyAttackFlg     = CheckDelayEnemyAttack();
			SoulHuntFlg             = PassiveSkillManager.CheckSoulHunt();

			if( PassiveSkillManager.GetLinkPanelDelay() )
			{//リンク：敵行動ターンを遅延
				DelayEnemyTurn( 1, true, true );
			}

			dropReCoverPanelNum     += PassiveSkillManager.GetLinkPanelHeal();
		}

		if( 0 < dropReCoverPanelNum )
		{
			Party.HealLifeSkill(dropReCoverPanelNum, true);
		}

		//チェーンボーナス
		int AttackArcaneBonus = 0;
		if( 0 < targetEnemy.damageMaxCount )
		{
			AttackArcaneBonus   = ExecArcaneCrow();
		}

		// Keeps the earlier sample for one attack when time stop asked for it.
		if( true == PreEnemyLifeUpdatePass )
		{
			PreEnemyLifeUpdatePass = false;
		}
		else
		{
		PrevEnemyLife           = m_targetEnemy.Life;
		}


		bool    AttackFlag      = false;
		Singleton<DamageEffectManager>.Instance.InitEffectInfos();
		int     DamageEffectId  = 0;
		Singleton<ActiveSkillManager>.Instance.PreCurseIgnoreCombo();
		Singleton<ActiveSkillManager>.Instance.PreDelayDamageIgnoreCombo();
		Singleton<PanelSkillManager>.Instance.PreEnemyDamageIgnoreCombo();
		PassiveSkillManager.PreEnemyDamageIgnoreCombo();
		// Budgets are reduced by the hits already counted this turn.
		int ignoreCmbCntTempLess = Mathf.Max( m_targetEnemy.GetIgnorePartyAttackCountLess() - m_TotalComboCount, 0 );
		int ignoreCmbCntTempMore = -1;
		if( m_targetEnemy.attackLogicManager.IsFindAttackPattern( Enemy.AttackPattern.GUARD_COMBO_MORE ) )
		{
			ignoreCmbCntTempMore = Mathf.Max( m_targetEnemy.GetIgnorePartyAttackCountMore() - m_TotalComboCount, 0 );
		}
		// Accessory totals restart here and are added up by ExecUnitAttack below.
		m_AcceParam_DelayEnemyRate = 0;
		m_AcceParam_HealLife = 0;

		m_RetentionPanelAttackUp = PassiveSkillManager.GetRetentionPanelDamageScale();

		// [UI出現]掛けて繋いだ 表示
		PassiveSkillManager.ShowTextUI_PanelChainEnhance();
		PassiveSkillManager.ShowTextUI_TurnCostZero();

		// Units attack in turn with the budgets passed by ref, so each unit sees what the earlier
		// ones used. DamageEffectId goes up for every unit, even one that does not attack.
		Party.ForEachUnit(( Character unit ) =>
		{
			AttackFlag |= ExecUnitAttack( unit, DamageEffectId, ref ignoreCmbCntTempLess, ref ignoreCmbCntTempMore, false );
			DamageEffectId++;
		} );
		
		// Arcane and accessory healing are applied together after all hits.
		EffectAttackLifeRecover( AttackArcaneBonus + m_AcceParam_HealLife);
		PassiveSkillManager.InitExecPanelChainEnhance();
		Singleton<ActiveSkillManager>.Instance.ExecEnemyScanDefDown();
		
		Singleton<DamageEffectManager>.Instance.StartDamageEffect();
		
		//DOTスキルの発動
		if ( false == m_SkipTurnCountDown )
		{
			// Curse, delayed damage and the damage limit run only when the turn counts.
			ProcSkill_ExecTurnDamage();
		}

		Singleton<PanelSkillManager>.Instance.ExecEnemyDamage();
		
		PassiveSkillManager.ExecEnemyDamage();
		
		// ここから自ターン終了に移行.
		// クリティカルカウンタリセットをする
		targetEnemy.damageMaxCount = 0;
		// Counts must be zeroed before ActionCntCountDown and the follow-up hooks run.
		InitPanelData(); 
		
		ActionCntCountDown();

		
		// At least one unit attacked: the attack-enhance count, slash UI and panel attack hooks
		// run, and PartyAttackCount goes up by one.
		if( AttackFlag )
		{
			//  センター構えのカウントプラス
			if( PassiveSkillManager.FindPartySkill( PassiveSkillManager.PassiveSkillType.ATTACK_ENHANCE ) )
			{
				if( false == PassiveSkillManager.CheckCountWithUpperLimit( PassiveSkillManager.PassiveSkillType.ATTACK_ENHANCE, PartyAttackCount ) )
				{
					Singleton<BattleManager>.Instance.SkillPanel.Open( SkillPanel.UI_TEXT.ATTACK_ENHANCE_S );
				}
				if( PartyAttackCount == 0 )
				{
					Singleton<UIStatusManager>.Instance.CheckPlayerUI = true;
				}
			}
			
			PassiveSkillManager.ShowSlashPanelUI();
			Singleton<PanelSkillManager>.Instance.ProgressPanelAttack();
			
			PartyAttackCount += 1;
		}
		
		SelectBattlePanelLength = 0;
		
		// Turn progress runs only when the count-down was not skipped. The skip flag is cleared
		// last, after that hook has read it.
		ProcSkill_ExecPartyAttack_OnLast();
		
		m_SkipTurnCountDown = false;
	}

	//---------------------------------------------------------------------
	// エネミー行動開始.
	//---------------------------------------------------------------------
	private void Seq_StartEnemyAction()
	{
		// May be called directly from other steps in the same frame. A SKIP_ATTACK enemy skips the
		// attack motion but still flashes and attacks.
		m_IsEnemyActionPhase = true;
		
		float _delayTime = 0.5f;
		if ( !m_targetEnemy.CheckMiscFlagBit( Enemy.MiscFlagBit.SKIP_ATTACK ) )
		{
			m_targetEnemy.CharacterAnimation(MotionAssign.MotionLabel.ATTACK, MotionAssign.MotionLabel.WAIT);
		}
		//==============================================================================
		// [HACK]
		// 時間経過で扱うテキスト:Delegateの呼ぶ箇所がここ
		//==============================================================================
		Singleton<CommentManager>.Instance.Action_EnemyAttack();

		m_EnemyAction_BrightnessTime = _delayTime;
		SetNextSequence( BattleSequence.StartEnemyAction_Sub1, 0f );
	}

	private void Seq_StartEnemyAction_Sub1()
	{
		// Flashes the enemy each frame until the 0.5 s runs out, then restores its colour.
		m_EnemyAction_BrightnessTime -= Time.deltaTime;
		m_targetEnemy.PlayAnimation_Brightness();

		if( m_EnemyAction_BrightnessTime < 0f )
		{
			m_targetEnemy.ChangeNormalColor();
			SetNextSequence( BattleSequence.EnemyAttack, 0f );
		}
	}

	/// <summary>
	/// Performs the enemy's action and everything it triggers: action-count reset, turn damage,
	/// counter or reflect, choice of next step, AUTO_ARCANE drain and enemy-heal effects. The next
	/// step is chosen before the heal code at the end, which still runs in this frame.
	/// </summary>
	private void Seq_EnemyAttack()
	{
		int HealCount = 0;
		ResetIgnoreComboCount();

		//すべてのオブジェクトを触れないようにする
		Singleton<SelectPanelManager>.Instance.DisableSelect();

		UICounterFactory.Release();

		// ExecAttack also reports how much the party should be healed by the enemy's action.
		m_targetEnemy.ExecAttack();
		HealCount                   += m_targetEnemy.ExecAttackPartyHeal;
		
		// The action count restarts for the next cycle, which may also roll a thrust delay.
		SetActionCnt();
		UpdateTurnCounter();
		
		int DamageCount             = 0;
		Singleton<ActiveSkillManager>.Instance.PreCurseIgnoreCombo();
		Singleton<ActiveSkillManager>.Instance.PreDelayDamageIgnoreCombo();
		// The delayed-damage count is read before turn damage runs, so it decides whether a total
		// label is needed.
		DamageCount                 = Singleton<ActiveSkillManager>.Instance.GetDelayDamageCount();
		ProcSkill_ExecTurnDamage();
		
		Singleton<ActiveSkillManager>.Instance.InitExecDelayDamage();

		// This enemy turn will add one battle turn at the next turn-end check.
		TurnAddFlag                 = true;

		// 敵の行動の終わりに対して行う処理
		m_targetEnemy.ExecAttackPhaseLast();
		Singleton<CommentManager>.Instance.Action_EnemyAttackPhaseLast();

		PassiveSkillManager.ProgressTurn();
		
		// カウンター判定．
		//　スキル依存のカウンターの場合はゴッドリフレクションのみ．
		if (Party.CounterFlg)
		{
			// With a counter active, any reflect is applied at once as a skill hit, and the
			// all-unit counter attack follows once the finish count allows.
			if (0 < DamageCount) 
			{
				CreateTotalDamageUI();
			}
			if( IsReflectDamage() )
			{
				int t_damage = 0;
				t_damage = GetReflectDamage();
				DecrementIgnoreComboCount();
				Vector3 t_enemyPos = Singleton<BattleManager>.Instance.AddDamageToEnemyBySkill(t_damage,0,false);
				targetEnemy.damageCount++;
				t_enemyPos.x -= 0.2f;
				Singleton<ParticleManager>.Instance.CreateAutoDestroyParticle(EffectData.EffectID.HIT, t_enemyPos,0,false);
				UICounterFactory.Release();
				CreateTotalDamageUI();
				Singleton<SoundManager>.Instance.PlaySE(SoundManager.SEID.SEIDAttackSlash);
	            // Reflect sources are cleared after one use.
	            GodReflect = false;
				Party.ReflectionFlag = false;
			}
			PassiveSkillManager.OnCounterAfterEnemyAttack();
			SetNextSequence( BattleSequence.CounterAttack, 0f );
		}
		// 固定ダメージがある場合
		else if ( IsReflectDamage() )
		{
			// A reflect without a counter goes through AttackSkillEvent, which schedules the skill
			// hit 0.3 s later and then the finish wait.
			if (0 < DamageCount) 
			{
				CreateTotalDamageUI();
			}
			//ダメージ表示位置は、リーダーの位置の方が表示しやすいので、リーダーの位置を参照する
			Vector3	vEffectPos = Party.PartyUnit[0].transform.position;
			vEffectPos.z -= 1.2f;
			vEffectPos.x += 0.1f;
			Singleton<ParticleManager>.Instance.CreateAutoDestroyParticle(EffectData.EffectID.ATTACK_BLADE2, vEffectPos);
			
			int BattleReflectID = 0;
			BattleReflectID = GetReflectDamage();
			AttackSkillEvent(BattleReflectID, PlayerUnitData.UnitAttribute.NONE, false, true);
			
			//一度処理したらそのフラグをクリア
            GodReflect = false;
			Party.ReflectionFlag = false;
		}
		else
		{
			//エクストラフェイズがある
			if( m_targetEnemy.IsExistExtendedPhase() )
			{
				// Otherwise the extended phase runs after 0.3 s, or the turn-end check after 0.2
				// s.
				SetNextSequence( BattleSequence.ExtendedEnemyAction, 0.3f );
			}
			else
			{
				SetNextSequence( BattleSequence.CheckDeathPartyEnemy, 0.2f );
			}
		}

		PassiveSkillManager.ProcessEnemyTurnEnd();
		
		if( Party.Life > 0)
		{
			//残弾が１以上？で調べる
			if (PassiveSkillManager.FindPartySkill(PassiveSkillManager.PassiveSkillType.AUTO_ARCANE) && 
			    (PrevEnemyLife_AutoArcane - m_targetEnemy.Life) > 0)  
			{
				// AUTO_ARCANE turns addPer percent of the enemy life lost since the last sample
				// into healing: 400 lost at 25 gives 100. The negated amount goes to
				// FluctuationLife, and the amount is added to HealCount for the heal effect.
				int addPer     = PartySkillUtil.GetTotalNum_InQuest( PassiveSkillManager.PassiveSkillType.AUTO_ARCANE,
				                                                     PassiveSkillManager.PassiveSkillParam.PS_Param_num );
				float tmp      = ((PrevEnemyLife_AutoArcane - m_targetEnemy.Life) * (addPer * 0.01f));
				HealCount      += (int)tmp;
				Party.FluctuationLife(-((int)tmp), true, true);
			}
		}
		// The sample is refreshed even when the party is down, so the next heal starts from here.
		PrevEnemyLife_AutoArcane = m_targetEnemy.Life;
		
		if(HealCount > 0)
		{
			Party.HealLifeSkillEffect(HealCount, true);
		}
		
		m_IsEnemyActionPhase = false;
	}

	//==============================================================================
	// 攻撃 パーティ
	//==============================================================================
	// [HACK]
	// ここに通るまでにif文を削る事を提案する
	private bool ExecUnitAttack( Character unit, int damageEffectId, 
	                             ref int ignoreCmbLessCnt, ref int ignoreCmbMoreCnt, bool isAllAttack )
	{
		// Returns false and changes nothing for jumping units or units with no attacks. Otherwise
		// it adds accessory effects, runs the unit's attack with the current budgets, and takes
		// the unit's hit count from both the shared counters and the caller's ref copies: Less 5
		// with 3 hits becomes 2, and More stays -1 when the pattern is absent.
		if( unit.CharaData.IsJumpping() )
		{
			return false;
		}
		int _unitAtkCount = unit.m_PlayerAttackCount;
		if( 0 >= _unitAtkCount )
		{
			return false;
			
		}
		unit.m_DamageEffectId   = damageEffectId;
		
		// )攻撃判定.
		if( null != unit.CharaData.m_UnitData.acceEquip )
		{
			m_AcceParam_HealLife       += unit.CharaData.m_UnitData.acceEquip.ExecAttackLifeRecover();
			if( false == isAllAttack )
			{
				// All-unit attacks do not add accessory delay rates.
				m_AcceParam_DelayEnemyRate += unit.CharaData.m_UnitData.acceEquip.GetAttackEnemyDelayRate();
			}
		}

		unit.ExecAttack( m_targetEnemy, _unitAtkCount, ignoreCmbLessCnt, ignoreCmbMoreCnt );
		SubIgnoreComboCount( _unitAtkCount );
		ignoreCmbLessCnt = Mathf.Max( ignoreCmbLessCnt - _unitAtkCount, 0 );
		if( 0 < ignoreCmbMoreCnt )
		{
			ignoreCmbMoreCnt = Mathf.Max( ignoreCmbMoreCnt - _unitAtkCount, 0 );
		}
		
		return true;
	}

	// フィニッシュカウントの終了判定
	private bool IsEndFinishCount()
	{
		// True once FinishCount has dropped at least BattleEffectStartDelay below
		// BattleFinishFirstCount. Hit delays added to FinishCount push that moment back.
		if( FinishCount - GlobalDefines.BattleFinishFirstCount + GlobalDefines.BattleEffectStartDelay <= 0f )
		{
			return true;
		}
		return false;
	}

	//エネミーからのカウンター攻撃
	private void Seq_CounterAttack()
	{
		
		// Counts the finish time down. When the end is reached, the total label is kept for 5 s
		// and an all-unit COUNTER attack of one hit per unit starts.
		FinishCount -= Time.deltaTime;
		
		if ( IsEndFinishCount() )
		{
            if (UICounterFactory.Total != null)
			{
                UICounterFactory.Total.TimeToLive = 5.0f;
            }

			Proc_StartAllUnitAttack( 1, SkillPanel.UI_TEXT.COUNTER );
		}
	}
	
	//==============================================================================
	// 全ユニットの固有スキルで発動する攻撃演出
	//==============================================================================
	// [HACK]
	// このメソッドはSkillManagerの起動にしたい
	private void Proc_StartAllUnitAttack( int atkCount, SkillPanel.UI_TEXT text )
	{
		// Prepares an attack in which every non-jumping unit gets atkCount hits. Each such unit is
		// flagged for a critical cut-in and adds atkCount to damageMaxCount, and atkCount is
		// written into classes 0 to 3 so the units' attack counts pick it up. The cut-in starts
		// here and Seq_ExecAllUnitAttack waits for it.
		int unitNumber = 0 ;
		Party.ForEachUnit(( Character unit ) =>
		{
			if( unit.CharaData.IsJumpping() == false )
			{
				Singleton<CutInDirector>.Instance.SetCriticalFlag(unitNumber, CutInDirector.E_CUTIN_TYPE.CRITICAL );
			m_targetEnemy.damageMaxCount += atkCount;
			}
			unitNumber++;
		} );
		
		for (int i = 0; i <= 3; i++)
		{
			classParam[i].AttackCnt = (byte)atkCount;
		}

		m_RetentionPanelAttackUp = PassiveSkillManager.GetRetentionPanelDamageScale();

		Singleton<CutInDirector>.Instance.StartCutinAnimation();

		m_AllUnitAttack_Text = text;
		SetNextSequence( BattleSequence.ExecAllUnitAttack, 0f );
	}

	/// <summary>
	/// Waits for the cut-in, then attacks like Proc_ExecPartyAttack, with the caption, arcane
	/// bonus, budgets and accessory totals handled the same way.
	/// </summary>
	private void Seq_ExecAllUnitAttack()
	{
		SkillPanel.UI_TEXT skillText = m_AllUnitAttack_Text;

		if(Singleton<CutInDirector>.Instance.EndFlg == false){ return; }

		Singleton<BattleManager>.Instance.SkillPanel.Open(skillText);
		
		int AttackArcaneBonus = 0;
		
		//チェーンボーナス
		AttackArcaneBonus = ExecArcaneCrow();
		
		Singleton<DamageEffectManager>.Instance.InitEffectInfos();
		int DamageEffectId = 0;
		int ignoreCmbCntTempLess = Mathf.Max( m_targetEnemy.GetIgnorePartyAttackCountLess() - m_TotalComboCount, 0 );
		int ignoreCmbCntTempMore = -1;
		if( m_targetEnemy.attackLogicManager.IsFindAttackPattern( Enemy.AttackPattern.GUARD_COMBO_MORE ) )
		{
			ignoreCmbCntTempMore = Mathf.Max( m_targetEnemy.GetIgnorePartyAttackCountMore() - m_TotalComboCount, 0 );
		}
		m_AcceParam_DelayEnemyRate = 0;
		m_AcceParam_HealLife = 0;

		//苦手属性の効果
		PassiveSkillManager.CheckBeforePartyAttack_ElmMixWeakAtk();

		Party.ForEachUnit((Character unit) =>
		{
			//ドロップの効果時に連射数をプラスするために減らす
			int ConversionValue = unit.CharaData.ExPanelAttack;
			// ExPanelAttack is zeroed while the count is read, so only the counts written into
			// classParam apply, and the value is put back after the unit attacks.
			unit.CharaData.ExPanelAttack = 0;
			unit.m_PlayerAttackCount = unit.GetAttackCount();

			ExecUnitAttack( unit, DamageEffectId, ref ignoreCmbCntTempLess, ref ignoreCmbCntTempMore, true );

			//数値を戻します
			unit.CharaData.ExPanelAttack = ConversionValue ;

			DamageEffectId++;
		});
		
		EffectAttackLifeRecover( AttackArcaneBonus+m_AcceParam_HealLife );

		PassiveSkillManager.InitExecPanelChainEnhance();
		
		Singleton<ActiveSkillManager>.Instance.ExecEnemyScanDefDown();

		Singleton<DamageEffectManager>.Instance.StartDamageEffect();
		
		// The slot attack also advances turn progress here.
		ProcSkill_ExecAllUnitAttack_OnLast();

		//  センター構えのカウントプラス
		if( PassiveSkillManager.FindPartySkill( PassiveSkillManager.PassiveSkillType.ATTACK_ENHANCE ) )
		{
			if( false == PassiveSkillManager.CheckCountWithUpperLimit( PassiveSkillManager.PassiveSkillType.ATTACK_ENHANCE, PartyAttackCount ) )
			{
				Singleton<BattleManager>.Instance.SkillPanel.Open( SkillPanel.UI_TEXT.ATTACK_ENHANCE_S );
			}
			if( PartyAttackCount == 0 )
			{
				Singleton<UIStatusManager>.Instance.CheckPlayerUI = true;
			}
		}
		PartyAttackCount += 1;

		if( CrossfireFlag || JumpAttackFlag )
		{
			// Crossfire and jump follow-ups reset the wait to BattleFinishFirstCount plus one
			// BattleEffectDelay per hit, so 6 hits give First + 6 × EffectDelay.
			FinishCount = GlobalDefines.BattleFinishFirstCount + (targetEnemy.damageCount) * GlobalDefines.BattleEffectDelay ;
		}
		targetEnemy.damageMaxCount = 0;
		Singleton<CutInDirector>.Instance.EndFlg = false;
		InitPanelData();

		SetNextSequence(BattleSequence.WaitFinishCount, 0f);
	}
	
	//---------------------------------------------------------------------
	// 敵にスキル由来のダメージ。
	//---------------------------------------------------------------------
	public void AttackSkillEvent( int damage, PlayerUnitData.UnitAttribute attribute, bool weekness, bool ComboIgnore )
	{
		// Entry for skill damage from other code. The values are stored and Seq_ExecSkillAttack
		// runs 0.3 s later, replacing whatever step was scheduled.
		float _delayTime = 0.3f;
		m_AttackSkill_Damage      = damage;
		m_AttackSkill_Attribute   = attribute;
		m_AttackSkill_Weekness    = weekness;
		m_AttackSkill_ComboIgnore = ComboIgnore;
		SetNextSequence( BattleSequence.ExecSkillAttack, _delayTime );
	}

	/// <summary>
	/// Deals one stored skill hit. ComboIgnore hits only advance the combo, while others go through
	/// CheckDamageByIgnoreComboCount, which may zero them.
	/// </summary>
	private void Seq_ExecSkillAttack()
	{
		int                                     _damage         = m_AttackSkill_Damage;
		PlayerUnitData.UnitAttribute   _attribute      = m_AttackSkill_Attribute;
		bool                                    _weekness       = m_AttackSkill_Weekness;
		bool                                    _comboIgnore    = m_AttackSkill_ComboIgnore;

		//コンボ対象
		if( _comboIgnore )
		{
			DecrementIgnoreComboCount();
		}
		else
		{
			CheckDamageByIgnoreComboCount( ref _damage );
		}
		
		// A weakness hit passes the server attribute code as the popup's weakness colour index.
		// Other hits pass 0.
		int       BattlePowerDamageCount  = ( false == _weekness ) ? 0 : ConvertClientToServer.ConvertAttribute(_attribute);
		Vector3   battleAtkPos            = AddDamageToEnemyBySkill( _damage, BattlePowerDamageCount );
		
		Effect    atkEffect               = null;
		ParticleSystem[] particleSystems  = null;
		
		// A killing hit shows the finish effect and sets KillFlg.
		if (m_targetEnemy.Life <= 0) 
		{
			Singleton<BattleManager>.Instance.CreateFinishEffectUI();
		}
		battleAtkPos.x                  -= 0.2f;
		
		// The hit particle is delayed by the hits already counted, so it lines up with its popup.
		// Weak hits use HIT2.
		if (!_weekness)
		{
			atkEffect                      = Singleton<ParticleManager>.Instance.CreateAutoDestroyParticle(EffectData.EffectID.HIT, battleAtkPos, ( GlobalDefines.BattleEffectStartDelay + (targetEnemy.damageCount) * GlobalDefines.BattleEffectDelay ),false);
			particleSystems                 = atkEffect.GetComponentsInChildren<ParticleSystem>();
			foreach (ParticleSystem system in particleSystems)
			{
				system.startColor           = GlobalDefines.EffectAttributeColor[(int)_attribute];
			}
		}
		else
		{
			atkEffect                      = Singleton<ParticleManager>.Instance.CreateAutoDestroyParticle(EffectData.EffectID.HIT2, battleAtkPos, ( GlobalDefines.BattleEffectStartDelay + (targetEnemy.damageCount) * GlobalDefines.BattleEffectDelay ),false);
			particleSystems                 = atkEffect.GetComponentsInChildren<ParticleSystem>();
			foreach (ParticleSystem system in particleSystems)
			{
				system.startColor           = GlobalDefines.EffectAttributeColor[(int)_attribute];
			}
		}
		
		UICounterFactory.Release();
		CreateTotalDamageUI();

		SoundManager soundMgr = Singleton<SoundManager>.Instance;
		if( null != soundMgr )
		{
			soundMgr.PlaySE( SoundManager.SEID.SEIDAttackSlash );
		}

		// The finish wait takes over, reaching the turn-end check when it runs out.
		SetNextSequence(BattleSequence.WaitFinishCount, 0f);
	}
	
	//---------------------------------------------------------------------
	// フィニッシュカウントの終了を待つ.
	//---------------------------------------------------------------------
	private void Seq_WaitFinishCount ()
	{
		// Ticks the finish timer. Once the killing hit has been shown, the death motion plays,
		// with a boss particle for bosses. While the enemy lives, a pending follow-up attack takes
		// over. A dead enemy with jumping units gets BattleJumpMotionDelay added to the wait.
		FinishCount -= Time.deltaTime;
		
		//エネミーを倒していたら倒れるモーションを入れる
		if( true == m_targetEnemy.KillFlg && IsEndFinishCount() )
		{
			//倒れるモーション
			m_targetEnemy.Killed();
			Singleton<SoundManager>.Instance.PlaySE(SoundManager.SEID.SEIDEnemyDead);
			//ボス死亡時のみ処理を入れる
			if ( m_targetEnemy.IsBoss )
			{
				Vector3	vEffectPos = Singleton<UIManager>.Instance.WorldToUIWorld(m_targetEnemy.transform.position);
				vEffectPos.z -= 1.0f;
				
				Singleton<ParticleManager>.Instance.CreateAutoDestroyParticle(EffectData.EffectID.KILL_BOSS, vEffectPos);
			}
		}
		
		//もし、敵を倒していたら次のフェーズにはいります
		//エネミーが生きているならここから飛びます
		if( true == m_targetEnemy.IsAlive() )
		{
			//チェイン・クロスファイア演出で&もし敵が生きているならここに入れよう
			if( IsEndFinishCount() && CheckChaseAttack() )
			{
				// A follow-up was scheduled, so the rest of this step is skipped.
				return;
			}
		}
		else if( IsEndFinishCount() )
		{
			bool	skipWait	= false;
			//とびかかり攻撃演出を入れるかどうか　入れないならスキップ
			Party.ForEachUnit((Character unit) =>
			{
				//ジャンプアタック発動時に待ち時間を
				if( true == unit.CharaData.IsJumpping() )
				{
					// Jumping units play their landing strike and leave the jump state.
					unit.CharaData.JumpAttackTurn = -1;
					unit.PlayAnimation( MotionAssign.MotionLabel.SKILL_01, MotionAssign.MotionLabel.WAIT );
					skipWait	= true;
				}
			} );
			if(true == skipWait)
			{
				FinishCount += GlobalDefines.BattleJumpMotionDelay;
			}
		}
		
		// ターン終了処理
		if( 0 >= FinishCount)
		{
			// Timer finished: end-of-attack skills run and may return a wait time, then the combo
			// result shows. The extended phase or the turn-end check follows after that wait.
			FinishCount = 0;
			
			//ターン終了に関わる処理を行わせる
			float waitTime = ProcSkill_OnEndWaitFinishCount();
			
			//第二攻撃が終わったらコンボのエフェクトを終わらせる
			m_Combo.End();
			
			int comboNum = m_TotalComboCount;
			UIComboEval comboEval = Singleton<QuestUIManager>.Instance.GetComboEval();
			if( comboNum > 0 && null != comboEval )
			{
				comboEval.SetComboNum( comboNum );
				comboEval.Play();
			}
			
			//エクストラフェイズがあるかどうか
			if( m_targetEnemy.IsExistExtendedPhase() )
			{
				SetNextSequence( BattleSequence.ExtendedEnemyAction, waitTime );
			}
			else
			{
				SetNextSequence( BattleSequence.CheckDeathPartyEnemy, waitTime );
			}
		}
	}
	// 特殊攻撃の有無チェック ： FinishCount内
	private bool CheckChaseAttack()
	{
		// Starts at most one follow-up per call, in this order: unlimited weapon, chase,
		// crossfire, jump, DvG. Each schedules a new step, so returning true tells the wait step
		// to stop for this frame.
		bool isAddUi = false;
		if( Singleton<PanelSkillManager>.Instance.m_StartUnlimitedWpn )
		{
			StartPanelSkill_UnlimitedWeapon();
			isAddUi = true;
		}
		else if( ChaseFlg )
		{
			// The chase clears both flags before its hooks and the one-hit all-unit attack run.
			// The hooks may set CrossfireFlag for the next check.
			ChaseFlg = false;
			Singleton<PanelSkillManager>.Instance.m_ChaseFlag = false;
			ProcSkill_ExecOnDoubleAttack();
			Proc_StartAllUnitAttack( 1, SkillPanel.UI_TEXT.CHASE_ATTACK );
			isAddUi = true;
		}
		else if( CrossfireFlag )
		{
			CrossfireFlag = false;
			Singleton<PanelSkillManager>.Instance.m_ChaseFlag = false;
			Proc_StartAllUnitAttack( 1, SkillPanel.UI_TEXT.DELAY_ATTACK );
			isAddUi = true;
		}
		else if( JumpAttackFlag )
		{
			JumpAttackFlag = false;
			// Every unit with JumpAttackTurn 0 is reset to -1, and the last one visited performs
			// the jump.
			Character lastUnit = null;
			Party.ForEachUnit((Character unit) =>
			{
				if( unit.CharaData.JumpAttackTurn == 0 )
				{
					unit.CharaData.JumpAttackTurn = -1;
					lastUnit = unit;
				}
			} );
			if( null != lastUnit )
			{
				StartJumpAttack( lastUnit );
				isAddUi = true;
			}
		}
		else if( m_DvGNormalSkill )
		{
			m_DvGNormalSkill = false;
			StartDvGNormalSkill();
			isAddUi = true;
		}
		
		// Any follow-up keeps the total label alive for 5 s.
		if(isAddUi == true){
			//
			if (UICounterFactory.Total != null)
			{
				UICounterFactory.Total.TimeToLive = 5.0f;
			}
		}
		return isAddUi;
	}

	// 特殊攻撃演出のある敵の場合のシーケンス
	private void Seq_ExtendedEnemyAction()
	{
		// Runs the enemy's extra phase and the thrust delay, then the turn-end check.
		m_targetEnemy.ExecExtendedPhase();
		Singleton<CommentManager>.Instance.Action_BattleExtendedEnemyPhase();

		ProcSkill_DelayEnemyTurnByThrust();

		SetNextSequence( BattleSequence.CheckDeathPartyEnemy, 0f );
	}

	//---------------------------------------------------------------------
	// パーティ撤退直後にボス戦を再開する.
	//---------------------------------------------------------------------
	public void Continue()
	{
		// Resumes after a continue. A live enemy goes back to the Battle state with its life,
		// enhancements and action count kept, and input returns to the panel step. Otherwise the
		// party runs back to the field. Life and soul are refilled, animations resume and the game
		// is saved.
		MotionAssign.MotionLabel next_motion = MotionAssign.MotionLabel.WAIT;
		// [HACK]
		// ゲームオーバーの画面表示は、復帰中に行われている
		// 逃げ地点の移動を演出している内に、画面を暗転しなくてはならない
		Singleton<QuestUIManager>.Instance.StopGameOver();

		if ((m_targetEnemy != null) && (!IsDeadEnemy()))
		{
			// These values are read before the state change and written back after it, so whatever
			// runs on that change cannot alter them.
			int		  EnemyLife		  = m_targetEnemy.Life;
            int       EnemyDefUpFlag  = m_targetEnemy.DefenceEnhance;
			int       EnemyAtkNum     = m_targetEnemy.AttackEnhance;
			int       EnemyTurnNum    = targetEnemy.currentActionCnt;
			AppSingleton<GameStatusManager.StatusManager>.Instance.CurrentGameState = GameStatusManager.GameState.GameStateBattle;
			m_targetEnemy.Life              = EnemyLife;
            m_targetEnemy.DefenceEnhance    = EnemyDefUpFlag;
			m_targetEnemy.AttackEnhance     = EnemyAtkNum;
			targetEnemy.SetActionCnt( EnemyTurnNum );
			// Set after the state change, so it replaces any step scheduled on entry.
			SetNextSequence( BattleSequence.PartyPanelAttack, 0f );
            m_targetEnemy.ExecOnContinue();
			Singleton<UIStatusManager>.Instance.CheckEnemyUI = true;
			// SetEnemy gives this same id a fixed action count of 1.
			if( m_targetEnemy.EnemyID == 30000 )
			{
				SetActionCnt();
			}
		}
		else
		{
			next_motion = MotionAssign.MotionLabel.RUN;
			AppSingleton<GameStatusManager.StatusManager>.Instance.CurrentGameState = GameStatusManager.GameState.GameStateField;
		}

		// Full life. Soul is raised to the quest's soul only when it is lower.
		Party.Life = Party.MaxLife;

		if( Party.Soul < Party.GetQuestSoul() )
		{
			Party.Soul = Party.GetQuestSoul();
		}
		Party.ForEachUnit( ( Character unit ) =>
		{
			unit.AnimeControl.ReplayAnimation();
			if( false == unit.CharaData.IsJumpping() )
			{
				unit.PlayAnimation( MotionAssign.MotionLabel.SKILL, next_motion );
			}
		} );

		//さらにここにエネミーを見えるようにするメソッドを追加する
		Singleton<EnemyManager>.Instance.enemyList.ForEach((Enemy enemy) =>
		{
			if( null != enemy.AnimeControl )
			{
				enemy.AnimeControl.ReplayAnimation();
			}
		});

		//熱贈呼び出し
		Singleton<ParticleManager>.Instance.CreateAutoDestroyParticle(EffectData.EffectID.RECOVERY, Singleton<UIManager>.Instance.WorldToUIWorld( new Vector3(-0.65f, 0.4f, 0.0f)), false);
		//サウンド
		Singleton<SoundManager>.Instance.PlaySE(SoundManager.SEID.SEIDGetTreasure);
		Singleton<SoundManager>.Instance.RePlayBGM();

		//
		Singleton<SelectPanelManager>.Instance.EnableSelect();

        m_BattleChallengeData.m_ChallengeData.Continue = true;

        SaveDataManager.SaveFuncGameRestore( false );

		Singleton<CommentManager>.Instance.Action_Continue();
	}

	//==============================================================================
	// 各シーケンスの主要メソッド
	//==============================================================================

	public void ChangeSeqToPartyAction_ForTuto()
	{//=999= チュートリアル専用：将来的にはシーケンス全部をチュートリアルで行うので、　一時しのぎのメソッド。
		SetNextSequence( BattleSequence.PartyPanelAttack, 0f );
	}
	/// <summary>
	/// Tutorial entry into the clear phase.
	/// </summary>
	public void ChangeSeqToQuestClear_ForTuto()
	{
		SetNextSequence( BattleSequence.ChangeToClearQuestPhase, 0f );
	}
	public void ChangeSeqToTutorialEvent_ForTuto( BattleHandler btlEvent )
	{
		SetNextSequence( btlEvent, 0f );
	}
	/// <summary>
	/// Leaves the battle through the move phase.
	/// </summary>
	public void ChangeSeqToEscapeBattle()
	{
		//ここから逃げる系に飛んでいく処理
		SetNextSequence( BattleSequence.ChangeToMovePhase, 0f );
	}
	public void ChangeSeqToUseActiveSkill_WithWait()
	{
		// 発動専用アニメを終わらせてからアクティブスキル実発動への遷移に変更する為の処理
		// 従来(パネルアタック直後に発動)は施錠時のイベントが重なったりする問題が出ていた為.
		float _waitTime = 0.6f;
		// Seq_UseActiveSkill runs 0.6 s later.
		SetNextSequence( BattleSequence.UseActiveSkill, _waitTime );
	}
	/// <summary>
	/// Clears the sequence and lets ActiveSkillManager act. If the sequence is still empty
	/// afterwards, the skill scheduled nothing of its own and the normal wait follows.
	/// </summary>
	private void Seq_UseActiveSkill()
	{
		//特殊演出中にシーケンス遷移してくる可能性もあるのでシーケンスをクリアしておく
		SetEmptySequence();
		
		Singleton<ActiveSkillManager>.Instance.ActionSkill();
		
		if ( IsEmptySequence() )
		{
			// スキルに演出はない.
			// 起動したので、発動後の処理へ.
			SetNextSequence( BattleSequence.WaitActiveSkill, 0f );
		}
	}
	// アクティブスキル発動.
	private void Seq_WaitActiveSkill()
	{
		// Locks input, starts the death motion if the skill killed the enemy, and waits 1 s.
		Singleton<SelectPanelManager>.Instance.DisableSelect();

		//エネミーを倒していたら倒れるモーションを入れる
		if(!targetEnemy.IsAlive())
		{
			targetEnemy.Killed();
		}

		float _waitTime = 1.0f;
		SetNextSequence( BattleSequence.WaitActiveSkill_Sub1, _waitTime );
	}
	// アクティブスキル発動終了待ち.
	private void Seq_WaitActiveSkill_Sub1()
	{
		// 演出の有無で分岐.
		if( BattleSequence.Idle != NextBattleEventOnActiveSkill )
		{
			// The stored step is used once and reset, so a later skill falls back to the turn-end
			// check.
			SetNextSequence( NextBattleEventOnActiveSkill , 0f );
			NextBattleEventOnActiveSkill = BattleSequence.Idle;
		}
		// なければ何もしないで終了へ.
		else
		{
			SetNextSequence( BattleSequence.CheckDeathPartyEnemy, 0f );
		}
	}

	/// <summary>
	/// Ignored during any step other than the panel step unless changeForce is true.
	/// </summary>
	public void ChangeSeqToUseActiveSkill( bool changeForce = false )
	{
		if( BattleSequence.PartyPanelAttack == m_BattleSeq || changeForce )
		{
			SetNextSequence( BattleSequence.WaitActiveSkill, 0f );
		}
	}
	public void ChangeSeqToWaitFinishCount()
	{
		SetNextSequence( BattleSequence.WaitFinishCount, 0f );
	}
	/// <summary>
	/// After the next active skill, input returns to the party instead of going through the
	/// turn-end check.
	/// </summary>
	public void SetNextSeqToPartyAttack_FromActiveSkill()
	{
		NextBattleEventOnActiveSkill = BattleSequence.PartyPanelAttack;
	}
	//==============================================================================
	// その他外部参照メソッド
	//==============================================================================

	// true : 現在表示中エネミーが死亡
	private bool IsDeadEnemy()
	{
		// Reads m_targetEnemy directly, so a target must be set.
		bool isDead = true;

        isDead = !m_targetEnemy.IsAlive();
		
		return isDead;
	}
	//エネミーのアクションを-１されるのと処理される回END
	private void SetActionCnt()
{
		// Resets the enemy's action count for a new cycle, then may roll a thrust delay. On turn
		// 0, against an enemy with a first-attack pattern, that roll is cancelled.
		targetEnemy.ResetActionCnt();
		
		ProcSkill_DelayEnemyTurnOnSetActionCnt();

		//エネミーのアクション回数を設定します
		if( 0 == TotalBattleTurn && m_targetEnemy.IsFirstAttackPattern() ){
			m_DelayEnemyTurnByThrust     = false; 
		}
	}

	/// <summary>
	/// Adds ActionCntAddVal to the enemy's action count with a matching effect: a negative value
	/// plays DelayAttack and a positive one Suppression, while zero plays none. The counter's
	/// invisibility follows the INVISIBLE pattern.
	/// </summary>
	public void PlayEffectUpdateTurnCounter( int ActionCntAddVal )
	{
		int t_effectVal = ActionCntAddVal;
		UITurnCounter t_turnCounter = GetTargetEnemyTurnCounter();
		if( 0 != t_effectVal )
		{
			UITurnCounter.EffectType t_type = ( t_effectVal <= 0 ) ? UITurnCounter.EffectType.DelayAttack : UITurnCounter.EffectType.Suppression;
			if( null != t_turnCounter )
			{
				t_turnCounter.PlayEffect( t_type );
			}
		}
		if( targetEnemy.attackLogicManager.IsAttackPatternActive( Enemy.AttackPattern.INVISIBLE ) )
		{
			t_turnCounter.SetInvisible(true);
		}
		else
		{
			t_turnCounter.SetInvisible(false);
		}

		targetEnemy.AddActionCnt(ActionCntAddVal);
		UpdateTurnCounter();
	}

	public void PlayEffectEnemyPowerUp()
	{
		UITurnCounter.EffectType t_type = UITurnCounter.EffectType.DelayAttack;
		UITurnCounter t_turnCounter = GetTargetEnemyTurnCounter();
		if( null != t_turnCounter )
			{
			t_turnCounter.PlayEffect( t_type );
		}
	}

	/// <summary>
	/// Counts 60 frames, not seconds, and then resets for the next heal.
	/// </summary>
	private void UpdateHealEffect()
	{
		if( true == HealFlg )
		{
			Healcnt--;
			if( 0 >= Healcnt )
			{
				HealFlg = false;
				Healcnt = 60;
			}
		}
	}
	
	//敵の行動をdelayTurnターン分遅らせます
	public void DelayEnemyTurn( int delayTurn, bool defaultTextUI = true, bool defaultSoulEffect = true )
	{
		// A positive delayTurn is added to the enemy's action count, pushing its attack back by
		// that many turns. The text and soul effect are optional, and the hook afterwards may set
		// DelayAttack.
		targetEnemy.AddActionCnt ( delayTurn );

		if( true == defaultTextUI )
		{
		this.SkillPanel.Open(SkillPanel.UI_TEXT.QUICK);
		}

		if( true == defaultSoulEffect )
		{
		Vector3 t_effectPos    = GetTargetEnemyTurnCounterPosition( 0.1f );
		Singleton<ParticleManager>.Instance.CreateAutoDestroyParticle(EffectData.EffectID.UI_SOUL_UP, t_effectPos, 0.2f, false);
		}

		//カウンターのアクション回数UIを更新
		UpdateTurnCounter();

		//敵の行動ターン遅延後処理
		ProcSkill_ExecOnDelayEnemyTurn();
		
	}
	
	//通常攻撃　ダメージ追加
	public void AddDamageToEnemyByNormal( ref int damage, int effectID )
	{
		// 攻撃ロジック.
		if( null != Singleton<BattleManager>.Instance.targetEnemy.attackLogicManager )
		{
			// The attack logic may change the damage first. FluctuationLife also takes it by ref,
			// so the value recorded for the effect is the final one.
			Singleton<BattleManager>.Instance.targetEnemy.attackLogicManager.ExecReceiveDamage(ref damage);
		}
		
		m_targetEnemy.FluctuationLife( ref damage );//カウンター起動するかもしれないので、位置変更。

		Singleton<DamageEffectManager>.Instance.AddDamage(effectID, damage);
	}

	//弱点属性じゃなかったら演出
	public Vector3 AddDamageToEnemyBySkill( int damage, int weakAttr_MDB = 0, bool notDelay = false )
	{
		// 攻撃ロジック.
		if( null != Singleton<BattleManager>.Instance.targetEnemy.attackLogicManager )
		{
			// Same damage path as normal hits. A popup then appears at a random spot near
			// EffectPos, after the hit-count delay unless notDelay is set, and its position is
			// returned for the caller's particle.
			Singleton<BattleManager>.Instance.targetEnemy.attackLogicManager.ExecReceiveDamage(ref damage);
		}

		m_targetEnemy.FluctuationLife( ref damage );
		Vector3		t_effectPos;
		GetDamagePos( out t_effectPos );
		if( !notDelay )
		{
			CreateDamageUI( damage , ref t_effectPos, weakAttr_MDB );
		}
		else
		{
			CreateDamageUI( damage , ref t_effectPos , 0 , weakAttr_MDB );
		}
		return t_effectPos;
	}

	// プレイヤー
	public void PlayerDamage( int damage )
	{
		//パッシブ：　ドロップ：被ダメージに対する体力回復
		ProcSkill_ExecOnPlayerDamage( damage );

		// Damage is counted only when positive, and the status UI is refreshed.
		Singleton<UIStatusManager>.Instance.CheckPlayerUI = true;
	}

	// バトルターン
	private void AddBattleTurn()
	{
		// One turn per pending flag. The first turn also refreshes the party UI.
		if( true == TurnAddFlag )
		{
			TotalBattleTurn    += 1;
			TurnAddFlag        = false;
			
			if( 1 == TotalBattleTurn )
			{
				Singleton<UIStatusManager>.Instance.CheckPlayerUI = true;
			}
		}
	}
	//ここはエネミーのカウントを-１ドロップパネルの為省略します
	private void ActionCntCountDown()
	{
		// Steps the enemy's action count down once per party attack and flags a turn for
		// AddBattleTurn. Both are skipped while the count-down is suspended.
		if( m_SkipTurnCountDown )
		{
			return;
		}
		
        targetEnemy.DecrementActionCnt();
		
		//カウンターのアクション回数UIを更新
		UpdateTurnCounter();
		
		TurnAddFlag = true;
	}
	/// <summary>
	/// True when any class that has panels this turn is one the character can attack with.
	/// </summary>
	public bool CanUnitAttack( CharacterData cData )
	{
		for( int i = 0; i < 5; ++i )
		{
			if( 0 != classParam[i].AttackCnt &&
			    true == cData.IsCanAttackClass( (GlobalDefines.PANEL_ACTION_CLASS)(byte)i ) )
			{
				return true;
			}
		}
		
		return false;
	}
	/// <summary>
	/// True only for a boss whose Type is one of the two listed values. It selects the "toLast"
	/// animations and camera.
	/// </summary>
	public bool IsLastBattle()
	{
		bool isLast = false;
		if( null != m_targetEnemy && m_targetEnemy.IsBoss )
		{
			if( m_targetEnemy.Type==46 || m_targetEnemy.Type==51 )
			{
				isLast = true;
			}
		}
		return isLast;
	}


	//==============================================================================
	// バトル用データ初期化関連
	//==============================================================================
	public void RestoreEnemyParam( Enemy unitEnemy, SaveGameRestore.EnemyRestoreData restoreData )
	{
		//クエスト再入場なら
		//エネミーの座標だけとってみよう
		if( m_RestoreEnemyPosX == unitEnemy.CellIndexX &&
		    m_RestoreEnemyPosY == unitEnemy.CellIndexY )
		{
			// Applied only when the saved cell matches this enemy's cell, so another enemy keeps
			// fresh stats. A saved life of zero or below is raised to 1, so the restored enemy is
			// alive.
			unitEnemy.MaxLife            = m_RestoreEnemyLifeMax;
			unitEnemy.Life               = m_RestoreEnemyLifeNow;
			unitEnemy.SetActionCnt( m_RestoreEnemyTurn );
			unitEnemy.CommandCount       = m_RestoreCommandCount;
			unitEnemy.AttackEnhance      = m_RestoreEnemyAtkEnhanse;
			unitEnemy.DefenceEnhance     = m_RestoreEnemyDefEnhanse;
			
			//=== Corresponsence of Restore Bugfix !!! ===
			if( unitEnemy.Life <= 0 )
			{
				unitEnemy.Life = 1;
			}


			if( 0 <= m_RestoreEnemyAtkLogicGroupIndex )
			{
				unitEnemy.RestoreEnemyAttackLogicGroup( m_RestoreEnemyAtkLogicGroupIndex );
			}

			if( null != m_RestoreEnemyAtkPtns )
			{
				// Restores the patterns and re-hides the turn counter, with its saved centring,
				// for INVISIBLE.
				unitEnemy.attackLogicManager.SetCountinuousAttackPatternsOnRestore( m_RestoreEnemyAtkPtns, m_RestoreEnemyAtkParams );
				for( int i = 0;i < m_RestoreEnemyAtkPtns.Length;i++ )
				{
					Enemy.AttackPattern t_atkPtn = (Enemy.AttackPattern)m_RestoreEnemyAtkPtns[i];
					switch( t_atkPtn ){
					case Enemy.AttackPattern.INVISIBLE:
						{
							SetInvisibleTurn( true );
							SetTurnCenter( m_RestoreLastTurnCenter );
						}
						break;
					}
				}
			}

			if( null != m_RestoreLogicsAtkEnhances )
			{
				unitEnemy.attackLogicManager.SetAttackEnhancesOnRestore( m_RestoreLogicsAtkEnhances );
			}

			if( null != restoreData )
			{
				restoreData.RestoreEnemyData( unitEnemy );
			}
		}
	}
	
	/// <summary>
	/// Takes the current enemy from EnemyManager and binds it to the single UI set.
	/// </summary>
	private void CreateEnemy()
	{
		m_targetEnemy = Singleton<EnemyManager>.Instance.GetCurrentEnemy();
		m_targetUISet = m_UISet[0];

		m_currentEnemies	= new Enemy[]{ m_targetEnemy };
		m_enemyNum          = 1;
	}
	
	/// <summary>
	/// Prepares the target for a battle: resets its action count, levels its stats and rolls the
	/// quick blast. It then applies any pending restore, including the turn and hit counters. The
	/// AUTO_ARCANE sample is taken last, after restored life is set.
	/// </summary>
	private void SetEnemy()
	{
		SetActionCnt();
		m_targetEnemy.LevelUpStatus();
		
		//=== Change Behavior of AI when the AI is a opponent boss of an emergency ===
		if( m_targetEnemy.EnemyID == 30000 )
		{
			targetEnemy.SetActionCnt( 1 );
		}
		
		//  【先制攻撃】掛けているかどうか調べる。
		m_PartyFirstAttack = ProcSkill_CheckFirstAttack();

		//==============================================================================
		// クエスト再入場したらこっちに
		//==============================================================================
		if( SaveDataManager.CheckGameRestoreActive() )
		{
			m_RestoreFlag = ( 0 != m_RestoreEnemyActive );

			if( 0 != m_RestoreEnemyActive )
			{
				// Only entry 0 of the per-enemy restore data is used here.
				SaveGameRestore.EnemyRestoreData t_enemyRestoreData = null == m_RestoreEnemyData ? null : m_RestoreEnemyData[0];
				RestoreEnemyParam( m_targetEnemy, t_enemyRestoreData );
				//バトルターンやドロップ数を復帰に合わせる処理.
				TotalBattleTurn    = m_RestoreTotalBattleTurn;
				PartyDamageCount   = m_RestorePartyDamageCount;
				PartyAttackCount   = m_RestorePartyAttackCount;
				m_PartyFirstAttack = false;
				
				// Cleared so the snapshot applies to one battle only.
				m_RestoreEnemyActive = 0;
			}
		}

		PrevEnemyLife_AutoArcane = m_targetEnemy.Life; // AutoArcane用
	}

	// 現在位置エネミーの死亡データ格納
	private void KillEnemyInCurrentCell()
	{
		// Zero life and KillFlg make the turn-end check see a dead enemy.
		m_targetEnemy.Life      = 0;
		m_targetEnemy.KillFlg   = true;
		
		m_targetEnemy.Killed();
	}

	//敵存在数を
	public int GetEnemyNum () 
	{
		return m_enemyNum;
	}

	//エネミーのデータ参照をクリア
	private void ClearEnemy ()
	{
		// Zeroes the RefCount of every listed enemy and of the target, then drops both references.
		// A target must be set.
		if (m_currentEnemies != null) {
			foreach(Enemy enemy in m_currentEnemies) {
				enemy.RefCount = 0;
			}
		}
		m_currentEnemies = null;
		
		m_targetEnemy.RefCount = 0;
		m_targetEnemy = null;
	}

	public Enemy GetEnemy(int idx)
	{
		// idx is not used: the target is returned for any index.
		return m_targetEnemy;
	}

	private Enemy[] GetEnemies()
	{
		return new Enemy[]{ m_targetEnemy };
	}

	public int GetKnockDownTotalCount()
	{
		if (m_BattleChallengeData != null && m_BattleChallengeData.m_ChallengeData != null)
		{
			return m_BattleChallengeData.m_ChallengeData.KnockDownTotalCount;
		}

		return 0;
	}

	public void PausePartyEnemyAnim_ForTuto()
	{
		Party.ForEachUnit( ( Character unit ) =>
		{
			unit.AnimeControl.PauseAnimation();
		} );
		
		// Without a target, every enemy is paused.
		if( null != m_targetEnemy ){
		m_targetEnemy.AnimPause();
		}else{
			Singleton<EnemyManager>.Instance.EnemyPauseAll();
		}
	}
	public void ReplayPartyEnemyAnim_ForTuto()
	{
		Party.ForEachUnit( ( Character unit ) =>
		{
			unit.AnimeControl.ReplayAnimation();
		} );
		
		if( null != m_targetEnemy ){
		m_targetEnemy.AnimRelease();
		}else{
			Singleton<EnemyManager>.Instance.EnemyAnimRelease();
		}
	}


	public void PlayPartyAnim( MotionAssign.MotionLabel currentAnim, MotionAssign.MotionLabel nextAnim )
	{
		Party.ForEachUnit( ( Character unit ) =>
		{
			unit.PlayAnimation( currentAnim, nextAnim );
		} );
	}

	public void PlayPartyAnim( MotionAssign.MotionLabel nextAnim )
	{
		Party.ForEachUnit( ( Character unit ) =>
		{
			unit.PlayAnimation( nextAnim );
		} );
	}

	public void PauseEnemyAnim()
	{
		if ( null != m_targetEnemy ){
			m_targetEnemy.AnimeControl.PauseAnimation();
		}
	}

	public void ReplayEnemyAnim()
	{
		if ( null != m_targetEnemy ){
			m_targetEnemy.AnimeControl.ReplayAnimation();
		}
	}

	//スキル発動パネル使用時だけ除外して止めるモードを実装する（不具合防止のため）
	public void PausePartyEnemyAnim( bool fromSkillTOZ = false)
	{
		// With fromSkillTOZ, units whose TimeStopFlg is set keep animating while the others pause.
		// The enemy always pauses.
		Party.ForEachUnit((Character unit) =>
		{
		    if ( fromSkillTOZ )
		    {
		        if ( unit.CharaData.TimeStopFlg == false )
		        {
		            unit.AnimeControl.PauseAnimation();
		        }
		    }
		    else
		    {
                unit.AnimeControl.PauseAnimation();
		    }
		});
		
		if ( null != m_targetEnemy )
			m_targetEnemy.AnimeControl.PauseAnimation();
	}

	
	//スキル発動パネル使用時だけ除外して止めるモードを実装する（不具合防止のため）
	public void ReplayPartyEnemyAnim( bool fromSkillTOZ = false )
	{
		// With fromSkillTOZ, units that were left running are not replayed, and every unit's
		// TimeStopFlg is cleared.
		Party.ForEachUnit( ( Character unit ) =>
		{
		    if ( fromSkillTOZ )
		    {
		        if ( unit.CharaData.TimeStopFlg == false )
		        {
		    unit.AnimeControl.ReplayAnimation();
		}
		        unit.CharaData.TimeStopFlg = false;
		    }
		    else
		    {
		        unit.AnimeControl.ReplayAnimation();
		    }
		} );
		
		if ( null != m_targetEnemy )
			m_targetEnemy.AnimeControl.ReplayAnimation();
	}

	/// <summary>
	/// Jumps a clip to its end pose: play it, set its time to its length, and Sample to apply that
	/// at once. Boss rush uses it to skip entrances hidden by the fade.
	/// </summary>
	private void SetAnimationLastFrame( Animation anim, string clipName )
	{
		if( null == anim ){ return; }

		anim.Play( clipName );
		AnimationState state = anim[ clipName ];
		if( null != state )
		{
			state.time = state.length;
			anim.Sample();
		}
	}
	
	//----- Panel Differ Counter Area ------------------------------------------
	public static void SetPanelDifferCounterTurn( int turn )
	{
		//  だめ時は何もしない.
		if( null == Singleton<BattleManager>.Instance )
		{
			return;
		}

		//  0ターンより大きい場合は表示
		if( 0 < turn )
		{
			// SetActive is called only when the state changes.
			if( false == Singleton<BattleManager>.Instance.m_PanelDifferCounterIcon.activeSelf )
			{
				Singleton<BattleManager>.Instance.m_PanelDifferCounterIcon.SetActive( true );
			}
		}
		//　0ターン以下場合は非表示
		else if( Singleton<BattleManager>.Instance.m_PanelDifferCounterIcon.activeSelf )
		{
			Singleton<BattleManager>.Instance.m_PanelDifferCounterIcon.SetActive( false );
		}
		// The value is written even at zero, after the icon is hidden.
		Singleton<BattleManager>.Instance.m_PanelDifferCounter.Counter = turn;
	}
	
	
	//--- Skill Area -----------------------------------------------------------
	
	/// <summary>
	/// スキルサポートの初期化処理
	/// </summary>
	public void ProcSkill_InitSkillSuport()//戦闘が始まったらサポートを初期化するよ
	{
		// Clears temporary buffs, flags and counters on the party, the units and the skill
		// managers. It is called in Start and after each kill, so each battle starts clean.
		Party.DefenceUp = 0;
		Party.AttackWeaknessUp = 0;
		
		Party.ForEachUnit( ( Character unit ) =>
		{
			unit.CharaData.AttackUp				 = 0;//連射アップ
			unit.CharaData.HealUp				 = 0;//回復サポート(発動していたら効いてるだろ発想でいっちゃえば真偽値でいいと思う)
			unit.CharaData.EnemyScan			 = false;//エネミースカウトを発動していたらTrue発動していなかったらFalse
			unit.CharaData.StrongStyle			 = false;//ストロングスタイルを発動していたらTrue発動していなかったらFalse
			unit.CharaData.AllPanelAttack		 = false;//ドローする
            // A virtual attribute still running is ended, and the unit's attack colour returns to
            // its real attribute.
            if( 0 < unit.CharaData.VertualAttributeTurn )
            {
                unit.CharaData.VertualAttributeTurn = 0;
                unit.CharaData.VertualMainAttribute = PlayerUnitData.UnitAttribute.NONE;
                unit.CharaData.VertualSubAttribute  = PlayerUnitData.UnitAttribute.NONE;
				unit.AttackColor = GlobalDefines.EffectAttributeColor[(int)unit.CharaData.GetMainAttribute( false )];
				// [ログ出力追加] 属性変化終了
				Singleton<BattleManager>.Instance.SkillPanel.Open( SkillPanel.UI_TEXT.ATTRIBUTE_CHANGE_E );
			}
            unit.CharaData.JumpAttackTurn		 = -1;
            unit.CharaData.CounterAttackUp		 = 0;
            unit.CharaData.m_DragonEnhance		 = 0;
			unit.CharaData.ClearState();//次スキル分のデータを初期化
			unit.CharaData.SetSealSkillEffectiveTurn( 0 );
		} );
		
		//攻撃力サポートの初期化処理
		Singleton<ActiveSkillManager>.Instance.InitSkillSupport();
		
		
		Party.HartBoost        = 0;//ハートパネルを0にする
		Party.CounterFlg       = false;//カウンター発動状態だったら初期化処理入る
		Party.NeoCounterDamage = 0;//ネオカウンター
		Party.SoulFreeFlg      = false;//ソウルフリー発動していたな
		SelectBattlePanelLength= 0;
		ChaseFlg               = false;//チェイン発動状態だったら初期化
		Party.SuperDefenceSupport = 0;
		DelayEnemyAttackFlg    = false;//エネミーディレイ
		SoulHuntFlg            = false;//ソウルハンティングはスキルバトル SkillBattalPrefabで初期化される
		DelayAttack            = false;//相手の行動を遅延
		WeakDelay              = false;
		Singleton<PanelSkillManager>.Instance.InitTurnSkill();//ターン間スキルの初期化
		CrossfireFlag          = false;//クロスファイア発動した場合オンになります
		
		//ターン１以上経過していた場合の初期値設定
		if( PassiveSkillManager.FindPartySkill(
		    PassiveSkillManager.PassiveSkillType.TURN_ENHANCE ) &&
		    0 < TotalBattleTurn )
		{
			// Enhancement end messages depend on the counters, so they are shown before the
			// counters are zeroed below.
			Singleton<BattleManager>.Instance.SkillPanel.Open( SkillPanel.UI_TEXT.TURN_ENHANCE_E );
		}
		//　ドロップ数が１以上経過していた場合の初期値設定
		if( PassiveSkillManager.FindPartySkill(
		    PassiveSkillManager.PassiveSkillType.DAMAGE_ENHANCE ) &&
		    0 < PartyDamageCount )
		{
			Singleton<BattleManager>.Instance.SkillPanel.Open( SkillPanel.UI_TEXT.DAMAGE_ENHANCE_E );
		}
		//　センター数が１以上経過していた場合の初期値設定
		if( PassiveSkillManager.FindPartySkill(
		    PassiveSkillManager.PassiveSkillType.ATTACK_ENHANCE ) &&
		    0 < PartyAttackCount )
		{
			Singleton<BattleManager>.Instance.SkillPanel.Open( SkillPanel.UI_TEXT.ATTACK_ENHANCE_E );
		}
		
		
		TotalBattleTurn    = 0;//累計何ターンたったか数えるよ
		PartyDamageCount   = 0;//パーティが攻撃を受けた回数
		PartyAttackCount   = 0;//パーティが何回攻撃したか
		TurnAddFlag        = false;//クエストが始まったらいじる判定はまだ
		JumpAttackFlag     = false;
		Singleton<PanelSkillManager>.Instance.Reset_DamageAndUnlimited();
		
		// Attribute correction data is cleared for the new battle.
		for( int i = 0;i < 5;i++ )
		{
			m_AttrCorrectionDamage[i] = 0;
			m_AttrCorrectionCount[i]  = 0;
		}

		m_DvGNormalSkill	= false;
		PassiveSkillManager.InitDvgNormalSkill();
		Singleton<PanelSkillManager>.Instance.ProgressBattleEnds();
	}
	
	public void ResetIgnoreComboCount()
	{
		// Reloads both budgets from the target, or 0 without one, and restarts the combo. It is
		// called at the start of each attack and each enemy turn.
		m_ignoreComboCountLess = ( null == m_targetEnemy ) ? 0 : m_targetEnemy.GetIgnorePartyAttackCountLess();
		m_ignoreComboCountMore = ( null == m_targetEnemy ) ? 0 : m_targetEnemy.GetIgnorePartyAttackCountMore();
		m_TotalComboCount      = 0;
	}
	/// <summary>
	/// Counts one hit and zeroes its damage while the guard holds. With Less 2, the first two hits
	/// are zeroed and the third passes. With More 5, the hit that makes the combo 5 and every later
	/// one are zeroed.
	/// </summary>
	public void CheckDamageByIgnoreComboCount( ref int damage )
	{
		//コンボ数が１以下でないとだめ
		if( 0 < m_ignoreComboCountLess )
		{
			damage = 0;
		}
		m_ignoreComboCountLess--;
		m_TotalComboCount++;
		
		if( 0 < m_ignoreComboCountMore && m_TotalComboCount >= m_ignoreComboCountMore )
		{
			damage = 0;
		}
	}
	/// <summary>
	/// Counts a hit without touching damage.
	/// </summary>
	public void DecrementIgnoreComboCount()
	{
		m_ignoreComboCountLess--;
		m_TotalComboCount++;
	}
	/// <summary>
	/// Counts num hits at once.
	/// </summary>
	public void SubIgnoreComboCount( int num )
	{
		m_ignoreComboCountLess -= num;
		m_TotalComboCount      += num;
	}
	//ダメージ見込みを出した後で発動する為、BattleManagerからではないと呼び出す事が出来ないタイミングになっています
	public void ShowMessageByIgnoreComboCount()
	{
		//ここにきたらコメントが入る
		if ( null != m_targetEnemy && 0 < m_targetEnemy.GetIgnorePartyAttackCountLess() &&
		     0 <= m_ignoreComboCountLess && 0 < m_TotalComboCount )
		{
			// Shown when the enemy has a Less guard, its budget is not yet negative, and at least
			// one hit has been counted.
			Singleton<CommentManager>.Instance.PlayMessage( CommentManager.Message_Name.EnemyLogic_GuardCombo, true );
		}
	}
	/// <summary>
	/// Any of the three sources sends Seq_EnemyAttack into a reflect branch.
	/// </summary>
	private bool IsReflectDamage()
	{
		bool    IS_REFLECT_DAMAGE = ( true  == GodReflect ||
		                              true  == Party.ReflectionFlag ||
		                              0     < PassiveSkillManager.m_ReductionDamage );
		return IS_REFLECT_DAMAGE;
	}
	/// <summary>
	/// Adds the enemy's attack for GodReflect, the REFLECTION passive total, and the reduction
	/// passive's reflection.
	/// </summary>
	private int  GetReflectDamage()
	{
		int damage = 0;
		// 攻撃力の差分をゴッドリフレクションの値として適応
		if( GodReflect )		{ damage += m_targetEnemy.GetAttack( true ); }
		if( Party.ReflectionFlag )
		{
			damage += PartySkillUtil.GetTotalNum_InQuest( PassiveSkillManager.PassiveSkillType.REFLECTION,
			                                              PassiveSkillManager.PassiveSkillParam.PS_Param_num );
		}
		
		damage += PassiveSkillManager.GetReflectionDamage_DamageReductionAndReflection();
		return damage;
	}

	/// <summary>
	/// Finds the unit's party index by tagging it with IsSkillCutin and taking the first tagged
	/// entry in PartyUnit, then plays a super-critical cut-in. The handler waits for the cut-in to
	/// end, deals one jump hit with effects, and hands control to Seq_WaitFinishCount.
	/// </summary>
	public void StartJumpAttack( Character atkUnit )
	{
		atkUnit.CharaData.IsSkillCutin = true;
		int unitNumber = 0;
		for( int i = 0;i < Party.PartyUnit.Length;i++ )
		{
			if( Party.PartyUnit[i].CharaData.IsSkillCutin )
			{
				unitNumber = i;
				break;
			}
		}
		atkUnit.CharaData.IsSkillCutin = false;
		Singleton<CutInDirector>.Instance.SetCriticalFlag( unitNumber, CutInDirector.E_CUTIN_TYPE.SUPER_CRITICAL);
		Singleton<CutInDirector>.Instance.StartCutinAnimation();

		SetNextSequence( new BattleHandler(
			delegate
			{
				//カットインが終わったら演出開始だぜ
				if( Singleton<CutInDirector>.Instance.EndFlg == true )
				{
					BattleManager _batMgr = Singleton<BattleManager>.Instance;
					Singleton<SoundManager>.Instance.PlaySE(SoundManager.SEID.SEIDAttackSlash);

					//============================================================================
					// フィニッシュカウントのスキップ:ここから
					//============================================================================
					
					_batMgr.GetTargetEnemyLifeUI().UpdateLifeBar(0);
					
					// With damageMaxCount 1 and damageCount 0, the finish-effect test below
					// matches this single hit.
					_batMgr.targetEnemy.damageMaxCount = 1;

					UICounterFactory.Release();//カウンター演出前にコンボ表示を初期化しておく
					atkUnit.PlayAnimation( MotionAssign.MotionLabel.SKILL_01, MotionAssign.MotionLabel.WAIT );

					//ここにエフェクトとかの演出を入れます
					PlayerUnitData.UnitAttribute _attribute;
					{//エフェクト再生演出
						//エフェクト再生はここから
						Vector3 _effectPos
							= new Vector3(
								this.transform.position.x,
								this.transform.position.y,
								this.transform.position.z - 0.5f);
						Effect effect = Singleton<ParticleManager>.Instance.CreateAutoDestroyParticle(
							EffectData.EffectID.ATTACK_SPEAR7, _effectPos );
						//再生出来たエフェクトにパーティクル属性を与える
						ParticleSystem[] particleSystems = null;

						_attribute 
							= ConvertServerToClient.ConvertAttribute(Singleton<ActiveSkillManager>.Instance.m_JumpingASMaster.attribute);
						particleSystems = effect.GetComponentsInChildren<ParticleSystem>();
						foreach( ParticleSystem system in particleSystems )
						{
							system.startColor = GlobalDefines.EffectAttributeColor[ (int)_attribute ];
						}
					}

					//ダメージ処理

					int JumpDamage = ActiveSkillManager.GetJumpAttackDamage( atkUnit );

					_batMgr.CheckDamageByIgnoreComboCount( ref JumpDamage );
					_batMgr.CreateTotalDamageUI();


					int damageAttributeIndex = 0;
					bool weekAttr = ActiveSkillManager.CheckAttributeWeak(
						_attribute, ref damageAttributeIndex );
					Vector3 _effectPosEnemy = _batMgr.AddDamageToEnemyBySkill(
						JumpDamage, damageAttributeIndex );

					if( _batMgr.targetEnemy.Life <= 0 && 
					    _batMgr.targetEnemy.damageMaxCount - 1 == _batMgr.targetEnemy.damageCount )
					{
						_batMgr.CreateFinishEffectUI();
					}
					_effectPosEnemy.x -= 0.2f;

					if (false == weekAttr)
					{
						Effect effect = Singleton<ParticleManager>.Instance.CreateAutoDestroyParticle(
							EffectData.EffectID.HIT, _effectPosEnemy,
							( GlobalDefines.BattleEffectStartDelay +
								targetEnemy.damageCount * GlobalDefines.BattleEffectDelay ),false );
						ParticleSystem[] particleSystems = effect.GetComponentsInChildren<ParticleSystem>();
						foreach (ParticleSystem system in particleSystems)
						{
							system.startColor = GlobalDefines.EffectAttributeColor[(int)_attribute];
						}
					}
					else
					{
						Effect effect = Singleton<ParticleManager>.Instance.CreateAutoDestroyParticle(
							EffectData.EffectID.HIT2, _effectPosEnemy,
							( GlobalDefines.BattleEffectStartDelay +
								targetEnemy.damageCount * GlobalDefines.BattleEffectDelay ), false );
						ParticleSystem[] particleSystems = effect.GetComponentsInChildren<ParticleSystem>();
						foreach (ParticleSystem system in particleSystems)
						{
							system.startColor = Enemy.GetColor_Weekness();
						}
					}

					Singleton<ActiveSkillManager>.Instance.FinishJumpAttack();

					// The hit extends the wait and counts toward the next effect delay, and
					// damageMaxCount returns to zero.
					FinishCount += GlobalDefines.BattleEffectDelay;
					targetEnemy.damageCount++;
					Singleton<BattleManager>.Instance.targetEnemy.damageMaxCount = 0;
					//============================================================================
					// フィニッシュカウントのスキップ:ここまで
					//============================================================================
					SetNextSequence( new BattleHandler(Seq_WaitFinishCount), 0f );
				}
			} ) ) ;
	}
	//--------------------- Active skill start
	public void ExecSkillTimeStop( int time, bool ResetCombo )
	{
		// Three nested handlers: about 60 frames after BGM stops, a countdown of `time` seconds
		// with input enabled, then a 1 s pause before Proc_BeforePanelAttack.
		PausePartyEnemyAnim(true);
		Singleton<SelectPanelManager>.Instance.DisableSelect();
		
		this.SkillPanel.Open( SkillPanel.UI_TEXT.TIME_STOP );

		int waitFrame = 60;
		float intervalTime = 0f;
		Singleton<SoundManager>.Instance.StopAllBGM();
		this.m_UISkillCounter.Init( UISkillCounter.CounterMode.SINGLE_COUNTER, time );

		SetNextSequence( new BattleHandler(
			() => {
				//音をすべて止めてから初めてスキル発動
				--waitFrame;
				// waitFrame counts Update frames, so the pause length depends on frame rate.
				if(waitFrame <= 0)
				{
					intervalTime = time;
					TimeStopFlg = true;
					m_UISkillCounter.PlayLoopAnime();
						SetNextSequence( new BattleHandler(
							() => {
								Singleton<SelectPanelManager>.Instance.EnableSelect();
							float backtime = intervalTime;
							intervalTime -= Time.deltaTime;
							// The counter ticks when the whole-second part changes: 2.3 to 1.9
							// ticks once.
							if((int)backtime != (int)intervalTime)
							{
								m_UISkillCounter.CountDown(true);
							}
							if( intervalTime <= 0)
							{
								m_UISkillCounter.Exit();
								Singleton<SoundManager>.Instance.RePlayBGM();
								this.SkillPanel.Open( SkillPanel.UI_TEXT.TIME_START );
								Singleton<SelectPanelManager>.Instance.ClearSelectedPanelAll();
								Singleton<SoundManager>.Instance.PlaySE(SoundManager.SEID.SEIDPanelDisconnect);
								Singleton<SelectPanelManager>.Instance.DisableSelect();
								m_Chain.FadeOut( false );

								// スキル発動後は停止したアニメーションを再生する
								ReplayPartyEnemyAnim(true);
								
								// With the unlimited weapon running, this attack neither counts
								// down nor samples the enemy life again. Turn-cost-zero only skips
								// the count-down.
								if( Singleton<PanelSkillManager>.Instance.UnlimitedWeapon_IsRunning() )
								{
									SkipTurnCountDown();
									Singleton<PanelSkillManager>.Instance.UnlimitedWeapon_End();
									PreEnemyLifeUpdatePass = true;
								}
								else if ( PassiveSkillManager.IsTurnCostZero() )
								{
									SkipTurnCountDown();
								}
								intervalTime = 1f;
								SetNextSequence( new BattleHandler(
									() => {
									intervalTime -= Time.deltaTime;
									if( intervalTime <= 0f)
									{
										if(ResetCombo)
										{
											ResetIgnoreComboCount();
										}
										m_UISkillCounter.gameObject.SetActiveRecursively(false);
										Proc_BeforePanelAttack();
									}
								} ) , 0f );
							}
							}
						) , 0f );
				}
		} ) , 0f );
	}
	
	/// <summary>
	/// Waits 60 frames (intervalTime counts frames at first and seconds later), spins the slot for
	/// 2 s, takes the hit count from AnimationFinish, and waits 1 s. It then steps the enemy's
	/// count down and launches an all-unit attack with that many hits per unit.
	/// </summary>
	public void ExecSkillSlotAttack()
	{
		Singleton<SelectPanelManager>.Instance.DisableSelect();
		this.SkillPanel.Open( SkillPanel.UI_TEXT.SLOT_ZERO1_UI );
		float intervalTime = 60;
		m_SlotAnimation.Init(m_UISkillCounter);
		
		SetNextSequence(new BattleHandler( delegate()
		{
			intervalTime --;
			if(intervalTime <= 0)
			{
				m_UISkillCounter.PlayLoopAnime();
				intervalTime = 2.0f;
				SetNextSequence(new BattleHandler(
					() =>
					{
						intervalTime-= Time.deltaTime;
						m_SlotAnimation.AnimationSlot();
						if(intervalTime <= 0)
						{
							int AttackCount = m_SlotAnimation.AnimationFinish();
							Singleton<SoundManager>.Instance.PlaySE(SoundManager.SEID.SEIDGetTreasure);
							intervalTime = 1.0f;
							
							SetNextSequence(new BattleHandler(
								()=>
								{
									intervalTime -= Time.deltaTime;
									if( intervalTime <= 0)
									{
										ActionCntCountDown();
										m_UISkillCounter.gameObject.SetActiveRecursively(false);
										Singleton<CutInDirector>.Instance.SlotZeroFlg = true;
										SlotOfZeroAttack = true;
										Singleton<BattleManager>.Instance.ResetIgnoreComboCount();
										UpdatePartyBadStatus( false );
										// Bad statuses update as if the turn counted, before the
										// attack starts.
										Proc_StartAllUnitAttack(AttackCount ,SkillPanel.UI_TEXT.SLOT_ZERO2_UI);
										
										Singleton<CutInDirector>.Instance.SlotZeroFlg = false;
									}
								}), 0f);
						}
					}), 0f);
			}
		}), 0f);
	}

	/// <summary>
	/// After 1 s, hands off to ExecSkillSoulAttackExecPanel with the soul cost as the number of
	/// panels still to deal.
	/// </summary>
	public void ExecSkillSoulAttack()
	{
		Singleton<BattleManager>.Instance.ResetIgnoreComboCount();
		Singleton<SelectPanelManager>.Instance.DisableSelect();
		this.SkillPanel.Open( SkillPanel.UI_TEXT.SOUL_ZERO1_UI );
		float intervalTime = 1.0f;
		m_UISkillCounter.Init( UISkillCounter.CounterMode.DOUBLE_COUNTER, Singleton<ActiveSkillManager>.Instance.m_SoulOfZeroCost );
		SetNextSequence(new BattleHandler(
			() =>
			{
				intervalTime -= Time.deltaTime;
				if( intervalTime <= 0)
				{
					m_UISkillCounter.PlayLoopAnime();
					TimeStopFlg = true;
					SetNextSequence(new BattleHandler( ExecSkillSoulAttackExecPanel ), 0f);
				}
			}), 0f);
	}

	/// <summary>
	/// Deals panels in rounds. Each round takes the smaller of the remaining cost and PanelX ×
	/// PanelY, so a cost of 40 on a 6×5 board gives 30, then 10. When cost remains the method
	/// schedules itself again, otherwise it waits 1 s and starts the attack.
	/// </summary>
	public void ExecSkillSoulAttackExecPanel()
	{
		float intervalTime = 0.48f;
		int counter = 0;
		int SpPanelNum = 0;
		SetNextSequence(new BattleHandler(
			delegate() {
			intervalTime -= Time.deltaTime;
			if( intervalTime <= 0)
			{
					//乱数パネル演出実装
					int[] randPopPanel = new int[Singleton<SelectPanelManager>.Instance.PanelX * Singleton<SelectPanelManager>.Instance.PanelY];
					// Slot order is the identity array after ten random swaps, so many slots stay
					// in place.
					for(int i = 0 ; i < randPopPanel.Length; i ++)
					{
						randPopPanel[i] = i;
					}
					for(int i = 0 ; i < 10 ; i ++)
					{
						int indexA = UnityEngine.Random.Range(0 , randPopPanel.Length);
						int indexB = UnityEngine.Random.Range(0 , randPopPanel.Length);
						int SavePanel = randPopPanel[indexA];
						randPopPanel[indexA] = randPopPanel[indexB];
						randPopPanel[indexB] = SavePanel;
					}
					intervalTime = 0;
					
					// １ターンで操作しなければいけないパネル数
					int UseAllPanelNum = 0;
					
					if( Singleton<ActiveSkillManager>.Instance.m_SoulOfZeroCost >= Singleton<SelectPanelManager>.Instance.PanelX * Singleton<SelectPanelManager>.Instance.PanelY)
					{
						counter = Singleton<SelectPanelManager>.Instance.PanelX * Singleton<SelectPanelManager>.Instance.PanelY;
					}
					else
					{
						counter = Singleton<ActiveSkillManager>.Instance.m_SoulOfZeroCost;
					}
					UseAllPanelNum = counter;
					Singleton<SoundManager>.Instance.PlaySE(SoundManager.SEID.SEIDPanelSend);
					Singleton<ActiveSkillManager>.Instance.m_SoulOfZeroCost -= counter;
					
					m_UISkillCounter.SetCounterNum( Singleton<ActiveSkillManager>.Instance.m_SoulOfZeroCost , true );
					
					
					//ソウルフリー用のパネル追加演出
					Singleton<SelectPanelManager>.Instance.m_AlignPanelsStop = true;
					SetNextSequence(new BattleHandler(
						() =>
						{
							intervalTime -= Time.deltaTime;
							if(intervalTime <= 0)
							{
								//パネルを表示する
								if(counter > 0)
								{
									// Panels are dealt every 0.025 s from the end of the shuffled
									// array toward its start.
									counter --;
									bool SPPanelFlg = false;
									Singleton<SelectPanelManager>.Instance.SendBattlePanelListAdd(randPopPanel[counter], out SPPanelFlg);
									if(SPPanelFlg)
									{
										SpPanelNum ++;
									}
									intervalTime = 0.025f;
								}
								else
								{
										PanelCopyFlg = false;
										Singleton<SelectPanelManager>.Instance.m_AlignPanelsStop = false;
										// Special panels dealt this round trigger one panel skill
										// with their count and the round size.
										if(SpPanelNum > 0)
										{
											Singleton<PanelSkillManager>.Instance.ExecPanelSkill(PanelSkillManager.SkillPhase.BATTLE ,SpPanelNum , UseAllPanelNum);
											SpPanelNum = 0;										
										}
										if(Singleton<ActiveSkillManager>.Instance.m_SoulOfZeroCost > 0)
										{
											SetNextSequence(new BattleHandler(ExecSkillSoulAttackExecPanel),0);
										}
										else
										{
											m_UISkillCounter.Exit();
											intervalTime = 1.0f;
											SetNextSequence(new BattleHandler(
												() =>
												{
													intervalTime -= Time.deltaTime;
													if( intervalTime <= 0)
													{
														m_UISkillCounter.gameObject.SetActiveRecursively(false);
														SkillPanel.Open( SkillPanel.UI_TEXT.SOUL_ZERO2_UI );
														Proc_BeforePanelAttack();
													}
												}), 0f);
										}
								}
							}
						}) , 0f );
			}
		}), 0f);

	}

	//================================================================================
	// 無限銃の発動演出
	//================================================================================
	private void StartPanelSkill_UnlimitedWeapon()
	{
		// After 0.5 s the handler calls UnlimitedWeapon_Start every frame until that code
		// schedules another step.
		SetNextSequence( new BattleHandler(
			() =>
			{
				Singleton<PanelSkillManager>.Instance.UnlimitedWeapon_Start();
			} ), 0.5f );
	}

	//================================================================================
	// 各属性１枚連射攻撃処理のパーティに対しての属性セット
	//================================================================================
	public void SetAttrCorrection( int[] attrDmg, int[] attrCnt )
	{
		// Copies up to five entries of each array. Shorter arrays leave the remaining stored
		// values as they were, and null input changes nothing.
		if( null == attrDmg || null == attrCnt ){ return; }
		int tgtCnt = 5;
		int attrDmgLen = attrDmg.Length;
		int attrCntLen = attrCnt.Length;
		for( int i = 0; i < tgtCnt && i < attrDmgLen; ++i )
		{
			m_AttrCorrectionDamage[ i ] = attrDmg[ i ];
		}
		for( int i = 0; i < tgtCnt && i < attrCntLen; ++i )
		{
			m_AttrCorrectionCount[ i ]  =  attrCnt[ i ];
		}
	}
	//================================================================================
	// 各属性１枚連射攻撃処理
	//================================================================================
	public void ExecSkillAttrCorrectionAttack()
	{
		ResetIgnoreComboCount();
		Singleton<SelectPanelManager>.Instance.DisableSelect();
		

		// After 1 s, one frame runs all attribute bursts, starts the damage effects, and hands
		// control to the finish wait.
		SetNextSequence( new BattleHandler(
			() =>
			{
				PartyAttack_AttrCorrectionAttack();
				Singleton<DamageEffectManager>.Instance.StartDamageEffect();
				SetNextSequence(new BattleHandler(Seq_WaitFinishCount), 0f);
			}), 1f );
		
		
	} // End of - private void ExecSkillAttrCorrectionAttack()
	//================================================================================
	//
	//================================================================================
	bool PartyAttack_AttrCorrectionAttack()
	{
		//SE発生
		SoundManager soundMgr = Singleton<SoundManager>.Instance;
		// Hides the enemy gauge, zeroes the hit count and counters, and opens a fresh total label.
		if( null != soundMgr ) { soundMgr.PlaySE( SoundManager.SEID.SEIDAttackSlash ); }

		//一度相手のライフサインを見えないようにしてから突撃する、多分これで見えなくなる
		GetTargetEnemyLifeUI().UpdateLifeBar(0);

		targetEnemy.damageMaxCount = 0;//カウンター倍率をゼロにする
		UICounterFactory.Release();//カウンター表示を基盤する

		CreateTotalDamageUI();//トータルダメージ演出表示

		//ここに入ったらコンボ数をリセットして１けた演出に戻していくのだ
		ResetIgnoreComboCount();

		int _drawingTime = 0;
		int _sumAttackCount = 0;

		// Each attribute with a positive count attacks with its damage that many times. Bursts
		// take effect slots 0, 1, 2 in order, skipping empty attributes, and the return value
		// tells whether any hit was dealt.
		for( int i = 0;i < m_AttrCorrectionCount.Length;i++ )
		{
			if( 0 < m_AttrCorrectionCount[i] )
			{
				PlayerUnitData.UnitAttribute _attr = (PlayerUnitData.UnitAttribute)(byte)i;
				_sumAttackCount += m_AttrCorrectionCount[i];
				AttackDirectDamage( _drawingTime, m_AttrCorrectionDamage[i], m_AttrCorrectionCount[i], _attr );
				++_drawingTime;
			}
		}

		if ( targetEnemy.Life <= 0) 
		{
			CreateFinishEffectUI();
		}
		targetEnemy.damageMaxCount = 0;

		return (0 < _sumAttackCount);
	}
	//================================================================================
	// 固有スキル：騎乗兵nor
	//================================================================================
	public void StartDvGNormalSkill()
	{
		// Units that are not jumping and have DvG hits get a super-critical cut-in and a motion
		// flag, and their hits are added to damageMaxCount.
		int unitNumber = 0 ;
		Party.ForEachUnit((Character unit) =>
		{
			if( unit.CharaData.IsJumpping() == false &&
			    unit.CharaData.m_DvGNormalSkillNum > 0 )
			{
				Singleton<CutInDirector>.Instance.SetCriticalFlag(unitNumber, CutInDirector.E_CUTIN_TYPE.SUPER_CRITICAL );
				m_targetEnemy.damageMaxCount += unit.CharaData.m_DvGNormalSkillNum;
				unit.CharaData.IsMotionFlg = true;
			}
			unitNumber++;
		} );
		
		Singleton<CutInDirector>.Instance.StartCutinAnimation();
		SetNextSequence( new BattleHandler(  DvGNormalSkillAttack  ), 0f );
	}
	
	public void DvGNormalSkillAttack()
	{
		// Once the cut-in ends, each flagged unit deals m_DvGNormalSkillNum hits of its num_01
		// value, multiplied by BattleSkillWeeknessScale against a weak attribute. Every hit goes
		// through the combo check, attack logic and life change, then adds to the wait.
		if( Singleton<CutInDirector>.Instance.EndFlg == true )
		{
			int DamageEffectID = 0 ;
			Singleton<DamageEffectManager>.Instance.InitEffectInfos();
			
			Singleton<SoundManager>.Instance.PlaySE(SoundManager.SEID.SEIDAttackSlash);
            
			Party.ForEachUnit( ( Character unit ) =>
			{
				if( unit.CharaData.IsMotionFlg )
				{
					Singleton<BattleManager>.Instance.SkillPanel.Open( SkillPanel.UI_TEXT.SKILL_NAME_S, unit.CharaData.m_PtMaster.name, true );

					unit.PlayAnimation( MotionAssign.MotionLabel.ATTACK, MotionAssign.MotionLabel.WAIT );
					unit.PlayAttackEffect();
					unit.CharaData.IsMotionFlg = false ;
					
					int attackParam = unit.CharaData.m_PtMaster.num_01;
					
					//弱点属性の計算、弱点属性に一致しているならここに入る
					int damageAttributeIndex = 0;
					Color StrongColor = Color.white ;
					
					Color Damagecolor = unit.AttackColor ;
					
					bool weekAttr = unit.CheckWeakness( this.m_targetEnemy.Attribute, ref damageAttributeIndex);
					
					if( weekAttr )
					{
						//弱点属性のインデックスが０以上通ったら
						if( 0 < damageAttributeIndex )
						{
							//感じのPTに合わせた色に変更させる
							StrongColor = GlobalDefines.GetWeakDamageAttrColor( damageAttributeIndex ) ;
							Damagecolor = GlobalDefines.GetWeakDamageAttrColor( damageAttributeIndex ) ;
						}
						else
						{
							//感じのPTに合わせた色に変更させる
							StrongColor = Enemy.GetColor_Weekness() ;
							Damagecolor = Enemy.GetColor_Weekness() ;
						}
					}
					
					Singleton<DamageEffectManager>.Instance.SetDamageEffect( DamageEffectID, unit.CharaData.m_DvGNormalSkillNum, weekAttr, Damagecolor, StrongColor) ;
					

					for(int Count = 0 ; Count < unit.CharaData.m_DvGNormalSkillNum ; Count++)
					{
						int damage = attackParam;
						//弱点属性を突いているなら通常ダメージ×弱点係数に変換される
						if( weekAttr )
						{
							damage = (int)(damage * GlobalDefines.BattleSkillWeeknessScale);
						}
						// 疑似コンボ
						Singleton<BattleManager>.Instance.CheckDamageByIgnoreComboCount( ref damage );
						CreateTotalDamageUI();
						if( Singleton<BattleManager>.Instance.targetEnemy.attackLogicManager != null )
						{
							Singleton<BattleManager>.Instance.targetEnemy.attackLogicManager.ExecReceiveDamage(ref damage);
						}
						m_targetEnemy.FluctuationLife( ref damage );
						Singleton<DamageEffectManager>.Instance.AddDamage(DamageEffectID, damage);//ダメージ演出を表示

						// The hit that empties the enemy's life on the last expected hit shows the
						// finish effect.
						if( m_targetEnemy.Life <= 0 &&
						    m_targetEnemy.damageMaxCount - 1 == m_targetEnemy.damageCount )
						{
							CreateFinishEffectUI();
						}

						FinishCount += GlobalDefines.BattleEffectDelay;
						m_targetEnemy.damageCount++;
					}
					DamageEffectID++;
				}
			} );
			
			Singleton<DamageEffectManager>.Instance.StartDamageEffect();

			//ドライブショットを初期化
			PassiveSkillManager.InitDvgNormalSkill();

			SetNextSequence( new BattleHandler(Seq_WaitFinishCount), 0f );
		}
	}
	//とーたる連撃を特殊連撃よりも前に発動するメソッド「チェイン・クロスファイア」
	public int GetDoubleAttackRate()//とびかかりかクロスファイアを発動するかどうか
	{
		//プレイヤーの素数を参照して他の処理を行う
		int DoubleBonus = PartySkillUtil.GetTotalNum_InQuest( PassiveSkillManager.PassiveSkillType.DOUBLE_ATTACK,
		                                                      PassiveSkillManager.PassiveSkillParam.PS_Param_num );
		DoubleBonus += PassiveSkillManager.GetMasterOfPanel();//マスターオブパネル追加
		// The selection length counts one point per panel. ProcSkill_CheckDoubleAttack compares
		// the total with a 0..99 roll, so a total of 100 or more always succeeds.
		DoubleBonus += SelectBattlePanelLength;
		DoubleBonus += PassiveSkillManager.GetSoulDoubleCounter();//ソウルダブルカウンター追加
		DoubleBonus += PassiveSkillManager.GetLifeDoubleCounter();//ライフダブルカウンター追加
		DoubleBonus += PassiveSkillManager.GetMinimumPowerNum();//アーツ・ミニマムパワー追加
		DoubleBonus += PassiveSkillManager.GetSoulPower10();
		DoubleBonus += PassiveSkillManager.GetChaseCupportDoubleAttackRate();
		DoubleBonus += PassiveSkillManager.GetFusionBlastDoubleAttackRate();

		return DoubleBonus;
	}
	//
	public int ExecArcaneCrow()
	{
		//アーツ・アーケインクロウ追加
		int IntAttackArcaneBonus = 0;
		
		// Party total of ARCANE_CROW when the skill is present, otherwise 0.
		if( PassiveSkillManager.FindPartySkill(PassiveSkillManager.PassiveSkillType.ARCANE_CROW) )
		{
			IntAttackArcaneBonus = PartySkillUtil.GetTotalNum_InQuest( PassiveSkillManager.PassiveSkillType.ARCANE_CROW,
			                                                           PassiveSkillManager.PassiveSkillParam.PS_Param_num );
		}
		return IntAttackArcaneBonus;
	}
	public void EffectAttackLifeRecover( int healNum )
	{
		// Zero does nothing. Any other value plays the drain effect and goes to HealLifeSkill.
		if( 0 != healNum )
		{
			//不明なエフェクトを発動(アイテム発動・エクストラ効果)
			Singleton<ParticleManager>.Instance.CreateAutoDestroyParticle(EffectData.EffectID.DRAIN_1, this.EffectPos.transform.position);
			//ライフ回復
			Party.HealLifeSkill( healNum, true );
		}
	}
	
	public void SetBattleSetUpSkillUI ()
	{
		// No banners without a target or for ARNOLD-type enemies. Otherwise every skill banner
		// that applies to this enemy is shown at battle start.
		if( null == targetEnemy ){ return; }
		if( (byte)Enemy.EnemyType.ARNOLD == targetEnemy.Type ){ return; }

		OpenDragonKillerUI();
		
		//虫一括感知専用
		if ( targetEnemy.Type == (int)Enemy.EnemyType.INSECT && 
		     PassiveSkillManager.FindPartySkill( PassiveSkillManager.PassiveSkillType.DEATH_KILLER ) )
		{//死神特効
			this.SkillPanel.Open(SkillPanel.UI_TEXT.DEATH_KILL);
		}
		
		if ( targetEnemy.m_EnemyData.IsUnitEnemy()
		     && PassiveSkillManager.FindPartySkill( PassiveSkillManager.PassiveSkillType.UNIT_ENEMY_KILLER ) )
		{//ユニット敵特攻
			this.SkillPanel.Open( SkillPanel.UI_TEXT.UNITENEMT_KILL );
		}
		
		if ( PassiveSkillManager.GetAttributeKillerNum( targetEnemy.Attribute ) > 0 )
		{//属性特効
			// The banner follows the enemy's attribute converted to the client enum. Unknown
			// values show nothing.
			switch( ConvertServerToClient.ConvertAttribute(targetEnemy.Attribute) )
			{
			case PlayerUnitData.UnitAttribute.NONE:
				Singleton<BattleManager>.Instance.SkillPanel.Open( SkillPanel.UI_TEXT.NONE_KILL );
				break;
			case PlayerUnitData.UnitAttribute.FIRE:
				Singleton<BattleManager>.Instance.SkillPanel.Open( SkillPanel.UI_TEXT.FIRE_KILL );
				break;
			case PlayerUnitData.UnitAttribute.WATER:
				Singleton<BattleManager>.Instance.SkillPanel.Open( SkillPanel.UI_TEXT.WATER_KILL );
				break;
			case PlayerUnitData.UnitAttribute.LIGHT:
				Singleton<BattleManager>.Instance.SkillPanel.Open( SkillPanel.UI_TEXT.LIGHT_KILL );
				break;
			case PlayerUnitData.UnitAttribute.DARK:
				Singleton<BattleManager>.Instance.SkillPanel.Open( SkillPanel.UI_TEXT.DARK_KILL );
				break;
			default:
				break;
			}
		}
		if ( PassiveSkillManager.GetElementForceNum() > 0 )
		{
			this.SkillPanel.Open( SkillPanel.UI_TEXT.ELEMENT_FORCE );
		}
		if ( PassiveSkillManager.FindPartySkill(  PassiveSkillManager.PassiveSkillType.TURN_ENHANCE ) )
		{
			Singleton<BattleManager>.Instance.SkillPanel.Open( SkillPanel.UI_TEXT.TURN_ENHANCE_S );
		}
		//移動時間ドロップ数が１以上の場合はUIを表示
		if (PassiveSkillManager.FindPartySkill(  PassiveSkillManager.PassiveSkillType.MOVE_ENHANCE ) &&
		    0 < Singleton<LevelPanelManager>.Instance.QuestStepCount )
		{
			// Shown only after at least one quest step.
			Singleton<BattleManager>.Instance.SkillPanel.Open( SkillPanel.UI_TEXT.MOVE_ENHANCE_UI );
		}
	}
	
	public void OpenDragonKillerUI()
	{
		// Dragons by data flag or by injection show the killer and slayer banners the party has.
		if ( targetEnemy.m_EnemyData.DragonFlag == 1 || targetEnemy.IsDragonInjection )
		{
			if ( PassiveSkillManager.FindPartySkill( PassiveSkillManager.PassiveSkillType.DRAGON_KILLER ) || 
			     PassiveSkillManager.FindPartySkill( PassiveSkillManager.PassiveSkillType.DOUBLE_KILLER ) )
			{
				this.SkillPanel.Open( SkillPanel.UI_TEXT.DRAGON_KILL );
			}
			if( PassiveSkillManager.FindPartySkill(PassiveSkillManager.PassiveSkillType.Dragon_Slayer) )
			{
				this.SkillPanel.Open( SkillPanel.UI_TEXT.DRAGON_SLAYER_UI );
			}
		}
	}

	//エネミーディレイのポイントを取る方です。

	private bool CheckDelayEnemyAttack()
	{
		// Succeeds when Param exceeds a 0..99 roll: 100 or more always delays, 0 or less never.
		int Param = PassiveSkillManager.GetGravityAttackRate() + m_AcceParam_DelayEnemyRate;
		
		//エネミーディレイ発動のタイミングはここだよ
		bool DelayFlg = false;
		int Rand = UnityEngine.Random.Range(0, 100);
		if( Param > Rand)
		{
			DelayFlg = true;
		}
		return DelayFlg;
	}
	
	private void AttackDirectDamage( int attackId, int finalDamage , int comboNum, PlayerUnitData.UnitAttribute damageAttr )
	{
		// A weak hit multiplies damage by BattleSkillWeeknessScale once, before the loop. Each of
		// comboNum hits then goes through the combo check and normal damage and extends the wait.
		int damage = finalDamage;
		
		Color ParticleColor = GlobalDefines.EffectAttributeColor[(int)damageAttr];
		
		int damageAttributeIndex = 0;
		//弱点属性を突いているならドロップする数値をプラス補正がかる。
		bool weekAttr = ActiveSkillManager.CheckAttributeWeak( damageAttr, damageAttr, ref damageAttributeIndex );
		Color StrongColor = GlobalDefines.GetEffectAttrColor( PlayerUnitData.UnitAttribute.NONE ) ;
		Color Damagecolor = ParticleColor ;

		if( weekAttr )
		{
			//弱点属性のダメージはここに依存する
			damage = (int)( damage * GlobalDefines.BattleSkillWeeknessScale );
			StrongColor = GlobalDefines.GetWeakDamageAttrColor( damageAttributeIndex ) ;
		}
		
		//計算の都合でここにダメージポップアップの表示を入れる
		Singleton<DamageEffectManager>.Instance.SetDamageEffect(attackId, comboNum, weekAttr, Damagecolor, StrongColor);
		
		int Damage = 0;
		for (int Count = 0; Count < comboNum ; Count++)
		{
			Damage = damage;
			CheckDamageByIgnoreComboCount( ref Damage );
			AddDamageToEnemyByNormal( ref Damage, attackId );
			FinishCount += GlobalDefines.BattleEffectDelay;
			targetEnemy.damageCount++;
		}
	}

	// 先制攻撃の有無
	private bool ProcSkill_CheckFirstAttack()
	{
		//=== 先制攻撃の処理 ===
		//  【クイックブラスト】掛けているかどうか調べる。
		bool _isFirstAttack = false;
		// Only the quick-blast check decides a first attack.
		_isFirstAttack      |= PassiveSkillManager.CheckQuickBrast();
		
		return _isFirstAttack;
	}

	private void ProcSkill_ExecFirstAttack()
	{
		// After the blast, both first-attack flags are off, so input waits for the cut-in's attack
		// to finish.
		ProcSkill_ExecQuickBlast();
		
		m_PartyFirstAttack = false;//先制攻撃後にフラグをオフにしておくよ
		DelayAttack = false;
	}

	private void ProcSkill_ExecQuickBlast()
	{
		// Passes -5 to FluctuationSoul, shows a -5 popup, and attacks once with every unit.
		Party.FluctuationSoul(-5);
		UICounterFactory.SoulSubCreate(-5, false);      // ソウル減算演出
		//先制攻撃発動タイミング
		Proc_StartAllUnitAttack( 1, SkillPanel.UI_TEXT.QUICK_BRAST );
	}

	public void RunShuffleAttack()
	{
		m_IsRunningShuffleAttack = true;
	}

	public bool isRunningShuffleAttack
	{
		get { return m_IsRunningShuffleAttack; }
	}


	// 特定タイミングのDOT処理
	private void ProcSkill_ExecTurnDamage()
	{
		//カースのダメージ計算
		Singleton<ActiveSkillManager>.Instance.ExecCurse();
		//アクティブスキルのダメージ計算(ディレイダメージ、補助効果(ディレイ毒、ガードデバフ等))
		Singleton<ActiveSkillManager>.Instance.ExecDelayDamage();
		
	
		//エネミーダメージリミット
		Singleton<PanelSkillManager>.Instance.LimitEnemyDamage_Exec();
	}
	
	/// <summary>
	/// Advances every per-turn skill timer by one turn and calls the enemy's end-of-player-turn
	/// hook.
	/// </summary>
	private void ProcSkill_ProgressTurn()
	{
		//アクティブスキル中に掛かっているスキルの更新(効果終了・効果数値の更新)
        Singleton<ActiveSkillManager>.Instance.ProgressTurn(true);
		Singleton<PanelSkillManager>.Instance.ProgressTurn(true);
		Party.ProgressTurn();
		targetEnemy.ExecEndPlayerTurn();
	}

	private void ProcSkill_ExecPartyAttack_OnLast()
	{
		// The skip flag is read before any hook runs, and both turn progress and bad statuses
		// follow it.
		bool _isSkipTurnCountDown = m_SkipTurnCountDown;

		Party.SoulFreeFlg = false;
		TimeStopFlg       = false;
		Singleton<ActiveSkillManager>.Instance.InitMultiAttack();
		Singleton<ActiveSkillManager>.Instance.InitAttributeNextAtkUp();
		DifferAttackUp    = 0;
		
		PassiveSkillManager.ProcessPanelActionLast();
		if( !_isSkipTurnCountDown )
		{
			ProcSkill_ProgressTurn();
		}
		
		// スキル中はスキルを動かさないので、ここで初めてスキル効果が消える
		// スキルのアップが終わった後にスキルの終了処理を実行する
		UpdatePartyBadStatus( _isSkipTurnCountDown );
	}

	private void UpdatePartyBadStatus( bool isSkipTurnCountDown )
	{
		foreach( Character unit in Party.PartyUnit )
		{
			if( null == unit )
			{
				continue;
			}
			unit.UpdateBadStatus( isSkipTurnCountDown );
		}
	}

	/// <summary>
	/// Clears counter and chase state after an all-unit attack. Only the slot attack advances turn
	/// progress here.
	/// </summary>
	private void ProcSkill_ExecAllUnitAttack_OnLast()
	{
		Party.CounterFlg          = false;
		Party.ChaseSupportFlg     = false;
		Party.NeoCounterDamage    = 0;
		Party.ChaseEnhanceFlag    = false;
		
		Singleton<ActiveSkillManager>.Instance.InitMultiAttack();
		Singleton<ActiveSkillManager>.Instance.InitAttributeNextAtkUp();
		
		//スキルの数値を更新しておく
		if( true == SlotOfZeroAttack )
		{
			ProcSkill_ProgressTurn();
			SlotOfZeroAttack = false;
		}
	}

	/// <summary>
	/// Turn-end hooks for the party and passives, the thrust delay, and the guard message. The
	/// enemy UI is refreshed and the counter flag is lowered.
	/// </summary>
	private void ProcSkill_BeforeCheckDeath()
	{
		Party.OnTurnEnd();
		PassiveSkillManager.OnTurnEnd();
		
		// ディレイエネミーは１度だけ掛かるので、ここで解除する
		ProcSkill_DelayEnemyTurnByThrust();
		
		m_CompleteBeforeDeathCheck = false;
		ShowMessageByIgnoreComboCount();
		
		//ここにUI更新ボタンを仕込む
		Singleton<UIStatusManager>.Instance.CheckEnemyUI = true;
		SelectPanelManager _selectPanelMgr = Singleton<SelectPanelManager>.Instance;
		if( null != _selectPanelMgr )
		{
			_selectPanelMgr.m_IsEnemyLogicCounter = false;
		}
	}

	private void ProcSkill_DelayEnemyTurnByThrust()
	{
		//もうチェックが入ってたら終わろう
		if( m_CompleteBeforeDeathCheck )
		{
			return;
		}
		
		// A pending thrust delay pushes the enemy back one turn with the text but without
		// DelayEnemyTurn's soul effect. The separate effect plays only when IsActionCntVal is
		// false.
		if (m_DelayEnemyTurnByThrust)
		{
			if( false == m_targetEnemy.attackLogicManager.IsActionCntVal() )
			{
				Vector3	vEffectPos = GetTargetEnemyTurnCounterPosition(0.1f);
				Singleton<ParticleManager>.Instance.CreateAutoDestroyParticle(EffectData.EffectID.UI_SOUL_UP, vEffectPos);
			}
			DelayEnemyTurn(1, true, false);//行動ターンを遅らせる(先制攻撃or瞬光の刻)
			m_DelayEnemyTurnByThrust = false;
		}
		m_CompleteBeforeDeathCheck = true;
	}
	//==============================================================================
	// 敵のアクション数を減らす時の処理
	//==============================================================================
	private void ProcSkill_DelayEnemyTurnOnSetActionCnt()
	{
		//ディレイエネミー　例）バックアタック・罠)
		targetEnemy.FluctuateActionCntBySkill();
	
		// Param is TURNSPEED_GRADEUP plus the first-attack rate, capped at 100. A roll below Param
		// sets the delay, except against ARNOLD-type enemies or while a restore is still pending.
		if( Party.Life > 0)
		{	
			//敵の行動を遅らせる。(TurnSpeed)
			int Param = PartySkillUtil.GetTotalNum_InQuest( PassiveSkillManager.PassiveSkillType.TURNSPEED_GRADEUP,
			                                                PassiveSkillManager.PassiveSkillParam.PS_Param_num );
			// グラビレイドによる補正をすぐにターンスピードに反映させる.
			Param += AccessoryParty.GetFirstAtkRate();
			if( 100 < Param )
			{
				Param = 100;
			}

			int Rand = UnityEngine.Random.Range(0, 100);
			if (Param > Rand && m_targetEnemy.Type != (byte)Enemy.EnemyType.ARNOLD && m_RestoreEnemyActive == 0)
			{
				m_DelayEnemyTurnByThrust = true;
			}
		}
	}
	

	//敵の行動を遅らせる。(先制攻撃or瞬光の刻)　これは上限などがないのかな
	private void ProcSkill_ExecOnDelayEnemyTurn()
	{
		//先制攻撃の調節
		if( true == PassiveSkillManager.GetDelayAttack() )
		{
			// A pending delayed attack may be queued whenever the enemy is delayed.
			DelayAttack = true;
		}
        PassiveSkillManager.ExecDelayHealer();
	}
	
	
	/// <summary>
	/// パーティ復活の処理
	/// </summary>
	private bool ProcSkill_CheckOnPartyDied()
	{
		// Only a stored active-skill resurrection can revive the party.
		bool _canResurrection = false;

		_canResurrection |= Singleton<ActiveSkillManager>.Instance.m_Resurrection;
		
		return _canResurrection;
	}
	
	private void ProcSkill_ExecOnPartyDied()
	{
		Singleton<BattleManager>.Instance.SkillPanel.Open(SkillPanel.UI_TEXT.RESURRECTION1_UI);
		// Heals m_ResurrectionNum percent of max life, so 30 of 1000 gives 300, then uses up the
		// resurrection.
		float ResurrectionHeal = Party.MaxLife * ( Singleton<ActiveSkillManager>.Instance.m_ResurrectionNum * 0.01f);
		Party.HealLifeSkill((int)ResurrectionHeal, true);
		Singleton<ActiveSkillManager>.Instance.m_Resurrection = false;
		Singleton<ActiveSkillManager>.Instance.m_ResurrectionNum = 0;

		if ( false == DelayAttack )
		{
			Singleton<SelectPanelManager>.Instance.EnableSelect();
		}
	}
	
	private void ProcSkill_ExecOnKillEnemy()
	{
		// Kill rewards are skipped for ARNOLD-type enemies.
		if( (byte)Enemy.EnemyType.ARNOLD != m_targetEnemy.Type )
		{
			//==============================================================================
			// 併走ボーナス
			//==============================================================================
			PassiveSkillManager.ExecSerialLifeUp();

			//==============================================================================
			// (ドレインリザレクション)
			//==============================================================================
			int _healAttributeDrain  = PassiveSkillManager.GetAttributeDrainLife();
			
			if(_healAttributeDrain > 0)
			{
				Party.HealLifeSkill(_healAttributeDrain, true);
				
				this.SkillPanel.Open(SkillPanel.UI_TEXT.RECOVER);
			}

			Party.ForEachUnit( ( Character unit ) =>
			                  {
				unit.CharaData.AddLimitPointByKill();
			} );
		}
	}
	
	/// <summary>
	/// End-of-attack skill effects. It returns 0.5 s when blood drain healed, else 0.
	/// </summary>
	private float ProcSkill_OnEndWaitFinishCount()
	{
		float waitTime = 0f;
		
		targetEnemy.ExecOnWaitFinishCount();
		if( targetEnemy.IsAlive() )
		{
			// Delay flags apply only against a living enemy and are cleared once applied.
			if( DelayEnemyAttackFlg || WeakDelay )
			{
				//敵のアクション遅延（敵の行動を遅らせる①）
				DelayEnemyTurn( 1, true, true );
				
				//ここで初期化を行う
				DelayEnemyAttackFlg = false;
				WeakDelay = false;
			}
		}
		
		//追撃の時にソウルドレイン発動
		if( SoulHuntFlg )
		{
			this.SkillPanel.Open( SkillPanel.UI_TEXT.SOUL_HUNT );

			Party.FluctuationSoul(-1);
			UICounterFactory.SoulSubCreate(-1, false);      // ソウル減算演出

			SoulHuntFlg = false;
		}
		
		
		PassiveSkillManager.InitSlashPanelLinkNum();
		Singleton<PanelSkillManager>.Instance.ProgressPlayerAttackEnd();
		
		
		int HealCount = 0;
		float tmp = 0.0f;
		
		//記憶の檻追加
		if(PassiveSkillManager.FindPartySkill(PassiveSkillManager.PassiveSkillType.AUTO_ARCANE))
		{
			//残弾が１以上？で調べる
			if( (PrevEnemyLife_AutoArcane - m_targetEnemy.Life) > 0)
			{
				//発動することがわかったら、パーティーのかず分のカードのパラメーターを足して発動量を決める
				int addPer = PartySkillUtil.GetTotalNum_InQuest( PassiveSkillManager.PassiveSkillType.AUTO_ARCANE,
				                                                 PassiveSkillManager.PassiveSkillParam.PS_Param_num );
				// AUTO_ARCANE: life lost 400 at addPer 25 gives 100 healing.
				tmp = (( PrevEnemyLife_AutoArcane - m_targetEnemy.Life) * (addPer * 0.01f));
				HealCount += (int)tmp;
			}
		}

		//ドレイン発動のフラグがTrueの場合
		PrevEnemyLife_AutoArcane = m_targetEnemy.Life;
		// Blood drain heals BloodDrainNum percent of the life lost this attack, using the higher
		// of this and the panel value: 500 lost at 20 gives 100. All drain state is then reset.
		if(BloodDrain || Singleton<PanelSkillManager>.Instance.m_BloodDrain)
		{
			if( PrevEnemyLife - m_targetEnemy.Life > 0)
			{
				if( BloodDrainNum < Singleton<PanelSkillManager>.Instance.m_BloodDrainNum )
				{
					BloodDrainNum = Singleton<PanelSkillManager>.Instance.m_BloodDrainNum;
				}
				
				//不明なエフェクトを発動
				Singleton<ParticleManager>.Instance.CreateAutoDestroyParticle(EffectData.EffectID.DRAIN_1, this.EffectPos.transform.position);
				
				tmp = (( PrevEnemyLife - m_targetEnemy.Life ) * (BloodDrainNum * 0.01f));
				HealCount += (int)tmp;
				
				//HP回復したらFlagをオフにしてリセット
				BloodDrain = false;
				PrevEnemyLife = 0;
				BloodDrainNum = 0;
				PreEnemyLifeUpdatePass = false;
				
				//支援スキルの反映をパネル連鎖でも反映させる
				Singleton<PanelSkillManager>.Instance.m_BloodDrain = false;
				Singleton<PanelSkillManager>.Instance.m_BloodDrainNum = 0;
				
				//ライフ回復0.5s待つ
				waitTime = 0.5f;
			}else{
				waitTime = 0f;
			}
		}else{
			waitTime = 0f;
		}
		
		
		// Drain and arcane healing are applied together once.
		if( HealCount > 0){
			Party.HealLifeSkill( HealCount, true );
		}
		return waitTime;
	}
	
	/// <summary>
	/// Never in the tutorial. A chase happens when a 0..99 roll is below GetDoubleAttackRate and
	/// either hits are expected or an AllPanelAttack unit used classes 0 to 3. Otherwise a pending
	/// soul-link chase flag causes it when hits are expected. The panel flag is cleared either way.
	/// </summary>
	public bool ProcSkill_CheckDoubleAttack()//パネル枚数でチェインとかけるか調べるよ
	{
		//チュートリアルだと無効
		if( ClientData.IsTutorialQuest() == true ){ return false ; }

		bool CheckDoubleSkill = false;
		int DoubleBonus = GetDoubleAttackRate();
		bool allpanelFlg = false;
		
		Party.ForEachUnit( ( Character unit ) =>
		{
			//全パネル行動状態ならチェインを固定で発動するかも
            if (unit.CharaData.AllPanelAttack)
            {//全パネル攻撃
				byte _atkPanelSum = 0;
				for( int i = 0; i < 4; ++i )
				{
					_atkPanelSum         += classParam[i].AttackCnt;
				}
                if (_atkPanelSum != 0)
				{
					allpanelFlg = true;
                }
            }
		} );
		
		if( UnityEngine.Random.Range(0, 100) < DoubleBonus &&
		    ( m_targetEnemy.damageMaxCount > 0 || allpanelFlg ) )
		{
			CheckDoubleSkill = true;
		}
		else
		{
            // Soul Link Chase
            if ( Singleton<PanelSkillManager>.Instance.m_ChaseFlag && m_targetEnemy.damageMaxCount > 0 )
            {
                CheckDoubleSkill = true;
            }
            else
            {
                CheckDoubleSkill = false;
            }
        }
        Singleton<PanelSkillManager>.Instance.m_ChaseFlag = false;
		
		return CheckDoubleSkill;
	}

	/// <summary>
	/// Prepares a chase: enhance on, counters off, optional soul gain and chase support, and a
	/// crossfire when fusion blast succeeds.
	/// </summary>
	private void ProcSkill_ExecOnDoubleAttack()
	{
		//チェイン演出時に入ります
		Party.ChaseEnhanceFlag    = true;
		
		//カウンター攻撃を禁止する
		Party.CounterFlg          = false;
		Party.NeoCounterDamage    = 0;

		int SoulGetNum = PassiveSkillManager.GetNonOverRapPartySkill(PassiveSkillManager.PassiveSkillType.CHASE_SOUL_GET,
		                                                             PassiveSkillManager.PassiveSkillParam.PS_Param_num);
		if(SoulGetNum > 0){
			Party.FluctuationSoul( - SoulGetNum );
			UICounterFactory.SoulSubCreate(-SoulGetNum, false);      // ソウル減算演出
			this.SkillPanel.Open(SkillPanel.UI_TEXT.SOUL_HUNT);
		}
		
		if(PassiveSkillManager.FindPartySkill(PassiveSkillManager.PassiveSkillType.CHASE_SUPPORT))
		{
			Party.ChaseSupportFlg = true;
		}
		//ここにフュージョンブラストの処理を入れる
		if( PassiveSkillManager.CheckFusionBlast() )
		{
			CrossfireFlag = true;
		}
	}

	private void ProcSkill_ExecOnPlayerDamage( int damage )
	{
		//パッシブスキルプレイヤーが受けたダメージが０以上だな
		if( 0 < damage ){
            if( PassiveSkillManager.FindPartySkill( PassiveSkillManager.PassiveSkillType.DAMAGE_ENHANCE ) &&
			    false == PassiveSkillManager.CheckCountWithUpperLimit( PassiveSkillManager.PassiveSkillType.DAMAGE_ENHANCE, PartyDamageCount ) )
			{
				Singleton<BattleManager>.Instance.SkillPanel.Open( SkillPanel.UI_TEXT.DAMAGE_ENHANCE_S );
			}
			// Each positive hit on the party adds one to PartyDamageCount.
			PartyDamageCount += 1;
		}
	}


	//================================================================================
	// BossRush.
	//================================================================================
	private bool CheckBossRushNext()
	{
		// True only in a multi-boss arrangement while the index still points inside bossList. With
		// 3 bosses, indices 0 to 2 pass and 3 fails.
		MasterDataRTD.EnemyArrangeTable _data = ClientData.m_EnemyArrange;
		
		if( null == _data || null == _data.bossList || _data.bossList.Count <= 1 )
		{
			return false;
		}

		if( _data.bossList.Count <= m_BossRushIndex )
		{
			return false;
		}

		return true;
	}

	/// <summary>
	/// True once the index has moved past the first boss.
	/// </summary>
	private bool EnableBossRush()
	{
		return (0 < m_BossRushIndex);
	}

	/// <summary>
	/// Puts the step machine back at START with the camera change assumed.
	/// </summary>
	private void BossRushInit()
	{
		m_BossRushStep = eBossRushStep.START;
		m_BossRushTimer = 0f;
		m_BossRushChangeCamera = true;
	}
	
	/// <summary>
	/// Walks the boss-rush intro one sub-step per call: make the boss, show the notice, fade the
	/// BGM and screen, move the boss in with the camera and party at their final poses, fade back,
	/// then re-enter battle.
	/// </summary>
	private void Seq_BossRush()
	{
		SoundManager  _soundmgr = Singleton<SoundManager>.Instance;

		switch( m_BossRushStep )
		{
			case eBossRushStep.START:
				// Waits for the get-unit banner. A missing target becomes the next boss from
				// bossList, spawned off screen.
				if( null == GetUnitSprite || null == GetUnitSprite.animation || false == GetUnitSprite.animation.isPlaying )
				{
					EnemyManager  _enemymgr   = Singleton<EnemyManager>.Instance;
					Enemy _enemy    = this.m_targetEnemy;
					if( null == _enemy )
					{
						MasterDataRTD.EnemyArrange _arrange = ClientData.m_EnemyArrange.bossList[m_BossRushIndex];
						LevelCell  _currentCell = Singleton<LevelCellManager>.Instance.CurrentLevelCell;
						_enemy = _enemymgr.AddBoss(_arrange.enemy_id, _arrange,
						                                                  _currentCell.IndexX, _currentCell.IndexY, POS_SCREEN_OUT);
						_enemymgr.SetCurrentEnemy(_enemy);
					}
					this.m_targetEnemy = _enemy;
					m_BossRushTimer = BOSSRUSH_UI_WAIT_TIME;
					m_BossRushStep = eBossRushStep.WAIT_NOTICE_UI_START;
				}
				break;
			case eBossRushStep.START_RESTORE:
				// Restore path: after the run motion, the party switches to the wait motion and
				// the normal steps follow.
				m_BossRushTimer -= Time.deltaTime;
				if( m_BossRushTimer <= 0f )
				{
					Party.ForEachUnit((Character unit) =>
					                  {
						unit.PlayAnimation( MotionAssign.MotionLabel.WAIT );
					});
					m_BossRushStep = eBossRushStep.START;
				}
				break;
			case eBossRushStep.WAIT_NOTICE_UI_START:
				m_BossRushTimer -= Time.deltaTime;
				if( m_BossRushTimer <= 0f )
				{
					if( null != _soundmgr )
					{
						_soundmgr.PlaySE( SoundManager.SEID.SEIDAttackFireBreath );
					}
					if( null != Singleton<QuestUIManager>.Instance )
					{
						Singleton<QuestUIManager>.Instance.PlayBossRushAppear();
					}
					m_BossRushTimer = BOSSRUSH_BGM_FADEOUT_DELAY;
					m_BossRushStep = eBossRushStep.WAIT_NOTICE_UI_PLAYING;
				}
				break;
			case eBossRushStep.WAIT_NOTICE_UI_PLAYING:
				{
					QuestUIManager  _questmgr = Singleton<QuestUIManager>.Instance;
					// The BGM fade starts BOSSRUSH_BGM_FADEOUT_DELAY after the notice begins, or
					// when the notice ends if that comes first. The timer is set to zero when it
					// fires, so it fires once.
					if( null == _questmgr || false == _questmgr.IsPlayingBossRushAppear() )
					{
						if( 0f < m_BossRushTimer )
						{
							m_BossRushTimer = 0f;
							if( null != _soundmgr )
							{
								_soundmgr.StartFadeOutBGM( BOSSRUSH_BGM_FADEOUT );
							}
						}
						m_BossRushTimer = BOSSRUSH_UI_AFTER_TIME;
						m_BossRushStep  = eBossRushStep.WAIT_NOTICE_UI_AFTER;
					}
					else
					{
						if( 0f < m_BossRushTimer )
						{
							m_BossRushTimer -= Time.deltaTime;
							if( m_BossRushTimer <= 0f )
							{
								m_BossRushTimer = 0f;
								if( null != _soundmgr )
								{
									_soundmgr.StartFadeOutBGM( BOSSRUSH_BGM_FADEOUT );
								}
							}
						}
					}
				}
				break;
			case eBossRushStep.WAIT_NOTICE_UI_AFTER:
				m_BossRushTimer -= Time.deltaTime;
				if( m_BossRushTimer <= 0f )
				{
					// A boss that needs the same camera clip skips the fade and the camera and
					// party reset.
					m_BossRushChangeCamera = IsChangeCameraAnim(targetEnemy);
					if( m_BossRushChangeCamera )
					{
						FadeOut(BOSSRUSH_FADEOUT_TIME);
					}
					m_BossRushStep = eBossRushStep.WAIT_FADEOUT;
				}
				break;
			case eBossRushStep.WAIT_FADEOUT:
				// Passes straight through when no fade was started. The boss is moved onto this
				// object, turned into a book if it is a unit enemy, or given its themed clip as
				// "toBattle".
				if( FadePlaying() == false )
				{
					EnemyManager  _enemymgr = Singleton<EnemyManager>.Instance;
					Enemy             _enemy       = m_targetEnemy;
					_enemy.transform.position = this.gameObject.transform.position;
					if( _enemy.m_EnemyData.IsUnitEnemy() )
					{
						Vector3 _pos = _enemy.gameObject.transform.position;
						_enemy = _enemymgr.ChangeUnitEnemy( _enemy, _pos );
					}
					else
					{
						string t_addresss = GlobalDefines.DIR_ANIM_PATH + _enemy.gameObject.animation.clip.name;
						switch (ClientData.m_SelectedQuest.PT_NUM)
						{
							case 6:
								t_addresss += "_6";
								break;
						}
						AnimationClip bossClip = AssetLoader.Load<AnimationClip>( t_addresss );// ロード
						if( bossClip != null )
						{
							_enemy.gameObject.animation.clip = null;
							foreach ( AnimationState state in _enemy.gameObject.animation ) {
								_enemy.gameObject.animation.RemoveClip(state.name);
							}
							_enemy.gameObject.animation.clip = bossClip;
							_enemy.gameObject.animation.AddClip( bossClip, "toBattle" );
						}
						_enemy.CharacterAnimation(MotionAssign.MotionLabel.RUN, MotionAssign.MotionLabel.WAIT);
					}
					_enemy.gameObject.animation.Play( "toBattle" );
					// The party and camera jump to their final poses under the white screen.
					if( m_BossRushChangeCamera )
					{
						SetupBossRush_Units(_enemy, true, true);
						SetupBossRush_FieldAndCamera(_enemy, true);
					}
					if( null != _soundmgr )
					{
						// The next boss's own BGM replaces the current one.
						MasterDataRTD.BossRushArrange _arrange = ClientData.m_EnemyArrange.bossList[m_BossRushIndex];
						_soundmgr.StopAllBGM();
						_soundmgr.ChangeBGM(SoundManager.BGMID.BGMIDBattle, _arrange.bgm_id);
						_soundmgr.PlayBGM( SoundManager.BGMID.BGMIDBattle );
					}

					if( m_BossRushChangeCamera )
					{
						FadeIn(BOSSRUSH_FADEIN_TIME);
					}
					m_BossRushStep = eBossRushStep.WAIT_FADEIN;
				}
				break;
			case eBossRushStep.WAIT_FADEIN:
				if( FadePlaying() == false )
				{
					m_BossRushStep = eBossRushStep.WAIT_BOSS_APPEAR;
				}
				break;
			// Re-enters the battle handler as Battle to Battle, which sets up without scheduling,
			// and StartBattle is then scheduled as a delegate.
			case eBossRushStep.WAIT_BOSS_APPEAR:
				//バトル開始
				ChangeGameStateBattleHandler( GameStatusManager.GameState.GameStateBattle );
				SetNextSequence( new BattleHandler(Seq_StartBattle), 0f );
				m_BossRushStep = eBossRushStep.END;
				break;
		}
	}
	private void SetupBossRush_Units( Enemy boss, bool animEnd, bool enableLeader )
	{
		// Party clip: "toLast" for the last-battle bosses, else "toBoss" or "toBattle". The leader
		// is skipped unless enableLeader is set, and animEnd jumps to the final frame instead of
		// playing.
		string bossMotion = boss.IsBossPerformance() ? "toBoss" : "toBattle";
		string lastMotion = IsLastBattle() ? "toLast" : bossMotion;
		
		for( int i = 0;i < Party.PartyUnit.Length;i++ )
		{
			Character unit = Party.PartyUnit[i];
			if( null == unit )
			{
				continue;
			}
			if( !enableLeader && i == 0 )
			{
				continue;
			}
			if( false == animEnd ){
				unit.animation.Play( lastMotion );
			}else{
				SetAnimationLastFrame( unit.animation, lastMotion );
			}
			unit.SetVisible( true );
		}
	}
	private void SetupBossRush_FieldAndCamera( Enemy boss, bool animEnd )
	{
		// Camera clip chosen like IsChangeCameraAnim's, with the background changed for boss
		// performances, except the three listed maps under PT_NUM 6.
		string cameraAnimName = "Cam_Anim_toBattle";
		bool enableChangeBG   = false;
		if( boss.IsBossPerformance() )
		{
			cameraAnimName = "Cam_Anim_toBoss";
			enableChangeBG = true;
		}
		if ( IsLastBattle() )
		{
			cameraAnimName = "Cam_Anim_toLastboss_6";
		}
		else
		{
			switch ( ClientData.m_SelectedQuest.PT_NUM )
			{
			case 6:
				cameraAnimName += "_6";//６はツールのMap割り振りの意味で13期背景。
				switch( ClientData.m_SelectedQuest.map )
				{
				case 59:
				case 60:
				case 61:
					enableChangeBG = false;
					break;
				}
				break;
			default://基本該当なし
				break;
			}
		}
		
		if( false == animEnd ){
			Camera.main.animation.Play( cameraAnimName );
		}else{
			SetAnimationLastFrame( Camera.main.animation, cameraAnimName );
		}
		m_BossRushCameraAnimName = cameraAnimName;
		if( enableChangeBG )
		{
			if( false == animEnd ){
				BGAnimation.AnimationBG();
			}else{
				BGAnimation.AnimationBG_LastFrame();
			}
		}
	}
	/// <summary>
	/// True when the next boss's camera clip differs from the one last used.
	/// </summary>
	private bool IsChangeCameraAnim( Enemy boss )
	{
		string cameraAnimNameNext = "Cam_Anim_toBattle";
		if( boss.IsBossPerformance() )
		{
			cameraAnimNameNext = "Cam_Anim_toBoss";
		}
		if ( IsLastBattle() )
		{
			cameraAnimNameNext = "Cam_Anim_toLastboss_6";
		}
		else
		{
			switch ( ClientData.m_SelectedQuest.PT_NUM )
			{
			case 6:
				cameraAnimNameNext += "_6";//６はツールのMap割り振りの意味で13期背景。
				break;
			default://基本該当なし
				break;
			}
		}
		bool isDiff = ( false == m_BossRushCameraAnimName.Equals(cameraAnimNameNext) );

		return isDiff;
	}

//==============================================================================
// - enemy life display area ----------------------------------------------------
//==============================================================================
	private void ReleaseBattleUISet()
	{
		// Destroys the clones and the MonsterLife templates, so the UI cannot be set up again
		// afterwards.
		int t_maxEnemyNum = m_UISet.Length;
		for( int i = 0;i < t_maxEnemyNum;i++ )
		{
			if( null != m_UISet[i] )
			{
				m_UISet[i].Release();
			}
		}
		for ( int i = 0;i < MonsterLife.Length;i++ ) {
			Destroy (MonsterLife[i]);
			MonsterLife[i] = null;
		}
	}
	public void ShowQuestTitle()
	{
		Singleton<QuestUIManager>.Instance.PlayQuestStart();
	}

	public void SetActiveBattleUI( bool state )
	{
		SetActiveEnemyUI(state);
		SetActiveTurnCounter(state);
	}

	/// <summary>
	/// Both getters read m_targetUISet, which CreateEnemy sets.
	/// </summary>
	public UILifeEnemy GetTargetEnemyLifeUI()
	{
		return m_targetUISet.m_lifeBar;
	}
	public UITurnCounter GetTargetEnemyTurnCounter()
	{
		return m_targetUISet.m_turnCounter;
	}
	public Vector3 GetTargetEnemyTurnCounterPosition( float offsetZ = 0f )
	{
		Vector3  t_pos = m_targetUISet.m_turnCounter.transform.position;
		t_pos.z += offsetZ;
		return t_pos;
	}
	/// <summary>
	/// Updates the turn counter of each enemy in use with its action count.
	/// </summary>
	public void UpdateTurnCounter()
	{
		for( int i = 0;i < m_enemyNum;i++ )
		{
			Enemy t_enemy = GetEnemy(i);
			m_UISet[i].m_turnCounter.Exec( t_enemy.currentActionCnt );
		}
	}
	public void UpdateTurnCounterSprite()
	{
		for( int i = 0;i < m_enemyNum;i++ )
		{
			Enemy t_enemy = GetEnemy(i);
			m_UISet[i].m_turnCounter.Exec( t_enemy.currentActionCnt );
			//エネミー画像の描画更新
			m_UISet[i].m_turnCounter.UpdateSprite();
		}
	}
	public void EndTurnCounter()
	{
		for( int i = 0;i < m_enemyNum;i++ )
		{
			m_UISet[i].m_turnCounter.BattleFinish();
		}
	}

	public void SetActiveTurnCounter( bool flag )
	{
		UITurnCounter  t_turnCounter = GetTargetEnemyTurnCounter();
		if( null != t_turnCounter )
		{
		t_turnCounter.gameObject.SetActiveRecursively( flag );
	}
	}

	/// <summary>
	/// Releases old clones, picks template MonsterLife[LifeBarLength - 1] (a length of 1 picks
	/// index 0), and clones one set per enemy before binding the bar to the target.
	/// </summary>
	private void SetupBattleUISet()
	{
		int t_maxEnemyNum = m_UISet.Length;
		for( int i = 0;i < t_maxEnemyNum;i++ )
		{
			if( null != m_UISet[i] )
			{
				m_UISet[i].Release();
			}
		}
		
		MonsterLifeScale = m_targetEnemy.LifeBarLength-1;
		UILifeEnemy t_orgLifeBar = MonsterLife[MonsterLifeScale];
		for( int i = 0;i < m_enemyNum;i++ )
		{
			m_UISet[i].Setup( i, t_orgLifeBar, TurnCounter.GetComponent<UITurnCounter>() );
		}
		
		//エネミーの体力ゲージをリセット
		InitUILifeEnemy();
	}
	
	private void SetupBattleUISet_AfterChangeUnitEnemy()
	{
		InitUILifeEnemy();
	}

	public void InitUILifeEnemy()
	{
		GetTargetEnemyLifeUI().Init( m_targetEnemy );
	}

	//ここがバトルシーン毎の体力ゲージ初期化処理になるみたい
	public void UpdateEnemyLifeBar()
	{
		GetTargetEnemyLifeUI().UpdateLifeBar();
	}
	public void UpdateEnemyLifeBar(int damage)
	{
		GetTargetEnemyLifeUI().UpdateLifeBar(damage);
	}

	void SetActiveEnemyUI( bool sw )
	{
		int t_maxEnemy = m_UISet.Length;
		for( int i = 0;i < t_maxEnemy;i++ )
		{
			if( null != m_UISet[i] )
			{
				m_UISet[i].SetActive( sw );
			}
		}
	}

	/// <summary>
	/// Like GetTargetEnemyTurnCounter, but returns null when no UI set is bound.
	/// </summary>
	public UITurnCounter ActiveTurnCounter()
	{
		UITurnCounter result = null;
		if( null != m_targetUISet )
		{
			result = m_targetUISet.m_turnCounter;
		}
		return result;
	}

	//トータルダメージ表示
	public void CreateTotalDamageUI()
	{
		// Creates the total label once per attack, since UICounterFactory.Release clears it.
		// Creating it resets FinishCount to BattleFinishFirstCount, so the finish wait restarts
		// with it.
		if ( UICounterFactory.Total == null)
		{
			Vector3 vEffectPos = this.EffectPos.position;

			// エネミーのダメージarea
			vEffectPos += Singleton<UIManager>.Instance.offsetEnemyTotalDamage;

			UICounterFactory.TotalDamageCreate( 0, vEffectPos, 
			                                    ( GlobalDefines.BattleEffectStartDelay + (targetEnemy.damageCount) * GlobalDefines.BattleEffectDelay ) );

			// トータルダメージ演出UIが生成された場合は演出待機時間を伸ばしておく
			Singleton<BattleManager>.Instance.FinishCount = GlobalDefines.BattleFinishFirstCount;
		}
	}
	
	//とダメージ表示
	public void CreateDamageUI(int damage, ref Vector3 pos, int weaknessAttr)//弱点とき表示
	{
		// Popups stagger with the hit count: with 3 hits counted, the delay is StartDelay + 3 ×
		// EffectDelay. Weak hits get the attribute colour, while the others are drawn at 0.75
		// scale.
		float delay = GlobalDefines.BattleEffectStartDelay + targetEnemy.damageCount * GlobalDefines.BattleEffectDelay;
		UIDamageCounter damageUI = UICounterFactory.DamageCreate( damage, pos, delay, weaknessAttr > 0, true);
		if ( weaknessAttr > 0 )
		{
			damageUI.SetColor( GlobalDefines.GetWeakDamageAttrColor( weaknessAttr ) );
		}
		else
		{
			damageUI.SetScale(0.75f);
		}
	}

	/// <summary>
	/// Explicit delay and no scale change for non-weak hits.
	/// </summary>
	public void CreateDamageUI(int damage, ref Vector3 pos, float delay ,int weaknessAttr )//弱点とき表示
	{
		UIDamageCounter damageUI = UICounterFactory.DamageCreate( damage, pos, delay, weaknessAttr > 0, true);
		if ( weaknessAttr > 0 )
		{
			damageUI.SetColor( GlobalDefines.GetWeakDamageAttrColor( weaknessAttr ) );
		}
	}



	/// <summary>
	/// Random spot near EffectPos: x from 0 to +0.3, y from -0.03 to +0.3, and z pushed 0.5 back.
	/// </summary>
	public void GetDamagePos( out Vector3 pos )//悩まず攻撃位置を決める為のメソッド
	{
		pos = EffectPos.position;
		
		pos.x += UnityEngine.Random.Range(0.0f, 0.3f);
		pos.y += UnityEngine.Random.Range(-0.03f, 0.3f);
		pos.z += 0.5f;
	}
	public void GetEnemyHealPos( out Vector3 pos )
	{
		pos = EffectPos.position;
		pos.z += 0.5f;
	}
	
	/// <summary>
	/// Shows the kill text after the current hit delay and sets KillFlg, which Seq_WaitFinishCount
	/// uses to start the death motion.
	/// </summary>
	public void CreateFinishEffectUI()//敵撃破表示
	{
		Vector3 vEffectPos = Singleton<UIManager>.Instance.WorldToUIWorld(m_targetEnemy.transform.position);
		
		//敵を倒して出る文字演出位置の調整
		vEffectPos.x += 0.1f;
		vEffectPos.y += 0.15f;
		vEffectPos.z -= 0.2f;
		
		//パーティクルプレハブを再生
		Singleton<ParticleManager>.Instance.CreateAutoDestroyParticle(EffectData.EffectID.KILL_ENEMY,
		                                                              vEffectPos, ( GlobalDefines.BattleEffectStartDelay +
		                                                                          targetEnemy.damageCount * GlobalDefines.BattleEffectDelay ), 
		                                                              false );
		m_targetEnemy.KillFlg = true;
	}
	//----- インビジブル：Turn Counter(UI) Area ---------------------------------------
	public void SetInvisibleTurn( bool flag )
	{
		UITurnCounter  t_turnCounter = GetTargetEnemyTurnCounter();
		if( null != t_turnCounter )
		{
			t_turnCounter.SetInvisible( flag );
		}
	}
	/// <summary>
	/// False when no turn counter is bound.
	/// </summary>
	public bool GetTurnCenter()
	{
		bool flag = false;
		UITurnCounter  t_turnCounter = GetTargetEnemyTurnCounter();
		if( null != t_turnCounter )
		{
			flag = t_turnCounter.viewCenter;
		}
		return flag;
	}
	public void SetTurnCenter( bool flag )
	{
		UITurnCounter  t_turnCounter = GetTargetEnemyTurnCounter();
		if( null != t_turnCounter )
		{
			t_turnCounter.viewCenter = flag;
		}
	}

	//----- DvG Area ---------------------------------------
	public static void ShowDvGTextUI( Enemy enemy )
	{
		// DvG field objects show their own text. ARNOLD and empty fields show none, and other
		// non-field enemies show the enemy text.
		if( null == Singleton<BattleManager>.Instance || null == enemy )
		{
			return;
		}

		int  type = enemy.Type;
		switch( type )
		{
			case (int)Enemy.EnemyType.DVGFIELD_MINE   :
				Singleton<BattleManager>.Instance.SkillPanel.Open( GameText.Get("DVG_FIELD_MINE") );
				break;
			case (int)Enemy.EnemyType.DVGFIELD_GOLD :
				Singleton<BattleManager>.Instance.SkillPanel.Open( GameText.Get("DVG_FIELD_GOLD") );
				break;
			case (int)Enemy.EnemyType.DVGFIELD_NONE :
				break;
			case (int)Enemy.EnemyType.ARNOLD       :
				break;
			default:
				if( false == enemy.IsFieldObject() ){
					Singleton<BattleManager>.Instance.SkillPanel.Open( GameText.Get("DVG_FIELD_ENEMY") );
				}
				break;
		}
	}

	//================================================================================
	// Screen Fade Area 
	//================================================================================
	void FadeOut( float time )
	{
		StartFade( time, FADE_COLOR_CLEAR, FADE_COLOR_WHITE );
	}
	/// <summary>
	/// Fade-out goes from clear to white, and fade-in from white to clear.
	/// </summary>
	void FadeIn( float time )
	{
		StartFade( time, FADE_COLOR_WHITE, FADE_COLOR_CLEAR );
	}
	bool FadePlaying()
	{
		return m_PlayingFade;
	}
	
	/// <summary>
	/// Starts with a clear mask and no fade running.
	/// </summary>
	void InitFade()
	{
		if( null == m_ScreenMask ){
			return;
		}
		
		m_PlayingFade		 = false;
		m_FadeTimeLimit		 = 0f;
		m_FadeTime			 = 0f;
		m_FadeColorStart	 = FADE_COLOR_CLEAR;
		m_FadeColorEnd		 = FADE_COLOR_WHITE;
		m_ScreenMask.color	 = FADE_COLOR_CLEAR;
	}
	/// <summary>
	/// Enables the mask at the start colour. UpdateFade then moves it toward the end colour over
	/// `time` seconds.
	/// </summary>
	void StartFade( float time, Color start, Color end )
	{
		if( null == m_ScreenMask ){
			return;
		}

		m_PlayingFade		 = true;
		m_FadeTimeLimit		 = time;
		m_FadeTime			 = 0f;
		m_FadeColorStart	 = start;
		m_FadeColorEnd		 = end;
		
		m_ScreenMask.enabled = true;
		m_ScreenMask.color	 = start;
	}
	
	/// <summary>
	/// Example: a 1 s fade at 0.4 s has rate 0.4. On the last frame the time is clamped to the
	/// limit, so the mask lands exactly on the end colour, and a fully transparent end disables the
	/// mask.
	/// </summary>
	void UpdateFade()
	{
		if( null == m_ScreenMask ){
			return;
		}


		if( false == m_PlayingFade )
		{
			return;
		}
		
		m_FadeTime += Time.deltaTime;
		if( m_FadeTimeLimit <= m_FadeTime )
		{
			m_FadeTime    = m_FadeTimeLimit;
			m_PlayingFade = false;
			if( m_FadeColorEnd.a <= 0f )
			{
				m_ScreenMask.enabled = false;
			}
		}
		
		float rate = m_FadeTime / m_FadeTimeLimit;
		m_ScreenMask.color = Color.Lerp( m_FadeColorStart, m_FadeColorEnd, rate );
	}
}
