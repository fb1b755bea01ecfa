/*
 * Drives a map event icon through its lifecycle. It stays hidden for a delay, fades and animates
 * in, waits for a touch, reports the touch through a callback, and then plays touch and exit
 * effects. Setup must run first: it tints the child sprites, caches the Animation, TweenAlpha
 * list, sprites and collider, and leaves the icon transparent with collision off. PlayInAnim, or
 * Redisplay without the delay, puts it in WAIT. Update then moves through FADE_IN, WAIT_INPUT,
 * TOUCH_ANIM and FADE_OUT or FADE_OUT_ALPHA back to NONE. The collider is on only in WAIT_INPUT.
 */
using UnityEngine;

/// <summary>
/// マップのイベントアイコン機能
/// </summary>
public class UIMapEventIcon : MonoBehaviour {

	/// <summary>
	/// 状態
	/// </summary>
	enum eState
	{
		NONE = 0,
		WAIT,				// 表示開始待機
		FADE_IN,			// フェードイン中
		WAIT_INPUT,			// タッチ受け付け待機中
		TOUCH_ANIM,			// タッチ後のアニメ再生中
		FADE_OUT,			// フェードアウト中
		FADE_OUT_ALPHA,		// フェードアウト中(アルファのみの場合)
		MAX,
	};
	
	/// <summary>
	/// Seconds spent in WAIT before the fade-in. Redisplay sets m_Time to this value so the fade
	/// starts on the next frame.
	/// </summary>
	[SerializeField]
	float m_HideTime = 1f;				// 隠しておく時間
	/// <summary>
	/// Length in seconds of the linear alpha fade. For example, 1 takes the alpha from 0 to 1 over
	/// one second.
	/// </summary>
	[SerializeField]
	float m_AlphaFadeTime = 1f;			// フェードアルファの待機時間
	[SerializeField]
	AnimationClip m_AnimIn;
	[SerializeField]
	AnimationClip m_AnimOut;
	[SerializeField]
	AnimationClip m_AnimLoop;
	[SerializeField]
	AnimationClip m_AnimTouch;
	[SerializeField]
	ParticleSystem m_EffectIn;
	[SerializeField]
	ParticleSystem m_EffectOut;
	[SerializeField]
	ParticleSystem m_EffectLoop;
	[SerializeField]
	ParticleSystem m_EffectTouch;
	[SerializeField]
	Color m_ColorBlue;
	[SerializeField]
	Color m_ColorYellow;
	[SerializeField]
	Color m_ColorRed;

	/// <summary>
	/// The one Animation found in the children. The In, Out and Touch fields point at it only while
	/// that clip is the one being waited on; otherwise they are null.
	/// </summary>
	Animation m_Animation;
	Animation m_AnimationIn;
	Animation m_AnimationOut;
	Animation m_AnimationTouch;
	UISprite[] m_SpriteArray;
	WorldMap.TouchIconEvent m_EventFunction;
	uint m_MapEventID;
	eState m_State;
	float m_Time;
	float m_AlphaStart;
	float m_AlphaEnd;
	bool m_IsPlayingAlpha;
	TweenAlpha[] m_TweenAlpha;
	Collider m_Collider;
	/// <summary>
	/// When true, the exit after a touch uses the alpha fade instead of the out clip and effect.
	/// </summary>
	bool m_TouchAlphaFade;

	// ========================================================================
	// private
	
	/// <summary>
	/// Update
	/// </summary>
	void Update () {

		if(m_State == eState.NONE) { return; }

		switch(m_State)
		{
		case eState.WAIT:
			m_Time += Time.deltaTime;
			if(m_HideTime <= m_Time)
			{
				// Start the alpha fade and the in clip and effect. If the in clip is missing, the
				// loop clip starts at once; if the in effect is missing, the loop effect does.
				m_State = eState.FADE_IN;
				StartAlphaAnim( true );
				if(PlayAnimation( m_AnimIn ) == true) { m_AnimationIn = m_Animation; }
				bool par_in = PlayEffect( m_EffectIn );
				if(m_AnimationIn == null) { PlayAnimation( m_AnimLoop ); }
				if(par_in == false)       { PlayEffect( m_EffectLoop ); }
			}
			break;

		case eState.FADE_IN:
			{
				UpdateAlphaAnim();
				bool wait_alpha = m_IsPlayingAlpha;
				// FADE_IN ends only when both the alpha fade and the in clip have finished.
				bool wait_anim = (m_AnimationIn != null && m_AnimationIn.isPlaying);
				if(wait_alpha == false && wait_anim == false)
				{
					m_State = eState.WAIT_INPUT;
					SetCollision( true );
					// The loop clip replaces the in clip only if an in clip was played. The loop
					// effect starts only if it is not already running.
					if(m_AnimationIn != null) {
						m_AnimationIn = null;
						if(PlayAnimation( m_AnimLoop ) == true) { }
					}
					if(m_EffectLoop != null && m_EffectLoop.isPlaying == false) {
						PlayEffect( m_EffectLoop );
					}
				}
			}
			break;

		// Nothing to do here: OnClick leaves this state.
		case eState.WAIT_INPUT:

			break;

		case eState.TOUCH_ANIM:
			{
				// Fade-out begins once both the touch clip and the touch effect have stopped, or
				// when they are absent.
				bool wait_anim = (m_AnimationTouch != null && m_AnimationTouch.isPlaying);
				bool wait_effect = (m_EffectTouch != null && m_EffectTouch.isPlaying);
				if(wait_anim == false && wait_effect == false)
				{
					SetState_FadeOut();
				}
			}
			break;

		case eState.FADE_OUT:
			// FADE_OUT ends when the out clip finishes, or at once if none was played, and then
			// the icon is made fully transparent.
			if(m_AnimationOut == null || m_AnimationOut.isPlaying == false)
			{
				m_State = eState.NONE;
				SetAlpha( 0f );
			}
			break;

		case eState.FADE_OUT_ALPHA:
			UpdateAlphaAnim();
			if(m_IsPlayingAlpha == false)
			{
				m_State = eState.NONE;
			}
			break;
		}
	}

	/// <summary>
	/// アニメを再生
	/// </summary>
	bool PlayAnimation( AnimationClip clip )
	{
		// Returns false when the clip or Animation is missing; callers use this to decide whether
		// to wait for the clip. Otherwise it stops any current clip, adds this one under its own
		// name on first use, and plays it.
		if(clip == null || m_Animation == null){ return false; }
		m_Animation.Stop();
		if(m_Animation.GetClip( clip.name ) == null)
		{
			m_Animation.AddClip( clip, clip.name );
		}
		m_Animation.Play( clip.name );
		return true;
	}

	/// <summary>
	/// エフェクトを再生
	/// </summary>
	bool PlayEffect( ParticleSystem particle )
	{
		if(particle == null) { return false; }
		// Stopping first makes Play restart the effect from the beginning.
		particle.Stop();
		particle.Play();
		return true;
	}

	/// <summary>
	/// アルファのセット
	/// </summary>
	void SetAlpha( float alpha )
	{
		if(m_SpriteArray == null || m_SpriteArray.Length < 1) { return; }
		// Clamp to 0..1; for example, 1.3 becomes 1 and -0.2 becomes 0.
		alpha = Mathf.Max( Mathf.Min( 1f, alpha ), 0f );
		foreach(UISprite sp in m_SpriteArray)
		{
			if(sp == null) { continue; }
			Color col = sp.color;
			col.a = alpha;
			sp.color = col;
		}
		{
			// At full opacity the blink tweens start, and at zero they stop. Alpha values in
			// between leave them as they are.
			bool set = false;
			bool sw = false;
			if(1f <= alpha)
			{
				set = true;
				sw = true;
			}
			else
			if(alpha <= 0f)
			{
				set = true;
				sw = false;
			}
			if(set == true) {
				SetTweenAlpha( sw );
			}
		}
	}

	/// <summary>
	/// アルファアニメ開始
	/// </summary>
	void StartAlphaAnim( bool sw )
	{
		m_Time = 0f;
		// sw true fades from 0 to 1, and false from 1 to 0. The blink tweens are switched off for
		// the whole fade.
		m_AlphaStart = (sw == false) ? 1f : 0f;
		m_AlphaEnd   = (sw == false) ? 0f : 1f;
		m_IsPlayingAlpha = true;
		SetTweenAlpha( false );
	}

	/// <summary>
	/// アルファアニメ更新
	/// </summary>
	void UpdateAlphaAnim()
	{
		m_Time += Time.deltaTime;
		float diff = m_AlphaEnd - m_AlphaStart;
		// Linear in time. For example, start 0, end 1 and a fade time of 1 give alpha 0.5 after
		// 0.5 s. The fade ends once alpha reaches either bound, and SetAlpha clamps any overshoot.
		float alpha = m_AlphaStart + (diff * (m_Time / m_AlphaFadeTime));
		if(alpha <= 0f || 1f <= alpha) 
		{
			m_IsPlayingAlpha = false;
		}
		SetAlpha( alpha );
	}

	/// <summary>
	/// コリジョンを有効
	/// </summary>
	void SetCollision( bool enable )
	{
		// m_Collider is cached by Setup, so Setup must run before any call that reaches this line.
		m_Collider.enabled = enable;
	}

	/// <summary>
	/// パーティクルを全てオフ
	/// </summary>
	void ParticleOff()
	{
		ParticleSystem[] list = new ParticleSystem[]{ m_EffectIn, m_EffectOut, m_EffectLoop, m_EffectTouch };
		for(int i=0;i < list.Length;i+=1)
		{
			if(list[i] == null) { continue; }
			// Stop and Clear with true also act on child particle systems.
			list[i].Stop( true );
			list[i].Clear( true );
		}
	}

	/// <summary>
	/// フェードアウトに移行
	/// </summary>
	void SetState_FadeOut()
	{
		if(m_TouchAlphaFade == true)
		{
			// Alpha-only exit: fade from 1 to 0 without the out clip or effect.
			StartAlphaAnim( false );
			m_State = eState.FADE_OUT_ALPHA;
		}
		else
		{
			// Clip exit: the out clip is waited on only if it actually played, and the blink
			// tweens are switched off.
			m_AnimationTouch = null;
			if(PlayAnimation( m_AnimOut ) == true) { m_AnimationOut = m_Animation; }
			PlayEffect( m_EffectOut );
			SetTweenAlpha( false );

			m_State = eState.FADE_OUT;
		}
	}
	
	/// <summary>
	/// 点滅アルファの設定
	/// </summary>
	void SetTweenAlpha( bool sw )
	{
		// true restarts each tween from alpha 1 toward 0 over one second in PingPong style, so it
		// blinks. false disables only the tweens whose style is not Once.
		if(m_TweenAlpha == null){ return; }
		foreach(TweenAlpha tw in m_TweenAlpha)
		{
			if(tw == null){ continue; }
			if(sw == true)
			{
				tw.enabled = sw;
				tw.alpha = 1f;
				TweenAlpha.Begin( tw.gameObject, 1f, 0f );
				tw.style = UITweener.Style.PingPong;
			}
			else
			if(tw.style != UITweener.Style.Once)
			{
				tw.enabled = sw;
			}
		}
	}

	// ========================================================================
	// public
	
	/// <summary>
	/// セットアップ
	/// </summary>
	public void Setup( int colorNo, uint mapEventID, bool touchAlpha )
	{
		// colorNo 1, 2 and 3 select blue, yellow and red; any other value leaves white.
		Color color = Color.white;
		switch(colorNo)
		{
		case 1: color = m_ColorBlue;   break;
		case 2: color = m_ColorYellow; break;
		case 3: color = m_ColorRed;    break;
		}
		UISprite[] sps = GetComponentsInChildren<UISprite>();
		foreach(UISprite sp in sps)
		{
			if(sp == null) { continue; }
			sp.color = color;
		}
		m_TweenAlpha = GetComponentsInChildren<TweenAlpha>();
		SetTweenAlpha( false );
		m_Animation = GetComponentInChildren<Animation>();
		m_AnimationIn = null;
		m_AnimationOut = null;
		m_AnimationTouch = null;
		m_SpriteArray = GetComponentsInChildren<UISprite>();
		m_Collider = GetComponent<Collider>();
		m_MapEventID = mapEventID;
		// Start transparent; SetAlpha(0) also switches the blink tweens off.
		SetAlpha( 0f );
		SetCollision( false );
		m_TouchAlphaFade = touchAlpha;
	}

	/// <summary>
	/// コールバック関数をセット
	/// </summary>
	public void SetFunction( WorldMap.TouchIconEvent func )
	{
		m_EventFunction = func;
	}

	/// <summary>
	/// 再表示(待機時間なしで表示開始する)
	/// </summary>
	public void Redisplay()
	{
		// Skips the hide delay, because the next WAIT update finds m_Time already at m_HideTime.
		// Alpha and clip references are not reset here.
		m_State = eState.WAIT;
		m_Time = m_HideTime;
	}

	/// <summary>
	/// 隠蔽(アルファでフェードアウトしてパーティクルを止める)
	/// </summary>
	public void Hide()
	{
		// Works from any state and stops every particle at once while the alpha fades out.
		m_State = eState.FADE_OUT_ALPHA;
		StartAlphaAnim( false );
		ParticleOff();
	}

	/// <summary>
	/// アイコン登場アニメの再生を開始
	/// </summary>
	public void PlayInAnim()
	{
		// Full reset to transparent, collision off and the hide delay counted from zero.
		SetAlpha( 0f );
		SetCollision( false );
		m_State = eState.WAIT;
		m_Time = 0f;
		m_AnimationIn = null;
		m_AnimationOut = null;
		m_AnimationTouch = null;
	}

	/// <summary>
	/// 見えるかどうかをセット
	/// </summary>
	public void SetVisible( bool enable )
	{
		this.gameObject.SetActive( enable );
	}

	// ========================================================================
	// public event

	/// <summary>
	/// 「タッチされた」イベント
	/// (UIEventTrigger)
	/// </summary>
	void OnClick()
	{
		// Touches count only in WAIT_INPUT, and the icon reacts only when the callback returns
		// true.
		if(m_State != eState.WAIT_INPUT) { return; }
		bool bResult = false;
		if(m_EventFunction != null)
		{
			bResult = m_EventFunction( this.gameObject, WorldMap.eIconEventType.TOUCH_MAPEVENTICON, m_MapEventID );
		}
		if(bResult)
		{
			if(m_TweenAlpha != null)
			{
				foreach(TweenAlpha tw in m_TweenAlpha)
				{
					// Each tween is driven to full alpha over 0.3 s.
					TweenAlpha.Begin( tw.gameObject, 0.3f, 1f );
				}
			}
			if(PlayAnimation( m_AnimTouch ) == true) { m_AnimationTouch = m_Animation; }
			bool par_touch = PlayEffect( m_EffectTouch );
			// Wait in TOUCH_ANIM if a touch clip or touch effect started; otherwise go straight to
			// fade-out.
			if(m_AnimationTouch != null || par_touch == true)
			{
				m_State = eState.TOUCH_ANIM;
			}
			else
			{
				SetState_FadeOut();
			}
			// The collider goes off so the icon cannot be touched a second time.
			SetCollision( false );
		}
	}
}
