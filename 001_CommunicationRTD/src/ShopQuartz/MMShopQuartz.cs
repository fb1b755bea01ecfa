/*
 * Runs the paid-currency shop menu as a per-frame state machine in Update, keyed on the integer
 * m_Mode. From mode 0 it fetches the product list from the game server, then runs the Android
 * store sequence (init, product lookup, consuming leftover receipts), and then builds one button
 * per product from a template button. A click starts a purchase in four steps: a server begin
 * request, the store payment dialog, a consume pass through the Android sequence, and a completion
 * dialog. Failures open a retry dialog and resume at the mode stored in m_ReturnSeq. m_Dialog,
 * m_requestID and m_List are shared across the modes and the helper methods, so each mode expects
 * the dialog state the previous one left behind.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

namespace ShopQuartz
{
	/// <summary>
	/// Holds one shop button's transform, its BtnShopProduct component and the purchase-allowed
	/// flag that mode 5700 checks before buying.
	/// </summary>
	[Serializable]
	public class Quartz
	{
		private int m_No;
		public Transform m_Transform;
		private UILabel				m_LabelQuartz;
		private UILabel				m_LabelPrice;
		private UILabel				m_LabelText;
		public int m_PriceTemp;

		public bool				m_Purchase;		//	true:超えてない false:超えてる
		public BtnShopProduct	m_BtnObj;

		/// <summary>
		/// Fills the button's labels by matching child UILabel GameObject names exactly; a label
		/// with any other name is left untouched and its field stays null.
		/// </summary>
		private void Setup(int no,Transform trans,string name,int price,int count)
		{
			m_No		=		no;
			m_Transform	=		trans;

			UILabel[] l_labels	=	trans.GetComponentsInChildren<UILabel>();

			for ( int i=0; i<l_labels.Length; i++ )
			{
				if ( l_labels[i].name == "Label_quartz" )
				{
					m_LabelQuartz	=		l_labels[i];
					m_LabelQuartz.text	=	name;
				}
				else if ( l_labels[i].name == "Label_price" )
				{
					m_LabelPrice		=	l_labels[i];
					// Concatenating with an empty string turns the int into text, e.g. 120 becomes
					// "120".
					m_LabelPrice.text	=	string.Empty + price;
				}
				else if ( l_labels[i].name == "Label_text" )
				{
					m_LabelText			=	l_labels[i];
					m_LabelText.text	=	string.Empty + count;
				}
			}
		}

		/// <summary>
		/// Forwards the flag to the button component, so m_BtnObj must already be assigned or this
		/// call throws.
		/// </summary>
		public void SetPurchaseFlag( bool purchase )
		{
			m_Purchase			=		purchase;

			m_BtnObj.SetPurchaseFlag( m_Purchase );
		}
	}
}

/// <summary>
/// The shop menu controller. It inherits the mode/open/close plumbing from UIMenuCtrl and drives
/// everything from Update.
/// </summary>
public class MMShopQuartz : UIMenuCtrl
{
	public UIDraggablePanel			m_DragPanel;
	public UIGrid					m_Grid;
	/// <summary>
	/// Template button: it becomes the first list entry and is cloned for the rest, so the delete
	/// paths skip destroying it.
	/// </summary>
	public Transform				m_OriginalButton			= null;	//	オリジナルのボタン
	public List<ShopQuartz.Quartz>	m_List						= null;	//	項目ごとのList
	/// <summary>
	/// The single dialog slot that most modes poll through dmode or button; overwriting it without
	/// closing drops the reference to the open dialog.
	/// </summary>
	public Dialog					m_Dialog					= null;	//	ダイアログ生成

	public Dialog					m_RetryDialog				= null;	//	リトライダイアログ

	[SerializeField]
	private	int						m_requestID;					//	要求しているオブジェクトID

	private ShopQuartz.E_IOS_SEQ		m_iOSSeq;						//	IOS購入処理用のシーケンス

	private ShopQuartz.E_IAB_SEQ		m_AndroidSeq;					//	Android購入で処理するシーケンス


	/// <summary>
	/// Declared for backing up the sequence across a retry dialog; none of the methods below reads
	/// or writes it.
	/// </summary>
	private ShopQuartz.E_SEQ_PURCHASE	m_Sequence;						//	通信中DLGの途中にリトライDLG用にシーケンスのバックアップ
	/// <summary>
	/// Its integer value becomes m_Mode in case 9200, so each value used here must equal one of the
	/// case labels in Update.
	/// </summary>
	private ShopQuartz.E_SEQ_PURCHASE	m_ReturnSeq;					//	リトライ後のシーケンス

	/// <summary>
	/// Seconds spent in mode 5450 waiting for the store; it is reset on entering 5400 and on
	/// timeout.
	/// </summary>
	private float								m_PassedTime;					//	経過時間

	/// <summary>
	/// Timeout for mode 5450 in seconds: once more than 15 s of deltaTime have accumulated while
	/// the store is connecting, the flow goes to the retry dialog.
	/// </summary>
	private readonly float						mc_TimeOutSpan				=		15.0f;

	public bool				m_NoahRewardDialog	=	false;			//	Noah 報酬取得済みフラグ

	/// <summary>
	/// Static, so the value is shared by every instance and survives menu resets;
	/// UpdatePurchaseFlag branches on it.
	/// </summary>
	public static ShopQuartz.E_BUYER_AGE		m_BuyerAge;				//	購入者の年齢

	/// <summary>
	/// Read in mode 5500 to choose between rebuilding buttons in place (ReloadMenu) and creating
	/// them fresh and opening the menu (CreateMenu).
	/// </summary>
	private bool				mb_ReloadList	= false;				//	通常:false, 一覧再取得:true

	//=========================================================================================

	protected override void Start()
	{
		// Base setup runs first, then no product is marked as requested and the buyer age defaults
		// to the youngest bracket.
		base.Start();
		m_requestID					=		-1;

		m_BuyerAge					=		ShopQuartz.E_BUYER_AGE.E_BUYER_AGE_16UNDER;
	}

	public override void Reset()
	{
		// Sets the menu identity keys, destroys the previous buttons and returns m_Mode to 0, so
		// the next Update starts the flow from the device check.
		base.Reset();
		m_MyMode					=		UIMainMenu.MENU_MODE.SHOP_QUARTZ;
		m_BackMode					=		UIMainMenu.MENU_MODE.SHOP_MENU;
		m_TitleKey					=		"MT_SHOP_QUARTZ";
		m_UnderMessageKey			=		"MS_SHOP_QUARTZ";
		m_HelpKey					=		"MH_SHOP_QUARTZ";

		DeleteShopMenu();

		m_DragPanel.ResetMomentum();

		//--Noah
		m_NoahRewardDialog			=		false;

		m_Mode						=		0;
		mb_ReloadList				=		false;
	}

	private void DeleteShopMenu()
	{
		// Destroys every cloned button but keeps the template, then empties the list; with a null
		// or empty list nothing happens.
		if ( m_List != null && m_List.Count > 0 )
		{
			for ( int i=0; i<m_List.Count; i++ )
			{
				if ( m_OriginalButton != m_List[i].m_Transform )		//	オリジナルのボタンは残すために消去から除外
				{
					DestroyObject( m_List[i].m_Transform.gameObject );
				}
			}

			m_List.Clear();
			Util.GcCollect();
		}
	}

	protected void Update()
	{
		// BaseUpdate gates every mode; when it returns false, no state advances this frame.
		if( BaseUpdate() == false )
			return;

		GooglePurchase		l_googlePurchase;
		GooglePurchase		l_tempPurchase;

		int					l_Count;
		string				l_productName;

		int					l_NextTotalPaidPoint;
		ProductData			l_purchaseProductData;

		int					l_listCnt;

		switch (m_Mode)
		{
		//	商品情報取得リクエスト
		case 5200:
			// Starts the server product-list request; mode 5201 polls ComManager until it ends.
			StartCoroutine(Singleton<ComManager>.Instance.GetProductList());
			m_Mode ++;
			break;
		//	商品情報取得リクエスト(応答待ち)
		case 5201:
			if( ComManager.IsEnd() )
			{
				// OK continues with Android store init; PURCHASE_STOP shows the platform stop
				// message in 9300; any other error opens a retry dialog and records GET_PRODUCT as
				// the return sequence.
				if ( ComManager.m_LastError == CommunicationRTD.PROC_CODE.OK )				//	成功なら次へ
				{
					m_AndroidSeq	=		ShopQuartz.E_IAB_SEQ.INIT;
					m_Mode	= 5400;
				}
				else if ( ComManager.m_LastError == CommunicationRTD.PROC_CODE.PURCHASE_STOP )
				{
					//	ここがPlatform中止になるのでMode変えてDLG出す
					m_Mode			=		9300;
				}
				else
				{
					m_Dialog		=		Dialog.Open1B("ER_RETRY","BTN_OK",true);
					m_ReturnSeq		=		ShopQuartz.E_SEQ_PURCHASE.GET_PRODUCT;
				}
			}
			break;

		case 0x00:
			// IsParchaceEnableDevice always returns true, so this case always goes to 5200 and
			// mode 9000 is not reached from here.
			if ( IsParchaceEnableDevice() )
			{
				m_Mode	= 5200;
			}
			else
			{
				m_Mode	= 9000;
			}
			break;
		
		case 9000:							// 対応OSじゃなかったらエラー出して自宅に帰す
			{
				// Unsupported-device path: it waits until no menu is mid-close, hides the template
				// button, shows the error and, once the dialog is done, returns to the shop menu.
				if (UIMenuCtrl.m_CloseMenuCount > 0)		//	閉じている途中だったら処理しない
					break;

				if (m_Dialog == null)
				{
					//	メニューの「＋」ボタンは選択できないように
					m_OriginalButton.gameObject.SetActive(false);

					m_Dialog = Dialog.Open1B("DLG_ERR_PLA" , "BTN_OK" , true);
					Open();
				}
				else
				{
					if (m_Dialog.dmode == Dialog.DIALOG_MODE.DONE)
					{
						MainMenu.Instance.ChangeMenu(UIMainMenu.MENU_MODE.SHOP_MENU, true);
						m_Dialog = null;

						WaitClose();
					}
				}
			}
			break;

		//	IOSのストア情報取得及びリトライ処理
		case 5300:
			// iOS path: INIT asks StoreManager for product data once (WaitProductList handles the
			// connecting dialog), then GET_PRODUCT either retries through a reconnect dialog or
			// moves to 5500 once the load succeeded and any dialog is done.
			switch( m_iOSSeq )
			{
			case ShopQuartz.E_IOS_SEQ.INIT:									//	IOS初期化シーケンス

				if ( Singleton<StoreManager>.Instance.isProductLoadFinish == false )
				{
					Singleton<StoreManager>.Instance.GetProductData();				//	通信処理開始
					StartCoroutine( WaitProductList() );
				}

				m_iOSSeq	=		ShopQuartz.E_IOS_SEQ.GET_PRODUCT;
				break;
			case ShopQuartz.E_IOS_SEQ.GET_PRODUCT:							//	オークションストアから情報取得

				if ( Singleton<StoreManager>.Instance.isProductLoadFinish )
				{
					//--失敗しているならリトライ
					if ( Singleton<StoreManager>.Instance.isRoadFinish() == false )
					{
						if ( m_Dialog == null )
						{
							m_Dialog	=		Dialog.Open1B("ER_RETRY", "BTN_RECON",true);
						}
						else
						{
							if ( m_Dialog.dmode == Dialog.DIALOG_MODE.DONE )
							{
								m_Dialog	=		null;
								m_iOSSeq	=		ShopQuartz.E_IOS_SEQ.INIT;
							}
						}
					}
					else
					{
						if ( m_Dialog == null || m_Dialog.dmode == Dialog.DIALOG_MODE.DONE )
						{
							m_Dialog		=	null;
							m_Mode			=	5500;
						}
					}
				}

				break;
			}
			break;

		case 5400:								// Android 購入処理判定用 コールバック先の各処理を除外

			// Every branch below is followed by mode 5450 with the timer cleared, except
			// RESTORE_BILL when no receipt is left to consume, which goes straight to 5500.
			m_PassedTime			=		0.0f;
			m_Mode					=		5450;
			switch ( m_AndroidSeq )
			{
			case ShopQuartz.E_IAB_SEQ.INIT:
				//		起動時.(オークション初期化)
				StartCoroutine(Singleton<StoreManager>.Instance.Coroutin_Init() );

				break;
			case ShopQuartz.E_IAB_SEQ.GET_PRODUCT:
			case ShopQuartz.E_IAB_SEQ.POINT_CHECK:
				//		起動時.(オークションで商品情報の取得)
				//		クォーツ購入画面開いたら.(追加した商品取得)
				StartCoroutine( Singleton<StoreManager>.Instance.Coroutine_GetProduct() );

				break;
			case ShopQuartz.E_IAB_SEQ.POINT_BILL:
				//		アイテム購入フロー中
				l_googlePurchase			=		Singleton<StoreManager>.Instance.GetWaitPurchase( StoreManager.signature );

				if ( l_googlePurchase != null )
				{
					StartCoroutine( Singleton<StoreManager>.Instance.Coroutin_ConsumeProduct( l_googlePurchase ) );
				}

				break;
			case ShopQuartz.E_IAB_SEQ.RESTORE_BILL:
				//		画面遷移.(復習処理)

				l_tempPurchase			=		Singleton<StoreManager>.Instance.GetWaitConsumeProduct();

				if ( l_tempPurchase != null )
				{
					StartCoroutine( Singleton<StoreManager>.Instance.Coroutin_ConsumeProduct( l_tempPurchase ) );
				}
				else
				{
					//--一通り終わったので画面表示にいく
					m_Mode				=		5500;

					//--Dialog消す
					if ( m_Dialog != null)
						m_Dialog.Close();
				}

				break;
			}
			break;
		case 5450:
			// Once the store stops connecting, the mode defaults to 9100 (retry), and only the
			// success checks below override it, so any failure ends at the retry dialog with
			// PURCHASE_AND_BEG as the return sequence.
			if ( Singleton<StoreManager>.Instance.isConnecting_IAB == false )		//	通信が終わった判定
			{
				m_Mode					=									9100;
				m_ReturnSeq				=	ShopQuartz.E_SEQ_PURCHASE.PURCHASE_AND_BEG;

				switch ( m_AndroidSeq )
				{
				// The step chains are INIT then GET_PRODUCT then RESTORE_BILL (startup), and
				// POINT_CHECK then POINT_BILL then 5900 (after a purchase).
				case ShopQuartz.E_IAB_SEQ.INIT:
					if ( Singleton<StoreManager>.Instance.isInitSuccess )
					{
						//	初期化成功
						m_Mode			=		5400;
						m_AndroidSeq	=		ShopQuartz.E_IAB_SEQ.GET_PRODUCT;
					}

					break;
				case ShopQuartz.E_IAB_SEQ.GET_PRODUCT:
					if ( Singleton<StoreManager>.Instance.isSkuCheckSuccess)
					{
						//	商品取得成功、レシート取得へ
						m_Mode			=		5400;
						m_AndroidSeq	=		ShopQuartz.E_IAB_SEQ.RESTORE_BILL;

						if ( m_Dialog != null )
							m_Dialog.Close();
					}
					break;
				case ShopQuartz.E_IAB_SEQ.POINT_CHECK:
					if ( Singleton<StoreManager>.Instance.isSkuCheckSuccess)
					{
						//	商品取得成功、レシート取得へ
						m_Mode			=		5400;
						m_AndroidSeq	=		ShopQuartz.E_IAB_SEQ.POINT_BILL;
					}
					break;
				case ShopQuartz.E_IAB_SEQ.POINT_BILL:
					if(Singleton<StoreManager>.Instance.isConsumeSuccess)
					{
						//	商品処理終了
						m_Mode				=		5900;
					}
					else
					{
						m_AndroidSeq		=		ShopQuartz.E_IAB_SEQ.POINT_BILL;
					}
					break;
				case ShopQuartz.E_IAB_SEQ.RESTORE_BILL:
					// Both branches keep RESTORE_BILL, but only success returns to 5400 to look
					// for the next receipt; a failed consume stays on 9100.
					if(Singleton<StoreManager>.Instance.isConsumeSuccess)
					{
						//	購入処理終了かまだ残っているかを調べる
						m_Mode			=		5400;
						m_AndroidSeq	=		ShopQuartz.E_IAB_SEQ.RESTORE_BILL;
					}
					else
					{
						//	消し込み処理継続
						m_AndroidSeq	=		ShopQuartz.E_IAB_SEQ.RESTORE_BILL;
					}
					break;
				}
			}
			else
			{
				m_PassedTime				+=								Time.deltaTime;

				// The timeout does not touch m_ReturnSeq, so the retry goes to whatever return
				// sequence was set last.
				if ( m_PassedTime > mc_TimeOutSpan )
				{
					m_PassedTime		=		0.0f;

					m_Mode					=		9100;
				}
			}
			break;
		case 5500:								//	外部ページ表示シーケンスから復帰できるところ

			// The menu is built only after any dialog has finished; the reload path rebuilds
			// buttons in place without calling Open again.
			if ( m_Dialog == null || m_Dialog.dmode == Dialog.DIALOG_MODE.DONE )
			{
				if ( mb_ReloadList == true )
				{
					mb_ReloadList				=		false;
					ReloadMenu();
				}
				else
				{
					CreateMenu();	//	表示メニュー構築
					Open();			//	メニューを開く
				}

				m_Mode					=		5600;
			}
			break;
		case 5600:
			// Waits for the open animation request to clear before accepting input.
			if( openRequest )
			{
				break;
			}
			menuActive = true;
			m_Mode = 5700;
			break;
		case 5700:			//	メニュー中の処理

			//--Noah
			CheckNoahReword();	//	報酬金額が有効な内に使用してもらう

			if( isClick )
			{
				// Button names are two digits, so "03" parses to 3 and gives m_requestID 2; the
				// name must be numeric or int.Parse throws.
				m_requestID					=		int.Parse(lastHitObjName) - 1;

				Singleton<SoundManager>.Instance.PlaySE(SoundManager.SEID.SEIDButtonOK);

				if ( m_requestID < 0 )
				{
					ResetButton();
					break;
				}

				// Finds the clicked entry by its "ShopItem_" name; if its purchase flag is false,
				// a ceiling dialog opens and the mode moves to 9500, which the check below uses to
				// leave the switch.
				for ( l_Count = 0; l_Count < m_List.Count; l_Count++ )
				{
					l_productName	= "ShopItem_" + lastHitObjName;

					if ( l_productName.Equals( m_List[l_Count].m_Transform.name ) )
					{
						if( m_List[l_Count].m_Purchase == false )
						{
							m_Dialog		=	Dialog.Open1B("DLG_PURCHASE_CEILING_OVER", "BTN_TOP", true);
							ResetButton();
							m_Mode			=	9500;
						}
						break;
					}
				}

				if (m_Mode == 9500 && m_Dialog != null)
				{
					break;
				}

				if ( Singleton<StoreManager>.Instance.isConnecting == false )
				{
					// Blocks the purchase when the server total plus this item's quantity would
					// exceed the limit; e.g. a limit of 1000, 900 already paid and a 200 item
					// gives 1100, which is over.
					l_NextTotalPaidPoint			=	ClientData.m_ComPlayerData.total_paid_point + ClientData.GetQuartzNum(m_requestID);

					if( l_NextTotalPaidPoint > GlobalDefines.PaidPointLimit )		//	購入の際にチェック
					{
						m_Dialog					=	Dialog.Open1B("DLG_LIMIT_STONE", "BTN_TOP", true);
						ResetButton();
						m_Mode						=	6200;
					}
					else
					{
						//--購入で使う情報の取り出し
						m_Dialog						=								Dialog.OpenConnecting();
						// m_requestID indexes saleProductList directly, so the button order must
						// match the product list order built in CreateMenu or ReloadMenu.
						l_purchaseProductData			=								Singleton<StoreManager>.Instance.saleProductList[m_requestID];

						//--購入の開始
						StartCoroutine(Singleton<ComManager>.Instance.GooglePlayBillBegin( l_purchaseProductData) );

						m_Mode							=								5750;
					}
				}

				// Colliders are disabled after every click in this branch, including when the
				// store is still connecting and no purchase starts.
				SetChildColliderEnable(false);
			}
			else if(closeRequest)
			{
				MainMenu.Instance.m_BackQuest = false;
				Close(true);
				break;
			}
			else
			{
				// Any button asking for a reload sends the flow back to the server product fetch,
				// with the flag making 5500 rebuild in place.
				for ( l_listCnt = 0; l_listCnt < m_List.Count; l_listCnt++ )
				{
					if ( m_List[l_listCnt].m_BtnObj.requestReload == true )	//	一覧リロード要求
					{
						Debug.LogWarning(">Reload ItemList...");
						mb_ReloadList			=		true;
						m_Mode					=		5200;
						break;
					}
				}
			}

			break;
		//	購入開始時のレスポンスを取得
		case 5750:

			if( ComManager.IsEnd() )
			{
				//	通信成功なら支払いダイアログを開く
				if( ComManager.m_LastError == CommunicationRTD.PROC_CODE.OK)
				{
					// Server accepted the purchase start, so the store payment UI opens for the
					// requested index with quantity 1.
					Singleton<StoreManager>.Instance.OpenPaymentDialog(m_requestID, 1);
					m_Mode = 5800;
				}
				else
				{
					//--通信の途中閉じるDIALOGが残っているかもしれないので閉じておく
					if ( m_Dialog != null)
						m_Dialog.Close();

					//	購入した直後に別端末を使い切っていた場合のエラー文
					if ( ComManager.m_LastError == CommunicationRTD.PROC_CODE.INVALID_PURCHASE )
					{
						string			l_Format = string.Format( GameText.Get("DLG_ERR_CANCEL"), 8976 );
						m_Dialog		=		Dialog.Open1B_Direct( l_Format, "BTN_TOP", true);
					}
					else if ( ComManager.m_LastError == CommunicationRTD.PROC_CODE.PURCHASE_DIFFERENT )
					{
						string			l_Format = string.Format( GameText.Get("DLG_ERR_CANCEL"), 8977 );
						m_Dialog		=		Dialog.Open1B_Direct( l_Format, "BTN_TOP", true);
					}
					else if ( ComManager.m_LastError == CommunicationRTD.PROC_CODE.PURCHASE_OUT_OF_PERIOD )
					{
						string			l_Format = string.Format( GameText.Get("DLG_ERR_OUT_OF_PERIOD"), 8978 );
						m_Dialog		=		Dialog.Open1B_Direct( l_Format, "BTN_TOP", true);
					}
					else if ( ComManager.m_LastError == CommunicationRTD.PROC_CODE.PURCHASE_OVER_LIMIT )
					{
						string			l_Format = string.Format( GameText.Get("DLG_ERR_OVER_LIMIT"), 8979 );
						m_Dialog		=		Dialog.Open1B_Direct( l_Format, "BTN_TOP", true);
					}
					else
					{
						m_Dialog		=		Dialog.Open1B("ER_NG_USER", "BTN_OK", true);
					}

					m_Mode				=		6200;
				}
			}
			break;
		
		//	購入結果リクエストの応答待ち
		case 5800:
			if ( Singleton<StoreManager>.Instance.isConnecting == false )
			{
				// Payment success re-enters the Android sequence at POINT_CHECK to refresh
				// products and consume the purchase; failure asks the server to cancel and waits
				// in 6000.
				if ( Singleton<StoreManager>.Instance.paymentSuccess == true )
				{
					// 購入結果取得成功
					Singleton<StoreManager>.Instance.PaymentBeginEnd();

					//	購入開始するためにEE処理へ
					m_Mode			=		5400;

					m_AndroidSeq	=		ShopQuartz.E_IAB_SEQ.POINT_CHECK;
				}
				else
				{
					StartCoroutine(Singleton<ComManager>.Instance.PurchaseCancel() );
					m_Mode								=								6000;
					break;
				}
			}
			else
			{
				//--通信中画面が閉じていたら開く
				if ( m_Dialog == null )
				{
					m_Dialog							=								Dialog.OpenConnecting();
				}
				else
				{
					if ( m_Dialog.dmode == Dialog.DIALOG_MODE.DONE )
					{
						m_Dialog						=								Dialog.OpenConnecting();
					}
				}
			}
			
			break;

		case 5900:			//	コンペーダでの草締め完了シーケンス
			// Final step: it refreshes the header currency, clears the stored receipt and shows
			// the bought quantity for m_requestID before handing the dialog to 6200.
			if(ComManager.IsEnd())
			{
				if ( m_Dialog != null)
					m_Dialog.Close();

				//	更新した変数を反映
				MainMenu.Instance.m_PanelHeader.SendMessage( "UpdateSoulStone" );

				// 管理用の返答内容クリア
				StoreManager.ClearReceiptData();

				// メッセージ表示
				string					l_totalWord	=	null;

				//	文言編集

				l_totalWord							=		string.Format( GameText.Get("DLG_BOUGHT_STONE"), ClientData.GetQuartzNum(m_requestID) );

				m_Dialog							=		Dialog.Open1B_Direct( l_totalWord, "BTN_OK", true);
				m_Mode								=		6200;
			}
			break;
		case 6000:			//	購入キャンセルが完了するまで一時待機
			{
				// After the cancel request ends, the menu returns to input with colliders and
				// buttons restored.
				if(ComManager.IsEnd())
				{
					if ( m_Dialog != null)
						m_Dialog.Close();

					m_Mode = 5700;

					SetChildColliderEnable(true);
					ResetButton();
				}
			}
			break;
		case 6200:
			// Modes 5700, 5750 and 5900 set m_Dialog before entering here; the flow continues only
			// when the user presses Ok or Cancel.
			if ( m_Dialog.button == DlgButton.Ok || m_Dialog.button == DlgButton.Cancel)
			{
				SetChildColliderEnable(true);
				ResetButton();
				m_Mode				=				6300;
			}
			break;
		case 6300:
			if (m_Dialog.dmode == Dialog.DIALOG_MODE.DONE)		//	文言表示のダイアログを閉じたら戻る
			{
				m_Dialog			=		null;

				//	購入完了で戻るはずも無いので以下は死んでいるはず（念のため残してあります）
				if (MainMenu.Instance.m_BackQuest)
				{
					MainMenu.m_BackMode	=	UIMainMenu.MENU_MODE.SHOP_AP;
					MainMenu.Instance.MenuBack ();

					m_Mode				=	6400;
				}
				else
				{
					ProductData		l_PurchaseProduct;

					// Single-purchase products (always_buy 0) trigger a full list reload because
					// the server list may have changed; repeatable ones just refresh flags and
					// return to the menu.
					l_PurchaseProduct	=		Singleton<StoreManager>.Instance.saleProductList[m_requestID];

					if ( l_PurchaseProduct.always_buy == 0 )		//	1回で消える商品が売り切れた場合. 一覧リロード
					{
						mb_ReloadList	=		true;
						m_Mode			=		5200;
					}
					else
					{
						UpdatePurchaseFlag();
						SetChildColliderEnable(true);		//	メニュー中の状態に戻す
						m_Mode			=		5700;
					}
				}
			}
			break;
		case 6400:						//	無駄な時間待ち？
			// Only closes the menu once a close is requested after MenuBack.
			if (closeRequest)
			{
				Close(true);
			}
			break;

		//--レスポンスエラーの時
		case 9100:			
			// Replaces any open dialog with the retry prompt.
			if ( m_Dialog != null)
				m_Dialog.Close();

			m_Dialog			=		Dialog.Open1B("ER_RETRY","BTN_OK",true);
			m_Mode				=		9200;
			break;

		//--リトライの時
		case 9200:			
			// After the prompt is done, it shows a connecting dialog and resumes at the recorded
			// return sequence, e.g. GET_PRODUCT returns to the product fetch.
			if ( m_Dialog.dmode == Dialog.DIALOG_MODE.DONE )
			{
				//リトライ行くときは必ずプロダクト情報を更新
				m_Dialog		=		Dialog.OpenConnecting();
				m_Mode			=		(int) m_ReturnSeq;
			}
			break;

		//--Platform情報の為、歩留まり中止
		case 9300:
			{
				if ( m_Dialog == null )
				{
					string			l_shopPlatformErr;
					// The message from the server response takes priority; the fixed text is used
					// only when the response message is null or empty.
					l_shopPlatformErr		=		GlobalDefines.PURCHASE_STOP;

					//	レスポンスで文言情報をもらってあるので書き換える
					if ( string.IsNullOrEmpty(ComManager.m_ErrorMsg) == false )
					{
						l_shopPlatformErr	=		ComManager.m_ErrorMsg;
					}

					m_Dialog				=		Dialog.Open1B_Direct(l_shopPlatformErr,"BTN_TOP",true);
				}
				else
				{
					if ( m_Dialog.dmode == Dialog.DIALOG_MODE.DONE )
					{
						m_Dialog			=		null;
						MainMenu.Instance.ChangeMenu( UIMainMenu.MENU_MODE.SHOP_MENU, true );
						Close(false);
					}
				}
			}
			break;

		//--値段表示のダイアログを閉じた時
		case 9500:
			// Returns from the ceiling dialog to menu input.
			if (m_Dialog.dmode == Dialog.DIALOG_MODE.DONE)		//	文言表示のダイアログを閉じたら戻る
			{
				m_Dialog			=		null;

				ResetButton();

				m_Mode				=		5700;
			}
			break;
		}
	}

	//
	private void ReloadMenu()
	{
		// Resizes m_List to the current product count and rebuilds only the missing buttons; e.g.
		// 3 entries and 5 products add two nulls at indices 3 and 4, while 5 entries and 3
		// products destroy the last two.
		int 					l_productCount;
		ProductData				l_product;

		if ( m_List == null )
		{
			m_List	=	new List<ShopQuartz.Quartz>( 16 );								//	listを超えていたら落ちるはず.配列並びなので、16までNoneを突っ込んでRealを必要な分有効にして使用する
		}

		if ( Singleton<StoreManager>.Instance != null )
		{
			l_productCount				=		Singleton<StoreManager>.Instance.saleProductList.Count;

			if ( l_productCount > m_List.Count )											//	商品数増えていた場合に追加カウントリストに増やしておく
			{
				for ( int nullCnt = m_List.Count; nullCnt < l_productCount; nullCnt++ )
				{
					m_List.Add( null );
				}
			}
			else																			//	気のせいか削除された場合.データが引けないハズ
			{
				for ( int nullCnt = m_List.Count - 1; nullCnt >= l_productCount; nullCnt-- )
				{
					// Removing from the end keeps the remaining indices valid while the loop walks
					// downward.
					if ( m_OriginalButton != m_List[nullCnt].m_Transform )
					{
						DestroyObject( m_List[nullCnt].m_Transform.gameObject );		//	GameObject削除
					}

					m_List.RemoveAt( nullCnt );											//	listを削除
				}
			}

			for ( int i=0;i<m_List.Count;i++ )
			{
				l_product			=		Singleton<StoreManager>.Instance.saleProductList[i];

				if ( m_List[i] == null )											//	前に作らなかったアイテムがあったので追加作成
				{
					//	項目ボタン
					Transform			l_transform;
					l_transform			=		( Instantiate( m_OriginalButton, Vector3.zero, Quaternion.identity ) ) as Transform;

					l_transform.parent			=		m_DragPanel.transform;					//	Dropではないので、変数持ちのDragPanelへ
					l_transform.localPosition	=		Vector3.zero;					//	中心に
					l_transform.localScale		=		Vector3.one;					//	サイズ変更無し

					string				l_rename;
					// Clones copy the template after its child was renamed "01" on the first
					// build, so for i > 0 the child is looked up as "01"; only the untouched
					// template still has "Button".
					if ( i > 0 )
					{
						l_rename		=		"01";		//	オリジナルの名称が「0」なので
					}
					else
					{
						l_rename		=		"Button";	//	オリジナルの名称が「0」なので
					}

					Transform			l_childTrans		=		l_transform.FindChild( l_rename );

					if ( l_childTrans != null )
					{
						// The child gets a two-digit 1-based name, e.g. i = 4 gives "05" and
						// "ShopItem_05", which mode 5700 parses back to index 4.
						l_childTrans.name					=		string.Format( "{0:00}", ( i + 1 ) );		//	項目ボタンの名称を書き換える
						l_transform.name					=		"ShopItem_" + l_childTrans.name;
					}
					else
					{
						Debug.LogWarning(">Button is nothing.");
					}

					m_List[i]							=		new ShopQuartz.Quartz();
					m_List[i].m_Transform				=		l_transform;
					m_List[i].m_BtnObj					=		l_transform.GetComponent<BtnShopProduct>();
					m_List[i].m_Purchase				=		true;
				}

				//_		再描画のため、毎回初期化
				m_List[i].m_BtnObj.Init( l_product );
			}

			m_Grid.repositionNow = true;

			UpdatePurchaseFlag();
		}
	}

	//	メニュー構築
	private void CreateMenu()
	{
		//	前回消去を忘れたりしたら格納してあるGameObject数が変わってしまうため（列挙し直すと想定していないpositionになる）
		if (m_List == null)
		{
			m_List	=	new List<ShopQuartz.Quartz>(16);		//	listを超えていたら落ちるはず.配列並びなので、16までNoneを突っ込んでRealを必要な分有効にして使用する
		}

		// Appends one entry per product whose title the store returns; the first entry reuses the
		// template and the rest are clones. Without a StoreManager it builds five sample buttons
		// instead.
		if ( Singleton<StoreManager>.Instance != null )
		{
			int						l_ProductCount				=		Singleton<StoreManager>.Instance.GetProductCount();

			for ( int i=0; i<l_ProductCount; i++ )
			{
				ProductData			l_saleProduct				=		Singleton<StoreManager>.Instance.saleProductList[i];

				//--サーバーから引けない
				string				l_name						=		Singleton<StoreManager>.Instance.GetProductTitle(l_saleProduct.product_id);

				// Products without a store title are skipped, so the list can be shorter than
				// saleProductList.
				if(l_name == null)
					continue;

				//		オリジナル作成
				Transform			l_transform;

				// Create the button only if there are no buttons
				if (m_List.Count == 0 )
				{
					l_transform					=		m_OriginalButton;
				}
				// Create a new button by clonning the first button
				else
				{
					//	項目ボタン
					l_transform					=		( Instantiate( m_OriginalButton, Vector3.zero, Quaternion.identity ) ) as Transform;

					l_transform.parent			=		m_DragPanel.transform;					//	Dropではないので、変数持ちのDragPanelへ
					l_transform.localPosition	=		m_OriginalButton.transform.localPosition;						//	中心に
					l_transform.localScale		=		Vector3.one;					//	サイズ変更無し
				}

				// ボタンの数字を変更
				string				l_rename;
				if ( i > 0 )
				{
					l_rename		=		"01";		//	オリジナルの名称が「0」なので
				}
				else
				{
					l_rename		=		"Button";	//	オリジナルの名称が「0」なので
				}

				Transform			l_childTrans		=		l_transform.FindChild( l_rename );

				if ( l_childTrans != null )
				{
					l_childTrans.name					=		string.Format( "{0:00}", ( i + 1 ) );		//	項目ボタンの名称を書き換える
					l_transform.name					=		"ShopItem_" + l_childTrans.name;
				}

				//		変数書き換え
				BtnShopProduct		l_btnObj			=		l_transform.GetComponent<BtnShopProduct>();
				l_btnObj.Init( l_saleProduct );

				//		品物をListに保存
				ShopQuartz.Quartz	l_quartz			=		new ShopQuartz.Quartz();
				l_quartz.m_Transform					=		l_transform;
				l_quartz.m_BtnObj						=		l_btnObj;

				m_List.Add( l_quartz );
			}
		}
		else
		{
			//	StoreManagerのオブジェクトが無い。コンピュータ上からではぼＦＡＬＳＥ
			if ( Singleton<StoreManager>.Instance == null)
			{
				//_		あまり使わないがパレットで作った構築もあり
				for (int i = 0; i < 5; i++)
				{
					// Create the button only if there are no buttons
					Transform			l_transform;
					if (m_List.Count == 0 )
					{
						l_transform					=		m_OriginalButton;
					}
					// Create a new button by clonning the first button
					else
					{
						l_transform					=		( Instantiate( m_OriginalButton, Vector3.zero, Quaternion.identity ) ) as Transform;

						l_transform.parent			=		m_OriginalButton.parent;
						l_transform.localPosition	=		Vector3.zero;
						l_transform.localScale		=		Vector3.one;
					}

					l_transform.SendMessage( "SetName", "ITEM_" + ( i + 1 ) );
					int					l_price				=		85 * ( i + 1 );
					l_transform.SendMessage( "SetPrice", l_price.ToString() );
					l_transform.SendMessage( "SetDescription", "This is SampleItem." );

					// ボタンの数字を変更
					string				l_rename;
					if ( i > 0 )
					{
						l_rename		=		"01";		//	オリジナルの名称が「0」なので
					}
					else
					{
						l_rename		=		"Button";	//	オリジナルの名称が「0」なので
					}

					Transform			l_childTrans		=		l_transform.FindChild( l_rename );

					if ( l_childTrans != null )
					{
						l_childTrans.name					=		string.Format( "{0:00}", ( i + 1 ) );		//	項目ボタンの名称を書き換える
						l_transform.name					=		"ShopItem_" + l_childTrans.name;
					}

					//		品物をListに保存
					ShopQuartz.Quartz	l_quartz			=		new ShopQuartz.Quartz();
					l_quartz.m_Transform					=		l_transform;

					m_List.Add( l_quartz );
				}
			}

		}

		// Asks the grid to lay out the new buttons, then sets the purchase flags.
		m_Grid.repositionNow = true;

		UpdatePurchaseFlag();
	}

	//	購入条件フラグ 各State毎に更新
	public void UpdatePurchaseFlag()
	{
		// The age bracket chooses a ceiling value here, but the loop sets every non-null entry's
		// flag to true either way.
		int						l_purchasePrice		=		-1;

		if ( m_BuyerAge == ShopQuartz.E_BUYER_AGE.E_BUYER_AGE_16UNDER )
		{ l_purchasePrice	= GlobalDefines.PURCHASE_CEILING_UNDER16; }
		else if ( m_BuyerAge == ShopQuartz.E_BUYER_AGE.E_BUYER_AGE_FROM_16_DURING_19 )
		{ l_purchasePrice	= GlobalDefines.PURCHASE_CEILING_FROM_16_DURING_19; }

		//	年令判定は消す
		if ( m_List != null && m_List.Count > 0 )
		{
			for ( int i=0; i < m_List.Count; i++ )
			{
				if ( m_List[i] != null )
				{
					// 購入条件フラグ 各State毎更新
					m_List[i].SetPurchaseFlag(true);
				}
			}
		}
	}

	//	商品一覧取得待ち
	private IEnumerator WaitProductList()
	{
		// Coroutine: it shows a connecting dialog if none is open, polls about every 16 ms until
		// StoreManager reports product data, then closes the dialog and clears m_Dialog once it is
		// done, which lets mode 5300 move on.
		if ( m_Dialog == null )
		{
			m_Dialog		=		Dialog.OpenConnecting();
		}

		while ( Singleton<StoreManager>.Instance.mb_GetProductData == false )
		{
			yield return new WaitForSeconds(0.016f);
		}

		m_Dialog.Close();

		while ( m_Dialog.dmode != Dialog.DIALOG_MODE.DONE )
		{
			yield return new WaitForSeconds(0.016f);
		}

		m_Dialog				=		null;
	}

	//	Noahオーバーレイ情報開く処理
	private void OnClickNoahOffer()
	{
	}
	
	//	Noahからの報酬要求を取る
	private void CheckNoahReword()
	{
	}

	//	アプリケーションの休止・終了関係
	private void OnApplicationPause( bool flag )
	{
		// Receives Unity's pause notification; nothing is done on resume.
		if ( flag == false )		//	再接続したら
		{
		}
	}

	//	ストア機能が使用可能課チェック
	public static bool IsParchaceEnableDevice()
	{
		// Returns true unconditionally, so every device is treated as able to purchase.
		bool		l_ret	= true;

		return l_ret;
	}
}
