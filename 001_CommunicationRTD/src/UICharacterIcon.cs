using UnityEngine;

/// <summary>
/// A party member's icon on the battle screen. PartyNumber is the member's slot in Party.PartyUnit;
/// Init shows that member's unit icon, or hides the icon when the slot is empty.
/// AttributeCntObj is the member's attribute step mark, which plays its effect when the member's
/// attribute count rises.
/// </summary>
public class UICharacterIcon : MonoBehaviour
{
	/// <summary>
	/// The attribute step mark of one icon: its animation and particles.
	/// </summary>
	[System.Serializable]
	public class AttributeCounter
	{
		public Animation m_Animation;
		public ParticleSystem m_Particle;

		public void PlayEffect()
		{
			if (m_Animation != null)
			{
				m_Animation.Stop();
				m_Animation.Play();
			}
			if (m_Particle != null)
			{
				m_Particle.Play();
			}
		}
	}

	public int PartyNumber;
	public AttributeCounter AttributeCntObj;

	[SerializeField]
	private UISprite m_Icon;

	public void Init()
	{
		if (m_Icon == null)
		{
			return;
		}
		MasterDataRTD.UnitMaster master = null;
		if (Party.PartyUnit != null && 0 <= PartyNumber && PartyNumber < Party.PartyUnit.Length)
		{
			Character member = Party.PartyUnit[PartyNumber];
			if (member != null && member.CharaData != null)
			{
				master = member.CharaData.m_UnitMaster;
			}
		}
		if (master == null)
		{
			m_Icon.enabled = false;
			return;
		}
		Singleton<UnitIconManager>.Instance.SetUpUnitIconSprite(m_Icon, master.GetIconSpriteName());
		m_Icon.enabled = true;
	}

	public void SetActive(bool sw)
	{
		gameObject.SetActive(sw);
	}
}
