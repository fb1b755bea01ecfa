/// <summary>
/// ちびしろ(たんちび)の定数と列挙
/// </summary>
public class ChibishiroDefines
{
	/// <summary>
	/// 状態。MAX は「まだ状態が無い」初期値として使う。
	/// </summary>
	public enum eState
	{
		BIRTH,			// 生まれる
		PATROL,			// 巡回
		UNIQUE_WAIT,	// ユニーク待機
		INSTRUCTION,	// 命令中
		SLEEP,			// 寝る
		HARVEST,		// 収穫中
		DEAD,			// 死亡開始
		GRAVE,			// たんたん
		MAX
	}

	/// <summary>
	/// 状況。状態(eState)の上にかぶさる。
	/// </summary>
	public enum eSituation
	{
		NORMAL,			// 通常
		PARADE,			// パレード参加中
		DIALOG,			// 会話中
		METAMORPHOSIS,	// 進化中
		FREEZE,			// 収穫・死亡中
	}

	/// <summary>
	/// コマンドの種類
	/// </summary>
	public enum eCommandCategory
	{
		PLAY,			// あそぶ
		EXERCISE,		// きたえる
		STUDY,			// まなぶ
		MEAL,			// ちびばなし
	}

	/// <summary>
	/// スピリッツ行動の種類。値は SpiritsActionIDTable と ChibiAI の行動テーブルの添字で、
	/// 各カテゴリの LV1..LV3 / 01..11 / 01..12 は範囲比較されるので連続して並べる。
	/// </summary>
	public enum eSpiritsAction
	{
		NONE,
		PLAY_LV1,
		PLAY_LV2,
		PLAY_LV3,
		EXERCISE_LV1,
		EXERCISE_LV2,
		EXERCISE_LV3,
		STUDY_LV1,
		STUDY_LV2,
		STUDY_LV3,
		MEAL_01,
		MEAL_02,
		MEAL_03,
		MEAL_04,
		MEAL_05,
		MEAL_06,
		MEAL_07,
		MEAL_08,
		MEAL_09,
		MEAL_10,
		MEAL_11,
		WAIT_SP_01,
		WAIT_SP_02,
		WAIT_SP_03,
		WAIT_SP_04,
		WAIT_SP_05,
		WAIT_SP_06,
		WAIT_SP_07,
		WAIT_SP_08,
		WAIT_SP_09,
		WAIT_SP_10,
		WAIT_SP_11,
		WAIT_SP_12,
	}

	/// <summary>
	/// ちびしろの動作。ChibiActor は名前の同じアニメーションを再生する。
	/// INSTRUCTION_PLAY_001 以降(命令・発動待機)は次の動作まで続くので最後にまとめて並べる。
	/// </summary>
	public enum eAction
	{
		WAIT,						// 待機
		MOVE,						// 移動
		TOUCH,						// タッチされた
		TOUCH_WAIT,					// 会話待ち
		SALUTE,						// 敬礼
		BIRTH,						// 生まれる
		SLEEP,						// 寝る
		HARVEST,					// 収穫
		DEAD,						// 死ぬ
		GRAVE,						// たんたん
		METAMORPHOSIS,				// 進化
		METAMORPHOSIS_OPEN,			// 進化後のお披露目
		INSTRUCTION_PLAY_001,		// あそぶ
		INSTRUCTION_PLAY_002,
		INSTRUCTION_PLAY_003,
		INSTRUCTION_EXERCISE_001,	// きたえる
		INSTRUCTION_EXERCISE_002,
		INSTRUCTION_EXERCISE_003,
		INSTRUCTION_STUDY_001,		// まなぶ
		INSTRUCTION_STUDY_002,
		INSTRUCTION_STUDY_003,
		INSTRUCTION_MEAL_001,		// ちびばなし
		INSTRUCTION_MEAL_002,
		INSTRUCTION_MEAL_003,
		INSTRUCTION_MEAL_004,
		INSTRUCTION_MEAL_005,
		INSTRUCTION_MEAL_006,
		INSTRUCTION_MEAL_007,
		INSTRUCTION_MEAL_008,
		INSTRUCTION_MEAL_009,
		INSTRUCTION_MEAL_010,
		INSTRUCTION_MEAL_011,
		WAIT_SP_001,				// 発動待機
		WAIT_SP_002,
		WAIT_SP_003,
		WAIT_SP_004,
		WAIT_SP_005,
		WAIT_SP_006,
		WAIT_SP_007,
		WAIT_SP_008,
		WAIT_SP_009,
		WAIT_SP_010,
		WAIT_SP_011,
		WAIT_SP_012,
	}

	/// <summary>
	/// eSpiritsAction の値を添字にした、スピリッツ行動マスタ(SpiritsActionMaster)の action_id。
	/// NONE は 0(行動なし)。百の位がカテゴリ、下二桁がレベル/番号。
	/// </summary>
	public static readonly uint[] SpiritsActionIDTable =
	{
		0,									// NONE
		101, 102, 103,						// あそぶ LV1..LV3
		201, 202, 203,						// きたえる LV1..LV3
		301, 302, 303,						// まなぶ LV1..LV3
		401, 402, 403, 404, 405, 406,		// ちびばなし 01..06
		407, 408, 409, 410, 411,			// ちびばなし 07..11
		501, 502, 503, 504, 505, 506,		// 発動待機 01..06
		507, 508, 509, 510, 511, 512,		// 発動待機 07..12
	};

	/// <summary>
	/// 木の実(StarFruitAnimator)が実っている間ループするアニメーション名
	/// </summary>
	public static readonly string StartFruitAnim = "FRUIT_WAIT";
}
