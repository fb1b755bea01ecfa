/*
 * Runs the in-battle pause menu as a state machine that advances once per frame. A menu tap or the
 * Escape key pauses the battle. Update then steps through the quest menu, the quest information
 * panel, the option dialog and the retire confirmation. Touches arrive through OnTouch, which
 * records the hit object's name in m_Touch, and Update reads that name to pick the next state
 * before calling InitTouchData. Each panel change waits for the current open or close clip to
 * finish, while LateUpdate tracks those clips separately to hide finished panels and switch the
 * root panel on or off. Option changes are written to SaveDataManager and saved as they happen,
 * and a confirmed retire marks the battle lost and sends a retire notification.
 */
using System;
using UnityEngine;

public class BattleMenuManager : Singleton<BattleMenuManager>
{
    public GameObject Menu;

    /// <summary>
    /// Static, so the dialogs opened by CreateQuestRetire and CreateOption are reachable without
    /// the singleton instance; Unload sets both to null.
    /// </summary>
    public static Dialog RetireDialog;
    public static Dialog OptionDialog;

    public UIQuestInformation m_QuestInformation;

    public GameObject QuestMenu;
    /// <summary>
    /// Filled by CreateOption from the option dialog's children, matched by object name. State 31
    /// in Update compares the _ON boxes against SaveDataManager, so CreateOption must run before
    /// state 31.
    /// </summary>
    private UICheckbox m_BGM_ON;
    private UICheckbox m_BGM_OFF;
    private UICheckbox m_SE_ON;
    private UICheckbox m_SE_OFF;
    private UICheckbox m_GUIDE_ON;
    private UICheckbox m_GUIDE_OFF;
    private UICheckbox m_PUSH_ON;
    private UICheckbox m_PUSH_OFF;
    private UICheckbox m_TALK_ON;
    private UICheckbox m_TALK_OFF;
    /// <summary>
    /// Drop book icons managed by UpdateMenuBooks; at most the first five are given sprites.
    /// </summary>
    public UIBook[] GetBooks;
    public GameObject[] m_ChallengeUI;

    /// <summary>
    /// Last tap recorded by OnTouch. It is created in Start, and OnTouch writes into it.
    /// </summary>
    public TouchState m_Touch;
    /// <summary>
    /// Current step of Update's state machine: 0 idle, 10 quest menu open, 20 to 22 quest
    /// information, 30 to 32 and 300 options, 40 to 44 retire.
    /// </summary>
    private int state;

    private Action m_Event;

    /// <summary>
    /// Set when Escape opened the retire dialog straight from state 0. A cancel in state 43 then
    /// returns to play instead of reopening the quest menu.
    /// </summary>
    private bool m_OnBackButton;

    [SerializeField]
    private Transform m_MenuBtnTrans;
    [SerializeField]
    private Transform m_MenuMedalTrans;
    [SerializeField]
    private Transform m_MenuMoneyRootTrans;
    [SerializeField]
    private Transform m_MenuComboTrans;
    [SerializeField]
    private Transform m_MenuNaviTrans;
    [SerializeField]
    private Transform m_DoraMedalTrans;
    [SerializeField]
    private Transform[] m_DropBookTrans;
    [SerializeField]
    private Transform[] m_iPhone5AttachUpTrans;

    [SerializeField]
    E_MENU_DIALOG_STATE m_QuestMenuState;
    [SerializeField]
    E_MENU_DIALOG_STATE m_QuestInfoState;

    [SerializeField]
    private UIPanel m_QuestMenuPanel;
    [SerializeField]
    private UIPanel m_QuestInfoPanel;
    [SerializeField]
    private UIPanel m_MenuRootPanel;

    /// <summary>
    /// When SystemUtility.is_iPhone5_Display is true, every listed HUD transform is moved up by 88
    /// local units. Each y is changed on a copy and written back, because localPosition returns a
    /// Vector3 struct by value.
    /// </summary>
    private void Start()
    {
        if( SystemUtility.is_iPhone5_Display() )
        {
            Vector3 buff;

            buff = m_MenuBtnTrans.localPosition;
            buff.y += 88.0f;
            m_MenuBtnTrans.localPosition = buff;

            buff = m_MenuMedalTrans.localPosition;
            buff.y += 88.0f;
            m_MenuMedalTrans.localPosition = buff;

            buff = m_MenuMoneyRootTrans.localPosition;
            buff.y += 88.0f;
            m_MenuMoneyRootTrans.localPosition = buff;

            buff = m_MenuComboTrans.localPosition;
            buff.y += 88.0f;
            m_MenuComboTrans.localPosition = buff;

            buff = m_MenuNaviTrans.localPosition;
            buff.y += 88.0f;
            m_MenuNaviTrans.localPosition = buff;

            buff = m_DoraMedalTrans.localPosition;
            buff.y += 88.0f;
            m_DoraMedalTrans.localPosition = buff;

            for( int i = 0; i < m_DropBookTrans.Length; i++ )
            {
                buff = m_DropBookTrans[ i ].localPosition;
                buff.y += 88.0f;
                m_DropBookTrans[ i ].localPosition = buff;
            }

            for( int i = 0; i < m_iPhone5AttachUpTrans.Length; i++ )
            {
                buff = m_iPhone5AttachUpTrans[ i ].localPosition;
                buff.y += 88.0f;
                m_iPhone5AttachUpTrans[ i ].localPosition = buff;
            }
        }

        // A fresh touch record and the idle state mean the first Update waits for Escape or a
        // CreateMenu call.
        m_Touch = new TouchState();
        state = 0;
    }

    /// <summary>
    /// Drops references held by the menu and disables the component, so Update and LateUpdate stop
    /// running after this call.
    /// </summary>
    public void Unload()
    {
        RetireDialog = null;
        OptionDialog = null;
        m_QuestInformation.UnLoad();
        m_QuestInformation = null;
        Menu = null;
        QuestMenu = null;
        m_BGM_ON = null;
        m_BGM_OFF = null;
        m_SE_ON = null;
        m_SE_OFF = null;
        m_GUIDE_ON = null;
        m_GUIDE_OFF = null;
        m_PUSH_ON = null;
        m_PUSH_OFF = null;
        m_TALK_ON = null;
        m_TALK_OFF = null;

        // Clears only as many book slots as DropManager reports, bounded by the array length so a
        // larger BookCount cannot run past it.
        for( int count = 0 ; count < Singleton<DropManager>.Instance.BookCount && count < GetBooks.Length ; ++ count )
        {
            GetBooks[count] = null;
        }

        for (int i = 0; i < m_ChallengeUI.Length; ++i)
        {
            m_ChallengeUI[i] = null;
        }

        this.enabled = false;
    }

    /// <summary>
    /// Records the tapped object for the next Update; the state machine compares only LastHitName.
    /// </summary>
    public void OnTouch(GameObject obj)
    {
        m_Touch.LastHitObj = obj;
        m_Touch.LastHitName = obj.name;
        m_Touch.isTouch = true;
    }

    /// <summary>
    /// Activates the quest menu before playing so the clip can run, and replaces whatever clip was
    /// set. LateUpdate sees the playing animation and moves m_QuestMenuState to Open or Close.
    /// </summary>
    void PlayAnimQuestMenu(string animName)
    {
        QuestMenu.SetActive(true);
        QuestMenu.animation.clip = QuestMenu.animation.GetClip(animName);
        QuestMenu.animation.Play();
    }

    /// <summary>
    /// Unlike PlayAnimQuestMenu, this does not activate the object; CreateQuestInformation does
    /// that before calling it.
    /// </summary>
    void PlayAnimQuestInfo(string animName)
    {
        m_QuestInformation.animation.clip = m_QuestInformation.animation.GetClip(animName);
        m_QuestInformation.animation.Play();
    }

    /// <summary>
    /// Shows one icon per dropped book, up to five. With BookCount 7, slots 0 to 4 are activated
    /// and given sprites from DropBooks[0] to DropBooks[4], and slots 5 onward are hidden. With
    /// BookCount 2, slots 2 onward are hidden.
    /// </summary>
    public void UpdateMenuBooks()
    {
        int active_book_num = Singleton<DropManager>.Instance.BookCount;
        if( Singleton<DropManager>.Instance.BookCount > 5 )
        {
            active_book_num = 5;
        }
        for( int count = 0 ; count < active_book_num ; ++ count )
        {
            GetBooks[count].gameObject.SetActiveRecursively( true );

            GetBooks[count].InitSprite( ClientData.GetUnitMasterRecord(
                         Singleton<DropManager>.Instance.DropBooks[count].id) );
        }
        for( int count = active_book_num ; count < GetBooks.Length ; ++ count )
        {
            GetBooks[count].gameObject.SetActiveRecursively( false );
        }
    }

    /// <summary>
    /// Decides whether the menu may open. It refuses while the quest menu is missing or animating,
    /// while a panel is selected or being dragged, during time stop, while selection is disabled,
    /// or while a tutorial dialog is shown.
    /// </summary>
    private bool CheckCreateMenu()
    {
        if( QuestMenu == null || QuestMenu.animation.isPlaying )
        {
            return false;
        }

        if( Singleton<SelectPanelManager>.Instance.selectedPanelNum != 0 )
        {
            return false;
        }

        if( Singleton<SelectPanelManager>.Instance.GetDragging() )
        {
            return false;
        }

        if( Singleton<BattleManager>.Instance.TimeStopFlg )
        {
            return false;
        }

        // During a tutorial quest the menu is blocked only until that quest's clear flag is set.
        if( ClientData.IsTutorialQuest() &&
            !ClientData.GetQuestClearFlag( ClientData.m_SelectedQuest.flag_no ) )
        {
            return false;
        }

        if( Singleton<SelectPanelManager>.Instance.CanSelect() == false ||
                TutorialManager.m_dialog != null )
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Entry point for the menu button. It enables Menu, plays the open clip, pauses all units and
    /// hands control to state 10. When CheckCreateMenu refuses, nothing happens and no sound plays.
    /// </summary>
    public void CreateMenu()
    {
        if( CheckCreateMenu() == false )
        {
            return;
        }

        Singleton<SoundManager>.Instance.PlaySE( SoundManager.SEID.SEIDPanelSelect );

        Menu.SetActive( true );
        PlayAnimQuestMenu("dialog_questInfo_open");

        SetPause(true);
        state = 10;
    }

    /// <summary>
    /// Called from state 20 once the quest menu's close clip has ended. Init runs after the object
    /// is activated and before the open clip starts.
    /// </summary>
    public void CreateQuestInformation()
    {
        Singleton<SoundManager>.Instance.PlaySE( SoundManager.SEID.SEIDPanelSelect );

        m_QuestInformation.gameObject.SetActive(true);
        m_QuestInformation.Init();
        PlayAnimQuestInfo("dialog_questInfo_open");
    }
    /// <summary>
    /// Opens the option dialog and binds each checkbox by its object name. Because flag is always
    /// true, each ON box shows the saved value and each OFF box shows its inverse. Checkboxes with
    /// other names are ignored, and a name that is not found leaves that field as it was.
    /// </summary>
    public void CreateOption()
    {
        bool flag = true;

        Singleton<SoundManager>.Instance.PlaySE( SoundManager.SEID.SEIDPanelSelect );

        OptionDialog = Dialog.OpenOption();

        UICheckbox[] buttons = OptionDialog.gameObject.GetComponentsInChildren<UICheckbox>();

        for (int i = 0; i < buttons.Length; i++)
        {
            if (buttons[i].name == "BGM_ON")
            {
                m_BGM_ON = buttons[i];
                m_BGM_ON.isChecked = SaveDataManager.m_BGM == flag;
            }
            else if (buttons[i].name == "BGM_OFF")
            {
                m_BGM_OFF = buttons[i];
                m_BGM_OFF.isChecked = !SaveDataManager.m_BGM;
            }
            else if (buttons[i].name == "SE_ON")
            {
                m_SE_ON = buttons[i];
                m_SE_ON.isChecked = SaveDataManager.m_SE == flag;
            }
            else if (buttons[i].name == "SE_OFF")
            {
                m_SE_OFF = buttons[i];
                m_SE_OFF.isChecked = !SaveDataManager.m_SE;
            }
            else if (buttons[i].name == "GUIDE_ON")
            {
                m_GUIDE_ON = buttons[i];
                m_GUIDE_ON.isChecked = SaveDataManager.m_GUIDE == flag;
            }
            else if (buttons[i].name == "GUIDE_OFF")
            {
                m_GUIDE_OFF = buttons[i];
                m_GUIDE_OFF.isChecked = !SaveDataManager.m_GUIDE;
            }
            else if (buttons[i].name == "PUSH_ON")
            {
                m_PUSH_ON = buttons[i];
                m_PUSH_ON.isChecked = SaveDataManager.m_PUSH == flag;
            }
            else if (buttons[i].name == "PUSH_OFF")
            {
                m_PUSH_OFF = buttons[i];
                m_PUSH_OFF.isChecked = !SaveDataManager.m_PUSH;
            }
            else if (buttons[i].name == "TALK_ON")
            {
                m_TALK_ON = buttons[i];
                m_TALK_ON.isChecked = SaveDataManager.m_TALKDIALOG == flag;
            }
            else if (buttons[i].name == "TALK_OFF")
            {
                m_TALK_OFF = buttons[i];
                m_TALK_OFF.isChecked = !SaveDataManager.m_TALKDIALOG;
            }
        }
    }
    /// <summary>
    /// Two-button confirm dialog. State 41 waits for it to settle before state 42 reads the pressed
    /// button.
    /// </summary>
    public void CreateQuestRetire()
    {
        Singleton<SoundManager>.Instance.PlaySE( SoundManager.SEID.SEIDPanelSelect );
        RetireDialog = Dialog.Open2B("RETIRE","BTN_HAI","BTN_IIE" , true);
    }
    /// <summary>
    /// Plays the information close clip and the menu open clip in the same frame.
    /// </summary>
    public void ExitQuestInformation()
    {
        Singleton<SoundManager>.Instance.PlaySE( SoundManager.SEID.SEIDButtonOK );

        PlayAnimQuestInfo("dialog_questInfo_close");
        PlayAnimQuestMenu("dialog_questInfo_open");
    }

    /// <summary>
    /// Advances the menu by one step each frame. Most states first wait for the running open or
    /// close clip to finish, so a tap during a clip is not acted on in that frame.
    /// </summary>
    void Update()
    {
        switch (state)
        {
            case 0:
                // Escape skips the quest menu and opens the retire dialog directly. This happens
                // only when no finger is down, CheckCreateMenu allows it and neither skill dialog
                // is open; a missing skill manager counts as closed.
                if (Input.GetKeyDown( KeyCode.Escape ) && Input.touchCount == 0 &&
                    QuestMenu.animation.isPlaying == false && CheckCreateMenu() == true)
                {
                    bool active_skill = Singleton<ActiveSkillManager>.Instance == null ||
                                    Singleton<ActiveSkillManager>.Instance.IsCloseSkillDialog();

                    bool limit_skill = Singleton<LimitSkillManager>.Instance == null ||
                                      Singleton<LimitSkillManager>.Instance.IsCloseSkillDialog();

                    if( active_skill && limit_skill )
                    {
                        SetPause(true);

                        m_OnBackButton = true;
                        state = 40;
                    }
                }
                break;
            case 10:
                if (QuestMenu == null)
                {
                    break;
                }
                if (QuestMenu.animation.isPlaying == true)
                {
                    break;
                }
                if ( m_Touch.isTouch == false )
                {
                    break;
                }
                // Each menu button plays the menu close clip and picks a follow-up state. That
                // state waits for the clip to end before opening the next dialog.
                if (m_Touch.LastHitName == "Button_questInfo")
                {
                    Singleton<SoundManager>.Instance.PlaySE( SoundManager.SEID.SEIDButtonOK );
                    PlayAnimQuestMenu("dialog_questInfo_close");
                    state = 20;
                }
                else if (m_Touch.LastHitName == "Button_option")
                {
                    Singleton<SoundManager>.Instance.PlaySE( SoundManager.SEID.SEIDButtonOK );
                    PlayAnimQuestMenu("dialog_questInfo_close");
                    state = 30;
                }
                else if (m_Touch.LastHitName == "Button_retire")
                {
                    Singleton<SoundManager>.Instance.PlaySE( SoundManager.SEID.SEIDButtonOK );
                    PlayAnimQuestMenu("dialog_questInfo_close");
                    state = 40;
                }
                else if (m_Touch.LastHitName == "Button_back")
                {
                    Singleton<SoundManager>.Instance.PlaySE( SoundManager.SEID.SEIDButtonOK );
                    PlayAnimQuestMenu("dialog_questInfo_close");
                    //戻る
                    SetPause(false);
                    // Back resumes the battle at once while the close clip is still playing;
                    // LateUpdate hides the menu when the clip ends.
                    state = 0;
                }
                break;
            case 20:
                // The information panel opens only after the quest menu's close clip has finished.
                if (QuestMenu.animation.isPlaying == false)
                {
                    CreateQuestInformation();
                    state = 21;
                }
                break;
            case 21:
                if (m_QuestInformation.animation.isPlaying == true)
                {
                    break;
                }
                // Only the back button leaves the information panel; other taps are ignored.
                if( m_Touch.isTouch == false )
                {
                    break;
                }
                if (m_Touch.LastHitName == "Button_back")
                {
                    Singleton<SoundManager>.Instance.PlaySE( SoundManager.SEID.SEIDButtonOK );
                    PlayAnimQuestInfo("dialog_questInfo_close");
                    state = 22;
                }
                break;
            case 22:
                // After the information panel's close clip ends, the quest menu reopens and
                // control returns to the button wait in state 10.
                if (m_QuestInformation.animation.isPlaying == false)
                {
                    PlayAnimQuestMenu("dialog_questInfo_open");
                    state = 10;
                }
                break;
            case 30:
                if (QuestMenu.animation.isPlaying == false)
                {
                    CreateOption();
                    state = 31;
                }
                break;
            case 31:
                // Runs each frame while the option dialog is open. OK ends the dialog. Otherwise
                // at most one changed setting is applied per frame, in the order BGM, SE, guide,
                // push, talk, so several changed boxes are saved over successive frames.
                if (OptionDialog.animation.isPlaying == true)
                {
                    break;
                }

                // ok button
                if( OptionDialog.button == DlgButton.Ok )
                {
                    state = 32;
                }
                else if( SaveDataManager.m_BGM != m_BGM_ON.isChecked )
                {
                    if( Singleton<SoundManager>.Instance != null )
                    {
                        Singleton<SoundManager>.Instance.PlaySE( SoundManager.SEID.SEIDPanelSelect );
                    }

                    SaveDataManager.m_BGM = m_BGM_ON.isChecked;

                    if( SaveDataManager.m_BGM == true )
                    {
                        // BGM is restarted or stopped at once, so the change takes effect without
                        // leaving the dialog.
                        Singleton<SoundManager>.Instance.RePlayBGM();
                    }
                    else
                    {
                        Singleton<SoundManager>.Instance.StopAllBGM();
                    }

                    SaveDataManager.Save();
                }
                else if( SaveDataManager.m_SE != m_SE_ON.isChecked )
                {
                    SaveDataManager.m_SE = m_SE_ON.isChecked;

                    // Unlike the other branches, the select sound plays here only when SE has just
                    // been turned on.
                    if( SaveDataManager.m_SE == true && Singleton<SoundManager>.Instance != null )
                    {
                        Singleton<SoundManager>.Instance.PlaySE( SoundManager.SEID.SEIDPanelSelect );
                    }

                    SaveDataManager.Save();
                }
                else if( SaveDataManager.m_GUIDE != m_GUIDE_ON.isChecked )
                {
                    SaveDataManager.m_GUIDE = m_GUIDE_ON.isChecked;

                    if( Singleton<SoundManager>.Instance != null )
                    {
                        Singleton<SoundManager>.Instance.PlaySE( SoundManager.SEID.SEIDPanelSelect );
                    }

                    SaveDataManager.Save();
                }
                else if( SaveDataManager.m_PUSH != m_PUSH_ON.isChecked )
                {
                    SaveDataManager.m_PUSH = m_PUSH_ON.isChecked;

                    if( Singleton<SoundManager>.Instance != null )
                    {
                        Singleton<SoundManager>.Instance.PlaySE( SoundManager.SEID.SEIDPanelSelect );
                    }
                    // The push setting is sent as a request. The dialog's colliders are disabled
                    // so it takes no further taps, and state 300 waits for ComManager to finish.
                    // The new value is saved locally without waiting for the request to end.
                    StartCoroutine( Singleton<ComManager>.Instance.PushSettingRequest( m_PUSH_ON.isChecked ) );
                    OptionDialog.SetDialogCollidersEnable( false );
                    state = 300;
                    SaveDataManager.Save();
                }
                else if( SaveDataManager.m_TALKDIALOG != m_TALK_ON.isChecked )
                {
                    SaveDataManager.m_TALKDIALOG = m_TALK_ON.isChecked;

                    if( Singleton<SoundManager>.Instance != null )
                    {
                        Singleton<SoundManager>.Instance.PlaySE( SoundManager.SEID.SEIDPanelSelect );
                    }

                    SaveDataManager.Save();
                }
                break;
            case 32:
                // After the option dialog's close clip ends, the quest menu reopens.
                if (OptionDialog.animation.isPlaying == false)
                {
                    PlayAnimQuestMenu("dialog_questInfo_open");
                    state = 10;
                }
                break;

            case 40:
                // Reached from the retire button or from Escape; either way the dialog opens only
                // once no menu clip is playing.
                if (QuestMenu.animation.isPlaying == false)
                {
                    CreateQuestRetire();
                    state = 41;
                }
                break;

            case 41:
                // The button is not read until the dialog reaches Mode.Stay.
                if( RetireDialog.dmode == Dialog.Mode.Stay )
                {
                    state = 42;
                }
                break;

            case 42:
                // Confirming retire marks the battle lost, switches the game state to retire and
                // starts the retire notification. State 44 does nothing, so the menu takes no
                // further input after this.
                if( RetireDialog.button == DlgButton.Ok )
                {
                    ClientData.m_BattleWin = false;

                    AppSingleton<GameStatusManager.StatusManager>.Instance.CurrentGameState =
                              GameStatusManager.GameState.GameStateRetire;

                    StartCoroutine( Singleton<ComManager>.Instance.NotifyGameoverRetire( Gameover_Retire_Factor.RETIRE ) );

                    state = 44;
                }
                else if( RetireDialog.button == DlgButton.Cancel )
                {
                    // On cancel, state 43 waits for the dialog to close fully.
                    state = 43;
                }
                break;

            case 43:
                if( RetireDialog.dmode == Dialog.Mode.None )
                {
                    // The Escape path unpauses and returns to idle. The menu-button path reopens
                    // the quest menu instead.
                    if( m_OnBackButton == true )
                    {
                        SetPause(false);

                        m_OnBackButton = false;
                        state = 0;
                    }
                    else
                    {
                        PlayAnimQuestMenu("dialog_questInfo_open");
                        state = 10;
                    }
                }
                break;

            case 44:
                break;

            case 300:
                // Re-enables the option dialog's colliders once the push request ends. Back in
                // state 31 the saved m_PUSH now matches the checkbox, so the request is not sent
                // again.
                if( ComManager.IsEnd() )
                {
                    OptionDialog.SetDialogCollidersEnable( true );
                    state = 31;
                }
                break;
        }
        // Runs after whichever state handled this frame, including states that never read the
        // touch.
        m_Touch.InitTouchData();
    }

    /// <summary>
    /// Derives each panel's phase from whether its animation is playing. A playing clip moves
    /// Deactive to Open and Stay to Close. When the clip stops, Open becomes Stay, and Close
    /// becomes Deactive and hides the object. For example, closing an open menu goes Stay, Close,
    /// then Deactive with QuestMenu hidden.
    /// </summary>
    private void LateUpdate()
    {
        if( QuestMenu.activeSelf )
        {
            if( QuestMenu.animation.isPlaying )
            {
                switch( m_QuestMenuState )
                {
                case E_MENU_DIALOG_STATE.Stay:
                    m_QuestMenuState = E_MENU_DIALOG_STATE.Close;
                    break;

                case E_MENU_DIALOG_STATE.Deactive:
                    m_QuestMenuState = E_MENU_DIALOG_STATE.Open;
                    break;
                }
            }
            else if( m_QuestMenuState == E_MENU_DIALOG_STATE.Open ||
                     m_QuestMenuState == E_MENU_DIALOG_STATE.Close )
            {
                if( m_QuestMenuState == E_MENU_DIALOG_STATE.Open )
                {
                    m_QuestMenuState = E_MENU_DIALOG_STATE.Stay;
                }
                else
                {
                    m_QuestMenuState = E_MENU_DIALOG_STATE.Deactive;
                    QuestMenu.SetActive( false );
                }
            }
        }

        // Checks the component's enabled flag rather than whether its object is active, so the
        // panel's state is still examined after the object is hidden.
        if( m_QuestInformation.enabled )
        {
            if( m_QuestInformation.animation.isPlaying )
            {
                switch( m_QuestInfoState )
                {
                case E_MENU_DIALOG_STATE.Deactive:
                    m_QuestInfoState = E_MENU_DIALOG_STATE.Open;
                    break;

                case E_MENU_DIALOG_STATE.Stay:
                    m_QuestInfoState = E_MENU_DIALOG_STATE.Close;
                    break;
                }
            }
            else if( m_QuestInfoState == E_MENU_DIALOG_STATE.Open ||
                     m_QuestInfoState == E_MENU_DIALOG_STATE.Close )
            {
                if( m_QuestInfoState == E_MENU_DIALOG_STATE.Open )
                {
                    m_QuestInfoState = E_MENU_DIALOG_STATE.Stay;
                }
                else
                {
                    m_QuestInfoState = E_MENU_DIALOG_STATE.Deactive;
                    m_QuestInformation.gameObject.SetActive( false );
                }
            }
        }

        // The root panel is disabled only while both dialogs are fully closed.
        if( m_QuestInfoState == E_MENU_DIALOG_STATE.Deactive &&
            m_QuestMenuState == E_MENU_DIALOG_STATE.Deactive )
        {
            m_MenuRootPanel.enabled = false;
        }
        else
        {
            m_MenuRootPanel.enabled = true;
        }
    }

    /// <summary>
    /// Pausing disables panel selection and pauses each party unit's and each enemy's animation;
    /// unpausing reverses each step. Enemies without an AnimeControl are skipped.
    /// </summary>
    private void SetPause( bool pause )
    {
        if( pause == true )
        {
            Singleton<SelectPanelManager>.Instance.DisableSelect();

            Party.ForEachUnit( ( Character unit ) =>
                {
                    unit.AnimeControl.PauseAnimation();
                } );

            Singleton<EnemyManager>.Instance.enemyList.ForEach( ( Enemy enemy ) =>
                {
                    if( enemy.AnimeControl != null )
                    {
                        enemy.AnimeControl.PauseAnimation();
                    }
                } );
        }
        else
        {
            Singleton<SelectPanelManager>.Instance.EnableSelect();

            Party.ForEachUnit( ( Character unit ) =>
                {
                    unit.AnimeControl.ReplayAnimation();
                } );

            Singleton<EnemyManager>.Instance.enemyList.ForEach( ( Enemy enemy ) =>
                {
                    if( enemy.AnimeControl != null )
                    {
                        enemy.AnimeControl.ReplayAnimation();
                    }
                } );
        }
    }

    /// <summary>
    /// Dialog phases used by LateUpdate, in the order of one open and close cycle: Deactive, Open,
    /// Stay, Close.
    /// </summary>
    private enum E_MENU_DIALOG_STATE
    {
        Deactive = 0,
        Open = 1,
        Stay = 2,
        Close = 3,
        MAX
    }
}
