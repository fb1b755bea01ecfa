/*
 * Holds one enemy's display and stat values, copied from its master record in the constructor
 * along with a reference to that record. Helpers load the enemy's model and preview and sort its
 * Type into categories. LoadPrefab falls back to a fixed default model when the named one is
 * missing or its load throws. LoadPreview returns null on any failure.
 */
using UnityEngine;
using System;

[Serializable]
public class EnemyData
{

    /// <summary>
    /// LoadPrefab joins this prefix with PrefabName. LoadPreview joins the preview path with "ast_"
    /// plus PrefabName.
    /// </summary>
    public static string EnemyPrefabPath = "Prefab/Enemies/";
    public static string EnemyTexturePath = "Prefab/Enemies/Textures/";
    public static string EnemyPreviewPath = "UnitPreview/Enemy/";

    /// <summary>
    /// Values are the numbers stored in Type. 17 to 19 are unused, and MAX follows EVENT_EXP_SP, so
    /// it equals 54.
    /// </summary>
    public enum ENEMY_TYPE
    {
        /// <summary>スライム</summary>
        SLIME = 1,
        /// <summary>リス</summary>
        SQUIRREL = 2,
        /// <summary>オオカミ</summary>
        WOLF = 3,
        /// <summary>竜卵</summary>
        DRAGON_EGG = 4,
        /// <summary>熊</summary>
        BEAR = 5,
        /// <summary>サソリ</summary>
        SCORPION = 6,
        /// <summary>赤竜</summary>
        DRAGON1 = 7,
        /// <summary>猪</summary>
        BOAR = 8,
        /// <summary>橙竜</summary>
        DRAGON2 = 9,
        /// <summary>緑竜</summary>
        DRAGON3 = 10,
        /// <summary>青竜</summary>
        DRAGON4 = 11,
        /// <summary>紫竜</summary>
        DRAGON5 = 12,
        /// <summary>死神</summary>
        DEATH = 13,
        /// <summary>鋼スライム</summary>
        SILVER_SLIME = 14,
        /// <summary>金ムーンスライム</summary>
        GOLD_SLIME = 15,

        /// <summary>宝箱</summary>
        TREASURE = 16,
        /// <summary>階段</summary>
        STAIRS = 20,
        /// <summary>パネル位置入替え</summary>
        MOVING_PANEL = 21,
        /// <summary>ゴースト(ユニットエネミー)</summary>
        UNIT_ENEMY_GHOST = 22,
        /// <summary>使われていない</summary>
        TEMP_0 = 23,
        /// <summary>人間(ユニットエネミー)</summary>
        UNIT_ENEMY_HUMAN = 24,
        /// <summary>クジラ</summary>
        FISH = 25,
        /// <summary>サメ</summary>
        SHARK = 26,
        /// <summary>タコ</summary>
        OCTOPUS = 27,
        /// <summary>大長竜</summary>
        DRAGON_HIGH_NECK = 28,
        /// <summary>壁用</summary>
        WALL = 29,
        /// <summary>ポックル(ユニットエネミー)</summary>
        UNIT_ENEMY_POKKULU = 30,
        /// <summary>オーク(ユニットエネミー)</summary>
        UNIT_ENEMY_ORG = 31,
        /// <summary>FLY系(ユニットエネミー)</summary>
        FLIGHT = 32,
        /// <summary>オーク(ユニットエネミー。スケルトンなしモード)</summary>
        UNIT_ENEMY_ONLY_ORG = 33,
        /// <summary>クジラ大きい頭(ユニットエネミー)</summary>
        HUGE_DRAGON_HEAD = 34,
        /// <summary>クジラ大きい尻尾(ユニットエネミー)</summary>
        HUGE_DRAGON_TAIL = 35,
        /// <summary>クジラ大きい翼(ユニットエネミー)</summary>
        HUGE_DRAGON_WING = 36,
        /// <summary>キャラ翼(ユニットエネミー)</summary>
        CHARACTER_WING = 37,
        /// <summary>スライム翼(ユニットエネミー)</summary>
        SLIME_WING = 38,
        /// <summary>属性(ユニットエネミー)</summary>
        ELEMENT = 39,
        /// <summary>巨神(ユニットエネミー)</summary>
        GIANT = 40,
        /// <summary>ゼリー(ユニットエネミー)</summary>
        JELLY = 41,
        /// <summary>巨神ロボ(ユニットエネミー)</summary>
        GIANT_LOBO = 42,
        /// <summary>オークガン(ユニットエネミー)</summary>
        ORG_GUN = 43,
        /// <summary>大長竜(ユニットエネミー)</summary>
        DRAGON4_EX = 44,
        /// <summary>墓守(ユニットエネミー)</summary>
        ANIMAL_LEG = 45,
        /// <summary>魔王アシュレイ(ユニットエネミー)</summary>
        LAST_BOSS = 46,
        /// <summary>空飛ぶポックル用の翼(ユニットエネミー)</summary>
        UNIT_ENEMY_POKKULU_WING = 47,

        /// <summary>地雷</summary>
        MINE = 48,
        /// <summary>ゴールド増加</summary>
        GOLD = 49,
        /// <summary>何も起こらず脅威度かすり傷</summary>
        NOTHING = 50,
        /// <summary>レイジボス達(ユニットエネミー)</summary>
        RAGE_BOSS = 51,
        /// <summary>経験値配置</summary>
        EVENT_EXP_N = 52,
        /// <summary>経験値配置</summary>
        EVENT_EXP_SP = 53,

        /// <summary>配列の最後で使用される。何かを表すものではない。</summary>
        MAX,
    }

    // Master
    public MasterDataRTD.EnemyUnitMaster enemy_master;
    
    // Common
    public int ID;              // ID
    public int DragonFlag;      // ドラゴンフラグ
    public string Name;         // 名前
    public string IconName;     // アイコン名
    public string PrefabName;   // Prefab名

    public string Tex;
    // Status
    public int MaxLevel;        // 最大レベル
    public int Rare;            // レア度
    public int MaxLife;         // 最大HP
    public int Attack;          // 攻撃力
    public int Defence;         // 防御力
    public int Attribute;
    public int WaitCount;       // 行動数
    public int Soul;            // ソウル獲得量
    public int Shadow;          // 影
    public int Motion_Kind;     // アニメーション種類 ( 0:汎用 1:ロー(座標合わせのみ) 2:オーク 3:マウス 4:フライ )
    public int Enemy_Symbol;    // 記号を"D"(10)、"S"(11)とする (8:ボス 9:中型if(Symbol >= 5 && Symbol <= 7)
    public int Flag_No;         // キャラMaster.Noと対応する　配置するFlagNoがMasterにない時は0
    /// <summary>
    /// IsUnitEnemy and IsDvGObject compare this against ENEMY_TYPE values.
    /// </summary>
    public int Type;            // ユニットエネミーの種類
    public int Up;              // 配置したらいくつ上で配置するか
    public int Gold;            // ゴールド獲得量   
    public int UpLife;			// 増加するHP
    public int UpAttack;		// 増加する攻撃力
    public int UpDefence;		// 増加する防御力
    public int LengthUI;		// 高さ16 or 5
    public int AtkEffectID;		// 攻撃時エフェクト
    
    
    
    // Constructor
    public EnemyData( MasterDataRTD.EnemyUnitMaster master )
    {
        // master must be non-null, because its fields are read immediately.
        this.ID = master.id;
        this.Name = master.name;
        this.PrefabName = master.model;

        //[ NOTE ]ドラゴンフラグはここで
        this.DragonFlag = master.flag;

        // アイコン名
        this.IconName = string.Empty + (master.icon);
        this.MaxLife = master.life;
        this.Attack = master.attack;
        this.Defence = master.defense;
        // Several names differ from the master fields: turn becomes WaitCount, soul_pt becomes
        // Soul, gold_pt becomes Gold and ui becomes LengthUI.
        this.WaitCount = master.turn;
        this.Soul = master.soul_pt;
        this.Attribute = master.attribute;
        this.Shadow = master.shadow;
        this.Type = master.type;
        this.Up = master.up;
        this.Gold = master.gold_pt;
        this.UpLife = master.up_life;
        this.UpAttack = master.up_attack;
        this.UpDefence = master.up_defense;
        this.LengthUI = master.ui;

        // モーション
        this.Motion_Kind = master.chara_kind;

        // 登場する記号
        this.Enemy_Symbol = master.chara_symbol;            // "D"= 10, "S" = 11;

        // 登場時モーション再生するFlagNo
        this.Flag_No = master.chara_flag_no;

        // A texture of "na" and a missing texture are both stored as null.
        if (master.texture == "na" || master.texture == null)
            this.Tex = null;
        else
            this.Tex = master.texture;

        // 未使用
        this.MaxLevel = 1;
        // Rare, like MaxLevel above it, is fixed at 1 and not read from master.
        this.Rare = 1;

		this.AtkEffectID = master.atk_ef_id; 	// 攻撃時エフェクト

        // 参照データ
        this.enemy_master = master;
    }


    // Public Method
        
    public GameObject LoadPrefab()
    {
        GameObject ObjPrefab = null;
        try
        {
            // A null result and an exception both fall back to the same default prefab under
            // EnemyPrefabPath. The fallback load inside the catch has no guard of its own, so an
            // exception there propagates to the caller.
            ObjPrefab = AssetLoader.Load(EnemyPrefabPath + this.PrefabName) as GameObject;
            if (ObjPrefab == null) {
                ObjPrefab = AssetLoader.Load (EnemyPrefabPath + "ms02_four_dark_01") as GameObject;
            }
        } catch (Exception) {
            ObjPrefab = AssetLoader.Load (EnemyPrefabPath + "ms02_four_dark_01") as GameObject;
        }
        return ObjPrefab;
    }

    public GameObject LoadPreview()
    {
        GameObject ObjPrefab = null;
        try
        {
            // Any exception is swallowed, so a failed load returns null.
            ObjPrefab = AssetLoader.Load(EnemyPreviewPath + "ast_"+this.PrefabName) as GameObject;
        }
        catch(Exception) { }
        return ObjPrefab;
    }

    /// <summary>
    /// ユニットエネミー用のGameObjectかどうか
    /// </summary>
    public bool IsUnitEnemy()
    {
        bool result = false;
        // True only for the eight types listed. Any other Type value, including numbers outside
        // the enum, gives false.
        switch (Type)
        {
            case (int)ENEMY_TYPE.UNIT_ENEMY_POKKULU:
            case (int)ENEMY_TYPE.UNIT_ENEMY_ORG:
            case (int)ENEMY_TYPE.UNIT_ENEMY_GHOST:
            case (int)ENEMY_TYPE.UNIT_ENEMY_HUMAN:
            case (int)ENEMY_TYPE.UNIT_ENEMY_ONLY_ORG:
            case (int)ENEMY_TYPE.CHARACTER_WING:
            case (int)ENEMY_TYPE.ANIMAL_LEG:
            case (int)ENEMY_TYPE.UNIT_ENEMY_POKKULU_WING:
                result = true;
                break;
        }
        return result;
    }

    /// <summary>
    /// サブキャラ
    /// </summary>
    public bool IsDvGObject()
    {
        bool result = false;
        // Only MINE, GOLD and NOTHING count here, and every other Type gives false.
        switch (Type)
        {
            case (int)ENEMY_TYPE.MINE:
            case (int)ENEMY_TYPE.GOLD:
            case (int)ENEMY_TYPE.NOTHING:
                result = true;
                break;
        }
        return result;
    }
}
