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
	// main menu's result screen sends it, the battle menu's retire ends the quest. The scene runs (blank art); nothing in the
	// game leads from a won battle to the result screen, so the clear is made as GameManager makes it (QuestClearSetup).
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
		static void ClearQuest(GameHarness h)
		{
			// The battle's clear phase (BattleManager) ends in this state; the game takes the quest's gains from there.
			StatusManager.Instance.CurrentGameState = GameState.GameStateGameClear;
			h.RunUntil(() => ClientData.m_BattleWin, "the clear taken");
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

				ClearQuest(h);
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
				ClearQuest(h);
				ClientData.QuestResultData result = ClientData.m_QuestResult[0];
				List<int> books = ClientData.m_LastGetEnemyInfo.Where(e => e.drop_unit_id != 0).Select(e => e.drop_unit_id).ToList();
				int money = ClientData.m_LastGetEnemyInfo.Sum(e => ClientData.GetEnemyData(e.enemy_id).Gold);
				Assert.Equal((uint)money, result.m_GetMoney);
				Assert.Equal((uint)ClientData.m_LastGetEnemyInfo.Sum(e => e.unit_exp), result.m_GetUnitExp);
				h.TakeServerLog();

				// Back in the main menu after the won battle, the result screen sends the clear.
				h.RunUntil(() => h.TakeServerLog().Contains("clear_quest3 1000"), "the result screen's clear");
				h.RunUntil(ComManager.IsEnd, "the clear's answer");
				Assert.Equal(UIMainMenu.MENU_MODE.QUEST_RESULT, MainMenu.Instance.m_MenuMode);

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

		// The first run's tutorial battle as the player plays it: the starter unit and name, then on the battle scene a tap
		// on the panel the tutorial points at (the top row's right end) and the tutorial's OK, again and again up to the
		// boss, whose fall clears the quest; then the tips dialog, and the main menu's result. The panels' roads are random
		// (the test fixes the seed; the list has moves to spare).
		[Fact]
		public void TheFirstRunPlaysTheTutorialBattleToTheClearAndItsResult()
		{
			using (GameHarness h = new GameHarness())
			{
				UnityEngine.Random.seed = 1;
				string moves = "";
				for (int i = 0; i < 35; i++) moves += ",tap:560;216,wait:90,click:Dialog_tutorial(Clone)/ButtonOK";
				h.Play("wait:60,tap,click:m_FirstMsgDialog/ButtonOK,click:m_SelectChara1,click:m_SelectDialog/ButtonOK,click:m_PartyDialog/ButtonOK,"
					+ "click:m_NameInputMsg/ButtonOK,text:Player1,click:m_NameInputDialog/ButtonOK,click:DialogButton2/ButtonOK,scene:Main,wait:150"
					+ moves + ",click:DialogButton1/ButtonOK", 9000);

				Assert.Equal(80000, ClientData.m_SelectedQuest.id);
				Assert.Equal(GameState.GameStateGameClear, StatusManager.Instance.CurrentGameState);
				Assert.Equal(TutorialManager.TutorialEvent.NEW_TUTO_1_STEP_11, TutorialManager.Instance.getPhase);
				Assert.Null(EnemyManager.Instance.GetCurrentEnemy());
				h.RunUntil(() => GameHarness.Shown(DlgType.Button1) == null, "the tips dialog closed");

				// The won quest goes on to the main menu, whose result screen sends the clear.
				h.RunUntil(() => h.TakeServerLog().Contains("clear_quest3 1000"), "the result's clear_quest3", 3000);
				Assert.Equal("MainMenu", UnityEngine.Application.loadedLevelName);
				Assert.False(ClientData.m_Battling);
			}
		}

		// The battle keeps a restore save (SaveFunck at the game's start: the quest, the party's place and life, the level's
		// cells). A restart resumes it: the title sets the quest up again, asks the server for its battle info and loads
		// the battle, where the party stands where it stood with the life it had.
		[Fact]
		public void ABattleLeftInTheMiddleIsResumedAfterARestart()
		{
			using (GameHarness h = new GameHarness())
			{
				EnterBattle(h);
				Assert.Equal(PROC_CODE.OK, QuestScreens.StartQuest(h));
				int x = Singleton<LevelCellManager>.Instance.CurrentX, y = Singleton<LevelCellManager>.Instance.CurrentY;
				int life = Party.Life;

				h.Restart();
				h.TakeServerLog();
				h.Play("wait:60,tap");
				h.RunUntil(() => UnityEngine.Application.loadedLevelName == "Main" && StatusManager.Instance.CurrentGameState == GameState.GameStateField,
					"the resumed battle");

				Assert.Equal(new List<string> { "auth_user 1000", "get_quest_info 1000" }, h.TakeServerLog());
				Assert.Equal(10001, ClientData.m_SelectedQuest.id);
				Assert.Equal(new[] { x, y, life }, new[] { Singleton<LevelCellManager>.Instance.CurrentX, Singleton<LevelCellManager>.Instance.CurrentY, Party.Life });
			}
		}

		// A game over, told to the server (which keeps the quest open), opens the continue panel. Continuing pays the server its
		// quartz, fills the party's life and goes on with the battle; at the next game over, giving up tells the server again,
		// which ends the quest, and goes to the main menu.
		[Fact]
		public void AGameOverIsContinuedForQuartzOrGivenUp()
		{
			using (GameHarness h = new GameHarness())
			{
				EnterBattle(h);
				Assert.Equal(PROC_CODE.OK, QuestScreens.StartQuest(h));
				int quartz = ClientData.m_ComPlayerData.paid_point + ClientData.m_ComPlayerData.free_paid_point;

				// The party falls: BattleManager tells the server of the game over, which keeps the quest open for a continue.
				Party.Life = 0;
				Assert.Equal(PROC_CODE.OK, h.Run(ComManager.Instance.NotifyGameoverRetire(Gameover_Retire_Factor.GAMEOVER)));
				h.TakeServerLog();
				StatusManager.Instance.CurrentGameState = GameState.GameStateGameOver;
				Assert.True(GameStatus.Instance.ContinueFlg);
				GameStatus.Instance.OnButton_Continue();
				h.RunUntil(() => Party.Life > 0, "the continue");

				Assert.Equal(new List<string> { "continue_quest 1000" }, h.TakeServerLog());
				Assert.Equal(Party.MaxLife, Party.Life);
				Assert.Equal(quartz - 1, ClientData.m_ComPlayerData.paid_point + ClientData.m_ComPlayerData.free_paid_point);
				Assert.NotEqual(GameState.GameStateGameOver, StatusManager.Instance.CurrentGameState);

				Assert.Equal(PROC_CODE.OK, h.Run(ComManager.Instance.NotifyGameoverRetire(Gameover_Retire_Factor.GAMEOVER)));
				h.TakeServerLog();
				StatusManager.Instance.CurrentGameState = GameState.GameStateGameOver;
				GameStatus.Instance.OnButton_GiveUp();
				h.RunUntil(() => UnityEngine.Application.loadedLevelName == "MainMenu", "the main menu after giving up");

				Assert.Equal("notify_gameover_retire 1000", h.TakeServerLog()[0]);
				Assert.False(ClientData.m_BattleWin);
				Assert.Empty((JsonArray)h.Api("get_quest_info", new JsonObject(), h.ServerSession())["result"]);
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

				// On the player's turn the device's back key asks whether to retire; yes.
				EngineHost.SetKey(KeyCode.Escape, true);
				h.RunFrames(1);
				EngineHost.SetKey(KeyCode.Escape, false);
				h.RunUntil(() => GameHarness.Shown(DlgType.Button2) != null, "the retire question");
				Assert.Equal(GameText.Get("RETIRE"), GameHarness.Shown(DlgType.Button2).Messages[0].text);
				h.Play("click:DialogButton2/ButtonOK");
				h.RunUntil(() => UnityEngine.Application.loadedLevelName == "MainMenu", "the main menu after the retire");

				Assert.Equal("notify_gameover_retire 1000", h.TakeServerLog()[0]);
				Assert.False(ClientData.m_BattleWin);
				// The run is over: the server has no quest in progress.
				Assert.Empty((JsonArray)h.Api("get_quest_info", new JsonObject(), h.ServerSession())["result"]);
			}
		}
	}
}
