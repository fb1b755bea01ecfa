/*
 * Runs the top help menu as a per-frame state machine on m_Mode. It sets up the list, waits for
 * the shared UIMenuCtrl.m_CloseMenuCount to reach 0, opens, and waits for the open to finish. It
 * then sends each click to a help sub-menu chosen by the name of the object hit. Back leads to
 * ETC_MENU, and each sub-menu's Reset names ETC_HELP_MENU as its back mode.
 */
using System;
using UnityEngine;

public class MMHelpMenu : UIMenuCtrl
{
    protected override void Start()
    {
        base.Start();
    }

    public override void Reset()
    {
        base.Reset();
        this.m_MyMode = UIMainMenu.MENU_MODE.ETC_HELP_MENU;
        this.m_BackMode = UIMainMenu.MENU_MODE.ETC_MENU;
        this.m_TitleKey = "MT_HELP_MENU";
        this.m_UnderMessageKey = "MS_HELP_MENU";
        this.m_HelpKey = "MH_HELP_MENU";
    }

    private void Update()
    {
        // While BaseUpdate returns false, the state machine does not advance this frame.
        if (!this.BaseUpdate())
        {
            return;
        }
        switch (this.m_Mode)
        {
            case 0:
                // m_Mode rises before the list check, so this setup runs on one frame only.
                this.m_Mode++;
                // With mb_ActiveList off, the drag list and its objects are switched off before
                // the menu opens.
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
                // Names are matched by substring in this order and the first match wins; a name
                // matching none changes no menu, but ResetButton still runs.
                if (this.isClick)
                {
                    if (this.lastHitObjName.Contains("rule"))
                    {
                        MainMenu.Instance.ChangeMenu(UIMainMenu.MENU_MODE.ETC_HELP_RULE, false);
                    }
                    else if (this.lastHitObjName.Contains("unit"))
                    {
                        MainMenu.Instance.ChangeMenu(UIMainMenu.MENU_MODE.ETC_HELP_UNIT, false);
                    }
                    else if (this.lastHitObjName.Contains("quest"))
                    {
                        MainMenu.Instance.ChangeMenu(UIMainMenu.MENU_MODE.ETC_HELP_QUEST, false);
                    }
                    else if (this.lastHitObjName.Contains("union"))
                    {
                        MainMenu.Instance.ChangeMenu(UIMainMenu.MENU_MODE.ETC_HELP_UNION, false);
                    }
                    else if (this.lastHitObjName.Contains("other"))
                    {
                        MainMenu.Instance.ChangeMenu(UIMainMenu.MENU_MODE.ETC_HELP_OTHER, false);
                    }
                    this.ResetButton();
                }
                else if (this.closeRequest)
                {
                    this.Close(true);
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
