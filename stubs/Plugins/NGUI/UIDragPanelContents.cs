// Stand-in for NGUI's UIDragPanelContents: put on a panel's items, it passes presses on to its draggable panel.
using UnityEngine;

public class UIDragPanelContents : MonoBehaviour
{
	public UIDraggablePanel draggablePanel;

	void OnPress(bool pressed)
	{
		if (enabled && draggablePanel != null)
		{
			draggablePanel.Press(pressed);
		}
	}
}
