// Stand-in for the Unity engine: Application. The data folders lie under the setting UNITY_DATA_DIR (default
// ./UnityData); the system language comes from the setting UNITY_SYSTEM_LANGUAGE (a SystemLanguage name, default
// English). Level loads are done by the host at the end of the frame (EngineHost.Scenes / SceneLoader). A URL opens
// outside the game, which goes to the background (OnApplicationPause(true)); there is no browser here, so the game is
// back at the start of the next frame (OnApplicationPause(false)).
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public enum RuntimePlatform
	{
		Android = 11,
	}

	public enum SystemLanguage
	{
		English = 10,
		Japanese = 22,
	}

	public static class Application
	{
		struct PendingLoad
		{
			public string Name;
			public int Index;
			public bool Additive;
		}

		static readonly List<PendingLoad> s_Pending = new List<PendingLoad>();
		static string s_LoadedLevelName = "";

		static string Root
		{
			get
			{
				string dir = System.Environment.GetEnvironmentVariable("UNITY_DATA_DIR");
				return string.IsNullOrEmpty(dir) ? Path.Combine(Directory.GetCurrentDirectory(), "UnityData") : dir;
			}
		}

		static string Folder(string name)
		{
			string path = Path.Combine(Root, name);
			Directory.CreateDirectory(path);
			return path;
		}

		public static string persistentDataPath { get { return Folder("persistent"); } }
		public static string dataPath { get { return Path.Combine(Root, "data"); } }

		public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }

		public static SystemLanguage systemLanguage
		{
			get
			{
				string setting = System.Environment.GetEnvironmentVariable("UNITY_SYSTEM_LANGUAGE");
				SystemLanguage language;
				return !string.IsNullOrEmpty(setting) && System.Enum.TryParse(setting, true, out language) ? language : SystemLanguage.English;
			}
		}

		public static int targetFrameRate { get; set; } = -1;
		public static bool isPlaying { get { return true; } }

		static bool s_Away;

		public static void OpenURL(string url)
		{
			Debug.Log("Application.OpenURL: " + url);
			Engine.SendToAll("OnApplicationPause", true);
			s_Away = true;
		}

		internal static void ProcessReturn()
		{
			if (!s_Away) return;
			s_Away = false;
			Engine.SendToAll("OnApplicationPause", false);
		}

		public static void Quit() { EngineHost.QuitRequested = true; }

		public static string loadedLevelName { get { return s_LoadedLevelName; } }
		public static bool isLoadingLevel { get { return s_Pending.Count > 0; } }

		public static void LoadLevel(int index) { Queue(index, false); }
		public static void LoadLevel(string name) { Queue(name, false); }
		public static void LoadLevelAdditive(int index) { Queue(index, true); }
		public static void LoadLevelAdditive(string name) { Queue(name, true); }

		static void Queue(int index, bool additive)
		{
			string[] scenes = EngineHost.Scenes ?? new string[0];
			if (index < 0 || index >= scenes.Length)
			{
				Debug.LogError("Level '" + index + "' couldn't be loaded because it has not been added to the build settings.");
				return;
			}
			s_Pending.Add(new PendingLoad { Name = scenes[index], Index = index, Additive = additive });
		}

		static void Queue(string name, bool additive)
		{
			string[] scenes = EngineHost.Scenes ?? new string[0];
			int index = System.Array.IndexOf(scenes, name);
			if (index < 0 && scenes.Length > 0)
			{
				Debug.LogError("Level '" + name + "' (-1) couldn't be loaded because it has not been added to the build settings.");
				return;
			}
			s_Pending.Add(new PendingLoad { Name = name, Index = index, Additive = additive });
		}

		// At the end of the frame: a plain load destroys what DontDestroyOnLoad does not keep, starts Random again from
		// one seed (a scene meets the same draws on every run, whatever ran before it in the process, so an input list
		// plays alike each time), then the host builds the scene; OnLevelWasLoaded(index) follows a plain load.
		internal static void ProcessLoads()
		{
			if (s_Pending.Count == 0) return;
			PendingLoad[] loads = s_Pending.ToArray();
			foreach (PendingLoad load in loads)
			{
				if (!load.Additive)
				{
					Engine.DestroyForLevelLoad();
					Random.seed = 1;
					s_LoadedLevelName = load.Name;
				}
				if (EngineHost.SceneLoader != null)
				{
					try
					{
						EngineHost.SceneLoader(load.Name);
					}
					catch (System.Exception e)
					{
						Engine.Report(e);
					}
				}
				s_Pending.Remove(load);
				if (!load.Additive) Engine.SendToAll("OnLevelWasLoaded", load.Index);
			}
		}

		internal static void ResetState()
		{
			s_Pending.Clear();
			s_Away = false;
			s_LoadedLevelName = "";
			targetFrameRate = -1;
		}
	}
}
