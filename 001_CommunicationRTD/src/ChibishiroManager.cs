/*
 * Keeps the scene's chibis in step with the tree data and owns the shared wait points and parade
 * points. SyncParams updates existing chibis, creates new ones, and moves missing ones to a
 * removal list. Update then fades out and destroys those chibis, and LateUpdate reorders drawing
 * every frame. Positions are built from the Transforms once, in Awake. Many static methods go
 * through m_Instance and return null, zero or false when no manager exists.
 */
using System.Collections.Generic;
using UnityEngine;
using MasterDataRTD;

/// <summary>
/// ちびしろ(たんちび)全体の管理。木のデータに合わせてちびしろを生み・消し、
/// 待機ポイントとパレードの集合場所を貸し出し、命令をサーバーへ伝える。
/// </summary>
public class ChibishiroManager : Singleton<ChibishiroManager>
{
	/// <summary>
	/// 立つ場所。待機ポイントとパレードの集合場所がある。
	/// </summary>
	public class Position
	{
		public Vector3 pos;				// 座標
		public bool used;				// 貸し出し中か
		public ulong owner;				// 借りているちびしろ

		public Position(Vector3 pos)
		{
			this.pos = pos;
			this.used = false;
			this.owner = 0;
		}
	}

	/// <summary>
	/// 消える予定のちびしろ
	/// </summary>
	private class RemoveChibi
	{
		public ChibiAI ai;
		public float fadeTime;			// フェードアウト開始からの秒数(負なら開始前)
	}

	[SerializeField]
	private ChibiAI m_ChibiPrefab;					// ちびしろ
	[SerializeField]
	private Transform m_ChibiRoot;					// ちびしろを置く親
	[SerializeField]
	private Transform[] m_WaitPoints;				// 待機ポイント
	[SerializeField]
	private Transform[] m_ParadePoints;				// パレードの集合場所
	[SerializeField]
	private float m_ParadeSec = 15f;				// パレードの長さ(秒)
	[SerializeField]
	private ChibiAccessoryTable m_AccessoryTable;	// アクセサリテーブル
	[SerializeField]
	private ChibiAnimator.AnimData[] m_AnimationTable;	// アニメーションテーブル

	private readonly float TIME_FADE_OUT = 0.5f;

	private List<Position> m_Positions = new List<Position>();
	private List<Position> m_ParadePositions = new List<Position>();
	private List<ChibiAI> m_Chibis = new List<ChibiAI>();
	private List<RemoveChibi> m_RemoveChibis = new List<RemoveChibi>();
	private List<ChibiAI> m_HarvestChibis = new List<ChibiAI>();	// 収穫を頼んだちびしろ
	private bool m_IsSynced;						// 一度でもデータを受け取ったか
	private bool m_IsParade;
	private float m_ParadeTime;
	private bool m_IsFadeOut;

	//=================================================================
	// static
	//=================================================================
	/// <summary>
	/// 新しい待機ポイントを借りる。前に借りていた待機ポイントは返す。空きが無ければ今の場所のまま。
	/// </summary>
	public static Position ChangePosition(ulong id)
	{
		ChibishiroManager mgr = m_Instance;
		if (null == mgr)
		{
			return null;
		}

		Position current = null;
		// The current point is released but not added to the free list. So a chibi moves to
		// another point whenever one is free, and keeps its own point only when none is. With no
		// current point and no free point, the method returns null.
		List<Position> free = new List<Position>();
		for (int i = 0; i < mgr.m_Positions.Count; ++i)
		{
			Position p = mgr.m_Positions[i];
			if (p.used && p.owner == id)
			{
				current = p;
				p.used = false;
				p.owner = 0;
			}
			else if (!p.used)
			{
				free.Add(p);
			}
		}

		Position next = current;
		if (0 < free.Count)
		{
			next = free[Random.Range(0, free.Count)];
		}
		if (null != next)
		{
			next.used = true;
			next.owner = id;
		}
		return next;
	}

	/// <summary>
	/// 借りていた場所(待機ポイント・集合場所)を返す
	/// </summary>
	public static void PushParadePosition(Position position)
	{
		if (null == position)
		{
			return;
		}
		// Only the flags are cleared and the owner is not checked, so this works for wait points
		// as well as parade points.
		position.used = false;
		position.owner = 0;
	}

	/// <summary>
	/// パレードの集合場所を借りる。空きが無ければnull。
	/// </summary>
	public static Position PopParadePosition(ulong id)
	{
		ChibishiroManager mgr = m_Instance;
		if (null == mgr)
		{
			return null;
		}

		Position free = null;
		for (int i = 0; i < mgr.m_ParadePositions.Count; ++i)
		{
			Position p = mgr.m_ParadePositions[i];
			// A chibi that already holds a parade point gets the same one back, so repeated calls
			// take no extra points. Otherwise it gets the first free point in list order.
			if (p.used && p.owner == id)
			{
				return p;
			}
			if (!p.used && null == free)
			{
				free = p;
			}
		}

		if (null != free)
		{
			free.used = true;
			free.owner = id;
		}
		return free;
	}

	/// <summary>
	/// パレード中か
	/// </summary>
	public static bool IsParade()
	{
		return (null != m_Instance && m_Instance.m_IsParade);
	}

	/// <summary>
	/// パレード開始(整列ボタン)。パレード中なら時間を延ばす。
	/// </summary>
	public static void StartParade()
	{
		if (null == m_Instance)
		{
			return;
		}
		m_Instance.m_IsParade = true;
		// Update ends the parade once m_ParadeTime reaches m_ParadeSec, which by default is 15 s
		// after the last call.
		m_Instance.m_ParadeTime = 0f;
	}

	/// <summary>
	/// ちびしろを表示する
	/// </summary>
	public static void FadeIn()
	{
		if (null == m_Instance)
		{
			return;
		}
		m_Instance.m_IsFadeOut = false;
		for (int i = 0; i < m_Instance.m_Chibis.Count; ++i)
		{
			m_Instance.m_Chibis[i].StartFade(true);
		}
	}

	/// <summary>
	/// ちびしろを隠す
	/// </summary>
	public static void FadeOut()
	{
		if (null == m_Instance)
		{
			return;
		}
		// The flag is remembered so that CreateChibi starts chibis created later in the faded-out
		// state.
		m_Instance.m_IsFadeOut = true;
		for (int i = 0; i < m_Instance.m_Chibis.Count; ++i)
		{
			m_Instance.m_Chibis[i].StartFade(false);
		}
	}

	/// <summary>
	/// アクセサリテーブル取得
	/// </summary>
	public static ChibiAccessoryTable GetAccessoryTable()
	{
		return (null == m_Instance) ? null : m_Instance.m_AccessoryTable;
	}

	/// <summary>
	/// アニメーションテーブル取得
	/// </summary>
	public static ChibiAnimator.AnimData[] GetAnimationTable()
	{
		return (null == m_Instance) ? null : m_Instance.m_AnimationTable;
	}

	/// <summary>
	/// 木で暮らしているちびしろの数
	/// </summary>
	public static int GetCreateChibiNum()
	{
		YorishiroTreeData data = YorishiroTreeData.GetInstance();
		if (null == data || null == data.m_Spirits)
		{
			return 0;
		}
		return data.m_Spirits.Count;
	}

	/// <summary>
	/// 今の木のレベルで暮らせるちびしろの数(木のマスタ、無ければ待機ポイントの数)
	/// </summary>
	public static int GetCreateChibiMax()
	{
		YorishiroTreeData data = YorishiroTreeData.GetInstance();
		if (null != data)
		{
			SpiritsTreeMaster master = ClientData.GetSpiritsTreeMasterRecord((ushort)data.GetTreeLevel());
			if (null != master)
			{
				return master.spirits_max;
			}
		}
		return (null == m_Instance) ? 0 : m_Instance.m_Positions.Count;
	}

	/// <summary>
	/// 命令する。寝ていて受け付けられなかったら送らない。
	/// </summary>
	public static void RequestInstructAction(ChibiAI ai, uint actionID)
	{
		if (null == ai)
		{
			return;
		}

		ai.InstructAction(actionID);
		// InstructAction may refuse the command. Comparing the chibi's instruct action with the
		// requested id detects this, so only an accepted command reaches the server.
		if (actionID != ai.GetInstructAction())
		{
			return;
		}
		SceneYorishiroTree.RequestSpiritsCommand(ai.GetChibiInstanceID(), actionID);
	}

	/// <summary>
	/// 命令を取り消す
	/// </summary>
	public static void RequestInstructActionCancel(ChibiAI ai)
	{
		if (null == ai)
		{
			return;
		}

		ai.InstructAction(0);
		// Cancelling uses action id 0, and the request is sent only if the chibi's action really
		// became 0.
		if (0 != ai.GetInstructAction())
		{
			return;
		}
		SceneYorishiroTree.RequestSpiritsCommand(ai.GetChibiInstanceID(), 0);
	}

	/// <summary>
	/// 収穫を始める。収穫されたちびしろは収穫の動作が終わってから消える。
	/// </summary>
	/// <returns>収穫を始められたらtrue</returns>
	public static bool RequestHarvest(ChibiAI ai)
	{
		if (null == m_Instance || null == ai)
		{
			return false;
		}
		if (!ai.RequestHarvest())
		{
			return false;
		}
		// This check keeps a chibi from entering the harvest list twice when harvest is requested
		// again.
		if (!m_Instance.m_HarvestChibis.Contains(ai))
		{
			m_Instance.m_HarvestChibis.Add(ai);
		}
		return true;
	}

	/// <summary>
	/// 収穫をやめて元に戻す(サーバーが受け付けなかったとき)
	/// </summary>
	public static void CancelHarvest(ChibiAI ai)
	{
		if (null == m_Instance || null == ai)
		{
			return;
		}
		m_Instance.m_HarvestChibis.Remove(ai);
		// Once out of the harvest list, a chibi that is later removed is judged by its life time,
		// not by harvest end.
		ai.Reset();
	}

	//=================================================================
	// public
	//=================================================================
	/// <summary>
	/// 木のデータを反映する。新しいカミサマは生まれ(最初の反映ではそのまま現れ)、いなくなったカミサマは消える。
	/// </summary>
	public void SyncParams(YorishiroTreeData data)
	{
		if (null == data)
		{
			return;
		}

		// A null spirit list is treated as empty, so every existing chibi is queued for removal.
		List<Spirits> spirits = (null == data.m_Spirits) ? new List<Spirits>() : data.m_Spirits;

		// 更新・誕生
		for (int i = 0; i < spirits.Count; ++i)
		{
			Spirits param = spirits[i];
			if (null == param)
			{
				continue;
			}

			ChibiAI ai = FindChibi(param.instance_id);
			if (null != ai)
			{
				ai.UpdateParam(param);
			}
			else
			{
				// m_IsSynced is false on the first sync, so chibis present when data first arrives
				// are created without the birth flag; chibis that appear later get it.
				CreateChibi(param, m_IsSynced);
			}
		}

		// いなくなったカミサマ
		for (int i = m_Chibis.Count - 1; 0 <= i; --i)
		{
			ChibiAI ai = m_Chibis[i];
			bool found = false;
			for (int j = 0; j < spirits.Count; ++j)
			{
				if (null != spirits[j] && spirits[j].instance_id == ai.GetChibiInstanceID())
				{
					found = true;
					break;
				}
			}
			if (!found)
			{
				// Leaving m_Chibis at once means the chibi is no longer sorted, faded by FadeIn or
				// FadeOut, or found by FindChibi.
				m_Chibis.RemoveAt(i);
				RemoveChibi remove = new RemoveChibi();
				remove.ai = ai;
				// A negative time marks the entry as waiting for UpdateRemove's readiness check
				// before its fade starts.
				remove.fadeTime = -1f;
				m_RemoveChibis.Add(remove);
			}
		}

		m_IsSynced = true;
	}

	//=================================================================
	// private
	//=================================================================
	protected override void Awake()
	{
		base.Awake();

		m_Positions.Clear();
		if (null != m_WaitPoints)
		{
			for (int i = 0; i < m_WaitPoints.Length; ++i)
			{
				if (null != m_WaitPoints[i])
				{
					m_Positions.Add(new Position(m_WaitPoints[i].localPosition));
				}
			}
		}

		m_ParadePositions.Clear();
		if (null != m_ParadePoints)
		{
			for (int i = 0; i < m_ParadePoints.Length; ++i)
			{
				if (null != m_ParadePoints[i])
				{
					m_ParadePositions.Add(new Position(m_ParadePoints[i].localPosition));
				}
			}
		}
	}

	private void Update()
	{
		// パレード
		if (m_IsParade)
		{
			m_ParadeTime += Time.deltaTime;
			if (m_ParadeSec <= m_ParadeTime)
			{
				m_IsParade = false;
			}
		}

		UpdateRemove();
	}

	private void LateUpdate()
	{
		// 画面の下(手前)にいるちびしろほど前に描く
		List<ChibiAI> sorted = new List<ChibiAI>(m_Chibis);
		// Sorting by y, highest first, gives lower chibis larger sorting orders. For example, y
		// values 10, -5 and 3 get orders 0, 2 and 1.
		sorted.Sort((a, b) => b.transform.localPosition.y.CompareTo(a.transform.localPosition.y));
		for (int i = 0; i < sorted.Count; ++i)
		{
			sorted[i].SetSortingOrder(i);
		}
	}

	/// <summary>
	/// 消える予定のちびしろ。収穫は収穫の動作が終わってから、死んだものはたんたんになってから、
	/// それ以外はすぐにフェードアウトして消す。
	/// </summary>
	private void UpdateRemove()
	{
		for (int i = m_RemoveChibis.Count - 1; 0 <= i; --i)
		{
			RemoveChibi remove = m_RemoveChibis[i];
			// Unity's null check is also true for destroyed objects, so entries whose chibi was
			// destroyed are dropped.
			if (null == remove.ai)
			{
				m_RemoveChibis.RemoveAt(i);
				continue;
			}

			if (remove.fadeTime < 0f)
			{
				bool ready = true;
				if (m_HarvestChibis.Contains(remove.ai))
				{
					ready = remove.ai.IsHarvestEnd();
				}
				else
				{
					Spirits param = remove.ai.GetParamClone();
					// A chibi with life_time 0 waits until it is a grave. Any other chibi that is
					// not being harvested starts fading at once.
					if (null != param && 0 == param.life_time)
					{
						ready = remove.ai.IsGrave();
					}
				}
				if (!ready)
				{
					continue;
				}
				remove.ai.StartFade(false);
				remove.fadeTime = 0f;
			}

			// Time is added in the same frame the fade starts, so at 60 fps the 0.5 s fade ends in
			// destruction about 30 frames later.
			remove.fadeTime += Time.deltaTime;
			if (TIME_FADE_OUT <= remove.fadeTime)
			{
				m_HarvestChibis.Remove(remove.ai);
				Destroy(remove.ai.gameObject);
				m_RemoveChibis.RemoveAt(i);
			}
		}
	}

	private ChibiAI FindChibi(ulong id)
	{
		for (int i = 0; i < m_Chibis.Count; ++i)
		{
			if (m_Chibis[i].GetChibiInstanceID() == id)
			{
				return m_Chibis[i];
			}
		}
		return null;
	}

	private void CreateChibi(Spirits param, bool isBirth)
	{
		if (null == m_ChibiPrefab)
		{
			return;
		}

		ChibiAI ai = Instantiate(m_ChibiPrefab) as ChibiAI;
		if (null == ai)
		{
			return;
		}
		if (null != m_ChibiRoot)
		{
			ai.transform.parent = m_ChibiRoot;
		}
		// Setting the parent keeps world scale by adjusting local scale, so local scale is reset
		// to one afterwards.
		ai.transform.localScale = Vector3.one;
		ai.Init(param, isBirth);
		if (m_IsFadeOut)
		{
			// A chibi created while the manager is faded out starts its own fade-out to match the
			// others.
			ai.StartFade(false);
		}
		m_Chibis.Add(ai);
	}
}
