/*
 * Runs the rules help page as a per-frame state machine on m_Mode. It sets up, waits for the
 * shared close count to reach 0, and opens. Each click is mapped to a help text key by the hit
 * object's name and shown in a one-button dialog while the main menu tabs are turned off. The tabs
 * are turned back on once the dialog reports Closed, and back returns to the help menu.
 */
using System;
using UnityEngine;

public class MMHelpRule : UIMenuCtrl
{
    protected override void Start()
    {
        base.Start();
    }

    public override void Reset()
    {
        base.Reset();
        this.m_MyMode = UIMainMenu.MENU_MODE.ETC_HELP_RULE;
        this.m_BackMode = UIMainMenu.MENU_MODE.ETC_HELP_MENU;
        this.m_TitleKey = "MT_HELP_RULE";
        this.m_UnderMessageKey = "MS_HELP_RULE";
        this.m_HelpKey = "MH_HELP_RULE";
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
                    // null means no match; the first substring found in this chain wins.
                    string text = null;
                    if (this.lastHitObjName.Contains("panel_use"))
                    {
                        text = "HELP_MSG_PANEL_USE";
                    }
                    else if (this.lastHitObjName.Contains("battle"))
                    {
                        text = "HELP_MSG_BATTLE";
                    }
                    else if (this.lastHitObjName.Contains("soul"))
                    {
                        text = "HELP_MSG_SOUL";
                    }
                    else if (this.lastHitObjName.Contains("panel_ties"))
                    {
                        text = "HELP_MSG_PANEL_TIES";
                    }
                    else if (this.lastHitObjName.Contains("critical"))
                    {
                        text = "HELP_MSG_CRITICAL";
                    }
                    else if (this.lastHitObjName.Contains("element"))
                    {
                        text = "HELP_MSG_ELEMENT";
                    }
                    else if (this.lastHitObjName.Contains("color"))
                    {
                        text = "HELP_MSG_COLOR";
                    }
                    else if (this.lastHitObjName.Contains("treasure"))
                    {
                        text = "HELP_MSG_TREASURE";
                    }
                    else if (this.lastHitObjName.Contains("sp_panel"))
                    {
                        text = "HELP_MSG_SP_PANEL";
                    }
                    else if (this.lastHitObjName.Contains("challenge"))
                    {
                        if (this.lastHitObjName.Contains("medal"))
                        {
                            text = "HELP_MSG_CHALLENGE_MEDAL";
                        }
                        else if (this.lastHitObjName.Contains("area"))
                        {
                            text = "HELP_MSG_CHALLENGE_AREA";
                        }
                        else
                        {
                            text = "HELP_MSG_CHALLENGE";
                        }
                    }
                    else if (this.lastHitObjName.Contains("exp_ball"))
                    {
                        text = "HELP_MSG_EXP_BALL";
                    }
                    else if (this.lastHitObjName.Contains("Exp"))
                    {
                        text = "HELP_MSG_EXP";
                    }
                    // A match plays the OK sound, hides the main menu tabs and opens the dialog;
                    // the mode goes straight to 102, which only waits for Closed.
                    if (text != null)
                    {
                        Singleton<SoundManager>.Instance.PlaySE(SoundManager.SEID.SEIDButtonOK);
                        MainMenu.Instance.SetTabActive(false);
                        this.m_Dialog = Dialog.Open1B(text, "BTN_OK", true);
                        this.m_Mode = 102;
                    }
                    // ResetButton runs whether or not a key was found.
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
                if (this.m_Dialog.dmode == Dialog.Mode.Closed)
                {
                    // The tabs come back only after the dialog is fully closed, matching the
                    // SetTabActive(false) made when it opened.
                    MainMenu.Instance.SetTabActive(true);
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
