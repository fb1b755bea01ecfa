/*
 * Queues image downloads and runs them one at a time in request order. DownloadRequest appends a
 * request. Update starts the first queued request as a coroutine only when no download is running,
 * which is tracked by the static m_DownloadTextureEnd flag and m_NowLoadingTextureData.
 * DownloadImage posts to the URL with a timeout and keeps the texture, the raw bytes or both as
 * requested. It passes them to the request's callback and frees them right after, while
 * StopAllRequest stops the running coroutine and empties the queue.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// LoadTextureManager
/// </summary>
 [System.Serializable]
public class LoadTextureManager : Singleton<LoadTextureManager>
{
    /// <summary>
    /// ダウンロード通知用デリゲート
    /// </summary>
    public delegate void DownloadedCallback(int id, string loadURL, Texture2D loadedTex, byte[] loadedBin);


    /// <summary>
    /// テクスチャ切り替え情報クラス
    /// </summary>
    public class LoadTextureData
    {
        /// <summary>
        /// Passed back to the callback unchanged; the queue does not check it for uniqueness.
        /// </summary>
        public int m_Id;                        // 管理ID
        public string m_ImageURL;               // 画像URL
        public bool m_ResTex;                   // Texture2Dでのダウンロードを要求しているか
        public bool m_ResBin;                   // バイナリでのダウンロードを要求しているか
        /// <summary>
        /// Handed to ComManager.Instance.CheckTimeOut as its limit.
        /// </summary>
        public float m_WaitTime;                // 接続開始からタイムアウトまでの許容時間（秒）
        public DownloadedCallback m_CallBack;   // ダウンロードした時の通知コールバック

        public void SetRequestData(int id, string imageURL, bool resTex, bool resBin, float waitTime, DownloadedCallback callBack) {
            this.m_Id = id;
            this.m_ImageURL = imageURL;
            this.m_ResTex = resTex;
            this.m_ResBin = resBin;
            this.m_WaitTime = waitTime;
            this.m_CallBack = callBack;
        }
    }

    /// <summary> ダウンロードが終わっているか </summary>
    public static bool m_DownloadTextureEnd = true;
    /// <summary>
    /// Set from the frame Update dequeues a request until DownloadImage finishes or StopAllRequest
    /// runs; Update starts nothing while it is set.
    /// </summary>
    public LoadTextureData m_NowLoadingTextureData;

    /// <summary> 最後にダウンロードしたテクスチャ </summary>
    public static Texture2D m_LastLoadTexture = null;

    /// <summary> 最後にダウンロードしたバイナリ </summary>
    public static byte[] m_LastLoadTexBinary = null;

    /// <summary> リクエストリスト </summary>
    public List<LoadTextureData> m_RequestTextureList = new List<LoadTextureData>(10);
    /// <summary> リクエストリストの数 </summary>
    public int RequestListNum { get; private set; }

    /// <summary> タイムアウトしたか </summary>
    private bool isTimeOut;


    /// <summary>
    /// awake.
    /// シングルトン保持の為の処理
    /// </summary>
    protected override void Awake()
    {
        // シングルトン継承
        base.Awake();

        // Starts with a zero count; the list itself comes from its field initializer.
        this.RequestListNum = 0;
        this.m_NowLoadingTextureData = null;
    }

    /// <summary>
    /// テクスチャダウンロードリクエスト発行
    /// </summary>
    /// <param name="id">管理ID</param>
    /// <param name="imageURL">画像URL</param>
    /// <param name="resTex">Texture2Dでのダウンロードを要求しているか</param>
    /// <param name="resBin">バイナリでのダウンロードを要求しているか</param>
    /// <param name="waitTime">接続開始からタイムアウトまでの許容時間（秒）</param>
    /// <param name="callBack">ダウンロードした時の通知コールバック</param>
    public void DownloadRequest(int id, string imageURL, bool resTex, bool resBin, float waitTime, DownloadedCallback callBack) {
        LoadTextureData loadData = new LoadTextureData();
        loadData.SetRequestData(id, imageURL, resTex, resBin, waitTime, callBack);
        // Requests run in the order added, and nothing removes duplicates, so the same URL queued
        // twice downloads twice.
        this.m_RequestTextureList.Add(loadData);
        // RequestListNum has to match the list length, because Update checks this count rather
        // than the list before reading index 0.
        this.RequestListNum++;
    }

    /// <summary>
    /// 画像ダウンロード
    /// </summary>
    /// <param name="requestData">画像ダウンロードに必要な情報</param>
    /// <returns>IEnumerator</returns>
    IEnumerator DownloadImage(LoadTextureData requestData)
    {
        //ダウンロードシナリオの終了を待つ
        while (!m_DownloadTextureEnd) {
            // Polls every 0.016 seconds while another download still holds the static flag.
            yield return new WaitForSeconds(0.016f);
        }

        //画像の開放
        UnloadLoadImage();

        // ダウンロード
        m_DownloadTextureEnd = false;

        //WWW画像読み込み
        WWWForm form = new WWWForm();
        // The form's headers receive the User-Agent below and are then passed to the WWW
        // constructor together with the form body.
        Hashtable headers = form.headers;

        // ヘッダー部に付加情報を付ける
        // 画像サーバのアクセスには必要らしいで、現ゲーム以外の用途になったらここを何とかせなあかん
        headers["User-Agent"] = "RTD-Client-App";

        // 現の鯖のAPACHEではPOSTで付加情報を送らないとエラーになるのだが
        // そういった場合の逃げ道として、空のパラメーターを送る事で誤魔化す。
        // ちなみに「form.AddField("a","1");」等で文字列を加えることも出来る。
        form.AddField("data", 0);

        // WWW生成.
        WWW www = new WWW(requestData.m_ImageURL, form.data, headers);

        // 読み込み完了までタイムオーバーになってから終了するまでループ
        yield return StartCoroutine(ComManager.Instance.CheckTimeOut(www, requestData.m_WaitTime));
        // A request that is still not done when CheckTimeOut returns counts as a timeout.
        this.isTimeOut = !www.isDone;

        // 取得出来てる場合は取得
        if (null != www && null == www.error && !this.isTimeOut) {
            // With m_ResTex false the texture is not kept, so the callback receives null for it.
            if (requestData.m_ResTex && www.texture != null) {
                m_LastLoadTexture = www.texture;
            }

            if (requestData.m_ResBin && www.bytes != null ) {
                m_LastLoadTexBinary = www.bytes;
            }
        }

        // WWWのゴミ掃除
        www.Dispose();
        www = null;

        // 読み込みが完了した事を通知
        if ( requestData.m_CallBack != null ) {
            // The texture and bytes are valid only during this call: UnloadLoadImage right after
            // destroys the texture and drops the byte reference, so a callback must copy or decode
            // what it needs. After an error or timeout both are null, because they were cleared
            // before the download.
            requestData.m_CallBack(requestData.m_Id, requestData.m_ImageURL, m_LastLoadTexture, m_LastLoadTexBinary);
        }

        UnloadLoadImage();

        // Clearing these lets Update start the next queued request on a later frame.
        m_DownloadTextureEnd = true;
        this.m_NowLoadingTextureData = null;
    }

    /// <summary>
    /// 画像の開放
    /// </summary>
    private void UnloadLoadImage()
    { 
        if( m_LastLoadTexture != null ){
            // Destroy is required because a Texture2D is not released just by dropping the
            // reference.
            UnityEngine.Object.Destroy(m_LastLoadTexture);
            m_LastLoadTexture = null;
        }
        //バイナリの開放
        if (m_LastLoadTexBinary != null)
        {
            m_LastLoadTexBinary = null;
        }
    }

    /// <summary>
    /// 現在実行中のリクエスト破棄 & ダウンロードリクエストクリア
    /// </summary>
    public void StopAllRequest() {
        // Stopping the coroutine mid-download skips its callback and its cleanup, which is why the
        // flags are reset here by hand; a texture already held stays until the next
        // UnloadLoadImage.
        this.StopAllCoroutines();
        this.RequestListNum = 0;
        this.m_RequestTextureList.Clear();
        m_DownloadTextureEnd = true;
        this.m_NowLoadingTextureData = null;
    }

    //-----------------------------------------------------------------------------
    // <summary>
    // update
    // </summary>
    //-----------------------------------------------------------------------------
    protected void Update()
    {
        // Starts at most one download per frame, and only when idle.
        if (m_DownloadTextureEnd && this.m_NowLoadingTextureData == null && this.RequestListNum > 0) {
            this.m_NowLoadingTextureData = this.m_RequestTextureList[0];
            // Remove takes the first matching element, which is index 0 here, giving first-in,
            // first-out order.
            this.m_RequestTextureList.Remove(this.m_NowLoadingTextureData);
            this.RequestListNum--;

            StartCoroutine(DownloadImage(this.m_NowLoadingTextureData));
        }
    }

}
