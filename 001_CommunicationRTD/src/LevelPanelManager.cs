/*
 * Keeps a scrolling window of grid panels over a larger level map, moves that window as the party
 * walks a selected path, and starts the events that happen on each cell the party reaches. Awake
 * builds the panel grid and reads any saved restore state, and Start registers the game-state
 * handlers. Every frame, Update then steps a phase machine: it waits for a selection to start a
 * scroll, eases the center offset toward its destination, calls FinishMoveEvent on arrival and
 * walks the next segment through SetNextWay, and finally re-enables selection or hands off to map
 * gimmicks, battle or game over. Selection (SelectLevelPanel/OnSelected) looks ahead along the
 * chosen path to color the guide arrow and record whether an enemy lies on it. After a restore,
 * the phase machine replays the last saved move once through UpdateRestore.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Linq;
using CommunicationRTD;
using MasterDataRTD;

public class LevelPanelManager : Singleton<LevelPanelManager>
{

    /// <summary>
    /// Row-major window of panels: slot (x, y) sits at index x + y * (PanelX + PanelX_Ex), and grid
    /// x runs toward world -z while grid y runs toward world +x.
    /// </summary>
    public LevelPanel[] Panels;
  /// <summary>
  /// Guide arrows indexed by Panel.WayIndex; the selected arrow is moved to the origin and tinted,
  /// and ResetGuidObject parks all of them away from it.
  /// </summary>
  public GameObject[] GuideShader;

  public BossAppear DeathEventSprite;
  public GameObject LevelOrigin;
  public Material levelPanelGridMaterial;
  private LevelPanelWayManager levelPanelWayManager;

  public float PanelSize = 1.0f;
  /// <summary>
  /// Base window size in cells; CreatePanels centers the grid on these base sizes, so the extra
  /// PanelX_Ex/PanelY_Ex cells stick out past one edge only.
  /// </summary>
  public int PanelX = 8;
  public int PanelY = 8;
  /// <summary>
  /// Window slot that holds the center cell, so the window's first absolute cell is (centerX -
  /// PanelCenterX, centerY - PanelCenterY).
  /// </summary>
  public int PanelCenterX = 4;
  public int PanelCenterY = 4;

  /// <summary>
  /// Copy of the path being walked; SetNextWay reads it step by step and clears it to null once the
  /// path runs out.
  /// </summary>
  private Panel CurrentPanel;

  /// <summary>
  /// Copy of the last selected path plus its start cell (FinalMovePrevX/Y), kept so a restore can
  /// replay the move.
  /// </summary>
  public Panel FinalMovePanel;

  public GameObject PanelObject;

  // 好感度ミッション用セルパネルオブジェ
  public GameObject PanelObject_Alpha;

  [SerializeField]
  private GameObject m_OriginalPanel = null;
  /// <summary>
  /// Half of this is subtracted from the grid's world y when panels are placed.
  /// </summary>
  public float PanelHeight = 0.0f;

  /// <summary>
  /// Extra columns and rows added by CreatePanels for last-boss and field-crash quests.
  /// </summary>
  public int PanelX_Ex = 0;
  public int PanelY_Ex = 0;

  /// <summary>
  /// Phases of one move, stepped by Update only while the game state is Field.
  /// </summary>
  private enum E_MOVE_STATE
  {
    INIT = 0,
    PANEL_SELECT,
    MOVE_START,
    MOVING,
    MOVE_FINISH,
    MAP_EVENT_WAIT,
    MAP_GAME_OVER,

    MAX
  };

  /// <summary>
  /// Absolute cell index at the window center, taken from the floor of centerOffsetCur in
  /// UpdateCenterAndLocalPosition.
  /// </summary>
  private int centerX = 0;
  private int centerY = 0;
  /// <summary>
  /// World offset of the scroll: x = -cellY * PanelSize and z = cellX * PanelSize; Cur is the value
  /// shown now, Dest is the scroll target.
  /// </summary>
  private Vector3 centerOffsetCur = new Vector3(0, 0);
  private Vector3 centerOffsetDest = new Vector3(0, 0);
  /// <summary>
  /// Seconds the scroll takes per cell; reset to ScrollTimeDefault whenever panels are built or a
  /// path is set.
  /// </summary>
  private float ScrollTime = 1.0f;
  public float ScrollTimeDefault = 0.5f;
  /// <summary>
  /// Seconds left in the current scroll; a value above zero means a scroll is running, and
  /// PANEL_SELECT uses that to detect that a selection started a move.
  /// </summary>
  private float scrollTimeRest = 0.0f;

  /// <summary>
  /// Start cell of the last selected move, saved together with FinalMovePanel.
  /// </summary>
  public int FinalMovePrevX = 0;
  public int FinalMovePrevY = 0;
  /// <summary>
  /// Set on the first MOVE_FINISH so the saved move is replayed at most once; EmptySoulEvent also
  /// stays silent while it is false during a restore.
  /// </summary>
  private bool RestoreMoveFinishReq = false;
  /// <summary>
  /// True while a restored move replays; it suppresses step healing and floor attributes, and
  /// SetCurrentLevelCellPanel clears it.
  /// </summary>
  private bool RestoreMoveFinishMove = false;
  /// <summary>
  /// Suppresses step healing together with the flag above; inside this class it is set by
  /// UpdateRestore and cleared only in Awake.
  /// </summary>
  public bool RestoreMoveBossFinishMove = false;

  /// <summary>
  /// Position inside CurrentPanel's way list; SetNextWay reads at this index and then increments
  /// it.
  /// </summary>
  private int CurrentPanelWayIndex = 0;

  /// <summary>
  /// Result of the last OnSelected look-ahead, which also decides whether EmptySoulEvent may
  /// declare a soul death.
  /// </summary>
  private bool CurrentPanelHasEnemy = false;

  // 回避
  public bool BattleEvasionFlag = false;

  // クエストの進行度(1ステップ辺りの数値)
  public int QuestStepCount = 0;
  // 一歩上がった回数
  public int m_Count_StepUp = 0;
  // 一歩下がった回数
  public int m_Count_StepDown = 0;

  [HideInInspector]
  public bool DeathFlg = false;

  [SerializeField]
  private GameObject[] m_MapCliff;  // セルのギミック表示オブジェクト
  [SerializeField]
  private GameObject[] m_MapUnder;  // 海底ギミック表示オブジェクト
  [SerializeField]
  private GameObject[] m_MapExSky;  // ボス戦の空 
  [SerializeField]
  private Vector3[] m_UnderSeaPoss;  // 海底配置設定
  [SerializeField]
  private Vector3[] m_UnderSeaTrans;  // 海底方向設定

  /// <summary>
  /// Becomes true, and stays true, once a TutorialManager instance is found in the INIT phase.
  /// </summary>
  private bool mb_IsTutorial;
  /// <summary>
  /// Reset to zero when a treasure is taken, a field object is reached or a battle starts.
  /// </summary>
  private int HitMoveCount = 0;
  public int hitMoveCount { get { return HitMoveCount; } set { HitMoveCount = value; } }

  [SerializeField]
  private Vector3 m_ExpEveSize;
  [SerializeField]
  public Camera m_CameraMain;
  [SerializeField]
  public Camera m_CameraUI;

  /// <summary>
  /// While true, Update polls the party's skill animations and clears it, re-enabling selection,
  /// once none is playing.
  /// </summary>
  public bool skillLock;

  /// <summary>
  /// Destroys every panel, guide arrow and cliff/undersea object and drops the scene references;
  /// after this call Panels keeps its length but holds only nulls.
  /// </summary>
  public new void UnLoad()
  {
    for (int i = 0; i < Panels.Length; i++)
    {
      Panels[i].UnLoad();
      Destroy(Panels[i].gameObject);
      Panels[i] = null;
    }

		for( int i = 0; i < GuideShader.Length; i++ )
		{
			GameObject.Destroy( GuideShader[i] );
			GuideShader[i] = null;
		}

    if (m_MapCliff != null)
    {
      for (int i = 0; i < m_MapCliff.Length; ++i)
      {
        if (m_MapCliff[i] != null)
        {
          Destroy(m_MapCliff[i]);
          m_MapCliff[i] = null;
        }
      }
      m_MapCliff = null;
    }
    if (m_MapUnder != null)
    {
      for (int i = 0; i < m_MapUnder.Length; ++i)
      {
        if (m_MapUnder[i] != null)
        {
          Destroy(m_MapUnder[i]);
          m_MapUnder[i] = null;
        }
      }
      m_MapUnder = null;
    }

    DeathEventSprite = null;
    LevelOrigin = null;
    levelPanelGridMaterial = null;
    levelPanelWayManager = null;
    CurrentPanel = null;
    FinalMovePanel = null;
    PanelObject = null;
  }

	/// <summary>
	/// Absolute center row; compare it with LevelCellManager coordinates, not with panel slots.
	/// </summary>
	public int GetCenterY()
	{
		return centerY;
	}

	public int GetCenterX()
	{
		return centerX;
	}

  /// <summary>
  /// Resets the offsets to cell (0,0), builds the grid from the template chosen by map type, and
  /// rebuilds the restore fields from save data when a final move was saved.
  /// </summary>
  protected override void Awake()
  {
    base.Awake();
    SetCenterOffset(0, 0);
    SetCenterOffsetDestination(0, 0);

    LevelResources.MapTable.E_MAP_TYPE map_type = LevelResources.GetMapType();
    switch (map_type)
    {
    case LevelResources.MapTable.E_MAP_TYPE.SKY:
      m_OriginalPanel = PanelObject_Alpha;
      break;

    default:
      m_OriginalPanel = PanelObject;
      break;
    }

    CreatePanels();

    levelPanelWayManager = GetComponent<LevelPanelWayManager>();

    RestoreMoveFinishReq = false;
    RestoreMoveFinishMove = false;
    RestoreMoveBossFinishMove = false;

    // Replaces any serialized arrays: two cliff slots, and one undersea slot per configured
    // position, all filled lazily by UpdatePanelCells.
    m_MapCliff = new GameObject[2];
    m_MapUnder = new GameObject[m_UnderSeaPoss.Length];

    // A saved way of -1 means the raw way bitmask was stored; otherwise the saved value is a way
    // index.
    if(SaveDataManager.CheckGameRestoreActive() && SaveDataManager.m_GameRestore.m_FinalMovePanelActive != 0)
    {
      var manager = Singleton<LevelPanelManager>.Instance;
      manager.FinalMovePanel = new Panel();
      if(SaveDataManager.m_GameRestore.m_FinalMovePanelWay == -1)
      {
        manager.FinalMovePanel.Way.WayBit = SaveDataManager.m_GameRestore.m_WayBit;
      }else{
        manager.FinalMovePanel.SetWayIndex(SaveDataManager.m_GameRestore.m_FinalMovePanelWay);
      }
      manager.FinalMovePanel.CharacterClass = (GlobalDefines.PANEL_ACTION_CLASS)SaveDataManager.m_GameRestore.m_FinalMovePanelAtk;
      manager.FinalMovePrevX = SaveDataManager.m_GameRestore.m_FinalMovePrevX;
      manager.FinalMovePrevY = SaveDataManager.m_GameRestore.m_FinalMovePrevY;
      manager.BattleEvasionFlag = SaveDataManager.m_GameRestore.m_Evasion;
      manager.QuestStepCount = SaveDataManager.m_GameRestore.m_QuestStepCount;
      m_Count_StepUp = SaveDataManager.m_GameRestore.m_Count_StepUp;
      m_Count_StepDown = SaveDataManager.m_GameRestore.m_Count_StepDown;
      mb_RestoreStart = true;
    }else
    {
      mb_RestoreStart = false;
    }
  }



  /// <summary>
  /// Resumes after a battle: the party runs again, hidden enemies and treasures reappear, and the
  /// rest of the path is walked; selection opens only when the path is finished.
  /// </summary>
  private void FinishBattleEvent()
  {
    // 毎回設定しておく
    Party.PartyUnit[0].PlayAnimation(MotionAssign.MotionLabel.RUN);
    Singleton<EnemyManager>.Instance.ShowAlive();

    Singleton<TreasureManager>.Instance.ShowAll();

    if (SetNextWay() == false)
    {
      Singleton<SelectPanelManager>.Instance.EnableSelect();

      if(mb_IsTutorial)
      {
        Singleton<TutorialManager>.Instance.FieldEvent_BattleEnd();
      }
    }

  }

  /// <summary>
  /// After a field-object event, continues the remaining path, or opens selection when nothing is
  /// left.
  /// </summary>
  private void FinishFieldObject()
  {
    if (SetNextWay() == false)
    {
      Singleton<SelectPanelManager>.Instance.EnableSelect();
    }
  }

  /// <summary>
  /// Called on entry to the Field state with the state being left, so only a return from Battle or
  /// FieldObject resumes the walk.
  /// </summary>
  private void ChangeGameStateFieldHandler(GameStatusManager.GameState oldState)
  {
    switch(oldState)
    {
    case GameStatusManager.GameState.GameStateBattle:
      FinishBattleEvent();
      break;
    case GameStatusManager.GameState.GameStateFieldObject:
      FinishFieldObject();
      break;
    }
  }

  /// <summary>
  /// Entering battle leaves only the current enemy visible and hides all treasures.
  /// </summary>
  private void ChangeGameStateBattleHandler(GameStatusManager.GameState oldState)
  {
    Singleton<SelectPanelManager>.Instance.EnableSelect();
    Singleton<EnemyManager>.Instance.HideAllButCurrent();
    Singleton<TreasureManager>.Instance.HideAll();
  }

  /// <summary>
  /// Handlers are registered here and removed in OnDestroy; both must stay paired, or the manager
  /// would keep calling into a destroyed object.
  /// </summary>
  void Start()
  {
		AppSingleton<GameStatusManager.StatusManager>.Instance.AddChangeGameStateHandler(GameStatusManager.GameState.GameStateField, ChangeGameStateFieldHandler);
		AppSingleton<GameStatusManager.StatusManager>.Instance.AddChangeGameStateHandler(GameStatusManager.GameState.GameStateBattle, ChangeGameStateBattleHandler);
  }

  /// <summary>
  /// The status manager may already be gone during scene teardown, so removal is skipped then.
  /// </summary>
  protected override void OnDestroy()
  {
    if (AppSingleton<GameStatusManager.StatusManager>.Instance != null)
    {
			AppSingleton<GameStatusManager.StatusManager>.Instance.RemoveChangeGameStateHandler(GameStatusManager.GameState.GameStateField, ChangeGameStateFieldHandler);
			AppSingleton<GameStatusManager.StatusManager>.Instance.RemoveChangeGameStateHandler(GameStatusManager.GameState.GameStateBattle, ChangeGameStateBattleHandler);
    }
    base.OnDestroy();
  }


  /// <summary>
  /// Guide arrow tints at 65% opacity: red warns of a battle on the path, blue marks a free path.
  /// </summary>
  private static readonly Color ARROW_COL_RED = new Color(0xe8/255f, 0x00, 0x00, 0.65f);
  private static readonly Color ARROW_COL_BLUE = new Color(0x00, 0xe8/255f, 0xdf/255f, 0.65f);

  /// <summary>
  /// Current step of the move phase machine described on E_MOVE_STATE.
  /// </summary>
  private E_MOVE_STATE m_Phase = E_MOVE_STATE.INIT;

  /// <summary>
  /// Phase order: INIT, then PANEL_SELECT, MOVE_START, MOVING and MOVE_FINISH; from there it goes
  /// back to INIT, or to MAP_EVENT_WAIT or MAP_GAME_OVER; MOVE_START is entered again for restore
  /// replays.
  /// </summary>
  void Update()
  {
    // Nothing runs until the party exists, since several phases touch Party.PartyUnit.
    if (!Party.InitializeFlg)
    {
      return;
    }
	  if( AppSingleton<GameStatusManager.StatusManager>.Instance.CurrentGameState == GameStatusManager.GameState.GameStateField )
    {
      // UIシーン上でのチュートリアル開始・終了判定を行う
      switch (m_Phase)
      {
        // With a tutorial active, waits until the tutorial reports IsEnd before the first field
        // event and before allowing selection.
        case E_MOVE_STATE.INIT:
          {
            if (mb_IsTutorial == false)
            {
              mb_IsTutorial = Singleton<TutorialManager>.Instance != null;
            }

            if (mb_IsTutorial)
            {
              if (Singleton<TutorialManager>.Instance.IsEnd())
              {
                Singleton<TutorialManager>.Instance.FieldEvent_First();
                m_Phase = E_MOVE_STATE.PANEL_SELECT;
              }
            }
            else
            {
              m_Phase = E_MOVE_STATE.PANEL_SELECT;
            }
          }
          break;
        // Stays here until a selection calls MoveCenterOffset, which makes scrollTimeRest
        // positive.
        case E_MOVE_STATE.PANEL_SELECT:
          {
            if (mb_IsTutorial)
            {
              if (Singleton<TutorialManager>.Instance.IsEnd())
              {
                Singleton<TutorialManager>.Instance.FieldEvent_SelectPanel();
                if (scrollTimeRest > 0.0f)
                {
                  m_Phase = E_MOVE_STATE.MOVE_START;
                }
              }
            }
            else
            {
              if (scrollTimeRest > 0.0f)
              {
                m_Phase = E_MOVE_STATE.MOVE_START;
              }
            }
          }
          break;

        // Checks for a soul death at the start of the move, so the death sprite can play while the
        // scroll runs.
        case E_MOVE_STATE.MOVE_START:
          {
            //移動開始
            if (mb_IsTutorial)
            {
              Singleton<TutorialManager>.Instance.FieldEvent_MoveStart();
            }
            m_Phase = E_MOVE_STATE.MOVING;
            if( DeathFlg == false )
            {
              DeathFlg = EmptySoulEvent();
            }
            SaveDataManager.mb_OverWriteNG_MapGim = false;
          }
          break;
        // Each frame eases the offset and, when the time is used up, runs the arrival events; a
        // battle or field object leaves the phase in MOVING until the state returns to Field.
        case E_MOVE_STATE.MOVING:
          //移動中

          if (scrollTimeRest > 0.0f)
          {
            //  タイムの更新
            float fUpdateTime = scrollTimeRest - Time.deltaTime;
            // Moves the fraction dt/rest of the remaining distance, which gives constant speed;
            // e.g. rest 0.5 s and dt 0.1 s gives t = 1 - 0.4/0.5 = 0.2, and Vector3.Lerp clamps t
            // to 1 when the time overshoots.
            UpdateCenterOffset(1.0f - fUpdateTime / scrollTimeRest);
            scrollTimeRest = fUpdateTime;
						if (scrollTimeRest <= 0.0f)
						{
							// 移動完了
                UpdatePanels();
							// SetNextWay runs only when no battle or field object started; if it
							// starts another segment, the phase stays MOVING for the new scroll.
							if (FinishMoveEvent() == true && SetNextWay() == false)
							{
								m_Phase = E_MOVE_STATE.MOVE_FINISH;
							}

							if (DeathFlg == false)
							{
								DeathFlg = EmptySoulEvent();
							}
						}
          }
          else
          {
            // Reached on the frame after a stop, for example when the state returns to Field with
            // no time left, so the finish logic still runs.
            m_Phase = E_MOVE_STATE.MOVE_FINISH;
          }


          // Also refreshes panels on frames without arrival, so the window follows the fractional
          // offset.
          UpdatePanels();

          break;

        // Clears evasion for the next move, then handles a pending soul death, or the one-time
        // restore replay and map gimmicks, before selection reopens.
        case E_MOVE_STATE.MOVE_FINISH:
          //移動完了
          {
            BattleEvasionFlag = false;
            // While a death is pending the phase stays here until the path is done (CurrentPanel
            // null) and the death animation has stopped.
            if (DeathFlg == true)
            {
              // ソウル死発生。戦闘開始
              if (CurrentPanel == null)
              {
                // クエストの物語の途中発生するソウル死の場合
                bool bBossAudioPlay = DeathEventSprite.animation.isPlaying;

                if (bBossAudioPlay == false)
                {
                  // The death encounter uses arrangement entry 99, is added and then removed from
                  // the enemy list, and becomes the current enemy before the state changes to
                  // battle.
                  EnemyArrange arrange99 = ClientData.m_EnemyArrange.enemies[99];

                  var enemy = Singleton<EnemyManager>.Instance.AddEnemy(Singleton<LevelCellManager>.Instance.DeathID, arrange99, transform.position, false);

                  enemy.IsDeath = true;
                  Party.PartyUnit[0].PlayAnimation(MotionAssign.MotionLabel.WAIT);
                  Singleton<EnemyManager>.Instance.SetCurrentEnemy(enemy);
                  Singleton<EnemyManager>.Instance.RemoveEnemy(enemy);
                  AppSingleton<GameStatusManager.StatusManager>.Instance.CurrentGameState = GameStatusManager.GameState.GameStateBattle;
                  DeathFlg = false;
                  DeathEventSprite.gameObject.SetActiveRecursively(false);
                }
              }
            }
            else
            {
              // Runs only on the first finish after Awake; a successful replay either waits for a
              // map gimmick or moves again with mb_RestoreForceMoving set.
              if (RestoreMoveFinishReq == false)
              {
                RestoreMoveFinishReq = true;
                if (UpdateRestore() == true)
                {
                  if (Singleton<MapGimmickManager>.Instance.Action())
                  {
                    m_Phase = E_MOVE_STATE.MAP_EVENT_WAIT;
                    Singleton<SelectPanelManager>.Instance.DisableSelect();
                  }
                  else
                  {
                    m_Phase = E_MOVE_STATE.MOVE_START;
                    mb_RestoreForceMoving = true;
                  }
                }
              }
              else
              {
                // On every later finish the forced restore move is cleared, so MAP_EVENT_WAIT
                // returns to INIT instead of MOVE_START.
                mb_RestoreForceMoving = false;
              }

              // Skipped when the restore branch above already changed the phase.
              if (m_Phase == E_MOVE_STATE.MOVE_FINISH)
              {
                if (Singleton<MapGimmickManager>.Instance.Action())
                {
                  m_Phase = E_MOVE_STATE.MAP_EVENT_WAIT;
                  Singleton<SelectPanelManager>.Instance.DisableSelect();
                }
                else
                {
                  // A map gimmick or the walk may have dropped life to zero, which ends the quest
                  // instead of reopening selection.
                  if (Party.Life <= 0)
                  {
                    GameOver_Map();
                  }
                  else
                  {
                    // パネル選択を有効
                    Singleton<SelectPanelManager>.Instance.EnableSelect();

                    m_Phase = E_MOVE_STATE.INIT;
                  }
                }
              }
            }

            if (mb_IsTutorial)
            {
              Singleton<TutorialManager>.Instance.FieldEvent_MoveEnd();
            }
          }
          break;

        // Waits for the gimmick to finish, then moves again for a restore replay, or ends the game
        // / reopens selection as in MOVE_FINISH.
        case E_MOVE_STATE.MAP_EVENT_WAIT:
          {
            // マップギミック待ち
            if (Singleton<MapGimmickManager>.Instance.IsEventEnd())
            {
              if (mb_RestoreForceMoving)
              {
                m_Phase = E_MOVE_STATE.MOVE_START;
              }
              else
              {
                if (Party.Life <= 0)
                {
                  GameOver_Map();
                }
                else
                {
                  // パネル選択を有効
                  Singleton<SelectPanelManager>.Instance.EnableSelect();

                  m_Phase = E_MOVE_STATE.INIT;
                }
              }
            }
          }
          break;
        // Leaves game over only when selection has been enabled again elsewhere.
        case E_MOVE_STATE.MAP_GAME_OVER:
          {
            if (Singleton<SelectPanelManager>.Instance.CanSelect())
            {
              m_Phase = E_MOVE_STATE.PANEL_SELECT;
              // セーブ上書きＮＧ
              SaveDataManager.mb_OverWriteNG_MapGim = false;
            }
          }
          break;

        default:
          break;
      }
      // Counts units still playing skill animation 5; a byte counter is enough because the party
      // is counted unit by unit.
      if (skillLock == true)
      {
        byte cnt = 0;
        Party.ForEachUnit((Character character) =>
        {
          if (character.AnimeControl.GetAnimation().IsPlaying (Character.AnimationName [5])) {
            ++cnt;
          }
        });
        if (cnt == 0)
        {
          skillLock = false;
          Singleton<SelectPanelManager>.Instance.EnableSelect ();
        }
      }
    }
  }

  /// <summary>
  /// Sizes the window (e.g. 8x8 grows to 9x18 = 162 panels for a last-boss quest), instantiates the
  /// panels, links their neighbors and builds the grid mesh.
  /// </summary>
  private void CreatePanels()
  {
    //lastboss判定
    bool isLast = false;
    foreach (BossRushArrange arr in ClientData.m_EnemyArrange.bossList)
    {
      if (IsLastBattle(arr.enemyData))
      {
        isLast = true;
        break;
      }
    }
    // The last-boss layout replaces the extra sizes, while field-crash adds five rows to whatever
    // was configured.
    if (isLast)
    {
      PanelX_Ex = 1;
      PanelY_Ex = 10;
    }
    else if (ClientData.m_SelectedQuest.field_crash_id != 0)
    {
      PanelY_Ex += 5;
    }

    Panels = new LevelPanel[(PanelX + PanelX_Ex) * (PanelY + PanelY_Ex)];

    // Corner position: with PanelSize 1 and an 8x8 base, x is shifted by -3.5 and z by +3.5 so the
    // base grid is centered on this transform.
    Vector3 rightupPos = this.transform.position;
    rightupPos.x -= 0.5f * PanelSize * (PanelY - 1);
    rightupPos.y -= 0.5f * PanelHeight;
    rightupPos.z += 0.5f * PanelSize * (PanelX - 1);

    Vector3 CreatePosition = rightupPos;

    int index = 0;
    for (int y = 0; y < PanelY + PanelY_Ex; y++)
    {
      for (int x = 0; x < PanelX + PanelX_Ex; x++)
      {
        // Panels are parented to this transform, so moving transform.localPosition scrolls them
        // all together.
        GameObject obj = GameObject.Instantiate(m_OriginalPanel, CreatePosition, this.transform.rotation) as GameObject;
        obj.transform.parent = this.transform;

        Panels[index] = obj.GetComponent<LevelPanel>();
        ++index;
        // Advancing grid x steps toward world -z; each new row resets z and steps world +x.
        CreatePosition.z -= PanelSize;
      }
      CreatePosition.z = rightupPos.z;
      CreatePosition.x += PanelSize;
    }

    // Links neighbors by slot index: x-1 is Up, x+1 is Down, y-1 is Left and y+1 is Right; edge
    // panels keep null links, which ends OnSelected's walk.
    index = 0;
    for (int y = 0; y < PanelY + PanelY_Ex; y++)
    {
      for (int x = 0; x < PanelX + PanelX_Ex; x++)
      {
        if (x > 0)
        {
          Panels[index].LevelPanelUp = Panels[x - 1 + y * (PanelX + PanelX_Ex)];
        }
        if (y > 0)
        {
          Panels[index].LevelPanelLeft = Panels[x + (y - 1) * (PanelX + PanelX_Ex)];
        }
        if (y < PanelY + PanelY_Ex - 1)
        {
          Panels[index].LevelPanelRight = Panels[x + (y + 1) * (PanelX + PanelX_Ex)];
        }
        if (x < PanelX + PanelX_Ex - 1)
        {
          Panels[index].LevelPanelDown = Panels[x + 1 + y * (PanelX + PanelX_Ex)];
        }
        ++index;
      }
    }

    // Storm maps start with every panel hidden.
    if(LevelResources.GetMapType() == LevelResources.MapTable.E_MAP_TYPE.STORM)
    {
      for(int i = 0; i < Panels.Length; i++)
      {
        Panels[i].IsView = false;
      }
    }

    LevelPanelGridRenderer grid = GetComponentInChildren<LevelPanelGridRenderer>();
    if (grid != null)
    {
      grid.CreateMesh(PanelSize, PanelX + PanelX_Ex, PanelY + PanelY_Ex);
    }

    ScrollTime = ScrollTimeDefault;
  }

  //-------------------------------------------------

  public Vector3 GetCenterOffset()
  {
    // The current, possibly mid-scroll, world offset of the level.
    return centerOffsetCur;
  }

  /// <summary>
  /// Converts a cell index to a world offset; cell x maps to +z and cell y to -x.
  /// </summary>
  private void SetCenterOffset(int cellx, int celly)
  {
    centerOffsetCur.x = -celly * PanelSize;
    centerOffsetCur.z = cellx * PanelSize;
  }

  private void SetCenterOffsetDestination(int cellx, int celly)
  {
    centerOffsetDest.x = -celly * PanelSize;
    centerOffsetDest.z = cellx * PanelSize;
  }

  /// <summary>
  /// Lerps from the current value, so repeated calls compound toward the destination instead of
  /// starting from a fixed point.
  /// </summary>
  private void UpdateCenterOffset(float inner)
  {
    centerOffsetCur = Vector3.Lerp(centerOffsetCur, centerOffsetDest, inner);
  }

  /// <summary>
  /// Jumps straight to the cell without a scroll or wrap-around shortening.
  /// </summary>
  public void InitPosition(int indexX, int indexY)
  {
    MoveCenter(indexX, indexY, true);
  }

  /// <summary>
  /// Snaps both offsets to the aligned center cell, dropping any leftover fraction before the next
  /// segment scrolls.
  /// </summary>
  public void MoveToCenter()
  {
    Singleton<LevelCellManager>.Instance.AlignLevelCell(ref centerX, ref centerY);
    SetCenterOffsetDestination(centerX, centerY);
    SetCenterOffset(centerX, centerY);
  }

  /// <summary>
  /// Set by Awake when a restore is active; FinishMoveEvent consults it once and clears it.
  /// </summary>
  private bool mb_RestoreStart;

  // 指定セルの現在の状態を更新
  public void UpdateLevelCell(Panel panel, int indexX, int indexY, int wayIndex = 0)
  {
    // Converts an absolute cell to a window slot, e.g. center (10,20) with PanelCenter (4,4) gives
    // start (6,16), so cell (7,18) lands in slot (1,2), index 17 for a width of 8.
    Singleton<LevelCellManager>.Instance.AlignLevelCell(ref centerX, ref centerY);
    int startX = centerX - PanelCenterX;
    int startY = centerY - PanelCenterY;

    indexX -= startX;
    indexY -= startY;

    // The slot offset is passed through AlignLevelCell before the bounds check; unlike
    // GetLevelPanel, cells outside the window are ignored silently.
    Singleton<LevelCellManager>.Instance.AlignLevelCell(ref indexX, ref indexY);
    if (indexX >= 0 && indexX < PanelX + PanelX_Ex && indexY >= 0 && indexY < PanelY + PanelY_Ex)
    {
      Panels[indexX + indexY * (PanelX + PanelX_Ex)].UpdateLevelCell(panel, wayIndex);
    }
  }

  /// <summary>
  /// Returns null for cells outside the window, so callers must check before using the result.
  /// </summary>
  public LevelPanel GetLevelPanel(int indexX, int indexY)
  {
    int startX = centerX - PanelCenterX;
    int startY = centerY - PanelCenterY;

    indexX -= startX;
    indexY -= startY;

    if (indexX >= 0 && indexX < PanelX + PanelX_Ex && indexY >= 0 && indexY < PanelY + PanelY_Ex)
    {
      return Panels[indexX + indexY * (PanelX + PanelX_Ex)];
    }
    return null;
  }

  // 指定セルの現在の状態を更新
  private void UpdateLevelPanel(LevelCell cell)
  {
    UpdateLevelPanel(cell.IndexX, cell.IndexY);
  }

  /// <summary>
  /// Refreshes one panel after a connection change; cells outside the window are skipped.
  /// </summary>
  private void UpdateLevelPanel(int indexX, int indexY)
  {
    int startX = centerX - PanelCenterX;
    int startY = centerY - PanelCenterY;

    indexX -= startX;
    indexY -= startY;

    if (indexX >= 0 && indexX < PanelX + PanelX_Ex && indexY >= 0 && indexY < PanelY + PanelY_Ex)
    {
      Panels[indexX + indexY * (PanelX + PanelX_Ex)].UpdatePanel();
    }
  }

  /// <summary>
  /// Starts true so the first UpdatePanels fills every panel even when the center has not changed.
  /// </summary>
  private bool isDirtyPanel = true;

  /// <summary>
  /// Splits the offset into a whole center cell and a fractional transform shift, and reports
  /// whether the panels need to be refilled.
  /// </summary>
  private bool UpdateCenterAndLocalPosition()
  {
    bool isChanged = false;
    // The floors treat the offset as cell units, which matches the cell indices when PanelSize is
    // 1.0; e.g. z = 3.25 gives centerX 3 and local z 0.25.
    float indexX = Mathf.Floor(centerOffsetCur.z);
    float indexY = Mathf.Floor(-centerOffsetCur.x);
    int positionX = (int)indexX;
    int positionY = (int)indexY;

    // Only the fraction is applied to the transform, e.g. x = -2.5 gives centerY 2 and local x
    // -0.5, so the panels never drift more than one cell.
    Vector3 localpos = transform.localPosition;
    localpos.z = centerOffsetCur.z - indexX;
    localpos.x = centerOffsetCur.x + indexY;
    transform.localPosition = localpos;

    if (positionX != centerX || positionY != centerY)
    {
      isChanged = true;
    }
    centerX = positionX;
    centerY = positionY;

    // Returning true once for the dirty flag forces a full refill after construction.
    isChanged = (isChanged || isDirtyPanel);
    isDirtyPanel = false;
    return isChanged;
  }

  /// <summary>
  /// Starts true and is cleared only on MOVE_FINISH visits after the first; MAP_EVENT_WAIT reads it
  /// to choose between MOVE_START and INIT.
  /// </summary>
  private bool mb_RestoreForceMoving = true;

  /// <summary>
  /// Refills the cells and moves LevelOrigin only when the center cell changed, which keeps
  /// per-frame scrolling cheap.
  /// </summary>
  public void UpdatePanels()
  {
    if (UpdateCenterAndLocalPosition() == true)
    {
      UpdatePanelCells();

      LevelOrigin.transform.position = centerOffsetCur;
    }
  }

  /// <summary>
  /// Loads the window's cells from LevelCellManager, using dummy cells where none exist, then
  /// places the boss-stage cliff and undersea objects around the boss panel.
  /// </summary>
  public void UpdatePanelCells()
  {
    int startX = centerX - PanelCenterX;
    int startY = centerY - PanelCenterY;

    int index = 0;
    int cliffPanelIndex = -1;
    for (int y = 0; y < PanelY + PanelY_Ex; y++)
    {
      for (int x = 0; x < PanelX + PanelX_Ex; x++)
      {
        int tempX = startX + x;
        int tempY = startY + y;

        // Cells are aligned before lookup, so the window can show cells past the map edge.
        Singleton<LevelCellManager>.Instance.AlignLevelCell(ref tempX, ref tempY);
        LevelCell cell = Singleton<LevelCellManager>.Instance.GetLevelCell(tempX, tempY);
        if (cell == null)
        {
          cell = new LevelCell();
          cell.SetDummyCell(tempX, tempY);
        }
        Panels[index].SetLevelCell(cell, tempX, tempY);

// - - - - - - - - - -  ボスステージ時の崖ギミック生成 - - - - - - - - - - - - - - - -
        if(LevelLoader.GetCliffObject() != null)
        {
          // Rows are filled in increasing y, so a panel's Left neighbor already holds its new cell
          // when IsBossPanel is checked; when several panels are boss panels, the last one scanned
          // anchors the cliff.
          if (Panels[index].IsBossPanel())
          {
            cliffPanelIndex = index;
          }
          else
          {
            // Panels just right of the boss panel are hidden where the cliff stands.
            if (Panels[index].LevelPanelLeft != null)
            {
              if( Panels[index].LevelPanelLeft.IsBossPanel() )
              {
                Panels[index].IsView = false;
              }
            }
          }
        }
        ++index;
      }
    }

    // The objects are placed only when a boss panel is inside the window, and otherwise they keep
    // their last positions.
    if (cliffPanelIndex != -1)
    {
      Vector3 mapCliffPos = this.Panels [cliffPanelIndex].gameObject.transform.position;

      Vector3 size = mapCliffPos;

      for(int i = 0; i < m_MapCliff.Length; ++i)
      {
        // Each cliff sits at the boss panel's x/y, with z at 0, -4 and so on per slot.
        mapCliffPos.z = i * -4.0f;

        if (m_MapCliff [i] == null)
        {
          m_MapCliff [i] = GameObject.Instantiate(LevelLoader.GetCliffObject(), mapCliffPos, Quaternion.identity) as GameObject;
          if (m_MapCliff [i].transform.parent == null)
          {
            m_MapCliff [i].transform.parent = this.transform;
          }
        }else{
          m_MapCliff [i].transform.position = mapCliffPos;
        }
      }

      // Undersea objects start 2.5 units past the boss panel on x.
      size.x += 2.5f;

      for(int i = 0; i < m_MapUnder.Length; ++i)
      {
        if (m_MapUnder [i] == null)
        {
          Quaternion angle;
          // When rotations run short, the first rotation is reused for the remaining slots.
          if (i < m_UnderSeaTrans.Length) {
            angle = Quaternion.Euler (m_UnderSeaTrans [i]);
          }
          else {
            angle = Quaternion.Euler (m_UnderSeaTrans [0]);
          }
          m_MapUnder [i] = GameObject.Instantiate(LevelLoader.GetUnderObject(), size, angle ) as GameObject;
          if (m_MapUnder [i].transform.parent == null)
          {
            m_MapUnder [i].transform.parent = this.transform;
          }
          // On creation the configured local position replaces the spawn point entirely.
          Vector3 mapSeaPos = m_MapUnder [i].transform.localPosition;
          mapSeaPos.x = m_UnderSeaPoss [i].x;
          mapSeaPos.y = m_UnderSeaPoss [i].y;
          mapSeaPos.z = m_UnderSeaPoss [i].z;
          m_MapUnder [i].transform.localPosition = mapSeaPos;
        }else{
          // On later refreshes x accumulates, so slot i sits at boss x + 2.5 plus the configured x
          // of slots 0 through i, while y and z stay where the object already is.
          float sizeX = size.x + m_UnderSeaPoss [i].x;
          size.x = sizeX;
          size.y = m_MapUnder [i].transform.position.y;
          size.z = m_MapUnder [i].transform.position.z;
          m_MapUnder [i].transform.position = size;
        }
      }
    }
  }
  //-------------------------------------------------

  // 現在地を中心にする
  public void MoveToCurrent(bool immediateFlag = false)
  {
    // Scrolls, or jumps, to the cell LevelCellManager marks as current.
    MoveCenter(Singleton<LevelCellManager>.Instance.CurrentX, Singleton<LevelCellManager>.Instance.CurrentY, immediateFlag);
  }

  // 中央を移動する
  public void MoveCenter(LevelCell cell, bool immediateFlag = false)
  {
    MoveCenter(cell.IndexX, cell.IndexY, immediateFlag);
  }

  /// <summary>
  /// Takes the shorter way around a map that wraps on x, e.g. LevelSizeX 20, center 18 and target 1
  /// gives -17, which becomes +3; immediate moves skip this.
  /// </summary>
  public void MoveCenter(int index_X, int index_Y, bool immediateFlag = false)
  {
    int indexX = index_X - centerX;

    if (immediateFlag == false)
    {
      if (indexX * 2 < -Singleton<LevelCellManager>.Instance.LevelSizeX)
      {
        indexX += Singleton<LevelCellManager>.Instance.LevelSizeX;
      }
      else if (indexX * 2 > Singleton<LevelCellManager>.Instance.LevelSizeX)
      {
        indexX -= Singleton<LevelCellManager>.Instance.LevelSizeX;
      }
    }

    MoveCenterOffset(indexX, index_Y - centerY, immediateFlag);
  }

  // 中央を移動する(地平線状に動かす)
  private void MoveCenterOffset(int indexX, int indexY, bool immediateFlag = false)
  {
    // A zero move is ignored, and so is any move requested while a scroll is still running.
    if (indexX == 0 && indexY == 0)
    {
      return;
    }

    if (scrollTimeRest <= 0.0f)
    {
      int centerXNew = centerX + indexX;
      int centerYNew = centerY + indexY;

      // The animated scroll targets the sum computed before AlignLevelCell, while the immediate
      // branch uses the values after it.
      SetCenterOffsetDestination(centerXNew, centerYNew);
      Singleton<LevelCellManager>.Instance.AlignLevelCell(ref centerXNew, ref centerYNew);

      if (immediateFlag == true)
      {
        SetCenterOffsetDestination(centerXNew, centerYNew);
        SetCenterOffset(centerXNew, centerYNew);
        UpdatePanels();
      }
      else
      {
        // Duration grows with the longer axis, e.g. ScrollTime 0.5 and a move of (2,1) gives 1.0
        // s; selection is closed until the walk finishes.
        float diff = Mathf.Max(Mathf.Abs(indexX), Mathf.Abs(indexY));
        scrollTimeRest = ScrollTime * diff;

        // パネル選択を無効
        Singleton<SelectPanelManager>.Instance.DisableSelect();
      }
    }
  }

  // 現在乗っているセルを置き換えて・道を作る
  public void SetCurrentLevelCellPanel(Panel panel, LevelCell cell, bool immediateFlag = false, bool restoreCheck = true)
  {
    // Passing restoreCheck false keeps the previously saved move, as the boss-appear path does.
    if(restoreCheck)
    {
      FinalMovePanel = new Panel(panel);
      FinalMovePrevX = cell.IndexX;
      FinalMovePrevY = cell.IndexY;
    }
    ScrollTime = ScrollTimeDefault;

    Singleton<LevelCellManager>.Instance.SetCurrentLevelCell(cell);
    MoveCenter(cell, immediateFlag);
    // Stores a copy, so later changes to the caller's panel do not affect the walk.
    CurrentPanel = new Panel(panel);
    CurrentPanelWayIndex = 0;

    // Draws the path of ways starting from the selected cell.
    levelPanelWayManager.Create(cell.IndexX, cell.IndexY, panel);

    RestoreMoveFinishMove = false;
  }

  // 隣接する道を作る
  public bool ConnectToCurrent(LevelCell cell)
  {
    // Only on success is the current cell's panel redrawn to show the new connection.
    bool isConnected = Singleton<LevelCellManager>.Instance.ConnectToCurrent(cell);
    if (isConnected)
    {
      LevelCell current = Singleton<LevelCellManager>.Instance.CurrentLevelCell;
      UpdateLevelPanel(current);
    }
    return isConnected;
  }

  // 次の道に進む
  public bool SetNextWay()
  {
    // Advances one way step and starts its one-cell scroll; returns false once the path is
    // exhausted, which callers use to reopen selection.
    if (CurrentPanel != null)
    {
      PanelWay.WayType wayType = CurrentPanel.Way.GetNextWay(CurrentPanelWayIndex);
      if (wayType == PanelWay.WayType.WayTypeNone)
      {
        CurrentPanel = null;
      }
      else
      {
        int diffX = 0;
        int diffY = 0;
        // Up and Down move on cell x and Right on cell y; any other way type leaves both
        // differences at zero.
        switch (wayType)
        {
          case PanelWay.WayType.WayTypeUp:
            diffX -= 1;
            break;
          case PanelWay.WayType.WayTypeDown:
            diffX += 1;
            break;
          case PanelWay.WayType.WayTypeRight:
            diffY += 1;
            break;
        }
        // Increment before the move, so MoveEvent_Healing reads the step just taken at index - 1.
        CurrentPanelWayIndex++;

        // The center is snapped to the aligned cell before the new scroll begins.
        MoveToCenter();

        Singleton<LevelCellManager>.Instance.SetCurrentLevelCell(diffX + Singleton<LevelCellManager>.Instance.CurrentX, diffY + Singleton<LevelCellManager>.Instance.CurrentY);
        MoveCenterOffset(diffX, diffY);
      }
    }
    return (CurrentPanel != null);
  }

  /// <summary>
  /// False when the current cell is outside the window or the selection finds no enemy.
  /// </summary>
  public bool SelectCurrent(SelectPanel selectpanel)
  {
    LevelPanel levelPanel = GetLevelPanel(Singleton<LevelCellManager>.Instance.CurrentX, Singleton<LevelCellManager>.Instance.CurrentY);
    return levelPanel != null && SelectLevelPanel(levelPanel, selectpanel);
  }

  /// <summary>
  /// Moves every guide arrow to a fixed spot at y -100.
  /// </summary>
  public void ResetGuidObject()
  {
    foreach (var i in GuideShader)
    {
      i.transform.position = new Vector3(6f, -100f, 0f);
    }
  }

  //  SelectPanelの対象がLevelPanel上で行われる処理
  public bool SelectLevelPanel(LevelPanel levelPanel, SelectPanel selectpanel)
  {
    // Runs the look-ahead, shows the guide arrow for the chosen way, and returns whether a battle
    // lies on the path.
    Panel panel = selectpanel.PanelData;
    bool isOverBossLine = false;
    CurrentPanelHasEnemy = OnSelected(levelPanel, selectpanel,out isOverBossLine);
    if (panel.WayIndex != -1)
    {
      // Placing the arrow at the origin makes it visible, since it follows the level through the
      // parent transform.
      GuideShader[panel.WayIndex].transform.position = Vector3.zero;

      MeshRenderer mr = GuideShader[panel.WayIndex].GetComponentInChildren<MeshRenderer>();
      // In DvG quests an enemy path stays blue unless it crosses the boss line; in other quests
      // any enemy makes it red.
      if (CurrentPanelHasEnemy)
      {
        //  ここで、敵がいる場合の切り替えを行う
        if (!isOverBossLine
          && Singleton<GameManager>.Instance.questSytemType == GlobalDefines.E_QUEST_SYSTEM_TYPE.DvG)
        {
          mr.material.color = ARROW_COL_BLUE;
        }else
        {
          mr.material.color = ARROW_COL_RED;
        }
      }
      else
      {
        mr.material.color = ARROW_COL_BLUE;
      }
    }

    return CurrentPanelHasEnemy;
  }

  /// <summary>
  /// Reports the flag from the last selection or restore, not a fresh check.
  /// </summary>
  public bool HasEnemyCurrentPanel()
  {
    return CurrentPanelHasEnemy;
  }

  //  実際に選択が行われた時に実行される
  //  bool返し値：エネミー処理が走ったか
  private bool OnSelected(LevelPanel levelPanel, SelectPanel selectpanel, out bool isOverBossLine)
  {
    // 戦闘発生フラグ
    bool check_enemy_flag = false;

    // ボス戦直前にする
    isOverBossLine = false;
    // Walks from the selected panel along the path's ways, checking the start panel and up to
    // three more for enemies and flagging when a boss-line panel is entered within four steps.
    var panel = levelPanel;
    // The walk ends early on a null neighbor at the grid edge or when the way list ends.
    for (int i = 0; i < 4 && panel != null; i++)
    {
      bool panel_enemy = panel.HasEnemy();

      // 回避判定
      if (panel_enemy && selectpanel.isSpPanel && Singleton<PanelSkillManager>.Instance.PartyHoldPanelSkill(PanelSkillManager.SkillType.BATTLE_EVASION))
      {
        // 戦闘発生フラグ
        var enemyID = panel.GetEnemyID();
        var enemyData = ClientData.GetEnemyData(enemyID);
        if (enemyData != null && Singleton<PanelSkillManager>.Instance.CheckEvasionEnemyType( (EnemyData.ENEMY_TYPE)enemyData.Type ) )
        {
          panel_enemy = false;
        }
      }

      // DvGならばエネミー行動は回避
      // オブジェクトならOK
      if(Singleton<GameManager>.Instance.questSytemType == GlobalDefines.E_QUEST_SYSTEM_TYPE.DvG)
      {
        var enemyID = panel.GetEnemyID();
        var enemyData = ClientData.GetEnemyData(enemyID);
        if(enemyData != null && enemyData.IsDvGObject())
        {
          panel_enemy = false;
        }
      }

      // Evasion and DvG objects clear the enemy flag only for this panel; any remaining enemy
      // keeps the overall result true.
      check_enemy_flag |= panel_enemy;

      // Way i leads from the panel checked in this pass to the next panel.
      var NextWay = selectpanel.PanelData.Way.GetNextWay(i);
      switch (NextWay)
      {
        case PanelWay.WayType.WayTypeNone:
          return check_enemy_flag;
        case PanelWay.WayType.WayTypeLeft:
          panel = panel.LevelPanelLeft;
          break;
        case PanelWay.WayType.WayTypeUp:
          panel = panel.LevelPanelUp;
          break;
        case PanelWay.WayType.WayTypeDown:
          panel = panel.LevelPanelDown;
          break;
        case PanelWay.WayType.WayTypeRight:
          panel = panel.LevelPanelRight;
          break;
      }

      // The boss line is checked on the panel just entered, so crossing it on the last step still
      // counts.
      if (panel != null && panel.IsBossLine() == true)
      {
        isOverBossLine = true;
      }
    }
    return check_enemy_flag;
  }

  /// <summary>
  /// Per-step effects: passive life recovery, the step counter, and the up/down movement enhance
  /// counters for the step just taken.
  /// </summary>
  private void MoveEvent_Healing ()
  {
    /* 一歩移動時の生命力回復*/
    //回復パッシブ適応
    int health = PartySkillUtil.GetTotalNum_InQuest (PassiveSkillManager.PassiveSkillType.MOVE_LIFE_RECOVER, PassiveSkillManager.PassiveSkillParam.PS_Param_num);

    // The recovery amount is passed negated.
    if (health > 0) {
      /* 回復する */
      Party.FluctuationLife (-health, true, true);
    }

    /*次のパネルの方向で表示する */
    QuestStepCount++;

    PanelWay.WayType Way = CurrentPanel.Way.GetNextWay (CurrentPanelWayIndex - 1);

    // 上に進むパネルに移動した場合、補正がかかる
    // この時ランページの速度が変わらないように注意する。
    int max = PassiveSkillManager.GetNonOverRapPartySkill (PassiveSkillManager.PassiveSkillType.MOVE_UPSIDE_ENHANCE, PassiveSkillManager.PassiveSkillParam.PS_Param_num_01);

    // Total enhance earned so far, e.g. up enhance 2 with 3 up steps gives 6; the skill name shows
    // only while this is below the cap, but the counters keep growing.
    int currentSum = Party.moveDownEnhanse * m_Count_StepDown + Party.moveUpEnhanse * m_Count_StepUp;
    if (Way == PanelWay.WayType.WayTypeUp)
    {
      if (Party.moveUpEnhanse > 0) {

        if (currentSum < max) {
          Singleton<BattleManager>.Instance.SkillPanel.Open (SkillPanel.UI_TEXT.SKILL_NAME_S, Party.m_MoveUpSkillName, true);
        }

        // カメラ移動、魔力カウントを統合する
        m_Count_StepUp++;
      }
    }
    else if (Way == PanelWay.WayType.WayTypeDown)
    {
      if (Party.moveDownEnhanse > 0) {

        if (currentSum < max) {
          Singleton<BattleManager>.Instance.SkillPanel.Open (SkillPanel.UI_TEXT.SKILL_NAME_S, Party.m_MoveDownSkillName, true);
        }

        // カメラ移動、魔力カウントを統合する
        m_Count_StepDown++;
      }
    }
  }

  /// <summary>
  /// Applies each attribute bit in the low four as attribute 1 + bit, then shows a tinted step
  /// effect at the party's feet if the last applied call succeeded.
  /// </summary>
  private void FloorAttribute(LevelCell curcell)
  {
    bool success = false;
    for (int i = 0; i < 4; i++)
    {
      // success is overwritten on each set bit, so only the last set bit's result decides whether
      // the effect shows.
      if (((byte)curcell.CellData.Attribute & (0x01 << i)) != 0)
      {
        success = Party.FluctuationAttribute ((PlayerUnitData.UnitAttribute)(1 + i));
      }
    }

    if (success)
    {
      Vector3 mapcellpos = Party.PartyUnit[0].gameObject.transform.position;
      mapcellpos.y = 0.0f;

      Effect eff = Singleton<ParticleManager> .Instance.CreateAutoDestroyParticle(EffectData.EffectID.LEVEL_ATTRIBUTE_STEP, mapcellpos, false);
      // Parented to LevelOrigin so the effect scrolls with the level.
      eff.gameObject.transform.parent = Singleton<LevelPanelManager>.Instance.LevelOrigin.transform;

      ParticleSystem[] particles = eff.GetComponentsInChildren<ParticleSystem>();
      Color color = new Color(0, 0, 0, 0);

      // An attribute value matching none of these four cases leaves the color at (0,0,0,0).
      switch (curcell.CellData.Attribute)
      {
      case LevelCellData.AttributeType.AttributeTypeLight:
        color = GlobalDefines.EffectAttributeColor [1];
        break;
      case LevelCellData.AttributeType.AttributeTypeDark:
        color = GlobalDefines.EffectAttributeColor [2];
        break;
      case LevelCellData.AttributeType.AttributeTypeFire:
        color = GlobalDefines.EffectAttributeColor [3];
        break;
      case LevelCellData.AttributeType.AttributeTypeWater:
        color = GlobalDefines.EffectAttributeColor [4];
        break;
      }

      foreach (ParticleSystem p in particles)
      {
        p.startColor = color;
      }
    }
  }

  // 移動終了時
  private bool FinishMoveEvent()
  {
    // Handles arrival on a cell and returns true when the walk may continue; false means a battle
    // or field object took over the game state.
    Singleton<CommentManager>.Instance.Action_MoveDistance();
    Singleton<CutInDirector>.Instance.CheckCutinEvent();

    //リザルトまでフィールドオブジェクト・ボス　等は常に戦闘へ
    //フィールドオブジェクトはリザルトでギルドショップでの全回復時に戻ってくるケースがある
    bool waitBattle = true;//fieldobject battle moveg treasure(soul)戦闘を行う

    //移動イベント
    if (CurrentPanel != null)
    {
      LevelCell curcell = Singleton<LevelCellManager>.Instance.CurrentLevelCell;

      // A restored move replays without granting step healing again.
      if (!RestoreMoveFinishMove && !RestoreMoveBossFinishMove)
      {
        MoveEvent_Healing();
      }

      //マップ属性食らう
      if (((byte)curcell.CellData.Attribute & 0x0F) != 0)
      {
        bool exec = true;
        if (RestoreMoveFinishMove)
        {
          exec = false;              //マップ更新中に属性食らうのがダメ……なので、消えました。
        }
        if (exec == true)
        {
          FloorAttribute(curcell);
        }
      }

      //ボスに
      if (((byte)curcell.CellData.Attribute & 0x10) != 0)
      {
        //死亡傾向管理用
        EnemyData enemyData = null;
        // During a boss-rush restore the boss comes from the rush list, the last entry if the rush
        // was cleared; otherwise from the level's boss ID.
        if (SaveDataManager.CheckGameRestoreBossRush())
        {
          int rushIndex = 0;
          if (SaveDataManager.m_GameRestore.m_ClearFlg)
          {
            rushIndex = ClientData.m_EnemyArrange.bossList.Count - 1;
          }
          else
          {
            rushIndex = SaveDataManager.m_GameRestore.m_BossRushIndex;
          }
          int enemyId = ClientData.m_EnemyArrange.bossList[rushIndex].enemy_id;
          enemyData = ClientData.GetEnemyData(enemyId);
        }
        else
        {
          enemyData = ClientData.GetEnemyData(Singleton<LevelCellManager>.Instance.BossID);
        }

        Singleton<QuestUIManager>.Instance.PlayBossAppear(enemyData.DragonFlag == 1);

        string assetID = MotionAssignUtil.GetUnitMotionName((MotionAssign.AssignID)(76 + enemyData.Type), 2);
        // The camera and party animations are skipped when the motion lookup returns "null" or the
        // boss is a unit enemy, unless this is a boss-rush restore.
        if ((assetID.Equals("null") || enemyData.IsUnitEnemy()) && SaveDataManager.CheckGameRestoreBossRush() == false)
        {
        }
        else
        {
          // 各ボスの演出 再生
          if (IsLastBattle(enemyData))
          {
            Party.PartyUnit[0].animation.Play("toLast");
          }
          else
          {
            Party.PartyUnit[0].animation.Play("toBattle");
          }

          string animName = enemyData.IsUnitEnemy() ? "Cam_Anim_toBattle" : "Cam_Anim_toBoss";
          int linkNumber = ClientData.m_SelectedQuest.PT_NUM;
          // Party size 6 uses the "_6" camera variant, and maps 59 to 61 skip the background
          // animation.
          if (linkNumber == 6)
          {
            // 大精霊
            animName += "_6";
            switch (ClientData.m_SelectedQuest.map)
            {
            case 59:
            case 60:
            case 61:
              break;
            default:
              BGAnimation.AnimationBG ();
              break;
            }
          }
          else
          {
            BGAnimation.AnimationBG ();
          }

          // The last battle overrides the camera animation and starts the map fade.
          if (IsLastBattle(enemyData))
          {
            animName = "Cam_Anim_toLastboss_6";
            LevelLoader.StartFadeMapEffect();
          }

          Camera.main.animation.Play(animName);

          //エネミー角度調整用にアニメーション名を保存する
          if (null != Singleton<BattleManager>.Instance)
          {
            Singleton<BattleManager>.Instance.m_BossRushCameraAnimName = animName;
          }
        }

        // 位置ずれが問題なので仮で利用
        // スクロール前に再生場所を設定したい
        Panel boss_appear_panel = new Panel();
        // The boss-appear path uses a fixed way bitmask; the scroll is cancelled first so
        // SetCurrentLevelCellPanel can start its own move, and the saved final move is left
        // untouched.
        boss_appear_panel.Way.WayBit = (PanelWay.WayType) (0x08888817);
        // 移動させない。
        scrollTimeRest = 0;
        SetCurrentLevelCellPanel(boss_appear_panel, curcell,false,false);
      }
      //次戦値イベント
      else if (((byte)curcell.CellData.Attribute & 0x20) != 0)
      {
        // 隠しボスマップのケース
        if (SaveDataManager.CheckGameRestoreBossRush() == false)
        {
          // Outside a boss-rush restore, the hidden boss is spawned from the first rush entry and
          // made current before the battle starts.
          var bossEnemyID = Singleton<LevelCellManager>.Instance.BossID;
          var arr = ClientData.m_EnemyArrange.bossList[0];
          var enemy = Singleton<EnemyManager>.Instance.AddBoss(bossEnemyID, arr, curcell.IndexX, curcell.IndexY, transform.position);
          Singleton<EnemyManager>.Instance.SetCurrentEnemy(enemy);
          Singleton<EnemyManager>.Instance.RemoveEnemy(enemy);
        }
        AppSingleton<GameStatusManager.StatusManager>.Instance.CurrentGameState = GameStatusManager.GameState.GameStateBattle;
        waitBattle = false;
      }

      //宝箱Lv
      if (curcell.TreasureID != 0)
      {
        // Taking a treasure adds soul from passive skills and accessories; soul treasures add 1 to
        // 3 more, deferred into the treasure's action.
        HitMoveCount = 0;
        Treasure treasure = Singleton<TreasureManager>.Instance.GetTreasure(curcell.IndexX, curcell.IndexY);
        treasure.animeObj.animation.Play();

        // パーティクル追加
        Singleton<ParticleManager>.Instance.CreateAutoDestroyParticle(EffectData.EffectID.GET1, treasure.transform.position, false);
        Singleton<SoundManager>.Instance.PlaySE(SoundManager.SEID.SEIDGetTreasure);

        // 宝箱取得時ソウル回復アクセサリ
        int first = PartySkillUtil.GetTotalNum_InQuest (PassiveSkillManager.PassiveSkillType.GET_TREASURE_SOUL, PassiveSkillManager.PassiveSkillParam.PS_Param_num);
        int second = AccessoryParty.GetTreasureSoul();

        // Negated sum, e.g. 2 from skills and 1 from accessories gives -3; a soul treasure with a
        // roll of 2 gives -5.
        int add_soul = (first + second) * -1;

        if (treasure.type == Treasure.Type.SOUL)
        {
          // Random.Range with integers excludes the upper bound, so the roll is 1 to 3; a pending
          // soul death cancels the whole gain.
          add_soul -= UnityEngine.Random.Range(1, 4);
          if (DeathFlg)
          {
            add_soul = 0;
          }

          treasure.Action = delegate ()
          {
            Party.FluctuationSoul(add_soul);
            UICounterFactory.SoulSubCreate(add_soul, false);
          };
        }
        else if (Mathf.Abs(add_soul) > 0)
        {
          // Non-soul treasures apply the skill soul at once, and only when it is nonzero.
          Party.FluctuationSoul(add_soul);
          UICounterFactory.SoulSubCreate(add_soul, false);
        }

        //  宝箱取得を加算
        Singleton<BattleManager>.Instance.m_BattleChallengeData.m_ChallengeData.Add_TreasureCount(1);

        Singleton<LevelCellManager>.Instance.ClearTreasure(treasure.CellIndexX, treasure.CellIndexY);
        Singleton<TreasureManager>.Instance.GetAnimation(treasure.type);
        // The cell is cleared first, then the action runs, then the treasure is killed.
        treasure.Action();

        treasure.Killed();
      }

      if (curcell.EnemyID != 0)
      {
        Enemy enemy = Singleton<EnemyManager>.Instance.GetEnemy(curcell.IndexX, curcell.IndexY);
        if (enemy != null && enemy.IsOpen())
        {
          // These enemy types grant experience instead of a fight, using the amount recorded for
          // the same cell, or 0 if none matches.
          if (enemy.Type == 52 || enemy.Type == 53)
          {//経験値オブジェが来たときの経験値処理
            int AddExp = 0;
            for (int i = 0; i < ClientData.m_LastGetEnemyInfo.Length; i++)
            {
              EnemyInfo _info = ClientData.m_LastGetEnemyInfo[i];
              if (enemy.CellIndexX == _info.x && enemy.CellIndexY == _info.y)
              {
                AddExp = _info.unit_exp;
                break;
              }
            }

            // 画面上で拾った経験値エフェクトの始点
            Vector3 vs_exp_e_pos = Singleton<FieldObjectManager>.Instance.m_CameraMain.WorldToScreenPoint (Singleton<FieldObjectManager>.Instance.m_ExpEveSize);
            // Maps the field camera's point to screen space and then into the UI camera's world,
            // so the counter appears over the pickup.
            Vector3 us_exp_e_pos = Singleton<FieldObjectManager>.Instance.m_CameraUI.ScreenToWorldPoint (vs_exp_e_pos);
            us_exp_e_pos.z = 5.0f;
            UIExpCounter new_exp_count = UICounterFactory.ExpCreate (AddExp, us_exp_e_pos, true, UIExpCounter.E_TYPE.MAP, true);
            new_exp_count.SetColor (GlobalDefines.GetExpColor);
            PlayerData.AddUnitExp(AddExp);
            Singleton<SoundManager>.Instance.PlaySE(SoundManager.SEID.SEIDGetTreasure);
            enemy.Killed();

            // 経験値を取得したあとにこの記述を入れる
            // soul死だった場合ゲーム画面に戻っても次の敵があらわれない。
            enemy.SetAlpha(0.0f, 0.0f);
            // The enemy is hidden and released immediately, and gimmicks are checked here because
            // this early return skips the block at the end.
            enemy.RefCount = 0;
            //次敵表示用
            int n_centerY = GetCenterY();
            Singleton<MapGimmickManager>.Instance.TriggerCheck(n_centerY);
            return waitBattle;
          }
          //ここくらいでDVG専用の遅延処理を入れる
          if (Singleton<GameManager>.Instance.questSytemType == GlobalDefines.E_QUEST_SYSTEM_TYPE.DvG
            && enemy.HasSymbolObject())
          {
            //  移動を完全に止める
            scrollTimeRest = 0;
            // DvG symbol enemies stop the scroll and hand control to the field-object state while
            // their exit animation plays.
            Singleton<EnemyManager>.Instance.SetCurrentEnemy(curcell.IndexX, curcell.IndexY);
            AppSingleton<GameStatusManager.StatusManager>.Instance.CurrentGameState = GameStatusManager.GameState.GameStateFieldObject;
            enemy.StartSymbolExitAnimation();
            waitBattle = false;
            return waitBattle;
          }

          // Field objects also stop the scroll and switch to the field-object state instead of a
          // battle.
          if (enemy.IsFieldObject())
          {
            Singleton<EnemyManager>.Instance.SetCurrentEnemy(curcell.IndexX, curcell.IndexY);
            AppSingleton<GameStatusManager.StatusManager>.Instance.CurrentGameState = GameStatusManager.GameState.GameStateFieldObject;
            HitMoveCount = 0;

            // 移動を完全に止める
            scrollTimeRest = 0;
            waitBattle = false;
          }
          else
          {
            // フィールドオブジェクトで無い場合戦闘へ
            waitBattle = ChangeStateToBattle();
          }
        }
      }
    }

    // Runs gimmick triggers only when no battle or field object took over; on the first pass after
    // a restore, cells whose arranged enemy is type 21 skip them.
    if (waitBattle)
    {
      //  ストーリー「風が消える世界」仕様変更により、急遽戦闘した後、ギミック２を起動させたい
      //  ここで、ジャンプするかどうかを判断させる
      var flg_while_gimmick_event = true;

      //  復旧
      //  「マナ進化」、「風が消える世界」については、サーバー復旧時のものについて処理をしない
      if (mb_RestoreStart)
      {
        var ne_level_cell_data = Singleton<LevelCellManager>.Instance.CurrentLevelCell;
        if (ne_level_cell_data != null)
        {
          if (ne_level_cell_data.Arrange != null)
          {
            var enemyData = ClientData.GetEnemyData(ne_level_cell_data.Arrange.enemy_id);
            if (enemyData != null && enemyData.Type == 21)
            {
              flg_while_gimmick_event = false;
            }
          }
        }

        // Cleared after the first pass, so later moves trigger gimmicks normally.
        mb_RestoreStart = false;
      }

      //  もし、復旧でなければ、通常通りの処理を行う。
      if (flg_while_gimmick_event)
      {
        //ギミックの順序を早めた
        var n_centerY = GetCenterY();
        Singleton<MapGimmickManager>.Instance.TriggerCheck(n_centerY);
      }
    }
    return waitBattle;
  }

  /// <summary>
  /// Returns true when evasion removed the encounter and the walk goes on, false when the battle
  /// state was entered.
  /// </summary>
  public bool ChangeStateToBattle()
  {
    bool waitBattle = true;

    LevelCell curcell = Singleton<LevelCellManager>.Instance.CurrentLevelCell;

    // IEL-364 | 発生している戦闘が回避発動のタイプなら、戦闘画面へ向かわない
    // 一応魔物知らずされないようにここにも条件を入れる。
    Enemy enemy = Singleton<EnemyManager>.Instance.GetEnemy(curcell.IndexX, curcell.IndexY);
    // Evasion applies only when it was armed for this move and the enemy type allows it; the enemy
    // is released and its cell cleared without a fight.
    if (BattleEvasionFlag && enemy != null && Singleton<PanelSkillManager>.Instance.CheckEvasionEnemyType((EnemyData.ENEMY_TYPE)enemy.Type))
    {
      Singleton<BattleManager>.Instance.SkillPanel.Open(SkillPanel.UI_TEXT.SP_BATTLE_EVASION);
      if(enemy != null)
      {
        enemy.RefCount = 0;
      }
      Singleton<LevelCellManager>.Instance.ClearEnemy(curcell.IndexX, curcell.IndexY);
      waitBattle = true;
    }
    else
    {
      // Entering battle resets the move counter, stops the party and makes the cell's enemy
      // current.
      HitMoveCount = 0;

      Party.PartyUnit[0].PlayAnimation(MotionAssign.MotionLabel.WAIT);
      Singleton<EnemyManager>.Instance.SetCurrentEnemy(curcell.IndexX, curcell.IndexY);
      AppSingleton<GameStatusManager.StatusManager>.Instance.CurrentGameState = GameStatusManager.GameState.GameStateBattle;
      waitBattle = false;
    }

    return waitBattle;
  }

  /// <summary>
  /// Decides whether a soul death happens now, and if so shows and plays the death sprite;
  /// MOVE_FINISH later turns it into a battle.
  /// </summary>
  private bool EmptySoulEvent()
  {
    // During a restore, no death is declared until MOVE_FINISH has made its one replay attempt.
    if (SaveDataManager.CheckGameRestoreActive() &&
      SaveDataManager.m_GameRestore.m_FinalMovePanelActive != 0 && RestoreMoveFinishReq == false)
    {
      return false;
    }

    bool bDeath = false;
    // ソウルゲージ判定
    if (Party.Soul <= 0 && HasEnemyCurrentPanel() == false)
    {
      bDeath = true;
    }

    // A restored enemy flagged as a death encounter also counts as a soul death.
    if (BattleManager.m_RestoreEnemyActive != 0 && BattleManager.m_RestoreEnemyDeathFlag == true)
    {
      bDeath = true;
    }

    // 非戦闘死・パネルソウル死
    if (bDeath)
    {
      DeathEventSprite.gameObject.SetActiveRecursively(true);
      DeathEventSprite.animation.Play();

      return true;
    }

    return false;
  }

  // Z軸一定値以上で、衝立に当たる対策
  public float GetPositionAlpha(Vector3 localpos)
  {
    // Fades objects near the window's z edges: with width 8, halfX is 2, so |z| 2.25 gives alpha
    // 0.5 and |z| 2.5 or more gives 0.
    float Zpos = transform.localPosition.z + localpos.z;

    float alpha = 1;
    float halfX = ((PanelX + PanelX_Ex) * 0.5f) - 2;

    float posz = Mathf.Abs(Zpos);
    if (posz > halfX)
    {
      alpha = 1 - (posz - halfX) * 2;
      if (alpha <= 0.0f)
      {
        alpha = 0.0f;
      }
    }

    return alpha;
  }

  /// <summary>
  /// Rebuilds the saved final move, recomputes the enemy look-ahead from the current cell, and
  /// replays the move with the restore flags set; returns false when nothing was saved.
  /// </summary>
  private bool UpdateRestore()
  {
    if(!SaveDataManager.CheckGameRestoreActive() ||
      SaveDataManager.m_GameRestore.m_FinalMovePanelActive == 0)
    {
      return false;
    }

    // Same decoding as in Awake: way -1 means the raw bitmask was saved.
    var tmp = new Panel();
    if(SaveDataManager.m_GameRestore.m_FinalMovePanelWay == -1)
    {
      tmp.Way.WayBit = SaveDataManager.m_GameRestore.m_WayBit;
    }else{
      tmp.SetWayIndex(SaveDataManager.m_GameRestore.m_FinalMovePanelWay);
    }
    tmp.CharacterClass = (GlobalDefines.PANEL_ACTION_CLASS)SaveDataManager.m_GameRestore.m_FinalMovePanelAtk;
    Singleton<LevelPanelManager>.Instance.FinalMovePanel = new Panel(tmp);
    Singleton<LevelPanelManager>.Instance.FinalMovePrevX = SaveDataManager.m_GameRestore.m_FinalMovePrevX;
    Singleton<LevelPanelManager>.Instance.FinalMovePrevY = SaveDataManager.m_GameRestore.m_FinalMovePrevY;

    //越えるかのフラグ
    {
      // If the current cell is outside the window, the panel is null, the look-ahead loop does not
      // run and no enemy is recorded.
      var currentPanel = GetLevelPanel(Singleton<LevelCellManager>.Instance.CurrentX, Singleton<LevelCellManager>.Instance.CurrentY);
      var _select = new SelectPanel();
      _select.PanelData = tmp;
      _select.isSpPanel = SaveDataManager.m_GameRestore.m_Evasion;
      bool overBossLine = false;
      CurrentPanelHasEnemy = OnSelected(currentPanel, _select, out overBossLine);
    }
    // Starts the replay walk through SetNextWay; the guides are reset because no selection was
    // made by the player.
    UpdateLevelCellAndSetCurrent(tmp);
    ResetGuidObject();
    // Both flags stop the replay from healing or applying floor attributes a second time.
    RestoreMoveFinishMove = true;
    RestoreMoveBossFinishMove = true;
    Singleton<LevelPanelManager>.Instance.BattleEvasionFlag = SaveDataManager.m_GameRestore.m_Evasion;
    Singleton<LevelPanelManager>.Instance.QuestStepCount = SaveDataManager.m_GameRestore.m_QuestStepCount;
    return true;
  }

  // ボスパネル等現状延命処理を許容
  public bool UpdateLevelCellAndSetCurrent(Panel panel)
  {
    // Applies the panel to the current cell's window panel and begins walking it; returns false
    // when the current cell is outside the window.
    LevelPanel levelPanel = GetLevelPanel(Singleton<LevelCellManager>.Instance.CurrentX, Singleton<LevelCellManager>.Instance.CurrentY);
    if (levelPanel != null)
    {
      levelPanel.UpdateLevelCellAndSetCurrent(panel);
      SetNextWay();
      return true;
    }
    return false;
  }

  // セルデータの[Center]からボスパネルまでの距離
		// 0かプラスしか、いれこんじゃだめよ
  public int GetDistanceToBoss()
  {
		// Rows left from the center to ten rows before the map's end, never negative, e.g.
		// LevelSizeY 50 and center 35 gives 5, while center 45 gives 0.
		int boss_distance = Singleton<LevelCellManager>.Instance.LevelSizeY - centerY - 10;
		if( boss_distance < 0 )
		{
			boss_distance = 0;
		}

		return boss_distance;
  }

  // ラストバトルか
  public bool IsLastBattle(EnemyData enemyData = null)
  {
    // With no argument, the first arranged enemy decides; that list must hold at least one entry.
    if(enemyData == null)
    {
      enemyData = ClientData.m_EnemyArrange.enemies[0].enemyData;
    }

    bool isLastBattle = false;

    if (enemyData.Type == 46 || enemyData.Type == 51)
    {
      isLastBattle = true;
    }

    return isLastBattle;
  }

  public void LastBattleCheck()
  {
  }

  // セルデータの[Center]からボスパネルまでの距離
  public int GetDistanceToBossLine()
  {

    // Uses the last boss-line panel in array order, or 99 when the window has none, e.g. center 30
    // with no boss line gives 69.
    int centery = GetCenterY();

    int bosspos = 99;

    for (int i = 0; i < Panels.Length; i++)
    {
      // ボスパネルを見つけな
      if (Panels[i].IsBossLine() == true)
      {
        // ボスパネルの場所を記録
        bosspos = Panels[i].PosY();
      }
    }

    // ボスとの距離は、保存しておいたボスの場所から  中央を引けば出る。
    int boss_distance = bosspos - centery;

    return boss_distance;
  }

  /// <summary>
  /// Ends the quest on the map: closes selection, shows game over, freezes all party and enemy
  /// animations and parks the phase machine in MAP_GAME_OVER.
  /// </summary>
  private void GameOver_Map()
  {
    Singleton<CommentManager>.Instance.Action_GameOver();

    Singleton<SelectPanelManager>.Instance.DisableSelect();
    Singleton<QuestUIManager>.Instance.PlayGameOver();
    AppSingleton<GameStatusManager.StatusManager>.Instance.CurrentGameState = GameStatusManager.GameState.GameStateGameOver;

    // The pause delegates are created once and cached in static fields for reuse on later game
    // overs.
    if(td == null)
    {
      td = delegate (Character unit)
        {
          (unit).AnimeControl.PauseAnimation();
        };
    }
    Party.ForEachUnit(td);

    List<Enemy> enemyList = Singleton<EnemyManager>.Instance.enemyList;

    if(te == null)
    {
      te = delegate (Enemy enemy)
        {
          if (enemy.AnimeControl != null)
          {
            enemy.AnimeControl.PauseAnimation();
          }
        };
    }
    enemyList.ForEach(te);

    m_Phase = E_MOVE_STATE.MAP_GAME_OVER;
  }

	/// <summary>
	/// Shared across instances; each is set the first time GameOver_Map runs.
	/// </summary>
	private static Party.Action td = null;
	private static Action<Enemy> te = null;
}
