/*
 * Shows the player's pending incoming friend requests, held in ClientData.m_FriendsPost, and lets
 * the player accept or reject one or all of them. Update runs a per-frame state machine keyed on
 * m_Mode: it refreshes the friend data if needed, waits for icon downloads, builds one FriendPanel
 * per request by cloning m_OriginalButton, then waits for input in mode 100. Each action opens a
 * confirmation dialog, starts a ComManager coroutine and polls ComManager.IsEnd. It then updates
 * the cache and panels directly or fetches the list again. A RESTART result sends the machine
 * through StartRedownloadMDB, which parks it in mode 30000 and later resumes at a stored mode.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

/// <summary>
/// Hãc—đ‘—MŠÂ”\
/// </summary>
public class MMFriendPost : UIMenuCtrl
{
	/// <summary>
	/// Set in Awake and cleared in OnDestroy, so it points at the live menu or is null.
	/// </summary>
	public static MMFriendPost	Instance;
	
	public UIDraggablePanel		m_DragPanel;			// —¼ˆÚ“®•”•ª
	public UIGrid				m_Grid;					// Žq‚ðƒO[ƒŠƒbƒh‚É‚·‚é
	/// <summary>
	/// Template panel: it is reused as the first list entry and is never destroyed; every clone is
	/// parented next to it.
	/// </summary>
	public Transform			m_OriginalButton;		// ƒTƒ“ƒvƒ‹A“G’S’Tõ
	
	/// <summary>
	/// After CreateFriendMenu or ResetFriendMenu, entry j shows ClientData.m_FriendsPost[j], so
	/// user ids can be read straight from the panels.
	/// </summary>
	private List<FriendPanel>	m_List;						// FriendPanel‚Ìî•ñ‚ð•Û‚·‚é
	/// <summary>
	/// Picked in mode 100 and read by the single accept (500s) and single reject (600s) flows;
	/// cleared once the server reply has been applied.
	/// </summary>
	private FriendPanel			m_SelectPanel;				// ‘I‘ð‚³‚ê‚½FriendPanel
	private Dialog				m_dialog;					// Dialog•Û‘¶—p
	/// <summary>
	/// Set by ClickBatch and ClickReject from UI callbacks and consumed only in mode 100; modes 5
	/// and 100 clear them so clicks made during opening are dropped.
	/// </summary>
	private bool				isClickBatch = false;
	private bool				isClickReject = false;
	/// <summary>
	/// Mode to resume once the master data download started by StartRedownloadMDB finishes.
	/// </summary>
	private int					m_ReturnModeAfterRedownloadMDB;	// MDB‚ÌÄDl‚ÌŒãŒ³‚É‚È‚éMode’l
	
	// ============================================================
	//	Unity Event Method
	// ============================================================
	
	/// <summary>
	/// Awake‚Ì‘ã‚í‚è
	/// </summary>
	void Awake()
	{
		Instance = this;
	}

	/// <summary>
	/// ”jŠü
	/// </summary>
	void OnDestroy()
	{
		Instance = null;
	}
	
	/// <summary>
	/// ”FŒîÏ‚ÝFriend‚ðÝ’è
	/// </summary>
	/// <param name='fp'>
	/// Œã‚ÅČ³
	/// </param>
	void AddFriendCache(FriendPanel fp)
	{
		// Moves the entry from the pending list to the friends list, then ResetFriendMenu rebinds
		// the panels so indexes still match the cache.
		ClientData.m_FriendsPost.Remove(fp.friendData);
		ClientData.m_Friends.Add(fp.friendData);
		ResetFriendMenu();
		
		// ResetFriendMenu skips this assignment when no requests remain, so the grid layout is
		// also requested here.
		m_Grid.repositionNow = true;
	}
	
	/// <summary>
	/// Like AddFriendCache but drops the request without adding a friend, used after a reject.
	/// </summary>
	void DeleteFriendCache(FriendPanel fp)
	{
		ClientData.m_FriendsPost.Remove(fp.friendData);
		ResetFriendMenu();
		m_Grid.repositionNow = true;
	}


	// ============================================================
	//	Base
	// ============================================================
	
	protected override void Start()
	{
		base.Start();
	}
	
	// ƒŠƒZƒbƒg
	public override void Reset()
	{
		base.Reset();

		m_MyMode = UIMainMenu.MENU_MODE.FRIEND_POST;
		m_BackMode = UIMainMenu.MENU_MODE.FRIEND_MENU;

		m_TitleKey = "MT_FRIEND_POST";
		m_UnderMessageKey = "MS_FRIEND_POST";
		m_HelpKey = "MH_FRIEND_POST";

		isClickBatch = false;
		isClickReject = false;
		
		// ˜hŒäƒŠƒXƒgƒŠƒZƒbƒg
		if ((m_List != null) && (m_List.Count > 0))
		{
			// Destroys every clone but keeps the template, which CreateFriendMenu reuses as the
			// first entry.
			for (int i = 0 ; i < m_List.Count ; ++i)
			{
				if (m_OriginalButton != m_List[i].transform)
				{
					DestroyObject(m_List[i].transform.gameObject);
				}
			}
			
			m_List.Clear();
			Util.GcCollect();
		
		}

		m_DragPanel.ResetMomentum();
	}

	protected void Update()
	{
		// Šù’ê‚Ì“àŠO‚Í•K‚¸‰ñ•œ
		if (BaseUpdate() == false)
		{
			return;
		}

		switch (m_Mode)
		{
			// ₦ ÅV‚É”²‚¢‚½‚ÌDB‚É‘‚«Š·‚¦‚é
			case 0:
			{
				// Mode 0 skips the fetch when the cached friend data is already current and goes
				// straight to waiting in mode 3.
				if (ClientData.IsNewestFriends())
				{
					m_Mode = 3;
				}
				else
				{
					m_Mode++;
				}
			}
			break;
				
			case 1:
			{
				StartCoroutine(Singleton<ComManager>.Instance.GetFriends());
				m_Mode++;
			}
			break;

			case 2:
			{
				if (ComManager.IsEnd())
				{
					// MDB‚ªXV‚³‚ê‚Ä‚¢‚ē‚μ‚·
					if (ComManager.m_LastError == CommunicationRTD.PROC_CODE.RESTART)
					{
						// Passing 1 makes the machine fetch friends again after the master data
						// has been reloaded.
						StartRedownloadMDB(1);	// MDB‚ÌÄDl‚ÅŽŸ‚Éis‚Ésframe‚¾‚¯‚Ò‚Á‚Ø‚èI~‚ß‚é
					}
					else
					{
						m_Mode++;
					}
				}
			}
			break;
			
			// ₦ ŒÄ‚Ño‚µꊒ†‚Ì”Žš‚ª‚O‚É‚È‚é‚Ü‚Åꊋ@
			case 3:
			{
				// Waits until no other menu is still closing before deciding what to show.
				if (UIMenuCtrl.m_CloseMenuCount == 0)
				{
					// With no requests, the template is hidden, tabs and help are turned off, and
					// mode 1000 shows the empty-list dialog once opening ends.
					if ((ClientData.m_FriendsPost == null) || (ClientData.m_FriendsPost.Count == 0))
					{
						m_OriginalButton.gameObject.SetActiveRecursively(false);
						MainMenu.Instance.SetTabActive(false);
						m_HelpKey = null;

						m_Mode = 1000;
						
						Open();
					}
					else
					{
						// Icon downloads are requested before any panel exists; mode 4 builds the
						// panels only after IsLoading turns false.
						Singleton<IconAssetBundleManager>.Instance.SetRequestUnitIconByFriendsPost();
						Singleton<IconAssetBundleManager>.Instance.SetRequestAcceIconByFriendsPost();
						m_Mode++;
					}
				}				
			}
			break;
	
			// ₦ UnitIconAssetBundle‰Šú‰»‚Ä
			case 4:
			{
				if (!Singleton<IconAssetBundleManager>.Instance.IsLoading())
				{
					CreateFriendMenu();
					Open();
					m_Mode++;
				}
			}
			break;
			
			// ₦ ‰ïˆõlistoŒ»    
			case 5:
			{
				// Input is enabled only after the open request has finished.
				if (!openRequest)
				{
					m_Mode = 100;
					isClickBatch = false;
					isClickReject = false;
					menuActive = true;
				}
			}
			break;

			case 100:
			{
				// Only one input is handled per frame, in this priority: click, long press, batch,
				// reject-all, close. Button_01 leads to the single accept flow (500) and Button_02
				// to the single reject flow (600).
				if (isClick)
				{
					// „—ãŽî.‚¢‚Ü‚É‚Å‚½ƒ{ƒ^ƒ“
					if (this.lastHitObjName == "Button_01")
					{
						Singleton<SoundManager>.Instance.PlaySE(SoundManager.SEID.SEIDButtonOK);
						FriendPanel panel = this.lastHitParentGO.GetComponentInChildren<FriendPanel>();
						if (null != panel)
						{
							m_SelectPanel = panel;
							m_Mode = 500;
						}
					}
					// „—ãŽî..‚·‚Î‚éƒ{ƒ^ƒ“
					else if (this.lastHitObjName == "Button_02")
					{
						Singleton<SoundManager>.Instance.PlaySE(SoundManager.SEID.SEIDButtonOK);
						FriendPanel panel = this.lastHitParentGO.GetComponentInChildren<FriendPanel>();
						if (null != panel)
						{
							m_SelectPanel = panel;
							m_Mode = 600;
						}
					}
					
					// Clears the click state even when no FriendPanel was found under the hit
					// object.
					ResetButton();
				}
				// ˜hƒXƒg‚ÌƒXƒLƒ‹ƒAƒCƒR[ƒ"’·‰Ÿ‚µŒŸoˆ—
				else if (this.isLongPress)
				{
					// ƒ_ƒCƒAƒƒO‚ª—§‚Á‚Ä‚¢‚é‚Æ‚«‚Í‚ ‚«‚Ü‚¹‚ñ
					if (Singleton<ResidentManager>.Instance.m_DialogCollider.enabled)
					{
						ResetButton();
						break;
					}
					
					if (null != this.longPressButton)
					{
						// A long press on a unit panel opens its detail screen; the unit is
						// flagged as a helper before it is handed to MMUnitDetail.
						UnitPanel panel = this.longPressedGO.GetComponent<UnitPanel>();
						if (null != panel)
						{
							panel.unit.isHelper = true;
							MMUnitDetail.SetUnitData(panel.unit);
							MainMenu.Instance.UnitDetail();
							WaitClose();
						}
					}
					
					ResetButton();
				}
				else if (isClickBatch)
				{
					isClickBatch = false;
					m_Mode = 700;
				}
				else if (isClickReject)
				{
					isClickReject = false;
					m_Mode = 800;
				}
				else if (closeRequest)
				{
					Close(true);
				}
			}
			break;

			case 500:
			{
				// The requester's name is formatted into the confirmation text.
				string text = string.Format(GameText.Get("DLG_POST_CONFIRM"), m_SelectPanel.friendData.user_name);
				m_dialog = Dialog.Open2B_Direct(text, "BTN_OK", "BTN_CANCEL", true);
				m_Mode++;
			}
			break;

			case 501:
			{
				if (DlgButton.Ok == m_dialog.button)
				{
					uint[] ids = new uint[1];
					ids[0] = m_SelectPanel.friendData.user_id;
					StartCoroutine(Singleton<ComManager>.Instance.AcceptFriendRequest(ids));
					m_Mode++;
				}
				else if (DlgButton.Cancel == m_dialog.button)
				{
					m_Mode = 100;
					isClickBatch = false;
				}
			}
			break;

			case 502:
			{
				if (ComManager.IsEnd())
				{
					// AddFriendCache clears m_List when the cache empties, so accepting the last
					// request (1 pending → 0) gives a count of 0 and the menu goes back.
					if (ComManager.m_LastError == CommunicationRTD.PROC_CODE.SUCCESS)
					{
						AddFriendCache(m_SelectPanel);
						m_SelectPanel = null;
						if (m_List.Count == 0)
						{
							MainMenu.Instance.MenuBack();
							WaitClose();
						}
						else
						{
							m_Mode = 100;
							isClickBatch = false;
						}
					}
					else if (ComManager.m_LastError == CommunicationRTD.PROC_CODE.FRIEND_OVER)
					{
						// Each failure shows a one-button dialog and goes to mode 510, which
						// leaves the cache untouched.
						m_dialog = Dialog.Open1B("DLG_POST_FULL1", "BTN_OK", true);
						m_Mode = 510;
					}
					else if (ComManager.m_LastError == CommunicationRTD.PROC_CODE.FRIEND_OVER2)
					{
						m_dialog = Dialog.Open1B("DLG_POST_FULL2", "BTN_OK", true);
						m_Mode = 510;
					}
					else
					{
						m_dialog = Dialog.Open1B("DLG_POST_ERR", "BTN_OK", true);
						m_Mode = 510;
					}
				}
			}
			break;

			case 503:
			{
				m_Mode = 100;
				isClickBatch = false;
			}
			break;
			
			// ₦ ©‚ÌƒMƒ‹ƒhƒŠƒXƒg”‚ª‘‡ŒvƒŠƒXƒg”‚ðšŒž‚•’¦‚Ä‚¢‚éꊇ‚Åƒ_ƒCƒAƒƒOo‚µ‚È‚¢
			case 510:
			{
				// Any button press dismisses the dialog and returns to the idle mode.
				if (DlgButton.None != m_dialog.button)
				{
					ResetButton();
					m_Mode = 100;
				}
			}
			break;

			case 600:
			{
				string text = string.Format(GameText.Get("DLG_POST_REJECT"), m_SelectPanel.friendData.user_name);
				m_dialog = Dialog.Open2B_Direct(text, "BTN_OK", "BTN_CANCEL", true);
				m_Mode++;
			}
			break;

			case 601:
			{
				if (DlgButton.Ok == m_dialog.button)
				{
					uint[] ids = new uint[1];
					ids[0] = m_SelectPanel.friendData.user_id;
					StartCoroutine(Singleton<ComManager>.Instance.DeleteFriend(ids));
					m_Mode++;
				}
				else if (DlgButton.Cancel == m_dialog.button)
				{
					m_Mode = 100;
					isClickBatch = false;
				}
			}
			break;

			case 602:
			{
				// Once the call ends, the request is removed from the cache and the panels are
				// rebound; an empty list leaves the menu.
				if (ComManager.IsEnd())
				{
					DeleteFriendCache(m_SelectPanel);
					m_SelectPanel = null;
					if (m_List.Count == 0)
					{
						MainMenu.Instance.MenuBack();
						WaitClose();
					}
					else
					{
						m_Mode = 100;
						isClickBatch = false;
					}
				}
			}
			break;

			case 603:
			{
				m_Mode = 100;
				isClickBatch = false;
			}
			break;

			// ‚ ‚Ü‚Æ‚ß‚Äó—
			case 700:
			{
				m_dialog = Dialog.Open2B("DLG_POST_BATCH", "BTN_OK", "BTN_CANCEL", true);
				m_Mode++;
			}
			break;

			case 701:
			{
				if (DlgButton.Ok == m_dialog.button)
				{
					// m_List matches the cache one to one, so three panels give a three-element id
					// array.
					uint[] ids = new uint[m_List.Count];
					for (int i = 0; i < m_List.Count; ++i)
					{
						ids[i] = m_List[i].friendData.user_id;
					}
					StartCoroutine(Singleton<ComManager>.Instance.AcceptFriendRequest(ids));
					m_Mode++;
				}
				else if (DlgButton.Cancel == m_dialog.button)
				{
					m_Mode = 100;
					isClickBatch = false;
				}
			}
			break;

			case 702:
			{
				if (ComManager.IsEnd())
				{
					// The batch result doesn't update the cache per id; SUCCESS and FRIEND_OVER
					// both refetch in 703, FRIEND_OVER2 refetches after its dialog via mode 2000,
					// and other errors go to mode 510 with no refetch.
					if ((ComManager.m_LastError == CommunicationRTD.PROC_CODE.SUCCESS) || (ComManager.m_LastError == CommunicationRTD.PROC_CODE.FRIEND_OVER))
					{
						m_Mode++;
					}
					else if (ComManager.m_LastError == CommunicationRTD.PROC_CODE.FRIEND_OVER2)
					{
						m_dialog = Dialog.Open1B("DLG_POST_FULL2", "BTN_OK", true);
						m_Mode = 2000;
					}
					else
					{
						m_dialog = Dialog.Open1B("DLG_POST_ERR", "BTN_OK", true);
						m_Mode = 510;
					}
				}
			}
			break;

			case 703:
			{
				StartCoroutine(Singleton<ComManager>.Instance.GetFriends());
				m_Mode++;
			}
			break;

			case 704:
			{
				if (ComManager.IsEnd())
				{
					if (ComManager.m_LastError == CommunicationRTD.PROC_CODE.RESTART)
					{
						// After the master data download, control returns to 703 and fetches
						// again.
						StartRedownloadMDB(703);
					}
					else
					{
						m_Mode++;
					}
				}
			}
			break;

			case 705:
			{
				// Shared end of the batch accept, reject-all and 2000 flows: leave the menu if no
				// requests remain, otherwise rebuild the panels from the fresh data.
				if ((ClientData.m_FriendsPost == null) || (ClientData.m_FriendsPost.Count == 0))
				{
					MainMenu.Instance.MenuBack();
					WaitClose();
				}
				else
				{
					ResetFriendMenu();
					m_Mode = 100;
					isClickBatch = false;
				}
			}
			break;

			case 800:
			{
				m_dialog = Dialog.Open2B("DLG_POST_REJECT_ALL", "BTN_OK", "BTN_CANCEL", true);
				m_Mode++;
			}
			break;

			case 801:
			{
				if (DlgButton.Ok == m_dialog.button)
				{
					uint[] ids = new uint[m_List.Count];
					for (int i = 0; i < m_List.Count; ++i)
					{
						ids[i] = m_List[i].friendData.user_id;
					}
					StartCoroutine(Singleton<ComManager>.Instance.DeleteFriend(ids));
					m_Mode++;
				}
				else if (DlgButton.Cancel == m_dialog.button)
				{
					isClickReject = false;
					m_Mode = 100;
				}
			}
			break;

			case 802:
			{
				// The reject-all result isn't inspected; the list is fetched again either way.
				if (ComManager.IsEnd())
				{
					m_Mode++;
				}
			}
			break;

			case 803:
			{
				StartCoroutine(Singleton<ComManager>.Instance.GetFriends());
				m_Mode = 804;
			}
			break;

			case 804:
			{
				if (ComManager.IsEnd())
				{
					if (ComManager.m_LastError == CommunicationRTD.PROC_CODE.RESTART)
					{
						StartRedownloadMDB(803);
					}
					else
					{
						m_Mode = 705;
					}
				}
			}
			break;

			case 1000:
			{
				// The empty-list dialog opens only once the menu has finished opening; any button
				// on it switches to the friend menu in 1001.
				if (!openRequest)
				{
					menuActive = true;
					m_dialog = Dialog.Open1B("DLG_NO_POST", "BTN_OK", true);
					m_Mode++;
				}
			}
			break;

			case 1001:
			{
				if (DlgButton.None != m_dialog.button)
				{
					MainMenu.Instance.ChangeMenu(UIMainMenu.MENU_MODE.FRIEND_MENU, true);
					WaitClose();
				}
			}
			break;

			case 2000:
			{
				// Only OK advances here, since the dialog was opened with one button.
				if (DlgButton.Ok == m_dialog.button)
				{
					m_Mode++;
				}
			}
			break;

			case 2001:
			{
				StartCoroutine(Singleton<ComManager>.Instance.GetFriends());
				m_Mode++;
			}
			break;

			case 2002:
			{
				if (ComManager.IsEnd())
				{
					if (ComManager.m_LastError == CommunicationRTD.PROC_CODE.RESTART)
					{
						StartRedownloadMDB(2001);
					}
					else
					{
						m_Mode = 705;
					}
				}
			}
			break;
			
			// ₦ MDB—p‚ÌÄDl‚ª—§‚Á‚Ä‚¢‚é‚Æ‚«
			case 30000:
			{
				// Waits for the master data download and its post-processing to end before
				// resuming.
				if (MMCommons.IsRunningPostProcess_GetMasterHashCheck() == false)
				{
					m_Mode = m_ReturnModeAfterRedownloadMDB;
				}
			}
			break;
		}
	}
	
	void StartRedownloadMDB(int nextModeAfterRedownloadMDB)
	{
		// A result other than RESTART jumps straight to the given mode, with no download.
		if (ComManager.m_LastError != CommunicationRTD.PROC_CODE.RESTART)
		{
			m_Mode = nextModeAfterRedownloadMDB;
			return;
		}
	
		// Mode 30000 and the resume mode are set after the download starts, so the next Update
		// polls it.
		MMCommons.StartRedownloadMasterDB(this);
		m_Mode = 30000;
		m_ReturnModeAfterRedownloadMDB = nextModeAfterRedownloadMDB;
	}
	
	// ============================================================
	//	Menu
	// ============================================================
	public void CreateFriendMenu()
	{
		// With no requests a fresh empty list is made and no panel is built.
		if ((ClientData.m_FriendsPost == null) || (ClientData.m_FriendsPost.Count == 0))
		{
			m_List = new List<FriendPanel>(100);
			return;
		}
		
		if (m_List != null)
		{
			m_List.Clear();
		}
		else
		{
			m_List = new List<FriendPanel>(100);
		}
		
		m_DragPanel.ResetPosition();
		
		Transform boxItem = null;
		for (int i = 0; i < ClientData.m_FriendsPost.Count; ++i)
		{
			// The first entry reuses the template itself and later entries are clones; names are
			// the three-digit index, so 7 becomes "007".
			if (m_List.Count == 0)
			{
				boxItem = m_OriginalButton;
			}
			else
			{
				boxItem = (Transform)Instantiate(m_OriginalButton, Vector3.zero, Quaternion.identity);
				boxItem.parent = m_OriginalButton.parent;
				boxItem.localPosition = Vector3.zero;
				boxItem.localScale = Vector3.one;
			}
			
			boxItem.name = string.Format("{0:000}", m_List.Count);
			FriendPanel panel = boxItem.GetComponent<FriendPanel>();

			panel.Setup(ClientData.m_FriendsPost[i], false);
			// Index i and this gameObject are passed so presses on the unit panel report back to
			// this menu.
			panel.unitPanel.ReadyButton(i, null, null, "UnitLong", gameObject);
			
			m_List.Add(panel);
		}
		
		m_Grid.repositionNow = true;
	}
	
	// ƒfBźƒŒƒNƒgƒŠƒXƒgXV
	public void ResetFriendMenu()
	{
		if ((ClientData.m_FriendsPost == null) || (ClientData.m_FriendsPost.Count == 0))
		{
			m_List.Clear();
			return;
		}
		
		// Œ»Ý’²ĺ‘¤‰Š‚Ì‘‚ð‚ăŠƒXƒg‚ć‚čl‚¢ꇂ˜ß‚é
		FriendPanel friendPanel;
		// Trims panels from the end but always keeps the first one, so the template survives; for
		// example, 5 panels and 2 requests destroys indexes 4, 3 and 2.
		while ((m_List.Count > 1) && (m_List.Count > ClientData.m_FriendsPost.Count))
		{
			friendPanel = m_List[m_List.Count - 1];
			m_List.Remove(friendPanel);
			DestroyObject(friendPanel.gameObject);
		}
		
		// Œ»Ý’²ĺ‘¤‰Š‚Ì‘˜f‚̉Šú‰»
		Transform boxItem = null;
		// Grows the list by cloning the template until there is one panel per request.
		while(m_List.Count < ClientData.m_FriendsPost.Count)
		{
			boxItem = (Transform)Instantiate(m_OriginalButton, Vector3.zero, Quaternion.identity);
			boxItem.parent = m_OriginalButton.parent;
			boxItem.localPosition = Vector3.zero;
			boxItem.localScale = Vector3.one;
						
			friendPanel = boxItem.GetComponent<FriendPanel>();		
			m_List.Add(friendPanel);
		}

		// Setup
		boxItem = null;
		// Every panel is renamed and rebound to the request at its own index, so removals shift
		// the remaining data up.
		for (int j = 0; j < ClientData.m_FriendsPost.Count; j++)
		{
			boxItem  = m_List[j].transform;
			boxItem.name = string.Format("{0:000}", j);				
			
			m_List[j].Setup(ClientData.m_FriendsPost[j], false);
			m_List[j].unitPanel.ReadyButton(j, null, null, "UnitLong", gameObject);
		}	
		
		m_Grid.repositionNow = true;
	}
	
	/// <summary>
	/// UI callback for the accept-all button; the sound plays here, while ClickReject plays none.
	/// </summary>
	public void ClickBatch()
	{
		isClickBatch = true;
		Singleton<SoundManager>.Instance.PlaySE(SoundManager.SEID.SEIDButtonOK);
	}

	public void ClickReject()
	{
		isClickReject = true;
	}
}
