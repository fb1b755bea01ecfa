// Stand-in for Prime31's PlayGameServices (Google Play Games): nobody is ever signed in here; an
// authentication attempt does nothing, and there are no toasts to place or achievement screens to show.
public class PlayGameServices
{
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
	}

	public static bool isSignedIn()
	{
		return false;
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
