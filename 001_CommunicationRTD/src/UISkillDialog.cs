/*
 * Drives the active-skill dialog for one party member through DIALOG_STATUS, which Update
 * advances. Init loads the skill texts, cut-in icon and corrected cost, then plays the open clip.
 * ExecSkill and ExitDialog are accepted only in OPEN. ExecSkill either moves to EXEC or raises a
 * warning dialog and disables the buttons until that dialog is dismissed. EXEC runs PlaySkill
 * once; then the close clip plays, the object deactivates and the status returns to OPEN_WAIT.
 * Quest 80002 adds tutorial arrow handling and blocks ExitDialog.
 */
using System;
using UnityEngine;

public class UISkillDialog : MonoBehaviour
{
	public UILabel ActiveMessageLabel;
	public UILabel ActiveSkillName;
	public UILabel ActiveSkillCost;

	public UISprite CutInIcon;

	public int PartyNumber;

	public CharacterData cData;

	[HideInInspector]
	public DIALOG_STATUS m_Status = DIALOG_STATUS.OPEN_WAIT;

	private Dialog m_WarnDialog;
	private Collider[] m_Colliders;

	public enum DIALOG_STATUS
	{
		OPEN_WAIT,
		OPEN_ANIMATION,
		OPEN,
		WARN_DIALOG,
		EXEC,
		CLOSE_ANIMATION,
		CLOSE
	}

	void Awake()
	{
		// Inactive children are included, so every button collider can be toggled later.
		m_Colliders = gameObject.GetComponentsInChildren<Collider>(true);
	}

	void OnDestroy()
	{
		Util.Release( m_Colliders );
		m_Colliders = null;
	}
	
	public bool IsClose()
	{
		// OPEN_WAIT is both the initial and the final state, so a dialog that was never opened
		// also counts as closed.
		return m_Status == DIALOG_STATUS.OPEN_WAIT;
	}
	
	void Update()
	{
		switch (m_Status)
		{
		case DIALOG_STATUS.OPEN_WAIT:
			break;

		case DIALOG_STATUS.OPEN_ANIMATION:
			// Input is accepted only after the open clip finishes.
			if(false == gameObject.animation.isPlaying)
			{
				if((null != TutorialManager.Instance) &&
				   (ClientData.m_SelectedQuest.id == 80002))
				{
					TutorialManager.Instance.ArrowSkill_Deactive();
					TutorialManager.Instance.ArrowSkillDialog_Active();
				}

				m_Status = DIALOG_STATUS.OPEN;
			}

			break;

		case DIALOG_STATUS.OPEN:
			break;

		case DIALOG_STATUS.WARN_DIALOG:
			// Returns to OPEN once the warning dialog is gone or a button has been pressed.
			// Buttons are turned back on at that point.
			if(null == m_WarnDialog || m_WarnDialog.button != Dialog.Button.One)
			{
				m_WarnDialog = null;
				SetButtonEnable(true);
				m_Status = DIALOG_STATUS.OPEN;
			}
			break;

		case DIALOG_STATUS.EXEC:
			// EXEC lasts exactly one frame: the skill runs and the close clip starts straight
			// away.
			PlaySkill();
            gameObject.animation.Play("skill");
			m_Status = DIALOG_STATUS.CLOSE_ANIMATION;

			if((null != TutorialManager.Instance) &&
			   (ClientData.m_SelectedQuest.id == 80002))
			{
				TutorialManager.Instance.ArrowSkillDialog_Deactive();
			}
			break;

		case DIALOG_STATUS.CLOSE_ANIMATION:
			if (false == gameObject.animation.isPlaying)
			{
				m_Status = DIALOG_STATUS.CLOSE;
			}
			break;

		case DIALOG_STATUS.CLOSE:
			// Deactivating stops further Update calls, and the reset to OPEN_WAIT makes IsClose
			// true until the next Init.
			gameObject.SetActive(false);
			m_Status = DIALOG_STATUS.OPEN_WAIT;			
			break;
		}
	}

	public void Init(int pNumber)
	{
		m_Status = DIALOG_STATUS.OPEN_ANIMATION;

		Singleton<SoundManager>.Instance.PlaySE( SoundManager.SEID.SEIDPanelSelect );

		PartyNumber = pNumber;
		// pNumber must be a valid index into Party.PartyUnit.
		cData = Party.PartyUnit[pNumber].CharaData;
		ActiveMessageLabel.text = cData.m_AsMaster.text;
		ActiveSkillName.text = cData.m_AsMaster.name;
		ActiveSkillCost.text = cData.m_AsMaster.soul.ToString();

		string spriteName = null ;
		UIAtlas atlas = null ;
		CutInIcon.atlas = null ;
		CutInIcon.spriteName = String.Empty ;// 一旦リセット

		// カットインアイコンスプライト名を取得
		Singleton<ResidentManager>.Instance.GetCutinFaceSpriteInfo(
			cData.m_UnitMaster.flag_no, 
			out spriteName, 
			out atlas
		);
		// カットインアイコンを設定
		CutInIcon.atlas = atlas ;
		CutInIcon.spriteName = spriteName ;

		CutInIcon.MakePixelPerfect();
		
		// Replaces the raw soul value written above with the corrected cost, which is also the
		// amount PlaySkill charges.
		int sp = ActiveSkillManager.GetCorrectedSkillSoul(cData.m_AsMaster);

		ActiveSkillCost.text = sp.ToString();

		gameObject.animation.Play("skill_open");

		// チュートリアル用
		if ((null != TutorialManager.Instance) &&
			(TutorialManager.TutorialEvent.NEW_TUTO_3_STEP_07 == TutorialManager.Instance.getPhase))
		{
		}

		SetButtonEnable(true);
	}

	public void PlaySkill()
	{
		LevelPanelManager.Instance.RestoreMoveBossFinishMove = false ;

		// Random.Range on ints returns 0 to 99, and the cost is charged unless the roll falls
		// below the support number. For example, a support value of 20 makes the skill free on
		// rolls 0 to 19.
		if(UnityEngine.Random.Range(0, 100) >= PassiveSkillManager.GetSkillZeroSupportNum())
		{
			int sp = ActiveSkillManager.GetCorrectedSkillSoul(cData.m_AsMaster);

			Party.FluctuationSoul(sp);
			
			UICounterFactory.SoulSubCreate(sp, false);
			// Records the soul spent, or 0 when the skill was free.
			Singleton<ActiveSkillManager>.Instance.m_ExecSkillSoul = sp;
		}
		else
		{
			BattleManager.Instance.SkillPanel.Open(SkillPanel.UI_TEXT.SKILL_ZERO);
			Singleton<ActiveSkillManager>.Instance.m_ExecSkillSoul = 0;
		}

		Singleton<ActiveSkillManager>.Instance.ExecSkill(PartyNumber, cData, cData.m_AsMaster);

		Singleton<BattleManager>.Instance.ChangeSeqToUseActiveSkill(false);

		// チャレンジ判定 (アクティブスキル)
		BattleManager.Instance.m_BattleChallengeData.m_ChallengeData.Skill = true;
		// PartyNumber indexes the per-member use counter.
		BattleManager.Instance.m_BattleChallengeData.m_ChallengeData.ActiveSkillUseCount[PartyNumber]++;

		if(GameStatusManager.GameState.GameStateField == AppSingleton<GameStatusManager.StatusManager>.Instance.CurrentGameState)
		{
			LevelPanelManager.Instance.skillLock = true;
		}

		Singleton<SoundManager>.Instance.PlaySE( SoundManager.SEID.SEIDButtonOK );
	}

	public void ExecSkill()
	{
		if (m_Status != DIALOG_STATUS.OPEN) return;

		// Nothing happens when party life is 0.
		if (Party.Life == 0) return;

		bool isEnoughSoul = ActiveSkillManager.IsEnoughSoul(cData.m_AsMaster);
		bool isEnoughUseCount = ActiveSkillManager.IsEnoughUseCount(PartyNumber, cData.m_AsMaster);
		bool can_active_skill = !cData.CheckState(CharacterData.StateBit.SealSkill);

		if (isEnoughSoul && isEnoughUseCount && can_active_skill)
		{
			m_Status = DIALOG_STATUS.EXEC;
		}
		else
		{
			string mesID = "LS_DLG_NOT_USE_SKILL";
			// The message comes from the first failing check, in this order: soul, then use count,
			// then seal.
			if (!isEnoughSoul)
			{
				mesID = "LS_DLG_NOT_ENOUGH_SOUL";
			}
			else if (!isEnoughUseCount)
			{
				mesID = "LS_DLC_USE_COUNT_OVER";
			}
			else if (!can_active_skill)
			{
				mesID = "LS_DLC_SEAL_SKILL";
			}

			m_WarnDialog = Dialog.Open1B( mesID, "BTN_OK" , true);
			m_Status = DIALOG_STATUS.WARN_DIALOG;

			Singleton<SoundManager>.Instance.PlaySE( SoundManager.SEID.SEIDButtonOK );
			SetButtonEnable(false);
		}
	}

	public void ExitDialog()
	{
		if (m_Status != DIALOG_STATUS.OPEN) return;

		if((null != TutorialManager.Instance) &&
		   (ClientData.m_SelectedQuest.id == 80002))
		{
			return;
		}

		gameObject.animation.Play("skill");
		Singleton<SelectPanelManager>.Instance.EnableSelect();
		Singleton<SoundManager>.Instance.PlaySE( SoundManager.SEID.SEIDButtonOK );
		m_Status = DIALOG_STATUS.CLOSE_ANIMATION;
	}

	private void SetButtonEnable(bool isEnable)
	{
		// m_Colliders is filled in Awake and set to null in OnDestroy.
		foreach(Collider col in m_Colliders)
		{
			col.enabled = isEnable;
		}
	}
}
