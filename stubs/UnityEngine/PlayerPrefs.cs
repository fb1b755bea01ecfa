// Stand-in for the Unity engine: PlayerPrefs, kept in a file (prefs.json) under Application.persistentDataPath.
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
	public class PlayerPrefsException : System.Exception
	{
		public PlayerPrefsException(string error) : base(error) { }
	}

	public static class PlayerPrefs
	{
		static string loadedPath;
		static Dictionary<string, string> values;

		static Dictionary<string, string> Values
		{
			get
			{
				string path = Path.Combine(Application.persistentDataPath, "prefs.json");
				if (values == null || loadedPath != path)
				{
					loadedPath = path;
					values = File.Exists(path)
						? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(path))
						: new Dictionary<string, string>();
				}
				return values;
			}
		}

		/// <summary>
		/// Every Set, DeleteKey and DeleteAll writes the file at once, whereas Unity keeps changes
		/// in memory until Save is called or the application quits.
		/// </summary>
		static void Set(string key, string value) { Values[key] = value; Save(); }

		static string Get(string key) { string v; return Values.TryGetValue(key, out v) ? v : null; }

		public static bool HasKey(string key) { return Values.ContainsKey(key); }
		public static void DeleteKey(string key) { if (Values.Remove(key)) Save(); }
		public static void DeleteAll() { Values.Clear(); Save(); }

		public static void Save()
		{
			try
			{
				Dictionary<string, string> v = Values;
				Directory.CreateDirectory(Path.GetDirectoryName(loadedPath));
				File.WriteAllText(loadedPath, JsonSerializer.Serialize(v));
			}
			catch (IOException e) { throw new PlayerPrefsException(e.Message); }
		}

		public static void SetInt(string key, int value) { Set(key, "i:" + value.ToString(CultureInfo.InvariantCulture)); }
		public static void SetFloat(string key, float value) { Set(key, "f:" + value.ToString("R", CultureInfo.InvariantCulture)); }
		public static void SetString(string key, string value) { Set(key, "s:" + value); }

		public static int GetInt(string key, int defaultValue = 0)
		{
			string v = Get(key);
			return v != null && v.StartsWith("i:") ? int.Parse(v.Substring(2), CultureInfo.InvariantCulture) : defaultValue;
		}

		public static float GetFloat(string key, float defaultValue = 0f)
		{
			string v = Get(key);
			return v != null && v.StartsWith("f:") ? float.Parse(v.Substring(2), CultureInfo.InvariantCulture) : defaultValue;
		}

		public static string GetString(string key, string defaultValue = "")
		{
			string v = Get(key);
			return v != null && v.StartsWith("s:") ? v.Substring(2) : defaultValue;
		}
	}
}
