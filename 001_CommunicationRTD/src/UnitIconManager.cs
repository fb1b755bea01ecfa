/*
 * Keeps the unit icon atlases in memory and points UISprites at the atlas holding a given icon.
 * SettingResource builds a list of atlas entries from the IconAtlasTable, sizes an array to match
 * and loads each slot. Each slot comes from an AssetBundle or from Resources, using a zero-padded
 * file name. SetUpUnitIconSprite searches that array in index order. SetUpBallteIconAtlas drops
 * references to releasable atlases that no party member's icon uses, then asks Unity to unload
 * unused assets.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class UnitIconManager : Singleton<UnitIconManager>
{
    private struct IconResourceInfo
    {
        /// <summary>
        /// False only for the first entry, so atlas 0 is never dropped by SetUpBallteIconAtlas.
        /// </summary>
        public bool mb_Release;
        public string m_TextureName;
        public IconResourceInfo(bool flag, string fileName)
        {
            mb_Release = flag;
            m_TextureName = fileName;
        }
    }
    [SerializeField] private UIAtlas[] m_UnitIconAtlass;
    private bool m_isCreated = false;

    private string m_ResourcePath = "Graphics/IconAtlas/";
    private List<IconResourceInfo> m_IconResourceList = new List<IconResourceInfo>();
    private static readonly string ATLAS_BASE_NAME = "Icon_Atlas_";

    protected override void Awake()
    {
        base.Awake();
        // Discards any serialized array, so atlases come only from SettingResource.
        m_UnitIconAtlass = null;
    }
        
    //========== 初期化・判断 ==========
    private void Start()
    {
        //----- シーンを切り替えても削除されないようにする -----
        GameObject.DontDestroyOnLoad(this.gameObject);

        this.enabled = false;
    }
    //Resourcesから
    private UnityEngine.Object LoadFromResources(int id)
    {
        // File numbers are 1-based: slot 0 loads "Icon_Atlas_001" under the resource path.
        UnityEngine.Object obj = Resources.Load(m_ResourcePath + ATLAS_BASE_NAME + (NumToString(id+1)));
        return obj;
    }
    //AssetBundleから
    private UnityEngine.Object LoadFromAssetBundle(int id)
    {
        AssetBundle assetBundle = AssetBundleLoader.Instance.GetUnitIconAssetBundle(id);
        if (assetBundle == null)
        {
            return null;
        }
        UnityEngine.Object obj = assetBundle.Load(ATLAS_BASE_NAME + NumToString(id+1), typeof(GameObject));
        return obj;
    }

    private UnityEngine.Object Load(int id)
    {
        IconAtlasTable table = IconAssetBundleManager.Instance.m_IconAtlasTbl;
        // AssetBundle loading is used only when the table exists and marks this index; otherwise
        // Resources is used. A missing bundle yields null.
        if(table != null && table.IsUnitIconAssetBundle(id))
        {
            return LoadFromAssetBundle(id);
        }

        return LoadFromResources(id);
    }

    private void CreateIconResourceInfo()
    {
        IconAtlasTable Ttable = IconAssetBundleManager.Instance.m_IconAtlasTbl;

        // Requires the IconAtlasTable to be set; its count decides how many slots SettingResource
        // allocates.
        int num = Ttable.unitIconAtlasNum;
        
        m_IconResourceList.Clear();

        for(int i = 0; i < num; ++i)
        {
            if(i == 0)
            {
                m_IconResourceList.Add(new IconResourceInfo(false, Ttable.m_UnitIconAtlasInfo[i].m_Name));
            }
            else
            {
                m_IconResourceList.Add(new IconResourceInfo(true, Ttable.m_UnitIconAtlasInfo[i].m_Name));
            }
        }

    }

    /// <summary>
    /// Left-pads with zeros to three digits: 7 gives "007" and 42 gives "042"; 1234 already has
    /// four digits, so the loop runs zero times and it stays "1234".
    /// </summary>
    string NumToString(int num)
    {
        string numstr = num.ToString();
        string result = string.Empty;
        for(int i = 0; i < 3 - numstr.Length; ++i)
        {
            result += "0";
        }

        result += num.ToString();

        return result;
    }

    public void SettingResource()
    {

        //----- 必要なアトラスの枚数を計算 -----
        if (!m_isCreated)
        {
            CreateIconResourceInfo();
        }


        int necessary_num = m_IconResourceList.Count;

        // On a size change, references at indices that still exist are carried into the new array
        // and the rest are dropped.
        if (m_UnitIconAtlass == null || m_UnitIconAtlass.Length != necessary_num)
        {
            //新しく配列を確保
            UIAtlas[] oldAtlass = m_UnitIconAtlass;
            m_UnitIconAtlass = new UIAtlas[necessary_num];

            //古い配列を代入してNULLにする
            if (oldAtlass != null)
            {
                for (int index = 0; index < oldAtlass.Length; index++)
                {
                    //----- 新しい配列に収まるとき -----
                    if (index < necessary_num)
                    {
                        m_UnitIconAtlass[index] = oldAtlass[index];
                        oldAtlass[index] = null;
                        continue;
                    }
                    //----- 新しい配列に収まらないとき -----
                    oldAtlass[index] = null;
                }
            }
        }

        // ClearResource(false) empties every slot but keeps the array, so the loop below calls
        // Load for each index.
        ClearResource(false);

        //----- 必要なアトラス分だけ読み込む -----
        for (int i = 0; i < necessary_num; ++i)
        {
            //----- NULLの場合のみ読み込む -----
            if (m_UnitIconAtlass[i] == null)
            {
                // A slot stays null when the load fails or yields no GameObject; otherwise the
                // UIAtlas component is taken from the loaded object.
                UnityEngine.Object OBJ_unit = Load(i);
                GameObject GOBJ_unit = OBJ_unit as GameObject;
                if (GOBJ_unit != null)
                {
                    m_UnitIconAtlass[i] = GOBJ_unit.GetComponent<UIAtlas>();
                }
            }
        }

    }

    public void ClearResource(bool fullRelease = true)
    {
        if (m_UnitIconAtlass != null)
        {
            for (int index = 0; index < m_UnitIconAtlass.Length; index++)
            {
                m_UnitIconAtlass[index] = null;
            }
            if (fullRelease)
            {
                m_UnitIconAtlass = null;
            }
        }
    }

    private UIAtlas SearchSpriteInAtlas(string sprite_name)
    {
        UIAtlas result = null;
        BetterList<string> sprite_name_list = null;
        if (m_UnitIconAtlass == null)
        {
            return result;
        }
        // Returns the first non-null atlas, in index order, whose sprite list contains the name,
        // or null.
        for (int atlas_count = 0; atlas_count < m_UnitIconAtlass.Length; atlas_count++)
        {
            if (m_UnitIconAtlass[atlas_count] != null)
            {
                sprite_name_list = m_UnitIconAtlass[atlas_count].GetListOfSprites();
                if (sprite_name_list.Contains(sprite_name) == true)
                {
                    result = m_UnitIconAtlass[atlas_count];
                    break;
                }
            }
        }
        return result;
    }

    public void SetUpUnitIconSprite(UISprite sprite, string sprite_name)
    {
        sprite.atlas = SearchSpriteInAtlas(sprite_name);
        // When no atlas has the sprite, atlas 0 (possibly null) is assigned and spriteName is left
        // unchanged.
        if (sprite.atlas == null)
        {
            //----- 見つからないときは先頭のアトラスを設定しておく -----
            if (m_UnitIconAtlass != null && m_UnitIconAtlass.Length > 0)
            {
                sprite.atlas = m_UnitIconAtlass[0];
            }
            else
            {
                sprite.atlas = null;
            }
        }
        else
        {
            sprite.spriteName = sprite_name;
        }
    }

    
    //========== ゲームスタート時の設定 ========== 
    public void SetUpBallteIconAtlas()
    {
        // Requires SettingResource to have run first, because m_UnitIconAtlass is indexed up to
        // the entry count. Only the first PT_NUM party members are checked, and each marks just
        // the first loaded atlas that contains its icon.
        int num_of_party_units = ClientData.m_SelectedQuest.PT_NUM;
        int atlas_count = m_IconResourceList.Count;
        bool[] check_icon_atlas = new bool[atlas_count];
        string check_icon = null;

        for (int party_count = 0; party_count < ClientData.m_UnitParty.Count; party_count++)
        {
            if (party_count >= num_of_party_units)
            {
                continue;
            }

            check_icon = ClientData.m_UnitParty[party_count].unit.master.icon_name;
            for (int icon_count = 0; icon_count < atlas_count; icon_count++)
            {
                if (check_icon_atlas[icon_count] == true)
                {
                    continue;
                }
                if (m_UnitIconAtlass[icon_count] == null)
                {
                    continue;
                }

                if (m_UnitIconAtlass[icon_count].GetSprite(check_icon) != null)
                {
                    check_icon_atlas[icon_count] = true;
                    break;
                }
            }
        }

        // Example: three atlases with every party icon in atlas 2. Atlas 0 is kept because it is
        // not releasable, atlas 1 loses its reference and atlas 2 is kept.
        for (int atlas_count_ = 0; atlas_count_ < atlas_count; atlas_count_++)
        {
            //----- unload -----
            if ((m_IconResourceList[atlas_count_].mb_Release == true) &&
                (check_icon_atlas[atlas_count_] == false))
            {
                m_UnitIconAtlass[atlas_count_] = null;
            }
        }

        // Frees loaded assets that are no longer referenced, which can include the atlases whose
        // slots were just cleared.
        Resources.UnloadUnusedAssets();
    }
}
