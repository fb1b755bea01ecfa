/*
 * Runs the quest help page as a per-frame state machine on m_Mode. It sets up the list and grid,
 * waits for the shared close count to reach 0, and opens. It then turns each click into a
 * one-button help dialog chosen by the hit object's name, waits for OK and for the dialog to
 * close, and clears the dialog before reading clicks again. Back returns to the help menu.
 */
using System;
using UnityEngine;

public class MMHelpQuest : UIMenuCtrl
{
    protected override void Start()
    {
        base.Start();
    }

    public override void Reset()
    {
        base.Reset();
        this.m_MyMode = UIMainMenu.MENU_MODE.ETC_HELP_QUEST;
        this.m_BackMode = UIMainMenu.MENU_MODE.ETC_HELP_MENU;
        this.m_TitleKey = "MT_HELP_QUEST";
        this.m_UnderMessageKey = "MS_HELP_QUEST";
        this.m_HelpKey = "MH_HELP_QUEST";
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
                if (!this.mb_ActiveList)
                {
                    this.m_DragList.enabled = false;
                    this.m_ListObjRoot.SetActiveRecursively(false);
                }
                // repositionNow asks the NGUI grid to lay out its children again, here after the
                // list may have been switched off.
                if (this.m_GridList != null)
                {
                    this.m_GridList.repositionNow = true;
                }
                this.m_Mode++;
                break;
            case 1:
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
                    if (this.lastHitObjName.Contains("area_normal"))
                    {
                        this.m_Dialog = Dialog.Open1B("HELP_MSG_AREA_NORMAL", "BTN_OK", true);
                    }
                    else if (this.lastHitObjName.Contains("area_event"))
                    {
                        this.m_Dialog = Dialog.Open1B("HELP_MSG_AREA_EVENT", "BTN_OK", true);
                    }
                    else if (this.lastHitObjName.Contains("challenge_medal"))
                    {
                        this.m_Dialog = Dialog.Open1B("HELP_MSG_CHALLENGE_MEDAL", "BTN_OK", true);
                    }
                    else if (this.lastHitObjName.Contains("challenge_area"))
                    {
                        this.m_Dialog = Dialog.Open1B("HELP_MSG_CHALLENGE_AREA", "BTN_OK", true);
                    }
                    else if (this.lastHitObjName.Contains("challenge"))
                    {
                        this.m_Dialog = Dialog.Open1B("HELP_MSG_CHALLENGE", "BTN_OK", true);
                    }
                    else if (this.lastHitObjName.Contains("event_emergency"))
                    {
                        this.m_Dialog = Dialog.Open1B("HELP_MSG_EV_EMERGENCY", "BTN_OK", true);
                    }
                    // m_Dialog doubles as the match flag: it is non-null only if a branch above
                    // opened a dialog, because state 102 sets it back to null.
                    if (this.m_Dialog != null)
                    {
                        UIBase.PlaySE_OK();
                        this.m_Mode = 101;
                    }
                    this.ResetButton();
                }
                else if (this.closeRequest)
                {
                    // Close is reached only on frames with no click pending.
                    this.Close(true);
                }
                break;
            case 101:
                // Closes the dialog once it stays open with OK pressed.
                if (this.m_Dialog.dmode == Dialog.Mode.Stay && this.m_Dialog.button == DlgButton.Ok)
                {
                    this.m_Dialog.Close();
                    this.m_Mode++;
                }
                break;
            case 102:
                if (this.m_Dialog.dmode == Dialog.Mode.Closed)
                {
                    // Clearing m_Dialog here lets the next unmatched click be told apart from a
                    // match.
                    this.m_Dialog = null;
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

    [SerializeField]
    private UIGrid m_GridList;
}
