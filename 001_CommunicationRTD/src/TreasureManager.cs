using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps the treasure chests standing on the field. LevelPanel places a chest while its cell is
/// in view and gives it back when the cell scrolls away; a chest that was taken (Killed) is let
/// go once it has faded. The cell's treasure id selects the kind (Treasure.Type, 1 to 6; higher
/// ids wrap round). A chest is made from the prefab when one is set, otherwise as a bare object
/// with a Treasure and an animated child, so nothing is drawn.
/// </summary>
public class TreasureManager : Singleton<TreasureManager>
{
	private const int TREASURE_TYPE_NUM = 6;

	[SerializeField]
	private GameObject m_TreasurePrefab = null;

	/// <summary>Get animations by Treasure.Type (index 0 unused). Optional.</summary>
	[SerializeField]
	private Animation[] m_GetAnimations = new Animation[0];

	private List<Treasure> m_TreasureList = new List<Treasure>( 32 );

	void LateUpdate()
	{
		for( int i = m_TreasureList.Count - 1; i >= 0; i-- )
		{
			Treasure treasure = m_TreasureList[i];
			if( treasure == null )
			{
				m_TreasureList.RemoveAt( i );
				continue;
			}
			if( treasure.CanRelease() )
			{
				m_TreasureList.RemoveAt( i );
				Destroy( treasure.gameObject );
			}
		}
	}

	/// <summary>
	/// The chest on cell (cellx, celly), placed at pos. An existing chest is moved there and
	/// referenced once more.
	/// </summary>
	public Treasure PlaceTreasure( int cellx, int celly, int treasureId, Vector3 pos )
	{
		Treasure treasure = GetTreasure( cellx, celly );
		if( treasure != null )
		{
			treasure.transform.position = pos;
			treasure.RefCount++;
			return treasure;
		}

		GameObject go;
		if( m_TreasurePrefab != null )
		{
			go = Instantiate( m_TreasurePrefab, pos, transform.rotation ) as GameObject;
		}
		else
		{
			go = new GameObject( "Treasure" );
			go.transform.position = pos;
		}
		go.transform.parent = transform;

		treasure = go.GetComponent<Treasure>();
		if( treasure == null )
		{
			treasure = go.AddComponent<Treasure>();
		}
		if( treasure.animeObj == null )
		{
			GameObject anime = new GameObject( "anime" );
			anime.transform.parent = go.transform;
			anime.AddComponent<Animation>();
			treasure.animeObj = anime;
		}

		// Example: id 8 gives ((8 - 1) % 6) + 1 = 2, RANDOM.
		int type = ( ( treasureId - 1 ) % TREASURE_TYPE_NUM ) + 1;
		treasure.Init( type );
		treasure.SetCell( cellx, celly );
		m_TreasureList.Add( treasure );
		return treasure;
	}

	/// <summary>Gives back the reference of the panel that showed cell (cellx, celly).</summary>
	public void ReleaseTreasure( int cellx, int celly )
	{
		Treasure treasure = GetTreasure( cellx, celly );
		if( treasure != null && treasure.RefCount > 0 )
		{
			treasure.RefCount--;
			if( treasure.RefCount <= 0 )
			{
				treasure.Hide();
			}
		}
	}

	/// <summary>The chest still standing on cell (cellx, celly), or null.</summary>
	public Treasure GetTreasure( int cellx, int celly )
	{
		for( int i = 0; i < m_TreasureList.Count; i++ )
		{
			Treasure treasure = m_TreasureList[i];
			if( treasure != null && treasure.RefCount > 0 &&
			    treasure.CellIndexX == cellx && treasure.CellIndexY == celly )
			{
				return treasure;
			}
		}
		return null;
	}

	/// <summary>Plays the get animation of a kind of treasure.</summary>
	public void GetAnimation( Treasure.Type type )
	{
		int index = (int)type;
		if( 0 <= index && index < m_GetAnimations.Length && m_GetAnimations[ index ] != null )
		{
			m_GetAnimations[ index ].gameObject.SetActive( true );
			m_GetAnimations[ index ].Play();
		}
	}

	public void ShowAll()
	{
		for( int i = 0; i < m_TreasureList.Count; i++ )
		{
			if( m_TreasureList[i] != null && m_TreasureList[i].RefCount > 0 )
			{
				m_TreasureList[i].Show();
			}
		}
	}

	public void HideAll()
	{
		for( int i = 0; i < m_TreasureList.Count; i++ )
		{
			if( m_TreasureList[i] != null )
			{
				m_TreasureList[i].Hide();
			}
		}
	}
}
