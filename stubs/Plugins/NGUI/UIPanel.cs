// Stand-in for NGUI's UIPanel: the widgets drawn together under one clip rectangle. It keeps the clip
// rectangle (centre x, y and size z, w); nothing is drawn, so widgets added to it are not kept.
using UnityEngine;

public class UIPanel : MonoBehaviour
{
	[SerializeField] Vector4 mClipRange = Vector4.zero;

	public Vector4 clipRange
	{
		get { return mClipRange; }
		set { mClipRange = value; }
	}

	public void AddWidget(UIWidget w)
	{
	}

	/// <summary>
	/// Rebuilds the panel's draw calls; nothing is drawn here.
	/// </summary>
	public void Refresh()
	{
	}
}
