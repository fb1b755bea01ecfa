// Stand-in for the Unity engine: Debug writes to the console. A development build is the setting
// UNITY_DEVELOPMENT_BUILD=1; without it the build is a release build.
namespace UnityEngine
{
	public static class Debug
	{
		public static void Log(object message) { System.Console.WriteLine(message); }
		public static void LogWarning(object message) { System.Console.WriteLine("Warning: " + message); }
		public static void LogError(object message) { System.Console.WriteLine("Error: " + message); }

		public static bool isDebugBuild { get { return System.Environment.GetEnvironmentVariable("UNITY_DEVELOPMENT_BUILD") == "1"; } }
	}
}
