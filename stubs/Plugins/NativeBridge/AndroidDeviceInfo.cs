// Stand-in for the Android native bridge AndroidDeviceInfo: the device is never in silent mode, and the
// save file it deletes is the preferences store the game's save data is kept in (MySharedPrefsCalls_iOS).
// It derives from the game's Singleton, so it is compiled with the game (Assembly-CSharp), not Plugins.
public class AndroidDeviceInfo : Singleton<AndroidDeviceInfo>
{
	public bool IsSilentMode()
	{
		return false;
	}

	public void DeleteSaveFile()
	{
		MySharedPrefsCalls_iOS.Clear();
		MySharedPrefsCalls_iOS.Commit();
	}
}
