using UnityEngine;

/// <summary>
/// The total damage of a party turn. It starts at 0; every damage number of the turn adds to it
/// as it shows (AddDamage). It stays hidden for its delay, then counts for TimeToLive seconds
/// (lengthened while extra attacks run) and destroys itself; Release ends it at once.
/// </summary>
public class UITotalDamage : UICounterDynamic
{
	public float TimeToLive = 2.0f;

	private float m_Delay;

	public void Init()
	{
		ObjectName = "Prefab/UI/DamageNumber";
		Counter = 0;
		SpriteWidth = 1.15f;
		CalculationFigure();
		UpdateSprite();
		Hide();
	}

	public void SetDelay( float delay )
	{
		m_Delay = delay;
	}

	public void AddDamage( int damage )
	{
		if( damage <= 0 )
		{
			return;
		}
		Counter += damage;
		CalculationFigure();
		if( m_Delay <= 0f )
		{
			UpdateSprite();
		}
	}

	public void Release()
	{
		Destroy( gameObject );
	}

	void Update()
	{
		if( m_Delay > 0f )
		{
			m_Delay -= Time.deltaTime;
			if( m_Delay <= 0f )
			{
				SetDirty();
				UpdateSprite();
			}
			return;
		}

		UpdateSprite();
		TimeToLive -= Time.deltaTime;
		if( TimeToLive <= 0f )
		{
			Destroy( gameObject );
		}
	}

	protected override void OnDestroy()
	{
		if( UICounterFactory.Total == this )
		{
			UICounterFactory.Total = null;
		}
		base.OnDestroy();
	}
}
