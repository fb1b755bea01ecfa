/// <summary>
/// An older name of the Dialog mode: DlgMode0 is the first mode, Deactive (the dialog is closed).
/// </summary>
public static class DlgMode
{
	public const Dialog.Mode DlgMode0 = Dialog.Mode.Deactive;
}
