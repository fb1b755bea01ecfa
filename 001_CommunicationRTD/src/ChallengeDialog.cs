/*
 * Shows one challenge reward dialog. Open activates the object and plays the open clip. Close
 * plays only the close clip and leaves the object active until Disable is called. Init copies the
 * menu's clear total, and the point of its current reward, into whichever labels are assigned.
 * Clip playback is skipped when the object has no Animation component or lacks the named clip.
 */
using UnityEngine;

/// <summary>
/// チャレンジ報酬のダイアログ. 開く・閉じるアニメーションの終わりは呼び出し側が animation で待つ
/// </summary>
public class ChallengeDialog : MonoBehaviour
{
	private const string ANIM_OPEN = "dialog_questInfo_open";
	private const string ANIM_CLOSE = "dialog_questInfo_close";

	/// <summary>
	/// 達成したチャレンジの数
	/// </summary>
	public UILabel m_LabelClearNumber;

	/// <summary>
	/// 報酬に必要なチャレンジの数 (報酬が無いダイアログでは未設定)
	/// </summary>
	public UILabel m_LabelRewardPoint;

	public void Open()
	{
		gameObject.SetActive(true);
		PlayAnimation(ANIM_OPEN);
	}

	public void Close()
	{
		PlayAnimation(ANIM_CLOSE);
	}

	public void Disable()
	{
		gameObject.SetActive(false);
	}

	/// <summary>
	/// メニューの状態を表示する
	/// </summary>
	public void Init(ChallengeMenu menu)
	{
		if (m_LabelClearNumber != null)
		{
			m_LabelClearNumber.text = menu.m_ClearTotalNumber.ToString();
		}
		if (m_LabelRewardPoint != null)
		{
			m_LabelRewardPoint.text = (menu.m_ChallengeRewardMaster != null) ? menu.m_ChallengeRewardMaster.point.ToString() : string.Empty;
		}
	}

	private void PlayAnimation(string clipName)
	{
		if (animation == null)
		{
			return;
		}
		AnimationClip clip = animation.GetClip(clipName);
		if (clip != null)
		{
			// Assigning the clip first makes the parameterless Play start it; when the clip is
			// missing, whatever was playing is left untouched.
			animation.clip = clip;
			animation.Play();
		}
	}
}
