using UnityEngine;

/// <summary>
/// Change-name screen: sends the name typed in (change_user_name). As in the first run, an empty name is
/// refused here and a name the server refuses (NG_NAME) is refused with its dialog; an accepted name is
/// the player's from then on and the header shows it.
/// </summary>
public class MMEtcChangeName : UIMenuCtrl
{
	Dialog m_Dialog = null;

	[SerializeField]
	private UIButtonMessage m_Btn = null;

	[SerializeField]
	private UILabel		m_Label_InputName = null;

	public override void Reset()
	{
		base.Reset();

		m_MyMode = UIMainMenu.MENU_MODE.ETC_CHANGE_NAME;
		m_BackMode = UIMainMenu.MENU_MODE.ETC_MENU;

		m_TitleKey			= "MT_ETC_CHANGE_NAME";
		m_UnderMessageKey	= "MS_ETC_CHANGE_NAME";
	}

	// Update
	void Update()
	{
		if (BaseUpdate() == false)
			return;

		switch (m_Mode)
		{
		case 0:
			if (UIMenuCtrl.m_CloseMenuCount == 0)
			{
				Open();
				m_Mode++;
			}
			break;

		case 1:
			if (openRequest == false)
			{
				menuActive = true;
				m_Mode = 3;
			}
			break;

		case 3:
			if (closeRequest == true)
			{
				Close(true);
			}
			break;

		case 5:
			// BaseUpdate holds this until the request has ended. Back in the Etc menu the header shows the new name.
			if (ComManager.m_LastError == CommunicationRTD.PROC_CODE.OK)
			{
				ClientData.m_ComPlayerData.user_name = ComManager.m_ChangeUserName;
				m_Btn.collider.enabled = true;
				MainMenu.Instance.MenuBack();
				m_Mode = 3;
			}
			else if (ComManager.m_LastError == CommunicationRTD.PROC_CODE.NG_NAME)
			{
				m_Dialog = Dialog.Open1B("ER_NG_NAME", "BTN_OK", true);
				m_Mode = 50;
			}
			else
			{
				// ComManager has shown its own dialog for any other failure.
				m_Btn.collider.enabled = true;
				m_Mode = 3;
			}
			break;

		case 50:
			if (m_Dialog.dmode == Dialog.DIALOG_MODE.CLOSED)
			{
				m_Dialog = null;
				m_Mode = 3;
				// Re-enables the send button that RequestChangeName disabled, so the player can try again.
				m_Btn.collider.enabled = true;
			}
			break;
		}
	}

	private void RequestChangeName()
	{
		if (m_Mode == 3)
		{
			Singleton<SoundManager>.Instance.PlaySE(SoundManager.SEID.SEIDButtonOK);
			m_Btn.collider.enabled = false;

			if (m_Label_InputName.text.Length > 0)
			{
				StartCoroutine(Singleton<ComManager>.Instance.ChangeUserName(m_Label_InputName.text));
				m_Mode = 5;
			}
			else
			{
				m_Dialog = Dialog.Open1B("INST_NAME_ERROR", "BTN_OK", true);
				m_Mode = 50;
			}
		}
	}
}
