/*
 * Fills a long-pressable accessory slot with an icon, name and detail text taken from accessory
 * data, and shows an empty-slot look when no data is given. The icon sprite is hidden while the
 * object is disabled and shown again on the next LateUpdate.
 */
using System;
using UnityEngine;

[Serializable]
public class EquipAccessoryPanel : LongPressButton
{
    public void SetData(MasterDataRTD.AccessoryData data)
    {
        if (data != null)
        {
            this.m_AcceData = data;
            if (this.m_AcceData.master != null)
            {
                Singleton<AccessoryIconManager>.Instance.SetUpAccessoryIconSprite(this.m_AcceIcon, this.m_AcceData.master.GetAcceIconName());
                this.m_AcceName.text = this.m_AcceData.master.name;
                this.m_AcceInfo.text = this.m_AcceData.master.detail;
            }
            else
            {
                this.m_AcceName.text = GameText.Get("ACCE_EQUIP_NONE_SLOT_NAME");
                this.m_AcceInfo.text = GameText.Get("ACCE_EQUIP_NONE_SLOT_NAME");
            }
        }
        else
        {
            this.SetEmptyData();
        }
    }

    public void SetEmptyData()
    {
        this.m_AcceData = null;
        Singleton<AccessoryIconManager>.Instance.SetUpAccessoryIconSprite(this.m_AcceIcon, "Ac_empty");
        this.m_AcceName.text = GameText.Get("ACCE_EQUIP_NONE_SLOT_NAME");
        this.m_AcceInfo.text = string.Empty;
    }

    public void LateUpdate()
    {
        // OnDisable hides the icon, so it reappears on the first LateUpdate after the panel is
        // enabled again.
        if (!this.m_AcceIcon.enabled)
        {
            this.m_AcceIcon.enabled = true;
        }
    }

    public void OnDisable()
    {
        this.m_AcceIcon.enabled = false;
    }

    public UISprite m_AcceIcon;
    public UILabel m_AcceName;
    public UILabel m_AcceInfo;

    [NonSerialized]
    public MasterDataRTD.AccessoryData m_AcceData;
    public GameObject m_SelectButton;
    public UILabel m_ButtonText;

    public GameObject m_IconRootObject;
}
