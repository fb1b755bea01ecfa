/*
 * Menu that opens an external web address. Update waits for other menus to finish closing, opens
 * itself, and becomes active once openRequest clears. In state 100 each click flagged by
 * PushButton plays a select sound and opens the address from ResidentManager, and a close request
 * closes the menu. Reset sets the menu's identity and back target.
 */
using UnityEngine;

public class MMInformationSite : UIMenuCtrl {
	/***************************************/
	//InformationSiteボタンの起動処理
	/***************************************/
	protected override void Start() {
		base.Start();
	}

	/***************************************/
	// 初期化
	/***************************************/
	public override void Reset() {
		base.Reset();
		m_MyMode							= UIMainMenu.MENU_MODE.ETC_INFORMATION_SITE;
		m_BackMode							= UIMainMenu.MENU_MODE.ETC_MENU;	// 戻り先ステート
		m_TitleKey							= "MT_INFORMATION_SITE";			// メニュータイトルキー
		m_UnderMessageKey					= "MS_INFORMATION";					// 下部メッセージキー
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
			// Stays in state 1 until the open animation request has cleared.
			if( openRequest == false ) {
				menuActive = true;
				m_Mode = 100;
			}
			break;
		case 100:
			if( isClick == true ) {
				Singleton<SoundManager>.Instance.PlaySE(SoundManager.SEID.SEIDPanelSelect);
				Application.OpenURL(Singleton<ResidentManager>.Instance.GetFamitsuAddress());
				// Cleared after use so one press opens the address once.
				isClick = false;
			}
			if( closeRequest == true ) { // Playerが戻るボタンなどを押したら
				Close( true );
			}
			break;
		}
	}

    /***************************************/
    //ボタンの制御処理
    /***************************************/
    public override void PushButton( GameObject go ) {
		// Any button on this menu sets the flag; the stored name is not checked by Update.
		isClick = true;
		lastHitObjName = go.name;
	}
}
