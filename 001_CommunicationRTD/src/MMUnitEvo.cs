/*
 * Runs the unit evolution screen. It shows a base unit and its material panels, checks whether
 * evolution is allowed, sends the evolve request, applies the result locally and hands off to the
 * gacha presentation menu. Update is a frame-driven state machine on m_Mode: asset loading,
 * display and validation, tutorial guidance, input, the request and its effects, error dialogs,
 * and retry or master data redownload waits. Static fields carry the base unit, chosen attribute
 * and resulting ids between menus, and GetNextEvoID and GetNextInstanceID read them once and reset
 * them. EvoAnableCheck must run before ClickGo, because it fills the mb_Clear flags, m_EvoCost and
 * m_MaterialUnits' target id.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class MMUnitEvo : UIMenuCtrl
{
	/// <summary>
	/// Assigned in Awake and cleared in OnDestroy, so it is non-null only while a live instance
	/// exists.
	/// </summary>
	public static MMUnitEvo Instance;

	/// <summary>
	/// Dereferenced by mode 0, DisplayItems and every check, so it must be set before this menu
	/// opens; it is set to null when leaving for base selection or after an error dialog.
	/// </summary>
	public static MasterDataRTD.UnitData m_BaseUnit;
	/// <summary>
	/// Any value other than FIRE, WATER, LIGHT or DARK makes EvoAnableCheck choose normal
	/// evolution; GetNextEvoID resets it to NONE.
	/// </summary>
	public static PlayerUnitData.UnitAttribute m_EvoAttribute;
	private static bool m_UltimateEvo;

	/// <summary>
	/// -1 means no target. EvoAnableCheck fills it from master data, and mode 202 and AddEvoUnit
	/// read it before GetNextEvoID consumes it.
	/// </summary>
	private static int m_NextEvoID = -1;
	private static ulong m_InstanceID;
	/// <summary>
	/// Set to the base unit's instance id, because the evolved unit keeps that id;
	/// GetNextInstanceID returns it once and zeroes it.
	/// </summary>
	private static ulong m_NextInstanceID;
	private static bool m_firstFlag = true;

	private Character m_Model;
	public Transform m_ModelPivot;
	public UILabel m_LabelExp;
	public UILabel m_BuMaxLv;
	public UILabel m_BuHP;
	public UILabel m_BuAtk;
	public UILabel m_BuHeal;
	public UILabel m_BuTotalExp;
	public UILabel m_BuNextExp;
	public UISlider m_SliderNextExp;
	[SerializeField] private UILabel m_LabelMoney;
	[SerializeField] private UILabel m_LabelBonusText;
	[SerializeField] private UILabel m_LabelBonusNum;
	[SerializeField] private UILabel m_LabelBtnTitle;

	public UnitPanel[] m_UnitPanels;
	public UnitPanel m_BuPanel;

	private bool isClickSelect = false;
	private Dialog m_dialog;

	public static int m_SelectNo;

	[SerializeField] private UISlider m_EvoSlider;
	[SerializeField] private GameObject m_BtnGo;
	/// <summary>
	/// These four values are recomputed by CheckEvoCost, CheckMoney and EvoAnableCheck on each
	/// validation, so any serialized values are overwritten.
	/// </summary>
	[SerializeField] private int m_EvoPointCur;
	[SerializeField] private int m_EvoPointMax;
	[SerializeField] private int m_EvoPointBonus;
	[SerializeField] private int m_EvoCost;
	[SerializeField] private UnionEffect m_EffectRoot;
	[SerializeField] private GameObject m_ScreenEffect;
	[SerializeField] private MMUnitDetail m_DetailMenu;
	[SerializeField] private MMUnitDetail m_DetailMenu_iPhone5;

	private Dialog m_ErrorDialog;

	/// <summary>
	/// Filled by EvoAnableCheck. Mode 1 turns level or attribute failures into error dialogs, while
	/// ClickGo needs the point and money flags.
	/// </summary>
	private bool mb_ClearPoint = false;
	private bool mb_ClearLevel = false;
	private bool mb_ClearMoney = false;
	private bool mb_ClearAttributeExp = false;

	/// <summary>
	/// Each test flag forces one check to pass: 1 for level, 2 for points, 3 for money, 4 for
	/// attribute exp.
	/// </summary>
	[SerializeField] private bool mb_Test1 = false;
	[SerializeField] private bool mb_Test2 = false;
	[SerializeField] private bool mb_Test3 = false;
	[SerializeField] private bool mb_Test4 = false;

	[SerializeField] private Transform m_BaseUnitTrans;
	[SerializeField] private Transform m_EvoUnitStateTrans;
	[SerializeField] private Transform m_EvoUnitBgTrans;
	[SerializeField] private Transform m_EvoStateLabelTrans;
	[SerializeField] private Transform m_BtnSelectTrans;
	[SerializeField] private Transform m_MoneyTrans;
	[SerializeField] private Transform m_UnitUnionTrans;
	private BoxCollider m_TouchArea;

	/// <summary>
	/// The mode to resume once asset bundle loading (20000) finishes or its retry dialog closes.
	/// </summary>
	private int m_Mode_Pre = 0;
	/// <summary>
	/// Only ever set to 200, so after a master data redownload the evolve request is sent again.
	/// </summary>
	private int m_ReturnModeAfterRedownloadMDB;
	/// <summary>
	/// Instance ids of the filled material panels, captured in ClickGo and sent in mode 200.
	/// </summary>
	private List<ulong> m_MaterialUnits;

	void Awake()
	{
		Instance = this;
	}

	void OnDestroy()
	{
		Instance = null;
	}

	protected override void Start()
	{
		base.Start();

		//------------------------------- iPhone5 layout -------------------------------------
		if (SystemUtility.is_iPhone5_Display())
		{
			//-------------- unit building base ------------------
			SystemUtility.SetPos_Y(m_BaseUnitTrans, -70);
			SystemUtility.SetPos_Y(m_EvoUnitStateTrans, -171);
			SystemUtility.SetPos_Y(m_BuPanel.transform, -237);
			SystemUtility.SetScal_Y(m_EvoUnitBgTrans, 230);
			SystemUtility.SetPos_Y(m_EvoStateLabelTrans, -25);
			SystemUtility.SetPos_Y(m_BtnGo.transform, -462);
			SystemUtility.SetPos_Y(m_BtnSelectTrans, 198);
			SystemUtility.SetPos_Y(m_MoneyTrans, -510);
			SystemUtility.SetPos_Y(m_ModelPivot, -10);
			SystemUtility.SetPos_Y(m_UnitUnionTrans, -111);
			SystemUtility.SetPos_Y(m_EffectRoot.transform, -131);

			//-------------- touch area--------------------------
			if (m_TouchArea == null) m_TouchArea = gameObject.GetComponent<BoxCollider>();
			// The collider is fetched once and cached. On the taller display the touch area grows
			// to 600 by 710 and is centred 110 units lower, to cover the widgets moved above.
			m_TouchArea.size = new Vector3(600, 710, 0);
			m_TouchArea.center = new Vector3(0, -110, 0);
		}
	}

	/// <summary>
	/// Empties every material panel; called from Reset and when backing out of input mode 100.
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

		// m_firstFlag is only ever assigned true in the shown code, so every Reset clears the
		// material panels.
		if (m_firstFlag)
		{
			m_firstFlag = true;
			ClearMaterialUnits();
		}

		m_MyMode = UIMainMenu.MENU_MODE.UNIT_EVO;
		m_BackMode = UIMainMenu.MENU_MODE.UNIT_EVO_BASE;
		m_TitleKey = "MT_UNIT_EVO";
		m_UnderMessageKey = "MS_UNIT_EVO";
		m_HelpKey = "MH_UNIT_EVO";
		isClickSelect = false;
		// The previous model is destroyed so mode 0 can build one for the current base unit,
		// followed by a garbage collection pass.
		if (m_Model != null)
		{
			GameObject.Destroy(m_Model.gameObject);
			m_Model = null;
			Util.GcCollect();
		}
		// Stops animation and particle effects left over from an earlier evolution run.
		m_EffectRoot.animation.Stop();
		m_EffectRoot.SoulEffectStop();
		m_EffectRoot.ShineEffectStop();
	}

	protected void Update()
	{
		if (!BaseUpdate())
			return;

		switch (m_Mode)
		{
		// The model can only be created once its asset bundle is present. Otherwise the machine
		// parks in 20000 with m_Mode_Pre = 0, and after loading it re-enters this case and finds
		// the bundle.
		case 0:
			int assetBundleNum = AssetBundleLoader.GetAssetBundleID(ref m_BaseUnit);
			if (Singleton<AssetBundleLoader>.Instance.AssetBundleCheck(assetBundleNum))
			{
				m_Model = UnitFactory.CreateUnitObject(m_BaseUnit, Vector3.zero);
				if (null != m_Model)
				{
					m_Model.transform.parent = m_ModelPivot;
					m_Model.transform.localPosition = Vector3.zero;
					m_Model.transform.localScale = MMUnitDetail.MODEL_SCALE;
					UnitFactory.SetupUnitModelScaleZ(m_Model.gameObject, 50f);// Unit01Default tuning!
				}
				++m_Mode;
			}
			else
			{
				m_Mode_Pre = m_Mode;
				m_Mode = 20000;
				StartCoroutine(Singleton<AssetBundleLoader>.Instance.LoadAssetBundle_Single(assetBundleNum));
			}
			break;
		case 1:
			// Waits until no other menu is still closing before building the display.
			if (UIMenuCtrl.m_CloseMenuCount == 0)
			{
				DisplayItems();
				m_BtnGo.SetActiveRecursively(EvoAnableCheck());
				// Level and attribute failures are hard stops: a dialog opens and mode 300 leads
				// back out. Point and money shortfalls only change the button label, and ClickGo
				// later rejects the press with a sound.
				if (!mb_ClearLevel)
				{
					m_ErrorDialog = Dialog.Open1B("DLG_EVO_ERR_LEVEL", "BTN_OK", true);
					m_Mode = 300;
				}
				else if(!mb_ClearAttributeExp)
				{
					m_ErrorDialog = Dialog.Open1B("DLG_EVO_ERR_ATTRIBUTE", "BTN_OK", true);
					m_Mode = 300;
				}
				else
				{
					if (!mb_ClearPoint)
					{
						m_LabelBtnTitle.transform.localScale = new Vector3(45, 45, 1);
						m_LabelBtnTitle.text = GameText.Get("DLG_EVO_ERR_POINT");
					}
					else if (!mb_ClearMoney)
					{
						m_LabelBtnTitle.transform.localScale = new Vector3(45, 45, 1);
						m_LabelBtnTitle.text = GameText.Get("DLG_EVO_ERR_COST");
					}
					else
					{
						m_LabelBtnTitle.transform.localScale = new Vector3(60, 60, 1);
						m_LabelBtnTitle.text = GameText.Get("DLG_EVO_OK");
					}
					++m_Mode;
				}
				Open();

				// During the evolution tutorial, tabs and the back button stay disabled so the
				// player cannot leave the guided flow.
				if (MainMenu.curTutoFlow_New == GlobalDefines.E_TUTO_NEW_500.UNIT_EVO)
				{
					MainMenu.Instance.SetTabActive(false);				
					MainMenu.BackEnable(false);	
				}
			}
			break;
		case 2:
			// Once the open animation ends, the tutorial moves to the guide dialog (50); otherwise
			// input handling (100) starts.
			if (!openRequest)
			{
				if (MainMenu.curTutoFlow_New == GlobalDefines.E_TUTO_NEW_500.UNIT_EVO)
				{
					MainMenu.Instance.SetTabActive(false);				
					m_dialog = Dialog.OpenGuid("TUTO_EVO_02", "BTN_OK", true);
					m_Mode = 50;
				}
				else
				{
					m_Mode = 100;
					isClickSelect = false;
					menuActive = true;
				}
			}
			break;

		case 50:
			// After the guide dialog settles, the first player unit with member_id 0 and
			// UnitEvoPoint above 40 fills panel 0. If none matches, Setup receives null.
			if (m_dialog.dmode == Dialog.Mode.Stay)
			{		
				MasterDataRTD.UnitData enhance_unit = null;
				for (int i = 0; i < ClientData.m_PlayerUnits.Count ; i++)
				{
					if (ClientData.m_PlayerUnits[i].member_id == 0 && ClientData.m_PlayerUnits[i].UnitEvoPoint() > 40)
					{
						enhance_unit = ClientData.m_PlayerUnits[i];
						break;
					}
				}
				m_UnitPanels[0].Setup(enhance_unit, 0, false, false, false, UnitPanel.FUNC.NONE);
					
				DisplayItems();
				m_BtnGo.SetActiveRecursively(EvoAnableCheck());
				m_LabelBtnTitle.transform.localScale = new Vector3(60, 60, 1);
					m_LabelBtnTitle.text = GameText.Get("DLG_EVO_OK");
						
				m_Mode = 51;
			}
			break;
			
			// Re-points the tutorial arrow at the Go button every frame once the dialog has
			// closed; the flow leaves this mode only when ClickGo sets 200.
			case 51:
				if (m_dialog.dmode == Dialog.Mode.Close)
				{
					MainMenu.Instance.m_TutoArrowObj.SetUp(TutoArrowMenu.E_TYPE.TUTO_EVO_BTN_MIX, m_BtnGo.transform);
				}
			break;

		case 100:
			// Clicks, long presses, the select button and close requests are checked in that
			// order, so only one is handled per frame.
			if (isClick)
			{
				if (lastHitObjName == "BaseUnitIcon")
				{
					// Data
					Singleton<SoundManager>.Instance.PlaySE(SoundManager.SEID.SEIDButtonOK);
					MainMenu.Instance.ChangeMenu(UIMainMenu.MENU_MODE.UNIT_EVO_BASE, true);
					m_BaseUnit = null;
					m_Mode = 1000;
				}
				else if (lastHitObjName == "unitIcon01" || lastHitObjName == "unitIcon02" 
					  || lastHitObjName == "unitIcon03" || lastHitObjName == "unitIcon04")
				{
					// Button
					m_SelectNo = System.Convert.ToInt32(lastHitObjName.Substring(lastHitObjName.Length - 1));	//each unit
					MainMenu.Instance.ChangeMenu(UIMainMenu.MENU_MODE.UNIT_EVO_LIST, false);
					m_Mode = 1000;							// Close!
				}
				else if (lastHitObjName == "button_go")
				{
					//Sound is in ClickGO function
				}
				ResetButton();
			}
			else if (isLongPress)
			{
				//----------------- unit detail action -------------------------
				if (((Collider)Singleton<ResidentManager>.Instance.m_DialogCollider).enabled)
				{
					ResetButton();
					break;
				}
				
				if (null != longPressButton)
				{
					// A long press on a unit panel opens that unit's detail through the parent
					// UI's UnitDetail message.
					UnitPanel up = longPressedGO.GetComponent<UnitPanel>();
					if (null != up)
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
					m_SelectNo = 0;	//only 1 unit
					MainMenu.Instance.ChangeMenu(UIMainMenu.MENU_MODE.UNIT_EVO_LIST, false);
					m_Mode = 1000;							// Close!
			}
			else if(closeRequest)
			{
				ClearMaterialUnits();
				Close(true);
			}
			break;
		// Waits after ChangeMenu until the close request arrives.
		case 1000:
			if (closeRequest)
			{
				Close(true);
			}
			break;
		// Returns to input once any button on m_dialog is pressed.
		case 2000:
			if (m_dialog.button != DlgButton.None)
			{
				ResetButton();
				m_dialog = null;
				m_Mode = 100;
			}
			break;
		// The request runs as a coroutine while the mode advances immediately to 201. Ultimate
		// evolution is used only when m_UltimateEvo is set and an attribute is chosen, and the
		// tutorial variant passes an extra true and hides the arrow.
		case 200:
			if (m_UltimateEvo && m_EvoAttribute != PlayerUnitData.UnitAttribute.NONE)
			{
				StartCoroutine(Singleton<ComManager>.Instance.UltimateEvolve(m_BaseUnit.instance_id, m_MaterialUnits, ConvertAttributeToUltimateAttribute(m_EvoAttribute)));
			}
			else if (MainMenu.curTutoFlow_New == GlobalDefines.E_TUTO_NEW_500.UNIT_EVO)
			{
				StartCoroutine(Singleton<ComManager>.Instance.EvolveUnit(m_BaseUnit.instance_id, m_MaterialUnits, m_EvoPointMax,true));
				MainMenu.Instance.m_TutoArrowObj.SetActive(false);
			}
			else
			{
				StartCoroutine(Singleton<ComManager>.Instance.EvolveUnit(m_BaseUnit.instance_id, m_MaterialUnits, m_EvoPointMax));
			}
			++m_Mode;
			break;
		// A RESTART result triggers a master data redownload, and mode 30000 returns here to 200
		// to send the request again.
		case 201:
			if (ComManager.IsEnd())
			{
				if (ComManager.m_LastError == CommunicationRTD.PROC_CODE.RESTART)
				{
					MMCommons.StartRedownloadMasterDB(this);
					m_ReturnModeAfterRedownloadMDB = 200;
					m_Mode = 30000;
				}
				else
				{
					++m_Mode;
				}
			}
			break;
		// The evolved unit's cut-in bundle is found by its master record's flag_no. If it is
		// missing, it is loaded and the machine returns to 202.
		case 202:
			int flagNum = ClientData.GetUnitMasterRecord(m_NextEvoID).flag_no;
			int assetBundleID = AssetBundleLoader.GetAssetBundleID(flagNum);
			if (Singleton<AssetBundleLoader>.Instance.AssetBundleCheck(assetBundleID))
			{
				Singleton<CutinAssetBundleManager>.Instance.SetRequestByFlagNo(new int[] { flagNum }, CutinAssetBundleManager.UseType.PARTY);
				++m_Mode;
			}
			else
			{
				m_Mode_Pre = m_Mode;
				m_Mode = 20000;
				StartCoroutine(Singleton<AssetBundleLoader>.Instance.LoadAssetBundle_Single(assetBundleID));
			}
			break;
		// After the cut-in loads, the effect starts and the result is applied locally. AddEvoUnit
		// swaps the units, and the cost from CheckMoney is deducted from the cached money before
		// the header refreshes.
		case 203:
			if (!Singleton<CutinAssetBundleManager>.Instance.IsLoading())
			{
				m_EffectRoot.animation.Play("evo_effect_1");
				AddEvoUnit();
				ClientData.m_ComPlayerData.game_money -= m_EvoCost;
				MainMenu.Instance.m_PanelHeader.SendMessage("UpdateMoney");
				++m_Mode;
			}
			break;
		// When the effect animation ends, a white fade starts, and EVOLUSION_MODE marks the coming
		// gacha screen as an evolution presentation.
		case 204:
			if (!m_EffectRoot.animation.isPlaying)
			{
				Singleton<SoundManager>.Instance.PlaySE(SoundManager.SEID.SEIDGetTreasure);
				m_ScreenEffect.SetActive(true);
				MMGachaCommon.EVOLUSION_MODE = true;
				Singleton<ResidentManager>.Instance.FadeOutColor(0.5f, Color.white);
				++m_Mode;
			}
			break;
		// After the fade, the party and cut-in textures are rebuilt for the new unit, back is
		// disabled on both detail menus, and control passes to the gacha menu.
		case 205:
			if (Singleton<ResidentManager>.Instance.isEffectEnd)
			{
				ClientData.CreateUnitPartyFromUnitList(null);
				Singleton<ResidentManager>.Instance.CreatePartyCutinTexure();
				Singleton<CutinAssetBundleManager>.Instance.ReleaseUnusedPartyCutin();
				m_DetailMenu.m_BackEnable = false;
				m_DetailMenu_iPhone5.m_BackEnable = false;
				MMGachaCommon.m_GachaProduction = MMGachaCommon.E_GACHA_PRODUCTION.NORMAL_1;
				MMGachaCommon.m_CollaboFlag = false;
				MainMenu.Instance.ChangeMenu(UIMainMenu.MENU_MODE.GACHA_COMMON, false);
				Close(true);
			}
			break;
		// Waits for the open animation so the error dialog's OK is read only after the menu is
		// active.
		case 300:
			if (!openRequest)
			{
				menuActive = true;
				if (m_ErrorDialog.button == DlgButton.Ok)
				{
					m_ErrorDialog.Close();
					++m_Mode;
				}
			}
			break;
		// Once the dialog has fully closed, the menu goes back and drops the base unit.
		case 301:
			if (m_ErrorDialog.dmode == Dialog.Mode.Stay)
			{
				MainMenu.Instance.MenuBack();
				m_BaseUnit = null;
				m_Mode = 1000;
			}
			break;
		// Other loader phases keep waiting. FINISH returns to m_Mode_Pre, which re-checks the
		// bundle. ERROR opens a retry dialog.
		case 20000:
			switch (Singleton<AssetBundleLoader>.Instance.singlePhase)
			{
			case AssetBundleLoader.E_LOAD_STEP.ERROR:
				if (m_dialog != null)
				{
					m_dialog.Close();
				}
				m_dialog = Dialog.OpenNetError("ER_RETRY", "BTN_RECON");
				m_Mode = 21000;
				break;
			case AssetBundleLoader.E_LOAD_STEP.FINISH:
				if (m_dialog != null)
				{
					m_dialog.Close();
				}
				m_Mode = m_Mode_Pre;
				break;
			}
			break;
		// Returning to m_Mode_Pre starts the load again, because the bundle is still absent.
		case 21000:
			if (m_dialog.dmode == Dialog.Mode.Stay)
			{
				m_Mode = m_Mode_Pre;
			}
			break;
		// Waits for the master data redownload, then resumes at the stored mode.
		case 30000:
			if (!MMCommons.IsRunningPostProcess_GetMasterHashCheck())
			{
				m_Mode = m_ReturnModeAfterRedownloadMDB;
			}
			break;
		}
	}

	/// <summary>
	/// Only "unitIcon1" to "unitIcon4" match; the index is parsed from longPressedObjName after its
	/// first 8 characters, e.g. "unitIcon3" gives 2. Anything else returns -1.
	/// </summary>
	public int GetPushedPartyUnitNo(string buttonName)
	{
		if (buttonName == "unitIcon1" || buttonName == "unitIcon2"
		 || buttonName == "unitIcon3" || buttonName == "unitIcon4")
		{
			int no = System.Convert.ToInt32(longPressedObjName.Substring(8)) - 1;
			return no;
		}
		return -1;
	}

	/// <summary>
	/// Sets up the base panel with its BaseUnit and UnitLong callbacks, totals the material evo
	/// points, and shows the base stats. Stats with a positive bonus are coloured differently.
	/// </summary>
	private void DisplayItems()
	{
		m_BuPanel.Setup(m_BaseUnit, -1, false, false, false, UnitPanel.FUNC.DETAIL);
		m_BuPanel.ReadyButton(0, "BaseUnit", gameObject, "UnitLong", gameObject);
		int total_exp = 0;
		for (int i = 0; i < m_UnitPanels.Length; ++i )
		{
			m_UnitPanels[i].UpdatePanel();
			if (null == m_UnitPanels[i].unit)
				continue;

			total_exp += m_UnitPanels[i].unit.UnitEvoPoint();
		}
		m_LabelExp.text = total_exp.ToString();
		m_BuMaxLv.text = m_BaseUnit.master.lv_max.ToString();
		m_BuHP.text = m_BaseUnit.hp.ToString();
		if (m_BaseUnit.bonus_life > 0)
		{
			m_BuHP.color = GlobalDefines.BonusParamColor;
		}
		else
		{
			m_BuHP.color = GlobalDefines.DefaultParamColor;
		}
		m_BuAtk.text = m_BaseUnit.attack.ToString();
		if (m_BaseUnit.bonus_attack > 0)
		{
			m_BuAtk.color = GlobalDefines.BonusParamColor;
		}
		else
		{
			m_BuAtk.color = GlobalDefines.DefaultParamColor;
		}
		m_BuHeal.text = m_BaseUnit.heal.ToString();
		if (m_BaseUnit.bonus_heal > 0)
		{
			m_BuHeal.color = GlobalDefines.BonusParamColor;
		}
		else
		{
			m_BuHeal.color = GlobalDefines.DefaultParamColor;
		}
		m_BuTotalExp.text = Util.GetCommnaFormatString(m_BaseUnit.total_exp);
		// Shows the full need_pt with an empty slider; EvoAnableCheck, called right after in modes
		// 1 and 50, replaces both with remaining values.
		m_BuNextExp.text = Util.GetCommnaFormatString(m_BaseUnit.master.need_pt);
		m_SliderNextExp.sliderValue = 0;
	}

	/// <summary>
	/// Only raises a flag; mode 100 reads it on the next frame and opens the list for slot 0.
	/// </summary>
	public void ClickSelect()
	{
		isClickSelect = true;
	}

	public void ClickGo()
	{
		// Level and attribute are not checked here because mode 1 already routed failures of
		// either to an error dialog.
		if (mb_ClearPoint && mb_ClearMoney)
		{
			Singleton<SoundManager>.Instance.PlaySE(SoundManager.SEID.SEIDButtonOK);
			m_BtnGo.SetActiveRecursively(false);
			menuActive = false;
			MainMenu.Instance.m_BackButton.SetActive(false);
			MainMenu.HelpEnable(false);
			m_HelpButtonUpdate = false;

			// Skips empty panels and zero ids (UInt64.MinValue is 0), so only real materials are
			// sent in mode 200.
			m_MaterialUnits = new List<ulong>(m_UnitPanels.Length);
			for (int i = 0 ; i < m_UnitPanels.Length ; ++i)
			{
				if (m_UnitPanels[i] != null && m_UnitPanels[i].unit != null && m_UnitPanels[i].unit.instance_id != UInt64.MinValue)
					m_MaterialUnits.Add(m_UnitPanels[i].unit.instance_id);
			}
			m_Mode = 200;
		}
		else
		{
			Singleton<SoundManager>.Instance.PlaySE(SoundManager.SEID.SEIDPanelDisconnect);
		}
	}

	/// <summary>
	/// Recomputes every flag, the labels and the target id, and returns true only when panel 0
	/// holds a unit, since counting stops at the first empty panel.
	/// </summary>
	private bool EvoAnableCheck()
	{
		mb_ClearLevel = CheckBaseLv();
		if (mb_Test1)
		{
			mb_ClearLevel = true;
		}
		//character lv
		mb_ClearPoint = CheckEvoCost();
		if (mb_Test2)
		{
			mb_ClearPoint = true;
		}
		//materials exp> base exp
		mb_ClearMoney = CheckMoney();
		if (mb_Test3)
		{
			mb_ClearMoney = true;
		}
		//ur gold

		m_LabelExp.text = Util.GetCommnaFormatString(m_EvoPointCur);
		m_LabelMoney.text = Util.GetCommnaFormatString(m_EvoCost);
		// The bonus is added after the label and mb_ClearPoint are set, so it affects only the
		// remaining amount and the slider. For example, cur 300, bonus 50 and max 500 show 300,
		// remaining 150 and slider 0.7.
		if (m_EvoPointBonus > 0)
		{
			m_LabelBonusText.enabled = true;
			m_LabelBonusNum.enabled = true;
			m_LabelBonusNum.text = Util.GetCommnaFormatString(m_EvoPointBonus);
			m_EvoPointCur += m_EvoPointBonus;
		}
		else
		{
			m_LabelBonusText.enabled = false;
			m_LabelBonusNum.enabled = false;
		}
		int nextExp = m_EvoPointMax - m_EvoPointCur;
		// The remaining amount is clamped at 0, but the slider ratio is not clamped.
		if (nextExp < 0)
		{
			nextExp = 0;
		}
		m_BuNextExp.text = Util.GetCommnaFormatString(nextExp);
		m_SliderNextExp.sliderValue = (float)m_EvoPointCur / (float)m_EvoPointMax;

		// Each attribute picks its own ultimate target from master data; any other value uses
		// rev_unit_id.
		switch ((int)m_EvoAttribute)
		{
		case (int)PlayerUnitData.UnitAttribute.FIRE:	m_NextEvoID = m_BaseUnit.master.ultimate_rev_unit_id_fire;	m_UltimateEvo = true;	break;
		case (int)PlayerUnitData.UnitAttribute.WATER:	m_NextEvoID = m_BaseUnit.master.ultimate_rev_unit_id_water;	m_UltimateEvo = true;	break;
		case (int)PlayerUnitData.UnitAttribute.LIGHT:	m_NextEvoID = m_BaseUnit.master.ultimate_rev_unit_id_shine;	m_UltimateEvo = true;	break;
		case (int)PlayerUnitData.UnitAttribute.DARK:	m_NextEvoID = m_BaseUnit.master.ultimate_rev_unit_id_dark;	m_UltimateEvo = true;	break;
		default:										m_NextEvoID = m_BaseUnit.master.rev_unit_id;				m_UltimateEvo = false;	break;
		}
		// Attribute exp is required only for ultimate evolution.
		if (m_UltimateEvo)
		{
			mb_ClearAttributeExp = CheckAttributeExp();
			if (mb_Test4)
			{
				mb_ClearAttributeExp = true;
			}
		}
		else
		{
			mb_ClearAttributeExp = true;
		}

		m_InstanceID = m_BaseUnit.instance_id;
		m_NextInstanceID = m_BaseUnit.instance_id;

		int unitCount = 0;
		for (int i = 0; i < m_UnitPanels.Length; ++i)
		{
			if (m_UnitPanels[i].unit != null)
				unitCount++;
			else
				break;
		}
		return unitCount > 0;
	}

	private bool CheckAttributeExp()
	{
		// Passes once attribute exp reaches the master maximum.
		return m_BaseUnit.attribute_exp >= m_BaseUnit.master.max_attribute_exp;
	}

	private bool CheckEvoCost()
	{
		// Sums UnitEvoPoint over all filled panels, gaps included, and stores the total and
		// need_pt for EvoAnableCheck.
		int totalEvoExp = 0;
		for (int i = 0; i < m_UnitPanels.Length; ++i)
		{
			if (m_UnitPanels[i].unit != null)
				totalEvoExp += m_UnitPanels[i].unit.UnitEvoPoint();
		}
		m_EvoPointCur = totalEvoExp;
		m_EvoPointMax = m_BaseUnit.master.need_pt;
		return m_EvoPointCur >= m_EvoPointMax;
	}

	private bool CheckBaseLv()
	{
		// The base unit must be at its master level cap.
		return m_BaseUnit.level >= m_BaseUnit.master.lv_max;
	}

	private bool CheckMoney()
	{
		// The cost is need_pt × 100, e.g. need_pt 250 costs 25,000, and is compared to the cached
		// money.
		m_EvoCost = m_BaseUnit.master.need_pt * 100;
		return m_EvoCost <= ClientData.m_ComPlayerData.game_money;
	}

	/// <summary>
	/// Read-once: it also resets the attribute and ultimate flag so the next evolution starts as a
	/// normal one.
	/// </summary>
	public static int GetNextEvoID()
	{
		int next_id = m_NextEvoID;
		m_NextEvoID = -1;
		m_EvoAttribute = PlayerUnitData.UnitAttribute.NONE;
		m_UltimateEvo = false;
		return next_id;
	}

	public static UInt64 GetNextInstanceID()
	{
		UInt64 next_id = m_NextInstanceID;
		m_NextInstanceID = 0;
		return next_id;
	}

	/// <summary>
	/// Replaces the base locally with the target unit under the same instance id. It resets level
	/// and exp, keeps member_id and bonuses, and copies favorite from the old record, which is then
	/// looked up again by that id.
	/// </summary>
	private void AddEvoUnit()
	{
		RemoveEvoUnits();

		// Add nex unit!
		CommunicationRTD.UnitInfo[] addUnits = new CommunicationRTD.UnitInfo[1];
		CommunicationRTD.UnitInfo newUnit = new CommunicationRTD.UnitInfo();
		newUnit.instance_id = m_InstanceID;
		newUnit.unit_id = m_NextEvoID;
		newUnit.member_id = m_BaseUnit.member_id;
		newUnit.level = 1;
		newUnit.exp = 0;
		newUnit.bonus_life = m_BaseUnit.bonus_life;
		newUnit.bonus_attack = m_BaseUnit.bonus_attack;
		newUnit.bonus_heal = m_BaseUnit.bonus_heal;
		newUnit.bonus_limit = m_BaseUnit.bonus_limit;
		addUnits[0] = newUnit;
		ClientData.AddUnits(addUnits);
		MasterDataRTD.UnitData new_unit = ClientData.GetUnitData(m_BaseUnit.instance_id);
		new_unit.favorite = m_BaseUnit.favorite;

		// Delete new flag!
		SaveDataManager.DeletePlayerUnitNewFlag(newUnit.instance_id);

		// Only m_InstanceID is cleared; m_NextInstanceID stays for GetNextInstanceID.
		m_InstanceID = 0;
	}

	private void RemoveEvoUnits()
	{
		// Remove Current units... The evolved unit comes back under the base's instance id, so the base keeps its
		// party slots and accessories (as on the server); only the materials leave the parties.
		ClientData.DeleteUnit(m_BaseUnit.instance_id, false);
		// Every filled panel's unit is deleted, gaps included.
		for (int i = 0; i < m_UnitPanels.Length; ++i)
		{
			if (m_UnitPanels[i].unit != null)
				ClientData.DeleteUnit(m_UnitPanels[i].unit.instance_id, true);
		}
	}

	/// <summary>
	/// Maps FIRE to 2, WATER to 3, LIGHT to 4 and DARK to 5 for the ultimate request; anything else
	/// gives 1.
	/// </summary>
	int ConvertAttributeToUltimateAttribute(PlayerUnitData.UnitAttribute Attribute)
	{
		if (Attribute == PlayerUnitData.UnitAttribute.FIRE)
			return 2;
		else if (Attribute == PlayerUnitData.UnitAttribute.WATER)
			return 3;
		else if (Attribute == PlayerUnitData.UnitAttribute.LIGHT)
			return 4;
		else if (Attribute == PlayerUnitData.UnitAttribute.DARK)
			return 5;
		else
			return 1;
	}
}
