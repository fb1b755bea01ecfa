/*
 * Shows the limit-skill dialog for one party unit, lets the player pick one of three skill levels,
 * and either fires the chosen skill or explains why it can't be used. Open stores the unit number,
 * loads its cut-in icon, fills texts and gauges through Setup, and starts the open animation.
 * Update then runs a status machine: animation states advance once the GameObject's animation
 * stops, EXEC fires the skill and starts closing, and CLOSE hides the object and returns to
 * waiting. ExecSkill and ExitDialog act only in the OPEN state. The ChangePage methods switch the
 * selected level and rebuild the display.
 */
using UnityEngine;


public class UILimitSkillDialog : MonoBehaviour {

	public UISprite     m_HeaderBg;
	public UISprite	m_HeaderImg;
	public UILabel      m_HeaderLSLv;
	public UISprite[]   m_HeaderDots;
	/// <summary>
	/// Indexed by the selected level, so it needs an entry for every SkillIndex value used;
	/// m_HeaderDotColor follows the same rule.
	/// </summary>
	public Color[]      m_HeaderBgColor;
	public Color[]      m_HeaderDotColor;
	public UISprite	m_CutInIcon;
	public UILabel 	m_SkillName;
	public UILabel 	m_CostGauge;
	public UILabel 	m_CostSoul;
	public UILabel 	m_SkillDesc;
	/// <summary>
	/// One entry per skill level, in SkillIndex order; SetLimitPoint uses at most the first three.
	/// </summary>
	public DataSet[]	m_DataSet;
	
	[System.Serializable]
	public class DataSet {
		public GameObject  m_Frame;
		public GameObject  m_ButtonColored;
		public GameObject  m_ButtonGray;
		
		public GameObject m_GaugeTop;
		public UISlicedSprite    m_GaugeBar;
		/// <summary>
		/// Full-width scale cached by Init, so each SetGauge call scales from full width instead of
		/// from the previous, already shrunk, width.
		/// </summary>
		private Vector3     m_GaugeLocalScale;
		
		public void Release() {
			m_Frame = null;
			m_ButtonColored = null;
			m_ButtonGray = null;
			
			m_GaugeTop = null;
			m_GaugeBar = null;
		}
		
		/// <summary>
		/// Must run before SetGauge, otherwise the cached scale is all zeros and the bar collapses
		/// to nothing.
		/// </summary>
		public void Init() {
			if (m_GaugeBar != null) {
				m_GaugeLocalScale = m_GaugeBar.transform.localScale;
			}
			else {
				m_GaugeLocalScale = Vector3.one;
			}
		}
		
		public void SetButtonColored(bool isColored) {
			if (isColored) {
				if (m_ButtonColored != null) {
					m_ButtonColored.SetActive(true);
				}
				if (m_ButtonGray != null) {
					m_ButtonGray.SetActive(false);
				}
			}
			else {
				if (m_ButtonColored != null) {
					m_ButtonColored.SetActive(false);
				}
				if (m_ButtonGray != null) {
					m_ButtonGray.SetActive(true);
				}
			}
		}
		
		/// <summary>
		/// Rewinding before Play restarts the frame's intro animation from its start, even if it is
		/// already playing.
		/// </summary>
		public void SetVisibleDependedLevel(bool isVisible) {
			if (m_Frame != null) {
				m_Frame.SetActive(isVisible);
				
				if (isVisible) {
					var anim = m_Frame.animation;
					if (anim != null) {
						var name = "limitSkill_Frame_in";
						
						anim.Rewind(name);
						anim.Play(name);
					}
				}
			}
		}
		
		/// <summary>
		/// Example: with a cached x of 2.0, rate 40 gives x 0.8. At 100 or more, only the top
		/// object is hidden and the bar keeps its last scale. At 0 the width is zero and the bar
		/// renderer is switched off.
		/// </summary>
		public void SetGauge(int rate) {
			rate = Mathf.Clamp(rate, 0, 100);
			
			if (100 <= rate) {
				if (m_GaugeTop != null) {
					m_GaugeTop.SetActive(false);
				}
			}
			else {
				if (m_GaugeTop != null) {
					m_GaugeTop.SetActive(true);
				}
				if (m_GaugeBar != null) {
					Vector3 sc = m_GaugeLocalScale;
					
					sc.x =  sc.x * (rate / 100.0f);
					m_GaugeBar.transform.localScale = sc;
					m_GaugeBar.enabled = float.Epsilon < sc.x;
				}
			}
		}
	}
	
	/// <summary>
	/// OPEN_WAIT is the zero value, so a new dialog starts out waiting, and IsClose treats it as
	/// the closed state.
	/// </summary>
	public enum DIALOG_STATUS : int {
		OPEN_WAIT,
		OPEN_ANIMATION,
		OPEN,
	
		WARN_DIALOG,
	
		EXEC,
		CLOSE_ANIMATION,
		CLOSE
	}
	
	/// <summary>
	/// Keeps the zero value of SkillIndex until a ChangePage call. Open does not reset it, so the
	/// last chosen level carries over to the next opening.
	/// </summary>
	private LimitSkillManager.SkillIndex	m_SelectedLevel;
	private int				m_ExecUnitNo;
	
	private Dialog			m_WarnDialog;
	
	private Collider[]		m_Colliders;
	
	private DIALOG_STATUS	m_Status;
	
	
	
	/// <summary>
	/// Sprite names for the header image, indexed by selected level.
	/// </summary>
	private static readonly string[] m_HeaderLSLvName = new string[]{
		"ls_lv1_quest",
		"ls_lv2_quest",
		"ls_lv3_quest",
	};

	/// <summary>
	/// Drops the serialized references and releases the colliders collected in Awake.
	/// </summary>
	void OnDestroy() {
		if (m_DataSet != null) {
			for (int i = 0; i < m_DataSet.Length; ++i) {
				m_DataSet[i].Release();
				m_DataSet[i] = null;
			}
			m_DataSet = null;
		}
		
		m_CostGauge = null;
		m_CostSoul = null;
		m_SkillDesc = null;
		
		Util.Release(m_Colliders);
		m_Colliders = null;
	}
	
	void Awake() {
		int len = m_DataSet.Length;
		for (int i = 0; i < len; ++i) {
			m_DataSet[i].Init();
		}
		
		// Passing true also collects colliders on inactive children, so buttons inside hidden
		// level frames are enabled and disabled too.
		m_Colliders = this.gameObject.GetComponentsInChildren<Collider>(true);
	}

	public bool IsClose() {
		return m_Status == DIALOG_STATUS.OPEN_WAIT;
	}

	/// <summary>
	/// Returns without change for a unit with no limit skill, leaving the previous texts and gauges
	/// on screen.
	/// </summary>
	public void Setup(CharacterData charaData) {
		if (charaData == null || !charaData.HasLimitSkill()) {
			return;
		}
		
		SetButtonEnable(true);
		
		SetSkillText(charaData.m_LimitSkillMaster, m_SelectedLevel);
		SetLimitPoint(charaData.limitPoint);
		
		UpdateBySelectedLevel();
	}
	
	/// <summary>
	/// Splits the unit's points across the levels, one level's worth at a time. Example with 100
	/// points per level and point 250: levels one and two are full and coloured, and level three
	/// shows 50 with a gray button (rest 250, 150, 50). A non-positive per-level value leaves the
	/// gauges untouched.
	/// </summary>
	public void SetLimitPoint(int point) {
		int point1lv = LimitSkillManager.GetLimitPoint1Lv();
		if (0 < point1lv) {
			int restPoint = point;
		
			int len = Mathf.Min(3, m_DataSet.Length);
			for (int i = 0; i < len; ++i) {
				if (point1lv <= restPoint) {
					m_DataSet[i].SetGauge(100);
					m_DataSet[i].SetButtonColored(true);
				}
				else {
					m_DataSet[i].SetGauge(restPoint * 100 / point1lv);
					m_DataSet[i].SetButtonColored(false);
				}
				// Clamping at zero makes the levels after the first unfilled one show empty
				// gauges.
				restPoint = Mathf.Max(0, restPoint - point1lv);
			}
		}
	}

	/// <summary>
	/// Shows only the frame for the selected level and recolours and relabels the header. The label
	/// shows the level as a 1-based number.
	/// </summary>
	private void UpdateBySelectedLevel() {
		int num = m_DataSet.Length;
		for (int i = 0; i < num; ++i) {
			m_DataSet[i].SetVisibleDependedLevel(i == (int)m_SelectedLevel);
		}
		
		int idx = (int)m_SelectedLevel;
		
		if (m_HeaderBg != null) {
			m_HeaderBg.color = m_HeaderBgColor[idx];
		}
		
		if (m_HeaderDots != null) {
			foreach (var uiSprite in m_HeaderDots) {
				uiSprite.color = m_HeaderDotColor[idx];
			}
		}
		
		if (m_HeaderImg != null) {
			m_HeaderImg.spriteName = m_HeaderLSLvName[idx];
		}
		if (m_HeaderLSLv != null) {
			m_HeaderLSLv.text = (idx + 1).ToString();
		}
	}

	/// <summary>
	/// The gauge cost comes from the limit-skill master for the level index. The soul cost is the
	/// corrected value, which is the same cost ExecSkill checks and PlaySkill charges.
	/// </summary>
	public void SetSkillText(MasterDataRTD.LimitSkillMaster lsMaster, LimitSkillManager.SkillIndex idx) {
		if (lsMaster == null) {
			return;
		}
		
		MasterDataRTD.ActiveSkillMaster skill = null;

		skill = ClientData.GetActiveSkillMaster(lsMaster, idx);

		if (skill != null) {
			int cost_soul = ActiveSkillManager.GetCorrectedSkillSoul(skill);
			
			m_CostGauge.text = lsMaster.GetGaugeCost((int)idx).ToString();
			m_CostSoul.text = cost_soul.ToString();
			m_SkillDesc.text = skill.text;
			
			m_SkillName.text = skill.name;
		}
	}


	/// <summary>
	/// Calls made while the dialog is in any state but OPEN_WAIT are ignored, so a second Open
	/// cannot restart an open dialog.
	/// </summary>
	public void Open(int unitNo) {
		if (m_Status != DIALOG_STATUS.OPEN_WAIT) {
			return;
		}
		
		m_Status = DIALOG_STATUS.OPEN_ANIMATION;

		m_WarnDialog = null;
		m_ExecUnitNo = unitNo;
		
		Singleton<SoundManager>.Instance.PlaySE(SoundManager.SEID.SEIDPanelSelect);
	
		var charaData = GetCharacterData();
		
		if (m_CutInIcon != null) {
			string spriteName = null;
			UIAtlas atlas = null;
			// The icon is cleared first, then set to whatever atlas and sprite the lookup returns,
			// then resized to the sprite's native pixel size.
			m_CutInIcon.atlas = null;
			m_CutInIcon.spriteName = string.Empty;
			
			Singleton<ResidentManager>.Instance.GetCutinFaceSpriteInfo(charaData.m_UnitMaster.flag_no, out spriteName, out atlas);
			
			m_CutInIcon.atlas = atlas;
			m_CutInIcon.spriteName = spriteName;
			m_CutInIcon.MakePixelPerfect();
		}
		
		Setup(charaData);
		
		this.animation.Play("skill_open");
	}

	private void Update() {
		switch (m_Status) {
		case DIALOG_STATUS.OPEN_WAIT:
			break;
		
		case DIALOG_STATUS.OPEN_ANIMATION:
			if (!this.gameObject.animation.isPlaying) {
				m_Status = DIALOG_STATUS.OPEN;
			}
			break;
			
		case DIALOG_STATUS.OPEN:
			break;
		
		case DIALOG_STATUS.WARN_DIALOG:
			// The warning ends when its dialog object is gone or a button other than DONTCARE has
			// been recorded. The buttons are then re-enabled and the dialog returns to OPEN.
			if (m_WarnDialog == null || m_WarnDialog.button != Dialog.Button.DONTCARE) {
				m_WarnDialog = null;
				SetButtonEnable(true);
				m_Status = DIALOG_STATUS.OPEN;
			}
			break;
		
		// EXEC lasts exactly one frame: the skill fires once here and the dialog moves straight to
		// closing.
		case DIALOG_STATUS.EXEC:
			PlaySkill();
			this.animation.Play("skill");
			m_Status = DIALOG_STATUS.CLOSE_ANIMATION;
			break;
		
		case DIALOG_STATUS.CLOSE_ANIMATION:
			if (!this.gameObject.animation.isPlaying) {
				m_Status = DIALOG_STATUS.CLOSE;
			}
			break;
		
		case DIALOG_STATUS.CLOSE:
			this.gameObject.SetActive(false);
			m_Status = DIALOG_STATUS.OPEN_WAIT;
			break;
		}
	}
	
	/// <summary>
	/// Falls back to a cost of 1 when the character or the selected skill can't be found.
	/// </summary>
	private int CalcCorrectedSkillCost() {
		int cost = 1;
		
		var charaData = GetCharacterData();
		if (charaData == null) {
			return cost;
		}
		
		MasterDataRTD.ActiveSkillMaster skill = null;
		skill = ClientData.GetActiveSkillMaster(charaData.m_LimitSkillMaster, m_SelectedLevel);
		if (skill == null) {
			return cost;
		}
		
		cost = ActiveSkillManager.GetCorrectedSkillSoul(skill);
		
		return cost;
	}
	
	public void PlaySkill() {
		Singleton<LevelPanelManager>.Instance.RestoreMoveBossFinishMove = false;
		
		// A roll of 0–99 against the support value decides whether the skill is free. With a
		// support value of 20, rolls 0–19 (20%) skip the soul charge and show the skill-zero panel
		// instead.
		if (UnityEngine.Random.Range(0 , 100) >= PassiveSkillManager.GetSkillZeroSupportNum()) {
			int soul = CalcCorrectedSkillCost();
			
			Party.FluctuationSoul(soul);
			UICounterFactory.SoulSubCreate(soul, false);
			
			Singleton<ActiveSkillManager>.Instance.m_ExecSkillSoul = soul;
		}
		else {
			Singleton<BattleManager>.Instance.SkillPanel.Open(SkillPanel.UI_TEXT.SKILL_ZERO);
			Singleton<ActiveSkillManager>.Instance.m_ExecSkillSoul = 0;
		}
		
		var charaData = GetCharacterData();
		// Limit points are subtracted before the skill runs, and the use count is incremented
		// after it, which is the count CheckUseSkill compares with limit_num.
		charaData.SubLimitPoint(m_SelectedLevel);
		
		Singleton<LimitSkillManager>.Instance.ExecSkill(m_ExecUnitNo, charaData, m_SelectedLevel);
		Singleton<BattleManager>.Instance.ChangeSeqToUseActiveSkill(false);
		
		charaData.IncrementLimitSkillCount(m_SelectedLevel);
		
		if (AppSingleton<GameStatusManager.StatusManager>.Instance.CurrentGameState == GameStatusManager.GameState.GameStateField) {
			Singleton<LevelPanelManager>.Instance.skillLock = true;
		}
		
		Singleton<SoundManager>.Instance.PlaySE(SoundManager.SEID.SEIDButtonOK);
	}
	
	private void SetButtonEnable(bool isEnable) {
		foreach (var collider in m_Colliders) {
			collider.enabled = isEnable;
		}
	}
	
	/// <summary>
	/// Does nothing outside the OPEN state or when party life is 0. Otherwise it either queues
	/// execution for Update or shows a single warning and blocks the buttons until that warning is
	/// answered.
	/// </summary>
	public void ExecSkill() {
		if (m_Status != DIALOG_STATUS.OPEN) {
			return;
		}
		
		if (Party.Life == 0) {
			return;
		}
		
		bool canUseSkill = false;
			
		var charaData = GetCharacterData();
		
		int cost = CalcCorrectedSkillCost();
		int soul = Party.Soul;
		
		bool isEnoungPoint = charaData.IsEnoughLimitPoint(m_SelectedLevel);
		bool isEnoungSoul = ActiveSkillManager.IsEnoughSoul(soul, cost);
		bool isUnsealSkill = !charaData.CheckState(CharacterData.StateBit.SealSkill);
		bool canUse = CheckUseSkill();
			
		if (isEnoungPoint && isEnoungSoul && canUse && isUnsealSkill) {
			canUseSkill = true;
		}
			
		if (canUseSkill) {
			m_Status = DIALOG_STATUS.EXEC;
		}
		else {
			// Warning priority: both points and soul missing, then points, then soul, then sealed,
			// then any other reason reported by CheckUseSkill.
			if (!isEnoungPoint && !isEnoungSoul) {
				m_WarnDialog = Dialog.Open1B("LS_DLG_NOT_ENOUGH_ALL", "BTN_OK", true);
			}
			else if (!isEnoungPoint) {
				m_WarnDialog = Dialog.Open1B("LS_DLG_NOT_ENOUGH_POINT", "BTN_OK", true);
			}
			else if (!isEnoungSoul) {
				m_WarnDialog = Dialog.Open1B("LS_DLG_NOT_ENOUGH_SOUL", "BTN_OK", true);
			}
			else if (!isUnsealSkill) {
				m_WarnDialog = Dialog.Open1B("LS_DLC_SEAL_SKILL", "BTN_OK", true);
			}
			else {
				m_WarnDialog = Dialog.Open1B("LS_DLG_NOT_USE_SKILL", "BTN_OK", true);
			}
			
			SetButtonEnable(false);
			Singleton<SoundManager>.Instance.PlaySE(SoundManager.SEID.SEIDButtonOK);
			m_Status = DIALOG_STATUS.WARN_DIALOG;
		}
	}
	
	private MasterDataRTD.ActiveSkillMaster GetSelectedSkill() {
		var charaData = GetCharacterData();
		
		if (charaData != null && charaData.HasLimitSkill()) {
			return ClientData.GetActiveSkillMaster(charaData.m_LimitSkillMaster, m_SelectedLevel);
		}
		return null;
	}
	
	private bool CheckUseSkill() {
		var skill = GetSelectedSkill();
		if (skill == null) {
			return false;
		}
		
		var charaData = GetCharacterData();
		if (charaData.IsJumpping()) {
			return false;
		}
		
		// A limit_num of 0 means there is no use cap. Example: with limit_num 2 and a use count of
		// 2, the skill is refused.
		if (0 < skill.limit_num && skill.limit_num <= charaData.GetLimitSkillCount(m_SelectedLevel)) {
			return false;
		}
		
		return Singleton<ActiveSkillManager>.Instance.CheckSkill(m_ExecUnitNo, skill, true, false);
	}
	
	
	/// <summary>
	/// Closes without using a skill and hands selection back to the select panel. Like ExecSkill,
	/// it works only while OPEN.
	/// </summary>
	public void ExitDialog() {
		if (m_Status != DIALOG_STATUS.OPEN) {
			return;
		}
		
		this.animation.Play("skill");
		
		Singleton<SelectPanelManager>.Instance.EnableSelect();
		
		Singleton<SoundManager>.Instance.PlaySE(SoundManager.SEID.SEIDButtonOK);
		
		m_Status = DIALOG_STATUS.CLOSE_ANIMATION;
	}
	
	/// <summary>
	/// Uses the unit number saved by Open, so it is valid only after Open has run.
	/// </summary>
	private CharacterData GetCharacterData() {
		var data = Party.PartyUnit[m_ExecUnitNo];
		
		return data.CharaData;
	}
	
	private void ChangePage1() {
		ChangePage(LimitSkillManager.SkillIndex.Skill0);
	}

	private void ChangePage2() {
		ChangePage(LimitSkillManager.SkillIndex.Skill1);
	}
	
	private void ChangePage3() {
		ChangePage(LimitSkillManager.SkillIndex.Skill2);
	}
	
	/// <summary>
	/// Picking the level already selected does nothing, with no refresh and no sound.
	/// </summary>
	private void ChangePage(LimitSkillManager.SkillIndex skillIdx) {
		if (m_SelectedLevel != skillIdx) {
			m_SelectedLevel = skillIdx;
			
			var charaData = GetCharacterData();
			if (charaData != null) {
				Setup(charaData);
			}
			
			Singleton<SoundManager>.Instance.PlaySE(SoundManager.SEID.SEIDPanelSelect);
		}
	}
}
