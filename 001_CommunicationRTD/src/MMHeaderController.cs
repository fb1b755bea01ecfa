/*
 * Drives the main menu header. Refresh methods copy player values, from ClientData.m_ComPlayerData
 * or from caller-supplied numbers, into the AP, money, soul stone, experience and rank widgets.
 * The component disables itself in Awake, so it only reacts to calls. The login bonus section
 * decides whether the sequential login bonus dialog may open. That check looks up the unique
 * dialogs under the quest menu on first need and caches them until OnDestroy releases them.
 */
using System;
using UnityEngine;

public class MMHeaderController : Singleton<MMHeaderController>
{
	[SerializeField]
	private UILabel m_ApLabel;

	[SerializeField]
	private UILabel m_MoneyLabel;

	[SerializeField]
	private UILabel m_SoulStoneLabel;

	[SerializeField]
	private UIAlignedSprite[] m_Rank;

	[SerializeField]
	private UILabel m_NextExpLabel;

	[SerializeField]
	private UISlider m_ExpSlider;

	[SerializeField]
	private UISlider m_ApSlider;

	[SerializeField]
	private UISprite[] m_LoginBonusIcons;

	[SerializeField]
	private UISprite m_TopTitleBG;

	private UniqueDialog[] m_UniqueDialogs;

	/// <summary>
	/// Menu modes during which the login bonus dialog is not offered; this list is only consulted
	/// when MainMenu.Instance exists.
	/// </summary>
	private UIMainMenu.MENU_MODE[] m_ExclusionLoginBonus = new UIMainMenu.MENU_MODE[]
	{
		UIMainMenu.MENU_MODE.UNIT_UNION_BASE,
		UIMainMenu.MENU_MODE.UNIT_UNION,
		UIMainMenu.MENU_MODE.UNIT_UNION_LIST,
		UIMainMenu.MENU_MODE.UNIT_EVO_BASE,
		UIMainMenu.MENU_MODE.UNIT_EVO,
		UIMainMenu.MENU_MODE.UNIT_EVO_LIST,
		UIMainMenu.MENU_MODE.UNIT_SPCOMP_BASE,
		UIMainMenu.MENU_MODE.UNIT_SPCOMP,
		UIMainMenu.MENU_MODE.UNIT_SPCOMP_LIST,
		UIMainMenu.MENU_MODE.QUEST_RESULT,
		UIMainMenu.MENU_MODE.UNIT_DETAIL,
		UIMainMenu.MENU_MODE.UNIT_DETAIL_IPHONE_5,
		UIMainMenu.MENU_MODE.ETC_OPTION,
		UIMainMenu.MENU_MODE.ETC_CHANGE_NAME,
		UIMainMenu.MENU_MODE.GACHA_NORMAL,
		UIMainMenu.MENU_MODE.GACHA_RARE,
		UIMainMenu.MENU_MODE.GACHA_NORMAL_10,
		UIMainMenu.MENU_MODE.GACHA_COMMON
	};

	/// <summary>
	/// Cleared by SetEnableLoginBonusDialog(false), which also closes an open dialog; while false,
	/// IsAvailableLoginBonusDialog returns false.
	/// </summary>
	private bool m_IsEnableLoginBonusDlg = true;

	public MMHeaderController()
	{
	}

	protected override void Awake()
	{
		base.Awake();
		base.enabled = false;
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		Util.Release(this.m_UniqueDialogs);
		this.m_UniqueDialogs = null;
	}

	public void UpdateExp()
	{
		int rank = ClientData.m_ComPlayerData.rank;
		int exp_cur = ClientData.m_ComPlayerData.exp_cur;
		int exp_next = ClientData.m_ComPlayerData.exp_next;
		// Fill ratio of current to next-rank experience, e.g. 300 of 1200 gives 0.25.
		this.m_ExpSlider.sliderValue = (float)exp_cur / (float)exp_next;
		// Each rank sprite shows one decimal digit, least significant first, by shifting its atlas
		// offset; for rank 123 with three sprites the offsets are 3, 2, 1, and digits beyond the
		// array length are dropped.
		for (int i = 0; i < this.m_Rank.Length; i++)
		{
			this.m_Rank[i].Offset = new Vector2((float)(rank % 10), 0f);
			rank /= 10;
		}
		int num = exp_next - exp_cur;
		if (num < 0)
		{
			num = 0;
		}
		// A next value of 9999999 or more is shown as "-"; otherwise the remaining amount is
		// shown, clamped at zero.
		if (exp_next >= 9999999)
		{
			this.m_NextExpLabel.text = "-";
		}
		else
		{
			this.m_NextExpLabel.text = Util.GetCommnaFormatString(num);
		}
	}

	public void UpdateExp(int rankNum, int curNum, int nextNum)
	{
		int rank = rankNum;
		int exp_cur = curNum;
		int exp_next = nextNum;
		this.m_ExpSlider.sliderValue = (float)exp_cur / (float)exp_next;
		for (int i = 0; i < this.m_Rank.Length; i++)
		{
			this.m_Rank[i].Offset = new Vector2((float)(rank % 10), 0f);
			rank /= 10;
		}
		int num = exp_next - exp_cur;
		if (num < 0)
		{
			num = 0;
		}
		if (exp_next >= 9999999)
		{
			this.m_NextExpLabel.text = "-";
		}
		else
		{
			this.m_NextExpLabel.text = Util.GetCommnaFormatString(num);
		}
	}

	public void UpdateAP()
	{
		int action_point = ClientData.m_ComPlayerData.action_point;
		int max_action_point = ClientData.m_ComPlayerData.max_action_point;
		this.m_ApLabel.text = action_point.ToString() + "/" + max_action_point.ToString();
		this.m_ApSlider.sliderValue = (float)action_point / (float)max_action_point;
	}

	public void UpdateAP(int curNum, int maxNum)
	{
		int action_point = curNum;
		int max_action_point = maxNum;
		this.m_ApLabel.text = action_point.ToString() + "/" + max_action_point.ToString();
		this.m_ApSlider.sliderValue = (float)action_point / (float)max_action_point;
	}

	public void UpdateMoney()
	{
		this.m_MoneyLabel.text = Util.GetCommnaFormatString(ClientData.m_ComPlayerData.game_money);
	}

	public void UpdateMoney(int num)
	{
		this.m_MoneyLabel.text = Util.GetCommnaFormatString(num);
	}

	public void UpdateSoulStone()
	{
		this.m_SoulStoneLabel.text = Util.GetCommnaFormatString(ClientData.m_ComPlayerData.total_paid_point);
	}

	public void UpdateSoulStone(int num)
	{
		this.m_SoulStoneLabel.text = Util.GetCommnaFormatString(num);
	}

	public void UpdateLoginBonus()
	{
		int sequence_login_days = ClientData.m_ComPlayerData.sequence_login_days;
		// The streak is clamped to 1..7, then icons whose index is below it are enabled; e.g. 3
		// days lights icons 0 to 2, and 0 days still lights icon 0.
		if (sequence_login_days < 1)
		{
			sequence_login_days = 1;
		}
		else if (sequence_login_days > 7)
		{
			sequence_login_days = 7;
		}
		for (int i = 0; i < this.m_LoginBonusIcons.Length; i++)
		{
			if (this.m_LoginBonusIcons[i] != null)
			{
				this.m_LoginBonusIcons[i].enabled = (i <= sequence_login_days - 1);
			}
		}
	}

	public void SetEnableLoginBonusDialog(bool enable)
	{
		this.m_IsEnableLoginBonusDlg = enable;
		if (!enable)
		{
			UILoginBonusDialog uiloginBonusDialog = Singleton<ResidentManager>.Instance.m_UILoginBonusDialog;
			if (uiloginBonusDialog != null)
			{
				uiloginBonusDialog.ReqestClose(true);
			}
		}
	}

	/// <summary>
	/// Checks run in order: the enable flag, whether a menu change is allowed, whether the mode is
	/// excluded, whether any general dialog is open, whether an active unique dialog exists under
	/// the MMQuest menu, and finally tutorial completion.
	/// </summary>
	private bool IsAvailableLoginBonusDialog()
	{
		if (!this.m_IsEnableLoginBonusDlg)
		{
			return false;
		}
		if (MainMenu.Instance != null)
		{
			if (!MainMenu.Instance.IsMenuChangeEnable())
			{
				return false;
			}
			for (int i = 0; i < this.m_ExclusionLoginBonus.Length; i++)
			{
				if (MainMenu.Instance.m_MenuMode == this.m_ExclusionLoginBonus[i])
				{
					return false;
				}
			}
		}
		if (Dialog.IsOpenDialog())
		{
			return false;
		}
		// Searched only while the cache is null, so if no MMQuest menu is found the search repeats
		// on the next call.
		if (this.m_UniqueDialogs == null && MainMenu.Instance != null)
		{
			UIMenuCtrl[] menuCtrls = MainMenu.Instance.m_MenuCtrls;
			Type typeFromHandle = typeof(MMQuest);
			foreach (UIMenuCtrl uimenuCtrl in menuCtrls)
			{
				// This is an exact type match, so subclasses of MMQuest are skipped; passing true
				// includes inactive children, so hidden dialogs are cached too.
				if (uimenuCtrl.GetType().Equals(typeFromHandle))
				{
					this.m_UniqueDialogs = uimenuCtrl.GetComponentsInChildren<UniqueDialog>(true);
				}
			}
		}
		if (this.m_UniqueDialogs != null)
		{
			UniqueDialog[] uniqueDialogs = this.m_UniqueDialogs;
			foreach (UniqueDialog uniqueDialog in uniqueDialogs)
			{
				if (uniqueDialog.gameObject.activeSelf)
				{
					return false;
				}
			}
		}
		return ClientData.IsTutorialCompleat();
	}

	public void OpenSeqLoginBonus()
	{
		if (!this.IsAvailableLoginBonusDialog())
		{
			return;
		}
		UILoginBonusDialog uiloginBonusDialog = Singleton<ResidentManager>.Instance.m_UILoginBonusDialog;
		// Returning here when the dialog is already open avoids replaying the select sound and
		// opening it a second time.
		if (uiloginBonusDialog.IsOpen())
		{
			return;
		}
		Singleton<SoundManager>.Instance.PlaySE(SoundManager.SEID.SEIDPanelSelect);
		uiloginBonusDialog.Open(false);
	}

	public static void SetVisible_TitleBG(bool sw)
	{
		// Does nothing when the singleton or the sprite is missing.
		if (null != Singleton<MMHeaderController>.Instance && null != Singleton<MMHeaderController>.Instance.m_TopTitleBG)
		{
			Singleton<MMHeaderController>.Instance.m_TopTitleBG.enabled = sw;
		}
	}
}
