/// <summary>
/// チャレンジ(ミッション)の種類 (QuestChallengeMaster.type)
/// </summary>
public enum ECHALLENGE_TYPE
{
	UNIT_ID			= 1,	// 指定ユニットをパーティに入れる
	UNIT_RARITY		= 2,	// 全員が指定レアリティ
	UNIT_CLASS		= 3,	// 全員が指定クラス
	UNIT_ELEMENT	= 4,	// 全員が指定属性
	WANTED			= 5,	// 指定の格の敵を倒す
	DEFEAT			= 6,	// 敵を指定数倒す
	NO_CONTINUE		= 7,	// コンティニューしない
	NO_DAMAGE		= 8,	// ダメージを受けない
	NO_SKILL		= 9,	// アクティブスキルを使わない
	NO_ATTACK		= 10,	// 攻撃しない
	SOUL			= 11,	// ソウルを指定数残す
	LIMIT_A_SKILL	= 12,	// アクティブスキルの使用回数を指定数以下にする
}
