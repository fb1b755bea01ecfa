namespace GlobalDefine
{
	/// <summary>
	/// クエストの開放条件・ルール (QuestMaster.open_type の値)
	/// </summary>
	public enum QuestOpenType
	{
		LOCK_PARTY_CHANGE = 14,	// パーティ(リーダー)の変更不可
	}
}
