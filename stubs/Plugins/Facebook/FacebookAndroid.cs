// Stand-in for Prime31's FacebookAndroid: no session is ever open here (no access token). A login attempt
// ends in FacebookManager.loginFailedEvent and a dialog in dialogFailedEvent, raised during the call;
// app events are dropped.
using System.Collections.Generic;
using Prime31;

public class FacebookAndroid
{
	public static void init(bool printDebugOutput)
	{
	}

	public static void setAppVersion(string version)
	{
	}

	public static string getAccessToken()
	{
		return null;
	}

	public static bool isSessionValid()
	{
		return false;
	}

	public static void loginWithPublishPermissions(string[] permissions)
	{
		FacebookManager.LoginFailed(new P31Error());
	}

	public static void logout()
	{
	}

	public static void showDialog(string dialogType, Dictionary<string, string> options)
	{
		FacebookManager.DialogFailed(new P31Error());
	}

	public static void logEvent(string eventName, Dictionary<string, object> parameters)
	{
	}
}
