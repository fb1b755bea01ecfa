/*
 * Loads and plays background music and sound effects from one persistent object, which creates two
 * looping BGM channels and sixteen SE channels as its children. BGM clips are kept per BGMID slot
 * along with the resource number loaded into each slot, so loaders can skip reloads and quest or
 * level changes can swap single slots and free the old clips. Playback respects the BGM and SE
 * options, which are read from m_YTData settings while Util.CheckNowSceneYorishiroTree reported
 * true at the last scene load. Update applies a silent-mode check and a BGM volume fade every
 * frame. Default clips are loaded only by SetUpResources, once sound bundle 0 exists.
 */
using UnityEngine;

//
//SE&BGMマネージャー
//
public class SoundManager : Singleton<SoundManager> {

    /// <summary> BGMサウンド </summary>
    /// <remarks> AssetBundle内のbgmリソース </remarks>
    [SerializeField]
    private AudioClip[] BGMAudioClips = new AudioClip[ (int)BGMID.BGMIDMax ];
    /// <summary> SEサウンド </summary>
    /// <remarks> AssetBundle内のseリソース </remarks>
    [SerializeField]
    private AudioClip[] SEAudioClips = new AudioClip[ (int)SEID.SEIDMax ];

    /// <remarks>
    ///  使用しているbgmリソース番号のテーブル。
    /// </remarks>
    private int[] m_BgmResIndex = new int[ (int)BGMID.BGMIDMax ];

    /// <summary>
    /// Resource number 0 marks a slot with nothing loaded. LoadBGM empties a slot when asked for
    /// it, and GetBGMResourceIdx returns it for out-of-range IDs.
    /// </summary>
    public const int BGM_RESIDX_NONE = 0;
    public const int SE_RESIDX_NONE = 0;

    //BGMのリソース番号
    public const int DEFAULT_BGM_RESIDX_TITLE = 1;
    public const int DEFAULT_BGM_RESIDX_FIELD = 2;
    public const int DEFAULT_BGM_RESIDX_BATTLE = 3;
    public const int DEFAULT_BGM_RESIDX_BOSS = 4;
    public const int DEFAULT_BGM_RESIDX_STAGECLEAR = 5;
    public const int DEFAULT_BGM_RESIDX_SETTING = 6;
    public const int DEFAULT_BGM_RESIDX_GAMEOVER = 7;

    /// <summary> 環境音のリソース番号 </summary>
    public const int BGM_RESIDX_ENVIRONMENT = 10;

    /// <summary> BGMの初期設定配列 </summary>
    private static int[] s_DefaultBgmTable =
    {
        DEFAULT_BGM_RESIDX_TITLE,
        DEFAULT_BGM_RESIDX_FIELD,
        DEFAULT_BGM_RESIDX_BATTLE,
        DEFAULT_BGM_RESIDX_STAGECLEAR,
        DEFAULT_BGM_RESIDX_SETTING,
        DEFAULT_BGM_RESIDX_GAMEOVER,
    };

	//全てのSEファイルの名前のリスト
	private static string[] SEFileNameList = new string[]
	{
		null,
		"sertd_01",
		"sertd_02",
		"sertd_03a",
		"sertd_04",
		"sertd_05",
		"sertd_06",
		"sertd_07",
        "sertd_08",
        "sertd_09",
        "sertd_10",
		"sertd_10",
		"sertd_11",
		"sertd_12",
		"sertd_13",
		"sertd_14get",
		"sertd_15dead",
		"sertd_16use",
	};


    /// <summary> BGMファイルの名前 </summary>
    public static readonly string BGMFileName = "bgm_rtd_";
    
    /// <summary> BGM変更の固定音量 </summary>
    private readonly float DEFAULT_BGM_VOLUME = 0.8f;


    /// <summary> SE変更の固定音量 </summary>
    private readonly float DEFAULT_SE_VOLUME = 0.8f;

    /// <summary> BGMのAudioSource </summary>
    private AudioSource[] BGMAudioSources;

    /// <summary> 再生するBGMのチャンネル数 </summary>
    private int BGMChannels = 2;

    /// <summary> SEのAudioSource </summary>
    private AudioSource[] SEAudioSources;

    /// <summary> 再生するSEのチャンネル数 </summary>
    private int SEChannels = 16;

    /// <summary> 再生中のBGM番号</summary>
    /// <remarks>
    /// 空のときはBGMIDMaxが入っている。
    /// </remarks>
    /// <see cref="BGMID.BGMIDMax" />
    public static BGMID PlaySound = BGMID.BGMIDMax;

    /// <summary> 再生開始リクエストの保存</summary>
    public static BGMID ReplaySound = BGMID.BGMIDMax;

    /// <summary>
    /// ロード済みかどうか
    /// </summary>
    [HideInInspector]
    public bool mb_SetUp = false;

    /// <summary> 使用中のBGMリソース番号を取得する </summary>
    /// <param name="bgmIdx"> BGM種別 </param>
    /// <returns>リソースの番号</returns>
    public int GetBGMResourceIdx(BGMID bgmIdx)
    {
        int idx = (int)bgmIdx;

        // This is bounds-checked, unlike LoadBGM, so an out-of-range ID reads as nothing loaded.
        if (idx >= 0 && idx < m_BgmResIndex.Length)
        {
            return m_BgmResIndex[idx];
        }

        return BGM_RESIDX_NONE;
    }

    /// <summary> BGMファイルを読み込む </summary>
    /// <param name="bgmIdx"> BGM種別 </param>
    /// <param name="resourceIdx">リソースの番号</param>
    /// <remarks>
    ///  既に同じ内容をロード済みだったら再ロードしない。
    /// </remarks>
    public void LoadBGM(BGMID bgmIdx, int resourceIdx)
    {
        int idx = (int)bgmIdx;

        // Resource 0 empties the slot. Any other number loads only when the slot records a
        // different number or its clip is still null.
        if (resourceIdx == BGM_RESIDX_NONE)
        {
            // リソース読込なし

            BGMAudioClips[idx] = null;
            m_BgmResIndex[idx] = resourceIdx;
        }
        else if (m_BgmResIndex[idx] != resourceIdx ||
                    (resourceIdx != BGM_RESIDX_NONE && BGMAudioClips[idx] == null))
        {
            // The number is recorded even if the helper returns no clip, and the null clip makes
            // the next call try again.
            BGMAudioClips[idx] = AudioClipLoadHelper.GetBgmResource(resourceIdx);
            m_BgmResIndex[idx] = resourceIdx;
        }
    }

    /// <summary> BGMファイルをResources上から読み込む </summary>
    /// <param name="bgmIdx"> BGM種別 </param>
    /// <param name="resourceIdx">リソースの番号</param>
    /// <remarks>
    ///  既に同じ内容をロード済みだったら再ロードしない。
    /// </remarks>
    public void LoadBGM_FromResources(BGMID bgmIdx, int resourceIdx)
    {
        int idx = (int)bgmIdx;

        if( resourceIdx == BGM_RESIDX_NONE )
        {
            // リソース読込なし

            BGMAudioClips[idx] = null;
            m_BgmResIndex[idx] = resourceIdx;
        }
        else if( m_BgmResIndex[idx] != resourceIdx ||
         ( resourceIdx != BGM_RESIDX_NONE && BGMAudioClips[idx] == null ) )
        {
            // Resource 3 builds the path "Sound/BGM/bgm_rtd_03". When nothing is found there, the
            // slot keeps its old clip and number.
            AudioClip clip = Resources.Load("Sound/BGM/"+ BGMFileName + resourceIdx.ToString("00"), typeof(AudioClip)) as AudioClip;
            if( clip != null )
            {
                BGMAudioClips[idx] = clip;
                m_BgmResIndex[idx] = resourceIdx;
            }
        }
    }

    /// <summary> クエスト中のBGMファイルの読込(時間短縮用) </summary>
    /// <param name="fieldResIdx"> フィールド -> 戦闘切り替えBGM(フィールド) </param>
    /// <param name="battleResIdx"> フィールド -> 戦闘切り替えBGM(戦闘) </param>
    /// <remarks>
    ///  ここで変更するBGMは、フィールドと戦闘で使用するBGMだけ。
    /// </remarks>
    public void LoadQuestBGM(int fieldResIdx, int battleResIdx)
    {
        // Clears ReplaySound too, so RePlayBGM won't restart the music that played before the
        // quest.
        StopAllBGM(true);

        bool fieldReload = false;
        bool battleReload = false;
        if (m_BgmResIndex[(int)BGMID.BGMIDField] != fieldResIdx)
        {
            fieldReload = true;
        }
        if (m_BgmResIndex[(int)BGMID.BGMIDBattle] != battleResIdx)
        {
            battleReload = true;
        }

        // Unchanged slots keep their clips. Any change unhooks the clips from the BGM sources and
        // empties the changed slots, so UnloadUnusedAssets can free the old audio before LoadBGM
        // fetches the new clips.
        if (fieldReload || battleReload)
        {
            // フィールドか戦闘か差し替えるのでBGMは全とっかえ

            ClearAudioClip();

            if (fieldReload)
            {
                BGMAudioClips[(int)BGMID.BGMIDField] = null;
                m_BgmResIndex[(int)BGMID.BGMIDField] = BGM_RESIDX_NONE;
            }

            if (battleReload)
            {
                BGMAudioClips[(int)BGMID.BGMIDBattle] = null;
                m_BgmResIndex[(int)BGMID.BGMIDBattle] = BGM_RESIDX_NONE;
            }

            Resources.UnloadUnusedAssets();

        }

        // For a slot that didn't change and still holds its clip, LoadBGM does nothing.
        LoadBGM(BGMID.BGMIDField, fieldResIdx);
        LoadBGM(BGMID.BGMIDBattle, battleResIdx);
    }

    /// <summary> BGMを交換する </summary>
    /// <param name="bgmIdx"></param>
    /// <param name="resourceIdx"></param>
    /// <remarks>
    /// 鎮守の森で、フィールドBGMを付け替えるときに使う。
    /// 再生中のBGMを停止しておいて、BGMを取り替え、リソースの開放をかけて、再度ロードして、差し替える。
    /// </remarks>
    public void ChangeBGM(BGMID bgmIdx, int resourceIdx)
    {
        if ((int)bgmIdx < 0 || m_BgmResIndex.Length <= (int)bgmIdx)
        {
            return;
        }

        // Asking for the resource already recorded for the slot leaves playback and clips
        // untouched.
        if (resourceIdx != m_BgmResIndex[(int)bgmIdx])
        {
            StopAllBGM(true);

            // Order matters here: the sources and the slot must drop the old clip before
            // UnloadUnusedAssets, otherwise it stays referenced and isn't freed.
            ClearAudioClip();

            BGMAudioClips[(int)bgmIdx] = null;
            m_BgmResIndex[(int)bgmIdx] = BGM_RESIDX_NONE;

            Resources.UnloadUnusedAssets();

            LoadBGM(bgmIdx, resourceIdx);
        }
    }

    /// <summary>
    /// BGMのロード
    /// </summary>
    private void LoadAllBGM()
    {
        for (int i = 0; i < (int)BGMID.BGMIDMax; ++i)
        {
            if (BGMAudioClips[i] != null)
            {
                continue;
            }

            // s_DefaultBgmTable lists its six entries in BGMID order, so slot i gets its default
            // resource: BGMIDStageClear (3) gets 5. DEFAULT_BGM_RESIDX_BOSS isn't in the table.
            // Slots that already hold a clip keep it.
            LoadBGM((BGMID)i, s_DefaultBgmTable[i]);
        }
    }

    /// <summary>
    /// SEのロード
    /// </summary>
    private void LoadAllSE()
    {
        for (int i = 0; i < (int)SEID.SEIDMax; ++i)
        {
            if (SEAudioClips[i] != null)
            {
                continue;
            }

            // SEID i maps to resource number i + 1, matching SEFileNameList, whose index 0 is
            // null. SEIDButtonOK (0) loads resource 1.
            SEAudioClips[i] = AudioClipLoadHelper.GetSeResource( i + 1 );
        }
    }

    /// <summary>
    /// BGM用のAudioSorceをつくる
    /// </summary>
    private void CreateBGMAudioSources()
    {
        BGMAudioSources = new AudioSource[BGMChannels];
        for (int i = 0; i < BGMChannels; i++)
        {
            //BGMをループさせるか
            GameObject oBGMSource=new GameObject("BGMSource");
            // Parenting to this object means DontDestroyOnLoad in Awake keeps the sources across
            // scene loads. They stay disabled until a play call enables them.
            oBGMSource.transform.parent=gameObject.transform;
            AudioSource audioSource = oBGMSource.AddComponent<AudioSource>();
            audioSource.loop = true;
            audioSource.playOnAwake = false;
            audioSource.enabled = false;
            BGMAudioSources[i] = audioSource;
        }
    }

    /// <summary>
    /// SE用のAudioSorceをつくる
    /// </summary>
    private void CreateSEAudioSources()
    {
        SEAudioSources = new AudioSource[SEChannels];
        for (int i = 0; i < SEChannels; i++)
        {
            GameObject oSESource = new GameObject("SESource");
            oSESource.transform.parent = gameObject.transform;
            AudioSource audioSource = oSESource.AddComponent<AudioSource>();
            audioSource.playOnAwake = false;
            audioSource.enabled = false;
            SEAudioSources[i] = audioSource;
        }
    }

    /// <summary> シーン読み込み前のセットアップ </summary>
    protected override void Awake()
    {
        // The cast makes the comparison use Unity's overloaded null check, so a destroyed instance
        // counts as absent. When a live instance exists, this duplicate destroys itself before
        // base.Awake or creating any source.
        if( ( UnityEngine.Object )( SoundManager.Instance ) != null )
        {
        	// すでに、つくられていたら破棄
            UnityEngine.Object.Destroy( gameObject );
            return;
        }

        base.Awake();

        mb_SetUp = false;

        //SEとBGMのソースを作成
        CreateBGMAudioSources();

        CreateSEAudioSources();

        Object.DontDestroyOnLoad(gameObject);

        CheckSilentMode();

        // Starts with no BGM fade pending.
        ClearFade(m_FadeParamBGM);
    }


    /// <summary>
    /// サイレントモードの確認とBGMフェードの更新
    /// </summary>
    void Update()
    {
        CheckSilentMode();

        float volume = 0f;
        // The fade value is relative (0..1) and is scaled by the default volume: halfway through a
        // fade-in gives 0.5 × 0.8 = 0.4. Silent mode forces 0.
        if (IsPlayingFadeBGM() && UpdateFadeVolume(m_FadeParamBGM, out volume))
        {
            volume = (mb_SilentMode) ? 0f : volume * DEFAULT_BGM_VOLUME;
            SetBgmVolume(volume);
        }
    }

    private bool mb_SilentMode = false;
    public bool mb_CheckSilentMode = false;

    private void CheckSilentMode()
    {
        // Acts only when the silent state changes: entering silent mode sets BGM and SE to 0, and
        // leaving it restores both to 0.8. Because mb_SilentMode starts false, nothing changes
        // until the device first reports silent.
        if (mb_CheckSilentMode)
        {
            float bgmVolume = 0f;
            float seVolume = 0f;

            bool silentMode = AndroidDeviceInfo.Instance.IsSilentMode();
            if (mb_SilentMode != silentMode)
            {
                mb_SilentMode = silentMode;
                if (false == mb_SilentMode)
                {
                    bgmVolume = DEFAULT_BGM_VOLUME;
                    seVolume = DEFAULT_SE_VOLUME;
                }

                SetBgmVolume(bgmVolume);
                SetSeVolume(seVolume);
            }
        }
    }

    /// <summary> アプリケーション一時停止時処理 </summary>
    private void OnApplicationPause( bool pauseStatus )
    {
    }

    /// <summary> リソースのロード </summary>
    public void SetUpResources()
    {
        // すでに読んじゃっていたら何もしない
        if( mb_SetUp == true )
        {
            return;
        }

        // サウンドバンドルのチェック
        AssetBundle soundAssetBundle = AssetBundleLoader.Instance.GetSoundAssetBundle(0);
        // Without sound bundle 0 this returns before mb_SetUp is set, so a later call retries. The
        // bundle is only checked for presence here.
        if( soundAssetBundle == null )
        {
            return;
        }

        LoadAllBGM();
        LoadAllSE();

        mb_SetUp = true;
    }

    //--------------------------------------
    //BGM
    //--------------------------------------
    /// <summary> BGMの再生 </summary>
    /// <param name="bgmID"> BGM種別</param>
    /// <returns>再生したソース</returns>
    /// <remarks>
    /// 空いているソースを探して再生させます。
    /// 同じBGMの再生開始リクエストが来たら無視する。
    /// </remarks>
    public AudioSource PlayBGM(BGMID bgmID)
    {
        // With BGM switched off the request is still recorded, so RePlayBGM can start it once the
        // option is back on. While PlaySound holds that ID, a repeated PlayBGM for it returns
        // null.
        if( GetOptionBGM() == false )
        {
            PlaySound = bgmID;
            ReplaySound = bgmID;
            return null;
        }


        // A request for the BGM already marked as playing returns null without restarting it.
        if (PlaySound == bgmID)
        {
            // 再生リクエストが同じ場合無視する。
            return null;
        }

        // Always gets channel 0, so a new BGM or jingle replaces what channel 0 was playing. The
        // second BGM channel only receives volume and stop calls.
        AudioSource audioSource = GetBGMAvailableAudioSource();

        if (audioSource != null)
        {
            int idx = (int)bgmID;

            // Without a loaded clip nothing plays and PlaySound isn't updated, but the source is
            // still returned.
            if (idx < BGMAudioClips.Length && BGMAudioClips[idx] != null)
            {
                audioSource.clip = BGMAudioClips[idx];
                audioSource.enabled = true;
                audioSource.Play();
                audioSource.loop = true;

                PlaySound = bgmID;
                ReplaySound = bgmID;

                // 音量固定
                audioSource.volume = mb_SilentMode ? 0f : DEFAULT_BGM_VOLUME;
                // Starting a BGM cancels any fade and fixes the volume at 0.8, or 0 in silent
                // mode.
                ClearFade(m_FadeParamBGM);
            }
        }

        return audioSource;
    }

    /// <summary>
    /// BGMの再生
    /// </summary>
    public void RePlayBGM()
    {
        if (GetOptionBGM() == false)
        {
            return;
        }

        AudioSource audioSource = GetBGMAvailableAudioSource();

        if (audioSource != null)
        {
            // Restarts the last requested BGM, and PlaySound isn't set here. After
            // StopAllBGM(true), ReplaySound is BGMIDMax, which fails the index check, so nothing
            // plays.
            int idx = (int)ReplaySound;

            if (idx < (int)BGMID.BGMIDMax && BGMAudioClips[idx] != null)
            {
                audioSource.clip = BGMAudioClips[idx];
                audioSource.loop = true;
                audioSource.enabled = true;
                audioSource.Play();
                // 音量固定
                audioSource.volume = mb_SilentMode ? 0f : DEFAULT_BGM_VOLUME;
				ClearFade(m_FadeParamBGM);
            }
        }
    }

    /// <summary>
    /// ジングルBGMの再生
    /// </summary>
    /// <param name="bgmID"></param>
    public AudioSource PlayJingle(BGMID bgmID)
    {
        //未ロード時にリソース読みに行かない
        if (mb_SetUp)
        {
            // Jingles need SetUpResources to have finished; before that the call returns null and
            // leaves playback alone.
            if (GetOptionBGM() == false)
            {
                return null;
            }

            AudioSource audioSource = GetBGMAvailableAudioSource();

            if (audioSource != null)
            {
                audioSource.clip = BGMAudioClips[(int)bgmID];
                audioSource.loop = false;
                audioSource.enabled = true;
                audioSource.Play();
                // 音量固定
                audioSource.volume = mb_SilentMode ? 0f: DEFAULT_BGM_VOLUME;
                // PlaySound is cleared but ReplaySound keeps the interrupted BGM. RePlayBGM can
                // then resume it after the non-looping jingle, and PlayBGM won't ignore it as a
                // duplicate.
                PlaySound = BGMID.BGMIDMax;
				ClearFade(m_FadeParamBGM);
            }

            return audioSource;
        }
        else
        {
            return null;
        }
    }

    /// <summary> BGM再生に使う空いているAudioSourceの検索 </summary>
    /// <returns>適当なAudioSource</returns>
    private AudioSource GetBGMAvailableAudioSource()
    {
        return BGMAudioSources[0];
    }

    //--------------------------------------
    //SE
    //--------------------------------------
    /// <summary>
    /// SEの再生
    /// </summary>
    /// <param name="seID"></param>
    /// <returns>再生を行ったAudioSource</returns>
    /// <remarks>
    /// 空いているソースを探して再生させます。
    /// </remarks>
    public AudioSource PlaySE(SEID seID)
    {
        if (GetOptionSE() == false)
        {
            return null;
        }

        // Takes the first idle channel in array order. When all sixteen are busy, the effect is
        // dropped and null is returned.
        AudioSource audioSource = GetSEFreeAudioSource();

        if (audioSource != null)
        {
            audioSource.clip = SEAudioClips[(int)seID];
            audioSource.enabled = true;
            audioSource.Play();
        }

        return audioSource;
    }

    /// <summary> 再生に使う空いているAudioSourceの検索 </summary>
    /// <returns>適当なAudioSource</returns>
    AudioSource GetSEFreeAudioSource()
    {
        for (int i = 0; i < SEChannels; i++)
        {
            if (SEAudioSources[i].isPlaying == false)
            {
                return SEAudioSources[i];
            }
        }

        return null;
    }

    /// <summary>
    /// SE再生用のAudioSourceをすべて停止する
    /// </summary>
    public void StopAllSE()
    {
        for (int i = 0; i < SEChannels; i++)
        {
            if (SEAudioSources[i].isPlaying == true)
            {
                SEAudioSources[i].Stop();
            }
        }
    }

    /// <summary>
    /// BGM再生用のAudioSourceをすべて停止する
    /// </summary>
    /// <remarks>
    ///  リプレイ用の情報は残す。
    /// </remarks>
    public void StopAllBGM()
    {
        // Keeps ReplaySound, so a later RePlayBGM resumes the stopped music.
        StopAllBGM(false);
    }

    /// <summary>
    /// BGM再生用のAudioSourceをすべて停止する
    /// </summary>
    /// <param name="clearReplay">=true・・BGMリプレイ防止のため消去する。</param>
    public void StopAllBGM(bool clearReplay)
    {
        for (int i = 0; i < BGMChannels; i++)
        {
            if (BGMAudioSources[i].isPlaying == true)
            {
                BGMAudioSources[i].Stop();
                BGMAudioSources[i].enabled = false;
            }
        }

        // Resetting PlaySound lets the next PlayBGM start any ID, even the same one.
        PlaySound = BGMID.BGMIDMax;

        // BGMリプレイ防止のため クリアする場合
        if (clearReplay)
        {
            ReplaySound = BGMID.BGMIDMax;
        }
    }

    /// <summary>
    /// BGM再生用のAudioクリップをすべて解放する
    /// </summary>
    public void ClearAudioClip()
    {
        for ( int i = 0; i < BGMChannels; i++ )
        {
            if ( BGMAudioSources[ i ].isPlaying == true )
            {
                BGMAudioSources[ i ].Stop();
                BGMAudioSources[ i ].enabled = false;
            }
            // Dropping each source's clip reference is what lets UnloadUnusedAssets in ChangeBGM
            // and LoadQuestBGM release the old BGM.
            BGMAudioSources[ i ].clip = null;
        }
    }

    /// <summary>
    /// BGMのボリュームをセットする
    /// </summary>
    /// <param name="vol"></param>
    private void SetBgmVolume( float vol )
    {
        if( BGMAudioSources == null ) return;

        for( int i = 0; i < BGMChannels; i++ )
        {
            AudioSource audioSource = BGMAudioSources[ i ];
            // Goes through the source's .audio shortcut, which on these one-source objects is that
            // same AudioSource.
            if( audioSource != null ) BGMAudioSources[ i ].audio.volume = vol;
        }
    }

    /// <summary>
    /// BGMのボリュームをとってくる
    /// </summary>
    /// <returns></returns>
    private float GetBgmVolume()
    {
        float vol = 0f;

        if( BGMAudioSources != null )
        {
            for( int i = 0; i < BGMChannels; i++ )
            {
                AudioSource audioSource = BGMAudioSources[ i ];
                if( null != audioSource )
                {
                    // Reports the first existing channel's volume, or 0 when there is none.
                    vol = BGMAudioSources[ i ].audio.volume;
                    break;
                }
            }
        }

        return vol;
    }

    /// <summary>
    /// SEのボリュームをセットする
    /// </summary>
    /// <param name="vol"></param>
    private void SetSeVolume( float vol )
    {
        if( SEAudioSources == null ) return;

        for( int i = 0; i < SEChannels; i++ )
        {
            AudioSource audioSource = SEAudioSources[ i ];
            if( audioSource != null ) SEAudioSources[ i ].audio.volume = vol;
        }
    }

    public void DampBgmResources()
    {
    }

    public void DampSeResources()
    {
    }

    public void AudioClipManagerCheck()
    {
    }

    /// <summary> 寄代の樹のシーンを読み込み中か </summary>
    private bool mb_NowLoadedYTScene = false;    

    private void OnLevelWasLoaded( int level )
    {
        // The flag changes only on scene loads, so it stays false until the first OnLevelWasLoaded
        // call.
        if( Util.CheckNowSceneYorishiroTree() == true ) mb_NowLoadedYTScene = true;
        else mb_NowLoadedYTScene = false;
    }

    public bool GetOptionBGM()
    {
        if( mb_NowLoadedYTScene == true )
        {
            return SaveDataManager.m_YTData.m_YTBGM;
        }
        else
        {
            return SaveDataManager.m_BGM;
        }
    }

    public bool GetOptionSE()
    {
        if( mb_NowLoadedYTScene == true )
        {
            return SaveDataManager.m_YTData.m_YTSE;
        }
        else
        {
            return SaveDataManager.m_SE;
        }
    }

    /// <summary> ボリュームフェード管理用パラメータ </summary>
    private class VolumeFadeParam
    {
        /// <summary> フェード中 </summary>
        public bool playingFade;

        /// <summary> 経過時間 </summary>
        public float time;

        /// <summary> フェード時間 </summary>
        public float timeLimit;

        /// <summary> 始点 </summary>
        public float volumeStart;

        /// <summary> 終点 </summary>
        public float volumeEnd;
    }

    /// <summary> BGMフェード管理用パラメータ </summary>
    private VolumeFadeParam m_FadeParamBGM = new VolumeFadeParam();

    /// <summary> フェードを止める </summary>
    /// <param name="param"></param>
    private void ClearFade(VolumeFadeParam param)
    {
        param.playingFade = false;
        param.time = 0f;
        param.timeLimit = 0f;
        param.volumeStart = 0f;
        param.volumeEnd = 0f;
    }

    /// <summary> フェードの計算 </summary>
    /// <param name="param">フェード管理用パラメータ</param>
    /// <param name="volume">現在の音量(戻し値)</param>
    /// <returns>計算が成功したかどうか</returns>
    private bool UpdateFadeVolume(VolumeFadeParam param, out float volume)
    {
        // Returns false only when no fade runs. With timeLimit 2 and 1 s elapsed the ratio is 0.5,
        // which gives 0.5 for a fade-in.
        if (param.playingFade == false)
        {
            volume = 0f;
            return false;
        }

        float ratio = 1f;
        param.time += Time.deltaTime;
        
        // On the frame the limit is reached, the ratio stays 1, so the end volume is returned
        // while playingFade clears, and Update still applies that last value. A limit of 0 ends on
        // the first update.
        if (param.timeLimit <= param.time)
        {
            param.playingFade = false;
        }
        else
        {
            ratio = param.time / param.timeLimit;
        }

        volume = Mathf.Lerp(param.volumeStart, param.volumeEnd, ratio);
        
        return true;
    }

    /// <summary> BGMボリュームフェードアウト開始 </summary>
    /// <param name="time">フェードアウト時間(秒で指定)</param>
    public void StartFadeOutBGM(float time)
    {
        if (GetOptionBGM() == false)
        {
            return;
        }

        VolumeFadeParam param = m_FadeParamBGM;
        // Fades the relative volume from 1 to 0. The source keeps playing at volume 0 afterwards,
        // and PlayBGM, RePlayBGM or PlayJingle cancels the fade.
        param.playingFade = true;
        param.time = 0f;
        param.timeLimit = time;
        param.volumeStart = 1f;
        param.volumeEnd = 0f;
    }

    /// <summary> BGMボリュームフェードイン開始 </summary>
    /// <param name="time">フェードイン時間(秒で指定)</param>
    public void StartFadeInBGM(float time)
    {
        if (GetOptionBGM() == false)
        {
            return;
        }

        VolumeFadeParam param = m_FadeParamBGM;
        param.playingFade = true;
        param.time = 0f;
        param.timeLimit = time;
        param.volumeStart = 0f;
        param.volumeEnd = 1f;
    }

    /// <summary> BGMフェード中かのチェック </summary>
    /// <returns>フェード中なら true</returns>
    public bool IsPlayingFadeBGM()
    {
        return m_FadeParamBGM.playingFade;
    }
    
    //********************************************
    // SE
    //********************************************
    public enum SEID
    {
        SEIDButtonOK,
        SEIDPanelSelect,
        SEIDPanelAlign,
        SEIDPanelPlace,
        SEIDRoadCreate,

        SEIDCharacterRun,

        SEIDPanelConnect,
        SEIDPanelConnectWeak,
        SEIDPanelDisconnect,

        SEIDPanelSend,

        SEIDLevelAddAttribute,

        SEIDAttackSlash,
        SEIDAttackBash,
        SEIDAttackFireBreath,

        SEIDGetTreasure,

        SEIDEnemyDead,

        SEIDSoulCount,

        /// <summary>
        /// SEIDMax (17) sizes SEAudioClips and bounds LoadAllSE and PlaySE indexing.
        /// </summary>
        SEIDMax,
    }

	//SEの名前をつける時に利用
	public static void GetSeFileName( ref string fileName, int resourceIdx )
	{
		// Out-of-range numbers give null, and number 0 hits the null first entry, so the first
		// real name sits at 1.
		if( resourceIdx < 0 || SEFileNameList.Length <= resourceIdx )
		{
			fileName = null;
			return;
		}

		fileName = SEFileNameList[resourceIdx];
	}

 
    //********************************************
    // BGM
    //********************************************
    public enum BGMID
    {
        BGMIDTitle = 0,
        BGMIDField,
        BGMIDBattle,
        BGMIDStageClear,
        BGMIDSetting,
        BGMIDGameOver,
        /// <summary>
        /// BGMIDMax (6) sizes the clip and resource arrays and marks "no BGM" in PlaySound and
        /// ReplaySound.
        /// </summary>
        BGMIDMax,
    }
}
