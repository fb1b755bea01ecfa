using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Downloads and releases the unit cut-in pictures. Cut-ins are packed ten units to a bundle
/// (AssetBundleLoader.GetAssetBundleID of the unit's flag number) and each bundle remembers what
/// it is kept for (UseType: the party screen, a quest, a battle). Requests queue the bundles
/// not yet loaded and IsLoading stays true until they are all tried; a bundle the server cannot
/// give is skipped, and its pictures come from Resources/CUTIN_PATH, or not at all.
/// A cut-in picture is named "C" and the unit's flag number ("C125"), "_critical" added for the
/// critical one.
/// </summary>
public class CutinAssetBundleManager : Singleton<CutinAssetBundleManager>
{
	[Flags]
	public enum UseType
	{
		QUEST	= 1 << 0,
		BATTLE	= 1 << 1,
		PARTY	= 1 << 2,
	}

	private const string CUTIN_PATH = "Graphics/CutIn/";
	private const string CUTIN_PREFIX = "C";
	private const string CRITICAL_SUFFIX = "_critical";

	/// <summary>Uses of every bundle requested and not released, by bundle id.</summary>
	private Dictionary<int, UseType> m_Uses = new Dictionary<int, UseType>();
	private List<int> m_Requests = new List<int>();
	private bool m_Downloading;

	#region Request

	public bool IsLoading()
	{
		return ( m_Downloading || m_Requests.Count > 0 );
	}

	public void SetRequestByFlagNo( int[] flagNos, UseType useType )
	{
		if( flagNos == null )
		{
			return;
		}
		for( int i = 0; i < flagNos.Length; i++ )
		{
			if( flagNos[i] > 0 )
			{
				Request( AssetBundleLoader.GetAssetBundleID( flagNos[i] ), useType );
			}
		}
		StartDownload();
	}

	/// <summary>The cut-ins of every unit of the party being formed, helper included.</summary>
	public void SetRequestByAllParty( UseType useType )
	{
		SetRequestByFlagNo( GetPartyFlagNos(), useType );
	}

	/// <summary>The cut-ins a quest can show: those of the party going in.</summary>
	public void SetRequestInQuest( UseType useType )
	{
		SetRequestByFlagNo( GetPartyFlagNos(), useType );
	}

	/// <summary>Loads every loaded cut-in bundle again, for new versions from the masters.</summary>
	public void SetRequestRedownload()
	{
		AssetBundleLoader loader = Singleton<AssetBundleLoader>.Instance;
		if( loader != null )
		{
			int[] loaded = loader.GetLoadedCutinABIndices();
			for( int i = 0; i < loaded.Length; i++ )
			{
				loader.UnloadAssetBundleCutin( loaded[i], true );
				UseType use;
				if( !m_Uses.TryGetValue( loaded[i], out use ) )
				{
					use = UseType.PARTY;
				}
				Request( loaded[i], use );
			}
		}
		AssetBundleDefine.isUpdate_Cutin = false;
		StartDownload();
	}

	private void Request( int bundleId, UseType useType )
	{
		UseType use;
		m_Uses.TryGetValue( bundleId, out use );
		m_Uses[ bundleId ] = use | useType;

		AssetBundleLoader loader = Singleton<AssetBundleLoader>.Instance;
		bool loaded = ( loader != null && loader.IsDownloadedCutinAssetBundle( bundleId ) );
		if( !loaded && !m_Requests.Contains( bundleId ) )
		{
			m_Requests.Add( bundleId );
		}
	}

	private static int[] GetPartyFlagNos()
	{
		List<int> flags = new List<int>( 6 );
		for( int i = 0; i < ClientData.m_UnitParty.Count; i++ )
		{
			ClientData.UnitParty member = ClientData.m_UnitParty[i];
			if( member == null || member.unit == null || member.unit.master == null )
			{
				continue;
			}
			int flag = member.unit.master.flag_no;
			if( flag > 0 && !flags.Contains( flag ) )
			{
				flags.Add( flag );
			}
		}
		return flags.ToArray();
	}

	private void StartDownload()
	{
		if( !m_Downloading && m_Requests.Count > 0 && Singleton<AssetBundleLoader>.Instance != null )
		{
			m_Downloading = true;
			StartCoroutine( Download() );
		}
		else if( Singleton<AssetBundleLoader>.Instance == null )
		{
			// Nothing can be fetched without the loader; the requests end unloaded.
			m_Requests.Clear();
		}
	}

	private IEnumerator Download()
	{
		AssetBundleLoader loader = Singleton<AssetBundleLoader>.Instance;
		while( m_Requests.Count > 0 )
		{
			int bundleId = m_Requests[0];
			m_Requests.RemoveAt( 0 );
			if( loader == null || loader.IsDownloadedCutinAssetBundle( bundleId ) )
			{
				continue;
			}

			loader.StartDownloadAssetBundle_Cutin( bundleId );
			while( loader.singlePhase != AssetBundleLoader.E_LOAD_STEP.FINISH &&
			       loader.singlePhase != AssetBundleLoader.E_LOAD_STEP.ERROR )
			{
				yield return new WaitForSeconds( 0.016f );
			}
			if( loader.singlePhase == AssetBundleLoader.E_LOAD_STEP.ERROR )
			{
				Debug.LogWarning( ">Cutin asset bundle " + bundleId + " is not available." );
			}
		}
		m_Downloading = false;
	}

	#endregion

	#region Release

	/// <summary>Stops keeping bundles for useType; a bundle kept for nothing else is unloaded.</summary>
	public void ReleaseAssetBundle( UseType useType )
	{
		ReleaseWhere( delegate( int id, UseType use ) { return use & ~useType; } );
	}

	/// <summary>Keeps bundles only for the uses in keepType; the rest are unloaded.</summary>
	public void ReleaseAssetBundle_InverseUseType( UseType keepType )
	{
		ReleaseWhere( delegate( int id, UseType use ) { return use & keepType; } );
	}

	/// <summary>Drops the party use of bundles no unit of the current party needs.</summary>
	public void ReleaseUnusedPartyCutin()
	{
		List<int> needed = new List<int>();
		int[] flags = GetPartyFlagNos();
		for( int i = 0; i < flags.Length; i++ )
		{
			needed.Add( AssetBundleLoader.GetAssetBundleID( flags[i] ) );
		}
		ReleaseWhere( delegate( int id, UseType use ) {
			return needed.Contains( id ) ? use : ( use & ~UseType.PARTY );
		} );
	}

	public void ReleaseAllAssetBundle()
	{
		m_Requests.Clear();
		m_Uses.Clear();
		if( Singleton<AssetBundleLoader>.Instance != null )
		{
			Singleton<AssetBundleLoader>.Instance.UnloadAssetBundleAllCutin( true );
		}
	}

	private void ReleaseWhere( Func<int, UseType, UseType> remainingUse )
	{
		AssetBundleLoader loader = Singleton<AssetBundleLoader>.Instance;
		List<int> ids = new List<int>( m_Uses.Keys );
		for( int i = 0; i < ids.Count; i++ )
		{
			int id = ids[i];
			UseType rest = remainingUse( id, m_Uses[ id ] );
			if( rest != 0 )
			{
				m_Uses[ id ] = rest;
				continue;
			}
			m_Uses.Remove( id );
			m_Requests.Remove( id );
			if( loader != null )
			{
				loader.UnloadAssetBundleCutin( id, true );
			}
		}
	}

	#endregion

	#region Texture

	/// <summary>The cut-in picture of the unit with this flag number, or null.</summary>
	public static Texture2D GetTexture( int flagNo )
	{
		return LoadTexture( flagNo, CUTIN_PREFIX + flagNo );
	}

	/// <summary>
	/// The cut-in named in the masters: a unit's icon name stands for that unit's cut-in,
	/// any other name ("C15012") is the picture's own name.
	/// </summary>
	public static Texture2D GetTextureByMDBIconName( string iconName, bool critical )
	{
		if( string.IsNullOrEmpty( iconName ) )
		{
			return null;
		}
		string name = iconName;
		if( IsUnitCutin( ref name ) )
		{
			name = CUTIN_PREFIX + ConvertMDBIconNameToFlagNo( name );
		}

		int flagNo;
		if( !name.StartsWith( CUTIN_PREFIX ) || !int.TryParse( name.Substring( CUTIN_PREFIX.Length ), out flagNo ) )
		{
			flagNo = 0;
		}
		if( critical )
		{
			name += CRITICAL_SUFFIX;
		}
		return LoadTexture( flagNo, name );
	}

	/// <summary>
	/// True when the name is a unit's icon name (a unit cut-in). The name is trimmed in place.
	/// </summary>
	public static bool IsUnitCutin( ref string iconName )
	{
		if( iconName == null )
		{
			return false;
		}
		iconName = iconName.Trim();
		return ( FindUnitByIconName( iconName ) != null );
	}

	/// <summary>The flag number of the unit whose icon name this is; 0 when there is none.</summary>
	public static int ConvertMDBIconNameToFlagNo( string iconName )
	{
		MasterDataRTD.UnitMaster unit = FindUnitByIconName( iconName );
		return ( unit != null ) ? unit.flag_no : 0;
	}

	private static MasterDataRTD.UnitMaster FindUnitByIconName( string iconName )
	{
		if( string.IsNullOrEmpty( iconName ) || ClientData.m_UnitMaster == null )
		{
			return null;
		}
		for( int i = 0; i < ClientData.m_UnitMaster.Length; i++ )
		{
			MasterDataRTD.UnitMaster unit = ClientData.m_UnitMaster[i];
			if( unit != null && unit.icon_name == iconName )
			{
				return unit;
			}
		}
		return null;
	}

	/// <summary>From the cut-in bundle holding flagNo when it is loaded, otherwise from Resources.</summary>
	private static Texture2D LoadTexture( int flagNo, string name )
	{
		Texture2D tex = null;
		AssetBundleLoader loader = Singleton<AssetBundleLoader>.Instance;
		if( flagNo > 0 && loader != null )
		{
			AssetBundle bundle = loader.GetCutinAssetBundle( AssetBundleLoader.GetAssetBundleID( flagNo ) );
			if( bundle != null )
			{
				tex = bundle.Load( name, typeof( Texture2D ) ) as Texture2D;
			}
		}
		if( tex == null )
		{
			tex = Resources.Load( CUTIN_PATH + name, typeof( Texture2D ) ) as Texture2D;
		}
		return tex;
	}

	#endregion
}
