/*
 * Runs a menu screen where the player picks exactly two units from a paged unit list and saves
 * them as party members 4 and 5. Update drives a state machine on m_Mode: it builds or refreshes
 * the list, opens the menu, shows an instruction dialog once, then handles taps, long presses,
 * paging and the confirm button from mode 100. Picks live in m_List_SubMemberData. They survive a
 * trip to the unit detail screen because m_DetailFlag makes Reset keep them and makes Update
 * refresh the panels instead of rebuilding them. The shown page is written to the shared
 * UIMenuCtrl page fields and is restored from them only when the last list group was PARTY.
 */
using System.Collections.Generic;
using UnityEngine;

public class MMExtraParty_list : UIMenuCtrl {
    public UIGrid				m_Grid;
    public UIDraggablePanel		m_DragPanel;

    /// <summary>
    /// Panels for the current page only; the first entry reuses m_BaseIcon and the rest are clones
    /// under the same parent.
    /// </summary>
    List<UnitPanel>				m_List = null;
    public Transform			m_BaseIcon = null;

    public MMUnitList			m_UnitList;

    /// <summary>
    /// Zero-based index of the page being shown.
    /// </summary>
    int							m_NowPage = 0;

    /// <summary>
    /// Panel chosen by a tap in mode 100 and toggled in mode 101.
    /// </summary>
    UnitPanel					m_SelectPanel = null;
    /// <summary>
    /// Picked units in pick order, capped at SELECT_MAX by the toggle in mode 101; index plus one
    /// is the number shown on a panel, and index i is saved as member ID 4 + i.
    /// </summary>
    [SerializeField]
    List<MasterDataRTD.UnitData>m_List_SubMemberData = null;

    [SerializeField]
    UILabel 					m_Label_SelectNum = null;

    Dialog						m_Dialog = null;
    /// <summary>
    /// Set once the player dismisses the instruction dialog so it shows only once; Reset clears it
    /// unless the menu is returning from the detail screen.
    /// </summary>
    bool						mb_CheckInstDialog = false;

    /// <summary>
    /// True while the detail screen opened by a long press is up; it tells Reset to keep panels and
    /// picks and tells mode 0 to refresh instead of rebuild.
    /// </summary>
    bool						m_DetailFlag = false;

    /// <summary>
    /// Number of units to pick; confirming needs exactly this many.
    /// </summary>
    readonly int				SELECT_MAX = 2;

    protected override void Start()
    {
        base.Start();

        // Sets capacity only; the list starts empty.
        m_List_SubMemberData = new List<MasterDataRTD.UnitData>(SELECT_MAX);
    }

    public override void Reset()
    {
        base.Reset();
        m_MyMode = UIMainMenu.MENU_MODE.EXTRA_PARTY_LIST;
        m_BackMode = UIMainMenu.MENU_MODE.SELECT_QUEST;

        m_TitleKey			= "MT_UNIT_PARTY_LIST";
        m_UnderMessageKey	= "MS_UNIT_PARTY_LIST";
        m_HelpKey			= "MH_UNIT_PARTY_LIST";

        // Returning from detail skips this teardown, so the page and the picks are intact when the
        // menu reopens.
        if (m_DetailFlag == false)
        {
            if (m_List != null && m_List.Count > 0)
            {
                for (int i=0; i<m_List.Count; ++i)
                {
                    // The base icon is kept because it is the template that later clones are
                    // copied from.
                    if (m_BaseIcon != m_List[i].transform)
                    {
                        GameObject.Destroy(m_List[i].transform.gameObject);
                    }
                }
                m_List.Clear();
                Util.GcCollect();
            }
            m_List_SubMemberData.Clear();
            mb_CheckInstDialog = false;
        }
        // Paging callbacks are cleared here and set again in mode 2 once the menu is open.
        m_UnitList.SetPagingCallback(null, null, null, false);
    }

    void Update()
    {
        if (BaseUpdate() == false)
            return;

        switch (m_Mode)
        {
            case 0:
                // Waits until the previous menu's close count has run out before touching panels.
                if (m_CloseMenuCount <= 0)
                {
                    if (m_DetailFlag == true)
                    {
                        m_SubMenuCtrl.SetActive(true);
                        ResetUnitList();
                        m_DetailFlag = false;
                    }
                    else
                    {
                        // ユニットボックスセット
                        SetUnitList();
                    }

                    UpdateText();

                    m_Mode++;
                }
                break;

            case 1:
                // メニュー開けるよ
                Open();
                m_Mode++;
                break;

            case 2:
                // Once opening finishes, paging callbacks are set and the unit count is checked
                // before input starts.
                if (openRequest == false)
                {
                    menuActive = true;
                    // ページングコールバックをセット
                    if (m_UnitList.GetUsePaging() == true)
                    {
                        m_UnitList.SetPagingCallback(this.gameObject, "ClickBackPage", "ClickNextPage", true);
                    }
                    
                    // 一体も編成済みユニットがいない場合
                    if (ClientData.m_PlayerUnits.Count < 5)
                    {
                        // With fewer than five player units the error dialog opens, and mode 1002
                        // sends the player back on OK.
                        m_Dialog = Dialog.Open1B("DLG_ERR_UNDER_UNIT", "BTN_OK", true);
                        m_Mode = 1002;
                    }
                    else
                    {
                        // が、未解放のままなにも編成せずに出てしまう人もたまにいるので
                        // ゴレンジャーは編成しといて、みたいなダイアログを出して必ず3体編成させたい。
                        if (mb_CheckInstDialog == true)
                        {
                            // Goes straight to input when the instruction dialog was already seen.
                            m_Mode = 100;
                        }
                        else
                        {
                            string message = GameText.Get("DLG_DINOSAUR_INST_PARTY");
                            // The dialog text gets the number of picks still missing; with one
                            // unit already picked this is 2 - 1 = 1.
                            int iLastCount = SELECT_MAX - m_List_SubMemberData.Count;
                            message = string.Format(message, iLastCount);
                            m_Dialog = Dialog.Open1B_Direct(message, "BTN_OK", true);
                            m_Mode++;
                        }
                    }
                }
                break;

            case 3:
                // Stays here until the dialog's single button is pressed.
                if (m_Dialog.dmode == Dialog.DMODE.BUTTON1)
                {
                    mb_CheckInstDialog = true;
                    m_Mode = 100;
                }
                break;

            case 100:
                // A close request takes priority over every other input.
                if(closeRequest == true){
                    Close(true);
                    break;
                }

                // ページングアウトしてきた
                if (m_UnitList.NowAnimation()) {
                    // While the list is paging, input is held in mode 3000 until the animation
                    // ends.
                    m_Mode = 3000;
                    break;
                }

                // ユニットソートがかかった
                if (MainMenu.m_UnitSortSw)
                {
                    // The flag is cleared first so one sort causes one refresh; panels are
                    // refilled in the new order of m_PlayerUnitsSort.
                    MainMenu.m_UnitSortSw = false;
                    ResetUnitList();
                    ResetButton();
                    break;
                }

                // クリック
                if(isClick)
                {
                    // A tap on an object without a UnitPanel only resets the button state.
                    UnitPanel box =lastHitGO.GetComponent<UnitPanel>();
                    if( null != box	)
                    {
                        if( box.unit != null )
                        {
                            // Panels already marked selected, or holding a unit with member ID 1
                            // to 3, are ignored; any other panel goes to mode 101 to toggle.
                            if( box.selected == false && IsSelectable(box.unit) )
                            {
                                m_SelectPanel = box;
                                m_Mode ++;
                            }
                        }
                    }
                    // 背景のはずれ値等をセット
                    ResetButton();
                    break;
                }

                // ロングプレス
                if(isLongPress)
                {
                    // 詳細管理
                    // ダイアログ中はここではしない
                    if( Singleton<ResidentManager>.Instance.m_DialogCollider.enabled == true )
                    {
                        // Long presses are dropped while the dialog collider is enabled.
                        ResetButton();
                        break;
                    }
                    if( null != longPressButton )
                    {
                        UnitPanel box = longPressedGO.GetComponent<UnitPanel>();
                        if( null != box	)
                        {
                            // Set before opening detail so Reset keeps the current panels and
                            // picks.
                            m_DetailFlag = true;
                            MMUnitDetail.SetUnitData(box.unit);
                            parentUI.SendMessage("UnitDetail");
                            // Mode 103 only waits for the close request.
                            m_Mode = 103;
                        }
                    }
                    // 背景のはずれ値等をセット
                    ResetButton();
                    break;
                }
                break;

            case 101:
                // 選択
                if (m_List_SubMemberData.Contains(m_SelectPanel.unit))
                {
                    // A unit that is already picked is unpicked and its number cleared.
                    Singleton<SoundManager>.Instance.PlaySE(SoundManager.SEID.SEIDPanelDisconnect);
                    m_List_SubMemberData.Remove(m_SelectPanel.unit);
                    m_SelectPanel.SetNumber(0);
                }
                else
                {
                    // Once two units are picked, new picks are ignored until one is removed.
                    if (m_List_SubMemberData.Count < SELECT_MAX)
                    {
                        Singleton<SoundManager>.Instance.PlaySE(SoundManager.SEID.SEIDPanelSelect);
                        m_List_SubMemberData.Add(m_SelectPanel.unit);
                        // The new pick's number is the list size, so the second pick shows 2.
                        m_SelectPanel.SetNumber(m_List_SubMemberData.Count);
                    }
                }

                // Renumbers the remaining picks by list position; removing the first of two picks
                // turns the other's 2 into 1.
                UpdateSelectNumber();

                UpdateText();

                m_Mode = 100;
                break;

            case 103:
                if (closeRequest == true) {
                    Close (true);
                }
                break;

            case 1000:
                // Confirming needs exactly SELECT_MAX picks; otherwise an error dialog returns to
                // mode 100 on OK.
                if (SELECT_MAX == m_List_SubMemberData.Count)
                {
                    for (int i = 0; i < m_List_SubMemberData.Count; i++)
                    {
                        ulong instanceId    = m_List_SubMemberData[i].instance_id;
                        // Pick 0 becomes member ID 4 and pick 1 becomes member ID 5, values that
                        // IsSelectable still allows to be picked.
                        int gameID          = (4 + i);
                        ClientData.SetUnitMemberID(instanceId, gameID, true);
                    }
                    // 継続とゲストの保存
                    StartCoroutine(Singleton<ComManager>.Instance.FormUnits());
                    // Mode 2000 polls ComManager.IsEnd and moves on to helper selection only when
                    // it reports true.
                    m_Mode = 2000;
                }
                else
                { 
                    m_Dialog = Dialog.Open1B("DLG_ERR_UNDER_SELECT", "BTN_OK", true);
                    m_Mode++;
                }
                break;

            case 1001:
                if (m_Dialog.dmode == Dialog.DMODE.BUTTON1)
                {
                    m_Mode = 100;
                }
                break;

            case 1002:
                if (m_Dialog.dmode == Dialog.DMODE.BUTTON1)
                {
                    // After the OK the menu goes back, and mode 1003 closes it on the close
                    // request.
                    MainMenu.Instance.ChangeMenu(UIMainMenu.MENU_MODE.BACK, false);
                    m_Mode ++;
                }
                break;

            case 1003:
                if (closeRequest == true)
                {
                    Close (true);
                }
                break;

            // 戦犯が処理を終えたら戻る
            case 2000:
                if (ComManager.IsEnd())
                {
                    MainMenu.Instance.ChangeMenu(UIMainMenu.MENU_MODE.SELECT_HELPER, false);
                    Close (true);
                }
                break;

            case 3000:
                // Returns to input once the paging animation stops; a close request is still
                // honored meanwhile.
                if (m_UnitList.NowAnimation() == false) {
                    m_Mode = 100;
                    ResetButton ();
                }
                if (closeRequest == true) {
                    Close (true);
                }
                break;
        }
    }

    /******************
    * ユニット一覧の初期化処理
    * 追加したユニットなどは
    * #でデフォにセットされるので、そっち参照
    ******************/
    void SetUnitList()
    {
        // ページ管理
        int iMax = (((ClientData.m_PlayerUnitsSort.Count) / (int)GlobalDefines.UnitList_UsePagingCount));
        // Page count rounds up: 45 units with a page size of 20 give 45 / 20 = 2, plus 1 for the
        // remainder, so 3 pages.
        if ((ClientData.m_PlayerUnitsSort.Count % (int)GlobalDefines.UnitList_UsePagingCount) != 0)
        {
            iMax ++;
        }

        // BoxにFavoriteボタンを表示させるか
        // 選択だと必要ないと思うんだけど……
        m_UnitList.UseOriginalButton(MMUnitList.USE_ORIGINAL_BUTTON.ORIGINAL_BUTTON_UNIT);

        // Paging is turned on only when the units fill more than one page.
        if (ClientData.m_PlayerUnitsSort.Count > GlobalDefines.UnitList_UsePagingCount) 
        {
            m_UnitList.UsePagingList(true);
        }
        else
        {
            // ページを使用しないなら常に最初のページへ
            m_UnitList.UsePagingList(false);
            m_NowPage = 0;
        }
        m_SubMenuCtrl.SetActive(true);
        // Panel, grid and template are fetched after the paging mode is set, from MMUnitList's
        // active list.
        m_DragPanel = m_UnitList.GetActiveDraggablePanel();
        m_Grid = m_UnitList.GetActiveGrid();

        m_BaseIcon = m_UnitList.GetActiveOriginalButton();

        // A page stored by another list group is not reused; only an earlier visit to the PARTY
        // group restores its page.
        if (UIMenuCtrl.m_UnitListGroup != UIMenuCtrl.ULGroup.PARTY) {
            m_DragPanel.ResetPosition();
            m_NowPage = 0;
        } else if (UIMenuCtrl.m_UnitListPage != m_NowPage) {
            m_NowPage = UIMenuCtrl.m_UnitListPage;
        }

        UIMenuCtrl.m_UnitListGroup = UIMenuCtrl.ULGroup.PARTY;

        // Clamps a stored page that no longer exists; page 3 with only 3 pages (0 to 2) becomes 2.
        if (m_NowPage >= iMax) {
            m_NowPage = iMax - 1;
            m_DragPanel.ResetPosition ();
        }

        // ページラベルをセット
        m_UnitList.SetPageNumber(m_NowPage + 1, iMax);

        // 開いたページ数を保存
        UIMenuCtrl.m_UnitListPage = m_NowPage;

        // 中身があったらそれ動かすだけ
        if (m_List != null && m_List.Count > 0)
        {
            // Existing panels are refilled instead of rebuilt, which avoids new instantiation.
            ResetUnitList();
            return;
        }

        // アイテム作り
        m_List = new List<UnitPanel>();

        bool isLock = false;
        Transform newBut = null;
        UnitPanel box = null;

        // Page 1 with a page size of 20 covers indices 20 to 39, cut short at the end of the
        // sorted list.
        int iStart = m_NowPage * GlobalDefines.UnitList_UsePagingCount;
        int iEnd = iStart + GlobalDefines.UnitList_UsePagingCount;
        int iCount=0;

        for (int i = iStart; i < iEnd; ++i)
        {
            if (i >= ClientData.m_PlayerUnitsSort.Count)
            {
                break;
            }
            // The first panel reuses the base icon; later ones are clones under the same parent
            // with zero local position and unit scale so the grid can lay them out.
            if (m_List.Count == 0)
            {
                newBut = m_BaseIcon;
            }
            else
            {
                newBut = GameObject.Instantiate(m_BaseIcon, Vector3.zero, Quaternion.identity ) as Transform;
                newBut.parent = m_BaseIcon.parent;
                newBut.localPosition = Vector3.zero;
                newBut.localScale = Vector3.one;
            }

            if (IsSelectable(ClientData.m_PlayerUnitsSort[i]) == false)
            {
                isLock = true;
            }
            else
            {
                isLock = false;
            }
            box = newBut.GetComponentInChildren<UnitPanel>();
            box.Setup(ClientData.m_PlayerUnitsSort[i], -1, isLock, false, false, UnitPanel.FUNC.DETAIL);
            box.ReadyButton(iCount, "Unit", this.gameObject, "UnitLong", this.gameObject);
            iCount ++;

            // Names are the zero-padded list index; index 7 becomes 007.
            newBut.name = string.Format ("{0:000}", m_List.Count);

            // Units already in an active party slot above 2 are added as picks, so existing
            // members start out selected.
            if (ClientData.m_PartyInfo.GetActivePartyMemberID(box.unit.instance_id) > 2)
            {
                m_List_SubMemberData.Add(ClientData.m_PlayerUnitsSort[i]);
                box.ShowPartyPos(false);
            }

            m_List.Add(box);
        }

        // Sorting after the loop orders and numbers the picks collected above.
        SortPanelList();

        // Asks the grid to lay out the new panels.
        m_Grid.repositionNow = true;
    }

    /********************
    * ユニットリストのデータ再構築処理
    ********************/
    void ResetUnitList()
    {
        bool isLock = false;
        // Reuses the panels in m_List by index for the current page, so it depends on the page
        // having been built with at least as many panels as units.
        int iStart = m_NowPage * GlobalDefines.UnitList_UsePagingCount;
        int iEnd = iStart + GlobalDefines.UnitList_UsePagingCount;
        int iCount = 0;

        for (int i = iStart; i < iEnd; ++i)
        {
            if (i>=ClientData.m_PlayerUnitsSort.Count)
            {
                break;
            }
            // Null units are skipped without using a panel, so later units move up one slot.
            if (ClientData.m_PlayerUnitsSort[i] != null)
            {
                if (IsSelectable(ClientData.m_PlayerUnitsSort[i]) == false)
                {
                    isLock = true;
                }
                else
                {
                    isLock = false;
                }

                m_List[iCount].Setup(ClientData.m_PlayerUnitsSort[i], -1, isLock, false, false, UnitPanel.FUNC.DETAIL);
                // 既に選択済みかチェック
                for (int j = 0; j < m_List_SubMemberData.Count; ++j)
                {
                    // A picked unit's panel gets its pick position plus one; SortPanelList below
                    // renumbers it by sorted order.
                    if (m_List[iCount].unit.instance_id == m_List_SubMemberData[j].instance_id)
                    {
                        m_List[iCount].SetNumber(j + 1);
                        m_List[iCount].ShowPartyPos(false);
                    }
                }
                iCount ++;
            }
        }

        SortPanelList ();
    }

    /*******************
    * テキストラベル更新
    *******************/
    void UpdateText()
    {
        // Shows the picks against the limit, e.g. 1/2.
        m_Label_SelectNum.text = m_List_SubMemberData.Count.ToString() + "/" + SELECT_MAX.ToString();
    }

    /*******************
    * 決定ボタンが押されたときの処理
    *******************/
    void ClickGo()
    {
        // Confirm is accepted only in the input mode, so taps during dialogs, paging or saving are
        // ignored.
        if (m_Mode == 100)
        {
            Singleton<SoundManager>.Instance.PlaySE(SoundManager.SEID.SEIDButtonOK);
            m_Mode = 1000;
        }
    }

    /************************
    * 選択順でソート
    * その後、そのリストを
    * 参照してナンバリング
    ************************/
    void SortPanelList()
    {
        // 選択順でソート
        int iMinNum = 0;
        MasterDataRTD.UnitData tmpData = null;
        // Reorders the picks themselves, so the numbers shown and the member IDs saved in mode
        // 1000 follow the sorted order.
        for (int i = 0; i < m_List_SubMemberData.Count - 1; ++i)
        {
            iMinNum = i;
            for (int j = (i + 1); j < m_List_SubMemberData.Count; ++j)
            {
                // This is a selection sort in ascending member_id order, since the smaller id
                // wins. For ids 4 and 5 the unit with 4 gets number 1. Picks that are not in the
                // party yet usually have member_id 0 and are kept at the end.
                if (m_List_SubMemberData[j].member_id != 0 && (m_List_SubMemberData[iMinNum].member_id == 0 || m_List_SubMemberData[j].member_id < m_List_SubMemberData[iMinNum].member_id))
                {
                    iMinNum = j;
                }
            }
            if (iMinNum != i)
            {
                // 入れ替え
                tmpData = m_List_SubMemberData[i];
                m_List_SubMemberData[i] = m_List_SubMemberData[iMinNum];
                m_List_SubMemberData[iMinNum] = tmpData;
            }
        }

        // セット
        for (int i = 0; i < m_List_SubMemberData.Count; ++i)
        {
            // Picks whose unit has no panel on this page are skipped but keep their position, so
            // numbers on this page can start above 1.
            for( int j = 0; j < m_List.Count; ++j )
            {
                if (m_List[j].unit.instance_id == m_List_SubMemberData[i].instance_id)
                {
                    m_List[j].SetNumber(i + 1);
                    break;
                }
            }
        }
    }

    /************************
    * ユニットが選択可能かどうか
    * ゲスト、継続は選択できない
    ************************/
    bool IsSelectable(MasterDataRTD.UnitData unit)
    {
        bool isSelect = true;

        // Member IDs 1 to 3 lock a unit, while 0 and values of 4 and up are selectable; 2 is
        // locked and 5 is not.
        if ((unit.member_id < 4) && (unit.member_id > 0))
        {
            isSelect = false;
        }

        return isSelect;
    }

    /**********************
    * 開いたページをセットしなおしてマジで
    * 新規にボタンを用意するやつ
    * GCが強いので使わないでいいなら使わないでほしいやつ
    **********************/
    void SetUnitPageList()
    {
        int i = 0;
        // 中身があったらそれを破壊する
        if (m_List != null && m_List.Count > 0)
        {
            // BaseIconを残して破壊
            for (i=0; i<m_List.Count; ++i)
            {
                if (m_BaseIcon != m_List[i].transform)
                {
                    GameObject.Destroy(m_List[i].transform.gameObject);
                    // Destroy takes effect at the end of the frame, so unparenting removes the
                    // panel from the grid before the new layout.
                    m_List[i].transform.parent = null;
                }
            }
            m_List.Clear();
            Util.GcCollect();
        }

        // もとの位置に戻す
        m_DragPanel.ResetPosition();

        if (m_List != null)
        {
            m_List.Clear();
        }
        else
        {
            m_List = new List<UnitPanel>();
        }

        // Unlike SetUnitList, panels here get the unit's favorite flag and a lock value of false,
        // and no picks are collected from party data.
        bool isLock = false;
        Transform newBut = null;
        UnitPanel box = null;

        int iStart = m_NowPage * GlobalDefines.UnitList_UsePagingCount;
        int iEnd = iStart + GlobalDefines.UnitList_UsePagingCount;
        int iCount=0;

        for (i = iStart; i < iEnd; ++i)
        {
            if (i >= ClientData.m_PlayerUnitsSort.Count)
            {
                break;
            }
            if (m_List.Count == 0)
            {
                newBut = m_BaseIcon;
            }
            else
            {
                newBut = GameObject.Instantiate(m_BaseIcon, Vector3.zero, Quaternion.identity ) as Transform;
                newBut.parent = m_BaseIcon.parent;
                newBut.localPosition = Vector3.zero;
                newBut.localScale = Vector3.one;
            }

            box = newBut.GetComponentInChildren<UnitPanel>();
            // Favorite
            bool isFavorite = (ClientData.m_PlayerUnitsSort[i].favorite == ItemData.FAVORITE.ON);
            box.Setup(ClientData.m_PlayerUnitsSort[i], -1, isLock, false, isFavorite, UnitPanel.FUNC.DETAIL);
            // Active party members in slots above 2 lose their party position and in-use markers.
            if (ClientData.m_PartyInfo.GetActivePartyMemberID(box.unit.instance_id) > 2)
            {
                box.ShowPartyPos(false);
                // 使用中フラグは消しちゃう
                box.ShowUse(false, false);
            }
            box.ReadyButton(iCount, "Unit", this.gameObject, "UnitLong", this.gameObject);
            iCount++;

            newBut.name = string.Format ("{0:000}", m_List.Count);
            m_List.Add(box);
        }
        // Picks kept from other pages get numbered here when their panel is on this page.
        SortPanelList();
        
        m_Grid.repositionNow = true;
    }

    /*********************
    * ページングバックされたときの処理
    *********************/
    void ClickBackPage()
    {
        int iMax = (((ClientData.m_PlayerUnitsSort.Count) / (int)GlobalDefines.UnitList_UsePagingCount));
        if ((ClientData.m_PlayerUnitsSort.Count % (int)GlobalDefines.UnitList_UsePagingCount) != 0)
        {
            iMax ++;
        }

        m_NowPage --;
        // Going back from the first page wraps to the last; with 3 pages, 0 becomes 2.
        if (m_NowPage < 0)
        {
            m_NowPage = iMax-1;
        }
        // ページラベルをセット
        m_UnitList.SetPageNumber(m_NowPage + 1, iMax);
        // Stored in the shared field so SetUnitList can restore this page later.
        UIMenuCtrl.m_UnitListPage = m_NowPage;

        SetUnitPageList();
    }

    /*********************
    * ページング始まったとき
    *********************/
    void ClickNextPage()
    {
        int iMax = (((ClientData.m_PlayerUnitsSort.Count) / (int)GlobalDefines.UnitList_UsePagingCount));
        if ((ClientData.m_PlayerUnitsSort.Count % (int)GlobalDefines.UnitList_UsePagingCount) != 0)
        {
            iMax ++;
        }

        m_NowPage ++;
        // Going past the last page wraps to 0.
        if (m_NowPage >= iMax)
        {
            m_NowPage = 0;
        }
        // ページラベルをセット
        m_UnitList.SetPageNumber(m_NowPage + 1, iMax);

        UIMenuCtrl.m_UnitListPage = m_NowPage;

        SetUnitPageList();
    }

    /********************
    * 選択番号セット
    ********************/
    void UpdateSelectNumber()
    {
        // Sets numbers only for picks that have a panel on this page; the panel of a removed pick
        // is cleared by the caller.
        for (int i=0; i<m_List_SubMemberData.Count; ++i)
        {
            if (m_List_SubMemberData[i] == null)
            {
                continue;
            }

            for (int j=0; j<m_List.Count; ++j)
            {
                if (m_List_SubMemberData[i].instance_id == m_List[j].unit.instance_id)
                {
                    m_List[j].SetNumber(i + 1);
                    break;
                }
            }
        }
    }
}
