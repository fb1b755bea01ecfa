/// <summary>
/// An older name of the dialog state: STATUS_CLOSE is a closed dialog, UIDialogBase's NONE.
/// </summary>
public static class eStatus
{
	public const UIDialogBase.eDialogState STATUS_CLOSE = UIDialogBase.eDialogState.NONE;
}
