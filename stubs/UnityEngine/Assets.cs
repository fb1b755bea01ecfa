// Stand-in for the Unity engine: assets. Resources.Load finds text assets only: a file <path>.bytes, .txt or .json
// under Resources/ beside the program (the game's Resources folder is copied there); everything else, and
// AssetBundle.Load, gives null. Caching has nothing cached.
using System;

namespace UnityEngine
{
	public class TextAsset : Object
	{
		readonly byte[] m_Bytes;

		public TextAsset() : this("") { }
		public TextAsset(string text) { m_Bytes = System.Text.Encoding.UTF8.GetBytes(text ?? ""); }
		internal TextAsset(byte[] bytes) { m_Bytes = bytes; }

		public string text { get { return System.Text.Encoding.UTF8.GetString(m_Bytes); } }
		public byte[] bytes { get { return (byte[])m_Bytes.Clone(); } }
		public override string ToString() { return text; }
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
		static readonly string[] TextExtensions = { ".bytes", ".txt", ".json" };

		public static Object Load(string path) { return Load(path, typeof(Object)); }
		public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }

		public static Object Load(string path, Type systemTypeInstance)
		{
			if (systemTypeInstance != null && !systemTypeInstance.IsAssignableFrom(typeof(TextAsset))) return null;
			foreach (string extension in TextExtensions)
			{
				string file = System.IO.Path.Combine(AppContext.BaseDirectory, "Resources", path + extension);
				if (System.IO.File.Exists(file)) return new TextAsset(System.IO.File.ReadAllBytes(file)) { name = System.IO.Path.GetFileName(path) };
			}
			return null;
		}
		public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation(); }
		public static void UnloadAsset(Object assetToUnload) { }
	}

	public sealed class AssetBundle : Object
	{
		public Object mainAsset { get { return null; } }
		public Object Load(string name) { return null; }
		public Object Load(string name, Type type) { return null; }
		public bool Contains(string name) { return false; }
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
