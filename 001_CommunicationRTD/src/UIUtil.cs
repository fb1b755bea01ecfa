using System.Text;
using UnityEngine;

/// <summary>
/// Helpers shared by the menu screens: map atlases for area icons and quest banners, number
/// text, component buffers built from an original object, and fitting a scroll list.
/// </summary>
public class UIUtil
{
	/// <summary>Banner atlases, loaded on first use in MapAtlasData.BannerAtlas order.</summary>
	private static UIAtlas[] s_BannerAtlas = null;

	/// <summary>
	/// Gives sprite the map icon atlas that holds its sprite name (MapAtlasData.IconTable). The
	/// atlases MainMenu has loaded are used first. An unknown name leaves the atlas as it is.
	/// </summary>
	public static void SetIconAtlas(ref UISprite sprite)
	{
		if (sprite == null)
		{
			return;
		}
		int index = FindAtlasIndex(MapAtlasData.IconTable, sprite.spriteName);
		if (index < 0 || index >= MapAtlasData.IconAtlas.Length)
		{
			return;
		}
		UIAtlas atlas = null;
		if (MainMenu.Instance != null && MainMenu.Instance.m_MapIconAtlas != null && index < MainMenu.Instance.m_MapIconAtlas.Length)
		{
			atlas = MainMenu.Instance.m_MapIconAtlas[index];
		}
		if (atlas == null)
		{
			atlas = Resources.Load("Map/" + MapAtlasData.IconAtlas[index], typeof(UIAtlas)) as UIAtlas;
		}
		if (atlas != null)
		{
			sprite.atlas = atlas;
		}
	}

	/// <summary>
	/// Gives sprite the banner atlas that holds its sprite name (MapAtlasData.BannerTable, first
	/// match). An unknown name leaves the atlas as it is.
	/// </summary>
	public static void SetQuestBannerAtlas(ref UISprite sprite)
	{
		if (sprite == null)
		{
			return;
		}
		int index = FindAtlasIndex(MapAtlasData.BannerTable, sprite.spriteName);
		if (index < 0 || index >= MapAtlasData.BannerAtlas.Length)
		{
			return;
		}
		if (s_BannerAtlas == null)
		{
			s_BannerAtlas = new UIAtlas[MapAtlasData.BannerAtlas.Length];
		}
		if (s_BannerAtlas[index] == null)
		{
			s_BannerAtlas[index] = Resources.Load("Map/" + MapAtlasData.BannerAtlas[index], typeof(UIAtlas)) as UIAtlas;
		}
		if (s_BannerAtlas[index] != null)
		{
			sprite.atlas = s_BannerAtlas[index];
		}
	}

	private static int FindAtlasIndex(MapAtlasData.SpriteParam[] table, string spriteName)
	{
		if (table == null || string.IsNullOrEmpty(spriteName))
		{
			return -1;
		}
		for (int i = 0; i < table.Length; i++)
		{
			if (table[i] != null && table[i].sprite == spriteName)
			{
				return table[i].atlasIndex;
			}
		}
		return -1;
	}

	/// <summary>
	/// Appends value with at least digits digits, padded with leading zeros; 5 with 2 digits gives
	/// "05", 123 gives "123". A negative value gets its sign before the zeros.
	/// </summary>
	public static void MakeNumberString(StringBuilder sb, int value, int digits)
	{
		if (sb == null)
		{
			return;
		}
		long number = value;
		if (number < 0)
		{
			sb.Append('-');
			number = -number;
		}
		string text = number.ToString();
		for (int i = text.Length; i < digits; i++)
		{
			sb.Append('0');
		}
		sb.Append(text);
	}

	/// <summary>
	/// Makes buffer hold at least count components. Entries already there are kept; each new one
	/// is a copy of original, put under the same parent with the same local scale, and its T
	/// component is stored. A buffer larger than count is left as it is.
	/// </summary>
	public static void ExtensionComponentBuffer<T>(ref T[] buffer, GameObject original, int count) where T : Component
	{
		int oldCount = (buffer == null) ? 0 : buffer.Length;
		if (count <= oldCount || original == null)
		{
			return;
		}
		T[] newBuffer = new T[count];
		for (int i = 0; i < oldCount; i++)
		{
			newBuffer[i] = buffer[i];
		}
		for (int i = oldCount; i < count; i++)
		{
			GameObject copy = Object.Instantiate(original) as GameObject;
			if (copy == null)
			{
				continue;
			}
			copy.transform.parent = original.transform.parent;
			copy.transform.localPosition = original.transform.localPosition;
			copy.transform.localScale = original.transform.localScale;
			copy.SetActive(true);
			newBuffer[i] = copy.GetComponent<T>();
		}
		buffer = newBuffer;
	}

	/// <summary>
	/// Fits a scroll list to its contents after it was built: the list goes back to its start.
	/// When the bar shows that at least limit of the contents is visible (barSize 0.95 or more
	/// with the default limit), the list cannot be dragged and the bar is hidden; otherwise both
	/// are turned on.
	/// </summary>
	public static void FixDraggablePanel(UIDraggablePanel panel, UIScrollBar scrollBar, float limit)
	{
		if (panel == null)
		{
			return;
		}
		panel.ResetPosition();
		bool scroll = (scrollBar == null) || (scrollBar.barSize < limit);
		panel.enabled = scroll;
		if (scrollBar != null)
		{
			scrollBar.gameObject.SetActive(scroll);
		}
	}
}
