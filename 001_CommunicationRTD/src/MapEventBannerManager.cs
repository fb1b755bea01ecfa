/*
 * Loads banner images for a list of banners, reading them from a local cache directory when
 * present and downloading missing ones through LoadTextureManager. RequestLoadBanner turns each
 * banner path into a full URL and looks up a cached file by the URL's file name without extension.
 * Decoded textures go to the caller's callback, at once for cached files and later through
 * DownloadedCall for downloads. Downloaded bytes are saved to the cache before decoding. After
 * each request, cached files not named in the current banner list are deleted and m_LocalFileList
 * is reloaded from disk.
 */
using UnityEngine;
using System;
using System.IO;
using System.Collections.Generic;

/// <summary>
/// マップイベントの結果文言のURLを管理するクラス
/// </summary>
public class MapEventBannerManager : Singleton<MapEventBannerManager>
{ 
    /// <summary>
    /// バナー読み込み完成後のコールバック関数
    /// </summary>
    public delegate void GachaBannerLoaded(int id, Texture2D loadedTex);


    /// <summary> DLCサーバ配信ディレクトリ </summary>
    private static readonly string BANNER_SERVER_DIRECTORY = "BANNER/";
    /// <summary> ローカル鯖配信ディレクトリ </summary>
    private static readonly string BANNER_LOCAL_DIRECTORY = "mapevent_banner/";

    // DLCサーバにあるファイルへのフルパス
    private string m_DLC_Path;
    // clientに保存してあるファイルへのフルパス
    private string m_LocalFilePath;
    // 読み込みが終わった時の通知コールバックデリゲート
    private GachaBannerLoaded m_CallBack;
    // ローカル保存済みのファイルリスト
    private List<string> m_LocalFileList;


    //-----------------------------------------------------------------------------
    // <summary>
    // awake.
    // シングルトン保持の為の処理
    // </summary>
    //-----------------------------------------------------------------------------
    protected override void Awake()
    {
        base.Awake();
        // Relative banner paths are appended to m_DLC_Path, and cache file names to
        // m_LocalFilePath.
        this.m_DLC_Path = AssetBundleDefine.GetDLC_URL() + BANNER_SERVER_DIRECTORY;
        this.m_LocalFilePath = Util.GetCachePath() + BANNER_LOCAL_DIRECTORY;
    }


    //-----------------------------------------------------------------------------
    // <summary>
    // Release.
    // バナー読み込みを止めてインスタンス破棄予定
    // </summary>
    //-----------------------------------------------------------------------------
    public void Release() {
        // Stops every queued and running request in LoadTextureManager, not only banner downloads.
        this.StopDownload();
    }


    //-----------------------------------------------------------------------------
    // <summary>
    // バナー画像読み込みのリクエスト発行
    // </summary>
    // <param name="bannerList">ガチャ開催中ガチャリスト</param>
    // <param name="waitTime">接続開始からタイムアウトまでの許容時間（秒）</param>
    // <param name="callBack">通知コールバック関数</param>
    //-----------------------------------------------------------------------------
    public void RequestLoadBanner(MasterDataRTD.GachaBanner[] bannerList, float waitTime, GachaBannerLoaded callBack)
    {
        string bannerURL = string.Empty;
        List<string> serverFileList = new List<string>(5);
        // A null list does nothing: no callback is stored and no cached file is deleted.
        if (bannerList != null)
        {
            // ローカルの保存ファイルリストを取得
            this.CheckBannerFiles();
            // Kept for DownloadedCall, which runs later; a second request before the first
            // finishes replaces the callback for both.
            this.m_CallBack = callBack;

            for ( int i = 0; i < bannerList.Length; i++ ) {
                bannerURL = bannerList[i].banner_texture;

                // Banners with an empty texture path are skipped and never added to
                // serverFileList, so they keep no cached file from deletion.
                if (!bannerURL.Equals(string.Empty)) {
                    // フルパスに変換
                    this.ConvertAbsoluteURL(ref bannerURL);
                    // 使用しているパスをリストに登録
                    serverFileList.Add(bannerURL);
                    //  ローカルに保存してあるかチェック
                    string localPath = this.GetLocalBannerFilePath(bannerURL);

                    // ローカル保存されていないのでダウンロード
                    if (null == localPath) {
                        // The gacha ID becomes the request ID that DownloadedCall passes back to
                        // m_CallBack; only bytes are requested so that they can be saved to the
                        // cache.
                        LoadTextureManager.Instance.DownloadRequest(
                            bannerList[i].gacha_id,         // 管理ID　ガチャID
                            bannerURL,                      // ダウンロードURL
                            false,                          // Texture2Dダウンロードを要求
                            true,                           // バイナリ形式でのダウンロードを要求
                            waitTime,                    // タイムアウト秒数
                            new LoadTextureManager.DownloadedCallback(this.DownloadedCall));     // ダウンロード通知コールバック   
                        // This banner's callback fires later, after its download has been saved.
                        continue;
                    }

                    // ローカルに保存ありので読み込み
                    byte[] texBinary = Util.LoadFromLocalCache(localPath);
                    // LoadImage replaces the size and format with those of the decoded image, so
                    // the 0x0 size is only a starting point; cached banners are reported at once,
                    // in list order, ahead of any downloaded one.
                    Texture2D loadTexture2D = new Texture2D(0, 0, TextureFormat.ATF_RGB_JPG, false, true);
                    // 成功した時だけ通知
                    if (loadTexture2D.LoadImage(texBinary))
                    {
                        m_CallBack(bannerList[i].gacha_id, loadTexture2D);
                    }
                }
            }

            // 古いバナー画像を削除する
            this.DeleteUnuseLocalFile(serverFileList);
        }       
    }



    //-----------------------------------------------------------------------------
    // <summary>
    // 現在実行中のリクエスト破棄
    // </summary>
    //-----------------------------------------------------------------------------
    public void StopDownload() {        
        LoadTextureManager.Instance.StopAllRequest();
    }


    //-----------------------------------------------------------------------------
    // <summary>
    // ファイルパスをフルパスに変換
    // </summary>
    // <param name="filePath">パス</param>
    //-----------------------------------------------------------------------------
    private void ConvertAbsoluteURL(ref string filePath)
    {
        // A null path is left unchanged.
        if (filePath == null)
        {
            return;
        }

        // Absolute URLs pass through unchanged; anything else is taken as relative to the banner
        // directory, so "abc.png" becomes m_DLC_Path + "abc.png".
        if (!Util.IsAbsoluteURL(filePath))
        {
            filePath = m_DLC_Path + filePath;
        }
    }

    //-----------------------------------------------------------------------------
    // <summary>
    // ローカルの保存ファイルリスト取得
    // </summary>
    //-----------------------------------------------------------------------------
    private void CheckBannerFiles()
    {
        // A single list is reused and rebuilt from disk on every call.
        if (this.m_LocalFileList == null)
        {
            this.m_LocalFileList = new List<string>();
        }

        this.m_LocalFileList.Clear();

        // 保存ファイルチェック
        DirectoryInfo dirInfo = null;

        // GetFiles throws DirectoryNotFoundException when the cache directory is missing; the
        // handler creates the directory and leaves the list empty, and other exceptions also leave
        // whatever was read so far.
        try
        {
            // 指定したパスを取得
            dirInfo = new DirectoryInfo(this.m_LocalFilePath);
            if (dirInfo != null)
            {
                // 指定したパス配下のファイルを取得
                FileInfo[] fileInfoList = dirInfo.GetFiles();

                // ファイルリスト取得
                foreach (FileInfo fileInfo in fileInfoList)
                {
                    // Names are stored with their extensions while lookups use names without them,
                    // so matches rely on cached files being saved without an extension, as
                    // DownloadedCall does.
                    this.m_LocalFileList.Add(fileInfo.Name);
                }
            }
        }
        catch (DirectoryNotFoundException)
        {
            // 保存フォルダがないので作成
            dirInfo.Create();
        }
        catch (System.Security.SecurityException)
        {
            //例外発生
        }
        catch (Exception)
        {
            //それ以外の例外発生
        }
    }

    //-----------------------------------------------------------------------------
    // <summary>
    // 保存ファイル内に指定ファイルがあった場合は保存してあるファイルパスを取得
    // </summary>
    //-----------------------------------------------------------------------------
    private string GetLocalBannerFilePath(string filePath)
    {
        //まだリストを取得してないので取得失敗している
        if (this.m_LocalFileList == null)
        {
            // Null means not cached, so the caller downloads the banner.
            return null;
        }


        // Example: ".../BANNER/ev01.png" is looked up as "ev01" and resolves to m_LocalFilePath +
        // "ev01".
        string fileName = Path.GetFileNameWithoutExtension( filePath );
        if (this.m_LocalFileList.Contains(fileName))
        {
            // 存在したのでローカルのパスを返す
            return m_LocalFilePath + fileName;
        }

        return null;
    }


    //-----------------------------------------------------------------------------
    // <summary>
    // 使用してないローカルのバナー画像を削除する
    // </summary>
    // <param name="useFilePaths">削除してはいけないファイルリスト</param>
    //-----------------------------------------------------------------------------
    private void DeleteUnuseLocalFile( List<string> useFilePaths) {
        // 保存してあるファイルがわからないので、チェックリストを取得する
        if (this.m_LocalFileList == null){
            // Loads the list only if it has never been read.
            this.CheckBannerFiles();
        }

        // 削除してはいけないファイルは削除ファイルリストから除く
        for (int i = 0; i < useFilePaths.Count; ++i) {
            // Entries are full URLs; reducing each one to a file name without extension matches
            // the cache names.
            if (false == useFilePaths[i].Equals(string.Empty)) {
                string fileName = Path.GetFileNameWithoutExtension(useFilePaths[i]);
                // Once the kept names are removed, the list holds exactly the files to delete, and
                // it is reloaded from disk after the deletion.
                if (this.m_LocalFileList.Contains(fileName)) {
                    // 存在したので削除リストから除く
                    m_LocalFileList.Remove(fileName);
                }
            }         
        }


        // 残ったファイルパスを削除する   
        for (int i = 0; i < this.m_LocalFileList.Count; ++i) {
            // 保存したファイルの削除
            Util.DeleteFromLocalCache(this.m_LocalFilePath + this.m_LocalFileList[i]);
        }
        
        // リストの再取得
        CheckBannerFiles();
    }

    //-----------------------------------------------------------------------------
    // <summary>
    // 保存したバナー全削除
    // </summary>
    //-----------------------------------------------------------------------------
    public void DeleteAllBannerFiles()
    {
        //ファイル取得
        this.CheckBannerFiles();

        string fileName;
        //内部ファイルのすべてを消去する
        foreach (string fileList in m_LocalFileList)
        {
            fileName = fileList;
            //保存したファイルの削除
            Util.DeleteFromLocalCache(this.m_LocalFilePath + fileName);
        }

        this.m_LocalFileList.Clear();
        // Null makes GetLocalBannerFilePath report every banner as uncached until CheckBannerFiles
        // runs again, which RequestLoadBanner does first.
        this.m_LocalFileList = null;
    }

    /// <summary>
    /// バナーダウンロード時通知コールバック関数
    /// </summary>
    /// <param name="id">管理番号(ガチャ番号)</param>
    /// <param name="loadURL">ダウンロードした URL</param>
    /// <param name="loadedTex">ダウンロードしたTex</param>
    /// <param name="loadedBin">ダウンロードしたBinary</param>
    private void DownloadedCall(int id, string loadURL, Texture2D loadedTex, byte[] loadedBin)
    {
        // 画像データが取れた
        if (loadedBin != null)
        {
            // 読み込んだURLから保存先のファイルパスを作成
            string fileName = Path.GetFileNameWithoutExtension( loadURL );
            // Saved under the file name without extension, matching the names that
            // GetLocalBannerFilePath looks up; a failed download arrives with null bytes and is
            // dropped without any callback.
            Util.SaveToLocalCache(m_LocalFilePath + fileName, loadedBin);

            // 読み込みが終わった時に通知する            
            Texture2D loadTexture2D = new Texture2D(0, 0, TextureFormat.ATF_RGB_JPG, false, true);
            // The bytes are decoded into a new texture because LoadTextureManager destroys its own
            // copy once this callback returns; no callback fires if decoding fails.
            if (loadTexture2D.LoadImage(loadedBin) && this.m_CallBack != null)
            {
                m_CallBack(id, loadTexture2D);
            }
        }
    }
}
