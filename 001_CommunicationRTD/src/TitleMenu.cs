using System.Collections;
using UnityEngine;

/// <summary>
/// The title scene. It brings up the resident objects if the game starts here, takes the latest
/// common texts from the server, shows the title banner they name and waits for a tap. Then it
/// decides who plays: with no account on this device the player is new and goes to the first-run
/// tutorial (the Installer scene), which creates the account. With an account, the user is
/// authorized first; a user that has not received the main unit of the tutorial yet goes to the
/// tutorial as an existing user, everyone else goes to the main menu, whose login step takes over
/// from there.
/// </summary>
public class TitleMenu : UIBase
{
	/// <summary>
	/// How the tutorial treats the player: NEW_TUTORIAL for a player without an account (the
	/// tutorial creates it), OLD_TUTORIAL for an account that has not been through it yet.
	/// </summary>
	public enum E_USER_TYPE
	{
		NEW_TUTORIAL = 0,
		OLD_TUTORIAL,
	}

	private static E_USER_TYPE s_UserType = E_USER_TYPE.NEW_TUTORIAL;

	[SerializeField]
	private float m_FadeTime = 0.5f;

	private bool m_ComTextEnd;
	private bool m_StartRequest;
	private Dialog m_Dialog;

	/// <summary>
	/// The user type the title decided on the last start.
	/// </summary>
	public static E_USER_TYPE GetUserType()
	{
		return s_UserType;
	}

	protected override void Start()
	{
		base.Start();
		m_ComTextEnd = false;
		m_StartRequest = false;
		m_Dialog = null;
		if (Singleton<ResidentManager>.Instance == null)
		{
			Singleton<SceneManager>.Instance.LoadResident();
		}
	}

	/// <summary>
	/// Start button of the title screen; a tap anywhere does the same.
	/// </summary>
	public void OnButton_Start()
	{
		m_StartRequest = true;
	}

	protected void Update()
	{
		if (!base.BaseUpdate())
		{
			return;
		}
		switch (m_Mode)
		{
		case 0:
			ResidentManager.SetDialogCollider(false);
			if (Singleton<SoundManager>.Instance != null)
			{
				Singleton<SoundManager>.Instance.PlayBGM(SoundManager.BGMID.BGMIDTitle);
			}
			Singleton<ResidentManager>.Instance.FadeIn(m_FadeTime);
			StartCoroutine(ComTextDownLoad());
			m_Mode++;
			break;
		case 1:
			// The tap is taken only after the fade-in and once the common texts are in, since
			// the authorization reads its time-out from them.
			if (m_ComTextEnd && Singleton<ResidentManager>.Instance.isEffectEnd)
			{
				// The title banner that the common texts name: its image is downloaded, and the banner slides in
				// once it is there.
				BannerManager banner = Singleton<BannerManager>.Instance;
				if (banner != null && banner.CheckShowTitleBanner())
				{
					banner.DownloadBannerImage();
					banner.OpenBanner();
				}
				m_StartRequest = false;
				m_Mode++;
			}
			break;
		case 2:
			if (m_StartRequest || Singleton<InputHelper>.Instance.TouchBegin())
			{
				m_StartRequest = false;
				UIBase.PlaySE_OK();
				if (ComManager.GetUUID() == null)
				{
					Debug.Log(">Title : new user");
					s_UserType = E_USER_TYPE.NEW_TUTORIAL;
					m_Mode = 100;
				}
				else
				{
					StartCoroutine(Singleton<ComManager>.Instance.FirstAuthorizeUser());
					m_Mode = 10;
				}
			}
			break;
		case 10:
			// BaseUpdate lets this run only once the authorization has ended.
			if (ComManager.m_LastError == CommunicationRTD.PROC_CODE.OK)
			{
				if (ClientData.IsGetMainUnit())
				{
					Debug.Log(">Title : user " + ClientData.m_ComPlayerData.user_id.ToString());
					m_Mode = 200;
					// A quest left in the middle (the battle's restore save) is resumed: its party and helper and its
					// quest are set up again, the server's battle info fetched, and the battle scene loaded instead of
					// the main menu.
					SaveDataManager.LoadFuncGameRestore();
					if (SaveDataManager.CheckGameRestoreActive())
					{
						Debug.Log(">Title : resume quest " + SaveDataManager.m_GameRestore.m_QuestID.ToString());
						MainMenu.m_HelperData = SaveDataManager.m_GameRestore.m_MemberHelper;
						ClientData.CreateUnitPartyFromUnitList(MainMenu.m_HelperData, SaveDataManager.m_GameRestore.m_MemberData);
						ClientData.mb_AccessoryOpened = SaveDataManager.m_GameRestore.m_PreAccessoryFlag;
						ClientData.LD_SetupRestoreQuest(SaveDataManager.m_GameRestore.m_QuestID);
						StartCoroutine(Singleton<ComManager>.Instance.GetQuestInfo());
						m_Mode = 400;
					}
				}
				else
				{
					Debug.Log(">Title : user " + ClientData.m_ComPlayerData.user_id.ToString() + " before the tutorial");
					s_UserType = E_USER_TYPE.OLD_TUTORIAL;
					m_Mode = 100;
				}
			}
			else
			{
				m_Dialog = Dialog.OpenNetError("ER_RETRY", "BTN_RECON");
				m_Mode = 11;
			}
			break;
		case 11:
			if (m_Dialog == null || m_Dialog.button != DlgButton.None)
			{
				m_Dialog = null;
				StartCoroutine(Singleton<ComManager>.Instance.FirstAuthorizeUser());
				m_Mode = 10;
			}
			break;
		case 100:
			Singleton<ResidentManager>.Instance.FadeOut(m_FadeTime, false);
			m_Mode++;
			break;
		case 101:
			if (Singleton<ResidentManager>.Instance.isEffectEnd)
			{
				SceneManager.ChangeScene(GlobalDefines.SCENE_INDEX.TUTORIAL, false);
				m_Mode = 300;
			}
			break;
		case 200:
			Singleton<ResidentManager>.Instance.FadeOut(m_FadeTime, false);
			m_Mode++;
			break;
		case 201:
			if (Singleton<ResidentManager>.Instance.isEffectEnd)
			{
				SceneManager.ChangeScene(GlobalDefines.SCENE_INDEX.MAIN_MENU, false);
				m_Mode = 300;
			}
			break;
		case 300:
			// シーン切り替え待ち
			break;
		case 400:
			if (ComManager.IsEnd())
			{
				Singleton<ResidentManager>.Instance.FadeOut(m_FadeTime, false);
				m_Mode++;
			}
			break;
		case 401:
			if (Singleton<ResidentManager>.Instance.isEffectEnd)
			{
				SceneManager.ChangeScene(GlobalDefines.SCENE_INDEX.MAIN_GAME, false);
				m_Mode = 300;
			}
			break;
		}
	}

	private IEnumerator ComTextDownLoad()
	{
		yield return StartCoroutine(Singleton<ResidentManager>.Instance.ComTextDownLoad());
		m_ComTextEnd = true;
	}
}
