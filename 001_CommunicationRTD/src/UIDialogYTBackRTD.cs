/*
 * Simple dialog whose only action plays the OK sound and closes it.
 */
using UnityEngine;

public class UIDialogYTBackRTD : UIDialogBase
{
	public void OnButton_Close()
	{
		SoundManager.Instance.PlaySE(SoundManager.SEID.SEIDButtonOK);
		base.CloseRequest();
	}
}
