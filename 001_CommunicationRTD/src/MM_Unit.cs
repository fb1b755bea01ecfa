/*
 * Two Unity menu controllers drive a two-step special composition selection. The first lists the
 * player's sorted units so one can be chosen as base, stored in MMUnitSpComp.m_BaseUnit before
 * switching to UNIT_SPCOMP_LIST. The second lists the same units, marks which can serve as
 * material, and stores the pick in MMUnitSpComp.m_DstUnit before switching to UNIT_SPCOMP. Each
 * runs a per-frame state machine on m_Mode: opening steps, normal input (100), unit dropdown
 * (101), detail after long press (102) and a page-animation lock. Both share the page position
 * with other unit lists through UIMenuCtrl.m_UnitListGroup and m_UnitListPage, and build one page
 * at a time from ClientData.m_PlayerUnitsSort.
 */
using UnityEngine;
using System.Collections.Generic;

//--------------------------------------------
// スペシャルコンプベースユニット選択
//--------------------------------------------
public class MMUnitSpCompBase : UIMenuCtrl
{
	// ユニット一覧
	public UIDraggablePanel	m_DragPanel;
	public UIGrid	m_Grid;
	/// <summary>
	/// Template panel owned by m_UnitList; it is always reused as the first panel of a page and
	/// never destroyed, while every further panel is a clone of it.
	/// </summary>
	public Transform	m_OriginalButton;	// クローン用に保持しておく
	/// <summary>
	/// Panels of the current page in display order; ResetUnitList indexes it by position within the
	/// page, so its length must match the page it was built for.
	/// </summary>
	List<UnitPanel>	m_List;	// 作成した一覧
	public Dialog				m_Dialog;

	[SerializeField] private UILabel m_LabelBoxNum;	// 所持数表示

	public MasterDataRTD.UnitData m_SelectUnit;
	public MMUnitList m_UnitList;
	/// <summary>
	/// Zero-based page index; SetUnitList restores it from UIMenuCtrl.m_UnitListPage when the last
	/// list shown belonged to the SPCOMP group.
	/// </summary>
	int m_NowPage = 0;

	protected override void Start()
	{
		base.Start();
	}

	// 次のメニューへの情報引き継ぎ
	public override void Reset()
	{
		base.Reset();
		m_MyMode = UIMainMenu.MENU_MODE.UNIT_SPCOMP_BASE;
		m_BackMode = UIMainMenu.MENU_MODE.UNIT_MENU;
		m_TitleKey = "MT_UNIT_SPCOMP_BASE";
		m_UnderMessageKey = "MS_UNIT_SPCOMP_BASE";
		m_HelpKey = "MH_UNIT_SPCOMP_BASE";
		// DestroyオブジェクトとListクリア
		if(m_List!=null && m_List.Count>0){
			for(int i=0; i<m_List.Count; ++i){
				if(m_OriginalButton != m_List[i].transform){
					Destroy(m_List[i].transform.gameObject);
				}
			}
			m_List.Clear();
			Util.GcCollect();
		}
		// Drops the paging callbacks so MMUnitList stops sending page clicks to this object once
		// the menu is left.
		m_UnitList.SetPagingCallback(null, null, null, false);
	}

	//-----------------------------
	// 更新処理
	//-----------------------------
	protected void Update()
	{
		// The base class decides whether this frame is processed at all; on false nothing below
		// runs.
		if(BaseUpdate()==false){
			return;
		}

		switch(m_Mode){
		case 0:	// 開く処理ユニット画像完全リロード
			// Waits until every other menu has finished closing before building anything.
			if((UIMenuCtrl.m_CloseMenuCount>0))
			{
				break;
			}

			// クエスト確認画面(隊列制限系)から戻ってきた場合は残し条件を解除します
			if(MMUnitPartyList.QUEST_CONFIRM_MODE_6)
			{
				MMUnitPartyList.QUEST_CONFIRM_MODE_6 = false;
				MMUnitPartyList.mb_SelectEmptyMember = false;

				ClientData.UnitSortCurType();
			}

			m_Mode = m_Mode+1;
			break;
		case 1:	// ユニットアイコン読み込みリクエスト(現在のアイコンは全て捨て)
			// Requests icons for all player units (discarding the current ones) and their
			// accessories; case 2 then waits for loading to end so panels are built with icons in
			// place.
			Singleton<IconAssetBundleManager>.Instance.SetRequestUnitIconByPlayerUnits(true);
			Singleton<IconAssetBundleManager>.Instance.SetRequestAcceIconByPlayerAcces();
			m_Mode = m_Mode+1;
			break;
		case 2:
			// アイコンが全部DLされてからメニュー生成
			if(Singleton<IconAssetBundleManager>.Instance.IsLoading()==false){
				SetUnitList();
				Open();

				// 初回のみ待機
				if( SaveDataManager.Tutorial_SpComp == 0 )
				{
					MainMenu.HelpEnableNoAnime(false);
					m_HelpButtonUpdate = false;
				}
				m_Mode = m_Mode+1;
			}
			break;
		case 3:	// ---開き完了待機
			if(openRequest==false){
				m_Mode = 100;
				menuActive = true;

				// 初回のみ表示
				if( SaveDataManager.Tutorial_SpComp == 0 )
				{
					m_Dialog = Dialog.Open1B("SPCOMP_TIPS_01", "BTN_OK", true);
					// Raising the counter to 1 is what lets MMUnitSpCompList show its own
					// first-time tip.
					SaveDataManager.Tutorial_SpComp++ ;
					SaveDataManager.SaveUnionTutorial();

					m_HelpButtonUpdate = true;
				}

				// The handlers are passed by name, so renaming ClickBackPage or ClickNextPage
				// breaks paging.
				if(m_UnitList.GetUsePaging()){
					m_UnitList.SetPagingCallback(gameObject, "ClickBackPage", "ClickNextPage", true);
				}
			}
			break;

		// --- 通常時処理
		case 100:
			// The mode switch to 1000 does not break out, so the sort and input checks below still
			// run in this frame.
			if(m_UnitList.NowAnimation()){
				m_Mode = 1000;
			}
			// ソート番号が変更されていたらリセット
			if(MainMenu.m_UnitSortSw){
				MainMenu.m_UnitSortSw = false;
				ResetUnitList();
				ResetButton();
			}else if(isClick){
				// The clicked panel's unit becomes the selection and the unit dropdown opens; case
				// 101 then waits for its buttons.
				UnitPanel up = lastHitGO.GetComponent<UnitPanel>();
				m_SelectUnit = up.unit;
				// メニュー出現
				MainMenu.Instance.m_DialogUnitMenu.SetActive(true);
				MainMenu.Instance.m_DialogUnitMenu.Open(m_SelectUnit);
				MainMenu.Instance.m_DialogUnitMenu.m_SelectName.text = GameText.Get("DIALOG_SELECT");
				m_Mode = 101;
				ResetButton();
			}
			else if(isLongPress){
				// While a dialog collider is active, the long press is discarded.
				if(Singleton<ResidentManager>.Instance.m_DialogCollider.enabled)
				{
					ResetButton();
					break;
				}
				if(null != longPressButton)
				{
					UnitPanel up = longPressedGO.GetComponent<UnitPanel>();
					if(null != up){
						MMUnitDetail.SetUnitData(up.unit);
						parentUI.SendMessage("UnitDetail");
					}
				}
				ResetButton();
				// Mode 102 only waits for a close request while the detail view is shown.
				m_Mode = 102;
			}else if(closeRequest){
				Close(true);
			}
			break;
		// ドロップメニュー中
		case 101:
			if(MainMenu.Instance.m_DialogUnitMenu.isClick){
				// Choosing a unit here fixes it as base for the material list. Button_detail
				// leaves the mode at 101 and Button_close returns to 100; the dropdown is closed
				// and reset after any of them.
				if(MainMenu.Instance.m_DialogUnitMenu.lastHitObjName=="Button_sele_fav"){
					// ユニット選択画面へ
						MMUnitSpComp.m_BaseUnit = m_SelectUnit;						
					MainMenu.Instance.ChangeMenu(UIMainMenu.MENU_MODE.UNIT_SPCOMP_LIST, false);
				}else if(MainMenu.Instance.m_DialogUnitMenu.lastHitObjName=="Button_detail"){
					MMUnitDetail.SetUnitData(m_SelectUnit);
					parentUI.SendMessage("UnitDetail");
				}else if(MainMenu.Instance.m_DialogUnitMenu.lastHitObjName=="Button_close"){
					m_Mode = 100;
					Singleton<SoundManager>.Instance.PlaySE(SoundManager.SEID.SEIDButtonOK);
				}
				MainMenu.Instance.m_DialogUnitMenu.Close();
				MainMenu.Instance.m_DialogUnitMenu.Reset();
			}else if(closeRequest){
				Close(true);
			}
			// Clears input every frame in this mode so clicks on the list behind the dropdown are
			// dropped.
			ResetButton();
			break;
		case 102:
			if(closeRequest)
			{
				Close(true);
			}
			break;

		case 1000:	// ページ切り替えアニメ中は入力受付ない
			// Input stays locked until MMUnitList reports that the page animation has ended.
			if(m_UnitList.NowAnimation()==false){
				m_Mode = 100;
				ResetButton();
			}
			if(closeRequest){
				Close(true);
			}
			break;
		default:
			break;
		}
	}

	//-------------------------------
	// ユニット一覧作成
	//-------------------------------
	void SetUnitList(){
		// Ceiling division: with 25 units and 20 per page, 25/20 gives 1 and the remainder 5 adds
		// a page, giving 2.
		int maxPageNum = ClientData.m_PlayerUnitsSort.Count / GlobalDefines.UnitList_UsePagingCount;
		// 端数がある場合はもう1ページ追加
		if((ClientData.m_PlayerUnitsSort.Count % GlobalDefines.UnitList_UsePagingCount) != 0){
			maxPageNum++;
		}

		// ユニット一覧
		m_UnitList.UseOriginalButton(MMUnitList.USE_ORIGINAL_BUTTON.ORIGINAL_BUTTON_UNIT);
		// Paging is turned on only when the units exceed one page; otherwise the single page is
		// page 0.
		if(ClientData.m_PlayerUnitsSort.Count > GlobalDefines.UnitList_UsePagingCount){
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

		// Coming from another group's list starts at page 0 with the scroll reset; coming back to
		// this group restores the shared page.
		if(UIMenuCtrl.m_UnitListGroup!=UIMenuCtrl.ULGroup.SPCOMP)
		{
			m_DragPanel.ResetPosition();
			m_UnitList.SetDraggablePanelPosAndRange();
			m_NowPage = 0;
		}
		else if(UIMenuCtrl.m_UnitListPage!=m_NowPage)
		{
			m_NowPage = UIMenuCtrl.m_UnitListPage;
		}

		UIMenuCtrl.m_UnitListGroup = UIMenuCtrl.ULGroup.SPCOMP;

		// 端数が削除などで表示出来なくなったらページが飛ぶので最後のページに強制書き換え
		if(m_NowPage>=maxPageNum)
		{
			m_NowPage = maxPageNum-1;
			m_DragPanel.ResetPosition();
			m_UnitList.SetDraggablePanelPosAndRange();
		}

		// The page label is one-based, so index 0 shows as page 1.
		m_UnitList.SetPageNumber(m_NowPage+1, maxPageNum);

		UIMenuCtrl.m_UnitListPage = m_NowPage;

		// 作成済みならリセット
		if(m_List!=null && m_List.Count>0){
			ResetUnitList();
			return;
		}

		// 一覧を回す
		m_List = new List<UnitPanel>();
		Transform t = null;
		UnitPanel up = null;
		// Page 1 with 20 per page covers indices 20 to 39, and the loop stops early at the end of
		// the sorted list.
		int start = m_NowPage*GlobalDefines.UnitList_UsePagingCount;
		int end = start+GlobalDefines.UnitList_UsePagingCount;
		int panelPos = 0;
		for(int i = start; i<end; ++i){
			//最後のユニットまでいったら終了
			if(i>=ClientData.m_PlayerUnitsSort.Count){
				break;
			}
			// 使いまわすデータは作らない
			if(m_List.Count==0){
				t = m_OriginalButton.transform;
			}else{
				// Grid追加
				t = Instantiate( m_OriginalButton, Vector3.zero, Quaternion.identity ) as Transform;
				t.parent = m_OriginalButton.parent;
				t.localPosition = Vector3.zero;
				t.localScale = Vector3.one;
			}
			// ユニット情報セット
			up = t.GetComponentInChildren<UnitPanel>();
			MasterDataRTD.UnitData sortUnit = ClientData.m_PlayerUnitsSort[i];
			SetupUnitPanel( ref up, ref sortUnit);

			up.ReadyButton(panelPos, "Unit", gameObject, "UnitLong", gameObject);
			++panelPos;
			// Zero-padded names such as 009 and 010 keep name order the same as list order.
			t.name = string.Format( "{0:000}", m_List.Count );
			m_List.Add(up);
		}
		// Asks the grid to lay its children out again after panels were added.
		m_Grid.repositionNow = true;

		// Shows owned units against the box limit, e.g. 45/100.
		m_LabelBoxNum.text = ""+ClientData.m_PlayerUnitsSort.Count+"/"+ClientData.m_ComPlayerData.max_unit;
	}

	//-------------------------------
	// ユニット一覧ページ送り
	//-------------------------------
	void SetUnitPageList(){
		// 作成済みならリセット
		if(m_List!=null && m_List.Count>0){
			for(int i=0; i<m_List.Count; ++i){
				if(m_OriginalButton != m_List[i].transform){
					Destroy(m_List[i].transform.gameObject);
					// Destroy takes effect only at the end of the frame, so detaching the clone
					// keeps the grid from laying it out when it is repositioned below.
					m_List[i].transform.parent = null;
				}
			}
			m_List.Clear();
			Util.GcCollect();
		}

		// Rebuilds the page the same way SetUnitList does, but keeps the page index and labels as
		// they are.
		m_DragPanel.ResetPosition();
		if(m_List!=null){
			m_List.Clear();
		}else{
			m_List = new List<UnitPanel>();
		}

		// 一覧を回す
		Transform t = null;
		UnitPanel up = null;
		int start = m_NowPage*GlobalDefines.UnitList_UsePagingCount;
		int end = start+GlobalDefines.UnitList_UsePagingCount;
		int panelPos = 0;
		for(int i = start; i<end; ++i){
			if(i>=ClientData.m_PlayerUnitsSort.Count){
				break;
			}
			// 使いまわすデータは作らない
			if(m_List.Count==0){
				t = m_OriginalButton.transform;
			}else{
				// Grid追加
				t = Instantiate( m_OriginalButton, Vector3.zero, Quaternion.identity ) as Transform;
				t.parent = m_OriginalButton.parent;
				t.localPosition = Vector3.zero;
				t.localScale = Vector3.one;
			}
			// ユニット情報セット
			up = t.GetComponentInChildren<UnitPanel>();
			MasterDataRTD.UnitData sortUnit = ClientData.m_PlayerUnitsSort[i];
			SetupUnitPanel( ref up, ref sortUnit);
			up.ReadyButton(panelPos, "Unit", gameObject, "UnitLong", gameObject);
			++panelPos;
			t.name = string.Format( "{0:000}", m_List.Count );
			m_List.Add(up);
		}
		m_Grid.repositionNow = true;

		// Recomputes the drag range for the new page's content.
		m_UnitList.SetDraggablePanelPosAndRange();
	}

	// ユニット一覧リセット
	void ResetUnitList(){
		// Refills existing panels in order; a null unit is skipped without using up a panel, so
		// later units move up one slot.
		int start = m_NowPage*GlobalDefines.UnitList_UsePagingCount;
		int end = start+GlobalDefines.UnitList_UsePagingCount;
		int panelPos = 0;
		for(int i = start; i<end; ++i){
			if(i>=ClientData.m_PlayerUnitsSort.Count){
				break;
			}
			MasterDataRTD.UnitData sortUnit = ClientData.m_PlayerUnitsSort[i];
			if(sortUnit==null)	continue;

			// 使いまわし
			UnitPanel up = m_List[panelPos];
			// 内容をSetUnit
			SetupUnitPanel( ref up, ref sortUnit);
			++panelPos;
		}
	}

	void ClickBackPage(){
		int maxPageNum = ClientData.m_PlayerUnitsSort.Count / GlobalDefines.UnitList_UsePagingCount;
		// 端数がある場合はもう1ページ追加
		if((ClientData.m_PlayerUnitsSort.Count % GlobalDefines.UnitList_UsePagingCount) != 0){
			maxPageNum++;
		}

		// Going back from page 0 wraps to the last page, e.g. with 3 pages from 0 to 2.
		--m_NowPage;
		if(m_NowPage<0){
			m_NowPage = maxPageNum-1;
		}
		m_UnitList.SetPageNumber(m_NowPage+1, maxPageNum);
		UIMenuCtrl.m_UnitListPage = m_NowPage;
		SetUnitPageList();
	}
	void ClickNextPage(){
		int maxPageNum = ClientData.m_PlayerUnitsSort.Count / GlobalDefines.UnitList_UsePagingCount;
		// 端数がある場合はもう1ページ追加
		if((ClientData.m_PlayerUnitsSort.Count % GlobalDefines.UnitList_UsePagingCount) != 0){
			maxPageNum++;
		}

		// Going forward from the last page wraps to page 0.
		++m_NowPage;
		if(m_NowPage>=maxPageNum){
			m_NowPage = 0;
		}
		m_UnitList.SetPageNumber(m_NowPage+1, maxPageNum);
		UIMenuCtrl.m_UnitListPage = m_NowPage;
		SetUnitPageList();
	}

	// ユニットパネル設定
	void SetupUnitPanel(ref UnitPanel up, ref MasterDataRTD.UnitData sortUnit ){
		bool select = false;
		// Every unit is shown unselected here; only the favorite mark depends on the unit, set
		// when favorite is 1.
		bool favorite = ( sortUnit.favorite == 1 );
		up.Setup( sortUnit, -1, select, false, favorite, UnitPanel.FUNC.DETAIL );

		// When the active party member ID is above 2, the party position and use marks are hidden.
		if( ClientData.m_PartyInfo.GetActivePartyMemberID( up.unit.instance_id ) > 2 )
		{
			up.ShowPartyPos( false );
			up.ShowUse( false, false );
		}
	}
}

//--------------------------------------------
// スペシャルコンプユニット一覧
//--------------------------------------------
public class MMUnitSpCompList : UIMenuCtrl
{
	// ユニット一覧
	public UIDraggablePanel	m_DragPanel;
	public UIGrid	m_Grid;
	public Transform	m_OriginalButton;	// クローン用に保持しておく
	List<UnitPanel>	m_List;	// 作成した一覧
	public Dialog				m_Dialog;
	/// <summary>
	/// Shows MMUnitSpComp's needed cost with comma grouping; refreshed with each build or page
	/// change.
	/// </summary>
	public UILabel				m_LabelPrice;

	[SerializeField] private UILabel m_LabelBoxNum;	// 所持数表示

	public MasterDataRTD.UnitData m_SelectUnit;
	public MMUnitList m_UnitList;
	int m_NowPage = 0;

	protected override void Start()
	{
		base.Start();
	}

	// 次のメニューへの情報引き継ぎ
	public override void Reset()
	{
		base.Reset();
		m_MyMode = UIMainMenu.MENU_MODE.UNIT_SPCOMP_LIST;
		// Backing out returns to the base unit selection.
		m_BackMode = UIMainMenu.MENU_MODE.UNIT_SPCOMP_BASE;
		m_TitleKey = "MT_UNIT_SPCOMP_LIST";
		m_UnderMessageKey = "MS_UNIT_SPCOMP_LIST";
		m_HelpKey = "MH_UNIT_SPCOMP_LIST";
		// DestroyオブジェクトとListクリア
		if(m_List!=null && m_List.Count>0){
			for(int i=0; i<m_List.Count; ++i){
				if(m_OriginalButton != m_List[i].transform){
					Destroy(m_List[i].transform.gameObject);
				}
			}
			m_List.Clear();
			Util.GcCollect();
		}
		m_UnitList.SetPagingCallback(null, null, null, false);
	}

	//-----------------------------
	// 更新処理
	//-----------------------------
	protected void Update()
	{
		if(BaseUpdate()==false){
			return;
		}

		switch(m_Mode){
		case 0:	// 開く処理
			if((UIMenuCtrl.m_CloseMenuCount>0))
			{
				break;
			}

			SetUnitList();
			//素材にできるユニットのリストの準備があった場合は素材解除
			MMUnitSpComp.m_DstUnit = null;
			m_Mode = m_Mode+1;
			break;
		case 1:
			// Unlike the base screen, no icon reload happens here, so the menu opens on the next
			// frame.
			Open();

			// 初回のみ表示
			if( SaveDataManager.Tutorial_SpComp == 1 )
			{
				MainMenu.HelpEnableNoAnime(false);
				m_HelpButtonUpdate = false;
			}
			m_Mode = m_Mode+1;
			break;
		case 2:	// ---開き完了待機
			if(openRequest==false){
				m_Mode = 100;
				menuActive = true;

				// 初回のみ表示
				if( SaveDataManager.Tutorial_SpComp == 1 )
				{
					m_Dialog = Dialog.Open1B("SPCOMP_TIPS_02", "BTN_OK", true);
					SaveDataManager.Tutorial_SpComp++ ;
					SaveDataManager.SaveUnionTutorial();

					m_HelpButtonUpdate = true;
				}

				if(m_UnitList.GetUsePaging()){
					m_UnitList.SetPagingCallback(gameObject, "ClickBackPage", "ClickNextPage", true);
				}
			}
			break;

		// --- 通常時処理
		case 100:
			if(m_UnitList.NowAnimation()){
				// The animation lock is mode 10000 here; the checks below still run in this frame.
				m_Mode = 10000;
			}
			// ソート番号が変更されていたらリセット
			if(MainMenu.m_UnitSortSw){
				MainMenu.m_UnitSortSw = false;
				ResetUnitList();
				ResetButton();
			}else if(isClick){
				UnitPanel up = lastHitGO.GetComponent<UnitPanel>();
				bool favorite = (up.unit.favorite == 1);
				// A click opens the dropdown only for a unit that IsMaterialUnit accepts, that is
				// not the base unit and whose favorite field is not 1; any other click is just
				// reset.
				if(IsMaterialUnit(up) == true && MMUnitSpComp.m_BaseUnit != up.unit && !favorite)
				{
					m_SelectUnit = up.unit;
					// メニュー出現
					MainMenu.Instance.m_DialogUnitMenu.SetActive(true);
					MainMenu.Instance.m_DialogUnitMenu.Open(m_SelectUnit);
					MainMenu.Instance.m_DialogUnitMenu.m_SelectName.text = GameText.Get("DIALOG_SELECT");
					m_Mode = 101;
				}
				ResetButton();
			}
			else if(isLongPress){
				if(Singleton<ResidentManager>.Instance.m_DialogCollider.enabled)
				{
					ResetButton();
					break;
				}
				if(null != longPressButton)
				{
					UnitPanel up = longPressedGO.GetComponent<UnitPanel>();
					if(null != up){
						MMUnitDetail.SetUnitData(up.unit);
						parentUI.SendMessage("UnitDetail");
					}
				}
				ResetButton();
				m_Mode = 102;
			}else if(closeRequest){
				Close(true);
			}
			break;
		// ドロップメニュー中
		case 101:
			if(MainMenu.Instance.m_DialogUnitMenu.isClick){
				if(MainMenu.Instance.m_DialogUnitMenu.lastHitObjName=="Button_sele_fav"){
					// 素材しか選択されないため問題なし
					MMUnitSpComp.m_DstUnit = m_SelectUnit; 
					MainMenu.Instance.ChangeMenu(UIMainMenu.MENU_MODE.UNIT_SPCOMP, false);
				}else if(MainMenu.Instance.m_DialogUnitMenu.lastHitObjName=="Button_detail"){
					MMUnitDetail.SetUnitData(m_SelectUnit);
					parentUI.SendMessage("UnitDetail");
				}else if(MainMenu.Instance.m_DialogUnitMenu.lastHitObjName=="Button_close"){
					m_Mode = 100;
					Singleton<SoundManager>.Instance.PlaySE(SoundManager.SEID.SEIDButtonOK);
				}
				MainMenu.Instance.m_DialogUnitMenu.Close();
				MainMenu.Instance.m_DialogUnitMenu.Reset();
			}else if(closeRequest){
				Close(true);
			}
			ResetButton();
			break;
		case 102:
			if(closeRequest)
			{
				Close(true);
			}
			break;

		case 10000:	// ページ切り替えアニメ中は入力受付ない
			if(m_UnitList.NowAnimation()==false){
				m_Mode = 100;
				ResetButton();
			}
			if(closeRequest){
				Close(true);
			}
			break;
		default:
			break;
		}
	}

	//-------------------------------
	// ユニット一覧作成
	//-------------------------------
	void SetUnitList(){
		int maxPageNum = ClientData.m_PlayerUnitsSort.Count / GlobalDefines.UnitList_UsePagingCount;
		// 端数がある場合はもう1ページ追加
		if((ClientData.m_PlayerUnitsSort.Count % GlobalDefines.UnitList_UsePagingCount) != 0){
			maxPageNum++;
		}

		// ユニット一覧
		m_UnitList.UseOriginalButton(MMUnitList.USE_ORIGINAL_BUTTON.ORIGINAL_BUTTON_UNIT);
		if(ClientData.m_PlayerUnitsSort.Count > GlobalDefines.UnitList_UsePagingCount){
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

		if(UIMenuCtrl.m_UnitListGroup!=UIMenuCtrl.ULGroup.SPCOMP)
		{
			m_DragPanel.ResetPosition();
			m_UnitList.SetDraggablePanelPosAndRange();
			m_NowPage = 0;
		}
		else if(UIMenuCtrl.m_UnitListPage!=m_NowPage)
		{
			m_NowPage = UIMenuCtrl.m_UnitListPage;
		}

		UIMenuCtrl.m_UnitListGroup = UIMenuCtrl.ULGroup.SPCOMP;

		// 端数が削除などで表示出来なくなったらページが飛ぶので最後のページに強制書き換え
		if(m_NowPage>=maxPageNum)
		{
			m_NowPage = maxPageNum-1;
			m_DragPanel.ResetPosition();
			m_UnitList.SetDraggablePanelPosAndRange();
		}

		m_UnitList.SetPageNumber(m_NowPage+1, maxPageNum);

		UIMenuCtrl.m_UnitListPage = m_NowPage;

		// 作成済みならリセット
		if(m_List!=null && m_List.Count>0){
			ResetUnitList();
			return;
		}

		// 一覧を回す
		m_List = new List<UnitPanel>();
		Transform t = null;
		UnitPanel up = null;
		int start = m_NowPage*GlobalDefines.UnitList_UsePagingCount;
		int end = start+GlobalDefines.UnitList_UsePagingCount;
		int panelPos = 0;
		for(int i = start; i<end; ++i){
			//最後のユニットまでいったら終了
			if(i>=ClientData.m_PlayerUnitsSort.Count){
				break;
			}
			// 使いまわすデータは作らない
			if(m_List.Count==0){
				t = m_OriginalButton.transform;
			}else{
				// Grid追加
				t = Instantiate( m_OriginalButton, Vector3.zero, Quaternion.identity ) as Transform;
				t.parent = m_OriginalButton.parent;
				t.localPosition = Vector3.zero;
				t.localScale = Vector3.one;
			}
			// ユニット情報セット
			up = t.GetComponentInChildren<UnitPanel>();
			MasterDataRTD.UnitData sortUnit = ClientData.m_PlayerUnitsSort[i];
			// The base unit is passed so each panel's look depends on the base's bonus state.
			SetupUnitPanel( ref up, ref MMUnitSpComp.m_BaseUnit, ref sortUnit);

			up.ReadyButton(panelPos, "Unit", gameObject, "UnitLong", gameObject);
			++panelPos;
			t.name = string.Format( "{0:000}", m_List.Count );
			m_List.Add(up);
		}
		m_Grid.repositionNow = true;

		m_LabelBoxNum.text = ""+ClientData.m_PlayerUnitsSort.Count+"/"+ClientData.m_ComPlayerData.max_unit;
		// The cost label is set after the panels, from MMUnitSpComp.Instance.
		m_LabelPrice.text = Util.GetCommnaFormatString(MMUnitSpComp.Instance.GetNeedCost());
	}

	//-------------------------------
	// ユニット一覧ページ送り
	//-------------------------------
	void SetUnitPageList(){
		// 作成済みならリセット
		if(m_List!=null && m_List.Count>0){
			for(int i=0; i<m_List.Count; ++i){
				if(m_OriginalButton != m_List[i].transform){
					Destroy(m_List[i].transform.gameObject);
					m_List[i].transform.parent = null;
				}
			}
			m_List.Clear();
			Util.GcCollect();
		}

		m_DragPanel.ResetPosition();
		if(m_List!=null){
			m_List.Clear();
		}else{
			m_List = new List<UnitPanel>();
		}

		// 一覧を回す
		Transform t = null;
		UnitPanel up = null;
		int start = m_NowPage*GlobalDefines.UnitList_UsePagingCount;
		int end = start+GlobalDefines.UnitList_UsePagingCount;
		int panelPos = 0;
		for(int i = start; i<end; ++i){
			if(i>=ClientData.m_PlayerUnitsSort.Count){
				break;
			}
			// 使いまわすデータは作らない
			if(m_List.Count==0){
				t = m_OriginalButton.transform;
			}else{
				// Grid追加
				t = Instantiate( m_OriginalButton, Vector3.zero, Quaternion.identity ) as Transform;
				t.parent = m_OriginalButton.parent;
				t.localPosition = Vector3.zero;
				t.localScale = Vector3.one;
			}
			// ユニット情報セット
			up = t.GetComponentInChildren<UnitPanel>();
			MasterDataRTD.UnitData sortUnit = ClientData.m_PlayerUnitsSort[i];
			SetupUnitPanel( ref up, ref MMUnitSpComp.m_BaseUnit, ref sortUnit);
			up.ReadyButton(panelPos, "Unit", gameObject, "UnitLong", gameObject);
			++panelPos;
			t.name = string.Format( "{0:000}", m_List.Count );
			m_List.Add(up);
		}
		m_Grid.repositionNow = true;

		// A page change also refreshes the box count and cost label, which SetUnitList sets only
		// on a full build.
		m_LabelBoxNum.text = ""+ClientData.m_PlayerUnitsSort.Count+"/"+ClientData.m_ComPlayerData.max_unit;
		m_LabelPrice.text = Util.GetCommnaFormatString(MMUnitSpComp.Instance.GetNeedCost());
		m_UnitList.SetDraggablePanelPosAndRange();
	}

	// ユニット一覧リセット
	void ResetUnitList(){
		int start = m_NowPage*GlobalDefines.UnitList_UsePagingCount;
		int end = start+GlobalDefines.UnitList_UsePagingCount;
		int panelPos = 0;
		for(int i = start; i<end; ++i){
			if(i>=ClientData.m_PlayerUnitsSort.Count){
				break;
			}
			MasterDataRTD.UnitData sortUnit = ClientData.m_PlayerUnitsSort[i];
			if(sortUnit==null)	continue;

			// 使いまわし
			UnitPanel up = m_List[panelPos];
			// 内容をSetUnit
			SetupUnitPanel( ref up, ref MMUnitSpComp.m_BaseUnit, ref sortUnit);
			++panelPos;
		}
	}

	private bool IsMaterialUnit(UnitPanel panel)
	{
		// A missing panel or one already marked selected is rejected.
		if( null == panel ) return false;
		if( panel.selected ) return false;

		// Only the four listed material types can qualify; any other type returns false.
		switch( panel.unit.master.material_type )
		{
		case (int)MMUnitSpComp.eDXMaterialType.LIFE:
		case (int)MMUnitSpComp.eDXMaterialType.ATTACK:
		case (int)MMUnitSpComp.eDXMaterialType.HEAL:
		case (int)MMUnitSpComp.eDXMaterialType.RESET:
			// A main party member is refused. A sub member is accepted even with the favorite
			// flag. Any other unit is accepted unless its favorite flag is set.
			if( false == ClientData.m_PartyInfo.IsSameMainMember(panel.unit.instance_id) )
			{
				if( true == ClientData.m_PartyInfo.IsSomeSubMember(panel.unit.instance_id) )
				{
					return true;
				}
				else if( true == panel.favoriteFlag )
				{
					return false;
				}
			}
			else
			{
				return false;
			}
			return true;
		}
		return false;
	}

	void ClickBackPage(){
		int maxPageNum = ClientData.m_PlayerUnitsSort.Count / GlobalDefines.UnitList_UsePagingCount;
		// 端数がある場合はもう1ページ追加
		if((ClientData.m_PlayerUnitsSort.Count % GlobalDefines.UnitList_UsePagingCount) != 0){
			maxPageNum++;
		}

		// Back from page 0 wraps to the last page, as on the base screen.
		--m_NowPage;
		if(m_NowPage<0){
			m_NowPage = maxPageNum-1;
		}
		m_UnitList.SetPageNumber(m_NowPage+1, maxPageNum);
		UIMenuCtrl.m_UnitListPage = m_NowPage;
		SetUnitPageList();
	}
	void ClickNextPage(){
		int maxPageNum = ClientData.m_PlayerUnitsSort.Count / GlobalDefines.UnitList_UsePagingCount;
		// 端数がある場合はもう1ページ追加
		if((ClientData.m_PlayerUnitsSort.Count % GlobalDefines.UnitList_UsePagingCount) != 0){
			maxPageNum++;
		}

		// Forward from the last page wraps to page 0.
		++m_NowPage;
		if(m_NowPage>=maxPageNum){
			m_NowPage = 0;
		}
		m_UnitList.SetPageNumber(m_NowPage+1, maxPageNum);
		UIMenuCtrl.m_UnitListPage = m_NowPage;
		SetUnitPageList();
	}

	// ユニットパネル設定
	void SetupUnitPanel(ref UnitPanel up, ref MasterDataRTD.UnitData baseUnit, ref MasterDataRTD.UnitData sortUnit ){
		bool favorite = ( sortUnit.favorite == 1 );
		bool party = ClientData.m_PartyInfo.IsSameMainMember( sortUnit.instance_id );
		bool select = false;

		 // When the base's total bonus equals its maximum, the base unit is shown selected,
		 // material type 60 is shown unselected and every other unit is selected with the extra
		 // flag.
		 if( baseUnit.GetTotalBonus() == baseUnit.GetMaxBonus() )	// 限界突破
		{
			if( MMUnitSpComp.m_BaseUnit == sortUnit ){
				up.Setup( sortUnit, -1, true,  false, favorite, UnitPanel.FUNC.DETAIL );
			}else if( sortUnit.master.material_type == 60 )
			{
				up.Setup( sortUnit, -1, false, false, favorite, UnitPanel.FUNC.DETAIL );
			}
			else
			{
				up.Setup( sortUnit, -1, true,  false, favorite, UnitPanel.FUNC.DETAIL, true );
			}
		}
		else
		{
			// Otherwise the select flag is true for the base unit itself or for a main party
			// member.
			select = ( MMUnitSpComp.m_BaseUnit == sortUnit ) ? true : party;

			// A unit of material type 0 or marked favorite, other than the base, is shown selected
			// with the extra flag.
			if( ( sortUnit.master.material_type == 0 || favorite ) && MMUnitSpComp.m_BaseUnit != sortUnit )
			{
				up.Setup( sortUnit, -1, true,  false, favorite, UnitPanel.FUNC.DETAIL, true );
			}
			else if( sortUnit.master.material_type == 60
					 && baseUnit.GetTotalBonus() == 0 )
			{
				up.Setup( sortUnit, -1, true, false, favorite, UnitPanel.FUNC.DETAIL, true );
			}
			else
			{
				up.Setup( sortUnit, -1, select, false, favorite, UnitPanel.FUNC.DETAIL );
			}
		}
		// Main party members get the use mark. For others whose active party member ID is above 2,
		// the position is hidden and the use mark is shown only on the base unit.
		if( party )
		{
			up.ShowUse( true, false );
		}
		else if( ClientData.m_PartyInfo.GetActivePartyMemberID( up.unit.instance_id ) > 2 )
		{
			up.ShowPartyPos( false );
			if( MMUnitSpComp.m_BaseUnit == sortUnit )
			{
				up.ShowUse( true, false );
			}
			else
			{
				up.ShowUse( false, false );
			}
		}
	}
}
