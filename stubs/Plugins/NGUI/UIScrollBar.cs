// Stand-in for NGUI's UIScrollBar: its background and foreground sprites and the bar's size (0..1).
using UnityEngine;

public class UIScrollBar : MonoBehaviour
{
	public UISprite background;
	public UISprite foreground;

	[SerializeField] float mSize = 1f;

	public float barSize
	{
		get { return mSize; }
	}
}
