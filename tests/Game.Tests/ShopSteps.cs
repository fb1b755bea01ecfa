// Steps the shop's, gacha's and settings' tests share: a signed-in user in the main menu, a screen and its state, and
// what the server holds for the user.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Text.Json.Nodes;
using CommunicationRTD;
using UnityEngine;

namespace Game.Tests
{
	static class ShopSteps
	{
		/// <summary>
		/// A new user through the title into the main menu (download, login, the day's bonus dialogs), on the world map.
		/// Gives the calls the server served on the way.
		/// </summary>
		public static List<string> ToMainMenu(GameHarness h)
		{
			h.NewUser();
			return ToWorldMap(h);
		}

		/// <summary>The saved account from the title into the main menu, on the world map; the calls the server served.</summary>
		public static List<string> ToWorldMap(GameHarness h)
		{
			TitleMenu title = UnityEngine.Object.FindObjectOfType<TitleMenu>();
			h.RunUntil(() => { title.OnButton_Start(); return Application.loadedLevelName == "MainMenu"; }, "the main menu");
			// The day's first login shows its bonus dialogs.
			h.RunUntil(() => AtWorldMap() || GameObject.Find("m_UILoginBonusDialog") != null, "the login");
			if (!AtWorldMap()) h.Play("click:m_UILoginBonusDialog/ButtonOK,click:DialogButton1/ButtonOK");
			h.RunUntil(AtWorldMap, "the world map");
			return h.TakeServerLog();
		}

		static bool AtWorldMap()
		{
			return MainMenu.Instance != null && MainMenu.Instance.m_MenuMode == UIMainMenu.MENU_MODE.WORLD_MAP && Screen<MMWorldMap>().menuActive && ComManager.IsEnd();
		}

		/// <summary>
		/// The player's steps (GameHarness.Play) on the main menu, then frames until it is still again: no menu change or
		/// request under way, and a dialog, if one is up, waiting for a press.
		/// </summary>
		public static void Play(GameHarness h, string steps)
		{
			h.Play(steps);
			h.RunFrames(5);
			h.RunUntil(() => MainMenu.Instance == null || (ComManager.IsEnd() && Array.TrueForAll(ResidentManager.Instance.Dialogs, d => d.dmode == Dialog.Mode.Deactive || d.dmode == Dialog.Mode.Stay)
				&& (Dialog.IsOpenDialog() || MainMenu.Instance.IsMenuChangeEnable())), "the main menu still after \"" + steps + "\"\n" + State());
			h.RunFrames(5);
		}

		/// <summary>What keeps the main menu from being still, for a failure's message.</summary>
		static string State()
		{
			string r = "mode " + MainMenu.Instance.m_MenuMode + ", menus closing " + UIMenuCtrl.m_CloseMenuCount + ", opening " + UIMenuCtrl.m_OpenMenuCount + ", dialogs " + Dialogs();
			foreach (UIMenuCtrl c in MainMenu.Instance.m_MenuCtrls)
			{
				if (c.gameObject.activeSelf) r += "\n " + c.GetType().Name + " step " + Mode(c) + " active " + c.menuActive + " close " + c.closeRequest + " open " + c.openRequest;
			}
			return r;
		}

		/// <summary>The main menu's screen of the class.</summary>
		public static T Screen<T>() where T : UIMenuCtrl
		{
			return (T)Array.Find(MainMenu.Instance.m_MenuCtrls, c => c is T);
		}

		/// <summary>The step a screen is at (UIBase.m_Mode).</summary>
		public static int Mode(UIBase screen)
		{
			return (int)typeof(UIBase).GetField("m_Mode", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(screen);
		}

		/// <summary>The user of the game's saved account as the server holds it (auth_user's ComPlayerData).</summary>
		public static JsonObject ServerUser(GameHarness h)
		{
			return (JsonObject)h.Api("auth_user", new JsonObject { ["uuid"] = SaveDataManager.m_UUID })["result"];
		}

		/// <summary>A call of the game's saved account straight to the server, in a session of its own.</summary>
		public static JsonObject ServerCall(GameHarness h, string name, JsonObject request = null)
		{
			return h.Api(name, request ?? new JsonObject(), h.ServerSession());
		}

		/// <summary>The open resident dialog of the type; fails when there is none.</summary>
		public static Dialog Open(DlgType type)
		{
			Dialog d = GameHarness.Shown(type);
			if (d == null) throw new Xunit.Sdk.XunitException("no " + type + " dialog on screen");
			return d;
		}

		/// <summary>The types of the resident dialogs on screen.</summary>
		public static string Dialogs()
		{
			return string.Join(",", Array.FindAll(Array.ConvertAll(ResidentManager.Instance.Dialogs, d => d.dmode != Dialog.Mode.Deactive ? d.mType.ToString() : null), s => s != null));
		}
	}
}
