using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	// The tree of spirits (scene YorishiroTree), entered from the Etc menu and played by input: the requests its presses
	// send, the tree the server keeps and the one the scene shows. A new user's tree (the server's rule spirits.new_tree)
	// holds 3 nuts of kind 1, and 4 nuts have grown on it (nuts 1, 2, 1, 1); recipe 1 makes a spirit of 3 nuts of kind 1.
	public class TreeTests
	{
		[Fact]
		public void TheHelpShowsEveryPageOnTheFirstVisit()
		{
			using (GameHarness h = new GameHarness())
			{
				TreeSteps.Enter(h);
				h.Play("wait:5");

				// The first visit opens the help by itself; four flicks turn its four pages (the last one stays).
				List<string> pages = new List<string> { TreeSteps.HelpPage() };
				for (int i = 0; i < 4; i++)
				{
					h.Play("flick:UIDialogYTHelp/m_FlickPanel;-100,wait:10");
					pages.Add(TreeSteps.HelpPage());
				}
				h.Play("click:UIDialogYTHelp/ButtonClose");

				Assert.Equal(new List<string> { GameText.Get("YT_HELP_01"), GameText.Get("YT_HELP_02"), GameText.Get("YT_HELP_03"),
					GameText.Get("YT_HELP_04"), GameText.Get("YT_HELP_04") }, pages);
				h.RunUntil(() => GameObject.Find("UIDialogYTHelp") == null, "the help closed");
				Assert.DoesNotContain(EngineHost.Exceptions, e => e is IndexOutOfRangeException);
			}
		}

		[Fact]
		public void TheOptionKeepsTheClockSwitchAcrossARestart()
		{
			using (GameHarness h = new GameHarness())
			{
				TreeSteps.Enter(h);
				h.Play(TreeSteps.CloseHelp + ",click:YorishiroTreeUIManager/UIButtonMenu,click:YorishiroTreeUIManager/UIButtonOption,"
					+ "click:UIDialogYTOption/m_DateTimeSwitch,wait:5");
				Assert.False(TreeSteps.Shown("YorishiroTreeUIManager/m_UIClock"));
				h.Play("click:UIDialogYTOption/ButtonClose," + TreeSteps.BackToMainMenu);

				TreeSteps.Restart(h);
				TreeSteps.Enter(h);
				h.Play("click:YorishiroTreeUIManager/UIButtonMenu,click:YorishiroTreeUIManager/UIButtonOption");

				Assert.Null(GameObject.Find("UIDialogYTHelp"));
				Assert.False(TreeSteps.Shown("UIDialogYTOption/m_DateTimeSwitch/m_OnObj"));
				Assert.True(TreeSteps.Shown("UIDialogYTOption/m_DateTimeSwitch/m_OffObj"));
				Assert.True(TreeSteps.Shown("UIDialogYTOption/m_SESwitch/m_OnObj"));
				Assert.False(TreeSteps.Shown("YorishiroTreeUIManager/m_UIClock"));
			}
		}

		[Fact]
		public void TheLibraryListsTheCollection()
		{
			using (GameHarness h = new GameHarness())
			{
				TreeSteps.Enter(h);
				h.Play(TreeSteps.CloseHelp + ",click:YorishiroTreeUIManager/UIButtonMenu,click:YorishiroTreeUIManager/UIButtonLibrary,wait:5");

				// One page of the collection's two units, none met yet (locked).
				List<string> names = new List<string>();
				foreach (UIYTLibraryUnit unit in GameObject.Find("UIDialogYTLibrary").GetComponentsInChildren<UIYTLibraryUnit>())
				{
					if (unit.m_UnitName.text.Length > 0) names.Add(unit.m_UnitName.text + "/" + unit.m_UnitData.unit_id);
				}
				Assert.Equal(new List<string> { ClientData.GetUnitMasterRecord(20001).name + "/0", ClientData.GetUnitMasterRecord(20002).name + "/0" }, names);
				h.Play("click:UIDialogYTLibrary/ButtonClose");
				h.RunUntil(() => GameObject.Find("UIDialogYTLibrary") == null, "the library closed");
			}
		}

		[Fact]
		public void TheFactoryMakesASpiritFromTheNuts()
		{
			using (GameHarness h = new GameHarness())
			{
				TreeSteps.Enter(h);
				ulong spirit = TreeSteps.MakeSpirit(h, TreeSteps.CloseHelp);

				Assert.Equal(new List<string> { "spirits_add 1000" }, h.TakeServerLog());
				YorishiroTreeData data = YorishiroTreeData.GetInstance();
				Assert.Equal(spirit, Assert.Single(data.m_Spirits).instance_id);
				Assert.Equal(0, data.GetHaveFruit(1));
				Assert.NotNull(TreeSteps.Chibi(spirit));
				JsonObject server = TreeSteps.ServerTree(h);
				Assert.Equal(spirit, (ulong)Assert.Single((JsonArray)server["spirits"])["instance_id"]);
				Assert.Equal(0, (int)Assert.Single((JsonArray)server["nuts"])["num"]);
			}
		}

		[Fact]
		public void TheFactoryMakesNothingWithTooFewNuts()
		{
			using (GameHarness h = new GameHarness())
			{
				TreeSteps.Enter(h);
				TreeSteps.MakeSpirit(h, TreeSteps.CloseHelp);
				h.TakeServerLog();
				h.Play("click:YorishiroTreeUIManager/UIButtonFactory,wait:5");

				// No nuts of kind 1 left: the create button is off, and the dialog only closes.
				Assert.Equal("0/3", GameObject.Find("UIDialogChibiFactory/m_NutsNum").GetComponent<UILabel>().text);
				Assert.False(GameObject.Find("UIDialogChibiFactory/m_CreateBtnCollider").GetComponent<Collider>().enabled);
				h.Play("click:UIDialogChibiFactory/ButtonClose,wait:30");
				Assert.Empty(h.TakeServerLog());
				Assert.Single(YorishiroTreeData.GetInstance().m_Spirits);
			}
		}

		[Fact]
		public void PickedNutsAreSentAndCounted()
		{
			using (GameHarness h = new GameHarness())
			{
				TreeSteps.Enter(h);
				YorishiroTreeData data = YorishiroTreeData.GetInstance();
				Assert.Equal(new uint[] { 1, 2, 1, 1 }, data.m_Fruits.ConvertAll(n => n.nuts_id).ToArray());
				h.Play(TreeSteps.CloseHelp + ",4*" + TreeSteps.TapNuts + "+wait:20");
				h.RunUntil(() => data.m_Fruits.Count == 0 && data.m_GetNutsList != null && data.m_GetNutsList.Count == 0 && TreeSteps.Idle(), "the nuts sent");

				Assert.Equal(new List<string> { "spirits_add_nuts 1000" }, h.TakeServerLog());
				Assert.Equal(6, data.GetHaveFruit(1));
				Assert.Equal(1, data.GetHaveFruit(2));
				JsonObject server = TreeSteps.ServerTree(h);
				Assert.Empty((JsonArray)server["put_nuts"]);
				Assert.Equal(2, ((JsonArray)server["nuts"]).Count);
				Assert.Equal(1, (int)server["tree"]["create_nuts_index"]);
			}
		}

		[Fact]
		public void ASpiritTakesTheCommandFromItsStatus()
		{
			using (GameHarness h = new GameHarness())
			{
				TreeSteps.Enter(h);
				ulong spirit = TreeSteps.MakeSpirit(h, TreeSteps.CloseHelp);
				h.TakeServerLog();
				h.Play(TreeSteps.TouchSpirit + ",click:UIDialogChibiStatus/m_ActionButton0");
				h.RunUntil(() => GameObject.Find("UIDialogChibiStatus") == null && TreeSteps.Idle(), "the command sent");

				// A spirit of little energy plays at level 1 (action 101).
				Assert.Equal(new List<string> { "spirits_command 1000" }, h.TakeServerLog());
				Assert.Equal(101u, TreeSteps.Chibi(spirit).GetInstructAction());
				Assert.Equal(101u, YorishiroTreeData.GetInstance().GetSpirits(spirit).action_id);
				JsonNode server = Assert.Single((JsonArray)TreeSteps.ServerTree(h)["spirits"]);
				Assert.Equal(101, (int)server["action_id"]);
				Assert.Equal(60, (int)server["action_sec"]);
			}
		}

		[Fact]
		public void AHarvestedSpiritBecomesAUnit()
		{
			using (GameHarness h = new GameHarness())
			{
				TreeSteps.Enter(h);
				ulong spirit = TreeSteps.MakeSpirit(h, TreeSteps.CloseHelp);
				h.TakeServerLog();
				int units = ClientData.m_PlayerUnits.Count;
				h.Play(TreeSteps.Harvest);

				// The spirit's parameters (all 0) make the collection's first unit, new to the library: its page first.
				Assert.Equal(new List<string> { "spirits_convert 1000" }, h.TakeServerLog());
				Assert.Null(TreeSteps.Chibi(spirit));
				YorishiroTreeData data = YorishiroTreeData.GetInstance();
				Assert.Equal(20001u, data.m_ConvertResultUnitID);
				Assert.Empty(data.m_Spirits);
				Assert.NotNull(data.GetYorishiroCollectData(20001));
				JsonObject server = TreeSteps.ServerTree(h);
				Assert.Empty((JsonArray)server["spirits"]);
				JsonArray got = (JsonArray)h.Api("get_units", new JsonObject(), h.ServerSession())["result"]["units"];
				Assert.Equal(units + 1, got.Count);
				Assert.Contains(got, u => (int)u["unit_id"] == 20001);
			}
		}

		[Fact]
		public void TheTreeGrowsALevelWithTheUnitItAsksFor()
		{
			using (GameHarness h = new GameHarness())
			{
				TreeSteps.Enter(h);
				TreeSteps.MakeSpirit(h, TreeSteps.CloseHelp);
				// The harvest's unit, which the main menu downloads, is the one level 2 asks for.
				h.Play(TreeSteps.Harvest + "," + TreeSteps.BackToMainMenu);
				TreeSteps.Enter(h);
				int owned = ClientData.m_PlayerUnits.FindAll(u => u.unit_id == 20001).Count;
				h.Play("click:YorishiroTreeUIManager/UIButtonPlayerInfo,click:UIDialogYTPlayerInfo/m_LvUpBtnCollider");
				h.RunUntil(() => GameObject.Find("UIDialogYTLvUp/ButtonClose") != null, "the level-up's end");
				string shown = GameObject.Find("UIDialogYTLvUp/m_TreeLevel").GetComponent<UILabel>().text;
				h.Play("click:UIDialogYTLvUp/ButtonClose");
				h.RunUntil(() => GameObject.Find("UIDialogYTLvUp") == null && TreeSteps.Idle(), "the level-up closed");

				Assert.Equal(new List<string> { "spirits_tree_levelup 1000" }, h.TakeServerLog());
				Assert.Equal(2, YorishiroTreeData.GetInstance().GetTreeLevel());
				Assert.Equal(string.Format(GameText.Get("YT_DLG_LVUP_MES_02"), 2), shown);
				Assert.Equal(owned - 1, ClientData.m_PlayerUnits.FindAll(u => u.unit_id == 20001).Count);
				Assert.Equal(2, (int)TreeSteps.ServerTree(h)["tree"]["level"]);
				JsonArray units = (JsonArray)h.Api("get_units", new JsonObject(), h.ServerSession())["result"]["units"];
				Assert.Equal(owned - 1, units.Count(u => (int)u["unit_id"] == 20001));
			}
		}

		[Fact]
		public void ASpiritAtTheEndOfItsLifeDies()
		{
			using (GameHarness h = new GameHarness())
			{
				TreeSteps.Enter(h);
				ulong spirit = TreeSteps.MakeSpirit(h, TreeSteps.CloseHelp);
				h.TakeServerLog();
				ChibiAI ai = TreeSteps.Chibi(spirit);

				// A spirit lives the server's spirits.life_seconds by the device's clock, which frames alone don't move: the
				// player lets that much time pass.
				int life = (int)YorishiroTreeData.GetInstance().GetSpirits(spirit).life_time;
				h.Play("sleep:" + (life + 1));
				h.RunUntil(() => ai.IsGrave() && TreeSteps.Idle(), "the spirit's death", 300);

				Assert.Equal(new List<string> { "spirits_dead 1000" }, h.TakeServerLog());
				Assert.Empty(YorishiroTreeData.GetInstance().m_Spirits);
				Assert.Empty((JsonArray)TreeSteps.ServerTree(h)["spirits"]);
			}
		}

		// ---- rules ----

		/// <summary>
		/// Nuts grow one each nuts_create_sec (600 s at level 1) since the tree's clock, in the order of the nut queue (nuts 1,
		/// 2, 1, then from the start), while the tree (4 places) has room; the queue's index goes with them.
		/// </summary>
		[Theory]
		[InlineData(500, 0, new uint[0], 0)]
		[InlineData(1300, 0, new uint[] { 1, 2 }, 2)]
		[InlineData(1900, 2, new uint[] { 1, 1, 2 }, 2)]
		[InlineData(3000, 0, new uint[] { 1, 2, 1, 1 }, 1)]
		public void NutsGrowFromTheQueueAsTheTreesClockRuns(int secondsBack, int index, uint[] grown, int indexAfter)
		{
			using (GameHarness h = new GameHarness())
			{
				long back = DateTimeOffset.UtcNow.ToUnixTimeSeconds() - secondsBack;
				TreeSteps.Enter(h, s => TreeSteps.Server(h, s, "spirits_login", new JsonObject { ["tree"] = new JsonObject { ["create_nuts_index"] = index, ["last_create_date"] = back } }));
				YorishiroTreeData data = YorishiroTreeData.GetInstance();

				Assert.Equal(grown, data.m_Fruits.ConvertAll(n => n.nuts_id).ToArray());
				Assert.Equal(indexAfter, (int)data.m_Tree.create_nuts_index);
				Assert.Equal(grown.Length, UnityEngine.Object.FindObjectsOfType<StarFruit>().Length - 1);
			}
		}

		/// <summary>
		/// What a spirit can do and what it becomes follow its parameters: a command's level by the parameter of its kind
		/// (300 and 600 step it up), the unit by its best parameter (intelligence: the collection's second unit; else the
		/// first).
		/// </summary>
		[Theory]
		[InlineData(0, 0, 0, ChibishiroDefines.eCommandCategory.PLAY, 101u, 20001u)]
		[InlineData(300, 0, 0, ChibishiroDefines.eCommandCategory.PLAY, 102u, 20001u)]
		[InlineData(650, 0, 0, ChibishiroDefines.eCommandCategory.PLAY, 103u, 20001u)]
		[InlineData(0, 0, 300, ChibishiroDefines.eCommandCategory.EXERCISE, 202u, 20001u)]
		[InlineData(0, 600, 0, ChibishiroDefines.eCommandCategory.STUDY, 303u, 20002u)]
		public void ASpiritsParametersChooseItsCommandsAndItsUnit(int energy, int intelli, int luck, ChibishiroDefines.eCommandCategory kind, uint action, uint unit)
		{
			using (GameHarness h = new GameHarness())
			{
				ulong spirit = 0;
				TreeSteps.Enter(h, s =>
				{
					spirit = (ulong)TreeSteps.Server(h, s, "spirits_add", new JsonObject { ["spirits_add_id"] = 1 })["add_spirits_instance_id"];
					JsonObject view = new JsonObject { ["instance_id"] = spirit, ["status"] = 1, ["life_time"] = 3600, ["energy"] = energy, ["intelli"] = intelli, ["luck"] = luck };
					TreeSteps.Server(h, s, "spirits_login", new JsonObject { ["spirits"] = new JsonArray(view) });
				});
				ChibiAI ai = TreeSteps.Chibi(spirit);

				Assert.Equal(action, ai.GetExecutableAction(kind));
				Assert.Equal(unit, ai.GetConvertUnitID());
			}
		}
	}

	/// <summary>Steps of the tree tests: the tree entered from the main menu by input, the server's tree, the scene's spirits.</summary>
	static class TreeSteps
	{
		public const string CloseHelp = "click:UIDialogYTHelp/ButtonClose";
		public const string BackToMainMenu = "click:YorishiroTreeUIManager/UIButtonToRTD,click:UIDialogYTBackRTD/ButtonBackRTD,scene:MainMenu";
		// A tap on the tree where the nuts hang, and on the spirits below it (the scene's layout: Player/SceneContent.cs).
		public const string TapNuts = "tap:320;768";
		public const string TouchSpirit = "wait:30,tap:320;192";
		// A touch on the spirit, its harvest, the new unit's library page and the harvest's result closed.
		public const string Harvest = TouchSpirit + ",click:UIDialogChibiStatus/m_ChibiHarvestButton,click:UIDialogChibiHarvestDetail/ButtonHarvest,"
			+ "click:UIDialogYTLibraryDetail/ButtonClose,click:UIDialogChibiHarvest/ButtonClose";

		/// <summary>
		/// A new player past the tutorial (or the player of a restart, in the main menu) enters the tree from the Etc menu;
		/// ends when the scene has logged in to the tree and takes input. setup(session), if given, first shapes the
		/// server's tree with calls of the player's own (the rule tests).
		/// </summary>
		public static void Enter(GameHarness h, Action<string> setup = null)
		{
			if (Application.loadedLevelName != "MainMenu") h.NewPlayer();
			h.RunUntil(() => MainMenu.Instance.IsMenuChangeEnable() && ComManager.IsEnd(), "the main menu");
			if (setup != null)
			{
				string session = h.ServerSession();
				Server(h, session, "spirits_login", new JsonObject());
				setup(session);
			}
			h.TakeServerLog();
			h.Play("click:m_TabColliders5");
			h.RunUntil(() => MainMenu.Instance.m_MenuMode == UIMainMenu.MENU_MODE.ETC_MENU && MainMenu.Instance.IsMenuChangeEnable(), "the Etc menu");
			h.Play("click:m_ButtonToYorishiroTree,scene:YorishiroTree");
			h.RunUntil(() => YorishiroTreeData.GetInstance() != null && YorishiroTreeData.GetInstance().m_Tree != null && Idle()
				&& !UnityEngine.Object.FindObjectOfType<YorishiroTreeUIManager>().IsUIMaskEnable(), "the tree");
			Assert.Contains("spirits_login 1000", h.TakeServerLog());
		}

		/// <summary>A new start of the program on the same data, into the main menu.</summary>
		public static void Restart(GameHarness h)
		{
			h.Restart();
			h.Play("wait:60,tap,scene:MainMenu");
			h.RunUntil(() => UIMenuCtrl.m_Initialized && MainMenu.Instance.m_MenuMode != UIMainMenu.MENU_MODE.LOGIN && MainMenu.Instance.IsMenuChangeEnable()
				&& ComManager.IsEnd(), "the main menu");
		}

		/// <summary>The workshop's spirit (recipe 1), after the steps before: its instance id.</summary>
		public static ulong MakeSpirit(GameHarness h, string before)
		{
			YorishiroTreeData data = YorishiroTreeData.GetInstance();
			int count = data.m_Spirits.Count;
			h.Play(before + ",click:YorishiroTreeUIManager/UIButtonMenu,click:YorishiroTreeUIManager/UIButtonFactory,click:UIDialogChibiFactory/m_CreateBtnCollider");
			h.RunUntil(() => data.m_Spirits.Count > count && Idle(), "the spirit made");
			ulong spirit = data.m_AddSpiritsInstanceID;
			h.RunUntil(() => Chibi(spirit) != null, "the spirit on the tree");
			return spirit;
		}

		/// <summary>Whether the object PATH ("root/child/..."; the root active) is shown.</summary>
		public static bool Shown(string path)
		{
			int slash = path.IndexOf('/');
			return GameObject.Find(path.Substring(0, slash)).transform.Find(path.Substring(slash + 1)).gameObject.activeSelf;
		}

		/// <summary>No request of the tree on its way.</summary>
		public static bool Idle()
		{
			return ComManager.IsEnd() && !SceneYorishiroTree.IsRequesting();
		}

		/// <summary>The text of the help page on screen (the one in the middle).</summary>
		public static string HelpPage()
		{
			foreach (UILabel label in GameObject.Find("UIDialogYTHelp/m_FlickPanel").GetComponentsInChildren<UILabel>())
			{
				if (label.gameObject.activeInHierarchy && label.transform.localPosition.x == 0f) return label.text;
			}
			return null;
		}

		/// <summary>A tree call of the player straight on the server: its result.</summary>
		public static JsonObject Server(GameHarness h, string session, string api, JsonObject request)
		{
			JsonObject reply = h.Api(api, request, session);
			Assert.True((int)reply["code"] == 0x1000, api + " answered " + reply.ToJsonString());
			return (JsonObject)reply["result"];
		}

		/// <summary>The tree the server keeps for the game's player (a login that sends no view of its own).</summary>
		public static JsonObject ServerTree(GameHarness h)
		{
			return Server(h, h.ServerSession(), "spirits_login", new JsonObject());
		}

		/// <summary>The scene's spirit of the instance id, or null.</summary>
		public static ChibiAI Chibi(ulong id)
		{
			foreach (ChibiAI ai in UnityEngine.Object.FindObjectsOfType<ChibiAI>())
			{
				if (ai.GetChibiInstanceID() == id) return ai;
			}
			return null;
		}
	}
}
