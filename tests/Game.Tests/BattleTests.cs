using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.Json.Nodes;
using CommunicationRTD;
using GameStatusManager;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	// Jobs of the battle: the battle scene orders the quest and starts the party, the clear keeps the quest's result, the
	// main menu's result screen sends it, the battle menu's retire ends the quest. The level's art (map table, models,
	// effects) is not here, so the battle's own turns cannot run: the managers' methods run in the order the game calls them.
	public class BattleTests
	{
		// The Green Meadow with the second helper, taken into the battle scene through the quest screens.
		static void EnterBattle(GameHarness h)
		{
			QuestScreens.ToWorldMap(h);
			QuestScreens.PickQuest(QuestScreens.OpenArea(h, 1, 2), 10001);
			QuestScreens.PickHelper(h, 1);
			QuestScreens.Start(h);
		}

		// Each enemy of the quest beaten: its gains as the battle records them on a kill (BattleManager.Proc_ResultOnKillEnemy:
		// the enemy's gold and the unit exp of its server info; DropManager.DrawDrop: the book the server let it drop).
		static void BeatEveryEnemy()
		{
			foreach (EnemyInfo info in ClientData.m_LastGetEnemyInfo)
			{
				PlayerData.AddMoney(ClientData.GetEnemyData(info.enemy_id).Gold);
				PlayerData.AddUnitExp(info.unit_exp);
				if (info.drop_unit_id != 0) DropManager.Instance.AcquireBook(info.drop_unit_id, info.drop_unit_level);
			}
		}

		// The quest cleared as GameManager clears it: the clear bonus, then the result kept for the result screen.
		static void ClearQuest()
		{
			GameStatus.Instance.QuestClearBonus();
			typeof(GameManager).GetMethod("QuestClearSetup", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(GameManager.Instance, null);
		}

		static JsonObject ServerUser(GameHarness h)
		{
			return (JsonObject)h.Api("auth_user", new JsonObject { ["uuid"] = SaveDataManager.m_UUID })["result"];
		}

		[Fact]
		public void TheBattleOrdersTheQuestForActionPointsStartsThePartyAndKeepsTheClear()
		{
			using (GameHarness h = new GameHarness())
			{
				EnterBattle(h);
				h.TakeServerLog();
				Assert.Equal(PROC_CODE.OK, QuestScreens.StartQuest(h));

				Assert.Equal(new List<string> { "order_quest 1000" }, h.TakeServerLog());
				Assert.Equal(17, ClientData.m_ComPlayerData.action_point);
				// The level's six enemy cells and its boss, as the server set them.
				Assert.Equal(7, ClientData.m_LastGetEnemyInfo.Length);
				Assert.Single(ClientData.m_LastGetEnemyInfo, e => e.IsBoss());
				// A member per party slot, the helper in the quest's last one; the party's life is its members'.
				Assert.Equal(4, Party.PartyUnit.Length);
				Assert.Equal(17270, Party.PartyUnit[0].CharaData.m_UnitData.unit_id);
				Assert.Null(Party.PartyUnit[1]);
				Assert.True(Party.PartyUnit[3].CharaData.m_UnitData.isHelper);
				Assert.Equal(ClientData.GetPartyHP(ref ClientData.m_UnitParty, 4), Party.MaxLife);
				Assert.Equal(Party.MaxLife, Party.Life);

				ClearQuest();
				ClientData.QuestResultData result = Assert.Single(ClientData.m_QuestResult);
				Assert.Equal(10001, result.m_QuestID);
				Assert.Equal((uint)Party.Soul, result.m_PartySoul);
				Assert.Equal(17, (int)ServerUser(h)["action_point"]);
			}
		}

		[Fact]
		public void TheResultScreenSendsTheClearAndItsGainsLandInTheServerAndClientData()
		{
			using (GameHarness h = new GameHarness())
			{
				EnterBattle(h);
				Assert.Equal(PROC_CODE.OK, QuestScreens.StartQuest(h));
				BeatEveryEnemy();
				ClearQuest();
				ClientData.QuestResultData result = ClientData.m_QuestResult[0];
				List<int> books = ClientData.m_LastGetEnemyInfo.Where(e => e.drop_unit_id != 0).Select(e => e.drop_unit_id).ToList();
				int money = ClientData.m_LastGetEnemyInfo.Sum(e => ClientData.GetEnemyData(e.enemy_id).Gold);
				Assert.Equal((uint)money, result.m_GetMoney);
				Assert.Equal((uint)ClientData.m_LastGetEnemyInfo.Sum(e => e.unit_exp), result.m_GetUnitExp);
				h.TakeServerLog();

				// Back in the main menu after the won battle (nothing left in the game marks a cleared quest won: the test
				// does), the result screen sends the clear.
				ClientData.m_BattleWin = true;
				SceneManager.ChangeScene(GlobalDefines.SCENE_INDEX.MAIN_MENU, false);
				h.RunUntil(() => MainMenu.Instance != null && MainMenu.Instance.m_MenuMode == UIMainMenu.MENU_MODE.QUEST_RESULT
					&& ClientData.m_QuestResultPlayer != null && ComManager.IsEnd(), "the result screen's clear");
				Assert.Contains("clear_quest3 1000", h.TakeServerLog());

				JsonObject user = ServerUser(h);
				Assert.Equal(3000 + money, (int)user["game_money"]);
				Assert.Equal((int)user["game_money"], ClientData.m_ComPlayerData.game_money);
				Assert.Equal((int)user["exp"], ClientData.m_ComPlayerData.exp);
				Assert.True(ClientData.m_ComPlayerData.exp > 0);
				Assert.True(ClientData.GetQuestClearFlag(11));
				// The books the enemies dropped, new units on both sides.
				JsonArray units = (JsonArray)h.Api("get_units", new JsonObject(), h.ServerSession())["result"]["units"];
				Assert.Equal(new[] { 17270 }.Concat(books).OrderBy(u => u), units.Select(u => (int)u["unit_id"]).OrderBy(u => u));
				Assert.Equal(units.Count, ClientData.m_PlayerUnits.Count);
				Assert.Equal((uint)money, ClientData.m_QuestResult[0].m_GetMoney);
			}
		}

		[Fact]
		public void RetiringFromTheBattleEndsTheQuestOnTheServer()
		{
			using (GameHarness h = new GameHarness())
			{
				EnterBattle(h);
				Assert.Equal(PROC_CODE.OK, QuestScreens.StartQuest(h));
				h.TakeServerLog();

				// The player's turn (the panels take the hand, as the quest's first move allows); the device's back key asks
				// whether to retire; yes.
				Singleton<SelectPanelManager>.Instance.EnableSelect();
				EngineHost.SetKey(KeyCode.Escape, true);
				h.RunFrames(1);
				EngineHost.SetKey(KeyCode.Escape, false);
				h.RunUntil(() => GameHarness.Shown(DlgType.Button2) != null, "the retire question");
				Assert.Equal(GameText.Get("RETIRE"), GameHarness.Shown(DlgType.Button2).Messages[0].text);
				h.Play("click:DialogButton2/ButtonOK");
				h.RunUntil(() => StatusManager.Instance.CurrentGameState == GameState.GameStateRetire && ComManager.IsEnd(), "the retire");

				Assert.Equal(new List<string> { "notify_gameover_retire 1000" }, h.TakeServerLog());
				Assert.False(ClientData.m_BattleWin);
				// The run is over: the server has no quest in progress.
				Assert.Empty((JsonArray)h.Api("get_quest_info", new JsonObject(), h.ServerSession())["result"]);
			}
		}
	}
}
