namespace GameStatusManager
{
	/// <summary>
	/// ゲームの状態. StatusManager が値を添字にしてハンドラを持つ (19 枠).
	/// GameStateAll (14) の枠は状態が変わるたびに呼ばれる.
	/// 一時停止時の保存は 6 (GameStateField) 以上の状態でだけ行う.
	/// </summary>
	public enum GameState
	{
		GameStateTitle				= 0,
		GameStateTitleStart			= 1,
		LoadingBundle				= 2,
		GameStateGameStart			= 3,
		GameStateMenu				= 4,
		GameStatePause				= 5,
		GameStateField				= 6,
		GameStateBattle				= 7,
		GameStateFieldObject		= 8,
		GameStateGameClear			= 9,
		GameStateGameOver			= 10,
		GameStateContinue			= 11,
		GameStateRetire				= 12,
		GameStateContinueRetire		= 13,
		GameStateAll				= 14,
		GameStateResult				= 15,
		GameStateServerErr			= 16,
		GameStateGameQuit			= 17,
		GameStateGameEnd			= 18,
	}
}
