/*
 * Runs the multiplay submenu. It opens once no other menu is closing and waits for opening to
 * finish. Then, in state 100, it sends clicks to the room-create menu or the room-search menu.
 * Reset makes ETC_MENU the back target.
 */
using UnityEngine;

public class MMEtcMultiplayMenu : UIMenuCtrl
{
	//--------------------------------------------------------------
	// MonoBehaviour method
	//--------------------------------------------------------------
	/// <summary> 初期処理 </summary>
	protected override void Start()
	{
		base.Start();
	}

	/// <summary>
	/// リセット
	/// </summary>
	public override void Reset()
	{
		base.Reset();
		m_MyMode = UIMainMenu.MENU_MODE.ETC_MULTIPLAY_MENU;
		m_BackMode = UIMainMenu.MENU_MODE.ETC_MENU;
		m_TitleKey = "MT_ETC_MULTIPLAY";
		m_UnderMessageKey = "MS_ETC_MULTIPLAY";
		m_HelpKey = "MH_ETC_MULTIPLAY";
	}

	//--------------------------------------------------------------
	// MonoBehaviour method
	//--------------------------------------------------------------
	/// <summary> 更新 </summary>
	void Update()
	{
		if(false == BaseUpdate()) return;
		switch(m_Mode) {
		case 0:// 表示準備
			++m_Mode;
			break;

		case 1:// メニュー始め開く
			if(UIMenuCtrl.m_CloseMenuCount == 0) {
				Open();
				m_Mode++;
			}
			break;
		case 2:// メニューが開くまで待機
			if (!openRequest) {
				menuActive = true;
				m_Mode = 100;
			}
			break;
		case 100:// 項目を選択するまで待機
			if (isClick)
			{
				// Matching is by substring, so any clicked object whose name contains "create" or
				// "search" triggers the change, and "create" is checked first.
				if (lastHitObjName.Contains("create")) {
					//! 作成
					MainMenu.Instance.ChangeMenu (UIMainMenu.MENU_MODE.ETC_MULTIPLAY_CREATE);
				} else if (lastHitObjName.Contains("search") ){
					//! 検索
					MainMenu.Instance.ChangeMenu (UIMainMenu.MENU_MODE.ETC_MULTIPLAY_ROOM);
				}
				// Clears the click so it is handled once, whether or not a name matched.
				ResetButton();
			} else if (closeRequest) {
				Close(true);
			}
			break;
		}
	}
}
