using UnityEngine;

/// <summary>
/// Data transfer password screen: each time it opens it has the server make a new transfer password
/// (make_password) and shows it with the user ID, the two that the new device's transfer form takes.
/// </summary>
public class MMEtcTransPass : UIMenuCtrl
{
	[SerializeField]
	private UILabel		m_Label_UserID = null;

	[SerializeField]
	private UILabel		m_Label_Password = null;

	public override void Reset()
	{
		base.Reset();

		m_MyMode = UIMainMenu.MENU_MODE.ETC_DATA_TRANCE_PASS;
		m_BackMode = UIMainMenu.MENU_MODE.ETC_DATA_TRANCE_MENU;

		m_TitleKey			= "MT_ETC_TRANS_PASS";
		m_UnderMessageKey	= "MS_TRANS_PASS";
		m_HelpKey			= "MH_TRANS_PASS";
	}

	// Update
	void Update()
	{
		if (BaseUpdate() == false)
			return;

		switch (m_Mode)
		{
		case 0:
			m_Label_UserID.text = ClientData.m_ComPlayerData.user_id.ToString();
			m_Label_Password.text = string.Empty;
			StartCoroutine(Singleton<ComManager>.Instance.MakePassword());
			m_Mode++;
			break;

		case 1:
			// BaseUpdate holds this until the request has ended; a failed request leaves the password empty.
			if (UIMenuCtrl.m_CloseMenuCount == 0)
			{
				if (ComManager.m_LastError == CommunicationRTD.PROC_CODE.OK)
				{
					m_Label_Password.text = ClientData.m_PlayerLogin.move_password;
				}
				Open();
				m_Mode++;
			}
			break;

		case 2:
			if (openRequest == false)
			{
				menuActive = true;
				m_Mode = 100;
			}
			break;

		case 100:
			if (closeRequest == true)
			{
				Close(true);
			}
			break;
		}
	}
}
