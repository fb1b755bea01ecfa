using System.Collections.Generic;
using UnityEngine;
using Xunit;
using MENU_MODE = UIMainMenu.MENU_MODE;

namespace Game.Tests
{
	// The main menu's frame and the Etc menu as a player past the tutorial presses them: the tab bar, the menu title's
	// back and help buttons, the device's back key, the help pages, the pages that only show a text and the tree.
	public class MainMenuTests
	{
		/// <summary>The menu's title and the help dialog's text, as the player reads them.</summary>
		static string Title() { return MainMenu.Instance.m_TitleLabel.text; }

		static string Message(DlgType type) { return ShopSteps.Open(type).Messages[0].text; }

		[Fact]
		public void EachTabOpensItsMenuAndTheMapTabGoesBack()
		{
			using (GameHarness h = new GameHarness())
			{
				h.NewPlayer();
				string[] tabs = { "m_TabColliders1", "m_TabColliders2", "m_TabColliders3", "m_TabColliders4", "m_TabColliders5", "m_TabColliders0" };
				MENU_MODE[] modes = { MENU_MODE.UNIT_MENU, MENU_MODE.SHOP_MENU, MENU_MODE.GACHA_MENU, MENU_MODE.FRIEND_MENU, MENU_MODE.ETC_MENU, MENU_MODE.WORLD_MAP };
				List<MENU_MODE> seen = new List<MENU_MODE>();
				foreach (string tab in tabs)
				{
					ShopSteps.Play(h, "click:" + tab);
					seen.Add(MainMenu.Instance.m_MenuMode);
				}

				Assert.Equal(modes, seen);
				Assert.True(ShopSteps.Screen<MMWorldMap>().menuActive);
			}
		}

		[Fact]
		public void TheMenuTitlesBackButtonLeadsBackAStepAndHelpShowsTheScreensText()
		{
			using (GameHarness h = new GameHarness())
			{
				h.NewPlayer();
				// The Etc menu is a first step of its own: no back button there.
				ShopSteps.Play(h, "click:m_TabColliders5");
				Assert.Null(GameObject.Find("m_BackButton"));
				ShopSteps.Play(h, "click:m_HelpButton");
				Assert.Equal(GameText.Get("MH_ETC"), Message(DlgType.Story));
				ShopSteps.Play(h, "click:DialogStory/ButtonOK,click:Button_04_option");
				Assert.Equal(MENU_MODE.ETC_OPTION, MainMenu.Instance.m_MenuMode);

				ShopSteps.Play(h, "click:m_BackButton");

				Assert.Equal(MENU_MODE.ETC_MENU, MainMenu.Instance.m_MenuMode);
				Assert.Equal(GameText.Get("MT_ETC"), Title());
			}
		}

		[Fact]
		public void TheBackKeyOnATopMenuAsksBeforeGoingToTheTitle()
		{
			using (GameHarness h = new GameHarness())
			{
				h.NewPlayer();
				ShopSteps.Play(h, "click:m_TabColliders4");
				ShopSteps.Play(h, "key:Escape");
				Assert.Equal(GameText.Get("DLG_RETURN_TITLE"), Message(DlgType.Button2));

				// No: the menu stays; asked again, yes goes to the title.
				ShopSteps.Play(h, "click:DialogButton2/ButtonCancel");
				Assert.Equal(MENU_MODE.FRIEND_MENU, MainMenu.Instance.m_MenuMode);
				Assert.Equal("", ShopSteps.Dialogs());
				h.Play("key:Escape,click:DialogButton2/ButtonOK,scene:TitleMenu");
			}
		}

		/// <summary>The help menu's five pages, each with one of its items: the item's text in a dialog, then back to the help menu.</summary>
		[Theory]
		[InlineData("Button_rule", MENU_MODE.ETC_HELP_RULE, "Button_soul", "HELP_MSG_SOUL")]
		[InlineData("Button_unit", MENU_MODE.ETC_HELP_UNIT, "Button_weapon", "HELP_MSG_WEAPON")]
		[InlineData("Button_union", MENU_MODE.ETC_HELP_UNION, "Button_deluxe", "HELP_MSG_UNION_DX")]
		[InlineData("Button_quest", MENU_MODE.ETC_HELP_QUEST, "Button_area_event", "HELP_MSG_AREA_EVENT")]
		[InlineData("Button_other", MENU_MODE.ETC_HELP_OTHER, "Button_02_stamina", "HELP_MSG_STAMINA")]
		public void AHelpPageShowsTheTextOfTheItemPressed(string page, MENU_MODE mode, string item, string text)
		{
			using (GameHarness h = new GameHarness())
			{
				h.NewPlayer();
				ShopSteps.Play(h, "click:m_TabColliders5,click:Button_15_gamehelp");
				ShopSteps.Play(h, "click:" + page);
				Assert.Equal(mode, MainMenu.Instance.m_MenuMode);

				ShopSteps.Play(h, "click:" + item);
				Assert.Equal(GameText.Get(text), Message(DlgType.Button1));
				ShopSteps.Play(h, "click:DialogButton1/ButtonOK,click:m_BackButton");

				Assert.Equal(MENU_MODE.ETC_HELP_MENU, MainMenu.Instance.m_MenuMode);
				Assert.Equal("", ShopSteps.Dialogs());
			}
		}

		[Fact]
		public void TheEtcMenusPagesOpenAndGoBack()
		{
			using (GameHarness h = new GameHarness())
			{
				h.NewPlayer();
				ShopSteps.Play(h, "click:m_TabColliders5");
				List<string> titles = new List<string>();
				foreach (string button in new[] { "Button_11_thanks", "Button_13_license", "Button_16_transfar", "Button_03_info", "Button_12_credit" })
				{
					ShopSteps.Play(h, "click:" + button);
					titles.Add(Title());
					ShopSteps.Play(h, "click:m_BackButton");
				}

				Assert.Equal(new[] { GameText.Get("MT_ETC_THANKS"), GameText.Get("MT_ETC_LICENSE"), GameText.Get("MT_ETC_TRANS"), GameText.Get("MT_ETC_UPDATE_INFO"),
					GameText.Get("MT_ETC_CREDIT") }, titles);
				Assert.Equal(MENU_MODE.ETC_MENU, MainMenu.Instance.m_MenuMode);
				Assert.Empty(h.TakeServerLog());
			}
		}

		[Fact]
		public void TheEtcMenusTreeButtonGoesToTheTree()
		{
			using (GameHarness h = new GameHarness())
			{
				h.NewPlayer();
				ShopSteps.Play(h, "click:m_TabColliders5");
				h.Play("click:m_ButtonToYorishiroTree,scene:YorishiroTree");
			}
		}
	}
}
