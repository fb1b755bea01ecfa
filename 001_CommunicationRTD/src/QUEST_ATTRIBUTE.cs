/// <summary>
/// クエストの属性 (UtilQuest.GetQuestAttribute の値)
/// </summary>
public enum QUEST_ATTRIBUTE
{
	HP_HALF	= 1,	// スタミナ 0.5 倍
	GOLD	= 2,	// お金 2 倍
	EXP		= 3,	// 経験値 2 倍
	SOUL	= 4,	// ソウル 2 倍
	DROP	= 5,	// ドロップ 2 倍
}
