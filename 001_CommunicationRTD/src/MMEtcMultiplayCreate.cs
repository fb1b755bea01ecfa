/*
 * Runs the room-creation screen as a state machine on m_Mode. Once the menu opens, it shows the
 * room-name input dialog. On OK it moves to the multiplay party menu if a name was typed, or else
 * shows an error dialog and goes back to the input step. Reset closes any leftover error dialog,
 * hides the input and the notice, and clears the typed and shown names.
 */
using UnityEngine;

public class MMEtcMultiplayCreate : UIMenuCtrl
{
	private Dialog m_Dialog;							//!< ダイアログへの参照
	public Dialog m_RoomNameInputDialog;				//!< ダイアログへの参照
	public GameObject m_RoomNameNotice;					//!< 注意書き
	public UIInput m_Input;								//!< インプット
	public UILabel m_Named;								//!< 表示

	/// <summary>
	/// リセット
	/// </summary>
	public override void Reset()
	{
		base.Reset();
		m_MyMode = UIMainMenu.MENU_MODE.ETC_MULTIPLAY_CREATE;
		m_BackMode = UIMainMenu.MENU_MODE.ETC_MULTIPLAY_MENU;
		m_TitleKey = "MT_CREATE_ROOM";
		m_UnderMessageKey = "MS_CREATE_ROOM";
		m_HelpKey = "MH_CREATE_ROOM";
		if(null != m_Dialog) {
			if(m_Dialog.dmode != Dialog.Mode.Deactive) {
				m_Dialog.Close();
			}
		}
		m_RoomNameInputDialog.gameObject.SetActiveRecursively( false );
		m_RoomNameNotice.gameObject.SetActiveRecursively( false );
		m_Input.text = string.Empty;
		m_Named.text = string.Empty;
		m_Dialog = null;
	}

	/// <summary>
	/// 更新
	/// </summary>
	void Update()
	{
		if(false == BaseUpdate()) return;
		
		switch(m_Mode) {
			
		case 0:// 表示準備
			// Opens only after all other menus have finished closing.
			if(UIMenuCtrl.m_CloseMenuCount == 0) {
				Open();
				++m_Mode;
			}
			break;
			
		case 1:// 餞別入力待ち
			if(!openRequest) {
				m_RoomNameInputDialog.gameObject.SetActiveRecursively( true );
				m_RoomNameInputDialog.OpenNoWall();
				m_RoomNameInputDialog.UseWall = false;
				m_RoomNameNotice.gameObject.SetActiveRecursively( true );
				menuActive = true;
				++m_Mode;
			}
			break;
			
		case 2:
			if(m_RoomNameInputDialog.button == DlgButton.Ok){
				// Any non-empty text counts as a name, and no other check is made here.
				if( m_Input.text.Length > 0 ){
					m_Mode=10;
				}else{
					m_Mode=20;//右下エラー
				}
			}else if(closeRequest){
				m_Mode=201;
			}
			// This runs on every frame of state 2, clearing any pending click even when nothing
			// matched.
			ResetButton();
			break;
			
		case 10:
			m_Mode=11;
			break;

			//!< マルチのルーム部屋に移動
		case 11:
			MainMenu.Instance.ChangeMenu(UIMainMenu.MENU_MODE.ETC_MULTIPLAY_PARTY);
			m_Mode = 201;
			break;
			
			//!< ダイアログ表示
		case 20:
			if(null == m_Dialog) {
				m_Dialog = Dialog.Open1B("ROOM_NAME_ERROR", "BTN_OK", true);
			} else if(m_Dialog.button == DlgButton.Ok) {
				m_Dialog = null;
				// Going back to 1 activates and reopens the input dialog.
				m_Mode = 1;//部屋名チェックへ
			}
			break;
		case 201:
			// Both the successful path and the close request end here, closing the menu once a
			// close request is present.
			if(closeRequest) {
				Close(true);
			}
			break;
			
		default:
			break;
		}
	}
}
