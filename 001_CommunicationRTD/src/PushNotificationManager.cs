using UnityEngine;
#if UNITY_ANDROID
#endif

public class PushNotificationManager : Singleton<PushNotificationManager>
{
	public static string m_devToken = string.Empty;
	protected static AndroidJavaClass m_plugin;

	protected override void Awake()
	{
		base.Awake();

		if (Instance != null)
		{
			DontDestroyOnLoad(gameObject);
		}

#if UNITY_ANDROID && !UNITY_EDITOR
        m_plugin = new AndroidJavaClass("jp.co.acquire.PushNotification.PushManager");

        AndroidJavaObject instance = m_plugin.CallStatic<AndroidJavaObject>("getInstance");
        instance.Call<bool>("init");
#endif
	}

    public static string GetNotificationId()
    {
        if (m_plugin == null)
        {
            return null;
        }
        string devToken = m_plugin.CallStatic<string>("getNotificationId");
        return devToken;
    }

    void Callback(string str)
    {
        m_devToken = str;
    }
}
