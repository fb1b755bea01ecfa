namespace CommunicationRTD
{
	/// <summary>
	/// Result codes in the "code" field of every server reply; ComManager.CheckReturnCode turns
	/// them into PROC_CODE. They are shown to the player as four hex digits, so the values are
	/// grouped by their high digits: 0x00xx client side, 0x01xx request and server failures,
	/// 0x1000 success, 0x2xxx results of the game logic. ComManager reads some of them as numbers:
	/// 4096 (SUCCESS), 8193 (NO_USER) and 8704-8706 (the three friend codes).
	/// </summary>
	public enum COM_RESULT
	{
		// Set by the client itself, never sent by the server.
		CLIENT_ERROR				= 0x0001,		// 通信エラー
		PARSE_FAILED				= 0x0002,		// 受信データの解析失敗

		SERVER_ERROR				= 0x0100,
		BAD_REQUEST					= 0x0101,
		AUTH_FAILED					= 0x0102,
		AUTH_REQUIRED				= 0x0103,		// セッション切れ
		PERMISSION_ERROR			= 0x0104,
		LOGIC_ERROR					= 0x0105,
		INVALID_VERSION				= 0x0106,		// クライアントのバージョンが古い
		INVALID_USER				= 0x0107,
		MASTER_DATA_CHANGED			= 0x0108,		// マスターの再ダウンロードが必要
		MASTER_DATA_NO_CHANGE		= 0x0109,
		SYSTEM_ERROR				= 0x0110,
		DB_ERROR					= 0x0111,
		DB_ERROR_DEADLOCK			= 0x0112,
		SERVER_MENTENANCE			= 0x0120,		// メンテナンス中
		SERVICE_CLOSE				= 0x0121,		// サービス終了
		DIFF_TIME_CL_SV				= 0x0130,		// クライアントとサーバーの時刻のずれ

		SUCCESS						= 0x1000,

		NO_USER						= 0x2001,
		NG_NAME						= 0x2002,		// 使用できない名前
		ACTION_POINT_FULL			= 0x2100,
		PAID_POINT_NOT_ENOUGH		= 0x2101,
		QUEST_BAD_CONDITION			= 0x2102,
		MY_FRIENDS_FULL				= 0x2200,		// 自分のフレンドが上限
		TARGET_FRIENDS_FULL			= 0x2201,		// 相手のフレンドが上限
		FRIEND_REQUEST_RECEIVED		= 0x2202,		// 相手から申請済み
		BUY_MAX_FRIEND_LIMIT		= 0x2203,
		GACHA_OUT_OF_PERIOD			= 0x2300,
		PURCHASE_FUNCTION_FAILD		= 0x2400,
		PURCHASE_USER_DIFFERENT		= 0x2401,
		PURCHASE_OUT_OF_PERIOD		= 0x2402,
		PURCHASE_OVER_LIMIT			= 0x2403,
		PURCHASE_STOP				= 0x2404,
		MOVE_DATA_DEF_PLATFORM		= 0x2500,		// 引越し元と機種が違う
		MOVESAVEDATA_EQUAL_USERID	= 0x2501,		// 引越し元と同じユーザー
		YORITREE_TIME_SLIPPED		= 0x2600,		// よりしろの木の時刻がずれている
	}
}
