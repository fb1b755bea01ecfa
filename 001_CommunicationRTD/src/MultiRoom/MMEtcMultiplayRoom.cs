/*
 * Shows the helper selection list. Update fetches the helper list unless the cached one is
 * current. CreateRoomMenu then builds one row per helper: the first row reuses a template button
 * and the rest are clones, each wrapped in a MultiRoom.Room that fills in its labels and sprites.
 * Clicking a row's "A" part picks that helper and moves on to confirmation, and its "B" part or a
 * long press opens unit details. The reload button refetches the list behind out/in animations and
 * stays hidden for 7 seconds after use. An empty list skips straight to confirmation with no
 * helper.
 */
using UnityEngine;

public class MMEtcMultiplayRoom : UIMenuCtrl
{
	public UIDraggablePanel m_DragPanel = null;
	public UIGrid			m_Grid = null;
	public Transform		m_OriginalButton = null;

	/// <summary>
	/// Rows in display order; the first row's transform is m_OriginalButton itself, so teardown
	/// destroys every row but that one.
	/// </summary>
	System.Collections.Generic.List<MultiRoom.Room> m_List = null;
	
	public GameObject m_ListAnimRoot = null;
	public GameObject m_ListReloadButton = null;
	private Dialog m_Dialog = null;
	/// <summary>
	/// MinValue means no reload yet; IsHelpersReloadActive treats that as available.
	/// </summary>
	private System.DateTime m_ReloadHideStart = System.DateTime.MinValue;
	
	// Use this for initialization
	protected override void Start()
	{
		base.Start ();
		
		m_ReloadHideStart = System.DateTime.MinValue;
	}

	public override void Reset()
	{
		base.Reset();
		
		m_MyMode = UIMainMenu.MENU_MODE.ETC_MULTIPLAY_ROOM;
		m_BackMode = UIMainMenu.MENU_MODE.ETC_MULTIPLAY_MENU;
		
		m_TitleKey			= "MT_MULTI_ROOM";
		m_UnderMessageKey	= "MS_MULTI_ROOM";
		m_HelpKey			= "MH_MULTI_ROOM";


		// Destroys only the cloned rows and keeps the template, because CreateRoomMenu reuses it
		// as the first row.
		if (m_List != null && m_List.Count > 0)
		{
			for (int i = 0; i < m_List.Count; ++i)
			{
				if (m_OriginalButton != m_List[i].m_Transform)
				{
					Destroy(m_List[i].m_Transform.gameObject);
				}
			}

			m_List.Clear();
			Util.GcCollect();
		}

		m_DragPanel.ResetMomentum();
}

	public void CreateRoomMenu()
	{
		// With no helpers the list is left empty; mode 50 then takes the empty path to mode 5000.
		if (ClientData.m_Helpers == null || ClientData.m_Helpers.Length == 0)
		{
			m_List = new System.Collections.Generic.List<MultiRoom.Room>(20);
			return;
		}


		if (m_List != null)
		{
			m_List.Clear();
		}
		else
		{
			m_List = new System.Collections.Generic.List<MultiRoom.Room>(20);
		}

		Transform instance = null;
		for (int i = 0; i < ClientData.m_Helpers.Length; ++i)
		{
			// The first helper reuses the template; each later helper is a clone under the same
			// parent, and repositionNow lets the grid lay the clones out.
			if (m_List.Count == 0)
			{
				instance = m_OriginalButton.transform;
			}
			else
			{
				instance = Object.Instantiate(m_OriginalButton, Vector3.zero, Quaternion.identity) as Transform;
				instance.parent = m_OriginalButton.parent;
				instance.localPosition = Vector3.zero;
				instance.localScale = Vector3.one;
			}

			// Rows are named by their index, zero-padded to three digits (0 gives "000", 12 gives
			// "012"); mode 100 finds the clicked row by matching this name against
			// lastHitParentObjName.
			instance.name = string.Format("{0:000}", m_List.Count);
			MultiRoom.Room instRoom = new MultiRoom.Room();
			instRoom.Setup(instance, ClientData.m_Helpers[i], gameObject);
			m_List.Add(instRoom);
		}
		m_Grid.repositionNow = true;
	}

	// Update is called once per frame
	protected void Update()
	{
		if (BaseUpdate() == false)
		{
			return;
		}
		
		switch (m_Mode)
		{
		case 0:
			// Skips the network fetch when the cached helper list is already current.
			if (ClientData.IsNewestHelpers())
			{
				m_Mode = 50;
				break;
			}

			StartCoroutine(Singleton<ComManager>.Instance.GetHelpers());
			m_Mode++;
			break;

		case 1:
			if (ComManager.IsEnd())
			{
				m_Mode = 50;
			}
			break;

		case 50:
			// Hides the reload button while the 7-second cooldown runs; mode 100 shows it again
			// once the cooldown ends.
			if (IsHelpersReloadActive() == false)
			{
				m_ListReloadButton.SetActiveRecursively(false);
			}

			CreateRoomMenu();

			// With no helpers, mode 5000 hides the template, opens the menu and forwards to
			// confirmation with m_HelperData null.
			if (ClientData.m_Helpers == null || ClientData.m_Helpers.Length == 0)
			{
				MainMenu.m_HelperData = null;
				m_Mode = 5000;
				break;
			}
			m_Mode++;
			break;

		case 51:
			if (UIMenuCtrl.m_CloseMenuCount == 0)
			{
				Open();
				m_Mode++;
			}
			break;

		case 52:
			if (openRequest == false)
			{
				menuActive = true;
				m_Mode = 100;
			}
			break;

		case 100:
			// ヘルパーリストリロードボタンのアクティベートチェック
			if (m_ListReloadButton.activeSelf == false && IsHelpersReloadActive())
			{
				m_ListReloadButton.SetActiveRecursively(true);
			}

			if (isClick)
			{
				// "A" is a row's pick part: the row is found by its parent's name, and a click
				// that matches no row leaves the mode at 100.
				if (lastHitObjName == "A")
				{
					int listIndex = -1;
					for (int i = 0; i < m_List.Count; ++i)
					{
						if (m_List[i].m_Transform.name != lastHitParentObjName)
						{
							continue;
						}

						listIndex = i;
						break;
					}

					if (listIndex == -1)
					{
						break;
					}

					MainMenu.m_HelperData = m_List[listIndex].m_HelperData;
					
					// Quests with a party size of 6 go to their own confirmation menu; all others
					// are sent to the parent UI.
					if (MainMenu.m_SelectedQuest.PT_NUM == 6)
					{
						MainMenu.Instance.ChangeMenu(UIMainMenu.MENU_MODE.QUEST_CONFIRM_6);
					}
					else
					{
						parentUI.SendMessage("Helper2Confirm");
					}

					// Mode 101 then only waits for the close request.
					m_Mode++;
				}
				else if (lastHitObjName == "B")
				{
					// "B" opens the detail view for the helper's unit, flagged as a helper before
					// it is passed on.
					UnitPanel unitPanel = lastHitParentGO.GetComponentInChildren<UnitPanel>();
					if (null != unitPanel)
					{
						unitPanel.unit.isHelper = true;
						MMUnitDetail.SetUnitData(unitPanel.unit);
						parentUI.SendMessage("UnitDetail");
						m_Mode++;
					}
				}
				ResetButton();
			}
			else if (isLongPress)
			{
				// 閉じるボタン有効中はページ移動無し
				if(Singleton<ResidentManager>.Instance.m_DialogCollider.enabled)
				{
					ResetButton();
					break;
				}

				if (null != longPressButton)
				{
					UnitPanel unitPanel = longPressedGO.GetComponent<UnitPanel>();
					if (null != unitPanel)
					{
						unitPanel.unit.isHelper = true;
						MMUnitDetail.SetUnitData(unitPanel.unit);
						parentUI.SendMessage("UnitDetail");
						m_Mode++;
					}
				}
				ResetButton();
			}
			else
			{
				if (closeRequest)
				{
					Close();
				}
				else if (!MainMenu.Instance.UpdateLoginReset())
				{
					MainMenu.Instance.UpdateQuestListReset();
				}				
			}
			break;

		case 101:
			if (closeRequest)
			{
				Close();
			}
			break;

		case 5000:
			if (UIMenuCtrl.m_CloseMenuCount == 0)
			{
				m_OriginalButton.gameObject.SetActiveRecursively(false);
				Open();
				m_Mode++;
			}
			break;

		case 5001:
			if (openRequest == false)
			{
				menuActive = true;
				if (MainMenu.m_SelectedQuest.PT_NUM == 6)
				{
					MainMenu.Instance.ChangeMenu(UIMainMenu.MENU_MODE.QUEST_CONFIRM_6);
				}
				else
				{
					parentUI.SendMessage("Helper2Confirm");
				}
				WaitClose();
			}
			break;

		// リロード中
		case 1000:
			// Waits for the UI_out animation started by ClickChange, then holds back delayed
			// dialogs while the list is fetched again.
			if (!m_ListAnimRoot.animation.isPlaying)
			{
				ComManager.m_DelayDialogLock = true;

				StartCoroutine(Singleton<ComManager>.Instance.GetHelpers());
				m_Mode++;
			}
			break;

		// リロード終了待ち
		case 1001:
			if (ComManager.IsEnd())
			{
				ComManager.m_DelayDialogLock = false;

				// Same teardown as Reset, so the rebuilt list starts from the template alone.
				if (m_List != null && m_List.Count > 0)
				{
					for (int i = 0; i < m_List.Count; ++i)
					{
						if (m_OriginalButton != m_List[i].m_Transform)
						{
							Destroy(m_List[i].m_Transform.gameObject);
						}
					}

					m_List.Clear();
					Util.GcCollect();
				}

				m_DragPanel.ResetMomentum();
				CreateRoomMenu();
				m_Mode++;
			}
			break;

		// UI INしてから消したモーダルを復元する
		case 1002:
			m_ListAnimRoot.animation.Play("UI_in");
			// Closes the loading dialog that ClickChange opened.
			m_Dialog.CloseRequest();
			m_Mode++;
			break;

		// UIin再生終了待ち
		case 1003:
			if (!m_ListAnimRoot.animation.isPlaying)
			{
				// A reload that returns no helpers takes the same empty path as the first load.
				if (ClientData.m_Helpers == null || ClientData.m_Helpers.Length == 0)
				{
					MainMenu.m_HelperData = null;
					m_Mode = 5000;
					break;
				}

				m_Mode = 100;
			}
			break;
		}
	}

	// 更新ボタン
	public void ClickChange()
	{
		// Reload is accepted only while the list is idle in mode 100; recording the time starts
		// the 7-second cooldown.
		if (m_Mode == 100)
		{
			Singleton<SoundManager>.Instance.PlaySE(SoundManager.SEID.SEIDButtonOK);

			m_Dialog = Dialog.OpenLoading("HELPER_RELOADING");
			m_ListAnimRoot.animation.Play("UI_out");
			m_ListReloadButton.SetActiveRecursively(false);
			m_ReloadHideStart = ClientData.GetNowTime();
			m_Mode = 1000;
		}
	}

	public bool IsHelpersReloadActive()
	{
		if (m_ReloadHideStart == System.DateTime.MinValue)
		{
			return true;
		}

		// TotalSeconds is fractional: after a reload at time t, this returns false at t+6.5s and
		// true from t+7s onward.
		double intervalTime = (ClientData.GetNowTime() - m_ReloadHideStart).TotalSeconds;
		if (intervalTime >= 7.0)
		{
			return true;
		}

		return false;
	}
}


namespace MultiRoom
{
	[System.Serializable]
	public class Room
	{
		public Transform m_Transform = null;
		public CommunicationRTD.HelperData	m_HelperData = null;
		public UnitPanel					m_UnitPanel = null;


		public void Setup(Transform trans, CommunicationRTD.HelperData helper, GameObject go)
		{
			m_Transform = trans;
			m_HelperData = helper;
			m_UnitPanel = trans.GetComponentInChildren<UnitPanel>();

			// The unit panel is built from the helper's unit; its long-press message "UnitLong" is
			// sent to the menu object passed in as go.
			m_UnitPanel.Setup(ClientData.CreateUnitFromHelper(helper), -1, false, false, false, UnitPanel.FUNC.DETAIL);
			m_UnitPanel.ReadyButton(0, null, null, "UnitLong", go);

			MultiNumber rankNum = trans.GetComponentInChildren<MultiNumber>();
			rankNum.SetNumber(helper.rank);

			UILabel[] child = trans.GetComponentsInChildren<UILabel>();
			for (int i = 0; i < child.Length; ++i)
			{
				if (child[i].name == "Label_username")
				{
					child[i].text = helper.user_name;
				}
				else if (child[i].name == "Label_lv")
				{
					child[i].text = GameText.Get("MMU_LV") + helper.unit_level;
				}
				else if (child[i].name == "Label_FriendPointNumber")
				{
					// Friend points are 0 when helper.friend_point is set, otherwise 10 for a
					// friend and 5 for anyone else; for example, friend_point false and friend
					// true shows "10".
					int fpNum=0;
					if(!helper.friend_point){
						if(!helper.friend){
							fpNum = 5;
						}else{
							fpNum = 10;
						}
					}
					child[i].text = string.Empty+ fpNum;
				}
			}

			UISprite[] sprite = trans.GetComponentsInChildren<UISprite>();
			for (int i = 0; i < sprite.Length; ++i)
			{
				// The friend flag controls both whether the friend tag shows and which background
				// sprite is used.
				if (sprite[i].name == "friendTag")
				{
					if (helper.friend)
					{
						sprite[i].enabled = true;
					}
					else
					{
						sprite[i].enabled = false;
					}
				}

				else if (sprite[i].name == "background")
				{
					if (helper.friend)
					{
						sprite[i].spriteName = "main_zabuton_neo";
					}
					else
					{
						sprite[i].spriteName = "main_zabuton_nofriend";
					}
				}
			}
		
		}
	}
}
