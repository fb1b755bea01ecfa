/*
 * Detects taps and long presses on colliders under the pointer and records what was hit in static
 * fields that other code reads. PushButton raycasts from the current UI touch, stores the hit
 * object and its parent, and notifies a LongPressButton touch target on the GUI button layer
 * before forwarding the hit to the given object. Update tracks a held mouse button by raycasting
 * every frame; it cancels on a drag past 8 pixels or a change of target. After 0.6 seconds on one
 * object it marks a long press and notifies the LongPressButton long-press target. Both paths
 * write the shared static m_RaycastHit, and the reset methods clear the tracked state.
 */
using UnityEngine;

/// <summary>
/// クリック検出クラス
/// [DC用] Singleton破棄用
/// </summary>
public class InputManager : Singleton<InputManager>
{
    /// <summary>
    /// -1 sets every bit, so by default the raycasts consider every layer.
    /// </summary>
    public LayerMask m_ButtonLayerMask = (LayerMask)(-1);

    /// <summary>
    /// クリックされたボタン情報.
    /// </summary>
    public static RaycastHit	m_RaycastHit = new RaycastHit();
    /// <summary>
    /// Written by PushButton when its raycast hits and cleared by ResetButton; as statics they are
    /// shared by all instances and outlive them.
    /// </summary>
    public static string lastHitObjName;        // ヒットした子オブジェクト名
    public static string lastHitParentObjName;  // ヒットした親オブジェクト名
    public static GameObject lastHitGO;         // ヒットしたゲームオブジェクト
    public static GameObject lastHitParentGO;   // ヒットしたゲームオブジェクトの親

    /// <summary>
    /// 一度タッチしてるので、次のフレーム以降はクリックしてない.
    /// </summary>
    public static bool isClick = false;

    /// <summary>
    /// 押して押しっぱなしに設定（isClickをオフにする）.
    /// </summary>
    public static bool isTouch = false;

    /// <summary>
    /// 長押し判定.
    /// </summary>
    public static bool isLongPress = false;

    /// <summary>
    /// 指タッチしての時間計測.
    /// </summary>
    private static float m_FingerOverTime = 0f;

    /// <summary>
    /// 長押しされたボタン名.
    /// </summary>
    public static string longPressedObjName;
    public static string longPressedObjParentName;
    public static GameObject longPressedGO;
    public static GameObject longPressedParentGO;
    /// <summary>
    /// Written by Update for the long-pressed object and by PushButton for the tapped object, so it
    /// holds whichever was written last.
    /// </summary>
    public static LongPressButton longPressButton;        // 長押しタイプ設定

    /// <summary>
    /// 押した座標を格納.
    /// </summary>
    public static Vector3 longPressedPosition = Vector3.zero;


    /// <summary>
    /// 開始
    /// </summary>
    public void Start()
    {
        // Clears any tap and long-press state left in the statics.
        Reset();
    }

    /// <summary>
    /// リセット.
    /// </summary>
    public virtual void Reset()
    {
        ResetButton();
        ResetLongPress();
    }

    /// <summary>
    /// 更新.
    /// </summary>
    public void Update()
    {
        // 長押し検知中で、指押しされている時
        if (!isLongPress && Input.GetMouseButton(0)) {
            // Nothing is tracked yet, so tracking starts on whatever the pointer is over; if the
            // raycast misses, the name stays null and this branch runs again next frame.
            if (longPressedObjName == null) {
                // 長押しされたものがない時
                ResetLongPress();
                longPressedObjName = GetLongPressedObjName();
            } else {
                // This raycast also refreshes the static m_RaycastHit that the long-press branch
                // below reads, so it must run first.
                string touchObjName = GetLongPressedObjName();
                Vector3 currentPos = Input.mousePosition;
                // The squared distance avoids a square root: 64 means that more than 8 pixels of
                // movement from the anchor counts as a drag.
                float sqrDistance = (currentPos - longPressedPosition).sqrMagnitude;
                if (sqrDistance > 64f) {
                    // ドラッグされているとき
                    longPressedPosition = currentPos;
                    ResetLongPress();
                } else if (touchObjName != longPressedObjName) {
                    // 別のオブジェクトを触った
                    ResetLongPress();
                } else if (!isLongPress) {
                    // 押してるものを時間計測
                    m_FingerOverTime += Time.deltaTime;
                    // Time builds up only over consecutive frames on the same object within the
                    // drag limit; at 60 fps that is roughly 36 frames before 0.6 seconds is
                    // exceeded.
                    if (m_FingerOverTime > 0.6f) {
                        // 長押ししているとき.
                        longPressedGO = m_RaycastHit.collider.gameObject;
                        longPressedParentGO = m_RaycastHit.collider.gameObject.transform.parent.gameObject;
                        // The long-press target is notified only when the hit object carries a
                        // LongPressButton with long presses enabled and a callback object.
                        longPressButton = longPressedGO.GetComponent<LongPressButton>();
                        if (null != longPressButton && longPressButton.longPressEnable) {
                            if (null != longPressButton.longPressedCallbackObj) {
                                // SendMessage calls a method named LongPressed on the components
                                // of the callback object and passes the pressed object.
                                longPressButton.longPressedCallbackObj.SendMessage("LongPressed", longPressedGO);
                            } 
                        }
                        if (null == longPressedParentGO) {
                            longPressedObjParentName = null;
                        } else {
                            longPressedObjParentName = m_RaycastHit.collider.gameObject.transform.parent.name;
                        }
                        // Once set, the outer condition fails on later frames, so a long press
                        // fires only once per hold and state resets once the pointer is released.
                        isLongPress = true;
                    }
                }
            }
        }
        // 長押ししているとき.
        else if ( longPressedObjName != null && !Input.GetMouseButton(0) ) {
            // リセット.
            ResetLongPress();
        }
    }

    /// <summary>
    /// ボタンを押した時の処理 (タッチした時の処理)
    /// </summary>
    /// <param name="go">ボタン</param>
    public void PushButton(GameObject go)
    {
        // クリック
        isClick = true;

        // isClick is already true here, even if the method returns below because there is no UI
        // camera.
        Camera camera = UICamera.currentCamera;
        if (null == camera) {
            return;
        }

        // The ray reaches only as far as the camera's clip range (far minus near) and only hits
        // layers in m_ButtonLayerMask.
        Ray ray = camera.ScreenPointToRay(UICamera.currentTouch.pos);
        float distance = camera.farClipPlane - camera.nearClipPlane;
        if (Physics.Raycast(ray, out m_RaycastHit, distance, m_ButtonLayerMask)) {
            lastHitObjName = m_RaycastHit.collider.name;
            lastHitGO = m_RaycastHit.collider.gameObject;
            // Only objects on the GUI button layer notify a LongPressButton and update the parent
            // fields; for other layers the parent fields keep their previous values.
            if (m_RaycastHit.collider.gameObject.layer == GlobalDefines.LAYER_GUI_BUTTON) {
                longPressButton = lastHitGO.GetComponent<LongPressButton>();
                if (null != longPressButton && (longPressButton.touchEnable)) {
                    if (null != longPressButton.touchCallbackObj) {
                        longPressButton.touchCallbackObj.SendMessage("PushButton", lastHitGO);
                    }
                }
                // A root object has no parent, so both parent fields are cleared.
                if (null == m_RaycastHit.collider.gameObject.transform.parent) {
                    lastHitParentObjName = null;
                    lastHitParentGO = null;
                } else {
                    lastHitParentObjName = m_RaycastHit.collider.gameObject.transform.parent.name;
                    lastHitParentGO = m_RaycastHit.collider.gameObject;
                }
            }
            // The given object receives PushButton for any hit within the mask, whatever its
            // layer; a miss sends nothing.
            go.SendMessage("PushButton", lastHitGO);
        }
    }

    /// <summary>
    /// 長押しされたボタンの名前取得.
    /// </summary>
    /// <returns>ボタン名</returns>
    public string GetLongPressedObjName()
    {
        Camera camera = UICamera.currentCamera;
        if (null == camera) {
            return null;
        }
        // Uses the mouse position rather than the UI touch position, and overwrites the shared
        // m_RaycastHit.
        Ray ray = camera.ScreenPointToRay(UnityEngine.Input.mousePosition);
        float distance = camera.farClipPlane - camera.nearClipPlane;
        if (Physics.Raycast(ray, out m_RaycastHit, distance, m_ButtonLayerMask)) {
            return m_RaycastHit.collider.name;
        }
        // Null means no camera or no hit; Update compares this result with the tracked name, so
        // losing the hit cancels a tracked press.
        return null;
    }

    /// <summary>
    /// ボタンリセット.
    /// </summary>
    public void ResetButton()
    {
        lastHitObjName = null;
        lastHitParentObjName = null;
        lastHitGO = null;
        lastHitParentGO = null;
        isClick = false;
        isTouch = false;
        ResetLongPress();
    }

    /// <summary>
    /// 長押しボタンの管理リセット.
    /// </summary>
    public void ResetLongPress()
    {
        isLongPress = false;
        longPressedGO = null;
        longPressedParentGO = null;
        longPressedObjName = null;
        longPressedObjParentName = null;
        longPressButton = null;
        m_FingerOverTime = 0.0f;
    }

    /// <summary>
    /// 子オブジェクトのコライダーのON/OFFセッター
    /// ※ インスタンスを作らずに使用
    /// </summary>
    /// <param name="go">ゲームオブジェクト</param>
    /// <param name="sw">スイッチ</param>
    public static void SetChildColliderEnable(GameObject go, bool sw) {
        // GetComponentsInChildren includes go itself and skips inactive children by default, so
        // colliders under inactive objects keep their state.
        BoxCollider[] col = go.GetComponentsInChildren<BoxCollider>();
        if (col != null && col.Length > 0) {
            for (int i = 0; i < col.Length; i++) {
                col[i].enabled = sw;
            }
        }
    }
}
