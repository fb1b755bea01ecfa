/// <summary>
/// Three login behaviors with explicit values numbered from zero to two.
/// </summary>
public enum FacebookSessionLoginBehavior
{
	SSO_ONLY = 0,
	SSO_WITH_FALLBACK = 1,
	SUPPRESS_SSO = 2
}
