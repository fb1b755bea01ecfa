// Stand-in for Prime31's TwitterAndroid: nobody is ever logged in here. A login attempt ends in
// TwitterManager.loginFailedEvent and a post in requestDidFailEvent, raised during the call.
using Prime31;

public class TwitterAndroid
{
	public static void init(string consumerKey, string consumerSecret, string callbackUrlScheme)
	{
	}

	public static bool isLoggedIn()
	{
		return false;
	}

	public static void showLoginDialog()
	{
		TwitterManager.LoginFailed("Twitter is not available");
	}

	public static void logout()
	{
	}

	public static void postStatusUpdate(string status)
	{
		TwitterManager.RequestDidFail("Not logged in");
	}
}
