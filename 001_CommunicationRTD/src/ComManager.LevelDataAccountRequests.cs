/*
 * Sends the game's account, level-data and master-data requests to the server through Unity WWW
 * posts, with retries, re-authentication and error dialogs. Most public coroutines wait until the
 * shared m_SeqEnd flag is true and then clear it. They store their arguments in static fields,
 * install a static request builder in m_CreateRequestJsonFunc, set the endpoint, run
 * SequenceCoroutine_Common, and set m_SeqEnd again. SequenceCoroutine_Common authorizes through
 * ResponseCoroutine_Authorize when the session is missing or stale, calls the builder to fill
 * m_ReqJson before every attempt, and sends it with ResponseCoroutine_Common. Successful responses
 * are gzip-decompressed and passed to ChangeReturnValue, and the result code it leaves in
 * m_LastError drives the retries and dialogs. User creation runs its own separate send loop.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using LitJson;

//-----------------------------------
// 通信結果を格納するクラス
//-----------------------------------
public partial class ComManager : Singleton<ComManager>
{

    //-----------------------------

    public IEnumerator _getLevelDataMasterAll()
    {
        // Polls every 0.01 seconds until no other request holds m_SeqEnd. Clearing it right after
        // claims the channel, so these requests run one at a time.
        while (!m_SeqEnd)
        {
            yield return new WaitForSeconds(0.01f);
        }

        m_SeqEnd = false;

        // The builder is not run here. SequenceCoroutine_Common invokes it before each attempt, so
        // the JSON reflects the current RetryCount and session id.
        m_CreateRequestJsonFunc = new CreateRequestJsonFunc(CreateRequest_GetLevelDataMasterAll);

        // アドレスを設定
        SetAddress(PHP.ADRS_GET_LEVEL_DATA_MASTER);

        // Waits for the whole send, retry and dialog cycle. m_SeqEnd is released only after it
        // returns, which also happens after error paths that change scene.
        yield return StartCoroutine(Singleton<ComManager>.Instance.SequenceCoroutine_Common());

        m_SeqEnd = true;

        // If level data is waiting in m_LevelDataMasterTmp, it is saved with whatever
        // m_LevelMasterStatic value the last GetLevelDataMaster call left, then cleared so it
        // cannot be saved twice. Unlike _getLevelDataMaster, no hash is recorded here.
        if (m_LevelDataMasterTmp != null)
        {
            float passed_time = UnityEngine.Time.time;
            SaveDataManager.SaveLevelDataMasterDB(m_LevelDataMasterTmp, m_LevelMasterStatic);
            passed_time = UnityEngine.Time.time - passed_time;

            yield return new WaitForSeconds(0.01f);

            m_LevelDataMasterTmp = null;
        }
    }

    private static void CreateRequest_GetLevelDataMasterAll()
    {
        // Asks only for the first quest in ClientData.m_QuestMaster, with hash "0", three zero
        // party skill ids and helper id 0.
        m_DelayDialogText = GameText.Get("LD_LEVEL");

        CommunicationRTD.RequestGetLevelDataMaster request = new CommunicationRTD.RequestGetLevelDataMaster(RetryCount, m_Token);
        request.get_level_list = null;

        CommunicationRTD.RequestGetLevelDataMaster.HashList list = new CommunicationRTD.RequestGetLevelDataMaster.HashList();
        list.level_data_id = ClientData.m_QuestMaster[0].id.ToString();
        list.hash = "0";
        request.get_level_list = list;
        request.help_pid = 0;
        // A new uint[3] holds three zeros.
        request.pt_pid = new uint[3];
        request.session_id = m_SessionID;

        m_ReqJson = JsonMapper.ToJson(request);
    }

    //------------------------------------

    public void GetLevelDataMaster(int questID, bool saveStatic = false)
    {
        // The quest id and save mode go into static fields because the builder is a static,
        // parameterless delegate that reads them when it runs.
        m_QuestID = questID;
        m_LevelMasterStatic = saveStatic;

        // Not awaited, so this returns at once. The level data is saved later, when the coroutine
        // reaches its end.
        StartCoroutine(_getLevelDataMaster());
    }

    public IEnumerator _getLevelDataMaster()
    {
        while (!m_SeqEnd)
        {
            yield return new WaitForSeconds(0.01f);
        }

        m_SeqEnd = false;

        m_CreateRequestJsonFunc = new CreateRequestJsonFunc(CreateRequest_GetLevelDataMaster);

        // アドレスを設定
        SetAddress(PHP.ADRS_GET_LEVEL_DATA_MASTER);

        yield return StartCoroutine(Singleton<ComManager>.Instance.SequenceCoroutine_Common());

        m_SeqEnd = true;

        // Saves the data and also records its hash through SetLevelDataMasterHash before the
        // buffer is cleared.
        if (m_LevelDataMasterTmp != null)
        {
			SaveDataManager.SaveLevelDataMasterDB(m_LevelDataMasterTmp, m_LevelMasterStatic);
            SaveDataManager.SetLevelDataMasterHash(m_LevelDataMasterTmp);

            yield return new WaitForSeconds(0.01f);

            m_LevelDataMasterTmp = null;
        }
    }

    private static void CreateRequest_GetLevelDataMaster()
    {
        m_DelayDialogText = GameText.Get("LD_LEVEL");

        // Defaults are no party skills and helper id 0. They are replaced below when a
        // non-tutorial quest is selected.
        uint[] pt_pid = null;
        uint help_pid = 0;

        CommunicationRTD.RequestGetLevelDataMaster request = new CommunicationRTD.RequestGetLevelDataMaster(RetryCount, m_Token);
        request.response_use_json = GET_LEVEL_DATA_USE_JSON;
        request.get_level_list = null;

        CommunicationRTD.RequestGetLevelDataMaster.HashList list = new CommunicationRTD.RequestGetLevelDataMaster.HashList();
        list.level_data_id = m_QuestID.ToString();
        list.hash = "0";
        request.get_level_list = list;

        if(ClientData.m_SelectedQuest != null && 
           !ClientData.IsTutorialQuest())
        {
            // Uses pt_num minus one slots. Example: pt_num 4 gives 3 slots. If only slots 0 and 2
            // qualify, pt_pid becomes [id0, id2, 0], because matches are packed from the front and
            // unfilled entries stay 0.
            int num = ClientData.m_SelectedQuest.pt_num - 1;
            pt_pid = new uint[num];
            int index = 0;

            for(int loop=0;loop<num;++loop)
            {
                // Skips empty slots, non-player kinds and units without a party skill. index
                // advances only on a match.
                if(ClientData.m_UnitParty[loop] != null &&
                   ClientData.m_UnitParty[loop].kind == ClientData.UnitParty.E_KIND.PLAYER &&
                   ClientData.m_UnitParty[loop].unit.partySkill != null)
                {
                    pt_pid[index] = (uint)ClientData.m_UnitParty[loop].unit.partySkill.id;

                    ++index;
                }
            }

            // The helper id is the friend unit's party skill id, or 0 when that unit has no skill.
            // It stays 0 when there is no friend unit.
            MasterDataRTD.UnitData friend_unit = ClientData.GetFriendUnit();

            if(friend_unit != null)
            {
                help_pid = (uint)(friend_unit.partySkill == null ? 0 : friend_unit.partySkill.id);
            }
        }
        else
        {
            // With no selected quest, or in the tutorial, three zero ids are sent.
            pt_pid = new uint[3];
            help_pid = 0;
        }

        request.pt_pid = pt_pid;
        request.help_pid = help_pid;
        
        request.session_id = m_SessionID;

        m_ReqJson = JsonMapper.ToJson(request);
    }

    //------------------------------------

    public IEnumerator GetMasterDBHash()
    {
        while (!m_SeqEnd)
        {
            yield return new WaitForSeconds(0.01f);
        }

        m_SeqEnd = false;

        // アドレスを設定
        SetAddress(PHP.ADRS_GET_MASTER);
        // Must be set before the builder runs, since CreateRequest_GetMasterDBHash copies it into
        // compare_hash_only. Nothing here resets it afterwards.
        m_MasterHashOnly = true;

        m_CreateRequestJsonFunc = new CreateRequestJsonFunc(CreateRequest_GetMasterDBHash);
        yield return Singleton<ComManager>.Instance.StartCoroutine(Singleton<ComManager>.Instance.SequenceCoroutine_Common());

        m_SeqEnd = true;
    }

    private static void CreateRequest_GetMasterDBHash()
    {
        m_DelayDialogText = GameText.Get("LD_LEVEL");

        CommunicationRTD.RequestGetMaster request = new CommunicationRTD.RequestGetMaster(RetryCount, m_Token);
        request.compare_hash_only = m_MasterHashOnly;
        // Adds one entry per type in DownLoadMasterDB.m_masters, in the same order. Each entry
        // carries the enum value as its type and the hash stored locally for that type.
        request.get_data_list = new CommunicationRTD.RequestGetMaster.ClientMaster[DownLoadMasterDB.m_masters.Length];
        for(int i = 0; i < DownLoadMasterDB.m_masters.Length; i++)
        {
            request.get_data_list[i] = new CommunicationRTD.RequestGetMaster.ClientMaster();
            request.get_data_list[i].type = (int)DownLoadMasterDB.m_masters[i];
            request.get_data_list[i].hash = SaveDataManager.GetMasterHash(DownLoadMasterDB.m_masters[i]);
        }

        m_ReqJson = JsonMapper.ToJson(request);
    }


    //-----------------------------------
    // ユーザー作成
    //-----------------------------------
    IEnumerator ResponseCoroutine_CreateUser()
    {
        // Unlike the other requests, this builds and posts its own form, makes up to m_RetryLimit
        // attempts and sends no session cookie.
        SetDelayDialog(true);

        // try to request while to not errors.
        int count = 0;
        while (count < m_RetryLimit)
        {
            // リクエスト作成
            WWWForm form = new WWWForm();

            Dictionary<string, string> req = new Dictionary<string, string>();
            req.Add("ver", "6.0.2");                        // バージョン
            req.Add("retry", RetryCount.ToString());        // リトライ回数
            req.Add("token", m_Token);                      // 固定トークン
            req.Add("user_name", m_PlayerName);             // ユーザーネーム

            // A new GUID is made on every attempt and sent as uuid. It is kept in
            // SaveDataManager.m_UUID only on SUCCESS, so the stored id matches the one the server
            // registered.
            string key = System.Guid.NewGuid().ToString();
            req.Add("platform", "1");                                                   // プラットフォーム
            req.Add("uuid", key);                                                       // ユニークキー

            req.Add("model_name", SystemInfo.deviceModel);                                   // 機種名
            req.Add("sys_lang", Application.systemLanguage.ToString());                 // OS表示言語
            req.Add("std_timezone", TimeZone.CurrentTimeZone.StandardName);             // 本体設定時間
            req.Add("unit_no", m_FirstUnitNo.ToString());                               // 初期ユニット

            string reqJson = JsonMapper.ToJson(req);
            form.AddField("request", reqJson);

            // ヘッダ作成
            Hashtable headers = form.headers;
            headers["User-Agent"] = "RTD-Client-App";               // ユーザーエージェント
            headers["Accept-Encoding"] = "gzip, deflate";           // 圧縮受信

            // 送信
            WWW www = null;
            try
            {
                www = new WWW(m_Address, form.data, headers);
            }
            catch (Exception e) { }

            isTimeOut = false;
            float waitTime = Singleton<ResidentManager>.Instance.GetApiTimeOutTime();

			// Drops any old session before registering. SequenceCoroutine_Common treats a null
			// session as needing authorization, so the next request authorizes again.
			m_SessionID = null;

            yield return StartCoroutine(CheckTimeOut(www, waitTime));

            // A timeout shows the reconnect dialog. After a button press it counts as one used
            // attempt.
            if (isTimeOut)
            {
                Dialog dialog = Dialog.OpenNetError("ER_RETRY", "BTN_RECON");
                while (dialog.button == Dialog.BUTTON.NONE) { yield return new WaitForSeconds(0.01f); }
            }
            else
            {
                string retError = null;
                string retText = null;
                byte[] retByte = null;
                if (isTimeOut)
                {
                    retError = "time out";
                }
                else
                {
                    retError = www.error;
                    retText = www.text;
                    retByte = www.bytes;
                }
                if (retError == null)
                {
                    // The request asks for gzip, so a successful body is decompressed here and
                    // decoded as UTF-8 before parsing. Error responses reach ChangeReturnValue as
                    // plain text.
                    byte[] DecoBuffer = GZipArchiveCall.CallDecompress(retByte);
                    System.Console.WriteLine("********************" + " Decompression");
                    string DecoText = System.Text.Encoding.UTF8.GetString(DecoBuffer);
                    ChangeReturnValue(DecoText, retError);
                }
                else
                {
                    ChangeReturnValue(retText, retError);
                }
                // リトライはエラーフラグを見る
                if (m_LastError == CommunicationRTD.PROC_CODE.RETRY)
                {
                    // After RETRY, maintenance or service-close, the dialog waits for a button and
                    // the loop tries again with a new uuid. Codes not matched here also just use
                    // up an attempt.
                    Dialog dialog = Dialog.OpenNetError("ER_RETRY", "BTN_RECON");
                    while (dialog.button == Dialog.BUTTON.NONE) { yield return new WaitForSeconds(0.01f); }
                }
                else if (m_LastError == CommunicationRTD.PROC_CODE.SUCCESS)
                {
                    // ユーザーデータを登録したらUUIDを更新する
                    SaveDataManager.m_UUID = key;
                    break;
                }
                else if (m_LastError == CommunicationRTD.PROC_CODE.INVALID_VERSION)
                {
                    // アセットバンドル要求バージョンが古い（強制アップデート）
                    while (true)
                    {
                        // This never exits: every button press reopens the version dialog and the
                        // address from GetAppAddress, so the game cannot continue.
                        Dialog dialog = Dialog.OpenNetError("ER_VER_ANDROID", "BTN_OK");
                        while (dialog.button == Dialog.BUTTON.NONE) { yield return new WaitForSeconds(0.01f); }
                        Application.OpenURL(Singleton<ResidentManager>.Instance.GetAppAddress());
                    }
                }
                else if (m_LastError == CommunicationRTD.PROC_CODE.SERVER_MENTENANCE)
                {
                    // メンテナンス中
                    Dialog dialog = Dialog.OpenNetError("ER_SERVER", "BTN_RECON");
                    while (dialog.button == Dialog.BUTTON.NONE) { yield return new WaitForSeconds(0.01f); }
                }
                else if (m_LastError == CommunicationRTD.PROC_CODE.NG_NAME)
                {
                    // 入力失敗ダイアログ起動したので終了
                    break;
                }
                else if (m_LastError == CommunicationRTD.PROC_CODE.SERVICE_CLOSE)
                {
                    // サービス終了済み
                    Dialog dialog = Dialog.OpenServiceClose(true);
                    while (dialog.button == Dialog.BUTTON.NONE) { yield return new WaitForSeconds(0.01f); }
                }
            }

            count++;
        }

        // Reached both after success and after the attempts run out. m_SeqEnd is then set so that
        // waiting requests can go ahead.
        SetDelayDialog(false);

        m_SeqEnd = true;
    }

    public IEnumerator PostReviewPresent()
    {
        // 他の通信が実行中の場合は、終了するまでwait
        while (!m_SeqEnd)
        {
            yield return new WaitForSeconds(0.01f);
        }

        // 実行中
        m_SeqEnd = false;

        m_CreateRequestJsonFunc = new CreateRequestJsonFunc(CreateRequest_ReviewBonus);

        // アドレスを設定
        SetAddress(PHP.ADRS_POST_REVIEW_PRESENT);

        // リクエストを送信
        yield return StartCoroutine(SequenceCoroutine_Common());

        // 終了
        m_SeqEnd = true;
    }

    private static void CreateRequest_ReviewBonus()
    {
        m_DelayDialogText = GameText.Get("LD_UPDATE");

        // リクエスト作成
        Dictionary<string, string> req = new Dictionary<string, string>();
        req.Add("ver", "6.0.2");                        // バージョン
        req.Add("retry", RetryCount.ToString());        // リトライ回数
        req.Add("token", m_Token);                      // 固定トークン
        req.Add("client_ver", "1.7.0.0");               // 新バージョン

        m_ReqJson = JsonMapper.ToJson(req);
    }

    // 特殊クエスト報酬を受け取る
    public IEnumerator PostQuestChallengeReward(int challengeID)
    {
        // 他の通信が実行中の場合は、終了するまでwait
        while (!m_SeqEnd)
        {
            yield return new WaitForSeconds(0.01f);
        }

        // 実行中
        m_SeqEnd = false;

        // Kept in a static field so the static builder can read it.
        m_ChallengeID = challengeID;

        m_CreateRequestJsonFunc = new CreateRequestJsonFunc(CreateRequest_PostQuestChallengeReward);

        // アドレスを設定
        SetAddress(PHP.ADRS_POST_QUEST_CHALLENGE_REWARD);

        // リクエストを送信
        yield return StartCoroutine(SequenceCoroutine_Common());

        // 終了
        m_SeqEnd = true;
    }

    private static void CreateRequest_PostQuestChallengeReward()
    {
        m_DelayDialogText = GameText.Get("LD_PRESENT");

        CommunicationRTD.RequestPostQuestChallengeReward request = new CommunicationRTD.RequestPostQuestChallengeReward(RetryCount, m_Token);
        request.reward_id = m_ChallengeID.ToString();

        request.hashes = new Dictionary<string, string>();
        // Attaches the stored hashes for the MDB_HASHES_CHECK_DL_MAIN_MENU set to the reward
        // request.
        AddHashes(ref request.hashes, MDB_HASHES_CHECK_DL_MAIN_MENU, false);

        m_ReqJson = JsonMapper.ToJson(request);
    }
    //-------------------------------------------------------------
    // getの6桁の番号取得
    public IEnumerator MakePassword()
    {
        // 他の通信が実行中の場合は、終了するまでwait
        while (!m_SeqEnd)
        {
            yield return new WaitForSeconds(0.01f);
        }

        // 実行中
        m_SeqEnd = false;

        // アドレスを設定
        SetAddress(PHP.ADRS_MAKE_PASSWORD);

        m_CreateRequestJsonFunc = new CreateRequestJsonFunc(CreateRequest_MakePassword);

        // リクエストを送信(成功するまで永久ループ)
        yield return StartCoroutine(SequenceCoroutine_Common());

        m_SeqEnd = true;
    }

    private static void CreateRequest_MakePassword()
    {
        // Sends only the retry count and token.
        CommunicationRTD.RequestMakePassword request = new CommunicationRTD.RequestMakePassword(RetryCount, m_Token);

        m_ReqJson = JsonMapper.ToJson(request);
    }

    //----------------------------------------------
    //セーブデータの引越し
    public IEnumerator MoveSaveData(int user_id, string pass)
    {
        // 他の通信が実行中の場合は、終了するまでwait
        while (!m_SeqEnd)
        {
            yield return new WaitForSeconds(0.01f);
        }

        // 実行中
        m_SeqEnd = false;

        // Staged in static fields for CreateRequest_MoveSaveData.
        s_UserID = user_id;
        s_Pass = pass;
        
        // アドレスを設定
        SetAddress(PHP.ADRS_MOVE_SAVE_DATA);

        m_CreateRequestJsonFunc = new CreateRequestJsonFunc(CreateRequest_MoveSaveData);

        // リクエストを送信
        yield return Singleton<ComManager>.Instance.StartCoroutine(Singleton<ComManager>.Instance.SequenceCoroutine_Common());

        // 終了
        m_SeqEnd = true;

    }

    private static void CreateRequest_MoveSaveData()
    {
        CommunicationRTD.RequestMoveSaveData request = new CommunicationRTD.RequestMoveSaveData(RetryCount, m_Token);
        // An unchecked cast, so a negative user_id wraps around. For example, -1 becomes
        // 4294967295.
        request.move_user_id = (uint)s_UserID;
        request.password = s_Pass;

        m_ReqJson = JsonMapper.ToJson(request);
    }


    //------------------------------------
    
    //ユーザーネーム変更
    public IEnumerator ChangeUserName(string changeName)
    {
        // 他の通信が実行中の場合は、終了するまでwait
        while (!m_SeqEnd)
        {
            yield return new WaitForSeconds(0.01f);
        }

        // 実行中
        m_SeqEnd = false;

        // Staged for the static builder, which sends it unchanged as user_name.
        m_ChangeUserName = changeName;

        m_CreateRequestJsonFunc = new CreateRequestJsonFunc(CreateRequest_ChangeUserName);

        // アドレスを設定
        SetAddress(PHP.ADRS_CHANGE_USER_NAME);

        // リクエストを送信
        yield return StartCoroutine(SequenceCoroutine_Common());

        // 終了
        m_SeqEnd = true;
    }

    private static void CreateRequest_ChangeUserName()
    {
        m_DelayDialogText = GameText.Get("LD_PRESENT");

        // リクエスト作成
        Dictionary<string, string> req = new Dictionary<string, string>();
        req.Add("ver", "6.0.2");                        // ver
        req.Add("retry", RetryCount.ToString());        // リトライ回数
        req.Add("token", m_Token);                      // 固定トークン
        req.Add("user_name", m_ChangeUserName);

        m_ReqJson = JsonMapper.ToJson(req);
    }

    //----------------------------------------------
    // フラグ更新
    public IEnumerator SaveQuestNewFlagsAll()
    {
        // 他の通信が実行中の場合は、終了するまでwait
        while (!m_SeqEnd)
        {
            yield return new WaitForSeconds(0.01f);
        }

        // 実行中
        m_SeqEnd = false;

        m_CreateRequestJsonFunc = new CreateRequestJsonFunc(CreateRequest_SaveQuestNewFlagsAll);

        // アドレスを設定
        SetAddress(PHP.ADRS_SAVE_QUEST_NEW_FLAGS);

        // リクエストを送信(成功するまで永久ループ)
        yield return StartCoroutine(SequenceCoroutine_Common());

        // 終了
        m_SeqEnd = true;
    }

    private static void CreateRequest_SaveQuestNewFlagsAll()
    {
        m_DelayDialogText = GameText.Get("LD_CHECK");

        CommunicationRTD.RequestSaveQuestNewFlags request = new CommunicationRTD.RequestSaveQuestNewFlags(RetryCount, m_Token);
        // Makes one flag entry per quest master row, in the same order, with quest_id set to the
        // row id.
        request.flags = new CommunicationRTD.RequestSaveQuestNewFlags.QuestNewFlagsInfo[ClientData.GetQuestMaster().Length];

        MasterDataRTD.QuestMaster[] qm = ClientData.GetQuestMaster();
        for (int i = 0; i < ClientData.GetQuestMaster().Length; i++)
        {
            request.flags[i].quest_id = qm[i].id;

            // flag is 1 when the bit at the quest's flag_no is set in
            // SaveDataManager.m_QuestNewFlag, and 0 otherwise.
            if (SaveDataManager.m_QuestNewFlag.GetBit(qm[i].flag_no))
            {
                request.flags[i].flag = 1;
            }
            else
            {
                request.flags[i].flag = 0;
            }
        }

        m_ReqJson = JsonMapper.ToJson(request);
    }

    //-------------------------------------------------------------
    // ユーザー認証
    IEnumerator ResponseCoroutine_Authorize( float waitTime )
    {
        // Points m_Address at the SSL auth endpoint. This is why SequenceCoroutine_Common sets its
        // own endpoint again before every send.
        SetAddressSSL(PHP.ADRS_AUTH_USER);

        // リクエスト作成
        WWWForm form = new WWWForm();
        Dictionary<string, string> req = new Dictionary<string, string>();
        req.Add("ver", "6.0.2");                        // バージョン
        req.Add("retry", RetryCount.ToString());        // リトライ回数
        // Uses m_AuthToken, a GUID made once per SequenceCoroutine_Common run, instead of m_Token.
        req.Add("token", m_AuthToken);                      // 固定トークン

        string post_uuid = SaveDataManager.m_UUID;
        req.Add("uuid", post_uuid);                       // ユニークID
        // dev_token and notification_id are sent only when they are non-null. Otherwise the keys
        // are left out.
        if (PushNotificationManager.m_devToken != null)
        {
            req.Add("dev_token", PushNotificationManager.m_devToken);   // デバイストークン
        }
        string notificationId = PushNotificationManager.GetNotificationId();
        if( notificationId != null )
        {
            req.Add( "notification_id", notificationId );
        }

        string plathome_id = "0";
        plathome_id = "1";
        // Platform is always sent as "1".
        req.Add("platform", plathome_id);            // プラットフォーム
        string reqJson = JsonMapper.ToJson(req);
        form.AddField("request", reqJson);

        // ヘッダ作成
        Hashtable headers = form.headers;
        headers["User-Agent"] = "RTD-Client-App";               // ユーザーエージェント
        headers["Accept-Encoding"] = "gzip, deflate";           // 圧縮受信

        // 送信
        WWW www = null;
        try
        {
            www = new WWW(m_Address, form.data, headers);
        }
        catch (Exception e) { }

        isTimeOut = false;
        yield return StartCoroutine(CheckTimeOut(www, waitTime));

        string retError = null;
        string retText = null;
        byte[] retByte = null;
        if (isTimeOut)
        {
            retError = "time out";
        }
        else
        {
            retError = www.error;
            retText = www.text;
            retByte = www.bytes;

            // Takes the session id from the reply, except on timeout. It is later sent as the
            // RTDSESSID cookie.
            SetSessionID(www);
        }
        if (retError == null)
        {
            byte[] DecoBuffer = GZipArchiveCall.CallDecompress(retByte);
            System.Console.WriteLine("********************" + " Decompression");
            string DecoText = System.Text.Encoding.UTF8.GetString(DecoBuffer);
            ChangeReturnValue(DecoText, retError);
        }
        else
        {
            ChangeReturnValue(retText, retError);
        }

        if (m_LastError == CommunicationRTD.PROC_CODE.SUCCESS)
        {
            // On success, player data is copied and stamped with the current local time.
            ClientData.CopyComPlayerData(System.DateTime.Now, m_Response.result);
        }

        if (Singleton<ResidentManager>.Instance != null)
        {
            // The countdown timer is set even when authorization failed, using whatever
            // m_ComPlayerData is held at that moment.
            Singleton<ResidentManager>.Instance.SetCountDownTimer(ClientData.m_ComPlayerData.remaining_sec);
        }
    }

    IEnumerator SequenceCoroutine_Common()
    {
        // Saves the request's endpoint before any authorization, because the auth step changes
        // m_Address. SetAddress(php) below restores it before each send.
        PHP php = m_LastPHP;
        float waitTime = Singleton<ResidentManager>.Instance.GetApiTimeOutTime();
        bool err = false;
        TimeSpan delta = ClientData.GetNowTime() - m_LastAuthorizeTime;

        // Forces authorization first when there is no session, or when more than 1800 seconds have
        // passed since m_LastAuthorizeTime. Example: a delta of 1860 s exceeds 1800, so err is
        // true.
        if (m_SessionID == null || TimeSpan.FromSeconds(1800) < delta)
        {
            err = true;
        }
        // Save current value of m_RetryLimit
		int RetryLimit = m_RetryLimit;

        // The token and auth token are made once per sequence and shared by every retry.
        CreateAPIToken();
        m_AuthToken = System.Guid.NewGuid().ToString();

        // Each pass of this loop is a batch of up to RetryLimit attempts. After a retryable
        // failure a dialog waits for the user, then a new batch starts with RetryCount reset to 0.
        while (true)
        {
            SetDelayDialog(true);

            RetryCount = 0;

            // RetryCount is a field that the builders read, so each attempt's JSON reports which
            // try it is.
            for (RetryCount = 0; RetryCount < RetryLimit; RetryCount++)
            {
                if (err)
                {
                    m_DelayDialogText = GameText.Get("LD_CHECK");
                    yield return StartCoroutine(ResponseCoroutine_Authorize(waitTime));

                    // A failed authorization uses up an attempt and leaves err set, so the next
                    // attempt authorizes again. If every attempt fails, the auth's m_LastError
                    // picks the dialog below.
                    if (m_LastError != CommunicationRTD.PROC_CODE.SUCCESS)
                    {
                        continue;
                    }

                    err = false;

                    // バックアップデータ移行制限チェック
                    if (Util.CHK_BIT(ClientData.m_ComPlayerData.system_flag, 1))
                    {
                        // When Util.CHK_BIT reports bit 1 of system_flag, this code is set. No
                        // branch below matches it, so after the wipe and title change the
                        // coroutine ends.
                        m_LastError = CommunicationRTD.PROC_CODE.MOVE_DATA_FAILD;

                        Dialog dialog = Dialog.Open1B("ETC_MOVE_DATA_ALREADY", "BTN_OK", true);

						// Waits only if the dialog is not already closed.
						if (dialog.dmode != Dialog.DIALOG_MODE.CLOSED)
                        {
							while (dialog.dmode != Dialog.DIALOG_MODE.CLOSED)
							{
								yield return new WaitForSeconds(0.01f);
							}                     
						}

						// Clears migrated save data, asset bundles and the save file. Then it
						// closes dialogs, waits for the fade-out and resets player data before
						// loading the title scene.
						ClearOnMigrateSaveData();

                        if (Singleton<GameManager>.Instance != null)
                        {
                            Singleton<GameManager>.Instance.ClearAssetBundleData();
                        }
                        Singleton<AndroidDeviceInfo>.Instance.DeleteSaveFile();
                        Singleton<ResidentManager>.Instance.ClosedDialog_All();
                        Singleton<ResidentManager>.Instance.FadeOut(1.0f, false);
                        while (!Singleton<ResidentManager>.Instance.isEffectEnd)
                        {
                            yield return new WaitForSeconds(0.01f);
                        }
						ClientData.m_ComPlayerDataTime = DateTime.MinValue;
						ClientData.m_ComPlayerData = new CommunicationRTD.ComPlayerData();
                        SceneManager.ChangeScene(GlobalDefines.SCENE_INDEX.TITLE, false);
                        // Leaves only the attempt loop. The outer loop then exits through its
                        // final else.
                        break;
                    }
                }
                // Sets the request's endpoint again, since authorization may have replaced
                // m_Address.
                SetAddress(php);

                if(m_CreateRequestJsonFunc != null)
                {
                    // Runs after authorization on every attempt, so m_ReqJson carries the current
                    // RetryCount and token values.
                    m_CreateRequestJsonFunc.Invoke();
                }

                yield return StartCoroutine(ResponseCoroutine_Common(waitTime));

                // TIMEOUT_RETRY and DB_DEADLOCK retry on the same session, while RETRY forces
                // authorization first. Any other code, success included, ends the attempts.
                if (m_LastError == CommunicationRTD.PROC_CODE.TIMEOUT_RETRY)
                {
                    err = false;
                    continue;
                }
                else if (m_LastError == CommunicationRTD.PROC_CODE.RETRY)
                {
                    err = true;
                    continue;
                }
                else if (m_LastError == CommunicationRTD.PROC_CODE.DB_DEADLOCK)
                {
                    err = false;
                    continue;
                }
                else
                {
                    break;
                }
            }
            SetDelayDialog(false);

            // RESTART ends the sequence at once, with no dialog.
            if (m_LastError == CommunicationRTD.PROC_CODE.RESTART)
            {
                // セッション切れなどが発生しているので、無条件で再起動しなければならない
                yield break;
            }
            else if (m_LastError == CommunicationRTD.PROC_CODE.ERROR)
            {
                // ERROR is final. It shows m_DisplayErrorCode, clears stored receipt data if the
                // request was the Google Play purchase endpoint, clears asset-bundle data and
                // returns to the title.
                Dialog dialog = Dialog.OpenNetErrorDirect(string.Format(GameText.Get("DLG_ERR_CANCEL"), m_DisplayErrorCode), "BTN_TOP");
                while (dialog.button == Dialog.BUTTON.NONE) { yield return new WaitForSeconds(0.01f); }
                dialog.Close();

                // GPストアの処理中だった場合結果をクリア
                if (m_LastPHP == ComManager.PHP.ADRS_GOOGLE_PLAY_BILL_POINT)
                {
                    StoreManager.ClearReceiptData();
                }
                // AssetBundleの結果をクリアした後にタイトルに戻す
                if (Singleton<GameManager>.Instance != null)
                {
                    Singleton<GameManager>.Instance.ClearAssetBundleData();
                }

                SceneManager.ChangeScene(GlobalDefines.SCENE_INDEX.TITLE, false);
                yield break;
            }
            else if (m_LastError == CommunicationRTD.PROC_CODE.RETRY)
            {
                // RETRY, DB_DEADLOCK and TIMEOUT_RETRY only get here once a batch has run out.
                // After the reconnect button, the outer loop starts a new batch.
                Dialog dialog = Dialog.OpenNetError("ER_RETRY", "BTN_RECON");
                while (dialog.button == Dialog.BUTTON.NONE) { yield return new WaitForSeconds(0.01f); }
            }
            else if (m_LastError == CommunicationRTD.PROC_CODE.DB_DEADLOCK)
            {
                Dialog dialog = Dialog.OpenNetError("ER_RETRY", "BTN_RECON");
                while (dialog.button == Dialog.BUTTON.NONE) { yield return new WaitForSeconds(0.01f); }
            }
            else if (m_LastError == CommunicationRTD.PROC_CODE.TIMEOUT_RETRY)
            {
                Dialog dialog = Dialog.OpenNetError("ER_RETRY", "BTN_RECON");   // "retry"
                while (dialog.button == Dialog.BUTTON.NONE) { yield return new WaitForSeconds(0.01f); }
            }
            else if (m_LastError == CommunicationRTD.PROC_CODE.INVALID_VERSION)
            {
                // アセットバンドル要求バージョンが古い（強制アップデート）
                while (true)
                {
                    // This never exits. Each button press reopens the dialog and the GetAppAddress
                    // page.
                    Dialog dialog = Dialog.OpenNetError("ER_VER_ANDROID", "BTN_OK");
                    while (dialog.button == Dialog.BUTTON.NONE) { yield return new WaitForSeconds(0.01f); }
                 Application.OpenURL(Singleton<ResidentManager>.Instance.GetAppAddress());
                }
            }
            else if (m_LastError == CommunicationRTD.PROC_CODE.SERVER_MENTENANCE)
            {
                // メンテナンス中
                Dialog dialog = Dialog.OpenNetError("ER_SERVER", "BTN_RECON");
                // Maintenance leads to another batch after the button press, with err unchanged.
                while (dialog.button == Dialog.BUTTON.NONE) { yield return new WaitForSeconds(0.01f); }
            }
            else if (m_LastError == CommunicationRTD.PROC_CODE.INVAILD_USR)
            {
                // BAN!!!!
                Dialog dialog = Dialog.OpenNetError("ER_NG_USER", "BTN_RECON");
                // The banned-user dialog also leads to another batch after the button press.
                while (dialog.button == Dialog.BUTTON.NONE) { yield return new WaitForSeconds(0.01f); }
            }
            else
            {
                // Any other code, SUCCESS included, ends the sequence. Callers then read
                // m_LastError and the stored results.
                break;
            }
        }
    }

    //-------------------------------------------------------------
    // 共通レスポンス処理
    IEnumerator ResponseCoroutine_Common( float waitTime )
    {
        WWWForm form = new WWWForm();
        // The built JSON always travels in a single "request" form field.
        form.AddField("request", m_ReqJson);

        // ヘッダ作成
        Hashtable headers = form.headers;
        // The session cookie ties the request to the session opened by the last authorization.
        headers["Cookie"] = "RTDSESSID=" + m_SessionID;
        headers["User-Agent"] = "RTD-Client-App";               // ユーザーエージェント
        headers["Accept-Encoding"] = "gzip, deflate";           // 圧縮受信

        WWW www = new WWW(m_Address, form.data, headers);

        // 受信

        isTimeOut = false;
        // isTimeOut is cleared before CheckTimeOut and read afterwards to tell a timeout from a
        // reply.
        yield return StartCoroutine(CheckTimeOut(www, waitTime));

        string retError = null;
        string retText = null;
        byte[] retByte = null;
        if (isTimeOut)
        {
            retError = "time out";
        }
        else
        {
            retError = www.error;
            retText = www.text;
            retByte = www.bytes;

            SetSessionID(www);
        }

        // A timeout maps to TIMEOUT_RETRY. retError is "time out" on this path, so the display
        // code is always set to CLIENT_ERROR.
        if (isTimeOut)
        {
            m_LastError = CommunicationRTD.PROC_CODE.TIMEOUT_RETRY;

            if (retError != null)
            {
                m_DisplayErrorCode = "" + CommunicationRTD.COM_RESULT.CLIENT_ERROR.ToString();
            }

            yield break;
        }

        bool isJson = true;

        // The MessagePack path is chosen only when the Content-Type header exactly equals
        // CONTENT_TYPE_MSGPACK. A missing or different type is treated as JSON.
        if (www != null && www.responseHeaders.ContainsKey(CONTENT_TYPE_KEY) && string.Compare(www.responseHeaders[CONTENT_TYPE_KEY], CONTENT_TYPE_MSGPACK) == 0)
        {
            isJson = false;
        }
        else
        {
            // 来るもの拒まずで設定値はあってる
            isJson = true;
        }

        // A successful body is decompressed first. JSON is decoded as UTF-8 text, while
        // MessagePack goes to ChangeReturnValue as bytes.
        if (retError == null)
        {
            if (isJson)
            {
                byte[] DecoBuffer = GZipArchiveCall.CallDecompress(retByte);
                String DecoText = Encoding.UTF8.GetString(DecoBuffer);
                ChangeReturnValue(DecoText, retError);
            }
            else
            {
                byte[] decompressedMPack = GZipArchiveCall.CallDecompress(retByte);
                ChangeReturnValue(decompressedMPack, retError);
            }
        }
        else
        {
            // On an HTTP error the body is passed on without decompression, as text or as bytes
            // depending on the content type.
            if (isJson)
            {
            ChangeReturnValue(retText, retError);
            }
            else
            {
                ChangeReturnValue(retByte, retError);
            }
        }
    }
}
