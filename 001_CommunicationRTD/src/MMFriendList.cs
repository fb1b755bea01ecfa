/*
 * Runs the friend list menu as a per-frame state machine in Update. It waits for pending
 * communication, fetches friends only when the cached list is not the newest, requests icons,
 * builds the panels and then idles in mode 100, where it handles taps, long presses, page turns
 * and closing. Panels for one page of ClientData.m_Friends are built by reusing the active
 * template button as the first panel and cloning it for the rest. A paging layout replaces the
 * default layout once the count exceeds GlobalDefines.FriendList_UsePagingCount. Tapping a panel
 * opens a friend menu dialog whose buttons lead to a favorite toggle, unit detail, present
 * selection or removal, and the server-backed choices return to mode 100 when ComManager finishes.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// なかよしリスト
/// </summary>
public class MMFriendList : UIMenuCtrl {

	/// <summary>
	/// Extra values for m_Mode: 3000 hands each frame to Sequence_FriendMenuDialog, 4000 sends the
	/// favorite request and 4001 waits for it.
	/// </summary>
	const int SEQ_FRIEND_MENU_DIALOG = 3000;
	const int SEQ_CALL_FAVOLITE_FRIEND = 4000;
	const int SEQ_WAIT_FAVOLITE_FRIEND = 4001;

	/// <summary>
	/// Assigned in Awake and cleared in OnDestroy, so it refers to the most recently awakened list.
	/// </summary>
	public static MMFriendList Instance;

	// 新しいDraggablePanel
	public UIDraggablePanel m_UnitDragPanel;
	/// <summary>
	/// These three are reassigned from the active layout by CreateFriendMenu and ResetFriendMenu
	/// through the GetActive methods, so their inspector values only matter until then.
	/// </summary>
	public UIDraggablePanel m_DragPanel;
	public UIGrid m_Grid;
	public Transform m_OriginalButton;
	/// <summary>
	/// Panels shown for the current page; entry 0 is the template button itself, which is why every
	/// tear-down loop skips destroying it.
	/// </summary>
	List<FriendPanel> m_List;

	/// <summary>
	/// Set when a panel is tapped in mode 100 and read by the dialog, favorite and removal steps;
	/// cleared after a removal completes.
	/// </summary>
	public FriendPanel m_SelectPanel;
	Dialog m_dialog;

	[SerializeField]
	private UILabel m_LabelBoxNum;



	[SerializeField]
	private GameObject m_Default;
	[SerializeField]
	private UIDraggablePanel m_DefaultDraggablePanel;
	[SerializeField]
	private UIGrid m_DefaultGrid;
	[SerializeField]
	private Transform m_DefaultOriginalButton;


	[SerializeField]
	private GameObject m_Paging;
	[SerializeField]
	private UIDraggablePanel m_PagingDraggablePanel;
	[SerializeField]
	private UIGrid m_PagingGrid;
	[SerializeField]
	private Transform m_PagingOriginalButton;


	[SerializeField]
	private BoxCollider m_ListCollider;
	
	[SerializeField]
	private UILabel m_NowPageLabel;
	[SerializeField]
	private UILabel m_MaxPageLabel;
	

	/// <summary>
	/// Chooses which of the default or paging objects the GetActive methods return; changed through
	/// UsePagingList.
	/// </summary>
	private bool m_isPagingList;
	/// <summary>
	/// Zero-based page index; the label shows it plus one.
	/// </summary>
	private int m_NowPage;
	/// <summary>
	/// Collider box for the default layout; the paging layout uses a lower, shorter box to leave
	/// room for its page controls.
	/// </summary>
	private Vector3 m_DefaultCenter = new Vector3(0.0f, 20.0f, 0.0f);
	private Vector3 m_DefaultSize = new Vector3(640.0f, 530.0f, 0.0f);

	private Vector3 m_PagingCenter = new Vector3(0.0f, -17.0f, 0.0f);
	private Vector3 m_PagingSize = new Vector3(640.0f, 454.0f, 0.0f);

	
	/// <summary>
	/// Pending page turn: -1 for back, +1 for next, 0 for none; written by the click handlers and
	/// consumed in mode 100.
	/// </summary>
	private int m_PageMoveFlag;
	
	
	[SerializeField]
	private GameObject m_PagingAnimRoot;
	
	[SerializeField]
	private UIScrollBar m_PagingScrollBar;
	
	[SerializeField]
	private UIPanel m_PagingScrollPanel;
	
	[SerializeField]
	private Dialog m_DialogSort;
	[SerializeField]
	private GameObject m_BtnSort;
	[SerializeField]
	private UILabel m_LabelSortBtn;
	[SerializeField]
	private UISlicedSprite[] m_SpriteBtnSortType;

	void Awake ()
	{
		Instance = this;
	}

	void OnDestroy ()
	{
		Instance = null;
	}

	/// <summary>
	/// Drops the friend from the shared cache and rebuilds the page, which may move m_NowPage back
	/// if the last page became empty.
	/// </summary>
	private void DeleteFriendCache( FriendPanel fp )
	{
		ClientData.m_Friends.Remove( fp.friendData );
		ResetFriendMenu();
		m_Grid.repositionNow = true;
	}

	// Use this for initialization
	protected override void Start()
	{
		base.Start();
		m_isPagingList = false;
		// On this display the paging clip area, collider and scroll bar are stretched once here;
		// UsePagingList applies the matching collider stretch on each layout switch.
		if( SystemUtility.is_iPhone5_Display() == true ){
			SettingPagingObj();
		}
		
	}
	
	/// <summary>
	/// Prepares the menu for a new visit: sets its mode, back target and text keys, discards panels
	/// from the previous visit and re-sorts the cache by the stored sort kind so the next build
	/// uses that order.
	/// </summary>
	public override void Reset ()
	{
		base.Reset();

		m_MyMode = UIMainMenu.MENU_MODE.FRIEND_LIST;
		m_BackMode = UIMainMenu.MENU_MODE.FRIEND_MENU;
		m_TitleKey = "MT_FRIEND_LIST";
		m_UnderMessageKey = "MS_FRIEND_LIST";
		m_HelpKey = "MH_FRIEND_LIST";

		// Clones are destroyed but the template is kept, since it becomes the first panel of the
		// next build.
		if (m_List != null && m_List.Count>0) {
			for (int i=0;i<m_List.Count;i++) {
				if (m_OriginalButton != m_List[i].transform) {
					Destroy(m_List[i].transform.gameObject);
				}
			}
			m_List.Clear();

			Util.GcCollect();
		}

		m_UnitDragPanel.ResetMomentum();

		m_DialogSort.gameObject.SetActive(false);
		UpdateSortBtn();
		UpdateSortDialogBtn();
		ClientData.SortFriend(ClientData.m_FriendSortKind);
	}
	
	// Update is called once per frame
	protected void Update()
	{
		// When BaseUpdate declines the frame, the whole body is skipped, including the reset of
		// m_PageMoveFlag at the end.
		if (BaseUpdate()==false) { return; }

		switch (m_Mode) {
		case 0:
			if (ComManager.IsEnd()) {
				// The label reads current count over the maximum, for example 12/50.
				m_LabelBoxNum.text = string.Empty + ClientData.m_Friends.Count.ToString() + "/" + ClientData.m_ComPlayerData.max_friend;

				// A cache already up to date skips the fetch (modes 1 and 2) and goes straight to
				// mode 3.
				if (ClientData.IsNewestFriends()) {
					m_Mode = 3;
				} else {
					m_Mode ++;
				}
			}
			break;
		case 1:
			// Mode 1 starts the fetch and mode 2 waits for it; a RESTART result starts a master
			// data redownload, and mode 30000 returns here to fetch again once that finishes.
			StartCoroutine( Singleton<ComManager>.Instance.GetFriends() );
			m_Mode ++;
			break;

		case 2:
			if (ComManager.IsEnd()) {
				if(ComManager.m_LastError == CommunicationRTD.PROC_CODE.RESTART)
				{
					MMCommons.StartRedownloadMasterDB(this);
					m_Mode = 30000;
				}
				else
				{
					m_Mode ++;
				}
			}
			break;

		case 3:
			// Waits until no other menu is still closing. An empty list takes the 1000 path with
			// the default layout, a hidden template and no help key.
			if (UIMenuCtrl.m_CloseMenuCount == 0) {
				m_LabelBoxNum.text = string.Empty + ClientData.m_Friends.Count.ToString() + "/" + ClientData.m_ComPlayerData.max_friend;
				if (ClientData.m_Friends == null || ClientData.m_Friends.Count == 0) {
					UsePagingList(false);
					m_NowPage = 0;
					m_OriginalButton = GetActiveOriginalButton();

					m_OriginalButton.gameObject.SetActiveRecursively(false);
					m_HelpKey = null;
					m_Mode = 1000;
					Open();
					break;
				}
				// Icons are requested before building, and mode 4 waits for loading to end so
				// panels are set up with their icons available.
				Singleton<IconAssetBundleManager>.Instance.SetRequestUnitIconByFriends();
				Singleton<IconAssetBundleManager>.Instance.SetRequestAcceIconByFriends();
				m_Mode ++;
			}
			break;

		case 4:
			if (Singleton<IconAssetBundleManager>.Instance.IsLoading () == false) {
				CreateFriendMenu();
				Open();
				m_Mode ++;
			}
			break;

		case 5:
			// Mode 5 waits for the open animation before accepting input in mode 100.
			if (openRequest == false) {
				menuActive = true;
				m_Mode = 100;
			}
			break;

		// Modes 200 to 202 confirm a removal: the message is formatted with the selected friend's
		// name.
		case 200:
			{
				Dialog.skipButtonSE = false;
				string message = string.Format(GameText.Get("DLG_FR_REJECT"), m_SelectPanel.friendData.user_name );
				m_dialog = Dialog.Open2B_Direct(message, "BTN_OK", "BTN_CANCEL",  true);
				m_Mode ++;
			}
			break;

		case 201:
			// Once the confirmation is fully shown, tabs and back are disabled and the dialog
			// collider blocks touches behind it.
			if(m_dialog.dmode == Dialog.Mode.Stay) {
				MainMenu.Instance.SetTabActive(false);
				MainMenu.BackEnable(false);
				ResidentManager.SetDialogCollider(true);
				m_Mode ++;
			}
			break;

		case 202:
			// OK sends a delete for the single selected user id and waits in mode 300; Cancel
			// restores the menu and returns to idle.
			if (m_dialog.button == DlgButton.Ok) {
				uint[] user_ids = new uint[1];
				user_ids[0] = m_SelectPanel.friendData.user_id;
				StartCoroutine( Singleton<ComManager>.Instance.DeleteFriend( user_ids ) );
				m_Mode = 300;
			} else if (m_dialog.button == DlgButton.Cancel) {
				EndFriendMenuDialog();
				m_Mode = 100;
			}
			break;

		// Modes 1000 to 1002 handle an empty list: open the menu, show the no-friends dialog, and
		// on any button go back to the friend menu.
		case 1000:
			if (UIMenuCtrl.m_CloseMenuCount == 0) {
				Open();
				MainMenu.Instance.SetTabActive(false);
				m_Mode ++;
			}
			break;

		case 1001:
			if (openRequest == false) {
				menuActive = true;
				m_dialog = Dialog.Open1B("DLG_FR_NONE", "BTN_OK", true);
				m_Mode ++;
			}
			break;

		case 1002:
			if (m_dialog.button != DlgButton.None) {
				MainMenu.Instance.ChangeMenu(UIMainMenu.MENU_MODE.FRIEND_MENU, true);
				WaitClose();
			}
			break;

		// Modes 2000 to 2002 turn back a page: play the out animation, wait for it, change page
		// and rebuild, then play the in animation and wait in 2020.
		case 2000:
			Singleton<SoundManager>.Instance.PlaySE(SoundManager.SEID.SEIDPanelSelect);
			m_PagingAnimRoot.animation.Play("UI_reverse_out");
			m_Mode++;
			break;
		case 2001:
			if(m_PagingAnimRoot.animation.isPlaying == false )
			{
				// Page count is a ceiling division: with 20 per page and 45 friends, 45 / 20 = 2
				// with remainder 5, giving 3 pages.
				int maxPage = ClientData.m_Friends.Count / GlobalDefines.FriendList_UsePagingCount;
				if( (ClientData.m_Friends.Count % GlobalDefines.FriendList_UsePagingCount) != 0 )
				{
					maxPage++;
				}
				
				// Going back from the first page wraps to the last; with 3 pages, index 0 becomes
				// 2 and the labels show 3 and 3.
				m_NowPage--;
				if(m_NowPage < 0 )
				{
					m_NowPage = maxPage - 1;
				}
				SetPageNumber(m_NowPage+1, maxPage);
				
				m_DragPanel.ResetPosition();
				ChangeFriendMenu();
				m_Mode++;
			}
			break;
		case 2002:
			m_PagingAnimRoot.animation.Play("UI_reverse_in");
			CheckActive_ScrollBar();
			m_Mode = 2020;
			break;
		
		// Modes 2010 to 2012 mirror the back sequence for the next page, using the forward
		// animations.
		case 2010:
			Singleton<SoundManager>.Instance.PlaySE(SoundManager.SEID.SEIDPanelSelect);
			m_PagingAnimRoot.animation.Play("UI_out");
			m_Mode++;
			break;
		case 2011:
			if(m_PagingAnimRoot.animation.isPlaying == false )
			{
				int maxPage = ClientData.m_Friends.Count / GlobalDefines.FriendList_UsePagingCount;
				if( (ClientData.m_Friends.Count % GlobalDefines.FriendList_UsePagingCount) != 0 )
				{
					maxPage++;
				}
				
				m_NowPage++;
				// Going past the last page wraps to index 0.
				if(m_NowPage >= maxPage )
				{
					m_NowPage = 0;
				}
				SetPageNumber(m_NowPage+1, maxPage);
				
				m_DragPanel.ResetPosition();
				ChangeFriendMenu();
				m_Mode++;
			}
			break;
		case 2012:
			m_PagingAnimRoot.animation.Play("UI_in");
			CheckActive_ScrollBar();
			m_Mode = 2020;
			break;
		// Sends the opposite of the friend's current favorite flag; tabs and back stay disabled
		// until mode 4001 ends the dialog state.
		case 4000:
			{
				uint user_id = m_SelectPanel.friendData.user_id;
				bool confirm = m_SelectPanel.friendData.isFavorite;
				StartCoroutine( Singleton<ComManager>.Instance.FavoriteFriend( user_id, !confirm ) );
				m_Mode = SEQ_WAIT_FAVOLITE_FRIEND;
				break;
			}
		case SEQ_WAIT_FAVOLITE_FRIEND:
			// After the request ends, the panel's favorite display is set to the opposite of
			// friendData.isFavorite as read at that moment, and the menu returns to idle.
			if (ComManager.IsEnd()) {
				bool confirm = m_SelectPanel.friendData.isFavorite;
				m_SelectPanel.SetFavorite( !confirm );
				EndFriendMenuDialog();
				m_Mode = 100;
			}
			break;

		// Polls the master data check started in mode 2 and retries the friend fetch from mode 1
		// when it is done.
		case 30000:
			if(MMCommons.IsRunningPostProcess_GetMasterHashCheck() == false)
			{
				m_Mode = 1;
			}
			break;
		// Idle mode. A pending page turn takes priority over taps in the same frame: negative goes
		// to 2000 and positive to 2010.
		case 100:
			if( m_PageMoveFlag != 0 )
			{
				if( m_PageMoveFlag < 0)
				{
					m_Mode = 2000;
				}
				else if( m_PageMoveFlag > 0)
				{
					m_Mode = 2010;
				}
				m_PageMoveFlag = 0;
			}
			else if(isClick) {
				// Only taps on a panel's two button objects open the friend menu. The panel comes
				// from the hit object's parent, and the dialog mode is entered only when both the
				// dialog and the panel exist.
				if (lastHitObjName == "Button_01" || lastHitObjName == "Button_02") {
					if (lastHitParentGO != null) {
						m_SelectPanel = lastHitParentGO.GetComponent<FriendPanel>();
						m_dialog = Dialog.OpenFriendMenu();
						if(m_dialog != null && m_SelectPanel != null) {
							MainMenu.Instance.SetTabActive(false);
							MainMenu.BackEnable(false);
							DialogFriendMenu dfm = m_dialog.gameObject.GetComponent<DialogFriendMenu>();
							if(dfm != null) dfm.SetUI( m_SelectPanel.friendData );
							Singleton<SoundManager>.Instance.PlaySE(SoundManager.SEID.SEIDPanelSelect);
							Dialog.skipButtonSE = true;
							m_Mode = SEQ_FRIEND_MENU_DIALOG;
						}
					}
				}
				// Button state is reset after every tap, whether or not it hit a panel.
				ResetButton();
			} else if (isLongPress) {
				// Long presses are ignored while the dialog collider is up, so a dialog cannot be
				// bypassed.
				if (Singleton<ResidentManager>.Instance.m_DialogCollider.enabled == true) {
					ResetButton();
					break;
				}

				// A long press on a unit panel opens that unit's detail as a helper unit and
				// closes this menu.
				if (null != longPressButton) {
					UnitPanel unitPanel = longPressedGO.GetComponent<UnitPanel>( );
					if (null != unitPanel) {
						unitPanel.unit.isHelper = true;
						MMUnitDetail.SetUnitData( unitPanel.unit );
						MainMenu.Instance.UnitDetail();
						WaitClose();
					}
				}
				ResetButton();
			}
			else if (closeRequest) {
				Close(true);
			}
			break;

		case 300:
			{
				// After a delete completes: restore the menu, remove the friend locally and
				// rebuild, then clear the selection. An empty list sends the menu back; otherwise
				// it returns to idle. The count label is refreshed either way.
				if (ComManager.IsEnd()) {
					EndFriendMenuDialog();
					DeleteFriendCache( m_SelectPanel );
					m_SelectPanel = null;		// メニューを閉じる前にクリアしておく
					if (ClientData.m_Friends.Count == 0) {
						MainMenu.Instance.MenuBack();
						WaitClose();
					} else {
						m_Mode = 100;
					}
					m_LabelBoxNum.text = string.Empty + ClientData.m_Friends.Count.ToString() + "/" + ClientData.m_ComPlayerData.max_friend;

				}
			}
			break;
		case 2020:
			// Shared wait for the page-in animation of either direction before returning to idle.
			if( m_PagingAnimRoot.animation.isPlaying == false )
			{
				m_Mode = 100;
			}
			break;

		case SEQ_FRIEND_MENU_DIALOG:
			{
				Sequence_FriendMenuDialog();
			}
			break;
		}
		
		// Cleared every processed frame, so a page click that was not consumed this frame is
		// dropped.
		m_PageMoveFlag = 0;
	}
    /// <summary>
    /// Acts on the friend menu dialog once a button is pressed: Button1 starts the favorite toggle,
    /// Button2 opens unit detail, Button3 switches to present selection, Button4 starts the removal
    /// confirmation, and anything else just closes. m_dialog is nulled afterwards so the result is
    /// handled once.
    /// </summary>
    private void Sequence_FriendMenuDialog()
    {
		if(m_dialog == null)
		{
			// 他のダイアログからの通信処理待ちを考慮
			EndFriendMenuDialog();
			m_Mode = 100;
			return;
		}
		if(m_dialog.button != DlgButton.None) {
			if (m_SelectPanel == null) {
				// 他のダイアログからの通信処理待ちを考慮
				EndFriendMenuDialog();
				m_Mode = 100;
				return;
			}

            switch(m_dialog.button )
            {
            case DlgButton.Button1:
                Singleton<SoundManager>.Instance.PlaySE(SoundManager.SEID.SEIDPanelSelect);
                Dialog.skipButtonSE = false;
                m_Mode = SEQ_CALL_FAVOLITE_FRIEND;
                break;
                
            case DlgButton.Button2:
                EndFriendMenuDialog();

                m_SelectPanel.unitPanel.unit.isHelper = true;
                MMUnitDetail.SetUnitData( m_SelectPanel.unitPanel.unit );
                MainMenu.Instance.UnitDetail();
                WaitClose();
                m_Mode = 100;
                break;
                
            case DlgButton.Button3:
                EndFriendMenuDialog();
                MainMenu.Instance.ChangeMenu(UIMainMenu.MENU_MODE.FRIEND_LIST_SELECT_PRESENT, false);
                WaitClose();
                m_Mode = 100;
                break;

            case DlgButton.Button4:
                Singleton<SoundManager>.Instance.PlaySE(SoundManager.SEID.SEIDPanelSelect);
                m_Mode = 200;
                break;

            default:
                EndFriendMenuDialog();
                Singleton<SoundManager>.Instance.PlaySE(SoundManager.SEID.SEIDPanelSelect);
                // ダイアログとの通信処理が入った時に、Okを処理する
                // 事故防止で、上記とは別分岐、けどここに飛んできたらMenuは閉じる
                m_Mode = 100;
                break;
            }
            m_dialog = null;
        }
    }
    /// <summary>
    /// Chooses the layout from the friend count, clamps m_NowPage into range, updates the page
    /// labels and builds panels for that page. It does not destroy old clones, so it is meant for
    /// the first build after Reset has cleared them.
    /// </summary>
    public void CreateFriendMenu()
	{
		// ページングの計算
		int maxPage = ClientData.m_Friends.Count / GlobalDefines.FriendList_UsePagingCount;
		if( (ClientData.m_Friends.Count % GlobalDefines.FriendList_UsePagingCount) != 0 )
		{
			maxPage++;
		}

		if( ClientData.m_Friends.Count > GlobalDefines.FriendList_UsePagingCount ){
			UsePagingList( true );
		}else{
			UsePagingList( false );
			m_NowPage = 0;
		}
		m_DragPanel = GetActiveDraggablePanel();
		m_Grid = GetActiveGrid();
		m_OriginalButton = GetActiveOriginalButton();


		// Clamping resets the scroll position; with 3 pages, a stored index of 5 becomes 2.
		if(m_NowPage < 0)
		{
			m_NowPage = 0;
			m_DragPanel.ResetPosition();
		}
		if(m_NowPage >= maxPage)
		{
			m_NowPage = maxPage-1;
			m_DragPanel.ResetPosition();
		}

		SetPageNumber(m_NowPage+1, maxPage);

		// With no friends, maxPage is 0, so the clamp above leaves m_NowPage at -1 and the labels
		// read 0 and 0 before the template is hidden.
		if (ClientData.m_Friends == null || ClientData.m_Friends.Count == 0) {
			m_List = new List<FriendPanel>(GlobalDefines.FriendList_UsePagingCount);
			m_OriginalButton.gameObject.SetActiveRecursively(false);
			return;
		}
		
		if (m_List != null) {
			m_List.Clear();
		} else {
			m_List = new List<FriendPanel>(GlobalDefines.FriendList_UsePagingCount);
		}

		// Page p covers indices p*N to p*N+N-1; with 20 per page and 45 friends, page 2 is 40 to
		// 59 and the loop stops after 44.
		int iStart = m_NowPage * GlobalDefines.FriendList_UsePagingCount;
		int iEnd = iStart + GlobalDefines.FriendList_UsePagingCount;

		Transform tran = null;
	    for (int i=iStart;i<iEnd;i++) {
	        if (i >= ClientData.m_Friends.Count ) {
	            break;
	        }

			// The first panel is the template itself; later ones are clones under the same parent
			// with zero local position and unit scale, and the grid reposition lays them out.
			if (m_List.Count == 0) {
				tran = m_OriginalButton.transform;
			} else {
				tran = Instantiate(m_OriginalButton, Vector3.zero, Quaternion.identity) as Transform;
				tran.parent = m_OriginalButton.parent;
				tran.localPosition = Vector3.zero;
				tran.localScale = Vector3.one;
			}
	        // Names are the zero-padded position within the page, such as 000 and 001.
	        tran.name = string.Format("{0:000}", m_List.Count);
	        FriendPanel panel = tran.GetComponent<FriendPanel>();
	        panel.Setup( ClientData.m_Friends[i], false);

	        //	長押し対応
	        panel.unitPanel.ReadyButton( i, null, null, "UnitLong", gameObject );
	        m_List.Add( panel );

	    }

		m_Grid.repositionNow = true;
	}

	/// <summary>
	/// Full rebuild after the friend list changed: handles an empty list before anything else,
	/// destroys the old clones, then re-chooses the layout, clamps the page and builds as in
	/// CreateFriendMenu.
	/// </summary>
	public void ResetFriendMenu()
	{
		if (ClientData.m_Friends == null || ClientData.m_Friends.Count==0) {
			m_List = new List<FriendPanel>();
			m_OriginalButton.gameObject.SetActiveRecursively(false);
			return;
		}

		// ページングの計算
		int maxPage = ClientData.m_Friends.Count / GlobalDefines.FriendList_UsePagingCount;
		if( (ClientData.m_Friends.Count % GlobalDefines.FriendList_UsePagingCount) != 0 )
		{
			maxPage++;
		}

		if ( (m_List != null) && (m_List.Count>0) ) {
			for (int i=0;i<m_List.Count;i++) {
				if (m_OriginalButton != m_List[i].transform) {
					Destroy(m_List[i].transform.gameObject);
					// Unity defers Destroy until the end of the frame, so the clone is also
					// detached at once to keep it out of the grid reposition in the same frame.
					m_List[i].transform.parent = null;
				}
			}

			m_List.Clear();

			Util.GcCollect();
		}

		if( ClientData.m_Friends.Count > GlobalDefines.FriendList_UsePagingCount ){
			UsePagingList( true );
		}else{
			UsePagingList( false );
			m_NowPage = 0;
		}
		m_DragPanel = GetActiveDraggablePanel();
		m_Grid = GetActiveGrid();
		m_OriginalButton = GetActiveOriginalButton();

		if(m_NowPage < 0)
		{
			m_NowPage = 0;
			m_DragPanel.ResetPosition();
		}
		if(m_NowPage >= maxPage)
		{
			m_NowPage = maxPage-1;
			m_DragPanel.ResetPosition();
		}

		SetPageNumber(m_NowPage+1, maxPage);
		
		
		
		int iStart = m_NowPage * GlobalDefines.FriendList_UsePagingCount;
		int iEnd = iStart + GlobalDefines.FriendList_UsePagingCount;

		Transform tran = null;
	    for (int i=iStart;i<iEnd;i++) {
	        if (i >= ClientData.m_Friends.Count ) {
	            break;
	        }
			
			if (m_List.Count == 0) {
				tran = m_OriginalButton.transform;
			} else {
				tran = Instantiate(m_OriginalButton, Vector3.zero, Quaternion.identity) as Transform;
				tran.parent = m_OriginalButton.parent;
				tran.localPosition = Vector3.zero;
				tran.localScale = Vector3.one;
			}
	        tran.name = string.Format("{0:000}", m_List.Count);
	        FriendPanel panel = tran.GetComponent<FriendPanel>();
	        panel.Setup( ClientData.m_Friends[i], false);
			//	長押し対応
	        panel.unitPanel.ReadyButton( i, null, null, "UnitLong", gameObject );
	        m_List.Add( panel );
	    }

		m_Grid.repositionNow = true;
	}
	
	/// <summary>
	/// Rebuilds only the panels for m_NowPage. It keeps the layout and does not clamp, so callers
	/// must have already set a valid page, as the page turns and sort do.
	/// </summary>
	public void ChangeFriendMenu()
	{
		if ( (m_List != null) && (m_List.Count>0) ) {
			for (int i=0;i<m_List.Count;i++) {
				if (m_OriginalButton != m_List[i].transform) {
					Destroy(m_List[i].transform.gameObject);
					m_List[i].transform.parent = null;
				}
			}
			m_List.Clear();

			Util.GcCollect();
		}
		
		
		int iStart = m_NowPage * GlobalDefines.FriendList_UsePagingCount;
		int iEnd = iStart + GlobalDefines.FriendList_UsePagingCount;

		Transform tran = null;
	    for (int i=iStart;i<iEnd;i++) {
	        if (i >= ClientData.m_Friends.Count ) {
	            break;
	        }
			
			if (m_List.Count == 0) {
				tran = m_OriginalButton.transform;
			} else {
				tran = Instantiate(m_OriginalButton, Vector3.zero, Quaternion.identity) as Transform;
				tran.parent = m_OriginalButton.parent;
				tran.localPosition = Vector3.zero;
				tran.localScale = Vector3.one;
			}
	        tran.name = string.Format("{0:000}", m_List.Count);
	        FriendPanel panel = tran.GetComponent<FriendPanel>();
	        panel.Setup( ClientData.m_Friends[i], false);
			//	長押し対応
	        panel.unitPanel.ReadyButton( i, null, null, "UnitLong", gameObject );
	        m_List.Add( panel );
	    }

		m_Grid.repositionNow = true;
	}

	/// <summary>
	/// Records the layout choice. Objects and the collider change only while this object is active;
	/// otherwise only the flag is stored and applied by later GetActive calls.
	/// </summary>
	public void UsePagingList(bool use)
	{
		m_isPagingList = use;
		if(this.gameObject.activeSelf == true)
		{

			if (use) {
				m_Default.SetActiveRecursively( false );
				m_Paging.SetActiveRecursively( true );
				m_ListCollider.center = m_PagingCenter;
				m_ListCollider.size = m_PagingSize;

				// Moving the center down 88 and growing the height 176 keeps the top edge fixed
				// and extends only the bottom: the default box goes from center 20, height 530 to
				// center -68, height 706, with the top at 285 either way.
				if( SystemUtility.is_iPhone5_Display() == true ){
					Vector3 offset = m_PagingCenter;
					offset.y -= 88.0f;
					m_ListCollider.center = offset;
					Vector3 size = m_PagingSize;
					size.y += 176.0f;
					m_ListCollider.size = size;
				}
				
				
			} else {
				m_Default.SetActiveRecursively( true );
				m_Paging.SetActiveRecursively( false );
				m_ListCollider.center = m_DefaultCenter;
				m_ListCollider.size = m_DefaultSize;
				if( SystemUtility.is_iPhone5_Display() == true ){
					Vector3 offset = m_DefaultCenter;
					offset.y -= 88.0f;
					m_ListCollider.center = offset;
					Vector3 size = m_DefaultSize;
					size.y += 176.0f;
					m_ListCollider.size = size;
				}
				
			}
			// Drags on this object's collider are routed to whichever draggable panel is now
			// active.
			UIDragPanelContents cont = this.gameObject.GetComponent<UIDragPanelContents>();
			if(cont != null)
			{
				cont.draggablePanel = GetActiveDraggablePanel();
			}
		}
	}

	/// <summary>
	/// The three getters return the paging or default object according to m_isPagingList.
	/// </summary>
	public UIDraggablePanel GetActiveDraggablePanel()
	{
		if(m_isPagingList == true)
		{
			return m_PagingDraggablePanel;
		}
		return m_DefaultDraggablePanel;
	}
	public UIGrid GetActiveGrid()
	{
		if(m_isPagingList == true)
		{
			return m_PagingGrid;
		}
		return m_DefaultGrid;
	}
	
	public Transform GetActiveOriginalButton()
	{
		if(m_isPagingList == true)
		{
			return m_PagingOriginalButton;
		}
		return m_DefaultOriginalButton;
	}
	/// <summary>
	/// Either label may be unassigned and is then skipped.
	/// </summary>
	public void SetPageNumber(int nowPage, int maxPage)
	{
		if(m_NowPageLabel)
		{
			m_NowPageLabel.text = nowPage.ToString();
		}
		if(m_MaxPageLabel)
		{
			m_MaxPageLabel.text = maxPage.ToString();
		}
	}

	/// <summary>
	/// Page requests are accepted only in the paging layout, while idle, with no page animation
	/// running and no other request pending; the same rules apply to ClickPageNext.
	/// </summary>
	public void ClickPageBack()
	{
		if(m_isPagingList == true && m_Mode == 100 && m_PagingAnimRoot.animation.isPlaying == false && m_PageMoveFlag == 0)
		{
			m_PageMoveFlag = -1;
		}
		
	}
	
	public void ClickPageNext()
	{
		if(m_isPagingList == true && m_Mode == 100 && m_PagingAnimRoot.animation.isPlaying == false && m_PageMoveFlag == 0)
		{
			m_PageMoveFlag = 1;
		}
	}
	
	
	/// <summary>
	/// Stretches the paging view for the taller display. The clip range (y is the center and w the
	/// height) and this object's collider move down 88 and grow 176, and both scroll bar sprites
	/// grow 176 in height.
	/// </summary>
	void SettingPagingObj() {
		if( m_PagingScrollPanel != null )
		{
			Vector4 range = m_PagingScrollPanel.clipRange;
			range.y -= 88.0f;
			range.w += 176.0f;
			m_PagingScrollPanel.clipRange = range;
			BoxCollider boxCollider = gameObject.GetComponent<BoxCollider>();
			Vector3 center = boxCollider.center;
			center.y -= 88.0f;
			boxCollider.center = center;
			Vector3 boxSize = boxCollider.size;
			boxSize.y += 176.0f;
			boxCollider.size = boxSize;
		}
		if( m_PagingScrollBar != null )
		{
			Vector3 scale = Vector3.zero;
			scale = m_PagingScrollBar.background.transform.localScale;
			scale.y += 176.0f;
			m_PagingScrollBar.background.transform.localScale = scale;
			scale = m_PagingScrollBar.foreground.transform.localScale;
			scale.y += 176.0f;
			m_PagingScrollBar.foreground.transform.localScale = scale;
			
		}
	}
	
	/// <summary>
	/// Hides the scroll bar when the visible area covers at least 98% of the content, as on a page
	/// with only a few panels.
	/// </summary>
	void CheckActive_ScrollBar()
	{
		if(m_PagingScrollBar.barSize >= 0.98f)
		{
			m_PagingScrollBar.gameObject.SetActiveRecursively(false);
		}
		else
		{
			m_PagingScrollBar.gameObject.SetActiveRecursively(true);
		}
	}

	// 並び替え
	private void ClickFriendSort(GameObject sendObject)
	{
		
		// Ignored while menu changes are blocked; with no friends the sort dialog is not opened.
		if (!MainMenu.Instance.IsMenuChangeEnable ())
		{
			return;
		}
		
		
		bool noDrawing = (ClientData.m_Friends == null || ClientData.m_Friends.Count == 0);
		
		if( noDrawing == false )
		{
			Singleton<SoundManager>.Instance.PlaySE(SoundManager.SEID.SEIDPanelSelect);
			
			m_DialogSort.Open();
			
			MainMenu.Instance.SetTabActive(false);
			MainMenu.BackEnable(false);
		}
	}

	/// <summary>
	/// Handles a choice in the sort dialog while it is fully shown. The sort kind comes from a
	/// substring of the clicked object's name, and an unknown name keeps the current kind. The
	/// cache and page are rebuilt only when the kind changes, while the dialog is closed and tabs
	/// and back restored in every case.
	/// </summary>
	private void SortFriend( GameObject sendObject ){

		if( m_DialogSort.dmode == Dialog.Mode.Stay ){
			Singleton<SoundManager>.Instance.PlaySE(SoundManager.SEID.SEIDPanelSelect);
			
			string objName = sendObject.name;

			ClientData.E_SORT sortKind = ClientData.E_SORT.DEFAULT;
			if( objName.Contains("_Default") == true ){
				sortKind = ClientData.E_SORT.DEFAULT;
			}else if( objName.Contains("_Login") == true ){
				sortKind = ClientData.E_SORT.LOG_IN_FIRST;
			}else if( objName.Contains("_Rank") == true ){
				sortKind = ClientData.E_SORT.RANK_HIGH;
			}else if( objName.Contains("_Attribute") == true ){
				sortKind = ClientData.E_SORT.ELEMENT;
			}else if( objName.Contains("_Weapon") == true ){
				sortKind = ClientData.E_SORT.CLASS;
			}else{
				sortKind = ClientData.m_FriendSortKind;	// エラー回避用
			}
			
			if( ClientData.m_FriendSortKind != sortKind ){
				ClientData.m_FriendSortKind = sortKind;
				ClientData.SortFriend( sortKind );
				ChangeFriendMenu();
				
				UpdateSortBtn();
				UpdateSortDialogBtn();
			}
			
			m_DialogSort.CloseRequest();
			MainMenu.Instance.SetTabActive(true);
			MainMenu.BackEnable(true);
		}
	}

	/// <summary>
	/// Maps the sort kind to the sort button's text key; any kind not listed, including DEFAULT,
	/// uses MML_SORT0.
	/// </summary>
	private void UpdateSortBtn(){
		ClientData.E_SORT sortKind = ClientData.m_FriendSortKind;
		string msgKey = "MML_SORT0";
		
		switch( sortKind ){
		case ClientData.E_SORT.CLASS:
			msgKey = "MML_SORT5";
			break;
		case ClientData.E_SORT.LOG_IN_LATE:
			msgKey = "MML_SORT9";
			break;
		case ClientData.E_SORT.LOG_IN_FIRST:
			msgKey = "MML_SORT8";
			break;
		case ClientData.E_SORT.RANK_LOW:
			msgKey = "MML_SORT10";
			break;
		case ClientData.E_SORT.RANK_HIGH:
			msgKey = "MML_SORT11";
			break;
		case ClientData.E_SORT.ELEMENT:
			msgKey = "MML_SORT12";
			break;
		default:
			msgKey = "MML_SORT0";
			break;
		}

		m_LabelSortBtn.text = GameText.Get(msgKey);
	}

	/// <summary>
	/// Highlights the dialog button for the current kind: 0 default, 1 class, 2 either login order,
	/// 3 either rank order, 4 element. All other buttons get the plain sprite.
	/// </summary>
	private void UpdateSortDialogBtn(){
		
		//今の設定でテクスチャを変更
		int nowData = 0;
		switch( ClientData.m_FriendSortKind ){
		case ClientData.E_SORT.CLASS:
			nowData = 1;
			break;
		case ClientData.E_SORT.LOG_IN_LATE:
		case ClientData.E_SORT.LOG_IN_FIRST:
			nowData = 2;
			break;
		case ClientData.E_SORT.RANK_LOW:
		case ClientData.E_SORT.RANK_HIGH:
			nowData = 3;
			break;
		case ClientData.E_SORT.ELEMENT:
			nowData = 4;
			break;
		default:
			nowData = 0;
			break;
		}
		for( int i=0; i<m_SpriteBtnSortType.Length; i++ ){
			if( i == nowData ){
				m_SpriteBtnSortType[i].spriteName = "comB_optionButton_00";
			}else{
				m_SpriteBtnSortType[i].spriteName = "comB_system_button";
			}
		}
	}
	

	/// <summary>
	/// Undoes what opening a friend dialog did: restores button sounds, tabs and back, and clears
	/// the pressed button state.
	/// </summary>
	private void EndFriendMenuDialog()
	{
        Dialog.skipButtonSE = false;
		MainMenu.Instance.SetTabActive(true);
		MainMenu.BackEnable(true);
		ResetButton();
	}
}
