/*
 * Runs a single-instance dialog that opens when a map event icon is touched. Open_QuestType or
 * Open_RewardType fills the labels, colors, button layout and banner of the instance registered in
 * Awake, then sets the Open state. Update then steps Deactive → Open (hidden wait, then the open
 * animation) → Stay (buttons live) → Close (close animation after OK or Cancel) → Deactive.
 * Callers poll GetState and GetButton to learn when the dialog has closed and which button was
 * pressed. The banner is requested from MapEventBannerManager, and the downloaded texture is kept
 * so OnDestroy can destroy it.
 */
using UnityEngine;

/// <summary>
/// マップのイベントアイコンに触った時に出すダイアログ
/// </summary>
public class UIMapEventDialog : MonoBehaviour {

	/// <summary>
	/// 状態
	/// </summary>
	public enum eState
	{
		Deactive = 0,						// 非表示
		Open,								// 出てくる時のアニメ
		Stay,								// 出て待機
		Close,								// 消える時のアニメ
	};

	/// <summary>
	/// ダイアログに渡されるパラメータ
	/// </summary>
	public struct DialogParam
	{		
		public int colorNo;					// 色番号
		public string banner;				// バナーのファイル名
		public string text1;				// 上のテキスト
		public string text2;				// 真ん中のテキスト
		public string text3;				// 下のテキスト
		public string labelOK;				// OKボタンのテキスト
		public string labelCancel;			// Cancelボタンのテキスト
		public string patternIcon;			// 模様アイコンのファイル名
	};

	/// <summary>
	/// m_Button takes one of these values on a button press. BUTTON_CANCEL is 0, which is also
	/// m_Button's starting value, so read GetButton only after the state has passed through Close.
	/// </summary>
	public const int BUTTON_OK = 1;
	public const int BUTTON_CANCEL = 0;

	/// <summary>
	/// Enabled from an open call until the close animation has finished, and disabled otherwise.
	/// </summary>
	[SerializeField]
    Collider m_ScreenCollision;
	[SerializeField]
    GameObject m_RootObject;
	[SerializeField]
    Animation m_AnimationObject;
	[SerializeField]
	string m_OpenAnimation;
	[SerializeField]
	string m_CloseAnimation;
	[SerializeField]
	UITexture m_Banner;
	[SerializeField]
	UISprite m_SpriteSeal1;
	[SerializeField]
	UISprite m_SpriteSeal2;
	[SerializeField]
	UISprite m_SpritePattern1;
	[SerializeField]
	UISprite m_SpritePattern2;
	[SerializeField]
	UISprite m_SpritePatternIcon;
	[SerializeField]
	UILabel m_Text1;
	[SerializeField]
	UILabel m_Text2;
	[SerializeField]
	UILabel m_Text3;
	[SerializeField]
	GameObject m_ButtonOK;
	[SerializeField]
	GameObject m_ButtonCancel;
	[SerializeField]
	Color m_ColorBlue1;
	[SerializeField]
	Color m_ColorBlue2;
	[SerializeField]
	Color m_ColorBlue3;
	[SerializeField]
	Color m_ColorYellow1;
	[SerializeField]
	Color m_ColorYellow2;
	[SerializeField]
	Color m_ColorYellow3;
	[SerializeField]
	Color m_ColorRed1;
	[SerializeField]
	Color m_ColorRed2;
	[SerializeField]
	Color m_ColorRed3;

	/// <summary>
	/// Local x/y for the OK button. POS_BUTTON_OK1 is used for the quest type, where Cancel is
	/// shown beside it, and POS_BUTTON_OK2 for the reward type, where OK stands alone.
	/// SetupGameObject keeps the button's existing z.
	/// </summary>
	readonly Vector2 POS_BUTTON_OK1 = new Vector2(-121f, -231f);
	readonly Vector2 POS_BUTTON_OK2 = new Vector2(6f, -245f);

	[SerializeField]
	Texture2D m_DefaultBannerTexture;
	/// <summary>
	/// The root stays hidden during this wait, but the screen collider is already enabled by then.
	/// </summary>
	[SerializeField]
	float m_OpenWaitTime = 1f;			// 演出前に待機する時間

    /// <summary>
    /// Set by the first instance to wake and cleared in OnDestroy. The static Open calls act only
    /// on this instance and return null when it is unset.
    /// </summary>
    static UIMapEventDialog m_Instance;
	UIMapEventDialog.eState m_State;
	/// <summary>
	/// True for the reward type: Cancel is hidden and OK uses the second position.
	/// </summary>
	bool m_TypeReward;
	DialogParam m_Param;
	int m_Button;
	bool m_IsOpenWait;					// 演出の待機中
	float m_Time;
	/// <summary>
	/// Holds the last downloaded banner so OnDestroy can destroy it. The default banner texture is
	/// never stored here.
	/// </summary>
	Texture2D m_DestroyTexture;

	// ==============================================================
	// private

    void Awake()
    {
        // Only the first dialog to wake registers; any later instance cannot be reached through
        // the static Open calls.
        if (m_Instance == null) {
            m_Instance = this;
        }
    }

    /// <summary>
    /// 解放
    /// </summary>
    void OnDestroy()
    {
        m_Instance = null;

		if(m_DestroyTexture != null)
		{
			// The banner is detached from the texture before that texture is destroyed.
			if(m_Banner.mainTexture != null)
				m_Banner.mainTexture = null;
			Destroy(m_DestroyTexture);
			m_DestroyTexture = null;
		}
    }
	
	// Use this for initialization
	void Start () {

		// 初期化として非表示にしておく
		SetVisible( false );
		// The dialog starts hidden and stays inactive until an open call sets the state.
		m_ScreenCollision.enabled = false;
	}
	
	// Update is called once per frame
	void Update () {

		// Stay has no case below, because leaving it happens only through the button handlers.
		if(m_State == eState.Deactive ) { return; }

		switch(m_State)
		{

		case eState.Open:
			// First phase of Open: count the hidden wait. For example, with m_OpenWaitTime 1 at 60
			// fps, about 60 frames pass before the root is shown and the open animation starts.
			if(m_IsOpenWait)
			{
				m_Time += Time.deltaTime;
				if(m_OpenWaitTime <= m_Time)
				{
					m_IsOpenWait = false;
					m_Time = 0f;
					SetVisible( true );
					m_AnimationObject.Play( m_OpenAnimation );
				}
			}
			else
			{
				// Second phase: once the open animation stops, or if there is no Animation, switch
				// to Stay and re-enable the buttons, so taps during the animation are ignored.
				if(m_AnimationObject == null || m_AnimationObject.isPlaying == false)
				{
					m_State = eState.Stay;
					
					// 誤タップ対策　表示完了時にColliderをOn
					SetButtonCollision(true);
				}
			}
			break;

		case eState.Close:
			// When the close animation ends, hide the root and release the screen collider.
			if(m_AnimationObject == null || m_AnimationObject.isPlaying == false)
			{
				m_State = eState.Deactive;
				SetVisible( false );
				m_ScreenCollision.enabled = false;
			}
			break;

		}
	}

	/// <summary>
	/// 開く(イベント種別がクエストの場合はこっちを呼ぶ)
	/// </summary>
	void Open_QuestType_local( DialogParam param )
	{
		m_Param = param;	// バナー等はユーザが選ぶので、使う都度取得する必要があるのでメンバに保持
		m_TypeReward = false;
		SetVisible( false );
		// m_Param must be assigned before this call, because SetupGameObject reads the button
		// labels from it.
		SetupGameObject( m_TypeReward, m_Param.patternIcon );
		SetColor( m_Param.colorNo );
		m_Text1.text = m_Param.text1;
		m_Text2.text = m_Param.text2;
		m_Text3.text = m_Param.text3;
		m_State = eState.Open;

		// 誤タップ対策　表示開始時にColliderをOff
		SetButtonCollision(false);

		m_ScreenCollision.enabled = true;
		// SetupGameObject has just applied the default banner. BannerDownloaded replaces it only
		// if a texture actually arrives.
		BannerLoad( m_Param.banner );
		// Restarting the timer makes every open call wait the full m_OpenWaitTime again.
		m_IsOpenWait = true;
		m_Time = 0f;
	}

	/// <summary>
	/// 開く(イベント種別が報酬贈呈の場合はこっちを呼ぶ)
	/// </summary>
	void Open_RewardType_local( DialogParam param )
	{
		m_Param = param;	// バナー等はユーザが選ぶので、使う都度取得する必要があるのでメンバに保持
		// The steps match the quest version, except that this flag hides Cancel and moves OK.
		m_TypeReward = true;
		SetVisible( false );
		//ユーザ情報で変動のあるオブジェクトのセット
		SetupGameObject( m_TypeReward, m_Param.patternIcon );
		SetColor( m_Param.colorNo );
		m_Text1.text = m_Param.text1;
		m_Text2.text = m_Param.text2;
		m_Text3.text = m_Param.text3;
		m_State = eState.Open;

		// 誤タップ対策　表示開始時にColliderをOff
		SetButtonCollision(false);

		m_ScreenCollision.enabled = true;
		BannerLoad( m_Param.banner );
		m_IsOpenWait = true;
		m_Time = 0f;
	}

	/// <summary>
	/// 表示状態を変更
	/// </summary>
	/// <param name="sw">If set to <c>true</c> sw.</param>
	void SetVisible( bool sw )
	{
		m_RootObject.SetActive( sw );
	}

	/// <summary>
	/// ゲームオブジェクトのセットアップ
	/// </summary>
	void SetupGameObject( bool isRewardType, string patternIcon )
	{
		float lz = m_ButtonOK.transform.localPosition.z;
		// Build the OK position from the chosen x/y and the button's existing z.
		Vector2 xy = (isRewardType == false) ? POS_BUTTON_OK1 : POS_BUTTON_OK2;
		m_ButtonOK.transform.localPosition = new Vector3( xy.x, xy.y, lz );
		SetButtonLabel( m_ButtonOK, m_Param.labelOK );

		// Cancel is shown only for the quest type, and its label is set only when it is shown.
		bool show = (isRewardType == false);
		m_ButtonCancel.SetActive( show );
		if(show == true)
		{
			SetButtonLabel( m_ButtonCancel, m_Param.labelCancel );
		}

		m_SpritePatternIcon.spriteName = patternIcon;

		// バナーが取れなかった場合があるので、デフォルトのバナーを当てておく
		m_Banner.mainTexture = m_DefaultBannerTexture;
	}

	/// <summary>
	/// 色テーブルの取得
	/// </summary>
	Color[] GetColorTable( int colorNo )
	{
		// Always returns three colors, which SetColor uses by index. An unknown colorNo gives
		// three whites.
		Color[] list = new Color[3];
		switch(colorNo)
		{
		case (int)ServerDataDefine.PeriodColorId.blue:
			list[0] = m_ColorBlue1;
			list[1] = m_ColorBlue2;
			list[2] = m_ColorBlue3;
			break;

		case (int)ServerDataDefine.PeriodColorId.yellow:
			list[0] = m_ColorYellow1;
			list[1] = m_ColorYellow2;
			list[2] = m_ColorYellow3;
			break;

		case (int)ServerDataDefine.PeriodColorId.red:
			list[0] = m_ColorRed1;
			list[1] = m_ColorRed2;
			list[2] = m_ColorRed3;
			break;

		default:
			list[0] = Color.white;
			list[1] = Color.white;
			list[2] = Color.white;
			break;
		}
		return list;
	}

	/// <summary>
	/// 枠の色をセット
	/// </summary>
	void SetColor( int colorNo )
	{
		// Index 0 tints both pattern sprites and the pattern icon; index 1 tints the first seal
		// and index 2 the second.
		Color[] list = GetColorTable( colorNo );
		m_SpritePattern1.color = list[0];
		m_SpritePattern2.color = list[0];
		m_SpritePatternIcon.color = list[0];
		m_SpriteSeal1.color = list[1];
		m_SpriteSeal2.color = list[2];
	}

	/// <summary>
	/// ボタンのコリジョンを有効無効
	/// </summary>
	void SetButtonCollision( bool sw )
	{
		// Both buttons are processed; a button with no Collider found in its children is skipped.
		GameObject[] obj_list = new GameObject[]{ m_ButtonOK, m_ButtonCancel };
		for(int i=0;i < obj_list.Length;i+=1)
		{
			Collider col = obj_list[i].GetComponentInChildren<Collider>();
			if(col != null)
			{
				col.enabled = sw;
			}
		}
	}

	void SetButtonLabel( GameObject button, string text )
	{
		// Only the first UILabel found receives the text; a button without a label is left
		// unchanged.
		UILabel lb = button.GetComponentInChildren<UILabel>();
		if(lb != null)
		{
			lb.text = text;
		}
	}

	// ==============================================================
	// public

	public static UIMapEventDialog Open_QuestType( DialogParam param )
	{
		// Returns null when no dialog is registered; otherwise returns the instance so the caller
		// can poll it.
		if(m_Instance == null) { return null; }
		m_Instance.Open_QuestType_local( param );
		return m_Instance;
	}

	public static UIMapEventDialog Open_RewardType( DialogParam param )
	{
		if(m_Instance == null) { return null; }
		m_Instance.Open_RewardType_local( param );
		return m_Instance;
	}

	/// <summary>
	/// 状態の取得
	/// </summary>
	public UIMapEventDialog.eState GetState()
	{
		return m_State;
	}

	public int GetButton()
	{
		return m_Button;
	}

	// =============================================================
	// public event

	/// <summary>
	/// OKボタン
	/// </summary>
	void OnButton_OK()
	{
		// 現在の状態が違う場合は処理なし
		if(m_State != eState.Stay) { return; }

		// Taps count only in Stay. Moving to Close here blocks a second tap, and Update returns
		// the dialog to Deactive after the close animation.
		m_Button = BUTTON_OK;
		m_State = eState.Close;
		m_AnimationObject.Play( m_CloseAnimation );

		if(Singleton<SoundManager>.Instance != null)
		{
			Singleton<SoundManager>.Instance.PlaySE( SoundManager.SEID.SEIDPanelSelect );
		}
		
	}

	/// <summary>
	/// Cancelボタン
	/// </summary>
	void OnButton_Cancel()
	{
		// 現在の状態が違う場合は処理なし
		if(m_State != eState.Stay) { return; }

		m_Button = BUTTON_CANCEL;
		m_State = eState.Close;
		m_AnimationObject.Play( m_CloseAnimation );

		if(Singleton<SoundManager>.Instance != null)
		{
			// Cancel follows the same path as OK but records BUTTON_CANCEL and plays a different
			// sound.
			Singleton<SoundManager>.Instance.PlaySE( SoundManager.SEID.SEIDButtonOK );
		}
	}

    /// <summary>
    /// ガチャバナーのダウンロードを依頼する。
    /// </summary>
    public void BannerLoad( string banner )
    {
		// A null or empty name sends no request, so the default banner stays.
		if(string.IsNullOrEmpty (banner) == true) {
			return;
		}

        MapEventBannerManager manager = Singleton<MapEventBannerManager>.Instance;
        if (manager == null) {
            return;
        }

        MasterDataRTD.GachaBanner[] gacha_banner_list = new MasterDataRTD.GachaBanner[1];
        gacha_banner_list[0].banner_texture = banner;

        // Requests the one banner with ResidentManager's API timeout, and BannerDownloaded is
        // called back when loading finishes.
        manager.RequestLoadBanner(gacha_banner_list, Singleton<ResidentManager>.Instance.GetApiTimeOutTime(), new MapEventBannerManager.GachaBannerLoaded(BannerDownloaded));
    }

    /// <summary>
    /// ガチャバナーのダウンロードが終了したら呼ばれる。
    /// </summary>
    /// <param name="id"></param>
    /// <param name="loadedTex"></param>
    public void BannerDownloaded(int id, Texture2D loadedTex) 
	{
		// A null texture leaves the default banner in place; the id argument is not used.
		if (loadedTex != null) 
		{
			m_Banner.mainTexture = loadedTex;
			m_DestroyTexture = loadedTex;
		}
	}
}
