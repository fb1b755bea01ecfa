/*
 * Keeps the tree's fruit objects in step with a YorishiroTreeData. SyncParams stores the data and
 * the server's last creation time, picks the tree model on the first call only, and makes the
 * StarFruit objects match the data's fruit list. Each frame, UpdateCreateFruit adds one fruit per
 * elapsed interval from the tree master, taking the next nuts queue entry and a free position, and
 * writes it into the data. A touched fruit is held in the flying list until DeleteFruit removes it
 * from the data and the lists and destroys it. Positions are rented to fruits by unique ID through
 * FruitPosition.owner.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using MasterDataRTD;

/// <summary>
/// ヨリシロの木。木のレベルに合った見た目を出し、時間で実をならせ(実のキューの順)、
/// 摘まれた実を持ち物に数えて、サーバーへ送る実の記録を YorishiroTreeData に残す。
/// </summary>
public class TreeManager : Singleton<TreeManager>
{
	/// <summary>
	/// 実がなる場所
	/// </summary>
	public class FruitPosition
	{
		public Vector3 pos;				// 座標
		public uint pos_id;				// 場所ID(1から。0は場所なし)
		public ulong owner;				// ここになっている実のユニークID(0なら空き)

		public FruitPosition(Vector3 pos, int pos_id)
		{
			this.pos = pos;
			this.pos_id = (uint)pos_id;
			this.owner = 0;
		}
	}

	[SerializeField]
	private StarFruit m_FruitPrefab;				// 実
	[SerializeField]
	private Transform m_FruitRoot;					// 実を置く親
	[SerializeField]
	private Transform[] m_FruitPoints;				// 実がなる場所(並び順+1が場所ID)
	[SerializeField]
	private GameObject[] m_TreeModels;				// 段階ごとの木の見た目
	[SerializeField]
	private int[] m_ModelLevels;					// 各段階になる木のレベル(昇順)
	[SerializeField]
	private YorishiroTreeUIManager m_UIManager;
	[SerializeField]
	private float m_BezierOffsetY = 40f;			// 摘んだ実が飛ぶ弧の持ち上げ
	[SerializeField]
	private float m_BezierRatioX = 0.5f;			// 弧の頂点の横位置(始点0〜終点1)
	[SerializeField]
	private float m_BezierLimitY = 100f;			// 弧の頂点の高さの上限
	[SerializeField]
	private float m_BezierTime = 0.6f;				// 飛ぶ時間(秒)

	/// <summary>
	/// Built once in Awake from m_FruitPoints; the owner field of each entry marks it as taken.
	/// </summary>
	private List<FruitPosition> m_Positions = new List<FruitPosition>();
	private List<StarFruit> m_Fruits = new List<StarFruit>();
	/// <summary>
	/// SyncFruits leaves these out, so a sync never destroys a fruit that is still flying to the
	/// counter.
	/// </summary>
	private List<StarFruit> m_FlyingFruits = new List<StarFruit>();	// 摘まれて飛んでいる実
	/// <summary>
	/// Cleared when the leader is destroyed; the next fruit made by CreateFruit then becomes the
	/// leader.
	/// </summary>
	private StarFruit m_LeaderFruit;				// 共有materialのアニメーションを回す実
	private YorishiroTreeData m_Data;
	/// <summary>
	/// False until the first SyncParams; it gates fruit creation and the one-time model and time
	/// setup.
	/// </summary>
	private bool m_IsSynced;
	/// <summary>
	/// Zero means not yet known; UpdateCreateFruit then sets it to now without making a fruit.
	/// </summary>
	private ulong m_LastCreateTime;					// 最後に実がなった時刻(UNIX秒)
	private int m_ModelStage;						// 表示中の見た目の段階
	/// <summary>
	/// Set by UpdateTreeModel and cleared in Update once the model's Animation has stopped.
	/// </summary>
	private bool m_IsUpdateModel;					// 見た目の切り替え中
	private Animation m_ModelAnim;
	/// <summary>
	/// Read by CreateFruit, so fruit made while hidden pops up with 0 instead of 1.
	/// </summary>
	private bool m_IsFadeOut;

	//=================================================================
	// static
	//=================================================================
	/// <summary>
	/// 実を表示する
	/// </summary>
	public static void FadeIn()
	{
		// Both static fades do nothing when no instance exists.
		if (null == m_Instance)
		{
			return;
		}
		m_Instance.m_IsFadeOut = false;
		for (int i = 0; i < m_Instance.m_Fruits.Count; ++i)
		{
			m_Instance.m_Fruits[i].StartFade(true);
		}
	}

	/// <summary>
	/// 実を隠す
	/// </summary>
	public static void FadeOut()
	{
		if (null == m_Instance)
		{
			return;
		}
		m_Instance.m_IsFadeOut = true;
		for (int i = 0; i < m_Instance.m_Fruits.Count; ++i)
		{
			m_Instance.m_Fruits[i].StartFade(false);
		}
	}

	//=================================================================
	// public
	//=================================================================
	/// <summary>
	/// 木のデータを反映する。最初の反映で見た目を決め、以後の見た目の変更は UpdateTreeModel で行う。
	/// </summary>
	public void SyncParams(YorishiroTreeData data)
	{
		// Stored even when null, so later calls see no data and return early or give 0.
		m_Data = data;
		if (null == data)
		{
			return;
		}

		// 送っていない実の記録が無ければサーバーの時刻に合わせる
		if (null != data.m_Tree && (!m_IsSynced || data.CheckCanCreateNutsTimeUpdate()))
		{
			// The first sync always takes the server time; later syncs keep the locally advanced
			// time unless CheckCanCreateNutsTimeUpdate returns true.
			m_LastCreateTime = data.m_Tree.last_create_date;
		}

		if (!m_IsSynced)
		{
			ShowModel(CalcModelStage(data.GetTreeLevel()));
			// Cleared so IsUpdateModelEnd is true at once after the first sync.
			m_IsUpdateModel = false;
			YTFieldManager.UpdateTreeShadowAnim();
		}

		SyncFruits(data.m_Fruits);
		m_IsSynced = true;
	}

	/// <summary>
	/// 最後に実がなった時刻(UNIX秒)
	/// </summary>
	public ulong GetLastFruitCreateTime()
	{
		return m_LastCreateTime;
	}

	/// <summary>
	/// 実を摘む。摘めたら飛んでいる実として数える。
	/// </summary>
	public bool TouchFruit(StarFruit fruit)
	{
		if (null == fruit || !fruit.OnTouch())
		{
			return false;
		}
		// Contains guards against counting the same fruit twice when it is touched again.
		if (!m_FlyingFruits.Contains(fruit))
		{
			m_FlyingFruits.Add(fruit);
		}
		return true;
	}

	/// <summary>
	/// 摘まれた実が飛んでいる途中か
	/// </summary>
	public bool IsFruitFlying()
	{
		return (0 < m_FlyingFruits.Count);
	}

	/// <summary>
	/// 摘んだ実を持ち物に足す。サーバーへ送る木の実の記録はこの時点の木の様子から始める。
	/// </summary>
	public void AddFruitCount(uint nuts_id, SpiritsPutNuts nutsData)
	{
		if (null == m_Data)
		{
			return;
		}

		if (null != m_Data.m_Fruits)
		{
			m_Data.SaveTreeNutsLog();
		}
		m_Data.AddHaveFruit(nuts_id, nutsData);

		if (null != m_UIManager)
		{
			m_UIManager.PlayFruitGetAnime();
		}
	}

	/// <summary>
	/// 持っている実の数
	/// </summary>
	public int GetFruitCount(uint nuts_id)
	{
		return (null == m_Data) ? 0 : m_Data.GetHaveFruit(nuts_id);
	}

	/// <summary>
	/// 摘み終わった実を木から外して消す。サーバーへ送る摘んだ実の記録に足す。
	/// </summary>
	public void DeleteFruit(StarFruit fruit)
	{
		if (null == fruit)
		{
			return;
		}

		if (null != m_Data)
		{
			if (null != m_Data.m_TreeNutsLog)
			{
				m_Data.AddGetFruitList(fruit);
			}
			// Takes the picked fruit out of m_Data.m_Fruits, so a later SyncFruits does not bring
			// it back.
			RemovePutNuts(fruit.GetNutsPosID(), fruit.GetNutsID());
		}

		// Removing it from the flying list makes IsFruitFlying false once the last picked fruit is
		// gone.
		m_Fruits.Remove(fruit);
		m_FlyingFruits.Remove(fruit);
		if (m_LeaderFruit == fruit)
		{
			m_LeaderFruit = null;
		}
		Destroy(fruit.gameObject);
	}

	/// <summary>
	/// 実がなる場所を借りる。指定の場所が空いていればそこ、無ければ空いている最初の場所。
	/// </summary>
	/// <param name="id">実のユニークID</param>
	/// <param name="pos_id">なりたい場所ID(0なら指定なし)</param>
	public FruitPosition GetPosition(ulong id, uint pos_id)
	{
		FruitPosition found = null;
		// Example: fruit 5 asks for place 3. If place 3 is free or already owned by fruit 5 it is
		// used; if fruit 7 owns it, the first free place is taken instead, and with none free null
		// is returned and nothing is owned.
		if (0 != pos_id)
		{
			for (int i = 0; i < m_Positions.Count; ++i)
			{
				FruitPosition p = m_Positions[i];
				if (p.pos_id == pos_id && (0 == p.owner || id == p.owner))
				{
					found = p;
					break;
				}
			}
		}
		if (null == found)
		{
			found = FindFreePosition();
		}
		if (null != found)
		{
			found.owner = id;
		}
		return found;
	}

	/// <summary>
	/// 借りていた場所を返す(場所IDが0なら、その実が借りている場所すべて)
	/// </summary>
	public void ReleasePosition(ulong id, uint pos_id)
	{
		for (int i = 0; i < m_Positions.Count; ++i)
		{
			FruitPosition p = m_Positions[i];
			// With pos_id 0 every place owned by this fruit is freed.
			if (p.owner == id && (0 == pos_id || p.pos_id == pos_id))
			{
				p.owner = 0;
			}
		}
	}

	public float GetBezierOffsetY()
	{
		return m_BezierOffsetY;
	}

	public float GetBezierRatioX()
	{
		return m_BezierRatioX;
	}

	public float GetBezierLimitY()
	{
		return m_BezierLimitY;
	}

	public float GetBezierTime()
	{
		return m_BezierTime;
	}

	/// <summary>
	/// 表示中の見た目の段階(影アニメーションの選択に使う)
	/// </summary>
	public int GetTreeShadowLevel()
	{
		return m_ModelStage;
	}

	/// <summary>
	/// 今の木のレベルの見た目に切り替える(レベルアップ演出の暗転中に呼ばれる)
	/// </summary>
	public void UpdateTreeModel()
	{
		// Level 1 is used when there is no data.
		int level = (null == m_Data) ? 1 : m_Data.GetTreeLevel();
		ShowModel(CalcModelStage(level));
		// Stays true until the model's animation ends, so callers poll IsUpdateModelEnd.
		m_IsUpdateModel = true;
		YTFieldManager.UpdateTreeShadowAnim();
	}

	/// <summary>
	/// 見た目の切り替えが終わったか
	/// </summary>
	public bool IsUpdateModelEnd()
	{
		return !m_IsUpdateModel;
	}

	//=================================================================
	// private
	//=================================================================
	protected override void Awake()
	{
		base.Awake();

		m_Positions.Clear();
		if (null != m_FruitPoints)
		{
			for (int i = 0; i < m_FruitPoints.Length; ++i)
			{
				if (null != m_FruitPoints[i])
				{
					// IDs are index + 1 so 0 can mean no place; null points are skipped, which can
					// leave gaps in the IDs.
					m_Positions.Add(new FruitPosition(m_FruitPoints[i].localPosition, i + 1));
				}
			}
		}
	}

	private void Update()
	{
		// A model with no Animation ends the switch on the next frame.
		if (m_IsUpdateModel && (null == m_ModelAnim || !m_ModelAnim.isPlaying))
		{
			m_IsUpdateModel = false;
		}

		UpdateCreateFruit();
	}

	/// <summary>
	/// 時間がたったら実をならせる。なる場所が無いあいだは時間をためない。
	/// </summary>
	private void UpdateCreateFruit()
	{
		if (!m_IsSynced || null == m_Data || null == m_Data.m_Tree)
		{
			return;
		}

		SpiritsTreeMaster master = ClientData.GetSpiritsTreeMasterRecord((ushort)m_Data.GetTreeLevel());
		// A zero interval stops creation; without this the loop below would never end.
		if (null == master || 0 == master.nuts_create_sec)
		{
			return;
		}

		ulong now = (ulong)(ClientData.GetNowTimeUTC() - GlobalDefines.UNIX_EPOCH).TotalSeconds;
		if (0 == m_LastCreateTime)
		{
			m_LastCreateTime = now;
			return;
		}

		// Example: last 1000, interval 300, now 1700: fruits at 1300 and 1600, last becomes 1600
		// and 100 seconds carry over. With no free place the time jumps to now, so waiting does
		// not bank fruits; a failed creation leaves the time for a retry next frame.
		while (m_LastCreateTime + master.nuts_create_sec <= now)
		{
			FruitPosition fp = FindFreePosition();
			if (null == fp)
			{
				m_LastCreateTime = now;
				break;
			}
			if (!CreateNewNuts(fp))
			{
				break;
			}
			m_LastCreateTime += master.nuts_create_sec;
		}
	}

	/// <summary>
	/// 実のキューの次の実を、指定の場所にならせる
	/// </summary>
	private bool CreateNewNuts(FruitPosition fp)
	{
		// Example: with queue entries 0 to 4 and index 5 there is no entry, so entry 0 is used and
		// 1 is stored; an empty queue returns false.
		uint index = m_Data.m_Tree.create_nuts_index;
		SpiritsNutsMaster nutsMaster = ClientData.GetSpiritsNutsMasterFromQueue(index);
		if (null == nutsMaster)
		{
			// キューの最後まで来たら最初から
			index = 0;
			nutsMaster = ClientData.GetSpiritsNutsMasterFromQueue(index);
			if (null == nutsMaster)
			{
				return false;
			}
		}
		m_Data.m_Tree.create_nuts_index = (ushort)(index + 1);

		SpiritsPutNuts nuts = new SpiritsPutNuts();
		nuts.nuts_id = nutsMaster.nuts_id;
		nuts.num = 1;
		nuts.pos_id = fp.pos_id;

		if (null == m_Data.m_Fruits)
		{
			m_Data.m_Fruits = new List<SpiritsPutNuts>();
		}
		m_Data.m_Fruits.Add(nuts);

		// 記録が無ければ今の木の様子(この実を含む)から始め、あれば付け足す
		if (m_Data.CheckCanCreateNutsTimeUpdate())
		{
			m_Data.SaveTreeNutsLog();
		}
		else
		{
			m_Data.AddTreeNutsLog(nuts.nuts_id, nuts);
		}

		CreateFruit(nutsMaster, nuts);
		return true;
	}

	/// <summary>
	/// 木にある実(データ)と実のオブジェクトを合わせる。同じ場所・同じ実は残し、足りない実はならせ、余った実は消す。
	/// </summary>
	private void SyncFruits(List<SpiritsPutNuts> putNuts)
	{
		// Each non-flying object can match one data entry at most, since a match is removed from
		// rest; a second identical entry makes a new fruit.
		List<StarFruit> rest = new List<StarFruit>(m_Fruits);
		for (int i = 0; i < m_FlyingFruits.Count; ++i)
		{
			rest.Remove(m_FlyingFruits[i]);
		}

		if (null != putNuts)
		{
			for (int i = 0; i < putNuts.Count; ++i)
			{
				SpiritsPutNuts nuts = putNuts[i];
				if (null == nuts)
				{
					continue;
				}

				StarFruit same = null;
				for (int j = 0; j < rest.Count; ++j)
				{
					if (rest[j].GetNutsPosID() == nuts.pos_id && rest[j].GetNutsID() == nuts.nuts_id)
					{
						same = rest[j];
						break;
					}
				}

				if (null != same)
				{
					rest.Remove(same);
				}
				else
				{
					CreateFruit(ClientData.GetSpiritsNutsMasterRecord(nuts.nuts_id), nuts);
				}
			}
		}

		// Objects left unmatched have no data entry: their places are freed and they are
		// destroyed.
		for (int i = 0; i < rest.Count; ++i)
		{
			StarFruit fruit = rest[i];
			ReleasePosition(fruit.GetUniqueID(), fruit.GetNutsPosID());
			m_Fruits.Remove(fruit);
			if (m_LeaderFruit == fruit)
			{
				m_LeaderFruit = null;
			}
			Destroy(fruit.gameObject);
		}
	}

	private void CreateFruit(SpiritsNutsMaster nutsMaster, SpiritsPutNuts nuts)
	{
		if (null == m_FruitPrefab)
		{
			return;
		}

		// Returns with nothing added when there is no prefab or the copy is not a StarFruit.
		StarFruit fruit = Instantiate(m_FruitPrefab) as StarFruit;
		if (null == fruit)
		{
			return;
		}
		if (null != m_FruitRoot)
		{
			fruit.transform.parent = m_FruitRoot;
		}

		// 最初の実が共有materialのアニメーションを受け持つ
		bool isLeader = (null == m_LeaderFruit);
		fruit.Init(this, nutsMaster, nuts, isLeader);
		if (isLeader)
		{
			m_LeaderFruit = fruit;
		}
		fruit.Popup(m_IsFadeOut ? 0f : 1f);
		fruit.PlayLoopAnim();
		m_Fruits.Add(fruit);
	}

	/// <summary>
	/// 木にある実の記録から、摘んだ実を外す
	/// </summary>
	private void RemovePutNuts(uint pos_id, uint nuts_id)
	{
		if (null == m_Data.m_Fruits)
		{
			return;
		}
		for (int i = 0; i < m_Data.m_Fruits.Count; ++i)
		{
			SpiritsPutNuts nuts = m_Data.m_Fruits[i];
			if (null != nuts && nuts.pos_id == pos_id && nuts.nuts_id == nuts_id)
			{
				// Only the first matching entry is removed, one per call.
				m_Data.m_Fruits.RemoveAt(i);
				return;
			}
		}
	}

	private FruitPosition FindFreePosition()
	{
		for (int i = 0; i < m_Positions.Count; ++i)
		{
			if (0 == m_Positions[i].owner)
			{
				return m_Positions[i];
			}
		}
		return null;
	}

	/// <summary>
	/// 木のレベルから見た目の段階を決める
	/// </summary>
	private int CalcModelStage(int level)
	{
		// Example: levels {1, 5, 10} and tree level 7 give stage 1; a level below every entry
		// gives 0. The last entry not above the level wins, so the levels must be ascending.
		int stage = 0;
		if (null != m_ModelLevels)
		{
			for (int i = 0; i < m_ModelLevels.Length; ++i)
			{
				if (m_ModelLevels[i] <= level)
				{
					stage = i;
				}
			}
		}
		if (null != m_TreeModels && 0 < m_TreeModels.Length)
		{
			// The stage is capped at the last model, e.g. four levels but three models give at
			// most 2.
			stage = Mathf.Min(stage, m_TreeModels.Length - 1);
		}
		return stage;
	}

	private void ShowModel(int stage)
	{
		m_ModelStage = stage;
		// Reset first so Update sees null when the chosen stage has no model or Animation.
		m_ModelAnim = null;
		if (null == m_TreeModels)
		{
			return;
		}
		for (int i = 0; i < m_TreeModels.Length; ++i)
		{
			if (null == m_TreeModels[i])
			{
				continue;
			}
			// Only the chosen stage's model stays active.
			m_TreeModels[i].SetActive(i == stage);
			if (i == stage)
			{
				m_ModelAnim = m_TreeModels[i].GetComponent<Animation>();
				if (null != m_ModelAnim)
				{
					m_ModelAnim.Play();
				}
			}
		}
	}
}
