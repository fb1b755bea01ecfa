// Stand-in for Prime31's PlayGameServices (Google Play Games): it never signs anyone in by itself (an authentication
// attempt does nothing); only a test's own call (SignInForTest) makes the player signed in, as on a device where the
// player signed in before, and signOut ends that. There are no toasts to place or achievement screens to show.
public class PlayGameServices
{
	static bool s_SignedIn;

	public static void SignInForTest()
	{
		s_SignedIn = true;
	}

	public static void setWelcomeBackToastSettings(GPGToastPlacement placement, int offset)
	{
	}

	public static void setAchievementToastSettings(GPGToastPlacement placement, int offset)
	{
	}

	public static void authenticate()
	{
	}

	public static void signOut()
	{
		s_SignedIn = false;
	}

	public static bool isSignedIn()
	{
		return s_SignedIn;
	}

	public static void showAchievements()
	{
	}

	public static void unlockAchievement(string achievementId, bool showsCompletionNotification)
	{
	}

	public static void showLeaderboards()
	{
	}
}
