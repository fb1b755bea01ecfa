/*
 * Draws one dotted segment between two points by stretching and rotating its sprite; visibility
 * and alpha take effect only after Setup has fetched the sprite.
 */
using UnityEngine;

public class UIFieldMapDottedLine : MonoBehaviour
{
	private UISprite m_LineSprite;

	public void Setup(Vector3 start, Vector3 end)
	{
		this.m_LineSprite = base.GetComponent<UISprite>();
		Vector3 textureSize = UIFieldIcon.GetTextureSize(this.m_LineSprite);
		// Sprite height becomes the segment length, and the sprite is rotated from up to the
		// segment's direction.
		textureSize.y = (end - start).magnitude;
		base.transform.localScale = textureSize;
		Vector3 normalized = end - start;
		normalized = normalized.normalized;
		base.transform.localRotation = Quaternion.FromToRotation(Vector3.up, normalized);
		base.transform.localPosition = start;
	}

	public void SetVisible(bool enable)
	{
		if (null != this.m_LineSprite)
		{
			this.m_LineSprite.enabled = enable;
		}
	}

	public void SetAlpha(float alpha)
	{
		if (null != this.m_LineSprite)
		{
			Color color = this.m_LineSprite.color;
			color.a = alpha;
			this.m_LineSprite.color = color;
		}
	}
}
