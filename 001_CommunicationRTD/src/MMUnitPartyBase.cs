/*
 * Runs the menu screen for editing the active three-unit party. Update steps through numbered
 * modes: it waits for earlier menus to close, requests unit and accessory icons, opens the screen,
 * and then handles taps, long presses, close requests, party flicks and limit-skill dialogs.
 * StockOriginalMember records the party's instance IDs and active party number in static fields.
 * On close, IsChangedParty compares the panels with that record to decide whether to run
 * ComManager.FormUnits first. DisplayHeader fills the panels and totals from
 * ClientData.m_UnitParty, and UpdateStatus and UpdateSkill refill them from the flick selector's
 * party.
 */
using System.Collections.Generic;
using UnityEngine;

public class MMUnitPartyBase : UIMenuCtrl
{
	/// <summary>
	/// Set in Awake and cleared in OnDestroy, so it is non-null only while this menu object exists.
	/// </summary>
	public static MMUnitPartyBase Instance = null;

	public UILabel m_LabelTotalHP;

	public UILabel m_LabelTotalRecover;

	public UILabel m_LabelTotalStrSword;

	public UILabel m_LabelTotalStrBow;

	public UILabel m_LabelTotalSpear;

	public UILabel m_LabelTotalWand;

	public UILabel[] m_PartySkill;

	public UILabel[] m_PartySkillDesc;

	public UILabel[] m_ActiveSkill;

	public UILabel[] m_ActiveSkillDesc;

	public UILabel[] m_ActiveSkillSoul;

	/// <summary>
	/// Index of the information page last shown. DisplayHeader copies it back into m_Seq, so
	/// reopening the screen shows the same page.
	/// </summary>
	private int m_NowInfomationPage;

	public GameObject[] m_InfomationPages;

	/// <summary>
	/// While this or m_OutAnimationObject is non-null, a page switch is running and taps on the
	/// sort button are ignored.
	/// </summary>
	public GameObject m_InAnimationObject;

	public GameObject m_OutAnimationObject;

	public string[] m_PageLabelNames;

	public UILabel m_PageLabel;

	public UnitPanel[] m_UnitPanels;

	[SerializeField]
	private Transform[] m_Trans_UnitIcons;

	public BoxCollider m_Collider;

	private int m_SelectNo;

	[SerializeField]
	private Transform m_SortBtnTrans;

	[SerializeField]
	private Transform m_BgTrans;

	public UILabel[] m_PanelSkill;

	public UILabel[] m_PanelSkillDesc;

	[SerializeField]
	private UIFlickPanel m_MultiPartySelector;

	[SerializeField]
	private Transform m_Trans_Arrow_Root;

	[SerializeField]
	private Transform m_Trans_PageUI_Root;

	[SerializeField]
	private Transform m_Trans_Label_Party;

	[SerializeField]
	private Transform m_Trans_Label_Number;

	/// <summary>
	/// Being static, this value and m_Original outlive the menu object and are shared with any
	/// other instance of the class.
	/// </summary>
	private static int m_PartyNum = 0;

	/// <summary>
	/// Instance IDs of party slots 0 to 2 at the time of recording. 0 marks a slot that was empty.
	/// </summary>
	private static ulong[] m_Original = new ulong[3];

	/// <summary>
	/// The panel tapped in mode 100. Mode 101 reads it when the detail button is chosen.
	/// </summary>
	private UnitPanel m_SelectedPanel;

	private Dialog m_dialog;

	public MMQuestConfirmParts.SkillPage_Limit m_SkillPage_Limit;

	/// <summary>
	/// Set by OpenLimitSkillDetail and consumed in mode 100, which opens the dialog for
	/// m_DetailUnitNo.
	/// </summary>
	private bool m_IsClickLSDetail;

	private int m_DetailUnitNo;

	private void Awake()
	{
		Instance = this;
	}

	private void OnDestroy()
	{
		m_SkillPage_Limit.Release();
		Instance = null;
	}

	protected override void Start()
	{
		base.Start();
		// On the taller display, shifts the whole menu down by 88 and moves or rescales the sort
		// button, background, icons, arrows and labels. It also raises the collider centre to
		// match.
		if (SystemUtility.is_iPhone5_Display())
		{
			SystemUtility.MovePos_Y(base.gameObject.transform, -88f);
			SystemUtility.SetPos_Y(m_SortBtnTrans, 390f);
			SystemUtility.SetScal_Y(m_BgTrans, 392f);
			SystemUtility.SetPos_Y(m_BgTrans, -181f);
			for (int i = 0; i < m_Trans_UnitIcons.Length; i++)
			{
				SystemUtility.SetPos_Y(m_Trans_UnitIcons[i], 19f);
			}
			SystemUtility.SetPos_Y(m_Trans_Arrow_Root, 236f);
			SystemUtility.SetPos_Y(m_Trans_PageUI_Root, 139f);
			SystemUtility.SetPos_Y(m_Trans_Label_Party, 130f);
			SystemUtility.SetPos_Y(m_Trans_Label_Number, 137f);
			BoxCollider component = base.gameObject.GetComponent<BoxCollider>();
			if (component != null)
			{
				Vector3 center = component.center;
				center.y = 230f;
				component.center = center;
			}
		}
	}

	public override void Reset()
	{
		base.Reset();
		m_MyMode = UIMainMenu.MENU_MODE.UNIT_PARTY;
		m_BackMode = UIMainMenu.MENU_MODE.UNIT_MENU;
		m_TitleKey = "MT_UNIT_PARTY";
		m_UnderMessageKey = "MS_UNIT_PARTY";
		m_HelpKey = "MH_UNIT_PARTY";
		m_MultiPartySelector.Init();
		m_SelectedPanel = null;
		m_IsClickLSDetail = false;
		m_DetailUnitNo = 0;
		m_dialog = null;
	}

	private void StockOriginalMember()
	{
		// Fixed at three slots to match the length of m_Original. Slots with no party entry or no
		// unit are stored as 0.
		for (int i = 0; i < 3; i++)
		{
			if (ClientData.m_UnitParty[i] != null && ClientData.m_UnitParty[i].unit != null)
			{
				m_Original[i] = ClientData.m_UnitParty[i].unit.instance_id;
			}
			else
			{
				m_Original[i] = 0uL;
			}
		}
		m_PartyNum = ClientData.m_PartyInfo.ActivePartyNum();
	}

	/// <summary>
	/// Modes: 0 waits for other menus to close, 1 requests icons, 2 waits for loading and opens, 3
	/// waits for the open animation, and 100 is idle input. 101 is the unit dialog, 102 follows a
	/// long press, 200 waits for FormUnits, 300 waits for the party flick to finish, 400 waits for
	/// a page animation, and 11000 waits for the limit-skill dialog.
	/// </summary>
	protected void Update()
	{
		if (!BaseUpdate())
		{
			return;
		}
		// The flick selector takes input only in idle mode 100, so flicks cannot start during
		// loading, dialogs or animations.
		if (m_Mode != 100)
		{
			m_MultiPartySelector.enabled = false;
		}
		else
		{
			m_MultiPartySelector.enabled = true;
		}
		switch (m_Mode)
		{
		case 0:
			if (UIMenuCtrl.m_CloseMenuCount == 0)
			{
				ClientData.CreateUnitPartyFromUnitList(null);
				// Returning from the detail screen keeps the earlier record, so changes made
				// before visiting detail still count as changes on close.
				if (!MainMenu.Instance.Check_PreScene(UIMainMenu.MENU_MODE.UNIT_DETAIL))
				{
					StockOriginalMember();
				}
				if (MMUnitPartyList.QUEST_CONFIRM_MODE_6)
				{
					MMUnitPartyList.QUEST_CONFIRM_MODE_6 = false;
					MMUnitPartyList.mb_SelectEmptyMember = false;
					ClientData.UnitSortCurType();
				}
				m_Mode = 1;
			}
			break;
		case 1:
			Singleton<IconAssetBundleManager>.Instance.SetRequestUnitIconByPlayerUnits(true);
			Singleton<IconAssetBundleManager>.Instance.SetRequestAcceIconByPlayerAcces();
			m_Mode++;
			break;
		case 2:
			if (!Singleton<IconAssetBundleManager>.Instance.IsLoading())
			{
				m_MultiPartySelector.PageIN();
				Open();
				DisplayHeader();
				m_SkillPage_Limit.UpdateButtonActive(m_UnitPanels.Length);
				m_Mode++;
			}
			break;
		case 3:
			if (!openRequest)
			{
				m_MultiPartySelector.FunctionActive();
				menuActive = true;
				m_Mode = 100;
			}
			break;
		case 100:
			if (isClick)
			{
				if (m_MultiPartySelector.enableInput)
				{
					UnitPanel component2 = lastHitGO.GetComponent<UnitPanel>();
					if (null != component2)
					{
						// Maps the tapped icon to a slot, and unknown names fall back to slot 0.
						// SetPartyMember later writes to m_SelectNo.
						switch (lastHitObjName)
						{
						case "unitIcon1":
							m_SelectNo = 0;
							break;
						case "unitIcon2":
							m_SelectNo = 1;
							break;
						case "unitIcon3":
							m_SelectNo = 2;
							break;
						default:
							m_SelectNo = 0;
							break;
						}
						ClientData.SortUnit(ClientData.m_UnitSortKind);
						MainMenu.Instance.m_DialogUnitMenu.SetActive(true);
						MainMenu.Instance.m_DialogUnitMenu.Open(component2.unit);
						MainMenu.Instance.m_DialogUnitMenu.m_SelectName.text = GameText.Get("DIALOG_CHANGE");
						m_SelectedPanel = component2;
						m_Mode = 101;
					}
					else if (lastHitObjName == "Button_sort" && m_OutAnimationObject == null && m_InAnimationObject == null)
					{
						// seq keeps the outgoing page while m_Seq wraps around. With three pages,
						// m_Seq 2 becomes 0. The old page plays "UI_out", and the end of Update
						// later shows m_InfomationPages[m_Seq].
						int seq = m_Seq;
						m_Seq++;
						if (m_InfomationPages.Length <= m_Seq)
						{
							m_Seq = 0;
						}
						m_PageLabel.text = GameText.Get(m_PageLabelNames[m_Seq]);
						m_NowInfomationPage = m_Seq;
						if (m_OutAnimationObject != null)
						{
							m_OutAnimationObject.SetActiveRecursively(false);
							m_OutAnimationObject = null;
						}
						if (m_InfomationPages != null)
						{
							for (int i = 0; i < m_InfomationPages.Length; i++)
							{
								if (i == seq)
								{
									m_InfomationPages[i].animation.Play("UI_out");
									m_OutAnimationObject = m_InfomationPages[i];
								}
							}
						}
						UIBase.PlaySE_SELECT();
						m_Mode = 400;
					}
					// Clears the consumed click so the next frame does not handle it again.
					ResetButton();
				}
				else
				{
					ResetButton();
				}
			}
			else if (isLongPress)
			{
				if (m_MultiPartySelector.enableInput)
				{
					// While the resident dialog collider is enabled, the long press is thrown away
					// instead of opening detail.
					if (Singleton<ResidentManager>.Instance.m_DialogCollider.enabled)
					{
						ResetButton();
						break;
					}
					if (null != longPressButton)
					{
						UnitPanel component = longPressedGO.GetComponent<UnitPanel>();
						if (null != component)
						{
							MMUnitDetail.SetUnitData(component.unit);
							MainMenu.Instance.ChangeMenu(UIMainMenu.MENU_MODE.UNIT_DETAIL, false);
							m_Mode = 102;
						}
					}
					ResetButton();
				}
				else
				{
					ResetButton();
				}
			}
			else if (closeRequest)
			{
				// The formation is submitted only when the next scene is neither the party list
				// nor detail and the party differs from the record. Otherwise the screen closes at
				// once.
				if (!MainMenu.Instance.Check_CurScene(UIMainMenu.MENU_MODE.UNIT_PARTY_LIST) && !MainMenu.Instance.Check_CurScene(UIMainMenu.MENU_MODE.UNIT_DETAIL) && IsChangedParty())
				{
					StartCoroutine(Singleton<ComManager>.Instance.FormUnits());
					m_Mode = 200;
				}
				else
				{
					m_MultiPartySelector.PageOUT();
					Close(true);
				}
			}
			else if (m_MultiPartySelector.IsPartyChange())
			{
				// Refreshes the totals and skills for the newly flicked party. Mode 300 then calls
				// ChangeEnd and returns to 100.
				UpdateStatus();
				m_Mode = 300;
			}
			else if (m_IsClickLSDetail)
			{
				// Reads the selector's current party, indexed by the slot that
				// OpenLimitSkillDetail recorded.
				List<ClientData.UnitParty> unitParty = m_MultiPartySelector.GetUnitParty();
				m_dialog = DialogLimitSkillDetail.Open(unitParty[m_DetailUnitNo].unit.limitSkill);
				m_Mode = 11000;
			}
			break;
		case 101:
			if (MainMenu.Instance.m_DialogUnitMenu.isClick)
			{
				// Only the close button returns to mode 100. The list and detail buttons change
				// the menu and leave this screen in 101 until closeRequest arrives. Whatever was
				// hit, the dialog is closed and reset.
				if (MainMenu.Instance.m_DialogUnitMenu.lastHitObjName == "Button_sele_fav")
				{
					ClientData.SortUnit(ClientData.m_UnitSortKind);
					MMUnitPartyList.QUEST_CONFIRM_MODE = false;
					MMUnitPartyList.QUEST_CONFIRM_MODE_6 = false;
					MMUnitPartyList.mb_SelectEmptyMember = false;
					// Sets the list screen's flags so it opens in the mode for choosing one
					// replacement member.
					MMUnitPartyList.mb_ChoiceLeader = true;
					MainMenu.Instance.ChangeMenu(UIMainMenu.MENU_MODE.UNIT_PARTY_LIST, false);
				}
				else if (MainMenu.Instance.m_DialogUnitMenu.lastHitObjName == "Button_detail")
				{
					MMUnitDetail.SetUnitData(m_SelectedPanel.unit);
					MainMenu.Instance.ChangeMenu(UIMainMenu.MENU_MODE.UNIT_DETAIL, false);
				}
				else if (MainMenu.Instance.m_DialogUnitMenu.lastHitObjName == "Button_close")
				{
					m_Mode = 100;
					Singleton<SoundManager>.Instance.PlaySE(SoundManager.SEID.SEIDButtonOK);
				}
				MainMenu.Instance.m_DialogUnitMenu.Close();
				MainMenu.Instance.m_DialogUnitMenu.Reset();
			}
			else if (closeRequest)
			{
				if (!MainMenu.Instance.Check_CurScene(UIMainMenu.MENU_MODE.UNIT_PARTY_LIST) && !MainMenu.Instance.Check_CurScene(UIMainMenu.MENU_MODE.UNIT_DETAIL) && IsChangedParty())
				{
					StartCoroutine(Singleton<ComManager>.Instance.FormUnits());
					m_Mode = 200;
				}
				else
				{
					m_MultiPartySelector.PageOUT();
					Close(true);
				}
			}
			// Runs every frame in mode 101, so a tap on this screen behind the dialog is never
			// processed later.
			ResetButton();
			break;
		case 102:
			if (closeRequest)
			{
				m_MultiPartySelector.PageOUT();
				Close(true);
			}
			break;
		case 200:
			// Closes only after the formation request reports it has ended.
			if (ComManager.IsEnd())
			{
				m_MultiPartySelector.PageOUT();
				Close(true);
			}
			break;
		case 300:
			if (m_MultiPartySelector.IsPartyChange())
			{
				m_MultiPartySelector.ChangeEnd();
				m_Mode = 100;
			}
			break;
		case 400:
			// Nothing happens here. The animation handling after the switch moves mode 400 back to
			// 100 once the incoming page finishes.
			break;
		case 11000:
			// Leaves the dialog state when the dialog is missing or any non-zero button was
			// pressed.
			if (m_dialog == null || m_dialog.button != 0)
			{
				m_dialog = null;
				m_IsClickLSDetail = false;
				m_Mode = 100;
			}
			break;
		}
		// Once the out animation stops, the outgoing page is hidden and the page at m_Seq is shown
		// with "UI_in". Clearing m_InAnimationObject when that stops ends the switch.
		if (null != m_OutAnimationObject && !m_OutAnimationObject.animation.isPlaying)
		{
			m_OutAnimationObject.SetActiveRecursively(false);
			m_OutAnimationObject = null;
			m_InAnimationObject = m_InfomationPages[m_Seq];
			m_InAnimationObject.SetActiveRecursively(true);
			m_InAnimationObject.animation.Play("UI_in");
			m_SkillPage_Limit.UpdateButtonActive(m_UnitPanels.Length);
		}
		if (null != m_InAnimationObject && !m_InAnimationObject.animation.isPlaying)
		{
			m_InAnimationObject = null;
			if (m_Mode == 400)
			{
				m_Mode = 100;
			}
		}
	}

	/// <summary>
	/// Compares each filled panel with the record at the same index, and also checks the active
	/// party number. Empty panels are skipped, so a party number change is seen only if some panel
	/// holds a unit. For example, a record of {10,20,0} and panels holding {10,30,empty} returns
	/// true at index 1.
	/// </summary>
	public bool IsChangedParty()
	{
		for (int i = 0; i < m_UnitPanels.Length; i++)
		{
			if (null != m_UnitPanels[i] && m_UnitPanels[i].unit != null)
			{
				if (m_UnitPanels[i].unit.instance_id != m_Original[i] || ClientData.m_PartyInfo.ActivePartyNum() != m_PartyNum)
				{
					return true;
				}
			}
		}
		return false;
	}

	/// <summary>
	/// Empty panels are cleared and their labels set to a single space, and the limit-skill button
	/// is hidden. Filled panels are set up from ClientData.m_UnitParty at the same index, and their
	/// skill labels are filled.
	/// </summary>
	private void DisplayHeader()
	{
		for (int i = 0; i < m_UnitPanels.Length; i++)
		{
			if (m_UnitPanels[i].unit == null)
			{
				m_UnitPanels[i].Clear();
				m_PartySkill[i].text = " ";
				m_PartySkillDesc[i].text = " ";
				m_ActiveSkill[i].text = " ";
				m_ActiveSkillDesc[i].text = " ";
				m_ActiveSkillSoul[i].text = " ";
				m_PanelSkill[i].text = " ";
				m_PanelSkillDesc[i].text = " ";
				m_SkillPage_Limit.SetSkillText(i, " ", " ");
				m_SkillPage_Limit.HideButton(i);
			}
			if (m_UnitPanels[i].unit != null)
			{
				m_UnitPanels[i].Setup(ClientData.m_UnitParty[i].unit, -1, false, false, false, UnitPanel.FUNC.DETAIL);
				m_UnitPanels[i].ReadyButton(i, "Unit", base.gameObject, "UnitLong", base.gameObject);
			}
			if (null != m_PartySkill[i] && m_UnitPanels[i].unit != null)
			{
				string text = null;
				string detail = null;
				int num = 0;
				m_UnitPanels[i].unit.GetPartySkillNameDesc(ref text, ref detail);
				m_PartySkill[i].text = text;
				m_PartySkillDesc[i].text = detail;
				m_UnitPanels[i].unit.GetActiveSkillNameDesc(ref text, ref detail);
				m_ActiveSkill[i].text = text;
				m_ActiveSkillDesc[i].text = detail;
				num = m_UnitPanels[i].unit.GetActiveSkillSoul();
				// A soul value of 0 shows blank. A value of 3 shows "(", the SKILL_SOUL text, then
				// "3)".
				if (num == 0)
				{
					m_ActiveSkillSoul[i].text = " ";
				}
				else
				{
					m_ActiveSkillSoul[i].text = "(" + GameText.Get("SKILL_SOUL") + num.ToString() + ")";
				}
				m_UnitPanels[i].unit.GetPanelSkillNameDesc(ref text, ref detail);
				m_PanelSkill[i].text = text;
				m_PanelSkillDesc[i].text = detail;
				m_UnitPanels[i].unit.GetLimitSkillNameDesc(ref text, ref detail);
				m_SkillPage_Limit.SetSkillText(i, text, detail);
			}
		}
		// Totals cover the first three party entries. The class attack array is read as index 0
		// sword, 1 spear, 2 bow, 3 wand.
		m_LabelTotalHP.text = string.Empty + ClientData.GetPartyHP(ref ClientData.m_UnitParty, 3);
		m_LabelTotalRecover.text = string.Empty + ClientData.GetPartyRecover(ref ClientData.m_UnitParty, 3);
		int[] partyClassAttack = ClientData.GetPartyClassAttack(ClientData.m_UnitParty, 3);
		m_LabelTotalStrSword.text = string.Empty + partyClassAttack[0];
		m_LabelTotalSpear.text = string.Empty + partyClassAttack[1];
		m_LabelTotalStrBow.text = string.Empty + partyClassAttack[2];
		m_LabelTotalWand.text = string.Empty + partyClassAttack[3];
		// Restores the saved page and activates only that page. It clears both animation
		// references so the end of Update does not replay a switch.
		m_Seq = m_NowInfomationPage;
		m_PageLabel.text = GameText.Get(m_PageLabelNames[m_Seq]);
		if (m_InfomationPages != null)
		{
			for (int j = 0; j < m_InfomationPages.Length; j++)
			{
				if (j == m_Seq)
				{
					m_InfomationPages[j].SetActiveRecursively(true);
				}
				else
				{
					m_InfomationPages[j].SetActiveRecursively(false);
				}
			}
		}
		m_InAnimationObject = null;
		m_OutAnimationObject = null;
	}

	/// <summary>
	/// Swaps units when the chosen unit already sits in another slot. With party {A,B,C},
	/// m_SelectNo 0 and C chosen, panel 2 gets A and panel 0 gets C. A lookup result outside 0 to
	/// the panel count skips the swap. Only slot m_SelectNo is written to the party info here,
	/// before ClientData.UpdateUnitParty runs.
	/// </summary>
	public void SetPartyMember(MasterDataRTD.UnitData unit)
	{
		if (m_UnitPanels[m_SelectNo].unit != null)
		{
			MasterDataRTD.UnitData unit2 = m_UnitPanels[m_SelectNo].unit;
			ulong instance_id = unit.instance_id;
			int num = ClientData.m_PartyInfo.GetActivePartyMemberID(instance_id);
			if (num >= 0 && num < m_UnitPanels.Length)
			{
				m_UnitPanels[num].Setup(unit2, -1, true, true, false, UnitPanel.FUNC.DETAIL_LONG);
			}
		}
		m_UnitPanels[m_SelectNo].Setup(unit, -1, true, true, false, UnitPanel.FUNC.DETAIL_LONG);
		ClientData.m_PartyInfo.SetActivePartyMember(m_SelectNo, unit.instance_id);
		ClientData.UpdateUnitParty();
	}

	/// <summary>
	/// Recomputes the totals from the flick selector's party rather than ClientData.m_UnitParty,
	/// and plays the header and page animations. Nothing happens when the selector returns null.
	/// </summary>
	private void UpdateStatus()
	{
		List<ClientData.UnitParty> unitParty = m_MultiPartySelector.GetUnitParty();
		if (unitParty != null)
		{
			m_LabelTotalHP.text = string.Empty + ClientData.GetPartyHP(ref unitParty, 3);
			m_LabelTotalRecover.text = string.Empty + ClientData.GetPartyRecover(ref unitParty, 3);
			int[] partyClassAttack = ClientData.GetPartyClassAttack(unitParty, 3);
			m_LabelTotalStrSword.text = string.Empty + partyClassAttack[0];
			m_LabelTotalSpear.text = string.Empty + partyClassAttack[1];
			m_LabelTotalStrBow.text = string.Empty + partyClassAttack[2];
			m_LabelTotalWand.text = string.Empty + partyClassAttack[3];
			m_LabelTotalHP.transform.parent.animation.Play();
			m_InfomationPages[m_Seq].animation.Play("party_select_in");
			UpdateSkill();
			UIBase.PlaySE_SELECT();
		}
	}

	private void UpdateSkill()
	{
		List<ClientData.UnitParty> unitParty = m_MultiPartySelector.GetUnitParty();
		if (unitParty == null)
		{
			return;
		}
		// Indexes the selector's list by panel index, so the list must be at least as long as
		// m_UnitPanels.
		for (int i = 0; i < m_UnitPanels.Length; i++)
		{
			if (unitParty[i].unit == null)
			{
				m_PartySkill[i].text = " ";
				m_PartySkillDesc[i].text = " ";
				m_ActiveSkill[i].text = " ";
				m_ActiveSkillDesc[i].text = " ";
				m_ActiveSkillSoul[i].text = " ";
				m_PanelSkill[i].text = " ";
				m_PanelSkillDesc[i].text = " ";
				m_SkillPage_Limit.SetSkillText(i, " ", " ");
				m_SkillPage_Limit.HideButton(i);
			}
			else if (m_PartySkill[i] != null)
			{
				string text = null;
				string detail = null;
				int num = 0;
				unitParty[i].unit.GetPartySkillNameDesc(ref text, ref detail);
				m_PartySkill[i].text = text;
				m_PartySkillDesc[i].text = detail;
				unitParty[i].unit.GetActiveSkillNameDesc(ref text, ref detail);
				m_ActiveSkill[i].text = text;
				m_ActiveSkillDesc[i].text = detail;
				num = unitParty[i].unit.GetActiveSkillSoul();
				if (num == 0)
				{
					m_ActiveSkillSoul[i].text = " ";
				}
				else
				{
					m_ActiveSkillSoul[i].text = "(" + GameText.Get("SKILL_SOUL") + num.ToString() + ")";
				}
				unitParty[i].unit.GetPanelSkillNameDesc(ref text, ref detail);
				m_PanelSkill[i].text = text;
				m_PanelSkillDesc[i].text = detail;
				unitParty[i].unit.GetLimitSkillNameDesc(ref text, ref detail);
				m_SkillPage_Limit.SetSkillText(i, text, detail);
			}
		}
	}

	/// <summary>
	/// Fixed-slot wrappers that pass slots 0, 1 and 2 to OpenLimitSkillDetail.
	/// </summary>
	private void OpenLimitSkillDetail1()
	{
		OpenLimitSkillDetail(0);
	}

	private void OpenLimitSkillDetail2()
	{
		OpenLimitSkillDetail(1);
	}

	private void OpenLimitSkillDetail3()
	{
		OpenLimitSkillDetail(2);
	}

	/// <summary>
	/// Only records the request and plays a sound. Update opens the dialog on a later frame while
	/// in mode 100.
	/// </summary>
	private void OpenLimitSkillDetail(int unitNo)
	{
		m_DetailUnitNo = unitNo;
		m_IsClickLSDetail = true;
		Singleton<SoundManager>.Instance.PlaySE(SoundManager.SEID.SEIDButtonOK);
	}
}
