using UnityEngine;

/// <summary>
/// Put on the background that moves when a boss appears. The background registers itself in
/// obj; the static calls play its animation, or jump to the animation's end when the scene is
/// rebuilt after the boss has already appeared.
/// </summary>
public class BGAnimation : MonoBehaviour
{
	public static GameObject obj;

	void Awake()
	{
		obj = gameObject;
	}

	void OnDestroy()
	{
		if( obj == gameObject )
		{
			obj = null;
		}
	}

	public static void AnimationBG()
	{
		Animation anim = GetAnimation();
		if( anim != null )
		{
			anim.Play();
		}
	}

	public static void AnimationBG_LastFrame()
	{
		Animation anim = GetAnimation();
		if( anim == null || anim.clip == null )
		{
			return;
		}
		anim.Play();
		AnimationState state = anim[ anim.clip.name ];
		if( state != null )
		{
			state.time = state.length;
			anim.Sample();
		}
	}

	private static Animation GetAnimation()
	{
		if( obj == null )
		{
			return null;
		}
		return obj.GetComponent<Animation>();
	}
}
