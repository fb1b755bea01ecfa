/*
 * Tracks up to three challenge conditions for the selected quest during a battle and decides which
 * of them are met. Init loads the challenge masters and records in m_State which ones were already
 * achieved. UpdateChallengeProgress re-checks the others every two seconds to show or hide their
 * battle UI markers. ResultChallenge gathers the newly met ones into ClientData.m_ChallengeID. All
 * three rely on CheckChallengeClear, which reads the party and the counters in m_ChallengeData.
 */
using Challenge;
using MasterDataRTD;
using UnityEngine;

public sealed class BattleChallengeData
{
	private const float UpdateTime = 2f;

	/// <summary>
	/// Countdown in seconds. Init sets it to zero, so the first UpdateChallengeProgress call after
	/// Init evaluates at once, and each evaluation resets it to two.
	/// </summary>
	private float m_TimeCount;

	[HideInInspector]
	public QuestChallengeMaster[] m_ChallengeMaster = new QuestChallengeMaster[3];

	[HideInInspector]
	public ChallengeData m_ChallengeData = new ChallengeData();

	/// <summary>
	/// True for a challenge already achieved before this battle. Such slots are skipped both by the
	/// UI updates and by the result list.
	/// </summary>
	public bool[] m_State = new bool[3];

	public void UnLoad()
	{
		for (int i = 0; i < m_ChallengeMaster.Length; i++)
		{
			m_ChallengeMaster[i] = null;
		}
		m_ChallengeData = null;
	}

	public void Init()
	{
		if (!ClientData.IsTutorialQuest())
		{
			m_TimeCount = 0f;
			m_ChallengeMaster[0] = ClientData.GetChallengeMaster(ClientData.m_SelectedQuest.challenge_id_0);
			m_ChallengeMaster[1] = ClientData.GetChallengeMaster(ClientData.m_SelectedQuest.challenge_id_1);
			m_ChallengeMaster[2] = ClientData.GetChallengeMaster(ClientData.m_SelectedQuest.challenge_id_2);
			for (int i = 0; i < m_ChallengeMaster.Length; i++)
			{
				if (m_ChallengeMaster[i] != null)
				{
					// When a game is being restored, or when moving to the next hierarchy with no
					// login data, the flag comes from ClientData instead of m_PlayerLogin.
					if ((SaveDataManager.CheckGameRestoreActive() && SaveDataManager.m_GameRestore != null) || (ClientData.m_QuestNextHierarchy && ClientData.m_PlayerLogin == null))
					{
						m_State[i] = ClientData.GetQuesutChallengeFlag(m_ChallengeMaster[i].id);
					}
					else
					{
						m_State[i] = ClientData.m_PlayerLogin.GetQuesutChallengeFlag(ClientData.m_SelectedQuest.id, m_ChallengeMaster[i].id);
					}
				}
			}
		}
	}

	public void ResultChallenge()
	{
		ClientData.m_ChallengeID = null;
		ClientData.m_ChallengeID = new System.Collections.Generic.List<int>(m_ChallengeMaster.Length);
		for (int i = 0; i < m_ChallengeMaster.Length; i++)
		{
			// For example, if slot 1 was already achieved (m_State[1] true), its id is never
			// added, even when its condition now holds.
			if (m_ChallengeMaster[i] != null && !m_State[i] && CheckChallengeClear(m_ChallengeMaster[i]))
			{
				ClientData.m_ChallengeID.Add(m_ChallengeMaster[i].id);
			}
		}
	}

	public void UpdateChallengeProgress()
	{
		m_TimeCount -= Time.deltaTime;
		if (!(m_TimeCount <= 0f))
		{
			return;
		}
		for (int i = 0; i < m_ChallengeMaster.Length; i++)
		{
			if (m_ChallengeMaster[i] != null && !m_State[i])
			{
				if (CheckChallengeClear(m_ChallengeMaster[i]))
				{
					Singleton<BattleMenuManager>.Instance.m_ChallengeUI[i].SetActive(true);
				}
				else
				{
					Singleton<BattleMenuManager>.Instance.m_ChallengeUI[i].SetActive(false);
				}
			}
		}
		m_TimeCount = 2f;
	}

	public bool CheckChallengeClear(QuestChallengeMaster challengeMaster)
	{
		switch ((ECHALLENGE_TYPE)challengeMaster.type)
		{
		case ECHALLENGE_TYPE.UNIT_ID:
		{
			// Each nonzero param_0 to param_3 is a unit id that must appear somewhere in the
			// party, and zero marks an unused slot. For example, params 12, 0, 0, 0 clear only if
			// some party unit has id 12.
			bool challengefailed = false;
			System.Action<int> checkUnit = delegate(int param)
			{
				if (param == 0)
				{
					return;
				}
				bool flag = false;
				for (int j = 0; j < Party.PartyUnit.Length; j++)
				{
					if (Party.PartyUnit[j].CharaData.m_UnitMaster.id == param)
					{
						flag = true;
					}
				}
				if (!flag)
				{
					challengefailed = true;
				}
			};
			checkUnit(challengeMaster.param_0);
			checkUnit(challengeMaster.param_1);
			checkUnit(challengeMaster.param_2);
			checkUnit(challengeMaster.param_3);
			return challengefailed ? false : true;
		}
		case ECHALLENGE_TYPE.UNIT_RARITY:
			for (int j = 0; j < Party.PartyUnit.Length; j++)
			{
				if (Party.PartyUnit[j].CharaData.m_UnitMaster.category != challengeMaster.param_0)
				{
					return false;
				}
			}
			return true;
		case ECHALLENGE_TYPE.UNIT_CLASS:
			for (int j = 0; j < Party.PartyUnit.Length; j++)
			{
				if (Party.PartyUnit[j].CharaData.m_UnitMaster.style != challengeMaster.param_0)
				{
					return false;
				}
			}
			return true;
		case ECHALLENGE_TYPE.UNIT_ELEMENT:
			for (int j = 0; j < Party.PartyUnit.Length; j++)
			{
				// The main attribute is converted to the server numbering so it can be compared
				// with param_0.
				int attribute = ConvertClientToServer.ConvertAttribute(Party.PartyUnit[j].CharaData.GetMainAttribute(false));
				if (attribute != challengeMaster.param_0)
				{
					return false;
				}
			}
			return true;
		case ECHALLENGE_TYPE.WANTED:
			// Only the KnockDownCount entry whose index equals grade is checked, so a grade
			// outside 0 to 2 never clears. For example, with grade 1 and param_1 5, the challenge
			// clears once KnockDownCount[1] reaches 5.
			for (int j = 0; j < 3; j++)
			{
				if (challengeMaster.grade == j && m_ChallengeData.KnockDownCount[j] >= challengeMaster.param_1)
				{
					return true;
				}
			}
			return false;
		case ECHALLENGE_TYPE.DEFEAT:
			if (m_ChallengeData.KnockDownTotalCount >= challengeMaster.param_0)
			{
				return true;
			}
			return false;
		case ECHALLENGE_TYPE.NO_CONTINUE:
			return !m_ChallengeData.Continue;
		case ECHALLENGE_TYPE.NO_DAMAGE:
			return !m_ChallengeData.Damage;
		case ECHALLENGE_TYPE.NO_SKILL:
			return !m_ChallengeData.Skill;
		case ECHALLENGE_TYPE.NO_ATTACK:
			return !m_ChallengeData.Attack;
		case ECHALLENGE_TYPE.SOUL:
			if (Party.Soul >= challengeMaster.param_0)
			{
				return true;
			}
			return false;
		case ECHALLENGE_TYPE.LIMIT_A_SKILL:
		{
			// Uses of all active skills are summed, and the challenge holds while the total is at
			// most param_0. A param_0 of 0 therefore allows no uses.
			int totalUses = 0;
			for (int k = 0; k < m_ChallengeData.ActiveSkillUseCount.Length; k++)
			{
				totalUses += m_ChallengeData.ActiveSkillUseCount[k];
			}
			if (totalUses <= challengeMaster.param_0)
			{
				return true;
			}
			return false;
		}
		// Unrecognized challenge types never count as cleared.
		default:
			return false;
		}
	}
}
