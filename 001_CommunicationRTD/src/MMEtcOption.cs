/*
 * Runs the options menu. It opens an option dialog and binds its ON/OFF checkbox pairs, found by
 * name, to the sound, guide, push and talk settings in SaveDataManager. Each frame it compares the
 * ON boxes with the saved values and applies, plays a sound for and saves the first setting that
 * differs. A push change also sends a request to the server and disables the dialog's input until
 * that request ends. The OK button switches to the etc. menu, and a close request closes the
 * dialog and then the menu.
 */
using UnityEngine;

public class MMEtcOption : UIMenuCtrl
{
	/// <summary>
	/// Each setting has an ON/OFF pair; mode 100 reads back only the ON box, and the OFF box is
	/// only given its initial state.
	/// </summary>
	private UICheckbox  m_BGM_ON = null;
	private UICheckbox  m_BGM_OFF = null;
	private UICheckbox  m_SE_ON = null;
	private UICheckbox  m_SE_OFF = null;
	private UICheckbox  m_GUIDE_ON = null;
	private UICheckbox  m_GUIDE_OFF = null;
	private UICheckbox  m_PUSH_ON = null;
	private UICheckbox  m_PUSH_OFF = null;
	private UICheckbox  m_TALK_ON = null;
	private UICheckbox  m_TALK_OFF = null;
	private Dialog m_dialog = null;


	public override void Reset()
	{
		base.Reset();
		
		m_MyMode = UIMainMenu.MENU_MODE.ETC_OPTION;
		m_BackMode = UIMainMenu.MENU_MODE.ETC_MENU;
		
		m_TitleKey			= "MT_ETC_OPTION";
		m_UnderMessageKey	= "MS_ETC_OPTION";

		// 前回の画面が残っていれば削除
		if (null != m_dialog && m_dialog.dmode != Dialog.DIALOG_MODE.CLOSED)
		{
			m_dialog.Close();
		}
		// Cleared so that mode 2 always opens and binds a fresh option dialog.
		m_dialog = null;
	}


	
	// Update is called once per frame
	protected void Update()
	{
		if (BaseUpdate() == false)
		{
			return;
		}
		
		switch (m_Mode)
		{
		// Mode 0 waits until no other menu is closing, and mode 1 waits for this menu's open
		// request to finish.
		case 0:
			if (UIMenuCtrl.m_CloseMenuCount == 0)
			{
				Open();
				m_Mode++;
			}
			break;

		case 1:
			if (openRequest == false)
			{
				m_Mode++;
			}
			break;

		case 2:
			// Checkboxes are matched by GameObject name, so the dialog must contain children named
			// BGM_ON, SE_ON, GUIDE_ON, PUSH_ON and TALK_ON, because mode 100 reads every one of
			// them.
			m_dialog = Dialog.OpenOption();
			UICheckbox[] tmp = m_dialog.gameObject.GetComponentsInChildren<UICheckbox>();

			for(int i = 0;i <tmp.Length;++i)
			{
				if(tmp[i].name == "BGM_ON")
				{
					m_BGM_ON = tmp[i];
				
					// 設定にあわせたチェックボックスの初期状態設定
					m_BGM_ON.isChecked = (SaveDataManager.m_BGM == true)? true:false;
				}
				else if(tmp[i].name == "BGM_OFF")
				{
					m_BGM_OFF = tmp[i];

					// 設定にあわせたチェックボックスの初期状態設定
					m_BGM_OFF.isChecked = (SaveDataManager.m_BGM == false)? true:false;
				}
				else if(tmp[i].name == "SE_ON")
				{
					m_SE_ON = tmp[i];

					// 設定にあわせたチェックボックスの初期状態設定
					m_SE_ON.isChecked = (SaveDataManager.m_SE == true)? true:false;
				}
				else if(tmp[i].name == "SE_OFF")
				{
					m_SE_OFF = tmp[i];

					// 設定にあわせたチェックボックスの初期状態設定
					m_SE_OFF.isChecked = (SaveDataManager.m_SE == false)? true:false;
				}
				else if(tmp[i].name == "GUIDE_ON")
				{
					m_GUIDE_ON = tmp[i];

					// 設定にあわせたチェックボックスの初期状態設定
					m_GUIDE_ON.isChecked = (SaveDataManager.m_GUIDE == true)? true:false;
				}
				else if(tmp[i].name == "GUIDE_OFF")
				{
					m_GUIDE_OFF = tmp[i];

					// 設定にあわせたチェックボックスの初期状態設定
					m_GUIDE_OFF.isChecked = (SaveDataManager.m_GUIDE == false)? true:false;
				}
				else if(tmp[i].name == "PUSH_ON")
				{
					m_PUSH_ON = tmp[i];
					
					// 設定にあわせたチェックボックスの初期状態設定
					m_PUSH_ON.isChecked = (SaveDataManager.m_PUSH == true)? true:false;
				}
				else if(tmp[i].name == "PUSH_OFF")
				{
					m_PUSH_OFF = tmp[i];
					
					// 設定にあわせたチェックボックスの初期状態設定
					m_PUSH_OFF.isChecked = (SaveDataManager.m_PUSH == false)? true:false;
				}
				else if(tmp[i].name == "TALK_ON")
				{
					m_TALK_ON = tmp[i];
					
					// 設定にあわせたチェックボックスの初期状態設定
					m_TALK_ON.isChecked = (SaveDataManager.m_TALKDIALOG == true)? true:false;
				}
				else if(tmp[i].name == "TALK_OFF")
				{
					m_TALK_OFF = tmp[i];
					
					// 設定にあわせたチェックボックスの初期状態設定
					m_TALK_OFF.isChecked = (SaveDataManager.m_TALKDIALOG == false)? true:false;
				}
			}

			menuActive = true;
			m_Mode = 100;
			break;

		case 100:
			if (m_dialog.button == DlgButton.Ok)
			{
				MainMenu.Instance.ChangeMenu(UIMainMenu.MENU_MODE.ETC_MENU);
				m_Mode = 201;
				break;
			}

			// Only one setting is applied per frame: if two boxes differ from the saved values,
			// the else-if chain handles the second one on the next frame.
			if( SaveDataManager.m_BGM != m_BGM_ON.isChecked)
			{
				UIBase.PlaySE_SELECT();
				SaveDataManager.m_BGM = m_BGM_ON.isChecked;

				if(SaveDataManager.m_BGM == true)
				{
					Singleton<SoundManager>.Instance.RePlayBGM();
				}
				else
				{
					Singleton<SoundManager>.Instance.StopAllBGM();
				}
				SaveDataManager.Save();
			}
			else if(SaveDataManager.m_SE != m_SE_ON.isChecked)
			{
				SaveDataManager.m_SE = m_SE_ON.isChecked;

				// The select sound plays only when SE has just been turned on.
				if(SaveDataManager.m_SE == true)
				{
					UIBase.PlaySE_SELECT();
				}
				SaveDataManager.Save();
			}
			else if(SaveDataManager.m_GUIDE != m_GUIDE_ON.isChecked)
			{
				SaveDataManager.m_GUIDE = m_GUIDE_ON.isChecked;
				
				if(null != Singleton<SoundManager>.Instance)
				{
					Singleton<SoundManager>.Instance.PlaySE(SoundManager.SEID.SEIDPanelSelect);
				}
				SaveDataManager.Save();
			}
			else if(SaveDataManager.m_PUSH != m_PUSH_ON.isChecked)
			{
				// Push is stored both locally and in the login data, and then sent to the server.
				// Mode 300 keeps the dialog's colliders off until ComManager reports the request
				// has ended, then resumes polling in mode 100.
				if (null != Singleton<SoundManager>.Instance)
				{
					Singleton<SoundManager>.Instance.PlaySE(SoundManager.SEID.SEIDPanelSelect);
				}

				SaveDataManager.m_PUSH = m_PUSH_ON.isChecked;
				ClientData.m_PlayerLogin.push_enable_flag = m_PUSH_ON.isChecked;

				StartCoroutine(Singleton<ComManager>.Instance.PushSettingRequest(m_PUSH_ON.isChecked));
				m_dialog.SetDialogCollidersEnable(false);
				SaveDataManager.Save();
				m_Mode = 300;
			}
			else if(SaveDataManager.m_TALKDIALOG != m_TALK_ON.isChecked)
			{
				SaveDataManager.m_TALKDIALOG = m_TALK_ON.isChecked;
				
				if (null != Singleton<SoundManager>.Instance)
				{
					Singleton<SoundManager>.Instance.PlaySE(SoundManager.SEID.SEIDPanelSelect);
				}

				SaveDataManager.Save();
			}
			else
			{
				// The close request is checked only on frames where no setting differs.
				if (closeRequest)
				{
					m_dialog.Close();
					m_Mode = 200;
				}
			}
			break;

		// No
		case 200:
			// Waits for the dialog to finish closing before closing the menu itself.
			if (m_dialog.dmode == Dialog.DIALOG_MODE.CLOSED)
			{
				Close();
			}
			break;

		// Yes
		case 201:
			// After OK, the menu change has already been requested; this only waits for the
			// matching close request.
			if (closeRequest)
			{
				Close();
			}
			break;
			
			
		// 通信
		case 300:
			if (ComManager.IsEnd())
			{
				m_dialog.SetDialogCollidersEnable(true);
				m_Mode = 100;
			}
			break;
		}
	}
}
