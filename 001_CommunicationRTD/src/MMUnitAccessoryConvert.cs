/*
 * Lets the player pick one owned unit and convert it into an accessory. The page of the sorted
 * unit list is shown as UnitPanel clones of a template button. Update steps through m_Mode: it
 * refreshes units and icons if needed, builds the page, then waits in mode 100 for a panel click
 * or a press on the convert button. A convert press checks gold and accessory capacity, opens the
 * conversion dialog, and sends ConvertUnitToAccessory. A RESTART result redownloads the master DB
 * and resends. On success it deducts gold locally, deletes the unit and rebuilds the list. The
 * selected unit, its accessory master and the cursor index are shared by the selection,
 * list-building and conversion steps.
 */
using UnityEngine;
using System.Collections.Generic;


public class MMUnitAccessoryConvert : UIMenuCtrl {

	public UIDraggablePanel     m_DragPanel;
	public UIGrid	            m_Grid;
	/// <summary>
	/// Template panel: it is reused as the first entry of every page and is never destroyed; all
	/// other entries are its clones.
	/// </summary>
	public Transform            m_OriginalButton;

	public UILabel              m_LabelAccessoryName;           // 変換するアクセサリの名前
	public UILabel              m_LabelAccessoryDetail;		    //変換する詳細文言

	public UILabel              m_LabelPrice;                   //価格

	//--------------------------------------------------------
	private MasterDataRTD.UnitData     m_SelectUnit;			// 選択したユニット
	public UnitPanel     m_SelectUnitPanel;
	private MasterDataRTD.AccessoryMaster m_SelectAcceMaster;	// 選択したユニットから変換するアクセサリマスタ

	/// <summary>
	/// Panels of the current page in display order; each panel's object name is its index here,
	/// formatted as "000", "001" and so on.
	/// </summary>
	private List<UnitPanel> m_List;
	/// <summary>
	/// Set by ClickConvert and consumed in mode 100; every path that does not reach the conversion
	/// dialog clears it, so another press is needed.
	/// </summary>
	private bool m_bClickConvert; // 変換ボタン押したときtrue

	private Dialog m_Dialog;

	public MMUnitList m_UnitList;

	/// <summary>
	/// Zero-based page index, mirrored into UIMenuCtrl.m_UnitListPage so that reopening this menu
	/// restores the page.
	/// </summary>
	private int m_NowPage = 0;  // 表示ページ

	public Dialog_AcceConvUnitToAcce m_ConvDialog;
	public GameObject               m_ConvButton;          //変換ボタン
	public float                    m_ShortenScrollAreaHeight;
	/// <summary>
	/// Index within the current page of the selected panel; SetUnitList reselects the panel at this
	/// index after a rebuild.
	/// </summary>
	int m_CursorSetNum = 0;
	/// <summary>
	/// Mode to resume once the master DB redownload finishes; set to 300 so the conversion request
	/// is sent again.
	/// </summary>
	int m_ReturnModeAfterRedownloadMDB = 0;
	//--------------------------------------------------------
	protected override void Start () {
		base.Start ();
	}
	
	public override void Reset()
	{
		base.Reset();
		this.m_MyMode = UIMainMenu.MENU_MODE.UNIT_ACCESSORY_CONVERT;
		this.m_BackMode = UIMainMenu.MENU_MODE.UNIT_ACCESSORY_MENU;
		this.m_TitleKey = "MT_ACCESSORY_CONVERT";
		this.m_UnderMessageKey = "MS_ACCESSORY_CONVERT";
		this.m_HelpKey = "MH_ACCESSORY_CONVERT";

		this.m_bClickConvert = false;

		// Clones are destroyed, but the template stays because it is reused on the next build.
		if (m_List != null && m_List.Count > 0)
		{
			for (int i = 0; i < m_List.Count; i++)
			{
				if (this.m_OriginalButton != m_List[i].transform)
				{
					GameObject.Destroy(m_List[i].transform.gameObject);
				}
			}
			m_List.Clear();
			Util.GcCollect();
		}

		this.m_UnitList.SetCursorTarget(null, false);
		this.m_SelectUnitPanel = null;
		this.m_SelectUnit = null;
		this.m_SelectAcceMaster = null;
		if (this.m_ConvDialog != null) m_ConvDialog.Disable();
		// Paging callbacks are cleared here and registered again in mode 3 only when paging is in
		// use.
		this.m_UnitList.SetPagingCallback(null, null, null, false);
		m_CursorSetNum = 0;
	}

	// Update is called once per frame
	protected void Update () {
		if (!this.BaseUpdate())
			return;

		switch (m_Mode)
		{
		case 0:
			if (UIMenuCtrl.m_CloseMenuCount > 0)
				break;

			if (MMUnitPartyList.QUEST_CONFIRM_MODE_6)
			{
				MMUnitPartyList.QUEST_CONFIRM_MODE_6 = false;
				MMUnitPartyList.mb_SelectEmptyMember = false;
				ClientData.UnitSortCurType();
			}

			// When the local unit list is stale it is fetched first; mode 50 returns to mode 1
			// once the fetch ends, whatever its result.
			if (ClientData.IsNewestUnits())
			{
				m_Mode++;
			}
			else
			{
				StartCoroutine(Singleton<ComManager>.Instance.GetUnits());
				m_Mode = 50;
			}
			break;

		case 1:
			// Icon loads are requested here, and mode 2 builds the list only after loading stops,
			// so the panels are set up with their icons.
			Singleton<IconAssetBundleManager>.Instance.SetRequestUnitIconByPlayerUnits(false);
			Singleton<IconAssetBundleManager>.Instance.SetRequestAcceIconByPlayerUnits();
			m_Mode++;
			break;

		case 2:
			if (!Singleton<IconAssetBundleManager>.Instance.IsLoading())
			{
				SetUnitList();
				Open();
				m_CursorSetNum = 0;
				m_Mode++;
			}
			break;

		case 3:
			if (openRequest)
				break;

			m_Mode = 100;
			menuActive = true;
			this.m_bClickConvert = false;
			if (this.m_UnitList.GetUsePaging())
			{
				// The page buttons reach ClickBackPage and ClickNextPage on this object by method
				// name.
				this.m_UnitList.SetPagingCallback(this.gameObject, "ClickBackPage", "ClickNextPage", true);
			}
			break;

		case 50:
			if (ComManager.IsEnd())
				m_Mode = 1;
			break;

		case 100:
			// While the list is animating, mode 1000 holds input until the animation ends.
			if (this.m_UnitList.NowAnimation())
			{
				m_Mode = 1000;
			}
			else if (MainMenu.m_UnitSortSw)
			{   // オプトアウトから帰ってきたときなど
				// A re-sort request resets the scroll and refreshes the existing panels in place,
				// without rebuilding them.
				MainMenu.m_UnitSortSw = false;
				if (this.m_DragPanel != null)
				{
					this.m_DragPanel.ResetPosition();
					this.m_UnitList.SetDraggablePanelPosAndRange();
				}
				ResetUnitList();
				this.ResetButton();
			}
			else if (this.m_bClickConvert)
			{
				// A convert press with no convertible unit selected is dropped.
				if (this.m_SelectAcceMaster == null)
				{
					this.m_bClickConvert = false;
					break;
				}

				int money = this.m_SelectAcceMaster.conv_money;
				// Gold is checked before capacity; for example, with max_accessory 100 and 100
				// accessories owned, the capacity dialog appears and nothing is sent.
				if (ClientData.m_ComPlayerData.game_money < money)
				{
					// ゴールド不足
					string msg = string.Format(GameText.Get("DLG_LVUP_ERR_COST"), Util.GetCommnaFormatString(money));
					this.m_Dialog = Dialog.Open1B_Direct(msg, "BTN_OK", true);
					this.m_bClickConvert = false;
				}
				else if (ClientData.m_ComPlayerData.max_accessory <= ClientData.m_PlayerAccessories.Count)
				{
					// アクセサリ所持数が最大値
					this.m_Dialog = Dialog.Open1B("DLG_ACCE_CONV_MAX", "BTN_OK", true);
					this.m_bClickConvert = false;
				}
				else
				{
					// Mode 200 waits for this dialog to close before acting on the player's
					// choice.
					this.m_ConvDialog.Open(this.m_SelectUnit);
					this.m_Mode = 200;
				}
			}
			else if (this.isClick)
			{	// キャラクター選択
				// The clicked object is taken from lastHitGO; a click on anything without a
				// UnitPanel only resets the button state.
				UnitPanel up = (UnitPanel)lastHitGO.GetComponent<UnitPanel>();
				if (null != up)
				{
					SetSelectUnit(up);
					
					Singleton<SoundManager>.Instance.PlaySE(SoundManager.SEID.SEIDButtonOK);
				}
				this.ResetButton();
			}
			else if (closeRequest)
			{
				this.Close(true); //フェード付きで戻る
			}

			break;
			
			
		case 200:
			// Returns rather than breaks, so nothing else runs until the dialog has closed and
			// stopped animating.
			if (!this.m_ConvDialog.m_isClose || this.m_ConvDialog.animation.isPlaying)
			{
				return;
			}

			this.m_ConvDialog.Disable();

			// Only a confirmed conversion goes on to the request; otherwise the flag is cleared
			// and selection resumes in mode 100.
			if (this.m_ConvDialog.m_isConvert)
			{
				ResidentManager.SetDialogCollider(true);
				this.m_Mode = 300;
			}
			else
			{
				this.m_bClickConvert = false;
				this.m_Mode = 100;
			}
			this.ResetButton();
			break;
			
		case 300:
			// Mode 300 sends once and moves to 310 straight away, so the request is not repeated
			// each frame.
			StartCoroutine(Singleton<ComManager>.Instance.ConvertUnitToAccessory(this.m_SelectUnit.instance_id));
			this.m_Mode = 310;
			break;
			
		case 310:
			if (ComManager.IsEnd())
			{
				// RESTART starts a master DB redownload; mode 30000 waits for it and then resumes
				// at 300, which sends the conversion again.
				if (ComManager.m_LastError == CommunicationRTD.PROC_CODE.RESTART)
				{
					//MDBの差し替えが必要
					MMCommons.StartRedownloadMasterDB(this);
					m_ReturnModeAfterRedownloadMDB = 300;	// returnしたときにまたここから始めるだけだ・・・
					m_Mode = 30000;
				}
				else
				{
					// The message fills its placeholders with the unit's name, the unit's category
					// and the accessory name.
					string wkMsg = string.Format(GameText.Get("DLG_ACCE_CONV_FINISH"), this.m_SelectUnit.master.name, this.m_SelectUnit.master.category, this.m_SelectAcceMaster.name);
					this.m_Dialog = Dialog.Open1B_Direct(wkMsg, "BTN_OK", true);
					this.m_Mode = 400;
				}
			}
			break;
			
			
		case 400:
			if (this.m_Dialog.dmode == Dialog.Mode.Close)
			{
				// Gold is deducted locally only after the success dialog closes; for example, 5000
				// gold and a conv_money of 1200 leave 3800.
				ClientData.m_ComPlayerData.game_money -= this.m_SelectAcceMaster.conv_money;
				MainMenu.Instance.m_PanelHeader.SendMessage("UpdateMoney");	// ポップアップだから手動で直接変える

				// The unit is removed from ClientData before the rebuild, so the rebuilt page no
				// longer contains it.
				ClientData.DeleteUnit(this.m_SelectUnit.instance_id, true);
				SetUnitListConvertAfter();
				
				this.m_bClickConvert = false;
				this.ResetButton();
				this.m_Mode = 401;
			}
			break;
			
		case 401:
			this.m_DragPanel.Press(false);	// DragPanelから指を話した扱いにする(これをしないと変換終わったときに戻れない)
			this.ResetButton();
			this.m_Mode = 100;
			break;
			
		case 1000:
			// Returns to mode 100 once the animation ends; a close request is still honoured while
			// waiting.
			if (!this.m_UnitList.NowAnimation())
			{
				this.m_Mode = 100;
				this.ResetButton();
			}
			if (closeRequest)
			{
				this.Close(true); //フェード付きで戻る
			}
			break;
		case 30000:
			// Polls each frame until the redownload post-process stops, then resumes at the stored
			// mode.
			if (!MMCommons.IsRunningPostProcess_GetMasterHashCheck())
			{
				//リトライ終了
				m_Mode = m_ReturnModeAfterRedownloadMDB;
			}
			break;
		}
	}

	//-------------------------------------------------------
	// アクセサリ変換元のユニットを選択した
	//-------------------------------------------------------
	private void SetSelectUnit(UnitPanel up)
	{
		// The accessory master is looked up by unit_id, and a null result marks the unit as not
		// convertible; the cursor move and NEW-flag clearing happen either way.
		if (up != null) {
			m_SelectAcceMaster = ClientData.GetAccessoryMaster(up.unit.unit_id);
			m_UnitList.SetCursorTarget(up.icon.transform, true);
			up.ClearNewFlag();
			SaveDataManager.DeletePlayerUnitNewFlag(up.unit.instance_id);	//NEW表示情報キャッシュクリア
			// The panel's object name holds its list index, so "004" sets the cursor to 4.
			m_CursorSetNum = int.Parse(up.transform.name);
			
			if (m_SelectAcceMaster != null)
			{
				// アクセサリにできるユニットが含まれている
				this.m_SelectUnitPanel		= up;
				this.m_SelectUnit			= up.unit;
				this.m_LabelAccessoryName.text		= this.m_SelectAcceMaster.name;
				this.m_LabelAccessoryDetail.text	= this.m_SelectAcceMaster.detail;
				this.m_LabelPrice.text				= Util.GetCommnaFormatString(this.m_SelectAcceMaster.conv_money);

				// The convert button appears only for a panel that is neither selected nor marked
				// favorite.
				if(!up.selected && !up.favoriteFlag ){
					this.m_ConvButton.SetActive(true);
				}else{
					this.m_ConvButton.SetActive(false);
				}

				return;
			}
		}
		// Reached for a null panel or a non-convertible unit: the selection is cleared, the detail
		// label shows an info text and the price shows "0".
		this.m_SelectUnitPanel		= null;
		this.m_SelectUnit			= null;
		this.m_SelectAcceMaster		= null;
		this.m_LabelAccessoryName.text		= string.Empty;
		this.m_LabelAccessoryDetail.text	= GameText.Get("ACCE_NOT_CONV_UNIT_INFO");
		this.m_LabelPrice.text				= "0";
		m_ConvButton.SetActive(false);
	}

	//-------------------------------------------------------
	// ユニットリスト
	//-------------------------------------------------------
	private void SetUnitList()
	{
		// Page count rounds up; for example, 45 units with a page size of 20 give 45/20 = 2, and
		// the remainder 5 adds a third page.
		int page_max = ClientData.m_PlayerUnitsSort.Count / GlobalDefines.UnitList_UsePagingCount;	// 表示をMAX数で切ることで最後のページか判断
		if (ClientData.m_PlayerUnitsSort.Count % GlobalDefines.UnitList_UsePagingCount != 0)
			++page_max;

		this.m_UnitList.UseOriginalButton(MMUnitList.USE_ORIGINAL_BUTTON.ORIGINAL_BUTTON_UNIT);

		this.m_UnitList.ResetScrollAreaHeight();
		// Paging is used only when the unit count exceeds the page size; an exact fit stays on a
		// single page.
		if (ClientData.m_PlayerUnitsSort.Count > GlobalDefines.UnitList_UsePagingCount)
			this.m_UnitList.UsePagingList(true);
		else {
			this.m_UnitList.UsePagingList(false);
			this.m_NowPage = 0;
		}
		m_SubMenuCtrl.SetActive( true );// 変換ダイアログ内でアクティブがkeepされているので、パーティリストのためにここでアクティブにしておく
		m_UnitList.ChangeScrollAreaHeight(m_ShortenScrollAreaHeight * -1);

		m_DragPanel  = m_UnitList.GetActiveDraggablePanel();
		m_Grid		 = m_UnitList.GetActiveGrid();
		m_OriginalButton = m_UnitList.GetActiveOriginalButton();
		// Coming from another unit-list group starts at page 0 at the top; returning to this group
		// restores the shared page.
		if (UIMenuCtrl.m_UnitListGroup != UIMenuCtrl.ULGroup.ACCE_CONV) {
			m_DragPanel.ResetPosition();
			m_UnitList.SetDraggablePanelPosAndRange();
			m_NowPage = 0;
		} else {
			if (UIMenuCtrl.m_UnitListPage != m_NowPage) {
				m_NowPage = UIMenuCtrl.m_UnitListPage;
			}
		}
		UIMenuCtrl.m_UnitListGroup = UIMenuCtrl.ULGroup.ACCE_CONV;
		// Clamps the page when units have been removed; for example, if page index 2 of 3 becomes
		// empty, page_max is 2, so the page becomes 1 and the cursor goes back to 0.
		if (m_NowPage >= page_max) {
			m_NowPage 		= page_max - 1;
			m_DragPanel.ResetPosition();
			m_UnitList.SetDraggablePanelPosAndRange();
			m_CursorSetNum 	= 0;
		}
		this.m_UnitList.SetPageNumber(m_NowPage + 1, page_max);
		UIMenuCtrl.m_UnitListPage = m_NowPage;

		if (m_List != null) {
			m_List.Clear();
		} else {
			m_List = new List<UnitPanel>(GlobalDefines.UnitList_UsePagingCount);
		}

		bool isParty  = false;
		bool flagNew  = false;

		Transform	   trans;
		UnitPanel	   obj;

		// For example, page index 2 with a page size of 20 covers sorted indexes 40 to 59, cut
		// short at the list's end.
		int start_index = m_NowPage * GlobalDefines.UnitList_UsePagingCount;
		int end_index = start_index + GlobalDefines.UnitList_UsePagingCount;
		int element_index = 0;
		// Keeps the cursor on a real unit; with start 40 and 43 units, the cursor can be at most
		// 2.
		if ( start_index + m_CursorSetNum > ClientData.m_PlayerUnitsSort.Count - 1) {
			m_CursorSetNum = ClientData.m_PlayerUnitsSort.Count - 1 - start_index;
		}
		for (int i = start_index; i < end_index; i++)
		{
			if (i >= ClientData.m_PlayerUnitsSort.Count) {
				break;
			}

			// リストに表示するオブジェクトを作る
			// 表示数はMAXの状態で固定。無い時はOriginalButtonを表示させるだけ。
			if (m_List.Count == 0) {
				// The first entry reuses the template; later entries are clones placed under the
				// same parent.
				trans = this.m_OriginalButton;
			} else {
				trans = GameObject.Instantiate(this.m_OriginalButton, Vector3.zero, Quaternion.identity) as Transform;
				trans.parent = this.m_OriginalButton.parent;
				trans.localPosition = Vector3.zero;
				trans.localScale = Vector3.one;
			}
			obj = (trans.GetComponentInChildren<UnitPanel>());

			// New表示
			flagNew = SaveDataManager.GetPlayerUnitNewFlag(ClientData.m_PlayerUnitsSort[i].instance_id);

			// パーティに編成されているかどうか
			isParty = ClientData.m_PartyInfo.IsSameMainMember(ClientData.m_PlayerUnitsSort[i].instance_id);
			
			// お気に入りのユニットかどうか
			bool bFavorite			    = (ClientData.m_PlayerUnitsSort[i].favorite == (int)CommunicationRTD.FAVORITE_FLAG.ON);
			// ユニットパネル初期化
			obj.SetupMaterialList(ClientData.m_PlayerUnitsSort[i], -1, isParty, flagNew, bFavorite, UnitPanel.FUNC.SELECT);
			// Units without an accessory master are drawn at half colour but can still be clicked.
			if ( null == ClientData.GetAccessoryMaster(ClientData.m_PlayerUnitsSort[i].unit_id) ) {
				obj.SetIconHalfColor(true);
			}
			// サブには非表示
			if( ClientData.m_PartyInfo.GetActivePartyMemberID(obj.unit.instance_id ) > 2 ){
				obj.ShowPartyPos(false);
				obj.ShowUse(false,false);
			}
			// ボタン押し登録
			obj.ReadyButton(element_index, "Unit", this.gameObject, "UnitLong", this.gameObject);
			element_index++;
			trans.name = string.Format("{0:000}", m_List.Count);
			// Reselects the panel at the stored cursor index; m_List.Count equals that panel's
			// index before the Add.
			if ( m_CursorSetNum == m_List.Count) {
				SetSelectUnit(obj);
			}
			// リストに追加
			m_List.Add(obj);
		}

		// Listの上から並べ直す
		m_Grid.repositionNow = true;
	}

	//-------------------------------------------------------
	// ユニットリストページ切り替え用
	//-------------------------------------------------------
	private void SetUnitPageList()
	{
		// Unlike SetUnitList, this clears the old panels itself, scrolls to the top, always
		// selects the first panel and recalculates the drag range.
		int i;
		// 現在のリストパネルをすべて削除する
		if (m_List != null && m_List.Count > 0)
		{
			for (i = 0; i < m_List.Count; i++)
			{
				if (this.m_OriginalButton != m_List[i].transform)
				{
					GameObject.Destroy(m_List[i].transform.gameObject);
					// Unity's Destroy is deferred to the end of the frame, so the panel is also
					// detached to keep it out of this frame's grid layout.
					m_List[i].transform.parent = null;
				}
			}
			m_List.Clear();
			Util.GcCollect();
		}

		// UIScrollViewを上端にもどす
		m_DragPanel.ResetPosition();

		
		if (m_List != null) {
			m_List.Clear();
		} else {
			m_List = new List<UnitPanel>();
		}
		
		bool isParty  = false;
		bool flagNew  = false;
		
		Transform	   trans;
		UnitPanel	   obj;
		
		int start_index = m_NowPage * GlobalDefines.UnitList_UsePagingCount;
		int end_index = start_index + GlobalDefines.UnitList_UsePagingCount;
		int element_index = 0;
		for (i = start_index; i < end_index; i++)
		{
			if (i >= ClientData.m_PlayerUnitsSort.Count) {
				break;
			}
			
			// リストに表示するオブジェクトを作る
			// 表示数はMAXの状態で固定。無い時はOriginalButtonを表示させるだけ。
			if (m_List.Count == 0) {
				trans = this.m_OriginalButton;
			} else {
				trans = GameObject.Instantiate(this.m_OriginalButton, Vector3.zero, Quaternion.identity) as Transform;
				trans.parent = this.m_OriginalButton.parent;
				trans.localPosition = Vector3.zero;
				trans.localScale = Vector3.one;
			}
			obj = (trans.GetComponentInChildren<UnitPanel>());
			
			// New表示
			flagNew = SaveDataManager.GetPlayerUnitNewFlag(ClientData.m_PlayerUnitsSort[i].instance_id);
			
			// パーティに編成されているかどうか
			isParty = ClientData.m_PartyInfo.IsSameMainMember(ClientData.m_PlayerUnitsSort[i].instance_id);
			
			// お気に入りのユニットかどうか
			bool bFavorite			    = (ClientData.m_PlayerUnitsSort[i].favorite == (int)CommunicationRTD.FAVORITE_FLAG.ON);
			
			// ユニットパネル初期化
			obj.SetupMaterialList(ClientData.m_PlayerUnitsSort[i], -1, isParty, flagNew, bFavorite, UnitPanel.FUNC.SELECT);
			if ( null == ClientData.GetAccessoryMaster(ClientData.m_PlayerUnitsSort[i].unit_id) ) {
				obj.SetIconHalfColor(true);
			}
			
			// サブには非表示
			if( ClientData.m_PartyInfo.GetActivePartyMemberID(obj.unit.instance_id ) > 2 ){
				obj.ShowPartyPos(false);
				obj.ShowUse(false,false);
			}
			
			// ボタン押し登録
			obj.ReadyButton(element_index, "Unit", this.gameObject, "UnitLong", this.gameObject);
			element_index++;
			
			trans.name = string.Format("{0:000}", m_List.Count);
			if (m_List.Count == 0) {
				SetSelectUnit(obj);
			}
			// リストに追加
			m_List.Add(obj);
		}
		
		// Listの上から並べ直す
		m_Grid.repositionNow = true;
		m_UnitList.SetDraggablePanelPosAndRange();
	}

	/// <summary>
	/// Refreshes the existing panels in place; it needs m_List to hold at least as many panels as
	/// there are non-null units on the page, and a null unit is skipped without advancing
	/// element_index.
	/// </summary>
	void ResetUnitList()
	{
		bool isParty = false;
		bool flagNew = false;

		int start_index = m_NowPage * GlobalDefines.UnitList_UsePagingCount;
		int end_index = start_index + GlobalDefines.UnitList_UsePagingCount;
		int element_index = 0;
		for (int i = start_index; i < end_index; i++)
		{
			if (i >= ClientData.m_PlayerUnitsSort.Count) {
				break;
			}
			
			if (ClientData.m_PlayerUnitsSort[i] != null)
			{
				flagNew = SaveDataManager.GetPlayerUnitNewFlag(ClientData.m_PlayerUnitsSort[i].instance_id);
				isParty = ClientData.m_PartyInfo.IsSameMainMember(ClientData.m_PlayerUnitsSort[i].instance_id);
				bool bFavorite			    = (ClientData.m_PlayerUnitsSort[i].favorite == (int)CommunicationRTD.FAVORITE_FLAG.ON);
				m_List[element_index].SetupMaterialList(ClientData.m_PlayerUnitsSort[i], -1, isParty, flagNew, bFavorite, UnitPanel.FUNC.SELECT);
				if ( null == ClientData.GetAccessoryMaster(ClientData.m_PlayerUnitsSort[i].unit_id) ) {
					m_List[element_index].SetIconHalfColor(true);
				}
				// サブには非表示
				if( ClientData.m_PartyInfo.GetActivePartyMemberID(m_List[element_index].unit.instance_id ) > 2 ){
					m_List[element_index].ShowPartyPos(false);
					m_List[element_index].ShowUse(false,false);
				}
				if (element_index == 0) {
					SetSelectUnit(m_List[element_index]);
				}
				element_index++;
			}
		}
	}

	// 二つ以上アクセサリに変えるとリストがおかしくなるので、削除した時点でそのリストを作り直す。
	void SetUnitListConvertAfter()
	{
		// After destroying the clones, SetUnitList rebuilds the page, which also applies the page
		// and cursor clamps.
		if (m_List != null && m_List.Count > 0) { 
			for (int i = 0; i < m_List.Count; i++)
			{
				if (this.m_OriginalButton != m_List[i].transform)
				{
					GameObject.Destroy(m_List[i].transform.gameObject);
					m_List[i].transform.parent = null;
				}
			}
			m_List.Clear();
			Util.GcCollect();
		}
		SetUnitList();
	}

	public void ClickConvert()
	{
		// A press is ignored while one is pending or a page change is animating.
		if (!this.m_bClickConvert && !this.m_UnitList.isPagingAnime()) {
			this.m_bClickConvert = true;
			Singleton<SoundManager>.Instance.PlaySE(SoundManager.SEID.SEIDButtonOK);
		}
	}
	
	void ClickBackPage()
	{
		//-- ページ更新 --
		int page_max = ClientData.m_PlayerUnitsSort.Count / GlobalDefines.UnitList_UsePagingCount;
		if( ClientData.m_PlayerUnitsSort.Count % GlobalDefines.UnitList_UsePagingCount != 0 )
			++page_max;
		this.m_NowPage--;
		// Wraps around: going back from page 0 lands on the last page.
		if( this.m_NowPage < 0 )
			this.m_NowPage = page_max - 1;
		this.m_UnitList.SetPageNumber( m_NowPage+1, page_max );		
		UIMenuCtrl.m_UnitListPage = m_NowPage;
		SetUnitPageList();
	}
	
	void ClickNextPage()
	{
		//-- ページ更新 --
		int page_max = ClientData.m_PlayerUnitsSort.Count / GlobalDefines.UnitList_UsePagingCount;
		if( ClientData.m_PlayerUnitsSort.Count % GlobalDefines.UnitList_UsePagingCount != 0 )
			++page_max;
		this.m_NowPage++;
		// Wraps around: going forward from the last page lands on page 0.
		if( this.m_NowPage >= page_max )
			this.m_NowPage = 0;
		this.m_UnitList.SetPageNumber( m_NowPage+1, page_max );		
		UIMenuCtrl.m_UnitListPage = m_NowPage;
		SetUnitPageList();
	}
}
