/*
 * Plays the result visuals for the union, evolution and SP composition screens. These are a result
 * sprite sized by outcome, burst effects, and a soul trail and shine effect with a screen tint.
 * The component disables itself on Awake. Which base reference is set decides how MixEffect picks
 * its effects.
 */
using UnityEngine;

public class UnionEffect : MonoBehaviour
{
	[SerializeField] MMUnitUnion m_UnionBase = null;
	[SerializeField] MMUnitEvo m_EvoBase = null;
	[SerializeField] MMUnitSpComp m_SpCompBase = null;
	[SerializeField] UISprite m_ResultSprite = null;
	[SerializeField] ParticleSystem[] m_Effect = null;
	[SerializeField] ParticleSystem m_SoulEffect = null;
	[SerializeField] ParticleSystem m_ShineEffect = null;
	
	[SerializeField] TweenColor	m_ScreenColor = null;
	
	[SerializeField] float m_NormalScale = 1.25f;
	[SerializeField] float m_GreatScale	 = 1.5f;
	[SerializeField] float m_GodScale	 = 2.0f;
	
	void Awake()
	{
		enabled = false;
	}
	
	/// <summary>
	/// Type 0 uses the normal scale, type 1 the great scale, and any other value the god scale. The
	/// factor multiplies x and y after MakePixelPerfect, so with the default 1.5 a type-1 sprite
	/// ends at 1.5 times the size that call set.
	/// </summary>
	public void SetSprite( int type )
	{
		string spriteName = "union_";
		float scale = m_NormalScale;
		switch(type)
		{
		case 0:
			spriteName += "seikou";
			break;
		case 1:
			spriteName += "daiseikou";
			scale = m_GreatScale;
			break;
		default:
			spriteName += "tyouseikou";
			scale = m_GodScale;
			break;
		}
		
		m_ResultSprite.spriteName = spriteName;
		m_ResultSprite.MakePixelPerfect();
		
		Vector3 localScale = m_ResultSprite.transform.localScale;
		localScale.x *= scale;
		localScale.y *= scale;
		m_ResultSprite.transform.localScale = localScale;
		
		
	}
	//合体エフェクト再生
	//----------------------------------------------
	public void MixEffect()
	{
		int selectEffect = 0;

		// Union panels take precedence over evolution panels when both are set.
		UnitPanel[] unitPanel = null;
		if ( m_UnionBase != null )
		{
			unitPanel = m_UnionBase.m_UnitPanels;
		}
		else if (m_EvoBase != null)
		{
			unitPanel = m_EvoBase.m_UnitPanels;
		}

		// SP composition plays every effect and removes the destination model. Otherwise only the
		// first panel holding a unit plays the effect at the same index and is cleared, so each
		// call handles one panel.
		if ( m_SpCompBase != null )
		{
			for(selectEffect = 0; selectEffect < m_Effect.Length; selectEffect++)
			{
				m_Effect[selectEffect].gameObject.SetActiveRecursively(true);
				m_Effect[selectEffect].Play();
			}

			m_SpCompBase.RemoveDstModel();
		}
		else
		{
			for(selectEffect = 0; selectEffect < unitPanel.Length; selectEffect++)
			{
				if(unitPanel[selectEffect] != null && unitPanel[selectEffect].unit != null)
				{
					m_Effect[selectEffect].gameObject.SetActiveRecursively(true);
					m_Effect[selectEffect].Play();
					unitPanel[selectEffect].Clear();
					break;
				}
			}
		}
	}
	//----------------------------------------------
	
	
	//合体結果に魂が吸収される軌跡演出
	//----------------------------------------------
	public void SoulEffectPlay()
	{
		if(!m_SoulEffect.isPlaying)
			m_SoulEffect.Play();
	}
	
	/// <summary>
	/// Clear also removes particles already emitted, so calling Stop then Play restarts the trail
	/// from nothing.
	/// </summary>
	public void SoulEffectStop()
	{
		if(m_SoulEffect.isPlaying)
		{
			m_SoulEffect.Stop();
			m_SoulEffect.Clear();
		}
	}
	//----------------------------------------------
	
	//魂の粉の様なエフェクト
	//----------------------------------------------
	public void ShineEffectPlay()
	{
		m_ShineEffect.Play();
	}
	
	public void ShineEffectStop()
	{
		m_SoulEffect.Stop();
		m_ScreenColor.color = Color.clear;
	}
	//----------------------------------------------
}
