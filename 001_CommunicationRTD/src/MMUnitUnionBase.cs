/*
 * Drives the menu where the player picks the base unit for a level-up: it shows the sorted player
 * units one page at a time as panels and hands the chosen unit on to the union menu. Update runs a
 * numbered state machine in m_Mode: it waits for the previous menu to close, loads icons, builds
 * the list and opens, then at 100 handles sort changes, taps and long presses. It uses 101 while
 * the unit dialog is open, 102 after opening details and 1000 while the list animates.
 * SetUnitList, SetUnitPageList and ResetUnitList all fill panels from ClientData.m_PlayerUnitsSort
 * for the slice selected by m_NowPage. The page and list group are kept in UIMenuCtrl static
 * fields, so the page survives leaving this menu and coming back.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class MMUnitUnionBase : UIMenuCtrl
{
    /// <summary>
    /// These three references are overwritten in SetUnitList with the active draggable panel, grid
    /// and template button taken from m_UnitList, so any values assigned in the inspector are
    /// replaced once the list is built.
    /// </summary>
    public UIDraggablePanel m_DragPanel;
    public UIGrid m_Grid;
    public Transform m_OriginalButton;
    /// <summary>
    /// Panels for the current page in display order; the first is built on the template button
    /// itself and the rest on clones of it.
    /// </summary>
    private List<UnitPanel> m_List;
    public Dialog m_Dialog;
    [SerializeField] private UILabel m_LabelBoxNum;

    /// <summary>
    /// Unit picked by a tap in state 100, held while the unit dialog (state 101) decides what to do
    /// with it.
    /// </summary>
    public MasterDataRTD.UnitData m_SelectUnit = null;

    // ユニットリスト
    public MMUnitList m_UnitList;
    /// <summary>
    /// Zero-based page index, mirrored into UIMenuCtrl.m_UnitListPage whenever it changes.
    /// </summary>
    private int m_NowPage;

    //==========================================================================
    // MonoBehaviour
    //==========================================================================
    protected override void Start()
    { 
        base.Start();
    }

    /// <summary>
    /// Besides setting this menu's mode, back target and text keys, tears down the built list:
    /// panels whose transform differs from the template button are destroyed, the list is emptied
    /// and paging callbacks are cleared, so the next SetUnitList builds the panels again.
    /// </summary>
    public override void Reset()
    {
        base.Reset();
        
        m_MyMode = UIMainMenu.MENU_MODE.UNIT_UNION_BASE;
        m_BackMode = UIMainMenu.MENU_MODE.UNIT_MENU;
        m_TitleKey = "MT_UNIT_LVUP_BASE";
        m_UnderMessageKey = "MS_UNIT_LVUP_BASE";
        m_HelpKey = "MH_UNIT_LVUP_BASE";

        if (m_List != null && m_List.Count > 0)
        {
            for (int i = 0; i < m_List.Count; ++i)
            {
                if (m_OriginalButton != m_List[i].transform)
                {
                    GameObject.Destroy(m_List[i].transform.gameObject);
                }
            }
            m_List.Clear();
            Util.GcCollect();
        }

        m_UnitList.SetPagingCallback(null, null, null, false);
    }

    protected void Update()
    {
        if (!BaseUpdate())
        {
            return;
        }

        switch (m_Mode)
        {
        // State 0 only waits until the previous menu has finished closing (m_CloseMenuCount back
        // to zero).
        case 0:
            if (m_CloseMenuCount > 0)
            {
                break;
            }
            ++m_Mode;
            break;
        case 1:
            // Icon loads are requested here and state 2 waits for IsLoading to turn false before
            // building panels, so the icons exist when the panels are set up.
            Singleton<IconAssetBundleManager>.Instance.SetRequestUnitIconByPlayerUnits(true);
            Singleton<IconAssetBundleManager>.Instance.SetRequestAcceIconByPlayerAcces();
            ++m_Mode;
            break;
        case 2:
            if (Singleton<IconAssetBundleManager>.Instance.IsLoading())
            {
                break;
            }

            SetUnitList();
            Open();

            // While the union tutorial counter is 1, the help button is hidden without animation
            // and kept from updating until the tips dialog is shown in state 3.
            if (SaveDataManager.Tutorial_Union == 1)
            {
                MainMenu.HelpEnableNoAnime(false);
                m_HelpButtonUpdate = false;
            }
            ++m_Mode;
            break;
        case 3:
            {
                // Stays in state 3 until the open animation has cleared openRequest.
                if (openRequest)
                {
                    break;
                }

                m_Mode = 100;
                menuActive = true;
                // The counter is incremented and saved right away, so the tips dialog appears only
                // once.
                if (SaveDataManager.Tutorial_Union == 1)
                {
                    m_Dialog = Dialog.Open1B("LVUP_TIPS_02", "BTN_OK", true);
                    ++SaveDataManager.Tutorial_Union;
                    SaveDataManager.SaveUnionTutorial();
                    m_HelpButtonUpdate = true;
                }
                // Paging callbacks are registered only when the list is paged; the method names
                // are passed as strings and called on this gameObject.
                if (m_UnitList.GetUsePaging())
                {
                    m_UnitList.SetPagingCallback(gameObject, "ClickBackPage", "ClickNextPage", true);
                }
                break;
            }
        case 100:
            // Entering 1000 does not end this case: the rest still runs in this frame, so a tap
            // handled below can replace 1000 with 101 or 102.
            if (m_UnitList.NowAnimation())
            {
                m_Mode = 1000;
            }

            // A sort change reorders m_PlayerUnitsSort, and ResetUnitList rewrites the existing
            // panels in place instead of rebuilding them.
            if (MainMenu.m_UnitSortSw)
            {
                MainMenu.m_UnitSortSw = false;
                ResetUnitList();
                ResetButton();
            }
            else if(isClick)
            {
                UnitPanel panel = lastHitGO.GetComponent<UnitPanel>();

                // Only units below their level cap can be chosen as base; for example a unit at
                // level 50 with lv_max 50 is ignored and the tap is just cleared.
                if (null != panel && panel.unit.level < panel.unit.master.lv_max)
                {
                    // 選択
                    m_SelectUnit = panel.unit;
                    MainMenu.Instance.m_DialogUnitMenu.SetActive(true);
                    MainMenu.Instance.m_DialogUnitMenu.Open(m_SelectUnit);
                    MainMenu.Instance.m_DialogUnitMenu.m_SelectName.text = GameText.Get("DIALOG_SELECT");
                    m_Mode = 101;
                }
                ResetButton();
            }
            else if (isLongPress)
            {
                // An enabled dialog collider means a dialog is on screen, so the long press is
                // discarded.
                if (Singleton<ResidentManager>.Instance.m_DialogCollider.enabled)
                {
                    ResetButton();
                    break;
                }
                if (null != longPressButton)
                {
                    UnitPanel panel = longPressedGO.GetComponent<UnitPanel>();
                    if (null != panel)
                    {
                        MMUnitDetail.SetUnitData(panel.unit);
                        parentUI.SendMessage("UnitDetail");
                    }
                }
                ResetButton();
                // After opening the detail view, this menu stays in 102, where only a close
                // request is handled.
                m_Mode = 102;//退避
            }
            else if (closeRequest)
            {
                Close(true);
            }
            break;
        
        case 101:
            // ユニットメニューでの結果
            if (MainMenu.Instance.m_DialogUnitMenu.isClick)
            {
                if (MainMenu.Instance.m_DialogUnitMenu.lastHitObjName == "Button_sele_fav")
                {
                    // The chosen unit is passed to the union menu through the static
                    // MMUnitUnion.m_BaseUnit before the menu switch.
                    MMUnitUnion.m_BaseUnit = m_SelectUnit;
                    MainMenu.Instance.ChangeMenu(UIMainMenu.MENU_MODE.UNIT_UNION, false);
                }
                else if (MainMenu.Instance.m_DialogUnitMenu.lastHitObjName == "Button_detail")
                {
                    MMUnitDetail.SetUnitData(m_SelectUnit);
                    parentUI.SendMessage("UnitDetail");
                }
                else if (MainMenu.Instance.m_DialogUnitMenu.lastHitObjName == "Button_close")
                {
                    // 何も選択せず閉じる
                    m_Mode = 100;
                    Singleton<SoundManager>.Instance.PlaySE(SoundManager.SEID.SEIDButtonOK);
                }
                
                // The dialog is closed and reset after any button; only Button_close returns this
                // menu to state 100.
                MainMenu.Instance.m_DialogUnitMenu.Close();
                MainMenu.Instance.m_DialogUnitMenu.Reset();
            }
            else if (closeRequest)
            {
                Close(true);
            }

            // Runs every frame in state 101, so taps on this menu are dropped while the dialog is
            // being handled.
            ResetButton();
            break;
        case 102:
            {
                if (closeRequest)
                {
                    Close(true);
                }
                break;
            }
        case 1000:
            // Returns to 100 once the list animation ends; ResetButton drops any input made during
            // the animation.
            if (!m_UnitList.NowAnimation())
            {
                m_Mode = 100;
                ResetButton();
            }

            if (closeRequest)
            {
                Close(true);
            }
            break;
        }
    }

    private void SetUnitList()
    {
        // Page count is a ceiling division: with a page size of 100 and 501 units, 501 / 100 = 5
        // with remainder 1, giving 6 pages.
        int Pages = ClientData.m_PlayerUnitsSort.Count / GlobalDefines.UnitList_UsePagingCount;
        if (ClientData.m_PlayerUnitsSort.Count % GlobalDefines.UnitList_UsePagingCount != 0)
        {
            Pages++;
        }

        m_UnitList.UseOriginalButton(MMUnitList.USE_ORIGINAL_BUTTON.ORIGINAL_BUTTON_UNIT);
        if (GlobalDefines.UnitList_UsePagingCount < ClientData.m_PlayerUnitsSort.Count)
        {
            m_UnitList.UsePagingList(true);
        }
        else
        {
            m_UnitList.UsePagingList(false);
            m_NowPage = 0;
        }

        m_SubMenuCtrl.SetActive(true);
        m_DragPanel = m_UnitList.GetActiveDraggablePanel();
        m_Grid = m_UnitList.GetActiveGrid();
        m_OriginalButton = m_UnitList.GetActiveOriginalButton();
        // Coming from a different list group starts at page 1; coming back to this group restores
        // the page saved in UIMenuCtrl.m_UnitListPage.
        if (UIMenuCtrl.m_UnitListGroup != UIMenuCtrl.ULGroup.UNION)
        {
            m_DragPanel.ResetPosition();
            m_UnitList.SetDraggablePanelPosAndRange();
            m_NowPage = 0; // どこからも遷移していなかったら1ページ目にする
        }
        else if (UIMenuCtrl.m_UnitListPage != m_NowPage)
        {
            // このメニューに戻ってきたとき、保持されている
            // ページ位置にしておく
            m_NowPage = UIMenuCtrl.m_UnitListPage;
        }
        UIMenuCtrl.m_UnitListGroup = UIMenuCtrl.ULGroup.UNION;
        // Clamps a saved page that no longer exists: with page size 100, a saved index 5 (page 6)
        // and only 450 units left, Pages is 5, so the page becomes 4.
        if (m_NowPage >= Pages)
        {
            // 100＊5＋1＝501枚もっている状態で、売却して
            // 全体数が501未満になると、ページ位置がおかしくなるので
            // 再設定しておく
            m_NowPage = Pages - 1;
            m_DragPanel.ResetPosition();
            m_UnitList.SetDraggablePanelPosAndRange();
        }
        // SetPageNumber takes a 1-based page number and the total.
        m_UnitList.SetPageNumber(m_NowPage + 1, Pages);
        UIMenuCtrl.m_UnitListPage = m_NowPage;
        // If panels already exist, they are refilled in place and the unit count label below is
        // not updated.
        if (m_List != null && m_List.Count > 0)
        {
            ResetUnitList();
            return;
        }

        // 1ページの最大表示値
        if(m_List == null)
        {
            m_List = new List<UnitPanel>(GlobalDefines.UnitList_UsePagingCount);
        }
        else
        {
            m_List.Clear();
        }

        bool is_challenge = false;
        Transform bt;
        UnitPanel up;

        int iStart = m_NowPage * GlobalDefines.UnitList_UsePagingCount;
        int iEnd = iStart + GlobalDefines.UnitList_UsePagingCount;
        int cnt = 0;
        for (int i = iStart; i < iEnd; i++)
        {
            if (i >= ClientData.m_PlayerUnitsSort.Count)
            {
                // ユニット数によってはカラ要素はスキップする
                break;
            }

            // The first entry reuses the template button; clones are attached under the same
            // parent with zero local position and unit scale so the grid can lay them out.
            if (m_List.Count == 0)
            {
                bt = m_OriginalButton;
            }
            else
            {
                bt = GameObject.Instantiate(m_OriginalButton, Vector3.zero, Quaternion.identity) as Transform;
                bt.parent = m_OriginalButton.parent;
                bt.localPosition = Vector3.zero;
                bt.localScale = Vector3.one;
            }

            up = bt.GetComponentInChildren<UnitPanel>();

            bool isFavorite = (ClientData.m_PlayerUnitsSort[i].favorite == 1) ? true : false;
            // Max-level units use the alternate Setup flags and have their selection highlight
            // turned off, matching the tap handler in Update that refuses them.
            if (ClientData.m_PlayerUnitsSort[i].level >= ClientData.m_PlayerUnitsSort[i].master.lv_max)
            {
                up.Setup(ClientData.m_PlayerUnitsSort[i], -1, true, false, isFavorite, UnitPanel.FUNC.DETAIL,true);
                up.selectedPanel.enabled = false;
            }
            else
            {
                up.Setup(ClientData.m_PlayerUnitsSort[i], -1, is_challenge, false, isFavorite, UnitPanel.FUNC.DETAIL);
            }

            // Party markers are hidden when GetActivePartyMemberID returns more than 2.
            if (ClientData.m_PartyInfo.GetActivePartyMemberID(up.unit.instance_id) > 2)
            {
                // 出撃していないか、サポートでは基本表示しない
                up.ShowPartyPos(false);
                up.ShowUse(false, false);
            }

            // cnt is the index within the page, not within m_PlayerUnitsSort; "Unit" and
            // "UnitLong" are message names sent to this gameObject.
            up.ReadyButton(cnt, "Unit", gameObject, "UnitLong", gameObject);
            ++cnt;
            // Zero-padded names such as 000, 001 and 010 keep alphabetical order equal to list
            // order.
            bt.name = string.Format("{0:000}", m_List.Count);
            m_List.Add(up);
        }
        m_Grid.repositionNow = true;
        // Shows owned units against the capacity, for example 120/300.
        m_LabelBoxNum.text = String.Empty + ClientData.m_PlayerUnitsSort.Count + "/" + ClientData.m_ComPlayerData.max_unit;
    }

    /// <summary>
    /// Rebuilds the panels for m_NowPage after a page change: every clone is destroyed, then the
    /// same build as SetUnitList runs and the draggable range is recalculated for the new item
    /// count.
    /// </summary>
    private void SetUnitPageList()
    {
        // 全部消す
        if (m_List != null && m_List.Count > 0)
        {
            for (int i = 0; i < m_List.Count; ++i)
            {
                if (m_OriginalButton != m_List[i].transform)
                {
                    GameObject.Destroy(m_List[i].transform.gameObject);
                    // Unity destroys objects at the end of the frame, so the clone is detached now
                    // to keep it out of the grid layout requested below.
                    m_List[i].transform.parent = null;
                }
            }
            m_List.Clear();
            Util.GcCollect();
        }
        m_DragPanel.ResetPosition();

        // 作り直し
        if(m_List == null)
        {
            m_List = new List<UnitPanel>();
        }
        else
        {
            m_List.Clear();
        }

        bool is_challenge = false;
        Transform bt;
        UnitPanel up;

        int iStart = m_NowPage * GlobalDefines.UnitList_UsePagingCount;
        int iEnd = iStart + GlobalDefines.UnitList_UsePagingCount;
        int cnt = 0;
        for (int i = iStart; i < iEnd; i++)
        {
            if (i >= ClientData.m_PlayerUnitsSort.Count)
            {
                // ユニット数によってはカラ要素はスキップする
                break;
            }

            if (m_List.Count == 0)
            {
                bt = m_OriginalButton;
            }
            else
            {
                bt = GameObject.Instantiate(m_OriginalButton, Vector3.zero, Quaternion.identity) as Transform;
                bt.parent = m_OriginalButton.parent;
                bt.localPosition = Vector3.zero;
                bt.localScale = Vector3.one;
            }

            up = bt.GetComponentInChildren<UnitPanel>();

            bool isFavorite = (ClientData.m_PlayerUnitsSort[i].favorite == 1) ? true : false;
            if (ClientData.m_PlayerUnitsSort[i].level >= ClientData.m_PlayerUnitsSort[i].master.lv_max)
            {
                up.Setup(ClientData.m_PlayerUnitsSort[i], -1, true, false, isFavorite, UnitPanel.FUNC.DETAIL, true);
                up.selectedPanel.enabled = false;
            }
            else
            {
                up.Setup(ClientData.m_PlayerUnitsSort[i], -1, is_challenge, false, isFavorite, UnitPanel.FUNC.DETAIL);
            }

            if (ClientData.m_PartyInfo.GetActivePartyMemberID(up.unit.instance_id) > 2)
            {
                // 出撃していないか、サポートでは基本表示しない
                up.ShowPartyPos(false);
                up.ShowUse(false, false);
            }

            up.ReadyButton(cnt, "Unit", gameObject, "UnitLong", gameObject);
            ++cnt;
            bt.name = string.Format("{0:000}", m_List.Count);
            m_List.Add(up);
        }
        m_Grid.repositionNow = true;
        m_UnitList.SetDraggablePanelPosAndRange();
    }

    /// <summary>
    /// Refills the existing panels in place for the current page, so m_List needs at least as many
    /// panels as units on the page. Null entries are skipped without advancing cnt, so panel and
    /// unit indices can drift apart.
    /// </summary>
    private void ResetUnitList()
    {
        bool is_challenge = false;
        int iStart = m_NowPage * GlobalDefines.UnitList_UsePagingCount;
        int iEnd = iStart + GlobalDefines.UnitList_UsePagingCount;
        int cnt = 0;
        for (int i = iStart; i < iEnd; i++)
        {
            if (i >= ClientData.m_PlayerUnitsSort.Count)
            {
                break;
            }
            if(ClientData.m_PlayerUnitsSort[i] != null)
            {
                bool isFavorite = (ClientData.m_PlayerUnitsSort[i].favorite == 1) ? true : false;
                if (ClientData.m_PlayerUnitsSort[i].level >= ClientData.m_PlayerUnitsSort[i].master.lv_max)
                {
                    m_List[cnt].Setup(ClientData.m_PlayerUnitsSort[i], -1, true, false, isFavorite, UnitPanel.FUNC.DETAIL,true);
                    m_List[cnt].selectedPanel.enabled = false;
                }
                else
                {
                    m_List[cnt].Setup(ClientData.m_PlayerUnitsSort[i], -1, is_challenge, false, isFavorite, UnitPanel.FUNC.DETAIL);
                }

                if (ClientData.m_PartyInfo.GetActivePartyMemberID(m_List[cnt].unit.instance_id) > 2)
                {
                    // 出撃していないか、サポートでは基本表示しない
                    m_List[cnt].ShowPartyPos(false);
                    m_List[cnt].ShowUse(false, false);
                }

                cnt++;
            }
        }
    }


    //==========================================================================
    // Event
    //==========================================================================
    private void ClickBackPage()
    {
        // Going back from the first page wraps to the last: with 6 pages, index 0 becomes 5.
        int Pages = ClientData.m_PlayerUnitsSort.Count / GlobalDefines.UnitList_UsePagingCount;
        if (ClientData.m_PlayerUnitsSort.Count % GlobalDefines.UnitList_UsePagingCount != 0)
        {
            Pages++;
        }
        m_NowPage--;
        if (m_NowPage < 0)
        {
            m_NowPage = Pages - 1;
        }
        m_UnitList.SetPageNumber(m_NowPage + 1, Pages);
        UIMenuCtrl.m_UnitListPage = m_NowPage;
        SetUnitPageList();
    }

    private void ClickNextPage()
    {
        int Pages = ClientData.m_PlayerUnitsSort.Count / GlobalDefines.UnitList_UsePagingCount;
        if (ClientData.m_PlayerUnitsSort.Count % GlobalDefines.UnitList_UsePagingCount != 0)
        {
            Pages++;
        }
        // Going forward from the last page wraps to the first: with 6 pages, index 5 becomes 0.
        m_NowPage++;
        if (m_NowPage >= Pages)
        {
            m_NowPage = 0;
        }
        m_UnitList.SetPageNumber(m_NowPage + 1, Pages);
        UIMenuCtrl.m_UnitListPage = m_NowPage;
        SetUnitPageList();
    }
}
