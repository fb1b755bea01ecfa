/// <summary>
/// 所持品の状態
/// </summary>
public class ItemData
{
	/// <summary>
	/// お気に入り (UnitData.favorite の値)
	/// </summary>
	public static class FAVORITE
	{
		public const int ON = 1;
	}
}
