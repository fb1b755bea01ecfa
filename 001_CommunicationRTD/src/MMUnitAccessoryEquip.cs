/*
 * Runs the accessory equip screen for one unit, which SetUnitData stores in a static field before
 * the screen updates. Update is a state machine keyed on m_Mode: it waits for menus to close,
 * fetches units from the server when the cache is stale, builds one page of accessory panels,
 * opens the menu, and then idles in mode 100. Button handlers only set flags, and Update reads
 * them in mode 100. For an equip or unequip, Update starts a ComManager coroutine and waits in a
 * later mode for ComManager.IsEnd before changing the local data and refreshing the panels. The
 * paging callbacks change m_NowPage and rebuild the page by cloning a template button.
 */
using UnityEngine;

// オリジナルプレイヤ：アクセサリーつけはずし
public class MMUnitAccessoryEquip : UIMenuCtrl
{
	/// <summary>
	/// SetAccessoryList fetches these three from m_AccessoryList, and SetAccessoryPageList uses
	/// them without fetching them again, so a page rebuild needs a full list build first.
	/// </summary>
	private UIDraggablePanel m_DragPanel;
    private UIGrid           m_Grid;
    /// <summary>
    /// Template panel. The first entry of each page reuses it and the other entries are cloned from
    /// it, so the clean-up loops skip it when they destroy panels.
    /// </summary>
    private Transform        m_OriginalButton;
    
    public UILabel m_LabelAccessoryName;
    public UILabel m_LabelAccessoryDetail;
    public UILabel m_LabelNowEquip;
    public UILabel m_LabelMaxEquip;
    public AccessoryPanel m_SelectAccessoryPanel;

	/// <summary>
	/// Panels on the current page, in display order. Each panel's m_PanelCounter is its index here
	/// when it was built.
	/// </summary>
	private System.Collections.Generic.List<AccessoryPanel> m_List;
    /// <summary>
    /// Set by ClickEquip and ClickConfirm and cleared when mode 100 reads them. Each handler
    /// refuses to run while either flag is already set.
    /// </summary>
    private bool m_bClickEquip;
    private bool m_bClickConfirm;
    public GameObject m_ConvButton;
    public UILabel m_LabelConvButton;
    /// <summary>
    /// Static, so it is set before the screen runs. Equip checks, panel states and server requests
    /// all compare against its instance_id.
    /// </summary>
    public static MasterDataRTD.UnitData m_EquipUnitData;
    public Dialog m_Dialog;

    public MMUnitList m_AccessoryList;
    /// <summary>
    /// Zero-based page index. The page number shown to the player is m_NowPage + 1.
    /// </summary>
    private int m_NowPage;
    public float m_ShortenScrollAreaHeight;    // リストのScrollArea領域高さを指定分だけ短くする

    public UILabel  m_InfoBar_accessoryNum;    // 右上の所持数表記

    public static void SetUnitData( MasterDataRTD.UnitData unit )
    {
        m_EquipUnitData = unit;
    }

    /// <summary>
    /// Refreshes the unit's accessory master and counts the non-null entries in its accessories
    /// array. For example, three filled slots show "3". The maximum shown is the literal 6, which
    /// is the same limit mode 100 checks before equipping.
    /// </summary>
    public void UpdateUnitData()
    {
        m_EquipUnitData.UpdateAccessoryMaster();
        int equipNum = 0;
        if( m_EquipUnitData.accessories != null )
        {
            for( int i=0; i<m_EquipUnitData.accessories.Length; i++ )
            {
                if( m_EquipUnitData.accessories[ i ] != null )
                {
                    equipNum ++;
                }
            }
        }
        m_LabelNowEquip.text = equipNum.ToString();
        m_LabelNowEquip.color = GlobalDefines.UnitPanelInfo_Bonus;
        m_LabelMaxEquip.text = 6.ToString();
    }

	protected override void Start()
	{
		base.Start();
	}

	/// <summary>
	/// Sets the menu modes and text keys, drops any pending clicks, destroys the cloned panels from
	/// the last page, hides the shared remove dialog, and unregisters the paging callbacks.
	/// </summary>
	public override void Reset()
    {
        base.Reset();
        m_MyMode = UIMainMenu.MENU_MODE.UNIT_ACCESSORY_EQUIP;
        m_BackMode = UIMainMenu.MENU_MODE.UNIT_ACCESSORY_EQUIP_BASE;
        
        m_TitleKey = "MT_ACCESSORY_EQUIP";
        m_UnderMessageKey = "MS_ACCESSORY_EQUIP";
        m_HelpKey   = "MH_ACCESSORY_EQUIP";
        
        m_bClickEquip = false;
        m_bClickConfirm = false;

	    // Only clones are destroyed. The template stays so the next SetAccessoryList can reuse it
	    // as the first panel.
	    if( m_List != null && m_List.Count > 0 )
	    {
            for( int loop = 0; loop < m_List.Count; loop ++ )
            {
                // オリジナルボタンであるかどうかをチェック
                if( m_OriginalButton != m_List[ loop ].transform )
                {
                    Object.Destroy( m_List[ loop ].transform.gameObject );
                }
            }

		    m_List.Clear();

    		Util.GcCollect();
	    }

        // The remove dialog lives on the resident manager, so it can still be open from mode 400
        // when the screen resets.
        if( Singleton<ResidentManager>.Instance.m_UIRemoveDialog != null )
        {
            Singleton<ResidentManager>.Instance.m_UIRemoveDialog.Disable();
        }

        // Mode 3 registers the callbacks again, but only when the list uses paging.
        m_AccessoryList.SetPagingCallback( null, null, null, false );
    }
        
	protected void Update()
	{
		// If BaseUpdate returns false, nothing runs this frame.
		if( !BaseUpdate() ) return;
		
		switch( m_Mode )
		{
		case 0:
			// Waits until no menu is still closing before loading anything.
			if( 0 < UIMenuCtrl.m_CloseMenuCount ) break;
			
			if( MMUnitPartyList.QUEST_CONFIRM_MODE_6 )
			{
				MMUnitPartyList.QUEST_CONFIRM_MODE_6 = false;
				MMUnitPartyList.mb_SelectEmptyMember = false;
				ClientData.UnitSortCurType();
			}
			
			// When the cached units are current, the list is built at once. Otherwise GetUnits
			// runs and mode 50 waits for it to end before doing the same build and jumping to mode
			// 1.
			if( ClientData.IsNewestUnits() )
			{
                SetAccessoryList();
                UpdateUnitData();
				m_Mode++;
			}
			else
			{
				StartCoroutine( Singleton<ComManager>.Instance.GetUnits() );
				m_Mode = 50;
			}
			break;
		case 50:
			if( ComManager.IsEnd() )
			{
			    SetAccessoryList();
                UpdateUnitData();
				m_Mode = 1;
			}
			break;
		case 1:
			{
				Open();
				
				MainMenu.Instance.SetActiveSort( false );
				
				m_Mode = 3;
			}
			break;
		// Mode 3 waits until the open request has cleared. Clicks made while the menu was opening
		// are discarded, and the paging callbacks are registered by method name on this object.
		case 3:
			if( !openRequest )
			{
                m_Mode = 100;
                menuActive = true;
                m_bClickEquip = false;
                m_bClickConfirm = false;
                if( m_AccessoryList.GetUsePaging() == true )
                {
                    m_AccessoryList.SetPagingCallback( gameObject, "ClickBackPage", "ClickNextPage", true );
                }
			}
			break;
		case 100:
            {
                // In mode 100 the checks run in this order: paging animation, equip click, confirm
                // click, panel click, close. While a page animation plays, the screen moves to
                // mode 1000, where only close requests are handled.
                if( m_AccessoryList.NowAnimation() == true )
                {
                    m_Mode = 1000;
                    break;
                }
                // An equip click has three outcomes. An unequipped accessory is equipped unless
                // the unit already holds 6. One equipped to this unit is removed. One equipped to
                // another unit opens a confirmation dialog.
                if( m_bClickEquip == true )
                {
                    m_bClickEquip = false;

                    // 選択しているアクセサリをチェック
                    if( m_SelectAccessoryPanel == null ) break;

                    // 装備されているかどうかをチェック
                    if( m_SelectAccessoryPanel.data.IsEquip() == false )
                    {
                        // アクセサリ装備が満杯かどうか
                        if( m_EquipUnitData.GetEquipAcceNum() >= 6 )
                        {
                            // エラーダイアログ表示
                            m_Dialog = Dialog.Open1B( "ACCE_EQUIP_EQUIP_OVER", "BTN_OK", true );
                        }
                        else
                        {
                            // The server request runs as a coroutine. Local data is only changed
                            // after mode 200 sees ComManager.IsEnd.
                            StartCoroutine( Singleton<ComManager>.Instance.EquipAccessory( m_EquipUnitData.instance_id, m_SelectAccessoryPanel.data.instance_id ) );
                            m_Mode = 200;   // アクセサリ装備
                        }
                    }
                    else
                    {
                        // 別の装備者かどうか
                        if( m_SelectAccessoryPanel.data.equip_instance_id == m_EquipUnitData.instance_id )
                        {
                            // 未装備メッセージ
                            StartCoroutine( Singleton<ComManager>.Instance.UnEquipAccessory( m_SelectAccessoryPanel.data.equip_instance_id, m_SelectAccessoryPanel.data.instance_id ) );
                            m_Mode = 300;   // アクセサリ外す
                        }
                        else
                        {
                            // 装備+外す変更メッセージ
                            MasterDataRTD.UnitData unit = ClientData.GetUnitData( m_SelectAccessoryPanel.data.equip_instance_id );

                            // If the owning unit is not found in ClientData, no dialog opens and
                            // the mode stays 100, so the click has no effect.
                            if( unit != null )
                            {
                                // ダイアログ内容（例）FANGEN は Lv.1のアクセサリを装備しています。
                                string message_01 = string.Format( GameText.Get( "ACCE_EQUIP_REMOVE_01" ), unit.master.name, unit.level.ToString() );
                                string message_02 = GameText.Get( "ACCE_EQUIP_REMOVE_02" );
                                string text_ok = GameText.Get( "BTN_OK" );
                                string text_cancel = GameText.Get( "BTN_CANCEL" );
        
                                // Mode 400 polls this dialog's IsCloseFinish and reads its
                                // m_SelectButton.
                                Singleton<ResidentManager>.Instance.m_UIRemoveDialog.Open( unit, message_01, message_02, text_ok, text_cancel );

                                m_Mode = 400;   // アクセサリ変更ダイアログ表示
                            }
                        }
                    }
                }
                else if( m_bClickConfirm == true )
                {
                    m_bClickConfirm = false;
        
                    // Opens the bulk equip dialog for this unit. Mode 500 handles the clicks made
                    // inside it.
                    MainMenu.Instance.m_DialogAcceEquip.Open( m_EquipUnitData, Dialog_AccessoryEquip.EQUIP_ACCE_MODE.MODE_EQUIP_UNEQUIP  );

                    m_Mode = 500;
                }
                else if( isClick == true )
                {
                    // Only a hit on an object carrying an AccessoryPanel changes the selection.
                    // ResetButton runs for every click.
                    AccessoryPanel panel = lastHitGO.GetComponent< AccessoryPanel >();
    
                    if( null != panel )
                    {
                        // btnAnim is true here, so the convert button animates if its label
                        // switches between equip and unequip.
                        SetSelectAcce( panel, true );
                        Singleton<SoundManager>.Instance.PlaySE(SoundManager.SEID.SEIDButtonOK);
                    }
    
                    ResetButton();
                }
                else if( closeRequest == true )
                {
                    // 閉じる
                    Close( true );
                }
            }
			break;

        //------------------------------------------------------------
        case 200:   // アクセサリ装備
            // Once the server call ends, the accessory is marked as equipped to this unit locally.
            // Then the equip count, the bottom info (without animation) and the panel's flags are
            // refreshed.
            if( ComManager.IsEnd() )
            {
                m_SelectAccessoryPanel.data.Equip( m_EquipUnitData.instance_id );
                UpdateUnitData();
                SetSelectAcce( m_SelectAccessoryPanel, false );
                PanelInfoUpdate( m_SelectAccessoryPanel, m_SelectAccessoryPanel.data, m_SelectAccessoryPanel.m_PanelCounter  );
                ResetButton();
                m_Mode = 100;
            }
            break;

        //------------------------------------------------------------
        case 300:   // アクセサリ外す
            if( ComManager.IsEnd() )
            {
                // The owner is looked up before UnEquip is called, so the lookup uses the id the
                // accessory carried when the request was sent. That unit's accessory master is
                // then refreshed.
                MasterDataRTD.UnitData reseted = ClientData.GetUnitData( m_SelectAccessoryPanel.data.equip_instance_id );
                m_SelectAccessoryPanel.data.UnEquip();
                if( reseted != null )
                    reseted.UpdateAccessoryMaster();
                UpdateUnitData();
                SetSelectAcce( m_SelectAccessoryPanel, false );
                PanelInfoUpdate( m_SelectAccessoryPanel, m_SelectAccessoryPanel.data, m_SelectAccessoryPanel.m_PanelCounter  );

                // The finish dialog appears only when the accessory came from a different unit,
                // which is the mode 400 route. Removing one of this unit's own accessories shows
                // no dialog.
                if( reseted != null && reseted.instance_id != m_EquipUnitData.instance_id )
                {
                    // 成功ダイアログ
                    m_Dialog = Dialog.Open1B( "ACCE_EQUIP_REMOVE_FINISH", "BTN_OK", true );
                }

                ResetButton();
                m_Mode = 100;
            }
            break;

        //------------------------------------------------------------
        case 400:   // アクセサリ変更ダイアログ表示
            // Waits for the remove dialog to finish closing and then disables it. Ok sends the
            // unequip request using the other owner's id and continues in mode 300. Any other
            // button returns to idle.
            if( Singleton<ResidentManager>.Instance.m_UIRemoveDialog.IsCloseFinish() == true )
            {
                // はいを押されてたら削除処理を行う
                Singleton<ResidentManager>.Instance.m_UIRemoveDialog.Disable();

                if( Singleton<ResidentManager>.Instance.m_UIRemoveDialog.m_SelectButton == DlgButton.Ok )
                {
                    StartCoroutine( Singleton<ComManager>.Instance.UnEquipAccessory( m_SelectAccessoryPanel.data.equip_instance_id, m_SelectAccessoryPanel.data.instance_id ) );
                    m_Mode = 300;   // アクセサリ外す
                }
                else
                {
                    ResetButton();
                    m_Mode = 100;
                }
            }
            break;

        //------------------------------------------------------------
        case 500:   // 一括着脱ダイアログ表示
            // The dialog is deactivated only after it reports closed and its animation has
            // stopped. Until then, clicks inside it are handled below.
            if( MainMenu.Instance.m_DialogAcceEquip.m_isClose == true && !MainMenu.Instance.m_DialogAcceEquip.animation.isPlaying )
            {
                MainMenu.Instance.m_DialogAcceEquip.Deactive();
                m_Mode = 100;
                Util.GcCollect();
            }
            else
            {
                if( MainMenu.Instance.m_DialogAcceEquip.m_isClick == true )
                {
                    // キャンセル
                    if( MainMenu.Instance.m_DialogAcceEquip.m_ClickData == null )
                    {
                        // Null click data means cancel. Close starts the closing animation, and
                        // the branch above deactivates the dialog on a later frame.
                        MainMenu.Instance.m_DialogAcceEquip.ResetClick();
                        MainMenu.Instance.m_DialogAcceEquip.Close();
                        break;
                    }

                    // 装備されているものしか表示できないので
                    // リストの「外す」は常に解除処理を投げる
                    ulong detachUnitId   = m_EquipUnitData.instance_id;
                    ulong detachAccessory = MainMenu.Instance.m_DialogAcceEquip.m_ClickData.instance_id;

                    // The dialog lists only accessories equipped to this unit, so this unit's id
                    // is always sent as the owner.
                    StartCoroutine( Singleton<ComManager>.Instance.UnEquipAccessory( detachUnitId, detachAccessory ) );
                    // Pauses the dialog while the request is pending. Mode 510 releases the pause.
                    MainMenu.Instance.m_DialogAcceEquip.SetPause( true );

                    m_Mode = 510;   // アクセサリ外し
                }
            }
            break;

        //------------------------------------------------------------
        case 510:   // アクセサリ外し
            if( ComManager.IsEnd() )
            {
                // Applies the removal locally, refreshes the unit's master record, and rebuilds
                // the dialog's list before releasing the pause.
                MainMenu.Instance.m_DialogAcceEquip.m_ClickData.UnEquip();
                m_EquipUnitData.SetMasterRecord();

                MainMenu.Instance.m_DialogAcceEquip.ReSetData();       // 一括着脱ダイアログのリストを更新
                MainMenu.Instance.m_DialogAcceEquip.SetPause( false );
                UpdateUnitData();
                
                // The accessory may be on a page other than the current one. In that case no panel
                // matches and none is refreshed.
                for( int i = 0; i < m_List.Count; i++ )
                {
                    // 対象のパネルをみつけたら情報を更新する
                    if( m_List[ i ].data.instance_id == MainMenu.Instance.m_DialogAcceEquip.m_ClickData.instance_id )
                    {
                        PanelInfoUpdate( m_List[ i ], m_List[ i ].data, m_List[ i ].m_PanelCounter );
                        break;
                    }
                }

                // 情報を画面下部の情報表示へ反映を行う
                if( m_SelectAccessoryPanel.data.instance_id == MainMenu.Instance.m_DialogAcceEquip.m_ClickData.instance_id )
                {
                    // Refreshes the bottom info and button label only when the removed accessory
                    // is the one currently selected.
                    SetSelectAcce( m_SelectAccessoryPanel, true );
                }

                MainMenu.Instance.m_DialogAcceEquip.ResetClick();
                ResetButton();
                // Returns to mode 500 so the player can keep removing accessories in the same
                // dialog.
                m_Mode = 500;
            }
            break;

        //------------------------------------------------------------
        case 1000:  // ページ送りアニメーション中
            // Returns to idle when the animation ends. A close request is still honoured during
            // the animation.
            if( m_AccessoryList.NowAnimation() == false )
            {
                m_Mode = 100;
                ResetButton();
            }

            if( closeRequest == true )
            {
                Close( true );
            }

            break;
		}
	}
    
    // アクセサリ選択選択
    private void SetSelectAcce( AccessoryPanel ap , bool btnAnim )
    {
        // Moves the list cursor to the panel's icon and sets the convert button label to equip or
        // unequip. The name and detail labels come from the accessory master, or both show the
        // empty-slot text when there is no master. A null panel clears the selection and shows the
        // no-unit text.
        if( ap != null )
        {
			m_AccessoryList.SetCursorTarget( ap.icon.transform, true );
            m_SelectAccessoryPanel = ap;

            // The previous label is saved so the button only animates when the text actually
            // changes.
            string convTextBuf = m_LabelConvButton.text;
            // アクセサリの状態に応じて「装備させる」「外す」表示を切り替える
            if( m_SelectAccessoryPanel.data.IsEquip() == false )
            {
                // 未装備なら
                m_LabelConvButton.text = GameText.Get( "BTN_EQUIP" );
            }
            else
            {
                // 装備中なら
                m_LabelConvButton.text = GameText.Get( "BTN_UNEQUIP" );
            }

            // アニメーションする
            if( btnAnim == true && !convTextBuf.Equals( m_LabelConvButton.text ) )
            {
                // Stops any running playback so the animation restarts from its beginning.
                if( m_ConvButton.animation.isPlaying )
                {
                    m_ConvButton.animation.Stop();
                }
                m_ConvButton.animation.Play( "select_button" );
            }

            if( m_SelectAccessoryPanel != null )
            {
                if( m_SelectAccessoryPanel.data.master != null )
                {
                    // 名前
                    m_LabelAccessoryName.text = m_SelectAccessoryPanel.data.master.name;
                    // 説明
                    m_LabelAccessoryDetail.text = m_SelectAccessoryPanel.data.master.detail;
                }
                else
                {
                    // 名前
                    m_LabelAccessoryName.text = GameText.Get( "ACCE_EQUIP_NONE_SLOT_NAME" );
                    // 説明
                    m_LabelAccessoryDetail.text = GameText.Get( "ACCE_EQUIP_NONE_SLOT_NAME" );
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
    
    /// <summary>
    /// Page count is the ceiling of owned accessories divided by the page size. For example, 25
    /// accessories with a page size of 10 give 25/10 = 2, and the remainder 5 adds one for 3 pages.
    /// Zero accessories gives 0, which is raised to 1.
    /// </summary>
    private void SetAccessoryList()
    {
        // 左右ボタンの有無を決定する
        int iPageNum = ClientData.m_PlayerAcceSort.Count/GlobalDefines.UnitList_UsePagingCount;
        if( ClientData.m_PlayerAcceSort.Count%GlobalDefines.UnitList_UsePagingCount != 0 )
        {
            iPageNum ++;
        }

        if( iPageNum <= 0 )
        {
            iPageNum = 1;
        }
        m_AccessoryList.UseOriginalButton( MMUnitList.USE_ORIGINAL_BUTTON.ORIGINAL_BUTTON_ACCE );
        m_AccessoryList.ResetScrollAreaHeight();
        // Paging is used only when the accessories do not fit on one page. Otherwise the page
        // index is forced to 0.
        if( ClientData.m_PlayerAcceSort.Count > GlobalDefines.UnitList_UsePagingCount )
        {
            m_AccessoryList.UsePagingList( true );
        }
        else
        {
            m_AccessoryList.UsePagingList( false );
            m_NowPage = 0;
        }

        MainMenu.Instance.SetActiveSort( false );

        // ＵＩの有る無しでScrollAreaの高さを変更
        m_SubMenuCtrl.SetActive( true );
        // Shrinks the scroll area by the set amount, after ResetScrollAreaHeight has run for this
        // build.
        m_AccessoryList.ChangeScrollAreaHeight( -m_ShortenScrollAreaHeight );
        m_DragPanel = m_AccessoryList.GetActiveDraggablePanel();
        m_Grid = m_AccessoryList.GetActiveGrid();
        m_OriginalButton = m_AccessoryList.GetActiveOriginalButton();

        // 選択リストが選択中のリストでなくなったので、ページを最初に戻す。
        if( m_UnitListGroup != ULGroup.ACCE_EQUIP )
        {
            // If another screen used the list last, the scroll position and page are reset.
            // Otherwise the page saved in m_UnitListPage by the paging callbacks is restored.
            m_DragPanel.ResetPosition();
            m_AccessoryList.SetDraggablePanelPosAndRange();
            m_NowPage = 0;
        }
        else
        {
            // ページ番号を保存している場合は復帰する
            if( m_UnitListPage != m_NowPage )
            {
                m_NowPage = m_UnitListPage;
            }
        }
        // Marks the list as this screen's, so the next build keeps the saved page.
        m_UnitListGroup = ULGroup.ACCE_EQUIP;

        // ページが足りなくなっていた場合は最終ページに戻す
        if( m_NowPage >= iPageNum )
        {
            // For example, if the saved page index is 2 but only 2 pages remain, the index becomes
            // 1, the last page.
            m_NowPage = iPageNum-1;
            m_DragPanel.ResetPosition();
            m_AccessoryList.SetDraggablePanelPosAndRange();
        }

        m_AccessoryList.SetPageNumber( m_NowPage + 1 , iPageNum ); // ページ番号を表示する

        // アクセサリリストの表示
        // アクセサリの並び替えを行う
        ClientData.SortAccessory();
            
        if( m_List != null )
        {
            m_List.Clear();
        }
        else
        {
            m_List = new System.Collections.Generic.List< AccessoryPanel >( GlobalDefines.UnitList_UsePagingCount );
        }

        Transform panelT = null;
        AccessoryPanel panel = null;
        
        // For example, page index 1 with a page size of 10 covers sorted indices 10 to 19. The
        // loop stops early at the end of the sorted list.
        int startIndex  = m_NowPage * GlobalDefines.UnitList_UsePagingCount;
        int endIndex    = startIndex + GlobalDefines.UnitList_UsePagingCount;
        int readyButton = 0;
        for( int loop = startIndex; loop < endIndex; loop++ )
        {
            if( loop >= ClientData.m_PlayerAcceSort.Count )
            {
                break;
            }

            if( m_List.Count == 0 )
            {
                // The first panel of a page is the template itself. Later panels are clones placed
                // under the same parent with reset position and scale, and the grid reposition at
                // the end lays them out.
                panelT = m_OriginalButton;
            }
            else
            {
                panelT = Instantiate( m_OriginalButton, Vector3.zero, Quaternion.identity ) as Transform;
                panelT.parent = m_OriginalButton.parent;
                panelT.localPosition = Vector3.zero;
                panelT.localScale = Vector3.one; 
            }

            panel = panelT.GetComponentInChildren< AccessoryPanel >();
            // Passes the panel's position on the page as its counter.
            PanelInfoUpdate( panel, ClientData.m_PlayerAcceSort[ loop ], m_List.Count );
            // Registers the panel's tap and long-press handlers by message name on this object,
            // numbered by page position.
            panel.ReadyButton( readyButton, "Acce", gameObject, "AcceLong", gameObject );
            readyButton++;
            // Names each clone by its page position, as "000", "001" and so on.
            panelT.name = string.Format( "{0:000}", m_List.Count );

            if( m_List.Count == 0 )
            {
                // The first panel on the page becomes the selection, without the button animation.
                SetSelectAcce( panel, false );
            }
            
            m_List.Add( panel );
        }
        
        m_Grid.repositionNow = true;
        

        // 所持数を表示する
        m_InfoBar_accessoryNum.text = string.Empty + ClientData.m_PlayerAcceSort.Count + "/" + ClientData.m_ComPlayerData.max_accessory;
    }

    /// <summary>
    /// Called by the paging callbacks after they change m_NowPage. It destroys and detaches the
    /// clones, resets the drag panel, and rebuilds the page the same way SetAccessoryList does, but
    /// it does not sort again, recount pages or update the owned count.
    /// </summary>
    private void SetAccessoryPageList()
    {
        MainMenu.Instance.SetActiveSort( false );

        int i;
        // リストの要素をクリア
        if( m_List != null && m_List.Count > 0 )
        {
            for( i = 0; i < m_List.Count; i++ )
            {
                if( m_OriginalButton != m_List[ i ].transform )
                {
                    Object.Destroy( m_List[ i ].transform.gameObject );
                    m_List[ i ].transform.parent = null;    // 親から外れないと残骸が残る
                }
            }
            m_List.Clear();
            
            Util.GcCollect();
        }

        m_DragPanel.ResetPosition();

        // クリアしたリスト再構築
        if( m_List != null )
        {
            m_List.Clear();
        }
        else
        {
            m_List = new System.Collections.Generic.List< AccessoryPanel >( GlobalDefines.UnitList_UsePagingCount );
        }

        Transform panelT = null;
        AccessoryPanel panel = null;

        int startIndex  = m_NowPage * GlobalDefines.UnitList_UsePagingCount;
        int endIndex    = startIndex + GlobalDefines.UnitList_UsePagingCount;
        int readyButton = 0;
        for( int loop = startIndex; loop < endIndex; loop++ )
        {
            if( loop >= ClientData.m_PlayerAcceSort.Count )
            {
                break;
            }

            if( m_List.Count == 0 )
            {
                panelT = m_OriginalButton;
            }
            else
            {
                panelT = Instantiate( m_OriginalButton, Vector3.zero, Quaternion.identity ) as Transform;
                panelT.parent = m_OriginalButton.parent;
                panelT.localPosition = Vector3.zero;
                panelT.localScale = Vector3.one; 
            }

            panel = panelT.GetComponentInChildren< AccessoryPanel >();
            PanelInfoUpdate( panel, ClientData.m_PlayerAcceSort[ loop ], m_List.Count );
            panel.ReadyButton( readyButton, "Acce", gameObject, "AcceLong", gameObject );
            readyButton++;
            panelT.name = string.Format( "{0:000}", m_List.Count );

            if( m_List.Count == 0 )
            {
                SetSelectAcce( panel, false );
            }
            
            m_List.Add( panel );
        }
        
        m_Grid.repositionNow = true;

        // Recomputes the drag panel's position and range for the new set of panels.
        m_AccessoryList.SetDraggablePanelPosAndRange();
    }

	public void PanelInfoUpdate( AccessoryPanel panel , MasterDataRTD.AccessoryData data, int counter  )
	{
        // Worked case with this unit's id 7: an accessory equipped to 7 gives (true, false, true),
        // one equipped to 9 gives (false, true, true), and an unequipped one gives (false, false,
        // false). The fourth argument is true when either flag is true.
        bool bFlagEquip = ( data.equip_instance_id == m_EquipUnitData.instance_id );
        bool bEquipButOther = ( bFlagEquip != true && data.IsEquip() == true );

        panel.Setup( data, bFlagEquip, bEquipButOther, ( bFlagEquip == true )?true:bEquipButOther , counter );
	}

    public void ClickEquip()
    {
        // Ignored while another click is pending or while the list's page animation plays.
        if( m_bClickConfirm == false && m_bClickEquip == false && m_AccessoryList.isPagingAnime() == false )
        {
            m_bClickEquip = true;
            Singleton<SoundManager>.Instance.PlaySE(SoundManager.SEID.SEIDButtonOK);
        }
    }
    
    public void ClickConfirm()
    {
        // Same guard as ClickEquip, so only one of the two actions can be queued at a time.
        if( m_bClickConfirm == false && m_bClickEquip == false && m_AccessoryList.isPagingAnime() == false )
        {
            m_bClickConfirm = true;
            Singleton<SoundManager>.Instance.PlaySE(SoundManager.SEID.SEIDButtonOK);
        }
    }

    private void ClickBackPage()
    {
        // パネルリストを作る前に表示していたページを数字のみ切り替える
        int PanelNum = ClientData.m_PlayerAcceSort.Count/GlobalDefines.UnitList_UsePagingCount;
        if( ClientData.m_PlayerAcceSort.Count%GlobalDefines.UnitList_UsePagingCount != 0 )
        {
            PanelNum ++;
        }
        m_NowPage --;
        if( m_NowPage < 0 )
        {
            // Wraps from the first page to the last. For example, with 3 pages, index 0 becomes 2.
            m_NowPage = PanelNum-1;
        }
        m_AccessoryList.SetPageNumber( m_NowPage + 1 , PanelNum ); // ページ番号を表示する

        // Saved so that a later SetAccessoryList restores this page.
        m_UnitListPage = m_NowPage;
        
        SetAccessoryPageList();
    }

    private void ClickNextPage()
    {
        int PanelNum = ClientData.m_PlayerAcceSort.Count/GlobalDefines.UnitList_UsePagingCount;
        if( ClientData.m_PlayerAcceSort.Count%GlobalDefines.UnitList_UsePagingCount != 0 )
        {
            PanelNum ++;
        }
        m_NowPage ++;
        if( m_NowPage >= PanelNum )
        {
            // Wraps from the last page back to index 0.
            m_NowPage = 0;
        }
        m_AccessoryList.SetPageNumber( m_NowPage + 1 , PanelNum ); // ページ番号を表示する

        m_UnitListPage = m_NowPage;

        SetAccessoryPageList();
    }
}
