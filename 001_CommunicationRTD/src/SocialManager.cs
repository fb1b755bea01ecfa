/*
 * Wraps the Android Facebook and Twitter plugins in a singleton that persists across scenes. Awake
 * initialises both plugins once. Each Twitter method checks the plugin's login state before it
 * opens the login dialog, posts or logs out, and the Facebook login, logout and post methods check
 * session validity the same way. The app-event methods log named Facebook events and take player
 * fields from ClientData.m_ComPlayerData when it is set. StoreManager calls SendLogEvent_Purchase
 * after it consumes a purchase.
 */
using System.Collections.Generic;
using UnityEngine;
using Prime31;

public class SocialManager : Singleton<SocialManager>
{
    private const string m_TwitterConsumerKey = "-";
    private const string m_TwitterconsumerSecret = "-";

    /// <summary>
    /// Keeps the object across scene loads once the base singleton has an instance. It then
    /// initialises Facebook with mb_Debug, which is still false here because field initialisers run
    /// before Awake, sets the reported app version and initialises Twitter with the consumer key
    /// pair.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();

        if (Instance != null)
        {
            DontDestroyOnLoad(gameObject);
        }

        FacebookAndroid.init(mb_Debug);
        FacebookAndroid.setAppVersion("6.0.2.0");
        TwitterAndroid.init(m_TwitterConsumerKey, m_TwitterconsumerSecret, "twitterplugin");
    }

    bool mb_Debug = false;
    #region TwitterPlugin用
    /// <summary>
    /// Asks the Twitter plugin each time; no login state is cached in this class.
    /// </summary>
    public bool IsLoggedIn_Twitter()
    {
        bool result = false;
        result =  TwitterAndroid.isLoggedIn();
        return result;
    }

    public void Login_Twitter(){
        if( !TwitterAndroid.isLoggedIn() ) {
            TwitterAndroid.showLoginDialog();
        }
    }
    /// <summary>
    /// Shows the same login dialog as Login_Twitter, and only when not logged in.
    /// </summary>
    public void LoginOnApp_Twitter(string name, string pass)
    {
        if (!TwitterAndroid.isLoggedIn())
        {
            TwitterAndroid.showLoginDialog();
        }
    }

    public void LogOut_Twitter(){
        if( TwitterAndroid.isLoggedIn() ) {
            TwitterAndroid.logout();
        }
    }

    /// <summary>
    /// When not logged in, the message is not queued: the login dialog opens and the caller has to
    /// post again after login succeeds.
    /// </summary>
    public void PostMsg_Twitter(string msg){
        if( TwitterAndroid.isLoggedIn() ) {
            TwitterAndroid.postStatusUpdate(msg);
        }
        else {
            Login_Twitter();
        }
    }

    /// <summary>
    /// Follows the same login-or-post flow as PostMsg_Twitter and sends msg as the status text.
    /// </summary>
    public void PostMsgWithImage_Twitter(string msg, string imagePath){
        if( TwitterAndroid.isLoggedIn() ) {
            TwitterAndroid.postStatusUpdate(msg);
        }
        else{
            Login_Twitter();
        }
    }

    public string GetUserName_Twitter()
    {
        string result = null;
        return result;
    }
    #endregion

    #region FacebookPlugin用
    /// <summary>
    /// Treats a non-null access token as logged in, while Login_Facebook and LogOut_Facebook check
    /// isSessionValid instead. The purchase and rank-up logs below depend on this token check, not
    /// on the session check.
    /// </summary>
    public bool IsLoggedIn_Facebook()
    {
        bool result = false;
        result = !(FacebookAndroid.getAccessToken() == null);
        return result;
    }

    /// <summary>
    /// Requests the email and birthday permissions only when no valid session exists, so repeated
    /// calls while logged in do nothing.
    /// </summary>
    public void Login_Facebook()
    {
        if( !FacebookAndroid.isSessionValid() ) {
            FacebookAndroid.loginWithPublishPermissions(new string[] { "email", "user_birthday" });
        }
    }

    public void LogOut_Facebook(){
        if( FacebookAndroid.isSessionValid() ) {
            FacebookAndroid.logout();
        }
    }
    /// <summary>
    /// Without a valid session this only starts login and returns, so the message is dropped. With
    /// a session it opens the stream.publish dialog with a fixed name, an icon picture and msg as
    /// the caption.
    /// </summary>
    public void PostMsg_Facebook(string msg){
        string name = "RTD";
        string picIcon = "http://www.game-portal.example/app/icon.png";
        if ( !FacebookAndroid.isSessionValid()) {
            Login_Facebook();
            return;
        }

        Dictionary<string, string> data = new Dictionary<string, string>() {
            { "name", name },
            { "picture", picIcon },
            { "caption", msg }
        };
        FacebookAndroid.showDialog( "stream.publish", data );
    }

    public void PostMsgWithImage_Facebook(string msg, string imagePath){
    }
    #endregion

    #region AppEventsPlugin用
    /// <summary>
    /// 外部からの直接ログイベント呼び出し、パラメーター付き
    /// </summary>
    /// <param name="e_name">e_name.</param>
    /// <param name="param">Parameter.</param>
    public void SendAppEvent_Facebook(string e_name, Dictionary<string,object> param)
    {
        // Passes the caller's dictionary straight through; no player fields are added.
        FacebookAndroid.logEvent(e_name, param);
    }

    /// <summary>
    /// 外部からの直接ログイベント呼び出し、パラメーターなし
    /// </summary>
    /// <param name="e_name">e_name.</param>
    public void SendAppEvent_Facebook(string e_name)
    {
        // param stays null when no player data is loaded, and then no event is logged at all.
        // Otherwise the event carries the app version, platform value 1, the device model, and the
        // player's ID, currencies and rank.
        Dictionary<string, object> param = null;
        if (ClientData.m_ComPlayerData != null)
        {
            CommunicationRTD.ComPlayerData CompData = ClientData.m_ComPlayerData;
            param = new Dictionary<string, object>();
            param.Add("app_version", "6.0.2.0");
            param.Add("platform", 1);
            param.Add("deviceModel", SystemInfo.deviceModel);
            param.Add("app_user_id", CompData.user_id);
            param.Add("game_money", CompData.game_money);
            param.Add("paid_point", CompData.paid_point);
            param.Add("paid_point_free", CompData.free_paid_point);
            param.Add("paid_point_total", CompData.total_paid_point);
            param.Add("chara_level_sum", CompData.rank);
        }
        if(param != null)
        FacebookAndroid.logEvent(e_name, param);
    }

    /// <summary>
    /// Nothing is logged while IsLoggedIn_Facebook is false. price arrives already formatted, for
    /// example "120.00" from StoreManager.GetProductPrice, and the user ID is added only when
    /// player data exists.
    /// </summary>
    public void SendLogEvent_Purchase(string itemID, string price)
    {
        if ( !IsLoggedIn_Facebook() ) {
            return;
        }
        string event_name = "Purchase";
        Dictionary<string, object> log_param = new Dictionary<string, object>();

        log_param.Add("Time", ClientData.GetNowTime());
        log_param.Add("ItemID", itemID);
        log_param.Add("Price", price);

        if (ClientData.m_ComPlayerData != null)
        {
            CommunicationRTD.ComPlayerData CompData = ClientData.m_ComPlayerData;
            log_param.Add("ID", CompData.user_id);
        }
        FacebookAndroid.logEvent(event_name, log_param);
    }

    /// <summary>
    /// Same gate and dictionary shape as SendLogEvent_Purchase, with the rank as an int in place of
    /// the item and price.
    /// </summary>
    public void SendLogEvent_RankUp(int rank)
    {
        if (!IsLoggedIn_Facebook())
        {
            return;
        }
        string event_name = "RankUp";
        Dictionary<string, object> log_param = new Dictionary<string, object>();

        log_param.Add("Time", ClientData.GetNowTime());
        log_param.Add("Rank", rank);

        if (ClientData.m_ComPlayerData != null)
        {
            CommunicationRTD.ComPlayerData CompData = ClientData.m_ComPlayerData;
            log_param.Add("ID", CompData.user_id);
        }
        FacebookAndroid.logEvent(event_name, log_param);
    }
    #endregion
}
