/*
 * Runs the field-map menu as a per-frame state machine keyed on m_Mode. INITIALIZE builds the
 * chosen field and its icons. OPEN_MAP picks zoom, icon and cloud-fade effects from how the menu
 * was entered, and WAIT_ANIMATION holds until they finish, then hands over to WAIT_INPUT. Icon
 * taps arrive through OnAreaIcon, OnEventFieldIcon and OnMapEventIcon; these act only in
 * WAIT_INPUT and just set the next mode, and Update then carries out the transition, dialog wait
 * or server request. Reward map events call GetMapEventReward and then GetPresents, and either
 * call can detour through REDOWNLOAD_MDB and resume at the call that asked for it.
 */
using UnityEngine;
using System.Linq;
							
public class MMFieldMap : UIMenuCtrl
{
	/// <summary>
	/// m_Mode values stepped by Update; the three tap callbacks reject input unless m_Mode is
	/// WAIT_INPUT, so taps during animations, dialogs or requests are ignored.
	/// </summary>
	private const int INITIALIZE = 0;
	private const int OPEN_MAP = 1;
	private const int WAIT_ANIMATION = 2;
	private const int WAIT_INPUT = 3;
	private const int WAIT_QUESTCLEARTALK = 4;
	private const int WAIT_TUTORIALDIALOG = 5;
	private const int TO_WORLDMAP = 6;
	private const int TO_EVENTLIST = 7;
	private const int TO_QUESTLIST = 8;
	private const int TO_MENU = 9;
	private const int TO_NEXTFIELD = 10;
	private const int OPEN_LOCK_DIALOG = 11;
	private const int OPEN_MAPEVENT_DIALOG = 12;
	private const int CALL_GET_REWARD = 13;
	private const int WAIT_GET_REWARD = 14;
	private const int CALL_GET_PRESENTS = 15;
	private const int UPDATE_PRESETNS = 16;
	private const int REDOWNLOAD_MDB = 17;
	private const int END = 18;

	[SerializeField]
	private UIScreenCloud m_ScreenCloud;

	/// <summary>
	/// Set by OnAreaIcon when a move icon is tapped and consumed once by OPEN_MAP, so arriving from
	/// another field gets icon-in and cloud fade-out but no world zoom.
	/// </summary>
	private bool m_IsChangeField;

	/// <summary>
	/// Remembered by OnMapEventIcon so OPEN_MAPEVENT_DIALOG can act on the event after its dialog
	/// closes; the icon is then redisplayed or hidden and the reference dropped.
	/// </summary>
	private MasterDataRTD.MapEventMaster m_OnMapEventMaster;
	private UIMapEventIcon m_OnMapEventIcon;

	/// <summary>
	/// Set by RequestIconUpdate, passed to UIFieldMap.Setup on the next INITIALIZE and cleared
	/// there, so it applies to one rebuild only.
	/// </summary>
	private bool m_ForceUpdate;

	private Dialog m_Dialog;
	private UIMapEventDialog m_MapEventDialog;

	/// <summary>
	/// Either CALL_GET_REWARD or CALL_GET_PRESENTS; REDOWNLOAD_MDB returns here so the request that
	/// got RESTART is sent again.
	/// </summary>
	private int m_ReturnModeAfterRedownloadMDB;

	public override void Reset()
	{
		base.Reset();

		m_MyMode = UIMainMenu.MENU_MODE.FIELD_MAP;
		m_BackMode = UIMainMenu.MENU_MODE.WORLD_MAP;

		m_TitleKey = "MT_FIELD_MAP";
		m_UnderMessageKey = "MS_FIELD_MAP";
		m_HelpKey = "MH_FIELD_MAP";

		if (MainMenu.Instance.m_TutoArrowObj != null) {
			MainMenu.Instance.m_TutoArrowObj.SetActive(false);
		}

		m_EnableChangeMenuSE = false;
	}
	/// <summary>
	/// Example: with m_QuestFieldID 0 and an active list whose first entry has id 3, the field
	/// becomes 3; if the field master lookup returns null, m_ForceTitle keeps its previous value.
	/// </summary>
	private void LocalReset()
	{
		// フィールド指定なしの場合はプレイヤーのいる一番上のフィールドを対象にする
		if (ClientData.m_QuestFieldID == 0 &&
				UtilQuest.m_ActiveFieldList != null &&
				0 < UtilQuest.m_ActiveFieldList.Count) {
			ClientData.m_QuestFieldID = UtilQuest.m_ActiveFieldList[0].master.id;
		}
		UtilQuest.FieldMasterParam param = UtilQuest.GetFieldMasterParam(ClientData.m_QuestFieldID);
		if (param != null) {
			m_ForceTitle = param.master.name;
		}

		// フィールドMAPアイコン系はオブジェクトが常駐で、呼び出し毎にカメラを切り替える
		UIEventFieldIcon.SetFunction(OnEventFieldIcon);
		UIEventFieldIcon.SetCollision(true);

		ClientData.m_useLastEventList = false;
	}

	private void Update()
	{
		// Nothing below runs in a frame where BaseUpdate returns false.
		if (BaseUpdate() == false) return;

		switch(m_Mode)
		{
		case INITIALIZE:
			{
				LocalReset();

				// 各アイコンを持ったモデルを設定
				UIFieldMap.Setup(	ClientData.m_QuestFieldID,
									OnAreaIcon,
									OnMapEventIcon,
									m_ForceUpdate );
				m_ForceUpdate = false;

				m_Mode = OPEN_MAP;
			}
			break;
		case OPEN_MAP:
			// The map opens only once m_CloseMenuCount reaches zero.
			if(m_CloseMenuCount == 0)
			{
				Open();
				UIFieldMap.SetVisible(true);
				
				// 演出フラグ
				bool bMoveCamera = false;
				bool bMoveQuest = false;
				bool bIconIn = false;
				bool bFieldUpdate = false;
				bool bFadeOut = false;
				
				// Checked in priority order, so a field change wins over the previous menu mode.
				// From WORLD_MAP: world-to-field zoom, icon-in and fade-out; from
				// SELECT_AREA_EVENT: icons fade in only; from SELECT_QUEST: zoom out from the area
				// icon; otherwise icon-in, with fade-out only if the cloud is fully faded in.
				if (m_IsChangeField)
				{
					bIconIn = true;
					bFadeOut = true;
					m_IsChangeField = false;
				}
				else if( MainMenu.Instance.m_BeforeMode == UIMainMenu.MENU_MODE.WORLD_MAP )
				{
					bMoveCamera = true;
					bIconIn = true;
					bFadeOut = true;
				}
				else if( MainMenu.Instance.m_BeforeMode == UIMainMenu.MENU_MODE.SELECT_AREA_EVENT )
				{
					bFieldUpdate = true;
				}
				else if( MainMenu.Instance.m_BeforeMode == UIMainMenu.MENU_MODE.SELECT_QUEST )
				{
					bMoveQuest = true;
					bFieldUpdate = true;
					// エリア経由でここにきたがクエストを１件も選択しなかった場合
					if( ClientData.m_QuestGroupType == ClientData.eQuestGroup.MAPEVENT_MASTER )
					{	// エリア経由でここにきたがクエストを１件も選択しなかった時戻る位置を間違えるので
						// With bMoveQuest cleared, the branch below falls through to ResetZoom
						// instead of zooming out.
						bMoveQuest = false;
					}
				}
				else
				{
					bIconIn = true;
					if( m_ScreenCloud.GetFadeState() == UIScreenCloud.eState.FADE_IN_END )
					bFadeOut = true;
				}
				
				if( bMoveCamera )
				{
					UIFieldMap.PlayZoomIn(	UIFieldMap.eZoomIn.WORLD_TO_FIELD,
											Vector3.zero );
				}
				else if( bMoveQuest )
				{
					// If the area master is missing, the zoom-out starts from the origin;
					// otherwise its icon position is converted to field-map space.
					Vector3 pos = Vector3.zero;
					MasterDataRTD.QuestAreaMaster area = ClientData.GetQuestAreaMaster(ClientData.m_QuestAreaID);
					if (area != null) {
						pos = new Vector3((float)area.icon_pos_x, (float)area.icon_pos_y, 0.0f);
						UIFieldMap.ConvertFieldMapPos(ref pos);
					}

					UIFieldMap.PlayZoomOut(	UIFieldMap.eZoomOut.AREA_TO_FIELD,
											pos );
				}
				else
				{
					UIFieldMap.ResetZoom();
				}
				if( bIconIn )
				{
					UIFieldMap.PlayIconIn();
				}
				if( bFadeOut )
				{
					m_ScreenCloud.PlayFadeOut();
				}
				// Returning from the event or quest list uses PlayIconAlpha(true); every other
				// entry uses SetIconAlpha(true).
				if( bFieldUpdate )
				{
					UIFieldMap.PlayIconAlpha( true );
				}
				else
				{
					UIFieldMap.SetIconAlpha( true );
				}

				// During the final tutorial step, icon collision, tabs, back and menu changes are
				// switched off here and switched back on in WAIT_ANIMATION.
				if (MainMenu.curTutoFlow_New == GlobalDefines.E_TUTO_NEW_500.QUEST_FINAL_INST && MainMenu.Instance.m_FirstAreaIconTrans != null){
					UIEventFieldIcon.SetCollision(false);
					MainMenu.Instance.SetTabActive(false);
					MainMenu.BackEnable(false);
					MainMenu.Instance.mb_ChangeEnable = false;
				}
				
				m_Mode = WAIT_ANIMATION;
				
			}
			break;
		case WAIT_ANIMATION:
			// Both the map animation and the cloud fade must have ended.
			if( ! UIFieldMap.IsPlaying() && m_ScreenCloud.IsFadeEnd() )
			{
				m_Mode = WAIT_INPUT;
				
				menuActive = true;

				// Ends the tutorial: shows the guide dialog, points the arrow at the first area
				// icon at half its scale, stores the completed tutorial value in memory and the
				// key chain, restores input, then waits for the dialog.
				if (MainMenu.curTutoFlow_New == GlobalDefines.E_TUTO_NEW_500.QUEST_FINAL_INST && MainMenu.Instance.m_FirstAreaIconTrans != null){
					m_Dialog = Dialog.OpenGuid( "TUTO_QUEST_INST_06", "BTN_OK", true );
					MainMenu.Instance.m_TutoArrowObj.SetUp(TutoArrowMenu.E_TYPE.TUTO_MAP_FIELD,MainMenu.Instance.m_FirstAreaIconTrans);
					UnityEngine.Vector3 arrow_local_scale = MainMenu.Instance.m_TutoArrowObj.transform.localScale;
					arrow_local_scale.x = arrow_local_scale.x*0.5f;
					arrow_local_scale.y = arrow_local_scale.y*0.5f;
					MainMenu.Instance.m_TutoArrowObj.transform.localScale = arrow_local_scale;

					MainMenu.curTutoFlow_New = GlobalDefines.E_TUTO_NEW_500.COMPLEAT;
					SaveDataManager.m_Tutorial = GlobalDefines.PREFS_TUTO_COMP;
					LocalStorage.SetKeyChainItem(GlobalDefines.TUTO_KEY, SaveDataManager.m_Tutorial.ToString(), GlobalDefines.APP_NAME);

					UIEventFieldIcon.SetCollision(true);

					MainMenu.Instance.SetTabActive(true);
					MainMenu.BackEnable(true);
					MainMenu.Instance.mb_ChangeEnable = true;

					m_Mode = WAIT_TUTORIALDIALOG;
				}

				// Runs after the tutorial block, so if both apply, WAIT_QUESTCLEARTALK overrides
				// WAIT_TUTORIALDIALOG. The talk ID is cleared even when no talk manager exists, so
				// a talk plays at most once.
				if (ClientData.m_QuestClearTalkID > 0)	{
					UITalkManager talkMgr = Singleton<UITalkManager>.Instance;
					if (null != talkMgr) {
						talkMgr.Play(ClientData.m_QuestClearTalkID, false);
						m_Mode = WAIT_QUESTCLEARTALK;
					}
					ClientData.m_QuestClearTalkID = 0;		// 定義クエストクリア会話リセット
				}
				
			}
			break;
		case WAIT_INPUT:
			// The target is read from MainMenu.m_MenuMode: world map gets fade-in and zoom-out and
			// waits in TO_WORLDMAP; anything else closes next frame through TO_MENU.
			if (closeRequest) {	//Back
				m_Mode = TO_MENU;
				if (MainMenu.Instance.m_MenuMode == UIMainMenu.MENU_MODE.WORLD_MAP) {
					// ワールドマップへ遷移するときはフェード＆ズームアウト
					m_ScreenCloud.PlayFadeIn();
					UIFieldMap.PlayZoomOut( UIFieldMap.eZoomOut.FIELD_TO_WORLD,
											Vector3.zero );
					UIEventFieldIcon.SetCollision(false);
					UIEventFieldIcon.SetFunction(null);	// ワールドマップに戻るタイミングでイベントを上書きする
					m_Mode = TO_WORLDMAP;
				} else {
					UIBase.PlaySE_SELECT();
				}
				
			} else if (MainMenu.Instance.UpdateLoginReset()) {
				UIEventFieldIcon.SetCollision(false);
				UIEventFieldIcon.SetFunction(null);
				Close(true);
				m_Mode = END;
			} else if( MainMenu.Instance.UpdateQuestListReset() ) {
				UIEventFieldIcon.SetCollision(false);
				UIEventFieldIcon.SetFunction(null);
				m_Mode = INITIALIZE;
			}
			break;
		case WAIT_QUESTCLEARTALK:
			{
				UITalkManager talkMgr = Singleton<UITalkManager>.Instance;
				// A missing talk manager counts as a finished talk.
				if( null == talkMgr || talkMgr.IsEnd() ) {
					ResetButton();
					m_Mode = WAIT_INPUT;
				}
			}
			break;
		case WAIT_TUTORIALDIALOG:
			if (m_Dialog == null || m_Dialog.dmode == Dialog.eDialog_Mode.Non) {
				m_Dialog = null;
				// The tutorial ends in its own scene, which wishes good luck and tells the server (Installer state 200).
				SceneManager.ChangeScene(GlobalDefines.SCENE_INDEX.TUTORIAL, false);
				m_Mode = END;
			}
			break;
		case TO_WORLDMAP:
			// Waits for the zoom-out and fade started in WAIT_INPUT before switching to the world
			// map.
			if( ! UIFieldMap.IsPlaying() && m_ScreenCloud.IsFadeEnd() )
			{
				MainMenu.Instance.ChangeMenu( UIMainMenu.MENU_MODE.WORLD_MAP, false );
				UIFieldMap.SetVisible(false);
				Close(true);
				m_Mode = END;
			}
			break;
		// No animation wait here; OnEventFieldIcon already started the icon fade.
		case TO_EVENTLIST:
			MainMenu.m_NowQuestCategory = MainMenu.QuestCategory.Category_Event;
			MainMenu.Instance.ChangeMenu( UIMainMenu.MENU_MODE.SELECT_AREA_EVENT, false );
			UIEventFieldIcon.SetCollision(false);
			UIEventFieldIcon.SetFunction(null);
			Close(true);
			m_Mode = END;
			break;
		case TO_QUESTLIST:
			MainMenu.Instance.ChangeMenu( UIMainMenu.MENU_MODE.SELECT_QUEST, false );
			UIEventFieldIcon.SetCollision(false);
			UIEventFieldIcon.SetFunction(null);
			Close(true);
			m_Mode = END;
			break;
		case TO_MENU://		戻るボタン、エリアを選択する、イベント一覧を見る
			UIFieldMap.SetVisible( false );
			UIEventFieldIcon.SetCollision(false);
			UIEventFieldIcon.SetFunction(null);
			Close(true);
			m_Mode = END;
			break;
		case TO_NEXTFIELD:
			// Waits for the cloud fade-in started by OnAreaIcon, then INITIALIZE rebuilds the map
			// for the new m_QuestFieldID.
			if( m_ScreenCloud.IsFadeEnd() )
			{
				m_Mode = INITIALIZE;
			}
			break;
		case OPEN_LOCK_DIALOG:
			if (null == m_Dialog || m_Dialog.dmode == Dialog.eDialog_Mode.Non) {
				m_Dialog = null;
				m_Mode = WAIT_INPUT;
			}
			break;
		case OPEN_MAPEVENT_DIALOG:
			// An event_type of 1 goes to the quest list only when button 1 was pressed; otherwise
			// its icon is shown again. Every other event type always requests the reward and hides
			// its icon.
			if (null == m_MapEventDialog || m_MapEventDialog.GetState() == UIMapEventDialog.eState.Deactive) {
				int nextMode = WAIT_INPUT;
				if (m_OnMapEventMaster.event_type == 1) {
					if (null != m_MapEventDialog && m_MapEventDialog.GetButton() == 1) {
						nextMode = TO_QUESTLIST;
						MainMenu.m_NowQuestCategory = MainMenu.QuestCategory.Category_Event;
						UIFieldMap.PlayIconAlpha(false);
					} else {
						nextMode = WAIT_INPUT;
						// アイコンの再表示
						if (null != m_OnMapEventIcon) {
							m_OnMapEventIcon.Redisplay();
							m_OnMapEventIcon = null;
						}
					}
				} else {
					nextMode = CALL_GET_REWARD;
					ClientData.m_RequestMapEventID = m_OnMapEventMaster.id;
					// アイコンの削除
					if (null != m_OnMapEventIcon) {
						m_OnMapEventIcon.gameObject.SetActive(false);
						m_OnMapEventIcon = null;
					}
				}
				// Restores input that OnMapEventIcon turned off while the dialog was open.
				menuActive = true;
				m_MapEventDialog = null;
				m_Mode = nextMode;
			}
			break;
		case CALL_GET_REWARD:
			// The coroutine starts once and the next state polls ComManager for its end.
			StartCoroutine(Singleton<ComManager>.Instance.GetMapEventReward());
			m_Mode = WAIT_GET_REWARD;
			break;
		case WAIT_GET_REWARD:
			if (ComManager.IsEnd()) {
				// RESTART means master data changed, so the database is downloaded again and this
				// request is retried afterwards.
				if (ComManager.m_LastError == CommunicationRTD.PROC_CODE.RESTART) {
					// マスターデータが更新されたので再DL
					MMCommons.StartRedownloadMasterDB(this);
					m_ReturnModeAfterRedownloadMDB = CALL_GET_REWARD;
					m_Mode = REDOWNLOAD_MDB;
				} else {
					m_Mode = CALL_GET_PRESENTS;
				}
			}
			break;
		case CALL_GET_PRESENTS:
			StartCoroutine(Singleton<ComManager>.Instance.GetPresents());
			m_Mode = UPDATE_PRESETNS;
			break;
		case UPDATE_PRESETNS:
			if (ComManager.IsEnd()) {
				if (ComManager.m_LastError == CommunicationRTD.PROC_CODE.RESTART) {
					// マスターデータが更新されたので再DL
					MMCommons.StartRedownloadMasterDB(this);
					m_ReturnModeAfterRedownloadMDB = CALL_GET_PRESENTS;
					m_Mode = REDOWNLOAD_MDB;
				} else {
					// Refreshes the player info once the present request ends without RESTART.
					MainMenu.Instance.DisplayPlayerInfo();
					m_Mode = WAIT_INPUT;
				}
			}
			break;
		case REDOWNLOAD_MDB:
			// Stays in this state until the master-hash post-process has finished.
			if (!MMCommons.IsRunningPostProcess_GetMasterHashCheck()) {
				m_Mode = m_ReturnModeAfterRedownloadMDB;
			}
			break;
		}
	}

	/// <summary>
	/// Matches substrings in the order Scroll, Dragon, Treasure, and the first match wins; with no
	/// match it returns Icon_Document. Example: "Ev_DragonTreasure" gives Icon_Dragon.
	/// </summary>
	private string GetPatternIcon(string iconName)
	{
		string[] iconName_list = new string[]{
			"Icon_Document",
			"Icon_Dragon",
			"Icon_Treasure",
		};
		string rt_iconName = iconName_list[0];

		if (0 <= iconName.IndexOf("Scroll")) {
			rt_iconName = iconName_list[0];
		} else if (0 <= iconName.IndexOf("Dragon")) {
			rt_iconName = iconName_list[1];
		} else if (0 <= iconName.IndexOf("Treasure")) {
			rt_iconName = iconName_list[2];
		}

		return rt_iconName;
	}

	/// <summary>
	/// Returns false outside WAIT_INPUT. An area tap zooms into the tapped icon and opens the
	/// normal quest list. A lock tap shows that area's lock message. A move tap fades the cloud and
	/// switches fields. Any tap in WAIT_INPUT plays the select sound and returns true, even when
	/// the lock area master is missing.
	/// </summary>
	public bool OnAreaIcon(GameObject touchObject, WorldMap.eIconEventType type, uint id) {
		if (m_Mode != WAIT_INPUT) {
			return false;
		}

		if (type == WorldMap.eIconEventType.TOUCH_AREAICON)
		{
			// z is zeroed so the zoom target uses only the icon's x and y.
			Vector3 pos = touchObject.transform.localPosition;
			pos.z = 0.0f;
			
			UIFieldMap.PlayIconAlpha( false );
			UIFieldMap.PlayZoomIn(	UIFieldMap.eZoomIn.FIELD_TO_AREA,
									pos );
			ClientData.SetQuestAreaID( id );
			
			m_Mode = TO_QUESTLIST;
			MainMenu.m_NowQuestCategory = MainMenu.QuestCategory.Category_Normal;
		} else if (type == WorldMap.eIconEventType.TOUCH_LOCKICON) {
			MasterDataRTD.QuestAreaMaster questAreaMaster = ClientData.GetQuestAreaMaster(id);
			if (questAreaMaster != null) {
				m_Dialog = Dialog.Open1B_Direct(questAreaMaster.lock_dialog_msg, "BTN_OK", true);
				m_Mode = OPEN_LOCK_DIALOG;
			}
		} else if (type == WorldMap.eIconEventType.TOUCH_MOVEICON) {
			m_ScreenCloud.PlayFadeIn();
			ClientData.m_QuestFieldID = id;
			m_IsChangeField = true;
			MainMenu.BackEnable(false);
			menuActive = false;
			m_Mode = TO_NEXTFIELD;
		}

		UIBase.PlaySE_SELECT();

		return true;
	}
	/// <summary>
	/// Any tap in WAIT_INPUT opens the event list; type and id are not used.
	/// </summary>
	public bool OnEventFieldIcon(GameObject touchObject, WorldMap.eIconEventType type, uint id) {
		
		if(m_Mode != WAIT_INPUT)
		{
			return false;
		}

		UIFieldMap.PlayIconAlpha( false );
		m_Mode = TO_EVENTLIST;

		UIBase.PlaySE_SELECT();

		return true;
	}

	/// <summary>
	/// Returns false outside WAIT_INPUT or when no map event master matches id. Otherwise it opens
	/// a quest-type dialog for event_type 1 and a reward-type dialog for every other type.
	/// </summary>
	public bool OnMapEventIcon(GameObject touchObject, WorldMap.eIconEventType type, uint id) {
		if(m_Mode != WAIT_INPUT)
		{
			return false;
		}

		MasterDataRTD.MapEventMaster mapevent_master = ClientData.GetMapEventMaster(id);
		if (mapevent_master == null) {
			return false;
		}

		if (mapevent_master.event_type == 1) {
			int remaining_count = 0;
			// Example: max_count 5 with 2 recorded runs shows 3 through ME_QUEST_COUNT.
			remaining_count = mapevent_master.max_count - ClientData.GetMapEventCount(mapevent_master.id);

			UIMapEventDialog.DialogParam param;
			param.colorNo = mapevent_master.icon_type;
			param.banner = mapevent_master.dialog_banner;
			param.text1 = mapevent_master.dialog_text;
			param.text2 = GameText.Get("ME_QUEST_ORDER");
			param.text3 = string.Format(GameText.Get("ME_QUEST_COUNT"), remaining_count);
			param.labelOK = GameText.Get("BTN_HAI");
			param.labelCancel = GameText.Get("BTN_IIE");
			param.patternIcon = GetPatternIcon(mapevent_master.icon);
			m_MapEventDialog = UIMapEventDialog.Open_QuestType(param);
		} else {
			UIMapEventDialog.DialogParam param;
			param.colorNo = mapevent_master.icon_type;
			param.banner = mapevent_master.dialog_banner;
			param.text1 = mapevent_master.dialog_text;
			param.text2 = string.Empty;
			param.text3 = GameText.Get("MMQ_CHALLENGE_INFO");
			param.labelOK = GameText.Get("BTN_OK");
			param.labelCancel = string.Empty;
			param.patternIcon = GetPatternIcon(mapevent_master.icon);
			m_MapEventDialog = UIMapEventDialog.Open_RewardType(param);
		}

		ClientData.SetMapEventID( id );
		m_Mode = OPEN_MAPEVENT_DIALOG;

		// Input stays off while the dialog is open. If no dialog was created, input stays on and
		// OPEN_MAPEVENT_DIALOG resolves on the next frame with no button pressed.
		menuActive = (null == m_MapEventDialog);

		// May be null, and each later use checks for that.
		m_OnMapEventIcon = touchObject.GetComponent<UIMapEventIcon>();
		m_OnMapEventMaster = mapevent_master;

		UIBase.PlaySE_SELECT();

		return true;
	}
	/// <summary>
	/// Takes effect only at the next INITIALIZE.
	/// </summary>
	public void RequestIconUpdate() {
		m_ForceUpdate = true;
	}
}
