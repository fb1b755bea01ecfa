/*
 * Turns each screen's request into atlas indices and feeds one download coroutine. Every
 * SetRequest method collects positive, deduplicated ids from ClientData into a list.
 * RequestUnitIds or RequestAcceIds maps that list to atlas indices through the table, queues the
 * bundled atlases and raises a refresh flag. StartDownload runs Download only when it is not
 * already running, so requests made during a download join the same queues and the running loop
 * takes them. When both queues are empty, Download refreshes the icon managers whose flag is set
 * and clears all three flags that IsLoading reads.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Makes sure the icon atlases a screen is about to show are there. Unit and accessory icons
/// are spread over atlases (IconAtlasTable: which atlas holds which icon, and which atlases come
/// as downloadable bundles rather than with the application). Each SetRequest gathers the units
/// or accessories of one list, asks the table for their atlases, queues the bundled ones not yet
/// downloaded, and once those are tried hands the atlases to UnitIconManager and
/// AccessoryIconManager (SettingResource). IsLoading is true until then. A bundle the server
/// cannot give is skipped, and its icons stay blank. Without a table nothing is requested.
/// Accessory ids are the ids of the units they are made from.
/// </summary>
public class IconAssetBundleManager : Singleton<IconAssetBundleManager>
{
	private const int PRESENT_TYPE_UNIT = 4;	// present_type of a unit gift

	public IconAtlasTable m_IconAtlasTbl = null;

	/// <summary>
	/// Atlas indices waiting for Download, one list for units and one for accessories. Contains
	/// keeps an index from being queued twice while it waits. Once Download removes it, a later
	/// request can queue it again, and Download skips it if the loader already holds it.
	/// </summary>
	private List<int> m_UnitRequests = new List<int>();
	private List<int> m_AcceRequests = new List<int>();
	/// <summary>
	/// Set by every request that reaches the table and cleared only at the end of Download, so
	/// IsLoading stays true until SettingResource has run, even when nothing was queued.
	/// </summary>
	private bool m_RefreshUnit;
	private bool m_RefreshAcce;
	/// <summary>
	/// Guards against a second Download coroutine; it is true from StartDownload until the last
	/// line of Download.
	/// </summary>
	private bool m_Downloading;

	public void SetIconAtlasTable( IconAtlasTable table )
	{
		m_IconAtlasTbl = table;
		// With a null table, every request method returns before queueing, so nothing is loaded
		// and IsLoading is unchanged.
		if( m_IconAtlasTbl != null )
		{
			m_IconAtlasTbl.Init();
		}
	}

	public bool IsLoading()
	{
		return ( m_Downloading || m_RefreshUnit || m_RefreshAcce );
	}

	#region Unit icon requests

	public void SetRequestUnitIcon( string[] iconNames )
	{
		if( m_IconAtlasTbl == null || iconNames == null )
		{
			return;
		}
		// Names go straight to the table, skipping the id gathering the other unit requests do.
		RequestUnitAtlases( m_IconAtlasTbl.GetUnitAtlasIndices( iconNames ) );
	}

	/// <param name="withEvolution">also the units they evolve into</param>
	public void SetRequestUnitIconByPlayerUnits( bool withEvolution )
	{
		List<int> ids = new List<int>();
		List<MasterDataRTD.UnitData> units = ClientData.m_PlayerUnits;
		if( units != null )
		{
			for( int i = 0; i < units.Count; i++ )
			{
				if( units[i] == null )
				{
					continue;
				}
				AddId( ids, units[i].unit_id );
				// With evolution, each unit also adds its evolution id and its four ultimate ids;
				// AddId drops any that are 0 or below.
				if( withEvolution && units[i].master != null )
				{
					MasterDataRTD.UnitMaster master = units[i].master;
					AddId( ids, master.rev_unit_id );
					AddId( ids, master.ultimate_rev_unit_id_fire );
					AddId( ids, master.ultimate_rev_unit_id_water );
					AddId( ids, master.ultimate_rev_unit_id_shine );
					AddId( ids, master.ultimate_rev_unit_id_dark );
				}
			}
		}
		RequestUnitIds( ids );
	}

	/// <summary>The units wearing the player's accessories.</summary>
	public void SetRequestUnitIconByPlayerAcces()
	{
		List<int> ids = new List<int>();
		List<MasterDataRTD.AccessoryData> acces = ClientData.m_PlayerAccessories;
		List<MasterDataRTD.UnitData> units = ClientData.m_PlayerUnits;
		if( acces != null && units != null )
		{
			for( int i = 0; i < acces.Count; i++ )
			{
				// Accessories whose equip_instance_id is 0 are skipped. Each other one adds the
				// first player unit with that instance_id, and one with no match adds nothing. The
				// scan is linear, so the cost grows with accessories times units.
				if( acces[i] == null || acces[i].equip_instance_id == 0 )
				{
					continue;
				}
				for( int j = 0; j < units.Count; j++ )
				{
					if( units[j] != null && units[j].instance_id == acces[i].equip_instance_id )
					{
						AddId( ids, units[j].unit_id );
						break;
					}
				}
			}
		}
		RequestUnitIds( ids );
	}

	public void SetRequestUnitIconByParty()
	{
		List<int> ids = new List<int>();
		AddPartyUnits( ids );
		RequestUnitIds( ids );
	}

	public void SetRequestUnitIconByPartyAndHelpers()
	{
		List<int> ids = new List<int>();
		AddPartyUnits( ids );
		if( ClientData.m_Helpers != null )
		{
			for( int i = 0; i < ClientData.m_Helpers.Length; i++ )
			{
				if( ClientData.m_Helpers[i] != null )
				{
					AddId( ids, ClientData.m_Helpers[i].unit_id );
				}
			}
		}
		RequestUnitIds( ids );
	}

	public void SetRequestUnitIconByFriends()
	{
		RequestUnitIds( GetFriendUnits( ClientData.m_Friends ) );
	}

	public void SetRequestUnitIconByFriendsApply()
	{
		RequestUnitIds( GetFriendUnits( ClientData.m_FriendsApply ) );
	}

	public void SetRequestUnitIconByFriendsPost()
	{
		RequestUnitIds( GetFriendUnits( ClientData.m_FriendsPost ) );
	}

	/// <summary>The units offered as first friends to a new player.</summary>
	public void SetRequestUnitIconByFirstFriends()
	{
		// The array is copied as it is, without AddId, so its entries are neither filtered for 0
		// nor deduplicated.
		RequestUnitIds( new List<int>( GlobalDefines.FIRST_FRIEND_ID ) );
	}

	public void SetRequestUnitIconByPresents()
	{
		List<int> ids = new List<int>();
		// m_Presents is read without a null check, so it must exist when this is called.
		for( int i = 0; i < ClientData.m_Presents.Count; i++ )
		{
			CommunicationRTD.PresentData present = ClientData.m_Presents[i];
			if( present != null && present.present_type == PRESENT_TYPE_UNIT )
			{
				AddId( ids, present.present_param_0 );
			}
		}
		RequestUnitIds( ids );
	}

	public void SetRequestUnitIconByLoginBonus()
	{
		List<int> ids = new List<int>();
		MasterDataRTD.MonthlyLoginBonusMaster[] bonus = ClientData.m_MonthlyLoginBonusMaster;
		if( bonus != null )
		{
			for( int i = 0; i < bonus.Length; i++ )
			{
				if( bonus[i] != null && bonus[i].present_type == PRESENT_TYPE_UNIT )
				{
					AddId( ids, bonus[i].present_param );
				}
			}
		}
		RequestUnitIds( ids );
	}

	/// <summary>The units dropped in the quest just played and in the saved results.</summary>
	public void SetRequestUnitIconByQuestResult()
	{
		List<int> ids = new List<int>();
		// Books of the current drop come first, then those of each saved result; AddId
		// deduplicates across all of them.
		AddBooks( ids, ClientData.m_Books );
		if( ClientData.m_QuestResult != null )
		{
			for( int i = 0; i < ClientData.m_QuestResult.Count; i++ )
			{
				if( ClientData.m_QuestResult[i] != null )
				{
					AddBooks( ids, ClientData.m_QuestResult[i].m_Books );
				}
			}
		}
		RequestUnitIds( ids );
	}

	/// <summary>Every unit of the unit master, as the library lists them all.</summary>
	public void SetRequestUnitIconByUnitLibrary()
	{
		List<int> ids = new List<int>();
		if( ClientData.m_UnitMaster != null )
		{
			for( int i = 0; i < ClientData.m_UnitMaster.Length; i++ )
			{
				if( ClientData.m_UnitMaster[i] != null )
				{
					AddId( ids, ClientData.m_UnitMaster[i].id );
				}
			}
		}
		RequestUnitIds( ids );
	}

	/// <summary>The units of the spirit collection.</summary>
	public void SetRequestUnitIconByYorishiroLibrary()
	{
		List<int> ids = new List<int>();
		if( ClientData.m_SpiritsCollectionMaster != null )
		{
			for( int i = 0; i < ClientData.m_SpiritsCollectionMaster.Length; i++ )
			{
				if( ClientData.m_SpiritsCollectionMaster[i] != null )
				{
					AddId( ids, (int)ClientData.m_SpiritsCollectionMaster[i].unit_id );
				}
			}
		}
		RequestUnitIds( ids );
	}

	/// <summary>
	/// The area reward list. The reward rows do not say which units they give, so every bundled
	/// unit atlas is made sure of.
	/// </summary>
	public void SetRequestUnitIconByAreaReward( int category )
	{
		if( m_IconAtlasTbl == null )
		{
			return;
		}
		List<int> atlases = new List<int>();
		// Every index from 0 to unitIconAtlasNum - 1 is passed; for example, 3 gives [0, 1, 2].
		// RequestUnitAtlases then keeps only the bundled ones.
		for( int i = 0; i < m_IconAtlasTbl.unitIconAtlasNum; i++ )
		{
			atlases.Add( i );
		}
		RequestUnitAtlases( atlases.ToArray() );
	}

	#endregion

	#region Accessory icon requests

	public void SetRequestAcceIconByPlayerAcces()
	{
		List<int> ids = new List<int>();
		List<MasterDataRTD.AccessoryData> acces = ClientData.m_PlayerAccessories;
		if( acces != null )
		{
			for( int i = 0; i < acces.Count; i++ )
			{
				if( acces[i] != null )
				{
					AddId( ids, acces[i].unit_id );
				}
			}
		}
		RequestAcceIds( ids );
	}

	/// <summary>The accessories the player's units can be made into (same id as the unit).</summary>
	public void SetRequestAcceIconByPlayerUnits()
	{
		List<int> ids = new List<int>();
		List<MasterDataRTD.UnitData> units = ClientData.m_PlayerUnits;
		if( units != null )
		{
			for( int i = 0; i < units.Count; i++ )
			{
				if( units[i] != null )
				{
					AddId( ids, units[i].unit_id );
				}
			}
		}
		RequestAcceIds( ids );
	}

	public void SetRequestAcceIconByPartyAndHelpers()
	{
		List<int> ids = new List<int>();
		// m_UnitParty is read without a null check, as in AddPartyUnits.
		for( int i = 0; i < ClientData.m_UnitParty.Count; i++ )
		{
			ClientData.UnitParty member = ClientData.m_UnitParty[i];
			if( member != null && member.unit != null )
			{
				AddAccessories( ids, member.unit.accessories );
			}
		}
		if( ClientData.m_Helpers != null )
		{
			for( int i = 0; i < ClientData.m_Helpers.Length; i++ )
			{
				if( ClientData.m_Helpers[i] != null )
				{
					// Helpers carry their accessories as equip_acce entries, not as an
					// AccessoryData array like party units.
					AddEquipAcce( ids, ClientData.m_Helpers[i].equip_acce );
				}
			}
		}
		RequestAcceIds( ids );
	}

	public void SetRequestAcceIconByFriends()
	{
		RequestAcceIds( GetFriendAcces( ClientData.m_Friends ) );
	}

	public void SetRequestAcceIconByFriendsApply()
	{
		RequestAcceIds( GetFriendAcces( ClientData.m_FriendsApply ) );
	}

	public void SetRequestAcceIconByFriendsPost()
	{
		RequestAcceIds( GetFriendAcces( ClientData.m_FriendsPost ) );
	}

	#endregion

	#region Gathering

	private static void AddId( List<int> ids, int id )
	{
		// Drops ids of 0 or below and repeats. For example, adding 5, 0, 5, 7 leaves [5, 7].
		// Contains makes each add linear in the list size.
		if( id > 0 && !ids.Contains( id ) )
		{
			ids.Add( id );
		}
	}

	private static void AddPartyUnits( List<int> ids )
	{
		for( int i = 0; i < ClientData.m_UnitParty.Count; i++ )
		{
			ClientData.UnitParty member = ClientData.m_UnitParty[i];
			if( member != null && member.unit != null )
			{
				AddId( ids, member.unit.unit_id );
			}
		}
	}

	private static void AddBooks( List<int> ids, List<ClientData.DropBooks> books )
	{
		if( books == null )
		{
			return;
		}
		for( int i = 0; i < books.Count; i++ )
		{
			if( books[i] != null )
			{
				AddId( ids, books[i].id );
			}
		}
	}

	private static void AddAccessories( List<int> ids, MasterDataRTD.AccessoryData[] acces )
	{
		if( acces == null )
		{
			return;
		}
		for( int i = 0; i < acces.Length; i++ )
		{
			if( acces[i] != null )
			{
				AddId( ids, acces[i].unit_id );
			}
		}
	}

	private static void AddEquipAcce( List<int> ids, CommunicationRTD.FriendEquipAccessory[] equip )
	{
		if( equip == null )
		{
			return;
		}
		for( int i = 0; i < equip.Length; i++ )
		{
			if( equip[i] != null )
			{
				AddId( ids, equip[i].unit_id );
			}
		}
	}

	private static List<int> GetFriendUnits( List<CommunicationRTD.FriendData> friends )
	{
		List<int> ids = new List<int>();
		if( friends != null )
		{
			for( int i = 0; i < friends.Count; i++ )
			{
				if( friends[i] != null )
				{
					AddId( ids, friends[i].unit_id );
				}
			}
		}
		return ids;
	}

	private static List<int> GetFriendAcces( List<CommunicationRTD.FriendData> friends )
	{
		List<int> ids = new List<int>();
		if( friends != null )
		{
			for( int i = 0; i < friends.Count; i++ )
			{
				if( friends[i] != null )
				{
					AddEquipAcce( ids, friends[i].equip_acce );
				}
			}
		}
		return ids;
	}

	#endregion

	#region Download

	private void RequestUnitIds( List<int> ids )
	{
		if( m_IconAtlasTbl == null )
		{
			return;
		}
		RequestUnitAtlases( m_IconAtlasTbl.GetUnitAtlasIndices( ids.ToArray() ) );
	}

	private void RequestAcceIds( List<int> ids )
	{
		if( m_IconAtlasTbl == null )
		{
			return;
		}
		// This is the accessory form of RequestUnitAtlases, done inline with the accessory checks
		// of the table.
		int[] atlases = m_IconAtlasTbl.GetAcceAtlasIndices( ids.ToArray() );
		for( int i = 0; i < atlases.Length; i++ )
		{
			if( m_IconAtlasTbl.IsAcceIconAssetBundle( atlases[i] ) && !m_AcceRequests.Contains( atlases[i] ) )
			{
				m_AcceRequests.Add( atlases[i] );
			}
		}
		// This is set even when no atlas was queued, so the accessory manager is still refreshed
		// when Download ends.
		m_RefreshAcce = true;
		StartDownload();
	}

	/// <summary>
	/// This uses m_IconAtlasTbl without a check; every caller returns first when it is null.
	/// </summary>
	private void RequestUnitAtlases( int[] atlases )
	{
		for( int i = 0; i < atlases.Length; i++ )
		{
			if( m_IconAtlasTbl.IsUnitIconAssetBundle( atlases[i] ) && !m_UnitRequests.Contains( atlases[i] ) )
			{
				m_UnitRequests.Add( atlases[i] );
			}
		}
		// This is set even when every atlas is built in or already queued, so SettingResource
		// still runs for units.
		m_RefreshUnit = true;
		StartDownload();
	}

	private void StartDownload()
	{
		if( !m_Downloading )
		{
			m_Downloading = true;
			StartCoroutine( Download() );
		}
	}

	private IEnumerator Download()
	{
		AssetBundleLoader loader = Singleton<AssetBundleLoader>.Instance;
		// Both queues are re-read on each pass, so atlases added during a wait are handled by this
		// same run. Unit atlases are all taken before any accessory atlas.
		while( m_UnitRequests.Count > 0 || m_AcceRequests.Count > 0 )
		{
			bool unit = ( m_UnitRequests.Count > 0 );
			List<int> queue = unit ? m_UnitRequests : m_AcceRequests;
			// The entry is removed before it is tried, so each queued index gets one attempt
			// whether it succeeds or fails.
			int atlas = queue[0];
			queue.RemoveAt( 0 );

			// Without a loader, the queues are simply emptied, and the refresh below still runs.
			if( loader == null )
			{
				continue;
			}
			bool loaded = unit ? loader.IsUnitIconAssetBundle( atlas ) : loader.IsAcceIconAssetBundle( atlas );
			if( loaded )
			{
				continue;
			}

			if( unit )
			{
				loader.StartDownloadAssetBundle_UnitIcon( atlas );
			}
			else
			{
				loader.StartDownloadAssetBundle_AcceIcon( atlas );
			}
			// Polls every 0.016 seconds until the loader reports FINISH or ERROR, so bundles
			// download one at a time.
			while( loader.singlePhase != AssetBundleLoader.E_LOAD_STEP.FINISH &&
			       loader.singlePhase != AssetBundleLoader.E_LOAD_STEP.ERROR )
			{
				yield return new WaitForSeconds( 0.016f );
			}
			// A failed bundle is only logged, and the loop goes on to the next index.
			if( loader.singlePhase == AssetBundleLoader.E_LOAD_STEP.ERROR )
			{
				Debug.LogWarning( ">Icon atlas bundle " + atlas + " is not available." );
			}
		}

		// The icon managers take the atlases now in place.
		if( m_RefreshUnit && m_IconAtlasTbl != null && Singleton<UnitIconManager>.Instance != null )
		{
			Singleton<UnitIconManager>.Instance.SettingResource();
		}
		if( m_RefreshAcce && m_IconAtlasTbl != null && Singleton<AccessoryIconManager>.Instance != null )
		{
			Singleton<AccessoryIconManager>.Instance.SettingResource();
		}
		// The flags are cleared after the refresh, so IsLoading turns false only once the managers
		// have taken the atlases.
		m_RefreshUnit = false;
		m_RefreshAcce = false;
		m_Downloading = false;
	}

	#endregion
}
