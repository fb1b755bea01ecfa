// Stand-in for the Unity engine: assets. Resources.Load finds, under Resources/ beside the program (the game's
// Resources folder is copied there), text assets (a file <path>.bytes, .txt, .json or .xml) and blank prefabs (an empty
// placeholder file <path>.prefab: a game object named after it, which the host may give its scripts and their parts
// (EngineHost.PrefabLoader), no art; kept out of the scene like a prefab asset, the same one on each load); everything
// else gives null. An AssetBundle made from downloaded bytes is a placeholder bundle: the bytes name the blank prefabs it
// holds, one a line, which Load gives the same way; a line "name {json}" is a data asset (a ScriptableObject) whose
// serialized fields the JSON holds, which Load gives as the type asked; anything else in it is null. Caching has nothing
// cached.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class TextAsset : Object
	{
		readonly byte[] m_Bytes;

		public TextAsset(string text) { m_Bytes = System.Text.Encoding.UTF8.GetBytes(text ?? ""); }
		internal TextAsset(byte[] bytes) { m_Bytes = bytes; }

		public string text { get { return System.Text.Encoding.UTF8.GetString(m_Bytes); } }
		public byte[] bytes { get { return (byte[])m_Bytes.Clone(); } }
	}

	public class GUIStyle
	{
		public int fontSize;
		public float fixedWidth;
		public float fixedHeight;
	}

	public sealed class GUISkin : ScriptableObject
	{
		public GUIStyle box = new GUIStyle();
		public GUIStyle button = new GUIStyle();
		public GUIStyle label = new GUIStyle();
		public GUIStyle textArea = new GUIStyle();
		public GUIStyle textField = new GUIStyle();
		public GUIStyle toggle = new GUIStyle();
		public GUIStyle verticalScrollbar = new GUIStyle();
		public GUIStyle verticalScrollbarThumb = new GUIStyle();
		public GUIStyle horizontalScrollbar = new GUIStyle();
		public GUIStyle horizontalScrollbarThumb = new GUIStyle();

		internal override Object CloneObject()
		{
			GUISkin copy = (GUISkin)base.CloneObject();
			foreach (System.Reflection.FieldInfo f in typeof(GUISkin).GetFields())
			{
				GUIStyle style = (GUIStyle)f.GetValue(this);
				if (style != null) f.SetValue(copy, new GUIStyle { fontSize = style.fontSize, fixedWidth = style.fixedWidth, fixedHeight = style.fixedHeight });
			}
			return copy;
		}
	}

	public static class Resources
	{
		static readonly string[] TextExtensions = { ".bytes", ".txt", ".json", ".xml" };
		static readonly Dictionary<string, GameObject> s_Prefabs = new Dictionary<string, GameObject>();

		public static Object Load(string path) { return Load(path, typeof(Object)); }
		public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }

		public static Object Load(string path, Type systemTypeInstance)
		{
			if (systemTypeInstance == null || systemTypeInstance.IsAssignableFrom(typeof(GameObject)))
			{
				GameObject prefab;
				if (s_Prefabs.TryGetValue(path, out prefab)) return prefab;
				string file = System.IO.Path.Combine(AppContext.BaseDirectory, "Resources", path + ".prefab");
				if (System.IO.File.Exists(file))
				{
					prefab = Placeholder(path);
					s_Prefabs[path] = prefab;
					return prefab;
				}
			}
			if (systemTypeInstance != null && !systemTypeInstance.IsAssignableFrom(typeof(TextAsset))) return null;
			foreach (string extension in TextExtensions)
			{
				string file = System.IO.Path.Combine(AppContext.BaseDirectory, "Resources", path + extension);
				if (System.IO.File.Exists(file)) return new TextAsset(System.IO.File.ReadAllBytes(file)) { name = System.IO.Path.GetFileName(path) };
			}
			return null;
		}

		internal static void Reset() { s_Prefabs.Clear(); }

		// Built inactive so that no script wakes while the host fills it, then taken out of the scene's lists (as a prefab
		// asset is) and made active.
		internal static GameObject Placeholder(string path)
		{
			GameObject go = new GameObject(System.IO.Path.GetFileName(path));
			go.m_ActiveSelf = false;
			if (EngineHost.PrefabLoader != null) EngineHost.PrefabLoader(path, go);
			foreach (GameObject part in Engine.Subtree(go))
			{
				Engine.Objects.Remove(part);
				foreach (Component c in part.m_Components)
				{
					if (c is MonoBehaviour) Engine.Behaviours.Remove((MonoBehaviour)c);
				}
			}
			go.m_ActiveSelf = true;
			return go;
		}

		public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation(); }
		public static void UnloadAsset(Object assetToUnload) { }
	}

	public sealed class AssetBundle : Object
	{
		readonly Dictionary<string, GameObject> m_Prefabs = new Dictionary<string, GameObject>();
		readonly Dictionary<string, string> m_Data = new Dictionary<string, string>();

		internal AssetBundle(byte[] bytes)
		{
			foreach (string line in System.Text.Encoding.UTF8.GetString(bytes ?? new byte[0]).Split('\n'))
			{
				string entry = line.Trim();
				int json = entry.IndexOf(" {", StringComparison.Ordinal);
				if (json > 0) m_Data[entry.Substring(0, json)] = entry.Substring(json + 1);
				else if (entry.Length > 0) m_Prefabs[entry] = null;
			}
		}

		public Object Load(string name, Type type)
		{
			string data;
			if (name != null && type != null && typeof(ScriptableObject).IsAssignableFrom(type) && m_Data.TryGetValue(name, out data))
			{
				Object asset = (Object)System.Text.Json.JsonSerializer.Deserialize(data, type, new System.Text.Json.JsonSerializerOptions { IncludeFields = true });
				Serialization.ApplyDefaults(asset);
				asset.name = name;
				return asset;
			}
			GameObject prefab;
			if (name == null || !m_Prefabs.TryGetValue(name, out prefab) || (type != null && !type.IsAssignableFrom(typeof(GameObject)))) return null;
			if (prefab == null)
			{
				prefab = Resources.Placeholder(name);
				m_Prefabs[name] = prefab;
			}
			return prefab;
		}

		public void Unload(bool unloadAllLoadedObjects) { }
	}

	public static class Caching
	{
		public static bool ready { get { return true; } }
		public static int expirationDelay { get; set; } = 150 * 24 * 3600;
		public static bool IsVersionCached(string url, int version) { return false; }
		public static bool MarkAsUsed(string url, int version) { return false; }
		public static bool CleanCache() { return true; }
	}
}
