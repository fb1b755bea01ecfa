/*
 * Lets the player choose one evolution target for a unit and reports the choice in
 * m_ResultAttribute. Open loads up to three candidates into m_EvoUnit, from either the single
 * rev_unit_id or the four ultimate ids, picks a default, and sets m_State to OPEN. Update pulses
 * the selection ring and, once the animation stops, moves OPEN to STAY_OPEN and CLOSE to
 * STAY_CLOSE. Icon clicks change the selection and show that candidate's stats and skills.
 * ClickSelect maps the chosen unit back to an attribute, ClickClose returns ALL, and both close
 * the dialog. IsStayOpen and IsStayClose expose the settled states.
 */
using UnityEngine;

public sealed class Dialog_EvoRootSelect : MonoBehaviour
{
	public enum E_STATE
	{
		STAY_CLOSE,
		OPEN,
		STAY_OPEN,
		CLOSE,
		MAX
	}
	[SerializeField]
	private MasterDataRTD.UnitData[] m_EvoUnit = new MasterDataRTD.UnitData[3];
	[SerializeField]
	private MasterDataRTD.UnitData m_UnitData;
	public GameObject[] m_UnitIconButton;
	public UISprite[] m_UnitIcon;
	public UILabel m_LabelUnitName;
	public UILabel m_LabelLevel;
	public UILabel m_LabelMaxLevel;
	public UILabel m_LabelTotalBonus;
	public UILabel m_LabelMaxBonus;
	public UILabel m_LabelHP;
	public UILabel m_LabelAttack;
	public UILabel m_LabelHeal;
	public UILabel m_LabelHPBonus;
	public UILabel m_LabelAttackBonus;
	public UILabel m_LabelHealBonsu;
	[SerializeField]
	private UILabel m_LabelRare;
	[SerializeField]
	private UILabel m_LabelPartySkillName;
	[SerializeField]
	private UILabel m_LabelPartySkillDetail;
	[SerializeField]
	private UILabel m_LabelSkillCategory;
	[SerializeField]
	private UILabel m_LabelActiveSkillName;
	[SerializeField]
	private UILabel m_LabelActiveSkillDetail;
	[SerializeField]
	private UISprite[] m_SpriteAttributs;
	public GameObject m_IconCircle;
	public UISprite[] m_IconCircleParts;
	private float m_IconAlpha;
	private float m_SpriteAnimeSpeed = 1.5f;
	/// <summary>
	/// -1 means nothing is selected yet, so the first SetSelectUnit call always moves the ring and
	/// shows stats.
	/// </summary>
	private int m_SelectId = -1;
	public bool m_isClose;
	[SerializeField]
	private UIPanel m_Panel_NameBg;
	public Dialog_EvoRootSelect.E_STATE m_State;
	/// <summary>
	/// After ClickSelect this is NONE for a single-path evolution or the matching attribute for an
	/// ultimate one. It is ALL when the dialog is closed with the close button or the id matches
	/// nothing.
	/// </summary>
	public PlayerUnitData.UnitAttribute m_ResultAttribute = PlayerUnitData.UnitAttribute.ALL;

	private void Update()
	{
		// Alpha moves between 0.15 and 1 at 1.5 per second. At each end it is clamped and the
		// speed sign is flipped. Starting from 1, it reaches 0.15 after about 0.57 s and then
		// climbs back.
		this.m_IconAlpha -= Time.deltaTime * this.m_SpriteAnimeSpeed;
		if (this.m_IconAlpha < 0.15f)
		{
			this.m_IconAlpha = 0.15f;
			this.m_SpriteAnimeSpeed *= -1f;
		}
		else if (this.m_IconAlpha > 1f)
		{
			this.m_IconAlpha = 1f;
			this.m_SpriteAnimeSpeed *= -1f;
		}
		for (int i = 0; i < this.m_IconCircleParts.Length; i++)
		{
			this.m_IconCircleParts[i].alpha = this.m_IconAlpha;
		}
		// Only the two animating states advance. Each settles once the open or close animation has
		// finished.
		if (this.m_State == Dialog_EvoRootSelect.E_STATE.OPEN || this.m_State == Dialog_EvoRootSelect.E_STATE.CLOSE)
		{
			if (!base.animation.isPlaying)
			{
				Dialog_EvoRootSelect.E_STATE eState = this.m_State;
				if (eState != Dialog_EvoRootSelect.E_STATE.OPEN)
				{
					if (eState == Dialog_EvoRootSelect.E_STATE.CLOSE)
					{
						this.m_State = Dialog_EvoRootSelect.E_STATE.STAY_CLOSE;
					}
				}
				else
				{
					this.m_State = Dialog_EvoRootSelect.E_STATE.STAY_OPEN;
				}
			}
		}
	}

	public void Open(MasterDataRTD.UnitData unitData)
	{
		// Recursive activation brings back icon buttons that an earlier Open hid.
		base.gameObject.SetActiveRecursively(true);
		ResidentManager.SetDialogCollider(true);
		base.animation.Play("dialog_open");
		for (int i = 0; i < this.m_EvoUnit.Length; i++)
		{
			this.m_EvoUnit[i] = null;
		}
		this.m_UnitData = unitData;
		this.m_SelectId = -1;
		this.m_ResultAttribute = PlayerUnitData.UnitAttribute.ALL;
		// A non-zero rev_unit_id means a single evolution path, and only index 0 is filled.
		// Otherwise the four ultimate ids are used in the order fire, water, shine, dark.
		int[] array = new int[4];
		if (this.m_UnitData.master.rev_unit_id != 0)
		{
			array[0] = this.m_UnitData.master.rev_unit_id;
			array[1] = 0;
			array[2] = 0;
			array[3] = 0;
		}
		else
		{
			array[0] = this.m_UnitData.master.ultimate_rev_unit_id_fire;
			array[1] = this.m_UnitData.master.ultimate_rev_unit_id_water;
			array[2] = this.m_UnitData.master.ultimate_rev_unit_id_shine;
			array[3] = this.m_UnitData.master.ultimate_rev_unit_id_dark;
		}
		// Non-zero ids are packed into m_EvoUnit in order, each built at level 1 with the source
		// unit's bonuses carried over. Packing stops at three, so a fourth id is dropped. For
		// example, fire 0 with water, shine and dark set gives slots water, shine, dark.
		int num = 0;
		for (int j = 0; j < array.Length; j++)
		{
			if (array[j] != 0)
			{
				this.m_EvoUnit[num] = new MasterDataRTD.UnitData();
				this.m_EvoUnit[num].bonus_life = unitData.bonus_life;
				this.m_EvoUnit[num].bonus_attack = unitData.bonus_attack;
				this.m_EvoUnit[num].bonus_heal = unitData.bonus_heal;
				this.m_EvoUnit[num].SetLevelData(array[j], 1);
				num++;
				if (this.m_EvoUnit.Length <= num)
				{
					break;
				}
			}
		}
		if (this.m_UnitData.master.rev_unit_id != 0)
		{
			// The single target is moved to slot 1 and slot 0 is cleared, so it appears in the
			// middle with the side buttons hidden. This loop indexes m_EvoUnit by the button
			// count, so m_UnitIconButton may not hold more than three entries.
			MasterDataRTD.UnitData unitData2 = this.m_EvoUnit[0];
			this.m_EvoUnit[1] = unitData2;
			this.m_EvoUnit[0] = null;
			for (int k = 0; k < this.m_UnitIconButton.Length; k++)
			{
				if (this.m_EvoUnit[k] != null)
				{
					string iconSpriteName = this.m_EvoUnit[k].master.GetIconSpriteName();
					Singleton<UnitIconManager>.Instance.SetUpUnitIconSprite(this.m_UnitIcon[k], iconSpriteName);
				}
				else
				{
					this.m_UnitIconButton[k].SetActiveRecursively(false);
				}
			}
			this.SetSelectUnit(1);
		}
		else
		{
			// In the ultimate case the first slot is the default. If it is empty, SetSelectUnit
			// still moves the ring there, and ShowUnitParameter returns without changing the
			// labels.
			for (int l = 0; l < this.m_EvoUnit.Length; l++)
			{
				if (this.m_EvoUnit[l] != null)
				{
					string iconSpriteName2 = this.m_EvoUnit[l].master.GetIconSpriteName();
					Singleton<UnitIconManager>.Instance.SetUpUnitIconSprite(this.m_UnitIcon[l], iconSpriteName2);
				}
				else
				{
					this.m_UnitIconButton[l].SetActiveRecursively(false);
				}
			}
			this.SetSelectUnit(0);
		}
		this.m_isClose = false;
		// The field is nulled after the refresh, so the name background is refreshed only on the
		// first Open.
		if (this.m_Panel_NameBg != null)
		{
			this.m_Panel_NameBg.Refresh();
			this.m_Panel_NameBg = null;
		}
		this.m_State = Dialog_EvoRootSelect.E_STATE.OPEN;
	}

	public void Close()
	{
		base.animation.Play("dialog_close");
		this.m_isClose = true;
		// Candidates are dropped on close, but m_ResultAttribute is kept for the caller to read.
		for (int i = 0; i < this.m_EvoUnit.Length; i++)
		{
			this.m_EvoUnit[i] = null;
		}
		this.m_State = Dialog_EvoRootSelect.E_STATE.CLOSE;
	}

	public void ClickUnitIcon1()
	{
		// Re-tapping the icon that is already selected is ignored.
		if (!base.animation.isPlaying && this.m_SelectId != 0)
		{
			Singleton<SoundManager>.Instance.PlaySE(SoundManager.SEID.SEIDButtonOK);
			this.SetSelectUnit(0);
		}
	}

	public void ClickUnitIcon2()
	{
		if (!base.animation.isPlaying && this.m_SelectId != 1)
		{
			Singleton<SoundManager>.Instance.PlaySE(SoundManager.SEID.SEIDButtonOK);
			this.SetSelectUnit(1);
		}
	}

	public void ClickUnitIcon3()
	{
		if (!base.animation.isPlaying && this.m_SelectId != 2)
		{
			Singleton<SoundManager>.Instance.PlaySE(SoundManager.SEID.SEIDButtonOK);
			this.SetSelectUnit(2);
		}
	}

	public void ClickSelect()
	{
		if (!base.animation.isPlaying)
		{
			Singleton<SoundManager>.Instance.PlaySE(SoundManager.SEID.SEIDButtonOK);
			// A single-path evolution always yields NONE, and the tutorial arrow is hidden during
			// the UNIT_EVO tutorial step. For ultimate paths, the selected unit's id is compared
			// with fire, water, shine and dark in that order, and the first match wins; shine maps
			// to LIGHT.
			if (this.m_UnitData.master.rev_unit_id != 0)
			{
				this.m_ResultAttribute = PlayerUnitData.UnitAttribute.NONE;
				if (MainMenu.curTutoFlow_New == GlobalDefines.E_TUTO_NEW_500.UNIT_EVO)
				{
					MainMenu.Instance.m_TutoArrowObj.SetActive(false);
				}
			}
			else if (this.m_EvoUnit[this.m_SelectId].unit_id == this.m_UnitData.master.ultimate_rev_unit_id_fire)
			{
				this.m_ResultAttribute = PlayerUnitData.UnitAttribute.FIRE;
			}
			else if (this.m_EvoUnit[this.m_SelectId].unit_id == this.m_UnitData.master.ultimate_rev_unit_id_water)
			{
				this.m_ResultAttribute = PlayerUnitData.UnitAttribute.WATER;
			}
			else if (this.m_EvoUnit[this.m_SelectId].unit_id == this.m_UnitData.master.ultimate_rev_unit_id_shine)
			{
				this.m_ResultAttribute = PlayerUnitData.UnitAttribute.LIGHT;
			}
			else if (this.m_EvoUnit[this.m_SelectId].unit_id == this.m_UnitData.master.ultimate_rev_unit_id_dark)
			{
				this.m_ResultAttribute = PlayerUnitData.UnitAttribute.DARK;
			}
			else
			{
				this.m_ResultAttribute = PlayerUnitData.UnitAttribute.ALL;
			}
			this.Close();
		}
	}

	public void ClickClose()
	{
		// During the UNIT_EVO tutorial step the close button does nothing, so the dialog can only
		// be left through ClickSelect.
		bool flag = MainMenu.curTutoFlow_New == GlobalDefines.E_TUTO_NEW_500.UNIT_EVO;
		if (!flag && !base.animation.isPlaying)
		{
			Singleton<SoundManager>.Instance.PlaySE(SoundManager.SEID.SEIDButtonOK);
			this.m_ResultAttribute = PlayerUnitData.UnitAttribute.ALL;
			this.Close();
		}
	}

	private void SetSelectUnit(int id)
	{
		// Out-of-range ids are ignored. The cursor animation replays even when the same id is
		// chosen again, but the position and labels are updated only on a real change.
		if (id < 0 || id >= this.m_EvoUnit.Length)
		{
			return;
		}
		this.m_IconCircle.animation.Play("select_cursor");
		if (this.m_SelectId == id)
		{
			return;
		}
		Vector3 localPosition = this.m_UnitIconButton[id].transform.localPosition;
		// The ring takes the button's x and y but keeps its own z, so its drawing depth does not
		// change.
		localPosition.z = this.m_IconCircle.transform.localPosition.z;
		this.m_IconCircle.transform.localPosition = localPosition;
		this.m_SelectId = id;
		this.ShowUnitParameter(this.m_EvoUnit[id]);
	}

	private void ShowUnitParameter(MasterDataRTD.UnitData unitData)
	{
		if (unitData == null)
		{
			return;
		}
		this.m_LabelUnitName.text = unitData.master.name;
		this.m_LabelLevel.text = unitData.level.ToString();
		this.m_LabelMaxLevel.text = unitData.master.lv_max.ToString();
		this.m_LabelHP.text = unitData.hp.ToString();
		this.m_LabelAttack.text = unitData.attack.ToString();
		this.m_LabelHeal.text = unitData.heal.ToString();
		this.m_LabelTotalBonus.text = unitData.GetTotalBonus().ToString();
		this.m_LabelTotalBonus.color = GlobalDefines.UnitPanelInfo_Bonus;
		this.m_LabelMaxBonus.text = unitData.GetMaxBonus().ToString();
		// A positive bonus is shown with a width of 2, so 5 becomes "(+ 5)" and 12 becomes
		// "(+12)". Zero or less hides the label and restores the default colors.
		int bonus = unitData.bonus_life;
		if (bonus > 0)
		{
			this.m_LabelHPBonus.text = string.Format("(+{0,2})", bonus);
			this.m_LabelHPBonus.enabled = true;
			this.m_LabelHP.color = GlobalDefines.BonusParamColor;
			this.m_LabelHPBonus.color = GlobalDefines.BonusParamColor;
		}
		else
		{
			this.m_LabelHPBonus.enabled = false;
			this.m_LabelHP.color = GlobalDefines.DefaultParamColor;
			this.m_LabelHPBonus.color = GlobalDefines.DefaultParamColor;
		}
		bonus = unitData.bonus_attack;
		if (bonus > 0)
		{
			this.m_LabelAttackBonus.text = string.Format("(+{0,2})", bonus);
			this.m_LabelAttackBonus.enabled = true;
			this.m_LabelAttack.color = GlobalDefines.BonusParamColor;
			this.m_LabelAttackBonus.color = GlobalDefines.BonusParamColor;
		}
		else
		{
			this.m_LabelAttackBonus.enabled = false;
			this.m_LabelAttack.color = GlobalDefines.DefaultParamColor;
			this.m_LabelAttackBonus.color = GlobalDefines.DefaultParamColor;
		}
		bonus = unitData.bonus_heal;
		if (bonus > 0)
		{
			this.m_LabelHealBonsu.text = string.Format("(+{0,2})", bonus);
			this.m_LabelHealBonsu.enabled = true;
			this.m_LabelHeal.color = GlobalDefines.BonusParamColor;
			this.m_LabelHealBonsu.color = GlobalDefines.BonusParamColor;
		}
		else
		{
			this.m_LabelHealBonsu.enabled = false;
			this.m_LabelHeal.color = GlobalDefines.DefaultParamColor;
			this.m_LabelHealBonsu.color = GlobalDefines.DefaultParamColor;
		}
		string skillName = null;
		string skillDesc = null;
		unitData.GetPartySkillNameDesc(ref skillName, ref skillDesc);
		this.m_LabelPartySkillName.text = skillName;
		this.m_LabelPartySkillDetail.text = skillDesc;
		// The skill shown follows a priority: a panel skill whose type is not TYPE_NONE, else a
		// limit skill with a non-zero id, else the active skill. Only the active skill gets a soul
		// suffix, which is a single space when the soul value is 0.
		this.m_LabelActiveSkillName.text = string.Empty;
		this.m_LabelActiveSkillDetail.text = string.Empty;
		if (unitData.panelSkill != null && unitData.panelSkill.type != MasterDataRTD.PanelSkillTarget.TYPE_NONE)
		{
			this.m_LabelSkillCategory.text = GameText.Get("RT_PanelSkill");
			unitData.GetPanelSkillNameDesc(ref skillName, ref skillDesc);
		}
		else if (unitData.limitSkill != null && unitData.limitSkill.id != 0)
		{
			this.m_LabelSkillCategory.text = GameText.Get("RT_LimitSkill");
			unitData.GetLimitSkillNameDesc(ref skillName, ref skillDesc);
		}
		else
		{
			string soulText;
			this.m_LabelSkillCategory.text = GameText.Get("RT_ActiveSkill");
			unitData.GetActiveSkillNameDesc(ref skillName, ref skillDesc);
			if (unitData.GetActiveSkillSoul() == 0)
			{
				soulText = " ";
			}
			else
			{
				soulText = "(" + GameText.Get("SKILL_SOUL") + unitData.GetActiveSkillSoul().ToString() + ")";
			}
			skillName += soulText;
		}
		this.m_LabelActiveSkillName.text = skillName;
		this.m_LabelActiveSkillDetail.text = skillDesc;
		string rarityText = null;
		// Categories 1 to 6 each pick their own rarity text, and any other value falls back to the
		// RR_UN text.
		switch (unitData.master.category)
		{
		case 1:
			rarityText = GameText.Get("RR_01");
			break;
		case 2:
			rarityText = GameText.Get("RR_02");
			break;
		case 3:
			rarityText = GameText.Get("RR_03");
			break;
		case 4:
			rarityText = GameText.Get("RR_04");
			break;
		case 5:
			rarityText = GameText.Get("RR_05");
			break;
		case 6:
			rarityText = GameText.Get("RR_06");
			break;
		default:
			rarityText = GameText.Get("RR_UN");
			break;
		}
		this.m_LabelRare.text = rarityText;
		// Sprite 0 shows the main attribute, sprite 1 the sub attribute, and any further sprite
		// repeats the main one. Attribute values 1 to 5 choose a named sprite, and 0 or any other
		// value hides that sprite.
		for (int i = 0; i < this.m_SpriteAttributs.Length; i++)
		{
			int attribute = 0;
			this.m_SpriteAttributs[i].enabled = true;
			switch (i)
			{
			case 0:
				attribute = unitData.master.attribute;
				break;
			case 1:
				attribute = unitData.master.sub_a1;
				break;
			default:
				attribute = unitData.master.attribute;
				break;
			}
			switch (attribute)
			{
			case 0:
				this.m_SpriteAttributs[i].enabled = false;
				break;
			case 1:
				this.m_SpriteAttributs[i].spriteName = "zokusei_un";
				break;
			case 2:
				this.m_SpriteAttributs[i].spriteName = "zokusei_fire";
				break;
			case 3:
				this.m_SpriteAttributs[i].spriteName = "zokusei_water";
				break;
			case 4:
				this.m_SpriteAttributs[i].spriteName = "zokusei_holy";
				break;
			case 5:
				this.m_SpriteAttributs[i].spriteName = "zokusei_dark";
				break;
			default:
				this.m_SpriteAttributs[i].enabled = false;
				break;
			}
		}
	}

	/// <summary>
	/// True only after the opening animation has finished and before a close starts.
	/// </summary>
	public bool IsStayOpen()
	{
		return this.m_State == Dialog_EvoRootSelect.E_STATE.STAY_OPEN;
	}

	/// <summary>
	/// True once the closing animation has finished, which is also the state before the first Open.
	/// </summary>
	public bool IsStayClose()
	{
		return this.m_State == Dialog_EvoRootSelect.E_STATE.STAY_CLOSE;
	}
}
