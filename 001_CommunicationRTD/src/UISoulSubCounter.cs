using UnityEngine;

/// <summary>
/// The soul change that floats up over the soul gauge: "-n" when soul is spent, "+n" when it is
/// gained (a negative amount). It rises and fades over its lifetime and destroys itself;
/// PlayDamageEffect marks a loss caused by an enemy with a red flash.
/// </summary>
public class UISoulSubCounter : MonoBehaviour
{
	private const float TIME_TO_LIVE = 1.0f;
	private const float RISE_SPEED = 0.3f;
	private const float FLASH_TIME = 0.3f;

	[SerializeField]
	private UILabel m_Label = null;
	[SerializeField]
	private Animation m_DamageAnimation = null;

	private float m_TimeToLive = TIME_TO_LIVE;
	private float m_FlashTime;
	private Color m_BaseColor = Color.white;

	public void Init( int soulSub )
	{
		m_TimeToLive = TIME_TO_LIVE;
		if( m_Label != null )
		{
			// Example: 3 shows "-3", -2 shows "+2".
			m_Label.text = ( soulSub >= 0 ? "-" : "+" ) + Mathf.Abs( soulSub ).ToString();
			m_BaseColor = m_Label.color;
		}
	}

	public void PlayDamageEffect()
	{
		m_FlashTime = FLASH_TIME;
		if( m_DamageAnimation != null )
		{
			m_DamageAnimation.Play();
		}
	}

	void Update()
	{
		m_TimeToLive -= Time.deltaTime;

		Vector3 pos = transform.localPosition;
		pos.y += RISE_SPEED * Time.deltaTime;
		transform.localPosition = pos;

		if( m_Label != null )
		{
			Color color = ( m_FlashTime > 0f ) ? Color.red : m_BaseColor;
			color.a = Mathf.Clamp01( m_TimeToLive );
			m_Label.color = color;
		}
		if( m_FlashTime > 0f )
		{
			m_FlashTime -= Time.deltaTime;
		}

		if( m_TimeToLive <= 0f )
		{
			Destroy( gameObject );
		}
	}
}
