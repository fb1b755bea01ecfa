using UnityEngine;

// 更新内容
public class MMEtcUpdateInfo : UIMenuCtrl
{
	public override void Reset()
	{
		base.Reset();

		// Reached from the Etc menu and from the gacha banner, so back goes to the screen it came from.
		m_MyMode = UIMainMenu.MENU_MODE.ETC_UPDATE_INFO;
		m_BackMode = UIMainMenu.MENU_MODE.BACK;

		m_TitleKey = "MT_ETC_UPDATE_INFO";
		m_UnderMessageKey = "MS_ETC_UPDATE_INFO";
	}

	// Update
	protected void Update()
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
				m_Mode = 100;
			}
			break;

		case 100:
			// The page only swallows taps until it is closed.
			if (isClick == true)
			{
				ResetButton();
			}
			else if (closeRequest == true)
			{
				Close(true);
			}
			break;
		}
	}
}
