/*
 * Keeps the table that maps each EffectID to an effect resource file name, plus a count per ID of
 * effects currently registered. Init selects the hard-coded effectFileName array as the reference
 * table and sizes the counter array to match. Load can then swap in comma-separated names from a
 * text resource and resize the counters, keeping the counts that already exist. GetEffectFileName
 * and the counter methods all index by an effect ID's integer value, so an EffectID member and the
 * name at the same position in the active table belong together. IncrementEffect and
 * DecrementEffect need the counter array to exist already, while GetEffectCount tolerates its
 * absence.
 */
using System;
using UnityEngine;



public static class EffectData
{
    /// <summary>
    /// No member has an explicit value, so values run 0, 1, 2 and so on in declaration order: HIT
    /// is 0 and RECOVERY is 1. Each value is an index into the name table and the counter array.
    /// Adding, removing or reordering a member therefore needs the same change at the same position
    /// in effectFileName, or every later ID resolves to the wrong file.
    /// </summary>
    public enum EffectID
    {
		HIT,
		RECOVERY,
		PANEL_PRESS,
		PANEL_RELEASE,
		PANEL_TOCHARACTER,
		LEVEL_WAY_START,
		LEVEL_WAY_PLACE,
		PANEL_RELEASE2,
		ICON_CHAR_ATTR_NUMBER,
		UI_SOUL_UP,
		LEVEL_ATTRIBUTE_STEP,
		ATTACK_MAGIC,
		ATTACK_BLADE,
		ATTACK_ARROW,
		ATTACK_SPEAR,
		RECOVERY_BAR,
		DAMAGE1,
		DAMAGE2,
		DAMAGE3,
		GAME_CLEAR,
		HANABI1,
		ATTACK_MAGIC2,
		ATTACK_BLADE2,
		ATTACK_ARROW2,
		ATTACK_SPEAR2,
		KILL_ENEMY,
		KILL_BOSS,
		COIN_GET,
		ATTACK_BOSS,
		THUNDER,
		GET1,
		SHINE1,
		UI_SHINE1,
		UI_SHINE2,
		UI_SOUL1,
		UI_SOUL2,
		GET2,
		SKILL,
		ATTACK_MAGIC3,
		GET3,
		GET4,
		GET5,
		GET6,
		GET7,
		DEATH_1,
		DRAIN_1,
		GUARD_1,
		ATTACK_BOSS2,
		ATTACK_MAGIC4,
		ATTACK_BLADE3,
		ATTACK_ARROW3,
		ATTACK_SPEAR3,
		HIT2,
		DECISIVE_DRAGON_FOUR_BOSS_ATK,
		ATTACK_SPEAR4,
		ATTACK_SPEAR5,
		SPECIAL_PANEL,
		ATTACK_SPEAR6,
		ATTACK_BLADE4,
		ORG_SOWRD,
		ORG_GUN,
		ATTACK_BLADE5,
		ATTACK_ARROW4,
		ATTACK_BLADE6,
		ATTACK_SPEAR7,
		ATTACK_ARROW5,
		ATTACK_MAGIC5,
		SKILL_DARK,
		SKILL_SPARK,
		SKILL_BOMB,
		ATTACK_MAGIC6,
		ATTACK_BLADE7,
		ATTACK_SPEAR8,

		// Battle/EffectData_enemy.txt
		ENEMY_ATK_TENTACLE_1,
		ENEMY_ATK_BEAM_1,
		ENEMY_ATK_ARROW_1,
		ENEMY_ATK_ARROW_2,
		ENEMY_ATK_ARROW_3,
		ENEMY_ATK_ARROW_4,
		ENEMY_ATK_BLADE_1,
		ENEMY_ATK_BLADE_2,
		ENEMY_ATK_BLADE_3,
		ENEMY_ATK_BLADE_4,
		ENEMY_ATK_BLADE_5,
		ENEMY_ATK_MAGIC_1,
		ENEMY_ATK_MAGIC_3,
		ENEMY_ATK_MAGIC_4,
		ENEMY_ATK_SPEAR_1,
		ENEMY_ATK_SPEAR_2,
		ENEMY_ATK_SPEAR_3,
		ENEMY_ATK_SPEAR_4,
		ENEMY_ATK_SPEAR_5,
		ENEMY_ATK_SPEAR_6,
		ENEMY_ATK_WALL_1,
		ENEMY_ATK_THUNDER_1,
		ENEMY_ATK_HURRICANE_1,
		ENEMY_ATK_METEO_1,
		ENEMY_ATK_ARROW_5,
		ENEMY_ATK_BLADE_6,
		ENEMY_ATK_SPEAR_7,
		ENEMY_ATK_ARROW_6,
		ENEMY_ATK_MAGIC_5,
		ENEMY_ATK_IMPACT_1,
		ENEMY_ATK_POISON_1,
		ENEMY_ATK_BLIZZARD_1,
		ENEMY_ATK_FLAME_1,
		ENEMY_ATK_BEAM_2,
		ENEMY_ATK_SPARKLE,
		ENEMY_ATK_METEO_2,
		ENEMY_ATK_BLADE_7,
		ENEMY_ATK_SPEAR_8,
		ENEMY_ATK_BLADE_8,
		ENEMY_ATK_ARROW_7,

		/// <summary>
		/// Numbering continues unbroken from the previous member. Blank lines and group comments
		/// inside the enum never change any value.
		/// </summary>
		ATTACK_BLADE8,
		ATTACK_ARROW_7,
		ATTACK_BLADE_9,
		ENEMY_ATK_BLADE_9,
		ENEMY_ATK_BREATH_2,
		ENEMY_ATK_BREATH_3,
		ENEMY_ATK_SPARKLE_2,

		// UI
		MAP_BIRD,
		MAP_SEA,
		MAP_OPEN,
		RESULT_LVUP,

		LIMIT_LV1,
		LIMIT_LV2,
		LIMIT_LV3,
		GET_EXP,

		// 槍
		ATK_SPEAR_9,
		ENEMY_ATK_SPEAR_9,
		// 弓
		ATTACK_ARROW_8,
		ENEMY_ATK_ARROW_8,
		ATTACK_ARROW_9,
		ENEMY_ATK_ARROW_9,
		ATTACK_ARROW_10,
		ENEMY_ATK_ARROW_10,
		// 剣
		ATTACK_BLADE_10,
		ENEMY_ATK_BLADE_10,
		// 魔法
		ATTACK_MAGIC_6,
		ENEMY_ATK_MAGIC_6,
		ATTACK_MAGIC_7,
		ENEMY_ATK_MAGIC_7,
		ATK_SPEAR_10,
		ENEMY_ATK_SPEAR_10,

		GAME_CLEAR_DVG,
		PANEL_OPEN_DVG,
		PANEL_ELEMENT_DVG,
		MAP_EVENT_TREASURE,
		PANEL_TRAP_DVG,
		MAP_EVENT_TOUCH,

		ENEMY_ATK_BEAM_3,
		ENEMY_ATK_BEAM_4,	// ためビーム

		YTR_LVUP,
		YTR_GET,

		// 雪山ステージ用 ref 2014/08/25  15:26:46
		ATK_ARROW_01_SNR,
		ATK_ARROW_02_SNR,
		ATK_BLADE_01_SNR,
		ATK_MAGIC_01_SNR,
		ATK_MAGIC_02_SNR,
		ATK_MAGIC_03_SNR,
		ATK_MAGIC_04_SNR,
		ATK_MAGIC_05_SNR,
		ATK_MAGIC_06_SNR,
		ATK_SPEAR_01_SNR,
		ATK_SPEAR_02_SNR,

		// ref 2014/09/17  14:27:49
		EVENT_GIMMICK_METEO,
		EVENT_GIMMICK_THUNDER,
		STAGE_GIMMICK_EXP_L_2,
		STAGE_GIMMICK_EXP_L_3,
		STAGE_GIMMICK_EXP_S_2,
		STAGE_GIMMICK_EXP_S_3,
		GET_EXPBALL,
		STAGE_GIMMICK_EXP_L_1,
		STAGE_GIMMICK_EXP_S_1,
		EVENT_GIMMICK_ICICLE,
		PANEL_GIMMICK_ICICLE,
        
		// 今後追加されるエフェクト一覧は、GDConsts.csの
		// この変動をさせる必要があります. (2014/05/01)
		MAX,
    }


    // エフェクト名は以下のリソースに書いておかないと呼び出せません //
    public static readonly string[]   effectFileName = {
			"ef_hit_01",					// HIT								0
			"ef_heal_01",					// RECOVERY
			"ef_panel_put",					// PANEL_PRESS_ON					2				
			"ef_panel_div",					// PANEL_PRESS_OFF
			"ef_panel_track",				// PANEL_MAGNET
			"Panel_effect_b",				// LEVEL_WAY_START	
			"Panel_effect_c",				// LEVEL_WAY_PLACE	
			"ef_panel_div_02",				// ef_panel_div_02	
			"ef_up_element",				// ICON_CHAR_ATTR_NUMBER	
			"ef_up_soul",					// UI_SOUL_UP		
			"ef_panel_element",				// LEVEL_ATTRIBUTE_STEP
			"ef_atk_magic_01",				//	ATTACK_MAGIC
			"ef_atk_blade_01",				//	ATTACK_BLADE
			"ef_atk_arrow_01",				//	ATTACK_ARROW
			"ef_atk_spear_01",				//	ATTACK_SPEAR
			
			// 2013/01/12 追加
			"ef_heal_bar",					//	RECOVERY_BAR
			"ef_damage_01",					//	DAMAGE1
			"ef_damage_02",					//	DAMAGE2
			"ef_damage_03",					//	DAMAGE3
			"ef_game_clear_01",				//	GAME_CLEAR
			"ef_hanabi_01",					//	HANABI1
			// 2013/02/01 追加
			"ef_atk_magic_02",				//	ATTACK_MAGIC2
			"ef_atk_blade_02",				//	ATTACK_BLADE2
			"ef_atk_arrow_02",				//	ATTACK_ARROW2
			"ef_atk_spear_02",				//	ATTACK_SPEAR2

			"ef_kill_enemy",				//	KILL_ENEMY
			"ef_kill_boss",					//	KILL_BOSS
			"ef_coin_01",					//	COIN_GET
			"ef_fire_01",					//	ATTACK_BOSS
			"ef_thunder_01",				//	THUNDER

			"ef_get_01",					//	GET1
			"ef_shine_01",					//	SHINE1
			// 2013/05/16 追加
			"ef_ui_shine_01",				//	UI_SHINE1
			"ef_ui_shine_02",				//	UI_SHINE2
			"ef_ui_soul_01",				//	UI_SOUL1
			"ef_ui_soul_02",				//	UI_SOUL2
			
			// 2013/06/06 追加
			"ef_get_02",					//	GET2
			"ef_skill",						//	SKILL
			"ef_atk_magic_03",				//	ATTACK_MAGIC3
			"ef_get_03",					//	GET3
			"ef_get_04",					//	GET4
			"ef_get_05",					//	GET5
			"ef_get_06",					//	GET6
			"ef_get_07",					//	GET7

			// 2013/07/31 追加
			"ef_death_01",					//	DEATH_1			0
			"ef_drain_01",					//	DRAIN_1			1
			"ef_guard_01",					//	GUARD_1			2
			"ef_thunder_02",				//	ATTACK_BOSS2	3
			"ef_atk_magic_04",				//	ATTACK_MAGIC4	4
			"ef_atk_blade_03",				//	ATTACK_BLADE3	5
			"ef_atk_arrow_03",				//	ATTACK_ARROW3	6
			"ef_atk_spear_03",				//	ATTACK_SPEAR3	7
			"ef_hit_02",					//	HIT2			8
			"ef_damage_04",					//	DAMAGE_4		9
			"ef_atk_spear_04",				//	ATTACK_SPEAR4	10
			"ef_atk_spear_05",				//	ATTACK_SPEAR5	11
			"ef_panel_skill_01",			//	SPECIAL_PANEL	12
			"ef_atk_spear_06",				//	ATTACK_SPEAR6	13
			"ef_atk_blade_04",				//	ATTACK_BLADE4	14
			"ef_atk_blade_02",				//	ORG_SWORD		15
			"ef_atk_arrow_04",				//	ORG_GUN			16
			"ef_atk_blade_05",				//	ATTACK_BLADE5	17
			"ef_atk_arrow_05",				//	ATTACK_ARROW4	18
			"ef_atk_blade_06",				//	ATTACK_BLADE6	19
			"ef_atk_spear_07",				//	ATTACK_SPEAR7	20
			"ef_atk_arrow_06",				//	ATTACK_ARROW5	21
			"ef_atk_magic_05",				//	ATTACK_MAGIC5	22
			"ef_btl_dark_01",				//	SKILL_DARK		23
			"ef_btl_spark",					//	SKILL_SPARK		24
			"ef_btl_bomb",					//	SKILL_BOMB		25
			"ef_atk_magic_03",				//	ATTACK_MAGIC6	26
			"ef_atk_blade_07",				//	ATTACK_BLADE7	27
			"ef_atk_spear_08",				//	ATTACK_SPEAR8	28

			// エネミー攻撃
			"ef_tentacle_01",				//	ENEMY_ATK_TENTACLE_1
			"ef_beam_01",					//	ENEMY_ATK_BEAM_1
			// 弓
			"ef_atk_arrow_01_ms",			//	ENEMY_ATK_ARROW_1
			"ef_atk_arrow_02_ms",			//	ENEMY_ATK_ARROW_2
			"ef_atk_arrow_03_ms",			//	ENEMY_ATK_ARROW_3
			"ef_atk_arrow_04_ms",			//	ENEMY_ATK_ARROW_4
			// 剣
			"ef_atk_blade_01_ms",			//	ENEMY_ATK_BLADE_1
			"ef_atk_blade_02_ms",			//	ENEMY_ATK_BLADE_2
			"ef_atk_blade_03_ms",			//	ENEMY_ATK_BLADE_3
			"ef_atk_blade_04_ms",			//	ENEMY_ATK_BLADE_4
			"ef_atk_blade_05_ms",			//	ENEMY_ATK_BLADE_5
			// 魔法
			"ef_atk_magic_01_ms",			//	ENEMY_ATK_MAGIC_1
			"ef_atk_magic_03_ms",			//	ENEMY_ATK_MAGIC_3
			"ef_atk_magic_04_ms",			//	ENEMY_ATK_MAGIC_4
			// 槍
			"ef_atk_spear_01_ms",			//	ENEMY_ATK_SPEAR_1
			"ef_atk_spear_02_ms",			//	ENEMY_ATK_SPEAR_2
			"ef_atk_spear_03_ms",			//	ENEMY_ATK_SPEAR_3
			"ef_atk_spear_04_ms",			//	ENEMY_ATK_SPEAR_4
			"ef_atk_spear_05_ms",			//	ENEMY_ATK_SPEAR_5
			"ef_atk_spear_06_ms",			//	ENEMY_ATK_SPEAR_6

			// 最終期Attack
			"ef_wall_01",					//	ENEMY_ATK_WALL_1
			"ef_btl_thunder_01",			//	ENEMY_ATK_THUNDER_1
			"ef_btl_hurricane_01",			//	ENEMY_ATK_HURRICANE_1
			"ef_btl_meteo_01",				//	ENEMY_ATK_METEO_1
			"ef_atk_arrow_05_ms",			//	ENEMY_ATK_ARROW_5
			"ef_atk_blade_06_ms",			//	ENEMY_ATK_BLADE_6
			"ef_atk_spear_07_ms",			//	ENEMY_ATK_SPEAR_7
			"ef_atk_arrow_06_ms",			//	ENEMY_ATK_ARROW_6
			"ef_atk_magic_05_ms",			//	ENEMY_ATK_MAGIC_5
			//追加
			"ef_btl_impact_01",				//	ENEMY_ATK_IMPACT_1
			"ef_btl_breath_dark",			//	ENEMY_ATK_POISON_1
			"ef_btl_blizzard",				//	ENEMY_ATK_BLIZZARD_1
			"ef_fire_02",					//	ENEMY_ATK_FLAME_1
			"ef_beam_02",					//	ENEMY_ATK_BEAM_2
			"ef_btl_sparkle",				//	ENEMY_ATK_SPARKLE
			"ef_btl_meteo_02",				//	ENEMY_ATK_METEO_2
			"ef_btl_blade_07_ms",			//	ENEMY_ATK_BLADE_7
			"ef_atk_spear_08_ms",			//	ENEMY_ATK_SPEAR_8
			"ef_atk_blade_08_ms",			//	ENEMY_ATK_BLADE_8
			"ef_atk_arrow_07_ms",			//	ENEMY_ATK_ARROW_7

			// 追加 2014/03/14 オネェ神
			"ef_atk_blade_08",				//	ATTACK_BLADE_8
			"ef_atk_arrow_07",				//	ATTACK_ARROW_7
			"ef_atk_blade_09",				//	ATTACK_BLADE_9
			"ef_atk_blade_09_ms",			//	ENEMY_ATK_BLADE_9
			"ef_btl_breath_02",				//	ENEMY_ATK_BREATH_2
			"ef_btl_breath_03",				//	ENEMY_ATK_BREATH_3
			"ef_btl_sparkle_02",			//	ENEMY_ATK_SPARKLE_2

			// UI
			"ef_ui_map_bird",				// MAP_BIRD
			"ef_ui_map_seawave",			// MAP_SEA
			"ef_ui_map_open",				// MAP_OPEN
			"ef_ui_result_lvup",			// RESULT_LVUP

			"ef_ui_limit_lv1",				// LIMIT_LV1
			"ef_ui_limit_lv2",				// LIMIT_LV2
			"ef_ui_limit_lv3",				// LIMIT_LV3
			"ef_ui_get_exp",				// GET_EXP

			// 槍
			"ef_atk_spear_09",
			"ef_atk_spear_09_ms",
			// 弓
			"ef_atk_arrow_08",
			"ef_atk_arrow_08_ms",
			"ef_atk_arrow_09",
			"ef_atk_arrow_09_ms",
			"ef_atk_arrow_10",
			"ef_atk_arrow_10_ms",
			// 剣
			"ef_atk_blade_10",
			"ef_atk_blade_10_ms",
			// 魔法
			"ef_atk_magic_06",
			"ef_atk_magic_06_ms",
			"ef_atk_magic_07",
			"ef_atk_magic_07_ms",
			"ef_atk_spear_10",
			"ef_atk_spear_10_ms",

			"ef_game_clear_02",				// GAME_CLEAR_DVG
			"ef_panel_open",				// PANEL_OPEN
			"ef_panel_element_02",			// PANEL_ELEMENT_DVG
			"ef_ui_mapev_treasure",			// MAP_EVENT_TREASURE
			// 2014/04/24追加
			"ef_panel_bomb",				// PANEL_TRAP_DVG
			"ef_ui_mapev_touch",			// MAP_EVENT_TOUCH

			"ef_beam_03",					// ENEMY_ATK_BEAM_3
			"ef_beam_04",					// ENEMY_ATK_BEAM_4

			"ef_ytr_lvup_01",				// YTR_LVUP
			"ef_ytr_get_01",				// YTR_GET

			//以下、雪山ステージ用 ref 2014/08/25  15:26:46
			"ef_snr_atk_arrow_01",			// ATK_ARROW_01_SNR
			"ef_snr_atk_arrow_02",			// ATK_ARROW_02_SNR
			"ef_snr_atk_blade_01",			// ATK_BLADE_01_SNR
			"ef_snr_atk_magic_01",			// ATK_MAGIC_01_SNR
			"ef_snr_atk_magic_02",			// ATK_MAGIC_02_SNR
			"ef_snr_atk_magic_03",			// ATK_MAGIC_03_SNR
			"ef_snr_atk_magic_04",			// ATK_MAGIC_04_SNR
			"ef_snr_atk_magic_05",			// ATK_MAGIC_05_SNR
			"ef_snr_atk_magic_06",			// ATK_MAGIC_06_SNR
			"ef_snr_atk_spear_01",			// ATK_SPEAR_01_SNR
			"ef_snr_atk_spear_02",			// ATK_SPEAR_02_SNR

			// ref 2014/09/17  14:27:49
			"ef_gimmick_meteo",				// EVENT_GIMMICK_METEO
			"ef_gimmick_thunder",			// EVENT_GIMMICK_THUNDER
			"Exp_ball_L_02",				// STAGE_GIMMICK_EXP_L_2
			"Exp_ball_L_03",				// STAGE_GIMMICK_EXP_L_3
			"Exp_ball_S_02",				// STAGE_GIMMICK_EXP_S_2
			"Exp_ball_S_03",				// STAGE_GIMMICK_EXP_S_3
			"ef_ui_get_expball",			// GET_EXPBALL
			"Exp_ball_L_01",				// STAGE_GIMMICK_EXP_L_1
			"Exp_ball_S_01",				// STAGE_GIMMICK_EXP_S_1
			"ef_gimmick_Icicle",			// EVENT_GIMMICK_ICICLE
			"ef_panel_icicle",				// PANEL_GIMMICK_ICICLE
    };


	/// <summary>
	/// Holds one attack-effect assignment. The utility class parses these from XML or takes them
	/// from a built-in list, and it returns them by array position.
	/// </summary>
	public struct EnemyEffectAssign
	{
		/// <summary>
		/// This is the key GetMotionID searches for; when read from XML it comes from short.Parse,
		/// so it must fit in a short.
		/// </summary>
		public short	m_EffectIndex;
		public string	m_MainAtkEffectName;
		public string	m_SubAtkEffectName;

		public EnemyEffectAssign(short id, string mainName, string subName)
		{
			m_EffectIndex = id;
			m_MainAtkEffectName = mainName;
			m_SubAtkEffectName = subName;
		}
	}

/// <summary>
/// Casting -1 gives a value outside every valid index. The counter methods silently skip it, while
/// GetEffectFileName logs an error and substitutes index 0.
/// </summary>
public	const	EffectID				INVALID_EFFECT_ID = (EffectID)(-1);



    //----------------------------------------------------------------

    // 外部ファイル.
    private const string PATH_EFFECT_NAME_TABLE = "Graphics/Effects/EffectNameTable";

	/// <summary>
	/// Holds the most recently split resource table, or null before any load or after a load
	/// produced no entries.
	/// </summary>
	private static string[]				m_LoadedEffectFileName = null;

    // 参照テーブル（ハードコードもしくはxml）
	private static string[]				m_ReferenceTable = null;


	//--------------------------------------------------------
	// 初期化.
	public static void Init(){
		// Before this runs, m_ReferenceTable is null; GetEffectFileName would then fail, and the
		// counter array would not exist yet.
		m_ReferenceTable		= effectFileName;
		// With the table still unset, GetEffectKindMax falls back to effectFileName.Length, so the
		// counters start with one slot per built-in name.
		UpdateEffectCounter( GetEffectKindMax() );
	}

    /// <summary>
    /// Creates the counter array on first use. Later calls resize it while keeping the counts in
    /// the positions both lengths share.
    /// </summary>
    private static void UpdateEffectCounter(int newLength)
    {
        if (m_EffectCounter == null)
        {
            // C# already zero-fills a new int array, so every effect starts with a count of 0.
            m_EffectCounter		= new int[ newLength ];
			for(int i = 0; i < newLength; i++){
				m_EffectCounter[i]	= 0;
			}
            return;
        }

        if (m_EffectCounter.Length != newLength)
        {
            int[] newCounter = new int[newLength];
            // The copy stops at the shorter length. Going from 5 slots to 3 keeps counts 0 to 2;
            // going from 5 to 7 keeps all five and adds two zeros.
            for (int i = 0; i < newLength && i < m_EffectCounter.Length; i++) {
                newCounter[i] = m_EffectCounter[i];
            }
            m_EffectCounter = newCounter;
        }
    }

	//--------------------------------------------------------
	// エフェクトカウント.
	
	private static int[]				m_EffectCounter;
	
	public static void IncrementEffect(Effect ef){
		int id = (int)(ef.effectId);
		// This requires Init or LoadFromTextAsset to have created the counter array. IDs outside
		// its range, such as INVALID_EFFECT_ID, are ignored rather than counted.
		if( 0 <= id && id < m_EffectCounter.Length ){
			m_EffectCounter[ id ]++;
		}		
	}
	
	public static void DecrementEffect(Effect ef){
		int id = (int)(ef.effectId);
		// There is no floor at zero, so a count stays meaningful only when each decrement pairs
		// with an earlier increment for the same ID.
		if( 0 <= id && id < m_EffectCounter.Length ){
			m_EffectCounter[ id ]--;
		}
	}
	
	public static int GetEffectCount(EffectID efId){
		int resultCount = 0;
		int checkId = (int)(efId);
		// The method returns 0 for a missing array, a negative ID or an ID past the end. An
		// unknown ID therefore reads the same as an effect with nothing registered.
		if( m_EffectCounter != null && 0 <= checkId && checkId < m_EffectCounter.Length){
			resultCount = m_EffectCounter[ checkId ];
		}
		return resultCount;
	}
	

	//--------------------------------------------------------
	// xml読み込み処理.
    public static void Load() {
        // The path is relative to a Resources folder. When the asset is missing, LoadFromTextAsset
        // is not called and the table stays as it was.
        TextAsset asset = Resources.Load(PATH_EFFECT_NAME_TABLE, typeof(TextAsset)) as TextAsset;
        if (asset != null) {
            LoadFromTextAsset(asset);
        }
    }

	public static void LoadFromTextAsset(TextAsset textAsset){
		// ロードに失敗したらリソースを受け取る.
		if( textAsset == null || textAsset.text == null){
        	m_ReferenceTable = effectFileName;
			return;
		}

		m_LoadedEffectFileName = null;
		
		// ロードした文字データを「,」事に変換して返す、
		string[] result		= textAsset.text.Split(new char[]{','});
		m_LoadedEffectFileName = result;
		
		// リストは空か？
        if (m_LoadedEffectFileName.Length <= 0) {
            m_LoadedEffectFileName = null;
            m_ReferenceTable = effectFileName;
        }
        else {
            // 読み込み成功.
            m_ReferenceTable		= m_LoadedEffectFileName;
		}

		// カウンター.
		UpdateEffectCounter( m_ReferenceTable.Length );
	}

    //--------------------------------------------------------
    // 使われているエネミーエフェクトファイル名の配列数を取得.
    public static int GetEffectKindMax() {
        // 参照テーブルから配列数を出す.
		if( m_ReferenceTable != null ){
        	// Once Init or a load has run, this length reflects whichever table is active,
        	// built-in or loaded.
        	return m_ReferenceTable.Length;
		}
		// This is reached only before Init, which itself calls this method to size the counters.
		return effectFileName.Length;
    }

	//--------------------------------------------------------
	// 敵アニメエフェクトのファイル名を取得.
    // id エフェクトのid / 名前が入ってた配列のメンバ番号 - enemyAnimEffectFileName[n].
    // ※public enum EFFECT_ID　と同じ順番になってます、コントロールもし易かろう.
    public static string GetEffectFileName(int id) {
        // 範囲外回避
		string[] checkTable = m_ReferenceTable;
        // An ID of -1 (INVALID_EFFECT_ID) or one at or past the table length logs an error and
        // returns the name at index 0 instead of throwing.
        if (id < 0 || id >= checkTable.Length) {
            Debug.LogError(">>>> id is out of range. overwrite \"0\". (id : " + id + ")");
            id = 0;
        }

        // エフェクトの名前が入ってた配列のメンバ番号から、エフェクトのファイル名を取得する.
        return checkTable[id];
    }
	
	// アセットバンドルフラグチェック.
	public static bool IsAssetBundle(int eftId) {
        // アセットバンドルは廃止.
        return false;
	}
}
