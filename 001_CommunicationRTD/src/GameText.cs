/*
 * Loads a tab-separated table of keys and texts from a TextAsset into a dictionary. Static lookups
 * go through the most recently constructed instance.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


[Serializable]
public class GameText {
	private const string UNDEFINE_TEXT = "?????";


	public static GameText Instance = null;

	/// <summary>
	/// キーとテキストの対応表
	/// </summary>
	private Dictionary< string, string > m_List = new Dictionary< string, string >();
	public int m_Count;


	public GameText( TextAsset textAsset )
	{
		Instance = this;

		string str = textAsset.text;

		// The first token is the pair count, then keys and texts alternate: "2\ta\tA\tb\tB" stores
		// a→A and b→B. A repeated key or too few tokens makes this throw.
		string[] lines = str.Split('\t');
		//先頭はデータ数
		m_Count = int.Parse(lines[0]);
		for(int n =0; n < m_Count*2; n+=2)
		{
			m_List.Add(lines[n+1],lines[n+2]);
		}
	}


	public static string Get( string key )
	{
		if( Instance == null )
		{
			return "n/a";
		}

		string outText;
		try
		{
			outText = Instance.m_List[key];
		}
		catch
		{
			// A missing key returns the placeholder, while "n/a" above means no table has been
			// loaded.
			outText = UNDEFINE_TEXT;
		}
		return outText;
	}

    public static bool GetText(string key, out string outText)
    {
		if( Instance == null )
		{
            outText = null;
			return false;
		}

        try
        {
            outText = Instance.m_List[key];
            return true;
        }
        catch
        {
            outText = null;
            return false;
        }
    }

    public static bool KeyCheck(string key)
    {
        bool result = false;
        if (Instance != null)
        {
            result = Instance.m_List.ContainsKey(key);
        }
        return result;
    }
}
