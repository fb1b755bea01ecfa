/*
 * Runs the helper selection menu as a per-frame state machine in Update, keyed on m_Mode. It
 * fetches helpers unless the cached list is newest, loads unit and accessory icons, builds one row
 * per helper by cloning a template row, then waits for a tap or a long press. Choosing a row
 * stores its data in MainMenu.m_HelperData and moves on to quest confirmation, while having no
 * helpers opens the menu empty and goes straight to confirmation. A reload button refetches the
 * list, and a RESTART result diverts to a master database redownload before resuming.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MMHelper : UIMenuCtrl
{
	public UISprite m_Banner;

	public UIDraggablePanel m_DragPanel;

	public UIGrid m_Grid;

	public Transform m_OriginalButton;

	/// <summary>
	/// Row wrappers in creation order; the first wraps the template row itself, which is reused
	/// rather than destroyed.
	/// </summary>
	private List<HelperMenu.Helper> m_List;

	public GameObject m_ListAnimRoot;

	public GameObject m_ListReloadButton;

	private Dialog m_Dialog;

	/// <summary>
	/// Time of the last reload press; DateTime.MinValue means never, which keeps the reload
	/// available.
	/// </summary>
	private DateTime m_ReloadHideStart;

	/// <summary>
	/// Mode that state 30000 returns to once the redownload post-process ends.
	/// </summary>
	private int m_ReturnModeAfterRedownloadMDB;

	public MMHelper()
	{
	}

	protected override void Start()
	{
		base.Start();
		this.m_ReloadHideStart = DateTime.MinValue;
	}

	public override void Reset()
	{
		base.Reset();
		this.m_MyMode = UIMainMenu.MENU_MODE.SELECT_HELPER;
		this.m_BackMode = UIMainMenu.MENU_MODE.SELECT_QUEST;
		this.m_TitleKey = "MT_HELPER";
		this.m_UnderMessageKey = "MS_HELPER";
		this.m_HelpKey = "MH_HELPER";
		// Cloned rows are destroyed but the template is kept, so that later builds can clone it
		// again.
		if (this.m_List != null && this.m_List.Count > 0)
		{
			for (int i = 0; i < this.m_List.Count; i++)
			{
				if (this.m_OriginalButton != this.m_List[i].m_Transform)
				{
					UnityEngine.Object.Destroy(this.m_List[i].m_Transform.gameObject);
				}
			}
			this.m_List.Clear();
			Util.GcCollect();
		}
		this.m_DragPanel.ResetMomentum();
	}

	public void CreateHelperMenu()
	{
		if (ClientData.m_Helpers == null || ClientData.m_Helpers.Length == 0)
		{
			this.m_List = new List<HelperMenu.Helper>(20);
			return;
		}
		if (this.m_List != null)
		{
			this.m_List.Clear();
		}
		else
		{
			this.m_List = new List<HelperMenu.Helper>(20);
		}
		Transform transform = null;
		for (int i = 0; i < ClientData.m_Helpers.Length; i++)
		{
			// The first helper reuses the template row; each further helper gets a clone parented
			// beside it, reset to zero position and unit scale for the grid to lay out.
			if (this.m_List.Count == 0)
			{
				transform = this.m_OriginalButton.transform;
			}
			else
			{
				transform = (UnityEngine.Object.Instantiate(this.m_OriginalButton, Vector3.zero, Quaternion.identity) as Transform);
				transform.parent = this.m_OriginalButton.parent;
				transform.localPosition = Vector3.zero;
				transform.localScale = Vector3.one;
			}
			// Names are zero-padded indexes such as "000" and "001"; the click handler compares
			// the tapped row's parent name against these to find the helper.
			transform.name = string.Format("{0:000}", this.m_List.Count);
			HelperMenu.Helper helper = new HelperMenu.Helper();
			helper.Setup(transform, ClientData.m_Helpers[i], base.gameObject);
			this.m_List.Add(helper);
		}
		this.m_Grid.repositionNow = true;
	}

	protected void Update()
	{
		if (!base.BaseUpdate())
		{
			return;
		}
		switch (this.m_Mode)
		{
		case 0:
			// States 0 to 2 skip the fetch when the cached helpers are newest; otherwise they
			// start GetHelpers and poll until it ends, and a RESTART result redownloads and then
			// refetches from state 1.
			if (ClientData.IsNewestHelpers())
			{
				this.m_Mode = 50;
			}
			else
			{
				this.m_Mode++;
			}
			break;
		case 1:
			base.StartCoroutine(Singleton<ComManager>.Instance.GetHelpers());
			this.m_Mode++;
			break;
		case 2:
			if (ComManager.IsEnd())
			{
				if (ComManager.m_LastError == CommunicationRTD.PROC_CODE.RESTART)
				{
					this.StartRedownloadMDB(1);
				}
				else
				{
					this.m_Mode = 50;
				}
			}
			break;
		default:
			// State 50 hides the reload button during its cooldown, 51 requests icons, 52 builds
			// rows after loading, and 53 waits for the open request to clear; 5000 is the
			// empty-list path.
			switch (this.m_Mode)
			{
			case 50:
				if (!this.IsHelpersReloadActive())
				{
					this.m_ListReloadButton.SetActiveRecursively(false);
				}
				if (ClientData.m_Helpers == null || ClientData.m_Helpers.Length == 0)
				{
					this.CreateHelperMenu();
					MainMenu.m_HelperData = null;
					this.m_Mode = 5000;
				}
				else
				{
					MMQuest.QuestGroupParam questGroupParam = MMQuest.GetQuestGroupParam();
					this.m_Banner.spriteName = questGroupParam.banner_bg_texture;
					UIUtil.SetQuestBannerAtlas(ref this.m_Banner);
					this.m_Mode++;
				}
				break;
			case 51:
				Singleton<IconAssetBundleManager>.Instance.SetRequestUnitIconByPartyAndHelpers();
				Singleton<IconAssetBundleManager>.Instance.SetRequestAcceIconByPartyAndHelpers();
				this.m_Mode++;
				break;
			case 52:
				if (!Singleton<IconAssetBundleManager>.Instance.IsLoading())
				{
					// Before the tutorial is completed, tabs and all back navigation are disabled
					// on this menu.
					if (!ClientData.IsTutorialCompleat())
					{
						MainMenu.Instance.SetTabActive(false);
						MainMenu.SetLocalBackButton(false);
						MainMenu.BackEnable(false);
						this.m_BackEnable = false;
					}
					this.CreateHelperMenu();
					this.Open();
					this.m_Mode = 53;
				}
				break;
			case 53:
				if (!this.openRequest)
				{
					this.menuActive = true;
					this.m_Mode = 100;
				}
				break;
			default:
				// With no helpers, once no menu is closing, the template row is hidden and the
				// menu opens; state 5001 then goes on to confirmation with no helper.
				if (this.m_Mode == 5000 && UIMenuCtrl.m_CloseMenuCount == 0)
				{
					this.m_OriginalButton.gameObject.SetActiveRecursively(false);
					this.Open();
					this.m_Mode++;
				}
				break;
			}
			break;
		case 100:
			if (!this.m_ListReloadButton.activeSelf && this.IsHelpersReloadActive())
			{
				this.m_ListReloadButton.SetActiveRecursively(true);
			}
			if (this.isClick)
			{
				// Object "A" selects the row's helper and "B" opens that unit's detail view.
				if (this.lastHitObjName == "A")
				{
					int num = -1;
					for (int i = 0; i < this.m_List.Count; i++)
					{
						if (this.m_List[i].m_Transform.name == this.lastHitParentObjName)
						{
							num = i;
							break;
						}
					}
					if (num == -1)
					{
						return;
					}
					MainMenu.m_HelperData = this.m_List[num].m_HelperData;
					// A party with PT_NUM 6 goes to its own confirm menu; any other party is
					// routed through the parent UI message.
					if (MainMenu.m_SelectedQuest.PT_NUM == 6)
					{
						MainMenu.Instance.ChangeMenu(UIMainMenu.MENU_MODE.QUEST_CONFIRM_6, false);
					}
					else
					{
						this.parentUI.SendMessage("Helper2Confirm");
					}
					Singleton<CutinAssetBundleManager>.Instance.SetRequestByAllParty(CutinAssetBundleManager.UseType.PARTY);
					this.m_Mode++;
				}
				else if (this.lastHitObjName == "B")
				{
					UnitPanel unitPanel = this.lastHitParentGO.GetComponentInChildren<UnitPanel>();
					if (null != unitPanel)
					{
						unitPanel.unit.isHelper = true;
						MMUnitDetail.SetUnitData(unitPanel.unit);
						this.parentUI.SendMessage("UnitDetail");
						this.m_Mode++;
					}
				}
				this.ResetButton();
			}
			else if (this.isLongPress)
			{
				if (Singleton<ResidentManager>.Instance.m_DialogCollider.enabled)
				{
					this.ResetButton();
				}
				else
				{
					if (null != this.longPressButton)
					{
						UnitPanel component = this.longPressedGO.GetComponent<UnitPanel>();
						if (null != component)
						{
							component.unit.isHelper = true;
							MMUnitDetail.SetUnitData(component.unit);
							this.parentUI.SendMessage("UnitDetail");
							this.m_Mode++;
						}
					}
					this.ResetButton();
				}
			}
			else if (this.closeRequest)
			{
				base.Close(true);
			}
			else if (!MainMenu.Instance.UpdateLoginReset())
			{
				MainMenu.Instance.UpdateQuestListReset();
			}
			break;
		case 101:
			if (!Singleton<CutinAssetBundleManager>.Instance.IsLoading())
			{
				if (this.closeRequest)
				{
					base.Close(true);
				}
			}
			break;
		// The reload path waits for the out animation and refetches. It then clears old rows and
		// requests icons, rebuilds while playing the in animation and closing the loading dialog,
		// and returns to 100 or the empty path.
		case 1000:
			if (!this.m_ListAnimRoot.animation.isPlaying)
			{
				this.m_Mode++;
			}
			break;
		case 1001:
			base.StartCoroutine(Singleton<ComManager>.Instance.GetHelpers());
			this.m_Mode++;
			break;
		case 1002:
			if (ComManager.IsEnd())
			{
				if (ComManager.m_LastError == CommunicationRTD.PROC_CODE.RESTART)
				{
					this.StartRedownloadMDB(1001);
				}
				else
				{
					this.m_Mode = 1003;
				}
			}
			break;
		case 1003:
			if (this.m_List != null && this.m_List.Count > 0)
			{
				for (int j = 0; j < this.m_List.Count; j++)
				{
					if (this.m_OriginalButton != this.m_List[j].m_Transform)
					{
						UnityEngine.Object.Destroy(this.m_List[j].m_Transform.gameObject);
					}
				}
				this.m_List.Clear();
				Util.GcCollect();
			}
			this.m_DragPanel.ResetMomentum();
			Singleton<IconAssetBundleManager>.Instance.SetRequestUnitIconByPartyAndHelpers();
			Singleton<IconAssetBundleManager>.Instance.SetRequestAcceIconByPartyAndHelpers();
			this.m_Mode++;
			break;
		case 1004:
			if (!Singleton<IconAssetBundleManager>.Instance.IsLoading())
			{
				this.CreateHelperMenu();
				this.m_ListAnimRoot.animation.Play("UI_in");
				this.m_Dialog.CloseRequest();
				this.m_Mode++;
			}
			break;
		case 1005:
			if (!this.m_ListAnimRoot.animation.isPlaying)
			{
				if (ClientData.m_Helpers == null || ClientData.m_Helpers.Length == 0)
				{
					MainMenu.m_HelperData = null;
					this.m_Mode = 5000;
				}
				else
				{
					this.m_Mode = 100;
				}
			}
			break;
		case 5001:
			if (!this.openRequest)
			{
				this.menuActive = true;
				if (MainMenu.m_SelectedQuest.PT_NUM == 6)
				{
					MainMenu.Instance.ChangeMenu(UIMainMenu.MENU_MODE.QUEST_CONFIRM_6, false);
				}
				else
				{
					this.parentUI.SendMessage("Helper2Confirm");
				}
				this.WaitClose();
			}
			break;
		case 30000:
			if (!MMCommons.IsRunningPostProcess_GetMasterHashCheck())
			{
				this.m_Mode = this.m_ReturnModeAfterRedownloadMDB;
			}
			break;
		}
	}

	/// <summary>
	/// Only a RESTART result starts the redownload; any other result jumps directly to the given
	/// mode.
	/// </summary>
	private void StartRedownloadMDB(int nextModeAfterRedownloadMDB)
	{
		if (ComManager.m_LastError != CommunicationRTD.PROC_CODE.RESTART)
		{
			this.m_Mode = nextModeAfterRedownloadMDB;
			return;
		}
		IEnumerator routine = MMCommons.RedownloadMasterDB(this, new ComManager.COMQ[1], new MMCommons.Callback_RedownloadMDB(MMCommons.CallbackRedownloadMDB_Begin_Default), new MMCommons.Callback_RedownloadMDB(MMCommons.CallbackRedownloadMDB_Downloading_Default), new MMCommons.Callback_RedownloadMDB(MMCommons.CallbackRedownloadMDB_End_Default));
		base.StartCoroutine(routine);
		this.m_Mode = 30000;
		this.m_ReturnModeAfterRedownloadMDB = nextModeAfterRedownloadMDB;
	}

	/// <summary>
	/// Ignored unless the menu is idle in state 100, so presses during a reload do nothing.
	/// </summary>
	public void ClickChange()
	{
		if (this.m_Mode == 100)
		{
			Singleton<SoundManager>.Instance.PlaySE(SoundManager.SEID.SEIDButtonOK);
			this.m_Dialog = Dialog.OpenLoading("HELPER_RELOADING");
			this.m_ListAnimRoot.animation.Play("UI_out");
			this.m_ListReloadButton.SetActiveRecursively(false);
			this.m_ReloadHideStart = ClientData.GetNowTime();
			this.m_Mode = 1000;
		}
	}

	public bool IsHelpersReloadActive()
	{
		// True when reload was never pressed or at least 7 seconds have passed; e.g. a press at
		// t=10 s makes it available again from t=17 s.
		return this.m_ReloadHideStart == DateTime.MinValue || (ClientData.GetNowTime() - this.m_ReloadHideStart).TotalSeconds >= 7.0;
	}
}
