/*
 * Keeps one banner texture per requested area id: it loads the file from a local cache directory
 * when a file with the banner's base name is there, and otherwise shows the default material's
 * texture and queues a download through LoadTextureManager. Callers pass ids to RequestBanners and
 * then call StartDownload, which rebuilds the lookup, deletes cached files that are no longer
 * referenced and issues the downloads. DownloadCallback matches each finished request back to its
 * banner, caches the bytes, builds the texture and fires the optional setup callback. IsLoaded
 * only tracks the state field, which Update returns to WAIT on the frame after StartDownload.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;

/// <summary>
/// エリア選択のバナー処理を管理する
/// </summary>
public class EventAreaBannerManager : Singleton<EventAreaBannerManager>
{
	/// <summary>
	/// エリア用のバナー保存ディレクトリ
	/// </summary>
	private static readonly string BANNER_SERVER_DIRECTORY	= "BANNER/";		//バナー保存ディレクトリ：サーバー
	private static readonly string BANNER_LOCAL_DIRECTORY	= "banner/";		//バナー保存ディレクトリ：ローカル
	/// <summary>
	/// Areas whose banner name equals this value are skipped in StartDownload, so GetBanner returns
	/// null for them.
	/// </summary>
	private static readonly string BANNER_DUMMY_FILENAME	= "test_banner";	//ダミー用バナーファイル名
	/// <summary>
	/// Server URL prefix for relative banner names; it is set in Awake and applied by
	/// ConvertAbsoluteURL.
	/// </summary>
	private string m_DLC_Path;
	private string m_LocalFilePath;
	/// <summary>
	/// Placeholder for banners not yet downloaded; StartDownload reads its mainTexture, so it must
	/// be assigned before then.
	/// </summary>
	public Material m_DefaultMaterial;

	/// <summary>
	/// ステート
	/// </summary>
	private enum State { WAIT, START_DOWNLOAD, DOWNLOADING }

	public delegate void CallbackSetupBanner(EventAreaBanner banner);
	private CallbackSetupBanner m_SetupBannerCallback;

	public delegate void DownloadedCallback(EventAreaBanner banner);

	/// <summary>
	/// Every banner StartDownload creates is stored here, including those still downloading, so
	/// releasing this dictionary releases all of them.
	/// </summary>
	private Dictionary<int, EventAreaBanner> m_AvailableBanners;	// 現在読み込まれているバナー情報
	/// <summary>
	/// Base names of banners in use; DeleteUnuesedBannerFiles deletes any cached file not named
	/// here.
	/// </summary>
	private List<string> m_ReferenceBanners;	// 現在有効で使用されているバナーのファイル名リスト
	/// <summary>
	/// Banners with no cached file; a banner's index in this list is also its request id.
	/// </summary>
	private List<EventAreaBanner> m_DownloadBanners;	// Downloadが必要なバナーリスト
	/// <summary>
	/// Must be set by RequestBanners before each StartDownload, which sets it back to null when
	/// done.
	/// </summary>
	private int[] m_ReqAreaIds = null;		// StartDownload()で読み込み要求するエリアのID配列
	private State m_State = State.WAIT;		// ステート管理
	private bool m_IsDownloading = false;    // ダウンロードしているかフラグ
	private List<string> m_LocalFileList;   // ローカルファイルリスト

	protected override void Awake()
	{
		base.Awake();

		// ダウンロード保存先ディレクトリを設定
		m_LocalFilePath = Util.GetCachePath () + BANNER_LOCAL_DIRECTORY;
		m_DLC_Path = AssetBundleDefine.GetDLC_URL() + BANNER_SERVER_DIRECTORY;
		if( m_DefaultMaterial == null )
		{
			Debug.LogError( "EventAreaBannerManager.Awake() : Default Material is null." );
			return;
		}
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		// Releasing here frees every banner texture when the manager object is destroyed.
		Release();
	}

	/// <summary>
	/// 停止とインスタンスの解放
	/// </summary>
	public void Release()
	{
		ReleaseBanners();

		// With the containers null, the next StartDownload recreates them sized to its request.
		m_DownloadBanners  = null;
		m_ReferenceBanners = null;
		m_AvailableBanners = null;
		m_DefaultMaterial  = null;
	}

	/// <summary>
	/// バナーの解放
	/// </summary>
	public void ReleaseBanners()
	{
		StopDownload();

		if( m_DownloadBanners!=null ){
			for( int i = m_DownloadBanners.Count, j=0; j < i; j++ ){
				m_DownloadBanners[j].Release();
				m_DownloadBanners[j] = null;
			}
			m_DownloadBanners.Clear();
		}

		if( m_ReferenceBanners!=null ){
			m_ReferenceBanners.Clear();
		}

		// This loop also releases banners that were still downloading, because StartDownload adds
		// every banner to this dictionary.
		if( m_AvailableBanners!=null ){
			foreach( KeyValuePair<int,EventAreaBanner> kv in m_AvailableBanners ){
				kv.Value.Release();
			}
			m_AvailableBanners.Clear();
		}
	}


	/// <summary>
	/// バナーファイルのDownload処理を止める
	/// </summary>
	public void StopDownload()
	{
		// The null check lets this run even when the LoadTextureManager instance is absent.
		if( Singleton<LoadTextureManager>.Instance != null ){
			Singleton<LoadTextureManager>.Instance.StopAllRequest();
		}

		// Callbackはクリア
		SetCallbackSetupBanner( null );

		// 保存してるリストはクリアされるので削除予定から除く
		if( m_DownloadBanners != null ){
			// After this, a late DownloadCallback finds no banner with its id and does nothing.
			m_DownloadBanners.Clear();
		}

		m_IsDownloading = false;
		m_State = State.WAIT;
	}

	/// <summary>
	/// バナー情報を破棄
	/// </summary>
	public void ClearBanners()
	{
		// Unlike StopDownload, this keeps m_DownloadBanners and the state and does not check the
		// instance for null.
		Singleton<LoadTextureManager>.Instance.StopAllRequest();

		if( m_ReferenceBanners != null ){
			m_ReferenceBanners.Clear();
		}

		if( m_AvailableBanners != null ){
			foreach( KeyValuePair<int,EventAreaBanner> kv in m_AvailableBanners ){
				kv.Value.Release();
			}
			m_AvailableBanners.Clear();
		}

		if( m_LocalFileList != null ){
			m_LocalFileList.Clear();
		}
	}

	/// <summary>
	/// 読み込みたいバナーのエリアID配列を渡す
	/// </summary>
	/// <param name="areaIds">Area identifiers.</param>
	public void RequestBanners( int[] areaIds )
	{
		// Only the reference is stored; StartDownload reads the array later.
		m_ReqAreaIds = areaIds;
	}


	/// <summary>
	/// Dictionaryで管理
	/// Key:area_base_id
	/// </summary>
	public void StartDownload()
	{
		// A call outside WAIT is ignored, for example a second call in the same frame before
		// Update resets the state.
		if( m_State == State.WAIT ){
			// バナーリストを作成
			if( m_AvailableBanners == null ){
				m_AvailableBanners = new Dictionary<int, EventAreaBanner>( m_ReqAreaIds.Length );
			}
			if( m_ReferenceBanners == null ){
				m_ReferenceBanners = new List<string>( m_ReqAreaIds.Length );
			}
			if( m_DownloadBanners == null ){
				m_DownloadBanners = new List<EventAreaBanner>();
			}
			m_DownloadBanners.Clear();
			// Textures of the previous request are released here, including any that callers got
			// from GetBanner.
			ClearBanners();

			// ローカルファイルリストを作成
			CheckLocalBannerFiles();

			// A duplicate id is handled once, and ids without a master row or with an empty name
			// get no entry.
			foreach( int areaId in m_ReqAreaIds ){
				// エントリー済み
				if( m_AvailableBanners.ContainsKey( areaId ) ){
					continue;
				}

				// ファイル名取得
				string fileName = GetBannerFileName( areaId );

				// ファイル名なし、ダミーはスキップ
				if( string.IsNullOrEmpty( fileName ) || fileName.CompareTo( BANNER_DUMMY_FILENAME ) == 0 ){
					continue;
				}

				EventAreaBanner banner = new EventAreaBanner();
				banner.m_AreaId = areaId;
				banner.m_FullPath = fileName;
				ConvertAbsoluteURL(ref banner.m_FullPath);	// サーバーからのDLするために、ファイル名にDLCURLを加える
				string handleName = null;
                if (banner.m_FullPath != null)
                {
                    // Cache key is the base name, e.g. m_DLC_Path + "area_01.png" gives "area_01",
                    // so two paths with the same base name share one cache file.
                    handleName = Path.GetFileNameWithoutExtension(banner.m_FullPath);
                    banner.m_FileName = handleName;

                    // ローカルストレージにあるかを確認
                    if (m_LocalFileList.Contains(banner.m_FileName))
                    {
                        Debug.Log(">>>> Load banner from local : [" + banner.m_AreaId + "] " + banner.m_FileName);
                        // Cached banners are decoded here at once and never join the download
                        // list.
                        banner.CreateTexture(Util.LoadFromLocalCache(m_LocalFilePath + banner.m_FileName));
                    }
                    else
                    {
                        Debug.Log(">>>> Not found banner in local : [" + banner.m_AreaId + "] " + banner.m_FileName);
                        // The placeholder stays until DownloadCallback replaces it with downloaded
                        // bytes.
                        banner.SetTexture(m_DefaultMaterial.mainTexture as Texture2D);
                        m_DownloadBanners.Add(banner);
                    }
                }else{
					// ファイル名未定義
					banner.m_FullPath = string.Empty;
					banner.m_FileName = string.Empty;
					Debug.Log(">>>> Not exist fileName : [" + banner.m_AreaId + "]" );
					banner.SetTexture(m_DefaultMaterial.mainTexture as Texture2D);
                }

				m_AvailableBanners.Add( areaId, banner );

				if( handleName != null )
				{
					m_ReferenceBanners.Add(handleName);
				}
			}

			// This runs after the loop so the reference list is complete, and it deletes cached
			// files for areas outside this request.
			DeleteUnuesedBannerFiles();

			// 読み込みリストにあるバナーをロードさせる
			for( int i = m_DownloadBanners.Count, num=0; num < i; num++ )
			{
				EventAreaBanner temp = m_DownloadBanners[num];
				// The request id is the list index, e.g. the third banner queued gets 2, which
				// DownloadCallback matches on.
				temp.m_RequestId = num; // DownloadManagerから割り当てられるので、DownloadList上のindexを渡しておく

				Singleton<LoadTextureManager>.Instance.DownloadRequest(
					num,
					temp.m_FullPath,
					false,
					true,
					Singleton<ResidentManager>.Instance.GetApiTimeOutTime(),
					new LoadTextureManager.DownloadedCallback(DownloadCallback) );
			}

			// 読み込む必要のある物がもうなくなったので配列削除
			m_ReqAreaIds = null;

			m_IsDownloading = true;
			// START_DOWNLOAD makes IsLoaded false until the next Update.
			m_State = State.START_DOWNLOAD;
		}
	}


	/// <summary>
	/// Null and absolute URLs are left unchanged; a relative name gets the server prefix.
	/// </summary>
	private void ConvertAbsoluteURL( ref string filePath )
	{
		if( filePath == null ){
			return;
		}
		if( Util.IsAbsoluteURL(filePath) == false )
		{
			filePath = m_DLC_Path + filePath;
		}
	}


	/// <summary>
	/// Returns null when the material is missing or its main texture is not a Texture2D.
	/// </summary>
	public Texture2D GetDefaultTexture() {
		if( m_DefaultMaterial != null ){
			Texture2D defaultTexture = m_DefaultMaterial.mainTexture as Texture2D;
			return defaultTexture;
		}
		return null;
	}

	private string GetBannerFileName( int areaId )
	{
		// Returns null when the area has no master row, which StartDownload treats as nothing to
		// load.
		MasterDataRTD.QuestAreaMaster areaMaster = ClientData.GetQuestAreaMaster( areaId );
		if( areaMaster != null ){
			return areaMaster.banner_texture;
		}
		return null;
	}


	/// <summary>
	/// Update
	/// </summary>
	void Update()
	{
		switch( m_State )
		{
		case State.WAIT:
			break;
		// START_DOWNLOAD lasts one Update call, then returns to WAIT.
		case State.START_DOWNLOAD:
			m_State = State.WAIT;
			break;
		case State.DOWNLOADING:
			if( m_IsDownloading == false ){
				m_IsDownloading = false;
				m_State = State.WAIT;
			}
			break;
		}
	}



	/// <summary>
	/// Null or empty bytes are ignored, and the banner keeps the default texture.
	/// </summary>
	private void DownloadCallback( int id, string loadURL, Texture2D loadedTex, byte[] loadedBin )
	{
		if( m_DownloadBanners != null )
		{
			if( loadedBin != null && loadedBin.Length>0 )
			{
				foreach( EventAreaBanner banner in m_DownloadBanners ){
					if( banner.m_RequestId == id ){

						Debug.Log( ">>>> Complete download banner : [" + id + "] " + banner.m_FullPath );
						Debug.Log( ">>>> Save to local : " + m_LocalFilePath + banner.m_FileName );
						
						// The name is recorded only if the save succeeds, so DeleteAllBannerFiles
						// will find the new file.
						if( Util.SaveToLocalCache( m_LocalFilePath + banner.m_FileName, loadedBin ) ){
							m_LocalFileList.Add(banner.m_FileName);
						}
					
						banner.CreateTexture( loadedBin );

						// StopDownload clears this callback, so downloads that finish after a stop
						// do not report.
						if ( m_SetupBannerCallback != null )
						{
							m_SetupBannerCallback( banner );
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// ダウンロードバナーの処理完了後に呼ばれるコールバックを、外部から書きたい場合は使用してください
	/// </summary>
	/// <param name="callback">Callback.</param>
	public void SetCallbackSetupBanner( CallbackSetupBanner callback )
	{
		// This replaces any earlier callback, and null turns it off.
		m_SetupBannerCallback = callback;
	}




	/// <summary>
	/// ローカルストレージにあるバナーの確認
	/// </summary>
	private void CheckLocalBannerFiles()
	{
		// Rebuilds the list of file names in the cache directory, which StartDownload compares
		// with banner base names.
		if( m_LocalFileList == null ){
			m_LocalFileList = new List<string>();
		}
		m_LocalFileList.Clear();

		DirectoryInfo info = null;
		try{
			info = new DirectoryInfo( m_LocalFilePath );
			if( info != null ){
				FileInfo[] files = info.GetFiles();
				foreach( FileInfo file in files ){
					m_LocalFileList.Add(file.Name);
				}
			}
		}catch( DirectoryNotFoundException ex ){
			Debug.Log( ex.Message + "\n" + ex.StackTrace );	// キャンセルしたのでここはログでよい
			// Creates the missing directory so later saves have a place, and the list stays empty.
			info.Create();
		}catch( System.Security.SecurityException ex ){		// アクセスが許可されていません。このフォルダへの一時的な書き込み権を有効にする必要があります
			Debug.LogError( ex.Message + "\n" + ex.StackTrace );
		}catch( System.Exception ex ){
			Debug.LogError( ex.Message + "\n" + ex.StackTrace );
		}
	}

	/// <summary>
	/// ローカルファイルを調べて、不要なバナーファイルを削除する
	/// </summary>
	private void DeleteUnuesedBannerFiles()
	{
		// Names are collected first, because removing from m_LocalFileList inside the index loop
		// would shift entries.
		List<string> deleteFiles = new List<string>();

		for( int i=m_LocalFileList.Count, j=0; j < i; j++ ){
			if( m_ReferenceBanners.Contains( m_LocalFileList[j] ) == false ){
				deleteFiles.Add( m_LocalFileList[j] );
			}
		}

		foreach( string fileName in deleteFiles ){
			Debug.Log( ">>> Delete banner : " + fileName );
			Util.DeleteFromLocalCache( m_LocalFilePath + fileName );
			m_LocalFileList.Remove(fileName);
		}
	}


	/// <summary>
	/// Deletes the files from the last scan plus later saves, and does nothing if no scan has run.
	/// </summary>
	public void DeleteAllBannerFiles()
	{
		if (m_LocalFileList == null)
		{
			return;
		}
		else
		{
			foreach (string fileName in m_LocalFileList)
			{
				Debug.Log(">>> Delete banner : " + fileName);
				Util.DeleteFromLocalCache(m_LocalFilePath + fileName);
			}
			m_LocalFileList.Clear();
		}
	}




	/// <summary>
	/// 読み込まれたバナー情報を返す
	/// </summary>
	/// <returns>The banner.</returns>
	/// <param name="areaId">Area identifier.</param>
	public EventAreaBanner GetBanner( int areaId )
	{
		// Returns null before the first StartDownload, after Release, and for areas that were
		// skipped.
		if( m_AvailableBanners == null ){
			return null;
		}

		if( m_AvailableBanners.ContainsKey(areaId) ){
			return m_AvailableBanners[areaId];
		}
		return null;
	}


	/// <summary>
	/// 読み込まれてるか
	/// </summary>
	/// <returns><c>true</c>, if banners is loaded, <c>false</c> otherwise.</returns>
	public bool IsLoaded()
	{
		return ( m_State == State.WAIT );
	}
}
