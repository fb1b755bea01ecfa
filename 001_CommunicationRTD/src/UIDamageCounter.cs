using UnityEngine;

/// <summary>
/// A floating damage number built from digit sprites. It stays hidden for its delay (so the
/// numbers of a combo come up hit by hit), then shows, shakes if asked, fades out over its
/// lifetime and destroys itself; RequestEnd cuts the lifetime short. A number of damage dealt to
/// the enemy adds itself to the turn's total damage (UICounterFactory.Total) when it shows.
/// </summary>
public class UIDamageCounter : UICounterDynamic
{
	private const float TIME_TO_LIVE = 1.0f;
	private const float TIME_TO_LIVE_WEAKNESS = 1.5f;
	private const float END_TIME = 0.2f;

	public float TimeToLive = TIME_TO_LIVE;

	private float m_Delay;
	private bool m_Shown;
	private bool m_IsEnemyDamage;

	private int m_VibrationCount;
	private float m_VibrationPower;
	private Vector3 m_BasePosition;

	public void Init( int damage, float delay, bool weakness, bool isEnemyDamage )
	{
		ObjectName = "Prefab/UI/DamageNumber";
		Counter = damage;
		m_Delay = delay;
		m_IsEnemyDamage = isEnemyDamage;
		TimeToLive = weakness ? TIME_TO_LIVE_WEAKNESS : TIME_TO_LIVE;
		m_Shown = false;

		SpriteWidth = 1.15f;
		SetScale( GlobalDefines.iPhone5CounterScale );
		CalculationFigure();
		UpdateSprite();
		m_BasePosition = transform.position;

		if( m_Delay <= 0f )
		{
			Appear();
		}
		else
		{
			Hide();
		}
	}

	public void SetScale( float scale )
	{
		for( int i = 0; i < Sprites.Count; ++i )
		{
			Sprites[i].transform.localScale = new Vector3( scale, scale, scale );
		}
		// The width follows the digits so Centering spaces them right.
		SpriteWidth *= scale;
		Centering();
	}

	/// <summary>Shakes the number for count frames by up to power on each axis.</summary>
	public void StartVibration( int count, float power )
	{
		m_VibrationCount = count;
		m_VibrationPower = power;
		m_BasePosition = transform.position;
	}

	public void RequestEnd()
	{
		if( !m_Shown )
		{
			Appear();
		}
		if( TimeToLive > END_TIME )
		{
			TimeToLive = END_TIME;
		}
	}

	private void Appear()
	{
		m_Shown = true;
		m_Delay = 0f;
		SetDirty();
		UpdateSprite();
		if( m_IsEnemyDamage && UICounterFactory.Total != null )
		{
			UICounterFactory.Total.AddDamage( Counter );
		}
	}

	void Update()
	{
		if( !m_Shown )
		{
			m_Delay -= Time.deltaTime;
			if( m_Delay <= 0f )
			{
				Appear();
			}
			return;
		}

		if( m_VibrationCount > 0 )
		{
			m_VibrationCount--;
			Vector3 pos = m_BasePosition;
			if( m_VibrationCount > 0 )
			{
				pos.x += Random.Range( -m_VibrationPower, m_VibrationPower );
				pos.y += Random.Range( -m_VibrationPower, m_VibrationPower );
			}
			transform.position = pos;
		}

		TimeToLive -= Time.deltaTime;
		// The number fades over its last second.
		float alpha = Mathf.Clamp01( TimeToLive );
		for( int i = 0; i < Sprites.Count; i++ )
		{
			Color color = Sprites[i].color;
			color.a = alpha;
			Sprites[i].color = color;
		}
		UpdateSprite();

		if( TimeToLive <= 0f )
		{
			Destroy( gameObject );
		}
	}

	protected override void OnDestroy()
	{
		UICounterFactory.ClearPartySubDamageReference( this );
		base.OnDestroy();
	}
}
