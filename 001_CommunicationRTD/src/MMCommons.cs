/*
 * Shared menu constants plus the master data re-download routine. RedownloadMasterDB runs only
 * after a RESTART error and serialises concurrent runs through the static m_IsExecuting flag. It
 * blocks input with the dialog collider, downloads the given queues, then reloads common asset
 * bundle data and, when flagged, cut-in bundles. The three default callbacks share
 * m_DrasukeDialog: Begin opens it, Downloading writes progress into it and End closes it, so they
 * must run together and in that order.
 */
using UnityEngine;
using System.Collections;

public static class MMCommons {

	#region	define
	public const int MM_MODE_INPUT_WAIT = 100;

    public const int MM_MODE_LIMIT_SKILL_DETAIL = 11000;

    public const float		COROUTINE_WAIT				= 0.016f;
	#endregion

	#region	member
	private static bool		m_IsExecuting				= false;
	private static Dialog	m_DrasukeDialog				= null;
	#endregion


	//	ラベルの間隔の文字列
	public static readonly string	LABEL_SPACE				= " ";


	/// <summary>
	/// マスター再ダウンロード処理中か。
	/// </summary>
	/// <returns><c>true</c> 処理中です。; <c>false</c> 処理中ではありません。</returns>
	public static bool		IsRunningPostProcess_GetMasterHashCheck() {
		// True from the moment a run leaves its wait loop until it finishes; other runs poll it.
		return	m_IsExecuting;
	}


	/// <summary>開始MDB再ダウンロード</summary>
	/// <param name="runCoroutineInstance">コルーチンを実行するインスタンス</param>
	public static void		StartRedownloadMasterDB( MonoBehaviour runCoroutineInstance )
	{
		// Only RESTART starts a download. The one-slot queue holds COMQ.MASTER, the enum's first
		// value, so the master data is fetched.
		var qs = new ComManager.COMQ[1];
		var procCoroutine = RedownloadMasterDB(
												runCoroutineInstance,
												qs,
												CallbackRedownloadMDB_Begin_Default,
												CallbackRedownloadMDB_Downloading_Default,
												CallbackRedownloadMDB_End_Default
												);
		// The coroutine belongs to the given behaviour, so destroying it or deactivating its
		// GameObject stops the run partway through.
		runCoroutineInstance.StartCoroutine( procCoroutine );
	}

	/// <summary>MDB再ダウンロード</summary>
	/// <param name="runCoroutineInstance">コルーチンを実行するインスタンス</param>
	/// <param name="comQueues">ComQが入ってるもの</param>
	/// <param name="callbackBegin">呼び出す段階</param>
	/// <param name="callbackDownloading">呼び出す段階</param>
	/// <param name="callbackEnd">呼び出す段階</param>
	public static IEnumerator RedownloadMasterDB(
													MonoBehaviour			runCoroutineInstance,
													ComManager.COMQ[]	comQueues,
													Callback_RedownloadMDB	callbackBegin,
													Callback_RedownloadMDB	callbackDownloading,
													Callback_RedownloadMDB	callbackEnd )
	{
		// Any last error other than RESTART ends the coroutine before anything changes.
		if ( ComManager.m_LastError != CommunicationRTD.PROC_CODE.RESTART ) {
			yield break;
		}

		//	他の処理で実行されていたら終了まを待つ。
		while ( m_IsExecuting ) {
			// Polls every COROUTINE_WAIT seconds, 0.016, until the run in progress clears the
			// flag.
			yield return ( new WaitForSeconds( COROUTINE_WAIT ) );
		}

		m_IsExecuting		= true;

		ResidentManager.SetDialogCollider( true );

		Dialog.forbidSetDialogCollider = true;

		ComManager.StartDownloadCoroutine();

		if ( callbackBegin != null ) {
			callbackBegin();
		}

		// The download runs as its own coroutine. This one polls m_CoroutineDownloadEnd and calls
		// the progress callback on each poll.
		runCoroutineInstance.StartCoroutine( Singleton<ComManager>.Instance.Coroutine_Download( comQueues , false) );

		while( Singleton<ComManager>.Instance.m_CoroutineDownloadEnd == false ) {
			if ( callbackDownloading != null ) {
				callbackDownloading();
			}
			yield return ( new WaitForSeconds( COROUTINE_WAIT ) );
		}

		ComManager.EndDownloadCoroutine();

		if ( callbackEnd != null ) {
			callbackEnd();
		}

		// Asset bundle data is refreshed only after the master download and the End callback.
		Singleton< CommonDataAssetBundleManager>.Instance.SetRequestAfterGetMaster();
		while ( Singleton<CommonDataAssetBundleManager>.Instance.IsLoading() ) {
			yield return ( new WaitForSeconds( COROUTINE_WAIT ) );
		}

		if ( AssetBundleDefine.isUpdate_Cutin ) {
			Singleton<CutinAssetBundleManager>.Instance.SetRequestRedownload();
			while ( Singleton<CutinAssetBundleManager>.Instance.IsLoading() ) {
				yield return ( new WaitForSeconds( COROUTINE_WAIT ) );
			}
		}

		Singleton<CommonDataAssetBundleManager>.Instance.SetupAfterGetMaster();

		// The collider and the Dialog lock set at the start are undone here, and only after every
		// load has finished.
		ResidentManager.SetDialogCollider( false );

		Dialog.forbidSetDialogCollider = false;

		m_IsExecuting		= false;

		yield break;
	}

	/// <summary>再ダウンロード開始時のデフォルトコールバック</summary>
	public static void		CallbackRedownloadMDB_Begin_Default()
	{
		// The dialog is stored so the Downloading and End defaults can reach it, and both rely on
		// this having run first.
		m_DrasukeDialog	= Dialog.OpenLoading();
		m_DrasukeDialog.SetMainMessage( "Loading..." );
	}

	/// <summary>再ダウンロード中のデフォルトコールバック</summary>
	public static void		CallbackRedownloadMDB_Downloading_Default()
	{	
		int curCount	= Singleton<ComManager>.Instance.getCurMDBLoadCount;
		int maxCount	= Singleton<ComManager>.Instance.getMaxMDBLoadCount;

		// Example: 3 of 10 loaded gives "Loading..." with "3/10" on the next line.
		string message	= "Loading..." + "\n" + curCount.ToString() + "/" + maxCount.ToString();

		m_DrasukeDialog.SetMainMessage( message );		
	}

	/// <summary>再ダウンロード終了時のデフォルトコールバック</summary>
	public static void		CallbackRedownloadMDB_End_Default() {
		// Closes the dialog and clears the field, so a later run starts with no stale dialog.
		m_DrasukeDialog.CloseRequest();
		m_DrasukeDialog	= null;
	}


	/// <summary>ダウンロードコールバック</summary>
	public delegate void	Callback_RedownloadMDB();
}
