/*
 * Counts the cleared challenges across the listed quests and drives the area's reward button and
 * the three reward dialogs. Callers reset with Init(), call Init(quest) once per quest to add its
 * cleared challenges, and then call SetUpAreaButton to show the total. m_AreaCategory must be set
 * before SetUpAreaButton runs. ChallengeDialog.Init reads m_ClearTotalNumber and
 * m_ChallengeRewardMaster straight from this component.
 */
using UnityEngine;

/// <summary>
/// クエスト一覧のチャレンジ(ミッション)報酬ボタンと報酬ダイアログ
/// </summary>
public class ChallengeMenu : MonoBehaviour
{
	/// <summary>
	/// 報酬ボタン ("BChallenge")
	/// </summary>
	public GameObject m_AreaButton;

	/// <summary>
	/// 達成したチャレンジの数
	/// </summary>
	public UILabel m_LabelClearNumber;

	/// <summary>
	/// 受け取れる報酬がある時の印
	/// </summary>
	public GameObject m_PresentMark;

	// 報酬ダイアログ: すべて受け取り済み、報酬の受け取り、次の報酬の案内
	public ChallengeDialog m_ChallengeComp;
	public ChallengeDialog m_ChallengePresent;
	public ChallengeDialog m_ChallengeNext;

	/// <summary>
	/// 表示中のダイアログ (上の3つのどれか)
	/// </summary>
	[HideInInspector]
	public ChallengeDialog m_ChallengeDialog;

	/// <summary>
	/// 表示中のエリア (報酬のカテゴリー)
	/// </summary>
	[HideInInspector]
	public int m_AreaCategory;

	/// <summary>
	/// 一覧のクエストで達成したチャレンジの合計
	/// </summary>
	[HideInInspector]
	public int m_ClearTotalNumber;

	/// <summary>
	/// ダイアログで扱う報酬
	/// </summary>
	[HideInInspector]
	public MasterDataRTD.QuestChallengeRewardMaster m_ChallengeRewardMaster;

	/// <summary>
	/// 数え直しの開始
	/// </summary>
	public void Init()
	{
		m_ClearTotalNumber = 0;
		m_ChallengeRewardMaster = null;
	}

	/// <summary>
	/// クエストで達成したチャレンジを合計に足す
	/// </summary>
	public void Init(MasterDataRTD.QuestMaster quest)
	{
		// A missing quest, or no logged-in player, adds nothing to the total.
		if (quest == null || ClientData.m_PlayerLogin == null)
		{
			return;
		}
		// Each quest has three challenge slots, and an id of 0 is an empty slot that is never
		// counted. For example, ids {5, 0, 7} with only 7 flagged cleared add 1.
		int[] challengeIds = { quest.challenge_id_0, quest.challenge_id_1, quest.challenge_id_2 };
		for (int i = 0; i < challengeIds.Length; i++)
		{
			if (challengeIds[i] != 0 && ClientData.m_PlayerLogin.GetQuesutChallengeFlag(quest.id, challengeIds[i]))
			{
				m_ClearTotalNumber++;
			}
		}
	}

	/// <summary>
	/// 報酬ボタンの表示を今の状態に合わせる. 報酬の無いエリアではボタンを出さない
	/// </summary>
	public void SetUpAreaButton()
	{
		bool hasReward = ClientData.GetCategoryReward(m_AreaCategory);
		if (m_AreaButton != null)
		{
			m_AreaButton.SetActive(hasReward);
		}
		if (m_LabelClearNumber != null)
		{
			m_LabelClearNumber.text = m_ClearTotalNumber.ToString();
		}
		if (m_PresentMark != null)
		{
			// The present mark needs three things: a reward in this category, a logged-in player,
			// and a next reward master found for the current total and category.
			bool canReceive = hasReward && ClientData.m_PlayerLogin != null &&
				ClientData.GetNextAreaRewardMaster(m_ClearTotalNumber, m_AreaCategory) != null;
			m_PresentMark.SetActive(canReceive);
		}
	}

	/// <summary>
	/// 報酬ダイアログをまとめて表示・非表示にする
	/// </summary>
	public void SetActiveAllDialog(bool active)
	{
		ChallengeDialog[] dialogs = { m_ChallengeComp, m_ChallengePresent, m_ChallengeNext };
		for (int i = 0; i < dialogs.Length; i++)
		{
			if (dialogs[i] != null)
			{
				dialogs[i].gameObject.SetActive(active);
			}
		}
	}
}
