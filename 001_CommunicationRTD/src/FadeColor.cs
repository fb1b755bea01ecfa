/*
 * Moves CurrentColor between SrcColor and DestColor over a given time. FadeIn or FadeOut sets a
 * per-second rate, and UpdateColor must run each frame to apply it; it returns true while a fade
 * is active.
 */
using UnityEngine;

public class FadeColor
{
	public Color SrcColor;

	public Color DestColor;

	public Color CurrentColor;

	private float fadeScale;

	public FadeColor(Color src, Color dest)
	{
		this.SrcColor = src;
		this.DestColor = dest;
		this.CurrentColor = src;
		this.fadeScale = 0f;
	}

	public bool UpdateColor()
	{
		if (this.fadeScale != 0f)
		{
			// Each step adds a scaled DestColor, and only alpha decides the end. With a time of 2
			// the rate is 0.5, so alpha moves 0.5 per second.
			this.CurrentColor += this.DestColor * this.fadeScale * Time.deltaTime;
			if (this.fadeScale > 0f)
			{
				if (this.CurrentColor.a >= 1f)
				{
					this.CurrentColor = this.DestColor;
					this.fadeScale = 0f;
				}
			}
			else if (this.CurrentColor.a <= 0f)
			{
				this.CurrentColor = this.SrcColor;
				this.fadeScale = 0f;
			}
			return true;
		}
		return false;
	}

	public void FadeIn(float time)
	{
		// Times of 0.01 seconds or less jump straight to the end colour.
		if (time <= 0.01f)
		{
			this.CurrentColor = this.DestColor;
			this.fadeScale = 0f;
		}
		else
		{
			this.fadeScale = 1f / time;
		}
	}

	public void FadeOut(float time)
	{
		if (time <= 0.01f)
		{
			this.CurrentColor = this.SrcColor;
			this.fadeScale = 0f;
		}
		else
		{
			this.fadeScale = -1f / time;
		}
	}
}
