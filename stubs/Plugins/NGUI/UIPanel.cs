// Stand-in for NGUI's UIPanel: the widgets drawn together under one clip rectangle. It keeps the clip
// rectangle (centre x, y and size z, w) and the widgets added to it; nothing is drawn.
using System.Collections.Generic;
using UnityEngine;

public class UIPanel : MonoBehaviour
{
	[SerializeField] Vector4 mClipRange = Vector4.zero;

	List<UIWidget> mWidgets = new List<UIWidget>();

	public Vector4 clipRange
	{
		get { return mClipRange; }
		set { mClipRange = value; }
	}

	public void AddWidget(UIWidget w)
	{
		if (w != null && !mWidgets.Contains(w))
		{
			mWidgets.Add(w);
		}
	}

	/// <summary>
	/// Rebuilds the panel's draw calls; nothing is drawn here.
	/// </summary>
	public void Refresh()
	{
	}
}
