/*
 * Shows one unit's stats next to its six accessory slots, drawn as scrolling EquipAccessoryPanel
 * rows, and records which slot the player picked. Open stores the unit, clears click and pause
 * state, and calls ReSetData, which rewrites the labels and builds or reuses the rows. SetButton
 * then sets each row's button for the current EQUIP_ACCE_MODE. SetPanelClick and SetPanelIconClick
 * set m_isClick and m_ClickData, and ResetClick clears them. Close plays the closing animation,
 * and Deactive hides the object and destroys the cloned rows.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public sealed class Dialog_AccessoryEquip : MonoBehaviour
{
	/// <summary>
	/// MODE_EQUIP_UNEQUIP shows a button on every slot. MODE_UNEQUIP shows one only on filled
	/// slots. MODE_NOT_BUTTON hides all slot buttons and turns off icon clicks.
	/// </summary>
	public enum EQUIP_ACCE_MODE
	{
		MODE_EQUIP_UNEQUIP,
		MODE_UNEQUIP,
		MODE_NOT_BUTTON
	}
	[SerializeField]
	private MasterDataRTD.UnitData m_UnitData;
	public bool m_isClose;
	public UILabel m_LabelName;
	public UILabel m_LabelNowLevel;
	public UISprite m_SpriteClass;
	public UISprite m_SpriteMainAttribute;
	public UISprite m_SpriteSubAttribute;
	public UILabel m_LabelHP;
	public UILabel m_LabelAttack;
	public UILabel m_LabelHeal;
	public UILabel m_LabelNowEquip;
	public UILabel m_LabelMaxEquip;
	public UILabel m_LabelHPEquip;
	public UILabel m_LabelAttackEquip;
	public UILabel m_LabelHealEquip;
	[SerializeField]
	private UIDraggablePanel m_DragPanel;
	[SerializeField]
	private UIGrid m_Grid;
	[SerializeField]
	private Transform m_OriginalButton;
	private List<EquipAccessoryPanel> m_List;
	public UISprite m_UnitIcon;
	public UILabel m_LabelIconNowBonus;
	public bool m_isClick;
	public MasterDataRTD.AccessoryData m_ClickData;
	private bool m_Pause;
	[SerializeField]
	private UIDragPanelContents m_DragPanelContents;
	public Dialog_AccessoryEquip.EQUIP_ACCE_MODE m_Mode;

	/// <summary>
	/// The dialog starts hidden and stays inactive until Open activates it.
	/// </summary>
	public void Start()
	{
		base.gameObject.SetActive(false);
	}

	public void Open(MasterDataRTD.UnitData unitData, Dialog_AccessoryEquip.EQUIP_ACCE_MODE mode)
	{
		base.gameObject.SetActive(true);
		ResidentManager.SetDialogCollider(true);
		base.animation.Play("dialog_open");
		this.m_UnitData = unitData;
		this.m_isClose = false;
		this.m_isClick = false;
		this.m_ClickData = null;
		this.m_Pause = false;
		this.m_DragPanelContents.enabled = true;
		this.m_Mode = mode;
		this.ReSetData();
		// Momentum and scroll position are reset after the rows are refilled, so each open starts
		// at the top of the list.
		this.m_DragPanel.ResetMomentum();
		this.m_DragPanel.ResetPosition();
	}

	public void ReSetData()
	{
		// Without a unit nothing is refreshed, and the labels and rows keep their earlier
		// contents.
		if (this.m_UnitData == null)
		{
			return;
		}
		this.m_LabelName.text = this.m_UnitData.master.name;
		this.m_LabelNowLevel.text = this.m_UnitData.level.ToString();
		Util.SetClassSpriteName(this.m_SpriteClass, this.m_UnitData.master.style);
		Util.SetAttributeSpriteName(this.m_SpriteMainAttribute, this.m_UnitData.master.attribute);
		Util.SetAttributeSpriteName(this.m_SpriteSubAttribute, this.m_UnitData.master.sub_a1);
		this.m_LabelHP.text = this.m_UnitData.hp.ToString();
		this.m_LabelAttack.text = this.m_UnitData.attack.ToString();
		this.m_LabelHeal.text = this.m_UnitData.heal.ToString();
		// Counts only the non-null slots. The maximum shown beside it is the fixed 6 that also
		// sizes the row loop below.
		int equippedCount = 0;
		if (this.m_UnitData.accessories != null)
		{
			for (int i = 0; i < this.m_UnitData.accessories.Length; i++)
			{
				if (this.m_UnitData.accessories[i] != null)
				{
					equippedCount++;
				}
			}
		}
		this.m_LabelNowEquip.text = equippedCount.ToString();
		this.m_LabelNowEquip.color = GlobalDefines.UnitPanelInfo_Bonus;
		this.m_LabelMaxEquip.text = 6.ToString();
		// The equip effect is the current value minus the base value. For example, hp 1200 with
		// baseHP 1000 shows "+200" in the accessory color. A negative value prints with its own
		// minus sign. Zero hides the extra label and restores the default colors. Attack and heal
		// below follow the same pattern.
		int equipEffect = this.m_UnitData.hp - this.m_UnitData.baseHP;
		if (equipEffect != 0)
		{
			if (equipEffect > 0)
			{
				this.m_LabelHPEquip.text = "+" + equipEffect.ToString();
			}
			else
			{
				this.m_LabelHPEquip.text = equipEffect.ToString();
			}
			this.m_LabelHPEquip.enabled = true;
			this.m_LabelHP.color = GlobalDefines.AccessoryEquipParamColor;
			this.m_LabelHPEquip.color = GlobalDefines.AccessoryEquipParamColor;
		}
		else
		{
			this.m_LabelHPEquip.enabled = false;
			this.m_LabelHP.color = GlobalDefines.DefaultParamColor;
			this.m_LabelHPEquip.color = GlobalDefines.DefaultParamColor;
		}
		equipEffect = this.m_UnitData.attack - this.m_UnitData.baseAttack;
		if (equipEffect != 0)
		{
			if (equipEffect > 0)
			{
				this.m_LabelAttackEquip.text = "+" + equipEffect.ToString();
			}
			else
			{
				this.m_LabelAttackEquip.text = equipEffect.ToString();
			}
			this.m_LabelAttackEquip.enabled = true;
			this.m_LabelAttack.color = GlobalDefines.AccessoryEquipParamColor;
			this.m_LabelAttackEquip.color = GlobalDefines.AccessoryEquipParamColor;
		}
		else
		{
			this.m_LabelAttackEquip.enabled = false;
			this.m_LabelAttack.color = GlobalDefines.DefaultParamColor;
			this.m_LabelAttackEquip.color = GlobalDefines.DefaultParamColor;
		}
		equipEffect = this.m_UnitData.heal - this.m_UnitData.baseHeal;
		if (equipEffect != 0)
		{
			if (equipEffect > 0)
			{
				this.m_LabelHealEquip.text = "+" + equipEffect.ToString();
			}
			else
			{
				this.m_LabelHealEquip.text = equipEffect.ToString();
			}
			this.m_LabelHealEquip.enabled = true;
			this.m_LabelHeal.color = GlobalDefines.AccessoryEquipParamColor;
			this.m_LabelHealEquip.color = GlobalDefines.AccessoryEquipParamColor;
		}
		else
		{
			this.m_LabelHealEquip.enabled = false;
			this.m_LabelHeal.color = GlobalDefines.DefaultParamColor;
			this.m_LabelHealEquip.color = GlobalDefines.DefaultParamColor;
		}
		string iconSpriteName = this.m_UnitData.master.GetIconSpriteName();
		Singleton<UnitIconManager>.Instance.SetUpUnitIconSprite(this.m_UnitIcon, iconSpriteName);
		// The three bonus fields are summed, for example 3 + 0 + 2 shows "+5". The badge is shown
		// only when the sum is positive.
		int totalBonus = this.m_UnitData.bonus_life + this.m_UnitData.bonus_attack + this.m_UnitData.bonus_heal;
		if (totalBonus > 0)
		{
			this.m_LabelIconNowBonus.color = GlobalDefines.Color_UnitPanel_Delux;
			this.m_LabelIconNowBonus.text = "+" + totalBonus;
			this.m_LabelIconNowBonus.enabled = true;
		}
		else
		{
			this.m_LabelIconNowBonus.enabled = false;
		}
		// The list is created once and kept across calls, so rows built on an earlier refresh are
		// reused rather than cloned again.
		if (this.m_List == null)
		{
			this.m_List = new List<EquipAccessoryPanel>(6);
		}
		EquipAccessoryPanel equipAccessoryPanel = null;
		Transform transform = null;
		int panelCount = 0;
		// The first row is the m_OriginalButton template itself. Any index beyond the current list
		// gets a clone of the template under the same parent. Indices already in the list reuse
		// their row. Only new rows are named by their position ("000", "001", ...) and added, so
		// after the first refresh the list always holds six rows.
		for (int j = 0; j < 6; j++)
		{
			bool isReused = false;
			if (this.m_List.Count == 0)
			{
				transform = this.m_OriginalButton.transform;
			}
			else if (this.m_List.Count <= j)
			{
				transform = (UnityEngine.Object.Instantiate(this.m_OriginalButton, Vector3.zero, Quaternion.identity) as Transform);
				transform.parent = this.m_OriginalButton.parent;
				transform.localPosition = Vector3.zero;
				transform.localScale = Vector3.one;
			}
			else
			{
				transform = this.m_List[j].transform;
				isReused = true;
			}
			equipAccessoryPanel = transform.GetComponentInChildren<EquipAccessoryPanel>();
			// A null accessories array empties every slot. Otherwise entries 0 to 5 are read, so a
			// non-null array must have at least six entries.
			if (this.m_UnitData.accessories == null)
			{
				equipAccessoryPanel.SetEmptyData();
			}
			else
			{
				equipAccessoryPanel.SetData(this.m_UnitData.accessories[j]);
			}
			// SetButton reads the slot's m_AcceData, so it has to run after SetData has filled the
			// panel.
			this.SetButton(equipAccessoryPanel);
			panelCount++;
			if (!isReused)
			{
				transform.name = string.Format("{0:000}", this.m_List.Count);
				this.m_List.Add(equipAccessoryPanel);
			}
		}
		// Flags the grid to lay its children out again, placing the newly added clones.
		this.m_Grid.repositionNow = true;
	}

	/// <summary>
	/// Configures one row for m_Mode. In MODE_EQUIP_UNEQUIP, a filled slot gets unequip text with
	/// its icon click disabled, and an empty slot gets equip text with its icon click enabled. A
	/// missing UIButtonMessage on the icon is skipped silently.
	/// </summary>
	public void SetButton(EquipAccessoryPanel ap)
	{
		switch (this.m_Mode)
		{
		case Dialog_AccessoryEquip.EQUIP_ACCE_MODE.MODE_EQUIP_UNEQUIP:
			ap.m_SelectButton.SetActive(true);
			if (ap.m_AcceData != null)
			{
				ap.m_ButtonText.text = GameText.Get("BTN_UNEQUIP");
				UIButtonMessage component = ap.m_IconRootObject.GetComponent<UIButtonMessage>();
				if (component != null)
				{
					component.enabled = false;
				}
			}
			else
			{
				ap.m_ButtonText.text = GameText.Get("BTN_EQUIP");
				UIButtonMessage component2 = ap.m_IconRootObject.GetComponent<UIButtonMessage>();
				if (component2 != null)
				{
					component2.enabled = true;
				}
			}
			break;
		case Dialog_AccessoryEquip.EQUIP_ACCE_MODE.MODE_UNEQUIP:
		{
			// Icon clicks are always off in this mode, and the button appears only when the slot
			// holds an accessory.
			UIButtonMessage component3 = ap.m_IconRootObject.GetComponent<UIButtonMessage>();
			if (component3 != null)
			{
				component3.enabled = false;
			}
			if (ap.m_AcceData != null)
			{
				ap.m_SelectButton.SetActive(true);
				ap.m_ButtonText.text = GameText.Get("BTN_UNEQUIP");
			}
			else
			{
				ap.m_SelectButton.SetActive(false);
			}
			break;
		}
		case Dialog_AccessoryEquip.EQUIP_ACCE_MODE.MODE_NOT_BUTTON:
		{
			UIButtonMessage component4 = ap.m_IconRootObject.GetComponent<UIButtonMessage>();
			if (component4 != null)
			{
				component4.enabled = false;
			}
			ap.m_SelectButton.SetActive(false);
			break;
		}
		}
	}

	/// <summary>
	/// Clears the pick so a new one can be accepted, because both panel click handlers ignore input
	/// while m_isClick is set.
	/// </summary>
	public void ResetClick()
	{
		this.m_isClick = false;
		this.m_ClickData = null;
	}

	public void Close()
	{
		// Lowers the collider and sets m_isClose right away, while the closing animation is still
		// playing. The object stays active until Deactive is called.
		base.animation.Play("dialog_close");
		ResidentManager.SetDialogCollider(false);
		this.m_isClose = true;
	}

	public void Deactive()
	{
		// Restores the scale, which the closing animation may have changed, before the next Open.
		base.gameObject.SetActive(false);
		base.gameObject.transform.localScale = new Vector3(1f, 1f, 1f);
		if (this.m_List != null && this.m_List.Count > 0)
		{
			for (int i = 0; i < this.m_List.Count; i++)
			{
				// Every cloned row is destroyed, but the template is kept, so the next ReSetData
				// starts again from the single original row.
				if (this.m_OriginalButton != this.m_List[i].transform)
				{
					UnityEngine.Object.Destroy(this.m_List[i].transform.gameObject);
				}
			}
			this.m_List.Clear();
			Util.GcCollect();
		}
	}

	public void ClickOK()
	{
		// OK is refused during animation, while a pick is waiting for ResetClick, and while
		// paused.
		if (!base.animation.isPlaying && !this.m_isClick && !this.m_Pause)
		{
			Singleton<SoundManager>.Instance.PlaySE(SoundManager.SEID.SEIDButtonOK);
			this.Close();
		}
	}

	/// <summary>
	/// Pausing also disables the drag contents, so the list cannot be scrolled while input is
	/// blocked.
	/// </summary>
	public void SetPause(bool pause)
	{
		this.m_Pause = pause;
		if (this.m_Pause)
		{
			this.m_DragPanelContents.enabled = false;
		}
		else
		{
			this.m_DragPanelContents.enabled = true;
		}
	}

	/// <summary>
	/// Finds the row whose select button is the clicked object. The first match records its
	/// accessory, which is null for an empty slot. The sound plays even if no row matches, and
	/// m_isClick then stays false.
	/// </summary>
	public void SetPanelClick(GameObject obj)
	{
		if (!base.animation.isPlaying && !this.m_isClick && !this.m_Pause && !this.m_isClose)
		{
			Singleton<SoundManager>.Instance.PlaySE(SoundManager.SEID.SEIDButtonOK);
			for (int i = 0; i < this.m_List.Count; i++)
			{
				if (this.m_List[i].m_SelectButton.transform == obj.transform)
				{
					this.m_isClick = true;
					this.m_ClickData = this.m_List[i].m_AcceData;
					break;
				}
			}
		}
	}

	/// <summary>
	/// Same lookup as SetPanelClick, but matched against each row's icon root instead of its select
	/// button.
	/// </summary>
	public void SetPanelIconClick(GameObject obj)
	{
		if (!base.animation.isPlaying && !this.m_isClick && !this.m_Pause && !this.m_isClose)
		{
			Singleton<SoundManager>.Instance.PlaySE(SoundManager.SEID.SEIDButtonOK);
			for (int i = 0; i < this.m_List.Count; i++)
			{
				if (this.m_List[i].m_IconRootObject.transform == obj.transform)
				{
					this.m_isClick = true;
					this.m_ClickData = this.m_List[i].m_AcceData;
					break;
				}
			}
		}
	}
}
