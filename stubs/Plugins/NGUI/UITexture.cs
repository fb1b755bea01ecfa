// Stand-in for NGUI's UITexture: a widget that shows a whole texture. It keeps the texture, material and
// UV rectangle; MakePixelPerfect scales it to the shown part of the texture in pixels.
using UnityEngine;

public class UITexture : UIWidget
{
	[SerializeField] Material mMat;
	[SerializeField] Texture mTexture;
	[SerializeField] Rect mRect = new Rect(0f, 0f, 1f, 1f);

	public override Material material
	{
		get { return mMat; }
		set { mMat = value; }
	}

	public override Texture mainTexture
	{
		get
		{
			if (mTexture != null)
			{
				return mTexture;
			}
			return (mMat != null) ? mMat.mainTexture : null;
		}
		set { mTexture = value; }
	}

	public Rect uvRect
	{
		get { return mRect; }
		set { mRect = value; }
	}

	public override void MakePixelPerfect()
	{
		Texture tex = mainTexture;
		if (tex == null)
		{
			return;
		}
		Vector3 scale = cachedTransform.localScale;
		scale.x = Mathf.RoundToInt(tex.width * mRect.width);
		scale.y = Mathf.RoundToInt(tex.height * mRect.height);
		scale.z = 1f;
		cachedTransform.localScale = scale;
	}
}
