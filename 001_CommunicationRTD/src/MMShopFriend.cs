/*
 * Runs the friend-slot expansion screen as an m_Mode state machine with the same flow as the
 * accessory-slot screen. Zero total_paid_point leads to a buy-quartz dialog that forwards to the
 * quartz shop; otherwise a confirmation dialog's OK starts ComManager.BuyMaxFriend. State 110
 * shows a success dialog with the new max_friend, a limit dialog or an error dialog, and on
 * success it also has the parent UI refresh player info. States 4000 to 4010 handle an age-band
 * dialog and the Android back key.
 */
using UnityEngine;

//==========================================================================
public class MMShopFriend : UIMenuCtrl
{
	/// <summary>
	/// Holds the dialog the current state polls; each new dialog replaces it.
	/// </summary>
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
		m_MyMode = UIMainMenu.MENU_MODE.SHOP_FRIEND_PLUS;
		m_BackMode = UIMainMenu.MENU_MODE.SHOP_MENU;
		m_TitleKey = "MT_SHOP_FRIEND";
		m_UnderMessageKey = "MS_SHOP_FRIEND";
	}

	//----------------------------------------------------------------------
	protected void Update()
	{
		if (!BaseUpdate()) return;
		string message = "";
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
				// Zero paid points leads to the buy-quartz dialog in 2000; otherwise the
				// confirmation is handled from state 100.
				if (ClientData.m_ComPlayerData.total_paid_point == 0)
				{
					// 現在回復できるクォーツがありません
					m_dialog = Dialog.Open1B("DLG_FR_NO_QUARTZ", "BTN_BUY", false);
					m_Mode = 2000;
				}
				else
				{
					// OK_CANCEL
					message = string.Format(GameText.Get("DLG_FR_CONFIRM"), 5);
					m_dialog = Dialog.Open2B_Direct(message, "BTN_OK", "BTN_CANCEL", true);
					m_Mode = 100;
				}
			}
			break;

		// メイン
		case 100:
			// Waits for the dialog to reach Mode.Stay before 101 reads its button.
			if (m_dialog.dmode == Dialog.Mode.Stay)
			{
				m_Mode++;
			}
			break;

		case 101:
			// OK
			if (m_dialog.button == DlgButton.Ok)
			{
				// OK starts the purchase coroutine, and 110 polls ComManager.IsEnd for the result.
				StartCoroutine(Singleton<ComManager>.Instance.BuyMaxFriend());
				m_Mode = 110;
			}
			// 閉じる
			else if (m_dialog.button == DlgButton.Cancel)
			{
				// Cancel goes back, and 2001 closes this menu once the dialog reaches Mode.None.
				MainMenu.Instance.MenuBack();
				m_Mode = 2001;
			}
			break;

		// クォーツ購入
		case 2000:
			// A close request shuts the dialog and moves to 2001. Once the dialog has finished
			// instead, the 20-and-over band is set and the quartz shop opens, parking in 4005.
			if (closeRequest)
			{
				m_dialog.Close();
				m_Mode++;
			}
			else if( m_dialog.dmode == Dialog.Mode.None )
			{
				// クォーツ購入制限を有効にしないと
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
					// The success text shows the new max_friend (for example, {0} becomes "50").
					// The parent UI then receives DisplayPlayerInfo so the shown player data
					// matches.
					message = string.Format(GameText.Get("DLG_FR_SUCCESS"), ClientData.m_ComPlayerData.max_friend);
					m_dialog	= Dialog.Open1B_Direct(message, "BTN_OK",true);

					// UIを更新
					parentUI.SendMessage("DisplayPlayerInfo");

					m_Mode		= 1000;
					break;

				// The server reporting the friend limit shows DLG_FR_MAX instead of the generic
				// error.
				case CommunicationRTD.PROC_CODE.BUY_MAX_FRIEND_LIMIT:
					m_dialog	= Dialog.Open1B("DLG_FR_MAX", "BTN_OK", true);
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
		case 1000:
			// Any button on the result dialog goes back, and 2001 closes this menu after the
			// dialog is gone.
			if( m_dialog.button != DlgButton.None )
			{
				MainMenu.Instance.MenuBack();
				m_Mode = 2001;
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
			// 4005 only waits for a close request.
			if (closeRequest)
			{
				Close(true);
			}
			break;

		// 戻るボタン時の処理
		case 4010:
			if( m_dialog.dmode == Dialog.Mode.None )
			{
				m_dialog	= Dialog.Open1B("DLG_FR_NO_QUARTZ", "BTN_BUY",false);
				m_Mode		= 2000;
			}
			break;
		}
	}
}
