/// <summary>
/// Leaderboard time scopes with Unknown as -1 and the rest 1 to 3.
/// </summary>
public enum GPGLeaderboardTimeScope
{
	Unknown = -1,
	Today = 1,
	ThisWeek = 2,
	AllTime = 3
}
