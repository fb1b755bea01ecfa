/*
 * Inspector-set objects marking the left, center and right positions at the screen's bottom and
 * top edges.
 */
using UnityEngine;

public class ScreenMarker : MonoBehaviour
{
	public GameObject	m_ScreenBottomLeft;
	public GameObject	m_ScreenBottomCenter;
	public GameObject	m_ScreenBottomRight;

	public GameObject	m_ScreenTopLeft;
	public GameObject	m_ScreenTopCenter;
	public GameObject	m_ScreenTopRight;
}
