/*
 * Decides whether a party member's active skill can be used now, applies its effect, and keeps the
 * lasting effects it leaves as fields of one singleton instance. The six dialog entry points open
 * the skill dialog only after CheckUseSkillInQuest and CheckSkill pass. ExecSkill applies most
 * effects at once through ApplySkill; the five production types are instead stored in
 * m_ActionSkill and handed to BattleManager's sequence, which later runs ActionSkill. ProgressTurn
 * counts timed effects down, curse and delayed damage are dealt in two steps (Pre… computes the
 * combo-guarded amount, Exec… deals it), and InitSkillSupport clears what lasts for one battle
 * only. SaveActiveSkill and RestoreActiveSkill write and read the same save slots so a resumed
 * adventure gets these effects back.
 */
using UnityEngine;
using SaveSlot = GlobalDefines.E_ACTIVESKILL_SAVE_INFO;

/// <summary>
/// アクティブスキル管理.
/// ユニットのアクティブスキル(リミットスキルの各段階を含む)の使用判定と発動、
/// 発動後に続く効果(ターン数のある強化、呪い、遅延ダメージ、ジャンプ攻撃など)を持つ.
/// 演出を伴うスキルは ExecSkill で予約し、バトルのシーケンスから ActionSkill で実行する.
/// </summary>
public class ActiveSkillManager : Singleton<ActiveSkillManager>
{
	/// <summary>
	/// アクティブスキルの種類. アクティブスキルマスターの type の値そのもの.
	/// </summary>
	public enum ActiveSkillTypes : int
	{
		/// <summary>
		/// CheckSkill refuses a skill of this type, and ApplySkill has no case for it.
		/// </summary>
		NONE						= 0,
		LIFE_RECOVER				= 1,	// 最大ライフの[num%]回復
		LIFE_RECOVER_FIX			= 2,	// ライフ[num]回復
		SOUL_GET					= 3,	// ソウル[num]獲得
		TIME_STOP					= 4,	// [num]秒間時間停止(演出)
		SLOT_OF_ZERO				= 5,	// スロット攻撃(演出)
		SOUL_OF_ZERO				= 6,	// 消費ソウルの[num%]枚のパネルを降らせる(演出)
		ATTRIBUTE_CORRECTION_ATTACK	= 7,	// 属性ごとに[num]ダメージを、その属性のメンバー数×[num_01]回(演出)
		JUMP_ATTACK					= 8,	// [num_01]ターン後に攻撃力の[num%]ダメージ
		SKILL_DAMAGE				= 9,	// [attribute]属性の[num]ダメージ(演出)
		CURSE						= 10,	// [num_01]ターンの間、攻撃のたびに[num]ダメージ
		DELAY_DAMAGE				= 11,	// [num_01]ターン後に[num]ダメージ
		ENEMY_SCAN					= 12,	// バトル中全員の攻撃が弱点扱い、攻撃のたびに敵の防御[num%]ダウン
		MULTI_ATTACK_STYLE			= 13,	// 指定スタイルのメンバーの攻撃回数[num]
		MULTI_ATTACK_ELEMENT		= 14,	// 指定属性のメンバーの攻撃回数[num]
		MULTI_ATTACK_ALL			= 15,	// 全員の攻撃回数[num]
		NEXT_ATTACK_UP				= 16,	// 次の攻撃で対象の攻撃力[num]加算
		NEXT_CHAIN_SUPPORT			= 17,	// 次の攻撃で対象の連鎖[num%]加算
		PARTY_ATTACK_UP				= 18,	// [num_01]ターン全員の攻撃力[num]加算
		PARTY_ENEMY_ATTACK_UP		= 19,	// バトル中全員の攻撃力[num]加算、敵の攻撃力も[num_01]加算
		COLOR_ENHANCE				= 20,	// [num_01]ターン指定属性のメンバーの攻撃力[num]加算
		LIMIT_ENHANCE				= 21,	// [num_01]ターン全員の攻撃力[num]加算(リミット強化)
		ATTR_ATK_AND_ATK_UP			= 22,	// [num_01]ターン全員の攻撃力[num]と指定属性の攻撃力[num]加算
		LIMIT_DEFENCE_UP			= 23,	// [num_01]ターン被ダメージ[num%]軽減
		DEFENCE_UP					= 24,	// バトル中被ダメージ[num%]軽減
		WEAKNESS_UP					= 25,	// バトル中弱点補正[num]加算
		SUPER_DEFENCE_UP			= 26,	// バトル中スーパー防御率[num]加算
		SOUL_FREE					= 27,	// 次の攻撃でソウルを消費しない
		HEART_BOOST					= 28,	// バトル中ハートパネルの回復[num]加算
		ENEMY_DELAY					= 29,	// 敵の行動を[num]ターン遅らせる
		RESURRECTION				= 30,	// ライフ0時に最大ライフの[num%]で復活
		PANEL_CALL					= 31,	// [num]ターンの間、出るパネルを指定スタイルにする
		ATTRIBUTE_CHANGE			= 32,	// [num_01]ターン対象の属性を[attribute]にする
		STRONG_STYLE				= 33,	// バトル中対象の攻撃が敵の防御を無視
		ALL_PANEL_ATTACK			= 34,	// バトル中自身が回復以外の全パネルで攻撃
		ADD_ATTACK_CLASS			= 35,	// バトル中全員が指定スタイルのパネルでも攻撃
		COUNTER_ATTACK_UP			= 36,	// バトル中カウンター時のダメージ[num%]
		DRAGON_ENHANCE				= 37,	// バトル中ドラゴンへの攻撃力[num]加算
		ATTACK_ENHANCE				= 38,	// バトル中対象の攻撃力[num]加算
		HEAL_UP						= 39,	// バトル中対象の回復力[num]加算
		WEAK_ONCE					= 40,	// 次の攻撃で対象の攻撃が弱点扱い
		ADD_WEAK_ATTRIBUTE			= 41,	// 敵に[attribute]の弱点を付ける
		ENEMY_DEFENCE_DOWN			= 42,	// 敵の防御[num%]ダウン
		PARTY_FIXED_ATTACK			= 43,	// クエスト中全員の攻撃力[num]加算
	}

	/// <summary>
	/// Length of m_ColorEnhance and of the ATTRIBUTE_CORRECTION_ATTACK tables, which are indexed by
	/// the client attribute cast to int, and the number of consecutive save slots starting at
	/// COLOR_ENHANCE_0.
	/// </summary>
	private const int ATTRIBUTE_NUM = 5;

	/// <summary>バトル画面のアクティブスキルダイアログ</summary>
	public SkillDialog Dialog;

	// ---- 発動中の効果 ----
	public int enhancePartyAttack;			// 全員の攻撃力加算
	/// <summary>
	/// Battle turns left for enhancePartyAttack; when ProgressBuff brings it to 0 the bonus is set
	/// to 0.
	/// </summary>
	private int m_PartyAttackTurn;
	/// <summary>
	/// This pair has no turn count: each PARTY_ENEMY_ATTACK_UP adds to both, and InitSkillSupport
	/// resets them at the end of a battle.
	/// </summary>
	public int enhancePartyEnemy_PT;		// 全員の攻撃力加算(敵も強化)
	public int enhancePartyEnemy_ENM;		// 敵の攻撃力加算
	/// <summary>
	/// Holds the highest value among uses, not a sum; each new use restarts m_LimitEnhanceTurn.
	/// </summary>
	public int m_LimitEnhanceNum;			// リミット強化の攻撃力加算
	private int m_LimitEnhanceTurn;
	public int m_AttrAtkAndAtkUpEnhance;	// 属性攻撃力とAttack＋
	private int m_AttrAtkAndAtkUpTurn;
	/// <summary>
	/// All five attributes share the single m_ColorEnhanceTurn, so a new colour enhance restarts
	/// the count for every attribute and they are all zeroed together when it runs out.
	/// </summary>
	private int[] m_ColorEnhance = new int[ATTRIBUTE_NUM];	// 属性ごとの攻撃力加算
	private int m_ColorEnhanceTurn;
	private int m_LimitDefenceUp;			// 被ダメージ軽減(%)
	private int m_LimitDefenceTurn;

	/// <summary>
	/// While set, CheckSkill refuses another RESURRECTION. The save stores m_ResurrectionNum raised
	/// to at least 1, because the restore rebuilds this flag from that number being above 0.
	/// </summary>
	public bool m_Resurrection;				// 復活
	public int m_ResurrectionNum;			// 復活時の回復(最大ライフの%)

	public GlobalDefines.PANEL_ACTION_CLASS m_PanelCallClass;	// 出るパネルのクラス
	/// <summary>
	/// Counts down on battle turns and on field steps alike; while above 0 CheckSkill refuses
	/// another PANEL_CALL.
	/// </summary>
	public int m_PanelCallTurn;									// 残りターン

	/// <summary>
	/// Set by SOUL_OF_ZERO in ActionSkill and reset by InitSkillSupport.
	/// </summary>
	public int m_SoulOfZeroCost;			// 降らせるパネルの残り枚数
	/// <summary>
	/// When 0 or less, SOUL_OF_ZERO uses the corrected master cost instead.
	/// </summary>
	public int m_ExecSkillSoul;				// 直前に発動したスキルで消費したソウル

	/// <summary>
	/// One master shared by every jumping unit. CheckSkill refuses another JUMP_ATTACK while it is
	/// set, and FinishJumpAttack clears it only once no unit has a count left.
	/// </summary>
	public MasterDataRTD.ActiveSkillMaster m_JumpingASMaster;	// ジャンプ攻撃のスキル

	private int m_CurseDamage;				// 呪いのダメージ
	private int m_CurseTurn;				// 呪いの残りターン
	/// <summary>
	/// 0 means no attribute, in which case DealDamage skips the weakness check.
	/// </summary>
	private int m_CurseAttribute;			// 呪いの属性(サーバー値)
	/// <summary>
	/// ExecCurse deals this amount rather than m_CurseDamage, so PreCurseIgnoreCombo must run first
	/// in each attack or the curse deals 0.
	/// </summary>
	private int m_CurseDamageApplied;		// コンボガードを掛けた今回分

	private int m_DelayDamage;				// 遅延ダメージ
	/// <summary>
	/// When this reaches 0 with damage still pending, GetDelayDamageCount returns 1 and the damage
	/// can be dealt.
	/// </summary>
	private int m_DelayDamageTurn;			// 遅延ダメージまでのターン
	private int m_DelayDamageAttribute;
	private int m_DelayDamageApplied;		// コンボガードを掛けた今回分

	/// <summary>
	/// Non-zero only after ENEMY_SCAN; applied after each attack by ExecEnemyScanDefDown and reset
	/// by InitSkillSupport.
	/// </summary>
	private int m_EnemyScanDefDown;			// スキャン中の攻撃ごとの防御ダウン(%)

	// ---- 演出待ちのスキル ----
	private MasterDataRTD.ActiveSkillMaster m_ActionSkill;
	/// <summary>
	/// While m_ActionSkill is set, CheckUseSkillInQuest refuses every other skill; ActionSkill
	/// takes both fields and clears them.
	/// </summary>
	private CharacterData m_ActionCharaData;

	/// <summary>
	/// Drops the dialog and master references this singleton holds between calls.
	/// </summary>
	protected override void OnDestroy()
	{
		base.OnDestroy();

		Dialog = null;
		m_ActionSkill = null;
		m_ActionCharaData = null;
		m_JumpingASMaster = null;
	}

	#region ダイアログ

	/// <summary> アクティブスキルダイアログが閉じているか </summary>
	public bool IsCloseSkillDialog()
	{
		// A missing dialog counts as closed; OpenSkillDialog returns early on its own null check
		// in that case.
		return Dialog == null || Dialog.IsClose();
	}

	/// <summary>
	/// Each CreateSkillDialogN opens party slot N-1, so CreateSkillDialog3 opens slot 2.
	/// </summary>
	public void CreateSkillDialog1()
	{
		OpenSkillDialog(0);
	}
	public void CreateSkillDialog2()
	{
		OpenSkillDialog(1);
	}
	public void CreateSkillDialog3()
	{
		OpenSkillDialog(2);
	}
	public void CreateSkillDialog4()
	{
		OpenSkillDialog(3);
	}
	public void CreateSkillDialog5()
	{
		OpenSkillDialog(4);
	}
	public void CreateSkillDialog6()
	{
		OpenSkillDialog(5);
	}

	/// <summary>
	/// メンバーのアイコンから開く. 今使えないスキルのダイアログは開かない.
	/// </summary>
	private void OpenSkillDialog(int id)
	{
		// Slot must exist and be filled; an index past PartyUnit.Length is ignored.
		if (Dialog == null || Party.PartyUnit == null || id >= Party.PartyUnit.Length || Party.PartyUnit[id] == null)
		{
			return;
		}
		// Only one of the two skill dialogs is open at a time, and the limit skill dialog's
		// conditions (no tutorial dialog, no panel being linked, time running) hold here too. A tutorial's lesson that
		// points at a skill (TutorialManager.mb_UseSkill) lets it be used while the panels take no input.
		LimitSkillManager lsm = Singleton<LimitSkillManager>.Instance;
		TutorialManager tuto = Singleton<TutorialManager>.Instance;
		// A lesson needs the tutorial's skill flag, tuto.IsEnd() true, and panels that currently
		// can't be selected.
		bool lesson = tuto != null && tuto.mb_UseSkill && tuto.IsEnd() && !SelectPanelManager.Instance.CanSelect();
		// Opens only when no skill dialog is open and LimitSkillManager exists, and then either it
		// allows a dialog or a lesson is running in a quest state that allows skills.
		if (!IsCloseSkillDialog() || lsm == null || !(lsm.CanOpenSkillDialog() || (lesson && CheckUseSkillInQuest())))
		{
			return;
		}

		CharacterData charaData = Party.PartyUnit[id].CharaData;
		if (!charaData.HasActiveSkill())
		{
			return;
		}
		// isLimitSkill false makes the use count count; checkSoul false lets the dialog open even
		// when soul is short.
		if (!CheckSkill(id, charaData.m_AsMaster, false, false))
		{
			return;
		}

		Dialog.gameObject.SetActive(true);
		Dialog.Init(id);

		// Panel input is turned off while the dialog is open.
		SelectPanelManager.Instance.DisableSelect();
	}

	#endregion

	#region 使用判定

	/// <summary>
	/// クエストの今の状況でスキルを使えるか(パーティが生きていて、移動かバトルの操作中で、他のスキルの演出待ちでない)
	/// </summary>
	public static bool CheckUseSkillInQuest()
	{
		// A party at 0 life can't use skills.
		if (Party.PartyUnit == null || Party.Life <= 0)
		{
			return false;
		}
		GameStatusManager.StatusManager status = AppSingleton<GameStatusManager.StatusManager>.Instance;
		if (status == null)
		{
			return false;
		}
		// Skills are usable only in the field (movement) and battle states.
		if (status.CurrentGameState != GameStatusManager.GameState.GameStateField
			&& status.CurrentGameState != GameStatusManager.GameState.GameStateBattle)
		{
			return false;
		}
		ActiveSkillManager asm = Singleton<ActiveSkillManager>.Instance;
		// A production skill still waiting for its sequence blocks every other skill.
		if (asm != null && asm.m_ActionSkill != null)
		{
			return false;
		}
		return true;
	}

	/// <summary>
	/// スキルを今使えるか.
	/// </summary>
	/// <param name="execUnitNo">使うメンバーの番号</param>
	/// <param name="asMaster">スキル</param>
	/// <param name="isLimitSkill">リミットスキルの段階(使用回数はリミットスキル側で数える)</param>
	/// <param name="checkSoul">ソウルが足りるかも調べる</param>
	public bool CheckSkill(int execUnitNo, MasterDataRTD.ActiveSkillMaster asMaster, bool isLimitSkill, bool checkSoul)
	{
		if (asMaster == null || !CheckUseSkillInQuest())
		{
			return false;
		}
		if (execUnitNo < 0 || execUnitNo >= Party.PartyUnit.Length || Party.PartyUnit[execUnitNo] == null)
		{
			return false;
		}
		CharacterData charaData = Party.PartyUnit[execUnitNo].CharaData;
		// A unit in the middle of a jump attack, or one with its skills sealed, can't use a skill.
		if (charaData.IsJumpping() || charaData.CheckState(CharacterData.StateBit.SealSkill))
		{
			return false;
		}
		if (checkSoul && !IsEnoughSoul(asMaster))
		{
			return false;
		}
		// Limit skill stages skip this check because their uses are counted on the limit skill
		// side.
		if (!isLimitSkill && !IsEnoughUseCount(execUnitNo, asMaster))
		{
			return false;
		}

		ActiveSkillTypes type = (ActiveSkillTypes)asMaster.type;
		// Types outside IsBattleOnlySkill's list need a battle with a living target.
		if (IsBattleOnlySkill(type) && !IsBattle())
		{
			return false;
		}
		switch (type)
		{
		case ActiveSkillTypes.LIFE_RECOVER:
		case ActiveSkillTypes.LIFE_RECOVER_FIX:
			// Healing a full party would waste the skill.
			return Party.Life < Party.MaxLife;
		case ActiveSkillTypes.RESURRECTION:
			return !m_Resurrection;
		case ActiveSkillTypes.PANEL_CALL:
			// A second PANEL_CALL is refused while turns remain.
			return m_PanelCallTurn <= 0;
		case ActiveSkillTypes.JUMP_ATTACK:
			return m_JumpingASMaster == null;
		case ActiveSkillTypes.CURSE:
			return m_CurseTurn <= 0;
		case ActiveSkillTypes.DELAY_DAMAGE:
			// Checks the pending damage, not the turns, so a delay whose turn has reached 0 but
			// hasn't been dealt still blocks a new one.
			return m_DelayDamage <= 0;
		case ActiveSkillTypes.NONE:
			return false;
		}
		// Every other type, including those that stack, is allowed.
		return true;
	}

	/// <summary>
	/// 補正後の消費ソウル. パーティスキルの消費ソウル減少を引き、0 未満にはしない.
	/// クエスト中はクエストのパーティ、それ以外は編成中のパーティのスキルで補正する.
	/// </summary>
	public static int GetCorrectedSkillSoul(MasterDataRTD.ActiveSkillMaster asMaster)
	{
		if (asMaster == null)
		{
			return 0;
		}
		int down;
		// A BattleManager instance means a quest is running, so the quest party's skills apply;
		// otherwise the party being formed is used.
		if (Singleton<BattleManager>.Instance != null)
		{
			down = PartySkillUtil.GetTotalNum_InQuest(PassiveSkillManager.PassiveSkillType.SKILL_SOUL_DOWN,
				PassiveSkillManager.PassiveSkillParam.PS_Param_num);
		}
		else
		{
			down = PartySkillUtil.GetTotalNum_InMenu(PassiveSkillManager.PassiveSkillType.SKILL_SOUL_DOWN,
				PassiveSkillManager.PassiveSkillParam.PS_Param_num);
		}
		// Soul 10 with a reduction of 3 costs 7; a reduction of 12 gives 0, not -2.
		return Mathf.Max(0, asMaster.soul - down);
	}

	/// <summary> 今のソウルで消費を賄えるか </summary>
	public static bool IsEnoughSoul(MasterDataRTD.ActiveSkillMaster asMaster)
	{
		return IsEnoughSoul(Party.Soul, GetCorrectedSkillSoul(asMaster));
	}

	/// <summary> ソウル soul で消費 cost を賄えるか </summary>
	public static bool IsEnoughSoul(int soul, int cost)
	{
		// Equal is enough: soul 5 pays a cost of 5.
		return soul >= cost;
	}

	/// <summary>
	/// クエスト中の使用回数が上限(limit_num、0以下は無制限)に達していないか
	/// </summary>
	public static bool IsEnoughUseCount(int partyNumber, MasterDataRTD.ActiveSkillMaster asMaster)
	{
		if (asMaster == null)
		{
			return false;
		}
		if (asMaster.limit_num <= 0)
		{
			return true;
		}
		BattleManager bm = Singleton<BattleManager>.Instance;
		if (bm == null || bm.m_BattleChallengeData == null || bm.m_BattleChallengeData.m_ChallengeData == null)
		{
			// Without challenge data the limit is treated as not reached.
			return true;
		}
		int[] useCount = bm.m_BattleChallengeData.m_ChallengeData.ActiveSkillUseCount;
		if (useCount == null || partyNumber < 0 || partyNumber >= useCount.Length)
		{
			return true;
		}
		// With limit_num 2 and 2 recorded uses the result is false.
		return useCount[partyNumber] < asMaster.limit_num;
	}

	/// <summary>
	/// The listed types can also be used in the field; every other type, NONE and JUMP_ATTACK
	/// included, needs a battle.
	/// </summary>
	private static bool IsBattleOnlySkill(ActiveSkillTypes type)
	{
		switch (type)
		{
		case ActiveSkillTypes.LIFE_RECOVER:
		case ActiveSkillTypes.LIFE_RECOVER_FIX:
		case ActiveSkillTypes.SOUL_GET:
		case ActiveSkillTypes.PARTY_ATTACK_UP:
		case ActiveSkillTypes.COLOR_ENHANCE:
		case ActiveSkillTypes.LIMIT_ENHANCE:
		case ActiveSkillTypes.ATTR_ATK_AND_ATK_UP:
		case ActiveSkillTypes.LIMIT_DEFENCE_UP:
		case ActiveSkillTypes.RESURRECTION:
		case ActiveSkillTypes.PANEL_CALL:
		case ActiveSkillTypes.PARTY_FIXED_ATTACK:
			return false;
		}
		return true;
	}

	/// <summary>
	/// 演出を伴い、バトルのシーケンスから ActionSkill で実行するスキルか
	/// </summary>
	private static bool IsActionSkill(ActiveSkillTypes type)
	{
		switch (type)
		{
		case ActiveSkillTypes.TIME_STOP:
		case ActiveSkillTypes.SLOT_OF_ZERO:
		case ActiveSkillTypes.SOUL_OF_ZERO:
		case ActiveSkillTypes.ATTRIBUTE_CORRECTION_ATTACK:
		case ActiveSkillTypes.SKILL_DAMAGE:
			return true;
		}
		return false;
	}

	private static bool IsBattle()
	{
		GameStatusManager.StatusManager status = AppSingleton<GameStatusManager.StatusManager>.Instance;
		if (status == null || status.CurrentGameState != GameStatusManager.GameState.GameStateBattle)
		{
			return false;
		}
		BattleManager bm = Singleton<BattleManager>.Instance;
		// A battle state alone isn't enough; the current target must exist and be alive.
		return bm != null && bm.targetEnemy != null && bm.targetEnemy.IsAlive();
	}

	#endregion

	#region 属性・計算

	/// <summary>
	/// 現在の敵が属性 attr の攻撃に弱いか. 弱ければ weakIndex にその属性(サーバー値)を入れる.
	/// 光と闇、水と火が互いの弱点で、敵に付けられた弱点属性も含む.
	/// </summary>
	public static bool CheckAttributeWeak(PlayerUnitData.UnitAttribute attr, ref int weakIndex)
	{
		BattleManager bm = Singleton<BattleManager>.Instance;
		Enemy enemy = (bm == null) ? null : bm.targetEnemy;
		if (enemy == null)
		{
			return false;
		}

		bool weak = false;
		// The enemy attribute is held as a server value and compared after conversion; only these
		// four pairings make a weakness here.
		switch (ConvertServerToClient.ConvertAttribute(enemy.Attribute))
		{
		case PlayerUnitData.UnitAttribute.LIGHT:	weak = (attr == PlayerUnitData.UnitAttribute.DARK);		break;
		case PlayerUnitData.UnitAttribute.DARK:		weak = (attr == PlayerUnitData.UnitAttribute.LIGHT);	break;
		case PlayerUnitData.UnitAttribute.FIRE:		weak = (attr == PlayerUnitData.UnitAttribute.WATER);	break;
		case PlayerUnitData.UnitAttribute.WATER:	weak = (attr == PlayerUnitData.UnitAttribute.FIRE);		break;
		}

		int serverAttr = ConvertClientToServer.ConvertAttribute(attr);
		if (!weak)
		{
			// Weaknesses added to the enemy, as ADD_WEAK_ATTRIBUTE does, are looked up by server
			// value.
			weak = enemy.IsAddWeakAttribute(serverAttr);
		}
		if (weak)
		{
			// When not weak, weakIndex keeps whatever the caller passed in.
			weakIndex = serverAttr;
		}
		return weak;
	}

	/// <summary>
	/// 主・副どちらかの属性で弱点を突けるか
	/// </summary>
	public static bool CheckAttributeWeak(PlayerUnitData.UnitAttribute main, PlayerUnitData.UnitAttribute sub, ref int weakIndex)
	{
		if (CheckAttributeWeak(main, ref weakIndex))
		{
			return true;
		}
		// The sub attribute is tried only when set and different from the main one; weakIndex
		// comes from the first match.
		if (sub != main && sub != PlayerUnitData.UnitAttribute.NONE)
		{
			return CheckAttributeWeak(sub, ref weakIndex);
		}
		return false;
	}

	/// <summary>
	/// スキル回復の基準になるライフ(パーティの最大ライフ)
	/// </summary>
	public static int HealLifeCalc()
	{
		return Party.MaxLife;
	}

	/// <summary>
	/// ジャンプ攻撃のダメージ. 攻撃力の num% で、スキルの属性が弱点なら弱点倍率を掛ける.
	/// </summary>
	public static int GetJumpAttackDamage(Character atkUnit)
	{
		ActiveSkillManager asm = Singleton<ActiveSkillManager>.Instance;
		if (asm == null || asm.m_JumpingASMaster == null || atkUnit == null)
		{
			return 0;
		}
		MasterDataRTD.ActiveSkillMaster master = asm.m_JumpingASMaster;
		// Attack plus GetAttackUpNum's bonus, taken at the time of the call.
		int attack = atkUnit.CharaData.Attack + atkUnit.GetAttackUpNum();
		// Integer percent: attack 800 + bonus 200 with num 150 gives 1000 * 150 / 100 = 1500;
		// fractions are dropped.
		int damage = attack * master.num / 100;

		int weakIndex = 0;
		if (CheckAttributeWeak(ConvertServerToClient.ConvertAttribute(master.attribute), ref weakIndex))
		{
			// The scaled damage is truncated back to int.
			damage = (int)(damage * GlobalDefines.BattleSkillWeeknessScale);
		}
		return damage;
	}

	/// <summary>
	/// ジャンプ攻撃が終わった. まだ跳んでいるメンバーがいなければスキルを外す.
	/// </summary>
	public void FinishJumpAttack()
	{
		// Units still counting keep the shared master alive, since BattleManager reads it when
		// their jumps land.
		bool jumping = false;
		Party.ForEachUnit((unit) =>
		{
			if (unit.CharaData.JumpAttackTurn > 0)
			{
				jumping = true;
			}
		});
		if (!jumping)
		{
			m_JumpingASMaster = null;
		}
	}

	/// <summary>
	/// 属性ごとの攻撃力加算
	/// </summary>
	public int GetColorEnhance(PlayerUnitData.UnitAttribute attr)
	{
		// Indexes by the client attribute value; anything out of range gives 0.
		int index = (int)attr;
		if (index < 0 || index >= m_ColorEnhance.Length)
		{
			return 0;
		}
		return m_ColorEnhance[index];
	}

	/// <summary>
	/// 被ダメージ軽減(%)
	/// </summary>
	public int GetLimitDefenceUpNum()
	{
		return m_LimitDefenceUp;
	}

	#endregion

	#region 発動

	/// <summary>
	/// スキルの対象か. スタイル 1-4 はそのクラス、0 と 5 は全員. 属性が指定されていれば主・副属性のどちらかが一致するメンバー.
	/// </summary>
	private static bool IsTargetUnit(MasterDataRTD.ActiveSkillMaster asMaster, CharacterData charaData)
	{
		// Style 0 or an all-style value passes every class; any other style must convert to the
		// unit's ActClass.
		if (asMaster.style != 0 && !PartySkillUtil.IsAllStyle(asMaster.style)
			&& ConvertServerToClient.ConvertStyleToClass(asMaster.style) != charaData.ActClass)
		{
			return false;
		}
		if (asMaster.attribute != 0)
		{
			PlayerUnitData.UnitAttribute attr = ConvertServerToClient.ConvertAttribute(asMaster.attribute);
			// With an attribute set, the unit passes if its main or its sub attribute matches.
			if (charaData.GetMainAttribute(true) != attr && charaData.GetSubAttribute(true) != attr)
			{
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// バトル画面のスキル文言を出す(パーティスキルの文言も)
	/// </summary>
	public static void OpenSkillText(SkillPanel.UI_TEXT text)
	{
		BattleManager bm = Singleton<BattleManager>.Instance;
		if (bm != null && bm.SkillPanel != null)
		{
			bm.SkillPanel.Open(text);
		}
	}

	private static void RefreshPlayerUI()
	{
		UIStatusManager ui = Singleton<UIStatusManager>.Instance;
		if (ui != null)
		{
			ui.CheckPlayerUI = true;
		}
	}

	/// <summary>
	/// スキルを発動する. 演出のあるスキルはバトルのシーケンスに予約し、それ以外はすぐに効果を出す.
	/// ソウルの消費と使用回数はダイアログ側で行う.
	/// </summary>
	public void ExecSkill(int execUnitNo, CharacterData charaData, MasterDataRTD.ActiveSkillMaster asMaster)
	{
		if (charaData == null || asMaster == null)
		{
			return;
		}
		ActiveSkillTypes type = (ActiveSkillTypes)asMaster.type;
		BattleManager bm = Singleton<BattleManager>.Instance;
		bool battle = IsBattle();

		if (IsActionSkill(type))
		{
			// A production skill outside battle is dropped without any effect.
			if (!battle)
			{
				return;
			}
			m_ActionSkill = asMaster;
			m_ActionCharaData = charaData;
			// The skill and user are stored before the sequence switch so ActionSkill can read
			// them later.
			bm.ChangeSeqToUseActiveSkill_WithWait();
			return;
		}

		// Same battle gate as CheckSkill, applied again in case the state changed after the check.
		if (IsBattleOnlySkill(type) && !battle)
		{
			return;
		}
		// Effects without a production end with the skill wait, which checks the battle and gives the turn back.
		ApplySkill(type, charaData, asMaster);
		RefreshPlayerUI();
	}

	/// <summary>
	/// 予約した演出のあるスキルを実行する(バトルのスキル発動シーケンスから).
	/// </summary>
	public void ActionSkill()
	{
		MasterDataRTD.ActiveSkillMaster asMaster = m_ActionSkill;
		CharacterData charaData = m_ActionCharaData;
		// Cleared before the checks below so other skills are unblocked even when this returns
		// early.
		m_ActionSkill = null;
		m_ActionCharaData = null;

		BattleManager bm = Singleton<BattleManager>.Instance;
		if (asMaster == null || bm == null || bm.targetEnemy == null)
		{
			return;
		}

		switch ((ActiveSkillTypes)asMaster.type)
		{
		case ActiveSkillTypes.TIME_STOP:
			// The stop lasts at least 1 second even when num is 0 or less.
			bm.ExecSkillTimeStop(Mathf.Max(1, asMaster.num), true);
			break;

		case ActiveSkillTypes.SLOT_OF_ZERO:
			bm.ExecSkillSlotAttack();
			break;

		case ActiveSkillTypes.SOUL_OF_ZERO:
			{
				// The panels dropped are a share of the soul paid; a free use counts the cost it
				// would have had.
				int soul = (0 < m_ExecSkillSoul) ? m_ExecSkillSoul : GetCorrectedSkillSoul(asMaster);
				// 20 soul at num 50 drops 20 * 50 / 100 = 10 panels; 1 soul at num 50 gives 0,
				// raised to 1.
				m_SoulOfZeroCost = Mathf.Max(1, soul * asMaster.num / 100);
				bm.ExecSkillSoulAttack();
			}
			break;

		case ActiveSkillTypes.ATTRIBUTE_CORRECTION_ATTACK:
			{
				int[] attrDmg = new int[ATTRIBUTE_NUM];
				int[] attrCnt = new int[ATTRIBUTE_NUM];
				Party.ForEachUnit((unit) =>
				{
					// Grouped by main attribute; attributes outside 0 to ATTRIBUTE_NUM - 1 are
					// skipped.
					int a = (int)unit.CharaData.GetMainAttribute(true);
					if (0 <= a && a < ATTRIBUTE_NUM)
					{
						// Damage per attribute is set, not added, while the count grows per
						// member: three fire members with num_01 2 give fire a count of 6.
						attrDmg[a] = asMaster.num;
						attrCnt[a] += Mathf.Max(1, asMaster.num_01);
					}
				});
				bm.SetAttrCorrection(attrDmg, attrCnt);
				bm.ExecSkillAttrCorrectionAttack();
			}
			break;

		case ActiveSkillTypes.SKILL_DAMAGE:
			{
				PlayerUnitData.UnitAttribute attr = ConvertServerToClient.ConvertAttribute(asMaster.attribute);
				int weakIndex = 0;
				bool weak = CheckAttributeWeak(attr, ref weakIndex);
				// Fixed damage from num, scaled and truncated when the skill's attribute hits a
				// weakness.
				int damage = asMaster.num;
				if (weak)
				{
					damage = (int)(damage * GlobalDefines.BattleSkillWeeknessScale);
				}
				bm.AttackSkillEvent(damage, attr, weak, false);
			}
			break;
		}
	}

	/// <summary>
	/// 演出の無いスキルの効果
	/// </summary>
	private void ApplySkill(ActiveSkillTypes type, CharacterData charaData, MasterDataRTD.ActiveSkillMaster asMaster)
	{
		BattleManager bm = Singleton<BattleManager>.Instance;
		int num = asMaster.num;
		// Turn counts come from num_01 and are at least 1; num_01 0 gives one turn.
		int turn = Mathf.Max(1, asMaster.num_01);

		switch (type)
		{
		case ActiveSkillTypes.LIFE_RECOVER:
			OpenSkillText(SkillPanel.UI_TEXT.RECOVER);
			// Percent of max life: MaxLife 1000 with num 30 heals 300.
			Party.HealLifeSkill(HealLifeCalc() * num / 100, true);
			break;

		case ActiveSkillTypes.LIFE_RECOVER_FIX:
			OpenSkillText(SkillPanel.UI_TEXT.RECOVER);
			Party.HealLifeSkill(num, true);
			break;

		case ActiveSkillTypes.SOUL_GET:
			// The negative value is the granting direction, and the counter shows the same
			// negative amount.
			Party.FluctuationSoul(-num);
			UICounterFactory.SoulSubCreate(-num, false);
			break;

		case ActiveSkillTypes.JUMP_ATTACK:
			// The unit leaves the attack line until JumpAttackTurn counts down to 0 in
			// ProgressTurn; BattleManager then starts the jump with this master.
			charaData.JumpAttackTurn = turn;
			m_JumpingASMaster = asMaster;
			break;

		case ActiveSkillTypes.CURSE:
			// A new curse replaces the old one; CheckSkill refuses it while turns remain.
			m_CurseDamage = num;
			m_CurseTurn = turn;
			m_CurseAttribute = asMaster.attribute;
			OpenSkillText(SkillPanel.UI_TEXT.SP_CURSE);
			break;

		case ActiveSkillTypes.DELAY_DAMAGE:
			m_DelayDamage = num;
			m_DelayDamageTurn = turn;
			m_DelayDamageAttribute = asMaster.attribute;
			break;

		case ActiveSkillTypes.ENEMY_SCAN:
			Party.ForEachUnit((unit) => { unit.CharaData.EnemyScan = true; });
			// Each unit is flagged for the scan; the defence down is applied after each attack by
			// ExecEnemyScanDefDown.
			m_EnemyScanDefDown = num;
			break;

		case ActiveSkillTypes.MULTI_ATTACK_STYLE:
			Party.ForEachUnit((unit) => { unit.CharaData.SetMultiAttack(asMaster); });
			break;

		case ActiveSkillTypes.MULTI_ATTACK_ELEMENT:
			Party.ForEachUnit((unit) => { unit.CharaData.SetElementMultiAttack(asMaster); });
			break;

		case ActiveSkillTypes.MULTI_ATTACK_ALL:
			Party.ForEachUnit((unit) => { unit.CharaData.SetUnconditionMultiAttack(asMaster); });
			break;

		case ActiveSkillTypes.NEXT_ATTACK_UP:
			Party.ForEachUnit((unit) =>
			{
				if (IsTargetUnit(asMaster, unit.CharaData)) { unit.CharaData.NextAttackUp += num; }
			});
			break;

		case ActiveSkillTypes.NEXT_CHAIN_SUPPORT:
			Party.ForEachUnit((unit) =>
			{
				if (IsTargetUnit(asMaster, unit.CharaData)) { unit.CharaData.NextChainSupport += num; }
			});
			break;

		case ActiveSkillTypes.PARTY_ATTACK_UP:
			// Highest wins, not a sum: an active 300 stays 300 against a new 200, yet the turn
			// count is restarted by the new use.
			enhancePartyAttack = Mathf.Max(enhancePartyAttack, num);
			m_PartyAttackTurn = turn;
			break;

		case ActiveSkillTypes.PARTY_ENEMY_ATTACK_UP:
			// This effect sums: two uses of num 100 give 200.
			enhancePartyEnemy_PT += num;
			enhancePartyEnemy_ENM += asMaster.num_01;
			break;

		case ActiveSkillTypes.COLOR_ENHANCE:
			AddColorEnhance(asMaster.attribute, num, turn);
			break;

		case ActiveSkillTypes.LIMIT_ENHANCE:
			m_LimitEnhanceNum = Mathf.Max(m_LimitEnhanceNum, num);
			m_LimitEnhanceTurn = turn;
			break;

		case ActiveSkillTypes.ATTR_ATK_AND_ATK_UP:
			m_AttrAtkAndAtkUpEnhance = Mathf.Max(m_AttrAtkAndAtkUpEnhance, num);
			m_AttrAtkAndAtkUpTurn = turn;
			// Also adds the attribute bonus, which shares the colour enhance turn count.
			AddColorEnhance(asMaster.attribute, num, turn);
			break;

		case ActiveSkillTypes.LIMIT_DEFENCE_UP:
			m_LimitDefenceUp = Mathf.Max(m_LimitDefenceUp, num);
			m_LimitDefenceTurn = turn;
			OpenSkillText(SkillPanel.UI_TEXT.SP_DEFENCE_UP);
			break;

		case ActiveSkillTypes.DEFENCE_UP:
			// These Party fields add up with each use.
			Party.DefenceUp += num;
			break;

		case ActiveSkillTypes.WEAKNESS_UP:
			Party.AttackWeaknessUp += num;
			break;

		case ActiveSkillTypes.SUPER_DEFENCE_UP:
			Party.SuperDefenceSupport += num;
			break;

		case ActiveSkillTypes.SOUL_FREE:
			Party.SoulFreeFlg = true;
			break;

		case ActiveSkillTypes.HEART_BOOST:
			Party.HartBoost += num;
			break;

		case ActiveSkillTypes.ENEMY_DELAY:
			// The enemy is delayed at least 1 turn.
			bm.DelayEnemyTurn(Mathf.Max(1, num), true, true);
			break;

		case ActiveSkillTypes.RESURRECTION:
			m_Resurrection = true;
			m_ResurrectionNum = num;
			break;

		case ActiveSkillTypes.PANEL_CALL:
			m_PanelCallClass = ConvertServerToClient.ConvertStyleToPanelActionClass(asMaster.style);
			// PANEL_CALL takes its turn count from num, not num_01.
			m_PanelCallTurn = Mathf.Max(1, num);
			break;

		case ActiveSkillTypes.ATTRIBUTE_CHANGE:
			{
				PlayerUnitData.UnitAttribute attr = ConvertServerToClient.ConvertAttribute(asMaster.attribute);
				Party.ForEachUnit((unit) =>
				{
					// Same style rule as IsTargetUnit but with no attribute filter, since the
					// attribute field here is the new attribute.
					if (asMaster.style == 0 || PartySkillUtil.IsAllStyle(asMaster.style)
						|| ConvertServerToClient.ConvertStyleToClass(asMaster.style) == unit.CharaData.ActClass)
					{
						unit.CharaData.VertualMainAttribute = attr;
						// The sub attribute is cleared so only the new attribute counts while the
						// change lasts.
						unit.CharaData.VertualSubAttribute = PlayerUnitData.UnitAttribute.NONE;
						unit.CharaData.VertualAttributeTurn = turn;
					}
				});
				OpenSkillText(SkillPanel.UI_TEXT.ATTRIBUTE_CHANGE_S);
			}
			break;

		case ActiveSkillTypes.STRONG_STYLE:
			Party.ForEachUnit((unit) =>
			{
				if (IsTargetUnit(asMaster, unit.CharaData)) { unit.CharaData.StrongStyle = true; }
			});
			break;

		case ActiveSkillTypes.ALL_PANEL_ATTACK:
			charaData.AllPanelAttack = true;
			break;

		case ActiveSkillTypes.ADD_ATTACK_CLASS:
			Party.ForEachUnit((unit) => { unit.CharaData.AddCanAttackClass(asMaster.style); });
			break;

		case ActiveSkillTypes.COUNTER_ATTACK_UP:
			Party.ForEachUnit((unit) =>
			{
				// Highest wins per unit; a lower num leaves the current value.
				if (unit.CharaData.CounterAttackUp < num) { unit.CharaData.CounterAttackUp = num; }
			});
			break;

		case ActiveSkillTypes.DRAGON_ENHANCE:
			Party.ForEachUnit((unit) =>
			{
				if (IsTargetUnit(asMaster, unit.CharaData)) { unit.CharaData.SetDragonEnhance(num); }
			});
			break;

		case ActiveSkillTypes.ATTACK_ENHANCE:
			Party.ForEachUnit((unit) =>
			{
				if (IsTargetUnit(asMaster, unit.CharaData)) { unit.CharaData.AddAttackEnhance(num); }
			});
			break;

		case ActiveSkillTypes.HEAL_UP:
			Party.ForEachUnit((unit) =>
			{
				if (IsTargetUnit(asMaster, unit.CharaData)) { unit.CharaData.HealUp += num; }
			});
			break;

		case ActiveSkillTypes.WEAK_ONCE:
			Party.ForEachUnit((unit) =>
			{
				if (IsTargetUnit(asMaster, unit.CharaData)) { unit.CharaData.SetState(CharacterData.StateBit.WeakAttadckOnlyOnce, true); }
			});
			break;

		case ActiveSkillTypes.ADD_WEAK_ATTRIBUTE:
			// Attribute 0 means none and is ignored.
			if (bm.targetEnemy != null && asMaster.attribute != 0)
			{
				bm.targetEnemy.AddWeakAttribute(asMaster.attribute);
			}
			break;

		case ActiveSkillTypes.ENEMY_DEFENCE_DOWN:
			if (bm.targetEnemy != null)
			{
				bm.targetEnemy.DefenceDown(num);
				OpenSkillText(SkillPanel.UI_TEXT.SP_DEFENCE_DOWN);
			}
			break;

		case ActiveSkillTypes.PARTY_FIXED_ATTACK:
			// Highest wins, not a sum.
			Party.PartyFixedAttackEnhance = Mathf.Max(Party.PartyFixedAttackEnhance, num);
			break;
		}
	}

	private void AddColorEnhance(int serverAttribute, int num, int turn)
	{
		// Server 0 means no attribute, so nothing is written.
		if (serverAttribute == 0)
		{
			return;
		}
		int index = (int)ConvertServerToClient.ConvertAttribute(serverAttribute);
		// Highest per attribute, while the one shared turn count is restarted for all attributes.
		m_ColorEnhance[index] = Mathf.Max(m_ColorEnhance[index], num);
		m_ColorEnhanceTurn = turn;
	}

	#endregion

	#region ターン処理・継続ダメージ

	/// <summary>
	/// ターン経過. バトルのターン(パーティの攻撃の後)と移動の1歩で呼ばれる.
	/// 強化・呪い・ジャンプなどバトルの効果はバトルのターンだけ進め、パネル指定は両方で進める.
	/// </summary>
	public void ProgressTurn(bool battleTurn)
	{
		// False means a movement step, which advances only PANEL_CALL below.
		if (battleTurn)
		{
			ProgressBuff(ref enhancePartyAttack, ref m_PartyAttackTurn);
			ProgressBuff(ref m_LimitEnhanceNum, ref m_LimitEnhanceTurn);
			ProgressBuff(ref m_AttrAtkAndAtkUpEnhance, ref m_AttrAtkAndAtkUpTurn);
			ProgressBuff(ref m_LimitDefenceUp, ref m_LimitDefenceTurn);
			// The shared count clears every attribute's bonus at once.
			if (0 < m_ColorEnhanceTurn)
			{
				m_ColorEnhanceTurn--;
				if (m_ColorEnhanceTurn <= 0)
				{
					for (int i = 0; i < m_ColorEnhance.Length; ++i)
					{
						m_ColorEnhance[i] = 0;
					}
				}
			}

			if (0 < m_CurseTurn)
			{
				m_CurseTurn--;
				if (m_CurseTurn <= 0)
				{
					m_CurseDamage = 0;
				}
			}
			// The delay counts down only while damage is pending and stops at 0.
			if (0 < m_DelayDamage && 0 < m_DelayDamageTurn)
			{
				m_DelayDamageTurn--;
			}

			BattleManager bm = Singleton<BattleManager>.Instance;
			Party.ForEachUnit((unit) =>
			{
				CharacterData cd = unit.CharaData;
				// A jump lands on the turn its count reaches 0; BattleManager then looks for the
				// unit whose count is 0.
				if (0 < cd.JumpAttackTurn)
				{
					cd.JumpAttackTurn--;
					if (cd.JumpAttackTurn == 0 && bm != null)
					{
						// Set only on the turn the count changes from 1 to 0, not while it stays
						// at 0.
						bm.JumpAttackFlag = true;
					}
				}
				if (0 < cd.VertualAttributeTurn)
				{
					cd.VertualAttributeTurn--;
					if (cd.VertualAttributeTurn <= 0)
					{
						// The attribute change ends here and its end message is shown.
						OpenSkillText(SkillPanel.UI_TEXT.ATTRIBUTE_CHANGE_E);
					}
				}
			});
		}

		// PANEL_CALL advances on both battle turns and steps.
		if (0 < m_PanelCallTurn)
		{
			m_PanelCallTurn--;
		}
		RefreshPlayerUI();
	}

	/// <summary>
	/// With turn 2 the first call leaves 1 and keeps the value; the second reaches 0 and zeroes it;
	/// a turn already 0 or less leaves the value as is.
	/// </summary>
	private static void ProgressBuff(ref int value, ref int turn)
	{
		if (turn <= 0)
		{
			return;
		}
		turn--;
		if (turn <= 0)
		{
			value = 0;
		}
	}

	/// <summary>
	/// 呪いのダメージにコンボガードを掛ける
	/// </summary>
	public void PreCurseIgnoreCombo()
	{
		// Reset first so a stale amount from an earlier attack is never dealt.
		m_CurseDamageApplied = 0;
		BattleManager bm = Singleton<BattleManager>.Instance;
		if (m_CurseTurn <= 0 || m_CurseDamage <= 0 || bm == null || bm.targetEnemy == null)
		{
			return;
		}
		m_CurseDamageApplied = m_CurseDamage;
		// Passed by reference so BattleManager can change the amount in place.
		bm.CheckDamageByIgnoreComboCount(ref m_CurseDamageApplied);
	}

	/// <summary>
	/// 呪いのダメージを与える
	/// </summary>
	public void ExecCurse()
	{
		if (m_CurseTurn <= 0 || m_CurseDamage <= 0)
		{
			return;
		}
		OpenSkillText(SkillPanel.UI_TEXT.SP_CURSE);
		// Deals the guarded amount, then zeroes it so a repeat ExecCurse deals nothing until
		// PreCurseIgnoreCombo runs again.
		DealDamage(m_CurseDamageApplied, m_CurseAttribute);
		m_CurseDamageApplied = 0;
	}

	/// <summary>
	/// 今回与える遅延ダメージの数
	/// </summary>
	public int GetDelayDamageCount()
	{
		// 1 only when damage is pending and its turn count has reached 0.
		return (0 < m_DelayDamage && m_DelayDamageTurn <= 0) ? 1 : 0;
	}

	/// <summary>
	/// 遅延ダメージにコンボガードを掛ける
	/// </summary>
	public void PreDelayDamageIgnoreCombo()
	{
		m_DelayDamageApplied = 0;
		BattleManager bm = Singleton<BattleManager>.Instance;
		if (GetDelayDamageCount() <= 0 || bm == null || bm.targetEnemy == null)
		{
			return;
		}
		m_DelayDamageApplied = m_DelayDamage;
		bm.CheckDamageByIgnoreComboCount(ref m_DelayDamageApplied);
	}

	/// <summary>
	/// 時が来た遅延ダメージを与える
	/// </summary>
	public void ExecDelayDamage()
	{
		if (GetDelayDamageCount() <= 0)
		{
			return;
		}
		DealDamage(m_DelayDamageApplied, m_DelayDamageAttribute);
		// Cleared after dealing so the damage lands once.
		m_DelayDamage = 0;
		m_DelayDamageTurn = 0;
	}

	/// <summary>
	/// 遅延ダメージの今回分を片付ける
	/// </summary>
	public void InitExecDelayDamage()
	{
		// Drops the guarded amount; turn and attribute are cleared only once no damage is pending.
		m_DelayDamageApplied = 0;
		if (m_DelayDamage <= 0)
		{
			m_DelayDamageTurn = 0;
			m_DelayDamageAttribute = 0;
		}
	}

	/// <summary>
	/// スキャン中、攻撃の後に敵の防御を下げる
	/// </summary>
	public void ExecEnemyScanDefDown()
	{
		BattleManager bm = Singleton<BattleManager>.Instance;
		if (m_EnemyScanDefDown <= 0 || bm == null || bm.targetEnemy == null || !bm.targetEnemy.IsAlive())
		{
			return;
		}
		bm.targetEnemy.DefenceDown(m_EnemyScanDefDown);
		OpenSkillText(SkillPanel.UI_TEXT.SP_DEFENCE_DOWN);
	}

	/// <summary>
	/// スキルのダメージを敵に与える(演出はパネルスキルの砲撃と同じ)
	/// </summary>
	private void DealDamage(int damage, int serverAttribute)
	{
		BattleManager bm = Singleton<BattleManager>.Instance;
		if (bm == null || bm.targetEnemy == null || !bm.targetEnemy.IsAlive())
		{
			return;
		}
		Enemy enemy = bm.targetEnemy;
		int weakIndex = 0;
		if (serverAttribute != 0 && CheckAttributeWeak(ConvertServerToClient.ConvertAttribute(serverAttribute), ref weakIndex))
		{
			damage = (int)(damage * GlobalDefines.BattleSkillWeeknessScale);
		}
		// Creates the total damage counter when none exists.
		if (null == UICounterFactory.Total)
		{
			bm.CreateTotalDamageUI();
		}
		bm.AddFinishCount(GlobalDefines.BattleEffectDelay);
		Vector3 pos = bm.AddDamageToEnemyBySkill(damage, weakIndex);
		// The finish effect shows when the enemy's life is gone and this hit is the last one
		// counted.
		if (enemy.Life <= 0 && (enemy.damageMaxCount - 1) == enemy.damageCount)
		{
			bm.CreateFinishEffectUI();
		}
		pos.x -= 0.2f;
		// Each hit's particle is delayed by its index, and damageCount grows after, so successive
		// skill hits stagger.
		Singleton<ParticleManager>.Instance.CreateAutoDestroyParticle(EffectData.EffectID.HIT, pos,
			GlobalDefines.BattleEffectStartDelay + enemy.damageCount * GlobalDefines.BattleEffectDelay);
		enemy.damageCount++;
		Singleton<SoundManager>.Instance.PlaySE(SoundManager.SEID.SEIDAttackSlash);
	}

	#endregion

	#region 攻撃・バトルの区切り

	/// <summary>
	/// 攻撃の後: スキルで増やした攻撃回数を戻す
	/// </summary>
	public void InitMultiAttack()
	{
		Party.ForEachUnit((unit) => { unit.CharaData.ClearMultiAttack(); });
	}

	/// <summary>
	/// 攻撃の後: 次の攻撃への強化を戻す
	/// </summary>
	public void InitAttributeNextAtkUp()
	{
		Party.ForEachUnit((unit) =>
		{
			unit.CharaData.NextAttackUp = 0;
			unit.CharaData.NextChainSupport = 0;
		});
	}

	/// <summary>
	/// バトルの区切り: そのバトルの間だけの効果を戻す. ターン数のある強化は持ち越す.
	/// </summary>
	public void InitSkillSupport()
	{
		// Timed enhancements, resurrection and PANEL_CALL carry over to the next battle.
		enhancePartyEnemy_PT = 0;
		enhancePartyEnemy_ENM = 0;
		m_EnemyScanDefDown = 0;
		m_CurseDamage = 0;
		m_CurseTurn = 0;
		m_CurseDamageApplied = 0;
		m_DelayDamage = 0;
		m_DelayDamageTurn = 0;
		m_DelayDamageApplied = 0;
		m_SoulOfZeroCost = 0;
		m_JumpingASMaster = null;
		m_ActionSkill = null;
		m_ActionCharaData = null;
	}

	#endregion

	#region セーブ・リストア

	private static void SaveInfo(SaveSlot slot, int value)
	{
		SaveDataManager.SetActiveSkillSaveInfo(slot, value);
	}

	private static int LoadInfo(SaveSlot slot)
	{
		return SaveDataManager.GetActiveSkillSaveInfo(slot);
	}

	/// <summary>
	/// 冒険再開用のセーブ
	/// </summary>
	public void SaveActiveSkill()
	{
		SaveInfo(SaveSlot.PARTY_ATTACK_NUM, enhancePartyAttack);
		SaveInfo(SaveSlot.PARTY_ATTACK_TURN, m_PartyAttackTurn);
		SaveInfo(SaveSlot.PARTY_ENEMY_PT, enhancePartyEnemy_PT);
		SaveInfo(SaveSlot.PARTY_ENEMY_ENM, enhancePartyEnemy_ENM);
		SaveInfo(SaveSlot.LIMIT_ENHANCE_NUM, m_LimitEnhanceNum);
		SaveInfo(SaveSlot.LIMIT_ENHANCE_TURN, m_LimitEnhanceTurn);
		SaveInfo(SaveSlot.ATTR_ATK_NUM, m_AttrAtkAndAtkUpEnhance);
		SaveInfo(SaveSlot.ATTR_ATK_TURN, m_AttrAtkAndAtkUpTurn);
		for (int i = 0; i < ATTRIBUTE_NUM; ++i)
		{
			// Attribute i goes to slot COLOR_ENHANCE_0 + i, so the slots must be consecutive in
			// the enum.
			SaveInfo((SaveSlot)((int)SaveSlot.COLOR_ENHANCE_0 + i), m_ColorEnhance[i]);
		}
		SaveInfo(SaveSlot.COLOR_ENHANCE_TURN, m_ColorEnhanceTurn);
		SaveInfo(SaveSlot.LIMIT_DEFENCE_NUM, m_LimitDefenceUp);
		SaveInfo(SaveSlot.LIMIT_DEFENCE_TURN, m_LimitDefenceTurn);
		SaveInfo(SaveSlot.RESURRECTION_NUM, m_Resurrection ? Mathf.Max(1, m_ResurrectionNum) : 0);
		SaveInfo(SaveSlot.PANEL_CALL_CLASS, (int)m_PanelCallClass);
		SaveInfo(SaveSlot.PANEL_CALL_TURN, m_PanelCallTurn);
		SaveInfo(SaveSlot.CURSE_DAMAGE, m_CurseDamage);
		SaveInfo(SaveSlot.CURSE_TURN, m_CurseTurn);
		SaveInfo(SaveSlot.DELAY_DAMAGE, m_DelayDamage);
		SaveInfo(SaveSlot.DELAY_DAMAGE_TURN, m_DelayDamageTurn);
	}

	/// <summary>
	/// 冒険再開時のリストア
	/// </summary>
	public void RestoreActiveSkill()
	{
		// Loads only while a game restore is active and its data exists.
		if (!SaveDataManager.CheckGameRestoreActive() || SaveDataManager.m_GameRestore == null)
		{
			return;
		}
		enhancePartyAttack = LoadInfo(SaveSlot.PARTY_ATTACK_NUM);
		m_PartyAttackTurn = LoadInfo(SaveSlot.PARTY_ATTACK_TURN);
		enhancePartyEnemy_PT = LoadInfo(SaveSlot.PARTY_ENEMY_PT);
		enhancePartyEnemy_ENM = LoadInfo(SaveSlot.PARTY_ENEMY_ENM);
		m_LimitEnhanceNum = LoadInfo(SaveSlot.LIMIT_ENHANCE_NUM);
		m_LimitEnhanceTurn = LoadInfo(SaveSlot.LIMIT_ENHANCE_TURN);
		m_AttrAtkAndAtkUpEnhance = LoadInfo(SaveSlot.ATTR_ATK_NUM);
		m_AttrAtkAndAtkUpTurn = LoadInfo(SaveSlot.ATTR_ATK_TURN);
		for (int i = 0; i < ATTRIBUTE_NUM; ++i)
		{
			m_ColorEnhance[i] = LoadInfo((SaveSlot)((int)SaveSlot.COLOR_ENHANCE_0 + i));
		}
		m_ColorEnhanceTurn = LoadInfo(SaveSlot.COLOR_ENHANCE_TURN);
		m_LimitDefenceUp = LoadInfo(SaveSlot.LIMIT_DEFENCE_NUM);
		m_LimitDefenceTurn = LoadInfo(SaveSlot.LIMIT_DEFENCE_TURN);
		m_ResurrectionNum = LoadInfo(SaveSlot.RESURRECTION_NUM);
		// Resurrection is back on exactly when the saved number is above 0.
		m_Resurrection = (0 < m_ResurrectionNum);
		m_PanelCallClass = (GlobalDefines.PANEL_ACTION_CLASS)LoadInfo(SaveSlot.PANEL_CALL_CLASS);
		m_PanelCallTurn = LoadInfo(SaveSlot.PANEL_CALL_TURN);
		m_CurseDamage = LoadInfo(SaveSlot.CURSE_DAMAGE);
		m_CurseTurn = LoadInfo(SaveSlot.CURSE_TURN);
		m_DelayDamage = LoadInfo(SaveSlot.DELAY_DAMAGE);
		m_DelayDamageTurn = LoadInfo(SaveSlot.DELAY_DAMAGE_TURN);
	}

	#endregion
}
