// Stand-in for the Android native bridge AndroidUtilCall: no other app is installed here.
public class AndroidUtilCall
{
	public static bool CheckAppInstalled(string packageName)
	{
		return false;
	}
}
