/*
 * Options dialog. Each Open sets the BGM, sound effect, date-time and display switches from the
 * values saved in SaveDataManager.m_YTData, passing false as the second argument for all four. The
 * close button plays the OK sound and requests the close.
 */
using UnityEngine;

public class UIDialogYTOption : UIDialogBase
{
	[SerializeField]
	private UIButtonYTOptionSwitch m_BGMSwitch;
	[SerializeField]
	private UIButtonYTOptionSwitch m_SESwitch;
	[SerializeField]
	private UIButtonYTOptionSwitch m_DateTimeSwitch;
	[SerializeField]
	private UIButtonYTOptionSwitch m_DisplaySwitch;

	protected override void Open()
	{
		this.m_BGMSwitch.SetSwitchFlag(SaveDataManager.m_YTData.m_YTBGM, false);
		this.m_SESwitch.SetSwitchFlag(SaveDataManager.m_YTData.m_YTSE, false);
		this.m_DateTimeSwitch.SetSwitchFlag(SaveDataManager.m_YTData.m_YTDateTime, false);
		this.m_DisplaySwitch.SetSwitchFlag(SaveDataManager.m_YTData.m_YTDisplay, false);
	}

	public void OnButton_Close()
	{
		SoundManager.Instance.PlaySE(SoundManager.SEID.SEIDButtonOK);
		base.CloseRequest();
	}
}
