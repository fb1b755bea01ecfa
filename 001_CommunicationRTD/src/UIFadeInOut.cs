/*
 * Fades this object's renderer between clear and white through a FadeColor: it is enabled and
 * tinted while UpdateColor returns true, and disabled once the current alpha is zero or below.
 */
using UnityEngine;

public class UIFadeInOut : MonoBehaviour
{
	FadeColor fadeColor;

	void Awake()
	{
		// Starts hidden until Update sees UpdateColor return true.
		this.fadeColor = new FadeColor( Color.clear, Color.white );
        this.gameObject.GetComponent<Renderer>().enabled = false;
	}
	
	void Update ()
	{
        if (this.fadeColor.UpdateColor())
        {
            this.gameObject.GetComponent<Renderer>().enabled = true;
            this.gameObject.GetComponent<Renderer>().material.color = this.fadeColor.CurrentColor;
        }
        else if (this.fadeColor.CurrentColor.a <= 0)
        {
            this.gameObject.GetComponent<Renderer>().enabled = false;
        }
	}

	public void FadeIn(float time) 
	{
        this.fadeColor.FadeIn(time);
	}

	public void FadeOut(float time) 
	{
        this.fadeColor.FadeOut(time);
	}
}
