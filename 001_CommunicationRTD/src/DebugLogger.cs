using UnityEngine;

/// <summary>
/// Debug log of the debug menu's logger, written to the console.
/// </summary>
public static class DebugLogger
{
	public static void Log( string message )
	{
		Debug.Log( message );
	}
}
