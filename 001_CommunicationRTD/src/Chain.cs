using UnityEngine;

/// <summary>
/// The chain counter shown while panels are linked in battle: the links made so far
/// (m_CurrentChain, one less than the panels) and the soul the chain will cost. FadeOut ends
/// the chain: the count goes back to 0 and the display fades, after a hold while the chain's
/// attack plays when asked for.
/// </summary>
public class Chain : MonoBehaviour
{
	private const float FADE_TIME = 0.3f;
	private const float ATTACK_HOLD_TIME = 1.0f;

	public int m_CurrentChain = 0;

	[SerializeField]
	private UILabel m_ChainLabel = null;
	[SerializeField]
	private UILabel m_SoulLabel = null;

	private float m_HoldTime;
	private float m_FadeTime;

	public void CountUp()
	{
		m_CurrentChain++;
		Show();
	}

	public void CountDown()
	{
		if( m_CurrentChain > 0 )
		{
			m_CurrentChain--;
		}
		Show();
	}

	public void SetSoul( int soul )
	{
		if( m_SoulLabel != null )
		{
			m_SoulLabel.text = soul.ToString();
		}
	}

	/// <param name="attack">true when the chain went into an attack; the display then stays up a while.</param>
	public void FadeOut( bool attack )
	{
		m_CurrentChain = 0;
		m_HoldTime = attack ? ATTACK_HOLD_TIME : 0f;
		m_FadeTime = FADE_TIME;
	}

	private void Show()
	{
		m_HoldTime = 0f;
		m_FadeTime = 0f;
		if( m_ChainLabel != null )
		{
			m_ChainLabel.text = m_CurrentChain.ToString();
		}
		SetAlpha( ( m_CurrentChain > 0 ) ? 1f : 0f );
	}

	void Update()
	{
		if( m_HoldTime > 0f )
		{
			m_HoldTime -= Time.deltaTime;
			return;
		}
		if( m_FadeTime > 0f )
		{
			m_FadeTime -= Time.deltaTime;
			SetAlpha( Mathf.Max( m_FadeTime, 0f ) / FADE_TIME );
		}
	}

	private void SetAlpha( float alpha )
	{
		SetLabelAlpha( m_ChainLabel, alpha );
		SetLabelAlpha( m_SoulLabel, alpha );
	}

	private static void SetLabelAlpha( UILabel label, float alpha )
	{
		if( label == null )
		{
			return;
		}
		Color color = label.color;
		color.a = alpha;
		label.color = color;
	}
}
