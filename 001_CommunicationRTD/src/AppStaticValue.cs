/// <summary>
/// アプリ共通の値
/// </summary>
public class AppStaticValue
{
	/// <summary>
	/// 属性 (属性経験値の配列の添字). PlayerUnitData.UnitAttribute の NONE から DARK と同じ並び
	/// </summary>
	public enum EleCharacter
	{
		ELEMENT_NONE	= 0,
		ELEMENT_FIRE	= 1,
		ELEMENT_WATER	= 2,
		ELEMENT_SHINE	= 3,
		ELEMENT_DARK	= 4,
	}
}
