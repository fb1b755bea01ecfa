/// <summary>
/// Why a quest ended early, as sent with the game over / retire notice. A plain game over is
/// sent as 0.
/// </summary>
public static class Gameover_Retire_Factor
{
	public const int RETIRE = 1;
}
