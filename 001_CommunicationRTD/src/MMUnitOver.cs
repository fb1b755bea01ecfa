/*
 * Shows the dialog for having more units than the limit and sends the player's choice to the
 * parent UI: widen slots, fuse or sell. CheckUnitOver and CheckUnitLimit compare the unit count
 * with max_unit. CheckUnitLimit also stores in mb_LimitMode whether an upcoming gain would pass
 * the limit, and that flag picks the dialog text the next time mode 99 runs. Update opens the
 * menu, plays any pending quest-clear talk first (mode 5000), then shows the dialog (99), watches
 * its buttons (100) and waits for it to close (101).
 */
using UnityEngine;

using GlobalDefine;

/// <summary>
/// メインメニュー ユニット上限超過
/// </summary>
public class MMUnitOver : UIMenuCtrl
{
	/// <summary>
	/// Stays null when mode 99 finds no excess. Mode 100 then switches back to the area menu.
	/// </summary>
	Dialog	m_dialog = null;

	// 上限超過時にモードで呼び分けるよう変更
	static bool mb_LimitMode = false;
	
	
	protected override void Start()
	{
		base.Start();
	}
	
	// 再初期化
	public override void Reset()
	{
		base.Reset();
		m_MyMode			= UIMainMenu.MENU_MODE.UNIT_OVER;
		m_BackMode			= UIMainMenu.MENU_MODE.UNIT_OVER;
		m_TitleKey			= "MT_UNIT_OVER";
		m_UnderMessageKey	= "MS_UNIT_OVER";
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
				m_Mode++;
				break;
			//----------------------------------------------------------
			case 1:
				if (UIMenuCtrl.m_CloseMenuCount != 0){
					break;
				}
				
				Open();
				m_Mode++;
				break;
			//----------------------------------------------------------
			case 2:
				if( openRequest == false){
					menuActive = true;
					m_Mode = 99;
					
					// The talk ID is cleared so the talk plays once. Without a talk manager the
					// menu goes straight to the dialog.
					if( 0u < ClientData.m_QuestClearTalkID )
					{
						UITalkManager talkMgr = Singleton<UITalkManager>.Instance;
						if( null != talkMgr )
						{
							talkMgr.Play( ClientData.m_QuestClearTalkID,false );
							m_Mode = 5000;
						}
						ClientData.m_QuestClearTalkID = 0;
					}
				}
				break;


			case 99:
					if ( mb_LimitMode == true ) 
					{
						// The flag is used once and cleared, so the next visit shows the excess
						// count instead.
						mb_LimitMode = false;
						string Detail = GameText.Get("UNITOVER_LIMIT");

						m_dialog = Dialog.Open3B_Direct( Detail, "UNITOVER_WIDEN", "UNITOVER_MIX", "UNITOVER_SALE", false );
						m_Mode = 100;
					}
					else 
					{
						int count = 0;
						if (ClientData.m_PlayerUnitsSort != null) {
							// For example, 32 units with a max_unit of 30 gives 2, which is put
							// into the detail text.
							count = ClientData.m_PlayerUnitsSort.Count - ClientData.m_ComPlayerData.max_unit;
						}
						if (count > 0) {
							string Detail = string.Format( GameText.Get("UNITOVER_DETAIL"), count );

							m_dialog = Dialog.Open3B_Direct( Detail, "UNITOVER_WIDEN", "UNITOVER_MIX", "UNITOVER_SALE", true );
							m_Mode = 100;
						}
						else {
							// No excess means no dialog, so mode 100 calls AreaMenuSwitch.
							m_Mode = 100;
						}
					}

					break;
			case 100:
					if ( m_dialog != null )
					{
						if ( m_dialog.button == DlgButton.Button1 )
						{
							// キャラクター上限拡大
							parentUI.SendMessage( "ClickSlotPlus" );
						}
						else if ( m_dialog.button == DlgButton.Button2 )
						{
							// キャラクター合成
							parentUI.SendMessage( "UnitUnion" );
						}
						else if ( m_dialog.button == DlgButton.Button3 )
						{
							// キャラクター売却
							parentUI.SendMessage( "UnitSell" );
						}
					}
					else
					{
						// 元に戻るようにする
						MainMenu.Instance.AreaMenuSwitch();
					}


					if ( closeRequest == true )
					{
						// With a dialog open, the dialog closes first and mode 101 waits for it to
						// reach DMODE.NONE before the menu closes.
						if ( m_dialog != null )
						{
							m_dialog.Close();
							m_Mode++;
						}
						else
						{
							Close( true );
						}
					}

					break;
			case 101:
					if ( m_dialog.dmode == Dialog.DMODE.NONE )
					{
						m_dialog = null;
						Close( true );
					}
					break;
			//----------------------------------------------------------
			case 5000:
			{
				UITalkManager talkManager = Singleton<UITalkManager>.Instance;
				// The talk has ended, or there is no manager: the menu goes on to the dialog step.
				if( null == talkManager || talkManager.IsEnd() ){
					m_Mode = 99;
					ResetButton();
				}
				break;
			}
		}
	}









	static public bool CheckUnitOver()
	{
		// No list counts as not over. Over means strictly more units than max_unit, so a count
		// equal to the limit returns false.
		if (ClientData.m_PlayerUnitsSort == null) {
			return false;
		}
		
		int count = ClientData.m_PlayerUnitsSort.Count;
		
		count -= ClientData.m_ComPlayerData.max_unit;

		if (0 < count)
		{
			return true;
		}

		return false;
	}

	/// <summary>
	/// 合成や進化に必要なキャラを入手する際に、容量を満たすか判定する
	/// </summary>
	static public bool CheckUnitLimit(int emptyNum = 1)
	{
		bool limited = false;
		if (ClientData.m_PlayerUnitsSort != null) {
			// For example, with max_unit 30: 29+1 is not over, but 30+1 is. The flag is only
			// updated when the list exists.
			limited = ClientData.m_PlayerUnitsSort.Count + emptyNum > ClientData.m_ComPlayerData.max_unit;

			// 上限フラグ更新
			mb_LimitMode = limited;
		}

		return limited;
	}
}
