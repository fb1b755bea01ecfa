/*
 * Moves and animates one chibi. PlayAction and PlayActionMove record the action and pass its name
 * and facing to the sibling ChibiAnimator. Update walks the transform toward the move target each
 * frame. Init must run first because it fetches the animator; without it, Play only records the
 * action. On arrival the actor faces front and loops WAIT, but m_Action stays MOVE, so IsPlaying
 * then reports false.
 */
using UnityEngine;

/// <summary>
/// ちびしろの身体。動作(eAction)を同じ名前のアニメーションで再生し、移動では待機ポイントまで歩く。
/// 待機・寝る・命令中などの続く動作は次の動作まで再生中のまま、それ以外は1回再生で終わる。
/// </summary>
public class ChibiActor : MonoBehaviour
{
	[SerializeField]
	private float m_MoveSpeed = 30f;			// 移動速度(1秒あたり)

	private ChibiAnimator m_Animator;
	private ChibishiroDefines.eAction m_Action = ChibishiroDefines.eAction.WAIT;	// 再生中の動作
	private bool m_IsMoving;					// 移動中
	private Vector3 m_MoveTarget;				// 移動先

	/// <summary>
	/// 初期化
	/// </summary>
	/// <param name="pos">立つ位置</param>
	public void Init(Vector3 pos)
	{
		transform.localPosition = pos;
		m_IsMoving = false;
		m_Action = ChibishiroDefines.eAction.WAIT;

		m_Animator = GetComponent<ChibiAnimator>();
		if (null != m_Animator)
		{
			m_Animator.Init();
		}
	}

	/// <summary>
	/// 動作を再生する
	/// </summary>
	/// <param name="action">動作</param>
	/// <param name="force">同じ動作の再生中でも最初からやり直すならtrue</param>
	public void PlayAction(ChibishiroDefines.eAction action, bool force)
	{
		// Repeating the current action while it still plays is ignored unless force is set, so a
		// lasting or moving action is not restarted from its first frame.
		if (!force && action == m_Action && IsPlaying())
		{
			return;
		}

		m_IsMoving = false;
		Play(action, Chibishiro.eDirection.FRONT);
	}

	/// <summary>
	/// 移動先へ向かって動作を再生する。移動先が無ければその場で終わる。
	/// </summary>
	public void PlayActionMove(ChibishiroDefines.eAction action, ChibishiroManager.Position position, bool force)
	{
		if (!force && action == m_Action && IsPlaying())
		{
			return;
		}

		if (null == position)
		{
			m_IsMoving = false;
			Play(action, Chibishiro.eDirection.FRONT);
			return;
		}

		m_MoveTarget = position.pos;
		m_IsMoving = true;
		// Facing depends on x only: a target to the left faces LEFT, and anything else, including
		// the same x, faces RIGHT.
		Chibishiro.eDirection direction = (m_MoveTarget.x < transform.localPosition.x) ? Chibishiro.eDirection.LEFT : Chibishiro.eDirection.RIGHT;
		Play(action, direction);
	}

	/// <summary>
	/// 再生中の動作
	/// </summary>
	public ChibishiroDefines.eAction GetAction()
	{
		return m_Action;
	}

	/// <summary>
	/// 動作が続いているか。移動は着くまで、続く動作は次の動作まで、1回再生はアニメーションが終わるまで。
	/// </summary>
	public bool IsPlaying()
	{
		if (ChibishiroDefines.eAction.MOVE == m_Action)
		{
			return m_IsMoving;
		}
		if (IsLoopAction(m_Action))
		{
			return true;
		}
		return (null != m_Animator && m_Animator.IsPlaying(m_Action.ToString()));
	}

	//-----------------------------------------------------------------
	private void Update()
	{
		if (!m_IsMoving)
		{
			return;
		}

		Vector3 pos = Vector3.MoveTowards(transform.localPosition, m_MoveTarget, m_MoveSpeed * Time.deltaTime);
		// With a speed of zero or less, MoveTowards would never arrive, so the actor snaps
		// straight to the target.
		if (m_MoveSpeed <= 0f)
		{
			pos = m_MoveTarget;
		}
		transform.localPosition = pos;

		if (pos == m_MoveTarget)
		{
			// 着いたら正面を向いて立つ
			m_IsMoving = false;
			if (null != m_Animator)
			{
				m_Animator.SetDirection(Chibishiro.eDirection.FRONT);
				m_Animator.PlayAnimation(ChibishiroDefines.eAction.WAIT.ToString());
				m_Animator.OnLoop();
			}
		}
	}

	private void Play(ChibishiroDefines.eAction action, Chibishiro.eDirection direction)
	{
		m_Action = action;
		if (null == m_Animator)
		{
			return;
		}

		m_Animator.SetDirection(direction);
		m_Animator.PlayAnimation(action.ToString());
		// Marking MOVE and the lasting actions as loops also clears the animator's stack of loops
		// to return to.
		if (ChibishiroDefines.eAction.MOVE == action || IsLoopAction(action))
		{
			m_Animator.OnLoop();
		}
	}

	/// <summary>
	/// 次の動作まで続く動作か
	/// </summary>
	private static bool IsLoopAction(ChibishiroDefines.eAction action)
	{
		switch (action)
		{
		case ChibishiroDefines.eAction.WAIT:
		case ChibishiroDefines.eAction.SLEEP:
		case ChibishiroDefines.eAction.GRAVE:
			return true;
		}
		// Every action from INSTRUCTION_PLAY_001 onward counts as lasting, so this check depends
		// on the enum order.
		return (ChibishiroDefines.eAction.INSTRUCTION_PLAY_001 <= action);
	}
}
