/*
 * Holds the player's party for one quest as static state: the member Characters by party slot, the
 * shared life and soul, party-wide skill bonuses and the flags of the current battle. Init must
 * run at quest start. It first tears down any previous party, zeroes every value, then builds the
 * members under a "Party" root object and works out life and healing power from ClientData. If
 * resume data is active, the saved values then replace the computed ones. Most methods reach
 * members through ForEachUnit, which skips empty slots, and life changes pass through
 * FluctuationLife or HealLifeSkill.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// クエスト中のプレイヤーパーティ. メンバー、パーティ共通のライフ・ソウル、バトル中の状態を持つ
/// </summary>
public static class Party
{
	#region 定義
	/// <summary>
	/// メンバーごとの処理
	/// </summary>
	public delegate void Action(Character unit);

	/// <summary>
	/// パーティの状態ビット (m_SkillStateFlag)
	/// </summary>
	public enum SkillStateBit
	{
		/// <summary>
		/// Each value is a single bit, so both states can be on at once in m_SkillStateFlag;
		/// Restore copies the whole combination back from the save.
		/// </summary>
		PerfectDefence		= 0x0001,	// 次の敵の攻撃を必ずスーパー防御する
		Force_GodReflect	= 0x0002,	// 次のスーパー防御でゴッドリフレクトを起こす
	}

	/// <summary>
	/// クエスト開始時のソウル
	/// </summary>
	private const int QUEST_SOUL = 20;

	/// <summary>
	/// ソウルの上限 (2桁表示)
	/// </summary>
	private const int SOUL_MAX = 99;

	/// <summary>
	/// 回復の数字を続けて出す時のずらし幅
	/// </summary>
	private static readonly Vector3 HEAL_OFFSET = new Vector3(0.0f, 0.08f, 0.0f);

	/// <summary>
	/// メンバーの並びの間隔
	/// </summary>
	private static readonly Vector3 UNIT_SPACING = new Vector3(-0.35f, 0.0f, 0.01f);
	#endregion

	#region メンバー
	/// <summary>
	/// メンバー (パーティの並び順、助っ人を含む). クエスト外では全て null
	/// </summary>
	public static Character[] PartyUnit = new Character[GlobalDefines.PartyMemberMax];

	/// <summary>
	/// Init が済んでメンバーがそろっている
	/// </summary>
	public static bool InitializeFlg;

	/// <summary>
	/// Shared by every member. FluctuationLife with isLimit false can push it outside 0..MaxLife,
	/// and HealLifeSkill caps it only from above.
	/// </summary>
	public static int Life;
	/// <summary>
	/// Init caps it at GlobalDefines.PartyMaxLife, but Restore takes the saved maximum as it is.
	/// </summary>
	public static int MaxLife;
	/// <summary>
	/// Starts at QUEST_SOUL; FluctuationSoul and Restore keep it within 0..SOUL_MAX.
	/// </summary>
	public static int Soul;

	// スキルによるパーティ全体の補正
	public static int DefenceUp;				// 被ダメージ軽減(%)
	public static int AttackWeaknessUp;			// 弱点ボーナスの加算
	public static int HartBoost;				// ハートパネルの回復量アップ(%)
	public static int SuperDefenceSupport;		// スーパー防御率の加算
	public static int PartyFixedAttackEnhance;	// 全員の攻撃力の固定加算
	public static int NeoCounterDamage;			// カウンター時の加算ダメージ
	public static int MaxLifePanelSkillUp;		// パネルスキルで増えた最大ライフ
	public static int accumulationDamage;		// クエスト中に受けたダメージの累計

	// 上下移動による攻撃力加算 (MOVE_UPSIDE_ENHANCE)
	public static int moveUpEnhanse;
	/// <summary>
	/// SetupMoveEnhance picks the up and down values separately, so they and their skill names may
	/// come from different members.
	/// </summary>
	public static int moveDownEnhanse;
	public static string m_MoveUpSkillName;
	public static string m_MoveDownSkillName;

	/// <summary>
	/// InitOnStartBattle clears the first four unless the battle is a resume, and OnTurnEnd also
	/// clears ReflectionFlag; SoulFreeFlg is reset only by ResetParam.
	/// </summary>
	public static bool CounterFlg;			// カウンター発動中
	public static bool ChaseSupportFlg;		// チェイスサポート発動中
	public static bool ChaseEnhanceFlag;	// 追撃中
	public static bool ReflectionFlag;		// 被ダメージ後の反撃が決まった
	public static bool SoulFreeFlg;			// パネル操作でソウルを消費しない

	/// <summary>
	/// SkillStateBit の組み合わせ
	/// </summary>
	public static int m_SkillStateFlag;

	/// <summary>
	/// この攻撃で条件を満たしたパネル使用ダメージアップのスキル (パーティスキルの種類)
	/// </summary>
	public static List<int> m_PS_UsePanelAtkUpKey = new List<int>();

	/// <summary>
	/// Set once in Init from the party's units; it is the per-panel base of HealLife.
	/// </summary>
	private static int m_Recover;		// パーティの回復力
	/// <summary>
	/// Number of heal figures shown since the last ResetHealOffset; each new figure is raised by
	/// HEAL_OFFSET times this count.
	/// </summary>
	private static int m_HealOffset;	// このターンに出した回復の数字の数
	/// <summary>
	/// Every member is parented here, so destroying it in DestroyParty also removes the member
	/// objects.
	/// </summary>
	private static GameObject m_Root;	// メンバーの親
	#endregion

	#region 作成・破棄
	/// <summary>
	/// クエスト開始: 選択中のパーティからメンバーを作り、ライフとソウルを決める.
	/// 冒険再開データがあれば、その値に戻す
	/// </summary>
	public static void Init()
	{
		// Clears the members and root of an earlier quest so that a second Init does not leave
		// them behind.
		DestroyParty();
		// Zeroes all values first, so anything Restore does not set starts a resumed quest at
		// zero.
		ResetParam();

		List<ClientData.UnitParty> partyList = ClientData.m_UnitParty;
		int num = GetQuestMemberNum(partyList);

		// One entry per party slot (the helper's too), null for an empty slot: the skills and the save read members by slot.
		m_Root = new GameObject("Party");
		// Sized to the quest's member count, not PartyMemberMax, so during a quest
		// PartyUnit.Length is the number of slots taking part.
		PartyUnit = new Character[num];
		for (int i = 0; i < num; i++)
		{
			// A slot is left null when its party entry, its unit or the unit's master row is
			// missing.
			if (partyList[i] == null || partyList[i].unit == null || partyList[i].unit.master == null)
			{
				continue;
			}
			PartyUnit[i] = CreateUnit(partyList[i].unit, i);
		}
		// The player's own units in the quest, by slot (0 for the helper and empty slots): clear_quest and
		// clear_quest3 send them as party_instance_id, the units that get the quest's unit and attribute exp.
		for (int i = 0; i < ClientData.m_uBattleUnitInstanceIds.Length; i++)
		{
			// Slots at or past num also get 0, so leftover ids from an earlier quest are never
			// sent.
			bool own = i < num && partyList[i] != null && partyList[i].unit != null && partyList[i].kind == ClientData.UnitParty.E_KIND.PLAYER;
			ClientData.m_uBattleUnitInstanceIds[i] = own ? partyList[i].unit.instance_id : 0;
		}

		// MaxLife is the smaller of the party's HP over the first num slots and the global cap.
		MaxLife = Mathf.Min(ClientData.GetPartyHP(ref ClientData.m_UnitParty, num), GlobalDefines.PartyMaxLife);
		m_Recover = ClientData.GetPartyRecover(ref ClientData.m_UnitParty, num);
		Life = MaxLife;
		Soul = GetQuestSoul();

		// Must run after the members exist, because it reads their party skills through
		// ForEachUnit.
		SetupMoveEnhance();
		Singleton<UIIconManager>.Instance.InitIcon();

		// Runs last, so the saved life, soul and member states override the values computed just
		// above.
		if (SaveDataManager.CheckGameRestoreActive() && SaveDataManager.m_GameRestore != null)
		{
			Restore(SaveDataManager.m_GameRestore);
		}

		// Set only after the whole setup, including any restore, has finished.
		InitializeFlg = true;
	}

	/// <summary>
	/// クエスト終了: メンバーを破棄する
	/// </summary>
	public static void DestroyParty()
	{
		// Cleared first, so the party reads as not ready while members are being destroyed.
		InitializeFlg = false;
		if (PartyUnit != null)
		{
			for (int i = 0; i < PartyUnit.Length; i++)
			{
				if (PartyUnit[i] != null)
				{
					PartyUnit[i].MyDestroy();
				}
			}
		}
		// Outside a quest the array is back to full length with every slot null.
		PartyUnit = new Character[GlobalDefines.PartyMemberMax];
		if (m_Root != null)
		{
			Object.Destroy(m_Root);
			m_Root = null;
		}
		m_PS_UsePanelAtkUpKey.Clear();
	}

	/// <summary>
	/// クエストに出るメンバーの数: クエストの人数 (PT_NUM) までで、パーティの枠の数まで
	/// </summary>
	private static int GetQuestMemberNum(List<ClientData.UnitParty> partyList)
	{
		// Example: six party entries with a quest PT_NUM of 4 give 4, and the result is further
		// capped at PartyMemberMax; a null list gives 0.
		int num = (partyList == null) ? 0 : partyList.Count;
		if (ClientData.m_SelectedQuest != null && ClientData.m_SelectedQuest.PT_NUM < num)
		{
			num = ClientData.m_SelectedQuest.PT_NUM;
		}
		return Mathf.Min(num, GlobalDefines.PartyMemberMax);
	}

	/// <summary>
	/// メンバーを作る. モデルが無い時は、モデル無しのユニットにする
	/// </summary>
	private static Character CreateUnit(MasterDataRTD.UnitData unitData, int index)
	{
		// Example: slot 2 stands at the root position plus (-0.7, 0, 0.02), so each later slot
		// sits further along -X and a little deeper in Z.
		Vector3 pos = m_Root.transform.position + UNIT_SPACING * index;
		Character unit = UnitFactory.CreateUnitObject(unitData, pos);
		// When the factory cannot build the model, a bare object named after the model gets the
		// same components and is set up from the unit data.
		if (unit == null)
		{
			GameObject go = new GameObject(unitData.master.model);
			go.transform.position = pos;
			go.AddComponent<Animation>();
			go.AddComponent<AnimationController>();
			go.AddComponent<SkinnedMeshRenderer>();
			unit = go.AddComponent<Character>();
			UnitFactory.SetupCharacter(unit, unitData);
		}
		unit.transform.parent = m_Root.transform;
		return unit;
	}

	private static void ResetParam()
	{
		Life = 0;
		MaxLife = 0;
		Soul = 0;
		DefenceUp = 0;
		AttackWeaknessUp = 0;
		HartBoost = 0;
		SuperDefenceSupport = 0;
		PartyFixedAttackEnhance = 0;
		NeoCounterDamage = 0;
		MaxLifePanelSkillUp = 0;
		accumulationDamage = 0;
		moveUpEnhanse = 0;
		moveDownEnhanse = 0;
		m_MoveUpSkillName = null;
		m_MoveDownSkillName = null;
		CounterFlg = false;
		ChaseSupportFlg = false;
		ChaseEnhanceFlag = false;
		ReflectionFlag = false;
		SoulFreeFlg = false;
		m_SkillStateFlag = 0;
		m_Recover = 0;
		m_HealOffset = 0;
		m_PS_UsePanelAtkUpKey.Clear();
	}

	/// <summary>
	/// 上下移動で攻撃力が上がるスキル: 一番大きい値のスキルを使う (上は num、下は num_02)
	/// </summary>
	private static void SetupMoveEnhance()
	{
		ForEachUnit(delegate (Character unit)
		{
			MasterDataRTD.PartySkillMaster ps = unit.CharaData.m_PtMaster;
			// Only MOVE_UPSIDE_ENHANCE skills count. Example: members with (num, num_02) of (10,
			// 5) and (8, 12) give up 10 with the first skill's name and down 12 with the second's.
			if (ps == null || ps.type != (int)PassiveSkillManager.PassiveSkillType.MOVE_UPSIDE_ENHANCE)
			{
				return;
			}
			if (moveUpEnhanse < ps.num)
			{
				moveUpEnhanse = ps.num;
				m_MoveUpSkillName = ps.name;
			}
			if (moveDownEnhanse < ps.num_02)
			{
				moveDownEnhanse = ps.num_02;
				m_MoveDownSkillName = ps.name;
			}
		});
	}

	/// <summary>
	/// 冒険再開データからパーティとメンバーの状態を戻す
	/// </summary>
	private static void Restore(SaveGameRestore restore)
	{
		// The saved life is used only when the saved maximum is positive; otherwise the computed
		// full life is kept.
		if (0 < restore.m_PartyLifeMax)
		{
			MaxLife = restore.m_PartyLifeMax;
			Life = Mathf.Clamp(restore.m_PartyLifeNow, 0, MaxLife);
		}
		Soul = Mathf.Clamp(restore.m_PartySoul, 0, SOUL_MAX);
		DefenceUp = restore.m_PartyDefUp;
		accumulationDamage = restore.m_AccumulationDamage;
		m_SkillStateFlag = restore.m_PartySkillState;
		MaxLifePanelSkillUp = restore.m_MaxLifePanelSkillUp;

		for (int i = 0; i < PartyUnit.Length; i++)
		{
			if (PartyUnit[i] == null)
			{
				continue;
			}
			CharacterData charaData = PartyUnit[i].CharaData;
			// Each saved array is optional and may be shorter than the party; entries are matched
			// by slot index, so the slot order must match the one that was saved.
			if (restore.m_MemberElement != null && i < restore.m_MemberElement.Length)
			{
				charaData.AttributeCnt = restore.m_MemberElement[i];
			}
			if (restore.m_MemberRestoreData != null && i < restore.m_MemberRestoreData.Length && restore.m_MemberRestoreData[i] != null)
			{
				restore.m_MemberRestoreData[i].Restore(charaData);
			}
			if (restore.m_CounterAttackUp != null && i < restore.m_CounterAttackUp.Length)
			{
				charaData.CounterAttackUp = restore.m_CounterAttackUp[i];
			}
			if (restore.m_NextAttackUp != null && i < restore.m_NextAttackUp.Length)
			{
				charaData.NextAttackUp = restore.m_NextAttackUp[i];
			}
			if (restore.m_NextChainSupport != null && i < restore.m_NextChainSupport.Length)
			{
				charaData.NextChainSupport = restore.m_NextChainSupport[i];
			}
		}
	}
	#endregion

	#region メンバー
	/// <summary>
	/// いるメンバー全員に処理を行う
	/// </summary>
	public static void ForEachUnit(Action action)
	{
		ForEachUnit(0, PartyUnit == null ? 0 : PartyUnit.Length, action);
	}

	/// <summary>
	/// 指定範囲 [start, end) のメンバーに処理を行う
	/// </summary>
	public static void ForEachUnit(int start, int end, Action action)
	{
		if (PartyUnit == null)
		{
			return;
		}
		// An end past the array is cut to its length; start is used as given.
		for (int i = start; i < end && i < PartyUnit.Length; i++)
		{
			if (PartyUnit[i] != null && PartyUnit[i].CharaData != null)
			{
				action(PartyUnit[i]);
			}
		}
	}

	/// <summary>
	/// 指定クラスのメンバーの数
	/// </summary>
	public static int GetClassMember(PlayerUnitData.Class unitClass)
	{
		int count = 0;
		ForEachUnit(delegate (Character unit)
		{
			if (unit.CharaData.ActClass == unitClass)
			{
				count++;
			}
		});
		return count;
	}

	/// <summary>
	/// 敵を倒して得た属性経験値を、メンバーの属性経験値に足す. 同じ属性のメンバーは 2 倍
	/// </summary>
	public static void AddAttributeExp(int attribute, int exp)
	{
		if (exp <= 0)
		{
			return;
		}
		ForEachUnit(delegate (Character unit)
		{
			// Example: an enemy giving 30 exp adds 60 to members whose main attribute matches and
			// 30 to the rest.
			bool same = (int)unit.CharaData.GetMainAttribute(false) == attribute;
			unit.CharaData.AttributeExp += same ? exp * 2 : exp;
		});
	}
	#endregion

	#region バトル
	/// <summary>
	/// バトル開始時. isRestore (冒険再開・コンティニューからの再開) でなければ、
	/// 前のバトルの1回の攻撃・被弾だけの状態を戻す
	/// </summary>
	public static void InitOnStartBattle(bool isRestore)
	{
		// A resumed battle keeps the counter, chase and reflection states and the panel attack
		// keys it was saved with.
		if (!isRestore)
		{
			CounterFlg = false;
			ChaseSupportFlg = false;
			ChaseEnhanceFlag = false;
			ReflectionFlag = false;
			NeoCounterDamage = 0;
			m_PS_UsePanelAtkUpKey.Clear();
		}
		ResetHealOffset();

		// Every member's attack count and critical scale are reset even when resuming.
		ForEachUnit(delegate (Character unit)
		{
			unit.m_PlayerAttackCount = 0;
			unit.CriticalScale = 0;
		});
	}

	/// <summary>
	/// パーティのターンが進んだ (ActiveSkillManager.ProgressTurn がターン数を進めた後):
	/// 属性変化のターンが尽きたメンバーを元の属性に戻す
	/// </summary>
	public static void ProgressTurn()
	{
		ForEachUnit(delegate (Character unit)
		{
			CharacterData data = unit.CharaData;
			// A changed attribute is undone once its turn count is at or below 0 and either the
			// main or the sub attribute is still set; the attack colour is then taken again from
			// the main attribute.
			if (data.VertualAttributeTurn <= 0 &&
				(data.VertualMainAttribute != PlayerUnitData.UnitAttribute.NONE || data.VertualSubAttribute != PlayerUnitData.UnitAttribute.NONE))
			{
				data.VertualAttributeTurn = 0;
				data.VertualMainAttribute = PlayerUnitData.UnitAttribute.NONE;
				data.VertualSubAttribute = PlayerUnitData.UnitAttribute.NONE;
				unit.AttackColor = GlobalDefines.GetEffectAttrColor(data.GetMainAttribute(false));
			}
		});
	}

	/// <summary>
	/// 敵の行動を含めた1ターンの終わり: 反撃の予約は次のターンに持ち越さない
	/// </summary>
	public static void OnTurnEnd()
	{
		ReflectionFlag = false;
	}

	public static void SetSkillState(SkillStateBit bit, bool isOn)
	{
		Util.SET_BIT_IF(ref m_SkillStateFlag, (int)bit, isOn);
	}

	public static bool CheckSkillState(SkillStateBit bit)
	{
		return Util.CHK_BIT(m_SkillStateFlag, (int)bit);
	}
	#endregion

	#region ライフ
	/// <summary>
	/// ライフを damage だけ減らす (負の値なら回復).
	/// isAccumulate: 受けたダメージを累計に足す. isLimit: 0 から最大ライフの間に収める
	/// </summary>
	public static void FluctuationLife(int damage, bool isAccumulate, bool isLimit)
	{
		// Only positive damage is added to the total and charges the limit gauges; a negative
		// value heals without touching either.
		if (0 < damage)
		{
			if (isAccumulate)
			{
				accumulationDamage += damage;
			}
			// 受けたダメージでメンバーのリミットゲージが溜まる
			ForEachUnit(delegate (Character unit)
			{
				unit.CharaData.AddLimitPointByDamage(damage);
			});
		}
		// Example: Life 100, MaxLife 120 and damage -50 give 120 with isLimit and 150 without it.
		Life -= damage;
		if (isLimit)
		{
			Life = Mathf.Clamp(Life, 0, MaxLife);
		}
	}

	/// <summary>
	/// フィールドの仕掛けによるダメージ. isSurvive ならライフを 1 残す.
	/// 演出を出し、ダメージの数字を返す (作れなかった時は null)
	/// </summary>
	public static UIDamageCounter FluctuationLifeByFieldEvent(int damage, bool isSurvive, EffectData.EffectID effectId, SoundManager.SEID seId)
	{
		// A negative value is set to 0, so a field event never heals.
		if (damage < 0)
		{
			damage = 0;
		}
		// Example: Life 40 with damage 100 and isSurvive becomes 39, leaving 1 life; at Life 0 the
		// damage becomes 0.
		if (isSurvive && damage >= Life)
		{
			damage = Mathf.Max(0, Life - 1);
		}
		FluctuationLife(damage, true, true);

		Vector3 pos = GetLeaderPosition();
		if (Singleton<ParticleManager>.Instance != null)
		{
			Singleton<ParticleManager>.Instance.CreateAutoDestroyParticle(effectId, pos, false);
		}
		if (Singleton<SoundManager>.Instance != null)
		{
			Singleton<SoundManager>.Instance.PlaySE(seId);
		}
		if (Singleton<UIManager>.Instance != null)
		{
			// Without a UIManager the world position is used for the number as it is.
			pos = Singleton<UIManager>.Instance.WorldToUIWorld(pos);
		}
		// The number shows the damage after the survive adjustment, not the requested amount.
		return UICounterFactory.DamageCreate(damage, pos, 0f, false, false);
	}

	/// <summary>
	/// ハートパネルでの回復. 1枚あたり パーティの回復力 + ハートブースト + メンバーの回復力アップ
	/// </summary>
	public static void HealLife(int panelCount)
	{
		if (panelCount <= 0)
		{
			return;
		}
		// Example: m_Recover 300, HartBoost 50 and members with HealUp 20 and 30 give 400 per
		// panel, so 3 panels heal 1200.
		int recover = m_Recover + HartBoost;
		ForEachUnit(delegate (Character unit)
		{
			recover += unit.CharaData.HealUp;
		});
		HealLifeSkill(recover * panelCount, true);
	}

	/// <summary>
	/// 回復する. isEffect なら回復の演出を出す
	/// </summary>
	public static void HealLifeSkill(int heal, bool isEffect)
	{
		// A negative amount is treated as 0, so this call never lowers life.
		if (heal <= 0)
		{
			heal = 0;
		}
		Life = Mathf.Min(Life + heal, MaxLife);
		if (isEffect)
		{
			HealLifeSkillEffect(heal, true);
		}
	}

	/// <summary>
	/// 回復の演出だけを出す (ライフは呼び出し側で変えてある). isCounter なら回復量の数字も出す
	/// </summary>
	public static void HealLifeSkillEffect(int heal, bool isCounter)
	{
		Vector3 pos = GetLeaderPosition();
		if (Singleton<ParticleManager>.Instance != null)
		{
			ParticleSystem effect = Singleton<ParticleManager>.Instance.healEffectParty;
			if (effect != null)
			{
				effect.transform.position = pos;
				effect.Play();
			}
		}
		// The particle always plays, but a number appears only when isCounter is set and the heal
		// is positive.
		if (!isCounter || heal <= 0)
		{
			return;
		}
		if (Singleton<UIManager>.Instance != null)
		{
			pos = Singleton<UIManager>.Instance.WorldToUIWorld(pos);
		}
		// 同じターンの回復は少しずつずらして重ならないようにする
		pos += HEAL_OFFSET * m_HealOffset;
		// Counted after use, so the first figure of a turn sits at the base position; the third is
		// raised by 0.16.
		m_HealOffset++;

		UIHealCounter counter = UICounterFactory.HealCreate(heal, pos);
		if (counter != null)
		{
			counter.SetColor(GlobalDefines.HealColor);
		}
	}

	/// <summary>
	/// パーティのターンの始め: 回復の数字の位置を戻す
	/// </summary>
	public static void ResetHealOffset()
	{
		m_HealOffset = 0;
	}

	private static Vector3 GetLeaderPosition()
	{
		// With no member in slot 0, effects and numbers appear at the world origin.
		if (PartyUnit != null && 0 < PartyUnit.Length && PartyUnit[0] != null)
		{
			return PartyUnit[0].transform.position;
		}
		return Vector3.zero;
	}
	#endregion

	#region ソウル・属性
	/// <summary>
	/// クエスト開始時・コンティニュー時のソウル
	/// </summary>
	public static int GetQuestSoul()
	{
		return QUEST_SOUL;
	}

	/// <summary>
	/// ソウルを value だけ使う (負の値なら得る). 0 から上限の間に収める
	/// </summary>
	public static void FluctuationSoul(int value)
	{
		// Example: Soul 5 spending 8 gives 0, and gaining 100 (value -100) gives 99.
		Soul = Mathf.Clamp(Soul - value, 0, SOUL_MAX);
	}

	/// <summary>
	/// 属性パネルを踏んだ: その属性を持つメンバーの属性カウントを num 増やす.
	/// ALL は全属性、GENERAL は属性を問わず全員. 誰か増えたら true
	/// </summary>
	public static bool FluctuationAttribute(PlayerUnitData.UnitAttribute attribute, int num = 1)
	{
		// GENERAL is passed to each member as ALL; each member that reports a change plays its
		// icon effect by slot index.
		PlayerUnitData.UnitAttribute target = (attribute == PlayerUnitData.UnitAttribute.GENERAL) ? PlayerUnitData.UnitAttribute.ALL : attribute;
		bool result = false;
		if (PartyUnit == null)
		{
			return false;
		}
		for (int i = 0; i < PartyUnit.Length; i++)
		{
			if (PartyUnit[i] == null || PartyUnit[i].CharaData == null)
			{
				continue;
			}
			if (PartyUnit[i].FluctuationAttribute(target, num))
			{
				result = true;
				if (Singleton<UIIconManager>.Instance != null)
				{
					Singleton<UIIconManager>.Instance.PlayAttributeEffect(i);
				}
			}
		}
		return result;
	}
	#endregion

	#region パーティスキル
	/// <summary>
	/// 指定の種類のパーティスキルの値の合計
	/// </summary>
	public static int GetTotalParam_PartySkill(PassiveSkillManager.PassiveSkillType type, PassiveSkillManager.PassiveSkillParam param)
	{
		// Values of every matching member are added up; with no match the result is 0.
		int total = 0;
		ForEachUnit(delegate (Character unit)
		{
			MasterDataRTD.PartySkillMaster ps = unit.CharaData.m_PtMaster;
			if (ps != null && ps.type == (int)type)
			{
				total += GetParam(ps, param);
			}
		});
		return total;
	}

	/// <summary>
	/// 指定の種類のパーティスキルの値のうち一番大きいもの (重ならないスキル)
	/// </summary>
	public static int GetNonOverlapParam_PartySkill(PassiveSkillManager.PassiveSkillType type, PassiveSkillManager.PassiveSkillParam param)
	{
		return GetNonOverlapParam_PartySkill((int)type, param);
	}

	/// <summary>
	/// type はパーティスキルの種類の値
	/// </summary>
	public static int GetNonOverlapParam_PartySkill(int type, PassiveSkillManager.PassiveSkillParam param)
	{
		// Starting from 0 means that with no matching member, or only negative values, the result
		// is 0.
		int max = 0;
		ForEachUnit(delegate (Character unit)
		{
			MasterDataRTD.PartySkillMaster ps = unit.CharaData.m_PtMaster;
			if (ps != null && ps.type == type)
			{
				max = Mathf.Max(max, GetParam(ps, param));
			}
		});
		return max;
	}

	private static int GetParam(MasterDataRTD.PartySkillMaster ps, PassiveSkillManager.PassiveSkillParam param)
	{
		switch (param)
		{
			case PassiveSkillManager.PassiveSkillParam.PS_Param_num:		return ps.num;
			case PassiveSkillManager.PassiveSkillParam.PS_Param_num_01:	return ps.num_01;
			case PassiveSkillManager.PassiveSkillParam.PS_Param_num_02:	return ps.num_02;
			case PassiveSkillManager.PassiveSkillParam.PS_Param_num_03:	return ps.num_03;
			case PassiveSkillManager.PassiveSkillParam.PS_Param_num_04:	return ps.num_04;
			case PassiveSkillManager.PassiveSkillParam.PS_Param_num_05:	return ps.num_05;
		}
		// A parameter outside the listed ones adds nothing.
		return 0;
	}
	#endregion
}
