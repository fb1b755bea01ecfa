/*
 * Drives one accessory slot's sprites from a data record and three flags. Setup stores the record,
 * the flags and the counter, then UpdatePanel reapplies them all, while Clear resets the slot to
 * the default icon with both overlays hidden.
 */
using UnityEngine;
using System;

[System.Serializable]
public class AccessoryPanel : LongPressButton
{
	public MasterDataRTD.AccessoryData data;
	public bool m_bEquipPanel;
	public bool m_bSelectedPanel;
	public bool m_bIconHalfFlag;
	public UISprite icon;
	public UISprite equipPanel;
	public UISprite selectedPanel;
	public Color IconHalfColor;
	public int m_PanelCounter;

	public void Awake()
	{
	}

	public void Clear()
	{
		icon.enabled = true;
        Singleton<AccessoryIconManager>.Instance.SetUpAccessoryIconSprite(icon, "AI0");
        icon.color = Color.white;

		equipPanel.enabled = false;
		selectedPanel.enabled = false;
		selectedPanel.enabled = false;
		data = null;
	}

	/// <summary>
	/// Overwrites every field before calling UpdatePanel, so a reused panel keeps nothing from its
	/// previous setup.
	/// </summary>
	public void Setup(MasterDataRTD.AccessoryData _data, bool _equipPanel, bool _selectedPanel, bool _iconHalfFlag, int _counter)
	{
		data = _data;
		m_bEquipPanel = _equipPanel;
		m_bSelectedPanel = _selectedPanel;
		m_bIconHalfFlag = _iconHalfFlag;
		m_PanelCounter = _counter;

		UpdatePanel();
	}

	public void UpdatePanel()
	{
		// A null record, or a record without master, falls back to the same default icon that
		// Clear uses.
		if (data != null && data.master != null)
		{
			icon.enabled = true;
            Singleton<AccessoryIconManager>.Instance.SetUpAccessoryIconSprite(icon, data.master.GetAcceIconName());
		}
        else
        {
			icon.enabled = true;
            Singleton<AccessoryIconManager>.Instance.SetUpAccessoryIconSprite(icon, "AI0");
            icon.color = Color.white;
        }

		if (m_bEquipPanel)
		{
			equipPanel.enabled = true;
		}
		else
		{
			equipPanel.enabled = false;
		}

		if (m_bSelectedPanel)
		{
			selectedPanel.enabled = true;
		}
		else
		{
			selectedPanel.enabled = false;
		}

		// Runs after the icon branch, so the half color overrides the white set on the fallback
		// path.
		if (!m_bIconHalfFlag)
		{
			icon.color = Color.white;
		}
		else
		{
			icon.color = IconHalfColor;
		}
	}
}
