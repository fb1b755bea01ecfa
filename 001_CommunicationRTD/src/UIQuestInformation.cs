/*
 * Fills a quest header from shared game state: the distance to the boss, the selected quest's
 * name, and three challenge slots. Each slot shows its challenge text, or the COMING_SOON text
 * when it has none, and a clear marker switched by that challenge's state.
 */
using UnityEngine;

/// <summary>
/// クエスト情報
/// </summary>
public class UIQuestInformation : MonoBehaviour {
	
	public UILabel	DistanceNum;
	public UILabel	QuestName;
	public UILabel[] ChallengeText;
	public UISprite[] ChallengeSprite;
	public GameObject[] ChallengeClear;
	
	public void UnLoad()
	{
		// UnLoad and Init both expect each array to hold at least three entries.
		for(int i=0;i < 3;i++)
		{
			ChallengeText[i] = null;
			ChallengeSprite[i] = null;
			ChallengeClear[i] = null;
		}
		
		QuestName = null;
		DistanceNum = null;
	}
	
	public void Init()
	{	
		DistanceNum.text = Singleton<LevelPanelManager>.Instance.GetDistanceToBoss().ToString();
		Vector3 pos = DistanceNum.transform.localPosition;
		pos.x = 180;
		// The distance label is always placed at the fixed local position x 180, y 114.6.
		pos.y = (116f - 1.4f);
		DistanceNum.transform.localPosition = pos;
		QuestName.text = ClientData.m_SelectedQuest.name;
		
		for(int i=0;i < 3;i++)
		{
			if(Singleton<BattleManager>.Instance.m_BattleChallengeData.m_ChallengeMaster[i] != null)
			{
				ChallengeText[i].text = Singleton<BattleManager>.Instance.m_BattleChallengeData.m_ChallengeMaster[i].text;
			}
			else
			{
				ChallengeText[i].text = GameText.Get("COMING_SOON");
			}
			if(Singleton<BattleManager>.Instance.m_BattleChallengeData.m_State[i])
			{
				ChallengeClear[i].active = true;
			}
			else
			{
				ChallengeClear[i].active = false;
			}
		}
	}
}
