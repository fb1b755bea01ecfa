/// <summary>
/// プレイヤーユニットの分類
/// </summary>
public class PlayerUnitData
{
	/// <summary>
	/// クラス (武器種). 数値は GlobalDefines.PANEL_ACTION_CLASS の Sword から Magic と同じ.
	/// SWORD, LANCE, ARROW, WAND は同じクラスの武器名での呼び方
	/// </summary>
	public enum Class
	{
		KNIGHT	= 0,
		LANCER	= 1,
		ARCHER	= 2,
		WIZARD	= 3,

		SWORD	= KNIGHT,
		LANCE	= LANCER,
		ARROW	= ARCHER,
		WAND	= WIZARD,
	}

	/// <summary>
	/// 属性. NONE から DARK は配列の添字 (NUM 個). ALL はすべての属性に当てはまり、
	/// GENERAL は属性を問わずパーティ全員を表す
	/// </summary>
	public enum UnitAttribute
	{
		NONE	= 0,
		FIRE	= 1,
		WATER	= 2,
		LIGHT	= 3,
		DARK	= 4,
		NUM		= 5,
		ALL		= 6,
		GENERAL	= 7,
	}
}
