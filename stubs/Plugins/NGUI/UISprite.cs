// Stand-in for NGUI's UISprite: a widget that shows one named sprite of an atlas. It keeps the atlas and
// sprite name; MakePixelPerfect scales it to the sprite's outer size in pixels.
using UnityEngine;

public class UISprite : UIWidget
{
	[SerializeField] UIAtlas mAtlas;
	[SerializeField] string mSpriteName = "";

	public UIAtlas atlas
	{
		get { return mAtlas; }
		set { mAtlas = value; }
	}

	public string spriteName
	{
		get { return mSpriteName; }
		set { mSpriteName = value; }
	}

	public UIAtlas.Sprite sprite
	{
		get { return (mAtlas != null) ? mAtlas.GetSprite(mSpriteName) : null; }
	}

	public override Material material
	{
		get { return (mAtlas != null) ? mAtlas.spriteMaterial : null; }
	}

	/// <summary>
	/// The sprite's outer rectangle in texture coordinates (0..1), from its rectangle in atlas pixels.
	/// </summary>
	public Rect outerUV
	{
		get
		{
			UIAtlas.Sprite sp = sprite;
			if (sp == null)
			{
				return new Rect(0f, 0f, 1f, 1f);
			}
			Texture tex = mainTexture;
			if (tex == null || tex.width == 0 || tex.height == 0)
			{
				return sp.outer;
			}
			Rect r = sp.outer;
			return Rect.MinMaxRect(r.xMin / tex.width, 1f - r.yMax / tex.height, r.xMax / tex.width, 1f - r.yMin / tex.height);
		}
	}

	public override void MakePixelPerfect()
	{
		UIAtlas.Sprite sp = sprite;
		if (sp == null)
		{
			return;
		}
		Vector3 scale = cachedTransform.localScale;
		scale.x = Mathf.RoundToInt(sp.outer.width);
		scale.y = Mathf.RoundToInt(sp.outer.height);
		scale.z = 1f;
		cachedTransform.localScale = scale;
	}
}
