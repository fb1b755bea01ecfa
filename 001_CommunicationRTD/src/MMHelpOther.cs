/*
 * Runs the 'other' help page as a per-frame state machine on m_Mode. It sets up, waits for the
 * shared close count to reach 0, and opens. In state 100 it turns a click into a one-button help
 * dialog chosen by the hit object's name, waits for OK, then waits for the dialog to close before
 * returning to 100. Its back mode is the help menu.
 */
using System;
using UnityEngine;

public class MMHelpOther : UIMenuCtrl
{
    protected override void Start()
    {
        base.Start();
    }

    public override void Reset()
    {
        // Reset fills in the menu's own mode, the mode to go back to, and the keys for the title,
        // under message and help.
        base.Reset();
        this.m_MyMode = UIMainMenu.MENU_MODE.ETC_HELP_OTHER;
        this.m_BackMode = UIMainMenu.MENU_MODE.ETC_HELP_MENU;
        this.m_TitleKey = "MT_HELP_OTHER";
        this.m_UnderMessageKey = "MS_HELP_OTHER";
        this.m_HelpKey = "MH_HELP_OTHER";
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
                // m_Mode rises before the list check, so this setup runs on one frame only.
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
                // Input is read only after openRequest has cleared and menuActive is set.
                if (!this.openRequest)
                {
                    this.menuActive = true;
                    this.m_Mode = 100;
                }
                break;
            case 100:
                if (this.isClick)
                {
                    // An empty key means no match; the chain is checked top to bottom and the
                    // first substring found wins, so a name holding two keys gets the earlier one.
                    string text = string.Empty;
                    if (this.lastHitObjName.Contains("user_rank"))
                    {
                        text = "HELP_MSG_USER_RANK";
                    }
                    else if (this.lastHitObjName.Contains("stamina"))
                    {
                        text = "HELP_MSG_STAMINA";
                    }
                    else if (this.lastHitObjName.Contains("03_friend"))
                    {
                        text = "HELP_MSG_FRIEND";
                    }
                    else if (this.lastHitObjName.Contains("friend_point"))
                    {
                        text = "HELP_MSG_FRIEND_POINT";
                    }
                    else if (this.lastHitObjName.Contains("friend_invite"))
                    {
                        text = "HELP_MSG_FRIEND_INVITE";
                    }
                    else if (this.lastHitObjName.Contains("friend_post"))
                    {
                        text = "HELP_MSG_FRIEND_POST";
                    }
                    else if (this.lastHitObjName.Contains("friend_serch"))
                    {
                        text = "HELP_MSG_FRIEND_SERCH";
                    }
                    else if (this.lastHitObjName.Contains("delete"))
                    {
                        text = "HELP_MSG_DELETE";
                    }
                    else if (this.lastHitObjName.Contains("dataTrans"))
                    {
                        text = "HELP_MSG_DATA_TRANS";
                    }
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
                // Waits until the dialog stays open with OK pressed, then closes it and moves to
                // 102.
                if (this.m_Dialog.dmode == Dialog.Mode.Stay && this.m_Dialog.button == DlgButton.Ok)
                {
                    this.m_Dialog.Close();
                    this.m_Mode++;
                }
                break;
            case 102:
                // Once the dialog reports Closed, clicks are read again in state 100.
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
