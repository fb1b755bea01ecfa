/*
 * Data-transfer menu that opens once no other menu is closing, then routes taps by hit object
 * name: a name containing "pass" goes to ETC_DATA_TRANCE_PASS, and one containing "enter" goes to
 * ETC_DATA_TRANCE_ENTER.
 */
using UnityEngine;
using System.Linq;

// データ引き継ぎメニュー
public class MMEtcTransMenu : UIMenuCtrl
{
	protected override void Start()
	{
		base.Start();
	}

	public override void Reset()
	{
		base.Reset();

		m_MyMode = UIMainMenu.MENU_MODE.ETC_DATA_TRANCE_MENU;
		m_BackMode = UIMainMenu.MENU_MODE.ETC_MENU;

		m_TitleKey = "MT_ETC_TRANS";
		m_UnderMessageKey = "MS_TRANS";
		m_HelpKey = "MH_TRANS";
	}

	// Update
	void Update()
	{
		if (BaseUpdate() == false)
			return;

		switch (m_Mode)
		{
		case 0:
			m_Mode++;
			break;

		case 1:
			if (UIMenuCtrl.m_CloseMenuCount == 0)
			{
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
			if (isClick == true)
			{
				// A name containing both substrings goes to ETC_DATA_TRANCE_PASS because that test
				// comes first; any other tap is just consumed.
				if (lastHitObjName.Contains("pass"))
				{
					MainMenu.Instance.ChangeMenu(UIMainMenu.MENU_MODE.ETC_DATA_TRANCE_PASS, false);
				}
				else
				if (lastHitObjName.Contains("enter"))
				{
					MainMenu.Instance.ChangeMenu(UIMainMenu.MENU_MODE.ETC_DATA_TRANCE_ENTER, false);
				}

				ResetButton();
			}
			else
			if (closeRequest == true)
			{
				Close(true);
			}
			break;
		}
	}
}
