/*
 * Drives one quest run from asset loading to exit, as a singleton that reacts to the game state
 * held by StatusManager. The Load*AssetBundle coroutines set their load-finished flags. Update
 * polls those flags, dialogs and ComManager each frame and moves the state on: LoadingBundle, then
 * GameStateGameStart, then GameStateField, then an end, clear, retire or error state. The
 * GameStateGameStart step launches SaveFunck, which talks to the server and then starts the field
 * or reloads the scene. Every exit path calls ClearAssetBundleData to release bundles before
 * changing scene, and state-change callbacks choose background music.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System;
using GameStatusManager;

/// <summary>
/// ゲーム制御用シングルトン
/// </summary>
public class GameManager : Singleton<GameManager> {

    public bool IsUnitTest;
    /// <summary>
    /// Set by SaveFunck and NextLastQuestEvent; Update reads its button or mode to decide when a
    /// server error, quit or last-quest dialog has been answered.
    /// </summary>
    private Dialog m_Dialog = null;             // ダイアログ

    [SerializeField]
    private List<AssetBundle> m_EnemyAssetList = null;      // 敵絵アセットリスト
    /// <summary>
    /// Holds the distinct enemy bundle names from the last enemy load; LoadEnemyAssetBundle skips
    /// prefabs already named here before it replaces the list.
    /// </summary>
    [SerializeField]
    private List<string> m_UniqueEnemyPrefabNameList = null;
    // カメラ移動
    private Vector3 m_CameraPos;

    /// <summary> カメラの現在位置 </summary>
    public Vector3 CameraPos
    {
        // Updated in Start and in every Update, so it holds the main camera position as of the
        // latest frame.
        get { return this.m_CameraPos; }
    }
    /// <summary> カメラが移動中か？ </summary>
    public bool IsCamMove
    {
        // True only on a frame where the main camera position differs, by exact Vector3 equality,
        // from the position stored on the previous check. A stationary camera reads false from the
        // next frame on.
        get { return this.mb_CameraMove;}
    }
    private bool mb_CameraMove;

    /// <summary>
    /// Each flag is cleared when its load coroutine begins and set when it ends; the LoadingBundle
    /// state waits only on the enemy and player flags.
    /// </summary>
    private bool mb_LoadFinish_Enemy;  // 敵のロードが完了したか？
    private bool mb_LoadFinish_Player; // プレイヤーのロードが完了したか？
    private bool mb_LoadFinish_Audio;  // オーディオのロードが完了したか？
    private bool mb_LoadFinish_Map;    // 戦闘マップのロードが完了したか？

    [SerializeField]
    private UITexture m_ScreenMask; // ラストクエストの進行表示用マスク
    /// <summary>
    /// m_AlphaFrom, m_AlphaTo, m_PassedTime and m_LastTime drive the last-quest mask fade set up by
    /// UpdateScreenMask. m_PassedTime also serves as the timer for the GameStateGameEnd wait.
    /// </summary>
    private float m_AlphaFrom;
    private float m_AlphaTo;
    private float m_PassedTime;     // フェードアウトからの計測時間
    private float m_LastTime;       // フェードアウトしていく時間
    public int BossID = 20021;      //データ未受信時のボスIDの初期値

    private GlobalDefines.E_QUEST_SYSTEM_TYPE m_QuestSysType;

    /// <summary>
    /// クエストシステムバージョンのプロパティ
    /// </summary>
    public GlobalDefines.E_QUEST_SYSTEM_TYPE questSytemType
    {
        get{ return this.m_QuestSysType; }
    }

    /// <summary>
    /// 端末の表示言語が日本語か
    /// </summary>
    public static bool IsJapaneseLanguage() {
        // True only when the device's system language reports Japanese; every other language,
        // including unknown, gives false.
        return Application.systemLanguage == SystemLanguage.Japanese;
    }

    protected override void Awake() {
        // The base singleton setup runs before anything else here, so Instance is ready before the
        // frame rate and quest type are set.
        base.Awake();
        // A 60 fps target makes the 0.016 s polling waits below last about one frame each.
        Application.targetFrameRate = 60;
        mb_CameraMove = false;
        m_QuestSysType = GlobalDefines.E_QUEST_SYSTEM_TYPE.RTD;
    }

    // Use this for initialization
    void Start() {
        // The handler is registered for every state and reads the new state from StatusManager
        // itself. It is added before the state is set to LoadingBundle, so it also receives that
        // first change.
        StatusManager.Instance.AddChangeGameStateHandler(GameState.GameStateAll, ChangeGameStateHandler);
        StatusManager.Instance.CurrentGameState = GameState.LoadingBundle;

        mb_LoadFinish_Enemy = false;
        mb_LoadFinish_Player = false;

        Camera cam = Camera.main;
        if (cam != null) {
            Vector3 nowPos = cam.transform.position;
            // m_CameraPos starts as Vector3.zero, so a camera placed anywhere but the origin
            // counts as moving on this first check.
            this.mb_CameraMove = !this.m_CameraPos.Equals(nowPos);
            if (this.mb_CameraMove)
            {
                this.m_CameraPos = nowPos;
            }
        }
    }

    void Destroy() {
    }

    private void ChangeGameStateHandler( GameState oldState) {
        // The handler ignores oldState and switches on the state just set.
        GameState state = StatusManager.Instance.CurrentGameState;
        switch (state) {
            case GameState.GameStateBattle:
                // Music changes only when the enemy now being fought is a boss. Ordinary battles
                // keep whatever BGM is playing.
                if ((Singleton<EnemyManager>.Instance != null) && (Singleton<EnemyManager>.Instance.GetCurrentEnemy() != null) && Singleton<EnemyManager>.Instance.GetCurrentEnemy().IsBoss) {
                    // bgm_b of 0 means the quest has no battle track, so all BGM is stopped for
                    // the boss. Otherwise the battle BGM is started only when its resource differs
                    // from the field BGM's, so a quest using one track for both keeps playing
                    // without a restart.
                    if ((0 != ClientData.m_SelectedQuest.bgm_b)) {
                        if (Singleton<SoundManager>.Instance.GetBGMResourceIdx(SoundManager.BGMID.BGMIDField) != Singleton<SoundManager>.Instance.GetBGMResourceIdx(SoundManager.BGMID.BGMIDBattle)) {
                            Singleton<SoundManager>.Instance.PlayBGM(SoundManager.BGMID.BGMIDBattle);
                        }
                    } else {
                        Singleton<SoundManager>.Instance.StopAllBGM(true);
                    }
                }

                break;
            case GameState.GameStateGameClear:
                break;
            case GameState.GameStateGameOver:
                Singleton<SoundManager>.Instance.PlayJingle(SoundManager.BGMID.BGMIDGameOver);
                break;
            case GameState.GameStateResult:
                break;
            case GameState.GameStateRetire:
                // Retire and continue-retire both discard the stored talk data. The move to the
                // main menu happens later in Update, once ComManager reports the end.
                ClientData.ClearTalkData();
                break;
            case GameState.GameStateContinueRetire:
                {
                    ClientData.ClearTalkData();
                }
                break;
            case GameState.GameStateTitle:
                Singleton<SoundManager>.Instance.PlayBGM(SoundManager.BGMID.BGMIDTitle);
                break;
        }
    }
    
    /// <summary>
    /// サウンドアセットバンドルをロードする
    /// </summary>
    public IEnumerator LoadAudioAssetBundle()
    {
        mb_LoadFinish_Audio = false;

        // アセットバンドルのID取得
        int[] anSoundAssets = new int[]{ ClientData.m_SelectedQuest.bf, ClientData.m_SelectedQuest.bb };
        var tempList = new List<int>( anSoundAssets );

        foreach( MasterDataRTD.BossRushArrange param in ClientData.m_EnemyArrange.bossList ) {//BossRush対応で追加しました。
            if ( param == null ) { continue; }
            tempList.Add( param.bgm_id );
        }
        anSoundAssets = tempList.ToArray();

        for( int i=0; i<anSoundAssets.Length; ++i ) {
            // Only one bundle is loading at a time, because the loop waits on the loader's
            // singlePhase before moving to the next ID.
            if( !Singleton<AssetBundleLoader>.Instance.IsSoundAssetBundle( anSoundAssets[i] ) ) {
                // 読込開始
                StartCoroutine(Singleton<AssetBundleLoader>.Instance.LoadAssetBundle_Sound(anSoundAssets[i]));

                // 読込を監視
                bool bContinue = true;
                while (bContinue) {
                    switch (Singleton<AssetBundleLoader>.Instance.singlePhase) {
                        // 異常終了
                        case AssetBundleLoader.E_LOAD_STEP.ERROR:
                            // やり直し
                            --i;
                            bContinue = false;
                            break;

                        case AssetBundleLoader.E_LOAD_STEP.FINISH:
                            // 正常終了
                            bContinue = false;
                            break;

                        default:
                            // Any other phase is still in progress; the loop waits about one frame
                            // and reads the phase again.
                            yield return new WaitForSeconds(0.016f);
                            break;
                    }
                }
            }
        }

        // Reached only after every ID is loaded or was already present.
        mb_LoadFinish_Audio = true;
    }

    /// <summary>
    /// マップアセットバンドルをロードする
    /// </summary>
    public IEnumerator LoadMapAssetBundle() {
        mb_LoadFinish_Map = false;

        // アセットバンドルのID取得
        int mapID = ClientData.GetCurrentMapID();
        
        bool loading = true;
        while( loading ) {
            // The outer loop repeats while the map bundle is missing. An ERROR ends the inner
            // watch with loading still true, so the load starts again; FINISH or an already-loaded
            // map ends it.
            if( !Singleton<AssetBundleLoader>.Instance.IsMapAssetBundle( mapID ) ) {
                // 読込開始
                StartCoroutine(Singleton<AssetBundleLoader>.Instance.LoadAssetBundle_Map(mapID));

                // 読込を監視
                bool bContinue = true;
                while (bContinue) {
                    switch (Singleton<AssetBundleLoader>.Instance.singlePhase) {
                        // 異常終了
                        case AssetBundleLoader.E_LOAD_STEP.ERROR:
                            bContinue = false;
                            break;

                        case AssetBundleLoader.E_LOAD_STEP.FINISH:
                            // 正常終了
                            bContinue = false;
                            loading = false;
                            break;

                        default:
                            yield return new WaitForSeconds(0.016f);
                            break;
                    }
                }
            } else {
                loading = false;
            }
        }

        mb_LoadFinish_Map = true;
    }

    /// <summary>
    /// プレイヤーユニットのアセットバンドルをロードする
    /// </summary>
    public IEnumerator LoadPlayerAssetBundle()
    {
        mb_LoadFinish_Player = false;

        // アセットバンドルのID取得
        for( int i=0; i<ClientData.m_SelectedQuest.PT_NUM; ++i ) {
            if( ClientData.m_UnitParty[i] != null ) {
                int id = AssetBundleLoader.GetAssetBundleID( ref ClientData.m_UnitParty[i].unit );

                if ( Singleton<AssetBundleLoader>.Instance.AssetBundleCheck( id ) == false ) {
                    // 読込開始
                    StartCoroutine(Singleton<AssetBundleLoader>.Instance.LoadAssetBundle_Single( id, false ));

                    // 読込を監視
                    bool b_loading = true;
                    while (b_loading) {
                        switch (Singleton<AssetBundleLoader>.Instance.singlePhase) {
                            // 異常終了
                            case AssetBundleLoader.E_LOAD_STEP.ERROR:
                                b_loading = false;
                                // The decrement together with the loop's ++i retries the same
                                // party slot after a failed load.
                                i--;
                                break;

                            case AssetBundleLoader.E_LOAD_STEP.FINISH:
                                // 正常終了
                                b_loading = false;
                                break;

                            default:
                                yield return new WaitForSeconds(0.016f);
                                break;
                        }
                        // The switch's break leaves only the switch, so this check leaves the
                        // watch loop once loading has stopped.
                        if (b_loading == false)
                            break;
                    }
                }
            }
        }
        mb_LoadFinish_Player = true;
    }

    /// <summary>
    /// エネミーアセットバンドルをロードする
    /// </summary>
    /// <returns></returns>
    public IEnumerator LoadEnemyAssetBundle()
    {
        mb_LoadFinish_Enemy = false;

        // アセットバンドルのID取得
        MasterDataRTD.EnemyArrangeTable enemyTabele = ClientData.m_EnemyArrange;
        // Boss enemy IDs are appended to the unique list without de-duplication; a repeated ID
        // repeats the work below, but the bundle names are made distinct before loading.
        int[] uniqueEnemyIdArray = enemyTabele.GetUniqueEnemyList();

        if( ( enemyTabele.bossList != null ) && ( 0 < enemyTabele.bossList.Count ) ) {
            var tempList = new List<int>( uniqueEnemyIdArray );
            foreach( MasterDataRTD.EnemyArrange enemy in enemyTabele.bossList ) {
                tempList.Add( enemy.enemy_id );
            }
            uniqueEnemyIdArray = tempList.ToArray();
        }

        // Capacity 64 only presizes the lists; more entries still fit.
        List<string> enemyPrefabNameList = new List<string>(64);
        List<int> unitEnemyAssetIDList = new List<int>(64);
        m_EnemyAssetList = new List<AssetBundle>(64);
        var uniqueEnemyTypeList = new List<int>(64);
        var uniqueEnemyEffectList = new List<int>( 64 );
        string bundle_name = null;

        // 特定の敵キャラの構成に使用されているアセットバンドルを収集する
        for (int i = 0; i < uniqueEnemyIdArray.Length; i++) {
            // IDs with no enemy data are skipped entirely, so they add no bundle, effect or type.
            EnemyData enemyData = ClientData.GetEnemyData (uniqueEnemyIdArray [i]);
            if (enemyData == null) {
                continue;
            }

            // The bundle name defaults to the enemy's prefab. A unit enemy instead uses a
            // book-frame bundle chosen by rank: rank 3 gives "ms00_book_el_03", and rank 0 falls
            // back to "ms00_book_el_01".
            bundle_name = enemyData.PrefabName;
            // ユニット図鑑用の枠絵着色バンドルをチェック
            if( enemyData.IsUnitEnemy() ) {
                int unit_rank = ConvertServerToClient.UnitEnemySymbolToBookColor(enemyData.Enemy_Symbol);
                if (unit_rank != 0) {
                    bundle_name = "ms00_book_el_0"+unit_rank.ToString();
                } else {
                    bundle_name = "ms00_book_el_01";
                }

                // A positive Flag_No adds its asset ID to a separate list that AssetBundleLoader
                // loads after the enemy bundles.
                if ( 0 < enemyData.Flag_No ) {
                    var assetID = AssetBundleLoader.GetAssetBundleID(enemyData.Flag_No);
                    unitEnemyAssetIDList.Add(assetID);
                }
            }

            var effectID = enemyData.AtkEffectID;
            // Each attack effect ID is kept once, even for enemies that the prefab checks below
            // skip, so their effects still get loaded.
            if( false == uniqueEnemyEffectList.Contains( effectID ) ) {
                uniqueEnemyEffectList.Add( effectID );
            }

            // ローカルアセットか収集済みの場合は対象外
            if ( AssetBundleLoader.IsLocalAsset(enemyData.PrefabName) || m_UniqueEnemyPrefabNameList.Contains(enemyData.PrefabName)) {
                continue;
            }

            // 整理済みリストに追加
            enemyPrefabNameList.Add(bundle_name);

            // 抜け防止に敵画像も追加
            if (enemyData.IsUnitEnemy()) {
                // A unit enemy without a Flag_No also needs its own prefab bundle, so both the
                // frame bundle and the prefab are queued.
                if ( 0 >= enemyData.Flag_No ) {
                    bundle_name = enemyData.PrefabName;
                    enemyPrefabNameList.Add(bundle_name);
                }
            }

            // 属性別ダメージアニメーション用にエネミータイプを渡す（かなり無駄な情報量だが……）
            int enemyType = enemyData.Type;
            if( false == uniqueEnemyTypeList.Contains( enemyType ) ) {
                uniqueEnemyTypeList.Add( enemyType );
            }
        }

        // ダメージエフェクト参照用収集
        Singleton<ParticleManager>.Instance.SetUpDamageEffect();

        // 参加する敵が使用するエネミーアタックエフェクトを用意
        int temp_effectID = 0;
        for( int i = 0; i < uniqueEnemyEffectList.Count; i++) {
            temp_effectID = uniqueEnemyEffectList[i];
            Singleton<ParticleManager>.Instance.LoadEnemyAtkEffect( temp_effectID );
        }

       
        // アセットバンドルをロード
        m_UniqueEnemyPrefabNameList = enemyPrefabNameList.Distinct().ToList();
        enemyPrefabNameList = null;
        for (int i = 0; i < m_UniqueEnemyPrefabNameList.Count;i++ ) {
            bundle_name = m_UniqueEnemyPrefabNameList[i];
            // Each name is mapped to a URL and version; LoadFromCacheOrDownload reuses a cached
            // copy with a matching version and downloads otherwise.
            var info = AssetBundleDefine.GetEnemyBundleInfo( bundle_name );
            string fileUrl = info.GetURL();
            int assetVer = info.GetVersion();

            // キャッシュへ保存する。
            WWW loader = WWW.LoadFromCacheOrDownload(fileUrl, assetVer);
            while (false == loader.isDone) {
                // An error ends the wait early instead of polling until isDone.
                if (false == String.IsNullOrEmpty(loader.error)) {
                    break;
                }
                yield return new WaitForSeconds(0.016f);
            }

            if (String.IsNullOrEmpty(loader.error)) {
                // キャッシュの使用日時を更新
                Caching.MarkAsUsed(fileUrl, assetVer);
                loader.assetBundle.name = bundle_name;
                m_EnemyAssetList.Add(loader.assetBundle);
            } else {
                // On error the same name is retried; continue skips the Dispose below for the
                // failed loader.
                i--;
                continue;
            }

            if (loader != null) {
                loader.Dispose();
                loader = null;
            }
        }

        // Distinct keeps each unit-enemy flag asset once, then each missing one is loaded with the
        // same retry-on-ERROR watch as the player bundles.
        unitEnemyAssetIDList = unitEnemyAssetIDList.Distinct().ToList();
        for ( int i = 0; i < unitEnemyAssetIDList.Count; ++i ) {
            int assetID = unitEnemyAssetIDList[i];
            if (Singleton<AssetBundleLoader>.Instance.AssetBundleCheck(assetID) == false) {
                // 読込開始
                StartCoroutine(Singleton<AssetBundleLoader>.Instance.LoadAssetBundle_Single(assetID, false));

                // 読込を監視
                bool b_loading = true;
                while (b_loading)
                {
                    switch (Singleton<AssetBundleLoader>.Instance.singlePhase)
                    {
                        // 異常終了
                        case AssetBundleLoader.E_LOAD_STEP.ERROR:
                            --i;
                            b_loading = false;
                            break;

                        case AssetBundleLoader.E_LOAD_STEP.FINISH:
                            // 正常終了
                            b_loading = false;
                            break;

                        default:
                            yield return new WaitForSeconds(0.016f);
                            break;
                    }
                }
            }
        }
        uniqueEnemyIdArray = null;

        mb_LoadFinish_Enemy = true;
    }

    private void Update() {
        // カメラが移動中か計算する(最初はfalseになると仮定します)
        Camera cam = Camera.main;
        if (cam != null) {
            Vector3 nowPos = cam.transform.position;
            // Runs before the state switch, so IsCamMove and CameraPos reflect this frame for
            // anything that reads them later in the frame.
            this.mb_CameraMove = !this.m_CameraPos.Equals(nowPos);
            if (this.mb_CameraMove) {
                this.m_CameraPos = nowPos;
            }
        }

        // ステージ遷移
        switch (StatusManager.Instance.CurrentGameState) {
            // タイトルスタート
            case GameState.GameStateTitleStart:
                // Waits for any scene load in progress to finish. It then loads the save data,
                // starts the title BGM and moves to LoadingBundle.
                if (!Application.isLoadingLevel) {
                    // セーブデータのロード
                    SaveDataManager.Load();
                    // サウンド再生
                    Singleton<SoundManager>.Instance.PlayBGM(SoundManager.BGMID.BGMIDTitle);

                    // ロード処理へ
                    StatusManager.Instance.CurrentGameState = GameState.LoadingBundle;
                }
                break;

            // アセットバンドルのロード(ゲーム開始デモ）
            case GameState.LoadingBundle:
                // すべてのアセットバンドルのロードが完了するまで待機する
                if (mb_LoadFinish_Enemy && mb_LoadFinish_Player) {
                    // to Battle
                    StatusManager.Instance.CurrentGameState = GameState.GameStateGameStart;
                }
                // Audio and map flags are not part of this wait.
                break;

            // ゲームスタート
            case GameState.GameStateGameStart:
                // レベルのロードが完了するまで待機する
                if (!Application.isLoadingLevel && LevelLoader.m_isInitialized) {
                    // レベルロードの「前処理」をここに記述 

                    // マスクをかける
                    if (!ClientData.m_QuestNextHierarchy) {
                        // The screen mask goes up only on a fresh quest entry, not when moving to
                        // the next hierarchy.
                        ResidentManager.SetScreenMask(true);
                    }

                    // Resuming a saved battle moves the level panels to the restored position
                    // before anything else is initialised.
                    if(SaveDataManager.CheckGameRestoreActive()) {
                        //戦闘データ復元時はパネルの初期位置を変更
                        Singleton<LevelPanelManager>.Instance.MoveToCurrent( false );
                    }

                    // 手の操作無効
                    Singleton<SelectPanelManager>.Instance.DisableSelect();

                    // The state changes to GameStateField inside this branch, so the setup below
                    // runs once, in this same frame.
                    StatusManager.Instance.CurrentGameState = GameState.GameStateField;

                    // プレイヤーユニット生成前にユニットパラメータが必要な処理を挟む
                    PlayerData.StartInit();
                    // Player data and party are set up before skills are restored and before the
                    // deck and panels are built, since those steps rely on unit parameters.
                    Party.Init();

                    RestoreSkillData();

                    // チュートリアルを使う場合は、コンポーネントを動的に追加する。
                    if (ClientData.IsTutorialQuest()) {
                        TutorialManager tuto = this.gameObject.AddComponent<TutorialManager>();
                        tuto.Init();
                    }

                    Singleton<PanelDeck>.Instance.InitDeck();
                    Singleton<SelectPanelManager>.Instance.InitPanel();
                    // RestoreFinish guards RestorePanel so saved panels are restored at most once,
                    // even if this state is entered again.
                    if( !Singleton<SelectPanelManager>.Instance.RestoreFinish ) {
                        Singleton<SelectPanelManager>.Instance.RestoreFinish = true;
                        Singleton<SelectPanelManager>.Instance.RestorePanel();
                    }

                    Singleton<CommentManager>.Instance.Init();

                    // Accessory start effects apply only to a fresh quest, not to a restored one.
                    if (!SaveDataManager.CheckGameRestoreActive()) {
                        AccessoryParty.OnQuestStart();
                    }

                    // Restore saving is turned off for the last quest and on for every other
                    // quest.
                    if( Singleton<SelectPanelManager>.Instance.IsLastQuest() ) {
                        SaveDataManager.SetRestoreSave(false);
                    } else {
                        SaveDataManager.SetRestoreSave(true);
                    }

                    // Server communication and the rest of quest start continue in SaveFunck over
                    // later frames.
                    StartCoroutine( SaveFunck() );

                    // The last-quest mask is hidden here; UpdateScreenMask re-enables it.
                    m_ScreenMask.alpha = 0.0f;
                    m_ScreenMask.enabled = false;
                }
                break;

            // 通信エラー
            case GameState.GameStateServerErr:
                // Only the OK button leads on; any other result keeps waiting in this state.
                if (this.m_Dialog.button == DlgButton.Ok) {
                    // to quit
                    StatusManager.Instance.CurrentGameState = GameState.GameStateGameQuit;
                }
                break;

            // ゲームクイット
            // ダイアログOK待ち
            case GameState.GameStateGameQuit:
                // Cleanup and the scene change happen once the quit dialog has fully closed.
                if (this.m_Dialog.dmode == Dialog.Mode.Closed) {
                    // ロードしたアセットバンドルのパーツを破棄する
                    ClearAssetBundleData();
                    SaveDataManager.SaveFuncGameRestoreClear();
                    SceneManager.ChangeScene( GlobalDefines.SCENE_INDEX.MAIN_MENU, false);
                    ClientData.ClearTalkData();

                }
                break;

            // ゲーム
            case GameState.GameStateField:
                // ラストクエストの場合
                if( Singleton<SelectPanelManager>.Instance.IsLastQuest() ) {
                    // フェードしながらマスクを上げる
                    if( m_PassedTime < m_LastTime ) {
                        // Before UpdateScreenMask sets m_LastTime, both times are zero and no fade
                        // runs. After it, alpha moves from m_AlphaFrom to m_AlphaTo over 1.5 s; at
                        // 0.75 s it is halfway.
                        m_PassedTime += Time.deltaTime;
                        m_ScreenMask.alpha = Mathf.Lerp( m_AlphaFrom, m_AlphaTo, m_PassedTime / m_LastTime );
                    }

                    // ラスト1パネルになったらクリア確認のダイアログを出す
                    if( m_Dialog != null && this.m_Dialog.dmode == Dialog.Mode.Closed ) {
                        if( Singleton<SelectPanelManager>.Instance.LastPanelNum() == 0 ) {
                            Singleton<ResidentManager>.Instance.FadeOutColor( 0.6f, Color.black, true );
                            StatusManager.Instance.CurrentGameState = GameState.GameStateGameEnd;
                            // m_PassedTime is reset here so it can time the wait in
                            // GameStateGameEnd.
                            m_PassedTime = 0;
                            Singleton<GameStatus>.Instance.QuestClearBonus();
                            QuestClearSetup();
                            StartCoroutine( Singleton<ComManager>.Instance.QuestClear2() );

                        } else {
                            Singleton<SelectPanelManager>.Instance.EnableSelect();
                        }

                        m_Dialog = null;
                    }
                }
                break;

            // クエストクリア: Tipsを閉じたら結果を保存し、勝利としてメインメニュー(クエスト結果)へ
            case GameState.GameStateGameClear:
                // Waits until the battle tips panel is closed, then records the clear bonus and
                // results, marks a win and returns to the title menu.
                if( !Singleton<BattleManager>.Instance.Tips.Active ) {
                    Singleton<GameStatus>.Instance.QuestClearBonus();
                    QuestClearSetup();
                    ClientData.m_BattleWin = true;
                    StartTitleMenu();
                }
                break;

            // ゲーム終了
            case GameState.GameStateGameEnd:
                // The end state first lets m_PassedTime run past FadeTime_ToEnd, then waits for
                // ComManager to finish before the final save and the move to the splash scene.
                if( m_PassedTime > GlobalDefines.FadeTime_ToEnd ) {
                    if ( ComManager.IsEnd() ) {
                        // 最後の報酬獲得処理でセーブしすぎると失敗扱いになるので、イベントセーブ関連をオフにする
                        // ここで最後のセーブが行われる。
                        SaveDataManager.mb_LastQuestClear = true;
                        SaveDataManager.Save();

                        // ロードしたアセットバンドルのパーツを破棄する
                        ClearAssetBundleData();
                        //冒険再開データのクリア
                        SaveDataManager.SaveFuncGameRestoreClear();
                        // リソース整理
                        UnLoadGameResources();

                        SceneManager.ChangeScene( GlobalDefines.SCENE_INDEX.SPLASH, false);
                    }
                    
                } else {
                    m_PassedTime += Time.deltaTime;
                }
                break;

            case GameState.GameStateRetire:
            case GameState.GameStateContinueRetire:
            //撤退: 通知が終わったらメインメニューへ
                if( ComManager.IsEnd() ) {
                    StartTitleMenu();
                }
                break;

            default:
                break;
        }
    }
    /// <summary>
    /// Requests the field clash master data and yields roughly once a frame until ComManager
    /// reports the request ended.
    /// </summary>
    public IEnumerator FieldClashMasterSetUp() {
        //サーバーからフィールドクラッシュマスタ取得
        ComManager.Instance.GetFieldCrashMaster();

        while (!ComManager.IsEnd()) {
            yield return new WaitForSeconds(0.016f);
        }

    }

    IEnumerator SaveFunck() 
    {
        // The restore check is read once at the start, so the branches below use its value even
        // after they clear the restore data.
        var isRestoreGame = SaveDataManager.CheckGameRestoreActive();
        var isQuestNextHierarchy = false;

        // 冒険再開データが無い時か、敗北時では無い時のみに保存実行
        if(!ClientData.m_QuestNextHierarchy) {
            if (!isRestoreGame) {
                ClientData.m_DeathDropCount = 0;
            }
            SaveDataManager.SaveFuncGameRestore(false);
        }

        // For the quest with ID 80000 no quest order is sent; the loop below still waits for
        // ComManager.
        if( ClientData.m_SelectedQuest.id != 80000 ) {
            //冒険再開データがある時に再開可能かクエストを行うアドベンチャーＩＤからサーバーに再開最終判定
            //クエストネクストの通信開始
            if ( ClientData.m_QuestNextHierarchy ) {
                ClientData.m_QuestHierarchy ++;
                isQuestNextHierarchy = true;
                //ヘルパー選択データ有りの時のみ対応
                if(MainMenu.m_HelperData != null) {
                    Singleton<ComManager>.Instance.OrderQuest(ClientData.m_SelectedQuest.id, MainMenu.m_HelperData.user_id, 0);
                }
            } else if(!isRestoreGame) {
                            // A fresh start orders the quest with 0 as the third argument and
                            // copies the accessory-opened state. Every OrderQuest call here needs
                            // helper data; without it no order is sent.
                            if(MainMenu.m_HelperData != null) {
                                Singleton<ComManager>.Instance.OrderQuest(ClientData.m_SelectedQuest.id, MainMenu.m_HelperData.user_id, 0);
                                ClientData.mb_AccessoryOpened = ClientData.openAccessory;
                            }
            } else if(ClientData.m_SelectedQuest.id == SaveDataManager.m_GameRestore.m_QuestID) {
                if(ComManager.m_ServerBattleInfo.quest_status != (int)CommunicationRTD.QUEST_STATUS.QUEST_RETRY) {
                                SaveDataManager.SaveFuncGameRestoreClear();
                                if(MainMenu.m_HelperData != null) {
                                    Singleton<ComManager>.Instance.OrderQuest(ClientData.m_SelectedQuest.id, MainMenu.m_HelperData.user_id, SaveDataManager.m_GameRestore.m_QuestID);
                                }
                }
            } else {
                // A restore saved for a different quest is cleared before ordering the selected
                // quest.
                SaveDataManager.SaveFuncGameRestoreClear();
                // クエストスタートの通信開始
                if(MainMenu.m_HelperData != null) {
                    Singleton<ComManager>.Instance.OrderQuest(ClientData.m_SelectedQuest.id, MainMenu.m_HelperData.user_id, SaveDataManager.m_GameRestore.m_QuestID );
                }
            }
        }

        while (!ComManager.IsEnd()) {
            yield return new WaitForSeconds(0.016f);
        }

        switch (ComManager.GetReturnCode()) {
            case CommunicationRTD.PROC_CODE.OK:
                //クエストネクストの時にはこのタイミングでctopにする
                if( isQuestNextHierarchy ) {
                    ClientData.m_QuestNextHierarchy = false;
                    ClientData.m_DeathDropCount = 0;
                    SaveDataManager.SaveFuncGameRestore( false );
                }

                // SERVER通信成功後 GameStartへ
                Singleton<ResidentManager>.Instance.FadeIn(GlobalDefines.FadeTime_InQuest);

                SaveDataManager.SaveLastEnemyInfo();

                //レベル開始前に初期化を行う
                //敵情報初期化
                if ( Singleton<LevelCellManager>.Instance ) { Singleton<LevelCellManager>.Instance.SetEnemyInfo(); }
                if ( Singleton<EnemyManager>.Instance ) { Singleton<EnemyManager>.Instance.SetEnemyInfo(); }
                    
                Singleton<LevelPanelManager>.Instance.MoveToCurrent(false);//冒険再開データの更新に対応
                //バトルマネージャーの初期設定
                Singleton<BattleManager>.Instance.ShowQuestTitle();

                //BGM再生
                if ( null != ClientData.m_SelectedQuest ) {
                    int nFieldSound = ClientData.m_SelectedQuest.bgm_f;
                    int nBattleSound = ClientData.m_SelectedQuest.bgm_b;
                    Singleton<SoundManager>.Instance.LoadQuestBGM( nFieldSound, nBattleSound );
                    // A field sound ID of 0 means silence, so all BGM is stopped instead of
                    // playing the field track.
                    if ( 0 != nFieldSound ) {
                        Singleton<SoundManager>.Instance.PlayBGM( SoundManager.BGMID.BGMIDField );
                    }
                    else {
                        Singleton<SoundManager>.Instance.StopAllBGM( true );
                    }
                }
                else {
                    Singleton<SoundManager>.Instance.LoadQuestBGM( 2, 3 );
                    Singleton<SoundManager>.Instance.PlayBGM( SoundManager.BGMID.BGMIDField );
                }

                Singleton<CommentManager>.Instance.Action_QuestStart();

                Singleton<AssetBundleLoader>.Instance.UnloadAsset(0, false);
                break;
            case CommunicationRTD.PROC_CODE.QUEST_BAD_CONDITION:
                {
                    // This return code opens an OK dialog and enters the server error state, where
                    // Update waits for OK and then quits to the main menu.
                    m_Dialog = Dialog.Open1B("DLG_QNA","BTN_OK",true);
                    StatusManager.Instance.CurrentGameState = GameState.GameStateServerErr;
                    ClientData.m_Battling = false;
                    Singleton<SelectPanelManager>.Instance.DisableSelect();
                }
                break;
            case CommunicationRTD.PROC_CODE.MOVE_DATA_FAILD:
                {
                    StatusManager.Instance.CurrentGameState = GameState.GameStateServerErr;
                    ClientData.mb_UpdateMaster = true;
                    ClientData.m_Battling = false;
                    Singleton<SelectPanelManager>.Instance.DisableSelect();
                }
                break;
            default:
            {
                // ダイアログ上のパネル入力を無効にしたが余計な入力があったらここで止められる
                Singleton<SelectPanelManager>.Instance.DisableSelect();

                // Any other return code re-downloads the master DB. The progress callback shows
                // text such as "Loading...\n3/10", and the second callback resets it to
                // "Loading...".
                ComManager.COMQ[] ComQueues = new ComManager.COMQ[1];
                var coroutine = MMCommons.RedownloadMasterDB(
                    this,
                    ComQueues,
                    null,
                    () => {
                        int cur_val = Singleton<ComManager>.Instance.getCurMDBLoadCount;
                        int max_val = Singleton<ComManager>.Instance.getMaxMDBLoadCount;
                        string MS = "Loading...\n" + cur_val.ToString() + "/" + max_val.ToString();
                        Singleton<ResidentManager>.Instance.SetLoadingMessage(MS);
                    },
                    () => {
                        Singleton<ResidentManager>.Instance.SetLoadingMessage("Loading...");
                    }
                );
                StartCoroutine( coroutine );

                // Waits for the master hash post-processing to finish before reading the fresh
                // master data.
                while( MMCommons.IsRunningPostProcess_GetMasterHashCheck() == true ) {
                    yield return new WaitForSeconds(0.016f);
                }

                {
                    //次エリアへ
                    var recs = ClientData.GetQuestMaster();
                    MasterDataRTD.QuestMaster NextQuest = null;
                    for ( var i = 0 ; i < recs.Length ; ++i ) {
                        // Re-reads the selected quest from the refreshed master by matching ID; if
                        // no record matches, m_SelectedQuest becomes null.
                        if ( recs[i].id == ClientData.m_SelectedQuest.id ) {
                            NextQuest = recs[i];
                            break;
                        }
                    }
                    ClientData.m_SelectedQuest = NextQuest;

                    //プレイヤーマスタデータ取得
                    Singleton<ComManager>.Instance.GetLevelDataMaster(ClientData.m_SelectedQuest.id, false);
                    while (!Singleton<ComManager>.Instance.m_CoroutineDownloadEnd) {
                        yield return new WaitForSeconds(0.016f);
                    }
                }

                //プレイヤーデータ初期化
                ClientData.UpdatePlayerUnits();

                // 更新しないとaddExperienceが反映されずレベルが上がらない
                for ( int i = 0; i < ClientData.m_UnitParty.Count; i++ ) {
                    // isHelper is saved before SetMasterRecord and written back afterwards, so
                    // whatever SetMasterRecord leaves there is replaced by the original value.
                    if ( ClientData.m_UnitParty[i] != null && ClientData.m_UnitParty[i].unit != null ) {
                        bool Helper = ClientData.m_UnitParty[i].unit.isHelper;
                        ClientData.m_UnitParty[i].unit.SetMasterRecord();
                        ClientData.m_UnitParty[i].unit.isHelper = Helper;
                    }
                }

                //バトルクエストデータ作り直し
                ClientData.CreateBattleParty();

                //クエスト選択データ作り直し
                ClientData.SetupChooseQuest();
                
                // Undoes the earlier hierarchy increment and sets the next-hierarchy flag again,
                // so the reloaded scene repeats the same step. Otherwise the restore data is
                // cleared.
                if(isQuestNextHierarchy) {
                    ClientData.m_QuestHierarchy --;
                    ClientData.m_QuestNextHierarchy = true;
                } else  {
                    SaveDataManager.SaveFuncGameRestoreClear();
                }
                
                // ロードしたアセットバンドルのパーツを破棄する
                ClearAssetBundleData();
                
                // レベル再ロード
                SceneManager.ChangeScene( GlobalDefines.SCENE_INDEX.MAIN_GAME, false);
                break;
            }
        }

    }
    // バトル開始
    // これを呼び出す前に、この参照情報をセットしておく
    // 参照情報は、下記の通信コマンドの通信が成功した際に通信結果として得る情報になる
    // →ClientData.SetupChooseQuest();
    public void StartGame() {

        // The state is set before the scene object is removed and level 1 is loaded additively.
        // Update then waits for the load and LevelLoader before building the field.
        StatusManager.Instance.CurrentGameState = GameState.GameStateGameStart;

        GameObject old = GameObject.Find("/SceneLocal");
        if( old ) {
            Destroy( old );
        }
        Application.LoadLevelAdditive(1);
    }

    /// <summary>
    /// タイトルメニューへ戻る
    /// </summary>
    public void StartTitleMenu() {
        // Setting GameStateTitleStart makes Update, once the scene load ends, reload the save data
        // and restart bundle loading.
        StatusManager.Instance.CurrentGameState = GameState.GameStateTitleStart;

        ClearAssetBundleData();

        Resources.UnloadUnusedAssets();
        // Collecting, waiting for finalizers and collecting again also frees objects released by
        // finalizers in the first pass.
        System.GC.Collect();
        System.GC.WaitForPendingFinalizers();
        System.GC.Collect();

        SceneManager.ChangeScene( GlobalDefines.SCENE_INDEX.MAIN_MENU, false);
    }

    bool isTutorial { get { return ClientData.IsTutorialQuest(); } }

    /// <summary>
    /// 敵キャラバンドルアセットを返す
    /// ※注：LoadEnemyAssetBundleによるアセットロードが終わっていなえればNull返却
    /// </summary>
    /// <returns></returns>
    public AssetBundle GetEnemyAssetBundle(string name)
    {
        // ロード終了してないときはnull
        if (m_EnemyAssetList != null)
        {
            // A linear search by bundle name. It returns null when the enemy load has not run,
            // after ClearAssetBundleData, or when no bundle has that name.
            for (int i = 0; i < m_EnemyAssetList.Count; i++)
            {
                if (m_EnemyAssetList[i] != null)
                {
                    if (m_EnemyAssetList[i].name.Equals(name))
                    {
                        return m_EnemyAssetList[i];
                    }
                }
            }
        }

        return null;
    }

    /// <summary>
    /// ロードしたアセットバンドルのパーツを破棄する
    /// </summary>
    public void ClearAssetBundleData()
    {
        // 敵キャラクター
        if (m_EnemyAssetList != null) {
            for (int i = 0; i < m_EnemyAssetList.Count; i++) {
                if( m_EnemyAssetList[i] != null ) {
                    // Unload(true) also destroys objects already loaded from each bundle. Nulling
                    // the list afterwards makes GetEnemyAssetBundle return null until the next
                    // enemy load.
                    m_EnemyAssetList[i].Unload(true);
                }
            }

            m_EnemyAssetList.Clear();
            m_EnemyAssetList = null;
        }
        Resources.UnloadUnusedAssets();

        //ユニークデータもクリア
        if (m_UniqueEnemyPrefabNameList != null) {
            m_UniqueEnemyPrefabNameList.Clear();
            m_UniqueEnemyPrefabNameList = null;
        }

        // プレイヤーユニット
        Singleton<AssetBundleLoader>.Instance.UnloadAsset_PlayerUnit( true );

        // マップ
        Singleton<AssetBundleLoader>.Instance.UnloadAssetMapAll();
    }

    /// <summary>
    /// 敵キャラアセットバンドルのロードが終わったかどうか
    /// </summary>
    public bool isFinishLoadBundle_Enemy {
        get{ return mb_LoadFinish_Enemy; }
    }
    public bool isFinishLoadBundle_Player
    {
        get { return mb_LoadFinish_Player; }
    }
    public bool isFinishLoadBundle_Audio
    {
        get { return mb_LoadFinish_Audio; }
    }
    public bool isFinishLoadBundle_Map {
        get { return mb_LoadFinish_Map; }
    }

    /// <summary>
    /// ラストクエストの敵を使いはたした際に出すダイアログ
    /// </summary>
    public void NextLastQuestEvent() {
        // count is the number of panels used. For example, with 10 panels of which 7 remain, count
        // is 3 and the message is LAST_QUEST_MSG_1 plus 2. Without a CommentManager the fallback
        // text is "Message_3".
        int count = Singleton<SelectPanelManager>.Instance.AllPanelNum() - Singleton<SelectPanelManager>.Instance.LastPanelNum();
        string message = "Message_" + count.ToString();
        if ( null != Singleton<CommentManager>.Instance ) {
            int id = (int)CommentManager.Message_Name.LAST_QUEST_MSG_1;
            id = id + count - 1;
            message = Singleton<CommentManager>.Instance.GetGuidMsgStr( (CommentManager.Message_Name)id );
        }

        // The dialog is kept in m_Dialog so the GameStateField branch of Update can act when it
        // closes; panel input stays off until then.
        m_Dialog = Dialog.Open1B_Direct(message,"BTN_OK",true);
        Singleton<SelectPanelManager>.Instance.DisableSelect();
    }

    /// <summary>
    /// 表示されているラストマスク機能のマスクを更新する
    /// </summary>
    public void UpdateScreenMask() {
        // まだ無効になっていたら
        if( !m_ScreenMask.enabled ) {
            // 有効化してゼロにしておく
            m_ScreenMask.enabled = true;
            // A mask shown for the first time starts fully transparent, so the fade begins from
            // zero.
            m_ScreenMask.alpha = 0.0f;
        }

        m_PassedTime = 0.0f;
        m_LastTime = 1.5f;
        m_AlphaFrom = m_ScreenMask.alpha;
        // The target alpha is the share of panels used. With 4 of 10 left, the target is 1 - 0.4 =
        // 0.6, reached over 1.5 s from the current alpha.
        m_AlphaTo = 1.0f - (float)Singleton<SelectPanelManager>.Instance.LastPanelNum() / (float)Singleton<SelectPanelManager>.Instance.AllPanelNum();
    }

	/// <summary>
	/// Drop data is sent before the drop manager unloads, and the quest results are saved last.
	/// </summary>
	private void QuestClearSetup() {

        // メニューをアンロード
        Singleton<BattleMenuManager>.Instance.Unload();
        // ドロップデータをサーバーに送る
        Singleton<DropManager>.Instance.SendDropData();

		Singleton<DropManager>.Instance.UnLoad();


        //このクエストで獲得したリザルト情報を保存しておく
        ClientData.NowQuestResultSave();
	}

    /// <summary>
    /// アンロード
    /// </summary>
    private void UnLoadGameResources() {
        // The battle, panel and comment managers unload first, then the party and player data,
        // then the cut-in bundles. A full memory release runs last.
        Singleton<BattleManager>.Instance.UnLoad();
        Singleton<LevelPanelManager>.Instance.UnLoad();
        Singleton<SelectPanelManager>.Instance.UnLoad();
        Singleton<CommentManager>.Instance.UnLoad();

        // 背景アニメーションオブジェクトをクリア
        BGAnimation.obj = null;

        Party.DestroyParty();
        PlayerData.EndInit();
        Singleton<CutinAssetBundleManager>.Instance.ReleaseAllAssetBundle();

        // メモリ解放
        Resources.UnloadUnusedAssets();
        System.GC.Collect();
        System.GC.WaitForPendingFinalizers();
        System.GC.Collect();
    }
    /// <summary>
    /// Runs only when restore data exists. It restores active and panel skills, then the party's
    /// passive skills from the saved game data.
    /// </summary>
    private void RestoreSkillData() {

        // 冒険再開データ存在するかチェック
        if(!SaveDataManager.CheckGameRestoreActive()) {
            return;
        }

        SaveGameRestore gameRes = SaveDataManager.m_GameRestore;
        Singleton<ActiveSkillManager>.Instance.RestoreActiveSkill();
        Singleton<PanelSkillManager>.Instance.RestorePanelSkill();
        PassiveSkillManager.ReStorePartySkill( gameRes );
    }
}
