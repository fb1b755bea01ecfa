/*
 * Drives the field scene's day cycle from the real clock. Each frame the real time of day is
 * compressed into a game time of day (one game day per ONE_DAY_HOUR real hours), and that game
 * time picks one of three timetables and an hourly film colour. A three-state machine in Update
 * swaps the per-timetable Animators only after the outgoing one reaches its End state, then
 * re-points the tree shadow Animator and spins the sky background. A static instance lets other
 * code read the timetable and game time or restart the animations. Start must run before Update
 * and Reset because it fills the animator and film-material fields.
 */
using System;
using UnityEngine;

public class YTFieldManager : MonoBehaviour
{
	/// <summary>
	/// 時間帯
	/// </summary>
	public enum eTimetable
	{
		MORNING,
		EVENING,
		NIGHT,

		MAX
	};

	/// <summary>
	/// アニメーションステート
	/// </summary>
	private enum eAnimState
	{
		LOOP,			//ループ
		LOAD_WAIT,		//読み込み待ち
		CHANGE,			//交代

		MAX
	};

	/// <summary>
	/// Compared with m_Timetable in the LOOP state, where any difference starts an animator swap.
	/// </summary>
	private eTimetable m_TimetablePrev;			//時間帯:前回
	private eTimetable m_Timetable = eTimetable.MORNING;			//時間帯
	private DateTime m_GameTime;					//ゲーム内時間
	private DateTime m_RealTime;					//現実の時間
	private eAnimState m_AnimState;					//アニメーションステート
	private Animator m_CurrentAnim = null;			//現在再生中のアニメーター
	/// <summary>
	/// Set only between LOOP detecting a change and the swap in CHANGE, and null otherwise.
	/// </summary>
	private Animator m_NextAnim = null;				//次に再生させたいアニメーター
	private Animator m_CurrentShadowAnim;			//現在再生中のアニメーター:影
	/// <summary>
	/// True while m_SkyBG_Animation plays the transition spin. Update snaps the background to its
	/// final angle once the spin stops.
	/// </summary>
	private bool m_PlayingRotateAnim;				//SkyBG用アニメーション再生中
	private Material m_FilmMaterial;				//膜用マテリアル
	/// <summary>
	/// Holds the last applied minute/60 ratio. Start sets it to -2, which no real ratio (0 to
	/// 59/60) equals, so the first UpdateFilm always writes a colour.
	/// </summary>
	private float m_FilmColorRatio;					//膜用色補間率
	
	//時間帯ごとの開始時間
	private readonly float[] TIMETABLE_START_MIN = new float[]
	{
		0f,
		8 * 60f,
		16 * 60f,
	};

	//時間帯ごとの背景回転角度
	private readonly float[] TIMETABLE_BG_ANGLE = new float[]
	{
		0,
		120,
		240,
	};

	//膜色補間用テーブル時
	private readonly Color[] COLOR_TABLE = new Color[]
	{
		//00:00
		new Color(40 / 255f, 100 / 255f, 185 / 255f, 0.353f),
		//01:00
		new Color(85 / 255f, 150 / 255f, 190 / 255f, 0.294f),
		//02:00
		new Color(125 / 255f, 175 / 255f, 205 / 255f, 0.098f),
		//03:00
		new Color(150 / 255f, 200 / 255f, 220 / 255f, 0.02f),
		//04:00
		new Color(185 / 255f, 230 / 255f, 190 / 255f, 0.039f),
		//05:00
		new Color(220 / 255f, 240 / 255f, 155 / 255f, 0.176f),
		//06:00
		new Color(245 / 255f, 255 / 255f, 140 / 255f, 0.314f),
		//07:00
		new Color(255 / 255f, 255 / 255f, 80 / 255f, 0.373f),
		//08:00
		new Color(230 / 255f, 215 / 255f, 30 / 255f, 0.412f),
		//09:00
		new Color(235 / 255f, 225 / 255f, 20 / 255f, 0.431f),
		//10:00
		new Color(245 / 255f, 190 / 255f, 20 / 255f, 0.451f),
		//11:00
		new Color(250 / 255f, 115 / 255f, 35 / 255f, 0.471f),
		//12:00
		new Color(255 / 255f, 85 / 255f, 70 / 255f, 0.49f),
		//13:00
		new Color(255 / 255f, 90 / 255f, 90 / 255f, 0.49f),
		//14:00
		new Color(220 / 255f, 60 / 255f, 140 / 255f, 0.451f),
		//15:00
		new Color(170 / 255f, 45 / 255f, 160 / 255f, 0.451f),
		//16:00
		new Color(150 / 255f, 50 / 255f, 130 / 255f, 0.451f),
		//17:00
		new Color(135 / 255f, 40 / 255f, 150 / 255f, 0.451f),
		//18:00
		new Color(90 / 255f, 30 / 255f, 160 / 255f, 0.431f),
		//19:00
		new Color(60 / 255f, 30 / 255f, 175 / 255f, 0.412f),
		//20:00
		new Color(40 / 255f, 30 / 255f, 180 / 255f, 0.412f),
		//21:00
		new Color(35 / 255f, 40 / 255f, 175 / 255f, 0.392f),
		//22:00
		new Color(40 / 255f, 60 / 255f, 150 / 255f, 0.373f),
		//23:00
		new Color(45 / 255f, 75 / 255f, 145 / 255f, 0.353f),
	};

	//論理と実時間の比率
	private static float ONE_DAY_HOUR = 1.0F;	// 何時間で1日(現実時間から考えて基準を作ってください)
	/// <summary>
	/// Initialised once when the type loads, after ONE_DAY_HOUR, because static initialisers run in
	/// textual order. With the default 1.0, one game day lasts 60 real minutes, so a game hour
	/// takes 2.5 real minutes and a game minute 2.5 real seconds.
	/// </summary>
	private static float ONE_DAY_MINUTE = ONE_DAY_HOUR * 60.0F;	// 何分で1日

	//固定値
	private readonly int DAY_MILLISECOND = 86400000;			//1日のミリ秒

	//Animators
	private readonly string ANIMATOR_START = "start";
	private readonly string ANIMATOR_LOOPEND = "loop_end";
	/// <summary>
	/// Start, Reset and PlayStart set this bool on first display. A swap in CHANGE sets start
	/// instead.
	/// </summary>
	private readonly string ANIMATOR_SHORT_CUT = "short_cut";
	/// <summary>
	/// Name of the layer-0 state that CHANGE waits for before it swaps animators.
	/// </summary>
	private readonly string ANIMATOR_STATE_END = "End";

	/// <summary>
	/// First instance registered by Awake. GetTimetable, GetGameTime, PlayStart and
	/// UpdateTreeShadowAnim check it for null and fall back to a default or return early.
	/// </summary>
	private static YTFieldManager m_Instance = null;

	/// <summary>
	/// 現在のコンポーネントが割り当てられるよりも前に、実行時に後続のフレームが更新される
	/// </summary>
	private void Awake()
	{
		// Keeps the first instance; a later one stays alive but can't be reached through the
		// static methods.
		if (null == m_Instance)
		{
			m_Instance = this;
		}
	}

	/// <summary>
	/// フレームが更新される前に呼び出されるスクリプト実行開始時
	/// </summary>
	private void Start()
	{
		m_AnimState = eAnimState.LOOP;
		// Reading the time first and then copying it into m_TimetablePrev means the LOOP state
		// sees no change, so the opening timetable is shown directly rather than through a swap.
		UpdateTime();
		m_TimetablePrev = m_Timetable;

		//背景は静止状態にしといてちょんちょん
		if (null != m_SkyBG_Rotate)
		{
			// Places the sky background at the fixed angle of the current timetable. For example,
			// EVENING turns it -120 degrees about Z.
			float angle = TIMETABLE_BG_ANGLE[(int)m_Timetable];
			m_SkyBG_Rotate.transform.localRotation = Quaternion.AngleAxis(-angle, Vector3.forward);
		}

		m_PlayingRotateAnim = false;
		// Indexes m_TimetableAnimator by timetable, so the array needs one entry each for MORNING,
		// EVENING and NIGHT, in that order. Only this entry is activated here.
		m_CurrentAnim = m_TimetableAnimator[(int)m_Timetable];
		m_CurrentAnim.gameObject.SetActive(true);
		m_CurrentAnim.SetBool(ANIMATOR_SHORT_CUT, true);
		m_NextAnim = null;

		//膜の初期化
		m_FilmColorRatio = -2f;
		m_FilmMaterial = null;
		if (null != m_FilmRenderer)
		{
			// Clones the renderer's shared material and assigns the clone, so UpdateFilm's colour
			// changes touch only this renderer and not the shared asset. OnDestroy destroys the
			// clone.
			m_FilmMaterial = new Material(m_FilmRenderer.sharedMaterial);
			m_FilmRenderer.material = m_FilmMaterial;
		}
	}

	/// <summary>
	/// インスタンスが破壊される前に破壊した場合に実行開始時
	/// </summary>
	private void OnDestroy()
	{
		if (null != m_FilmMaterial)
		{
			Destroy(m_FilmMaterial);
			m_FilmMaterial = null;
		}

		// Clears the shared instance, after which GetTimetable returns MORNING and GetGameTime
		// returns midnight.
		m_Instance = null;
	}

	/// <summary>
	/// 関数は、シーン内の各フレームを更新するときに呼び出される
	/// </summary>
	private void Update()
	{
		//時刻更新
		UpdateTime();

		//膜更新
		UpdateFilm();

		//背景アニメーション演出再生用
		if (null != m_SkyBG_Rotate && m_PlayingRotateAnim)
		{
			//回転用アニメーション再生終了
			if (false == m_SkyBG_Animation.isPlaying)
			{
				// Runs once the spin started in CHANGE has stopped. The background snaps to the
				// current timetable's angle, and the clip is played, sampled and stopped within
				// this frame before the flag clears.
				float angle = TIMETABLE_BG_ANGLE[(int)m_Timetable];
				m_SkyBG_Rotate.transform.localRotation = Quaternion.AngleAxis(-angle, Vector3.forward);
				m_SkyBG_Animation.Play();
				m_SkyBG_Animation.Sample();//ほぼ一瞬の演出なのでその場で最後まで行く
				m_SkyBG_Animation.Stop();
				m_PlayingRotateAnim = false;
			}
		}

		//切り替え演出
		switch (m_AnimState)
		{
		// LOOP waits for UpdateTime to report a new timetable. LOAD_WAIT asks the current and
		// shadow animators to finish their loop. CHANGE polls until the current animator reaches
		// End. Each state advances at most one step per frame.
		case eAnimState.LOOP:		//ループ再生中

			if (m_TimetablePrev != m_Timetable)
			{
				//時間帯が前回と異なる場合、再生被り開始
				m_NextAnim = m_TimetableAnimator[(int)m_Timetable];
				m_AnimState = eAnimState.LOAD_WAIT;
			}
			break;

		case eAnimState.LOAD_WAIT:	//次アニメーションの読み込み完了待ち

			// LOOP has already set m_NextAnim, so this check passes on the next frame. The shadow
			// animator also gets loop_end, although its controller is only replaced after the
			// swap.
			if (null != m_NextAnim)
			{
				//ループの最後まで再生したいので
				m_CurrentAnim.SetBool(ANIMATOR_LOOPEND, true);
				m_TimetableShadowAnimator.SetBool(ANIMATOR_LOOPEND, true);
				m_AnimState = eAnimState.CHANGE;
			}
			break;

		case eAnimState.CHANGE:		//交代中

			//現在のAnimator状態取得
			AnimatorStateInfo animState = m_CurrentAnim.GetCurrentAnimatorStateInfo(0);

			//最後まで見終わったので次のアニメーションを再生させたい
			if (animState.IsName(ANIMATOR_STATE_END))
			{
				//交替
				m_CurrentAnim.gameObject.SetActive(false);
				// The new animator is activated only after the old one reaches End, so the two
				// never play together.
				m_NextAnim.gameObject.SetActive(true);
				m_NextAnim.SetBool(ANIMATOR_START, true);

				//アニメーションに使用してるオブジェクトを切り替え
				m_CurrentAnim = m_NextAnim;
				m_NextAnim = null;

				//ループステートへ
				m_AnimState = eAnimState.LOOP;

				// 影アニメーション切り替え
				this._UpdateTreeShadowAnim(false);

				//背景アニメーション演出再生
				if (null != m_SkyBG_Rotate && null != m_SkyBG_Animation)
				{
					// The spin starts from the previous timetable's angle. m_PlayingRotateAnim
					// records whether Play started a clip, and only then does the block above snap
					// to the new angle.
					float angle = TIMETABLE_BG_ANGLE[(int)m_TimetablePrev];
					m_SkyBG_Rotate.transform.localRotation = Quaternion.AngleAxis(-angle, Vector3.forward);
					m_PlayingRotateAnim = m_SkyBG_Animation.Play();
				}

				//前の時間帯記録を更新
				m_TimetablePrev = m_Timetable;
			}
			break;
		}
	}

	/// <summary>
	/// 時間更新
	/// </summary>
	private void UpdateTime()
	{
		//ゲーム時間
		m_RealTime = ClientData.GetNowTime();

		//時間帯判定
		m_GameTime = ConvertGameTime(ref m_RealTime);
		// Picks the timetable by scanning TIMETABLE_START_MIN (0, 480 and 960 game minutes) from
		// the last entry back to the first, taking the first start at or before the current
		// minute. For example, 1000 gives NIGHT, 500 gives EVENING and 100 gives MORNING. The
		// first start is 0 and the minute is never negative, so the loop always finds a match.
		int minute = GetMinute(ref m_GameTime);
		eTimetable timetable = eTimetable.NIGHT;

		// The count 3 matches the three timetable entries, so checkTable runs 2, 1, 0.
		for (int i = 0; i < 3; i++)
		{
			int checkTable = 3 - 1 - i;
			if (TIMETABLE_START_MIN[checkTable] <= minute)
			{
				timetable = (eTimetable)checkTable;
				break;
			}
		}

		// On a change both fields move together, and the LOOP state in Update detects exactly this
		// difference.
		if (timetable != m_Timetable)
		{
			m_TimetablePrev = m_Timetable;
			m_Timetable = timetable;
		}
	}

	/// <summary>
	/// 膜演出の更新
	/// </summary>
	private void UpdateFilm()
	{
		//膜用マテリアルが無い
		if (null == m_FilmMaterial)
		{
			return;
		}

		//時間より画像変更量が変わらない
		float colorRatio = (float)m_GameTime.Minute / 60f;
		// The ratio changes only once per game minute, so most frames return here without touching
		// the material.
		if (colorRatio == m_FilmColorRatio)
		{
			return;
		}

		//補間
		int before_hour = m_GameTime.Hour;
		// Example: at game 14:30 the ratio is 0.5, so the film colour sits halfway between the
		// 14:00 and 15:00 entries of COLOR_TABLE. During 23:xx the next hour wraps to entry 0.
		int next_hour = before_hour + 1;
		if (24 <= next_hour)
		{
			next_hour = 0;
		}
		Color before_color = COLOR_TABLE[before_hour];
		Color next_color = COLOR_TABLE[next_hour];
		Color current_color = Color.Lerp(before_color, next_color, colorRatio);
		m_FilmMaterial.color = current_color;

		m_FilmColorRatio = colorRatio;
	}

	/// <summary>
	/// 現実時間からゲーム時間に変換（あっー！）
	/// </summary>
	/// <param name="realTime"></param>
	/// <returns></returns>
	private DateTime ConvertGameTime(ref DateTime realTime)
	{
		// Takes the real time of day in milliseconds, keeps only its position within the current
		// ONE_DAY_MINUTE window, and stretches that fraction over 24 game hours. Example with the
		// default 60-minute day: real 13:30:00 is 48,600,000 ms; modulo 3,600,000 leaves
		// 1,800,000, a fraction of 0.5, so the game time is 12:00:00.000. The date is fixed at
		// 2000-01-01, and the real date is ignored.
		int h = 60 * 60 * 1000;
		int m = 60 * 1000;
		int s = 1000;
		int now_ms = GetMilliSecond(ref realTime);
		float remain_per_day = (now_ms % (ONE_DAY_MINUTE * m)) / (ONE_DAY_MINUTE * m);
		float hour = remain_per_day * 24f;
		float ms = hour * h;
		int return_hour = Mathf.FloorToInt(ms / h);
		int return_minute = Mathf.FloorToInt((int)(Mathf.FloorToInt(ms % h) / m));
		int return_second = Mathf.FloorToInt((int)(Mathf.FloorToInt(ms % m) / s));
		int return_millisecond = Mathf.FloorToInt(ms % s);

		return new DateTime(2000, 1, 1, return_hour, return_minute, return_second, return_millisecond);
	}

	/// <summary>
	/// Milliseconds since midnight of the given time, ignoring the date. The maximum is 86,399,999,
	/// which fits in an int.
	/// </summary>
	private int GetMilliSecond(ref DateTime time)
	{
		int h = 60 * 60 * 1000;
		int m = 60 * 1000;
		int s = 1000;

		return time.Hour * h + time.Minute * m + time.Second * s + time.Millisecond;
	}

	/// <summary>
	/// Minutes since midnight, from 0 to 1439, used for the timetable lookup.
	/// </summary>
	private int GetMinute(ref DateTime time)
	{
		int minute = 60;

		return time.Hour * minute + time.Minute;
	}

	/// <summary>
	/// デバック用時間表示じゃない
	/// </summary>
	/// <param name="ms"></param>
	/// <returns></returns>
	private string PrintTime(int ms)
	{
		// Splits a millisecond count with integer division and remainders. For example, 48,600,000
		// prints as 13:30:00:000.
		int h = 60 * 60 * 1000;
		int m = 60 * 1000;
		int s = 1000;

		int hour = Mathf.FloorToInt(ms / h);
		int minute = Mathf.FloorToInt(Mathf.FloorToInt(ms % h)/ m);
		int second = Mathf.FloorToInt(Mathf.FloorToInt(ms % m)/ s);
		int milisecond = Mathf.FloorToInt(ms % s);

		return string.Format("{0:00}:{1:00}:{2:00}:{3:000}", hour, minute, second, milisecond);
	}


	/// <summary>
	/// デバック用時間表示じゃない
	/// </summary>
	private string PrintTime(ref DateTime time)
	{
		return string.Format("{0:00}:{1:00}:{2:00}:{3:000}", time.Hour, time.Minute, time.Second, time.Millisecond);
	}

	/// <summary>
	/// Spreads one full turn about Z over a day of game milliseconds and adds a 270-degree offset.
	/// For example, 21,600,000 ms (06:00) gives 90 + 270 = 360, which wraps to 0, and midnight
	/// gives 270.
	/// </summary>
	private Quaternion GetSkyBGRotate(int gameMilliSecond)
	{
		//渡されたゲーム内時間から角度を算出
		float offset = 270f;
		float degStart = 0f;
		float degEnd = 360f;
		float progress = (float)gameMilliSecond / (float)DAY_MILLISECOND;

		float angle = Mathf.Lerp(degStart, degEnd, progress);
		angle = (angle + offset) % 360f;

		return Quaternion.AngleAxis(-angle, Vector3.forward);
	}

	//-----------------------------------------------------------------
	// 施設アニメーション関連
	//-----------------------------------------------------------------

	/// <summary>
	/// 時間背景部分
	/// </summary>
	[SerializeField]
	private Transform m_SkyBG_Rotate;			//回転用背景オブジェクト
	[SerializeField]
	private Animation m_SkyBG_Animation;		//回転用背景アニメーション

	/// <summary>
	/// 背景演出
	/// </summary>
	[SerializeField]
	private Transform m_SkyControllerRoot;
	/// <summary>
	/// Indexed by eTimetable; Start and the LOOP state read entries 0 to 2.
	/// </summary>
	[SerializeField]
	private Animator[] m_TimetableAnimator;

	/// <summary>
	/// 影アニメーター
	/// </summary>
	[SerializeField]
	private Animator m_TimetableShadowAnimator;
	/// <summary>
	/// Laid out in groups of eTimetable.MAX (three) per shadow level, which _UpdateTreeShadowAnim
	/// indexes as level * 3 + timetable.
	/// </summary>
	[SerializeField]
	private RuntimeAnimatorController[] m_ShadowController;	//AnimatorController.RuntimeAnimatorController

	/// <summary>
	/// 木の揺れ
	/// </summary>
	[SerializeField]
	private Animation m_TreeAnim;

	/// <summary>
	/// 雲
	/// </summary>
	[SerializeField]
	private Animation m_CloudAnim;

	/// <summary>
	/// 木
	/// </summary>
	[SerializeField]
	private TreeManager m_TreeManager;

	/// <summary>
	/// 膜
	/// </summary>
	[SerializeField]
	private MeshRenderer m_FilmRenderer;

	//-----------------------------------------------------------------
	// Public
	//-----------------------------------------------------------------
	/// <summary>
	/// 現在時間帯を取得
	/// </summary>
	/// <returns>現在時間帯</returns>
	public static eTimetable GetTimetable()
	{
		eTimetable timetable = eTimetable.MORNING;
		if (null != m_Instance)
		{
			timetable = m_Instance.m_Timetable;
		}

		return timetable;
	}

	/// <summary>
	/// ゲーム内時間取得（受け渡し用）
	/// </summary>
	public string GetGameTimeString()
	{
		// Formats only hour and minute, for example 12:00; seconds are dropped.
		return string.Format("{0:00}:{1:00}", m_GameTime.Hour, m_GameTime.Minute);
	}

	/// <summary>
	/// ゲーム内時間取得
	/// </summary>
	public static DateTime GetGameTime()
	{
		if (null != m_Instance)
		{
			return m_Instance.m_GameTime;
		}
		else
		{
			return new DateTime(2000, 1, 1, 0, 0, 0);
		}
	}

	/// <summary>
	/// 止まってるアニメーションを再始動
	/// </summary>
	public static void PlayStart()
	{
		if (null == m_Instance)
		{
			return;
		}

		//木
		if (null != m_Instance.m_TreeAnim)
		{
			// Plays the tree clip tree_in and the cloud Animation's default clip, then reapplies
			// the shadow controller in short_cut mode.
			m_Instance.m_TreeAnim.Play("tree_in");
		}
		
		//雲
		if (null != m_Instance.m_CloudAnim)
		{
			m_Instance.m_CloudAnim.Play();
		}

		// 影アニメーション切り替え
		m_Instance._UpdateTreeShadowAnim(true);
	}

	/// <summary>
	/// 影アニメーション更新初回用
	/// 他から介入可能にする
	/// </summary>
	public static void UpdateTreeShadowAnim()
	{
		if (null == m_Instance)
		{
			return;
		}

		m_Instance._UpdateTreeShadowAnim(true);
	}

	/// <summary>
	/// リセット
	/// </summary>
	public static void Reset()
	{
		// Hides the current animator and then re-runs Start. Start reads the clock again, shows
		// the animator for the present timetable with short_cut, returns the state machine to LOOP
		// and clones the film material again.
		if (null != m_Instance.m_CurrentAnim)
		{
			m_Instance.m_CurrentAnim.gameObject.SetActive(false);
		}

		m_Instance.Start();
		m_Instance._UpdateTreeShadowAnim(true);
	}

	private void _UpdateTreeShadowAnim(bool shortcut = false)
	{
		if (null == m_TreeManager)
		{
			return;
		}
		if (this.m_ShadowController == null)
		{
			return;
		}

		// Example: shadow level 2 in EVENING (1) picks controller 2 * 3 + 1 = 7. An index outside
		// the array returns without touching the shadow animator.
		int tree_lv = this.m_TreeManager.GetTreeShadowLevel();
		int anim_index = tree_lv * (int)(YTFieldManager.eTimetable.MAX) + (int)m_Timetable;

		if (anim_index < 0 || this.m_ShadowController.Length <= anim_index)
		{
			// 生成エラー
			return;
		}

		this.m_TimetableShadowAnimator.runtimeAnimatorController = this.m_ShadowController[anim_index];
		string anim_name = shortcut ? this.ANIMATOR_SHORT_CUT : this.ANIMATOR_START;
		this.m_TimetableShadowAnimator.SetBool(anim_name, true);
	}
}
