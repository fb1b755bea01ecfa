/*
 * Singleton holding the party's character icons. InitIcon picks the 6-slot set when the selected
 * quest has PT_NUM 6 and the 4-slot set otherwise, destroys the other set's objects, then
 * activates and inits the chosen icons and exposes them as charaIcon. Disable and
 * PlayAttributeEffect read charaIcon, so InitIcon must run first. Awake disables the component, so
 * it does no per-frame work.
 */
using UnityEngine;

/// <summary>
/// パーティアイコンのボス検索と格納されるクラス
/// </summary>
public class UIIconManager : Singleton<UIIconManager>
{
	/// <summary>
	/// パーティ人数に応じて配列の要素数を変える。
	/// </summary>
	public UICharacterIcon[] charaIcon;

	//Character Icon
	[SerializeField] private UICharacterIcon[] m_CharaIcon_4;
	[SerializeField] private UICharacterIcon[] m_CharaIcon_6;

	//Effect
	[SerializeField] private ParticleSystem[] m_EffectKira;
	[SerializeField] private ParticleSystem[] m_EffectDoom;

	protected override void Awake()
	{
		base.Awake();
		enabled = false;
	}

	public void InitIcon()
	{
		int partyNum = ClientData.m_SelectedQuest.PT_NUM;
		switch( partyNum )
		{
		case 6:
			charaIcon = m_CharaIcon_6;
			for( int iconNumber = 0; iconNumber < m_CharaIcon_4.Length; ++iconNumber )
			{
				Destroy( m_CharaIcon_4[iconNumber].gameObject );
				m_CharaIcon_4[iconNumber] = null;
				if( 3 < iconNumber )
				{
					Destroy( m_EffectKira[iconNumber].gameObject );
					Destroy( m_EffectDoom[iconNumber].gameObject );
				}
			}
			m_CharaIcon_4 = null;
			break;
		default:
			charaIcon = m_CharaIcon_4;
			if( null != m_CharaIcon_6 )
			{
				for( int iconNumber = 0; iconNumber < m_CharaIcon_6.Length; ++iconNumber )
				{
					Destroy( m_CharaIcon_6[iconNumber].gameObject );
					m_CharaIcon_6[iconNumber] = null;
				}
				m_CharaIcon_6 = null;
			}
			break;
		}

		// Both effect arrays are dropped in every case, so later code cannot reach them through
		// this manager.
		m_EffectKira = null;
		m_EffectDoom = null;

		for( int iconIndex = 0; iconIndex < charaIcon.Length; iconIndex++ )
		{
			charaIcon[iconIndex].SetActive( true );
			charaIcon[iconIndex].Init();
		}
	}

	public void Disable()
	{
		for(int iconIndex = 0; iconIndex < charaIcon.Length; iconIndex++)
		{
			charaIcon[iconIndex].enabled = false;
		}
	}

	public void PlayAttributeEffect( int partyNumber )
	{
		foreach( UICharacterIcon icon in charaIcon )
		{
			// Every icon whose PartyNumber matches plays its effect, as long as it has an
			// attribute object.
			if( icon.PartyNumber == partyNumber )
			{
				if( null != icon.AttributeCntObj )
				{
					icon.AttributeCntObj.PlayEffect();
				}
			}
		}
	}
}
