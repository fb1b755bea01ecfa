/*
 * Resolves which attack effects a unit or enemy uses. Init points the shared reference table at
 * the built-in UnitAttackEffectAssign.m_EffectList, and Load then tries to replace it with entries
 * parsed from an XML resource. If the parse throws or yields no entries, the built-in list is
 * restored. If the resource is absent, Load changes nothing. Every unit lookup reads that one
 * static table, so Init or a successful Load must run before any lookup. GetEnemyAttackEffect does
 * not use the table; it reads EnemyAttackEffectAssign.m_DataList directly and clamps the index.
 */
using System;
using System.Xml;
using UnityEngine;

public static class EffectAssignUtil {

    // 変換用のテーブル
    private static EffectData.EnemyEffectAssign[] m_LoadedUnitAtkEffect;

    // 参照する(アサインIDと各ノード名が記されている)テーブル
    private static EffectData.EnemyEffectAssign[] m_ReferenceUnitAtkEffect;

    // xmlのノード名
    private static readonly string NODE_ROOT = "root";
    /// <summary>
    /// Together these names describe the expected shape: a root element holding unit_atk_effect,
    /// whose data children each carry id, main_atk_eft and sub_atk_eft child elements.
    /// </summary>
    private static readonly string NODE_UNIT_ATTACK_EFFECT = "unit_atk_effect";
    private static readonly string NODE_DATA = "data";
    private static readonly string NODE_INDEX = "id";
    private static readonly string NODE_MAIN_ATK_EFT = "main_atk_eft";
    private static readonly string NODE_SUB_ATK_EFT = "sub_atk_eft";

    // 外部ファイル
    private static readonly string PATH_UNIT_ATK_EFFECT = "Graphics/Effects/UnitEffectAssign";



	//--------------------------------------------------------
	// 初期化
	public static void Init(){
        // デフォルトから開始
        m_ReferenceUnitAtkEffect = UnitAttackEffectAssign.m_EffectList;
	}

    //--------------------------------------------------------

    // xmlの読み込み要求
    public static void Load() {
        // Resources.Load takes a path relative to a Resources folder, without an extension, and
        // returns null when nothing is there; in that case the current reference table is left as
        // it was.
        TextAsset asset = Resources.Load(PATH_UNIT_ATK_EFFECT, typeof(TextAsset)) as TextAsset;
        if (asset != null) {
            LoadUnitAtkEffect(asset);
        }
    }

    // xmlの読み込み処理
    private static void LoadUnitAtkEffect(TextAsset textAsset) {
        // 無かったらリソースを受け取る
        if (textAsset == null || textAsset.text == null) {
            m_ReferenceUnitAtkEffect = UnitAttackEffectAssign.m_EffectList;
            return;
        }

        m_LoadedUnitAtkEffect = null;

        // Any exception in this block falls through to the built-in list rather than escaping.
        // This covers a missing root or unit_atk_effect node, whose null SelectSingleNode result
        // is then dereferenced, and an id that short.Parse rejects. It also covers a data node
        // lacking one of its three children.
        try {
            // XmlDocument
            XmlDocument document = new XmlDocument();

            // XML文字列をロードする
            document.LoadXml(textAsset.text);

            // root(ルート)ノードの取得
            XmlNode root = document.SelectSingleNode(NODE_ROOT);

            // ノード一覧の取得
            var nodeEffect = root.SelectSingleNode(NODE_UNIT_ATTACK_EFFECT);

            // 情報[data]ノードを全て取得
            XmlNodeList nodeListWord = nodeEffect.SelectNodes(NODE_DATA);

            // 配列確保
            m_LoadedUnitAtkEffect = new EffectData.EnemyEffectAssign[nodeListWord.Count];
            // EnemyEffectAssign is a struct, so each store into the array copies the current field
            // values; reusing this one local across iterations does not make the entries share
            // data.
            EffectData.EnemyEffectAssign loadedData = new EffectData.EnemyEffectAssign();

            //情報[data]ノード数分回す
            for (int i = 0; i < nodeListWord.Count; i++) {
                XmlNode node = nodeListWord[i];

                // アタックアサインテーブルID
                XmlNode indexNode = node.SelectSingleNode(NODE_INDEX);
                if (indexNode != null) {
                    // An id of "12" parses to 12, while "40000" exceeds the short range and
                    // throws. One bad id rejects the whole file, not just that entry.
                    loadedData.m_EffectIndex = short.Parse(indexNode.InnerText);
                }
                else {
                    throw new Exception("LoadUnitAtkEffect from xml. [" + i + "] id is null");
                }

                // メインエフェクト
                indexNode = node.SelectSingleNode(NODE_MAIN_ATK_EFT);
                if (indexNode != null) {
                    loadedData.m_MainAtkEffectName = indexNode.InnerText;
                }
                else {
                    throw new Exception("LoadUnitAtkEffect from xml. [" + i + "] MainAtkEffect is null");
                }

                // サブ
                indexNode = node.SelectSingleNode(NODE_SUB_ATK_EFT);
                if (indexNode != null) {
                    loadedData.m_SubAtkEffectName = indexNode.InnerText;
                }
                else {
                    throw new Exception("LoadUnitAtkEffect from xml. [" + i + "] SubAtkEffect is null");
                }

                // The entry's array position, not its id, is the index the getters below use; the
                // id is only the key that GetMotionID searches.
                m_LoadedUnitAtkEffect[i] = loadedData;
            }

            document = null;
        }
        catch (Exception) {
            m_LoadedUnitAtkEffect = null;
        }

        // リストは空か？
        if (m_LoadedUnitAtkEffect == null || m_LoadedUnitAtkEffect.Length <= 0) {
            // A file whose unit_atk_effect node has zero data children lands here, as does any
            // caught exception, and both keep the built-in list.
            m_LoadedUnitAtkEffect = null;
            m_ReferenceUnitAtkEffect = UnitAttackEffectAssign.m_EffectList;
        }
        else {
            // 読み込み成功
            m_ReferenceUnitAtkEffect = m_LoadedUnitAtkEffect;
        }
    }






    //--------------------------------------------------------

    // id取得
    public static int GetMotionID(int categoryID) {
        // When no entry matches, the method returns this 0. That is indistinguishable from a match
        // on the first entry.
        int motionID = 0;

        // 一致するIDを検索
        for (int i = 0; i < m_ReferenceUnitAtkEffect.Length; i++) {
            if (m_ReferenceUnitAtkEffect[i].m_EffectIndex == categoryID ) {
                // This is the array position of the first match, not the id. With ids 5 and 7
                // stored in that order, categoryID 7 yields 1 and categoryID 9 yields 0.
                motionID = i;
                break;
            }
        }
        return motionID;
    }





    // エフェクトアサインを直接取得
    public static EffectData.EnemyEffectAssign GetUnitEffectAssign(MotionAssign.AssignID motionAssignId) {
        // The enum value is used directly as an array position with no range check. A value at or
        // past the table length throws IndexOutOfRangeException.
        return m_ReferenceUnitAtkEffect[(int)motionAssignId];
    }

    // エフェクト名を取得
    public static string GetUnitMainEffect(MotionAssign.AssignID motionAssignId) {
        // Both enum overloads cast and delegate to the int version, so they share its unchecked
        // indexing into the reference table.
        return GetUnitMainEffect((int)motionAssignId);
    }

    // エフェクト名を取得
    public static string GetUnitMainEffect(int motionAssignId) {
        return m_ReferenceUnitAtkEffect[motionAssignId].m_MainAtkEffectName;
    }

    // エフェクト名を取得
    public static string GetUnitSubEffect(MotionAssign.AssignID motionAssignId) {
        return GetUnitSubEffect((int)motionAssignId);
    }

    // エフェクト名を取得
    public static string GetUnitSubEffect(int motionAssignId) {
        return m_ReferenceUnitAtkEffect[motionAssignId].m_SubAtkEffectName;
    }

    // エネミー攻撃エフェクトアサインを取得
    public static EffectData.EnemyEffectAssign GetEnemyAttackEffect(int effectId) {
        // An out-of-range id is logged and replaced with 0, so for example -1 returns the first
        // enemy entry instead of throwing.
        if (effectId < 0 || effectId >= EnemyAttackEffectAssign.m_DataList.Length) {
            Debug.LogWarning(">Enemy_Attack_Effect_ID_is_out_of_range. / " + effectId);
            effectId = 0;	// 一応、範囲回避
        }
        return EnemyAttackEffectAssign.m_DataList[effectId];
    }
    
}
