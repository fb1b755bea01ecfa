using System.Collections.Generic;
using UnityEngine;
using Xunit;
using MENU_MODE = UIMainMenu.MENU_MODE;

namespace Game.Tests
{
	// The Etc menu's own screens as a player past the tutorial reaches them (the Etc tab, then the menu's buttons).
	public class EtcTests
	{
		static string Title()
		{
			return GameObject.Find("m_TitleLabel").GetComponent<UILabel>().text;
		}

		[Fact]
		public void APlayerChangesItsNameAfterAnEmptyAndAnNgName()
		{
			using (GameHarness h = new GameHarness())
			{
				h.NewPlayer();
				ShopSteps.Play(h, "click:m_TabColliders5,click:Button_05_change_name");
				Assert.Equal("Change name", Title());

				// An empty name is refused before it is sent, a name the server refuses after; the name stays.
				ShopSteps.Play(h, "click:MMEtcChangeName/m_Btn");
				Assert.Equal(GameText.Get("INST_NAME_ERROR"), GameHarness.Shown(DlgType.Button1).Messages[0].text);
				ShopSteps.Play(h, "click:DialogButton1/ButtonOK,text:<Player>,click:MMEtcChangeName/m_Btn");
				Assert.Equal(GameText.Get("ER_NG_NAME"), GameHarness.Shown(DlgType.Button1).Messages[0].text);
				Assert.Equal(new List<string> { "change_user_name 2002" }, h.TakeServerLog());
				Assert.Equal("Player1", GameObject.Find("Label_username").GetComponent<UILabel>().text);

				ShopSteps.Play(h, "click:DialogButton1/ButtonOK,text:Renamed,click:MMEtcChangeName/m_Btn");

				Assert.Equal(new List<string> { "change_user_name 1000" }, h.TakeServerLog());
				Assert.Equal(MENU_MODE.ETC_MENU, MainMenu.Instance.m_MenuMode);
				Assert.Equal("Renamed", GameObject.Find("Label_username").GetComponent<UILabel>().text);
				Assert.Equal("Renamed", (string)ShopSteps.ServerUser(h)["user_name"]);
			}
		}

		[Fact]
		public void TheUpdateInfoCreditAndGooglePlusScreensOpenAndClose()
		{
			using (GameHarness h = new GameHarness())
			{
				h.NewPlayer();
				ShopSteps.Play(h, "click:m_TabColliders5");
				// Not signed in to Play Games: the Etc menu offers no Google+ button.
				Assert.Null(GameObject.Find("Button_06_google_plus"));

				string[] buttons = { "Button_03_info", "Button_12_credit" };
				string[] titles = { "Update info", "Credits" };
				for (int i = 0; i < buttons.Length; i++)
				{
					ShopSteps.Play(h, "click:" + buttons[i]);
					Assert.Equal(titles[i], Title());
					ShopSteps.Play(h, "click:m_BackButton");
					Assert.Equal(MENU_MODE.ETC_MENU, MainMenu.Instance.m_MenuMode);
				}

				// Signed in, the button is there; the player signs out on the Google+ screen and goes back.
				PlayGameServices.SignInForTest();
				ShopSteps.Play(h, "click:m_TabColliders0,click:m_TabColliders5,click:Button_06_google_plus");
				Assert.Equal("Google+", Title());
				ShopSteps.Play(h, "click:Button_achievement,click:Button_signout,click:m_BackButton");

				Assert.False(PlayGameServices.isSignedIn());
				Assert.Equal(MENU_MODE.ETC_MENU, MainMenu.Instance.m_MenuMode);
				Assert.Null(GameObject.Find("Button_06_google_plus"));
				Assert.Empty(h.TakeServerLog());
			}
		}

		[Fact]
		public void TheHelpButtonAndEachHelpPageShowTheirTexts()
		{
			using (GameHarness h = new GameHarness())
			{
				h.NewPlayer();
				ShopSteps.Play(h, "click:m_TabColliders5,click:m_HelpButton");
				Assert.Equal("Presents, options, help and more.", GameHarness.Shown(DlgType.Story).Messages[0].text);
				ShopSteps.Play(h, "click:DialogStory/ButtonOK,click:Button_15_gamehelp");

				// Each page from the help menu, and an item of it.
				string[] pages = { "Button_rule", "Button_unit", "Button_quest", "Button_union", "Button_other" };
				string[] items = { "Button_panel_use", "Button_unit_base", "Button_area_normal", "Button_union_base", "Button_01_user_rank" };
				string[] keys = { "HELP_MSG_PANEL_USE", "HELP_MSG_UNIT_BASE", "HELP_MSG_AREA_NORMAL", "HELP_MSG_UNION", "HELP_MSG_USER_RANK" };
				for (int i = 0; i < pages.Length; i++)
				{
					ShopSteps.Play(h, "click:" + pages[i] + ",click:" + items[i]);
					string text = GameHarness.Shown(DlgType.Button1).Messages[0].text;
					Assert.Equal(GameText.Get(keys[i]), text);
					Assert.NotEqual("?????", text);
					ShopSteps.Play(h, "click:DialogButton1/ButtonOK,click:m_BackButton");
					Assert.Equal(MENU_MODE.ETC_HELP_MENU, MainMenu.Instance.m_MenuMode);
				}
			}
		}
	}
}
