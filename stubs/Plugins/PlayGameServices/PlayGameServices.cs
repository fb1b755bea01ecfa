// Stand-in for Prime31's PlayGameServices (Google Play Games): the device's player is signed in at a start when the
// setting PLAY_GAMES_SIGNED_IN=1 says so (read at the start's first question), else not; an authentication signs the
// player in as one who accepts, signOut ends that. There are no toasts to place or screens to show: an achievement
// unlocked and the achievement and leaderboard lists asked for are a log line each.
using UnityEngine;

public class PlayGameServices
{
	static bool? s_SignedIn;

	public static void setWelcomeBackToastSettings(GPGToastPlacement placement, int offset)
	{
	}

	public static void setAchievementToastSettings(GPGToastPlacement placement, int offset)
	{
	}

	public static void authenticate()
	{
		s_SignedIn = true;
	}

	public static void signOut()
	{
		s_SignedIn = false;
	}

	public static bool isSignedIn()
	{
		if (s_SignedIn == null) s_SignedIn = System.Environment.GetEnvironmentVariable("PLAY_GAMES_SIGNED_IN") == "1";
		return s_SignedIn.Value;
	}

	public static void showAchievements()
	{
		Debug.Log("PlayGameServices.showAchievements");
	}

	public static void unlockAchievement(string achievementId, bool showsCompletionNotification)
	{
		Debug.Log("PlayGameServices.unlockAchievement: " + achievementId);
	}

	public static void showLeaderboards()
	{
		Debug.Log("PlayGameServices.showLeaderboards");
	}
}
