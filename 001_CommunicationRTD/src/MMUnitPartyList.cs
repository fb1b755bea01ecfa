/*
 * Shows the player's owned units as a paged grid of panels and lets the player pick one for a
 * party slot. The context comes from static flags: the four-member quest confirm screen, the
 * six-member one, or the plain party screen, with QUEST_CONFIRM_MODE checked first in every
 * branch. Reset sets the back target and clears old panels unless the player is coming back from
 * the detail screen. Update then runs a numbered state machine in m_Mode that builds or refreshes
 * panels, opens the menu, handles taps, long presses and closing, and waits on cut-in loading or
 * the party upload. The page index is shared with other unit lists through
 * UIMenuCtrl.m_UnitListPage and m_UnitListGroup.
 */
using System.Collections.Generic;
using UnityEngine;

public class MMUnitPartyList : UIMenuCtrl
{
    public enum E_CONFIRM_MODE
    {
        MEMBER_4 = 0,           // 通常クエストはパーティ四人の設定。
        MEMBER_6 = 1,           // 特殊クエストはパーティ六人の設定。
        MAX
    };

    /// <summary>
    /// Replaced in SetUnitList by the drag panel, grid and template that m_UnitList reports as
    /// active, which depend on whether paging is in use.
    /// </summary>
    public UIDraggablePanel m_DragPanel;
    public UIGrid m_Grid;
    /// <summary>
    /// Template panel that becomes the first panel of each page and is never destroyed; the other
    /// panels on a page are clones of it.
    /// </summary>
    public Transform m_OriginalButton;

    /// <summary>
    /// While this is true, Reset keeps the panels, and Update case 0 refills them in place with
    /// ResetUnitList instead of rebuilding them.
    /// </summary>
    bool m_DetailFlag = false;     // 装備詳細へ遷移したか？
    /// <summary>
    /// Panels of the current page in display order; ResetUnitList indexes it by position on the
    /// page, so it must hold a panel for each unit shown there.
    /// </summary>
    List<UnitPanel> m_List = null;   // 子要素へのハンドル
    /// <summary>
    /// Compared against each listed unit to decide whether its panel is shown as selected.
    /// </summary>
    private MasterDataRTD.UnitData m_SelectUnit;
    /// <summary>
    /// Unit tapped in mode 100; passed to the dialog and then to SetPartyMember of whichever party
    /// screen is active.
    /// </summary>
    private MasterDataRTD.UnitData SelectUnit;

    [SerializeField]
    private UILabel m_LabelBoxNum;
    public MMUnitList m_UnitList;
    /// <summary>
    /// Zero-based page index; it is shown to the player as m_NowPage + 1.
    /// </summary>
    int m_NowPage = 0;

    /// <summary>
    /// Set from outside before this menu opens; together with QUEST_CONFIRM_MODE_6 it picks the
    /// back target, the party owner asked about changes and the one given the chosen unit.
    /// </summary>
    public static bool QUEST_CONFIRM_MODE = false;
    public static bool QUEST_CONFIRM_MODE_6 = false;
    /// <summary>
    /// In six-member mode, marks every unit already in the active party as selected and shows its
    /// use marker.
    /// </summary>
    public static bool mb_SelectEmptyMember = false;
    /// <summary>
    /// When false, the leader's panel is set up as selected with only a long press to detail, and
    /// its selected overlay is hidden.
    /// </summary>
    public static bool mb_ChoiceLeader = false;

    //=========================================================================================
    // ゲーム内処理.
    //=========================================================================================
    protected override void Start()
    {
        base.Start();
    }

    public override void Reset()
    {
        // Back target follows the same flag priority as the rest of the class, falling back to the
        // plain party screen.
        base.Reset();

        // 各メニュー状態をクリアー
        m_MyMode = UIMainMenu.MENU_MODE.UNIT_PARTY_LIST;
        if( QUEST_CONFIRM_MODE == true ){
            m_BackMode = UIMainMenu.MENU_MODE.QUEST_CONFIRM;
        }
        else if( QUEST_CONFIRM_MODE_6 == true ){
            m_BackMode = UIMainMenu.MENU_MODE.QUEST_CONFIRM_6;
        } else {
            m_BackMode = UIMainMenu.MENU_MODE.UNIT_PARTY;
        }

        m_TitleKey = "MT_UNIT_PARTY_LIST";
        m_UnderMessageKey = "MS_UNIT_PARTY_LIST";
        m_HelpKey = "MH_UNIT_PARTY_LIST";

        // DetailFlagのチェック追加
        if( m_DetailFlag == false ) {
            if( m_List != null && m_List.Count > 0 ) {
                for( int i = 0; i < m_List.Count; ++i ) {
                    if( m_OriginalButton != m_List[i].transform ){
                        // Only clones are destroyed; the template stays, to be reused as the first
                        // panel of the next build.
                        Destroy( m_List[i].transform.gameObject );
                    }
                }

                // 消したリストを空にする
                m_List.Clear();
                Util.GcCollect();
            }
        }
        // Removes the paging handlers, so page buttons do nothing until case 2 installs them again
        // once the menu is open.
        m_UnitList.SetPagingCallback( null, null, null, false );

        // Re-applies the current sort, so panels are built from ClientData.m_PlayerUnitsSort in
        // the expected order.
        ClientData.UnitSortCurType();
    }

    /// <summary>
    /// m_Mode runs 0 build, 1 open, 2 wait for open, 100 idle input, 101 and 102 selection dialog,
    /// 103 detail open, 110 cut-in load, 200 party upload, and 1000 page animation.
    /// </summary>
    protected void Update()
    {
        // 表示前の処理の場合、いったんリターンします
        if( BaseUpdate() == false )
            return;

        switch( m_Mode ){

        case 0: // 起動時処理
            // Waits until no other menu is still closing before building panels.
            if( 0 < UIMenuCtrl.m_CloseMenuCount ) {
                break;
            }

            if( QUEST_CONFIRM_MODE_6 == true ){
                // 取得ユニットのリストを再設定. QuestFriendでソートされてしまっているため.
                ClientData.UnitSortCurType();
            }

            if( m_DetailFlag == true ) {
                m_SubMenuCtrl.SetActive( true );

                ResetUnitList();

                m_DetailFlag = false;
            }else {
                SetUnitList();
            }
            m_Mode++;
        break;
        case 1://メニュー開く
                if( !ClientData.IsTutorialCompleat() )
                {
                    MainMenu.Instance.SetTabActive(false);
                    MainMenu.BackEnable(true);
                    m_BackEnable = true;
                }
                Open();
                m_Mode++;
        break;
        case 2://メニュー開いている
                // Once the open request has cleared, the menu takes input; page button handlers
                // are passed by method name and bound to this object.
                if( false == openRequest )
                {
                    menuActive = true;
                    m_Mode = 100;

                    // ページングボタンを押したときに呼ばれるハンドラを設定します
                    if( m_UnitList.GetUsePaging() == true ){
                        m_UnitList.SetPagingCallback( gameObject, "ClickBackPage", "ClickNextPage", true );
                    }
                }
        break;
        case 100:
            // ページアニメーション開始
            if( m_UnitList.NowAnimation() == true ){
                m_Mode = 1000;
            }

            // リストの更新(検索結果がヒットした場合も含む).
            if( MainMenu.m_UnitSortSw == true ) {
                MainMenu.m_UnitSortSw = false;
                ResetUnitList();

                ResetButton();
            }else if( isClick == true ){
                // ボタン有効時のみ実行.
                UnitPanel panel = lastHitGO.GetComponent<UnitPanel>();
                // Taps on panels already marked selected are ignored; for example, the leader
                // panel is set up as selected when mb_ChoiceLeader is false, so it can't be
                // tapped.
                if( null != panel && null != panel.unit && panel.selected == false ) {
                    SelectUnit = panel.unit;

                    // 選んでいいかダイアログ
                    MainMenu.Instance.m_DialogUnitMenu.SetActive( true );
                    MainMenu.Instance.m_DialogUnitMenu.Open( SelectUnit );
                    MainMenu.Instance.m_DialogUnitMenu.m_SelectName.text = GameText.Get( "DIALOG_SELECT" );

                    // Mode 101 only moves to 102 on the next frame, so the dialog's clicks are
                    // read no earlier than two frames after it opens.
                    m_Mode = 101;
                }
                ResetButton();
            }else if( isLongPress == true ){
                //デストロイしてたら通さない　カウント0になるとスクリプトは無くなるけど通ってしまうので
                if(ResidentManager.Instance.m_DialogCollider.enabled == true){
                    ResetButton();
                    return;
                }
                if( null != longPressButton )
                {
                    UnitPanel unit = longPressedGO.GetComponent<UnitPanel>();
                    if( null != unit )
                    {
                        // ユニットデータをセットしてメニュー開く
                        m_DetailFlag = true;
                        MMUnitDetail.SetUnitData( unit.unit );
                        parentUI.SendMessage( "UnitDetail" );
                    }
                }
                ResetButton();
                // In mode 103 the menu waits only for a close request, whether or not a detail
                // screen was opened.
                m_Mode = 103;
            }else if( closeRequest == true ){
                // Closing asks the active party owner whether its party changed; if it did, and
                // the checked scenes aren't current, the FormUnits coroutine starts, and mode 200
                // waits for ComManager.IsEnd before closing.
                bool isChangedParty = false;
                // クエストの管理に戻る処理、メッセージ表示等
                if( QUEST_CONFIRM_MODE == true ){
                    isChangedParty = MMQuestConfirm.Instance.IsChangedParty();
                }else if( QUEST_CONFIRM_MODE_6 == true ){
                    isChangedParty = MMQuestConfirm_6.Instance.IsChangedParty();
                } else {
                    isChangedParty = MMUnitPartyBase.Instance.IsChangedParty();
                }
                if(!MainMenu.Instance.Check_CurScene( UIMainMenu.MENU_MODE.UNIT_PARTY ) &&
                    !MainMenu.Instance.Check_CurScene( UIMainMenu.MENU_MODE.UNIT_DETAIL ) &&
                    isChangedParty  ){
                        StartCoroutine( ComManager.Instance.FormUnits() );
                        m_Mode = 200;
                }else{
                    //キャンセルボタンで閉じる
                    Close( true );
                }
            }
        break;
        case 101:
            m_Mode = 102;
        break;
        case 102:// 選択ダイアログ表示中
            if( MainMenu.Instance.m_DialogUnitMenu.isClick == true ){
                // Dialog buttons are told apart by object name; "Button_sele_fav" gives the tapped
                // unit to the active party owner.
                if( MainMenu.Instance.m_DialogUnitMenu.lastHitObjName == "Button_sele_fav" ){
                    UIBase.PlaySE_SELECT();
                    if( QUEST_CONFIRM_MODE == true ){
                        MMQuestConfirm.Instance.SetPartyMember( SelectUnit );
                    }else if( QUEST_CONFIRM_MODE_6 == true ){
                        MMQuestConfirm_6.Instance.SetPartyMember( SelectUnit );
                    }else{
                        MMUnitPartyBase.Instance.SetPartyMember( SelectUnit );
                    }
                    // Requests cut-in assets for the whole party; the sort button stays disabled
                    // while mode 110 waits for them to load.
                    CutinAssetBundleManager.Instance.SetRequestByAllParty( CutinAssetBundleManager.UseType.PARTY );
                    MainMenu.Instance.MenuBack();
                    m_UnitList.SetSortButtonEnable( false );
                    m_Mode = 110;
                }else if( MainMenu.Instance.m_DialogUnitMenu.lastHitObjName == "Button_detail" ){
                    // ユニットデータをセットしてメニュー開く
                    m_DetailFlag = true;
                    MMUnitDetail.SetUnitData( SelectUnit );
                    parentUI.SendMessage( "UnitDetail" );
                }else if( MainMenu.Instance.m_DialogUnitMenu.lastHitObjName == "Button_close" ){
                    m_Mode = 100;
                    SoundManager.Instance.PlaySE( SoundManager.SEID.SEIDButtonOK );
                }
                // The dialog is closed and reset after any click, even one on an object whose name
                // matches none of the branches.
                MainMenu.Instance.m_DialogUnitMenu.Close();
                MainMenu.Instance.m_DialogUnitMenu.Reset();
            }else if( closeRequest == true ){
                bool isChangedParty = false;
                // クエストの管理に戻る処理、メッセージ表示等
                if( QUEST_CONFIRM_MODE == true ){
                    isChangedParty = MMQuestConfirm.Instance.IsChangedParty();
                }else if( QUEST_CONFIRM_MODE_6 == true ){
                    isChangedParty = MMQuestConfirm_6.Instance.IsChangedParty();
                } else {
                    isChangedParty = MMUnitPartyBase.Instance.IsChangedParty();
                }
                // This check tests UNIT_PARTY_LIST where the matching check in mode 100 tests
                // UNIT_PARTY.
                if(!MainMenu.Instance.Check_CurScene( UIMainMenu.MENU_MODE.UNIT_PARTY_LIST ) &&
                    !MainMenu.Instance.Check_CurScene( UIMainMenu.MENU_MODE.UNIT_DETAIL ) &&
                    isChangedParty  ){
                        StartCoroutine( ComManager.Instance.FormUnits() );
                        m_Mode = 200;
                }else{
                    //キャンセルボタンで閉じる
                    Close( true );
                }
            }
            ResetButton();
        break;
        case 103:// 詳細へ遷移中
            if( closeRequest == true ) {
                Close( true );
            }
        break;
        case 110:// カットイン読み込み待ち
            // After loading ends, cut-ins no longer used by the party and bundles of other use
            // types are released, and the player info is redrawn.
            if( CutinAssetBundleManager.Instance.IsLoading() == false ){
                MainMenu.Instance.MenuBack();
                ResidentManager.Instance.CreatePartyCutinTexure();
                CutinAssetBundleManager.Instance.ReleaseUnusedPartyCutin();
                CutinAssetBundleManager.Instance.ReleaseAssetBundle_InverseUseType( CutinAssetBundleManager.UseType.PARTY );
                MainMenu.Instance.DisplayPlayerInfo();
                m_Mode = 102;
                ResetButton();
            }
        break;
        case 200://おわるまでここで待機
            // Closes only once the party upload started in mode 100 or 102 reports it has ended.
            if( ComManager.IsEnd() ) {
                Close( true );
            }
        break;
        case 1000:
            // ページアニメーション中
            if( m_UnitList.NowAnimation() == false ){
                m_Mode = 100;
                ResetButton();
            }

            if( closeRequest == true ) {
                Close( true );
            }
        break;
        }
    }

    /*
     * ユニットリスト作成.
     */
    void SetUnitList()
    {
        //特殊クエスト使用時は常に非表示.
        m_UnitList.UseOriginalButton(MMUnitList.USE_ORIGINAL_BUTTON.ORIGINAL_BUTTON_UNIT);
        // Paging is used only when the units don't fit on one page; otherwise the index goes back
        // to page 0.
        if( ClientData.m_PlayerUnitsSort.Count > GlobalDefines.UnitList_UsePagingCount ){
            m_UnitList.UsePagingList( true );
        }else{
            m_UnitList.UsePagingList( false );
            m_NowPage = 0;
        }
        m_SubMenuCtrl.SetActive( true );

        // Fetched after UsePagingList, because the active panel, grid and template depend on that
        // choice.
        m_DragPanel = m_UnitList.GetActiveDraggablePanel();
        m_Grid = m_UnitList.GetActiveGrid();
        m_OriginalButton = m_UnitList.GetActiveOriginalButton();

        // 表示ページがページ数を超えた時に直す
        int pageSize = ClientData.m_PlayerUnitsSort.Count / GlobalDefines.UnitList_UsePagingCount;
        if( ClientData.m_PlayerUnitsSort.Count % GlobalDefines.UnitList_UsePagingCount != 0 ){
            pageSize += 1;
        }

        // Clamps a page index left past the end, for example after units were removed; with 3
        // pages cut to 2, index 2 becomes 1 and the scroll is reset.
        if( m_NowPage >= pageSize ) {
            m_NowPage = pageSize - 1;

            m_DragPanel.ResetPosition();
            m_UnitList.SetDraggablePanelPosAndRange();
        }

        // 表示ページの確認
        if( UIMenuCtrl.m_UnitListGroup != UIMenuCtrl.ULGroup.PARTY )
        {
            m_DragPanel.ResetPosition();
            m_UnitList.SetDraggablePanelPosAndRange();
            m_NowPage = 0;
        }else if( UIMenuCtrl.m_UnitListPage != m_NowPage ){
            m_NowPage = UIMenuCtrl.m_UnitListPage;
        }
        UIMenuCtrl.m_UnitListGroup = UIMenuCtrl.ULGroup.PARTY;
        m_UnitList.SetPageNumber( m_NowPage + 1, pageSize );

        UIMenuCtrl.m_UnitListPage = m_NowPage;

        // Existing panels are refilled in place, and no new panels are made.
        if( m_List != null && m_List.Count > 0 ) {
            ResetUnitList();

            return;
        }

        if( m_List == null ){
            m_List = new List<UnitPanel>(GlobalDefines.UnitList_UsePagingCount);
        }else{
            m_List.Clear();
        }

        // ボタンを作る
        bool selFlag = false;
        Transform o = null;
        UnitPanel unit = null;
        // The page covers indices startIndex up to endIndex minus one; with 20 per page, page 1
        // covers 20 to 39, and the loop stops early at the end of the list.
        int startIndex = m_NowPage * GlobalDefines.UnitList_UsePagingCount;
        int endIndex = startIndex + GlobalDefines.UnitList_UsePagingCount;
        int setButtonIndex = 0;

        for( int i = startIndex; i < endIndex; ++i ){
            if( i >= ClientData.m_PlayerUnitsSort.Count ){
                break;
            }

            // The first panel uses the template itself; clones go under the same parent with
            // zeroed position and unit scale, and repositionNow lets the grid lay them out.
            if( m_List.Count == 0 ){
                o = m_OriginalButton;
            }else {
                o = Instantiate( m_OriginalButton, Vector3.zero, Quaternion.identity ) as Transform;
                o.parent = m_OriginalButton.parent;
                o.localPosition = Vector3.zero;
                o.localScale = Vector3.one;
            }

            if( ClientData.m_PlayerUnitsSort[i] == m_SelectUnit ) {
                selFlag = true;
            }else {
                selFlag = false;
            }

            // In six-member empty-slot selection, party membership replaces the earlier
            // comparison: a result of 0 or more from GetActivePartyMemberID marks the unit as in
            // the active party.
            if( QUEST_CONFIRM_MODE_6 == true && mb_SelectEmptyMember == true ) {
                // クエスト使用時パーティメンバーの使用チェック.
                if( ClientData.m_PartyInfo.GetActivePartyMemberID( ClientData.m_PlayerUnitsSort[i].instance_id ) >= 0 ){
                    selFlag = true;
                }else{
                    selFlag = false;
                }
            }

            unit = o.GetComponentInChildren<UnitPanel>();
            // リーダーはクエスト管理では詳細長押しのみ可能
            if( mb_ChoiceLeader == false &&  ClientData.m_PlayerUnitsSort[ i ].IsLeader() ){
                unit.Setup( ClientData.m_PlayerUnitsSort[i], -1, true, false, false, UnitPanel.FUNC.DETAIL_LONG, true );
                unit.selectedPanel.enabled = false;
            }else{
                unit.Setup( ClientData.m_PlayerUnitsSort[i], -1, selFlag, false, false, UnitPanel.FUNC.DETAIL );
            }

            // ボタン初期設定
            unit.ReadyButton( setButtonIndex, "Unit", gameObject, "UnitLong", gameObject );
            if( QUEST_CONFIRM_MODE_6 == true  ){
                if (ClientData.m_PartyInfo.GetActivePartyMemberID( unit.unit.instance_id ) >= 0 ){
                    // 選抜メンバーの表示.
                    unit.ShowPartyPos( true );

                    //特殊クエストのパーティ設定時、空きスロットの表示(使用非使用は無効化).
                    if( mb_SelectEmptyMember == true ){
                        unit.ShowUse( true, true );
                    }
                }
            }
            ++setButtonIndex;

            //name設定
            o.name = string.Format( "{0:000}", m_List.Count );
            //追加
            m_List.Add( unit );
        }

        // Shows owned units over the maximum the player may hold, as "count/max".
        m_LabelBoxNum.text = "" +ClientData.m_PlayerUnitsSort.Count +"/" +ClientData.m_ComPlayerData.max_unit;
        m_Grid.repositionNow = true;
    }

    // ページ数だけ更新した際の再設定処理
    void SetUnitPageList()
    {
        int i;
        if( m_List != null && m_List.Count > 0) {
            for( i = 0; i < m_List.Count; ++i ) {
                if( m_OriginalButton != m_List[i].transform ){
                    Destroy( m_List[i].transform.gameObject );
                    // Destroy takes effect only at the end of the frame, so the clone is detached
                    // now so it is out of the parent before the grid repositions.
                    m_List[i].transform.parent = null;
                }
            }

            // 消したリストを空にする
            m_List.Clear();

            Util.GcCollect();
        }

        m_DragPanel.ResetPosition();

        if( m_List != null )
        {
            m_List.Clear();
        }else
        {
            m_List = new List<UnitPanel>();
        }

        // ボタンを作る
        bool selFlag = false;
        Transform o = null;
        UnitPanel unit = null;
        int startIndex = m_NowPage * GlobalDefines.UnitList_UsePagingCount;
        int endIndex = startIndex + GlobalDefines.UnitList_UsePagingCount;
        int setButtonIndex = 0;

        for( i = startIndex; i < endIndex; ++i ) {
            if( i >= ClientData.m_PlayerUnitsSort.Count ) {
                break;
            }

            if( m_List.Count == 0 ) {
                o = m_OriginalButton;
            }else {
                o = Instantiate( m_OriginalButton, Vector3.zero, Quaternion.identity ) as Transform;
                o.parent = m_OriginalButton.parent;
                o.localPosition = Vector3.zero;
                o.localScale = Vector3.one;
            }

            unit = o.GetComponentInChildren<UnitPanel>();

            // 有効チェック.
            if( ClientData.m_PlayerUnitsSort[i] == m_SelectUnit ) {
                selFlag = true;
            }else {
                selFlag = false;
                if( QUEST_CONFIRM_MODE_6 == true && mb_SelectEmptyMember == true ){
                    ulong instance_id = ClientData.m_PlayerUnitsSort[i].instance_id;
                    if( ClientData.m_PartyInfo.GetActivePartyMemberID( instance_id ) >= 0 ){
                        selFlag = true;
                    }
                }
            }

            // リーダーはクエスト管理では詳細長押しのみ可能
            if( mb_ChoiceLeader == false && ClientData.m_PlayerUnitsSort[ i ].IsLeader() ){
                unit.Setup( ClientData.m_PlayerUnitsSort[i], -1, true, false, false, UnitPanel.FUNC.DETAIL_LONG, true );
                unit.selectedPanel.enabled = false;
            }else{
                unit.Setup( ClientData.m_PlayerUnitsSort[i], -1, selFlag, false, false, UnitPanel.FUNC.DETAIL );
            }

            // ボタン初期設定
            unit.ReadyButton( setButtonIndex, "Unit", gameObject, "UnitLong", gameObject );
            if ( QUEST_CONFIRM_MODE_6 == true && ClientData.m_PartyInfo.GetActivePartyMemberID( unit.unit.instance_id ) >= 0 ){
                // 選抜メンバーの表示.
                unit.ShowPartyPos( true );

                //特殊クエストのパーティ設定時、空きスロットの表示(使用非使用は無効化).
                if( mb_SelectEmptyMember == true ){
                    unit.ShowUse( true, true );
                }
            }
            ++setButtonIndex;

            //name設定
            o.name = string.Format( "{0:000}", m_List.Count );
            //追加
            m_List.Add( unit );
        }

        // Grid layout and then the drag range are refreshed, so scrolling fits the new page's
        // panel count.
        m_Grid.repositionNow = true;

        // ドラッグパネル制御
        m_UnitList.SetDraggablePanelPosAndRange();
    }

    /// <summary>
    /// Re-runs Setup on the existing panels with the current data for m_NowPage and creates
    /// nothing; a null unit is skipped without using up a panel.
    /// </summary>
    void ResetUnitList()
    {
        bool selFlag = false;
        int startIndex = m_NowPage * GlobalDefines.UnitList_UsePagingCount;
        int endIndex = startIndex + GlobalDefines.UnitList_UsePagingCount;
        int setButtonIndex = 0;

        for( int i = startIndex; i < endIndex; ++i ) {
            if( i >= ClientData.m_PlayerUnitsSort.Count ){
                break;
            }

            if( ClientData.m_PlayerUnitsSort[i] != null ) {
                if( ClientData.m_PlayerUnitsSort[i] == m_SelectUnit ) {
                    selFlag = true;
                } else {
                    selFlag = false;
                    if( QUEST_CONFIRM_MODE_6 == true && mb_SelectEmptyMember == true ){
                        ulong instance_id = ClientData.m_PlayerUnitsSort[i].instance_id;
                        if( ClientData.m_PartyInfo.GetActivePartyMemberID( instance_id ) >= 0 ){
                            selFlag = true;
                        }
                    }
                }

                // リーダーはクエスト管理では詳細長押しのみ可能
                if( mb_ChoiceLeader == false && ClientData.m_PlayerUnitsSort[ i ].IsLeader() ){
                    m_List[setButtonIndex].Setup( ClientData.m_PlayerUnitsSort[i], -1, true, false, false, UnitPanel.FUNC.DETAIL_LONG, true );
                    m_List[setButtonIndex].selectedPanel.enabled = false;
                }else{
                    m_List[setButtonIndex].Setup( ClientData.m_PlayerUnitsSort[i], -1, selFlag, false, false, UnitPanel.FUNC.DETAIL );
                }
                // Party position and use markers are only turned on here; a panel reused from a
                // unit that has since left the party keeps whatever Setup leaves.
                if ( QUEST_CONFIRM_MODE_6 == true && ClientData.m_PartyInfo.GetActivePartyMemberID( m_List[setButtonIndex].unit.instance_id ) >= 0 ){
                    // 選抜メンバーの表示.
                    m_List[setButtonIndex].ShowPartyPos( true );

                    //特殊クエストのパーティ設定時、空きスロットの表示(使用非使用は無効化).
                    if( mb_SelectEmptyMember == true ){
                        m_List[setButtonIndex].ShowUse( true, true );
                    }
                }

                ++setButtonIndex;
            }
        }
    }

    /*
     * ページ送り.
     * ページ数を１つ戻して再設定
     */
    private void ClickBackPage()
    {
        // Same rounded-up page count as SetUnitList; stepping back from page 0 wraps to the last
        // page, so with 3 pages index 0 becomes 2.
        int pageSize = ClientData.m_PlayerUnitsSort.Count / GlobalDefines.UnitList_UsePagingCount;
        if( ClientData.m_PlayerUnitsSort.Count % GlobalDefines.UnitList_UsePagingCount != 0 ){
            pageSize += 1;
        }
        m_NowPage -= 1;

        // 0以下
        if( m_NowPage < 0 ){
            m_NowPage = pageSize - 1;
        }

        m_UnitList.SetPageNumber( m_NowPage + 1, pageSize );
        // Saved in the shared static, so SetUnitList can restore this page the next time the party
        // list opens.
        UIMenuCtrl.m_UnitListPage = m_NowPage;

        // ページ設定をやり直す
        SetUnitPageList();
    }

    /*
     * ページ送り.
     * ページ数を１つ進めて再設定
     */
    private void ClickNextPage()
    {
        // Stepping past the last page wraps to page 0; with 3 pages, index 2 becomes 0.
        int pageSize = ClientData.m_PlayerUnitsSort.Count / GlobalDefines.UnitList_UsePagingCount;
        if( ClientData.m_PlayerUnitsSort.Count % GlobalDefines.UnitList_UsePagingCount != 0 ){
            pageSize += 1;
        }
        m_NowPage += 1;

        // ページ数を超えていた場合は初期位置に戻す
        if( m_NowPage >= pageSize ){
            m_NowPage = 0;
        }

        m_UnitList.SetPageNumber( m_NowPage + 1, pageSize );
        UIMenuCtrl.m_UnitListPage = m_NowPage;

        // ページ設定をやり直す
        SetUnitPageList();
    }

}
