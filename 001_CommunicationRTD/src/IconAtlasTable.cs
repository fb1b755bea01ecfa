/*
 * Maps unit and accessory icon names to the index of the atlas that holds them, and works out
 * which atlases a set of icons needs. Init copies the two serialized DataSet arrays into
 * dictionaries, keeping the first row for a repeated name. The single lookups read those
 * dictionaries and fall back to atlas 0 for an unknown key. The Indices methods run Init on demand
 * and mark each looked-up atlas in a flag array. They then return the marked indices in ascending
 * order without duplicates, while the AtlasInfo arrays give the atlas count and whether each atlas
 * comes from an asset bundle.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// ユニット、アクセのアイコン出力により重複して保持しているアトラスを一つにまとめる為の対応表
/// </summary>
public class IconAtlasTable : ScriptableObject
{
    /// <summary>
    /// Indexed by atlas number; the length sets the atlas count and the size of the flag array in
    /// GetUnitAtlasIndices, and the accessory array plays the same role for accessories.
    /// </summary>
    public AtlasInfo[] m_UnitIconAtlasInfo;
    public AtlasInfo[] m_AcceIconAtlasInfo;
    /// <summary>
    /// Name-to-atlas rows that Init loads into the dictionaries; each m_AtlasIdx is used directly
    /// as an array index in the Indices methods, so it must lie inside the matching AtlasInfo
    /// array.
    /// </summary>
    public DataSet[] m_UnitIconData;
    public DataSet[] m_AcceIconData;

    private Dictionary<string, int> m_UnitIconDic;// キー:アイコン名　要素:アトラス番号
    private Dictionary<string, int> m_AcceIconDic;// キー:アイコン名　要素:アトラス番号
    /// <summary>
    /// Init builds the dictionaries only while this is false, and nothing here sets it back, so
    /// later edits to the DataSet arrays are not picked up.
    /// </summary>
    [System.NonSerialized]
    bool m_IsInitilaized = false;

    [System.Serializable]
    public class AtlasInfo
    {
        public string m_Name;
        public bool m_IsAssetBundle;
    }

    [System.Serializable]
    public class DataSet
    {
        public string m_IconName;
        /// <summary>
        /// Index into the matching AtlasInfo array, m_UnitIconAtlasInfo for unit rows and
        /// m_AcceIconAtlasInfo for accessory rows.
        /// </summary>
        public int m_AtlasIdx;
    }


    /// <summary>
    /// アセットバンドルでなかった場合のアトラスのパス
    /// </summary>
    private static readonly string UNIT_ASSET_BASE_PATH = "Assets/Resources/Graphics/IconAtlas/";
    private static readonly string ACCE_ASSET_BASE_PATH = "Assets/Resources/Graphics/Ac_IconAtlas/";

    /// <summary>
    /// アセットバンドルの場合のアトラスのパス
    /// </summary>
    private static readonly string ASSETBUNDLE_BASE_PATH = "Assets/ResourcesOut/Graphics/";

    /// <summary>
    /// ユニットアイコンのアトラス数
    /// </summary>
    public int unitIconAtlasNum { get { return m_UnitIconAtlasInfo.Length; } }

    /// <summary>
    /// アクセアイコンのアトラス数
    /// </summary>
    public int acceIconAtlasNum { get { return m_AcceIconAtlasInfo.Length; } }

    /// <summary>
    /// 初期化処理
    /// </summary>
    public void Init() {
        // Repeat calls return at once, so the Indices methods can call this freely.
        if (m_IsInitilaized) {
            return;
        }

        // The 1000 is only an initial capacity; the dictionaries grow as needed.
        m_UnitIconDic = new Dictionary<string, int>(1000);
        m_AcceIconDic = new Dictionary<string, int>(1000);

        int num = m_UnitIconData.Length;
        for (int i = 0; i < num; ++i) {
            DataSet data = m_UnitIconData[i];
            // When a name repeats, the first row wins; later rows are skipped rather than letting
            // Add throw on the duplicate key.
            if (m_UnitIconDic.ContainsKey(data.m_IconName)) { continue; }
            m_UnitIconDic.Add(data.m_IconName, data.m_AtlasIdx);
        }

        num = m_AcceIconData.Length;
        for (int i = 0; i < num; ++i) {
            DataSet data = m_AcceIconData[i];
            if (m_AcceIconDic.ContainsKey(data.m_IconName)) { continue; }
            m_AcceIconDic.Add(data.m_IconName, data.m_AtlasIdx);
        }

        this.m_IsInitilaized = true;
    }

    /// <summary>
    /// ユニットIDからアトラス番号取得
    /// </summary>
    /// <param name="unitId">ユニットID</param>
    /// <returns>アトラス番号</returns>
    public int GetUnitAtlasIdx(int unitId) {
        // Unit keys are the ID prefixed with "I", so unitId 123 looks up "I123". m_UnitIconDic
        // exists only after Init has run.
        string key = "I" + unitId;
        if (m_UnitIconDic.ContainsKey(key)) {
            return m_UnitIconDic[key];
        }
        // An unknown key maps to atlas 0, which makes atlas 0 the fallback for any missing icon.
        return 0;
    }

    /// <summary>
    /// ユニットのアイコン名からアトラス番号取得
    /// </summary>
    /// <param name="iconName">ユニットのアイコン名</param>
    /// <returns>アトラス番号</returns>
    public int GetUnitAtlasIdx(string iconName) {
        if (m_UnitIconDic.ContainsKey(iconName)) {
            return m_UnitIconDic[iconName];
        }
        return 0;
    }

    /// <summary>
    /// アクセIDからアトラス番号取得
    /// </summary>
    /// <param name="acceId">アクセID</param>
    /// <returns>アトラス番号</returns>
    public int GetAcceAtlasIdx(int acceId) {
        // Accessory keys use the prefix "AI", so acceId 45 looks up "AI45".
        string key = "AI" + acceId;
        if (m_AcceIconDic.ContainsKey(key)) {
            return m_AcceIconDic[key];
        }

        return 0;
    }

    /// <summary>
    /// アクセアイコン名からアトラス番号取得
    /// </summary>
    /// <param name="iconName">アクセアイコン名</param>
    /// <returns>アトラス番号</returns>
    public int GetAcceAtlasIdx(string iconName) {
        // Null or empty names also map to atlas 0; the check must come first because Dictionary
        // lookups throw on a null key.
        if (string.IsNullOrEmpty(iconName)) { return 0; }
        if (m_AcceIconDic.ContainsKey(iconName)) {
            return m_AcceIconDic[iconName];
        }

        return 0;
    }

    //指定のユニットを表示するために必要なアトラスを取得
    public int[] GetUnitAtlasIndices(int[] unitIdx)
    {
        // Builds the dictionaries on first use, so callers do not need to call Init first.
        if( !m_IsInitilaized ){ Init(); }
        int atlasNum = m_UnitIconAtlasInfo.Length;
        // One flag per atlas; setting flags rather than appending to a list removes duplicates.
        bool[] reqAtlas = new bool[atlasNum];

        int lim = unitIdx.Length;
        for( int i = 0; i < lim; ++i )
        {
            // Example: IDs {10, 11, 12} mapping to atlases 2, 0, 2 set flags 0 and 2; any unknown
            // ID also marks atlas 0.
            reqAtlas[ GetUnitAtlasIdx( unitIdx[i] ) ] = true;
        }

        List<int> ret = new List<int>(10);
        // Scanning the flags in order yields ascending indices, here {0, 2}; an empty input gives
        // an empty array.
        for( int i = 0; i < atlasNum; ++i )
        {
            if( reqAtlas[i] )
            {
                ret.Add(i);
            }
        }

        return ret.ToArray();
    }
    //指定のユニットを表示するために必要なアトラスを取得
    public int[] GetUnitAtlasIndices(string[] unitNames)
    {
        if (!m_IsInitilaized) { Init(); }
        int atlasNum = m_UnitIconAtlasInfo.Length;
        bool[] reqAtlas = new bool[atlasNum];

        int lim = unitNames.Length;
        for (int i = 0; i < lim; ++i) {
            // Same flag scheme as the ID overload, keyed by the full icon name.
            reqAtlas[GetUnitAtlasIdx(unitNames[i])] = true;
        }

        List<int> ret = new List<int>(10);
        for (int i = 0; i < atlasNum; ++i) {
            if (reqAtlas[i]) {
                ret.Add(i);
            }
        }

        return ret.ToArray();
    }
    //指定のアクセを表示するために必要なアトラスを取得
    public int[] GetAcceAtlasIndices(int[] acceIdx)
    {
        if (!m_IsInitilaized) { Init(); }
        int atlasNum = m_AcceIconAtlasInfo.Length;
        bool[] reqAtlas = new bool[atlasNum];

        int lim = acceIdx.Length;
        for( int i = 0; i < lim; ++i )
        {
            // Same scheme, using the "AI" keys for accessories.
            reqAtlas[ GetAcceAtlasIdx( acceIdx[i] ) ] = true;
        }

        List<int> ret = new List<int>(10);
        for( int i = 0; i < atlasNum; ++i )
        {
            if( reqAtlas[i] )
            {
                ret.Add(i);
            }
        }

        return ret.ToArray();
    }
    //指定のアクセを表示するために必要なアトラスを取得
    public int[] GetAcceAtlasIndices(string[] acceNames)
    {
        if (!m_IsInitilaized) { Init(); }
        int atlasNum = m_AcceIconAtlasInfo.Length;
        bool[] reqAtlas = new bool[atlasNum];

        int lim = acceNames.Length;
        for (int i = 0; i < lim; i++) {
            // A null or empty name marks atlas 0 instead of throwing.
            reqAtlas[GetAcceAtlasIdx(acceNames[i])] = true;
        }

        List<int> ret = new List<int>(10);
        for (int i = 0; i < atlasNum; ++i) {
            if (reqAtlas[i]) {
                ret.Add(i);
            }
        }

        return ret.ToArray();
    }

    /// <summary>
    /// ユニットアイコンのアトラスがアセットバンドルなのかチェック
    /// </summary>
    /// <param name="atlasIdx">アトラス番号</param>
    /// <returns>true:アセットバンドル</returns>
    public bool IsUnitIconAssetBundle(int atlasIdx) {
        // A null table, or an index at or past the end, reports false instead of throwing.
        if (m_UnitIconAtlasInfo == null || atlasIdx >= m_UnitIconAtlasInfo.Length) {
            return false;
        }
        return m_UnitIconAtlasInfo[atlasIdx].m_IsAssetBundle;
    }

    /// <summary>
    /// アクセアイコンのアトラスがアセットバンドルなのかチェック
    /// </summary>
    /// <param name="atlasIdx">アトラス番号</param>
    /// <returns>true:アセットバンドル</returns>
    public bool IsAcceIconAssetBundle(int atlasIdx) {
        // Same bounds rule as the unit version, applied to the accessory atlases.
        if (m_AcceIconAtlasInfo == null || atlasIdx >= m_AcceIconAtlasInfo.Length) {
            return false;
        }
        return m_AcceIconAtlasInfo[atlasIdx].m_IsAssetBundle;
    }
}
