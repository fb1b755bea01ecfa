using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

/// <summary>
/// アセットバンドルのダウンロードと管理を行います
/// </summary>
public class AssetBundleLoader : Singleton<AssetBundleLoader>
{
	#region | define |
	/// <summary>
	/// ダウンロード管理表
	/// </summary>
	public enum E_LOAD_STEP
	{
		/// <summary>
		/// State before DownloadStart is first called; Update does nothing in this state.
		/// </summary>
		NONE,
		/// <summary>
		/// Tells Update to start the coroutine for the current m_nLoadAssetIndex on its next run.
		/// </summary>
		FILESET,
		/// <summary>
		/// Set by each load coroutine once it finds its ID missing from the target dictionary;
		/// Update only waits while this holds.
		/// </summary>
		LOADING,
		/// <summary>
		/// Set after a successful load, or at once when the ID was already loaded; Update then
		/// moves on to the next preload index.
		/// </summary>
		FINISH,
		/// <summary>
		/// Set when WWW reports an error; Update then checks m_SoundBundleList and chooses FINISH
		/// or another FILESET.
		/// </summary>
		ERROR,

		MAX
	};

	/// <summary>
	/// The integer values are used as dictionary keys and as m_aLoadAsset entries.
	/// AUDIO_CLIP_MANAGER is 0 and UNIT_1_10 is 1, so the unit values line up with
	/// GetAssetBundleID: flag 45 gives (44/10)+1 = 5, which is UNIT_41_50.
	/// </summary>
	public enum E_DLC_ID
	{
		AUDIO_CLIP_MANAGER,	//!< 音楽管理

		UNIT_1_10,	//!< ユニット、フレンドシーン
		UNIT_11_20,
		UNIT_21_30,
		UNIT_31_40,
		UNIT_41_50,
		UNIT_51_60,
		UNIT_61_70,
		UNIT_71_80,
		UNIT_81_90,
		UNIT_91_100,
		UNIT_101_110,
		UNIT_111_120,
		UNIT_121_130,
		UNIT_131_140,
		UNIT_141_150,
		UNIT_151_160,
		UNIT_161_170,
		UNIT_171_180,
		UNIT_181_190,
		UNIT_191_200,
		UNIT_201_210,
		UNIT_211_220,
		UNIT_221_230,
		UNIT_231_240,
		UNIT_241_250,
		UNIT_251_260,
		UNIT_261_270,
		UNIT_271_280,
		UNIT_281_290,
		UNIT_291_300,
		UNIT_301_310,
		UNIT_311_320,
		UNIT_321_330,
		UNIT_331_340,
		UNIT_341_350,
		UNIT_351_360,
		UNIT_361_370,
		UNIT_371_380,
		UNIT_381_390,
		UNIT_391_400,
		UNIT_401_410,
		UNIT_411_420,
		UNIT_421_430,
		UNIT_431_440,
		UNIT_441_450,
		UNIT_451_460,
		UNIT_461_470,
		UNIT_471_480,
		UNIT_481_490,
		UNIT_491_500,
		UNIT_500_510,
		UNIT_511_520,
		UNIT_521_530,
		UNIT_531_540,
		UNIT_541_550,
		UNIT_551_560,
		UNIT_561_570,
		UNIT_571_580,
		UNIT_581_590,
		UNIT_591_600,
		UNIT_601_610,
		UNIT_611_620,
		UNIT_621_630,

		MAX
	};
	#endregion

	#region | variable |
	/// <summary>
	/// Set in the inspector. Awake multiplies it by 86400 to get Caching.expirationDelay in
	/// seconds, so 30 days gives 2,592,000.
	/// </summary>
	[SerializeField]
	private int m_AssetLifeDay;							//!< 有効期間[ 日 ]

	/// <summary>
	/// Position in m_aLoadAsset during the preload. DownloadStart resets it to 0 and each FINISH
	/// step adds one, so it equals the array length once the preload has ended.
	/// </summary>
	private int		m_nLoadAssetIndex;					//!< JSON取得後、ダウンロードするアセットバンドルのインデックス
	/// <summary>
	/// Fraction of m_aLoadAsset completed, from 0 to 1, updated on each FINISH step. After the
	/// second of the five entries it is 2/5 = 0.4.
	/// </summary>
	public float	m_ProgressValue;					//!< ダウンロードプログレスバー

	/// <summary>
	/// Shared by all load coroutines and by Update, so whichever coroutine wrote last decides what
	/// singlePhase reports.
	/// </summary>
	private E_LOAD_STEP m_SinglePhase = E_LOAD_STEP.NONE;

	/// <summary>
	/// IDs preloaded in this order by Update. Each is fetched through LoadAssetBundle_Sound, so
	/// these bundles are stored in m_SoundBundleList and are read back with GetSoundAssetBundle.
	/// </summary>
	private readonly int[] m_aLoadAsset = { (int)E_DLC_ID.AUDIO_CLIP_MANAGER, 
											(int)E_DLC_ID.UNIT_1_10, 
											(int)E_DLC_ID.UNIT_41_50, 
											(int)E_DLC_ID.UNIT_51_60, 
											(int)E_DLC_ID.UNIT_61_70 };

	/// <summary>
	/// Keyed by the bundle ID that GetAssetBundleID returns. LoadAssetBundle_Single fills it, and
	/// GetAssetBundle and AssetBundleCheck read it.
	/// </summary>
	[SerializeField]
	private Dictionary<int, AssetBundle> m_BasicBundleList = null;		//キャラクター

	/// <summary>
	/// Filled by LoadAssetBundle_Sound, which covers both the Update preload and direct calls.
	/// </summary>
	private Dictionary<int, AssetBundle> m_SoundBundleList = null;		//サウンド試聴用
	/// <summary>
	/// Keyed by the 1-based map ID that LoadAssetBundle_Map and GetMapAssetBundle receive.
	/// </summary>
	private Dictionary<int, AssetBundle> m_MapBundleList = null;
	/// <summary>
	/// This and the next three dictionaries are filled only through LoadAssetBundle_Common, started
	/// by the matching StartDownloadAssetBundle_ method.
	/// </summary>
	public Dictionary<int, AssetBundle> m_UnitIconBundleList = null;			// ユニットアイコンアトラス
	public Dictionary<int, AssetBundle> m_AcceIconBundleList = null;			// アクセサリアイコンアトラス
	public Dictionary<int, AssetBundle> m_CutinBundleList = null;		// カットイン演出
	public Dictionary<int, AssetBundle> m_ComonDataBundleList = null;		// ダウンロードチュートリアル等の共通データ

	/// <summary>
	/// Starts true, becomes false in DownloadStart, and returns to true only after the last preload
	/// entry reaches FINISH.
	/// </summary>
	public bool		m_bLoadFinish = true;				//!< ダウンロード完了

	/// <summary>
	/// Names that IsLocalAsset matches exactly, with case counting.
	/// </summary>
	private static readonly string[] ms_LocalAssetNameList = {
		"ms00_tresure_unit_01",	//!< チュートリアル各キャラ
		"ms01_sla_lv1",			//!< チュートリアル各キャラ
		"ms01_squ_lv1",			//!< チュートリアル各キャラ
		"ms02_four_un_01",		//!< ラスボスシーン
		"ms02_dra_un_01",		//!< ラスボスシーン
		"Exp_ball_01",			//!< エフェクト
		"Exp_ball_03",			//!< エフェクト
	};
	#endregion

	#region | function |
	/// <summary>
	/// ローカルアセットか判定
	/// </summary>
	/// <param name="fileName">ファイル名</param>
	/// <returns>　true:ローカルアセット</returns>
	public static bool IsLocalAsset( string fileName )
	{
		// Linear scan using string.Equals. A null fileName throws NullReferenceException, because
		// Equals is called on it.
		bool is_Local = false;

		for( int str_idx = 0; str_idx < ms_LocalAssetNameList.Length; str_idx++ ) {
			if( fileName.Equals( ms_LocalAssetNameList[str_idx] ) ) {
				is_Local = true;
				break;
			}
		}

		return is_Local;
	}

	/// <summary>
	/// The dictionaries are created here and not at their declarations, so they are null until
	/// Awake has run. The numbers passed in are only starting capacities.
	/// </summary>
	protected override void Awake() {
		base.Awake();
		m_BasicBundleList    = new Dictionary<int, AssetBundle>(32);
		m_SoundBundleList    = new Dictionary<int, AssetBundle>(16);
		m_MapBundleList      = new Dictionary<int, AssetBundle>(32);
		m_UnitIconBundleList = new Dictionary<int, AssetBundle>(16);
		m_AcceIconBundleList = new Dictionary<int, AssetBundle>(16);
		m_CutinBundleList = new Dictionary<int, AssetBundle>(16);
		m_ComonDataBundleList = new Dictionary<int, AssetBundle>(16);

		// Keeps the loader, and the bundles it holds, alive across scene changes.
		DontDestroyOnLoad( gameObject );

		// AssetBundle ［ 有効期限 ］
		Caching.expirationDelay = m_AssetLifeDay * 24 * 3600;
	}

	/// <summary>
	/// 更新.
	/// </summary>
	void Update() {

		// シーンロード待ち
		if (!SceneManager.isLoaded) {
			// No preload step runs while a scene is loading, so a FILESET or FINISH state waits
			// here.
			return;
		}
		
		// AssetBundleダウンロードループ
		switch (m_SinglePhase) {
		// Moving to LOADING before starting the coroutine stops the next frame from starting a
		// second coroutine for the same index.
		case E_LOAD_STEP.FILESET:
			m_SinglePhase = E_LOAD_STEP.LOADING;
			StartCoroutine(LoadAssetBundle_Sound(m_aLoadAsset[m_nLoadAssetIndex]));
			break;

		// Waits until the running coroutine sets FINISH or ERROR.
		case E_LOAD_STEP.LOADING:
			break;

		case E_LOAD_STEP.FINISH:
			// When the last entry finishes, the index equals the array length, the loader disables
			// itself so Update stops, and DownloadStart re-enables it later.
			m_nLoadAssetIndex++;
			if (m_aLoadAsset.Length <= m_nLoadAssetIndex) {
				m_bLoadFinish = true;
				this.enabled = false;
			}
			else {
				m_SinglePhase = E_LOAD_STEP.FILESET;
			}
			// Worked example with five entries: after the final FINISH the index is 5, giving 5/5
			// = 1.0.
			m_ProgressValue = ((float)m_nLoadAssetIndex / (float)m_aLoadAsset.Length);
			break;

		case E_LOAD_STEP.ERROR:
			// ダウンロードしているはずのアセットが見つからなかった場合はもう一度ダウンロード要求するように
			if (m_SoundBundleList.ContainsKey(m_aLoadAsset[m_nLoadAssetIndex])) {
				m_SinglePhase = E_LOAD_STEP.FINISH;
			}
			else {
				m_SinglePhase = E_LOAD_STEP.FILESET;
			}
			break;
		}
	}


	/// <summary>
	/// アセットバンドルのキャッシュを削除
	/// </summary>
	public static void ClearBundle() {

		Caching.CleanCache();
	}

	/// <summary>
	/// キャラクターアセットをすべて解放
	/// </summary>
	public void AssetBundleAllDelete() {

		// プレイヤーユニットアセットバンドル
		this.UnloadAsset_PlayerUnit(true);

		// サウンドアセットバンドル
		foreach (KeyValuePair<int, AssetBundle> sound in m_SoundBundleList) {
			// Unload(true) also destroys objects already loaded from each sound bundle.
			sound.Value.Unload(true);
		}
		m_SoundBundleList.Clear();

		UnloadAssetMapAll();
		UnloadAssetBundleAllUnitIcon(true);
		UnloadAssetBundleAllAcceIcon(true);
		UnloadAssetBundleAllCommonData(true);
		// Cut-in bundles held by CutinAssetBundleManager are released as well as this loader's own
		// cut-in dictionary.
		Singleton<CutinAssetBundleManager>.Instance.ReleaseAllAssetBundle();
		Singleton<AssetBundleLoader>.Instance.UnloadAssetBundleAllCutin();

		// The disk cache is cleared only after every bundle dictionary has been unloaded and
		// emptied.
		Caching.CleanCache();
	}

	/// <summary>
	/// 指定したDLCのアセットバンドルを取得
	/// </summary>
	/// <param name="type">E_DLC_ID クラス型 </param>
	/// <returns>存在しなかった場合はnull</returns>
	public AssetBundle GetAssetBundle(AssetBundleLoader.E_DLC_ID type )
	{
		// Returns null for IDs that LoadAssetBundle_Single has not stored.
		if( m_BasicBundleList.ContainsKey( (int)type ) ) {
			return m_BasicBundleList[ (int)type ];
		} else {
			return null;
		}
	}

	/// <summary>
	/// 現在ダウンロードしているファイル数
	/// </summary>
	public int curLoadFileCount {
		// Counts completed preload entries, from 0 up to maxLoadFileCount.
		get { return m_nLoadAssetIndex; }
	}

    /// <summary>
    /// ダウンロードするファイル数
    /// </summary>
    public int maxLoadFileCount {
		get { return m_aLoadAsset.Length; }
	}

	/// <summary>
	/// Resets the preload to index 0, and Update starts the first entry once the scene is loaded.
	/// Calling this during a preload starts over from the first entry, and bundles already in the
	/// dictionary finish at once.
	/// </summary>
	public void DownloadStart() {
		m_SinglePhase = E_LOAD_STEP.FILESET;
		m_nLoadAssetIndex = 0;
		m_bLoadFinish = false;
		m_ProgressValue = 0.0f;
		if (!this.enabled) {
			this.enabled = true;
		}
	}

	// 個別アセットバンドル

	/// <summary>
	/// フラグNoからアセットバンドルIDを計算して返す
	/// </summary>
	/// <param name="flag_no">フラグNo</param>
	/// <returns>アセットバンドルID</returns>
	public static int GetAssetBundleID(int flag_no)
	{
		// Groups flag numbers in tens: 1–10 give 1, 11–20 give 2, and 25 gives (24/10)+1 = 3. Zero
		// and negative flags also give 1, because only flags above 10 are computed.
		int abid = 1;		// アセットバンドルIDは00001から始まる

		if( flag_no > 10 ) {
			abid = (flag_no - 1) / 10 + 1;
		}
		return abid;
	}

	/// <summary>
	/// フラグNoからアセットバンドルIDを計算して返す
	/// </summary>
	/// <param name="unitData">フラグNoがセットされているUnitData</param>
	/// <returns>アセットバンドルID</returns>
	public static int GetAssetBundleID( ref MasterDataRTD.UnitData unitData)
	{
		// A null unitData gives ID 1 instead of throwing.
		int abid = 1;		// アセットバンドルIDは00001から始まる

		if( unitData != null ) {
			abid = GetAssetBundleID( unitData.master.flag_no );
		}
		return abid;
	}

	/// <summary>
	/// アセットバンドル名の文字列を作成 ex)00001-00010
	/// </summary>
	/// <param name="flag_no">フラグNo</param>
	/// <returns>アセットバンドル名</returns>
	public static string GetUnitAsssetBundleName(int flag_no) {
		// Turns the ID back into the range it covers. Flag 25 gives ID 3, then 1+(3-1)*10 = 21,
		// and the result is "21-30" with no zero padding.
		int abid = AssetBundleLoader.GetAssetBundleID(flag_no);

		abid = 1 + (abid - 1) * 10;		// アセットバンドルIDは00001から始まる
		return (abid.ToString() + "-" + (abid + 9).ToString());
	}


	/// <summary>
	/// ダウンロードチェック
	/// </summary>
	/// <param name="id">ID</param>
	/// <returns>true：ダウンロード済み。 false：ダウンロードが必要</returns>
	public bool AssetBundleCheck( int id ) {
		// Checks only m_BasicBundleList, so bundles loaded into the other dictionaries are not
		// seen here.
		bool is_down = false;
		if( m_BasicBundleList.ContainsKey( id ) ) {
			is_down = true;
		}

		return is_down;
	}

	/// <summary>
	/// アセットバンドルロード
	/// </summary>
	/// <param name="no">AssetBundleID</param>
	/// <returns></returns>
	public IEnumerator LoadAssetBundle_Single( int no, bool bDialog = false ) {

		// Polls about every 16 ms until the cache system is ready.
		while (!Caching.ready) {
			yield return new WaitForSeconds(0.016f);
		}

		// bDialog wraps the download in SetDelayDialog(true/false) on ComManager.
		if ( !AssetBundleCheck( no ) ) {		// ダウンロード済みの場合はスキップ
			if (bDialog) {
				Singleton<ComManager>.Instance.SetDelayDialog(true);	// 通信ダイアログを遅延させる
			}
			m_SinglePhase = E_LOAD_STEP.LOADING;

			// アセットバンドル情報
			AssetBundleDefine.AssetBundleInfo fileInfo = AssetBundleDefine.GetBasicBundleInfo(no);

			// アセットバンドル情報を元にキャッシングしてダウンロード
			string fileURL = fileInfo.GetURL();
			int fileVer = fileInfo.GetVersion();
			// Returns the cached copy when this URL and version are already cached, and otherwise
			// downloads the bundle and caches it.
			WWW www = WWW.LoadFromCacheOrDownload( fileURL, fileVer );

			// Leaves the wait loop on the first error, without waiting for isDone.
			while (!www.isDone) {
				if (!string.IsNullOrEmpty(www.error)) {	//! エラーチェック
					m_SinglePhase = E_LOAD_STEP.ERROR;
					break;
				}

				yield return new WaitForSeconds(0.016f);
			}

			// Checked again after the loop, because an error can be reported together with isDone.
			if (!string.IsNullOrEmpty(www.error)) {	//! エラーチェック
				m_SinglePhase = E_LOAD_STEP.ERROR;
			}
			if (m_SinglePhase != E_LOAD_STEP.ERROR) {
				m_SinglePhase = E_LOAD_STEP.FINISH;

				// アセットバンドルキャッシュの有効期限設定
				if (Caching.IsVersionCached(fileURL, fileVer)) {
					Caching.MarkAsUsed(fileURL, fileVer);
				}
				// The bundle name becomes the file name with every ".unity3d" removed.
				www.assetBundle.name = fileInfo.fileName.Replace(".unity3d", string.Empty);
				m_BasicBundleList.Add(no, www.assetBundle);
			}

			// WWW はメモリが解放されないため、毎回 Dispose が必要
			www.Dispose();
			// Dispose runs on the success path and the error path alike.
			www = null;

			// The dialog delay is cleared whether the load succeeded or failed.
			if (bDialog) {
				Singleton<ComManager>.Instance.SetDelayDialog(false);	// 通信ダイアログ遅延を解除
			}
		} else {
			// The ID was already loaded: reports FINISH without a download or any dialog change.
			m_SinglePhase = E_LOAD_STEP.FINISH;
		}
	}

	/// <summary>
	/// フェーズ
	/// </summary>
	public E_LOAD_STEP singlePhase {
		get { return m_SinglePhase; }
	}

	/// <summary>
	/// Unknown keys are ignored. allDelete is passed to Unload, where true also destroys objects
	/// already loaded from the bundle.
	/// </summary>
	public void UnloadAsset(int key, bool allDelete) {
		if (m_BasicBundleList.ContainsKey(key)) {
			this.m_BasicBundleList[key].Unload(allDelete);
			this.m_BasicBundleList.Remove(key);
		}
	}

	/// <summary>
	/// プレイヤーユニットアセットバンドル解放
	/// </summary>
	public void UnloadAsset_PlayerUnit(bool allDelete)
	{
		// After all bundles are unloaded, Resources.UnloadUnusedAssets frees assets that nothing
		// references any more.
		foreach(KeyValuePair<int, AssetBundle> basicAsset in m_BasicBundleList) {
			basicAsset.Value.Unload(allDelete);
		}
		m_BasicBundleList.Clear();
		Resources.UnloadUnusedAssets();
	}

	/// <summary>
	/// ロード済みのユニットアセットバンドルのインデックスリストを取得
	/// </summary>
	/// <returns></returns>
	public int[] GetLoadedBasicBundleIndices() {
		// Returns a copy of the keys, so a caller can unload bundles while looping over the array.
		int[] buffer = new int[m_BasicBundleList.Keys.Count];
		m_BasicBundleList.Keys.CopyTo(buffer, 0);
		return buffer;
	}

	/// <summary>
	/// アセットバンドルロード
	/// </summary>
	/// <param name="no">AssetBundleID</param>
	/// <returns></returns>
	public IEnumerator LoadAssetBundle_Sound(int no) {

		// Same steps as LoadAssetBundle_Single, but with GetSoundBundleInfo, no dialog handling,
		// and m_SoundBundleList as the target. Update's preload runs through this method.
		while (!Caching.ready) {
			yield return new WaitForSeconds(0.016f);
		}

		if (!m_SoundBundleList.ContainsKey(no)) {

			m_SinglePhase = E_LOAD_STEP.LOADING;

			// アセットバンドル情報
			AssetBundleDefine.AssetBundleInfo fileInfo = AssetBundleDefine.GetSoundBundleInfo(no);

			// アセットバンドル情報を元にキャッシングしてダウンロード
			string fileURL = fileInfo.GetURL();
			int fileVer = fileInfo.GetVersion();
			WWW www = WWW.LoadFromCacheOrDownload(fileURL, fileVer);

			while (!www.isDone) {
				if (!string.IsNullOrEmpty(www.error)) {	//! エラーチェック
					m_SinglePhase = E_LOAD_STEP.ERROR;
					break;
				}

				yield return new WaitForSeconds(0.016f);
			}

			if (!string.IsNullOrEmpty(www.error)) {	//! エラーチェック
				m_SinglePhase = E_LOAD_STEP.ERROR;
			}
			if (m_SinglePhase != E_LOAD_STEP.ERROR) {
				m_SinglePhase = E_LOAD_STEP.FINISH;

				// アセットバンドルキャッシュの有効期限設定
				if (Caching.IsVersionCached(fileURL, fileVer)) {
					Caching.MarkAsUsed(fileURL, fileVer);
				}
				www.assetBundle.name = fileInfo.fileName.Replace(".unity3d", string.Empty);
				m_SoundBundleList.Add(no, www.assetBundle);
			}

			// WWW はメモリが解放されないため、毎回 Dispose が必要
			www.Dispose();
			www = null;
		} else {
			m_SinglePhase = E_LOAD_STEP.FINISH;
		}
	}

	public bool IsSoundAssetBundle( int no ) {
		return m_SoundBundleList.ContainsKey(no);
	}

	/// <summary>
	/// アセットバンドルを取得
	/// </summary>
	/// <param name="no">AssetBundleID</param>
	/// <returns>存在しなかった場合はnull</returns>
	public AssetBundle GetSoundAssetBundle(int no) {
		// Returns null for IDs not in m_SoundBundleList.
		AssetBundle bundle = null;
		if (m_SoundBundleList.ContainsKey(no)) {
			bundle = m_SoundBundleList[no];
		}
		return bundle;
	}

	/// <summary>
	/// サウンドアセットバンドル解放
	/// </summary>
	public void UnloadAssetSound(int no, bool bAllDel) {
		// Does nothing for IDs that are not loaded.
		if (m_SoundBundleList.ContainsKey(no)) {
			m_SoundBundleList[no].Unload(bAllDel);
			m_SoundBundleList.Remove(no);
		}
	}

	/// <summary>
	/// マップアセットバンドルロード
	/// </summary>
	/// <param name="mapID">MapID</param>
	/// <returns></returns>
	public IEnumerator LoadAssetBundle_Map(int mapID)
	{
		// Same steps as LoadAssetBundle_Sound, using GetMapBundleInfo and storing into
		// m_MapBundleList.
		while( !Caching.ready ) {
			yield return new WaitForSeconds(0.016f);
		}

		if( !m_MapBundleList.ContainsKey( mapID ) ) {
			m_SinglePhase = E_LOAD_STEP.LOADING;

			// アセットバンドル情報
			AssetBundleDefine.AssetBundleInfo fileInfo = AssetBundleDefine.GetMapBundleInfo(mapID);

			// アセットバンドル情報を元にキャッシングしてダウンロード
			string fileURL = fileInfo.GetURL();
			int fileVer = fileInfo.GetVersion();
			WWW www = WWW.LoadFromCacheOrDownload(fileURL, fileVer);

			while (!www.isDone) {
				if (!string.IsNullOrEmpty(www.error)) {	//! エラーチェック
					m_SinglePhase = E_LOAD_STEP.ERROR;
					break;
				}

				yield return new WaitForSeconds(0.016f);
			}

			if (!string.IsNullOrEmpty(www.error)) {	//! エラーチェック
				m_SinglePhase = E_LOAD_STEP.ERROR;
			}
			if (m_SinglePhase != E_LOAD_STEP.ERROR) {
				m_SinglePhase = E_LOAD_STEP.FINISH;

				// アセットバンドルキャッシュの有効期限設定
				if (Caching.IsVersionCached(fileURL, fileVer)) {
					Caching.MarkAsUsed(fileURL, fileVer);
				}

				www.assetBundle.name = fileInfo.fileName.Replace(".unity3d", string.Empty);
				m_MapBundleList.Add(mapID, www.assetBundle);
			}

			// WWW はメモリが解放されないため、毎回 Dispose が必要
			www.Dispose();
			www = null;
		} else {
			m_SinglePhase = E_LOAD_STEP.FINISH;
		}
	}

	/// <summary>
	/// ダウンロード済みかどうか
	/// </summary>
	/// <param name="mapID">マップ情報</param>
	/// <returns></returns>
	public bool IsMapAssetBundle( int mapID ) {
		return m_MapBundleList.ContainsKey(mapID);
	}

	/// <summary>
	/// アセットバンドルを取得
	/// </summary>
	/// <param name="mapID">MapID</param>
	/// <returns>存在しなかった場合はnull</returns>
	public AssetBundle GetMapAssetBundle( int mapID )
	{
		// Map IDs are 1-based: ID 1 maps to table index 0. An ID outside 1..GetMapTableCount()
		// returns null even if a bundle is stored under it.
		int mapIndex = mapID - 1;

		if( mapIndex < 0 || mapIndex >= LevelResources.GetMapTableCount() ) {
			return null;
		}

		if (m_MapBundleList.ContainsKey(mapID)) {
			return m_MapBundleList[mapID];
		}

		return null;
	}

	/// <summary>
	/// すべてのマップアセットバンドル解放
	/// </summary>
	public void UnloadAssetMapAll() {
		// Always unloads with true, so objects loaded from map bundles are destroyed too.
		foreach (KeyValuePair<int, AssetBundle> map in m_MapBundleList) {
			map.Value.Unload(true);
		}
		m_MapBundleList.Clear();
	}

	/// <summary>
	/// Starts the load and returns at once. Callers poll IsUnitIconAssetBundle or singlePhase, and
	/// the bundle info is looked up even when the ID is already loaded.
	/// </summary>
	public void StartDownloadAssetBundle_UnitIcon( int atlasID ) {
		StartCoroutine( LoadAssetBundle_Common(  m_UnitIconBundleList, atlasID, AssetBundleDefine.GetUnitIconBundleInfo( atlasID ) ) );
	}
	
	public bool IsUnitIconAssetBundle( int iconID ) {
		return m_UnitIconBundleList.ContainsKey( iconID );
	}
	
	public AssetBundle GetUnitIconAssetBundle( int iconId ) {
		if( !m_UnitIconBundleList.ContainsKey( iconId ) ) {
			return null;
		}
		return m_UnitIconBundleList[ iconId ];
	}
	
	/// <summary>
	/// Unloads every unit icon bundle and then clears the dictionary.
	/// </summary>
	public void UnloadAssetBundleAllUnitIcon( bool unloadAllLoadedObjects = true ) {
		foreach (KeyValuePair<int, AssetBundle> bundle in m_UnitIconBundleList) {
			bundle.Value.Unload( unloadAllLoadedObjects );
		}
		m_UnitIconBundleList.Clear();
	}
	
	public void UnloadAssetBundleUnitIcon( int iconId, bool unloadAllLoadedObjects = true ) {
		if( m_UnitIconBundleList.ContainsKey( iconId ) ) {
			m_UnitIconBundleList[ iconId ].Unload( unloadAllLoadedObjects );
			m_UnitIconBundleList.Remove( iconId );
		}
	}
	
	/// <summary>
	/// Returns a copy of the keys, so unloading during the loop does not disturb it.
	/// </summary>
	public int[] GetLoadedUnitIconABIndices() {
		int[] buffer = new int[ m_UnitIconBundleList.Keys.Count ];
		m_UnitIconBundleList.Keys.CopyTo( buffer, 0 );
		return buffer;
	}

	/// <summary>
	/// Same pattern as the unit icon loader, but targets m_AcceIconBundleList.
	/// </summary>
	public void StartDownloadAssetBundle_AcceIcon( int atlasID ){
		StartCoroutine( LoadAssetBundle_Common(  m_AcceIconBundleList, atlasID, AssetBundleDefine.GetAcceIconBundleInfo( atlasID ) ) );
	}
	
	public bool IsAcceIconAssetBundle( int iconID ) {
		return m_AcceIconBundleList.ContainsKey( iconID );
	}
	
	public AssetBundle GetAcceIconAssetBundle( int iconId ) {
		if( !m_AcceIconBundleList.ContainsKey( iconId ) ) {
			return null;
		}
		return m_AcceIconBundleList[ iconId ];
	}
	
	public void UnloadAssetBundleAllAcceIcon( bool unloadAllLoadedObjects = true ) {
		foreach (KeyValuePair<int, AssetBundle> bundle in m_AcceIconBundleList) {
			bundle.Value.Unload( unloadAllLoadedObjects );
		}
		m_AcceIconBundleList.Clear();
	}
	
	public void UnloadAssetBundleAcceIcon( int iconId, bool unloadAllLoadedObjects = true ) {
		if( m_AcceIconBundleList.ContainsKey( iconId ) ) {
			m_AcceIconBundleList[ iconId ].Unload( unloadAllLoadedObjects );
			m_AcceIconBundleList.Remove( iconId );
		}
	}
	
	public int[] GetLoadedAcceIconABIndices() {
		int[] buffer = new int[ m_AcceIconBundleList.Keys.Count ];
		m_AcceIconBundleList.Keys.CopyTo( buffer, 0 );
		return buffer;
	}
	
	/// <summary>
	/// showDialog is passed on to LoadAssetBundle_Common, which delays the communication dialog
	/// during an actual download.
	/// </summary>
	public void StartDownloadAssetBundle_Cutin( int assetBundleID, bool showDialog = false )
	{
		AssetBundleDefine.AssetBundleInfo abInfo = AssetBundleDefine.GetCutinBundleInfo( assetBundleID );
		StartCoroutine( LoadAssetBundle_Common( m_CutinBundleList, assetBundleID, abInfo ,showDialog ) );

	}
	public bool IsDownloadedCutinAssetBundle( int assetBundleID ) {
		return m_CutinBundleList.ContainsKey( assetBundleID );
	}
	public AssetBundle GetCutinAssetBundle( int assetBundleId )
	{
		if( !m_CutinBundleList.ContainsKey( assetBundleId ) ) {
			return null;
		}
		return m_CutinBundleList[ assetBundleId ];
	}
	/// <summary>
	/// Unknown IDs are ignored.
	/// </summary>
	public void UnloadAssetBundleCutin( int id, bool unloadAllLoadedObjects = true )
	{
		if (m_CutinBundleList.ContainsKey(id)) {
			m_CutinBundleList[id].Unload(unloadAllLoadedObjects);
			m_CutinBundleList.Remove(id);
		}
	}
	public void UnloadAssetBundleAllCutin( bool unloadAllLoadedObjects = true )
	{
		foreach (KeyValuePair<int, AssetBundle> bundle in m_CutinBundleList) {
			bundle.Value.Unload( unloadAllLoadedObjects );
		}
		m_CutinBundleList.Clear();
	}
	public int[] GetLoadedCutinABIndices()
	{
		int[] buffer = new int[ m_CutinBundleList.Keys.Count ];
		m_CutinBundleList.Keys.CopyTo( buffer, 0 );
		return buffer;
	}

	/// <summary>
	/// Same pattern as the cut-in loader, but targets m_ComonDataBundleList.
	/// </summary>
	public void StartDownloadAssetBundle_CommonData( int assetBundleID, bool showDialog = false )
	{
		AssetBundleDefine.AssetBundleInfo abInfo = AssetBundleDefine.GetCommonDataBundleInfo( assetBundleID );
		StartCoroutine( LoadAssetBundle_Common( m_ComonDataBundleList, assetBundleID, abInfo ,showDialog ) );
	}
	public bool IsDownloadedCommonDataAssetBundle( int assetBundleID ) {
		return m_ComonDataBundleList.ContainsKey( assetBundleID );
	}
	public AssetBundle GetCommonDataAssetBundle( int assetBundleId )
	{
		if( !m_ComonDataBundleList.ContainsKey( assetBundleId ) ) {
			return null;
		}
		return m_ComonDataBundleList[ assetBundleId ];
	}
	/// <summary>
	/// Unlike the other single-bundle unload methods, this one has no flag and always calls
	/// Unload(true).
	/// </summary>
	public void UnloadAssetBundleCommonData( int id ) {
		if (m_ComonDataBundleList.ContainsKey(id)) {
			m_ComonDataBundleList[id].Unload(true);
			m_ComonDataBundleList.Remove(id);
		}
	}
	public void UnloadAssetBundleAllCommonData( bool unloadAllLoadedObjects = true ) {
		foreach (KeyValuePair<int, AssetBundle> bundle in m_ComonDataBundleList) {
			bundle.Value.Unload( unloadAllLoadedObjects );
		}
		m_ComonDataBundleList.Clear();
	}
	public int[] GetLoadedCommonDataABIndices() {
		int[] buffer = new int[ m_ComonDataBundleList.Keys.Count ];
		m_ComonDataBundleList.Keys.CopyTo( buffer, 0 );
		return buffer;
	}

	/// <summary>
	/// アセットバンドル共通ロード
	/// </summary>
	/// <param name="assetBundleDict">アセットバンドル格納用ディクショナリ</param>
	/// <param name="loadAssetBundleID">ロードするアセットバンドルと紐付けるID。ディクショナリに登録済みならスキップ</param>
	/// <param name="assetBundleInfo">アセットバンドル情報</param>
	/// <returns></returns>
	public IEnumerator LoadAssetBundle_Common( Dictionary<int, AssetBundle> assetBundleDict, int loadAssetBundleID, AssetBundleDefine.AssetBundleInfo assetBundleInfo, bool showDialog = false )
	{
		// Shared loader for the icon, cut-in and common data dictionaries. It follows the same
		// wait, download, error check, mark-as-used and store steps as the other load coroutines,
		// and writes m_SinglePhase the same way.
		while( !Caching.ready ) {
			yield return new WaitForSeconds( 0.016f );
		}
		
		// An ID already in the dictionary skips the download and reports FINISH.
		if( !assetBundleDict.ContainsKey( loadAssetBundleID ) ) {
			if( showDialog ) {
				Singleton<ComManager>.Instance.SetDelayDialog(true);
			}
			m_SinglePhase = E_LOAD_STEP.LOADING;

			// アセットバンドル情報
			AssetBundleDefine.AssetBundleInfo fileInfo = assetBundleInfo;
			
			// アセットバンドル情報を元にキャッシングしてダウンロード
			string fileURL = fileInfo.GetURL();
			int fileVer = fileInfo.GetVersion();
			WWW www = WWW.LoadFromCacheOrDownload(fileURL, fileVer);
			
			while (!www.isDone) {
				if ( !string.IsNullOrEmpty(www.error) ) {	//! エラーチェック
					m_SinglePhase = E_LOAD_STEP.ERROR;
					break;
				}
				
				yield return new WaitForSeconds(0.016f);
			}

			if ( !string.IsNullOrEmpty(www.error) ) {	//! エラーチェック
				m_SinglePhase = E_LOAD_STEP.ERROR;
			}
			if ( m_SinglePhase != E_LOAD_STEP.ERROR ) {
				m_SinglePhase = E_LOAD_STEP.FINISH;
				
				// アセットバンドルキャッシュの有効期限設定
				if ( Caching.IsVersionCached( fileURL, fileVer ) ) {
					Caching.MarkAsUsed( fileURL, fileVer );
				}
				
				www.assetBundle.name = fileInfo.fileName.Replace(".unity3d", string.Empty);
				// Stores the bundle under the caller's ID in the dictionary passed in, not in a
				// fixed field.
				assetBundleDict.Add(loadAssetBundleID, www.assetBundle);
			}
			
			// WWW はメモリが解放されないため、毎回 Dispose が必要
			www.Dispose();
			www = null;
			if( showDialog ) {
				Singleton<ComManager>.Instance.SetDelayDialog(false);
			}
		} else {
			m_SinglePhase = E_LOAD_STEP.FINISH;
		}
	}



	#endregion

}
