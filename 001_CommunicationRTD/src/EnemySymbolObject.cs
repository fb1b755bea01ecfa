using UnityEngine;

/// <summary>
/// The symbol an enemy is shown as on a DvG field (a face-down event panel) instead of its body.
/// It follows its enemy's place, can be shown or hidden, and on StartExitAnimation plays its
/// exit; it counts as ended once that has run for its length (EXIT_TIME without a clip).
/// </summary>
public class EnemySymbolObject : MonoBehaviour
{
	private const float EXIT_TIME = 1.0f;

	[SerializeField]
	private Animation m_ExitAnimation = null;

	private bool m_Visible = true;
	private bool m_ExitStarted;
	private float m_ExitTimeLeft;

	/// <summary>Takes the enemy's place; the symbol starts hidden.</summary>
	public void SetupByEnemy( Enemy enemy )
	{
		m_ExitStarted = false;
		m_ExitTimeLeft = 0f;
		SetPositionByEnemy( enemy );
		SetVisible( false );
	}

	public void SetPositionByEnemy( Enemy enemy )
	{
		if( enemy == null )
		{
			return;
		}
		transform.position = enemy.transform.position;
	}

	public void SetVisible( bool visible )
	{
		m_Visible = visible;
		Renderer[] renderers = GetComponentsInChildren<Renderer>();
		for( int i = 0; i < renderers.Length; i++ )
		{
			renderers[i].enabled = visible;
		}
	}

	public bool IsVisible()
	{
		return m_Visible;
	}

	public void StartExitAnimation()
	{
		if( m_ExitStarted )
		{
			return;
		}
		m_ExitStarted = true;
		m_ExitTimeLeft = EXIT_TIME;
		if( m_ExitAnimation != null && m_ExitAnimation.clip != null )
		{
			m_ExitAnimation.Play();
			AnimationState state = m_ExitAnimation[ m_ExitAnimation.clip.name ];
			if( state != null )
			{
				m_ExitTimeLeft = state.length;
			}
		}
	}

	public bool IsExitAnimating()
	{
		return ( m_ExitStarted && m_ExitTimeLeft > 0f );
	}

	public bool IsEnd()
	{
		return ( m_ExitStarted && m_ExitTimeLeft <= 0f );
	}

	void Update()
	{
		if( m_ExitStarted && m_ExitTimeLeft > 0f )
		{
			m_ExitTimeLeft -= Time.deltaTime;
			if( m_ExitTimeLeft <= 0f )
			{
				m_ExitTimeLeft = 0f;
				SetVisible( false );
			}
		}
	}
}
