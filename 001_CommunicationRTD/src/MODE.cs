/// <summary>
/// Values of UIBase.m_Mode (an int) that UIMenuCtrl sets: NONE starts a menu's sequence at its
/// first step when the menu opens, NULL is a step no menu handles, so a closed menu idles.
/// </summary>
public static class MODE
{
	public const int NONE = 0;
	public const int NULL = -1;
}
