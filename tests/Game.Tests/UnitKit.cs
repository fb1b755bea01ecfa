// What the unit and gacha tests share: units given to the player through the present box (the staff's presents), the
// unit tab of the main menu, the names of a list's rows, and what the server holds.
using System.Collections.Generic;
using System.Text.Json.Nodes;
using CommunicationRTD;
using Xunit;

namespace Game.Tests
{
	static class UnitKit
	{
		/// <summary>
		/// Units (id, level pairs) sent by the staff to the present box, the box opened (with what else it holds) and the
		/// unit list fetched again; gives the new units as ClientData holds them, in the order given.
		/// </summary>
		public static List<MasterDataRTD.UnitData> Give(GameHarness h, params int[] idLevel)
		{
			HashSet<ulong> before = new HashSet<ulong>();
			foreach (MasterDataRTD.UnitData u in ClientData.m_PlayerUnits) before.Add(u.instance_id);
			uint user = ClientData.m_ComPlayerData.user_id;
			for (int i = 0; i < idLevel.Length; i += 2) h.Server.SendPresent(user, 4, idLevel[i], idLevel[i + 1], "unit");
			// TODO(issue 17): the present box opened by input (the Etc menu's present button) once the Etc menu is there.
			Assert.Equal(PROC_CODE.OK, h.Run(ComManager.Instance.GetPresents()));
			List<ulong> serials = new List<ulong>();
			foreach (PresentData p in ClientData.m_Presents) serials.Add(p.serial_number);
			Assert.Equal(PROC_CODE.OK, h.Run(ComManager.Instance.OpenPresent(serials.ToArray())));
			Assert.Equal(PROC_CODE.OK, h.Run(ComManager.Instance.GetUnits()));
			List<MasterDataRTD.UnitData> opened = ClientData.m_PlayerUnits.FindAll(u => !before.Contains(u.instance_id));
			// In the order given (the server numbers the units as it opens the presents); the box may hold other units.
			opened.Sort((a, b) => a.instance_id.CompareTo(b.instance_id));
			List<MasterDataRTD.UnitData> got = new List<MasterDataRTD.UnitData>();
			for (int i = 0; i < idLevel.Length; i += 2)
			{
				MasterDataRTD.UnitData u = opened.Find(o => o.unit_id == idLevel[i] && !got.Contains(o));
				Assert.NotNull(u);
				got.Add(u);
			}
			return got;
		}

		/// <summary>A new user with the master tables downloaded, as the main menu's download leaves them.</summary>
		public static void UserWithMaster(GameHarness h)
		{
			h.NewUser();
			ComManager.StartDownloadCoroutine();
			Assert.Equal(PROC_CODE.OK, h.Run(ComManager.Instance.Coroutine_Download(new[] { ComManager.COMQ.MASTER }, false)));
			ComManager.EndDownloadCoroutine();
		}

		/// <summary>The unit tab of the main menu pressed; the unit menu's tips of the first visit closed.</summary>
		public static void UnitMenu(GameHarness h)
		{
			bool first = SaveDataManager.Tutorial_Union == 0;
			// TODO(issue 17): "click:m_TabColliders1" once the tab bar is in the scene.
			h.RunUntil(() => { MainMenu.Instance.ClickTabbar_Unit(); return MainMenu.Instance.m_MenuMode == UIMainMenu.MENU_MODE.UNIT_MENU; }, "the unit menu");
			if (first) h.Play("click:DialogButton1/ButtonOK");
		}

		/// <summary>The gacha tab of the main menu pressed: the gacha menu, ready for input.</summary>
		public static MMGachaMenu GachaMenu(GameHarness h)
		{
			// TODO(issue 17): "click:m_TabColliders3" once the tab bar is in the scene.
			h.RunUntil(() => { MainMenu.Instance.ClickTabbar_Gacha(); return MainMenu.Instance.m_MenuMode == UIMainMenu.MENU_MODE.GACHA_MENU; }, "the gacha menu");
			return Open<MMGachaMenu>(h, "wait:1");
		}

		/// <summary>A button of the unit menu (or another screen) pressed, then the screen it opens, ready for input.</summary>
		public static T Open<T>(GameHarness h, string steps) where T : UIMenuCtrl
		{
			h.Play(steps);
			T screen = ShopSteps.Screen<T>();
			h.RunUntil(() => screen.menuActive && ComManager.IsEnd(), typeof(T).Name);
			return screen;
		}

		/// <summary>Runs until the server has served the call (its name); gives the calls served meanwhile.</summary>
		public static List<string> Served(GameHarness h, string call)
		{
			List<string> log = new List<string>();
			h.RunUntil(() => { log.AddRange(h.TakeServerLog()); return log.Exists(l => l.StartsWith(call + " ")) && ComManager.IsEnd(); }, call);
			return log;
		}

		/// <summary>The path of a unit's row in the unit list on screen: rows are named by their place in the sorted list.</summary>
		public static string Row(MasterDataRTD.UnitData unit)
		{
			return "m_UnitList/" + ClientData.m_PlayerUnitsSort.IndexOf(unit).ToString("000");
		}

		/// <summary>
		/// What the server holds for the game's account: the player (auth_user's result) and get_units' result (units,
		/// accessories, party). The game's own session ends with it.
		/// </summary>
		public static JsonObject Held(GameHarness h, out JsonObject player)
		{
			JsonObject auth = h.Api("auth_user", new JsonObject { ["uuid"] = SaveDataManager.m_UUID });
			player = (JsonObject)auth["result"];
			return (JsonObject)h.Api("get_units", new JsonObject(), (string)auth["session_id"])["result"];
		}

		/// <summary>The unit of the instance id in get_units' result, or null.</summary>
		public static JsonObject HeldUnit(JsonObject held, ulong instanceId)
		{
			foreach (JsonNode n in (JsonArray)held["units"])
			{
				if ((ulong)n["instance_id"] == instanceId) return (JsonObject)n;
			}
			return null;
		}
	}
}
