/*
 * Runs the unit help page as a per-frame state machine on m_Mode. It sets up the list, the
 * accessory buttons and the grid, waits for the shared close count to reach 0, and opens. It then
 * maps each click to a help text key by the hit object's name and shows it in a one-button dialog.
 * Clicks are read again once the dialog is closed and cleared; back returns to the help menu.
 */
using System;
using UnityEngine;

public class MMHelpUnit : UIMenuCtrl
{
    protected override void Start()
    {
        base.Start();
    }

    public override void Reset()
    {
        base.Reset();
        this.m_MyMode = UIMainMenu.MENU_MODE.ETC_HELP_UNIT;
        this.m_BackMode = UIMainMenu.MENU_MODE.ETC_HELP_MENU;
        this.m_TitleKey = "MT_HELP_UNIT";
        this.m_UnderMessageKey = "MS_HELP_UNIT";
        this.m_HelpKey = "MH_HELP_UNIT";
    }

    private void Update()
    {
        if (!this.BaseUpdate())
        {
            return;
        }
        switch (this.m_Mode)
        {
            case 0:
                // m_Mode rises first, so this setup runs on one frame only.
                this.m_Mode++;
                if (!this.mb_ActiveList)
                {
                    this.m_DragList.enabled = false;
                    this.m_ListObjRoot.SetActiveRecursively(false);
                }
                // The accessory create and equip help buttons show only when
                // ClientData.openAccessory is true; a missing reference is skipped.
                if (this.m_BtnAccessoryCreate != null)
                {
                    this.m_BtnAccessoryCreate.SetActive(ClientData.openAccessory);
                }
                if (this.m_BtnAccessoryEquip != null)
                {
                    this.m_BtnAccessoryEquip.SetActive(ClientData.openAccessory);
                }
                // repositionNow makes the NGUI grid lay out its children again after buttons may
                // have been hidden.
                if (this.m_GridList != null)
                {
                    this.m_GridList.repositionNow = true;
                }
                break;
            case 1:
                // Opening waits until UIMenuCtrl.m_CloseMenuCount is 0.
                if (UIMenuCtrl.m_CloseMenuCount == 0)
                {
                    this.Open();
                    this.m_Mode++;
                }
                break;
            case 2:
                if (!this.openRequest)
                {
                    this.menuActive = true;
                    this.m_Mode = 100;
                }
                break;
            case 100:
                if (this.isClick)
                {
                    // null means no match; the chain is checked in order and the first substring
                    // found wins, so a name holding both weapon and element gets HELP_MSG_WEAPON.
                    string text = null;
                    if (this.lastHitObjName.Contains("unit_base"))
                    {
                        text = "HELP_MSG_UNIT_BASE";
                    }
                    else if (this.lastHitObjName.Contains("unit_edit"))
                    {
                        text = "HELP_MSG_UNIT_EDIT";
                    }
                    else if (this.lastHitObjName.Contains("weapon"))
                    {
                        text = "HELP_MSG_WEAPON";
                    }
                    else if (this.lastHitObjName.Contains("element"))
                    {
                        text = "HELP_MSG_UNIT_ELEMENT";
                    }
                    else if (this.lastHitObjName.Contains("party_skill"))
                    {
                        text = "HELP_MSG_PARTY_SKILL";
                    }
                    else if (this.lastHitObjName.Contains("active_skill"))
                    {
                        text = "HELP_MSG_ACTIVE_SKILL";
                    }
                    else if (this.lastHitObjName.Contains("panel_skill"))
                    {
                        text = "HELP_MSG_PANEL_SKILL";
                    }
                    else if (this.lastHitObjName.Contains("limit_skill"))
                    {
                        text = "HELP_MSG_LIMIT_SKILL";
                    }
                    else if (this.lastHitObjName.Contains("faverite"))
                    {
                        text = "HELP_MSG_FAVERITE";
                    }
                    else if (this.lastHitObjName.Contains("convert_acce"))
                    {
                        text = "HELP_MSG_CONVERT_ACCE";
                    }
                    else if (this.lastHitObjName.Contains("equip_acce"))
                    {
                        text = "HELP_MSG_EQUIP_ACCE";
                    }
                    // The dialog opens only when none is active and a row matched.
                    if (this.m_Dialog == null && text != null)
                    {
                        Singleton<SoundManager>.Instance.PlaySE(SoundManager.SEID.SEIDButtonOK);
                        this.m_Dialog = Dialog.Open1B(text, "BTN_OK", true);
                        this.m_Mode = 102;
                    }
                    // ResetButton runs whether or not a dialog opened.
                    this.ResetButton();
                }
                else if (this.closeRequest)
                {
                    this.Close(true);
                }
                break;
            case 101:
                // Closes the dialog once it stays open with OK pressed, then moves on to 102.
                if (this.m_Dialog.dmode == Dialog.Mode.Stay && this.m_Dialog.button == DlgButton.Ok)
                {
                    this.m_Dialog.Close();
                    this.m_Mode++;
                }
                break;
            case 102:
                // The click path goes straight to 102, which waits only for Closed; nulling
                // m_Dialog afterwards is what lets the next matched click open a new dialog.
                if (this.m_Dialog.dmode == Dialog.Mode.Closed)
                {
                    this.m_Mode = 100;
                    this.m_Dialog = null;
                }
                break;
        }
    }

    [SerializeField]
    private Dialog m_Dialog;

    [SerializeField]
    private bool mb_ActiveList;

    [SerializeField]
    private UIDraggablePanel m_DragList;

    [SerializeField]
    private GameObject m_ListObjRoot;

    [SerializeField]
    private UIGrid m_GridList;

    /// <summary>
    /// Help buttons for accessory creation and equipping, shown or hidden during setup.
    /// </summary>
    [SerializeField]
    private GameObject m_BtnAccessoryCreate;

    [SerializeField]
    private GameObject m_BtnAccessoryEquip;
}
