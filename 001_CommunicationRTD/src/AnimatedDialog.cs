using UnityEngine;

/// <summary>
/// Base of the small dialogs whose state follows their animations: after PlayOpen, m_Mode is OPEN
/// until the dialog_open animation has ended, then STAY; Close (or the player's OK on a shown
/// dialog) makes it CLOSING until the dialog_close animation has ended, then CLOSE, and OnClosed
/// runs.
/// </summary>
public class AnimatedDialog : MonoBehaviour
{
	public enum E_MODE
	{
		CLOSE = 0,	// 閉じている
		OPEN,		// 開くアニメーション中
		STAY,		// 表示中
		CLOSING,	// 閉じるアニメーション中
	}

	private const string ANIM_OPEN_NAME = "dialog_open";
	private const string ANIM_CLOSE_NAME = "dialog_close";

	public E_MODE m_Mode = E_MODE.CLOSE;

	private void Update()
	{
		Animation anim = gameObject.animation;
		bool playing = (anim != null && anim.isPlaying);
		if (m_Mode == E_MODE.OPEN && !playing)
		{
			m_Mode = E_MODE.STAY;
		}
		else if (m_Mode == E_MODE.CLOSING && !playing)
		{
			m_Mode = E_MODE.CLOSE;
			OnClosed();
		}
	}

	protected void PlayOpen()
	{
		PlayAnimation(ANIM_OPEN_NAME);
		m_Mode = E_MODE.OPEN;
	}

	/// <summary>
	/// Starts closing. Does nothing on a dialog that is closed or closing.
	/// </summary>
	public void Close()
	{
		if (m_Mode == E_MODE.CLOSE || m_Mode == E_MODE.CLOSING)
		{
			return;
		}
		PlayAnimation(ANIM_CLOSE_NAME);
		m_Mode = E_MODE.CLOSING;
	}

	public void ClickOK()
	{
		if (m_Mode != E_MODE.STAY)
		{
			return;
		}
		Singleton<SoundManager>.Instance.PlaySE(SoundManager.SEID.SEIDButtonOK);
		Close();
	}

	public bool IsClosed()
	{
		return m_Mode == E_MODE.CLOSE;
	}

	protected virtual void OnClosed()
	{
	}

	private void PlayAnimation(string clipName)
	{
		Animation anim = gameObject.animation;
		if (anim == null)
		{
			return;
		}
		anim.Stop();
		if (anim.GetClip(clipName) != null)
		{
			anim.Play(clipName);
		}
	}
}
