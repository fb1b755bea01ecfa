/// <summary>
/// Six participant results with implicit values, Win at zero to Disagreed at five.
/// </summary>
public enum GPGTurnBasedParticipantResultStatus
{
	Win,
	Loss,
	Tie,
	None,
	Disconnect,
	Disagreed
}
