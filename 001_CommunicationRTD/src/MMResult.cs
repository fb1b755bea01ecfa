/*
 * Runs the result screen shown after a quest as a frame-by-frame state machine in Update, keyed on
 * the integer m_Mode and gated by the base menu's BaseUpdate. After a battle it writes quest
 * results into the shared ClientData (player rank, exp, money, event points and unit attribute
 * exp) and loads unit icons. It then animates unit exp, player exp and money, reveals obtained
 * monster books, and steps through any further queued results before showing challenge, reward,
 * accessory-unlock and awakening dialogs and switching to the next menu. A book for a new unit
 * hands control to the gacha menu, which later reopens this menu with MMGachaCommon.RESULT_MODE
 * set so it resumes at the book step; static fields carry the result index, result data and
 * new-unit flags across. Init must run before SetupClientData and ExpResultInit, because it
 * captures the player's rank, exp and money before SetupClientData writes the result into them.
 */
using UnityEngine;

public class MMResult : UIMenuCtrl
{
    //-------------------------------------------------------
    // [CONST].
    //-------------------------------------------------------
    private const int DOWNLOAD_PARTY_ICON_START = 7001;
    /// <summary>
    /// These values are m_Mode numbers used by the icon download steps: 7001 and 7002 load party
    /// icons, and 4001 and 4002 load result icons and then hand off to mode 2. They must not clash
    /// with any other case label in the Update switch.
    /// </summary>
    private const int DOWNLOAD_PARTY_ICON_WAIT = 7002;
    private const int DOWNLOAD_RESULT_ICON_START = 4001;
    private const int DOWNLOAD_RESULT_ICON_WAIT = 4002;
    /// <summary>
    /// Number of awakening slots. The slots are indexed by active party member ID, and
    /// AwakeningEvolution_Add drops IDs at or above this value.
    /// </summary>
    private const int AWAKENING_FLAG_MAX = 5;

    //-------------------------------------------------------
    // variable.
    //-------------------------------------------------------
    [SerializeField] MMHeaderController m_Header = null;
    [SerializeField] GameObject[] m_Objs = null;

    // クエスト関係.
    [SerializeField] UILabel m_QuestLabel = null;
    [SerializeField] UILabel m_AreaLabel = null;
    [SerializeField] UISprite m_QuestBg = null;
    /// <summary>
    /// Init sets this to the quest master whose ID matches the current result. When no ID matches
    /// it falls back to the first master entry, so the labels and banner always have a source.
    /// </summary>
    [SerializeField] MasterDataRTD.QuestMaster m_QuestData = null;

    // ユーザー情報変化関係.
    int m_ExpValue = 0;
    [SerializeField] UISlider m_ExpSlider = null;
    [SerializeField] UILabel m_ExpTotalLabel = null;
    [SerializeField] UILabel m_ExpNextLabel = null;
    [SerializeField] UILabel m_MoneyLabel = null;
    /// <summary>
    /// Holds one digit sprite per decimal place of the rank, least significant first. SetRankLabel
    /// sets each sprite's offset to its digit.
    /// </summary>
    [SerializeField] UIAlignedSprite[] m_RankNum = null;

    // 取得したモンスター.
    [SerializeField] Result.GetUnitIcon[] m_GetUnits = null;

    // レベルアップ.
    [SerializeField] UILabel[] m_LvUpAnims = null;
    /// <summary>
    /// Enabled when mode 1300 leaves for the home flow. On the taller display it is also moved to a
    /// fixed z.
    /// </summary>
    [SerializeField] UIPanel m_HomeMenu = null;

    // ブロッカー.
    [SerializeField] Collider m_MenuBlocker = null;
    // 報酬ダイアログ.
    [SerializeField] DialogQuestClearReward m_DialogReward = null;

    // チャレンジクリア.
    [SerializeField] Dialog m_DialogChallenge = null;

    // ボーナスの有無.
    [SerializeField] bool mb_BonusGet  = false;

    // 覚醒ダイアログ.
    [SerializeField] DialogAwakePointMax m_DialogAwakePoint = null;

    /// <summary>
    /// Text and medal sprite of the challenge dialog, filled in mode 901 for each challenge ID.
    /// </summary>
    public UILabel m_LabelChallenge;
    public UISprite m_ChallengeSprite;
    /// <summary>
    /// Effects indexed by challenge grade. PlayChallengeEffect plays the one whose index matches
    /// its argument and stops and hides the rest.
    /// </summary>
    public ParticleSystem[] efChallenge;

    // バトルリザルト
    private int m_ApMax = 0;
    private int m_CurRank = 0;
    private int m_ExpBase = 0;
    private int m_ExpTotal = 0;
    /// <summary>
    /// m_ExpCur and m_ExpMax are the bar's progress within the current rank and the size of that
    /// rank's span. m_ExpGet is the exp still to be counted in, and m_ExpAdd is the per-frame step,
    /// set to m_ExpMax / 90 so a full bar takes about 90 frames.
    /// </summary>
    private int m_ExpCur = 0;
    private int m_ExpMax = 0;
    private int m_ExpGet = 0;
    private int m_ExpAdd = 0;
    /// <summary>
    /// m_MoneyBase is the player's money before this result and m_MoneyCur the amount counted so
    /// far. m_MoneyGet is what is left to count, and m_MoneyAdd is the per-frame step of m_MoneyGet
    /// / 90.
    /// </summary>
    private int m_MoneyBase = 0;
    private int m_MoneyCur = 0;
    private int m_MoneyGet = 0;
    private int m_MoneyAdd = 0;
    /// <summary>
    /// Seconds since the last level-up label started. LvUpAnim shares it across the whole label
    /// chain and resets it each time it starts a label.
    /// </summary>
    private float m_PassedTime = 0f;

    /// <summary>
    /// Number of books in the current result, set by Init. It is 0 when the result has no book
    /// list.
    /// </summary>
    private int m_GetBookCount = 0;
    /// <summary>
    /// Index into m_GetUnits of the book being revealed, kept while the flow moves from mode 600 to
    /// 601 or 602.
    /// </summary>
    private int m_OpenBookID = 0;
    /// <summary>
    /// New-unit flags per result and per book slot, built by SetupNewUnitFlag. The field is static,
    /// so every instance of this menu shares it, including one reopened from the gacha screen.
    /// </summary>
    private static bool[][] m_NewUnitFlag= null;

    // チャレンジクリア.
    private int m_ChallengeLoopCnt = 0;

    // リザルト.
    private static int m_NowResultHierarchy = 0;
    /// <summary>
    /// m_NowResultHierarchy indexes ClientData.m_QuestResult and ClientData.m_QuestResultPlayer for
    /// the result on screen. m_MaxResultHierarchy is the result count captured when results from a
    /// battle start. Mode 0 resets neither when RESULT_MODE is set, so a reopened instance carries
    /// on with the same result.
    /// </summary>
    private static int m_MaxResultHierarchy = 0;
    /// <summary>
    /// The current result. GetNowResultData exposes it, and the book steps remove revealed entries
    /// from its m_Books list.
    /// </summary>
    private static ClientData.QuestResultData m_NowResultData = null;

    // 覚醒
    private int m_AwakeningIndex = 0;
    /// <summary>
    /// Awakening slots that hold unit instance IDs by party member ID; a value of 0 marks an empty
    /// slot. Mode 1200 walks them starting at m_AwakeningIndex.
    /// </summary>
    private ulong[] m_AwakeningInstanceID = new ulong[AWAKENING_FLAG_MAX]{ 0, 0, 0, 0, 0, } ;

    //リソースダウンロード用
    private int m_nLoadIndex = 0;

    /// <summary>
    /// The accessory-unlock dialog. Mode 1100 opens it and mode 1101 polls it until it closes.
    /// </summary>
    private Dialog m_Dialog = null;





    //------------------------------------------------------------------
    // [Inspector保持].
    //------------------------------------------------------------------
    public ResultUnitExpPanel m_UnitExpResult4Page;
    /// <summary>
    /// Unit exp pages for four-member and six-member parties. Init shows the one that matches the
    /// quest's PT_NUM and stores it in m_ActivePage.
    /// </summary>
    public ResultUnitExpPanel m_UnitExpResult6Page;
    public GameObject m_QuestResultPage;
    public GameObject m_ResultGoNextUI;
    public Animation m_ResultGoNextAnime;

    /// <summary>
    /// The exp page in use. Init sets it and mode 203 clears it to null once the page leaves, so
    /// Init must run again before modes 200 to 203 use it for the next result.
    /// </summary>
    private ResultUnitExpPanel m_ActivePage;
    /// <summary>
    /// Init sets this when the player's stored exp already reaches the next rank's threshold.
    /// ExpResultInit then keeps the m_ExpGet that Init computed instead of replacing it with the
    /// result's exp.
    /// </summary>
    private bool RankMaxCheck;

    //--------------------------------------------------------------
    // function.
    //--------------------------------------------------------------
    public override void Reset()
    {
        // Turns off the input blocker, then stops and hides every challenge effect so they start
        // out hidden.
        base.Reset();
        m_MenuBlocker.enabled = false;

        for (int i = 0; i<efChallenge.Length; i++)
        {
            efChallenge[i].Stop();
            efChallenge[i].gameObject.SetActiveRecursively(false);
        }
    }
    void Awake()
    {
        // Sets the state machine to mode 0 and points the book cursor at the first slot. Unity
        // calls Awake before Start and before the first Update.
        m_Mode = 0;
        m_OpenBookID = 0;
    }
    protected override void Start()
    {
        base.Start();
        m_MyMode = UIMainMenu.MENU_MODE.QUEST_RESULT;
        m_BackMode = UIMainMenu.MENU_MODE.GACHA_MENU;
        m_TitleKey = "MT_QUEST_RESULT";
        m_UnderMessageKey = "MS_QUEST_RESULT";

        // バトルリザルト.
        m_ApMax = 0;
        m_ExpTotal = 0;
        m_ExpCur = 0;
        m_ExpMax = 0;
        m_ExpGet = 0;
        m_ExpAdd = 0;
        m_MoneyCur = 0;
        m_MoneyGet = 0;
        m_MoneyAdd = 0;

        // レベルアップ関係.
        m_LvUpAnims[1].text = GameText.Get("USER_LVUP_AP_RECOVER");
        m_LvUpAnims[2].text = string.Format(GameText.Get("USER_LVUP_AP_UP"),  1);
        m_LvUpAnims[3].text = string.Format(GameText.Get("USER_LVUP_FL_UP"), 1);
        mb_BonusGet = false;

        // On the taller display, the next-arrow objects of the quest page and of both exp pages
        // are each moved down by 176 units.
        if (SystemUtility.is_iPhone5_Display())
        {
            if (m_ResultGoNextUI != null)
            {
                Vector3 ltmpPos = m_ResultGoNextUI.transform.localPosition;
                ltmpPos.y -= 176.0f;
                m_ResultGoNextUI.transform.localPosition = ltmpPos;

            }
            if (m_UnitExpResult4Page != null)
            {
                Vector3 ltmpPos = m_UnitExpResult4Page.m_GoNextUI.transform.localPosition;
                ltmpPos.y -= 176.0f;
                m_UnitExpResult4Page.m_GoNextUI.transform.localPosition = ltmpPos;
            }
            if (m_UnitExpResult6Page != null)
            {
                Vector3 ltmpPos = m_UnitExpResult6Page.m_GoNextUI.transform.localPosition;
                ltmpPos.y -= 176.0f;
                m_UnitExpResult6Page.m_GoNextUI.transform.localPosition = ltmpPos;
            }
        }
    }
    /// <summary>
    /// Each frame runs one step of the mode switch and then advances the level-up labels. After a
    /// battle the usual path is 0, 1, the icon downloads, then 2 to 6 for server waits and the
    /// fade, the present steps, then 100, 200 to 204, 300 to 303, 400 to 402, 600, 700 to 702,
    /// repeated through 800 to 802 for each result. After that come 900 to 902, 1000, 1100, 1200,
    /// 1400 and 1300.
    /// </summary>
    void Update()
    {
        // Nothing below runs while the base menu update returns false, including the level-up
        // label chain.
        if (BaseUpdate() == false) { return; }

        switch (m_Mode)
        {
            // リザルト開始.
            case 0:
                // Mode 0 hides the reward, challenge and awakening dialogs and then branches. With
                // MMGachaCommon.RESULT_MODE set it resumes after a book reveal; otherwise it
                // starts a fresh set of results from a battle.
                m_DialogReward.gameObject.SetActiveRecursively(false);

                m_DialogChallenge.gameObject.SetActive(false);

                m_DialogAwakePoint.gameObject.SetActiveRecursively(false);

                if (MMGachaCommon.RESULT_MODE == true)
                {
                    // プレハブから戻ってきた
                    m_UnitExpResult4Page.gameObject.SetActive(false);
                    m_UnitExpResult6Page.gameObject.SetActive(false);
                    m_QuestResultPage.SetActive(true);
 
                    // 取得したモンスターが無くなっていたので、クリアする
                    for (int j = 0; j < m_GetUnits.Length; j++)
                    {
                        // Slots below m_GetBookCount re-check their open state, and the remaining
                        // slots hide their book and icon.
                        if (j < m_GetBookCount)
                        {
                            m_GetUnits[j].OpenCheck();                        
                        }
                        else
                        {
                            m_GetUnits[j].m_Book.isVisible = false;
                            m_GetUnits[j].m_Icon.gameObject.SetActiveRecursively(false);
                        }
                    }
                    m_ResultGoNextUI.SetActive(false);

                    for (int j = 0; j < m_LvUpAnims.Length; j++)
                    {
                        m_LvUpAnims[j].enabled = false;
                        m_LvUpAnims[j].animation.Stop();
                    }

                    // Removes the head of the current result's book list. Mode 603 left that entry
                    // in place when it handed control to the gacha menu. This step assumes the
                    // list still holds at least one entry.
                    m_NowResultData.m_Books.Remove (m_NowResultData.m_Books[0]);

                    Open();
                    MainMenu.Instance.SetTabActive(false);

                    m_MenuBlocker.enabled = true;

                    // Skips the exp and money steps and goes straight back to the book step.
                    m_Mode = 600;
                }
                else
                {
                    // 戦闘から戻ってきた
                    m_NowResultHierarchy = 0;
                    m_MaxResultHierarchy = ClientData.m_QuestResult.Count;
                    m_NowResultData = ClientData.m_QuestResult[m_NowResultHierarchy];

                    ClientData.m_Battling = false;
                    ClientData.m_BattleWin = false;

                    m_MenuBlocker.enabled = true;
                    MainMenu.Instance.SetTabActive(false);

                    // Init reads the player's rank, exp and money here, before mode 1 writes the
                    // result into them, so the bars and the money counter can animate from the old
                    // values.
                    Init();

                    MainMenu.Instance.SetModeTitleActive(false);
                    MainMenu.HelpEnable(false);

                    m_Mode = 1;
                }
                // Shows the world map when the last map used was the world map or the tutorial is
                // unfinished; otherwise it shows the field map.
                if (ClientData.m_useLastMapWorld || !ClientData.IsTutorialCompleat())
                {
                    UIWorldMap.SetVisible(true);
                }
                else
                {
                    UIFieldMap.SetVisible(true);
                }
                break;

            // Result結果の受信
            case 1:
                {
                    // Builds the new-unit flags for all results, applies the first result's exp
                    // and money to the shared player data, and starts the quest-clear request that
                    // mode 2 waits on.
                    SetupNewUnitFlag();
                    SetupClientData();

                    StartCoroutine(Singleton<ComManager>.Instance.QuestClear3());

                    // DB更新
                    if (ClientData.m_PlayerLogin != null)
                    {
                        for (int i = 0; i < ClientData.m_QuestResult.Count; i++)
                        {
                            // Event points: each result's points are added to the player's entry
                            // for the quest's event and capped at 99999, so 99990 plus 20 becomes
                            // 99999. Setting val to 0 marks the points as placed, which stops a
                            // new entry from being added below.
                            int val = ClientData.m_QuestResult[i].m_GetEventPoint;

                            if (val > 0)
                            {
                                MasterDataRTD.QuestMaster tmp_quest = ClientData.GetQuestMasterFromQuestID(ClientData.m_QuestResult[i].m_QuestID);
                                if (tmp_quest != null && tmp_quest.sp_event_id != 0)
                                {
                                    int num = ClientData.m_PlayerLogin.sp_event_point_list.Count;
                                    for (int j = 0; j < num; j++)
                                    {
                                        if (tmp_quest.sp_event_id == ClientData.m_PlayerLogin.sp_event_point_list[j].sp_event_id)
                                        {
                                            ClientData.m_PlayerLogin.sp_event_point_list[j].point += val;
                                            if (ClientData.m_PlayerLogin.sp_event_point_list[j].point >= 99999)
                                            {
                                                ClientData.m_PlayerLogin.sp_event_point_list[j].point = 99999;
                                            }

                                            val = 0;
                                            break;
                                        }
                                    }

                                    // 配列に存在しない
                                    if (val > 0)
                                    {
                                        // The event has no entry yet, so a new one is added with
                                        // the full amount. This path does not apply the 99999 cap.
                                        CommunicationRTD.SpEventPointList tmp_list = new CommunicationRTD.SpEventPointList();
                                        tmp_list.sp_event_id = tmp_quest.sp_event_id;
                                        tmp_list.point = val;

                                        ClientData.m_PlayerLogin.sp_event_point_list.Add(tmp_list);
                                    }
                                }
                            }
                        }
                    }

                    // クエスト音声解放.
                    for (int i = 0; i < ClientData.m_QuestResult.Count; ++i)
                    {
                        // Releases the sound assets tied to each result's quest conversation IDs,
                        // skipping IDs of 0.
                        MasterDataRTD.QuestMaster tmpMaster = ClientData.GetQuestMasterFromQuestID(ClientData.m_QuestResult[i].m_QuestID);

                        if (tmpMaster.quest_conv_release_seq_id1_1 != 0)
                        {
                            Singleton<AssetBundleLoader>.Instance.UnloadAssetSound(tmpMaster.quest_conv_release_seq_id1_1, true);
                        }
                        if (tmpMaster.quest_conv_release_seq_id2_1 != 0)
                        {
                            Singleton<AssetBundleLoader>.Instance.UnloadAssetSound(tmpMaster.quest_conv_release_seq_id2_1, true);
                        }
                    }

                    if (ClientData.m_PlayerUnits != null)
                    {
                        for (int i = 0; i < ClientData.m_QuestResult.Count; i++)
                        {
                            // Each result carries one exp value per attribute. An eligible unit
                            // gains all of them, with its own attribute counted twice. For gains
                            // 10, 20 and 5 and a unit of attribute 1, the unit gets 10 + 40 + 5 =
                            // 55, capped at its max_attribute_exp.
                            int[] eachTypeExp = new int[(int)GlobalDefines.E_UNIT_ATTRIBUTE.MAX];
                            for (int j = 0; j < (int)GlobalDefines.E_UNIT_ATTRIBUTE.MAX; j++)
                            {
                                eachTypeExp[j] = ClientData.m_QuestResult[i].m_AttributeExp[j];
                            }

                            MasterDataRTD.QuestMaster questData = ClientData.GetQuestMasterFromQuestID(ClientData.m_QuestResult[i].m_QuestID);

                            // Only active-party members with an ID below parVal gain attribute
                            // exp. That means IDs 0 to 2 normally, and 0 to 4 when the quest's
                            // PT_NUM is 6.
                            int parVal = 3;
                            if (questData != null && questData.PT_NUM == 6)
                            {
                                parVal = 5;
                            }

                            for (int j = 0; j < ClientData.m_PlayerUnits.Count; ++j)
                            {
                                int memberId = ClientData.m_PartyInfo.GetActivePartyMemberID(ClientData.m_PlayerUnits[j].instance_id);

                                // Skips units outside the active party, units with no attribute
                                // exp cap, and members beyond the party size.
                                if (memberId < 0)
                                {
                                    continue;
                                }
                                else if (ClientData.m_PlayerUnits[j].master.max_attribute_exp == 0)
                                {
                                    continue;
                                }
                                else if (memberId >= parVal)
                                {
                                    continue;
                                }

                                int beforeExp = ClientData.m_PlayerUnits[j].attribute_exp;
                                {
                                    int uniType = (byte)ConvertServerToClient.ConvertAttribute(ClientData.m_PlayerUnits[j].master.attribute);
                                    for (int j2 = 0; j2 < (int)GlobalDefines.E_UNIT_ATTRIBUTE.MAX; j2++)
                                    {
                                        if (uniType == j2)
                                        {
                                            ClientData.m_PlayerUnits[j].attribute_exp += (eachTypeExp[j2] * 2);
                                        }
                                        else
                                        {
                                            ClientData.m_PlayerUnits[j].attribute_exp += eachTypeExp[j2];
                                        }
                                    }

                                    if (ClientData.m_PlayerUnits[j].attribute_exp > ClientData.m_PlayerUnits[j].master.max_attribute_exp)
                                    {
                                        ClientData.m_PlayerUnits[j].attribute_exp = ClientData.m_PlayerUnits[j].master.max_attribute_exp;
                                    }
                                }
                                MasterDataRTD.UnitData unit = ClientData.m_PlayerUnits[j];
                                if (0 < unit.master.max_attribute_exp)
                                {
                                    // A unit that was below its cap and reaches it exactly during
                                    // this gain is queued for the awakening dialog, in the slot
                                    // for its party member ID. A unit already at the cap before
                                    // the gain is not queued again.
                                    if (beforeExp < unit.attribute_exp && unit.master.max_attribute_exp == unit.attribute_exp)
                                    {
                                        AwakeningEvolution_Add(memberId, unit.instance_id);
                                    }
                                }
                            }
                        }
                    }

                    // Starts the bundle load for book slot 0 without checking whether it is
                    // already present. Mode 4000 then continues with the later slots.
                    m_nLoadIndex = 0;
                    StartCoroutine(Singleton<AssetBundleLoader>.Instance.LoadAssetBundle_Single(AssetBundleLoader.GetAssetBundleID(ref m_GetUnits[m_nLoadIndex].m_Icon.unit), false));
                    m_Mode = 4000;
                }
                break;

            // Result結果の受信を待つ
            case 2:
                // 通信終了.
                if (ComManager.IsEnd())
                {
                    // Runs once the quest-clear request has ended. ExpResultInit depends on the
                    // RankMaxCheck that Init set, and SetUnitExpFromResultData fills the exp page
                    // that Init chose.
                    PlayerData.StartInit();

                    ExpResultInit();
                    SetUnitExpFromResultData(m_NowResultData);

                    m_Mode = 3;
                }

                break;

            // ResultのDB格納完了を待つ
            case 3:
                // 通信終了.
                if (ComManager.IsEnd())
                {
                    // The header shows m_MoneyBase, the money before this result, so the count-up
                    // in mode 400 adds onto the old amount.
                    m_Mode = 4;

                    MainMenu.Instance.DisplayPlayerInfo();
                    m_Header.UpdateMoney(m_MoneyBase);

                    UpdateExpState();

                    Singleton<ResidentManager>.Instance.FadeIn(
                        GlobalDefines.FadeTime_InMainMenu
                    );
                }
                break;

            // フェード終了後.
            case 4:
                // Opens the menu once the fade-in has finished. The back action is disabled here.
                if (Singleton<ResidentManager>.Instance.isEffectEnd)
                {
                    MainMenu.Instance.SetModeTitleActive(true);

                    m_BackEnable = false;

                    Open();

                    m_Mode = 5;
                }

                break;

            // メニューが開いた後.
            case 5:
                // Waits for the base menu's open request to clear before marking the menu active.
                if (openRequest == false)
                {
                    menuActive = true;
                    m_Mode = 6;
                }

                break;

            // 結果完了判定.
            case 6:
                // Once communication is idle, this unlocks quest-clear achievements and checks for
                // any quest present. If one exists, mode 7 fetches presents; otherwise the flow
                // goes to mode 100. The restore state is recorded in
                // MainMenu.Instance.m_SaveRestore before the game-restore save is cleared.
                if (ComManager.IsEnd())
                {
                    UnlockAchievement(GlobalDefines.E_ACHIEVEMENT_TYPE.CLEAR_QUEST);

                    bool lbExist = false;
                    for (int i=0; i<ComManager.m_QuestPresentType.Count; i++)
                    {
                        if (ComManager.m_QuestPresentType[i] != (int)CommunicationRTD.QUEST_PRESENT_TYPE.NONE)
                        {
                            lbExist = true;
                            break;
                        }
                    }

                    if (lbExist)    m_Mode = 7;     // 報酬獲得
                    else            m_Mode = 100;   // 全部終了
                    MainMenu.Instance.m_SaveRestore = SaveDataManager.CheckGameRestoreActive();
                    SaveDataManager.SaveFuncGameRestoreClear();
                }

                break;

            // 報酬受取
            case 7:
                // Starts the present request and moves to mode 8 in the same frame, so the request
                // starts only once.
                StartCoroutine(Singleton<ComManager>.Instance.GetPresents());
                m_Mode++;
                break;

            // 報酬受取完了
            case 8:
                if (ComManager.IsEnd())
                {
                    // A RESTART code starts a master data re-download. When that finishes, the
                    // process case returns to mode 7 and requests the presents again.
                    if (ComManager.m_LastError == CommunicationRTD.PROC_CODE.RESTART)
                    {
                        MMCommons.StartRedownloadMasterDB(this);

                        m_Mode = (int)Process.REDOWNLOAD_MASTER_DB;
                    }
                    else
                    {
                        m_Mode = 100;
                    }
                }
                break;

            // 次へ
            case 100:
                // Runs once for each result, both after the first one and after each step through
                // modes 800 to 802.
                UtilQuest.QuestActiveCheckInitialize();

                // The bonus flag follows the present type stored at the same index as the current
                // result.
                if (ComManager.m_QuestPresentType[m_NowResultHierarchy] != 0)
                {
                    mb_BonusGet = true;
                }
                else
                {
                    mb_BonusGet = false;
                }

                m_Mode = 200;
                break;

            // UI 経験値表
            case 200:
                // Mode 200 starts every grown unit's exp panel. Mode 201 waits for all of them,
                // and a click there makes each panel jump to its end.
                for (int i = 0; i < m_NowResultData.m_GrownUnits.Length; i++)
                {
                    m_ActivePage.m_UnitExpGrowPanels[i].StartAnime();
                }

                m_Mode = 201;
                break;

            case 201:
                {
                    bool isFinished = true;
                    for (int i = 0; i < m_NowResultData.m_GrownUnits.Length; i++)
                    {
                        if (!(m_ActivePage.m_UnitExpGrowPanels[i].AnimeFinish()))
                        {
                            isFinished = false;
                            break;
                        }
                    }

                    if (isFinished)
                    {
                        m_ActivePage.m_GoNextUI.SetActive(true);

                        if (m_ActivePage.m_GoNextAnime != null)
                        {
                            m_ActivePage.m_GoNextAnime.Play("resultArrow_in");
                        }

                        m_Mode = 202;
                    }
                    if (Input.GetMouseButtonDown(0))
                    {
                        // スキップした（経験値表）
                        for (int i = 0; i < m_NowResultData.m_GrownUnits.Length; i++)
                        {
                            m_ActivePage.m_UnitExpGrowPanels[i].FastGrow();
                        }
                    }
                }

                break;

            case 202:
                // A click plays the page's exit animation. Mode 203 waits for it to end before
                // swapping pages.
                if (Input.GetMouseButtonDown(0))
                {
                    Singleton<SoundManager>.Instance.PlaySE(SoundManager.SEID.SEIDPanelSelect);

                    m_ActivePage.gameObject.animation.Play("UI_out");

                    m_Mode = 203;
                }
                break;

            case 203:
                // Hides the exp page, moves it back to the origin and drops the reference. It then
                // brings in the quest result page with the level-up labels and the next arrow
                // reset.
                if (!(m_ActivePage.gameObject.animation.isPlaying))
                {
                    m_ActivePage.gameObject.SetActive(false);
                    m_ActivePage.gameObject.transform.localPosition = Vector3.zero;
                    m_ActivePage = null;

                    m_QuestResultPage.SetActive(true);
                    m_QuestResultPage.animation.Play("UI_in");

                    for (int i = 0; i < m_LvUpAnims.Length; i++)
                    {
                        m_LvUpAnims[i].enabled = false;
                        m_LvUpAnims[i].animation.Stop();
                    }

                    m_ResultGoNextUI.SetActive(false);

                    m_Mode = 204;
                }
                break;


            case 204:
                // Player exp counting starts only after the quest result page's entrance animation
                // ends.
                if (!(m_QuestResultPage.animation.isPlaying))
                {
                    m_Mode = 300;
                }

                break;

            //-------------------------------------------------------
            // UI.
            //-------------------------------------------------------
            // 終了.
            case 300:
                // Mode 300 adds m_ExpAdd per frame, clamped to what is left to add and to the room
                // left in this rank. With m_ExpMax 900 the step is 10. Starting from m_ExpCur 880
                // and m_ExpGet 50, it adds 10 and then 10 more. That fills the bar with 30 still
                // to add, and mode 301 raises the rank.
                if (m_ExpGet > 0)
                {
                    int cap = m_ExpMax - m_ExpCur;

                    if (m_ExpGet < m_ExpAdd)
                    {
                        m_ExpAdd = m_ExpGet;
                    }

                    if (cap < m_ExpAdd)
                    {
                        m_ExpAdd = cap;
                    }

                    m_ExpTotal += m_ExpAdd;
                    m_ExpCur += m_ExpAdd;
                    m_ExpGet -= m_ExpAdd;

                    UpdateExpState();

                    if (m_ExpMax - m_ExpCur <= 0)
                    {
                        m_Mode++;
                    }
                }
                else
                {
                    // With nothing left to add, the flow goes to the achievement step in mode 303.
                    m_Mode = 303;
                }

                // A click jumps to mode 302, which adds the rest at once. It overrides a move to
                // mode 301 set earlier in the same frame.
                if (Input.GetMouseButtonDown(0))
                {
                    m_Mode = 302;
                }

                break;

            case 301:
                {
                    // Mode 301 raises the shown rank by one, sizes the next bar as the difference
                    // between consecutive need_exp entries, and returns to mode 300. Past the end
                    // of m_UserRankMaster, the rest of the exp goes straight into the total and
                    // m_ExpMax becomes 9999999, which UpdateExpState shows as "-" for the next
                    // rank.
                    m_CurRank ++;
                    SetRankLabel (m_CurRank);

                    Singleton<SocialManager>.Instance.SendLogEvent_RankUp(m_CurRank);
                    UnlockAchievement(GlobalDefines.E_ACHIEVEMENT_TYPE.PLAYER_RANK);

                    m_ExpCur = 0;

                    if (m_CurRank < ClientData.m_UserRankMaster.Length)
                    {
                        m_ExpMax = ClientData.m_UserRankMaster[m_CurRank].need_exp - ClientData.m_UserRankMaster[m_CurRank-1].need_exp;
                        m_ExpAdd = m_ExpMax / 90;

                        UpdateExpState();
                    }
                    else
                    {
                        m_ExpTotal += m_ExpGet;
                        m_ExpMax = 9999999;
                        m_ExpCur = 0;
                        m_ExpGet = 0;

                        m_ExpTotalLabel.text = Util.GetCommnaFormatString (m_ExpTotal);
                        m_ExpNextLabel.text = Util.GetCommnaFormatString (m_ExpMax);
                        m_ExpSlider.sliderValue = 0.0f;

                        m_Header.UpdateExp (m_CurRank, m_ExpCur, m_ExpMax);
                    }

                    for (int i=0; i<m_LvUpAnims.Length; i++)
                    {
                        m_LvUpAnims[i].enabled = false;
                        m_LvUpAnims[i].animation.Stop();
                    }
                    // Starts the level-up chain with label 0, and LvUpAnim starts the later labels
                    // in turn.
                    m_LvUpAnims[0].enabled = true;
                    m_LvUpAnims[0].animation.Play();

                    // When the rank entry before the new rank has flag bit 1 set, the AP maximum
                    // rises by one. The header then shows AP filled to that maximum.
                    if (m_CurRank < ClientData.m_UserRankMaster.Length && Util.CHK_ALL_BIT (ClientData.m_UserRankMaster[m_CurRank-1].flags, 1))
                    {
                        m_ApMax += 1;
                    }

                    m_Header.UpdateAP(m_ApMax, m_ApMax);
                    m_Mode--;
                }

                break;

            case 302:   // 全部足されたら
                // Mode 302 adds all remaining exp at once. It raises the rank each time the bar
                // fills and uses the same 9999999 marker past the rank table. Unlike mode 301, it
                // plays no level-up labels and does not raise m_ApMax.
                while (m_ExpGet > 0)
                {
                    int cap = m_ExpMax - m_ExpCur;
                    if (cap<m_ExpGet)
                    {
                        m_ExpAdd = cap;
                    }
                    else
                    {
                        m_ExpAdd = m_ExpGet;
                    }
                    m_ExpTotal += m_ExpAdd;
                    m_ExpCur += m_ExpAdd;
                    m_ExpGet -= m_ExpAdd;

                    if (m_ExpCur == m_ExpMax)
                    {
                        m_CurRank ++;
                        m_ExpCur = 0;

                        if (m_CurRank < ClientData.m_UserRankMaster.Length)
                        {
                            m_ExpMax = ClientData.m_UserRankMaster[m_CurRank].need_exp - ClientData.m_UserRankMaster[m_CurRank-1].need_exp;
                            m_ExpAdd = m_ExpMax / 90;
                        }
                        else
                        {
                            m_ExpTotal += m_ExpGet;
                            m_ExpMax = 9999999;
                            m_ExpCur = 0;
                            m_ExpGet = 0;

                            m_ExpTotalLabel.text = Util.GetCommnaFormatString (m_ExpTotal);
                            m_ExpNextLabel.text = Util.GetCommnaFormatString (m_ExpMax);
                            m_ExpSlider.sliderValue = 0.0f;

                            m_Header.UpdateExp (m_CurRank, m_ExpCur, m_ExpMax);
                        }
                    }
                }

                // After the loop, the rank digits and the bar are drawn once from the final
                // values.
                SetRankLabel (m_CurRank);
                UpdateExpState();

                m_Header.UpdateExp();
                m_Header.UpdateAP();
                m_Mode++;
                break;

            case 303:
                // Checks rank achievements again with the final rank. This covers the skip path in
                // mode 302, which does not check them itself.
                UnlockAchievement(GlobalDefines.E_ACHIEVEMENT_TYPE.PLAYER_RANK);
                SetLeaderBoardScore();

                m_Mode = 400;
                break;


            //--------------------------------------------------------------
            // ここからクエストリザルト繰り返しリザルト前準備.
            //--------------------------------------------------------------
            case 600:
                // Mode 600 waits until no menu is open and then reveals the first unopened book
                // among this result's m_GetBookCount books. A new unit plays the new-get effect
                // and goes through a fade to the gacha menu (modes 601 and 603). A known unit
                // opens in place with the old-get effect (mode 602). With no books, or all of them
                // open, the flow moves on to mode 700.
                if (UIMenuCtrl.m_OpenMenuCount == 0)
                {
                    if (m_GetBookCount == 0)
                    {
                        m_Mode = 700;
                    }
                    else
                    {
                        for (int i = 0; i < m_GetBookCount; i++)
                        {
                            if (m_GetUnits[i].mb_Open == false)
                            {
                                m_OpenBookID = i;
                                if (m_NewUnitFlag[m_NowResultHierarchy][i] == true)
                                {
                                    // Moves the effect to the book's parent position but keeps the
                                    // effect's own z, so only its place on screen changes.
                                    Vector3 l_bookpos = m_GetUnits[i].m_Book.transform.parent.position;
                                    Vector3 l_aura_pos = m_GetUnits[i].m_NewGetEffect.transform.position;
                                    l_bookpos.z = l_aura_pos.z;
                                    m_GetUnits[i].m_NewGetEffect.transform.position = l_bookpos;

                                    m_GetUnits[i].m_NewGetEffect.Play();
                                    m_Mode = 601;
                                }
                                else
                                {
                                    m_GetUnits[i].OpenBook();

                                    Vector3 l_bookpos = m_GetUnits[i].m_Book.transform.parent.position;
                                    Vector3 l_aura_pos = m_GetUnits[i].m_OldGetEffect.transform.position;
                                    l_bookpos.z = l_aura_pos.z;
                                    m_GetUnits[i].m_OldGetEffect.transform.position = l_bookpos;

                                    m_GetUnits[i].m_OldGetEffect.Play();
                                    m_Mode = 602;
                                }
                                break;
                            }

                            if (i == m_GetBookCount - 1)
                            {
                                m_Mode = 700;
                            }
                        }
                    }
                }
                break;

            case 601:
                if (m_GetUnits[m_OpenBookID].m_NewGetEffect.isPlaying == false)
                {
                    // After the new-get effect ends, fades to white over 1 second before leaving
                    // for the gacha menu.
                    Singleton<SoundManager>.Instance.PlaySE(SoundManager.SEID.SEIDGetTreasure);
                    Singleton<ResidentManager>.Instance.FadeOutColor(1.0f, Color.white, false);
                    m_Mode = 603;
                }
                break;

            case 602:
                if (m_GetUnits[m_OpenBookID].m_OldGetEffect.isPlaying == false)
                {
                    // For a known unit, the head of the book list is removed here directly, as
                    // mode 0 does on return from the gacha menu. Mode 600 then looks for the next
                    // book.
                    MMGachaCommon.RESULT_MODE = true;
                    m_NowResultData.m_Books.Remove(m_NowResultData.m_Books[0]);
                    m_Mode = 600;

                }
                break;

            case 603:
                if (Singleton<ResidentManager>.Instance.isEffectEnd)
                {
                    // After the fade, this switches to the gacha menu in result mode, opens the
                    // first unopened slot and closes this menu. When this menu opens again with
                    // RESULT_MODE set, mode 0 removes that book from the list.
                    if (SystemUtility.is_iPhone5_Display())
                    {
                        Vector3 ltmpPos = m_HomeMenu.gameObject.transform.localPosition;
                        ltmpPos.z = -116.7167f;
                        m_HomeMenu.gameObject.transform.localPosition = ltmpPos;
                    }
                    MMGachaCommon.m_GachaProduction = MMGachaCommon.E_GACHA_PRODUCTION.NORMAL_1;
                    MMGachaCommon.m_CollaboFlag = false;
                    MainMenu.Instance.ChangeMenu(UIMainMenu.MENU_MODE.GACHA_COMMON, true);
                    MMGachaCommon.RESULT_MODE = true;

                    for (int i = 0; i< m_GetUnits.Length; i++)
                    {
                        if (m_GetUnits[i].mb_Open == false)
                        {
                            m_GetUnits[i].OpenBook();
                            break;
                        }
                    }

                    // 演出挟む場合はExitModeのとこでCloseしない方がいい.
                    Close(true);
                    MainMenu.Instance.SetModeTitleActive(false);
                }
                break;

            //-------------------------------------------------------
            // UI.
            // お金加算
            case 400:
                // Mode 400 adds m_MoneyAdd per frame, and the header shows the old money plus the
                // counted part, capped at 9999999. A gain below 90 gives a step of 0 and skips the
                // count. For a gain of 1000 the step is 11; after 90 frames 10 remain, the step is
                // clamped to 10, and mode 402 follows.
                if (m_MoneyAdd == 0)
                {
                    m_Mode = 402;
                }
                else if (Input.GetMouseButtonDown(0))
                {
                    // A click moves to mode 401, which adds the rest of the money in one go.
                    m_Mode++;
                }
                else
                {
                    if (m_MoneyAdd > m_MoneyGet)
                    {
                        m_MoneyAdd = m_MoneyGet;

                        m_Mode = 402;
                    }

                    m_MoneyGet -= m_MoneyAdd;
                    m_MoneyCur += m_MoneyAdd;
                    m_MoneyLabel.text = Util.GetCommnaFormatString (m_MoneyCur);

                    int memco = Mathf.Min (m_MoneyBase + m_MoneyCur, 9999999);
                    m_Header.UpdateMoney(memco);
                }

                break;

            // お金加算（スキップ）.
            case 401:
                {
                    int val = m_MoneyGet;
                    m_MoneyCur += val;
                    m_MoneyGet -= val;

                    m_MoneyLabel.text = Util.GetCommnaFormatString (m_MoneyCur);

                    m_Mode = 402;
                    m_Header.UpdateMoney();
                }

                break;

            case 402:
                // Money is the last counted step, and the book reveal follows.
                m_Mode = 600;
                break;



            case 700:
                // Mode 700 shows the next arrow and mode 701 waits for a click. Mode 702 then
                // moves to the next result or, after the last one, to the challenge dialogs.
                m_ResultGoNextUI.SetActive(true);
                if (m_ResultGoNextAnime != null)
                {
                    m_ResultGoNextAnime.Play("resultArrow_in");
                }

                m_Mode++;
                break;

            case 701:
                if (Input.GetMouseButtonDown(0))
                {
                    m_Mode++;
                }
                break;

            case 702:
                m_NowResultHierarchy++;
                if (m_NowResultHierarchy < m_MaxResultHierarchy)
                {
                    Singleton<SoundManager>.Instance.PlaySE(SoundManager.SEID.SEIDPanelSelect);
                    m_Mode = 800;
                }
                else
                {
                    m_Mode = 900;
                }

                break;

            case 800:
                // Mode 800 plays the menu's exit animation. Mode 801 swaps in the next result
                // while the menu is hidden and plays the entry animation, and mode 802 returns to
                // mode 100 to run the exp, money and book steps again.
                m_AnimationObj.gameObject.animation.Play("out");

                m_Mode++;
                break;

            case 801:
                if (!m_AnimationObj.gameObject.animation.isPlaying)
                {
                    // The order of these calls matters. Init captures the player data before
                    // SetupClientData applies this result. SetPlayerData then overwrites the
                    // shared player fields with the server snapshot for this result index.
                    // ExpResultInit needs the RankMaxCheck from Init, and SetUnitExpFromResultData
                    // needs the page Init chose.
                    m_NowResultData = ClientData.m_QuestResult[m_NowResultHierarchy];
                    Init();
                    SetUnitExpFromResultData(m_NowResultData);

                    MainMenu.Instance.SetModeTitleActive(false);
                    MainMenu.Instance.DisplayPlayerInfo();

                    m_Header.UpdateMoney(m_MoneyBase);
                    SetupClientData();
                    SetPlayerData();
                    ExpResultInit();
                    SetUpGetUnitIcon();

                    m_AnimationObj.gameObject.animation.Play("in");
                    m_Mode++;
                }
                break;

            case 802:
                if (!m_AnimationObj.gameObject.animation.isPlaying)
                {
                    m_Mode = 100;
                }
                break;

            //--------------------------------------------------------------
            // ここからチャレンジダイアログ処理.
            //--------------------------------------------------------------
            case 900:
                // Mode 900 looks for the first result that still has challenge IDs, and modes 901
                // and 902 show one dialog per ID. After the last one the list is cleared, so this
                // scan moves past that result instead of finding it again. When none are left,
                // mode 1000 shows the rewards.
                for (int i=0; i<ClientData.m_QuestResult.Count; i++)
                {
                    m_NowResultData = ClientData.m_QuestResult[i];
                    if (m_NowResultData.m_ChallengeID != null && m_NowResultData.m_ChallengeID.Count > 0)
                    {
                        m_Mode = 901;
                        m_ChallengeLoopCnt = 0;
                        break;
                    }
                }

                if (m_Mode == 900)
                {
                    m_Mode = 1000;
                }
                break;

            case 901:   // チャレンジダイアログ処理（繰り返し部分）.
                // Each step waits until the challenge dialog reports CLOSED_OK. When
                // m_ChallengeLoopCnt reaches the ID count, every challenge of this result has been
                // shown.
                if (m_DialogChallenge.dmode == Dialog.DMODE.CLOSED_OK)
                {
                    if (m_ChallengeLoopCnt == m_NowResultData.m_ChallengeID.Count)
                    {
                        m_NowResultData.m_ChallengeID.Clear();
                        m_Mode = 900;
                    }
                    else
                    {
                        Singleton<SoundManager>.Instance.PlaySE(SoundManager.SEID.SEIDGetTreasure);

                        MasterDataRTD.QuestChallengeMaster tmpMaster = ClientData.GetChallengeMaster (m_NowResultData.m_ChallengeID[m_ChallengeLoopCnt]);
                        m_LabelChallenge.text = tmpMaster.text;

                        // Grades 0, 1 and 2 pick the bronze, silver and gold medal sprites, and
                        // the same grade picks which challenge effect plays.
                        if (tmpMaster.grade == 0)
                        {
                            m_ChallengeSprite.spriteName = "menu_dora_bronz";
                        }
                        if (tmpMaster.grade == 1)
                        {
                            m_ChallengeSprite.spriteName = "menu_dora_silver";
                        }
                        if (tmpMaster.grade == 2)
                        {
                            m_ChallengeSprite.spriteName = "menu_dora_gold";
                        }
                        PlayChallengeEffect(tmpMaster.grade);

                        m_DialogChallenge.Open();
                        m_Mode = 902;

                        // Records the challenge for this quest in the login data, when that data
                        // exists.
                        if (ClientData.m_PlayerLogin != null)
                        {
                            ClientData.m_PlayerLogin.SetQuesutChallengeFlag(m_NowResultData.m_QuestID, m_NowResultData.m_ChallengeID[m_ChallengeLoopCnt]);
                        }

                        m_ChallengeLoopCnt ++;
                    }
                }

                break;

            case 902:
                // Closing on OK returns to mode 901, which shows the next challenge once the
                // dialog reports closed.
                if (m_DialogChallenge.button == DlgButton.Ok)
                {
                    m_DialogChallenge.Close();
                    m_Mode = 901;
                }

                break;

            case 4000:
                {
                    // Mode 4000 waits for the current single bundle load to finish and then moves
                    // to the next book slot whose bundle is not already present, starting its
                    // load. Slots whose bundle is already present are passed over in the same
                    // frame. After the last slot, the party icon download begins.
                    if(Singleton<AssetBundleLoader>.Instance.singlePhase == AssetBundleLoader.E_LOAD_STEP.FINISH)
                    {
                        //ダウンロードに成功
                        while(true)
                        {
                            m_nLoadIndex++;

                            if( m_GetUnits.Length <= m_nLoadIndex )
                            {
                                m_Mode = DOWNLOAD_PARTY_ICON_START;
                                break;
                            }
                            else
                            {
                                //次のリソースダウンロード
                                int id = AssetBundleLoader.GetAssetBundleID(ref m_GetUnits[m_nLoadIndex].m_Icon.unit);
                                if (Singleton<AssetBundleLoader>.Instance.AssetBundleCheck(id) == false)
                                {
                                    StartCoroutine(Singleton<AssetBundleLoader>.Instance.LoadAssetBundle_Single(id, false));
                                    break;
                                }
                            }
                        }

                    }
                }
                break;

            //--------------------------------------------------------------
            // ここから倒した敵の別ダウンロード.
            //--------------------------------------------------------------
            case 4001:
                {
                    // Requests icons for the units in the quest results and waits in mode 4002 for
                    // the icon loader to go idle.
                    Singleton<IconAssetBundleManager>.Instance.SetRequestUnitIconByQuestResult();
                    m_Mode = DOWNLOAD_RESULT_ICON_WAIT;
                }
                break;
            case 4002:
                {
                    if(Singleton<IconAssetBundleManager>.Instance.IsLoading() == false)
                    {
                        // With the icons loaded, the book slots are set up from the current
                        // result, and the flow goes to mode 2 to wait for the quest-clear request.
                        SetUpGetUnitIcon();

                        MasterDataRTD.UnitData ud = new MasterDataRTD.UnitData();
                        ud.SetLevelData(50000, 1);

                        // リザルトの場合、倒した敵にモンスターはないので、スキップ
                        m_Mode = 2;
                    }
                }
                break;

            //--------------------------------------------------------------
            // ここから各クエスト参加モンスターの別ダウンロード.
            //--------------------------------------------------------------
            case 7001:
                {
                    // Requests icons for the party units. Once the loader is idle, mode 4001
                    // requests the result icons.
                    Singleton<IconAssetBundleManager>.Instance.SetRequestUnitIconByParty();
                    m_Mode = DOWNLOAD_PARTY_ICON_WAIT;
                }
                break;
            case 7002:
                {
                    if(Singleton<IconAssetBundleManager>.Instance.IsLoading() == false)
                    {
                        m_Mode = DOWNLOAD_RESULT_ICON_START;
                    }
                }
                break;


            //--------------------------------------------------------------
            // ここからクエストリザルト繰り返し.
            //--------------------------------------------------------------
            // 報酬ダイアログ.
            case 1000:
                // Mode 1000 opens one reward dialog per present entry that is not NONE. Each entry
                // is reset to NONE as it is shown, so the next scan skips it, and mode 1001
                // returns here after the dialog closes. When no entry is left, mode 1100 follows.
                for (int i=0; i<ComManager.m_QuestPresentType.Count; i++)
                {
                    if (ComManager.m_QuestPresentType[i] != (int)CommunicationRTD.QUEST_PRESENT_TYPE.NONE)
                    {
                        Singleton<SoundManager>.Instance.PlaySE(SoundManager.SEID.SEIDGetTreasure);
                        m_DialogReward.Open (
                            ComManager.m_QuestPresentType[i],
                            ComManager.m_QuestPresentParam0[i],
                            ComManager.m_QuestPresentParam1[i]);
                        ComManager.m_QuestPresentType[i] = (int)CommunicationRTD.QUEST_PRESENT_TYPE.NONE;

                        m_Mode = 1001;
                        break;
                    }
                }
                if (m_Mode == 1000) m_Mode = 1100;
                break;
            case 1001:
                if (m_DialogReward.IsClosed())
                {
                    m_DialogReward.gameObject.SetActiveRecursively(false);
                    ResidentManager.SetDialogCollider(false);
                    m_Mode = 1000;
                }
                break;

            // 装備機能解禁ダイアログ.
            case 1100:
                // Shows the accessory-unlock dialog only when accessories are open and not yet
                // marked as opened.
                if(ClientData.openAccessory == true && ClientData.mb_AccessoryOpened == false)
                {
                    m_Dialog = Dialog.Open1B(
                        "MT_UNIT_ACCESSORY_OPEN",
                        "BTN_OK",
                        true
                    );
                    m_Mode ++;
                }
                else
                {
                    m_Mode = 1200;
                }
                break;
            case 1101:
                if (m_Dialog.dmode == Dialog.DMODE.CLOSED_OK)
                {
                    m_Dialog = null;
                    m_Mode = 1200;
                }
                break;

            // 覚醒ダイアログ.
            case 1200:
                // Mode 1200 starts at m_AwakeningIndex and shows a dialog for the next filled slot
                // whose unit is found among the player's units; slots whose unit is not found are
                // passed over. A unit at its level cap counts as the second step and uses effect
                // 2, otherwise effect 1. After the last slot, the slots are emptied and the flow
                // goes on through mode 1400.
                for (int i = m_AwakeningIndex; i < AWAKENING_FLAG_MAX; i++)
                {
                    if (0UL < m_AwakeningInstanceID[i])
                    {
                        MasterDataRTD.UnitData cUnitData = null;
                        ulong iid = m_AwakeningInstanceID[i];
                        for (int j = 0; j < ClientData.m_PlayerUnits.Count; ++j)
                        {
                            MasterDataRTD.UnitData unit = ClientData.m_PlayerUnits[j];
                            if (null == unit)
                            {
                                continue;
                            }
                            else if (iid != unit.instance_id)
                            {
                                continue;
                            }
                            cUnitData = unit;
                            break;
                        }
                        if (null != cUnitData)
                        {
                            bool isSecondStepAwakening = cUnitData.level == cUnitData.master.lv_max;
                            PlayChallengeEffect(false == isSecondStepAwakening ? 1 : 2);
                            Singleton<SoundManager>.Instance.PlaySE(SoundManager.SEID.SEIDGetTreasure);
                            ResidentManager.SetDialogCollider(true);
                            m_DialogAwakePoint.Open(cUnitData.master.name, cUnitData.master.GetIconSpriteName(), isSecondStepAwakening);

                            m_AwakeningIndex = i;
                            m_Mode = 1201;
                            break;
                        }
                    }
                }
                if (m_Mode == 1200)
                {
                    m_Mode = 1400;
                    AwakeningEvolution_Init();
                }
                break;
            case 1201:
                if (m_DialogAwakePoint.IsClosed())
                {
                    m_DialogAwakePoint.gameObject.SetActiveRecursively(false);
                    ResidentManager.SetDialogCollider(false);
                    // Advancing the index stops mode 1200 from showing the same unit again.
                    m_AwakeningIndex++;
                    m_Mode = 1200;
                }
                break;

            case 1400:
                m_Mode = 1300;
                break;

            case 1300:
            {
                // Sets the tutorial flow stage from the selected quest's ID. Any other quest marks
                // both tutorial flows complete.
                switch(ClientData.m_SelectedQuest.id)
                {
                case (int)GlobalDefines.QuestID.tutorial_new_00:
                        MainMenu.curTutoFlow_New = GlobalDefines.E_TUTO_NEW_500.QUEST_01_CLEAR;
                    break;

                case (int)GlobalDefines.QuestID.tutorial_new_01:
                        MainMenu.curTutoFlow_New = GlobalDefines.E_TUTO_NEW_500.QUEST_02_CLEAR;
                    break;

                case (int)GlobalDefines.QuestID.tutorial_new_02:
                        MainMenu.curTutoFlow_New = GlobalDefines.E_TUTO_NEW_500.QUEST_03_CLEAR;
                    break;

                case (int)GlobalDefines.QuestID.tutorial_new_03:
                        MainMenu.curTutoFlow_New = GlobalDefines.E_TUTO_NEW_500.QUEST_04_CLEAR;
                    break;

                case (int)GlobalDefines.QuestID.tutorial_ex_00:
                case (int)GlobalDefines.QuestID.tutorial_ex_03:
                case (int)GlobalDefines.QuestID.tutorial_ex_04:
                case (int)GlobalDefines.QuestID.tutorial_ex_05:
                        MainMenu.curTutoFlow_Exi = GlobalDefines.E_TUTO_EXI_500.QUEST_01_CLEAR;
                    break;

                case (int)GlobalDefines.QuestID.tutorial_ex_01:
                        MainMenu.curTutoFlow_Exi = GlobalDefines.E_TUTO_EXI_500.QUEST_02_CLEAR;
                    break;

                default:
                    MainMenu.curTutoFlow_New = GlobalDefines.E_TUTO_NEW_500.COMPLEAT;
                    MainMenu.curTutoFlow_Exi = GlobalDefines.E_TUTO_EXI_500.COMPLEAT;
                    break;
                }

                // Clears the queued results and player snapshots, then releases the quest cut-in
                // bundles.
                ClientData.m_QuestResult.Clear();
                ClientData.m_QuestResultPlayer.Clear();

                Singleton<CutinAssetBundleManager>.Instance.ReleaseAssetBundle( CutinAssetBundleManager.UseType.QUEST );

                // During the tutorial, RESULT_MODE is reset and mode 1301 returns to login after
                // the fade.
                if(ClientData.IsTutorialCompleat() == false)
                {
                    Debug.LogWarning(">Go To Next Tutorial...");

                    MMGachaCommon.RESULT_MODE = false;
                    m_Mode = 1301;
                }
                else
                {
                    MMGachaCommon.RESULT_MODE = false;

                    // チュートリアルダイアログの終了する前に
                    // 次のフローにいかないと、押した後に無操作になる
                    WaitClose();
                    // Without a helper user (none set, or user_id 0), the flow goes to the login
                    // bonus, the unit-over menu or the area menu, checked in that order. With a
                    // helper user it goes to the helper request.
                    if(MainMenu.m_HelperData == null || MainMenu.m_HelperData.user_id == 0u)
                    {
                        // パーティ表示
                        if(MMLogin.CheckLoginBonus() == true)
                        {
                            parentUI.SendMessage("LoginMenu");
                        }
                        else if(MMUnitOver.CheckUnitOver() == true)
                        {
                            parentUI.SendMessage("UnitOverMenu");
                        }
                        else
                        {
                            MainMenu.Instance.AreaMenuSwitch();
                        }
                        m_HomeMenu.enabled = true;
                    }
                    else
                    {
                        parentUI.SendMessage("HelperRequest");
                    }

                    if (SystemUtility.is_iPhone5_Display())
                    {
                        Vector3 ltmpPos = m_HomeMenu.gameObject.transform.localPosition;
                        ltmpPos.z = -116.7167f;
                        m_HomeMenu.gameObject.transform.localPosition = ltmpPos;

                    }

                }
            }
                break;

            case 1301:
                // フェードの終了を待って、ログインに戻る
                if(Singleton<ResidentManager>.Instance.isEffectEnd)
                {
                    // Returns to the login menu once the current fade has ended.
                    MainMenu.Instance.ChangeMenu(UIMainMenu.MENU_MODE.LOGIN, true );
                    Close(true);
                }
            break;


            //-------------------------------------------------------
            // 報酬獲得、チュートリアル終了を待つ必要があるので少し後.
            // 再ダウンロードリトライ管理.
            case (int)Process.REDOWNLOAD_MASTER_DB:
                // 進行管理.
                if (MMCommons.IsRunningPostProcess_GetMasterHashCheck() == false)
                {
                    // Once the master data check has finished, the present request in mode 7 is
                    // made again.
                    m_Mode = 7;
                }

                break;
        }

        // The level-up label chain advances every frame after the mode step, whatever the mode.
        LvUpAnim();

        if (Input.GetKeyDown(KeyCode.W))
        {
            efChallenge[0].gameObject.SetActiveRecursively(true);
            efChallenge[0].Play();
        }
        if (Input.GetKeyDown(KeyCode.E))
        {
            efChallenge[1].gameObject.SetActiveRecursively(true);
            efChallenge[1].Play();
        }
        if (Input.GetKeyDown(KeyCode.R))
        {
            efChallenge[2].gameObject.SetActiveRecursively(true);
            efChallenge[2].Play();
        }
    }

    /// <summary>
    /// Gives each book slot its index and the current result's book list.
    /// </summary>
    private void SetUpGetUnitIcon()
    {
        for (int i = 0; i < m_GetUnits.Length; i++)
        {
            m_GetUnits[i].SetUp(i, m_NowResultData.m_Books);
        }
    }

    /// <summary>
    /// Writes one digit per sprite, least significant first, so rank 123 with three sprites gives
    /// offsets 3, 2 and 1. Digits beyond the sprite count are dropped, and unused high sprites get
    /// 0.
    /// </summary>
    void SetRankLabel (int num)
    {
        float chkNum = 0;
        for (int i=0; i<m_RankNum.Length; i++)
        {
            chkNum = num % 10;
            m_RankNum[i].Offset = new Vector2 (chkNum, 0);
            num /= 10;
        }
    }

    /// <summary>
    /// Draws the total, the bar and the remainder to the next rank from m_ExpCur and m_ExpMax, and
    /// never shows the remainder below 0. An m_ExpMax of 9999999 or more marks the end of the rank
    /// table and shows "-". The header gets the same rank and bar values.
    /// </summary>
    void UpdateExpState()
    {
        int cap = m_ExpMax - m_ExpCur;
        if (cap < 0) cap = 0;

        m_ExpTotalLabel.text = Util.GetCommnaFormatString (m_ExpTotal);
        m_ExpSlider.sliderValue = (float)m_ExpCur / (float)m_ExpMax;
        if (m_ExpMax >= 9999999)
        {
            m_ExpNextLabel.text = "-";
        }
        else
        {
            m_ExpNextLabel.text = Util.GetCommnaFormatString (cap);
        }

        m_Header.UpdateExp(m_CurRank, m_ExpCur, m_ExpMax);
    }

    /// <summary>
    /// Runs only while label 0 is playing. Each later label starts 0.32 seconds after the timer
    /// last reset, once the label before it is playing and it is not. Labels 2 and 3 play only when
    /// the rank entry before the current rank has flag bit 1 or bit 4 set, matching the max AP and
    /// max_friend increases in SetupClientData.
    /// </summary>
    void LvUpAnim()
    {
        if (m_LvUpAnims[0].animation.isPlaying == false)
        {
            return;
        }

        for (int i=1; i<m_LvUpAnims.Length; i++)
        {
            if (i==2)
            {
                if (!Util.CHK_ALL_BIT (ClientData.m_UserRankMaster[m_CurRank-1].flags, 1))
                {
                    continue;
                }
            }
            else if (i==3)
            {
                if (!Util.CHK_ALL_BIT (ClientData.m_UserRankMaster[m_CurRank-1].flags, 4))
                {
                    continue;
                }
            }

            if (m_LvUpAnims[i-1].animation.isPlaying == true && m_LvUpAnims[i].animation.isPlaying == false)
            {
                m_PassedTime += Time.deltaTime;
                if (m_PassedTime > 0.32f)
                {
                    m_PassedTime = 0;
                    m_LvUpAnims[i].enabled = true;
                    m_LvUpAnims[i].animation.Play();
                }
            }
        }
    }

    /// <summary>
    /// Resets the counters, then loads the current result's quest labels, banner, book count, rank,
    /// exp page and exp bar. It must run before SetupClientData and ExpResultInit, since it reads
    /// the player's rank, exp and money as they were before this result.
    /// </summary>
    void Init()
    {
        // バトルリザルト.
        m_ApMax = 0;
        m_ExpTotal = 0;
        m_ExpCur = 0;
        m_ExpMax = 0;
        m_ExpGet = 0;
        m_ExpAdd = 0;
        m_MoneyCur = 0;
        m_MoneyGet = 0;
        m_MoneyAdd = 0;

        m_QuestData = null;

        for (int i=0; i<ClientData.m_QuestMaster.Length; i++)
        {
            if (m_NowResultData.m_QuestID == ClientData.m_QuestMaster[i].id)
            {
                m_QuestData = ClientData.m_QuestMaster[i];
                break;
            }
        }

        if (m_QuestData == null)
        {
            m_QuestData = ClientData.m_QuestMaster[0];
        }

        m_AreaLabel.text = m_QuestData.name;

        string questTitle = string.Empty;
        // The upper label is the area name for quests under an area, or the map event's name
        // otherwise. With neither, it stays empty.
        if (0 < m_QuestData.parent_area_id)
        {
            questTitle = ClientData.GetQuestAreaName(m_QuestData.parent_area_id);
        }
        else if (0 < m_QuestData.parent_map_event_id)
        {
            MasterDataRTD.MapEventMaster mapEvent = ClientData.GetMapEventMaster(m_QuestData.parent_map_event_id);
            if (null != mapEvent)
            {
                questTitle = mapEvent.name;
            }
        }
        m_QuestLabel.text = questTitle;

		//[Fix]リザルト画面で背景が表示されないバグ
		m_QuestBg.spriteName = m_QuestData.banner;

		//[Fix]リザルト画面でエリアが表示されないバグ
		UIUtil.SetQuestBannerAtlas(ref m_QuestBg);

        if (m_NowResultData.m_Books == null)
        {
             m_GetBookCount = 0;
        }
        else
        {
            m_GetBookCount = m_NowResultData.m_Books.Count;
        }

        for (int i = 0; i < m_LvUpAnims.Length; i++)
        {
            m_LvUpAnims[i].enabled = false;
            m_LvUpAnims[i].animation.Stop();
        }

        // バトルリザルト.
        m_ApMax = ClientData.m_ComPlayerData.max_action_point;
        m_CurRank = ClientData.m_ComPlayerData.rank;
        SetRankLabel (m_CurRank);

        MasterDataRTD.QuestMaster questData = ClientData.GetQuestMasterFromQuestID(m_NowResultData.m_QuestID);
        // A PT_NUM of 6 uses the six-member page; any other value uses the four-member page.
        if (questData != null && questData.PT_NUM == 6)
        {
            m_UnitExpResult4Page.gameObject.SetActive(false);

            m_ActivePage = m_UnitExpResult6Page;
            m_UnitExpResult6Page.gameObject.SetActive(true);
        }
        else
        {
            m_UnitExpResult6Page.gameObject.SetActive(false);

            m_ActivePage = m_UnitExpResult4Page;
        }

        m_ActivePage.gameObject.SetActive(true);
        m_ActivePage.m_KillEnemyCountLabel.text = Util.GetCommnaFormatString(m_NowResultData.m_KillEnemyCount);
        m_ActivePage.m_GetUnitExpLabel.text = Util.GetCommnaFormatString(m_NowResultData.m_GetUnitExp);


        m_ActivePage.m_GoNextUI.SetActive(false);
        m_QuestResultPage.SetActive(false);

        m_ExpCur = ClientData.m_ComPlayerData.exp_cur;
        m_ExpMax = ClientData.m_ComPlayerData.exp_next;

        RankMaxCheck = false;
        // If the player's stored exp already reaches the need_exp of the entry at the current
        // rank, the bar restarts at 0. m_ExpGet then holds the exp beyond the previous entry plus
        // this result's gain, so modes 300 and 301 replay it through the rank-ups. For example,
        // need_exp 1000 at index rank-1, exp 1500 and a gain of 200 give m_ExpGet 700.
        if (ClientData.m_UserRankMaster.Length > ClientData.m_ComPlayerData.rank &&
            ClientData.m_UserRankMaster[ClientData.m_ComPlayerData.rank].need_exp <= ClientData.m_ComPlayerData.exp)
        {
            m_ExpCur = 0;
            m_ExpGet = ClientData.m_ComPlayerData.exp - ClientData.m_UserRankMaster[ClientData.m_ComPlayerData.rank - 1].need_exp + (int)m_NowResultData.m_GetExp;
            RankMaxCheck = true;
        }

        // Sets the step to one ninetieth of the bar per frame, so a full bar fills in about 90
        // frames.
        m_ExpAdd = m_ExpMax / 90;
        m_ExpTotal = 0;
        UpdateExpState();

        m_MoneyBase = ClientData.m_ComPlayerData.game_money;
    }

    /// <summary>
    /// Uses this result's exp as the amount to count, unless Init already set it. It also sets the
    /// money to count as the result's money plus its extra game money, in steps of one ninetieth.
    /// </summary>
    void ExpResultInit()
    {
        if (!RankMaxCheck)
        {
            m_ExpGet = (int)m_NowResultData.m_GetExp;
        }

        UpdateExpState();

        m_MoneyGet = (int)(m_NowResultData.m_GetMoney + m_NowResultData.m_AddGameMoney);
        m_MoneyLabel.text = Util.GetCommnaFormatString (m_MoneyCur);
        m_MoneyAdd = m_MoneyGet / 90;
    }

    /// <summary>
    /// Returns true when the local unlock bit for the unit's flag_no is not set.
    /// </summary>
    bool GetNewUnit(int unitID)
    {
        bool lbNew = true;
        lbNew = !SaveDataManager.m_UnitUnlockFlag.GetBit( ClientData.GetUnitMasterRecord(unitID).flag_no );
        return lbNew;
    }

    /// <summary>
    /// Applies the current result's exp to ClientData.m_ComPlayerData one rank at a time. Each time
    /// exp reaches exp_next, the rank rises and the rank table entry at index rank-1 adds its money
    /// and friend points. Flag bits 1 and 4 of that entry raise max AP and max friends, and AP is
    /// refilled. Example: exp_cur 80, exp_next 100 and a gain of 50 add 20 and raise the rank, then
    /// add the remaining 30 in the new rank.
    /// </summary>
    void SetupClientData()
    {
        int rank = 0;
        int exp = ClientData.m_ComPlayerData.exp_cur;
        int getExp = (int)m_NowResultData.m_GetExp;
        int expMax = ClientData.m_ComPlayerData.exp_next;

        int curExpAdd = 0;

        while (getExp > 0)
        {
            if (expMax <= exp + getExp)
            {
                // カンストするとき.
                curExpAdd = expMax - exp;
                exp = 0;

                // ランクあげ.
                ClientData.m_ComPlayerData.rank ++;
                ClientData.m_ComPlayerData.exp += curExpAdd;

                // exp_next is read again after the rank rises, so the next pass compares against
                // the value read after the rank change.
                expMax = ClientData.m_ComPlayerData.exp_next;

                rank = ClientData.m_ComPlayerData.rank;

                ClientData.m_ComPlayerData.game_money += ClientData.m_UserRankMaster[rank-1].game_money;
                ClientData.m_ComPlayerData.friend_point += ClientData.m_UserRankMaster[rank-1].friend_point;

                if (Util.CHK_ALL_BIT (ClientData.m_UserRankMaster[rank-1].flags, 1))
                {
                    ClientData.m_ComPlayerData.max_action_point ++;
                }
                if (Util.CHK_ALL_BIT (ClientData.m_UserRankMaster[rank-1].flags, 4))
                {
                    ClientData.m_ComPlayerData.max_friend ++;
                }

                ClientData.m_ComPlayerData.action_point = ClientData.m_ComPlayerData.max_action_point;
            }
            else
            {
                // そのまま終了.
                ClientData.m_ComPlayerData.exp += getExp;
                curExpAdd = getExp;
            }

            getExp -= curExpAdd;
        }

        // メダル加算.
        ClientData.m_ComPlayerData.game_money += (int)m_NowResultData.m_GetMoney;

        // Sets the helper data timestamp to DateTime.MinValue, so any comparison against it sees
        // the earliest possible time.
        ClientData.m_HelperDataTime = System.DateTime.MinValue;
    }

    /// <summary>
    /// Builds one flag per result and book slot. A flag is true when the book is the first
    /// occurrence of its unit ID across the results in order, and the unit is neither unlocked
    /// locally nor marked GET in the login collection. With results [A, B] and [B, C] and nothing
    /// owned, the flags are [true, true] and [false, true]. This must run after mode 0 sets
    /// m_MaxResultHierarchy.
    /// </summary>
    void SetupNewUnitFlag()
    {
        m_NewUnitFlag = new bool[m_MaxResultHierarchy][];
        for (int i = 0; i < m_MaxResultHierarchy; i++)
        {
            m_NewUnitFlag[i] = new bool[m_GetUnits.Length];
        }

        if (m_NewUnitFlag != null)
        {
            for (int i = 0; i < m_MaxResultHierarchy; i++)
            {
                for (int j = 0; j < m_GetUnits.Length; j++)
                {
                    m_NewUnitFlag[i][j] = false;
                }
            }
        }

        bool _flag = false;

        for (int i = 0; i < m_MaxResultHierarchy; i++)
        {
            if (ClientData.m_QuestResult[i].m_Books == null)
            {
                continue;
            }

            for (int j = 0; j < ClientData.m_QuestResult[i].m_Books.Count; j++)
            {
                _flag = false;
                // Scans every earlier result in full, and the current result only up to the entry
                // before j, for the same unit ID.
                for (int k = 0; k <= i ; k++ )
                {
                    if (ClientData.m_QuestResult[k].m_Books == null)
                    {
                        continue;
                    }

                    if (k==i)
                    {
                        for (int l = 0; l < j; l++)
                        {
                            if (ClientData.m_QuestResult[i].m_Books[j].id ==
                                ClientData.m_QuestResult[k].m_Books[l].id)
                            {
                                _flag = true;
                                break;
                            }
                        }
                    }
                    else
                    {
                        for (int l = 0; l < ClientData.m_QuestResult[k].m_Books.Count; l++)
                        {
                            if (ClientData.m_QuestResult[i].m_Books[j].id ==
                                ClientData.m_QuestResult[k].m_Books[l].id)
                            {
                                _flag = true;
                                break;
                            }
                        }
                    }
                }

                if (_flag)
                {
                    m_NewUnitFlag[i][j] = false;
                    continue;
                }
                else
                {
                    int id = ClientData.m_QuestResult[i].m_Books[j].id;
                    bool lbGetedPlayerLogin = false;

                    if (ClientData.m_PlayerLogin != null)
                    {
                        CommunicationRTD.UnitCollection tmpMaster = ClientData.m_PlayerLogin.GetCollectData((uint)id);
                        if (tmpMaster != null && tmpMaster.status == (int)CommunicationRTD.COLLECT_STATUS_TYPE.GET)
                        {
                            lbGetedPlayerLogin = true;
                        }
                    }

                    m_NewUnitFlag[i][j] = !(
                        (SaveDataManager.m_UnitUnlockFlag.GetBit( ClientData.GetUnitMasterRecord(id).flag_no ) == true) ||
                        (lbGetedPlayerLogin == true)
                    );
                }
            }
        }
    }

    /// <summary>
    /// Copies the server's player snapshot for the current result index over the shared player
    /// data. For the fields both methods set, this replaces what SetupClientData computed.
    /// </summary>
    void SetPlayerData()
    {
        ClientData.m_ComPlayerData.action_point         = ClientData.m_QuestResultPlayer[m_NowResultHierarchy].action_point;
        ClientData.m_ComPlayerData.action_point_recover = ClientData.m_QuestResultPlayer[m_NowResultHierarchy].action_point_recover;
        ClientData.m_ComPlayerData.max_action_point     = ClientData.m_QuestResultPlayer[m_NowResultHierarchy].max_action_point;
        ClientData.m_ComPlayerData.game_money           = ClientData.m_QuestResultPlayer[m_NowResultHierarchy].game_money;
        ClientData.m_ComPlayerData.total_paid_point     = ClientData.m_QuestResultPlayer[m_NowResultHierarchy].total_paid_point;
        ClientData.m_ComPlayerData.paid_point           = ClientData.m_QuestResultPlayer[m_NowResultHierarchy].paid_point;
        ClientData.m_ComPlayerData.free_paid_point      = ClientData.m_QuestResultPlayer[m_NowResultHierarchy].free_paid_point;
        ClientData.m_ComPlayerData.friend_point         = ClientData.m_QuestResultPlayer[m_NowResultHierarchy].friend_point;
        ClientData.m_ComPlayerData.rank                 = ClientData.m_QuestResultPlayer[m_NowResultHierarchy].rank;
        ClientData.m_ComPlayerData.exp                  = ClientData.m_QuestResultPlayer[m_NowResultHierarchy].exp;
        ClientData.m_ComPlayerData.max_unit             = ClientData.m_QuestResultPlayer[m_NowResultHierarchy].max_unit;
        ClientData.m_ComPlayerData.max_cost             = ClientData.m_QuestResultPlayer[m_NowResultHierarchy].max_cost;
        ClientData.m_ComPlayerData.max_friend           = ClientData.m_QuestResultPlayer[m_NowResultHierarchy].max_friend;
        ClientData.m_ComPlayerData.login_days           = ClientData.m_QuestResultPlayer[m_NowResultHierarchy].login_days;
        ClientData.m_ComPlayerData.sequence_login_days  = ClientData.m_QuestResultPlayer[m_NowResultHierarchy].sequence_login_days;
    }

    public static int GetYorishiroExp()
    {
        return 0;
    }

    /// <summary>
    /// Returns the static current result, which is null until the first result starts.
    /// </summary>
    public static ClientData.QuestResultData GetNowResultData()
    {
        return m_NowResultData;
    }

    //--------------------------------------------------------------
    // 覚醒管理.
    //--------------------------------------------------------------
    void AwakeningEvolution_Init()
    {
        // Empties every awakening slot and rewinds the index. Mode 1200 calls this after the last
        // awakening dialog.
        m_AwakeningIndex = 0;
        for (int i=0; i<m_AwakeningInstanceID.Length; ++i)
        {
            m_AwakeningInstanceID[i] = 0;
        }
    }

    /// <summary>
    /// A later unit with the same member ID overwrites the slot, so at most one unit per party
    /// position is shown.
    /// </summary>
    void AwakeningEvolution_Add(int memberID, ulong instanceID)
    {
        if (AWAKENING_FLAG_MAX <= memberID)
        {
            return;
        }

        m_AwakeningInstanceID[memberID] = instanceID;
    }

    /// <summary>
    /// Plays only the effect whose index equals grade. A grade outside the array stops and hides
    /// all of them.
    /// </summary>
    void PlayChallengeEffect(int grade)
    {
        for (int i = 0; i < efChallenge.Length; i++)
        {
            if (i == grade)
            {
                efChallenge[i].gameObject.SetActiveRecursively(true);
                efChallenge[i].Play();
            }
            else
            {
                efChallenge[i].Stop();
                efChallenge[i].gameObject.SetActiveRecursively(false);
            }
        }
    }

    /// <summary>
    /// Walks the achievement tables from the CLEAR_QUEST index up to index 13 and acts on entries
    /// of the given type. A quest-clear entry unlocks when the quest numbered in
    /// ACHIEVEMENT_NUM_LIST is cleared, and a rank entry unlocks when m_CurRank reaches its number.
    /// The MAX type is ignored.
    /// </summary>
    void UnlockAchievement(GlobalDefines.E_ACHIEVEMENT_TYPE eType)
    {
        if (eType == GlobalDefines.E_ACHIEVEMENT_TYPE.MAX)
        {
            return;
        }

        for (int nCnt = (int)GlobalDefines.E_ACHIEVEMENT_TYPE.CLEAR_QUEST; nCnt < 14; nCnt++)
        {
            if (GlobalDefines.ACHIEVEMENT_TYPE_LIST[nCnt] != eType)
            {
                continue;
            }

            if (eType == GlobalDefines.E_ACHIEVEMENT_TYPE.CLEAR_QUEST)
            {
                if (ClientData.GetClearQuest(GlobalDefines.ACHIEVEMENT_NUM_LIST[nCnt]) == true)
                {
                    Singleton<PlayGameServicesManager>.Instance.SetUnlockAchievement(GlobalDefines.ACHIEVEMENT_ID_LIST[nCnt]);
                }
            }
            else if (eType == GlobalDefines.E_ACHIEVEMENT_TYPE.PLAYER_RANK)
            {
                if (m_CurRank >= GlobalDefines.ACHIEVEMENT_NUM_LIST[nCnt])
                {
                    Singleton<PlayGameServicesManager>.Instance.SetUnlockAchievement(GlobalDefines.ACHIEVEMENT_ID_LIST[nCnt]);
                }
            }
        }
    }

    void SetLeaderBoardScore()
    {
    }

    /// <summary>
    /// Fills the exp page for a result. The remaining-exp label shows m_AddGameMoney, and each
    /// grown unit is paired with its exp gain and party slot, then the units are sorted by slot.
    /// </summary>
    public void SetUnitExpFromResultData(ClientData.QuestResultData resultData)
    {
        m_ActivePage.m_RestUnitExpLabel.text = Util.GetCommnaFormatString(resultData.m_AddGameMoney);

        MasterDataRTD.UnitData[] unitDataArray = new MasterDataRTD.UnitData[resultData.m_GrownUnits.Length];
        int[] partyNoArray = new int[resultData.m_GrownUnits.Length];
        int[] exp = new int[resultData.m_GrownUnits.Length];

        if (ClientData.m_PlayerUnits != null)
        {
            for (int i = 0; i < resultData.m_GrownUnits.Length; i++)
            {
                unitDataArray[i] = ClientData.GetUnitData(resultData.m_GrownUnits[i].instance_id);
                exp[i] = resultData.m_GrownUnits[i].unit_exp;

                // A unit not found in the party gets slot Count + 1, so it sorts after every party
                // member.
                partyNoArray[i] = ClientData.m_UnitParty.Count + 1;

                for (int j = 0; j < ClientData.m_UnitParty.Count; j++)
                {
                    if (ClientData.m_UnitParty[j].unit == null)
                    {
                        continue;
                    }

                    if (ClientData.m_UnitParty[j].unit.instance_id == unitDataArray[i].instance_id)
                    {
                        partyNoArray[i] = j;
                        break;
                    }
                }
            }
        }
        else
        {
            // Without player unit data, the battle-side party list supplies both the unit data and
            // the slot.
            for (int i = 0 ; i < resultData.m_GrownUnits.Length; i++)
            {
                partyNoArray[i] = Party.PartyUnit.Length + 1;

                for (int j = 0; j < Party.PartyUnit.Length; j++)
                {
                    if (resultData.m_GrownUnits[i].instance_id == Party.PartyUnit[j].CharaData.m_UnitData.instance_id)
                    {
                        unitDataArray[i] = Party.PartyUnit[j].CharaData.m_UnitData;
                        partyNoArray[i] = j;
                        break;
                    }
                }

                exp[i] = resultData.m_GrownUnits[i].unit_exp;
            }
        }

        // An exchange sort by slot, ascending, that swaps all three arrays together so they stay
        // aligned. Slots [2, 0, 5] become [0, 2, 5].
        for (int i = 0; i < unitDataArray.Length - 1; i++)
        {
            for (int j = i+1; j < unitDataArray.Length; j++)
            {
                if (partyNoArray[i] > partyNoArray[j])
                {
                    MasterDataRTD.UnitData tmpData = unitDataArray[i];
                    unitDataArray[i] = unitDataArray[j];
                    unitDataArray[j] = tmpData;

                    int tmpExp = exp[i];
                    exp[i] = exp[j];
                    exp[j] = tmpExp;

                    int tmpPartyNo = partyNoArray[i];
                    partyNoArray[i] = partyNoArray[j];
                    partyNoArray[j] = tmpPartyNo;
                }
            }
        }

        for (int i = 0; i < unitDataArray.Length; i++)
        {
            // Units beyond the page's panel count are not shown.
            if (m_ActivePage.m_UnitExpGrowPanels.Length <= i) break;

            m_ActivePage.m_UnitExpGrowPanels[i].Setup(unitDataArray[i], exp[i]);
        }
    }
}
