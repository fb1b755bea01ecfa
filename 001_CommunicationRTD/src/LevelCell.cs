/// <summary>
/// One cell of the level map: its place, what the level data put there (attribute floor,
/// enemy slot, treasure) and the road walked through it (Way, one side bit per link).
/// EnemyID and TreasureID are cleared when the enemy is beaten or the treasure taken.
/// </summary>
public class LevelCell
{
	public int IndexX;
	public int IndexY;

	public LevelCellData CellData;
	public PanelWay Way;

	/// <summary>The arrangement of the cell's enemy slot, or null when the cell has none.</summary>
	public MasterDataRTD.EnemyArrange Arrange;

	public int EnemyID;
	public int EnemyLevel;
	public int TreasureID;

	public LevelCell()
	{
		CellData.Clear();
		Way.Clear();
	}

	/// <summary>
	/// Takes the cell's level data. The enemy number picks the arrangement slot of the level's
	/// enemy table, which gives the enemy and its level; slot 0 is the boss, placed by the map
	/// attribute instead, so it is not put on a cell.
	/// </summary>
	public void SetLevelCellData( LevelCellData data )
	{
		CellData.Copy( data );
		TreasureID = data.TreasureID;

		Arrange = null;
		EnemyID = 0;
		EnemyLevel = 0;

		int slot = data.EnemyUnitID;
		MasterDataRTD.EnemyArrangeTable table = ClientData.m_EnemyArrange;
		if( slot > 0 && table != null && table.enemies != null && slot < table.enemies.Length )
		{
			MasterDataRTD.EnemyArrange arrange = table.enemies[ slot ];
			if( arrange != null && arrange.enemy_id != 0 )
			{
				Arrange = arrange;
				EnemyID = arrange.enemy_id;
				EnemyLevel = arrange.lv_max;
			}
		}
	}

	/// <summary>A stand-in for a place outside the map: empty, with no road.</summary>
	public void SetDummyCell( int indexX, int indexY )
	{
		IndexX = indexX;
		IndexY = indexY;
		CellData.Clear();
		Way.Clear();
		Arrange = null;
		EnemyID = 0;
		EnemyLevel = 0;
		TreasureID = 0;
	}

	public void ClearEnemy()
	{
		EnemyID = 0;
		EnemyLevel = 0;
	}

	public void ClearTreasure()
	{
		TreasureID = 0;
		CellData.TreasureID = 0;
	}
}
