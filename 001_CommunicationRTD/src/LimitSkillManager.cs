/*
 * Loads limit-point tuning values from global-parameter records into static fields when Start
 * runs, then disables itself. Static getters expose these values, and GetLimitPoint turns them or
 * a skill master's values into a point cost. CreateSkillDialog1 to 6 open the skill dialog for
 * party slots 0 to 5 once a chain of battle, tutorial, panel-selection and dialog checks pass.
 * CheckUseAnySkill tests a unit's three skill levels against points, usage limits and the
 * active-skill manager.
 */
using UnityEngine;

public class LimitSkillManager : Singleton<LimitSkillManager>
{
	/// <summary>
	/// MAX (3) is the loop bound in CheckUseAnySkill and the fallback index GetLimitPoint uses for
	/// a null master.
	/// </summary>
	public enum SkillIndex
	{
		Skill0 = 0,
		Skill1 = 1,
		Skill2 = 2,

		MAX,	// スキル数
	};

	public UILimitSkillDialog m_LimitSkillDialog;

	// NOTE: value is percentage
	private static int m_LimitPointByDamage;
	/// <summary>
	/// These statics are shared by all instances and only get their values in Start. Before that
	/// they keep the defaults 0.
	/// </summary>
	private static int m_LimitPointByAttack;
	private static int m_LimitPointByKill = 0;
	private static int m_LimitPointMax;
	private static int m_LimitPointInitial = 0;

	protected override void OnDestroy()
	{
		base.OnDestroy();

		m_LimitSkillDialog = null;
	}

	protected override void Awake()
	{
		base.Awake();
	}

	private void Start()
	{
		int initValue = 0;
		MasterDataRTD.GlobalParamsMaster globalParam;

		//------ LP表示%設定 ---------
		// ダメージ与えた
		initValue = 0;
		// A missing record or a value of 0 or less gives a fallback: 1 for damage and attack, 0
		// for kill, 300 for the maximum and 0 for the initial value.
		globalParam = ClientData.GetGlobalParamsMasterRecord(3010);
		if (globalParam != null) initValue = globalParam.val;
		m_LimitPointByDamage = initValue;
		if (initValue <= 0) m_LimitPointByDamage = 1;
		// 攻撃を喰らった
		initValue = 0;
		globalParam = ClientData.GetGlobalParamsMasterRecord(3011);
		if (globalParam != null) initValue = globalParam.val;
		m_LimitPointByAttack = initValue;
		if (initValue <= 0) m_LimitPointByAttack = 1;
		// 敵を倒した
		initValue = 0;
		globalParam = ClientData.GetGlobalParamsMasterRecord(3012);
		if (globalParam != null) initValue = globalParam.val;
		m_LimitPointByKill = initValue;
		if (initValue <= 0) m_LimitPointByKill = 0;
		//------ LP最大値(レベル) ---------
		initValue = 0;
		globalParam = ClientData.GetGlobalParamsMasterRecord(3000);
		if (globalParam != null) initValue = globalParam.val;
		m_LimitPointMax = initValue;
		// With the fallback of 300, GetLimitPoint1Lv returns 100.
		if (initValue <= 0) m_LimitPointMax = 300;
		//------ LP初期化値(ゲージ) ---------
		initValue = 0;
		globalParam = ClientData.GetGlobalParamsMasterRecord(3001);
		if (globalParam != null) initValue = globalParam.val;
		m_LimitPointInitial = initValue;
		if (initValue <= 0) m_LimitPointInitial = 0;

		//------- 最後に切る -----------------
		enabled = false;
	}

	/// <summary> 信長の書スキルダイアログが閉じているか </summary>
	public bool IsCloseSkillDialog()
	{
		// A missing dialog counts as closed.
		if (m_LimitSkillDialog == null || m_LimitSkillDialog.IsClose())
			return true;
		return false;
	}

	/// <summary> 信長の書スキルを使用できるかの判定式 </summary>
	public bool CanOpenSkillDialog()
	{
		// Every condition must pass. The first failure returns false.
		if (!ActiveSkillManager.CheckUseSkillInQuest())
			return false;
		if (TutorialManager.m_TutoDialog != null && !TutorialManager.m_TutoDialog.IsClosed())
			return false;

		if (SelectPanelManager.Instance.selectedPanelNum != 0)
			return false;
		if (SelectPanelManager.Instance.GetDragging())
			return false;
		if (!SelectPanelManager.Instance.CanSelect())
			return false;

		if (!IsCloseSkillDialog())
			return false;

		if (BattleManager.Instance.TimeStopFlg)
			return false;

		return true;
	}

	//======================================

	public static int GetLimitPointByDamage()
	{
		return m_LimitPointByDamage;
	}

	public static int GetLimitPointByAttack()
	{
		return m_LimitPointByAttack;
	}

	public static int GetLimitPointByKill()
	{
		return m_LimitPointByKill;
	}

	public static int GetLimitPointMax()
	{
		return m_LimitPointMax;
	}

	public static int GetLimitPoint1Lv()
	{
		// Integer division: 300 gives 100, and 301 also gives 100.
		return (m_LimitPointMax / 3);
	}

	public static int GetLimitPointInitial()
	{
		return m_LimitPointInitial;
	}

	//======================================

	/// <summary> スキル発動に必要なLimitPointを返す </summary>
	public static float GetLimitPoint(MasterDataRTD.LimitSkillMaster lsMaster, SkillIndex skillIdx)
	{
		float retPoint = 0.0f;
		// A null master is redirected to MAX, so the default branch runs and no field of the null
		// master is read.
		if (lsMaster == null)
		{
			skillIdx = SkillIndex.MAX;
		}

		switch (skillIdx)
		{
			// NOTE: value is by "limit_pt" * 100
			case SkillIndex.Skill0:
				retPoint = lsMaster.limit_pt_00 * 100;
				break;
			case SkillIndex.Skill1:
				retPoint = lsMaster.limit_pt_01 * 100;
				break;
			case SkillIndex.Skill2:
				retPoint = lsMaster.limit_pt_02 * 100;
				break;

			default:
				// NOTE: value is "m_LimitPointMax" * %
				retPoint = m_LimitPointMax * ((int)skillIdx + 1) / 3.0f;
				break;
		}
		return retPoint;
	}

	//======================================

	/// <summary> 指定したレベルの信長の書スキルを発動 </summary>
	public void ExecSkill(int execUnitNo, CharacterData charaData, SkillIndex skillIndex)
	{
		var lsMaster = charaData.m_LimitSkillMaster;
		// If no active skill is found for this level, nothing runs.
		var asMaster = ClientData.GetActiveSkillMaster(lsMaster, skillIndex);
		if (asMaster != null)
		{
			ActiveSkillManager.Instance.ExecSkill(execUnitNo, charaData, asMaster);
		}
	}

	//======================================

	private bool CheckUseSkill(int execUnitNo, SkillIndex selectedLevel)
	{
		// Fails for a missing party, an out-of-range index or an empty slot.
		if (Party.PartyUnit == null || execUnitNo >= Party.PartyUnit.Length)
			return false;
		if (Party.PartyUnit[execUnitNo] == null)
			return false;

		var charaData = Party.PartyUnit[ execUnitNo ].CharaData;

		// データが存在する------------------
		if (charaData != null)
		{
			// 跳ねられない
			if (charaData.IsJumpping())
				return false;
			// 足りない
			if (!charaData.IsEnoughLimitPoint(selectedLevel))
				return false;
		}
		else
			return false;

		// The points check runs first, and a null charaData has already returned false here.
		var asMaster = charaData.GetLSActiveSkill(selectedLevel);
		// A level with no active skill cannot be used.
		if (asMaster == null)
			return false;
		// 制限された
		if (asMaster.limit_num > 0 && charaData.GetLimitSkillCount(selectedLevel) >= asMaster.limit_num)
			return false;

		// After the local checks pass, the active-skill manager has the final say.
		return ActiveSkillManager.Instance.CheckSkill(execUnitNo, asMaster, true, false);
	}

	/// <summary> 指定したユニットが実行できるスキルがあるか </summary>
	public bool CheckUseAnySkill(int execUnitNo)
	{
		bool ret = false;
		// Tries Skill0 to Skill2 and stops at the first usable one.
		for (SkillIndex skillIndex = SkillIndex.Skill0; (int)skillIndex < (int)SkillIndex.MAX; skillIndex++)
		{
			ret |= CheckUseSkill(execUnitNo, skillIndex);
			if (ret)
				break;
		}
		return ret;
	}

	//======================================

	public void CreateSkillDialog1()
	{
		// The numbered handlers map to party indices 0 to 5.
		OpenSkillDialog(0);
	}
	public void CreateSkillDialog2()
	{
		OpenSkillDialog(1);
	}
	public void CreateSkillDialog3()
	{
		OpenSkillDialog(2);
	}
	public void CreateSkillDialog4()
	{
		OpenSkillDialog(3);
	}
	public void CreateSkillDialog5()
	{
		OpenSkillDialog(4);
	}
	public void CreateSkillDialog6()
	{
		OpenSkillDialog(5);
	}

	//======================================

	private void OpenSkillDialog(int id)
	{
		// Checks run in order: the party and slot exist, no active-skill dialog is open, the
		// general gate passes, and the unit has a limit skill.
		if(Party.PartyUnit == null)
			return;
		if(id >= Party.PartyUnit.Length)
			return;
		if (!ActiveSkillManager.Instance.IsCloseSkillDialog())
			return;
		if (!CanOpenSkillDialog())
			return;

		if (Party.PartyUnit[id] == null)
			return;
		if (!Party.PartyUnit[id].CharaData.HasLimitSkill())
			return;

		// m_LimitSkillDialog表示
		m_LimitSkillDialog.gameObject.SetActive(true);
		// Opens the dialog for the party index and then disables panel selection.
		m_LimitSkillDialog.Open(id);

		SelectPanelManager.Instance.DisableSelect();
	}
}
