using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Debug log kept in memory for the debug menu's logger view, and written to the console too.
/// Only the newest MAX_LINES lines are kept.
/// </summary>
public static class DebugLogger
{
	public const int MAX_LINES = 100;

	private static readonly List<string> m_Lines = new List<string>( MAX_LINES );

	public static void Log( string message )
	{
		if( m_Lines.Count >= MAX_LINES )
		{
			m_Lines.RemoveAt( 0 );
		}
		m_Lines.Add( message );
		Debug.Log( message );
	}

	public static string[] GetLines()
	{
		return m_Lines.ToArray();
	}

	public static void Clear()
	{
		m_Lines.Clear();
	}
}
