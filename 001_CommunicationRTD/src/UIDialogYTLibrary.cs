/*
 * Collection library dialog. Open sorts the collection data, starts the flick panel and sends taps
 * and long presses to PushButton and LongPressed through a UIButtonMessage aimed at the
 * InputManager. Picking an entry stores its unit and starts loading its asset bundle. Show closes
 * the dialog once the load finishes, and Hide opens the detail dialog for that unit. A null
 * m_DetailUnit means nothing is picked and input is accepted.
 */
using UnityEngine;

public class UIDialogYTLibrary : UIDialogBase
{
	[SerializeField]
	private UIFlickPanelYTLibrary m_FlickPanel;
	[SerializeField]
	private UIDialogYTLibraryDetail m_LibraryDetail;
	private bool m_FirstOpen;
	private bool m_FirstUpdate;
	private MasterDataRTD.UnitData m_DetailUnit;

	protected override void Open()
	{
		YorishiroTreeData.GetInstance().SetCollectionDataSort();
		this.m_FlickPanel.InitYTHelp();
		this.m_FirstOpen = false;
		this.m_FirstUpdate = false;
		// The message component is added only when missing, so reopening does not stack
		// duplicates; its target and function are set only when it is added.
		UIButtonMessage uIButtonMessage = base.GetComponent<UIButtonMessage>();
		if (uIButtonMessage == null)
		{
			uIButtonMessage = base.gameObject.AddComponent<UIButtonMessage>();
			uIButtonMessage.target = InputManager.Instance.gameObject;
			uIButtonMessage.functionName = "PushButton";
		}
		this.m_DetailUnit = null;
	}

	protected override void OpenAnimation()
	{
		if (!this.m_FirstOpen)
		{
			this.m_FlickPanel.InitYTHelpNextStep();
			this.m_FirstOpen = true;
		}
	}

	protected override void Show()
	{
		if (!this.m_FirstUpdate)
		{
			this.m_FlickPanel.FunctionActive();
			this.m_FirstUpdate = true;
		}
		// With nothing picked there is nothing to follow. A load ERROR clears the pick so the user
		// can choose again, and FINISH requests the close.
		if (this.m_DetailUnit == null)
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
		else
		{
			this.m_DetailUnit = null;
		}
	}

	/// <summary>
	/// Opens the detail dialog only if a unit was picked and has a collection record. The shared
	/// collection unit list is cleared on every hide.
	/// </summary>
	protected override void Hide()
	{
		if (this.m_DetailUnit != null)
		{
			MasterDataRTD.SpiritsCollectionMaster spiritsCollectionMasterRecord = ClientData.GetSpiritsCollectionMasterRecord((uint)this.m_DetailUnit.master.id);
			if (spiritsCollectionMasterRecord != null)
			{
				this.m_LibraryDetail.DialogOpen(spiritsCollectionMasterRecord);
			}
		}
		YorishiroTreeData.GetInstance().m_SpiritsCollectionUnits = null;
	}

	public void OnButton_Close()
	{
		SoundManager.Instance.PlaySE(SoundManager.SEID.SEIDButtonOK);
		base.CloseRequest();
		// Clearing the pick stops Hide from opening the detail dialog.
		this.m_DetailUnit = null;
	}

	/// <summary>
	/// Ignored unless the dialog is in SHOW, nothing is already picked and the panel accepts input.
	/// Objects without UIYTLibraryUnit, or with unit_id 0, start no load.
	/// </summary>
	public virtual void PushButton(GameObject go)
	{
		if (base.IsStatus() != UIDialogBase.eDialogState.SHOW)
		{
			return;
		}
		if (this.m_DetailUnit != null)
		{
			return;
		}
		if (!this.m_FlickPanel.enableInput)
		{
			return;
		}
		UIYTLibraryUnit component = go.GetComponent<UIYTLibraryUnit>();
		if (null != component && component.m_UnitData.unit_id > 0)
		{
			this.m_DetailUnit = component.m_UnitData;
			component.ClearNewFlag();
			SoundManager.Instance.PlaySE(SoundManager.SEID.SEIDPanelSelect);
		}
		if (this.m_DetailUnit != null)
		{
			int assetBundleID = AssetBundleLoader.GetAssetBundleID(ref this.m_DetailUnit);
			base.StartCoroutine(AssetBundleLoader.Instance.LoadAssetBundle_Single(assetBundleID, true));
		}
	}

	/// <summary>
	/// Handles a long press exactly like PushButton.
	/// </summary>
	public virtual void LongPressed(GameObject go)
	{
		if (base.IsStatus() != UIDialogBase.eDialogState.SHOW)
		{
			return;
		}
		if (this.m_DetailUnit != null)
		{
			return;
		}
		if (!this.m_FlickPanel.enableInput)
		{
			return;
		}
		UIYTLibraryUnit component = go.GetComponent<UIYTLibraryUnit>();
		if (null != component && component.m_UnitData.unit_id > 0)
		{
			this.m_DetailUnit = component.m_UnitData;
			component.ClearNewFlag();
			SoundManager.Instance.PlaySE(SoundManager.SEID.SEIDPanelSelect);
		}
		if (this.m_DetailUnit != null)
		{
			int assetBundleID = AssetBundleLoader.GetAssetBundleID(ref this.m_DetailUnit);
			base.StartCoroutine(AssetBundleLoader.Instance.LoadAssetBundle_Single(assetBundleID, true));
		}
	}
}
