using System.Collections.Generic;

/// <summary>
/// Where the downloadable content (asset bundles and banners) lives and which version of each
/// bundle to fetch. The DLC server is chosen once at start (InitDLCServer, from the saved
/// choice); the replies to get_master and get_quest_info give the version folders, main bundles
/// under ver_folder[0] and quest bundles (maps, enemies) under ver_folder[1]; the asset bundle
/// masters give each bundle's file and version (SetupAssetBundleInfoByMDB). A bundle missing
/// from the masters gets a file name made from its kind and number at version 0.
/// URL: DLC base + version folder + file name.
/// </summary>
public class AssetBundleDefine
{
	/// <summary>DLC servers; saved by name (SaveDataManager.SaveSelectedDLC).</summary>
	public enum DLCServer
	{
		MAIN,
	}

	/// <summary>Kinds of bundle, as the type column of the asset bundle masters.</summary>
	public enum BundleType
	{
		BASIC = 1,			// ユニットモデル等 (AssetBundleLoader.E_DLC_ID)
		SOUND,
		MAP,
		ENEMY,
		UNIT_ICON,
		ACCE_ICON,
		CUTIN,
		COMMON_DATA,
	}

	/// <summary>Index into the version folders.</summary>
	public const int VER_DIR_MAIN = 0;
	public const int VER_DIR_QUEST = 1;

	private static readonly string[] DLC_SERVER_URL = {
		"https://rtd.game-server.example/rtd/dlc/",	// MAIN
	};

	private const string BUNDLE_EXTENSION = ".unity3d";

	[System.Serializable]
	public class AssetBundleInfo
	{
		public int version;
		public string fileName;
		public int verDir;

		public AssetBundleInfo( int version, string fileName, int verDir )
		{
			this.version = version;
			this.fileName = fileName;
			this.verDir = verDir;
		}

		public string GetURL()
		{
			return GetDLC_URL() + GetVersionDir( verDir ) + fileName;
		}

		public int GetVersion()
		{
			return version;
		}
	}

	private static DLCServer m_DLCServer = DLCServer.MAIN;
	private static string[] m_VersionDir = new string[0];

	private static Dictionary<int, Dictionary<int, AssetBundleInfo>> m_BundleInfo = new Dictionary<int, Dictionary<int, AssetBundleInfo>>();
	private static Dictionary<string, AssetBundleInfo> m_EnemyBundleInfo = new Dictionary<string, AssetBundleInfo>();

	/// <summary>Set when new masters carry a different cut-in bundle version than before.</summary>
	public static bool isUpdate_Cutin = false;

	#region DLC server

	public static void InitDLCServer()
	{
		m_DLCServer = SaveDataManager.LoadSelectedDLC();
	}

	public static DLCServer GetDefaultDLCServer()
	{
		return DLCServer.MAIN;
	}

	public static string GetDLC_URL()
	{
		int index = (int)m_DLCServer;
		if( index < 0 || index >= DLC_SERVER_URL.Length )
		{
			index = (int)GetDefaultDLCServer();
		}
		return DLC_SERVER_URL[ index ];
	}

	#endregion

	#region Version folder

	public static void SetupVersionDirByResponseGetMaster( CommunicationRTD.ResponseGetMaster_Hash res )
	{
		if( res != null )
		{
			SetVersionDir( res.ver_folder );
		}
	}

	public static void SetupVersionDirByGetQuestInfo( CommunicationRTD.ResponseGetQuestInfo res )
	{
		if( res != null )
		{
			SetVersionDir( res.ver_folder );
		}
	}

	/// <summary>A reply without folders keeps the ones known.</summary>
	private static void SetVersionDir( string[] folders )
	{
		if( folders == null || folders.Length == 0 )
		{
			return;
		}
		string[] dirs = new string[ folders.Length ];
		for( int i = 0; i < folders.Length; i++ )
		{
			string dir = folders[i] ?? string.Empty;
			// Each folder is used as a path part, so it ends with a slash.
			if( dir.Length > 0 && !dir.EndsWith( "/" ) )
			{
				dir += "/";
			}
			dirs[i] = dir;
		}
		m_VersionDir = dirs;
	}

	private static string GetVersionDir( int index )
	{
		if( index < 0 || index >= m_VersionDir.Length )
		{
			return string.Empty;
		}
		return m_VersionDir[ index ];
	}

	#endregion

	#region Bundle info

	/// <summary>Rebuilds the bundle table from the main and quest asset bundle masters.</summary>
	public static void SetupAssetBundleInfoByMDB()
	{
		Dictionary<int, AssetBundleInfo> oldCutin = GetTable( BundleType.CUTIN );

		m_BundleInfo = new Dictionary<int, Dictionary<int, AssetBundleInfo>>();
		m_EnemyBundleInfo = new Dictionary<string, AssetBundleInfo>();

		AddMasters( ClientData.m_MainAssetBundleMaster, VER_DIR_MAIN );
		AddMasters( ClientData.m_QuestAssetBundleMaster, VER_DIR_QUEST );

		// A cut-in bundle counts as updated when it was known before with another version.
		Dictionary<int, AssetBundleInfo> newCutin = GetTable( BundleType.CUTIN );
		foreach( KeyValuePair<int, AssetBundleInfo> kv in newCutin )
		{
			AssetBundleInfo old;
			if( oldCutin.TryGetValue( kv.Key, out old ) && old.version != kv.Value.version )
			{
				isUpdate_Cutin = true;
				break;
			}
		}
	}

	private static void AddMasters( MasterDataRTD.AssetBundleMaster[] masters, int verDir )
	{
		if( masters == null )
		{
			return;
		}
		for( int i = 0; i < masters.Length; i++ )
		{
			MasterDataRTD.AssetBundleMaster master = masters[i];
			if( master == null || string.IsNullOrEmpty( master.name ) )
			{
				continue;
			}
			string fileName = master.name.EndsWith( BUNDLE_EXTENSION ) ? master.name : master.name + BUNDLE_EXTENSION;
			AssetBundleInfo info = new AssetBundleInfo( master.version, fileName, verDir );

			if( master.type == (int)BundleType.ENEMY )
			{
				m_EnemyBundleInfo[ master.name.Replace( BUNDLE_EXTENSION, string.Empty ) ] = info;
			}
			else
			{
				Dictionary<int, AssetBundleInfo> table;
				if( !m_BundleInfo.TryGetValue( master.type, out table ) )
				{
					table = new Dictionary<int, AssetBundleInfo>();
					m_BundleInfo.Add( master.type, table );
				}
				table[ master.id ] = info;
			}
		}
	}

	private static Dictionary<int, AssetBundleInfo> GetTable( BundleType type )
	{
		Dictionary<int, AssetBundleInfo> table;
		if( m_BundleInfo.TryGetValue( (int)type, out table ) )
		{
			return table;
		}
		return new Dictionary<int, AssetBundleInfo>();
	}

	private static AssetBundleInfo GetInfo( BundleType type, int id, int verDir )
	{
		AssetBundleInfo info;
		if( GetTable( type ).TryGetValue( id, out info ) )
		{
			return info;
		}
		// Example: cut-in bundle 3 not in the masters is "cutin_00003.unity3d" at version 0.
		return new AssetBundleInfo( 0, type.ToString().ToLower() + "_" + id.ToString( "D5" ) + BUNDLE_EXTENSION, verDir );
	}

	public static AssetBundleInfo GetBasicBundleInfo( int id )
	{
		return GetInfo( BundleType.BASIC, id, VER_DIR_MAIN );
	}

	public static AssetBundleInfo GetSoundBundleInfo( int id )
	{
		return GetInfo( BundleType.SOUND, id, VER_DIR_MAIN );
	}

	public static AssetBundleInfo GetMapBundleInfo( int mapID )
	{
		return GetInfo( BundleType.MAP, mapID, VER_DIR_QUEST );
	}

	public static AssetBundleInfo GetUnitIconBundleInfo( int atlasID )
	{
		return GetInfo( BundleType.UNIT_ICON, atlasID, VER_DIR_MAIN );
	}

	public static AssetBundleInfo GetAcceIconBundleInfo( int atlasID )
	{
		return GetInfo( BundleType.ACCE_ICON, atlasID, VER_DIR_MAIN );
	}

	public static AssetBundleInfo GetCutinBundleInfo( int id )
	{
		return GetInfo( BundleType.CUTIN, id, VER_DIR_MAIN );
	}

	public static AssetBundleInfo GetCommonDataBundleInfo( int id )
	{
		return GetInfo( BundleType.COMMON_DATA, id, VER_DIR_MAIN );
	}

	/// <summary>The bundle of an enemy prefab, by prefab name.</summary>
	public static AssetBundleInfo GetEnemyBundleInfo( string bundleName )
	{
		AssetBundleInfo info;
		if( bundleName != null && m_EnemyBundleInfo.TryGetValue( bundleName, out info ) )
		{
			return info;
		}
		return new AssetBundleInfo( 0, bundleName + BUNDLE_EXTENSION, VER_DIR_QUEST );
	}

	#endregion
}
