/*
 * Runs the in-game debug overlay. It opens on a three-finger touch, hides the scene's cameras
 * behind its own, shows the page set that fits the loaded scene, and carries out menu actions when
 * their buttons are pressed. Wakeup picks the page objects and MenuItem tables, points m_MenuItem
 * at the first page and calls SetObjActive. PushButton first checks whether the pressed object
 * names a menu entry; if so it stores m_Select and prepares the editing panel, and otherwise it
 * applies the press to the entry at m_Select. Many actions only set a static flag or singleton
 * state and then call Sleep, which re-enables the cameras Wakeup turned off.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// デバッグメニュー
/// </summary>
public partial class DebugMenu : Singleton<DebugMenu>
{
  /// <summary>
  /// MenuItem array of the page on show. PushButton and SetObjActive index it with m_Select. It
  /// stays null until Wakeup assigns it.
  /// </summary>
  private DebugMenuDefine.MenuItem[] m_MenuItem;
  
#region PUBLIC変数

  //ボタンの切り替え
  public UIRoot       m_UIRoot;
  /// <summary>
  /// SetObjActive shows only one of these four group objects at a time, chosen by the Group of the
  /// selected item.
  /// </summary>
  public GameObject    m_GroupEditString;  //文字列編集
  public GameObject    m_GroupEditNum;     //数値編集
  public GameObject    m_GroupButton2;     //左右ボタン
  public GameObject    m_GroupOnOff;       //メニューでONOFFするもの（初期はOFF）
  /// <summary>
  /// ON and OFF are told apart by scale: UpdateSwitch sets the active one to 80 and the other to
  /// 40.
  /// </summary>
  public Transform     m_ON;    //ONとOFFあり複数あるが２つで一つのグループ
  public Transform     m_OFF;
  public UILabel       m_Label;
                                         
  // 数値編集
  public UILabel       m_EditNum;
  public UILabel       m_EditNumMin;
  public UILabel       m_EditNumMax;
                                         
  // 文字列編集                            
  public UILabel       m_EditString;
  /// <summary>
  /// Captions of the two Button2 buttons, written by UpdateButton2. PushButton reacts to the
  /// objects named "B1" and "B2", whatever captions they show.
  /// </summary>
  public UILabel       m_B1;
  public UILabel       m_B2;
  /// <summary>
  /// Range last given to UpdateEditNum. CheckMinMaxClick copies one of these into m_EditNum when
  /// the EditNumMin or EditNumMax button is pressed.
  /// </summary>
  public int           m_Min;
  public int           m_Max;

  public Camera       m_DebugCamera;
  public GameObject   m_RootObj;

  [SerializeField] private GameObject m_Menu_ServerSelect;

  public UILabel      m_Title;        // uuid
  public UILabel      m_Log;

  /// <summary>
  /// Cameras that Wakeup found enabled and switched off. Sleep re-enables exactly these and drops
  /// the list, so a camera that was already off before Wakeup stays off.
  /// </summary>
  private List<Camera> m_Cameras;

  /// <summary>
  /// True from Wakeup until Sleep. Update uses it to choose between running the menu and watching
  /// for the wake gesture.
  /// </summary>
  private bool        m_MenuEnabled;
  /// <summary>
  /// Index into m_MenuItem of the entry last pressed. Paging does not reset it, so after a page
  /// change it indexes whatever array m_MenuItem holds then.
  /// </summary>
  private int         m_Select;

  //クエストステート表記
  [SerializeField] private UILabel m_LabelQuestState;

  //エタ編集で消す丁度になっているので、inspectorでやってます
  [SerializeField] private FPS_Viewer m_FPS;

  public GameObject   m_CloseButton;

  /// <summary>
  /// Set by the LAST_BATTLE_CHECK ON and OFF presses.
  /// </summary>
  public bool         mb_LastBattle;
  public int          DebugQuestEventFlag;
  public bool         mb_ForceTimeOut;

  //表示中のメニューページ
  private GameObject[] m_ShowMenuPage;
  /// <summary>
  /// Wakeup sets both from the same page set. Paging walks both with m_NowPage, so page objects and
  /// item arrays must line up by index.
  /// </summary>
  private DebugMenuDefine.MenuItem[][] m_ShowMenuItemList;

  public GameObject[] m_MainMenuPage;
  public GameObject[] m_BattleMenuPage;
  public GameObject[] m_YorishiroTreeMenuPage;

  /// <summary>
  /// Zero-based. The label shows it plus one, so index 0 of three pages reads "1/3".
  /// </summary>
  public int          m_NowPage;
  public UILabel      m_NowPageLabel;

  public GUISkin      m_DebugGUISkinOriginal;
  /// <summary>
  /// Runtime copy of m_DebugGUISkinOriginal with fonts scaled in Awake. It is built in code, so it
  /// is hidden from the inspector.
  /// </summary>
  [HideInInspector]
  public GUISkin      m_DebugGUISkin;

  /// <summary>
  /// Static, so these flags keep their values across scene loads and are visible without the
  /// instance. displayInfo also decides in Sleep whether the debug camera stays on.
  /// </summary>
  public static bool displayInfo = false;
  public static bool allQuestUnlock = false;
  public static bool allQuestUnlock2 = false;
  public static bool openSelectAllArea = false;
  public static bool playerInv = false;
  public static bool enemyInv = false;
  public static bool killEnemy = false;
  public static bool UnitMotion = false;
  public static bool m_DebugMenuEnable = false;
  /// <summary>
  /// Toggled by CHANGE_PARTY_NUM between 0 and either 4 or 6.
  /// </summary>
  public static int ms_PartyNum = 0;

  public bool menuEnabled
  {
    get
    {
      return m_MenuEnabled;
    }
  }

#endregion

#region Camera/Wakeup/Sleep

  /// <summary>
  /// Non-debug builds destroy this object. Unity applies Destroy at the end of the frame, so the
  /// rest of Awake still runs.
  /// </summary>
  protected override void Awake()
  {
    base.Awake();

    // RetailではDebugMenuのObjectは削除する
    if( Debug.isDebugBuild == false )
    {
      UnityEngine.Object.Destroy( this.gameObject );
    }

    //debugSKinのfontSizeを取得してそこから計算する。※多分上がらないはず。
    if( m_DebugGUISkinOriginal != null )
    {
      // The skin asset is cloned so that the font changes below apply to this copy and not to the
      // original.
      this.m_DebugGUISkin = (GUISkin)GameObject.Instantiate( m_DebugGUISkinOriginal );

      //SKINのフォントの大きさを決める
      int size = Screen.width / 30;
      // Font size is a thirtieth of the screen width, using integer division: a 1080-pixel-wide
      // screen gives 36, and a 750-pixel one gives 25.
      m_DebugGUISkin.button.fontSize = size;
      m_DebugGUISkin.textArea.fontSize = size;
      m_DebugGUISkin.textField.fontSize = size;
      m_DebugGUISkin.box.fontSize = size;
      m_DebugGUISkin.label.fontSize = size;
      m_DebugGUISkin.toggle.fontSize = size;

      //SKINのスクロールの大きさを決める
      m_DebugGUISkin.verticalScrollbar.fixedWidth = size * 2;
      // Scrollbars get twice the font size, so a 36-point font gives 72-pixel scrollbars.
      m_DebugGUISkin.verticalScrollbarThumb.fixedWidth = size * 2;
      m_DebugGUISkin.horizontalScrollbar.fixedHeight = size * 2;
      m_DebugGUISkin.horizontalScrollbarThumb.fixedHeight = size * 2;
    }
  }

    /// <summary>
    /// allQuestUnlock is forced off at start. The wake gesture is armed, and the object is kept
    /// across scene loads so the menu can open in any scene.
    /// </summary>
    void Start()
    {
        //絶対指定。
        allQuestUnlock = false;

        // From now on three fingers wake the menu.
        m_DebugMenuEnable = true;

        //このメッセージが目印にログ取る
        string build = "Release_EN";
        DontDestroyOnLoad(gameObject);
        // The debug camera and menu root start hidden; Wakeup turns them on.
        m_DebugCamera.enabled = false;
        m_Log.text = string.Empty;
        Logger.Add("R.T.D wake up.");
        Logger.Add("Client API ver 6.0.2");
        Logger.Add(build);
        Logger.Add(System.DateTime.Now.ToString());

        m_RootObj.gameObject.SetActiveRecursively(false);

        //4/3以下の画面の場合UILAbelが飛び出すのでUIRootをいじる
        if (m_UIRoot != null)
        {
            // Ratio of height to width. Screens taller than 3:2 get a taller UIRoot: 1136×640
            // gives a ratio of 1.775 and a manualHeight of 640×1.775 = 1136, while 960×640 (ratio
            // 1.5) is left alone.
            float height2 = (float)Screen.height / (float)Screen.width;
            if (height2 > 1.5f)
            {
                //UI大きくする
                float h = 640.0f * height2;
                m_UIRoot.manualHeight = (int)h;
            }
        }

        //iPhone5だったら位置調査
        if (SystemUtility.is_iPhone5_Display() == true)
        {
            // When SystemUtility reports the display type it checks, the title and close button
            // move to fixed Y positions.
            SystemUtility.SetPos_Y(m_Title.transform, 335.0f);
            SystemUtility.SetPos_Y(m_CloseButton.transform, 320.0f);
        }
    }

  /// <summary>
  /// カメラ
  /// </summary>
    void Update()
    {
        // While the menu is open, each frame calls Proc. Otherwise, once Start has armed the
        // gesture, the frame's touches are checked for the wake gesture.
        if (m_MenuEnabled == true)
        {
            //メインの処理
            Proc();
        }
        else if (m_DebugMenuEnable == true)
        {
            //起動処理
            if (Input.touches == null)
            {
                return;
            }

            // Only touches in the Began phase count. Three fingers must land in the same frame:
            // two held down and a third added later count as one.
            int fingerCount = 0;
            //3本の指が同時に触れたら起動
            for (int i = 0; i < Input.touches.Length; ++i)
            {
                if (Input.touches[i].phase == TouchPhase.Began)
                {
                    ++fingerCount;
                }
            }
            // Exactly three. Four new touches in one frame do not open the menu.
            if (fingerCount == 3)
            {
                Wakeup();
            }
        }
    }

#region ゲームスピード変更

    /// <summary>
  /// ゲームスピード変更
  /// </summary>
  float[] m_GameSpeed = { 0.0f, 0.1f, 0.5f, 1.0f, 2.0f };
  /// <summary>
  /// Index into m_GameSpeed; 3 selects 1.0, normal time. UP wraps from 2.0 to 0.0, which stops
  /// time, and Down wraps from 0.0 back to 2.0.
  /// </summary>
  int m_SpeedId = 3;
  /// <summary>
  /// UP
  /// </summary>
  private void ChangeTimeRate_UP()
  {
    m_SpeedId++;
    if( m_SpeedId >= m_GameSpeed.Length )
    {
      m_SpeedId = 0;
    }
    // The new speed applies to Time.timeScale at once.
    Time.timeScale = m_GameSpeed[ m_SpeedId ];
  }
  
  /// <summary>
  /// Down
  /// </summary>
  private void ChangeTimeRate_Down()
  {
    m_SpeedId--;
    if( m_SpeedId < 0 )
    {
      m_SpeedId = m_GameSpeed.Length-1;
    }
    Time.timeScale = m_GameSpeed[ m_SpeedId ];
  }

#endregion

  /// <summary>
  /// 呼び出し
  /// </summary>
  private void Wakeup()
  {
    // Without a debug camera the method returns before changing anything, so the menu stays
    // closed.
    if( null == m_DebugCamera )
    {
      return;
    }
    {
      // Cameraを無効に
      GameObject[] go = GameObject.FindGameObjectsWithTag( "camera" );
      // Only objects tagged "camera" are searched, and only their enabled cameras are recorded and
      // turned off. The list is rebuilt on every Wakeup.
      if( go != null )
      {
        m_Cameras = new List<Camera>();
        for( int i=0; i<go.Length; ++i )
        {
          // GetComponentInChildren returns one camera per tagged object, searching the object
          // itself and then its children.
          Camera cam = (Camera)go[ i ].GetComponentInChildren( typeof( Camera ) );
          if( null != cam )
          {
            if( cam.enabled == true )
            {
              m_Cameras.Add( cam );
              cam.enabled = false;
            }
          }
        }
      }
    }
    // SolidColor clears the screen behind the menu. Sleep switches this to Depth when the info
    // display stays on.
    m_DebugCamera.enabled =true;
    m_DebugCamera.clearFlags = CameraClearFlags.SolidColor;
    m_RootObj.SetActiveRecursively(true);
    // The page set depends on the scene name. "YorishiroTree" gets its own pages, any scene other
    // than "Main" gets the main pages, and "Main" gets the battle pages. Each branch starts at
    // page 0, shows only that page and hides the other two sets.
    m_MenuEnabled = true;

    //夜刀神の樹だったら
    if (Application.loadedLevelName == "YorishiroTree")
    {
        //夜刀神の樹だったら
        m_NowPage = 0;
        //メインのメニュー
        if (m_MainMenuPage != null)
        {
            for (int i = 0; i < m_MainMenuPage.Length; i++)
            {
                m_MainMenuPage[i].SetActive(false);
            }
        }


        //バトルのメニュー
        if (m_BattleMenuPage != null)
        {
            for (int i = 0; i < m_BattleMenuPage.Length; i++)
            {
                m_BattleMenuPage[i].SetActive(false);
            }
        }


        //夜刀神のメニュー
        if (m_YorishiroTreeMenuPage != null)
        {
            for (int i = 0; i < m_YorishiroTreeMenuPage.Length; i++)
            {
                if (i == m_NowPage)
                {
                    m_YorishiroTreeMenuPage[i].SetActive(true);
                }
                else
                {
                    m_YorishiroTreeMenuPage[i].SetActive(false);
                }
            }
            // These assignments sit inside the null check. If this set has no page objects, the
            // previous Wakeup's pages and items stay in place.
            m_ShowMenuPage = m_YorishiroTreeMenuPage;
            m_ShowMenuItemList = m_YorishiroTreeMenuItemList;

            // The bound check keeps an item list shorter than the page array from being read past
            // its end; m_MenuItem then keeps its earlier array.
            if (m_NowPage < m_ShowMenuItemList.Length)
            {
                m_MenuItem = m_ShowMenuItemList[m_NowPage];
            }
        }

        //サーバー切り替えメニュー
        m_Menu_ServerSelect.SetActive(false);
    }
    else if (Application.loadedLevelName != "Main")
    {
      // Mainシーン以外なら初期値はメインメニュー
      m_NowPage = 0;
      //メインのメニュー
      if (m_MainMenuPage != null)
      {
          for (int i = 0; i < m_MainMenuPage.Length; i++)
          {
              if (i == m_NowPage)
              {
                  m_MainMenuPage[i].SetActive(true);
              }
              else
              {
                  m_MainMenuPage[i].SetActive(false);
              }
          }
          m_ShowMenuPage = m_MainMenuPage;
          m_ShowMenuItemList = m_MainMenuItemList;

          if (m_NowPage < m_ShowMenuItemList.Length)
          {
              m_MenuItem = m_ShowMenuItemList[m_NowPage];
          }
      }


      //バトルのメニュー
      if (m_BattleMenuPage != null)
      {
          for (int i = 0; i < m_BattleMenuPage.Length; i++)
          {
              m_BattleMenuPage[i].SetActive(false);
          }
      }


      //夜刀神のメニュー
      if (m_YorishiroTreeMenuPage != null)
      {
          for (int i = 0; i < m_YorishiroTreeMenuPage.Length; i++)
          {

              m_YorishiroTreeMenuPage[i].SetActive(false);
          }
      }

        //サーバー切り替えメニュー
        m_Menu_ServerSelect.SetActive(false);
    }
    else
    {
      // Mainシーンならバトルメニュー
      m_NowPage = 0;
      //メインのメニュー
      if (m_MainMenuPage != null)
      {
          for (int i = 0; i < m_MainMenuPage.Length; i++)
          {

              m_MainMenuPage[i].SetActive(false);

          }
      }


        //バトルのメニュー
        if (m_BattleMenuPage != null)
        {
            for (int i = 0; i < m_BattleMenuPage.Length; i++)
            {
                if (i == m_NowPage)
                {
                    m_BattleMenuPage[i].SetActive(true);
                }
                else
                {
                    m_BattleMenuPage[i].SetActive(false);
                }
            }
            m_ShowMenuPage = m_BattleMenuPage;
            m_ShowMenuItemList = m_BattleMenuItemList;

            if (m_NowPage < m_ShowMenuItemList.Length)
            {
                m_MenuItem = m_ShowMenuItemList[m_NowPage];
            }
        }


        //夜刀神のメニュー
        if (m_YorishiroTreeMenuPage != null)
        {
            for (int i = 0; i < m_YorishiroTreeMenuPage.Length; i++)
            {

                m_YorishiroTreeMenuPage[i].SetActive(false);
            }
        }

        //サーバー切り替えメニュー
        m_Menu_ServerSelect.SetActive(false);


        //ポーズ
        if (Singleton<SelectPanelManager>.Instance != null)
        {
            // Panel selection is paused while the menu is open in Main. Sleep resumes it under the
            // same scene check.
            Singleton<SelectPanelManager>.Instance.DisableSelect();
        }
    }

    //ページ数ラベル
    m_NowPageLabel.text = (m_NowPage + 1).ToString() + "/" + m_ShowMenuPage.Length;

    // The page label set just above reads, for example, "1/3". The title shows the stored UUID,
    // and SetObjActive then shows the editing panel for the entry at m_Select.
    m_Title.text = SaveDataManager.m_UUID;
    //ここでメニューページのアクティブ、非アクティブ
    SetObjActive();    
  }

  /// <summary>
  /// 呼び出し
  /// </summary>
  private void Sleep()
  {
    // With displayInfo on, the debug camera stays enabled but clears only depth, so it keeps
    // drawing over the game. Otherwise it is switched off.
    if( false == displayInfo )
    {
      m_DebugCamera.enabled = false;
    }
    else
    {
      m_DebugCamera.clearFlags = CameraClearFlags.Depth;
    }

    m_RootObj.SetActiveRecursively(false);
    m_MenuEnabled = false;
    
    // Null when Sleep runs without a matching Wakeup, for example a second Sleep in a row.
    if( null != m_Cameras )
    {
      for( int i=0;i<m_Cameras.Count;++i )
      {
        m_Cameras[ i ].enabled = true;
      }
    }
    m_Cameras = null;

    // セレクトパネルを有効化
    if( Application.loadedLevelName == "Main" )
    {
      // Mirrors Wakeup, which paused panel selection only in the Main scene.
      if( Singleton<SelectPanelManager>.Instance != null )
      {
          Singleton<SelectPanelManager>.Instance.EnableSelect();
      }
    }
  }


#endregion

#region ボタン押下処理
  /// <summary>
  /// 処理
  /// </summary>
  private void Proc()
  {

  }


  /// <summary>
  /// onPress
  /// </summary>
  /// <param name="go">押されたもの</param>
  public void PushButton( GameObject go )
  {
    // Single handler for every button. "Exit" closes the menu, a name found in m_MenuItem selects
    // that entry, and any other name is an action button applied to the entry at m_Select. The
    // label is looked up by type name and is used only for the caption.
    UILabel label = (UILabel)go.GetComponent( "UILabel" );

    //終了だったらメニューを閉じる
    if( go.name == "Exit" )
    {
      //システムの画面の終了をおした
      Sleep();
      return;
    }

    //押したのがメニュー項目だったら子に移行
    for( int i = 0; i < m_MenuItem.Length; i++ )
    {
      // The first entry whose buttonName matches wins.
      if( go.name == m_MenuItem[i].buttonName )
      {
        // Stored before SetObjActive, because SetObjActive reads the group at this index.
        m_Select = i;

        //ラベルが何を表しているか
        if ( null == label )
        {
          m_Label.text = "???";
        }
        else
        {
          m_Label.text = label.text;
        }

        //子に移行
        SetObjActive();
      
        //SE
        if(Singleton<SoundManager>.Instance != null)
        {
            Singleton<SoundManager>.Instance.PlaySE(SoundManager.SEID.SEIDPanelSelect);
        }


        // Prepares the panel for the newly selected entry. ShufflePanel, CHANGE_SP_PANEL_ALL and
        // LIMIT_POINT_MAX act right away and close the menu instead.
        switch (m_MenuItem[m_Select].dmode)
        {
            case DebugMenuDefine.Dmode.Info:
                //ステータスをUpdate
                UpdateSwitch(displayInfo);
                break;

            case DebugMenuDefine.Dmode.Stamina:
                UpdateButton2("OK", "CANCEL");
                break;

            case DebugMenuDefine.Dmode.DeleteAssetBundle:
                UpdateButton2("OK", "CANCEL");
                break;

            case DebugMenuDefine.Dmode.Library:
                UpdateSwitch(MMEtcUnitLibrary.m_Force);
                break;

            case DebugMenuDefine.Dmode.AllQuestUnlock:
                UpdateSwitch(allQuestUnlock);
                break;

            case DebugMenuDefine.Dmode.PlayerInv:
                UpdateSwitch(playerInv);
                break;

            case DebugMenuDefine.Dmode.Recover:
                UpdateButton2("OK", "CANCEL");
                break;

            case DebugMenuDefine.Dmode.EnemyInv:
                UpdateSwitch(enemyInv);
                break;

            case DebugMenuDefine.Dmode.KillEnemy:
                UpdateSwitch(killEnemy);
                break;

            case DebugMenuDefine.Dmode.QuestClear:
                UpdateButton2("OK", "CANCEL");
                break;

            case DebugMenuDefine.Dmode.QuestFailed:
                UpdateButton2("OK", "CANCEL");
                break;

            case DebugMenuDefine.Dmode.ShufflePanel:
                //パネルを入れ替え
                Singleton<SelectPanelManager>.Instance.RandomChangePanel(1);
                //メニューを閉じる
                Sleep();
                break;

            case DebugMenuDefine.Dmode.SoulNum:
                // The soul editor starts at the current party value with a range of 1 to 99.
                int soul = Party.Soul;
                UpdateEditNum(soul, 1, 99);
                break;

            case DebugMenuDefine.Dmode.DeleteSaveData:
                UpdateButton2("OK", "CANCEL");
                break;

            case DebugMenuDefine.Dmode.DeleteKeyChain:
                UpdateButton2("OK", "CANCEL");
                break;

            case DebugMenuDefine.Dmode.FpsSwitchng:
                UpdateButton2("OK", "CANCEL");
                break;

            case DebugMenuDefine.Dmode.SERVER_SELECT:
                UpdateButton2("OK", "CANCEL");
                break;

            case DebugMenuDefine.Dmode.SERVER_109:
                UpdateButton2("OK", "CANCEL");
                break;

            case DebugMenuDefine.Dmode.SERVER_115:
                UpdateButton2("OK", "CANCEL");
                break;

            case DebugMenuDefine.Dmode.SERVER_116:
                UpdateButton2("OK", "CANCEL");
                break;

            case DebugMenuDefine.Dmode.SERVER_Staging:
                UpdateButton2("OK", "CANCEL");
                break;


            case DebugMenuDefine.Dmode.GO_TO_BOSS:
                UpdateButton2("OK", "CANCEL");
                break;

            case DebugMenuDefine.Dmode.STATUS_UI_FULL:
                UpdateButton2("OK", "CANCEL");
                break;

            case DebugMenuDefine.Dmode.CHANGE_GAME_SPEED:
                UpdateButton2("UP", "DOWN");
                break;

            case DebugMenuDefine.Dmode.CHANGE_PARTY_NUM:
                // CHANGE_PARTY_NUM labels its buttons with the two party sizes it toggles.
                UpdateButton2("4", "6");
                break;

            case DebugMenuDefine.Dmode.GOOGLE_PLUS_SIGNOUT:
                UpdateButton2("OK", "CANCEL");
                break;

            case DebugMenuDefine.Dmode.RESET_ACHIEVEMENT:
                UpdateEditString("Reset User Name", 0);
                break;

            case DebugMenuDefine.Dmode.RESET_LEADERBOARD:
                UpdateEditString("Reset User Name", 0);
                break;
            case DebugMenuDefine.Dmode.CHANGE_SP_PANEL_ALL:
                //スペシャルパネル変更
                if (Singleton<SelectPanelManager>.Instance != null)
                {
                    Singleton<SelectPanelManager>.Instance.ChangeSpPanel_ALL();
                }
                //メニューを閉じる
                Sleep();
                break;
            case DebugMenuDefine.Dmode.UNIT_MOTION_DIALOG:
                UpdateSwitch(UnitMotion);
                break;

            case DebugMenuDefine.Dmode.DEBUG_TALK_SYSTEM:
                // The talk editor starts at id 0 with a range of 0 to 99999.
                UpdateEditNum(0, 0, 99999);
                break;

            case DebugMenuDefine.Dmode.LAST_QUEST_CHECK:
                break;

            case DebugMenuDefine.Dmode.LIMIT_POINT_MAX:
                //編成中のキャラの限界突破を最大にする
                Party.ForEachUnit( delegate( Character unit )
                {
                    // The delegate runs once for each unit the party enumerates.
                    unit.CharaData.SetLimitPointMax();
                } );

                Sleep();
                break;

            case DebugMenuDefine.Dmode.RESTLESSNESS_CHECK:
                break;

            case DebugMenuDefine.Dmode.EditYoriTreeTime:
                break;
            case DebugMenuDefine.Dmode.YorishiroLibrary:
                {
                    //ステータスをUpdate
                    UpdateSwitch(UIYTLibraryUnit.m_DebugForcing);
                }
                break;


        }//switch~

        // Returning here stops a selecting press from also being handled as an action by the
        // second switch.
        return;
      }
    }

      //SE
      if(Singleton<SoundManager>.Instance != null)
      {
          // Only action presses reach this point: the Exit press and selecting presses have
          // already returned.
          Singleton<SoundManager>.Instance.PlaySE(SoundManager.SEID.SEIDButtonOK);
      }


      // Acts on the entry chosen earlier, keyed by the pressed object's name. A name the case does
      // not test, such as "B2" or "OFF", usually leaves state unchanged.
      switch (m_MenuItem[m_Select].dmode)
      {
          case DebugMenuDefine.Dmode.Info:
              //ステータスをUpdate
              bool set = false;
              // Any name other than "ON" counts as off.
              if (go.name == "ON")
              {
                  set = true;
              }
              displayInfo = set;
              UpdateSwitch(set);

              break;

          case DebugMenuDefine.Dmode.Stamina:

              if (go.name == "MIN")
              {
                  // "MIN" empties action points. "MAX" fills them to the player's current maximum.
                  ClientData.m_ComPlayerData.action_point = 0;
              }
              else if (go.name == "MAX")
              {
                  //マックスはMAXアクションポイントから
                  ClientData.m_ComPlayerData.action_point = ClientData.m_ComPlayerData.max_action_point;
              }

              break;

          case DebugMenuDefine.Dmode.DeleteAssetBundle:

              if (go.name == "B1")
              {
                  // Only "B1" clears the bundles. The other button does nothing and the menu stays
                  // open.
                  AssetBundleLoader.ClearBundle();
              }
              break;

          case DebugMenuDefine.Dmode.Library:
              {
                  //ステータスをUpdate
                  bool set7 = false;
                  if (go.name == "ON")
                  {
                      set7 = true;
                  }
                  MMEtcUnitLibrary.m_Force = set7;
                  UpdateSwitch(set7);
              }
              break;


         case DebugMenuDefine.Dmode.AllQuestUnlock:
              //ステータスをUpdate
              bool set2 = false;
              if (go.name == "ON")
              {
                  set2 = true;
              }
              allQuestUnlock = set2;
              UpdateSwitch(set2);
              if (set2)
              {
                  // Turning the unlock on refreshes quest activity, rebuilds the world and field
                  // maps and switches to the unit menu. Turning it off only stores the flag.
                  UtilQuest.QuestActiveCheckUpdate(true);
                  UIWorldMap.Setup(0u, null, false);
                  UIFieldMap.Setup(0u, null, null, false);

                  //ユニットメニューに切り替える
                  if (MainMenu.Instance != null)
                  {
                      MainMenu.Instance.ChangeMenu(UIMainMenu.MENU_MODE.UNIT_MENU, true);
                  }
              }
              break;

          case DebugMenuDefine.Dmode.PlayerInv:
              //ステータスをUpdate
              bool set3 = false;
              if (go.name == "ON")
              {
                  set3 = true;
                  // ON closes the menu before the flag is stored. OFF keeps the menu open and just
                  // updates the switch.
                  Sleep();
              }
              playerInv = set3;
              UpdateSwitch(set3);

              break;


         case DebugMenuDefine.Dmode.Recover:

              if (go.name == "B1")
              {
                  // Heals by the party's full maximum life.
                  Party.HealLifeSkill(Party.MaxLife, true);
                  this.Sleep();
              }
              break;

          case DebugMenuDefine.Dmode.EnemyInv:
              //ステータスをUpdate
              bool set4 = false;
              if (go.name == "ON")
              {
                  set4 = true;
                  Sleep();
              }
              enemyInv = set4;
              UpdateSwitch(set4);
              break;

          case DebugMenuDefine.Dmode.KillEnemy:
              //ステータスをUpdate
              bool set5 = false;
              if (go.name == "ON")
              {
                  set5 = true;
                  Sleep();
              }
              killEnemy = set5;
              UpdateSwitch(set5);
              break;

          case DebugMenuDefine.Dmode.QuestClear:
              if (go.name == "B1")
              {
                  //クリアパネルを表示させる
                  AppSingleton<GameStatusManager.StatusManager>.Instance.CurrentGameState = GameStatusManager.GameState.GameStateGameClear;

                  // The game-state change comes first; the menu then closes over the clear screen.
                  Sleep();
              }
              break;

          case DebugMenuDefine.Dmode.QuestFailed:
              if (go.name == "B1")
              {
                  //リタイアさせる
                  AppSingleton<GameStatusManager.StatusManager>.Instance.CurrentGameState = GameStatusManager.GameState.GameStateRetire;

                  Sleep();
              }
              break;


          case DebugMenuDefine.Dmode.SoulNum:
              if (CheckMinMaxClick(go.name) == false)
              {
                  if (go.name == "SET")
                  {
                      // Convert.ToInt32 throws FormatException for empty or non-numeric text and
                      // OverflowException outside the int range.
                      int soul = Convert.ToInt32(m_EditNum.text);
                      Party.Soul = soul;
                      Sleep();
                  }
              }

              break;


          case DebugMenuDefine.Dmode.DeleteSaveData:
              if (go.name == "B1")
              {
                  SaveDataManager.Delete();
              }
              break;

          case DebugMenuDefine.Dmode.DeleteKeyChain:
              if (go.name == "ON")
              {
                  //端末に保存されているものを削除
                  Singleton<AndroidDeviceInfo>.Instance.DeleteSaveFile();
              }

              break;

          case DebugMenuDefine.Dmode.FpsSwitchng:

              if (m_FPS != null)
              {
                  //ステータスをUpdate
                  if (go.name == "ON")
                  {
                      m_FPS.ChangeActive(true);
                  }
                  else if (go.name == "OFF")
                  {
                      m_FPS.ChangeActive(false);
                  }

              }
              else
              {
                  Debug.LogWarning(">FPS_Viewer is null.");
              }
              break;

          case DebugMenuDefine.Dmode.SERVER_SELECT:

              if (go.name == "ON")
              {
                  // Hides the current page, shows the server-select object and swaps m_MenuItem to
                  // m_ServerChangeMenu, so the next label press selects a server.
                  m_ShowMenuPage[m_NowPage].SetActive(false);

                  m_Menu_ServerSelect.SetActiveRecursively(true);

                  m_MenuItem = m_ServerChangeMenu;
              }

              break;

          case DebugMenuDefine.Dmode.SERVER_109:

              if (go.name == "ON")
              {
                  // Order matters: the old identity is cleared first, then the new server is
                  // saved, the menu closes and the title scene loads under the new settings.
                  DeleteUserInfo();

                  string base_url_109 = "http://203.0.113.109/rtd/";
                  string game_data_url_109 = base_url_109 + "6.0.2/com_text8.json";
                  string api_url_109 = base_url_109 + "6.0.2/api/";
                  string detabase_url_109 = base_url_109 + "6.0.2/api/";
                  // Game-data and api URLs are built by appending fixed paths to the base. The api
                  // URL is passed twice.
                  SaveServerInfo("Intra109", game_data_url_109, api_url_109, detabase_url_109);

                  this.Sleep();

                  SceneManager.ChangeScene(GlobalDefines.SCENE_INDEX.TITLE, false);
              }
              break;

          case DebugMenuDefine.Dmode.SERVER_115:

              if (go.name == "ON")
              {
                  DeleteUserInfo();

                  string base_url_115 = "http://203.0.113.115/rtd/";
                  string game_data_url_115 = base_url_115 + "6.0.2/com_text8.json";
                  string api_url_115 = base_url_115 + "6.0.2/api/";
                  string detabase_url_115 = base_url_115 + "6.0.2/api/";
                  SaveServerInfo("Intra115", game_data_url_115, api_url_115, detabase_url_115);

                  this.Sleep();

                  SceneManager.ChangeScene(GlobalDefines.SCENE_INDEX.TITLE, false);
              }
              break;

          case DebugMenuDefine.Dmode.SERVER_116:
              if (go.name == "ON")
              {
                  DeleteUserInfo();

                  string base_url_116 = "http://203.0.113.116/rtd/";
                  string game_data_url_116 = base_url_116 + "6.0.2/com_text8.json";
                  string api_url_116 = base_url_116 + "6.0.2/api/";
                  string detabase_url_116 = base_url_116 + "6.0.2/api/"; 
                  SaveServerInfo("Intra116", game_data_url_116, api_url_116, detabase_url_116);

                  this.Sleep();

                  SceneManager.ChangeScene(GlobalDefines.SCENE_INDEX.TITLE, false);
              }
              break;

          case DebugMenuDefine.Dmode.SERVER_Staging:
              if (go.name == "ON")
              {
                  DeleteUserInfo();

                  string base_url_staging = "https://staging.example/rtd/";
                  string game_data_url_staging = base_url_staging + "6.0.2/com_text8.json";
                  string api_url_staging = base_url_staging + "6.0.2/api/";
                  string detabase_url_staging = base_url_staging + "6.0.2/api/";
                  SaveServerInfo("Staging", game_data_url_staging, api_url_staging, detabase_url_staging);

                  this.Sleep();

                  SceneManager.ChangeScene(GlobalDefines.SCENE_INDEX.TITLE, false);
              }
              break;


          case DebugMenuDefine.Dmode.GO_TO_BOSS:
              if (go.name == "ON")
              {
                  if (Singleton<LevelCellManager>.Instance != null)
                  {
                      // Moves to column 0, row LevelSizeY − 11: with LevelSizeY 40 the row is 29.
                      // Without a LevelCellManager the menu just closes.
                      Singleton<LevelCellManager>.Instance.SetCurrentLevelCell(0, Singleton<LevelCellManager>.Instance.LevelSizeY - 11);
                  }

                  Sleep();
              }
              break;

          case DebugMenuDefine.Dmode.STATUS_UI_FULL:
              if (go.name == "ON")
              {
                  //ステータスUI
                  Singleton<UIStatusManager>.Instance.SetUIEnable(true);
                  // ON turns on every player icon and every enemy icon. REFLECT is set for the
                  // enemy side only.
                  Singleton<UIStatusManager>.Instance.SetPlayerStatusUI(UIStatusManager.StatusIcons.ATTACK_UP, true);
                  Singleton<UIStatusManager>.Instance.SetPlayerStatusUI(UIStatusManager.StatusIcons.ATTACK_DOWN, true);
                  Singleton<UIStatusManager>.Instance.SetPlayerStatusUI(UIStatusManager.StatusIcons.DEFENSE_UP, true);
                  Singleton<UIStatusManager>.Instance.SetPlayerStatusUI(UIStatusManager.StatusIcons.DEFENSE_DOWN, true);
                  Singleton<UIStatusManager>.Instance.SetPlayerStatusUI(UIStatusManager.StatusIcons.HEAL_UP, true);
                  Singleton<UIStatusManager>.Instance.SetPlayerStatusUI(UIStatusManager.StatusIcons.HEAL_DOWN, true);
                  Singleton<UIStatusManager>.Instance.SetEnemyStatusUI(UIStatusManager.StatusIcons.ATTACK_UP, true);
                  Singleton<UIStatusManager>.Instance.SetEnemyStatusUI(UIStatusManager.StatusIcons.ATTACK_DOWN, true);
                  Singleton<UIStatusManager>.Instance.SetEnemyStatusUI(UIStatusManager.StatusIcons.DEFENSE_UP, true);
                  Singleton<UIStatusManager>.Instance.SetEnemyStatusUI(UIStatusManager.StatusIcons.DEFENSE_DOWN, true);
                  Singleton<UIStatusManager>.Instance.SetEnemyStatusUI(UIStatusManager.StatusIcons.HEAL_UP, true);
                  Singleton<UIStatusManager>.Instance.SetEnemyStatusUI(UIStatusManager.StatusIcons.HEAL_DOWN, true);
                  Singleton<UIStatusManager>.Instance.SetEnemyStatusUI(UIStatusManager.StatusIcons.REFLECT, true);

              }
              else if (go.name == "OFF")
              {
                  // OFF resets the status UI, then re-enables it with both checks set only while a
                  // target enemy exists.
                  Singleton<UIStatusManager>.Instance.InitUI();
                  if (Singleton<BattleManager>.Instance.targetEnemy != null)
                  {
                      Singleton<UIStatusManager>.Instance.SetUIEnable(true);
                      Singleton<UIStatusManager>.Instance.CheckPlayerUI = true;
                      Singleton<UIStatusManager>.Instance.CheckEnemyUI = true;
                  }
              }
              // Closes the menu after either press.
              Sleep();
              break;

          case DebugMenuDefine.Dmode.DEBUG_BATTEL:
              //未実装
              break;

          case DebugMenuDefine.Dmode.CHANGE_GAME_SPEED:
              if (go.name == "B1")
              {
                  // "B1" steps up and "B2" steps down, then the menu closes. From 1.0, UP gives
                  // 2.0 and a second UP gives 0.0.
                  ChangeTimeRate_UP();
              }
              else if (go.name == "B2")
              {
                  ChangeTimeRate_Down();
              }

              Sleep();

              break;

          case DebugMenuDefine.Dmode.CHANGE_PARTY_NUM:

              if (go.name == "B1")
              {
                  //編成人数を切り替える

                  if (ms_PartyNum == 4)
                  {
                      // Each button toggles its own size against 0. With 4 set, B1 gives 0 and B2
                      // gives 6; with 6 set, B1 gives 4.
                      ms_PartyNum = 0;
                  }
                  else
                  {
                      ms_PartyNum = 4;
                  }
              }
              else if (go.name == "B2")
              {
                  if (ms_PartyNum == 6)
                  {
                      ms_PartyNum = 0;
                  }
                  else
                  {
                      ms_PartyNum = 6;
                  }
              }

              Sleep();
              break;

          case DebugMenuDefine.Dmode.GOOGLE_PLUS_SIGNOUT:
              if (go.name == "ON")
              {
                  Sleep();
              }
              break;

          case DebugMenuDefine.Dmode.RESET_ACHIEVEMENT:

              if (go.name == "SET")
              {
                  Sleep();
              }
              break;

          case DebugMenuDefine.Dmode.RESET_LEADERBOARD:

              if (go.name == "SET")
              {
                  Sleep();
              }
              break;

          case DebugMenuDefine.Dmode.UNIT_MOTION_DIALOG:
              {
                  //ステータスをUpdate
                  bool set6 = false;
                  if (go.name == "ON")
                  {
                      set6 = true;
                      Sleep();
                  }
                  UnitMotion = set6;
                  UpdateSwitch(set6);
              }
              break;

          case DebugMenuDefine.Dmode.DEBUG_TALK_SYSTEM:
              if (CheckMinMaxClick(go.name) == false)
              {
                  if (go.name == "SET")
                  {
                      // Convert.ToUInt32 also throws OverflowException for negative text.
                      UInt32 talkId = Convert.ToUInt32(m_EditNum.text);
                      UITalkManager talkMan = Singleton<UITalkManager>.Instance;
                      if (null != talkMan)
                      {
                          talkMan.Play(talkId, true);
                      }
                      // The menu closes whether or not a talk manager exists.
                      Sleep();
                  }
              }
              break;

          case DebugMenuDefine.Dmode.LAST_QUEST_CHECK:
              //未実装
              break;

          case DebugMenuDefine.Dmode.STAR_DUST_SAMPLE:
              //星屑演出のサンプルを表示
              if (Singleton<CutInDirector>.Instance != null)
              {
                  Singleton<CutInDirector>.Instance.SamplePlay();
                  // Closes only when the cut-in director exists; otherwise the menu stays open.
                  Sleep();
              }
              break;

          case DebugMenuDefine.Dmode.LAST_BATTLE_CHECK:
              // Both presses are ignored when no MainMenu instance exists.
              if (MainMenu.Instance != null)
              {
                  if (go.name == "ON")
                  {
                      mb_LastBattle = true;
                      Sleep();
                  }
                  else if (go.name == "OFF")
                  {
                      mb_LastBattle = false;
                      Sleep();
                  }
              }
              break;

          case DebugMenuDefine.Dmode.RESTLESSNESS_CHECK:
              //未実装
              break;


          case DebugMenuDefine.Dmode.DELETE_EVENTAREABANNER:

              if (go.name == "ON")
              {
                  if (Singleton<EventAreaBannerManager>.Instance != null)
                  {
                      //バナー情報を消去
                      Singleton<EventAreaBannerManager>.Instance.DeleteAllBannerFiles();
                      
                  }
              }
              break;

          case DebugMenuDefine.Dmode.FIRSTTIME_FORCE_TIMEOUT:
              break;

          case DebugMenuDefine.Dmode.DELETE_GACHABANNER:

              if ( go.name == "ON" )
              {
                  if ( Singleton<GachaBannerManager>.Instance != null )
                  {
                      //バナー情報を消去
                      Singleton<GachaBannerManager>.Instance.DeleteAllBannerFiles();
                  }
              }
              break;

          case DebugMenuDefine.Dmode.SELECT_QUEST_AREA:

              if (go.name == "ON")
              {
                  Sleep();
              }

              break;

          case DebugMenuDefine.Dmode.SHOW_DVG_PANEL_BACK:
              {
                  //ステータスをUpdate
                  EnemySymbolDvGPanel[] findDvGpanel = GameObject.FindObjectsOfType<EnemySymbolDvGPanel>();

                  // FindObjectsOfType returns only active panels. ON turns them face down, and any
                  // other name turns them face up.
                  if (go.name == "ON")
                  {
                      //裏向きへ
                      foreach (EnemySymbolDvGPanel enemyPanel in findDvGpanel)
                      {
                          enemyPanel.ShowReverse();
                      }
                  }
                  else
                  {
                      //顔へ
                      foreach (EnemySymbolDvGPanel enemyPanel in findDvGpanel)
                      {
                          enemyPanel.ShowFace();
                      }
                  }
                  Sleep();
              }
              break;

          case DebugMenuDefine.Dmode.SHOW_ASSETBUNDLE_INFO:

              break;

          case DebugMenuDefine.Dmode.SHOW_DEBUG_LOGGER:

              break;

          case DebugMenuDefine.Dmode.EditYoriTreeTime:

              break;

          case DebugMenuDefine.Dmode.CHANGE_DLC_SERVER:

              break;
          case DebugMenuDefine.Dmode.YorishiroLibrary:
              {
                  //ステータスをUpdate
                  bool set8 = false;
                  if (go.name == "ON")
                  {
                      set8 = true;
                  }
                  // Same switch pattern as Library, but the value is stored on UIYTLibraryUnit.
                  UIYTLibraryUnit.m_DebugForcing = set8;
                  UpdateSwitch(set8);
              }
              break;

      }//switch~end

  }

  /// <summary>
  /// 次のページボタンを押した時の処理
  /// </summary>
  /// <param name="go"></param>
  public void PushButtonNextPage(GameObject go)
  {
      //元のページ
      int oldPage = m_NowPage;

      //ページが1ページだけだったら戻る
      if (m_ShowMenuPage.Length == 1)
      {
          // A single page has nowhere to go, so m_NowPage and the label stay as they are.
          return;
      }

      //ページカウント
      m_NowPage++;

      //合計ページを超えていたらもどる
      if (m_NowPage >= m_ShowMenuPage.Length)
      {
          // Wraps around: with three pages, index 2 goes to 0.
          m_NowPage = 0;
      }

      //メインのメニュー
      for (int i = 0; i < m_ShowMenuPage.Length; i++)
      {
          // The new page is shown and the old one hidden in the same loop. The early return
          // guarantees the two indexes differ.
          if (i == m_NowPage)
          {
              m_ShowMenuPage[i].SetActive(true);
          }
          if (i == oldPage)
          {
              m_ShowMenuPage[i].SetActive(false);
          }
      }

      //メニューページの更新
      if (m_NowPage < m_ShowMenuItemList.Length)
      {
          // m_Select is not changed, so an action press after paging indexes the new array.
          m_MenuItem = m_ShowMenuItemList[m_NowPage];
      }

      //ページ数ラベル
      m_NowPageLabel.text = (m_NowPage + 1).ToString() + "/" + m_ShowMenuPage.Length;
    
  }
  /// <summary>
  /// 戻るページボタンを押した時の処理
  /// </summary>
  /// <param name="go"></param>
  public void PushButtonBackPage(GameObject go)
  {
      //元のページ
      int oldPage = m_NowPage;

      //ページが1ページだけだったら戻る
      if (m_ShowMenuPage.Length == 1)
      {
          // Same guard as in PushButtonNextPage.
          return;
      }

      //ページカウント
      m_NowPage--;

      //最初のページより前なら最後のページへ
      if (m_NowPage < 0)
      {
          //一番多い
          m_NowPage = m_ShowMenuPage.Length - 1;
      }

      //メインのメニュー
      for (int i = 0; i < m_ShowMenuPage.Length; i++)
      {
          // With three pages, stepping back from index 0 wraps to index 2.
          if (i == m_NowPage)
          {
              m_ShowMenuPage[i].SetActive(true);
          }
          if (i == oldPage)
          {
              m_ShowMenuPage[i].SetActive(false);
          }
      }

      //メニューページの更新
      if (m_NowPage < m_ShowMenuItemList.Length)
      {
          m_MenuItem = m_ShowMenuItemList[m_NowPage];
      }

      //ページ数ラベル
      m_NowPageLabel.text = (m_NowPage + 1).ToString() + "/" + m_ShowMenuPage.Length;

    }



#endregion

#region シーン

  public static void ChangeScene()
  {
  }

    #endregion

    #region Min Max

    /// <summary>
    /// Returns true when the press was a MIN or MAX shortcut, so callers skip their SET handling.
    /// After UpdateEditNum(soul, 1, 99), EditNumMax writes "99".
    /// </summary>
    public bool CheckMinMaxClick(string objName)
    {
        //数値編集変更ボタン
        if (objName == "EditNumMin")
        {
            m_EditNum.text = string.Empty + m_Min;
            return true;
        }
        else if (objName == "EditNumMax")
        {
            m_EditNum.text = string.Empty + m_Max;
            return true;
        }
        return false;
    }
    #endregion

    #region On Off 切り替え

    /// <summary>
    /// Changes only the captions. PushButton still keys on the object names "B1" and "B2".
    /// </summary>
    public void UpdateButton2(string b1, string b2)
  {
    m_B1.text = b1;
    m_B2.text = b2;

  }

    /// <summary>
    /// ONかOFF
    /// </summary>
    /// <param name="sw"></param>
    public void UpdateSwitch(bool sw)
  {
    // The selected side is scaled to 80 and the other to 40. Both transforms are set each time.
    if( sw )
    {
      m_ON.localScale = new Vector3(80,80,80);
      m_OFF.localScale = new Vector3(40,40,40);
    }
    else
    {
      m_OFF.localScale = new Vector3(80,80,80);
      m_ON.localScale = new Vector3(40,40,40);
    }

    }
    #endregion
    #region 数値変更

    //現在値、最小値、最大値を指定して  データの大きさを
    public void UpdateEditNum( int num, int min, int max )
  {
    // The range is stored for CheckMinMaxClick and shown as "MIN=1" / "MAX=99" for the soul
    // editor.
    m_Min = min;
    m_Max = max;
    m_EditNum.text = string.Empty+num;
    m_EditNumMin.text = "MIN=" + min;
    m_EditNumMax.text = "MAX=" + max;
  }
#endregion
  #region 文字列変更

  //文字列変更
  public void UpdateEditString( string txt, int len )
  {
    m_EditString.text = txt;
  }  

  #endregion
}
