using UnityEngine;

/// <summary>
/// Resident dialog showing a unit's attribute experience (the awakening gauge): the unit's name
/// and icon, its experience against the maximum and the gauge. m_Mode is CLOSE once it has closed.
/// </summary>
public class UIAttributeExpDialog : MonoBehaviour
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

	public UILabel m_LabelUnitName;
	public UISprite m_UnitIcon;
	public UILabel m_LabelExp;
	public UILabel m_LabelExpMax;
	public UISlider m_SliderExp;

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
			ResidentManager.SetDialogCollider(false);
			gameObject.SetActive(false);
		}
	}

	public void Open(MasterDataRTD.UnitData unit)
	{
		gameObject.SetActive(true);
		ResidentManager.SetDialogCollider(true);
		int exp = 0;
		int expMax = 0;
		if (unit != null && unit.master != null)
		{
			exp = unit.attribute_exp;
			expMax = unit.master.max_attribute_exp;
			if (m_LabelUnitName != null)
			{
				m_LabelUnitName.text = unit.master.name;
			}
			if (m_UnitIcon != null)
			{
				Singleton<UnitIconManager>.Instance.SetUpUnitIconSprite(m_UnitIcon, unit.master.GetIconSpriteName());
			}
		}
		if (m_LabelExp != null)
		{
			m_LabelExp.text = Util.GetCommnaFormatString(exp);
		}
		if (m_LabelExpMax != null)
		{
			m_LabelExpMax.text = Util.GetCommnaFormatString(expMax);
		}
		if (m_SliderExp != null)
		{
			m_SliderExp.sliderValue = (expMax > 0) ? Mathf.Clamp01((float)exp / (float)expMax) : 0f;
		}
		PlayAnimation(ANIM_OPEN_NAME);
		m_Mode = E_MODE.OPEN;
	}

	/// <summary>
	/// Starts closing; m_Mode becomes CLOSE when the close animation has ended. Does nothing on a
	/// dialog that is closed or closing.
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

	public void ClickClose()
	{
		if (m_Mode != E_MODE.STAY)
		{
			return;
		}
		Singleton<SoundManager>.Instance.PlaySE(SoundManager.SEID.SEIDButtonOK);
		Close();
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
