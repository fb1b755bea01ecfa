/*
 * Runs scripted tutorials as one phase machine, keyed by the selected quest id. Field and battle
 * code call the public event hooks at fixed moments. Each hook reads ClientData.m_SelectedQuest.id
 * and then switches on m_Phase to show a message, place or hide a pointer, lock or unlock panel
 * selection, and move m_Phase to the next step. Init must run before any hook, because it creates
 * the dialog and the two pointer objects the hooks use. Exit destroys the pointers. The battle
 * hooks do nothing while IsEnd reports an open must-close message, so a hook that is called again
 * and again advances one message per dismissal.
 */
using UnityEngine;

/// <summary>
/// One instance holds the single phase that every hook reads and writes. The static fields below
/// are reachable from outside without the instance.
/// </summary>
public class TutorialManager : Singleton<TutorialManager>
{
	// 変数定義 ================================================
	public enum E_ARROW_TYPE
	{
		PANEL,
		LIFE,
		SOUL,
		TURN,
		ICON,
		MAX
	};
	
	////////////////////////
	static public Dialog	m_dialog = null;
	/// <summary>
	/// Written from the first argument of every OpenEventDialog and OpenEventDialog_Direct call.
	/// Nothing in this class reads it.
	/// </summary>
	static public bool		hybrid;
	/// <summary>
	/// Created by Init and set to null by Exit. IsEnd treats null as nothing blocking, and
	/// IsOpenedTutoDialog treats it as no dialog open.
	/// </summary>
	static public TutorialDialog m_TutoDialog = null;
	static public bool DialogEnable = false;
	
	/// <summary>
	/// Set by each dialog open. While it is true, IsEnd returns false until the dialog reports
	/// closed, and IsEnd then clears it itself.
	/// </summary>
	private bool	mb_MustClose;	// なにかしらのタッチを許容するか

	/// <summary>
	/// Countdown in seconds for the pause steps (soul STEP_09/10, skill STEP_13/14). Each hook call
	/// in the waiting step subtracts Time.deltaTime from it, so it only runs out across repeated
	/// calls.
	/// </summary>
	private float	m_WaitTime = 0.0f;
	
	////////////////////////
	// 矢印関係
	private TutoArrowBattle m_Arrow;
	private TutoArrowBattle m_Finger;
	GameObject m_Arrow_Panel;
	GameObject m_Arrow_Life;
	GameObject m_Arrow_Soul;
	GameObject m_Arrow_Turn;
	GameObject m_Arrow_Icon;
	
	/// <summary>
	/// Cleared during the soul tutorial and by the skill-dialog pointer methods. It is set back to
	/// true at soul STEP_22 once that dialog closes.
	/// </summary>
	public bool mb_UseSkill = true;
	
	////////////////////////
	// チュートリアル
	public enum TutorialEvent
	{
		/// <summary>
		/// The early values are single bits. The NEW_TUTO values are plain step numbers, 10 apart,
		/// from per-script bases 10000, 11000, 12000 and 13000. For example, NEW_TUTO_2_STEP_5 =
		/// 11000 + 40 = 11040. The hooks compare exact values only. MAX comes out as 15001.
		/// </summary>
		INIT		= 0,
		MOVE_EVENT1 = 1,
		MOVE_EVENT2 = 2,
		ENEMY_EVENT = 4,
		BATTLE_START_EVENT1 = 8,
		BATTLE_WIN_EVENT = 16,
		UNIT_GET_EVENT = 32,
		BOSS_SERACH = 64,
		BOSS_PANEL_ADVICE = 128,
		BATTLE_START_EVENT2 = 256,
		BATTLE_START_EVENT3 = 512,
		MOVE_FREE_EVENT	= 1024,
		SOUL_LECTURE_1	= 2048,
		SOUL_LECTURE_2	= 4096,
		SOUL_LECTURE_3	= 8192,
		ENEMY_ENCOUNT_1	= 16384,
		BATTLE_END_EVENT_1	= 32768,
		ENEMY_SERCH_1		= 65536,
		ENEMY_ENCOUNT_2	= 131072,
		BATTLE_END_EVENT_2	= 262144,
		MOVE_POWERUP_1	= 524288,
		MOVE_POWERUP_2	= 1048576,
		BOSS_BATTLE		= 2097152,
		
		// 新チュートリアル_first
		NEW_TUTO_1_STEP_1			= 10000,
		NEW_TUTO_1_STEP_2			= NEW_TUTO_1_STEP_1 + 10,
		NEW_TUTO_1_STEP_3			= NEW_TUTO_1_STEP_1 + 20,
		NEW_TUTO_1_STEP_4			= NEW_TUTO_1_STEP_1 + 30,
		NEW_TUTO_1_STEP_5			= NEW_TUTO_1_STEP_1 + 40,
		NEW_TUTO_1_STEP_6			= NEW_TUTO_1_STEP_1 + 50,
		NEW_TUTO_1_STEP_7			= NEW_TUTO_1_STEP_1 + 60,
		NEW_TUTO_1_STEP_8			= NEW_TUTO_1_STEP_1 + 70,
		NEW_TUTO_1_STEP_9			= NEW_TUTO_1_STEP_1 + 80,
		NEW_TUTO_1_STEP_10			= NEW_TUTO_1_STEP_1 + 90,
		NEW_TUTO_1_STEP_11			= NEW_TUTO_1_STEP_1 + 100,


		NEW_TUTO_2_STEP_1			= 11000,
		NEW_TUTO_2_STEP_2			= NEW_TUTO_2_STEP_1 + 10,
		NEW_TUTO_2_STEP_3			= NEW_TUTO_2_STEP_1 + 20,
		NEW_TUTO_2_STEP_4			= NEW_TUTO_2_STEP_1 + 30,
		NEW_TUTO_2_STEP_5			= NEW_TUTO_2_STEP_1 + 40,
		NEW_TUTO_2_STEP_6			= NEW_TUTO_2_STEP_1 + 50,
		NEW_TUTO_2_STEP_7			= NEW_TUTO_2_STEP_1 + 60,
		NEW_TUTO_2_STEP_8			= NEW_TUTO_2_STEP_1 + 70,
		NEW_TUTO_2_STEP_9			= NEW_TUTO_2_STEP_1 + 80,
		NEW_TUTO_2_STEP_10			= NEW_TUTO_2_STEP_1 + 90,
		NEW_TUTO_2_STEP_11			= NEW_TUTO_2_STEP_1 + 100,
		NEW_TUTO_2_STEP_12			= NEW_TUTO_2_STEP_1 + 110,
		NEW_TUTO_2_STEP_13			= NEW_TUTO_2_STEP_1 + 120,
		NEW_TUTO_2_STEP_14			= NEW_TUTO_2_STEP_1 + 130,
		NEW_TUTO_2_STEP_15			= NEW_TUTO_2_STEP_1 + 140,
		NEW_TUTO_2_STEP_16			= NEW_TUTO_2_STEP_1 + 150,
		NEW_TUTO_2_STEP_17			= NEW_TUTO_2_STEP_1 + 160,
		NEW_TUTO_2_STEP_18			= NEW_TUTO_2_STEP_1 + 170,
		NEW_TUTO_2_STEP_19			= NEW_TUTO_2_STEP_1 + 180,
		NEW_TUTO_2_STEP_20			= NEW_TUTO_2_STEP_1 + 190,
		NEW_TUTO_2_STEP_21			= NEW_TUTO_2_STEP_1 + 200,


		NEW_TUTO_3_STEP_01			= 12000,
		NEW_TUTO_3_STEP_02			= NEW_TUTO_3_STEP_01 + 10,
		NEW_TUTO_3_STEP_03			= NEW_TUTO_3_STEP_01 + 20,
		NEW_TUTO_3_STEP_04			= NEW_TUTO_3_STEP_01 + 30,
		NEW_TUTO_3_STEP_05			= NEW_TUTO_3_STEP_01 + 40,
		NEW_TUTO_3_STEP_06			= NEW_TUTO_3_STEP_01 + 50,
		NEW_TUTO_3_STEP_07			= NEW_TUTO_3_STEP_01 + 60,
		NEW_TUTO_3_STEP_08			= NEW_TUTO_3_STEP_01 + 70,
		NEW_TUTO_3_STEP_09			= NEW_TUTO_3_STEP_01 + 80,
		NEW_TUTO_3_STEP_10			= NEW_TUTO_3_STEP_01 + 90,
		NEW_TUTO_3_STEP_11			= NEW_TUTO_3_STEP_01 + 100,
		NEW_TUTO_3_STEP_12			= NEW_TUTO_3_STEP_01 + 110,
		NEW_TUTO_3_STEP_13			= NEW_TUTO_3_STEP_01 + 120,
		NEW_TUTO_3_STEP_14			= NEW_TUTO_3_STEP_01 + 130,
		NEW_TUTO_3_STEP_15			= NEW_TUTO_3_STEP_01 + 140,
		NEW_TUTO_3_STEP_16			= NEW_TUTO_3_STEP_01 + 150,
		NEW_TUTO_3_STEP_17			= NEW_TUTO_3_STEP_01 + 160,
		NEW_TUTO_3_STEP_18			= NEW_TUTO_3_STEP_01 + 170,
		NEW_TUTO_3_STEP_19			= NEW_TUTO_3_STEP_01 + 180,
		NEW_TUTO_3_STEP_20			= NEW_TUTO_3_STEP_01 + 190,
		NEW_TUTO_3_STEP_21			= NEW_TUTO_3_STEP_01 + 200,
		NEW_TUTO_3_STEP_22			= NEW_TUTO_3_STEP_01 + 210,

		NEW_TUTO_4_STEP_01			= 13000,
		NEW_TUTO_4_STEP_02			= NEW_TUTO_4_STEP_01 + 10,
		NEW_TUTO_4_STEP_03			= NEW_TUTO_4_STEP_01 + 20,
		NEW_TUTO_4_STEP_04			= NEW_TUTO_4_STEP_01 + 30,
		NEW_TUTO_4_STEP_05			= NEW_TUTO_4_STEP_01 + 40,
		NEW_TUTO_4_STEP_06			= NEW_TUTO_4_STEP_01 + 50,
		NEW_TUTO_4_STEP_07			= NEW_TUTO_4_STEP_01 + 60,
		NEW_TUTO_4_STEP_08			= NEW_TUTO_4_STEP_01 + 70,
		NEW_TUTO_4_STEP_09			= NEW_TUTO_4_STEP_01 + 80,
		NEW_TUTO_4_STEP_10			= NEW_TUTO_4_STEP_01 + 90,
		NEW_TUTO_4_STEP_11			= NEW_TUTO_4_STEP_01 + 100,
		NEW_TUTO_4_STEP_12			= NEW_TUTO_4_STEP_01 + 110,
		NEW_TUTO_4_STEP_13			= NEW_TUTO_4_STEP_01 + 120,
		NEW_TUTO_4_STEP_14			= NEW_TUTO_4_STEP_01 + 130,
		NEW_TUTO_4_STEP_15			= NEW_TUTO_4_STEP_01 + 140,
		NEW_TUTO_4_STEP_16			= NEW_TUTO_4_STEP_01 + 150,
		NEW_TUTO_4_STEP_17			= NEW_TUTO_4_STEP_01 + 160,
		NEW_TUTO_4_STEP_18			= NEW_TUTO_4_STEP_01 + 170,
		NEW_TUTO_4_STEP_19			= NEW_TUTO_4_STEP_01 + 180,
		NEW_TUTO_4_STEP_20			= NEW_TUTO_4_STEP_01 + 190,
		NEW_TUTO_4_STEP_21			= NEW_TUTO_4_STEP_01 + 200,

		//Sample旧クエストでのチュートリアル
		OLD_TUTO_1_STEP_01		= 15000,
		MAX						= OLD_TUTO_1_STEP_01 + 1
	};

	public TutorialEvent getPhase
	{
		get
		{
			return m_Phase;
		}
	}
	/// <summary>
	/// Starts at INIT. No method here assigns INIT again, so the INIT branches in FieldEvent_First
	/// only fire while the phase is still untouched.
	/// </summary>
	TutorialEvent m_Phase = TutorialEvent.INIT;

	// メソッド定義 ============================================
	public void Init()
	{
// tutorial
		GameObject tuto = Instantiate(AssetLoader.Load ("Prefab/UI/Dialog_tutorial")) as GameObject;
		// The dialog comes from AssetLoader and is registered with UIManager. The two pointer
		// prefabs below are loaded through Resources.Load from the Battle tutorial folder instead.
		UIManager.Instance.AddObject(tuto.gameObject);
		// Stored in the static field, so IsEnd and IsOpenedTutoDialog see it through that field.
		m_TutoDialog = tuto.GetComponent<TutorialDialog>();
		
		////////////
		// 矢印
		string strFileName = "Prefab/UI/Tutorial/Battle/";
		
		// 矢印をload
		GameObject arrow = Instantiate(Resources.Load(strFileName + "Tutorial_Here_Arrow")) as GameObject;
		m_Arrow = arrow.GetComponent <TutoArrowBattle> ();
		// Both pointers start inactive. They stay hidden until a hook calls SetUp on them with a
		// target transform.
		m_Arrow.SetActive( false );
		
		// 指をload
		GameObject finger = Instantiate(Resources.Load(strFileName + "Tutorial_Tap_Arrow")) as GameObject;
		m_Finger = finger.GetComponent <TutoArrowBattle>();	
		m_Finger.SetActive( false );
	}
	public void Exit()
	{
		// Only the reference is dropped; the dialog object itself is not destroyed here. After
		// this, IsEnd returns true and IsOpenedTutoDialog returns false.
		m_TutoDialog = null;

		// The null checks let Exit run even when Init never created the pointers.
		if( m_Arrow != null )
		{
			Destroy( m_Arrow.gameObject );
		}
		if( m_Finger != null )
		{
			Destroy( m_Finger.gameObject );
		}
	}
	
	/* Field時 1回だけ
	 */
	public void FieldEvent_First()
	{
		Debug.LogWarning(">FieldEvent_First");
		// The quest id picks the script. Ids not listed here leave m_Phase as it is.
		int id = ClientData.m_SelectedQuest.id;
		switch(id)
		{
			// 新規チュートリアル
			case 80000:
				switch(m_Phase)
				{
					// From INIT this only sets the starting step and shows nothing. For quest
					// 80000 the first message (NEW_TUTO_01_MSG_1) opens on the next
					// FieldEvent_MoveEnd at STEP_1.
					case TutorialEvent.INIT:
						m_Phase = TutorialEvent.NEW_TUTO_1_STEP_1;
						break;

					// Reached after FieldEvent_MoveEnd has moved the phase to STEP_3. The message
					// must be closed, and FieldEvent_SelectPanel then handles STEP_4.
					case TutorialEvent.NEW_TUTO_1_STEP_3:
						OpenEventDialog( false, "NEW_TUTO_01_MSG_3", true);
						m_Phase = TutorialEvent.NEW_TUTO_1_STEP_4;
						break;
					
					case TutorialEvent.NEW_TUTO_1_STEP_6:
						Singleton<SelectPanelManager>.Instance.EnableSelect();
						m_Phase = TutorialEvent.NEW_TUTO_1_STEP_7;
						break;
				}
				break;
			
			// 新規チュートリアル_skill
			case 80001:
				switch(m_Phase)
				{
					case TutorialEvent.INIT:
						// Starts at STEP_2, and FieldEvent_MoveEnd opens NEW_TUTO_02_MSG_1 at that
						// step.
						m_Phase = TutorialEvent.NEW_TUTO_2_STEP_2;
						break;
				}
				break;
			
			// 新規チュートリアル_soul
			case 80002:
				switch(m_Phase)
				{
					case TutorialEvent.INIT:
						m_Phase = TutorialEvent.NEW_TUTO_3_STEP_01;
						break;
					
					// Soul STEP_14 is handled in several hooks. Only this one shows
					// NEW_TUTO_03_MSG_10 and moves the phase to STEP_15.
					case TutorialEvent.NEW_TUTO_3_STEP_14:
						Singleton<SelectPanelManager>.Instance.DisableSelect();
						OpenEventDialog( true, "NEW_TUTO_03_MSG_10", true);
						m_Phase = TutorialEvent.NEW_TUTO_3_STEP_15;
						break;
				}
				break;
			
			// 新規チュートリアル_death
			case 80005:
				switch(m_Phase)
				{
					case TutorialEvent.INIT:
						m_Phase = TutorialEvent.NEW_TUTO_4_STEP_01;
						break;
					
					default:
						Debug.Log("Sample/");
						break;
				}
				break;
				
			// sample
			case 80003:
			case 80004:
			case 80006:
			case 80007:
			case 80008:
				m_Phase = TutorialEvent.OLD_TUTO_1_STEP_01;
				break;
		}
	}

	/* SelectPanel生成時 1回だけ 
	 * ステップのテキスト表示などのまだ矢印とかの対象がないものを描画
	 */
	public void FieldEvent_SelectPanel()
	{
		// Handles steps whose message needs no pointer target yet. A step here usually turns
		// selection back on and then shows the next line.
		int id = ClientData.m_SelectedQuest.id;
		switch(id)
		{
			// 新規チュートリアル
			case 80000:
				switch(m_Phase)
				{
					case TutorialEvent.NEW_TUTO_1_STEP_4:
						Singleton<SelectPanelManager>.Instance.EnableSelect();
						m_Phase = TutorialEvent.NEW_TUTO_1_STEP_5;
						break;					
				}
				break;
			
			// 新規チュートリアル_skill
			case 80001:
   				break;
			
			// 新規チュートリアル_soul
			case 80002:
				switch(m_Phase)
				{
					// This message is opened with must_close false, so selection stays enabled
					// while the text is up. TutorialEvent_Battle then picks up STEP_03.
					case TutorialEvent.NEW_TUTO_3_STEP_02:
						Singleton<SelectPanelManager>.Instance.EnableSelect();
						OpenEventDialog( true, "NEW_TUTO_03_MSG_2", false);
						m_Phase = TutorialEvent.NEW_TUTO_3_STEP_03;
						break;
					
					case TutorialEvent.NEW_TUTO_3_STEP_09:
						// Points m_Arrow at the soul total, pauses party and enemy animations, and
						// starts a 3.0 second wait for STEP_10.
						ArrowSoul_Active();
						m_WaitTime = 3.0f;
						
						Singleton<BattleManager>.Instance.PausePartyEnemyAnim_ForTuto();
						m_Phase = TutorialEvent.NEW_TUTO_3_STEP_10;
						break;
					
					case TutorialEvent.NEW_TUTO_3_STEP_10:
						// Each call takes away that frame's deltaTime. At deltaTime 0.0167, the
						// 3.0 budget runs out after about 180 calls. Only then are the animations
						// replayed and STEP_11 reached.
						if( m_WaitTime > 0.0f )
						{
							m_WaitTime -= Time.deltaTime;
						}
						else
						{
							m_WaitTime = 0.0f;
							Singleton<BattleManager>.Instance.ReplayPartyEnemyAnim_ForTuto();
							
							m_Phase = TutorialEvent.NEW_TUTO_3_STEP_11;
						}
						break;
					
		            case TutorialEvent.NEW_TUTO_3_STEP_11:
						// The party's current soul and the soul cost of PartyUnit[3] fill the
						// placeholders of NEW_TUTO_03_MSG_7. Index 3 is the same unit that
						// ArrowSkill_Active(3) points at.
						int total_pp		= Party.Soul;
						int need_soul		= Party.PartyUnit[3].CharaData.m_AsMaster.soul;
						
						string tempStr		= string.Format(GameText.Get("NEW_TUTO_03_MSG_7"), total_pp.ToString(), need_soul.ToString());
						
						// The text is already resolved and formatted, so the _Direct variant
						// passes it through instead of a message key.
						OpenEventDialog_Direct( true, tempStr, true);
						m_Phase = TutorialEvent.NEW_TUTO_3_STEP_12;
						break;
					
					case TutorialEvent.NEW_TUTO_3_STEP_12:
						Singleton<SelectPanelManager>.Instance.EnableSelect();
						
						ArrowSoul_Deactive();
						OpenEventDialog( true, "NEW_TUTO_03_MSG_8", false);
						// Moves to STEP_21. TutorialEvent_Battle handles that step by pointing at
						// icon 3 again.
						m_Phase = TutorialEvent.NEW_TUTO_3_STEP_21;
						break;
						
					case TutorialEvent.NEW_TUTO_3_STEP_13:
						Singleton<SelectPanelManager>.Instance.EnableSelect();
						
						OpenEventDialog( true, "NEW_TUTO_03_MSG_9", false);
						m_Phase = TutorialEvent.NEW_TUTO_3_STEP_14;
						break;

					case TutorialEvent.NEW_TUTO_3_STEP_15:
						Singleton<SelectPanelManager>.Instance.EnableSelect();
						m_Phase = TutorialEvent.NEW_TUTO_3_STEP_16;
						break;
				}
				break;
			
			// 新規チュートリアル_death
			case 80005:
				switch(m_Phase)
				{
					// Death-quest steps alternate with FieldEvent_MoveEnd: MoveEnd opens MSG_1 and
					// MSG_3, and this hook opens MSG_2 and MSG_4.
					case TutorialEvent.NEW_TUTO_4_STEP_02:
						OpenEventDialog( true, "NEW_TUTO_04_MSG_2", true);
						m_Phase = TutorialEvent.NEW_TUTO_4_STEP_03;
						break;
					
					case TutorialEvent.NEW_TUTO_4_STEP_03:
						ArrowSoul_Active();
						Singleton<SelectPanelManager>.Instance.EnableSelect();
						m_Phase = TutorialEvent.NEW_TUTO_4_STEP_04;
						break;
					
					case TutorialEvent.NEW_TUTO_4_STEP_05:
						Singleton<SelectPanelManager>.Instance.EnableSelect();
						OpenEventDialog( true, "NEW_TUTO_04_MSG_4", false);
						m_Phase = TutorialEvent.NEW_TUTO_4_STEP_06;
						break;
				}
				break;
		}
	}

	/* 空白パネルへの移動開始時時 n回 
	 */
	public void FieldEvent_MoveStart()
	{
		Debug.LogWarning( ">Call FieldEvent_MoveStart");
		int id = ClientData.m_SelectedQuest.id;
		switch(id)
		{
			// 新規チュートリアル
			case 80000:
				switch(m_Phase)
				{
					// Hides the finger that SetArrowPanel(4) showed once the player starts moving.
					// The phase is unchanged, and FieldEvent_MoveEnd at STEP_2 advances it.
					case TutorialEvent.NEW_TUTO_1_STEP_2:
						ArrowPanel_Deactive();
						break;
				}
				break;
		}
	}

	/* 空白パネルへの移動終了時時 n回 
	 */
	public void FieldEvent_MoveEnd()
	{
		Debug.LogWarning(">Call FieldEvent_MoveEnd()");
		
		int id = ClientData.m_SelectedQuest.id;
		switch(id)
		{
			// 新規チュートリアル
			case 80000:
				switch(m_Phase)
				{
					case TutorialEvent.NEW_TUTO_1_STEP_1:
						OpenEventDialog( true, "NEW_TUTO_01_MSG_1", false);
						// Index 4 decodes to row 4/4 = 1 with 4%4 = 0 steps left, which is the
						// rightmost panel of row 1.
						SetArrowPanel( 4 );
						m_Phase = TutorialEvent.NEW_TUTO_1_STEP_2;
						break;
					
					case TutorialEvent.NEW_TUTO_1_STEP_2:
						OpenEventDialog( true, "NEW_TUTO_01_MSG_2", true);
						m_Phase = TutorialEvent.NEW_TUTO_1_STEP_3;
						break;
					
					case TutorialEvent.NEW_TUTO_1_STEP_5:
						// Until the distance to the boss line is 3 or less, the phase stays at
						// STEP_5, and every later move checks again.
						int dist = Singleton<LevelPanelManager>.Instance.GetDistanceToBossLine();
						if( dist <= 3 )
						{
							OpenEventDialog( true, "NEW_TUTO_01_MSG_4", true);
							m_Phase = TutorialEvent.NEW_TUTO_1_STEP_6;
						}
						break;
				}
				break;
			
			// 新規チュートリアル_skill
			case 80001:
				switch(m_Phase)
				{
					case TutorialEvent.NEW_TUTO_2_STEP_2:
						OpenEventDialog( true, "NEW_TUTO_02_MSG_1", false);
						m_Phase = TutorialEvent.NEW_TUTO_2_STEP_3;
						break;
					
					case TutorialEvent.NEW_TUTO_2_STEP_3:
						OpenEventDialog( true, "NEW_TUTO_02_MSG_2", false);
						m_Phase = TutorialEvent.NEW_TUTO_2_STEP_4;
						break;
					
					case TutorialEvent.NEW_TUTO_2_STEP_6:
						Debug.LogWarning(">TEST_1");
						OpenEventDialog( true, "NEW_TUTO_02_MSG_5", false);
						m_Phase = TutorialEvent.NEW_TUTO_2_STEP_7;
						break;
				}
   				break;
			
			// 新規チュートリアル_soul
			case 80002:
				switch(m_Phase)
				{
					case TutorialEvent.NEW_TUTO_3_STEP_01:
						OpenEventDialog( true, "NEW_TUTO_03_MSG_1", true);
						m_Phase = TutorialEvent.NEW_TUTO_3_STEP_02;
						break;
					
					case TutorialEvent.NEW_TUTO_3_STEP_08:
						// Skill use and panel selection are turned off before the soul lecture
						// starts at STEP_09.
						mb_UseSkill = false;
						
						Singleton<SelectPanelManager>.Instance.DisableSelect();
						OpenEventDialog( true, "NEW_TUTO_03_MSG_6", true);
						m_Phase = TutorialEvent.NEW_TUTO_3_STEP_09;
						break;
					
					// Keeps selection off on moves while the phase stays at STEP_14.
					// FieldEvent_First is what advances it.
					case TutorialEvent.NEW_TUTO_3_STEP_14:
						Singleton<SelectPanelManager>.Instance.DisableSelect();
						break;
				}
				break;
			
			// 新規チュートリアル_death
			case 80005:
				switch(m_Phase)
				{
					case TutorialEvent.NEW_TUTO_4_STEP_01:
						OpenEventDialog( true, "NEW_TUTO_04_MSG_1", true);
						m_Phase = TutorialEvent.NEW_TUTO_4_STEP_02;
						break;
					
					case TutorialEvent.NEW_TUTO_4_STEP_04:
						OpenEventDialog( true, "NEW_TUTO_04_MSG_3", true);
						m_Phase = TutorialEvent.NEW_TUTO_4_STEP_05;
						break;
					
					// Moves through STEP_07 and STEP_08 with no message. STEP_09 waits here until
					// TutorialEvent_Battle handles it.
					case TutorialEvent.NEW_TUTO_4_STEP_07:
						m_Phase = TutorialEvent.NEW_TUTO_4_STEP_08;
						break;
					
					case TutorialEvent.NEW_TUTO_4_STEP_08:
						m_Phase = TutorialEvent.NEW_TUTO_4_STEP_09;
						break;
					
					case TutorialEvent.NEW_TUTO_4_STEP_09:
						break;
				}
				break;
		}
	}

	/* Battle時 1回 敵 登録をDeadCollision処理前に
	*/
	public void TutorialEvent_Battle()
	{
		// IsEnd also clears mb_MustClose once the dialog has closed. So the first call after a
		// must-close message is dismissed goes ahead, and the calls before it are ignored.
		if( IsEnd() )
		{
			Debug.LogWarning(">Call TutorialEvent_Battle");
			
			// 一度だけ追加されるものはここで
			int id = ClientData.m_SelectedQuest.id;
			switch(id)
			{
				// 新規チュートリアル
				case 80000:
					switch(m_Phase)
					{
						case TutorialEvent.NEW_TUTO_1_STEP_7:
							OpenEventDialog( true, "NEW_TUTO_01_MSG_5", true);
							m_Phase = TutorialEvent.NEW_TUTO_1_STEP_8;
							break;
						
						case TutorialEvent.NEW_TUTO_1_STEP_8:
							OpenEventDialog( true, "NEW_TUTO_01_MSG_6", true);
							m_Phase = TutorialEvent.NEW_TUTO_1_STEP_9;
							break;
						
						// やることは最初だけのため
						case TutorialEvent.NEW_TUTO_1_STEP_9:
							Singleton<SelectPanelManager>.Instance.EnableSelect();
							
							Singleton<BattleManager>.Instance.ChangeSeqToPartyAction_ForTuto();
							m_Phase = TutorialEvent.NEW_TUTO_1_STEP_10;
							break;
					}
					
					break;
				
				// 新規チュートリアル_skill
				case 80001:
					switch(m_Phase)
					{
						case TutorialEvent.NEW_TUTO_2_STEP_4:
							OpenEventDialog( true, "NEW_TUTO_02_MSG_3", true);
							m_Phase = TutorialEvent.NEW_TUTO_2_STEP_5;
							break;
						
						case TutorialEvent.NEW_TUTO_2_STEP_5:
							OpenEventDialog( true, "NEW_TUTO_02_MSG_4", false);
							ReleaseBattleCtrl();
							// Moves to STEP_7, which FieldEvent_BattleEnd handles next by opening
							// NEW_TUTO_02_MSG_5.
							m_Phase = TutorialEvent.NEW_TUTO_2_STEP_7;
							break;
						
						case TutorialEvent.NEW_TUTO_2_STEP_9:
							ArrowLife_Active();
							OpenEventDialog( true, "NEW_TUTO_02_MSG_6", true);
							m_Phase = TutorialEvent.NEW_TUTO_2_STEP_10;
							break;
						
						case TutorialEvent.NEW_TUTO_2_STEP_10:
							ArrowLife_Deactive();
							OpenEventDialog( true, "NEW_TUTO_02_MSG_7", false);
							m_Phase = TutorialEvent.NEW_TUTO_2_STEP_11;

							// Index 7 decodes to row 7/4 = 1, then 7%4 = 3 steps left along
							// LeftPanel.
							SetArrowPanel( 7 );
							ReleaseBattleCtrl();
							break;
						
						case TutorialEvent.NEW_TUTO_2_STEP_11:
							OpenEventDialog( true, "NEW_TUTO_02_MSG_8", true);
							
							ArrowPanel_Deactive();
							m_Phase = TutorialEvent.NEW_TUTO_2_STEP_12;
							break;
						
						case TutorialEvent.NEW_TUTO_2_STEP_12:
							OpenEventDialog( true, "NEW_TUTO_02_MSG_9", true);
							
							m_Phase = TutorialEvent.NEW_TUTO_2_STEP_13;
							break;
						
						case TutorialEvent.NEW_TUTO_2_STEP_13:
							ArrowTurnActive();
							// Same timed pause as soul STEP_09/10, but the arrow points at the
							// turn counter here.
							m_WaitTime = 3.0f;
							
							Singleton<BattleManager>.Instance.PausePartyEnemyAnim_ForTuto();
							m_Phase = TutorialEvent.NEW_TUTO_2_STEP_14;
							break;
						
						case TutorialEvent.NEW_TUTO_2_STEP_14:						
							if( m_WaitTime > 0.0f )
							{
								m_WaitTime -= Time.deltaTime;
							}
							else
							{
								ArrowTurnDeactive();
								m_WaitTime = 0.0f;
								
								Singleton<BattleManager>.Instance.ReplayPartyEnemyAnim_ForTuto();
								OpenEventDialog( true, "NEW_TUTO_02_MSG_10", true);
								m_Phase = TutorialEvent.NEW_TUTO_2_STEP_15;
							}
							break;
						
						case TutorialEvent.NEW_TUTO_2_STEP_15:
							OpenEventDialog( true, "NEW_TUTO_02_MSG_11", false);
							
							m_Phase = TutorialEvent.NEW_TUTO_2_STEP_16;
							
							// Index 0 is row 0, rightmost panel, shown with the slide animation
							// step. TutorialEvent_Error and FieldEvent_BattleEnd continue from
							// STEP_16.
							ArrowSlide_Active(0);
							ReleaseBattleCtrl();
							break;
						
						case TutorialEvent.NEW_TUTO_2_STEP_17:
							OpenEventDialog( true, "NEW_TUTO_02_MSG_14", true);
							
							m_Phase = TutorialEvent.NEW_TUTO_2_STEP_18;
							break;
						
						case TutorialEvent.NEW_TUTO_2_STEP_18:
							OpenEventDialog( true, "NEW_TUTO_02_MSG_15", false);
							
							m_Phase = TutorialEvent.NEW_TUTO_2_STEP_19;
							ReleaseBattleCtrl();
							break;
					}
					break;
				
				// 新規チュートリアル_soul
				case 80002:
					switch(m_Phase)
					{
						case TutorialEvent.NEW_TUTO_3_STEP_03:
							OpenEventDialog( true, "NEW_TUTO_03_MSG_3", true);
							m_Phase = TutorialEvent.NEW_TUTO_3_STEP_04;
							break;
						
						case TutorialEvent.NEW_TUTO_3_STEP_04:
							// Points the finger at character icon 3 and forces party action. The
							// phase goes to STEP_08, which FieldEvent_MoveEnd and
							// FieldEvent_BattleEnd handle.
							ArrowSkill_Active(3);
							OpenEventDialog( true, "NEW_TUTO_03_MSG_4", true);
							Singleton<BattleManager>.Instance.ChangeSeqToPartyAction_ForTuto();
							
							m_Phase = TutorialEvent.NEW_TUTO_3_STEP_08;
							break;
						
						case TutorialEvent.NEW_TUTO_3_STEP_14:
							ReleaseBattleCtrl();
							break;
						
						case TutorialEvent.NEW_TUTO_3_STEP_16:
							OpenEventDialog( true, "NEW_TUTO_03_MSG_11", false);
							m_Phase = TutorialEvent.NEW_TUTO_3_STEP_17;
							
							ReleaseBattleCtrl();
							break;
						
						case TutorialEvent.NEW_TUTO_3_STEP_17:
							OpenEventDialog( true, "NEW_TUTO_03_MSG_13", false);
							m_Phase = TutorialEvent.NEW_TUTO_3_STEP_19;
							ReleaseBattleCtrl();
							break;
						
						case TutorialEvent.NEW_TUTO_3_STEP_21:
							ArrowSkill_Active(3);
							OpenEventDialog( true, "NEW_TUTO_03_MSG_9", true);
							m_Phase = TutorialEvent.NEW_TUTO_3_STEP_22;
							break;
						
						case TutorialEvent.NEW_TUTO_3_STEP_22:
							// This checks for closure on its own rather than relying on IsEnd.
							// Once the dialog is closed it re-enables skills and enters STEP_20,
							// which TutorialEvent_BeatBoss and TutorialEvent_Error wait on.
							if( m_TutoDialog.IsClosed() )
							{
								m_Phase = TutorialEvent.NEW_TUTO_3_STEP_20;
								
								mb_UseSkill = true;
								Singleton<BattleManager>.Instance.ChangeSeqToPartyAction_ForTuto();
							}
							break;
					}
					break;
				
				// 新規チュートリアル_death
				case 80005:
					switch(m_Phase)
					{
						case TutorialEvent.NEW_TUTO_4_STEP_06:
							ReleaseBattleCtrl();
							break;
						
						case TutorialEvent.NEW_TUTO_4_STEP_09:
							OpenEventDialog( true, "NEW_TUTO_04_MSG_6", false);
							ReleaseBattleCtrl();
							m_Phase = TutorialEvent.NEW_TUTO_4_STEP_10;
							break;
						
						case TutorialEvent.NEW_TUTO_4_STEP_10:
							OpenEventDialog( true, "NEW_TUTO_04_MSG_7", false);
							
							m_Phase = TutorialEvent.NEW_TUTO_4_STEP_12;
							
							ReleaseBattleCtrl();
							break;
					}
					break;
				// For quest ids without a script here, every call only unlocks selection and hands
				// the turn to the party.
				default:
					ReleaseBattleCtrl();
					break;
			}
			
		}
	}

	/* Battle時 1回 すべての敵が消えた時に
	*/
	public void TutorialEvent_BeatBoss()
	{
		// Each scripted quest follows the same pattern: the first call shows a must-close message
		// and advances, and the next call after dismissal moves the battle to quest clear.
		if( IsEnd() )
		{
			int id = ClientData.m_SelectedQuest.id;
			switch(id)
			{
				// 新規チュートリアル
				case 80000:
					switch(m_Phase)
					{
						case TutorialEvent.NEW_TUTO_1_STEP_10:
							OpenEventDialog( true, "NEW_TUTO_01_MSG_7", true);
							m_Phase = TutorialEvent.NEW_TUTO_1_STEP_11;
							break;
						case TutorialEvent.NEW_TUTO_1_STEP_11:
							Singleton<BattleManager>.Instance.ChangeSeqToQuestClear_ForTuto();
							break;
					}
					break;
				
				// 新規チュートリアル_skill
				case 80001:
					switch(m_Phase)
					{
						case TutorialEvent.NEW_TUTO_2_STEP_19:
							OpenEventDialog( true, "NEW_TUTO_02_MSG_17", true);
							m_Phase = TutorialEvent.NEW_TUTO_2_STEP_20;
							break;
						case TutorialEvent.NEW_TUTO_2_STEP_20:
							Singleton<BattleManager>.Instance.ChangeSeqToQuestClear_ForTuto();
							break;
					}
					break;
				
				// 新規チュートリアル_soul
				case 80002:
					// The soul quest clears only at STEP_20. That step is reached from
					// TutorialEvent_Battle at STEP_22 or from TutorialEvent_Error at STEP_19.
					if( m_Phase == TutorialEvent.NEW_TUTO_3_STEP_20 )
					{
						ArrowSoul_Deactive();
						Singleton<BattleManager>.Instance.ChangeSeqToQuestClear_ForTuto();
					}
					break;
				
				// 新規チュートリアル_death
				case 80005:
					switch(m_Phase)
					{
						case TutorialEvent.NEW_TUTO_4_STEP_12:
							OpenEventDialog( true, "NEW_TUTO_04_MSG_8", true);
							m_Phase = TutorialEvent.NEW_TUTO_4_STEP_13;
							break;
						case TutorialEvent.NEW_TUTO_4_STEP_13:
							Singleton<BattleManager>.Instance.ChangeSeqToQuestClear_ForTuto();
							break;
					}
					break;
				default:
					Singleton<BattleManager>.Instance.ChangeSeqToQuestClear_ForTuto();
					break;
			}
		}
	}

	/* Battle時 n回(Error時のみ) Roop受付ボタンタウチの時 
	*/
	public void TutorialEvent_Error()
	{
		// Steps here come in pairs. The first call shows a hint and advances one step. The next
		// call after dismissal drops back one step and hands control back, so every further error
		// repeats the same hint.
		if( IsEnd() )
		{
			int id = ClientData.m_SelectedQuest.id;
			switch(id)
			{
				// 新規チュートリアル_1ターン経過後の追加
				case 80001:
					switch(m_Phase)
					{
						// Example: STEP_16 shows NEW_TUTO_02_MSG_12 and moves to STEP_17. The next
						// call re-shows the slide pointer on panel index 0 and returns to STEP_16.
						case TutorialEvent.NEW_TUTO_2_STEP_16:
							ArrowSlide_Deactive();
							OpenEventDialog( true, "NEW_TUTO_02_MSG_12", true);
							m_Phase = TutorialEvent.NEW_TUTO_2_STEP_17;
							break;
						case TutorialEvent.NEW_TUTO_2_STEP_17:
							ArrowSlide_Active(0);
							m_Phase = TutorialEvent.NEW_TUTO_2_STEP_16;
							ReleaseBattleCtrl();
							break;
						
						case TutorialEvent.NEW_TUTO_2_STEP_19:
							OpenEventDialog( true, "NEW_TUTO_02_MSG_16", true);
							m_Phase = TutorialEvent.NEW_TUTO_2_STEP_20;
							break;
						case TutorialEvent.NEW_TUTO_2_STEP_20:
							m_Phase = TutorialEvent.NEW_TUTO_2_STEP_19;
							ReleaseBattleCtrl();
							break;
					}
					break;
				
				// 新規チュートリアル_1ターン経過後の追加
				case 80002:
					switch(m_Phase)
					{
						case TutorialEvent.NEW_TUTO_3_STEP_17:
							OpenEventDialog( true, "NEW_TUTO_03_MSG_12", true);
							m_Phase = TutorialEvent.NEW_TUTO_3_STEP_18;
							break;
						case TutorialEvent.NEW_TUTO_3_STEP_18:
							m_Phase = TutorialEvent.NEW_TUTO_3_STEP_17;
							ReleaseBattleCtrl();
							break;
						
						case TutorialEvent.NEW_TUTO_3_STEP_19:
							OpenEventDialog( true, "NEW_TUTO_03_MSG_14", true);
							m_Phase = TutorialEvent.NEW_TUTO_3_STEP_20;
							break;
						case TutorialEvent.NEW_TUTO_3_STEP_20:
							m_Phase = TutorialEvent.NEW_TUTO_3_STEP_19;
							ReleaseBattleCtrl();
							break;
					}
					break;
				// 新規チュートリアル_death
				case 80005:
					switch(m_Phase)
					{
						case TutorialEvent.NEW_TUTO_4_STEP_10:
							OpenEventDialog( true, "NEW_TUTO_BTL_ERR_1", true);
							m_Phase = TutorialEvent.NEW_TUTO_4_STEP_11;
							break;
						case TutorialEvent.NEW_TUTO_4_STEP_11:
							m_Phase = TutorialEvent.NEW_TUTO_4_STEP_10;
							ReleaseBattleCtrl();
							break;
						
						case TutorialEvent.NEW_TUTO_4_STEP_12:
							OpenEventDialog( true, "NEW_TUTO_BTL_ERR_2", true);
							m_Phase = TutorialEvent.NEW_TUTO_4_STEP_13;
							break;
						case TutorialEvent.NEW_TUTO_4_STEP_13:
							m_Phase = TutorialEvent.NEW_TUTO_4_STEP_12;
							ReleaseBattleCtrl();
							break;
					}
					break;
				default:
					ReleaseBattleCtrl();
					break;
			}
		}
	}
	////////////////////////////////////////////
	/* Field時 1回 都市リザルトディスプレイへの移動前
	*/
	public void FieldEvent_BattleEnd()
	{
		Debug.LogWarning(">FieldEvent_BattleEnd");
		
		int id = ClientData.m_SelectedQuest.id;
		switch(id)
		{
			// 新規チュートリアル
			case 80000:
				break;
			
			// 新規チュートリアル_skill
			case 80001:
				switch(m_Phase)
				{
					// Reached from TutorialEvent_Battle at STEP_5. The next step, STEP_8, is taken
					// by SetEnemyState.
					case TutorialEvent.NEW_TUTO_2_STEP_7:
						OpenEventDialog( true, "NEW_TUTO_02_MSG_5", false);
						m_Phase = TutorialEvent.NEW_TUTO_2_STEP_8;
						break;
					
						// 新規チュートリアル_1ターン経過後の追加
					case TutorialEvent.NEW_TUTO_2_STEP_16:
						OpenEventDialog( true, "NEW_TUTO_02_MSG_13", false);
						m_Phase = TutorialEvent.NEW_TUTO_2_STEP_17;
						break;
				}
				break;
			
			// 新規チュートリアル_soul
			case 80002:
				switch(m_Phase)
				{					
					case TutorialEvent.NEW_TUTO_3_STEP_08:
						Singleton<SelectPanelManager>.Instance.DisableSelect();
						break;
					
					case TutorialEvent.NEW_TUTO_3_STEP_14:
						Singleton<SelectPanelManager>.Instance.DisableSelect();
						break;
				}
				// Runs after every battle end in quest 80002, whatever the phase, so skills stay
				// off until soul STEP_22 sets mb_UseSkill again.
				mb_UseSkill = false;
				break;
				
			// 新規チュートリアル_death
			case 80005:
				switch(m_Phase)
				{
					case TutorialEvent.NEW_TUTO_4_STEP_06:
						ArrowSoul_Deactive();
						OpenEventDialog( true, "NEW_TUTO_04_MSG_5", true);
						m_Phase = TutorialEvent.NEW_TUTO_4_STEP_07;
						break;
				}
				break;
		}
	}
	
	///////////////////////
	// 表示
	
	void OpenEventDialog( bool hybrid_flag, string msg_key, bool must_close = false)
	{
		// The flags are stored before the dialog opens so IsEnd sees them right away. Selection is
		// turned off only for must-close messages, but SetSystemLock(true) runs for every message.
		hybrid = hybrid_flag;
		mb_MustClose = must_close;
		if( mb_MustClose )
		{
			Singleton<SelectPanelManager>.Instance.DisableSelect();
		}
		
		m_TutoDialog.OpenMessage(msg_key);
		Singleton<SelectPanelManager>.Instance.SetSystemLock(true);
	}

	
	void OpenEventDialog_Direct( bool hybrid_flag, string msg, bool must_close = false )
	{
		hybrid = hybrid_flag;
		mb_MustClose = must_close;
		
		if( mb_MustClose )
		{
			Singleton<SelectPanelManager>.Instance.DisableSelect();
		}
		
		// Same as OpenEventDialog, except the string is shown as given instead of being looked up
		// by key.
		m_TutoDialog.OpenMessage_Direct(msg);
		Singleton<SelectPanelManager>.Instance.SetSystemLock(true);
	}
	
	public bool IsEnd()
	{
		// Returns true when there is no dialog, or when the last message did not require closing.
		// Otherwise it returns true only on the first check after the dialog closes, and that
		// check resets mb_MustClose.
		bool ret = false;
		
		if( m_TutoDialog == null )
		{
			Debug.Log("TEST");
			ret = true;
		}
		else if( mb_MustClose )
		{
			if( m_TutoDialog.IsClosed() )
			{
				mb_MustClose = false;
				ret	= true;
			}
		}
		else
		{
			ret = true;
		}
		
		return ret;
	}
	
	void ReleaseBattleCtrl()
	{
		// Selection is enabled before the sequence change, so the party action starts with panels
		// selectable.
		Singleton<SelectPanelManager>.Instance.EnableSelect();
		Singleton<BattleManager>.Instance.ChangeSeqToPartyAction_ForTuto();
	}

	public void SetEnemyState( Enemy enemy )
	{
		if( enemy != null )
		{
			int id = ClientData.m_SelectedQuest.id;
			switch(id)
			{
				// 新規チュートリアル
				case 80001:
					// Only in the skill quest at STEP_8. The first enemy passed in gets
					// FIRST_ACTION, and the phase then moves to STEP_9, so later enemies are left
					// alone.
					switch(m_Phase)
					{					
						case TutorialEvent.NEW_TUTO_2_STEP_8:
							enemy.SetMiscFlagBit( Enemy.MiscFlagBit.FIRST_ACTION, true );
							m_Phase = TutorialEvent.NEW_TUTO_2_STEP_9;
							break;
					}
					break;
			}
		}
	}
	
	///////////////////////////////////

	void SetArrowPanel( int index)
	{
		// いったいどこが最初のパネル!!!
		// SelectPanelManagerが知っているはずー！！！
		SelectPanel tempPanel = Singleton<SelectPanelManager>.Instance.m_RightEndPanels[index/4];
		for( int i = 0; i < index%4; i++)
		{
			if( tempPanel.LeftPanel != null )
			{
				tempPanel = tempPanel.LeftPanel;
			}
			else
			{
				Debug.LogError(">Panel is Nothing : " + i);
				break;
			}
			
		}
		m_Finger.SetUp( TutoArrowBattle.E_EVENT_STEP.PANEL_FIRST, tempPanel.transform );
	}
	
	//////////////
	// Active関係
	void ArrowPanel_Deactive()
	{
		m_Finger.SetActive( false );
	}
	
	//////////////
	// ターン数関係
	void ArrowTurnActive()
	{
		m_Arrow.SetUp( TutoArrowBattle.E_EVENT_STEP.LAST_TURN, Singleton<BattleManager>.Instance.ActiveTurnCounter().transform );
	}
	void ArrowTurnDeactive()
	{
		m_Arrow.SetActive(false);
	}
	
	///////////////////
	// スキル関係
	void ArrowSkill_Active( int id )
	{
		GameObject m_Arrow_Skill = Singleton<UIIconManager>.Instance.charaIcon[id].gameObject;
		
		m_Finger.SetUp( TutoArrowBattle.E_EVENT_STEP.UNIT_ICON, m_Arrow_Skill.transform );
		
		// The z shift comes after SetUp, so it adjusts the position SetUp produced.
		Vector3 temp = m_Finger.transform.localPosition;
		temp.z -= 100.0f;
		m_Finger.transform.localPosition = temp;
	}
	public void ArrowSkill_Deactive()
	{
		m_Finger.SetActive(false);
	}

	public void ArrowSkillDialog_Active()
	{
		// Public, for use outside this class. It clears mb_UseSkill and points the finger at the
		// active skill manager's dialog.
		mb_UseSkill = false;
		
		SkillDialog Skill_Dialog = Singleton<ActiveSkillManager>.Instance.Dialog;
		
		m_Finger.SetUp( TutoArrowBattle.E_EVENT_STEP.SKIL_DIALOG, Skill_Dialog.transform );
	}
	
	public void ArrowSkillDialog_Deactive()
	{
		mb_UseSkill = false;
		m_Finger.SetActive(false);
	}
	
	///////////////////
	// ソウル関係
	void ArrowSoul_Active()
	{
		// All three HUD arrows share m_Arrow, so each Deactive method below hides whichever target
		// is being shown.
		GameObject m_Arrow_Soul = Singleton<UISoul>.Instance.gameObject;
		m_Arrow.SetUp( TutoArrowBattle.E_EVENT_STEP.TOTAL_SOUL, m_Arrow_Soul.transform );
	}
	void ArrowSoul_Deactive()
	{
		m_Arrow.SetActive(false);
	}

	///////////////////
	// HP関係
	void ArrowLife_Active()
	{
		GameObject m_Arrow_Life = Singleton<UILifePlayer>.Instance.LifeBer.gameObject;
		m_Arrow.SetUp( TutoArrowBattle.E_EVENT_STEP.LIFE_BAR, m_Arrow_Life.transform );
	}
	void ArrowLife_Deactive()
	{
		m_Arrow.SetActive(false);
	}

	// スライド関係
	void ArrowSlide_Active( int index )
	{
		// いったいどこが最初のパネル!!!
		// SelectPanelManagerが知っているはずー！！！
		SelectPanel tempPanel = Singleton<SelectPanelManager>.Instance.m_RightEndPanels[index/4];
		for( int i = 0; i < index%4; i++)
		{
			if( tempPanel.LeftPanel != null )
			{
				tempPanel = tempPanel.LeftPanel;
			}
			else
			{
				Debug.LogError(">Panel is Nothing : " + i);
				break;
			}
			
		}
		m_Finger.SetUp( TutoArrowBattle.E_EVENT_STEP.PANEL_SLIDE, tempPanel.transform );
	}
	public void ArrowSlide_Deactive()
	{
		
		m_Finger.SetActive(false);
	}
	
	public bool IsOpenedTutoDialog()
	{
		// False when Init has not run or Exit has cleared the dialog. Otherwise it is the inverse
		// of the dialog's IsClosed.
		bool ret = false;
		
		if( m_TutoDialog != null )
		{
			ret = !m_TutoDialog.IsClosed();
		}
		
		return ret;
	}
}
