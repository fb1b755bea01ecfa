/*
 * Drives the miscellaneous menu as a per-frame state machine on m_Mode. Update opens the menu and
 * shows the present count, then in state 100 sends each clicked button to another menu, an
 * external URL, a dialog or a scene change. The latest-data path chains states 2000 to 3002 and
 * 5000 to 5001: a confirmation, a session and master download, a cache clean, asset unload and
 * garbage collection, an asset bundle download, then a finish dialog before returning to 100. The
 * waiting states poll the dialogs held in m_Dialog and m_QuartzDialog, and OnDestroy closes
 * whatever is left.
 */
using UnityEngine;
using System;

/// <summary>
/// m_Mode, openRequest, closeRequest, isClick and lastHitObjName are not declared here and come
/// from UIMenuCtrl.
/// </summary>
public class MMEtcMenu : UIMenuCtrl
{
	public UISprite m_NoticePresent;			//!< プレゼント通知
	public UILabel m_PresentCount;				//!< プレゼント数
	public UISprite m_NoticeNewUnit;			//!< 新規ユニット通知
	public UILabel m_NewUnitCount;				//!< 未閲覧数
	public string m_UserID;						//!< ユーザーID
	public string m_Password;					//!< パスワード
	public UIGrid m_Grid;						//!< マルチプレイ切替の為のグリッド
	public GameObject m_ButtonGooglePlus;		//!< GooglePlus無効化
	public GameObject m_ButtonMultiplay;		//!< Multiplayable切替
	[SerializeField] GameObject m_ButtonToYorishiroTree = null;	//!< 詳代の樹メニューへ

	private Dialog m_Dialog;
	private Dialog m_QuartzDialog;
	/// <summary>
	/// The six counters below are rebuilt from the loaders on each frame of states 2001 and 3001
	/// only to format the progress text, and nothing else reads them.
	/// </summary>
	private int curLoadFileCount; //!< 現在ダウンロード済みのファイル数
	private int maxLoadFileCount; //!< ダウンロードするファイルの総数
	private int curMDBLoadCount; //!< 現在ダウンロード済みのファイル数
	private int maxMDBLoadCount; //!< ダウンロードするファイルの総数
	private int curTotalCount;  //!< 現在ダウンロード済みのファイル数
	private int maxTotalCount;  //!< ダウンロードするファイルの総数
	/// <summary>
	/// Only the title button sets this, Reset clears it, and IsReturnTitle reads it.
	/// </summary>
	private bool m_ReturnTitle;				//!< タイトルへ戻る

	//--------------------------------------------------------------
	// MonoBehaviour method
	//--------------------------------------------------------------
	/// <summary> Awake </summary>
	void Awake()
	{
	}

	protected override void Start()
	{
		base.Start();
	}

	/// <summary>
	/// Destroy
	/// </summary>
	void OnDestroy()
	{
		// m_Dialog keeps the last dialog opened, so a leftover reference makes ResidentManager
		// close the loading dialog rather than closing m_Dialog itself.
		if(null != m_Dialog)
		{
			ResidentManager.Instance.CloaseLoadingDialog();
		}
		// Closes a quartz-info dialog that is still open when the menu is destroyed.
		if (null != m_QuartzDialog) {
			m_QuartzDialog.Close();
			m_QuartzDialog = null;
		}
	}
	//--------------------------------------------------------------
	// MonoBehaviour method
	//--------------------------------------------------------------
	/// <summary> 起動時処理 </summary>
	public void OnEnable()
	{
		//!< マルチプレイ不許可
		if(null != m_ButtonMultiplay)
		{
			// This runs on every enable, so the multiplay button is hidden each time the menu
			// appears, and no other code here touches it.
			m_ButtonMultiplay.SetActiveRecursively( false );
		}
	}

	/// <summary>
	/// リセット
	/// </summary>
	public override void Reset()
	{
		base.Reset();
		m_MyMode = UIMainMenu.MENU_MODE.ETC_MENU;
		m_BackMode = UIMainMenu.MENU_MODE.ETC_MENU;
		m_TitleKey = "MT_ETC";
		m_UnderMessageKey = "MS_ETC";
		m_HelpKey = "MH_ETC";
		m_ReturnTitle = false;
		//!< GooglePlayゲームサービス更新↓.
		if( false == PlayGameServicesManager.Instance.IsSignIn() )
		{
			//!< ログインしていない状態はサインイン出来ないのでボタン無効化.
			m_ButtonGooglePlus.SetActive( false );
		}
		// The tree button is shown again on every reset.
		if(null != m_ButtonToYorishiroTree)
		{
			m_ButtonToYorishiroTree.SetActive( true );
		}
	}

	//--------------------------------------------------------------
	// MonoBehaviour method
	//--------------------------------------------------------------
	/// <summary> 更新 </summary>
	protected void Update()
	{
		// BaseUpdate gates every state, and when it returns false nothing below runs this frame.
		if(false == BaseUpdate()) return;
		switch(m_Mode) {
		case 0:// 表示準備
			// Asks the grid to lay out its children again, since Reset may have hidden the Google+
			// button.
			if(null != m_Grid){
				m_Grid.repositionNow = true;
			}
			++m_Mode;
			break;

		case 1:// メニュー始め開く
			// Waits until no other menu is still closing (m_CloseMenuCount is zero) before
			// opening.
			if(UIMenuCtrl.m_CloseMenuCount == 0) {
				Open();
				//プレゼントが入っているかどうか
				if ((ClientData.m_Presents == null) || (ClientData.m_Presents.Count == 0)){
					m_PresentCount.text = "0";
					m_NoticePresent.enabled = false;
					m_PresentCount.enabled = false;
				}else{
					// Counts up to 99 are shown as digits and 100 or more as "+": 5 presents shows
					// "5", 150 shows "+".
					if(ClientData.m_Presents.Count < 100){
						m_PresentCount.text = "" + ClientData.m_Presents.Count;
					}else{
						m_PresentCount.text = "+";
					}
					m_NoticePresent.enabled = true;
					m_PresentCount.enabled = true;
				}
				m_Mode = 2;
			}
			break;
		case 2:// メニューが開くまで待機
			// openRequest clears once opening ends, and only then does state 100 accept clicks.
			if (!openRequest) {
				menuActive = true;
				m_Mode = 100;
			}
			break;
		case 100:// 項目を選択するまで待機
			// Buttons are matched by exact object name, and an unmatched name still reaches
			// ResetButton, so the click is used up with no effect.
			if (isClick)
			{
				if (lastHitObjName == "Button_01_present") {
					MainMenu.Instance.ChangeMenu (UIMainMenu.MENU_MODE.ETC_PRESENT);
				} else if (lastHitObjName == "Button_02_library") {
					MainMenu.Instance.ChangeMenu (UIMainMenu.MENU_MODE.ETC_UNIT_LIBRARY);
				} else if (lastHitObjName == "Button_03_info") {
					//! バージョン情報ボタン
					MainMenu.Instance.ChangeMenu (UIMainMenu.MENU_MODE.ETC_UPDATE_INFO);
				} else if (lastHitObjName == "Button_04_option") {
					MainMenu.Instance.ChangeMenu (UIMainMenu.MENU_MODE.ETC_OPTION);
				} else if (lastHitObjName == "Button_05_change_name") {
					MainMenu.Instance.ChangeMenu (UIMainMenu.MENU_MODE.ETC_CHANGE_NAME);
				} else if (lastHitObjName == "Button_06_google_plus") {
					// Google+ボタン
					MainMenu.Instance.ChangeMenu (UIMainMenu.MENU_MODE.ETC_GOOGLE_PLUS_MENU);
				} else if (lastHitObjName == "Button_07_quartzCheck") {
					Singleton<SoundManager>.Instance.PlaySE( SoundManager.SEID.SEIDPanelSelect );
					Debug.LogWarning( "TEXT : " + GameText.Get( "DLG_QUARTZ_INFOMATION" ) );
					Debug.LogWarning( "TOTAL : " + ClientData.m_ComPlayerData.total_paid_point.ToString() );
					Debug.LogWarning( "PAYED : " + ClientData.m_ComPlayerData.paid_point.ToString() );
					Debug.LogWarning( "FREE : " + ClientData.m_ComPlayerData.free_paid_point.ToString() );
					// The text's format slots receive the total, paid and free point values, in
					// that order.
					m_QuartzDialog = Dialog.OpenStory( string.Format( GameText.Get( "DLG_QUARTZ_INFOMATION" ) ,   ClientData.m_ComPlayerData.total_paid_point ,  ClientData.m_ComPlayerData.paid_point , ClientData.m_ComPlayerData.free_paid_point ) , "BTN_OK" , true );
					// State 8000 blocks other clicks until this dialog closes.
					m_Mode = 8000;
				} else if (lastHitObjName == "Button_08_support") {
					Singleton<SoundManager>.Instance.PlaySE( SoundManager.SEID.SEIDPanelSelect );
					Application.OpenURL( ResidentManager.Instance.GetSupportAddress() );
				} else if (lastHitObjName == "Button_09_settlement") {
					Singleton<SoundManager>.Instance.PlaySE( SoundManager.SEID.SEIDPanelSelect );
					Application.OpenURL( ResidentManager.Instance.GetSettlementAddress() );
				} else if (lastHitObjName == "Button_10_title") {
					Singleton<SoundManager>.Instance.PlaySE( SoundManager.SEID.SEIDPanelSelect );
					// State 1000 changes the scene only after this fade-out effect ends.
					ResidentManager.Instance.FadeOut( GlobalDefines.FadeTime_ToTitle , false );
					m_Mode = 1000;
					m_ReturnTitle = true;
				} else if (lastHitObjName == "Button_11_thanks") {
					//! 謝辞画面へ
					MainMenu.Instance.ChangeMenu (UIMainMenu.MENU_MODE.ETC_THANKS);
				} else if (lastHitObjName == "Button_12_credit") {
					//! クレジット画面へ
					MainMenu.Instance.ChangeMenu (UIMainMenu.MENU_MODE.ETC_CREDIT);
				} else if (lastHitObjName == "Button_13_license") {
					//! ライセンス画面へ
					MainMenu.Instance.ChangeMenu (UIMainMenu.MENU_MODE.ETC_LICENSE);
				} else if (lastHitObjName == "Button_14_information") {
					Singleton<SoundManager>.Instance.PlaySE(SoundManager.SEID.SEIDButtonOK);
					//! 運営からのお知らせボタン
					Application.OpenURL(ResidentManager.Instance.GetInformationURL());
				} else if (lastHitObjName == "Button_15_gamehelp") {
					//! ゲームヘルプ
					MainMenu.Instance.ChangeMenu (UIMainMenu.MENU_MODE.ETC_HELP_MENU);
				} else if (lastHitObjName == "Button_16_transfar") {
					//! データ引き継ぎコード入力
					MainMenu.Instance.ChangeMenu (UIMainMenu.MENU_MODE.ETC_DATA_TRANCE_MENU);
				} else if (lastHitObjName == "Button_17_multiplay") {
					//! マルチプレイメニュー
					MainMenu.Instance.ChangeMenu (UIMainMenu.MENU_MODE.ETC_MULTIPLAY_MENU);
				} else if (lastHitObjName == "Button_17_getLastData") {
					Singleton<SoundManager>.Instance.PlaySE(SoundManager.SEID.SEIDButtonOK);
					//! 最新情報の取る
					m_Dialog = Dialog.Open2B("DLG_GET_LAST_DATA", "BTN_HAI","BTN_IIE",true);
					// State 2000 reads the yes/no answer.
					m_Mode = 2000;
				} else if (lastHitObjName == "Button_18_sctl") {
					//!SCTLボタン(ゲームに使用しているデジティール処理動画へのリンク
					Application.OpenURL(ResidentManager.Instance.GetURL_SCTL());
				} else if (lastHitObjName == "Button_52_agreement") {
					Singleton<SoundManager>.Instance.PlaySE(SoundManager.SEID.SEIDButtonOK);
					// 利用規約
					Application.OpenURL(ResidentManager.Instance.GetURL_TermsOfUse());
				} else if (lastHitObjName == "Button_53_userpolicy") {
					Singleton<SoundManager>.Instance.PlaySE(SoundManager.SEID.SEIDButtonOK);
					// プライバシー・ポリシー
					Application.OpenURL(ResidentManager.Instance.GetURL_PrivacyPolicy());
				} else if (lastHitObjName == "Button_60_wiki") {
					Singleton<SoundManager>.Instance.PlaySE(SoundManager.SEID.SEIDButtonOK);
					// 詩のぼんぼりWikiボタン押下処理
					Application.OpenURL(ResidentManager.Instance.GetWikiURL());
				}
				// Clears the click so the same button is not handled again on the next frame.
				ResetButton();
			} else if (closeRequest) {
				Close(true);
			}
			break;
		case 1000:
			// After the scene change the mode becomes 1001, which no case handles, so the menu
			// idles from then on.
			if(Singleton<ResidentManager>.Instance.isEffectEnd) {
				SceneManager.ChangeScene(GlobalDefines.SCENE_INDEX.TITLE,false);
				m_Mode = 1001;
			}
			break;
		case 2000: // 最新情報ダイアログ
			// Each answer is acted on only once its dialog has closed (Deactive), so the fade-out
			// finishes before the next step.
			if(m_Dialog.button == DlgButton.Ok) {
				if(m_Dialog.dmode == Dialog.Mode.Deactive) {
					// マスターデータをダウンロードする
					ComManager.m_DelayDialogLock = true;
					// ダウンロード同期
					ComManager.Instance.m_CoroutineDownloadEnd=false;
					// セッションIDは切れる可能性があるので再取得。必ずマスターを同時に取得する
					SaveDataManager.m_MasterHash=null;
					ComManager.COMQ[] comqs = { ComManager.COMQ.SESSION,
						ComManager.COMQ.MASTER};
					// The coroutine sets m_CoroutineDownloadEnd, which state 2001 polls, and the
					// flag was set to false just above so an earlier download cannot end this wait
					// early.
					StartCoroutine(ComManager.Instance.Coroutine_Download(comqs, false));
					
					// From here m_Dialog is the loading dialog: states 2001 and 3001 write
					// progress into it, and 3001 closes it.
					m_Dialog = Dialog.OpenLoading();
					++m_Mode;
				}
			}
			else if(m_Dialog.button == DlgButton.Cancel) {
				if(m_Dialog.dmode == Dialog.Mode.Deactive) {
					// Cancel releases the dialog lock and the dialog collider, then returns to
					// item selection without downloading.
					ComManager.m_DelayDialogLock = false;
					ResidentManager.SetDialogCollider( false );
					m_Mode = 100;
				}
			}
			break;
		case 2001:
			if(ComManager.Instance.m_CoroutineDownloadEnd){
				ResidentManager.SetDialogCollider( true );
				m_Mode = 3000;
			}else{
				// Bundles have not started yet, so their current count is zero while their max is
				// already in the total: with MDB at 2 of 10 and 30 bundle files, the text is
				// "Loading...\n3 / 40".
				curLoadFileCount = 0;
				maxLoadFileCount = AssetBundleLoader.Instance.maxLoadFileCount;
				curMDBLoadCount = ComManager.Instance.getCurMDBLoadCount+1;
				maxMDBLoadCount = ComManager.Instance.getMaxMDBLoadCount;
				curTotalCount = curLoadFileCount + curMDBLoadCount;
				maxTotalCount = maxLoadFileCount + maxMDBLoadCount;
				string pro = "Loading...\n" + curTotalCount.ToString() + " / " + maxTotalCount.ToString();
				m_Dialog.SetMainMessage(pro);
			}
			break;
			
		case 2002:
			m_Dialog = Dialog.Open1B("DLG_END_LAST_DATA","BTN_OK",true);
			++m_Mode;
			break;
		case 2003:
			if(m_Dialog.dmode == Dialog.Mode.Deactive) {
				m_Mode = 100;
			}
			break;
		case 3000://再起動要求
			// Deletes cached asset bundles, then jumps to 5000 rather than 3001, so the unload and
			// garbage collection come first.
			Caching.CleanCache();
			m_Mode = 5000;
			break;

		case 3001:
			if(AssetBundleLoader.Instance.m_bLoadFinish){
				// Once bundles finish, the loading dialog is closed and 3002 waits for it to
				// deactivate.
				m_Dialog.Close();
				++m_Mode;
			}else{
				// Here the bundle count gets the +1 and the MDB count does not: bundle 4 of 30
				// with MDB 10 of 10 shows "15 / 40".
				curLoadFileCount = AssetBundleLoader.Instance.curLoadFileCount + 1;
				maxLoadFileCount = AssetBundleLoader.Instance.maxLoadFileCount;
				curMDBLoadCount = ComManager.Instance.getCurMDBLoadCount;
				maxMDBLoadCount = ComManager.Instance.getMaxMDBLoadCount;
				curTotalCount = curLoadFileCount + curMDBLoadCount;
				maxTotalCount = maxLoadFileCount + maxMDBLoadCount;
				string pro = "Loading...\n" + curTotalCount.ToString() + " / " + maxTotalCount.ToString();
				m_Dialog.SetMainMessage(pro);
			}
			break;
		case 3002:
			if(m_Dialog.dmode == Dialog.Mode.Deactive){
				// Releases the lock and collider held during the download, then 2002 shows the
				// finish dialog.
				ComManager.m_DelayDialogLock = false;
				ResidentManager.SetDialogCollider( false );
				m_Mode = 2002;
			}
			break;
			
		case 5000: 
			// Frees unused assets and runs a full garbage collection, waiting for finalizers,
			// before 5001 starts the bundle download and 3001 tracks it.
			Resources.UnloadUnusedAssets();
			System.GC.Collect();
			System.GC.WaitForPendingFinalizers();
			++m_Mode;
			break;
		case 5001:
			AssetBundleLoader.Instance.DownloadStart();
			m_Mode = 3001;
			break;

		case 8000:
			if(m_QuartzDialog.dmode == Dialog.Mode.Deactive)
			{
				// Clears the click that opened the quartz dialog before selection resumes.
				ResetButton();
				m_QuartzDialog = null;
				m_Mode = 100;
			}
			break;
		case 9000:// 戻る場所指定
			// Entered from OnClick_ToTree after its fade, and records MAIN_MENU as the tree
			// scene's login type before the scene change.
			if(ResidentManager.Instance.isEffectEnd) {
				SceneYorishiroTree.SetLoginType( SceneYorishiroTree.eLoginType.MAIN_MENU);
				SceneManager.ChangeScene(GlobalDefines.SCENE_INDEX.YORISHIRO_TREE,false);
				m_Mode = 9001;
			}
			break;
		case 9001:
			// After the tree scene change, the menu only closes if a close request arrives.
			if(closeRequest) {
				Close(true);
			}
			break;
		default:
			break;
		}
	}
	
	/// <summary>
	/// Each pause or resume reads the sign-in state again and shows or hides the Google+ button
	/// either way, unlike Reset, which only hides it, and then re-lays out the grid.
	/// </summary>
	private void OnApplicationPause()
	{
		//!< GooglePlayゲームサービス更新↓.
		if( false == PlayGameServicesManager.Instance.IsSignIn() )
		{
			//!< ログインしていない状態はサインイン出来ないのでボタン無効化.
			m_ButtonGooglePlus.SetActive( false );
		}else{
			m_ButtonGooglePlus.SetActive( true );
		}
		if(null != m_Grid){
			m_Grid.repositionNow = true;
		}
	}

	/// <summary>
	/// タイトルへ戻る
	/// </summary>
	public bool IsReturnTitle()
	{
		return m_ReturnTitle;
	}


	/// <summary>
	/// 詩の樹に帰るボタン処理
	/// </summary>
	public void OnClick_ToTree()
	{
		// Ignored unless the menu is idle in state 100 and not closing, so it cannot break into a
		// dialog, a download or another scene change.
		if( !closeRequest && m_Mode == 100 )
		{
			Singleton<SoundManager>.Instance.PlaySE( SoundManager.SEID.SEIDButtonOK );
			// Fades out over 0.5 seconds, and state 9000 waits for the effect to end before
			// loading the tree scene.
			ResidentManager.Instance.FadeOut( 0.5f, true );
			m_Mode = 9000;
		}
	}
}
