/*
 * Runs the client's server calls for downloads, accessories, notifications, talk data and
 * new-area/field flags, plus a raw URL fetch for images. Most public coroutines follow one
 * pattern: wait until the shared gate m_SeqEnd is true, clear it, store their arguments in static
 * fields, point m_CreateRequestJsonFunc at a static builder that writes m_ReqJson, set the
 * address, then run a sequence coroutine and reopen the gate. ChangeReturnValue decodes
 * MessagePack replies by m_LastPHP into m_LastError and shared state. Coroutine_Download strings
 * many of these steps together behind a connecting dialog and retries each one until it reports
 * OK.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using LitJson;

public partial class ComManager : Singleton<ComManager> {

	/// <summary>
	/// Decodes the reply to the call named by m_LastPHP. An empty or null reply, or any error text,
	/// gives RETRY rather than ERROR. An error text also replaces the default display code with the
	/// CLIENT_ERROR result. Any non-empty reply refreshes m_LastAuthorizeTime, which
	/// SequenceCoroutine_notify uses to decide whether to re-authorize.
	/// </summary>
	static void ChangeReturnValue(byte[] bytes, string err) {
		m_DisplayErrorCode = "0001";
		m_Result = null;
		m_ResultBytes = bytes;

		if ( bytes == null || bytes.Length < 1 || err != null ) {
			m_LastError = CommunicationRTD.PROC_CODE.RETRY;
			if ( err != null ) m_DisplayErrorCode = "" + CommunicationRTD.COM_RESULT.CLIENT_ERROR;
			return;
		}
		m_LastError = CommunicationRTD.PROC_CODE.OK;
		m_LastAuthorizeTime = ClientData.GetNowTime();

		// An address that is not listed here counts as ERROR. ADRS_GET_MASTER with
		// m_MasterHashOnly false changes nothing and keeps the OK set above.
		switch (m_LastPHP) {
		case ComManager.PHP.ADRS_GET_MASTER:
			if (m_MasterHashOnly) {
				CommunicationRTD.ResponseGetMaster_Hash res1 = null;
				// A reply that fails to unpack becomes ERROR instead of throwing, and
				// ProcessAfterGetMaster then never runs.
				try {
					res1 = ClientData.sm_MsgPack.Unpack<CommunicationRTD.ResponseGetMaster_Hash>(m_ResultBytes);
					m_LastError = CheckReturnCode(res1.code);
				}
				catch (Exception ) {
					m_LastError = CommunicationRTD.PROC_CODE.ERROR;
				}
				
				if ( m_LastError == CommunicationRTD.PROC_CODE.OK ) {
					ProcessAfterGetMaster( res1 );
				}
			}
			break;
		case ComManager.PHP.ADRS_GET_LEVEL_DATA_MASTER:
			{
				CommunicationRTD.ResponseGetLevelDataMaster res4 = ClientData.sm_MsgPack.Unpack<CommunicationRTD.ResponseGetLevelDataMaster>(bytes);
				m_LastError = CheckReturnCode(res4.code);
				if ( m_LastError == CommunicationRTD.PROC_CODE.OK ) {
					// The level data is held in m_LevelDataMasterTmp. Only an OK return code
					// replaces it.
					m_LevelDataMasterTmp = res4.result;
				}			
			}
			break;
		case ComManager.PHP.ADRS_GET_FIELD_CRASH_MASTER:
			{
				CommunicationRTD.ResponseGetFieldCrashMaster res = ClientData.sm_MsgPack.Unpack<CommunicationRTD.ResponseGetFieldCrashMaster>(bytes);
				m_LastError = CheckReturnCode( res.code );
				if ( m_LastError == CommunicationRTD.PROC_CODE.OK ) {
					Singleton<MapGimmickManager>.Instance.m_EventData = res.result.fc_event_data;
				}
				
			}
			break;
	    default:
			m_LastError = CommunicationRTD.PROC_CODE.ERROR;
			break;
		}
	}

	/// <summary>
	/// Called only after a hash reply returned OK. m_MasterHash gets one bool per master, and
	/// Coroutine_Download fetches only the masters whose entry is true.
	/// </summary>
	static void ProcessAfterGetMaster( CommunicationRTD.ResponseGetMaster_Hash res ) {

		//ゲットマスターハッシュ成功時
		m_MasterHash = res.GetMasterChangedFlag();

		//プレイヤーデータの更新
		if ( ClientData.m_ComPlayerData != null ) {
			// Each player object is updated only if it already exists. A null one is skipped and
			// is not created.
			ClientData.m_ComPlayerData.quest_clear_flags	=  res.quest_clear_flags;
			ClientData.m_ComPlayerData.quest_new_flags		=  res.quest_new_flags;
		}
		if ( ClientData.m_PlayerLogin != null ) {
			// The quest challenge lists are rebuilt as new List instances from the response
			// arrays.
			ClientData.m_PlayerLogin.quest_challenge_state = new List<CommunicationRTD.QuestChallengeState>( res.quest_challenge_state );
			ClientData.m_PlayerLogin.quest_challenge_reward_state = new List<CommunicationRTD.QuestChallengeRewardState>( res.quest_challenge_reward_state );
		}

		//	アセットバンドルのバージョン情報更新
		AssetBundleDefine.SetupVersionDirByResponseGetMaster(res);
	}


	/// <summary>
	/// Same as the two-argument overload with the connecting dialog shown.
	/// </summary>
	public IEnumerator Coroutine_Download(COMQ[] comQueues)
	{
		return Coroutine_Download(comQueues, true);
	}

	/// <summary>
	/// Runs the queued steps in order. Each network step repeats its coroutine until m_LastError is
	/// OK. After a step, the loop stops on a master fetch error or a non-OK GetReturnCode.
	/// SaveDataManager.Save runs once after the loop ends.
	/// </summary>
	public IEnumerator Coroutine_Download(COMQ[] ComQueues, bool viewDialog)
	{
		Dialog comDialog = null;
		m_LoadedMDBCount = 0;

		if (viewDialog)
		{
			comDialog = Dialog.OpenConnecting();
		}
		
		bool isDownloadMDB = false;
		bool isError = false;

		// The first pass only sizes the progress bar that getMaxMDBLoadCount exposes. Example:
		// MASTER with 3 entries in DownLoadMasterDB.m_masters plus LEVEL and UNIT gives
		// m_LoadFileNum = 5. SESSION, LOGIN and the SEND_* steps add nothing.
		m_LoadFileNum = 0;
		for (int i = 0; i < ComQueues.Length; i++) {
			switch (ComQueues[i]) {
			case COMQ.LEVEL:
			case COMQ.UNIT:
			case COMQ.FRIEND:
			case COMQ.PRESENT:
				m_LoadFileNum++;
				break;
			case COMQ.MASTER:
				m_LoadFileNum += DownLoadMasterDB.m_masters.Length;
				isDownloadMDB = true;
				break;
			}
		}

		for (int i = 0; i < ComQueues.Length; i++) {
			switch (ComQueues[i]) {
			case COMQ.MASTER:
				if (comDialog != null)
				{
					comDialog.Messages[0].text = GameText.Get("LD_DOWNLOAD");
				}
				m_LastError = CommunicationRTD.PROC_CODE.OK;
				// This loop only ends when the hash request returns OK, so with no connection it
				// keeps retrying.
				while (true) {
					yield return StartCoroutine(GetMasterDBHash());
					if (m_LastError == CommunicationRTD.PROC_CODE.OK) {
						break;
					}
				}
				
				for (int j = 0; j < m_MasterHash.Length; j++) {
					// The count rises for every master, changed or not, so progress reaches the
					// MASTER total even when nothing is downloaded.
					m_LoadedMDBCount++;
					if (m_MasterHash [j]) {
						while (true) {
							Ready_GetMasterDB(DownLoadMasterDB.m_masters [j], "0");
							m_LastError = CommunicationRTD.PROC_CODE.OK;
							while (true) {
								yield return StartCoroutine(Sequence_GetMasterDB());
								if (m_LastError == CommunicationRTD.PROC_CODE.OK) {
									break;
								}
							}
							// If the fetch loop ended with OK but GetReturnCode is not OK, isError
							// stops both the master loop and the queue loop.
							if (GetReturnCode() != CommunicationRTD.PROC_CODE.OK) {
								isError = true;
								break;
							}
							
							// If the save fails, the same master is downloaded again after the
							// player presses the reconnect button, with no limit on attempts.
							bool save = ClientData.SaveMasterData(DownLoadMasterDB.m_masters [j], m_Result, m_ResultBytes, true);
							if (save) {
								break;
							} else {
								//保存に失敗したのでエラーを出す
								Dialog dialog = Dialog.OpenNetError("ER_MASTER_WRITE", "BTN_RECON");
								while (dialog.button == Dialog.NETERR_BUTTON.NON) {
									yield return new WaitForSeconds(0.01f);
								}
							}
						}
						if (isError)
							break;
					}
					// A short wait after each master lets the frame, and the dialog progress,
					// update between entries.
					yield return new WaitForSeconds(0.016f);
				}
				break;
			case COMQ.LEVEL:
				m_LoadedMDBCount++;
				yield return new WaitForSeconds(0.016f);
				if (comDialog != null)
				{
					comDialog.Messages[0].text = GameText.Get("LD_LEVEL");
				}
				// m_LevelMasterStatic is cleared before the level download starts.
				m_LevelMasterStatic = false;
				while (true) {
					yield return StartCoroutine(_getLevelDataMasterAll());
					if (m_LastError == CommunicationRTD.PROC_CODE.OK) {
						break;
					}
				}
				break;
			case COMQ.SESSION:
				if (comDialog != null)
				{
					comDialog.Messages[0].text = GameText.Get("LD_CHECK");
				}
				while (true) {
					yield return StartCoroutine(AuthorizeUser(false));
					if (m_LastError == CommunicationRTD.PROC_CODE.OK) {
						break;
					}
				}
				break;
			case COMQ.LOGIN:								// ログイン処理
				if (comDialog != null)
				{
					comDialog.Messages[0].text = GameText.Get("LD_CHECK");
				}
				while (true) {
					yield return StartCoroutine(Login());
					if (m_LastError == CommunicationRTD.PROC_CODE.OK) {
						break;
					}
				}
				break;
			case COMQ.UNIT:
				m_LoadedMDBCount++;
				yield return new WaitForSeconds(0.016f);
				if (comDialog != null)
				{
					comDialog.Messages[0].text = GameText.Get("LD_UNIT");
				}
				while (true) {
					yield return StartCoroutine(GetUnits());
					if (m_LastError == CommunicationRTD.PROC_CODE.OK) {
						break;
					}
				}

				// Runs only after the unit list has loaded with OK.
				SaveDataManager.CorrectUnitUnlockFlag();
				break;
			case COMQ.FRIEND:
				m_LoadedMDBCount++;
				yield return new WaitForSeconds(0.016f);
				if (comDialog != null)
				{
					comDialog.Messages[0].text = GameText.Get("LD_FRIEND");
				}
				while (true) {
					yield return StartCoroutine(GetFriends());
					if (m_LastError == CommunicationRTD.PROC_CODE.OK) {
						break;
					}
				}
				break;
			case COMQ.PRESENT:
				m_LoadedMDBCount++;
				yield return new WaitForSeconds(0.016f);
				if (comDialog != null)
				{
					comDialog.Messages[0].text = GameText.Get("LD_PRESENT");
				}
				while (true) {
					yield return StartCoroutine(GetPresents());
					if (m_LastError == CommunicationRTD.PROC_CODE.OK) {
						break;
					}
				}
				break;
			case COMQ.SEND_FLAGS:
				// Upload only when the DATA_REVISION_NUMBER_4 bit of tutorial_flags[0] is clear.
				// If the bit is set, the step is skipped and m_LastError keeps its value from
				// earlier steps.
				if ((((byte)Util.GET_BIT(GlobalDefines.DATA_REVISION_NUMBER_4) & ClientData.m_ComPlayerData.tutorial_flags[0]) == 0))
				{
					if (comDialog != null)
					{
						comDialog.Messages[0].text = GameText.Get("LD_PRESENT");
					}
					while (true) {
						yield return StartCoroutine(SaveLocalFlags());
						if (m_LastError == CommunicationRTD.PROC_CODE.OK) {
							break;
						}
					}
				}
				break;

			case COMQ.SEND_FAVORITE:
				if ((((byte)Util.GET_BIT(GlobalDefines.DATA_REVISION_FAVORITE_5) & ClientData.m_ComPlayerData.tutorial_flags[0]) == 0))
				{
					if (comDialog != null)
					{
						comDialog.Messages[0].text = GameText.Get("LD_PRESENT");
					}
					while (true) {
						// m_DiffUnitFavorite is set again from
						// SaveDataManager.m_PlayerUnitFavoriteFlag before every attempt of
						// DiffFavoriteFlag.
						ClientData.m_DiffUnitFavorite = SaveDataManager.m_PlayerUnitFavoriteFlag;		// 差分用配列のコピー
						yield return StartCoroutine(DiffFavoriteFlag());	// 差分用コルーチン呼び出し
						if (m_LastError == CommunicationRTD.PROC_CODE.OK) {
							break;
						}
					}
				}
				break;
			case COMQ.SEND_QUESTNEWFLAGS:
				if ((((byte)Util.GET_BIT(GlobalDefines.DATA_REVISION_QUEST_NEW_FLAG_6) & ClientData.m_ComPlayerData.tutorial_flags[0]) == 0))
				{
					if (comDialog != null)
					{
						comDialog.Messages[0].text = GameText.Get("LD_PRESENT");
					}
					while (true) {
						yield return StartCoroutine(SaveQuestNewFlagsAll());
						if (m_LastError == CommunicationRTD.PROC_CODE.OK) {
							break;
						}
					}
					// After a successful upload, the player data's quest_new_flags takes the bytes
					// of the local SaveDataManager.m_QuestNewFlag.
					ClientData.m_ComPlayerData.quest_new_flags = SaveDataManager.m_QuestNewFlag.bytes;
				}
				break;
			}

			if (isError)
				break;

			if (GetReturnCode() != CommunicationRTD.PROC_CODE.OK)
				break;
			
			// This check runs after every queue entry. When bit 1 of system_flag is set, local
			// data is wiped and the scene goes back to the title once the player confirms.
			if (Util.CHK_BIT(ClientData.m_ComPlayerData.system_flag, 1))
			{
				//今回起動時から以前のセーブデータは使えない
				if ( comDialog != null ) {
					comDialog.Close();
				}
				// Shown after the connecting dialog is closed. The loop waits until its dmode goes
				// back to NON.
				Dialog dialog = Dialog.Open1B("ETC_MOVE_DATA_ALREADY", "BTN_OK", true);
				while (dialog.dmode != Dialog.DMODE.NON) {
					yield return new WaitForSeconds(0.01f);
				}

				//セーブデータを削除
				ClearOnMigrateSaveData();

				//AssetBundleの残骸が残っていれば除去
				if (Singleton<GameManager>.Instance != null) {
					Singleton<GameManager>.Instance.ClearAssetBundleData();
				}

				//アンドロイドのセーブファイル消去
				Singleton<AndroidDeviceInfo>.Instance.DeleteSaveFile();

				Singleton<ResidentManager>.Instance.ClosedDialog_All();
				//フェードアウトさせる
				Singleton<ResidentManager>.Instance.FadeOut(1f, false);
				//フェードアウトするまで待つ
				while (!Singleton<ResidentManager>.Instance.isEffectEnd)
				{
					yield return new WaitForSeconds(0.01f);
				}

				// The player data object is replaced by an empty one, and its timestamp is set to
				// DateTime.MinValue.
				ClientData.m_ComPlayerDataTime = DateTime.MinValue;
				ClientData.m_ComPlayerData = new CommunicationRTD.ComPlayerData();
				// タイトル戻し
				SceneManager.ChangeScene(GlobalDefines.SCENE_INDEX.TITLE, false);
			}
		}
		if (comDialog != null)
		{
			comDialog.Close();
		}
		//すべて読み込み終わるまでセーブしない
		SaveDataManager.Save();
		// Asset bundle info is rebuilt from the master DB only if MASTER was in the queue and the
		// final return code is OK.
		if (isDownloadMDB && GetReturnCode() == CommunicationRTD.PROC_CODE.OK) {
			AssetBundleDefine.SetupAssetBundleInfoByMDB();
		}
		// m_CoroutineDownloadEnd is set even on error, so a caller that waits on it also has to
		// check the return code.
		m_CoroutineDownloadEnd = true;
		ClientData.ReadyIcons();
	}

	public IEnumerator DownloadImage (string imageUrl, bool ResTex, bool ResBin, float waitTime)
	{
		// Callers wait on m_DownloadTextureEnd for the texture of this download.
		m_DownloadTextureEnd = false;
		// AccessURL gets the m_SeqEnd gate by itself, so this coroutine must not run while a
		// caller holds that gate.
		yield return StartCoroutine (AccessURL (imageUrl, waitTime));

		//	成功確認
		if (m_ResultBytes == null || m_ResultBytes.Length == 0 || m_ResultBytes [0].ToString() == GlobalDefines.ERROR_CODE_CLIENT) {
			// The error check compares the first byte as a decimal string, for example byte 7
			// becomes "7", against ERROR_CODE_CLIENT. On failure the flag is still set to true, so
			// waiters do not hang.
			ChangeReturnValue ((byte[])null, "download image error.");
			m_DownloadTextureEnd = true;
			yield break;
		} else if ( ResBin == true ){
			// With ResBin, the raw bytes are kept in m_LastLoadTexBinary as well as, or instead
			// of, a texture.
			m_LastLoadTexBinary = m_ResultBytes;
		}
		//	テクスチャ読み込みの場合
		if ( ResTex == true && m_ResultBytes != null && m_ResultBytes.Length > 0 ) {
			// Japanese builds load into m_LastLoadTexture with LoadImageTextureToBytes. Other
			// languages use CreateImageTextureToBytes.
			if ( GameManager.IsJapaneseLanguage() ) {
				Util.LoadImageTextureToBytes( ref m_LastLoadTexture, m_ResultBytes );
			}
			else {
				Util.CreateImageTextureToBytes( ref m_LastLoadTexture, m_ResultBytes );
			}
		}
		m_DownloadTextureEnd = true;
	}

	/// <summary>
	/// Destroys the Unity texture made by DownloadImage and drops the binary reference. Fields that
	/// are already null are left alone.
	/// </summary>
	public void UnloadLoadImage() {
		if ( m_LastLoadTexture != null ) {
			UnityEngine.Object.Destroy( m_LastLoadTexture );
			m_LastLoadTexture = null;
		}
		if ( m_LastLoadTexBinary != null ) {
			m_LastLoadTexBinary = null;
		}
	}

	public IEnumerator PostBonus(uint bonusBitIdx)
	{
		// m_SeqEnd works as a single-entry gate. Each request coroutine here waits for it, clears
		// it, and sets it again at the end, so only one of them uses the shared request fields at
		// a time.
		while (!m_SeqEnd) {
			yield return new WaitForSeconds(0.01f);
		}

		m_SeqEnd = false;
		m_BonusBitIndex = bonusBitIdx;

		m_CreateRequestJsonFunc = CreateRequest_PostBonus;
		SetAddress(PHP.ADRS_POST_BONUS);

		yield return StartCoroutine(SequenceCoroutine_Common());

		m_SeqEnd = true;
	}

	/// <summary>
	/// Builder run through m_CreateRequestJsonFunc. It reads m_BonusBitIndex, which PostBonus sets
	/// before it sets the address.
	/// </summary>
	static void CreateRequest_PostBonus()
	{
		m_DelayDialogText = GameText.Get("LD_UPDATE");

		CommunicationRTD.RequestPostBonus req = new CommunicationRTD.RequestPostBonus(RetryCount, m_Token);
		req.ver = "6.0.2";
		req.bit = m_BonusBitIndex;
		m_ReqJson = LitJson.JsonMapper.ToJson(req);		
	}

	/// <summary>
	/// Progress numerator for the download dialog. Coroutine_Download resets it to 0 at its start.
	/// </summary>
	public int getCurMDBLoadCount {
		get { return m_LoadedMDBCount; }
	}
	
	public int getMaxMDBLoadCount {
		get { return m_LoadFileNum; }
	}

	/// <summary>
	/// URLにアクセス
	/// </summary>
	/// <param name="accessUrl">Access URL.</param>
	public IEnumerator AccessURL(string accessUrl, float TimeOut)
	{
		// Takes the m_SeqEnd gate like the request coroutines, so a raw fetch cannot overlap an
		// API sequence.
		while (!m_SeqEnd) {
			yield return new WaitForSeconds(0.01f);
		}
		
		m_SeqEnd = false;

		WWWForm form = new WWWForm();
		
		// The User-Agent is set on the headers Hashtable of the form. A single "data" field makes
		// the request a POST.
		Hashtable headers = form.headers;
		headers ["User-Agent"] = "RTD-Client-App";
		form.AddField("data", 0);

		WWW www = new WWW(accessUrl, form.data, headers);
		// If the timeout fires, CheckTimeOut returns while the request is still running. The
		// Dispose below then ends it.
		yield return StartCoroutine( CheckTimeOut(www, TimeOut ) );

		// The reply bytes are kept for the caller (DownloadImage reads m_ResultBytes); a timeout or
		// a transport error keeps none.
		m_ResultBytes = (isTimeOut || www.error != null) ? null : www.bytes;
		www.Dispose();
		www = null;
		m_SeqEnd = true;
	}

	/// <summary>
	/// 通信のタイムアウトをチェックします
	/// </summary>
	/// <returns>The time out waitfor seconds.</returns>
	/// <param name="www">WWW.</param>
	/// <param name="timeOut">Time out.</param>
	public IEnumerator CheckTimeOut (WWW www, float timeOut)
	{
		// Sets isTimeOut. AccessURL reads it once this coroutine ends. Example: timeOut 10 started
		// at Time.time 5 gives up at the first frame after 15 where isDone is still false.
		float StartTime = Time.time;
		//タイムアウトの場合はisTimeOut = trueに設定
		isTimeOut = false;

		// A timeOut of zero or less waits on the request with no time limit.
		if (timeOut <= 0) {
			yield return www;
		} else {
			while (!www.isDone) {
				if (Time.time - StartTime < timeOut) {
					yield return null;
				} else {
					isTimeOut = true;
					yield break;
				}
			}
		}
	}

	/// <summary>
	/// Sends a tutorial step number. The number goes through m_NotifyNum, which
	/// NotifyGameoverRetire also uses; the gate keeps the two from mixing.
	/// </summary>
	public IEnumerator NotifyTutorialProgress(int flag_no)
	{
		while (!m_SeqEnd) {
			yield return new WaitForSeconds(0.01f);
		}
		m_SeqEnd = false;
		m_NotifyNum = flag_no;

		m_CreateRequestJsonFunc = CreateRequest_NotifyTutorialProgress;

		SetAddress( PHP.ADRS_NOTIFY_TUTORIAL_PROGRESS );

		yield return StartCoroutine( SequenceCoroutine_notify() );

		m_SeqEnd = true;
	
	}

	/// <summary>
	/// Builds the request as a string-to-string dictionary, so retry and tutorial_no are sent as
	/// JSON strings, not numbers. RetryCount is read again on each attempt.
	/// </summary>
	public void CreateRequest_NotifyTutorialProgress()
	{
		Dictionary<string, string> field = new Dictionary<string, string>();
		field.Add("ver", "6.0.2");
		field.Add("retry", RetryCount.ToString());
		field.Add("token", m_Token);
		field.Add("tutorial_no", m_NotifyNum.ToString());
		field.Add("user_type", "1");
	
		m_ReqJson = LitJson.JsonMapper.ToJson(field);
	}

	/// <summary>
	/// 自クラスの共通化を目的とした
	/// NotifyTutorialProgress(),NotifyGameoverRetire()の
	/// 二重conroutine呼び出し防止用Coroutine
	/// </summary>
	/// <returns>自クラスの共通化を目的としたCoroutine</returns>
	IEnumerator SequenceCoroutine_notify()
	{
		// The address is captured before authorization and applied again with SetAddress before
		// each request, so each attempt goes to the caller's address.
		ComManager.PHP	php	= m_LastPHP;
		bool			err = false;

		// Authorize first if there is no session ID or more than 1800 seconds have passed since
		// the last non-empty reply.
		if( m_SessionID == null || (ClientData.GetNowTime() - m_LastAuthorizeTime).TotalSeconds > 1800 ) {
			err = true;
		}

		SetDelayDialog( false );

		// RetryCount counts every attempt, authorizing ones included, up to m_RetryLimit. The
		// builders put it in each request. If the limit runs out, the coroutine ends with the last
		// m_LastError.
		RetryCount = 0;
		int retryLimit = m_RetryLimit;
		CreateAPIToken();
		m_AuthToken = System.Guid.NewGuid().ToString();

		float fWaitTime = Singleton<ResidentManager>.Instance.GetApiTimeOutTime ();
		RetryCount = 0;

		for( ; RetryCount < retryLimit; RetryCount++ ) {
			if ( err ) {
				//	認証
				m_DelayDialogText = GameText.Get("LD_CHECK");

				yield return StartCoroutine( ResponseCoroutine_Authorize( fWaitTime ) );

				//	認証リクエスト送信結果判定
				//	認証NGならリトライ
				if( m_LastError != CommunicationRTD.PROC_CODE.OK ) {
					continue;
				}
				else {
					//	認証OKなら認証フラグを下ろす
					err = false;
				}
			}

			SetAddress( php );
			// The JSON is built again on every attempt, so the retry field and token match the
			// current try.
			m_CreateRequestJsonFunc();
			
			yield return StartCoroutine(ResponseCoroutine_Common (fWaitTime));

			// A database deadlock retries right away without re-authorizing. Any other failure
			// forces authorization on the next attempt.
			if ( m_LastError == CommunicationRTD.PROC_CODE.DB_DEADLOCK ) {
				err = false;
				continue;
			}

			//	失敗確認
			if( m_LastError != CommunicationRTD.PROC_CODE.OK ) {
				err = true;
				continue;
			}

			//	成功したのでリトライループ脱出
			break;
		}

	}

	///<summary>
	/// ゲームオーバー・リタイアを通知
	/// </summary>
	public IEnumerator NotifyGameoverRetire(int type)
	{
		while (!m_SeqEnd) {
			yield return new WaitForSeconds(0.01f);
		}
		m_SeqEnd = false;
		m_NotifyNum = type;

		m_CreateRequestJsonFunc = CreateRequest_NotifyGameoverRetire;

		SetAddress( PHP.ADRS_NOTIFY_GAMEOVER_RETIRE );

		yield return StartCoroutine( SequenceCoroutine_notify() );

		m_SeqEnd = true;
	
	}

	/// <summary>
	/// Sends the current quest ID from ClientData along with m_NotifyNum as the type field.
	/// </summary>
	public void CreateRequest_NotifyGameoverRetire()
	{
		Dictionary<string, string> field = new Dictionary<string, string>();
		field.Add("ver", "6.0.2");
		field.Add("retry", RetryCount.ToString());
		field.Add("token", m_Token);
		field.Add("quest_id", ClientData.LD_GetCurrentQuestID().ToString() );
		field.Add("type", m_NotifyNum.ToString());
	
		m_ReqJson = LitJson.JsonMapper.ToJson(field);	
	}

	/// <summary>
	/// m_AcceConvInstanceID is shared with ConvertAccessoryToUnit. It is written only after the
	/// gate is taken, so a pending conversion cannot overwrite it.
	/// </summary>
	public IEnumerator ConvertUnitToAccessory(ulong instance_id)
	{
		while (!m_SeqEnd) {
			yield return new WaitForSeconds(0.01f);
		}
		m_SeqEnd = false;

		m_AcceConvInstanceID = instance_id;

		m_CreateRequestJsonFunc = CreateRequest_ConvertUnitToAccessory;

		SetAddress( PHP.ADRS_CONVERT_UNIT_TO_ACCESSORY );

		yield return StartCoroutine( SequenceCoroutine_Common() );
		
		m_SeqEnd = true;

	}

	/// <summary>
	/// The request adds the main-menu master hashes through AddHashes, like the talk data request.
	/// </summary>
	static void CreateRequest_ConvertUnitToAccessory() {
		
		m_DelayDialogText = GameText.Get("LD_UPDATE");
		
		CommunicationRTD.RequestConvertUnitToAccessory req = new CommunicationRTD.RequestConvertUnitToAccessory(RetryCount, m_Token);
		req.instance_id = m_AcceConvInstanceID;
		req.hashes = new Dictionary<string, string>();
		AddHashes( ref req.hashes, MDB_HASHES_CHECK_DL_MAIN_MENU, false );
		m_ReqJson = LitJson.JsonMapper.ToJson(req);
	}

	public IEnumerator ConvertAccessoryToUnit(ulong instance_id)
	{
		while (!m_SeqEnd) {
			yield return new WaitForSeconds(0.01f);
		}
		m_SeqEnd = false;

		m_AcceConvInstanceID = instance_id;

		m_CreateRequestJsonFunc = CreateRequest_ConvertAccessoryToUnit;

		SetAddress( PHP.ADRS_CONVERT_ACCESSORY_TO_UNIT );

		yield return StartCoroutine( SequenceCoroutine_Common() );
		
		m_SeqEnd = true;
	}

	static void CreateRequest_ConvertAccessoryToUnit() {
		
		m_DelayDialogText = GameText.Get("LD_UPDATE");
		
		CommunicationRTD.RequestConvertAccessoryToUnit req = new CommunicationRTD.RequestConvertAccessoryToUnit(RetryCount, m_Token);
		req.instance_id = m_AcceConvInstanceID;
		req.hashes = new Dictionary<string, string>();
		AddHashes( ref req.hashes, MDB_HASHES_CHECK_DL_MAIN_MENU, false );
		m_ReqJson = LitJson.JsonMapper.ToJson(req);
	}

	/// <summary>
	/// EquipAccessory and UnEquipAccessory share the two instance ID fields. Each writes them only
	/// while holding the gate.
	/// </summary>
	public IEnumerator EquipAccessory(ulong equip_unit_instance_id, ulong equip_acce_instance_id)
	{
		while (!m_SeqEnd) {
			yield return new WaitForSeconds(0.01f);
		}
		m_SeqEnd = false;

		m_AcceEquipUnitInstanceID = equip_unit_instance_id;
		m_AcceEquipAcceInstanceID = equip_acce_instance_id;

		m_CreateRequestJsonFunc = CreateRequest_EquipAccessory;

		SetAddress( PHP.ADRS_EQUIP_ACCESSORY );

		yield return StartCoroutine( SequenceCoroutine_Common() );
		
		m_SeqEnd = true;
	}

	static void CreateRequest_EquipAccessory() {

		m_DelayDialogText = GameText.Get("LD_UPDATE");
		
		CommunicationRTD.RequestEquipAccessory req = new CommunicationRTD.RequestEquipAccessory(RetryCount, m_Token);
		req.unit_instance_id = m_AcceEquipUnitInstanceID;
		req.acce_instance_id = m_AcceEquipAcceInstanceID;
		m_ReqJson = LitJson.JsonMapper.ToJson(req);
	}

	public IEnumerator UnEquipAccessory(ulong unequip_unit_instance_id, ulong unequip_acce_instance_id)
	{
		while (!m_SeqEnd) {
			yield return new WaitForSeconds(0.01f);
		}
		m_SeqEnd = false;

		m_AcceEquipUnitInstanceID = unequip_unit_instance_id;
		m_AcceEquipAcceInstanceID = unequip_acce_instance_id;

		m_CreateRequestJsonFunc = CreateRequest_UnEquipAccessory;

		SetAddress( PHP.ADRS_UNEQUIP_ACCESSORY );

		yield return StartCoroutine( SequenceCoroutine_Common() );
		
		m_SeqEnd = true;
	}

	static void CreateRequest_UnEquipAccessory() {
		
		m_DelayDialogText = GameText.Get("LD_UPDATE");
		
		CommunicationRTD.RequestUnEquipAccessory req = new CommunicationRTD.RequestUnEquipAccessory(RetryCount, m_Token);
		req.unit_instance_id = m_AcceEquipUnitInstanceID;
		req.acce_instance_id = m_AcceEquipAcceInstanceID;
		m_ReqJson = LitJson.JsonMapper.ToJson(req);
	}

	/// <summary>
	/// プッシュ通知設定の変更をサーバーに送信
	/// 
	/// この関数はコルーチン
	/// </summary>
	/// <param name="enable_flag"> プッシュ通知の設定 </param>
	public IEnumerator PushSettingRequest(bool enable_flag)
	{
		while (!m_SeqEnd) 
		{
			yield return new WaitForSeconds(0.01f);
		}
		m_SeqEnd = false;

		m_push_enable_flag = enable_flag;

		m_CreateRequestJsonFunc = CreateRequest_PushSettingRequest;

		SetAddress( PHP.ADRS_PUSH_SETTING );

		yield return StartCoroutine( SequenceCoroutine_Common() );
		
		m_SeqEnd = true;
	}

	/// <summary>
	/// The flag is sent as 1 or 0, not as a JSON bool.
	/// </summary>
	static void CreateRequest_PushSettingRequest()
	{
		m_DelayDialogText = GameText.Get("LD_CHECK");
		
		CommunicationRTD.RequestPushSetting req = new CommunicationRTD.RequestPushSetting( RetryCount, m_Token );
		req.enable_flag = m_push_enable_flag ? 1 : 0;
		m_ReqJson = LitJson.JsonMapper.ToJson(req);
	}

	/// <summary>
	/// Run when the server reports the save data has been moved. Save data is deleted, then loaded
	/// and initialized again to defaults, and ClientData and the quest and list caches are cleared.
	/// mb_RequestLogin is set so a new login follows.
	/// </summary>
	void ClearOnMigrateSaveData()
	{
		SaveDataManager.Delete();
		SaveDataManager.Load();
		SaveDataManager.SaveDateInitialize();
		SaveDataManager.ClearLocalSaveData();
		ClientData.Clear();
		ClientData.m_PlayerLogin = null;
		ClientData.mb_RequestLogin = true;
		ClientData.QuestHierarchyClear();
		ClientData.ListDataClear();
		MainMenu.curTutoFlow_New = GlobalDefines.E_TUTO_NEW_500.MAX;
		MainMenu.curTutoFlow_Exi = GlobalDefines.E_TUTO_EXI_500.MAX;

		//////////端末内に保存されているゲストID/プレイヤーID情報を削除
		LocalStorage.DeleteKeyChainItem(GlobalDefines.UUID_KEY);
		// The stored UUID, host, tutorial and user ID keychain entries are removed, so the next
		// start runs with no stored identity.
		LocalStorage.DeleteKeyChainItem(GlobalDefines.HOST_KEY);
		LocalStorage.DeleteKeyChainItem(GlobalDefines.TUTO_KEY);
		////HostIDベースかUUIDベースかではじかれるのでUUIDベースに切り替えておいてあげる
		LocalStorage.DeleteKeyChainItem(GlobalDefines.USERID_KEY);

		// The quest menu goes back to the normal category.
		MainMenu.m_NowQuestCategory = MainMenu.QuestCategory.Category_Normal;
	}

	/// <summary>
	/// クエストトーク、レベルトークを取得
	/// 
	/// この関数はコルーチン
	/// </summary>
	public IEnumerator GetTalkData()
	{
		while (!m_SeqEnd)
		{
			yield return new WaitForSeconds(0.01f);
		}
		m_SeqEnd = false;

		m_CreateRequestJsonFunc = CreateRequest_TalkData;

		//	アドレス設定
		SetAddress( PHP.ADRS_GET_TALK_DATA );

		//	取得
		yield return StartCoroutine( SequenceCoroutine_Common() );

		m_SeqEnd = true;
	}

	/// <summary>
	/// クエスト/レベルトーク取得要求リクエストの作成
	/// </summary>
	static void CreateRequest_TalkData()
	{
		m_DelayDialogText = GameText.Get("LD_UPDATE");

		// The talk ID comes from ClientData.m_RequestTalkID, so it must be set before GetTalkData
		// starts.
		CommunicationRTD.RequestGetTalkDialog req = new CommunicationRTD.RequestGetTalkDialog( RetryCount, ClientData.m_RequestTalkID, m_Token ); 
		req.hashes = new Dictionary<string, string>();
		AddHashes( ref req.hashes, MDB_HASHES_CHECK_DL_MAIN_MENU, false );
		m_ReqJson = LitJson.JsonMapper.ToJson(req);
	}

	/// <summary>
	/// トーク開始・終了をサーバーに送信
	/// 
	/// この関数はコルーチン
	/// </summary>
	public IEnumerator ReadTalkDialog()
	{
		while (!m_SeqEnd) 
		{
			yield return new WaitForSeconds(0.01f);
		}
		m_SeqEnd = false;

		m_CreateRequestJsonFunc = CreateRequest_ReadTalkDialog;

		SetAddress( PHP.ADRS_READ_TALK_DIALOG );

		yield return StartCoroutine( SequenceCoroutine_Common() );
		
		m_SeqEnd = true;
	}

	static void CreateRequest_ReadTalkDialog()
	{
		m_DelayDialogText = GameText.Get("LD_UPDATE");
		
		// Uses the same ClientData.m_RequestTalkID as CreateRequest_TalkData.
		CommunicationRTD.RequestReadTalkDialog req = new CommunicationRTD.RequestReadTalkDialog( RetryCount, ClientData.m_RequestTalkID, m_Token );
		m_ReqJson = LitJson.JsonMapper.ToJson(req);
	}

	/// <summary>
	/// エリア新規フラグ送信
	/// </summary>
	public IEnumerator SendAreaNewFlag()
	{
		while (!m_SeqEnd) {
			yield return new WaitForSeconds(0.01f);
		}
		m_SeqEnd = false;
		m_CreateRequestJsonFunc = CreateRequest_AreaNewFlag;
		SetAddress(PHP.ADRS_SEND_AREA_NEW_FLAGS);
		yield return StartCoroutine(SequenceCoroutine_Common());
		m_SeqEnd = true;
	}

	/// <summary>
	/// エリア新規フラグ送信リクエストの作成
	/// </summary>
	static void CreateRequest_AreaNewFlag()
	{
		// Sends a flag value of 0 for each quest area whose flag number is among those whose new
		// flag is not set. Example: if only flags 3 and 7 are not set and areas 10 and 11 have
		// flag_no 3 and 9, one entry is sent, for area 10.
		m_DelayDialogText = GameText.Get("LD_UPDATE");

		CommunicationRTD.RequestQuestAreaNewFlag req = new CommunicationRTD.RequestQuestAreaNewFlag(RetryCount, m_Token);
		List<uint> flag = new List<uint>();
		//新規フラグが立っていないエリアを取得する
		for (ushort j = 0; j < 4096; j++) {
			if (!ClientData.GetQuestAreaNewFlag(j)) {
				flag.Add(j);
			}
		}
		List<CommunicationRTD.RequestQuestAreaNewFlag.param> questAreaNewFlag = new List<CommunicationRTD.RequestQuestAreaNewFlag.param>();
		//マスターデータから取れるフラグとビットが立っているフラグの整合性チェック
		MasterDataRTD.QuestAreaMaster[]	questArea = ClientData.GetQuestAreaMaster();
		// A null master array gives an empty flags array. The request is still sent.
		for (int i = (questArea == null) ? 0 : questArea.Length, j=0; j < i; ++j)
		{
			MasterDataRTD.QuestAreaMaster	areaData = questArea[j];
			if (areaData == null) {
				continue;
			}
			// The flag list has no repeated numbers, so each area appears at most once.
			for (int a = (flag == null) ? 0 : flag.Count, b = 0; b < a; ++b) {
				if (areaData.flag_no == flag[b]) {
					CommunicationRTD.RequestQuestAreaNewFlag.param param = new CommunicationRTD.RequestQuestAreaNewFlag.param();
					param.area_id = areaData.id;
					param.flag = 0;
					questAreaNewFlag.Add(param);
				}
			}
		}
		req.flags = questAreaNewFlag.ToArray();
		m_ReqJson = LitJson.JsonMapper.ToJson(req);
	}

	public IEnumerator SendFieldNewFlag()
	{
		while (!m_SeqEnd) {
			yield return new WaitForSeconds(0.01f);
		}
		m_SeqEnd = false;
		m_CreateRequestJsonFunc = CreateRequest_FieldNewFlag;
		SetAddress(PHP.ADRS_SEND_FIELD_NEW_FLAGS);
		yield return StartCoroutine(SequenceCoroutine_Common());
		m_SeqEnd = true;
	}

	static void CreateRequest_FieldNewFlag()
	{
		m_DelayDialogText = GameText.Get("LD_UPDATE");

		// Same matching as CreateRequest_AreaNewFlag, using field flags and field masters, so it
		// sends a 0 flag for each field whose flag number is not set.
		CommunicationRTD.RequestQuestFieldNewFlag req = new CommunicationRTD.RequestQuestFieldNewFlag(RetryCount, m_Token);
		List<uint> flag = new List<uint>();
		//判定を行うフラグを集める
		for (ushort j = 0; j < 4096; j++) {
			if (!ClientData.GetQuestFieldNewFlag(j)) {
				// Flag numbers 0 to 4095 are checked. With an empty or null field master, the
				// request carries an empty flags array.
				flag.Add((uint)j);
			}
		}
		List<CommunicationRTD.RequestQuestFieldNewFlag.param> questFieldNewFlag = new List<CommunicationRTD.RequestQuestFieldNewFlag.param>();
		//マスターデータから取れるフラグとビットが立っているフラグの整合性チェック
		MasterDataRTD.QuestFieldMaster[] questField = ClientData.GetQuestFieldMaster();
		for (int i = (questField == null) ? 0 : questField.Length, j=0; j < i; ++j)
		{
			MasterDataRTD.QuestFieldMaster data = questField[j];
			if (data == null) {
				continue;
			}
			for (int a = (flag == null) ? 0 : flag.Count, b = 0; b < a; ++b) {
				if (data.flag_no == flag [b]) {
					//判定を通った場合のみ送信
					CommunicationRTD.RequestQuestFieldNewFlag.param param = new CommunicationRTD.RequestQuestFieldNewFlag.param();
					param.field_id = data.id;
					param.flag = 0;
					questFieldNewFlag.Add(param);
				}
			}
		}
		req.flags = questFieldNewFlag.ToArray();
		m_ReqJson = LitJson.JsonMapper.ToJson(req);
	}
}
