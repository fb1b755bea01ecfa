using System.Collections.Generic;
using UnityEngine;
using Xunit;
using MENU_MODE = UIMainMenu.MENU_MODE;

namespace Game.Tests
{
	// The main menu's frame as a player past the tutorial presses it: the tab bar, the header, the menu title's back
	// button and the device's back key.
	public class MainMenuTests
	{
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
				// Only the gacha menu asks the server: its banners and whether its tables changed.
				Assert.Equal(new List<string> { "get_gacha_banner 1000", "get_master 1000" }, h.TakeServerLog());
			}
		}

		[Fact]
		public void TheMenuTitlesBackButtonLeadsBackAStep()
		{
			using (GameHarness h = new GameHarness())
			{
				h.NewPlayer();
				// The Etc menu is a first step of its own: no back button there.
				ShopSteps.Play(h, "click:m_TabColliders5");
				Assert.Null(GameObject.Find("m_BackButton"));
				ShopSteps.Play(h, "click:Button_04_option");
				Assert.Equal(MENU_MODE.ETC_OPTION, MainMenu.Instance.m_MenuMode);

				ShopSteps.Play(h, "click:m_BackButton");

				Assert.Equal(MENU_MODE.ETC_MENU, MainMenu.Instance.m_MenuMode);
				Assert.True(ShopSteps.Screen<MMEtcMenu>().menuActive);
			}
		}

		[Fact]
		public void TheHeadersActionPointButtonOpensTheirShop()
		{
			using (GameHarness h = new GameHarness())
			{
				h.NewPlayer();
				// Full action points: the screen says so and leads back to the map.
				ShopSteps.Play(h, "click:m_PlayerInfo/Button_stamina");
				Assert.Equal(MENU_MODE.SHOP_AP, MainMenu.Instance.m_MenuMode);
				Assert.NotNull(ShopSteps.Open(DlgType.Button1));
				ShopSteps.Play(h, "click:DialogButton1/ButtonOK");
				Assert.Equal(MENU_MODE.WORLD_MAP, MainMenu.Instance.m_MenuMode);
				Assert.Empty(h.TakeServerLog());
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
				Assert.NotNull(ShopSteps.Open(DlgType.Button2));

				// No: the menu stays; asked again, yes goes to the title.
				ShopSteps.Play(h, "click:DialogButton2/ButtonCancel");
				Assert.Equal(MENU_MODE.FRIEND_MENU, MainMenu.Instance.m_MenuMode);
				Assert.Equal("", ShopSteps.Dialogs());
				h.Play("key:Escape,click:DialogButton2/ButtonOK,scene:TitleMenu");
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
