using UnityEngine;

/// <summary>
/// The DvG event panel symbol: a panel with the enemy's face on one side and the panel's back on
/// the other. The debug menu can turn every panel over.
/// </summary>
public class EnemySymbolDvGPanel : EnemySymbolObject
{
	[SerializeField]
	private GameObject m_Face = null;
	[SerializeField]
	private GameObject m_Reverse = null;

	public void ShowFace()
	{
		SetSide( true );
	}

	public void ShowReverse()
	{
		SetSide( false );
	}

	private void SetSide( bool face )
	{
		if( m_Face != null )
		{
			m_Face.SetActive( face );
		}
		if( m_Reverse != null )
		{
			m_Reverse.SetActive( !face );
		}
	}
}
