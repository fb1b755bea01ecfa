/*
 * Adds two staged moves to a BookObj: PlayPopup and PlayUpper each start a named clip and their
 * own set of particles, and StopEffectAll stops both sets. Starting a stage does not stop the
 * other stage's particles, so popup effects keep running through the upper stage until
 * StopEffectAll is called.
 */
using UnityEngine;

/// <summary>
/// レアガチャ演出で手に持つ本。BookObj の見た目に、出てくる(Popup)・持ち上がる(Upper)動きとエフェクトを足す。
/// </summary>
public class BookObjEureka : BookObj
{
	[SerializeField]
	private Animation m_Anim;
	[SerializeField]
	private string m_PopupAnimName = "Book_popup";	// 出てくる動き
	[SerializeField]
	private string m_UpperAnimName = "Book_upper";	// 持ち上がる動き
	[SerializeField]
	private ParticleSystem[] m_PopupEffects;		// 出てくるときのエフェクト
	[SerializeField]
	private ParticleSystem[] m_UpperEffects;		// 持ち上がるときのエフェクト

	/// <summary>
	/// 出てくる
	/// </summary>
	public void PlayPopup()
	{
		PlayAnim(m_PopupAnimName);
		PlayEffects(m_PopupEffects);
	}

	/// <summary>
	/// 持ち上がる
	/// </summary>
	public void PlayUpper()
	{
		PlayAnim(m_UpperAnimName);
		PlayEffects(m_UpperEffects);
	}

	/// <summary>
	/// エフェクトをすべて止める
	/// </summary>
	public void StopEffectAll()
	{
		StopEffects(m_PopupEffects);
		StopEffects(m_UpperEffects);
	}

	private void PlayAnim(string animName)
	{
		if (null == m_Anim)
		{
			// With no Animation set in the inspector, the one on this object is found on the first
			// play and kept.
			m_Anim = GetComponent<Animation>();
		}
		if (null != m_Anim && !string.IsNullOrEmpty(animName))
		{
			m_Anim.Play(animName);
		}
	}

	private static void PlayEffects(ParticleSystem[] effects)
	{
		if (null == effects)
		{
			return;
		}
		for (int i = 0; i < effects.Length; ++i)
		{
			// Empty slots in the effect arrays are skipped.
			if (null != effects[i])
			{
				effects[i].Play();
			}
		}
	}

	private static void StopEffects(ParticleSystem[] effects)
	{
		if (null == effects)
		{
			return;
		}
		for (int i = 0; i < effects.Length; ++i)
		{
			if (null != effects[i])
			{
				effects[i].Stop();
			}
		}
	}
}
