// Stand-in for the Android native bridge DeviceInfoUtility: the app's files folder is the engine's
// persistent data path, given with a trailing separator (callers append file and folder names).
using UnityEngine;

public class DeviceInfoUtility
{
	public static string GetActivityFilesPath()
	{
		return Application.persistentDataPath + "/";
	}
}
