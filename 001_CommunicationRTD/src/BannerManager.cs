/*
 * Shows a title banner advert whose image is downloaded at run time, slides it in and out, and
 * handles taps on it. CheckShowTitleBanner picks the banner index. DownloadBannerImage starts a
 * coroutine that waits for ComManager to finish the download, keeps the texture and enables the
 * component. OpenBanner then sets a request that Update turns into an opening animation.
 * m_BannerAnimeTime carries the animation state: positive while opening, negative while closing,
 * zero when idle.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// バナーマネージャー クラス
/// </summary>
public class BannerManager : Singleton<BannerManager> 
{
	/// <summary>
	/// バナーオブジェクト
	/// </summary>
	public GameObject		m_BannerObj			= null;

	/// <summary>
	/// バナーイメージ
	/// </summary>
	public UITexture		m_BannerTexture		= null;

	/// <summary>
	/// バナークローズボタン
	/// </summary>
	public UISprite			m_CloseSprite		= null;

	/// <summary>
	/// イメージ読み込み中フラグ
	/// </summary>
	private bool			m_ImageLoading		= false;

	/// <summary>
	/// 読み込んだ画像
	/// </summary>
	private Texture			m_LoadTexture		= null;

	/// <summary>
	/// バナーを開くリクエストフラグ
	/// </summary>
	private bool			m_OpenRequest		= false;

	/// <summary>
	/// バナー表示中フラグ
	/// </summary>
	private bool			m_IsBanner			= false;

	/// <summary>
	/// デフォルトの座標の高さ
	/// </summary>
	private float			m_BannerHeightDefault = 0.0f;

	/// <summary>
	/// バナーアニメーション時間
	/// </summary>
	private float			m_BannerAnimeTime	= 0.0f;

	/// <summary>
	/// バナー情報の表示するバナー情報のインデックス
	/// </summary>
	private int				m_ShowBannerIndex	= -1;

	protected override void Awake()
	{
		base.Awake();		
		m_ImageLoading = false;
		// Starts disabled, so Update, which reads the texture height, runs only once a download
		// has succeeded.
		enabled = false;
	}
	
	/// <summary>
	/// 更新処理
	/// </summary>
	public void Update()
	{
		// バナーを開くリクエストが来たか
		if( m_OpenRequest == true )
		{
			// The request is consumed once per open, and the timer is set to the full duration,
			// which then counts down below.
			SetBannerPosition();

			m_BannerObj.SetActiveRecursively(true);
			m_IsBanner = true;
			m_OpenRequest = false;

			// バナーアニメーションの開始
			m_BannerAnimeTime = GlobalDefines.TitleBannerAnime_Time;
		}

		// バナーが開く動き
		if( m_BannerAnimeTime > 0.0f )
		{
			m_BannerAnimeTime -= Time.deltaTime;
			if( m_BannerAnimeTime < 0.0f ){ m_BannerAnimeTime = 0.0f; }

			// バナーの座標を設定
			float iy = BSprine( m_BannerHeightDefault, m_BannerHeightDefault, m_BannerHeightDefault - m_LoadTexture.height, m_BannerAnimeTime );
			Vector3 pos = m_BannerObj.transform.localPosition;
			pos.y = iy;
			m_BannerObj.transform.localPosition = pos;
		}

		// バナーが閉じるアニメーション
		if( m_BannerAnimeTime < 0.0f )
		{
			m_BannerAnimeTime += Time.deltaTime;
			if( m_BannerAnimeTime > 0.0f ){ m_BannerAnimeTime = 0.0f; }

			// バナーの座標を設定
			float iy = BSprine( m_BannerHeightDefault - m_LoadTexture.height, m_BannerHeightDefault, m_BannerHeightDefault, m_BannerAnimeTime * -1.0f );
			Vector3 pos = m_BannerObj.transform.localPosition;
			pos.y = iy;
			m_BannerObj.transform.localPosition = pos;

			// バナーが閉じる
			if( m_BannerAnimeTime == 0.0f )
			{
				CloseBanner();
			}
		}
	}
	/// <summary>
	/// タイトルバナー広告の表示 フラグチェック
	/// </summary>
	public bool CheckShowTitleBanner()
	{
		for( int ii = 0; ii < ResidentManager.Instance.GetTitleBannerDataNum(); ++ii ){
			// Takes the first index for which the flag call returns true; if none does,
			// m_ShowBannerIndex keeps its previous value.
			if( ResidentManager.Instance.SetShowTitleBannerFlag( ii ) ){
				m_ShowBannerIndex = ii;
				return true;
			}
		}

		return false;
	}
	/// <summary>
	/// バナー画像のダウンロード
	/// </summary>
	public void DownloadBannerImage()
	{
		if( ResidentManager.Instance.ShowTitleBannerFlag == false ) { return; }
		if( string.IsNullOrEmpty( ResidentManager.Instance.GetTitleBannerImageUrl( m_ShowBannerIndex ) ) == true ) { return; }
		// Returns early while a download is running, so only one BannerImageDownLoad coroutine is
		// active at a time.
		if( m_ImageLoading == true ) { return; }

		StartCoroutine( BannerImageDownLoad( m_ShowBannerIndex ) );
	}

	/// <summary>
	/// バナーを開く
	/// </summary>
	public void OpenBanner()
	{
		if( ResidentManager.Instance.ShowTitleBannerFlag == false ) { return; }
		m_OpenRequest = true;
	}

	/// <summary>
	/// バナーを閉じる
	/// </summary>
	public void CloseBanner()
	{
		// バナーを非表示にする
		m_BannerObj.SetActiveRecursively( false );
		m_IsBanner		= false;
		m_OpenRequest   = false;		
		enabled			= false;

		if( m_LoadTexture != null )
		{
			// The banner owns the downloaded texture, so it is destroyed here and a new download
			// is needed before the next showing.
			Destroy( m_LoadTexture );
			m_LoadTexture = null;
			enabled = false;
		}
	}

	/// <summary>
	/// バナーを閉じるのアニメーションを行う
	/// </summary>
	public void CloseBannerAnime()
	{
		// バナーアニメーション中の場合、判定を入れ替え
		if( m_BannerAnimeTime > 0.0f )
		{
			// While opening, negating the remaining time moves Update into its closing branch with
			// the same magnitude; a banner that is already closing is left alone.
			m_BannerAnimeTime *= -1.0f;
		}
		else if( m_BannerAnimeTime == 0.0f )
		{
			m_BannerAnimeTime = -GlobalDefines.TitleBannerAnime_Time;
		}
	}

	/// <summary>
	/// バナー画像ダウンロードコルーチン
	/// </summary>
	private IEnumerator BannerImageDownLoad( int index )
	{
		m_ImageLoading = true;

		// 画像URLにサーバーURLがついていないなら、くっつける
		string imageURL = ResidentManager.Instance.GetTitleBannerImageUrl( index );
		// Relative image paths are prefixed with the game server base path; absolute ones are used
		// as given.
		if( Util.IsAbsoluteURL( imageURL ) == false )
		{
			imageURL = "https://rtd.game-server.example/rtd/6.0.2/" + imageURL;
		}

		StartCoroutine( ComManager.Instance.DownloadImage( imageURL, true, false, 0f ) );

		// ダウンロード処理が終わるまで待つ
		while( ComManager.m_DownloadTextureEnd == false )
		{
			yield return new WaitForSeconds( 0.016f );
		}

		m_LoadTexture = ComManager.m_LastLoadTexture;
		// Clearing the shared field hands the texture to this manager, which CloseBanner later
		// destroys.
		ComManager.m_LastLoadTexture = null;

		if( m_LoadTexture != null )
		{
			// ロードした画像をパネル画像に貼り付ける
			m_BannerTexture.material.mainTexture = m_LoadTexture;
			// Sizes the widget to the texture before SetBannerPosition reads its height.
			m_BannerTexture.MakePixelPerfect();

			SetBannerPosition();

			// バナー表示が完了したので更新処理を開始
			enabled = true;
		}
		else
		{
			enabled = false;
		}

		ComManager.Instance.UnloadLoadImage();

		m_ImageLoading = false;
	}

	/// <summary>
	/// バナーの座標を設定
	/// </summary>
	private void SetBannerPosition()
	{
		if( m_LoadTexture != null )
		{
			// バナー広告の座標取得
			float ity = 0.0f;
			// Places the banner the texture height above -480, so a 100-pixel image gives -380, or
			// -468 when is_iPhone5_Display returns true.
			ity = -480.0f + m_LoadTexture.height;
			if( SystemUtility.is_iPhone5_Display() ){
				ity -= 88.0f;	// 下限付近で隠れないように
			}
			Vector3 pos = m_BannerObj.transform.localPosition;
			pos.y = ity;
			m_BannerObj.transform.localPosition = pos;

			// Kept as the resting height, which the Update animations use as an end point.
			m_BannerHeightDefault = ity;
		}
	}

	float BSprine( float f1, float f2, float f3, float t )
	{
		// Quadratic Bezier weighting of three control values: the result is f1 at t=0 and f3 at
		// t=1, with f2 shaping the curve in between.
		return ( 1.0f - t ) * ( 1.0f - t ) * f1 + t * 2.0f * ( 1.0f - t ) * f2 + t * t * f3;
	}
	
	//-------------------------------------------------
	// 広告系イベントタッチ処理
	//-------------------------------------------------
	/// <summary>
	/// バナーをタッチした時の処理
	/// </summary>
	public void OnBannerTouch()
	{
		// アニメーション中orバナー画面が表示されていない
		if (  m_BannerAnimeTime < 0.0f || !m_IsBanner )
		{
			return;
		}

		// バナー広告地紙のURLを取得
		if( string.IsNullOrEmpty( ResidentManager.Instance.GetTitleBannerAppUrl( m_ShowBannerIndex ) ) == false )
		{
			StartCoroutine( BannerHitCoroutine( m_ShowBannerIndex ) );
		}
	}
	private IEnumerator BannerHitCoroutine( int index )
	{
		string analyzeURL = null;
		if( string.IsNullOrEmpty( ResidentManager.Instance.GetTitleBannerAnalyzeURL( index ) ) == false ){
			analyzeURL = ResidentManager.Instance.GetTitleBannerAnalyzeURL( index );
			// An analytics path that does not start with "http" gets the same server prefix as the
			// image.
			if( analyzeURL.StartsWith( "http" ) == false ){
				analyzeURL = "https://rtd.game-server.example/rtd/6.0.2/" + analyzeURL;
			}
		}
		bool installed = AndroidUtilCall.CheckAppInstalled( ResidentManager.Instance.GetTitleBannerAppName( index ) );

		if( analyzeURL != null ){
			// goto is 1 when the app named for this banner is installed and 0 otherwise, and it is
			// sent with the user id in the query.
			int RequestGoto = 0;
			if( installed == true ){
				RequestGoto = 1;
			} else {
				RequestGoto = 0;
			}

			analyzeURL += string.Format( "?user_id={0}&platform={1}&goto={2}"
										, ClientData.m_ComPlayerData.user_id
										, 1
										, RequestGoto
										);
			// Waits for the AccessURL coroutine to finish before opening any URL, so the report is
			// attempted before control leaves the game.
			yield return StartCoroutine( ComManager.Instance.AccessURL( analyzeURL, 0.2f ) );
		}

		// An installed app is opened through the banner's app URL; otherwise its store URL is
		// opened.
		if( installed == true ) {
			Application.OpenURL( ResidentManager.Instance.GetTitleBannerAppUrl( index ) );
		} else {
			Application.OpenURL( ResidentManager.Instance.GetTitleBannerStoreUrl( index ) );
		}
	}
	/// <summary>
	/// バナーをタッチした時の処理
	/// </summary>
	public void OnBannerCloseTouch()
	{
		// バナーを閉じる
		CloseBannerAnime();
	}
}
