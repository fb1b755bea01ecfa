/*
 * Plays frame-by-frame sprite-sheet animation by writing tiling and offset to a child AnimUV.
 * Update advances m_AnimTime. When an animation runs out, Update does one of four things: starts
 * the animation queued after a turn, wraps a loop, resumes the top of m_PreAnimStack as a loop, or
 * clears m_ChibiAnim so the last frame stays shown. Init must run first to fetch the AnimUV, the
 * material and the manager's table. Without a ChibishiroManager the table is null and every
 * animation has no frames.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// ちびしろ(と木の実)のコマアニメーション。スプライトシートの表示範囲を AnimUV で動かす。
/// アニメーションは ChibishiroManager のテーブルから名前と向きで引き、向きが変わると "TURN" を挟む。
/// 1回再生(PlayAnimation)はループ中のアニメーションを m_PreAnimStack に積み、終わるとそれに戻る。
/// </summary>
public class ChibiAnimator : MonoBehaviour
{
	/// <summary>
	/// アニメーション1本分
	/// </summary>
	[System.Serializable]
	public class AnimData
	{
		public string name;							// アニメーション名
		public Chibishiro.eDirection direction;		// 向き
		public int[] cells;							// シートのコマ番号(左上から横に数える)
		public float frame_sec;						// 1コマの秒数
	}

	/// <summary>
	/// 向きが変わるときに挟むアニメーション名
	/// </summary>
	public static readonly string ANIM_TURN = "TURN";

	[SerializeField]
	protected MeshRenderer m_Renderer;				// 本体Renderer
	[SerializeField]
	protected MeshRenderer m_AcceRenderer;			// アクセサリRenderer
	[SerializeField]
	protected int m_SheetColumns = 1;				// シートの横コマ数
	[SerializeField]
	protected int m_SheetRows = 1;					// シートの縦コマ数

	protected AnimData[] m_AnimTable;				// アニメーションテーブル
	protected AnimUV m_AnimUV;						// UV制御
	protected Material m_Material;					// 本体material
	protected Color m_Color = Color.white;			// 色
	protected Chibishiro.eDirection m_Direction;	// 向き
	protected bool m_PlayingTurn;					// ターン中
	protected AnimData m_TurnAfterAnim;				// ターン後に再生するアニメーション
	protected bool m_Loop;							// 再生中アニメーションがループか
	protected AnimData m_ChibiAnim;					// 再生中アニメーション
	protected Stack<AnimData> m_PreAnimStack = new Stack<AnimData>();	// 1回再生後に戻るループアニメーション
	protected float m_AnimTime;						// 再生中アニメーションの経過時間

	/// <summary>
	/// 初期化。本体のmaterialは色をちびしろごとに変えるので複製する。
	/// </summary>
	public virtual void Init()
	{
		m_Material = null;
		m_AnimUV = gameObject.GetComponentInChildren<AnimUV>();
		if (null != m_AnimUV)
		{
			m_Material = m_AnimUV.SetupMaterial();
		}
		if (null == m_Renderer)
		{
			m_Renderer = gameObject.GetComponentInChildren<MeshRenderer>();
		}

		m_AnimTable = ChibishiroManager.GetAnimationTable();
		m_Direction = Chibishiro.eDirection.FRONT;
		m_PlayingTurn = false;
		m_TurnAfterAnim = null;
		m_Loop = false;
		m_ChibiAnim = null;
		m_PreAnimStack.Clear();
		m_AnimTime = 0f;

		ApplyColor();
	}

	/// <summary>
	/// 色設定(αは今の値のまま)
	/// </summary>
	public virtual void SetupColor(Color col)
	{
		float alpha = m_Color.a;
		m_Color = col;
		m_Color.a = alpha;
		ApplyColor();
	}

	/// <summary>
	/// α値設定
	/// </summary>
	public virtual void SetupAlpha(float alpha)
	{
		m_Color.a = alpha;
		ApplyColor();
	}

	/// <summary>
	/// アクセサリRenderer取得
	/// </summary>
	public MeshRenderer GetAcceRenderer()
	{
		return m_AcceRenderer;
	}

	/// <summary>
	/// アニメーションを1回再生する。ループ中のアニメーションは終わった後に戻れるよう積んでおく。
	/// </summary>
	/// <param name="animName">アニメーション名</param>
	public void PlayAnimation(string animName)
	{
		// Only a loop that is not a turn gets saved. A one-shot started over another one-shot
		// replaces it without saving it, and a one-shot started during a turn drops the animation
		// queued after that turn.
		if (null != m_ChibiAnim && m_Loop && !m_PlayingTurn)
		{
			m_PreAnimStack.Push(m_ChibiAnim);
		}

		m_PlayingTurn = false;
		m_TurnAfterAnim = null;
		m_Loop = false;
		StartAnim(FindAnim(animName, m_Direction));
	}

	/// <summary>
	/// 再生中のアニメーションをループにする。ループに戻る先は不要になるので捨てる。
	/// </summary>
	public void OnLoop()
	{
		m_Loop = true;
		m_PreAnimStack.Clear();
	}

	/// <summary>
	/// 指定のアニメーションが再生中か(ターン後に再生するものを含む)
	/// </summary>
	public bool IsPlaying(string animName)
	{
		// During a turn, the animation queued after it is the one checked, so callers see their
		// requested animation as playing while the turn runs.
		AnimData anim = m_PlayingTurn ? m_TurnAfterAnim : m_ChibiAnim;
		return (null != anim && anim.name == animName);
	}

	/// <summary>
	/// 向きを変える。再生中ならターンを挟んでから同じアニメーションを新しい向きで再生する。
	/// </summary>
	public void SetDirection(Chibishiro.eDirection direction)
	{
		if (m_Direction == direction)
		{
			return;
		}
		m_Direction = direction;

		AnimData current = m_PlayingTurn ? m_TurnAfterAnim : m_ChibiAnim;
		if (null == current)
		{
			return;
		}

		AnimData after = FindAnim(current.name, direction);
		// The queued animation keeps its name but is looked up for the new direction, with FRONT
		// as fallback. The turn itself must exist for the new direction, or the swap happens at
		// once.
		AnimData turn = FindTableAnim(ANIM_TURN, direction);
		if (null != turn)
		{
			m_TurnAfterAnim = after;
			m_PlayingTurn = true;
			StartAnim(turn);
		}
		else
		{
			// ターンが無ければコマ位置を保ったまま差し替える
			m_PlayingTurn = false;
			m_TurnAfterAnim = null;
			m_ChibiAnim = after;
			ApplyFrame();
		}
	}

	//-----------------------------------------------------------------
	protected virtual void Update()
	{
		if (null == m_ChibiAnim)
		{
			return;
		}

		m_AnimTime += Time.deltaTime;

		int count = (null == m_ChibiAnim.cells) ? 0 : m_ChibiAnim.cells.Length;
		// Length is frame count times seconds per frame; for example, 4 cells at 0.1 s give 0.4 s.
		// No cells, or a frame_sec of 0, gives length 0, so the animation ends on the first
		// Update.
		float length = count * m_ChibiAnim.frame_sec;
		if (m_AnimTime < length)
		{
			ApplyFrame();
			return;
		}

		// 最後まで再生した
		if (m_PlayingTurn)
		{
			m_PlayingTurn = false;
			AnimData after = m_TurnAfterAnim;
			m_TurnAfterAnim = null;
			StartAnim(after);
		}
		else if (m_Loop)
		{
			// コマの無いループはそのまま再生中
			if (0f < length)
			{
				// Leftover time carries over: with a 0.4 s length and 0.45 s elapsed, the loop
				// resumes at 0.05 s, on frame 0.
				m_AnimTime %= length;
				ApplyFrame();
			}
		}
		else if (0 < m_PreAnimStack.Count)
		{
			StartAnim(m_PreAnimStack.Pop());
			// The restored animation loops again, so the next one-shot will push it back onto the
			// stack.
			m_Loop = true;
		}
		else
		{
			// 最後のコマで止める
			m_ChibiAnim = null;
		}
	}

	/// <summary>
	/// 色をmaterialに反映
	/// </summary>
	protected void ApplyColor()
	{
		if (null != m_Material)
		{
			m_Material.color = m_Color;
		}
	}

	/// <summary>
	/// アニメーション開始
	/// </summary>
	private void StartAnim(AnimData anim)
	{
		m_ChibiAnim = anim;
		m_AnimTime = 0f;
		ApplyFrame();
	}

	/// <summary>
	/// 今のコマをUVに反映
	/// </summary>
	private void ApplyFrame()
	{
		if (null == m_AnimUV || null == m_ChibiAnim || null == m_ChibiAnim.cells || 0 == m_ChibiAnim.cells.Length)
		{
			return;
		}

		int frame = 0;
		if (0f < m_ChibiAnim.frame_sec)
		{
			// The frame is elapsed time over frame_sec, clamped to the last cell; for example,
			// 0.25 s at 0.1 s per frame gives frame 2. A frame_sec of 0 always shows the first
			// cell.
			frame = Mathf.Min((int)(m_AnimTime / m_ChibiAnim.frame_sec), m_ChibiAnim.cells.Length - 1);
		}

		int columns = Mathf.Max(1, m_SheetColumns);
		int rows = Mathf.Max(1, m_SheetRows);
		int cell = m_ChibiAnim.cells[frame];
		m_AnimUV.m_Tiling = new Vector2(1f / columns, 1f / rows);
		// Cells count left to right from the top-left, but UV y runs upward, so the row is
		// flipped. On a 4x2 sheet, cell 5 is column 1, row 1, which gives offset (0.25, 0).
		m_AnimUV.m_Offset = new Vector2((float)(cell % columns) / columns, 1f - (float)(cell / columns + 1) / rows);
	}

	/// <summary>
	/// アニメーション検索。テーブルに無い名前はコマの無いアニメーション(1回再生ならすぐ終わる)にする。
	/// </summary>
	private AnimData FindAnim(string animName, Chibishiro.eDirection direction)
	{
		AnimData anim = FindTableAnim(animName, direction);
		if (null == anim)
		{
			// An animation missing for the requested direction falls back to its FRONT version.
			anim = FindTableAnim(animName, Chibishiro.eDirection.FRONT);
		}
		if (null == anim)
		{
			anim = new AnimData();
			anim.name = animName;
			anim.direction = direction;
			anim.cells = new int[0];
		}
		return anim;
	}

	private AnimData FindTableAnim(string animName, Chibishiro.eDirection direction)
	{
		if (null == m_AnimTable)
		{
			return null;
		}
		for (int i = 0; i < m_AnimTable.Length; ++i)
		{
			AnimData anim = m_AnimTable[i];
			if (null != anim && anim.name == animName && anim.direction == direction)
			{
				return anim;
			}
		}
		return null;
	}
}
