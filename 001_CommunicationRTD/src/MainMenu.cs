/*
 * Runs the main menu scene. A frame-by-frame state machine in Update, keyed on the inherited
 * m_Mode, works in three steps. First it downloads server data when needed. Then it activates and
 * resets every UIMenuCtrl and picks the opening screen. Finally it settles into an idle state that
 * refreshes stamina, the help button and Escape handling. Screen switches go through ChangeMenu,
 * which records the outgoing mode for back navigation, passes the new mode to each UIMenuCtrl, and
 * sets the gray mask, header title, dot parts and map visibility. Static helpers reach the live
 * object through Instance, which Awake sets and OnDestroy clears, so they do nothing while no main
 * menu exists.
 */
using UnityEngine;
using System;
using System.Text;

// @Data
using MasterDataRTD;
using CommunicationRTD;

using MENU_MODE = UIMainMenu.MENU_MODE;

/// <summary>
/// Main menu scene controller built on UIBase, whose Start, BaseUpdate and m_Mode it uses.
/// </summary>
public class MainMenu : UIBase 
{
	/// <summary>
	/// Overwritten by each Awake and nulled by OnDestroy, so the static helpers act on whichever
	/// MainMenu woke last.
	/// </summary>
	public static MainMenu Instance;


	/// <summary>
	/// Copied from ClientData.m_ComPlayerData in Update state 0; the display code below reads
	/// ClientData directly, not this field.
	/// </summary>
	[SerializeField]
	public CommunicationRTD.ComPlayerData m_ComPlayerData;

	//─────────────────────────────────

	public UICamera[]		m_Cameras;

	//─────────────────────────────────

	
	public UISprite			m_NoticeUnit;
	/// <summary>
	/// Each badge sprite pairs with the count label of the same name; DisplayPlayerInfo shows or
	/// hides both together.
	/// </summary>
	public UISprite			m_NoticeGacha;
	public UISprite			m_NoticeFriend;
	public UISprite			m_NoticePresent;

	/// <summary>
	/// Counts of 1 to 99 are written as digits; 100 or more is written as "+".
	/// </summary>
	public UILabel			m_UnitNum;
	public UILabel			m_GachaNum;
	public UILabel			m_FriendNum;
	public UILabel			m_PresentNum;

	/// <summary>
	/// Set from the player's rank in DisplayHeader.
	/// </summary>
	public MultiNumber		m_PlayerRank;
	//─────────────────────────────────
	
	public AnimationClip	m_Anim_IN;
	public AnimationClip	m_Anim_OUT;

    /// <summary>
    /// Static, so these outlive this component and are shared with other screens; nothing in this
    /// class writes them.
    /// </summary>
    public static QuestCategory           m_NowQuestCategory;
    public static MasterDataRTD.QuestMaster    m_SelectedQuest;
	public static CommunicationRTD.HelperData  m_HelperData;

	/// <summary>
	/// Written every idle frame by UpdateAP as remaining time, current/max text and the current/max
	/// ratio.
	/// </summary>
	public UILabel			m_LabelStaminaRemainTime;	// スタミナ
	public UILabel			m_LabelStamina;
	public UISlider			m_SliderStamina;

	public static bool		m_UnitSortSw = false;

    /// <summary>
    /// Read in Awake from the save restore state, only when ClientData.m_BattleWin is false. In
    /// Update state 1 it makes the download depend only on m_FirstDownload.
    /// </summary>
    public bool m_SaveRestore;

	/// <summary>
	/// Raised in Start when the master data changed. Idle state 100 consumes it to re-download
	/// through state 8000; state 3 just clears it after a battle win.
	/// </summary>
	public static bool		m_ForceBack;

	public Dialog_UnitMenu		m_DialogUnitMenu;

	//─────────────────────────────────

	[SerializeField] public Collider[]	m_TabColliders;
	/// <summary>
	/// HelperRequest deactivates entries 0 and 1, so the array needs at least two elements.
	/// </summary>
	public GameObject[]	m_HelperDialog;


	/// <summary>
	/// Both transforms get absolute Y positions and scales in Awake on the iPhone 5 display.
	/// </summary>
	[SerializeField] private Transform  m_BgTrans;
	[SerializeField] private Transform  m_ScreenTrans;

	public Dialog_AccessoryEquip m_DialogAcceEquip;


	//─────────────────────────────────

	public enum QuestCategory
	{
		Category_Normal = 0,	// ノーマル
		Category_Event,			// イベント
		Category_Special,		// スペシャル
	}

	//─────────────────────────────────

	public bool m_BackQuest = false;		//確認（クエスト)からの戻りあり

	/// <summary>
	/// Return-to-title confirmation opened in state 100 and polled by states 200 and 201;
	/// IsMenuChange also inspects it.
	/// </summary>
	private Dialog			m_Dialog;
	/// <summary>
	/// Found in CheckBackButton_ReturnTitleMenu by scanning m_MenuCtrls for an MMEtcMenu component,
	/// then cached.
	/// </summary>
	private MMEtcMenu		m_EtcMenu;

	/// <summary>
	/// Filled by LoadMapIconAtlas in Start with one slot per MapAtlasData.IconAtlas entry, and
	/// released in OnDestroy.
	/// </summary>
	public UIAtlas[]		m_MapIconAtlas;

	public Transform		m_FirstFieldIconTrans;
	public int				m_FirstFieldIndex;
	public Transform		m_FirstAreaIconTrans;
	public uint				m_FirstAreaIndex;

	public TutoArrowMenu	m_TutoArrowObj;

	/// <summary>
	/// While true, ClickMenuTitle_Back records the press in isLocalBack instead of navigating.
	/// </summary>
	public static bool		m_LocalBackDisable;
	public static bool		isLocalBack;
	/// <summary>
	/// Static, so it survives reloads of this scene. Set when the download phase ends;
	/// IsMenuChangeEnable refuses every switch until then.
	/// </summary>
	public static bool		m_FirstDownload;

	/// <summary>
	/// ChangeMenu copies the outgoing mode into both m_BeforeMode and the static m_BackMode before
	/// storing the new one.
	/// </summary>
	public MENU_MODE		m_MenuMode;
	public MENU_MODE		m_BeforeMode;
	public static MENU_MODE	m_BackMode;

	public UIPanel			m_PlayerInfo;
	public UIPanel			m_MenuTitle;
	public Transform		m_MenuTitleArrowScale;
	public Transform		m_MenuTitleLabelTrans;
	public UILabel			m_TitleLabel;
	public MessageScroll	m_UnderMessage;
	public GameObject		m_BackButton;
	public GameObject		m_HelpButton;
	public BoxCollider		m_HelpButtonCollider;
	public string			m_HelpKey;
	/// <summary>
	/// Taken in Awake. HelpEnable restores it whenever the button is shown, and SetHelpMoveY
	/// offsets from it.
	/// </summary>
	private Vector3			m_HelpButtonDefPos;

	public UIMenuCtrl[]		m_MenuCtrls;
	public Transform		m_PanelHeader;
	public UISprite			m_LeaderIcon;
	public Transform		m_IconTabbar;
	public Transform		m_UnitSort;
	public UILabel			m_UnitSortLabel;
	/// <summary>
	/// Set by ChangeMenu: true only for the unit-list style modes, where the sort label is also
	/// refreshed.
	/// </summary>
	public bool				m_UnitSortActive;

	[SerializeField] private Dialog			m_DialogSortType;
	[SerializeField] private UIWorldMap		m_WorldMap;
	[SerializeField] private UIFieldMap		m_FieldMap;
	[SerializeField] private UIScreenCloud	m_ScreenCloud;
	[SerializeField] private UISprite		m_GrayMask;
	/// <summary>
	/// Enabled together only for SELECT_AREA_EVENT, SELECT_QUEST and SELECT_HELPER.
	/// </summary>
	[SerializeField] private UISprite[]		m_DotParts;

	/// <summary>
	/// Global gate checked by IsMenuChangeEnable. Start leaves it false until the tutorial is
	/// complete.
	/// </summary>
	public bool				mb_ChangeEnable = true;
	
	//─────────────────────────────────

	public	void	CreateTutoUI()
	{
		// Instantiates the arrow once and only while the tutorial is incomplete. It starts hidden,
		// and ChangeMenu hides it again on every switch.
		if(ClientData.IsTutorialCompleat() == false && m_TutoArrowObj == null)
		{
			GameObject obj = Instantiate(Resources.Load("Prefab/UI/Tutorial/Menu/Tutorial_Arrow")) as GameObject;
			if( null != obj )
			{
				m_TutoArrowObj = obj.GetComponent<TutoArrowMenu>();
				m_TutoArrowObj.SetActive(false);
			}
		}
	}

	//===================================================
	//              メニューのアクティブ制御
	//===================================================
	public	void	SetTabActive(bool flag)
	{
		// No null check, so each entry of m_TabColliders has to be assigned.
		for(int i=0;i<m_TabColliders.Length;i++)
		{
			m_TabColliders[i].enabled = flag;
		}
	}

	//閉じるリクエストのクリア
	public void ClearCloseRequest()
	{
		// Skips null slots and resets only pending close requests; open requests are left alone.
		for( int i=0 ; i<m_MenuCtrls.Length ; ++i )
		{
			if( null == m_MenuCtrls[i] ) { continue; }
			if( m_MenuCtrls[i].closeRequest == true )
			{
				m_MenuCtrls[i].closeRequest = false;
			}
		}
	}

	// メニュー切り替え可能か？
	public	bool	IsMenuChangeEnable()
	{
		// Any one failing check vetoes the switch. The checks are: download done, resident effect
		// ended, no communication running, the global gate, at most one touch, no menu animating,
		// no talk playing, and every control settled.
		if( false == m_FirstDownload ) { return false; }
		if( false == Singleton<ResidentManager>.Instance.isEffectEnd ) { return false; }
		if( false == ComManager.IsEnd() ) { return false; }

		if( false == mb_ChangeEnable ) { return false; }

		// タッチ数チェック
		if( 1 < Input.touchCount ) { return false; }

		// アニメ数チェック
		if( UIMenuCtrl.m_CloseMenuCount > 0 || UIMenuCtrl.m_OpenMenuCount > 0 ) { return false; }

		// The talk manager may be absent; only a live one that has not ended blocks the switch.
		if( null != Singleton<UITalkManager>.Instance ) {
			if( false == Singleton<UITalkManager>.Instance.IsEnd() ) { return false; }
		}

		// メニュー内のアクティブチェック
		for( int i=0 ; i<m_MenuCtrls.Length ; ++i )
		{
			if( null == m_MenuCtrls[i] ) { continue; }
			// A control marked inactive whose GameObject is still active blocks, as do pending
			// open or close requests and a close wait.
			if( false == m_MenuCtrls[i].menuActive ) {
				if( m_MenuCtrls[i].gameObject.activeSelf ) {
					return false;
				}
			}
			if( m_MenuCtrls[i].closeRequest ) { return false; }
			if( m_MenuCtrls[i].openRequest ) { return false; }
			if( m_MenuCtrls[i].waitClose ) { return false; }
		}

		return true;
	}

	// 戻るボタン一時ロックのセット
	public static void SetLocalBackButton(bool sw)
	{
		// Always clears isLocalBack, so a press recorded under an earlier lock does not carry
		// over.
		isLocalBack = false;
		m_LocalBackDisable = sw;
	}

	//===================================================

	//===================================================
	//			Startとか
	//===================================================

	void Awake()
	{
		// Published before anything else so every static helper below can reach this object.
		Instance = this;

		// リストア機能使用時の状態を取得してクリアする
		if( false == ClientData.m_BattleWin )
		{
			// Restore state is read and then cleared, so it affects only this load. After a battle
			// win it is untouched and m_SaveRestore keeps its serialized value.
			m_SaveRestore = SaveDataManager.CheckGameRestoreActive();
			SaveDataManager.SaveFuncGameRestoreClear();
		}

		// ipho5のセットアップ
		// ここにしないとUI調整後の描画で動いてしまう
		if( SystemUtility.is_iPhone5_Display() )
		{
			// スキンモード対応済みPanelの子オブジェクトを上にどかして帳尻りをあわせ
			SystemUtility.MovePos_Y( m_PlayerInfo.gameObject.transform, 88f );
			// GetComponentsInChildren returns the root and all descendants, so the parent test
			// limits the 88-unit shift to direct children of the title panel.
			Transform[] childRootAry = m_MenuTitle.gameObject.transform.GetComponentsInChildren<Transform>();
			foreach( Transform childRoot in childRootAry ) {
				if( childRoot.transform.parent == m_MenuTitle.transform ) {
					SystemUtility.MovePos_Y( childRoot, 88f );
				}
			}

			// The tab bar moves down by the same 88 units the header content moved up.
			SystemUtility.MovePos_Y( m_IconTabbar.gameObject.transform, -88f );


			// 背景画像は調整
			SystemUtility.SetPos_Y(m_BgTrans, -11);
			// Unlike the shifts above, these set absolute Y positions and scales on the background
			// and screen transforms.
			SystemUtility.SetScal_Y(m_BgTrans, 982f);

			SystemUtility.SetPos_Y(m_ScreenTrans, 568);
			SystemUtility.SetScal_Y(m_ScreenTrans, 1136f);
		}

		// ヘルプボタンの初期座標を取っておく
		m_HelpButtonDefPos = m_HelpButton.transform.localPosition;
	}
	/// <summary>
	/// Clearing Instance makes the static helpers no-ops once this scene is gone.
	/// </summary>
	void OnDestroy()
	{
		// マップアイコンアトラス削除
		DeleteMapIconAtlas();

		Instance = null;
	}
	//===================================================
	private void	Init()
	{

	}

	//===================================================

	public	bool	ChangeMenu( MENU_MODE nextMode , bool force = false )
	{
		// Non falls back to WORLD_MAP, UNIT_DETAIL becomes its iPhone 5 variant on that display,
		// and BACK resolves to m_BackMode. All this happens before the same-mode check, so BACK to
		// the current screen is rejected too.
		if( MENU_MODE.Non == nextMode )
		{
			nextMode = MENU_MODE.WORLD_MAP;
		}

		// iPhone5用変換
		if( MENU_MODE.UNIT_DETAIL == nextMode )
		{
			if( SystemUtility.is_iPhone5_Display() )
			{
				nextMode = MENU_MODE.UNIT_DETAIL_IPHONE_5;
			}
		}

		if(nextMode == MENU_MODE.BACK)
		{
			nextMode = m_BackMode;
		}
		
		// force skips the same-mode rejection, the pending-animation check and the selection
		// sound. It can therefore re-enter the current mode or switch while menus still animate.
		if( false == force )
		{
			// 同じ画面に変更しようとしてる場合は、変更しない
			if( m_MenuMode == nextMode )
			{
				return false;// 画面遷移しない
			}

			// 現在進行中のアニメ関係があるか
			if( false == CheckMenuChange() )
			{
				return false;// 画面遷移しない
			}

			// モード変更時にモードごとにSE鳴動処理
			if( EnableChangeMenuSE(m_MenuMode) )
			{
				// Whether the sound plays is decided by the control owning the outgoing mode, not
				// the incoming one.
				PlaySE_SELECT();
			}
		}

		// Example: going from UNIT_MENU to UNIT_VIEW sets both m_BeforeMode and m_BackMode to
		// UNIT_MENU, so MenuBack returns there. Only one step of history is kept.
		m_BeforeMode = m_MenuMode;
		m_BackMode = m_MenuMode;
		m_MenuMode = nextMode;

		//----------------------------
		// ソートボタン表示︙

		if(m_MenuMode == MENU_MODE.UNIT_VIEW || m_MenuMode == MENU_MODE.UNIT_SELL || m_MenuMode == MENU_MODE.UNIT_EVO_BASE ||
		   m_MenuMode == MENU_MODE.UNIT_UNION_BASE || m_MenuMode == MENU_MODE.UNIT_SPCOMP_BASE ||
		   m_MenuMode == MENU_MODE.UNIT_EVO_LIST || m_MenuMode == MENU_MODE.UNIT_UNION_LIST || m_MenuMode == MENU_MODE.UNIT_SPCOMP_LIST ||
		   m_MenuMode == MENU_MODE.UNIT_PARTY_LIST || m_MenuMode == MENU_MODE.FRIEND_LIST_SELECT_PRESENT || m_MenuMode == MENU_MODE.UNIT_ACCESSORY_CONVERT ||
		   m_MenuMode == MENU_MODE.UNIT_ACCESSORY_EQUIP_BASE)
		{
			// The modes that list units, plus friend present selection and the accessory screens,
			// refresh the sort label from the current sort kind.
			UpdateBtnSort();
			m_UnitSortActive = true;
		}
		else
		{
			m_UnitSortActive = false;
		}
   
		//----------------------------
		// 各メニューの移動時間処理
		for(int i=0;i<m_MenuCtrls.Length;i++)
		{
            if(m_MenuCtrls[i] == null)
            {
                continue;
            }
			// Every non-null control gets the new mode, including the one being left.
			m_MenuCtrls[i].ChangeMenuMode(m_MenuMode);
		}

		//----------------------------
		// プレイヤー情報バーの表示切り替え
		if(m_MenuMode != MENU_MODE.DOWNLOAD)
		{
			// Outside the download screen the tabs are enabled. The badges and header are also
			// refreshed, except on the unit detail and common gacha screens.
			if( MENU_MODE.UNIT_DETAIL != m_MenuMode &&
				MENU_MODE.UNIT_DETAIL_IPHONE_5 != m_MenuMode &&
				 MENU_MODE.GACHA_COMMON != m_MenuMode)
			{
				DisplayPlayerInfo();
			}
			SetTabActive(true);
		}
		else
		{
			SetTabActive(false);
		}

		// The defaults are no gray mask, a visible header title and no dot parts; the switch below
		// only overrides them per mode.
		bool bGrayMaskEnable = false;	// 背景の灰色マスクの表示有無
		bool bTitleSetEnable = true;	// ヘッダ見出しの表示有無
		bool bDotActive = false;		// メニューモードのドット絵の表示有無（下メニューのひとつを選択中など）

		switch(m_MenuMode)
		{
		// 背景の灰色マスクを表示し、ヘッダ見出しの表示をOFF
		case MENU_MODE.QUEST_RESULT:
		case MENU_MODE.LOGIN:
		case MENU_MODE.UNIT_OVER:
		case MENU_MODE.FRIEND_REQUEST:
			bGrayMaskEnable = true;
			bTitleSetEnable = false;
			break;
		// 背景の灰色マスクの表示有無をOFF
		case MENU_MODE.UNIT_MENU:
		case MENU_MODE.SHOP_MENU:
		case MENU_MODE.GACHA_MENU:
		case MENU_MODE.FRIEND_MENU:
		case MENU_MODE.ETC_MENU:
		case MENU_MODE.SELECT_AREA:
			break;
		// メニューモードのドット絵の表示有無をON
		case MENU_MODE.SELECT_AREA_EVENT:
		case MENU_MODE.SELECT_QUEST:
		case MENU_MODE.SELECT_HELPER:
			bGrayMaskEnable = true;
			bDotActive      = true;
			bTitleSetEnable = false;
			break;

		// 背景の灰色マスクを表示し、ヘッダ見出しの表示をOFF
		case MENU_MODE.QUEST_CONFIRM:
		case MENU_MODE.QUEST_CONFIRM_6:
			bGrayMaskEnable = true;
			bTitleSetEnable = false;
			break;

		// マップ上で、ヘッダ見出しの表示をOFF
		case MENU_MODE.WORLD_MAP:
		case MENU_MODE.FIELD_MAP:
			bTitleSetEnable = false;
			break;
		case MENU_MODE.UNIT_DETAIL_IPHONE_5:
		case MENU_MODE.UNIT_DETAIL:
			// Unit detail inherits the current gray mask state instead of setting one.
			bGrayMaskEnable  = m_GrayMask.enabled;	// 元の表示状態をそのまま引き継ぎ
			bTitleSetEnable = false;				// ヘッダ見出しの表示をOFF
			break;
		default:
			break;
		}

		// 灰色マスク＆ドット配置有効状態セット
		m_GrayMask.enabled = bGrayMaskEnable;

        MMHeaderController.SetVisible_TitleBG( bTitleSetEnable );		// ヘッダ見出しの表示

        // しっぽドット
		for( int idot=0 ; idot<m_DotParts.Length ; ++idot ) {
			m_DotParts[idot].enabled = bDotActive;
		}


		// 背景マップアイコンのOFF・ON
		bool bWorldActive = false;	// ワールドマップ表示有無
  		// When bUseWHDSwitch is false, both map visibilities are left as they are. The quest-flow
  		// modes show the last used map, and any other mode hides both.
  		bool bFieldActive = false;
		bool bUseWHDSwitch = true;	// WHDスイッチ制御を使用.
		switch(m_MenuMode)
		{
		case MENU_MODE.QUEST_RESULT:
		case MENU_MODE.FRIEND_REQUEST:
		case MENU_MODE.SELECT_AREA_EVENT:
		case MENU_MODE.SELECT_QUEST:
		case MENU_MODE.SELECT_HELPER:
		case MENU_MODE.QUEST_CONFIRM:
		case MENU_MODE.QUEST_CONFIRM_6:
			// Exactly one map is shown, chosen by ClientData.m_useLastMapWorld.
			bWorldActive = ClientData.m_useLastMapWorld;
			bFieldActive = !ClientData.m_useLastMapWorld;
			break;
		case MENU_MODE.LOGIN:
		case MENU_MODE.WORLD_MAP:
  		case MENU_MODE.FIELD_MAP:
		case MENU_MODE.UNIT_DETAIL_IPHONE_5:
		case MENU_MODE.UNIT_DETAIL:	// ★ここにダイアログを加えるとダイアログ表示時にマップ位置が戻ってしまう
			bUseWHDSwitch = false;
			break;
		}

		if(bUseWHDSwitch)
		{
			UIWorldMap.SetVisible(bWorldActive);
			UIFieldMap.SetVisible(bFieldActive);
		}

        // 状態が変わったのでTutoArrowを見えなくする
        if (!ClientData.IsTutorialCompleat() && m_TutoArrowObj != null)
        {
            m_TutoArrowObj.SetActive(false);
        }

		return	true;
	}

	// 見出しの表示ON/OFF
	public void SetModeTitleActive(bool sw)
	{
		// SetActive is called only when the state actually changes.
		if( sw )
		{
			if (!m_MenuTitle.gameObject.activeSelf)
			{
				m_MenuTitle.gameObject.SetActive(true);
			}
		}
		else
		{
			if (m_MenuTitle.gameObject.activeSelf)
			{
				m_MenuTitle.gameObject.SetActive(false);
			}
		}
	}


	//===================================================
	// Updateとか
	//===================================================
	//---------------------------------------------------
	protected override void Start()
	{
		// Multi-touch is turned off on every UI camera before anything else.
		foreach(UICamera cam in m_Cameras)
		{
			cam.allowMultiTouch = false;
		}


		// マスターのバージョンが違った場合は強制でタイトルに戻す
		if( ClientData.mb_UpdateMaster )
		{
			// The master flag is consumed here so the forced return happens once; the effect is
			// carried out later by Update.
			m_ForceBack = true;
			ClientData.mb_UpdateMaster = false;

		}

		// ポップ数を無条件0にする
		if( 0 != UIMenuCtrl.m_CloseMenuCount ) { UIMenuCtrl.m_CloseMenuCount = 0; }

		// マップアイコンアトラス読み込み
		LoadMapIconAtlas();

		// マップは最初に有効化だけしておき、ログインフェーズで表示だけ切る.(1フレで切るとチラつく対策)
		if( null != m_WorldMap ) { m_WorldMap.gameObject.SetActive(true); }
		if( null != m_FieldMap ) { m_FieldMap.gameObject.SetActive(true); }

		// 雲スクリプトをONにする
		if( null != m_ScreenCloud ) { m_ScreenCloud.gameObject.SetActive( true ); }

		// 下メニューの灰色マスク・ドット
		if( null != m_GrayMask ) {
			// The mask object is activated but its sprite disabled, so ChangeMenu only has to
			// toggle enabled.
			m_GrayMask.gameObject.SetActive(true);
			m_GrayMask.enabled = false;
		}
		if( null != m_DotParts ) {
			for( int idot=0 ; idot<m_DotParts.Length ; ++idot ) {
				m_DotParts[idot].enabled = false;
			}
		}

		// base.Start runs after the maps, clouds, mask and dots are active.
		base.Start();

		// Until the tutorial is complete, IsMenuChangeEnable refuses every switch.
		if( ClientData.IsTutorialCompleat() ){
			mb_ChangeEnable = true;
		}else{
			mb_ChangeEnable = false;
		}
	}

	/// <summary>
	/// Start resets only the close counter; this also zeroes the open counter.
	/// </summary>
	public static	void	InitializeStaticParam()
	{
		//ポップ数を無条件0にする
		UIMenuCtrl.m_CloseMenuCount = 0;
		UIMenuCtrl.m_OpenMenuCount = 0;
	}

	/// <summary>
	/// Logical help state. It can be false while the button is still visible playing its out
	/// animation, which UpdateHelpButton waits for before hiding it.
	/// </summary>
	private bool m_HelpButtonEnable = true;

	/// <summary>
	/// Reused every idle frame by UpdateAP to build the stamina strings.
	/// </summary>
	private StringBuilder m_sb = new StringBuilder(50);

    //---------------------------------------------------
	static GlobalDefines.E_TUTO_NEW_500 m_TutoNewFlow = GlobalDefines.E_TUTO_NEW_500.MAX;
    /// <summary>
    /// Current tutorial steps, static so they persist with the other shared flags. MAX means no
    /// step, and state 3 resets both to MAX on a normal entry.
    /// </summary>
    static GlobalDefines.E_TUTO_EXI_500 m_TutoExiFlow = GlobalDefines.E_TUTO_EXI_500.MAX;
	public static GlobalDefines.E_TUTO_NEW_500 curTutoFlow_New
	{
		get{ return m_TutoNewFlow; }
		set{ m_TutoNewFlow = value; }
	}
    public static GlobalDefines.E_TUTO_EXI_500 curTutoFlow_Exi
	{
		get{ return m_TutoExiFlow; }
		set{ m_TutoExiFlow = value; }
	}

	//---------------------------------------------------

	protected void Update()
	{
		// State 0 prepares sound and unloads assets, and 1 decides whether to download. States 2–5
		// activate the controls, pick the first screen and fade in, and 100 is idle. States
		// 200–203 return to the title, 5000–5003 run the first download, and 8000–8002 a forced
		// re-download.
		if( false == BaseUpdate() ) { return; }	// 継承ダイアログ処理したらリターン

		switch( m_Mode )
		{
		case 0:

			m_ComPlayerData = ClientData.m_ComPlayerData;

			// BGM
			if(Singleton<SoundManager>.Instance != null)
			{
				if(!Singleton<SoundManager>.Instance.GetOptionBGM())
				{
					Singleton<SoundManager>.Instance.StopAllBGM();
				}
				// BGM is stopped when the option is off, but loading and PlayBGM still run either
				// way.
				Singleton<SoundManager>.Instance.LoadBGM(SoundManager.BGMID.BGMIDSetting, 6);
				Singleton<SoundManager>.Instance.PlayBGM(SoundManager.BGMID.BGMIDSetting);
			}

			// Controls count as uninitialized until state 3 finishes. Bundles and unused resources
			// are unloaded before the menus load.
			UIMenuCtrl.m_Initialized = false;
			Singleton<AssetBundleLoader>.Instance.UnloadAsset(0, false);
			Resources.UnloadUnusedAssets();
			
			m_Mode ++;
			break;

		case 1:

			// While restoring a save or in battle, only a missing first download triggers the
			// download. Otherwise the download also runs when ClientData.isDownload is false.
			if(m_SaveRestore || ClientData.m_Battling)
			{
				if(!m_FirstDownload)
				{
					DownLoadScreen();
					// Jumps to the download chain, which ends by returning to state 2.
					m_Mode = 5000;
					break;
				}
			}
			else if(!ClientData.isDownload || !m_FirstDownload)
			{
				DownLoadScreen();
				m_Mode = 5000;
				break;
			}

            // ダウンロード終了復帰時に、ディレイチェックのロック有効.
			ComManager.m_DelayDialogLock = false;

			ResidentManager.SetDialogCollider( false );

			// Not forced, so it is dropped if the mode is already SELECT_AREA or menu animations
			// are pending.
			ChangeMenu(MENU_MODE.SELECT_AREA , false);
			m_FirstDownload = true;
			m_Mode ++;
			break;
		
		case 2:
		
			// クエスト受注可能状態をセットアップ
			UtilQuest.QuestActiveCheckInitialize();

			// Each control gets this as its parent and is activated and reset. State 3 deactivates
			// them again, so each stays active for one Update frame.
			for(int i = 0; i < m_MenuCtrls.Length; i ++)
			{
                if(m_MenuCtrls[i] == null)
                {
                    continue;
                }
				m_MenuCtrls[i].GetComponent<UIBase>().parentUI = this;
				m_MenuCtrls[i].SetActive(true);
				m_MenuCtrls[i].Reset();
			}
			
			m_Mode ++;
		
			break;
		
		// ダウンロード後のユニットアイコンの読み込みを開始
		case 3:
            // Icons are readied for every unit master entry; a null master list is skipped.
            if (ClientData.m_UnitMaster != null)
            {
                for (int i = 0; i < ClientData.m_UnitMaster.Length; ++i)
                {
                    ClientData.m_UnitMaster[i].ReadyIcons();
                }
            }

			for(int i = 0; i < m_MenuCtrls.Length; i ++)
			{
                if(m_MenuCtrls[i] == null)
                {
                    continue;
                }
				// Pending requests are cleared so none carries over from the activation frame.
				m_MenuCtrls[i].SetActive(false);
                m_MenuCtrls[i].openRequest = false;
                m_MenuCtrls[i].closeRequest = false;
			}

			UIMenuCtrl.m_Initialized = true;
            
            Util.GcCollect();

			// After a won battle the result screen is forced and any pending force-back is
			// dropped. Otherwise the tutorial steps reset and LOGIN is forced.
			if(ClientData.m_BattleWin)
			{
				if(m_ForceBack)
				{
					m_ForceBack = false;
				}
				ChangeMenu(MENU_MODE.QUEST_RESULT , true);	// Battleから戻ったらクエスト結果コメント画面
			}
			else
			{

				// チュートリアル完了しているか
				bool isTutorialCompleat = ClientData.IsTutorialCompleat();
				// 容量オーバーか
				bool isUnitOver = MMUnitOver.CheckUnitOver();

				// The cloud fade-in runs only off the event list, with the tutorial complete and
				// unit storage not over capacity.
				if (ClientData.m_useLastEventList == false)
				{
					if (isTutorialCompleat && isUnitOver == false)
					{
						// 初回起動時はFadeInメソッドを使用しないので
						// ここで雲フェードインさせる
						m_ScreenCloud.SetFadeIn();
					}
				}

				Debug.LogWarning (">TutorialFlag SetUp!!!!" );

				// チュートリアルのフローを初期化
				curTutoFlow_New			= GlobalDefines.E_TUTO_NEW_500.MAX;
				curTutoFlow_Exi			= GlobalDefines.E_TUTO_EXI_500.MAX;

				ChangeMenu(MENU_MODE.LOGIN , true);	// ログインボーナスから始める
			}
			m_Mode ++;
			break;

		case 4:
			if(m_MenuMode != MENU_MODE.QUEST_RESULT)	// 結果から戻ってくる時はゲームスタートから連続したフェードなので、ここではフェードインしない.
			{
				Singleton<ResidentManager>.Instance.FadeIn(GlobalDefines.FadeTime_InMainMenu);
			}
			m_Mode ++;
			break;

		case 5:
			// Waits for the resident fade to end, then enters idle state 100.
			if(Singleton<ResidentManager>.Instance.isEffectEnd)
			{
				m_Mode = 100;
			}
			break;
		
		case 200://ダイアログの結果待ち
			// A vanished dialog counts as no answer and returns to idle.
			if(m_Dialog == null)
			{
				m_Mode = 100;
				m_Dialog = null;
				return;
			}
		
			// Yes starts closing the dialog and moves to 201. No drops it and returns to idle. No
			// answer keeps polling.
			if(m_Dialog.button == DlgButton.Ok)
			{
				m_Mode = 201;//はいを押した時
				m_Dialog.CloseRequest();
			}
			else if(m_Dialog.button == DlgButton.Cancel)
			{
				m_Mode = 100;//いいえを押した時
				m_Dialog = null;
			}
			break;
		
		case 201:
			// Once the dialog has deactivated, a 0.5 s fade-out starts and every control is paused
			// so none reacts during it.
			if(m_Dialog.dmode == Dialog.Mode.Deactive)
			{
				m_Mode = 202;
				Singleton<ResidentManager>.Instance.FadeOut(0.5f , false);
				foreach(UIMenuCtrl ctrl in m_MenuCtrls)
				{
                    if(ctrl == null)
                    {
                        continue;
                    }
                    ctrl.m_Pause = true;
				}
			}
			break;
		
		// After the fade the title scene is loaded, and state 203 idles until the scene changes.
		case 202:
			if(Singleton<ResidentManager>.Instance.isEffectEnd)
			{
				m_Mode = 203;
				SceneManager.ChangeScene(GlobalDefines.SCENE_INDEX.TITLE , false);
			}
			break;
		case 203:// タイトルに戻るメニュー後の待ち
			break;

		case 5000:
			//ダウンロードのみ
			SaveDataManager.Load();
			
			// With no UUID in the save there is no account to download for, so the title scene is
			// loaded instead.
			if(SaveDataManager.m_UUID == SaveDataManager.UUID_NA)
			{
				SceneManager.ChangeScene(GlobalDefines.SCENE_INDEX.TITLE , false);
				break;
			}
			
			ComManager.StartDownloadCoroutine();
			// Requests handed to the download coroutine in this order.
			ComManager.COMQ[] comq = {
				ComManager.COMQ.SESSION,ComManager.COMQ.MASTER,
				ComManager.COMQ.UNIT,ComManager.COMQ.FRIEND,ComManager.COMQ.PRESENT,
				ComManager.COMQ.SEND_FLAGS,ComManager.COMQ.SEND_FAVORITE,ComManager.COMQ.SEND_QUESTNEWFLAGS};

			StartCoroutine(Singleton<ComManager>.Instance.Coroutine_Download(comq, false));
			
			m_Mode ++;
			break;

		case 5001:
			// Until the coroutine ends, the loading message shows current/max master loads each
			// frame, for example "Loading...\n3/10".
			if(Singleton<ComManager>.Instance.m_CoroutineDownloadEnd)
			{
				ComManager.EndDownloadCoroutine();
				
				//共通データ
				Singleton<CommonDataAssetBundleManager>.Instance.SetRequestAfterGetMaster();
				m_Mode ++;
			}
			else
			{
				int cur = Singleton<ComManager>.Instance.getCurMDBLoadCount;
				int mx = Singleton<ComManager>.Instance.getMaxMDBLoadCount;
				
				string str = "Loading...\n" + cur.ToString() + "/" + mx.ToString();
				Singleton<ResidentManager>.Instance.SetLoadingMessage(str);
			}
			break;
		
		case 5002:
			// After the common bundles load, the party is rebuilt from the unit list so the cutin
			// requests cover every party.
			if(!Singleton<CommonDataAssetBundleManager>.Instance.IsLoading())
			{
				Singleton<CommonDataAssetBundleManager>.Instance.SetupAfterGetMaster();
				
				//自分のカットインもここで読んでおきます
				ClientData.CreateUnitPartyFromUnitList(null);
				Singleton<CutinAssetBundleManager>.Instance.SetRequestByAllParty(CutinAssetBundleManager.UseType.PARTY);
				m_Mode ++;
			}
			break;
			
		case 5003:
			if(!Singleton<CutinAssetBundleManager>.Instance.IsLoading())
			{
				//データとは関係ないですが、現在の自分のパーティのカットイン顔テクスチャ生成
				Singleton<ResidentManager>.Instance.CreatePartyCutinTexure();
				
				//不要なカットインを解放
				Singleton<CutinAssetBundleManager>.Instance.ReleaseUnusedPartyCutin();
				
				m_FirstDownload = true;
				
				ResidentManager.SetDialogCollider( false );

				DisplayPlayerInfo();
				
				// Returns to state 2 so the controls initialize with the new data.
				m_Mode = 2;
			}
			break;
		
		// Reached from idle through m_ForceBack after DownLoadScreen. It starts only once every
		// closing menu has finished, and passes a one-element request array holding the enum's
		// default value.
		case 8000:
			// メニューが閉じきってから再ダウンロード
			if( UIMenuCtrl.m_CloseMenuCount == 0 )
			{
				ComManager.StartDownloadCoroutine();
				// The end flag is cleared first so state 8001 does not see an earlier download's
				// completion.
				Singleton<ComManager>.Instance.m_CoroutineDownloadEnd = false;
				ComManager.COMQ[] comq2 = new ComManager.COMQ[1];
				
				StartCoroutine( Singleton<ComManager>.Instance.Coroutine_Download(comq2) );
				m_Mode ++;
			}
            break;
		case 8001:
			if(Singleton<ComManager>.Instance.m_CoroutineDownloadEnd)
			{
				ComManager.EndDownloadCoroutine();
				
				//共通データ
				Singleton<CommonDataAssetBundleManager>.Instance.SetRequestAfterGetMaster();
				m_Mode ++;
			}
			else
			{
				int cur = Singleton<ComManager>.Instance.getCurMDBLoadCount;
				int mx = Singleton<ComManager>.Instance.getMaxMDBLoadCount;
				
				string str = "Loading...\n" + cur.ToString() + "/" + mx.ToString();
				Singleton<ResidentManager>.Instance.SetLoadingMessage(str);
			}
			break;
		// Unlike 5002–5003, no party or cutin bundle request is made and the controls are not
		// re-initialized. After the refresh, a non-forced switch to LOGIN is made and the state
		// returns directly to idle.
		case 8002:
			if(!Singleton<CommonDataAssetBundleManager>.Instance.IsLoading())
			{
				//データとは関係ないですが、現在の自分のパーティのカットイン顔テクスチャ生成
				Singleton<ResidentManager>.Instance.CreatePartyCutinTexure();
				
				//不要なカットインを解放
				Singleton<CutinAssetBundleManager>.Instance.ReleaseUnusedPartyCutin();
				
				m_FirstDownload = true;
				
				ResidentManager.SetDialogCollider( false );
				
				DisplayPlayerInfo();
				
				ChangeMenu(MENU_MODE.LOGIN , false);	// ログインボーナスから始める
				
				DisplayPlayerInfo();
				m_Mode=100;
			}
			break;
		// Idle: every frame recovers stamina in ClientData and redraws it, then handles the help
		// button, Escape and a pending force-back.
		case 100:
            // スタミナ更新
            ClientData.RecoverPlayerAP();
            UpdateAP();

// ヘルプボタン表示更新
UpdateHelpButton();

			// 戻るボタン対策
			if( m_BackButton.activeSelf )
			{
				// マルチタッチ回避（2本指とかでもバックしてタイトルに戻れてしまう）
				// 下にダイアログがある場合もスルー（Androidダイアログで戻っても、メニュー
				// を閉じてしまう不具合発生）
				// 他のメニュー移動中ではないこと
				if ( false == Singleton<ResidentManager>.Instance.m_DialogCollider.enabled )
				{
					if( null == Singleton<UITalkManager>.Instance || Singleton<UITalkManager>.Instance.IsEnd() )
					{
						// touchCount must be zero, so even a single finger on the screen
						// suppresses the key.
						if( Input.GetKeyDown(KeyCode.Escape) && Input.touchCount == 0 )
						{
							ClickMenuTitle_Back();
						}
					}
				}
			}

			// 戻るボタンを｢未/戻/GAME｣で押すと｢タイトルに戻る｣メニューが出る
			if( CheckBackButton_ReturnTitleMenu() )
			{
				// With no back button shown, Escape opens a yes/no return-to-title dialog and
				// moves to state 200. Returning at once defers the force-back check to the next
				// idle frame.
				if( Input.GetKeyDown(KeyCode.Escape) && IsMenuChangeEnable() )
				{
					m_Dialog = Dialog.Open2B("DLG_RETURN_TITLE", "BTN_HAI", "BTN_IIE", true);
					if(m_Dialog != null)
					{
						m_Mode = 200;
						return;
					}
				}
			}

			// 強制的にスタートに戻す
			if( m_ForceBack ) {
				// Cleared before acting so the re-download starts once; DownLoadScreen forces the
				// DOWNLOAD mode first.
				m_ForceBack = false;
				DownLoadScreen();
				m_Mode = 8000;
			}
			break;

		case 9000:
            // Restarts the first-download chain.
            m_Mode = 5000;
			break;
		}
		
	}
	
	private void UpdateAP()
	{
		// A zero maximum leaves the stamina display untouched and keeps the slider division below
		// from dividing by zero.
		if(ClientData.m_ComPlayerData.max_action_point == 0)
		{
			return;
		}
		
		// Remaining seconds are truncated to int and split into minutes and seconds; 125 s gives 2
		// and 5, each passed to MakeNumberString with 2.
		int remain = (int)ClientData.m_APRecoverRemainSecond;
		
		m_sb.Length = 0;
		UIUtil.MakeNumberString(m_sb, remain / 60, 2);
		m_sb.Append(":");
		UIUtil.MakeNumberString(m_sb, remain % 60, 2);
		m_LabelStaminaRemainTime.text = m_sb.ToString();
		
		m_sb.Length = 0;
		m_sb.Append(ClientData.m_ComPlayerData.action_point).Append("/").Append(ClientData.m_ComPlayerData.max_action_point);
		m_LabelStamina.text = m_sb.ToString();
		
		// Float ratio of current to maximum stamina, for example 30/120 gives 0.25.
		m_SliderStamina.sliderValue = ((float)ClientData.m_ComPlayerData.action_point)/((float)ClientData.m_ComPlayerData.max_action_point);
	}
	
	/// <summary>
	/// SendMessage calls UpdateExp on the header object's components, and Unity logs an error if
	/// none has that method.
	/// </summary>
	private void UpdateEXP()
	{
		// ヘッダにEXP表示の更新を通知
		m_PanelHeader.SendMessage("UpdateExp");
	}

	// Header表示
	public void DisplayHeader()
	{
		// ヘッダー内のLabelを取得して設定する
		UILabel[] labels = m_PanelHeader.GetComponentsInChildren<UILabel>();
		// Labels are matched by GameObject name, so renaming them in the prefab stops their update
		// without an error.
		for(int i=0;i<labels.Length;i++)
		{
			if(labels[i].name == "Label_username")
			{
				labels[i].text = ClientData.m_ComPlayerData.user_name;
			}
			else if(labels[i].name == "Label_quartz")
			{
				// {0,2} right-aligns the paid point total in at least two characters, so 5 becomes
				// " 5".
				labels[i].text = string.Format("{0,2}" , ClientData.m_ComPlayerData.total_paid_point);
			}
			else if(labels[i].name == "Label_coin")
			{
				labels[i].text = Util.GetCommnaFormatString(ClientData.m_ComPlayerData.game_money);
			}
		}
		
		// ランク
		m_PlayerRank.SetNumber((int)ClientData.m_ComPlayerData.rank);
		
		// リーダー設定
		bool loaded = (Singleton<CutinAssetBundleManager>.Instance == null || !Singleton<CutinAssetBundleManager>.Instance.IsLoading()) ? true : false;
        ClientData.SetupLeader();
        if (ClientData.m_PlayerLeaderUnit != null)
        {
			// While cutin bundles are still loading, the previous leader icon is kept.
			if(loaded)
			{
				string pick_img = null;
				UIAtlas atlas = null;
				// Atlas and sprite are cleared before the lookup, so they end up as whatever
				// GetCutinFaceSpriteInfo returns through its out values.
				m_LeaderIcon.atlas = null; 
				m_LeaderIcon.spriteName = string.Empty;
				Singleton<ResidentManager>.Instance.GetCutinFaceSpriteInfo(ClientData.m_PlayerLeaderUnit.master.flag_no, out pick_img, out atlas);
				m_LeaderIcon.atlas = atlas;
				m_LeaderIcon.spriteName = pick_img;
				m_LeaderIcon.MakePixelPerfect();
			}
        }
        
		// UpdateAP sets m_SliderStamina. The loop below sets any header slider named bar_Stamina,
		// with its own fallback of 0 for a zero maximum.
		UpdateAP();
		UpdateEXP();
		
		// ヘッダー内のスライダーを取得して設定する
		UISlider[] sliders = m_PanelHeader.GetComponentsInChildren<UISlider>();
		for(int i=0;i<sliders.Length;i++)
		{
			if(sliders[i].name == "bar_Stamina")
			{
				if(ClientData.m_ComPlayerData.max_action_point > 0)
				{
					sliders[i].sliderValue = (float)ClientData.m_ComPlayerData.action_point/(float)ClientData.m_ComPlayerData.max_action_point;
				}
				else
				{
					sliders[i].sliderValue = 0;
				}
			}
			else if(sliders[i].name == "bar_EXP")
			{
				MasterDataRTD.UserRankMaster[] master = ClientData.GetUserRankMaster();
				if(master != null)
				{
					// The row searched is rank + 1, and its rank is positive whenever rank is not
					// negative. The bar then shows exp_cur/exp_next, for example 40/160 gives
					// 0.25; with no matching row the slider stays unchanged.
					int userrank = (int)ClientData.m_ComPlayerData.rank+1;
					int cur = 0;
					float rate = 0f;
					for(int j=0;j<master.Length;j++)
					{
						if(master[j].rank == userrank)
						{
							cur = master[j].rank;
							
							if(cur > 0)
							{
								//必要なキャラEXPからの計算のため、そのままuser_cur/user_nextにしない
								rate = ((float)ClientData.m_ComPlayerData.exp_cur)/((float)ClientData.m_ComPlayerData.exp_next);
							}
							
							sliders[i].sliderValue = rate;
							break;
						}
					}
				}
			}
		}
		
		// ログインボーナス表示の更新
		m_PanelHeader.SendMessage("UpdateLoginBonus");
	}

	// ユーザー情報表示
	public void DisplayPlayerInfo()
	{
		//----------------------
		// ユニット
		if(null != m_NoticeUnit && null != m_UnitNum )
		{
			//ユニット新着数を取得数から直接持つように変更
			int num = 0;
			// The count is the size of the save's new-flag collection, but only while the player
			// owns at least one unit.
			if(ClientData.m_PlayerUnits != null && ClientData.m_PlayerUnits.Count > 0 && SaveDataManager.m_PlayerUnitNewFlag != null)
			{
				num = SaveDataManager.m_PlayerUnitNewFlag.Count;
			}
			// Written before the branch so the label reads 0 when hidden.
			m_UnitNum.text  = string.Empty+num;
			
			if( num > 0 )
			{
				if(num < 100)
				{
					m_UnitNum.text  = string.Empty+num;
				}
				else
				{
					m_UnitNum.text = "+";
				}
				m_NoticeUnit.enabled = true;
				m_UnitNum.enabled = true;
			}
			else
			{
				m_NoticeUnit.enabled = false;
				m_UnitNum.enabled = false;
			}
		}

		//----------------------
		// ガチャチケット（友情ポイントから換算）
		if( null != m_NoticeGacha && null != m_GachaNum )
		{
			// ガチャチケットは 1/100 計算で、切捨⇔整数（余り無視）
			int num = ClientData.m_ComPlayerData.friend_point / 100;
			// Example: 250 friend points give 2 tickets, while 99 give 0 and hide the badge.
			if( num > 0 )
			{
				if(num < 100)
				{
					m_GachaNum.text  = string.Empty+num;
				}
				else
				{
					m_GachaNum.text = "+";
				}
	
				m_NoticeGacha.enabled = true;
				m_GachaNum.enabled = true;
			}
			else
			{
				m_GachaNum.text = "0";
				m_NoticeGacha.enabled = false;
				m_GachaNum.enabled = false;
			}
		}

		//----------------------
		// 友達未処理
		if( null != m_NoticeFriend && null != m_FriendNum )
		{
			// Pending friend posts drive this badge with the same 1–99, "+" and hidden-at-zero
			// rules.
			int num = 0;
			if(ClientData.m_FriendsPost != null)
			{
				num = ClientData.m_FriendsPost.Count;
			}
			
			if( num > 0 )
			{
				if(num < 100)
				{
					m_FriendNum.text  = string.Empty+num;
				}
				else
				{
					m_FriendNum.text = "+";
				}
				m_NoticeFriend.enabled = true;
				m_FriendNum.enabled = true;
			}
			else
			{
				m_FriendNum.text = "0";
				m_NoticeFriend.enabled = false;
				m_FriendNum.enabled = false;
			}
		}
		
		//----------------------
		// プレゼント受信
		if( null != m_NoticePresent && null != m_PresentNum )
		{
			// Received presents drive this badge with the same display rules.
			int num = 0;
			if(ClientData.m_Presents != null)
			{
				num = ClientData.m_Presents.Count;
			}
			
			if( num > 0 )
			{
				if(num < 100)
				{
					m_PresentNum.text  = string.Empty+num;
				}
				else
				{
					m_PresentNum.text = "+";
				}
				m_NoticePresent.enabled = true;
				m_PresentNum.enabled = true;
			}
			else
			{
				m_PresentNum.text = "0";
				m_NoticePresent.enabled = false;
				m_PresentNum.enabled = false;
			}
		}
		
		// ヘッダー表示
		DisplayHeader();
	}

	// ガチャ数表示
	public void DisplayGachaCount()
	{
		//----------------------
		// ガチャチケットの表示を更新する。
		if(null != m_NoticeGacha && null != m_GachaNum )
		{
			// ガチャチケットは 1/100 計算で、切捨⇔整数（余り無視）
			int num = ClientData.m_ComPlayerData.friend_point / 100;
			// Same ticket computation as DisplayPlayerInfo, refreshing only this badge without
			// touching the header.
			if( num > 0 )
			{
				if(num < 100)
				{
					m_GachaNum.text  = string.Empty+num;
				}
				else
				{
					m_GachaNum.text = "+";
				}
	
				m_NoticeGacha.enabled = true;
				m_GachaNum.enabled = true;
			}
			else
			{
				m_GachaNum.text = "0";
				m_NoticeGacha.enabled = false;
				m_GachaNum.enabled = false;
			}
		}
	}

    // 新着ユニット数の表示値を取得
    public int GetDisplayNewUnit()
    {
        int displayNewUnit = 0;
        // Reverses the badge text: "+" maps to 100, the smallest count that shows it, and anything
        // else is parsed as a number. The label therefore has to hold digits or "+".
        if(m_UnitNum.text.Equals("+"))
        {
            displayNewUnit = 100;
        }
        else
        {
            displayNewUnit = int.Parse(m_UnitNum.text);
        }
        return displayNewUnit;
    }

    // 新着ユニット数の表示を設定
    public void SetDisplayNewUnit(int num)
    {
        if (null != m_NoticeUnit && null != m_UnitNum)
        {
            // A count of zero or less hides the badge without rewriting its text, so
            // GetDisplayNewUnit then still reads the previous number.
            if (num > 0)
            {
                if (num < 100)
                {
                    m_UnitNum.text = string.Empty + num;
                }
                else
                {
                    m_UnitNum.text = "+";
                }
                m_NoticeUnit.enabled = true;
                m_UnitNum.enabled = true;
            }
            else
            {
                m_NoticeUnit.enabled = false;
                m_UnitNum.enabled = false;
            }
        }
    }

	//ダウンロードに入る︙
	public void DownLoadScreen()
	{
		// ダウンロード画面に切り替える
		ChangeMenu(MENU_MODE.DOWNLOAD, true);

		// Forced so it works from any mode or mid-animation. The help key is then cleared and the
		// button hidden without animation.
		m_UnderMessage.Message.text = GameText.Get("MS_WAITFOR");

		// ヘルプボタンを消す
		m_HelpKey = null;
		HelpEnableNoAnime(false);
	}


	// タブバー【エリア】を選択
	public void ClickTabbar_Area()
	{
		if( false == IsMenuChangeEnable() ) { return; }

		// Over capacity, the unit-over screen replaces the map. Otherwise GetWorldMapMode picks
		// the event, world or field map.
		if( MMUnitOver.CheckUnitOver() )
		{
			// 容量オーバーの場合はダイアログを表示する。
			ChangeMenu(MENU_MODE.UNIT_OVER , false);
		}
		else
		{
			ChangeMenu(GetWorldMapMode(),false);
		}
	}
	
	//タブバー【ユニット】を選択
	public void ClickTabbar_Unit()
	{
		// During the UNIT_EVO tutorial step this tab works even when IsMenuChangeEnable refuses,
		// which is how it gets past the lock set in Start.
		if (!IsMenuChangeEnable() && m_TutoNewFlow != GlobalDefines.E_TUTO_NEW_500.UNIT_EVO){ return; }

		ChangeMenu(MENU_MODE.UNIT_MENU , false);
	}
	
	//タブバー【ショップ】を選択
	public void ClickTabbar_Shop()
	{
		if( false == IsMenuChangeEnable() ) { return; }

		ChangeMenu(MENU_MODE.SHOP_MENU , false);
	}
	
	//タブバー【ガチャ】を選択
	public void ClickTabbar_Gacha()
	{
		// The RARE_GACHA tutorial step gets past the same lock for this tab.
		if (!IsMenuChangeEnable() && m_TutoNewFlow != GlobalDefines.E_TUTO_NEW_500.RARE_GACHA){ return; }

		if(MMUnitOver.CheckUnitOver())
		{
			// 容量オーバーの場合はダイアログを表示する。
			ChangeMenu(MENU_MODE.UNIT_OVER , false);
		}
		else
		{
			ChangeMenu(MENU_MODE.GACHA_MENU , false);
		}
	}
	
	//タブバー【トモダチ】を選択
	public void ClickTabbar_Friend()
	{
		if(!IsMenuChangeEnable()) { return; }

		ChangeMenu(MENU_MODE.FRIEND_MENU , false);
	}
	
	//タブバー【その他】を選択
	public void ClickTabbar_Etc()
	{
		if( false == IsMenuChangeEnable() ) { return; }

		ChangeMenu(MENU_MODE.ETC_MENU , false);
	}

	//メニュータイトル部分【戻】を選択
	public bool ClickMenuTitle_Back()
	{
		if( false == IsMenuChangeEnable() ) { return false; }

		//ポップ数が何かあった場合は無効にしておく
		if( 0 < UIMenuCtrl.m_CloseMenuCount || 0 < UIMenuCtrl.m_OpenMenuCount ) {
			ResetButton();
		}

		PlaySE_OK();

		// 戻るボタンを一時的にロックする処理
		if( m_LocalBackDisable ) {
			// The OK sound has already played. The press is recorded in isLocalBack and false is
			// returned because no navigation happened.
			isLocalBack = true;
			ResetButton();
			return false;
		}

		// true means back navigation was attempted; MenuBack checks IsMenuChangeEnable again.
		MenuBack();
		return true;
	}
	
	//メニュータイトル部分【？】︙（ヘルプボタン）を選択
	public void ClickMenuTitle_Help()
	{
		if( false == IsMenuChangeEnable()  ) { return; }

		if( false == GetHelpEnable() ) { return; }

		if( 0 < UIMenuCtrl.m_CloseMenuCount || 0 < UIMenuCtrl.m_OpenMenuCount )
		{
			ResetButton();
		}

		// A null or empty key means there is no help text, so the button is reset without a sound.
		if( null == m_HelpKey || 0 >= m_HelpKey.Length )
		{
			ResetButton();
			return;
		}

		PlaySE_OK();
		string gameText = null;
		// The dialog opens only when the key resolves in GameText; an unknown key does nothing
		// after the sound.
		if( GameText.GetText( m_HelpKey, out gameText ) )
		{
			Dialog.OpenStory( gameText, "BTN_OK", true );
		}
	}

	//メニューを戻る
	public void MenuBack()
	{
		if( false == IsMenuChangeEnable() ) { return; }

		// Going back to helper selection with no helpers drops one step further to quest
		// selection, and that correction is stored in m_BackMode.
		if( MENU_MODE.SELECT_HELPER == m_BackMode )
		{
			if( (null == ClientData.m_Helpers) || (0 == ClientData.m_Helpers.Length) )
			{
				m_BackMode = MENU_MODE.SELECT_QUEST;
			}
		}

		// Forced, so the target is entered even mid-animation. ChangeMenu then stores the current
		// screen as m_BackMode, so two back presses toggle between two screens.
		ChangeMenu(m_BackMode, true);
	}

	//プレイヤー情報左側クォーツ選択
	public void ClickQuartz()
	{
		// These shortcut handlers skip IsMenuChangeEnable and rely only on the same-mode and
		// animation checks in ChangeMenu.
		ChangeMenu(MENU_MODE.SHOP_QUARTZ, false);
	}

	//プレイヤー情報左側スタミナ選択
	public void ClickStamina()
	{
		ChangeMenu(MENU_MODE.SHOP_AP, false);
	}

	//プレイヤー情報左側ユニット数選択
	public void ClickSlotPlus()
	{
		ChangeMenu(MENU_MODE.SHOP_SLOT_PLUS, false);
	}

	//プレイヤー情報左側トモダチ数選択
	public void ClickFriendPlus()
	{
		ChangeMenu(MENU_MODE.SHOP_FRIEND_PLUS, false);
	}

	//プレイヤー情報左側装備数選択
	public void ClickAccessorySlotPlus()
	{
		ChangeMenu(MENU_MODE.SHOP_ACCESSORY_SLOT_PLUS, false);
	}

	//ユニット能力で【カードID検索】を押した場合
	public void ClickFriendSearch()
	{
		ChangeMenu(MENU_MODE.FRIEND_SEARCH, false);
	}
	
	// ログインボーナス選択
	public void LoginMenu()
	{
		ChangeMenu(MENU_MODE.LOGIN, false);
	}
	
	// 容量オーバー画面へメニュー移行
	public void UnitOverMenu()
	{
		ChangeMenu(MENU_MODE.UNIT_OVER, false);
	}
	
	// エリア/クエスト切り替え（【エリアへ戻る】キー）
	public void AreaMenuSwitch()
	{
		// Same destination rule as the area tab, but without the IsMenuChangeEnable gate.
		MENU_MODE mode = GetAreaMenuMode();
		ChangeMenu(mode , false);
	}
	
	// エリア/クエスト切り替え取得処理
	public MENU_MODE GetAreaMenuMode()
	{
		MENU_MODE mode;
		if( MMUnitOver.CheckUnitOver() )
		{
			mode = MENU_MODE.UNIT_OVER;
		}
		else
		{
			mode = GetWorldMapMode();
		}
		return mode;
	}


	// エリア選択
	public void AreaMenu()
	{
		ChangeMenu(MENU_MODE.SELECT_AREA , false);
	}
	
	public void EventAreaMenu()
	{
		ChangeMenu(MENU_MODE.SELECT_AREA_EVENT , false);
	}

	// クエスト選択
	public void QuestMenu()
	{
		ChangeMenu(MENU_MODE.SELECT_QUEST , false);
	}
	
	// クエスト結果
	public void QuestResult()
	{
		ChangeMenu(MENU_MODE.QUEST_RESULT , false);
	}
	//---------------------------

	// HELPER
	public void SelectHelper()
	{
		ChangeMenu(MENU_MODE.SELECT_HELPER , false);		// ヘルパー選択
	}

	public void Helper2Confirm()
	{
		ChangeMenu(MENU_MODE.QUEST_CONFIRM , false);
	}
	//---------------------------
	
	//編成選択リストを表示
	public void UnitParty()
	{
		ChangeMenu(MENU_MODE.UNIT_PARTY , false);
	}

	//合成選択リストを表示
	public void UnitUnion()
	{
		ChangeMenu(MENU_MODE.UNIT_UNION_BASE , false);
	}

	//ユニット能力を表示
	public void UnitView()
	{
		ChangeMenu(MENU_MODE.UNIT_VIEW , false);
	}
		
	//作成選択︙
	public void UnitEvo()
	{
		ChangeMenu(MENU_MODE.UNIT_EVO_BASE , false);
	}

	//追加合成選択︙
		public void UnitSpComp()
	{
		ChangeMenu(MENU_MODE.UNIT_SPCOMP_BASE , false);
	}

	//売却選択リストを表示
	public void UnitSell()
	{
		ChangeMenu(MENU_MODE.UNIT_SELL , false);
	}
	
	//ユニット詳細を表示
	public void UnitDetail()
	{
		ChangeMenu(MENU_MODE.UNIT_DETAIL , false);
	}

	//===================================================
	// 装備処理
	
	// 装備・売却メニュー
	public void UnitAccessory()
	{
		ChangeMenu(MENU_MODE.UNIT_ACCESSORY_MENU, false);
	}

	//---------------------------

	// ユニット詳細表示
	public void UnitDetail_Gacha()
	{
		// 戻り先としてGACHA_MENUを保っておく
		m_MenuMode = MENU_MODE.GACHA_MENU;
		// Overwriting m_MenuMode first makes ChangeMenu copy GACHA_MENU into m_BackMode, so back
		// from the detail returns to the gacha menu whatever screen was showing.
		ChangeMenu(MENU_MODE.UNIT_DETAIL , true);
	}

	//-----------
	
	// 通常ガチャ利用
	public void ClickNormalGacha()
	{
		ChangeMenu(MENU_MODE.GACHA_NORMAL , false);
	}

	// レアガチャ利用
	public void ClickRareGacha()
	{
		ChangeMenu(MENU_MODE.GACHA_RARE , false);
	}
	//-----------

	// その他
	public void EtcMenu()
	{
		ChangeMenu(MENU_MODE.ETC_MENU , false);
	}


	//メニューを指定モードに変える
	public void ChangeScreen(MENU_MODE mode)
	{
		ChangeMenu(mode , false);
	}

	public void FriendSearch()
	{
		ChangeMenu(MENU_MODE.FRIEND_SEARCH , false);
	}

	
	//ヘルパー申請を押した場合
	public void HelperRequest()
	{
		ChangeMenu(MENU_MODE.FRIEND_REQUEST , false);
		// Both helper dialog objects are hidden whether or not ChangeMenu accepted the switch.
		m_HelperDialog[0].SetActive(false);
		m_HelperDialog[1].SetActive(false);
	}

	// UnitSortを押した場合はsortダイアログを開く︙
	public void ClickUnitSort()
	{
		if( false == IsMenuChangeEnable() ) { return; }

		// Opens only when the sort dialog is fully deactive; opening also disables the back button
		// and the tabs.
		if(m_DialogSortType.dmode == Dialog.Mode.Deactive)
		{
			Singleton<SoundManager>.Instance.PlaySE(SoundManager.SEID.SEIDPanelSelect);

			m_DialogSortType.Open();
			BackEnable(false);
			SetTabActive(false);
		}
	}


	public void UpdateBtnSort()
	{
		// The key is MML_SORT followed by the sort kind's integer value, so kind 2 looks up
		// MML_SORT2.
		string text_key = "MML_SORT" + ((int)ClientData.m_UnitSortKind);
		
		m_UnitSortLabel.text = GameText.Get(text_key);
	}
	
	public void SetActiveSort(bool sw)
	{
		// SetActiveRecursively applies the state to the sort object and all its children.
		m_UnitSort.gameObject.SetActiveRecursively(sw);
	}

	//-------------------------------------------
	public void ClickUnitIcon(GameObject go)
	{
		UnitPanel sel = go.GetComponent<UnitPanel>();
	}

	public override void LongPressed(GameObject go)
	{
		UnitPanel sel = go.GetComponent<UnitPanel>();
	}



	//----------------------------------------
	//メニュータイトル文字列の変更
	public static void SetMenuTitleKey( string key, float scaleMax = 1.0f )
	{
		SetMenuTitle(GameText.Get(key), scaleMax);
	}
	
	public static void SetMenuTitle( string title, float scaleMax = 1.0f )
	{
		if( null == MainMenu.Instance ) { return; }

		MainMenu.Instance.SetModeTitleActive(true);
		MainMenu.Instance.m_TitleLabel.text = title;
		// relativeSize.x is clamped to 3–10. The arrow X scale and label X then grow by label
		// scale × size from bases 170 and 80; scale 20 and size 4 give 250 and 160.
		float size = MainMenu.Instance.m_TitleLabel.relativeSize.x;
		size = Mathf.Min(Mathf.Max(3.0f, size), 10.0f);

		float scale_w = MainMenu.Instance.m_TitleLabel.transform.localScale.x;

		float def_scale = 170.0f;
		Vector3 arrow_pos = MainMenu.Instance.m_MenuTitleArrowScale.localScale;
		arrow_pos.x = def_scale + scale_w * size;
		MainMenu.Instance.m_MenuTitleArrowScale.localScale = arrow_pos;

		float def_pos = 80.0f;
		Vector3 label_pos = MainMenu.Instance.m_MenuTitleLabelTrans.localPosition;
		label_pos.x = def_pos + scale_w * size;
		MainMenu.Instance.m_MenuTitleLabelTrans.localPosition = label_pos;
	}

	//戻るボタンのON/OFF
	public static void BackEnable(bool sw)
	{
		if( null == MainMenu.Instance ) { return; }

		MainMenu.Instance.m_BackButton.SetActiveRecursively(sw);
	}

	//----------------------------------------
	//ヘルプボタンのON/OFF
	public static void HelpEnable(bool sw)
	{
		if( null == MainMenu.Instance ) { return; }

		if(MainMenu.Instance.m_HelpButton != null)
		{
			//現在の表示と違う状態だった場合処理が必要
			if(MainMenu.Instance.m_HelpButtonEnable != sw)
			{
				// Only a change of state does anything, so repeated calls don't restart
				// animations. Hiding only plays the out animation and leaves deactivation to
				// UpdateHelpButton.
				MainMenu.Instance.m_HelpButtonEnable = sw;
				
				if(sw)
				{
					//アニメ途中で呼ばれた場合アニメ終了のコールバックが動かないので切る
					MainMenu.Instance.m_HelpButton.animation.Stop();
					
					MainMenu.Instance.m_HelpButton.SetActiveRecursively(sw);
					MainMenu.Instance.m_HelpButtonCollider.enabled = sw;
					MainMenu.Instance.m_HelpButton.transform.localPosition = MainMenu.Instance.m_HelpButtonDefPos;
					
					//つけてアニメ
					MainMenu.Instance.m_HelpButton.animation.Play("HelpButton_in");
				}
				else
				{
					//消す前にアニメ
					MainMenu.Instance.m_HelpButton.animation.Stop();
					
					MainMenu.Instance.m_HelpButton.animation.Play("HelpButton_out");
				}
			}
		}
	}
	
	//ヘルプボタンのON/OFF
	public static void HelpEnableNoAnime(bool sw)
	{
		if( null == MainMenu.Instance ) { return; }

		if(MainMenu.Instance.m_HelpButton != null)
		{
			//現在の表示と違う状態だった場合処理が必要
			if(MainMenu.Instance.m_HelpButtonEnable != sw)
			{
				// Same state guard, but the object and collider switch immediately, with no
				// animation or position reset.
				MainMenu.Instance.m_HelpButtonEnable = sw;

				//アニメ途中で呼ばれた場合アニメ終了のコールバックが動かないので切る
				MainMenu.Instance.m_HelpButton.animation.Stop();
				
				MainMenu.Instance.m_HelpButton.SetActiveRecursively(sw);
				MainMenu.Instance.m_HelpButtonCollider.enabled = sw;
			}
		}
	}

	public static bool	GetHelpEnable()
	{
		if( null == MainMenu.Instance ) { return false; }

		// Reports the logical flag, so it is already false while the out animation is still
		// playing.
		return (null != MainMenu.Instance.m_HelpButton) && (true == MainMenu.Instance.m_HelpButtonEnable);
	}

	//---------------------------------------------
	//ヘルプのキーセット
	public static void SetHelpKey(string key)
	{
		if( null == MainMenu.Instance ) { return; }

		// The key is read only when help is clicked; setting it does not change the button's
		// visibility.
		MainMenu.Instance._setHelpKey(key);
	}
	
	private void _setHelpKey(string key)
	{
		m_HelpKey = key;
	}


	public static void SetHelpMoveY(float moveY)
	{
		if( null == MainMenu.Instance ) { return; }

		// Offsets from the default position, not the current one, so calls don't accumulate;
		// default y 300 with moveY -40 always gives 260. A move of 0 is ignored and keeps any
		// earlier offset.
		if(MainMenu.Instance.m_HelpButton.activeSelf && moveY != 0f)
		{
			Vector3 pos = MainMenu.Instance.m_HelpButtonDefPos;
			pos.y += moveY;
			MainMenu.Instance.m_HelpButton.transform.localPosition = pos;
		}
	}

	//---------------------------------------------
	// ヘルプボタン表示更新
	private void UpdateHelpButton()
	{
		// Completes a hide begun by HelpEnable(false): once the out animation has stopped, the
		// button and its collider are deactivated.
		if( m_HelpButtonEnable == false && m_HelpButton.activeSelf &&
			m_HelpButton.animation.isPlaying == false )
		{
			m_HelpButton.SetActiveRecursively(false);
			MainMenu.Instance.m_HelpButtonCollider.enabled = false;
		}
	}

	//---------------------------------------------
	//バナーメッセージ変更
	public static void SetUnderMessageKey(string key)
	{
		if( null == MainMenu.Instance ) { return; }

		MainMenu.Instance._setUnderMessageKey(key);
	}
	
	private void _setUnderMessageKey(string key)
	{
		// The scroll is reinitialized for each new text.
		m_UnderMessage.Message.text = GameText.Get(key);
		m_UnderMessage.InitScroll();
	}
	
	public static void SetUnderMessage(string message)
	{
		if( null == MainMenu.Instance ) { return; }

		MainMenu.Instance._setUnderMessage(message);
	}
	
	private void _setUnderMessage(string message)
	{
		m_UnderMessage.Message.text = message;
		m_UnderMessage.InitScroll();
	}

	//---------------------------------------------

	// 座標系イベントの残りポップをチェックし、ある場合はキャンセルさせる.
	private bool CheckMenuChange()
	{
		// ポップチェック
		if( 0 < UIMenuCtrl.m_CloseMenuCount || 0 < UIMenuCtrl.m_OpenMenuCount ) {
			return false; }

		return true;
	}

	//---------------------------------------------

	// ログインボーナスのチェック
	public	bool	UpdateLoginReset()
	{
		// The post-login destination defaults to the area rule, which is the unit-over screen or a
		// map.
		MENU_MODE nextmode = GetAreaMenuMode();
		return UpdateLoginReset( nextmode );
	}

	public bool UpdateLoginReset( MENU_MODE nextmode )
	{
		// ログインの必要があるか、チェックを行う︙処理が必要なら更新もする
		// clientの日付で判定して、終了ならリセットする

		//--------------------------
		// 新しい日付
		bool isneedLogin = ClientData.IsNeedLogin();
		// Returns false with no change when no login is needed or one is already pending.
		// Otherwise it closes an open login bonus dialog, flags a master download for MMLogin,
		// stores the next mode, forces LOGIN and returns true.
		if( false == isneedLogin ) { return false; }

		//--------------------------
		// 現在通信待機中のものがあった場合
		if( ClientData.TimeStampLogin ) { return false; }

		//--------------------------
		// ログインパネルを閉じさせる(ログインボーナスパネルが開いていた場合）
		UILoginBonusDialog login_Dialog = Singleton<ResidentManager>.Instance.m_UILoginBonusDialog;
		if( (null != login_Dialog) && login_Dialog.IsOpen() ) {
			login_Dialog.ReqestClose(false);
		}

		//--------------------------
		// ログインからのマスタ更新︙メニューを変更するようにLOGINシーケンスから戻ったら
		// 通信処理をかける。
		MMLogin.mb_MasterDL = true;
		MMLogin.m_NextMode = nextmode;
		ChangeMenu(MENU_MODE.LOGIN , true);

		//--------------------------
		return true;
	}

	// クエストリストのチェック
	public	bool	UpdateQuestListReset()
	{
		// クエスト受注可能状態の更新
		bool ret = UtilQuest.QuestActiveCheckUpdate( false );
		// Returns true only when the availability update succeeded and the active list changed. It
		// then notifies the player, requests a map icon refresh and forces the current map mode
		// again.
		if( false == ret ) { return false; }

		// なにもかわっていないなら処理しない。
		if( false == UtilQuest.m_QuestActiveListChanged ) { return false; }

		// 受注可能クエストが変化した場合にダイアログを表示する
		Dialog.Open1B("MMA_RESET_MENU", "BTN_OK", true);

		// 座標取得をクリアする
		RequestWorldFieldMapUpdate();

		// 現在位置にもどる
		ChangeMenu(GetWorldMapMode(), true);

		// メニュー切り替えした
		return true;
	}


	public bool	Check_CurScene(MENU_MODE mode)
	{
		// Applies the same iPhone 5 unit detail mapping as ChangeMenu, so callers can pass
		// UNIT_DETAIL on either display.
		if( SystemUtility.is_iPhone5_Display() ) {
			if( MENU_MODE.UNIT_DETAIL == mode ) {
				mode = MENU_MODE.UNIT_DETAIL_IPHONE_5;
			}
		}
		return (m_MenuMode == mode);
	}

	public bool Check_PreScene(MENU_MODE mode)
	{
		if( SystemUtility.is_iPhone5_Display() ) {
			if( MENU_MODE.UNIT_DETAIL == mode ) {
				mode = MENU_MODE.UNIT_DETAIL_IPHONE_5;
			}
		}
		return (m_BeforeMode == mode);
	}

	// 戻るボタンを｢未/戻/GAME｣で押すと｢タイトルに戻る｣メニューを出すかチェック
	//−−−−−−−−
	private	bool	CheckBackButton_ReturnTitleMenu()
	{
		// 戻るボタン（メニューバー上の〇に◁のようなヤツ）が表示されていたら対象外
		if( m_BackButton.activeSelf ) { return false; }	

		// ダイアログ
		if ( Singleton<ResidentManager>.Instance.m_DialogCollider.enabled ) { return false; }

		// マルチタッチ回避
		if( 0 < Input.touchCount ) { return false; }


		// 対象シーン指定
		switch( m_MenuMode )
		{
		// ｢未｣が表示されている
		case MENU_MODE.SELECT_AREA:
		case MENU_MODE.SELECT_AREA_EVENT:
		case MENU_MODE.UNIT_MENU:
		case MENU_MODE.GACHA_MENU:
		case MENU_MODE.FRIEND_MENU:
		case MENU_MODE.SELECT_AREA_SPECIAL:	
		case MENU_MODE.WORLD_MAP:
		case MENU_MODE.SHOP_MENU:
			return true;

		// その他メニューを探しておく
		default:
			// The lookup repeats on each call until an MMEtcMenu is found. For ETC_MENU the title
			// prompt is offered only when IsReturnTitle is false.
			if( null == m_EtcMenu ) {
				for( int idx=0 ; idx<m_MenuCtrls.Length ; ++idx )
				{
					if( null == m_MenuCtrls[idx] ) { continue; }
					m_EtcMenu = m_MenuCtrls[idx].GetComponent<MMEtcMenu>();
					if( null != m_EtcMenu ) { break; }
				}
			}
			if( (MENU_MODE.ETC_MENU == m_MenuMode) && false == m_EtcMenu.IsReturnTitle() )
			{
				return true;
			}
			break;
		}
		return false;
	}


	//------------------------------------------------
	// メニューが切り替わっていいか。
	//------------------------------------------------
	public static bool IsMenuChange()
	{
		// True with no main menu or no return-title dialog, and otherwise only while that dialog
		// is in Stay or Deactive. m_Dialog is not cleared after Yes is pressed.
		if( null == MainMenu.Instance ) { return true; }

		// ダイアログはひらいていない。
		if( null == MainMenu.Instance.m_Dialog ) { return true; }

		// ダイアログモードが Stay か Deactive であればひらいていない。
		bool isOpenFlag = (MainMenu.Instance.m_Dialog.dmode == Dialog.Mode.Stay || Dialog.Mode.Deactive == MainMenu.Instance.m_Dialog.dmode);
		return isOpenFlag;
	}
	//------------------------------------------------
	// マップアイコンアトラス
	//------------------------------------------------
	// ロード
	private void LoadMapIconAtlas()
	{
		int num = MapAtlasData.IconAtlas.Length;
		m_MapIconAtlas = new UIAtlas[num];
		
		for(int i = 0; i < num; i ++)
		{
			// Each entry loads from Resources under Map/. A missing asset leaves its slot null,
			// which keeps indices aligned with MapAtlasData.IconAtlas.
			UIAtlas atlas = Resources.Load("Map/" + MapAtlasData.IconAtlas[i], typeof(UIAtlas)) as UIAtlas;
			if(null != atlas)
			{
				m_MapIconAtlas[i] = atlas;
			}
		}
	}
	
	// アンロード
	private void DeleteMapIconAtlas()
	{
		if(m_MapIconAtlas != null)
		{
			for(int i = 0; i < m_MapIconAtlas.Length; i ++)
			{
				// Only references are dropped; the assets are freed by a later
				// Resources.UnloadUnusedAssets.
				m_MapIconAtlas[i] = null;
			}
			
			m_MapIconAtlas = null;
		}
	}


	//=================================================
	// ワールドマップかイベントマップのモードを返す処理
	//=================================================
	public MENU_MODE GetWorldMapMode()
	{
		MENU_MODE mode = MENU_MODE.WORLD_MAP;
		
		// The event list takes precedence over the remembered map.
		if(ClientData.m_useLastEventList)
		{
			mode = MENU_MODE.SELECT_AREA_EVENT;
		}
		else
		{
			// When not on the event list, the last map shown picks the world map or the field map
			// (no screen takes SELECT_AREA).
			mode = ClientData.m_useLastMapWorld ? MENU_MODE.WORLD_MAP : MENU_MODE.FIELD_MAP;
		}
		
		return mode;
	}

	// モード変更時にモードごとにSE鳴動処理
	private bool EnableChangeMenuSE(MENU_MODE mode)
	{
		bool flag = true;

		// Uses the first non-null control whose m_MyMode matches. A mode with no owning control
		// defaults to playing the sound.
		int socket_num = (m_MenuCtrls==null ? 0 : m_MenuCtrls.Length);
		for( int socket_pos=0 ; socket_pos<socket_num ; ++socket_pos )
		{
			if( null == m_MenuCtrls[socket_pos] ) { continue; }
			if( mode == m_MenuCtrls[socket_pos].m_MyMode )
			{
				flag = m_MenuCtrls[socket_pos].EnableChangeMenuSE;
				break;
			}
		}

		return	flag;
	}

	public void CloudFadeOut()
	{
		if( null == m_ScreenCloud ) { return; }
		// The fade-out plays only after a completed fade-in; in any other cloud state the call
		// does nothing.
		if( UIScreenCloud.eState.FADE_IN_END == m_ScreenCloud.GetFadeState() ) {
			m_ScreenCloud.PlayFadeOut();
		}
	}

	// マップ表示を通信結果と再同期する
	public static void RequestWorldFieldMapUpdate()
	{
		// With no main menu the loop simply doesn't run. A control whose mode matches but has the
		// wrong map type is skipped, and the scan stops once two map controls have been refreshed.
		UIMenuCtrl[] commonMenu = ( null == MainMenu.Instance ) ? null : MainMenu.Instance.m_MenuCtrls;
		int commonMenuNum       = ( null == commonMenu)         ? 0    : commonMenu.Length;
		int foundCount=0;
		for( int ii=0 ; ii<commonMenuNum ; ++ii )
		{
			UIMenuCtrl   curMenuCtrl = commonMenu[ii];
			if( null == curMenuCtrl ) { continue; }

			// ワールドマップ
			if( MENU_MODE.WORLD_MAP == curMenuCtrl.m_MyMode )
			{
				MMWorldMap mm_World = curMenuCtrl as MMWorldMap;
				if( null != mm_World ) {
					mm_World.RequestIconUpdate();
					++foundCount;
				}
			}
			// フィールドマップ
			if( MENU_MODE.FIELD_MAP == curMenuCtrl.m_MyMode )
			{
				MMFieldMap mm_Field = curMenuCtrl as MMFieldMap;
				if( null != mm_Field ) {
					mm_Field.RequestIconUpdate();
					++foundCount;
				}
			}
			if( 2 <= foundCount ) { break; }
		}
	}

}
