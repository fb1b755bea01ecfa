/// <summary>
/// Three placement options with implicit values 0, 1 and 2.
/// </summary>
public enum GPGToastPlacement
{
	Top,
	Bottom,
	Center
}
