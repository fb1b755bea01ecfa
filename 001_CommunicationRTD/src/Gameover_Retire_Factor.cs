/// <summary>
/// Why a quest ended early, as sent with the game over / retire notice.
/// </summary>
public static class Gameover_Retire_Factor
{
	public const int GAMEOVER = 0;
	public const int RETIRE = 1;
}
