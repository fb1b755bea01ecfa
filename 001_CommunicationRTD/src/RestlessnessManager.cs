/*
 * Drives a two-phase screen effect. ExecEvent shows the effect UI, sets a colored full-screen mask
 * to m_FadeStartAlpha and plays a sound; Update then fades the mask toward m_FadeEndAlpha over
 * m_DisquietingFadeOutTime and hides it. ExecEventOff starts the second phase, in which Update
 * fades the alpha of the UISprites under m_DisquietingUI from 1 to 0 over m_FadeOutTime and then
 * deactivates that UI. Both phases use m_CalcTime, and ExecEventOff overwrites the start and end
 * alpha fields, so any later ExecEvent fades the mask from 1 to 0.
 */
using UnityEngine;

/*!
 @class   RestlessnessManager
 @brief	 不安演出管理クラス
*/
public sealed class RestlessnessManager : Singleton<RestlessnessManager>
{
	
	public Color PanColor;			//!<Panポーズ時の色
	public float m_FadeStartAlpha = 1.0f;
	public float m_FadeOutTime;		//!<Pan効果時間
	public float m_FadeEndAlpha;	//!<Pan終了時Alpha
	public float m_VibrationTime;	//!<振動時間
	public float m_VibrationPower;	//!<振動力
		
	[SerializeField]private UITexture m_ScreenMask;
	
	[SerializeField]private float m_DisquietingFadeOutTime = 1.0f;	//!<不安定演出時間
	public GameObject m_DisquietingUI;			//!<不安定演出ui全体
	
	//iPhone5で端が見切れるのを防ぐアタッチ
	public GameObject[] m_iPhone5AttachTop;
	public GameObject[] m_iPhone5AttachBottom;
	
	float  m_CalcTime;			//!<演出経過時間
	bool   m_EffectStart;		//!<演出フラグ
	bool   m_EffectEnd;
	bool   m_VibrationStart;
	
	UISprite[] m_Sprite;
	
	/*!
		@brief   開始
	*/
	void Start()
	{
		//演出終了
		if(m_DisquietingUI)
			m_DisquietingUI.SetActive(false);
	
		//画面マスクを非表示化
		if(m_ScreenMask) 
		{
			m_ScreenMask.alpha = 0.0f;
			m_ScreenMask.enabled = false;
		}
		
		m_EffectStart = false;
		
		//iPhone5機種時にコンポーネントの位置を調整
		if(SystemUtility.is_iPhone5_Display()) 
		{
			Vector3 pos;
			for(int i = 0; i < m_iPhone5AttachTop.Length; i++) 
			{
				pos = m_iPhone5AttachTop[i].transform.localPosition;
				// When the display check passes, each top object moves up 88 local units and each
				// bottom object moves down 88.
				pos.y += 88;
				m_iPhone5AttachTop[i].transform.localPosition = pos;
			}
			
			for(int i = 0; i < m_iPhone5AttachBottom.Length; i++ ) 
			{
				pos = m_iPhone5AttachBottom[i].transform.localPosition;
				pos.y -= 88;
				m_iPhone5AttachBottom[i].transform.localPosition = pos;
			}
		}
		
	}

	/*!
		@brief	演出開始
	*/
	public void ExecEvent()
	{
		m_EffectStart = true;
					
		//演出本体
		if (m_DisquietingUI)
			m_DisquietingUI.SetActive(true);
		
		m_EffectEnd = false;
		// The sprite cache is filled only by ExecEventOff, so on the first ExecEvent there is
		// nothing to reset here.
		if (m_Sprite != null)
		{
			for (int i = 0; i < m_Sprite.Length; i++)
			{
				if (null == m_Sprite[i])
					continue;

				Color col = m_Sprite[i].color;
				col.a = 1.0f;
				m_Sprite[i].color = col;
			}
		}
		
		if (m_ScreenMask)
		{
			m_ScreenMask.color = this.PanColor;	//盛り上がるように色を付ける
			m_ScreenMask.alpha = m_FadeStartAlpha;
			m_ScreenMask.enabled = true;
			m_CalcTime = 0.0f;
		}
		
		// SE再生
		SoundManager.Instance.PlaySE( SoundManager.SEID.SEIDAttackSlash );
	}
	
	/*!
		@brief	演出終了	
	*/
	
	public void ExecEventOff()
	{
		if (null == m_DisquietingUI || !m_DisquietingUI.activeSelf)
			return;
		
		// The sprites are collected once, on the first ExecEventOff that finds the UI active, and
		// reused after that.
		if (m_Sprite == null)
			m_Sprite = m_DisquietingUI.GetComponentsInChildren<UISprite>();
		
		//演出終了
		if (m_Sprite == null || m_Sprite.Length < 1)
			return;

		m_EffectEnd = true;
		m_CalcTime = 0.0f;
		m_FadeStartAlpha = 1.0f;
		m_FadeEndAlpha = 0.0f;
	}
	
	/*!
		@brief	更新
	*/
	void Update()
	{
		//演出カウンタが入っていたら演出を行う
		if (m_EffectStart && m_ScreenMask)
		{
		    if (m_CalcTime < m_DisquietingFadeOutTime )
		    {
		        m_CalcTime += Time.deltaTime;

		        // Example: with a 1 s fade, start alpha 1 and end alpha 0, the mask alpha is 0.75
		        // after 0.25 s of frames.
		        m_ScreenMask.alpha = Mathf.Lerp(this.m_FadeStartAlpha, this.m_FadeEndAlpha, m_CalcTime / m_DisquietingFadeOutTime );
		    }
		    else
		    {
		        m_ScreenMask.alpha = 0.0f;
			    m_ScreenMask.enabled = false;
		        m_EffectStart = false;
		    }
		}
		
		//演出が終わったら
		if (m_EffectEnd)
		{
			float alpha = m_FadeEndAlpha;
			m_CalcTime += Time.deltaTime;

			// Once m_FadeOutTime has elapsed, the sprites get m_FadeEndAlpha on this last frame
			// and the UI is deactivated.
			if (this.m_FadeOutTime <= m_CalcTime)
			{
				m_EffectEnd = false;
				m_DisquietingUI.SetActive(false);
			}
			else
			{
				alpha = Mathf.Lerp(m_FadeStartAlpha, m_FadeEndAlpha, m_CalcTime / m_FadeOutTime);
			}

			for (int i = 0; i < m_Sprite.Length; i++)
			{
				if (null == m_Sprite[i])
					continue;

				Color col = m_Sprite[i].color;
				col.a = alpha;
				m_Sprite[i].color = col;
			}
		}
	}
}
