/*
 * Fills one quest button from a quest master record. Setup first decides whether the quest is
 * unlocked by special-event points in the logged-in player's data, then SetupLabel and SetupSprite
 * both read that shared flag to choose texts, colors and sprites. A locked plate shows GameText
 * placeholders, a lock sprite and white-skinned challenge slots. An unlocked plate shows the name,
 * stamina, distance, a status badge, challenge medals and difficulty stars. Setup must run before
 * GetQuestMaster or GetSpEventUnlock return anything meaningful.
 */
using UnityEngine;

public class UIQuestPlate : MonoBehaviour
{

	[SerializeField] private UILabel	m_LabelQuestName		= null;
	[SerializeField] private UILabel	m_LabelQuestNameSub		= null;

	[SerializeField] private UILabel	m_LabelStamina			= null;
	[SerializeField] private UILabel	m_LabelDistance			= null;

	[SerializeField] private UISprite	m_SpriteBG				= null;

	[SerializeField] private UISprite	m_SpriteLock			= null;
	[SerializeField] private TweenScale m_SpriteLockAnime		= null;
    [SerializeField] private UISprite m_SpriteStatus            = null;
    [SerializeField] private TweenScale m_SpriteStatusAnime     = null;
    [SerializeField] private UISprite m_SpriteStatusCom         = null;
    [SerializeField] private TweenScale m_SpriteStatusComAnime  = null;

	[SerializeField] private UISprite	m_SpriteChallengeBlonz		= null;
	[SerializeField] private UISprite	m_SpriteChallengeEmpBlonz	= null;
	[SerializeField] private UISprite	m_SpriteChallengeSilver		= null;
	[SerializeField] private UISprite	m_SpriteChallengeEmpSilver	= null;
	[SerializeField] private UISprite	m_SpriteChallengeGold		= null;
	[SerializeField] private UISprite	m_SpriteChallengeEmpGold	= null;

    [SerializeField] private UISprite[] m_SpriteStarts          = null;

	private MasterDataRTD.QuestMaster m_QuestMaster				= null;
	private bool m_SpEventUnlock = false;

	void Start()
	{
		// The plate is driven entirely by Setup, so the component is switched off as soon as it
		// starts.
		this.enabled = false;
	}

	public void Setup( MasterDataRTD.QuestMaster questMaster )
	{
		m_QuestMaster = questMaster;

		// A quest is gated only when it names an event id and a positive point threshold;
		// otherwise it is unlocked outright.
		if( m_QuestMaster.open_sp_event_id != 0 && 
		    m_QuestMaster.open_sp_event_point > 0 )
		{
			// ポイントチェック
			m_SpEventUnlock = false;
			// Only the first entry matching the event id is checked, and the loop stops there. A
			// player with no entry for that event keeps the quest locked. Example: with a
			// threshold of 100, a point value of 100 unlocks the quest and 99 does not.
			int count = ClientData.m_PlayerLogin.sp_event_point_list.Count;
			for( int i = 0; i < count; i++ )
			{
				CommunicationRTD.SpEventPointList it = ClientData.m_PlayerLogin.sp_event_point_list[ i ];
				if( it.sp_event_id == m_QuestMaster.open_sp_event_id )
				{
					if( it.point >= m_QuestMaster.open_sp_event_point )
					{
						m_SpEventUnlock = true;
					}
					break;
				}
			}
		}
		else
		{
			m_SpEventUnlock = true;
		}
		
		// Both setup steps read m_SpEventUnlock, so it has to be settled before they run.
		this.SetupLabel();
		this.SetupSprite();
	}
	
	/// <summary>
	/// Each label is optional and a null reference is skipped. When locked, every label gets lock
	/// text (or empty text for the sub name) and the close color.
	/// </summary>
	private void SetupLabel()
	{
		if( null != m_LabelQuestName )
		{
			if( m_SpEventUnlock )
			{
				m_LabelQuestName.text  = m_QuestMaster.name;

				m_LabelQuestName.color  = GlobalDefines.QuestButton_DefaultLabel;
			}
			else
			{
				m_LabelQuestName.text = GameText.Get("SP_EVENT_LOCK_NAME");
				m_LabelQuestName.color  = GlobalDefines.QuestButton_CloseLabel;
			}
		}

		if( null != m_LabelQuestNameSub )
		{
			if( m_SpEventUnlock )
			{
				m_LabelQuestNameSub.text = m_QuestMaster.name_sub;
				m_LabelQuestNameSub.color  = GlobalDefines.QuestButton_DefaultLabelSub;
			}
			else
			{
				m_LabelQuestNameSub.text = string.Empty;
				m_LabelQuestNameSub.color  = GlobalDefines.QuestButton_CloseLabel;
			}
		}

		if( null != m_LabelStamina )
		{
			if( m_SpEventUnlock )
			{
				int staminaValue = m_QuestMaster.stamina;

				// An attribute value of 1 halves the shown stamina, rounded down. For example, 5
				// shows as 2 and 1 becomes 0.
				int questAttri = UtilQuest.GetQuestAttribute( m_QuestMaster.id );
				if( questAttri == 1 )
					staminaValue = (int)Mathf.Floor( m_QuestMaster.stamina * 0.5f );

				// 最終クエストがあるクエストならばスタミナ0と表示
				if( staminaValue == 0 && GlobalDefines.LAST_QUEST_ID == m_QuestMaster.id )
				{
					m_LabelStamina.text = "0";
				}
				else
				{
					// staminaが0ならば1と表示
					m_LabelStamina.text = "1";
					// Below 1, the non-final case falls back to "1", so a halved stamina of 0 on
					// an ordinary quest still reads 1. Values of 1 or more are printed as they
					// are.
					if( staminaValue >= 1 )
						m_LabelStamina.text = string.Empty + staminaValue.ToString();
				}

				m_LabelStamina.color  = GlobalDefines.QuestButton_DefaultStamina;
			}
			else
			{
				m_LabelStamina.text = GameText.Get("SP_EVENT_LOCK_NUM");
				m_LabelStamina.color  = GlobalDefines.QuestButton_CloseLabel;
			}
		}

		if( null != m_LabelDistance )
		{
			if( m_SpEventUnlock )
			{
				if ( m_QuestMaster.distance == 0 )
				{
					// A zero distance is shown as a single space rather than the digit 0.
					m_LabelDistance.text = " ";
				}
				else
				{
					m_LabelDistance.text = m_QuestMaster.distance.ToString();
				}

				m_LabelDistance.color  = GlobalDefines.QuestButton_DefaultDistance;
			}
			else
			{
				m_LabelDistance.text = GameText.Get("SP_EVENT_LOCK_NUM");
				m_LabelDistance.color  = GlobalDefines.QuestButton_CloseLabel;
			}
		}
	}
	
	/// <summary>
	/// The background depends only on zbtn_kind. The status badge is chosen by priority: all
	/// challenges complete, then clear, then new. Challenge medals and difficulty stars follow.
	/// </summary>
	private void SetupSprite()
	{
		#region Background
		if( null != m_SpriteBG )
		{
			// 背景
			switch ( m_QuestMaster.zbtn_kind )
			{
			// zbtn_kind 2 selects the double-quest background; any other value gets the normal
			// one.
			case 2: 
				m_SpriteBG.spriteName = "doublequest_bg";
				break;
			default:
				m_SpriteBG.spriteName = "quest_bg";
				break;
			}
		}
		#endregion

		#region Black Lock Sprite
		if( null != m_SpriteLock )
		{
			// A locked plate shows the lock at its native size with its scale tween switched off,
			// so it stays still.
			if( !m_SpEventUnlock )
			{
				m_SpriteLock.enabled = true;
				m_SpriteLock.MakePixelPerfect();
				
				if( null != m_SpriteLockAnime )
				{
					m_SpriteLockAnime.enabled = false;
				}
			}
			else
			{
				m_SpriteLock.enabled = false;
			}
		}
		#endregion

		#region Status Sprite
		// Both status sprites are required; if either is missing, the whole status block is
		// skipped.
		if( null != m_SpriteStatus &&
			null != m_SpriteStatusCom )
		{
			if( m_SpEventUnlock )
			{
				bool isNew = ClientData.GetQuestNewFlag( m_QuestMaster.flag_no );
				bool isClear = ClientData.GetQuestClearFlag( m_QuestMaster.flag_no );
				bool isChallengeAll = ClientData.GetQuestChallengeComplete( m_QuestMaster );

				// チャレンジ全クリのみ回転アクション付きスプライトを利用
				if( isChallengeAll )
				{
					m_SpriteStatus.enabled = false;
					m_SpriteStatusCom.enabled = true;

					m_SpriteStatusCom.MakePixelPerfect();
					
					if( null != m_SpriteStatusComAnime )
					{
						m_SpriteStatusComAnime.enabled = false;
					}
				}
                else if (isClear)
                {
                    // The clear badge is shown still, and only the new badge has its tween
                    // enabled. The complete-sprite is hidden so that only one badge is visible.
                    m_SpriteStatus.enabled = true;
                    m_SpriteStatus.spriteName = "menu_clear";
                    m_SpriteStatus.MakePixelPerfect();

                    if (null != m_SpriteStatusAnime)
                    {
                        m_SpriteStatusAnime.enabled = false;
                    }

                    m_SpriteStatusCom.enabled = false;
                }
                else if (isNew)
                {
                    m_SpriteStatus.enabled = true;
                    m_SpriteStatus.spriteName = "menu_new";
                    m_SpriteStatus.MakePixelPerfect();

                    if (null != m_SpriteStatusAnime)
                    {
                        m_SpriteStatusAnime.enabled = true;
                    }

                    m_SpriteStatusCom.enabled = false;
                }
				else
				{
					// Neither flag is set, so no badge is shown.
					m_SpriteStatus.enabled = false;
					m_SpriteStatusCom.enabled = false;
				}
			}
			else
			{
				m_SpriteStatus.enabled = false;
				m_SpriteStatusCom.enabled = false;
			}
		}
		#endregion

		#region Challenge Sprite

		// Each of the three challenge slots is handled on its own; a challenge id of 0 hides both
		// of that slot's sprites.
		this.SetChallengeUI( m_QuestMaster.challenge_id_0, m_SpriteChallengeBlonz,m_SpriteChallengeEmpBlonz );
		this.SetChallengeUI( m_QuestMaster.challenge_id_1, m_SpriteChallengeSilver,m_SpriteChallengeEmpSilver );
		this.SetChallengeUI( m_QuestMaster.challenge_id_2, m_SpriteChallengeGold,m_SpriteChallengeEmpGold );

        if (m_SpriteStarts != null)
        {
            // Stars at an index below quest_difficulty turn yellow and the rest turn white. For
            // example, difficulty 3 with five stars gives yellow, yellow, yellow, white, white.
            int union = m_QuestMaster.quest_difficulty;
            int count = m_SpriteStarts == null ? 0 : m_SpriteStarts.Length;

            for (int i = 0; i < count; ++i)
            {
                m_SpriteStarts[ i ].color = i >= union ? Color.white : Color.yellow;
            }
        }
			
		#endregion
	}

	/// <summary>
	/// Shows the medal only when the player's challenge flag for this quest and challenge id is
	/// set. The empty slot behind it is shown whenever the id is non-zero, skinned by zbtn_kind
	/// when unlocked and with the locked skin otherwise.
	/// </summary>
	private void SetChallengeUI(
		int			challengeID,
		UISprite	MedalSprite,
		UISprite	EmptySprite
	)
	{

		if( 0 != challengeID )
		{
			if( null != MedalSprite )
			{
				// 達成しているか
				if( !ClientData.m_PlayerLogin.GetQuesutChallengeFlag( m_QuestMaster.id, challengeID ) )
				{
					MedalSprite.enabled = false;
				}
				else
				{
					MedalSprite.enabled = true;
				}
			}

			// 背景
			if( null != EmptySprite )
			{
				EmptySprite.enabled = true;

				// Medal visibility does not depend on the lock state; only the empty slot's skin
				// changes with it.
				if( m_SpEventUnlock )
				{
					switch ( m_QuestMaster.zbtn_kind )
					{
						default: EmptySprite.spriteName = "menu_dora_empty";		 break;
						case 2: EmptySprite.spriteName = "menu_dora_empty_neo";	 break;
					}
				}
				else
				{
					EmptySprite.spriteName = "menu_dora_empty_siro";
				}
			}
		}
		else
		{
			// ドラゴンが無いのでスプライトをすべてdisableに
			if( null != MedalSprite )
			{
				MedalSprite.enabled = false;
			}

			if( null != EmptySprite )
			{
				EmptySprite.enabled = false;
			}
		}
	}

	/// <summary>
	/// Returns null until Setup has run.
	/// </summary>
	public MasterDataRTD.QuestMaster GetQuestMaster()
	{
		return m_QuestMaster;
	}

	public bool GetSpEventUnlock()
	{
		// False until Setup has run, because the field starts out false.
		return m_SpEventUnlock;
	}
}
