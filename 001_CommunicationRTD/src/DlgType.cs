/// <summary>
/// Which of the resident dialogs Dialog.Open picks: each resident Dialog is set to one of these.
/// </summary>
public enum DlgType
{
	Button0,
	NetError,
	Story,
	Button1,
	Button1T3,
	Button2,
	Button3,
	Button4,
	ServiceClose,
	Loading,
	Option,
	AgeComform,
	LimitSkill,
	Friend,
	YTLoading,
	YTTrans,
	GuidChara,
}
