/*
 * Lists the friend applications held in ClientData.m_FriendsApply and removes entries by sending
 * DeleteFriend for the chosen user IDs, driven by numeric m_Mode states in Update. The list is
 * fetched unless ClientData reports it is current, icons are loaded, and m_OriginalButton is
 * cloned into one panel per entry. Taps then lead to single removal (500s), removal of all entries
 * (700s, started by ClickBatch) or unit detail on long press. An empty list shows a dialog and
 * returns to the friend menu. Instance is set in Awake and cleared in OnDestroy.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class MMFriendApply : UIMenuCtrl {
	public static MMFriendApply Instance;
	public UIDraggablePanel m_DragPanel;
	public UIGrid m_Grid;
	public Transform m_OriginalButton;

	List<FriendPanel> m_List;
	/// <summary>
	/// The panel whose entry is being confirmed and removed; it is cleared after the request ends.
	/// </summary>
	FriendPanel m_SelectPanel;	// 選択中か

	Dialog m_dialog;
	/// <summary>
	/// Set by ClickBatch and consumed in mode 100; it is reset whenever mode 100 is re-entered, so
	/// an earlier press does not fire later.
	/// </summary>
	bool isClickBatch;
	//======================================

	void Awake()
	{
		Instance = this;
	}
	void OnDestroy()
	{
		Instance = null;
	}

	/// <summary>
	/// Called after the server request ends: the entry is dropped locally and the panels are
	/// re-bound to the shorter list.
	/// </summary>
	void DeleteFriendCache(FriendPanel fp)
	{
		ClientData.m_FriendsApply.Remove(fp.friendData);

		ResetFriendMenu();
		m_Grid.repositionNow = true;
	}

	protected override void Start () {
		base.Start();	
	}
        public override void Reset()
        {
        base.Reset();
        m_MyMode = UIMainMenu.MENU_MODE.FRIEND_APPLY;
        m_BackMode = UIMainMenu.MENU_MODE.FRIEND_MENU;

        m_TitleKey = "MT_FRIEND_APPLY";
        m_UnderMessageKey = "MS_FRIEND_APPLY";
        m_HelpKey = "MH_FRIEND_APPLY";
		
		// Destroys every cloned panel but keeps m_OriginalButton, which CreateFriendMenu reuses as
		// the first panel.
		if( m_List != null && m_List.Count > 0 ){
			for(int j=0;j<m_List.Count;j++){
				if( m_OriginalButton != m_List[j].transform ){
					UnityEngine.Object.Destroy(m_List[j].transform.gameObject);
				}
			}
			m_List.Clear();
			Util.GcCollect();
		}
		m_DragPanel.ResetMomentum();
	}

	protected void Update () {
		if (!BaseUpdate()) return;
		switch(m_Mode)
		{
			case 0:
				// A current list skips straight to mode 3; otherwise mode 1 sends the fetch and
				// mode 2 waits for it.
				if(ClientData.IsNewestFriends()) m_Mode = 3;
				else m_Mode++;
				break;
			case 1:
				StartCoroutine(Singleton<ComManager>.Instance.GetFriends());
				m_Mode++;
				break;
			case 2://==============================================================================================================================
				if( ComManager.IsEnd() ) { 
					// After RESTART the master DB is downloaded again, and mode 30000 then returns
					// to mode 1 to fetch again.
					if(ComManager.m_LastError == CommunicationRTD.PROC_CODE.RESTART) {
						// 参照マスターデータ差し替え処理
						MMCommons.StartRedownloadMasterDB(this);
						m_Mode = 30000;
					} else m_Mode++;
				}
                break;
			case 3:
				if (m_CloseMenuCount == 0) {
					// With no applications, the template is hidden, tabs and help are disabled,
					// and mode 1000 shows the empty-list dialog after opening.
					if (ClientData.m_FriendsApply == null || ClientData.m_FriendsApply.Count == 0) {
						m_OriginalButton.gameObject.SetActiveRecursively(false);
						
						MainMenu.Instance.SetTabActive(false);
						
						m_HelpKey = null;
						m_Mode = 1000;
						
						Open();
					}
					else {
						Singleton<IconAssetBundleManager>.Instance.SetRequestUnitIconByFriendsApply();
						Singleton<IconAssetBundleManager>.Instance.SetRequestAcceIconByFriendsApply();
						m_Mode++;
					}
				}
				break;
			case 4:
				// Panels are built only after the unit and accessory icon requests have finished
				// loading.
				if(!Singleton<IconAssetBundleManager>.Instance.IsLoading()){
					CreateFriendMenu();
					Open();
					m_Mode++;
				}
				break;
			case 5:
				if (!openRequest) {//OpenがyeildReturn処理なので、処理が終了するまで無限ループして待たせる処理
					m_Mode = 100;
					
					this.menuActive = true;
					
					isClickBatch = false;
				}
				break;
			case 100://=====================================================================================================
				if (isClick) {
					// Only a tap on Button_01 selects; its FriendPanel is searched among the
					// children of the hit object's parent.
					if (lastHitObjName == "Button_01") {
						Singleton<SoundManager>.Instance.PlaySE(SoundManager.SEID.SEIDButtonOK);
						
						FriendPanel fp = lastHitParentGO.GetComponentInChildren<FriendPanel>();
						if( null != fp ){
							m_SelectPanel = fp;
							m_Mode = 500;
						}
					}
					ResetButton();
				} else if (isLongPress) {	// 長押しがあればユニット詳細
					
					// ダイアログ表示中は長押しを禁止
					if (Singleton<ResidentManager>.Instance.m_DialogCollider.enabled == true){
						ResetButton();
						break;
					}
					
					if (null != longPressButton) {
						UnitPanel unitPanel = longPressedGO.GetComponent<UnitPanel>();
						if( null != unitPanel )
						{
							unitPanel.unit.isHelper = true;
							MMUnitDetail.SetUnitData( unitPanel.unit );
							
							MainMenu.Instance.UnitDetail();
							WaitClose();
						}
					}
					ResetButton();
				} else if (isClickBatch) {
					isClickBatch = false;
					m_Mode = 700;
				} else if (closeRequest ) {
					Close(true);
				}
                break;
			case 500:
				// Mode 500 builds the confirmation from the selected user name; 501 polls until Ok
				// or Cancel.
				string msg = string.Format(GameText.Get("DLG_APPLY_CONFIRM"), m_SelectPanel.friendData.user_name);
				m_dialog = Dialog.Open2B_Direct(msg, "BTN_OK", "BTN_CANCEL", true);
				m_Mode++;
				break;
			case 501:
				if(m_dialog.button == DlgButton.Ok){
					uint[] user_ids = new uint[1];
					user_ids[0] = m_SelectPanel.friendData.user_id;
					StartCoroutine( Singleton<ComManager>.Instance.DeleteFriend( user_ids ) );
					m_Mode++;
				} else if(m_dialog.button == DlgButton.Cancel) {
					m_Mode = 100;
					isClickBatch = false;
				}
				break;
			case 502:
				// Once the request ends, the entry is removed locally; when no panels remain, the
				// menu backs out.
				if (ComManager.IsEnd()) {
					DeleteFriendCache(m_SelectPanel);
					m_SelectPanel = null;
					
					if (m_List.Count == 0) {
						MainMenu.Instance.MenuBack();
						WaitClose();
					} else {
						m_Mode = 100;
						isClickBatch = false;
					}
				}
				break;
			case 700:
				m_dialog = Dialog.Open2B("DLG_APPLY_BATCH", "BTN_OK", "BTN_CANCEL", true);
				m_Mode++;
				break;
			case 701:
				if(m_dialog.button == DlgButton.Ok){
					// Sends every listed user ID in one request; mode 702 clears the local list
					// and backs out.
					uint[] user_ids = new uint[ClientData.m_FriendsApply.Count];
					for (int i=0;i<ClientData.m_FriendsApply.Count;i++){
						user_ids[i] = ClientData.m_FriendsApply[i].user_id;
					}
					StartCoroutine( Singleton<ComManager>.Instance.DeleteFriend( user_ids ) );
					m_Mode++;
				} else if(m_dialog.button == DlgButton.Cancel) {
					m_Mode = 100;
					isClickBatch = false;
				}
				break;
			case 702:
				if (ComManager.IsEnd()) {
					ClientData.m_FriendsApply.Clear();
					m_SelectPanel = null;
					MainMenu.Instance.MenuBack();
					WaitClose();
				}
				break;
			case 1000:
				// Waits for Open to finish before showing the dialog.
				if(openRequest){
					// ダイアログを開く前にタッチ等を防止				
					break;
				}
				this.menuActive = true;	// ダイアログはボタンが選択できるので動作中にTrueでいい
				
				m_dialog = Dialog.Open1B("DLG_NO_APPLY", "BTN_OK", true);
				m_Mode++;
				break;
			case 1001:
				// Proceeds once the dialog button is anything other than DlgButton.No.
				if (m_dialog.button != DlgButton.No) {
					MainMenu.Instance.ChangeMenu(UIMainMenu.MENU_MODE.FRIEND_MENU, true);
					WaitClose();
				}
				break;
			case 30000:
				if(!MMCommons.IsRunningPostProcess_GetMasterHashCheck()) m_Mode = 1;
				break;
		}
	}
	/// <summary>
	/// The first entry reuses the template, and later entries are clones under the same parent.
	/// Names are the index padded to three digits, so the twelfth panel is "011". An empty source
	/// leaves an empty list.
	/// </summary>
	public void CreateFriendMenu(){
		if( ClientData.m_FriendsApply == null || ClientData.m_FriendsApply.Count == 0 ) {
			m_List = new List<FriendPanel>(100);
			return;
		}
		if( m_List != null ) {
			m_List.Clear();
		}else{
			m_List = new List<FriendPanel>(100);
		}
		Transform t = null;
		for(int i=0; i<ClientData.m_FriendsApply.Count;i++){
			if(m_List.Count == 0){
				t = m_OriginalButton.transform;
			} else {
				t = UnityEngine.Object.Instantiate(m_OriginalButton,Vector3.zero,Quaternion.identity) as Transform;
				t.parent = m_OriginalButton.parent;
				t.localPosition = Vector3.zero;
				t.localScale = Vector3.one;
			}
			t.name = string.Format("{0:000}",m_List.Count);
			FriendPanel c = t.GetComponent<FriendPanel>();
			c.Setup(ClientData.m_FriendsApply[i],false);
			c.unitPanel.ReadyButton(i,null,null,"UnitLong",this.gameObject);
			m_List.Add(c);
		}
		m_Grid.repositionNow = true;
	}
	
	/// <summary>
	/// Trims panels from the end but never below one, so the template at index 0 stays. It then
	/// re-binds the rest in order; for example, 4 panels and 2 entries destroy the last two and
	/// re-bind 0 and 1. With no entries, the list is cleared without destroying objects.
	/// </summary>
	public void ResetFriendMenu(){
		m_DragPanel.ResetPosition();
		if( ClientData.m_FriendsApply == null || ClientData.m_FriendsApply.Count == 0 ) {
			m_List.Clear();
			return;
		}
		
		// 同数にまで削減する
		while( m_List.Count > 1 && m_List.Count > ClientData.m_FriendsApply.Count ) {
			FriendPanel c = m_List[m_List.Count-1];
			m_List.Remove(c);
			UnityEngine.Object.Destroy(c.gameObject);
		}
		
		Transform t = null;
		for(int i=0; i<ClientData.m_FriendsApply.Count;i++){
			t = m_List[i].transform;
			t.name = string.Format("{0:000}",i);
			m_List[i].Setup(ClientData.m_FriendsApply[i],false);
			m_List[i].unitPanel.ReadyButton(i,null,null,"UnitLong",this.gameObject);
		}
		m_Grid.repositionNow = true;
		
		// 選択中の情報があったら決定を戻す
		if( m_SelectPanel != null ) {
			m_SelectPanel = null;
			ResetButton();
		}
	}

	/// <summary>
	/// Plays the OK sound and raises the flag that mode 100 turns into the batch dialog.
	/// </summary>
	public void ClickBatch(){
		isClickBatch = true;
		Singleton<SoundManager>.Instance.PlaySE(SoundManager.SEID.SEIDButtonOK);
	}
}
