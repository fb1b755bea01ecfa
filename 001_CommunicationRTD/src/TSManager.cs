/*
 * Wraps Tapstream event tracking behind a static instance. Awake records the first component as
 * the instance, and Start creates the Tapstream session from the account name and secret. Each
 * send method builds an event, attaches at most one key/value pair and fires it.
 */
using UnityEngine;

public class TSManager : MonoBehaviour
{
    private static TSManager m_Instance;
    public static TSManager instance
    {
        get
        {
            if (m_Instance == null)
            {
                m_Instance = new TSManager();
            }
            return m_Instance;
        }
    }

    private string DEVICE_IDFA = null;   // IDFA(端末毎に一意な値)
    private readonly string ACCOUNT_NAME = "YOUR_ACCOUNT_NAME"; // Tapstreamから支給されたアカウント名
    private readonly string SDK_SECRET   = "YOUR_SDK_SECRET"; // Tapstreamから支給されたシークレット

    void Awake()
    {
        // シングルトンの保護
        if (m_Instance == null)
        {
            // Later copies leave the first instance in place.
            m_Instance = this;
        }
    }

    void Start ()
    {
        if (m_Instance != null)
        {
            // A default config is passed with the credentials to Tapstream.Create.
            Tapstream.Config _config = new Tapstream.Config();

            // Tapstreamの初期化
            Tapstream.Create( ACCOUNT_NAME, SDK_SECRET, _config );
        }
    }

    void Update ()
    {
    }

    /// <summary>
    /// 頻繁に発生するイベントに利用
    /// </summary>
    public void SendEvent(string eventName, string paramKey = null, object paramData = null)
    {
        Tapstream.Event tsEvent = new Tapstream.Event(eventName, false);     // 一度のみの送信設定をしない場合は多重送信OK
        // The pair is added only when a key is given; paramData may still be null.
        if (!string.IsNullOrEmpty(paramKey))
        {
            tsEvent.AddPair(paramKey, paramData);
        }
        Tapstream.FireEvent(tsEvent);
    }

    /// <summary>
    /// フラグを取得して一度のみ発生するイベントに利用する
    /// （複数回発生すると送信してしまうので自分で制御する等）
    /// </summary>
    public void SendOneTimeEvent(string eventName, string paramKey = null, object paramData = null)
    {
        Tapstream.Event tsEvent = new Tapstream.Event(eventName, true);     // 一度のみの送信設定をしない場合は多重送信OK
        if (!string.IsNullOrEmpty(paramKey))
        {
            tsEvent.AddPair(paramKey, paramData);
        }
        Tapstream.FireEvent(tsEvent);
    }

    // for debug
    public void Test()
    {
        // 注意：Fire()ではなく、FireEvent()を使用して下さい
        SendEvent("NORMAL_EVENT", "Sample00", 120);                               // 通常のイベント。（複数回送られる）
        // Compared with the call above, only the true one-time flag differs.
        SendOneTimeEvent("ONE_TIME_EVENT", "Sample01", "YAKI-NIKU");              // 端末あたり一度のイベント。（ONLY 一度）
    }
}
