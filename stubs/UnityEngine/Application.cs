// Stand-in for the Unity engine: Application. The data folders come from the setting UNITY_DATA_DIR.
using System.IO;

namespace UnityEngine
{
	public static class Application
	{
		static string Root
		{
			get
			{
				string dir = System.Environment.GetEnvironmentVariable("UNITY_DATA_DIR");
				return string.IsNullOrEmpty(dir) ? Path.Combine(Directory.GetCurrentDirectory(), "UnityData") : dir;
			}
		}

		public static string persistentDataPath { get { return Path.Combine(Root, "persistent"); } }
		public static string temporaryCachePath { get { return Path.Combine(Root, "cache"); } }
	}
}
