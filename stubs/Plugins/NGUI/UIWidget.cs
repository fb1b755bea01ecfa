// Stand-in for NGUI's UIWidget: the base of every NGUI widget. It keeps what is set (colour, alpha, pivot);
// nothing is drawn.
using UnityEngine;

public class UIWidget : MonoBehaviour
{
	public enum Pivot
	{
		TopLeft,
		Top,
		TopRight,
		Left,
		Center,
		Right,
		BottomLeft,
		Bottom,
		BottomRight,
	}

	[SerializeField] Color mColor = Color.white;
	[SerializeField] Pivot mPivot = Pivot.Center;

	public Color color
	{
		get { return mColor; }
		set { mColor = value; }
	}

	public float alpha
	{
		get { return mColor.a; }
		set { mColor.a = value; }
	}

	public Pivot pivot
	{
		get { return mPivot; }
		set { mPivot = value; }
	}

	public Transform cachedTransform
	{
		get { return transform; }
	}

	public virtual Material material
	{
		get { return null; }
		set { }
	}

	public virtual Texture mainTexture
	{
		get { Material mat = material; return (mat != null) ? mat.mainTexture : null; }
		set { }
	}

	/// <summary>
	/// Scales the widget to its content's size in pixels; the base widget has no content.
	/// </summary>
	public virtual void MakePixelPerfect()
	{
	}
}
