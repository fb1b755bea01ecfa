/*
 * Keeps a set of accessory icon atlases loaded and assigns them to sprites. SettingResource fills
 * the per-atlas name list from the shared icon atlas table. It then sizes the atlas array to that
 * count, empties it, and loads each slot from an asset bundle or from Resources, as the table
 * decides. SetUpAccessoryIconSprite searches the loaded atlases in index order for a sprite name.
 * ClearResource empties the slots, and with its default argument also drops the array, so the next
 * SettingResource reallocates it.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// アクセサリアイコンスプライトアトラス画像の管理
/// </summary>
public class AccessoryIconManager : Singleton<AccessoryIconManager>
{
	// アクセサリアイコンアトラス
	[SerializeField]
	private UIAtlas[] m_AccessoryIconAtlass = null;

	// リソースパス
	private string m_ResourcePath = "Graphics/Ac_IconAtlas/";
	
	// アトラスのアイコン個別情報群
	private List<IconResourceInfo> m_IconResourceList = new List<IconResourceInfo>();
	
	// アイコン情報を作成したかのフラグ
	private bool m_isCreated = false;

	// 開放するリソースの情報
	private struct IconResourceInfo
	{
		public bool mb_Release;
		public string m_TextureName;
		
		public IconResourceInfo( bool flag, string fileName ) 
		{
			mb_Release = flag;
			m_TextureName = fileName;
		}
	};

	// 開始
	protected override void Awake()
	{
		base.Awake();
		// The serialized array is discarded here, so atlases come only from what SettingResource
		// loads at run time.
		m_AccessoryIconAtlass = null;
	}
	
	private void Start()
	{
		// Persists across scene loads; the component is disabled because nothing here needs
		// per-frame updates.
		DontDestroyOnLoad( gameObject );
		enabled = false;
	}
	
	/// <summary>
	/// 指定した名称のリソースを読み込む
	/// </summary>
	private static readonly string ATLAS_BASE_NAME = "AI_Atlas_";
	private UnityEngine.Object LoadFromResources( int id )
	{
		// The atlas number is one-based and padded, so id 0 loads
		// "Graphics/Ac_IconAtlas/AI_Atlas_001" from Resources.
		UnityEngine.Object obj = UnityEngine.Resources.Load( m_ResourcePath+ATLAS_BASE_NAME+NumToString(id+1) );
		return obj;
	}

	/// <summary>
	/// AssetBundleから指定した名称のリソースを読み込む
	/// </summary>
	private UnityEngine.Object LoadFromAssetBundle( int id )
	{
		AssetBundle assetbundle = Singleton<AssetBundleLoader>.Instance.GetAcceIconAssetBundle(id);
		// A missing bundle returns null, which leaves that atlas slot empty in SettingResource.
		if( assetbundle == null )
		{
			return null;
		}
		UnityEngine.Object obj = assetbundle.Load( ATLAS_BASE_NAME+NumToString(id+1), typeof(GameObject) );
		return obj;
	}

	/// <summary>
	/// 指定した名称のリソースを読み込む
	/// </summary>
	/// <param name="id">アトラス番号</param>
	private UnityEngine.Object Load( int id )
	{
		IconAtlasTable atlasTbl = Singleton<IconAssetBundleManager>.Instance.m_IconAtlasTbl;
		// The bundle is used only when the table exists and marks this id as bundled; otherwise
		// loading falls back to Resources.
		if( (atlasTbl != null) && (atlasTbl.IsAcceIconAssetBundle(id)) )
		{
			return LoadFromAssetBundle(id);
		}
		
		return LoadFromResources( id );
	}

	/// <summary>
	/// アトラスのアイコン個別情報の設定
	/// </summary>
	private void CreateIconResourceInfo()
	{
		IconAtlasTable atlasTbl = Singleton<IconAssetBundleManager>.Instance.m_IconAtlasTbl;
		int iAtlasNum = atlasTbl.acceIconAtlasNum;

		m_IconResourceList.Clear();

		// One entry per atlas counted in the table; the first is flagged false and every later one
		// true, each with its name from the table.
		for ( int i=0; i<iAtlasNum; ++i )
		{
			if( i == 0 )
			{
				m_IconResourceList.Add( new IconResourceInfo( false, atlasTbl.m_AcceIconAtlasInfo[i].m_Name ) );
			}
			else
			{
				m_IconResourceList.Add( new IconResourceInfo( true, atlasTbl.m_AcceIconAtlasInfo[i].m_Name ) );
			}
		}
	}
	
	
	private string NumToString( int num )
	{
		string numstr = num.ToString();
		string str = string.Empty;

		// Left-pads to three digits: 7 becomes "007" and 42 becomes "042", while 1234 stays "1234"
		// because this loop then runs zero times.
		for( int i=0; i<(3-numstr.Length); ++i )
		{
			str += "0";
		}
		str += num.ToString();

		return str;
	}
	
	/// <summary>
	/// スプライトアトラスの設定
	/// </summary>
	public void SettingResource()
	{
		if( m_isCreated == false )
		{
			CreateIconResourceInfo();
		}
		
		int iAtlasNum = m_IconResourceList.Count;
		
		// Reallocates only when the atlas count changed; entries below the new count are moved
		// across and the rest of the old array is nulled.
		if( ( m_AccessoryIconAtlass == null ) || ( m_AccessoryIconAtlass.Length != iAtlasNum ) )
		{			
			UIAtlas[] oldIconUiAtlas = m_AccessoryIconAtlass;

			m_AccessoryIconAtlass = new UIAtlas[iAtlasNum];

			// 旧アトラスのコピー
			if( oldIconUiAtlas != null )
			{
				for( int i=0; i<oldIconUiAtlas.Length; ++i )
				{
					if( i < iAtlasNum )
					{
						m_AccessoryIconAtlass[i] = oldIconUiAtlas[i];
						oldIconUiAtlas[i] = null;
					}
					else
					{
						oldIconUiAtlas[i] = null;
					}
				}
			}
		}
		
		// Empties every slot but keeps the array, so the loop below reloads every atlas.
		ClearResource(false);
		
		for ( int i=0; i<iAtlasNum; ++i )
		{
			if( m_AccessoryIconAtlass[i] == null )
			{
				UnityEngine.Object resource = Load( i );
				
				// A null result or a loaded object that is not a GameObject leaves the slot null.
				GameObject go = resource as GameObject;
				
				if ( go != null )
				{
					// AssetBundleのインスタンス生成はバグの可能性があるので生成されているリソースを直接使う。
					m_AccessoryIconAtlass[i] = go.GetComponent<UIAtlas>();
				}
			}
		}
	}
	
	/// <summary>
	/// リソースの破棄
	/// </summary>
	public void ClearResource(bool fullRelease = true)
	{
		// アトラスのリソースたち（テクスチャはアトラスが管理）
		if( m_AccessoryIconAtlass != null )
		{
			for( int i=0; i<m_AccessoryIconAtlass.Length; ++i )
			{
				m_AccessoryIconAtlass[i] = null;
			}
			
			if ( fullRelease == true )
			{
				m_AccessoryIconAtlass = null;
			}
		}
	}
	
	/// <summary>
	/// スプライト名を検索し、見つかったアトラスを返す
	/// </summary>
	private UIAtlas SearchSpriteInAtlas(string sprite_name)
	{
		UIAtlas find_atlas = null;
		BetterList<string> atlass_list = null;
		
		if( m_AccessoryIconAtlass == null )
		{
			return null;
		}
		
		// Returns the first non-null atlas, in index order, whose sprite list contains the name;
		// returns null when none does or when the array itself is null.
		for(int i=0; i< (int)m_AccessoryIconAtlass.Length; i++)
		{
			if(m_AccessoryIconAtlass[i] != null)
			{
				atlass_list = m_AccessoryIconAtlass[i].GetListOfSprites();
				
				if(atlass_list.Contains(sprite_name) == true)
				{
					find_atlas = m_AccessoryIconAtlass[i];
					break;
				}
			}
		}
		
		return find_atlas;
	}
	
	/// <summary>
	/// アトラスにスプライトする。
	/// </summary>
	public void SetUpAccessoryIconSprite(UISprite sprite, string sprite_name)
	{
		sprite.atlas = SearchSpriteInAtlas(sprite_name);
		
		// When no atlas holds the name, the sprite falls back to atlas 0 and its spriteName is
		// left unchanged, so it keeps whatever name it had.
		if(sprite.atlas == null)
		{
			if(m_AccessoryIconAtlass != null && m_AccessoryIconAtlass.Length > 0)
			{
				sprite.atlas = m_AccessoryIconAtlass[0];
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
}
