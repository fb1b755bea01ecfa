using UnityEngine;

// クレジット: a page as the thanks page is, under its own mode and texts.
public class MMEtcCredit : MMEtcThanks
{
	public override void Reset()
	{
		base.Reset();

		m_MyMode = UIMainMenu.MENU_MODE.ETC_CREDIT;

		m_TitleKey = "MT_ETC_CREDIT";
		m_UnderMessageKey = "MS_ETC_CREDIT";
	}
}
