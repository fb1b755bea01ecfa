using UnityEngine;

/// <summary>
/// Frame rate display of the debug menu. While active it counts frames over each UPDATE_INTERVAL
/// and shows the rate on its label when one is set.
/// </summary>
public class FPS_Viewer : MonoBehaviour
{
	private const float UPDATE_INTERVAL = 0.5f;

	[SerializeField]
	private UILabel m_Label = null;

	private int m_Frames;
	private float m_TimeLeft = UPDATE_INTERVAL;
	private float m_Accumulated;

	public void ChangeActive( bool active )
	{
		m_Frames = 0;
		m_Accumulated = 0f;
		m_TimeLeft = UPDATE_INTERVAL;
		gameObject.SetActive( active );
	}

	void Update()
	{
		m_TimeLeft -= Time.deltaTime;
		m_Accumulated += Time.deltaTime;
		m_Frames++;

		if( m_TimeLeft <= 0f )
		{
			// Example: 30 frames in 0.5 s gives 60 fps.
			float fps = ( m_Accumulated > 0f ) ? m_Frames / m_Accumulated : 0f;
			if( m_Label != null )
			{
				m_Label.text = fps.ToString( "F1" ) + " FPS";
			}
			m_TimeLeft = UPDATE_INTERVAL;
			m_Accumulated = 0f;
			m_Frames = 0;
		}
	}
}
