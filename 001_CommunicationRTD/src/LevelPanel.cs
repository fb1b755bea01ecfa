using UnityEngine;

/// <summary>
/// One panel of the field grid. It shows the level cell that scrolls under it: the road walked
/// through the cell, the alert of a map gimmick, and the enemy or treasure standing on it, which
/// it places through EnemyManager and TreasureManager while the cell is in view and gives back
/// when the cell scrolls away. While the panel is disabled (during a battle) only the cell's
/// state is kept up; DoUpdatePanel redraws it.
/// Neighbours follow LevelPanelManager's layout: Up and Down are the previous and next cell
/// across (X), Left and Right the previous and next row (Y).
/// </summary>
public class LevelPanel : MonoBehaviour
{
	public LevelPanel LevelPanelUp;
	public LevelPanel LevelPanelDown;
	public LevelPanel LevelPanelLeft;
	public LevelPanel LevelPanelRight;

	/// <summary>Road pieces by side: Left, Up, Down, Right. Optional.</summary>
	[SerializeField]
	private GameObject[] m_WayObjects = new GameObject[0];

	/// <summary>Shown while a map gimmick warns about this panel. Optional.</summary>
	[SerializeField]
	private GameObject m_AlertObject = null;

	private LevelCell m_Cell;
	private int m_PosX;
	private int m_PosY;

	private bool m_IsView = true;
	private bool m_IsAlert;

	// 配置したオブジェクトのセル(-1 はなし)
	private int m_EnemyX = -1;
	private int m_EnemyY = -1;
	private int m_TreasureX = -1;
	private int m_TreasureY = -1;

	private static readonly PanelWay.WayType[] WAY_SIDES = {
		PanelWay.WayType.WayTypeLeft,
		PanelWay.WayType.WayTypeUp,
		PanelWay.WayType.WayTypeDown,
		PanelWay.WayType.WayTypeRight,
	};

	/// <summary>The panel one cell across towards -X.</summary>
	public LevelPanel next_up
	{
		get { return LevelPanelUp; }
	}

	/// <summary>The panel one cell across towards +X.</summary>
	public LevelPanel next_down
	{
		get { return LevelPanelDown; }
	}

	public bool IsView
	{
		get { return m_IsView; }
		set
		{
			m_IsView = value;
			ApplyView();
		}
	}

	public bool isAlert
	{
		get { return m_IsAlert; }
	}

	public int PosX()
	{
		return m_PosX;
	}

	public int PosY()
	{
		return m_PosY;
	}

	public void SetAlert( bool alert )
	{
		m_IsAlert = alert;
		if( m_AlertObject != null )
		{
			m_AlertObject.SetActive( alert && m_IsView );
		}
	}

	/// <summary>Puts a cell under this panel; x and y are its map indices.</summary>
	public void SetLevelCell( LevelCell cell, int x, int y )
	{
		if( m_Cell != null && ( m_PosX != x || m_PosY != y ) )
		{
			ReleaseObjects();
		}
		m_Cell = cell;
		m_PosX = x;
		m_PosY = y;
		UpdatePanel();
	}

	/// <summary>Adds the road of step wayIndex of panel's route to this cell and redraws.</summary>
	public void UpdateLevelCell( Panel panel, int wayIndex )
	{
		LevelPanelWayManager.MarkRoad( m_Cell, panel, wayIndex );
		UpdatePanel();
	}

	/// <summary>
	/// This panel's cell becomes the start of panel's route: the road is laid and the party set
	/// off along it.
	/// </summary>
	public void UpdateLevelCellAndSetCurrent( Panel panel )
	{
		if( m_Cell == null )
		{
			return;
		}
		UpdateLevelCell( panel, 0 );
		LevelPanelManager manager = Singleton<LevelPanelManager>.Instance;
		if( manager != null )
		{
			manager.SetCurrentLevelCellPanel( panel, m_Cell );
		}
	}

	public void UpdatePanel()
	{
		if( enabled )
		{
			DoUpdatePanel();
		}
		else
		{
			UpdatePanels();
		}
	}

	/// <summary>Keeps the cell's enemy and treasure placed on this panel, without redrawing.</summary>
	public void UpdatePanels()
	{
		if( m_Cell == null )
		{
			return;
		}

		// 敵
		if( m_Cell.EnemyID != 0 )
		{
			EnemyManager enemies = Singleton<EnemyManager>.Instance;
			if( enemies != null )
			{
				if( m_EnemyX == m_PosX && m_EnemyY == m_PosY )
				{
					enemies.UpdateCellPos( m_PosX, m_PosY, transform.position );
				}
				else
				{
					enemies.AddEnemy( m_Cell.EnemyID, m_Cell.Arrange, m_PosX, m_PosY, transform.position, false );
					m_EnemyX = m_PosX;
					m_EnemyY = m_PosY;
				}
			}
		}
		else
		{
			ReleaseEnemy();
		}

		// 宝箱
		if( m_Cell.TreasureID != 0 )
		{
			TreasureManager treasures = Singleton<TreasureManager>.Instance;
			if( treasures != null )
			{
				if( m_TreasureX == m_PosX && m_TreasureY == m_PosY )
				{
					Treasure placed = treasures.GetTreasure( m_PosX, m_PosY );
					if( placed != null )
					{
						placed.transform.position = transform.position;
					}
				}
				else
				{
					// The chest of the cell shown before is given back; this cell's chest is referenced by this panel.
					ReleaseTreasure();
					treasures.PlaceTreasure( m_PosX, m_PosY, m_Cell.TreasureID, transform.position );
					m_TreasureX = m_PosX;
					m_TreasureY = m_PosY;
				}
			}
		}
		else
		{
			ReleaseTreasure();
		}
	}

	/// <summary>Updates the placed objects and redraws the road, view and alert.</summary>
	public void DoUpdatePanel()
	{
		UpdatePanels();

		PanelWay.WayType road = ( m_Cell != null ) ? m_Cell.Way.GetFirstWay() : PanelWay.WayType.WayTypeNone;
		for( int i = 0; i < m_WayObjects.Length && i < WAY_SIDES.Length; i++ )
		{
			if( m_WayObjects[i] != null )
			{
				m_WayObjects[i].SetActive( m_IsView && ( road & WAY_SIDES[i] ) != 0 );
			}
		}
		ApplyView();
	}

	private void ApplyView()
	{
		Renderer[] renderers = GetComponentsInChildren<Renderer>();
		for( int i = 0; i < renderers.Length; i++ )
		{
			renderers[i].enabled = m_IsView;
		}
		if( m_AlertObject != null )
		{
			m_AlertObject.SetActive( m_IsAlert && m_IsView );
		}
	}

	public bool HasEnemy()
	{
		return ( m_Cell != null && m_Cell.EnemyID != 0 );
	}

	public int GetEnemyID()
	{
		return ( m_Cell != null ) ? m_Cell.EnemyID : 0;
	}

	/// <summary>A cell where the boss appears when the party steps on it.</summary>
	public bool IsBossPanel()
	{
		return ( m_Cell != null &&
		         ( (byte)m_Cell.CellData.Attribute & (byte)LevelCellData.AttributeType.AttributeTypeBossStart ) != 0 );
	}

	/// <summary>A cell of the boss line: the boss start or the hidden boss.</summary>
	public bool IsBossLine()
	{
		if( m_Cell == null )
		{
			return false;
		}
		byte bossBits = (byte)( LevelCellData.AttributeType.AttributeTypeBossStart | LevelCellData.AttributeType.AttributeTypeBoss );
		return ( ( (byte)m_Cell.CellData.Attribute & bossBits ) != 0 );
	}

	private void ReleaseObjects()
	{
		ReleaseEnemy();
		ReleaseTreasure();
	}

	private void ReleaseEnemy()
	{
		if( m_EnemyX < 0 )
		{
			return;
		}
		EnemyManager enemies = Singleton<EnemyManager>.Instance;
		if( enemies != null )
		{
			Enemy enemy = enemies.GetEnemy( m_EnemyX, m_EnemyY );
			if( enemy != null && enemy.RefCount > 0 )
			{
				enemies.RemoveEnemy( enemy );
			}
		}
		m_EnemyX = -1;
		m_EnemyY = -1;
	}

	private void ReleaseTreasure()
	{
		if( m_TreasureX < 0 )
		{
			return;
		}
		if( Singleton<TreasureManager>.Instance != null )
		{
			Singleton<TreasureManager>.Instance.ReleaseTreasure( m_TreasureX, m_TreasureY );
		}
		m_TreasureX = -1;
		m_TreasureY = -1;
	}

	public void UnLoad()
	{
		LevelPanelUp = null;
		LevelPanelDown = null;
		LevelPanelLeft = null;
		LevelPanelRight = null;
		m_Cell = null;
		m_AlertObject = null;
		m_WayObjects = new GameObject[0];
	}
}
