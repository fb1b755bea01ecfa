/*
 * Builds and runs the event area selection menu, with one banner per distinct parent area among
 * the quests open in the current category, sorted inside a draggable grid. Area objects are
 * pooled: m_List holds the areas on screen and m_FreeList the hidden ones, and GetFreeButton and
 * ReleaseButton move them between the two so banners are reused across rebuilds. Update drives a
 * mode machine. Mode 0 jumps to 500, which rebuilds the list and requests banner images for the
 * collected area ids. Modes 501 and 502 lead to 1 and 2, where the menu opens and then waits for
 * input (100), plays a pending talk (5000), or sends an empty list on to the normal area menu
 * (1000 to 1020). Downloaded images arrive through CallbackSetupBanner.
 */
using UnityEngine;
using System.Collections.Generic;
using AreaMenu;

public class MMAreaEvent : UIMenuCtrl
{
	public UIDraggablePanel m_DragPanel = null;
	public UIGrid m_Grid = null;
	public UIAreaBanner m_OriginalButton = null;
	public Transform m_ListRoot = null;
	/// <summary>
	/// Areas on screen, in sorted order. Mode 100 finds a clicked area by matching its index here
	/// against the object name.
	/// </summary>
	private List<Area> m_List = null;

	// 各エリアで取ったアレイ番号
	private List<int> m_AreaIdList = new List<int>();
	private Dialog m_dialog = null;

	/// <summary>
	/// List size from the last build. The drag panel is only reset when this count changes.
	/// </summary>
	private int m_AreaCount = 0;

	//-----------------------------------------------
	//エリア追加
	private List<Area> m_FreeList = new List<Area>(40);
	/// <summary>
	/// Scratch list that ClearMenuList uses to take a snapshot of m_List, because ReleaseButton
	/// removes entries from m_List.
	/// </summary>
	private List<Area> m_delList = new List<Area>(40);

	public UIAtlas m_Com_Atlas = null;
	public UIAtlas m_UI_Atlas = null;
	public UISprite m_AreaChangeButton = null;
	/// <summary>
	/// Set in CreateAreaMenu from whether category 30000 is open.
	/// </summary>
	private bool m_GoSpecialArea = false;

	public float m_AreaIconOffsetR = 20.0f;
	public float m_AreaIconOffsetL = -5.0f;

	//-----------------------
	//	Method
	//-----------------------
	void Awake()
	{
		m_List = new List<Area>(256);
	}

	void OnDestroy()
	{
		// Both pools are released, because hidden areas in m_FreeList also own a cloned material.
		ReleaseAreaList( ref m_List );
		ReleaseAreaList( ref m_FreeList );
	}

	//エリアのリストを解放する
	private void ReleaseAreaList(
		ref List<Area> list  //解放するリストへの参照
	){
		if ( list != null ){
			foreach( Area area in list ){
				area.Release();
			}
			list.Clear();
			// The list is passed by ref, so this sets the caller's field to null.
			list = null;
		}
	}
	
	protected override void Start()
	{
		base.Start();
	}

	/// <summary>
	/// The very first area, when both lists are empty, takes the template banner itself. Later
	/// areas with an empty pool clone the template under m_ListRoot. Otherwise the first pooled
	/// area is taken out and shown again. A new Area gets its own material clone straight away.
	/// </summary>
	private Area GetFreeButton()
	{
		Area obj = null;
		
		if (m_List.Count == 0 && m_FreeList.Count == 0)
		{
			obj = new Area();
			obj.SetupTransformOnly( m_OriginalButton );
			obj.SetupBgMaterial( Singleton<EventAreaBannerManager>.Instance.m_DefaultMaterial );
		}
		else
		if (m_FreeList.Count == 0)
		{
			obj = new Area();
			UIAreaBanner button = Object.Instantiate(m_OriginalButton) as UIAreaBanner;
			Transform tr = button.transform;
			tr.parent = m_ListRoot;
			// Local position and scale are reset after reparenting so the clone sits in its new
			// parent's space.
			tr.localPosition = Vector3.zero;
			tr.localScale = Vector3.one;
			obj.SetupTransformOnly( button );
			obj.SetupBgMaterial( Singleton<EventAreaBannerManager>.Instance.m_DefaultMaterial );
		}
		else
		{
			obj = m_FreeList[0];
			m_FreeList.RemoveAt(0);
			obj.m_Transform.gameObject.SetActiveRecursively (true);
		}
		return obj;
	}
	
	/// <summary>
	/// The area keeps its banner and material while in the pool. Only its texture reference is
	/// cleared and its widgets hidden.
	/// </summary>
	private void ReleaseButton(Area area)
	{
		area.RemoveTexture();
		area.SetActive(false);
		m_List.Remove(area);
		m_FreeList.Add(area);
	}

	public override void Reset()
	{
		base.Reset();

		m_MyMode = UIMainMenu.MENU_MODE.SELECT_AREA_EVENT;

		// From a map, Back returns to that map. From quest selection, it returns to whichever map
		// is visible. Otherwise it uses the last map choice.
		switch (MainMenu.Instance.m_BeforeMode)
		{
		case UIMainMenu.MENU_MODE.WORLD_MAP:
		case UIMainMenu.MENU_MODE.FIELD_MAP:
			m_BackMode = MainMenu.Instance.m_BeforeMode;
			break;
		case UIMainMenu.MENU_MODE.SELECT_QUEST:
			m_BackMode = (UIWorldMap.IsVisible()) ? UIMainMenu.MENU_MODE.WORLD_MAP : UIMainMenu.MENU_MODE.FIELD_MAP;
			break;
		default:
			m_BackMode = (ClientData.m_useLastMapWorld) ? UIMainMenu.MENU_MODE.WORLD_MAP : UIMainMenu.MENU_MODE.FIELD_MAP;
			break;
		}

		m_TitleKey = "MT_EVENT_AREA";
		m_UnderMessageKey = "MS_EVENT_AREA";
		m_HelpKey = "MH_EVENT_AREA";

		// The list is emptied on every reset and rebuilt in mode 500 of Update.
		ClearMenuList();

		m_DragPanel.ResetMomentum();
	}

	private void ClearMenuList()
	{
		if (m_List != null && m_List.Count > 0)
		{
			//ものによって演出有りだったり無しだったりするけど一旦ここでクリアかけちゃう
			//ここでリストクリアかけちゃうと任意のタイミングでメニューボタン増やしたり減らしたり出来ない(追加演出の為に)のだけど・・・
			List<AreaMenu.Area> tempList = m_delList;
			// A copy is iterated because ReleaseButton removes each area from m_List.
			tempList.Clear();
			for( int i = 0 ; i < m_List.Count ; i++ ){
				tempList.Add(m_List[i]);
			}
			
			for (int i = 0; i < tempList.Count; ++i)
			{
				AreaMenu.Area obj = tempList[i];
				ReleaseButton(obj);
			}
			tempList.Clear();
			m_List.Clear();
		}
	}
	
	protected void Update()
	{
		if (!BaseUpdate())
		{
			return;
		}
		switch (m_Mode)
		{
		case 0:
			m_Mode = 500;
			ClientData.m_useLastEventList = true;
			break;
		case 1:
			if (m_CloseMenuCount == 0)
			{
				Open();
				m_Mode = 2;
			}
			break;
		case 2:
			// Once the open animation has ended, an empty list goes to the no-area dialog. A
			// non-empty list goes to input mode, or to mode 5000 when a quest clear talk is
			// pending. The talk id is cleared even if no talk manager exists.
			if (openRequest == false)
			{
				menuActive = true;

				if( m_List.Count == 0 ){
					m_Mode = 1000;
				}else{
					m_Mode = 100;

					//クエストクリアエピソード挿入
					if( 0 < ClientData.m_QuestClearTalkID ){
						UITalkManager talkMgr = Singleton<UITalkManager>.Instance;
					
						if (null != talkMgr) {
							talkMgr.Play(ClientData.m_QuestClearTalkID, false);
							m_Mode = 5000;
						}
						ClientData.m_QuestClearTalkID = 0;
					}
				}
			}
			break;
		case 500:
			// Order of steps: clear the old banners, build the list (which fills m_AreaIdList),
			// set the callback before requesting and starting the download, then replace the
			// default textures with any images already available.
			Singleton<EventAreaBannerManager>.Instance.ClearBanners();
			CreateAreaMenu();
			Singleton<EventAreaBannerManager>.Instance.SetCallbackSetupBanner(CallbackSetupBanner);
			Singleton<EventAreaBannerManager>.Instance.RequestBanners(m_AreaIdList.ToArray());
			Singleton<EventAreaBannerManager>.Instance.StartDownload();
			UpdateBannerTexture();
			++m_Mode;
			break;
		case 501:
			// 次へ
			++m_Mode;
			break;
		case 502:
			// リストメニュー入場モードへ遷移
			m_Mode = 1;
			break;
		case 100:
		{
			// A click is matched by object name, which CreateAreaMenu set from the sorted
			// position. A hit on anything else leaves mode 100 with nothing done.
			if (isClick)
			{
				int buttonSerial = -1;

				for (int count = 0; count < m_List.Count; ++count)
				{
					if (m_List[count].m_Transform.name == lastHitObjName)
					{
						buttonSerial = count;
						break;
					}
				}
				
				if (buttonSerial == -1)
				{
					break;
				}

				// The area id is stored and the area's new flag is cleared when a master exists,
				// before the parent UI opens the quest menu.
				ClientData.SetQuestAreaID((uint)m_List[buttonSerial].m_QuestMaster.parent_area_id);
				ResetButton();

				if( m_List[buttonSerial].m_QuestAreaMaster != null ){
					ushort flag_no = m_List[buttonSerial].m_QuestAreaMaster.flag_no;
					ClientData.SetQuestAreaNewFlag(flag_no, false);
				}

				parentUI.SendMessage("QuestMenu");
			}
			else
			if (closeRequest)
			{
				CloseMenu();
			}
			else{
				//起動直後からログインまでの間にMD,IDあわせが行われ、
				//IDあわせが行われていた場合の対策
				if( !MainMenu.Instance.UpdateLoginReset() ){
					//クエストリスト選択画面の初期化前にログインが行われていた場合の対策
					MainMenu.Instance.UpdateQuestListReset();	
				}
			}
			break;
		}
		case 200:
			if (m_dialog.button != Dialog.Button.NONE)
			{
				m_Mode = 100;
			}
			break;
		case 1000:
			//エリアマスターデータが空だったり、該当のエリアにクエストマスタデータが無かったりすると
			//スペシャルエリアが出せなくてスクロールビューダメになるので、通常エリアに飛ぶように仕込む
			m_dialog = Dialog.Open1B("MMQ_NO_SP", "BTN_OK", true);
			m_Mode = 1010;
			break;
		// After the dialog is confirmed, the category changes to normal and the area menu is
		// switched. Mode 1020 then only waits for the close request.
		case 1010:
			if (m_dialog.button != Dialog.Button.NONE)
			{
				MainMenu.m_NowQuestCategory = MainMenu.QuestCategory.Category_Normal;
				MainMenu.Instance.AreaMenuSwitch();
				m_Mode = 1020;
			}
			break;
		case 1020:
			if (closeRequest)
			{
				CloseMenu();
			}
			break;
		case 5000:
			UITalkManager uiTalkManager = Singleton<UITalkManager>.Instance;
			// Input resumes when the talk has ended, or at once if there is no talk manager.
			if ( (null == uiTalkManager) || uiTalkManager.IsEnd()){
				m_Mode = 100;
				ResetButton();
			}
			break;
		default:
			break;
		}
	}

	/// <summary>
	/// Every close path in Update goes through here, so banner downloads stop together with the
	/// menu.
	/// </summary>
	void CloseMenu()
	{
		Singleton<EventAreaBannerManager>.Instance.StopDownload();
		Close(true);
	}

	// テクスチャ更新
	void UpdateBannerTexture()
	{
		// Each area's banner is looked up by parent area id. Areas whose banner has no image yet
		// keep the default texture set in CreateAreaMenu.
		foreach (var data in m_List)
		{
			EventAreaBanner banner = Singleton<EventAreaBannerManager>.Instance.GetBanner(data.m_QuestMaster.parent_area_id);
			if (banner != null && banner.m_Tex != null)
			{
				data.SetupBgTexture(banner.m_Tex);
			}
		}
	}

	// バナーダウンロード完了コールバック
	void CallbackSetupBanner(EventAreaBanner banner)
	{
		if (banner != null)
		{
			foreach (var data in m_List)
			{
				if (data.m_QuestAreaMaster == null)
				{
					continue;
				}

				// The banner is matched against the area master's id. Areas without a master are
				// skipped, and only the first match is updated.
				if (data.m_QuestAreaMaster.id == banner.m_AreaId && banner.m_Tex != null)
				{
					data.SetupBgTexture(banner.m_Tex);
					break;
				}
			}
		}
	}

	/**
	 * エリア内のクエストの新規クリアをカウントする
	 * 
	 * @param Area NEWフラグ等をくっつけるAreaクラスのインスタンス
	 * 
	 * @param QuestMaster Areaクラスにフラグを持たせるためのクエストマスター
	 * 
	 * @return    なし
	 */
	private void CheckQuestNewClear( Area area, MasterDataRTD.QuestMaster qMaster )
	{
		// Repeats the special event point check from Area.Setup for a single quest, so a quest
		// whose points fall short counts as NORMAL. The resulting status is added to the area's
		// counters.
		Area_STATUS area_status = Area.GetAreaStat(qMaster.flag_no);
		//追加判定 catapult結合判断
		if( 0 != qMaster.open_sp_event_id &&
			0 <  qMaster.open_sp_event_point &&
			area_status != Area_STATUS.CLEAR ){ //クリア済みなら終わり
			bool isFlag = false;
			
			int spec_cnt = ClientData.m_PlayerLogin.sp_event_point_list.Count;
			for( int i = 0; i < spec_cnt; ++i ){
				CommunicationRTD.SpEventPointList w_list
					= ClientData.m_PlayerLogin.sp_event_point_list[i];
				if( w_list.sp_event_id == qMaster.open_sp_event_id ){
					if( w_list.point >= qMaster.open_sp_event_point ){
						isFlag = true;
					}
					break; //スペシャルイベントIDが同じのが見つかれば終わり
				}
			}
			
			if( false == isFlag ){
				area_status = Area_STATUS.NORMAL;
			}
		}
		//catapult判定ここまで
		
		area.CountQuestNewClear(area_status);
	}

	public void CreateAreaMenu()
	{
		MasterDataRTD.QuestMaster[] qMaster = ClientData.GetQuestMaster();
		ClearMenuList();

		if (qMaster == null)
		{
			return;
		}

		int listSerial = 0;
		//UtilQuest.m_QuestActiveListのIndex用

		UtilQuest.QuestActiveCheckInitialize();
		//全クエスト開放発動中なら全開放

		m_AreaIdList.Clear();
		
		Transform tr = null;
		
		for (int count = 0; count < qMaster.Length; ++count)
		{
			// listSerial steps through UtilQuest.m_QuestActiveList alongside qMaster and moves on
			// only when the ids match, so the active list must follow master order. nowListSerial
			// indexes the remain-time and bonus lists for this quest.
			int nowListSerial = listSerial;
			if (DebugMenu.IsAllQuestUnlock() == false)
			{
				//全開放モードじゃないならリストの対象を精査
				if (qMaster[count].id != UtilQuest.m_QuestActiveList[nowListSerial])
				{
					continue;
				}
				else
				{
					++listSerial;
				}
			}

			// Division filter by category: Event needs 20000, Special needs 30000, and any other
			// category needs 10000.
			switch (MainMenu.m_NowQuestCategory)
			{
			case MainMenu.QuestCategory.Category_Event:
				if (qMaster[count].division != 20000)
				{
					continue;
				}
				break;
			case MainMenu.QuestCategory.Category_Special:
				if (qMaster[count].division != 30000)
				{
					continue;
				}
				break;
			default:
				if (qMaster[count].division != 10000)
				{
					continue;
				}
				break;
			}
			/*switch (MainMenu.m_NowQuestCategory)*/
			
			if (qMaster[count].parent_area_id == 0)
			{
				// Quests with parent area 0 get no banner.
				continue;
			}
			// If the area is already listed, this quest gets no banner of its own but is still
			// added to that area's counters.
			int areaCount = 0;
			for (; areaCount < m_List.Count; ++areaCount)
			{
				// エリア被り回避
				if (m_List[areaCount].m_QuestMaster.parent_area_id == qMaster[count].parent_area_id)
				{
					//リストに入れない場合でも新規クリアはカウントする為に判定
					//→getNewAreadyClearは未クリアのクエストは除外するのでカウントが正確ではなかった（溜まり場で見つけた為クリア出来なかった etc）
					CheckQuestNewClear(m_List[areaCount], qMaster[count]);
					break;
				}
			}
			
			if (areaCount != m_List.Count)
			{
				// エリア被りだから回避
				continue;
			}

			Area obj = GetFreeButton();
			tr = obj.m_Transform;

			string remainTimeLabel = " ";
			string attributeLabel = " ";

			// The remain-list value is read as ticks. The largest unit above 1 wins and is
			// truncated. Example: 90 minutes gives 1.5 hours, shown as 1 hour. Over one second but
			// under a minute shows 1 minute, and one second or less keeps the blank label.
			if (DebugMenu.IsAllQuestUnlock() == false)
			{
				//全開放モードじゃないならリストから時間を持ってくる
				System.TimeSpan remainTime = new System.TimeSpan(UtilQuest.m_QuestRemainList[nowListSerial]);
				//残り：残日時間＋

				if (remainTime.TotalDays > 1)
				{
					int remainDays = (int)remainTime.TotalDays;
					remainTimeLabel = string.Format(GameText.Get("MMA_DAYS"), remainDays);
				}
				else
				if (remainTime.TotalHours > 1)
				{
					int remainHours = (int)remainTime.TotalHours;
					remainTimeLabel = string.Format(GameText.Get("MMA_HOUR"), remainHours);
				}
				else
				if (remainTime.TotalMinutes > 1)
				{
					int remainMinutes = (int)remainTime.TotalMinutes;
					remainTimeLabel = string.Format(GameText.Get("MMA_MINUTES"), remainMinutes);
				}
				else
				if (remainTime.TotalSeconds > 1)
				{
					remainTimeLabel = string.Format(GameText.Get("MMA_MINUTES"), 1);
				}
			}
			obj.SetActive(true);
			// The default banner texture is applied just below and replaced later when the
			// downloads finish.
			obj.Setup(qMaster[count], remainTimeLabel, attributeLabel);
			int bonusAttr = UtilQuest.m_QuestAttribList[nowListSerial];
			obj.UpdateBonus(bonusAttr);

			//Textureの登録
			Texture2D tex = Singleton<EventAreaBannerManager>.Instance.GetDefaultTexture();
			obj.SetupBgTexture(tex);

			// エリアID登録
			m_AreaIdList.Add(obj.m_QuestMaster.parent_area_id);

			// The counters are reset after Setup and before this first quest is counted. Later
			// quests in the same area add on through the duplicate check above.
			obj.ResetQuestCount();
			CheckQuestNewClear(obj, qMaster[count]);
			m_List.Add(obj);
			
		}/*for (int count = 0; count < qMaster.Length; ++count)*/

		//special用ソート
		m_List.Sort(Compare_SpecialArea);
		for (int count = 0; count < m_List.Count; ++count)
		{
			tr = m_List[count].m_Transform;
			// UpdateStatus runs again here because the call inside Setup came before the counters
			// were reset and filled.
			m_List[count].UpdateStatus();
			// Names count down from Count-1 for the first sorted area to 000 for the last.
			// Example: 3 areas are named 002, 001 and 000.
			tr.name = string.Format ("{0:000}", m_List.Count - count - 1);
		}
		
		
		m_Grid.repositionNow = true;
		if (m_AreaCount != m_List.Count)
		{
			m_AreaCount = m_List.Count;
			m_DragPanel.ResetPosition();
		}

		if (m_AreaChangeButton != null)
		{
			m_GoSpecialArea = UtilQuest.GetOpenCategory(30000);
			if (m_GoSpecialArea)
			{
				m_AreaChangeButton.spriteName = "main_specialarea";
				m_HelpKey = "MH_AREA_E_TO_SPECIAL";
			}
			else
			{
				m_AreaChangeButton.spriteName = "main_normalarea";
				m_HelpKey = "MH_AREA_E";
			}
		}

		//エリア使いまわし　全非表示
		for (int count = 0, max = m_FreeList.Count; count < max; ++count)
		{
			m_FreeList[count].m_Transform.gameObject.SetActiveRecursively(false);
		}
	}
	
	//------------------------------------------------
	//リストソート用関数（広い世界で使ってる簡易な奴とは違うので原則使わないで下さい）
	static int Compare_SpecialArea( AreaMenu.Area a,AreaMenu.Area b ){
		//スペシャルイベント優先
		if( a.m_DisplayOrder < b.m_DisplayOrder ) return -1;
		else
		if( a.m_DisplayOrder > b.m_DisplayOrder ) return  1;

		// Parent area ids in the list are distinct, so ties on display order are always resolved
		// here.
		if( a.m_QuestMaster.parent_area_id < b.m_QuestMaster.parent_area_id ) return -1;
		else
		if( a.m_QuestMaster.parent_area_id > b.m_QuestMaster.parent_area_id ) return  1;
		
		return 0;
	}
}
