/*
 * Switch button for one tree option. SetSwitchFlag sets the ON and OFF objects; with apply it also
 * writes the flag into SaveDataManager.m_YTData, applies its effect and saves. OnClick flips the
 * last flag.
 */
using UnityEngine;

/// <summary>
/// ヨリシロの木のオプション切り替えボタン(BGM・SE・時計・画面常時ON)。押すと切り替えて保存する。
/// </summary>
public class UIButtonYTOptionSwitch : MonoBehaviour
{
	/// <summary>
	/// 受け持つオプション
	/// </summary>
	public enum eOption
	{
		BGM,
		SE,
		DATE_TIME,		// 時計表示
		DISPLAY,		// 画面常時ON
	}

	[SerializeField]
	private eOption m_Option;
	[SerializeField]
	private GameObject m_OnObj;		// ONの表示
	[SerializeField]
	private GameObject m_OffObj;	// OFFの表示

	/// <summary>
	/// OnClick flips this, so the display should be set with apply false when the screen opens.
	/// </summary>
	private bool m_Flag;

	/// <summary>
	/// 表示を合わせる
	/// </summary>
	/// <param name="flag">ONならtrue</param>
	/// <param name="apply">オプションに書き込んで保存し、効果を出すならtrue(開いたときの表示合わせはfalse)</param>
	public void SetSwitchFlag(bool flag, bool apply)
	{
		m_Flag = flag;
		if (null != m_OnObj)
		{
			m_OnObj.SetActive(flag);
		}
		if (null != m_OffObj)
		{
			m_OffObj.SetActive(!flag);
		}

		if (!apply)
		{
			return;
		}

		SaveYorishiroTree save = SaveDataManager.m_YTData;
		if (null == save)
		{
			// Without save data only the display changes; nothing is stored or applied.
			return;
		}
		switch (m_Option)
		{
		case eOption.BGM:
			save.m_YTBGM = flag;
			if (flag)
			{
				// BGM takes effect at once; SE and DATE_TIME are only stored here.
				Singleton<SoundManager>.Instance.RePlayBGM();
			}
			else
			{
				Singleton<SoundManager>.Instance.StopAllBGM();
			}
			break;
		case eOption.SE:
			save.m_YTSE = flag;
			break;
		case eOption.DATE_TIME:
			save.m_YTDateTime = flag;
			break;
		case eOption.DISPLAY:
			save.m_YTDisplay = flag;
			Screen.sleepTimeout = flag ? SleepTimeout.NeverSleep : SleepTimeout.SystemSetting;
			break;
		}
		// Saved on every applied change.
		SaveDataManager.Save();
	}

	/// <summary>
	/// 押された
	/// </summary>
	public void OnClick()
	{
		SetSwitchFlag(!m_Flag, true);
		Singleton<SoundManager>.Instance.PlaySE(SoundManager.SEID.SEIDButtonOK);
	}
}
