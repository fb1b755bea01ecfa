/*
 * License screen with no actions of its own. Update waits for closing menus to finish, opens,
 * becomes active once openRequest clears, and in state 100 only waits for a close request.
 */
using UnityEngine;

public class MMLicense : UIMenuCtrl {
	/***************************************/
	// 初期化
	/***************************************/
	public override void Reset() {
		base.Reset();
		m_MyMode							= UIMainMenu.MENU_MODE.ETC_LICENSE;
		m_BackMode							= UIMainMenu.MENU_MODE.ETC_MENU;	// 戻り先ステート
		m_TitleKey							= "MT_ETC_LICENSE";					// メニュータイトルキー
		m_UnderMessageKey					= "MS_ETC_LICENSE";					// 下部メッセージキー
	}

	/***************************************/
	//更新
	/***************************************/
	protected void Update() {
		if( BaseUpdate() == false ) {
			return;
		}

		switch( m_Mode ) {
			case 0:
				if( UIMenuCtrl.m_CloseMenuCount == 0 ) { // ポップアップが開き終わっているか
					Open();
					m_Mode = m_Mode + 1;
				}
				break;
			case 1:
				// Input is enabled only after opening has finished.
				if( openRequest == false ) {
					menuActive = true;
					m_Mode = 100;
				}
				break;
			case 100:
				if( closeRequest == true ) { // Playerが戻るボタンなどを押したら
					Close( true );
				}
				break;
		}
	}
}
