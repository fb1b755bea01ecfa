/*
 * Keeps the app-wide resident UI state. At startup it sizes the UI root to the screen, loads save
 * data, master data and a JSON common-text block, and checks the stored app version. Each frame,
 * Update re-fits UIRoot heights after a resolution change and advances the screen-mask fade
 * started by FadeIn, FadeOut or FadeOutColor, opening a loading dialog at the end of a fade-out
 * when asked; LateUpdate runs a day-aware countdown and rebuilds party cut-ins after a pause. The
 * common text feeds the URL and title-banner getters, and the cut-in methods pack unit and event
 * textures into one texture and regenerate UIAtlas sprites whose names index back into
 * m_CutInData. SetDontDestroyOnLoad must run before the getters, because it calls Init, which
 * fills m_CommonText.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using LitJson;					// JSON

/// <summary>
/// Fade state that Update advances each frame; only FADE_IN and FADE_OUT animate the mask, while
/// NONE just marks the effect as finished.
/// </summary>
public enum WIPE{
	NONE,
	FADE_OUT,	//画面を真っ暗
	FADE_IN,	//真っ暗な画面から表示する
}


/// <summary>
/// Reached through Singleton&lt;ResidentManager&gt;.Instance; the static helpers below return
/// without effect when that is null, but the instance getters assume Init has filled m_CommonText.
/// </summary>
public class ResidentManager : Singleton<ResidentManager> {

	public int m_DebugComError;

	/// <summary>
	/// UIRootオブジェクト
	/// </summary>
	public UIRoot m_UIRoot;

	/// <summary>
	/// UICamera
	/// </summary>
	public Camera m_UICamera;

	/// <summary>
	/// ScreenMask
	/// </summary>
	public UITexture		m_ScreenMask;

	/// <summary>
	/// 言語別テキスト情報
	/// </summary>
	public TextAsset		m_Text;

	/// <summary>
	/// ダイアログコライダー
	/// </summary>
	public BoxCollider		m_DialogCollider;

	/// <summary>
	/// 「NowLoading 」用マテリアル
	/// </summary>
	public Material			m_MatNowLoading;

	/// <summary>
	/// 基本ステップ用のマテリアル
	/// </summary>
	public Material			m_MatFade;

	/// <summary>
	/// Mask material that FadeOut uses when its toTree argument is true, paired with the YTLoading
	/// dialog type.
	/// </summary>
	public Material			m_MatYTLoading;

	/// <summary>
	/// 上下の黒塗りマスク
	/// </summary>
	public UITexture[]		m_Masks;

	/// 共通テキスト情報
	CommonText m_CommonText;


	/// <summary>
	/// ダイアログテーブル
	/// </summary>
	public Dialog[] Dialogs;

	/// <summary>
	/// ログインボーナスダイアログ
	/// </summary>
	public UILoginBonusDialog		m_UILoginBonusDialog;

	/// <summary>
	/// 永続経験値ダイアログ
	/// </summary>
	public UIAttributeExpDialog		m_UIAttributeExpDialog;

	public UIRemoveDialog			m_UIRemoveDialog;

	/// <summary>
	/// GreeのWebが扱うために信頼性の高いcomTextが置かれるアドレス
	/// </summary>
	public TextAsset m_ComText = null;

	/// <summary>
	/// comテキストのJson読み込みに必要です
	/// </summary>
	public bool isComTextLoaded = false;


	/// <summary>
	/// エフェクトが終了したか。
	/// </summary>
	public bool isEffectEnd;

	/// <summary>
	/// 現在の処理を見る
	/// </summary>
	public WIPE m_WipeKind = WIPE.NONE;

	/// <summary>
	/// セット時間
	/// </summary>
	public float m_WipeTime;

	/// <summary>
	/// カウンター
	/// </summary>
	public float m_WipeCurTime;




	/// <summary>
	/// Full-cover tint (opaque white). FadeOut fades toward it, and SetScreenMask(true) and a
	/// zero-length FadeOut apply it at once.
	/// </summary>
	static public Color s_FadeOutColor = new Color(1,1,1,1);
	public float m_alpha = 1.0f;
	/// <summary>
	/// Update interpolates from m_SrcColor to m_DstColor and stores the result in m_CurColor; each
	/// new fade starts from m_CurColor, so a fade begun mid-way continues from the current tint.
	/// </summary>
	public Color m_SrcColor= s_FadeOutColor;
	public Color m_DstColor= Color.clear;
	public Color m_CurColor= Color.clear;

	public bool isComEnd = false;

	/// <summary>
	/// カットイン用
	/// </summary>
	public Texture2D m_DstTexture;
	/// <summary>
	/// Normalized packing rects filled by SystemUtility.TexturePacked; entry i belongs to the
	/// texture whose flag number is m_CutInData[i].
	/// </summary>
	public Rect[]    m_DstRect;
	/// <summary>
	/// Party cut-in atlas. Its first two sprites are the base templates, and every sprite after
	/// them is regenerated by CreatePartyCutinTexure.
	/// </summary>
	public UIAtlas m_CutIn;
	/// <summary>
	/// Flag numbers of the packed units, in pack order. Position i maps to sprites C(i+1) and
	/// BC(i+1); for example, the third entry uses "C03" and "BC03".
	/// </summary>
	public List<int> m_CutInData;
	public Material m_CutInMaterial;				// カットインで使用するマテリアル

	/// <summary>
	/// イベントカットイン用
	/// </summary>
	public UIAtlas m_EveCutInAtlas;
	public List<int> m_EveCutInData;
	public Material m_EveCutInMaterial;		// イベントカットインで使用するマテリアル
	/// <summary>
	/// Packed event cut-in texture, recreated on each call of CreateEventCutinTexture(Texture2D[])
	/// and assigned to m_EveCutInAtlas.
	/// </summary>
	[SerializeField] private Texture2D m_EveCutInPackTex;


	/// <summary>
	/// 各画面マスク
	/// </summary>
	[SerializeField]
	private Vector3[] m_Mask_Poss;

	/// <summary>
	/// Indexed in parallel with m_Mask_Poss and m_Masks: Awake reads index i from all three, so
	/// both arrays need at least m_Masks.Length entries or Awake throws IndexOutOfRangeException.
	/// </summary>
	[SerializeField]
	private Vector3[] m_Mask_Scals;

	/// <summary>
	/// 左上FPS描画オブジェクト
	/// </summary>
	[SerializeField]
	private FPS_Viewer m_FPS;

	/// <summary>
	/// ロード中に表示するアニメのルート
	/// </summary>
	[SerializeField]
	private UIPanel m_LoadingAnimRoot;

	/// <summary>
	/// ロード中に表示するアニメURL文字列
	/// </summary>
	[SerializeField]
	private UILabel m_Label_LoadingAnim;

	/// <summary>
	/// 古い画面X
	/// </summary>
	private float m_fOldScreenX;

	/// <summary>
	/// 古い画面Y
	/// </summary>
	private float m_fOldScreenY;

	/// <summary>
	/// 画面サイズを変更しました
	/// </summary>
	private bool m_bNowScreenSizeChange;

	/// <summary>
	/// 画面遷移時にローディングのダイアログを表示するか
	/// </summary>
	private bool m_UseLoadingDialog;
	/// <summary>
	/// Opened by Update when a fade-out finishes with m_UseLoadingDialog set. It is cleared once it
	/// closes during a fade-in, or by ClosedDialog_All.
	/// </summary>
	private Dialog m_LoadingDialog;
	/// <summary>
	/// Chooses which dialog CreateLoadingDialog opens; every fade call resets it to Loading, and
	/// only FadeOut with toTree switches it to YTLoading.
	/// </summary>
	private DlgType m_UseLoadingDialogType = DlgType.Loading;

	/// <summary>
	/// ドラスキダイアログ
	/// </summary>
	[SerializeField]
	private Dialog m_DorasukeDialog;
	/// <summary>
	/// タイトルバナー表示フラグ
	/// </summary>
	public bool ShowTitleBannerFlag { get; private set; }

	/// <summary>
	/// Init loads this pack, builds the asset bundle info from it, then releases its text asset.
	/// </summary>
	public BundleMDB_MsgPack m_MsgPackMDB;

	/// <summary>
	/// カットイン再読み込みフラグ
	/// </summary>
	private bool mb_CutInReloadFlag;

	/// <summary>
	/// Runs the singleton base setup first, then fixes the frame rate, places each edge mask from
	/// the serialized position and scale tables, and initializes the DLC server, effect and motion
	/// tables; the rest of startup happens when SetDontDestroyOnLoad calls Init.
	/// </summary>
	protected override void Awake()
	{
		base.Awake();

		// フレームレート設定
		Application.targetFrameRate = 60;

		for (int i = 0; i < m_Masks.Length; i++)
		{
			m_Masks[i].transform.localPosition = m_Mask_Poss[i];
			m_Masks[i].transform.localScale = m_Mask_Scals[i];
		}

		InitOther();
	}

	void InitOther()
	{
		// DLCデータのダウンロード先サーバーをここで決めます。
		AssetBundleDefine.InitDLCServer();

		// エフェクトのマイグレーションを行う
		EffectData.Init();

		//ユニバーサルモーション
		MotionAssignUtil.Init();
		//ユニバーサルエフェクト
		EffectAssignUtil.Init();
	}


	/// <summary>
	/// アプリ配布アドレスを作り出す
	/// </summary>
	public string GetAppAddress()
	{
		// Like most address getters here, this reads m_CommonText directly, so Init or a
		// successful download must have run first.
		return	m_CommonText.GooglePlayAppURL;
	}

	/// <summary>
	/// レビュー用アドレスを作り出す
	/// </summary>
	public string GetReviewAddress()
	{
		return	m_CommonText.GooglePlayAppURL;
	}

	/// <summary>
	/// 情報用のアドレスを作り出す
	/// </summary>
	public string GetInfoAddress()
	{
		return	m_CommonText.info;
	}

	/// <summary>
	/// サポート用のアドレスを作り出す
	/// </summary>
	public string GetSupportAddress()
	{
		return	m_CommonText.home;
	}

	/// <summary>
	/// 決算アドレスを作り出す。
	/// </summary>
	public string GetSettlementAddress()
	{
		return m_CommonText.settlement_url;
	}

	/// <summary>
	/// ファミ通アドレスを作り出す
	/// </summary>
	public string GetFamitsuAddress()
	{
		return	m_CommonText.Famitsu;
	}

	/// <summary>
	///タイトルログイン時のお知らせURLを取得 
	/// </summary>
	public string GetInformationURL()
	{
		return  m_CommonText.reserved6;
	}
	
	/// <summary>
	/// タイトルバナーの要素数を取得
	/// </summary>
	public int GetTitleBannerDataNum() 
	{ 
		// A missing title_banner array counts as zero banners. The index getters below check
		// against this count, so any index outside 0..count-1 yields their default (false, 0 or
		// empty).
		if (m_CommonText.title_banner == null)
		{
			return 0; 
		}
		return m_CommonText.title_banner.Length; 
	}
	
	/// <summary>
	/// タイトルバナーの有効判定を取得
	/// </summary>
	public bool GetTitleBannerEnable(int index) 
	{ 
		if (m_CommonText.title_banner == null)
		{
			return false; 
		}
		if (index < 0 || GetTitleBannerDataNum() <= index) 
		{
			return false; 
		}
		return m_CommonText.title_banner[index].enable; 
	}
	
	/// <summary>
	/// タイトルバナーの画像URLを取得
	/// </summary>
	public string GetTitleBannerImageUrl(int index) 
	{
		if (m_CommonText.title_banner == null)
		{
			return string.Empty; 
		}
		if (index < 0 || GetTitleBannerDataNum() <= index) 
		{
			return string.Empty; 
		}
		return m_CommonText.title_banner[index].image_url; 
	}
	
	/// <summary>
	/// タイトルバナーのアプリアドレスを取得
	/// </summary>
	public string GetTitleBannerAppUrl(int index) 
	{ 
		if (m_CommonText.title_banner == null)
		{
			return string.Empty; 
		}
		if (index < 0 || GetTitleBannerDataNum() <= index) 
		{
			return string.Empty; 
		}
		return m_CommonText.title_banner[index].app_url_android; 
	}
	
	/// <summary>
	/// タイトルバナーのストアリンクを取得
	/// </summary>
	public string GetTitleBannerStoreUrl(int index) 
	{ 
		if (m_CommonText.title_banner == null)
		{
			return string.Empty; 
		}
		if (index < 0 || GetTitleBannerDataNum() <= index) 
		{
			return string.Empty; 
		}
		return m_CommonText.title_banner[index].store_url_android; 
	}
	
	/// <summary>
	/// タイトルバナーのアプリ名を取得
	/// </summary>
	public string GetTitleBannerAppName(int index) 
	{ 
		if (m_CommonText.title_banner == null)
		{
			return string.Empty; 
		}
		if (index < 0 || GetTitleBannerDataNum() <= index) 
		{
			return string.Empty; 
		}
		return m_CommonText.title_banner[index].app_name_android; 
	}
	
	/// <summary>
	/// タイトルバナー表示開始時間を取得
	/// </summary>
	public int GetTitleBannerBeginData(int index) 
	{
		if (m_CommonText.title_banner == null)
		{
			return 0; 
		}
		if (index < 0 || GetTitleBannerDataNum() <= index) 
		{
			return 0; 
		}
		return m_CommonText.title_banner[index].begin_date; 
	}
	/// <summary>
	/// タイトルバナー表示開始時間を過ぎているか取得
	/// </summary>
	public bool NowTitleBannerBeginAfter(int index)
	{
		if (m_CommonText.title_banner == null)
		{
			return false; 
		}
		if (index < 0 || GetTitleBannerDataNum() <= index) 
		{
			return false; 
		}
		// The begin value is decoded by ConvertIntToDateTime and compared with the client UTC
		// time; the banner counts as started at the exact begin hour, because only a strictly
		// earlier time returns false.
		System.DateTime beginTime = ConvertIntToDateTime(GetTitleBannerBeginData(index));

		if (ClientData.GetNowTimeUTC()< beginTime)
		{
			return false;  
		}
		return true;
	}
    /// <summary>
    /// タイトルバナー表示終了時間を取得
    /// </summary>
    public int GetTitleBannerEndData(int index) 
	{ 
		if (m_CommonText.title_banner == null)
		{
			return 0; 
		}
		if (index < 0 || GetTitleBannerDataNum() <= index) 
		{
			return 0; 
		}
		return m_CommonText.title_banner[index].end_date; 
	}
	/// <summary>
	/// タイトルバナー表示終了時間を過ぎているか取得
	/// </summary>
	public bool NowTitleBannerEndBefore(int index)
	{
		if (m_CommonText.title_banner == null)
		{
			return false; 
		}
		if (index < 0 || GetTitleBannerDataNum() <= index) 
		{
			return false; 
		}
		// The end check passes up to and including the end hour; only a time strictly later than
		// it returns false.
		System.DateTime endTime= ConvertIntToDateTime(GetTitleBannerEndData(index));

		if (ClientData.GetNowTimeUTC()> endTime)
		{
			return false;  
		}
		return true;
	}

	/// <summary>
	/// タイトルバナーの期間を比較するために指定の値をDateTime型に変換する
	/// </summary>
	public System.DateTime ConvertIntToDateTime(int Param)
	{
		// Takes two decimal digits at a time from the right: the hour, then the day, then the
		// month, then up to four digits of year. These are passed as DateTime(year, month, day,
		// hour, 0, 0), so Value holds the hour, Hour the day and day the month.
		int Value = Param%100;
		Param = Param/100;

		int Hour = Param%100;
		Param = Param/100;

		int day = Param%100;
		Param = Param/100;

		int Year = Param%10000;
		
		// DateTime throws ArgumentOutOfRangeException for impossible fields such as a month of 00;
		// SetShowTitleBannerFlag skips zero values before converting.
		System.DateTime convert_time = new System.DateTime(Year,day,Hour,Value,0,0);
		
		return convert_time;
	}

	/// <summary>
	/// タイトルバナー表示を行うかのフラグを設定
	/// </summary>
	public bool SetShowTitleBannerFlag(int index)
	{
		// A null banner array or an out-of-range index returns false without touching
		// ShowTitleBannerFlag, so the flag keeps whatever an earlier call set; every other path
		// writes it.
		if (m_CommonText.title_banner == null)
		{
			return false; 
		}
		if (index < 0 || GetTitleBannerDataNum() <= index) 
		{
			return false; 
		}
		// 有効フラグを確認
		if (!GetTitleBannerEnable (index)) 
		{ 
			ShowTitleBannerFlag = false;
			return false; 
		}
		// 表示開始時間を確認
		if( GetTitleBannerBeginData(index) != 0)
		{
			if( !NowTitleBannerBeginAfter(index) )
			{
				ShowTitleBannerFlag = false;
				return false; 
			}
		}

		// タイトルバナー表示終了時間を確認
		if( GetTitleBannerEndData(index) != 0 )
		{	
			if( !NowTitleBannerEndBefore(index) )
			{
				ShowTitleBannerFlag = false;
				return false;
			}
		}
		ShowTitleBannerFlag = true;
		return true;
	}
	
	/// <summary>
	///タイトルバナー用の解析URLを取得
	/// </summary>
	public string GetTitleBannerAnalyzeURL(int index)
	{
		if (m_CommonText.title_banner == null)
		{
			return string.Empty; 
		}
		if (index < 0 || GetTitleBannerDataNum() <= index) 
		{
			return string.Empty; 
		}
		return m_CommonText.title_banner[index].analyze_url; 
	}

	/// <summary>
	/// タイムアウト時間を取得
	/// </summary>
	public float GetApiTimeOutTime()
	{
		float ret_time = 0.0f;
		// reserved0 is parsed as a float; a null or unparsable value gives 0, since TryParse
		// writes 0 on failure.
		if( Singleton<ResidentManager>.Instance.m_CommonText.reserved0 != null )
		{
			float.TryParse( Singleton<ResidentManager>.Instance.m_CommonText.reserved0 , out ret_time );
		}
		return ret_time;
	}
	/// <summary>
	/// WikiのURLを取得する
	/// </summary>
	public string GetWikiURL()
	{
		string wiki_url = string.Empty;
		if( Singleton<ResidentManager>.Instance != null )
		{
			wiki_url = Singleton<ResidentManager>.Instance.m_CommonText.reserved1;
		}
		return wiki_url;
	}

	/// <summary>
	/// Webからコモンテキストで取得した利用規約のVersionを返します
	/// </summary>
	public int GetTermsVersion()
	{
		// Unlike the getters above, these three tolerate a null m_CommonText and return 0 or an
		// empty string.
		return (m_CommonText == null)? 0 : m_CommonText.terms_ver;
	}
	/// <summary>
	/// Webからコモンテキストで取得した利用規約のURLを返します
	/// </summary>
	public string GetURL_TermsOfUse()
	{
		return (m_CommonText == null) ? string.Empty : m_CommonText.url_terms;
	}
	/// <summary>
	/// Webからコモンテキストで取得したプライバシーポリシーのURLを返します
	/// </summary>
	public string GetURL_PrivacyPolicy()
	{
		return (m_CommonText == null) ? string.Empty : m_CommonText.url_privacy_policy;
	}

	/// <summary>
	/// Webからコモンテキストで取得したサービスの提供制限云々URLを返します。
	/// </summary>
	public string GetURL_SCTL()
	{
		return m_CommonText.reserved5;
	}


	/// <summary>
	/// ResidentManager.cs でのアプリ全般的な設定。
	/// </summary>
	static public void SetDontDestroyOnLoad()
	{
		// Marks the UI root, this object, the screen mask and the dialog collider to survive scene
		// loads, then runs Init. It must come before anything reads m_CommonText or the save data.
		if( null == Singleton<ResidentManager>.Instance )
		{
			return;
		}

		#region Prefab

		ResidentManager data = Singleton<ResidentManager>.Instance;


		// UIRoot
		DontDestroyOnLoad(data.m_UIRoot.gameObject);


		// 自身
		DontDestroyOnLoad(data.gameObject);

		// スクリーンマスク
		DontDestroyOnLoad( data.m_ScreenMask.gameObject );

		// ダイアログコライダー
		DontDestroyOnLoad( data.m_DialogCollider.gameObject );

		// A debug menu is removed in a release build (a development build keeps it).
		GameObject debugMenu = GameObject.Find ("DebugMenu");
		if (null != debugMenu && !Debug.isDebugBuild) {
			UnityEngine.Object.Destroy (debugMenu);
		}

		#endregion

		// 地味処理
		data.Init();
	}
	public void Init()
	{
		#region 地味設定

		if( null != m_UIRoot )
		{
			// The height/width ratio is floored at 1.5 and multiplied by 640. A 1080x1920 portrait
			// screen gives 640*1.777, truncated to 1137; a 1536x2048 screen (ratio 1.333) is
			// raised to 1.5 and gets 960.
			float scal = (float)Screen.height/(float)Screen.width;

			// UIRootのScalingStyle==FixedSizeOnMobileで利用される高さ
			if( scal < 1.5f )
			{
				scal=1.5f;
			}
			float manualHeight = 640.0f*scal;
			m_UIRoot.manualHeight = (int)manualHeight;
		}

		// Remembered so that Update can detect the next resolution change.
		m_fOldScreenX = Screen.width;
		m_fOldScreenY = Screen.height;

		#endregion

		// セーブデータの情報
		SaveDataManager.SaveDateInitialize();

		//共通テキスト情報///////////////
		//初期化
		m_CommonText = JsonMapper.ToObject<CommonText>(m_ComText.text);

		// テキストごっそり読み込み
		if( null == GameText.Instance ) new GameText( m_Text );

		// ダウンロードデータを削除する
		ClientData.Clear();
		ClientData.ClearMasterData();

		//古いデータがあれば削除する
		SaveDataManager.DeleteOldData();

		// AppVerを比較して古ければ、キーチェインも削除する
		if(SaveDataManager.CheckLocalData_AppVer() == false)
		{
			// When the save data's app-version check fails, the master hashes, binaries and
			// restore data are cleared before the keychain version is checked below.
			SaveDataManager.ClearMasterHashAndBinary();
			SaveDataManager.SaveFuncGameRestoreClear();
		}

		// KeyChainからAppVerチェック
		Check_AppVer();
		

		// セーブデータの読み込み
		SaveDataManager.Load();

		//MDB
		BundleMDB_MsgPack mdb = m_MsgPackMDB;
		// The pack must be loaded before SetupAssetBundleInfoByMDB reads it, and it stays open
		// until ReleaseTextAsset at the end of Init.
		mdb.Load();

		AssetBundleDefine.SetupAssetBundleInfoByMDB();

		// The root is switched off and straight back on, so it ends up active; if it was already
		// active, its enabled components get OnDisable followed by OnEnable.
		m_UIRoot.gameObject.SetActive(false);
		m_UIRoot.gameObject.active = true;

		for (int i = 0; i < m_Masks.Length; i++)
		{
			// Each edge mask is forced visible, both its GameObject and its UITexture component.
			m_Masks[i].gameObject.active = true;
			m_Masks[i].enabled = true;
		}

		// On this display the mask at index 0 moves down 88 units and the one at index 3 moves up
		// 88, which needs at least four entries in m_Masks.
		if ( SystemUtility.is_iPhone5_Display() )
		{
			Vector3 localPos = m_Masks[0].transform.localPosition;
			localPos.y = localPos.y - 88.0f;
			m_Masks[0].transform.localPosition = localPos;
			
			localPos = m_Masks[3].transform.localPosition;
			localPos.y = localPos.y + 88.0f;
			m_Masks[3].transform.localPosition = localPos;
		}

		// パックファイルを閉じる
		m_MsgPackMDB.ReleaseTextAsset();
	}

	/// <summary>
	/// そのままResidentManager でのUIRoot設定だけ
	/// </summary>
	static public void SetUIRootActive( bool sw )
	{
		if( null == Singleton<ResidentManager>.Instance )
		{
			return;
		}

		// Acts only on a change. SetActiveRecursively also sets every child, so children that were
		// individually off come back on when sw is true.
		if( Singleton<ResidentManager>.Instance.m_UIRoot.gameObject.active != sw )
		{
			// リソースページが表示された時に、UIeRootが表示されることによりエフェクトでないプレイヤーさんがでないための処理を再設置
			Singleton<ResidentManager>.Instance.m_UIRoot.gameObject.SetActiveRecursively(sw);
		}
	}


	/// <summary>
	/// そのままResidentManager でのダイアログコライダー設定(Boolだからsetに)
	/// </summary>
	static public void SetDialogCollider(bool sw)
	{
		if (null == Singleton<ResidentManager>.Instance)
		{
			return;
		}

		Singleton<ResidentManager>.Instance.m_DialogCollider.enabled = sw;
	}

	static public void SetScreenMaskColor(ref Color color)
	{
		if (null == Singleton<ResidentManager>.Instance)
		{
			return;
		}

		// Unlike SetMaskColor, this leaves m_CurColor alone, so the next fade still starts from
		// the previous tint.
		Singleton<ResidentManager>.Instance.m_ScreenMask.color = color;
	}

	/// <summary>
	/// スクリーンマスクの表示を切り替える
	/// </summary>
	static public void SetScreenMask( bool sw )
	{
		if( null == Singleton<ResidentManager>.Instance )
		{
			return;
		}

		// Both branches set isEffectEnd but leave m_WipeKind as it is; Update steps a fade only
		// while isEffectEnd is false, so a fade in progress stops where it is.
		if (sw)
		{
			if( !Singleton<ResidentManager>.Instance.m_UICamera.gameObject.active )
			{
				Singleton<ResidentManager>.Instance.m_UICamera.gameObject.active = true;
			}
			Singleton<ResidentManager>.Instance.m_ScreenMask.enabled = true;
			Singleton<ResidentManager>.Instance.isEffectEnd = true;

			Singleton<ResidentManager>.Instance.m_ScreenMask.material = Singleton<ResidentManager>.Instance.m_MatNowLoading;
			Singleton<ResidentManager>.Instance.m_ScreenMask.color = s_FadeOutColor;
		}
		else
		{
			Singleton<ResidentManager>.Instance.m_ScreenMask.enabled = false;  
			Singleton<ResidentManager>.Instance.isEffectEnd = true;

			Singleton<ResidentManager>.Instance.m_ScreenMask.material = Singleton<ResidentManager>.Instance.m_MatNowLoading;
			Singleton<ResidentManager>.Instance.m_ScreenMask.color = Color.clear;
		}
	}

	/// <summary>
	/// マスク色
	/// </summary>
	public void	SetMaskColor( Color col )
	{
		// Keeping m_CurColor in step means the next FadeIn or FadeOut starts from this color.
		m_CurColor = col;
		m_ScreenMask.color = m_CurColor;
	}

	/// <summary>
	/// Closes any loading dialog left by the last fade-out, then fades the mask from the current
	/// tint to clear. Update holds the fade at its start until that dialog reports Close, and a
	/// length of 0 or less hides the mask at once.
	/// </summary>
	public void FadeIn( float sec )
	{
		m_UseLoadingDialog = true;
		m_UseLoadingDialogType = DlgType.Loading;
		if( m_LoadingDialog != null){
			m_LoadingDialog.CloseRequest();
		}
		// フェイドインの時間が０
		if( sec <= 0 ){
			m_ScreenMask.enabled  = false;
			isEffectEnd           = true;
			m_WipeKind = WIPE.NONE;
			return;
		}

		if( !m_UICamera.gameObject.active ){
			m_UICamera.gameObject.active = true;
		}
		m_ScreenMask.enabled = true;	// BaseCamさんはm_InputCamに対しfalse

		m_WipeKind = WIPE.FADE_IN;
		m_WipeTime = sec;
		m_WipeCurTime = 0;

		isEffectEnd = false;
		m_SrcColor  = m_CurColor;
		m_DstColor  = Color.clear;
		m_ScreenMask.color  = m_CurColor;
	}

	/// <summary>
	/// Starts a timed fade from the current tint to full cover. Because m_UseLoadingDialog is set,
	/// Update opens a loading dialog on reaching full cover; toTree selects the YTLoading material
	/// and dialog. A length of 0 or less covers the screen immediately, opens no dialog and leaves
	/// m_CurColor unchanged.
	/// </summary>
	public void FadeOut( float sec , bool toTree = false)
	{
		m_UseLoadingDialog = true;
		m_UseLoadingDialogType = DlgType.Loading;
		if( sec <= 0 ){
			m_UICamera.gameObject.active = true;
			m_ScreenMask.enabled  = true;	// BaseCamさんはm_InputCamに対しfalse
			m_ScreenMask.color    = s_FadeOutColor;
			isEffectEnd           = true;
			m_WipeKind            = WIPE.NONE;
			return;
		}
		
		if( !m_UICamera.gameObject.active ){
			m_UICamera.gameObject.active = true;
		}
		if( !m_ScreenMask.gameObject.active ){
			m_ScreenMask.gameObject.active = true;
		}
		m_ScreenMask.enabled = true;	// BaseCamさんはm_InputCamに対しfalse

		m_WipeKind = WIPE.FADE_OUT;
		m_WipeTime = sec;
		m_WipeCurTime = 0;
		
		isEffectEnd = false;
		m_SrcColor  = m_CurColor;
		m_DstColor  = s_FadeOutColor;

		if( toTree ){
			m_ScreenMask.material = Singleton<ResidentManager>.Instance.m_MatYTLoading;
			m_UseLoadingDialogType = DlgType.YTLoading;
		}else{
			m_ScreenMask.material = Singleton<ResidentManager>.Instance.m_MatNowLoading;
		}
		m_ScreenMask.color = m_CurColor;
	}

	/// <summary>
	/// Fades toward any color using the plain fade material. The loading dialog appears at the end
	/// only when useLoadingDialog is true; by default the effect ends as soon as the color is
	/// reached.
	/// </summary>
	public void FadeOutColor( float sec , Color outColor, bool useLoadingDialog = false)
	{
		m_UseLoadingDialog = useLoadingDialog;
		m_UseLoadingDialogType = DlgType.Loading;
		// フェイドアウトの時間が０
		if( sec <= 0 ){
			m_UICamera.gameObject.active = true;
			m_ScreenMask.material = m_MatFade;
			m_ScreenMask.enabled  = true;	// BaseCamさんはm_InputCamに対しfalse
			m_ScreenMask.color    = outColor;
			isEffectEnd           = true;
			m_WipeKind            = WIPE.NONE;
			return;
		}

		if( !m_UICamera.gameObject.active ){
			m_UICamera.gameObject.active = true;
		}
		if( !m_ScreenMask.gameObject.active ){
			m_ScreenMask.gameObject.active = true;
		}
		m_ScreenMask.enabled = true;	// BaseCamさんはm_InputCamに対しfalse

		m_WipeKind = WIPE.FADE_OUT;
		m_WipeTime = sec;
		m_WipeCurTime = 0;

		isEffectEnd = false;
		m_SrcColor  = m_CurColor;
		m_DstColor  = outColor;
		m_ScreenMask.material = m_MatFade;
		m_ScreenMask.color = m_CurColor;
	}

	public void Update()
	{
		// 画面サイズを変更すると、UIRootを再更新する
		if (m_fOldScreenX != Screen.width || m_fOldScreenY != Screen.height)
		{
			float scal = (float)Screen.height/(float)Screen.width;

			// UIRootのScalingStyle==FixedSizeOnMobileで利用される高さ
			if( scal < 1.5f )
			{
				scal=1.5f;
			}
			float newHeight = 640.0f * scal;

			// リストにあるUIRootをすべて変更する
			for (int i = 0; i < UIRoot.list.Count; ++i)
			{
				// Every registered UIRoot is resized, not only m_UIRoot, using the same 640 *
				// max(ratio, 1.5) rule as Init.
				UIRoot.list[i].manualHeight = (int)newHeight;
			}

			// 保存
			m_fOldScreenX = Screen.width;
			m_fOldScreenY = Screen.height;
			// m_bNowScreenSizeChange is true only for the frame in which the change is detected;
			// the next unchanged frame clears it.
			m_bNowScreenSizeChange = true;
		}
		else
		{
			m_bNowScreenSizeChange = false;
		}

		if( false == isEffectEnd ) {
			switch( m_WipeKind ) {
			case WIPE.FADE_IN:
				// The fade-in does not advance while a loading dialog is still open. Once the
				// dialog is closed or gone, the reference is dropped and the clock starts.
				if( null == m_LoadingDialog || m_LoadingDialog.dmode == Dialog.Mode.Close ){
					// ローディングが被さっていると屋状態が終わらない。→全て終了だと見なす
					m_LoadingDialog  = null;
					m_WipeCurTime += Time.deltaTime;

					// ft is the clamped fraction elapsed. With m_WipeTime 0.5 and frames of 0.1 s,
					// the tint moves 20%, then 40% of the way, and lands exactly on the target at
					// 0.5 s.
					float ft = ( m_WipeCurTime / m_WipeTime );
					if( ft > 1.0f ){
						ft = 1.0f;
					}
					m_CurColor = Color.Lerp( m_SrcColor , m_DstColor , ft );
					m_ScreenMask.color = m_CurColor;

					// アニメーションが終わった
					if( m_WipeCurTime >= m_WipeTime ){
						// Reaching the end disables the mask rather than leaving a clear texture
						// drawn.
						m_ScreenMask.enabled  = false;	// BaseCamさんはm_InputCamに対しfalse
						isEffectEnd           = true;
						m_WipeKind            = WIPE.NONE;
					}
				}
				break;

			case WIPE.FADE_OUT:
				{
					m_WipeCurTime += Time.deltaTime;
					
					float ft = ( m_WipeCurTime / m_WipeTime );
					if( ft > 1.0f ){
						ft = 1.0f;
					}
					m_CurColor = Color.Lerp( m_SrcColor , m_DstColor , ft );
					m_ScreenMask.color = m_CurColor;

					// アニメーションが終わった
					if( m_WipeCurTime >= m_WipeTime )
					{
						// At full cover with the loading dialog in use, the first frame opens the
						// dialog and later frames wait for it to reach Stay, so isEffectEnd stays
						// false while the dialog opens.
						if (m_UseLoadingDialog) {
							if (m_LoadingDialog == null) {
								m_LoadingDialog = CreateLoadingDialog(m_UseLoadingDialogType);
							}
							else if (m_LoadingDialog.dmode == Dialog.Mode.Stay) {
								isEffectEnd = true;
								m_WipeKind = WIPE.NONE;
							}
						}
						else
						{
							isEffectEnd = true;
							m_WipeKind = WIPE.NONE;
						}
					}
				}
				break;
			case WIPE.NONE:
				// A NONE state with isEffectEnd false only settles the flag.
				isEffectEnd =true;
				break;
			default:
				break;
			}
		}
	}
	/// <summary>
	/// LateUpdate
	/// </summary>
	public void LateUpdate(){
		// A pause dropped the packed cut-in texture; the reload runs here, on the first frame
		// after resuming.
		if( mb_CutInReloadFlag ){
			CutInReload();	// カットイン画像の再読み込み
		}
		// カウントダウン
		if( m_CountDownMillSec >= 0 ){
			// A pre_time of 0 means there is no reference yet, so the first frame deducts nothing.
			if( pre_time == 0.0f ){
				pre_time = Time.realtimeSinceStartup;
			}
			float cur_time = Time.realtimeSinceStartup;
			float diff_time = cur_time - pre_time;
			// Elapsed real time is truncated to whole milliseconds: at pre_time 10.0000 and now
			// 10.0167, 16 ms are deducted and pre_time advances to 10.016.
			int diff_msec = (int)( diff_time*1000 );
			m_CountDownMillSec -= diff_msec;
			if( m_CountDownMillSec < 0 ){
				// Going below zero rolls over a day. If days remain, one is taken and a full 24
				// hours restored, dropping the milliseconds overshot; if none remain, the timer
				// holds at 0, and this block keeps running each frame because 0 still passes the
				// check above.
				if( m_LastDay > 0 ){
					m_LastDay--;
					m_CountDownMillSec = 24*60*60*1000;	// 24時間をミリ秒に
				}else{
					m_CountDownMillSec = 0;
				}
			}
			// Only the whole milliseconds taken off are consumed; the remainder carries to the next frame.
			pre_time += diff_msec / 1000.0f;
		}
	}

	//------------------------------------------------------------------
	/* Private */
	/// <summary>
	/// CreateLoadingDialog
	/// </summary>
	/// <returns>The loading dialog.</returns>
	/// <param name="type">Type.</param>
	private Dialog CreateLoadingDialog( DlgType type ){
		Dialog loadingDialog = null;	// 戻り値

		// Any type other than YTLoading gets the standard loading dialog with its "Loading..."
		// message.
		switch( type ){
		case DlgType.Loading:
			loadingDialog = Dialog.OpenLoading();
			loadingDialog.SetMainMessage("Loading...");
			break;
		case DlgType.YTLoading:
			loadingDialog = Dialog.OpenYTLoading();
			break;
		default:
			loadingDialog = Dialog.OpenLoading();
			loadingDialog.SetMainMessage("Loading...");
			break;
		}
		return loadingDialog;
	}

	/// <summary>
	/// 著作権パックをDLして、読み込みます。
	/// 通信が成功するまで処理が戻りません
	/// </summary>
	public IEnumerator ComTextDownLoad()
	{
		// Retries until a download succeeds, and each attempt may take up to 20 seconds. After a
		// failure, the service-close dialog is opened if no dialog is showing and stays open while
		// retrying.
		float waitTime = 20.0f;
		bool downloadSuccess = false;
		while(!downloadSuccess)
		{
			isComTextLoaded = false;
			yield return StartCoroutine(Coroutine_ComTextDownLoad(waitTime));
			if(isComTextLoaded)
			{
				downloadSuccess = true;
			}
			else
			{
				//ダウンロードに失敗したのでダイアログを表したままに
				if(!Dialog.IsOpenDialog())
				{
					// ダイアログを開く。
					Dialog errorDialog = Dialog.OpenServiceClose(false);
				}
			}
		}
		
	}

	/// <summary>
	/// WWWで著作権パックの読み込みを試みます
	/// </summary>
	private IEnumerator Coroutine_ComTextDownLoad(float waitTime)
	{
		isComTextLoaded = false;
		// Supplying form data makes WWW send a POST; the form holds a single field.
		WWWForm form = new WWWForm();
		form.AddField( "g", "g" );
		Hashtable headers = form.headers;
		headers["User-Agent"] = "RTD-Client-App";	// SNSプラットフォームがスマートフォンと判定しないように

		string textAddress = "https://comtext.example/rtd/6.0.2/en/com_text8.json";
		WWW www = null;
		// A constructor exception or a null result ends the attempt with isComTextLoaded still
		// false, which ComTextDownLoad treats as a failure and retries.
		try
		{
			www = new WWW("https://comtext.example/rtd/6.0.2/en/com_text8.json",form.data,headers);
		}
		catch (Exception someException)
		{
			yield break;
		}
		
		if(www == null)
		{
			yield break;
		}
		
		// Time.time is scaled game time, so the limit follows Time.timeScale; the request is
		// polled every 10 ms until it is done or over the limit.
		float startTime = Time.time;
		while (!www.isDone)
		{
			if (waitTime < Time.time - startTime)
			{
				yield break;
			}
			
			yield return new WaitForSeconds(0.010f);
		}
		
		// A transport error or an empty body also ends the attempt as a failure.
		if(!string.IsNullOrEmpty(www.error))
		{
			yield break;
		}
		
		if(string.IsNullOrEmpty(www.text))
		{
			yield break;
		}
		
		// ダウンロードしたテキストを読み込む
		string wwwText = www.text;
		// On success, the downloaded JSON replaces the common text that Init parsed from the
		// bundled asset, so every getter now reads the downloaded values.
		m_CommonText = JsonMapper.ToObject<CommonText>(wwwText);
		isComTextLoaded = true;
	}

	//--------------------------



	public void CreatePartyCutinTexure(){

		// Without a party nothing happens, and any earlier cut-ins stay in place.
		if( ClientData.m_UnitParty == null || ClientData.m_UnitParty.Count == 0 )
		{
			return;
		}

		//各ユニット 0,81 のようなデータ
		int[] useunit_keynos = new int[ClientData.m_UnitParty.Count];
		{
			// Unused slots stay -1. Valid flag numbers are packed to the front, so the first -1
			// marks the end of the list.
			for(int i=0; i<useunit_keynos.Length; i++) useunit_keynos[i] = -1;
		}
		int p = 0;
		for(int i=0; i<ClientData.m_UnitParty.Count; ++i)
		{
			if(	ClientData.m_UnitParty[i]==null
			   || ClientData.m_UnitParty[i].unit==null
			   ){
				continue;
			}
			int flag_no = ClientData.m_UnitParty[i].unit.master.flag_no;
			// Duplicates and flag numbers of 0 or less are dropped: a party with flags 81, 81, 0,
			// 12 yields 81, 12, -1, -1.
			for(int j = 0; j<i; ++j) if(useunit_keynos[j] == flag_no){ flag_no = -1; break;} //重複
			if( 0 < flag_no ){
				useunit_keynos[p] = flag_no;
				++p;
			}
		}

		// When a texture and list already exist and every wanted unit is already in m_CutInData,
		// the existing pack is reused; units that left the party do not force a rebuild.
		if( m_CutInData != null && m_DstTexture != null )
		{
			bool alreadyCreated = true;
			for(int i=0; i<useunit_keynos.Length; ++i)
			{
				if(useunit_keynos[i] == -1)
				{
					continue;
				}
				if( IsUnitCutin(useunit_keynos[i]) == false )
				{
					alreadyCreated = false;
					break;
				}
			}
			if( alreadyCreated )
			{
				return;
			}
		}
		else
		{
			// A missing list or texture always leads to a full rebuild.
			m_CutInData = new List<int>( GlobalDefines.PartyMemberMax );
		}

		List<Texture2D> texlist = new List<Texture2D>( useunit_keynos.Length );

		m_CutInData.Clear();		
		//各ユニットの現状データを取ってくる
		for(int i=0; i<useunit_keynos.Length; ++i){
			// Stops at the first -1, the end of the compacted keys.
			if(useunit_keynos[i] == -1){break;}

			//Texture取り出し
			
			Texture2D tex = CutinAssetBundleManager.GetTexture(useunit_keynos[i]);

			// Units whose texture is not found are left out of both lists, which keeps texlist,
			// m_DstRect and m_CutInData index-aligned.
			if( tex )
			{
				texlist.Add(tex);
				m_CutInData.Add(useunit_keynos[i]);
			}
		}

		if( texlist.Count > 0 )
		{
			m_DstRect = new Rect[texlist.Count];

			if( m_DstTexture )
			{
				// A texture smaller than 512 in either dimension is replaced by a new 512x512 one
				// in the first cut-in's format and assigned to the atlas material; a larger
				// existing texture is reused.
				if( m_DstTexture.width < 512 || m_DstTexture.height < 512 )
				{
					TextureFormat format = texlist[0].format;
					
					if (m_DstTexture) {
						DestroyObject(m_DstTexture);
						m_DstTexture = null;
					}
					m_DstTexture = new Texture2D(512, 512, format, false);
					m_CutIn.spriteMaterial.mainTexture = m_DstTexture;
				}
			}
			else
			{
				TextureFormat format = texlist[0].format;
				m_DstTexture = new Texture2D(512, 512, format, false);
	
				m_CutIn.spriteMaterial.mainTexture = m_DstTexture;
			}

			// The rects written to m_DstRect are used below as fractions of m_DstTexture's width
			// and height.
			SystemUtility.TexturePacked( ref m_DstRect , ref m_DstTexture , texlist.ToArray() );

			// 最初作成時はIcon_Base,Battle_Cutin_BaseのUIAtlas.Spriteが無い問題を回避
			if (m_CutIn.spriteList.Count > 2){
				// Keeps only the first two sprites, which must be the Cutin_base and
				// Battle_Cutin_base templates, and discards the sprites generated by the last
				// build.
				m_CutIn.spriteList.RemoveRange(2, m_CutIn.spriteList.Count - 2);
			}
			UIAtlas.Sprite	baseSprite = m_CutIn.GetSprite( "Cutin_base" );
			UIAtlas.Sprite	baseSprite_b = m_CutIn.GetSprite( "Battle_Cutin_base" );

			for( int i = 0 ; i < texlist.Count ; ++i )
			{
				if( baseSprite != null )
				{
					// UIAtlasの詳細データ設置
					UIAtlas.Sprite sprite = new UIAtlas.Sprite();

					sprite.name = string.Format("C{0,0:D2}", ( i + 1 ) );

					// Each sprite copies the template's size and is offset by the packed position.
					// y is flipped from bottom-up UV to top-down pixels: a rect at yMin 0.5 with
					// height 0.25 in a 512 texture starts (1 - 0.75) * 512 = 128 pixels from the
					// top.
					sprite.inner = new Rect( baseSprite.inner.x + m_DstRect[i].xMin * m_DstTexture.width,
					                         baseSprite.inner.y + ( 1 - ( m_DstRect[i].yMin + m_DstRect[i].height ) ) * m_DstTexture.height ,
					                         baseSprite.inner.width,
					                         baseSprite.inner.height );
					sprite.outer = new Rect( baseSprite.outer.x + m_DstRect[i].xMin * m_DstTexture.width,
					                         baseSprite.outer.y + ( 1 - ( m_DstRect[i].yMin + m_DstRect[i].height ) ) * m_DstTexture.height ,
					                         baseSprite.outer.width,
					                         baseSprite.outer.height );
	
					m_CutIn.spriteList.Add( sprite );
				}



				if( baseSprite_b != null )
				{
					// UIAtlasの詳細データ設置
					UIAtlas.Sprite sprite = new UIAtlas.Sprite();
					
					sprite.name = string.Format("BC{0,0:D2}", ( i + 1 ) );
					
					sprite.inner = new Rect( baseSprite_b.inner.x + m_DstRect[i].xMin * m_DstTexture.width,
					                         baseSprite_b.inner.y + ( 1 - ( m_DstRect[i].yMin + m_DstRect[i].height ) ) * m_DstTexture.height ,
					                         baseSprite_b.inner.width,
					                         baseSprite_b.inner.height );
					sprite.outer = new Rect( baseSprite_b.outer.x + m_DstRect[i].xMin * m_DstTexture.width,
					                         baseSprite_b.outer.y + ( 1 - ( m_DstRect[i].yMin + m_DstRect[i].height ) ) * m_DstTexture.height ,
					                         baseSprite_b.outer.width,
					                         baseSprite_b.outer.height );
					
					m_CutIn.spriteList.Add( sprite );
				}

				
			}

			for(int i = 0; i < texlist.Count; ++i )
			{
				// The source textures are unloaded after packing.
				Resources.UnloadAsset(texlist[i]);
			}
			texlist.Clear();
		}
	}

	/// <summary>
	/// CreateEventCutinTexture
	/// </summary>
	public void CreateEventCutinTexture()
	{
		// nullの場合はデフォルト処理を行う
		Texture2D[] texs = null;

		// カットイン生成
		CreateEventCutinTexture( texs );
	}
	
	/// <summary>
	/// カットイン生成.
	/// </summary>
	/// <param name="cutin_names">Cutin_names.引数にnullの場合、デフォルトのものを作成する</param>
	public void CreateEventCutinTexture(string[] cutin_names )
	{

		if( cutin_names == null )
		{
			// Builds default names C15012 to C15021: i + 12 is written with two digits after the
			// C150 prefix.
			cutin_names = new string[10];
			for( int i=0;  i < cutin_names.Length; ++i )
			{
				cutin_names[i] = "C150"+string.Format("{0:D2}", i+12);
			}
		}

		Texture2D[] texs = new Texture2D[ cutin_names.Length ];

		for( int i=0; i < texs.Length; ++i )
		{
			texs[i] = CutinAssetBundleManager.GetTextureByMDBIconName(cutin_names[i], false);
			
			// A missing texture is only logged; its null slot is filtered out by the Texture2D[]
			// overload.
			if( texs[i] == null ){
				Debug.LogWarning( ">"+cutin_names[i] + " is not found." );
			}
		}
		
		// カットインを1つのテクスチャに詰め込む
		CreateEventCutinTexture( texs );
	}

	/// <summary>
	/// テクスチャ配列からイベントカットインを生成する
	/// </summary>
	/// <param name="texs">カットインテクスチャ。nullの場合、デフォルトのものを使用する</param>
	public void CreateEventCutinTexture(Texture2D[] texs)
	{

		// When texs is null, the 10 default cut-ins below are loaded. Textures that are null (not
		// found) are skipped.
		string[] def_list = new string[10];
		if( texs == null )
		{
			texs = new Texture2D[10];
			def_list = new string[ 10 ]
			{
				"C10000",
				"C10001",
				"C10002",
				"C10003",
				"C10004",
				"C10010",
				"C10011",
				"C10012",
				"C10013",
				"C10014"
			};

			for( int i=0;  i < texs.Length; ++i )
			{
				texs[i] = CutinAssetBundleManager.GetTextureByMDBIconName(def_list[i], false);
			}
		}
		// Null entries are removed, so a missing cut-in shifts the later ones down one position.
		texs = Array.FindAll( texs, t => t != null );
		// カットインパック用テクスチャ
		TextureFormat format = TextureFormat.DXT5;
		// A new 1024x1024 DXT5 texture, without mipmaps and in linear color space, is made on
		// every call.
		m_EveCutInPackTex = new Texture2D(1024, 1024, format, false, true);

		// uv値保存用
		Rect[] saveUVRects = new Rect[10];

		if( texs != null )
		{
			SystemUtility.TexturePacked(ref saveUVRects, ref m_EveCutInPackTex, texs);

			// カットインイメージをuvパックした200x50を参照
			UIAtlas.Sprite	baseSprite   = m_EveCutInAtlas.GetSprite( "Cutin_base" );
			UIAtlas.Sprite	baseSprite_b = m_EveCutInAtlas.GetSprite( "Battle_Cutin_base" );
			
			// イベントカットインUIAtlasはCutin_baseとBattle_Cutin_baseのSpriteしか通常使わないので、
			// それ以外の不要なSpriteは最初から削除しておく
			if (m_EveCutInAtlas.spriteList.Count > 2){
				// Here the template sprites are looked up before trimming, so they must be among
				// the first two entries.
				m_EveCutInAtlas.spriteList.RemoveRange(2, m_EveCutInAtlas.spriteList.Count - 2);
			}
			m_EveCutInAtlas.spriteMaterial.mainTexture = m_EveCutInPackTex;

			// 参照値はreadonlyという警告が出るためインライン化
			float bInnerBaseX = baseSprite_b.inner.x;
			float bInnerBaseY = baseSprite_b.inner.y;
			float bInnerBaseW = baseSprite_b.inner.width;
			float bInnerBaseH = baseSprite_b.inner.height;
			float innerBaseX = baseSprite.inner.x;
			float innerBaseY = baseSprite.inner.y;
			float innerBaseW = baseSprite.inner.width;
			float innerBaseH = baseSprite.inner.height;
			float bOuterBaseX = baseSprite_b.outer.x;
			float bOuterBaseY = baseSprite_b.outer.y;
			float bOuterBaseW = baseSprite_b.outer.width;
			float bOuterBaseH = baseSprite_b.outer.height;
			float outerBaseX = baseSprite.outer.x;
			float outerBaseY = baseSprite.outer.y;
			float outerBaseW = baseSprite.outer.width;
			float outerBaseH = baseSprite.outer.height;
			
			// アトラス作成
			for( int i = 0 ; i < saveUVRects.Length ; ++i )
			{
				// 倍率設定
				UIAtlas.Sprite	critical_sprite;
				{
					// UIAtlasの詳細データ設置
					critical_sprite = new UIAtlas.Sprite();

					// The critical sprite takes the texture name plus "_critical" and the
					// Cutin_base geometry. The battle sprite below takes the bare texture name and
					// the Battle_Cutin_base geometry, so event sprites are found by source texture
					// name rather than by a numbered index.
					critical_sprite.name = string.Format("{0}{1}_critical", texs[i].name ,"");

					critical_sprite.inner = new Rect( innerBaseX + saveUVRects[i].xMin * m_EveCutInPackTex.width,
					                                  innerBaseY + ( 1 - ( saveUVRects[i].yMin + saveUVRects[i].height ) ) * m_EveCutInPackTex.height ,
					                                  innerBaseW,
					                                  innerBaseH );
					critical_sprite.outer = new Rect( outerBaseX + saveUVRects[i].xMin * m_EveCutInPackTex.width,
					                                  outerBaseY + ( 1 - ( saveUVRects[i].yMin + saveUVRects[i].height ) ) * m_EveCutInPackTex.height ,
					                                  outerBaseW,
					                                  outerBaseH );
					
					m_EveCutInAtlas.spriteList.Add( critical_sprite );
				}	
				
				// バトル用
				{
					// UIAtlasの詳細データ設置
					UIAtlas.Sprite	b_sprite = new UIAtlas.Sprite();
					
					b_sprite.name = texs[i].name;
					
					b_sprite.inner = new Rect( bInnerBaseX + saveUVRects[i].xMin * m_EveCutInPackTex.width,
					                           bInnerBaseY + ( 1 - ( saveUVRects[i].yMin + saveUVRects[i].height ) ) * m_EveCutInPackTex.height ,
					                           bInnerBaseW,
					                           bInnerBaseH );
					b_sprite.outer = new Rect( bOuterBaseX + saveUVRects[i].xMin * m_EveCutInPackTex.width,
					                           bOuterBaseY + ( 1 - ( saveUVRects[i].yMin + saveUVRects[i].height ) ) * m_EveCutInPackTex.height ,
					                           bOuterBaseW,
					                           bOuterBaseH );
					
					m_EveCutInAtlas.spriteList.Add( b_sprite );
				}
			}
		}
	}


	/// <summary>
	/// カットインのUIAtlasを再設定する
	/// </summary>
	private void InitCutinAtlas( ref UIAtlas atlas,ref Rect[] uvs,ref Texture2D texture )
	{
		// Atlasにはベースパネル分のSpriteが一つ入ることを前提とする
		UIAtlas.Sprite	baseSprite   = atlas.GetSprite( "Cutin_base" );
		UIAtlas.Sprite	baseSprite_b = atlas.GetSprite( "Battle_Cutin_base" );

		// Works only when both templates exist. It rebuilds the given atlas the same way
		// CreatePartyCutinTexure does: one C## and one BC## sprite per rect, numbered by position
		// from 01.
		if( baseSprite != null && baseSprite_b != null )
		{
			// 最初作成時はIcon_Base,Battle_Cutin_BaseのUIAtlas.Spriteが無い問題を回避
			if( atlas.spriteList.Count > 2){
				atlas.spriteList.RemoveRange(2, atlas.spriteList.Count - 2);
			}

			atlas.spriteMaterial.mainTexture = texture;

			for( int i = 0 ; i < uvs.Length ; ++i )
			{
				// UIAtlasの詳細データ設置
				UIAtlas.Sprite sprite = new UIAtlas.Sprite();

				sprite.name = string.Format("C{0,0:D2}", ( i + 1 ) );

				sprite.inner = new Rect( baseSprite.inner.x + uvs[i].xMin * texture.width,
				                         baseSprite.inner.y + ( 1 - ( uvs[i].yMin + uvs[i].height ) ) * texture.height ,
				                         baseSprite.inner.width,
				                         baseSprite.inner.height );
				sprite.outer = new Rect( baseSprite.outer.x + uvs[i].xMin * texture.width,
				                         baseSprite.outer.y + ( 1 - ( uvs[i].yMin + uvs[i].height ) ) * texture.height ,
				                         baseSprite.outer.width,
				                         baseSprite.outer.height );

				atlas.spriteList.Add( sprite );

				UIAtlas.Sprite s_sprite = new UIAtlas.Sprite();
				
				s_sprite.name = string.Format("BC{0,0:D2}", ( i + 1 ) );
				
				s_sprite.inner = new Rect( baseSprite_b.inner.x + uvs[i].xMin * texture.width,
				                           baseSprite_b.inner.y + ( 1 - ( uvs[i].yMin + uvs[i].height ) ) * texture.height ,
				                           baseSprite_b.inner.width,
				                           baseSprite_b.inner.height );
				s_sprite.outer = new Rect( baseSprite_b.outer.x + uvs[i].xMin * texture.width,
				                           baseSprite_b.outer.y + ( 1 - ( uvs[i].yMin + uvs[i].height ) ) * texture.height ,
				                           baseSprite_b.outer.width,
				                           baseSprite_b.outer.height );
				
				atlas.spriteList.Add( s_sprite );
			}

			baseSprite = null;
			baseSprite_b = null;
		}
	}

	//------------

	/// <summary>
	/// ユニットがカットインに含まれているか
	/// </summary>
	public bool IsUnitCutin( int flag_no )
	{
		// Linear search of m_CutInData, which must be non-null; CreatePartyCutinTexure checks that
		// before calling it.
		for( int i = 0 ; i < m_CutInData.Count ; i++  ){
			if( m_CutInData[i] == flag_no ){
				return true;
			}
		}
		
		return false;
	}

	/// <summary>
	/// カットインのスプライト情報を取得する。
	/// </summary>
	public void GetCutinFaceSpriteInfo( int flag_no,  out string spname , out UIAtlas atlas )
	{
		// The atlas is always m_CutIn; a flag number that was not packed gives an empty spname.
		atlas = m_CutIn;
		spname = string.Empty;
		
		for( int i = 0 ; i < m_CutInData.Count ; i++ )
		{
			// 戦闘前
			if( m_CutInData[i] == flag_no )
			{
				spname = string.Format("C{0,0:D2}", ( i + 1 ) );
				break;
			}
		}
	}
	/// <summary>
	/// バトルのときののユニット情報を入れ込む.
	/// </summary>
	/// <param name="flag_no">ユニットのフラグ番号</param>
	/// <param name="useBigSprite">大きいスプライトを使うか</param>
	public void GetBattleCutinFaceSpriteInfo( int flag_no,  out string spname , out UIAtlas atlas, bool useBigSprite){
		atlas = m_CutIn;
		spname = string.Empty;
		
		for( int i = 0 ; i < m_CutInData.Count ; i++ ){
			// 戦闘前
			if( m_CutInData[i] == flag_no ){
				// useBigSprite picks the Cutin_base-sized C## sprite, otherwise the
				// Battle_Cutin_base-sized BC## sprite; both come from the same packed slot.
				if( useBigSprite ){
					spname = string.Format("C{0,0:D2}", ( i + 1 ) );
				}else{
					spname = string.Format("BC{0,0:D2}", ( i + 1 ) );
				}
				break;
			}
		}
	}

	//-------------------------------------
	void OnApplicationPause( bool pauseStatus )	// ホームキー
	{
		// カットインデータ
		if( pauseStatus )
		{
			// Dropping the texture reference makes CreatePartyCutinTexure skip its reuse check, so
			// the reload after resuming rebuilds every party cut-in.
			m_DstTexture = null;
			m_CutIn.spriteMaterial.mainTexture = null;
			mb_CutInReloadFlag = true;
		}
	}


	void OnApplicationQuit()
	{
	}


	#region PUBLIC実装

	/// <summary>
	/// 画面解像度を変更したか
	/// </summary>
	public bool IsNowChangeScreenSize()
	{
		return m_bNowScreenSizeChange;
	}

	/// <summary>
	/// ダイアログにメッセージをセット
	/// </summary>
	public void SetLoadingMessage( string msg ){

		if( m_LoadingDialog != null ){
			m_LoadingDialog.SetMainMessage( msg );
		}
	}


	/// <summary>
	/// ロード中ダイアログが開いてるか
	/// </summary>
	public bool IsOpenLoadingDialog(){
		bool isOpenDialog = false;
		if( m_LoadingDialog != null && m_LoadingDialog.dmode != Dialog.Mode.Close ){
			isOpenDialog = true;
		}
		return isOpenDialog;
	}


	/// <summary>
	/// ロード中のダイアログを閉じる
	/// </summary>
	public void CloaseLoadingDialog(){
		
	}

	/// <summary>
	/// 開いているダイアログを全て閉じる
	/// </summary>
	public void ClosedDialog_All()
	{
		for( int i=0; i<Dialogs.Length; i++ )
		{
			if( Dialogs[i] != null && Dialogs[i].dmode != Dialog.Mode.Close )
			{
				Dialogs[i].Close();
			}
		}

		// Forgetting the loading dialog lets a pending fade-in proceed, and the next fade-out that
		// ends with the dialog in use opens a new one.
		m_LoadingDialog   = null;
	}

	/// <summary>
	/// メモリ警告対応として必要な処理をしてください。
	/// </summary>
	public void MemoryWarning( string msg )
	{
	}



	 /// <summary>
	 /// 端末から入手したAppVerを比較してキーチェインデータを削除するか否か
	 /// </summary>
	 private bool Check_AppVer()
	 {
		string local_ver= LocalStorage.GetKeyChainItem( GlobalDefines.VER_KEY, true);
		if( local_ver == null )
		{
			LocalStorage.SetKeyChainItem( GlobalDefines.VER_KEY, "6.0.2.0", GlobalDefines.APP_NAME );
			return false;
		}

		string[] local_val = local_ver.Split(new char[1]{'.'});
		string[] app_val = "6.0.2.0".Split(new char[1]{'.'});

		for( int i=0; i<app_val.Length; i++ )
		{
			if( i < local_val.Length )
			{
				int ver1 = int.Parse(local_val[i]);
				int ver2 = int.Parse(app_val[i]);
				if( ver1 < ver2 )
				{
					UpdateKeyChainInfo();
					return false;
				}
			}
		}
		for(int i= local_val.Length; i < app_val.Length; i++ )
		{
			int ver2 = int.Parse(app_val[i]);
			if(ver2 > 0)
			{
				UpdateKeyChainInfo();
				return false;
			}
		}

		return true;
	 }


	/// <summary>
	/// Clears the master hashes so master data is downloaded again, then stores the current app
	/// version so the next comparison passes.
	/// </summary>
	private void UpdateKeyChainInfo()
	{
		// マスタデータダウンロードの為にマスターハッシュも破棄
		SaveDataManager.ClearMasterHashAndBinary();
		
		// AppVerも直さねば誰も幸せにはなれない。
		LocalStorage.SetKeyChainItem( GlobalDefines.VER_KEY, "6.0.2.0", GlobalDefines.APP_NAME );
	}

	/// <summary>
	/// カットイン再読み込み
	/// </summary>
	public void CutInReload(){
		// Rebuilds the party cut-ins and refreshes the main menu header that shows them before
		// clearing the reload flag.
		CreatePartyCutinTexure();
		if( MainMenu.Instance != null ){
			MainMenu.Instance.DisplayHeader();
		}
		mb_CutInReloadFlag = false;
	}
	#endregion

	#region タイマー
	/// <summary>
	/// カウンとダウンタイマー残ミリ秒
	/// </summary>
	private int m_CountDownMillSec;
	/// <summary>
	/// Whole days still to run after m_CountDownMillSec reaches zero.
	/// </summary>
	private int m_LastDay;
	/// <summary>
	/// Realtime stamp up to which elapsed time has been deducted; 0 means the count has not
	/// started.
	/// </summary>
	private float pre_time;
	/// <summary>
	/// カウントダウンタイマーセット
	/// </summary>
	/// <param name="sec">秒</param>
	public void SetCountDownTimer( int sec ){	// サーバー秒で計算
		// Splits seconds into whole days and a sub-day remainder in milliseconds: 90061 seconds
		// gives m_LastDay 1 and 3661 s, i.e. 3661000 ms, which stays under 86,400,000 and fits an
		// int. Zero or negative input leaves the timer unchanged.
		if( sec > 0 ){
			m_LastDay = sec / 86400;			// 残り日数
			sec -= m_LastDay * 86400;
			m_CountDownMillSec = sec * 1000;	// ミリ秒に変換
		}
	}
	/// <summary>
	/// カウントダウンタイマー残ミリ秒
	/// </summary>
	public int GetCountDownMillSec(){
		return m_CountDownMillSec;
	}
	public int GetLastMsec(){
		// Returns hundredths of a second: 3661234 ms gives 234, then 23.
		int cnt = m_CountDownMillSec % 1000;
		cnt /= 10;
		return cnt;
	}
	public int GetLastSec(){
		// 3661234 ms is 3661 s, which leaves 1 after whole minutes are removed.
		int cnt = m_CountDownMillSec / 1000;
		cnt %= 60;
		return cnt;
	}
	public int GetLastMin(){
		// 3661 s is 61 minutes, which gives 1 after whole hours are removed.
		int cnt = m_CountDownMillSec / 1000;
		cnt /= 60;
		cnt %= 60;
		return cnt;
	}
	public int GetLastHour(){
		// Hours within the current day, 0 to 23; days are kept separately in m_LastDay.
		int cnt = m_CountDownMillSec / 1000;
		cnt /= 60;
		cnt /= 60;
		cnt %= 24;
		return cnt;
	}
	public int GetLastDay(){
		int cnt = m_LastDay;
		return cnt;
	}
	#endregion






	public string CloseSupportURL()
	{
		string specialURL = null;
		specialURL = string.Empty;
		return specialURL;
	}

}
