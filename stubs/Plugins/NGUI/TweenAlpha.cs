// Stand-in for NGUI's TweenAlpha: tweens the alpha of the widget on its object (or below it).
using UnityEngine;

public class TweenAlpha : UITweener
{
	public float from = 1f;
	public float to = 1f;

	public float alpha
	{
		get
		{
			UIWidget w = GetComponentInChildren<UIWidget>();
			return (w != null) ? w.alpha : 0f;
		}
		set
		{
			UIWidget w = GetComponentInChildren<UIWidget>();
			if (w != null)
			{
				w.alpha = value;
			}
		}
	}

	protected override void OnUpdate(float factor, bool isFinished)
	{
		alpha = Mathf.Lerp(from, to, factor);
	}

	/// <summary>
	/// Tweens go's alpha from its current value to alpha; here it is set at once.
	/// </summary>
	public static TweenAlpha Begin(GameObject go, float duration, float alpha)
	{
		TweenAlpha comp = UITweener.Begin<TweenAlpha>(go, duration);
		comp.from = comp.alpha;
		comp.to = alpha;
		comp.Play(true);
		return comp;
	}
}
