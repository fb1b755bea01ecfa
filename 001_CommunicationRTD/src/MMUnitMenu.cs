/*
 * Runs the unit menu as a step machine on m_Mode in Update. It first shows the accessory button
 * only if accessories are unlocked and repositions the grid, waits until no menu is closing,
 * opens, and shows how many units are newly obtained. Once the open request clears, the evolution
 * tutorial step points an arrow at the evolution button and accepts only Button_03. Otherwise it
 * shows a one-time tips dialog and sends Button_01 to Button_07 to their MainMenu actions.
 */
using UnityEngine;

using GlobalDefine;


/// <summary>
/// メインメニュー ユニットメニュー
/// </summary>
public class MMUnitMenu : UIMenuCtrl
{
	public UISprite m_Notice;
	public UILabel m_Count;
	public Dialog m_Dialog;
	public GameObject m_ButtonAccessory;

	[SerializeField]
	private UIGrid m_GridList;

	// 進化メニューのボタンのTransforom
	[SerializeField]
	private Transform m_BtnEvoMenu;


	protected override void Start()
	{
		base.Start();
	}
	
	// 再初期化
	public override void Reset()
	{
		base.Reset();
			
		// The unit menu returns to itself as the back mode. The keys select its title, bottom
		// message and help texts.
		m_MyMode			= UIMainMenu.MENU_MODE.UNIT_MENU;
		m_BackMode			= UIMainMenu.MENU_MODE.UNIT_MENU;
		m_TitleKey			= "MT_UNIT_MENU";
		m_UnderMessageKey	= "MS_UNIT_MENU";
		m_HelpKey			= "MH_UNIT_MENU";
	}
	
	//--------------------------------------------------------------
	// 制御
	protected void Update()
	{
		if (BaseUpdate() == false){
			return;
		}
		
		switch( m_Mode ){
			//----------------------------------------------------------
			case 0:
			// オープン時にアクセサリ操作解放していれば、対応する
			if ( m_ButtonAccessory != null )
			{
				m_ButtonAccessory.SetActive(ClientData.openAccessory);
			}

			if( m_GridList != null )
			{
				m_GridList.repositionNow = true;
			}

			m_Mode++;
				break;
			//----------------------------------------------------------
			case 1:
				// メニュー閉じてればオープン
				if (UIMenuCtrl.m_CloseMenuCount != 0){
					break;
				}
				
				Open();
				
				int cnt = 0;
				// The new-unit flags are only counted when the player has units.
				if ( ClientData.m_PlayerUnits != null && ClientData.m_PlayerUnits.Count > 0 )
				{
					// すべてのキャラを確認しているときは、新規入手した数表示しない
					if ( SaveDataManager.m_PlayerUnitNewFlag != null )
					{
						cnt = SaveDataManager.m_PlayerUnitNewFlag.Count;
					}
				}
				// For example, a count of 0 hides the badge, 42 shows "42", and 100 or more shows
				// "+".
				if ( cnt <= 0 )
				{
					m_Count.text = "0";
					m_Notice.enabled = false;
					m_Count.enabled = false;
				}
				else
				{
					if ( cnt < 100 )
					{
						m_Count.text = string.Empty + cnt;
					}else{
						m_Count.text = "+";
					}
					m_Notice.enabled = true;
					m_Count.enabled = true;
				}
				
				// Unionインスタンスのクリア
				MMUnitUnion.Instance.ClearMaterialUnits();

				m_Mode++;
				break;
			//----------------------------------------------------------
			case 2:
				if (openRequest == false){
					
					if( MainMenu.curTutoFlow_New == GlobalDefines.E_TUTO_NEW_500.UNIT_EVO )
					{
						MainMenu.Instance.m_TutoArrowObj.SetUp( TutoArrowMenu.E_TYPE.TUTO_EVO_BTN_LIST, m_BtnEvoMenu );
						m_Mode = 200;
					}
					else
					{
						// Shown on the first visit only: the counter is raised and saved, so later
						// visits skip the dialog.
						if ( SaveDataManager.Tutorial_Union == 0)
						{
							m_Dialog = Dialog.Open1B( "LVUP_TIPS_01", "BTN_OK", true);
							
							//「強化」の項目に初めて進んだ時の1回だけ表示されるメッセージです
							SaveDataManager.Tutorial_Union++;
							SaveDataManager.SaveUnionTutorial();
							
							// ヘルプ文言が切り替わるので更新指示
							m_HelpButtonUpdate = true;
						}
						
						m_Mode = 100;
					}
				
					// 操作解放
					// PARTYから初めてのクリックでダイアログが重なるため修正
					menuActive = true;
				}
					break;
					
				// Tutorial mode: only Button_03 acts, and any other click just resets the button.
				case 200:
				if ( isClick )
				{
					if ( lastHitObjName == "Button_03" )
					{
						MainMenu.Instance.UnitEvo();
					}
					
					ResetButton();
				}
				else if ( closeRequest )
				{
					Close( true );
				}
				break;
				//----------------------------------------------------------
			case 100:
				// ResetButton runs after any click, so the same click is not handled again.
				if ( isClick )
				{
					if ( lastHitObjName == "Button_01" )
					{
						MainMenu.Instance.UnitParty();
					}
					else if ( lastHitObjName == "Button_02" )
					{
						MainMenu.Instance.UnitUnion();
					}
					else if ( lastHitObjName == "Button_03" )
					{
						MainMenu.Instance.UnitEvo();
					}
					else if ( lastHitObjName == "Button_04" )
					{
						MainMenu.Instance.UnitSpComp();
					}
					else if ( lastHitObjName == "Button_05" )
					{
						MainMenu.Instance.UnitAccessory();
					}
					else if ( lastHitObjName == "Button_06" )
					{
						MainMenu.Instance.UnitSell();
					}
					else if ( lastHitObjName == "Button_07" )
					{
						MainMenu.Instance.UnitView();
					}
					ResetButton();
				}
				else if ( closeRequest )
				{
					Close( true );
				}
				break;
		}
	}	
}
