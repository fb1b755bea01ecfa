/*
 * Models one battle enemy: its stats, its model, its animations and fades, and its attack turn.
 * Init pulls the enemy's table row by ID, loads texture and motion clips, builds the attack logic
 * manager and the optional logic-group trigger, and resets the action count. LevelUpStatus then
 * rescales the stats by level. During battle, ExecAttack runs the logic manager's phases and then
 * AttackNormal, which computes and applies party damage. Update drives the colour fade and the
 * stay effect each frame, and drops the enemy once it falls behind the centre row. UnLoad returns
 * pooled pieces and releases clips, and must come after all other use.
 */
using System;
using UnityEngine;

// 敵クラス
public class Enemy : MonoBehaviour
{

	/// <summary>
	/// Patterns the attack logic manager is asked about through IsFindAttackPattern. FIRST_DEADLY,
	/// FIRST_CURSE and SEAL_SKILL are the ones IsFirstAttackPattern treats as a special first
	/// attack. MAX carries 15, which equals the number of patterns above it.
	/// </summary>
	public enum AttackPattern
	{
		NORMAL = 0,
		QUICK = 1,
		DELAY = 2,
		DOWN_SOUL = 3,
		POWUP_BY_LIFE = 4,
		FIRST_DEADLY = 5,
		FIRST_CURSE = 6,
		GUARD_COMBO_LESS = 7,
		INVISIBLE = 8,
		REFLECT = 9,
		GUARD_COMBO_MORE = 10,
		POISON_DOWN_SOUL = 11,
		SHUFFLE_DOWN_SOUL = 12,
		SEAL_SKILL = 13,
		PANEL_DIFFER_COUNTER = 14,
		MAX = 15
	}

	/// <summary>
	/// The names the battle and comment code give to EnemyData.ENEMY_TYPE values, which Type holds
	/// as an int. DeathCap and INSECT are the Death type (its start line and the Death-killer skill),
	/// GoldBox the treasure chest, DVGFIELD_* the mine, gold and nothing field panels. No type in
	/// that list is the run-past sentry (ARNOLD) or the tower (UNITTOWER); they take TEMP_0, the
	/// slot the list keeps unused, so no current enemy takes their branches.
	/// </summary>
	public enum EnemyType
	{
		DeathCap = (int)EnemyData.ENEMY_TYPE.DEATH,
		INSECT = (int)EnemyData.ENEMY_TYPE.DEATH,
		GoldBox = (int)EnemyData.ENEMY_TYPE.TREASURE,
		DVGFIELD_MINE = (int)EnemyData.ENEMY_TYPE.MINE,
		DVGFIELD_GOLD = (int)EnemyData.ENEMY_TYPE.GOLD,
		DVGFIELD_NONE = (int)EnemyData.ENEMY_TYPE.NOTHING,
		ARNOLD = (int)EnemyData.ENEMY_TYPE.TEMP_0,
		UNITTOWER = (int)EnemyData.ENEMY_TYPE.TEMP_0,
	}

	/// <summary>
	/// Bits of m_MiscFlag. Init clears them all. FinishAttackCommon clears FIRST_ACTION and
	/// SKIP_ATTACK after every attack. When SKIP_ATTACK is set, AttackNormal deals no damage.
	/// </summary>
	public enum MiscFlagBit
	{
		POWUP_EFFECT = 1 << 0,
		FIRST_ACTION = 1 << 1,
		SKIP_ATTACK = 1 << 2
	}

	// ユニット敵以外の敵のモーション割り当てIDの開始位置
	private const int ENEMY_MOTION_ASSIGN_BASE = 76;

	/// <summary>
	/// Bitmask of extra weak attributes, with one bit per attribute number, written by
	/// AddWeakAttribute and read by IsAddWeakAttribute.
	/// </summary>
	private int m_AddWeakAttribute = 0;
	public int addWeakAttribute
	{
		get { return m_AddWeakAttribute; }
		set { m_AddWeakAttribute = value; }
	}

	/// <summary>
	/// Extra actions from an element bind. FluctuateActionCntBySkill adds this to the remaining
	/// action count, and Init zeroes it.
	/// </summary>
	private int m_ActAddCntByElementBind = 0;
	public int actionAddCountByElementBind
	{
		get { return m_ActAddCntByElementBind; }
		set { m_ActAddCntByElementBind = value; }
	}
	/// <summary>
	/// Extra actions from a dragon bind, handled the same way as the element-bind count above.
	/// </summary>
	private int m_ActAddCntByDragonBind = 0;
	public int actionAddCountByDragonBind
	{
		get { return m_ActAddCntByDragonBind; }
		set { m_ActAddCntByDragonBind = value; }
	}

	[HideInInspector()]
	public int EnemyID;
	[HideInInspector()]
	public string Name = "Dragon";    // 名称
	public int Life;
	[HideInInspector()]
	public int MaxLife = 1000;    // 最大生命力
	/// <summary>
	/// Starts from the table in SetEnemyParameter and is rescaled by LevelUpStatus. Callers read it
	/// only through GetAttack and GetAttackOriginal, which add enhancements or not.
	/// </summary>
	[HideInInspector()]
	private	int Attack = 60;      // 攻撃力
	[HideInInspector()]
	private	int Defence = 30;      // 防御力
	[HideInInspector()]
	public int Attribute;   // 属性(16種のbit値を取る)
	/// <summary>
	/// Taken from the table's WaitCount. ResetActionCnt copies it into m_CurrentActionCnt, which is
	/// the counter that actually ticks down.
	/// </summary>
	[HideInInspector()]
	public int ActionCnt = 2;    // 行動力の差(何ターン後に行動するか)
	[HideInInspector()]
	public int Soul = 2;    // 速さ、魂値
	[HideInInspector()]
	public int CellIndexX;  // 場所
	[HideInInspector()]
	public int CellIndexY;
	/// <summary>
	/// Init sets this to 2. Update or Killed-style clearing sets it to 0 once the enemy leaves the
	/// field, and CanRelease needs it at 0.
	/// </summary>
	public int RefCount = 0;
	[HideInInspector()]
	public bool IsBoss;
	[HideInInspector()]
	public bool IsDeath;
	public int Type;
	[HideInInspector()]
	public int LifeBarLength;
	[HideInInspector()]
	public int Gold;
	[HideInInspector()]
	public int AttackEnhance = 0;
	[HideInInspector()]
	public int DefenceEnhance = 0;

	/// <summary>
	/// Remaining actions before this enemy acts. It never drops below 0 in DecrementActionCnt and
	/// is capped at GlobalDefines.TurnCountLimit when raised.
	/// </summary>
	private int m_CurrentActionCnt;

	// 色のフェード関係
	private float posAlpha = 1.0f;
	/// <summary>
	/// meshColor is the colour currently pushed to the materials. fadeColor is the target colour.
	/// fadeTime counts down to 0, and fadeTimeStart is the fade length used as the divisor in
	/// UpdateColor.
	/// </summary>
	private Color meshColor = new Color(1, 1, 1, 1);
	private Color fadeColor = new Color(1, 1, 1, 1);
	private float fadeTime = 0.0f;
	private float fadeTimeStart = 1.0f;
	//行動回数
	public int damageCount;
	public int damageMaxCount;

	[HideInInspector()]
	public bool KillFlg = false;

	public static string MotionRoot = "AnimationData/Motion/";
	// アニメーション名
	public static string[] AnimationName;	// InitMotionLabel() で設定する
	[SerializeField]
	public EnemyData m_EnemyData;

	/// <summary>
	/// PlayAnimation_Brightness swings CountScale by CountSpeed each call. It reverses once the
	/// value passes MaxColorScale or defaultColorScale.
	/// </summary>
	private float MaxColorScale = -0.3f;		// どこまで光るか
	private float defaultColorScale;	// 初期の光度
	private float CountScale;	// 数える数
	private float CountSpeed = 0.1f;		// 早さを測る
	private SkinnedMeshRenderer mesh = null; // モデルに張り付いてるテクスチャ取得用
	public AnimationController AnimeControl;
	public int mStatusDamage = 0;
	public int mStatusAttribute = 0;
	[SerializeField]
	private Material m_BookSymbole = null;
	public Transform m_TransGeneEffect = null;

	public bool mb_PlayDmgMotion = false;
	public bool IsDragonInjection = false;

	/// <summary>
	/// Main and sub particle systems for this enemy's attack, filled in Init from the table's
	/// AtkEffectID.
	/// </summary>
	private ParticleManager.EnemyAtkEffect m_AtkEffectInfo;

	[SerializeField]
	private ParticleSystem m_EnemyStayEffect = null;
	[SerializeField]
	private float m_EffectTimer = 0.0f;
	[SerializeField]
	private float m_EffectSpan_MIN = 1.0f;
	[SerializeField]
	private float m_EffectSpan_MAX = 2.0f;

	/// <summary>
	/// Holds the MiscFlagBit bits and is read and written only through CheckMiscFlagBit and
	/// SetMiscFlagBit.
	/// </summary>
	private int m_MiscFlag = 0;

	// 敵配置情報
	private MasterDataRTD.EnemyArrange m_EnemyArrange;

	/// <summary>
	/// 残行動回数
	/// </summary>
	public int currentActionCnt
	{
		get { return m_CurrentActionCnt; }
	}

	/// <summary>
	/// 敵配置情報を取得
	/// </summary>
	public MasterDataRTD.EnemyArrange GetEnemyArrange()
	{
		return m_EnemyArrange;
	}

	/// <summary>
	/// セットIDを取得（配置情報が無い場合は -1）
	/// </summary>
	public int GetSetID()
	{
		// A null arrange means the enemy was created without placement data, and callers get -1.
		return ( m_EnemyArrange == null ) ? -1 : m_EnemyArrange.set_id;
	}

	/// <summary>
	/// Init Awake
	/// </summary>
	private void Awake()
	{
		//プレハブに予めアタッチされているMotionを取得する
		m_animArray = gameObject.GetComponentsInChildren<Animation>();

		// m_animArray holds only the Animation components that exist at Awake, so one added later
		// in SetEnemyParameter is not toggled by SetEnableAnimation.
		InitMotionLabel(); //モーションラベル情報を初期化
	}

	/// <summary>
	/// 初期化モーションラベル内容（Awake() から呼ばれる）
	/// </summary>
	public void InitMotionLabel()
	{
		// Each entry is the MotionLabel enum name at that index, so AnimationName[(int)label] is
		// the clip key used for every AddClip and PlayAnimation.
		int labelNum = MotionAssignUtil.GetMotionLabelNum();
		AnimationName = new string[labelNum];

		for( int i = 0; i < labelNum; i++ ) {
			MotionAssign.MotionLabel animLabel = (MotionAssign.MotionLabel)i;
			AnimationName[i] = animLabel.ToString();
		}
	}

	/// <summary>
	/// 敵 レベルアップ
	/// </summary>
	public void LevelUpStatus()
	{
		// レベル指定
		int level = Singleton<LevelCellManager>.Instance.CurrentLevelCell.EnemyLevel;
		
		// A boss takes the first arrange entry's lv_max. When a boss-rush index is in range of
		// bossList, that boss's lv_max wins instead.
		if( IsBoss ){
			level = ClientData.m_EnemyArrange.enemies[0].lv_max;
			// ボスラッシュの時
			int index = SaveDataManager.m_GameRestore.m_BossRushIndex;
			if( 0 <= index && index < ClientData.m_EnemyArrange.bossList.Count ){
				level = ClientData.m_EnemyArrange.bossList[index].lv_max;
			}
		}

		// A Death enemy always takes the level of arrange entry 99, even over the boss rule above.
		if( IsDeath ){
			level = ClientData.m_EnemyArrange.enemies[99].lv_max;
		}

		// Each stat grows linearly by its Up percent per level above 1. For example, MaxLife 1000,
		// UpLife 10 and level 5 give 1000 × (4 × 0.1 + 1) = 1400.
		float LPr = this.m_EnemyData.MaxLife * ( (float)(level-1) * ( (float)this.m_EnemyData.UpLife * 0.01f ) + 1.0f);
		float Far = this.m_EnemyData.Attack * ( (float)(level-1) * ( (float)this.m_EnemyData.UpAttack * 0.01f ) + 1.0f);
		float Dfr = this.m_EnemyData.Defence * ( (float)(level-1) * ( (float)this.m_EnemyData.UpDefence * 0.01f ) + 1.0f);

		MaxLife = (int)LPr;
		// mb_LifeHalf is set by Open, so an enemy opened before this call starts at half of the
		// new MaxLife.
		if( mb_LifeHalf ){
			this.Life = MaxLife / 2;
		}else{
			this.Life = MaxLife;
		}
		Attack = (int)Far;
		Defence = (int)Dfr;

		// (level-1)/20 is integer division, so gold only steps up every 20 levels. Level 41 gives
		// 2 × Gold + Gold = 3 × Gold, and level 40 gives 2 × Gold.
		float Golr = (level-1) / 20 * this.m_EnemyData.Gold + this.m_EnemyData.Gold;
		this.Gold = (int)Golr;
	}

	/// <summary>
	/// 破棄呼ばれる 落とし穴回避用
	/// </summary>
	private void OnDestroy( )
	{
		// Attack logics are cleared first so none keep acting on a destroyed enemy.
		if( m_AttackLogicManager != null ) {
			m_AttackLogicManager.ClearAtkLogics();
		}

		// オブジェクト削除
		if( m_SymbolObj != null ) {
			// While the symbol's exit animation runs, it is reparented next to the level panel
			// manager. That way it outlives this object's destruction for one more second.
			if( m_SymbolObj.IsExitAnimating() ) {
				if( Singleton<LevelPanelManager>.Instance != null ) {
					m_SymbolObj.transform.parent = Singleton<LevelPanelManager>.Instance.transform.parent;
				}

				// 切り離して1秒後に削除する。
				Destroy( m_SymbolObj.gameObject, 1.0f );
			}
			else {
				Destroy( m_SymbolObj.gameObject );
			}
			m_SymbolObj = null;
		}

		// 敵配置情報をクリア
		m_EnemyArrange = null;
	
	}

	/// <summary>
	/// 敵 初期化
	/// </summary>
	public void Init( int enemyID, bool boss, MasterDataRTD.EnemyArrange enemyArrange )  {

		// Order matters here. SetEnemyParameter needs EnemyID and fills m_EnemyData, which the
		// effect lookup, SetupAttackLogic and the trigger all read afterwards.
		EnemyID = enemyID;
		// A non-zero RefCount keeps CanRelease false until Update clears the enemy off the field.
		this.RefCount = 2;
		IsBoss = boss;
		mesh = gameObject.GetComponentInChildren<SkinnedMeshRenderer>();

		m_EnemyArrange = enemyArrange;

		// 敵ID(RTD.LevelCell.EnemyID)をもとに敵情報をセット
		this.SetEnemyParameter();
		// Stair, moving-floor and wall prefabs keep their own depth. Every other model is scaled
		// in Z.
		if( !gameObject.name.Contains( "ms00_kaidan_iseki" ) && !gameObject.name.Contains("ms00_kaidan_tower")
			&& !gameObject.name.Contains("ms00_floor_move_l") && !gameObject.name.Contains("ms00_floor_move_r")
			&& !gameObject.name.Contains( "ms00_floor_move_s" ) && !gameObject.name.Contains("ms00_wall_01") ) {
			UnitFactory.SetupUnitModelScaleZ(gameObject, 10.0f);
		}


		//エフェクト情報を取得
		m_AtkEffectInfo = new ParticleManager.EnemyAtkEffect( 0, null, null );
		// A null main or sub entry after this lookup decides which effect path CharacterAnimation
		// and AttackNormal take.
		Singleton<ParticleManager>.Instance.GetEnemyEffectData( ( short )m_EnemyData.AtkEffectID, ref m_AtkEffectInfo );

		//現在のダメージをクリア
		m_PreDamage = 0;


		//Enemyのstayエフェクトを取得する
		foreach( ParticleSystem child in gameObject.transform.GetComponentsInChildren<ParticleSystem>() ) {
			// A serialized stay effect is kept as is. Otherwise the first child ParticleSystem
			// becomes the stay effect, with its first delay drawn between the span limits.
			if( m_EnemyStayEffect == null ) {
				m_EnemyStayEffect = child;
				m_EffectTimer = UnityEngine.Random.Range( m_EffectSpan_MIN, m_EffectSpan_MAX );
				break;
			}
		}

		// A fresh logic manager is built on every Init, so no state carries over from a previous
		// enemy on the same object.
		SetupAttackLogic();
		m_AttackLogicManager.ExtendedPhaseClear();

		m_MiscFlag = 0; // バトル情報

		m_ActAddCntByElementBind = 0;
		m_ActAddCntByDragonBind = 0;

		// Must come after SetEnemyParameter, since it copies ActionCnt from the table's WaitCount.
		ResetActionCnt();

		// The BATTLE_START trigger runs only when the enemy's logic group exists in the current
		// quest's level data.
		SetupAttackLogicTrigger();
		if( m_AttackLogicTrigger != null ) {
			m_AttackLogicTrigger.Execute( EnemyAttackLogicTrigger.eTriggerType.BATTLE_START, false );
		}
		
	}

	/// <summary>
	/// 敵のマップ上の位置をセット
	/// </summary>
	public void SetCell( int cellx, int celly )  {
		this.CellIndexX = cellx;
		this.CellIndexY = celly;
	}

	/// <summary>
	/// 敵 パラメータをセット
	/// </summary>
	private void SetEnemyParameter()
	{
		//クエストによって敵のステータスが変わるのでTableから取得する
		EnemyData enemyData = ClientData.GetEnemyData(EnemyID);
		Name = enemyData.Name;
		MaxLife = enemyData.MaxLife;
		Attack = enemyData.Attack;
		Defence = enemyData.Defence;
		Attribute = enemyData.Attribute;
		ActionCnt = enemyData.WaitCount;
		Life = MaxLife;
		Soul = enemyData.Soul;
		Type = enemyData.Type;
	
		LifeBarLength = enemyData.LengthUI;

		// 敵のテクスチャを読み込む
		if (enemyData.Tex != null && "0" != enemyData.Tex) {
			// A Tex of null or "0" means no texture swap. Otherwise the enemy's asset bundle is
			// tried first and the loose texture path is the fallback.
			AssetBundle assetBundle = Singleton<GameManager>.Instance.GetEnemyAssetBundle( enemyData.PrefabName );

			Texture2D loadTexture = null;
			if( assetBundle != null ) {
				loadTexture = assetBundle.Load(enemyData.Tex, typeof(Texture2D)) as Texture2D;
			}
			else {
				loadTexture = AssetLoader.Load(EnemyData.EnemyTexturePath + enemyData.Tex) as Texture2D;
			}
			
			if (null != loadTexture) {
				this.mesh.material.mainTexture = loadTexture;
				loadTexture = null;
			}
		}

		// Only unit enemies tint a BOOK_SYMBOL mesh. Finding one also switches the motion loop
		// below to the single wait clip.
		if(enemyData.IsUnitEnemy() == true){
			//本のシンボルだけ色に対応させて読み込む
			SkinnedMeshRenderer[] renderers = gameObject.GetComponentsInChildren<SkinnedMeshRenderer>();
			foreach (SkinnedMeshRenderer child in renderers) {
				if(child.gameObject.tag == "BOOK_SYMBOL")
				{
					int attr=enemyData.Attribute;
					m_BookSymbole = child.material;
					// Attributes here are 1-based, so attribute 1 reads BookSymbolColor[0].
					m_BookSymbole.SetColor("_Color", GlobalDefines.BookSymbolColor[attr-1]);

					break;
				}
			}
		}

		//エネミーレベルは外出し

		m_EnemyData = enemyData;
		// This is the table's base gold. LevelUpStatus later replaces it with the level-scaled
		// value.
		Gold = enemyData.Gold;


		AnimeControl = this.GetComponentInChildren<AnimationController>();

		// Loads one clip per motion label and registers it under that label's AnimationName key.
		for( int lp=0; lp < AnimationName.Length; lp++ ){
			if( enemyData.IsUnitEnemy() == true ){
				// Without a book symbol, the clip files come from the motion kind's assign ID.
				// With one, every label gets the same el_wait clip.
				if( m_BookSymbole == null ){
					//ユニット
					int id=EffectAssignUtil.GetMotionID(m_EnemyData.Motion_Kind);
					string fname=MotionAssignUtil.GetEnemyMotionName(id,lp);//enemy_kind:色,motion(attack,wait,win,damage)
					GameObject anim=AssetLoader.Load( MotionRoot + fname ) as GameObject;
					if( anim != null ){
						if( AnimeControl.gameObject.animation == null ){
							AnimeControl.gameObject.AddComponent<Animation>();
						}
						AnimeControl.gameObject.animation.AddClip( anim.animation.clip, AnimationName[lp] );
					}
				}else{
					//ユニット敵特殊
					string fname="el_wait";
					AnimationClip anim=AssetLoader.Load(GlobalDefines.DIR_ANIM_PATH+fname) as AnimationClip;
					if( AnimeControl.gameObject.animation == null ){
						AnimeControl.gameObject.AddComponent<Animation>();
					}
					AnimeControl.gameObject.animation.AddClip( anim , AnimationName[lp] );
				}
			}else{
				// && binds tighter than ||. Types 52 and 53 therefore return at label 0 with no
				// clips loaded. Non-boss enemies of any type but 16 return on reaching the ATTACK
				// label. Both skip the scale flip and the HavePlayerUnitMotion check below.
				if( IsBoss == false && enemyData.Type != 16 && lp == (int)MotionAssign.MotionLabel.ATTACK || enemyData.Type == 52 || enemyData.Type == 53 ){
					//ボス以外のダメージ	モンスターハウス以外の攻撃モーション
					//経験値の玉
					CharacterAnimation( MotionAssign.MotionLabel.WAIT );
					return;
				}

				// Non-unit motion assign IDs start at ENEMY_MOTION_ASSIGN_BASE. For example, Type
				// 5 uses assign ID 81.
				string fname=MotionAssignUtil.GetEnemyMotionName((MotionAssign.AssignID)(ENEMY_MOTION_ASSIGN_BASE+Type), lp);//enemy_kind:テクスチャ,Type(Enemy.json),MotionAssignID(勝利 待機)
				GameObject anim=AssetLoader.Load( MotionRoot + fname ) as GameObject;
				if( ( anim != null ) && ( AnimeControl != null ) ) {	//プレハブの場合使用できない
					AnimeControl.gameObject.animation.AddClip( anim.animation.clip, AnimationName[lp] );
				}
			}

		}

		// Only reached by bosses, type 16 and unit enemies, since other enemies already started
		// WAIT before returning above.
		CharacterAnimation( MotionAssign.MotionLabel.WAIT );

		//参照ダメの場合スケールをマイナスにする必要がある特殊ロジック
		if( enemyData.IsUnitEnemy() == false && HavePlayerUnitMotion() == true ){
			Vector3 objScale = this.gameObject.transform.localScale;
			objScale.x = objScale.x * -1.0f;
			objScale.z = 0.01f;
			this.gameObject.transform.localScale = objScale;
		}
	}

	/// <summary>
	/// Animationを設定する
	/// </summary>
	/// <param name="anime">Anime.</param>
	public void CharacterAnimation( MotionAssign.MotionLabel anime ) {
		// AnimeControl can be missing on prefabs without an AnimationController, so this overload
		// does nothing for them.
		if( AnimeControl != null ) {
			AnimeControl.PlayAnimation( AnimationName[ ( int )anime] );
		}
	}

	public void CharacterAnimation( MotionAssign.MotionLabel anime, MotionAssign.MotionLabel nextAnime )
	{
		// Attack effects are played here only for unit enemies and player-motion enemies.
		// AttackNormal plays them for all other enemies.
		if( anime == MotionAssign.MotionLabel.ATTACK ) {

			Vector3 effBasePos = Vector3.zero;

			// The main effect is placed just in front of the first party unit and recoloured by
			// the enemy's client-side attribute.
			if( m_EnemyData.IsUnitEnemy() || mb_UsePlayerMotion ) { // ユニット敵と特殊アニメ
				effBasePos = Party.PartyUnit[0].transform.position; //プレイヤユニットのおおよその場所
				effBasePos.z = effBasePos.z - 0.5f;
				if( m_AtkEffectInfo.m_Main != null ) {
					m_AtkEffectInfo.m_Main.transform.position = effBasePos;
					m_AtkEffectInfo.m_Main.Play();
					int attr = ( byte )ConvertServerToClient.ConvertAttribute( m_EnemyData.Attribute );
					foreach( ParticleSystem effPart in m_AtkEffectInfo.m_Main.gameObject.GetComponentsInChildren<ParticleSystem>() ) {
						effPart.startColor = GlobalDefines.EffectAttributeColor[ attr ];
					}
				}
				else if( m_AtkEffectInfo.m_Sub == null ) {
					// With no main or sub effect, a generic damage effect is sized by m_PreDamage,
					// the damage dealt by the previous AttackNormal.
					ParticleSystem eff = Singleton<ParticleManager>.Instance.GetDamageEffect( m_PreDamage );

					effBasePos = Singleton<UIManager>.Instance.WorldToUIWorld( new Vector3( -0.725f, 0.6f, 0f ) );
					eff.transform.position = effBasePos;

					eff.Play();
				}

				//サブエフェクトがめり込み防止の為に位置変更
				if( m_AtkEffectInfo.m_Sub != null ) {
					// The ef_fire_01 sub effect is pulled further toward the camera and slightly
					// down and left, so it does not sink into the unit.
					if( m_AtkEffectInfo.m_Sub.name == "ef_fire_01" ) {
						effBasePos = Party.PartyUnit[0].transform.position; //プレイヤユニットのおおよその場所
						effBasePos.z = effBasePos.z - 1.2f;
						effBasePos.x = effBasePos.x - 0.1f;
						effBasePos.y = effBasePos.y - 0.1f;
					}
					m_AtkEffectInfo.m_Sub.transform.position = effBasePos;
					m_AtkEffectInfo.m_Sub.Play();
				}
			}
		}

		// The second label is queued to play after the first, for example ATTACK then WAIT.
		AnimeControl.PlayAnimation( AnimationName[( int )anime], AnimationName[( int )nextAnime] );
	}

	/// <summary>
	/// 明滅させる
	/// </summary>
	public void PlayAnimation_Brightness() {
		// Called repeatedly. CountScale moves by 0.1 per call and overshoots a bound by one step
		// before CountSpeed flips sign.
		if (mesh.materials[0].HasProperty("ColorScale")) {
			mesh.materials[0].SetFloat("ColorScale", CountScale);
		}
		if (CountScale < MaxColorScale) {
			CountSpeed *= -1.0f;
		}
		if(CountScale > defaultColorScale) {
			CountSpeed *= -1.0f;
		}
		CountScale -= CountSpeed;
	}

	/// <summary>
	/// プレイヤの攻撃ダブル付与によるエフェクト変更を戻す
	/// </summary>
	public void ChangeNormalColor() {
		// Putting ColorScale back to 0 ends any flashing set by PlayAnimation_Brightness.
		if (mesh.materials[0].HasProperty("ColorScale")) {
			mesh.materials[0].SetFloat("ColorScale", 0.0f);
		}
	}

	/// <summary>
	/// フレームワーク Update
	/// </summary>
	private void Update() {
		// フェードの処理
		if( UpdatePositionAlpha() || this.fadeTime > 0.0f ) {
			// The fade runs while a fade timer is pending or while the level panel's position
			// alpha for this cell changed this frame.
			this.fadeTime-= Time.deltaTime;
			if( fadeTime < 0.0f) {
				fadeTime = 0.0f;
				// Animations are switched off only when a fade to zero alpha has finished, which
				// saves work on invisible enemies.
				if( fadeColor.a <= 0f ) {
					SetEnableAnimation( false );
				}
			}
			UpdateColor();
		}

		// Ordinary enemies are removed once their row is behind the panel's centre row. Types 20,
		// 21, 52 and 53 stay one row longer.
		this.damageCount = 0;

		if(IsBoss == false && IsDeath == false ){
			switch(Type){
			case 20:
			case 21:
			case 52:
			case 53:
				// Clearing both managers and zeroing RefCount lets CanRelease report true once any
				// fade ends.
				if(CellIndexY+1 < Singleton<LevelPanelManager>.Instance.GetCenterY()){
					Singleton<EnemyManager>.Instance.ClearCurrentEnemy(this);
					Singleton<LevelCellManager>.Instance.ClearEnemy(CellIndexX, CellIndexY);
					this.RefCount = 0;
				}
				break;
			default:
				if(CellIndexY < Singleton<LevelPanelManager>.Instance.GetCenterY()){
					Singleton<EnemyManager>.Instance.ClearCurrentEnemy(this);
					Singleton<LevelCellManager>.Instance.ClearEnemy(CellIndexX, CellIndexY);
					this.RefCount = 0;
				}
				break;
			}
		}

		// Keeps the attached effect transform glued to the enemy every frame.
		if( m_TransGeneEffect != null )
		{
			m_TransGeneEffect.transform.position = gameObject.transform.position;
		}


		//モンスターステイエフェクト
		if( m_EnemyStayEffect != null && AnimeControl != null ) {

			// The stay effect only plays during label 0's clip. It waits a random span between
			// plays and re-arms a fresh span once another clip takes over.
			if( AnimeControl.GetPlayingAnimName().Contains( AnimationName[0] ) ) {

				if( !m_EnemyStayEffect.isPlaying ) {

					if( m_EffectTimer < 0.0f ) {
						m_EnemyStayEffect.Play();
						m_EffectTimer = UnityEngine.Random.Range( m_EffectSpan_MIN, m_EffectSpan_MAX );
					}
					else {
						m_EffectTimer -= Time.deltaTime;
					}

				}
			}
			else {
				if(!m_EnemyStayEffect.isPlaying){
					m_EnemyStayEffect.Stop();
					m_EffectTimer = UnityEngine.Random.Range( m_EffectSpan_MIN, m_EffectSpan_MAX );
				}
			}
		}
	}

	/// <summary>
	/// ポジションアルファ更新.
	/// </summary>
	/// <returns>true = 更新した.</returns>
	private bool UpdatePositionAlpha() {
		// Returns true only on frames where the panel alpha for the current position changed.
		bool ret = false;
		float alpha = Singleton<LevelPanelManager>.Instance.GetPositionAlpha( this.transform.localPosition );
		if( posAlpha != alpha ) {
			posAlpha = alpha;
			ret = true;
		}
		return ret;
	}
	/// <summary>
	/// 色更新
	/// </summary>
	private void UpdateColor() {
		Color fadeColorWork = fadeColor;
		fadeColorWork.a *= posAlpha;

		// The lerp weight is fadeTime/fadeTimeStart. As fadeTime reaches 0 the weight hits 0, and
		// meshColor lands exactly on the position-scaled target colour.
		this.meshColor = Color.Lerp( fadeColorWork, this.meshColor, fadeTime / fadeTimeStart );
		bool vis = this.meshColor.a > 0.0f;

		// Types 52 and 53 draw through an ExpBall child, so only its alpha is set. All other types
		// tint every material on every renderer.
		switch(Type){
		case 52:
			if (m_ExpBall == null) {
				m_ExpBall = GetComponentInChildren<ExpBall>();
			}
			if (m_ExpBall != null) {
				m_ExpBall.SetAlpha(meshColor.a);
			}
			break;
		case 53:
			if (m_ExpBall == null) {
				m_ExpBall = GetComponentInChildren<ExpBall>();
			}
			if (m_ExpBall != null) {
				m_ExpBall.SetAlpha(meshColor.a);
			}
			break;
		default:
			// 切り替えて見る
			Renderer[] children = gameObject.GetComponentsInChildren<Renderer>();
			foreach (Renderer child in children) {
				int materialMax = child.materials.Length;	//ボーンごとに使用しているマテリアルチェック
				for( int i = 0; i < materialMax; i++ ) {
					Material material = child.materials[i];
					// Book symbols keep their attribute colour and only take the fade alpha.
					if( child.gameObject.tag == "BOOK_SYMBOL" ) {
						Color work = GlobalDefines.BookSymbolColor[this.m_EnemyData.Attribute - 1];
						work.a = this.meshColor.a;
						material.color = work;
					}
					else {
						material.color = this.meshColor;
					}
				}
				// Renderers are disabled at zero alpha, not just made transparent.
				child.enabled = vis;
			}
			break;
		}
	}

	/// <summary>
	/// 体力変動
	/// </summary>
	public void FluctuationLife( ref int damage )
	{
		// チュートリアル用のダメージ補正
		if( Singleton<TutorialManager>.Instance != null ){
			// In these two tutorial steps lethal damage is clamped to Life - 1. The clamped amount
			// flows back to the caller through ref.
			if( Singleton<TutorialManager>.Instance.getPhase == TutorialManager.TutorialEvent.NEW_TUTO_3_STEP_17
			|| Singleton<TutorialManager>.Instance.getPhase == TutorialManager.TutorialEvent.NEW_TUTO_4_STEP_10 ){
				if( damage >= Life ){
					damage = Life - 1;
				}
			}
		}
		// Life is floored at 0, so IsAlive turns false exactly when damage reaches the remaining
		// life.
		this.Life -= damage;

		if (this.Life <= 0) {
			this.Life = 0;
		}

	}

	/// <summary>
	/// 回復処理
	/// </summary>
	public void HealLife( int heal )
	{
		// Negative heals become 0, so the heal can never damage. The result is capped at MaxLife.
		if(heal <= 0){
			heal = 0;
		}
		// 回復
		this.Life = Mathf.Min( this.Life + heal, this.MaxLife );

		// 表示
		Vector3 worldPos = new Vector3();
		Singleton<BattleManager>.Instance.GetEnemyHealPos( out worldPos );

		// The counter shows the heal argument after the negative clamp.
		UIHealCounter counter = UICounterFactory.HealCreate( heal, worldPos );
		counter.SetColor( GlobalDefines.HealColor );

		// 数字のみのほうが時間短い分
		counter.TimeToLive += 0.3f;

		ParticleSystem effect = Singleton<ParticleManager>.Instance.healEffectEnemy; //エフェクトを取得する
		if( effect != null ) {
			effect.transform.position = worldPos;
			effect.Play();
		}
	}

	/// <summary>
	/// 攻撃
	/// </summary>
	public void ExecAttack()
	{
		this.ExecAttackPartyHeal = 0;

		//テスト
		if(EnemyID==30000){
			// An enemy with this ID runs the scripted command sequence, which skips
			// ExecBeforeAttack.
			ActionCommand();
			return;
		}
		// The before-attack phase must run first, because it sets AttackEnhance, which
		// GetAttack(true) adds during AttackNormal.
		this.ExecBeforeAttack();
		this.AttackNormal();
	}

	/// <summary>
	/// スーパー防御がどうかチェック
	/// </summary>
	public bool IsSuperDefence()
	{
		bool res = false;
		if( !ClientData.IsTutorialQuest() ){
			// The rate is a percentage. For example, a rate of 6 gives a 6% chance against a
			// uniform 0 to 1 roll.
			float rate = GetSuperDefenceRate() * 0.01f;
			// An active PerfectDefence state forces a guard. Tutorial quests never guard, even
			// with PerfectDefence.
			res = (UnityEngine.Random.Range(0f, 1f) < rate) || Party.CheckSkillState(Party.SkillStateBit.PerfectDefence);
		}
		return res;
	}

	/// <summary>
	/// スーパー防御発生率の取得
	/// </summary>
	/// <returns>発生率（0も0％を表す)</returns>
	public static float GetSuperDefenceRate()
	{
		// With no leading party unit, the rate is 0 and guarding relies on PerfectDefence alone.
		if( null == Party.PartyUnit[0] ) { return 0; }

		int sdf = PartySkillUtil.GetTotalNum_InQuest(PassiveSkillManager.PassiveSkillType.SUPER_DEFFENCE,
				PassiveSkillManager.PassiveSkillParam.PS_Param_num);
		sdf += Party.SuperDefenceSupport;
		sdf += PartySkillUtil.GetTotalNum_InQuest(PassiveSkillManager.PassiveSkillType.GodReflect,
				PassiveSkillManager.PassiveSkillParam.PS_Param_num);

		float rate = 0f;
		// The base rate rises as party life falls. For example, 200/1000 = 0.2 falls in the 10–25%
		// band and starts at 2.
		float hp = (float)Party.Life / (float)(Party.MaxLife);
		if( 0.5f <= hp )      {	// 50.00 <= x
			rate = 0f;
		}
		else if( 0.25f <= hp ){	// 25.00 <= x < 50.0
			rate = 1f;
		}
		else if( 0.1f <= hp ){	// 10.00 <= x < 25.0
			rate = 2f;
		}
		else {					// x < 10.00
			rate = 3f;
		}

		// Skill totals, the leading unit's class entry and the panel-master bonus add whole
		// percents. Accessories add in tenths.
		rate += sdf + GlobalDefines.SuperDefenceRate[(int)Party.PartyUnit[0].CharaData.ActClass];
		rate += PassiveSkillManager.GetMasterOfPanel();
		rate += AccessoryParty.GetSuperDefenceRate() * 0.1f;

		return rate;
	}

	public bool IsLifeGuard( float damage )
	{
		// Only a hit that would bring life to zero or below, taken while life is above 1, can
		// trigger Life Guard.
		if( damage >= Party.Life && Party.Life != 1 ){
			int lifeGuard = PassiveSkillManager.GetNonOverRapPartySkill (PassiveSkillManager.PassiveSkillType.LIFE_GUARD, PassiveSkillManager.PassiveSkillParam.PS_Param_num);
			// Either the percentage roll or the limit flag saves the party. Both end the limit
			// guard, and the caller then sets damage to Life - 1.
			if( UnityEngine.Random.Range(0,100) < lifeGuard || Singleton<PanelSkillManager>.Instance.m_LimitLifeGuardFlag ){
				Singleton<BattleManager>.Instance.SkillPanel.Open( SkillPanel.UI_TEXT.LIFE_GUARD_UI );
				Singleton<PanelSkillManager> .Instance .LimitLifeGuard_End () ;
				return true;
			}
		}
		return false;
	}

	public bool IsCounter()
	{
		int counter = CalcCounterRate();

		// Random.Range(0,100) yields 0..99, so a total rate of 100 or more always counters and 0
		// never does.
		return (UnityEngine.Random.Range(0,100) < counter);
	}

	private static int CalcCounterRate()
	{
		// Every counter source adds whole percentage points to a single total.
		int counter = PartySkillUtil.GetTotalNum_InQuest (PassiveSkillManager.PassiveSkillType.COUNTER,
			PassiveSkillManager.PassiveSkillParam.PS_Param_num);
		counter += PassiveSkillManager.GetMasterOfPanel ();
		counter += PassiveSkillManager.GetSoulDoubleCounter ();
		counter += PassiveSkillManager.GetSoulPower10 ();
		counter += AccessoryParty.GetCounterRate ();
		counter += PartySkillUtil.GetTotalNum_InQuest (PassiveSkillManager.PassiveSkillType.NEO_COUNTER,
			PassiveSkillManager.PassiveSkillParam.PS_Param_num);
		counter += PartySkillUtil.GetNonOverlapNum_InQuest (PassiveSkillManager.PassiveSkillType.COUNTER_AND_DAMAGE_DOWN,
			PassiveSkillManager.PassiveSkillParam.PS_Param_num);

		return counter;
	}

	/// <summary>
	/// 生存してる？
	/// </summary>
	public bool IsAlive()
	{
		return this.Life > 0;
	}

	/// <summary>
	/// 倒した
	/// </summary>
	public void Killed()
	{
		// Hide fades the body out over one second. Both managers drop this enemy right away.
		this.Life = 0;
		KillFlg = false;
		this.Hide();
		Singleton<EnemyManager>.Instance.ClearCurrentEnemy( this );	// 現在の敵一覧から削除
		Singleton<LevelCellManager>.Instance.ClearEnemy( this.CellIndexX, this.CellIndexY );	// レベルマップからも削除
	}

	private Animation[] m_animArray = null;
	/// <summary>
	/// アニメーション 有効／無効
	/// </summary>
	private void SetEnableAnimation( bool sw ) {
		// Only the Animation components collected in Awake are switched.
		if( m_animArray != null ) {
			int cnt = m_animArray.Length;
			for( int i = 0; i < cnt; i++ ) {
				Animation anim = m_animArray[i];
				anim.enabled = sw;
			}
		}
	}

	public EnemySymbolObject m_SymbolObj;
	[HideInInspector()]
	public int ExecAttackPartyHeal;
	/// <summary>
	/// Read by LevelUpStatus to start the enemy at half life.
	/// </summary>
	public bool mb_LifeHalf = false;
	private ExpBall				m_ExpBall = null;
	/// <summary>
	/// False after SetHidden. Show and Hide do nothing while it is false, and Open sets it back.
	/// </summary>
	private bool m_Open = true;
	/// <summary>
	/// 表示
	/// </summary>
	public void Open( bool b_hide = false ) {
		// Opening a hidden type 53 enemy takes an exp ball from the pool chosen by prefab name,
		// parents it here and returns without halving life. Every other call sets mb_LifeHalf.
		if( m_Open == false ) {
			m_Open = true;
			int type = m_EnemyData.Type;
			switch( type ) {
			case 52:
				break;
			case 53:	//経験値
			{
				// Only Exp_ball_01 and Exp_ball_03 have pools here.
				if( m_ExpBall == null ) {
					if(m_EnemyData.PrefabName == "Exp_ball_01"){
						m_ExpBall = Singleton< MapGimmickManager >.Instance.PopExpBall_L() ;
					}else if(m_EnemyData.PrefabName == "Exp_ball_03"){
						m_ExpBall = Singleton< MapGimmickManager >.Instance.PopExpBall_S() ;
					}
					m_ExpBall.transform.position = transform.position;
					m_ExpBall.transform.parent = transform;
				}
				m_ExpBall.Init();
				if(b_hide){
					m_ExpBall.StopActiveParticle();
				}
				return;
			}
			default:
				break;
			}
			mb_LifeHalf = true;
		}
		else {
			this.mb_LifeHalf = true;
		}
	}

	public ExpBall expBall
	{
		get { return m_ExpBall; }
	}

	/// <summary>
	/// 表示
	/// </summary>
	public void Show( bool force = false ) {
		// Unless forced, a visible symbol object keeps the body hidden. A hidden enemy never
		// shows.
		if( ( force == false && IsShowSymbolObject() ) || m_Open == false ) {
			return;
		}

		this.SetAlpha( 1.0f, 1.0f );
		this.SetEnableAnimation( true );
	}

	/// <summary>
	/// 非表示
	/// </summary>
	public void Hide()
	{
		// A hidden enemy stays at whatever alpha it already has.
		if( m_Open == false ) {
			return;
		}

		SetAlpha( 0.0f, 1.0f );
	}

	/// <summary>
	/// 色指定
	/// </summary>
	public void SetColor( Color color, float time )
	{
		this.fadeColor = color;
		this.fadeTime = time;
		// The 0.01 floor keeps the fadeTime/fadeTimeStart division in UpdateColor defined when the
		// fade time is 0.
		this.fadeTimeStart = Mathf.Max( 0.01f, time );
	}
	/// <summary>
	/// アルファ指定
	/// </summary>
	public void SetAlpha( float alpha, float time )
	{
		// Starting from the current colour means only alpha changes during the fade.
		this.fadeColor = this.meshColor;
		this.fadeColor.a = alpha;
		this.SetColor( this.fadeColor, time );
	}

	/// <summary>
	/// 解放してよい？
	/// </summary>
	public bool CanRelease() {
		// Release waits until nothing holds a reference and any fade has finished.
		return !(this.RefCount > 0 || this.fadeTime > 0.0f);
	}

	//魂値取得
	public void GetSoul()
	{
		// Soul-gain skill totals are added to the enemy's Soul, and the sum is passed negated to
		// FluctuationSoul. For example, Soul 2 plus 3 from skills gives FluctuationSoul(-5).
		int attrSoul = PartySkillUtil.GetTotalNum_InQuest(PassiveSkillManager.PassiveSkillType.SOUL_GRADEUP, PassiveSkillManager.PassiveSkillParam.PS_Param_num);
		attrSoul += PassiveSkillManager.GetAttributeSoulDrain();
		attrSoul += PassiveSkillManager.GetSoulByBattle_SoulDrainAndAttrUpSoul();

		int soul = this.Soul + attrSoul;
		// Type 16 adds treasure-soul bonuses and counts one treasure for challenge-mode data.
		if((int)this.Type == 16){ //エネミーのタイプが宝箱なら加算
			soul+= PartySkillUtil.GetTotalNum_InQuest(PassiveSkillManager.PassiveSkillType.GET_TREASURE_SOUL, PassiveSkillManager.PassiveSkillParam.PS_Param_num);
			soul+= AccessoryParty.GetTreasureSoul();
			
			// チャレンジモードデータ
			Singleton<BattleManager>.Instance.m_BattleChallengeData.m_ChallengeData.Add_TreasureCount(1);
			
		}
		Party.FluctuationSoul(-soul);

		//魂値表示
		UICounterFactory.SoulSubCreate(-soul,false);
	}

	/// <summary>
	/// 弱点色取得
	/// </summary>
	public static Color GetColor_Weekness()
	{
		// Uses the battle manager's current target, not this instance.
		return( GetColor_Weakness( Singleton<BattleManager>.Instance.targetEnemy.Attribute ) );
	}
	/// <summary>
	/// 弱点色を取得する
	/// </summary>
	/// <param name="attr"></param>
	/// <returns></returns>
	public static Color GetColor_Weakness( int attr )
	{
		// Attributes 2 to 5 read the effect colour table in reverse (2→4, 3→3, 4→2, 5→1).
		// Attribute 1 gets grey, and any other value gets entry 0.
		switch( attr ) {
		case 1:
			return ( new Color( 0.5f, 0.5f, 0.5f, 1.0f ) );
		//水
		case 2:
			return GlobalDefines.EffectAttributeColor[ 4 ];
		//風
		case 3:
			return GlobalDefines.EffectAttributeColor[ 3 ];
		//火
		case 4:
			return GlobalDefines.EffectAttributeColor[2];
		//土
		case 5:
			return GlobalDefines.EffectAttributeColor[1];
		default: 
			//光
			return GlobalDefines.EffectAttributeColor[0];
		}
	}

	public void UnLoad()
	{
		// A type 53 exp ball goes back to its pool, chosen by prefab name, with particles stopped.
		// It is reparented to the gimmick manager so destroying this enemy leaves the pooled ball
		// intact.
		if(this.Type == 53){
			if (m_ExpBall == null) {
				m_ExpBall = GetComponentInChildren<ExpBall>();
			}
			if (m_ExpBall != null) {
				if(this.m_EnemyData.PrefabName == "Exp_ball_01"){
					Singleton< MapGimmickManager >.Instance.PushExpBall_L( m_ExpBall );
				}else{
					Singleton< MapGimmickManager >.Instance.PushExpBall_S( m_ExpBall );
				}
				m_ExpBall.StopActiveParticle();
				m_ExpBall.transform.parent = Singleton< MapGimmickManager >.Instance.transform;
				m_ExpBall = null;
			}
		}
		for(int i = 0; i < AnimationName.Length; i++){
			// When DragonFlag is 0, only the first two labels are unloaded.
			if( m_EnemyData.DragonFlag == 0 && i == 2 ) {
				break;
			}

			if( AnimeControl != null ) {
				AnimeControl.UnLoad( AnimationName[i] );
			}
		}

		//めりこんで真っ白にならないための処置
		if(AnimeControl != null){
			// Clearing the default clip before destroying the controller keeps the model from
			// being drawn with a stale pose.
			AnimeControl.gameObject.animation.clip = null;
			Destroy( AnimeControl );
		}
		AnimeControl = null;


		// The enemy's own default clip is removed if registered, then cleared.
		if(this.animation != null) {
			if(this.animation.clip != null) {
				if(this.animation.GetClip(this.animation.clip.name)) {
					this.animation.RemoveClip(this.animation.clip);
				}
				this.animation.clip = null;
			}
		}

		// デフォルトマテリアル削除
		if( this.mesh != null ) {
			this.mesh.material.mainTexture = null;
			this.mesh = null;
		}
		// m_EnemyData is nulled, so every method that reads it must run before UnLoad.
		this.m_EnemyData = null;
	}

	/// <summary>
	/// 被ダメージのアニメ再生
	/// </summary>
	public void PlayDamageAnim()
	{
		// Only unit enemies play a hit reaction. WAIT is queued to follow it.
		if(m_EnemyData.IsUnitEnemy() == true ){
			AnimeControl.PlayAnimation( AnimationName[ (int)MotionAssign.MotionLabel.DAMAGE ] );
			AnimeControl.PlayAnimationQue( AnimationName[ ( int )MotionAssign.MotionLabel.WAIT ] );		//モンスターを待機状態に戻す
		}
	}
	/// <summary>
	/// アニメーションキューを指定する
	/// </summary>
	public void AnimationQue( MotionAssign.MotionLabel animType )
	{
		AnimeControl.PlayAnimationQue( AnimationName[ (int)animType ] );
	}
	/// <summary>
	/// ボス演出中で攻撃モーションを持つか
	/// </summary>
	public bool IsBossPerformance()
	{
		bool ret = false;

		if(m_EnemyData.IsUnitEnemy() == false ){
			// True only for a non-unit boss with an ATTACK clip. SetEnemyParameter loads that clip
			// for bosses but stops before it for other non-unit enemies.
			ret = ( IsBoss && AnimeControl.gameObject.animation.GetClip( Enemy.AnimationName[ (int)MotionAssign.MotionLabel.ATTACK ] ) != null );
		}

		return ret;
	}
	//オリジナルのステータス
	public int GetAttackOriginal()
	{
		return this.Attack;
	}

	/// <summary>
	/// 攻撃
	/// </summary>
	/// <param name="AddEnhance">Add enhance.</param>
	/// <returns>攻撃力を返す</returns>
	public int GetAttack( bool AddEnhance )
	{
		// Adds the party-wide enemy enhancement from the active skill manager to the level-scaled
		// Attack.
		int atk = Attack + Singleton<ActiveSkillManager>.Instance.enhancePartyEnemy_ENM;
		if( AddEnhance )
		{
			// With enhancement, attack never falls below 1. For example, 60 + 0 + AttackEnhance
			// -100 gives Max(-40, 1) = 1.
			int enh = Mathf.Max(atk + this.AttackEnhance, 1);
			return enh;
		}

		return atk;
	}
	/// <summary>
	/// 補正値を返す// bool addEnhance //GetAttack()で計算する
	/// </summary>
	public int GetAttackCorrection()
	{
		// The difference between the enhanced attack and the stored Attack.
		return ( GetAttack( true ) - GetAttackOriginal() );
	}

	public int GetDefense( bool AddEnhance )
	{
		if( AddEnhance )
		{
			// Enhanced defence is floored at 0, not 1.
			int enh = Mathf.Max(Defence + this.DefenceEnhance, 0);
			return enh;
		}

		return Defence;
	}

	//行動回数取得
	public int GetBaseActionCount()
	{
		return ActionCnt;
	}

	///------------------------------------------------------------
	public bool CheckMiscFlagBit( MiscFlagBit bit ) {
		return( ( this.m_MiscFlag & (int)bit ) != 0 );
	}

	///------------------------------------------------------------
	public void SetMiscFlagBit( MiscFlagBit bit, bool on ) {
		if( on ) {
			// Setting or clearing one bit leaves the other flags as they were.
			this.m_MiscFlag |= (int)bit;
		}
		else {
			this.m_MiscFlag &= ~(int)bit;
		}
	}

	///------------------------------------------------------------
	public void SetEndFirstAction() {
		this.SetMiscFlagBit( MiscFlagBit.FIRST_ACTION, false );
	}

	///------------------------------------------------------------
	public float GetPreDamage() {
		return m_PreDamage;
	}

	///------------------------------------------------------------
	public bool HavePlayerUnitMotion(){
		bool ret=false;

		int genericEnemyIDNum=ENEMY_MOTION_ASSIGN_BASE;//ユニット敵以外の敵の数。＊敵の数が増えたら足すこと
		// Reads the action assign ID of label 0 for this type, offset by the non-unit base.
		int enemyID=MotionAssignUtil.GetActionAssignID(Type+genericEnemyIDNum, 0);//現在の敵の固定モーションID

		// A match with any of the first ENEMY_MOTION_ASSIGN_BASE assign IDs means the enemy reuses
		// that motion set. mb_UsePlayerMotion then stays true.
		for( int type = 0; type < genericEnemyIDNum; type++ ) {
			int playerID=MotionAssignUtil.GetActionAssignID(type, 0);//プレイヤユニットの固定IDチェック
			if(enemyID==playerID){
				ret=true;
				mb_UsePlayerMotion=true;
				break;
			}
		}

		return ret;
	}

	///------------------------------------------------------
	public bool usePlayerMotion { get { return mb_UsePlayerMotion; } }

	///------------------------------------------------------
	// 残行動回数
	///------------------------------------------------------
	public bool IsRemainActionCnt()
	{
		// AddActionCnt and SetActionCnt cap this counter at TurnCountLimit, and DecrementActionCnt
		// floors it at 0.
		return ( m_CurrentActionCnt > 0 );
	}

	//残行動回数の初期化
	public void ResetActionCnt()
	{
		m_CurrentActionCnt = GetBaseActionCount();
	}
	
	//行動回数をスキル分を考慮して取得する
	public void FluctuateActionCntBySkill()
	{
		//デバフ分を行動回数から減らす
		AddActionCnt( m_ActAddCntByDragonBind );
		// Both bind counts are added on top of whatever remains. Only the upper cap in
		// AddActionCnt applies.
		AddActionCnt( m_ActAddCntByElementBind );
	}

	//行動回数の加算
	public void AddActionCnt( int value )
	{
		// The counter is capped at TurnCountLimit but has no floor, so a negative value can leave
		// it below 0.
		m_CurrentActionCnt += value;

		//エネミーのターンは非常に時間がかかるので上限を設ける
		if( m_CurrentActionCnt >= GlobalDefines.TurnCountLimit )
		{
			m_CurrentActionCnt = GlobalDefines.TurnCountLimit;
		}
	}

	//強制的に残行動回数を変えたいとき。
	public void SetActionCnt( int value )
	{
		// The same cap applies here, with no lower limit.
		m_CurrentActionCnt = value;

		//エネミーのターンは非常に時間がかかるので上限を設ける
		if( m_CurrentActionCnt >= GlobalDefines.TurnCountLimit )
		{
			m_CurrentActionCnt = GlobalDefines.TurnCountLimit;
		}
	}

	public void DecrementActionCnt()
	{
		// The counter is floored at 0, so an extra decrement at 0 changes nothing.
		m_CurrentActionCnt--;

		if( m_CurrentActionCnt < 0 )
		{
			m_CurrentActionCnt = 0;
		}
	}


	// ゴーレムなどのアプリが一瞬しか動かないのでフレームが飛び記憶モデルのバウンディングボックスが狂うため散らばる
	private void OnApplicationPause( bool pauseStatus )
	{
		// The skinned mesh renderer is hidden while the app is paused and shown again on resume.
		if( pauseStatus ) {
			if( this.mesh != null ) {
				this.mesh.renderer.enabled = false;
			}
		}
		else if( this.mesh != null ) {
			this.mesh.renderer.enabled = true;
		}
	}

	public void DefenceDown( int downRate )
	{
		// Lowers defence by a percentage of the current enhanced defence, so repeated calls
		// compound. For example, Defence 30 at 50% loses 15, then the next call loses 7.
		DefenceEnhance -= (int)(downRate * 0.01f * GetDefense( true ));
	}

	public void AddWeakAttribute( int attr )
	{
		// The attribute selects a bit, masked to 0..31. For example, attribute 3 sets bit value 8.
		m_AddWeakAttribute |= 1 << (attr & 31);
	}

	public bool IsAddWeakAttribute( int attr )
	{
		// The attribute here is not masked before shifting.
		return ((m_AddWeakAttribute & (1 << attr)) != 0);
	}

	public void AnimPause()
	{
		// Setting every clip state's speed to 0 freezes the pose without stopping the clips.
		// AnimRelease restores speed 1.
		foreach( AnimationState param in AnimeControl.gameObject.animation )
		{
			param.speed=0;
		}
	}
	
	public void AnimRelease()
	{
		foreach( AnimationState param in AnimeControl.gameObject.animation ) {
			param.speed=1;
		}
	}

	/// <summary>
	/// シンボルオブジェクトに変更する。
	/// </summary>
	public void ChangeSymbolObject() {
		// The body fades out quickly over 0.1 s while the symbol is switched on.
		SetAlpha( 0.0f, 0.1f );

		if( m_SymbolObj != null ) {
			m_SymbolObj.SetVisible( true );
		}
	}

	/// <summary>
	/// シンボルオブジェクトの退場アニメーションを開始する。
	/// </summary>
	public void StartSymbolExitAnimation() {
		if( m_SymbolObj != null ) {
			m_SymbolObj.StartExitAnimation();
		}
	}

	/// <summary>
	/// エネミーボディに戻す。
	/// </summary>
	public void ChangeEnemyBody() {
		Show( true );

		// Bosses and Death enemies just hide the symbol at once. Other enemies let it play its
		// exit animation.
		if( IsDeath || IsBoss ) {
			m_SymbolObj.SetVisible( false );
		}
		else if( m_SymbolObj != null && !m_SymbolObj.IsEnd() ) {
			m_SymbolObj.StartExitAnimation();
		}
	}

	/// <summary>
	/// シンボルオブジェクトを持っているか
	/// </summary>
	public bool HasSymbolObject() {
		return ( m_SymbolObj != null );
	}

	/// <summary>
	/// シンボルオブジェクトを持ち、かつ表示されているか。
	/// </summary>
	public bool IsShowSymbolObject() {
		if( m_SymbolObj != null && m_SymbolObj.IsVisible() ) {
			return true;
		}
		return false;
	}

	/// <summary>
	/// フィールドオブジェクトかどうか
	/// </summary>
	/// <returns></returns>
	public bool IsFieldObject() {
		bool ret = false;
		// Field-object types are a fixed list of Type values, checked by value.
		if( Type == 20 || Type == 21 || Type == 48 || Type == 49 || Type == 50 || Type == 52 || Type == 53 ) {
			ret = true;
		}
		return ret;
	}

	/// <summary>
	/// 非表示にする。
	/// </summary>
	public void SetHidden() {
		// Only Open sets m_Open back to true, and it also consumes the hidden state.
		m_Open = false;
	}

	public bool IsOpen() {
		return m_Open;
	}

	//----------------------------------------------------------------------
	// Enemy Attack Logic Function
	//----------------------------------------------------------------------
	private EnemyAttackLogicManager.AtkLogicManager m_AttackLogicManager;
	private EnemyAttackLogicTrigger m_AttackLogicTrigger;

	private float m_PreDamage;
	private float m_CurrentDamage;
	private bool mb_UsePlayerMotion;

	public EnemyAttackLogicManager.AtkLogicManager attackLogicManager
	{
		get { return m_AttackLogicManager; }
	}

	//空振り回数を取得
 	public int GetIgnorePartyAttackCountLess() {
 		// Without a logic manager, the enemy has no ignore count.
 		if( attackLogicManager == null ) {
 			return 0;
 		}
 		return attackLogicManager.GetIgnorePartyAttackCountLess();
 	}
 
 	public int GetIgnorePartyAttackCountMore() {
 		if( attackLogicManager == null ) {
 			return 0;
 		}
 		return attackLogicManager.GetIgnorePartyAttackCountMore();
 	}
	
	//初回の特殊攻撃を行うかどうか？
	public bool IsFirstAttackPattern() {
 		if( attackLogicManager == null ) {
 			return false;
 		}
		// Any of the three first-turn patterns found in the logic manager counts.
		if( attackLogicManager.IsFindAttackPattern(Enemy.AttackPattern.FIRST_DEADLY) ||
		    attackLogicManager.IsFindAttackPattern(Enemy.AttackPattern.FIRST_CURSE) ||
		    attackLogicManager.IsFindAttackPattern(Enemy.AttackPattern.SEAL_SKILL)){
			return true;
		}
		return false;
	}


	/// <summary>
	/// 敵の攻撃ロジック設定
	/// </summary>
	public void SetupAttackLogic() {
		m_AttackLogicManager = new EnemyAttackLogicManager.AtkLogicManager();

		// The master row supplies two logic slots, each with its own pattern and two parameters,
		// and both are registered.
		m_AttackLogicManager.AddAtkLogic( this, m_EnemyData.enemy_master.pat,
			m_EnemyData.enemy_master.p0, m_EnemyData.enemy_master.p1 );

		m_AttackLogicManager.AddAtkLogic( this, m_EnemyData.enemy_master.pat_01,
			m_EnemyData.enemy_master.p0_01, m_EnemyData.enemy_master.p1_01 );
	}

	private void SetupAttackLogicTrigger() {
		m_AttackLogicTrigger = null;

		// The trigger stays null for group ID 0 or for an ID missing from the quest's level data.
		uint logicGroupID = this.m_EnemyData.enemy_master.logic_group_id;
		if( logicGroupID == 0 ) {
			return; // logicGroupID が 0 は 無効
		}

		// ロジックグループを作成する
		string questKey = ClientData.LD_GetCurrentQuestID().ToString();
		// Logic groups live in the current quest's level data, not in the enemy row.
		MasterDataRTD.LevelDataMaster levelDataMaster = SaveDataManager.LoadLevelDataMasterDB( questKey );
		MasterDataRTD.LogicGroupData[] logicGroupDatas = levelDataMaster.logic_group_data;
		MasterDataRTD.LogicGroupData logicGroupData = null;

		int length = ( logicGroupDatas != null ) ? logicGroupDatas.Length : 0;
		for( int i = 0; i < length; i++ ) {
			if( logicGroupID == logicGroupDatas[i].logic_group_id ) {
				logicGroupData = logicGroupDatas[i];
				break;
			}
		}

		// ロジックグループ作成
		if( logicGroupData != null ) {
			// Setup binds the group to this enemy. Init then fires BATTLE_START, and
			// CheckAttackLogicTriggerLifeReduce fires LIFE_REDUCE.
			m_AttackLogicTrigger = new EnemyAttackLogicTrigger();
			m_AttackLogicTrigger.Setup( logicGroupData, this );
		}
	}

	// 次に使用する敵ロジックグループのインデックス復帰
	public void RestoreEnemyAttackLogicGroup( int index ) {
		if( m_AttackLogicTrigger == null ) {
			return;
		}
		// Restores which logic data entry the trigger uses next, the counterpart of
		// GetEnemyAttackLogicGroupIndex when resuming a battle.
		m_AttackLogicTrigger.Restore( index );
	}

	// 次に使用する敵ロジックグループのインデックスを取得する
	public int GetEnemyAttackLogicGroupIndex() {
		// Returns 0 when no trigger exists.
		return ( m_AttackLogicTrigger == null ) ? 0 : m_AttackLogicTrigger.GetLogicDataIndex();
	}

	// バトル開始時の処理.
	public void ExecOnBattleStart() {
		if( m_AttackLogicManager != null ) {
			// The false argument marks a fresh battle start, and ExecOnBattleRestore passes true
			// for a resumed battle.
			m_AttackLogicManager.ExecOnBattleStart( false );
		}
	}

	// バトルの再開処理.
	public void ExecOnBattleRestore() {
		if( m_AttackLogicManager != null ) {
			m_AttackLogicManager.ExecOnBattleStart( true );
		}

	}

	// 撤退(Continue)時の処理.
	public void ExecOnContinue() {
		if( m_AttackLogicManager != null ) {
			m_AttackLogicManager.ExecOnContinue();
			// After each logic phase, AttackEnhance is refreshed from the manager so GetAttack
			// reflects the logic's current boost.
			AttackEnhance = m_AttackLogicManager.GetAttackEnhances();
		}
	}

	// プレイヤーターン終了時の処理.
	public void ExecEndPlayerTurn() {
		if( m_AttackLogicManager != null ) {
			m_AttackLogicManager.ExecEndPlayerTurn();
		}
	}

	// カウントダウン完了時の処理.
	public void ExecOnWaitFinishCount() {
		if( m_AttackLogicManager != null ) {
			m_AttackLogicManager.ExecOnWaitFinishCount();
		}
	}

	//敵の攻撃時に敵の攻撃ロジックを処理する
	private void ExecBeforeAttack() {
		// Extended phases from the previous attack are cleared before the before-attack phase can
		// queue new ones.
		m_AttackLogicManager.ExtendedPhaseClear();//すべての拡張フェーズをクリアするマネージャー

		//攻撃ロジック処理
		if( m_AttackLogicManager != null ) {
			m_AttackLogicManager.ExecBeforeAttackPhase();
			AttackEnhance = m_AttackLogicManager.GetAttackEnhances();
		}
	}

	// 攻撃時に敵の攻撃ロジックを処理する
	public void ExecAttackPhaseLast()
	{
		// 攻撃ロジック処理
		if( m_AttackLogicManager != null ) {
			// Same refresh as the other phase hooks: run the phase, then copy the manager's attack
			// enhancement.
			m_AttackLogicManager.ExecAttackPhaseLast();
			AttackEnhance = m_AttackLogicManager.GetAttackEnhances();
		}
	}

	//拡張フェイズの攻撃ロジックを処理する
	public void ExecExtendedPhase()
	{
		// Runs whatever extended phases the before-attack phase queued. IsExistExtendedPhase
		// reports whether any exist.
		m_AttackLogicManager.ExecExtendedPhase();
	}

	public bool IsExistExtendedPhase()
	{
		return ( m_AttackLogicManager.IsExistExtendedPhase() );
	}

	//一ターンの最後のフェイズに攻撃ロジックを処理する
	public void ExecTurnLastPhase()
	{
		if( m_AttackLogicManager != null ) {
			// End-of-turn logic can also change the attack enhancement, so it is copied again
			// here.
			m_AttackLogicManager.ExecTurnLast();
			AttackEnhance = m_AttackLogicManager.GetAttackEnhances();
		}
	}

	//--------------------------------------------------------------
	// テストコード
	//--------------------------------------------------------------
	//パーティの攻撃もダメージも与えない場合の攻撃ロジック
	private string[] ActionName = { "AttackNormal", "AttackLastBoss" };
	/// <summary>
	/// Indexes into ActionName. The first call sends AttackLastBoss, then CommandCount resets to 1,
	/// so every later call sends AttackNormal.
	/// </summary>
	private int[] ActionNumbers = {1,0};
	public int CommandCount = 0;
	/// <summary>
	/// アクションコマンド
	/// </summary>
	public void ActionCommand()
	{
		// SendMessage finds the private attack method by name on this object.
		SendMessage(ActionName[ActionNumbers[CommandCount++]]);
		if (CommandCount >= ActionNumbers.Length) {
			CommandCount = 1;
		}
	}

	private void AttackLastBoss()
	{
		//ボス戦の最終攻撃はパーティーの体力を1にする
		m_CurrentDamage = Party.Life - 1;
		// Damage is Party.Life - 1, which always leaves the party at 1 life.
		Party.FluctuationLife((int)m_CurrentDamage, true, true);

		Singleton<SoundManager>.Instance.PlaySE(SoundManager.SEID.SEIDAttackFireBreath);

		Vector3 particlePos = Party.PartyUnit[0].transform.position; //プレイヤユニットのおおよその場所
		particlePos.z = particlePos.z - 1.2f;
		particlePos.x = particlePos.x - 0.3f;
		particlePos.y = particlePos.y + 0.35f;
		Singleton<ParticleManager>.Instance.CreateAutoDestroyParticle( EffectData.EffectID.DEATH_1, Singleton<UIManager>.Instance.WorldToUIWorld( particlePos ), false );

		
		if( m_EnemyData.IsUnitEnemy() == false ){
			Vector3 ps = new Vector3(-0.725f, 0.6f, 0f);
			ps = Singleton<UIManager>.Instance.WorldToUIWorld( ps );

			//ダメージ量で使わわれるエフェクトを変更
			if( Party.MaxLife * 0.3f < m_CurrentDamage ) {
				// The damage effect tier depends on the hit: over 30% of MaxLife uses DAMAGE3,
				// over 17% uses DAMAGE2, and anything else uses DAMAGE1.
				Singleton<ParticleManager>.Instance.CreateAutoDestroyParticle( EffectData.EffectID.DAMAGE3, ps, false );
			}
			else if( Party.MaxLife * 0.17f < m_CurrentDamage ) {
				Singleton<ParticleManager>.Instance.CreateAutoDestroyParticle( EffectData.EffectID.DAMAGE2, ps, false );
			}
			else {
				Singleton<ParticleManager>.Instance.CreateAutoDestroyParticle( EffectData.EffectID.DAMAGE1, ps, false );
			}
		}

		// パーティー攻撃ロジック.
		Party.Action act;
		// Units that are jumping skip the damage reaction.
		act = delegate( Character unit ) {
			if( !unit.CharaData.IsJumpping() ) {	//	攻撃と危険度表示のどちらも行っていないか
				unit.PlayAnimation( MotionAssign.MotionLabel.DAMAGE, MotionAssign.MotionLabel.WAIT );
			}
		};
		Party.ForEachUnit( act );

		Singleton<BattleManager>.Instance.PlayerDamage((int)m_CurrentDamage);
		this.FinishAttackCommon();
	}

	private void AttackNormal()
	{
		// A skipped attack still runs the common finish, so enhancement and flags are reset.
		if( this.CheckMiscFlagBit( MiscFlagBit.SKIP_ATTACK ) ) {
			FinishAttackCommon();
			return;
		}
			
		// The counter roll happens before damage, so the counter flag is set even if the hit is
		// later guarded.
		if(IsCounter())
		{
			Party.CounterFlg = true;
			PassiveSkillManager.OnCounterBeforeEnemyAttack();
		}

		//ダメージ計算
		bool bCorrect = false;
		// A logic manager that supplies special damage (bCorrect true) replaces the normal
		// formula. That damage is also exempt from PostProcessFinalDamage.
		if( m_AttackLogicManager != null ) {
			bCorrect = m_AttackLogicManager.ExecCalcSpecialAttackDamage( ref m_CurrentDamage );
		}

		if( !bCorrect ) {
			m_CurrentDamage = GetAttack( true );

			// The roll gives 85% to 110% of attack. For example, attack 100 yields 85 to 110.
			m_CurrentDamage = m_CurrentDamage + ( m_CurrentDamage * ( -0.15f + UnityEngine.Random.Range( 0.0f, 0.25f ) ) ); //ダメージの上下15-10%

			//遅延攻撃で攻撃力の増減があるときメッセージを流す
			if(AttackEnhance > 0){
				Singleton<CommentManager>.Instance.PlayMessage( CommentManager.Message_Name.EnemyLogic_DelayAttack );
			}

			// The attribute defence percentage is cut from the rolled damage. For example, 20% of
			// 100 removes 20.
			int attrDef = PassiveSkillManager.GetAttributeDefense(ConvertServerToClient.ConvertAttribute(Attribute));
			attrDef = (int)(attrDef * 0.01f * m_CurrentDamage);
			m_CurrentDamage -= attrDef;

			int dragonOption=0;
										
			//ドラゴンスレイヤーの効果判定
			if((m_EnemyData.DragonFlag==1)||(IsDragonInjection==true)){
				// Dragon-slayer defence applies to dragon-flagged enemies and to dragon-injected
				// ones.
				dragonOption=PassiveSkillManager.GetDragonSlayerDefence();					
			}
			//-----------------------------------------------
			int defUpParam = Party.DefenceUp + dragonOption + Singleton<ActiveSkillManager>.Instance.GetLimitDefenceUpNum();
            defUpParam += PassiveSkillManager.defenceUpByCounter;
			m_CurrentDamage = m_CurrentDamage - (int)(m_CurrentDamage * (defUpParam * 0.01f));

			//防御強化
			m_CurrentDamage = m_CurrentDamage - m_CurrentDamage * Singleton<PanelSkillManager>.Instance.GetDefencePreparationsNum() * 0.01f;
			// The defence-preparation reduction is used once and reset on every normal hit.
			Singleton<PanelSkillManager>.Instance.InitDefencePreparations();
		}
		// Any result below 1 becomes 0.
		if(m_CurrentDamage < 1){
			m_CurrentDamage = 0;
		} 

		bool GodReflect = false;
		// A guard zeroes damage, including special damage, since bCorrect is cleared and the
		// deadly message and post-processing are skipped.
		if (IsSuperDefence())
		{
			m_CurrentDamage = 0;

			bCorrect = false;

			Vector3 particlePos = Party.PartyUnit[0].transform.position; //プレイヤユニットのおおよその場所
			particlePos.z = particlePos.z - 1.2f;
			particlePos.x = particlePos.x + 0.1f;
			particlePos.y = particlePos.y + 0.35f;
		
			Singleton<ParticleManager>.Instance.CreateAutoDestroyParticle( EffectData.EffectID.GUARD_1, particlePos, false );
		
			Singleton<BattleManager>.Instance.GuardUI.SetActiveRecursively(true);
			Singleton<BattleManager>.Instance.GuardUI.animation.Play();
			Singleton<BattleManager>.Instance.SkillPanel.Open(SkillPanel.UI_TEXT.DEFENCE);

			// Guardian Heal passes negative damage, which heals by MaxLife, and
			// ExecAttackPartyHeal records the amount.
			if(PassiveSkillManager.FindPartySkill(PassiveSkillManager.PassiveSkillType.GUARDIAN_HEAL)){
				ExecAttackPartyHeal	+= Party.MaxLife;
				// The soul purge uses the skill's value as a negative soul change.
				Party.FluctuationLife(-Party.MaxLife, true, true);
				//演出発生
				Singleton<BattleManager>.Instance.SkillPanel.Open(SkillPanel.UI_TEXT.GUARDIAN_UI);
				//魂浄化
				int soulClear = PassiveSkillManager.GetNonOverRapPartySkill(PassiveSkillManager.PassiveSkillType.GUARDIAN_HEAL , PassiveSkillManager.PassiveSkillParam.PS_Param_num);
				if(soulClear > 0 ){
					Party.FluctuationSoul(-soulClear);
					UICounterFactory.SoulSubCreate(-soulClear,false);
					Singleton<BattleManager>.Instance.SkillPanel.Open(SkillPanel.UI_TEXT.SOUL_HUNT);
				}
			}

			// A forced god reflect is one-shot, so its state is cleared once used.
			if(Party.CheckSkillState(Party.SkillStateBit.Force_GodReflect) || PassiveSkillManager.FindPartySkill(PassiveSkillManager.PassiveSkillType.GodReflect)==true){
				Singleton<BattleManager>.Instance.GodReflect = true;
				Singleton<BattleManager>.Instance.SkillPanel.Open(SkillPanel.UI_TEXT.GOD_REFLECT_UI);
				Party.SetSkillState(Party.SkillStateBit.Force_GodReflect, false);
			}
		}
		else
		{
			//ダメージ吸収
			GodReflect=PassiveSkillManager.CheckRandomNonOverRapSkill( PassiveSkillManager.PassiveSkillType.DAMAGE_DRAIN );
			// Damage drain heals the party by the full enhanced attack and cancels the hit.
			if( GodReflect ) {
				ExecAttackPartyHeal += GetAttack( true );
				Party.FluctuationLife( -GetAttack( true ), true, true );
				m_CurrentDamage = 0;

				bCorrect = false;

				Singleton<BattleManager>.Instance.SkillPanel.Open( SkillPanel.UI_TEXT.DAMAGE_DRAIN_UI );
			}
		}

		// PerfectDefence lasts for one enemy attack, whether or not it was used.
		Party.SetSkillState( Party.SkillStateBit.PerfectDefence, false );

		// Runs after guard and drain, so skill scaling and Life Guard only see damage that still
		// lands.
		this.PostProcessFinalDamage( bCorrect );
		if( bCorrect ) {
			Singleton<CommentManager>.Instance.PlayDeadlyMessage();
		}

		//パーティの体力を減らす
		Party.FluctuationLife((int)m_CurrentDamage, true, true);

		Singleton<SoundManager>.Instance.PlaySE( SoundManager.SEID.SEIDAttackFireBreath );

		// No counter follows when the party has fallen or the hit was drained.
		if(Party.Life <= 0 || GodReflect)
		{
			Party.CounterFlg = false;
		}

		// Damage reactions and the challenge-mode damage flag happen only when damage actually
		// landed.
		if( m_CurrentDamage != 0 ) {
        	// パーティー攻撃ロジック.
            Party.Action act;
            act = delegate( Character unit ) {
                if( !unit.CharaData.IsJumpping() ) { //	攻撃と危険度表示のどちらも行っていないか
                	unit.PlayAnimation( MotionAssign.MotionLabel.DAMAGE, MotionAssign.MotionLabel.WAIT );
		        }
            };
			Party.ForEachUnit( act );

			Singleton<BattleManager>.Instance.m_BattleChallengeData.m_ChallengeData.Damage = true; //チャレンジモードへ送るためのデータ
		}

		//バイブレーションを作動　インフェルノ
		if( IsBoss&&ClientData.m_SelectedQuest.PT_NUM==6&&m_CurrentDamage>0){
			// Vibration only happens for a boss hit that lands when the selected quest's PT_NUM is
			// 6.
			Singleton<BattleManager>.Instance.StartVibration();
		}


		//パーティダメージ後の処理（反撃判定など）
		PostProcessAfterPartyDamage();

		ParticleSystem effect = null; //エフェクトを取得する
		Vector3 effectPosition = new Vector3(0, 0, 0); //エフェクトの場所

		// Covers the enemies whose effects CharacterAnimation does not play: non-unit enemies
		// without player motion.
		if( m_EnemyData.IsUnitEnemy() == false && mb_UsePlayerMotion == false )
		{
			if( m_AtkEffectInfo.m_Main != null ) {
				effect = m_AtkEffectInfo.m_Main;
				effectPosition = Party.PartyUnit[0].transform.position; //プレイヤユニットのおおよその場所
				int attr = ( byte )ConvertServerToClient.ConvertAttribute( m_EnemyData.Attribute );
				foreach( ParticleSystem effPart in effect.gameObject.GetComponentsInChildren<ParticleSystem>() ) {
					effPart.startColor = GlobalDefines.EffectAttributeColor[ attr ];
				}
			}
			else if( m_AtkEffectInfo.m_Sub == null ) {
				effectPosition = Singleton<UIManager>.Instance.WorldToUIWorld( new Vector3( -0.725f, 0.6f, 0f ) );
				effect = Singleton<ParticleManager>.Instance.GetDamageEffect( m_CurrentDamage );
			}

			if( effect != null ) {
				effect.transform.position = effectPosition;
				effect.Play();
			}

			//サブエフェクト
			if( m_AtkEffectInfo.m_Sub != null ) {
				effect = m_AtkEffectInfo.m_Sub;
				if( effect.name.Contains( "ef_fire_01" ) ) {
					Vector3 effectPosition2 = Party.PartyUnit[0].transform.position; //プレイヤユニットのおおよその場所
					effectPosition2.z = effectPosition2.z - 1.2f;
					effectPosition2.x = effectPosition2.x - 0.1f;
					effectPosition2.y = effectPosition2.y - 0.1f;
					effect.gameObject.transform.position = effectPosition2;
				}

				effect.Play();
			}
		}

		// Kept so the next CharacterAnimation can size its fallback damage effect.
		m_PreDamage = m_CurrentDamage;	//前回のダメージ

		Singleton<BattleManager>.Instance.PlayerDamage( ( int )m_CurrentDamage );

		FinishAttackCommon();
	}

	/// <summary>
	/// ダメージ計算後、最後に変更するパッシブスキルの適用。
	/// </summary>
	/// <param name="isDeadlyDmg">Is deadly dmg.</param>
	private void PostProcessFinalDamage( bool isDeadlyDmg ) {
		if( !isDeadlyDmg ) {
			if( PassiveSkillManager.FindPartySkill( PassiveSkillManager.PassiveSkillType.PLAYER_AND_ENEMY_DAMAGE_UP ) ) {
				// The skill scale is a percentage. For example, 120 turns 50 damage into 60.
				this.m_CurrentDamage = (this.m_CurrentDamage * PassiveSkillManager.GetPlayerAndEnemyDamageUp_EnemyDamageScale()) / 100f;
			}

			//ライフガード チップ使用時は演出フラグオンになっている
			if( this.IsLifeGuard( this.m_CurrentDamage ) ){
				// Life Guard leaves the party at exactly 1 life.
				this.m_CurrentDamage = Party.Life - 1;
			}

			// 全体ダメージ軽減と反撃.
			PassiveSkillManager.ReduceDamage_DamageReductionAndReflection( ref this.m_CurrentDamage );
		}
	}

	private void PostProcessAfterPartyDamage()
	{
		// Reflection is only rolled while the party is alive after the hit.
		if( 0 < Party.Life && PassiveSkillManager.FindPartySkill( PassiveSkillManager.PassiveSkillType.REFLECTION ) ) {
			int ref_ratio = PartySkillUtil.GetTotalNum_InQuest( PassiveSkillManager.PassiveSkillType.REFLECTION, PassiveSkillManager.PassiveSkillParam.PS_Param_num_01 );
			// The ratio is capped at 100, so the roll always succeeds at 100 or more.
			ref_ratio = Mathf.Min( ref_ratio, 100 );
			//0 ~ 99の乱数と比較する。100以上は100に抑える
			Party.ReflectionFlag = ( UnityEngine.Random.Range( 0, 100 ) < ref_ratio );

			if( Party.ReflectionFlag ) {
				Singleton<BattleManager>.Instance.SkillPanel.Open( SkillPanel.UI_TEXT.GOD_REFLECT_UI );
			}
		}

		//全体ダメージ軽減と反撃の初期化
		if( Party.Life <= 0 ) {
			// A fallen party resets the damage-reduction and reflection state.
			PassiveSkillManager.Init_DamageReductionAndReflection();
		}
	}

	private void FinishAttackCommon()
	{
		// A non-zero enhancement is one-attack only. It is cleared here and in the manager, and
		// the enemy UI is flagged to refresh.
		if( this.AttackEnhance != 0 ) {
			this.AttackEnhance = 0;
			Singleton<UIStatusManager>.Instance.CheckEnemyUI = true;
			this.attackLogicManager.ResetAttackEnhances();
		}
		// Both per-attack flags are cleared after every attack, including skipped ones.
		this.SetMiscFlagBit( MiscFlagBit.FIRST_ACTION, false );
		this.SetMiscFlagBit( MiscFlagBit.SKIP_ATTACK, false );
	}

	/// <summary>
	/// 体力が減った時のバトルトリガー.
	/// </summary>
	public void CheckAttackLogicTriggerLifeReduce() {
		if( m_AttackLogicTrigger == null ) {
			return;
		}

		// Enemies without a logic group ignore life changes.
		m_AttackLogicTrigger.Execute( EnemyAttackLogicTrigger.eTriggerType.LIFE_REDUCE, true );
	}
}
