// Stand-in for the Android native bridge DeviceInfoUtility: the app's files folder is the engine's
// persistent data path.
using UnityEngine;

public class DeviceInfoUtility
{
	public static string GetActivityFilesPath()
	{
		return Application.persistentDataPath;
	}
}
