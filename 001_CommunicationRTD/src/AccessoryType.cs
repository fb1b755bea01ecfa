/// <summary>
/// アクセサリー効果の種類.
/// アクセサリーマスターの type の値そのもので、AccessoryFactory がこの値で効果クラスを選ぶ.
/// AccessoryEquipment は装備フラグを 32 ビット 1 語で持つので、値は 0 から 31 に収まること.
/// </summary>
public enum AccessoryType : int
{
	NONE							= 0,	// 効果なし
	BASE_PARAM_FIXED				= 1,	// 基本パラメータ固定値アップ
	BASE_PARAM_RATE					= 2,	// 基本パラメータ倍率アップ
	ELEMENT_DRAGON_ENHANCE			= 3,	// 属性・ドラゴン強化
	SUPER_ATTACK_GRADEUP			= 4,	// スーパーアタック率アップ
	CUTIN_GRADEUP					= 5,	// カットイン率アップ
	CHAIN_SUPPORT					= 6,	// 連鎖サポート
	WEAKNESS_ATTACK					= 7,	// 弱点攻撃強化
	ELEMENTAL_ATTACK				= 8,	// 属性付与
	SUPER_DEFENCE					= 9,	// スーパー防御率アップ
	FIRST_ATTACK					= 10,	// 先制(敵行動遅延)率アップ
	ATTACK_ENEMY_DELAY				= 11,	// 攻撃時に敵行動遅延
	ATTACK_LIFE_RECOVER				= 12,	// 攻撃時にライフ回復
	ATTACK_POWER_RISE				= 13,	// 攻撃ターン数で攻撃力上昇
	COUNTERRATE_ATTACKUP			= 14,	// カウンター率と威力アップ
	ATTRIBUTE_CORRECTION_STARTUP	= 15,	// 属性補正の開始値アップ
	TREASURE_SOUL					= 16,	// 宝箱取得時ソウル
	ATTACK_ENHANCE_STEPS			= 17,	// 移動歩数で攻撃力上昇
	ATTACK_ENHANCE_KNOCKDOWN		= 18,	// 撃破数で攻撃力上昇
	MOB_KILLER						= 19,	// ボス以外への攻撃力アップ
	ELE_DRA_ENH_PARAM_FIXED			= 20,	// 属性・ドラゴン強化＋パラメータ固定値
	CHAIN_SUPPORT_ELE_ENH_PARAM		= 21,	// 連鎖サポート＋属性強化＋パラメータ
	WEAKNESS_ATTACK_ELE_ENH_PARAM	= 22,	// 弱点攻撃＋属性強化＋パラメータ
	COUNTERRATEUP_ELE_ENH_PARAM		= 23,	// カウンター率＋属性強化＋パラメータ
	ATTRI_PANEL_GRADEUP_ENH_PARAM	= 24,	// 属性パネルLVアップ＋パラメータ
	ELEMENTAL_ATTACK_ENH_PARAM		= 25,	// 属性付与＋パラメータ
	SYNERGY_ENHANCE_ENH_PARAM		= 26,	// シナジー強化＋パラメータ
	ENHANCE_DOUBLING_ENH_PARAM		= 27,	// 強化倍増＋パラメータ
	CHASE_DAMAGE_UP					= 28,	// 追撃ダメージアップ
	COUNTER_DAMAGE_UP				= 29,	// カウンターダメージアップ
	INITIAL_SOUL_GRADEUP			= 30,	// 初期ソウルアップ
}
