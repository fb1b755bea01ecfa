/*
 * Runs one creature on the field as a Unity component. Init fills in its identity, waiting
 * position, looks and sleep limits from the Spirits record and the global parameter masters, then
 * chooses the first state. Each frame, Update counts down the speech balloon and the fade, applies
 * whole elapsed seconds to the record through UpdateSpiritsParam, joins or leaves a parade when
 * ChibishiroManager reports one, and then acts on m_Situation. m_Situation sits on top of m_State.
 * ChangeState runs the old state's End hook and the new state's Begin hook before it stores the
 * new state. RestoreStateAction replays a state's animation when an overlay ends.
 */
using UnityEngine;
using System;
using MasterDataRTD;
using Chibishiro;
using eState = ChibishiroDefines.eState;

//=====================================================================
// ちびしろ たんじつの成長や行動を司る
//=====================================================================
public class ChibiAI : MonoBehaviour
{
	//-----------------------------------------------------------------
	// public 定数
	//-----------------------------------------------------------------
	public enum eParadeStep
	{
		/// <summary>
		/// The steps move forward in declaration order from START through SALUTE2 to STAY.
		/// RETURN_WAIT_POINT walks back and then resets to NONE. Update starts a parade only from
		/// NONE and ends one only from STAY.
		/// </summary>
		NONE,
		START,
		SALUTE,
		MOVE_PARADE_POINT,
		SALUTE2,
		STAY,
		RETURN_WAIT_POINT,
		MAX
	}
	public enum eSpiritsParam
	{
		/// <summary>
		/// The numeric order matters. GetBestParam's result indexes the five-entry CHECK_LIST
		/// tables, and CheckCondition_02_02 reads levels by index (0 ENERGY, 1 INTELLIGENCE, 3
		/// GUTS, 4 PERSONALITY). MAX is the count of five, used as a loop bound and an array
		/// length.
		/// </summary>
		ENERGY,					// 元気
		INTELLIGENCE,			// 知性
		LUCK,					// 運
		GUTS,					// 根性
		PERSONALITY,			// 個性
		MAX
	}

	//-----------------------------------------------------------------
	// SerializeFields
	//-----------------------------------------------------------------
	[SerializeField]
	private ChibiActor m_Actor;
	/// <summary>
	/// m_Actor is serialized, but Init replaces it with GetComponent&lt;ChibiActor&gt;(), so the
	/// Inspector value for it is overwritten at start. The balloon below is used as assigned.
	/// </summary>
	[SerializeField]
	private ChibiTextBalloon m_TextBalloon;

	//-----------------------------------------------------------------
	// private 変数
	//-----------------------------------------------------------------
	private ulong m_ID;							// たんちび識別子
	/// <summary>
	/// m_SituationPrev keeps only the situation that was active before the last ChangeSituation
	/// call. Closing a dialog and finishing a metamorphosis both return to it, so only one level of
	/// history exists.
	/// </summary>
	private ChibishiroDefines.eSituation m_Situation;
	private ChibishiroDefines.eSituation m_SituationPrev;
	private ChibishiroDefines.eState m_State;	// 状態
	private Spirits m_Param;					// たんちびのパラメータ(マスタ)
	/// <summary>
	/// m_Time and m_Step are the per-state timer and sub-step. ChangeState sets both to zero before
	/// the new state's Begin hook runs, so a Begin hook may set m_Step itself, as StateSleep_Begin
	/// does.
	/// </summary>
	private float m_Time;						// タイムカウンタ
	private int m_Step;
	/// <summary>
	/// This waiting point is taken from ChibishiroManager.ChangePosition and handed back through
	/// PushParadePosition in ChibiClean.
	/// </summary>
	private ChibishiroManager.Position m_Position;	// 移動先の待機ポイント

	/// <summary>
	/// m_ParamSyncDate is the moment up to which whole seconds have been applied to m_Param. Update
	/// moves it forward only by whole seconds, so the fraction is kept for later frames.
	/// </summary>
	DateTime m_ParamSyncDate;

	// フェード
	private bool m_IsFade;
	/// <summary>
	/// The fade lerps alpha from m_FadeAlphaStart to m_FadeAlphaEnd as m_FadeTime grows toward
	/// m_FadeTimeEnd. m_IsFade stays true until the end time is reached.
	/// </summary>
	private float m_FadeAlphaStart;
	private float m_FadeAlphaEnd;
	private float m_FadeTime;
	private float m_FadeTimeEnd;

	// 吹き出し
	private float m_BalloonTime;

	// カラー
	private Color m_Color;

	// アクセサリー
	private TextureInfo m_AcceInfo;

	// パレード参加
	private eParadeStep m_ParadeStep;				// パレード参加ステップ
	/// <summary>
	/// m_PosParade is taken from PopParadePosition in StartParade and handed back by EndParade or
	/// ChibiClean.
	/// </summary>
	private ChibishiroManager.Position m_PosParade;	// パレード時の集合場所
	/// <summary>
	/// EndParade sets this flag, and the STAY step of UpdateParade reads it to start the walk back.
	/// It is cleared when the walk ends or a new parade starts.
	/// </summary>
	private bool m_RequestParadeEnd;

	// 会話
	private bool m_IsDialogWait;

	// 進化
	private int m_MetamorStep;
	/// <summary>
	/// m_CollectionUnitID holds the unit_id of the form currently shown. CheckMetamorphosis starts
	/// a change when the form computed from the parameters has a different unit_id.
	/// </summary>
	private uint m_CollectionUnitID;

	// 収穫中
	private int m_HarvestStep;

	// 行動中
	private int m_RepeatNum;
	/// <summary>
	/// These fields describe the current timed action. They are set by InstructAction or
	/// SetupUniqueWait and cleared by ClearAction. A null m_SpiritsAction means UpdateSpiritsParam
	/// advances no action.
	/// </summary>
	private uint m_SpiritsActionID;
	private ChibishiroDefines.eSpiritsAction m_SpiritsActionType;
	private SpiritsActionMaster m_SpiritsAction;
	/// <summary>
	/// m_ElapsedSeconds counts seconds since the action began. UpdateSpiritsParam writes
	/// m_DurationSeconds minus this value back to m_Param.action_sec, so the record holds the
	/// seconds still left.
	/// </summary>
	private uint m_ElapsedSeconds;
	private uint m_DurationSeconds;
	private ushort m_SleepingTimeSec;	// 眠りに入る貯まりもの秒数基準値
	private int m_SleepStartMin;		// 眠り開始分(0:00からの経過分)
	private int m_SleepEndMin;			// 眠り終了分(0:00からの経過分)

	/// <summary>
	/// m_Animator and m_AccessoryTable are looked up in Init. m_AcceMaterial is a private copy of
	/// the accessory renderer's shared material, made by InitAccessoryMaterial and destroyed in
	/// OnDestroy.
	/// </summary>
	private ChibiAnimator m_Animator;

	private ChibiAccessoryTable m_AccessoryTable;	// アクセサリテーブル

	private Material m_AcceMaterial;				// 専用material

	[SerializeField]
	private MeshRenderer m_AcceRenderer;			// アクセサリRenderer

	/// <summary>
	/// The body and accessory sorters receive the same offset in SetSortingOrder, so the accessory
	/// stays layered with its body.
	/// </summary>
	[SerializeField]
	private YTSort m_ChibiSort;
	[SerializeField]
	private YTSort m_AcceSort;

	//-----------------------------------------------------------------
	// 定数
	//-----------------------------------------------------------------
	private readonly float TIME_FADE_IN = 0.5f;
	/// <summary>
	/// The fade-in and fade-out each last half a second. A balloon message stays open for two
	/// seconds before Update closes it.
	/// </summary>
	private readonly float TIME_FADE_OUT = 0.5f;
	private readonly float TIME_BALLOON = 2f;
	/// <summary>
	/// Only IsRiseParam uses this cap. It treats a parameter at or above 1000 as unable to rise.
	/// </summary>
	private readonly ushort PARAM_MAX = 1000;								// ステータス最大値

	//=================================================================
	// public 関数
	//=================================================================
	public void Init(Spirits spirits, bool isBirth)
	{
		// たんちび識別子
		m_ID = spirits.instance_id;
		// m_CollectionUnitID goes back to 0 so that SetupColorAndAccessory below records the form
		// that is now shown.
		m_CollectionUnitID = 0;

		// GameObject名置換
		this.name = this.name.Replace("(Clone)", string.Format("_{0:00}", m_ID));
	
		// ステータスを初期化
		m_State = ChibishiroDefines.eState.MAX;

		// m_State was just set to MAX. The ChangeState call further down therefore matches no End
		// hook for a previous state, and InstructAction is not blocked by its SLEEP check.
		m_Situation = ChibishiroDefines.eSituation.NORMAL;
		m_SituationPrev = ChibishiroDefines.eSituation.NORMAL;
		
		m_SpiritsActionID = 0;
		m_SpiritsActionType = ChibishiroDefines.eSpiritsAction.NONE;
		m_SpiritsAction = null;

		m_ParadeStep = eParadeStep.NONE;
		m_PosParade = null;
		m_RequestParadeEnd = false;

		m_IsDialogWait = false;

		m_HarvestStep = 0;

		m_RepeatNum = 0;

		// 吹き出し
		m_TextBalloon.Init();
		// The balloon starts fully opaque. The fade at the end of Init then drives its alpha
		// together with the body.
		m_TextBalloon.SetupAlpha(1f);
		m_BalloonTime = 0f;

		// 位置を初期化
		Vector3 pos = Vector3.zero;
		// ChangePosition may return null. In that case the actor starts at the origin and
		// m_Position stays null.
		m_Position = ChibishiroManager.ChangePosition(m_ID);
		if (m_Position != null)
		{
			pos = m_Position.pos;
		}

		// 身体
		m_Actor = GetComponent<ChibiActor>();
		// m_Actor must be initialized before any ChangeState call below, because every Begin hook
		// plays an animation on it.
		m_Actor.Init(pos);
		m_Animator = GetComponent<ChibiAnimator>();

		m_Param = spirits;

		// The sync clock starts at the current time. UpdateSpiritsParam therefore replays no time
		// from before Init; only seconds that pass afterwards count.
		m_ParamSyncDate = ClientData.GetNowTime();

		// アクセサリ
		m_AccessoryTable = ChibishiroManager.GetAccessoryTable();
		// The material copy must exist before SetupColorAndAccessory runs, because SetupAccessory
		// returns without doing anything when m_AcceMaterial is null.
		InitAccessoryMaterial();

		// 進化パタン
		SpiritsCollectionMaster collection_master = GetSpiritsCollectionMaster(m_Param);
		// When no collection master is found, the colour and accessory are left as they are and
		// m_CollectionUnitID stays 0.
		if (collection_master != null)
		{
			SetupColorAndAccessory(collection_master);
		}

		// フェード
		m_IsFade = false;
		// These values set the fade to rest at full alpha. The StartFade(true) call at the end
		// replaces them with a fade-in.
		m_FadeAlphaStart = 1f;
		m_FadeAlphaEnd = 1f;
		m_FadeTime = 0f;
		m_FadeTimeEnd = 0f;

		// The order of these checks sets priority. A record with no life left starts dead even if
		// it holds an action, and a running action outranks birth. Only a living, idle record uses
		// isBirth.
		if (0 >= m_Param.life_time)
		{
			// 既に死んでる
			ChangeState(ChibishiroDefines.eState.DEAD);
		}
		else if (0 != m_Param.action_id)
		{
			// 行動中
			InstructAction(m_Param.action_id);
			// The elapsed time is rebuilt from the remaining seconds stored in the record. For
			// example, an action of 600 seconds with 200 left gives 400 elapsed, and the next
			// parameter step falls on the next multiple of param_up_sec after 400.
			if (null != m_SpiritsAction)
			{
				m_ElapsedSeconds = m_SpiritsAction.action_sec - m_Param.action_sec;
			}
		}
		else if (isBirth)
		{
			// 生まれる
			ChangeState(ChibishiroDefines.eState.BIRTH);
		}
		else
		{
			// ゲーム起動時は巡回
			ChangeState(ChibishiroDefines.eState.PATROL);
		}

		//----------------------------------------------
		// 眠り関連のパラメータ取得
		//----------------------------------------------
		m_SleepingTimeSec = 300;
		// These are fallbacks used when the global parameter records are missing: 300 seconds of
		// build-up before sleep, a sleep window from minute 960 (16:00) to minute 0.
		m_SleepStartMin = 16 * 60;
		m_SleepEndMin = 0;

		int master_id = 4003;	// 眠りに入る貯まりもの秒数基準値
		GlobalParamsMaster param_master = ClientData.GetGlobalParamsMasterRecord(master_id);
		if (param_master != null)
		{
			// The master value is cast to ushort to fit the sleep build-up field it is compared
			// with.
			m_SleepingTimeSec = (ushort)param_master.val;
		}

		master_id = 4001;	// 眠り開始分(0:00からの経過分)
		param_master = ClientData.GetGlobalParamsMasterRecord(master_id);
		if (param_master != null)
		{
			m_SleepStartMin = param_master.val;
		}

		master_id = 4002;	// 眠り終了分(0:00からの経過分)
		param_master = ClientData.GetGlobalParamsMasterRecord(master_id);
		if (param_master != null)
		{
			m_SleepEndMin = param_master.val;
		}

		// 貯まりものが眠る時以上であれば眠る時と同じにする
		if (m_SleepingTimeSec < m_Param.sleep)
		{
			// The stored build-up is clamped to the threshold. Otherwise a record above it would
			// skip the exact-threshold moment in UpdateSpiritsParam.
			m_Param.sleep = m_SleepingTimeSec;
		}

		// 表示
		StartFade(true);
		// This applies the first fade-in step in the same frame. The body, accessory and balloon
		// start near zero alpha now instead of waiting for the next Update.
		UpdateFade();
	}

	/// <summary>
	/// たんちびパラメータの更新
	/// </summary>
	/// <param name="spirits"></param>
	public void UpdateParam(Spirits spirits)
	{
		// A null record, or one for a different instance, is ignored. Each component only takes
		// updates for its own instance_id.
		if (spirits == null ||
			m_ID != spirits.instance_id)
		{
			return;
		}

		// The whole record is replaced, but m_ElapsedSeconds and the action fields are not
		// rebuilt. Metamorphosis is checked only in PATROL, UNIQUE_WAIT or INSTRUCTION; in other
		// states the new values are stored without a change of form.
		m_Param = spirits;

		// 進化をチェック
		if (eState.PATROL == m_State ||
			eState.UNIQUE_WAIT == m_State ||
			eState.INSTRUCTION == m_State)
		{
			// 行動中は逆らえない
			CheckMetamorphosis();
		}

		// 貯まりものが眠る時以上であれば眠る時と同じにする
		if (m_SleepingTimeSec < m_Param.sleep)
		{
			// The same clamp as in Init, because the incoming record can carry a sleep value above
			// the threshold.
			m_Param.sleep = m_SleepingTimeSec;
		}
	}

	public void Reset()
	{
		// Init runs again with the stored record. The creature restarts as DEAD, INSTRUCTION or
		// PATROL by the usual rules, never as BIRTH, and it gets a fresh waiting position.
		Init(m_Param, false);
	}

	//-----------------------------------------------------------------
	/// <summary>
	/// プレビュー用初期化
	/// </summary>
	//-----------------------------------------------------------------
	public void Init_Preview()
	{
	}

	/// <summary>
	/// タップ待ち設定をする
	/// </summary>
	/// <param name="sw">待ちに入るはtrue,解除はfalse</param>
	/// <returns>成功や状態更新したらtrue,反映しなかったらfalse</returns>
	public bool SetTouchWait(bool sw)
	{
		// Birth, harvest, death and grave refuse a dialog. Every other state is allowed to
		// continue.
		switch (m_State)
		{
		case eState.BIRTH:				// 生まれる
		case eState.HARVEST:			// 収穫
		case eState.DEAD:				// 死んだ
		case eState.GRAVE:				// たんたん
			return false;
		case eState.PATROL:				// 巡回
		case eState.INSTRUCTION:		// 命令
		case eState.SLEEP:				// 寝る
		default:
			break;
		}

		// 進化中は失敗
		if (ChibishiroDefines.eSituation.METAMORPHOSIS == m_Situation)
		{
			// A dialog cannot start or end while the form is changing.
			return false;
		}

		// A repeated request for the current dialog state reports success without replaying
		// anything.
		if (sw == m_IsDialogWait)
		{
			// 同じ状態なら何もしない
			return true;
		}

		if (sw)
		{
			// Only wandering states switch to the touch animation. INSTRUCTION and SLEEP keep
			// their current animation, but they still enter the DIALOG situation.
			if (eState.PATROL == m_State ||
				eState.UNIQUE_WAIT == m_State)
			{
				// 巡回のときは待機
				m_Actor.PlayAction(ChibishiroDefines.eAction.TOUCH, true);
				PopupMessage("YT_TB_TOUCH");
			}

			// ChangeSituation saves the current situation, for example NORMAL or PARADE, so that
			// closing the dialog can return to it.
			ChangeSituation(ChibishiroDefines.eSituation.DIALOG);
			m_IsDialogWait = true;
		}
		else
		{
			// 会話前の状態に戻す
			ChangeSituation(m_SituationPrev);
			// The flag is cleared before RestoreStateAction runs. This matters because
			// StateSleep_Begin skips its animation while the flag is set.
			m_IsDialogWait = false;
			RestoreStateAction();
		}

		return true;
	}

	/// <summary>
	/// 行動を登録する
	/// </summary>
	/// <param name="actionID">行動ID</param>
	public void InstructAction(uint actionID)
	{
		// 寝てるときはなにもしない
		if (ChibishiroDefines.eState.SLEEP == m_State)
		{
			// While asleep, an instruction is dropped. Neither m_Param.action_id nor the state
			// changes.
			return;
		}

		// An action ID of 0 clears the current action and sends the creature back to patrolling.
		if (0 == actionID)
		{
			// 0なら解除で巡回
			ClearAction();
		}
		else
		{
			// 行動を登録
			m_Param.action_id = actionID;

			// The master record lookup can return null. m_SpiritsActionID is still set, so the
			// state below becomes INSTRUCTION even without a record.
			m_SpiritsActionID = actionID;
			m_SpiritsAction = ClientData.GetSpiritsActionMasterRecord(m_SpiritsActionID);
			m_SpiritsActionType = ChibishiroDefines.eSpiritsAction.NONE;

			// The action type is the position of the ID in SpiritsActionIDTable. If the ID is not
			// in the table, the type stays NONE, which later picks fallback message and animation
			// entries.
			for (int i=0;i<ChibishiroDefines.SpiritsActionIDTable.Length;i++)
			{
				// 行動IDから種類をセット
				uint id = ChibishiroDefines.SpiritsActionIDTable[i];
				if (id == m_SpiritsActionID)
				{
					m_SpiritsActionType = (ChibishiroDefines.eSpiritsAction)i;
					break;
				}
			}
		}

		// Both branches restart the action clock. After ClearAction, m_SpiritsAction is null, so
		// the duration stays 0.
		m_ElapsedSeconds = 0;
		m_DurationSeconds = 0;
		if (m_SpiritsAction != null)
		{
			m_DurationSeconds = m_SpiritsAction.action_sec;
		}

		// ChangeState runs even if the state is already INSTRUCTION. A new instruction therefore
		// restarts the Begin hook and its animation.
		if (0 == m_SpiritsActionID)
		{
			// 巡回モード
			ChangeState(ChibishiroDefines.eState.PATROL);
		}
		else
		{
			// 一時待機モード
			ChangeState(ChibishiroDefines.eState.INSTRUCTION);
		}
	}

	/// <summary>
	/// 現在の行動を取得する
	/// </summary>
	/// <returns>行動ID(ステータス参照)</returns>
	public uint GetInstructAction()
	{
		// The value is read from the record, not from m_SpiritsActionID. This means it does not
		// report the random waits set by SetupUniqueWait.
		return (null == m_Param) ? 0 : m_Param.action_id;
	}

	/// <summary>
	/// 実行可能な行動を取得する
	/// </summary>
	/// <param name="category">コマンドカテゴリ</param>
	/// <returns>行動ID(ステータス参照)</returns>
	public uint GetExecutableAction(ChibishiroDefines.eCommandCategory category)
	{
		// レベル判別基準
		ushort lv_standard = 300;	// LV2基準値
		// An action already running in the requested category is returned unchanged. Otherwise the
		// level comes from a parameter: energy for PLAY, luck for EXERCISE, intelli for STUDY. For
		// example, a value of 650 gives LV3, 400 gives LV2 and 120 gives LV1.
		ushort lv_top = 600;		// LV3基準値

		uint act_id = 0;
		ChibishiroDefines.eSpiritsAction type = ChibishiroDefines.eSpiritsAction.NONE;

		switch(category)
		{
		case ChibishiroDefines.eCommandCategory.PLAY:		// あそぶ
			{
				if ( ChibishiroDefines.eSpiritsAction.PLAY_LV1 <= m_SpiritsActionType &&
					 ChibishiroDefines.eSpiritsAction.PLAY_LV3 >= m_SpiritsActionType )
				{
					type = m_SpiritsActionType;
				}
				else if (lv_top <= m_Param.energy)
				{
					type = ChibishiroDefines.eSpiritsAction.PLAY_LV3;
				}
				else if (lv_standard <= m_Param.energy)
				{
					type = ChibishiroDefines.eSpiritsAction.PLAY_LV2;
				}
				else
				{
					type = ChibishiroDefines.eSpiritsAction.PLAY_LV1;
				}
			}
			break;
		case ChibishiroDefines.eCommandCategory.EXERCISE:	// きたえる
			{
				if ( ChibishiroDefines.eSpiritsAction.EXERCISE_LV1 <= m_SpiritsActionType &&
					 ChibishiroDefines.eSpiritsAction.EXERCISE_LV3 >= m_SpiritsActionType )
				{
					type = m_SpiritsActionType;
				}
				else if (lv_top <= m_Param.luck)
				{
					type = ChibishiroDefines.eSpiritsAction.EXERCISE_LV3;
				}
				else if (lv_standard <= m_Param.luck)
				{
					type = ChibishiroDefines.eSpiritsAction.EXERCISE_LV2;
				}
				else
				{
					type = ChibishiroDefines.eSpiritsAction.EXERCISE_LV1;
				}
			}
			break;
		case ChibishiroDefines.eCommandCategory.STUDY:		// まなぶ
			{
				if ( ChibishiroDefines.eSpiritsAction.STUDY_LV1 <= m_SpiritsActionType &&
					 ChibishiroDefines.eSpiritsAction.STUDY_LV3 >= m_SpiritsActionType )
				{
					type = m_SpiritsActionType;
				}
				else if (lv_top <= m_Param.intelli)
				{
					type = ChibishiroDefines.eSpiritsAction.STUDY_LV3;
				}
				else if (lv_standard <= m_Param.intelli)
				{
					type = ChibishiroDefines.eSpiritsAction.STUDY_LV2;
				}
				else
				{
					type = ChibishiroDefines.eSpiritsAction.STUDY_LV1;
				}
			}
			break;
		case ChibishiroDefines.eCommandCategory.MEAL:		// ちびばなし
			{
				if ( ChibishiroDefines.eSpiritsAction.MEAL_01 <= m_SpiritsActionType &&
					 ChibishiroDefines.eSpiritsAction.MEAL_11 >= m_SpiritsActionType )
				{
					type = m_SpiritsActionType;
				}
				else
				{
					// MEAL has no level. If no meal action is running, one of MEAL_01 to MEAL_11
					// is drawn with equal chance.
					type = RandomSpiritsAction(ChibishiroDefines.eSpiritsAction.MEAL_01, ChibishiroDefines.eSpiritsAction.MEAL_11);
				}
			}
			break;
		default:
			{
				// 何もしない
			}
			break;
		}

		// For an unknown category the type is still NONE, and the table is read at that enum's
		// index.
		act_id = ChibishiroDefines.SpiritsActionIDTable[(int)type];

		return act_id;
	}

	/// <summary>
	/// 進化状態から結果のユニットIDを取得する
	/// </summary>
	/// <returns>進化状態に対応するスピリッツユニットコレクションマスタのunit_id</returns>
	public uint GetConvertUnitID()
	{
		uint unit_id = 0;

		// The form is worked out again from the current parameters instead of reading
		// m_CollectionUnitID. It can therefore differ from the shown form before a metamorphosis
		// has played. It returns 0 only when no master is found.
		SpiritsCollectionMaster collection_master = GetSpiritsCollectionMaster(m_Param);
		if (collection_master != null)
		{
			unit_id = collection_master.unit_id;
		}

		return unit_id;
	}

	/// <summary>
	/// 眠っているか
	/// </summary>
	/// <returns>true:眠っている</returns>
	public bool IsSleeping()
	{
		return (eState.SLEEP == m_State);
	}

	/// <summary>
	/// 死んでいるか
	/// </summary>
	/// <returns>true:たんたん状態</returns>
	public bool IsGrave()
	{
		return (eState.GRAVE == m_State);
	}

	/// <summary>
	/// 収穫が終了したか
	/// </summary>
	/// <returns>true:収穫終了</returns>
	public bool IsHarvestEnd()
	{
		// m_HarvestStep becomes 1 once the harvest animation has finished. Init and
		// StateHarvest_Begin set it back to 0.
		return (1 == m_HarvestStep);
	}

	/// <summary>
	/// 収穫を要求する
	/// </summary>
	/// <returns>true:成功,false:失敗</returns>
	public bool RequestHarvest()
	{
		// Only the state is checked here; the situation is not. A harvest therefore also cuts into
		// a dialog, a parade or a metamorphosis, and its Begin hook switches the situation to
		// FREEZE.
		switch (m_State)
		{
		case eState.BIRTH:			// 生まれる
		case eState.HARVEST:		// 収穫中
		case eState.DEAD:			// 死亡開始
		case eState.GRAVE:			// たんたん状態
			return false;
		case eState.PATROL:			// 巡回
		case eState.INSTRUCTION:	// 命令
		case eState.SLEEP:			// 寝る
		default:
			break;
		}

		ChangeState(ChibishiroDefines.eState.HARVEST);

		return true;
	}

	/// <summary>
	/// たんちびのパラメータコピーを返す
	/// </summary>
	/// <returns>たんちびのパラメータ</returns>
	public Spirits GetParamClone()
	{
		// Only the fields assigned below go into a new object, so later changes to m_Param do not
		// reach the copy. It returns null when no record has been set.
		Spirits spirits = null;

		if (m_Param != null)
		{
			spirits = new Spirits();

			spirits.instance_id = m_Param.instance_id;
			spirits.status = m_Param.status;
			spirits.energy = m_Param.energy;
			spirits.intelli = m_Param.intelli;
			spirits.personality = m_Param.personality;
			spirits.luck = m_Param.luck;
			spirits.guts = m_Param.guts;
			spirits.weight = m_Param.weight;
			spirits.sleep = m_Param.sleep;
			spirits.life_time = m_Param.life_time;
			spirits.update_date = m_Param.update_date;
			spirits.action_id = m_Param.action_id;
			spirits.action_sec = m_Param.action_sec;
			spirits.last_action_id = m_Param.last_action_id;
		}

		return spirits;
	}

	/// <summary>
	/// インスタンスIDを返す
	/// </summary>
	/// <returns></returns>
	public ulong GetChibiInstanceID()
	{
		return m_ID;
	}

	/// <summary>
	/// アクセサリを設定する
	/// </summary>
	/// <param name="acce_id"></param>
	public void SetupAccessory(uint acce_id)
	{
		// Without the material copy or the accessory table there is nothing to draw on, and the
		// call does nothing.
		if (null == m_AcceMaterial || null == m_AccessoryTable)
		{
			return;
		}

		// The ID is padded to three digits: 7 becomes "y_icon_007", and 1234 stays four digits as
		// "y_icon_1234".
		string key = string.Format("y_icon_{0:000}", acce_id);

		// An unknown key leaves the previous texture and m_AcceInfo in place.
		TextureInfo acceInfo = m_AccessoryTable.GetAccessoryTextureInfo(key);
		if (null == acceInfo)
		{
			return;
		}

		// The accessory table supplies one shared texture. Tiling and offset pick this accessory's
		// region of it.
		m_AcceMaterial.mainTexture = m_AccessoryTable.GetTexture();
		m_AcceMaterial.mainTextureScale = new Vector2(acceInfo.tiling_x, acceInfo.tiling_y);
		m_AcceMaterial.mainTextureOffset = new Vector2(acceInfo.offset_x, acceInfo.offset_y);

		// m_AcceInfo is kept so that UpdateColorAndAccessory can copy the same region onto another
		// actor.
		m_AcceInfo = acceInfo;
	}

	/// <summary>
	/// アクセサリを表示・非表示を切り替える
	/// </summary>
	/// <param name="enable">表示あればtrue</param>
	public void EnableAccessory(bool enable)
	{
		if (null == m_AcceRenderer)
		{
			return;
		}

		// Hiding is done by deactivating the renderer's GameObject, not by disabling the renderer
		// component.
		m_AcceRenderer.gameObject.SetActive(enable);
	}

	/// <summary>
	/// 色を設定する
	/// </summary>
	/// <param name="main"></param>
	public void SetupColor(Color main)
	{
		if (null != m_Animator)
		{
			m_Animator.SetupColor(main);
		}

		// The colour is stored even when there is no animator, so UpdateColorAndAccessory can
		// still pass it on.
		m_Color = main;
	}

	/// <summary>
	/// 色とアクセサリIDを設定する
	/// </summary>
	/// <param name="master"></param>
	public void SetupColorAndAccessory(SpiritsCollectionMaster master)
	{
		if (null == master)
		{
			return;
		}

		// Master colour bytes are turned into Unity's 0 to 1 range: 255 becomes 1.0 and 128
		// becomes about 0.502. Alpha is fixed at 1; the fade sets transparency separately.
		Color col = new Color((float)master.unit_r/255f, (float)master.unit_g/255f, (float)master.unit_b/255f, 1f);
		SetupColor(col);

		SetupAccessory(master.acce_id);

		// Storing the unit ID marks this form as shown, so CheckMetamorphosis treats the same form
		// as no change.
		m_CollectionUnitID = master.unit_id;
	}

	/// <summary>
	/// 色・アクセサリを更新する
	/// </summary>
	/// <param name="actor"></param>
	public void UpdateColorAndAccessory(ref ChibiActor actor)
	{
		if (null == actor)
		{
			return;
		}

		// This copies this creature's colour and accessory region onto the animator of another
		// actor. Reading .material gives that renderer its own material instance, so other
		// renderers are not affected.
		ChibiAnimator animator = actor.GetComponent<ChibiAnimator>();
		if (null != animator)
		{
			animator.SetupColor(m_Color);

			if (null != m_AccessoryTable && null != m_AcceInfo)
			{
				MeshRenderer acceRenderer = animator.GetAcceRenderer();
				if (null != acceRenderer)
				{
					acceRenderer.material.mainTexture = m_AccessoryTable.GetTexture();
					acceRenderer.material.mainTextureScale = new Vector2(m_AcceInfo.tiling_x, m_AcceInfo.tiling_y);
					acceRenderer.material.mainTextureOffset = new Vector2(m_AcceInfo.offset_x, m_AcceInfo.offset_y);
				}
			}
		}
	}

	//-----------------------------------------------------------------
	/// <summary>
	/// フェードスタート
	/// </summary>
	/// <param name="sw">表示ならtrue</param>
	//-----------------------------------------------------------------
	public void StartFade(bool sw)
	{
		// StartFade(true) fades from 0 to 1 over TIME_FADE_IN, and false fades from 1 to 0 over
		// TIME_FADE_OUT. Update calls UpdateFade every frame while m_IsFade is set.
		m_IsFade = true;

		m_FadeAlphaStart = (sw) ? 0f : 1f;
		m_FadeAlphaEnd = (sw) ? 1f : 0f;

		m_FadeTime = 0f;
		m_FadeTimeEnd = (sw) ? TIME_FADE_IN : TIME_FADE_OUT;
	}

	//-----------------------------------------------------------------
	/// <summary>
	/// パラメータが上がるか
	/// </summary>
	/// <param name="param_type">パラメータ</param>
	/// <returns>上がるならtrue</returns>
	//-----------------------------------------------------------------
	public bool IsRiseParam(eSpiritsParam param_type)
	{
		// The result is false when no action is running or the parameter is already at
		// PARADAM_MAX. Otherwise it is true if the action adds a positive amount per step. For
		// example, energy at 1000 with energy_ps 3 gives false.
		bool rise = false;

		// 行動中？
		if (null != m_SpiritsAction)
		{
			bool cap_curr = false;

			// すでにキャップに到達しているか
			switch (param_type)
			{
			case eSpiritsParam.ENERGY:		// 元気
				cap_curr = (PARAM_MAX <= m_Param.energy);
				break;
			case eSpiritsParam.INTELLIGENCE:	// 知性
				cap_curr = (PARAM_MAX <= m_Param.intelli);
				break;
			case eSpiritsParam.PERSONALITY:	// 個性
				cap_curr = (PARAM_MAX <= m_Param.personality);
				break;
			case eSpiritsParam.LUCK:			// 運
				cap_curr = (PARAM_MAX <= m_Param.luck);
				break;
			case eSpiritsParam.GUTS:			// 根性
				cap_curr = (PARAM_MAX <= m_Param.guts);
				break;
			}

			if (false == cap_curr)
			{
				switch (param_type)
				{
				case eSpiritsParam.ENERGY:		// 元気
					rise = (0 < m_SpiritsAction.energy_ps);
					break;
				case eSpiritsParam.INTELLIGENCE:	// 知性
					rise = (0 < m_SpiritsAction.intelli_ps);
					break;
				case eSpiritsParam.PERSONALITY:	// 個性
					rise = (0 < m_SpiritsAction.personality_ps);
					break;
				case eSpiritsParam.LUCK:			// 運
					rise = (0 < m_SpiritsAction.luck_ps);
					break;
				case eSpiritsParam.GUTS:			// 根性
					rise = (0 < m_SpiritsAction.guts_ps);
					break;
				}
			}
		}

		return rise;
	}

	/// <summary>
	/// 表示順の設定
	/// </summary>
	/// <param name="order"></param>
	public void SetSortingOrder(int order)
	{
		// Both sorters get the same offset, so the accessory keeps its place in front of or behind
		// its own body.
		m_ChibiSort.SetSortingOrderOffset(order);
		m_AcceSort.SetSortingOrderOffset(order);
	}

	//=================================================================
	// private 関数
	//=================================================================
	/// <summary>
	/// クリーン
	/// </summary>
	private void ChibiClean()
	{
		// Both the waiting point and the parade point go back to the manager through
		// PushParadePosition. They are set to null so a second call hands nothing back twice.
		if (null != m_Position)
		{
			ChibishiroManager.PushParadePosition(m_Position);
			m_Position = null;
		}

		if (null != m_PosParade)
		{
			ChibishiroManager.PushParadePosition(m_PosParade);
			m_PosParade = null;
		}
	}

	//-----------------------------------------------------------------
	void OnDestroy()
	{
		// Positions are released first. Then the material copy made by InitAccessoryMaterial is
		// destroyed, since Unity does not free runtime-created materials along with the object.
		ChibiClean();

		m_AccessoryTable = null;
		DestroyAccessoryMaterial();
	}

	//-----------------------------------------------------------------
	// 繰り返し処理
	//-----------------------------------------------------------------
	void Update()
	{
		//-------------------------------------------------------------
		// 共通処理
		//-------------------------------------------------------------
		// 吹き出し
		if (0f < m_BalloonTime)
		{
			// The balloon timer counts down by frame time and closes the balloon once on reaching
			// zero. PopupMessage sets the timer again.
			m_BalloonTime -= Time.deltaTime;
			if (0f >= m_BalloonTime)
			{
				m_BalloonTime = 0f;
				m_TextBalloon.CloseRequest();
			}
		}

		// フェード
		if (m_IsFade)
		{
			// The fade keeps running in every situation, including FREEZE.
			UpdateFade();
		}

		// 収穫・死亡中は状態のみ更新
		if (ChibishiroDefines.eSituation.FREEZE == m_Situation)
		{
			// In FREEZE (harvest, death, grave) only the state machine runs. The parameter clock
			// is not moved forward and parades are ignored.
			UpdateState();
			return;
		}

		TimeSpan span = ClientData.GetNowTime() - m_ParamSyncDate;
		// Only whole seconds are applied. For example, a span of 2.7 s applies 2 seconds and moves
		// the sync date by 2 s, leaving 0.7 s for later. A 90-second stall replays 90 one-second
		// ticks at once.
		if (1 <= span.TotalSeconds)
		{
			double sec = Math.Floor(span.TotalSeconds);
			m_ParamSyncDate += TimeSpan.FromSeconds(sec);
			UpdateSpiritsParam((int)sec);
		}

		// パレード参加
		if (eParadeStep.NONE == m_ParadeStep &&
			ChibishiroManager.IsParade())
		{
			// StartParade may fail when no parade position is free. m_ParadeStep then stays NONE,
			// and it tries again next frame.
			StartParade();
		}
		else if( (eParadeStep.STAY == m_ParadeStep) &&
				 (ChibishiroManager.IsParade() == false) )
		{
			// The end is noticed only once the creature is standing at its parade point. A parade
			// that ends earlier is handled after STAY is reached.
			EndParade();
		}

		// 各状態に応じて更新
		switch (m_Situation)
		{
			case ChibishiroDefines.eSituation.NORMAL:
			{
				UpdateState();
			}
			break;
			case ChibishiroDefines.eSituation.PARADE:
			{
				UpdateParade();
			}
			break;
			case ChibishiroDefines.eSituation.DIALOG:
			{
				UpdateDialogWait();
			}
			break;
			case ChibishiroDefines.eSituation.METAMORPHOSIS:	// 進化中
			{
				UpdateMetamorphosis();
			}
			break;
		}
	}

	/// <summary>
	/// 状態の切り替え
	/// </summary>
	/// <param name="nextSituation">次の状態</param>
	private void ChangeSituation(ChibishiroDefines.eSituation nextSituation)
	{
		// Only one level of history is kept. Each call overwrites the previous situation with the
		// current one.
		m_SituationPrev = m_Situation;
		m_Situation = nextSituation;
	}

	/// <summary>
	/// パレード参加中
	/// </summary>
	private void UpdateParade()
	{
		switch (m_ParadeStep)
		{
		case eParadeStep.START:
			// After START, each step waits until the actor's current animation has stopped
			// playing: salute, walk to the parade point, salute again, then STAY.
			m_Actor.PlayAction(ChibishiroDefines.eAction.SALUTE, true);
			m_ParadeStep = eParadeStep.SALUTE;
			PopupMessage("YT_TB_SALUTE");
			break;
		case eParadeStep.SALUTE:
			if (false == m_Actor.IsPlaying())
			{
				// 敬礼モーション再生終了
				m_Actor.PlayActionMove(ChibishiroDefines.eAction.MOVE, m_PosParade, true);
				m_ParadeStep = eParadeStep.MOVE_PARADE_POINT;
			}
			break;
		case eParadeStep.MOVE_PARADE_POINT:
			if (false == m_Actor.IsPlaying())
			{
				// 移動モーション再生終了
				m_Actor.PlayAction(ChibishiroDefines.eAction.SALUTE, true);
				m_ParadeStep = eParadeStep.SALUTE2;
			}
			break;
		case eParadeStep.SALUTE2:
			if (false == m_Actor.IsPlaying())
			{
				// 敬礼モーション再生終了
				m_ParadeStep = eParadeStep.STAY;
				// On reaching STAY, RestoreStateAction replays the animation of the current state,
				// such as sleep or an instruction, at the parade point.
				RestoreStateAction();
			}
			break;
		case eParadeStep.STAY:
			// While staying, the normal state machine runs. StatePatrol_Execute checks
			// m_ParadeStep so that it waits in place instead of picking new points.
			if (m_RequestParadeEnd)
			{
				// 戻る
				m_Actor.PlayActionMove(ChibishiroDefines.eAction.MOVE, m_Position, true);
				// The walk back goes to the reserved waiting point. The parade point was already
				// returned by EndParade.
				m_ParadeStep = eParadeStep.RETURN_WAIT_POINT;
			}
			else
			{
				// パレード中も状態を更新
				UpdateState();
			}
			break;
		case eParadeStep.RETURN_WAIT_POINT:
			if (false == m_Actor.IsPlaying())
			{
				// 移動モーション再生終了
				m_PosParade = null;
				// The parade fields are cleared only after the walk home has finished, so a new
				// parade can start from NONE next frame.
				m_RequestParadeEnd = false;
				m_ParadeStep = eParadeStep.NONE;
				ChangeSituation(ChibishiroDefines.eSituation.NORMAL);
				// 会話や命令は保存した状態を復帰
				RestoreStateAction();
			}
			break;
		}
	}

	/// <summary>
	/// 会話中
	/// </summary>
	private void UpdateDialogWait()
	{
		if (!m_Actor.IsPlaying())
		{
			// The touch-wait animation loops by being replayed whenever it stops. In DIALOG the
			// state machine does not run, but UpdateSpiritsParam still ticks in Update.
			m_Actor.PlayAction(ChibishiroDefines.eAction.TOUCH_WAIT, true);
		}
	}

	/// <summary>
	/// 進化中
	/// </summary>
	private void UpdateMetamorphosis()
	{
		// Step 0 starts the animation. Step 1 changes colour and accessory once it has finished,
		// then plays the reveal. Step 2 returns to the earlier situation. Metamorphosis() resets
		// the step to 0.
		switch (m_MetamorStep)
		{
		case 0:
			{
				m_Actor.PlayAction(ChibishiroDefines.eAction.METAMORPHOSIS, true);
				PopupMessage("YT_TB_METAMORPHOSIS");
				m_MetamorStep = 1;
			}
			break;
		case 1:
			{
				if (false == m_Actor.IsPlaying())
				{
					// The form is worked out again here, so it matches the parameters at the end
					// of the first animation rather than when CheckMetamorphosis fired.
					SpiritsCollectionMaster master = GetSpiritsCollectionMaster(m_Param);
					if (null != master)
					{
						// 見た目をかえる
						SetupColorAndAccessory(master);
					}

					m_Actor.PlayAction(ChibishiroDefines.eAction.METAMORPHOSIS_OPEN, true);
					PopupMessage("YT_TB_METAMORPHOSIS_OPEN");
					m_MetamorStep = 2;
				}
			}
			break;
		case 2:
			{
				if (false == m_Actor.IsPlaying())
				{
					// This goes back to the situation held before METAMORPHOSIS, for example
					// NORMAL or PARADE. After this call m_SituationPrev holds METAMORPHOSIS.
					ChangeSituation(m_SituationPrev);
					RestoreStateAction();
				}
			}
			break;
		}
	}

	//-----------------------------------------------------------------
	// 各状態に応じて更新
	//-----------------------------------------------------------------
	private void UpdateState()
	{
		// The UNIQUE_WAIT and INSTRUCTION hooks are empty. Those states end in UpdateSpiritsParam
		// when the action time runs out.
		switch (m_State)
		{
			case ChibishiroDefines.eState.BIRTH:	// 生まれる
				StateBirth_Execute();
				break;
			case ChibishiroDefines.eState.PATROL:	// 巡回
				StatePatrol_Execute();
				break;
			case ChibishiroDefines.eState.UNIQUE_WAIT:	// ユニーク待機
				StateUniqueWait_Execute();
				break;
			case ChibishiroDefines.eState.INSTRUCTION:	// 命令中
				StateInstruction_Execute();
				break;
			case ChibishiroDefines.eState.SLEEP:	// 寝る
				StateSleep_Execute();
				break;
			case ChibishiroDefines.eState.HARVEST:	// 収穫中
				StateHarvest_Execute();
				break;
			case ChibishiroDefines.eState.DEAD:		// 死亡開始
				StateDead_Execute();
				break;
			case ChibishiroDefines.eState.GRAVE:	// たんたん
				StateGrave_Execute();
				break;
		}
	}

	//-----------------------------------------------------------------
	// 状態の切り替え
	//-----------------------------------------------------------------
	private void ChangeState(ChibishiroDefines.eState nextState)
	{
		// The step and timer are reset before the hooks run. m_State still holds the old state
		// while the Begin hook runs, which StatePatrol_Begin relies on to tell that it came from
		// BIRTH.
		m_Step = 0;
		m_Time = 0f;

		// 終了
		switch (m_State)
		{
			case ChibishiroDefines.eState.BIRTH:	// 生まれる
				StateBirth_End();
				break;
			case ChibishiroDefines.eState.PATROL:	// 巡回
				StatePatrol_End();
				break;
			case ChibishiroDefines.eState.UNIQUE_WAIT:	// ユニーク待機
				StateUniqueWait_End();
				break;
			case ChibishiroDefines.eState.INSTRUCTION:	// 命令中
				StateInstruction_End();
				break;
			case ChibishiroDefines.eState.SLEEP:	// 寝る
				StateSleep_End();
				break;
			case ChibishiroDefines.eState.HARVEST:	// 収穫中
				StateHarvest_End();
				break;
			case ChibishiroDefines.eState.DEAD:		// 死亡開始
				StateDead_End();
				break;
			case ChibishiroDefines.eState.GRAVE:	// たんたん
				StateGrave_End();
				break;
		}

		// 開始
		switch (nextState)
		{
			case ChibishiroDefines.eState.BIRTH:	// 生まれる
				StateBirth_Begin();
				break;
			case ChibishiroDefines.eState.PATROL:	// 巡回
				StatePatrol_Begin();
				break;
			case ChibishiroDefines.eState.UNIQUE_WAIT:	// ユニーク待機
				StateUniqueWait_Begin();
				break;
			case ChibishiroDefines.eState.INSTRUCTION:	// 命令中
				StateInstruction_Begin();
				break;
			case ChibishiroDefines.eState.SLEEP:	// 寝る
				StateSleep_Begin();
				break;
			case ChibishiroDefines.eState.HARVEST:	// 収穫中
				StateHarvest_Begin();
				break;
			case ChibishiroDefines.eState.DEAD:		// 死亡開始
				StateDead_Begin();
				break;
			case ChibishiroDefines.eState.GRAVE:	// たんたん
				StateGrave_Begin();
				break;
		}

		// 状態を更新
		m_State = nextState;
	}

	/// <summary>
	/// パレードで保存した姿勢を復活
	/// </summary>
	private void RestoreStateAction()
	{
		// A state's animation is replayed only when the creature is not in the middle of a parade
		// move. The other parade steps restart their own movement instead.
		bool restored = false;

		switch (m_ParadeStep)
		{
		case eParadeStep.NONE:
		case eParadeStep.STAY:
			restored = true;
			break;
		case eParadeStep.START:
			// 参加開始直後なので
			break;
		case eParadeStep.SALUTE2:
			//「ちびばなし」「コマンド入力待ち」「コマンド実行中」「寝る」
			m_ParadeStep = eParadeStep.STAY;
			restored = true;
			break;
		case eParadeStep.MOVE_PARADE_POINT:
			//「ちびばなし」「コマンド入力待ち」「コマンド実行中」「寝る」
			{
				if (null != m_PosParade)
				{
					m_Actor.PlayActionMove(ChibishiroDefines.eAction.MOVE, m_PosParade, true);
				}
			}
			break;
		case eParadeStep.SALUTE:
			// ちびばなしの待機中・ダイアログ後の待機中にパレード参加したときに敬礼しながら入場
			{
				if (null != m_PosParade)
				{
					m_Actor.PlayActionMove(ChibishiroDefines.eAction.MOVE, m_PosParade, true);
					// If the creature joined while saluting, for example from a dialog, the salute
					// is skipped and it walks straight to the parade point.
					m_ParadeStep = eParadeStep.MOVE_PARADE_POINT;
				}
			}
			break;
		case eParadeStep.RETURN_WAIT_POINT:
			{
				if (null != m_Position)
				{
					m_Actor.PlayActionMove(ChibishiroDefines.eAction.MOVE, m_Position, true);
				}
			}
			break;
		}

		if (restored)
		{
			// BIRTH, HARVEST, DEAD and GRAVE have no restore hook; their animations carry on
			// without help.
			switch (m_State)
			{
			case eState.PATROL:			// 巡回
				StatePatrol_Restore();
				break;
			case eState.UNIQUE_WAIT:	// ユニーク待機
				StateUniqueWait_Restore();
				break;
			case eState.INSTRUCTION:	// 命令中
				StateInstruction_Restore();
				break;
			case eState.SLEEP:			// 寝る
				StateSleep_Restore();
				break;
			}
		}
	}

	/// <summary>
	/// たんちびのパラメータを更新
	/// </summary>
	private void UpdateSpiritsParam(int seconds)
	{
		// Each pass of the loop stands for one second, so every rule below runs once per elapsed
		// second, in order.
		if (null == m_Param)
		{
			return;
		}

		for (int sec=0; sec<seconds;++sec)
		{
			// 生命時間を減らす
			switch (m_State)
			{
			case eState.PATROL:			// 巡回
			case eState.UNIQUE_WAIT:	// ユニーク待機
			case eState.INSTRUCTION:	// 命令中
			case eState.SLEEP:			// 寝る
				{
					// Life is spent only in the four active states. BIRTH does not use up life.
					if (0 < m_Param.life_time)
					{
						m_Param.life_time--;
					}
				}
				break;
			}

			// 生命時間をチェック
			if (0 == m_Param.life_time)
			{
				// The continue also skips the action and sleep updates for that second. Death is
				// checked again on each later tick until the dialog closes.
				if (m_IsDialogWait)
				{
					// 会話中だったらあと1秒生き残る
					continue;
				}

				// 死
				ChangeState(ChibishiroDefines.eState.DEAD);
				// After DEAD the situation is FREEZE, so Update no longer calls this method. The
				// scene is told about the death once, here.
				SceneYorishiroTree.RequestChibishiroDead(m_ID);

				// 残りの経過時間を無視
				return;
			}

			// 行動中はステータス更新
			if (null != m_SpiritsAction)
			{
				// 経過秒
				m_ElapsedSeconds++;

				// 行動時間
				m_Param.action_sec = m_DurationSeconds - m_ElapsedSeconds;

				// ステータス更新
				if (0 == m_ElapsedSeconds % m_SpiritsAction.param_up_sec)
				{
					// Stats go up every param_up_sec seconds. For example, a 60-second action with
					// param_up_sec 10 applies the increments at 10, 20, …, 60, six times in all.
					m_Param.energy += m_SpiritsAction.energy_ps;
					m_Param.intelli += m_SpiritsAction.intelli_ps;
					m_Param.luck += m_SpiritsAction.luck_ps;
					m_Param.guts += m_SpiritsAction.guts_ps;
					m_Param.personality += m_SpiritsAction.personality_ps;

					m_Param.weight += m_SpiritsAction.weight_ps;
					m_Param.sleep += m_SpiritsAction.sleep_ps;
				}

				// 行動終了
				if (m_DurationSeconds <= m_ElapsedSeconds)
				{
					// The action ends here, and this also ends the random waits of UNIQUE_WAIT.
					// The creature returns to patrolling.
					ClearAction();
					ChangeState(ChibishiroDefines.eState.PATROL);
				}
			}

			// 睡眠時間を増やす or 減らす
			bool is_sleep_time = IsChibiSleepTime();
			switch (m_State)
			{
			case eState.PATROL:			// 巡回
			case eState.UNIQUE_WAIT:	// ユニーク待機
			case eState.INSTRUCTION:	// 命令中
				{
					// During sleep hours the build-up rises by one per second. At the threshold
					// (default 300), PATROL and UNIQUE_WAIT fall asleep, while INSTRUCTION stays
					// clamped at the cap. Outside sleep hours only the action's sleep_ps changes
					// it.
					if (is_sleep_time)
					{
						m_Param.sleep++;
						if (m_SleepingTimeSec <= m_Param.sleep)
						{
							m_Param.sleep = m_SleepingTimeSec;

							if (eState.INSTRUCTION != m_State)
							{
								// 巡回から寝る
								ClearAction();
								ChangeState(ChibishiroDefines.eState.SLEEP);
							}
						}
					}
				}
				break;
			case eState.SLEEP:			// 寝る
				// 休んで回復していく
				m_Param.sleep--;
				// Sleep counts down one per second at any hour. From 300 the creature wakes after
				// 300 seconds and starts patrolling.
				if (0 >= m_Param.sleep)
				{
					m_Param.sleep = 0;
					ChangeState(ChibishiroDefines.eState.PATROL);
				}
				break;
			}
		}
	}

	/// <summary>
	/// フェード更新
	/// </summary>
	private void UpdateFade()
	{
		// Without an animator the fade does not move forward, and m_IsFade stays set.
		if (false == m_IsFade ||
			null == m_Animator)
		{
			return;
		}

		m_FadeTime += Time.deltaTime;
		// The fraction is elapsed over total. For example, 0.2 s into a 0.5 s fade-in gives t 0.4
		// and alpha 0.4.
		float t = m_FadeTime / m_FadeTimeEnd;
		float an = m_FadeAlphaStart;

		if(m_FadeTimeEnd <= m_FadeTime)
		{
			// An overshoot is clamped to the final alpha, and the fade stops.
			t = 1f;
			m_IsFade = false;
		}

		an = Mathf.Lerp(m_FadeAlphaStart, m_FadeAlphaEnd, t);

		// 身体
		m_Animator.SetupAlpha(an);
		// アクセサリ
		if (null != m_AcceMaterial)
		{
			// The accessory tint is set to white with the fade alpha, so any colour tint on the
			// accessory material is replaced.
			Color color = new Color(1f, 1f, 1f, an);
			m_AcceMaterial.SetColor("_Color", color);
		}
		// バルーン
		m_TextBalloon.SetupAlpha(an);
	}

	/// <summary>
	/// パレード開始
	/// </summary>
	private bool StartParade()
	{
		// パレードのポジション確認
		ChibishiroManager.Position pPosition = ChibishiroManager.PopParadePosition(m_ID);
		// With no free parade position the creature stays out of the parade.
		if (null == pPosition)
		{
			return false;
		}

		m_RequestParadeEnd = false;

		switch (m_State)
		{
		case eState.BIRTH:			// 生まれる
			{
				// During birth the parade point is kept but the situation stays NORMAL, so the
				// birth animation finishes. StatePatrol_Begin then switches to PARADE.
				m_PosParade = pPosition;
				m_ParadeStep = eParadeStep.START;
				// ChangeSituation(ChibishiroDefines.eSituation.PARADE)しない
			}
			break;
		case eState.PATROL:			// 巡回
		case eState.UNIQUE_WAIT:	// ユニーク待機
		case eState.INSTRUCTION:	// 命令中
		case eState.SLEEP:			// 寝る
			{
				m_PosParade = pPosition;
				m_ParadeStep = eParadeStep.START;
				ChangeSituation(ChibishiroDefines.eSituation.PARADE);
			}
			break;
		case eState.HARVEST:		// 収穫中
		case eState.DEAD:			// 死亡開始
		case eState.GRAVE:			// たんたん
			{
				// Harvesting, dying or dead creatures stay out of the parade.
				m_ParadeStep = eParadeStep.NONE;
				return false;
			}
		}

		return true;
	}

	/// <summary>
	/// パレード終了
	/// </summary>
	private void EndParade()
	{
		// The parade point is returned at once, while the creature still walks back to its waiting
		// point in the RETURN_WAIT_POINT step.
		m_RequestParadeEnd = true;

		if (null != m_PosParade)
		{
			ChibishiroManager.PushParadePosition(m_PosParade);
			m_PosParade = null;
		}
	}

	/// <summary>
	/// 変身するか判定する
	/// </summary>
	public void CheckMetamorphosis()
	{
		// Metamorphosis is held back during a dialog, during another metamorphosis and in FREEZE.
		// It is allowed in NORMAL and PARADE.
		if (ChibishiroDefines.eSituation.DIALOG == m_Situation ||			// 会話中
			ChibishiroDefines.eSituation.METAMORPHOSIS == m_Situation ||	// 変身中
			ChibishiroDefines.eSituation.FREEZE == m_Situation)				// 収穫・死亡中
		{
			return;
		}

		SpiritsCollectionMaster master = GetSpiritsCollectionMaster(m_Param);
		// A change is started only when the chosen form differs from the one on screen.
		if (null != master &&
			m_CollectionUnitID != master.unit_id)
		{
			Metamorphosis();
		}
	}

	/// <summary>
	/// 変身する
	/// </summary>
	private void Metamorphosis()
	{
		// ChangeSituation saves the current situation for UpdateMetamorphosis to return to. Step 0
		// starts the animation on the next frame.
		ChangeSituation(ChibishiroDefines.eSituation.METAMORPHOSIS);
		m_MetamorStep = 0;
	}

	/// <summary>
	/// 眠りの時間か
	/// </summary>
	/// <returns>眠りの時間ならtrue</returns>
	private bool IsChibiSleepTime()
	{
		DateTime timetable = YTFieldManager.GetGameTime();
		// Game time becomes minutes since midnight, in the range 0 to 1439.
		int minutes = timetable.Hour * 60 + timetable.Minute;

		// When start is before end the window is one span. For example, with start 60 and end 300,
		// 1:00 to 5:00 counts, both ends included.
		if (m_SleepStartMin < m_SleepEndMin)
		{
			// 循環しないとき
			return ((m_SleepStartMin <= minutes) && (minutes <= m_SleepEndMin));
		}

		// 循環するとき
		bool is_late_night = (m_SleepStartMin <= minutes) && (minutes <= 24*60);	// 循環する深夜帯
		bool is_dawn = (0 <= minutes) && (minutes <= m_SleepEndMin);				// 循環する夜明帯
		return (is_late_night || is_dawn);
	}

	/// <summary>
	/// 行動をクリアする
	/// </summary>
	private void ClearAction()
	{
		// The record's action_id is cleared as well, so a later GetInstructAction reports 0. The
		// elapsed and duration counters are left for the next setup to reset.
		m_SpiritsActionID = 0;
		m_SpiritsActionType = ChibishiroDefines.eSpiritsAction.NONE;
		m_SpiritsAction = null;
		m_Param.action_id = 0;
	}

	/// <summary>
	/// 状態に対する一言。
	/// </summary>
	/// <param name="textLabel">言葉</param>
	private void PopupMessage(string textLabel)
	{
		// A missing or empty text shows nothing and leaves the balloon timer as it was.
		string text = GameText.Get(textLabel);
		if (null != text && 0 < text.Length)
		{
			m_TextBalloon.PopupMessage(new string[] { text });
			m_BalloonTime = TIME_BALLOON;
		}
	}

	private void PopupActionMessage(ChibishiroDefines.eSpiritsAction action)
	{
		string[] act_msg =
		{
			"YT_TB_PLAY_001",		// あそぶ 1
			"YT_TB_PLAY_001",		// あそぶ 2
			"YT_TB_PLAY_002",		// あそぶ 3
			"YT_TB_PLAY_003",		// あそぶ 4
			"YT_TB_EXERCISE_001",	// きたえる 1
			"YT_TB_EXERCISE_002",	// きたえる 2
			"YT_TB_EXERCISE_003",	// きたえる 3
			"YT_TB_STUDY_001",		// まなぶ 1
			"YT_TB_STUDY_002",		// まなぶ 2
			"YT_TB_STUDY_003",		// まなぶ 3
			"YT_TB_MEAL_001",		// ちびばなし 1
			"YT_TB_MEAL_002",		// ちびばなし 2
			"YT_TB_MEAL_003",		// ちびばなし 3
			"YT_TB_MEAL_004",		// ちびばなし 4
			"YT_TB_MEAL_005",		// ちびばなし 5
			"YT_TB_MEAL_006",		// ちびばなし 6
			"YT_TB_MEAL_007",		// ちびばなし 7
			"YT_TB_MEAL_008",		// ちびばなし 8
			"YT_TB_MEAL_009",		// ちびばなし 9
			"YT_TB_MEAL_010",		// ちびばなし 10
			"YT_TB_MEAL_011",		// ちびばなし 11
			"YT_TB_WAIT_SP_001",	// 発動待機 1
			"YT_TB_WAIT_SP_002",	// 発動待機 2
			"YT_TB_WAIT_SP_003",	// 発動待機 3
			"YT_TB_WAIT_SP_004",	// 発動待機 4
			"YT_TB_WAIT_SP_005",	// 発動待機 5
			"YT_TB_WAIT_SP_006",	// 発動待機 6
			"YT_TB_WAIT_SP_007",	// 発動待機 7
			"YT_TB_WAIT_SP_008",	// 発動待機 8
			"YT_TB_WAIT_SP_009",	// 発動待機 9
			"YT_TB_WAIT_SP_010",	// 発動待機 10
			"YT_TB_WAIT_SP_011",	// 発動待機 11
			"YT_TB_WAIT_SP_012",	// 発動待機 12
		};

		// Values of 0 or less, and values past the table's end, fall back to entry 0. Entries
		// follow the eSpiritsAction order, the same as in ConvertAction.
		int index = 0;
		if (0 < (int)action && (int)action < act_msg.Length)
		{
			// noneの場合がある
			index = (int)action;
		}
		PopupMessage(act_msg[index]);
	}

	//-----------------------------------------------------------------
	/// <summary>
	/// スピリッツ進化マスタリングから状態に応じて、検索を行う。
	/// </summary>
	/// <param name="param">パラメータ</param>
	/// <returns>SpiritsCollectionMaster</returns>
	//-----------------------------------------------------------------
	private SpiritsCollectionMaster GetSpiritsCollectionMaster(Spirits param)
	{
		// As long as the master array and the record exist, entry 0 is the default result.
		SpiritsCollectionMaster master = null;

		if ( (null != ClientData.m_SpiritsCollectionMaster) &&
			 (null != param) )
		{
			master = ClientData.m_SpiritsCollectionMaster[0];

			uint collect_id = 0;

			// The loop runs once and serves as a block that break can leave. The checks go from
			// highest priority to lowest, and the first non-zero ID wins.
			for (int i=0; i<1; ++i)
			{
				// 呪い[コンチョ]
				collect_id = CheckCondition_sp_05(param);
				if (0 != collect_id)
				{
					break;
				}
				// 大樹[ヒイラギ]
				collect_id = CheckCondition_sp_04(param);
				if (0 != collect_id)
				{
					break;
				}
				// 白い恋人[シロコン]
				collect_id = CheckCondition_sp_03(param);
				if (0 != collect_id)
				{
					break;
				}
				// 布団[）し）し]
				collect_id = CheckCondition_sp_02(param);
				if (0 != collect_id)
				{
					break;
				}
				// 黄金色[キィ〜]
				collect_id = CheckCondition_sp_01(param);
				if (0 != collect_id)
				{
					break;
				}
				// 騎士[オッドボー]
				collect_id = CheckCondition_03_01(param);
				if (0 != collect_id)
				{
					break;
				}
				// 雪だるま[ユッキー]
				collect_id = CheckCondition_02_03(param);
				if (0 != collect_id)
				{
					break;
				}
				// 怪しい[アヤヤー]
				collect_id = CheckCondition_02_02(param);
				if (0 != collect_id)
				{
					break;
				}
				// スイーツ[ホノワ]
				collect_id = CheckCondition_02_01(param);
				if (0 != collect_id)
				{
					break;
				}
				// 甘えん坊[ヨドゥ]
				collect_id = CheckCondition_01_04(param);
				if (0 != collect_id)
				{
					break;
				}
				// 元気っ子[ノヨドン]
				collect_id = CheckCondition_01_03(param);
				if (0 != collect_id)
				{
					break;
				}
				// 利口さん[チエホン]
				collect_id = CheckCondition_01_02(param);
				if (0 != collect_id)
				{
					break;
				}
				// びびり屋さん[オクビーン]
				collect_id = CheckCondition_01_01(param);
				if (0 != collect_id)
				{
					break;
				}
			}

			// The ID is used as an array index. Zero or an index past the end keeps entry 0.
			if (0 < collect_id &&
				collect_id < ClientData.m_SpiritsCollectionMaster.LongLength)
			{
				master = ClientData.m_SpiritsCollectionMaster[collect_id];
			}
		}

		return master;
	}

	//-----------------------------------------------------------------
	/// <summary>
	/// パラメータのレベルを取得
	/// </summary>
	/// <param name="param">パラメータ</param>
	/// <param name="type">パラメータ種類</param>
	/// <returns>レベル</returns>
	//-----------------------------------------------------------------
	private int GetLevel(Spirits param, eSpiritsParam type)
	{
		// Level 1 is returned when there is no master or no band matches.
		int level = 1;	// レベル

		SpiritsParamMaster[] master = ClientData.m_SpiritsParamMaster;
		if (null != master)
		{
			ushort param_val = 0;
			switch (type)
			{
			case eSpiritsParam.ENERGY:			// 元気
				param_val = param.energy;
				break;
			case eSpiritsParam.INTELLIGENCE:	// 知性
				param_val = param.intelli;
				break;
			case eSpiritsParam.PERSONALITY:		// 個性
				param_val = param.personality;
				break;
			case eSpiritsParam.LUCK:			// 運
				param_val = param.luck;
				break;
			case eSpiritsParam.GUTS:			// 根性
				param_val = param.guts;
				break;
			}

			// The scan runs from the last entry back and takes the first band whose min is
			// reached. With mins of 0, 100 and 250, a value of 180 gets the level of the 100 band.
			for (int i=master.Length-1; 0<=i; --i)
			{
                SpiritsParamMaster sp_param = master[i];
				if (sp_param.min <= param_val)
				{
					level = sp_param.level;
					break;
				}
			}
		}

		return level;
	}

	/// <summary>
	/// 一番高いパラメータを取得
	/// </summary>
	/// <param name="param"></param>
	/// <returns></returns>
	private eSpiritsParam GetBestParam(Spirits param)
	{
		// Only a strictly greater value takes over, so ties go to the earlier parameter in the
		// order energy, intelli, luck, guts, personality. For example, intelli 500 and guts 500
		// gives INTELLIGENCE.
		ushort best_val = param.energy;
		eSpiritsParam best = eSpiritsParam.ENERGY;

		// 知性				
		if (best_val < param.intelli)
		{
			best_val = param.intelli;
			best = eSpiritsParam.INTELLIGENCE;
		}

		// 運				
		if (best_val < param.luck)
		{
			best_val = param.luck;
			best = eSpiritsParam.LUCK;
		}

		// 根性				
		if (best_val < param.guts)
		{
			best_val = param.guts;
			best = eSpiritsParam.GUTS;
		}

		// 個性				
		if (best_val < param.personality)
		{
			best_val = param.personality;
			best = eSpiritsParam.PERSONALITY;
		}

		return best;
	}

	/// <summary>
	/// 条件基本
	/// </summary>
	/// <param name="param"></param>
	/// <param name="lv_min"></param>
	/// <param name="lv_max"></param>
	/// <param name="to_min"></param>
	/// <param name="to_max"></param>
	/// <param name="table"></param>
	/// <returns></returns>
	private uint CheckCondition_Base(Spirits param, int lv_min, int lv_max, int to_min, int to_max, uint[] table)
	{
		// An ID is returned only when every level lies within lv_min to lv_max and their sum lies
		// within to_min to to_max. loop_break ends up true only when no level falls outside the
		// range.
		int min = lv_min;
		int max = lv_max;
		int sum_min = to_min;
		int sum_max = to_max;
		uint collect_id = 0;
		int level_sum = 0;
		bool loop_break = true;
		for (int type=0;type<(int)eSpiritsParam.MAX;++type)
		{
			int level = GetLevel(param, (eSpiritsParam)type);
			level_sum += level;
			if (level < min ||
				max < level)
			{
				loop_break = false;
			}
		}

		if (loop_break &&
			sum_min <= level_sum &&
			level_sum <= sum_max )
		{
			collect_id = table[(int)GetBestParam(param)];
		}

		return collect_id;
	}

	/// <summary>
	/// 進化チェック 個性-01
	/// </summary>
	/// <param name="param"></param>
	/// <returns></returns>
	private uint CheckCondition_01_01(Spirits param)
	{
		// The form is set by the sum of the five levels. For example, levels 3, 3, 2, 2, 2 add up
		// to 12, which lies in 5 to 14, so the best parameter picks the entry. Entry 0 equals the
		// default, so the caller keeps looking.
		int MIN = 5;
		int MAX = 14;
		int level_sum = 0;
		uint collect_id = 0;
		for (int type=0;type<(int)eSpiritsParam.MAX;++type)
		{
			level_sum += GetLevel(param, (eSpiritsParam)type);
		}

		if (MIN <= level_sum &&
			level_sum <= MAX)
		{
			uint[] CHECK_LIST =
			{
				0,	// おびえ[オクビーン]
				1,	// あし[アシタッカ]
				2,	// むち[ムッチ]
				3,	// そんぶ[ソンプー]
				4,	// だる[ダルソン]
			};
			collect_id = CHECK_LIST[(int)GetBestParam(param)];
		}
		return collect_id;
	}

	/// <summary>
	/// 進化チェック 個性-02
	/// </summary>
	/// <param name="param"></param>
	/// <returns></returns>
	private uint CheckCondition_01_02(Spirits param)
	{
		// This is the same rule for level sums of 15 to 24.
		int MIN = 15;
		int MAX = 24;
		int level_sum = 0;
		uint collect_id = 0;
		for (int type=0;type<(int)eSpiritsParam.MAX;++type)
		{
			level_sum += GetLevel(param, (eSpiritsParam)type);
		}

		if (MIN <= level_sum &&
			level_sum <= MAX)
		{
			uint[] CHECK_LIST =
			{
				5,	// りこう[チエホン]
				6,	// けんこう[ケンデネ]
				7,	// そこしれず[ソコシーレン]
				8,	// せがのび[セノポテ]
				9,	// はだいろ[ハッタイロ]
			};
			collect_id = CHECK_LIST[(int)GetBestParam(param)];
		}
		return collect_id;
	}

	/// <summary>
	/// 進化チェック 個性-03
	/// </summary>
	/// <param name="param"></param>
	/// <returns></returns>
	private uint CheckCondition_01_03(Spirits param)
	{
		// This is the same rule for level sums of 25 to 34.
		int MIN = 25;
		int MAX = 34;
		int level_sum = 0;
		uint collect_id = 0;
		for (int type=0;type<(int)eSpiritsParam.MAX;++type)
		{
			level_sum += GetLevel(param, (eSpiritsParam)type);
		}

		if (MIN <= level_sum &&
			level_sum <= MAX)
		{
			uint[] CHECK_LIST =
			{
				10,	// へんね[ヘンネワン]
				11,	// うで[ウデタツ]
				12,	// たっしん[タッシーン]
				13,	// ごし[ゴシャカイ]
				14,	// びじん[ビイジ〜ン]
			};
			collect_id = CHECK_LIST[(int)GetBestParam(param)];
		}
		return collect_id;
	}

	/// <summary>
	/// 進化チェック 個性-04
	/// </summary>
	/// <param name="param"></param>
	/// <returns></returns>
	private uint CheckCondition_01_04(Spirits param)
	{
		// This is the same rule for level sums of 35 to 44.
		int MIN = 35;
		int MAX = 44;
		int level_sum = 0;
		uint collect_id = 0;
		for (int type=0;type<(int)eSpiritsParam.MAX;++type)
		{
			level_sum += GetLevel(param, (eSpiritsParam)type);
		}

		if (MIN <= level_sum &&
			level_sum <= MAX)
		{
			uint[] CHECK_LIST =
			{
				15,	// あまえんぼ[ヨドゥ]
				16,	// おちゃびん[オキャ〜ン]
				17,	// ちから[チカラップ]
				18,	// じょうし[ジョシテ〜ネ]
				19,	// をししてる[ヲシテンノ]
			};
			collect_id = CHECK_LIST[(int)GetBestParam(param)];
		}
		return collect_id;
	}

	/// <summary>
	/// 進化チェック 個性-05
	/// </summary>
	/// <param name="param"></param>
	/// <returns></returns>
	private uint CheckCondition_02_01(Spirits param)
	{
		// Here MAX is the lowest allowed sum and MIN the lowest level needed for at least one
		// parameter. Levels 9, 5, 5, 5, 5 add up to 29 and pass.
		int MIN = 9;
		int MAX = 29;
		uint[] CHECK_LIST =
		{
			20,	// おだんご[ダンゴナッセ]
			21,	// いくら[イカラ〜]
			22,	// かき[カワリヤセン]
			23,	// エルダー[エルダ]
			24,	// ホーム[ホッタ]
		};

		uint collect_id = 0;
		int level_sum = 0;
		bool is_peak = false;
		for (int type=0;type<(int)eSpiritsParam.MAX;++type)
		{
			int level = GetLevel(param, (eSpiritsParam)type);
			level_sum += level;
			if (MIN <= level)
			{
				is_peak = true;
			}
		}

		if (MAX <= level_sum)
		{
			if (is_peak)
			{
				collect_id = CHECK_LIST[(int)GetBestParam(param)];
			}
		}

		return collect_id;
	}

	/// <summary>
	/// 進化チェック 個性-06
	/// </summary>
	/// <param name="param"></param>
	/// <returns></returns>
	private uint CheckCondition_02_02(Spirits param)
	{
		int MIN = 8;
		int MAX = 31;
		uint collect_id = 0;
		int[] levels = new int[(int)eSpiritsParam.MAX];
		int level_sum = 0;
		for (int type=0;type<(int)eSpiritsParam.MAX;++type)
		{
			levels[type] = GetLevel(param, (eSpiritsParam)type);
			level_sum += levels[type];
		}

		// With a sum of 31 or more, pairs of parameters at level 8 or above are checked in order:
		// personality and guts, then intelli and guts, then energy and personality. The first pair
		// that matches decides the form.
		if (MAX <= level_sum)
		{
			if ((MIN <= levels[4]) &&
				(MIN <= levels[3]))
			{
				return 36;// 雪女[スンゴ]
			}
			else if ((MIN <= levels[1]) &&
					 (MIN <= levels[3]))
			{
				return 26;// 塔主[イクヌー]
			}
			else if ((MIN <= levels[0]) &&
					 (MIN <= levels[4]))
			{
				return 25;// ピーポ[ピポトトセ]
			}

		}

		return collect_id;
	}

	/// <summary>
	/// 進化チェック 個性-07
	/// </summary>
	/// <param name="param"></param>
	/// <returns></returns>
	private uint CheckCondition_02_03(Spirits param)
	{
		int MIN = 9;
		int MAX = 45;

		// 5パラメータ全て Lv.9以上 かつ 合計Lv45以上なら次の条件
		uint collect_id = 0;
		// Every parameter must be at level 9 or more, and the sum must reach 45. The loop stops at
		// the first level below 9.
		bool enable = true;
		int level_sum = 0;
		for (int type = 0; type < (int)eSpiritsParam.MAX; ++type)
		{
			int level = GetLevel(param, (eSpiritsParam)type);
			level_sum += level;
			if (level < MIN)
			{
				enable = false;
				break;
			}
		}
		if (enable &&
			MAX <= level_sum)
		{
			// 樹のLv.12以上で、現在のゲーム内時間帯に対応した１体に変化する
			YorishiroTreeData tree = YorishiroTreeData.GetInstance();
			if (null != tree &&
				12 <= tree.GetTreeLevel())
			{
				// Only the evening, night and morning time periods give a form. Any other period
				// returns 0.
				YTFieldManager.eTimetable now = YTFieldManager.GetTimetable();
				if (YTFieldManager.eTimetable.EVENING == now)
				{
					collect_id = 37;
				}
				else if (YTFieldManager.eTimetable.NIGHT == now)
				{
					collect_id = 30;
				}
				else if (YTFieldManager.eTimetable.MORNING == now)
				{
					collect_id = 29;
				}
			}
		}

		return collect_id;
	}
	/// <summary>
	/// 進化チェック 個性-08
	/// </summary>
	/// <param name="param"></param>
	/// <returns></returns>
	private uint CheckCondition_03_01(Spirits param)
	{
		// 5パラメータ全てが同じLv(10,7,5)のときに変化する
		uint collect_id = 0;
		// The three rounds need all five levels to be exactly 10, 7 or 5, checked in that order.
		// Because lv_min equals lv_max, the sum condition holds on its own, for example 5 × 10 =
		// 50.
		int MIN = 0;
		int MAX = 0;
		uint[] CHECK_LIST = null;

		MIN = 10;
		MAX = MIN * 5;
		CHECK_LIST = new uint[]
		{
			31,	// 騎士[オッドボー]
			31,	// 騎士[オッドボー]
			31,	// 騎士[オッドボー]
			31,	// 騎士[オッドボー]
			31,	// 騎士[オッドボー]
		};
		collect_id = CheckCondition_Base(param, MIN, MIN, MAX, MAX, CHECK_LIST);

		if (collect_id == 0)
		{
			MIN = 7;
			MAX = MIN * 5;
			CHECK_LIST = new uint[]
			{
				28,	// 鎧[ヨロイッチャ]
				28,	// 鎧[ヨロイッチャ]
				28,	// 鎧[ヨロイッチャ]
				28,	// 鎧[ヨロイッチャ]
				28,	// 鎧[ヨロイッチャ]
			};
			collect_id = CheckCondition_Base(param, MIN, MIN, MAX, MAX, CHECK_LIST);
		}

		if (collect_id == 0)
		{
			MIN = 5;
			MAX = MIN * 5;
			CHECK_LIST = new uint[]
			{
				27,	// スパゲティ[スパグー]
				27,	// スパゲティ[スパグー]
				27,	// スパゲティ[スパグー]
				27,	// スパゲティ[スパグー]
				27,	// スパゲティ[スパグー]
			};
			collect_id = CheckCondition_Base(param, MIN, MIN, MAX, MAX, CHECK_LIST);
		}

		return collect_id;
	}

	/// <summary>
	/// 進化チェック sp-01
	/// </summary>
	/// <param name="param"></param>
	/// <returns></returns>
	private uint CheckCondition_sp_01(Spirits param)
	{
		// 950g以上で「キィ[キイロッタ]」に変化する
		uint collect_id = 0;
		// Weight alone decides this form, with no tree level needed.
		if (950 <= param.weight)
		{
			collect_id = 32;
		}
		return collect_id;
	}

	/// <summary>
	/// 進化チェック sp-02
	/// </summary>
	/// <param name="param"></param>
	/// <returns></returns>
	private uint CheckCondition_sp_02(Spirits param)
	{
		// This needs a tree level of at least 10, the creature to be asleep, and a sleep value
		// from 151 to 200.
		ushort MIN = 151;
		ushort MAX = 200;
		uint collect_id = 0;
		YorishiroTreeData tree = YorishiroTreeData.GetInstance();
		if (null != tree &&
			10 <= tree.GetTreeLevel())
		{
			if ((eState.SLEEP == m_State) &&
				(MIN <= param.sleep) &&
				(param.sleep <= MAX))
			{
				collect_id = 34;	//「]し]し[）シーシー]」に[布団]
			}
		}

		return collect_id;
	}

	/// <summary>
	/// 進化チェック sp-03
	/// </summary>
	/// <param name="param"></param>
	/// <returns></returns>
	private uint CheckCondition_sp_03(Spirits param)
	{
		// This is the same as sp-02, plus life_time of 1800 seconds (30 × 60) or less. It is
		// checked first in GetSpiritsCollectionMaster, so it wins when both match.
		ushort TO_MIN = 30 * 60;
		ushort MIN = 151;
		ushort MAX = 200;
		uint collect_id = 0;
		YorishiroTreeData tree = YorishiroTreeData.GetInstance();
		if (null != tree &&
			10 <= tree.GetTreeLevel())
		{
			if (eState.SLEEP != m_State) { return collect_id;}
			if (TO_MIN < param.life_time) { return collect_id;}
			if ((MIN <= param.sleep) &&
				(param.sleep <= MAX))
			{
				collect_id = 38;	//「白い恋人[シロコン]」
			}
		}

		return collect_id;
	}

	/// <summary>
	/// 進化チェック sp-04
	/// </summary>
	/// <param name="param"></param>
	/// <returns></returns>
	private uint CheckCondition_sp_04(Spirits param)
	{
		// This needs a tree level of at least 12 and at least 3000 use_nuts in the record.
		int MIN = 3000;
		uint collect_id = 0;
		YorishiroTreeData tree = YorishiroTreeData.GetInstance();
		if (null != tree &&
			12 <= tree.GetTreeLevel())
		{
			if (MIN <= param.use_nuts)
			{
				collect_id = 33;	//「」に[大樹]
			}
		}

		return collect_id;
	}

	/// <summary>
	/// 進化チェック sp-05
	/// </summary>
	/// <param name="param"></param>
	/// <returns></returns>
	private uint CheckCondition_sp_05(Spirits param)
	{
		// The ID is set first and then cleared if any of the five parameters is below 1000, so all
		// five must reach 1000.
		uint collect_id = 0;
		YorishiroTreeData tree = YorishiroTreeData.GetInstance();
		if (null != tree &&
			14 <= tree.GetTreeLevel())
		{
			collect_id = 35;	//「呪[コンチョ]」
			int MIN = 1000;
			int[] CHECK_LIST =
			{
				param.energy,		// 元気
				param.intelli,		// 知性
				param.luck,			// 運
				param.guts,			// 根性
				param.personality,	// 個性
			};
			for (int i=0; i<CHECK_LIST.Length; ++i)
			{
				if (CHECK_LIST[i] < MIN)
				{
					collect_id = 0;
					break;
				}
			}
		}

		return collect_id;
	}

	//=================================================================
	// 行動状態 共通 関数
	//=================================================================

	//-----------------------------------------------------------------
	// 開始
	//-----------------------------------------------------------------
	private void StateBirth_Begin()
	{
		// アニメ再生
		m_Actor.PlayAction(ChibishiroDefines.eAction.BIRTH, true);

		// 生まれる
		PopupMessage("YT_TB_BIRTH");
	}

	//-----------------------------------------------------------------
	// 終了
	//-----------------------------------------------------------------
	private void StateBirth_End()
	{}

	//-----------------------------------------------------------------
	// 更新
	//-----------------------------------------------------------------
	private void StateBirth_Execute()
	{
		// When the birth animation ends, the creature starts patrolling, and its Begin hook may
		// send it into a parade that started during birth.
		if (!m_Actor.IsPlaying())
		{
			ChangeState(ChibishiroDefines.eState.PATROL);
		}
	}

	//=================================================================
	// 行動状態 巡回中 関数
	//=================================================================

	//-----------------------------------------------------------------
	// 開始
	//-----------------------------------------------------------------
	private void StatePatrol_Begin()
	{
		// 誕生中にパレードが始まっていたら参加する
		if (m_State == eState.BIRTH &&
			m_ParadeStep != eParadeStep.NONE)
		{
			// m_State still reads BIRTH here because ChangeState assigns the new state after
			// Begin. StartParade left a START step without switching the situation.
			ChangeSituation(ChibishiroDefines.eSituation.PARADE);
		}

		// 進化可能か
		CheckMetamorphosis();
	}

	//-----------------------------------------------------------------
	// 終了
	//-----------------------------------------------------------------
	private void StatePatrol_End()
	{}

	/// <summary>
	/// Step復帰
	/// </summary>
	private void StatePatrol_Restore()
	{
		// 進化可能か
		CheckMetamorphosis();

		// If CheckMetamorphosis has just started a change, UpdateMetamorphosis drives the
		// animations, and nothing is replayed here.
		if (m_Situation == ChibishiroDefines.eSituation.METAMORPHOSIS)
		{
			// 変身中はスルー
			return;
		}

		// Step 1 resumes the walk to m_Position, or waits in place during a parade. Steps 2 and 5
		// resume waiting, and step 0 needs nothing.
		switch (m_Step)
		{
		case 0:
			break;
		case 1:
			{
				// 移動中
				if (m_ParadeStep == eParadeStep.NONE)
				{
					m_Actor.PlayActionMove(ChibishiroDefines.eAction.MOVE, m_Position, true);
				}
				else
				{
					m_Actor.PlayAction(ChibishiroDefines.eAction.WAIT, true);
				}
			}
			break;
		case 2:
		case 5:
			{
				// 待機中
				m_Actor.PlayAction(ChibishiroDefines.eAction.WAIT, true);
			}
			break;
		}
	}

	//-----------------------------------------------------------------
	// 更新
	//-----------------------------------------------------------------
	private void StatePatrol_Execute()
	{
		switch(m_Step)
		{
			case 0:		// 移動開始
			{
				// Random.Range with int arguments leaves out the maximum, so 4 to 10 moves or
				// waits happen before a unique wait. With 4, the pattern is move, wait, move,
				// wait, then the unique wait.
				m_RepeatNum = UnityEngine.Random.Range(4, 11);

				// During a parade no new point is taken. The creature stands in step 5 instead.
				if(m_ParadeStep != eParadeStep.NONE)
				{
					// 連続再生防止のため、待機モーションからスタート
					m_Actor.PlayAction(ChibishiroDefines.eAction.WAIT, true);
					m_Step = 5;
					m_Time = 0f;
				}
				else
				{
					// 新しい移動地点
					m_Position = ChibishiroManager.ChangePosition(m_ID);
					// 移動先の座標を指定
					m_Actor.PlayActionMove(ChibishiroDefines.eAction.MOVE, m_Position, true);
					// The walk to the new point is running; step 1 waits for it to finish.
					m_Step = 1;

					PopupMessage("YT_TB_MOVE");
				}
			}
			break;
			case 1:		// 移動中
			{
				if(true != m_Actor.IsPlaying())
				{
					m_RepeatNum--;
					if(0 >= m_RepeatNum)
					{
						// SetupUniqueWait must run before ChangeState, because
						// StateUniqueWait_Begin reads the action type it picks.
						SetupUniqueWait();
						ChangeState(ChibishiroDefines.eState.UNIQUE_WAIT);
					}
					else
					{
						// 移動終了
						m_Actor.PlayAction(ChibishiroDefines.eAction.WAIT, true);
						m_Step = 2;
						m_Time = 0f;

						PopupMessage("YT_TB_WAIT");
					}
				}
			}
			break;
			case 2:		// 待機
			{
				// 待機
				m_Time += Time.deltaTime;
				// Each wait lasts 5 seconds of frame time before the repeat count goes down.
				if(5f > m_Time)
				{
					return;
				}
				m_RepeatNum--;
				if(0 >= m_RepeatNum)
				{
					SetupUniqueWait();
					ChangeState(ChibishiroDefines.eState.UNIQUE_WAIT);
				}
				else if(m_ParadeStep != eParadeStep.NONE)
				{// 連続再生防止のため、待機モーションからスタート
					// In a parade, step 5 waits another 5 seconds before returning here. Each
					// decrement then takes about 10 seconds.
					m_Step = 5;
					m_Time = 0f;
				}
				else
				{
					// 新しい移動地点
					m_Position = ChibishiroManager.ChangePosition(m_ID);
					// 移動先の座標を指定
					m_Actor.PlayActionMove(ChibishiroDefines.eAction.MOVE, m_Position, true);
					m_Step = 1;

					PopupMessage("YT_TB_MOVE");
				}
			}
			break;
			case 5:		// 待機から
			{
				// 待機
				m_Time += Time.deltaTime;
				if(5f > m_Time)
				{
					return;
				}
				// Replaying WAIT on the way back to step 2 keeps the creature idle in the parade
				// without walking.
				m_Actor.PlayAction(ChibishiroDefines.eAction.WAIT, true);
				m_Step = 2;
				m_Time = 0f;
			}
			break;
			case 10:	// 動作終了待ち
			{
				if(!m_Actor.IsPlaying())
				{
					// Returning to step 0 draws a new repeat count and starts a new patrol cycle.
					m_Step = 0;
				}
			}
			break;
		}
	}

	//=================================================================
	// 行動状態 ユニーク待機 関数
	//=================================================================

	//-----------------------------------------------------------------
	// 開始
	//-----------------------------------------------------------------
	private void StateUniqueWait_Begin()
	{
		// This plays the animation and message of the randomly picked wait. The state ends when
		// UpdateSpiritsParam finds the action time used up.
		m_Actor.PlayAction(ConvertAction(m_SpiritsActionType), true);
		PopupActionMessage(m_SpiritsActionType);
	}

	//-----------------------------------------------------------------
	// 終了
	//-----------------------------------------------------------------
	private void StateUniqueWait_End()
	{}

	//-----------------------------------------------------------------
	// 状態復帰
	//-----------------------------------------------------------------
	private void StateUniqueWait_Restore()
	{
		m_Actor.PlayAction(ConvertAction(m_SpiritsActionType), true);
	}

	//-----------------------------------------------------------------
	// 更新
	//-----------------------------------------------------------------
	private void StateUniqueWait_Execute()
	{
	}

	//=================================================================
	// 行動状態 命令中 関数
	//=================================================================

	//-----------------------------------------------------------------
	// 開始
	//-----------------------------------------------------------------
	private void StateInstruction_Begin()
	{
		// In the middle of a parade move the animation is held back. RestoreStateAction plays it
		// once the creature reaches STAY.
		if ( (m_ParadeStep != eParadeStep.NONE) &&
			( (m_ParadeStep != ChibiAI.eParadeStep.STAY) ))
		{
			return;
		}

		m_Actor.PlayAction(ConvertAction(m_SpiritsActionType), true);
		PopupActionMessage(m_SpiritsActionType);
	}

	//-----------------------------------------------------------------
	// 終了
	//-----------------------------------------------------------------
	private void StateInstruction_End()
	{}

	//-----------------------------------------------------------------
	// 状態復帰
	//-----------------------------------------------------------------
	private void StateInstruction_Restore()
	{
		m_Actor.PlayAction(ConvertAction(m_SpiritsActionType), true);
	}
	
	//-----------------------------------------------------------------
	// 更新
	//-----------------------------------------------------------------
	private void StateInstruction_Execute()
	{
	}

	//=================================================================
	// 行動状態 寝る 関数
	//=================================================================

	//-----------------------------------------------------------------
	// 開始
	//-----------------------------------------------------------------
	private void StateSleep_Begin()
	{
		// During a dialog the sleep animation is left for RestoreStateAction to play after the
		// dialog closes.
		if (m_IsDialogWait)
		{
			return;
		}

		if (m_ParadeStep != eParadeStep.NONE &&
			m_ParadeStep != ChibiAI.eParadeStep.STAY )
		{
			return;
		}

		// A creature that is still walking finishes its walk first. StateSleep_Execute then starts
		// the sleep animation, without the sleep message.
		if (m_Actor.GetAction() == ChibishiroDefines.eAction.MOVE)
		{
			m_Step = 1;
		}
		else
		{
			// アニメ再生
			m_Actor.PlayAction(ChibishiroDefines.eAction.SLEEP, true);
			m_Step = 0;

			PopupMessage("YT_TB_SLEEP");
		}
	}

	//-----------------------------------------------------------------
	// 終了
	//-----------------------------------------------------------------
	private void StateSleep_End()
	{}

	//-----------------------------------------------------------------
	// 状態復帰
	//-----------------------------------------------------------------
	private void StateSleep_Restore()
	{
		// アニメ再生
		m_Actor.PlayAction(ChibishiroDefines.eAction.SLEEP, true);
	}

	//-----------------------------------------------------------------
	// 更新
	//-----------------------------------------------------------------
	private void StateSleep_Execute()
	{
		// Step 1 means sleep began while walking. Once the walk ends, the sleep animation starts.
		if (m_Step == 1 && !m_Actor.IsPlaying())
		{
			m_Actor.PlayAction(ChibishiroDefines.eAction.SLEEP, true);
			m_Step = 0;
		}
	}

	//=================================================================
	// 行動状態 収穫中 関数
	//=================================================================

	//-----------------------------------------------------------------
	// 開始
	//-----------------------------------------------------------------
	private void StateHarvest_Begin()
	{
		// The end flag is reset before the animation starts, so IsHarvestEnd reports false until
		// it finishes.
		m_HarvestStep = 0;

		// アニメ再生
		m_Actor.PlayAction(ChibishiroDefines.eAction.HARVEST, true);
		// FREEZE stops parameter ticks, parades and dialog handling. Update runs only the harvest
		// state.
		ChangeSituation(ChibishiroDefines.eSituation.FREEZE);

		PopupMessage("YT_TB_HARVEST");
	}

	//-----------------------------------------------------------------
	// 終了
	//-----------------------------------------------------------------
	private void StateHarvest_End()
	{}

	//-----------------------------------------------------------------
	// 更新
	//-----------------------------------------------------------------
	private void StateHarvest_Execute()
	{
		// The flag is set once the harvest animation has finished and is not set back until the
		// next harvest.
		if (m_HarvestStep == 0 && !m_Actor.IsPlaying())
		{
			m_HarvestStep = 1;
		}
	}

	//=================================================================
	// 行動状態 死亡開始 関数
	//=================================================================

	//-----------------------------------------------------------------
	// 開始
	//-----------------------------------------------------------------
	private void StateDead_Begin()
	{
		// アニメ再生
		m_Actor.PlayAction(ChibishiroDefines.eAction.DEAD, true);
		// FREEZE stops further life and parameter updates. Update runs only this state until the
		// grave.
		ChangeSituation(ChibishiroDefines.eSituation.FREEZE);

		PopupMessage("YT_TB_DEAD");
	}

	//-----------------------------------------------------------------
	// 終了
	//-----------------------------------------------------------------
	private void StateDead_End()
	{}

	//-----------------------------------------------------------------
	// 更新
	//-----------------------------------------------------------------
	private void StateDead_Execute()
	{
		// When the death animation ends, the creature becomes a grave.
		if (!m_Actor.IsPlaying())
		{
			ChangeState(ChibishiroDefines.eState.GRAVE);
		}
	}

	//=================================================================
	// 行動状態 たんたん 関数
	//=================================================================

	//-----------------------------------------------------------------
	// 開始
	//-----------------------------------------------------------------
	private void StateGrave_Begin()
	{
		// アニメ再生
		m_Actor.PlayAction(ChibishiroDefines.eAction.GRAVE, true);

		// アクセサリを隠す
		EnableAccessory(false);

		// The grave stays in FREEZE. Only a new Init leaves that situation.
		ChangeSituation(ChibishiroDefines.eSituation.FREEZE);

		// 実マスタの色に変える
		SpiritsNutsMaster master = ClientData.GetSpiritsNutsMasterRecord(60000);
		// The grave takes its colour from a nuts master record. If that record is missing, the
		// current colour is kept.
		if (null != master)
		{
			Color col = new Color((float)master.nuts_r / 255f, (float)master.nuts_g / 255f, (float)master.nuts_b / 255f, 1f);
			this.SetupColor(col);
		}

		PopupMessage("YT_TB_GRAVE");
	}

	//-----------------------------------------------------------------
	// 終了
	//-----------------------------------------------------------------
	private void StateGrave_End()
	{}

	//-----------------------------------------------------------------
	// 更新
	//-----------------------------------------------------------------
	private void StateGrave_Execute()
	{}

	/// <summary>
	/// アクセサリ用material初期化
	/// </summary>
	private void InitAccessoryMaterial()
	{
		// This runs only once per component. An existing copy, or no renderer, leaves things as
		// they are.
		if (null != m_AcceMaterial)
		{
			return;
		}

		if (null == m_AcceRenderer)
		{
			return;
		}

		// マテリアルは可動
		m_AcceMaterial = new Material(m_AcceRenderer.sharedMaterial);
		// The renderer gets its own copy, so the tiling, offset and colour changes here do not
		// affect other renderers that use the shared material.
		m_AcceRenderer.material = m_AcceMaterial;
	}

	/// <summary>
	/// アクセサリ用material破棄
	/// </summary>
	private void DestroyAccessoryMaterial()
	{
		if (null == m_AcceMaterial)
		{
			return;
		}
        // Destroy removes the runtime material created in InitAccessoryMaterial. Setting the field
        // to null stops it being destroyed twice.
        Destroy(m_AcceMaterial);
		m_AcceMaterial = null;
	}

	/// <summary>
	/// スピリッツ行動をランダムに選出する
	/// </summary>
	/// <param name="min"></param>
	/// <param name="max"></param>
	/// <returns></returns>
	private ChibishiroDefines.eSpiritsAction RandomSpiritsAction(ChibishiroDefines.eSpiritsAction min, ChibishiroDefines.eSpiritsAction max)
	{
		// The integer Random.Range leaves out its upper bound, so adding 1 makes max reachable.
		// MEAL_01 to MEAL_11 gives all 11 meal actions an equal chance.
		return (ChibishiroDefines.eSpiritsAction)UnityEngine.Random.Range((int)min, (int)max + 1);
	}

	/// <summary>
	/// 動作の変換
	/// </summary>
	/// <param name="spirits_action"></param>
	private ChibishiroDefines.eAction ConvertAction(ChibishiroDefines.eSpiritsAction spirits_action)
	{
		ChibishiroDefines.eAction[] action_table =
		{
			ChibishiroDefines.eAction.INSTRUCTION_PLAY_001,	// あそぶ 1
			ChibishiroDefines.eAction.INSTRUCTION_PLAY_001,	// あそぶ 2
			ChibishiroDefines.eAction.INSTRUCTION_PLAY_002,	// あそぶ 3
			ChibishiroDefines.eAction.INSTRUCTION_PLAY_003,	// あそぶ 4
			ChibishiroDefines.eAction.INSTRUCTION_EXERCISE_001,	// きたえる 1
			ChibishiroDefines.eAction.INSTRUCTION_EXERCISE_002,	// きたえる 2
			ChibishiroDefines.eAction.INSTRUCTION_EXERCISE_003,	// きたえる 3
			ChibishiroDefines.eAction.INSTRUCTION_STUDY_001,		// まなぶ 1
			ChibishiroDefines.eAction.INSTRUCTION_STUDY_002,		// まなぶ 2
			ChibishiroDefines.eAction.INSTRUCTION_STUDY_003,		// まなぶ 3
			ChibishiroDefines.eAction.INSTRUCTION_MEAL_001,		// ちびばなし 1
			ChibishiroDefines.eAction.INSTRUCTION_MEAL_002,		// ちびばなし 2
			ChibishiroDefines.eAction.INSTRUCTION_MEAL_003,		// ちびばなし 3
			ChibishiroDefines.eAction.INSTRUCTION_MEAL_004,		// ちびばなし 4
			ChibishiroDefines.eAction.INSTRUCTION_MEAL_005,		// ちびばなし 5
			ChibishiroDefines.eAction.INSTRUCTION_MEAL_006,		// ちびばなし 6
			ChibishiroDefines.eAction.INSTRUCTION_MEAL_007,		// ちびばなし 7
			ChibishiroDefines.eAction.INSTRUCTION_MEAL_008,		// ちびばなし 8
			ChibishiroDefines.eAction.INSTRUCTION_MEAL_009,		// ちびばなし 9
			ChibishiroDefines.eAction.INSTRUCTION_MEAL_010,		// ちびばなし 10
			ChibishiroDefines.eAction.INSTRUCTION_MEAL_011,		// ちびばなし 11
			ChibishiroDefines.eAction.WAIT_SP_001,	// 発動待機 1
			ChibishiroDefines.eAction.WAIT_SP_002,	// 発動待機 2
			ChibishiroDefines.eAction.WAIT_SP_003,	// 発動待機 3
			ChibishiroDefines.eAction.WAIT_SP_004,	// 発動待機 4
			ChibishiroDefines.eAction.WAIT_SP_005,	// 発動待機 5
			ChibishiroDefines.eAction.WAIT_SP_006,	// 発動待機 6
			ChibishiroDefines.eAction.WAIT_SP_007,	// 発動待機 7
			ChibishiroDefines.eAction.WAIT_SP_008,	// 発動待機 8
			ChibishiroDefines.eAction.WAIT_SP_009,	// 発動待機 9
			ChibishiroDefines.eAction.WAIT_SP_010,	// 発動待機 10
			ChibishiroDefines.eAction.WAIT_SP_011,	// 発動待機 11
			ChibishiroDefines.eAction.WAIT_SP_012,	// 発動待機 12
		};

		int index = (int)spirits_action;
		// Out-of-range values are clamped. A negative index plays the first animation, and one
		// past the end plays the last.
		index = Mathf.Min(Mathf.Max(index, 0), action_table.Length - 1);

		return action_table[index];
	}

	private void SetupUniqueWait()
	{
		// One of the twelve WAIT_SP actions is drawn at random. Unlike InstructAction,
		// m_Param.action_id is not set, so the record does not carry this wait.
		m_SpiritsActionType = RandomSpiritsAction(ChibishiroDefines.eSpiritsAction.WAIT_SP_01, ChibishiroDefines.eSpiritsAction.WAIT_SP_12);

		m_SpiritsActionID = ChibishiroDefines.SpiritsActionIDTable[(int)m_SpiritsActionType];
		m_SpiritsAction = ClientData.GetSpiritsActionMasterRecord(m_SpiritsActionID);

		m_ElapsedSeconds = 0;
		m_DurationSeconds = 0;
		// The duration comes from the action master. UpdateSpiritsParam ends the wait and returns
		// to patrolling once it has elapsed.
		if (m_SpiritsAction != null)
		{
			m_DurationSeconds = m_SpiritsAction.action_sec;
		}
	}
}
