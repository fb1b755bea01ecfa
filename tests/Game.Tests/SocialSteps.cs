// Steps the friend, present and tree tests share: other users straight on the server, the main menu reached by
// the title as a returning player does, a screen of the menu opened as the menu does, a press on a row's button.
using System;
using System.Collections.Generic;
using System.Text.Json.Nodes;
using CommunicationRTD;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	static class SocialSteps
	{
		/// <summary>Another player on the same server (create_user and auth_user): its id and a session of its own.</summary>
		public sealed class Other
		{
			public uint Id;
			public string Name;
			public string Session;
		}

		public static Other NewOther(GameHarness h, string name, int unitNo = 17264)
		{
			string uuid = Guid.NewGuid().ToString();
			JsonObject created = h.Api("create_user", new JsonObject { ["uuid"] = uuid, ["user_name"] = name, ["unit_no"] = unitNo });
			Assert.Equal(0x1000, (int)created["code"]);
			JsonObject auth = h.Api("auth_user", new JsonObject { ["uuid"] = uuid });
			return new Other { Id = (uint)created["result"]["user_id"], Name = name, Session = (string)auth["session_id"] };
		}

		/// <summary>A server call of another player; the reply's code must be SUCCESS.</summary>
		public static JsonNode Call(GameHarness h, Other o, string api, JsonObject request)
		{
			JsonObject reply = h.Api(api, request, o.Session);
			Assert.True((int)reply["code"] == 0x1000, api + " answered " + reply.ToJsonString());
			return reply["result"];
		}

		/// <summary>The friend list the server keeps for a player: user id → friend_status (0 friend, 1 sent, 2 received).</summary>
		public static Dictionary<uint, int> Friends(GameHarness h, string session)
		{
			JsonObject reply = h.Api("get_friends", new JsonObject(), session);
			Dictionary<uint, int> list = new Dictionary<uint, int>();
			foreach (JsonNode f in (JsonArray)reply["result"]) list[(uint)f["user_id"]] = (int)f["friend_status"];
			return list;
		}

		/// <summary>
		/// A new account (the harness's NewUser) that has been through the tutorial (before() runs with its id), then
		/// the title started as a returning player does: the main menu downloads, logs in, and the day's login bonus
		/// dialogs are closed. Ends with the menu set up and idle.
		/// </summary>
		public static uint ToMainMenu(GameHarness h, Action<uint> before = null)
		{
			uint id = h.NewUser();
			JsonObject done = h.Api("notify_tutorial_progress", new JsonObject { ["user_type"] = 1, ["tutorial_no"] = (int)GlobalDefines.E_TUTO_NEW_500.COMPLEAT }, h.ServerSession());
			Assert.Equal(0x1000, (int)done["code"]);
			if (before != null) before(id);
			TitleMenu title = UnityEngine.Object.FindObjectOfType<TitleMenu>();
			h.RunUntil(() => { title.OnButton_Start(); return Application.loadedLevelName == "MainMenu"; }, "the main menu");
			h.Play("click:m_UILoginBonusDialog/ButtonOK,click:DialogButton1/ButtonOK");
			h.RunUntil(() => UIMenuCtrl.m_Initialized && MainMenu.Instance.m_MenuMode != UIMainMenu.MENU_MODE.LOGIN && ComManager.IsEnd() && UIMenuCtrl.m_OpenMenuCount == 0 && UIMenuCtrl.m_CloseMenuCount == 0,
				"the main menu set up", 600);
			h.TakeServerLog();
			return id;
		}

		/// <summary>The menu's screen of the class.</summary>
		public static T Screen<T>() where T : UIMenuCtrl
		{
			foreach (UIMenuCtrl c in MainMenu.Instance.m_MenuCtrls)
			{
				if (c is T) return (T)c;
			}
			throw new InvalidOperationException("no " + typeof(T).Name + " in the main menu");
		}

		/// <summary>Changes the menu to the mode as its tabs and buttons do, and runs until the screen is open or ready().</summary>
		public static T Open<T>(GameHarness h, UIMainMenu.MENU_MODE mode, Func<bool> ready = null) where T : UIMenuCtrl
		{
			T screen = Screen<T>();
			h.RunUntil(() => MainMenu.Instance.m_MenuMode == mode || MainMenu.Instance.ChangeMenu(mode), "the change to " + mode, 300);
			h.RunUntil(ready ?? (() => screen.menuActive && ComManager.IsEnd()), typeof(T).Name + " open", 900);
			return screen;
		}

		/// <summary>A press on a button of the screen, delivered as the input manager delivers the button its ray hit.</summary>
		public static void Press(UIMenuCtrl screen, GameObject button)
		{
			Assert.NotNull(button);
			screen.SendMessage("PushButton", button);
		}

		/// <summary>The named button of a row (a list entry made from the screen's template).</summary>
		public static GameObject RowButton(Component row, string name)
		{
			Transform t = row.transform.Find(name);
			return t != null ? t.gameObject : null;
		}
	}
}
