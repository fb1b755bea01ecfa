/*
 * Loads gacha banner textures, reusing files from a local cache directory that are keyed by base
 * file name and downloading the rest through LoadTextureManager. RequestLoadBanner refreshes the
 * cache listing, then for each banner with a texture name it either decodes the cached bytes and
 * calls the caller's callback at once, or requests a download whose id is the gacha id.
 * DownloadedCall later saves the bytes, decodes them and calls the same callback. After each
 * request, cached files that the current banner list does not name are deleted.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;

/// <summary>
/// ガチャのバナー画像を管理する
/// </summary>
public class GachaBannerManager : Singleton<GachaBannerManager>
{
	private static readonly string BANNER_SERVER_DIRECTORY = "BANNER/";           //バナー保存ディレクトリ：サーバー
	private static readonly string BANNER_LOCAL_DIRECTORY = "gacha_banner/";      //バナー保存ディレクトリ：ローカル
	private string m_DLC_Path;
	private string m_LocalFilePath;
	/// <summary>
	/// Holds the callback from the latest RequestLoadBanner, so pending downloads from an earlier
	/// request report to the newer callback.
	/// </summary>
	private GachaBannerLoaded m_CallBack;
	private List<string> m_LocalFileList;  // ローカルファイルリスト

	public delegate void GachaBannerLoaded(int id, Texture2D loadedTex);

	protected override void Awake()
	{
		base.Awake();

		// ダウンロード保存先ディレクトリを設定
		m_DLC_Path = AssetBundleDefine.GetDLC_URL() + BANNER_SERVER_DIRECTORY;
		m_LocalFilePath = Util.GetCachePath() + BANNER_LOCAL_DIRECTORY;
	}

	public void Release()
	{
		StopDownload();
	}

	public void RequestLoadBanner(MasterDataRTD.GachaBanner[] bannerList, float waitTime, GachaBannerLoaded callBack)
	{
		string filePath = string.Empty;
		List<string> useBannerPathList = new List<string>(5);
		if (bannerList != null)
		{
			CheckBannerFiles();  //保存ファイルリストを更新
			m_CallBack = callBack;
			for (int i = 0; i < bannerList.Length; i++)
			{
				filePath = bannerList[i].banner_texture;
				// Entries with an empty name are skipped and are not protected from the deletion
				// pass.
				if (filePath.Equals(string.Empty) == false)
				{
					//メモリー読み込み状況を保存するため使用バナーのパスを収集
					ConvertAbsoluteURL(ref filePath);
					useBannerPathList.Add(filePath);
					string localFilePath = GetLocalBannerFilePath(filePath);
					// A null result means no cached file, so the banner is downloaded.
					if (localFilePath == null)
					{
						Singleton<LoadTextureManager>.Instance.DownloadRequest(
							bannerList[i].gacha_id,
							filePath,
							false,
							true,
							waitTime,
							new LoadTextureManager.DownloadedCallback(DownloadedCall));
					}
					else
					{
						byte[] bytes = Util.LoadFromLocalCache(localFilePath);
						// The 0x0 texture is resized by LoadImage; if decoding fails, no callback
						// is made for this banner.
						Texture2D loadTax = new Texture2D(0, 0, TextureFormat.ARGB32, false, true);

						if (loadTax.LoadImage(bytes) == true)
						{
							// Cached banners report before this method returns, while downloaded
							// banners report later from DownloadedCall.
							m_CallBack(bannerList[i].gacha_id, loadTax);
						}
					}
				}
			}
			//使用バナー以外をすべて削除
			DeleteUnuseLocalFile(useBannerPathList);
		}
	}

	public void StopDownload()
	{
		Singleton<LoadTextureManager>.Instance.StopAllRequest();
	}

	private void ConvertAbsoluteURL(ref string filePath)
	{
		if (filePath == null)
		{
			return;
		}
		if (Util.IsAbsoluteURL(filePath) == false)
		{
			filePath = m_DLC_Path + filePath;
		}
	}
	
	
	private void CheckBannerFiles()
	{
		if (m_LocalFileList == null)
		{
			m_LocalFileList = new List<string>();
		}
		m_LocalFileList.Clear();

        DirectoryInfo info = null;
		try{
			info = new DirectoryInfo(m_LocalFilePath);
			if (info != null)
			{
				FileInfo[] files = info.GetFiles();
				foreach (FileInfo file in files)
				{
					m_LocalFileList.Add(file.Name);
				}
			}
		} catch (DirectoryNotFoundException) {
			// Creates the missing directory; other exceptions are swallowed and leave the list
			// empty or partial.
			info.Create();
		} catch (System.Security.SecurityException) {       // アクセスが許可されていません。このフォルダへの一時的な書き込み権を有効にする必要があります
        } catch (System.Exception) {
        }
	}
	
	// 渡されたファイルパスがローカルファイルにあるかを確認し，あるならローカルに保存されているファイルパスを返す
	// 無いならnullを返す
	private string GetLocalBannerFilePath(string filePath)
	{
		if (m_LocalFileList == null)
		{
            return null;
		}

		// Lookup is by base name, matching how DownloadedCall names saved files.
		string handleName = Path.GetFileNameWithoutExtension(filePath);
		if ( m_LocalFileList.Contains( handleName )){
			return m_LocalFilePath + handleName;
		}
		else
		{
			return null;
		}
	}

	/// <summary>
	/// Removes the names in use from the listing, deletes what remains and rescans; e.g. cache {a,
	/// b} with ".../a.png" in use deletes b.
	/// </summary>
	private void DeleteUnuseLocalFile(List<string> useFilePaths)
	{
		if (m_LocalFileList == null)
		{
			CheckBannerFiles();
		}
		//使われなくなったファイルをリストから削除
		for (int i = 0; i < useFilePaths.Count; i++)
		{
			if (useFilePaths[i].Equals(string.Empty) == false)
			{
				string handleName = Path.GetFileNameWithoutExtension(useFilePaths[i]);
				if (m_LocalFileList.Contains(handleName))
				{
					m_LocalFileList.Remove(handleName);
				} 
			}
		}
		//残ったリストに書いてあるファイルを削除
		for (int i = 0; i < m_LocalFileList.Count; i++)
		{
			Util.DeleteFromLocalCache(m_LocalFilePath + m_LocalFileList[i]);
		}
		
		//ダウンロードリストを更新
		CheckBannerFiles();
	}
	
	/// <summary>
	/// Rescans first so it works without an earlier request, and leaves the list null until the
	/// next scan.
	/// </summary>
	public void DeleteAllBannerFiles()
	{
		CheckBannerFiles();

		foreach (string fileName in m_LocalFileList)
		{
			Util.DeleteFromLocalCache(m_LocalFilePath + fileName);
		}
		m_LocalFileList.Clear();
		m_LocalFileList = null;
	}

	
	private void DownloadedCall(int id, string loadURL, Texture2D loadedTex, byte[] loadedBin)
	{
		// The bytes are saved under the URL's base name even when decoding fails.
		if (loadedBin != null)
		{
			//ローカルに保存
			string handleName = Path.GetFileNameWithoutExtension(loadURL);
			Util.SaveToLocalCache(m_LocalFilePath + handleName, loadedBin);
			
			//呼び出し元に渡す為にテクスチャーを作成
			Texture2D loadTax = new Texture2D(0, 0, TextureFormat.ARGB32, false, true);
			if (loadTax.LoadImage(loadedBin) == true && m_CallBack != null)
			{
				m_CallBack(id, loadTax);
			}
		}
	}
}
