using UnityEngine;

/// <summary>
/// The menu that opens over a unit list when a unit is tapped: the unit's panel with a select (or
/// favourite) button, a detail button and a close button. The screen that opened it polls isClick
/// and lastHitObjName ("Button_sele_fav", "Button_detail", "Button_close"), then calls Close and
/// Reset. IsStayOpen and IsStayClose report the state once the animation has ended.
/// </summary>
public class Dialog_UnitMenu : UIBase
{
	private enum E_STATE
	{
		STAY_CLOSE,
		OPEN,
		STAY_OPEN,
		CLOSE,
	}

	private const string ANIM_OPEN_NAME = "dialog_open";
	private const string ANIM_CLOSE_NAME = "dialog_close";

	public UnitPanel m_UnitPanels;
	public UILabel m_SelectName;
	public UISprite m_SelectSprite;
	public UIButtonScale m_SelectButtonScale;
	public UIButtonScale m_DetailButtonScale;
	public UIButtonScale m_CloseButtonScale;
	public Animation m_Animation;

	private E_STATE m_State = E_STATE.STAY_CLOSE;

	private void Awake()
	{
		if (m_Animation == null)
		{
			m_Animation = gameObject.animation;
		}
		if (m_Animation == null)
		{
			m_Animation = gameObject.AddComponent<Animation>();
		}
	}

	private void Update()
	{
		bool playing = (m_Animation != null && m_Animation.isPlaying);
		if (m_State == E_STATE.OPEN)
		{
			if (!playing)
			{
				m_State = E_STATE.STAY_OPEN;
			}
		}
		else if (m_State == E_STATE.CLOSE)
		{
			if (!playing)
			{
				m_State = E_STATE.STAY_CLOSE;
				gameObject.SetActive(false);
			}
		}
	}

	/// <summary>
	/// Shows the unit and plays the open animation. The buttons answer once it has opened.
	/// </summary>
	public void Open(MasterDataRTD.UnitData unit)
	{
		gameObject.SetActive(true);
		ResetButton();
		if (m_UnitPanels != null)
		{
			m_UnitPanels.Setup(unit, -1, false, false, false, UnitPanel.FUNC.NONE);
		}
		PlayAnimation(ANIM_OPEN_NAME);
		m_State = E_STATE.OPEN;
	}

	/// <summary>
	/// Plays the close animation; the menu hides itself when it has ended.
	/// </summary>
	public void Close()
	{
		if (m_State == E_STATE.STAY_CLOSE)
		{
			return;
		}
		PlayAnimation(ANIM_CLOSE_NAME);
		m_State = E_STATE.CLOSE;
	}

	public void SetActive(bool sw)
	{
		if (!sw)
		{
			if (m_Animation != null)
			{
				m_Animation.Stop();
			}
			m_State = E_STATE.STAY_CLOSE;
		}
		gameObject.SetActive(sw);
	}

	public override void Reset()
	{
		base.Reset();
		ResetButton();
	}

	/// <summary>
	/// Presses count only while the menu is fully open, so a press during the animations is lost
	/// and one press is taken once.
	/// </summary>
	public override void PushButton(GameObject go)
	{
		if (m_State != E_STATE.STAY_OPEN || isClick)
		{
			return;
		}
		base.PushButton(go);
	}

	public bool IsStayOpen()
	{
		return m_State == E_STATE.STAY_OPEN;
	}

	public bool IsStayClose()
	{
		return m_State == E_STATE.STAY_CLOSE;
	}

	private void PlayAnimation(string clipName)
	{
		if (m_Animation == null)
		{
			return;
		}
		m_Animation.Stop();
		if (m_Animation.GetClip(clipName) != null)
		{
			m_Animation.Play(clipName);
		}
	}
}
