/*
 * Runs the tree scene: it logs in to the tree, fades the screen in, then runs the play loop until
 * the player leaves. Each frame, Update first advances the scene step and then calls
 * UpdateRequest, which sends at most one queued tree request at a time through ComManager. The
 * static Request methods queue work through s_Instance and do nothing when no scene instance
 * exists. Before each send, UpdateRequest copies the request's values into the shared
 * YorishiroTreeData, and OnRequestEnd turns results into m_LevelupEnd and the harvest flags that
 * UpdateHarvest reads. Leaving goes through BACK_RTD, which sends picked nuts once before fading
 * out to the main menu.
 */
using System.Collections.Generic;
using UnityEngine;
using MasterDataRTD;

/// <summary>
/// ヨリシロの木シーンのルート。木にログインしてから画面を開き、木への通信(カミサマ追加・収穫・実・
/// 木のレベルアップ・命令・死亡)を1つずつ順に送る。実のタッチとちびしろのタッチもここで受ける。
/// </summary>
public class SceneYorishiroTree : MonoBehaviour
{
	/// <summary>
	/// どこから木に来たか(ログイン時にサーバーへ伝える)
	/// </summary>
	public enum eLoginType
	{
		NONE,
		MAIN_MENU,		// メインメニュー(その他)から
	}

	/// <summary>
	/// シーンの進行
	/// </summary>
	private enum eStep
	{
		LOGIN,			// ログイン送信
		LOGIN_WAIT,		// ログイン待ち
		SCENE_IN,		// 画面を開く
		MAIN,			// 遊ぶ
		BACK_RTD,		// RTDへ戻る
		END,
	}

	/// <summary>
	/// 木への通信の種類
	/// </summary>
	private enum eRequest
	{
		ADD_SPIRITS,		// カミサマ追加
		CONVERT_SPIRITS,	// 収穫(ユニットへ)
		GET_NUTS,			// 摘んだ実
		LEVELUP_TREE,		// 木のレベルアップ
		SPIRITS_COMMAND,	// 命令
		SPIRITS_DEAD,		// 死亡
	}

	/// <summary>
	/// One queued tree call. id carries the add ID, the unit ID or the action ID, depending on
	/// type; instance_id is used only by the command and dead requests, and spirits only by
	/// CONVERT_SPIRITS.
	/// </summary>
	private class Request
	{
		public eRequest type;
		public ulong instance_id;
		public uint id;
		public Spirits spirits;
	}

	/// <summary>
	/// 収穫の進行
	/// </summary>
	private enum eHarvestStep
	{
		NONE,
		WAIT,			// 収穫の動作と通信の終わり待ち
		WHITE_OUT,		// 新しいユニットの前の白フェード待ち
	}

	[SerializeField]
	private YorishiroTreeUIManager m_UIManager;
	[SerializeField]
	private TreeManager m_TreeManager;
	[SerializeField]
	private UIDialogYTPlayerInfo m_PlayerInfoDialog;
	[SerializeField]
	private UIDialogYTLibraryDetail m_LibraryDetailDialog;
	[SerializeField]
	private UIDialogChibiHarvest m_HarvestDialog;
	[SerializeField]
	private float m_FadeTime = 0.5f;			// 画面の出入りのフェード時間
	[SerializeField]
	private float m_SendNutsWait = 2f;			// 実を摘んでから送るまでの待ち(まとめて送る)

	private static eLoginType s_LoginType = eLoginType.NONE;
	/// <summary>
	/// Set in Awake and cleared in OnDestroy only while it still points at this object, so a
	/// destroyed instance cannot clear a newer one.
	/// </summary>
	private static SceneYorishiroTree s_Instance = null;

	private eStep m_Step;
	private Queue<Request> m_Requests = new Queue<Request>();
	/// <summary>
	/// Non-null from the moment a request is dequeued until ComManager reports the end.
	/// IsRequesting counts it together with the queue.
	/// </summary>
	private Request m_Running;					// 送信中の通信
	private bool m_LevelupEnd;					// 木のレベルアップの通信が終わった
	/// <summary>
	/// Seconds the picked nuts have waited while sendable. It is reset whenever there are no nuts
	/// or a request is pending, and again after GET_NUTS is queued.
	/// </summary>
	private float m_NutsTime;
	private bool m_BackNutsSent;				// RTDへ戻る前に摘んだ実を送った

	private eHarvestStep m_HarvestStep;
	private ChibiAI m_HarvestAI;
	private UnitMaster m_HarvestUnit;
	private bool m_HarvestNew;					// 図鑑に無かったユニットか
	private bool m_HarvestRequested;			// 収穫の通信が終わった
	private bool m_HarvestSuccess;

	//=================================================================
	// static
	//=================================================================
	public static eLoginType GetLoginType()
	{
		return s_LoginType;
	}

	public static void SetLoginType(eLoginType type)
	{
		s_LoginType = type;
	}

	/// <summary>
	/// 木のレベルアップを送る(使うユニットは YorishiroTreeData.m_TreeLevelupUnits)
	/// </summary>
	public static void RequestLevelupTree()
	{
		if (null == s_Instance)
		{
			return;
		}
		// Cleared before queueing, so IsLevelupEnd stays false until this request ends.
		// OnRequestEnd sets it whether the request succeeded or failed.
		s_Instance.m_LevelupEnd = false;
		s_Instance.Enqueue(eRequest.LEVELUP_TREE, 0, 0, null);
	}

	/// <summary>
	/// 木のレベルアップの通信が終わったか
	/// </summary>
	public static bool IsLevelupEnd()
	{
		return (null != s_Instance && s_Instance.m_LevelupEnd);
	}

	/// <summary>
	/// カミサマが死んだことを送る
	/// </summary>
	public static void RequestChibishiroDead(ulong instanceID)
	{
		if (null == s_Instance)
		{
			return;
		}
		s_Instance.Enqueue(eRequest.SPIRITS_DEAD, instanceID, 0, null);
	}

	/// <summary>
	/// 命令を送る(0は取り消し)
	/// </summary>
	public static void RequestSpiritsCommand(ulong instanceID, uint actionID)
	{
		if (null == s_Instance)
		{
			return;
		}
		s_Instance.Enqueue(eRequest.SPIRITS_COMMAND, instanceID, actionID, null);
	}

	/// <summary>
	/// カミサマ追加を送る
	/// </summary>
	public static void RequestAddSpirits(uint addID)
	{
		if (null == s_Instance)
		{
			return;
		}
		s_Instance.Enqueue(eRequest.ADD_SPIRITS, 0, addID, null);
	}

	/// <summary>
	/// 収穫する。収穫の動作と通信が終わったら、手に入れたユニットを見せる。
	/// </summary>
	/// <returns>収穫を始められたらtrue</returns>
	public static bool RequestHarvest(ChibiAI ai, UnitMaster unit)
	{
		// Only one harvest can run at a time; a second call fails until UpdateHarvest returns the
		// step to NONE.
		if (null == s_Instance || null == ai || eHarvestStep.NONE != s_Instance.m_HarvestStep)
		{
			return false;
		}

		// These are read before ChibishiroManager.RequestHarvest is called. If that call refuses,
		// nothing is queued and the harvest state stays NONE.
		uint unitID = ai.GetConvertUnitID();
		Spirits spirits = ai.GetParamClone();
		if (!ChibishiroManager.RequestHarvest(ai))
		{
			return false;
		}

		YorishiroTreeData data = YorishiroTreeData.GetInstance();
		s_Instance.m_HarvestAI = ai;
		s_Instance.m_HarvestUnit = unit;
		// Decides the display later on: it is true only when the unit and the tree data exist and
		// the collection has no entry for the unit's id.
		s_Instance.m_HarvestNew = (null != unit && null != data && null == data.GetYorishiroCollectData((uint)unit.id));
		s_Instance.m_HarvestRequested = false;
		s_Instance.m_HarvestSuccess = false;
		s_Instance.m_HarvestStep = eHarvestStep.WAIT;
		s_Instance.Enqueue(eRequest.CONVERT_SPIRITS, 0, unitID, spirits);
		return true;
	}

	/// <summary>
	/// 木への通信の途中か
	/// </summary>
	public static bool IsRequesting()
	{
		return (null != s_Instance && (null != s_Instance.m_Running || 0 < s_Instance.m_Requests.Count));
	}

	//=================================================================
	// UIボタン
	//=================================================================
	/// <summary>
	/// プレイヤー情報(木のレベルアップ)を開く。次のレベルが無ければ最大レベルの表示。
	/// </summary>
	public void OnTouch_UIButtonPlayerInfo()
	{
		if (eStep.MAIN != m_Step || null == m_PlayerInfoDialog || IsUIBusy())
		{
			return;
		}

		int[] unitIDs = null;
		YorishiroTreeData data = YorishiroTreeData.GetInstance();
		if (null != data)
		{
			// Looks up the next level's record; for example, tree level 3 reads record 4. With no
			// record, unitIDs stays null.
			SpiritsTreeMaster next = ClientData.GetSpiritsTreeMasterRecord((ushort)(data.GetTreeLevel() + 1));
			if (null != next)
			{
				unitIDs = new int[] { next.unit_id_1, next.unit_id_2, next.unit_id_3 };
			}
		}

		Singleton<SoundManager>.Instance.PlaySE(SoundManager.SEID.SEIDPanelSelect);
		m_PlayerInfoDialog.DialogOpen(unitIDs);
	}

	/// <summary>
	/// RTDへ戻る
	/// </summary>
	public void OnButton_BackRTD()
	{
		if (eStep.MAIN != m_Step)
		{
			return;
		}

		Singleton<SoundManager>.Instance.PlaySE(SoundManager.SEID.SEIDButtonOK);
		if (null != m_UIManager)
		{
			// Dialogs close and the input mask goes on, so no further UI input arrives while
			// BACK_RTD waits to leave.
			m_UIManager.RequestAllDialogClose();
			m_UIManager.SetUIMaskEnable(true);
		}
		m_Step = eStep.BACK_RTD;
	}

	//=================================================================
	// private
	//=================================================================
	private void Awake()
	{
		s_Instance = this;

		// 木のデータはシーンの間だけ持つ
		if (null == YorishiroTreeData.GetInstance())
		{
			gameObject.AddComponent<YorishiroTreeData>();
		}
	}

	private void OnDestroy()
	{
		if (s_Instance == this)
		{
			s_Instance = null;
		}
	}

	private void Start()
	{
		m_Step = eStep.LOGIN;
		m_HarvestStep = eHarvestStep.NONE;
		m_LevelupEnd = false;
		m_BackNutsSent = false;
		if (null == m_TreeManager)
		{
			m_TreeManager = Singleton<TreeManager>.GetInstance();
		}
	}

	private void Update()
	{
		switch (m_Step)
		{
		case eStep.LOGIN:
			// ほかの通信が終わってから(終わり待ちを取り違えないように)
			if (!ComManager.IsEnd())
			{
				break;
			}
			// The login runs as a coroutine. LOGIN_WAIT polls ComManager.IsEnd and m_LastError for
			// its result, and UpdateRequest sends nothing during either login step.
			StartCoroutine(Singleton<ComManager>.Instance.LoginYorishiroTree());
			m_Step = eStep.LOGIN_WAIT;
			break;

		case eStep.LOGIN_WAIT:
			if (!ComManager.IsEnd())
			{
				break;
			}
			// A failed login goes straight to BACK_RTD, so the exit path runs without the fade-in,
			// the field start or the UI animation.
			if (CommunicationRTD.PROC_CODE.OK != ComManager.m_LastError)
			{
				// 木に入れなかったのでRTDへ戻る
				m_Step = eStep.BACK_RTD;
				break;
			}
			{
				// サーバーが初めてと言えば遊び方を出す
				YorishiroTreeData data = YorishiroTreeData.GetInstance();
				if (null != data && data.m_IsTutorial)
				{
					// The save flag is only ever set to true here, never cleared.
					SaveDataManager.m_YTData.m_YTTutorial = true;
				}
			}
			if (null != Singleton<ResidentManager>.Instance)
			{
				Singleton<ResidentManager>.Instance.FadeIn(m_FadeTime);
			}
			YTFieldManager.PlayStart();
			if (null != m_UIManager)
			{
				m_UIManager.StartUIInAnimation();
			}
			m_Step = eStep.SCENE_IN;
			break;

		case eStep.SCENE_IN:
			// Waits for the fade-in started in LOGIN_WAIT. IsFadeEnd counts a missing
			// ResidentManager as finished.
			if (!IsFadeEnd())
			{
				break;
			}
			if (null != m_UIManager)
			{
				m_UIManager.SceneIn();
			}
			m_Step = eStep.MAIN;
			break;

		case eStep.MAIN:
			UpdateTouch();
			UpdateSendNuts();
			UpdateHarvest();
			break;

		case eStep.BACK_RTD:
			// 摘んだ実を(一度だけ)送り終えてから出る
			if (IsRequesting() || !ComManager.IsEnd() || (null != m_TreeManager && m_TreeManager.IsFruitFlying()))
			{
				break;
			}
			// m_BackNutsSent limits the flush to one pass. The first pass queues GET_NUTS and
			// breaks, later frames wait on IsRequesting, and the next pass skips to the fade-out.
			// With no nuts, the fade-out starts in the same frame.
			if (!m_BackNutsSent)
			{
				m_BackNutsSent = true;
				YorishiroTreeData data = YorishiroTreeData.GetInstance();
				if (null != data && null != data.m_GetNutsList && 0 < data.m_GetNutsList.Count)
				{
					Enqueue(eRequest.GET_NUTS, 0, 0, null);
					break;
				}
			}
			if (null != Singleton<ResidentManager>.Instance)
			{
				Singleton<ResidentManager>.Instance.FadeOut(m_FadeTime);
			}
			// The static login type outlives the scene, so it is reset on the way out.
			SetLoginType(eLoginType.NONE);
			m_Step = eStep.END;
			break;

		case eStep.END:
			if (IsFadeEnd())
			{
				SceneManager.ChangeScene(GlobalDefines.SCENE_INDEX.MAIN_MENU, false);
				// Disabling the component stops Update, so ChangeScene is called only once.
				enabled = false;
			}
			break;
		}

		// Runs after the step switch every frame, so a request queued by a step above can be sent
		// in the same frame.
		UpdateRequest();
	}

	/// <summary>
	/// 画面のフェードが終わったか
	/// </summary>
	private bool IsFadeEnd()
	{
		ResidentManager resident = Singleton<ResidentManager>.Instance;
		return (null == resident || resident.isEffectEnd);
	}

	/// <summary>
	/// UIが操作中か(ダイアログ・演出・入力マスク)
	/// </summary>
	private bool IsUIBusy()
	{
		if (null == m_UIManager)
		{
			return false;
		}
		return (m_UIManager.IsUIAction() || m_UIManager.IsUIMaskEnable());
	}

	/// <summary>
	/// 実とちびしろのタッチ。通信中とUI操作中は受けない。
	/// </summary>
	private void UpdateTouch()
	{
		// Taps are ignored while any tree request is pending or queued, and while the UI is busy.
		if (!Input.GetMouseButtonDown(0) || IsUIBusy() || IsRequesting())
		{
			return;
		}

		Camera cam = Camera.main;
		if (null == cam)
		{
			return;
		}

		RaycastHit hit;
		if (!Physics.Raycast(cam.ScreenPointToRay(Input.mousePosition), out hit) || null == hit.collider)
		{
			return;
		}

		// The fruit is checked first, so a collider under both a StarFruit and a ChibiAI counts as
		// a fruit tap.
		StarFruit fruit = hit.collider.GetComponentInParent<StarFruit>();
		if (null != fruit)
		{
			if (null != m_TreeManager)
			{
				m_TreeManager.TouchFruit(fruit);
			}
			return;
		}

		ChibiAI ai = hit.collider.GetComponentInParent<ChibiAI>();
		if (null != ai && null != m_UIManager)
		{
			m_UIManager.OpenChibishiroStatus(ai);
		}
	}

	/// <summary>
	/// 摘んだ実は、飛び終わって少し待ってからまとめて送る
	/// </summary>
	private void UpdateSendNuts()
	{
		YorishiroTreeData data = YorishiroTreeData.GetInstance();
		if (null == data || null == data.m_GetNutsList || 0 == data.m_GetNutsList.Count || IsRequesting())
		{
			m_NutsTime = 0f;
			return;
		}
		// While fruit is flying, the timer pauses without resetting. For example, with
		// m_SendNutsWait at 2, 1.5 s before a flight plus 0.5 s after it queues GET_NUTS.
		if (null != m_TreeManager && m_TreeManager.IsFruitFlying())
		{
			return;
		}

		m_NutsTime += Time.deltaTime;
		if (m_SendNutsWait <= m_NutsTime)
		{
			m_NutsTime = 0f;
			Enqueue(eRequest.GET_NUTS, 0, 0, null);
		}
	}

	/// <summary>
	/// 収穫の動作と通信が終わったら、手に入れたユニットを見せる。新しいユニットは図鑑から見せる。
	/// </summary>
	private void UpdateHarvest()
	{
		switch (m_HarvestStep)
		{
		case eHarvestStep.WAIT:
			{
				if (!m_HarvestRequested)
				{
					break;
				}
				if (!m_HarvestSuccess)
				{
					// 受け付けられなかったら元に戻す
					ChibishiroManager.CancelHarvest(m_HarvestAI);
					m_HarvestStep = eHarvestStep.NONE;
					break;
				}
				// On success, the scene also waits for the AI's harvest animation before showing
				// the result.
				if (null != m_HarvestAI && !m_HarvestAI.IsHarvestEnd())
				{
					break;
				}

				YorishiroTreeData data = YorishiroTreeData.GetInstance();
				// A nonzero server result replaces the unit passed to RequestHarvest when its
				// master record exists. m_HarvestNew was computed from the original unit.
				if (null != data && 0 != data.m_ConvertResultUnitID)
				{
					UnitMaster result = ClientData.GetUnitMasterRecord((int)data.m_ConvertResultUnitID);
					if (null != result)
					{
						m_HarvestUnit = result;
					}
				}
				if (null == m_HarvestUnit)
				{
					m_HarvestStep = eHarvestStep.NONE;
					break;
				}

				// A new unit goes through the screen mask first; WHITE_OUT opens the library
				// detail once the mask has finished.
				if (m_HarvestNew && null != m_LibraryDetailDialog && null != m_UIManager)
				{
					m_UIManager.PlayScreenMask_Out(true);
					m_HarvestStep = eHarvestStep.WHITE_OUT;
				}
				else
				{
					if (null != m_HarvestDialog)
					{
						m_HarvestDialog.DialogOpen(m_HarvestUnit);
					}
					m_HarvestStep = eHarvestStep.NONE;
				}
			}
			break;

		case eHarvestStep.WHITE_OUT:
			// m_UIManager and m_LibraryDetailDialog were both checked before WAIT moved to
			// WHITE_OUT.
			if (m_UIManager.IsPlayScreenMask())
			{
				break;
			}
			{
				UnitData unit = new UnitData();
				unit.SetLevelData(0, 1);
				unit.master = m_HarvestUnit;
				m_LibraryDetailDialog.DialogOpenNewUnit(unit);
			}
			m_HarvestStep = eHarvestStep.NONE;
			break;
		}
	}

	private void Enqueue(eRequest type, ulong instanceID, uint id, Spirits spirits)
	{
		// 同じ摘んだ実を二度送らない
		if (eRequest.GET_NUTS == type)
		{
			// Only GET_NUTS is deduplicated, against both the running and the queued requests.
			// Other types may be queued more than once.
			if (null != m_Running && eRequest.GET_NUTS == m_Running.type)
			{
				return;
			}
			foreach (Request queued in m_Requests)
			{
				if (eRequest.GET_NUTS == queued.type)
				{
					return;
				}
			}
		}

		Request request = new Request();
		request.type = type;
		request.instance_id = instanceID;
		request.id = id;
		request.spirits = spirits;
		m_Requests.Enqueue(request);
	}

	/// <summary>
	/// 木への通信を1つずつ送る。送る直前に YorishiroTreeData の送信用の値を入れる。
	/// </summary>
	private void UpdateRequest()
	{
		if (eStep.LOGIN == m_Step || eStep.LOGIN_WAIT == m_Step)
		{
			return;
		}

		if (null != m_Running)
		{
			if (!ComManager.IsEnd())
			{
				return;
			}
			// Success means that m_LastError is OK at the moment ComManager reports the end.
			OnRequestEnd(m_Running, CommunicationRTD.PROC_CODE.OK == ComManager.m_LastError);
			m_Running = null;
		}

		// Also waits for ComManager.IsEnd, so a send never starts while another communication is
		// still running.
		if (0 == m_Requests.Count || !ComManager.IsEnd())
		{
			return;
		}

		YorishiroTreeData data = YorishiroTreeData.GetInstance();
		ComManager com = Singleton<ComManager>.Instance;
		// If the data or ComManager is missing, the request stays queued and is tried again next
		// frame.
		if (null == data || null == com)
		{
			return;
		}

		Request request = m_Requests.Dequeue();
		switch (request.type)
		{
		case eRequest.ADD_SPIRITS:
			data.m_AddSpiritsIDRequest = request.id;
			StartCoroutine(com.AddSpirits());
			break;
		case eRequest.CONVERT_SPIRITS:
			data.m_ConvertRequestUnitID = request.id;
			data.m_ConvertRequestSpirits = request.spirits;
			data.m_ConvertResultUnitID = 0;
			StartCoroutine(com.ConvertSpirits());
			break;
		case eRequest.GET_NUTS:
			StartCoroutine(com.GetNuts());
			break;
		case eRequest.LEVELUP_TREE:
			StartCoroutine(com.LevelupTree());
			break;
		case eRequest.SPIRITS_COMMAND:
			data.m_CommandSpiritsInsntanceID = request.instance_id;
			data.m_CommandID = request.id;
			StartCoroutine(com.SpiritsCommand());
			break;
		case eRequest.SPIRITS_DEAD:
			data.m_DeadSpiritsInsntanceID = request.instance_id;
			StartCoroutine(com.SpiritsDead());
			break;
		}
		// m_Running is set only after the coroutine has started, and the next frame's
		// UpdateRequest polls it.
		m_Running = request;
	}

	private void OnRequestEnd(Request request, bool success)
	{
		switch (request.type)
		{
		// Only the level-up and harvest requests report back. The level-up flag ignores success,
		// while the harvest keeps the success flag for UpdateHarvest.
		case eRequest.LEVELUP_TREE:
			m_LevelupEnd = true;
			break;
		case eRequest.CONVERT_SPIRITS:
			m_HarvestRequested = true;
			m_HarvestSuccess = success;
			break;
		}
	}
}
