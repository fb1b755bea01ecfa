/*
 * Writes data files from the running scene. On the first Update it serializes a fixed table of
 * link addresses to a JSON text file. Then, for each pair of assigned TextAssets, it splits
 * comma-separated bundle names and versions into AssetBundleInfo entries and writes them as JSON.
 * Update relies on the output paths that Awake builds, and mode moves from 0 to 1 to 2 so the
 * writing happens once.
 */
using UnityEngine;
using System.IO;
using System.Text;
using LitJson;
using System.Collections.Generic;

public class CreateCommonText : MonoBehaviour {
	static string fileName;
	static string m_BasicBundleFileName;
	[SerializeField]
	TextAsset m_BasicBundleNameText;
	[SerializeField]
	TextAsset m_BasicBundleVerText;

	static string m_EnemyBundleFileName;
	[SerializeField]
	TextAsset m_EnemyBundleNameTxt;
	[SerializeField]
	TextAsset m_EnemyBundleVerTxt;

	AssetBundleDefine.AssetBundleInfo[] m_BasicBundleInfo;
	AssetBundleDefine.AssetBundleInfo[] m_EnemyBundleInfo;
	
	void Awake () {
		fileName = Application.dataPath + "/Resources/DataBase/com_text8.json";
		m_BasicBundleFileName = Application.dataPath + "/ResourcesOut/DataBase/BasicBundle.bytes";
		m_EnemyBundleFileName = Application.dataPath + "/ResourcesOut/DataBase/EnemyBundle.bytes";
	}
	
	static string AppPage	= "http://itunes.apple.com/WebObjects/MZStore.woa/wa/viewSoftware?id=YOUR_APP_ID&mt=8";
	static string ReviewPage	= "http://itunes.apple.com/WebObjects/MZStore.woa/wa/viewContentsUserReviews?id=YOUR_APP_ID&mt=8&type=Purple+Software";
	static string InfoPage	= "http://smartphone.example/rtd/app/webview/info/";
	static string HomePage	= "http://smartphone.example/rtd/support/";
	static string FamitsuPage	= "http://app.famitsu.com/?p=109682";
	static string PlayStoreAppURL	= "market://details?id=YOUR_PACKAGE_NAME";
	/// <summary>
	/// At 0 Update writes the files, at 1 it only advances, and at 2 no case matches, so later
	/// frames do nothing.
	/// </summary>
	int mode = 0;
	void Update () {
		switch( mode ){
		case 0:
			StreamWriter	writer = new StreamWriter(fileName);
			
			Dictionary<string,string>	dic = new Dictionary<string,string>();
			dic.Add("app",			AppPage);
			dic.Add("review",		ReviewPage);
			dic.Add("info",			InfoPage);
			dic.Add("home",			HomePage);
			dic.Add("Famitsu",			FamitsuPage);
			dic.Add("GooglePlayAppURL",			PlayStoreAppURL);
			
			string	jsonString = JsonMapper.ToJson( dic );
			writer.WriteLine( jsonString );
			writer.Close();
			if(m_BasicBundleNameText != null && m_BasicBundleVerText != null){
				string[] names = m_BasicBundleNameText.text.Split(',');
				string[] vers = m_BasicBundleVerText.text.Split(',');
				m_BasicBundleInfo = new AssetBundleDefine.AssetBundleInfo[names.Length];
				// Version i pairs with name i, so the version text needs at least as many pieces
				// as the loop reads. A non-numeric piece makes int.Parse throw, which leaves mode
				// at 0, so the next frame runs everything again.
				for(int i=0;i<m_BasicBundleInfo.Length-1;i++){
					
					m_BasicBundleInfo[i] = new AssetBundleDefine.AssetBundleInfo(int.Parse(vers[i]), names[i], 0);
				}
				// Overwrites the target file each run with UTF-8 text.
				writer = new StreamWriter(m_BasicBundleFileName, false, Encoding.UTF8);
				writer.WriteLine( LitJson.JsonMapper.ToJson(m_BasicBundleInfo) );
				writer.Close();
			}
			if(m_EnemyBundleNameTxt != null && m_EnemyBundleVerTxt != null){
				string[] names = m_EnemyBundleNameTxt.text.Split(',');
				string[] vers = m_EnemyBundleVerTxt.text.Split(',');
				m_EnemyBundleInfo = new AssetBundleDefine.AssetBundleInfo[names.Length];
				for(int i=0;i<m_EnemyBundleInfo.Length-1;i++){
					
					m_EnemyBundleInfo[i] = new AssetBundleDefine.AssetBundleInfo(int.Parse(vers[i]), names[i], 0);
				}
				writer = new StreamWriter(m_EnemyBundleFileName, false, Encoding.UTF8);
				writer.WriteLine( LitJson.JsonMapper.ToJson(m_EnemyBundleInfo) );
				writer.Close();
			}
			writer = null;
			mode = 1;
			break;
		case 1:
			mode = 2;
			break;
		}
	}
}
