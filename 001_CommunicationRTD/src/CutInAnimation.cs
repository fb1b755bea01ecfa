/*
 * Drives one battle cut-in panel. Init loads the character's face sprite, picks a caption from the
 * critical state, and hides the object. From then on, the director steers the panel through
 * UpdateHandler, a per-frame delegate that is swapped between states. SetAnimationDelay waits,
 * reveals the object and may play the full-power effect; on the next frame PlayCutInAnimation
 * starts the sprite and label animations and drops back to a no-op. AutoOff instead hides the
 * panel once the object's own animation stops.
 */
using System.Collections.Generic;
using UnityEngine;

public class CutInAnimation : MonoBehaviour
{
	public bool mb_Leader;
	public List<UISprite> CutInBG;
	public UILabel CutInLabel;
	private bool SuperFlg;
	private bool mb_Over6;

	[SerializeField]
	private ParticleSystem m_Effect_FullPower;
	[SerializeField]
	private ParticleSystem[] m_LeaderEffect;

	private string m_SpriteName;

	public Handler UpdateHandler { get; set; }

	public void Init( CharacterData cData , byte criticalState , bool useMakePixPerfect )
	{
		// Both background sprites start offscreen at x -800, ready for their slide animations.
		CutInBG[0].transform.localPosition = new Vector3( -800 , 0 , 0 );
		CutInBG[1].transform.localPosition = new Vector3( -800 , 0 , 0 );
		// The director passes true for four or fewer cut-ins, so this flag marks the large-group
		// layout.
		mb_Over6 = !useMakePixPerfect;

		string spriteName = null;
		UIAtlas atlas = null;
		CutInBG[1].atlas = null;
		CutInBG[1].spriteName = string.Empty;
		Singleton<ResidentManager>.Instance.GetBattleCutinFaceSpriteInfo( cData.m_UnitData.master.flag_no , out spriteName , out atlas , mb_Leader );
		CutInBG[1].atlas = atlas;
		CutInBG[1].spriteName = spriteName;
		m_SpriteName = spriteName;

		// The leader sprite keeps its set size; the other panels are resized to the sprite's pixel
		// size.
		if( !mb_Leader )
		{
			CutInBG[1].MakePixelPerfect();
		}

		// Kept when criticalState is not 1, 2 or 3.
		string text = "No Setting.";
		if( criticalState == 1 )
		{
			if( !mb_Over6 )
			{
				text = cData.m_UnitMaster.ct_text;
			}
			else
			{
				text = cData.m_UnitMaster.sct6_text;
			}
			SuperFlg = false;
		}
		else if( criticalState == 2 )
		{
			if( !mb_Over6 )
			{
				text = cData.m_UnitMaster.sct_text;
			}
			else
			{
				text = cData.m_UnitMaster.sct6_text;
			}
			SuperFlg = true;
		}
		else if( criticalState == 3 )
		{
			if( cData.SlotOfZero )
			{
				text = GameText.Get( "SLOT_ZERO4_UI" );
				// Cleared so the SLOT_ZERO4_UI caption appears only once per time the flag is set.
				cData.SlotOfZero = false;
			}
			else
			{
				text = GameText.Get( "SLOT_ZERO3_UI" );
			}
			SuperFlg = false;
		}

		UpdateHandler = delegate(){};

		if( CutInLabel != null )
		{
			CutInLabel.text = text;
			CutInLabel.gameObject.SetActiveRecursively( false );
		}
		// Stays hidden until the delay set by SetAnimationDelay runs out.
		this.gameObject.active = false;
	}

	void Awake()
	{
		UpdateHandler = delegate(){};
	}

	void Update()
	{
		UpdateHandler();
	}

	private void PlayCutInAnimation()
	{
		EventCutIn eventCutIn = GetComponent<EventCutIn>();
		if( eventCutIn != null )
		{
			eventCutIn.SetCriticalBG( mb_Leader , true );
		}

		if( !CutInBG[1].atlas != Singleton<ResidentManager>.Instance.m_CutIn )
		{
			CutInBG[1].atlas = Singleton<ResidentManager>.Instance.m_CutIn;
			CutInBG[1].spriteName = m_SpriteName;
		}

		CutInBG.ForEach( (UISprite i) => {
			i.animation.Play();
		});

		if( CutInLabel != null )
		{
			CutInLabel.gameObject.SetActiveRecursively( true );
			CutInLabel.animation.Play();
		}
		UpdateHandler = delegate(){};
	}

	public void SetAnimationDelay( float delay )
	{
		// The delay is captured and decremented each frame. A delay of 0 fires on the first
		// Update; at a steady 60 fps, 0.066 drops below zero on the fourth frame.
		UpdateHandler = delegate()
		{
			delay -= Time.deltaTime;
			if( delay < 0 )
			{
				this.gameObject.SetActiveRecursively( true );
				// PlayCutInAnimation runs on the following frame and then replaces itself with a
				// no-op, so it runs once.
				UpdateHandler = PlayCutInAnimation;

				// In small groups the effect plays only for super criticals, and the shared
				// counter is wrapped to 0 once it passes 3. In large groups every panel plays it.
				if( !mb_Over6 )
				{
					if( SuperFlg )
					{
						if( Singleton<CutInDirector>.Instance.m_EffectCount > 3 )
						{
							Singleton<CutInDirector>.Instance.m_EffectCount = 0;
						}
						m_Effect_FullPower.transform.position = this.transform.position;
						m_Effect_FullPower.Play();
						Singleton<CutInDirector>.Instance.m_EffectCount++;
					}
				}
				else
				{
					m_Effect_FullPower.transform.position = this.transform.position;
					m_Effect_FullPower.Play();
					Singleton<CutInDirector>.Instance.m_EffectCount++;
				}
			}
		};
	}

	public void AutoOff()
	{
		// Polls each frame; the handler is not cleared, so it keeps checking after the panel is
		// hidden.
		UpdateHandler = delegate()
		{
			if( !this.gameObject.animation.isPlaying )
			{
				this.gameObject.SetActiveRecursively( false );
			}
		};
	}

	public void PlayEffect()
	{
		m_Effect_FullPower.transform.position = this.transform.position;
		m_Effect_FullPower.Play();
	}
}
