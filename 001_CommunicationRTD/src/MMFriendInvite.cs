/*
 * Shows the friend invite menu: mode 1 opens once no menu is closing, mode 2 enables input after
 * opening finishes, and mode 100 discards taps and closes on a back request.
 */
using UnityEngine;

public class MMFriendInvite : UIMenuCtrl {
	protected override void Start () {
		base.Start();
		
	}
	
        public override void Reset()
        {
        base.Reset();
        m_MyMode = UIMainMenu.MENU_MODE.FRIEND_INVITE;
        m_BackMode = UIMainMenu.MENU_MODE.FRIEND_MENU;

        m_TitleKey = "MT_FRIEND_INVITE";
        m_UnderMessageKey = "MS_FRIEND_INVITE";
	}

	protected void Update () {
		if (!BaseUpdate()) return;
		switch(m_Mode)
		{
			case 0:
				m_Mode++;
				break;
			case 1:
				if (m_CloseMenuCount == 0) {
					Open();
					m_Mode = 2;
				}
				break;
			case 2:
				if (!openRequest) {
					this.menuActive = true;
					m_Mode = 100;
				}
				break;
			case 100:
				if (isClick) {
					ResetButton();
				} else if (closeRequest ) {
					Close(true);
				}
                break;
		}
	}
}
