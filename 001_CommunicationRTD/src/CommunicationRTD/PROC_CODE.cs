namespace CommunicationRTD
{
	/// <summary>
	/// What the client makes of a reply (ComManager.m_LastError). OK must stay 0: ComManager treats
	/// any non-zero value as a failure. SUCCESS and PROC_CODE_OK are other names the screens use
	/// for the same accepted result.
	/// </summary>
	public enum PROC_CODE
	{
		OK = 0,
		SUCCESS = OK,
		PROC_CODE_OK = OK,

		RETRY,					// 再送する
		TIMEOUT_RETRY,
		ERROR,
		RESTART,				// マスターを取り直して再開
		NO_CHANGE,
		INVALID_VERSION,
		INVAILD_USR,
		SERVER_MENTENANCE,
		SERVICE_CLOSE,
		DB_DEADLOCK,
		NG_NAME,
		NO_USER,
		FRIEND_OVER,			// 自分のフレンドが上限
		FRIEND_OVER2,			// 相手のフレンドが上限
		ALREADY_FRIEND,
		ACTION_POINT_FULL,
		BUY_MAX_FRIEND_LIMIT,
		DIFF_TIME_CL_SV,
		GACHA_OUT_OF_PERIOD,
		QUEST_BAD_CONDITION,
		INVALID_PURCHASE,
		PURCHASE_DIFFERENT,
		PURCHASE_OUT_OF_PERIOD,
		PURCHASE_OVER_LIMIT,
		PURCHASE_STOP,
		MOVE_DATA_FAILD,
		MOVE_DATA_DEF_PLATFORM,
		MOVE_SAME_USER_ID,
		YORITREE_RETURN_TITLE,
	}
}
