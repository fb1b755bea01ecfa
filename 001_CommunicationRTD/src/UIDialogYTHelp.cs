/*
 * Help dialog built around a flick panel that starts in stages. Open calls InitYTHelp, the first
 * OpenAnimation after that calls InitYTHelpNextStep, and the first Show calls FunctionActive. Open
 * resets both flags, so the sequence repeats on every opening.
 */
using UnityEngine;

public class UIDialogYTHelp : UIDialogBase
{
	[SerializeField]
	private UIFlickPanelYTHelp m_FlickPanel;
	private bool m_FirstOpen;
	private bool m_FirstUpdate;

	protected override void Open()
	{
		this.m_FlickPanel.InitYTHelp();
		this.m_FirstOpen = false;
		this.m_FirstUpdate = false;
	}

	protected override void OpenAnimation()
	{
		if (!this.m_FirstOpen)
		{
			this.m_FlickPanel.InitYTHelpNextStep();
			this.m_FirstOpen = true;
		}
	}

	protected override void Show()
	{
		if (!this.m_FirstUpdate)
		{
			this.m_FlickPanel.FunctionActive();
			this.m_FirstUpdate = true;
		}
	}

	protected override void Close()
	{
	}

	protected override void Hide()
	{
	}

	public void OnButton_Close()
	{
		SoundManager.Instance.PlaySE(SoundManager.SEID.SEIDButtonOK);
		base.CloseRequest();
	}
}
