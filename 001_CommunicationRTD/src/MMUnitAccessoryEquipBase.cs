/*
 * Shows the player's units a page at a time so one can be picked for accessory equipping, driven
 * by a state machine on m_Mode in Update. It waits for other menus to close, re-fetches unit data
 * from the server when the cache is stale, waits for unit and accessory icons, builds the page of
 * panels, then opens the menu and waits for input. Tapping a panel opens the shared accessory
 * dialog on MainMenu. From there the player either moves to the equip menu with the unit passed
 * through MMUnitAccessoryEquip.SetUnitData, or removes an accessory through ComManager and the
 * dialog is refreshed. The page is saved in UIMenuCtrl.m_UnitListPage and m_UnitListGroup so this
 * screen can restore it when it is shown again. MMUnitList calls ClickBackPage and ClickNextPage
 * by name to turn pages.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// アクセサリ装備ベース面
/// </summary>
public class MMUnitAccessoryEquipBase : UIMenuCtrl
{
	//----- params -----

	//----- field -----
	private UIDraggablePanel m_DragPanel;	// ドラッグパネル
	/// <summary>
	/// Taken from m_UnitList in SetUnitList after the layout is chosen; setting repositionNow on it
	/// lays out the freshly built panels.
	/// </summary>
	private UIGrid m_Grid;  // 使用するグリッド(Defalt or Paging)
	/// <summary>
	/// Template button that is reused as the first panel of a page and cloned for the rest; list
	/// clean-up always skips it so it survives every rebuild.
	/// </summary>
	private Transform m_OriginalButton; // 使用するオリジナルボタン(Defalt or Paging)
	public UILabel m_InfoBar_unitNum; // 所持数

	/// <summary>
	/// Unit of the last tapped panel; it is passed to the dialog, to the equip menu, and to the
	/// unequip request.
	/// </summary>
	private MasterDataRTD.UnitData m_SelectUnit;
	/// <summary>
	/// Panels of the current page in display order; index i is the i-th unit on the page, which
	/// ResetUnitList relies on when it updates panels in place.
	/// </summary>
	private List<UnitPanel> m_List;

	public MMUnitList m_UnitList;	// ユニットリスト

	/// <summary>
	/// Zero-based page index; it is shown to the player as m_NowPage + 1.
	/// </summary>
	private int m_NowPage;	// 表示中ページ番号

	/// <summary>
	/// The "no accessories" dialog while it is open; until its mode reaches DESTROY the accessory
	/// dialog stays paused.
	/// </summary>
	private Dialog m_NotHaveDialog;

	//----- method -----

	protected override void Start()
	{
		base.Start();
	}

	/// <summary>
	/// Sets this screen's mode, back target and text keys, then tears down the previous page's
	/// panels.
	/// </summary>
	public override void Reset()
	{
		base.Reset();

		m_MyMode = UIMainMenu.MENU_MODE.UNIT_ACCESSORY_EQUIP_BASE;
		m_BackMode = UIMainMenu.MENU_MODE.UNIT_ACCESSORY_MENU;

		m_TitleKey = "MT_ACCESSORY_EQUIP_BASE";
		m_UnderMessageKey = "MS_ACCESSORY_EQUIP_BASE";
		m_HelpKey = "MH_ACCESSORY_EQUIP_BASE";

		if (m_List != null && m_List.Count > 0)
		{
			for (int i = 0; i < m_List.Count; i++)
			{
				// Cloned panels are destroyed, but the template is a scene object that SetUnitList
				// reuses as the first panel, so it is kept.
				if (m_OriginalButton != m_List[i].transform)
				{
					Object.Destroy(m_List[i].transform.gameObject);
				}
			}

			m_List.Clear();

			Util.GcCollect();
		}

		m_NotHaveDialog = null;

		// Unregisters the paging target and messages, so MMUnitList sends no page messages here
		// until state 3 registers them again.
		m_UnitList.SetPagingCallback(null, null, null, false);
	}

	protected void Update()
    {
		if (BaseUpdate() == false)
		{
			return;
		}

		switch (m_Mode)
		{
		case 0:
			// Waits until every other menu has finished closing before doing anything.
			if (m_CloseMenuCount > 0)
			{
				//他の画面が閉じていない
				break;
			}

			if (MMUnitPartyList.QUEST_CONFIRM_MODE_6)
			{
				// The flag is consumed once: it is cleared together with mb_SelectEmptyMember
				// before ClientData.UnitSortCurType is called.
				MMUnitPartyList.QUEST_CONFIRM_MODE_6 = false;
				MMUnitPartyList.mb_SelectEmptyMember = false;

				ClientData.UnitSortCurType();
			}

			// A fresh cache goes straight to the icon step (1); otherwise the GetUnits coroutine
			// is started and state 50 polls until it ends, then rejoins at state 1.
			if (ClientData.IsNewestUnits() == true)
			{
				//常に、ユニットデータを最新にする
				m_Mode++;
			}
			else
			{
				StartCoroutine(ComManager.Instance.GetUnits());
				m_Mode = 50;
			}

			break;

		case 50:
			// ユニットデータ取得終了待ち
			if (ComManager.IsEnd() == true)
			{
				m_Mode = 1;
			}
			break;

		case 1:
			// Requests icons for all player units and accessories; state 2 builds the list and
			// opens the menu only after IsLoading reports false.
			IconAssetBundleManager.Instance.SetRequestUnitIconByPlayerUnits(false);
			IconAssetBundleManager.Instance.SetRequestAcceIconByPlayerAcces();
			m_Mode++;
			break;

		case 2:
			if (IconAssetBundleManager.Instance.IsLoading() == false)
			{
				SetUnitList();

				Open();
				m_Mode++;
			}
			break;

		case 3:
			// Once the open animation is done (openRequest false), input is enabled. In paging
			// mode the page callbacks are registered, and their names must match ClickBackPage and
			// ClickNextPage, which MMUnitList sends as messages.
			if (openRequest == false)
			{
				m_Mode = 100;

				menuActive = true;

				if (m_UnitList.GetUsePaging() == true)
				{
					m_UnitList.SetPagingCallback(gameObject, "ClickBackPage", "ClickNextPage", true);
				}
			}
			break;

		case 100:
			// A running page animation takes priority: input is ignored and state 1000 waits for
			// it to end.
			if (m_UnitList.NowAnimation() == true)
			{
				m_Mode = 1000;
				break;
			}

			// After a sort change the existing panels are filled again in place by ResetUnitList
			// instead of being rebuilt.
			if (MainMenu.m_UnitSortSw == true)
			{
				MainMenu.m_UnitSortSw = false;
				ResetUnitList();
				ResetButton();
			}
			else if (isClick)
			{
				// The hit object may not be a unit panel; ResetButton still runs, so a stray click
				// is cleared either way.
				UnitPanel unitPanel = lastHitGO.GetComponent<UnitPanel>();
				if (null != unitPanel)
				{
					m_SelectUnit = unitPanel.unit;
					MainMenu.Instance.m_DialogAcceEquip.Open(m_SelectUnit, Dialog_AccessoryEquip.EQUIP_ACCE_MODE.MODE_EQUIP_UNEQUIP);
					PlaySE_SELECT();
					m_Mode = 200;
				}
				ResetButton();
			}
			else if (closeRequest)
			{
				Close(true);
			}
			break;

		case 200:
			// When the "no accessories" dialog has been destroyed, the accessory dialog is
			// unpaused so it accepts input again.
			if (m_NotHaveDialog != null && m_NotHaveDialog.dmode == Dialog.DIALOG_MODE.DESTROY)
			{
				m_NotHaveDialog = null;
				MainMenu.Instance.m_DialogAcceEquip.SetPause(false);
			}

			//アクセサリ装着画面を閉じた
			if (MainMenu.Instance.m_DialogAcceEquip.m_isClose == true && MainMenu.Instance.m_DialogAcceEquip.animation.isPlaying == false)
			{
				MainMenu.Instance.m_DialogAcceEquip.Deactive();
				// ユニットリスト操作へ
				m_Mode = 100;

				Util.GcCollect();
			}
			//うごきをする
			else if (MainMenu.Instance.m_DialogAcceEquip.m_isClick == true)
			{
				//アクセサリの装着ボタンを押した
				if (MainMenu.Instance.m_DialogAcceEquip.m_ClickData == null)
				{
					//アクセサリ装着画面へ
					if (ClientData.m_PlayerAccessories.Count <= 0)
					{
						// A null m_ClickData means the equip button was pressed. With no
						// accessories owned, a notice opens and the accessory dialog is paused and
						// its click reset, so this branch will not fire again on the next frame.
						m_NotHaveDialog = Dialog.Open1B("DLG_ACCE_MENU_DONT_HAVE", "BTN_OK", false);
						MainMenu.Instance.m_DialogAcceEquip.ResetClick();
						MainMenu.Instance.m_DialogAcceEquip.SetPause(true);
					}
					else
					{
						// The selected unit is handed to MMUnitAccessoryEquip before the menu
						// change. State 300 then waits for the dialog's close animation, and state
						// 310 only reacts to a close request.
						MainMenu.Instance.m_DialogAcceEquip.Close();
						MMUnitAccessoryEquip.SetUnitData(m_SelectUnit);
						MainMenu.Instance.ChangeMenu(UIMainMenu.MENU_MODE.UNIT_ACCESSORY_EQUIP, false);
						m_Mode = 300;
					}
				}
				//アクセサリの解除ボタンを押した
				else
				{
					// A non-null m_ClickData is an equipped accessory: the unequip request sends
					// the unit's and the accessory's instance ids, and the dialog stays paused
					// until state 400 sees the request end.
					ulong acceId = MainMenu.Instance.m_DialogAcceEquip.m_ClickData.instance_id;
					StartCoroutine(ComManager.Instance.UnEquipAccessory(m_SelectUnit.instance_id, acceId));
					MainMenu.Instance.m_DialogAcceEquip.SetPause(true);
					m_Mode = 400;
				}
			}
			break;

		case 300:	// アクセサリ装着画面へ
			//アクセサリ装備詳細画面が閉じた
			if (MainMenu.Instance.m_DialogAcceEquip.m_isClose == true && MainMenu.Instance.m_DialogAcceEquip.animation.isPlaying == false)
			{
				MainMenu.Instance.m_DialogAcceEquip.Deactive();

				m_Mode = 310;
			}
			break;

		case 310:	// アクセサリ装着画面へ
			if (closeRequest)
			{
				Close(true);
			}
			break;

		case 400:	// 装着中アクセサリを解除
			// 解除完了
			if (ComManager.IsEnd() == true)
			{
				// After the request ends, the accessory is marked unequipped locally and the
				// unit's record is recomputed. The dialog is then refreshed, unpaused and its
				// click cleared, and control returns to state 200 with the dialog still open.
				MainMenu.Instance.m_DialogAcceEquip.m_ClickData.UnEquip();
				m_SelectUnit.SetMasterRecord();

				MainMenu.Instance.m_DialogAcceEquip.ReSetData();
				MainMenu.Instance.m_DialogAcceEquip.SetPause(false);
				MainMenu.Instance.m_DialogAcceEquip.ResetClick();

				ResetButton();

				// アクセサリ装着画面へ戻る
				m_Mode = 200;
			}
			break;

        case 1000:	// ページング中
			// The list returns to normal input once the animation stops, but a close request is
			// honoured even mid-animation.
			if (m_UnitList.NowAnimation() == false)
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
	
	/*
	 * ユニットリスト開始
	 */
	private void SetUnitList()
	{
		// Page count is the ceiling of units divided by page size. With a page size of 20, 45
		// units give 45 / 20 = 2 plus 1 for the remainder, so 3 pages; 40 units give exactly 2
		// pages.
		int pageCount = ClientData.m_PlayerUnitsSort.Count / GlobalDefines.UnitList_UsePagingCount;
		if (ClientData.m_PlayerUnitsSort.Count % GlobalDefines.UnitList_UsePagingCount != 0)
		{
			pageCount++;
		}

		// 表示オプション設定
		m_UnitList.UseOriginalButton(MMUnitList.USE_ORIGINAL_BUTTON.ORIGINAL_BUTTON_UNIT);
		// Paging is used only when the units don't fit on one page; otherwise the page is forced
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

		m_SubMenuCtrl.SetActive(true);

		// Read after UsePagingList, because which panel, grid and template are returned depends on
		// the layout just chosen.
		m_DragPanel	 = m_UnitList.GetActiveDraggablePanel();
		m_Grid		 = m_UnitList.GetActiveGrid();
		m_OriginalButton = m_UnitList.GetActiveOriginalButton();

		// ドラッグパネル位置更新.
		if (UIMenuCtrl.m_UnitListGroup != ULGroup.ACCE_EQUIP_BASE)
		{
			m_DragPanel.ResetPosition();
			m_UnitList.SetDraggablePanelPosAndRange();

			m_NowPage = 0;
		}
		else
		{
			if (UIMenuCtrl.m_UnitListPage != m_NowPage)
			{
				m_NowPage = UIMenuCtrl.m_UnitListPage;
			}
		}
		UIMenuCtrl.m_UnitListGroup = ULGroup.ACCE_EQUIP_BASE;

		// Units may have been sold since the saved page was stored; clamp to the last page. With
		// no units pageCount is 0 and this stays on page 0.
		if (m_NowPage >= pageCount)
		{
			m_NowPage = Mathf.Max(pageCount - 1, 0);

			m_DragPanel.ResetPosition();
			m_UnitList.SetDraggablePanelPosAndRange();
		}
		m_UnitList.SetPageNumber(m_NowPage + 1, pageCount);
		UIMenuCtrl.m_UnitListPage = m_NowPage;

		// 表示更新.
		if (m_List != null)
		{
			m_List.Clear();
		}
		else
		{
			// Capacity is one page's worth of panels.
			m_List = new List<UnitPanel>(GlobalDefines.UnitList_UsePagingCount);
		}

		bool newSign = false;
		Transform newTransform = null;
		UnitPanel unitPanel = null;
		// Window of sorted-unit indices for this page. With a page size of 20, page 2 covers
		// indices 40 to 59, and the loop stops early at the end of the list.
		int pageIndexMin = m_NowPage * GlobalDefines.UnitList_UsePagingCount;
		int pageIndexMax = pageIndexMin + GlobalDefines.UnitList_UsePagingCount;
		int tempNum = 0;

		for (int i = pageIndexMin; i < pageIndexMax; i++)
		{
			if (i >= ClientData.m_PlayerUnitsSort.Count)
			{
				break;
			}

			//List.Addした時に、m_OriginalButtonをListの先頭にAddしていないので、2回目の処理前にm_List.Count != 0になるので、Instantiateされる
			if (m_List.Count == 0)
			{
				newTransform = m_OriginalButton;
			}
			else
			{
				// Clones share the template's parent and start at zero position and unit scale;
				// the grid reposition at the end places them.
				newTransform = Object.Instantiate(m_OriginalButton, Vector3.zero, Quaternion.identity) as Transform;

				newTransform.parent = m_OriginalButton.parent;
				newTransform.localPosition = Vector3.zero;
				newTransform.localScale = Vector3.one;
			}

			unitPanel = newTransform.GetComponentInChildren<UnitPanel>();
			bool isFavorite = false;

			if (ClientData.m_PlayerUnitsSort[i].favorite == 1)
			{
				isFavorite = true;
			}

			// パーティメニューでは、ユニット強化と表示方式を合わせないといけないので最後の引数をDETAILにしてます
			unitPanel.Setup(ClientData.m_PlayerUnitsSort[i], -1, newSign, false, isFavorite, UnitPanel.FUNC.DETAIL);

			// When GetActivePartyMemberID returns more than 2 for this unit, its party position
			// and in-use markers are hidden.
			if (ClientData.m_PartyInfo.GetActivePartyMemberID(unitPanel.unit.instance_id) > 2)
			{
				unitPanel.ShowPartyPos(false);
				unitPanel.ShowUse(false, false);
			}
			// Each panel gets its index on the page and sends "Unit" and "UnitLong" to this
			// object.
			unitPanel.ReadyButton(tempNum++, "Unit", gameObject, "UnitLong", gameObject);
			// Panels are named by their list index, zero-padded to three digits: 0 becomes "000"
			// and 12 becomes "012".
			newTransform.name = string.Format("{0:000}", m_List.Count);

			m_List.Add(unitPanel);
		}

		// Shows owned units against the account's unit limit, e.g. "45/100".
		m_InfoBar_unitNum.text = string.Empty + ClientData.m_PlayerUnitsSort.Count + "/" + ClientData.m_ComPlayerData.max_unit;

		m_Grid.repositionNow = true;
	}

	/*
	 * ユニットリスト設定
	 */
	private void SetUnitPageList()
	{
		//リソース解放
		if (m_List != null && m_List.Count > 0)
		{
			for (int i = 0; i < m_List.Count; i++)
			{
				if (m_OriginalButton != m_List[i].transform)
				{
					Object.Destroy(m_List[i].transform.gameObject);
					// Destroy takes effect only at the end of the frame, so clones are also
					// detached at once; that keeps them out of the parent's children while the new
					// page is laid out.
					m_List[i].transform.parent = null;
				}
			}

			m_List.Clear();

			Util.GcCollect();
		}


		// Scrolls back to the top before the new page is filled.
		m_DragPanel.ResetPosition();
		
		//表示更新
		if (m_List != null)
		{
			m_List.Clear();
		}
		else
		{
			m_List = new List<UnitPanel>();
		}

		bool newSign = false;
		Transform newTransform = null;
		UnitPanel unitPanel = null;
		int pageIndexMin = m_NowPage * GlobalDefines.UnitList_UsePagingCount;
		int pageIndexMax = pageIndexMin + GlobalDefines.UnitList_UsePagingCount;
		int tempNum = 0;

		for (int i = pageIndexMin; i < pageIndexMax; i++)
		{
			if (i >= ClientData.m_PlayerUnitsSort.Count)
			{
				break;
			}

			//List.Addした時に、m_OriginalButtonをListの先頭にAddしていないので、2回目の処理前にm_List.Count != 0になるので、Instantiateされる
			if (m_List.Count == 0)
			{
				newTransform = m_OriginalButton;
			}
			else
			{
				newTransform = Object.Instantiate(m_OriginalButton, Vector3.zero, Quaternion.identity) as Transform;

				newTransform.parent = m_OriginalButton.parent;
				newTransform.localPosition = Vector3.zero;
				newTransform.localScale = Vector3.one;
			}

			unitPanel = newTransform.GetComponentInChildren<UnitPanel>();
			bool isFavorite = false;

			if (ClientData.m_PlayerUnitsSort[i].favorite == 1)
			{
				isFavorite = true;
			}

			// パーティメニューでは、ユニット強化と表示方式を合わせないといけないので最後の引数をDETAILにしてます
			unitPanel.Setup(ClientData.m_PlayerUnitsSort[i], -1, newSign, false, isFavorite, UnitPanel.FUNC.DETAIL);

			if (ClientData.m_PartyInfo.GetActivePartyMemberID(unitPanel.unit.instance_id) > 2)
			{
				unitPanel.ShowPartyPos(false);
				unitPanel.ShowUse(false, false);
			}
			unitPanel.ReadyButton(tempNum++, "Unit", gameObject, "UnitLong", gameObject);
			newTransform.name = string.Format("{0:000}", m_List.Count);

			m_List.Add(unitPanel);
		}

		m_Grid.repositionNow = true;

		// Recomputes the drag range for the new page's content.
		m_UnitList.SetDraggablePanelPosAndRange();
	}

	/*
	 * ユニットリスト更新.
	 */
	private void ResetUnitList()
	{
		// Updates the existing panels in place, e.g. after a sort, without creating or destroying
		// any. It assumes m_List holds a panel for each unit on the page.
		bool newSign = false;
		bool isFavorite = false;
		int pageIndexMin = m_NowPage * GlobalDefines.UnitList_UsePagingCount;
		int pageIndexMax = pageIndexMin + GlobalDefines.UnitList_UsePagingCount;
		int tempNum = 0;

		for (int i = pageIndexMin; i < pageIndexMax; i++)
		{
			if (i >= ClientData.m_PlayerUnitsSort.Count)
			{
				break;
			}

			// A null unit is skipped without advancing tempNum, so later units still fill the
			// panels in order.
			if (ClientData.m_PlayerUnitsSort[i] != null)
			{
				if (ClientData.m_PlayerUnitsSort[i].favorite == 1)
				{
					isFavorite = true;
				}
				else
				{
					isFavorite = false;
				}

				// パーティメニューでは、ユニット強化と表示方式を合わせないといけないので最後の引数をDETAILにしてます
				m_List[tempNum].Setup(ClientData.m_PlayerUnitsSort[i], -1, newSign, false, isFavorite, UnitPanel.FUNC.DETAIL);

				if (ClientData.m_PartyInfo.GetActivePartyMemberID(m_List[tempNum].unit.instance_id) > 2)
				{
					m_List[tempNum].ShowPartyPos(false);
					m_List[tempNum].ShowUse(false, false);
				}
				tempNum++;
			}
		}
	}

//-----------------------------------------------------------------------------
// UIリストコールバック関数
//-----------------------------------------------------------------------------
	void ClickBackPage()
	{
		// ページ数算出
		int maxPage = ClientData.m_PlayerUnitsSort.Count / GlobalDefines.UnitList_UsePagingCount;
		// Uses the same ceiling page count as SetUnitList.
		if (ClientData.m_PlayerUnitsSort.Count % GlobalDefines.UnitList_UsePagingCount != 0)
		{
			// 割れ残りは末尾ページに保存
			maxPage++;
		}

		// 前のページ
		m_NowPage--;
		// Going back from the first page wraps to the last one: with 3 pages, page 0 becomes page
		// 2.
		if (m_NowPage < 0)
		{
			m_NowPage = maxPage - 1;
		}
		m_UnitList.SetPageNumber(m_NowPage + 1, maxPage);
		// Saved so that returning to this screen reopens the same page.
		UIMenuCtrl.m_UnitListPage = m_NowPage;

		// ページ再設定
		SetUnitPageList();
	}

	/// <summary>
	/// Moves to the next page, wrapping past the last page to the first one: with 3 pages, page 2
	/// becomes page 0. The page is then saved and rebuilt the same way as in ClickBackPage.
	/// </summary>
	void ClickNextPage()
	{
		// ページ数算出
		int maxPage = ClientData.m_PlayerUnitsSort.Count / GlobalDefines.UnitList_UsePagingCount;
		if (ClientData.m_PlayerUnitsSort.Count % GlobalDefines.UnitList_UsePagingCount != 0)
		{
			// 割れ残りは末尾ページに保存
			maxPage++;
		}

		// 次のページ
		m_NowPage++;
		if (m_NowPage >= maxPage)
		{
			m_NowPage = 0;
		}
		m_UnitList.SetPageNumber(m_NowPage + 1, maxPage);
		UIMenuCtrl.m_UnitListPage = m_NowPage;

		// ページ再設定
		SetUnitPageList();
	}
}
