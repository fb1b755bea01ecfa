using UnityEngine;

/// <summary>
/// The battle scene's quest notices: quest title at the start, quest clear with its effect, game
/// over, the combo rating, boss and dragon entrances, the boss rush notice, and the emergency quest
/// cut-in with the label that stays up while an emergency runs. Each notice is its own object; this
/// plays and stops them.
/// </summary>
public class QuestUIManager : Singleton<QuestUIManager>
{
	[SerializeField]
	private QuestUISimple m_QuestStart;

	[SerializeField]
	private UIGameClear m_GameClear;

	[SerializeField]
	private ParticleSystem[] m_ClearEffect;

	[SerializeField]
	private UIGameOver m_GameOver;

	[SerializeField]
	private UIComboEval m_ComboEval;

	[SerializeField]
	private BossAppear m_BossAppear;

	[SerializeField]
	private BossAppear m_DragonAppear;

	[SerializeField]
	private BossAppear m_BossRushAppear;

	[SerializeField]
	private QuestUISimple m_Emergency;

	[SerializeField]
	private QuestUISimple m_EmgLabel;

	/// <summary>True from PlayEmgLabel to CloseEmgLabel: an emergency is running.</summary>
	private bool m_EmgLabelOpen;

	private void Start()
	{
		GlobalDefines.E_QUEST_SYSTEM_TYPE systemType = GlobalDefines.E_QUEST_SYSTEM_TYPE.RTD;
		if (Singleton<GameManager>.Instance != null)
		{
			systemType = Singleton<GameManager>.Instance.questSytemType;
		}
		// Setup lays out the letters for the quest system and hides the notice.
		if (m_GameClear != null)
		{
			m_GameClear.Setup(systemType);
		}
		if (m_GameOver != null)
		{
			m_GameOver.Setup(systemType);
		}
		EndNotice(m_QuestStart);
		EndNotice(m_ComboEval);
		EndNotice(m_Emergency);
		EndNotice(m_EmgLabel);
		m_EmgLabelOpen = false;
	}

	public void PlayQuestStart()
	{
		PlayNotice(m_QuestStart);
	}

	public void PlayClearQuest()
	{
		PlayNotice(m_GameClear);
	}

	public void PlayClearEffect()
	{
		if (m_ClearEffect == null)
		{
			return;
		}
		for (int i = 0; i < m_ClearEffect.Length; i++)
		{
			if (m_ClearEffect[i] != null)
			{
				m_ClearEffect[i].gameObject.SetActive(true);
				m_ClearEffect[i].Play();
			}
		}
	}

	public void PlayGameOver()
	{
		PlayNotice(m_GameOver);
	}

	/// <summary>
	/// Takes the game over notice down when the party continues.
	/// </summary>
	public void StopGameOver()
	{
		EndNotice(m_GameOver);
	}

	/// <summary>
	/// The combo rating, which the battle fills and plays after an attack; null when the scene has
	/// none.
	/// </summary>
	public UIComboEval GetComboEval()
	{
		return m_ComboEval;
	}

	/// <summary>
	/// The boss entrance, or the dragon's for a dragon boss.
	/// </summary>
	public void PlayBossAppear(bool isDragon)
	{
		BossAppear appear = (isDragon && m_DragonAppear != null) ? m_DragonAppear : m_BossAppear;
		if (appear != null)
		{
			appear.PlayAnimation();
		}
	}

	public void PlayBossRushAppear()
	{
		if (m_BossRushAppear != null)
		{
			m_BossRushAppear.PlayAnimation();
		}
	}

	public bool IsPlayingBossRushAppear()
	{
		return m_BossRushAppear != null && m_BossRushAppear.IsPlaying();
	}

	/// <summary>
	/// The emergency quest cut-in.
	/// </summary>
	public void PlayEmargency()
	{
		PlayNotice(m_Emergency);
	}

	/// <summary>
	/// Puts up the emergency label; it stays until CloseEmgLabel.
	/// </summary>
	public void PlayEmgLabel()
	{
		m_EmgLabelOpen = true;
		PlayNotice(m_EmgLabel);
	}

	/// <summary>
	/// Takes the emergency label down when the emergency has ended.
	/// </summary>
	public void CloseEmgLabel()
	{
		m_EmgLabelOpen = false;
		EndNotice(m_EmgLabel);
	}

	/// <summary>
	/// Hides the label for a while (during a battle) or shows it again; it shows again only while an
	/// emergency runs.
	/// </summary>
	public void SetViewEmgLabel(bool view)
	{
		if (m_EmgLabel == null)
		{
			return;
		}
		m_EmgLabel.gameObject.SetActive(view && m_EmgLabelOpen);
	}

	private static void PlayNotice(QuestUISimple notice)
	{
		if (notice != null)
		{
			notice.Play();
		}
	}

	private static void EndNotice(QuestUISimple notice)
	{
		if (notice != null)
		{
			notice.End();
		}
	}
}
