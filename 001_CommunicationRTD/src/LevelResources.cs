/*
 * Reads the map table XML once in Start into static arrays of ground texture, object, sky, cliff
 * and under prefab names with their base paths, plus one MapTable row per map. LevelLoader then
 * asks for a map's layer IDs and loads or instantiates the matching assets. Each load goes through
 * the asset bundle when SetAssetBundle has stored one, by bare name, and otherwise through
 * AssetLoader with the section's path attribute prefixed. All state is static and shared by every
 * caller; OnDestroy clears the bundle and cached cliff and under objects but keeps the parsed
 * tables.
 */
using UnityEngine;
using System.Xml;

/// <summary>
/// レベルデータ
/// </summary>
public class LevelResources : MonoBehaviour {

	private const string RESOURCESOUT_PATH_ROOT = "Assets/ResourcesOut/";
	private const string RESOURCES_PATH_ROOT = "Assets/Resources/";

	// ノード定義
	private const string NODE_ROOT			= "Root";
	private const string NODE_GROUND		= "GroundTexture";
	private const string NODE_OBJECT		= "ObjectPrefab";
	private const string NODE_SKY			= "SkyPrefab";
	private const string NODE_CLIFF			= "CliffPrefab";
	private const string NODE_UNDER			= "UnderPrefab";
	private const string NODE_MAPTABLE		= "MapData";
	private const string NODE_DATA			= "data";
	private const string ATTR_PATH			= "path";
	private const string ATTR_GROUND		= "ground";
	private const string ATTR_OBJECT		= "object";
	private const string ATTR_SKY			= "sky";
	private const string ATTR_CLIFF			= "cliff";
	private const string ATTR_UNDER			= "under";
	private const string ATTR_TYPE			= "type";
	private const string ATTR_ASSETBUNDLE	= "assetbundle";

	/// <summary>
	/// Last results of Load_CliffResource and Load_UnderResource; each call overwrites them, with
	/// null when the map has no such layer.
	/// </summary>
	public static Object m_CliffResource = null;
	public static Object m_UnderResource = null;

	/// <summary>
	/// When non-null, every loader reads from this bundle instead of the path-based AssetLoader.
	/// </summary>
	private static AssetBundle m_AssetBundle = null;

	private static readonly string[] TEXTURE_EXT = new string[]{".png", ".tga"};
	private static readonly string PREFAB_EXT = ".prefab";

	/// <summary>
	/// Rows in XML order; GetMapInfo, Load_CliffResource and Load_UnderResource take a 0-based
	/// index, GetMapType(int) and IsAssetBundle a 1-based map ID.
	/// </summary>
	private static MapTable[] m_MapTable = null;
	private static string[] m_GroundTexture = null;
	private static string[] m_ObjectPrefab = null;
	private static string[] m_SkyPrefab = null;
	private static string[] m_CliffPrefab = null;
	private static string[] m_UnderPrefab = null;
	private static string m_BasePathGround = string.Empty;
	private static string m_BasePathObject = string.Empty;
	private static string m_BasePathSky = string.Empty;
	private static string m_BasePathCliff = string.Empty;
	private static string m_BasePathUnder = string.Empty;

	// ---------------------------------------
	//	終了
	// ---------------------------------------
	void OnDestroy()
	{
		m_CliffResource = null;
		m_UnderResource = null;
		m_AssetBundle = null;
	}

	/// <summary>
	/// マップ情報を取得
	/// </summary>
	/// <returns>The map info.</returns>
	/// <param name="id">Id.</param>
	public static void GetMapInfo(int id, ref int _ground, ref int _bg, ref int _sky)
	{
		// No bounds check: id must be a valid 0-based row and m_MapTable must already be loaded.
		_ground = m_MapTable[id].ground;
		_bg = m_MapTable[id].bg;
		_sky = m_MapTable[id].sky;
	}
	
	/// <summary>
	/// アセットバンドル設定
	/// </summary>
	/// <param name="assetBundle">Asset bundle.</param>
	public static void SetAssetBundle ( AssetBundle assetBundle ) { m_AssetBundle = assetBundle; }

	public static void ClearAssetBundle () { m_AssetBundle = null; }

	/// <summary>
	/// プレファブインスタンス生成
	/// </summary>
	/// <returns>The prefab instance.</returns>
	/// <param name="objectFileName">Object file name.</param>
	private static GameObject CreatePrefabInstance ( string resourcesPath, string objectFileName )
	{
		GameObject obj = null;
		
		// Bundle mode ignores resourcesPath and loads by the bare file name; otherwise the two
		// strings are joined as-is, so the XML path attribute must end with its own separator.
		if(m_AssetBundle != null)
		{
			Debug.Log(">>>> LevelResources.CreatePrefabInstance : " + objectFileName);
			obj = Instantiate ( m_AssetBundle.Load ( objectFileName, typeof ( GameObject ) ) ) as GameObject;
		}
		else
		{
			string path = resourcesPath + objectFileName;
			Debug.Log(">>>> LevelResources.CreatePrefabInstance : " + path);
			obj = Instantiate ( AssetLoader.Load ( path ) ) as GameObject;
		}

		return obj;
	}
	
	/// <summary>
	/// プレファブ読み込み
	/// </summary>
	/// <param name="objectFileName">Object file name.</param>
	private static Object LoadPrefab ( string resourcesPath, string objectFileName )
	{
		Object obj = null;
		
		if(m_AssetBundle != null)
		{
			Debug.Log(">>>> LevelResources.LoadPrefab : " + objectFileName);
			// Returns the prefab asset without instantiating it, unlike CreatePrefabInstance.
			obj = m_AssetBundle.Load ( objectFileName, typeof ( GameObject ) );
		}
		else
		{
			string path = resourcesPath + objectFileName;
			Debug.Log(">>>> LevelResources.LoadPrefab : " + path);
			obj = AssetLoader.Load ( path );
		}

		return obj;
	}

	/// <summary>
	/// グランド読み込み
	/// </summary>
	/// <returns>The ground resouce.</returns>
	/// <param name="id">Identifier.</param>
	public static Texture LoadGroundResouce(int id)
	{
		Texture tex = null;
		if(m_AssetBundle != null)
		{
			// Same two-way lookup as LoadPrefab but typed as Texture; a non-texture asset gives
			// null from the as cast.
			string path = m_GroundTexture[id];
			Debug.Log(">>>> LevelResources.LoadGroundResource : " + path);
			tex = m_AssetBundle.Load(path, typeof(Texture)) as Texture;
		}
		else
		{
			string path = m_BasePathGround + m_GroundTexture[id];
			Debug.Log(">>>> LevelResources.LoadGroundResource : " + path);
			tex = (AssetLoader.Load( path ) as Texture);
		}
		return tex;
	}

	/// <summary>
	/// 背景を生成
	/// </summary>
	/// <returns>The prefab instance.</returns>
	/// <param name="id">Identifier.</param>
	public static GameObject CreateBackground(int id, Vector3 pos, Quaternion rot)
	{
		GameObject prefab = null;

		// Backgrounds use the ObjectPrefab list, which the map table's object attribute indexes.
		prefab = CreatePrefabInstance(m_BasePathObject, m_ObjectPrefab[id]);
		if(prefab != null)
		{
			prefab.transform.position = pos;
			prefab.transform.rotation = rot;
		}

		// When a LevelBackground exists anywhere in the hierarchy, LevelEffectSupport is added to
		// the root object.
		LevelBackground background = prefab.GetComponentInChildren<LevelBackground>();
		if (background != null)
		{
			prefab.AddComponent<LevelEffectSupport>();
		}

		return prefab;
	}

	/// <summary>
	/// スカイを生成
	/// </summary>
	/// <returns>The prefab instance.</returns>
	/// <param name="id">Identifier.</param>
	public static GameObject CreateSky(int id, Vector3 pos, Quaternion rot)
	{
		GameObject prefab = null;
		
		prefab = CreatePrefabInstance(m_BasePathSky, m_SkyPrefab[id]);
		if(prefab != null)
		{
			prefab.transform.position = pos;
			prefab.transform.rotation = rot;
		}
		
		LevelBackground background = prefab.GetComponentInChildren<LevelBackground>();
		if (background != null)
		{
			prefab.AddComponent<LevelEffectSupport>();
		}
		
		return prefab;
	}

	/// <summary>
	/// リソース読み込み
	/// </summary>
	/// <returns>The resource.</returns>
	/// <param name="mapID">Map identifier.</param>
	public static Object Load_CliffResource(int mapID)
	{
		m_CliffResource = null;
		// A negative cliff index in the table means none: m_CliffResource stays null and null is
		// returned.
		int index = m_MapTable[mapID].cliff;
		if(0 <= index)
		{
			m_CliffResource = LoadPrefab(m_BasePathCliff, m_CliffPrefab[index]);
		}
		return m_CliffResource;
	}

	public static Object Load_UnderResource(int mapID)
	{
		m_UnderResource = null;
		int index = m_MapTable[mapID].under;
		if(0 <= index)
		{
			m_UnderResource = LoadPrefab(m_BasePathUnder, m_UnderPrefab[index]);
		}
		return m_UnderResource;
	}
	
	/// <summary>
	/// 指定したMAPのタイプ
	/// </summary>
	public static MapTable.E_MAP_TYPE GetMapType(int mapID)
	{
		// mapID is 1-based here, e.g. map 1 reads row 0.
		return m_MapTable[mapID - 1].map_type;
	}

	/// <summary>
	/// 選択されたMAPのタイプ
	/// </summary>
	public static MapTable.E_MAP_TYPE GetMapType() {
		// Same 1-based conversion using the selected quest's map number.
		int selectID = ClientData.m_SelectedQuest.map - 1;
		return m_MapTable[selectID].map_type;
	}

	/// <summary>
	/// MAPのIDテーブルの要素数
	/// </summary>
	public static int GetMapTableCount()
	{
		// 0 when the XML has not been loaded or had no map rows.
		return (m_MapTable == null) ? 0 : m_MapTable.Length;
	}
	
	/// <summary>
	/// アセットバンドルを利用するマップ
	/// </summary>
	public static bool IsAssetBundle(int mapID)
	{
		if(m_MapTable == null)
		{
			return false;
		}
		// Returns false for a null table or an ID past the end.
		if((mapID - 1) >= m_MapTable.Length)
		{
			return false;
		}
		return m_MapTable[mapID - 1].is_assetbundle;
	}

	/// <summary>
	/// マップテーブル
	/// </summary>
	public class MapTable
	{
		/// <summary>
		/// Parsed from the type attribute by a plain integer cast, so the XML number must match
		/// these values.
		/// </summary>
		public enum E_MAP_TYPE
		{
			NORMAL = 0,	// 通常
			SKY,		// 空中
			STORM,		// 嵐
			MAX
		}
		public int ground;
		public int bg;
		public int sky;
		public int cliff;
		public int under;
		public E_MAP_TYPE map_type;
		public bool is_assetbundle;
	}

	// ---------------------------------------
	//	開始
	// ---------------------------------------
	void Start()
	{
		// Runs once per component start and replaces all static tables.
		LoadMapTableXML();

		// Updateを止める
		this.enabled = false;
	}

	public static void LoadMapTableXML()
	{
		TextAsset textAsset = Resources.Load("Level/MapTable") as TextAsset;
		
		XmlDocument xmldoc = new XmlDocument();
		// No resolver, so DTDs or external entities named in the text are not fetched.
		xmldoc.XmlResolver = null;
		xmldoc.LoadXml(textAsset.text);
		
		// The document element must be named Root; each section below is optional, and a missing
		// one leaves its array and base path null.
		XmlNode root = xmldoc.SelectSingleNode(NODE_ROOT);
		
		XmlNode node = null;
		
		// グランドテクスチャ
		node = root.SelectSingleNode(NODE_GROUND);
		m_GroundTexture = CreateStringArray(node);
		m_BasePathGround = GetAttribute(node, ATTR_PATH);
		
		// オブジェクト
		node = root.SelectSingleNode(NODE_OBJECT);
		m_ObjectPrefab = CreateStringArray(node);
		m_BasePathObject = GetAttribute(node, ATTR_PATH);
		
		// スカイ
		node = root.SelectSingleNode(NODE_SKY);
		m_SkyPrefab = CreateStringArray(node);
		m_BasePathSky = GetAttribute(node, ATTR_PATH);
		
		// クリフ
		node = root.SelectSingleNode(NODE_CLIFF);
		m_CliffPrefab = CreateStringArray(node);
		m_BasePathCliff = GetAttribute(node, ATTR_PATH);
		
		// アンダー
		node = root.SelectSingleNode(NODE_UNDER);
		m_UnderPrefab = CreateStringArray(node);
		m_BasePathUnder = GetAttribute(node, ATTR_PATH);
		
		// マップテーブル
		node = root.SelectSingleNode(NODE_MAPTABLE);
		m_MapTable = CreateMapTable(node);
		
		// リソースは開放
		textAsset = null;
		xmldoc = null;
	}
	
	/// <summary>
	/// 文字列配列を作成
	/// </summary>
	/// <returns>The string array.</returns>
	private static string[] CreateStringArray(XmlNode top)
	{
		if(top == null)
		{
			return null;
		}
		
		// Collects the inner text of each data child in order, so the array index is the ID the
		// map table refers to; no data children gives null, not an empty array.
		XmlNodeList nodeList = top.SelectNodes(NODE_DATA);
		if(nodeList == null || nodeList.Count < 1)
		{
			return null;
		}
		
		int max = nodeList.Count;
		string[] dataArray = new string[max];
		for(int i=0; i<max; i++)
		{
			dataArray[i] = nodeList[i].InnerText;
		}
		
		return dataArray;
	}
	
	/// <summary>
	/// 属性を取得
	/// </summary>
	/// <returns>The attribute.</returns>
	/// <param name="element">Element.</param>
	private static string GetAttribute(XmlNode node, string attrName)
	{
		if(node == null || node.Attributes == null)
		{
			return null;
		}
		
		// A missing attribute yields null rather than an empty string.
		XmlNode attr = node.Attributes[attrName];
		if(attr == null)
		{
			return null;
		}
		
		return attr.InnerText;
	}
	
	/// <summary>
	/// マップテーブルを作成
	/// </summary>
	/// <returns>The map table.</returns>
	/// <param name="top">Top.</param>
	private static MapTable[] CreateMapTable(XmlNode top)
	{
		if(top == null)
		{
			return null;
		}
		
		XmlNodeList nodeList = top.SelectNodes(NODE_DATA);
		if(nodeList == null || nodeList.Count < 1)
		{
			return null;
		}

		int max = nodeList.Count;
		MapTable[] mapTable = new MapTable[max];
		for(int i=0; i<max; i++)
		{
			mapTable[i] = new MapTable();
			// Each data row needs all seven attributes: int.Parse and bool.Parse throw on a
			// missing (null) or non-numeric value, which stops the whole table load. The bg field
			// is read from the object attribute.
			mapTable[i].ground = int.Parse(GetAttribute(nodeList[i], ATTR_GROUND));
			mapTable[i].bg = int.Parse(GetAttribute(nodeList[i], ATTR_OBJECT));
			mapTable[i].sky = int.Parse(GetAttribute(nodeList[i], ATTR_SKY));
			mapTable[i].cliff = int.Parse(GetAttribute(nodeList[i], ATTR_CLIFF));
			mapTable[i].under = int.Parse(GetAttribute(nodeList[i], ATTR_UNDER));
			mapTable[i].map_type = (MapTable.E_MAP_TYPE)(int.Parse(GetAttribute(nodeList[i], ATTR_TYPE)));
			// bool.Parse accepts true or false in any letter case.
			mapTable[i].is_assetbundle = bool.Parse(GetAttribute(nodeList[i], ATTR_ASSETBUNDLE));
		}
		
		return mapTable;
	}
}
