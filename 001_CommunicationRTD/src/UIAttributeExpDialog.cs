using UnityEngine;

/// <summary>
/// Resident dialog showing a unit's attribute experience (the awakening gauge): the unit's name
/// and icon, its experience against the maximum and the gauge. m_Mode is CLOSE once it has closed
/// and hidden itself.
/// </summary>
public class UIAttributeExpDialog : AnimatedDialog
{
	public UILabel m_LabelUnitName;
	public UISprite m_UnitIcon;
	public UILabel m_LabelExp;
	public UILabel m_LabelExpMax;
	public UISlider m_SliderExp;

	public void Open(MasterDataRTD.UnitData unit)
	{
		gameObject.SetActive(true);
		ResidentManager.SetDialogCollider(true);
		int exp = 0;
		int expMax = 0;
		if (unit != null && unit.master != null)
		{
			exp = unit.attribute_exp;
			expMax = unit.master.max_attribute_exp;
			if (m_LabelUnitName != null)
			{
				m_LabelUnitName.text = unit.master.name;
			}
			if (m_UnitIcon != null)
			{
				Singleton<UnitIconManager>.Instance.SetUpUnitIconSprite(m_UnitIcon, unit.master.GetIconSpriteName());
			}
		}
		if (m_LabelExp != null)
		{
			m_LabelExp.text = Util.GetCommnaFormatString(exp);
		}
		if (m_LabelExpMax != null)
		{
			m_LabelExpMax.text = Util.GetCommnaFormatString(expMax);
		}
		if (m_SliderExp != null)
		{
			m_SliderExp.sliderValue = (expMax > 0) ? Mathf.Clamp01((float)exp / (float)expMax) : 0f;
		}
		PlayOpen();
	}

	protected override void OnClosed()
	{
		ResidentManager.SetDialogCollider(false);
		gameObject.SetActive(false);
	}
}
