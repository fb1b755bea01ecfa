/*
 * Loads battle BGM and SE clips by index from sound asset bundles, returning null when the index
 * is 0, the bundle is missing or the clip cannot be loaded.
 */
using UnityEngine;

public class AudioClipLoadHelper
{
	private static void MakeBgmFileName( ref string fileName, int resourceIdx )
	{
		// The index is zero-padded to two digits: 5 gives the prefix plus "05", while 123 gives
		// "123".
		fileName = SoundManager.BGMFileName + resourceIdx.ToString("D2");
	}

	private static void MakeSeFileName( ref string fileName, int resourceIdx )
	{
		SoundManager.GetSeFileName(ref fileName, resourceIdx);
	}

	/// <summary>
	/// バトルBGMのリソース
	/// </summary>
	public static AudioClip GetBgmResource( int resourceIdx )
	{
		// Index 0 means no BGM; any other index also selects that index's own bundle.
		if( 0 == resourceIdx ){
			return null;
		}

		//アセットバンドルを取得
		AssetBundle bundle = AssetBundleLoader.Instance.GetSoundAssetBundle( resourceIdx );
		if(  null == bundle ){
			return null;
		}

		string fileName = string.Empty;
		MakeBgmFileName( ref fileName, resourceIdx );

		AudioClip clip = bundle.Load(fileName, typeof(AudioClip)) as AudioClip;

		return clip;
	}

	/// <summary>
	/// バトルSEのリソース
	/// </summary>
	public static AudioClip GetSeResource( int resourceIdx )
	{
		// SE clips all come from bundle 0, so the index only picks the file name; 0 means none.
		if( 0 == resourceIdx ){
			return null;
		}

		//アセットバンドルを取得
		AssetBundle bundle = AssetBundleLoader.Instance.GetSoundAssetBundle( 0 );
		if(  null == bundle ){
			return null;
		}

		string fileName = string.Empty;
		MakeSeFileName( ref fileName, resourceIdx );

		AudioClip clip = bundle.Load(fileName, typeof(AudioClip)) as AudioClip;
		return clip;
	}
}
