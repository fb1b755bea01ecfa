/*
 * Drives one battle character in a Unity scene: it plays named motion clips through its
 * AnimationController, tints its skinned mesh through a shader float named "ColorScale", and
 * computes and applies attack damage to an enemy. Attack flows from CharaData.Attack plus
 * GetAttackUpNum, is raised by GetAttackMagnification, killer, attribute-panel and weakness
 * bonuses, then loses enemy defense and is scaled per hit by a combo table before BattleManager
 * applies it. GetHopeDamage runs a similar calculation with no random rolls and applies no damage,
 * for a preview. Awake must run before anything reads mesh or AnimeControl, and InitMotion
 * registers clips under the AnimationName names that PlayAnimation passes on.
 */
using UnityEngine;

public class Character : MonoBehaviour
{
	/// <summary>
	/// Start color for every particle system under the first attack effect, and the damage effect
	/// color when the hit is not a weakness hit.
	/// </summary>
	public Color AttackColor;

	[HideInInspector]
	public float CriticalScale;

	/// <summary>
	/// Upper clamp for the hit index into GlobalDefines.BattleAttackCountScale, so that table is
	/// read at indexes 0 to 8.
	/// </summary>
	private const int COMBO_COUNT_SCALE_MAX = 8;

	public CharacterData CharaData = new CharacterData();

	/// <summary>
	/// Path prefix that InitMotion puts before each motion name given to AssetLoader.
	/// </summary>
	public static string MotionRoot = "AnimationData/Motion/";

	/// <summary>
	/// Order matters: PlayAnimation indexes this by the integer value of MotionAssign.MotionLabel,
	/// and InitMotion passes the same index to MotionAssignUtil.GetUnitMotionName.
	/// </summary>
	public static string[] AnimationName =
	{
		"Wait","Attack","Run","Jump","Damage","Skill","Skill_00","Skill_01"
	};

	/// <summary>
	/// Found in Awake; the visibility methods null-check it, but the material methods read it
	/// directly.
	/// </summary>
	SkinnedMeshRenderer mesh = null;

	public AnimationController AnimeControl = null;

	// 攻撃エフェクト.
	public ParticleSystem m_AttackEffect_1;
	public ParticleSystem m_AttackEffect_2;

	/// <summary>
	/// Compared in GetDamageMagnification against each use-panel skill's count; only hits while
	/// this is at or below that count get the skill's multiplier.
	/// </summary>
	public int m_PlayerAttackCount;

	/// <summary>
	/// Passed both to DamageEffectManager and to each AddDamageToEnemyByNormal call, linking every
	/// hit of one attack to one damage effect.
	/// </summary>
	public int m_DamageEffectId;

	/// <summary>
	/// These four are static, so every Character shares one pulse and all brightness animations
	/// stay in step.
	/// </summary>
	private static float MaxColorScale = 0.3f;
	private static float defaultColorScale = 0.0f;
	private static float CountScale = 0.0f;
	private static float CountSpeed = 0.01f;
	//		----------------------------------------
	//		ダメージ表示.
	//		----------------------------------------
	public static void ResetBrightnessParam()
	{
		// Resets the pulse to 0 and going upward, the state AddBrightnessCount starts from.
		Character.CountScale = 0.0f;
		Character.CountSpeed = 0.01f;

	}

	public void MyDestroy()
	{
		// Destroy takes effect at the end of the frame, so the data reference is dropped at once
		// instead.
		CharaData = null;
		Destroy(this.gameObject);
	}
	public void PlayAnimation_Brightness()
	{
		// Writes the current shared pulse value to every material of the mesh; the shader must
		// expose a float named "ColorScale".
		Material[] arrMat = mesh.materials;
		foreach(Material mat in arrMat ){
			mat.SetFloat( "ColorScale",Character.CountScale );	
		}
	}
	public void SetModelColorScale(float colorScale)
	{
		Material[] arrMat = mesh.materials;
		foreach(Material mat in arrMat ){
			mat.SetFloat( "ColorScale",colorScale );	
		}
	}

	/// <summary>
	/// Bounces the shared value: the step flips sign when it passes 0.3 or drops below 0, and the
	/// flip is checked before stepping. From 0 it climbs by 0.01 for about 31 calls, flips to
	/// -0.01, and falls back to just under 0, so it stays within about -0.01 to 0.31.
	/// </summary>
	public static void AddBrightnessCount()
	{
		if( CountScale > Character.MaxColorScale ){ 
			CountSpeed *= -1;
		}
		if( CountScale < Character.defaultColorScale ){ 
			CountSpeed *= -1;
		}
		CountScale +=  CountSpeed;	
		
	}
	/// <summary>
	/// Sets 0 on this mesh only and leaves the shared pulse value running.
	/// </summary>
	public void ChangeNormalColor()
	{
		Material[] arrMat = mesh.materials;
		foreach(Material mat in arrMat ){
			mat.SetFloat( "ColorScale",0.0f );	
		}
	}



	void Awake() 
	{
		// GetComponentInChildren also checks this GameObject itself.
		this.AnimeControl = this.GetComponentInChildren<AnimationController>();
		this.mesh = this.gameObject.GetComponentInChildren<SkinnedMeshRenderer>();
	}

	public void PlayAnimation(MotionAssign.MotionLabel anime)
	{
		AnimeControl.PlayAnimation(AnimationName[(int)anime]);
	}

	/// <summary>
	/// The second label names the motion to follow the first, as ExecAttack does with ATTACK then
	/// WAIT.
	/// </summary>
	public void PlayAnimation(MotionAssign.MotionLabel anime,MotionAssign.MotionLabel nextAnime)
	{
		AnimeControl.PlayAnimation(AnimationName[(int)anime],AnimationName[(int)nextAnime]);
	}

	/// <summary>
	/// Flat bonus added after the 0.95 power in both damage paths, so it is not reduced by it. The
	/// accessory's dragon bonus counts only when BattleManager's targetEnemy has DragonFlag 1 or
	/// IsDragonInjection, whichever enemy the caller passes.
	/// </summary>
	private int GetKillerNumber()
	{
		int KillerNumber = 0;
		
		// ドラゴンキラー
		KillerNumber += PassiveSkillManager.GetDragonKillerNumber();
		if( this.CharaData.m_UnitData.acceEquip != null )
		{
			if( Singleton<BattleManager>.Instance.targetEnemy.m_EnemyData.DragonFlag == 1 ||
				Singleton<BattleManager>.Instance.targetEnemy.IsDragonInjection )
			{
				KillerNumber += CharaData.m_UnitData.acceEquip.dragonEnhance;
			}
		}
		// 死神キラー
		KillerNumber += PassiveSkillManager.GetDeathKillerNumber();
		// 前衛キラー
		KillerNumber += PassiveSkillManager.GetUnitEnemyKillerNumber();

		return KillerNumber;
	}
	/// <summary>
	/// Sums every flat attack bonus from character data, active, passive and panel skills, party
	/// state and the accessory, as plain integer additions with no cap. GetAttackMagOnce is a
	/// percent of base Attack: 50 with Attack 1000 adds 500, truncated by integer division.
	/// </summary>
	public int GetAttackUpNum ()
	{
		int Num = 0;
		ActiveSkillManager ASManager = Singleton<ActiveSkillManager>.Instance;
		
		// Read once here and reused by the attribute-based passives further down.
		PlayerUnitData.UnitAttribute color		= CharaData.GetMainAttribute( true );
		PlayerUnitData.UnitAttribute subcolor	= CharaData.GetSubAttribute( true );
		
		Num += CharaData.AttackUp;
		
		// ドラゴンファイア＋
		Num += CharaData.m_DragonEnhance;
		
		// みんなの属性攻撃＋
		Num += ASManager.GetColorEnhance( CharaData.GetMainAttribute( true ) );
		PlayerUnitData.UnitAttribute subA1 = CharaData.GetSubAttribute( true );
		// A unit with no sub attribute gets no second color enhance.
		if( subA1 != PlayerUnitData.UnitAttribute.NONE )
		{
			Num += ASManager.GetColorEnhance( subA1 );
		}

		// リミット時のPT全体強化
		Num += ASManager.m_LimitEnhanceNum;

		// 属性攻撃力とAttack＋
		Num += ASManager.m_AttrAtkAndAtkUpEnhance;
		
		// 次の攻撃＋
		Num += CharaData.NextAttackUp;

		// PT全体＋
		Num += ASManager.enhancePartyAttack;

		// メンバー全体＋
		Num += ASManager.enhancePartyEnemy_PT;

		// PT固定攻撃＋
		Num += Party.PartyFixedAttackEnhance;
		
		//		パッシブスキル.
		// キラー＋
		Num += PassiveSkillManager.GetSerialKillerPoint();
		
		// アサルトメンバー＋
		Num += PassiveSkillManager.GetMindSkill_AssultSupport();
		Num += PassiveSkillManager.GetAkibaSkill_AssultSupport();

		// 多敵キラー
		Num += PassiveSkillManager.GetMobKiller();

		// 差分攻撃アップ
		Num += Singleton<BattleManager>.Instance.DifferAttackUp;
		
		// クラスサポーター＋
		Num += PassiveSkillManager.GetNonOverRapPartySkill( 		PassiveSkillManager.PassiveSkillType.CLASS_SUPPORT,
																	this.CharaData.m_UnitMaster.style );
		
		// 宝箱の値＋
		Num += PassiveSkillManager.GetTreasureEnhanceNum();
		
		// ターンの時＋	
		Num += PassiveSkillManager.GetTurnEnhanceNum();

		// ダメージを受けると、＋
		Num += PassiveSkillManager.GetDamageEnhanceNum();
		
		// 攻撃の時＋
		Num += PassiveSkillManager.GetAttackEnhanceNum();
		
		// 移動の時＋
		Num += PassiveSkillManager.GetMoveEnhanceNum();
		
		// 実行パネル連鎖＋
		Num += PassiveSkillManager.GetExecPanelChainEnhance();

		// プレイヤーと敵のダメージアップ＋
		Num += PassiveSkillManager.GetPlayerAndEnemyDamageUp_PlayerEnhance();

		// 特定2クラスの攻撃＋
		Num += PassiveSkillManager.GetTwoClassAttackUp_PlayerEnhance(CharaData.ActClass);

		
		//		属性の時+攻撃
		Num += PassiveSkillManager.GetAttriAtkEnhanceMaxLife(color,subcolor);
		Num += PassiveSkillManager.GetAttriAtkEnhanceLifeUnder(color,subcolor);

		// クエスト中の属性・クラス攻撃強化
		Num += PassiveSkillManager.GetAttack_LifeAndAtkAttrEnhance_InQuest(color,subcolor);
		Num += PassiveSkillManager.GetAttack_LifeAndAtkClassEnhance_InQuest(CharaData.ActClass);
		
		// 斬撃を実行すると攻撃力アップ
		Num += PassiveSkillManager.GetSlashPanelAttackUp();

		// 攻撃使用パネルを実行すると攻撃力アップ
		Num += PassiveSkillManager.GetAttackEnhance_AtkUpUsePanel();
		
		PanelSkillManager PSManager = Singleton<PanelSkillManager>.Instance;

		// パネルスキルで攻撃＋
		Num += PSManager.m_AttackUp;

		// リミット実行PT全体強化
		Num += PSManager.m_LimitEnhanceNum;

		// リミット時固定属性アップ
		MasterDataRTD.UnitMaster unit = CharaData.m_UnitMaster;
		// Units without master data skip the limit color bonus.
		if ( unit != null )
		{
			Num += PSManager.GetLimitAttackUpColor(unit.attribute, unit.sub_a1 );
		}
		
		// 初回攻撃倍率
		Num += PSManager.GetAttackMagOnce()*CharaData.Attack/100;
		
		// SP実行後の次のターンの攻撃＋
		Num += PSManager.m_SPPanelUseAttackUp;
		
		AccessoryEquipment equip = CharaData.m_UnitData.acceEquip;
		// Accessory bonuses depend on battle progress: knockdown total, boss flag of the target,
		// quest step count and this character's attack turn count.
		if ( equip != null )
		{
			Num += equip.GetKnockDownAtkEnhance(Singleton<BattleManager>.Instance.GetKnockDownTotalCount());
			// The mob-killer check reads IsBoss, so it runs only while a target exists.
			if ( Singleton<BattleManager>.Instance.targetEnemy != null )
			{
				Num += equip.GetMobKillerEnhance(Singleton<BattleManager>.Instance.targetEnemy.IsBoss);
			}
			Num += equip.GetStepsAtkEnhance(Singleton<LevelPanelManager>.Instance.QuestStepCount);
			Num += equip.GetAttackPowerRise(this.CharaData.m_AttackTurnCount);
			// The counter bonus applies only while the party is in its counter state.
			if(Party.CounterFlg)
			{
				Num += equip.counterAtkEnhance;
			}
		}

		return Num;
	}
	/// <summary>
	/// Returns a factor, not a percent: ExecAttack multiplies it by total Attack to get
	/// CorrectionPower, so with no bonuses it adds nothing. ClientData.m_ExtAttack.rate is a
	/// percent, so 20 adds 0.2; with Attack 1000 that alone gives 200.
	/// </summary>
	public float GetAttackMagnification ()
	{
		float Num = 0;
		
		// パッシブスキル [アサルト＋] で+
		Num = (float) PassiveSkillManager.GetAssaultSupportNum();
		
		// 色付きアサルトサポーター＋
		// 2つの色全てチェック
		Num += (float)PassiveSkillManager.GetColorAssult( CharaData.GetMainAttribute( true ), CharaData.GetSubAttribute( true ) );
		
		//		特定のクラス攻撃力上昇
		if ( CharaData.m_PtMaster != null )
		{
			PassiveSkillManager.PassiveSkillType type = (PassiveSkillManager.PassiveSkillType)CharaData.m_PtMaster.type;
			// Only a party skill of the unit-class type adds its class magnification.
			if( type == PassiveSkillManager.PassiveSkillType.ATTACK_ENHANCE_BY_UNITCLASS )
			{
				//		特定クラスなら倍率を加算.
				Num += PassiveSkillManager.CalcUnitClassAttackMagnification(type,ConvertServerToClient.ConvertStyleToClass(CharaData.m_PtMaster.style),CharaData);
			}
		}

		//		100分の1にして倍率に加算。
		Num += ClientData.m_ExtAttack.rate*0.01f;		
		
		return Num;
	}

	/// <summary>
	/// Returns a percent applied to each hit as damage * result / 100. The counter value replaces
	/// the base 100 rather than adding. Passives that return about 100 add only their excess; the
	/// max-life one is floored so it can't lower the total, the life-ratio one can. Example:
	/// enhance 130 and life ratio 90 give 100 + 30 - 10 = 120.
	/// </summary>
	public int GetDamageMagnification()
	{
		int TotalNum = 100;

		if ( Party.CounterFlg && CharaData.CounterAttackUp>0 )
		{
			// カウンター値設定。
			TotalNum = CharaData.CounterAttackUp;
		}

		// 最大体力による攻撃倍率パッシブ。
		int enhance = PassiveSkillManager.GetAttackMagnificationByMaxLife((GlobalDefines.PANEL_ACTION_CLASS)CharaData.ActClass);
		TotalNum += Mathf.Max(0, enhance - 100);
		
		// 体力の割合で得るダメージが上がるパッシブ。
		TotalNum += PassiveSkillManager.GetDamageUpByLifeRatio((GlobalDefines.PANEL_ACTION_CLASS)CharaData.ActClass) - 100;

		// スタイルごとの持続攻撃力上昇
		if ( Singleton<BattleManager>.Instance.m_RetentionPanelAttackUp != null &&
			Singleton<BattleManager>.Instance.m_RetentionPanelAttackUp.Length > CharaData.m_UnitMaster.style-1 )
		{
			// Style is 1-based here: style 1 reads index 0, and the length check above keeps the
			// index in range.
			TotalNum += Singleton<BattleManager>.Instance.m_RetentionPanelAttackUp[(int)CharaData.m_UnitMaster.style-1];
		}

		// 		パネル使用による攻撃力アップ。
		int lifeRatio = (int)(((float)Party.Life/(float)Party.MaxLife)*100);
		// lifeRatio is a truncated percent, e.g. Life 450 of 600 gives 75. Each qualifying skill
		// scales the running total after the additive terms, multiplying before dividing: 120 with
		// magni 150 gives 180.
		for ( int i=0; i<Party.m_PS_UsePanelAtkUpKey.Count; i++ )
		{
			int PS_ID = Party.m_PS_UsePanelAtkUpKey[i];
			int threshold = Party.GetNonOverlapParam_PartySkill( PS_ID, PassiveSkillManager.PassiveSkillParam.PS_Param_num_05 );
			if ( lifeRatio >= threshold )
			{
				int count = Party.GetNonOverlapParam_PartySkill( PS_ID, PassiveSkillManager.PassiveSkillParam.PS_Param_num_04 );
				if ( m_PlayerAttackCount <= count )
				{
					int magni = Party.GetNonOverlapParam_PartySkill( PS_ID, PassiveSkillManager.PassiveSkillParam.PS_Param_num_03 );
					TotalNum *= magni;
					TotalNum /= 100;
				}
			}
		}
		return TotalNum;
	}

	//		予想ダメージを数値のみ計算
	public int GetHopeDamage( Enemy enemy, BattleManager.ClassParam param, int ignoreCntLess, int ignoreCntMore )
	{
		// Preview of total damage over param.AttackCnt hits against enemy. Unlike ExecAttack it
		// leaves out GetAttackMagnification, critical rolls, random addition, counter and chase
		// bonuses and GetDamageMagnification, and subtracts defense once from the whole base
		// rather than per hit.
		int DamagePower = 0;
		int BasePower = 0;
		int SasPower = 0;
		int killernum = GetKillerNumber();
		int Attack_plus = 0;
		Attack_plus = CharaData.Attack;
		Attack_plus += GetAttackUpNum();
		// With Attack_plus 1000 and no killer bonus, 1000^0.95 is about 708; the sum is truncated
		// to int.
		BasePower = (int)(Mathf.Pow(Attack_plus,0.95f) + killernum);
		
		// Per-panel bonus times the stored attribute count, so an AttributeCnt of 0 adds nothing.
		int MoveNum = GlobalDefines.MoveAttributeScale + PassiveSkillManager.GetAttributePanelNum(
			CharaData.GetMainAttribute(true),CharaData.GetSubAttribute(true)) +
			(CharaData.m_UnitData.acceEquip != null ? CharaData.m_UnitData.acceEquip.attriPanelGradeUp : 0);
		MoveNum = CharaData.AttributeCnt * MoveNum;
		
		int weakAttr = 0;
		// CheckWeakness also sets BattleManager.WeakDelay when it returns true, so even this
		// preview changes that value.
		bool weak = CheckWeakness( enemy.Attribute, ref weakAttr );
		int SasBase =0;
		if ( weak )
		{
			//		武器に付随するウイークネスを追加.
			int sasData =0;
			if ( CharaData.m_UnitData.acceEquip != null )
			{
				sasData += CharaData.m_UnitData.acceEquip.weaknessEnhance;
			}

			sasData += (int)(GlobalDefines.BattleWeeknessScale4 + Party.AttackWeaknessUp + 
				PassiveSkillManager.GetWeakAttackBonus());
			// The weakness bonus grows with Attack_plus raised to a GlobalDefines exponent, times
			// the summed weakness percentages.
			SasBase = (int)(Mathf.Pow(
				Attack_plus,
				GlobalDefines.BattleWeeknessScale3) *sasData);
		}
		
		// 基本攻撃力の合計
		int BasePower_plus = BasePower+MoveNum+SasBase;
		
		// 敵の防御力を減算
		int PowerDiff = BasePower_plus - enemy.GetDefense( true );
		// A defense above the base total gives 0 rather than a negative value.
		if ( PowerDiff < 0 )
		{
			PowerDiff = 0;
		}
		
		// 連鎖攻撃増加。
		int attackMag = PassiveSkillManager.GetPlayerAndEnemyDamageUp_ChainSupport();
		// 特定2クラスの連鎖サポート
		attackMag += PassiveSkillManager.GetTwoClassAttackUp_ChainSupport(CharaData.ActClass);
		attackMag += PassiveSkillManager.GetChainSupport_AtkUpUsePanel();
		// Each hit's scale comes from BattleAttackCountScale at index i - ignoreCntLess, floored
		// at 0 and capped at 8, plus chain support as a percent, capped at 1.0. Example:
		// ignoreCntLess 2 and i 5 read index 3; a table value 0.6 with MulValue 25 gives 0.85.
		for(int i=0; i< param.AttackCnt; i++)
		{
			// 攻撃回数制限パッシブ。ignorecntlessが設定されている場合は、攻撃回数から
			// 減算して連鎖のボーナスを計算する

			int ignoreAttack = Mathf.Max(i - ignoreCntLess,0);

			int attackCntMagnification = 8;
			float attackCntMagnificationF = 0.0f;
			if( ignoreAttack >= COMBO_COUNT_SCALE_MAX )
			{
				ignoreAttack = COMBO_COUNT_SCALE_MAX;
			}
			attackCntMagnification=ignoreAttack;
			attackCntMagnificationF = GlobalDefines.BattleAttackCountScale[attackCntMagnification];

			// Chain support bonuses are percents: a total of 25 adds 0.25 to the hit's scale.
			int MulValue = PassiveSkillManager.GetChainSupportNum(CharaData.ActClass);
			MulValue += attackMag; // 連鎖サポーター
			MulValue += CharaData.NextChainSupport; //　次のターン＋
			// ウィークネス連鎖+
			if( weak )
			{
				MulValue += PassiveSkillManager.GetWeakAttackChainSupport();
			}

			// 装備の連鎖サポート
			if( CharaData.m_UnitData.acceEquip != null )
			{
				MulValue += CharaData.m_UnitData.acceEquip.GetChainSupport(CharaData.ActClass);
			}
			attackCntMagnificationF = attackCntMagnificationF + (float)MulValue * 0.01f;
			if( attackCntMagnificationF > 1.0f)
			{
				attackCntMagnificationF = 1.0f;
			}

			int finalDamage = (int)( PowerDiff * attackCntMagnificationF );
			int setDamage = finalDamage;

			// ダメージ無視回数。
			// 特定攻撃回数以下は、ダメージを与えない.
			if ( i < ignoreCntLess )
			{
				// Hits with index below ignoreCntLess count as zero damage.
				setDamage = 0;
			}
			// 特定攻撃回数以上はダメージを与えない。
			if ( ignoreCntMore >= 0 )
			{
				// A negative ignoreCntMore turns this off; otherwise hit number i+1 at or above it
				// counts as zero, so 3 keeps only the first two hits.
				if ( (i+1) >= ignoreCntMore )
				{
					setDamage = 0;
				}
			}

			DamagePower += setDamage;

		}
		return DamagePower;
	}

	/// <summary>
	/// Both effects play at this character's position moved 0.5 toward the camera so the stage
	/// doesn't hide them; either effect may be unassigned.
	/// </summary>
	public void PlayAttackEffect()
	{
		Vector3 pos = this.transform.position;

		// 手前に出さないとステージに遮られ非表示になる
		pos.z -= 0.5f;

		if(m_AttackEffect_1 != null)
		{
			m_AttackEffect_1.transform.position = pos;
			m_AttackEffect_1.Play();

			// 属性色を反映する
			ParticleSystem[] ParticleSystems = m_AttackEffect_1.GetComponentsInChildren<ParticleSystem>();
			// GetComponentsInChildren includes the root system, so every part of the effect gets
			// the attack color.
			foreach( ParticleSystem particle in ParticleSystems )
			{
				particle.startColor = AttackColor;
			}
		}

		if(m_AttackEffect_2 != null)
		{
			m_AttackEffect_2.transform.position = pos;
			m_AttackEffect_2.Play();
		}
	}

	/// <summary>
	/// Plays motion, sound and effect, computes the per-call values (attack power, critical rate,
	/// chain support, weakness), then for each hit rolls a critical, subtracts defense, applies the
	/// combo scale, a random addition, counter and chase bonuses, the ignore rules, the chase rate
	/// and GetDamageMagnification, and hands the hit to BattleManager. Afterwards it marks the
	/// attack, counts the turn, adds limit points and clears CriticalScale.
	/// </summary>
	public void ExecAttack( Enemy enemy, int AttackCnt, int ignoreCntLess, int ignoreCntMore )
	{

		BattleManager btlMane = Singleton<BattleManager>.Instance;
		PlayAnimation( MotionAssign.MotionLabel.ATTACK, MotionAssign.MotionLabel.WAIT);

		Singleton<SoundManager>.Instance.PlaySE(SoundManager.SEID.SEIDAttackSlash);

		AccessoryEquipment equip = CharaData.m_UnitData.acceEquip;

		int Attack = 0;
		float CorrectionPower = 0.0f;
		Attack = CharaData.Attack;
		Attack += GetAttackUpNum();
		// Example: Attack 1000 with a magnification of 0.2 gives a correction of 200 before the
		// attribute bonuses.
		CorrectionPower = Attack * GetAttackMagnification();

		// 属性キラーでプラス
		CorrectionPower += PassiveSkillManager.GetAttributeKillerNum( enemy.Attribute );

		// 装備の属性強化でプラス
		if ( equip != null )
		{
			CorrectionPower += equip.GetElementEnhance( enemy.Attribute );
		}

		// 属性パネル数による加算
		int MoveNum = GlobalDefines.MoveAttributeScale + 
			PassiveSkillManager.GetAttributePanelNum(
			CharaData.GetMainAttribute(true), CharaData.GetSubAttribute(true))+(equip != null ? equip.attriPanelGradeUp : 0);
		// Same attribute-panel bonus as GetHopeDamage: per-panel value times AttributeCnt.
		MoveNum = CharaData.AttributeCnt * MoveNum;
		
		int weakAttr = 0;
		// Weakness is decided once per attack and drives the bonus, chain support and effect
		// colors.
		bool weak = CheckWeakness( enemy.Attribute, ref weakAttr );
		int SasBase =0;
		if ( weak )
		{
			//		武器に付随するウイークネスを追加.
			int sasData =0;
			if ( equip != null )
			{
				sasData += equip.weaknessEnhance;
			}
			sasData += (int)(GlobalDefines.BattleWeeknessScale4 + Party.AttackWeaknessUp + 
				PassiveSkillManager.GetWeakAttackBonus());
			SasBase = (int)(Mathf.Pow(
				Attack,
				GlobalDefines.BattleWeeknessScale3)*sasData);
		}
		
		PlayAttackEffect();
		
		// A percent: level 80 gives 10 before the class rate and the bonuses below are added.
		float CriticalRate = CharaData.Level	/ 800f * 100;
		
		// スーパーアタックパッシブ
		int SuperAttackNum = PartySkillUtil.GetTotalNum_InQuest(
			PassiveSkillManager.PassiveSkillType.SUPER_ATTACK,
			PassiveSkillManager.PassiveSkillParam.PS_Param_num);
		
		int spatackgrad = 0;
		if ( equip != null )
		{
			spatackgrad = equip.spAttackGradeUp;
		}
		
		// Class base rate indexed by ActClass plus super-attack passives, limit bonus and
		// accessory grade; compared against a roll from 0 to 100, so 100 or more crits on every
		// hit.
		CriticalRate = CriticalRate + GlobalDefines.BattleCriticalHitRate[(int)CharaData.ActClass]
			+ SuperAttackNum + Singleton<PanelSkillManager>.Instance.m_LimitSuperAttackNum+spatackgrad;

		float	AttackPower = Mathf.Pow(Attack,0.95f) + CorrectionPower 
			+ ClientData.m_ExtAttack.fix;
		
		// Added after the critical doubling below, so the killer bonus is never doubled.
		int KillerNumber = GetKillerNumber();

		//連鎖力加算
		// 連鎖攻撃増加。
		int MulValue = PassiveSkillManager.GetChainSupportNum(CharaData.ActClass);
		MulValue += PassiveSkillManager.GetPlayerAndEnemyDamageUp_ChainSupport(); // 連鎖サポーター
		// 特定2クラスの連鎖サポーター
		MulValue += PassiveSkillManager.GetTwoClassAttackUp_ChainSupport(CharaData.ActClass);
		MulValue += CharaData.NextChainSupport; //　次のターン＋
		MulValue += PassiveSkillManager.GetChainSupport_AtkUpUsePanel();
		
		// ウィークネス連鎖+
		if( weak )
		{
			MulValue += PassiveSkillManager.GetWeakAttackChainSupport();
		}
		MulValue += PassiveSkillManager.GetChainSupport_ElmMixWeakAtk();

		// 装備の連鎖サポート
		if( equip != null )
		{
			MulValue += equip.GetChainSupport(CharaData.ActClass);
		}

		// Chain support percent as a factor: 30 becomes 0.3, added to every hit's table value.
		float MagValue = MulValue * 0.01f;

		//チェイス状態ならかかる補正を計算しておく
		float chaseMagRate = 0.0f;
		// When the chase flag is off this stays 0 and is not used; when on, it multiplies each
		// hit's damage directly.
		if(Party.ChaseSupportFlg)
		{
			chaseMagRate = PassiveSkillManager.GetChaseSupportNum();
		}

		Color colorB = Color.white;
		Color colorA = AttackColor;

		// ウイークネス時の色。
		if( weak )
		{
			// weakAttr is set only when the weakness came from equipment or an enemy-added weak
			// attribute; scan and plain attribute matchups leave 0 and use the generic weakness
			// color.
			if ( weakAttr > 0 )
			{
				colorB = GlobalDefines.GetWeakDamageAttrColor(weakAttr);
				colorA = GlobalDefines.GetWeakDamageAttrColor(weakAttr);
			}
			else
			{
				colorB = Enemy.GetColor_Weekness();
				colorA = Enemy.GetColor_Weekness();
			}
		}

		// The damage effect is set up once for all AttackCnt hits before the loop starts.
		Singleton<DamageEffectManager>.Instance.SetDamageEffect( m_DamageEffectId, AttackCnt, weak, colorA, colorB );

		for ( int i=0; i<AttackCnt; i++ )
		{
			int CriticalValue = 0;
			int Critical = 1;
			// Critical doubles AttackPower; the critical text is opened only when the skill panel
			// isn't already showing, so several crits show it once.
			if (CriticalRate > UnityEngine.Random.Range(0f, 100f) )
			{
				Critical = 2;
				if (!Singleton<BattleManager>.Instance.SkillPanel.Active)
					Singleton<BattleManager>.Instance.SkillPanel.Open(SkillPanel.UI_TEXT.CRITICAL);
			}
			CriticalValue = (int)(AttackPower * Critical + KillerNumber);

			// 攻撃力合計
			int TotalValue = CriticalValue + MoveNum+ SasBase;

			int totalValue_2 = TotalValue;
			// StrongStyle or a one-time ignore-defence panel skips defense; unlike GetHopeDamage,
			// defense is subtracted from each hit.
			if ( !CharaData.StrongStyle && !Singleton<PanelSkillManager>.Instance.ignoreDefenceOnce )
			{
				totalValue_2 -= enemy.GetDefense( true );
			}

			if ( totalValue_2 < 0 )
			{
				totalValue_2 = 0;
			}
			float attackCntMagnification = 0;

			if(CriticalScale > 0 && i == AttackCnt -1)
			{
				attackCntMagnification = CriticalScale;
			}
			else
			{
				// 攻撃回数制限パッシブ。ignorecntlessが設定されている場合は、攻撃回数から
				// 減算して連鎖のボーナスを計算する

				int ignoreAttack = Mathf.Max(i - ignoreCntLess,0);
				
				int attackCntMagnification01 = 8;
				if( ignoreAttack >= COMBO_COUNT_SCALE_MAX )
				{
					ignoreAttack = COMBO_COUNT_SCALE_MAX;
				}
				attackCntMagnification01=ignoreAttack;

				// Table value for the clamped hit index plus the chain factor, capped at 1 so a
				// hit never exceeds its post-defense total.
				attackCntMagnification = GlobalDefines.BattleAttackCountScale[attackCntMagnification01] + MagValue;

				if(attackCntMagnification > 1 )
				{ 
					attackCntMagnification = 1;
				}
			}

			int DPower = (int)( (float)totalValue_2 * attackCntMagnification);
			//		乱数による加算.
			int DPower01 = (int)(Attack*(Random.Range(0,10)*0.01f));
			int DPower02 = DPower + DPower01;
			// カウンター
			if(Party.CounterFlg)
			{
				// Counter additions apply on top of the scaled hit, while the party is in counter
				// state.
				DPower02 += PassiveSkillManager.GetAdditionDamageByCounter();
				// 装備によるカウンターダメージアップ
				if( equip != null && equip.IsEquipment(AccessoryType.COUNTER_DAMAGE_UP) )
				{
					DPower02 += equip.counterDamageEnhance;
				}
			}
			
			// チェイス時の追加ダメージ
			if(Party.ChaseEnhanceFlag && equip != null && equip.IsEquipment(AccessoryType.CHASE_DAMAGE_UP) )
			{
				// Chase damage from the accessory needs both the party's chase flag and that
				// accessory type.
				DPower02 += equip.chaseDamageEnhance;
			}

			// ダメージ無視回数。
			// 特定攻撃回数以下は、ダメージを与えない.
			if ( i < ignoreCntLess )
			{
				// The ignore rules run after the flat additions, so an ignored hit loses its
				// counter and chase bonuses as well.
				DPower02 = 0;
			}
			// 特定攻撃回数以上はダメージを与えない。
			if ( ignoreCntMore >= 0 )
			{
				if ( (i+1) >= ignoreCntMore )
				{
					DPower02 = 0;
				}
			}
			
			if(Party.ChaseSupportFlg)
			{
				// Chase rate applies after the ignore rules, so zeroed hits stay zero.
				DPower02 = (int)(DPower02 * chaseMagRate);
			}
			
			// Percent from GetDamageMagnification: 500 at 120 becomes 600, multiplied before
			// dividing.
			DPower02 = DPower02 * GetDamageMagnification()/100;
			btlMane.CreateTotalDamageUI();

			// ダメージ適用
			btlMane.AddDamageToEnemyByNormal( ref DPower02, m_DamageEffectId );
			// damageCount is raised only after this check, so the finish effect fires when the
			// enemy is dead and this hit is its last counted one.
			if( enemy.Life <= 0 && enemy.damageMaxCount -1 == enemy.damageCount )
			{
				// 最後の一撃なら終了演出
				btlMane.CreateFinishEffectUI();
			}
			
			// 終了演出の待ち時間カウント
			btlMane.AddFinishCount( GlobalDefines.BattleEffectDelay );

			enemy.damageCount++;
		}
		
		// 攻撃したフラグ処理
		Singleton<BattleManager>.Instance.m_BattleChallengeData.m_ChallengeData.Attack = true;
		
		// 攻撃ターン数をプラス
		CharaData.m_AttackTurnCount++;
		// Limit points are added once per ExecAttack, not per hit.
		CharaData.AddLimitPointByAttack();

		// クリティカル倍率をリセット
		CriticalScale = 0;
	}


	//		弱点判定.
	public bool CheckWeakness(int enemyAttribute, ref int weakAttr)
	{
		// Returns whether this character hits enemyAttribute as a weakness, trying in order: scan
		// or the once-only weak state, opposite main or sub attribute, the equipment appending the
		// countering attribute, enemy-added weak attributes for main then sub, then each attribute
		// the equipment appends; the first match wins. weakAttr is written only in the equipment
		// and enemy-added cases, and WeakDelay is set on every true result.
		PlayerUnitData.UnitAttribute attr = ConvertServerToClient.ConvertAttribute( enemyAttribute );
		// The bitwise | on bools evaluates both sides before combining them.
		bool weak = CharaData.EnemyScan|CharaData.CheckState(CharacterData.StateBit.WeakAttadckOnlyOnce);
		if ( weak )
		{
			Singleton<BattleManager>.Instance.WeakDelay = PassiveSkillManager.GetWeakDelay();
			return true;
		}
		else
		{
			weak = false;
		}
		PlayerUnitData.UnitAttribute col = CharaData.GetMainAttribute( true );
		PlayerUnitData.UnitAttribute colsub = CharaData.GetSubAttribute( true );

		// 装備で付与される弱点属性
		PlayerUnitData.UnitAttribute addAttr = PlayerUnitData.UnitAttribute.NONE;

		// Light and dark counter each other, as do fire and water; any other enemy attribute
		// leaves addAttr NONE and no matchup weakness.
		switch ( attr )
		{
			case PlayerUnitData.UnitAttribute.LIGHT:
				if ( col == PlayerUnitData.UnitAttribute.DARK || colsub == PlayerUnitData.UnitAttribute.DARK )
				{
					weak = true;				
				}
				addAttr = PlayerUnitData.UnitAttribute.DARK;
				break;
			case PlayerUnitData.UnitAttribute.DARK:
				if ( col == PlayerUnitData.UnitAttribute.LIGHT || colsub == PlayerUnitData.UnitAttribute.LIGHT)
				{
					weak = true;

				}
				addAttr = PlayerUnitData.UnitAttribute.LIGHT;
				break;
			case PlayerUnitData.UnitAttribute.FIRE:
				if ( col == PlayerUnitData.UnitAttribute.WATER || colsub == PlayerUnitData.UnitAttribute.WATER)
				{
					weak = true;
				}
				addAttr = PlayerUnitData.UnitAttribute.WATER;
				break;
			case PlayerUnitData.UnitAttribute.WATER:
				if ( col == PlayerUnitData.UnitAttribute.FIRE || colsub == PlayerUnitData.UnitAttribute.FIRE)
				{
					weak = true;
				}
				addAttr = PlayerUnitData.UnitAttribute.FIRE;
				break;
		}

		// もし属性だけでだめなら、装備品の属性を検証してみて.
		if ( !weak )
		{
			if ( CharaData.m_UnitData.acceEquip != null )
			{
				// For an enemy of FIRE this asks whether the accessory appends WATER, the
				// countering attribute chosen above.
				weak = CharaData.m_UnitData.acceEquip.IsAppendAttribute(addAttr);
				if ( weak )
				{
					weakAttr = ConvertClientToServer.ConvertAttribute(addAttr);
				}
			}
		}
		
		//		敵に追加された弱点属性.
		if ( !weak )
		{
			int att = ConvertClientToServer.ConvertAttribute(col);

			// Reads BattleManager's targetEnemy, not an enemy passed in, for attributes added to
			// it as weaknesses.
			weak = Singleton<BattleManager>.Instance.targetEnemy.IsAddWeakAttribute(att);

			if( weak )
			{ 
				weakAttr = att;
			}
		}
		
		if ( !weak )
		{
			if ( colsub != PlayerUnitData.UnitAttribute.NONE )
			{
				int att = ConvertClientToServer.ConvertAttribute(colsub);

				weak = Singleton<BattleManager>.Instance.targetEnemy.IsAddWeakAttribute(att);
				
				if( weak ) 
				{
					weakAttr = att;
				}
			}
		}
		
		if ( !weak )
		{
			if ( CharaData.m_UnitData.acceEquip != null )
			{
				AccessoryEquipment equip = CharaData.m_UnitData.acceEquip;
				// Walks the attribute values cast from 0 through 4, starting at NONE, and stops at
				// the first appended attribute the target enemy has been made weak to.
				for ( PlayerUnitData.UnitAttribute attrElement = PlayerUnitData.UnitAttribute.NONE; (int)attrElement < 5; attrElement++)
				{
					if ( equip.IsAppendAttribute(attrElement) )
					{
						int att = ConvertClientToServer.ConvertAttribute(attrElement);
						weak |= Singleton<BattleManager>.Instance.targetEnemy.IsAddWeakAttribute(att);
						if( weak )
						{
							weakAttr = att;
							break;
						}
					}
				}
			}
			
		}
		
		if ( weak )
		{
			Singleton<BattleManager>.Instance.WeakDelay = PassiveSkillManager.GetWeakDelay();
		}
		
		return weak;
	}
	
	
	/// <summary>
	/// For each motion index, loads the GameObject under MotionRoot and adds its clip to the
	/// controller's legacy Animation under AnimationName[i]. If the asset isn't a GameObject, the
	/// cast gives null and the clip access throws.
	/// </summary>
	public void InitMotion()
	{
		for ( int i = 0; i < Character.AnimationName.Length; i++ )
		{
			string animeName = MotionAssignUtil.GetUnitMotionName( CharaData.category, i);

			GameObject anime = AssetLoader.Load( MotionRoot + animeName ) as GameObject;

			AnimeControl.gameObject.animation.AddClip( anime.animation.clip, Character.AnimationName[i] );
		}
		
	}
	
	/// <summary>
	/// Tears down in order: unloads each named clip, clears and destroys the controller, drops the
	/// mesh and unloads CharaData, then removes this object's four transition clips and destroys
	/// the object. The component is unusable afterwards.
	/// </summary>
	public void UnLoad()
	{
		for ( int i = 0; i < Character.AnimationName.Length; i++ )
		{
			AnimeControl.UnLoad( Character.AnimationName[i] );
		}
		AnimeControl.animation.clip = null;
		Destroy( this.AnimeControl );
		this.AnimeControl = null;
		this.mesh = null;

		this.CharaData.UnLoad();
		this.CharaData = null;
		
		this.animation.RemoveClip( "toBattle" );
		this.animation.RemoveClip( "toMove" );
		this.animation.RemoveClip( "toBoss" );
		this.animation.RemoveClip( "toLast" );
		this.animation.clip = null;
		Destroy( this.gameObject );
	}
	
	/// <summary>
	/// A jumping character attacks 0 times. Otherwise it sums AttackCnt over the five panel classes
	/// it may attack with, then multiplies by MultiAttackNum when both are positive: 3 hits with a
	/// multiplier of 2 gives 6, and the multi-attack name is shown.
	/// </summary>
	public int GetAttackCount()
	{
		int AttackCount = 0;

		if( CharaData.IsJumpping() )
		{
			return AttackCount;
		}
		for( int  i = 0; i < 5 ; i++ )
		{
			if( CharaData.IsCanAttackClass((GlobalDefines.PANEL_ACTION_CLASS)i) )
			{
				AttackCount += Singleton<BattleManager>.Instance.classParam[i].AttackCnt;
			}
		}

		int multiAtkCnt = CharaData.MultiAttackNum;
		if ( AttackCount > 0 && multiAtkCnt > 0 )
		{
			AttackCount *= multiAtkCnt;
			if ( CharaData.m_MultiAttackName != null )
			{
				Singleton<BattleManager>.Instance.SkillPanel.Open(SkillPanel.UI_TEXT.SKILL_NAME_S,CharaData.m_MultiAttackName, true);
			}
		}
		return AttackCount;
	}

	// 属性カウントをクリアする.
	public void ClearAttribute()
	{
		CharaData.AttributeCnt = 0;
	}

	/// <summary>
	/// Raises the attribute count only if AtrType matches the main or sub attribute or is ALL, and
	/// only while below the party maximum, clamping to it: with a max of 5, count 4 plus 3 gives 5.
	/// Returns whether it changed.
	/// </summary>
	public bool FluctuationAttribute(PlayerUnitData.UnitAttribute AtrType, int num)
	{
		bool result = false;
		if( CharaData.GetMainAttribute(true)==AtrType || CharaData.GetSubAttribute(true)==AtrType || AtrType == PlayerUnitData.UnitAttribute.ALL)
		{
			if( CharaData.AttributeCnt < GlobalDefines.PartyMaxAttribute )
			{
				CharaData.AttributeCnt += num;
				
				if( CharaData.AttributeCnt > GlobalDefines.PartyMaxAttribute )
				{
					CharaData.AttributeCnt = GlobalDefines.PartyMaxAttribute;
				}
				
				result = true;
			}
		}
		return result;
	}

	/// <summary>
	/// Hides the mesh while the application is paused and shows it again on resume.
	/// </summary>
	private void OnApplicationPause(bool pauseStatus)
	{
		if(pauseStatus)
		{
			if(mesh != null)
			{
				mesh.renderer.enabled = false;
			}
		}
		else
		{
			if(mesh != null)
			{
				mesh.renderer.enabled = true;
			}
		}
	}

	public void SetVisible(bool flag)
	{
		if(mesh != null)
		{
			mesh.renderer.enabled = flag;
		}
	}

	/// <summary>
	/// Returns the character's party skill master only when its type equals type; otherwise, or
	/// with no data, null.
	/// </summary>
	public MasterDataRTD.PartySkillMaster GetPartySkillMaster( PassiveSkillManager.PassiveSkillType type )
	{
		if ( this.CharaData == null )	return null;
		if ( this.CharaData.m_PtMaster == null ) return null;
		if ( this.CharaData.m_PtMaster.type == (int)type ) return this.CharaData.m_PtMaster;
		else	return null;
	}

	// PT側の攻撃終了時。
	public void OnPartyAttackLast()
	{
		// Ends the once-only weak state, which CheckWeakness otherwise treats as an automatic
		// weakness.
		if ( this.CharaData == null )	return;
		this.CharaData.SetState(CharacterData.StateBit.WeakAttadckOnlyOnce,false);
	}

	// 選択したパネルから攻撃可能かチェック.
	public bool CheckCanAttack( GlobalDefines.PANEL_ACTION_CLASS[] panelArray, int selectedPanelNum )
	{
		// Only the first selectedPanelNum entries are checked; 0 gives false.
		bool	bCan = false;
		for ( int i=0; i<selectedPanelNum;i++){
			if ( this.CharaData.IsCanAttackClass( panelArray[i] ) )
			{
				bCan = true;
				break;
			}
		}
		return bCan;
	}

	public bool SetBadStatus_SealSkill(int effectiveTurn)
	{
		// An already sealed character is refused, so its remaining seal turns are not refreshed.
		if(this.CharaData.CheckState(CharacterData.StateBit.SealSkill))
			return false;

		this.CharaData.SetState(CharacterData.StateBit.SealSkill,true);
		this.CharaData.SetSealSkillEffectiveTurn(effectiveTurn);
		return true;
	}

	public void UpdateBadStatus(bool skipTurnCountDown)
	{
		// When skipped, the seal turn counter is left as it is for this turn.
		if(skipTurnCountDown)
			return;

		if(this.CharaData.CheckState(CharacterData.StateBit.SealSkill))
		{
			// Counts the seal down by one turn per call while the sealed state is set.
			this.CharaData.SetSealSkillEffectiveTurn(this.CharaData.GetSealSkillEffectiveTurn()-1);
		}
	}
};
