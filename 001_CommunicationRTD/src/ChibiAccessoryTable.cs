using UnityEngine;

/// <summary>
/// ちびしろのアクセサリ画像テーブル。1枚のテクスチャにまとめたアクセサリの、名前ごとの表示範囲を持つ。
/// </summary>
public class ChibiAccessoryTable : MonoBehaviour
{
	/// <summary>
	/// アクセサリ1つ分
	/// </summary>
	[System.Serializable]
	public class Entry
	{
		public string name;				// 画像名(y_icon_000 など)
		public TextureInfo info;		// テクスチャ上の範囲
	}

	[SerializeField]
	private Texture2D m_Texture;		// アクセサリをまとめたテクスチャ
	[SerializeField]
	private Entry[] m_Entries;			// 画像ごとの範囲

	/// <summary>
	/// アクセサリをまとめたテクスチャ
	/// </summary>
	public Texture2D GetTexture()
	{
		return m_Texture;
	}

	/// <summary>
	/// 画像名から範囲を取得。無ければnull。
	/// </summary>
	public TextureInfo GetAccessoryTextureInfo(string name)
	{
		if (null == m_Entries)
		{
			return null;
		}
		for (int i = 0; i < m_Entries.Length; ++i)
		{
			if (null != m_Entries[i] && m_Entries[i].name == name)
			{
				return m_Entries[i].info;
			}
		}
		return null;
	}
}
