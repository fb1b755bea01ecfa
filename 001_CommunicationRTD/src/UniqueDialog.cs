using UnityEngine;

/// <summary>
/// Base of the dialogs a screen owns itself (not the resident Dialog table). Open shows the
/// dialog with its open animation, Close plays the close animation, and the owner calls Disable
/// once that has finished (animation.isPlaying is false) to hide it.
/// </summary>
public class UniqueDialog : MonoBehaviour
{
	protected const string ANIM_OPEN_NAME = "dialog_open";
	protected const string ANIM_CLOSE_NAME = "dialog_close";

	protected virtual void Awake()
	{
		// The owners poll animation.isPlaying, so the dialog always has an Animation.
		if (base.animation == null)
		{
			base.gameObject.AddComponent<Animation>();
		}
	}

	public void Open()
	{
		base.gameObject.SetActive(true);
		PlayAnimation(ANIM_OPEN_NAME);
	}

	public virtual void Close()
	{
		PlayAnimation(ANIM_CLOSE_NAME);
	}

	public virtual void Disable()
	{
		if (base.animation != null)
		{
			base.animation.Stop();
		}
		base.gameObject.SetActive(false);
	}

	private void PlayAnimation(string clipName)
	{
		Animation anim = base.animation;
		if (anim == null)
		{
			return;
		}
		anim.Stop();
		if (anim.GetClip(clipName) != null)
		{
			anim.Play(clipName);
		}
	}
}
