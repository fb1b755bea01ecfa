/*
 * Shows one unit's level and experience bar and animates awarded experience into it. Setup stores
 * the unit and amount and fills the labels, and StartAnime picks a per-frame step. Update then
 * feeds that step to the unit's AddUnitExp each frame and refreshes the labels, while FastGrow
 * applies the rest in one call. AnimeFinish reports when the amount is used up or the level cap is
 * reached.
 */
using UnityEngine;
using System;


[System.Serializable]
public class UnitExpGrowPanel : MonoBehaviour {
	public UISprite m_UnitIcon;
	public UILabel m_UnitLv;
	public UILabel m_LvUpLabel;
	public UILabel m_SkillLvUpLabel;
	public UILabel m_GetUnitExpLabel;
	public UILabel m_UnitExpNextLabel;
	public UILabel m_GetExpLabel;
	public UILabel m_RtRemainingLabel;
	public UnionEffect m_UnionEffect;
	public UISlider m_ExpSlider;
	
	private bool m_AnimStart = false;
	private bool m_AnimFinish = false;
	
	private MasterDataRTD.UnitData m_BaseUnit;
	int m_GetExp = 0;
	int m_ExpMax = 0;
	int m_ExpSum = 0;

	public void Awake()
	{
		Singleton<UnitIconManager>.Instance.SetUpUnitIconSprite( m_UnitIcon, "icon_empty" );
		m_UnionEffect.SoulEffectStop();
	}
	
	/// <summary>
	/// A null unit shows the empty icon and hides the level, gain and next labels. At the level cap
	/// the bar is full and the gain labels are hidden. Otherwise the next label shows
	/// GetLevelExp(level) minus total_exp, and the bar shows cur_exp over GetNextLevelExp.
	/// </summary>
	public void Setup( MasterDataRTD.UnitData unitData, int AddUnitExp )
	{	
		m_AnimStart = false;
		m_AnimFinish = false;
		m_BaseUnit = unitData;
		m_GetExp = AddUnitExp;
		if(m_BaseUnit != null)
		{		
			Singleton<UnitIconManager>.Instance.SetUpUnitIconSprite( m_UnitIcon,  m_BaseUnit.master.icon_name );
			m_UnitLv.enabled = true;
			m_UnitLv.text = GameText.Get("UT_LV") + m_BaseUnit.level;
			m_UnitExpNextLabel.enabled = true;
			m_ExpSlider.enabled = true;
			if( m_BaseUnit.level >= m_BaseUnit.master.lv_max  )
			{
				m_ExpSlider.sliderValue = 1.0f;
				m_GetExpLabel.text = GameText.Get("QR_UNITICON_LV_MAX");
				m_RtRemainingLabel.enabled = false;
				m_GetUnitExpLabel.enabled = false;
				m_UnitExpNextLabel.enabled = false;
				
			}
			else
			{
				m_UnitExpNextLabel.enabled = true;
				m_UnitExpNextLabel.text = Util.GetCommnaFormatString(m_BaseUnit.GetLevelExp(m_BaseUnit.level) - m_BaseUnit.total_exp);
				m_ExpSlider.sliderValue = ((float)m_BaseUnit.cur_exp / (float)m_BaseUnit.GetNextLevelExp());
				m_GetExpLabel.text = GameText.Get("QR_UNITICON_GETEXP");
				m_RtRemainingLabel.enabled = true;
				m_GetUnitExpLabel.enabled = true;
				m_GetUnitExpLabel.text = Util.GetCommnaFormatString(m_GetExp);
			}
		}
		else
		{
			Singleton<UnitIconManager>.Instance.SetUpUnitIconSprite( m_UnitIcon,  "icon_empty" );
			m_UnitLv.enabled = false;
			m_GetUnitExpLabel.enabled = false;
			m_UnitExpNextLabel.enabled = false;
			m_ExpSlider.enabled = false;
		}
		
		
		if ( m_LvUpLabel != null )
		{
			m_LvUpLabel.gameObject.SetActive(false);
		}
		
		if ( m_SkillLvUpLabel != null )
		{
			m_SkillLvUpLabel.gameObject.SetActive(false);
		}

		m_UnionEffect.SoulEffectStop();
	}
	
	/// <summary>
	/// The step is GetNextLevelExp divided by 90, with a minimum of 1. A level needing 900 advances
	/// 10 per frame, and one needing 50 advances 1. With nothing to add, the panel reports finished
	/// at once.
	/// </summary>
	public void StartAnime(  )
	{
		if( m_GetExp > 0 )
		{
			m_AnimStart = true;
			m_AnimFinish = false;
			m_ExpMax = m_BaseUnit.GetNextLevelExp();
			if(m_ExpMax < 90)
				m_ExpSum = 1;
			else
				m_ExpSum = m_ExpMax / 90;
		}
		else
		{
			m_AnimStart = false;
			m_AnimFinish = true;
		}
	}
	
	protected void Update( )
	{
		if( m_AnimStart == true )
		{
			if( m_GetExp > 0 )
			{
				// The last step is cut to what remains, so a step of 10 with 4 left adds 4.
				if( m_GetExp < m_ExpSum )
					m_ExpSum = m_GetExp;
					
				int exp = m_ExpSum;
				bool lvUP = false;
				bool skillUP = false;
				m_BaseUnit.AddUnitExp(ref exp, ref lvUP, ref skillUP);
				
				// The amount removed is the step minus what exp holds after AddUnitExp. With a
				// step of 10 and exp back at 3, m_GetExp drops by 7.
				m_GetExp -= (m_ExpSum - exp);
				
				// Each level-up recomputes the step for the new level, restarts the soul effect,
				// replays the level-up label and plays the sound. Reaching lv_max ends the
				// animation, leaving any remainder in m_GetExp.
				if( lvUP == true )
				{
					m_ExpMax = m_BaseUnit.GetNextLevelExp();
					if(m_ExpMax < 90)
						m_ExpSum = 1;
					else
						m_ExpSum = m_ExpMax / 90;
					
					if( m_BaseUnit.level >= m_BaseUnit.master.lv_max )
					{
						m_AnimStart = false;
						m_AnimFinish = true;
					}
					m_UnionEffect.SoulEffectStop();
					m_UnionEffect.SoulEffectPlay();
					if ( m_LvUpLabel != null )
					{
						m_LvUpLabel.gameObject.SetActive(true);
						if(m_LvUpLabel.animation.isPlaying)
							m_LvUpLabel.animation.Stop();
						m_LvUpLabel.animation.Play("levelUpResult");
					}
					Singleton<SoundManager>.Instance.PlaySE(SoundManager.SEID.SEIDLevelAddAttribute);
				}
				if( skillUP == true )
				{
					m_SkillLvUpLabel.gameObject.SetActive(true);
					if(m_SkillLvUpLabel.animation.isPlaying)
						m_SkillLvUpLabel.animation.Stop();
					m_SkillLvUpLabel.animation.Play("SkillUpResult");
				}
				
			}
			else
			{
				m_AnimStart = false;
				m_AnimFinish = true;
			}
			m_UnitLv.text = GameText.Get("UT_LV") + m_BaseUnit.level;
			m_GetUnitExpLabel.text = Util.GetCommnaFormatString(m_GetExp);
			if(m_BaseUnit.level >= m_BaseUnit.master.lv_max)
			{
				m_ExpSlider.sliderValue = 1.0f;
				m_GetExpLabel.text = GameText.Get("QR_UNITICON_LV_MAX");
				m_RtRemainingLabel.enabled = false;
				m_GetUnitExpLabel.enabled = false;
				m_UnitExpNextLabel.enabled = false;
			}
			else
			{
				m_UnitExpNextLabel.enabled = true;
				m_UnitExpNextLabel.text = Util.GetCommnaFormatString(m_BaseUnit.GetLevelExp(m_BaseUnit.level) - m_BaseUnit.total_exp);
				m_ExpSlider.sliderValue = ((float)m_BaseUnit.cur_exp / (float)m_BaseUnit.GetNextLevelExp());
				m_GetExpLabel.text = GameText.Get("QR_UNITICON_GETEXP");
				m_RtRemainingLabel.enabled = true;
				m_GetUnitExpLabel.enabled = true;
				m_GetUnitExpLabel.text = Util.GetCommnaFormatString(m_GetExp);
			}
		}
	}
	
	/// <summary>
	/// Acts only while the animation runs. The whole remainder goes to AddUnitExp in one call, and
	/// m_GetExp ends equal to what BaseExp holds afterwards. No level-up effects or sounds play.
	/// </summary>
	public void FastGrow(  )
	{
		if( m_AnimStart == true )
		{
			if( m_GetExp > 0 )
			{
				int BaseExp = m_GetExp;
				
				bool lvUP = false;
				bool skillUP = false;
				m_BaseUnit.AddUnitExp(ref BaseExp, ref lvUP, ref skillUP);
				m_GetExp -= (m_GetExp - BaseExp);
				
				
			}
			
			m_AnimStart = false;
			m_AnimFinish = true;
			
			m_UnitLv.text = GameText.Get("UT_LV") + m_BaseUnit.level;
			m_GetUnitExpLabel.text = Util.GetCommnaFormatString(m_GetExp);
			// At the cap the next label shows 0 and the bar is full.
			if(m_BaseUnit.level >= m_BaseUnit.master.lv_max)
			{
				m_UnitExpNextLabel.text = Util.GetCommnaFormatString(0);
				m_ExpSlider.sliderValue = 1.0f;
			}
			else
			{
				m_UnitExpNextLabel.text = Util.GetCommnaFormatString(m_BaseUnit.GetLevelExp(m_BaseUnit.level) - m_BaseUnit.total_exp);
				m_ExpSlider.sliderValue = ((float)m_BaseUnit.cur_exp / (float)m_BaseUnit.GetNextLevelExp());
			}
		}
	}
	
	public bool AnimeFinish(  )
	{
		
		return m_AnimFinish;
	}
}
