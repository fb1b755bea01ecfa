/*
 * Runs the screen where the player picks the base unit for an evolution. Update drives a per-frame
 * state machine on m_Mode: it waits for other menus to close, loads unit and accessory icons,
 * builds the current page of unit panels, then handles clicks, long presses, the unit menu dialog
 * and the evolution route dialog. When a unit and route are chosen, it writes them into
 * MMUnitEvo's static fields and switches to the UNIT_EVO menu. Modes 300 to 305 and 400 are
 * separate tutorial paths. The shown page is kept in the static UIMenuCtrl.m_UnitListPage and
 * m_UnitListGroup, so returning to this screen can restore it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class MMUnitEvoBase : UIMenuCtrl
{
	public UIDraggablePanel m_DragPanel;

	public UIGrid m_Grid;

	/// <summary>
	/// Template button. It also serves as the first panel of every page, so it is never destroyed.
	/// SetUnitList replaces it with the unit list's active original button.
	/// </summary>
	public Transform m_OriginalButton;

	/// <summary>
	/// Panels for the current page only, in display order. Index 0 belongs to m_OriginalButton and
	/// the rest are clones.
	/// </summary>
	private List<UnitPanel> m_List;

	[SerializeField]
	private UILabel m_LabelBoxNum;

	public Dialog m_Dialog;

	/// <summary>
	/// Unit clicked in mode 100 or 300. It is copied to MMUnitEvo.m_BaseUnit once the select button
	/// is pressed.
	/// </summary>
	public MasterDataRTD.UnitData m_SelectUnit;

	public MMUnitList m_UnitList;

	/// <summary>
	/// Zero-based page index, mirrored into UIMenuCtrl.m_UnitListPage after each change.
	/// </summary>
	private int m_NowPage;

	public Dialog_EvoRootSelect m_EvoRootSelectDialog;

	private void Awake()
	{
		// Starts hidden; it is shown only through Open in mode 200 or 303.
		this.m_EvoRootSelectDialog.gameObject.SetActiveRecursively(false);
	}

	protected override void Start()
	{
		base.Start();
	}

	public override void Reset()
	{
		// Besides setting the menu identity keys, this destroys the cloned panels and empties
		// m_List, which makes the next SetUnitList build fresh panels instead of reusing them.
		base.Reset();
		this.m_MyMode = UIMainMenu.MENU_MODE.UNIT_EVO_BASE;
		this.m_BackMode = UIMainMenu.MENU_MODE.UNIT_MENU;
		this.m_TitleKey = "MT_UNIT_EVO_BASE";
		this.m_UnderMessageKey = "MS_UNIT_EVO_BASE";
		this.m_HelpKey = "MH_UNIT_EVO_BASE";
		if (this.m_List != null && this.m_List.Count > 0)
		{
			for (int i = 0; i < this.m_List.Count; i++)
			{
				// The original button is kept because every later clone is instantiated from it.
				if (this.m_OriginalButton != this.m_List[i].transform)
				{
					UnityEngine.Object.Destroy(this.m_List[i].transform.gameObject);
				}
			}
			this.m_List.Clear();
			Util.GcCollect();
		}
		// Removes the page buttons' callbacks so they stop reaching this object while the menu is
		// inactive. Mode 3 registers them again.
		this.m_UnitList.SetPagingCallback(null, null, null, false);
		this.m_EvoRootSelectDialog.gameObject.SetActiveRecursively(false);
	}

	protected void Update()
	{
		if (!this.BaseUpdate())
		{
			return;
		}
		switch (this.m_Mode)
		{
		// Mode 0 waits until no menu is still closing. If the party list left its confirm flag
		// set, it clears that flag and restores the sort type before the list is built.
		case 0:
			if (UIMenuCtrl.m_CloseMenuCount > 0)
			{
				break;
			}
			if (MMUnitPartyList.QUEST_CONFIRM_MODE_6)
			{
				MMUnitPartyList.QUEST_CONFIRM_MODE_6 = false;
				MMUnitPartyList.mb_SelectEmptyMember = false;
				ClientData.UnitSortCurType();
			}
			this.m_Mode++;
			break;
		case 1:
			// Mode 1 requests the icons and mode 2 polls until they finish loading, so panels are
			// never set up before their icons are available.
			Singleton<IconAssetBundleManager>.Instance.SetRequestUnitIconByPlayerUnits(true);
			Singleton<IconAssetBundleManager>.Instance.SetRequestAcceIconByPlayerAcces();
			this.m_Mode++;
			break;
		case 2:
			if (!Singleton<IconAssetBundleManager>.Instance.IsLoading())
			{
				this.SetUnitList();
				base.Open();
				// In the evolution tutorial, the tabs and the back button are locked so the player
				// stays on this screen.
				if (MainMenu.curTutoFlow_New == GlobalDefines.E_TUTO_NEW_500.UNIT_EVO)
				{
					MainMenu.Instance.SetTabActive(false);
					MainMenu.BackEnable(false);
				}
				this.m_Mode++;
			}
			break;
		case 3:
			// Mode 3 waits for the open animation, then picks tutorial mode 300 or 400, or normal
			// mode 100.
			if (!this.openRequest)
			{
				this.menuActive = true;
				if (MainMenu.curTutoFlow_New == GlobalDefines.E_TUTO_NEW_500.UNIT_EVO)
				{
					this.m_Dialog = Dialog.OpenGuid("TUTO_EVO_01", "BTN_OK", true);
					this.m_Mode = 300;
				}
				else if (MainMenu.curTutoFlow_New == GlobalDefines.E_TUTO_NEW_500.QUEST_03_ORDER)
				{
					this.m_Dialog = Dialog.OpenGuid("TUTO_EVO_03", "BTN_OK", true);
					this.m_Mode = 400;
				}
				else
				{
					this.m_Mode = 100;
				}
				if (this.m_UnitList.GetUsePaging())
				{
					// Registered only when the list is paged. The names are the ClickBackPage and
					// ClickNextPage methods on this object.
					this.m_UnitList.SetPagingCallback(base.gameObject, "ClickBackPage", "ClickNextPage", true);
				}
			}
			break;
		case 100:
			// While the list animates, mode 1000 takes over and comes back to 100 once the
			// animation stops.
			if (this.m_UnitList.NowAnimation())
			{
				this.m_Mode = 1000;
			}
			if (MainMenu.m_UnitSortSw)
			{
				MainMenu.m_UnitSortSw = false;
				// A sort change keeps the unit count the same, so the existing panels are set up
				// again in place.
				this.ResetUnitList();
				this.ResetButton();
			}
			else if (this.isClick)
			{
				UnitPanel clickedPanel = this.lastHitGO.GetComponent<UnitPanel>();
				// Panels set up as DETAIL_LONG (units for which IsUseBaseUnit is false) cannot be
				// picked as a base. The click is still cleared.
				if (null != clickedPanel && clickedPanel.func != UnitPanel.FUNC.DETAIL_LONG)
				{
					this.m_SelectUnit = clickedPanel.unit;
					MainMenu.Instance.m_DialogUnitMenu.SetActive(true);
					MainMenu.Instance.m_DialogUnitMenu.Open(this.m_SelectUnit);
					MainMenu.Instance.m_DialogUnitMenu.m_SelectName.text = GameText.Get("DIALOG_SELECT");
					this.m_Mode = 101;
				}
				this.ResetButton();
			}
			else if (this.isLongPress)
			{
				// An enabled shared dialog collider means another dialog is on top, so the long
				// press is dropped.
				if (Singleton<ResidentManager>.Instance.m_DialogCollider.enabled)
				{
					this.ResetButton();
					break;
				}
				if (null != this.longPressButton)
				{
					UnitPanel longPressedPanel = this.longPressedGO.GetComponent<UnitPanel>();
					if (null != longPressedPanel)
					{
						MMUnitDetail.SetUnitData(longPressedPanel.unit);
						this.parentUI.SendMessage("UnitDetail");
					}
				}
				this.ResetButton();
				// Mode 102 only waits for a close request while the detail screen is open.
				this.m_Mode = 102;
			}
			else if (this.closeRequest)
			{
				base.Close(true);
			}
			break;
		case 101:
			if (MainMenu.Instance.m_DialogUnitMenu.isClick)
			{
				// The select button confirms the base unit and moves to mode 200. The dialog
				// collider stays on, blocking input while the checks and the route dialog run.
				if (MainMenu.Instance.m_DialogUnitMenu.lastHitObjName == "Button_sele_fav")
				{
					MMUnitEvo.m_BaseUnit = this.m_SelectUnit;
					this.m_Mode = 200;
					MainMenu.Instance.m_DialogUnitMenu.Close();
					Singleton<SoundManager>.Instance.PlaySE(SoundManager.SEID.SEIDPanelSelect);
					ResidentManager.SetDialogCollider(true);
					this.ResetButton();
					break;
				}
				if (MainMenu.Instance.m_DialogUnitMenu.lastHitObjName == "Button_detail")
				{
					MMUnitDetail.SetUnitData(this.m_SelectUnit);
					this.parentUI.SendMessage("UnitDetail");
				}
				else if (MainMenu.Instance.m_DialogUnitMenu.lastHitObjName == "Button_close")
				{
					this.m_Mode = 100;
					Singleton<SoundManager>.Instance.PlaySE(SoundManager.SEID.SEIDButtonOK);
				}
				MainMenu.Instance.m_DialogUnitMenu.Close();
				MainMenu.Instance.m_DialogUnitMenu.Reset();
			}
			else if (this.closeRequest)
			{
				base.Close(true);
			}
			this.ResetButton();
			break;
		case 102:
			if (this.closeRequest)
			{
				base.Close(true);
			}
			break;
		case 200:
			// Checks run after the unit menu's close animation ends. For example, a unit at level
			// 49 with lv_max 50 gets DLG_EVO_ERR_LEVEL and returns to mode 100. A unit with a
			// rev_unit_id opens the route dialog directly, while an ultimate evolution also needs
			// full attribute_exp.
			if (!MainMenu.Instance.m_DialogUnitMenu.m_Animation.isPlaying)
			{
				if (this.m_SelectUnit.level < this.m_SelectUnit.master.lv_max)
				{
					this.m_Dialog = Dialog.Open1B("DLG_EVO_ERR_LEVEL", "BTN_OK", true);
					this.m_Mode = 100;
				}
				else if (this.m_SelectUnit.master.rev_unit_id != 0)
				{
					this.m_EvoRootSelectDialog.Open(this.m_SelectUnit);
					this.m_Mode++;
				}
				else if (this.IsUltimateRev(ref this.m_SelectUnit.master))
				{
					if (this.m_SelectUnit.attribute_exp < this.m_SelectUnit.master.max_attribute_exp)
					{
						this.m_Dialog = Dialog.Open1B("DLG_EVO_ERR_ATTRIBUTE", "BTN_OK", true);
						this.m_Mode = 100;
					}
					else
					{
						this.m_EvoRootSelectDialog.Open(this.m_SelectUnit);
						this.m_Mode++;
					}
				}
			}
			break;
		case 201:
			// Waits until the route dialog has finished animating and has set m_isClose.
			if (!this.m_EvoRootSelectDialog.animation.isPlaying && this.m_EvoRootSelectDialog.m_isClose)
			{
				// A result of ALL is stored as NONE and returns to mode 100. Any other attribute
				// is stored and moves on to 202. The collider is released in both cases.
				if (this.m_EvoRootSelectDialog.m_ResultAttribute == PlayerUnitData.UnitAttribute.ALL)
				{
					MMUnitEvo.m_EvoAttribute = PlayerUnitData.UnitAttribute.NONE;
					this.m_Mode = 100;
				}
				else
				{
					MMUnitEvo.m_EvoAttribute = this.m_EvoRootSelectDialog.m_ResultAttribute;
					this.m_Mode++;
				}
				ResidentManager.SetDialogCollider(false);
				this.m_EvoRootSelectDialog.gameObject.SetActiveRecursively(false);
				Util.GcCollect();
			}
			break;
		case 202:
			// After switching to the evolution menu, mode 102 waits for this menu's close request.
			MainMenu.Instance.ChangeMenu(UIMainMenu.MENU_MODE.UNIT_EVO, false);
			this.m_Mode = 102;
			break;
		case 300:
			// Tutorial mode. Nothing happens until button 1 of the guide dialog is clicked. The
			// arrow is then placed on the first panel whose level equals lv_max.
			if (this.m_Dialog.dmode == Dialog.DIALOG_MODE._3B_BUTTON1_CLICK)
			{
				if (this.m_List != null)
				{
					for (int i = 0; i < this.m_List.Count; i++)
					{
						if (this.m_List[i].unit.level == this.m_List[i].unit.master.lv_max)
						{
							MainMenu.Instance.m_TutoArrowObj.SetUp(TutoArrowMenu.E_TYPE.TUTO_EVO_BASE_UNIT, this.m_List[i].transform);
							break;
						}
					}
				}
				if (MainMenu.m_UnitSortSw)
				{
					MainMenu.m_UnitSortSw = false;
					this.ResetUnitList();
					this.ResetButton();
				}
				else if (this.isClick)
				{
					UnitPanel tutoPanel = this.lastHitGO.GetComponent<UnitPanel>();
					// Only a max-level panel that is not DETAIL_LONG accepts a click here.
					if (null != tutoPanel && tutoPanel.unit.level == tutoPanel.unit.master.lv_max && tutoPanel.func != UnitPanel.FUNC.DETAIL_LONG)
					{
						this.m_SelectUnit = tutoPanel.unit;
						MainMenu.Instance.m_DialogUnitMenu.SetActive(true);
						MainMenu.Instance.m_DialogUnitMenu.Open(this.m_SelectUnit);
						MainMenu.Instance.m_DialogUnitMenu.m_SelectName.text = GameText.Get("DIALOG_SELECT");
						MainMenu.Instance.m_TutoArrowObj.SetActive(false);
						this.m_Mode = 301;
					}
					this.ResetButton();
				}
				else if (this.closeRequest)
				{
					base.Close(true);
				}
			}
			break;
		case 301:
			// The arrow is placed on the menu's button only after the menu reports it is fully
			// open.
			if (MainMenu.Instance.m_DialogUnitMenu.IsStayOpen())
			{
				MainMenu.Instance.m_TutoArrowObj.SetUp(TutoArrowMenu.E_TYPE.TUTO_EVO_DIALOG_BTN_1, MainMenu.Instance.m_DialogUnitMenu.gameObject.transform);
				this.m_Mode = 302;
			}
			break;
		case 302:
			if (MainMenu.Instance.m_DialogUnitMenu.isClick)
			{
				// Only the select button advances the tutorial. Other hits are ignored and the
				// menu stays open.
				if (MainMenu.Instance.m_DialogUnitMenu.lastHitObjName == "Button_sele_fav")
				{
					MMUnitEvo.m_BaseUnit = this.m_SelectUnit;
					Singleton<SoundManager>.Instance.PlaySE(SoundManager.SEID.SEIDPanelSelect);
					ResidentManager.SetDialogCollider(true);
					this.ResetButton();
					MainMenu.Instance.m_DialogUnitMenu.Close();
					MainMenu.Instance.m_DialogUnitMenu.Reset();
					MainMenu.Instance.m_TutoArrowObj.SetActive(false);
					this.m_Mode = 303;
					break;
				}
			}
			else if (this.closeRequest)
			{
				base.Close(true);
			}
			this.ResetButton();
			break;
		case 303:
			if (MainMenu.Instance.m_DialogUnitMenu.IsStayClose())
			{
				// The route dialog opens only after the unit menu has fully closed, so the two
				// dialogs never overlap.
				this.m_EvoRootSelectDialog.Open(this.m_SelectUnit);
				this.m_Mode = 304;
			}
			break;
		case 304:
			if (this.m_EvoRootSelectDialog.IsStayOpen())
			{
				MainMenu.Instance.m_TutoArrowObj.SetUp(TutoArrowMenu.E_TYPE.TUTO_EVO_DIALOG_BTN_2, base.transform);
				this.m_Mode = 305;
			}
			break;
		case 305:
			if (this.m_EvoRootSelectDialog.IsStayClose())
			{
				// Unlike mode 201, the tutorial stores the result without checking for ALL and
				// always goes on to 202.
				MMUnitEvo.m_EvoAttribute = this.m_EvoRootSelectDialog.m_ResultAttribute;
				this.m_Mode = 202;
				ResidentManager.SetDialogCollider(false);
				this.m_EvoRootSelectDialog.gameObject.SetActive(false);
				Util.GcCollect();
			}
			break;
		case 400:
			// After the guide dialog's OK button, the LOGIN menu is requested and this menu
			// closes.
			if (this.m_Dialog.dmode == Dialog.DIALOG_MODE._1B_BUTTON_CLICK)
			{
				MainMenu.Instance.ChangeMenu(UIMainMenu.MENU_MODE.LOGIN, false);
				base.Close(true);
			}
			break;
		case 1000:
			if (!this.m_UnitList.NowAnimation())
			{
				this.m_Mode = 100;
				this.ResetButton();
			}
			if (this.closeRequest)
			{
				base.Close(true);
			}
			break;
		}
	}

	private void SetUnitList()
	{
		// Page count is a rounded-up division. For example, 40 units at 20 per page gives exactly
		// 2 pages, and 41 gives 3.
		int pageCount = ClientData.m_PlayerUnitsSort.Count / GlobalDefines.UnitList_UsePagingCount;
		if (ClientData.m_PlayerUnitsSort.Count % GlobalDefines.UnitList_UsePagingCount != 0)
		{
			pageCount++;
		}
		this.m_UnitList.UseOriginalButton(MMUnitList.USE_ORIGINAL_BUTTON.ORIGINAL_BUTTON_UNIT);
		if (ClientData.m_PlayerUnitsSort.Count > GlobalDefines.UnitList_UsePagingCount)
		{
			this.m_UnitList.UsePagingList(true);
		}
		else
		{
			this.m_UnitList.UsePagingList(false);
			this.m_NowPage = 0;
		}
		this.m_SubMenuCtrl.SetActive(true);
		this.m_DragPanel = this.m_UnitList.GetActiveDraggablePanel();
		this.m_Grid = this.m_UnitList.GetActiveGrid();
		this.m_OriginalButton = this.m_UnitList.GetActiveOriginalButton();
		// The saved page is restored only when the last list shown belonged to the EVO group.
		// Otherwise the scroll is reset and the list starts at page 0.
		if (UIMenuCtrl.m_UnitListGroup != UIMenuCtrl.ULGroup.EVO)
		{
			this.m_DragPanel.ResetPosition();
			this.m_UnitList.SetDraggablePanelPosAndRange();
			this.m_NowPage = 0;
		}
		else if (UIMenuCtrl.m_UnitListPage != this.m_NowPage)
		{
			this.m_NowPage = UIMenuCtrl.m_UnitListPage;
		}
		UIMenuCtrl.m_UnitListGroup = UIMenuCtrl.ULGroup.EVO;
		// The unit count may have shrunk since the page was saved, for example after units were
		// consumed by an evolution. With 45 units and 20 per page, pageCount is 3, so a saved page
		// 5 is clamped to page 2 (shown as 3/3). With zero units pageCount is 0 and the page
		// stays 0.
		if (this.m_NowPage >= pageCount)
		{
			this.m_NowPage = Mathf.Max(pageCount - 1, 0);
			this.m_DragPanel.ResetPosition();
			this.m_UnitList.SetDraggablePanelPosAndRange();
		}
		this.m_UnitList.SetPageNumber(this.m_NowPage + 1, pageCount);
		UIMenuCtrl.m_UnitListPage = this.m_NowPage;
		// If panels from an earlier opening still exist, they are set up again in place instead of
		// being rebuilt.
		if (this.m_List != null && this.m_List.Count > 0)
		{
			this.ResetUnitList();
			return;
		}
		if (this.m_List == null)
		{
			this.m_List = new List<UnitPanel>(1400);
		}
		else
		{
			this.m_List.Clear();
		}
		bool usedChange = false;
		bool isFavorite = false;
		Transform button = null;
		UnitPanel unitPanel = null;
		// With 20 per page, page 2 covers indices 40 to 59. The loop stops early at the end of the
		// sorted unit list.
		int startIndex = this.m_NowPage * GlobalDefines.UnitList_UsePagingCount;
		int endIndex = startIndex + GlobalDefines.UnitList_UsePagingCount;
		int buttonIndex = 0;
		for (int i = startIndex; i < endIndex; i++)
		{
			if (i >= ClientData.m_PlayerUnitsSort.Count)
			{
				break;
			}
			if (this.m_List.Count == 0)
			{
				button = this.m_OriginalButton.transform;
			}
			else
			{
				// Clones go under the original's parent with zero local position and unit scale,
				// so the grid reposition lays them out.
				button = (UnityEngine.Object.Instantiate(this.m_OriginalButton, Vector3.zero, Quaternion.identity) as Transform);
				button.parent = this.m_OriginalButton.parent;
				button.localPosition = Vector3.zero;
				button.localScale = Vector3.one;
			}
			unitPanel = button.GetComponentInChildren<UnitPanel>();
			isFavorite = (ClientData.m_PlayerUnitsSort[i].favorite == 1);
			if (this.IsUseBaseUnit(ClientData.m_PlayerUnitsSort[i]))
			{
				unitPanel.Setup(ClientData.m_PlayerUnitsSort[i], -1, usedChange, false, isFavorite, UnitPanel.FUNC.DETAIL);
			}
			else
			{
				// Units that fail IsUseBaseUnit get DETAIL_LONG with their selection highlight
				// disabled. Mode 100 rejects these on click.
				unitPanel.Setup(ClientData.m_PlayerUnitsSort[i], -1, true, false, isFavorite, UnitPanel.FUNC.DETAIL_LONG, true);
				unitPanel.selectedPanel.enabled = false;
			}
			if (ClientData.m_PartyInfo.GetActivePartyMemberID(unitPanel.unit.instance_id) > 2)
			{
				unitPanel.ShowPartyPos(false);
				unitPanel.ShowUse(false, false);
			}
			// Click and long press send the Unit and UnitLong messages to this object, with
			// buttonIndex as the panel's position within the page.
			unitPanel.ReadyButton(buttonIndex, "Unit", base.gameObject, "UnitLong", base.gameObject);
			buttonIndex++;
			// Zero-padded names such as 000 and 001 keep name order the same as list order.
			button.name = string.Format("{0:000}", this.m_List.Count);
			this.m_List.Add(unitPanel);
		}
		// Shows the total number of owned units against the unit box limit, not the number on this
		// page.
		this.m_LabelBoxNum.text = string.Empty + ClientData.m_PlayerUnitsSort.Count + "/" + ClientData.m_ComPlayerData.max_unit.ToString();
		this.m_Grid.repositionNow = true;
	}

	/// <summary>
	/// Rebuilds the panels for a new page. Clones are detached right after Destroy, because Unity
	/// destroys objects only at the end of the frame and the grid must not still see them when it
	/// repositions.
	/// </summary>
	private void SetUnitPageList()
	{
		if (this.m_List != null && this.m_List.Count > 0)
		{
			for (int i = 0; i < this.m_List.Count; i++)
			{
				if (this.m_OriginalButton != this.m_List[i].transform)
				{
					UnityEngine.Object.Destroy(this.m_List[i].transform.gameObject);
					this.m_List[i].transform.parent = null;
				}
			}
			this.m_List.Clear();
			Util.GcCollect();
		}
		this.m_DragPanel.ResetPosition();
		if (this.m_List == null)
		{
			this.m_List = new List<UnitPanel>(1400);
		}
		else
		{
			this.m_List.Clear();
		}
		bool usedChange = false;
		bool isFavorite = false;
		Transform button = null;
		UnitPanel unitPanel = null;
		int startIndex = this.m_NowPage * GlobalDefines.UnitList_UsePagingCount;
		int endIndex = startIndex + GlobalDefines.UnitList_UsePagingCount;
		int buttonIndex = 0;
		for (int i = startIndex; i < endIndex; i++)
		{
			if (i >= ClientData.m_PlayerUnitsSort.Count)
			{
				break;
			}
			if (this.m_List.Count == 0)
			{
				button = this.m_OriginalButton.transform;
			}
			else
			{
				button = (UnityEngine.Object.Instantiate(this.m_OriginalButton, Vector3.zero, Quaternion.identity) as Transform);
				button.parent = this.m_OriginalButton.parent;
				button.localPosition = Vector3.zero;
				button.localScale = Vector3.one;
			}
			unitPanel = button.GetComponentInChildren<UnitPanel>();
			isFavorite = (ClientData.m_PlayerUnitsSort[i].favorite == 1);
			if (this.IsUseBaseUnit(ClientData.m_PlayerUnitsSort[i]))
			{
				unitPanel.Setup(ClientData.m_PlayerUnitsSort[i], -1, usedChange, false, isFavorite, UnitPanel.FUNC.DETAIL);
			}
			else
			{
				unitPanel.Setup(ClientData.m_PlayerUnitsSort[i], -1, true, false, isFavorite, UnitPanel.FUNC.DETAIL_LONG, true);
				unitPanel.selectedPanel.enabled = false;
			}
			if (ClientData.m_PartyInfo.GetActivePartyMemberID(unitPanel.unit.instance_id) > 2)
			{
				unitPanel.ShowPartyPos(false);
				unitPanel.ShowUse(false, false);
			}
			unitPanel.ReadyButton(buttonIndex, "Unit", base.gameObject, "UnitLong", base.gameObject);
			buttonIndex++;
			button.name = string.Format("{0:000}", this.m_List.Count);
			this.m_List.Add(unitPanel);
		}
		this.m_Grid.repositionNow = true;
		this.m_UnitList.SetDraggablePanelPosAndRange();
	}

	/// <summary>
	/// Applies the current page's unit data to the existing panels in order. A null entry is
	/// skipped without using up a panel, so panels fill in order past any gaps.
	/// </summary>
	private void ResetUnitList()
	{
		bool usedChange = false;
		bool isFavorite = false;
		int startIndex = this.m_NowPage * GlobalDefines.UnitList_UsePagingCount;
		int endIndex = startIndex + GlobalDefines.UnitList_UsePagingCount;
		int panelIndex = 0;
		for (int i = startIndex; i < endIndex; i++)
		{
			if (i >= ClientData.m_PlayerUnitsSort.Count)
			{
				break;
			}
			if (ClientData.m_PlayerUnitsSort[i] != null)
			{
				isFavorite = (ClientData.m_PlayerUnitsSort[i].favorite == 1);
				if (this.IsUseBaseUnit(ClientData.m_PlayerUnitsSort[i]))
				{
					this.m_List[panelIndex].Setup(ClientData.m_PlayerUnitsSort[i], -1, usedChange, false, isFavorite, UnitPanel.FUNC.DETAIL);
				}
				else
				{
					this.m_List[panelIndex].Setup(ClientData.m_PlayerUnitsSort[i], -1, true, false, isFavorite, UnitPanel.FUNC.DETAIL_LONG, true);
					this.m_List[panelIndex].selectedPanel.enabled = false;
				}
				if (ClientData.m_PartyInfo.GetActivePartyMemberID(this.m_List[panelIndex].unit.instance_id) > 2)
				{
					this.m_List[panelIndex].ShowPartyPos(false);
					this.m_List[panelIndex].ShowUse(false, false);
				}
				panelIndex++;
			}
		}
	}

	private bool IsUseBaseUnit(MasterDataRTD.UnitData unitData)
	{
		// A unit counts as a usable base only when its master need_pt is nonzero.
		return unitData.master.need_pt != 0;
	}

	/// <summary>
	/// Wraps from the first page to the last. For example, with 3 pages, going back from page 0
	/// lands on page 2.
	/// </summary>
	private void ClickBackPage()
	{
		int pageCount = ClientData.m_PlayerUnitsSort.Count / GlobalDefines.UnitList_UsePagingCount;
		if (ClientData.m_PlayerUnitsSort.Count % GlobalDefines.UnitList_UsePagingCount != 0)
		{
			pageCount++;
		}
		this.m_NowPage--;
		if (this.m_NowPage < 0)
		{
			this.m_NowPage = pageCount - 1;
		}
		this.m_UnitList.SetPageNumber(this.m_NowPage + 1, pageCount);
		UIMenuCtrl.m_UnitListPage = this.m_NowPage;
		this.SetUnitPageList();
	}

	/// <summary>
	/// Wraps from the last page to the first. For example, with 3 pages, going forward from page 2
	/// lands on page 0.
	/// </summary>
	private void ClickNextPage()
	{
		int pageCount = ClientData.m_PlayerUnitsSort.Count / GlobalDefines.UnitList_UsePagingCount;
		if (ClientData.m_PlayerUnitsSort.Count % GlobalDefines.UnitList_UsePagingCount != 0)
		{
			pageCount++;
		}
		this.m_NowPage++;
		if (this.m_NowPage >= pageCount)
		{
			this.m_NowPage = 0;
		}
		this.m_UnitList.SetPageNumber(this.m_NowPage + 1, pageCount);
		UIMenuCtrl.m_UnitListPage = this.m_NowPage;
		this.SetUnitPageList();
	}

	/// <summary>
	/// True when any of the four attribute-specific ultimate evolution IDs is nonzero. Mode 200
	/// uses this to require full attribute_exp.
	/// </summary>
	private bool IsUltimateRev(ref MasterDataRTD.UnitMaster data)
	{
		bool result = false;
		if (data.ultimate_rev_unit_id_fire != 0 || data.ultimate_rev_unit_id_water != 0 || data.ultimate_rev_unit_id_shine != 0 || data.ultimate_rev_unit_id_dark != 0)
		{
			result = true;
		}
		return result;
	}
}
