/*
 * Keeps a small key-to-value store, each value tagged with a service name, in a JSON file under
 * the app's persistent data path, cached in memory. Every public call goes through Load, which
 * reads the file only on first use, on a forced reload or when the path differs from the one last
 * read. Set and Delete change the cached dictionary and then rewrite the whole file from it with
 * Save, which writes to the path Load recorded.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// 端末のキーチェーン. アプリを入れ直しても残る小さな値 (UUID, ユーザーID, チュートリアル進行, バージョン).
/// Application.persistentDataPath の keychain.json に、キーごとに値とサービス名を保存する
/// </summary>
public static class LocalStorage
{
	[System.Serializable]
	public class Item
	{
		public string service;
		public string value;
	}

	private const string FILE_NAME = "keychain.json";

	private static string s_LoadedPath;
	private static Dictionary<string, Item> s_Items;

	private static string FilePath
	{
		get { return Path.Combine(Application.persistentDataPath, FILE_NAME); }
	}

	/// <summary>
	/// 値を保存する. 同じキーがあれば置き換える
	/// </summary>
	public static void SetKeyChainItem(string key, string value, string service)
	{
		Dictionary<string, Item> items = Load(false);
		Item item = new Item();
		item.service = service;
		item.value = value;
		// The indexer replaces an existing entry for the same key instead of throwing.
		items[key] = item;
		Save();
	}

	/// <summary>
	/// 値を取得する. 無ければ null. reload が true ならファイルを読み直してから探す
	/// </summary>
	public static string GetKeyChainItem(string key, bool reload)
	{
		Dictionary<string, Item> items = Load(reload);
		Item item;
		if (key != null && items.TryGetValue(key, out item))
		{
			return item.value;
		}
		return null;
	}

	/// <summary>
	/// 値を削除する
	/// </summary>
	public static void DeleteKeyChainItem(string key)
	{
		Dictionary<string, Item> items = Load(false);
		// The file is rewritten only when a key was actually removed.
		if (key != null && items.Remove(key))
		{
			Save();
		}
	}

	private static Dictionary<string, Item> Load(bool reload)
	{
		string path = FilePath;
		// A missing file, or JSON that parses to null, leaves an empty dictionary as the cache.
		if (s_Items == null || reload || s_LoadedPath != path)
		{
			s_LoadedPath = path;
			s_Items = new Dictionary<string, Item>();
			if (File.Exists(path))
			{
				Dictionary<string, Item> read = LitJson.JsonMapper.ToObject<Dictionary<string, Item>>(File.ReadAllText(path));
				if (read != null)
				{
					s_Items = read;
				}
			}
		}
		return s_Items;
	}

	private static void Save()
	{
		Directory.CreateDirectory(Path.GetDirectoryName(s_LoadedPath));
		File.WriteAllText(s_LoadedPath, LitJson.JsonMapper.ToJson(s_Items));
	}
}
