using System.Collections;
using GameStatusManager;
using UnityEngine;

/// <summary>
/// クエスト中の状態: コンティニュー画面とクエストクリア時の獲得結果
/// </summary>
public class GameStatus : Singleton<GameStatus>
{
	/// <summary>
	/// コンティニュー画面
	/// </summary>
	public GameObject PanelContinue;

	/// <summary>
	/// コンティニュー画面の有償石の数
	/// </summary>
	public UILabel RainbowNumber;

	/// <summary>
	/// コンティニュー画面を表示中
	/// </summary>
	public bool ContinueFlg;

	/// <summary>
	/// コンティニュー画面を開いたところ (開くアニメーション中はフェードインさせない)
	/// </summary>
	[HideInInspector]
	public bool m_ViewContinueDialog;

	/// <summary>
	/// このクエストでコンティニューした回数
	/// </summary>
	private int m_ContinueCount;

	private void Start()
	{
		AppSingleton<StatusManager>.Instance.AddChangeGameStateHandler(GameState.GameStateGameOver, ChangeGameStateGameOverHandler);
	}

	protected override void OnDestroy()
	{
		if (AppSingleton<StatusManager>.Instance != null)
		{
			AppSingleton<StatusManager>.Instance.RemoveChangeGameStateHandler(GameState.GameStateGameOver, ChangeGameStateGameOverHandler);
		}
		base.OnDestroy();
	}

	/// <summary>
	/// ゲームオーバーになったらコンティニュー画面を出す
	/// </summary>
	private void ChangeGameStateGameOverHandler(GameState oldState)
	{
		ContinueBack();
	}

	/// <summary>
	/// コンティニュー画面の「コンティニュー」: サーバーが有償石を受け取ったらパーティを復活させて戦闘を続ける
	/// </summary>
	public void OnButton_Continue()
	{
		if (ContinueFlg)
		{
			ContinueFlg = false;
			StartCoroutine(ContinueQuest());
		}
	}

	private IEnumerator ContinueQuest()
	{
		yield return StartCoroutine(Singleton<ComManager>.Instance.ContinueQuest(m_ContinueCount + 1));
		if (ComManager.m_LastError != CommunicationRTD.PROC_CODE.OK)
		{
			ContinueFlg = true;
			yield break;
		}
		m_ContinueCount++;
		CloseContinue();
		Singleton<BattleManager>.Instance.Continue();
	}

	/// <summary>
	/// コンティニュー画面の「あきらめる」: 負けとして通知し、撤退としてメインメニューへ戻る
	/// </summary>
	public void OnButton_GiveUp()
	{
		if (ContinueFlg)
		{
			ContinueFlg = false;
			CloseContinue();
			ClientData.m_BattleWin = false;
			AppSingleton<StatusManager>.Instance.CurrentGameState = GameState.GameStateContinueRetire;
			StartCoroutine(Singleton<ComManager>.Instance.NotifyGameoverRetire(Gameover_Retire_Factor.GAMEOVER));
		}
	}

	private void CloseContinue()
	{
		m_ViewContinueDialog = false;
		if (PanelContinue != null)
		{
			PanelContinue.SetActive(false);
		}
	}

	/// <summary>
	/// ショップからコンティニュー画面に戻る
	/// </summary>
	public void ContinueBack()
	{
		if (PanelContinue != null)
		{
			PanelContinue.SetActiveRecursively(true);
			if (PanelContinue.animation != null)
			{
				PanelContinue.animation.clip = PanelContinue.animation.GetClip("dialog_questInfo_open");
				PanelContinue.animation.Play();
			}
		}
		m_ViewContinueDialog = true;
		ContinueFlg = true;

		// 購入で変わった有償石の数を表示し直す
		if (RainbowNumber != null && ClientData.m_ComPlayerData != null)
		{
			RainbowNumber.text = ClientData.m_ComPlayerData.total_paid_point.ToString();
		}
	}

	/// <summary>
	/// クエスト(階層)クリア時に、このクエストで得たお金・経験値・残ったソウルを結果に移す.
	/// クエスト属性の 2 倍ボーナスはここで掛ける. ソウルは報酬計算 (reward_soul) に使う
	/// </summary>
	public void QuestClearBonus()
	{
		uint money = (uint)Mathf.Max(0, PlayerData.GetMoney());
		uint exp = (uint)Mathf.Max(0, PlayerData.GetUnitExp());
		uint soul = (uint)Mathf.Max(0, Party.Soul);

		if (ClientData.m_DoubleMoney)
		{
			money *= 2;
		}
		if (ClientData.m_DoubleExp)
		{
			exp *= 2;
		}
		if (ClientData.m_DoubleSoul)
		{
			soul *= 2;
		}

		ClientData.m_GotMoney = money;
		ClientData.m_GotExp = exp;
		ClientData.m_GotSoul = soul;
	}
}
