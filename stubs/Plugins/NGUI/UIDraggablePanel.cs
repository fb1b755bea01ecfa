// Stand-in for NGUI's UIDraggablePanel: a clipped panel whose contents the player drags. Moving it shifts
// the object one way and the panel's clip rectangle the other, as NGUI does; there is no momentum or spring
// here, so resetting the scroll only stops it.
using UnityEngine;

public class UIDraggablePanel : MonoBehaviour
{
	public Vector3 currentMomentum = Vector3.zero;

	/// <summary>
	/// A press (true) stops the panel; a release (false) ends the drag.
	/// </summary>
	public void Press(bool pressed)
	{
		if (pressed)
		{
			ResetMomentum();
		}
	}

	public void ResetMomentum()
	{
		currentMomentum = Vector3.zero;
	}

	public void ResetPosition()
	{
		ResetMomentum();
	}

	public void MoveRelative(Vector3 relative)
	{
		transform.localPosition += relative;
		UIPanel panel = GetComponent<UIPanel>();
		if (panel != null)
		{
			Vector4 cr = panel.clipRange;
			cr.x -= relative.x;
			cr.y -= relative.y;
			panel.clipRange = cr;
		}
	}

	/// <summary>
	/// Puts the panel back at the given local position, stopped.
	/// </summary>
	public void ResetTransformPosition(Vector3 pos)
	{
		ResetMomentum();
		transform.localPosition = pos;
	}
}
