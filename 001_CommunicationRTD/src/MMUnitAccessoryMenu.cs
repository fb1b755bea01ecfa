/*
 * Shows the accessory menu hub and opens it once other menus have closed. A tap is routed by
 * matching the hit object's name against "convert", "equip" and "view", checked in that order, and
 * each match switches MainMenu to the convert, equip-base or accessory-view screen. The view
 * option only shows a notice when the player owns no accessories.
 */
using UnityEngine;

public class MMUnitAccessoryMenu : UIMenuCtrl
{
	protected override void Start()
	{
		base.Start();
	}
	
	public override void Reset()
	{
		base.Reset();

		m_MyMode			= UIMainMenu.MENU_MODE.UNIT_ACCESSORY_MENU;
		m_BackMode			= UIMainMenu.MENU_MODE.UNIT_MENU;
		
		m_TitleKey			= "MT_UNIT_ACCESSORY_MENU";
		m_UnderMessageKey	= "MS_UNIT_ACCESSORY_MENU";
		m_HelpKey			= "MH_UNIT_ACCESSORY_MENU";
	}
	
	protected void Update()
    {
		if (BaseUpdate() == false)
		{
			return;
		}
		
		switch (m_Mode)
		{
		case 0:
			m_Mode++;
			break;

		case 1:
			if (m_CloseMenuCount == 0)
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
			if (isClick)
			{
				// Only the first matching word counts, so a name containing more than one of the
				// words goes to the earliest one in this order.
				if (lastHitObjName.Contains("convert"))  // コンバート
				{
					MainMenu.Instance.ChangeMenu(UIMainMenu.MENU_MODE.UNIT_ACCESSORY_CONVERT, false);
				}
				else if (lastHitObjName.Contains("equip")) // 装着
				{
					MainMenu.Instance.ChangeMenu(UIMainMenu.MENU_MODE.UNIT_ACCESSORY_EQUIP_BASE, false);
				}
				else if (lastHitObjName.Contains("view")) // アクセサリ一覧
				{
					if (ClientData.m_PlayerAccessories.Count <= 0)
					{
						Dialog.Open1B("DLG_ACCE_MENU_DONT_HAVE", "BTN_OK", true);
						SoundManager.Instance.PlaySE(SoundManager.SEID.SEIDButtonOK);
					}
					else
					{
						MainMenu.Instance.ChangeMenu(UIMainMenu.MENU_MODE.UNIT_ACCESSORY_VIEW, false);
					}
				}
				ResetButton();
			}
			else if (closeRequest)
			{
				Close(true);
			}
			break;
		}
    }
}
