/*
 * Drives one tappable fruit on a tree through its lifecycle: it appears at a slot the TreeManager
 * assigns, waits to be touched, then flies along a curve and removes itself. Callers must call
 * Init before Popup, because Init caches the collider, animator, data and curve settings that
 * later calls use. Popup plays the entry animation, and Update enables the collider only once that
 * animation has finished. OnTouch sets up a quadratic Bezier path, and Update moves the fruit
 * along it each frame. At the end of the flight Update reports the fruit back to the manager. An
 * independent alpha fade runs alongside, driven by StartFade.
 */
using UnityEngine;
using MasterDataRTD;

public class StarFruit : MonoBehaviour
{
    /// <summary>
    /// Names of clips on the legacy Animation component: the touch clip is played by OnTouch, the
    /// entry clip by Popup and the rejection clip when a touch is refused.
    /// </summary>
    private readonly string ANIMATION_TOUCH = "StarFruit_get";

    private readonly string ANIMATION_IN = "StarFruit_in";
    private readonly string ANIMATION_REJECTION = "StarFruit_rejection";

    public enum eType
    {
        RED,
        YELLOW,
        BLUE,
        PURPLE,
        GRAY,
        MAX
    }

    // ステート
    private enum eState
    {
        /// <summary>
        /// The state only moves forward: NONE until Popup, POPUP while the entry clip plays, WAIT
        /// while it can be touched, FADEOUT during the flight, and END once the manager has been
        /// told.
        /// </summary>
        NONE,
        POPUP,
        WAIT,
        FADEOUT,
        END
    }

    // 状態.
    private eState m_State;
    // 時間
    private float m_Time;
    // 時間加算上限
    private float m_TimeLimit;

    /// <summary>
    /// StartFade uses these as the fade duration, so either direction takes 0.5 seconds from one
    /// alpha extreme to the other.
    /// </summary>
    private readonly float TIME_FADE_IN = 0.5f;     //!< フェードインの時間.
    private readonly float TIME_FADE_OUT = 0.5f;    //!< フェードアウトの時間.

    /// <summary>
    /// Popup uses this slot when the manager returns no position for the fruit.
    /// </summary>
    private readonly Vector3 DEFAULT_POS = new Vector3(50.0f, 60.0f, 0.0f);

    /// <summary>
    /// The counter is shared by every instance and starts at 10, so each fruit that wakes gets the
    /// next number (10, 11, 12…) as its ID.
    /// </summary>
    static private ulong UniqueID = 10;

    // 占有領域.
    private Vector2     m_SpriteSize = Vector2.zero;
    // ユニークID.
    private ulong ID;
    // 衝突判定.
    private Collider m_Collision = null;

    // 位置.
    public TreeManager.FruitPosition m_FruitPosition = null;

    // アニメーター.
    private TreeManager m_TreeManager = null;
    private StarFruitAnimator   m_Animator = null;
    private Animation   m_Anim = null;

    // 木の実マスターデータ.
    private SpiritsNutsMaster m_NutsMaster = null;
    // 木の実データ.
    private SpiritsPutNuts m_NutsData = null;

    // αフェードフラグ.
    private bool m_IsFade = false;
    // α開始値.
    private float m_FadeAlphaStart = 1.0f;
    // α終了値.
    private float m_FadeAlphaEnd = 1.0f;
    // フェード時間.
    private float m_FadeTime = 0.0f;
    // フェード終了時間.
    private float m_FadeTimeEnd = 0.0f;

    // ベジェ曲線補正.
    private float BEZIER_OFFSET_Y;
    /// <summary>
    /// Copied from the manager in Init, then read by OnTouch to build the control point and the
    /// flight length.
    /// </summary>
    private float BEZIER_RATIO_X;
    private float BEZIER_LIMIT_Y;
    private float BEZIER_TIME;
    /// <summary>
    /// Set by OnTouch and read each frame in the FADEOUT state to place the fruit along the curve.
    /// </summary>
    private Vector3 m_PosStart = Vector3.zero;
    private Vector3 m_PosEnd = Vector3.zero;
    private Vector3 m_CtrlPoint = Vector3.zero;

    private void Awake()
    {
        ID = UniqueID;

        ++UniqueID;
    }

    // 更新.
    private void Update()
    {
        // フェード中であれば更新.
        if(m_IsFade == true)
        {
            // The fade runs before the NONE check, so StartFade works even before Popup has been
            // called.
            UpdateFade();
        }

        if(m_State == eState.NONE)
        {
            return;
        }

        switch(m_State)
        {
            // 表示中
            case eState.POPUP:
            {
                // A missing Animation component counts as a finished clip, so the fruit becomes
                // touchable on the next frame.
                if(null == m_Anim || m_Anim.isPlaying == false)
                {
                    m_State = eState.WAIT;

                    // Enabling the collider here and not in Popup stops touches from landing while
                    // the entry clip plays.
                    m_Collision.enabled = true;
                }

                break;
            }
            // 待機中
            case eState.WAIT:
            {

                break;
            }
            // フェードアウト.
            case eState.FADEOUT:
            {
                // Time is clamped at the limit, so the final frame places the fruit exactly on the
                // end point with ratio 1.
                m_Time += Time.deltaTime;
                if(m_TimeLimit <= m_Time)
                {
                    m_Time = m_TimeLimit;

                    m_State = eState.END;

                    // Add the count, release the slot, then delete the fruit. The manager is told
                    // only when master data exists; otherwise the fruit simply stays in END.
                    if(m_NutsMaster != null) {
                        m_TreeManager.AddFruitCount(m_NutsMaster.nuts_id, m_NutsData);

                        m_TreeManager.ReleasePosition(ID, GetNutsPosID());
                        
                        m_TreeManager.DeleteFruit(this);
                    }
                }

                transform.localPosition = BezPoint(m_PosStart, m_PosEnd, m_CtrlPoint, m_Time / m_TimeLimit);
                break;
            }
            // 終了
            case eState.END:
            {                

                break;
            }
        }
    }

    // フェード更新.
    private void UpdateFade()
    {
        // Interpolates alpha linearly over the elapsed fade time. When the time reaches the end,
        // the ratio is pinned at 1 and fading stops.
        if(m_IsFade == false || null == m_Animator){

            return;
        }

        m_FadeTime += Time.deltaTime;

        // Example: a fade-out after 0.25 s gives r = 0.25 / 0.5 = 0.5, so the alpha is 0.5.
        float r = m_FadeTime / m_FadeTimeEnd;
        float alpha = m_FadeAlphaStart;
        if(m_FadeTimeEnd <= m_FadeTime){

            r = 1.0f;
            m_IsFade = false;
        }

        alpha = Mathf.Lerp(m_FadeAlphaStart, m_FadeAlphaEnd, r);

        // 透明度設定.
        m_Animator.SetupAlpha(alpha);
    }

    // ベジェ曲線算出.
    Vector3 BezPoint(Vector3 start, Vector3 end, Vector3 ctrl, float ratio)
    {
        // Quadratic Bezier over x and y: (1−t)²·start + 2t(1−t)·ctrl + t²·end. At t = 0.5 this
        // gives 0.25·start + 0.5·ctrl + 0.25·end.
        Vector3 result = Vector3.zero;

        float pow = (1 - ratio) * (1 - ratio);
        result.x += pow * start.x;
        result.y += pow * start.y;

        pow = 2 * ratio * (1 - ratio);
        result.x += pow * ctrl.x;
        result.y += pow * ctrl.y;

        pow = ratio * ratio;
        result.x += pow * end.x;
        result.y += pow * end.y;

        // Depth is not interpolated, so the fruit keeps the pushed-forward z of the start point
        // during the whole flight.
        result.z = start.z;

        return result;
    }
    // 初期化.
    public void Init(TreeManager manager, SpiritsNutsMaster nutsMaster, SpiritsPutNuts nutsData, bool isLeader=false)
    {
        // Resets all per-flight and fade state, so a reused object starts again from NONE with its
        // collider off.
        m_State = eState.NONE;
        m_Time = 0.0f;
        m_TimeLimit = 0.0f;
        m_PosStart = Vector3.zero;
        m_PosEnd = Vector3.zero;

        m_Collision = GetComponent<Collider>();
        m_Collision.enabled = false;

        m_NutsMaster = nutsMaster;
        m_NutsData = nutsData;

        m_TreeManager = manager;

        m_Animator = gameObject.GetComponent<StarFruitAnimator>();

        // Only a leader runs the animator's own Init, which sets up its material and animation
        // table.
        if (isLeader) {
            m_Animator.Init();
        }

        m_Anim = gameObject.GetComponent<Animation>();

        m_IsFade = false;
        m_FadeAlphaStart = 1.0f;
        m_FadeAlphaEnd = 1.0f;
        m_FadeTime = 0.0f;
        m_FadeTimeEnd = 0.0f;

        BEZIER_OFFSET_Y = manager.GetBezierOffsetY();
        BEZIER_RATIO_X = manager.GetBezierRatioX();
        BEZIER_LIMIT_Y = manager.GetBezierLimitY();
        BEZIER_TIME = manager.GetBezierTime();
    }

    /// <summary>
    /// Takes a slot from the manager, keyed by this ID and the stored position id. It then plays
    /// the entry clip and tints the mesh with the master's 0–255 RGB values, scaled to 0–1,
    /// together with the given alpha.
    /// </summary>
    public void Popup(float alpha = 1.0f) {
        Vector3 pos = DEFAULT_POS;

        TreeManager.FruitPosition fp = null;

        fp = m_TreeManager.GetPosition(ID, GetNutsPosID());
        if(fp != null) { 
            pos = fp.pos;

            m_FruitPosition = fp;

            // Writes the assigned slot back into the fruit data, so that GetNutsPosID finds
            // matching ids after this point.
            m_NutsData.pos_id = fp.pos_id;
        }
        else {
            // The fallback slot has id 0, so GetNutsPosID returns 0 unless the data also holds 0.
            m_FruitPosition = new TreeManager.FruitPosition(pos, 0);
        }

        transform.localPosition = pos;
        transform.localScale = Vector3.one;
        transform.localRotation = Quaternion.identity;

        if(null != m_Anim) {
            m_Anim.Play(ANIMATION_IN);
        }

        m_State = eState.POPUP;


        if(null != m_Animator)
        {
            var color = new Color(1.0f, 1.0f, 1.0f, alpha);

			
			if(m_NutsMaster != null) {

                color.r = m_NutsMaster.nuts_r / 255.0f;
                color.g = m_NutsMaster.nuts_g / 255.0f;
                color.b = m_NutsMaster.nuts_b / 255.0f;
            }
			

            m_Animator.SetupColor(color);
        }
    }

    /// <summary>
    /// Gives the data's slot id before Popup has run. After Popup it gives the slot id only when
    /// the data and the slot agree, and returns 0 if they differ.
    /// </summary>
    public uint GetNutsPosID() {
        if(m_NutsData == null && m_FruitPosition == null) {
            return 0;
        }

        if(m_FruitPosition == null && m_NutsData != null) {
            return (uint)m_NutsData.pos_id;
        }

        if(m_FruitPosition.pos_id != (uint)m_NutsData.pos_id) {
            return 0;
        }

        return m_FruitPosition.pos_id;
    }

    /// <summary>
    /// Returns 0 when no master data was given.
    /// </summary>
    public uint GetNutsID() {

        if(m_NutsMaster == null) {
            return 0;
        }

        return m_NutsMaster.nuts_id;
    }
    public ulong GetUniqueID() {
        return ID;
    }

    public void PlayLoopAnim()
    {
        m_Animator.PlayAnimation(ChibishiroDefines.StartFruitAnim);
        m_Animator.OnLoop();
    }

    /// <summary>
    /// Accepts a touch only in WAIT. It builds the flight path, plays the touch clip and sound, and
    /// disables the collider so that a second tap cannot start another flight.
    /// </summary>
    public bool OnTouch() {

        if(m_State != eState.WAIT) {
            return false;
        }

        // When the manager's count for this fruit id is 999, the touch is refused and the
        // rejection clip plays.
        if(m_TreeManager.GetFruitCount(GetNutsID()) == 999) {
            if(null != m_Anim) {
                m_Anim.Play(ANIMATION_REJECTION);
			}
			return false;
		}

        SoundManager.Instance.PlaySE(SoundManager.SEID.SEIDPanelSelect);

        float z = -5.0f;
        //  時間初期化.
        m_Time = 0.0f;
        m_TimeLimit = BEZIER_TIME;
        // Both ends sit 5 units toward the camera, which keeps the flying fruit in front of the
        // others.
        m_PosStart = transform.localPosition + (Vector3.forward * z);
        m_PosEnd = new Vector3(30.0f, 65, z);

        // Example: start x = 80, end x = 30 and a ratio of 0.5 give a control x of 55. The control
        // y is the start y plus the offset, capped at the limit.
        float x = m_PosStart.x + (m_PosEnd.x - m_PosStart.x) * BEZIER_RATIO_X;
        float y = Mathf.Min(BEZIER_LIMIT_Y, m_PosStart.y + BEZIER_OFFSET_Y);
        m_CtrlPoint.x = x;
        m_CtrlPoint.y = y;
        m_CtrlPoint.z = transform.localPosition.z;

        if(null != m_Anim) {
            m_Anim.Play(ANIMATION_TOUCH);
        }

        m_State = eState.FADEOUT;

        // タッチを弾く.
        m_Collision.enabled = false;

        return true;
    }

    /// <summary>
    /// A false argument fades out from 1 to 0; a true argument fades in from 0 to 1. Calling it
    /// again restarts from the start value.
    /// </summary>
    public void StartFade(bool sw)
    {
        m_IsFade = true;
        m_FadeAlphaStart = (sw == false) ? 1.0f : 0.0f;
        m_FadeAlphaEnd = (sw == false) ? 0.0f : 1.0f;
        m_FadeTime = 0.0f;
        m_FadeTimeEnd = (sw == false) ? TIME_FADE_OUT : TIME_FADE_IN;
    }
}
