using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using MENU_MODE = UIMainMenu.MENU_MODE;

namespace Game.Tests
{
	// The Etc menu's change-name, Google+ and unit library screens as a player past the tutorial reaches them (the Etc tab,
	// then the menu's buttons). Its pages and the transfer: MainMenuTests, TransferTests.
	public class EtcTests
	{
		static string Label(string name)
		{
			return GameObject.Find(name).GetComponent<UILabel>().text;
		}

		[Fact]
		public void APlayerChangesItsNameAfterAnEmptyAndAnNgName()
		{
			using (GameHarness h = new GameHarness())
			{
				h.NewPlayer();
				ShopSteps.Play(h, "click:m_TabColliders5,click:Button_05_change_name");
				Assert.Equal(GameText.Get("MT_ETC_CHANGE_NAME"), Label("m_TitleLabel"));

				// An empty name is refused before it is sent, a name the server refuses after; the name stays.
				ShopSteps.Play(h, "click:MMEtcChangeName/m_Btn");
				Assert.Equal(GameText.Get("INST_NAME_ERROR"), GameHarness.Shown(DlgType.Button1).Messages[0].text);
				ShopSteps.Play(h, "click:DialogButton1/ButtonOK,text:<Player>,click:MMEtcChangeName/m_Btn");
				Assert.Equal(GameText.Get("ER_NG_NAME"), GameHarness.Shown(DlgType.Button1).Messages[0].text);
				Assert.Equal(new List<string> { "change_user_name 2002" }, h.TakeServerLog());
				Assert.Equal("Player1", Label("Label_username"));

				ShopSteps.Play(h, "click:DialogButton1/ButtonOK,text:Renamed,click:MMEtcChangeName/m_Btn");

				Assert.Equal(new List<string> { "change_user_name 1000" }, h.TakeServerLog());
				Assert.Equal(MENU_MODE.ETC_MENU, MainMenu.Instance.m_MenuMode);
				Assert.Equal("Renamed", Label("Label_username"));
				Assert.Equal("Renamed", (string)ShopSteps.ServerUser(h)["user_name"]);
			}
		}

		/// <summary>The lines of the game's log that begin with the text, each without it.</summary>
		static List<string> Lines(string log, string begin)
		{
			return log.Split('\n').Where(l => l.StartsWith(begin)).Select(l => l.Substring(begin.Length).TrimEnd('\r')).ToList();
		}

		// With PLAY_GAMES_SIGNED_IN=1 each start finds the device's player signed in to Play Games: a quest's result unlocks
		// the achievements of the quests cleared and the rank reached, and the Etc menu offers the Google+ screen, whose
		// sign-out hides its button. A start without the setting offers none.
		[Fact]
		public void APlayGamesPlayerUnlocksAchievementsAndSignsOutOnTheGooglePlusScreen()
		{
			Environment.SetEnvironmentVariable("PLAY_GAMES_SIGNED_IN", "1");
			try
			{
				using (GameHarness h = new GameHarness())
				{
					// The results of the lessons 80001, 80002 (rank 10) and 80005.
					string log = GameHarness.Logged(() => h.NewPlayer());
					Assert.Equal(new[] { "clear_quest_01", "clear_quest_01", "clear_quest_02", "player_rank_01", "clear_quest_01", "clear_quest_02", "clear_quest_03",
						"player_rank_01" }, Lines(log, "PlayGameServices.unlockAchievement: achievement_"));

					Environment.SetEnvironmentVariable("PLAY_GAMES_SIGNED_IN", null);
					h.StartAgain();
					ShopSteps.Play(h, "click:m_TabColliders5");
					Assert.Null(GameObject.Find("Button_06_google_plus"));

					Environment.SetEnvironmentVariable("PLAY_GAMES_SIGNED_IN", "1");
					h.StartAgain();
					ShopSteps.Play(h, "click:m_TabColliders5,click:Button_06_google_plus");
					Assert.Equal(GameText.Get("MT_ETC_GOOGLE_PLUS"), Label("m_TitleLabel"));
					log = GameHarness.Logged(() => ShopSteps.Play(h, "click:Button_achievement,click:Button_leaderboard,click:Button_signout,click:m_BackButton"));

					Assert.Equal(new[] { "showAchievements", "showLeaderboards" }, Lines(log, "PlayGameServices."));
					Assert.Equal(MENU_MODE.ETC_MENU, MainMenu.Instance.m_MenuMode);
					Assert.Null(GameObject.Find("Button_06_google_plus"));
					Assert.Empty(h.TakeServerLog());
				}
			}
			finally
			{
				Environment.SetEnvironmentVariable("PLAY_GAMES_SIGNED_IN", null);
			}
		}

		// The unit library's rows in the book's order: the starter's (000) opens its detail, whose background goes back to
		// the library; a unit not collected (002) takes no press. Its page button turns to the second page: the book's last
		// three of the unit table's 23 units.
		[Fact]
		public void ACollectedUnitsRowOfTheLibraryOpensItsDetailAndAnUncollectedOneNothing()
		{
			using (GameHarness h = new GameHarness())
			{
				h.NewPlayer();
				ShopSteps.Play(h, "click:m_TabColliders5,click:Button_02_library,click:000");
				Assert.Equal(MENU_MODE.UNIT_DETAIL, MainMenu.Instance.m_MenuMode);
				Assert.Equal("Knight", h.Read("MMUnitDetail/m_LabelUnitName"));

				ShopSteps.Play(h, "click:MMUnitDetail/m_Bg");
				Assert.Equal(MENU_MODE.ETC_UNIT_LIBRARY, MainMenu.Instance.m_MenuMode);
				ShopSteps.Play(h, "click:002");

				Assert.Equal(MENU_MODE.ETC_UNIT_LIBRARY, MainMenu.Instance.m_MenuMode);
				Assert.True(ShopSteps.Screen<MMEtcUnitLibrary>().menuActive);

				ShopSteps.Play(h, "click:MMEtcUnitLibrary/Button_PageNext");
				h.RunUntil(() => Label("MMEtcUnitLibrary/m_NowPage") == "2", "the library's second page");
				Assert.NotNull(GameObject.Find("MMEtcUnitLibrary/002"));
				Assert.Null(GameObject.Find("MMEtcUnitLibrary/003"));
			}
		}
	}
}
