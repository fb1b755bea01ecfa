using UnityEngine;

/// <summary>
/// The enemy's turn counter: the number of party turns left before it attacks, beside the
/// enemy's picture. While the enemy is invisible (its INVISIBLE logic) the number is hidden
/// behind a mark. viewCenter puts the counter in the middle of the screen instead of its usual
/// place. PlayEffect plays the effect of a change of the count: a delayed, powered-up attack or
/// a suppressed (held back) one.
/// </summary>
public class UITurnCounter : MonoBehaviour
{
	public enum EffectType
	{
		DelayAttack,
		Suppression,
	}

	[SerializeField]
	private UICounterStatic m_Number = null;
	[SerializeField]
	private UISprite m_EnemySprite = null;
	[SerializeField]
	private GameObject m_InvisibleMark = null;
	/// <summary>Effects by EffectType. Optional.</summary>
	[SerializeField]
	private Animation[] m_EffectAnimations = new Animation[0];
	[SerializeField]
	private Vector3 m_CenterPosition = Vector3.zero;

	private int m_Count;
	private bool m_Invisible;
	private bool m_ViewCenter;
	private bool m_HasDefaultPosition;
	private Vector3 m_DefaultPosition;

	public bool viewCenter
	{
		get { return m_ViewCenter; }
		set
		{
			if( !m_HasDefaultPosition )
			{
				m_DefaultPosition = transform.localPosition;
				m_HasDefaultPosition = true;
			}
			m_ViewCenter = value;
			transform.localPosition = value ? m_CenterPosition : m_DefaultPosition;
		}
	}

	/// <summary>Shows count turns left.</summary>
	public void Exec( int count )
	{
		m_Count = Mathf.Max( count, 0 );
		Refresh();
	}

	public void SetInvisible( bool invisible )
	{
		m_Invisible = invisible;
		Refresh();
	}

	/// <summary>Shows the face of the enemy in battle.</summary>
	public void UpdateSprite()
	{
		BattleManager battle = Singleton<BattleManager>.Instance;
		if( m_EnemySprite == null || battle == null || battle.targetEnemy == null || battle.targetEnemy.m_EnemyData == null )
		{
			return;
		}
		EnemyData data = battle.targetEnemy.m_EnemyData;
		if( data.IsUnitEnemy() && Singleton<UnitIconManager>.Instance != null )
		{
			Singleton<UnitIconManager>.Instance.SetUpUnitIconSprite( m_EnemySprite, data.IconName );
		}
		else
		{
			m_EnemySprite.spriteName = data.IconName;
		}
	}

	public void PlayEffect( EffectType type )
	{
		int index = (int)type;
		if( index < m_EffectAnimations.Length && m_EffectAnimations[ index ] != null )
		{
			m_EffectAnimations[ index ].gameObject.SetActive( true );
			m_EffectAnimations[ index ].Play();
		}
	}

	/// <summary>The battle is over: effects stop, the mark and the centring are undone.</summary>
	public void BattleFinish()
	{
		for( int i = 0; i < m_EffectAnimations.Length; i++ )
		{
			if( m_EffectAnimations[i] != null )
			{
				m_EffectAnimations[i].Stop();
			}
		}
		m_Invisible = false;
		if( m_ViewCenter )
		{
			viewCenter = false;
		}
		Refresh();
	}

	private void Refresh()
	{
		if( m_Number != null )
		{
			m_Number.Counter = m_Count;
			m_Number.gameObject.SetActive( !m_Invisible );
		}
		if( m_InvisibleMark != null )
		{
			m_InvisibleMark.SetActive( m_Invisible );
		}
	}
}
