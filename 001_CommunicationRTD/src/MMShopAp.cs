/*
 * Runs the AP recovery screen as an m_Mode state machine. After opening, full AP shows a full
 * dialog, zero total_paid_point shows a buy-quartz dialog, and anything else shows a recovery
 * confirmation. OK rechecks AP before starting ComManager.BuyActionPoint. State 110 maps the
 * result codes OK, ACTION_POINT_FULL and others to dialogs, and states 1000 and 1001 return to the
 * previous menu, or to quest selection when m_BackQuest is set. States 4000 to 4010 handle an
 * age-band dialog and the Android back key.
 */
using UnityEngine;

//==========================================================================
public class MMShopAP : UIMenuCtrl
{
	Dialog				m_dialog;			// ダイアログ

	//----------------------------------------------------------------------
	protected override void Start()
	{
		base.Start();
	}

	//----------------------------------------------------------------------
	// リセット
	public override void Reset()
	{
		base.Reset();
		m_MyMode = UIMainMenu.MENU_MODE.SHOP_AP;
		m_BackMode = UIMainMenu.MENU_MODE.BACK;
		m_TitleKey = "MT_SHOP_AP";
		m_UnderMessageKey = "MS_SHOP_AP";
	}

	//----------------------------------------------------------------------
	protected void Update()
	{
		if (!BaseUpdate()) return;

		switch (m_Mode)
		{
		// 表示
		case 0:
			m_Mode++;
			if (ClientData.m_ComPlayerData.total_paid_point != 0)
			{
				// 購入ポイントがある場合はおけるようにする
				m_BackEnable = false;
			}
			else
			{
				// なければ無破棄
				m_BackEnable = true;
			}
			break;
		case 1:
			// Waits until no other menu is closing before opening.
			if (UIMenuCtrl.m_CloseMenuCount == 0)
			{
				Open();
				m_Mode++;
			}
			break;

		case 2:
			if (!openRequest)
			{
				menuActive = true;
				// The full-AP check comes first, so a player with full AP sees that dialog even
				// with no paid points.
				if (ClientData.m_ComPlayerData.action_point == ClientData.m_ComPlayerData.max_action_point)
				{
					//"AP回復", "AP満タンですので回復できません", "閉じる" 
					m_dialog = Dialog.Open1B("DLG_AP_AP_FULL","BTN_OK", true);
					m_Mode = 1000;
				}
				else if (ClientData.m_ComPlayerData.total_paid_point == 0)
				{
					// "AP回復", "AP回復はクォーツ購入限度額の範囲内で回復でき", "ますが、現在回復できるクォーツがありません", "クォーツ購入"
					m_dialog = Dialog.Open1B("DLG_AP_NO_QUARTZ", "BTN_BUY", false);
					m_Mode = 2000;
				}
				else
				{
					m_dialog = Dialog.Open2B("DLG_AP_RECOVER", "BTN_OK", "BTN_CANCEL", true);
					m_Mode = 100;
				}
			}
			break;

		// メイン
		case 100:
			// Returns early while the dialog is still open; buttons are read only once its mode is
			// Close or None.
			if (m_dialog.dmode != Dialog.Mode.Close &&
			    m_dialog.dmode != Dialog.Mode.None)
			    return;
		
			if (m_dialog.button == DlgButton.Ok)	// OK
			{
				// OK moves to 101, which acts only after the dialog reaches Mode.None.
				m_Mode = 101;
			}
			else if (m_dialog.button == DlgButton.Cancel)  // 閉じる
			{
				MainMenu.Instance.MenuBack();
				m_Mode = 3000;
			}
			else if (closeRequest)
			{
				m_dialog.Close();
				m_Mode++;
			}
			break;

		case 101:
			if( m_dialog.dmode == Dialog.Mode.None )
			{
				// AP is checked again before buying; if it is full, the full dialog is shown and
				// the dialog collider is re-enabled through ResidentManager.
				if (ClientData.m_ComPlayerData.action_point == ClientData.m_ComPlayerData.max_action_point)
				{
					//"AP回復", "AP満タンですので回復できません", "閉じる" 
					m_dialog	= Dialog.Open1B( "DLG_AP_AP_FULL", "BTN_OK", true);
					m_Mode		= 1000;
					ResidentManager.SetDialogCollider( true );
				}
				else
				{
					// Otherwise the purchase coroutine starts, and 110 polls for its end.
					StartCoroutine( Singleton<ComManager>.Instance.BuyActionPoint() );
					m_Mode = 110;
				}
			}
			break;

		// 完了
		case 1000:
			// Any button on the result dialog moves to 1001; a close request before that closes
			// the menu directly.
			if( m_dialog.button != DlgButton.None )
			{
				m_Mode++;
			}
			else if (closeRequest)
			{
				Close(true);
			}
			break;

		case 1001:
			// Once the result dialog is gone, the back target is set to SELECT_QUEST if the screen
			// came from quests, and then the menu goes back.
			if( m_dialog.dmode == Dialog.Mode.None )
			{
				// クエストページから遷移してきた場合
				if( MainMenu.Instance.m_BackQuest == true )
				{
					MainMenu.m_BackMode = UIMainMenu.MENU_MODE.SELECT_QUEST;	// 終了後はクエストへ
				}
				MainMenu.Instance.MenuBack();
				m_Mode = 3000;
			}
			break;

		// クォーツ購入
		case 2000:
			if (closeRequest)
			{
				m_dialog.Close();
				m_Mode++;
			}
			else if( m_dialog.dmode == Dialog.Mode.None )
			{
				// クォーツ購入制限を有効にしないと
				if (MainMenu.m_BackMode == UIMainMenu.MENU_MODE.SELECT_QUEST)
				{
					MainMenu.Instance.m_BackQuest = true;
				}
				// The buy-quartz path sets the 20-and-over band before switching to the quartz
				// shop.
				MMShopQuartz.m_BuyerAge = ShopQuartz.E_BUYER_AGE.E_BUYER_AGE_20ABOVE;
				
				m_dialog = null;
				MainMenu.Instance.ChangeMenu( UIMainMenu.MENU_MODE.SHOP_QUARTZ, true );
				m_Mode = 4005;
				ResetButton();
			}
			break;

		case 2001:
			if( m_dialog.dmode == Dialog.Mode.None )
			{
				Close(true);
			}
			break;

		// 通信処理
		case 110:
			if (ComManager.IsEnd())
			{
				switch (ComManager.GetReturnCode())
				{
				case CommunicationRTD.PROC_CODE.OK:
					m_dialog	= Dialog.Open1B( "DLG_AP_RECOVERD", "BTN_OK", true);
					m_Mode		= 1000;
					break;

				// The server reporting full AP gets the same dialog as the local full check.
				case CommunicationRTD.PROC_CODE.ACTION_POINT_FULL:
					m_dialog	= Dialog.Open1B( "DLG_AP_AP_FULL", "BTN_OK", true);
					m_Mode		= 1000;
					break;

				default:
					m_dialog	= Dialog.Open1B("DLG_ERR_OK_ONLY", "BTN_OK",true);
					m_Mode		= 1000;
					break;
				}
			}
			break;

		// 閉じる
		case 3000:
			// 3000 waits for the close request that follows MenuBack.
			if (closeRequest)
			{
				Close(true);
			}
			break;

		// 年齢区分の選択
		case 4000:
			// ダイアログが閉じられた
			if( !m_dialog.animation.isPlaying && m_dialog.dmode == Dialog.Mode.Close )
			{
				if( m_dialog.button == DlgButton.Button1 )		// 16歳未満
				{
					MMShopQuartz.m_BuyerAge = ShopQuartz.E_BUYER_AGE.E_BUYER_AGE_16UNDER;
					m_dialog.UseWall = false;
					m_dialog = Dialog.Open2B( "DLG_MINORITY_PAYMENT", "BTN_HAI", "BTN_IIE", true );
					m_Mode = 4001;
					ResetButton();
				}
				else if( m_dialog.button == DlgButton.Button2 )	// 16～19歳
				{
					MMShopQuartz.m_BuyerAge = ShopQuartz.E_BUYER_AGE.E_BUYER_AGE_FROM_16_DURING_19;
					m_dialog.UseWall = false;
					m_dialog = Dialog.Open2B( "DLG_MINORITY_PAYMENT", "BTN_HAI", "BTN_IIE", true );
					m_Mode = 4001;
					ResetButton();
				}
				else if( m_dialog.button == DlgButton.Button3 )	// 20歳以上
				{
					MMShopQuartz.m_BuyerAge = ShopQuartz.E_BUYER_AGE.E_BUYER_AGE_20ABOVE;
					m_dialog = null;
					MainMenu.Instance.ChangeMenu( UIMainMenu.MENU_MODE.SHOP_QUARTZ, true );
					m_Mode = 4005;
					ResetButton();
				}
				else
				{
					// 閉じる
					if( MainMenu.Instance.m_BackQuest == true )
					{
						MainMenu.m_BackMode = UIMainMenu.MENU_MODE.SELECT_QUEST;
					}
					MainMenu.Instance.MenuBack();
					m_Mode = 4005;
				}
			}
			else if (closeRequest)
			{
				// A close request during the age dialog closes the dialog and this menu together.
				m_dialog.Close();
				Close(true);
			}
			// Androidの戻るボタン対応 Escキー
			else if (Input.GetKey( KeyCode.Escape ) && Input.touchCount == 0)
			{
				// The back key closes the age dialog, and 4010 reopens the buy-quartz dialog once
				// it is gone.
				m_dialog.CloseRequest();
				m_Mode = 4010;
			}
			break;

		// 年齢制限の確認ダイアログ
		case 4001:
			// OK on the minor-payment confirmation opens the quartz shop; any other answer goes
			// back.
			if( m_dialog.dmode == Dialog.Mode.None )
			{
				if( m_dialog.button == DlgButton.Ok )
				{
					m_dialog = null;
					MainMenu.Instance.ChangeMenu( UIMainMenu.MENU_MODE.SHOP_QUARTZ, true );
					m_Mode = 4005;
				}
				else
				{
					// 閉じる
					if( MainMenu.Instance.m_BackQuest == true )
					{
						MainMenu.m_BackMode = UIMainMenu.MENU_MODE.SELECT_QUEST;
					}
					MainMenu.Instance.MenuBack();
					m_Mode = 4005;
				}
			}
			break;

		case 4005:
			if (closeRequest)
			{
				Close(true);
			}
			break;

		// 戻るボタン時の処理
		case 4010:
			// Waits for the closed dialog to reach Mode.None before reopening the buy-quartz
			// dialog in state 2000.
			if( m_dialog.dmode == Dialog.Mode.None )
			{
				m_dialog	= Dialog.Open1B("DLG_AP_NO_QUARTZ", "BTN_BUY",false);
				m_Mode		= 2000;
			}
			break;
		}
	}
}
