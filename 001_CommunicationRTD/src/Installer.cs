/*
 * Runs the first-launch tutorial scene as a state machine on m_Mode, advanced by one step per
 * frame from Update once BaseUpdate allows it. The player reads a welcome message and taps one of
 * the starter characters; the TouchChara handlers route the tap into SelectChara. The player then
 * confirms a party preview. New-tutorial users go on to enter a name that is registered with the
 * server, while other users have the chosen unit entered through ComManager. Network calls are
 * started in one state and polled with ComManager.IsEnd in the next, and the flow ends by building
 * a tutorial quest and changing scene. Most states share m_Dialog and wait on its button and on
 * its dmode reaching DlgMode0.
 */
using UnityEngine;

public class Installer : UIBase
{
	/// <summary>
	/// Dialog the current state is waiting on. Null tells a state to open its dialog on this frame.
	/// States also compare it by reference against the serialized dialogs to tell which step they
	/// are in.
	/// </summary>
	private Dialog m_Dialog;
	/// <summary>
	/// Kept apart from m_Dialog so that state 500 can poll the rejected-name error while m_Dialog
	/// still holds the name confirmation.
	/// </summary>
	private Dialog m_NgDialog;

	[SerializeField]
	private Dialog m_FirstMsgDialog;
	[SerializeField]
	private Renderer m_FirstMsgChara;

	/// <summary>
	/// Chosen starter index, 0 until a character is tapped. It indexes m_Characters,
	/// m_CharacterBtnScale, m_DefaultCharaTrans, both scale arrays, ClientData.firstPlayerUnit,
	/// GlobalDefines.MainUnitNumber and FIRST_FRIEND_ID, so all of these must line up.
	/// </summary>
	private int m_SelectIndex;
	[SerializeField]
	private GameObject m_SelectRoot;
	[SerializeField]
	private UIPanel m_SelectButton;
	[SerializeField]
	private Dialog m_SelectDialog;
	[SerializeField]
	private TweenColor[] m_Characters;
	[SerializeField]
	private GameObject[] m_SelectChara;

	[SerializeField]
	private Dialog m_PartyDialog;
	[SerializeField]
	private Renderer m_PartySelectNavi;
	[SerializeField]
	private UnitPanel[] m_UnitPanels;
	private MasterDataRTD.UnitData m_FriendUnitData;
	private CommunicationRTD.HelperData m_HelperUnitData;

	/// <summary>
	/// Replaced in Start with each character's starting local position. It is restored before every
	/// "in" animation so repeated plays start from the same spot.
	/// </summary>
	[SerializeField]
	private Vector3[] m_UnitDefaultPosition;
	[SerializeField]
	private UIButtonScale[] m_CharacterBtnScale;
	[SerializeField]
	private Transform[] m_DefaultCharaTrans;
	/// <summary>
	/// Both scale arrays are rebuilt in Awake, so inspector values are discarded.
	/// </summary>
	[SerializeField]
	private Vector3[] m_DefaultCharaScales;
	[SerializeField]
	private Vector3[] m_SelectedCharaScales;
	[SerializeField]
	private Transform m_BgTrans;
	[SerializeField]
	private Transform m_LogoTrans;

	[SerializeField]
	private Dialog m_NameInputMsg;
	[SerializeField]
	private GameObject m_NameInputRoot;
	[SerializeField]
	private Dialog m_NameInputDialog;
	[SerializeField]
	private UILabel m_NameInputField;
	[SerializeField]
	private UILabel m_NameInstLabel;
	[SerializeField]
	private Transform m_NameInputBgTrans;

	private int select_unit_id;
	/// <summary>
	/// Tutorial quest chosen in state 3 or 70 and consumed in state 7.
	/// </summary>
	private int m_quest_id;

	public Installer()
	{
	}

	/// <summary>
	/// Colliders are disabled and animations stopped so no character can be tapped before state 2
	/// turns the colliders on.
	/// </summary>
	private void Awake()
	{
		if (m_SelectChara != null)
		{
			for (int i = 0; i < m_SelectChara.Length; i++)
			{
				m_SelectChara[i].collider.enabled = false;
				m_SelectChara[i].animation.Stop();
			}
		}
		// The selected scale is the default local scale times the UIButtonScale pressed factor on
		// x and y, with z kept. For example, default (1,1,1) with pressed (1.1,1.1,1) gives
		// (1.1,1.1,1). m_DefaultCharaTrans must be at least as long as m_CharacterBtnScale.
		m_SelectedCharaScales = new Vector3[m_CharacterBtnScale.Length];
		m_DefaultCharaScales = new Vector3[m_CharacterBtnScale.Length];
		for (int j = 0; j < m_CharacterBtnScale.Length; j++)
		{
			m_SelectedCharaScales[j] = m_DefaultCharaTrans[j].localScale;
			m_SelectedCharaScales[j].x *= m_CharacterBtnScale[j].pressed.x;
			m_SelectedCharaScales[j].y *= m_CharacterBtnScale[j].pressed.y;
			m_DefaultCharaScales[j] = m_DefaultCharaTrans[j].localScale;
		}
		// On the taller display the background is stretched to 1136 in y, and the logo and the
		// name-input background are moved 88 units apart in opposite directions.
		if (SystemUtility.is_iPhone5_Display())
		{
			Vector3 localScale = m_BgTrans.localScale;
			localScale.y = 1136f;
			m_BgTrans.localScale = localScale;
			Vector3 localPosition = m_LogoTrans.localPosition;
			localPosition.y += 88f;
			m_LogoTrans.localPosition = localPosition;
			localPosition = m_NameInputBgTrans.localPosition;
			localPosition.y -= 88f;
			m_NameInputBgTrans.localPosition = localPosition;
		}
	}

	protected override void Start()
	{
		base.Start();
		m_UnitDefaultPosition = new Vector3[m_SelectChara.Length];
		for (int i = 0; i < m_UnitDefaultPosition.Length; i++)
		{
			Vector3 localPosition = m_SelectChara[i].transform.localPosition;
			m_UnitDefaultPosition[i] = localPosition;
		}
		// Later states call ResidentManager for fades, isEffectEnd and dialog colliders, so the
		// resident scene is loaded here if the manager is missing.
		if (Singleton<ResidentManager>.Instance == null)
		{
			Singleton<SceneManager>.Instance.LoadResident();
		}
	}

	private void Destroy()
	{
		Singleton<UnitIconManager>.Instance.ClearResource(true);
		Singleton<AccessoryIconManager>.Instance.ClearResource(true);
	}

	protected void Update()
	{
		if (!base.BaseUpdate())
		{
			return;
		}
		switch (m_Mode)
		{
		// Runs once. SelectChara(-1) clears every highlight and disables the select button before
		// the selection screen first appears.
		case 0:
			ClientData.ReadyIcons();
			ClientData.CreateDummyPartyInfo();
			SelectChara(-1);
			Singleton<ResidentManager>.Instance.FadeIn((float)GlobalDefines.FadeTime_InTutorial);
			// Icon loading (states 10000 and 10001) runs before the welcome message in state 1. A user who has just
			// finished the tutorial comes back for its farewell (state 200).
			m_Mode = (ClientData.IsGetMainUnit() && ClientData.IsTutorialCompleat()) ? 200 : 10000;
			ResidentManager.SetDialogCollider(false);
			break;
		// Waits for the fade-in to end. The first pass opens the welcome dialog. On Ok, each
		// character is put back at its recorded position and starts its "in" animation.
		case 1:
			if (Singleton<ResidentManager>.Instance.isEffectEnd)
			{
				if (m_Dialog == null)
				{
					m_FirstMsgChara.enabled = true;
					m_Dialog = m_FirstMsgDialog;
					m_Dialog.OpenNoWall();
					m_Dialog.Messages[0].text = GameText.Get(GetTutoMsgKey("INST_WELCOME_500"));
				}
				else if (m_Dialog.button == DlgButton.Ok)
				{
					m_Dialog = null;
					m_FirstMsgChara.enabled = false;
					m_Mode++;
					m_SelectRoot.SetActive(true);
					m_SelectDialog.gameObject.SetActive(false);
					for (int i = 0; i < m_SelectChara.Length; i++)
					{
						m_SelectChara[i].SetActive(true);
						m_SelectChara[i].transform.localPosition = m_UnitDefaultPosition[i];
						m_SelectChara[i].animation.Play(GlobalDefines.FIRST_UNIT_ANIM[i] + "in");
					}
				}
			}
			break;
		case 2:
			// Stays true only when no character animation is still playing, so the selection
			// dialog opens after every "in" animation has ended.
			bool flag = true;
			for (int j = 0; j < m_SelectChara.Length; j++)
			{
				if (m_SelectChara[j].animation.isPlaying)
				{
					flag = false;
					break;
				}
			}
			if (flag)
			{
				if (m_Dialog == null)
				{
					m_Dialog = m_SelectDialog;
					m_Dialog.OpenNoWall();
					for (int k = 0; k < m_SelectChara.Length; k++)
					{
						m_SelectChara[k].collider.enabled = true;
					}
				}
				else if (m_Dialog.button == DlgButton.Ok)
				{
					// Colliders are disabled as soon as Ok is seen, but the state advances only
					// once dmode reaches DlgMode0. Until then this branch repeats on later frames.
					for (int l = 0; l < m_SelectChara.Length; l++)
					{
						m_SelectChara[l].collider.enabled = false;
					}
					if (m_Dialog.dmode == DlgMode.DlgMode0)
					{
						m_Dialog = null;
						for (int m = 0; m < m_SelectChara.Length; m++)
						{
							m_SelectChara[m].animation.Play(GlobalDefines.FIRST_UNIT_ANIM[m] + "out");
						}
						m_Mode++;
						// Only the index is stored under FIRST_UNIT_ID, not the unit number.
						MySharedPrefsCalls_iOS.PutInt("FIRST_UNIT_ID", m_SelectIndex);
						MySharedPrefsCalls_iOS.Commit();
					}
				}
			}
			break;
		// Has three phases. It first waits for the last character's "out" animation before hiding
		// the selection root. It then opens the party preview. Finally it handles Ok or Cancel on
		// that preview.
		case 3:
		{
			if (m_SelectRoot.activeSelf)
			{
				int lastIndex = m_SelectChara.Length - 1;
				if (!m_SelectChara[lastIndex].animation.isPlaying)
				{
					m_SelectRoot.SetActive(false);
				}
			}
			else if (m_Dialog == null)
			{
				m_PartySelectNavi.enabled = true;
				m_Dialog = m_PartyDialog;
				m_Dialog.OpenNoWall();
				m_Dialog.Messages[0].text = GameText.Get(GetTutoMsgKey("INST_OTOMO_CHECK_500"));
				// Builds the starter party for the chosen index, but only panel 0 is shown, with
				// its level and party position hidden. instance_id starts at 1, so slot n gets id
				// n+1.
				for (int n = 0; n < m_UnitPanels.Length; n++)
				{
					MasterDataRTD.UnitData unitData = new MasterDataRTD.UnitData();
					int unitId = ClientData.firstPlayerUnit[m_SelectIndex].ids[n];
					int unitLevel = ClientData.firstPlayerUnit[m_SelectIndex].levels[n];
					unitData.SetLevelData(unitId, unitLevel);
					unitData.instance_id = (ulong)((long)(n + 1));
					if (n == 0)
					{
						m_UnitPanels[n].Setup(unitData, 0, false, false, false, UnitPanel.FUNC.NONE);
						m_UnitPanels[n].level.enabled = false;
						m_UnitPanels[n].partyPosition.enabled = false;
					}
					else
					{
						m_UnitPanels[n].gameObject.SetActive(false);
					}
				}
			}
			else if (m_Dialog.button == DlgButton.Ok)
			{
				// New-tutorial users go to name entry at 50 with quest 80000. All others go to 70,
				// where the quest is chosen.
				if (TitleMenu.GetUserType() == TitleMenu.E_USER_TYPE.NEW_TUTORIAL)
				{
					this.m_quest_id = 80000;
					m_Mode = 50;
				}
				else
				{
					m_Mode = 70;
				}
			}
			else if (m_Dialog.button == DlgButton.Cancel && m_Dialog.dmode == DlgMode.DlgMode0)
			{
				m_Dialog = null;
				m_PartySelectNavi.enabled = false;
				m_Mode--;
				m_SelectRoot.SetActive(true);
				for (int charaIndex = 0; charaIndex < m_SelectChara.Length; charaIndex++)
				{
					m_SelectChara[charaIndex].transform.localPosition = m_UnitDefaultPosition[charaIndex];
					m_SelectChara[charaIndex].animation.Play(GlobalDefines.FIRST_UNIT_ANIM[charaIndex] + "in");
				}
			}
			break;
		}
		// Polls the name registration started in state 53. A rejected name shows an error and
		// waits in 500. On OK, a non-zero user id is stored in the keychain and in SaveDataManager
		// before saving. Any other result resends CreateUUID with the same name and unit,
		// repeating until one of the first two outcomes arrives.
		case 4:
			if (ComManager.IsEnd())
			{
				if (ComManager.m_LastError == CommunicationRTD.PROC_CODE.NG_NAME)
				{
					m_NgDialog = Dialog.Open1B("ER_NG_NAME", "BTN_OK", true);
					m_Mode = 500;
				}
				else if (ComManager.m_LastError == CommunicationRTD.PROC_CODE.OK)
				{
					if (ClientData.m_ComPlayerData != null && ClientData.m_ComPlayerData.user_id != 0u)
					{
						LocalStorage.SetKeyChainItem(GlobalDefines.USERID_KEY, ClientData.m_ComPlayerData.user_id.ToString(), GlobalDefines.APP_NAME);
						SaveDataManager.m_UserID = ClientData.m_ComPlayerData.user_id.ToString();
					}
					SaveDataManager.Save();
					ClientData.ReadyIcons();
					m_Mode++;
				}
				else
				{
					int play_unit_id_sample = GlobalDefines.MainUnitNumber[m_SelectIndex];
					ComManager.CreateUUID(m_NameInputField.text, play_unit_id_sample);
				}
			}
			break;
		// m_Dialog still holds the last dialog left by the path taken, either the name
		// confirmation or the party preview. Once it reaches DlgMode0, the state jumps to 7.
		case 5:
			if (m_Dialog != null && m_Dialog.dmode == DlgMode.DlgMode0)
			{
				m_Mode = 7;
			}
			break;
		case 6:
			if (m_Dialog.button == DlgButton.Ok)
			{
				m_Dialog = null;
				m_Mode++;
			}
			break;
		// SetUpTutorialData reads ClientData.m_SelectedQuest, so it runs after the tutorial quest
		// is set up. The helper it fills in is then passed to party creation before the battle
		// party and the level data request.
		case 7:
		{
			Debug.Log(">Setup TutorialQuest : " + this.m_quest_id.ToString());
			ClientData.LD_SetupTutorialQuest(this.m_quest_id);
			SetUpTutorialData();
			ClientData.CreateUnitPartyFromUnitList(m_HelperUnitData);
			ClientData.CreateBattleParty();
			Singleton<ComManager>.Instance.GetLevelDataMaster(ClientData.m_SelectedQuest.id, false);
			m_Mode++;
			break;
		}
		// Orders the quest only after the level data request finishes.
		case 8:
			if (ComManager.IsEnd())
			{
				Singleton<ComManager>.Instance.OrderQuest(ClientData.m_SelectedQuest.id, 0u, 0);
				m_Mode++;
			}
			break;
		// After the order finishes, new-tutorial users fade straight to the game scene through
		// state 10. Everyone else first goes through the 90–92 sequence.
		case 9:
			if (ComManager.IsEnd())
			{
				SaveDataManager.SaveLastEnemyInfo();
				if (TitleMenu.GetUserType() == TitleMenu.E_USER_TYPE.NEW_TUTORIAL)
				{
					Singleton<ResidentManager>.Instance.FadeOut((float)GlobalDefines.FadeTime_ToQuest, false);
					m_Mode++;
				}
				else
				{
					m_Mode = 90;
				}
			}
			break;
		// Both paths end here. State 92 also sets 10 after its own fade.
		case 10:
			if (Singleton<ResidentManager>.Instance.isEffectEnd)
			{
				SceneManager.ChangeScene(GlobalDefines.SCENE_INDEX.MAIN_GAME, false);
			}
			break;
		// Waits for the party preview to reach DlgMode0, then shows the name instruction message.
		// Ok on that message clears the input field and moves to 51.
		case 50:
			if (m_Dialog == m_PartyDialog)
			{
				if (m_Dialog.dmode == DlgMode.DlgMode0)
				{
					m_NameInputMsg.gameObject.SetActive(true);
					m_Dialog = m_NameInputMsg;
					m_NameInstLabel.text = GameText.Get("INST_FIRST_500");
					m_Dialog.OpenNoWall();
				}
			}
			else if (m_Dialog.button == DlgButton.Ok)
			{
				m_NameInputField.text = string.Empty;
				m_Mode++;
			}
			break;
		// Entered from 50 with the instruction message, or from 53, 60 and 500 with m_Dialog null.
		// Null opens the input dialog at once. The message first has to reach DlgMode0.
		case 51:
			if (m_Dialog == m_NameInputMsg || m_Dialog == null)
			{
				if (m_Dialog == null || m_Dialog.dmode == DlgMode.DlgMode0)
				{
					m_NameInputMsg.gameObject.SetActive(false);
					m_NameInputRoot.SetActive(true);
					m_Dialog = m_NameInputDialog;
					m_Dialog.OpenNoWall();
				}
			}
			else if (m_Dialog.button == DlgButton.Ok)
			{
				m_Mode++;
			}
			break;
		// An empty name goes to the error at 60. Any other name goes to the confirmation at 53.
		case 52:
			if (m_Dialog.dmode == DlgMode.DlgMode0)
			{
				if (m_NameInputField.text.Length > 0)
				{
					m_Mode++;
				}
				else
				{
					m_Mode = 60;
				}
			}
			break;
		// The first pass opens a confirmation with the typed name formatted in. Ok creates the API
		// token and requests the UUID with the name and the chosen main unit number, then hands
		// off to state 4 for polling. Cancel clears m_Dialog and returns to 51.
		case 53:
			if (m_Dialog == m_NameInputDialog)
			{
				string text = string.Format(GameText.Get("INST_NAME_CHECK"), m_NameInputField.text);
				m_Dialog = Dialog.Open2B_Direct(text, "BTN_OK", "BTN_CANCEL", true);
			}
			else if (m_Dialog.button == DlgButton.Ok)
			{
				ComManager.CreateAPIToken();
				this.select_unit_id = GlobalDefines.MainUnitNumber[m_SelectIndex];
				ComManager.CreateUUID(m_NameInputField.text, this.select_unit_id);
				m_Mode = 4;
			}
			else if (m_Dialog.button == DlgButton.Cancel)
			{
				m_Dialog = null;
				m_Mode = 51;
			}
			break;
		// Waits for the input dialog to reach DlgMode0 before showing the error. Ok returns to 51
		// with m_Dialog null so the input reopens.
		case 60:
			if (m_Dialog.dmode == DlgMode.DlgMode0)
			{
				m_Dialog = Dialog.Open1B("INST_NAME_ERROR", "BTN_OK", true);
			}
			else if (m_Dialog.button == DlgButton.Ok)
			{
				m_Dialog = null;
				m_Mode = 51;
			}
			break;
		// Old users get a quest that depends on the starter index, and indexes outside 0–3 get the
		// same quest as index 1. All other users get 80000.
		case 70:
		{
			if (ClientData.IsOldUser())
			{
				Debug.LogWarning(">OLD USER TUTORIAL.");
				switch (m_SelectIndex)
				{
				case 0:
					this.m_quest_id = 80007;
					break;
				case 1:
					this.m_quest_id = 80003;
					break;
				case 2:
					this.m_quest_id = 80008;
					break;
				case 3:
					this.m_quest_id = 80006;
					break;
				default:
					this.m_quest_id = 80003;
					break;
				}
			}
			else
			{
				this.m_quest_id = 80000;
			}
			this.select_unit_id = GlobalDefines.MainUnitNumber[m_SelectIndex];
			Singleton<ComManager>.Instance.EntryTutorialUnit(this.select_unit_id);
			m_Mode++;
			break;
		}
		// A failed entry sets m_Mode back to 70, which sends the request again. Success starts the
		// unit fetch coroutine and moves to 80.
		case 71:
			if (ComManager.IsEnd())
			{
				Debug.LogWarning(">CHECK : " + m_Mode.ToString());
				if (ComManager.m_LastError == CommunicationRTD.PROC_CODE.OK)
				{
					StartCoroutine(Singleton<ComManager>.Instance.GetUnits());
					m_Mode = 80;
				}
				else
				{
					m_Mode = 70;
				}
			}
			break;
		// On success the flow joins state 5. An error leaves m_Mode at 80, so the check repeats on
		// later frames.
		case 80:
			if (ComManager.IsEnd())
			{
				Debug.LogWarning(">CHECK : " + m_Mode.ToString());
				if (ComManager.m_LastError == CommunicationRTD.PROC_CODE.OK)
				{
					m_Mode = 5;
				}
				else
				{
					Debug.LogError(">Error!!!!!");
				}
			}
			break;
		// Fades to black, plays a talk sequence in 91, and in 92 starts the final fade and jumps
		// to 10.
		case 90:
			if (ComManager.IsEnd())
			{
				Debug.LogWarning(">CHECK : " + m_Mode.ToString());
				Singleton<ResidentManager>.Instance.FadeOutColor(1f, Color.black, false);
				m_Mode++;
			}
			break;
		case 91:
			if (Singleton<ResidentManager>.Instance.isEffectEnd)
			{
				Debug.LogWarning(">CHECK : " + m_Mode.ToString());
				Singleton<UITalkManager>.Instance.Play(20050u, true);
				m_Mode++;
			}
			break;
		case 92:
			if (Singleton<UITalkManager>.Instance.IsEnd())
			{
				Singleton<ResidentManager>.Instance.FadeOutColor((float)GlobalDefines.FadeTime_ToQuest, Color.black, true);
				m_Mode = 10;
			}
			break;
		// Shows the battle-result message and starts a progress notification. State 101 changes
		// scene only when both the fade and that notification have finished.
		case 100:
			if (m_Dialog == null)
			{
				m_Dialog = m_FirstMsgDialog;
				m_Dialog.OpenNoWall();
				m_Dialog.Messages[0].text = GameText.Get("INST_BATTLE_RESULT");
				StartCoroutine(Singleton<ComManager>.Instance.NotifyTutorialProgress(12));
			}
			else if (m_Dialog.button == DlgButton.Ok)
			{
				Singleton<ResidentManager>.Instance.FadeOut((float)GlobalDefines.FadeTime_ToGacha, false);
				m_Mode++;
			}
			break;
		case 101:
			if (Singleton<ResidentManager>.Instance.isEffectEnd && ComManager.IsEnd())
			{
				MMGachaCommon.RESULT_MODE = false;
				SceneManager.ChangeScene(GlobalDefines.SCENE_INDEX.MAIN_MENU, false);
			}
			break;
		// Farewell for users who reach state 0 with a main unit and a finished tutorial. It has
		// the same shape as 100, with a different message and progress value.
		case 200:
			if (m_Dialog == null)
			{
				m_Dialog = m_FirstMsgDialog;
				m_Dialog.OpenNoWall();
				m_Dialog.Messages[0].text = GameText.Get("INST_GOOD_LUCK");
				StartCoroutine(Singleton<ComManager>.Instance.NotifyTutorialProgress(13));
			}
			else if (m_Dialog.button == DlgButton.Ok)
			{
				Singleton<ResidentManager>.Instance.FadeOut((float)GlobalDefines.FadeTime_ToTutorial, false);
				m_Mode++;
			}
			break;
		case 201:
			if (Singleton<ResidentManager>.Instance.isEffectEnd && ComManager.IsEnd())
			{
				SceneManager.ChangeScene(GlobalDefines.SCENE_INDEX.MAIN_MENU, false);
			}
			break;
		// Any button, plus dmode DlgMode0, returns to name input. m_Dialog is cleared so state 51
		// opens the input dialog directly.
		case 500:
			if (m_NgDialog.button != DlgButton.None && m_NgDialog.dmode == DlgMode.DlgMode0)
			{
				m_Dialog = null;
				m_Mode = 51;
			}
			break;
		case 501:
			if (Singleton<ResidentManager>.Instance.isEffectEnd)
			{
				SceneManager.ChangeScene(GlobalDefines.SCENE_INDEX.TITLE, false);
			}
			break;
		// Requests the friend unit icons once, then waits in 10001 until loading ends before the
		// welcome in state 1.
		case 10000:
			Singleton<IconAssetBundleManager>.Instance.SetRequestUnitIconByFirstFriends();
			m_Mode++;
			break;
		case 10001:
			if (!Singleton<IconAssetBundleManager>.Instance.IsLoading())
			{
				m_Mode = 1;
			}
			break;
		}
	}

	/// <summary>
	/// Fixed-index entry point into SelectChara, one for each starter character. The index must be
	/// within every per-character array.
	/// </summary>
	private void TouchChara_0()
	{
		SelectChara(0);
	}

	private void TouchChara_1()
	{
		SelectChara(1);
	}

	private void TouchChara_2()
	{
		SelectChara(2);
	}

	private void TouchChara_3()
	{
		SelectChara(3);
	}

	/// <summary>
	/// A negative id clears every highlight, disables the select button and shows the choose
	/// prompt. A tap is honoured only in state 2. It removes the previous highlight by stopping its
	/// color tween, re-enabling press scaling and restoring the default scale. It then enlarges the
	/// new character with press scaling off so it stays large. The message joins two keys: for id 2
	/// for a new user, "INST_CHAR_2_500_NEW" followed by "INST_CHAR_CHECK_500_NEW".
	/// </summary>
	private void SelectChara(int id)
	{
		if (id >= 0)
		{
			if (m_Mode == 2)
			{
				if (m_SelectIndex >= 0)
				{
					m_Characters[m_SelectIndex].enabled = false;
					// Resetting the color to the tween's from value keeps a stopped tween from
					// leaving the character partly tinted.
					TweenColor component = m_Characters[m_SelectIndex].GetComponent<TweenColor>();
					if (component != null)
					{
						m_Characters[m_SelectIndex].color = component.from;
					}
				}
				m_CharacterBtnScale[m_SelectIndex].enabled = true;
				m_DefaultCharaTrans[m_SelectIndex].localScale = m_DefaultCharaScales[m_SelectIndex];
				m_SelectIndex = id;
				m_Characters[m_SelectIndex].enabled = true;
				m_CharacterBtnScale[m_SelectIndex].enabled = false;
				m_DefaultCharaTrans[m_SelectIndex].localScale = m_SelectedCharaScales[m_SelectIndex];
				m_SelectButton.enabled = true;
				m_SelectButton.gameObject.collider.enabled = true;
				string charaMessage = GameText.Get(GetTutoMsgKey("INST_CHAR_" + m_SelectIndex.ToString() + "_500"));
				charaMessage += GameText.Get(GetTutoMsgKey("INST_CHAR_CHECK_500"));
				m_SelectDialog.Messages[0].text = charaMessage;
				Installer.PlaySE_SELECT();
			}
		}
		else
		{
			for (int i = 0; i < m_Characters.Length; i++)
			{
				m_Characters[i].enabled = false;
			}
			m_SelectButton.enabled = false;
			m_SelectButton.gameObject.collider.enabled = false;
			string selectMessage = GameText.Get(GetTutoMsgKey("INST_CHAR_SELECT_500"));
			m_SelectDialog.Messages[0].text = selectMessage;
		}
	}

	private void SetCharaActive(int id, bool flag)
	{
		m_Characters[id].gameObject.active = true;
		m_SelectChara[id].SetActive(true);
	}

	/// <summary>
	/// When the selected quest has a positive h_id, the helper uses the quest's helper unit and
	/// level. Otherwise it uses the fixed first friend for the chosen starter at level 20.
	/// m_FriendUnitData is then built from the same id and level.
	/// </summary>
	private void SetUpTutorialData()
	{
		MasterDataRTD.QuestMaster selectedQuest = ClientData.m_SelectedQuest;
		m_HelperUnitData = new CommunicationRTD.HelperData();
		if (selectedQuest != null && 0 < selectedQuest.h_id)
		{
			m_HelperUnitData.user_id = 0u;
			m_HelperUnitData.user_name = "EventHelper";
			m_HelperUnitData.rank = 1;
			m_HelperUnitData.friend = false;
			m_HelperUnitData.friend_point = false;
			m_HelperUnitData.unit_id = selectedQuest.h_id;
			m_HelperUnitData.unit_level = selectedQuest.h_lv;
			m_HelperUnitData.unit_bonus_life = 0;
			m_HelperUnitData.unit_bonus_attack = 0;
			m_HelperUnitData.unit_bonus_heal = 0;
		}
		else
		{
			Debug.LogWarning(">CHECK_01");
			m_HelperUnitData.user_id = 0u;
			m_HelperUnitData.user_name = "FIRST_FRIEND";
			m_HelperUnitData.rank = 1;
			m_HelperUnitData.unit_id = GlobalDefines.FIRST_FRIEND_ID[m_SelectIndex];
			m_HelperUnitData.unit_level = 20;
		}
		m_FriendUnitData = new MasterDataRTD.UnitData();
		m_FriendUnitData.SetLevelData(m_HelperUnitData.unit_id, m_HelperUnitData.unit_level);
	}

	/// <summary>
	/// Adds "_OLD" for old users or the old tutorial type, and "_NEW" otherwise. For example,
	/// "INST_WELCOME_500" becomes "INST_WELCOME_500_NEW".
	/// </summary>
	private string GetTutoMsgKey(string str_key)
	{
		if (ClientData.IsOldUser() || TitleMenu.GetUserType() == TitleMenu.E_USER_TYPE.OLD_TUTORIAL)
		{
			str_key += "_OLD";
		}
		else
		{
			str_key += "_NEW";
		}
		return str_key;
	}
}
