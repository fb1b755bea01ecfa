/// <summary>
/// ステータスの分類
/// </summary>
public class StatusData
{
	/// <summary>
	/// 属性色の添字 (GlobalDefines.EffectAttributeColor)
	/// </summary>
	public enum MAINATTRIBUTE
	{
		ATTRIBUTE_SECOND	= 1,
		ATTRIBUTE_THIRD		= 2,
		ATTRIBUTE_FORTH		= 3,
		ATTRIBUTE_FIFTH		= 4,
	}
}
