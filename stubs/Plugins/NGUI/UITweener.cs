// Stand-in for NGUI's UITweener: the base of the tweens. Nothing animates here: playing a tween sets its
// end value at once (forward: "to", reverse: "from"). A Once tween then counts as finished and disables
// itself. Loop and PingPong tweens never finish.
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
	public enum Style
	{
		Once,
		Loop,
		PingPong,
	}

	public Style style = Style.Once;

	bool mForward = true;

	/// <summary>
	/// Sets the tweened value at factor (0: from, 1: to).
	/// </summary>
	protected abstract void OnUpdate(float factor, bool isFinished);

	public void Play(bool forward)
	{
		mForward = forward;
		float factor = forward ? 1f : 0f;
		if (style != Style.Once)
		{
			OnUpdate(factor, false);
			enabled = true;
			return;
		}
		OnUpdate(factor, true);
		enabled = false;
	}

	public void Reset()
	{
		OnUpdate(mForward ? 0f : 1f, false);
	}

	/// <summary>
	/// Gets or adds the tween of type T on go, reset as NGUI's Begin does (Once).
	/// </summary>
	public static T Begin<T>(GameObject go, float duration) where T : UITweener
	{
		T comp = go.GetComponent<T>();
		if (comp == null)
		{
			comp = go.AddComponent<T>();
		}
		comp.style = Style.Once;
		comp.enabled = true;
		return comp;
	}
}
