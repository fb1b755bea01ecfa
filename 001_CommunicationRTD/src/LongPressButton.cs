/*
 * Holds per-object settings that InputManager reads to forward taps and long presses to callback
 * objects; ReadyButton enables each kind of notification exactly when its callback object is
 * given.
 */
using UnityEngine;

/// <summary>
/// 長押しボタンのクラス
/// </summary>
public class LongPressButton : MonoBehaviour
{
    public bool touchEnable;
    public bool longPressEnable = true;         // 長押しが有効かどうか
    public GameObject touchCallbackObj;          // タッチした時に通知を送るオブジェクト.
    public GameObject longPressedCallbackObj;    // 長押しした時に通知を送るオブジェクト.
    public int number = -1;                 // タッチした識別名.
    public string longPressName = "longPress";          // 長押ししたときのpushButtonに送る名前.
    public string touchName = "touch";                  // ボタンをタッチした時のpushButtonに送る名前.

    /// <summary>
    /// ボタンの準備処理
    /// </summary>
    public void ReadyButton(int _number, string touch, GameObject _touchCallbackObj, string longPressed, GameObject _longPressedCallbackObj) {
        number = _number;
        longPressName = longPressed;
        touchName = touch;
        touchCallbackObj = _touchCallbackObj;
        longPressedCallbackObj = _longPressedCallbackObj;
        // A null callback object turns that notification off, so the flag and the object checked
        // by InputManager always agree after this call.
        touchEnable = (touchCallbackObj != null) ? true : false;
        longPressEnable = (longPressedCallbackObj != null) ? true : false;
    }
}
