using UnityEngine;

/// <summary>
/// Tells that a unit's attribute experience reached its maximum (awakening), with the unit's name
/// and icon; secondStep marks a unit already at its level cap (the second step of awakening). The
/// result screen waits for IsClosed after the player's OK.
/// </summary>
public class DialogAwakePointMax : MonoBehaviour
{
	private enum E_STATE
	{
		CLOSED,
		OPEN,
		STAY,
		CLOSE,
	}

	private const string ANIM_OPEN_NAME = "dialog_open";
	private const string ANIM_CLOSE_NAME = "dialog_close";

	public UILabel m_LabelUnitName;
	public UISprite m_UnitIcon;
	public GameObject m_FirstStepRoot;
	public GameObject m_SecondStepRoot;

	private E_STATE m_State = E_STATE.CLOSED;

	private void Update()
	{
		Animation anim = gameObject.animation;
		bool playing = (anim != null && anim.isPlaying);
		if (m_State == E_STATE.OPEN && !playing)
		{
			m_State = E_STATE.STAY;
		}
		else if (m_State == E_STATE.CLOSE && !playing)
		{
			m_State = E_STATE.CLOSED;
		}
	}

	public void Open(string unitName, string iconName, bool secondStep)
	{
		gameObject.SetActiveRecursively(true);
		if (m_LabelUnitName != null)
		{
			m_LabelUnitName.text = unitName;
		}
		if (m_UnitIcon != null)
		{
			Singleton<UnitIconManager>.Instance.SetUpUnitIconSprite(m_UnitIcon, iconName);
		}
		if (m_FirstStepRoot != null)
		{
			m_FirstStepRoot.SetActive(!secondStep);
		}
		if (m_SecondStepRoot != null)
		{
			m_SecondStepRoot.SetActive(secondStep);
		}
		PlayAnimation(ANIM_OPEN_NAME);
		m_State = E_STATE.OPEN;
	}

	public void ClickOK()
	{
		if (m_State != E_STATE.STAY)
		{
			return;
		}
		Singleton<SoundManager>.Instance.PlaySE(SoundManager.SEID.SEIDButtonOK);
		PlayAnimation(ANIM_CLOSE_NAME);
		m_State = E_STATE.CLOSE;
	}

	public bool IsClosed()
	{
		return m_State == E_STATE.CLOSED;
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
