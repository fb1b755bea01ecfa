/*
 * Runs the gacha screen as a frame-by-frame state machine in Update, keyed on m_Mode. The steps
 * are: fetch the banner list, start banner texture downloads, compare local master-data hashes,
 * and download each stale master one at a time. It then builds the purchase buttons, opens the
 * menu and accepts input. Button handlers record the chosen pull in m_GachaType, m_RequestBoxSpace
 * and MMGachaCommon.m_BuyGachaItemMaster, and the mode-100 loop turns that into a storage check
 * and a switch to the common gacha menu. Banner textures are held in m_BannerTexData and destroyed
 * here when replaced or reset. While the RARE_GACHA tutorial step is active, banners and most
 * buttons are suppressed.
 */
using UnityEngine;
using System.Collections.Generic;      // For List<T>.
using System;

public class MMGachaMenu : UIMenuCtrl
{
	//=====================================================================
	//	Constant variables.
	//=====================================================================
	private struct GachaItemParam
	{
		/// <summary>
		/// item_type and count_type are the two keys given to ClientData.GetGachaItemMasterRecord.
		/// In the button table, item_type 1 pairs with the normal handler, 2 with rare and 3 with
		/// collabo, and count_type 0, 1 and 2 pair with the single, 10 and 10_1 handlers.
		/// </summary>
		public int			item_type;
		public int			count_type;
		/// <summary>
		/// Handed to the button at setup, and later compared with GetMessageFunction() to find that
		/// row's existing button when SetupGachaButton runs again.
		/// </summary>
		public string		function_name;
		public Color		color_caption;
		public Color		color_info;

		public GachaItemParam( int type, int countType, Color colorCaption, Color colorInfo, string funcName )
		{
			item_type		= type;
			count_type		= countType;
			function_name	= funcName;
			color_caption	= colorCaption;
			color_info		= colorInfo;
		}
	};
	
	//=====================================================================
	//	Class variables.
	//=====================================================================
	public class BannerTexData
	{
		/// <summary>
		/// One displayable banner; banner_texture stays null until GachaDownloaded fills it, and
		/// this class destroys it on replacement or in InitBannerTexList.
		/// </summary>
		public MasterDataRTD.GachaBanner	banner_data;
		public Texture2D					banner_texture;
	};
	/// <summary>
	/// MAX doubles as the "no pull selected" value that mode 100 checks.
	/// </summary>
	public enum E_GACHA_TYPE
	{
		NORMAL = 0,
		RARE,
		COLLABO,

		MAX,
	};
	
	//=====================================================================
	//	Serialize variables.
	//=====================================================================
	[SerializeField]	UIFlickPanelGachaBanner		m_GachaBannerPanel;
	/// <summary>
	/// Built and priority-sorted by CreateBannerTexList; an entry's list index is the page index
	/// passed to AddShowTexture.
	/// </summary>
	List<BannerTexData>							m_BannerTexData;

	[SerializeField]	GameObject					m_ButtonOriginal;
	[SerializeField]	UIDraggablePanel			m_DraggablePanel;
	[SerializeField]	UIGrid						m_Grid;
	[SerializeField]	Transform					m_ResizeScrollBar;
	[SerializeField]	UIPanel						m_ResizeUIPanel;
	[SerializeField]	BoxCollider					m_ResizeCollision;
						/// <summary>
						/// Set by SetupGachaButton to the rare single-pull button (item 2, count 0)
						/// and used in mode 7 as the tutorial arrow target.
						/// </summary>
						Transform					m_TutorialArrow;
						int							m_TouchStep = 0;

	//=====================================================================
	//	Local class variables.
	//=====================================================================
	readonly MasterDataRTD.MASTERDB[] GACHA_MASTERS =
	{
		MasterDataRTD.MASTERDB.GACHA_ITEM_MASTER,
		MasterDataRTD.MASTERDB.UNIT_MASTER,
		MasterDataRTD.MASTERDB.MAIN_ASSET_BUNDLE_MASTER,
	};
	/// <summary>
	/// Written by the click handlers and consumed by mode 100 on a later frame.
	/// </summary>
	E_GACHA_TYPE				m_GachaType = E_GACHA_TYPE.MAX;
	/// <summary>
	/// Capacity 7 matches the seven rows of the table in SetupGachaButton.
	/// </summary>
	List<UIGachaButton>			m_ButtonBuffer = new List<UIGachaButton>( 7 );
	/// <summary>
	/// Flags from ComManager.m_MasterHash, read by index against GACHA_MASTERS; a true entry means
	/// that master is downloaded in modes 5 and 6.
	/// </summary>
	bool[]						m_HashResult = null;
	/// <summary>
	/// Mode 5 starts its scan here; mode 6 uses it as the index of the master just fetched.
	/// </summary>
	int							m_HashIndex = 0;
	/// <summary>
	/// Storage slots the pending pull needs (1, 10 or 11); any value above 1 selects the RARE_10
	/// production.
	/// </summary>
	int							m_RequestBoxSpace = 1;
	/// <summary>
	/// Screen position recorded when a touch begins, compared when it ends.
	/// </summary>
	Vector3						m_TouchPos = Vector3.zero;
	
	//=====================================================================
	//	Function.
	//=====================================================================
	protected override void Start()
	{
		base.Start();

		m_MyMode			= UIMainMenu.MENU_MODE.GACHA_MENU;
		m_BackMode			= UIMainMenu.MENU_MODE.GACHA_MENU;

		m_TitleKey			= "MT_GACHA_MENU";
		m_UnderMessageKey	= "MS_GACHA_MENU";
		m_HelpKey			= "MH_GACHA_MENU";

		// The tall-display layout is applied once, at start.
		if ( true == SystemUtility.is_iPhone5_Display() )
		{
			SetupIPhoneAspect();
		}
	}
	
	public override void Reset()
	{
		base.Reset();

		// Resets the banner panel, then destroys any held banner textures and empties the list.
		m_GachaBannerPanel.Init();
		m_GachaBannerPanel.InitShowTexture();
		InitBannerTexList();
	}

	protected  void Update () 
	{
		// When BaseUpdate returns false the state machine does not run this frame.
		if ( false == BaseUpdate() )
			return;

		switch( m_Mode )
		{
			// Bannerの取得.
			case 0 :
				{
					// バナー情報の初期化.
					ClientData.m_GachaBanner	= null;

					// The banner list was cleared just before, so after the request completes mode
					// 2 reads only what this coroutine stored.
					StartCoroutine( ComManager.Instance.GetGachaBanner() );
					++m_Mode;
				}
				break;
				
			// API待ち.
			case 1 :
				{
					// Waits until the banner request finishes.
					if ( true == ComManager.IsEnd() )
					{
						++m_Mode;
					}
				}
				break;
				
				
			// バナー用のテクスチャ取得.
			case 2 :
				{
					// メニューを閉じている場合は通らない.
					if ( 0 != UIMenuCtrl.m_CloseMenuCount )
						break;
					// ビギナー生成画面は通らない.
					if( MainMenu.curTutoFlow_New == GlobalDefines.E_TUTO_NEW_500.RARE_GACHA )
					{
						// In the tutorial no banners are built or downloaded; a single default
						// page is shown instead.
						m_GachaBannerPanel.PageIN( 0, 1 );
					}
					else
					{
						CreateBannerTexList();
						m_GachaBannerPanel.SetDefaultTexture();
						if ( 0 < m_BannerTexData.Count )
						{
							// The pager gets one page per open banner; textures arrive later
							// through GachaDownloaded as each download finishes.
							m_GachaBannerPanel.PageIN( 0, m_BannerTexData.Count );
							// バナー画像の取得.
							MasterDataRTD.GachaBanner[]		target_list		= new MasterDataRTD.GachaBanner[ m_BannerTexData.Count ];
							for ( int i = 0; i < m_BannerTexData.Count; ++i )
							{
								target_list[ i ]		= m_BannerTexData[ i ].banner_data;
							}
							GachaBannerManager.Instance.RequestLoadBanner( target_list,
																			ResidentManager.Instance.GetApiTimeOutTime(),
																			GachaDownloaded );
						}
						else
						{
							m_GachaBannerPanel.PageIN( 0, 1 );
						}
					}
					
					// Every branch of mode 2 continues to the hash check in mode 3.
					m_Mode = 3;
				}
				break;

			// マスタデータハッシュ取得.
			case 3 :
				{
					if ( false == openRequest )
					{
						// Sends the locally saved hashes of the three masters so the server can
						// flag which are out of date.
						string[]	gacha_master_hash		= SaveDataManager.GetMasterHash( GACHA_MASTERS );
						ComManager.CheckMasterHash( GACHA_MASTERS, gacha_master_hash );
						// Cleared so that mode 4 takes the new result.
						m_HashResult	= null;
						m_HashIndex		= 0;
						m_Mode++;
					}
				}
				break;

			// マスタハッシュ解析.
			case 4 :
				{
					if ( false == openRequest )
					{
						if ( true == ComManager.IsEnd() )
						{
							int		count		= 0;
							// count is computed only when the result is taken here. For example,
							// flags {false, true, true} give a count of 2 and lead on to mode 5,
							// while all-false or null flags jump straight to button setup in mode
							// 7.
							if ( null == m_HashResult )
							{
								m_HashIndex		= 0;
								m_HashResult	= ComManager.m_MasterHash;
								int len = (( null == m_HashResult )? 0 : m_HashResult.Length);
								for( int i = 0; i < len ; i++ )
								{
									if( m_HashResult[i] )
										count++;
								}
							}

							if ( 0 < count
							&&	 null != m_HashResult )
							{
								++m_Mode;
							}
							else
							{
								m_Mode = 7;
							}
						}
					}
				}
				break;

			// マスタデータダウンロードリクエスト.
			case 5 :
				{
					if ( false == openRequest )
					{
						// リクエストしたマスタデータがない場合は終了.
						bool		to_end		= true;
						// Finds the next flagged master from m_HashIndex. With flags {true, false,
						// true}, the first pass requests index 0. Mode 6 stores it and sets the
						// index to 1, the next pass skips 1 and requests 2, and the pass after
						// that finds nothing and ends.
						for ( int i = m_HashIndex; i < m_HashResult.Length; ++i )
						{
							if ( true == m_HashResult[ i ] )
							{
								ComManager.GetMasterDB( GACHA_MASTERS[ i ], "0" );
								m_HashIndex		= i;
								to_end			= false;
								break;
							}
										
						}
									
						// Once no flagged master remains, icons are readied and save data is
						// written before the buttons are set up.
						if ( true == to_end )
						{
							//スロット情報を読み込む
							ClientData.ReadyIcons();
							SaveDataManager.Save();
							m_Mode = 7;
						}
						else
						{
							++m_Mode;
						}
					}
				}
				break;

			// マスタデータ格納.
			case 6 :
				{
					if ( false == openRequest )
					{
						if ( true == ComManager.IsEnd() )
						{
							// Stores the downloaded bytes under the master at m_HashIndex, then
							// advances the index so mode 5 resumes after it.
							bool	Success = ClientData.SaveMasterData( GACHA_MASTERS[ m_HashIndex ], ComManager.m_Result, ComManager.m_ResultBytes, true );
							// A refreshed asset bundle master requires the asset bundle info to be
							// rebuilt from the new data.
							if ( GACHA_MASTERS[ m_HashIndex ] == MasterDataRTD.MASTERDB.MAIN_ASSET_BUNDLE_MASTER )
							{
								// AssetBundle情報整理
								AssetBundleDefine.SetupAssetBundleInfoByMDB();
							}
							++m_HashIndex;
							m_Mode		= 5;
						}
					}
				}
				break;

			// ガチャボタンのセットアップ.
			case 7 :
				{
					// Buttons are built after any master download, so the records they read are
					// current.
					SetupGachaButton();
					if( MainMenu.curTutoFlow_New == GlobalDefines.E_TUTO_NEW_500.RARE_GACHA )
					{
						// The arrow attaches to the rare single-pull button that SetupGachaButton
						// recorded.
						MainMenu.Instance.m_TutoArrowObj.SetUp( TutoArrowMenu.E_TYPE.TUTO_GACHA_BTN_RARE, m_TutorialArrow );	
					}
					++m_Mode;
				}
				break;

			// メニューを開く.
			case 8 :
				{
					// The grid is laid out before the open animation starts.
					m_Grid.Reposition();
					Open();
					++m_Mode;
				}
				break;
        
			// 開く待ち.
			case 9 :
				{
					if ( false == openRequest )
					{
						// Banner input is enabled only after opening finishes, and m_GachaType is
						// reset to MAX so that any selection made during opening is discarded.
						m_GachaBannerPanel.FunctionActive();
						menuActive	= true;
						m_Mode		= 100;
						m_GachaType	= E_GACHA_TYPE.MAX;
					}
				}
				break;
        
			// 操作受付.
			case 100 :
				{
					if ( true == closeRequest )
					{
						m_GachaBannerPanel.PageOUT();
						CloseMenu();		// メニューを閉じる.
					}
					else
					{
						// A tap forwarded to a button by CheckClickButton ends this frame's
						// handling; the handler's selection is processed on a later frame.
						if ( true == CheckClickButton() )
						{
							// クリックされてたらもう処理しない.
						}
						else
						{
							// ログインボーナスに遷移.
							if ( false == MainMenu.Instance.UpdateLoginReset( UIMainMenu.MENU_MODE.GACHA_MENU ) )
							{
								// ガチャをしたらメニュー遷移後にガチャボタンの変更.
								if ( ( E_GACHA_TYPE.MAX != m_GachaType ) && ( false == MainMenu.IsMenuChange() ) )
								{
									// Reached when a selection exists but MainMenu.IsMenuChange()
									// is false: the selection is discarded and the break leaves
									// case 100 for this frame.
									m_GachaType	= E_GACHA_TYPE.MAX;
									break;
								}

								// Each branch checks storage first and either opens the unit-over
								// menu or fills the MMGachaCommon settings and switches menus;
								// either way m_Mode moves to 101, where only a close request is
								// handled.
								switch ( m_GachaType )
								{
									// 通常ガチャ.
									case E_GACHA_TYPE.NORMAL :
										//	保存限界確認
										if ( MMUnitOver.CheckUnitLimit( 1 ) )
										{
											// A normal pull always checks room for one unit.
											parentUI.SendMessage( "UnitOverMenu" );
										}
										else
										{
											MMGachaCommon.m_GachaProduction	= MMGachaCommon.E_GACHA_PRODUCTION.NORMAL_BRANCH;
											MMGachaCommon.m_CollaboFlag		= false;
											MainMenu.Instance.ChangeMenu( UIMainMenu.MENU_MODE.GACHA_COMMON, false );
										}
										++m_Mode;
										break;

									// レアガチャ.
									case E_GACHA_TYPE.RARE :
										//	保存限界確認
										if ( MMUnitOver.CheckUnitLimit( m_RequestBoxSpace ) )
										{
											parentUI.SendMessage( "UnitOverMenu" );
										}
										else
										{
											if( MainMenu.curTutoFlow_New == GlobalDefines.E_TUTO_NEW_500.RARE_GACHA )
											{
												// The tutorial record is chosen by which main unit
												// the player already owns, checked in the order
												// sword, lance, arrow, rod, with the first owned one
												// winning. For example, owning only the lance unit
												// gives record (11, 0); owning none gives (10, 0)
												// with the tutorial flag off.
												uint id_sowrd	= (uint)GlobalDefines.GetMainUnitID( GlobalDefines.E_MAIN_UNIT_ID.SOWRD );
												uint id_arrow	= (uint)GlobalDefines.GetMainUnitID( GlobalDefines.E_MAIN_UNIT_ID.ARROW );
												uint id_lance	= (uint)GlobalDefines.GetMainUnitID( GlobalDefines.E_MAIN_UNIT_ID.LANCE );
												uint id_rod		= (uint)GlobalDefines.GetMainUnitID( GlobalDefines.E_MAIN_UNIT_ID.ROD );

												CommunicationRTD.UnitCollection unitSowrd	= ClientData.m_PlayerLogin.GetCollectData( id_sowrd );
												CommunicationRTD.UnitCollection unitLance	= ClientData.m_PlayerLogin.GetCollectData( id_lance );
												CommunicationRTD.UnitCollection unitArrow	= ClientData.m_PlayerLogin.GetCollectData( id_arrow );
												CommunicationRTD.UnitCollection unitRod		= ClientData.m_PlayerLogin.GetCollectData( id_rod );
												if( unitSowrd != null )
												{	//	剣士排出チュトリアル.
													MMGachaCommon.m_BuyGachaItemMaster	= ClientData.GetGachaItemMasterRecord( 10, 0 );
													MMGachaCommon.m_TutorialGachaFlag	= true;
												}
												else if( unitLance != null )
												{	//	槍使い排出チュトリアル.
													MMGachaCommon.m_BuyGachaItemMaster	= ClientData.GetGachaItemMasterRecord( 11, 0 );
													MMGachaCommon.m_TutorialGachaFlag	= true;
												}
												else if( unitArrow != null )
												{	//	弓兵排出チュトリアル.
													MMGachaCommon.m_BuyGachaItemMaster	= ClientData.GetGachaItemMasterRecord( 12, 0 );
													MMGachaCommon.m_TutorialGachaFlag	= true;
												}
												else if( unitRod != null )
												{	//	魔法使い排出チュトリアル.
													MMGachaCommon.m_BuyGachaItemMaster	= ClientData.GetGachaItemMasterRecord( 13, 0 );
													MMGachaCommon.m_TutorialGachaFlag	= true;
												}
												else
												{	//	それ以外終了.
													MMGachaCommon.m_BuyGachaItemMaster	= ClientData.GetGachaItemMasterRecord( 10, 0 );
													MMGachaCommon.m_TutorialGachaFlag	= false;
												}
											}
											else
											{	//	チュトリアルフラグOFF.
												MMGachaCommon.m_TutorialGachaFlag	= false;
											}

											MMGachaCommon.m_GachaProduction	= MMGachaCommon.E_GACHA_PRODUCTION.RARE;
											// Values 10 and 11 both select the RARE_10 production.
											if ( 1 < m_RequestBoxSpace )
											{
												MMGachaCommon.m_GachaProduction		= MMGachaCommon.E_GACHA_PRODUCTION.RARE_10;
											}
											MMGachaCommon.m_CollaboFlag		= false;
											MainMenu.Instance.ChangeMenu( UIMainMenu.MENU_MODE.GACHA_COMMON, false );
										}
										++m_Mode;
										break;

									// コラボガチャ
									case E_GACHA_TYPE.COLLABO :
										//	保存限界確認
										if ( MMUnitOver.CheckUnitLimit( m_RequestBoxSpace ) )
										{
											parentUI.SendMessage( "UnitOverMenu" );
										}
										else
										{
											MMGachaCommon.m_GachaProduction	= MMGachaCommon.E_GACHA_PRODUCTION.RARE;
											if ( 1 < m_RequestBoxSpace )
											{
												MMGachaCommon.m_GachaProduction		= MMGachaCommon.E_GACHA_PRODUCTION.RARE_10;
											}
											// Collabo pulls reuse the rare productions and differ
											// only by this flag.
											MMGachaCommon.m_CollaboFlag		= true;
											MainMenu.Instance.ChangeMenu( UIMainMenu.MENU_MODE.GACHA_COMMON, false );
										}
										++m_Mode;
										break;
								}
							}

							if ( true == isClick )
							{
								// Outside the tutorial, and only while the banner panel accepts
								// input, a click on one of the three banner images opens the
								// update-info menu. In the tutorial any click just resets the
								// buttons.
								if( ( MainMenu.curTutoFlow_New != GlobalDefines.E_TUTO_NEW_500.RARE_GACHA ) &&
									m_GachaBannerPanel.enableInput )
								{
									if( lastHitObjName == "Img_Banner_Center" ||
										lastHitObjName == "Img_Banner_Left" ||
										lastHitObjName == "Img_Banner_Right" )
									{
										// If a pull was already handled this frame, m_Mode is no
										// longer 100 and the banner click is ignored.
										if ( m_Mode == 100 )
										{
											ClickGachaBanner();
											ResetButton();
											++m_Mode;
										}
									}
								}
								else
								{
									ResetButton();
								}
							}
						}
					}
				}
				break;

			// メニューを閉じている中.
			case 101 :
				{
					// After a pull or banner click, mode 101 only waits for the close request.
					if ( true == closeRequest )
					{
						m_GachaBannerPanel.PageOUT();
						CloseMenu();		// メニューを閉じる.
					}
				}
				break;
			
			// メニューを閉じている中.
			case 200 :
				{
				}
				break;
		}
	}

	void CloseMenu()
	{
		// Pending banner downloads are stopped before the menu closes.
		GachaBannerManager.Instance.StopDownload();
		
		Close( true );
	}

	//-------------------------------------------------------------------------
	/**
	 * @brief		ノーマルガチャをボタンを押した.
	 */
	//-------------------------------------------------------------------------
	public		void		ClickNormalGacha()
	{
		// During the tutorial, normal-pull clicks are ignored.
		if( MainMenu.curTutoFlow_New == GlobalDefines.E_TUTO_NEW_500.RARE_GACHA )
		{
			return;
		}
		m_GachaType = E_GACHA_TYPE.NORMAL;
		// 見栄えが良いボタン選択用の条件.
		int itemType = 1;
		int	countType = 0;	// ノーマルは定義が存在しない為、0で固定.
		// The normal pull always uses record (1, 0).
		MMGachaCommon.m_BuyGachaItemMaster	= ClientData.GetGachaItemMasterRecord( itemType, countType );
	}

	public		void		ClickRareGacha( GameObject clickObject )
	{
		// This handler has no tutorial guard, so it is the only pull still selectable during the
		// RARE_GACHA step.
		m_GachaType		= E_GACHA_TYPE.RARE;
		m_RequestBoxSpace		= 1;
		// A null clickObject or a missing UIGachaButton leaves the purchase record null.
		UIGachaButton gachaButton = ( null == clickObject ) ? null : clickObject.GetComponent<UIGachaButton>();
		MMGachaCommon.m_BuyGachaItemMaster	= ( null == gachaButton ) ? null : gachaButton.GetMaster();
	}

	public		void		ClickRareGacha10( GameObject clickObject )
	{
		if( MainMenu.curTutoFlow_New == GlobalDefines.E_TUTO_NEW_500.RARE_GACHA )
		{
			return;
		}
		m_GachaType		= E_GACHA_TYPE.RARE;
		m_RequestBoxSpace		= 10;
		UIGachaButton gachaButton = ( null == clickObject ) ? null : clickObject.GetComponent<UIGachaButton>();
		MMGachaCommon.m_BuyGachaItemMaster	= ( null == gachaButton ) ? null : gachaButton.GetMaster();
	}

	public		void		ClickRareGacha10_1( GameObject clickObject )
	{
		if( MainMenu.curTutoFlow_New == GlobalDefines.E_TUTO_NEW_500.RARE_GACHA )
		{
			return;
		}
		m_GachaType		= E_GACHA_TYPE.RARE;
		// The 10_1 variants reserve 11 storage slots.
		m_RequestBoxSpace		= 11;
		UIGachaButton gachaButton = ( null == clickObject ) ? null : clickObject.GetComponent<UIGachaButton>();
		MMGachaCommon.m_BuyGachaItemMaster	= ( null == gachaButton ) ? null : gachaButton.GetMaster();
	}

	public		void		ClickCollaboGacha( GameObject clickObject )
	{
		if( MainMenu.curTutoFlow_New == GlobalDefines.E_TUTO_NEW_500.RARE_GACHA )
		{
			return;
		}
		m_GachaType		= E_GACHA_TYPE.COLLABO;
		m_RequestBoxSpace		= 1;
		UIGachaButton gachaButton = ( null == clickObject ) ? null : clickObject.GetComponent<UIGachaButton>();
		MMGachaCommon.m_BuyGachaItemMaster	= ( null == gachaButton ) ? null : gachaButton.GetMaster();
	}

	public		void		ClickCollaboGacha10( GameObject clickObject )
	{
		if( MainMenu.curTutoFlow_New == GlobalDefines.E_TUTO_NEW_500.RARE_GACHA )
		{
			return;
		}
		m_GachaType		= E_GACHA_TYPE.COLLABO;
		m_RequestBoxSpace		= 10;
		UIGachaButton gachaButton = ( null == clickObject ) ? null : clickObject.GetComponent<UIGachaButton>();
		MMGachaCommon.m_BuyGachaItemMaster	= ( null == gachaButton ) ? null : gachaButton.GetMaster();
	}

	public		void		ClickCollaboGacha10_1( GameObject clickObject )
	{
		if( MainMenu.curTutoFlow_New == GlobalDefines.E_TUTO_NEW_500.RARE_GACHA )
		{
			return;
		}
		m_GachaType		= E_GACHA_TYPE.COLLABO;
		m_RequestBoxSpace		= 11;
		UIGachaButton gachaButton = ( null == clickObject ) ? null : clickObject.GetComponent<UIGachaButton>();
		MMGachaCommon.m_BuyGachaItemMaster	= ( null == gachaButton ) ? null : gachaButton.GetMaster();
	}

	//-------------------------------------------------------------------------
	/**
	 * @brief		コラボページを押した.
	 */
	//-------------------------------------------------------------------------
	public		void		ClickGachaBanner()
	{
		// During the tutorial, banner clicks do nothing.
		if( MainMenu.curTutoFlow_New == GlobalDefines.E_TUTO_NEW_500.RARE_GACHA ) return;                          
		MainMenu.Instance.ChangeMenu( UIMainMenu.MENU_MODE.ETC_UPDATE_INFO, false );
	}

	/// <summary>
	/// ガチャ番組のバナー用のテクスチャが終了.
	/// </summary>
	void		GachaDownloaded( int id, Texture2D loadedTex )
	{
		// A null texture is ignored. Otherwise the first banner whose gacha_id matches takes the
		// texture, and any texture it already held is destroyed first.
		if ( null != loadedTex )
		{
			for ( int i = 0; i < m_BannerTexData.Count; ++i )
			{
				BannerTexData		data		= m_BannerTexData[ i ];
				if ( id != data.banner_data.gacha_id )
					continue;
				if ( null != data.banner_texture )
				{
					Texture		tmp		= data.banner_texture;
					data.banner_texture		= null;
					GameObject.Destroy( tmp );
					tmp						= null;
				}
				data.banner_texture		= loadedTex;
				m_GachaBannerPanel.AddShowTexture( i, loadedTex );
				break;
			}
		}
	}
	
	/// <summary>
	/// 表示する番組のリストを作成する.
	/// </summary>
	void		CreateBannerTexList()
	{
		// Destroys textures from the previous build before the list is rebuilt.
		InitBannerTexList();
		
		if ( null == m_BannerTexData )
		{
			m_BannerTexData		= new List<BannerTexData>( ClientData.m_GachaBanner.Length );
		}
		else
		{
			m_BannerTexData.Clear();
		}
		
		for ( int i = 0; i < ClientData.m_GachaBanner.Length; ++i )
		{
			// Banners with no item master record, or whose gacha is not open, are left out.
			MasterDataRTD.GachaItemMaster		item_data		= ClientData.GetGachaItemMasterRecordByID( ClientData.m_GachaBanner[ i ].gacha_id );
			if ( null == item_data )
				continue;
			if ( false == ClientData.CheckGachaOpen( item_data ) )
				continue;
			
			BannerTexData		data		= new BannerTexData();
			data.banner_data		= ClientData.m_GachaBanner[ i ];
			data.banner_texture		= null;
			m_BannerTexData.Add( data );
		}
		
		// Sorted before RequestLoadBanner sees the list, so page indices follow priority order.
		m_BannerTexData.Sort( SortByPriority );
	}
	
	/// <summary>
	/// バナー用テクスチャ情報を初期化する.
	/// </summary>
	void		InitBannerTexList()
	{
		// A null list means no banners were ever built, so there is nothing to release.
		if ( null == m_BannerTexData )
			return;
			
		for ( int i = 0; i < m_BannerTexData.Count; ++i )
		{
			BannerTexData		data		= m_BannerTexData[ i ];
			data.banner_data.Init();
			if ( null != data.banner_texture )
			{
				Texture		tmp		= data.banner_texture;
				data.banner_texture		= null;
				GameObject.Destroy( tmp );
				tmp						= null;
			}
		}
		
		m_BannerTexData.Clear();
	}
	
	/// <summary>
	/// 番組の表示順リストを優先度順で並び変え.
	/// </summary>
	static int		SortByPriority( BannerTexData a, BannerTexData b )
	{
		// Sorts by descending priority: returning 1 when a is lower places a after b, so
		// priorities 3 and 5 end up ordered 5, 3.
		if ( a.banner_data.priority < b.banner_data.priority )
		{
			return 1;
		}
		else if ( a.banner_data.priority > b.banner_data.priority )
		{
			return -1;
		}
		
		return 0;
	}

	bool		SetCollaboGachaInfo()
	{
		//	仮.
		return true;
	}

	void		SetupGachaButton()
	{
		// Color components are 0..255 values scaled to Unity's 0..1 range.
		Color	orangeCaption = new Color( 255/255f, 89/255f, 183/255f, 1 );
		Color	greenInfo = new Color( 41/255f, 230/255f, 190/255f, 1 );
		Color	whiteCaption = Color.white;

		// The row index i becomes each button's grid sort number and name suffix, so the order of
		// this table is the display order.
		GachaItemParam[]	itemParamTable =
		{
			new GachaItemParam( 1,	0,	whiteCaption,	greenInfo,		"ClickNormalGacha" ),
			new GachaItemParam( 3,	0,	whiteCaption,	whiteCaption,	"ClickCollaboGacha" ),
			new GachaItemParam( 3,	1,	whiteCaption,	whiteCaption,	"ClickCollaboGacha10" ),
			new GachaItemParam( 3,	2,	whiteCaption,	whiteCaption,	"ClickCollaboGacha10_1" ),
			new GachaItemParam( 2,	0,	orangeCaption,	greenInfo,		"ClickRareGacha" ),
			new GachaItemParam( 2,	1,	orangeCaption,	greenInfo,		"ClickRareGacha10" ),
			new GachaItemParam( 2,	2,	orangeCaption,	greenInfo,		"ClickRareGacha10_1" ),
		};

		MasterDataRTD.GachaItemMaster	itemData		= null;
		Transform		anchor		= m_ButtonOriginal.transform.parent;
		bool			requestUpdateView = false;
		
		// For each row, a missing master record removes the button carrying that row's function
		// name, and a present record either updates that button or creates a new one.
		for( int i = 0, e = itemParamTable.GetLength(0) ; i < e ; ++i )
		{
			itemData		= ClientData.GetGachaItemMasterRecord( itemParamTable[i].item_type, itemParamTable[i].count_type );
			if( null == itemData )
			{
				foreach( var pair in m_ButtonBuffer )
				{
					if( null == pair ) continue;

					string		function	= pair.GetMessageFunction();
					if ( false == function.Equals( itemParamTable[i].function_name ) )
						continue;

					// The loop breaks straight after Remove, so enumeration never continues over
					// the changed list.
					m_ButtonBuffer.Remove( pair );
					GameObject.Destroy( pair.gameObject );
					requestUpdateView	= true;
					break;
				}
			}
			else
			{
				bool			isExist		= false;
				foreach( var pair in m_ButtonBuffer )
				{
					if( null == pair ) continue;

					string		function	= pair.GetMessageFunction();
					if ( false == function.Equals( itemParamTable[i].function_name ) )
						continue;

					isExist		= true;
					pair.UpdateMaster( itemData );
					break;
				}

				if ( true == isExist )
					continue;
				// During the tutorial, collabo buttons are never created.
				if ( MainMenu.curTutoFlow_New == GlobalDefines.E_TUTO_NEW_500.RARE_GACHA
				&&	 itemParamTable[i].item_type == 3 )
					continue;

				// Row 0 reuses m_ButtonOriginal itself; every other row clones it.
				GameObject object_swapMain	= ( 0 != i ) ? GameObject.Instantiate( m_ButtonOriginal ) as GameObject : m_ButtonOriginal;
				if ( null == object_swapMain ) continue;
				UIGachaButton		ga_currentItem		= object_swapMain.GetComponent<UIGachaButton>();
				if ( null != ga_currentItem )
				{
					ga_currentItem.SetupButton( itemData, itemParamTable[i].function_name, itemParamTable[i].color_caption, itemParamTable[i].color_info);
				}
				
				if ( 0 == i )
				{
					m_ButtonOriginal.name += "_00";
				}
				else
				{
					// Clones of the renamed original end in "_00(Clone)", which is replaced by a
					// two-digit suffix; for example, a clone for i = 4 becomes "..._05".
					object_swapMain.name	= object_swapMain.name.Replace( "_00(Clone)", string.Format( "_{0:00}",i+1 ) );
				}

				object_swapMain.transform.parent		= anchor;
				object_swapMain.transform.localScale	= Vector3.one;
				object_swapMain.transform.localRotation	= Quaternion.identity;
				object_swapMain.transform.localPosition	= Vector3.zero;

				UIGridSortOption		sortOption		= object_swapMain.GetComponent<UIGridSortOption>();
				if ( null != sortOption )
				{
					// The grid sort number ties the button's grid position to its table row.
					sortOption.SetNumber( i );
				}

				m_ButtonBuffer.Add( ga_currentItem );
				requestUpdateView	= true;

				// チュートリアル矢印付けない問題対応
				if(itemParamTable[i].item_type == 2 &&
				   itemParamTable[i].count_type == 0)
				{
					m_TutorialArrow = ga_currentItem.transform;
				}
			}
		}

		//	リオーダ、リポジション.
		if ( true == requestUpdateView )
		{
			// The grid is laid out again and the scroll is reset only when a button was added or
			// removed.
			m_Grid.Reposition();
			m_DraggablePanel.ResetPosition();
		}
	}

	/// <summary>
	/// iPhone5系のアスペクトに合わせる
	/// </summary>
	void		SetupIPhoneAspect()
	{
		// Tall-display layout: the scroll bar height is set to 492 and its parent is raised to y
		// 280.
		Vector3		tmp_scale		= m_ResizeScrollBar.localScale;
		Vector3		tmp_position	= m_ResizeScrollBar.parent.localPosition;
		tmp_scale.y		= 492;
		tmp_position.y	= 280;
		m_ResizeScrollBar.localScale			= tmp_scale;
		m_ResizeScrollBar.parent.localPosition	= tmp_position;
		
		UIPanel		ui_panel		= m_ResizeUIPanel;
		// clipRange holds the center in x,y and the size in z,w, so this moves the clip center to
		// y -260 and sets its height to 580.
		Vector4		tmp_range		= ui_panel.clipRange;
		tmp_range.y		= -260;
		tmp_range.w		= 580;
		ui_panel.clipRange		= tmp_range;
		
		BoxCollider		col			= m_ResizeCollision;
		Vector3			tmp_center	= col.center;
		Vector3			tmp_size	= col.size;
		tmp_center.y	= 30;
		// The hit box is stretched to match the larger clip area.
		tmp_size.y		= 520;
		col.center		= tmp_center;
		col.size		= tmp_size;
	}

	bool CheckClickButton()
	{
		// Tap forwarding runs only when MainMenu.GetHelpEnable() is true.
		if( MainMenu.GetHelpEnable() == false )
		{
			return false;
		}

		bool touchFlag = false;
		//ボタン押下判定.
		if( Input.touchCount == 1 )
		{
			Touch tData = Input.GetTouch( 0 );
			if(tData.phase == TouchPhase.Began)
			{
				// The start point is taken from Input.mousePosition, which Unity also updates for
				// touch input.
				m_TouchPos = Input.mousePosition;
			}
			else if(tData.phase == TouchPhase.Ended)
			{
				// The end counts as a tap when the drag is under 20 pixels, compared squared
				// against 400; for example, a move of (12, 15) gives 369, which counts as a tap.
				float size = 20.0f;
				Vector3 a_sabun = m_TouchPos - Input.mousePosition;
				if( Mathf.Abs( a_sabun.sqrMagnitude ) < size*size) touchFlag = true;
				Debug.LogError( ">>>> Touch = " + touchFlag + " (" + Mathf.Abs( a_sabun.sqrMagnitude ) + " < " + (size*size) + ")\n");

			}
		}
		
		if(	touchFlag == false)
			return false;

		Vector3 touch_pos = Input.mousePosition;

		// Casts up to 500 units from the main camera, against the GUI_BUTTON layer only.
		Ray ray = Camera.main.ScreenPointToRay( touch_pos );
		RaycastHit raycasthit;
		int layerMask = 1 << LayerMask.NameToLayer( "GUI_BUTTON" );
		if( Physics.Raycast(ray, out raycasthit, 500f, layerMask) == false )
		{
			return false;
		}

		GameObject hitObj = raycasthit.collider.gameObject;
		if( hitObj == null )
		{
			return false;
		}
		UIGachaButton button = hitObj.GetComponent<UIGachaButton>();
		if( button == null )
		{
			return false;
		}
		// The hit button gets OnClick, which lets its handler set the selection that mode 100 then
		// processes.
		button.gameObject.SendMessage("OnClick");
		return true;
	}
};
