// Stand-in for NGUI's UIDraggablePanel: a clipped panel whose contents the player drags. Moving it shifts
// the object one way and the panel's clip rectangle the other, as NGUI does; there is no momentum or spring
// here, so there is nothing to stop or reset.
using UnityEngine;

public class UIDraggablePanel : MonoBehaviour
{
	/// <summary>
	/// A press or a release; there is no momentum to stop.
	/// </summary>
	public void Press(bool pressed)
	{
	}

	public void ResetMomentum()
	{
	}

	public void ResetPosition()
	{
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
	/// Puts the panel back at the given local position.
	/// </summary>
	public void ResetTransformPosition(Vector3 pos)
	{
		transform.localPosition = pos;
	}
}
