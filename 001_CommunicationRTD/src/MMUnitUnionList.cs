/*
 * Runs the screen for picking material units for a unit level-up: the player's sorted units are
 * shown a page at a time, and taps add or remove materials in a UnitSelector with up to UNION_MAX
 * slots. Update drives a mode state machine: mode 0 builds or refreshes the list, modes 1 and 2
 * open the menu, mode 100 handles input, mode 10000 waits out tab animations, and modes 1000 and
 * 1001 copy the chosen slots back into MMUnitUnion's panels and then close. SetUnitList,
 * SetUnitPageList and ResetUnitList all fill the shared m_List panels for m_NowPage with the same
 * selectability rules. DisplayInfo turns the selector's count, price and exp into the summary
 * labels. A long press opens unit details, and m_DetailFlag makes the return trip keep the
 * existing panels.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

//強化合成画面
public class MMUnitUnionList : UIMenuCtrl
{
    /// <summary>
    /// タブ用UIDraggablePanel
    /// </summary>
    public UIDraggablePanel m_DragPanel;

    /// <summary>
    /// Summary labels that DisplayInfo rewrites after every selection change: selected count over
    /// total, the price, and the exp the materials add.
    /// </summary>
    public UILabel m_LabelSelectNum;
    public UILabel m_LabelPrice;
    public UILabel m_LabelTotalExp;
    /// <summary>
    /// Holds the exp the base unit still needs for its next level. Mode 0 writes m_LastExp into it,
    /// and DisplayInfo then subtracts the selected materials' exp and stops at zero.
    /// </summary>
    [SerializeField]
    private UILabel m_LabelNextExp;
    /// <summary>
    /// Copied from MMUnitUnion.m_BaseUnit in mode 0 and used only for the exp-to-next-level
    /// numbers. The list filters read m_UnitSelector.baseUnit instead.
    /// </summary>
    [SerializeField]
    private MasterDataRTD.UnitData m_BaseUnit;

    public UIGrid m_Grid;
    /// <summary>
    /// Taken from the active list in SetUnitList. It becomes the first panel of every page and is
    /// the template for the other panels' clones, so the teardown loops never destroy it.
    /// </summary>
    public Transform m_OriginalButton;
    /// <summary>
    /// Holds the base unit and the material slots. A slot's index plus one is the number shown on
    /// that unit's panel.
    /// </summary>
    private UnitSelector m_UnitSelector = new UnitSelector();

    /// <summary>
    /// Number of material slots that mode 1000 copies back into MMUnitUnion.Instance.m_UnitPanels.
    /// </summary>
    private readonly int UNION_MAX = 6;

    /// <summary>
    /// Panels for the current page only, in page order. ResetUnitList indexes it by position within
    /// the page, so it must match the page that m_NowPage selects.
    /// </summary>
    private List<UnitPanel> m_List = null;	//親一覧から持ってくる
    private bool isDecide = false;          // 確定ボタン	

	/// <summary>
	/// Set just before a long press opens unit details. Reset then keeps the panels, and mode 0
	/// only refreshes them before clearing the flag.
	/// </summary>
	private bool m_DetailFlag = false;
    /// <summary>
    /// Exp left to the next level when the screen was entered; it is 0 when the base unit is at its
    /// maximum level.
    /// </summary>
    private int m_LastExp;
    private int m_MaxExp;

    public Dialog m_Dialog = null;

    public MMUnitList m_UnitList;
    /// <summary>
    /// Zero-based page index. It is mirrored into the inherited m_UnitListPage so that coming back
    /// to this list group restores the same page.
    /// </summary>
    private int m_NowPage; 

    // Use this for initialization
    protected override void Start()
    {
        base.Start();
    }

    // パラメータ初期化
    public override void Reset()
    {
        base.Reset();

        // Fixes this menu's identity, its back target, and the text keys the base class shows.
        m_MyMode = UIMainMenu.MENU_MODE.UNIT_UNION_LIST;
        m_BackMode = UIMainMenu.MENU_MODE.UNIT_UNION;
        m_TitleKey = "MT_UNIT_LVUP_LIST";
        m_UnderMessageKey = "MS_UNIT_LVUP_LIST";
        m_HelpKey = "MH_UNIT_LVUP_LIST";

        // 確定フラグ
        isDecide = false;

        // ユニット詳細から帰った時も含めて、ソートが切り替わっている可能性があるので、リセットする
        if (m_DetailFlag == false)
        {
            // Returning from details skips this block, so the panels and their selection numbers
            // survive the trip.
            if (null != m_List && m_List.Count > 0)
            {
                for (int i = 0; i < m_List.Count; i++)
                {
                    // The original button is skipped because the next build reuses it as the first
                    // panel and as the clone template.
                    if (m_OriginalButton != m_List[i].transform)
                    {
                        Destroy(m_List[i].transform.gameObject);
                    }
                }
                m_List.Clear();
                Util.GcCollect();
            }
        }

        // Paging callbacks are cleared here and registered again in mode 2 once the menu has
        // finished opening, so page buttons cannot reach this menu while it opens.
        m_UnitList.SetPagingCallback(null, null, null, false);
    }

    protected void Update()
    {
        // Nothing in the state machine runs while the base update reports it is not ready.
        if (!BaseUpdate())
        {
            return;
        }

        switch (m_Mode)
        {

            case 0:
                // Waits until other menus have finished closing before building anything.
                if (UIMenuCtrl.m_CloseMenuCount > 0)
                {
                    break;
                }

                // 詳細から帰ってきた場合は表示更新だけ
                if (true == m_DetailFlag)
                {
                    // サブメニューアクティブ
                    m_SubMenuCtrl.SetActive(true);

                    ResetUnitList();
                    m_DetailFlag = false;
                }
                else 
                {
                    // Seeds the selector with the union screen's base unit and its current
                    // material panels, so slots chosen earlier show their numbers again.
                    m_UnitSelector.SetupFromPanels(UNION_MAX, MMUnitUnion.Instance.m_BuPanel.unit, MMUnitUnion.Instance.m_UnitPanels);
                    SetUnitList();
                    m_BaseUnit = MMUnitUnion.m_BaseUnit;
                    // Exp span of the current level, taken as a difference of cumulative values.
                    // For example, GetLevelExp(5)=1000 and GetLevelExp(4)=700 give 300; with
                    // cur_exp 120, m_LastExp becomes 180.
                    m_MaxExp = m_BaseUnit.GetLevelExp(m_BaseUnit.level) - m_BaseUnit.GetLevelExp(m_BaseUnit.level - 1);
                    if (m_BaseUnit.level == m_BaseUnit.master.lv_max)
                    {
                        m_LastExp = 0;
                    }
                    else {
                        m_LastExp = m_MaxExp - m_BaseUnit.cur_exp;
                    }
                    m_LabelNextExp.text = Util.GetCommnaFormatString(m_LastExp);
                }
                
                m_Mode ++;
                break;

            case 1:
                
                // Open starts the menu opening; mode 2 then waits for openRequest to clear.
                Open();
                
                // ヘルプ説明中の場合
                if (SaveDataManager.Tutorial_Union == 3)
                {
                    // ヘルプボタン(?)を押下して説明中の場合は、選択ボタン以外はタッチができないが、
                    // これより下の処理で選択ボタンは処理を通してしまうので、こちらで処理を行っておく
                    MainMenu.HelpEnableNoAnime(false);

                    // メニュー側handlerからも除外しておく
                    m_HelpButtonUpdate = false;
                }

                m_Mode ++;
                break;

            case 2:
                // The opening has finished, so input handling begins in mode 100.
                if (!openRequest)
                {
                    m_Mode = 100;
                    isDecide = false;
                    menuActive = true;

                    // チュートリアル中
                    if (SaveDataManager.Tutorial_Union == 3)
                    {
                        // The tips dialog is shown and the tutorial step is advanced and saved, so
                        // the ==3 checks fail on later visits.
                        m_Dialog = Dialog.Open1B("LVUP_TIPS_04", "BTN_OK", true);
                        SaveDataManager.Tutorial_Union++;
                        SaveDataManager.SaveUnionTutorial();

                        // メニュー側へhandle jukai
                        m_HelpButtonUpdate = true;
                    }

					// タブはページングリスト内で使っているものに関連イベントを付けないと行けないため、ここで許可している
					if (m_UnitList.GetUsePaging())
					{
						// Back and next page clicks are sent to ClickBackPage and ClickNextPage on
						// this object.
						m_UnitList.SetPagingCallback(gameObject, "ClickBackPage", "ClickNextPage", true);
					}
                }
                break;

            // Writes each selector slot into the matching union panel. A null slot clears that
            // panel, so units removed here also disappear from the union screen.
            case 1000:
                // 合成パネル情報を更新
                for (int i = 0; i < UNION_MAX; i++ )
                {
                    if (null == m_UnitSelector.units[i])
                    {
                        MMUnitUnion.Instance.m_UnitPanels[i].unit = null;
                    }
                    else
                    {
                        MMUnitUnion.Instance.m_UnitPanels[i].unit = m_UnitSelector.units[i];
                    }
                }
                m_Mode++;
                break;
            case 1001:
                // Stays in this mode until the close request arrives, then closes the menu.
                if (closeRequest)
                {
                    Close(true);
                }
                break;

            case 100:
                // タブの切り替え始まってる？
                if (m_UnitList.NowAnimation())
                {
                    m_Mode = 10000;
                }
			    // The sort order changed: the panels on the current page are refilled in place
			    // from the newly sorted list.
			    if (MainMenu.m_UnitSortSw)
                {
				    MainMenu.m_UnitSortSw = false;
				    ResetUnitList();
				    ResetButton();
				    break;
			    }
			
                // The confirm flag set by LetsCombine. The menu returns to the union screen, and
                // mode 1000 copies the selection back; the return skips the rest of this frame.
                if (true == isDecide)
                {
                    MainMenu.Instance.ChangeMenu(UIMainMenu.MENU_MODE.UNIT_UNION, true);
                    ResetButton();
                    m_Mode = 1000;
                    return;
                }

                if (isClick)
                {
                    UnitPanel getPanel = lastHitGO.GetComponent<UnitPanel>();
                    // 着せ替えられるのはユニットだけ
                    // キャラは選択不能
                    if (m_UnitSelector.IsMaterialUnit(getPanel))
                    {
                        // Tapping a unit that is already selected removes it, and the remaining
                        // selections are numbered again.
                        if (m_UnitSelector.IsSelectedPanel(getPanel))
                        {
                            UIBase.PlaySE_SELECT();
                            getPanel.SetNumber(-1);
                            m_UnitSelector.DeleteUnitFromPanel(getPanel);

                            // Walks the slots in order and gives each remaining unit found on this
                            // page the next number. With A and C left and both on the page, A
                            // shows 1 and C shows 2; a unit on another page takes no number, so
                            // the numbering here can differ from slot+1.
                            int idx = 0;
                            for (int i = 0; i < m_UnitSelector.units.Length; i++)
                            {
                                if (m_UnitSelector.units[i] != getPanel.unit && m_UnitSelector.units[i] != null)
                                {
                                    for (int j = 0; j < m_List.Count; j++)
                                    {
                                        if (m_List[j].unit == m_UnitSelector.units[i])
                                        {
                                            m_List[j].SetNumber(idx + 1);
                                            idx++;
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                        else
                        {
                            // -1 lets the selector choose the slot. A negative result means
                            // nothing was added, for example when every slot is full, so there is
                            // no sound and no number.
                            int addIndex = m_UnitSelector.AddUnitFromPanel(-1, getPanel);
                            if (addIndex >= 0)
                            {
                                UIBase.PlaySE_SELECT();
                                getPanel.SetNumber(addIndex + 1); // マニューで表示用のインデックスを+1しているため
                                DisplayInfo();
                            }
                        }
                    }

                    // Runs on every tap, including taps that changed nothing, so the labels always
                    // match the selector.
                    DisplayInfo();
                    ResetButton();

                }
                else if (isLongPress)
                {
                    // Long presses are ignored while the dialog collider is enabled, i.e. while a
                    // dialog is open.
                    if (false == Singleton<ResidentManager>.Instance.m_DialogCollider.enabled)
                    {
                        //ここで長押しの表示
                        if (null != longPressButton)
                        {
                            UnitPanel getPanel = longPressedGO.GetComponent<UnitPanel>();
                            if (null != getPanel)
                            {
                                // 詳細表示中フラグ
                                m_DetailFlag = true;

                                // The flag above is set before the detail request so that the
                                // later Reset and mode 0 keep this page intact.
                                MMUnitDetail.SetUnitData(getPanel.unit);
                                parentUI.SendMessage("UnitDetail");
                            }
                        }
                        ResetButton();
                    }
                    else {
                        ResetButton();
                    }
                }
                else if (closeRequest)
                {
                    // Closing also goes through mode 1000, so the current selection is written
                    // back before the menu closes.
                    m_Mode = 1000;
                }
                break;
            case 10000:
                // The tab animation has ended, so input resumes in mode 100 and buttons left over
                // from the animation are cleared.
                if (!m_UnitList.NowAnimation())
                {
                    m_Mode = 100;
                    ResetButton();
                }

                if (closeRequest)
                {
                    m_Mode = 1000;
                }
                break;
        }
    }

    // 表示の更新全部
    private void DisplayInfo()
    {
        // 選択数
        m_LabelSelectNum.text = string.Empty + m_UnitSelector.count + ("/") + m_UnitSelector.total;

        // 消費金額
        m_LabelPrice.text = Util.GetCommnaFormatString(m_UnitSelector.GetUnitUnionPrice());

        // 加算されている経験値
        m_LabelTotalExp.text = Util.GetCommnaFormatString(m_UnitSelector.GetUnitUnionExp());

        // 次のレベルまでに必要な経験値
        int tmpexp = m_LastExp - m_UnitSelector.GetUnitUnionExp();
        // Clamped at zero: with m_LastExp 180 and 250 exp selected, the result is -70, and the
        // label shows 0.
        if (tmpexp < 0)
        {
            tmpexp = 0;
        }
        m_LabelNextExp.text = Util.GetCommnaFormatString(tmpexp);
    }

    private void SetUnitList()
    {
        // Ceiling division for the page count. For example, 45 units with a page size of 20 give
        // 2, and the remainder raises it to 3.
        int maxPage = ClientData.m_PlayerUnitsSort.Count / GlobalDefines.UnitList_UsePagingCount;
        if (ClientData.m_PlayerUnitsSort.Count % GlobalDefines.UnitList_UsePagingCount != 0)
        {
            maxPage++;
        }

		m_UnitList.UseOriginalButton(MMUnitList.USE_ORIGINAL_BUTTON.ORIGINAL_BUTTON_UNIT);
        // Paging is used only when the units do not fit on one page; otherwise the page is forced
        // to 0.
        if (ClientData.m_PlayerUnitsSort.Count > GlobalDefines.UnitList_UsePagingCount)
        {
            m_UnitList.UsePagingList(true);
        }
        else
        {
            m_UnitList.UsePagingList(false);
            m_NowPage = 0;
        }

        // サブメニューアクティブ
        m_SubMenuCtrl.SetActive(true);

        // タブ
        m_DragPanel = m_UnitList.GetActiveDraggablePanel();
        m_Grid = m_UnitList.GetActiveGrid();
        m_OriginalButton = m_UnitList.GetActiveOriginalButton();

        // Coming from another list group starts on the first page with the panel scrolled back.
        // Coming back to this group restores the page stored in m_UnitListPage.
        if (m_UnitListGroup != ULGroup.UNION)
		{
			// きりかえるとき
            m_DragPanel.ResetPosition();
            m_UnitList.SetDraggablePanelPosAndRange();
			m_NowPage = 0;
		}
		else
		{
            if (m_UnitListPage != m_NowPage)
			{
				// 戻るとき
                m_NowPage = m_UnitListPage;
        }
        }

        m_UnitListGroup = ULGroup.UNION;

        // Clamps a stored page that is now past the end, for example after units were used up, to
        // the last page.
        if (m_NowPage >= maxPage)
        {
            m_NowPage = maxPage - 1;
            m_DragPanel.ResetPosition();
            m_UnitList.SetDraggablePanelPosAndRange();

        }
        m_UnitList.SetPageNumber(m_NowPage + 1, maxPage);
        m_UnitListPage = m_NowPage;

        // If panels already exist, they are refilled in place rather than recreated.
        if (null != m_List && m_List.Count > 0)
        {
            ResetUnitList();
            return;
        }

        //表示するTabをリセットして保管できないようにする
        m_List = new List<UnitPanel>();	//MyUnitPanel管理クラスのメンバ

        bool isSelect = false;
        int number = -1;
        Transform tBtn = null;
        UnitPanel pnl = null;

        // Slice of the sorted units for this page; the loop stops early on the last, partly filled
        // page.
        int start = m_NowPage * GlobalDefines.UnitList_UsePagingCount;
        int end = start + GlobalDefines.UnitList_UsePagingCount;
        int count = 0;

        for (int i = start; i < end; i++)
        {
            if (ClientData.m_PlayerUnitsSort.Count <= i)
            {
                break;
            }

            // The first unit reuses the original button. Each later unit gets a clone under the
            // same parent, with its position and scale reset.
            if (m_List.Count == 0)
            {
                tBtn = m_OriginalButton;
            }
            else
            {
                //ボタン作って
                tBtn = Instantiate(m_OriginalButton, Vector3.zero, Quaternion.identity) as Transform;
                tBtn.parent = m_OriginalButton.parent;
                tBtn.localPosition = Vector3.zero;
                tBtn.localScale = Vector3.one;
            }

            //ボタンの人たちはそれぞれパネルを持っていますよ
            pnl = tBtn.GetComponentInChildren<UnitPanel>();		//パネル情報

            // 編成済みのユニットか
            bool mainMember = ClientData.m_PartyInfo.IsSameMainMember(ClientData.m_PlayerUnitsSort[i].instance_id);
            // ベースユニット
            if (m_UnitSelector.baseUnit == ClientData.m_PlayerUnitsSort[i])
            {
                // isSelect is true for the base unit and for main party members; for everyone else
                // it stays false. It is passed to Setup.
                isSelect = true;
            }
            else
            {
                // 編成済み or 本当に新しいチームを組んでいないやつ
                isSelect = mainMember;
            }

            // Number shown on the panel: slot index plus one, or -1 when the unit is in no slot.
            number = -1;
            for (int uIndex = 0; uIndex < m_UnitSelector.units.Length; uIndex++)
            {
                if (m_UnitSelector.units[uIndex] == ClientData.m_PlayerUnitsSort[i])
                {
                    number = uIndex+1;
                    break;
                }
            }

            bool isFavorite = ClientData.m_PlayerUnitsSort[i].favorite == 1;
            // && binds tighter than ||. When the base unit is at its maximum level, every unit
            // takes the restricted Setup, the base unit included. Otherwise, only units with a
            // non-zero material_type or marked as favorites do, and the base unit never does.
            if (m_UnitSelector.baseUnit.level == m_UnitSelector.baseUnit.master.lv_max ||		// ベースがMAX
            (
                ClientData.m_PlayerUnitsSort[i].master.material_type != 0 || // 合成不能タイプ
                isFavorite														// お気に入り
            ) &&
                m_UnitSelector.baseUnit != ClientData.m_PlayerUnitsSort[i]	// ベースおよび親ではない
             )                                                              
            {
                //ベースレベルＭＡＸ、素材以外選択不能
                pnl.Setup(ClientData.m_PlayerUnitsSort[i], number, true, false, isFavorite, UnitPanel.FUNC.DETAIL, true);
            }
            else
            {
                pnl.Setup(ClientData.m_PlayerUnitsSort[i], number, isSelect, false, isFavorite, UnitPanel.FUNC.DETAIL);
            }

            // Units that are not main members but are sub members lose their party tag. The base
            // unit still shows the in-use tag, and other units show none.
            if (mainMember == false)
            {
                // 編成済みじゃない場合は自身含め、全て不可。
                if (ClientData.m_PartyInfo.IsSomeSubMember(pnl.unit.instance_id))
                {
                    // メインタグを外す
                    pnl.ShowPartyPos(false);
                    if (m_UnitSelector.baseUnit == ClientData.m_PlayerUnitsSort[i]) //ベースユニットなら編成中のメインのタグを表示表示(不許可)
                    {
                        pnl.ShowUse(true, false);
                    }
                    else//----------編成外ユニットなのでメインメンバータグを消す
                    {
                        pnl.ShowUse(false, false);
                    }
                }
            }
            else
            {
                // 編成済みの場合は、自身もへんせ
                pnl.ShowUse(true, false);
            }
            // ボタンリストに追加
            pnl.ReadyButton(count, "Unit", gameObject, "UnitLong", gameObject);
            count++;
            // Named by its position, zero-padded to three digits, e.g. "007".
            tBtn.name = string.Format("{0:000}", m_List.Count);
            m_List.Add(pnl);
        }
        // Asks the grid to lay out the panels again.
        m_Grid.repositionNow = true;

        // 情報更新
        DisplayInfo();
    }

    /// <summary>
    /// Rebuilds the panels for a new m_NowPage after a page click, using the same rules as
    /// SetUnitList. Unlike SetUnitList, it does not refresh the summary labels.
    /// </summary>
    private void SetUnitPageList()
    {
        if (null != m_List && m_List.Count > 0)
        {
            for (int i = 0; i < m_List.Count; i++)
            {
                if (m_OriginalButton != m_List[i].transform)
                {
                    Destroy(m_List[i].transform.gameObject);
                    // Destroy only takes effect at the end of the frame, so the clone is also
                    // detached now to keep it out of the grid's next layout.
                    m_List[i].transform.parent = null;
                }
            }
            m_List.Clear();
            // メモリ解放
            Util.GcCollect();
        }

        m_DragPanel.ResetPosition();
        //表示するTabをリセットして保管できないようにする
        if (null != m_List)
        {
            m_List.Clear();
        }
        else
        {
            m_List = new List<UnitPanel>();	//MyUnitPanel管理クラスのメンバ
        }

        bool isSelect = false;
        int number = -1;
        Transform tBtn = null;
        UnitPanel pnl = null;

        int start = m_NowPage * GlobalDefines.UnitList_UsePagingCount;
        int end = start + GlobalDefines.UnitList_UsePagingCount;
        int count = 0;

        for (int i = start; i < end; i++)
        {
            if (ClientData.m_PlayerUnitsSort.Count <= i)
            {
                break;
            }

            if (m_List.Count == 0)
            {
                tBtn = m_OriginalButton;
            }
            else
            {
                //ボタン作って
                tBtn = Instantiate(m_OriginalButton, Vector3.zero, Quaternion.identity) as Transform;
                tBtn.parent = m_OriginalButton.parent;
                tBtn.localPosition = Vector3.zero;
                tBtn.localScale = Vector3.one;
            }

            //ボタンの人たちはそれぞれパネルを持っていますよ
            pnl = tBtn.GetComponentInChildren<UnitPanel>();		//パネル情報

            // 編成済みのユニットか
			bool mainMember = ClientData.m_PartyInfo.IsSameMainMember(ClientData.m_PlayerUnitsSort[i].instance_id);
            // ベースユニット
            if (m_UnitSelector.baseUnit == ClientData.m_PlayerUnitsSort[i])
            {
                isSelect = true;
            }
            else
            {
                // 編成済み or 本当に新しいチームを組んでいないやつ
                isSelect = mainMember;
            }

            number = -1;
            for (int uIndex = 0; uIndex < m_UnitSelector.units.Length; uIndex++)
            {
                if (m_UnitSelector.units[uIndex] == ClientData.m_PlayerUnitsSort[i])
                {
                    number = uIndex + 1;
                    break;
                }
            }

			bool isFavorite = ClientData.m_PlayerUnitsSort[i].favorite == 1;
            if (m_UnitSelector.baseUnit.level == m_UnitSelector.baseUnit.master.lv_max ||		// ベースがMAX
            (
                ClientData.m_PlayerUnitsSort[i].master.material_type != 0 || // 合成不能タイプ
                isFavorite														// お気に入り
            ) &&
                m_UnitSelector.baseUnit != ClientData.m_PlayerUnitsSort[i]	// ベースおよび親ではない
             )
            {
                //ベースレベルＭＡＸ、素材以外選択不能
                pnl.Setup(ClientData.m_PlayerUnitsSort[i], number, true, false, isFavorite, UnitPanel.FUNC.DETAIL, true);
            }
            else
            {
				pnl.Setup(ClientData.m_PlayerUnitsSort[i], number, isSelect, false, isFavorite, UnitPanel.FUNC.DETAIL);
            }

			if (mainMember == false)
			{
				// 編成済みじゃない場合は自身含め、全て不可。
				if (ClientData.m_PartyInfo.IsSomeSubMember(pnl.unit.instance_id))
				{
                    // メインタグを外す
                    pnl.ShowPartyPos(false);
					if (m_UnitSelector.baseUnit == ClientData.m_PlayerUnitsSort[i]) //ベースユニットなら編成中のメインのタグを表示表示(不許可)
					{
						pnl.ShowUse(true, false);
					}
					else//----------編成外ユニットなのでメインメンバータグを消す
					{
						pnl.ShowUse(false, false);
					}
				}
			}
			else
			{
				// 編成済みの場合は、自身もへんせ
				pnl.ShowUse(true, false);
			}
            // ボタンリストに追加
            pnl.ReadyButton(count, "Unit", gameObject, "UnitLong", gameObject);

            count++;
            tBtn.name = string.Format("{0:000}", m_List.Count);
            m_List.Add(pnl);
        }
        m_Grid.repositionNow = true;
        // Recomputes the scroll range for the new number of panels.
        m_UnitList.SetDraggablePanelPosAndRange();
    }

    /// <summary>
    /// Reapplies selection state to the existing panels without creating any. It needs one m_List
    /// entry per unit on the current page.
    /// </summary>
    private void ResetUnitList()
    {
        int number = 0;
        bool isSelect = false;

        int start = m_NowPage * GlobalDefines.UnitList_UsePagingCount;
        int end = start + GlobalDefines.UnitList_UsePagingCount;
        int count = 0;

        for (int i = start; i < end; i++)
        {
            if (ClientData.m_PlayerUnitsSort.Count <= i)
            {
                break;
            }

            // A null unit is skipped without advancing count, so later units shift to earlier
            // panels.
            if (null == ClientData.m_PlayerUnitsSort[i])
            {
                continue;
            }

            // 編成済みのユニットか
			bool mainMember = ClientData.m_PartyInfo.IsSameMainMember(ClientData.m_PlayerUnitsSort[i].instance_id);
            // ベースユニット
            if (m_UnitSelector.baseUnit == ClientData.m_PlayerUnitsSort[i])
            {
                isSelect = true;
            }
            else
            {
                // 編成済み or 本当に新しいチームを組んでいないやつ
                isSelect = mainMember;
            }

            number = -1;
            for (int uIndex = 0; uIndex < m_UnitSelector.units.Length; uIndex++)
            {
                if (m_UnitSelector.units[uIndex] == ClientData.m_PlayerUnitsSort[i])
                {
                    number = uIndex + 1;
                    break;
                }
            }

            // ベースレベルＭＡＸ、素材以外選択不能
            if (m_UnitSelector.baseUnit.level == m_UnitSelector.baseUnit.master.lv_max)
            {
				bool isFavorite = ClientData.m_PlayerUnitsSort[i].favorite == 1;
                if (m_UnitSelector.baseUnit == ClientData.m_PlayerUnitsSort[i])
                {
					m_List[count].Setup(ClientData.m_PlayerUnitsSort[i], number, true, false, isFavorite, UnitPanel.FUNC.DETAIL);
                }
                else
                {
					m_List[count].Setup(ClientData.m_PlayerUnitsSort[i], number, true, false, isFavorite, UnitPanel.FUNC.DETAIL, true);
                }
            }
            else
            {
				bool isFavorite = ClientData.m_PlayerUnitsSort[i].favorite == 1;
                if ((ClientData.m_PlayerUnitsSort[i].master.material_type != 0	// 合成不能タイプ
                    || isFavorite		// お気に入り
                   )
                    && m_UnitSelector.baseUnit != ClientData.m_PlayerUnitsSort[i])				// ベースおよび親ではない
                {
					m_List[count].Setup(ClientData.m_PlayerUnitsSort[i], number, true, false, isFavorite, UnitPanel.FUNC.DETAIL, true);
                }
                else
                {
					m_List[count].Setup(ClientData.m_PlayerUnitsSort[i], number, isSelect, false, isFavorite, UnitPanel.FUNC.DETAIL);
                }
            }
			// Same party tag rules as in the build methods, applied to the panel at index count.
			if (mainMember == false)
			{
				// 編成済みじゃない場合は自身含め、全て不可。
				if (ClientData.m_PartyInfo.IsSomeSubMember(m_List[count].unit.instance_id))
				{
                    // メインタグを外す
                    m_List[count].ShowPartyPos(false);
					if (m_UnitSelector.baseUnit == ClientData.m_PlayerUnitsSort[i]) //ベースユニットなら編成中のメインのタグを表示表示(不許可)
					{
						m_List[count].ShowUse(true, false);
					}
					else//----------編成外ユニットなのでメインメンバータグを消す
					{
						m_List[count].ShowUse(false, false);
					}
				}
			}
			else
			{
				// 編成済みの場合は、自身もへんせ
				m_List[count].ShowUse(true, false);
			}

            count++;
             
        }

        DisplayInfo();
    }

    /// <summary>
    /// 合成ボタンの処理
    /// </summary>
    public void LetsCombine()
    {
        // Only sets the flag; mode 100 acts on it in the next Update.
        isDecide = true;
        Singleton<SoundManager>.Instance.PlaySE(SoundManager.SEID.SEIDButtonOK);
    }

    private void ClickBackPage()
    {
        int maxPage = ClientData.m_PlayerUnitsSort.Count / GlobalDefines.UnitList_UsePagingCount;
        if (ClientData.m_PlayerUnitsSort.Count % GlobalDefines.UnitList_UsePagingCount != 0)
        {
            maxPage++;
        }

        // Wraps around: stepping back from page 0 goes to the last page, so with 3 pages, 0
        // becomes 2.
        m_NowPage--;
        if (m_NowPage < 0)
        {
            m_NowPage = maxPage - 1;
        }

        m_UnitList.SetPageNumber(m_NowPage + 1, maxPage);

		// Stored so that a return from details or another screen reopens this page.
		m_UnitListPage = m_NowPage;

        // リセット
        SetUnitPageList();
    }

    private void ClickNextPage()
    {
        int maxPage = ClientData.m_PlayerUnitsSort.Count / GlobalDefines.UnitList_UsePagingCount;
        if (ClientData.m_PlayerUnitsSort.Count % GlobalDefines.UnitList_UsePagingCount != 0)
        {
            maxPage++;
        }

        // Wraps around: stepping past the last page returns to page 0, so with 3 pages, 2 becomes
        // 0.
        m_NowPage++;
        if (m_NowPage >= maxPage)
        {
            m_NowPage = 0;
        }

        m_UnitList.SetPageNumber(m_NowPage + 1, maxPage);

		// Stored for the same restore as ClickBackPage.
		m_UnitListPage = m_NowPage;

        // リセット
        SetUnitPageList();
    }

}
