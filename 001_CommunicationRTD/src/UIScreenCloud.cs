/*
 * Runs a two-sided cloud transition as a small state machine. PlayFadeIn and PlayFadeOut start the
 * left and right clips, and Update moves to the matching end state once both clips have stopped.
 * After a fade-out, Update also hides all the cloud sprites. Start gathers every child sprite of
 * both clouds so they can be shown or hidden as a group, poses the clouds at the start of the
 * fade-in and hides them. Callers poll IsFadeEnd or GetFadeState.
 */
using UnityEngine;
using System.Collections.Generic;

public class UIScreenCloud : MonoBehaviour
{

	public enum eState
	{
		FADE_IN,
		FADE_IN_END,
		FADE_OUT,
		FADE_OUT_END,
	}

	public Animation				m_CloudEffectL		= null;
	public Animation				m_CloudEffectR		= null;

	#region Cloud master
	private readonly string ANIM_CLOUD_L_IN			= "Cloud_L_in";
	private readonly string ANIM_CLOUD_L_OUT		= "Cloud_L_out";
	private readonly string ANIM_CLOUD_R_IN			= "Cloud_R_in";
	private readonly string ANIM_CLOUD_R_OUT		= "Cloud_R_out";
	#endregion

	private UISprite[]		m_CloudEffectSprite		= null;

	private UIScreenCloud.eState m_State;

	void Start() 
	{
		List<UISprite> sprites = new List<UISprite>(20);
		UISprite[] childSprites	= null;

		// Index 0 is the left cloud and 1 the right; both references must be assigned before Start
		// runs.
		for ( int i = 0; i < 2; i++ )
		{
			GameObject cloud = i == 0 ? m_CloudEffectL.gameObject : m_CloudEffectR.gameObject;
			childSprites = cloud.GetComponentsInChildren<UISprite>();

			if( childSprites == null )
				continue;
			
			for ( int j = 0; j < childSprites.Length; j++ )
			{
				sprites.Add( childSprites[j] );
			}
		}
		
		m_CloudEffectSprite = sprites.ToArray();
		
		// 初期は黒幕を表示しない
		this.SetFadeStartPos( true );
		SetCloudEffectVisible( false );
		m_State = UIScreenCloud.eState.FADE_OUT_END;
	}
	
	void Update () 
	{
		switch ( m_State )
		{
		case UIScreenCloud.eState.FADE_IN:
			if( false == m_CloudEffectL.isPlaying &&
			   false == m_CloudEffectR.isPlaying )
			{
				// A fade-in ends with the clouds still visible; only the fade-out branch hides
				// them.
				m_State = UIScreenCloud.eState.FADE_IN_END;
			}
			break;
		
		case UIScreenCloud.eState.FADE_IN_END: break;
		
		case UIScreenCloud.eState.FADE_OUT:
			if( false == m_CloudEffectL.isPlaying &&
			   false == m_CloudEffectR.isPlaying )
			{
				m_State = UIScreenCloud.eState.FADE_OUT_END;
				this.SetCloudEffectVisible( false );
			}
			break;
		
		case UIScreenCloud.eState.FADE_OUT_END: break;
		}
	}

	private void PlayFade( bool fadeIn )
	{
		SetCloudEffectVisible( true );

		if( null != m_CloudEffectL )
		{
			m_CloudEffectL.Play( ( fadeIn ) ? ANIM_CLOUD_L_IN : ANIM_CLOUD_L_OUT );
		}
		if( null != m_CloudEffectR )
		{
			m_CloudEffectR.Play( ( fadeIn ) ? ANIM_CLOUD_R_IN : ANIM_CLOUD_R_OUT );
		}
		
		m_State = ( fadeIn ) ? eState.FADE_IN : eState.FADE_OUT;
	}

	private void SetFadeStartPos( bool fadeIn )
	{
		SetCloudEffectVisible( true );
		
		if( null != m_CloudEffectL )
		{
			m_CloudEffectL.Play( ( fadeIn ) ? ANIM_CLOUD_L_IN : ANIM_CLOUD_L_OUT );
			// Playing, sampling and then stopping applies the clip's first frame at once without
			// letting it run, so the clouds sit at the start pose.
			m_CloudEffectL.Sample();
			m_CloudEffectL.Stop();
		}
		if( null != m_CloudEffectR )
		{
			m_CloudEffectR.Play( ( fadeIn ) ? ANIM_CLOUD_R_IN : ANIM_CLOUD_R_OUT );
			m_CloudEffectR.Sample();
			m_CloudEffectR.Stop();
		}
		
		// The state becomes the end of the opposite fade. Posing at the fade-in start leaves the
		// screen clear, which is FADE_OUT_END. Posing at the fade-out start leaves it covered,
		// which is FADE_IN_END.
		m_State = ( fadeIn ) ? eState.FADE_OUT_END : eState.FADE_IN_END;
	}

	private void SetCloudEffectVisible( bool enable )
	{
		// Before Start has collected the sprites, this does nothing.
		if( m_CloudEffectSprite == null )
			return;

		int count = m_CloudEffectSprite.Length;
		for ( int i = 0; i < count; i++ )
		{
			if( null == m_CloudEffectSprite[i] )
				continue;

			m_CloudEffectSprite[i].enabled = enable;
		}
	}

	/// <summary>
	/// 雲でフェードインを演出
	/// </summary>
	public void PlayFadeIn()
	{
		PlayFade( true );
	}
	
	/// <summary>
	/// 雲でフェードアウトを演出
	/// </summary>
	public void PlayFadeOut()
	{
		PlayFade( false );
	}

	/// <summary>
	/// 雲を出しだけ出しておいて、開始時の位置へ配置
	/// </summary>
	public void SetFadeIn()
	{
		// Poses the clouds at the start of the fade-out clip and leaves them visible, so a later
		// PlayFadeOut opens from a covered screen.
		SetFadeStartPos( false );
	}

	/// <summary>
	/// フェード終了を返す
	/// </summary>
	public bool IsFadeEnd()
	{
		// Both end states count as finished, whichever direction ran last.
		return m_State == eState.FADE_IN_END || eState.FADE_OUT_END == m_State;
	}

	/// <summary>
	/// フェードの状態を返す
	/// </summary>
	public eState GetFadeState()
	{
		return m_State;
	}
}
