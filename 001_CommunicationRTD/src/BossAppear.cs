/*
 * Plays a boss entrance animation on request, hides the object once that animation stops, and
 * fires one battle vibration after a configurable delay. PlayAnimation activates the object,
 * starts the assigned Animation (or the object's own), and arms the timer. Update then counts the
 * timer down and polls the animation each frame until it ends.
 */
using UnityEngine;

public class BossAppear : MonoBehaviour {

	[SerializeField]
	private UnityEngine.Animation m_AnimRoot = null;
	public UnityEngine.Animation animRoot { get { return m_AnimRoot; } }

	private bool m_isPlaying = false;
	private float m_Timer = 0;
	[SerializeField]
	private float m_VibrationTiming = 0.0f;
	[SerializeField]
	private float m_VibrationPower = 0.1f;
	[SerializeField]
	private float m_VibrationTime = 0.1f;

	void Update()
	{
		if( !m_isPlaying ) { return; }

		// A timer of 0 means no vibration is pending, so a vibration timing of 0 or less plays no
		// vibration at all.
		if( 0 < m_Timer )
		{
			m_Timer -= Time.deltaTime;
			if( 0 >= m_Timer )
			{
				// 振動再生
				PlayVibration();
				// Reset to 0 so the vibration fires only once per PlayAnimation call.
				m_Timer = 0;
			}
		}

		if( null != m_AnimRoot )
		{
			CheckAnimation( m_AnimRoot );
		}
		else
		{
			CheckAnimation( animation );
		}
	}

	private void CheckAnimation( UnityEngine.Animation anim )
	{
		if( null == anim )
		{
			// 再生失敗時非アクティブにする
			this.gameObject.SetActive( false );
			m_isPlaying = false;
			return;
		}

		// 再生終了したら非アクティブにする
		if( null != anim && !anim.isPlaying )
		{
			this.gameObject.SetActive( false );
			m_isPlaying = false;
		}
	}

	public void PlayAnimation()
	{
		// 再生してアクティブにする
		this.gameObject.SetActive( true );
		// The same fallback order as Update, so the clip started here is the one later polled.
		UnityEngine.Animation anim = (null != m_AnimRoot ) ? m_AnimRoot : this.gameObject.animation;
		if( null != anim && 0 < anim.GetClipCount() ) {
			m_isPlaying = anim.Play();
			// If Play fails, the timer is cleared and Update stays idle.
			m_Timer = ( !m_isPlaying ) ? 0 : m_VibrationTiming;
		}
	}

	public bool IsPlaying()
	{
		return m_isPlaying;
	}

	public void PlayVibration()
	{
		if( null == Singleton<BattleManager>.Instance ){ return; }
		Singleton<BattleManager>.Instance.StartVibration( m_VibrationTime , m_VibrationPower );
	}
}
