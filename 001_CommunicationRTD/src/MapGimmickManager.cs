/*
 * Drives distance-triggered field events on the quest map and keeps reuse pools of caution panels
 * and of large and small treasure balls. Init turns the serialized event table into per-event
 * records, marking as finished those already passed or already counted in restored save data.
 * TriggerCheck picks the first unfinished event whose distance has been reached and enters INIT.
 * Action then starts the cut-in and timers, and on later calls counts down turns in WAIT until
 * ACTION. Update runs only while a phase needs frames: it shows the alert pattern, drops effects
 * on the alerted panels, applies the event's actions if the player's panel was hit, then clears
 * alerts and advances the event counter. State-change handlers hide the alert panels when a battle
 * starts and restore them on return to the field.
 */
using UnityEngine;
using MasterDataRTD;
using System.Collections.Generic;


///
/// フィールド上のギミックマネージャー
///
public class MapGimmickManager : Singleton<MapGimmickManager> {
	/// <summary>
	/// Current step of the event cycle; Update and Action both switch on it.
	/// </summary>
	private E_EVENT_PHASE m_Phase;
	/// <summary>
	/// Index into m_List_EventData of the running event, set by TriggerCheck and incremented after
	/// FINISH; it also picks the three message entries in m_SpMsgID and is restored from save data
	/// in Init.
	/// </summary>
	private int m_EventCount;
	public FCEventData[] m_EventData;
	/// <summary>
	/// Built by Init from m_EventData without the zero-distance entries, so its indices can differ
	/// from those of m_EventData.
	/// </summary>
	private List<MyFcEventData> m_List_EventData;

	[SerializeField]
	private MyFcEventData m_CurEvent;

	[SerializeField]
	private GameObject[] m_AttackObj;

	[SerializeField]
	private GameObject m_EmergencyCutIn; // 緊急クエストのCutIn

	// 注意喚起パネル
	[SerializeField]
	private GameObject m_CautionPanel_Base;
	/// <summary>
	/// Free pool of caution panels; Pop takes from the front and Push appends.
	/// </summary>
	private List<CautionPanel> m_List_CautPanel = null;

	[SerializeField]
	private GameObject m_ExpBall_L_Base;
	private List<ExpBall> m_List_ExpBall_L = null;

	[SerializeField]
	private GameObject m_ExpBall_S_Base;
	private List<ExpBall> m_List_ExpBall_S = null;

	// ギミック処理で使う変数
	private int m_LastTurn;
	/// <summary>
	/// Alerted panels: filled by CheckAlert, narrowed by PlayLevelPanelAction to the hit targets,
	/// and rebuilt from live alert state when a battle starts during WAIT.
	/// </summary>
	private List<LevelPanel> m_TargetPanel;
	private List<LevelCell> m_TargetCell;
	private List<Effect> m_TargetEffect;
	/// <summary>
	/// Panel at the map centre when it was alerted at ACTION; AlertOff skips the enemy open step
	/// for it.
	/// </summary>
	private LevelPanel m_PlayerPanel;
	/// <summary>
	/// Index of m_PlayerPanel inside m_TargetPanel, or -1 when it is not a target; FINISH also
	/// resets it to -1 after applying the actions so they run once.
	/// </summary>
	private int m_PlayerPanel_ID;
	[SerializeField]
	private float	m_WaitTime_SpGuide;
	[SerializeField]
	private float	m_WaitTime_SetAlert;
	private float 	m_LastTime_SpGuide;
	private float	m_LastTime_SetAlert;
	/// <summary>
	/// Countdown in FINISH before the actions are applied, set from m_DamageDelay or, when that is
	/// negative, from the first fall timing.
	/// </summary>
	private float m_DamageTimer;

	/// <summary>
	/// Effect and sound handed to the life change for DAMAGE actions, chosen from the event's
	/// effect type in PlayLevelPanelAction.
	/// </summary>
	private EffectData.EffectID m_ActionEffect;
	private SoundManager.SEID m_ActionSE;

	// 開示パネルリスト
	private List<IntVector2> m_OpenCellList = new List<IntVector2>(32);

	// スペシャルメッセージIDテーブル ステージNo*3
	private CommentManager.Message_Name [] m_SpMsgID = {
		CommentManager.Message_Name.FIELD_CRASH_1_START,
		CommentManager.Message_Name.FIELD_CRASH_1_SUCCESS,
		CommentManager.Message_Name.FIELD_CRASH_1_FAILD,
		CommentManager.Message_Name.FIELD_CRASH_2_START,
		CommentManager.Message_Name.FIELD_CRASH_2_SUCCESS,
		CommentManager.Message_Name.FIELD_CRASH_2_FAILD,
		CommentManager.Message_Name.FIELD_CRASH_3_START,
		CommentManager.Message_Name.FIELD_CRASH_3_SUCCESS,
		CommentManager.Message_Name.FIELD_CRASH_3_FAILD,
		CommentManager.Message_Name.FIELD_CRASH_4_START,
		CommentManager.Message_Name.FIELD_CRASH_4_SUCCESS,
		CommentManager.Message_Name.FIELD_CRASH_4_FAILD,
		CommentManager.Message_Name.FIELD_CRASH_5_START,
		CommentManager.Message_Name.FIELD_CRASH_5_SUCCESS,
		CommentManager.Message_Name.FIELD_CRASH_5_FAILD,
	};

	// 落とし物を落とすランダム時間
	[SerializeField]
	private float [] m_TimeSpan_Fall = new float [16];

	// 振動時の設定
	[SerializeField]
	private int m_Vib_Count = 20;
	/// <summary>
	/// Vibration count and power are passed to the damage counter returned for a DAMAGE action.
	/// </summary>
	[SerializeField]
	private float m_Vib_Power = 10.0f;

	// ダメージの反映時間
	[SerializeField]
	private float m_DamageDelay = 0.4f;

	///
	/// ギミック設定データ
	///
	public enum E_EFFECT_TYPE {
		NONE = 0,
		METEO,
		THUNDER,
		ICICLE,

		MAX
	};

	/// <summary>
	/// Chooses the alert shape built by CheckAlert; NONE, MAX and any unmatched value fall to the
	/// default, which is the same single row as HORIZON_1.
	/// </summary>
	public enum E_LOGIC_PATTERN {
		NONE = 0,
		HORIZON_1,					// 水平直線から1本
		HORIZON_2,					// 水平直線から2本
		HORIZON_3,					// 水平直線から3本
		VIRTICAL_1,					// 垂直直線から1本
		VIRTICAL_2,					// 垂直直線から2本
		BEGINNER_1,
		BEGINNER_2,
		MIDDLE_1,
		MIDDLE_2,
		EXPERT_1,
		MUST_HIT,
		ESCAPE_R,
		ESCAPE_L,
		ENCLOSURE,

		MAX
	};

	/// <summary>
	/// TriggerCheck moves NONE to INIT, Update moves INIT to WAIT, Action moves WAIT to ACTION, and
	/// Update moves ACTION to FINISH in one frame and FINISH back to NONE.
	/// </summary>
	public	enum	E_EVENT_PHASE
	{
		NONE = 0,
		INIT,
		WAIT,
		ACTION,
		FINISH,

		MAX
	};

	/// <summary>
	/// Applied in FINISH only when the player's panel was among the targets; action_param is passed
	/// on as the value for each type.
	/// </summary>
	public enum E_ACTION_TYPE {
		NONE = 0,
		DAMAGE,
		SOUL,
		PANEL_MIX,

		MAX
	};

	//--work start--
	public struct ActionData {
		/// <summary>
		/// Holds an E_ACTION_TYPE value as a plain int; MyActionData casts it.
		/// </summary>
		public int action_type;         // E_ACTION_TYPE
		public int action_param;        // ダメージ量orソウル量
	};

	/// <summary>
	/// Raw serialized form of one event; a distance of 0 makes Init skip it.
	/// </summary>
	public struct FCEventData {
		public int distance;		// 何メートル地点か
		public int effect;          // E_EFFECT_TYPE
		public int logic;           // E_LOGIC_PATTERN
		public ActionData[] action_data;
	}

	private struct MyActionData {
		public E_ACTION_TYPE actType;
		public int param;
		public void Init(ref ActionData data) {
			actType = (E_ACTION_TYPE)data.action_type;
			param = data.action_param;
		}
	}
	/// <summary>
	/// Runtime form of FCEventData with enums cast and a finished flag; the constructor reads
	/// action_data.Length, so action_data must be non-null.
	/// </summary>
	private struct MyFcEventData {
		public bool finished;
		public int distance;
		public E_EFFECT_TYPE effect;
		public E_LOGIC_PATTERN logic;
		public MyActionData[] actionData;

		public MyFcEventData(ref FCEventData original) {
			finished = false;
			distance = original.distance;
			effect = (E_EFFECT_TYPE)original.effect;
			logic = (E_LOGIC_PATTERN)original.logic;
			actionData = new MyActionData[original.action_data.Length];
			for (int i=0; i<actionData.Length; i++) {
				actionData[i].Init(ref original.action_data[i]);
			}
		}
	}
	//--work end--

	//======================================.
	//      プロパティ                      .
	//======================================.
	public List<IntVector2>	openCellList
	{
		get
		{
			return	m_OpenCellList; 
		}
	}

	//======================================.
	//      実装                            .
	//======================================.
	
	///
	/// ギミック関連（イベント）初期化
	/// @param int cur_dis 現在地距離
	public void Init(int cur_dis = 0) {
		// ルートを再挑戦してる場合は復元処理を挟む
		if (SaveDataManager.m_GameRestore != null) {
			// イベント
			m_EventCount = SaveDataManager.m_GameRestore.m_QuestFieldEventID;

			// 開示パネルキャッシュの復元
			IntVector2[] array = SaveDataManager.m_GameRestore.m_OpneCellArray;
			// A null cell array leaves the current open-cell list as it is.
			if (array != null) {
				m_OpenCellList.Clear();
				for(int i=0;i<array.Length;i++) {
					m_OpenCellList.Add(array[i]);
				}
			}
		}

		// Without event data the component is disabled and m_List_EventData stays unset.
		if (m_EventData != null) {
			m_List_EventData = new List<MyFcEventData>(m_EventData.Length);
			for (int i=0; i<m_EventData.Length; i++) {
				if (m_EventData[i].distance == 0) continue; // 距離指定が0は『見学』のためスキップ
				MyFcEventData tmp = new MyFcEventData(ref m_EventData[i]);
				m_List_EventData.Add(tmp);
			}

			// 初期化済みのイベントを『ここは終わったよ』する
			for (int i=0; i<m_List_EventData.Count; i++) {
				MyFcEventData tmp = m_List_EventData[i];
				// Example: restored m_EventCount 2, cur_dis 150 and distances 100, 200, 300 give
				// finished true, true, false; the first is behind the player and the second has an
				// index below the count.
				if (m_List_EventData[i].distance >= cur_dis) {
					tmp.finished = m_EventCount > i;
				}
				else {
					tmp.finished = true;
				}
				m_List_EventData[i] = tmp;
			}
		}
		else {
			enabled = false;
		}

		// These lists survive repeated Init calls, while the pools below are rebuilt each time.
		if (m_TargetPanel == null) {
			m_TargetPanel = new List<LevelPanel>(32);
		}
		
		if (m_TargetEffect == null) {
			m_TargetEffect = new List<Effect>(32);
		}

		// The same two subscriptions are removed in OnDestroy.
		if (AppSingleton<GameStatusManager.StatusManager>.Instance != null) {
			AppSingleton<GameStatusManager.StatusManager>.Instance.AddChangeGameStateHandler(GameStatusManager.GameState.GameStateField, ChangeGameStateFieldHandler);
			AppSingleton<GameStatusManager.StatusManager>.Instance.AddChangeGameStateHandler(GameStatusManager.GameState.GameStateBattle, ChangeGameStateBattleHandler);
		}

		// 警告パネルマネージャー
		m_List_CautPanel = new List<CautionPanel>(16);
		// Capacity is 16 here, so each pool starts with 16 instances parented to this object, the
		// treasure balls with their particles stopped.
		for ( int i = 0 ; i < m_List_CautPanel.Capacity ; i++ )
		{
			var gameObject = GameObject.Instantiate( m_CautionPanel_Base ) as GameObject;
			gameObject.transform.parent = base.gameObject.transform;

			var caution_panel = gameObject.GetComponent<CautionPanel>();	
			m_List_CautPanel.Add( caution_panel );
		}

		// 大きい宝箱玉生成
		m_List_ExpBall_L = new List<ExpBall>(16);
		for ( int i = 0 ; i < m_List_ExpBall_L.Capacity ; i++ )
		{
			var gameObject = GameObject.Instantiate( m_ExpBall_L_Base ) as GameObject;	
			gameObject.transform.parent = base.gameObject.transform;

			var exp_ball = gameObject.GetComponent<ExpBall>();	
			exp_ball.StopActiveParticle();
			m_List_ExpBall_L.Add( exp_ball );
		}

		// 小さい宝箱玉生成
		m_List_ExpBall_S = new List<ExpBall>(16);
		for ( int i = 0 ; i < m_List_ExpBall_S.Capacity ; i++ )
		{
			var gameObject = GameObject.Instantiate( m_ExpBall_S_Base ) as GameObject;	
			gameObject.transform.parent = base.gameObject.transform;

			var exp_ball = gameObject.GetComponent<ExpBall>();	
			exp_ball.StopActiveParticle();
			m_List_ExpBall_S.Add( exp_ball );
		}
	}

	///
	/// 警告パネル生成
	/// 
	public CautionPanel PopCautionPanel()
	{
		CautionPanel caution_panel = null;

		// An empty pool creates a fresh instance that is not parented to this object; it joins the
		// pool only once pushed back.
		if ( m_List_CautPanel.Count > 0 )
		{	
			caution_panel = m_List_CautPanel[0];	
			m_List_CautPanel.RemoveAt(0);	
		}
		else
		{
			var gameObject = GameObject.Instantiate( m_CautionPanel_Base ) as GameObject;
			caution_panel = gameObject.GetComponent<CautionPanel>();
		}
					
		return caution_panel;	
	}
	
	///
	/// 警告パネル削除
	/// 
	public void PushCautionPanel( CautionPanel panel )
	{
		// Null is ignored, and the panel is reparented under this object before rejoining the
		// pool.
		if ( panel != null )
		{
			panel.transform.parent = base.gameObject.transform;
			m_List_CautPanel.Add( panel );
		}
	}

	/// 
	/// 宝箱玉(大)を取得
	/// 
	public ExpBall PopExpBall_L() {
		ExpBall exp_ball_l = null;
		if ( m_List_ExpBall_L.Count > 0 ) {	
			exp_ball_l = m_List_ExpBall_L[0];	
			m_List_ExpBall_L.RemoveAt(0);
			// Only pooled balls are reset with Init; a newly instantiated one is returned as
			// created.
			exp_ball_l.Init();
		}
		else {
			var gameObject = GameObject.Instantiate( m_ExpBall_L_Base ) as GameObject;
			exp_ball_l = gameObject.GetComponent<ExpBall>();
		}

		return exp_ball_l;	
	}
	
	///
	/// 宝箱玉(大)の返却
	/// 
	public void PushExpBall_L( ExpBall exp_ball_l ) {
		if ( exp_ball_l != null ) {
			exp_ball_l.transform.parent = base.gameObject.transform;
			m_List_ExpBall_L.Add( exp_ball_l );
		}
	}
	
	/// 
	/// 宝箱玉(小)を取得
	/// 
	public ExpBall PopExpBall_S() {
		ExpBall exp_ball_s = null;
		if ( m_List_ExpBall_S.Count > 0 ) {	
			exp_ball_s = m_List_ExpBall_S[0];	
			m_List_ExpBall_S.RemoveAt(0);	
			// Same reuse rule as the large ball: pooled ones are reset, new ones are not.
			exp_ball_s.Init();
		}
		else {
			var gameObject = GameObject.Instantiate( m_ExpBall_S_Base ) as GameObject;
			exp_ball_s = gameObject.GetComponent<ExpBall>();
		}

		return exp_ball_s;	
	}

	///
	/// 宝箱玉(小)の返却
	/// 
	public void PushExpBall_S( ExpBall exp_ball_s ) {
		if ( exp_ball_s != null ){
			exp_ball_s.transform.parent = base.gameObject.transform;
			m_List_ExpBall_S.Add( exp_ball_s );
		}
	}


	///
	/// イベント発動条件設定
	/// 
	public void TriggerCheck(int cur_dis) {
		// Only the NONE phase looks for a new event, so a running event keeps any other from
		// starting.
		if(this.gameObject.activeSelf) {
			switch(m_Phase) {
			case E_EVENT_PHASE.NONE:
				// The first unfinished event in list order whose distance has been reached wins,
				// even if a later one is also due; its list index becomes m_EventCount.
				for (int i=0; i<m_List_EventData.Count; i++) {
					MyFcEventData tmp = m_List_EventData[i];
					if (!tmp.finished) {
						if (m_List_EventData[i].distance <= cur_dis) {
							m_Phase	= E_EVENT_PHASE.INIT;
							m_CurEvent = m_List_EventData[i];
							m_EventCount = i;
							break;
						}
					}
				}

				break;
			case E_EVENT_PHASE.WAIT:
				break;
			}
		}
	}

	///
	/// 発生ギミックの協議実行
	/// 
	public bool Action() {
		// Returns true when the call was consumed by INIT or WAIT, false when the object is
		// inactive or the phase is anything else.
		bool bRet = true;

		if(this.gameObject.activeSelf) {
			switch(m_Phase) {
				// INIT does not change phase here; Update moves to WAIT once both timers have run
				// out.
				case E_EVENT_PHASE.INIT:
					//緊急クエスト　CutIn
					QuestUIManager.Instance.PlayEmargency();
					
					// ターン調整
					m_LastTurn = 1;
					
					// Update処理開始
					enabled = true;

					m_LastTime_SpGuide = m_WaitTime_SpGuide;
					m_LastTime_SetAlert = m_WaitTime_SetAlert;
					
					SoundManager.Instance.PlaySE(SoundManager.SEID.SEIDAttackFireBreath);
					break;
				// m_LastTurn is set to 1 in INIT, so the first Action call in WAIT reaches zero
				// and starts ACTION.
				case E_EVENT_PHASE.WAIT:
					// ターン調整
					--m_LastTurn;
					if (m_LastTurn <= 0) {
							m_Phase	= E_EVENT_PHASE.ACTION;
							
							// Update処理開始
							enabled = true;
					}
					break;
				default:
							
					bRet = false;
						
					break;
			}
		}
		else {
			bRet = false;
		}
		
		return bRet;
	}

	//================================================================================.
	//      MonoBehaviour
	//--------------------------------------------------------------------------------
	///
	/// 初期化処理
	/// 
	protected override void Awake() {
		// Starts disabled so Update does nothing until Action turns it on for a phase.
		base.Awake();
		enabled = false;
	}

	// 本体１つになるシーンが消えるときだけコールされる
	protected override void OnDestroy() {
		if (AppSingleton<GameStatusManager.StatusManager>.Instance != null) {
			AppSingleton<GameStatusManager.StatusManager>.Instance.RemoveChangeGameStateHandler(GameStatusManager.GameState.GameStateField, ChangeGameStateFieldHandler);
			AppSingleton<GameStatusManager.StatusManager>.Instance.RemoveChangeGameStateHandler(GameStatusManager.GameState.GameStateBattle, ChangeGameStateBattleHandler);
		}
		
		base.OnDestroy();
	}

	///
	/// 更新処理
	/// 
	private void Update()
	{
		// Each phase that finishes its work turns the component off again, so Update runs only
		// while a timer or step is pending.
		switch(m_Phase) {
		case E_EVENT_PHASE.INIT:

			bool isFinish = false;
			// The start message plays on the frame the countdown first goes below zero; a negative
			// wait skips it and counts as done at once.
			if(m_LastTime_SpGuide >= 0.0f)
			{
				m_LastTime_SpGuide -= Time.deltaTime;
				if( m_LastTime_SpGuide < 0.0f)
				{
					// Entries come in groups of three per event: start at index*3, success at +1
					// and failure at +2; with 15 entries this covers events 0 to 4.
					CommentManager.Instance.Play(m_SpMsgID[m_EventCount * 3], true, true);
				}
			}
			else
			{
				isFinish = true;
			}

			// Example: SpGuide 1.0 and SetAlert 2.0 play the message near 1 s, show the alert near
			// 2 s, and switch to WAIT on the next frame.
			if(m_LastTime_SetAlert >= 0.0f)
			{
				m_LastTime_SetAlert -= Time.deltaTime;
				if(m_LastTime_SetAlert < 0.0f)
				{
					// 影響範囲明示
					SettingAlertPanels();	
					SoundManager.Instance.PlaySE(SoundManager.SEID.SEIDSoulCount);
				}
			}
			else if(isFinish)
			{
				m_Phase = E_EVENT_PHASE.WAIT;
				enabled = false;
			}

			break;
		case E_EVENT_PHASE.WAIT:
			// WAIT has no per-frame work; Action's turn countdown drives it.
			enabled = false;
			break;
		case E_EVENT_PHASE.ACTION:
			// The save runs before the panel effects start; ACTION lasts one frame and passes to
			// FINISH.
			SaveDataManager.SaveFuncGameRestore( false );
			SaveDataManager.mb_OverWriteNG_MapGim = true;	// 「圏外」コードの実行があった場合は、イベントタイムの保存を終了する

			//パネル挙動開始
			PlayLevelPanelAction();
			
			if(m_PlayerPanel_ID < 0)
			{
				// プレイヤーの元居たパネルが対象でない場合は仕様書通りメッセージを再生
				CommentManager.Instance.Play(m_SpMsgID[m_EventCount * 3 + 1], true, true);
			}
			m_Phase = E_EVENT_PHASE.FINISH;

			break;
		case E_EVENT_PHASE.FINISH:

			bool isFinished = true;
			// Only when the player's panel was hit does FINISH wait on the damage timer and apply
			// the actions; otherwise it cleans up on its first frame.
			if(m_PlayerPanel_ID >= 0) 
			{
				// Counts down by frame time; the frame that finds it at or below zero applies the
				// actions and, with isFinished still true, also cleans up.
				if(m_DamageTimer > 0)
				{
					m_DamageTimer -= Time.deltaTime;
					isFinished = false;
				}
				else
				{
					// ダメージ付与
					m_PlayerPanel_ID = -1;
					BattleManager.Instance.StartVibration();

					// プレイヤー全員に付与するため気にしない
					Party.PartyUnit[0].PlayAnimation(MotionAssign.MotionLabel.DAMAGE, MotionAssign.MotionLabel.RUN);

					// プレイヤーの元居たパネルが対象ならば違うメッセージを再生
					CommentManager.Instance.Play(m_SpMsgID[m_EventCount * 3 + 2], true, true);

					// Actions run in table order, each with its own param.
					for(int i=0;i<m_CurEvent.actionData.Length;++i) {
						int tempVal = m_CurEvent.actionData[i].param;

						switch(m_CurEvent.actionData[i].actType) {
						case E_ACTION_TYPE.DAMAGE:
							// バグ6968対応
							UIDamageCounter uiDamageCounter = Party.FluctuationLifeByFieldEvent(tempVal, true, m_ActionEffect, m_ActionSE);
							if(uiDamageCounter != null)
							{
								uiDamageCounter.StartVibration(m_Vib_Count, m_Vib_Power);
							}
							break;
						case E_ACTION_TYPE.SOUL:
							// Soul loss is capped so at least one remains: with Soul 5 and param
							// 10, 4 is passed on.
							if (tempVal > (Party.Soul - 1)) {
								tempVal = Party.Soul - 1;
							}
							Party.FluctuationSoul(tempVal);
							UICounterFactory.SoulSubCreate(tempVal, false);
							break;
						case E_ACTION_TYPE.PANEL_MIX:
							SelectPanelManager.Instance.RandomChangePanelNum(tempVal, 1);
							break;
						}
					}
				}
			}

			if(isFinished == true)
			{
				// 全て終わったら正常終了させる
				m_TargetEffect.Clear();

				// Effects are auto-destroying, so only the references are dropped; alerts still up
				// on the targets are turned off and their enemies opened.
				for (int i=0; i<m_TargetPanel.Count; i++) {
					AlertOff(m_TargetPanel[i]);
				}
				m_TargetPanel.Clear();

				// 次の処理待ちにする
				enabled = false;
				// m_EventCount still holds the index set by TriggerCheck, so this marks the list
				// entry, not the m_CurEvent copy, as finished.
				MyFcEventData tmp = m_List_EventData[m_EventCount];
				tmp.finished = true;
				m_List_EventData[m_EventCount] = tmp;
				// Returning to NONE lets the next TriggerCheck pick the following event.
				m_Phase = E_EVENT_PHASE.NONE;

				// ** カウントアップ ** 
				++m_EventCount;

				QuestUIManager.Instance.CloseEmgLabel();
			}

			break;
		}
	}

	///
	/// AlertPanelをセット
	/// 
	private void SettingAlertPanels() {
		// 警告パネル表示
		CheckAlert();
		
		//ダイアログ表示
		QuestUIManager.Instance.PlayEmgLabel();
	}

	///
	/// 警告パネルOFF
	/// 
	private void AlertOff( LevelPanel panel )
	{
		// Only alerted panels are touched; for panels other than the player's, the enemy at that
		// position is opened, with the flag set when the panel has no upper neighbour.
		if(panel.isAlert) {
			panel.SetAlert(false);
			if (panel != m_PlayerPanel) {
				bool bDummy = false;
				if (panel.LevelPanelUp == null) {
					bDummy = true;
				}
				Enemy enemy = EnemyManager.Instance.GetEnemy(panel.PosX(), panel.PosY());
				if (enemy != null) {
				enemy.Open(bDummy);
				}
			}
		}
	}

	///
	/// AlertPanelのアクション開始、ダメージ付与が行われるStart判定はここでしかしない
	/// 
	private void PlayLevelPanelAction() {
		// Collects coordinate values around the centre, then keeps as targets only the alerted
		// panels that fall inside them.
		int px = LevelPanelManager.Instance.GetCenterX();
		int py = LevelPanelManager.Instance.GetCenterY();
		
		LevelPanel center = LevelPanelManager.Instance.GetLevelPanel(px, py);
		LevelPanel up = center.LevelPanelLeft;
		List<int> targetlistx = new List<int>(5);
		int i;
		// Walks five panels rightward from the one left of centre, storing their PosY; the next
		// loop walks five down from two above centre, storing PosX.
		for(i=0;i<targetlistx.Capacity;++i){
			targetlistx.Add(up.PosY());
			up = up.LevelPanelRight;
		}
		
		LevelPanel left = center.LevelPanelUp.LevelPanelUp;
		List<int> targetlisty = new List<int>(5);
		for(i=0;i<targetlisty.Capacity;++i){
			targetlisty.Add(left.PosX());
			left = left.LevelPanelDown;
		}
		
		m_TargetPanel.Clear();
		m_PlayerPanel_ID = -1;

		// 全てのパネルを走査して影響範囲外をOFFにする
		// また、プレイヤーがいるパネルを調べる
		LevelPanel[] ary = LevelPanelManager.Instance.Panels;
		// Every alerted panel except the centre is recorded once in m_OpenCellList, which Init
		// restores from save data and IsOpenCell reads.
		for (i=0; i<ary.Length; ++i) {
			if (ary[i].isAlert) {
				// 影響パネルをOPEN記憶リストに入れる
				if (ary[i].PosX() != px || ary[i].PosY() != py) {
					IntVector2 target = new IntVector2(ary[i].PosX(), ary[i].PosY());
					if (!m_OpenCellList.Contains(target)) {
						m_OpenCellList.Add(target);
					}
				}
				else {
					m_PlayerPanel = ary[i];
				}

				// A panel is a target only when its PosX is in the vertical walk's list and its
				// PosY in the horizontal walk's list; other alerted panels are switched off now.
				if(targetlisty.Contains(ary[i].PosX()) && targetlistx.Contains(ary[i].PosY())) {
					m_TargetPanel.Add(ary[i]);
					if (m_PlayerPanel == ary[i]) {
						m_PlayerPanel_ID = m_TargetPanel.Count - 1;
					}
				}
				else {
					AlertOff(ary[i]);
				}
			}
		}

		// パネル落下演出
		EffectData.EffectID eid = EffectData.EffectID.EVENT_GIMMICK_METEO;
		// Defaults are the meteor effect with the trap effect and slash sound; THUNDER changes
		// only the falling effect, ICICLE changes all three.
		m_ActionEffect = EffectData.EffectID.PANEL_TRAP_DVG;
		m_ActionSE = SoundManager.SEID.SEIDAttackSlash;

		switch (m_CurEvent.effect) {
		case E_EFFECT_TYPE.THUNDER:
			eid = EffectData.EffectID.EVENT_GIMMICK_THUNDER;
			break;

		case E_EFFECT_TYPE.ICICLE:
			eid = EffectData.EffectID.EVENT_GIMMICK_ICICLE;
			m_ActionEffect = EffectData.EffectID.PANEL_GIMMICK_ICICLE;
			m_ActionSE = SoundManager.SEID.SEIDAttackBash;
			break;

		default:
			eid = EffectData.EffectID.EVENT_GIMMICK_METEO;
			break;
		}

		// 落とすタイミングのリストを作る
		float [] fall_timing = new float[m_TargetPanel.Count];
		// Timings beyond the serialized table continue in 0.02 s steps: with 16 entries and 18
		// targets, entries 16 and 17 are entry 15 plus 0.02 and plus 0.04.
		for(i=0;i<fall_timing.Length;++i)
		{
			if(i < m_TimeSpan_Fall.Length)
			{
				fall_timing[i] = m_TimeSpan_Fall[i];
			}
			else
			{
				fall_timing[i] = fall_timing[ i - 1 ] + 0.02f;
			}
		}

		// シャッフル
		int pcnt = m_TargetPanel.Count;
		// Thirty random swaps among indices 1 to count-1, as the int Random.Range excludes its
		// upper bound; index 0 never moves, and with one target both picks are 1 so nothing swaps.
		for(int s=0;s<30;++s)
			{
			float t = 0.0f;
			int idx0 = UnityEngine.Random.Range(1, pcnt);
				int idx1 = UnityEngine.Random.Range(1, pcnt);
				
				if(idx0 != idx1)
				{
					t = fall_timing[idx0];
					fall_timing[idx0] = fall_timing[idx1];
					fall_timing[idx1] = t;
				}
				
			}

		// 岩演出
		for (i=0; i<m_TargetPanel.Count; ++i) {
			Vector3 vec = m_TargetPanel[i].transform.position;
			Effect eff = null;
			
			// The player's panel uses fall_timing[0], the unshuffled first entry, and sets the
			// damage timer: m_DamageDelay when it is zero or more, otherwise that same first
			// timing.
			if(m_TargetPanel[i] == m_PlayerPanel)
			{
				if(m_DamageDelay >= 0)
				{
					m_DamageTimer = m_DamageDelay;
				}
				else
				{
					m_DamageTimer = fall_timing[0];
				}
				eff = ParticleManager.Instance.CreateAutoDestroyParticle( eid, vec, fall_timing[0], false, SoundManager.SEID.SEIDAttackFireBreath );
			}
			else
			{
				eff = ParticleManager.Instance.CreateAutoDestroyParticle( eid, vec, fall_timing[i], false, SoundManager.SEID.SEIDAttackFireBreath );
			}
			
			m_TargetEffect.Add(eff);
		}
		
		// リスト破棄
		fall_timing = null;
	}

	///
	/// 指定された位置から横方向にパネル設置
	/// @param LevelPanel panel 基準のパネル
	/// @param int num
	/// @param int skip
	/// 
	private void SetHorizonAlert(LevelPanel panel, int num, int skip = 0) {
		// Marks num panels, moving skip+1 steps right between marks; at the right edge the walk
		// stays put, so remaining marks land on the edge panel again and add it to m_TargetPanel
		// again.
		LevelPanel setPanel = panel;
		for (int i=0; i<num; ++i) {
			setPanel.SetAlert(true);
			m_TargetPanel.Add(setPanel);
			for (int j=0; j<=skip; j++) {
				if (setPanel.LevelPanelRight != null) {
					setPanel = setPanel.LevelPanelRight;
				}
				else {
					break;
				}
			}
		}
	}

	///
	/// 指定された位置から縦方向にパネル設置
	/// @param LevelPanel panel 基準のパネル
	/// @param int num
	/// @param int skip
	/// 
	private void SetVirticalAlert(LevelPanel panel, int num, int skip = 0) {
		// Works like SetHorizonAlert but downward via next_down; a null start marks nothing.
		// Example: num 2 with skip 1 marks the start and the panel two below it.
		LevelPanel setPanel = panel;
		for (int i=0; i<num; ++i) {
			if (setPanel != null) {
				
				setPanel.SetAlert(true);
				m_TargetPanel.Add(setPanel);
				for (int j=0; j<=skip; j++) {
					if (setPanel.next_down != null) {
						setPanel = setPanel.next_down;
					}
					else {
						break;
					}
				}
			}
		}
	}

	///
	/// 警告垂れ流し位置チェック
	/// 
	private void CheckAlert() {
		// Starts from an empty target list and builds the pattern from the map centre; the helpers
		// get checkPanel by value, so each later offset is taken from the start of the previous
		// line, not from where it ended.
		m_TargetPanel.Clear();
		int cy = LevelPanelManager.Instance.GetCenterY();
		int cx = LevelPanelManager.Instance.GetCenterX();
		
		LevelPanel center = LevelPanelManager.Instance.GetLevelPanel(cx, cy);
		LevelPanel checkPanel = null;
		
		// 準備的な何か
		// これから指定するパネル位置
		
		switch (m_CurEvent.logic) {
		// Eleven panels in the centre row, starting one left of centre.
		case E_LOGIC_PATTERN.HORIZON_1:
			checkPanel = center.LevelPanelLeft;
			SetHorizonAlert(checkPanel, 11);
			break;
		case E_LOGIC_PATTERN.HORIZON_2:
			checkPanel = center.next_up.LevelPanelLeft;
			SetHorizonAlert(checkPanel, 11);
			checkPanel = center.next_down.LevelPanelLeft;
			SetHorizonAlert(checkPanel, 11);
			break;
		case E_LOGIC_PATTERN.HORIZON_3:
			checkPanel = center.next_up.next_up.LevelPanelLeft;
			SetHorizonAlert(checkPanel, 11);
			checkPanel = checkPanel.next_down.next_down;
			SetHorizonAlert(checkPanel, 11);
			checkPanel = checkPanel.next_down.next_down;
			SetHorizonAlert(checkPanel, 11);
			break;
		// Nine panels down the column right of centre, starting three above it.
		case E_LOGIC_PATTERN.VIRTICAL_1:
			checkPanel = center.LevelPanelRight.next_up.next_up.next_up;
			SetVirticalAlert(checkPanel, 9);
			break;
		case E_LOGIC_PATTERN.VIRTICAL_2:
			checkPanel = center.LevelPanelRight.LevelPanelRight.next_up.next_up.next_up;
			SetVirticalAlert(checkPanel, 9);
			checkPanel = checkPanel.LevelPanelRight.LevelPanelRight;
			SetVirticalAlert(checkPanel, 9);
			break;
		case E_LOGIC_PATTERN.BEGINNER_1:
			checkPanel = center.LevelPanelRight.LevelPanelRight;
			SetVirticalAlert(checkPanel, 2, 1);
			checkPanel = checkPanel.LevelPanelRight.next_up;
			SetVirticalAlert(checkPanel, 2, 1);
			checkPanel = center.next_down;
			SetVirticalAlert(checkPanel, 1);
			break;
		case E_LOGIC_PATTERN.BEGINNER_2:
			checkPanel = center.LevelPanelRight.next_up.next_up;
			SetHorizonAlert(checkPanel, 2);
			checkPanel = center.LevelPanelRight.LevelPanelRight.next_down.next_down;
			SetHorizonAlert(checkPanel, 1);
			checkPanel = center.LevelPanelRight.LevelPanelRight.next_down.LevelPanelRight;
			SetHorizonAlert(checkPanel, 1);
			checkPanel = center.LevelPanelRight.LevelPanelRight.LevelPanelRight.LevelPanelRight.next_up;
			SetHorizonAlert(checkPanel, 1);
			break;
		case E_LOGIC_PATTERN.MIDDLE_1:
			checkPanel = center.LevelPanelRight.next_up.next_up.next_up;
			SetVirticalAlert(checkPanel, 3);
			checkPanel = checkPanel.LevelPanelRight.LevelPanelRight;
			SetVirticalAlert(checkPanel, 3);
			checkPanel = center.LevelPanelRight.LevelPanelRight.next_down;
			SetVirticalAlert(checkPanel, 3);
			checkPanel = checkPanel.LevelPanelRight.LevelPanelRight;
			SetVirticalAlert(checkPanel, 3);
			break;
		case E_LOGIC_PATTERN.MIDDLE_2:
			checkPanel = center.next_up.next_up;
			SetHorizonAlert(checkPanel, 3);
			checkPanel = center.next_up.LevelPanelRight.LevelPanelRight.LevelPanelRight;
			SetVirticalAlert(checkPanel, 3);
			checkPanel = center.next_down.next_down;
			SetHorizonAlert(checkPanel, 3);
			break;
		// Six columns from the centre's column rightwards, each marking every other panel and
		// starting alternately three and two above centre, form a checker pattern.
		case E_LOGIC_PATTERN.EXPERT_1:
			checkPanel = center.next_up.next_up.next_up;
			SetVirticalAlert(checkPanel, 5, 1);
			for (int i=0; i<2; ++i) {
				checkPanel = checkPanel.LevelPanelRight.next_down;
				SetVirticalAlert(checkPanel, 4, 1);
				checkPanel = checkPanel.LevelPanelRight.next_up;
				SetVirticalAlert(checkPanel, 5, 1);
			}
			checkPanel = checkPanel.LevelPanelRight.next_down;
			SetVirticalAlert(checkPanel, 5, 1);
			break;
		// Five columns of five, starting two above centre in the centre's column, make a 5 by 5
		// block that includes the centre.
		case E_LOGIC_PATTERN.MUST_HIT:	// 必中パターン
			checkPanel = center.next_up.next_up;
			for(int i=0;i<5;++i) {
				SetVirticalAlert(checkPanel, 5);
				checkPanel = checkPanel.LevelPanelRight;
			}
			break;
		// Ten three-panel columns, starting one left of and five above centre, each one column
		// right and one row lower than the last, form a band sloping down to the right.
		case E_LOGIC_PATTERN.ESCAPE_R:	// 右に動いて逃げる
			checkPanel = center.LevelPanelLeft.next_up.next_up.next_up.next_up.next_up;
			for(int i=0;i<10;++i) {
				SetVirticalAlert(checkPanel, 3);
				checkPanel = checkPanel.LevelPanelRight.next_down;
			}
			break;
		// Mirror of ESCAPE_R: starts three below centre and each column steps one row higher.
		case E_LOGIC_PATTERN.ESCAPE_L:	// 左に動いて逃げる
			checkPanel = center.LevelPanelLeft.next_down.next_down.next_down;
			for(int i=0;i<10;++i) {
				SetVirticalAlert(checkPanel, 3);
				checkPanel = checkPanel.LevelPanelRight.next_up;
			}
			break;
		// The middle column marks only the panels above and below centre, so the eight panels
		// around the centre are marked and the centre itself is not.
		case E_LOGIC_PATTERN.ENCLOSURE:	// 囲み
			checkPanel = center.LevelPanelLeft.next_up;
			for(int i=0;i<3;++i) {
				if(i == 1) {
					SetVirticalAlert(checkPanel, 2, 1);
				}
				else {
					SetVirticalAlert(checkPanel, 3);
				}
				checkPanel = checkPanel.LevelPanelRight;
			}
			break;
		// Unmatched logic values get the HORIZON_1 row.
		default:
			checkPanel = center.LevelPanelLeft;
			SetHorizonAlert(checkPanel, 11);
			break;
		}
	}
	
	///
	/// 落とし物イベントの条件を通過したか
	/// @return bool 通過したか true終わってる
	public bool IsEventEnd() {
		bool bRet = false;
		
		// INIT, ACTION and FINISH count as a running event; WAIT counts as ended even though its
		// action is still pending.
		if(m_Phase == E_EVENT_PHASE.WAIT || m_Phase == E_EVENT_PHASE.NONE) {
			bRet = true;
		}
		
		return bRet;
	}

	///
	/// イベントカウンタを取得
	/// @return イベントカウンタ
	public int eventCountID {
		get { return m_EventCount; }
	}

	///
	/// パネルが開いたイベントを通過しているかの判定
	/// @param int x
	/// @param int y
	/// 
	public bool IsOpenCell(int x, int y) {
		// True when an earlier ACTION step or restored save data recorded the cell.
		bool bRet = false;

		IntVector2 cell = new IntVector2(x, y);

		if(m_OpenCellList != null) {
			bRet = m_OpenCellList.Contains(cell);
		}

		return bRet;
	}

	///
	/// バトルシーンからフィールドシーンへ
	/// @param GameStatusManager.GameState oldState
	private void ChangeGameStateFieldHandler(GameStatusManager.GameState oldState) {
		// 1回目の開始のときは無視
		if (oldState == GameStatusManager.GameState.GameStateBattle && m_Phase == E_EVENT_PHASE.WAIT) {
			// 復帰
			if (m_TargetPanel != null) {
				// Puts back the alerts stored when the battle began during WAIT.
				for (int i=0; i<m_TargetPanel.Count; i++) {
					m_TargetPanel[i].SetAlert(true);
				}
			}

			// EMGLabelが出てないかもしれないので…
			QuestUIManager.Instance.SetViewEmgLabel(true);
		}
	}

	///
	/// フィールドシーンからバトルシーンへ
	/// @param GameStatusManager.GameState oldState
	private void ChangeGameStateBattleHandler(GameStatusManager.GameState oldState) {
		// 1回目の開始のときは無視
		if(oldState == GameStatusManager.GameState.GameStateField && m_Phase == E_EVENT_PHASE.WAIT) {
			// 記憶
			m_TargetPanel.Clear();
			// Stores the alerts as they stand on the map, then switches them off for the battle;
			// this happens only when the battle starts from the field during WAIT.
			LevelPanel[] ary = LevelPanelManager.Instance.Panels;
			for (int i=0; i<ary.Length; ++i) {
				if (ary[i].isAlert) {
					m_TargetPanel.Add(ary[i]);
					ary[i].SetAlert(false);
				}
			}

			// EMGLabelが出てないかもしれないので…
			QuestUIManager.Instance.SetViewEmgLabel(false);
		}
	}
}
