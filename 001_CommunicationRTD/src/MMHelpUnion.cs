/*
 * Runs the union help page as a per-frame state machine on m_Mode. It sets up, waits for the
 * shared close count to reach 0, and opens. It then maps each click to a help text key by the hit
 * object's name and shows it in a one-button dialog. The dialog closes on OK, and clicks are read
 * again once it is closed; back returns to the help menu.
 */
using System;
using UnityEngine;

public class MMHelpUnion : UIMenuCtrl
{
    protected override void Start()
    {
        base.Start();
    }

    public override void Reset()
    {
        base.Reset();
        this.m_MyMode = UIMainMenu.MENU_MODE.ETC_HELP_UNION;
        this.m_BackMode = UIMainMenu.MENU_MODE.ETC_HELP_MENU;
        this.m_TitleKey = "MT_HELP_UNION";
        this.m_UnderMessageKey = "MS_HELP_UNION";
        this.m_HelpKey = "MH_HELP_UNION";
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
                // m_Mode rises first, so this list setup runs on one frame only.
                this.m_Mode++;
                if (!this.mb_ActiveList)
                {
                    this.m_DragList.enabled = false;
                    this.m_ListObjRoot.SetActiveRecursively(false);
                }
                break;
            case 1:
                if (UIMenuCtrl.m_CloseMenuCount == 0)
                {
                    this.Open();
                    this.m_Mode++;
                }
                break;
            case 2:
                // Clicks are read only after openRequest clears and menuActive is set.
                if (!this.openRequest)
                {
                    this.menuActive = true;
                    this.m_Mode = 100;
                }
                break;
            case 100:
                if (this.isClick)
                {
                    // An empty string means no match; the chain is checked in order and the first
                    // substring found wins, so evo_00, evo_01 and ult_00 each need their exact
                    // suffix.
                    string text = string.Empty;
                    if (this.lastHitObjName.Contains("union_base"))
                    {
                        text = "HELP_MSG_UNION";
                    }
                    else if (this.lastHitObjName.Contains("union_great"))
                    {
                        text = "HELP_MSG_UNION_GREAT";
                    }
                    else if (this.lastHitObjName.Contains("union_god"))
                    {
                        text = "HELP_MSG_UNION_GOT";
                    }
                    else if (this.lastHitObjName.Contains("evo_00"))
                    {
                        text = "HELP_MSG_EVO";
                    }
                    else if (this.lastHitObjName.Contains("evo_01"))
                    {
                        text = "HELP_MSG_EVO_01";
                    }
                    else if (this.lastHitObjName.Contains("ult_00"))
                    {
                        text = "HELP_MSG_ULT_EVO_00";
                    }
                    else if (this.lastHitObjName.Contains("deluxe"))
                    {
                        text = "HELP_MSG_UNION_DX";
                    }
                    // A match plays the OK sound, opens the dialog and steps to 101; otherwise the
                    // mode stays at 100, and ResetButton runs either way.
                    if (text != string.Empty)
                    {
                        Singleton<SoundManager>.Instance.PlaySE(SoundManager.SEID.SEIDButtonOK);
                        this.m_Dialog = Dialog.Open1B(text, "BTN_OK", true);
                        this.m_Mode++;
                    }
                    this.ResetButton();
                }
                else if (this.closeRequest)
                {
                    this.Close(true);
                }
                break;
            case 101:
                // Waits for the dialog to stay open with OK pressed before closing it.
                if (this.m_Dialog.dmode == Dialog.Mode.Stay && this.m_Dialog.button == DlgButton.Ok)
                {
                    this.m_Dialog.Close();
                    this.m_Mode++;
                }
                break;
            case 102:
                // m_Dialog keeps its last value here, since the match test above uses text, not
                // the dialog.
                if (this.m_Dialog.dmode == Dialog.Mode.Closed)
                {
                    this.m_Mode = 100;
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
}
