using UnityEngine;

/// <summary>
/// Google+ menu (Google Play games services): signs the player in or out and shows the achievement and
/// leaderboard lists, which PlayGameServicesManager shows only to a signed-in player.
/// </summary>
public class MMEtcGooglePlusMenu : UIMenuCtrl
{
	public override void Reset()
	{
		base.Reset();

		m_MyMode = UIMainMenu.MENU_MODE.ETC_GOOGLE_PLUS_MENU;
		m_BackMode = UIMainMenu.MENU_MODE.ETC_MENU;

		m_TitleKey = "MT_ETC_GOOGLE_PLUS";
		m_UnderMessageKey = "MS_ETC_GOOGLE_PLUS";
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
				m_Mode = 100;
			}
			break;

		case 100:
			if (isClick == true)
			{
				PlayGameServicesManager services = Singleton<PlayGameServicesManager>.Instance;
				if (lastHitObjName.Contains("signin"))
				{
					UIBase.PlaySE_OK();
					services.SignIn();
				}
				else if (lastHitObjName.Contains("signout"))
				{
					UIBase.PlaySE_OK();
					services.SignOut();
				}
				else if (lastHitObjName.Contains("achievement"))
				{
					UIBase.PlaySE_OK();
					services.ShowAchievementList();
				}
				else if (lastHitObjName.Contains("leaderboard"))
				{
					UIBase.PlaySE_OK();
					services.ShowLeaderboardList();
				}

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
