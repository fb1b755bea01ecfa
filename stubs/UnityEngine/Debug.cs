// Stand-in for the Unity engine: Debug writes to the console.
namespace UnityEngine
{
	public static class Debug
	{
		public static void Log(object message) { System.Console.WriteLine(message); }
		public static void LogWarning(object message) { System.Console.WriteLine("Warning: " + message); }
		public static void LogError(object message) { System.Console.WriteLine("Error: " + message); }

		// A release build.
		public static bool isDebugBuild { get { return false; } }
	}
}
