/*
 * Runs the quest-selection menu as a per-frame state machine in Update, keyed on m_Mode. Mode 0
 * builds m_List from quest master data, keeping only unlocked quests of the current category and
 * area or map event; the menu then loads reward icons, opens, and may show a tips dialog or a talk
 * before settling in MODE_NORMAL. From there, clicks branch into area challenge rewards (300 to
 * 602), the induction banner (1000 to 1004, with OnApplicationPause moving 1002 to 1003), or a
 * quest plate, whose unlock and stamina checks end in QuestTrusteeSetting changing menus. Reset
 * must run before a rebuild so cloned plates are destroyed and the list is emptied. m_dialog
 * carries the open dialog between modes, and each waiting mode polls it every frame.
 */
using UnityEngine;
using System.Collections.Generic;
using CommunicationRTD;

public class MMQuest : UIMenuCtrl
{
	// 会話(ダイアログ再生)モード
	const int MODE_TALKDIALOG = 20;
	const int MODE_TALKDIALOG_WAIT = 21;

	/// <summary>
	/// Idle mode where clicks are dispatched; Update's literal case 100 is this same value.
	/// </summary>
	const int MODE_NORMAL = 100;

	// 誘導バナークリック時

	// 誘導開始
	const int MODE_INDUCTION_START = 1000;
	// 誘導ボーナス貰い中
	const int MODE_INDUCTION_WAIT_COM = 1001;
	// 誘導ウエブサイトを開く
	const int MODE_INDUCTION_OPEN_SITE = 1002;
	// 誘導再開
	const int MODE_INDUCTION_RETURN = 1003;
	// 誘導終了
	const int MODE_INDUCTION_CONFIRM = 1004;

	// 誘導ボーナスを貰う場合のMDB上のID
	const int m_InductionBonusIndex = 0;

	// エリアID:コラボクエスト (「共通物語」をみているとき)
	const int COLLABORATION_CATEGORY_ID = 3000;
	

	/// <summary>
	/// Scroll panel whose UIPanel clip range is re-centred on m_PanelCenter each time the list is
	/// built.
	/// </summary>
	public UIDraggablePanel  m_DragPanel;
	public UILabel    m_QuestName;
	public UILabel    m_QuestDesc;
	[SerializeField]UISprite   m_SpriteAreaIcon = null;
	public UISprite   m_Banner;
	public UIGrid     m_Grid;
	/// <summary>
	/// Template plate: the first listed quest reuses it and every later quest clones it, so Reset
	/// never destroys it.
	/// </summary>
	public Transform  m_OriginalButton;
	public Transform  m_OriginalButtonParent;
	/// <summary>
	/// Target centre for the drag panel's clip range; CreateQuestMenu shifts the clip's x and y to
	/// match it.
	/// </summary>
	public Vector2    m_PanelCenter;
	/// <summary>
	/// Position the drag panel is reset to after every list build.
	/// </summary>
	public Vector3    m_DragPanelPosition;

	/// <summary>
	/// Plates sorted by display order then id; their transform names hold a reversed index that the
	/// click handler matches against lastHitObjName.
	/// </summary>
	public List<UIQuestPlate> m_List;

	public ChallengeMenu m_ChallengeMenu;

	public GameObject m_EnemyKillUI;
	public GameObject m_EnemyKillUIBack;

	/// <summary>
	/// Dialog that modes 10, 200, 700, 800 and the induction modes poll for a button or dialog
	/// mode; set to null once handled.
	/// </summary>
	Dialog m_dialog;
	/// <summary>
	/// Set while building the list when a quest with PT_NUM 6 is shown and the save flag is not yet
	/// set; mode 3 then opens the extra dialog.
	/// </summary>
	bool mb_ShowExtraDialog;
	/// <summary>
	/// Keeps the PT_NUM 6 check to the first such quest in a build; QuestTrusteeSetting later
	/// overwrites it for the selected quest.
	/// </summary>
	bool   mb_SuperDinosaur;

	[SerializeField]float   m_ListActive_Limit = 0.95f;	// ドラッグ終了時にスナップする半径

	// 2016/3/7 インダクションバナー対応 ここから
	public GameObject m_InductionButton = null;
	public GameObject m_InductionUI1 = null;
	public GameObject m_InductionUI2 = null;
	/// <summary>
	/// Sprites under the two induction UI objects, inactive ones included, fetched once and toggled
	/// as opposite sets by SetupInductionSprite.
	/// </summary>
	private UISprite[] m_Induction1Sprt = null;
	private UISprite[] m_Induction2Sprt = null;
	/// <summary>
	/// First title banner index for which SetShowTitleBannerFlag returned true; stays -1 if none
	/// did, and is passed to GetTitleBannerStoreUrl.
	/// </summary>
	private int m_InductionToSiteIndex = -1;
	/// <summary>
	/// True while bonus flag index 0 is not yet set in the login data; it picks the dialog text and
	/// decides whether PostBonus is sent before the site opens.
	/// </summary>
	private bool m_InductionBonusFirst = false;

	/// <summary>
	/// Non-zero only when the menu was entered from the field map or area event list;
	/// MODE_TALKDIALOG consumes it once and clears it.
	/// </summary>
	private uint m_TalkDialogID;
	/// <summary>
	/// Mode resumed by case 30000 after the master data has been downloaded again; only 400 is ever
	/// stored.
	/// </summary>
	private int m_ReturnModeAfterRedownloadMDB;

	/// <summary>
	/// Text keys handed to Dialog.Open1B and Open2B for the induction dialogs.
	/// </summary>
	private static readonly string TXT_INDUCTION_FIRST= "INDUCTION_FIRST";
	private static readonly string TXT_INDUCTION_SECOND= "INDUCTION_SECOND";
	private static readonly string TXT_INDUCTION_AFTER= "INDUCTION_AFTER";
	private static readonly string TXT_BTN_INDUCTION_OK= "BTN_INDUCTION_OK";
	private static readonly string TXT_BTN_INDUCTION_CANCEL= "BTN_INDUCTION_CANCEL";

	// 2016/3/7 インダクションバナー対応 ここまで

	void Awake()
	{
		// Hides every challenge dialog before the first frame so none shows until a reward mode
		// opens one.
		m_ChallengeMenu.SetActiveAllDialog(false);
	}

	/// <summary>
	/// Must run after CreateQuestMenu: it feeds every listed quest master to the challenge menu,
	/// then sets the area category to the first plate's parent_area_id in area mode, or 0 otherwise
	/// or when the list is empty.
	/// </summary>
	public void InitChallenge()
	{
		m_ChallengeMenu.Init();
		if(m_List.Count > 0)
		{
			for(int i = 0; i < m_List.Count; i++)
			{
				m_ChallengeMenu.Init(m_List[i].GetQuestMaster());
			}
			int category = 0;

			if(ClientData.m_QuestGroupType == ClientData.eQuestGroup.AREA_MASTER)
			{
				// Reading the first plate is enough because CreateQuestMenu keeps only quests
				// whose parent_area_id equals m_QuestAreaID.
				category = m_List[0].GetQuestMaster().parent_area_id;
			}

			m_ChallengeMenu.m_AreaCategory = category;
			m_ChallengeMenu.SetUpAreaButton();
		}
		else
		{
			m_ChallengeMenu.m_AreaCategory = 0;
			m_ChallengeMenu.SetUpAreaButton();
		}
	}

	// Use this for initialization
	protected override void  Start()
	{
		base.Start();
	}

	/// <summary>
	/// Restores the menu keys, picks the back target (the area event list when m_useLastEventList
	/// is set, otherwise the field map), destroys cloned plates, and clears dialog, talk and
	/// kill-bar state before the next build.
	/// </summary>
	public override void  Reset()
	{
		base.Reset();

		// モードリセット
		m_MyMode = UIMainMenu.MENU_MODE.SELECT_QUEST;
		m_BackMode = UIMainMenu.MENU_MODE.FIELD_MAP;
		if(ClientData.m_useLastEventList == true)
		{
			 m_BackMode = UIMainMenu.MENU_MODE.SELECT_AREA_EVENT;
		}
		m_TitleKey = "MT_QUEST_SEL";
		m_UnderMessageKey = "MS_QUEST_SEL";
		m_HelpKey = "MH_QUEST_SEL";

		// リスト作成

		// ボタンを破棄する
		if(m_List != null && m_List.Count > 0)
		{
			for(int i = 0; i < m_List.Count; i++)
			{
				// The template is skipped because the next build reuses it as the first plate and
				// clones it for the rest.
				if(m_OriginalButton != m_List[i].gameObject.transform)
				{
					GameObject.Destroy(m_List[i].gameObject);
				}
			}
			m_List.Clear();
			Util.GcCollect();	// Destroyは即死亡では無いので、強制GC
		}

		m_dialog = null;
		m_EnemyKillUI.SetActiveRecursively(false);
		m_EnemyKillUIBack.SetActiveRecursively(false);

		mb_ShowExtraDialog = false;

		m_TalkDialogID = 0;

		QuestGroupParam param = MMQuest.GetQuestGroupParam();
		// Title comes from the current area or map event record, or is an empty string when that
		// record is missing.
		m_ForceTitle = param.name;
	}

	/// <summary>
	/// Fills m_List with one plate per shown quest, sorts and names the plates, sets up the kill
	/// bar, re-centres the scroll panel and decides whether the induction banner appears.
	/// </summary>
	public void CreateQuestMenu()
	{
		// リスト作成
		if(m_List == null)
		{
			m_List = new List<UIQuestPlate>(128);
		}
		else
		{
			m_List.Clear();
		}

		QuestGroupParam param = MMQuest.GetQuestGroupParam();
		if(m_QuestName != null)
		{
			m_QuestName.text = param.name;
		}
		m_QuestDesc.text = param.text;

		m_Banner.spriteName = param.banner_bg_texture;
		UIUtil.SetQuestBannerAtlas(ref m_Banner);
		// トークダイアログ取得---------------------
		if(MainMenu.Instance.m_BeforeMode == UIMainMenu.MENU_MODE.FIELD_MAP 
		|| MainMenu.Instance.m_BeforeMode == UIMainMenu.MENU_MODE.SELECT_AREA_EVENT)
		{
			// Left at 0 on any other entry route, so MODE_TALKDIALOG goes straight to MODE_NORMAL.
			m_TalkDialogID = ClientData.GetTalkDialogHeaderMasterID(param.talkTriggerType, param.groupID);
		}

		// クエストアクティブチェック
		MasterDataRTD.UnitMaster master = ClientData.GetLeaderUnitMasterRecord();
		// The active-quest list is rebuilt when it is missing or was built for a different leader
		// ui_id.
		if(UtilQuest.m_QuestActiveList == null || master.ui_id != UtilQuest.m_QuestActiveCheckLeaderUiid)
		{
			UtilQuest.QuestActiveCheckUpdate(true);
		}

		// Index into m_QuestActiveList; it advances only when a master record matches, so the
		// active list is read as an ordered subsequence of the master list.
		int listCounter = 0;

		// クエストリストボタン作り込み
		MasterDataRTD.QuestMaster[] list = ClientData.GetQuestMaster();

		// A null master list returns at once, leaving m_List empty and skipping the kill bar,
		// panel and banner setup.
		if(list == null)
		{
			return ;
		}

		// チュートリアル中に矢印を出すクエストID
		int requestId = 0;
		// Quest id whose plate gets the tutorial arrow during the matching tutorial step; 0 means
		// no arrow.
		if(ClientData.IsOldUser())
		{
			Debug.LogWarning(">This Flow : " + MainMenu.curTutoFlow_Exi.ToString());
			if(MainMenu.curTutoFlow_Exi == GlobalDefines.E_TUTO_EXI_500.QUEST_02_ORDER)
			{
				requestId = 80004;
			}
		}
		else
		{
			Debug.LogWarning(">This Flow : " + MainMenu.curTutoFlow_New.ToString());
			switch(MainMenu.curTutoFlow_New)
			{
				case GlobalDefines.E_TUTO_NEW_500.QUEST_02_ORDER:
					requestId = 80001;
					break;
				case GlobalDefines.E_TUTO_NEW_500.QUEST_03_ORDER:
					requestId = 80002;
					break;
				case GlobalDefines.E_TUTO_NEW_500.QUEST_04_ORDER:
					requestId = 80005;
					break;
			}
		}

		UIQuestPlate plate;
		Transform obj = null;
		int enemyKillID = 0;

		// 2012/07/20 <Add Start> すーぱーだいなそ
		mb_SuperDinosaur = false;
		// 2012/07/20 <Add End  > すーぱーだいなそ
		for(int i = 0; i < list.Length; i++)
		{
			// Example: master ids [1,2,3] with active list [1,3]: id 1 matches index 0 (counter
			// becomes 1), id 2 differs from active[1]=3 and is skipped, id 3 matches index 1.
			int master_index = listCounter;
			// デバック時は解放されていないのも一覧表示させたい
			if(DebugMenu.IsAllQuestUnlock() == false)
			{
				// 解放されていないクエストはスキップする
				if(list[i].id != UtilQuest.m_QuestActiveList[master_index])
				{
					continue;
				}

				// With the debug unlock on, this counter is never read or advanced.
				listCounter++;
			}

			// イベント限定でないノーマルクエストはスキップ
			if(MainMenu.m_NowQuestCategory == MainMenu.QuestCategory.Category_Event)
			{
				// Each quest category accepts exactly one division value; records of any other
				// division are skipped.
				if(list[i].division != 20000)
				{
					continue;
				}
			}
			else if(MainMenu.m_NowQuestCategory == MainMenu.QuestCategory.Category_Special)
			{
				if(list[i].division != 30000)
				{
					continue;
				}
			}
			else
			{
				if(list[i].division != 10000)
				{
					continue;
				}
			}

			bool isShowOrder = false;
			// Area groups match on parent_area_id and event groups on parent_map_event_id, so only
			// the current group's quests are listed.
			if(ClientData.m_QuestGroupType == ClientData.eQuestGroup.AREA_MASTER)
			{
				isShowOrder = list[i].parent_area_id == ClientData.m_QuestAreaID;
			}
			else
			{
				isShowOrder = list[i].parent_map_event_id == ClientData.m_MapEventID;
			}
			if(isShowOrder == false)
			{
				continue;
			}

			// 最初ボタンはオリジナルボタンをいじる
			if(m_List.Count != 0)
			{
				// Clones are parented under the button parent with zeroed position and unit scale,
				// leaving layout to m_Grid.
				obj = GameObject.Instantiate(m_OriginalButton) as Transform;
				obj.parent = m_OriginalButtonParent;
				obj.localPosition = Vector3.zero;
				obj.localScale = Vector3.one;
			}
			else
			{
				obj = m_OriginalButton;
			}

			// The arrow is attached to this quest's plate transform, whether it is the template or
			// a clone.
			if(requestId != 0 && list[i].id == requestId)
			{
				MainMenu.Instance.m_TutoArrowObj.SetUp(TutoArrowMenu.E_TYPE.TUTO_QUEST_LIST_BTN, obj);
			}

			plate = obj.GetComponent<UIQuestPlate>();
			plate.Setup(list[i]);
			m_List.Add(plate);

			// イベントレイドボスを取得（火祭りは未実装）
			// 2012/09/21 <Mod> テストプレイ要望集：一番最後のキルバーしか出ないので。	<<<
			if(enemyKillID == 0 && list[i].sp_event_id != 0)
			// 2012/09/21 <Mod> テストプレイ要望集：一番最後のキルバーしか出ないので。	>>>
			{
				// Takes the first non-zero sp_event_id in master order, before sorting, and
				// ignores any later ones.
				enemyKillID = list[i].sp_event_id;
			}

			// 2012/07/20 <Add Start> すーぱーだいなそ
			// すーぱーだいなそのフラグのチェック
			if(list[i].PT_NUM == 6
			&& mb_SuperDinosaur == false)
			{
				// 初心者クエストか？
				mb_ShowExtraDialog = ! SaveDataManager.GetExDragonTipsFlag();
				// フラグを読む前に、２匹以上出てきても触らない様にフラグでガード
				mb_SuperDinosaur   =   true;
			}
			// 2012/07/20 <Add End  > すーぱーだいなそ
		}

		// Sorts by display_order, then by id; see Compare_Quest.
		m_List.Sort(Compare_Quest);

		// キルバー
		// 2012/09/05 キルバー対応。一部エリアのみ表示。<<<
		if(enemyKillID != 0)
		{
			// The kill bar appears only when at least one listed quest has a special event id.
			m_EnemyKillUI.SetActiveRecursively(true);
			m_EnemyKillUIBack.SetActiveRecursively(true);

			UISprite[] EnemyUI = m_EnemyKillUI.GetComponentsInChildren<UISprite>();
			for(int i = 0; i < EnemyUI.Length; i++)
			{
				// Only the child sprite with this exact name gets the event icon, and only if the
				// event record exists.
				if(EnemyUI[i].name == "Sprite (event_100000)")
				{
					MasterDataRTD.SpEventMaster spEventMaster = ClientData.GetSpEventMasterRecord(enemyKillID);
					if(spEventMaster != null)
					{
						EnemyUI[i].spriteName = spEventMaster.icon;
					}
				}
			}

			UILabel[] EnemyUILabel = m_EnemyKillUI.GetComponentsInChildren<UILabel>();
			for(int i = 0; i < EnemyUILabel.Length; i++)
			{
				// 2012/09/06 キルバー対応。キルバーまわり修正。<<<
				if(EnemyUILabel[i].name == "Label_enemykill")
				{
					// "倒した数"の表記はそのままなので何もしない。
					continue;
				}

				// The count starts at "0" and is replaced by the point of the first
				// sp_event_point_list entry for this event, when login data exists.
				if(EnemyUILabel[i].name == "Label_enemykillNumber")
				{
					// 倒した数「０」をセット
					EnemyUILabel[i].text = "0";

					if(ClientData.m_PlayerLogin != null)
					{
						// 現在のイベント情報をセットする
						int RaidCount = ClientData.m_PlayerLogin.sp_event_point_list.Count;
						for(int j=0; j<RaidCount; ++j)
						{
							if(enemyKillID == ClientData.m_PlayerLogin.sp_event_point_list[j].sp_event_id)
							{
								EnemyUILabel[i].text = ClientData.m_PlayerLogin.sp_event_point_list[j].point.ToString();
								break;
							}

						}
					}

				}
				// 2012/09/06 キルバー対応。キルバーまわり修正。>>>
			}
		}
		// 2012/09/05 キルバー対応。一部エリアのみ表示。>>>

		for( int i = 0; i < m_List.Count; i++ )
		{
			// Names are zero-padded reversed indices: with 3 plates, index 0 becomes "002", index
			// 1 "001" and index 2 "000".
			m_List[i].gameObject.transform.name = string.Format("{0:000}", m_List.Count - i - 1);
		}

		if(m_List.Count == 0)
		{
			// An empty list hides the template; mode 3 then backs out of the menu.
			m_OriginalButton.gameObject.SetActiveRecursively(false);
		}
		// The grid lays out the plates on its next update.
		m_Grid.repositionNow = true;

		// 座標補正
		UIPanel panel = m_DragPanel.GetComponent<UIPanel>();
		// Example: clip centre (10,-20) and m_PanelCenter (0,0) give adjust (-10,20), moving the
		// clip centre to (0,0) while keeping its size.
		Vector4 clip = panel.clipRange;
		Vector4 adjust = Vector4.zero;
		adjust.x = m_PanelCenter.x - clip.x;
		adjust.y = m_PanelCenter.y - clip.y;

		clip += adjust;
		if(SystemUtility.is_iPhone5_Display() == true)
		{
			clip.y -= 88;		// Yを88+減らすとビューが大きくなる
		}
		panel.clipRange = clip;

		Vector3 pos = Vector3.zero;
		pos = m_DragPanelPosition;
		m_DragPanel.ResetTransformPosition(pos); 

		// 2016/3/7 インダクションバナー対応 ここから
		if(m_Induction1Sprt == null && m_InductionUI1 != null)
			m_Induction1Sprt = m_InductionUI1.GetComponentsInChildren<UISprite>(true);
		// Each sprite array is looked up only once, while still null, so later builds reuse it.
		if(m_Induction2Sprt == null && m_InductionUI2 != null)
			m_Induction2Sprt = m_InductionUI2.GetComponentsInChildren<UISprite>(true);
		if(ClientData.m_PlayerLogin == null)
		{
			m_InductionBonusFirst = false;
		}
		else
		{
			// With no login data the banner is treated as already used, so no bonus request is
			// ever made.
			m_InductionBonusFirst = !ClientData.m_PlayerLogin.GetBonusFlags(m_InductionBonusIndex);
		}

		// コラボクエストボタン.

		bool bIsAreaMaster = ClientData.eQuestGroup.AREA_MASTER == ClientData.m_QuestGroupType;
		// The banner appears only while an area group is shown and its area id equals
		// COLLABORATION_CATEGORY_ID.
		bool bShouldShowInductionButton = COLLABORATION_CATEGORY_ID == ClientData.m_QuestAreaID
										  &&  bIsAreaMaster;	//	エリアを表示しているときのみ (イベントは含まない)

		if(bShouldShowInductionButton)
		{
			SetEnableInductionButton(true);
			SetupInductionSprite(m_InductionBonusFirst);
		}
		else
		{
			SetEnableInductionButton(false);
		}
		// 2016/3/7 インダクションバナー対応 ここまで
	}

	// Update is called once per frame
	protected void Update()
	{
		// When BaseUpdate returns false, nothing in the state machine runs this frame.
		if(BaseUpdate() == false)
		{
			return;
		}

		switch(m_Mode)
		{
			// Mode 0 runs for a single frame: it builds the list and challenge state, sets the
			// area icon and banner, and chooses the induction site index.
			case 0:
			{
				// リスト作成
				CreateQuestMenu();
				InitChallenge();

				// エリアバナー用アイコンを設定.
				QuestGroupParam param = MMQuest.GetQuestGroupParam();
				if(null != m_SpriteAreaIcon)
				{
					m_SpriteAreaIcon.spriteName = param.icon_texture;
					UIUtil.SetIconAtlas(ref m_SpriteAreaIcon);
				}
				
				// 2016/3/7 インダクションバナー対応 ここから
				// 誘導バナーの取得
				if(null != m_Banner)
				{
					m_Banner.spriteName = param.banner_bg_texture;
					UIUtil.SetQuestBannerAtlas(ref m_Banner);
				}
				// Stops at the first banner index for which the resident manager reports true.
				for(int i=0; i<Singleton< ResidentManager >.Instance.GetTitleBannerDataNum(); i++)
				{
					if(Singleton< ResidentManager >.Instance.SetShowTitleBannerFlag(i))
					{
						m_InductionToSiteIndex = i;
						break;
					}
				}
				// 2016/3/7 インダクションバナー対応 ここまで

				++m_Mode;
				break;
			}

			// Requests unit icons for the area's rewards; mode 2 waits until they finish loading.
			case 1:
			{
				//動的アイコンのロード.
				Singleton<IconAssetBundleManager>.Instance.SetRequestUnitIconByAreaReward(m_ChallengeMenu.m_AreaCategory);

				++m_Mode;
				break;
			}

			case 2:
			{
				//動的アイコンのロード待ち.
				if(Singleton<IconAssetBundleManager>.Instance.IsLoading() == false)
				{					
					// Once loading ends, the panel is fixed and the menu opened; before the
					// tutorial is complete, tabs and back are disabled so the menu cannot change
					// during the tutorial.
					UIUtil.FixDraggablePanel(m_DragPanel, m_ScrollBar, m_ListActive_Limit);
					Open();

					// エリア報酬チュートリアル/チャレンジメニューパース設定前に
					// メニューの開閉、タブの開閉を選択できないように回避
					if( !ClientData.IsTutorialCompleat() )
					{
						MainMenu.Instance.SetTabActive(false);
						MainMenu.BackEnable(false);
						m_BackEnable = false;
					}

					m_ChallengeMenu.SetUpAreaButton();
					m_Mode = 3;
				}
				break;
			}

			case 3:
			{
				// Waits for the open to finish: an empty list backs out (mode 201 waits to close),
				// the extra tips dialog goes to mode 10, and otherwise the talk mode runs.
				if(openRequest == false)
				{
					// リストがゼロなら戻る
					if(m_List.Count <= 0)
					{
						menuActive = true;
						MainMenu.Instance.MenuBack();

						m_Mode = 201;
					}
					else if(mb_ShowExtraDialog == true)
					{
						m_dialog = Dialog.Open1B("DLG_DINOSAUR_INST_QUEST", "BTN_OK", true);
						m_Mode = 10;
					}
					else
					{
						menuActive = true;
						m_Mode = MODE_TALKDIALOG;
					}
				}
			}
			break;

			// Modes 600, 601 and 602 wait for the challenge dialog's animation, then for its "ok"
			// hit, then for the closing animation, before returning to MODE_NORMAL with tabs and
			// help restored.
			case 600:
			{
				if(m_ChallengeMenu.m_ChallengeDialog.animation.isPlaying == false)
				{
					m_Mode = 601;
				}
			}
			break;

			case 601:
			{
				if(lastHitObjName == "ok")
				{
					m_ChallengeMenu.m_ChallengeDialog.Close();
					Singleton<SoundManager>.Instance.PlaySE(SoundManager.SEID.SEIDButtonOK);
					ResetButton(); 
					m_Mode = 602;
				}

				// A close request is honoured even while the challenge dialog is showing.
				if(closeRequest == true)
				{
					CloseMenu();
				}
			}
			break;

			case 602:
			{
				if(m_ChallengeMenu.m_ChallengeDialog.animation.isPlaying == false)
				{
					m_Mode = MODE_NORMAL;
					m_ChallengeMenu.m_ChallengeDialog.Disable();
					ResidentManager.SetDialogCollider(false);
					MainMenu.Instance.SetTabActive(true);
					m_HelpButtonUpdate = true;
				}
			}
			break;

			case MODE_TALKDIALOG:
			{
				// The id is cleared even when no talk manager exists; the mode then stays here and
				// takes the else branch next frame.
				if(m_TalkDialogID > 0)
				{
					UITalkManager talkManager = Singleton<UITalkManager>.Instance;
					if(null != talkManager)
					{
						talkManager.Play(m_TalkDialogID, false);
						m_Mode = MODE_TALKDIALOG_WAIT;
					}
					m_TalkDialogID = 0;
				}
				else{
					m_Mode = MODE_NORMAL;
				}
				break;
			}
			case MODE_TALKDIALOG_WAIT:
			{
				UITalkManager talkManager = Singleton<UITalkManager>.Instance;
				// A missing talk manager is treated as a finished talk.
				if(null == talkManager || talkManager.IsEnd())
				{
					m_Mode = MODE_NORMAL;
					ResetButton();
				}
				break;
			}
			// 2012/04/16 <Mod> OKならショップ画面に飛ばすーー>>>
			case 200:
			{
				// Polls the stamina-shortage dialog: Cancel returns to the list, and Ok switches
				// to the AP shop and moves to 201 to wait for the close.
				if(m_dialog.button == DlgButton.Cancel)
				{
					m_dialog = null;
					m_Mode = MODE_NORMAL;
				}
				else if(m_dialog.button == DlgButton.Ok)
				{
					m_dialog = null;
					// ショップに飛ばす
					MainMenu.Instance.ChangeMenu(UIMainMenu.MENU_MODE.SHOP_AP, false);
					m_Mode++;
				}
			}
			break;
			// 2012/04/16 <Mod> OKならショップ画面に飛ばすーー<<<

			case 201:
			{
				if(closeRequest == true)
				{
					CloseMenu();
				}
			}
			break;

			case 400:
			{
				// Claims the reward chosen in mode 100; mode 401 polls until the request ends.
				StartCoroutine(Singleton< ComManager >.Instance.PostQuestChallengeReward(m_ChallengeMenu.m_ChallengeRewardMaster.id));

				m_Mode = 401;
			}
			break;

			case 401:
			{
				if(ComManager.IsEnd() == true)
				{
					// RESTART triggers a master data download and resumes at 400 afterwards, which
					// posts the claim again.
					if(ComManager.m_LastError == PROC_CODE.RESTART)
					{
						// マスターデータを取り直してから再送する
						MMCommons.StartRedownloadMasterDB(this);
						m_ReturnModeAfterRedownloadMDB = 400;
						m_Mode = 30000;
					}
					else
					{
						// Every other result marks the reward as claimed locally, opens the reward
						// dialog, refreshes the area button and plays the treasure sound.
						ClientData.m_PlayerLogin.SetQuestChallengeRewardFlag(m_ChallengeMenu.m_ChallengeRewardMaster.id);
						m_ChallengeMenu.m_ChallengeDialog.Open();
						m_ChallengeMenu.m_ChallengeDialog.Init(m_ChallengeMenu);

						if (MainMenu.Instance.IsMenuChangeEnable()) {
							ResidentManager.SetDialogCollider(true);
							MainMenu.Instance.SetTabActive(false);
						}

						m_ChallengeMenu.SetUpAreaButton();

						//取得時間クリア.
						ClientData.m_PresentDataTime = System.DateTime.MinValue;
						
						Singleton<SoundManager>.Instance.PlaySE(SoundManager.SEID.SEIDGetTreasure);
						m_Mode = 600;
					}
				}
			}
			break;

			// 2012/06/21 <Add Start> トークFWQ
			case 700:
			{
				// 初回解放演出表示 OKで次のシーンへ
				if(m_dialog.button == DlgButton.Ok)
				{
					// Runs after the first-unlock dialog's Ok: the first-select flag is cleared so
					// the dialog is not shown again, then the same stamina checks as mode 100
					// follow.
					ClientData.SetQuestFirstSelectFlag(MainMenu.m_SelectedQuest.flag_no, false);
					// チェックの情報を展開しておく
					UtilQuest.QuestActiveCheckUpdate(true);

					// ここに来てからのスタミナ足りない対策
					int needStamina = UtilQuest.GetNeedStamina(MainMenu.m_SelectedQuest);
					// If even full stamina cannot cover the cost, the shortage dialog is shown and
					// the menu returns to quest selection.
					if (needStamina > ClientData.m_ComPlayerData.max_action_point)
					{
						UIBase.PlaySE_SELECT();
						Dialog.Open1B("DLG_STLACK", "BTN_OK", true);
						m_Mode = MODE_NORMAL;
					}
					else if(needStamina > ClientData.m_ComPlayerData.action_point)
					{
						UIBase.PlaySE_SELECT();
						m_dialog = Dialog.Open2B("DLG_NOST", "BTN_USE", "BTN_OTHER", true);
						m_Mode = 200;
					}
					else
					{
						// 受注が安定したらここで設定
						QuestTrusteeSetting();
						// たまに到達してしまうのでガードをかけておく
						if(m_Mode == 700)
						{
							// QuestTrusteeSetting may already have moved to 800 for the unit-count
							// dialog, so only an unchanged 700 advances to wait for the close.
							m_Mode = 701;
						}
					}

				}
			}
			break;

			case 701:
			{
				if(closeRequest == true)
				{
					CloseMenu();
				}
			}
			break;
			// 2012/06/21 <Add End  > トークFWQ
			

			// 2012/07/20 <Add Start> すーぱーだいなそ
			case 10:
			{
				// When the tips dialog reaches MODE0, the tips are saved as seen so later builds
				// skip them, and the talk mode follows.
				if(m_dialog.dmode == Dialog.MODE.MODE0)
				{
					m_dialog = null;
					menuActive = true;
					m_Mode = MODE_TALKDIALOG;
					SaveDataManager.CompleteExtraDragonTips();
				}
			}
			break;
			// 2012/07/20 <Add End  > すーぱーだいなそ

			// 2012/11/13 <Add Start> 報酬つき未消化バグ
			case 30000:
			{
				// Returns to the stored mode only after the hash-check post-process has finished.
				if(MMCommons.IsRunningPostProcess_GetMasterHashCheck() == false)
				{
					m_Mode = m_ReturnModeAfterRedownloadMDB;
				}
			}
			break;
			// 2012/11/13 <Add End  > 報酬つき未消化バグ
			

			// クエスト選択
			case 100:
			{
				// A click is sent to the challenge button, the induction banner or a quest plate
				// by the name of the hit object.
				if(isClick == true)
				{
					// キャラクターサーチ
					if(lastHitObjName == "BChallenge")
					{
						Singleton<SoundManager>.Instance.PlaySE(SoundManager.SEID.SEIDPanelSelect);
						ResetButton();

						// With no reward for this category the click is ignored and the mode stays
						// MODE_NORMAL.
						if (!ClientData.GetCategoryReward(m_ChallengeMenu.m_AreaCategory))
						{
							return;
						}

						// All rewards done opens the completion dialog (300); an unclaimed reward
						// opens the present dialog and claims it (400); otherwise the next reward
						// is previewed (500).
						if (ClientData.GetAreaPresentComplete(m_ChallengeMenu.m_AreaCategory))
						{
							m_ChallengeMenu.m_ChallengeDialog = m_ChallengeMenu.m_ChallengeComp;
							MainMenu.HelpEnable(false);	// ヘルプボタンを消しても、エリア対象のツールチップは残るので
							m_HelpButtonUpdate = false;
							m_Mode = 300;
						}
						else
						{
							//未取得の場合は一つだけ取得モードへ.
							m_ChallengeMenu.m_ChallengeRewardMaster = ClientData.GetNextAreaRewardMaster(
								m_ChallengeMenu.m_ClearTotalNumber, m_ChallengeMenu.m_AreaCategory);

							if (m_ChallengeMenu.m_ChallengeRewardMaster != null)
							{
								m_ChallengeMenu.m_ChallengeDialog = m_ChallengeMenu.m_ChallengePresent;
								MainMenu.HelpEnable(false);	// ヘルプボタンを消しても、エリア対象のツールチップは残るので
								m_HelpButtonUpdate = false;
								m_Mode = 400;
							}
							else
							{
								m_ChallengeMenu.m_ChallengeRewardMaster = ClientData.GetNextAreaRewardMaster(m_ChallengeMenu.m_AreaCategory);
								m_ChallengeMenu.m_ChallengeDialog = m_ChallengeMenu.m_ChallengeNext;
								m_Mode = 500;
								MainMenu.HelpEnable(false);	// ヘルプボタンを消しても、エリア対象のツールチップは残るので
								m_HelpButtonUpdate = false;
							}
						}
					}
					else if(m_InductionButton != null && lastHitObjName == m_InductionButton.name)
					{
						// 2016/3/7 インダクションバナー対応 ここから
						// 誘導バナー
						Singleton<SoundManager>.Instance.PlaySE(SoundManager.SEID.SEIDButtonOK);
						// The first and later visits use different dialog text; both then lock the
						// menu and wait in MODE_INDUCTION_START.
						if(m_InductionBonusFirst == true)
						{
							m_dialog = Dialog.Open2B(TXT_INDUCTION_FIRST, 
													TXT_BTN_INDUCTION_OK, TXT_BTN_INDUCTION_CANCEL, 
													true);
						}
						else
						{
							m_dialog = Dialog.Open2B(TXT_INDUCTION_SECOND, 
													TXT_BTN_INDUCTION_OK, TXT_BTN_INDUCTION_CANCEL, 
													true);
						}
						StartInductionFlow();
						m_Mode = MODE_INDUCTION_START;
						// 2016/3/7 インダクションバナー対応 ここまで
					}
					else
					{
						// クエストの選択
						// ボタンを走査して添え字を出す
						int buttonIndex = 0;
						// buttonIndex stays 0 when no plate name matches lastHitObjName.
						for(int i = 0; i < m_List.Count; i++)
						{
							// ゲームオブジェクトのネームを測っている
							if(m_List[i].gameObject.transform.name == lastHitObjName)
							{
								buttonIndex = i;
								break;
							}
						}
						
						// シーンに渡すためのデータをここで用意する
						MainMenu.m_SelectedQuest = m_List[buttonIndex].GetQuestMaster();
						
						// ボタンを押した時は動作をロックするように、ここでOffする
						ResetButton();

						// スタミナ判定前に、クエスト解放判定まわりを行う
						// 「初回解放演出表示」の条件を足してみる。一回見たらノーマルにする
						if(m_List[buttonIndex].GetQuestMaster().open_sp_event_id != 0
							&& m_List[buttonIndex].GetQuestMaster().open_sp_event_point > 0)	// RACE段階解放クエストはこっちになる
						{
							// 解放フラグがFalseだったら…
							if(m_List[buttonIndex].GetSpEventUnlock() == false)
							{
								// RACE段階解放判定を行う
								int currentRaceCount = 0;
								// Current count is the player's point for the quest's opening
								// event, or 0 when there is no entry for it.
								for (int j = 0; j < ClientData.m_PlayerLogin.sp_event_point_list.Count; j++)
								{
									CommunicationRTD.SpEventPointList point = ClientData.m_PlayerLogin.sp_event_point_list[j];
									if(point.sp_event_id == m_List[buttonIndex].GetQuestMaster().open_sp_event_id)
									{
										currentRaceCount = point.point;
										break;
									}
								}
								
								UIBase.PlaySE_SELECT();
								// 表示テキストをMDB化しました。<<<
								MasterDataRTD.SpEventMaster spEventMaster;
								spEventMaster = ClientData.GetSpEventMasterRecord(m_List[buttonIndex].GetQuestMaster().open_sp_event_id);

								if( spEventMaster != null )
								{
									string strLockMessage;
									string strInfoMessage0;
									string strInfoMessage1;
									
									// The lock message gets the required point count and target
									// name; both info messages get the current count and target
									// name.
									strLockMessage = string.Format( spEventMaster.lock_message, m_List[buttonIndex].GetQuestMaster().open_sp_event_point, spEventMaster.target_name );		// クエスト解放条件
									strInfoMessage0 = string.Format( spEventMaster.info_message_0 , currentRaceCount, spEventMaster.target_name );	// 現在参加している回数
									strInfoMessage1 = string.Format( spEventMaster.info_message_1 , currentRaceCount, spEventMaster.target_name );	// 参加回数< 解放参加回数 の場合
		
									// After this dialog the case breaks with the mode still
									// MODE_NORMAL, so the locked quest does not start.
									m_dialog = Dialog.Open1B3T_Direct(
										strLockMessage,
										strInfoMessage0,
										strInfoMessage1						   ,
										"BTN_OK", true);
								}
								else
								{
									// テキストが取れないのでハードコードでやっておく
									string e = string.Format(GameText.Get("SP_EVENT_LOCK_01"), m_List[buttonIndex].GetQuestMaster().open_sp_event_point);
									string s = string.Format(GameText.Get("SP_EVENT_LOCK_02"), currentRaceCount);
									// Used when the event record is missing: fixed GameText keys
									// get the required point count and the current count.
									m_dialog = Dialog.Open1B3T_Direct(e, s ,GameText.Get("SP_EVENT_LOCK_03"), "BTN_OK", true);
								}
								// 表示テキストをMDB化しました。>>>
								break;
							}
							else
							{
								// The unlock dialog shows only when the first-select flag is set
								// and the quest is not yet cleared; the flag is cleared later in
								// mode 700.
								bool isFirstCheck = false;
								bool isCleared = false;
								// 解放判定がTrueならここに入る
								// 初回解放演出表示Flagと、クリア済みフラグをチェックして、それぞれTFだったら演出入れる
								isFirstCheck = ClientData.GetQuestFirstSelectFlag(m_List[buttonIndex].GetQuestMaster().flag_no);
								isCleared    = ClientData.GetQuestClearFlag(m_List[buttonIndex].GetQuestMaster().flag_no);

								// 初回解放演出
								if((isFirstCheck == true) && isCleared == false)
								{
									UIBase.PlaySE_SELECT();
									// 表示テキストをMDB化しました。<<<
									MasterDataRTD.SpEventMaster spEventMaster;
									spEventMaster = ClientData.GetSpEventMasterRecord(m_List[buttonIndex].GetQuestMaster().open_sp_event_id);

									if( spEventMaster != null )
									{
										string strUnlockeMessage;

										strUnlockeMessage = string.Format( spEventMaster.unlock_message , m_List[buttonIndex].GetQuestMaster().open_sp_event_point, spEventMaster.target_name );
										m_dialog = Dialog.Open1B_Direct(
											strUnlockeMessage						   ,
											"BTN_OK", true);

									}
									else
									{
										string e = string.Format(GameText.Get("SP_EVENT_UNLOCK"), m_List[buttonIndex].GetQuestMaster().open_sp_event_point);
										m_dialog = Dialog.Open1B_Direct(e, "BTN_OK", true);
									}
									// 表示テキストをMDB化しました。<<<
									m_Mode = 700;
									// 初回解放フラグは演出のOK後に落とす
									break;
								}
							}
						}
						// 2012/06/21 <Add End  > トークFWQ


						UtilQuest.QuestActiveCheckUpdate(true);
						// スタミナ判定
						int needStamina = UtilQuest.GetNeedStamina (MainMenu.m_SelectedQuest);
						// Example: max 50, current 20, cost 30 opens the shop dialog (mode 200);
						// cost 60 only shows the error; cost 15 proceeds.
						if (needStamina > ClientData.m_ComPlayerData.max_action_point)
						{
							UIBase.PlaySE_SELECT();
							Dialog.Open1B("DLG_STLACK", "BTN_OK", true);
						}
						else if (needStamina > ClientData.m_ComPlayerData.action_point)
						{
							UIBase.PlaySE_SELECT();
							m_dialog = Dialog.Open2B("DLG_NOST", "BTN_USE", "BTN_OTHER", true);
							m_Mode = 200;
						}
						else
						{
							// 受注が安定したらここで設定
							QuestTrusteeSetting();
						}
					}
				}
				else if(closeRequest == true)
				{
					CloseMenu();
				}
				else
				{
					// On idle frames the quest list is refreshed whenever UpdateLoginReset returns
					// false.
					if(MainMenu.Instance.UpdateLoginReset() == false)
					{
						// クエスト選択画面が生き残っている場合のMDB更新を反映させることが目的
						MainMenu.Instance.UpdateQuestListReset();
					}
				}
				break;
			}

			case 300:
			{
				// Opens whichever dialog mode 100 chose and blocks dialog colliders and tabs only
				// when menu changes are allowed; mode 500 does the same.
				m_ChallengeMenu.m_ChallengeDialog.Open();
				m_ChallengeMenu.m_ChallengeDialog.Init(m_ChallengeMenu);

				if (MainMenu.Instance.IsMenuChangeEnable()) {
					ResidentManager.SetDialogCollider(true);
					MainMenu.Instance.SetTabActive(false);
				}

				m_Mode = 600;
			}
			break;

			case 500:
			{
				m_ChallengeMenu.m_ChallengeDialog.Open();
				m_ChallengeMenu.m_ChallengeDialog.Init(m_ChallengeMenu);

				if (MainMenu.Instance.IsMenuChangeEnable()) {
					ResidentManager.SetDialogCollider(true);
					MainMenu.Instance.SetTabActive(false);
				}

				m_Mode = 600;
			}
			break;

			case 800:
			{
				// Waits for the unit-count dialog from QuestTrusteeSetting to close, then unlocks
				// input and the back button.
				if(m_dialog.dmode == Dialog.MODE.MODE0)
				{
					menuActive = true;
					m_BackEnable = true;
					m_Mode = MODE_NORMAL;
				}
			}
			break;
			// 2016/3/7 インダクションバナー対応 ここから
			// 誘導バナー
			case MODE_INDUCTION_START:
			{
				// 終了
				if(m_dialog == null || m_dialog.button == DlgButton.Cancel)
				{
					// A dialog already cleared or cancelled ends the flow and restores the banner
					// and colliders.
					EndInductionFlow();
					m_Mode = MODE_NORMAL;
				}
				// 決定
				else if(m_dialog.button == DlgButton.Ok)
				{
					if(m_InductionBonusFirst == true)
					{
						// The first visit claims bonus 0 before opening the site; later visits
						// open the store URL at once.
						StartCoroutine(Singleton< ComManager >.Instance.PostBonus(0u));

						m_Mode = MODE_INDUCTION_WAIT_COM;
					}
					else
					{
						m_dialog = null;
						Application.OpenURL(Singleton< ResidentManager >.Instance.GetTitleBannerStoreUrl(m_InductionToSiteIndex));
						m_Mode = MODE_INDUCTION_OPEN_SITE;
					}
				}
			}
			break;

			case MODE_INDUCTION_WAIT_COM:
			{
				if(ComManager.IsEnd() == true)
				{
					// On success the present fetch time is cleared and the site opened; any
					// failure shows an error dialog and goes to confirm.
					if(ComManager.m_LastError == PROC_CODE.PROC_CODE_OK)
					{
						ClientData.m_PresentDataTime = System.DateTime.MinValue;	//時間指定.

						m_dialog = null;
						Application.OpenURL(Singleton< ResidentManager >.Instance.GetTitleBannerStoreUrl(m_InductionToSiteIndex));
						m_Mode = MODE_INDUCTION_OPEN_SITE;
					}
					else
					{
						SetChildColliderEnable(true);
						m_dialog = Dialog.Open1B("ER_NG_USER", "BTN_OK", true);
						ResetButton();
						m_Mode = MODE_INDUCTION_CONFIRM;
					}
				}

			}
			break;
			// 外部サイトに飛んで帰ってきたとき.
			// void OnApplicationPause(bool pauseStatus){}で原則フラグを立てる
			// そのあと、数フレーム余分に来るのでスルーしておく
			case MODE_INDUCTION_OPEN_SITE:
			// Does nothing until OnApplicationPause(false) moves the mode to
			// MODE_INDUCTION_RETURN.
			break;

			case MODE_INDUCTION_RETURN:
			{
				// 終了
				if(m_InductionBonusFirst == true)
				{
					// After the first visit the follow-up dialog shows, the flag drops, and the
					// banner switches to its second sprite set.
					m_dialog = Dialog.Open1B(	TXT_INDUCTION_AFTER, 
												"BTN_OK", true);
					ResetButton();
					m_InductionBonusFirst = false;
					SetupInductionSprite(m_InductionBonusFirst);
					m_Mode = MODE_INDUCTION_CONFIRM;
				}
				else
				{
					EndInductionFlow();
					m_Mode = MODE_NORMAL;
				}

			}
			break;

			case MODE_INDUCTION_CONFIRM:
			{
				// 終了
				if(m_dialog == null || m_dialog.button == DlgButton.Ok)
				{
					// The flow ends on Ok, or when no dialog is left to wait on.
					EndInductionFlow();
					m_Mode = MODE_NORMAL;
				}
			}
			break;
			// 2016/3/7 インダクションバナー対応 ここまで
		}
	}
	
	// リスト表示ソート
	static int Compare_Quest(UIQuestPlate a, UIQuestPlate b)
	{
		// Example: display_order 2 against 5 gives -1; equal orders with ids 80001 and 80002 also
		// give -1; same order and id give 0.
		if(a.GetQuestMaster().display_order < b.GetQuestMaster().display_order)
		{
			return -1;
		}
		else if(a.GetQuestMaster().display_order > b.GetQuestMaster().display_order)
		{
			return 1;
		}
		else if(a.GetQuestMaster().id < b.GetQuestMaster().id)
		{
			return -1;
		}
		else if(a.GetQuestMaster().id > b.GetQuestMaster().id)
		{
			return 1;
		}
		
		return 0;
	}

	// 2016/3/7 インダクションバナー対応
	// 誘導バナー
	// 押したのち外部サイトにとんだあと、戻ってきたことをチェックする
	void OnApplicationPause(bool pauseStatus)
	{
		// Only a resume (pauseStatus false) counts, and only while waiting in
		// MODE_INDUCTION_OPEN_SITE.
		if(pauseStatus == true)
		{
			return;
		}
		if(m_Mode == MODE_INDUCTION_OPEN_SITE)
		{
			m_Mode = MODE_INDUCTION_RETURN;
		}
	}

	// バナーのアクティブ可否
	// 親オブジェクトをアクティブ有効/無効する. 
	private void SetEnableInductionButton(bool enable)
	{
		// A banner that was never assigned makes this a no-op.
		if(m_InductionButton == null)
		{
			return;
		}
		m_InductionButton.SetActiveRecursively(enable);
	}
	// 何回目に対応するバナーか
	// 子オブジェクトスプライト有効/無効する
	private void SetupInductionSprite(bool isFirst)
	{
		// 1回
		if(m_Induction1Sprt != null)
		{
			// The first set is enabled exactly when isFirst is true and the second set exactly
			// when it is false, so one set is visible at a time.
			int i, nCount = m_Induction1Sprt.Length;
			for(i = 0; i < nCount; i++)
			{
				m_Induction1Sprt[i].enabled = isFirst;
			}
		}
		// 2回~n回
		if(m_Induction2Sprt != null)
		{
			int i, nCount = m_Induction2Sprt.Length;
			for(i = 0; i < nCount; i++)
			{
				m_Induction2Sprt[i].enabled = !isFirst;
			}
		}
	}
	// 誘導開始
	private void StartInductionFlow()
	{
		ResetButton();							// 押せないようにする
		SetChildColliderEnable(false);			// pickしない
		SetEnableInductionButton(false);		// 見えないようにする
	}
	// 誘導終了
	private void EndInductionFlow()
	{
		// Clearing m_dialog here keeps the induction modes from reading a stale dialog.
		m_dialog = null;
		ResetButton();							// OKで閉じて押せるようにする
		SetEnableInductionButton(true);			// 見えるようにする
		SetChildColliderEnable(true);			// pickできるようにする
		
	}
	// 2016/3/7 インダクションバナー対応 ここまで


	// 2012/06/26 <Add Start> フレンド選択省略
	void QuestTrusteeSetting()
	{
		// すーぱーだいなそだったら、このクエストのすーぱーだいなそ解放フラグを立てる
		mb_SuperDinosaur = MainMenu.m_SelectedQuest.PT_NUM == 6;

		// 2012/07/20 <Add Start> フールプルーフ追加
		if (ClientData.m_PlayerUnits.Count < 5
		&& true == mb_SuperDinosaur)
		{
			// ユニット数が5より少なかったらメッセージを出して退室
			Singleton< SoundManager>.Instance.PlaySE(SoundManager.SEID.SEIDButtonOK);
			// A selected quest with PT_NUM 6 while the player has fewer than 5 units gets an error
			// dialog; input is locked and mode 800 waits for it to close.
			m_dialog = Dialog.Open1B("DLG_ERR_UNDER_UNIT", "BTN_OK", true);
			// クリックさせるわけにはいかないのでLock
			menuActive = false;
			m_BackEnable = false;
			m_Mode = 800;
		}
		else
		{
		// 2012/07/20 <Add End  > フールプルーフ追加
	
			// MainMenu.m_SelectedQuestがNullにならない様にGUARD	2012/12/19
			if(null != MainMenu.m_SelectedQuest
			&& 0 < MainMenu.m_SelectedQuest.h_id)
			{
				// Quests with a fixed helper (h_id above 0) get a placeholder helper record built
				// from h_id and h_lv and skip helper selection.
				HelperData helperData = new HelperData();
				helperData.user_id = 0;	// ダミー
				helperData.user_name = "EventHelper";	// ダミー
				helperData.rank = 1;	// ダミー

				helperData.last_play_date = System.DateTime.Now;
				helperData.friend = false;	// フレンドじゃないよう
				helperData.friend_point = false;	// 表示しないよう
				helperData.unit_id = MainMenu.m_SelectedQuest.h_id;	// 設定されているキャラ
				helperData.unit_level = MainMenu.m_SelectedQuest.h_lv;	//	固定レベル

				helperData.unit_bonus_life = 0;
				helperData.unit_bonus_attack = 0;
				helperData.unit_bonus_heal = 0;

				MainMenu.m_HelperData = helperData;
		
				// 2012/06/26 <Add Start> すーぱーだいなそ用の受注画面に飛ばす
				UIMainMenu.MENU_MODE menuMode = UIMainMenu.MENU_MODE.QUEST_CONFIRM;
				if(MainMenu.m_SelectedQuest.PT_NUM == 6)
				{
					// PT_NUM 6 quests go to their own confirm screen.
					menuMode = UIMainMenu.MENU_MODE.QUEST_CONFIRM_6;
				}

				MainMenu.Instance.ChangeMenu(menuMode, false);
				// 2012/06/26 <Add End > すーぱーだいなそ用の受注画面に飛ばす
			}
			else
			{
				// ヘルパー固定じゃない 20121015
				MMQuestConfirm_6.mb_ShowSecondMessage = true;
				// Without a fixed helper, the second message is flagged for MMQuestConfirm_6 and
				// helper selection opens.
				MainMenu.Instance.ChangeMenu(UIMainMenu.MENU_MODE.SELECT_HELPER, false);
			}
		// 2012/07/20 <Add Start> フールプルーフ追加
		}
		// 2012/07/20 <Add End  > フールプルーフ追加
	}
	// 2012/06/26 <Add End  > フレンド選択省略

	// 閉じる
	void CloseMenu()
	{
		// ダイアログを触られないようにバトンタッチしておく
		ResidentManager.SetDialogCollider(false);
		MainMenu.Instance.SetTabActive(true);

		//2014/07/07 忙しい時用デバックメニューのために追加
		DebugMenu.allQuestUnlock2 = false;
		
		
		// The dialog collider, tabs and debug unlock flag are reset before Close(true).
		Close(true);
	}

	/// <summary>
	/// Returns empty strings and zeros unless the current area or map event record exists; the talk
	/// trigger type is area entry for areas and event start for map events.
	/// </summary>
	public static QuestGroupParam GetQuestGroupParam(){
		QuestGroupParam param = new QuestGroupParam();
		param.name = string.Empty;
		param.banner_bg_texture = string.Empty;
		param.icon_texture = string.Empty;
		param.text = string.Empty;
		param.groupID = 0;
		param.talkTriggerType = 0;
		if(ClientData.m_QuestGroupType == ClientData.eQuestGroup.AREA_MASTER)
		{
			MasterDataRTD.QuestAreaMaster master = ClientData.GetQuestAreaMaster(ClientData.m_QuestAreaID);
			if(master != null){
				param.name = master.name;
				param.banner_bg_texture = master.banner_bg_texture;
				param.icon_texture = master.icon_texture;
				param.text = master.text;
				param.groupID = master.id;
				param.talkTriggerType = (byte)GlobalDefines.TalkTriggerType.AREA_ENTRY;
			}
		}
		else
		{
			MasterDataRTD.MapEventMaster master = ClientData.GetMapEventMaster(ClientData.m_MapEventID);
			if(master != null){
				param.name = master.name;
				param.banner_bg_texture = master.banner_bg_texture;
				param.icon_texture = master.icon_texture;
				param.text = master.text;
				param.groupID = master.id;
				param.talkTriggerType = (byte)GlobalDefines.TalkTriggerType.EVENT_START;
			}
		}
		return param;
	}
	/// <summary>
	/// Display data for the current quest group, filled by GetQuestGroupParam.
	/// </summary>
	public class QuestGroupParam{
		public string name;
		public string banner_bg_texture;
		public string icon_texture;
		public string text;
		public uint groupID;
		public byte talkTriggerType;
	}
}
