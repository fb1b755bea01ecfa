/// <summary>
/// Four user match states with implicit values zero through three.
/// </summary>
public enum GPGTurnBasedUserMatchStatus
{
	Invited,
	AwaitingTurn,
	YourTurn,
	MatchCompleted
}
