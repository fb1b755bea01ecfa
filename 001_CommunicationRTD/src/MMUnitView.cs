/*
 * Shows the player's units as a paged list of panels, driven one frame at a time by the m_Mode
 * state machine in Update. Update first makes sure the unit data is current, fetching it from the
 * server and waiting in mode 50 if needed. It then requests icons, waits for them to load, builds
 * the current page with SetUnitList and opens the menu. In idle mode 100, a tap opens the unit
 * dialog (mode 101), a long press goes to unit detail, and a sort change refreshes the panels in
 * place. The page callbacks wrap m_NowPage and rebuild the panels through SetUnitPageList.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class MMUnitView : UIMenuCtrl
{
	private UIDraggablePanel m_DragPanel;
	private UIGrid m_Grid;
	/// <summary>
	/// Template panel: on every page it is reused as the first entry, and it is never destroyed;
	/// every other panel is cloned from it.
	/// </summary>
	private Transform m_OriginalButton;
	public Transform m_InfoBar;
	public UILabel m_InfoBar_unitNum;
	private MasterDataRTD.UnitData m_SelectUnit;
	public UnitPanel m_SelectUnitPanel;
	/// <summary>
	/// Panels of the current page in display order; entry k shows unit index m_NowPage * page size
	/// + k, which ResetUnitList relies on.
	/// </summary>
	private List<UnitPanel> m_List;
	public MMUnitList m_UnitList;
	/// <summary>
	/// Zero-based page index, copied into m_UnitListPage so that SetUnitList can restore it on
	/// returning while m_UnitListGroup is still VIEW.
	/// </summary>
	private int m_NowPage;
	
	// 初期化
	protected override void Start()
	{
		base.Start();
		// Empties the shared favourite diff list, which mode 101 refills with one entry before
		// DiffFavoriteFlag runs.
		ClientData.m_DiffUnitFavorite.Clear();
	}
	
	// 状態リセット
	public override void Reset()
	{
		base.Reset();
		
		// この画面のデータ
		m_MyMode        = UIMainMenu.MENU_MODE.UNIT_VIEW;
		m_BackMode      = UIMainMenu.MENU_MODE.UNIT_MENU;
		m_TitleKey      = "MT_UNIT_LIST";
		m_UnderMessageKey      = "MS_UNIT_LIST";
		m_HelpKey       = "MH_UNIT_LIST";

		if (m_List != null && m_List.Count > 0)
		{
			for (int i=0; i<m_List.Count; i++)
			{
				// Only clones are destroyed; the template stays, because the next build reuses it
				// as the first panel.
				if (m_OriginalButton != m_List[i].transform)
					Destroy(m_List[i].transform.gameObject);
			}
			
			m_List.Clear();
			Util.GcCollect();
		}
		// Clears the page callbacks; mode 3 registers them again only when the list is paged.
		m_UnitList.SetPagingCallback(null, null, null, false);
	}
	
	//=========================================================================
	// 更新処理
	//=========================================================================
	
	protected void Update()
	{
		if (!BaseUpdate()) return;
		
		switch (m_Mode)
		{
		case 0:
			// Waits until the previous menu has finished closing.
			if (m_CloseMenuCount > 0)
				break;

			if (MMUnitPartyList.QUEST_CONFIRM_MODE_6 == true)
			{
				MMUnitPartyList.QUEST_CONFIRM_MODE_6 = false;
				MMUnitPartyList.mb_SelectEmptyMember = false;
				ClientData.UnitSortCurType();
			}
			
			// Current data skips straight to the icon request; otherwise GetUnits runs and mode 50
			// returns to mode 1 once ComManager reports the end.
			if (ClientData.IsNewestUnits() == true)
			{
				m_Mode++;
			}
			else
			{
				// ユニットが初期化されているかどうか
				// ユニットが初期化されていなければユニットの情報を取得する
				StartCoroutine(Singleton<ComManager>.Instance.GetUnits());
				m_Mode = 50;
			}
			break;
		case 1:
			Singleton<IconAssetBundleManager>.Instance.SetRequestUnitIconByPlayerUnits(true);
			Singleton<IconAssetBundleManager>.Instance.SetRequestAcceIconByPlayerAcces();
			++m_Mode;
			break;
		case 2:
			if (!Singleton<IconAssetBundleManager>.Instance.IsLoading())
			{
				SetUnitList();
				// 次のステータスへ
				Open();
				++m_Mode;
			}
			break;
		case 3:
			// Idle starts only after the open animation ends.
			if(!openRequest)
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
			// While the list animates, mode 1000 ignores taps until the animation stops.
			if (m_UnitList.NowAnimation())
			{
				m_Mode = 1000;
			}
			else if (MainMenu.m_UnitSortSw)
			{
				MainMenu.m_UnitSortSw = false;
				// A sort only reorders the units, so the existing panels are set up again in place
				// rather than rebuilt.
				ResetUnitList();
				ResetButton();
			}
			else if (isClick)
			{
				// 振り分け
				UnitPanel unit = lastHitGO.GetComponent<UnitPanel>();
				if (null != unit)
				{
					m_SelectUnitPanel = unit;
					m_SelectUnit = unit.unit;
					m_SelectUnitPanel.ClearNewFlag();
					
					MainMenu.Instance.m_DialogUnitMenu.SetActive(true);
					MainMenu.Instance.m_DialogUnitMenu.Open(m_SelectUnit);
					
					if (m_SelectUnit.favorite == 1)
						MainMenu.Instance.m_DialogUnitMenu.m_SelectName.text = GameText.Get("DIALOG_FAVO_REMOVE");
					else
						MainMenu.Instance.m_DialogUnitMenu.m_SelectName.text = GameText.Get("DIALOG_FAVO_SIGNUP");
					
					m_Mode  = 101;
				}
				// Runs whether or not the hit object carried a UnitPanel, so a tap on anything
				// else is simply dropped.
				ResetButton();
			}
			else if (isLongPress)
			{
				// ダイアログ表示時はなにもしない
				if (Singleton<ResidentManager>.Instance.m_DialogCollider.enabled)
				{
					ResetButton();
					break;
				}
				
				// ユニット詳細画面へ
				if (null != longPressButton)
				{
					UnitPanel unit = longPressedGO.GetComponent<UnitPanel>();
					if (null != unit)
					{
						SaveDataManager.DeletePlayerUnitNewFlag(unit.unit.instance_id);
						MMUnitDetail.SetUnitData(unit.unit);
						parentUI.SendMessage("UnitDetail");
					}
				}
				ResetButton();
				
				// Mode 102 only waits for the close request that the detail screen change brings.
				m_Mode = 102;
			}
			else if (closeRequest)
			{
				Close(true);
			}
			break;
			
		case 101:

			if (MainMenu.Instance.m_DialogUnitMenu.isClick)
			{
				if(MainMenu.Instance.m_DialogUnitMenu.lastHitObjName == "Button_sele_fav")
				{
					// flag is true when the unit was not a favourite: the new state, for the
					// panel and the unit alike.
					bool flag = (m_SelectUnit.favorite == 0);
					MySharedPrefsCalls_iOS.Commit();
					UIBase.PlaySE_SELECT();
					m_SelectUnitPanel.SetFavoriteFlag(flag);
					m_SelectUnit.favorite = (flag==true)?1:0;
 
					ClientData.m_DiffUnitFavorite.Clear();
					ClientData.m_DiffUnitFavorite.Add(new MasterDataRTD.UnitFlag( m_SelectUnit.instance_id, flag ));
					StartCoroutine(Singleton<ComManager>.Instance.DiffFavoriteFlag());
 
					// Mode 300 waits for the request to finish, clears the diff list and returns
					// to idle.
					m_Mode  = 300;
				}
				else if(MainMenu.Instance.m_DialogUnitMenu.lastHitObjName == "Button_detail")
				{
					SaveDataManager.DeletePlayerUnitNewFlag(m_SelectUnit.instance_id);
					MMUnitDetail.SetUnitData(m_SelectUnit);
					parentUI.SendMessage("UnitDetail");
				}
				else if(MainMenu.Instance.m_DialogUnitMenu.lastHitObjName == "Button_close")
				{
					m_Mode = 100;
					Singleton<SoundManager>.Instance.PlaySE(SoundManager.SEID.SEIDButtonOK);
				}
				
				// Any hit closes the dialog; after Button_detail, m_Mode stays 101.
				MainMenu.Instance.m_DialogUnitMenu.Close();
				MainMenu.Instance.m_DialogUnitMenu.Reset();
			}
			else if(closeRequest)
			{
				Close(true);
			}
			ResetButton();
			break;
			
		case 102:
			if (closeRequest)
			{
				Close(true);
			}
			break;
		//——お気に入りに登録する—————————————————————————————————
		case 300:
			if (ComManager.IsEnd())
			{
				ClientData.m_DiffUnitFavorite.Clear();
				m_Mode = 100;
			}
			break;
		case 1000:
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
			
		case 50:
			if (ComManager.IsEnd())
			{
				m_Mode = 1;
			}
			break;
		//——終了する—————————————————————————————————
		case 200:
			if (ComManager.IsEnd())
			{
				ClientData.m_DiffUnitFavorite.Clear();
				Close(true);
			}
			break;
		}
	}


	private bool SendServer()
	{
		return true;
	}
	
	//ユニットリストをセットする
	private void SetUnitList()
	{
		// Page count rounds up: 45 units with 20 per page gives 45 / 20 = 2, plus 1 for the
		// remainder of 5, so 3 pages.
		int max_page = ClientData.m_PlayerUnitsSort.Count / GlobalDefines.UnitList_UsePagingCount;
		if(ClientData.m_PlayerUnitsSort.Count % GlobalDefines.UnitList_UsePagingCount != 0)
		{
			max_page++;
		}
		m_UnitList.UseOriginalButton(MMUnitList.USE_ORIGINAL_BUTTON.ORIGINAL_BUTTON_UNIT);
		// Paging is used only when the units exceed one page; exactly one full page is shown
		// without paging.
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
		m_DragPanel  = m_UnitList.GetActiveDraggablePanel();
		m_Grid       = m_UnitList.GetActiveGrid();
		m_OriginalButton  = m_UnitList.GetActiveOriginalButton();
		// Coming from another list group resets the scroll and starts at page 0; returning to VIEW
		// keeps the stored page.
		if ( m_UnitListGroup != ULGroup.VIEW )
		{
			m_DragPanel.ResetPosition();
			m_UnitList.SetDraggablePanelPosAndRange();
			m_NowPage = 0;
		}
		else if ( m_UnitListPage != m_NowPage )
		{
			m_NowPage = m_UnitListPage;
		}
		m_UnitListGroup = ULGroup.VIEW;
		// Clamps the page after the unit count shrinks: stored page 2 with only 2 pages now
		// becomes page 1, and the scroll is reset.
		if (m_NowPage >= max_page)
		{
			m_NowPage = max_page - 1;
			m_DragPanel.ResetPosition();
			m_UnitList.SetDraggablePanelPosAndRange();
		}
		m_UnitList.SetPageNumber(m_NowPage + 1, max_page);
		m_UnitListPage = m_NowPage;
		
		if (m_List != null)
		{
			m_List.Clear();
		}
		else
		{
			m_List = new List<UnitPanel>( GlobalDefines.UnitList_UsePagingCount );
		}
		
		bool newFlag = false;
		bool useFlag = false;
		Transform setObject = null;
		UnitPanel enhButton = null;
		// Page 1 at 20 per page covers indices 20 to 39; the loop stops early at the end of the
		// sorted list.
		int start = m_NowPage * GlobalDefines.UnitList_UsePagingCount;
		int end = start + GlobalDefines.UnitList_UsePagingCount;
		int button_prio = 0;
		for(int i = start; i < end; i++)
		{
			if (i >= ClientData.m_PlayerUnitsSort.Count)
			{
				break;
			}

			// The first slot reuses the template; clones are put under the same parent with a zero
			// local position and unit scale, and the grid then places them.
			if (m_List.Count == 0)
			{
				setObject = m_OriginalButton;
			}
			else
			{
				setObject = (Instantiate(m_OriginalButton, Vector3.zero, Quaternion.identity)) as Transform;
				setObject.parent = m_OriginalButton.parent;
				setObject.localPosition = Vector3.zero;
				setObject.localScale = Vector3.one;
			}
			
			
			enhButton = setObject.GetComponentInChildren<UnitPanel>();
			newFlag   = SaveDataManager.GetPlayerUnitNewFlag(ClientData.m_PlayerUnitsSort[i].instance_id);
			bool favoFlag  = (ClientData.m_PlayerUnitsSort[i].favorite == 1);
			enhButton.Setup(ClientData.m_PlayerUnitsSort[i], -1, useFlag, newFlag, favoFlag, UnitPanel.FUNC.DETAIL);	// かぶってないかをチェックする
			//22検 フラグ表示を修正
			if(ClientData.m_PartyInfo.GetActivePartyMemberID(enhButton.unit.instance_id) > 2)
			{
				enhButton.ShowPartyPos(false);
				enhButton.ShowUse(false, false);
			}
			
			// button_prio restarts at 0 on each page; tap and long press name "Unit" and
			// "UnitLong" on this object.
			enhButton.ReadyButton(button_prio, "Unit", gameObject, "UnitLong", gameObject);
			button_prio ++;
			
			// Names each panel with its list position as three digits, such as "000" and "001".
			setObject.name = string.Format("{0:000}", m_List.Count);
			
			m_List.Add(enhButton);
		}
		
		// Shows owned units over the maximum, for example "45/100".
		m_InfoBar_unitNum.text = String.Empty + ClientData.m_PlayerUnitsSort.Count + "/" + ClientData.m_ComPlayerData.max_unit;
		
		// Asks the grid to lay out the panels again on its next update.
		m_Grid.repositionNow = true;
	}

	//ユニットリストをセットする
	private void SetUnitPageList()
	{
		if (m_List != null && m_List.Count > 0)
		{
			int i;
			
			for(i=0; i<m_List.Count; i++)
			{
				if (m_OriginalButton != m_List[i].transform)
				{
					Destroy(m_List[i].transform.gameObject);
					// Unity's Destroy takes effect only at the end of the frame, so the clone is
					// detached now to keep it out of this frame's grid reposition.
					m_List[i].transform.parent = null;
				}
			}
			
			m_List.Clear();
			Util.GcCollect();
		}
		
		// Scrolls back to the start of the new page.
		m_DragPanel.ResetPosition();
		
		if (m_List != null)
		{
			m_List.Clear();
		}
		else
		{
			m_List = new List<UnitPanel>();
		}
		bool newFlag = false;
		bool useFlag = false;
		Transform setObject = null;
		UnitPanel enhButton = null;
		int start = m_NowPage * GlobalDefines.UnitList_UsePagingCount;
		int end = start + GlobalDefines.UnitList_UsePagingCount;
		int button_prio = 0;
		for(int i = start; i < end; i++)
		{
			if (i >= ClientData.m_PlayerUnitsSort.Count)
			{
				break;
			}
			
			if (m_List.Count == 0)
			{
				setObject = m_OriginalButton;
			}
			else
			{
				setObject = (Instantiate(m_OriginalButton, Vector3.zero, Quaternion.identity)) as Transform;
				setObject.parent = m_OriginalButton.parent;
				setObject.localPosition = Vector3.zero;
				setObject.localScale = Vector3.one;
			}
			
			
			enhButton = setObject.GetComponentInChildren<UnitPanel>();
			newFlag   = SaveDataManager.GetPlayerUnitNewFlag(ClientData.m_PlayerUnitsSort[i].instance_id);
			bool favoFlag  = (ClientData.m_PlayerUnitsSort[i].favorite == 1);
			enhButton.Setup(ClientData.m_PlayerUnitsSort[i], -1, useFlag, newFlag, favoFlag, UnitPanel.FUNC.DETAIL);	// かぶってないかをチェックする
			//22検 フラグ表示を修正
			if(ClientData.m_PartyInfo.GetActivePartyMemberID(enhButton.unit.instance_id) > 2)
			{
				enhButton.ShowPartyPos(false);
				enhButton.ShowUse(false, false);
			}
			
			enhButton.ReadyButton(button_prio, "Unit", gameObject, "UnitLong", gameObject);
			button_prio ++;
			
			setObject.name = string.Format("{0:000}", m_List.Count);
			
			m_List.Add(enhButton);
		}
		
		m_Grid.repositionNow = true;
		// Recomputes the drag range after the panel count changes.
		m_UnitList.SetDraggablePanelPosAndRange();
	}
	
	/// <summary>
	/// ユニットのフラグを現在のモードに合わせて更新する
	/// </summary>
	private void ResetUnitList()
	{
		// Reapplies the flags to the existing panels for the same index range, creating and
		// destroying nothing; null units are skipped and use up no panel.
		bool useFlag = false;
		bool newFlag = false;
		bool favoFlag = false;
		int start = m_NowPage * GlobalDefines.UnitList_UsePagingCount;
		int end = start + GlobalDefines.UnitList_UsePagingCount;
		int button_prio = 0;
		for(int i = start; i < end; i++)
		{
			if (i >= ClientData.m_PlayerUnitsSort.Count)
			{
				break;
			}
			
			if (ClientData.m_PlayerUnitsSort[i] != null)
			{	
				newFlag = SaveDataManager.GetPlayerUnitNewFlag(ClientData.m_PlayerUnitsSort[i].instance_id);
				favoFlag  = (ClientData.m_PlayerUnitsSort[i].favorite == 1);
				
				m_List[button_prio].Setup(ClientData.m_PlayerUnitsSort[i], -1, useFlag, newFlag, favoFlag, UnitPanel.FUNC.DETAIL);
				//22検 フラグ表示を修正
				if (ClientData.m_PartyInfo.GetActivePartyMemberID(m_List[button_prio].unit.instance_id) > 2)
				{
					m_List[button_prio].ShowPartyPos(false);
					m_List[button_prio].ShowUse(false, false);
				}
				button_prio ++;
			}
		}
	}

	/// <summary>
	/// 前のウィンドウを開く
	/// </summary>
	private void ClickBackPage()
	{
		// Going back from page 0 wraps to the last page: with 3 pages, 0 becomes 2.
		int max_page = ClientData.m_PlayerUnitsSort.Count / GlobalDefines.UnitList_UsePagingCount;
		if(ClientData.m_PlayerUnitsSort.Count % GlobalDefines.UnitList_UsePagingCount != 0)
		{
			max_page++;
		}
		m_NowPage--;
		if (m_NowPage < 0)
		{
			m_NowPage =  max_page - 1;
		}
		m_UnitList.SetPageNumber(m_NowPage + 1, max_page);
		m_UnitListPage = m_NowPage;
		// The label and the stored page are set before the panels are rebuilt.
		SetUnitPageList();
	}

	/// <summary>
	/// 次のウィンドウを開く
	/// </summary>
	private void ClickNextPage()
	{
		int max_page = ClientData.m_PlayerUnitsSort.Count / GlobalDefines.UnitList_UsePagingCount;
		if(ClientData.m_PlayerUnitsSort.Count % GlobalDefines.UnitList_UsePagingCount != 0)
		{
			max_page++;
		}
		// Going forward from the last page wraps to 0: with 3 pages, 2 becomes 0.
		m_NowPage++;
		if (m_NowPage >= max_page)
		{
			m_NowPage = 0;
		}
		m_UnitList.SetPageNumber(m_NowPage + 1, max_page);
		m_UnitListPage = m_NowPage;
		SetUnitPageList();
	}
}
