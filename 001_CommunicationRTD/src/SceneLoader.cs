/*
 * Loads a configured list of scenes additively on top of the current one and tidies the hierarchy
 * around the load. Before loading, every active root object is parented under a new "_Cache" root
 * and the scenes are requested by name. Afterwards, root objects whose names start with
 * "_SceneLoader" are destroyed and the cache's children are released back to the root. Update does
 * this once when automatic loading is on: it finishes at once outside play mode, or in play mode
 * through a coroutine that waits for Application.isLoadingLevel to clear. Static helpers also
 * group root objects under a "_Temporary" root, and Start scales a UIRoot's height on tall
 * screens.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// シーン名取得スクリプト
/// </summary>
public class SceneLoader : MonoBehaviour
{
    [System.Serializable]
    public class SceneData : IComparable
    {
        public string SceneName;	 //!< シーン名
        /// <summary>
        /// Entries with this set are skipped by LoadSceneAllBefore, so this component never loads
        /// them.
        /// </summary>
        public bool UnityEditorOnly;   //!< 読み込むか否か
        /// <summary>
        /// Orders entries by SceneName with string.CompareTo, which is culture-sensitive;
        /// LoadSceneSort relies on it, and comparing against anything but a SceneData throws
        /// InvalidCastException.
        /// </summary>
        public int CompareTo(object obj) 
        {
            return this.SceneName.CompareTo(((SceneData)obj).SceneName);
        }
    }

    //////////////////////////////////////////////////////////////////////////////
    // Member
    //////////////////////////////////////////////////////////////////////////////
    //! 共通で読むシーンのパス
    static readonly string[] PATH_COMMON_SCENE = {
		"Scene/Common/CommonScene.unity",
    };

    public UIRoot m_UIRoot;
    public bool m_LoadingCommonScene = true;
    public bool m_AutoLoadingAllScene;	//!< AllSceneを読み込むかどうか
    /// <summary>
    /// Must be assigned: LoadSceneAllBefore reads its Length first, and an empty array makes it
    /// return 0 without touching the scene.
    /// </summary>
    public SceneData[] m_LoadScene;	//!< 読み込むシーン

    const string NAME_TEMP = "_Temporary";
    const string NAME_SCENELOADER = "_SceneLoader";
    protected const string NAME_CACHE = "_Cache";

    static private string EditorPath = "Assets/";
    /// <summary>
    /// Static, so every SceneLoader shares it and the last Initialize call wins.
    /// </summary>
    static public string ScenePath = null;
    public string m_SceneFolderPath = "Scenes";

    bool m_IsLoaded = false;

    //##################################################
    /// <summary>
    /// 初期化
    /// </summary>
    //##################################################
    public void Initialize()
    {
        //----- パス取得 -----
        int p = Application.dataPath.LastIndexOf("/");
        //Assetフォルダだった場合
        EditorPath = null;
        // If dataPath ends with a slash, the last slash is its final character, so the search
        // steps back to the one before it and no slash is appended. Examples: "/proj/Assets" gives
        // "Assets/", and "/proj/Assets/" gives "Assets/" plus null, also "Assets/"; ScenePath then
        // becomes "Assets/Scenes" with the default folder.
        if ( Application.dataPath.Length <= p + 1 )
        {
            p = Application.dataPath.LastIndexOf("/", p-1); 
        }
        else
        {
            EditorPath = "/";
        }

        EditorPath = Application.dataPath.Substring(p + 1) + EditorPath;
        
		ScenePath = EditorPath + m_SceneFolderPath;		
    }

    //##################################################
    /// <summary>
    /// コンポーネントの起動
    /// </summary>
    //##################################################
    void Awake()
    {
        Initialize();
    }

    //##################################################
    /// <summary>
    /// はじまりの１フレーム
    /// </summary>
    //##################################################
    void Start()
    {
        if (m_UIRoot != null)
        {
            // Compares the height-to-width ratio against 1.5. On a taller screen the UIRoot height
            // is scaled from a 640 base width, e.g. 640x1136 gives a ratio of 1.775 and a
            // manualHeight of 1136; other ratios leave it unchanged.
            float HW_ratio = (float)Screen.height / (float)Screen.width;
            if (HW_ratio > 1.5f) {
                float adjusted = 640.0f * HW_ratio;
                m_UIRoot.manualHeight = (int)adjusted;
            }
        }

        // Without automatic loading this loader has no further work and removes itself.
        if (!m_AutoLoadingAllScene)
        {
            Destroy(gameObject);
        }
    }

    //##################################################
    /// <summary>
    /// 処理
    /// </summary>
    //##################################################
    void Update()
    {
        if (!m_IsLoaded && m_AutoLoadingAllScene)
        {
            int ret = LoadSceneAllBefore(true);	//!< ローディング中に共通シーンを読み込む

            switch (ret)
            {
                case 0:
                    //None
                    break;
                case 1:
                    LoadSceneAllAfter();
                    break;
                case -1:
                    StartCoroutine(WaitLoading());
                    break;
            }
            m_IsLoaded = true;
            // The object is destroyed here only when no coroutine is pending, because destroying
            // it would stop the WaitLoading coroutine running on it; that coroutine destroys the
            // object itself when done.
            if (ret != -1)
            {
                Destroy(gameObject);
            }
        }
    }

    private IEnumerator WaitLoading()
    {
        //----- ロードされるまで待機 -----
        while (Application.isLoadingLevel)
        {
            yield return 0;
        }
        LoadSceneAllAfter();		//!< 完了後の処理
        // LoadSceneAllAfter may DestroyImmediate this object when it is a root named with the
        // "_SceneLoader" prefix, so Unity's destroyed-object check avoids a second Destroy.
        if (this)
        {
            Destroy(gameObject);
        }
    }

    /// <summary>
    /// テンポラリ削除
    /// </summary>
    public void ClearTemporary()
    {
        //検索
        GameObject[] t_objs = (GameObject[])GameObject.FindObjectsOfType(typeof(GameObject));
        foreach(GameObject t_obj in t_objs)
        {
            //親がない存在に存在するオブジェクトを対象とする
            if (t_obj.name.Equals(NAME_TEMP) && !t_obj.transform.parent)
            {
                // Only the first parentless "_Temporary" object is destroyed; DestroyImmediate
                // also takes the objects grouped under it by MakeTemporary.
                DestroyImmediate(t_obj);
                break;
            }
        }
    }

    /// <summary>
    /// テンポラリ指定
    /// </summary>
    public static GameObject MakeTemporary(GameObject myObj, GameObject cache, bool isDeleteSceneLoader)
    {
        // Every active root object is grouped under one new "_Temporary" root, except cache and
        // myObj. With isDeleteSceneLoader, root objects that hold a SceneLoader are destroyed
        // instead. Null is returned when nothing qualifies, so no empty root is created.
        GameObject[] t_objs = (GameObject[])GameObject.FindObjectsOfType(typeof(GameObject));
        List<GameObject> t_objList = new List<GameObject>(t_objs.Length);
        List<GameObject> t_destObjList = new List<GameObject>();
        GameObject t_temporary = null;

        //存在するのはルートの物だけなので考慮しない
        foreach (GameObject t_obj in t_objs)
        {
            Transform t_tr = t_obj.transform;

            //自分自身の物なら、最初からDontDestroyOnLoadされているので、テンポラリから除外する
            if (cache && cache.Equals(t_obj))
            {
                continue;
            }
            //親がある場合は、ルートに存在するオブジェクトが持つ
            if (t_tr.parent)
            {
                continue;
            }
            //指定したテンポラリの物なら、テンポラリから除外する
            if (myObj && t_obj.Equals(myObj))
            {
                continue;
            }
            //SceneLoaderが指定したら削除するとき
            if (isDeleteSceneLoader && t_obj.GetComponent<SceneLoader>())
            {
                t_destObjList.Add(t_obj);
            }
            //テンポラリ
            else
            {
                t_objList.Add(t_obj);
            }
        }

        //対象が存在しているならば
        if (t_objList.Count > 0 || t_destObjList.Count > 0)
        {
            //テンポラリを生成
            t_temporary = new GameObject(NAME_TEMP);
            Transform t_parent = t_temporary.transform;

            //指定があるものは削除
            foreach(GameObject t_destObj in t_destObjList)
            {
                DestroyImmediate(t_destObj);
            }

            //テンポラリの子に設定する
            foreach (GameObject t_Item in t_objList)
            {
                t_Item.transform.parent = t_parent;
            }
        }

        return t_temporary;
    }

    //##################################################
    /// <summary>
    /// すべてのシーンを読み込む
    /// </summary>
    /// <param name="isLoadingCommon"> 共通シーンのロードをする/しないのフラグ </param>
    //##################################################
    public void LoadSceneAll(bool isLoadingCommon)
    {
        // Runs both halves without the wait that Update inserts while Application.isLoadingLevel
        // is true.
        LoadSceneAllBefore(isLoadingCommon);
        LoadSceneAllAfter();
    }

    //##################################################
    /// <summary>
    /// すべてのシーンを読み込む 前半部分
    /// </summary>
    /// <param name="isLoadingCommon"> 共通シーンのロードをする/しないのフラグ </param>
    //##################################################
    protected int LoadSceneAllBefore(bool isLoadingCommon)
    {
        //----- ロードするシーンが未指定の場合はリターン -----
        if (m_LoadScene.Length == 0) return 0;

        // Scenes are only requested in play mode; in the editor the paths are built but nothing is
        // loaded.
        bool isPlaying = Application.isPlaying;

        //現行オブジェクトをキャッシュ
        GameObject t_cache = PushCurrentSceneObject();

        string t_path = string.Empty;
        ArrayList t_loadPath = new ArrayList(m_LoadScene.Length);
        ArrayList t_List = new ArrayList(m_LoadScene.Length);

        //----- シーンをロード -----
        foreach (SceneData t_scene in m_LoadScene)
        {
            //----- クラスがnull ないしは、名前がない場合 -----
            if (t_scene == null || t_scene.SceneName.Length == 0)
            {
                continue;
            }

            //----- UnityEditorで読み込むかどうか指定されている場合 -----
            if (t_scene.UnityEditorOnly)
            {
                continue;
            }

            //----- パスを創る -----
            t_path = m_SceneFolderPath + "/" + t_scene.SceneName + ".unity";

            //----- 再生中の場合 -----
            if (isPlaying)
            {
                // LoadLevelAdditive takes a scene name, so the folder and extension are stripped:
                // "Scenes/Title.unity" becomes "Title".
                t_path = t_path.Substring(t_path.LastIndexOf("/") + 1).Replace(".unity", string.Empty);
                Application.LoadLevelAdditive(t_path);
                t_loadPath.Add(t_path);
            }

            //----- 対象を検索 -----
            GameObject[] t_objs = (GameObject[])GameObject.FindObjectsOfType(typeof(GameObject));
            foreach (GameObject t_obj in t_objs)
            {
                if (null != t_obj.transform.parent)
                {
                    continue;
                }
                if (-1 < t_List.IndexOf(t_obj.name))
                {
                    continue;
                }

                t_List.Add(t_obj.name);
            }
        }


        //共通シーン
        if (isLoadingCommon)
        {
            foreach (string str in PATH_COMMON_SCENE)
            {
                t_path = str;

                //再生中の場合
                if (isPlaying)
                {
                    t_path = t_path.Substring(t_path.LastIndexOf("/") + 1).Replace(".unity", string.Empty);
                    Application.LoadLevelAdditive(t_path);
                    t_loadPath.Add(t_path);
                }
            }
        }

        //親がない場合
        if (!transform.parent)
        {
            // Keeps this loader under the cache, so it is released back to the root with the
            // cached objects in LoadSceneAllAfter.
            transform.parent = t_cache.transform;
        }

        // Update reads this result: 0 means nothing was done. 1 means finish now (outside play
        // mode, where nothing was requested). -1 means scenes were requested and the caller waits
        // before calling LoadSceneAllAfter.
        return isPlaying ? -1 : 1;
    }
    //##################################################
    /// <summary>
    /// すべてのシーンを読み込む 後半部分
    /// </summary>
    //##################################################
    protected void LoadSceneAllAfter()
    {
        //----- ローディング用のオブジェクトを削除 -----
        ArrayList t_list = new ArrayList();
        // Matches only root objects whose name starts with "_SceneLoader" (IndexOf equal to 0);
        // objects still under the cache are not roots, so they are not matched.
        GameObject[] t_obs = (GameObject[])GameObject.FindObjectsOfType(typeof(GameObject));
        foreach (GameObject t_ob in t_obs)
        {
            if (t_ob.transform.parent)
            {
                continue;
            }
            if (t_ob.name.IndexOf(NAME_SCENELOADER) != 0)
            {
                continue;
            }

            t_list.Add(t_ob);
        }
        foreach (GameObject t_li in t_list)
        {
            DestroyImmediate(t_li);
        }

        //キャッシュで親を不明にする
        PopCurrentSceneObject(null);
        // Saves the automatic-loading setting for LoadSceneAllClear to restore, then clears it.
        m_pushLoadFlag = m_AutoLoadingAllScene;
        m_AutoLoadingAllScene = false;
    }
    private bool m_pushLoadFlag = false;
    //##################################################
    /// <summary>
    /// すべてのシーンを読み込む 消去
    /// </summary>
    //##################################################
    public void LoadSceneAllClear()
    {
        //----- ローディング用のオブジェクトを削除 -----
        ArrayList t_list = new ArrayList();
        GameObject[] t_obs = (GameObject[])GameObject.FindObjectsOfType(typeof(GameObject));
        foreach (GameObject t_ob in t_obs)
        {
            // Destroys every active root object whose name does not start with "_SceneLoader",
            // then restores the flag saved by LoadSceneAllAfter.
            if (!t_ob.transform.parent
                && t_ob.name.IndexOf(NAME_SCENELOADER) != 0)
            {
                t_list.Add(t_ob);
            }
        }
        foreach (GameObject t_li in t_list)
        {
            DestroyImmediate(t_li);
        }
        m_AutoLoadingAllScene = (m_pushLoadFlag);
    }

    /// <summary>
    /// ソート
    /// </summary>
    public void LoadSceneSort()
    {
        Array.Sort(m_LoadScene);
    }

    //##################################################
    /// <summary>
    /// 現シーンオブジェクト全体の階層化
    /// </summary>
    //##################################################
    public static GameObject PushCurrentSceneObject(bool dumpLog)
    {
        // The object list is taken before the cache is created, so the cache is never moved under
        // itself. When there are no active objects, no cache is made and null is returned.
        GameObject[] t_objs = (GameObject[])GameObject.FindObjectsOfType(typeof(GameObject));

        GameObject t_cache = null;
        if (0 < t_objs.Length)
        {
            t_cache = new GameObject(NAME_CACHE);
            t_cache.transform.parent = null;

            foreach (GameObject t_child in t_objs)
            {
                //システムで用意されているカメラだとNULLが入ってくるので排除
                if (null == t_child.transform.parent)
                {
                    t_child.transform.parent = t_cache.transform;
                }
            }
        }

        return t_cache;
    }
    //##################################################
    /// <summary>
    /// 現シーンオブジェクト全体の階層化
    /// </summary>
    //##################################################
    public static GameObject PushCurrentSceneObject()
    {
        return PushCurrentSceneObject(true);
    }

    //##################################################
    /// <summary>
    /// 現シーンオブジェクトの前の状態に戻す
    /// </summary>
    //##################################################
    public static bool PopCurrentSceneObject(GameObject cache, bool dumpLog)
    {
        GameObject t_cache = cache;
        if ( !t_cache )
        {
            // Without an explicit cache, GameObject.Find looks up an active object named "_Cache";
            // if none exists the method returns false and changes nothing.
            t_cache = GameObject.Find(NAME_CACHE);
        }

        if (!t_cache)
        {
            return false;
        }
        else
        {
            Transform t_tr = t_cache.transform;
            // Children are collected first because changing parents while enumerating the cache's
            // transform would alter the collection being walked.
            ArrayList t_list = new ArrayList(t_tr.childCount);

            foreach (Transform t_child in t_tr)
            {
                if (t_tr == t_child.parent)
                {
                    t_list.Add(t_child);
                }
            }

            foreach (Transform t_item in t_list)
            {
                t_item.parent = null;
            }

            DestroyImmediate(t_cache);
        }

        return true;
    }
    
    //##################################################
    /// <summary>
    /// 現シーンオブジェクトの前の状態に戻す
    /// </summary>
    //##################################################
    public static bool PopCurrentSceneObject(GameObject cache)
    {
        return PopCurrentSceneObject(cache, true);
    }
}
