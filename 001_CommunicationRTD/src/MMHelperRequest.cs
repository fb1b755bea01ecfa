/*
 * Shows a friend or helper popup for the helper held in MainMenu.m_HelperData, and from the helper
 * popup can send a friend request through ComManager. Update is a per-frame state machine on
 * m_Mode: each state polls a dialog's button or dmode, or ComManager.IsEnd, and moves on only when
 * it is ready, so no frame blocks. Init builds m_FriendData from the helper data, opens the
 * matching dialog and sets the first waiting state. m_CurDialog and m_Dialog hold whichever dialog
 * the current state polls. The closing states (204, 501, 1000) each call ReturnQuestMenu and then
 * Close(true).
 */
using UnityEngine;

public class MMHelperRequest : UIMenuCtrl {
	/// <summary>
	/// States 200 to 204 form the friend request flow; Init sets the literal 200, which equals
	/// MODE_SEND_FRIEND_REQ_CONFIRM. The other states (0, 1, 100, 500, 501, 1000, 30000) are
	/// literals in Update.
	/// </summary>
	private const int MODE_SEND_FRIEND_REQ_CONFIRM	= 200;
	private const int MODE_SEND_FRIEND_REQ_EXECUTE	= 201;
	private const int MODE_SEND_FRIEND_REQ_COMWAIT	= 202;
	private const int MODE_SEND_FRIEND_REQ_DIALOG	= 203;
	private const int MODE_SEND_FRIEND_REQ_ERROR	= 204;

	/// <summary>
	/// Holds the one-button notice dialogs opened while sending a request; states 204, 500 and 501
	/// poll it instead of m_CurDialog.
	/// </summary>
	[SerializeField] Dialog						m_Dialog;
	/// <summary>
	/// Init points this at m_FriendsDialog or m_HelpersDialog, and most states poll its button or
	/// dmode.
	/// </summary>
	[SerializeField] Dialog						m_CurDialog;
	[SerializeField] Dialog						m_FriendsDialog;
	[SerializeField] Dialog						m_HelpersDialog;
	/// <summary>
	/// Null until Init rebuilds it from the helper data; its user_id is what the friend request
	/// sends.
	/// </summary>
	[SerializeField] CommunicationRTD.FriendData	m_FriendData;
	[SerializeField] FriendPanel					m_FriendIcon;
	[SerializeField] UILabel						m_FriendDialogTitle;
	[SerializeField] UILabel						m_FriendDialogMessage;
	[SerializeField] GameObject					m_HelperDialog;
	[SerializeField] FriendPanel					m_HelperIcon;
	[SerializeField] UILabel						m_HelperDialobMsg;
	[SerializeField] GameObject					m_FriendDialog;
	[SerializeField] UIPanel						m_HomeMenu;

	int		m_FpMax;
	int		m_FpCur;

	//-------------------------------------------------------
	private void Awake() {
		// Both panels start hidden so neither shows before Init has filled them.
		m_HelperDialog.SetActive(false);
		m_FriendDialog.SetActive(false);
	}

	//-------------------------------------------------------
	protected override void Start() {
		base.Start();

		m_MyMode		= UIMainMenu.MENU_MODE.FRIEND_REQUEST;
		m_BackMode		= UIMainMenu.MENU_MODE.GACHA_MENU;
		m_TitleKey		= "MT_QUEST_RESULT";
		m_UnderMessageKey = "MS_QUEST_RESULT";
	}

	//-----------------------------------------------------
	public override void Reset() {
		base.Reset();
	}

	//-------------------------------------------------------
	protected void Update() {
		string							errStr;
		string							userName;
		CommunicationRTD.FriendData		data;
		bool							already;
		int								i;

		// When the base menu logic says not to run, the whole frame is skipped and m_Mode stays
		// unchanged.
		if (BaseUpdate() == false) {
			return;
		}
		switch ( m_Mode ) {
		case 0:
			m_HelperDialog.SetActive(false);
			m_FriendDialog.SetActive(false);
			m_Mode++;
			break;
		case 1:
			// Waits until no other menu is still closing. Init moves m_Mode to 100 or 200, so this
			// state runs Init only once.
			if( UIMenuCtrl.m_CloseMenuCount == 0 ) {
				m_BackEnable = false;
				Init();
				Open();
			}
			break;
		case 100:
			// Friend branch: needs both no menu still opening and an Ok press before going to the
			// close path.
			if (UIMenuCtrl.m_OpenMenuCount == 0 && m_CurDialog.button == DlgButton.Ok) {
				m_Mode = 1000;
			}
			break;
		case MODE_SEND_FRIEND_REQ_CONFIRM:
			if (m_CurDialog.button == DlgButton.Ok) {
				// Capacity check. For example, with max_friend 50 and 50 friends, 50 > 50 fails,
				// so the full notice is shown and no request is sent.
				if (ClientData.m_ComPlayerData.max_friend > ClientData.m_Friends.Count) {
					m_Mode = MODE_SEND_FRIEND_REQ_EXECUTE;
				} else {
					errStr = GameText.Get("DLG_FF_FULL");
					m_Dialog = Dialog.Open1B_Direct(errStr, "BTN_OK", true);
					m_Mode = 500;
				}
			} else if (m_CurDialog.button == DlgButton.Cancel) {
				m_Mode = 1000;
			}
			break;
		case MODE_SEND_FRIEND_REQ_EXECUTE:
			// Waits until the current dialog has closed (MODE.OPEN) before starting the request, so the
			// coroutine is never started twice from this state.
			if (m_CurDialog.dmode == Dialog.MODE.OPEN) {       
				StartCoroutine(Singleton<ComManager>.Instance.SendFriendRequest(m_FriendData.user_id));
				m_Mode = MODE_SEND_FRIEND_REQ_COMWAIT;
			}
			break;
		case MODE_SEND_FRIEND_REQ_COMWAIT:
			// Acts only after the request coroutine has finished and the dialog state allows it.
			if (ComManager.IsEnd() && (m_CurDialog.dmode == Dialog.MODE.OPEN)) {
				// RESTART re-downloads the master DB; state 30000 then returns to EXECUTE, so the
				// request is sent again.
				if (ComManager.m_LastError == CommunicationRTD.PROC_CODE.RESTART) {
					MMCommons.StartRedownloadMasterDB(this);
					m_Mode = 30000;
				} else if (ComManager.m_LastError == CommunicationRTD.PROC_CODE.FRIEND_OVER) {
					m_Dialog = Dialog.Open1B("DLG_FF_FULL", "BTN_OK", true);
					m_Mode = MODE_SEND_FRIEND_REQ_ERROR;
				} else if (ComManager.m_LastError == CommunicationRTD.PROC_CODE.ALREADY_FRIEND) {
					userName = string.Format(GameText.Get("DLG_REV_FRIEND"), m_FriendData.user_name);
					m_Dialog = Dialog.Open1B_Direct(userName, "BTN_OK", true);
					m_Mode = MODE_SEND_FRIEND_REQ_ERROR;
				} else if (ComManager.m_LastError == CommunicationRTD.PROC_CODE.NO_USER) {
					m_Dialog = Dialog.Open1B("DLG_ERR_NOUSER", "BTN_OK", true);
					m_Mode = MODE_SEND_FRIEND_REQ_ERROR;
				} else {
					m_CurDialog = m_FriendsDialog;
					m_CurDialog.Open();

					m_FriendIcon.Setup(m_FriendData, false);
					m_FriendDialogTitle.text = GameText.Get("DLG_FRIEND_TITLE");
					m_FriendDialogMessage.text = string.Format(GameText.Get("DLG_FRIEND_POST"), m_FriendData.user_name);

					// The target is added to the local apply list only if its user_id is not
					// already there, so a repeat request makes no duplicate.
					already = false;
					for (i = 0; i < ClientData.m_FriendsApply.Count; i++) {
						data = ClientData.m_FriendsApply[i];
						if (data.user_id == m_FriendData.user_id) {
							already = true;
							break;
						}
					}
					if (already == false) {
						ClientData.m_FriendsApply.Add(m_FriendData);
					}
					m_Mode = MODE_SEND_FRIEND_REQ_DIALOG;
				}
			}
			break;
		case MODE_SEND_FRIEND_REQ_DIALOG:
			if (m_CurDialog.button == DlgButton.Ok) {
				m_Mode = 1000;
			}
			break;
		case MODE_SEND_FRIEND_REQ_ERROR:
			// Any nonzero button counts as dismissal.
			if (m_Dialog.button != 0) {
				m_Dialog = null;
				ReturnQuestMenu();
				Close(true);
			}
			break;
		// Closing is split in two: the button press here, then in 501 a wait for the dialog state
		// before leaving.
		case 500:
			if (m_Dialog.button != 0) {
				m_Mode++;
			}
			break;
		case 501:
			if( m_Dialog.dmode == Dialog.MODE.OPEN ) {
				ReturnQuestMenu();
				Close(true);
			}
			break;
		case 1000:
			if( m_CurDialog.dmode == Dialog.MODE.OPEN ) {
				ReturnQuestMenu();
				Close(true);
			}
			break;
		case 30000:
			// Waits for the master hash check post-process to finish before resending.
			if (MMCommons.IsRunningPostProcess_GetMasterHashCheck() == false) {
				m_Mode = MODE_SEND_FRIEND_REQ_EXECUTE;
			}
			break;
		}
	}

	//-------------------------------------------------------
	void Init() {
		// Clamped to 10000; for example, 12000 friend points become 10000.
		m_FpCur = ClientData.m_ComPlayerData.friend_point;
		m_FpMax = 10000;
		if (m_FpCur > m_FpMax) {
			m_FpCur = m_FpMax;
		}

		m_FriendData = null;

		CommunicationRTD.FriendData		frdt;
		MasterDataRTD.UnitData			unit;
		string							pointMessage;

		m_HelperDialog.SetActive(false);
		m_FriendDialog.SetActive(false);

		// A helper who is already a friend gets the friend dialog and no request option. Otherwise
		// the helper dialog leads into the request flow.
		if (MainMenu.m_HelperData.friend == true) {
			unit = new MasterDataRTD.UnitData();

			frdt					= new CommunicationRTD.FriendData();
			m_FriendData			= frdt;
			frdt.user_name			= MainMenu.m_HelperData.user_name;
			frdt.user_id			= MainMenu.m_HelperData.user_id;
			frdt.rank				= MainMenu.m_HelperData.rank;
			frdt.last_play_date		= MainMenu.m_HelperData.last_play_date;
			frdt.unit				= unit;
			frdt.unit_id			= MainMenu.m_HelperData.unit_id;
			frdt.unit_level			= MainMenu.m_HelperData.unit_level;

			frdt.unit.bonus_life	= MainMenu.m_HelperData.unit_bonus_life;
			frdt.unit.bonus_attack	= MainMenu.m_HelperData.unit_bonus_attack;
			frdt.unit.bonus_heal	= MainMenu.m_HelperData.unit_bonus_heal;
			frdt.equip_acce			= MainMenu.m_HelperData.equip_acce;
			frdt.unit.SetFriendEquipAcceData(MainMenu.m_HelperData.equip_acce);
			frdt.unit.SetLevelData(MainMenu.m_HelperData.unit_id, MainMenu.m_HelperData.unit_level);

			// When points were already given for this helper, a fixed text is shown. Otherwise the
			// reward shown is 10 plus ClientData.m_ExtFriendPt.fix, so fix 3 shows 13.
			if( MainMenu.m_HelperData.friend_point == true ) {
				pointMessage = GameText.Get( "DLG_ALREADY_POINT" );
			} else {
				int cur_pt = ClientData.m_ComPlayerData.friend_point;

				pointMessage = string.Format( GameText.Get("DLG_FRIEND_POINT"), 10+ClientData.m_ExtFriendPt.fix, cur_pt, 10000 );
			}
		
			m_FriendDialogMessage.text = pointMessage;
			m_CurDialog = m_FriendsDialog;		
			m_CurDialog.Open();
		
			MainMenu.HelpEnable ( false );
		
			m_FriendIcon.Setup( m_FriendData, false );
			// State 100 waits for Ok and then closes.
			m_Mode = 100;
		} else {
			unit = new MasterDataRTD.UnitData();

			frdt					= new CommunicationRTD.FriendData();
			m_FriendData			= frdt;
			frdt.user_id			= MainMenu.m_HelperData.user_id;
			frdt.user_name			= MainMenu.m_HelperData.user_name;
			frdt.rank				= MainMenu.m_HelperData.rank;
			frdt.last_play_date		= MainMenu.m_HelperData.last_play_date;
			frdt.unit				= unit;
			// As in the friend branch, unit_id and unit_level are read from the helper data.
			frdt.unit_id			= MainMenu.m_HelperData.unit_id;
			frdt.unit_level			= MainMenu.m_HelperData.unit_level;

			frdt.unit.bonus_life	= MainMenu.m_HelperData.unit_bonus_life;
			frdt.unit.bonus_attack	= MainMenu.m_HelperData.unit_bonus_attack;
			frdt.unit.bonus_heal	= MainMenu.m_HelperData.unit_bonus_heal;
			frdt.equip_acce			= MainMenu.m_HelperData.equip_acce;
			frdt.unit.SetFriendEquipAcceData(MainMenu.m_HelperData.equip_acce);
			frdt.unit.SetLevelData(MainMenu.m_HelperData.unit_id, MainMenu.m_HelperData.unit_level);

			if( MainMenu.m_HelperData.friend_point == true ) {
				pointMessage = GameText.Get( "DLG_ALREADY_POINT" );
			} else {
				int cur_pt = ClientData.m_ComPlayerData.friend_point;

				// Non-friend helpers show 5 plus the same bonus; with fix 3 that is 8, against 13
				// for a friend.
				pointMessage = string.Format( GameText.Get("DLG_FRIEND_POINT"), 5+ClientData.m_ExtFriendPt.fix, cur_pt, 10000 );
			}
			m_HelperDialobMsg.text = pointMessage;
			m_HelperIcon.Setup( m_FriendData, false );
			m_CurDialog = m_HelpersDialog;
			m_CurDialog.Open();
			MainMenu.HelpEnable ( false );
			// Starting at CONFIRM means the helper dialog's Ok or Cancel decides whether a friend
			// request is sent.
			m_Mode = 200;
		}
	}

	//-------------------------------------------------------
	void SetFriendDialog( string title, string msg ) {
		// Shows only the friend panel and fills it from m_FriendData, which must already be set.
		m_HelperDialog.SetActive(false);
		m_FriendDialog.SetActive(true);

		m_FriendIcon.Setup( m_FriendData, false );
		m_FriendDialogTitle.text = title;
		m_FriendDialogMessage.text = msg;
	}

	//-------------------------------------------------------
	void ClickFriendBtn() {
	}

	//-------------------------------------------------------
	void ClickHelperOK() {
	}

	//-------------------------------------------------------
	void ClickHelperNO() {
	}

	//-------------------------------------------------------
	void ReturnQuestMenu() {
		m_HelperDialog.SetActive(false);
		m_FriendDialog.SetActive(false);

		// Order matters: a pending login bonus wins, then the unit-over check, and only then the
		// normal area menu.
		MMGachaCommon.RESULT_MODE = false;

		if( MMLogin.CheckLoginBonus() == true ) {
			parentUI.SendMessage("LoginMenu");
		} else if( MMUnitOver.CheckUnitOver() == true ) {
			parentUI.SendMessage("UnitOverMenu");
		} else {
			MainMenu.Instance.AreaMenuSwitch();
		}
		// Re-enables the home menu panel on every path.
		m_HomeMenu.enabled = true;
	}
}
