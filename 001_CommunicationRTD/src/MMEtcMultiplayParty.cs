/*
 * Runs a party confirmation screen shown before a quest starts. Update is a state machine on
 * m_Mode. It first fills the screen through Setting, then waits for the open effect, then handles
 * taps, long presses and close requests. Tapping "Button" starts the launch chain (modes 200–302):
 * it sets quest bonus flags, loads level data, builds the battle party, fades out, saves units
 * through FormUnits and changes to the game scene. Information pages switch across several frames:
 * m_OutAnimationObject and m_InAnimationObject hold the page transition in progress, and the tail
 * of Update moves it forward. SetPartyMember writes a chosen unit into slot m_SelectNo, which a
 * tap on that slot set earlier.
 */
using UnityEngine;
using System.Collections.Generic;


public class MMEtcMultiplayParty : UIMenuCtrl
{

	/// <summary>
	/// Publishes this screen through the static Instance so other menus can reach it, for example
	/// to call SetPartyMember.
	/// </summary>
	private void Awake()
	{
		Instance = this;
	}

	/// <summary>
	/// Clears Instance so it does not keep pointing at a destroyed object.
	/// </summary>
	private void OnDestroy() {
		Instance = null;
	}

	// Use this for initialization
	protected override void Start() {
		base.Start();
	}

	// リセット
	public override void Reset() {
		base.Reset();
		// メニュールート
		m_MyMode = UIMainMenu.MENU_MODE.ETC_MULTIPLAY_PARTY;
		m_BackMode = UIMainMenu.MENU_MODE.ETC_MULTIPLAY_MENU;
		// パネル初期化
		m_TitleKey      = "MT_MULTI_PARTY";
		m_UnderMessageKey = "MS_MULTI_PARTY";
		m_HelpKey         = "MH_MULTI_PARTY";
		// With the selection cleared, the detail branch of case 101 depends on case 100 setting
		// m_SelectedPanel again before the dialog opens.
		m_SelectedPanel = null;
	}

	//
	// 更新
	//
	protected void Update() {
		// When BaseUpdate returns false, the whole frame is skipped, including the page-transition
		// tail below.
		if (BaseUpdate() == false) return;
		switch (m_Mode) {
		case 0:
			// A flag left set by another screen is cleared here, and the unit sort type is
			// reapplied before the labels and panels are rebuilt.
			if (MMUnitPartyList.QUEST_CONFIRM_MODE_6)
			{
				MMUnitPartyList.QUEST_CONFIRM_MODE_6 = false;
				MMUnitPartyList.mb_SelectEmptyMember = false;
				ClientData.UnitSortCurType();
			}
			// 初期化
			Setting();
			m_Mode++;
			break;

		case 1:
			// メニュー演出優先
			if (m_CloseMenuCount == 0) {
				// UI起動
				Open();
				// モード調整
				m_Mode = 2;
			}
			break;

		case 2:
			// 開くエフェクト待機
			if (openRequest == false) {
				menuActive = true;
				m_Mode = 100;
			}
			break;

		case 100:
			if (isClick == true) {
				{
					UnitPanel unitPanel = lastHitGO.GetComponent<UnitPanel>();
					if (null != unitPanel) {
						// Maps the tapped icon's object name to a party slot 0–3. Any other name
						// on a UnitPanel falls back to slot 0.
						switch (lastHitObjName) {
						case "unitIcon_01": m_SelectNo = 0; break;
						case "unitIcon_02": m_SelectNo = 1; break;
						case "unitIcon_03": m_SelectNo = 2; break;
						case "unitIcon_04": m_SelectNo = 3; break;
						default:
							m_SelectNo = 0;
							break;
						}

						//ユニットのソートを現在のモードに更新しておく
						ClientData.SortUnit(ClientData.m_UnitSortKind);

						// Opens the shared unit dialog for the tapped unit and relabels its select
						// button. Mode 101 then polls that dialog's buttons instead of this
						// screen's.
						MainMenu.Instance.m_DialogUnitMenu.SetActive(true);
						MainMenu.Instance.m_DialogUnitMenu.Open(unitPanel.unit);
						MainMenu.Instance.m_DialogUnitMenu.m_SelectName.text = GameText.Get("DIALOG_CHANGE");
						MainMenu.Instance.m_DialogUnitMenu.m_SelectName.color = Color.white;
						MainMenu.Instance.m_DialogUnitMenu.m_SelectSprite.color = Color.white;
						m_SelectedPanel = unitPanel;
						m_Mode = 101;
					}
					else if (lastHitObjName == "Button") {
						UIBase.PlaySE_OK();
						m_Mode = 200;
					}
					// Works only when no page transition is running. It advances the page with
					// wraparound: with 5 pages, index 4 becomes 5, which is not below the length,
					// so it resets to 0.
					if (lastHitObjName == "Button_sort" && m_OutAnimationObject == null && m_InAnimationObject == null) {
						int Prev = m_NowInfomationPage;
						m_NowInfomationPage++;
						if (m_InfomationPages.Length <= m_NowInfomationPage) {
							m_NowInfomationPage = 0;
						}
						m_PageLabel.text = GameText.Get(m_PageLabelNames[m_NowInfomationPage]);
						if (m_OutAnimationObject != null) {
							m_OutAnimationObject.SetActiveRecursively(false);
							m_OutAnimationObject = null;
						}
						if (m_InfomationPages != null) {
							// Plays "UI_out" on the page being left and records it. The tail of
							// Update shows the new page once this animation stops, and mode 800
							// blocks input until the incoming page finishes.
							for (var i = 0; i < m_InfomationPages.Length; i++) {
								if (i == Prev) {
									m_InfomationPages[i].animation.Play("UI_out");
									m_OutAnimationObject = m_InfomationPages[i];
								}
							}
						}
						UIBase.PlaySE_SELECT();
						m_Mode = 800;
					}
					// Jumps straight to page 4, the index this code treats as the challenge page.
					// If page 4 is already showing, only the select sound plays.
					if (lastHitObjName == "Button_challenge" && m_OutAnimationObject == null && m_InAnimationObject == null) {
						if (m_NowInfomationPage != 4) {
							int Prev = m_NowInfomationPage;
							m_NowInfomationPage = 4;
							m_PageLabel.text = GameText.Get(m_PageLabelNames[4]);
							if (m_OutAnimationObject != null) {
								m_OutAnimationObject.SetActiveRecursively(false);
								m_OutAnimationObject = null;
							}
							if (m_InfomationPages != null) {
								for (var i = 0; i < m_InfomationPages.Length; i++) {
									if (i == Prev) {
										m_InfomationPages[i].animation.Play("UI_out");
										m_OutAnimationObject = m_InfomationPages[i];
									}
								}
							}
							m_Mode = 800;
						}
						UIBase.PlaySE_SELECT();
					}
					// Consumes the click so it is not handled again next frame.
					ResetButton();
				}
			}
			else if (isLongPress == true) {
				// While the dialog collider is enabled, long presses are discarded so a press
				// behind an open dialog does nothing.
				if (Singleton<ResidentManager>.Instance.m_DialogCollider.enabled == true) {
					ResetButton();
					break;
				}
				// A long press on a unit panel opens its detail view. Mode then becomes 102
				// whether or not a panel was hit, and 102 only moves on when a close request
				// arrives.
				if (null != longPressButton) {
					UnitPanel unitPanel = longPressedGO.GetComponent<UnitPanel>();
					if (null != unitPanel) {
						MMUnitDetail.SetUnitData(unitPanel.unit);
						parentUI.SendMessage("UnitDetail");
						mb_ReturnUnitDetail = true;
					}
				}
				ResetButton();
				m_Mode = 102;
			}
			else if (closeRequest == true) {
				// When the screen closes toward the party list or unit detail, it closes at once.
				// Otherwise FormUnits runs first, and mode 102 waits for that request to end
				// before closing.
				if (MainMenu.Instance.Check_CurScene(UIMainMenu.MENU_MODE.UNIT_PARTY_LIST) || MainMenu.Instance.Check_CurScene(UIMainMenu.MENU_MODE.UNIT_DETAIL))
				{
					Close(true);
				}
				else {
					StartCoroutine(Singleton<ComManager>.Instance.FormUnits());
					m_Mode = 102;
				}
			}
			else if (MainMenu.Instance.UpdateLoginReset() == false) {
				MainMenu.Instance.UpdateQuestListReset();
			}
			break;

		case 101:
			// Any dialog button closes and resets the dialog. "Button_sele_fav" switches to the
			// party list with QUEST_CONFIRM_MODE set, so the chosen unit can later be placed
			// through SetPartyMember.
			if (MainMenu.Instance.m_DialogUnitMenu.isClick == true) {
				if (MainMenu.Instance.m_DialogUnitMenu.lastHitObjName == "Button_sele_fav") {
					//選択時のソートモードを変更
					ClientData.SortUnit(ClientData.m_UnitSortKind);

					MMUnitPartyList.QUEST_CONFIRM_MODE = true;
					MMUnitPartyList.QUEST_CONFIRM_MODE_6 = false;
					MMUnitPartyList.mb_SelectEmptyMember = false;
					MainMenu.Instance.ChangeMenu(UIMainMenu.MENU_MODE.UNIT_PARTY_LIST, false);
					m_Mode = 100;
				}
				else if (MainMenu.Instance.m_DialogUnitMenu.lastHitObjName == "Button_detail") {
					// Uses the panel stored in case 100. Reaching this line with m_SelectedPanel
					// null would throw.
					MMUnitDetail.SetUnitData(m_SelectedPanel.unit);
					parentUI.SendMessage("UnitDetail");
					m_Mode = 102;
				}
				else if (MainMenu.Instance.m_DialogUnitMenu.lastHitObjName == "Button_close") {
					m_Mode = 100;
					Singleton<SoundManager>.Instance.PlaySE(SoundManager.SEID.SEIDButtonOK);
				}
				MainMenu.Instance.m_DialogUnitMenu.Close();
				MainMenu.Instance.m_DialogUnitMenu.Reset();
			}
			else if (closeRequest == true) {
				if (MainMenu.Instance.Check_CurScene(UIMainMenu.MENU_MODE.UNIT_PARTY_LIST) || MainMenu.Instance.Check_CurScene(UIMainMenu.MENU_MODE.UNIT_DETAIL))
				{
					Close(true);
				}
				else {
					StartCoroutine(Singleton<ComManager>.Instance.FormUnits());
					m_Mode = 102;
				}
			}
			// Clears this screen's button state every frame while the dialog is up, so taps behind
			// the dialog are dropped.
			ResetButton();
			break;

		case 102:
			// Closes only after the pending ComManager request (such as FormUnits) has ended.
			if (closeRequest == true) {
				// 終了待機
				if (ComManager.IsEnd() == true) {
					Close(true);
				}
			}
			break;
		// --- 選択音ウエイト付き終了リクエスト ---
		case 200:
			// Copies the selected quest into ClientData and refreshes the quest activity check
			// before its attribute is read.
			ClientData.m_SelectedQuest = MainMenu.m_SelectedQuest;

			//開始前に、クエストのフラグから、属性を一時的に取得して切り替える
			UtilQuest.QuestActiveCheckUpdate(true);
			
			int k = UtilQuest.GetQuestAttribute(MainMenu.m_SelectedQuest.id);

			// All five bonus flags are cleared first so a bonus from an earlier quest does not
			// carry over. The switch then sets at most one: for example, GOLD sets only
			// m_DoubleMoney, and an attribute matching no case leaves all five false.
			ClientData.m_StaminaHalf = false;
			ClientData.m_DoubleMoney = false;
			ClientData.m_DoubleExp = false;
			ClientData.m_DoubleSoul = false;

			ClientData.m_DoubleDrop = false;

			//属性を反映
			switch (k){
				case (int)QUEST_ATTRIBUTE.HP_HALF : //0.5倍
					ClientData.m_StaminaHalf = true;
					break;
				case (int)QUEST_ATTRIBUTE.GOLD	: //金2倍

					ClientData.m_DoubleMoney = true;
					break;
				case (int)QUEST_ATTRIBUTE.EXP	: //経験値2倍
					ClientData.m_DoubleExp = true;
					break;
				case (int)QUEST_ATTRIBUTE.SOUL	: //魂2倍
					ClientData.m_DoubleSoul = true;
					break;
				case (int)QUEST_ATTRIBUTE.DROP: //ドロップ2倍
					ClientData.m_DoubleDrop = true;
					break;
			}

			// Requests the quest's level data. Mode 201 waits until ComManager reports the request
			// has ended.
			Singleton<ComManager>.Instance.GetLevelDataMaster(MainMenu.m_SelectedQuest.id);
			m_Mode++;
			break;
		case 201:
			if (ComManager.IsEnd() == true) {
				// Builds the battle party and sets up the chosen quest only after the level data
				// request has ended. Mode 202 then waits for ComManager again and checks the last
				// return code.
				ClientData.CreateBattleParty();
				ClientData.SetupChooseQuest();
				MainMenu.Instance.DisplayHeader();
				m_Mode++;
			}
			break;
		case 202:
			if (ComManager.IsEnd() == true) {
				// DONE starts the fade to the quest. Any other code shows the "DLG_QNA" dialog,
				// and mode 203 then waits for any button before switching the area menu and
				// closing.
				if (ComManager.GetReturnCode() == ComManager.RETURN_CODE.DONE) {
					Singleton<ResidentManager>.Instance.FadeOut(GlobalDefines.FadeTime_ToQuest);
					m_Mode = 300;
				}
				else {
					m_dialog = Dialog.Open1B("DLG_QNA", "BTN_OK");
					m_Mode = 203;
				}
			}
			break;
		case 203:
			if (m_dialog.button != Dialog.BUTTON.NONE) {
				MainMenu.Instance.AreaMenuSwitch();
				WaitClose();
			}
			break;
		case 400:
			// OKは常時動作
			if (m_dialog.button != Dialog.BUTTON.NONE) {
				MainMenu.m_ForceBack = true;
				WaitClose();
			}
			break;
		// --- フェイドアウト待機 ---
		case 300:
			// Unit saving through FormUnits starts only after the fade-out effect has ended. Mode
			// 301 waits for that request and mode 302 rechecks the effect before the scene
			// changes.
			if (Singleton<ResidentManager>.Instance.isEffectEnd) {
				StartCoroutine(Singleton<ComManager>.Instance.FormUnits());
				m_Mode++;
			}
			break;
		case 301:
			// 終了待機(Unit)
			if (ComManager.IsEnd()) {
				m_Mode++;
			}
			break;
		case 302:
			// フェイド終了チェック
			if (Singleton<ResidentManager>.Instance.isEffectEnd) {
				// Marks the player as battling, clears the quest's new flag, clears the quest
				// hierarchy and last enemy info, and then loads the main game scene.
				ClientData.m_Battling = true;
				ClientData.SetQuestNewFlag(MainMenu.m_SelectedQuest.flag_no, false);
				// 起動
				ClientData.QuestHierarchyClear(); // 階層クリア（毎回クリア）
				ClientData.m_LastGetEnemyInfo = null;
				SceneManager.ChangeScene(GlobalDefines.SCENE_INDEX.MAIN_GAME);
			}
			break;
		}

		// Second half of a page switch. When the outgoing page stops animating, it is hidden and
		// the page at m_NowInfomationPage is shown with "UI_in". On a page named "Challenge", each
		// clear sprite whose challenge flag is unset is hidden.
		if (m_OutAnimationObject != null) {
			if (!m_OutAnimationObject.animation.isPlaying) {
				m_OutAnimationObject.SetActiveRecursively(false);
				m_OutAnimationObject = null;
				m_InAnimationObject = m_InfomationPages[m_NowInfomationPage];
				m_InAnimationObject.SetActiveRecursively(true);
				m_InAnimationObject.animation.Play("UI_in");
				if (m_InAnimationObject.name == "Challenge") {
					if (!ClientData.m_PlayerLogin.GetQuesutChallengeFlag(MainMenu.m_SelectedQuest.id, MainMenu.m_SelectedQuest.challenge_id_0)) {
						m_ClearSprite_Bronz.gameObject.SetActive(false);
					}
					if (!ClientData.m_PlayerLogin.GetQuesutChallengeFlag(MainMenu.m_SelectedQuest.id, MainMenu.m_SelectedQuest.challenge_id_1)) {
						m_ClearSprite_Silver.gameObject.SetActive(false);
					}
					if (!ClientData.m_PlayerLogin.GetQuesutChallengeFlag(MainMenu.m_SelectedQuest.id, MainMenu.m_SelectedQuest.challenge_id_2)) {
						m_ClearSprite_Gold.gameObject.SetActive(false);
					}
				}
			}
		}
		if (null != m_InAnimationObject) {
			if (!m_InAnimationObject.animation.isPlaying) {
				m_InAnimationObject = null;
				// When the incoming animation ends, the transition is over. Mode 800, which the
				// sort and challenge buttons set, returns to 100 so taps are handled again.
				if (m_Mode == 800) {
					m_Mode = 100;
				}
			}
		}
	}

	//
	// 初期化
	//
	public void Setting() {
		// エリア名
		UILabel[] labels = this.transform.GetComponentsInChildren<UILabel>();
		for (int i = 0; i < labels.Length; i++) {
			if (labels[i].name == "Label_questName") {
				labels[i].text = ClientData.GetQuestAreaName(MainMenu.m_SelectedQuest.parent_area_id);
			}
			else if (labels[i].name == "Label_areaName") {
				labels[i].text = MainMenu.m_SelectedQuest.name;
			}
			else if (labels[i].name == "Label_friendKind") {
				// The helper label is blank when there is no helper data. Otherwise it shows the
				// friend or helper text depending on the friend flag.
				if (MainMenu.m_HelperData == null) {
					labels[i].text = string.Empty;
				}
				else {
					if (MainMenu.m_HelperData.friend) {
						labels[i].text = GameText.Get("MML_FRIEND");
					}
					else {
						labels[i].text = GameText.Get("MML_HELPER");
					}
				}
			}
		}
		if (ClientData.m_UnitParty != null) {
			string name = null;
			string desc = null;
			int soul_num = 0;
			// Indexes m_UnitParty by panel index, so the party list needs at least as many entries
			// as m_UnitPanels. The name and desc locals are reused through ref for each skill
			// lookup.
			for (int i = 0; i < m_UnitPanels.Length; i++) {
				if (ClientData.m_UnitParty[i] != null) {
					m_UnitPanels[i].Setup(ClientData.m_UnitParty[i].unit);
					m_UnitPanels[i].ReadyButton(i, "Unit", this.gameObject, "UnitLong", this.gameObject);

					m_UnitPanels[i].unit.GetPartySkillNameDesc(ref name, ref desc);
					m_PartySkill[i].text = name;
					m_PartySkillDesc[i].text = desc;
					m_UnitPanels[i].unit.GetActiveSkillNameDesc(ref name, ref desc);
					m_ActiveSkill[i].text = name;
					m_ActiveSkillDesc[i].text = desc;
					soul_num = m_UnitPanels[i].unit.GetActiveSkillSoul();
					// A soul cost of 0 shows a single space. A cost of 3 shows "(", the SKILL_SOUL
					// text, "3" and ")".
					if (soul_num == 0) {
						m_ActiveSkillSoul[i].text = " ";
					}
					else {
						m_ActiveSkillSoul[i].text = "(" + GameText.Get("SKILL_SOUL") + soul_num.ToString() + ")";
					}
					// The unit in the last panel is flagged as the helper.
					if (i == (m_UnitPanels.Length - 1)) {
						m_UnitPanels[i].unit.isHelper = true;
					}
					m_UnitPanels[i].unit.GetPanelSkillNameDesc(ref name, ref desc);
					m_PanelSkill[i].text = name;
					m_PanelSkillDesc[i].text = desc;
				}
				else {
					// An empty slot clears its panel with a null unit and blanks every skill label
					// with a space.
					m_UnitPanels[i].Setup((MasterDataRTD.UnitData)null);
					m_PartySkill[i].text = " ";
					m_PartySkillDesc[i].text = " ";
					m_ActiveSkill[i].text = " ";
					m_ActiveSkillDesc[i].text = " ";
					m_ActiveSkillSoul[i].text = " ";
					m_PanelSkill[i].text = " ";
					m_PanelSkillDesc[i].text = " ";
				}
			}

			m_LabelTotalHP.text = string.Empty + ClientData.GetPartyHP(ref ClientData.m_UnitParty);
			m_LabelTotalRecover.text = string.Empty + ClientData.GetPartyRecover(ref ClientData.m_UnitParty);
			// The returned array is read by fixed position: 0 sword, 1 spear, 2 bow, 3 wand. It
			// needs at least four entries.
			int[] class_attack_list = ClientData.GetPartyClassAttack(ClientData.m_UnitParty);
			m_LabelTotalStrSword.text = string.Empty + class_attack_list[0];
			m_LabelTotalSpear.text = string.Empty + class_attack_list[1];
			m_LabelTotalStrBow.text = string.Empty + class_attack_list[2];
			m_LabelTotalWand.text = string.Empty + class_attack_list[3];
		}

		m_LabelChallengeBronz.text = GameText.Get("COMING_SOON");
		m_LabelChallengeSilver.text = GameText.Get("COMING_SOON");
		m_LabelChallengeGold.text = GameText.Get("COMING_SOON");
		m_PageLabel.text = GameText.Get(m_PageLabelNames[m_NowInfomationPage]);
		// Only the current page is active. The challenge clear sprites are hidden by the same rule
		// the page transition uses.
		if (m_InfomationPages != null) {
			for (int i = 0; i < m_InfomationPages.Length; i++) {
				if (i == m_NowInfomationPage) {
					m_InfomationPages[i].SetActiveRecursively(true);
					if (m_InfomationPages[i].name == "Challenge") {
						if (!ClientData.m_PlayerLogin.GetQuesutChallengeFlag(MainMenu.m_SelectedQuest.id, MainMenu.m_SelectedQuest.challenge_id_0)) {
							m_ClearSprite_Bronz.gameObject.SetActive(false);
						}
						if (!ClientData.m_PlayerLogin.GetQuesutChallengeFlag(MainMenu.m_SelectedQuest.id, MainMenu.m_SelectedQuest.challenge_id_1)) {
							m_ClearSprite_Silver.gameObject.SetActive(false);
						}
						if (!ClientData.m_PlayerLogin.GetQuesutChallengeFlag(MainMenu.m_SelectedQuest.id, MainMenu.m_SelectedQuest.challenge_id_2)) {
							m_ClearSprite_Gold.gameObject.SetActive(false);
						}
					}
				}
				else {
					m_InfomationPages[i].SetActiveRecursively(false);
				}
			}
		}

		// Clears the flag that the long-press detail path sets.
		mb_ReturnUnitDetail = false;
	}

	//
	// Unitデータセット
	//
	public void SetPartyMember(MasterDataRTD.UnitData unit) {
		if (m_UnitPanels[m_SelectNo].unit != null) {
			MasterDataRTD.UnitData oldUnit = m_UnitPanels[m_SelectNo].unit;
			ulong cur_instance_id = unit.instance_id;
			int cur_active_party_member_id = ClientData.m_PartyInfo.GetActivePartyMemberID(cur_instance_id);

			if (cur_active_party_member_id >= 0 && cur_active_party_member_id < 3)
			{
				m_UnitPanels[cur_active_party_member_id].Setup(oldUnit, -1, true, true, false, UnitPanel.FUNC.DETAIL_LONG);
			}
		}

		m_UnitPanels[m_SelectNo].Setup(unit, -1, true, true, false, UnitPanel.FUNC.DETAIL_LONG);

		//キャラを入れる。
		ClientData.m_PartyInfo.SetActivePartyMember(m_SelectNo, unit.instance_id);
		ClientData.UpdateUnitParty();

		//パーティを入れ替えたらカットインを更新
		Singleton<ResidentManager>.Instance.CreatePartyCutinTexure();

		//ヘッダーの表示を更新
		MainMenu.Instance.DisplayPlayerInfo();
	}

	private void ShowUnitParty() {
		string ParyMaster = string.Empty;

		for (int i = 0; i < m_UnitPanels.Length; i++) {
			if (m_UnitPanels[i] != null) {
				ParyMaster = m_UnitPanels[i].unit.master.name;
			}
			else {
				ParyMaster = "None";
			}
		}
	}

	/// <summary>
	/// Recomputes the party totals from ClientData.m_UnitParty and plays the totals animation. On
	/// any page except 4, it also plays "party_select_in" on the current page.
	/// </summary>
	private void UpdateStatus() {
		List<ClientData.UnitParty> unitParty = ClientData.m_UnitParty;

		if (unitParty != null) {
			//合計値
			m_LabelTotalHP.text = string.Empty + ClientData.GetPartyHP(ref unitParty);
			m_LabelTotalRecover.text = string.Empty + ClientData.GetPartyRecover(ref unitParty);
			int[] class_attack_list = ClientData.GetPartyClassAttack(unitParty);
			m_LabelTotalStrSword.text = string.Empty + class_attack_list[0];
			m_LabelTotalSpear.text = string.Empty + class_attack_list[1];
			m_LabelTotalStrBow.text = string.Empty + class_attack_list[2];
			m_LabelTotalWand.text = string.Empty + class_attack_list[3];
			m_LabelTotalHP.transform.parent.animation.Play();
			if (m_NowInfomationPage != 4) {
				m_InfomationPages[m_NowInfomationPage].animation.Play("party_select_in");
			}
			UpdateSkill();
			UIBase.PlaySE_SELECT();
		}
	}

	//
	//スキルの更新
	//
	private void UpdateSkill() { 
	}
	//----------------------------------
	// メンバ変数
	//----------------------------------
	//静的参照
	public static MMEtcMultiplayParty Instance;

	public UILabel[] m_PartySkill;
	public UILabel[] m_PartySkillDesc;
	public UILabel[] m_ActiveSkill;
	public UILabel[] m_ActiveSkillDesc;
	public UILabel[] m_ActiveSkillSoul;

	public UILabel m_LabelTotalHP;
	public UILabel m_LabelTotalRecover;
	public UILabel m_LabelTotalStrSword;
	public UILabel m_LabelTotalStrBow;
	public UILabel m_LabelTotalSpear;
	public UILabel m_LabelTotalWand;	

	public UILabel m_LabelChallengeBronz;
	public UILabel m_LabelChallengeSilver;
	public UILabel m_LabelChallengeGold;

	public UISprite m_ClearSprite_Bronz;
	public UISprite m_ClearSprite_Silver;
	public UISprite m_ClearSprite_Gold;

	public GameObject[] m_InfomationPages;
	/// <summary>
	/// Index shared by m_InfomationPages and m_PageLabelNames, so both arrays must line up and have
	/// the same length.
	/// </summary>
	private int m_NowInfomationPage;

	/// <summary>
	/// While either this field or m_OutAnimationObject is non-null, a page transition is running
	/// and the sort and challenge buttons are ignored.
	/// </summary>
	public GameObject m_InAnimationObject;
	public GameObject m_OutAnimationObject;

	public string[] m_PageLabelNames;
	public UILabel m_PageLabel;
	public UnitPanel[] m_UnitPanels;
	[SerializeField]
	private Transform[] m_Trans_UnitIcons;
	//ダイアログ
	private Dialog m_dialog;
	//スロット
	private int m_SelectNo;


	//ボタン座標
	[SerializeField]
	private Transform m_SortBtnTrans;

	//外枠座標
	[SerializeField]
	private Transform m_BgTrans;

	//出撃忍軍ボタン座標
	[SerializeField]
	private Transform m_BtnGoQuestTrans;

	//挑戦クエストボタン座標
	[SerializeField]
	private Transform m_BtnChallengeTrans;

	// UI
	public GameObject[] m_PartyChangeUI;
	public UILabel[] m_PanelSkill;
	public UILabel[] m_PanelSkillDesc;

	//選択中のパネルを指す
	private UnitPanel m_SelectedPanel;

	//戻り判定中
	private bool mb_ReturnUnitDetail = false; 
}
