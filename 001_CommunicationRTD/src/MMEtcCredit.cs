using UnityEngine;

// クレジット
public class MMEtcCredit : UIMenuCtrl
{
	public override void Reset()
	{
		base.Reset();

		m_MyMode = UIMainMenu.MENU_MODE.ETC_CREDIT;
		m_BackMode = UIMainMenu.MENU_MODE.ETC_MENU;

		m_TitleKey = "MT_ETC_CREDIT";
		m_UnderMessageKey = "MS_ETC_CREDIT";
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
			if (closeRequest == true)
			{
				Close(true);
			}
			break;
		}
	}
}
