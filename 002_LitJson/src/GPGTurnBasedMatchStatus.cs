/// <summary>
/// Six match states, numbered implicitly from AutoMatching at zero to Deleted at five.
/// </summary>
public enum GPGTurnBasedMatchStatus
{
	AutoMatching,
	Active,
	Complete,
	Canceled,
	Expired,
	Deleted
}
