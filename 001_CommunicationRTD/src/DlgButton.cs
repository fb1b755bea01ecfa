/// <summary>
/// The button pressed on a Dialog; None (0) until a press is recorded. No and Close are older
/// names of None: callers wait with "button != No" for any press.
/// </summary>
public enum DlgButton
{
	None = 0,
	Ok,
	Cancel,
	Button1,
	Button2,
	Button3,
	Button4,
	No = None,
	Close = None,
}
