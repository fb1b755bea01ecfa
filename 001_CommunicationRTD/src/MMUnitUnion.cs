using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The fusion (level up) screen: the base unit chosen on the base list (m_BaseUnit) and up to six
/// material units chosen on the material list, which writes them into m_UnitPanels. It shows the
/// experience the materials give and the money it costs; the go button sends the fusion, takes the
/// materials and the money away, adds the experience the server granted to the base unit and shows
/// how well it went (normal, great or best).
/// </summary>
public class MMUnitUnion : UIMenuCtrl
{
	public static MMUnitUnion Instance;

	public static MasterDataRTD.UnitData m_BaseUnit;

	private const int UNION_MAX = 6;

	public UnitPanel[] m_UnitPanels;
	public UnitPanel m_BuPanel;

	public UILabel m_LabelTotalExp;
	public UILabel m_LabelNextExp;
	public UILabel m_LabelPrice;
	public UILabel m_BuLevel;
	public UILabel m_BuHP;
	public UILabel m_BuAtk;
	public UILabel m_BuHeal;

	[SerializeField] private GameObject m_BtnGo;
	[SerializeField] private UnionEffect m_EffectRoot;
	[SerializeField] private string m_EffectAnimName = "union_effect";

	private UnitSelector m_UnitSelector = new UnitSelector();
	private bool isClickSelect = false;
	private Dialog m_dialog;
	private List<ulong> m_MaterialUnits;
	private int m_UnionPrice;
	private int m_ReturnModeAfterRedownloadMDB;

	void Awake()
	{
		Instance = this;
	}

	void OnDestroy()
	{
		if (Instance == this)
		{
			Instance = null;
		}
	}

	/// <summary>
	/// Empties the material slots (when the unit menu is entered afresh).
	/// </summary>
	public void ClearMaterialUnits()
	{
		for (int i = 0; i < m_UnitPanels.Length; i++)
		{
			m_UnitPanels[i].ClearEmpty();
		}
	}

	public override void Reset()
	{
		base.Reset();

		m_MyMode = UIMainMenu.MENU_MODE.UNIT_UNION;
		m_BackMode = UIMainMenu.MENU_MODE.UNIT_UNION_BASE;
		m_TitleKey = "MT_UNIT_LVUP";
		m_UnderMessageKey = "MS_UNIT_LVUP";
		m_HelpKey = "MH_UNIT_LVUP";
		isClickSelect = false;
		m_dialog = null;
		if (m_EffectRoot != null)
		{
			m_EffectRoot.SoulEffectStop();
			m_EffectRoot.ShineEffectStop();
		}
	}

	protected void Update()
	{
		if (!BaseUpdate())
			return;

		switch (m_Mode)
		{
		case 0:
			if (UIMenuCtrl.m_CloseMenuCount == 0)
			{
				DisplayItems();
				Open();
				m_Mode++;
			}
			break;
		case 1:
			if (!openRequest)
			{
				menuActive = true;
				m_Mode = 100;
				// The fusion guide continues here with its third tip.
				if (SaveDataManager.Tutorial_Union == 2)
				{
					m_dialog = Dialog.Open1B("LVUP_TIPS_03", "BTN_OK", true);
					SaveDataManager.Tutorial_Union++;
					SaveDataManager.SaveUnionTutorial();
					m_Mode = 2000;
				}
			}
			break;

		case 100:
			if (isClick)
			{
				if (lastHitObjName == "BaseUnitIcon")
				{
					Singleton<SoundManager>.Instance.PlaySE(SoundManager.SEID.SEIDButtonOK);
					ClearMaterialUnits();
					MainMenu.Instance.ChangeMenu(UIMainMenu.MENU_MODE.UNIT_UNION_BASE, true);
					m_Mode = 1000;
				}
				else if (lastHitObjName.StartsWith("unitIcon"))
				{
					MainMenu.Instance.ChangeMenu(UIMainMenu.MENU_MODE.UNIT_UNION_LIST, false);
					m_Mode = 1000;
				}
				ResetButton();
			}
			else if (isLongPress)
			{
				if (Singleton<ResidentManager>.Instance.m_DialogCollider.enabled)
				{
					ResetButton();
					break;
				}
				if (null != longPressButton)
				{
					UnitPanel up = longPressedGO.GetComponent<UnitPanel>();
					if (null != up && null != up.unit)
					{
						MMUnitDetail.SetUnitData(up.unit);
						parentUI.SendMessage("UnitDetail");
					}
				}
				ResetButton();
			}
			else if (isClickSelect)
			{
				isClickSelect = false;
				MainMenu.Instance.ChangeMenu(UIMainMenu.MENU_MODE.UNIT_UNION_LIST, false);
				m_Mode = 1000;
			}
			else if (closeRequest)
			{
				ClearMaterialUnits();
				Close(true);
			}
			break;

		case 200:
			StartCoroutine(Singleton<ComManager>.Instance.ComposeUnit(m_BaseUnit.instance_id, m_MaterialUnits));
			m_Mode++;
			break;
		case 201:
			if (ComManager.IsEnd())
			{
				if (ComManager.m_LastError == CommunicationRTD.PROC_CODE.RESTART)
				{
					// After the master data is downloaded again the same fusion is sent again.
					MMCommons.StartRedownloadMasterDB(this);
					m_ReturnModeAfterRedownloadMDB = 200;
					m_Mode = 30000;
				}
				else if (ComManager.m_LastError == CommunicationRTD.PROC_CODE.OK)
				{
					ApplyUnion();
					if (m_EffectRoot != null && m_EffectRoot.animation != null && m_EffectRoot.animation.GetClip(m_EffectAnimName) != null)
					{
						m_EffectRoot.animation.Play(m_EffectAnimName);
					}
					m_Mode++;
				}
				else
				{
					// The error dialog came from the communication; the player may try again.
					EndUnionInput();
					m_Mode = 100;
				}
			}
			break;
		case 202:
			if (m_EffectRoot == null || m_EffectRoot.animation == null || !m_EffectRoot.animation.isPlaying)
			{
				if (m_EffectRoot != null)
				{
					m_EffectRoot.SetSprite(ComManager.m_ComposeUnitResultType);
					m_EffectRoot.ShineEffectPlay();
				}
				Singleton<SoundManager>.Instance.PlaySE(SoundManager.SEID.SEIDGetTreasure);
				ClearMaterialUnits();
				DisplayItems();
				EndUnionInput();
				m_Mode = 100;
			}
			break;

		case 1000:
			if (closeRequest)
			{
				Close(true);
			}
			break;
		case 2000:
			if (m_dialog == null || m_dialog.button != DlgButton.None)
			{
				m_dialog = null;
				ResetButton();
				m_Mode = 100;
			}
			break;
		case 30000:
			if (!MMCommons.IsRunningPostProcess_GetMasterHashCheck())
			{
				m_Mode = m_ReturnModeAfterRedownloadMDB;
			}
			break;
		}
	}

	/// <summary>
	/// Shows the base unit, the materials, the experience they give, what is still needed for the
	/// next level and the price, and turns the go button on when at least one material is set.
	/// </summary>
	private void DisplayItems()
	{
		m_BuPanel.Setup(m_BaseUnit, -1, false, false, false, UnitPanel.FUNC.DETAIL);
		MasterDataRTD.UnitData[] materials = new MasterDataRTD.UnitData[m_UnitPanels.Length];
		for (int i = 0; i < m_UnitPanels.Length; ++i)
		{
			m_UnitPanels[i].UpdatePanel();
			materials[i] = m_UnitPanels[i].unit;
		}
		m_UnitSelector.SetupFromUnits(UNION_MAX, m_BaseUnit, materials);
		if (m_BaseUnit == null || m_BaseUnit.master == null)
		{
			if (m_BtnGo != null)
			{
				m_BtnGo.SetActiveRecursively(false);
			}
			return;
		}

		int totalExp = m_UnitSelector.GetUnitUnionExp();
		m_UnionPrice = m_UnitSelector.GetUnitUnionPrice();
		int nextExp = 0;
		if (m_BaseUnit.level < m_BaseUnit.master.lv_max)
		{
			int levelExp = m_BaseUnit.GetLevelExp(m_BaseUnit.level) - m_BaseUnit.GetLevelExp(m_BaseUnit.level - 1);
			nextExp = levelExp - m_BaseUnit.cur_exp - totalExp;
			if (nextExp < 0)
			{
				nextExp = 0;
			}
		}
		if (m_LabelTotalExp != null) m_LabelTotalExp.text = Util.GetCommnaFormatString(totalExp);
		if (m_LabelNextExp != null) m_LabelNextExp.text = Util.GetCommnaFormatString(nextExp);
		if (m_LabelPrice != null) m_LabelPrice.text = Util.GetCommnaFormatString(m_UnionPrice);
		if (m_BuLevel != null) m_BuLevel.text = m_BaseUnit.level.ToString() + "/" + m_BaseUnit.master.lv_max.ToString();
		if (m_BuHP != null) m_BuHP.text = m_BaseUnit.hp.ToString();
		if (m_BuAtk != null) m_BuAtk.text = m_BaseUnit.attack.ToString();
		if (m_BuHeal != null) m_BuHeal.text = m_BaseUnit.heal.ToString();
		if (m_BtnGo != null)
		{
			m_BtnGo.SetActiveRecursively(m_UnitSelector.count > 0);
		}
	}

	public void ClickSelect()
	{
		isClickSelect = true;
	}

	/// <summary>
	/// Sends the fusion when a material is set and the money covers the price.
	/// </summary>
	public void ClickGo()
	{
		if (m_Mode != 100 || m_BaseUnit == null)
		{
			return;
		}
		m_MaterialUnits = new List<ulong>(m_UnitPanels.Length);
		for (int i = 0; i < m_UnitPanels.Length; ++i)
		{
			if (m_UnitPanels[i] != null && m_UnitPanels[i].unit != null && m_UnitPanels[i].unit.instance_id != 0)
			{
				m_MaterialUnits.Add(m_UnitPanels[i].unit.instance_id);
			}
		}
		if (m_MaterialUnits.Count == 0 || ClientData.m_ComPlayerData.game_money < m_UnionPrice)
		{
			Singleton<SoundManager>.Instance.PlaySE(SoundManager.SEID.SEIDPanelDisconnect);
			return;
		}
		Singleton<SoundManager>.Instance.PlaySE(SoundManager.SEID.SEIDButtonOK);
		if (m_BtnGo != null)
		{
			m_BtnGo.SetActiveRecursively(false);
		}
		menuActive = false;
		MainMenu.Instance.m_BackButton.SetActive(false);
		MainMenu.HelpEnable(false);
		m_HelpButtonUpdate = false;
		m_Mode = 200;
	}

	/// <summary>
	/// The fusion went through: the materials are gone, the price is paid and the base unit gains
	/// the experience the server granted.
	/// </summary>
	private void ApplyUnion()
	{
		for (int i = 0; i < m_MaterialUnits.Count; i++)
		{
			ClientData.DeleteUnit(m_MaterialUnits[i], true);
		}
		ClientData.m_ComPlayerData.game_money -= m_UnionPrice;
		MainMenu.Instance.m_PanelHeader.SendMessage("UpdateMoney");

		int addExp = ComManager.m_ComposeUnitResultExp;
		bool lvUP = false;
		bool skillUP = false;
		m_BaseUnit.AddUnitExp(ref addExp, ref lvUP, ref skillUP);
		if (m_EffectRoot != null)
		{
			m_EffectRoot.SoulEffectPlay();
		}
		m_MaterialUnits = null;
	}

	private void EndUnionInput()
	{
		menuActive = true;
		MainMenu.Instance.m_BackButton.SetActive(true);
		MainMenu.HelpEnable(true);
		m_HelpButtonUpdate = true;
	}
}
