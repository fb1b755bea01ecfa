/*
 * Shows a caution panel in two stages: a pop-up with an animation and a first particle effect,
 * then a second particle effect. TurnOn(true) starts stage one and turns Update on; Update waits
 * until the first effect has died out, then starts the second effect and turns itself off.
 * TurnOn(false) jumps straight to stage two. TurnOff hides the renderer and stops every effect.
 */
using UnityEngine;


public class CautionPanel : MonoBehaviour
{
	[SerializeField]
	private Renderer m_Render;
	[SerializeField]
	private Animation m_Anim_1st;
	[SerializeField]
	private ParticleSystem m_Effect_1st;
	[SerializeField]
	private ParticleSystem m_Effect_2nd;
	
	#region Mono
	private void Awake()
	{
		// Update stays off until TurnOn starts the first stage.
		enabled = false;
		m_Anim_1st.Stop();
		m_Effect_1st.Stop();
		m_Effect_2nd.Stop();
	}
	#endregion
	
	/// <summary>
	/// POPアップ
	/// </summary>
	/// <param name="first">1回目か</param>
	public void TurnOn(bool first = true)
	{
		m_Render.enabled = true;
		
		if (first)
		{
			m_Anim_1st.Play();
			m_Effect_1st.gameObject.SetActive(true);
			m_Effect_1st.Play();
			
			m_Effect_2nd.Stop();
			m_Effect_2nd.gameObject.SetActive(false);
			
			enabled = true;
		}
		else
		{
			m_Anim_1st.Stop();
			m_Effect_1st.Stop();
			m_Effect_1st.gameObject.SetActive(false);
			m_Effect_2nd.gameObject.SetActive(true);
			m_Effect_2nd.Play();
			
			enabled = false;
		}
	}
	
	/// <summary>
	/// 非表示
	/// </summary>
	/// <param name="fadeTime">フェード時間</param>
	public void TurnOff(float fadeTime = 1.0f)
	{
		// Does nothing when the panel is already hidden.
		if (m_Render.enabled)
		{
			enabled = false;
			
			m_Render.enabled = false;
			
			m_Anim_1st.Stop();
			m_Effect_1st.Stop();
			m_Effect_1st.gameObject.SetActive(false);
			m_Effect_2nd.Stop();
			m_Effect_2nd.gameObject.SetActive(false);
		}
	}
	
	#region Mono
	private void Update()
	{
		if (!m_Effect_2nd.isPlaying && !m_Effect_1st.IsAlive())
		{
			m_Effect_2nd.gameObject.SetActive(true);
			m_Effect_2nd.Play();
			
			enabled = false;
		}
	}
	
	private void UpdateColor()
	{
	}
	#endregion
}
