/*
 * Drives the loading of a quest map: Start launches the InitMap coroutine, which loads audio,
 * player, icon, enemy, map and cut-in resources one after another, reads the level record, hands
 * itself to LevelCellManager.OnLoadLevel to build the grid, then textures the ground materials and
 * spawns background and sky. m_isInitialized stays false from Awake until the coroutine's last
 * line, so other code can poll it. The static cliff, under, sky and background references outlive
 * the instance and are read through the static getters and StartFadeMapEffect.
 */
using UnityEngine;
using System;
using System.Collections;

/// <summary>
/// レベルローダ
/// </summary>
public class LevelLoader : MonoBehaviour {
	// ----------------------------------------------------
	//	ローダーインスタンス
	// ----------------------------------------------------
	public static bool m_isInitialized;

	// ----------------------------------------------------
	//	メンバ
	// ----------------------------------------------------
	private static UnityEngine.Object m_Cliff_Original;
	private static UnityEngine.Object m_Under_Original;
	private static UnityEngine.Object m_ExtraSky_Original;

	// シーンで設定された値を使用する
	public bool UseSceneSettings;

	public int SceneGroundID;
	public int SceneBackgroundID;
	public int SceneSkyID;

	public Material[] LevelMaterials;

	// レベルデータ
	public MasterDataRTD.LevelDataMaster Record;

	// ステージデータ
	public int GroundID;
	public int BackgroundID;
	public int SkyID;

	// マップのサイズ
	public int LevelSizeX;
	public int LevelSizeY;

	// マップの開始位置
	public int StartIndexX;
	public int StartIndexY;

	// マップ背景
	private static GameObject m_SkyObj;
	private static GameObject m_BackGroundObj;
	/// <summary>
	/// Seconds passed to StartFadeOut on sky and background.
	/// </summary>
	private static float m_FadeTime = 3.0f;


	// ---------------------------------------
	//	ロード完了
	// ---------------------------------------
	private void Awake()
	{
		m_isInitialized = false;
	}

	// ---------------------------------------
	//	開始
	// ---------------------------------------
	void Start()
	{
		StartCoroutine(InitMap());
	}
	
	/// <summary>
	/// レベルセルを読み込む
	/// </summary>
	/// <returns>LevelCell[]の配列</returns>
	public LevelCell[] LoadLevelCell()
	{
		// Reads Record.map_data as two hex characters per cell, row by row, so the string must
		// hold at least 2 × LevelSizeX × LevelSizeY characters; with width 10, cell (3, 1) comes
		// from offset 2 × (3 + 10) = 26, and "1F" parses to 31. For any format other than 0 the
		// array keeps its size but every entry stays null.
		int size = LevelSizeX*LevelSizeY;
		LevelCell[] cellArray = new LevelCell[size];
		if(Record.format == 0){ //デフォルトマップ

			int tmp = 0;
			int index = 0;
			int arrayIndex = 0;
			string cellStr = "  ";
			for(int j=0; j<LevelSizeY; j++)
			{
				for(int i=0; i<LevelSizeX; i++)
				{
					// 16進数データを取得
					cellStr = Record.map_data.Substring(index, 2);
					index += 2;
					tmp = Convert.ToInt32(cellStr, 16);
					
					LevelCellData cellData = new LevelCellData(tmp);
					
					cellArray[arrayIndex] = new LevelCell();
					cellArray[arrayIndex].IndexX = i;
					cellArray[arrayIndex].IndexY = j;
					
					cellArray[arrayIndex].SetLevelCellData(cellData);
					
					arrayIndex ++;
				}
			}
		}
		return cellArray;
	}

	// ---------------------------------------
	//	終了
	// ---------------------------------------
	void OnDestroy()
	{
		// Removes the main texture InitMap set on each level material when the loader is
		// destroyed.
		foreach(Material mat in LevelMaterials)
		{
			mat.SetTexture("_MainTex", null);
		}
	}

	/// <summary>
	/// 初期化
	/// </summary>
	IEnumerator InitMap()
	{
		// オーディオアセットバンドル読み込み
		StartCoroutine(GameManager.Instance.LoadAudioAssetBundle());
		// Each stage starts a loading coroutine and polls its finish flag about every 16 ms, so
		// the stages run strictly in sequence.
		while(!GameManager.Instance.isFinishLoadBundle_Audio)
		{
			yield return new WaitForSeconds(0.016f);
		}

		// FC リソースを読み込んでFCSのシステムを用意
		if(ClientData.m_SelectedQuest.field_crash_id != 0){
			StartCoroutine(GameManager.Instance.FieldClashMasterSetUp());
			while(!ComManager.IsEnd()){
				yield return new WaitForSeconds(0.016f);
			}
			// エラー判別
			if(ComManager.m_LastError != RequestError.NoError){
				Debug.LogWarning(">Error : " + ComManager.GetReturnCode());
			} else {
				// RTD 連携
				MapGimmickManager.Instance.Init(0);
			}
		} else {
			MapGimmickManager.Instance.gameObject.SetActive(false);
		}

		// プレイヤー用アセットバンドル読み込み
		StartCoroutine(GameManager.Instance.LoadPlayerAssetBundle());
		while(!GameManager.Instance.isFinishLoadBundle_Player)
		{
			yield return new WaitForSeconds(0.016f);
		}
		IconAssetBundleManager.Instance.SetRequestUnitIconByParty();
		while(IconAssetBundleManager.Instance.IsLoading())
		{
			yield return new WaitForSeconds(0.016f);
		}

		// 敵用アセットバンドル読み込み
		StartCoroutine(GameManager.Instance.LoadEnemyAssetBundle());
		while(!GameManager.Instance.isFinishLoadBundle_Enemy)
		{
			yield return new WaitForSeconds(0.016f);
		}
		
		// ロードリソースセレクト
		string fileName = ClientData.LD_GetCurrentQuestID().ToString();
		// Quest map numbers are 1-based; a number outside the table falls back to entry 0.
		int mapNo = ClientData.m_SelectedQuest.map - 1;

		if(mapNo < 0 || mapNo >= LevelResources.GetMapTableCount())
		{
			mapNo = 0;
		}

		// Record must be set before OnLoadLevel further down, because LevelCellManager copies the
		// size and start assigned here and LoadLevelCell parses Record.map_data.
		Record = SaveDataManager.LoadLevelDataMasterDB(fileName);
		
		// 開始地点は統合されました。
		StartIndexX = Record.start_y;
		StartIndexY = Record.start_x;

		LevelSizeX = Record.width;
		LevelSizeY = Record.height;

		LevelResources.GetMapInfo(mapNo, ref GroundID, ref BackgroundID, ref SkyID);
		// マップ用アセットバンドル読み込み
		if(LevelResources.IsAssetBundle(mapNo + 1))
		{
			// アセットバンドル読み込み
			StartCoroutine(GameManager.Instance.LoadMapAssetBundle());
			while(!GameManager.Instance.isFinishLoadBundle_Map)
			{
				yield return new WaitForSeconds(0.016f);
			}
			
			AssetBundle ab = AssetBundleLoader.Instance.GetMapAssetBundle(mapNo + 1);
			LevelResources.SetAssetBundle(ab);
		}
		else
		{
			LevelResources.ClearAssetBundle();
		}

		// カットインの画像をロード
		Singleton<CutinAssetBundleManager>.Instance.SetRequestInQuest(CutinAssetBundleManager.UseType.QUEST);	// ゲーム中に画像が無い場合はスキップするように変更
		while(Singleton<CutinAssetBundleManager>.Instance.IsLoading()) yield return new WaitForSeconds(0.016f);
		
		Singleton<ResidentManager>.Instance.CreatePartyCutinTexure();	// パーティーカットインのテクスチャデータ生成

		CutinAssetBundleManager.UseType exclusion = CutinAssetBundleManager.UseType.QUEST | CutinAssetBundleManager.UseType.BATTLE;
		Singleton<CutinAssetBundleManager>.Instance.ReleaseAssetBundle_InverseUseType(exclusion);	// 不要なAssetBundleを開放

		// マップを動的に生成
		LevelCellManager.Instance.OnLoadLevel(this);

		// レベルのテスクチャ設定
		if(UseSceneSettings)
		{
			// Scene IDs bypass the map table: background and sky are not stored in
			// m_BackGroundObj/m_SkyObj, so StartFadeMapEffect does not fade them, and cliff and
			// under resources are not reloaded.
			foreach(Material mat in LevelMaterials)
			{
				mat.SetTexture("_MainTex", LevelResources.LoadGroundResouce(SceneGroundID));
			}

			GameObject obj = LevelResources.CreateBackground(SceneBackgroundID, Vector3.zero, Quaternion.identity);
			obj.transform.parent = this.transform;
			
			obj = LevelResources.CreateSky(SceneSkyID, Vector3.zero, Quaternion.identity);
			obj.transform.parent = this.transform;
		}
		else
		{
			Texture texture = null;
			GameObject tempObj = null;
			// A negative ID from the map table leaves that layer out.
			if(GroundID >= 0)
			{
				foreach(Material mat in LevelMaterials)
				{
					texture = LevelResources.LoadGroundResouce(GroundID);
					mat.SetTexture("_MainTex", texture);
				}
			}
			
			if(BackgroundID >= 0)
			{
				tempObj = LevelResources.CreateBackground(BackgroundID, Vector3.zero, Quaternion.identity);
				tempObj.transform.parent = this.transform;
				m_BackGroundObj = tempObj;
			}
			
			if(SkyID >= 0)
			{
				tempObj = LevelResources.CreateSky(SkyID, Vector3.zero, Quaternion.identity);
				tempObj.transform.parent = this.transform;
				m_SkyObj = tempObj;
			}
			
			// マップ装飾設定
			m_Cliff_Original = LevelResources.Load_CliffResource(mapNo);
			m_Under_Original = LevelResources.Load_UnderResource(mapNo);
		}

		// ボスカットインセットアップ
		if (Record != null)
		{
			// Record is passed by reference, so SetUpEvent can reassign the field.
			CutInDirector.Instance.SetUpEvent(ref Record);
		}

		// Set only after every stage above, so code waiting on this flag sees a fully built map.
		LevelLoader.m_isInitialized = true;
	}
	
	// クリフオブジェクト取得
	public static UnityEngine.Object GetCliffObject()
	{
		return m_Cliff_Original;
	}

	// アンダーオブジェクト取得
	public static UnityEngine.Object GetUnderObject()
	{
		return m_Under_Original;
	}

	// 追加スカイオブジェクト取得
	public static UnityEngine.Object GetExtraSkyObject()
	{
		return m_ExtraSky_Original;
	}

	/// <summary>
	/// Map専用。背景自然消滅処理
	/// </summary>
	public static void StartFadeMapEffect()
	{
		// Sky
		if(m_SkyObj != null){
			m_SkyObj.SendMessage("StartFadeOut", m_FadeTime);
		}

		// Background
		if(m_BackGroundObj != null){
			m_BackGroundObj.SendMessage("StartFadeOut", m_FadeTime);
		}
	}
}
