/*
 * Runs the login screen as a per-frame state machine keyed on m_Mode. It opens the menu,
 * optionally downloads master data, logs in when needed, then shows the login bonus and
 * friend-point dialogs. Finally it hands off to the next menu or steers a player whose tutorial is
 * unfinished. Update advances at most one step per frame and waits on dialogs, coroutines and talk
 * playback by polling their state. ChangeMainMenu and TutorialClearCheck choose the destination,
 * and tutorial talks pass through SetTutoTalkManager into mode 1000, whose talk ID decides the
 * following step.
 */
using UnityEngine;


public class MMLogin : UIMenuCtrl
{
	/// <summary>
	/// The dialog currently being waited on; it is reused for loading, friend-point, time-stamp
	/// error and tutorial dialogs, and modes 101, 105, 1100 and 2101-2103 poll its dmode.
	/// </summary>
	private Dialog m_dialog;
    /// <summary>
    /// Non-null while the login bonus panel is up; UpdateLoginBonus drops the reference once the
    /// panel reports it is no longer open.
    /// </summary>
    private UILoginBonusDialog m_UILoginBonusDialog;
    /// <summary>
    /// Step inside UpdateLoginBonus: 0 opens the panel, 1 shows the sequential-login text. Mode 0
    /// resets it.
    /// </summary>
    private int m_LoginBonusSeq = 0;
    /// <summary>
    /// Counts the sequential-login messages shown; step 1 only shows one while this is zero, so the
    /// next pass ends the bonus display.
    /// </summary>
    private int m_LoginBonusCt = 0;
    /// <summary>
    /// Mode 100 keeps calling UpdateLoginBonus until this is set.
    /// </summary>
    private bool m_LoginBonusFinish = false;
    /// <summary>
    /// Marks that the friend-point dialog may be shown; mode 100 later narrows it to whether any
    /// points were actually received.
    /// </summary>
    private bool mb_ShowDialog_FP;
    /// <summary>
    /// Elapsed time from GlobalDefines.UNIX_EPOCH to the UTC time at which the login request was
    /// started.
    /// </summary>
    private System.TimeSpan m_LoginTimeSpan;

	/// <summary>
	/// When true, mode 2 routes through the master data download (modes 10-12) before login; it is
	/// cleared as soon as it is read, so the download runs once per request.
	/// </summary>
	public static bool mb_MasterDL;
	/// <summary>
	/// Destination menu after login; Start copies it from MainMenu and ChangeMainMenu uses it once
	/// no tutorial step is pending.
	/// </summary>
	public static UIMainMenu.MENU_MODE m_NextMode = UIMainMenu.MENU_MODE.BACK;

	[SerializeField] private MMHeaderController m_Header;

    /// <summary>
    /// Talk last started by SetTutoTalkManager; mode 1000 switches on it once the talk ends.
    /// </summary>
    private int m_TutoTalkID;
    private int m_FriendPoint; // ログインによるフレンドポイント加算量

    //------------------------------------------------------------
    protected override void Start()
    {
        base.Start();

        // Loaded before the first Update, since UpdateLoginBonus compares the login time with
        // SaveDataManager.m_LoginBonusChkTime and writes it back.
        SaveDataManager.LoadLoginBonus();

        // メインメニューからのメニュー遷移モードを保存しておく
        MMLogin.m_NextMode = MainMenu.Instance.GetAreaMenuMode();
    }

    //------------------------------------------------------------
    public override void Reset()
    {
        base.Reset();
        m_MyMode = UIMainMenu.MENU_MODE.LOGIN;
        m_BackMode = UIMainMenu.MENU_MODE.LOGIN;
        m_TitleKey = "";
        m_UnderMessageKey = "";
        m_HelpKey = "";
    }

    //------------------------------------------------------------
    protected void Update()
    {
      // When BaseUpdate returns false, the whole state machine is skipped for that frame.
      if( !BaseUpdate() )
            return;

		switch(m_Mode)
		{
		case 0: // タイトル開放
			MainMenu.Instance.SetModeTitleActive(false);
            // Per-login bonus and friend-point state is reset here, before the menu opens, so mode
            // 100 starts from a clean slate.
            m_LoginBonusFinish = false;
            m_LoginBonusSeq = 0;
            m_LoginBonusCt = 0;
			m_Mode++;
            mb_ShowDialog_FP = false;
			break;

		case 1: // 開始待ち
			// Opening waits until no other menu is still closing.
			if(UIMenuCtrl.m_CloseMenuCount == 0)
			{
				Open();
				m_Mode++;
			}
			break;

		case 2: // メニュー表示完了
			// Once openRequest has cleared, the menu is treated as open and the flow branches to
			// the download or straight to login.
			if(!openRequest)
			{
				menuActive = true;

				if(mb_MasterDL)
				{
					mb_MasterDL = false;
					m_Mode = 10;
				}
				else
					m_Mode = 20;
			}
			break;

            // マスターデータのダウンロードのみ
		case 10:
			// Paired with EndDownloadCoroutine in mode 11, which runs only after
			// m_CoroutineDownloadEnd is reported.
			ComManager.StartDownloadCoroutine();
            // The one-slot queue holds COMQ.MASTER, the enum's first value.
            ComManager.COMQ[] queue = new ComManager.COMQ[1];
            StartCoroutine(ComManager.Instance.Coroutine_Download(queue, false));
			m_dialog = Dialog.OpenLoading();

			m_Mode++;
			break;
		case 11:
			if(ComManager.Instance.m_CoroutineDownloadEnd)
			{
				ComManager.EndDownloadCoroutine();
				m_dialog.CloseRequest();
				// After the master data arrives, asset bundles are requested; mode 12 waits for
				// IsLoading to turn false before SetupAfterGetMaster and login.
				CommonDataAssetBundleManager.Instance.SetRequestAfterGetMaster();
				m_Mode++;
			}
			else
			{
				// While the download runs, the loading dialog shows progress, e.g. 3 of 10 files
				// gives "Loading...", a line break, then "3 / 10".
				int curCount = ComManager.Instance.getCurMDBLoadCount;
				int maxCount = ComManager.Instance.getMaxMDBLoadCount;

				string strMessage = "Loading..." + "\n" + curCount.ToString() + " / " + maxCount.ToString();
				m_dialog.SetMainMessage(strMessage);
			}
			break;
		case 12:
			if(!CommonDataAssetBundleManager.Instance.IsLoading())
			{
				CommonDataAssetBundleManager.Instance.SetupAfterGetMaster();
				m_Mode = 20;
			}
			break;

            //ログイン
        case 20:
            // Without a needed login, the network step is skipped; the friend-point dialog is then
            // allowed only if points from an earlier login are still recorded.
            if (ClientData.IsNeedLogin())
            {
                StartCoroutine(ComManager.Instance.Login());
                m_LoginTimeSpan = ClientData.GetNowTimeUTC() - GlobalDefines.UNIX_EPOCH;
                m_Mode++;
            }
            else
            {
                if (ClientData.m_PlayerLogin.received_friend_point > 0) mb_ShowDialog_FP = true;
                m_Mode = 100;
            }
            break;
        case 21:
            // ComManager.IsEnd is polled until the Login coroutine started in mode 20 finishes.
            if (ComManager.IsEnd())
            {
                //ログイン後ユーザデータに反映
				ClientData.m_ComPlayerData.friend_point = ClientData.m_PlayerLogin.friend_point;
                ClientData.m_ComPlayerDataTime = ClientData.GetNowTime();
                ClientData.mb_RequestLogin = false;

                mb_ShowDialog_FP = true;
                m_Mode = 100;

                // With TimeStampLogin on, a failed IsUpdateTomorrowTimeStamp check overrides mode
                // 100 with 105, so the login bonus and friend-point dialogs are skipped and
                // ChangeMainMenu runs once the error dialog closes.
                if( ClientData.TimeStampLogin )
                {
                    if( !ClientData.IsUpdateTomorrowTimeStamp() )
                    {
						m_dialog = Dialog.Open1B("DLG_ERR_TIME_STAMP", "BTN_OK", true);
                        m_Mode = 105;
                    }
                }
            }
            break;

            // ログインボーナス・FP獲得表示
        case 100:
            if (!m_LoginBonusFinish)
            {
                UpdateLoginBonus();
            }
            else
            {
                int receivedPoint = ClientData.m_PlayerLogin.received_friend_point;
                m_FriendPoint = 0;
                // The flag can only be narrowed here: if it was true and receivedPoint is 0 it
                // becomes false and the flow goes straight to ChangeMainMenu.
                if (mb_ShowDialog_FP) mb_ShowDialog_FP = receivedPoint > 0;

                if (mb_ShowDialog_FP)
                {
                    // Format arguments are help_count, the points just received, and friend_point
                    // / 100 with integer division, so 250 shows as 2.
                    m_dialog = Dialog.Open1B_Direct(string.Format(GameText.Get("LOGINFRIEND_POINT_00"), ClientData.m_PlayerLogin.help_count, receivedPoint, ClientData.m_PlayerLogin.friend_point / 100), "BTN_OK", true);
                    m_Mode = 101;
                    // Received points are zeroed so the same amount is not announced again on a
                    // later login screen.
                    ClientData.m_PlayerLogin.received_friend_point = 0;
                }
                else
                {
                    ChangeMainMenu();
                }
            }
            break;

        // FP獲得ダイアログ終了処理
        case 101:
            if( m_dialog.dmode == Dialog.DMODE.CLOSED )
            {
                ChangeMainMenu();
            }
            break;

        // タイムスタンプエラーダイアログ終了
        case 105:
			if( m_dialog.dmode == Dialog.DMODE.CLOSED )
            {
                ChangeMainMenu();
			}
            break;

		case 200: // 終了待ち
			// Mode 200 idles until a close is requested from outside the state machine.
			if(closeRequest)
			{
				Close(true);
                break;
			}
			break;

            //チュートリアル
        case 900:
            // When the tutorial is already complete, the flow goes to the normal bonus and menu
            // path instead of the tutorial check.
            if (ClientData.IsTutorialCompleat())
            {
                m_Mode = 100;
                break;
            }

            TutorialClearCheck();

            break;

        case 950:
            // After pending communication ends, a fresh login is started; mode 960 reruns the
            // tutorial check once that login has also finished.
            if (ComManager.IsEnd())
            {
                Debug.LogWarning(">Update Tutorial Flag!!!");
                StartCoroutine(ComManager.Instance.Login());

                m_Mode = 960;
            }
            break;

        case 960:
            if (ComManager.IsEnd())
            {
                TutorialClearCheck();
            }
            break;

        case 1000:
            // The next step waits for both the talk and any resident effect to finish.
            if (Singleton<UITalkManager>.Instance.IsEnd() && ResidentManager.Instance.isEffectEnd)
            {
                Debug.LogWarning(">End Talk : " + m_TutoTalkID);

                // IDs not listed here, including those returned by GetNoLoopTalkID, fall to the
                // default and reopen the yes/no question in mode 1100, repeating until the player
                // answers OK.
                switch (m_TutoTalkID)
                {
                    case 20000:
                        MoveTutorialQuestList();
                        break;
                    case 20001:
                        MainMenu.curTutoFlow_New = GlobalDefines.E_TUTO_NEW_500.UNIT_EVO;
                        m_Mode = 2000;
                        break;
                    case 20002:
                        MoveTutorialQuestList();
                        break;
                    case 20003:
                        MoveTutorialQuestList();
                        break;
                    case 20004:
                        m_Mode = 1100;
                        m_dialog = Dialog.Open2B("NO_LOOP_QUESTION", "NO_LOOP_BTN_OK_01", "NO_LOOP_BTN_NO_01", true);
                        break;
                    case 20005:
                        MainMenu.curTutoFlow_New = GlobalDefines.E_TUTO_NEW_500.RARE_GACHA;
                        m_Mode = 2000;
                        break;
                    case 20051:
                        MoveTutorialQuestList();
                        break;
                    case 20052:
						// Talk 20052 completes the existing-user tutorial: the world map opens,
						// menu changes are re-enabled and this menu closes.
						MainMenu.Instance.ChangeMenu( UIMainMenu.MENU_MODE.WORLD_MAP, false );
                        MainMenu.curTutoFlow_Exi = GlobalDefines.E_TUTO_EXI_500.COMPLEAT;
                        MainMenu.Instance.mb_ChangeEnable = true;
                        Close(true);
                        break;
                    default:
                        m_dialog = Dialog.Open2B("NO_LOOP_QUESTION", "NO_LOOP_BTN_OK_01", "NO_LOOP_BTN_NO_01", true);
                        m_Mode = 1100;
                        break;
                }
            }
            break;


        case 1100:
            if (m_dialog.dmode == Dialog.DMODE.CLOSED)
            {
                // OK moves on to talk 20005; any other answer plays the next unread talk in the
                // no-loop list.
                if (m_dialog.button == DlgButton.Ok)
                {
                    SetTutoTalkManager(20005);
                }
                else
                {
                    SetTutoTalkManager(GetNoLoopTalkID());
                }
            }
            break;

        case 2000:
            if (openRequest == false)
            {
                // The arrow points at the tab for the step stored in curTutoFlow_New; other flow
                // values show no arrow.
                switch (MainMenu.curTutoFlow_New)
				{
					case GlobalDefines.E_TUTO_NEW_500.UNIT_EVO:
						MainMenu.Instance.m_TutoArrowObj.SetUp( TutoArrowMenu.E_TYPE.TUTO_EVO_BTN_TAB, MainMenu.Instance.m_IconTabbar );
						break;

					case GlobalDefines.E_TUTO_NEW_500.RARE_GACHA:
						MainMenu.Instance.m_TutoArrowObj.SetUp( TutoArrowMenu.E_TYPE.TUTO_GACHA_BTN_TAB, MainMenu.Instance.m_IconTabbar );
						break;
                }

                menuActive = true;
                // Menu changes stay disabled while this menu idles in mode 200 with the arrow
                // shown.
                MainMenu.Instance.mb_ChangeEnable = false;
                m_Mode = 200;
            }
            break;

            // クエスト案内
        case 2100:
            // Two guide dialogs are shown in turn, and the world map opens only after the last one
            // closes.
            m_dialog = Dialog.OpenGuid("TUTO_QUEST_INST_01", "BTN_OK", true);
            m_Mode++;
            break;

        case 2101:
            if (m_dialog.dmode == Dialog.DMODE.CLOSED)
            {
                m_dialog = Dialog.OpenGuid("TUTO_QUEST_INST_02", "BTN_OK", true);
                m_Mode++;
            }
            break;

        case 2102:
            if (m_dialog.dmode == Dialog.DMODE.CLOSED)
            {
                m_Mode++;
            }
            break;

        case 2103:
            if (m_dialog.dmode == Dialog.DMODE.CLOSED)
            {
                MainMenu.Instance.ChangeMenu(UIMainMenu.MENU_MODE.WORLD_MAP, true);
                Close(true);
            }
            break;
		}
    }

    //------------------------------------------------------------
    // メインメニューへ遷移
    private void ChangeMainMenu()
    {
		// プレゼント獲得日時を初期化
		ClientData.m_PresentDataTime = System.DateTime.MinValue;

        // 所持上限確認
        if (MMUnitOver.CheckUnitOver())
        {
            // If the owned-unit limit is exceeded, the parent UI receives UnitOverMenu and this
            // menu only idles, so neither the tutorial nor m_NextMode is entered.
            parentUI.SendMessage("UnitOverMenu");
            m_Mode = 200;
            return;
        }

        if (!ClientData.IsTutorialCompleat())
        {
            TutorialClearCheck();
        }
        else
        {
            MainMenu.Instance.ChangeMenu(MMLogin.m_NextMode, false);
            m_Mode = 200;
        }
    }

    //------------------------------------------------------------
    // ログインボーナスの有無をチェック
    public static bool CheckLoginBonus()
    {
        // A pending login counts as a possible bonus because the server flag is not known yet;
        // without login data there is none; otherwise login_bonus decides.
        if (ClientData.IsNeedLogin()) return true;
        if (ClientData.m_PlayerLogin == null) return false;
        if (!ClientData.m_PlayerLogin.login_bonus) return false;
        return true;
    }

    ///------------------------------------------------------------
    // ログインボーナスポップアップ描画
    public void UpdateLoginBonus()
    {
        if (m_LoginBonusFinish) return;
        // Bonus steps pause while any dialog opened by this class is still open.
        if (m_dialog != null && m_dialog.dmode != Dialog.DMODE.CLOSED) return;
        if (m_UILoginBonusDialog != null)
        {
            if (m_UILoginBonusDialog.IsOpen() == false)
            {
                m_UILoginBonusDialog = null;
                //タブを表示する
                MainMenu.Instance.SetTabActive(true);
            }
            return;
        }
        // A same calendar date as the saved check time means the bonus was already shown; this
        // returns before the save block below, whose date already matches.
        if (ClientData.m_PlayerLoginTime.Day == SaveDataManager.m_LoginBonusChkTime.Day && ClientData.m_PlayerLoginTime.Year == SaveDataManager.m_LoginBonusChkTime.Year && ClientData.m_PlayerLoginTime.Month == SaveDataManager.m_LoginBonusChkTime.Month)
        {
            m_LoginBonusFinish = true;
            return;
        }
        if (ResidentManager.Instance.isEffectEnd == false) return;

        switch (m_LoginBonusSeq)
        {
        case 0:
            // With no bonus flagged, step 0 still advances without opening the panel.
            if (ClientData.m_PlayerLogin != null && ClientData.m_PlayerLogin.login_bonus)
            {
                m_UILoginBonusDialog = ResidentManager.Instance.m_UILoginBonusDialog;
				m_UILoginBonusDialog.Open(true);

				// A map is made visible behind the panel if neither is shown, chosen by
				// m_useLastMapWorld.
				if( !UIWorldMap.IsVisible() && !UIFieldMap.IsVisible() )
				{
					if( ClientData.m_useLastMapWorld )
						UIWorldMap.SetVisible( true );
					else
						UIFieldMap.SetVisible( true );

				}

                MainMenu.Instance.CloudFadeOut();
            }
            m_LoginBonusSeq++;
            break;

        case 1:
            //優先順位順にボーナス表示
            if (ClientData.GetLoginBonusMaster() != null && m_LoginBonusCt == 0)
            {
                int SequenceLoginDays = ClientData.m_ComPlayerData.sequence_login_days;
                // The day is clamped to 1..7, e.g. 0 gives 1 and 10 gives 7, yet the message is
                // formatted with the real count, so ten days uses the 7-day text but shows 10.
                int AddDay = SequenceLoginDays;
				if( AddDay <= 0 )
					AddDay = 1;
				else if( AddDay > 7 )
					AddDay = 7;

				string str = string.Empty;
                for (int i = 0; i < ClientData.m_SequenceLoginBonusMaster.Length; i++)
                {
                    // Text from every master row with a matching add_day is concatenated, and an
                    // empty result shows no dialog.
                    if( ClientData.m_SequenceLoginBonusMaster[i].add_day == AddDay )
						str += ClientData.m_SequenceLoginBonusMaster[i].text;
                }

                if (string.IsNullOrEmpty(str) == false)
                {
                    m_dialog = Dialog.Open1B_Direct(string.Format(str, SequenceLoginDays), "BTN_OK", true);
                }
				// The cast uses Unity's object truthiness, so a destroyed panel is not closed.
				if ((bool)m_UILoginBonusDialog) 
					m_UILoginBonusDialog.Close ();
                m_LoginBonusCt++;
            }
            else m_LoginBonusFinish = true;
            break;
        }
        //演出終了
        if (m_LoginBonusFinish)
        {
            // This block is reached only through step 1's else branch, so bonus setup, the header
            // refresh and the saved date happen once per shown bonus.
            ClientData.SetUpSeqLoginBonus();
            m_Header.UpdateLoginBonus();
            //ログインボーナス表示日付記録
            SaveDataManager.m_LoginBonusChkTime = ClientData.m_PlayerLoginTime;
            SaveDataManager.SaveLoginBonus();
            SaveDataManager.SaveLoginBonusParam();
        }
    }
    //------------------------------------------------------------
    // ログインしチュートリアル未クリアだった場合連れて行く先
    public void MoveTutorialQuestList()
    {
		// Tabs are hidden and quest area 1 is selected before the quest list opens; the menu then
		// idles in 200.
		MainMenu.Instance.SetTabActive( false );
		MainMenu.isLocalBack = true;

		ClientData.SetQuestAreaID(1);
		MainMenu.Instance.ChangeMenu(UIMainMenu.MENU_MODE.SELECT_QUEST, false);
        m_Mode = 200;
    }

    //TutorialTalk//
    private void SetTutoTalkManager(int talk_id)
    {
        Debug.LogWarning(">Check TutoTalk : " + talk_id);

        m_TutoTalkID = talk_id;

        // Playback is started here and mode 1000 polls until the talk ends before acting on
        // m_TutoTalkID.
        Singleton<UITalkManager>.Instance.Play((uint)m_TutoTalkID, false);
        m_Mode = 1000;
    }

    private bool IsRead_Talk(int talk_id)
    {
        bool b_read = false;

        MasterDataRTD.TalkDialogHeaderMaster talkDataHeader = ClientData.GetTalkDialogHeaderMaster((uint)talk_id);
        // A talk counts as read when UITalkManager has the flag_no from its header master.
        b_read = Singleton<UITalkManager>.Instance.IsRead(talkDataHeader.flag_no);

        return b_read;
    }


    private int GetNoLoopTalkID()
    {
        int next_talk_id = 0;

        // Returns the first unread ID in NEW_USER_ATS_NO_LOOP, or the last entry once every entry
        // is read, e.g. with the first read and the second unread, the second is chosen. An empty
        // list gives 0.
        for (int i = 0; i < GlobalDefines.NEW_USER_ATS_NO_LOOP.Length; i++)
        {
            if( IsRead_Talk( GlobalDefines.NEW_USER_ATS_NO_LOOP[i] ) == false || i ==GlobalDefines.NEW_USER_ATS_NO_LOOP.Length -1 )
            {
                next_talk_id = GlobalDefines.NEW_USER_ATS_NO_LOOP[i];
                break;
            }
        }

        return next_talk_id;
    }

    private bool IsNoLoopClear()
    {
        bool b_clear = false;

        // The no-loop section counts as cleared once talk 20005's flag has been read.
        MasterDataRTD.TalkDialogHeaderMaster talkData = ClientData.GetTalkDialogHeaderMaster( (uint)20005 );

        if (Singleton<UITalkManager>.Instance.IsRead(talkData.flag_no))
        {
            b_clear = true;
        }

        return b_clear;
    }

    //Check//
    private void TutorialClearCheck()
    {
        // Steps are checked in order, and the first unmet one plays its talk and sets
        // curTutoFlow_New; when all are met the gacha step is marked complete and the quest guide
        // in mode 2100 starts.
        if (ClientData.GetClearQuest(80000))
        {
            Debug.LogWarning(">QUEST_1 Clear.");
            if( ClientData.GetClearQuest(80001) )
            {
                Debug.LogWarning(">QUEST_2 Clear.");
                if (ClientData.IsTutoEvoEnd())
                {
                    Debug.LogWarning(">UNIT_EVO Clear.");
                    if (ClientData.GetClearQuest(80002))
                    {
                        Debug.LogWarning(">QUEST_3 Clear.");
                        if (ClientData.GetClearQuest(80005))
                        {
                            Debug.LogWarning(">QUEST_4 Clear.");
                            if (IsNoLoopClear())
                            {
                                Debug.LogWarning(">NO_LOOP Clear.");

                                //最後のガチャ//
                                if (ClientData.IsNewTutoGachaEnd())
                                {
                                    Debug.LogWarning(">RARE_GACHA Clear.");
                                    ClientData.SetNewTutoCompFlag(GlobalDefines.E_TUTO_NEW_500.RARE_GACHA);
                                    MainMenu.curTutoFlow_New = GlobalDefines.E_TUTO_NEW_500.QUEST_FINAL_INST;

                                    m_Mode = 2100;
                                }
                                else
                                {
                                    SetTutoTalkManager(20005);
                                    MainMenu.curTutoFlow_New = GlobalDefines.E_TUTO_NEW_500.RARE_GACHA;
                                }
                            }
                            else
                            {
                                SetTutoTalkManager(20004);
                                MainMenu.curTutoFlow_New = GlobalDefines.E_TUTO_NEW_500.NO_LOOP_TALK;
                            }
                        }
                        else
                        {
                            SetTutoTalkManager(20003);
                            MainMenu.curTutoFlow_New = GlobalDefines.E_TUTO_NEW_500.QUEST_04_ORDER;
                        }
                    }
                    else
                    {
                        SetTutoTalkManager(20002);
                        MainMenu.curTutoFlow_New = GlobalDefines.E_TUTO_NEW_500.QUEST_03_ORDER;
                    }
                }
                else
                {
                    SetTutoTalkManager(20001);
                    MainMenu.curTutoFlow_New = GlobalDefines.E_TUTO_NEW_500.UNIT_EVO;
                }
            }
            else
            {
                SetTutoTalkManager(20000);
                MainMenu.curTutoFlow_New = GlobalDefines.E_TUTO_NEW_500.QUEST_02_ORDER;        
            }
        }
        else
        {
            // Without quest 80000 cleared, the old tutorial state decides; a player who cleared
            // neither goes straight to the world map.
            if(ClientData.IsCleared_OLD_Tutorial_1())
            {
                Debug.LogWarning(">OLD_TUTO_1 Clear.");
                if(ClientData.GetClearQuest(80004))
                {
                    Debug.LogWarning(">OLD_TUTO_2 Clear.");
                    MasterDataRTD.TalkDialogHeaderMaster talkData = ClientData.GetTalkDialogHeaderMaster((uint)20052);

                    // Talk 20052 is played only while unread, and afterwards the world map opens
                    // directly.
                    if(Singleton<UITalkManager>.Instance.IsRead(talkData.flag_no) == false)
                    {
                        SetTutoTalkManager(20052);
                    }
                    else
                    {
						MainMenu.Instance.ChangeMenu( UIMainMenu.MENU_MODE.WORLD_MAP, false );
                        Close(true);
                    }
                }
                else
                {
                    SetTutoTalkManager(20051);
                    MainMenu.curTutoFlow_Exi = GlobalDefines.E_TUTO_EXI_500.QUEST_02_ORDER;
                }
            }
            else
            {
				MainMenu.Instance.ChangeMenu( UIMainMenu.MENU_MODE.WORLD_MAP, false);
                Close(true);
            }
        }
        // Runs after every branch above, including those that already closed this menu.
        MainMenu.Instance.CreateTutoUI();
    }
}
