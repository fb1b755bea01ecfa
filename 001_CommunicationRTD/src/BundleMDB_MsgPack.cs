using System;
using UnityEngine;

/// <summary>
/// The master tables shipped with the application, one MessagePack TextAsset per table named
/// like the cache files ("UNIT_MASTER_Msg"): the ones set on this component, or otherwise those
/// found under Resources/MDB_PATH. Load fills every table that the download cache did not, so a
/// first start has masters before it reaches the server; ReleaseTextAsset lets the assets go.
/// </summary>
public class BundleMDB_MsgPack : MonoBehaviour
{
	private const string MDB_PATH = "MDB/";
	private const string FILE_SUFFIX = "_Msg";

	[SerializeField]
	private TextAsset[] m_MasterFiles = new TextAsset[0];

	public void Load()
	{
		foreach( MasterDataRTD.MASTERDB kind in Enum.GetValues( typeof( MasterDataRTD.MASTERDB ) ) )
		{
			TextAsset asset = FindAsset( kind );
			if( asset == null || ClientData.IsLoadedMasterDB( kind ) )
			{
				continue;
			}
			try {
				ClientData.LoadMasterDB_fromMsgPack( kind, asset.bytes );
			}
			catch( Exception e ) {
				Debug.LogWarning( ">Bundled master " + kind + " is not readable : " + e.Message );
			}
		}
	}

	private TextAsset FindAsset( MasterDataRTD.MASTERDB kind )
	{
		string name = kind.ToString() + FILE_SUFFIX;
		for( int i = 0; i < m_MasterFiles.Length; i++ )
		{
			if( m_MasterFiles[i] != null && m_MasterFiles[i].name == name )
			{
				return m_MasterFiles[i];
			}
		}
		return Resources.Load( MDB_PATH + name, typeof( TextAsset ) ) as TextAsset;
	}

	public void ReleaseTextAsset()
	{
		m_MasterFiles = new TextAsset[0];
	}
}
