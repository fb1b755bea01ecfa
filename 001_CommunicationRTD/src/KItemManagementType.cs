/// <summary>
/// アイテムの管理種別
/// </summary>
public class KItemManagementType
{
	/// <summary>
	/// 種別 (QuestMaster.zbtn_kind)
	/// </summary>
	public enum eType
	{
		TYPE_SPECIAL_EVENT_COUNT_ITEM = 2,	// 特別イベントの回数アイテム
	}
}
