using System.Collections.Generic;
using System.Text.Json.Nodes;
using CommunicationRTD;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	// The new-player tutorial after the first run: MMLogin's checks (TutorialClearCheck) play its talks and lead to its
	// lessons (quests 80001, 80002, 80005 of area 1) on the later starts; the data it rests on.
	public class TutorialTests
	{
		/// <summary>
		/// A later start after the first run: the login, then the talk of the next lesson, tapped through, and the quest list
		/// of the tutorial's area with that lesson. The player is a new user, not one of the earlier tutorial.
		/// </summary>
		[Fact]
		public void ALaterStartLeadsFromTheFirstRunToTheNextLesson()
		{
			using (GameHarness h = new GameHarness())
			{
				h.Play(GameHarness.FirstRun, 9000);
				h.RunUntil(() => h.TakeServerLog().Contains("clear_quest3 1000"), "the first run's clear_quest3");
				h.Restart();
				h.Play("wait:60,tap,scene:MainMenu,click:m_UILoginBonusDialog/ButtonOK,click:DialogButton1/ButtonOK");
				h.RunUntil(() => !Singleton<UITalkManager>.Instance.IsEnd(), "the talk of the next lesson");
				Assert.False(ClientData.IsOldUser());
				Assert.Equal(GlobalDefines.E_TUTO_NEW_500.QUEST_02_ORDER, MainMenu.curTutoFlow_New);

				h.Play("2*wait:30+tap");
				MMQuest list = QuestScreens.Wait<MMQuest>(h, UIMainMenu.MENU_MODE.SELECT_QUEST);
				Assert.Equal(1u, ClientData.m_QuestAreaID);
				Assert.Equal(new List<int> { 80001 }, list.m_List.ConvertAll(p => p.GetQuestMaster().id));
				Assert.Contains("save_talk_dialog_flags 1000", h.TakeServerLog());
			}
		}

		/// <summary>
		/// The README's tutorial by input after the first run, from a later start: the lessons 80001, 80002 and 80005 from the
		/// quest list with a helper, the unit evolve lesson, the no-loop talk and the rare gacha, to the tutorial's last page
		/// (notify_tutorial_progress 13 served); the server holds each step. After it the tabs work, and the unit menu shows
		/// the accessories' button that the last lesson's clear opened.
		/// </summary>
		[Fact]
		public void ANewUserPlaysTheTutorialByInputToItsEnd()
		{
			using (GameHarness h = new GameHarness())
			{
				h.Play(GameHarness.FirstRun, 9000);
				h.RunUntil(() => h.TakeServerLog().Contains("clear_quest3 1000"), "the first run's clear_quest3");
				h.Restart();
				h.Play(GameHarness.Tutorial, 20000);
				h.RunUntil(() => MainMenu.curTutoFlow_New == GlobalDefines.E_TUTO_NEW_500.COMPLEAT && ComManager.IsEnd(), "the tutorial's end");
				List<string> log = h.TakeServerLog();
				Assert.Equal(3, log.FindAll(l => l == "clear_quest3 1000").Count);
				Assert.Contains("evolve_unit 1000", log);
				Assert.Contains("buy_gacha 1000", log);
				Assert.Contains("notify_tutorial_progress 1000", log);
				Assert.True(ClientData.IsTutorialCompleat());
				Assert.False(ClientData.IsOldUser());
				foreach (int quest in new[] { 80000, 80001, 80002, 80005 }) Assert.True(ClientData.GetClearQuest(quest), "quest " + quest);

				// The server's view, from a new start: the tutorial done, the starter evolved, the accessories open.
				h.StartAgain();
				Assert.True(ClientData.IsTutorialCompleat());
				Assert.True(ClientData.openAccessory);
				Assert.Contains(ClientData.m_PlayerUnits, u => u.unit_id == 17265);
				h.Play("click:m_TabColliders1");
				MMUnitMenu menu = QuestScreens.Wait<MMUnitMenu>(h, UIMainMenu.MENU_MODE.UNIT_MENU);
				h.RunFrames(30);
				Assert.True(GameObject.Find("Button_05") != null && GameObject.Find("Button_05").activeInHierarchy, "the accessories' button");
				h.Play("click:m_TabColliders3");
				QuestScreens.Wait<MMGachaMenu>(h, UIMainMenu.MENU_MODE.GACHA_MENU);
				h.Play("click:m_TabColliders0");
				h.RunUntil(() => MainMenu.Instance.m_MenuMode == UIMainMenu.MENU_MODE.WORLD_MAP || MainMenu.Instance.m_MenuMode == UIMainMenu.MENU_MODE.FIELD_MAP, "the area tab's map");
			}
		}

		/// <summary>
		/// Every talk the tutorial plays has its row in the downloaded talk table and its lines on the server (a talk the
		/// server cannot give is skipped unread, and the tutorial would wait on it again); an unknown talk is refused.
		/// </summary>
		[Fact]
		public void TheTutorialsTalksAreThereAndAnUnknownTalkIsRefused()
		{
			using (GameHarness h = new GameHarness())
			{
				UnitKit.UserWithMaster(h);
				string session = h.ServerSession();
				List<int> talks = new List<int> { 20000, 20001, 20002, 20003, 20004, 20005 };
				talks.AddRange(GlobalDefines.NEW_USER_ATS_NO_LOOP);
				foreach (int id in talks)
				{
					Assert.NotNull(ClientData.GetTalkDialogHeaderMaster((uint)id));
					JsonObject reply = h.Api("get_talk_dialog", new JsonObject { ["talk_id"] = id }, session);
					Assert.Equal(0x1000, (int)reply["code"]);
					Assert.NotEmpty((JsonArray)reply["result"]["talk_list"]);
				}
				Assert.Equal(0x0105, (int)h.Api("get_talk_dialog", new JsonObject { ["talk_id"] = 29999 }, session)["code"]);
			}
		}

		/// <summary>
		/// The level data shipped with the game for the tutorial quests (which the client reads instead of asking) is the
		/// server's, and the quests the achievements count exist.
		/// </summary>
		[Fact]
		public void TheShippedLevelsAreTheServersAndTheAchievementsQuestsExist()
		{
			using (GameHarness h = new GameHarness())
			{
				UnitKit.UserWithMaster(h);
				string session = h.ServerSession();
				foreach (int id in new[] { 80000, 80001, 80002, 80005 })
				{
					JsonObject served = h.Api("get_level_master", new JsonObject { ["get_level_list"] = new JsonObject { ["level_data_id"] = id } }, session);
					MasterDataRTD.LevelDataMaster shipped = ClientData.sm_MsgPack.Unpack<MasterDataRTD.LevelDataMaster>(AssetLoader.LoadBinary("LevelData/" + id + "_Msg"));
					Assert.Equal((string)served["result"]["hash"], shipped.hash);
				}
				for (int i = 0; i < GlobalDefines.ACHIEVEMENT_TYPE_LIST.Length; i++)
				{
					if (GlobalDefines.ACHIEVEMENT_TYPE_LIST[i] == GlobalDefines.E_ACHIEVEMENT_TYPE.CLEAR_QUEST) Assert.NotNull(ClientData.GetQuestMaster(GlobalDefines.ACHIEVEMENT_NUM_LIST[i]));
				}
			}
		}
	}
}
