/*
 * Runs a per-frame state machine, keyed on m_Mode, for buying a raise of the player's max_unit
 * value with paid points. When the player has no paid points, a buy dialog instead leads to the
 * SHOP_QUARTZ menu. Otherwise a confirm dialog starts the ComManager.BuyMaxUnit coroutine, and the
 * menu polls ComManager until it ends. It then shows a result dialog and goes back. Every mode
 * after the first dialog reads the shared m_dialog, so each branch sets that field before it
 * switches modes.
 */
using UnityEngine;

public class MMShopUnitSlot : UIMenuCtrl
{
    /// <summary>
    /// The dialog the current mode is waiting on; modes 100 and up read its dmode or button each
    /// frame, so it must be non-null on entry to them.
    /// </summary>
    private Dialog m_dialog;

    protected override void Start()
    {
        base.Start();
    }

    public override void Reset()
    {
        base.Reset();
        this.m_MyMode          = UIMainMenu.MENU_MODE.SHOP_SLOT_PLUS;
        this.m_BackMode        = UIMainMenu.MENU_MODE.SHOP_MENU;
        this.m_TitleKey        = "MT_SHOP_BOX";
        this.m_UnderMessageKey = "MS_SHOP_BOX";
    }

    // Update is called once per frame
    protected void Update()
    {
        // No mode advances on a frame where BaseUpdate returns false.
        if (!this.BaseUpdate())
            return;

        switch (this.m_Mode) {
        case 0:
            ++this.m_Mode;
            // Back navigation is allowed only when the player holds zero paid points.
            if (ClientData.m_ComPlayerData.total_paid_point != 0)
                this.m_BackEnable = false;
            else
                this.m_BackEnable = true;
            break;
        case 1:
            // Opening waits until every other menu has finished closing.
            if (UIMenuCtrl.m_CloseMenuCount == 0) {
                Open();
                ++this.m_Mode;
            }
            break;
        case 2:
            // Mode 2 runs only after the open animation has finished.
            if (openRequest)
                break;
            menuActive = true;

            // With no paid points the purchase cannot go ahead, so a buy dialog is shown and mode
            // 2000 handles its outcome.
            if (ClientData.m_ComPlayerData.total_paid_point == 0) {
                this.m_dialog = Dialog.Open1B("DLG_UT_NO_QUARTZ", "BTN_BUY", false);
                this.m_Mode = 2000;
                break;
            }

            // The single format placeholder is filled with the literal 5.
            string text = string.Format(GameText.Get("DLG_UT_CONFIRM"), 5);
            this.m_dialog = Dialog.Open2B_Direct(text, "BTN_OK", "BTN_CANCEL", true);
            this.m_Mode = 100;
            break;
        case 100:
            // Stay is the dialog's waiting-for-input state; only after it is reached does mode 101
            // start reading the button.
            if (this.m_dialog.dmode == Dialog.Mode.Stay)
                ++this.m_Mode;
            break;
        case 101:
            // While no button has been pressed, mode 101 stays put and polls again next frame.
            if (this.m_dialog.button == DlgButton.Ok) {
                // The purchase runs as a coroutine; mode 110 polls ComManager.IsEnd rather than
                // waiting here.
                base.StartCoroutine(Singleton<ComManager>.Instance.BuyMaxUnit());
                this.m_Mode = 110;
            }
            else if (this.m_dialog.button == DlgButton.Cancel) {
                // Cancel leaves through MenuBack; mode 2001 closes this menu once the dialog
                // reports Close.
                MainMenu.Instance.MenuBack();
                this.m_Mode = 2001;
            }
            break;
        case 2000:
            // A close request while the buy dialog is up closes the dialog, and mode 2001 then
            // closes the menu.
            if (closeRequest) {
                this.m_dialog.Close();
                ++this.m_Mode;
            } else if ((int)this.m_dialog.dmode == (int)Dialog.Mode.Close) {
                // The buy button closes the dialog; the buyer age is set to the 20-and-above
                // value, the dialog reference is dropped, and control passes to the SHOP_QUARTZ
                // menu, with mode 4005 idling until asked to close.
                MMShopQuartz.m_BuyerAge = ShopQuartz.E_BUYER_AGE.E_BUYER_AGE_20ABOVE;
                this.m_dialog = (Dialog)null;
                MainMenu.Instance.ChangeMenu(UIMainMenu.MENU_MODE.SHOP_QUARTZ, true);
                this.m_Mode = 4005;
                this.ResetButton();
            }
            break;
        case 2001:
            if ((int)this.m_dialog.dmode == (int)Dialog.Mode.Close) {
                this.Close(true);
            }
            break;

        case 110:
            if (ComManager.IsEnd()) {
                switch (ComManager.GetReturnCode()) {
                case CommunicationRTD.PROC_CODE.OK:
                    // max_unit is read only after the call has ended, so the message shows
                    // whatever ClientData holds at that moment.
                    text = string.Format(GameText.Get("DLG_UT_SUCCESS"), ClientData.m_ComPlayerData.max_unit);
                    this.m_dialog = Dialog.Open1B_Direct(text, "BTN_OK", true);
                    this.m_Mode   = 1000;
                    break;
                // Each of the three return-code branches leads to mode 1000: a dedicated dialog
                // for BUY_MAX_FRIEND_LIMIT and a generic error dialog for any other code.
                case CommunicationRTD.PROC_CODE.BUY_MAX_FRIEND_LIMIT:
                    this.m_dialog = Dialog.Open1B("DLG_UT_MAX", "BTN_OK", true);
                    this.m_Mode   = 1000;
                    break;
                default:
                    this.m_dialog = Dialog.Open1B("DLG_ERR_OK_ONLY", "BTN_OK", true);
                    this.m_Mode   = 1000;
                    break;
                }
            }
            break;
        case 1000:
            // Any button on the result dialog returns to the previous menu.
            if (this.m_dialog.button != DlgButton.None) {
                MainMenu.Instance.MenuBack();
                this.m_Mode = 2001;
            }
            break;

        case 4000:
            if (!this.m_dialog.animation.isPlaying && this.m_dialog.dmode == Dialog.Mode.Close) {
                if (this.m_dialog.button == DlgButton.Button1) {
                    MMShopQuartz.m_BuyerAge   = ShopQuartz.E_BUYER_AGE.E_BUYER_AGE_16UNDER;
                    this.m_dialog.UseWall = false;
                    this.m_dialog     = Dialog.Open2B("DLG_MINORITY_PAYMENT", "BTN_HAI", "BTN_IIE", true);
                    this.m_Mode       = 4001;
                    this.ResetButton();
                } else if (this.m_dialog.button == DlgButton.Button2) {
                    MMShopQuartz.m_BuyerAge   = ShopQuartz.E_BUYER_AGE.E_BUYER_AGE_FROM_16_DURING_19;
                    this.m_dialog.UseWall = false;
                    this.m_dialog     = Dialog.Open2B("DLG_MINORITY_PAYMENT", "BTN_HAI", "BTN_IIE", true);
                    this.m_Mode       = 4001;
                    this.ResetButton();
                } else if (this.m_dialog.button == DlgButton.Button3) {
                    MMShopQuartz.m_BuyerAge = ShopQuartz.E_BUYER_AGE.E_BUYER_AGE_20ABOVE;
                    this.m_dialog       = (Dialog)null;
                    MainMenu.Instance.ChangeMenu(UIMainMenu.MENU_MODE.SHOP_QUARTZ, true);
                    this.m_Mode         = 4005;
                    this.ResetButton();
                } else {
                    if (MainMenu.Instance.m_BackQuest)
                        MainMenu.m_BackMode = UIMainMenu.MENU_MODE.SELECT_QUEST;
                    MainMenu.Instance.MenuBack();
                    this.m_Mode = 4005;
                }
            } else if (closeRequest) {
                this.m_dialog.Close();
                this.Close(true);
            } else if (Input.GetKey(KeyCode.Escape) && Input.touchCount == 0) {
                this.m_dialog.CloseRequest();
                this.m_Mode = 4010;
            }
            break;
        case 4001:
            if ((int)this.m_dialog.dmode == (int)Dialog.Mode.Close) {
                if (this.m_dialog.button == DlgButton.Ok) {
                    this.m_dialog   = (Dialog)null;
                    MainMenu.Instance.ChangeMenu(UIMainMenu.MENU_MODE.SHOP_QUARTZ, true);
                    this.m_Mode = 4005;
                } else {
                    if (MainMenu.Instance.m_BackQuest)
                        MainMenu.m_BackMode = UIMainMenu.MENU_MODE.SELECT_QUEST;
                    MainMenu.Instance.MenuBack();
                    this.m_Mode = 4005;
                }
            }
            break;
        case 4005:
            // Mode 4005 does nothing until the menu manager requests a close.
            if (closeRequest)
                this.Close(true);
            break;
        case 4010:
            if (this.m_dialog.dmode == Dialog.Mode.Close) {
                this.m_dialog = Dialog.Open1B("DLG_UT_NO_QUARTZ", "BTN_BUY", false);
                this.m_Mode   = 2000;
            }
            break;
        }
    }
}
