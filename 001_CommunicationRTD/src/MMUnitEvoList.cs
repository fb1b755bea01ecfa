/*
 * Lets the player pick up to four material units for a base unit's evolution from a paged grid of
 * the player's sorted units, then writes the picks back into the evolution screen's unit panels.
 * Update runs a state machine on m_Mode: 0 builds or refreshes the buttons, 1 and 2 open the menu,
 * 100 handles clicks and long presses, 10000 waits for list animation, 1000 copies the selection
 * out and 1001 closes. Only the current page's units have button objects: the first reuses
 * m_OriginalButton and the rest are clones that are destroyed on rebuild. The current page is also
 * stored in UIMenuCtrl statics so the list reopens on the same page.
 */
using System;
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using UnityEngine;

/// <summary>
/// モンスター強化：素材選択
/// </summary>
public class MMUnitEvoList : UIMenuCtrl 
{
	public UIDraggablePanel m_DragPanel;
	public UILabel			m_LabelSelectNum;
	public UILabel			m_LabelPrice;
	public UILabel			m_LabelTotalExp;
	public UILabel			m_LabelNeedEvoPoint;	// 必要な進化ポイント数
	
	public UIGrid			m_Grid;
	public Transform		m_OriginalButton;
	
	/// <summary>
	/// Panels for the current page, in display order; index 0 is always the panel of
	/// m_OriginalButton, which is never destroyed.
	/// </summary>
	List<UnitPanel>			m_List;
	
	/// <summary>
	/// Holds the base unit and the four material slots; set up from MMUnitEvo in state 0 and copied
	/// back into it in state 1000.
	/// </summary>
	UnitSelector			m_UnitSelector = new UnitSelector();
	bool					isDecide = false;
	/// <summary>
	/// Set when a long press opens the unit detail screen, so that on return Reset keeps the
	/// existing buttons and state 0 only refreshes them.
	/// </summary>
	bool					m_DetailFlag = false;			//!< キー操作

	public MMUnitList m_UnitList;

	/// <summary>
	/// Zero-based page index, clamped in SetUnitList and wrapped by the page callbacks.
	/// </summary>
	int	m_NowPage = 0;		//!<	現在のページ
	
	// Use this for initialization
	protected override void Start () 
	{
		base.Start();
	}

	/// <summary>
	/// Leaving and re-entering the menu goes through here; the buttons survive only when coming
	/// back from the detail screen, and the paging callbacks are cleared until state 2 registers
	/// them again.
	/// </summary>
	public	override	void	Reset()
	{
		base.Reset();

		m_MyMode = UIMainMenu.MENU_MODE.UNIT_EVO_LIST;
		m_BackMode   = UIMainMenu.MENU_MODE.UNIT_EVO;
		m_TitleKey        = "MT_UNIT_EVO_LIST"; 
		m_UnderMessageKey = "MS_UNIT_EVO_LIST"; 
		m_HelpKey         = "MH_UNIT_EVO_LIST"; 

		// 2011/12/21
		// 戻ってくる場合はそのままにしておきたい。
		if( !m_DetailFlag )
		{
			// ボタンを再利用するため、最初のボタン以外はＧＯを破棄する
			if( m_List != null && m_List.Count > 0 )
			{
				// Clones are destroyed but the original button is kept so later pages can reuse it
				// as their first button.
				for( int i = 0; i < m_List.Count; i++ )
				{
					if( m_OriginalButton != m_List[i].transform )
					{
						UnityEngine.Object.Destroy(m_List[i].transform.gameObject);
					}
				}
				
				m_List.Clear();
				Util.GcCollect();
			}
		}
		//ページング処理の際、元々nullならlistに入れないようにする
		m_UnitList.SetPagingCallback( null, null, null, false );
	}
	
	// Update is called once per frame
	protected void Update()
	{
		// BaseUpdate gates every state; when it returns false nothing below runs this frame.
		if(BaseUpdate()==false) {
			return;
		}

		switch(m_Mode){
		case 0:
			if( m_CloseMenuCount > 0 ) {
				break;
			}
			if( m_DetailFlag == true )
			{
				m_SubMenuCtrl.SetActive(true);
				ResetUnitList();
				m_DetailFlag = false;
			}
			else
			{
				// The 4 here matches the four slots copied back in state 1000.
				m_UnitSelector.SetupFromPanels( 4, MMUnitEvo.Instance.m_BuPanel.unit, MMUnitEvo.Instance.m_UnitPanels );
				SetUnitList();
			}
			++m_Mode;
			
			break;
		case 1:
			Open();
			++m_Mode;
			break;
		case 2:
			// Input is accepted only once the open animation request has finished.
			if (openRequest == false)
			{
				m_Mode = 100;
				isDecide = false;
				menuActive = true;

				//	ページング処理有効であればコールバック
				if( m_UnitList.GetUsePaging() )
				{
					// Registered only after opening, because Reset cleared the callbacks.
					m_UnitList.SetPagingCallback( this.gameObject, "ClickBackPage", "ClickNextPage", true );
				}
			}
			break;
		case 1000:
			// Empty selector slots clear the matching evolution panel, so a deselected unit does
			// not linger there.
			for( int i = 0; i < 4; ++i )
			{
				if( m_UnitSelector.units[i] == null )
				{
					MMUnitEvo.Instance.m_UnitPanels[i].unit = null;
				}
				else
				{
					MMUnitEvo.Instance.m_UnitPanels[i].unit = m_UnitSelector.units[i];
				}
			}
			++m_Mode;
			break;
		case 1001:
			if(closeRequest == true) {
				Close(true);
			}
			break;
		case 100:

			// Entering 10000 does not stop this frame's checks below, so a click seen in the same
			// frame is still handled.
			if( m_UnitList.NowAnimation() == true )
			{
				//	アニメション中
				m_Mode = 10000;
			}
			// A sort change elsewhere only refreshes the existing panels in place; no buttons are
			// created or destroyed.
			if (MainMenu.m_UnitSortSw == true)
			{
				MainMenu.m_UnitSortSw = false;
				ResetUnitList();
				ResetButton();
			}
			else if (isDecide) {
				// Confirming goes back to the previous menu and then copies the selection out in
				// state 1000.
				MainMenu.Instance.MenuBack();
				ResetButton();
				m_Mode = 1000;			
			}
			else if (isClick == true) {		
				// Clicks on units that the selector does not accept as material do nothing but
				// refresh the labels.
				UnitPanel panel = lastHitGO.GetComponent<UnitPanel>();
				if(m_UnitSelector.IsMaterialUnit(panel)) {
					if (m_UnitSelector.IsSelectedPanel(panel)) {
						UIBase.PlaySE_SELECT();
						panel.SetNumber(-1);
						m_UnitSelector.DeleteUnitFromPanel(panel);
						// The remaining selected units on this page are renumbered 1, 2, 3... in
						// slot order; for example, with A, B and C picked and B removed, A shows 1
						// and C shows 2.
						int count = 0;
						for (int i = 0; i < m_UnitSelector.units.Length; i++) {
							if (m_UnitSelector.units[i] != panel.unit && m_UnitSelector.units[i] != null) {
								for (int j = 0; j < m_List.Count; j++) {
									if (m_List[j].unit == m_UnitSelector.units[i]) {
										m_List[j].SetNumber(count + 1);
										count++;
										break;
									}
								}
							}
						}
						
					}				
					else {
						
						// With -1 the selector chooses the slot; a negative return means the unit
						// was not added, so no sound or number is shown.
						int index = m_UnitSelector.AddUnitFromPanel( -1, panel);
						if (index >= 0)
						{
							UIBase.PlaySE_SELECT();
							panel.SetNumber(index + 1);
							DisplayInfo();
						}
					}
					
				}
				DisplayInfo();
				ResetButton();
			}
			else if(isLongPress) {
				// A long press is ignored while a dialog is blocking input.
				if(Singleton<ResidentManager>.Instance.m_DialogCollider.enabled == true) {
					ResetButton();
					break;
				}

				if( null != longPressButton )
				{
					UnitPanel panel = longPressedGO.GetComponent<UnitPanel>();
					if( null != panel )
					{
						// The parent UI switches to the detail screen; on return state 0 sees this
						// flag and refreshes instead of rebuilding.
						m_DetailFlag = true;
						MMUnitDetail.SetUnitData( panel.unit );
						parentUI.SendMessage("UnitDetail");
					}
				}
				ResetButton();
			}
			else if(closeRequest == true) {
				// Closing also runs through 1000 so the current selection is written back before
				// the menu closes.
				m_Mode = 1000;
			}
			
			break;
			
		case 10000:

			//	アニメション終了待ち
			if( m_UnitList.NowAnimation() == false )
			{
				// Pending clicks are dropped when animation ends so input taken during the
				// animation is not handled late.
				m_Mode = 100;
				ResetButton();
			}

			if(closeRequest == true)
			{
				m_Mode = 1000;
			}
			
			break;

		}
	}
	
	/// <summary>
	/// Shows picked count over slot count, the formatted price and total evolution points, which
	/// turn cyan once they reach the base unit's need_pt; for example, 120 points against a need_pt
	/// of 100 is cyan and 80 is white.
	/// </summary>
	void DisplayInfo() {
		m_LabelSelectNum.text = string.Empty + m_UnitSelector.count + "/" + m_UnitSelector.total;
		m_LabelPrice.text = Util.GetCommnaFormatString(m_UnitSelector.GetUnitEvoPrice());
		int evoPoint = m_UnitSelector.GetTotalEvoPoint();
		m_LabelTotalExp.text = string.Empty + evoPoint.ToString();
		if (evoPoint >= MMUnitEvo.m_BaseUnit.master.need_pt)
		{
			m_LabelTotalExp.color = Color.cyan;	
		}
		else
		{
			m_LabelTotalExp.color = Color.white;
		}
		m_LabelNeedEvoPoint.text = string.Empty + ( MMUnitEvo.m_BaseUnit.master.need_pt ).ToString();
	}

	//ボタン初期化
	void SetUnitList() {

		// Page count rounds up: 25 units with a page size of 10 gives 25 / 10 = 2 plus 1 for the
		// remainder 5, so 3 pages.
		int nPageMax = ClientData.m_PlayerUnitsSort.Count / GlobalDefines.UnitList_UsePagingCount;
		if( ClientData.m_PlayerUnitsSort.Count % GlobalDefines.UnitList_UsePagingCount != 0 )
		{
			nPageMax++;
		}

		m_UnitList.UseOriginalButton( MMUnitList.USE_ORIGINAL_BUTTON.ORIGINAL_BUTTON_UNIT )  ;

		if( ClientData.m_PlayerUnitsSort.Count > GlobalDefines.UnitList_UsePagingCount )
		{
			//	ページング処理機能を使用
			m_UnitList.UsePagingList( true );
			m_UnitList.SetPagingCallback( this.gameObject, "ClickBackPage", "ClickNextPage", true );

		}
		else
		{
			//	ページング処理機能を使用しない
			m_UnitList.UsePagingList( false );
			m_UnitList.SetPagingCallback( null, null, null, false );
			m_NowPage = 0;
		}
		m_SubMenuCtrl.SetActive(true);
		
		m_DragPanel = m_UnitList.GetActiveDraggablePanel();
		m_Grid = m_UnitList.GetActiveGrid();
		m_OriginalButton = m_UnitList.GetActiveOriginalButton();

		// The saved page is restored only if this evolution list was the last unit list shown;
		// otherwise the list starts at page 0.
		if( UIMenuCtrl.m_UnitListGroup != UIMenuCtrl.ULGroup.EVO )
		{
			m_DragPanel.ResetPosition();

			//	位置設定
			m_UnitList.SetDraggablePanelPosAndRange();

			m_NowPage = 0;
		}
		else
		{
			//	前回終了時にいた場所へいく
			if( UIMenuCtrl.m_UnitListPage != m_NowPage )
			{
				m_NowPage = UIMenuCtrl.m_UnitListPage;
			}
		}

		//	表示切り替わり以外のリストの状態を更新
		UIMenuCtrl.m_UnitListGroup = UIMenuCtrl.ULGroup.EVO;


		// ページ数を超えていたら;
		if ( m_NowPage >= (nPageMax) )
		{
			// Clamps when units were removed since the page was saved, e.g. page index 3 with 3
			// pages becomes 2.
			m_NowPage = (nPageMax)-1;
			
			// 位置設定
			m_DragPanel.ResetPosition();
			m_UnitList.SetDraggablePanelPosAndRange();
		}

		//	ページ番号設定
		m_UnitList.SetPageNumber( m_NowPage+1, nPageMax );
		UIMenuCtrl.m_UnitListPage = m_NowPage;

		// ボタンを再利用するため、最初のボタン以外はＧＯを破棄する
		if( m_List != null && m_List.Count > 0 )
		{
			// When buttons already exist, they are only updated with fresh unit data.
			ResetUnitList();
			return;
		}
		
		if (m_List == null) {
			m_List = new List<UnitPanel>(GlobalDefines.UnitList_UsePagingCount);
		}
		else {
			m_List.Clear();
		}
		
		bool isMain = false;
		int no = -1;
		
		Transform buttonGo = null;
		UnitPanel panel = null;

		int	nBegin	= m_NowPage * GlobalDefines.UnitList_UsePagingCount;
		int	nEnd	= nBegin + GlobalDefines.UnitList_UsePagingCount;
		int nButtonCount	= 0;

		for (int i = nBegin; i < nEnd; ++i)
		{
			if (i >= ClientData.m_PlayerUnitsSort.Count) break;
			// 2011/12/23 新規制作
			if (m_List.Count == 0)
			{
				// The first entry reuses the original button; each further entry is a clone placed
				// under the same parent so the grid lays it out.
				buttonGo = m_OriginalButton;
			}
			else
			{
				buttonGo = (UnityEngine.Object.Instantiate(m_OriginalButton, Vector3.zero, Quaternion.identity)) as Transform;
				
				buttonGo.parent = m_OriginalButton.parent;
				buttonGo.localPosition = Vector3.zero;
				buttonGo.localScale = Vector3.one;
			}
			
			panel = buttonGo.GetComponentInChildren<UnitPanel>();
			
			// Base unit and main party members get isMain true; material-type and favorite units
			// instead take the branch with true plus the extra final argument.
			bool isPartyMember = ClientData.m_PartyInfo.IsSameMainMember(ClientData.m_PlayerUnitsSort[i].instance_id);
			if (m_UnitSelector.baseUnit == ClientData.m_PlayerUnitsSort[i])
			{
				isMain = true;
			}
			else
			{
				isMain = isPartyMember;
			}
			no = -1;
				
			for (int j = 0; j < m_UnitSelector.units.Length; j++)
			{
				if (m_UnitSelector.units[j] == ClientData.m_PlayerUnitsSort[i])
				{
					no = j + 1;
					break;
				}
			}
			
			bool isFavorite = ClientData.m_PlayerUnitsSort[i].favorite == 1;
			
			if (ClientData.m_PlayerUnitsSort[i].master.material_type != 0 || isFavorite)
			{
				panel.Setup(ClientData.m_PlayerUnitsSort[i], no, true, false, isFavorite, UnitPanel.FUNC.DETAIL, true);
			}
			else
			{
				panel.Setup(ClientData.m_PlayerUnitsSort[i], no, isMain, false, isFavorite, UnitPanel.FUNC.DETAIL);
			}
			
			// Sub party members hide their party position and show the use mark only when they are
			// the base unit.
			if (isPartyMember == false)
			{
				if (ClientData.m_PartyInfo.IsSomeSubMember(panel.unit.instance_id))
				{
					panel.ShowPartyPos(false);
					if (m_UnitSelector.baseUnit == ClientData.m_PlayerUnitsSort[i])
					{
						panel.ShowUse(true, false);
					}
					else
					{
						panel.ShowUse(false, false);
					}
				}
			}
			else
			{
				panel.ShowUse(true, false);
			}
			
			// nButtonCount is the button's index on this page, starting at 0 for every page.
			panel.ReadyButton(nButtonCount, "Unit", this.gameObject, "UnitLong", this.gameObject);

			nButtonCount++;

			// 2011/12/23
			// オブジェクトに名前を付ける(useBackKeyのルートオブジェクト問題)	

			buttonGo.name = string.Format("{0:000}", m_List.Count);

			// The format "{0:000}" names buttons "000", "001" and so on from the list position.
			m_List.Add(panel);	
		}

		// Asks the grid to lay the buttons out again, since clones are created at the origin.
		m_Grid.repositionNow = true;
		
		DisplayInfo();
	}
	
	
    #region Destroyable List and Rare
	
	/// <summary>
	/// Rebuilds the buttons for m_NowPage after a page change, mirroring the button setup in
	/// SetUnitList.
	/// </summary>
	void SetUnitPageList() {

		// ボタンを再利用するため、最初のボタン以外はＧＯを破棄する
		if( m_List != null && m_List.Count > 0 )
		{
			for( int i = 0; i < m_List.Count; i++ )
			{
				if( m_OriginalButton != m_List[i].transform )
				{
					UnityEngine.Object.Destroy(m_List[i].transform.gameObject);
					// Destroy takes effect only at the end of the frame, so the clone is detached
					// now to keep it out of the grid reposition below.
					m_List[i].transform.parent = null;
				}
			}
			
			m_List.Clear();
			Util.GcCollect();
		}


		// The drag position is reset before the rebuild and its range is set again after the
		// buttons exist.
		m_DragPanel.ResetPosition();
		
		if (m_List != null) {
			m_List.Clear();
		}
		else {
			m_List = new List<UnitPanel>();
		}
		
		bool isMain = false;
		int no = -1;
		
		Transform buttonGo = null;
		UnitPanel panel = null;

		int	nBegin	= m_NowPage * GlobalDefines.UnitList_UsePagingCount;
		int	nEnd	= nBegin + GlobalDefines.UnitList_UsePagingCount;

		int nButtonCount	= 0;		//	画面に表示しているボタンの数

		for (int i = nBegin; i < nEnd; ++i)
		{
			if (i >= ClientData.m_PlayerUnitsSort.Count) break;
			// 2011/12/23 新規制作
			if (m_List.Count == 0)
			{
				buttonGo = m_OriginalButton;
			}
			else
			{
				buttonGo = (UnityEngine.Object.Instantiate(m_OriginalButton, Vector3.zero, Quaternion.identity)) as Transform;

				buttonGo.parent = m_OriginalButton.parent;
				buttonGo.localPosition = Vector3.zero;
				buttonGo.localScale = Vector3.one;
			}
			
			panel = buttonGo.GetComponentInChildren<UnitPanel>();

			bool isPartyMember = ClientData.m_PartyInfo.IsSameMainMember(ClientData.m_PlayerUnitsSort[i].instance_id);
			if (m_UnitSelector.baseUnit == ClientData.m_PlayerUnitsSort[i])
			{
				isMain = true;
			}
			else
			{
				isMain = isPartyMember;
			}
			no = -1;
			
			for (int j = 0; j < m_UnitSelector.units.Length; j++)
			{
				if (m_UnitSelector.units[j] == ClientData.m_PlayerUnitsSort[i])
				{
					no = j + 1;
					break;
				}
			}
			
			bool isFavorite = ClientData.m_PlayerUnitsSort[i].favorite == 1;
			
			if (
			    ClientData.m_PlayerUnitsSort[i].master.material_type != 0 ||
			    isFavorite)
			{
				panel.Setup(ClientData.m_PlayerUnitsSort[i], no, true, false, isFavorite, UnitPanel.FUNC.DETAIL, true);
			}
			else
			{
				panel.Setup(ClientData.m_PlayerUnitsSort[i], no, isMain, false, isFavorite, UnitPanel.FUNC.DETAIL);
			}


			
			if (isPartyMember == false)
			{
				if (ClientData.m_PartyInfo.IsSomeSubMember(panel.unit.instance_id))
				{
					panel.ShowPartyPos(false);
					if (m_UnitSelector.baseUnit == ClientData.m_PlayerUnitsSort[i])
					{
						panel.ShowUse(true, false);
					}
					else
					{
						panel.ShowUse(false, false);
					}
				}
			}
			else
			{
				panel.ShowUse(true, false);
			}
			
			panel.ReadyButton(nButtonCount, "Unit", this.gameObject, "UnitLong", this.gameObject);

			nButtonCount++;
			// 2011/12/23
			// オブジェクトに名前を付ける(useBackKeyのルートオブジェクト問題)	
			buttonGo.name = string.Format("{0:000}", m_List.Count);
			
			m_List.Add(panel);	
		}

		m_Grid.repositionNow = true;


		m_UnitList.SetDraggablePanelPosAndRange();
	}
	
	
	/// <summary>
	/// Updates the existing panels in place by index, so m_List must already hold at least as many
	/// panels as this page has units.
	/// </summary>
	void ResetUnitList() {

		int no = 0;
		bool isMain = false;
		
		int	nBegin	= m_NowPage * GlobalDefines.UnitList_UsePagingCount;
		int	nEnd	= nBegin + GlobalDefines.UnitList_UsePagingCount;
		int nButtonCount	= 0;
		
		for (int i = nBegin; i<nEnd; ++i)
		{
			if (i >= ClientData.m_PlayerUnitsSort.Count) break;
			
			if (ClientData.m_PlayerUnitsSort[i] != null) {
				bool isPartyMember = ClientData.m_PartyInfo.IsSameMainMember(ClientData.m_PlayerUnitsSort[i].instance_id);
				if (m_UnitSelector.baseUnit == ClientData.m_PlayerUnitsSort[i])
				{
					isMain = true;
					
				}
				else
				{
					isMain = isPartyMember;
				}

				// Material-type units are never marked as main, whatever their party status.
				if( ClientData.m_PlayerUnitsSort[i].master.material_type != 0)
				{
				isMain = false;

				}

				no = -1;
				
				for (int j = 0; j < m_UnitSelector.units.Length; j++)
				{
					if (m_UnitSelector.units[j] == ClientData.m_PlayerUnitsSort[i])
					{
						no = j + 1;
						break;
					}
				}
				
				bool isFavorite = ClientData.m_PlayerUnitsSort[i].favorite == 1;
				
				if (ClientData.m_PlayerUnitsSort[i].master.material_type != 0 || isFavorite)
				{
					// Null entries in the sorted list are skipped without taking a button, so
					// later units move up a slot.
					m_List[nButtonCount].Setup(ClientData.m_PlayerUnitsSort[i], no, true, false, isFavorite, UnitPanel.FUNC.DETAIL, true);
				}
				else
				{
					m_List[nButtonCount].Setup(ClientData.m_PlayerUnitsSort[i], no, isMain, false, isFavorite, UnitPanel.FUNC.DETAIL);
				}

				if (isPartyMember == false)
				{
					if (ClientData.m_PartyInfo.IsSomeSubMember(m_List[nButtonCount].unit.instance_id))
					{
						m_List[nButtonCount].ShowPartyPos(false);
						if (m_UnitSelector.baseUnit == ClientData.m_PlayerUnitsSort[i])
						{
							m_List[nButtonCount].ShowUse(true, false);
						}
						else
						{
							m_List[nButtonCount].ShowUse(false, false);
						}
					}
				}
				else
				{
					m_List[nButtonCount].ShowUse(true, false);
				}

				nButtonCount++;
			}
		}
		
		DisplayInfo();
	}
	#endregion

	/// <summary>
	/// Only sets a flag; state 100 acts on it in the next Update.
	/// </summary>
	public void LetsCombine() {
		isDecide = true;
		Singleton<SoundManager>.Instance.PlaySE(SoundManager.SEID.SEIDButtonOK);
	}

	#region ページング処理関連コールバック
	//	戻る
	void  ClickBackPage()
	{
		// Same round-up page count as in SetUnitList.
		int nPageMax = ClientData.m_PlayerUnitsSort.Count / GlobalDefines.UnitList_UsePagingCount;
		if( ClientData.m_PlayerUnitsSort.Count % GlobalDefines.UnitList_UsePagingCount != 0 )
		{
			nPageMax++;
		}
		
		m_NowPage--;
		if( m_NowPage < 0 )
		{
			// Wraps from the first page to the last, e.g. with 3 pages, index 0 goes to 2.
			m_NowPage = nPageMax-1;
		}
		
		//	ページ番号設定
		m_UnitList.SetPageNumber( m_NowPage+1, nPageMax );
		UIMenuCtrl.m_UnitListPage = m_NowPage;

		//	リスト再構築
		SetUnitPageList();
	}
	
	//	次へ
	void  ClickNextPage()
	{
		int nPageMax = ClientData.m_PlayerUnitsSort.Count / GlobalDefines.UnitList_UsePagingCount;
		if( ClientData.m_PlayerUnitsSort.Count % GlobalDefines.UnitList_UsePagingCount != 0 )
		{
			nPageMax++;
		}

		m_NowPage++;
		if( m_NowPage >= nPageMax )
		{
			// Wraps from the last page back to the first, e.g. with 3 pages, index 2 goes to 0.
			m_NowPage = 0;
		}

		//	ページ番号設定
		m_UnitList.SetPageNumber( m_NowPage+1, nPageMax );
		UIMenuCtrl.m_UnitListPage = m_NowPage;

		//	リスト再構築
		SetUnitPageList();
	}
	#endregion	
}
