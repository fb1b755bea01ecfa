/*
 * Runs the shop top menu as a per-frame state machine on m_Mode: it hides buttons, waits for other
 * menus to finish closing, opens, fills the unit, friend and accessory count labels, and then
 * sends button clicks to MainMenu handlers. A review path starts in OnClickReview. It posts a
 * review-present request through ComManager, opens the review page, and parks in mode 301 until
 * OnApplicationPause reports a resume. States 600 and 601 handle an age-band dialog that sets
 * MMShopQuartz.m_BuyerAge before handing off to the quartz purchase. m_dialog holds whichever
 * dialog the current state is polling.
 */
using System;
using UnityEngine;
using UnityEngine.SocialPlatforms;

//==========================================================================
public class MMShop : UIMenuCtrl
{
	public UIDraggablePanel	m_DragPanel;	// ドラッグパネル

	public UILabel m_LabelUnitCount;
	public UILabel m_LabelFriendCount;
	public UILabel m_LabelAcceCount;

	public GameObject m_ReviewButton;	// レビューへの誘導ボタン
	Dialog				m_dialog;			// ダイアログ
	public GameObject m_NoahButton;	// ノアAPI誘導ボタン
	public bool			m_NoahRewardDialog;	// ノアAPI報酬ダイアログ表示済みフラッグ
	public UIGrid m_Grid;	// ボタンリストのグリッド

	// アクセサリー数表示のあるスロット追加ボタン
	public GameObject m_ButtonAccessoryBox;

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
		m_MyMode = UIMainMenu.MENU_MODE.SHOP_MENU;
		m_BackMode = UIMainMenu.MENU_MODE.SHOP_MENU;
		m_TitleKey = "MT_SHOP_MENU";
		m_UnderMessageKey = "MS_SHOP_MENU";
		m_HelpKey = "MH_SHOP_MENU";

		// Clears any leftover dialog reference and the scroll momentum, so a reopened shop does
		// not poll an old dialog or keep drifting.
		m_dialog = null;
		m_DragPanel.ResetMomentum();
		m_NoahRewardDialog = false;
	}

	//----------------------------------------------------------------------
	protected void Update()
	{
		// The switch only runs on frames where the base class's BaseUpdate returns true.
		if (!BaseUpdate()) return;

		switch (m_Mode)
		{
		// 表示
		case 0:
			// Once the review bonus has been claimed, the review button stays hidden, while
			// m_NoahButton is hidden unconditionally.
			if (ClientData.m_PlayerLogin.review_bonus)
			{
				m_ReviewButton.SetActiveRecursively(false);
			}
			m_NoahButton.SetActiveRecursively(false);
		
			// アクセサリー数表示のあるスロット追加ボタンの表示非表示設定
			m_ButtonAccessoryBox.SetActive(ClientData.openAccessory);
		    // Asks the grid to lay out its children again after their active states changed above.
		    m_Grid.repositionNow = true;
			m_Mode++;
			break;
		case 1:

			// The menu opens only when no other menu is still closing, i.e. when m_CloseMenuCount
			// is zero.
			if (UIMenuCtrl.m_CloseMenuCount == 0)
			{
				Open();
				if (m_LabelFriendCount != null)
				{
					// Each label reads "held/max"; for example, 37 friends with max_friend 50
					// gives "37/50". A null list counts as 0, and a null label is skipped.
					int cnt = 0;
					if (ClientData.m_Friends != null) cnt = ClientData.m_Friends.Count;
					m_LabelFriendCount.text = string.Format("{0}/{1}", cnt, ClientData.m_ComPlayerData.max_friend);
				}
				if (m_LabelUnitCount != null)
				{
					int cnt = 0;
					if (ClientData.m_PlayerUnits != null) cnt = ClientData.m_PlayerUnits.Count;
					m_LabelUnitCount.text = string.Format("{0}/{1}", cnt, ClientData.m_ComPlayerData.max_unit);
				}
				if (m_LabelAcceCount != null)
				{
					int cnt = 0;
					if (ClientData.m_PlayerAccessories != null) cnt = ClientData.m_PlayerAccessories.Count;
					m_LabelAcceCount.text = string.Format("{0}/{1}", cnt, ClientData.m_ComPlayerData.max_accessory);
				}
				m_Mode = 2;
			}
			break;

		case 2:
			// Input is enabled through menuActive only after openRequest has cleared, and then the
			// main state 100 takes over.
			if (!openRequest)
			{
				menuActive = true;
				m_Mode = 100;
			}
			break;


		// メイン
		case 100:
			// ボタンが押された？
			if (isClick)
			{
								
				// クォーツ/AP購入/友達枠追加/アイテム枠追加
				if (lastHitObjName == "Button_1_quartz") 	// クォーツを購入
				{
					// The quartz button sets the 20-and-over band directly, without the age dialog
					// of state 600, and then waits in 605 for a close request.
					MMShopQuartz.m_BuyerAge = ShopQuartz.E_BUYER_AGE.E_BUYER_AGE_20ABOVE;
					m_dialog = null;
					MainMenu.Instance.ClickQuartz();
					m_Mode = 605;
				}
				else if (lastHitObjName == "Button_2_0_Noah")	// ノアAPI
				{
				}
				else if (lastHitObjName == "Button_2_stamina")	// AP回復
				{
					MainMenu.Instance.ClickStamina();
				}
				else if (lastHitObjName == "Button_3_slotplus")	// ユニット枠追加
				{
					MainMenu.Instance.ClickSlotPlus();
				}
				else if (lastHitObjName == "Button_4_friendplus")	// フレンド枠追加
				{
					MainMenu.Instance.ClickFriendPlus();
				}
				else if (lastHitObjName == "Button_5_accessory_slotplus")	// アクセサリー枠追加
				{
					MainMenu.Instance.ClickAccessorySlotPlus();
				}

				// Clears the click after every branch, including the empty branch for m_NoahButton
				// and names that match no branch.
				ResetButton();
			}
			else if (closeRequest)
			{
				// 閉じる
				Close( true );
			}
			break;

		// レビュー導線
		case 200:
			// Polls the dialog opened by OnClickReview; if there is no dialog, the menu falls back
			// to the main state.
			if( m_dialog != null )
			{
				if( m_dialog.button == DlgButton.Ok )		// レビューへ
				{
					m_dialog = null;
					// OK starts the review-present request as a coroutine, and state 300 polls
					// ComManager until it ends.
					StartCoroutine( Singleton<ComManager>.Instance.PostReviewPresent() );
					m_Mode = 300;
				}
				else if( m_dialog.button == DlgButton.Cancel ) // 閉じる
				{
					m_dialog = null;
					// On cancel, the review button that was hidden when the dialog opened is shown
					// again, unless the bonus is already claimed.
					if( !ClientData.m_PlayerLogin.review_bonus )
						m_ReviewButton.SetActiveRecursively( true );
					m_Mode = 100;
				}
			}
			else
			{
				m_Mode = 100;
			}
			break;
		case 300:	// レビュープレゼントの取得に成功→ レビューページへ遷移
			if( ComManager.IsEnd() )				// 送信完了
			{
				CommunicationRTD.PROC_CODE ret_code = ComManager.GetReturnCode();
				// On failure, a generic error dialog is shown and the menu moves to 303, which
				// returns to the main state after OK; the review page is not opened.
				if( ret_code != CommunicationRTD.PROC_CODE.OK )	// 失敗
				{
					m_dialog = Dialog.Open1B("DLG_ERR_OK_ONLY", "BTN_OK",true);
					m_Mode = 303;
					break;
				}

				// On success, m_PresentDataTime is reset, the review page is opened, the bonus is
				// marked claimed, and the menu parks in 301.
				ClientData.m_PresentDataTime = DateTime.MinValue;

				GoReviewPage();
				m_Mode = 301;
				ClientData.m_PlayerLogin.review_bonus = true;
			}
			break;
		// Only OnApplicationPause moves the menu out of 301.
		case 301:
			// 何もしない（待機状態）
			break;
		case 302:	// 復帰直後に失敗ダイアログでメニュー画面へ戻す
			m_dialog = Dialog.Open1B("REVIEW_AFTER", "BTN_OK", true);
			m_Mode++;
			break;
		case 303:
			// Unity's object truth test treats a destroyed dialog as absent, the same as null.
			if( m_dialog )
			{
				if( m_dialog.button == DlgButton.Ok )
				{
					m_dialog = null;
					m_Mode = 100;
				}
			}
			else
			{
				m_Mode = 100;
			}
			break;

		// クォーツ購入
		case 600:
			// The age-band choice is read only after the dialog has closed and its animation has
			// stopped. Button1, Button2 and Button3 pick under-16, 16 to 19, and 20 and over; any
			// other button returns to the main state.
			if( m_dialog )
			{
				// ダイアログが閉じられた
				if( !m_dialog.animation.isPlaying && m_dialog.dmode == Dialog.Mode.Close )
				{
					if( m_dialog.button == DlgButton.Button1 )		// 16歳未満
					{
						// クォーツ生涯制限ボタンを押した年齢区分により
						MMShopQuartz.m_BuyerAge = ShopQuartz.E_BUYER_AGE.E_BUYER_AGE_16UNDER;
						// The under-20 bands open a yes/no minor-payment confirmation, which is
						// handled in 601.
						m_dialog.UseWall = false;
						m_dialog = Dialog.Open2B( "DLG_MINORITY_PAYMENT", "BTN_HAI", "BTN_IIE", true );
						m_Mode = 601;
						ResetButton();
					}
					else if( m_dialog.button == DlgButton.Button2 )	// 16～19歳
					{
						// クォーツ生涯制限ボタンを押した年齢区分により
						MMShopQuartz.m_BuyerAge = ShopQuartz.E_BUYER_AGE.E_BUYER_AGE_FROM_16_DURING_19;
						m_dialog.UseWall = false;
						m_dialog = Dialog.Open2B( "DLG_MINORITY_PAYMENT", "BTN_HAI", "BTN_IIE", true );
						m_Mode = 601;
						ResetButton();
					}
					else if( m_dialog.button == DlgButton.Button3 )	// 20歳以上
					{
						// クォーツ生涯制限ボタンを押した年齢区分により
						MMShopQuartz.m_BuyerAge = ShopQuartz.E_BUYER_AGE.E_BUYER_AGE_20ABOVE;
						
						m_dialog = null;
						MainMenu.Instance.ClickQuartz();
						m_Mode = 605;
						ResetButton();
					}
					else
					{
						// 閉じる
						m_dialog = null;
						m_Mode = 100;
						ResetButton();
					}
				}
				// Androidの戻るボタン対応 Escキー
				else if (Input.GetKey( KeyCode.Escape ) && Input.touchCount == 0)
				{
					m_dialog.CloseRequest();
					m_Mode = 100;
				}
			}
			else
			{
				m_Mode = 100;
				ResetButton();
			}
			break;

		case 601:
			// 年齢制限の確認ダイアログ
			if( m_dialog )
			{
				// Acts once the confirmation reaches Mode.None: OK continues to the quartz
				// purchase in 605, and any other result returns to the main state.
				if( m_dialog.dmode == Dialog.Mode.None )
				{
					if( m_dialog.button == DlgButton.Ok )
					{
						m_dialog = null;
						MainMenu.Instance.ClickQuartz();
						m_Mode = 605;
					}
					else
					{
						// 閉じる
						m_dialog = null;
						m_Mode = 100;
						ResetButton();
					}
				}
			}
			else
			{
				m_Mode = 100;
				ResetButton();
			}
			break;

		case 605:
			// 605 only waits for a close request.
			if( closeRequest )
			{
				Close( true );
			}
			break;
		}
	}

	//---------------------------------------------------------------
	// レビューへの誘導ボタン押下
	private void OnClickReview()
	{
		// The review button responds only in the main state 100, so it cannot start while another
		// dialog or request is in progress.
		if( m_Mode == 100 )
		{
			Singleton<SoundManager>.Instance.PlaySE(SoundManager.SEID.SEIDButtonOK);
			m_dialog	= Dialog.Open2B( "REVIEW_BEFORE", "BTN_REVIEW", "BTN_REVIEW_CANCEL", true );
			m_ReviewButton.SetActiveRecursively( false );
			m_Mode		= 200;
		}
	}

	// レビューページへ遷移する
	private void GoReviewPage()
	{
		// The URL comes from ResidentManager; the resume handler below continues the flow after
		// the page is shown.
		Application.OpenURL( Singleton<ResidentManager>.Instance.GetReviewAddress() );
	}

	// ゲームを中断したり、終了させたりしたとき
	private void OnApplicationPause( bool flag )
	{
		// flag false means the app is resuming; only a resume while parked in 301 advances to 302,
		// which opens the post-review dialog.
		if( flag == false )										// 復帰時
		{
			if( m_Mode == 301 )									// クエストページから遷移してきているか
			{
				m_Mode++;
			}
		}
	}

}
