/*
 * Runs a unit-selling menu as a frame-by-frame state machine in Update. It refreshes the unit data
 * when it is out of date, requests icons, and builds a paged list of UnitPanel buttons. Taps
 * toggle units in a ten-slot selection, long presses open the detail screen, and the sell button
 * asks for confirmation in a dialog. Once the server sale finishes, it adds the sale money (capped
 * at 9999999), deletes the sold units, can show a recovered-points dialog, and then rebuilds the
 * list. m_NowPage is copied into the shared UIMenuCtrl.m_UnitListPage so the page is kept when the
 * player leaves and comes back.
 */
using UnityEngine;
using System.Collections.Generic;

public class MMUnitSell : UIMenuCtrl {

	public UIDraggablePanel			m_DragPanel;			///< [NGUI Auto] DraggablePanel
	public UIGrid					m_Grid;					///< [NGUI Auto] UIGrid
	public Transform				m_OriginalButton;		///< [NGUI Auto] Original Button

	public UILabel					m_LabelBoxNo;			///< [NGUI Auto] Current possessed character stock No. display label
	public UILabel					m_LabelSelectNum;		///< [NGUI Auto] Current amount of selected characters display labels
	public UILabel					m_LabelPrice;			///< [NGUI Auto] Current total amount to be obtained for selling characters display label

	/// <summary>
	/// Panels of the current page in display order; the first one is built on m_OriginalButton and
	/// the rest are clones, so the teardown loops skip the entry whose transform is
	/// m_OriginalButton.
	/// </summary>
	private List<UnitPanel>			m_List;					///<リストアイテム制御用
	
	/// <summary>
	/// Set by ClickSell and read in mode 100; while it is true, further sell presses are ignored.
	/// </summary>
	private bool					isClickSell;

	/// <summary>
	/// Ten entries indexed by selection slot; this array is handed to
	/// m_UnitSelector.SetupFromPanels and filled as units are picked.
	/// </summary>
	private UnitPanel[]				m_SelectUnits;

	/// <summary>
	/// Set on long press before the detail screen opens; while it is true, Reset keeps the panels
	/// and mode 2 refreshes them in place instead of rebuilding.
	/// </summary>
	private bool					m_DetailFlag;			///< Is detail flag

	[HideInInspector]
	public Dialog_Sell				m_SellDialog;			///< [NGUI Auto] Dialog_Sell
	public MMUnitList				m_UnitList;				///< Unit list

	/// <summary>
	/// Zero-based page index; the page label shows it plus one.
	/// </summary>
	private int						m_NowPage;					///<現在のページ数

	/// <summary>
	/// Recovered points reported after a sale, taken from ComManager.m_RecoverPoint, which is then
	/// reset to zero.
	/// </summary>
	private int						m_RecAp;
	public Dialog					m_ApRecDialog;			///<AP回復？ウインドウ
	
	private UnitSelector m_UnitSelector = new UnitSelector();

	//!< ｽﾀｰﾄ関数
	override protected void Start () {
		base.Start();
	}

	//!< ﾘｾｯﾄ関数
	override public void Reset () {
		base.Reset();

		// Identifies this menu and the menu that Back returns to.
		m_MyMode = UIMainMenu.MENU_MODE.UNIT_SELL;
		m_BackMode = UIMainMenu.MENU_MODE.UNIT_MENU;

		m_TitleKey = "MT_UNIT_SELL";
		m_UnderMessageKey = "MS_UNIT_SELL";
		m_HelpKey = "MH_UNIT_SELL";

		isClickSell = false;
		m_SellDialog.gameObject.SetActiveRecursively(false);

		// When coming back from the detail screen, the panels are kept so that mode 2 can refresh
		// them without building new objects.
		if(m_DetailFlag == false) {
			if((m_List != null) && (m_List.Count > 0)) {
				for(int i = 0 ; i < m_List.Count ; i++)
				{
					// The original button is reused as the first panel on the next build, so it
					// must not be destroyed.
					if(m_OriginalButton != m_List[i].transform) {
						Destroy(m_List[i].gameObject);
					}
				}
				m_List.Clear();
				Util.GcCollect();
			}
		}

		// Paging callbacks are removed here and registered again in mode 4 when the list uses
		// paging.
		m_UnitList.SetPagingCallback(null,null,null,false);
	}

	//!< 更新関数
	protected void Update()
	{
		if (BaseUpdate() == false) {
			return;
		}

		// Normal flow is 0 (to 50 then 1 when a fetch is needed), 1, 2, 4, 100; a sale goes 100,
		// 200, 201, 500, optionally 600, then 501, 502, 100; mode 1000 waits for the list
		// animation.
		switch(m_Mode) {
		case 0:
			if(m_CloseMenuCount <= 0) {
				if (MMUnitPartyList.QUEST_CONFIRM_MODE_6)
				{
					MMUnitPartyList.QUEST_CONFIRM_MODE_6 = false;
					MMUnitPartyList.mb_SelectEmptyMember = false;
					ClientData.UnitSortCurType();
				}

				// Up-to-date units go straight to icon loading; otherwise a fetch starts and mode
				// 50 waits for it to end.
				if(ClientData.IsNewestUnits()) {
					m_Mode++;
				}
				else {
					StartCoroutine(ComManager.Instance.GetUnits());
					m_Mode = 50;
				}
			}
			break;
		case 1:
			IconAssetBundleManager.Instance.SetRequestUnitIconByPlayerUnits(false);
			IconAssetBundleManager.Instance.SetRequestAcceIconByPlayerAcces();

			m_Mode++;
			break;
		case 2:
			{/////< [Pos読み込み、SE再生]
				if (IconAssetBundleManager.Instance.IsLoading() == false) {
					// Coming back from the detail screen only refreshes the current panels;
					// otherwise the selection is cleared and the list is built from scratch.
					if (m_DetailFlag) {
						//詳細から戻って来た
						m_SubMenuCtrl.SetActive(true);
						ResetUnitList();
						m_DetailFlag = false;
					} else {
						m_UnitSelector.Clear();
						// A new ten-slot array, so no panel from an earlier visit stays marked as
						// selected.
						m_SelectUnits = new UnitPanel[10];

						m_UnitSelector.SetupFromPanels (10, null, m_SelectUnits);

						SetUnitList();
					}

					Open();

					m_Mode = 4;
				}
			}
			break;
		case 4:
			{/////< [Open待機]
				if (openRequest == false) {
					m_Mode = 100;
					isClickSell = false;
					menuActive = true;
					// Page buttons call ClickBackPage and ClickNextPage on this object by message
					// name.
					if(m_UnitList.GetUsePaging() == true) {
						m_UnitList.SetPagingCallback(this.gameObject, "ClickBackPage", "ClickNextPage", true);
					}
				}
			}
			break;
		case 500:
			{//!< ﾕｰｻﾞｰﾃﾞｰﾀの更新待ち
				if (ComManager.IsEnd()) {
					// The price is read before DeleteUnits and Clear, because both remove the
					// selection that the price is computed from.
					int price = m_UnitSelector.GetUnitSellPrice ();

					ClientData.m_ComPlayerData.game_money += price;
					// Example: 9999500 plus 800 gives 10000300, which is stored as 9999999.
					if (ClientData.m_ComPlayerData.game_money > 9999999) {
						ClientData.m_ComPlayerData.game_money = 9999999;
					}

					m_RecAp = ComManager.m_RecoverPoint;
					ComManager.m_RecoverPoint = 0;

					ClientData.DeleteUnits(m_UnitSelector.units);
					
					MainMenu.Instance.DisplayPlayerInfo();
					
					m_UnitSelector.Clear();
					m_SelectUnits = new UnitPanel[10];
					
					m_UnitSelector.SetupFromPanels (10, null, m_SelectUnits);
					//回復ポイント表示
					if (m_RecAp > 0) { 
						m_Mode = 600;
						m_ApRecDialog = Dialog.Open1B_Direct (string.Format (GameText.Get ("DLG_SELL_RECOVER_AP"), m_RecAp), "BTN_OK", false);
					} else {
						m_Mode++;
					}
				}
			}
			break;
		case 501:
			ResidentManager.SetDialogCollider(false);

			SetUnitListSellAfter();

			isClickSell = false;
			ResetButton();

			m_Mode++;
			break;
		case 502:
			// Releases any drag left pending on the scroll panel after the rebuild.
			m_DragPanel.Press (false);

			ResetButton();

			m_Mode = 100;
			break;
		case 200:
			{//!< 売却ﾀﾞｲｱﾛｸﾞ応答
				// Status 1 goes on to the sale and 2 cancels; any other value keeps waiting here
				// on the next frame.
				switch (m_SellDialog.ClickStatus) {
				case 1:
					m_Mode = 201;
					m_SellDialog.Close();
					break;
				case 2:
					m_Mode = 100;
					ResetButton();

					isClickSell = false;
					m_SellDialog.Close();
					ResidentManager.SetDialogCollider(false);
					break;
				}
			}
			break;
		case 201:
			{//!< 選択キャラのみを売却
				// The server call starts only after the dialog's close animation has ended.
				if(m_SellDialog.animation.isPlaying == false) {
					StartCoroutine (ComManager.Instance.SaleUnit (m_UnitSelector.GetSelectedInstances ()));
					m_Mode = 500;
				}
			}
			break;
		case 50:
			{//!< ﾕｰｻﾞｰﾃﾞｰﾀ取得待ち
				if(ComManager.IsEnd()) {
					m_Mode = 1;
				}
			}
			break;
		case 100:
			{//!< ﾘｽﾄｼｰﾝ開始待ち
				// Switches to mode 1000 but still handles input in the rest of this case on the
				// same frame.
				if (m_UnitList.NowAnimation()) {
					m_Mode = 1000;
				}
				if(MainMenu.m_UnitSortSw) {
					MainMenu.m_UnitSortSw = false;
					ResetUnitList();
					ResetButton();
				}
				else if(isClickSell) {
					// With nothing selected, the press is dropped and no dialog opens.
					if (m_UnitSelector.count > 0) {
						var text = string.Format (GameText.Get ("DLG_SELL_CONFIRM"), m_UnitSelector.count, Util.GetCommnaFormatString (m_UnitSelector.GetUnitSellPrice ()));
						m_SellDialog.gameObject.SetActiveRecursively (true);
						m_SellDialog.Open (m_UnitSelector, text);

						ResidentManager.SetDialogCollider (true);
						m_Mode = 200;
					} else {
						isClickSell = false;
						ResetButton ();
					}
				}
				else if (isClick) {

					var unit = lastHitGO.GetComponent<UnitPanel>();

					// Panels that IsAbleToSell rejects ignore the tap; only the button state is
					// reset.
					if (m_UnitSelector.IsAbleToSell(unit)) {
						if(m_UnitSelector.IsSelectedPanel(unit)) {
							PlaySE_SELECT();

							// Deselecting renumbers the panels that remain. Example: A, B and C
							// numbered 1, 2, 3; tapping B leaves A as 1 and C as 2. Only panels
							// found in m_List, which holds the current page, get a new number and
							// a place in the array.
							unit.SetNumber (-1);
							m_UnitSelector.DeleteUnitFromPanel(unit);

							UnitPanel[] itemArray = new UnitPanel[10];
							
							int count = 0;
							for(int unitIdx = 0 ; unitIdx < m_UnitSelector.units.Length; unitIdx++) {
								if( (m_UnitSelector.units[unitIdx] != unit.unit) &&
								   	(m_UnitSelector.units[unitIdx] != null) ) {
									for(int listIdx = 0 ; listIdx < m_List.Count ; listIdx++) {
										if(m_List[listIdx].unit == m_UnitSelector.units[unitIdx]) {

											itemArray[count] = m_List[listIdx];
											itemArray[count].SetNumber((count+1));

											count++;
											break;
										}
									}
								}
							}

							m_SelectUnits = itemArray;

							DisplayInfo();
						}
						else {
							// A negative slot means the unit was not added, so no number, sound or
							// label change happens.
							var slotNumber = m_UnitSelector.AddUnitFromPanel(-1, unit);

							if (slotNumber >= 0) {
								PlaySE_SELECT();

								unit.SetNumber((slotNumber+1));
								m_SelectUnits[slotNumber] = unit;

								DisplayInfo();
							}
						}
					}

					ResetButton();
				}
				else if(isLongPress) {
				
					// While a dialog collider is active, long presses are ignored.
					if (ResidentManager.Instance.m_DialogCollider.enabled) {
						ResetButton();
						break;
					}
					if (null != longPressButton) {

						var unitPanel = longPressedGO.GetComponent<UnitPanel>();

						if (null != unitPanel) {
							// The flag makes Reset and mode 2 keep the list for the return from
							// the detail screen.
							m_DetailFlag = true;
							MMUnitDetail.SetUnitData(unitPanel.unit);
							parentUI.SendMessage("UnitDetail");
						}
					}
					ResetButton();
				}
				else if (closeRequest)
				{
					Close(true);
				}
			}
			break;
		case 600:{
				// Goes on when the dialog was never created or has closed.
				if (m_ApRecDialog == null || m_ApRecDialog.dmode == Dialog.DIALOG_MODE.CLOSE) {
					m_ApRecDialog = null;
					m_Mode = 501;
				}
			}
			break;
		case 1000:
			// Input waits until the list animation ends, but a close request is handled in the
			// meantime.
			if (m_UnitList.NowAnimation () == false) {
				m_Mode = 100;
				ResetButton ();
			}
			if(closeRequest) {
				Close(true);
			}
			break;
		}
	}

	//!< ﾕﾆｯﾄリストのセット 
	void SetUnitList()
	{
		// ページング用　START
		int page_num = ClientData.m_PlayerUnitsSort.Count / GlobalDefines.UnitList_UsePagingCount;
		// Ceiling division. Example: 45 units with 20 per page gives 2, remainder 5, so 3 pages;
		// zero units gives 0 pages.
		if ((ClientData.m_PlayerUnitsSort.Count % GlobalDefines.UnitList_UsePagingCount) != 0)
		{
			page_num++;
		}

		//Set_UnitListのオブジェクト
		m_UnitList.UseOriginalButton(MMUnitList.USE_ORIGINAL_BUTTON.ORIGINAL_BUTTON_UNIT);

		// Paging is used only when the units do not fit on one page.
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

		// These references are taken from m_UnitList after choosing paging mode, because the
		// active panel, grid and button depend on that choice.
		m_DragPanel = m_UnitList.GetActiveDraggablePanel();
		m_Grid = m_UnitList.GetActiveGrid();
		m_OriginalButton = m_UnitList.GetActiveOriginalButton();

		//ﾘｽﾄｸﾞﾙｰﾌﾟが変わっていたら初期表示へ
		if (UIMenuCtrl.m_UnitListGroup != UIMenuCtrl.ULGroup.SELL)
		{
			// If another screen last used the shared list, the scroll position is reset and the
			// list starts again on page 0.
			m_DragPanel.ResetPosition();
			m_UnitList.SetDraggablePanelPosAndRange();
			m_NowPage = 0;
		}
		else
		{
			//所持していたページより今のページが違っていら置き換える
			if (m_NowPage != UIMenuCtrl.m_UnitListPage)
			{
				// Same screen group: the shared saved page is restored.
				m_NowPage = UIMenuCtrl.m_UnitListPage;
			}
		}

		UIMenuCtrl.m_UnitListGroup = UIMenuCtrl.ULGroup.SELL;
		
		//所持しているページの数よりm_NowPageが多かったら最初から
		if (m_NowPage >= page_num)
		{
			// Example: 3 pages and a saved page index of 4 gives page index 2.
			m_NowPage = page_num - 1;
			m_DragPanel.ResetPosition();
			m_UnitList.SetDraggablePanelPosAndRange();
		}

		m_UnitList.SetPageNumber(m_NowPage + 1, page_num);
		// Saves the page for the next visit.
		UIMenuCtrl.m_UnitListPage = m_NowPage;

		//ページごとの処理
		if (m_List != null)
		{
			m_List.Clear ();
		}
		else
		{
			m_List = new List<UnitPanel>(GlobalDefines.UnitList_UsePagingCount);
		}

		int slotNo = -1;
		bool isAttaching = false;
		Transform haveButton = null;
		UnitPanel panel = null;

		// ページング用　START
		int startCount = m_NowPage * GlobalDefines.UnitList_UsePagingCount;
		// Example: page index 1 with 20 per page covers indexes 20 to 39; the loop stops early at
		// the end of the sorted list.
		int endCount = startCount + GlobalDefines.UnitList_UsePagingCount;
		int aliveCount = 0;
		for (int i = startCount; i < endCount; i++)
		{
			if (i >= ClientData.m_PlayerUnitsSort.Count)
			{
				break;
			}
			
			if(m_List.Count == 0) {
				// The first panel reuses the original button; each later one is a clone placed
				// under the same parent with zeroed position and unit scale.
				haveButton = m_OriginalButton.transform;
			}
			else {
				haveButton = Instantiate(m_OriginalButton, Vector3.zero, Quaternion.identity) as Transform;
				haveButton.parent = m_OriginalButton.parent;
				haveButton.localPosition = Vector3.zero;
				haveButton.localScale    = Vector3.one;
			}
			
			panel = haveButton.GetComponentInChildren<UnitPanel>();

			// 編成中mainキャラ
			isAttaching = ClientData.m_PartyInfo.IsSameMainMember(ClientData.m_PlayerUnitsSort[i].instance_id);
			
			//エディット（Unit，Callback，Par１，Par２,Func）
			int favorite = ClientData.m_PlayerUnitsSort[i].favorite;
			slotNo = -1;
			for(int unitIdx = 0 ; unitIdx < m_UnitSelector.units.Length ; unitIdx++) {
				// Gives a one-based selection number, or -1 when the unit is not selected, so
				// selections survive page changes.
				if(m_UnitSelector.units[unitIdx] == ClientData.m_PlayerUnitsSort[i]) {
					slotNo = unitIdx + 1;
					break;
				}
			}
			
			// Favorite units use the seven-argument Setup with the third flag set to true, whether
			// or not they are in the party.
			if (favorite == 1) {
				panel.Setup(ClientData.m_PlayerUnitsSort[i], slotNo, true, false, true, UnitPanel.FUNC.DETAIL, true);
			} else {
				panel.Setup(ClientData.m_PlayerUnitsSort[i], slotNo, isAttaching, false, false, UnitPanel.FUNC.DETAIL);
			}

			if(isAttaching == true) {
				panel.ShowUse(true, false); //Use表示
			}
				
			//登録（PosX，Callback，ノーマル，プレス，ロングプレス）
			panel.ReadyButton(aliveCount, "Unit", this.gameObject, "UnitLong", this.gameObject);
			aliveCount++;

			// Objects are named "000", "001" and so on by list position.
			haveButton.name = string.Format("{0:000}", m_List.Count);

			m_List.Add(panel);
		}
				
		m_Grid.repositionNow = true;

		DisplayInfo ();
		
	}

	//!< ﾕﾆｯﾄリストのセット（ページ用）
	void SetUnitPageList()
	{

		// Clones are taken out of the hierarchy right away, because Unity only destroys them at
		// the end of the frame and the grid reposition would otherwise still include them.
		if ((m_List != null) && (m_List.Count > 0))
		{
			for(int i = 0 ; i < m_List.Count ; i++)
			{
				if(m_OriginalButton != m_List[i].transform)
				{
					Destroy(m_List[i].transform.gameObject);
					m_List[i].transform.parent = null;
				}
			}
			m_List.Clear();
			
			Util.GcCollect();
		}

		m_DragPanel.ResetPosition();

		if (m_List != null)
		{
			m_List.Clear();
		}
		else
		{
			m_List = new List<UnitPanel>();
		}
		
		int slotNo = -1;
		bool isAttaching = false;
		Transform haveButton = null;
		UnitPanel panel = null;

		// ページング用　START
		int startCount = m_NowPage * GlobalDefines.UnitList_UsePagingCount;
		int endCount = startCount + GlobalDefines.UnitList_UsePagingCount;
		int aliveCount = 0;
		for (int i = startCount; i < endCount; i++)
		{
			if (i >= ClientData.m_PlayerUnitsSort.Count)
			{
				break;
			}

			if (m_List.Count == 0)
			{
				haveButton = m_OriginalButton.transform;
			}
			else
			{
				haveButton = Instantiate(m_OriginalButton, Vector3.zero, Quaternion.identity) as Transform;
				haveButton.parent = m_OriginalButton.parent;
				haveButton.localPosition = Vector3.zero;
				haveButton.localScale    = Vector3.one;
			}
			
			panel = haveButton.GetComponentInChildren<UnitPanel>();
			
			// 編成中mainキャラ
			isAttaching = ClientData.m_PartyInfo.IsSameMainMember(ClientData.m_PlayerUnitsSort[i].instance_id);
			
			//エディット（Unit，Callback，Par１，Par２,Func）
			int favorite = ClientData.m_PlayerUnitsSort[i].favorite;
			slotNo = -1;
			for(int unitIdx = 0 ; unitIdx < m_UnitSelector.units.Length ; unitIdx++) {
				if(m_UnitSelector.units[unitIdx] == ClientData.m_PlayerUnitsSort[i]) {
					slotNo = unitIdx + 1;
					break;
				}
			}
			
			if (favorite == 1) {
				panel.Setup(ClientData.m_PlayerUnitsSort[i], slotNo, true, false, true, UnitPanel.FUNC.DETAIL, true);
			} else {
				panel.Setup(ClientData.m_PlayerUnitsSort[i], slotNo, isAttaching, false, false, UnitPanel.FUNC.DETAIL);
			}
			
			if (isAttaching)
			{
				panel.ShowUse(true, false); //Use表示
			}

			//登録（PosX，Callback，ノーマル，プレス，ロングプレス）
			panel.ReadyButton(aliveCount, "Unit", this.gameObject, "UnitLong", this.gameObject);
			aliveCount++;
			
			haveButton.name = string.Format("{0:000}", m_List.Count);
			
			m_List.Add(panel);
		}
		
		m_Grid.repositionNow = true;

		// The drag range is recomputed for the new page; the info labels are not refreshed here.
		m_UnitList.SetDraggablePanelPosAndRange();
	}
	
	/// <summary>
	/// Rebuilds from the sorted data after a sale. SetUnitList moves the page back if there are now
	/// fewer pages, and paging callbacks are set again to match the new page count.
	/// </summary>
	private void SetUnitListSellAfter() {
		if ((m_List != null) && (m_List.Count > 0)) {
			//オブジェクト削除処理
			for(int i = 0 ; i < m_List.Count ; i++) {
				if(m_OriginalButton != m_List[i].transform) {
					Destroy(m_List[i].transform.gameObject);
					m_List[i].transform.parent = null;
				}
			}
			m_List.Clear();
			
			Util.GcCollect();
		}
		
		SetUnitList();

		if(m_UnitList.GetUsePaging() == true) {
			m_UnitList.SetPagingCallback(this.gameObject, "ClickBackPage", "ClickNextPage", true);
		} else {
			m_UnitList.SetPagingCallback(null,null,null,false);
		}
	}

	//!< ﾕﾆｯﾄリストのﾘｾｯﾄ 
	void ResetUnitList()
	{
		//所持なし
		if (ClientData.m_PlayerUnits == null || ClientData.m_PlayerUnits.Count == 0) {
			// With no units, the list is emptied and the method returns without updating the grid
			// or the labels.
			m_List.Clear ();
			return;
		}
		//多いのを削除
		UnitPanel item = null;
		// Removes the last panels while there are more panels than owned units, always keeping at
		// least one.
		while(m_List.Count > 1 && m_List.Count > ClientData.m_PlayerUnits.Count) {
			item = m_List[m_List.Count - 1];
			m_List.Remove(item);
			GameObject.Destroy(item.gameObject);
		}

		int slotNo = -1;
		bool isAttaching = false;
	
		// ページング用　START
		int startCount = m_NowPage * GlobalDefines.UnitList_UsePagingCount;
		int endCount = startCount + GlobalDefines.UnitList_UsePagingCount;
		int aliveCount = 0;

		// Existing panels are rewritten in order for the current page; no objects are created
		// here.
		for (int j = startCount; j < endCount; j++)
		{
			if (j >= ClientData.m_PlayerUnitsSort.Count)
			{
				break;
			}

			var playerUnit = ClientData.m_PlayerUnitsSort[j];
			
			// Null entries are skipped and do not use up a panel.
			if (playerUnit == null)
				continue;

			// 編成中mainキャラ
			isAttaching = ClientData.m_PartyInfo.IsSameMainMember(playerUnit.instance_id);
			
			//エディット（Unit，Callback，Par１，Par２,Func）
			int favorite = playerUnit.favorite;
			slotNo = -1;
			for(int unitIdx = 0 ; unitIdx < m_UnitSelector.units.Length ; unitIdx++) {
				if(m_UnitSelector.units[unitIdx] == playerUnit) {
					slotNo = unitIdx + 1;
					break;
				}
			}
			
			if (favorite == 1) {
				m_List[aliveCount].Setup(playerUnit, slotNo, true, false, true, UnitPanel.FUNC.DETAIL, true);
			} else {
				m_List[aliveCount].Setup(playerUnit, slotNo, isAttaching, false, false, UnitPanel.FUNC.DETAIL);
			}

			if(isAttaching == true) {
				m_List[aliveCount].ShowUse(true, false); //Use表示
			}

			aliveCount++;
		}
			
		m_Grid.repositionNow = true;

		DisplayInfo ();
	}

	//!< 情報表示 売却キャラ数
	void DisplayInfo()
	{
		// Example labels: "45/100" stock, "3/10" selected, and the price with comma grouping.
		m_LabelBoxNo.text = "" + ClientData.m_PlayerUnitsSort.Count + "/" + ClientData.m_ComPlayerData.max_unit;
		m_LabelSelectNum.text = "" + m_UnitSelector.count + "/" + m_UnitSelector.total;
		m_LabelPrice.text = Util.GetCommnaFormatString(m_UnitSelector.GetUnitSellPrice());
	}

	//!< 売却ﾎﾞﾀﾝ押下
	public void ClickSell() {
		// Only the first press counts until mode 100 or a cancel clears the flag.
		if(isClickSell == false) {
			isClickSell = true;
			SoundManager.Instance.PlaySE(SoundManager.SEID.SEIDButtonOK);
			
		}
	}
	
	//!< ﾍﾟｰｼﾞ送りﾎﾞﾀﾝ ←
	void ClickBackPage()
	{
		//全体ページ数を計算
		int page_num = ClientData.m_PlayerUnitsSort.Count / GlobalDefines.UnitList_UsePagingCount;
		if ((ClientData.m_PlayerUnitsSort.Count % GlobalDefines.UnitList_UsePagingCount) != 0)
		{
			page_num++;
		}
		
		// Wraps around. Example: with 3 pages, going back from page index 0 gives index 2.
		m_NowPage--;
		if (m_NowPage < 0)
		{
			m_NowPage = page_num - 1;
		}																						  
		
		m_UnitList.SetPageNumber(m_NowPage + 1, page_num);
		UIMenuCtrl.m_UnitListPage = m_NowPage;


		SetUnitPageList();
	}
	
	//!< ﾍﾟｰｼﾞ送りﾎﾞﾀﾝ →
	void ClickNextPage()
	{
		//全体ページ数を計算
		int page_num = ClientData.m_PlayerUnitsSort.Count / GlobalDefines.UnitList_UsePagingCount;
		if ((ClientData.m_PlayerUnitsSort.Count % GlobalDefines.UnitList_UsePagingCount) != 0)
		{
			page_num++;
		}
		
		m_NowPage++;
		// Wraps around. Example: with 3 pages, going forward from page index 2 gives index 0.
		if (m_NowPage >= page_num)
		{
			 m_NowPage = 0;
		}
		
		m_UnitList.SetPageNumber(m_NowPage + 1, page_num);
		UIMenuCtrl.m_UnitListPage = m_NowPage;

		// Only the panels are rebuilt; the count and price labels stay as they are.
		SetUnitPageList();
	}

}
