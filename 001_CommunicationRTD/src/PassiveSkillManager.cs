/*
 * Collects the party skill that each party member carries (CharacterData.m_PtMaster) and answers
 * battle and field code with the combined effect for one skill type, either summed over members or
 * taken as the largest value. Most queries are stateless scans of the party through
 * ForEachPartySkill or the Party totals. Quest-scoped counters live in static fields, and
 * SyncQuest resets them lazily the first time any stateful method runs under a new BattleManager
 * instance. During one attack, callers are expected to run OnSelectedPanels for each send, then
 * ProcessBeforeCutin, then the panel-damage steps (CheckDamage_DependedUsingPanels,
 * CalcDamageMaxCount, PreEnemyDamageIgnoreCombo, ExecEnemyDamage), and finally
 * ProcessPanelActionLast, which clears the per-attack state. Enemy-turn hooks, turn hooks and
 * save/restore share the same fields.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// パッシブスキル(パーティスキル)管理.
/// クエスト中のパーティメンバーが持つパーティスキル(CharacterData.m_PtMaster)を種類ごとに集計し、
/// バトル・移動の各処理から効果量を問い合わせられるようにする.
/// 同じ種類のスキルを複数のメンバーが持つ場合、「Total」は合算、「NonOverRap」は最大値を使う.
/// </summary>
public static class PassiveSkillManager
{
	/// <summary>
	/// パーティスキルの種類. パーティスキルマスターの type の値そのもの.
	/// メニューの能力値計算(ClientData)が数値で参照している種類はその値に合わせてある.
	/// </summary>
	public enum PassiveSkillType : int
	{
		/// <summary>
		/// ForEachPartySkill matches these values against the master's type after an int cast, so
		/// each value must equal the master's number. Numbers between 103 and 111, and between 111
		/// and 127, have no member here, so no query in this class can ask for them.
		/// </summary>
		NONE							= 0,
		LIFE_UP							= 1,	// ライフ[num%]アップ
		ASSAULT_SUPPORT					= 2,	// 攻撃力[num%]アップ(アサルトサポーター)
		HEAL_UP							= 3,	// 回復力[num%]アップ
		COUNTER							= 4,	// カウンター発動率[num%]
		SUPER_DEFFENCE					= 5,	// スーパー防御発動率[num]加算
		DOUBLE_ATTACK					= 6,	// 追撃発動率[num%]
		DRAGON_KILLER					= 7,	// ドラゴンへの攻撃力[num]加算
		DEATH_KILLER					= 8,	// 死神(虫)への攻撃力[num]加算
		TURNSPEED_GRADEUP				= 9,	// 敵の行動遅延率[num%]
		SOUL_GRADEUP					= 10,	// 撃破時ソウル[num]加算
		SUPER_ATTACK					= 11,	// クリティカル率[num%]加算
		SUPERCRITICAL_GRADEUP			= 12,	// スーパークリティカル率[num%]加算
		DROP_MONEYUP					= 13,	// ドロップ金額[num%]アップ
		GET_TREASURE_SOUL				= 14,	// 宝箱取得時ソウル[num]加算
		AUTO_ARCANE						= 15,	// 与ダメージの[num%]ライフ回復
		ARCANE_CROW						= 16,	// 攻撃時ライフ[num]回復
		REFLECTION						= 17,	// [num_01%]で被ダメージ後に[num]反撃
		GodReflect						= 18,	// スーパー防御率[num]加算、防御時に敵攻撃力で反撃
		LIFE_GUARD						= 19,	// 致死ダメージを[num%]でライフ1で耐える
		GUARDIAN_HEAL					= 20,	// スーパー防御時にライフ全回復とソウル[num]
		ATTRIBUTE_LIFE_UP				= 21,	// 指定属性メンバー1人につきライフ[num]加算(メニュー計算)
		DAMAGE_DRAIN					= 22,	// [num%]で被ダメージを吸収して回復
		NEO_COUNTER						= 23,	// カウンター率[num%]、カウンター時ダメージ[num_01]加算
		COUNTER_AND_DAMAGE_DOWN			= 24,	// カウンター率[num%]、カウンター時被ダメージ[num_01%]軽減
		CHASE_SOUL_GET					= 25,	// 追撃時ソウル[num]
		CHASE_SUPPORT					= 26,	// 追撃ダメージ[num%]、追撃率[num_01%]加算
		DOUBLE_KILLER					= 27,	// ドラゴンへの攻撃力[num]加算(ダブルキラー)
		Dragon_Slayer					= 28,	// ドラゴンからの被ダメージ[num%]軽減
		UNIT_ENEMY_KILLER				= 29,	// ユニット敵への攻撃力[num]加算
		CLASS_ATTACK_HEAL_UP			= 30,	// 攻撃力[num_01%]・回復力[num_02%]アップ(メニュー計算)
		LIFE_ATTACK_UP					= 31,	// ライフ[num%]・攻撃力[num_01%]アップ
		LIFE_HEAL_UP					= 32,	// ライフ[num%]・回復力[num_02%]アップ(メニュー計算)
		TURN_ENHANCE					= 33,	// 経過ターン1につき攻撃力[num]加算(上限[num_01]ターン)
		DAMAGE_ENHANCE					= 34,	// 被ダメージ1回につき攻撃力[num]加算(上限[num_01]回)
		ATTACK_ENHANCE					= 35,	// 攻撃1回につき攻撃力[num]加算(上限[num_01]回)
		MOVE_ENHANCE					= 36,	// 移動1歩につき攻撃力[num]加算(上限[num_01]歩)
		MOVE_LIFE_RECOVER				= 37,	// 移動1歩につきライフ[num]回復
		MOVE_UPSIDE_ENHANCE				= 38,	// 上移動1回につき攻撃力[num]、下移動1回につき[num_02]加算(上限[num_01])
		SP_PANEL_UP						= 39,	// SPパネル発生率[num%]加算
		SOUL_STEP						= 40,	// 移動でソウルを消費しない
		SOUL_STEP_AND_SOUL_GET			= 41,	// 移動でソウルを消費せず[num]獲得
		PLAYER_AND_ENEMY_DAMAGE_UP		= 42,	// 攻撃力[num]・連鎖[num_01%]加算、敵の与ダメージ[num_02%]アップ
		MIND_HEAL_UP					= 43,	// 対象メンバー1人につき回復力[num](メニュー計算)
		MIND_ATTACK_UP					= 44,	// 対象メンバー1人につき攻撃力[num]
		MIND_LIFE_UP					= 45,	// 対象メンバー1人につきライフ[num](メニュー計算)
		LIFE_UP_BY_UNITCLASS			= 46,	// 指定クラスのメンバー1人につきライフ[num]
		SERIAL_KILLER					= 47,	// 連続撃破1につき攻撃力[num]加算(上限[num_01]体)
		MOB_KILLER						= 48,	// ボス以外への攻撃力[num]加算
		ATTRIBUTE_KILLER				= 49,	// 指定属性の敵への攻撃力[num]加算
		ELEMENT_FORCE					= 50,	// 指定属性の敵に属性パネル効果[num]加算
		ATTRIBUTE_PANEL_UP				= 51,	// 指定属性メンバーの属性パネル効果[num]加算
		ATTRIBUTE_DEFENSE				= 52,	// 指定属性の敵からの被ダメージ[num%]軽減
		ATTRIBUTE_SOUL					= 53,	// 指定属性の敵の撃破時ソウル[num]加算
		COLOR_ASSAULT					= 54,	// 指定属性メンバーの攻撃力[num%]アップ
		ATTRIBUTE_DRAIN					= 55,	// 指定属性の敵の撃破時に最大ライフの[num%]回復
		SOUL_DRAIN_AND_ATTR_UP_SOUL		= 56,	// 撃破時ソウル[num]、指定属性の敵なら更に[num_01]
		CHAIN_SUPPORT					= 57,	// 指定クラスの連鎖[num%]加算
		WEAK_ATTACK						= 58,	// 弱点時の補正[num]・連鎖[num_01%]加算
		WEAK_DELAY						= 59,	// 弱点攻撃時に[num%]で敵の行動遅延
		GRAVITY_ATTACK					= 60,	// 攻撃時に[num%]で敵の行動遅延
		SOUL_HUNT						= 61,	// 攻撃時に[num%]でソウル1獲得
		ALL_PARAM_UP					= 62,	// ライフ・攻撃力・回復力[num%]アップ
		QUICK_BLAST						= 63,	// バトル開始時[num%]で先制攻撃
		DELAY_ATTACK					= 64,	// 敵の行動遅延時に[num%]で先制
		DELAY_HEALER					= 65,	// 敵の行動遅延時に最大ライフの[num%]回復
		PANEL_HEALER					= 66,	// リンクしたパネル1枚につきライフ[num]回復
		SERIAL_LIFE_UP					= 67,	// 撃破時に最大ライフの[num%]回復
		LINK_PANEL_DELAY				= 68,	// [num]枚以上リンクで敵の行動遅延
		AKIBA_HEAL_UP					= 69,	// 対象メンバー1人につき回復力[num](メニュー計算)
		AKIBA_ATTACK_UP					= 70,	// 対象メンバー1人につき攻撃力[num]
		AKIBA_LIFE_UP					= 71,	// 対象メンバー1人につきライフ[num](メニュー計算)
		LINK_PANEL_HEAL					= 72,	// [num_01]枚以上リンクで1枚につきライフ[num]回復
		MASTER_OF_PANEL					= 73,	// [num_01]枚以上リンクでスーパー防御・カウンター・追撃率[num]加算
		CLASS_SUPPORT					= 74,	// 指定スタイルのメンバーの攻撃力[num]加算
		SOUL_DOUBLE_COUNTER				= 75,	// ソウル[num_01]以上でカウンター・追撃率[num%]加算
		LIFE_DOUBLE_COUNTER				= 76,	// ライフ[num_01%]以上で追撃率[num%]加算
		MINIMUM_POWER					= 77,	// [num_01]枚以下のリンクで追撃率[num%]加算
		SOUL_POWER_10					= 78,	// ソウル10につきカウンター・追撃率[num%]加算(上限[num_01])
		FUSION_BLAST					= 79,	// 追撃率[num%]加算、追撃時[num_01%]でクロスファイア
		SKILL_ZERO_SUPPORT				= 80,	// [num%]でアクティブスキルのソウル消費0
		LIFE_SOUL_FREE					= 81,	// ライフ[num%]以上の間、パネル操作と移動でソウルを消費しない
		DIFFER_CLASS_ATTACK				= 82,	// 異なるクラスのパネルをリンクすると攻撃力[num]加算
		DIFFER_ATTRI_ATTACK				= 83,	// 異なる属性のメンバーで攻撃すると攻撃力[num]加算
		TREASURE_ENHANCE				= 84,	// 獲得した宝(契約書)1つにつき攻撃力[num]加算(上限[num_01])
		MAX_LIFE_ATTACK_UP				= 85,	// ライフ最大時、指定スタイルのダメージ[num%]倍
		DAMAGE_UP_BY_LIFE_RATIO			= 86,	// 減ったライフの割合に応じて指定スタイルのダメージ最大[num%]加算
		ATTRI_ATK_ENHANCE_MAX_LIFE		= 87,	// ライフ最大時、指定属性メンバーの攻撃力[num]加算
		ATTRI_ATK_ENHANCE_LIFE_UNDER	= 88,	// ライフ[num_01%]以下の時、指定属性メンバーの攻撃力[num]加算
		DVG_NORMAL_SKILL				= 89,	// 攻撃時[num%]で[num_01]ダメージを[num_02]回与える
		ATTACK_ENHANCE_BY_UNITCLASS		= 90,	// 指定クラスのメンバー1人につき、そのクラスの攻撃力[num%]アップ
		TURN_COST_ZERO					= 91,	// [num_01]枚以上リンクすると[num%]で敵のターンが進まない(再発動まで[num_02]ターン)
		PANEL_CHAIN_ENHANCE				= 92,	// style,num_01-03 の順にパネルをリンクすると攻撃力[num]加算
		DAMAGE_USING_PANELS				= 93,	// 指定スタイルのパネル1枚につき敵に[num]ダメージ
		RETENTION_PANEL_DAMAGE			= 94,	// 指定スタイルのパネルで連続攻撃した回数につきダメージ[num%]加算(上限[num_01]回)
		SLASH_PANEL_ATTACK_UP			= 95,	// 剣パネル1枚につき攻撃力[num]加算(上限[num_01])
		ATK_UP_USE_PANEL				= 96,	// 指定スタイルのパネルで攻撃するたび攻撃力[num]加算(上限[num_01]、上限時連鎖[num_02%])
		USE_PANEL_DAMAGE_UP				= 97,	// style,num_01,num_02 のパネルを全て使うとダメージ[num_03%]倍(残りライフ[num_05%]以上、[num_04]回まで)
		ELM_MIX_WEAK_ATTACK				= 98,	// 異なる属性のメンバーで攻撃し、弱点を突くと連鎖[num%]加算
		TWO_CLASS_ATTACK_UP				= 99,	// style と num_03 のクラスの攻撃力[num]・連鎖[num_01%]加算
		DAMAGE_REDUCTION_AND_REFLECTION	= 100,	// 被ダメージを[num%]軽減し、軽減した分の[num_01%]で反撃
		FIELD_SP_PANEL					= 101,	// 移動で選んだパネルが[num%]でSPパネルになる
		SKILL_SOUL_DOWN					= 102,	// アクティブスキルの消費ソウル[num]減少
		LIFE_AND_ATK_ATTR_ENHANCE		= 103,	// 指定属性メンバーのライフ[num]・攻撃力[num_01]加算
		LIFE_AND_ATK_CLASS_ENHANCE		= 111,	// 指定クラスのメンバーのライフ[num]・攻撃力[num_01]加算
		PANEL_RATE_CHANGE				= 127,	// パネル出現率の変更(PanelDeck)
	}

	/// <summary>
	/// パーティスキルの効果値の項目
	/// </summary>
	public enum PassiveSkillParam : int
	{
		/// <summary>
		/// Used only as a selector passed to Party.GetTotalParam_PartySkill and
		/// Party.GetNonOverlapParam_PartySkill. Code that walks the members itself reads ps.num,
		/// ps.num_01 and so on directly instead.
		/// </summary>
		PS_Param_num	= 0,
		PS_Param_num_01	= 1,
		PS_Param_num_02	= 2,
		PS_Param_num_03	= 3,
		PS_Param_num_04	= 4,
		PS_Param_num_05	= 5,
	}

	/// <summary>
	/// 冒険再開用にセーブするパーティスキルの値(SaveGameRestore.m_PartySkillInfo の添字)
	/// </summary>
	public enum E_PASSIVESKILL_SAVE_INFO : int
	{
		/// <summary>
		/// Used as a key for SaveGameRestore.SetPartySkillSaveInfo and GetPartySkillSaveInfo, so
		/// SavePartySkill and ReStorePartySkill must use the same member.
		/// </summary>
		SERIAL_KILL_COUNT = 0,	// 連続撃破数(SERIAL_KILLER)
	}

	/// <summary>パネルのクラス数(剣・槍・弓・杖・回復)</summary>
	private const int PANEL_CLASS_NUM = 5;

	/// <summary>
	/// Called only for members whose master type equals the requested type, once per such member.
	/// This lets a callback add values, keep the largest, or act on the owning Character.
	/// </summary>
	private delegate void PartySkillAction(Character unit, MasterDataRTD.PartySkillMaster ps);

	#region クエスト中の状態

	// 状態を持つバトル画面. 新しいクエストのバトル画面になったら状態を初期化する.
	private static BattleManager s_Owner;

	// 全体ダメージ軽減で軽減した量(反撃ダメージの元)
	public static int m_ReductionDamage;

	// カウンター中の防御力アップ(%)
	public static int defenceUpByCounter;

	// 連続撃破数
	private static int m_SerialKillCount;

	// 攻撃使用パネルによる攻撃力アップの累積値
	private static int m_AtkEnhance_AtkUpUsePanel;

	// 今回の攻撃でリンクしたパネル(時間停止中は送るたびに追加)
	private static List<GlobalDefines.PANEL_ACTION_CLASS> m_UsedPanels = new List<GlobalDefines.PANEL_ACTION_CLASS>();

	// 最後に送ったリンクのパネル数
	private static int m_LastLinkNum;

	// 実行パネル連鎖の攻撃力加算
	private static int m_PanelChainEnhance;

	// 斬撃パネルのリンク数
	private static int m_SlashPanelLinkNum;

	// パネル数依存ダメージ
	private static int m_UsingPanelsDamage;
	/// <summary>
	/// Marks that an extra panel-damage hit is queued, apart from the amount itself.
	/// CalcDamageMaxCount and ExecEnemyDamage test this flag, not the amount, and it is set only
	/// when CheckDamage_DependedUsingPanels produced a positive sum.
	/// </summary>
	private static bool m_UsingPanelsDamageFlag;

	// スタイルごとの連続攻撃回数
	private static int[] m_RetentionCount = new int[PANEL_CLASS_NUM];

	// 異属性弱点攻撃の連鎖加算
	private static int m_ElmMixWeakAtkChain;

	// ターンコスト0の再発動までのターン
	private static int m_TurnCostZeroWait;

	#endregion

	#region 集計

	/// <summary>
	/// 新しいクエストのバトル画面になっていれば、クエスト中の状態を初期化する.
	/// </summary>
	private static void SyncQuest()
	{
		// The owner is compared by reference. Before any battle, both values are null and nothing
		// is reset. Leaving battle makes the instance null, which counts as a change and resets
		// everything.
		BattleManager current = Singleton<BattleManager>.Instance;
		if (current == s_Owner)
		{
			return;
		}
		s_Owner = current;

		// Every quest-scoped field must be reset here. A field added to the state region but left
		// out of this list would carry its value into the next quest.
		m_ReductionDamage = 0;
		defenceUpByCounter = 0;
		m_SerialKillCount = 0;
		m_AtkEnhance_AtkUpUsePanel = 0;
		m_UsedPanels.Clear();
		m_LastLinkNum = 0;
		m_PanelChainEnhance = 0;
		m_SlashPanelLinkNum = 0;
		m_UsingPanelsDamage = 0;
		m_UsingPanelsDamageFlag = false;
		// The array is cleared in place because its length is fixed at PANEL_CLASS_NUM and other
		// methods index it by panel class.
		for (int i = 0; i < m_RetentionCount.Length; ++i)
		{
			m_RetentionCount[i] = 0;
		}
		m_ElmMixWeakAtkChain = 0;
		m_TurnCostZeroWait = 0;
	}

	/// <summary>
	/// 指定した種類のパーティスキルを持つメンバー全員に処理を行う.
	/// </summary>
	private static void ForEachPartySkill(PassiveSkillType type, PartySkillAction action)
	{
		// Members without a party skill master are skipped. When several members hold the same
		// type, the action runs once for each of them in Party.ForEachUnit order, so the caller
		// decides whether to add, take the largest, or keep the first.
		Party.ForEachUnit(delegate (Character unit)
		{
			MasterDataRTD.PartySkillMaster ps = unit.CharaData.m_PtMaster;
			if (ps != null && ps.type == (int)type)
			{
				action(unit, ps);
			}
		});
	}

	/// <summary>
	/// 同じ種類のスキルの値の合計
	/// </summary>
	private static int GetTotal(PassiveSkillType type, PassiveSkillParam param)
	{
		// Example: two members hold ASSAULT_SUPPORT with num 10 and 15. The total is 25, while
		// GetMax would return 15.
		return Party.GetTotalParam_PartySkill(type, param);
	}

	/// <summary>
	/// 同じ種類のスキルの値の最大値(重複しない). 持っていなければ 0.
	/// </summary>
	private static int GetMax(PassiveSkillType type, PassiveSkillParam param)
	{
		// Every "NonOverRap" query in this class goes through here, so the largest value among
		// members is used and a second copy of a skill adds nothing.
		return Party.GetNonOverlapParam_PartySkill(type, param);
	}

	/// <summary>
	/// 同じ種類の最初に見つかったスキルの名前(スキル名の表示用)
	/// </summary>
	private static string GetSkillName(PassiveSkillType type)
	{
		// Remains null when no member holds the type. OpenSkillName ignores a null or empty name,
		// so the caller needs no check.
		string name = null;
		ForEachPartySkill(type, (unit, ps) =>
		{
			// Only the first match is kept, so with duplicates the name comes from the earliest
			// member in party order.
			if (name == null)
			{
				name = ps.name;
			}
		});
		return name;
	}

	/// <summary>
	/// 累積回数 × 1回分の値. 上限回数(num_01)が正なら回数をそこで止める.
	/// </summary>
	private static int GetCountEnhance(PassiveSkillType type, int count)
	{
		// A zero or negative count, or a missing skill, gives 0 without reading any values.
		if (count <= 0 || !FindPartySkill(type))
		{
			return 0;
		}
		// The cap is the largest num_01 among holders, while the per-count value is the sum of
		// num. Example: count 7, num_01 values 5 and 3, num values 10 and 20. The count is capped
		// to 5 and the result is 5 × 30 = 150.
		int limit = GetMax(type, PassiveSkillParam.PS_Param_num_01);
		// A cap of 0 or less means no cap, so the full count is used.
		if (0 < limit && limit < count)
		{
			count = limit;
		}
		return count * GetTotal(type, PassiveSkillParam.PS_Param_num);
	}

	/// <summary>
	/// スキルの属性(サーバー値、0は指定なし)がメンバーの主・副属性のどちらかと一致するか
	/// </summary>
	private static bool IsMatchAttribute(int skillAttribute, PlayerUnitData.UnitAttribute main, PlayerUnitData.UnitAttribute sub)
	{
		// A skill attribute of 0 matches any member here. GetColorAssult rules out 0 before it
		// calls this.
		if (skillAttribute == 0)
		{
			return true;
		}
		PlayerUnitData.UnitAttribute attr = ConvertServerToClient.ConvertAttribute(skillAttribute);
		// The skill's server value is converted to the client enum first. The sub attribute is
		// compared only when the member has one, so a member with no sub attribute matches on main
		// alone.
		return attr == main || (sub != PlayerUnitData.UnitAttribute.NONE && attr == sub);
	}

	/// <summary>
	/// スキルのスタイル(1-4、5は全て)がパネルのクラスを対象にしているか
	/// </summary>
	private static bool IsTargetPanelClass(int skillStyle, GlobalDefines.PANEL_ACTION_CLASS panelClass)
	{
		// For an all-style skill, panel indices below PANEL_CLASS_NUM - 1 match (0 to 3). The last
		// class, index 4, never matches an all-style skill.
		if (PartySkillUtil.IsAllStyle(skillStyle))
		{
			return (int)panelClass < PANEL_CLASS_NUM - 1;
		}
		// Styles are 1-based and panel classes are 0-based. Example: style 2 targets panel index
		// 1.
		return (skillStyle - 1) == (int)panelClass;
	}

	private static Enemy GetTargetEnemy()
	{
		BattleManager bm = Singleton<BattleManager>.Instance;
		// Every caller treats a null result as "no bonus", so a missing BattleManager or target
		// gives 0 or false rather than an exception.
		return (bm == null) ? null : bm.targetEnemy;
	}

	private static bool IsTargetDragon(Enemy enemy)
	{
		// An enemy counts as a dragon when either its data flag is 1 or IsDragonInjection is set.
		return enemy != null && (enemy.m_EnemyData.DragonFlag == 1 || enemy.IsDragonInjection);
	}

	/// <summary>
	/// 残りライフの割合(%)
	/// </summary>
	private static int GetLifeRatio()
	{
		// Guards against division by zero. With no maximum life, the ratio is 0, which reads as
		// "life empty" to callers.
		if (Party.MaxLife <= 0)
		{
			return 0;
		}
		// The ratio is truncated toward zero. Example: Life 333 and MaxLife 1000 give 33.3, which
		// becomes 33.
		return (int)((float)Party.Life / (float)Party.MaxLife * 100f);
	}

	private static bool Lottery(int rate)
	{
		// The int overload returns 0 to 99. A rate of 100 or more always succeeds, and a rate of 0
		// or less never does.
		return UnityEngine.Random.Range(0, 100) < rate;
	}

	private static void OpenSkillName(string name)
	{
		BattleManager bm = Singleton<BattleManager>.Instance;
		// Nothing is shown when the battle screen or its skill panel is missing, or when no name
		// was found.
		if (bm != null && bm.SkillPanel != null && !string.IsNullOrEmpty(name))
		{
			bm.SkillPanel.Open(SkillPanel.UI_TEXT.SKILL_NAME_S, name, true);
		}
	}

	/// <summary>
	/// パーティ内で条件に合うメンバー(パーティスキル所持)の数
	/// </summary>
	private static int CountMember(int flagMin, int flagMax)
	{
		// Counts members whose unit master flag_no lies in the inclusive range and who also carry
		// a party skill master. A member without a party skill is not counted, even when its
		// flag_no is in range.
		int count = 0;
		Party.ForEachUnit(delegate (Character unit)
		{
			if (unit.CharaData.m_UnitMaster != null && unit.CharaData.m_PtMaster != null
				&& flagMin <= unit.CharaData.m_UnitMaster.flag_no && unit.CharaData.m_UnitMaster.flag_no <= flagMax)
			{
				count++;
			}
		});
		return count;
	}

	#endregion

	#region 汎用問い合わせ

	/// <summary>
	/// 指定した種類のパーティスキルを持つメンバーがいるか
	/// </summary>
	public static bool FindPartySkill(PassiveSkillType type)
	{
		// Scans every member without stopping early. The result is true as soon as any member
		// holds the type.
		bool found = false;
		ForEachPartySkill(type, (unit, ps) => { found = true; });
		return found;
	}

	/// <summary>
	/// 重複しないスキルの値(メンバー中の最大値)
	/// </summary>
	public static int GetNonOverRapPartySkill(PassiveSkillType type, PassiveSkillParam param)
	{
		return GetMax(type, param);
	}

	/// <summary>
	/// 重複しないスキルの値のうち、スキルのスタイルが指定スタイル(サーバー値)と一致するものの最大値
	/// </summary>
	public static int GetNonOverRapPartySkill(PassiveSkillType type, int style)
	{
		// The skill style is compared with the argument as a raw server value, with no conversion.
		// Because max starts at 0, the result is 0 when nothing matches or when every matching num
		// is negative.
		int max = 0;
		ForEachPartySkill(type, (unit, ps) =>
		{
			if (ps.style == style && max < ps.num)
			{
				max = ps.num;
			}
		});
		return max;
	}

	/// <summary>
	/// 重複しないスキルの値(%)で抽選する
	/// </summary>
	public static bool CheckRandomNonOverRapSkill(PassiveSkillType type)
	{
		// Uses the largest single rate, not a sum. A holder with rate 0 never triggers.
		int rate = GetMax(type, PassiveSkillParam.PS_Param_num);
		return 0 < rate && Lottery(rate);
	}

	/// <summary>
	/// 回数が上限(num_01)に達しているか. 上限の無いスキルは達しない.
	/// </summary>
	public static bool CheckCountWithUpperLimit(PassiveSkillType type, int count)
	{
		// Example: limit 3 and count 3 give true. A limit of 0 or less is treated as unlimited and
		// always gives false.
		int limit = GetMax(type, PassiveSkillParam.PS_Param_num_01);
		if (limit <= 0)
		{
			return false;
		}
		return count >= limit;
	}

	#endregion

	#region 攻撃力

	/// <summary>
	/// 攻撃力[%]アップの合計(倍率、0.2 で 20%)
	/// </summary>
	public static float GetAssaultSupportNum()
	{
		// Same sources as the menu's party attack: the strongest of each type.
		int rate = GetMax(PassiveSkillType.ASSAULT_SUPPORT, PassiveSkillParam.PS_Param_num);
		// Each source is the largest value of its own type, and the four values are then added.
		// Example: ASSAULT_SUPPORT 10 and ALL_PARAM_UP 5 give 15, which becomes 0.15.
		rate += GetMax(PassiveSkillType.CLASS_ATTACK_HEAL_UP, PassiveSkillParam.PS_Param_num_01);
		rate += GetMax(PassiveSkillType.LIFE_ATTACK_UP, PassiveSkillParam.PS_Param_num_01);
		rate += GetMax(PassiveSkillType.ALL_PARAM_UP, PassiveSkillParam.PS_Param_num);
		return rate * 0.01f;
	}

	/// <summary>
	/// 属性一致メンバーの攻撃力[%]アップ(倍率)
	/// </summary>
	public static float GetColorAssult(PlayerUnitData.UnitAttribute main, PlayerUnitData.UnitAttribute sub)
	{
		int rate = 0;
		ForEachPartySkill(PassiveSkillType.COLOR_ASSAULT, (unit, ps) =>
		{
			// Unlike IsMatchAttribute alone, an attribute of 0 is rejected here, so only skills
			// with an explicit attribute count. The largest matching num is kept.
			if (ps.attribute != 0 && IsMatchAttribute(ps.attribute, main, sub) && rate < ps.num)
			{
				rate = ps.num;
			}
		});
		return rate * 0.01f;
	}

	/// <summary>
	/// クラスごとの攻撃力アップ(倍率). 指定クラスのメンバー数 × num%、対象はそのクラスのメンバー.
	/// </summary>
	public static float CalcUnitClassAttackMagnification(PassiveSkillType type, PlayerUnitData.Class unitClass, CharacterData charaData)
	{
		// Only a member whose acting class is the requested class gets the bonus. Any other
		// member, or a null member, gets 0.
		if (charaData == null || charaData.ActClass != unitClass)
		{
			return 0f;
		}

		// The first skill of this type aimed at the class counts, as in the menu's class buff.
		int num = 0;
		bool found = false;
		ForEachPartySkill(type, (unit, ps) =>
		{
			// Party order decides which skill counts. A later holder aimed at the same class is
			// ignored even if its num is larger.
			if (!found && ConvertServerToClient.ConvertStyleToClass(ps.style) == unitClass)
			{
				num = ps.num;
				found = true;
			}
		});
		if (!found)
		{
			return 0f;
		}

		// Example: num 10 with three party members of that class gives 30%, returned as 0.3.
		return num * Party.GetClassMember(unitClass) * 0.01f;
	}

	/// <summary>
	/// 連続撃破による攻撃力加算
	/// </summary>
	public static int GetSerialKillerPoint()
	{
		// The state must be synced before the counter is read, or a count from an earlier quest
		// could leak into this one.
		SyncQuest();
		return GetCountEnhance(PassiveSkillType.SERIAL_KILLER, m_SerialKillCount);
	}

	/// <summary>
	/// 対象メンバー(図鑑番号 425-428)1人につき攻撃力加算
	/// </summary>
	public static int GetMindSkill_AssultSupport()
	{
		// The largest holder's num is multiplied by the number of members whose flag_no is in the
		// inclusive range and who carry a party skill.
		return GetMax(PassiveSkillType.MIND_ATTACK_UP, PassiveSkillParam.PS_Param_num) * CountMember(425, 428);
	}

	/// <summary>
	/// 対象メンバー(図鑑番号 616-623)1人につき攻撃力加算
	/// </summary>
	public static int GetAkibaSkill_AssultSupport()
	{
		// Same shape as the method above, with a different type and flag_no range.
		return GetMax(PassiveSkillType.AKIBA_ATTACK_UP, PassiveSkillParam.PS_Param_num) * CountMember(616, 623);
	}

	/// <summary>
	/// ボス以外の敵への攻撃力加算
	/// </summary>
	public static int GetMobKiller()
	{
		Enemy enemy = GetTargetEnemy();
		// Bosses, and the case of no target, give 0. Otherwise all holders' num values are added.
		if (enemy == null || enemy.IsBoss)
		{
			return 0;
		}
		return GetTotal(PassiveSkillType.MOB_KILLER, PassiveSkillParam.PS_Param_num);
	}

	/// <summary>
	/// 獲得した宝(契約書)の数による攻撃力加算
	/// </summary>
	public static int GetTreasureEnhanceNum()
	{
		DropManager drop = Singleton<DropManager>.Instance;
		// With no DropManager the count is 0, and GetCountEnhance then returns 0.
		int count = (drop == null) ? 0 : drop.BookCount;
		return GetCountEnhance(PassiveSkillType.TREASURE_ENHANCE, count);
	}

	/// <summary>
	/// 経過ターンによる攻撃力加算
	/// </summary>
	public static int GetTurnEnhanceNum()
	{
		BattleManager bm = Singleton<BattleManager>.Instance;
		// The turn count is capped by the largest num_01 inside GetCountEnhance.
		return (bm == null) ? 0 : GetCountEnhance(PassiveSkillType.TURN_ENHANCE, bm.TotalBattleTurn);
	}

	/// <summary>
	/// 被ダメージ回数による攻撃力加算
	/// </summary>
	public static int GetDamageEnhanceNum()
	{
		BattleManager bm = Singleton<BattleManager>.Instance;
		// Uses the party's received-damage count as the counter.
		return (bm == null) ? 0 : GetCountEnhance(PassiveSkillType.DAMAGE_ENHANCE, bm.PartyDamageCount);
	}

	/// <summary>
	/// 攻撃回数による攻撃力加算
	/// </summary>
	public static int GetAttackEnhanceNum()
	{
		BattleManager bm = Singleton<BattleManager>.Instance;
		// Uses the party's attack count as the counter.
		return (bm == null) ? 0 : GetCountEnhance(PassiveSkillType.ATTACK_ENHANCE, bm.PartyAttackCount);
	}

	/// <summary>
	/// 移動による攻撃力加算. 歩数による分と、上下移動による分(上限 MOVE_UPSIDE_ENHANCE の num_01).
	/// </summary>
	public static int GetMoveEnhanceNum()
	{
		LevelPanelManager lpm = Singleton<LevelPanelManager>.Instance;
		if (lpm == null)
		{
			return 0;
		}
		// The per-step part uses the quest step count with the usual cap from GetCountEnhance.
		int value = GetCountEnhance(PassiveSkillType.MOVE_ENHANCE, lpm.QuestStepCount);

		// The same sum LevelPanelManager compares with this cap before it shows the skill name.
		int upDown = Party.moveUpEnhanse * lpm.m_Count_StepUp + Party.moveDownEnhanse * lpm.m_Count_StepDown;
		if (0 < upDown)
		{
			int max = GetMax(PassiveSkillType.MOVE_UPSIDE_ENHANCE, PassiveSkillParam.PS_Param_num_01);
			// A cap of 0 or less leaves the up/down sum uncapped.
			if (0 < max && max < upDown)
			{
				upDown = max;
			}
			value += upDown;
		}
		return value;
	}

	/// <summary>
	/// 実行パネル連鎖による攻撃力加算(リンクが連鎖と一致した攻撃の間)
	/// </summary>
	public static int GetExecPanelChainEnhance()
	{
		// Set by OnSelectedPanels. ProcessPanelActionLast does not clear it, so it holds until
		// InitExecPanelChainEnhance runs.
		SyncQuest();
		return m_PanelChainEnhance;
	}

	/// <summary>
	/// 実行パネル連鎖の解除(攻撃の後)
	/// </summary>
	public static void InitExecPanelChainEnhance()
	{
		SyncQuest();
		// This is the only reset apart from SyncQuest.
		m_PanelChainEnhance = 0;
	}

	/// <summary>
	/// 実行パネル連鎖が成立していれば文言を出す
	/// </summary>
	public static void ShowTextUI_PanelChainEnhance()
	{
		SyncQuest();
		if (0 < m_PanelChainEnhance)
		{
			// The text appears only while a chain bonus is active.
			ActiveSkillManager.OpenSkillText(SkillPanel.UI_TEXT.PANEL_CHAIN_ENHANCE_UI);
		}
	}

	/// <summary>
	/// プレイヤーと敵のダメージアップ: 攻撃力加算
	/// </summary>
	public static int GetPlayerAndEnemyDamageUp_PlayerEnhance()
	{
		// Added across all holders.
		return GetTotal(PassiveSkillType.PLAYER_AND_ENEMY_DAMAGE_UP, PassiveSkillParam.PS_Param_num);
	}

	/// <summary>
	/// プレイヤーと敵のダメージアップ: 連鎖加算(%)
	/// </summary>
	public static int GetPlayerAndEnemyDamageUp_ChainSupport()
	{
		// Added across all holders.
		return GetTotal(PassiveSkillType.PLAYER_AND_ENEMY_DAMAGE_UP, PassiveSkillParam.PS_Param_num_01);
	}

	/// <summary>
	/// プレイヤーと敵のダメージアップ: 敵の与ダメージ倍率(%、100で等倍)
	/// </summary>
	public static float GetPlayerAndEnemyDamageUp_EnemyDamageScale()
	{
		// Example: a largest num_02 of 30 gives 130, meaning enemies deal 130% damage. With no
		// holder, the result is 100.
		return 100f + GetMax(PassiveSkillType.PLAYER_AND_ENEMY_DAMAGE_UP, PassiveSkillParam.PS_Param_num_02);
	}

	private static bool IsTwoClassTarget(MasterDataRTD.PartySkillMaster ps, PlayerUnitData.Class unitClass)
	{
		// The member's class is converted to a server style. A skill targets the class when either
		// its style or its num_03 equals that style.
		int style = ConvertClientToServer.ConvertClassToStyle(unitClass);
		return ps.style == style || ps.num_03 == style;
	}

	/// <summary>
	/// 特定2クラスの攻撃力加算
	/// </summary>
	public static int GetTwoClassAttackUp_PlayerEnhance(PlayerUnitData.Class unitClass)
	{
		int value = 0;
		// Every matching holder's num is added.
		ForEachPartySkill(PassiveSkillType.TWO_CLASS_ATTACK_UP, (unit, ps) =>
		{
			if (IsTwoClassTarget(ps, unitClass))
			{
				value += ps.num;
			}
		});
		return value;
	}

	/// <summary>
	/// 特定2クラスの連鎖加算(%)
	/// </summary>
	public static int GetTwoClassAttackUp_ChainSupport(PlayerUnitData.Class unitClass)
	{
		int value = 0;
		// Same target test as the attack version, but adds num_01.
		ForEachPartySkill(PassiveSkillType.TWO_CLASS_ATTACK_UP, (unit, ps) =>
		{
			if (IsTwoClassTarget(ps, unitClass))
			{
				value += ps.num_01;
			}
		});
		return value;
	}

	/// <summary>
	/// ライフ最大時の属性一致メンバーの攻撃力加算
	/// </summary>
	public static int GetAttriAtkEnhanceMaxLife(PlayerUnitData.UnitAttribute main, PlayerUnitData.UnitAttribute sub)
	{
		// Applies only at exactly full life. With a maximum life of 0 or less, the result is 0.
		if (Party.MaxLife <= 0 || Party.Life < Party.MaxLife)
		{
			return 0;
		}
		int value = 0;
		ForEachPartySkill(PassiveSkillType.ATTRI_ATK_ENHANCE_MAX_LIFE, (unit, ps) =>
		{
			if (IsMatchAttribute(ps.attribute, main, sub))
			{
				value += ps.num;
			}
		});
		return value;
	}

	/// <summary>
	/// ライフが指定割合以下の時の属性一致メンバーの攻撃力加算
	/// </summary>
	public static int GetAttriAtkEnhanceLifeUnder(PlayerUnitData.UnitAttribute main, PlayerUnitData.UnitAttribute sub)
	{
		// The ratio is computed once. Each skill then uses its own num_01 as an inclusive
		// threshold. Example: ratio 30 with num_01 30 qualifies, but ratio 31 does not.
		int ratio = GetLifeRatio();
		int value = 0;
		ForEachPartySkill(PassiveSkillType.ATTRI_ATK_ENHANCE_LIFE_UNDER, (unit, ps) =>
		{
			if (ratio <= ps.num_01 && IsMatchAttribute(ps.attribute, main, sub))
			{
				value += ps.num;
			}
		});
		return value;
	}

	/// <summary>
	/// クエスト中の属性適正による攻撃力加算. メニューの計算(ClientData)と同じく、
	/// スキルの主・副属性ごとに num_01 を積み、メンバーの主・副属性の分を足す.
	/// </summary>
	public static int GetAttack_LifeAndAtkAttrEnhance_InQuest(PlayerUnitData.UnitAttribute main, PlayerUnitData.UnitAttribute sub)
	{
		// Builds one bucket per client attribute and adds num_01 to the skill's main attribute
		// and, if set, to its sub attribute. Example: a skill with attributes A and B and num_01
		// 50 puts 50 in both buckets, so a member whose main is A and sub is B gets 100.
		int[] attrEnhance = new int[(int)PlayerUnitData.UnitAttribute.NUM];
		ForEachPartySkill(PassiveSkillType.LIFE_AND_ATK_ATTR_ENHANCE, (unit, ps) =>
		{
			attrEnhance[(int)ConvertServerToClient.ConvertAttribute(ps.attribute)] += ps.num_01;
			if (ps.sub_attr != 0)
			{
				attrEnhance[(int)ConvertServerToClient.ConvertAttribute(ps.sub_attr)] += ps.num_01;
			}
		});

		int value = attrEnhance[(int)main];
		// The sub attribute bucket is read only when the member has one, so the NONE bucket never
		// adds to a member without a sub attribute.
		if (sub != PlayerUnitData.UnitAttribute.NONE)
		{
			value += attrEnhance[(int)sub];
		}
		return value;
	}

	/// <summary>
	/// クエスト中の武器種適正による攻撃力加算
	/// </summary>
	public static int GetAttack_LifeAndAtkClassEnhance_InQuest(PlayerUnitData.Class unitClass)
	{
		int value = 0;
		ForEachPartySkill(PassiveSkillType.LIFE_AND_ATK_CLASS_ENHANCE, (unit, ps) =>
		{
			// Adds num_01 from every holder whose style converts to this class. num is not used
			// here.
			if (ConvertServerToClient.ConvertStyleToClass(ps.style) == unitClass)
			{
				value += ps.num_01;
			}
		});
		return value;
	}

	/// <summary>
	/// 斬撃パネルのリンク数による攻撃力加算
	/// </summary>
	public static int GetSlashPanelAttackUp()
	{
		SyncQuest();
		// The number of sword panels linked so far, capped by num_01 and multiplied by the summed
		// num.
		return GetCountEnhance(PassiveSkillType.SLASH_PANEL_ATTACK_UP, m_SlashPanelLinkNum);
	}

	/// <summary>
	/// 攻撃使用パネルによる攻撃力加算(クエスト中累積)
	/// </summary>
	public static int GetAttackEnhance_AtkUpUsePanel()
	{
		SyncQuest();
		// Already capped when it was accumulated in OnSelectedPanels, so it is returned as is.
		return m_AtkEnhance_AtkUpUsePanel;
	}

	/// <summary>
	/// ライフ最大時のダメージ倍率(%、100で等倍)
	/// </summary>
	public static int GetAttackMagnificationByMaxLife(GlobalDefines.PANEL_ACTION_CLASS panelClass)
	{
		// The baseline is 100. A skill whose num is below 100 therefore cannot lower the result.
		int magnification = 100;
		if (Party.MaxLife <= 0 || Party.Life < Party.MaxLife)
		{
			return magnification;
		}
		// Keeps the largest num among skills that target this panel class, so multipliers from
		// several holders are not stacked.
		ForEachPartySkill(PassiveSkillType.MAX_LIFE_ATTACK_UP, (unit, ps) =>
		{
			if (IsTargetPanelClass(ps.style, panelClass) && magnification < ps.num)
			{
				magnification = ps.num;
			}
		});
		return magnification;
	}

	/// <summary>
	/// 減ったライフの割合に応じたダメージ倍率(%、100で等倍). ライフ0で num% 加算.
	/// </summary>
	public static int GetDamageUpByLifeRatio(GlobalDefines.PANEL_ACTION_CLASS panelClass)
	{
		// Lost life is clamped at 0 in case Life exceeds MaxLife.
		int lost = 100 - GetLifeRatio();
		if (lost < 0)
		{
			lost = 0;
		}
		int bonus = 0;
		ForEachPartySkill(PassiveSkillType.DAMAGE_UP_BY_LIFE_RATIO, (unit, ps) =>
		{
			if (IsTargetPanelClass(ps.style, panelClass))
			{
				// Example: num 50 at 40% life gives lost 60, and 50 × 60 / 100 = 30, so the result
				// is 130. Integer division truncates, and only the largest skill counts.
				int value = ps.num * lost / 100;
				if (bonus < value)
				{
					bonus = value;
				}
			}
		});
		return 100 + bonus;
	}

	/// <summary>
	/// スタイルごとの連続攻撃によるダメージ加算(%、添字はスタイル-1)
	/// </summary>
	public static int[] GetRetentionPanelDamageScale()
	{
		SyncQuest();
		// A new array is returned on each call, indexed by panel class. Classes no skill targets
		// stay 0.
		int[] scale = new int[PANEL_CLASS_NUM];
		ForEachPartySkill(PassiveSkillType.RETENTION_PANEL_DAMAGE, (unit, ps) =>
		{
			for (int c = 0; c < PANEL_CLASS_NUM; ++c)
			{
				if (!IsTargetPanelClass(ps.style, (GlobalDefines.PANEL_ACTION_CLASS)c))
				{
					continue;
				}
				// The streak for each class is kept by ProcessBeforeCutin. Each skill caps the
				// streak with its own num_01 before multiplying. Example: streak 4, num 10, num_01
				// 3 gives 30.
				int count = m_RetentionCount[c];
				if (0 < ps.num_01 && ps.num_01 < count)
				{
					count = ps.num_01;
				}
				int value = ps.num * count;
				if (scale[c] < value)
				{
					scale[c] = value;
				}
			}
		});
		return scale;
	}

	#endregion

	#region キラー・属性

	/// <summary>
	/// ドラゴンへの攻撃力加算
	/// </summary>
	public static int GetDragonKillerNumber()
	{
		// Both killer types are added together, and only when the current target is a dragon.
		if (!IsTargetDragon(GetTargetEnemy()))
		{
			return 0;
		}
		return GetTotal(PassiveSkillType.DRAGON_KILLER, PassiveSkillParam.PS_Param_num)
			+ GetTotal(PassiveSkillType.DOUBLE_KILLER, PassiveSkillParam.PS_Param_num);
	}

	/// <summary>
	/// 死神(虫)への攻撃力加算
	/// </summary>
	public static int GetDeathKillerNumber()
	{
		Enemy enemy = GetTargetEnemy();
		// Only enemies whose type is INSECT qualify.
		if (enemy == null || enemy.Type != (int)Enemy.EnemyType.INSECT)
		{
			return 0;
		}
		return GetTotal(PassiveSkillType.DEATH_KILLER, PassiveSkillParam.PS_Param_num);
	}

	/// <summary>
	/// ユニット敵への攻撃力加算
	/// </summary>
	public static int GetUnitEnemyKillerNumber()
	{
		Enemy enemy = GetTargetEnemy();
		// Depends on the enemy data saying it is a unit enemy. Missing data gives 0.
		if (enemy == null || enemy.m_EnemyData == null || !enemy.m_EnemyData.IsUnitEnemy())
		{
			return 0;
		}
		return GetTotal(PassiveSkillType.UNIT_ENEMY_KILLER, PassiveSkillParam.PS_Param_num);
	}

	/// <summary>
	/// ドラゴンからの被ダメージ軽減(%)
	/// </summary>
	public static int GetDragonSlayerDefence()
	{
		// Adds all holders without checking the target's kind.
		return GetTotal(PassiveSkillType.Dragon_Slayer, PassiveSkillParam.PS_Param_num);
	}

	/// <summary>
	/// 指定属性(サーバー値)の敵への攻撃力加算
	/// </summary>
	public static int GetAttributeKillerNum(int enemyAttribute)
	{
		int value = 0;
		ForEachPartySkill(PassiveSkillType.ATTRIBUTE_KILLER, (unit, ps) =>
		{
			// The skill attribute and the argument are compared as raw server values, so an
			// attribute of 0 matches only an argument of 0.
			if (ps.attribute == enemyAttribute)
			{
				value += ps.num;
			}
		});
		return value;
	}

	/// <summary>
	/// 現在の敵の属性に対する属性強化(属性パネル効果の加算)
	/// </summary>
	public static int GetElementForceNum()
	{
		Enemy enemy = GetTargetEnemy();
		if (enemy == null)
		{
			return 0;
		}
		int value = 0;
		ForEachPartySkill(PassiveSkillType.ELEMENT_FORCE, (unit, ps) =>
		{
			// An attribute of 0 counts against every enemy. Otherwise the raw server value must
			// equal the enemy's attribute.
			if (ps.attribute == 0 || ps.attribute == enemy.Attribute)
			{
				value += ps.num;
			}
		});
		return value;
	}

	/// <summary>
	/// 属性パネル1つあたりの効果加算(属性一致メンバーの分と属性強化の分)
	/// </summary>
	public static int GetAttributePanelNum(PlayerUnitData.UnitAttribute main, PlayerUnitData.UnitAttribute sub)
	{
		int value = 0;
		ForEachPartySkill(PassiveSkillType.ATTRIBUTE_PANEL_UP, (unit, ps) =>
		{
			if (IsMatchAttribute(ps.attribute, main, sub))
			{
				value += ps.num;
			}
		});
		// The member's own attribute bonus is added on top of the bonus against the current
		// enemy's attribute.
		return value + GetElementForceNum();
	}

	/// <summary>
	/// 敵の属性による被ダメージ軽減(%)
	/// </summary>
	public static int GetAttributeDefense(PlayerUnitData.UnitAttribute enemyAttribute)
	{
		int value = 0;
		ForEachPartySkill(PassiveSkillType.ATTRIBUTE_DEFENSE, (unit, ps) =>
		{
			// The skill's server attribute is converted before it is compared, because the
			// argument is a client attribute.
			if (ConvertServerToClient.ConvertAttribute(ps.attribute) == enemyAttribute)
			{
				value += ps.num;
			}
		});
		return value;
	}

	/// <summary>
	/// 撃破した敵の属性によるライフ回復量
	/// </summary>
	public static int GetAttributeDrainLife()
	{
		Enemy enemy = GetTargetEnemy();
		if (enemy == null)
		{
			return 0;
		}
		int rate = 0;
		ForEachPartySkill(PassiveSkillType.ATTRIBUTE_DRAIN, (unit, ps) =>
		{
			// Rates from all matching holders are added. An attribute of 0 matches any enemy.
			if (ps.attribute == 0 || ps.attribute == enemy.Attribute)
			{
				rate += ps.num;
			}
		});
		// Example: MaxLife 1000 and rates 5 + 5 give 100. Integer division truncates small results
		// to 0.
		return Party.MaxLife * rate / 100;
	}

	/// <summary>
	/// 撃破した敵の属性によるソウル加算
	/// </summary>
	public static int GetAttributeSoulDrain()
	{
		Enemy enemy = GetTargetEnemy();
		if (enemy == null)
		{
			return 0;
		}
		int soul = 0;
		ForEachPartySkill(PassiveSkillType.ATTRIBUTE_SOUL, (unit, ps) =>
		{
			// Here an attribute of 0 does not act as a wildcard. Only an exact match with the
			// enemy's attribute counts.
			if (ps.attribute == enemy.Attribute)
			{
				soul += ps.num;
			}
		});
		if (0 < soul)
		{
			// The text opens inside this getter, so every call that yields soul shows it again.
			ActiveSkillManager.OpenSkillText(SkillPanel.UI_TEXT.ATTRIBUTE_SOUL);
		}
		return soul;
	}

	/// <summary>
	/// 撃破時のソウル加算と、属性一致の敵なら更に加算
	/// </summary>
	public static int GetSoulByBattle_SoulDrainAndAttrUpSoul()
	{
		Enemy enemy = GetTargetEnemy();
		int soul = 0;
		ForEachPartySkill(PassiveSkillType.SOUL_DRAIN_AND_ATTR_UP_SOUL, (unit, ps) =>
		{
			// Each holder's base num is always added, even with no target. The attribute extra
			// num_01 needs a target and an explicitly set, matching attribute.
			soul += ps.num;
			if (enemy != null && ps.attribute != 0 && ps.attribute == enemy.Attribute)
			{
				soul += ps.num_01;
			}
		});
		return soul;
	}

	#endregion

	#region 連鎖・弱点

	/// <summary>
	/// 指定クラスの連鎖加算(%)
	/// </summary>
	public static int GetChainSupportNum(PlayerUnitData.Class unitClass)
	{
		int max = 0;
		ForEachPartySkill(PassiveSkillType.CHAIN_SUPPORT, (unit, ps) =>
		{
			// Which classes a skill covers is decided by PartySkillUtil.IsTargetUnitClass. The
			// largest num wins.
			if (PartySkillUtil.IsTargetUnitClass(ps, unitClass) && max < ps.num)
			{
				max = ps.num;
			}
		});
		return max;
	}

	/// <summary>
	/// 攻撃使用パネルの累積が上限に達した時の連鎖加算(%)
	/// </summary>
	public static int GetChainSupport_AtkUpUsePanel()
	{
		SyncQuest();
		if (m_AtkEnhance_AtkUpUsePanel <= 0)
		{
			return 0;
		}
		// Example: cap 100 and accumulated 100 give the num_02 chain bonus. An accumulated value
		// of 90 gives 0, and so does a cap of 0 or less.
		int cap = GetMax(PassiveSkillType.ATK_UP_USE_PANEL, PassiveSkillParam.PS_Param_num_01);
		if (0 < cap && m_AtkEnhance_AtkUpUsePanel >= cap)
		{
			return GetMax(PassiveSkillType.ATK_UP_USE_PANEL, PassiveSkillParam.PS_Param_num_02);
		}
		return 0;
	}

	/// <summary>
	/// 異属性弱点攻撃の連鎖加算(%)
	/// </summary>
	public static int GetChainSupport_ElmMixWeakAtk()
	{
		SyncQuest();
		// Filled by CheckBeforePartyAttack_ElmMixWeakAtk. It is cleared by that method,
		// ProcessPanelActionLast and OnTurnEnd.
		return m_ElmMixWeakAtkChain;
	}

	/// <summary>
	/// 攻撃前に、異なる属性のメンバーで攻撃し弱点を突くか調べる
	/// </summary>
	public static void CheckBeforePartyAttack_ElmMixWeakAtk()
	{
		SyncQuest();
		// Cleared first, so a value from an earlier attack cannot survive when the skill is
		// missing or the condition fails.
		m_ElmMixWeakAtkChain = 0;
		if (!FindPartySkill(PassiveSkillType.ELM_MIX_WEAK_ATTACK))
		{
			return;
		}

		bool[] attrs = new bool[(int)PlayerUnitData.UnitAttribute.NUM];
		int attrNum = 0;
		bool weak = false;
		// Only members that attack this time are counted. Distinct main attributes are tallied,
		// and any single member whose attributes hit a weakness marks the attack as weak.
		Party.ForEachUnit(delegate (Character unit)
		{
			if (unit.GetAttackCount() <= 0)
			{
				return;
			}
			PlayerUnitData.UnitAttribute main = unit.CharaData.GetMainAttribute(true);
			if (!attrs[(int)main])
			{
				attrs[(int)main] = true;
				attrNum++;
			}
			int weakIdx = 0;
			if (ActiveSkillManager.CheckAttributeWeak(main, unit.CharaData.GetSubAttribute(true), ref weakIdx))
			{
				weak = true;
			}
		});

		// Needs at least two different main attributes among attackers and at least one weakness.
		// Example: two attackers of one attribute and one of another, with one weak hit,
		// qualifies.
		if (2 <= attrNum && weak)
		{
			m_ElmMixWeakAtkChain = GetMax(PassiveSkillType.ELM_MIX_WEAK_ATTACK, PassiveSkillParam.PS_Param_num);
		}
	}

	/// <summary>
	/// 弱点攻撃時の補正加算
	/// </summary>
	public static int GetWeakAttackBonus()
	{
		// Added across holders.
		return GetTotal(PassiveSkillType.WEAK_ATTACK, PassiveSkillParam.PS_Param_num);
	}

	/// <summary>
	/// 弱点攻撃時の連鎖加算(%)
	/// </summary>
	public static int GetWeakAttackChainSupport()
	{
		return GetTotal(PassiveSkillType.WEAK_ATTACK, PassiveSkillParam.PS_Param_num_01);
	}

	/// <summary>
	/// 弱点攻撃時の敵行動遅延の抽選
	/// </summary>
	public static bool GetWeakDelay()
	{
		// The rate is the sum over holders. The lottery is skipped when that sum is not positive.
		int rate = GetTotal(PassiveSkillType.WEAK_DELAY, PassiveSkillParam.PS_Param_num);
		return 0 < rate && Lottery(rate);
	}

	#endregion

	#region 追撃・カウンター・防御

	/// <summary>
	/// 追撃時のダメージ倍率(1.0で等倍)
	/// </summary>
	public static float GetChaseSupportNum()
	{
		// With no positive rate the multiplier is 1.0. Otherwise it is the largest num / 100, for
		// example 150 gives 1.5.
		int rate = GetMax(PassiveSkillType.CHASE_SUPPORT, PassiveSkillParam.PS_Param_num);
		if (rate <= 0)
		{
			return 1f;
		}
		return rate * 0.01f;
	}

	/// <summary>
	/// 追撃サポートによる追撃率加算
	/// </summary>
	public static int GetChaseCupportDoubleAttackRate()
	{
		// Added across holders.
		return GetTotal(PassiveSkillType.CHASE_SUPPORT, PassiveSkillParam.PS_Param_num_01);
	}

	/// <summary>
	/// フュージョンブラストによる追撃率加算
	/// </summary>
	public static int GetFusionBlastDoubleAttackRate()
	{
		// Added across holders.
		return GetTotal(PassiveSkillType.FUSION_BLAST, PassiveSkillParam.PS_Param_num);
	}

	/// <summary>
	/// 追撃時にクロスファイアが発生するか
	/// </summary>
	public static bool CheckFusionBlast()
	{
		if (!FindPartySkill(PassiveSkillType.FUSION_BLAST))
		{
			return false;
		}
		// The cross-fire chance is the largest num_01, rolled once.
		return Lottery(GetMax(PassiveSkillType.FUSION_BLAST, PassiveSkillParam.PS_Param_num_01));
	}

	/// <summary>
	/// マスターオブパネル: 長いリンクの後のスーパー防御・カウンター・追撃率加算
	/// </summary>
	public static int GetMasterOfPanel()
	{
		SyncQuest();
		if (!FindPartySkill(PassiveSkillType.MASTER_OF_PANEL))
		{
			return 0;
		}
		// Compares the link count of the most recent send with the largest threshold. Example:
		// threshold 8 and a last link of 9 pass, so the summed num is returned.
		if (m_LastLinkNum < GetMax(PassiveSkillType.MASTER_OF_PANEL, PassiveSkillParam.PS_Param_num_01))
		{
			return 0;
		}
		return GetTotal(PassiveSkillType.MASTER_OF_PANEL, PassiveSkillParam.PS_Param_num);
	}

	/// <summary>
	/// ソウルが一定以上ある時のカウンター・追撃率加算
	/// </summary>
	public static int GetSoulDoubleCounter()
	{
		if (!FindPartySkill(PassiveSkillType.SOUL_DOUBLE_COUNTER))
		{
			return 0;
		}
		// Party soul must reach the largest num_01 threshold, inclusive.
		if (Party.Soul < GetMax(PassiveSkillType.SOUL_DOUBLE_COUNTER, PassiveSkillParam.PS_Param_num_01))
		{
			return 0;
		}
		return GetTotal(PassiveSkillType.SOUL_DOUBLE_COUNTER, PassiveSkillParam.PS_Param_num);
	}

	/// <summary>
	/// ライフが一定割合以上ある時の追撃率加算
	/// </summary>
	public static int GetLifeDoubleCounter()
	{
		if (!FindPartySkill(PassiveSkillType.LIFE_DOUBLE_COUNTER))
		{
			return 0;
		}
		// The life ratio must reach the largest num_01 threshold, inclusive.
		if (GetLifeRatio() < GetMax(PassiveSkillType.LIFE_DOUBLE_COUNTER, PassiveSkillParam.PS_Param_num_01))
		{
			return 0;
		}
		return GetTotal(PassiveSkillType.LIFE_DOUBLE_COUNTER, PassiveSkillParam.PS_Param_num);
	}

	/// <summary>
	/// 短いリンクで攻撃した時の追撃率加算
	/// </summary>
	public static int GetMinimumPowerNum()
	{
		SyncQuest();
		// No link yet, or no holder, gives 0.
		if (!FindPartySkill(PassiveSkillType.MINIMUM_POWER) || m_LastLinkNum <= 0)
		{
			return 0;
		}
		// The link must be at most the largest num_01. Example: num_01 3 with a last link of 2
		// passes, but 4 does not.
		if (m_LastLinkNum > GetMax(PassiveSkillType.MINIMUM_POWER, PassiveSkillParam.PS_Param_num_01))
		{
			return 0;
		}
		return GetTotal(PassiveSkillType.MINIMUM_POWER, PassiveSkillParam.PS_Param_num);
	}

	/// <summary>
	/// ソウル10ごとのカウンター・追撃率加算
	/// </summary>
	public static int GetSoulPower10()
	{
		if (!FindPartySkill(PassiveSkillType.SOUL_POWER_10) || Party.Soul < 10)
		{
			return 0;
		}
		// Example: Soul 35 gives 3 tens, and with a summed num of 5 the value is 15. A largest
		// num_01 cap of 10 lowers it to 10.
		int value = (Party.Soul / 10) * GetTotal(PassiveSkillType.SOUL_POWER_10, PassiveSkillParam.PS_Param_num);
		int cap = GetMax(PassiveSkillType.SOUL_POWER_10, PassiveSkillParam.PS_Param_num_01);
		if (0 < cap && cap < value)
		{
			value = cap;
		}
		return value;
	}

	/// <summary>
	/// カウンター攻撃時のダメージ加算
	/// </summary>
	public static int GetAdditionDamageByCounter()
	{
		// Holds what OnCounterBeforeEnemyAttack stored in Party.
		return Party.NeoCounterDamage;
	}

	/// <summary>
	/// 敵の攻撃の前にカウンターが決まった時: カウンター用の加算ダメージと防御力アップを用意する.
	/// </summary>
	public static void OnCounterBeforeEnemyAttack()
	{
		SyncQuest();
		// The counter damage bonus is added across holders, while the defence bonus is the largest
		// single value.
		Party.NeoCounterDamage = GetTotal(PassiveSkillType.NEO_COUNTER, PassiveSkillParam.PS_Param_num_01);
		defenceUpByCounter = GetMax(PassiveSkillType.COUNTER_AND_DAMAGE_DOWN, PassiveSkillParam.PS_Param_num_01);
	}

	/// <summary>
	/// カウンターの元になった敵の攻撃が終わった時: 防御力アップを戻す.
	/// </summary>
	public static void OnCounterAfterEnemyAttack()
	{
		SyncQuest();
		// Only the defence bonus is cleared. Party.NeoCounterDamage keeps its value until the next
		// counter overwrites it.
		defenceUpByCounter = 0;
	}

	/// <summary>
	/// 全体ダメージ軽減: 被ダメージを減らし、減らした分を反撃用に貯める.
	/// </summary>
	public static void ReduceDamage_DamageReductionAndReflection(ref float damage)
	{
		SyncQuest();
		// Damage that is zero or negative, or the lack of a holder, leaves the damage and the
		// reflection pool unchanged.
		if (damage <= 0f || !FindPartySkill(PassiveSkillType.DAMAGE_REDUCTION_AND_REFLECTION))
		{
			return;
		}
		int rate = GetMax(PassiveSkillType.DAMAGE_REDUCTION_AND_REFLECTION, PassiveSkillParam.PS_Param_num);
		// The rate is clamped so the cut can never exceed the damage.
		if (100 < rate)
		{
			rate = 100;
		}
		// Example: damage 250 at rate 30 gives a cut of 75 (truncated), so the damage becomes 175
		// and 75 is added to the pool. The pool grows with each hit until it is cleared.
		int cut = (int)(damage * rate * 0.01f);
		damage -= cut;
		m_ReductionDamage += cut;
	}

	/// <summary>
	/// 全体ダメージ軽減による反撃ダメージ
	/// </summary>
	public static int GetReflectionDamage_DamageReductionAndReflection()
	{
		SyncQuest();
		if (m_ReductionDamage <= 0)
		{
			return 0;
		}
		int rate = GetMax(PassiveSkillType.DAMAGE_REDUCTION_AND_REFLECTION, PassiveSkillParam.PS_Param_num_01);
		// Example: a pool of 75 with num_01 200 gives 150 reflected damage.
		return m_ReductionDamage * rate / 100;
	}

	/// <summary>
	/// 全体ダメージ軽減の反撃分を捨てる
	/// </summary>
	public static void Init_DamageReductionAndReflection()
	{
		SyncQuest();
		// ProcessEnemyTurnEnd also clears this pool.
		m_ReductionDamage = 0;
	}

	#endregion

	#region ソウル

	/// <summary>
	/// アクティブスキルのソウル消費が0になる確率(%)
	/// </summary>
	public static int GetSkillZeroSupportNum()
	{
		// The summed chance is clamped at 100.
		return Mathf.Min(100, GetTotal(PassiveSkillType.SKILL_ZERO_SUPPORT, PassiveSkillParam.PS_Param_num));
	}

	/// <summary>
	/// 移動1歩で得るソウル
	/// </summary>
	public static int GetSoulStepAndSoulGetNum()
	{
		// Takes the larger of the two types' largest num. Holders of SOUL_STEP alone usually give
		// 0.
		return Mathf.Max(GetMax(PassiveSkillType.SOUL_STEP, PassiveSkillParam.PS_Param_num),
			GetMax(PassiveSkillType.SOUL_STEP_AND_SOUL_GET, PassiveSkillParam.PS_Param_num));
	}

	/// <summary>
	/// ライフが指定割合以上の間、ソウルを消費しないか
	/// </summary>
	public static bool GetLifeSoulFree()
	{
		if (!FindPartySkill(PassiveSkillType.LIFE_SOUL_FREE))
		{
			return false;
		}
		// Inclusive threshold using the largest num. Example: ratio 50 with num 50 gives true.
		return GetLifeRatio() >= GetMax(PassiveSkillType.LIFE_SOUL_FREE, PassiveSkillParam.PS_Param_num);
	}

	/// <summary>
	/// 攻撃時にソウルを得るかの抽選
	/// </summary>
	public static bool CheckSoulHunt()
	{
		// The rate is the sum over holders.
		int rate = GetTotal(PassiveSkillType.SOUL_HUNT, PassiveSkillParam.PS_Param_num);
		return 0 < rate && Lottery(rate);
	}

	#endregion

	#region 敵の行動遅延・先制

	/// <summary>
	/// 攻撃時の敵行動遅延率(%)
	/// </summary>
	public static int GetGravityAttackRate()
	{
		// Returns the summed rate only. The roll is made by the caller.
		return GetTotal(PassiveSkillType.GRAVITY_ATTACK, PassiveSkillParam.PS_Param_num);
	}

	/// <summary>
	/// バトル開始時の先制攻撃の抽選
	/// </summary>
	public static bool CheckQuickBrast()
	{
		// The summed rate is rolled once.
		int rate = GetTotal(PassiveSkillType.QUICK_BLAST, PassiveSkillParam.PS_Param_num);
		return 0 < rate && Lottery(rate);
	}

	/// <summary>
	/// 敵の行動遅延時に先制するかの抽選
	/// </summary>
	public static bool GetDelayAttack()
	{
		// The summed rate is rolled once.
		int rate = GetTotal(PassiveSkillType.DELAY_ATTACK, PassiveSkillParam.PS_Param_num);
		return 0 < rate && Lottery(rate);
	}

	/// <summary>
	/// 敵の行動遅延時のライフ回復
	/// </summary>
	public static void ExecDelayHealer()
	{
		int rate = GetTotal(PassiveSkillType.DELAY_HEALER, PassiveSkillParam.PS_Param_num);
		// No healing happens when the party is down or no rate is held.
		if (rate <= 0 || Party.Life <= 0)
		{
			return;
		}
		// Example: MaxLife 800 at 5% heals 40. A result truncated to 0 shows no text.
		int heal = Party.MaxLife * rate / 100;
		if (0 < heal)
		{
			ActiveSkillManager.OpenSkillText(SkillPanel.UI_TEXT.DELAY_HEAL);
			Party.HealLifeSkill(heal, true);
		}
	}

	/// <summary>
	/// 一定枚数以上のリンクで敵の行動を遅延させるか
	/// </summary>
	public static bool GetLinkPanelDelay()
	{
		if (!FindPartySkill(PassiveSkillType.LINK_PANEL_DELAY))
		{
			return false;
		}
		// Synced only after the holder check, so a party without the skill never touches the state
		// here.
		SyncQuest();
		int need = GetMax(PassiveSkillType.LINK_PANEL_DELAY, PassiveSkillParam.PS_Param_num);
		// Counts every panel used in this attack, including earlier sends during time stop,
		// against the largest num. At least one panel is required.
		return 0 < m_UsedPanels.Count && m_UsedPanels.Count >= need;
	}

	#endregion

	#region 回復

	/// <summary>
	/// 一定枚数以上のリンクでのライフ回復量
	/// </summary>
	public static int GetLinkPanelHeal()
	{
		SyncQuest();
		int linkNum = m_UsedPanels.Count;
		if (linkNum <= 0 || !FindPartySkill(PassiveSkillType.LINK_PANEL_HEAL))
		{
			return 0;
		}
		// The largest num_01 is the minimum link size.
		if (linkNum < GetMax(PassiveSkillType.LINK_PANEL_HEAL, PassiveSkillParam.PS_Param_num_01))
		{
			return 0;
		}
		// Example: 6 panels with threshold 5 and a summed num of 10 heal 60.
		return linkNum * GetTotal(PassiveSkillType.LINK_PANEL_HEAL, PassiveSkillParam.PS_Param_num);
	}

	/// <summary>
	/// リンクしたパネル数に応じたライフ回復
	/// </summary>
	public static void ExecPanelHealer()
	{
		SyncQuest();
		if (m_UsedPanels.Count <= 0)
		{
			return;
		}
		// Every panel used in this attack heals the summed num. Example: 4 panels × 15 = 60.
		int heal = m_UsedPanels.Count * GetTotal(PassiveSkillType.PANEL_HEALER, PassiveSkillParam.PS_Param_num);
		if (0 < heal)
		{
			ActiveSkillManager.OpenSkillText(SkillPanel.UI_TEXT.PANEL_HEALER_UI);
			Party.HealLifeSkill(heal, true);
		}
	}

	/// <summary>
	/// 敵を倒した時: 連続撃破数を数え、撃破時の回復を行う.
	/// </summary>
	public static void ExecSerialLifeUp()
	{
		SyncQuest();
		// The streak grows only when a SERIAL_KILLER holder exists. ProcessEnemyTurnEnd clears it.
		if (FindPartySkill(PassiveSkillType.SERIAL_KILLER))
		{
			m_SerialKillCount++;
			ActiveSkillManager.OpenSkillText(SkillPanel.UI_TEXT.SERIAL_KILLER_UI);
		}

		int rate = GetTotal(PassiveSkillType.SERIAL_LIFE_UP, PassiveSkillParam.PS_Param_num);
		// Healing is separate from the streak and needs a living party and a positive summed rate.
		if (0 < rate && 0 < Party.Life)
		{
			int heal = Party.MaxLife * rate / 100;
			if (0 < heal)
			{
				ActiveSkillManager.OpenSkillText(SkillPanel.UI_TEXT.SERIAL_LIFE);
				Party.HealLifeSkill(heal, true);
			}
		}
	}

	#endregion

	#region パネル操作

	/// <summary>
	/// パネルを送った時(リンク確定). リンク数・使用パネルに依存するスキルの判定を行う.
	/// 時間停止中は送るたびに呼ばれ、使用パネルは攻撃が終わるまで積み上がる.
	/// </summary>
	public static void OnSelectedPanels(GlobalDefines.PANEL_ACTION_CLASS[] panels, int panelNum)
	{
		SyncQuest();
		if (panels == null)
		{
			return;
		}
		// panelNum is clamped to the array length, so the loops below cannot index past the end.
		if (panelNum > panels.Length)
		{
			panelNum = panels.Length;
		}

		// Holds only this send's size, while m_UsedPanels keeps everything used in the attack.
		m_LastLinkNum = panelNum;
		for (int i = 0; i < panelNum; ++i)
		{
			m_UsedPanels.Add(panels[i]);
		}
		// A snapshot of the accumulated list is passed to the PartySkillUtil checks.
		GlobalDefines.PANEL_ACTION_CLASS[] used = m_UsedPanels.ToArray();

		// 実行パネル連鎖: the chain must appear in order within what has been linked.
		ForEachPartySkill(PassiveSkillType.PANEL_CHAIN_ENHANCE, (unit, ps) =>
		{
			// Keeps the largest num among chains found in the accumulated panels. It can rise
			// within an attack but is not lowered here.
			if (PartySkillUtil.CheckChainPanel(ps, used, used.Length) && m_PanelChainEnhance < ps.num)
			{
				m_PanelChainEnhance = ps.num;
			}
		});

		// 攻撃使用パネル: each link holding the skill's class adds num, up to num_01.
		ForEachPartySkill(PassiveSkillType.ATK_UP_USE_PANEL, (unit, ps) =>
		{
			for (int i = 0; i < panelNum; ++i)
			{
				// Each skill adds its num at most once per send, however many matching panels
				// there are, and then stops looking. Example: num 10 with num_01 30 over four
				// sends gives 10, 20, 30, 30.
				if (IsTargetPanelClass(ps.style, panels[i]))
				{
					m_AtkEnhance_AtkUpUsePanel += ps.num;
					if (0 < ps.num_01 && ps.num_01 < m_AtkEnhance_AtkUpUsePanel)
					{
						m_AtkEnhance_AtkUpUsePanel = ps.num_01;
					}
					break;
				}
			}
		});

		// パネル使用によるダメージアップ: every requested class must have been used.
		ForEachPartySkill(PassiveSkillType.USE_PANEL_DAMAGE_UP, (unit, ps) =>
		{
			List<GlobalDefines.PANEL_ACTION_CLASS> request = new List<GlobalDefines.PANEL_ACTION_CLASS>();
			// The style, num_01 and num_02 are 1-based classes turned into panel indices. Zero
			// entries are skipped, so the requested list can hold up to three classes.
			if (0 < ps.style) { request.Add((GlobalDefines.PANEL_ACTION_CLASS)(ps.style - 1)); }
			if (0 < ps.num_01) { request.Add((GlobalDefines.PANEL_ACTION_CLASS)(ps.num_01 - 1)); }
			if (0 < ps.num_02) { request.Add((GlobalDefines.PANEL_ACTION_CLASS)(ps.num_02 - 1)); }
			// The type is recorded only once in the Party key set. ProcessPanelActionLast clears
			// that set, so the condition is judged again for each attack.
			if (PartySkillUtil.CheckUsedPanelClass(request.ToArray(), used)
				&& !Party.m_PS_UsePanelAtkUpKey.Contains(ps.type))
			{
				Party.m_PS_UsePanelAtkUpKey.Add(ps.type);
			}
		});

		// ターンコスト0: a long enough link may keep the enemy's turn from advancing.
		if (m_TurnCostZeroWait <= 0)
		{
			ForEachPartySkill(PassiveSkillType.TURN_COST_ZERO, (unit, ps) =>
			{
				// The lottery runs only for holders whose link is long enough. After one triggers,
				// a positive num_02 sets the wait, which stops the others. ProgressTurn counts the
				// wait down, and the flag on the owning member is cleared by
				// ProcessPanelActionLast.
				if (m_TurnCostZeroWait <= 0 && panelNum >= ps.num_01 && Lottery(ps.num))
				{
					unit.CharaData.m_TurnCostZeroFlag = true;
					m_TurnCostZeroWait = ps.num_02;
				}
			});
		}
	}

	/// <summary>
	/// 斬撃(剣)パネルのリンク数を数える
	/// </summary>
	public static void SetSlashPanelLinkNum(SelectPanel[] selectedPanels, int panelNum)
	{
		SyncQuest();
		if (selectedPanels == null)
		{
			return;
		}
		// Stops at the smaller of panelNum and the array length.
		for (int i = 0; i < panelNum && i < selectedPanels.Length; ++i)
		{
			SelectPanel panel = selectedPanels[i];
			if (panel != null && panel.PanelData != null
				&& panel.PanelData.CharacterClass == GlobalDefines.PANEL_ACTION_CLASS.Sword)
			{
				// Adds to the count across calls until InitSlashPanelLinkNum, so several sends in
				// one attack add up.
				m_SlashPanelLinkNum++;
			}
		}
	}

	/// <summary>
	/// 斬撃パネルのリンク数を戻す(攻撃の終わり)
	/// </summary>
	public static void InitSlashPanelLinkNum()
	{
		SyncQuest();
		m_SlashPanelLinkNum = 0;
	}

	/// <summary>
	/// 斬撃パネルで攻撃力が上がっていればスキル名を出す
	/// </summary>
	public static void ShowSlashPanelUI()
	{
		SyncQuest();
		// The name is shown only when sword panels were linked and a holder exists.
		if (0 < m_SlashPanelLinkNum && FindPartySkill(PassiveSkillType.SLASH_PANEL_ATTACK_UP))
		{
			OpenSkillName(GetSkillName(PassiveSkillType.SLASH_PANEL_ATTACK_UP));
		}
	}

	/// <summary>
	/// 移動フェイズでパネルを選んだ時. スキルによってはそのパネルがSPパネルになる.
	/// </summary>
	public static void PanelSelect_Field(ref SelectPanel panel)
	{
		// Panels that are already SP panels are skipped, so they are not rolled again.
		if (panel == null || panel.isSpPanel)
		{
			return;
		}
		int rate = GetTotal(PassiveSkillType.FIELD_SP_PANEL, PassiveSkillParam.PS_Param_num);
		// The chance is the sum over holders, rolled once per selected panel.
		if (0 < rate && Lottery(rate))
		{
			panel.ChangeSpPanel();
		}
	}

	/// <summary>
	/// 異なるクラスのパネルをリンクした時の攻撃力加算
	/// </summary>
	public static int CheckDifferClassAttack()
	{
		SyncQuest();
		// At least two panels must have been used in this attack.
		if (!FindPartySkill(PassiveSkillType.DIFFER_CLASS_ATTACK) || m_UsedPanels.Count < 2)
		{
			return 0;
		}
		GlobalDefines.PANEL_ACTION_CLASS first = m_UsedPanels[0];
		for (int i = 1; i < m_UsedPanels.Count; ++i)
		{
			// Any panel whose class differs from the first used panel earns the summed bonus.
			if (m_UsedPanels[i] != first)
			{
				return GetTotal(PassiveSkillType.DIFFER_CLASS_ATTACK, PassiveSkillParam.PS_Param_num);
			}
		}
		return 0;
	}

	/// <summary>
	/// 異なる属性のメンバーで攻撃する時の攻撃力加算
	/// </summary>
	public static int CheckDifferAttriAttack()
	{
		if (!FindPartySkill(PassiveSkillType.DIFFER_ATTRI_ATTACK))
		{
			return 0;
		}
		bool found = false;
		PlayerUnitData.UnitAttribute first = PlayerUnitData.UnitAttribute.NONE;
		Character[] units = Party.PartyUnit;
		// Walks the party array directly and skips empty slots, members without data, and members
		// that do not attack.
		for (int i = 0; units != null && i < units.Length; ++i)
		{
			Character unit = units[i];
			if (unit == null || unit.CharaData == null || unit.GetAttackCount() <= 0)
			{
				continue;
			}
			PlayerUnitData.UnitAttribute attr = unit.CharaData.GetMainAttribute(true);
			if (!found)
			{
				first = attr;
				found = true;
			}
			else if (attr != first)
			{
				return GetTotal(PassiveSkillType.DIFFER_ATTRI_ATTACK, PassiveSkillParam.PS_Param_num);
			}
		}
		return 0;
	}

	#endregion

	#region パネル数依存ダメージ

	/// <summary>
	/// 使ったパネルの数に応じた敵へのダメージを用意する
	/// </summary>
	public static void CheckDamage_DependedUsingPanels()
	{
		SyncQuest();
		int damage = 0;
		ForEachPartySkill(PassiveSkillType.DAMAGE_USING_PANELS, (unit, ps) =>
		{
			int count = 0;
			for (int i = 0; i < m_UsedPanels.Count; ++i)
			{
				// A style of 0 counts every used panel. Otherwise IsTargetPanelClass decides which
				// panels count.
				if (ps.style == 0 || IsTargetPanelClass(ps.style, m_UsedPanels[i]))
				{
					count++;
				}
			}
			// Example: num 20 with 3 matching panels gives 60. All holders' amounts are added.
			damage += ps.num * count;
		});

		if (0 < damage)
		{
			// Adds to any amount still pending rather than replacing it.
			m_UsingPanelsDamage += damage;
			m_UsingPanelsDamageFlag = true;
		}
	}

	/// <summary>
	/// パッシブスキルで増える攻撃回数(用意したダメージの分)
	/// </summary>
	public static int CalcDamageMaxCount()
	{
		SyncQuest();
		// At most one extra hit is reported, however large the amount.
		return m_UsingPanelsDamageFlag ? 1 : 0;
	}

	/// <summary>
	/// 用意したダメージにコンボガードを掛ける
	/// </summary>
	public static void PreEnemyDamageIgnoreCombo()
	{
		SyncQuest();
		BattleManager bm = Singleton<BattleManager>.Instance;
		if (m_UsingPanelsDamageFlag && bm != null)
		{
			// Passed by ref so the battle code can change the pending amount before it is dealt.
			bm.CheckDamageByIgnoreComboCount(ref m_UsingPanelsDamage);
		}
	}

	/// <summary>
	/// 用意したダメージを敵に与える
	/// </summary>
	public static void ExecEnemyDamage()
	{
		SyncQuest();
		if (!m_UsingPanelsDamageFlag)
		{
			return;
		}
		// Cleared before the target checks, so the amount is dropped rather than kept when there
		// is no BattleManager or enemy.
		m_UsingPanelsDamageFlag = false;
		int damage = m_UsingPanelsDamage;
		m_UsingPanelsDamage = 0;

		BattleManager bm = Singleton<BattleManager>.Instance;
		Enemy enemy = GetTargetEnemy();
		if (bm == null || enemy == null)
		{
			return;
		}

		if (null == UICounterFactory.Total)
		{
			// Creates the total-damage counter when no counter exists yet.
			bm.CreateTotalDamageUI();
		}
		bm.AddFinishCount(GlobalDefines.BattleEffectDelay);
		Vector3 pos = bm.AddDamageToEnemyBySkill(damage, 0);
		// The finish effect plays only when this hit kills the enemy and is the last hit the enemy
		// expects.
		if (enemy.Life <= 0 && (enemy.damageMaxCount - 1) == enemy.damageCount)
		{
			bm.CreateFinishEffectUI();
		}
		// The hit particle is shifted slightly left. Its start delay grows with the number of hits
		// the enemy has already taken.
		pos.x -= 0.2f;
		Singleton<ParticleManager>.Instance.CreateAutoDestroyParticle(EffectData.EffectID.HIT, pos,
			GlobalDefines.BattleEffectStartDelay + enemy.damageCount * GlobalDefines.BattleEffectDelay);
		// Incremented after the delay is computed, so this hit uses its own position in the
		// sequence.
		enemy.damageCount++;
		Singleton<SoundManager>.Instance.PlaySE(SoundManager.SEID.SEIDAttackSlash);
	}

	#endregion

	#region ドライブショット(DvG)

	/// <summary>
	/// 攻撃したメンバーのドライブショットを抽選する. 1人でも発動すれば true.
	/// </summary>
	public static bool IsExecDvgNormalSkill()
	{
		bool exec = false;
		ForEachPartySkill(PassiveSkillType.DVG_NORMAL_SKILL, (unit, ps) =>
		{
			// Members that are jumping or do not attack this time never roll.
			if (unit.CharaData.IsJumpping() || unit.GetAttackCount() <= 0)
			{
				return;
			}
			// Every eligible holder rolls, even after one has succeeded. A success stores at least
			// one shot, even when num_02 is 0 or less.
			if (Lottery(ps.num))
			{
				unit.CharaData.m_DvGNormalSkillNum = Mathf.Max(1, ps.num_02);
				exec = true;
			}
		});
		return exec;
	}

	/// <summary>
	/// ドライブショットの回数を戻す
	/// </summary>
	public static void InitDvgNormalSkill()
	{
		// Clears the stored shot count on every member, including members that never rolled.
		Party.ForEachUnit(delegate (Character unit) { unit.CharaData.m_DvGNormalSkillNum = 0; });
	}

	#endregion

	#region ターンコスト0

	/// <summary>
	/// 今回の攻撃で敵のターンが進まないか
	/// </summary>
	public static bool IsTurnCostZero()
	{
		Character[] units = Party.PartyUnit;
		for (int i = 0; units != null && i < units.Length; ++i)
		{
			// True when any member had its flag set by OnSelectedPanels in this attack.
			if (units[i] != null && units[i].CharaData != null && units[i].CharaData.m_TurnCostZeroFlag)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// ターンコスト0が発動していればスキル名を出す
	/// </summary>
	public static void ShowTextUI_TurnCostZero()
	{
		Party.ForEachUnit(delegate (Character unit)
		{
			// Each member whose flag is set shows its own skill name.
			if (unit.CharaData.m_TurnCostZeroFlag && unit.CharaData.m_PtMaster != null)
			{
				OpenSkillName(unit.CharaData.m_PtMaster.name);
			}
		});
	}

	#endregion

	#region 処理タイミング

	/// <summary>
	/// カットインの前(攻撃するパネルが確定した後): スタイルごとの連続攻撃回数を数える.
	/// </summary>
	public static void ProcessBeforeCutin()
	{
		SyncQuest();
		bool[] usedClass = new bool[PANEL_CLASS_NUM];
		// Marks each class that appears at least once in this attack. Values outside 0 to 4 are
		// ignored.
		for (int i = 0; i < m_UsedPanels.Count; ++i)
		{
			int c = (int)m_UsedPanels[i];
			if (0 <= c && c < PANEL_CLASS_NUM)
			{
				usedClass[c] = true;
			}
		}
		for (int c = 0; c < PANEL_CLASS_NUM; ++c)
		{
			// Example: sword panels used in three attacks in a row give a sword count of 3.
			// Skipping one attack resets it to 0. This must run before ProcessPanelActionLast
			// clears the used panels.
			m_RetentionCount[c] = usedClass[c] ? m_RetentionCount[c] + 1 : 0;
		}
	}

	/// <summary>
	/// パネル攻撃の最後: 1回の攻撃だけの状態を戻す.
	/// </summary>
	public static void ProcessPanelActionLast()
	{
		SyncQuest();
		// Clears only per-attack values. The chain bonus, sword count and reflection pool each
		// have their own reset methods.
		m_UsedPanels.Clear();
		m_ElmMixWeakAtkChain = 0;
		m_UsingPanelsDamage = 0;
		m_UsingPanelsDamageFlag = false;
		Party.m_PS_UsePanelAtkUpKey.Clear();
		// Clearing the flags ends the effect of IsTurnCostZero for this attack. The cooldown in
		// m_TurnCostZeroWait is left running.
		Party.ForEachUnit(delegate (Character unit) { unit.CharaData.m_TurnCostZeroFlag = false; });
	}

	/// <summary>
	/// 敵の行動の後(ターン経過): ターンコスト0の再発動待ちを進める.
	/// </summary>
	public static void ProgressTurn()
	{
		SyncQuest();
		if (0 < m_TurnCostZeroWait)
		{
			// Stops at 0. Once at 0, OnSelectedPanels may roll TURN_COST_ZERO again.
			m_TurnCostZeroWait--;
		}
	}

	/// <summary>
	/// 敵の行動の終わり: 反撃に使った軽減分を捨て、敵に行動されたので連続撃破を途切れさせる.
	/// </summary>
	public static void ProcessEnemyTurnEnd()
	{
		SyncQuest();
		m_ReductionDamage = 0;
		// Clears the reflection pool and breaks the kill streak together, so both last only until
		// the enemy acts.
		m_SerialKillCount = 0;
	}

	/// <summary>
	/// ターンの終わり: カウンター用の状態を戻す.
	/// </summary>
	public static void OnTurnEnd()
	{
		SyncQuest();
		// The counter defence bonus and the mixed-attribute chain are both cleared at the end of
		// the turn.
		defenceUpByCounter = 0;
		m_ElmMixWeakAtkChain = 0;
	}

	#endregion

	#region セーブ・リストア

	/// <summary>
	/// 冒険再開用のセーブ
	/// </summary>
	public static void SavePartySkill(SaveGameRestore saveData)
	{
		SyncQuest();
		if (saveData == null)
		{
			return;
		}
		// Only these two counters are saved. Other quest state starts at zero after a restore.
		saveData.m_AtkEnhance_AtkUpUsePanel = m_AtkEnhance_AtkUpUsePanel;
		saveData.SetPartySkillSaveInfo(E_PASSIVESKILL_SAVE_INFO.SERIAL_KILL_COUNT, m_SerialKillCount);
	}

	/// <summary>
	/// 冒険再開時のリストア
	/// </summary>
	public static void ReStorePartySkill(SaveGameRestore saveData)
	{
		// Restoring belongs to the quest now on screen, so a later SyncQuest keeps these values.
		SyncQuest();
		if (saveData == null)
		{
			return;
		}
		// Values are restored as saved. The accumulated panel bonus is not capped again here.
		m_AtkEnhance_AtkUpUsePanel = saveData.m_AtkEnhance_AtkUpUsePanel;
		m_SerialKillCount = saveData.GetPartySkillSaveInfo(E_PASSIVESKILL_SAVE_INFO.SERIAL_KILL_COUNT);
	}

	#endregion
}
