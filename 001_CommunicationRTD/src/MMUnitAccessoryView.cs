/*
 * Runs the accessory list screen as a per-frame state machine in Update, keyed on the inherited
 * m_Mode. It first makes sure unit data and icons are current, then builds one page of accessory
 * panels from ClientData.m_PlayerAcceSort and waits for taps. A selected accessory opens a detail
 * dialog whose buttons lead to converting it into a unit or selling it, with an extra removal
 * confirmation when it is equipped. Each path sends a server request and, once that request ends,
 * removes the accessory from ClientData and rebuilds the list, or leaves the menu when none
 * remain. Page and group are kept in the static UIMenuCtrl.m_UnitListPage and m_UnitListGroup, so
 * a later visit can resume on the same page.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using MasterDataRTD;

public class MMUnitAccessoryView : UIMenuCtrl
{
    /// <summary>
    /// Drag panel, grid and template button are fetched again from m_AccessoryList's active list
    /// each time SetAccessoryList runs. m_OriginalButton is reused as the first panel of a page and
    /// cloned for every other one, which is why ResetList destroys every panel except it.
    /// </summary>
    private UIDraggablePanel m_DragPanel;
    private UIGrid m_Grid;
    private Transform m_OriginalButton;

    public UILabel m_LabelAccessoryName;
    public UILabel m_LabelAccessoryDetail;

    public UILabel m_InfoBar_accessoryNum;		//情報バー：現在アクセサリ所持数／最大数

    /// <summary>
    /// Set by SetSelectAcce and null when nothing is chosen. Modes 101 through 430 read its data
    /// without checking for null, so it has to stay set while a convert or sell flow runs.
    /// </summary>
    public AccessoryPanel m_SelectAccessoryPanel;	// Select Accessory Panel
    /// <summary>
    /// Panels of the current page in display order; index 0 is always the panel inside
    /// m_OriginalButton.
    /// </summary>
    private List<AccessoryPanel> m_List;
    /// <summary>
    /// Read only in mode 100, where it opens the detail dialog for the selection or is simply
    /// cleared if nothing is selected. ClickConvert ignores further presses while it is set.
    /// </summary>
    private bool m_bClickConvert;			// Set once when the Select button is pushed

    public MMUnitList m_AccessoryList;

    /// <summary>
    /// Zero-based page index, copied into UIMenuCtrl.m_UnitListPage whenever it changes so a later
    /// visit can resume on it.
    /// </summary>
    private int m_NowPage;

    public Dialog_AcceDetail m_DetailDialog;
    public Dialog_AcceConvAcceToUnit m_ConvDialog;
    /// <summary>
    /// Button chosen in the detail dialog. It is kept after that dialog closes because mode 200
    /// needs it after the removal confirmation to decide between converting and selling.
    /// </summary>
    public DlgButton m_DetailDialogRet;

    public Dialog m_Dialog;

    /// <summary>
    /// Points returned by the sale request, taken from ComManager.m_RecoverPoint and shown in mode
    /// 420 when above zero.
    /// </summary>
    private int m_RecAp;

    /// <summary>
    /// Subtracted from the list's scroll area right after the area is reset to its original height,
    /// so repeated rebuilds do not shrink it further.
    /// </summary>
    public float m_ShortenScrollAreaHeight;

    /// <summary>
    /// Position on the current page of the panel to select when the list is built. SetSelectAcce
    /// refreshes it from the panel's m_PanelCounter, so a rebuild after a sale or conversion
    /// reselects the same slot, clamped to the last item.
    /// </summary>
    public int m_CursorSetNum;

    /// <summary>
    /// Mode resumed once the master data redownload in mode 30000 finishes; set to 301 so the
    /// conversion request is sent again.
    /// </summary>
    private int m_ReturnModeAfterRedownloadMDB;

    // ===========================================================================
    // ==============================   Start   ==================================
    // ===========================================================================

    /// <summary>
    /// Start()
    /// </summary>
    protected override void Start()
    {
        base.Start();

        ClientData.m_DiffUnitFavorite.Clear();
    }

    /// <summary>
    /// Called on each entry to the menu: it sets this menu's identity, back target and text keys,
    /// and destroys the cloned panels from the previous visit. It also clears the cursor and
    /// selection, hides both dialogs and detaches the paging callbacks, so the page buttons do
    /// nothing until mode 3 registers them again.
    /// </summary>
    public override void Reset()
    {
        base.Reset();

        m_MyMode = UIMainMenu.MENU_MODE.UNIT_ACCESSORY_VIEW;
        m_BackMode = UIMainMenu.MENU_MODE.UNIT_ACCESSORY_MENU;
        m_TitleKey = "MT_ACCESSORY_VIEW";
        m_UnderMessageKey = "MS_ACCESSORY_VIEW";
        m_HelpKey = "MH_ACCESSORY_VIEW";

        m_bClickConvert = false;

        ResetList();

        m_AccessoryList.SetCursorTarget( null, false );

        m_SelectAccessoryPanel = null;

        m_DetailDialog.Disable();
        m_ConvDialog.Disable();

        m_AccessoryList.SetPagingCallback( null, null, null, false );

        m_CursorSetNum = 0;

    }

    // ===========================================================================
    // ==============================   Update   =================================
    // ===========================================================================

    /// <summary>
    /// Update()
    /// </summary>
    protected void Update()
    {
        // When BaseUpdate returns false, the whole state machine is skipped for this frame.
        if( !BaseUpdate() ) return;

        switch( m_Mode )
        {
            // Waits while a close is still counting down. If the cached units are stale, it starts
            // GetUnits and parks in mode 50, which comes back to mode 1 once the request ends.
            case 0:
                if( m_CloseMenuCount > 0 ) break;
                // Acquire the latest unit information
                if( ClientData.IsNewestUnits() )
                {
                    m_Mode++;
                }
                else
                {
                    StartCoroutine( Singleton<ComManager>.Instance.GetUnits() );
                    m_Mode = 50;
                }
                break;

            // Queues accessory icons and unit icons for the player's accessories; mode 2 polls
            // until the queue has finished loading.
            case 1:
				// Accessory Icon DL
                Singleton<IconAssetBundleManager>.Instance.SetRequestAcceIconByPlayerAcces();

                Singleton<IconAssetBundleManager>.Instance.SetRequestUnitIconByPlayerAcces();
                m_Mode++;
                break;

            case 2:
                // Waiting for image download
                if( Singleton<IconAssetBundleManager>.Instance.IsLoading() == false )
                {
                    // The list is built and the menu opened only after every requested icon has
                    // loaded.
                    SetAccessoryList();

                    Open();

                    MainMenu.Instance.SetActiveSort(false);

                    // Cleared after the first build, so later rebuilds start on the first panel
                    // unless a tap moves the cursor.
                    m_CursorSetNum = 0;
                    m_Mode++;
                }
                break;

            case 3:
                // Wait for menu to open
                if( openRequest == false )
                {
                    m_Mode = 100;
                    menuActive = true;
                    m_bClickConvert = false;

                    // Page buttons are wired only once the menu has finished opening, and only
                    // when the list is paged; the named methods are invoked on this GameObject.
                    if( m_AccessoryList.GetUsePaging() )
                    {
                        m_AccessoryList.SetPagingCallback( this.gameObject, "ClickBackPage", "ClickNextPage", true );
                    }

                }
                break;

            // Idle state. Only one branch runs per frame, in this order: a running list animation,
            // a pending Select press, a tap, then a close request.
            case 100:
                // Waiting for force end in animation.
                if( m_AccessoryList.NowAnimation() )
                {
                    m_Mode = 1000;
                }
                else if( m_bClickConvert )
                {
                    // Accessory of Select is nil
                    if( m_SelectAccessoryPanel == null )
                    {
                        m_bClickConvert = false;
                        break;
                    }
					
                    m_DetailDialog.Open( m_SelectAccessoryPanel.data );
                    m_Mode++;
                    m_bClickConvert = false;
                }
                else if( isClick )
                {
                    // A tap on something without an AccessoryPanel changes nothing except
                    // resetting the buttons.
                    AccessoryPanel ap = lastHitGO.GetComponent<AccessoryPanel>();
                    if( ap != null )
                    {
                        SetSelectAcce( ap );
                        Singleton<SoundManager>.Instance.PlaySE( SoundManager.SEID.SEIDButtonOK );
                    }

                    ResetButton();
                }
                else if( closeRequest )
                {
                    Close( true );
                }
                break;

            case 101:
                // Wait to choose a detail dialog end
                if( m_DetailDialog.m_isClose && !m_DetailDialog.animation.isPlaying )
                {
                    // Detail of Accessory is closing
                    m_DetailDialogRet = m_DetailDialog.m_ClickButton;
                    m_DetailDialog.Disable();

                    // Equipped
                    if( m_SelectAccessoryPanel.data.IsEquip() )
                    {
                        if( m_DetailDialogRet == DlgButton.Button1 || m_DetailDialogRet == DlgButton.Button2 )
						{
							UnitData unit = ClientData.GetUnitData(m_SelectAccessoryPanel.data.equip_instance_id);
							if (unit != null)
							{
								string message = string.Format (GameText.Get ("ACCE_EQUIP_REMOVE_01"), unit.master.name, unit.level.ToString ());
								string textConfirm = string.Empty;
								if (m_DetailDialogRet == DlgButton.Button1)
								{
									textConfirm = GameText.Get ("ACCE_LIST_REMOVE_02_CONV");		// Can I remove the accessory and make it into an allied character? 
								}
								else
								{
									textConfirm = GameText.Get ("ACCE_LIST_REMOVE_02_SELL");	// Do you want to take off the accessory and then sell it?
								}

								string textOk = GameText.Get ("BTN_OK");	// OK
								string textCancel = GameText.Get ("BTN_CANCEL");	// Cancel
								Singleton<ResidentManager>.Instance.m_UIRemoveDialog.Open (unit, message, textConfirm, textOk, textCancel);
								m_Mode = 200;
							}
							ResetButton();
							break;
						}
                    }
					
					// Not Equipped
                    if( m_DetailDialogRet == DlgButton.Button1 )
                    {
                        // Convert accessory to ally
                        m_ConvDialog.Open( m_SelectAccessoryPanel.data );
                        m_Mode = 300;
                    }
                    else if( m_DetailDialogRet == DlgButton.Button2 )
                    {
                        // Confirm accessory sale
                        string text = string.Format( GameText.Get( "DLG_ACCE_LIST_SELL_CHECK" ), Util.GetCommnaFormatString( m_SelectAccessoryPanel.data.GetSalePrice() ) );
                        m_Dialog = Dialog.Open2B_Direct( text, "BTN_OK", "BTN_CANCEL", false );
                        ResidentManager.SetDialogCollider( true );
                        m_Mode = 400;
                    }
                    else
                    {
                        m_Mode = 100;
                    }

                    ResetButton();
                }
                break;

            // When the player confirms conversion, the unit limit is checked against one extra
            // unit. If it would be exceeded, a notice is shown and mode 340 reopens the detail
            // dialog.
            case 300:
                // Wait to choose a converter dialog end
                if( m_ConvDialog.m_isClose && !m_ConvDialog.animation.isPlaying )
                {
                    m_ConvDialog.Disable();

                    if( m_ConvDialog.m_isConvert )
                    {
                        // Unit count would exceed the limit
                        if( MMUnitOver.CheckUnitLimit( 1 ) )
                        {
                            m_Dialog = Dialog.Open1B( "DLG_ACCE_LIST_CONV_OVER", "BTN_OK", true );
                            m_Dialog.UseWall = false;
                            m_Mode = 340;
                        }
                        else
                        {
                            // The dialog collider switched on here is switched off again only when
                            // the flow returns to the list, in modes 320, 400 and 430.
                            ResidentManager.SetDialogCollider( true );
                            m_Mode++;
                        }
                    }
                    else
                    {
                        ResetButton();
                        m_Mode = 100;
                    }
                }
                break;

            // Sends the conversion request once per entry. Mode 30000 can come back here to resend
            // it after master data is reloaded.
            case 301:
                // Convert Communication
                StartCoroutine( Singleton<ComManager>.Instance.ConvertAccessoryToUnit( m_SelectAccessoryPanel.data.instance_id ) );
                m_Mode = 310;
                break;

            case 50:
                // End acquisition unit information
                if( ComManager.IsEnd() )
                {
                    m_Mode = 1;
                }
                break;

            case 200:
                // Wait for equipment release dialog close to close
                if( Singleton<ResidentManager>.Instance.m_UIRemoveDialog.IsCloseFinish() )
                {
                    Singleton<ResidentManager>.Instance.m_UIRemoveDialog.Disable();

                    if( Singleton<ResidentManager>.Instance.m_UIRemoveDialog.m_SelectButton == DlgButton.Ok )
                    {
                        if( m_DetailDialogRet == DlgButton.Button1 )
                        {
                            // Convert accessory to ally
                            m_ConvDialog.Open( m_SelectAccessoryPanel.data );
                            m_Mode = 300;
                            break;
                        }
                        else if( m_DetailDialogRet == DlgButton.Button2 )
                        {
                            // Confirm accessory sale
                            string text = string.Format( GameText.Get( "DLG_ACCE_LIST_SELL_CHECK" ), Util.GetCommnaFormatString( m_SelectAccessoryPanel.data.GetSalePrice() ) );
                            m_Dialog = Dialog.Open2B_Direct( text, "BTN_OK", "BTN_CANCEL", false );
                            ResidentManager.SetDialogCollider( true );
                            m_Mode = 400;
                            break;
                        }
                    }
                    m_Mode = 100;
                }
                break;

            case 310:
                // Wait for the communication is complete
                if( ComManager.IsEnd() )
                {
                    // A RESTART result starts a master data redownload and, once it finishes,
                    // retries the conversion through mode 301 instead of showing a result.
                    if( ComManager.m_LastError == CommunicationRTD.PROC_CODE.RESTART )
                    {
                        MMCommons.StartRedownloadMasterDB( this );
                        m_ReturnModeAfterRedownloadMDB = 301;
                        m_Mode = 30000;
                    }
                    else
                    {
                        // The result text uses the accessory's master name, or the empty-slot text
                        // when the accessory has no master record, along with the new unit's name
                        // and category.
                        UnitMaster unit = ClientData.GetUnitMasterRecord( m_SelectAccessoryPanel.data.unit_id );
                        string text = "";
                        if( m_SelectAccessoryPanel.data.master != null )
                        {
                            text = string.Format( GameText.Get( "DLG_ACCE_LIST_CONV" ),
                                                        m_SelectAccessoryPanel.data.master.name, unit.name, unit.category );
                        }
                        else
                        {
                            text = string.Format( GameText.Get( "DLG_ACCE_LIST_CONV" ),
                                                        GameText.Get( "ACCE_EQUIP_NONE_SLOT_NAME" ), unit.name, unit.category );
                        }
                        m_Dialog = Dialog.Open1B_Direct( text, "BTN_OK", true );
                        m_Dialog.UseWall = false;
                        m_Mode = 320;
                    }
                }
                break;

            case 320:
                // Wait for the close completion of Converter Dialog
                if( m_Dialog == null || m_Dialog.dmode == Dialog.DMODE.DMODE_NONE )
                {
                    // The converted accessory is removed from ClientData only after the result
                    // dialog closes. The list is then rebuilt, or the screen leaves when none
                    // remain.
                    AccessoryData[] accData = new AccessoryData[1];
                    accData[0] = m_SelectAccessoryPanel.data;
                    ClientData.DeleteAccessories( accData );

                    if( ClientData.m_PlayerAcceSort.Count <= 0 )
                    {
                        // With no accessories left, the template panel is hidden and the cursor
                        // detached before the notice is shown; mode 330 then leaves the menu.
                        ResetList();

                        // Disable the original button
                        m_OriginalButton.gameObject.SetActive( false );

                        m_AccessoryList.SetCursorTarget( null, false );

                        // No accessories left
                        m_Dialog = Dialog.Open1B( "DLG_ACCE_MENU_DONT_HAVE", "BTN_OK", false );
                        m_Mode = 330;
                    }
                    else
                    {
                        ResidentManager.SetDialogCollider( false );
                        SetAcceListSellAfter();

                        m_bClickConvert = false;

                        ResetButton();
                        m_Mode = 500;
                    }
                }
                break;

            case 330:
                // Return to the previous menu when no accessories remain
                if( m_Dialog == null || m_Dialog.dmode == Dialog.DMODE.DMODE_NONE )
                {
                    // Goes back to the previous menu once the notice closes; a close request is
                    // still honoured while the notice is open.
                    MainMenu.Instance.ChangeMenu( UIMainMenu.MENU_MODE.BACK, true );
                }

                if( closeRequest )
                {
                    Close( true );
                }
                break;


            case 340:
                // After the limit notice closes, the detail dialog is reopened and mode 101 waits
                // on it again.
                if( m_Dialog.dmode == Dialog.DMODE.DMODE_NONE )
                {
                    // Unit limit reached: reopen the detail dialog
                    m_DetailDialog.Open( m_SelectAccessoryPanel.data );
                    m_Mode = 101;
                }
                break;

            case 400:
                // Wait for the sale confirmation dialog to close
                if( m_Dialog.dmode == Dialog.DMODE.DMODE_NONE )
                {
                    // Only OK sends the sale request, which takes an array containing this one
                    // accessory's instance id; any other answer returns to the list.
                    if( m_Dialog.button == DlgButton.Ok )
                    {
                        // Sale communication
                        ulong[] instanceIds = new ulong[1];
                        instanceIds[0] = m_SelectAccessoryPanel.data.instance_id;
                        StartCoroutine( Singleton<ComManager>.Instance.SaleUnit( instanceIds ) );
                        m_Mode = 410;

                        ResetButton();
                    }
                    else
                    {
                        ResidentManager.SetDialogCollider( false );

                        ResetButton();
                        m_Mode = 100;
                    }
                }
                break;

            case 410:
                // Wait for the sale communication to end
                if( ComManager.IsEnd() )
                {
                    // The sale price is added to the local money, and the total is capped. For
                    // example, 9,999,500 plus 800 gives 10,000,300, which is stored as 9,999,999.
                    int gold = m_SelectAccessoryPanel.data.GetSalePrice();
                    ClientData.m_ComPlayerData.game_money += gold;
                    if( ClientData.m_ComPlayerData.game_money > 9999999 )
                    {
                        ClientData.m_ComPlayerData.game_money = 9999999;
                    }

                    // Get Recovery Point when was deleted (in some cases this is greater than 1)
                    m_RecAp = ComManager.m_RecoverPoint;
                    // Cleared after reading so the next sale does not report the same points
                    // again.
                    ComManager.m_RecoverPoint = 0;

                    // Remove the accessory from the list
                    AccessoryData[] accData = new AccessoryData[1];
                    accData[0] = m_SelectAccessoryPanel.data;
                    ClientData.DeleteAccessories( accData );

                    // Refreshes the player info display after the money change.
                    MainMenu.Instance.DisplayPlayerInfo();

                    // Show recovered points if any
                    if( m_RecAp > 0 )
                    {
                        m_Mode = 420;
                        m_Dialog = Dialog.Open1B_Direct( string.Format( GameText.Get( "DLG_SELL_RECOVER_AP" ), m_RecAp ), "BTN_OK", false );
                    }
                    else
                    {
                        m_Mode = 430;
                    }
                }
                break;

            case 420:
                // Wait for the recovery dialog to close
                if( m_Dialog == null || m_Dialog.dmode == Dialog.DMODE.DMODE_NONE )
                {
                    m_Dialog = null;
                    m_Mode = 430;
                }
                break;

            case 430:
                // Show a message when no accessories remain
                if( ClientData.m_PlayerAcceSort.Count <= 0 )
                {
                    ResetList();

                    // Disable the original button
                    m_OriginalButton.gameObject.SetActive( false );

                    m_AccessoryList.SetCursorTarget( null, false );

                    // No accessories left
                    m_Dialog = Dialog.Open1B( "DLG_ACCE_MENU_DONT_HAVE", "BTN_OK", false );
                    m_Mode = 330;
                }
                else
                {
                    ResidentManager.SetDialogCollider( false );
                    SetAcceListSellAfter();

                    // Rebuild the list
                    ResetButton();
                    m_Mode = 500;
                }

                break;

            case 500:
                // Release the drag panel and return to the list
                m_DragPanel.Press(false);
                ResetButton();
                m_Mode = 100;
                break;

            case 1000:
                // Wait for the list animation to end
                if( m_AccessoryList.NowAnimation() == false )
                {
                    m_Mode = 100;
                    ResetButton();
                }

                if( closeRequest )
                {
                    Close( true );
                }
                break;
				
		case 30000:
			// Wait for Redownload Master Data to end
			if (MMCommons.IsRunningPostProcess_GetMasterHashCheck() == false)
			{
				m_Mode = m_ReturnModeAfterRedownloadMDB;
			}
			break;
        }
    }

    // ===========================================================================

    private void ResetList()
    {
        // Destroys every cloned panel but keeps the template, then clears the list and calls
        // Util.GcCollect. Unity's Destroy takes effect only at the end of the frame, so
        // unparenting the clone removes it from the grid's children right away.
        if( m_List != null && m_List.Count > 0 )
        {
            for( int i = 0; i < m_List.Count; ++i )
            {
                if( m_OriginalButton != m_List[i].transform )
                {
                    GameObject.Destroy( m_List[i].transform.gameObject );
                    m_List[i].transform.parent = null;
                }
            }

            m_List.Clear();

            Util.GcCollect();
        }
    }

    /// <summary>Setting the currently selected accessories</summary>
    private void SetSelectAcce( AccessoryPanel ap )
    {
        // Moves the cursor to the panel, stores it and fills the name and detail labels; an
        // accessory without a master record shows the empty-slot text in both. A null panel clears
        // the selection and shows a hint text instead. In the non-null case the panel's
        // m_PanelCounter becomes the cursor position.
        if( ap != null )
        {
            // Move the cursor to the selected panel
            m_AccessoryList.SetCursorTarget( ap.icon.transform, true );
            m_SelectAccessoryPanel = ap;

            if( m_SelectAccessoryPanel != null )
            {
                if( m_SelectAccessoryPanel.data.master != null )
                {
                    m_LabelAccessoryName.text = m_SelectAccessoryPanel.data.master.name;
                    m_LabelAccessoryDetail.text = m_SelectAccessoryPanel.data.master.detail;
                    m_CursorSetNum = m_SelectAccessoryPanel.m_PanelCounter;
                }
                else
                {
                    m_LabelAccessoryName.text = GameText.Get( "ACCE_EQUIP_NONE_SLOT_NAME" );
                    m_LabelAccessoryDetail.text = GameText.Get( "ACCE_EQUIP_NONE_SLOT_NAME" );
                    m_CursorSetNum = m_SelectAccessoryPanel.m_PanelCounter;
                }
            }
        }
        else
        {
            m_SelectAccessoryPanel = null;
            m_LabelAccessoryName.text = string.Empty;
            m_LabelAccessoryDetail.text = GameText.Get( "ACCE_NOT_CONV_UNIT_INFO" );
        }
    }

    /// <summary>Creating accessory list</summary>
    private void SetAccessoryList()
    {
        // Page count rounds up. With a page size of 20, for example, 45 accessories give 45/20 = 2
        // with remainder 5, so 3 pages.
        int page_num = ( ClientData.m_PlayerAcceSort.Count / GlobalDefines.UnitList_UsePagingCount );
        if( ClientData.m_PlayerAcceSort.Count % GlobalDefines.UnitList_UsePagingCount != 0 ) ++page_num;

        m_AccessoryList.UseOriginalButton( MMUnitList.USE_ORIGINAL_BUTTON.ORIGINAL_BUTTON_ACCE );

        m_AccessoryList.ResetScrollAreaHeight();        // The display area of the list will go back to the original
        if( ClientData.m_PlayerAcceSort.Count > GlobalDefines.UnitList_UsePagingCount )
        {
            m_AccessoryList.UsePagingList( true );
        }
        else
        {
            m_AccessoryList.UsePagingList( false );
            m_NowPage = 0;
        }

        m_SubMenuCtrl.SetActive( true );
        m_AccessoryList.ChangeScrollAreaHeight( -m_ShortenScrollAreaHeight );   // Scroll display area of the list is shortened
        m_DragPanel = m_AccessoryList.GetActiveDraggablePanel();                // Get the active drag panel
        m_Grid = m_AccessoryList.GetActiveGrid();
        m_OriginalButton = m_AccessoryList.GetActiveOriginalButton();

        // Coming from a different list group starts on page 0 at the first panel with the scroll
        // reset; returning from this group resumes the stored page.
        if( UIMenuCtrl.m_UnitListGroup != UIMenuCtrl.ULGroup.ACCE_VIEW )
        {
            //  Last is not this list
            m_DragPanel.ResetPosition();
            m_AccessoryList.SetDraggablePanelPosAndRange();

            m_CursorSetNum = 0;
            m_NowPage = 0;
        }
        else
        {
            if( UIMenuCtrl.m_UnitListPage != m_NowPage )
            {
                m_NowPage = UIMenuCtrl.m_UnitListPage;
            }
        }

        // Pulls the page back when it no longer exists. With 20 per page, 41 items give 3 pages;
        // selling one while on page index 2 leaves 40 items and 2 pages, so the page becomes 1 and
        // the cursor 0.
        if( m_NowPage >= page_num )
        {
            // Out of range
            m_NowPage = page_num - 1;
            m_CursorSetNum = 0;
            m_DragPanel.ResetPosition();
            m_AccessoryList.SetDraggablePanelPosAndRange();
        }
        // The page label is one-based, while m_NowPage is zero-based.
        m_AccessoryList.SetPageNumber( m_NowPage + 1, page_num );

        UIMenuCtrl.m_UnitListPage = m_NowPage;

        // Sorting happens before the page slice below is read by index.
        ClientData.SortAccessory();

        if( m_List != null )
        {
            m_List.Clear();
        }
        else
        {
            m_List = new List<AccessoryPanel>( GlobalDefines.UnitList_UsePagingCount );
        }

        Transform panel = null;
        AccessoryPanel ap = null;

        // Index range of this page in the sorted collection; the loop stops early at the end of
        // the collection.
        int min = m_NowPage * GlobalDefines.UnitList_UsePagingCount;
        int max = min + GlobalDefines.UnitList_UsePagingCount;

        int panelCnt = 0;		// Counter in pages

        // Keeps the cursor on an existing item. For example, with min 20, 25 items and cursor 7,
        // 27 exceeds 24, so the cursor becomes 4, the last panel.
        if( min + m_CursorSetNum > ClientData.m_PlayerAcceSort.Count - 1 )
        {
            m_CursorSetNum = ( ClientData.m_PlayerAcceSort.Count - 1 ) - min;
        }

        for( int i = min; i < max; ++i )
        {
            if( i >= ClientData.m_PlayerAcceSort.Count )
            {
                break;
            }

            if( m_List.Count == 0 )
            {
                panel = m_OriginalButton;
            }
            else
            {
                panel = (Transform)Transform.Instantiate( m_OriginalButton, Vector3.zero, Quaternion.identity );
                panel.parent = m_OriginalButton.parent;
                panel.localPosition = Vector3.zero;
                panel.localScale = Vector3.one;
            }

            ap = panel.GetComponentInChildren<AccessoryPanel>();
            PanelInfoUpdate( ap, ClientData.m_PlayerAcceSort[i], m_List.Count );
            ap.ReadyButton( panelCnt, "Acce", this.gameObject, "AcceLong", this.gameObject );
            ++panelCnt;

            // Zero-padded names such as 002 and 010 keep name order equal to index order.
            panel.name = string.Format( "{0:000}", m_List.Count );      // Sorting

            if( m_List.Count == m_CursorSetNum )
            {
                SetSelectAcce( ap );
            }

            m_List.Add( ap );
        }

        // Reset the drag panel when switching from another list
        if( UIMenuCtrl.m_UnitListGroup != UIMenuCtrl.ULGroup.ACCE_VIEW )
        {
            m_DragPanel.ResetPosition();
            m_AccessoryList.SetDraggablePanelPosAndRange();

            UIMenuCtrl.m_UnitListGroup = UIMenuCtrl.ULGroup.ACCE_VIEW;
        }

        // Asks the grid to lay out the added panels again.
        m_Grid.repositionNow = true;

		// Display Accessory Count
        m_InfoBar_accessoryNum.text = "" + ClientData.m_PlayerAcceSort.Count + "/" + ClientData.m_ComPlayerData.max_accessory;
    }

    /// <summary>Creating accessory list - page transition</summary>
    private void SetAccessoryPageList()
    {
        ResetList();

        m_DragPanel.ResetPosition();

        if( m_List != null )
        {
            m_List.Clear();
        }
        else
        {
            m_List = new List<AccessoryPanel>( GlobalDefines.UnitList_UsePagingCount );
        }

        Transform panel = null;
        AccessoryPanel ap = null;

        int min = m_NowPage * GlobalDefines.UnitList_UsePagingCount;
        int max = min + GlobalDefines.UnitList_UsePagingCount;

        int panelCnt = 0;		// Counter in pages

        for( int i = min; i < max; ++i )
        {
            if( i >= ClientData.m_PlayerAcceSort.Count )
            {
                break;
            }

            if( m_List.Count == 0 )
            {
                panel = m_OriginalButton;
            }
            else
            {
                panel = (Transform)Transform.Instantiate( m_OriginalButton, Vector3.zero, Quaternion.identity );
                panel.parent = m_OriginalButton.parent;
                panel.localPosition = Vector3.zero;
                panel.localScale = Vector3.one;
            }

            ap = panel.GetComponentInChildren<AccessoryPanel>();
            PanelInfoUpdate( ap, ClientData.m_PlayerAcceSort[i], m_List.Count );
            ap.ReadyButton( panelCnt, "Acce", this.gameObject, "AcceLong", this.gameObject );
            ++panelCnt;

            panel.name = string.Format( "{0:000}", m_List.Count );      // Sorting

            if( m_List.Count == 0 )
            {
                SetSelectAcce( ap );
            }

            m_List.Add( ap );
        }

        m_Grid.repositionNow = true;

        // Recomputes the drag panel's position and range after the new page's panels are laid out.
        m_AccessoryList.SetDraggablePanelPosAndRange();
    }

    /// <summary>Create a list of accessories - sale after</summary>
    private void SetAcceListSellAfter()
    {
        // Sorting, clearing the old panels and rebuilding the current page run in that order, then
        // the paging callbacks are wired or removed to match whether the new count still needs
        // pages.
        ClientData.SortAccessory();

        ResetList();

        SetAccessoryList();

        if( m_AccessoryList.GetUsePaging() )
        {
            m_AccessoryList.SetPagingCallback( this.gameObject, "ClickBackPage", "ClickNextPage", true );
        }
        else
        {
            m_AccessoryList.SetPagingCallback( null, null, null, false );
        }
    }

    /// <summary>Create a list of accessories - Reset</summary>
    private void ResetAccessoryList()
    {
        // Re-runs PanelInfoUpdate over the page's slice and selects m_List[0] on the first
        // non-null entry, without creating or destroying panels.
        int min = m_NowPage * GlobalDefines.UnitList_UsePagingCount;
        int max = min + GlobalDefines.UnitList_UsePagingCount;
        int panelCnt = 0;

        for( int i = min; i < max; ++i )
        {
            if( i >= ClientData.m_PlayerAcceSort.Count )
            {
                break;
            }

            if( ClientData.m_PlayerAcceSort[i] != null )
            {
                PanelInfoUpdate( m_List[i], ClientData.m_PlayerAcceSort[i], panelCnt );
                if( panelCnt == 0 )
                {
                    SetSelectAcce( m_List[panelCnt] );
                }
                ++panelCnt;
            }
        }
    }

    /// <summary>Panel details</summary>
    public void PanelInfoUpdate( AccessoryPanel panel, AccessoryData data, int counter )
    {
        // The accessory's equipped state is passed as both of Setup's third and fourth arguments,
        // and counter as the panel's position on the page.
        bool usebutton = data.IsEquip();
        panel.Setup( data, false, usebutton, usebutton, counter );
    }

    // ===========================================================================

    public void ClickConvert()
    {
        // Public handler for the Select button. Presses are ignored while a page animation runs or
        // an earlier press is pending, and mode 100 consumes the flag.
        if( !m_bClickConvert && !m_AccessoryList.isPagingAnime() )
        {
            m_bClickConvert = true;
            Singleton<SoundManager>.Instance.PlaySE( SoundManager.SEID.SEIDButtonOK );
        }
    }

    private void ClickBackPage()
    {
        // Steps back one page and wraps around: from page index 0 with 3 pages it goes to index 2.
        // The list is then rebuilt.
        int page_num = ( ClientData.m_PlayerAcceSort.Count / GlobalDefines.AccessoryList_UsePagingCount );
        if( ClientData.m_PlayerAcceSort.Count % GlobalDefines.AccessoryList_UsePagingCount != 0 ) ++page_num;

        m_NowPage--;
        if( m_NowPage < 0 ) m_NowPage = page_num - 1;

        m_AccessoryList.SetPageNumber( m_NowPage + 1, page_num );
        UIMenuCtrl.m_UnitListPage = m_NowPage;
        SetAccessoryPageList();
    }

    private void ClickNextPage()
    {
        // Steps forward one page and wraps around: from the last index of 3 pages (2) it returns
        // to 0. The stored page is then updated and the list rebuilt.
        int page_num = ( ClientData.m_PlayerAcceSort.Count / GlobalDefines.AccessoryList_UsePagingCount );
        if( ClientData.m_PlayerAcceSort.Count % GlobalDefines.AccessoryList_UsePagingCount != 0 ) ++page_num;

        m_NowPage++;
        if( m_NowPage >= page_num ) m_NowPage = 0;

        m_AccessoryList.SetPageNumber( m_NowPage + 1, page_num );
        UIMenuCtrl.m_UnitListPage = m_NowPage;
        SetAccessoryPageList();
    }
}
