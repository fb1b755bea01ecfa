/// <summary>
/// エリアの表示状態
/// </summary>
public enum Area_STATUS
{
	NORMAL	= 0,
	NEW		= 1,	// 新しいクエストがある
	CLEAR	= 2,	// すべてクリア済み
}
