/*
 * Runs an in-battle currency shop as a per-frame state machine keyed by m_Mode. It may ask the
 * buyer's age, then fetches the product list from the server and runs the store billing steps:
 * init, product check and consuming any pending purchases. After that it builds one button per
 * sale product and handles purchases through server verification, payment, consumption and result
 * dialogs. Most states poll the shared m_Dialog's dmode and advance only when it reaches In or
 * zero. The button callbacks only set flags that state 5700 reads, and Reset must run before the
 * shop is reopened.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Security.Cryptography;

public class BattleShopMenu : MonoBehaviour {

	//:: public
	[HideInInspector]public	string	lastHitObjName;					//最後にヒットしたオブジェクト名
	[HideInInspector]public	string	lastHitParentObjName;			//最後にヒットした親オブジェクト名
	[HideInInspector]public	GameObject	lastHitGO;					//最後にヒットしたオブジェクト
	[HideInInspector]public	GameObject	lastHitParentGO;			//最後にヒットした親オブジェクト
	[HideInInspector]public	bool	isClick;						//クリックされたか
	[HideInInspector]public	bool	isClickBack;					//閉じるが押された
	public GameObject	menuTitle;									//タイトルパネル
	public Transform	m_OriginalButton;							//原本となるボタン
	/// <summary>
	/// Each entry owns the Transform of one button. The first entry is m_OriginalButton itself
	/// rather than a clone, so every teardown path skips destroying that one.
	/// </summary>
	public List<ShopQuartz.Quartz>	m_List;							//ボタンの親リスト

	public UIGrid		m_Grid;

	public Dialog		m_Dialog;									//ダイアログ管理

	/// <summary>
	/// Zero-based index into saleProductList, taken from the clicked button name minus one. For
	/// example, button "003" gives index 2.
	/// </summary>
	[SerializeField]private int				m_requestID;

	//===========================================================
	// ScrollViewable
	//===========================================================
	[SerializeField]private UIPanel			m_MainPanel;		// 管理しているパネル

	/// <summary>
	/// Current state for Update: 0/1 handle the age dialogs, 2 is the device check, 5200-5201 fetch
	/// the server list, 5400/5450 run billing steps, 5500 builds the menu, 5700 waits for taps,
	/// 5750-6300 run a purchase, and 9xxx/999 are error and exit paths.
	/// </summary>
	private int m_Mode;

	private ShopQuartz.E_IOS_SEQ m_iOS_Seq;
	private ShopQuartz.E_IAB_SEQ m_AndroidSeq;

	/// <summary>
	/// Static, so the chosen age bracket is shared by all instances and survives Reset;
	/// UpdatePurchaseFlag reads it.
	/// </summary>
	private static ShopQuartz.E_BUYER_AGE m_BuyerAge;
	/// <summary>
	/// Seconds spent in state 5450 waiting on the billing connection; cleared each time state 5400
	/// issues a step.
	/// </summary>
	private float							m_PassedTime;
	private int								m_ReturnSequence;


	//===========================================================
	// ScrollViewable 専用の変数
	//===========================================================
	[SerializeField]private	Renderer	m_ScreenCurtain;			// 画面を保護するマスク
	[SerializeField]private	UIScrollBar	m_ScrollBar;				// スクロールバー
	[SerializeField]private	UIPanel		m_ScrollPanel;				// スクロールパネル
	[SerializeField]private	UIDraggablePanel	m_DraggableList;	// スクロールビューコンポーネント

	/// <summary>
	/// When set, state 5500 calls ReloadMenu to reuse existing buttons instead of CreateMenu, and
	/// then clears the flag.
	/// </summary>
	private bool			mb_ReloadList	= false;

	/// <summary>
	/// Longest time state 5450 waits for the billing connection before forcing state 9100.
	/// </summary>
	private readonly float mc_TimeOutSpan = 15.0f;

	public void Start()
	{
		// Only on the tall display does the whole window move up; the clip region, collider,
		// scroll bar and curtain are stretched by matching amounts.
		if( SystemUtility.is_iPhone5_Display() ) {
			Vector3	v	= gameObject.transform.localPosition;
			v.y	+= 26.099998f;
			gameObject.transform.localPosition	= v;

			if( null != m_DraggableList ) {
				Vector4		drag_p	= this.m_ScrollPanel.clipRange;
				// Clip range y is moved down 88 and its height grows by 114.1. The collider's
				// height is then set to that new clip height, so both cover the same area.
				drag_p.y	-= 88;
				drag_p.w	+= 114.1f;
				this.m_ScrollPanel.clipRange	= drag_p;
		
				BoxCollider			window_box;
				window_box	= gameObject.GetComponent<BoxCollider>() as BoxCollider;
				Vector3	wv	= window_box.center;
				wv.y	-= 26.099998f;
				window_box.center	= wv;
				wv	= window_box.size;
				wv.y	= drag_p.w;
				window_box.size		= wv;

				v	= m_DraggableList.transform.parent.localPosition;
				v.y	+= 30.95f;
				m_DraggableList.transform.parent.localPosition = v;
			}
			if( null != m_ScrollBar ) {
				Vector3	sv = Vector3.zero;
				
				sv = m_ScrollBar.background.transform.localScale;
				sv.y += 114.1f;		// 3*38.03333 -> 3*75.76
				m_ScrollBar.background.transform.localScale = sv;
				
				sv = m_ScrollBar.foreground.transform.localScale;
				sv.y += 114.1f;		// 3*38.03333 -> 3*75.76
				m_ScrollBar.foreground.transform.localScale = sv;
				
				sv = m_ScrollBar.transform.localPosition;
				sv.y -= 30.95f;
				m_ScrollBar.transform.localPosition = sv;
			}
			
			if( null != m_ScreenCurtain ) {
				Vector3	sv = m_ScreenCurtain.gameObject.transform.localScale;

				sv.y += 176f;
				m_ScreenCurtain.gameObject.transform.localScale = sv;
			}
			// Snaps the scroll content back to the top of the resized clip region.
			m_DraggableList.ResetPosition();
		}
	}


	public void Reset()
	{
		// Back to state 0, so the next Update checks for an age dialog again.
		m_Mode = 0;
		isClick = false;									//ボタンが押されたか
		isClickBack = false;								//閉じるが押された
		menuTitle.SetActive( false );						//タイトルパネル表示OFF
		
		//表示しているボタンを削除
		if( m_List != null && m_List.Count > 0 ) {
			// Destroys every cloned button but keeps the original, so the next CreateMenu can
			// reuse it as the first entry.
			for(int i=0; i<m_List.Count; i++)
			{
				if( m_OriginalButton != m_List[i].m_Transform ) {
					Destroy( m_List[i].m_Transform.gameObject );
				}
			}
			m_List.Clear();
		}

		if( null != m_Dialog ) {				// リソースのリロードでクリア出来る
			m_Dialog.Close();
			m_Dialog	= null;
		}

		//===========================================================
		// ScrollViewable 用表示OFF処理
		//===========================================================
		m_ScreenCurtain.enabled			= false;
		// Scroll parts stay hidden until state 5500 has built the list.
		m_ScrollBar.enabled				= false;
		m_ScrollBar.background.enabled	= false;
		m_ScrollBar.foreground.enabled	= false;
		mb_ReloadList	= false;
	}



	// Update is called once per frame
	void Update () 
	{
		switch( m_Mode ) {
		// With no dialog supplied, the buyer is treated as 20 or older and the shop skips straight
		// to state 2.
		case 0:
			if( null == m_Dialog ) {
				menuTitle.SetActive( false );						//タイトルパネル非表示
				
				m_BuyerAge	= ShopQuartz.E_BUYER_AGE.E_BUYER_AGE_20ABOVE;
				m_Mode		= 2;
			}
			else if( Dialog.Mode.In == m_Dialog.dmode ) {				// モードが入力可能モードの場合
				// ボタンの判定
				if( DlgButton.Button1 == m_Dialog.button ){
					m_BuyerAge	= ShopQuartz.E_BUYER_AGE.E_BUYER_AGE_16UNDER;
				}
				else if( DlgButton.Button2 == m_Dialog.button ){
					m_BuyerAge	= ShopQuartz.E_BUYER_AGE.E_BUYER_AGE_FROM_16_DURING_19;
				}
				else if( DlgButton.Button3 == m_Dialog.button ){
					m_BuyerAge	= ShopQuartz.E_BUYER_AGE.E_BUYER_AGE_20ABOVE;
				}
				else {
					Debug.LogWarning(">Push Undefined Button...");
					m_BuyerAge	= ShopQuartz.E_BUYER_AGE.E_BUYER_AGE_20ABOVE;
				}
				
				if( m_BuyerAge == ShopQuartz.E_BUYER_AGE.E_BUYER_AGE_20ABOVE ) {			// ２０歳以上の場合
					m_Dialog	= null;
					m_Mode		= 2;
				}
				else {										// ２０歳未満の場合
					// Under 20, a yes/no consent dialog replaces the age dialog and the state
					// moves to 1.
					m_Dialog.UseWall	= false;
					m_Dialog	= Dialog.Open2B("DLG_MINORITY_PAYMENT", "BTN_HAI", "BTN_IIE");
					++m_Mode;
				}
				ResetButton();
			}
			else if( (Dialog.Mode.Stay == m_Dialog.dmode) && Input.GetKey(KeyCode.Escape) && (0 == Input.touchCount) ) {
				m_Dialog.CloseRequest();
				m_Mode	= 4010;
			}
			break;
		case 1:
			if( Dialog.Mode.In == m_Dialog.dmode ) {								// モードが入力可能モードの場合
				// Ok continues to state 2. Any other button closes the shop and returns to the
				// continue screen.
				if( DlgButton.Ok == m_Dialog.button ) {
					m_Dialog = null;
					++m_Mode;
				}
				else {
					Reset();
					Singleton<GameStatus>.Instance.ContinueBack();
					gameObject.SetActive( false );
				}
			}
			break;
		case 2:		// IAP or GooglePurchase可能な状態かチェックする
			// IsParchaceEnableDevice returns true, so this step goes to 5200.
			if( IsParchaceEnableDevice() ) {				// Bill系初期化開始
				m_Mode	= 5200;
			}
			else {										// ネットを介したショップへ
				m_Mode	= 9000;
			}
			break;
		case 9000:
			// Opens the platform error dialog once, then goes to state 999 when its dmode casts to
			// 0.
			if( null == m_Dialog ) {
				m_Dialog	= Dialog.Open1B( "DLG_ERR_PLA", "BTN_OK" );
			}
			else if( 0 == (int)m_Dialog.dmode ) {
				m_Dialog	= null;
				m_Mode		= 999;
			}
			break;
		case 5200:
			// Starts the server product-list request; state 5201 polls ComManager.IsEnd for the
			// result.
			StartCoroutine( Singleton<ComManager>.Instance.GetProductList() );
			++m_Mode;
			break;
		case 5201:
			if( true == ComManager.IsEnd() ) {
				switch( ComManager.m_LastError ) {
				// Success starts the billing sequence at INIT.
				case CommunicationRTD.PROC_CODE.OK:
					m_AndroidSeq	= ShopQuartz.E_IAB_SEQ.INIT;
					m_Mode			= 5400;
					break;
				// State 9300 shows the server's own message if it sent one.
				case CommunicationRTD.PROC_CODE.PURCHASE_STOP:		// ストップダイアログに飛ばす
					m_Mode	= 9300;
					break;
				default:		// 問題が発生したらリトライダイアログ
					if( (null == m_Dialog) || (0 == (int)m_Dialog.dmode) ) {
						m_Dialog	= Dialog.Open1B( "ER_RETRY", "BTN_OK");
					}
					else if( 0 == (int)m_Dialog.dmode ) {
						m_Dialog	= null;
						m_Mode		= 5200;
					}
					break;
				}
			}
			break;
		case 5300:
			switch( m_iOS_Seq ) {
			// Requests product data only if it is not loaded yet. WaitProductList shows a
			// connecting dialog until the data arrives.
			case ShopQuartz.E_IOS_SEQ.INIT:
				if( false == Singleton<StoreManager>.Instance.isProductLoadFinish ) {
					Singleton<StoreManager>.Instance.GetProductData();
					StartCoroutine(WaitProductList());
				}
				m_iOS_Seq = ShopQuartz.E_IOS_SEQ.GET_PRODUCT;
				break;
			case ShopQuartz.E_IOS_SEQ.GET_PRODUCT:
				if( false == Singleton<StoreManager>.Instance.isProductLoadFinish ) {
					break;
				}

				// 不正な情報を持っていたら終了、正常ならば成功のOKで終了
				if( false == Singleton<StoreManager>.Instance.isRoadFinish() ) {
					if( null == m_Dialog ) {
						m_Dialog = Dialog.Open1B( "ER_RETRY", "BTN_RECON" );
					}
					else if( (int)m_Dialog.dmode == 0 ) {
						m_Dialog		= null;
						m_iOS_Seq		= ShopQuartz.E_IOS_SEQ.INIT;
					}
				}
				else if( (null == m_Dialog) || (0 == (int)m_Dialog.dmode) ) {
					m_Dialog	= null;
					m_Mode		= 5500;
				}
				break;
			}
			break;
		case 5400:
			// Issues one billing step for m_AndroidSeq, then waits in 5450. Branches that cannot
			// start a step override the next state.
			m_PassedTime	= 0.0f;
			m_Mode			= 5450;
			switch( m_AndroidSeq ) {
			case ShopQuartz.E_IAB_SEQ.INIT:
				StartCoroutine( Singleton<StoreManager>.Instance.Coroutin_Init() );
				break;
			case ShopQuartz.E_IAB_SEQ.GET_PRODUCT:
			case ShopQuartz.E_IAB_SEQ.POINT_CHECK:
				StartCoroutine( Singleton<StoreManager>.Instance.Coroutine_GetProduct() );
				break;
			case ShopQuartz.E_IAB_SEQ.POINT_BILL:
				// Consumes the purchase that matches StoreManager.signature; with none waiting it
				// goes straight to the error state.
				GooglePurchase gp = Singleton<StoreManager>.Instance.GetWaitPurchase( StoreManager.signature );
				if( null != gp ) {
					StartCoroutine( Singleton<StoreManager>.Instance.Coroutin_ConsumeProduct( gp ) );
				}
				else {
					m_Mode	= 9100;
				}
				break;
			case ShopQuartz.E_IAB_SEQ.RESTORE_BILL:
				// Consumes leftover purchases one per pass. When none remain, the menu is built in
				// state 5500.
				GooglePurchase psgp = Singleton<StoreManager>.Instance.GetWaitConsumeProduct();
				if( null != psgp ) {
					StartCoroutine( Singleton<StoreManager>.Instance.Coroutin_ConsumeProduct( psgp ) );
				}
				else {
					m_Mode	= 5500;
					if( null != m_Dialog ) {
						m_Dialog.Close();
					}
				}
				break;
			}
			break;

		case 5450:
			if( false == Singleton<StoreManager>.Instance.isConnecting_IAB ) {
				// Once the connection ends, the state defaults to 9100 unless the step's success
				// flag moves the sequence on. Success paths: INIT goes to GET_PRODUCT, then to
				// RESTORE_BILL, then to 5500; a purchase runs POINT_CHECK, then POINT_BILL, then
				// 5900.
				m_Mode	= 9100;
				switch( m_AndroidSeq ) {
				case ShopQuartz.E_IAB_SEQ.INIT:
					if( true == Singleton<StoreManager>.Instance.isInitSuccess ) {
						m_Mode			= 5400;
						m_AndroidSeq	= ShopQuartz.E_IAB_SEQ.GET_PRODUCT;	// インストアデータのチェック開始
					}
					break;
				case ShopQuartz.E_IAB_SEQ.GET_PRODUCT:
					if( true == Singleton<StoreManager>.Instance.isSkuCheckSuccess ) {
						m_Mode			= 5400;
						m_AndroidSeq	= ShopQuartz.E_IAB_SEQ.RESTORE_BILL;		// リストア開始
						if( null != m_Dialog ) {
							m_Dialog.Close();
						}
					}
					break;
				case ShopQuartz.E_IAB_SEQ.POINT_CHECK:
					if( true == Singleton<StoreManager>.Instance.isSkuCheckSuccess ) {
						m_Mode			= 5400;
						m_AndroidSeq	= ShopQuartz.E_IAB_SEQ.POINT_BILL;
					}
					break;
				case ShopQuartz.E_IAB_SEQ.POINT_BILL:
					if( true == Singleton<StoreManager>.Instance.isConsumeSuccess ) {
						m_Mode			= 5900;
					}
					else  {
						m_AndroidSeq = ShopQuartz.E_IAB_SEQ.POINT_BILL;
						m_Mode		= 9100;
					}
					break;
				case ShopQuartz.E_IAB_SEQ.RESTORE_BILL:
					// A successful consume loops back to 5400 to look for the next pending one. On
					// failure, 9100 reports the error and then re-runs RESTORE_BILL.
					if( true == Singleton<StoreManager>.Instance.isConsumeSuccess ) {
						m_Mode			= 5400;
						m_AndroidSeq	= ShopQuartz.E_IAB_SEQ.RESTORE_BILL;
					}
					else {
						m_AndroidSeq	= ShopQuartz.E_IAB_SEQ.RESTORE_BILL;
					}
					break;
				}
			}
			else {
				// Elapsed time counts only while the connection is still open.
				m_PassedTime	+= Time.deltaTime;
				if( mc_TimeOutSpan < m_PassedTime ) {
					m_PassedTime	= 0.0f;
					m_Mode			= 9100;		// エラーダイアログへ（タイムアウト用経路を別途確保しなくてもいい）
				}
			}
			break;

		case 4010:
			if( Dialog.Mode.In == m_Dialog.dmode ) {						// モードが入力可能モードの場合
				Reset();
				Singleton<GameStatus>.Instance.ContinueBack();
				gameObject.SetActive( false );
			}
			break;

		case 5500:
			// Waits for the store to report its load complete, then builds the buttons, shows the
			// panel and title, and re-enables taps. Stale clicks are cleared so nothing fires at
			// once.
			if( Singleton<StoreManager>.Instance.isRoadFinish() ) {
				if( null != m_Dialog ) {
					m_Dialog.Close();
					m_Dialog	= null;
				}



				if( true == mb_ReloadList ) {
					mb_ReloadList	= false;
					ReloadMenu();			// ボタンモードを再起動
				}
				else {
					CreateMenu();				// ボタンモードを起動
				}

				SetShow( true );
				menuTitle.SetActive( true );	// タイトルパネル表示
				menuTitle.animation.Play();

				SetChildColliderEnable(true);
				isClick = false;
				isClickBack = false;

				//===========================================================
				// ScrollViewable リストを生成した後ScrollView用パネルを表示
				//===========================================================
				m_ScreenCurtain.enabled			= true;
				m_ScrollBar.enabled				= true;
				m_ScrollBar.background.enabled	= true;
				m_ScrollBar.foreground.enabled	= true;
				
				m_Mode	= 5700;
			}
			break;
		case 5700:
			//---------------------------
			//物理ボタン/スクロールバー以外のボタンが押された
			//---------------------------
			if ( isClickBack ) {
				Singleton<SoundManager>.Instance.PlaySE (SoundManager.SEID.SEIDButtonOK);

				Reset();
				Singleton<GameStatus>.Instance.ContinueBack();
				gameObject.SetActive( false );
			}
			//---------------------------
			//購入ボタンが押された
			//---------------------------
			else if( isClick ){
				// Button names are three-digit numbers, so "001" becomes index 0.
				m_requestID	= int.Parse( lastHitObjName ) - 1;

				Singleton<SoundManager>.Instance.PlaySE (SoundManager.SEID.SEIDPanelSelect);

				// Finds the tapped entry. If it is marked not purchasable, the ceiling dialog
				// opens and the state moves to 9500 instead of buying.
				for( int i=0; i<m_List.Count; i++ ) {
					if( lastHitObjName.Equals( m_List[i].m_Transform.name ) ) {
						if( false == m_List[i].m_Purchase ) {
							SetChildColliderEnable(false);
							m_Dialog	= Dialog.Open1B( "DLG_PURCHASE_CEILING_OVER", "BTN_TOP" );
							ResetButton();
							m_Mode	= 9500;			// 成人が金を使いすぎた場合はフェードアウト
						}
						break;
					}
				}
		
				// Left empty so the 9500 path is not overwritten by the purchase start below.
				if( ( m_Mode == 9500 ) && ( null != m_Dialog ) ) {
				}
				else if( false == Singleton<StoreManager>.Instance.isConnecting ) {
					// コネクティング開ける
					m_Dialog		= Dialog.OpenConnecting();		// ダイアログ開放
					ProductData			productData	= Singleton<StoreManager>.Instance.saleProductList[ m_requestID ];
					StartCoroutine( Singleton<ComManager>.Instance.GooglePlayBillBegin( productData ) );
					
					m_Mode	= 5750;
				}
				// Disables all colliders so no further taps arrive during the purchase flow.
				SetChildColliderEnable(false);
			}
			else {		// クリックされていない場合は自動的なリスト更新チェックを行う
				// With no tap, a button's requestReload flag sends the shop back to 5200 to
				// refetch the list and reload the buttons.
				for( int i=0; i<m_List.Count; i++ ) {
					if( true == m_List[i].m_BtnObj.requestReload ) {
						Debug.LogWarning(">Reload ItemList...");
						mb_ReloadList	= true;
						m_Mode		= 5200;
						break;
					}
				}
			}
			break;
		case 5750:
			// After server verification, success opens the store payment dialog for m_requestID
			// and moves to 5800.
			if( ComManager.IsEnd() ) {				// ベリファイ終了
				if( CommunicationRTD.PROC_CODE.OK == ComManager.m_LastError ) {
					Singleton<StoreManager>.Instance.OpenPaymentDialog( m_requestID , 1 );		// 決済開始
					m_Mode	= 5800;
				}
				else {
					if (null != m_Dialog) {
						m_Dialog.Close ();
						m_Dialog = null;
					}

					string	er_msg	= null;
					// Four known codes format their text with a fixed numeric argument. Any other
					// code shows the generic user error. All of them then wait in 6200.
					switch( ComManager.m_LastError ) {
					case CommunicationRTD.PROC_CODE.INVALID_PURCHASE:
						er_msg	= string.Format( GameText.Get("DLG_ERR_CANCEL"), 8976 );
						break;
					case CommunicationRTD.PROC_CODE.PURCHASE_DIFFERENT:
						er_msg	= string.Format( GameText.Get("DLG_ERR_CANCEL"), 8977 );
						break;
					case CommunicationRTD.PROC_CODE.PURCHASE_OUT_OF_PERIOD:
						er_msg	= string.Format( GameText.Get("DLG_ERR_OUT_OF_PERIOD"), 8978 );
						break;
					case CommunicationRTD.PROC_CODE.PURCHASE_OVER_LIMIT:
						er_msg	= string.Format( GameText.Get("DLG_ERR_OVER_LIMIT"), 8979 );
						break;
					default:
						m_Dialog = Dialog.Open1B( "ER_NG_USER", "BTN_OK" );			// リトライダイアログ
						break;
					}

					if( false == string.IsNullOrEmpty( er_msg ) ) {
						m_Dialog	= Dialog.Open1B_Direct( er_msg, "BTN_TOP" );			// リトライダイアログ
					}
					m_Mode	= 6200;
				}
			}
			break;

		case 5800:
			// On payment success the store is told payment began, and POINT_CHECK runs to consume
			// the item. On failure the server is told to cancel and 6000 waits for that.
			if( false == Singleton<StoreManager>.Instance.isConnecting ) {
				if( true == Singleton<StoreManager>.Instance.paymentSuccess ) {				// 決済成功
					Singleton<StoreManager>.Instance.PaymentBeginEnd();
					m_Mode			= 5400;
					m_AndroidSeq	= ShopQuartz.E_IAB_SEQ.POINT_CHECK;				// 決済後の支払い処理へ
				}
				else {												// 決済失敗
					StartCoroutine( Singleton<ComManager>.Instance.PurchaseCancel() );
					m_Mode	= 6000;
				}
			}
			else if( (null == m_Dialog) || (0 == (int)m_Dialog.dmode) ) {
				m_Dialog = Dialog.OpenConnecting();
			}
			break;
		case 5900:
			// Once the server finishes, stored receipt data is cleared and the amount bought is
			// shown. INVALID_PURCHASE shows the user error instead, and both lead through 6300 to
			// 999.
			if( ComManager.IsEnd() ) {
				if( null != m_Dialog ) {
					m_Dialog.Close();
				}

				// SKUの段階で決済データの削除を行う
				StoreManager.ClearReceiptData();

				if( ComManager.m_LastError != CommunicationRTD.PROC_CODE.INVALID_PURCHASE ) {
					string	consume_msg	= string.Format( GameText.Get("DLG_BOUGHT_STONE"), ClientData.GetQuartzNum( m_requestID ) );
					m_Dialog = Dialog.Open1B_Direct( consume_msg, "BTN_OK" );			// リトライダイアログ
				}
				else {
					m_Dialog = Dialog.Open1B( "ER_NG_USER", "BTN_OK" );			// リトライダイアログ
				}
				m_Mode	= 6300;
			}
			break;

		case 6000:
			// After the cancel request ends, taps are re-enabled and the shop returns to waiting.
			if( ComManager.IsEnd() ) {
				if( null != m_Dialog ) {
					m_Dialog.Close();
					m_Dialog	= null;
				}

				SetChildColliderEnable(true);
				ResetButton();
				m_Mode	= 5700;
			}
			break;
		case 6200:
			if( Dialog.Mode.In == m_Dialog.dmode ) {
				m_Dialog = null;
				ProductData productData	= Singleton<StoreManager>.Instance.saleProductList[ m_requestID ];
				// A limited product refetches the whole list so purchase state is current.
				// Otherwise only the flags are refreshed before returning to 5700.
				if( 0 == productData.always_buy ) {				// 購入制限型の場合
					mb_ReloadList	= true;
					m_Mode		= 5200;
				}
				else {
					UpdatePurchaseFlag();
					SetChildColliderEnable(true);
					m_Mode = 5700;
				}
			}

			break;
		case 6300:		//正常に処理されず、見た目上 Success が表示されたが、実際に処理が終了していなかった場合の処理
			// When the dialog is answered, the state moves to 999, which leaves the shop.
			if( Dialog.Mode.In == m_Dialog.dmode ) {
				m_Mode = 999;
			}
			break;
			
		case 9100:
			// Closes the current dialog. INVALID_PURCHASE and PURCHASE_DIFFERENT get their own
			// retry text, any other non-OK code gets the generic one, and OK (as after a timeout)
			// shows nothing. The state goes straight to 5400, which re-runs the same m_AndroidSeq
			// step.
			if( null != m_Dialog ) {
				m_Dialog.Close();
			}

			switch( ComManager.m_LastError ) {
			case CommunicationRTD.PROC_CODE.INVALID_PURCHASE:
				m_Dialog	= Dialog.Open1B_Direct( string.Format( GameText.Get("DLG_ERR_CANCEL"), "2310" ), "BTN_RECON" );			// リトライダイアログ
				break;
			case CommunicationRTD.PROC_CODE.PURCHASE_DIFFERENT:
				m_Dialog	= Dialog.Open1B_Direct( string.Format( GameText.Get("DLG_ERR_CANCEL"), "2311" ), "BTN_RECON" );			// リトライダイアログ
				break;
			default:
			if ( CommunicationRTD.PROC_CODE.OK != ComManager.m_LastError ) {
					m_Dialog = Dialog.Open1B( "ER_NG_USER", "BTN_RECON" );			// リトライダイアログ
				}
				break;
			}
			m_Mode	= 5400;
			break;
			
		case 9200:
			// After the dialog takes input, a connecting dialog opens and the current billing step
			// is re-issued.
			if( Dialog.Mode.In == m_Dialog.dmode ) {
				m_Dialog = Dialog.OpenConnecting();
				m_Mode	= 5400;
			}
			break;
			
		case 999:
			// Resets the shop, hides it and brings back the continue panel with its open
			// animation. The total paid amount is written to the panel's counter.
			Reset();
			{
				gameObject.SetActive( false );

				Singleton<GameStatus>.Instance.PanelContinue.SetActiveRecursively( true );
				
				// PanelContinueのアニメーションを開始する
				Singleton<GameStatus>.Instance.PanelContinue.animation.clip = Singleton<GameStatus>.Instance.PanelContinue.animation.GetClip( "dialog_questInfo_open" );
				Singleton<GameStatus>.Instance.PanelContinue.animation.Play();	
				
				Singleton<GameStatus>.Instance.m_ViewContinueDialog	= true;		// 即フェードインを防止
				Singleton<GameStatus>.Instance.ContinueFlg	= true;
				
				// 総合課金額表示
				Singleton<GameStatus>.Instance.RainbowNumber.text = ClientData.m_ComPlayerData.total_paid_point.ToString();
			}
			break;
		case 9500:
			// After the ceiling dialog is answered, the click is cleared and taps are re-enabled.
			if( Dialog.Mode.In == m_Dialog.dmode ) {
				m_Dialog = null;
				ResetButton();
				m_Mode = 5700;
				SetChildColliderEnable(true);			// DisableErrorのフラグは不要　Contentと　トップは完全リセットのため表示OFF中にcollider調整→reset必要なし
			}
			break;
		case 9300:
			if( null == m_Dialog ) {
				string	msg;
				msg	= GlobalDefines.PURCHASE_STOP;
				// A server message, when present, replaces the default stop text; closing the
				// dialog leaves the shop.
				if( false == string.IsNullOrEmpty( ComManager.m_ErrorMsg ) ) {
					msg	= ComManager.m_ErrorMsg;
				}
				m_Dialog	= Dialog.Open1B_Direct( msg, "BTN_TOP" );
			}
			else if( 0 == (int)m_Dialog.dmode ) {
				m_Dialog	= null;
				Reset();
				Singleton<GameStatus>.Instance.ContinueBack();
				gameObject.SetActive( false );
			}
			break;
		}
	}

	//---------------------------------------------------------------------------------
	//メニュー配列を作る
	//---------------------------------------------------------------------------------
	private void CreateMenu()
	{
		// Builds one button per sale product. The first slot uses m_OriginalButton and later slots
		// use clones under the same parent, with the grid laid out afterwards.
		if( null == m_List ) {
			m_List	= new List<ShopQuartz.Quartz>( 16 );
		}

		if( null != Singleton<StoreManager>.Instance ) {
			int	un	= Singleton<StoreManager>.Instance.saleProductList.Count;
			BtnShopProduct		bsp	= null;
			for( int i = 0; i < un; ++i ) {
				Transform	target;
				if( 0 == m_List.Count ) {		// 始めだったら原本直参照
					target	= m_OriginalButton;
				}
				else {			// リストがあったら追加
					target	= Instantiate(m_OriginalButton, Vector3.zero, Quaternion.identity) as Transform;
					target.parent	= m_OriginalButton.parent;
					target.localPosition	= Vector3.zero;
					target.localScale		= Vector3.one;
				}
				UIButtonMessage	btn_msg	= target.gameObject.GetComponentInChildren<UIButtonMessage>() as UIButtonMessage;
				// Names are one-based ("001", "002" …) so PushButton's name parses back to the
				// product index.
				btn_msg.name	= string.Format( "{0:000}", i + 1 );
				target.name		= btn_msg.name;

				ProductData	pdata	= Singleton<StoreManager>.Instance.saleProductList[ i ];
				
				bsp	= target.GetComponent<BtnShopProduct>() as BtnShopProduct;
				bsp.Init( pdata );
				
				ShopQuartz.Quartz		quartz	= new ShopQuartz.Quartz();
				quartz.m_Transform		= target;
				quartz.m_BtnObj			= bsp;

				// New entries start as purchasable.
				quartz.m_Purchase		= true;

				m_List.Add( quartz );
			}
		}
		else {
			// ボタンを生成（サンプル用５つ）
			for( int i = 0; i < 5; ++i ) {
				Transform	target;
				if( 0 == m_List.Count ) {		// 始めだったら原本直参照
					target	= m_OriginalButton;
				}
				else {			// リストがあったら追加
					target	= Instantiate(m_OriginalButton, Vector3.zero, Quaternion.identity) as Transform;
					target.parent	= m_OriginalButton.parent;
					target.localPosition	= Vector3.zero;
					target.localScale		= Vector3.one;
				}
				// 各ProductDataの代入と表示
				target.SendMessage("SetName", "ITEM_" + (i + 1));
				int price = 85 * (i + 1);
				target.SendMessage("SetPrice", price.ToString() );
				target.SendMessage("SetDescription", "This is SampleItem.");
				UIButtonMessage	btn_msg	= target.gameObject.GetComponentInChildren<UIButtonMessage>() as UIButtonMessage;
				btn_msg.name	= string.Format( "{0:000}", i );
				target.name		= btn_msg.name;

				ShopQuartz.Quartz		quartz	= new ShopQuartz.Quartz();			
				quartz.m_Transform	= target;
				
				m_List.Add( quartz );
			}
				
		}

		//Gridの配置を変更する
		m_Grid.repositionNow = true;
		
		UpdatePurchaseFlag();
	}
	
	/// <summary>
	/// Calls SetPurchaseFlag(true) on every entry; state 5700 reads m_Purchase before allowing a
	/// buy. An empty or null list does nothing.
	/// </summary>
	public void UpdatePurchaseFlag() {
		int	limit	= -1;
		if( m_BuyerAge == ShopQuartz.E_BUYER_AGE.E_BUYER_AGE_16UNDER ) {			// １５歳以下
			limit	= GlobalDefines.PURCHASE_CEILING_UNDER16;
		}
		else if( m_BuyerAge == ShopQuartz.E_BUYER_AGE.E_BUYER_AGE_FROM_16_DURING_19 ) {		// １６～１９歳
			limit	= GlobalDefines.PURCHASE_CEILING_FROM_16_DURING_19;
		}
		
		if( null != m_List &&  0 < m_List.Count ) {
			for( int i = 0; i < m_List.Count; ++i ) {
				//----------------------------------
				//制限対象者かどうかで購入不可判定
				//----------------------------------
				m_List[i].SetPurchaseFlag( true );
			}
		}
	}

	//---------------------------------------------------------------------------------
	//ボタンコールバック処理
	//---------------------------------------------------------------------------------
	public void PushButton(GameObject go){
		// Records the tapped object and its parent for state 5700. The object's name must parse as
		// an integer.
		isClick = true;												//ボタンが押された。
		
		lastHitObjName			= go.name;							//はじめに反応したオブジェクト名
		lastHitParentObjName	= go.transform.parent.name;			//はじめに反応した親オブジェクト名
		lastHitGO				= go;								//はじめに反応したオブジェクト
		lastHitParentGO			= go.transform.parent.gameObject;	//反応した親のオブジェクト
	}
	
	//---------------------------------------------------------------------------------
	//戻るボタンコールバック処理
	//---------------------------------------------------------------------------------
	public void PushBackButton(){
		isClickBack = true;											//戻るが押された	
	}
	
	//---------------------------------------------------------------------------------
	//子オブジェクトのCollider有効化（メニューシーケンス遷移のため）
	//---------------------------------------------------------------------------------
	public void SetChildColliderEnable(bool sw)
	{
		// GetComponentsInChildren includes this object's own BoxCollider, so the window collider
		// is toggled along with the buttons.
		BoxCollider[]		bcs	= GetComponentsInChildren<BoxCollider>() as BoxCollider[];
		if( null != bcs && 0 < bcs.Length ) {
			for( int i = 0; i < bcs.Length; ++i ) {
				bcs[i].enabled	= sw;
			}
		}
	}

	//---------------------------------------------------------------------------------
	//ボタンのセット
	//---------------------------------------------------------------------------------
	public void ResetButton(){
		// Clears only the tap state; isClickBack is left as it is.
		lastHitObjName			= null;
		lastHitParentObjName	= null;
		lastHitGO				= null;
		lastHitParentGO			= null;
		isClick					= false;
	}
	
	//---------------------------------------------------------------------------------
	//表示：非表示切り替え
	//---------------------------------------------------------------------------------
	public void SetShow( bool isShow ) {
		//パネルの管理がされていた場合にのみ操作する
		if( null != m_MainPanel ) {
			// Does nothing when no panel is assigned.
			m_MainPanel.enabled	= isShow;
		}
	}
	
	/// <summary>
	/// Polls about every 0.016 s until product data arrives, opening a connecting dialog on the
	/// first pass. The dialog is then closed and the loop waits until its dmode reaches 0.
	/// </summary>
	private IEnumerator WaitProductList() {
		Dialog	dialog = null;
		while( false == Singleton<StoreManager>.Instance.mb_GetProductData ) {
			if( null == dialog ) {
				dialog	= Dialog.OpenConnecting();
			}

			yield return new WaitForSeconds( 0.016f );
		}

		if( null != dialog ) {
			dialog.Close();
		}
		while (null != dialog && (int)dialog.dmode != 0)
			yield return new WaitForSeconds (0.016f);
		dialog = null;
	}
	
	/// <summary>
	/// Returns true without checking the device.
	/// </summary>
	public static bool IsParchaceEnableDevice() {
		bool	b	= true;
		
		return b;
	}
	
	//---------------------------------------------------------------------------------
	//再取得リクエストがあるとき
	//---------------------------------------------------------------------------------
	private void ReloadMenu()
	{
		// Matches the button count to the product count. It pads with null slots, or removes
		// entries from the end, destroying any that are not the original. For example, 5 buttons
		// and 3 products removes indices 4 and 3, while 3 buttons and 5 products adds clones "004"
		// and "005".
		if( null == m_List ) {
			m_List	= new List<ShopQuartz.Quartz>( 16 );
		}
		
		if( null != Singleton<StoreManager>.Instance ) {
			int	s_size	= Singleton<StoreManager>.Instance.saleProductList.Count;
			if( s_size > m_List.Count ) {
				for( int i = m_List.Count; i < s_size; ++i ) {
					m_List.Add( null );
				}
			}
			else {
				for( int i = m_List.Count - 1; i >= s_size; --i ) {
					if( m_OriginalButton != m_List[i].m_Transform ) {		// Prefab指定のボタンでないなら
						Destroy( m_List[i].m_Transform.gameObject );		// 削除
					}
					m_List.RemoveAt( i );
				}
			}

			for( int i = 0; i < m_List.Count; ++i ) {
				ProductData	pdata	= Singleton<StoreManager>.Instance.saleProductList[ i ];

				// Null slots from the padding above get a fresh clone. Every entry, old or new, is
				// then re-initialised with the current product data.
				if( null == m_List[i] ) {
					Transform	target	= Instantiate(m_OriginalButton, Vector3.zero, Quaternion.identity) as Transform;
					target.parent			= m_OriginalButton.parent;
					target.localPosition	= Vector3.zero;
					target.localScale		= Vector3.one;
					UIButtonMessage	btn_msg	= target.gameObject.GetComponentInChildren<UIButtonMessage>() as UIButtonMessage;
					btn_msg.name			= string.Format( "{0:000}", i + 1 );
					target.name				= btn_msg.name;
					m_List[i]	= new ShopQuartz.Quartz();
					m_List[i].m_Transform	= target;
					m_List[i].m_BtnObj		= target.GetComponent<BtnShopProduct>() as BtnShopProduct;
					m_List[i].m_Purchase	= true;
				}
				m_List[i].m_BtnObj.Init( pdata );
			}
			
			//Gridの配置を変更する
			m_Grid.repositionNow = true;
			
			UpdatePurchaseFlag();
		}
	}
}
