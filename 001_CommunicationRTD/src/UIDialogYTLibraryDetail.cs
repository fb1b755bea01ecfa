/*
 * Detail dialog for one collection entry. It builds a level-1 unit, places its 3D model under a
 * pivot and fills in the name, story, memo and attribute mark. From the library, Back reopens
 * UIDialogYTLibrary. Through DialogOpenNewUnit, Back is hidden and Show runs a screen-mask fade,
 * after which Hide opens the harvest dialog. Back and the deferred new-unit Close set a flag and
 * request icons, and Show closes once icon loading has stopped.
 */
using System;
using UnityEngine;

public class UIDialogYTLibraryDetail : UIDialogBase
{
	/// <summary>
	/// Steps of the new-unit sequence, advanced in Show; any step other than NONE makes Hide open
	/// the harvest dialog.
	/// </summary>
	public enum eHARVEST_STEP
	{
		NONE,
		WHITEIN_ANIME_START,
		WHITEIN_ANIME,
		GO_HARVEST_DIALOG
	}

	[SerializeField]
	private UIDialogYTLibrary m_Library;
	[SerializeField]
	private GameObject m_BackButtonObj;
	/// <summary>
	/// Flags for a close that is waiting. Once either is set, further button presses are ignored,
	/// and Show closes the dialog when icon loading ends.
	/// </summary>
	private bool m_BackButton;
	private bool m_CloseButton;
	private MasterDataRTD.UnitData m_DetailUnit;
	private MasterDataRTD.SpiritsCollectionMaster m_CollectMaster;
	private Character m_Model;
	[SerializeField]
	private Transform m_ModelPivot;
	[SerializeField]
	private Vector3 m_ModelScale;
	[SerializeField]
	private UILabel m_UnitName;
	[SerializeField]
	private UILabel m_Story;
	[SerializeField]
	private UILabel m_Memo;
	[SerializeField]
	private UISprite m_Mark;
	private UIDialogYTLibraryDetail.eHARVEST_STEP m_HarvestStep;
	[SerializeField]
	private UIDialogChibiHarvest m_DialogHarvest;

	/// <summary>
	/// Maps attribute values 1 to 5 to a sprite name; any other value leaves the current sprite
	/// unchanged.
	/// </summary>
	private void SetAttributeMark(UISprite sprite, int attribute)
	{
		if (sprite == null)
		{
			return;
		}
		switch (attribute)
		{
		case 1:
			sprite.spriteName = "zokusei_u";
			break;
		case 2:
			sprite.spriteName = "zokusei_f";
			break;
		case 3:
			sprite.spriteName = "zokusei_w";
			break;
		case 4:
			sprite.spriteName = "zokusei_h";
			break;
		case 5:
			sprite.spriteName = "zokusei_d";
			break;
		}
	}

	/// <summary>
	/// Has to set the step and hide Back after DialogOpen, because DialogOpen resets both. Does
	/// nothing if the unit has no collection record.
	/// </summary>
	public void DialogOpenNewUnit(MasterDataRTD.UnitData data)
	{
		MasterDataRTD.SpiritsCollectionMaster spiritsCollectionMasterRecord = ClientData.GetSpiritsCollectionMasterRecord((uint)data.master.id);
		if (spiritsCollectionMasterRecord != null)
		{
			this.DialogOpen(spiritsCollectionMasterRecord);
			this.m_HarvestStep = UIDialogYTLibraryDetail.eHARVEST_STEP.WHITEIN_ANIME_START;
			this.m_BackButtonObj.SetActive(false);
		}
	}

	/// <summary>
	/// Ignored unless the dialog is idle (state NONE), so a second request cannot replace a dialog
	/// that is already open.
	/// </summary>
	public void DialogOpen(MasterDataRTD.SpiritsCollectionMaster master)
	{
		if (base.IsStatus() != UIDialogBase.eDialogState.NONE)
		{
			return;
		}
		this.m_CollectMaster = master;
		this.m_DetailUnit = new MasterDataRTD.UnitData();
		this.m_DetailUnit.SetLevelData(0, 1);
		this.m_DetailUnit.master = ClientData.GetUnitMasterRecord((int)master.unit_id);
		this.m_DetailUnit.master.ReadyIcons();
		this.m_BackButton = false;
		this.m_CloseButton = false;
		base.DialogOpen();
		this.m_BackButtonObj.SetActive(true);
		this.m_HarvestStep = UIDialogYTLibraryDetail.eHARVEST_STEP.NONE;
		this.m_Model = UnitFactory.CreateUnitObject(this.m_DetailUnit, Vector3.zero);
		if (null != this.m_Model)
		{
			this.m_Model.transform.parent = this.m_ModelPivot;
			this.m_Model.transform.localPosition = Vector3.zero;
			this.m_Model.transform.localScale = this.m_ModelScale;
			this.m_Model.PlayAnimation(MotionAssign.MotionLabel.WAIT);
			// Moves the model and all its children, inactive ones included, onto the pivot's
			// layer.
			Transform[] componentsInChildren = this.m_Model.GetComponentsInChildren<Transform>(true);
			for (int i = 0; i < componentsInChildren.Length; i++)
			{
				Transform transform = componentsInChildren[i];
				transform.gameObject.layer = this.m_ModelPivot.gameObject.layer;
			}
			UnitFactory.SetupUnitModelScaleZ(this.m_Model.gameObject, 50f);
		}
		this.m_UnitName.text = this.m_DetailUnit.master.name;
		this.m_Story.text = this.m_CollectMaster.story;
		this.m_Memo.text = this.m_CollectMaster.memo;
		this.SetAttributeMark(this.m_Mark, this.m_DetailUnit.master.attribute);
	}

	/// <summary>
	/// WHITEIN_ANIME_START starts the mask and moves to WHITEIN_ANIME, which becomes
	/// GO_HARVEST_DIALOG once the mask has stopped playing. Separately, a close that is waiting is
	/// requested only after icon loading has finished.
	/// </summary>
	protected override void Show()
	{
		if (this.m_HarvestStep != UIDialogYTLibraryDetail.eHARVEST_STEP.NONE)
		{
			if (this.m_HarvestStep != UIDialogYTLibraryDetail.eHARVEST_STEP.WHITEIN_ANIME_START)
			{
				if (this.m_HarvestStep == UIDialogYTLibraryDetail.eHARVEST_STEP.WHITEIN_ANIME)
				{
					if (!this.m_UIManager.IsPlayScreenMask())
					{
						this.m_HarvestStep = UIDialogYTLibraryDetail.eHARVEST_STEP.GO_HARVEST_DIALOG;
					}
				}
			}
			else
			{
				this.m_UIManager.PlayScreenMask_In(true);
				this.m_HarvestStep = UIDialogYTLibraryDetail.eHARVEST_STEP.WHITEIN_ANIME;
			}
		}
		if (this.m_BackButton || this.m_CloseButton)
		{
			if (!IconAssetBundleManager.Instance.IsLoading())
			{
				base.CloseRequest();
			}
		}
	}

	/// <summary>
	/// Destroys the spawned model before choosing what comes next: the harvest dialog in new-unit
	/// mode, the library if Back was pressed.
	/// </summary>
	protected override void Hide()
	{
		if (this.m_Model != null)
		{
			UnityEngine.Object.Destroy(this.m_Model.gameObject);
			this.m_Model = null;
		}
		if (this.m_HarvestStep != UIDialogYTLibraryDetail.eHARVEST_STEP.NONE)
		{
			this.m_DialogHarvest.DialogOpen(this.m_DetailUnit.master);
		}
		if (this.m_BackButton)
		{
			this.m_Library.DialogOpen();
		}
	}

	public void OnButton_Close()
	{
		if (this.m_CloseButton)
		{
			return;
		}
		if (this.m_BackButton)
		{
			return;
		}
		if (base.IsStatus() != UIDialogBase.eDialogState.SHOW)
		{
			return;
		}
		SoundManager.Instance.PlaySE(SoundManager.SEID.SEIDButtonOK);
		// In new-unit mode, requests this unit's icon and leaves the close to Show; from the
		// library, closes at once.
		if (this.m_HarvestStep != UIDialogYTLibraryDetail.eHARVEST_STEP.NONE)
		{
			if (this.m_DetailUnit.master != null)
			{
				IconAssetBundleManager.Instance.SetRequestUnitIcon(new string[]
				{
					this.m_DetailUnit.master.icon_name
				});
			}
			this.m_CloseButton = true;
		}
		else
		{
			base.CloseRequest();
		}
	}

	public void OnButton_Back()
	{
		if (this.m_CloseButton)
		{
			return;
		}
		if (this.m_BackButton)
		{
			return;
		}
		if (base.IsStatus() != UIDialogBase.eDialogState.SHOW)
		{
			return;
		}
		SoundManager.Instance.PlaySE(SoundManager.SEID.SEIDButtonOK);
		this.m_BackButton = true;
		if (ClientData.m_PlayerLogin != null)
		{
			IconAssetBundleManager.Instance.SetRequestUnitIconByYorishiroLibrary();
		}
	}
}
