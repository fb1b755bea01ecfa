using UnityEngine;

/// <summary>
/// Tells that a unit's attribute experience reached its maximum (awakening), with the unit's name
/// and icon; secondStep marks a unit already at its level cap (the second step of awakening). The
/// result screen waits for IsClosed after the player's OK.
/// </summary>
public class DialogAwakePointMax : AnimatedDialog
{
	public UILabel m_LabelUnitName;
	public UISprite m_UnitIcon;
	public GameObject m_FirstStepRoot;
	public GameObject m_SecondStepRoot;

	public void Open(string unitName, string iconName, bool secondStep)
	{
		gameObject.SetActiveRecursively(true);
		if (m_LabelUnitName != null)
		{
			m_LabelUnitName.text = unitName;
		}
		if (m_UnitIcon != null)
		{
			Singleton<UnitIconManager>.Instance.SetUpUnitIconSprite(m_UnitIcon, iconName);
		}
		if (m_FirstStepRoot != null)
		{
			m_FirstStepRoot.SetActive(!secondStep);
		}
		if (m_SecondStepRoot != null)
		{
			m_SecondStepRoot.SetActive(secondStep);
		}
		PlayOpen();
	}
}
