using UnityEngine;

/// <summary>
/// Base of the tree scene's dialogs. DialogOpen shows a closed dialog: Open runs once, then
/// OpenAnimation every frame of the open animation and Show every frame while it is shown.
/// CloseRequest starts closing: Close runs once, and when the close animation has ended the dialog
/// hides and Hide runs once (a Hide may open the next dialog, even this one again).
/// </summary>
public class UIDialogBase : MonoBehaviour
{
	public enum eDialogState
	{
		NONE = 0,	// 閉じている
		OPEN,		// 開くアニメーション中
		SHOW,		// 表示中
		CLOSE,		// 閉じるアニメーション中
	}

	[SerializeField]
	protected YorishiroTreeUIManager m_UIManager;

	[SerializeField]
	protected Animation m_Animation;

	[SerializeField]
	protected string m_OpenAnimName = "dialog_open";

	[SerializeField]
	protected string m_CloseAnimName = "dialog_close";

	private eDialogState m_State = eDialogState.NONE;

	protected virtual void Awake()
	{
		if (m_UIManager == null)
		{
			m_UIManager = GetComponentInParent<YorishiroTreeUIManager>();
		}
		if (m_UIManager == null)
		{
			m_UIManager = (YorishiroTreeUIManager)Object.FindObjectOfType(typeof(YorishiroTreeUIManager));
		}
		if (m_Animation == null)
		{
			m_Animation = gameObject.animation;
		}
	}

	protected virtual void Update()
	{
		switch (m_State)
		{
		case eDialogState.OPEN:
			OpenAnimation();
			if (m_State == eDialogState.OPEN && !IsAnimationPlaying())
			{
				m_State = eDialogState.SHOW;
			}
			break;
		case eDialogState.SHOW:
			Show();
			break;
		case eDialogState.CLOSE:
			if (!IsAnimationPlaying())
			{
				m_State = eDialogState.NONE;
				gameObject.SetActive(false);
				Hide();
			}
			break;
		}
	}

	/// <summary>
	/// Opens the dialog when it is closed; ignored otherwise.
	/// </summary>
	public void DialogOpen()
	{
		if (m_State != eDialogState.NONE)
		{
			return;
		}
		gameObject.SetActive(true);
		m_State = eDialogState.OPEN;
		Open();
		PlayAnimation(m_OpenAnimName);
	}

	/// <summary>
	/// Starts closing an opening or shown dialog; ignored otherwise.
	/// </summary>
	public void CloseRequest()
	{
		if (m_State != eDialogState.OPEN && m_State != eDialogState.SHOW)
		{
			return;
		}
		m_State = eDialogState.CLOSE;
		Close();
		PlayAnimation(m_CloseAnimName);
	}

	public eDialogState IsStatus()
	{
		return m_State;
	}

	/// <summary>
	/// True while the dialog is closed.
	/// </summary>
	public bool IsEnd()
	{
		return m_State == eDialogState.NONE;
	}

	protected virtual void Open()
	{
	}

	protected virtual void OpenAnimation()
	{
	}

	protected virtual void Show()
	{
	}

	protected virtual void Close()
	{
	}

	protected virtual void Hide()
	{
	}

	private bool IsAnimationPlaying()
	{
		return m_Animation != null && m_Animation.isPlaying;
	}

	private void PlayAnimation(string clipName)
	{
		if (m_Animation == null)
		{
			return;
		}
		m_Animation.Stop();
		if (!string.IsNullOrEmpty(clipName) && m_Animation.GetClip(clipName) != null)
		{
			m_Animation.Play(clipName);
		}
	}
}
