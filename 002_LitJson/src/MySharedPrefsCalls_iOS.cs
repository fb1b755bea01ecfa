/*
 * Exposes a static preference store on top of Unity's PlayerPrefs. Each getter checks HasKey first
 * and returns the caller's default when the key is absent. Booleans are saved as ints 1 or 0 and
 * longs as decimal strings, so they must be read back through the matching getter. Put methods
 * return true unconditionally, while Commit reports whether PlayerPrefs.Save succeeded.
 */
using UnityEngine;

public class MySharedPrefsCalls_iOS : MonoBehaviour
{
	public static void Release()
	{
	}

	public static void DeleteOldData()
	{
	}

	public static void SetDefaultPreferences()
	{
	}

	public static void SetPreferences(string prefsName)
	{
	}

	public static bool Contains(string key)
	{
		return PlayerPrefs.HasKey(key);
	}

	public static void Remove(string key)
	{
		PlayerPrefs.DeleteKey(key);
	}

	public static void Clear()
	{
		PlayerPrefs.DeleteAll();
	}

	/// <summary>
	/// A PlayerPrefsException is logged and yields false; any other exception propagates to the
	/// caller.
	/// </summary>
	public static bool Commit()
	{
		bool result = false;
		try
		{
			PlayerPrefs.Save();
			result = true;
		}
		catch (PlayerPrefsException ex)
		{
			Debug.LogError(ex.Message + "\n" + ex.StackTrace);
		}
		return result;
	}

	public static bool GetBoolean(string key, bool defValue)
	{
		if (PlayerPrefs.HasKey(key))
		{
			// Only a stored 1 reads as true; 0, 2 or -1 all read as false.
			return PlayerPrefs.GetInt(key) == 1;
		}
		return defValue;
	}

	public static float GetFloat(string key, float defValue)
	{
		if (PlayerPrefs.HasKey(key))
		{
			return PlayerPrefs.GetFloat(key);
		}
		return defValue;
	}

	public static int GetInt(string key, int defValue)
	{
		if (PlayerPrefs.HasKey(key))
		{
			return PlayerPrefs.GetInt(key);
		}
		return defValue;
	}

	public static long GetLong(string key, long defValue)
	{
		if (PlayerPrefs.HasKey(key))
		{
			// Throws if the key holds a non-numeric string, for example one written by PutString.
			return long.Parse(PlayerPrefs.GetString(key));
		}
		return defValue;
	}

	public static string GetString(string key, string defValue)
	{
		if (PlayerPrefs.HasKey(key))
		{
			return PlayerPrefs.GetString(key);
		}
		return defValue;
	}

	public static bool PutBoolean(string key, bool Value)
	{
		PlayerPrefs.SetInt(key, Value ? 1 : 0);
		return true;
	}

	public static bool PutFloat(string key, float Value)
	{
		PlayerPrefs.SetFloat(key, Value);
		return true;
	}

	public static bool PutInt(string key, int Value)
	{
		PlayerPrefs.SetInt(key, Value);
		return true;
	}

	public static bool PutLong(string key, long Value)
	{
		PlayerPrefs.SetString(key, Value.ToString());
		return true;
	}

	public static bool PutString(string key, string Value)
	{
		PlayerPrefs.SetString(key, Value);
		return true;
	}
}
