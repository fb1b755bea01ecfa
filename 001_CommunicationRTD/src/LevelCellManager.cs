/*
 * Holds the level grid as a flat row-major array of LevelCell and tracks the party's current cell
 * in it. LevelLoader calls OnLoadLevel once its record is ready. That builds the cells, applies
 * saved restore data, marks the start column and positions the panel manager. Columns wrap around
 * so column -1 is the last one, while a row outside 0..LevelSizeY-1 yields null. Later calls move
 * the current cell, test and record links between neighbouring cells, and clear enemies or
 * treasure.
 */
using UnityEngine;

/// <summary>
/// レベルセルマネージャ
/// </summary>
public class LevelCellManager : Singleton<LevelCellManager> {
	// ----------------------------------------------------
	//	メンバ
	// ----------------------------------------------------

	public int LevelSizeX = 10;							// マップのXサイズ
	public int LevelSizeY = 30;							// マップのYサイズ
	public int StartIndexX = 5;							// マップの開始位置
	public int StartIndexY;								// マップの開始位置
	public int CurrentX = 5;							// 現在位置
	public int CurrentY;								// 現在位置
	public LevelCell[] LevelCellArray;					// マップパネルデータ配列
	public LevelCell CurrentLevelCell;					// 現在パネルの参照
	public int BossID;									// ボスＩＤ
	public int DeathID;									// 死神ＩＤ

	/// <summary>
	/// レベルロード完了
	/// </summary>
	/// <param name="levelLoader">Level loader.</param>
	public void OnLoadLevel(LevelLoader levelLoader)
	{
		// Must run first: it replaces LevelSizeX/Y, the start indices (possibly from restore data)
		// and LevelCellArray, which every line below reads.
		LoadLevel(levelLoader);

		// 現在位置にセット
		LevelCell cell = GetLevelCell(StartIndexX, StartIndexY);
		CurrentLevelCell = cell;
		CurrentX = StartIndexX;
		CurrentY = StartIndexY;

		// 開始位置設定
		cell.Way.SetFirstWay(PanelWay.WayType.WayTypeLeft);

		// クリア状態にする
		for(int i=0; i<StartIndexY; i++)
		{
			// Every cell in the start column with a smaller Y than the start gets Up|Down, e.g.
			// start Y 3 marks rows 0, 1 and 2.
			cell = GetLevelCell(StartIndexX, i);
			cell.Way.SetFirstWay(PanelWay.WayType.WayTypeUp | PanelWay.WayType.WayTypeDown);
		}
		SetCurrentLevelCell(StartIndexX, StartIndexY);

        // パーティー登録
        // パネルマネージャへ
        LevelPanelManager panelManager = GetComponent<LevelPanelManager>();
		panelManager.InitPosition(StartIndexX, StartIndexY-4);

		// Without enemy arrangement data BossID and DeathID keep their prior values; otherwise
		// BossID comes from entry 0 and DeathID from entry 99, so the list must hold at least 100
		// entries.
		if(ClientData.m_EnemyArrange != null) {
			BossID = ClientData.m_EnemyArrange.enemies[0].enemy_id;
			DeathID = ClientData.m_EnemyArrange.enemies[99].enemy_id;

			// ボスラッシュ中断復帰時の値を強制的に更新させる
			if(SaveDataManager.CheckGameRestoreBossRush()){
				// A resumed boss rush overrides BossID with the saved index into bossList; an
				// index outside the list keeps the entry-0 value.
				int idx = SaveDataManager.m_GameRestore.m_BossRushIndex;
				if(0 <= idx && idx < ClientData.m_EnemyArrange.bossList.Count){
					BossID = ClientData.m_EnemyArrange.bossList[idx].enemy_id;
				}
			}
		}
	}

	/// <summary>
	/// 現在のパネルを設定する
	/// </summary>
	/// <param name="index">Index.</param>
	public void SetCurrentLevelCell(int indexX, int indexY)
	{
		CurrentLevelCell = GetLevelCell(indexX, indexY);
		CurrentX = indexX;
		CurrentY = indexY;
		// Only X is wrapped; a Y outside the grid is still stored in CurrentY while
		// CurrentLevelCell becomes null.
		CurrentX = (CurrentX + LevelSizeX)%LevelSizeX;
	}

	/// <summary>
	/// 現在のパネルを設定する
	/// </summary>
	/// <param name="index">Index.</param>
	public void SetCurrentLevelCell(LevelCell cell)
	{
		CurrentLevelCell = cell;
		CurrentX = cell.IndexX;
		CurrentY = cell.IndexY;
	}

	/// <summary>
	/// パネルのインデックス補正
	/// </summary>
	/// <returns>The level cell.</returns>
	/// <param name="indexX">Index x.</param>
	/// <param name="indexY">Index y.</param>
	public void AlignLevelCell(ref int indexX, ref int indexY)
	{
		indexX = (indexX + LevelSizeX)%LevelSizeX;
	}

	/// <summary>
	/// チェックパネル取得
	/// </summary>
	/// <returns>The check panel.</returns>
	/// <param name="checkX">Check x.</param>
	/// <param name="checkY">Check y.</param>
	public LevelCell GetLevelCell(int indexX, int indexY)
	{
		// Rows do not wrap, so anything outside 0..LevelSizeY-1 has no cell.
		if(indexY < 0 || indexY >= LevelSizeY)
		{
			return null;
		}
		// Adding LevelSizeX before the modulo brings one step left of column 0 back into range:
		// with width 10, (-1 + 10) % 10 = 9, so (-1, 2) reads index 9 + 2 * 10 = 29.
		indexX = (indexX + LevelSizeX)%LevelSizeX;
		int index = indexX + indexY*LevelSizeX;
		if(index < LevelCellArray.Length)
		{
			return LevelCellArray[indexX + indexY*LevelSizeX];
		}
		return null;
	}

	/// <summary>
	/// 現在のパネルに接続できるか？
	/// </summary>
	/// <returns><c>true</c>, if connect is possible, <c>false</c> otherwise.</returns>
	public bool CanConnectCurrent(Panel panel, int indexX, int indexY)
	{
		// A panel connects only from one of the four positions beside the current cell, and only
		// if its first-way flags include the side facing it: CurrentY-1 needs Down, CurrentY+1
		// needs Up, the left column needs Right, the right column needs Left. Left and right wrap,
		// so with CurrentX 0 and width 10 the left neighbour is column 9; diagonal or distant
		// positions return false.
		if(indexX == CurrentX)
		{
			if(indexY == (CurrentY-1))
			{
				if((panel.Way.GetFirstWay() & PanelWay.WayType.WayTypeDown) > 0)
				{
					return true;
				}
			}
			else if(indexY == (CurrentY+1))
			{
				if((panel.Way.GetFirstWay() & PanelWay.WayType.WayTypeUp) > 0)
				{
					return true;
				}
			}
		}
		else if(indexY == CurrentY)
		{
			if(indexX == ((CurrentX + LevelSizeX - 1)%LevelSizeX))
			{
				if((panel.Way.GetFirstWay() & PanelWay.WayType.WayTypeRight) > 0)
				{
					return true;
				}
			}
			else if(indexX == ((CurrentX + LevelSizeX + 1)%LevelSizeX))
			{
				if((panel.Way.GetFirstWay() & PanelWay.WayType.WayTypeLeft) > 0)
				{
					return true;
				}
			}
		}
		return false;
	}

	/// <summary>
	/// 次のパネルに接続できるか？
	/// </summary>
	/// <returns><c>true</c>, if connect is possible, <c>false</c> otherwise.</returns>
	public bool CanConnectNext(Panel panel, int indexX, int indexY)
	{
		return true;
	}

	/// <summary>
	/// 現在のパネルに接続できるか？
	/// </summary>
	/// <returns><c>true</c>, if connect is possible, <c>false</c> otherwise.</returns>
	public bool ConnectToCurrent(LevelCell cell)
	{
		// Compares by reference against the current cell, then the Y-1, Y+1, X-1 and X+1
		// neighbours in that order; on the first match it adds a way flag to the current cell and,
		// for a neighbour, one to the matched cell. A cell matching none changes nothing and
		// returns false.
		LevelCell current = CurrentLevelCell;
		if(cell == current)
		{
			current.Way.AddFirstWay(PanelWay.WayType.WayTypeLeft);
			return true;
		}

		LevelCell connect = GetLevelCell(CurrentX, CurrentY-1);
		if(cell == connect)
		{
			cell.Way.AddFirstWay(PanelWay.WayType.WayTypeRight);
			current.Way.AddFirstWay(PanelWay.WayType.WayTypeLeft);
			return true;
		}

		connect = GetLevelCell(CurrentX, CurrentY+1);
		if(cell == connect)
		{
			cell.Way.AddFirstWay(PanelWay.WayType.WayTypeLeft);
			current.Way.AddFirstWay(PanelWay.WayType.WayTypeRight);
			return true;
		}

		connect = GetLevelCell(CurrentX-1, CurrentY);
		if(cell == connect)
		{
			cell.Way.AddFirstWay(PanelWay.WayType.WayTypeDown);
			current.Way.AddFirstWay(PanelWay.WayType.WayTypeUp);
			return true;
		}

		connect = GetLevelCell(CurrentX+1, CurrentY);
		if(cell == connect)
		{
			cell.Way.AddFirstWay(PanelWay.WayType.WayTypeUp);
			current.Way.AddFirstWay(PanelWay.WayType.WayTypeDown);
			return true;
		}

		return false;
	}

	/// <summary>
	/// マップロード
	/// </summary>
	/// <param name="levelLoader">Level loader.</param>
	private void LoadLevel(LevelLoader levelLoader)
	{
		// マップサイズ
		LevelSizeX = levelLoader.LevelSizeX;
		LevelSizeY = levelLoader.LevelSizeY;
		StartIndexX = levelLoader.StartIndexX;
		StartIndexY = levelLoader.StartIndexY;

		// マップコスト。以降はアプリ内で使用可能
		LevelCellArray = levelLoader.LoadLevelCell();

		// 中断データがある場合のみ
		if(SaveDataManager.CheckGameRestoreActive()){
			// リストアが存在
			if(SaveDataManager.m_GameRestore != null){
				// 開始座標
				StartIndexX = SaveDataManager.m_GameRestore.m_PartyPosX;
				StartIndexY = SaveDataManager.m_GameRestore.m_PartyPosY;
				// 中断時の状態で再構築
				for(int i = 0; i < SaveDataManager.m_GameRestore.m_CellUnit.Length; i ++){
					// インデックス
					int _ind = SaveDataManager.m_GameRestore.m_CellUnit[i].m_UnitPosX + SaveDataManager.m_GameRestore.m_CellUnit[i].m_UnitPosY * LevelSizeX;
					// 敵
					if(SaveDataManager.m_GameRestore.m_CellUnit[i].m_UnitType == 0
					   || SaveDataManager.m_GameRestore.m_CellUnit[i].m_UnitType == 1){
						LevelCellArray[_ind].EnemyID = SaveDataManager.m_GameRestore.m_CellUnit[i].m_UnitID;
						LevelCellArray[_ind].EnemyLevel = SaveDataManager.m_GameRestore.m_CellUnit[i].m_UnitLevel;
						continue;
					}
					// 宝箱
					if(SaveDataManager.m_GameRestore.m_CellUnit[i].m_UnitType == 2){
						LevelCellArray[_ind].TreasureID = SaveDataManager.m_GameRestore.m_CellUnit[i].m_UnitLevel;
						continue;
					}
				}
			}
		}
	}

	/// <summary>
	/// データ消去
	/// </summary>
	/// <param name="indexX">Index x.</param>
	/// <param name="indexY">Index y.</param>
	public void ClearEnemy(int indexX, int indexY)
	{
		LevelCell cell = GetLevelCell(indexX, indexY);
		if(cell != null){
			cell.ClearEnemy();
		}
	}
	
	/// <summary>
	/// データ消去
	/// </summary>
	/// <param name="indexX">Index x.</param>
	/// <param name="indexY">Index y.</param>
	public void ClearTreasure(int indexX, int indexY)
	{
		LevelCell cell = GetLevelCell(indexX, indexY);
		if(cell != null){
			cell.ClearTreasure();
		}
	}

	/// <summary>
	/// 残り距離取得
	/// </summary>
	public int GetDistanceToBoss()
	{
		// Counts from CurrentY toward the last row, minus a fixed 10: with height 30 and CurrentY
		// 5 this returns 15.
		return LevelSizeY - CurrentY - 10;
	}

	public void SetEnemyInfo()
	{
		// For each entry of ClientData.m_LastGetEnemyInfo, clears the enemy on its cell when flag
		// is false; entries with flag true or an off-grid row leave cells untouched.
		if(ClientData.m_LastGetEnemyInfo != null)
		{
			for(int i=0; i<ClientData.m_LastGetEnemyInfo.Length; i++)
			{
				CommunicationRTD.EnemyInfo enemyInfo = ClientData.m_LastGetEnemyInfo[i];

				LevelCell cell = GetLevelCell(enemyInfo.x, enemyInfo.y);
				if(cell != null)
				{
					if(!enemyInfo.flag)
					{
						cell.ClearEnemy();
					}
				}
			}
		}
	}

	//マップデータ取得
	public LevelCell GetLevelCellCurrentDistance(int DistanceX, int DistanceY)
	{
		// Same lookup as GetLevelCell but offset from the current position: with CurrentX 9, width
		// 10 and DistanceX 2, column 11 wraps to 1.
		int LevelCellX = CurrentX + DistanceX;
		int LevelCellY = CurrentY + DistanceY;

		if(LevelCellY < 0 || LevelCellY >= LevelSizeY)	return null;
		//現在のプレイヤーのポジションからXY毎に距離をたして計算
		LevelCellX = (LevelCellX + LevelSizeX) % LevelSizeX;

		int index = LevelCellX + LevelCellY*LevelSizeX;
		if(index < LevelCellArray.Length)	return LevelCellArray[LevelCellX + LevelCellY*LevelSizeX];
		return null;
	}

}
