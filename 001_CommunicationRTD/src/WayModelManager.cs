/*
 * Tracks way models per grid cell by reference count. AddWay reuses or replaces the model at a
 * cell, RemoveWay only decrements the count, and LateUpdate destroys models whose count has
 * reached 0. On storm maps LateUpdate also hides the renderer of each remaining model it visits.
 */
using UnityEngine;
using System.Collections.Generic;

public class WayModelManager : Singleton<WayModelManager>
{
	public	GameObject[]	WayObjects;					// ウェイオブジェクト
	List<WayModel>	wayList = new List<WayModel>(32);	// ウェイリスト

	/// <summary>
	/// Lifts models 0.01 above the given position.
	/// </summary>
	Vector3			modelOffset = new Vector3(0.0f, 0.01f, 0.0f);	// モデルオフセット

	// Update is called once per frame
	void LateUpdate()
	{
		for(int i = 0; i < wayList.Count; i++)
		{
			// Destruction is deferred to here, so RemoveWay callers can still read the model
			// during that frame.
			if(wayList[i].RefCount <= 0)
			{
				Destroy(wayList[i].gameObject);
				wayList.RemoveAt(i);
			}
			else
			{
				// マップタイプを取得
				if(LevelResources.GetMapType() == LevelResources.MapTable.E_MAP_TYPE.STORM)
				{
					wayList[i].renderer.enabled = false;
				}
			}
		}
	}
	
	/**
	 * ウェイモデルの追加
	 * ウェイは参照カウントで管理しているため、
	 * 連続して呼ばれた場合参照カウントが１ずつ増える
	 * 参照カウントが０になると消えてしまいます
	 */
	public WayModel AddWay(PanelWay.WayType wayType, int cellx, int celly, Vector3 pos)
	{
		WayModel	model = GetWay(cellx, celly);	// 同じタイルに設置されているか
		if(model)									// 同じタイルに設置されていた場合
		{
			// ウェイタイプが同じであった場合
			if(model.WayType == wayType)
			{
				model.RefCount += 1;				// 参照カウンタを増やす
				GameObject	obj = model.gameObject;
				obj.transform.position = pos + modelOffset;	// 位置更新
			}
			else
			{
				// The old model only loses one reference; a new model of the requested type is
				// created below.
				RemoveWay(model);	// 違うタイプのアイテムがあったら参照カウンタ切る
				model = null;
			}
		}

		// ウェイモデルを作成する(作成した場合はリストに入れます)
		if(model == null && WayObjects[(int)wayType] != null)
		{
			// Reached when no model exists at the cell or the old one was of another type; a null
			// prefab for this type makes AddWay return null.
			GameObject	obj = (GameObject)Instantiate(WayObjects[(int)wayType], pos + modelOffset, Quaternion.Euler(0.0f, 180.0f, 0.0f));
			obj.transform.parent = transform;
			model = obj.GetComponent<WayModel>();
			model.Init(wayType, cellx, celly, false);
			// Inserted at the front so GetWay, which scans from the front, finds it before an
			// older model at the same cell.
			wayList.Insert(0, model);
		}
		return model;
	}
	
	// 存在するかを調べる
	bool ExistsWay(WayModel way)
	{
		return wayList.Contains(way);	
	}
	
	// 存在するかを調べる
	bool ExistsWay(int cellx, int celly)
	{
		foreach (WayModel model in wayList)
		{
			if(model.CellIndexX == cellx && model.CellIndexY == celly )
				return true;
		}
		return false;
	}
	
	// ウェイを削除依頼する(参照カウムウンタを下げます)
	// 参照カムウンタが０にならないと、デストロイはしません
	// リストからもまだ削除しません(遠い感じ)
	public void	RemoveWay(WayModel way)
	{
		way.RefCount -= 1;
	}

	// ウェイを解放する(この関数だけがデストロイします)
	bool ReleaseWay(WayModel way)
	{
		// Unlike RemoveWay, this destroys the model immediately, whatever its count.
		if(wayList.Remove(way))
		{
			Destroy(way.gameObject);
			return true;
		}
		return false;
	}

	// ウェイを取得
	public WayModel GetWay(int cellx, int celly)
	{
		foreach(WayModel way in wayList)
		{
			if(way.CellIndexX == cellx && way.CellIndexY == celly)
				return way;
		}
		return null;
	}
	
	// ウェイを解放する
	bool ReleaseWay(int cellx, int celly)
	{
		WayModel way = GetWay(cellx, celly);
		if(way != null)
		{
			return ReleaseWay(way);
		}
		return false;
	}
	
	// ウェイを削除する
	public void RemoveWay(int cellx, int celly)
	{
		WayModel way = GetWay(cellx, celly);
		if(way != null)
		{
			RemoveWay(way);
		}
	}
}
