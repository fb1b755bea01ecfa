/*
 * Drives reusable modal dialogs: the static Open helpers look up a pre-built Dialog in
 * ResidentManager.Dialogs by its mType, fill its message and button labels, and start it. Each
 * Dialog then runs a per-frame state machine in Update, going from Open (open animation playing)
 * to Stay (waiting for a click) to Close (close animation playing) and back to Deactive, when the
 * GameObject is hidden. A click handler records the pressed DlgButton in button, and that value is
 * still there after the dialog closes, so callers poll dmode and button. Two static switches,
 * shared by every dialog, turn off the background collider wall and the click sound. Start applies
 * a stored layout to the background, message, logo and buttons.
 */
using UnityEngine;
using System;

/// <remarks>animationにmode変数を使っているので、animationで変数書き換える場合はmodeに注意すること</remarks>
public class Dialog : MonoBehaviour
{
    #region	---< inspector params >

    /// <summary>
    /// Key used by the static Open helpers to pick this dialog out of ResidentManager.Dialogs;
    /// changing it at runtime changes which Open calls can find it.
    /// </summary>
    public DlgType mType;
    /// <summary>
    /// Result of the dialog: DlgButton.None until the first accepted click, then the pressed
    /// button; it is cleared again only by Open, OpenNoWall, Reset or the Open-to-Stay step.
    /// </summary>
    public DlgButton button;
    /// <summary>
    /// Message labels in order; the fixed-argument Open fills at most the first three, the array
    /// Open as many as both arrays hold.
    /// </summary>
    public UILabel[] Messages;
    public UILabel[] ButtonLabels;
    /// <summary>
    /// Current state read by Update, IsOpenDialog, IsInvalidTouch and SetCameraActive; anything
    /// other than Deactive counts as showing.
    /// </summary>
    [HideInInspector] public Dialog.Mode dmode;
    public UICheckbox checkBox1;
    public UICheckbox checkBox2;
    public UICheckbox checkBox3;
    public UICheckbox checkBox4;//プッシュ通知
    public UICheckbox checkBox5;//ダイアログ音
	#endregion
	/// <summary>
	/// When true, Open and Close switch ResidentManager's dialog collider on and off, unless
	/// forbidSetDialogCollider is set.
	/// </summary>
	public bool UseWall = true;

    const string STR_ANIM_ROOT_DIR_PATH = "AnimationData/Dialog/";
    const string STR_ANIM_OPEN_NAME = "dialog_open";
    const string STR_ANIM_CLOSE_NAME = "dialog_close";
    /// <summary>
    /// Fallback clips shared by all dialogs, loaded from Resources once and then reused by Init.
    /// </summary>
    static AnimationClip sm_OpenAnimCommon = null;
    static AnimationClip sm_CloseAnimCommon = null;

    // ↓昇格処理用

    [SerializeField]
    Transform m_Trans_Bg;
    [SerializeField]
    UILabel m_Trans_Msg;
    [SerializeField]
    Transform[] m_Trans_Btn;
    [SerializeField]
    Transform m_Trans_Logo;
    [HideInInspector]
    public LanguageParam m_Language_JP;
    [HideInInspector]
    public LanguageParam m_Language_KR;
    [HideInInspector]
    public LanguageParam m_Language_TW;
    [HideInInspector]
    public LanguageParam m_Language_EN;

	// ↑昇格処理用

    public enum Mode
    {
        Deactive = 0,
        Open = 1,
        Stay = 2,
        Close = 3,
        // Older names of Deactive: the dialog has closed (the pressed button is still in button).
        None = Deactive,
        In = Deactive,
        Closed = Deactive,
    }

    // Older names of the same state, kept by callers: every one of them is the no-button value
    // DlgButton.None or the closed mode Mode.Deactive, so they compare against button and dmode.
    public static class BUTTON
    {
        public const DlgButton NONE = DlgButton.None;
    }
    public static class BUTTON_TYPE
    {
        public const DlgButton NONE = DlgButton.None;
    }
    public static class Button
    {
        public const DlgButton NONE = DlgButton.None;
        public const DlgButton One = DlgButton.None;
        public const DlgButton DONTCARE = DlgButton.None;
    }
    public static class eButton
    {
        public const DlgButton NONE = DlgButton.None;
    }
    public static class NETERR_BUTTON
    {
        public const DlgButton NON = DlgButton.None;
    }
    public static class RET
    {
        public const DlgButton NONE = DlgButton.None;
    }
    public static class DMODE
    {
        public const Mode NON = Mode.Deactive;
        public const Mode NONE = Mode.Deactive;
        public const Mode DMODE_NONE = Mode.Deactive;
        public const Mode BUTTON1 = Mode.Deactive;
        public const Mode CLOSE = Mode.Deactive;
        public const Mode CLOSED = Mode.Deactive;
        public const Mode CLOSED_OK = Mode.Deactive;
    }
    public static class eDMODE
    {
        public const Mode PASSING = Mode.Deactive;
    }
    public static class DIALOG_MODE
    {
        public const Mode NONE = Mode.Deactive;
        public const Mode BUTTON0 = Mode.Deactive;
        public const Mode _1B_BUTTON_CLICK = Mode.Deactive;
        public const Mode _3B_BUTTON1_CLICK = Mode.Deactive;
        public const Mode CLOSE = Mode.Deactive;
        public const Mode CLOSED = Mode.Deactive;
        public const Mode DESTROY = Mode.Deactive;
        public const Mode DONE = Mode.Deactive;
    }
    public static class MODE
    {
        public const Mode MODE0 = Mode.Deactive;
        public const Mode NORMAL = Mode.Deactive;
        public const Mode OPEN = Mode.Deactive;
    }
    public static class eDialog_Mode
    {
        public const Mode Non = Mode.Deactive;
    }

	#region	---< static params / methods >

    /// <summary>
    /// Shared by every dialog: when true, Open and Close leave ResidentManager's dialog collider
    /// untouched even if UseWall is set.
    /// </summary>
    static bool m_ForbidSetDialogCollider = false;
    /// <summary>
    /// Shared by every dialog: when true, the Click handlers record the button without playing the
    /// OK sound.
    /// </summary>
    static bool m_SkipButtonSE = false;
    public static bool forbidSetDialogCollider
    {
        get { return m_ForbidSetDialogCollider; }
        set { m_ForbidSetDialogCollider = value; }
    }
    public static bool skipButtonSE
    {
        get { return m_SkipButtonSE; }
        set { m_SkipButtonSE = value; }
    }

    // アニメーションが無ければ共通アニメーションを設定
    public void Init()
    {
        // Only a dialog with no Animation component gets the shared clips; an existing component
        // is left as it is, and its clips are played only if they are named dialog_open and
        // dialog_close.
        if (animation == null)
        {
            Animation anim = gameObject.AddComponent<Animation>();
            if (sm_OpenAnimCommon == null)
            {
                sm_OpenAnimCommon = Resources.Load<AnimationClip>(STR_ANIM_ROOT_DIR_PATH + STR_ANIM_OPEN_NAME);
            }
            anim.AddClip(sm_OpenAnimCommon, STR_ANIM_OPEN_NAME);
            if (sm_CloseAnimCommon == null)
            {
                sm_CloseAnimCommon = Resources.Load<AnimationClip>(STR_ANIM_ROOT_DIR_PATH + STR_ANIM_CLOSE_NAME);
            }
            anim.AddClip(sm_CloseAnimCommon, STR_ANIM_CLOSE_NAME);
            // Keeps the component from playing a clip on its own when the object is enabled; Open
            // and Update start the clips explicitly.
            anim.playAutomatically = false;
        }
    }
	
	// 接続中
	public static Dialog OpenConnecting()
	{
		// No button text and no wall; the Button0 type sets no button labels, so this dialog is
		// usually closed through Close or CloseRequest.
		return Open( DlgType.Button0, GameText.Get( "COM_WAIT" ), null, null , null, null, null, null, false );
	}

	// 通信エラー
	public static Dialog OpenNetError( string messageKey, string buttonKey )
	{
		return Open( DlgType.NetError, GameText.Get( messageKey ), null, null, GameText.Get( buttonKey ), null, null, null , true );
	}
	
	// 通信エラー - メッセージ直接指定
	public static Dialog OpenNetErrorDirect( string message, string buttonKey )
	{
		return Open( DlgType.NetError, message, null, null , GameText.Get( buttonKey ), null, null, null, true );
	}

	// ストーリー関係
	public static Dialog OpenStory( string message, string buttonKey, bool wall )
	{
		return Open( DlgType.Story, message, null, null ,GameText.Get( buttonKey ), null, null, null, wall );
	}
	
	// 一ボタン確認
	public static Dialog Open1B( string messageKey, string buttonKey, bool wall = true )
	{
		return Open( DlgType.Button1, GameText.Get( messageKey ), null, null, GameText.Get( buttonKey ), null, null, null, wall );
	}

	// 一ボタン確認 - メッセージ直接指定
	public static Dialog Open1B_Direct( string message, string buttonKey, bool wall = true )
	{
		return Open( DlgType.Button1, message, null, null, GameText.Get( buttonKey ), null, null, null, wall );
	}

	// 一ボタン確認 - 三行
	public static Dialog Open1B3T_Direct( string message1, string message2, string message3, string buttonKey, bool wall )
	{
		return Open( DlgType.Button1T3, message1, message2, message3, GameText.Get( buttonKey ), null, null, null, wall );
	}
	
	// 二ボタン確認
	public static Dialog Open2B( string messageKey, string buttonKey1, string buttonKey2, bool wall = true )
	{
		return Open( DlgType.Button2, GameText.Get( messageKey ), null, null, GameText.Get( buttonKey1 ), GameText.Get( buttonKey2 ), null, null, wall );
	}

	// 二ボタン確認 - メッセージ直接指定
	public static Dialog Open2B_Direct( string message, string buttonKey1, string buttonKey2, bool wall )
	{
		return Open( DlgType.Button2, message, null, null, GameText.Get( buttonKey1 ), GameText.Get( buttonKey2 ), null, null, wall );
	}


	// 三ボタン確認
	public static Dialog Open3B( string messageKey, string buttonKey1, string buttonKey2, string buttonKey3, bool wall )
	{
		return Open( DlgType.Button3, GameText.Get( messageKey ), null, null, GameText.Get( buttonKey1 ), GameText.Get( buttonKey2 ), GameText.Get( buttonKey3 ), null, wall );
	}

	// 三ボタン確認 - メッセージ直接指定
	public static Dialog Open3B_Direct( string message, string buttonKey1, string buttonKey2, string buttonKey3, bool wall )
	{
		return Open( DlgType.Button3, message, null, null, GameText.Get( buttonKey1 ), GameText.Get( buttonKey2 ), GameText.Get( buttonKey3 ), null, wall );
	}
	
	// 四ボタン確認
	public static Dialog Open4B( string messageKey, string buttonKey1, string buttonKey2, string buttonKey3, string buttonKey4, bool wall )
	{
		return Open( DlgType.Button4, GameText.Get( messageKey ), null, null, GameText.Get( buttonKey1 ), GameText.Get( buttonKey2 ), GameText.Get( buttonKey3 ), GameText.Get( buttonKey4 ), wall );
	}

	// サービス停止
	public static Dialog OpenServiceClose( bool b_ServerDown = false )
	{
		Dialog ret = null;

        // サーバーメンテOFF時間以降再試行ボタン表示
        DateTime nowTime = ClientData.GetNowTime();
        // The offset comes from nowTime's Kind: a Utc value gets a zero offset, a Local or
        // Unspecified one gets the device's local offset.
        DateTimeOffset nowTimeOffset = new DateTimeOffset( nowTime );
        TimeSpan offsetDiff = GlobalDefines.ServiceCloseDay.Offset - nowTimeOffset.Offset;
        DateTime closeDate = GlobalDefines.ServiceCloseDay.DateTime + GlobalDefines.ServiceCloseDay.Offset;
        DateTime nowDate = nowTimeOffset.DateTime + offsetDiff;

        // サーバーダウン時は除外
        if( !b_ServerDown && DateTime.Compare( closeDate, nowDate ) >= 0 )
        {
            ret = OpenNetError( "ER_RETRY", "BTN_RECON" );
        }
        else
        {
            string message = "Service Closed.";
			if( b_ServerDown )
			{
				message = GameText.Get( "SERVICE_CLOSE_ON" );
			}else{
				message = GameText.Get( "SERVICE_CLOSE_OFF" );
			}

            // ユーザーIDのキーチェーンがあれば, メッセージの末尾にIDを付加する
            string userID = LocalStorage.GetKeyChainItem( GlobalDefines.USERID_KEY, true );
            if( !string.IsNullOrEmpty( userID ) )
            {
                message += "\n" + GameText.Get( "MODELSHIFT_YOUR_ID" );
                // uint.Parse throws if the stored ID is not a plain unsigned number.
                message += "\n" + Util.GetUserCodeString( uint.Parse( userID ) );
            }
			
			string button = GameText.Get( "BTN_OK" );
            ret = Open( DlgType.Button1, message, null, null, button, null, null, null, true );
            // The dialog is found and opened as Button1, then retagged so that Update takes the
            // ServiceClose branch; while retagged, Open(DlgType.Button1, ...) will not find this
            // instance.
            ret.mType = DlgType.ServiceClose;
        }

        return ret;
    }

	// ローディング
	public static Dialog OpenLoading()
	{
        return OpenLoading(null);
	}

    // ローディング（メッセージ変更）
	public static Dialog OpenLoading( string messageKey )
	{
        // A null key keeps the fixed English text instead of looking one up.
        string messageText = "Loading...";
        if (messageKey != null)
        {
            messageText = GameText.Get(messageKey);
        }

        return Open(DlgType.Loading, messageText, null, null, null, null, null, null, true);

	}

    // オプション
    public static Dialog OpenOption()
    {
        string message = GameText.Get("MS_ETC_OPTION");

        Dialog ret = Open(DlgType.Option, message, null, null, null, null, null, null, false);

        // The checkboxes are set after Open, so they show the saved BGM, SE, guide, push and
        // dialog-sound flags each time the option dialog appears.
        ret.checkBox1.isChecked = SaveDataManager.m_BGM;
        ret.checkBox2.isChecked = SaveDataManager.m_SE;
        ret.checkBox3.isChecked = SaveDataManager.m_GUIDE;
        ret.checkBox4.isChecked = SaveDataManager.m_PUSH;    //>プッシュ通知
        ret.checkBox5.isChecked = SaveDataManager.m_TALKDIALOG; //>ダイアログ音

        return ret;
    }

	// リストから利用する場合
	
	// 年齢確認
	public static Dialog OpenAgeComform( string[] message, string[] button, bool wall )
	{
		return Open( DlgType.AgeComform, message, button, wall );
	}
	
	// （フレンドバトル）スキルが限定されてます
	public static Dialog OpenLimitSkill()
	{
		// Null arrays make the array Open leave every label as it already was, so these dialogs
		// show the text already in their labels.
		return Open( DlgType.LimitSkill, null, null, true );		
	}

	// メニューにフレンドを挿入開始
	public static Dialog OpenFriendMenu()
	{
		return Open( DlgType.Friend, null, null, true );
	}
	
	// Youtubeローディング
	public static Dialog OpenYTLoading()
	{
		return Open( DlgType.YTLoading, null, null, true );
	}
	
	// Youtube書き出し中
	public static Dialog OpenYTTrans()
	{
		return Open( DlgType.YTTrans, null, null, true );
	}

	/// <summary>
	/// ダイアログ表示中か判別
	/// </summary>
	/// <returns><c>true</c>, if open dialog was ised, <c>false</c> otherwise.</returns>
	public static bool IsOpenDialog()
	{
		// Any dialog in Open, Stay or Close counts as showing, so this stays true through the
		// close animation.
		foreach(Dialog dlg in Singleton<ResidentManager>.Instance.Dialogs)
		{
			if(dlg.dmode == Mode.Deactive)
			{
				continue;
			}
			else
			{
				return true;
			}
		}
		return false;
	}

    /// <summary>
    /// Takes the first dialog whose mType equals typ and returns null if none matches. Opening the
    /// same type again reuses the same instance, overwrites its labels and restarts it. A null
    /// string clears its label; labels past the third message or fourth button are left unchanged.
    /// </summary>
    public static Dialog Open( DlgType typ, string mes1, string mes2, string mes3, string btn1, string btn2, string btn3, string btn4 ,bool wall )
    {
        ResidentManager		rm = Singleton<ResidentManager>.Instance;

        Dialog[] arr = rm.Dialogs;
        for( int i = 0; i < arr.Length; i++ )
        {
            if( arr[ i ].mType == typ )
            {
                Dialog dlg = arr[ i ];

                if( dlg.Messages != null )
                {
                    if( 0 < dlg.Messages.Length )
                    {
                        if( mes1 != null )
                        {
                            dlg.Messages[ 0 ].text = mes1;
                        }
                        else
                        {
                            dlg.Messages[ 0 ].text = string.Empty;
                        }
                    }
                    if( 1 < dlg.Messages.Length )
                    {
                        if( mes2 != null )
                        {
                            dlg.Messages[ 1 ].text = mes2;
                        }
                        else
                        {
                            dlg.Messages[ 1 ].text = string.Empty;
                        }
                    }
                    if( 2 < dlg.Messages.Length )
                    {
                        if( mes3 != null )
                        {
                            dlg.Messages[ 2 ].text = mes3;
                        }
                        else
                        {
                            dlg.Messages[ 2 ].text = string.Empty;
                        }
                    }
                }

                if( dlg.ButtonLabels != null )
                {
                    if( 0 < dlg.ButtonLabels.Length )
                    {
                        if( btn1 != null )
                        {
                            dlg.ButtonLabels[ 0 ].text = btn1;
                        }
                        else
                        {
                            dlg.ButtonLabels[ 0 ].text = string.Empty;
                        }
                    }
                    if( 1 < dlg.ButtonLabels.Length )
                    {
                        if( btn2 != null )
                        {
                            dlg.ButtonLabels[ 1 ].text = btn2;
                        }
                        else
                        {
                            dlg.ButtonLabels[ 1 ].text = string.Empty;
                        }
                    }
                    if( 2 < dlg.ButtonLabels.Length )
                    {
                        if( btn3 != null )
                        {
                            dlg.ButtonLabels[ 2 ].text = btn3;
                        }
                        else
                        {
                            dlg.ButtonLabels[ 2 ].text = string.Empty;
                        }
                    }
                    if( 3 < dlg.ButtonLabels.Length )
                    {
                        if( btn4 != null )
                        {
                            dlg.ButtonLabels[ 3 ].text = btn4;
                        }
                        else
                        {
                            dlg.ButtonLabels[ 3 ].text = string.Empty;
                        }
                    }
                }
                dlg.UseWall = wall;
                dlg.Open();

                return dlg;
            }
        }
        return null;
    }

    /// <summary>
    /// The array form writes only as many labels as both the dialog and the given array have. For
    /// example, three message labels and a two-element array update labels 0 and 1 and leave label
    /// 2 with its old text. A null array leaves that whole group unchanged.
    /// </summary>
    public static Dialog Open( DlgType typ, string[] mes, string[] btn, bool wall )
    {
        ResidentManager rm = Singleton<ResidentManager>.Instance;

        Dialog[] arr = rm.Dialogs;
        for (int d = 0; d < arr.Length; d++)
        {
            if (arr[d].mType == typ)
            {
                Dialog dlg = arr[d];
                //text
                if (dlg.Messages != null && mes != null)
                {
                    for (int i = 0; i < dlg.Messages.Length && i < mes.Length; i++)
                    {
                        if (mes[i] != null)
                        {
                            dlg.Messages[i].text = mes[i];
                        }
                        else
                        {
                            dlg.Messages[i].text = string.Empty;
                        }
                    }
                }
                //button
                if (dlg.ButtonLabels != null && btn != null)
                {
                    for (int i = 0; i < dlg.ButtonLabels.Length && i < btn.Length; i++)
                    {
                        if (btn[i] != null)
                        {
                            dlg.ButtonLabels[i].text = btn[i];
                        }
                        else
                        {
                            dlg.ButtonLabels[i].text = string.Empty;
                        }
                    }
                }
                dlg.UseWall = wall;
                dlg.Open();

                return dlg;
            }
        }
        return null;
    }

    /// <summary>
    /// ダイアログ内のメッセージを強制書き換え
    /// </summary>
    /// <param name="messages">Messages.</param>
    /// <param name="buttons">Buttons.</param>
    public void SetLabels(string[] messages, string[] buttons)
    {
        // There are no bounds checks: passing more strings than the dialog has labels throws an
        // index exception, and a null array throws too.
        for (int i = 0; i < messages.Length; i++)
        {
            Messages[i].text = messages[i];
        }
        for (int i = 0; i < buttons.Length; i++)
        {
            ButtonLabels[i].text = buttons[i];
        }
    }

    public void Reset()
    {
        button = DlgButton.None;
    }

    /// <summary>
    /// ダイアログアニメーション開始
    /// </summary>
    public void Open()
    {
        // The UI camera is switched on before the object is activated, so the dialog can be
        // rendered from its first frame.
        SetCameraActive(true);

		// Clearing the previous result before showing means a caller polling button never sees a
		// stale choice from an earlier opening.
		button = DlgButton.None;
        gameObject.SetActive( true );

        if (UseWall && !m_ForbidSetDialogCollider)
        {
            ResidentManager.SetDialogCollider(true);
        }
        
        dmode = Mode.Open;

        // Stop cuts off any close animation still running from a previous use. With no open clip
        // nothing plays, isPlaying is false, and the next Update moves straight to Stay.
        animation.Stop();
        if (animation.GetClip(STR_ANIM_OPEN_NAME) != null)
        {
            animation.Play(STR_ANIM_OPEN_NAME);
        }
    }

    /// <summary>
    /// Same as Open but never touches the collider wall, whatever UseWall and
    /// forbidSetDialogCollider are set to.
    /// </summary>
    public void OpenNoWall()
    {
        SetCameraActive(true);

        button = DlgButton.None;
        gameObject.SetActive(true);

        dmode = Mode.Open;

        animation.Stop();
        if (animation.GetClip(STR_ANIM_OPEN_NAME) != null)
        {
            animation.Play(STR_ANIM_OPEN_NAME);
        }
    }

    void Start()
    {
        LanguageParam param = m_Language_JP;
        param = m_Language_EN;

        // When the stored layout's mb_Init flag is set, Start applies the background size, message
        // width and position, logo position and each button position; buttons past m_Trans_Btn's
        // length are skipped by SetBtnPos.
        if (param.mb_Init)
        {
            BgSize = param.m_Bg_Size;
            LineWidth = param.m_Msg_Width;
            MsgPos = param.m_Msg_Pos;
            LogoPos = param.m_Logo_Pos;
            for (int i = 0; i < param.m_Btn_Pos.Length; ++i)
            {
                this.SetBtnPos(i, param.m_Btn_Pos[i]);
            }
        }

        // Start ends with no recorded button, so a freshly created dialog never reports a choice.
        Reset();
    }

    void Update()
    {
        // ダイアログによってステート切り替え
        switch (dmode)
        {
            case Mode.Deactive:
                break;

            case Mode.Open:
                // Clicks are rejected during Open by IsInvalidTouch; clearing button again here
                // makes sure Stay starts with no choice.
                if (!animation.isPlaying)
                {
                    button = DlgButton.None;
                    dmode = Mode.Stay;
                }
                break;

            case Mode.Stay:
                // The first accepted click ends the Stay state; the recorded button is kept so
                // callers can read it after the dialog closes.
                if (button != DlgButton.None)
                {
                    switch (mType)
                    {
                        case DlgType.ServiceClose:
                            // ボタンを使って終了アニメーションに切り替える
                            button = DlgButton.None;
                            mType = DlgType.Button1;
                            dmode = Mode.Close;
                            break;

                        default:
                            animation.Stop();
                            if (animation.GetClip(STR_ANIM_CLOSE_NAME) != null)
                            {
                                animation.Play(STR_ANIM_CLOSE_NAME);
                            }

                            dmode = Mode.Close;
                            break;
                    }

                }
                break;

            case Mode.Close:
                // ダイアログ終了アニメーション終了後消去
                if (!animation.isPlaying)
                {
                    Close();
                }
                break;

            default:
                break;
        }
    }

    /// <summary>
    /// 閉じるリクエスト（アニメーションを伴った通常の閉じる動作）
    /// </summary>
    public void CloseRequest()
    {
        // An inactive dialog is ignored, so a second request does not restart the close animation
        // after the dialog has been hidden.
        if (this.gameObject.active == false) { return; }

        animation.Stop();
        if (animation.GetClip(STR_ANIM_CLOSE_NAME) != null)
        {
            animation.Play(STR_ANIM_CLOSE_NAME);
        }

        // Update finishes the close once the clip ends, whatever the dialog's current state.
        dmode = Mode.Close;
    }

    /// <summary>
    /// ダイアログ終了（deactiveにするだけ）
    /// </summary>
    public void Close()
    {
        if (this.gameObject.active == false) { return; }

        // Hides the dialog right away, with no animation; the dmode check lets repeated calls do
        // nothing, and button keeps its value.
        if (dmode != Mode.Deactive)
        {

            animation.Stop();
            dmode = Mode.Deactive;

            // Uses the same condition as Open, so the collider wall is released only by a dialog
            // that would have raised it under the current settings.
            if (UseWall && !m_ForbidSetDialogCollider)
            {
                ResidentManager.SetDialogCollider(false);
            }

            gameObject.SetActive( false );
        }
    }

    private void SetCameraActive(bool sw)
    {
        if (sw)
        {
            if (Singleton<ResidentManager>.Instance.m_UICamera.gameObject.active == false)
            {
                Singleton<ResidentManager>.Instance.m_UICamera.gameObject.active = true;
            }
        }
        else
        {
            // The camera is switched off only after ResidentManager reports its effect finished
            // and no other dialog is in Open, Stay or Close.
            if (Singleton<ResidentManager>.Instance.m_UICamera.gameObject.active == true && Singleton<ResidentManager>.Instance.isEffectEnd)
            {
                Dialog[] arr = Singleton<ResidentManager>.Instance.Dialogs;
                bool isHit = false;
                for (int i = 0; i < arr.Length; i++)
                {
                    if (arr[i] != this)
                    {
                        if (arr[i].dmode != Mode.Deactive)
                        {
                            isHit = true;
                            break;
                        }
                    }
                }

                if (!isHit)
                {
                    Singleton<ResidentManager>.Instance.m_UICamera.gameObject.active = false;
                }
            }
        }
    }

    public void SetBackButtonDisable()
    {
        // The default GetComponentsInChildren call skips inactive children, so buttons under
        // hidden objects are not changed.
        UIButtonMessage[] components = GetComponentsInChildren<UIButtonMessage>();
        if (components != null && 0 < components.Length)
        {
            for (int i = 0; i < components.Length; ++i)
            {
                if (null == components[i]) { continue; }

                components[i].SetBackButtonDisable();
            }
        }
        components = null;
    }

    public void SetDialogCollidersEnable(bool sw)
    {
        // Passing true includes colliders on inactive children, so those are switched too.
        BoxCollider[] dlgColliders = GetComponentsInChildren<BoxCollider>(true);
        if (dlgColliders == null || dlgColliders.Length == 0) { return; }

        for (int i = 0; i < dlgColliders.Length; ++i)
        {
            if (dlgColliders[i] != null)
            {
                dlgColliders[i].enabled = sw;
            }
        }
    }

    private bool IsInvalidTouch()
    {
        // マルチタッチによる不本意な操作を防ぐ
        if( 1 < Input.touchCount )
        {
            return true;
        }
        
        // Clicks are only accepted in Stay (or Deactive), never while the open or close animation
        // is running.
        if( dmode == Mode.Open || dmode == Mode.Close )
        {
            return true;
        }

        return false;
    }

    public void ClickOK()
    {
        if (IsInvalidTouch()) { return; }

        // Only the first click is recorded; later ones, on any button, are ignored until the
        // dialog is reopened or Reset.
        if (button == DlgButton.None)
        {
            if (!skipButtonSE && Singleton<SoundManager>.Instance != null)
            {
                Singleton<SoundManager>.Instance.PlaySE( SoundManager.SEID.SEIDButtonOK );
            }

            button = DlgButton.Ok;
        }
    }

    public void ClickCancel()
    {
        if (IsInvalidTouch()) { return; }

        if (button == DlgButton.None)
        {
			// The cancel and numbered buttons play the same OK sound as ClickOK.
			if( !skipButtonSE && Singleton<SoundManager>.Instance != null )
			{
				Singleton<SoundManager>.Instance.PlaySE( SoundManager.SEID.SEIDButtonOK );
			}
		
        	button = DlgButton.Cancel;
		}
    }
    
    public void ClickButton1()
    {
        if (IsInvalidTouch()) { return; }

        if (button == DlgButton.None) 
        {
			if( !skipButtonSE && Singleton<SoundManager>.Instance != null )
			{
				Singleton<SoundManager>.Instance.PlaySE( SoundManager.SEID.SEIDButtonOK );
			}

            button = DlgButton.Button1;
		}
    }
    
    public void ClickButton2()
    {
        if (IsInvalidTouch()) { return; }

        if (button == DlgButton.None) 
        {
			if( !skipButtonSE && Singleton<SoundManager>.Instance != null )
			{
				Singleton<SoundManager>.Instance.PlaySE( SoundManager.SEID.SEIDButtonOK );
			}
			
        	button = DlgButton.Button2;
		}
    }
    
    public void ClickButton3()
    {
        if (IsInvalidTouch()) { return; }

        if (button == DlgButton.None) 
        {
			if( !skipButtonSE && Singleton<SoundManager>.Instance != null )
			{
				Singleton<SoundManager>.Instance.PlaySE( SoundManager.SEID.SEIDButtonOK );
			}
			
        	button = DlgButton.Button3;
		}
    }
    
    public void ClickButton4()
    {
        if (IsInvalidTouch()) { return; }

        if (button == DlgButton.None) 
        {
			if( !skipButtonSE && Singleton<SoundManager>.Instance != null )
			{
				Singleton<SoundManager>.Instance.PlaySE( SoundManager.SEID.SEIDButtonOK );
			}
			
        	button = DlgButton.Button4;
		}
    }

    /// <summary>
    /// ダイアログのメインメッセージを設定する
    /// </summary>
    /// <param name="msg">メッセージ文字列</param>
    public void SetMainMessage(string msg)
    {
        // Messages must have at least one element; an empty array makes the index throw instead of
        // returning.
        if(Messages != null && Messages[0] != null)
        {
            Messages[0].text = msg;
        }
    }

	//ギルドに入りたい！＆寄付＆メイド更新
	public static Dialog OpenGuid(string msg_key, string btn_key, bool wall)
	{
		string message = GameText.Get(msg_key);
		string button = GameText.Get(btn_key);

		// The message and button text are looked up from keys, and the dialog is found by the
		// GuidChara type.
		return Open(DlgType.GuidChara, message, null, null, button, null, null, null, wall);
	}
	
#endregion

	/// <summary>
	/// True only when the background, message and logo references are all assigned; the button
	/// transforms are not checked.
	/// </summary>
	public bool AnableInitLangParam(){
		bool ret = true;

		// メンバ変数のみチェック
		ret = m_Trans_Bg != null; 
		ret = ret && m_Trans_Msg != null;
		ret = ret && m_Trans_Logo != null;
		return ret;
	}
	
	// ダイアログ背景の大きさ
	public Vector3	BgSize{
		get{
			// The background size is its local scale, not a UI widget size.
			return m_Trans_Bg.localScale;	
		}
		set{
			m_Trans_Bg.localScale = value;
		}
	}
	
	// テキストの幅
	public Vector3	MsgPos{
		get{
			return m_Trans_Msg.gameObject.transform.localPosition;
		}
		set{
			m_Trans_Msg.gameObject.transform.localPosition = value;
		}
	}
	
	// ボタンにかかるテキストの幅
	public int	LineWidth{
		get{
			return m_Trans_Msg.lineWidth;	
		}
		set{
			// Sets the message label's wrapping width, so longer text breaks into more lines.
			m_Trans_Msg.lineWidth = value;
		}
	}
	
	// ロゴウインドウのピジション
	public Vector3	LogoPos{
		get{
			return m_Trans_Logo.localPosition;
		}
		set{
			m_Trans_Logo.localPosition = value;
		}
	}
	
	// ボタンリスト数
	public int BtnListNum{
		// Throws if m_Trans_Btn is null, unlike SetBtnPos and GetBtnPos.
		get{
			return m_Trans_Btn.Length;
		}	
	}
	
	// ボタン位置
	public void SetBtnPos( int id, Vector3 pos ){
		// An id at or past the array length is ignored; a negative id is not caught and throws.
		if( m_Trans_Btn != null&&id < m_Trans_Btn.Length ){
			m_Trans_Btn[ id ].gameObject.transform.localPosition = pos;	
		}
	}
	
	public Vector3 GetBtnPos( int id ){
		// An id out of range, or no button array, gives Vector3.zero rather than an error.
		Vector3 pos = Vector3.zero;
		if( m_Trans_Btn != null&&id < m_Trans_Btn.Length ){
			pos = m_Trans_Btn[ id ].localPosition;
		}	
		return pos;
	}
}
