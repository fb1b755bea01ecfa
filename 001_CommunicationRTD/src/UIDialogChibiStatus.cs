/*
 * Shows a status dialog for one chibi, with a five-corner graph of its spirit parameters, rating
 * labels and rise arrows, remaining life, weight and current action, plus harvest and instruction
 * buttons. DialogOpen keeps the chibi and works out the graph scale. Open builds the pentagon
 * once, records the instruction, sleep and life state, and draws. SetChibiStatus redraws on each
 * Open and Show. The button handlers record a choice in m_Selected and m_SelectedValue. Hide acts
 * on that choice and then clears the selected chibi.
 */
using UnityEngine;

public class UIDialogChibiStatus : UIDialogBase
{
	public enum eGRAPH_CORNER
	{
		VITALITY,
		INTELLIGENCE,
		LUCK,
		GUTS,
		UNIQUE,
		MAX
	}

	/// <summary>
	/// The user's choice while the dialog is shown; Hide switches on it to decide what follows the
	/// close.
	/// </summary>
	public enum eSelect
	{
		NONE,
		HARVEST,
		INSTRUCT
	}

	/// <summary>
	/// Guards InitStatusPolygon so the pentagon is created only once, however many times the dialog
	/// is opened.
	/// </summary>
	private bool m_PolygonInit;
	private UIDialogChibiStatus.eSelect m_Selected;
	private ChibiAI m_SelectedAI;
	/// <summary>
	/// Instruction id taken from the pressed action button; 0 means cancel the current instruction
	/// (see Hide).
	/// </summary>
	private uint m_SelectedValue;
	/// <summary>
	/// Level-1 unit built from the chibi's convert unit id; used only to find which asset bundle to
	/// load for the harvest.
	/// </summary>
	private MasterDataRTD.UnitData m_DetailUnit;
	private MasterDataRTD.UnitMaster m_SelectedMaster;
	/// <summary>
	/// Set by the harvest button; makes Show watch the asset bundle loader until it finishes.
	/// </summary>
	private bool m_Harvest;
	/// <summary>
	/// Largest max in ClientData.m_SpiritsParamMaster, found in DialogOpen and used to divide every
	/// graph value; 0 means it has not been computed yet.
	/// </summary>
	private ushort m_ParamMax;
	[SerializeField]
	private Color GRAPH_COLOR;
	[SerializeField]
	private Color GRAPH_OUT_COLOR;
	[SerializeField]
	private float GRAPH_SIZE;
	[SerializeField]
	private float GRAPH_OUT_SIZE;
	[SerializeField]
	private UILabel[] GraphText;
	[SerializeField]
	private GameObject[] GraphItem;
	[SerializeField]
	private GameObject[] GrowArrowItem;
	/// <summary>
	/// Local positions of each graph item at ratio 0 (Min) and ratio 1 (Max); items past the end of
	/// either array are left where they are.
	/// </summary>
	[SerializeField]
	private Vector2[] GraphItemMaxPos;
	[SerializeField]
	private Vector2[] GraphItemMinPos;
	[SerializeField]
	private RegularPolygon m_Pentagon;
	[SerializeField]
	private ChibiActor m_ChibiActor;
	[SerializeField]
	private GameObject m_ChibiHarvestButton;
	[SerializeField]
	private UIButtonYTStatusAction[] m_ActionButton;
	[SerializeField]
	private UIDialogChibiHarvestDetail m_DialogHarvestDetail;
	[SerializeField]
	private UILabel m_Life;
	[SerializeField]
	private UILabel m_Weght;
	[SerializeField]
	private UILabel m_ActionInfo;
	[SerializeField]
	private UISprite m_ActionInfoBack;
	/// <summary>
	/// These three values are snapshots taken in Open. SetChibiStatus compares against them so the
	/// buttons are rebuilt only when something has changed.
	/// </summary>
	private uint m_OldInstructAction;
	private bool m_OldSleep;
	private uint m_OldLifeTime;
	private bool m_StatusDebug;
	/// <summary>
	/// Text and background colors for the action label: the Play pair while an action runs, the
	/// NotPlay pair when idle, asleep or dead.
	/// </summary>
	[SerializeField]
	private Color m_PlayActionInfoTextColor;
	[SerializeField]
	private Color m_PlayActionInfoBackColor;
	[SerializeField]
	private Color m_NotPlayActionInfoTextColor;
	[SerializeField]
	private Color m_NotPlayActionInfoBackColor;

	/// <summary>
	/// Creates the five-sided polygon with its fill and outline, then hides it and every grow arrow
	/// until SetChibiStatus shows them.
	/// </summary>
	private void InitStatusPolygon()
	{
		if (this.m_PolygonInit)
		{
			return;
		}
		this.m_PolygonInit = true;
		this.m_Pentagon.CreateRegularPolygon(5, this.GRAPH_SIZE, this.GRAPH_COLOR, true, this.GRAPH_OUT_SIZE, this.GRAPH_OUT_COLOR);
		this.m_Pentagon.SetVisible(false);
		for (int i = 0; i < this.GrowArrowItem.Length; i++)
		{
			this.GrowArrowItem[i].SetActive(false);
		}
	}

	public void SetChibiStatus()
	{
		ushort paramValue = 0;
		bool isRising = false;
		// Every value below comes from this one returned object, so all labels and corners use the
		// same set of numbers.
		MasterDataRTD.Spirits paramClone = this.m_SelectedAI.GetParamClone();
		float[] ratios = new float[5];
		// Corner order is 0 energy, 1 intelligence, 2 luck, 3 guts, 4 personality. The same index
		// picks GraphText, GrowArrowItem, GraphItem and the ratio sent to the polygon.
		for (int i = 0; i < 5; i++)
		{
			switch (i)
			{
			case 0:
				paramValue = paramClone.energy;
				isRising = this.m_SelectedAI.IsRiseParam(ChibiAI.eSpiritsParam.ENERGY);
				break;
			case 1:
				paramValue = paramClone.intelli;
				isRising = this.m_SelectedAI.IsRiseParam(ChibiAI.eSpiritsParam.INTELLIGENCE);
				break;
			case 2:
				paramValue = paramClone.luck;
				isRising = this.m_SelectedAI.IsRiseParam(ChibiAI.eSpiritsParam.LUCK);
				break;
			case 3:
				paramValue = paramClone.guts;
				isRising = this.m_SelectedAI.IsRiseParam(ChibiAI.eSpiritsParam.GUTS);
				break;
			case 4:
				paramValue = paramClone.personality;
				isRising = this.m_SelectedAI.IsRiseParam(ChibiAI.eSpiritsParam.PERSONALITY);
				break;
			}
			// Ratio to m_ParamMax, capped at 1. For example, with a max of 200, a value of 150
			// gives 0.75, and a value of 300 gives 1.5, which is capped to 1.
			ratios[i] = (float)paramValue / (float)this.m_ParamMax;
			if (ratios[i] > 1f)
			{
				ratios[i] = 1f;
			}
			// The label shows the text of the master record nearest the raw value; if none is
			// found, the label keeps its previous text.
			MasterDataRTD.SpiritsParamMaster spiritsParamMasterNearRecord = ClientData.GetSpiritsParamMasterNearRecord(paramValue);
			if (spiritsParamMasterNearRecord != null)
			{
				this.GraphText[i].text = spiritsParamMasterNearRecord.text;
			}
			// A dead chibi (life_time 0) never shows rise arrows.
			if (paramClone.life_time == 0u)
			{
				isRising = false;
			}
			// Arrow slots that are missing from the array or null are skipped.
			if (this.GrowArrowItem.Length > i && this.GrowArrowItem[i] != null)
			{
				this.GrowArrowItem[i].SetActive(isRising);
			}
		}
		this.m_Pentagon.SetVisible(true);
		this.m_Pentagon.EditEdgeSize(this.GRAPH_OUT_SIZE);
		this.m_Pentagon.EditPolygonColoor(this.GRAPH_COLOR, this.GRAPH_OUT_COLOR);
		// Moves each polygon vertex out from the center in proportion to its corner's ratio.
		Vector2[] vertices = this.m_Pentagon.EditVertexDistance(ratios);
		// Each marker is placed by linear interpolation between its min and max position, keeping
		// z. For example, min (0,0), max (0,100) and ratio 0.75 give (0,75).
		for (int j = 0; j < this.GraphItem.Length; j++)
		{
			if (j < this.GraphItemMaxPos.Length && j < this.GraphItemMinPos.Length)
			{
				Vector3 localPosition = this.GraphItem[j].transform.localPosition;
				localPosition.x = Mathf.Lerp(this.GraphItemMinPos[j].x, this.GraphItemMaxPos[j].x, ratios[j]);
				localPosition.y = Mathf.Lerp(this.GraphItemMinPos[j].y, this.GraphItemMaxPos[j].y, ratios[j]);
				this.GraphItem[j].transform.localPosition = localPosition;
			}
		}
		// Splits life_time seconds into h:mm:ss. For example, 3725 gives 62 minutes, then 1 hour
		// and 2 minutes, with 5 seconds left, and shows as "1", "02", "05".
		uint life_time = paramClone.life_time;
		uint minutes = life_time / 60u;
		uint hours = minutes / 60u;
		minutes %= 60u;
		life_time %= 60u;
		this.m_Life.text = string.Format(GameText.Get("YT_DLG_STATUS_LIFE"), hours.ToString(), minutes.ToString("D2"), life_time.ToString("D2"));
		// Weight is stored in tenths, so 123 is shown as 12.3.
		float weight = paramClone.weight / 10f;
		this.m_Weght.text = string.Format(GameText.Get("YT_DLG_STATUS_WEIGHT"), weight);
		// True only on the call where life first drops to 0 after being positive. Updating
		// m_OldLifeTime makes it fire once, and it forces the button refresh below.
		bool justDied = false;
		if (paramClone.life_time == 0u)
		{
			this.m_ActionInfo.text = GameText.Get("YT_DLG_STATUS_DEAD");
			this.m_ActionInfo.color = this.m_NotPlayActionInfoTextColor;
			this.m_ActionInfoBack.color = this.m_NotPlayActionInfoBackColor;
			if (this.m_OldLifeTime > 0u)
			{
				justDied = true;
				this.m_OldLifeTime = paramClone.life_time;
			}
		}
		else if (paramClone.action_id != 0u)
		{
			// Shows the action name and action_sec as m:ss; for example, 125 gives "2" and "05".
			// If there is no master record, the label keeps its previous text and colors.
			MasterDataRTD.SpiritsActionMaster spiritsActionMasterRecord = ClientData.GetSpiritsActionMasterRecord(paramClone.action_id);
			if (spiritsActionMasterRecord != null)
			{
				uint action_sec = paramClone.action_sec;
				ushort actionMinutes = (ushort)(action_sec / 60u);
				action_sec %= 60u;
				this.m_ActionInfo.text = string.Format(GameText.Get("YT_DLG_STATUS_ACTION"), spiritsActionMasterRecord.action_name, actionMinutes.ToString(), action_sec.ToString("D2"));
				this.m_ActionInfo.color = this.m_PlayActionInfoTextColor;
				this.m_ActionInfoBack.color = this.m_PlayActionInfoBackColor;
			}
		}
		else
		{
			// With no action running, the label shows sleep or free with the idle colors.
			if (this.m_SelectedAI.IsSleeping())
			{
				this.m_ActionInfo.text = GameText.Get("YT_DLG_STATUS_SLEEP");
			}
			else
			{
				this.m_ActionInfo.text = GameText.Get("YT_DLG_STATUS_FREE");
			}
			this.m_ActionInfo.color = this.m_NotPlayActionInfoTextColor;
			this.m_ActionInfoBack.color = this.m_NotPlayActionInfoBackColor;
		}
		// Rebuilds the buttons only when the instruction or sleep state differs from the snapshot,
		// or the chibi has just died. The harvest button is hidden only while an instruction is
		// active and the chibi has not just died.
		if (this.m_SelectedAI.GetInstructAction() != this.m_OldInstructAction || this.m_SelectedAI.IsSleeping() != this.m_OldSleep || justDied)
		{
			this.m_OldInstructAction = this.m_SelectedAI.GetInstructAction();
			this.m_OldSleep = this.m_SelectedAI.IsSleeping();
			if (this.m_SelectedAI.GetInstructAction() != 0u && !justDied)
			{
				this.m_ChibiHarvestButton.SetActive(false);
			}
			else
			{
				this.m_ChibiHarvestButton.SetActive(true);
			}
			for (int k = 0; k < this.m_ActionButton.Length; k++)
			{
				this.m_ActionButton[k].SetUpButton(this.m_SelectedAI);
			}
		}
	}

	/// <summary>
	/// Does nothing unless the chibi is non-null and SetTouchWait(true) returns true. Otherwise it
	/// resets the harvest state, computes m_ParamMax if needed and opens the dialog.
	/// </summary>
	public void DialogOpen(ChibiAI chibi)
	{
		if (null != chibi && chibi.SetTouchWait(true))
		{
			this.m_Harvest = false;
			this.m_SelectedAI = chibi;
			this.m_SelectedMaster = null;
			// Computed only once, because the value stays non-zero afterwards. For example,
			// records with max 100, 250 and 999 give 999.
			if (this.m_ParamMax == 0)
			{
				for (int i = 0; i < ClientData.m_SpiritsParamMaster.Length; i++)
				{
					if (this.m_ParamMax < ClientData.m_SpiritsParamMaster[i].max)
					{
						this.m_ParamMax = ClientData.m_SpiritsParamMaster[i].max;
					}
				}
			}
			base.DialogOpen();
		}
	}

	/// <summary>
	/// Resets the preview actor to the wait pose with the chibi's colors and accessories, and
	/// clears any earlier selection. It takes the snapshots before the first SetChibiStatus, so
	/// that first draw does not rebuild the buttons a second time.
	/// </summary>
	protected override void Open()
	{
		this.InitStatusPolygon();
		if (this.m_SelectedAI == null)
		{
			return;
		}
		if (this.m_ChibiActor != null)
		{
			this.m_ChibiActor.Init(Vector3.zero);
			this.m_ChibiActor.PlayAction(ChibishiroDefines.eAction.WAIT, true);
			this.m_SelectedAI.UpdateColorAndAccessory(ref this.m_ChibiActor);
		}
		this.m_Selected = UIDialogChibiStatus.eSelect.NONE;
		this.m_SelectedValue = 0u;
		this.m_OldInstructAction = this.m_SelectedAI.GetInstructAction();
		this.m_OldSleep = this.m_SelectedAI.IsSleeping();
		MasterDataRTD.Spirits paramClone = this.m_SelectedAI.GetParamClone();
		this.m_OldLifeTime = paramClone.life_time;
		for (int i = 0; i < this.m_ActionButton.Length; i++)
		{
			this.m_ActionButton[i].SetUpButton(this.m_SelectedAI);
		}
		// Same rule as in SetChibiStatus: hide harvest while an instruction is active and the
		// chibi is alive.
		if (this.m_SelectedAI.GetInstructAction() != 0u && this.m_OldLifeTime > 0u)
		{
			this.m_ChibiHarvestButton.SetActive(false);
		}
		else
		{
			this.m_ChibiHarvestButton.SetActive(true);
		}
		this.SetChibiStatus();
	}

	/// <summary>
	/// Refreshes the display each time it runs. After harvest is pressed, it follows the loader:
	/// FINISH requests the close (Hide then opens the harvest detail), ERROR restarts the same
	/// load, and any other phase waits.
	/// </summary>
	protected override void Show()
	{
		this.SetChibiStatus();
		if (!this.m_Harvest)
		{
			return;
		}
		AssetBundleLoader.E_LOAD_STEP singlePhase = AssetBundleLoader.Instance.singlePhase;
		if (singlePhase != AssetBundleLoader.E_LOAD_STEP.ERROR)
		{
			if (singlePhase == AssetBundleLoader.E_LOAD_STEP.FINISH)
			{
				base.CloseRequest();
			}
		}
		else if (this.m_DetailUnit != null)
		{
			int assetBundleID = AssetBundleLoader.GetAssetBundleID(ref this.m_DetailUnit);
			base.StartCoroutine(AssetBundleLoader.Instance.LoadAssetBundle_Single(assetBundleID, true));
		}
	}

	protected override void Close()
	{
		this.m_Pentagon.SetVisible(false);
	}

	/// <summary>
	/// On NONE, releases the touch wait. On HARVEST, hands the chibi and master to the harvest
	/// detail dialog without releasing it here. On INSTRUCT, releases it and then cancels the
	/// instruction (value 0) or requests the chosen one.
	/// </summary>
	protected override void Hide()
	{
		switch (this.GetSelected())
		{
		case UIDialogChibiStatus.eSelect.NONE:
			if (null != this.m_SelectedAI)
			{
				this.m_SelectedAI.SetTouchWait(false);
			}
			break;
		case UIDialogChibiStatus.eSelect.HARVEST:
			this.m_DialogHarvestDetail.DialogOpen(this.m_SelectedAI, this.m_SelectedMaster);
			break;
		case UIDialogChibiStatus.eSelect.INSTRUCT:
			if (null != this.m_SelectedAI)
			{
				this.m_SelectedAI.SetTouchWait(false);
				if (this.SelectedButton() == 0u)
				{
					ChibishiroManager.RequestInstructActionCancel(this.m_SelectedAI);
				}
				else
				{
					ChibishiroManager.RequestInstructAction(this.m_SelectedAI, this.SelectedButton());
				}
			}
			break;
		}
		// With the chibi cleared, the harvest, action and cancel handlers ignore input until the
		// next DialogOpen.
		this.m_SelectedAI = null;
	}

	public UIDialogChibiStatus.eSelect GetSelected()
	{
		return this.m_Selected;
	}

	public uint SelectedButton()
	{
		return this.m_SelectedValue;
	}

	/// <summary>
	/// Ignored once a choice has been made or while the dialog is not in SHOW.
	/// </summary>
	public void OnButton_Close()
	{
		if (this.m_Selected != UIDialogChibiStatus.eSelect.NONE)
		{
			return;
		}
		if (base.IsStatus() != UIDialogBase.eDialogState.SHOW)
		{
			return;
		}
		SoundManager.Instance.PlaySE(SoundManager.SEID.SEIDButtonOK);
		base.CloseRequest();
	}

	/// <summary>
	/// Marks HARVEST and starts loading the bundle for the chibi's convert unit; the close itself
	/// comes from Show once loading finishes. If no master record exists, no load starts, but Show
	/// still follows the loader phase.
	/// </summary>
	public void OnButton_ChibiHarvest()
	{
		if (this.m_SelectedAI == null)
		{
			return;
		}
		if (this.m_Selected != UIDialogChibiStatus.eSelect.NONE)
		{
			return;
		}
		if (base.IsStatus() != UIDialogBase.eDialogState.SHOW)
		{
			return;
		}
		SoundManager.Instance.PlaySE(SoundManager.SEID.SEIDButtonOK);
		this.m_Selected = UIDialogChibiStatus.eSelect.HARVEST;
		this.m_SelectedMaster = ClientData.GetUnitMasterRecord((int)this.m_SelectedAI.GetConvertUnitID());
		if (this.m_SelectedMaster != null)
		{
			this.m_DetailUnit = new MasterDataRTD.UnitData();
			this.m_DetailUnit.SetLevelData(0, 1);
			this.m_DetailUnit.master = this.m_SelectedMaster;
			int assetBundleID = AssetBundleLoader.GetAssetBundleID(ref this.m_DetailUnit);
			base.StartCoroutine(AssetBundleLoader.Instance.LoadAssetBundle_Single(assetBundleID, true));
		}
		this.m_Harvest = true;
	}

	/// <summary>
	/// Reads the instruction id from the pressed button, requests the close and records INSTRUCT,
	/// so Hide sends the instruction.
	/// </summary>
	public void OnButton_Action(GameObject go)
	{
		if (this.m_SelectedAI == null)
		{
			return;
		}
		if (base.IsStatus() != UIDialogBase.eDialogState.SHOW)
		{
			return;
		}
		UIButtonYTStatusAction component = go.GetComponent<UIButtonYTStatusAction>();
		if (component == null)
		{
			return;
		}
		SoundManager.Instance.PlaySE(SoundManager.SEID.SEIDButtonOK);
		base.CloseRequest();
		this.m_Selected = UIDialogChibiStatus.eSelect.INSTRUCT;
		this.m_SelectedValue = component.GetAction();
	}

	/// <summary>
	/// Takes the same path as an action button but with value 0, so Hide cancels the current
	/// instruction.
	/// </summary>
	public void OnButton_Cancel(GameObject go)
	{
		if (this.m_SelectedAI == null)
		{
			return;
		}
		if (base.IsStatus() != UIDialogBase.eDialogState.SHOW)
		{
			return;
		}
		SoundManager.Instance.PlaySE(SoundManager.SEID.SEIDButtonOK);
		base.CloseRequest();
		this.m_Selected = UIDialogChibiStatus.eSelect.INSTRUCT;
		this.m_SelectedValue = 0u;
	}
}
