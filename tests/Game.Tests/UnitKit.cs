// What the unit and gacha tests share: the unit and gacha tabs of the main menu, ten draws by input, the names of a
// list's rows, and what the server holds.
using System.Collections.Generic;
using System.Text.Json.Nodes;
using CommunicationRTD;
using Xunit;

namespace Game.Tests
{
	static class UnitKit
	{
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
			Open<MMUnitMenu>(h, "click:m_TabColliders1");
			if (first) h.Play("click:DialogButton1/ButtonOK");
		}

		/// <summary>The gacha tab of the main menu pressed: the gacha menu, ready for input.</summary>
		public static MMGachaMenu GachaMenu(GameHarness h)
		{
			return Open<MMGachaMenu>(h, "click:m_TabColliders3");
		}

		/// <summary>The friend gacha's ten draws from the gacha menu: the points' dialog (ten), the confirmation, the crane's start.</summary>
		public const string FriendTen = "click:m_ButtonOriginal_00,click:DialogButton2/ButtonCancel,click:DialogButton1T3/ButtonOK,click:Button_start";

		/// <summary>The rare gacha's ten draws from the gacha menu: the confirmation, a touch on the book once its prompt shows.</summary>
		public const string RareTen = "click:m_ButtonOriginal_06,click:DialogButton1T3/ButtonOK,wait:60,tap";

		/// <summary>After the rare gacha's ten draws, the ten more it offers at once while the quartz lasts: the confirmation, the book.</summary>
		public const string TenMore = "click:DialogButton1T3/ButtonOK,wait:60,tap";

		/// <summary>
		/// Ten draws by input (steps: FriendTen or RareTen from the gacha tab, or TenMore): the books open one by one (a unit
		/// new to the player shows its detail first, which a touch closes), then the get units dialog closes (and the friend
		/// gacha's bonus notice). Gives the units drawn as ClientData holds them.
		/// </summary>
		public static List<MasterDataRTD.UnitData> TenDraws(GameHarness h, string steps)
		{
			if (steps != TenMore) GachaMenu(h);
			h.Play(steps);
			h.RunUntil(() =>
			{
				if (MainMenu.Instance.m_MenuMode == UIMainMenu.MENU_MODE.UNIT_DETAIL && ShopSteps.Screen<MMUnitDetail>().menuActive) h.Play("click:m_Bg");
				return UnityEngine.GameObject.Find("m_Dialog_GetUnits/ButtonOK") != null;
			}, "the get units dialog's OK");
			h.Play("click:m_Dialog_GetUnits/ButtonOK" + (steps == FriendTen ? ",click:DialogButton1/ButtonOK" : ""));
			return new List<MasterDataRTD.UnitData>(System.Array.ConvertAll(Assert.Single(ClientData.m_GachaGetUnits).m_GetUnits, u => ClientData.GetUnitData(u.instance_id)));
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

		/// <summary>The path of a unit's row in the unit list on screen (a list of one page): rows are named by their place in the sorted list.</summary>
		public static string Row(MasterDataRTD.UnitData unit)
		{
			return "m_UnitList/m_Default/" + ClientData.m_PlayerUnitsSort.IndexOf(unit).ToString("000");
		}

		/// <summary>What keeps the main menu from a menu change, for a failure's message.</summary>
		public static string State()
		{
			string r = "mode " + MainMenu.Instance.m_MenuMode + " chg " + MainMenu.Instance.mb_ChangeEnable + " first " + MainMenu.m_FirstDownload + " talk " + (UITalkManager.Instance == null ? "-" : UITalkManager.Instance.IsEnd().ToString()) + " close " + UIMenuCtrl.m_CloseMenuCount + " open " + UIMenuCtrl.m_OpenMenuCount + " fx " + ResidentManager.Instance.isEffectEnd + " com " + ComManager.IsEnd();
			foreach (UIMenuCtrl c in MainMenu.Instance.m_MenuCtrls) r += "\n " + c.GetType().Name + " act " + c.menuActive + " self " + c.gameObject.activeSelf + " cr " + c.closeRequest + " or " + c.openRequest + " wc " + c.waitClose;
			return r;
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

		/// <summary>
		/// The units a change used up, gone, and the money left, on the client and on the server; gives get_units' result.
		/// </summary>
		public static JsonObject UsedUp(GameHarness h, int money, params MasterDataRTD.UnitData[] used)
		{
			Assert.Equal(money, ClientData.m_ComPlayerData.game_money);
			JsonObject player;
			JsonObject held = Held(h, out player);
			Assert.Equal(money, (int)player["game_money"]);
			foreach (MasterDataRTD.UnitData u in used)
			{
				Assert.Null(ClientData.GetUnitData(u.instance_id));
				Assert.Null(HeldUnit(held, u.instance_id));
			}
			return held;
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
