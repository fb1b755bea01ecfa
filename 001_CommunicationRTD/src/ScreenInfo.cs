/*
 * Static 640x960 screen size; Start recomputes WidthRatio from Width / Height, which is 2/3 by
 * default.
 */
using UnityEngine;

public class ScreenInfo : MonoBehaviour
{
	public static float	Width         = 640.0f;
	public static float	Height        = 960.0f;
	public static float WidthRatio    = 2.0f/3.0f;

	// Use this for initialization
	void Start ()
	{
		WidthRatio    = Width / Height;
	}
}
