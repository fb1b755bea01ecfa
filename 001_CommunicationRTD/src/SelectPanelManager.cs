/*
 * Builds a PanelX by PanelY grid of SelectPanel objects from a prefab and keeps each row linked
 * left and right, with the rightmost panel of each row held in m_RightEndPanels. Up and down links
 * are rebuilt while the rows slide into place. Input calls AddFirstSelectedPanel and then
 * AddSelectedPanel to build a chain in selectedPanels; after each change the chain's soul cost is
 * priced through battlePanelManger, and the sound, chain counter and differ-counter icon are
 * updated. SendSelectedPanels passes the chain's classes to battlePanelManger and the skill
 * managers, then queues the chain so that UpdateSelectedPanel pops one panel per interval. Update
 * does nothing until RestoreFinish is set, and field or battle mode is switched by game-state
 * handlers that Start registers. The remaining public methods recolor, reshape or pop panels, and
 * the thunder requests they set are turned into effects in LateUpdate.
 */
using UnityEngine;

/// <summary>
/// このクラスの役割
/// ・パネルの配列試作
/// ・パネルの入れ替え
/// ・選ばれたパネルの管理
/// </summary>

public class SelectPanelManager : Singleton<SelectPanelManager>
{
	 /// <summary>
	 /// Every grid panel in creation order: row 0 (the lowest) first, left to right, so index = y *
	 /// PanelX + x. This array is never reordered here, even when panels are moved or relinked.
	 /// </summary>
	 private SelectPanel[] m_Panels;
    
	 /// <summary>
	 /// One entry per row. AlignPanels follows RightPanel from the stored entry to find the real
	 /// right end, so an entry only has to lie on that row's chain.
	 /// </summary>
	 public SelectPanel[] m_RightEndPanels;

	 /// <summary>
	 /// Sized for the whole grid, but only the first selectedPanelNum entries form the live chain.
	 /// Later entries keep stale panels that the pop sequence still reads after the chain count is
	 /// cleared.
	 /// </summary>
	 private SelectPanel[] selectedPanels;
	 public int selectedPanelNum;
    
	 /// <summary>
	 /// -1 means no pop sequence is running. Any value of 0 or more is the next chain index to pop,
	 /// and while it is set, AlignPanels and AddFirstSelectedPanel refuse to run.
	 /// </summary>
	 private int selectedPanelClearIndex = -1;
	 /// <summary>
	 /// Chain length captured by ResetSelectedPanels. It ends the pop sequence and bounds
	 /// SelectedPanelsNextSet.
	 /// </summary>
	 private int selectedPanelClearNum;
	 /// <summary>
	 /// Countdown to the next pop. It is not reset when a sequence is queued, so the first pop of a
	 /// later sequence waits for whatever time was left after the previous pop.
	 /// </summary>
	 private float selectPanelClearTime;
	 private Vector3 selectedCurrentPosition = Vector3.zero;
	 /// <summary>
	 /// When false, the connect line gets no vertex at the finger, and every segment is drawn in
	 /// the cancel color.
	 /// </summary>
	 private bool isSelectedCurrentPosition;
	
	 private bool canSelect = true;
	 /// <summary>
	 /// Starts true, so panels begin in field layout until the battle state handler runs.
	 /// </summary>
	 private bool isFieldMode = true;
    
	 public GameObject PanelObject;
    
	 [SerializeField]
	 private SelectPanelLineRenderer connectLineRenderer;
    
	 /// <summary>
	 /// Recomputed from screen width in AlignScreen before any panel is created, so the inspector
	 /// value is overwritten.
	 /// </summary>
	 public float m_PanelSize = 1f;
	 public float PanelSizeHeightScale = 0.9f;
	 /// <summary>
	 /// Multiplied by m_PanelSize in AlignScreen, so the inspector value acts as a factor of the
	 /// panel size.
	 /// </summary>
	 public float PanelScale = 1f;
	 public int PanelX = 4;
	 public int PanelY = 2;
	 /// <summary>
	 /// Fraction of the remaining distance covered per second by AlignPanels. For example, 2 at 60
	 /// fps moves each panel about 3.3% closer per frame.
	 /// </summary>
	 public float PanelAlignSpeed = 2f;
	 /// <summary>
	 /// AlignPanels runs while this is true and clears it once every panel has snapped to its slot.
	 /// MoveToLeftEnd sets it again.
	 /// </summary>
	 public bool m_isMoving = true;
    
	 /// <summary>
	 /// 0 gives the field layout of the class icons and 1 the battle layout. UpdatePanelSize moves
	 /// it toward the current mode.
	 /// </summary>
	 private float classObjectScaleInterpolater;

    [SerializeField]
    private BattlePanelManager battlePanelManger;
	 /// <summary>
	 /// Gates all of Update. Until it is set, panels neither align nor draw lines.
	 /// </summary>
	 public bool RestoreFinish = false;

	 public int turnCount { get { return TurnCount; } }
	 /// <summary>
	 /// Starts at 8 and is only changed by AddTurnCount.
	 /// </summary>
	 private int TurnCount = 8;

	 /// <summary>
	 ///	フラグ系
	 /// </summary>

	 public bool m_IsDifferentPanelAttack;
	 /// <summary>
	 /// Set together with m_IsDifferentPanelAttack whenever a chain mixes classes, and reset from
	 /// CheckIsDifferentPanel when the chain is sent.
	 /// </summary>
	 public bool m_IsEnemyLogicCounter;

	 public bool m_AlignPanelsStop;

	 public bool TutorialEnd;
	 private bool mb_LastQuest = false;
	 /// <summary>
	 /// Setting this also turns panel alignment off for the last quest and back on otherwise,
	 /// through mb_PanelReload.
	 /// </summary>
	 public bool lastQuest { 
		 get { return mb_LastQuest; }
		 set { 
			 mb_LastQuest = value;
			 mb_PanelReload = !mb_LastQuest;
			 } 
	 }

	//雷エフェクトの生成リクエストフラグ
	private bool m_RequestThunderUpper = false;
	/// <summary>
	/// Thunder requests are collected during the frame, and StartThunderEffect consumes them in
	/// LateUpdate, so several requests in one frame give one effect per row.
	/// </summary>
	private bool m_RequestThunderLower = false;
	
	private bool mb_PanelReload = true;

	private bool m_SelectedPanelDiffer = false;
	private bool m_EnablePanelDifferCounter = false;
	[SerializeField] private GameObject m_PanelDifferCounterIcon;
	/// <summary>
	/// True only when the target enemy has the panel-differ counter pattern and the current chain
	/// mixes classes.
	/// </summary>
	public bool EnablePanelDifferCounter() { return m_EnablePanelDifferCounter && m_SelectedPanelDiffer; }

	// <summary>
	//	外部アクセス関数
	/// </summary>
	//	選択パネルの総数
	public int clearPanelNum
	{
		get { return selectedPanelClearNum; }
	}

	
	public bool GetDragging()
	{
		// Stops at the first non-null panel that is dragging, so the result is true if any panel
		// is dragging.
		bool flg = false;
		for( int i = 0; i < m_Panels.Length; i++ )
		{
			if( m_Panels[i] != null )
			{
				flg = m_Panels[i].isDragging;
				if( flg == true ){ break; }
			}
		}
		return flg;
	}

	public void UnLoad()
	{
		// Drops every panel, line renderer and prefab reference. battlePanelManger is unloaded
		// before its own reference is cleared.
		for( int i = 0; i < m_Panels.Length; i++ )
		{
			m_Panels[i] = null;
		}

		for( int i = 0; i < m_RightEndPanels.Length; i++ )
		{
			m_RightEndPanels[i] = null;
		}

		for( int i = 0; i < selectedPanels.Length; i++ )
		{
			selectedPanels[i] = null;
		}
		connectLineRenderer = null;
		
		battlePanelManger.UnLoad();
		battlePanelManger = null;
		PanelObject = null;
	}

	public void AddTurnCount()
	{
		// Adds one to the count that the turnCount property returns.
		TurnCount++;
	}

	// Use this for initialization
	protected override void Awake()
	{
		base.Awake();
	}

	void Start()
	{
		// AlignScreen has to run first, because it sets the m_PanelSize and PanelScale values that
		// CreatePanels uses for positions and scale. CreateLines then receives the final size.
		AlignScreen();
		CreatePanels();
		DisableSelect();
		battlePanelManger.CreateLines(PanelX, PanelY, m_PanelSize, PanelSizeHeightScale);
		AppSingleton<GameStatusManager.StatusManager>.Instance.AddChangeGameStateHandler(GameStatusManager.GameState.GameStateField, ChangeGameStateFieldHandler);
		AppSingleton<GameStatusManager.StatusManager>.Instance.AddChangeGameStateHandler(GameStatusManager.GameState.GameStateBattle, ChangeGameStateBattleHandler);
	}

	protected override void OnDestroy()
	{
		// The status manager may already be gone during teardown, so the handlers are only removed
		// when an instance exists.
		if (AppSingleton<GameStatusManager.StatusManager>.Instance != null)
		{
			AppSingleton<GameStatusManager.StatusManager>.Instance.RemoveChangeGameStateHandler(GameStatusManager.GameState.GameStateField, ChangeGameStateFieldHandler);
			AppSingleton<GameStatusManager.StatusManager>.Instance.RemoveChangeGameStateHandler(GameStatusManager.GameState.GameStateBattle, ChangeGameStateBattleHandler);
		}
		base.OnDestroy();
	}

	void Update()
	{
		if( RestoreFinish == true )
		{
			// Alignment runs only while panels are still moving and reloading is not turned off by
			// lastQuest.
			if( m_isMoving && mb_PanelReload ){AlignPanels();}
			// The dotted guide lines are drawn only in battle mode, once the panels have settled
			// and selection is allowed.
			if(m_isMoving == false && canSelect == true && isFieldMode == false){
				UpdateDottedLine();
			}
			UpdateConnectLine();
			UpdatePanelSize();
			UpdateSelectedPanel();

			if(AppSingleton<GameStatusManager.StatusManager>.Instance.CurrentGameState == GameStatusManager.GameState.GameStateBattle) {
				UpdateUnitBrightness();
			}
		}
	}
	
	void LateUpdate()
	{
		// Runs after every Update, so thunder requests made anywhere this frame are emitted
		// together.
		StartThunderEffect();
	}



	public void InitPanel()
	{
		// All panels are initialised first. The used flags are cleared in a second pass
		// afterwards.
		for( int i = 0 ; i < m_Panels.Length ; i ++ )
		{
			if( m_Panels[i] != null )
			{
				m_Panels[i].Init();
			}
		}
		for( int i = 0 ; i < m_Panels.Length ; i ++ )
		{
			if( m_Panels[i] != null )
			{
				m_Panels[i].mb_Used = false;
			}
		}
	}

	public int GetActivePanelNum()
	{
		// Counts panels whose data is not locked. SetSystemLock locks or unlocks every panel
		// together.
		int cnt = 0;
		foreach( SelectPanel panel in m_Panels )
		{
			if( panel.PanelData.Lock == false )
			{
				cnt ++;
			}
		}
		return cnt;
	}

	//selectedPanels:
	//パネルがもつ属性とキャラクターが呼応していれば、バトルに移る時点でキャラクターの表情や明るさが変化する処理
	private void UpdateUnitBrightness()
	{
		// Each party unit that is not jumping brightens if it can attack any class in the chain;
		// otherwise its color returns to normal. The shared brightness counter advances when at
		// least one unit brightened, and it is reset otherwise.
		bool flg = false;
		bool unitflg = false;
		Party.ForEachUnit( ( Character unit ) =>
		{
			unitflg = false;
			if(unit.CharaData.IsJumpping() == false)
			{
				for(int i=0; i<selectedPanelNum; i++)
				{
					if(unit.CharaData.IsCanAttackClass(selectedPanels[i].PanelData.CharacterClass))
					{
						unit.PlayAnimation_Brightness();
						flg = true;
						unitflg = true;
						break;
					}
				}
			}
			if( unitflg == false )
			{
				unit.ChangeNormalColor();
			}
		});
		if(flg)
		{
			Character.AddBrightnessCount();
		}
		else
		{
			Character.ResetBrightnessParam();
		}
	}
	
	private void UpdatePanelSize()
	{
		// The interpolator moves at the given speed per second toward 0 in field mode and toward 1
		// in battle mode, then is clamped. For example, a speed of 2 completes the switch in half
		// a second.
		if(isFieldMode)
		{
			if(classObjectScaleInterpolater > 0)
			{
				classObjectScaleInterpolater -= GlobalDefines.SelectPanelClassSpriteScaleChangeSpeed * Time.deltaTime;
			}
		}
		else
		{
			if(classObjectScaleInterpolater < 1)
			{
				classObjectScaleInterpolater += GlobalDefines.SelectPanelClassSpriteScaleChangeSpeed * Time.deltaTime;
			}		
		}
		classObjectScaleInterpolater = Mathf.Clamp01(classObjectScaleInterpolater);
		Vector3 classSpritePos = Vector3.Lerp(GlobalDefines.SelectPanelFieldClassSpritePosition, GlobalDefines.SelectPanelBattleClassSpritePosition, classObjectScaleInterpolater);
		// The class icon is pushed 480 units in z, and every panel is pinned at z -480 below.
		classSpritePos.z += 480f;

		foreach(SelectPanel panel in m_Panels)
		{
			panel.SetClassObjectPositionAndScale(classSpritePos, classObjectScaleInterpolater);
			Vector3 panelPos = panel.PanelObject.transform.localPosition;
			panelPos.z = -480f;
			panel.PanelObject.transform.localPosition = panelPos;
		}
	}

	private void UpdateSelectedPanel()
	{
		// Pops one chain panel per SelectPanelBattleDisappearTime. Adding the interval to the
		// timer, instead of assigning it, keeps the overshoot: a timer of -0.01 with an interval
		// of 0.1 becomes 0.09.
		if(selectedPanelClearIndex >= 0)
		{
			selectPanelClearTime -= Time.deltaTime;
			if(selectPanelClearTime <= 0f)
			{

                // During a tutorial, each pop also confirms the tutorial dialog.
                if (TutorialManager.Instance != null)
                    TutorialManager.m_TutoDialog.ClickOK();
				selectPanelClearTime += GlobalDefines.SelectPanelBattleDisappearTime;
				SelectPanel panel = selectedPanels[selectedPanelClearIndex];
				ParticleManager.Instance.PlayEffectDiv1(panel, false);
				panel.PopPanel();
				selectedPanelClearIndex++;
				// After the last captured panel pops, the sequence ends, which lets AlignPanels
				// and new selections run again.
				if(selectedPanelClearIndex >= selectedPanelClearNum)
				{
					selectedPanelClearIndex = -1;
					selectedPanelClearNum = 0;
					BattleManager.Instance.PanelCopyFlg = false;
				}
			}
		}
	}

	/// <summary>
	/// Aligns object in client coordinate system.
	/// アスペクト比に合わせて、横長になるようにデータを書き換える処理。
	/// この処理をいれることによって、どのアスペクト比でも画面端ベースでパネルのx座標を配置できます。
	/// </summary>
	private void AlignScreen()
	{
		// Sizes one panel so that PanelX panels span 2 * WidthRatio. For example, a WidthRatio of
		// 1.5 with PanelX 4 gives 0.75. The collider uses fixed multiples of 4 by 2 panels,
		// centred one panel up.
		m_PanelSize = ScreenInfo.WidthRatio * 2.0f / PanelX;
		BoxCollider myBoxCollider = collider as BoxCollider;
		myBoxCollider.size = new Vector3(m_PanelSize * 4f, m_PanelSize * 2f, 0.02f);
		myBoxCollider.center = new Vector3(0f, m_PanelSize, 0.0f);
		PanelScale *= m_PanelSize;
	}

	/// <summary>
	/// Instantiates the grid, links each row left to right, and records the rightmost panel of
	/// every row.
	/// </summary>
	private void CreatePanels()
	{
		m_Panels = new SelectPanel[PanelX * PanelY];

		// 右列パネルを記録しておく配列を作る
		m_RightEndPanels = new SelectPanel[PanelY];
      
		// 選択中のパネルを記録しておく配列を作る
		selectedPanels = new SelectPanel[PanelX * PanelY];

		// The start point is one slot left of the leftmost column's final x. For example, size
		// 0.75 and PanelX 4 give -1.125 - 0.75 = -1.875. Each row spawns all its panels at this
		// point, and AlignPanels later spreads them to their slots.
		Vector3 left = new Vector3(-0.5f * m_PanelSize * (PanelX - 1) - m_PanelSize, 0.5f * m_PanelSize * PanelSizeHeightScale, 0f);
		Vector3 right = new Vector3(m_PanelSize, 0f, 0f);
		Vector3 up = new Vector3(0f, m_PanelSize * PanelSizeHeightScale, 0f);

		left = transform.TransformPoint(left);
		right = transform.TransformDirection(right);
		up = transform.TransformDirection(up);

		int index = 0;
		Vector3 position = left;
		for(int y = 0; y < PanelY; y++)
		{
			SelectPanel targetRightEndPanel = null;
			for(int x = 0; x < PanelX; x++)
			{
				GameObject obj = Instantiate(PanelObject, position, Quaternion.identity) as GameObject;
				obj.transform.parent = transform;
				obj.transform.localScale = new Vector3(PanelScale, PanelScale, 0.02f);
				m_Panels[index] = obj.GetComponent<SelectPanel>();
				// Each new panel links to the previous one in the row, so after the inner loop
				// targetRightEndPanel is that row's rightmost panel.
				m_Panels[index].LeftPanel = targetRightEndPanel;
				if(targetRightEndPanel != null)
				{
					targetRightEndPanel.RightPanel = m_Panels[index];
				}
				targetRightEndPanel = m_Panels[index];
				index++;
			}
			m_RightEndPanels[y] = targetRightEndPanel;

			// Rows stack upward by one scaled panel height, so row 0 is the lowest.
			left += up;
			position = left;

		}

		// Registers every child widget with this object's UIPanel so that they draw as part of it.
		UIPanel parentPanel = GetComponent<UIPanel>();
		foreach (UIWidget w in GetComponentsInChildren<UIWidget>())
			parentPanel.AddWidget(w);
	}

	public void SetSystemLock(bool flg)
	{
		foreach( SelectPanel panel in m_Panels )
		{
			panel.PanelData.Lock = flg;
			// A locked panel also loses its collider, so it cannot be touched.
			panel.gameObject.collider.enabled = !flg;
		}
		systemlock = flg;
	}

	public bool systemlock = false;

	public bool CanSelect()
	{
		return canSelect;
	}

	public void EnableSelect()
	{
        Debug.LogWarning(">PanelSelect Enable");
		// Tells every panel, passing the current mode so that each can adjust its look.
		canSelect = true;
		foreach(SelectPanel panel in m_Panels)
		{
			panel.OnEnableSelect(isFieldMode);
		}
	}

	public void DisableSelect()
	{
		canSelect = false;
		foreach(SelectPanel panel in m_Panels)
		{
			panel.OnDisableSelect(isFieldMode);
		}
		// Disabling selection also hides the guide lines that UpdateDottedLine draws.
		battlePanelManger.HideLines();
	}

	public bool IsFieldMode()
	{
		return isFieldMode;
	}
	
	private void ChangeGameStateFieldHandler(GameStatusManager.GameState oldState)
	{
		// Every panel is told the new mode, and UpdatePanelSize starts moving the class icons to
		// the field layout.
		isFieldMode = true;

		foreach(SelectPanel panel in m_Panels)
		{
			panel.ChangeMode(isFieldMode);
		}
	}

	private void ChangeGameStateBattleHandler(GameStatusManager.GameState oldState)
	{
		// The switch to battle mode is what lets Update draw the dotted lines and brighten units.
		isFieldMode = false;

		foreach(SelectPanel panel in m_Panels)
		{
			panel.ChangeMode(isFieldMode);
		}
	}

	public void MoveToLeftEnd(SelectPanel panel)
	{
		// Puts the panel two sizes left of its right neighbour, which is one slot left of its
		// final place, so alignment slides it in. For example, a neighbour at 0.375 with size 0.75
		// gives -1.125. Setting m_isMoving restarts alignment.
		Vector3 position = panel.gameObject.transform.position;
		if(panel.RightPanel != null)
		{
			position.x = panel.RightPanel.transform.position.x - m_PanelSize * 2;
		}
		else
		{
			position.x = -0.5f * m_PanelSize * (PanelX - 1) - m_PanelSize;
		}
		panel.gameObject.transform.position = position;
		m_isMoving = true;
	}

	private void AlignPanels()
	{
		// Alignment is paused while a pop sequence runs or m_AlignPanelsStop is set.
		if(m_AlignPanelsStop || selectedPanelClearIndex >= 0) return;

		bool isAllMoved = true;
		for(int y = 0; y < PanelY; y++)
		{
			SelectPanel rightPanel = m_RightEndPanels[y];
			SelectPanel panel;
			if(rightPanel.mb_Used)
			{
				rightPanel.mb_Used = false;
			}
			// Finds the row's current right end by following RightPanel, because linking outside
			// this class can change which panel is last.
			for(panel = rightPanel; panel.RightPanel != null; panel = panel.RightPanel){}
			m_RightEndPanels[y] = panel;
			
			// Slot x values run leftward from 0.5 * size * (PanelX - 1). For example, size 0.75
			// and PanelX 4 give 1.125, 0.375, -0.375 and -1.125.
			float disX = 0.5f * m_PanelSize * (PanelX - 1);
			while(panel != null)
			{
				Vector3 position = panel.gameObject.transform.localPosition;
				// Each frame moves a panel a fraction s of its remaining distance, and snaps it to
				// the slot once the step is below 0.0001.
				float s = Mathf.Clamp01(PanelAlignSpeed * Time.deltaTime);
				float x = position.x * (1f - s) + disX * s;
				if(Mathf.Abs(position.x - x) < 0.0001f)
				{
					position.x = disX;
				}
				else
				{
					position.x = x;
					isAllMoved = false;
				}
				panel.gameObject.transform.localPosition = position;
               
				panel = panel.LeftPanel;
				disX -= m_PanelSize;
			}
		}

		// Rebuilds the Up and Down links column by column from the right ends of adjacent rows.
		// ChangeClassPanel_Row depends on these links.
		for(int y = 1; y < PanelY; y++)
		{
			SelectPanel downPanel = m_RightEndPanels[y - 1];
			SelectPanel upPanel = m_RightEndPanels[y];
			while(upPanel != null)
			{
				upPanel.DownPanel = downPanel;
				downPanel.UpPanel = upPanel;
				upPanel = upPanel.LeftPanel;
				downPanel = downPanel.LeftPanel;
			}
		}

		m_isMoving = !isAllMoved;
	}

	private void UpdateDottedLine()
	{
		if(selectedPanelNum > 0)
		{
			// Passes the last chain panel (or null) and the soul left after the chain's cost.
			battlePanelManger.UpdateLines(selectedPanels[selectedPanelNum - 1], m_RightEndPanels, (Party.Soul - GetSoulCount()));
		}
		else
		{
			battlePanelManger.UpdateLines(null, m_RightEndPanels, (Party.Soul - GetSoulCount()));
		}
		battlePanelManger.ShowLines();
	}

	public bool AddFirstSelectedPanel(SelectPanel panel)
	{
		// Refused while a pop sequence runs. Otherwise any existing chain is cleared and this
		// panel starts a new one.
		if(selectedPanelClearIndex >= 0)
		{
			return false;
		}
		ClearSelectedPanels();
		selectedPanels[selectedPanelNum] = panel;
		selectedPanelNum++;
		ParticleManager.Instance.PlayEffectPut(panel.transform.position);

		m_SelectedPanelDiffer = false;

		BattleManager factory = BattleManager.Instance;
		Enemy enemy = factory != null ? factory.targetEnemy : null;
		EnemyAttackLogicManager.AtkLogicManager manager = enemy != null ? enemy.attackLogicManager : null;
		// Each link in the chain is null-checked, so the counter is off when there is no battle
		// manager, no target enemy or no logic manager.
		m_EnablePanelDifferCounter = manager != null && manager.IsAttackPatternActive(Enemy.AttackPattern.PANEL_DIFFER_COUNTER);
		UpdatePanelDifferCounterIcon();

		return true;
	}

	public bool AddSelectedPanel(SelectPanel panel)
	{
		int i;

		// A chain has to be started by AddFirstSelectedPanel first.
		if(selectedPanelNum == 0){ return false; }

		UIStatusManager.Instance.SetPlayerUIEnable( false );


		// A panel already in the chain is accepted without being added. If it is the
		// second-to-last, the drag has backtracked and the last panel is dropped.
		for(i = 0; i < selectedPanelNum; i++)
		{
			// 現時点ですでにそのパネルが含まれているのであれば
			if( selectedPanels[i] == panel )
			{
				// 新たにつながっているパネルが1個だけ減る形であれば
				if( i == (selectedPanelNum - 2) )
				{
					// 接続解除を行う
					int j;
					for(j = i + 1; j < selectedPanelNum; j++)
					{
						selectedPanels[j].isConnected = false;
					}
					selectedPanelNum = i + 1;
					SoundManager.Instance.PlaySE(SoundManager.SEID.SEIDPanelDisconnect);
					BattleManager.Instance.m_Chain.CountDown();
					BattleManager.Instance.m_Chain.SetSoul(GetSoulCount());
					m_SelectedPanelDiffer = CheckIsDifferentPanel();
					UpdatePanelDifferCounterIcon();
					UpdateSelectedClassPanel();
				}
				return true;
			}
		}

		Vector3 delta = selectedPanels[selectedPanelNum - 1].gameObject.transform.position - panel.gameObject.transform.position;
		float dist = delta.magnitude;
		// Accepts only nearby panels. With size 1, a side neighbour is 1 away, the panel above is
		// 0.9 away and a diagonal is about 1.35 away, so all pass; a panel two columns over is 2
		// away and fails.
		if(dist > m_PanelSize * 1.5f)
		{
			return false;
		}

		selectedPanels[selectedPanelNum] = panel;
		selectedPanelNum++;

		// The panel is appended first so the soul cost includes it, and it is removed again if the
		// party cannot pay.
		int soulCount = GetSoulCount();
		if(soulCount > Party.Soul)
		{
			selectedPanelNum--;
			return false;
		}
		// After the increment, index selectedPanelNum - 2 is the previous panel, so this compares
		// the new panel with its predecessor.
		if(panel.PanelData.CharacterClass == selectedPanels[selectedPanelNum - 2].PanelData.CharacterClass)
		{
			SoundManager.Instance.PlaySE(SoundManager.SEID.SEIDPanelConnect);
		}
		else
		{
			SoundManager.Instance.PlaySE(SoundManager.SEID.SEIDPanelConnectWeak);
			if(!Party.SoulFreeFlg && !PassiveSkillManager.GetLifeSoulFree())
			{
				// Shows a one-soul loss counter unless soul is free for the party or through a
				// passive skill.
				UICounterFactory.SoulSubCreate(1, false);
			}
			m_IsDifferentPanelAttack = true;
			m_IsEnemyLogicCounter = true;
		}
		BattleManager.Instance.m_Chain.SetSoul(GetSoulCount());
		BattleManager.Instance.m_Chain.CountUp();
		ParticleManager.Instance.PlayEffectPut(panel.transform.position);

		m_SelectedPanelDiffer = CheckIsDifferentPanel();
		UpdatePanelDifferCounterIcon();
		UpdateSelectedClassPanel();

		return true;
	}

	public bool AddSelectedPanel_ForSkill(SelectPanel panel)
	{
		// Appends without checking adjacency, duplicates or soul, and only flags a mixed-class
		// attack against the previous panel.
		SelectPanel oldPanel = null;
		if(selectedPanelNum > 0)
		{
			oldPanel = selectedPanels[selectedPanelNum - 1];
		}

		selectedPanels[selectedPanelNum] = panel;
		selectedPanelNum++;

		if(oldPanel != null && (oldPanel.PanelData.CharacterClass != panel.PanelData.CharacterClass))
		{
			m_IsDifferentPanelAttack = true;
			m_IsEnemyLogicCounter = true;
		}

		return true;
	}

	public void ClearSelectedPanels()
	{
		// Disconnects the chain. The entries stay in selectedPanels, so a queued pop sequence can
		// still read them.
		for(int i = 0; i < selectedPanelNum; i++)
		{
			selectedPanels[i].isConnected = false;
		}
		selectedPanelNum = 0;

		m_SelectedPanelDiffer = false;
		UpdatePanelDifferCounterIcon();
	}

	public void ClearSelectedPanelAll()
	{
		// Same as ClearSelectedPanels, but also ends each chain panel's dragging state.
		for(int i = 0; i < selectedPanelNum; i++)
		{
			selectedPanels[i].isConnected = false;
			selectedPanels[i].isDragging = false;
		}
		selectedPanelNum = 0;

		m_SelectedPanelDiffer = false;
		UpdatePanelDifferCounterIcon();
	}

	public void ResetSelectedPanels()
	{
		// Queues the current chain for popping. It has to run before ClearSelectedPanels, while
		// selectedPanelNum still holds the chain length.
		selectedPanelClearIndex = 0;
		selectedPanelClearNum = selectedPanelNum;
	}
	
	public void AddSelectedCurrentPosition(Vector3 pos)
	{
		// Stores the finger position that UpdateConnectLine uses as the final vertex.
		selectedCurrentPosition = pos;
		isSelectedCurrentPosition = true;
	}

	public void ClearSelectedCurrentPosition()
	{
		isSelectedCurrentPosition = false;
	}

	public bool SendSelectedPanels()
	{
		if(selectedPanelNum == 0){ return false; }

		// Copies the chain's classes, counts its special panels, and runs the send logic before
		// the chain is cleared.
		GlobalDefines.PANEL_ACTION_CLASS[] panelArray = new GlobalDefines.PANEL_ACTION_CLASS[selectedPanelNum];
		for(int i = 0; i < selectedPanelNum; i++)
		{
			panelArray[i] = selectedPanels[i].PanelData.CharacterClass;
		}

		int spPanelNum = 0;
		for(int i = 0; i < selectedPanelNum; i++)
		{
			if( selectedPanels[i].isSpPanel == true )
			{
				spPanelNum ++;
			}
		}
		OnSendSelectedPanels_SkillProcess( panelArray, selectedPanelNum, spPanelNum );

		ResetSelectedPanels();
		ClearSelectedPanels();
		// Nextを前に詰めるよ
		SelectPanelManager.Instance.SelectedPanelsNextSet();
		return true;
	}

	private void OnSendSelectedPanels_SkillProcess(
		GlobalDefines.PANEL_ACTION_CLASS[] panelArray,
		int selectedPanelNum,
		int spPanelNum )
	{
		// The parameter selectedPanelNum hides the field. CheckIsDifferentPanel still reads the
		// field, which holds the same value when called from SendSelectedPanels.
		m_IsDifferentPanelAttack = CheckIsDifferentPanel();		// アタックする前にチェックしておく
		m_IsEnemyLogicCounter = m_IsDifferentPanelAttack;

		// 他属性攻撃＆パネルリンク数に依存するパッシブスキルの処理
		PassiveSkillManager.OnSelectedPanels(panelArray, selectedPanelNum);

		// While time is stopped, the classes go to the additive batch and the chain display fades
		// out.
		if( BattleManager.Instance.TimeStopFlg == true )
		{
			battlePanelManger.SendClassPanelsAdd(panelArray, selectedPanelNum);
			BattleManager.Instance.m_Chain.FadeOut( false );
		}
		else
		{
			battlePanelManger.SendClassPanels(panelArray, selectedPanelNum);
		}

		// パッシブスキル搭載のスラッシュに対してパネルのリンク数を適用する
		PassiveSkillManager.SetSlashPanelLinkNum( selectedPanels, selectedPanelNum );

		// バトル前パネルスキル発動
		PanelSkillManager.Instance.ExecPanelSkill( PanelSkillManager.SkillPhase.BATTLE,
			spPanelNum, selectedPanelNum );
	}

	public bool SendBattlePanels()
	{
		if(selectedPanelNum == 0){ return false; }

		// Sends the current chain without clearing it, and refuses during time stop.
		if( BattleManager.Instance.TimeStopFlg == true){ return false; }

		GlobalDefines.PANEL_ACTION_CLASS[] panelArray = new GlobalDefines.PANEL_ACTION_CLASS[selectedPanelNum];
		for(int i = 0; i < selectedPanelNum; i++)
		{
			panelArray[i] = selectedPanels[i].PanelData.CharacterClass;
		}

		battlePanelManger.SendClassBattlePanels(panelArray, selectedPanelNum);

		return true;
	}
	
	public int GetSoulCount()
	{
		// Costs nothing for an empty chain or while life soul is free. Otherwise the cost comes
		// from battlePanelManger.
		if(selectedPanelNum == 0){ return 0; }

		if( PassiveSkillManager.GetLifeSoulFree() == true ){ return 0; }

		GlobalDefines.PANEL_ACTION_CLASS[] panelArray = new GlobalDefines.PANEL_ACTION_CLASS[selectedPanelNum];
		for(int i = 0; i < selectedPanelNum; i++)
		{
			panelArray[i] = selectedPanels[i].PanelData.CharacterClass;
		}

		return battlePanelManger.GetSoulCount(panelArray, selectedPanelNum);
	}

	// 選択中のパネルに違う属性が含まれているか
	public bool CheckIsDifferentPanel()
	{
		// Compares each entry with the one before it, so any change of class along the chain
		// returns true.
		GlobalDefines.PANEL_ACTION_CLASS chk_class = selectedPanels[0].PanelData.CharacterClass;

		for(int i = 0; i < selectedPanelNum; i++)
		{
			if( chk_class != selectedPanels[i].PanelData.CharacterClass )
			{
				// 違う属性があるのでTrue
				return true;
			}
			chk_class = selectedPanels[i].PanelData.CharacterClass;
		}

		// １属性しか繋がっていない
		return false;
	}

	// 何とつながっているかはもう関係ありません
	private void UpdateConnectLine()
	{
		// Each vertex is colored from the previous panel's class. Without a finger position every
		// vertex uses the cancel color, and with no chain the vertex count is 0.
		int count = selectedPanelNum;
		if(selectedPanelNum > 0)
		{
			GlobalDefines.PANEL_ACTION_CLASS prevClass = selectedPanels[0].PanelData.CharacterClass;
			for(int y = 0; y < selectedPanelNum; y++)
			{
				
				GlobalDefines.PANEL_ACTION_CLASS currentClass = selectedPanels[y].PanelData.CharacterClass;
				
				Color color = GlobalDefines.SelectPanelLineCancelColor;
				
				if(isSelectedCurrentPosition){
					if(EnablePanelDifferCounter()){
						color = GlobalDefines.SelectPanelLineConnectDifferentClassColor2;
					}else if(prevClass == currentClass){
						color = GlobalDefines.SelectPanelLineConnectSameClassColor;
					}else{
						color = GlobalDefines.SelectPanelLineConnectDifferentClassColor;
					}
				}
				
				connectLineRenderer.SetPosition(y, selectedPanels[y].GetClassIconPosition(), color);
				prevClass = currentClass;
			}
			// ドラッグ中の指にも線を引く
			if(count < PanelX * PanelY && isSelectedCurrentPosition)
			{
				connectLineRenderer.SetPosition(count, selectedCurrentPosition, GlobalDefines.SelectPanelLineCancelColor);
				count++;
			}
		}

		if(connectLineRenderer != null)
		{
			connectLineRenderer.SetVertexCount(count);
		}

	}
	//--------------------------------------------------------------------------------------------------
	public void ChangeClassPanel(GlobalDefines.PANEL_ACTION_CLASS src, GlobalDefines.PANEL_ACTION_CLASS dest)
	{
		// Both thunder rows are requested, and every panel whose class equals src is changed to
		// dest.
		m_RequestThunderUpper = true;
		m_RequestThunderLower = true;
		if(src == dest)
		{
			foreach(SelectPanel target in m_Panels)
			{
				target.PanelData.CharacterClass = dest;
				target.UpdatePanel();
			}
		}
		foreach(SelectPanel target in m_Panels)
		{
			if(target.PanelData.CharacterClass == src)
			{
				target.PanelData.CharacterClass = dest;
				target.UpdatePanel();
			}
		}
	}

	//パネルの配置変更. Numの設定に基づいて、パネルの配置を新たに配置しなおします.
	private bool[] SelectPanelRandom(int num)
	{
		// Returns a mask with the first num slots set, which is all of them when num is at least
		// the length and none when num is 0 or less. It is then shuffled with len * 3 swaps.
		int len = m_Panels.Length;
		bool[] list = new bool[len];
		
		//前方に入れ替えるパネルを配置しておく
		for( int j = 0; j < len; j ++ )
		{
			list[j] = ( j<num ? true : false );
		}
		
		//テーブルをシャッフル
		int roop = len*3;
		bool temp;
		int rnd_i;
		int rnd_j;
		for( int i = 0; i < roop ; i ++ )
		{
			rnd_i = UnityEngine.Random.Range(0, len);
			// An offset of 1 to len-1 makes rnd_j differ from rnd_i. For example, with len 8,
			// rnd_i 6 and offset 3, rnd_j is 9 % 8 = 1.
			rnd_j = (UnityEngine.Random.Range(1, len) + rnd_i) % len;		//ランダムの範囲が被らないようにする工夫

			temp = list[rnd_i];
			list[rnd_i] = list[rnd_j];
			list[rnd_j] = temp;
		}
		
		return list;
	}
	
	//指定された数のパネルを入れ替える. パネルの移動は無し
	public void ChangeClassPanel(GlobalDefines.PANEL_ACTION_CLASS dest, int num)
	{
		// Chain panels first advance to their next data, then a random set of num panels changes
		// to dest.
		m_RequestThunderUpper = true;
		m_RequestThunderLower = true;

		if(selectedPanelNum >= 0)
		{
			SelectPanel nextPanel;
			for(int i=0; i<selectedPanelNum; ++i)
			{
				nextPanel = selectedPanels[i]; 
				nextPanel.SetNextPanel();
			}
		}

		bool[] list = SelectPanelRandom( num );
		
		int len = m_Panels.Length;
		for(int i = 0; i < len; i++)
		{
			if(list[i])
			{
				SelectPanel target = m_Panels[i];
				target.ChangeClass(dest);
				target.UpdatePanel();
			}
		}
	}
	
	//指定された行を入れ替える.
	public void ChangeClassPanel_Row(GlobalDefines.PANEL_ACTION_CLASS dest, bool isUpper)
	{
		// The upper row is the panels with no UpPanel and the lower row those with no DownPanel.
		// This relies on the links AlignPanels built. Using |= keeps any earlier request from the
		// same frame.
		m_RequestThunderUpper |= isUpper;
		m_RequestThunderLower |= !isUpper;
		
		if(selectedPanelNum >= 0)
		{
			for(int i=0; i<selectedPanelNum; ++i)
			{
				if( isUpper && selectedPanels[i].UpPanel == null )
				{
					selectedPanels[i].SetNextPanel();
				}
				else if( !isUpper && selectedPanels[i].DownPanel == null )
				{
					selectedPanels[i].SetNextPanel();
				}
			}
		}
		
		int len = m_Panels.Length;
		for(int i = 0; i < len; i++)
		{
			SelectPanel panel = m_Panels[i];
			
			if( isUpper && panel.UpPanel == null )
			{
				panel.ChangeClass(dest);
				panel.UpdatePanel();
			}
			else if( !isUpper && panel.DownPanel == null )
			{
				panel.ChangeClass(dest);
				panel.UpdatePanel();
			}
		}
	}
	
	//指定された数だけパネルを選択する
	public void SelectPanelRandom_ForSkill(int num)
	{
		// Adds the masked panels to the chain in grid order, not in shuffled order.
		bool[] list = SelectPanelRandom( num );

		int len = m_Panels.Length;
		for(int i = 0; i < len; i++)
		{
			if(list[i])
			{
				SelectPanel target = m_Panels[i];
				this.AddSelectedPanel_ForSkill(target);
			}
		}
	}

	//エフェクトの生成を行う. EndFrameのタイミングで走らせる必要あり.
	private void StartThunderEffect()
	{
		// The upper effect sits 0.47 above this object and the lower one 0.15 above, both 1 unit
		// nearer in z. Each request is cleared after use.
		if(m_RequestThunderUpper == true)
		{
			ParticleManager.Instance.CreateAutoDestroyParticle(EffectData.EffectID.THUNDER,
				new Vector3(base.transform.position.x, base.transform.position.y + 0.47f, base.transform.position.z - 1.0f), false);
			m_RequestThunderUpper = false;
		}
		if(m_RequestThunderLower == true)
		{
			ParticleManager.Instance.CreateAutoDestroyParticle(EffectData.EffectID.THUNDER,
				new Vector3(base.transform.position.x, base.transform.position.y + 0.15f, base.transform.position.z - 1.0f), false);
			m_RequestThunderLower = false;
		}
	}

	/******************************************************************************/
	/*		上書きシャッフル															 */
	/******************************************************************************/
	// 全パネル変化させる
	public void DebugAllChange()
	{
		// Random.Range(0, 5) gives classes 0 to 4 and Random.Range(0, 11) gives ways 0 to 10. Both
		// thunder effects play at once.
		ParticleManager.Instance.CreateAutoDestroyParticle(EffectData.EffectID.THUNDER,
			new Vector3(base.transform.position.x, base.transform.position.y + 0.47f, base.transform.position.z - 1.0f), false);
		ParticleManager.Instance.CreateAutoDestroyParticle(EffectData.EffectID.THUNDER,
			new Vector3(base.transform.position.x, base.transform.position.y + 0.15f, base.transform.position.z - 1.0f), false);
		
		foreach(SelectPanel target in m_Panels)
		{
			target.PanelData.CharacterClass = (GlobalDefines.PANEL_ACTION_CLASS)(byte)Random.Range(0, 5/*4, パネル属性 5種に変更*/);
			target.PanelData.WayIndex = Random.Range(0, 11);
			target.PanelData.SetWayIndex(target.PanelData.WayIndex);
			target.UpdatePanel();
		}
		
		return;
	}

	/// <summary>
	/// パネル変更処理
	/// 画面内のパネルが同色で埋め尽くされるのは避けたい 画面内のパネルを同色に出来るだけならしない工夫をしてみる。
	/// 属性と方向は別々に加算していく。
	/// </summary>
	/// <param name="changeNum"></param>
	/// <param name="type"></param>
	public void RandomChangePanelNum(int changeNum, int type)
	{
		int listCount = 0;

		// 変更するパネルの指定
		int[] panelList = new int[m_Panels.Length];
		for( int i = 0; i < m_Panels.Length; i ++ )
		{
			panelList[i] = i;
		}
		int roop;
		int rnd1;
		int rnd2;
		int val;
		// 100 random swaps of panel indices. The first changeNum entries then choose which panels
		// change.
		for( roop = 0; roop < 100 ; roop ++ )
		{
			rnd1 = UnityEngine.Random.Range(0, panelList.Length);
			rnd2 = UnityEngine.Random.Range(0, panelList.Length);
			if( rnd1 != rnd2 )
			{
				val = panelList[rnd1];
				panelList[rnd1] = panelList[rnd2];
				panelList[rnd2] = val;
			}
		}
		if( changeNum > m_Panels.Length ){ changeNum = m_Panels.Length; }
		
		ParticleManager.Instance.CreateAutoDestroyParticle(EffectData.EffectID.THUNDER,
				new Vector3(base.transform.position.x, base.transform.position.y + 0.47f, base.transform.position.z - 1.0f), false);
			ParticleManager.Instance.CreateAutoDestroyParticle(EffectData.EffectID.THUNDER,
				new Vector3(base.transform.position.x, base.transform.position.y + 0.15f, base.transform.position.z - 1.0f), false);
		
		int count;
		Panel panelData;
		for( count = 0; count < changeNum; count ++ )
		{
			panelData = m_Panels[panelList[count]].PanelData;
			
			// Type 1 changes both way and class, 2 only the way, and 3 only the class. Any other
			// type only refreshes the panel and plays its effect.
			if( type == 1 || type == 2 )
			{
				panelData.WayIndex = UnityEngine.Random.Range(0, 11);
				panelData.SetWayIndex(panelData.WayIndex);
			}
			if( type == 1 || type == 3 )
			{
				panelData.CharacterClass = (GlobalDefines.PANEL_ACTION_CLASS)(byte)Random.Range(0, 5/*4, パネル属性 5種に変更*/);
			}

			m_Panels[panelList[count]].UpdatePanel();
			ParticleManager.Instance.PlayEffectDiv1(m_Panels[panelList[count]], true);
		}
	}

	/// <summary>
	/// パネル一部変更処理
	/// </summary>
	/// <param name="type"></param>
	public void RandomChangePanel(int type)
	{
		ParticleManager.Instance.CreateAutoDestroyParticle(EffectData.EffectID.THUNDER,
				new Vector3(base.transform.position.x, base.transform.position.y + 0.47f, base.transform.position.z - 1.0f), false);
			ParticleManager.Instance.CreateAutoDestroyParticle(EffectData.EffectID.THUNDER,
				new Vector3(base.transform.position.x, base.transform.position.y + 0.15f, base.transform.position.z - 1.0f), false);
		// Type 1 rerolls both values on every panel, 2 only ways and 3 only classes. Any other
		// type plays only the thunder.
		switch( type )
		{
		case 1:		//属性も方向も違うパネル
			foreach(SelectPanel target in m_Panels)
			{
				target.PanelData.CharacterClass = (GlobalDefines.PANEL_ACTION_CLASS)(byte)Random.Range(0, 5/*4, パネル属性 5種に変更*/);
				target.PanelData.WayIndex = Random.Range(0, 11);
				target.PanelData.SetWayIndex(target.PanelData.WayIndex);
				target.UpdatePanel();
			}
			break;
			
		case 2:		//方向だけが違うパネル
			foreach(SelectPanel target in m_Panels)
			{
				target.PanelData.WayIndex = Random.Range(0, 11);
				target.PanelData.SetWayIndex(target.PanelData.WayIndex);
				target.UpdatePanel();
			}
				break;
		case 3:		//属性だけが違うパネル
			foreach(SelectPanel target in m_Panels)
			{
				target.PanelData.CharacterClass = (GlobalDefines.PANEL_ACTION_CLASS)(byte)Random.Range(0, 5/*4, パネル属性 5種に変更*/);
				target.UpdatePanel();
			}
			break;
		}
	}
	
	public int RandomChangePanel(int change_par, int type)
	{
		int changeNum=0;
		
		foreach(SelectPanel target in m_Panels)
		{
			// Random.Range(0, 100) gives 0 to 99, and a panel is skipped only above change_par. So
			// 30 changes each panel with 31% chance, 99 or more changes all panels, and a negative
			// value changes none.
			if( Random.Range(0, 100) > change_par ){ continue; }
			
			if( type == 1 || type == 2 )
			{
				target.PanelData.WayIndex = Random.Range(0, 11);
				target.PanelData.SetWayIndex(target.PanelData.WayIndex);
			}
			if( type == 1 || type == 3 )
			{
				target.PanelData.CharacterClass = (GlobalDefines.PANEL_ACTION_CLASS)(byte)Random.Range(0, 5/*4, パネル属性 5種に変更*/);
			}

			target.UpdatePanel();
			changeNum++;
			
			// 演出の作成
			ParticleManager.Instance.PlayEffectDiv1(target ,true);
		}
		
		return changeNum;
	}

	//パネルの配置チェック
	public int GetClassPanelNum( GlobalDefines.PANEL_ACTION_CLASS panel_class, bool NextPanel = false )
	{
		int num = 0;
		if( m_Panels != null )
		{
			foreach( SelectPanel target in m_Panels )
			{
				if( target != null )
				{
					// When counting next panels, a panel with no queued next data is counted by
					// its current class.
					if( NextPanel == true )
					{
						if( target.NextPanelData != null )
						{
							if( target.NextPanelData.CharacterClass == panel_class ){ num ++; }
						}
						else
						{
							if( target.PanelData.CharacterClass == panel_class ){ num ++; }
						}
					}
					else
					{
						if( target.PanelData.CharacterClass == panel_class ){ num ++; }
					}
				}
			}
		}
		
		return num;
	}

	// 指定したパネル属性でパネル攻撃
	public int ClassPanelAttack( GlobalDefines.PANEL_ACTION_CLASS useClass )
	{
		int num = 0;
		foreach(SelectPanel target in m_Panels)
		{
			// Pops every panel of the class and returns how many were popped.
			if( target.PanelData.CharacterClass == useClass )
			{
				ParticleManager.Instance.PlayEffectDiv1(target, true);
				target.PopPanel();
				num ++;
			}
		}

		return num;
	}

	/// <summary>
	/// 特殊パネルの数え上げ
	/// </summary>
	/// <returns></returns>
	public int GetSpPanelCount()
	{
		int num = 0;
		foreach( SelectPanel target in m_Panels )
		{
			// Counts panels currently marked special.
			if( target.isSpPanel == true ){ num ++; }
		}
		
		return num;
	}

	/***********************************************************************************************/
	/*		復旧時に配置されてるパネル情報解凍と巻き戻し処理														*/
	/*		右上起点で右に、上段左から下段左に読んでいく															*/
	/***********************************************************************************************/
	public void RestorePanel()
	{
        if (!SaveDataManager.CheckGameRestoreActive())
            return;
		if( SaveDataManager.m_GameRestore == null ){ return; }
		
		// Saved arrays are read by m_Panels index, so they must be laid out in the same creation
		// order.
		for( int i = 0; i < m_Panels.Length; i ++ )
		{
			if( m_Panels[i] == null ){ continue; }
			m_Panels[i].PanelData.CharacterClass = (GlobalDefines.PANEL_ACTION_CLASS)(byte)SaveDataManager.m_GameRestore.m_PanelAtk[i];
			m_Panels[i].PanelData.WayIndex = SaveDataManager.m_GameRestore.m_PanelWay[i];
			m_Panels[i].PanelData.SetWayIndex(m_Panels[i].PanelData.WayIndex);
			m_Panels[i].isSpPanel = SaveDataManager.m_GameRestore.m_PanelSP[i];

			if( m_Panels[i].isSpPanel == true )
			{
				m_Panels[i].CreateSpEffect();
			}
			else if( m_Panels[i].m_SpParticle != null )
			{
				// A non-special panel has any leftover special particle hidden and stopped.
				m_Panels[i].m_SpParticle.gameObject.SetActiveRecursively(false);
				m_Panels[i].m_SpParticle.Stop();
			}
			m_Panels[i].UpdatePanel();
		}
	}

	//		右上起点で右に、上段左から下段左に読んでいく
	public SelectPanel GetSelectPanel( int Num )
	{
		if( Num >= m_Panels.Length ){ return null; }
	
		// Num counts from the top-left along the top row, then continues along the lower rows.
		// With PanelX 4 and PanelY 2, Num 5 maps to row 0 at two steps left of the right end,
		// which is the second panel from the left on the bottom row.
		int x = Num / PanelX;
		int y = Num % PanelX;
		x = PanelY - x - 1;
		y = PanelX - y - 1;
	
		SelectPanel targetRightEndPanel = m_RightEndPanels[x];
		for( ; y > 0 ; y -- )
		{
			// Stops early if the row has fewer panels than expected.
			if( targetRightEndPanel.LeftPanel == null ){ break; }
			targetRightEndPanel = targetRightEndPanel.LeftPanel;	
		}
		
		return targetRightEndPanel;
	}

	// （Add用）
	//		指定されてた順番から消していく（対象が選択されていた要素数を返す）
	public int SendBattlePanelListAdd( int Num , out bool isSpPanel )
	{
		// Pops the Num-th panel in creation order and sends its class as a batch of one. It
		// returns Num, or -1 when Num is past the grid.
		isSpPanel = false;
		if( Num >= m_Panels.Length ){ return -1; }
		GlobalDefines.PANEL_ACTION_CLASS[] panelArray = new GlobalDefines.PANEL_ACTION_CLASS[1];

		bool clear_flg = false;
		int count = 0;
		foreach(SelectPanel target in m_Panels)
		{
			if( count == Num )
			{
				isSpPanel = target.isSpPanel;
				panelArray[0] = target.PanelData.CharacterClass;
				ParticleManager.Instance.PlayEffectDiv1(target, true);
				target.PopPanel();
				clear_flg = true;
				break;
			}
			count ++;
		}

		if( clear_flg == true )
		{
			battlePanelManger.SendClassPanelsAdd(panelArray, 1);
			return count;
		}else{
			return -1;	// 取得出来ませんでした
		}
	}

	public int SendBattlePanelAdd( int Num )
	{
		// Pops the first Num panels in GetSelectPanel order and sends their classes. A Num equal
		// to or above the panel count pops nothing and returns 0.
		if( Num >= m_Panels.Length ){ return 0; }
		GlobalDefines.PANEL_ACTION_CLASS[] panelArray = new GlobalDefines.PANEL_ACTION_CLASS[Num];

		int count = 0;
		for( int i = 0; i < Num; i ++ )
		{
			SelectPanel target = GetSelectPanel(i);

			if( target != null )
			{
				panelArray[i] = target.PanelData.CharacterClass;
				ParticleManager.Instance.PlayEffectDiv1(target, true);
				target.PopPanel();
				count ++;
			}
		}

		battlePanelManger.SendClassPanelsAdd(panelArray, count);
		return count;
	}
	
	public void SendBattleAllPanelAdd()
	{
		// Pops every panel and sends all their classes as one additive batch.
		GlobalDefines.PANEL_ACTION_CLASS[] panelArray = new GlobalDefines.PANEL_ACTION_CLASS[PanelX * PanelY];
		int i = 0;
		foreach(SelectPanel target in m_Panels)
		{
			panelArray[i] = target.PanelData.CharacterClass;
			i++;
			ParticleManager.Instance.PlayEffectDiv1(target, true);
			target.PopPanel();
		}
		battlePanelManger.SendClassPanelsAdd(panelArray, panelArray.Length);
	}

	public bool SelectedPanelsNextSet()
	{
		// Advances each panel of the last sent chain to its next data. It relies on
		// selectedPanelClearNum from ResetSelectedPanels.
		for(int i=0; i<selectedPanelClearNum; ++i)
		{
			selectedPanels[i].SetNextPanel();
		}
		return true;
	}
	
	public bool ResetNextPanel()
	{
		for( int i = 0; i < m_Panels.Length; i ++ )
		{
			// Clears every panel's queued next data, so GetClassPanelNum falls back to current
			// classes.
			m_Panels[i].NextPanelData = null;
		}
		return true;
	}
	
	//		Nonパネルがある場合使用する
	public void ChangeSpPanel_Random(int num)
	{
		// Collects the indices of non-special panels, shuffles only those count entries, and
		// converts min(num, count) of them.
		if( num <= 0 ){ return; }
		
		int panelNum = m_Panels.Length;
		int[] indices = new int[ panelNum ];
		// Nonなパネルを絞り込んでindicesにつめて行く
		int count = 0;
		for ( int i = 0; i < panelNum; i ++ )
		{
			if( m_Panels[i].isSpPanel == false )
			{
				indices[count ++] = i; 
			}
		}
		// 置き換えが不可能だった残りを-1で埋める
		for ( int i = count; i < panelNum; i ++ )
		{
			indices[i] = -1;
		}

		// できることが無いなら終了
		if ( count <= 0 ) return;

		// indicesの内、先頭+countで区切ってshuffleしてくれるから入れ替えられるパネルだけシャッフルできる
		GameUtility.ShuffleArrayRandom( ref indices, count, count * 10 );
		num = Mathf.Min( num, count );
		
		for( int j = 0; j < num; j ++ )
		{
			SelectPanel targetPanel = m_Panels[indices[j]];
			targetPanel.ChangeSpPanel();
			ParticleManager.Instance.PlayEffectDiv1(targetPanel, true);
		}
		
		return;
	}

	//		Nonパネルが無い場合使用する
	public void ChangeSpPanel_ALL()
	{
	}

	//		使用されて無いパネルの数
	public int LastPanelNum()
	{
		// Counts panels whose used flag is clear.
		int num = m_Panels.Length;
		for( int i = 0; i < m_Panels.Length; i ++ )
		{
			if( m_Panels[i].mb_Used == true ){ num --; }
		}
		Debug.Log(">LastPanel : " + num);
		return num;
	}

	//		全パネルの数
	public int AllPanelNum()
	{
		Debug.Log(">AllPanel : " + m_Panels.Length);
		return m_Panels.Length;
	}

	public Panel GetSelectedPanel( int idx )
	{
		// Returns null for any index past the chain.
		if( idx >= selectedPanelNum ){ return null; }
		return selectedPanels[idx].PanelData;
	}

	public bool IsLastQuest()
	{
		bool flg = false;
		// True only when a quest is selected and its id equals LAST_QUEST_ID.
		if( ClientData.m_SelectedQuest != null &&
			ClientData.m_SelectedQuest.id == GlobalDefines.LAST_QUEST_ID )
		{
			flg = true;
		}
		return flg;
	}

	//-----------------------------------------------------------------------
	private void UpdatePanelDifferCounterIcon()
	{
		// Shows the icon only when the counter pattern is active and the chain mixes classes, and
		// calls SetActive only when that state changes.
		if( null == m_PanelDifferCounterIcon ){ return; }

		bool activeNow = m_PanelDifferCounterIcon.activeSelf;
		if( (m_SelectedPanelDiffer && m_EnablePanelDifferCounter) != activeNow )
		{
			m_PanelDifferCounterIcon.SetActive( !activeNow );
		}
	}
	
	private void UpdateSelectedClassPanel()
	{
		// Lets each chain panel refresh its class display after the chain changes.
		for(int i = 0; i < selectedPanelNum; i++)
		{
			selectedPanels[i].UpdateClassPanel();
		}
	}
}
