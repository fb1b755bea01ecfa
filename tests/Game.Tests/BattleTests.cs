using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;
using CommunicationRTD;
using GameStatusManager;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	// Jobs of the battle, played by input on the Main scene: the road and the fights by taps and drags, an active skill, the
	// clear and the main menu's result pages; a game over continued and given up; the battle menu's retire; a battle left
	// by quitting the program and resumed by the next start.
	public class BattleTests
	{
		static JsonObject ServerUser(GameHarness h)
		{
			return (JsonObject)h.Api("auth_user", new JsonObject { ["uuid"] = SaveDataManager.m_UUID })["result"];
		}

		// The Green Meadow played to its clear: taps along the road, drags along the panels in the fights, and in a fight the
		// leader's skill from its icon and the skill dialog's OK. The won quest goes to the main menu, whose result screen
		// sends the clear (clear_quest3) and shows its pages, the first clear's reward and the helper's dialog, then the map.
		[Fact]
		public void ABattleIsPlayedWithAnActiveSkillToItsClearAndItsResultPages()
		{
			using (GameHarness h = new GameHarness())
			{
				QuestScreens.EnterBattle(h);
				int money = ClientData.m_ComPlayerData.game_money, quartz = ClientData.m_ComPlayerData.free_paid_point;
				h.TakeServerLog();

				// Single panels (a chain of one costs no soul) up to a fight with the soul the leader's skill (Slash, a blow
				// to the enemy) costs; then the leader's icon and the skill dialog's OK.
				int cost = ActiveSkillManager.GetCorrectedSkillSoul(Party.PartyUnit[0].CharaData.m_AsMaster);
				QuestScreens.Fight(h, () => !SelectPanelManager.Instance.IsFieldMode() && SelectPanelManager.Instance.CanSelect() && Party.Soul >= cost
					&& EnemyManager.Instance.GetCurrentEnemy() != null, "tap:80;72");
				Enemy enemy = EnemyManager.Instance.GetCurrentEnemy();
				int soul = Party.Soul, life = enemy.Life;
				h.Play("click:UIIconManager/m_CharaIcon_40,click:ActiveSkillManager/Dialog/ButtonOK");
				h.RunUntil(() => enemy.Life < life, "the skill's blow");
				Assert.Equal(soul - cost, Party.Soul);

				QuestScreens.Fight(h, () => QuestScreens.InState(GameState.GameStateGameClear));
				h.Play("click:DialogButton1/ButtonOK,scene:MainMenu");
				h.RunUntil(() => h.TakeServerLog().Contains("clear_quest3 1000"), "the result's clear_quest3");
				h.RunUntil(ComManager.IsEnd, "the clear's answer");
				Assert.Equal(UIMainMenu.MENU_MODE.QUEST_RESULT, MainMenu.Instance.m_MenuMode);
				Assert.True(ClientData.GetQuestClearFlag(ClientData.GetQuestMaster(10001).flag_no));

				// The pages, then the first clear's reward, and the helper's dialog: a friend request to the helper, told.
				QuestScreens.ResultPages(h);
				h.Play("click:m_DialogReward/ButtonOK,click:m_HelpersDialog/ButtonOK,click:m_FriendsDialog/ButtonOK");
				QuestScreens.Wait<MMFieldMap>(h, UIMainMenu.MENU_MODE.FIELD_MAP);
				Assert.Contains("send_friend_request 1000", h.TakeServerLog());
				// The request is kept on the player's side with the helper's unit.
				Assert.Equal(MainMenu.m_HelperData.unit_id, ClientData.m_FriendsApply.Find(f => f.user_id == MainMenu.m_HelperData.user_id).unit_id);
				// The first clear's reward, a quartz, and the quest's gains, on both sides.
				JsonObject user = ServerUser(h);
				Assert.Equal(quartz + 1, (int)user["free_paid_point"]);
				Assert.Equal(quartz + 1, ClientData.m_ComPlayerData.free_paid_point);
				Assert.True((int)user["game_money"] > money);
				Assert.Equal((int)user["game_money"], ClientData.m_ComPlayerData.game_money);
				Assert.Equal((int)user["exp"], ClientData.m_ComPlayerData.exp);
			}
		}

		// A crystal in the party fights as a member: Green Meadow's boss leaves a Life Crystal, put in the party's second slot,
		// and the quest is played again to its clear with it.
		[Fact]
		public void APartyWithACrystalPlaysABattleToItsClear()
		{
			using (GameHarness h = new GameHarness())
			{
				QuestScreens.EnterBattle(h);
				QuestScreens.PlayToFieldMap(h);
				MasterDataRTD.UnitData crystal = ClientData.m_PlayerUnits.Find(u => u.unit_id == 30003);
				Assert.NotNull(crystal);
				UnitKit.UnitMenu(h);
				UnitKit.Open<MMUnitPartyList>(h, "click:Button_01,wait:60,click:unitIcon2,click:Button_sele_fav");
				h.Play("click:" + UnitKit.Row(crystal) + ",click:Button_sele_fav");
				UnitKit.Open<MMUnitPartyBase>(h, "wait:1");
				h.Play("click:m_TabColliders0");
				QuestScreens.OpenFrontier(h);
				h.Play(QuestScreens.Row(h, 10001) + "," + QuestScreens.HelperAndStart);
				QuestScreens.StartQuest(h);
				Assert.Same(crystal, Party.PartyUnit[1].CharaData.m_UnitData);

				QuestScreens.Fight(h, () => QuestScreens.InState(GameState.GameStateGameClear));
				Assert.Empty(EngineHost.Exceptions);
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

		// The battle keeps a restore save, written again when the program ends. Quit in the middle of the road, the next
		// start's title sets the quest, its party and helper up again from it, asks the server for its battle info and loads
		// the battle, where the party stands where it stood with the life and soul it had, and plays on to the clear. Its
		// result shows what the first play's does: no dialog of the accessories, open before the quest was ordered.
		[Fact]
		public void ABattleLeftByQuittingIsResumedByTheNextStartAndPlayedToItsEnd()
		{
			using (GameHarness h = new GameHarness())
			{
				QuestScreens.EnterBattle(h);
				h.Play("3*tap:560;216+wait:30");
				QuestScreens.Still(h);
				int x = Singleton<LevelCellManager>.Instance.CurrentX, y = Singleton<LevelCellManager>.Instance.CurrentY;
				int[] was = { x, y, Party.Life, Party.Soul };
				Assert.NotEqual(0, y);

				h.Restart();
				h.TakeServerLog();
				h.Play("wait:60,tap,scene:Main");
				QuestScreens.Still(h);
				Assert.Equal(new List<string> { "auth_user 1000", "get_quest_info 1000" }, h.TakeServerLog());
				Assert.Equal(10001, ClientData.m_SelectedQuest.id);
				Assert.Equal(was, new[] { Singleton<LevelCellManager>.Instance.CurrentX, Singleton<LevelCellManager>.Instance.CurrentY, Party.Life, Party.Soul });
				Assert.True(Party.PartyUnit[3].CharaData.m_UnitData.isHelper);

				QuestScreens.PlayToReward(h);
				h.Play("click:m_DialogReward/ButtonOK");
				h.RunUntil(() => GameObject.Find("m_HelpersDialog/ButtonCancel") != null || GameHarness.Shown(DlgType.Button1) != null, "the helper's dialog");
				Assert.Null(GameHarness.Shown(DlgType.Button1));
			}
		}

		// A battle left with no soul (the leader's skill spent the last of it in a fight) is resumed by the next start as it
		// was, the empty soul's check and all, and played on to the clear.
		[Fact]
		public void ABattleLeftWithNoSoulIsResumedAndPlayedToItsClear()
		{
			using (GameHarness h = new GameHarness())
			{
				QuestScreens.EnterBattle(h);
				int cost = ActiveSkillManager.GetCorrectedSkillSoul(Party.PartyUnit[0].CharaData.m_AsMaster);
				QuestScreens.Fight(h, () => !SelectPanelManager.Instance.IsFieldMode() && SelectPanelManager.Instance.CanSelect() && Party.Soul == cost
					&& EnemyManager.Instance.GetCurrentEnemy() != null, "tap:80;72");
				h.Play("click:UIIconManager/m_CharaIcon_40,click:ActiveSkillManager/Dialog/ButtonOK");
				h.RunUntil(() => Party.Soul == 0, "the skill's soul spent");

				h.Restart();
				h.Play("wait:60,tap,scene:Main");
				QuestScreens.Still(h);
				Assert.Equal(0, Party.Soul);
				QuestScreens.Fight(h, () => QuestScreens.InState(GameState.GameStateGameClear));
				Assert.Empty(EngineHost.Exceptions);
			}
		}

		// The caravan's quest (the field map's event, its boss the Bandit Lord) played with single panels: the party falls and
		// the game over, told to the server (which keeps the quest open), opens the continue panel. Continuing pays the
		// server a quartz, fills the party's life and goes on with the battle; at the next fall giving up tells the server
		// again, which ends the quest, and goes to the main menu.
		[Fact]
		public void AGameOverIsContinuedForQuartzOrGivenUp()
		{
			using (GameHarness h = new GameHarness())
			{
				h.NewPlayer();
				h.Play("click:FieldIcon_00_1,wait:60,click:event_icon_02(01),click:UIMapEventDialog/m_ButtonOK");
				h.Play(QuestScreens.Row(h, 10005) + "," + QuestScreens.HelperAndStart);
				Assert.Equal(PROC_CODE.OK, QuestScreens.StartQuest(h));
				int quartz = ClientData.m_ComPlayerData.paid_point + ClientData.m_ComPlayerData.free_paid_point;

				QuestScreens.Fight(h, () => QuestScreens.InState(GameState.GameStateGameOver), "tap:80;72");
				h.RunUntil(ComManager.IsEnd, "the game over told");
				Assert.Contains("notify_gameover_retire 1000", h.TakeServerLog());
				h.Play("click:PanelContinue/Button_continue");
				h.RunUntil(() => Party.Life > 0 && ComManager.IsEnd(), "the continue");

				Assert.Equal(new List<string> { "continue_quest 1000" }, h.TakeServerLog());
				Assert.Equal(Party.MaxLife, Party.Life);
				Assert.Equal(quartz - 1, ClientData.m_ComPlayerData.paid_point + ClientData.m_ComPlayerData.free_paid_point);

				QuestScreens.Fight(h, () => QuestScreens.InState(GameState.GameStateGameOver), "tap:80;72");
				h.RunUntil(ComManager.IsEnd, "the game over told");
				h.TakeServerLog();
				h.Play("click:PanelContinue/Button_giveup,scene:MainMenu");

				Assert.Equal("notify_gameover_retire 1000", h.TakeServerLog()[0]);
				Assert.False(ClientData.m_BattleWin);
				Assert.Empty((JsonArray)h.Api("get_quest_info", new JsonObject(), h.ServerSession())["result"]);
			}
		}

		// The battle menu's retire asks first: No goes back to the menu and the battle goes on; Yes tells the server the quest
		// is lost and goes to the main menu.
		[Fact]
		public void RetiringFromTheBattleMenuAsksAndEndsTheQuestOnTheServer()
		{
			using (GameHarness h = new GameHarness())
			{
				QuestScreens.EnterBattle(h);
				h.TakeServerLog();

				h.Play("click:m_MenuBtnTrans,click:QuestMenu/Button_retire");
				h.RunUntil(() => GameHarness.Shown(DlgType.Button2) != null, "the retire question");
				Assert.Equal(GameText.Get("RETIRE"), GameHarness.Shown(DlgType.Button2).Messages[0].text);
				h.Play("click:DialogButton2/ButtonCancel,click:QuestMenu/Button_retire,click:DialogButton2/ButtonOK,scene:MainMenu");

				Assert.Equal("notify_gameover_retire 1000", h.TakeServerLog()[0]);
				Assert.False(ClientData.m_BattleWin);
				// The run is over: the server has no quest in progress.
				Assert.Empty((JsonArray)h.Api("get_quest_info", new JsonObject(), h.ServerSession())["result"]);
			}
		}

		// On blank art the battle plays to its clear: the party takes a chest the road leads over, and guards the enemies'
		// blows (the helper Dara's Light Golem brings the party skill Iron Wall, a guard on every blow), each guard with its
		// effect, its sign and its text.
		[Fact]
		public void ABattleWithGuardsAndChestsPlaysToItsClear()
		{
			using (GameHarness h = new GameHarness())
			{
				h.NewPlayer();
				h.Play(QuestScreens.ToFrontier);
				h.Play(QuestScreens.Row(h, 10001) + ",click:003/A,click:m_BtnGoQuestTrans/Button,scene:Main");
				QuestScreens.StartQuest(h);
				QuestScreens.Fight(h, () => QuestScreens.InState(GameState.GameStateGameClear));

				Assert.Empty(EngineHost.Exceptions);
				Assert.True(BattleManager.Instance.m_BattleChallengeData.m_ChallengeData.TreasureCount > 0);
				// Every blow guarded: the party never lost life.
				Assert.False(BattleManager.Instance.m_BattleChallengeData.m_ChallengeData.Damage);
				Assert.Equal(Party.MaxLife, Party.Life);
			}
		}
	}
}
