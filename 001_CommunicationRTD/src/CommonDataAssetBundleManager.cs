/*
 * A singleton component driven by Update downloads the common asset bundles in the background.
 * SetRequest stores an index list and moves IDLE to WAITING. WAITING shows the delay dialog and
 * starts the download coroutine, then moves to DOWNLOADING. When the coroutine sets its finish
 * flag, any request that arrived meanwhile starts a new download; otherwise the dialog is hidden
 * and the state returns to IDLE. After the master data is fetched, SetRequestAfterGetMaster
 * reloads COMMON_0, and SetupAfterGetMaster registers the icon atlas table from it.
 */
using UnityEngine;
using System.Collections;

public class CommonDataAssetBundleManager : Singleton<CommonDataAssetBundleManager>
{
	public enum AssetBundleIndex
	{
		COMMON_0, 

		MAX,
	};

	private static readonly AssetBundleIndex[] REQUEST_AFTER_GET_MASTER = new AssetBundleIndex[]{
		AssetBundleIndex.COMMON_0, 
	};

	public enum State
	{
		IDLE,
		WAITING,
		DOWNLOADING,
	};
	private State m_State = State.IDLE;
	private bool m_showDialog = false;
	private AssetBundleIndex[] m_RequestData = null;
	private AssetBundleIndex[] m_DownloadingData = null;
	private bool m_FinishDownload = false;


	protected override void Awake()
	{
		base.Awake();
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();

		Release();
	}

	//問答無用で解放
	public void Release()
	{
		if(Singleton<AssetBundleLoader>.Instance != null) {
			Singleton<AssetBundleLoader>.Instance.UnloadAssetBundleAllCommonData(true);
		}
	}

	//StateChange
	private void ChangeState(State state)
	{
		m_State = state;
	}

	/// <summary>
	/// A null or empty list is ignored. A later call replaces a request that has not started yet. A
	/// call made during a download is picked up once that download finishes.
	/// </summary>
	public void SetRequest(AssetBundleIndex[] dataIdx)
	{
		if(dataIdx == null || dataIdx.Length <= 0) {
			return;
		}

		m_RequestData = dataIdx;

		if(m_State == State.IDLE) {
			ChangeState(State.WAITING);
		}
	}

	// ロード中の判定
	public bool IsLoading()
	{
		// True in both WAITING and DOWNLOADING, so it covers the period before the coroutine
		// starts.
		return (m_State != State.IDLE);
	}


	//更新
	void Update()
	{
		switch(m_State) {
		case State.IDLE:
			break;

		case State.WAITING:
			Exec_Waiting();
			break;

		case State.DOWNLOADING:
			Exec_Downloading();
			break;
		}
	}

	private void Exec_Waiting()
	{
		// The flag keeps the dialog from being shown again when downloads are chained.
		if(m_showDialog == false) {
			ComManager.Instance.SetDelayDialog(true);
			m_showDialog = true;
		}
		StartDownload();
	}

	private void StartDownload()
	{
		if(m_RequestData != null) {
			StartCoroutine(DownloadCommonDataAssetBundle(m_RequestData));
			// Cleared here so that Exec_Downloading can tell whether a new request arrived while
			// this one was running.
			m_RequestData = null;
			ChangeState(State.DOWNLOADING);
		}
	}

	private void Exec_Downloading()
	{
		bool finish = false;

		if(isFinishDownload) {
			finish = true;
		}

		if(finish) {
			if(m_RequestData == null) {
				ComManager.Instance.SetDelayDialog(false);
				m_showDialog = false;
				ChangeState(State.IDLE);
			} else {
				StartDownload();
			}
		}
	}

	public IEnumerator DownloadCommonDataAssetBundle(AssetBundleIndex[] loadRequest)
	{
		// Copies the caller's array, so later changes to it do not alter this download.
		m_DownloadingData = new AssetBundleIndex[loadRequest.Length];
		for(int i=0; i < loadRequest.Length; i++) {
			m_DownloadingData[i] = loadRequest[i];
		}

		m_FinishDownload = false;
		bool loading = true;

		for(int i=0; i < m_DownloadingData.Length; i++) {
			loading = true;

			// Repeats the same index until its bundle either finishes loading or is found already
			// downloaded.
			while( loading ) {
				int abIdx = (int)m_DownloadingData[i];

				//	ダウンロード済みかを通信があるかもしれないので聞く
				if( Singleton<AssetBundleLoader>.Instance.IsDownloadedCommonDataAssetBundle(abIdx) == false ){
					// ロード中に他の処理なりが入ってしまうと大変な事になるので、完了までは進まないＵＩロックとする
					// シーンが変わってればとか、エラーは見ないでロック
					// 共通なので
					Singleton<AssetBundleLoader>.Instance.StartDownloadAssetBundle_CommonData(abIdx, true);

					bool bContinue = true;
					while( bContinue ) {
						// ERROR leaves loading true, so the outer while retries this same bundle
						// after the retry dialog closes.
						switch( Singleton<AssetBundleLoader>.Instance.singlePhase ) {
						case AssetBundleLoader.E_LOAD_STEP.ERROR:
							bContinue = false;
							break;
						case AssetBundleLoader.E_LOAD_STEP.FINISH:
							bContinue	= false;
							loading		= false;
							break;
						default:
							yield return new WaitForSeconds(0.016f);
							break;
						}
					}


					// 通信エラー
					if( Singleton<AssetBundleLoader>.Instance.singlePhase != AssetBundleLoader.E_LOAD_STEP.FINISH )
					{
						// Hides the delay dialog while the retry dialog is open, waits until the
						// user dismisses it (dmode NONE), and then shows the delay dialog again.
						ComManager.Instance.SetDelayDialog(false);
						// リトライダイアログ
						Dialog dialog;
						dialog = Dialog.OpenNetError("ER_RETRY", "BTN_RECON");

						while (dialog.dmode != Dialog.DIALOG_MODE.NONE){
							yield return new WaitForSeconds(0.016f);
						}
						dialog.Close();

						ComManager.Instance.SetDelayDialog(true);
					}

				} else {
					// DL済み
					loading = false;
				}
			}
		}

		m_DownloadingData = null;
		m_FinishDownload = true;
	}

	private bool isFinishDownload
	{
		get { return m_FinishDownload; }
	}

	public void SetRequestAfterGetMaster()
	{
		foreach(AssetBundleIndex abIndex in REQUEST_AFTER_GET_MASTER) {
			Singleton<AssetBundleLoader>.Instance.UnloadAssetBundleCommonData((int)abIndex);
		}

		SetRequest( REQUEST_AFTER_GET_MASTER );
	}

	public void SetupAfterGetMaster()
	{
		{
			// IconAtlasTableをシーンを跨ぐからマネージャに登録
			AssetBundle abIconAtlasTable= Singleton<AssetBundleLoader>.Instance.GetCommonDataAssetBundle((int)AssetBundleIndex.COMMON_0);
			// If the bundle has no IconAtlasTable, the cast yields null and only an error is
			// logged.
			IconAtlasTable table = abIconAtlasTable.Load("IconAtlasTable", typeof(IconAtlasTable)) as IconAtlasTable;
			if(table != null) {
				Singleton<IconAssetBundleManager>.Instance.SetIconAtlasTable(table);
			}else{
				Debug.LogError(">>>> IconAtlasTable is not exist.");
			}
		}
	}

}
