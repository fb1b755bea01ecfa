/// <summary>
/// Audience levels with explicit values from None (0) to Everyone (3).
/// </summary>
public enum FacebookSessionDefaultAudience
{
	None = 0,
	OnlyMe = 1,
	Friends = 2,
	Everyone = 3
}
