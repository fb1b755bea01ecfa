using UnityEngine;

/// <summary>
/// Loads the assets shipped with the application (Resources). A path with no asset gives null,
/// and the callers fall back as they do for a missing resource.
/// </summary>
public static class AssetLoader
{
	public static Object Load( string path )
	{
		return Resources.Load( path );
	}

	public static T Load<T>( string path ) where T : Object
	{
		return Resources.Load( path, typeof( T ) ) as T;
	}

	/// <summary>The bytes of a binary asset (a TextAsset such as "LevelData/11000_Msg"), or null.</summary>
	public static byte[] LoadBinary( string path )
	{
		TextAsset asset = Resources.Load( path, typeof( TextAsset ) ) as TextAsset;
		if( asset == null )
		{
			return null;
		}
		return asset.bytes;
	}
}
