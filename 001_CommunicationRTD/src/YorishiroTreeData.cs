/*
 * Holds the client-side state of the tree screen as public fields that other code fills in. These
 * cover the tree, spirits, owned and placed fruit, collections and parameters passed between
 * screens. Awake keeps a single instance, duplicates destroy their component, and GetInstance
 * returns the survivor. Helpers look up entries by id, build the sorted collection list from
 * ClientData and cap owned fruit at 999. They also keep a one-time snapshot of the tree's fruit
 * (m_TreeNutsLog), which picked fruit is matched against to build the request array. SyncParams
 * pushes the whole object to the tree and chibishiro managers.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using UnityEngine;

public class YorishiroTreeData : MonoBehaviour
{
	static private YorishiroTreeData m_Instance = null;

	// 本来ならもっと細かいリストとか保存しておくべきなんだけど
	[System.NonSerialized] public MasterDataRTD.SpiritsTree m_Tree = null;
	[System.NonSerialized] public List<MasterDataRTD.Spirits> m_Spirits = null;			// 住んでるお家
	[System.NonSerialized] public List<MasterDataRTD.SpiritsNuts> m_HaveFruits = null;	// 持ってる実
	[System.NonSerialized] public List<MasterDataRTD.SpiritsPutNuts> m_Fruits = null;	// 各木にある実
	[System.NonSerialized] public List<MasterDataRTD.SpiritsCollection> m_Collections = null;	// 所持しているユニット
	[System.NonSerialized] public List<MasterDataRTD.SpiritsCollectionMaster> m_SpiritsCollectionUnits = null;	// 並べ替えたユニット
	[System.NonSerialized] public MasterDataRTD.SpiritsPutNuts[] m_TreeNutsLog = null;

	[System.NonSerialized] public bool m_IsTutorial = false;

	/// <summary>
	/// カミサマ遷移用一時パラメータ
	/// </summary>
	/// 遷移のたびにリクエストする値
	[System.NonSerialized] public uint m_AddSpiritsIDRequest = 0;
	[System.NonSerialized] public UInt64 m_AddSpiritsInstanceID = 0;

	/// <summary>
	/// 進化リクエストするカミサマ.
	/// </summary>
	[System.NonSerialized]public MasterDataRTD.Spirits m_ConvertRequestSpirits = null;

	/// <summary>
	/// カミサマ進化の時に使う値
	/// </summary>
	[System.NonSerialized] public uint m_ConvertRequestUnitID = 0;				// 使用するユニット
	[System.NonSerialized] public uint m_ConvertResultUnitID = 0;				// 結果のユニット
	// カミサマ遷移はこの辺りまで

	/// <summary>
	/// 木に実をつけたいときのログ
	/// </summary>
	[System.NonSerialized]public List<MasterDataRTD.SpiritsPutNuts> m_GetNutsList = null;

	#region 実装予定だけど、未実装
	/// <summary>
	/// カミサマのマージを実装できたら使う予定のデータ
	/// </summary>
	[System.NonSerialized]public List<UInt64> m_TreeLevelupUnits = null;



	/// <summary>
	/// コマンド実行したときに使うデータ
	/// </summary>
	[System.NonSerialized]public UInt64 m_CommandSpiritsInsntanceID = 0;
	[System.NonSerialized]public uint m_CommandID = 0;

	/// <summary>
	/// プレイヤーが直接カミサマを殺すときに使うデータ
	/// </summary>
	[System.NonSerialized]public UInt64 m_DeadSpiritsInsntanceID = 0;
	#endregion

	/// <summary>
	/// フレームが更新される前に呼び出されるスクリプト実行開始時
	/// </summary>
	private void Awake()
	{
		if (null == m_Instance)
		{
			m_Instance = this;
		}
		else
		{
			// A second instance removes only this component, not its GameObject, and leaves the
			// first one registered.
			Destroy(this);
		}
	}

	private void OnDestroy()
	{
		// Only the registered instance clears the pointer, so a destroyed duplicate doesn't
		// unregister the live one.
		if (m_Instance == this)
		{
			m_Instance = null;
		}
	}

	/// <summary>
	/// インスタンス取得
	/// </summary>
	/// <returns></returns>
	static public YorishiroTreeData GetInstance()
	{
		return m_Instance;
	}

	//---------------------------------------
	//	Yorishiro Collection 関連（追加）
	//---------------------------------------
	public MasterDataRTD.SpiritsCollection GetYorishiroCollectData(uint serch_id)
	{
		MasterDataRTD.SpiritsCollection data = null;

		// Linear search that returns the first collection whose unit_id matches, or null when none
		// matches or the list is unset.
		if (m_Collections != null)
		{
			for (int i = 0; i < m_Collections.Count; i++)
			{
				if (m_Collections[i].unit_id == serch_id)
				{
					data = m_Collections[i];
					break;
				}
			}
		}
		return data;
	}

	public void SetCollectionDataSort()
	{
		//ユニット名でソートする
		if (m_SpiritsCollectionUnits != null)
		{
			// Reuses the list when it exists, and otherwise sizes it to the length of the master
			// table.
			m_SpiritsCollectionUnits.Clear();
		}
		else
		{
			m_SpiritsCollectionUnits = new List<MasterDataRTD.SpiritsCollectionMaster>(ClientData.m_SpiritsCollectionMaster.Length);
		}

		for (int i = 0; i < ClientData.m_SpiritsCollectionMaster.Length; ++i)
		{
			// Entries with g_id 0 are left out, and the rest are sorted by ascending g_id.
			if (ClientData.m_SpiritsCollectionMaster[i].g_id == 0)
			{
				continue;
			}
			else
			{
				m_SpiritsCollectionUnits.Add(ClientData.m_SpiritsCollectionMaster[i]);
			}
		}
		//ソートする
		m_SpiritsCollectionUnits.Sort(Compare_YorishiroZukan);
	}

	// 図鑑情報のソート用関数
	public static int Compare_YorishiroZukan(MasterDataRTD.SpiritsCollectionMaster a, MasterDataRTD.SpiritsCollectionMaster b)
	{
		// g_id順
		if (a.g_id < b.g_id) return -1;
		// Orders by g_id alone, so ties compare equal. List.Sort is not stable, so the relative
		// order of equal entries is not guaranteed.
		if (a.g_id > b.g_id) return 1;

		// 同じ場合
		return 0;
	}

	//---------------------------------------
	// 情報
	//---------------------------------------
	/// <summary>
	/// カミサマ一覧取得
	/// </summary>
	/// <returns></returns>
	public MasterDataRTD.Spirits[] GetSpirits()
	{
		if (m_Spirits != null)
		{
			// Returns a new array, so resizing it doesn't change m_Spirits. Returns null when the
			// list is unset.
			return m_Spirits.ToArray();
		}
		else
		{
			return null;
		}
	}

	/// <summary>
	/// カミサマ取得
	/// </summary>
	/// <param name="instance_id"></param>
	/// <returns></returns>
	public MasterDataRTD.Spirits GetSpirits(UInt64 instance_id)
	{
		MasterDataRTD.Spirits data = null;
		if (m_Spirits != null)
		{
			for (int i = 0; i < m_Spirits.Count; i++)
			{
				if (instance_id == m_Spirits[i].instance_id)
				{
					data = m_Spirits[i];
					break;
				}
			}
		}

		return data;
	}

	/// <summary>
	/// 木のレベル取得
	/// </summary>
	/// <returns></returns>
	public int GetTreeLevel()
	{
		// Defaults to level 1 when no tree data is loaded.
		int lv = 1;
		if (m_Tree != null)
		{
			lv = m_Tree.level;
		}

		return lv;
	}

	/// <summary>
	/// カミサマを合体テーブル取得
	/// m_TreeLevelupUnitsは今全然使っていません
	/// </summary>
	public UInt64[] GetTreeLevelupUnits()
	{
		return (m_TreeLevelupUnits == null) ? (null) : (m_TreeLevelupUnits.ToArray());
	}

	/// <summary>
	/// 実の取得
	/// </summary>
	/// <returns></returns>
	public CommunicationRTD.RequestGetNuts.Nuts[] GetNutsArray()
	{
		// Returns null rather than an empty array when nothing has been picked.
		if (m_GetNutsList == null || m_GetNutsList.Count <= 0)
		{
			return null;
		}

		CommunicationRTD.RequestGetNuts.Nuts[] nuts_array = new CommunicationRTD.RequestGetNuts.Nuts[m_GetNutsList.Count];
		MasterDataRTD.SpiritsPutNuts nuts_data = null;
		// Copies nuts_id, num and pos_id of each logged entry, in log order.
		for (int i = 0; i < nuts_array.Length; ++i)
		{
			nuts_data = m_GetNutsList[i];
			nuts_array[i].nuts_id = nuts_data.nuts_id;
			nuts_array[i].num = nuts_data.num;
			nuts_array[i].pos_id = nuts_data.pos_id;
		}
		return nuts_array;
	}

	//---------------------------------------
	// 実
	//---------------------------------------
	/// <summary>
	/// 実取得
	/// </summary>
	/// <param name="nuts_id"></param>
	/// <returns></returns>
	public int GetHaveFruit(uint nuts_id)
	{
		int n = 0;
		// Returns the count of the first matching owned fruit and skips null entries. Returns 0
		// when the fruit isn't owned or the list is unset.
		if (m_HaveFruits != null)
		{
			foreach (var i in m_HaveFruits)
			{
				if (null == i)
				{
					continue;
				}

				if (nuts_id == i.nuts_id)
				{
					n = (int)(i.num);
					break;
				}
			}
		}

		return n;
	}

	/// <summary>
	/// 実追加
	/// </summary>
	/// <param name="nuts_id"></param>
	/// <param name="nutsData"></param>
	public void AddHaveFruit(uint nuts_id, MasterDataRTD.SpiritsPutNuts nutsData)
	{
		if (nutsData == null) return;

		// 配列が無ければ作る
		List<MasterDataRTD.SpiritsNuts> have_fruits = m_HaveFruits;
		if (have_fruits == null)
		{
			have_fruits = new List<MasterDataRTD.SpiritsNuts>(10);
			m_HaveFruits = have_fruits;
		}

		// 実があるか
		MasterDataRTD.SpiritsNuts nuts = null;
		// The entry is chosen by nuts_id, not by nutsData.nuts_id, and is created with a count of
		// 0 when missing.
		if (have_fruits != null)
		{
			for (int i = 0; i < have_fruits.Count; ++i)
			{
				if (nuts_id == have_fruits[i].nuts_id)
				{
					nuts = have_fruits[i];
					break;
				}
			}
		}

		// 無ければ作る
		if (nuts == null)
		{
			nuts = new MasterDataRTD.SpiritsNuts();
			nuts.nuts_id = nuts_id;
			nuts.num = 0;
			have_fruits.Add(nuts);
		}

		// 追加する
		uint total = (nuts.num + nutsData.num);
		// Caps the total at 999; for example, holding 990 and adding 20 leaves 999.
		if (999 < total)
		{
			nuts.num = 999;
		}
		else
		{
			nuts.num += nutsData.num;
		}
	}

	/// <summary>
	/// 取得する実のログを保存
	/// </summary>
	/// <param name="starFruit"></param>
	public void AddGetFruitList(StarFruit starFruit)
	{
		if (starFruit == null)
		{
			return;
		}

		List<MasterDataRTD.SpiritsPutNuts> get_nuts_list = m_GetNutsList;
		if (get_nuts_list == null)
		{
			get_nuts_list = new List<MasterDataRTD.SpiritsPutNuts>(10);
			m_GetNutsList = get_nuts_list;
		}

		MasterDataRTD.SpiritsPutNuts get_nuts = null;

		// Matches the picked fruit against the snapshot by both position and fruit id and logs the
		// first hit. A fruit with no match adds nothing, and calling again for the same fruit adds
		// the same entry again.
		for (int i = 0; i < m_TreeNutsLog.Length; ++i)
		{
			if (m_TreeNutsLog[i] == null)
			{
				continue;
			}

			if (starFruit.GetNutsPosID() == m_TreeNutsLog[i].pos_id && starFruit.GetNutsID() == m_TreeNutsLog[i].nuts_id)
			{
				get_nuts = m_TreeNutsLog[i];
				break;
			}
		}

		if (get_nuts != null)
		{
			get_nuts_list.Add(get_nuts);
		}
	}

	/// <summary>
	/// 木の実編成の記録を保存
	/// </summary>
	public void SaveTreeNutsLog()
	{
		// The snapshot is taken once. While it exists this call does nothing, and
		// CheckCanCreateNutsTimeUpdate reports false.
		if (m_TreeNutsLog != null)
		{
			return;
		}
		
		// Copies each placed fruit into a new object, so later changes to m_Fruits entries don't
		// alter the snapshot.
		this.m_TreeNutsLog = new MasterDataRTD.SpiritsPutNuts[this.m_Fruits.Count];

		for (int i = 0; i < this.m_Fruits.Count; ++i)
		{
			MasterDataRTD.SpiritsPutNuts t_src = this.m_Fruits[i];
			MasterDataRTD.SpiritsPutNuts t_new = new MasterDataRTD.SpiritsPutNuts();
			t_new.nuts_id = t_src.nuts_id;
			t_new.num = t_src.num;
			t_new.pos_id = t_src.pos_id;
			this.m_TreeNutsLog[i] = t_new;
		}
	}

	public bool CheckCanCreateNutsTimeUpdate()
	{
		// True only before SaveTreeNutsLog has taken a snapshot.
		if(this.m_TreeNutsLog == null)
		{
			return true;
		}
		else
		{
			return false;
		}
	}

	/// <summary>
	/// 木の実編成の記録に追加
	/// </summary>
	/// <param name="nuts_id"></param>
	/// <param name="nutsData"></param>
	public void AddTreeNutsLog(uint nuts_id, MasterDataRTD.SpiritsPutNuts nutsData)
	{
		// Ignored when there is no snapshot, the snapshot is empty, or nuts_id disagrees with
		// nutsData. Otherwise the array grows by one, with nutsData itself (not a copy) as the
		// last element.
		if (this.m_TreeNutsLog == null)
		{
			return;
		}
		if (nutsData == null)
		{
			return;
		}
		if (this.m_TreeNutsLog.Length == 0)
		{
			return;
		}
		if (nuts_id != nutsData.nuts_id)
		{
			return;
		}

		int new_size = this.m_TreeNutsLog.Length + 1;
		// 1つ余分に
		MasterDataRTD.SpiritsPutNuts[] t_temp = new MasterDataRTD.SpiritsPutNuts[new_size];
		for (int i = 0; i < this.m_TreeNutsLog.Length; i++)
		{
			t_temp[i] = this.m_TreeNutsLog[i];
		}

		// 追加する実を入れる
		MasterDataRTD.SpiritsPutNuts t_new = new MasterDataRTD.SpiritsPutNuts();
		t_new = nutsData;
		t_temp[new_size-1] = t_new;

		// 配列を１つ増やす
		Array.Resize(ref this.m_TreeNutsLog, new_size);
		// 余分な場所に新しく増やした実に代入
		m_TreeNutsLog[new_size-1] = t_temp[new_size - 1];
	}

	/// <summary>
	/// 演出関連へ最新の情報を渡す
	/// </summary>
	public void SyncParams()
	{
		//木
		TreeManager treeMgr = Singleton<TreeManager>.GetInstance();
		// Each manager is optional, and a missing singleton is skipped.
		if (null != treeMgr)
		{
			treeMgr.SyncParams(this);
		}

		//ちびしろ
		ChibishiroManager shiroMgr = Singleton<ChibishiroManager>.GetInstance();
		if (null != shiroMgr)
		{
			shiroMgr.SyncParams(this);
		}
	}
}
