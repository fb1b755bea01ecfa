// Stand-in for NGUI's UIDragPanelContents: put on a panel's items, it names their draggable panel (which has
// no momentum here for a press to stop).
using UnityEngine;

public class UIDragPanelContents : MonoBehaviour
{
	public UIDraggablePanel draggablePanel;
}
