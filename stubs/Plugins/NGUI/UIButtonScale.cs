// Stand-in for NGUI's UIButtonScale: the scale a button takes while hovered or pressed; not animated here.
using UnityEngine;

public class UIButtonScale : MonoBehaviour
{
	public Vector3 pressed = new Vector3(1.05f, 1.05f, 1.05f);
}
