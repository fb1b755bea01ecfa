/*
 * Runs a menu screen that moves save data to this device using a user ID and password typed into
 * two labels. Update drives a mode state machine. It shows an alert first, then opens the input
 * screen. It waits in mode 3 until RequestTransrate starts the move request through ComManager.
 * After the request ends, success clears local save data, stores the ID in the keychain and fades
 * back to the title scene. Failures show an error dialog and return to mode 3.
 */
using UnityEngine;

public class MMEtcMultiplaySearch : UIMenuCtrl
{
	Dialog m_Dialog = null;

	[SerializeField]
	private UIButtonMessage m_Btn = null;

	[SerializeField]
	private UILabel		m_Label_InputID = null;

	[SerializeField]
	private UILabel		m_Label_InputPass = null;


	
	// Use this for initialization
	protected override void Start()
	{
		base.Start ();

		m_Mode = 0;


	}

	public override void Reset()
	{
		base.Reset();
		
		m_MyMode = UIMainMenu.MENU_MODE.ETC_DATA_TRANCE_ENTER;
		m_BackMode = UIMainMenu.MENU_MODE.ETC_DATA_TRANCE_MENU;
		

		m_TitleKey			= "MT_ETC_TRANS_ENTER";
		m_UnderMessageKey	= "MS_TRANS_ENTER";
		m_HelpKey			= "MH_TRANS_ENTER";
	}

	// Update is called once per frame
	void Update()
	{
		if (BaseUpdate() == false)
		{
			return;
		}
		
		switch (m_Mode)
		{
		case 0:
			++m_Mode;
			break;

		// Mode 1 waits until no other menu is still closing before showing the alert; the input
		// screen opens only after that alert is dismissed, in mode 200.
		case 1:
			{
				if (UIMenuCtrl.m_CloseMenuCount == 0)
				{
					m_Dialog = Dialog.Open1B("ETC_MOVE_DATA_ALERT", "BTN_OK", true);
					m_Mode = 200;
				}
			}
			break;

		case 2:
			if (openRequest == false)
			{
				menuActive = true;
				m_Mode = 3;
			}
			break;

		case 3:
			if (isClick)
			{
				ResetButton();
			}
			else
			{
				if (closeRequest)
				{
					Close();
				}
			}
			break;

		// Waits for the request started in RequestTransrate to finish, then closes the connecting
		// dialog; mode 6 waits until it has fully closed before the result is read.
		case 5:
			if(ComManager.IsEnd() && m_Dialog != null)
			{
				m_Dialog.Close();
				++m_Mode;
			}
			break;

		case 6:
			if(m_Dialog.dmode == Dialog.DIALOG_MODE.CLOSED)
			{
				m_Dialog = null;
				++m_Mode;
			}
			break;

		case 7:
			// Branches on the result code left by the move request; every branch opens a dialog,
			// and the next mode waits for it to close.
			switch(ComManager.m_LastError)
			{
			case CommunicationRTD.PROC_CODE.OK:
				{
					SaveDataManager.ClearLocalSaveData();
					MainMenu.m_FirstDownload = false;

					// 入力されたIDはキーチェーンから削除しておく
					LocalStorage.DeleteKeyChainItem(GlobalDefines.USERID_KEY);
					// The entered ID is written to the keychain in place of the entry deleted
					// above.
					if (m_Label_InputID.text.Length > 0)
					{
						LocalStorage.SetKeyChainItem(GlobalDefines.USERID_KEY, m_Label_InputID.text, GlobalDefines.APP_NAME);
					}

					m_Dialog = Dialog.Open1B("ETC_MOVE_PASS_SUCCESS", "BTN_OK", true);
					m_Mode = 100;
				}
				break;

			case CommunicationRTD.PROC_CODE.MOVE_DATA_DEF_PLATFORM:
				{
					string tmp = string.Empty;

					GameText.GetText("ETC_MOVE_DATA_ERR", out tmp);
					// The localized text takes two format arguments, filled here with the two
					// platform names.
					tmp = string.Format(tmp, "iOS", "Android");
	
					m_Dialog = Dialog.Open1B_Direct(tmp, "BTN_OK", true);
					m_Mode = 50;
				}
				break;

			default:
				m_Dialog = Dialog.Open1B("ETC_MOVE_PASS_FAILD", "BTN_OK", true);
				m_Mode = 50;
				break;
			}
			break;
		
		// Success path: once the dialog closes, mode 101 flags a new login and starts the fade,
		// and mode 1000 waits for the fade to end.
		case 100:
			if(m_Dialog.dmode == Dialog.DIALOG_MODE.CLOSED)
			{
				++m_Mode;
			}
			break;

		case 101:
			ClientData.mb_RequestLogin = true;
			Singleton<ResidentManager>.Instance.FadeOut(GlobalDefines.FadeTime_ToTitle, false);
			m_Mode = 1000;
			break;

		// Error path: returns to input mode 3 and re-enables the button that RequestTransrate
		// disabled.
		case 50:
			if(m_Dialog.dmode == Dialog.DIALOG_MODE.CLOSED)
			{
				m_Mode = 3;
				m_Btn.collider.enabled = true;
			}
			break;
		
		case 200:
			if (m_Dialog.dmode == Dialog.DIALOG_MODE.CLOSED)
			{
				m_Dialog = null;
				Open();
				m_Mode = 2;
			}
			break;

		case 1000:
			if(Singleton<ResidentManager>.Instance.isEffectEnd)
			{
				// Cached player data and its timestamp are reset before the title scene loads.
				ClientData.m_ComPlayerDataTime = System.DateTime.MinValue;
				ClientData.m_ComPlayerData = new CommunicationRTD.ComPlayerData();
				SceneManager.ChangeScene(GlobalDefines.SCENE_INDEX.TITLE, false);
			}
			break;
		}
	}

	private void RequestTransrate()
	{
		int userId = 0;
		string pass = string.Empty; 

		// Only acts in input mode 3; the button is disabled at once so a second press cannot start
		// another request while one is pending.
		if (m_Mode == 3)
		{
			Singleton<SoundManager>.Instance.PlaySE(SoundManager.SEID.SEIDButtonOK);
			m_Btn.collider.enabled = false; 

			if (m_Label_InputID.text.Length > 0 && m_Label_InputPass.text.Length > 0)
			{
				// int.Parse throws on a non-numeric or out-of-range ID, such as "12a" or
				// "99999999999"; the catch shows the same failure dialog as empty input.
				try
				{
					userId = int.Parse(m_Label_InputID.text);
					pass = m_Label_InputPass.text;
					StartCoroutine(Singleton<ComManager>.Instance.MoveSaveData(userId, pass));
					m_Dialog = Dialog.OpenConnecting();
					
					m_Mode = 5;
				}
				catch(System.Exception)
				{
					m_Dialog = Dialog.Open1B("ETC_MOVE_PASS_FAILD", "BTN_OK", true);
					m_Mode = 50;
				}
			}
			else
			{
				m_Dialog = Dialog.Open1B("ETC_MOVE_PASS_FAILD", "BTN_OK", true);
				m_Mode = 50;
			}
		}
	}
}
