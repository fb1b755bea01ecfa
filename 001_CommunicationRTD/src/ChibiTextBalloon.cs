/*
 * Shows and hides a speech balloon. PopupMessage joins the lines with newlines into the label,
 * activates the balloon and reapplies the stored alpha. CloseRequest hides the balloon only if it
 * is open. SetupAlpha stores the alpha even while closed, so the next popup appears at the current
 * fade level.
 */
using UnityEngine;

/// <summary>
/// ちびしろの吹き出し。PopupMessage で行を並べて出し、CloseRequest で閉じる。
/// </summary>
public class ChibiTextBalloon : MonoBehaviour
{
	[SerializeField]
	private GameObject m_Balloon;		// 吹き出し本体
	[SerializeField]
	private UILabel m_Label;			// 文言
	[SerializeField]
	private UIWidget[] m_Widgets;		// α を合わせる部品(背景など)

	private bool m_IsOpen;
	private float m_Alpha = 1f;

	/// <summary>
	/// 初期化。閉じた状態にする。
	/// </summary>
	public void Init()
	{
		m_IsOpen = false;
		if (null != m_Label)
		{
			m_Label.text = "";
		}
		if (null != m_Balloon)
		{
			m_Balloon.SetActive(false);
		}
	}

	/// <summary>
	/// 吹き出しを出す
	/// </summary>
	/// <param name="lines">1行ずつの文言</param>
	public void PopupMessage(string[] lines)
	{
		// A null or empty line array leaves the balloon as it is, whether open or closed.
		if (null == lines || 0 == lines.Length)
		{
			return;
		}

		if (null != m_Label)
		{
			m_Label.text = string.Join("\n", lines);
		}
		if (null != m_Balloon)
		{
			m_Balloon.SetActive(true);
		}
		m_IsOpen = true;
		ApplyAlpha();
	}

	/// <summary>
	/// 吹き出しを閉じる
	/// </summary>
	public void CloseRequest()
	{
		if (!m_IsOpen)
		{
			return;
		}
		m_IsOpen = false;
		if (null != m_Balloon)
		{
			m_Balloon.SetActive(false);
		}
	}

	/// <summary>
	/// α値設定(本体のフェードに合わせる)
	/// </summary>
	public void SetupAlpha(float alpha)
	{
		m_Alpha = alpha;
		ApplyAlpha();
	}

	private void ApplyAlpha()
	{
		if (null != m_Label)
		{
			m_Label.alpha = m_Alpha;
		}
		if (null == m_Widgets)
		{
			return;
		}
		for (int i = 0; i < m_Widgets.Length; ++i)
		{
			if (null != m_Widgets[i])
			{
				m_Widgets[i].alpha = m_Alpha;
			}
		}
	}
}
