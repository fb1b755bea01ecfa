using System;
using System.Collections.Generic;
using System.Text.Json.Nodes;
using CommunicationRTD;
using MasterDataRTD;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	// The tree of spirits (scene YorishiroTree): each request from the scene's own code path (its dialogs, the tree's
	// and the spirits' managers), checking the tree the server keeps and the one the scene shows.
	public class TreeTests
	{
		[Fact]
		public void EnteringTheTreeShowsTheTreeTheServerKeeps()
		{
			using (GameHarness h = new GameHarness())
			{
				ulong spirit = 0;
				TreeSteps.Enter(h, s =>
				{
					TreeSteps.Server(h, s, "spirits_add_nuts", new JsonObject { ["add_nuts"] = TreeSteps.Nuts(1, 5) });
					spirit = (ulong)TreeSteps.Server(h, s, "spirits_add", new JsonObject { ["spirits_add_id"] = 1 })["add_spirits_instance_id"];
				});

				Assert.Equal(new List<string> { "spirits_login 1000" }, h.TakeServerLog());
				YorishiroTreeData data = YorishiroTreeData.GetInstance();
				Assert.Equal(1, data.GetTreeLevel());
				Assert.Equal(spirit, Assert.Single(data.m_Spirits).instance_id);
				Assert.Equal(2, data.GetHaveFruit(1));
				Assert.NotNull(TreeSteps.Chibi(spirit));
				JsonObject server = TreeSteps.ServerTree(h);
				Assert.Equal(spirit, (ulong)Assert.Single((JsonArray)server["spirits"])["instance_id"]);
				Assert.Equal(2, (int)Assert.Single((JsonArray)server["nuts"])["num"]);
			}
		}

		[Fact]
		public void TheFactoryMakesASpiritFromTheNuts()
		{
			using (GameHarness h = new GameHarness())
			{
				TreeSteps.Enter(h, s => TreeSteps.Server(h, s, "spirits_add_nuts", new JsonObject { ["add_nuts"] = TreeSteps.Nuts(1, 4) }));
				h.TakeServerLog();
				UIDialogChibiFactory factory = UnityEngine.Object.FindObjectOfType<YorishiroTreeUIManager>().GetComponentInChildren<UIDialogChibiFactory>(true);

				UnityEngine.Object.FindObjectOfType<YorishiroTreeUIManager>().OnButton_UIButtonFactory();
				h.RunUntil(() => factory.IsStatus() == UIDialogBase.eDialogState.SHOW, "the factory");
				factory.OnButton_Create();
				h.RunUntil(() => factory.IsEnd() && ComManager.IsEnd() && !SceneYorishiroTree.IsRequesting(), "the spirit made");

				// Recipe 1 takes 3 of nuts 1.
				Assert.Equal(new List<string> { "spirits_add 1000" }, h.TakeServerLog());
				YorishiroTreeData data = YorishiroTreeData.GetInstance();
				ulong spirit = Assert.Single(data.m_Spirits).instance_id;
				Assert.Equal(spirit, data.m_AddSpiritsInstanceID);
				Assert.Equal(1, data.GetHaveFruit(1));
				Assert.NotNull(TreeSteps.Chibi(spirit));
				JsonObject server = TreeSteps.ServerTree(h);
				Assert.Equal(spirit, (ulong)Assert.Single((JsonArray)server["spirits"])["instance_id"]);
				Assert.Equal(1, (int)Assert.Single((JsonArray)server["nuts"])["num"]);
			}
		}

		[Fact]
		public void TheFactoryMakesNothingWithTooFewNuts()
		{
			using (GameHarness h = new GameHarness())
			{
				TreeSteps.Enter(h, s => TreeSteps.Server(h, s, "spirits_add_nuts", new JsonObject { ["add_nuts"] = TreeSteps.Nuts(1, 2) }));
				h.TakeServerLog();
				UIDialogChibiFactory factory = UnityEngine.Object.FindObjectOfType<YorishiroTreeUIManager>().GetComponentInChildren<UIDialogChibiFactory>(true);

				UnityEngine.Object.FindObjectOfType<YorishiroTreeUIManager>().OnButton_UIButtonFactory();
				h.RunUntil(() => factory.IsStatus() == UIDialogBase.eDialogState.SHOW, "the factory");
				factory.OnButton_Create();
				h.RunFrames(60);

				Assert.Equal(UIDialogBase.eDialogState.SHOW, factory.IsStatus());
				Assert.Empty(h.TakeServerLog());
				Assert.Empty(YorishiroTreeData.GetInstance().m_Spirits);
				Assert.Equal(2, YorishiroTreeData.GetInstance().GetHaveFruit(1));
			}
		}

		[Fact]
		public void PickedNutsAreSentAndCounted()
		{
			using (GameHarness h = new GameHarness())
			{
				// The tree's clock stands 1300 s back: two nuts (600 s each) have grown, from the nut queue (1, then 2).
				long back = DateTimeOffset.UtcNow.ToUnixTimeSeconds() - 1300;
				TreeSteps.Enter(h, s => TreeSteps.Server(h, s, "spirits_login", new JsonObject { ["tree"] = new JsonObject { ["create_nuts_index"] = 0, ["last_create_date"] = back } }));
				h.TakeServerLog();
				YorishiroTreeData data = YorishiroTreeData.GetInstance();
				h.RunUntil(() => data.m_Fruits.Count == 2, "the nuts grown", 10);
				TreeManager tree = Singleton<TreeManager>.GetInstance();

				foreach (StarFruit fruit in UnityEngine.Object.FindObjectsOfType<StarFruit>())
				{
					if (fruit.GetNutsID() != 0) h.RunUntil(() => tree.TouchFruit(fruit), "a nut picked");
				}
				h.RunUntil(() => data.m_Fruits.Count == 0 && data.m_GetNutsList != null && data.m_GetNutsList.Count == 0 && ComManager.IsEnd()
					&& !SceneYorishiroTree.IsRequesting(), "the nuts sent");

				Assert.Equal(new List<string> { "spirits_add_nuts 1000" }, h.TakeServerLog());
				Assert.Equal(1, data.GetHaveFruit(1));
				Assert.Equal(1, data.GetHaveFruit(2));
				JsonObject server = TreeSteps.ServerTree(h);
				Assert.Empty((JsonArray)server["put_nuts"]);
				Assert.Equal(2, ((JsonArray)server["nuts"]).Count);
				Assert.Equal(2, (int)server["tree"]["create_nuts_index"]);
			}
		}

		[Fact]
		public void TheTreeGrowsALevelWithTheUnitsItAsksFor()
		{
			using (GameHarness h = new GameHarness())
			{
				ulong unit = 0;
				TreeSteps.Enter(h, s =>
				{
					// A spirit harvested before: the unit level 2 asks for (20001).
					TreeSteps.Server(h, s, "spirits_add_nuts", new JsonObject { ["add_nuts"] = TreeSteps.Nuts(1, 3) });
					ulong spirit = (ulong)TreeSteps.Server(h, s, "spirits_add", new JsonObject { ["spirits_add_id"] = 1 })["add_spirits_instance_id"];
					TreeSteps.Server(h, s, "spirits_convert", new JsonObject { ["convert_spirits"] = new JsonObject { ["instance_id"] = spirit }, ["convert_unit_id"] = 20001 });
				});
				h.TakeServerLog();
				unit = ClientData.m_PlayerUnits.Find(u => u.unit_id == 20001).instance_id;
				SceneYorishiroTree scene = UnityEngine.Object.FindObjectOfType<SceneYorishiroTree>();
				UIDialogYTPlayerInfo info = scene.GetComponentInChildren<UIDialogYTPlayerInfo>(true);

				h.RunUntil(() => { scene.OnTouch_UIButtonPlayerInfo(); return info.IsStatus() == UIDialogBase.eDialogState.SHOW; }, "the player info");
				info.OnButton_TreeLvUp();
				h.RunUntil(() => SceneYorishiroTree.IsLevelupEnd(), "the level-up");

				Assert.Equal(new List<string> { "spirits_tree_levelup 1000" }, h.TakeServerLog());
				Assert.Equal(2, YorishiroTreeData.GetInstance().GetTreeLevel());
				Assert.DoesNotContain(ClientData.m_PlayerUnits, u => u.instance_id == unit);
				Assert.Equal(2, (int)TreeSteps.ServerTree(h)["tree"]["level"]);
				JsonArray units = (JsonArray)h.Api("get_units", new JsonObject(), h.ServerSession())["result"]["units"];
				Assert.DoesNotContain(units, u => (ulong)u["instance_id"] == unit);
			}
		}

		[Fact]
		public void ASpiritTakesTheCommandFromItsStatus()
		{
			using (GameHarness h = new GameHarness())
			{
				ulong spirit = TreeSteps.EnterWithSpirit(h);
				ChibiAI ai = TreeSteps.Chibi(spirit);
				UIDialogChibiStatus status = UnityEngine.Object.FindObjectOfType<YorishiroTreeUIManager>().GetComponentInChildren<UIDialogChibiStatus>(true);
				UIButtonYTStatusAction play = status.GetComponentInChildren<UIButtonYTStatusAction>(true);

				h.RunUntil(() => UnityEngine.Object.FindObjectOfType<YorishiroTreeUIManager>().OpenChibishiroStatus(ai), "the spirit touched");
				h.RunUntil(() => status.IsStatus() == UIDialogBase.eDialogState.SHOW, "its status");
				status.OnButton_Action(play.gameObject);
				h.RunUntil(() => status.IsEnd() && ComManager.IsEnd() && !SceneYorishiroTree.IsRequesting(), "the command sent");

				// A spirit of little energy plays at level 1 (action 101).
				Assert.Equal(new List<string> { "spirits_command 1000" }, h.TakeServerLog());
				Assert.Equal(101u, ai.GetInstructAction());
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
				ulong spirit = TreeSteps.EnterWithSpirit(h);
				ChibiAI ai = TreeSteps.Chibi(spirit);
				YorishiroTreeUIManager ui = UnityEngine.Object.FindObjectOfType<YorishiroTreeUIManager>();
				UIDialogChibiStatus status = ui.GetComponentInChildren<UIDialogChibiStatus>(true);
				UIDialogChibiHarvestDetail detail = UnityEngine.Object.FindObjectOfType<UIDialogChibiHarvestDetail>();
				int units = ClientData.m_PlayerUnits.Count;

				h.RunUntil(() => ui.OpenChibishiroStatus(ai), "the spirit touched");
				h.RunUntil(() => status.IsStatus() == UIDialogBase.eDialogState.SHOW, "its status");
				status.OnButton_ChibiHarvest();
				h.RunUntil(() => detail.IsStatus() == UIDialogBase.eDialogState.SHOW, "the harvest detail");
				detail.OnButton_Harvest();
				h.RunUntil(() => ComManager.IsEnd() && !SceneYorishiroTree.IsRequesting() && TreeSteps.Chibi(spirit) == null, "the harvest");

				// The spirit's parameters (all 0) make the collection's first unit.
				Assert.Equal(new List<string> { "spirits_convert 1000" }, h.TakeServerLog());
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
		public void ASpiritAtTheEndOfItsLifeDies()
		{
			using (GameHarness h = new GameHarness())
			{
				// One second of life left. The spirit's clock is the device's, so frames alone don't age it: the test lets real time
				// pass between frames (ten seconds at most).
				ulong spirit = TreeSteps.EnterWithSpirit(h, 1);
				ChibiAI ai = TreeSteps.Chibi(spirit);

				Func<bool> dead = () => ai.IsGrave() && ComManager.IsEnd() && !SceneYorishiroTree.IsRequesting();
				for (int i = 0; i < 500 && !dead(); i++)
				{
					h.RunFrames(1);
					System.Threading.Thread.Sleep(20);
				}
				h.RunUntil(dead, "the spirit's death", 1);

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
				h.RunFrames(5);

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
				ulong spirit = TreeSteps.EnterWithSpirit(h, 0, new JsonObject { ["energy"] = energy, ["intelli"] = intelli, ["luck"] = luck });
				ChibiAI ai = TreeSteps.Chibi(spirit);

				Assert.Equal(action, ai.GetExecutableAction(kind));
				Assert.Equal(unit, ai.GetConvertUnitID());
			}
		}
	}

	/// <summary>Steps of the tree tests: the tree entered from the main menu, the server's tree, the scene's spirits.</summary>
	static class TreeSteps
	{
		/// <summary>
		/// A player past the tutorial who has been at the tree before (setup() shapes the server's tree with the player's
		/// session) enters the tree from the main menu as its menu does; ends when the scene has logged in to the tree and
		/// is idle. The tree's tables are the server's, loaded through the game's master loader (see the report: the
		/// shipped ones lack the fields the tree reads).
		/// </summary>
		public static void Enter(GameHarness h, Action<string> setup = null)
		{
			SocialSteps.ToMainMenu(h, id =>
			{
				string session = h.ServerSession();
				for (MASTERDB t = MASTERDB.SPIRITS_TREE; t <= MASTERDB.SPIRITS_TREE_NUTS_QUEUE; t++)
				{
					JsonObject reply = h.Api("get_master", new JsonObject { ["get_data_list"] = new JsonArray(new JsonObject { ["type"] = (int)t, ["hash"] = "0" }) }, session);
					ClientData.SaveMasterData(t, reply.ToJsonString(), null, false);
				}
				Server(h, session, "spirits_login", new JsonObject());
				if (setup != null) setup(session);
			});
			// The device has shown the tree's help before.
			SaveDataManager.m_YTData.m_YTTutorial = false;
			SceneYorishiroTree.SetLoginType(SceneYorishiroTree.eLoginType.MAIN_MENU);
			SceneManager.ChangeScene(GlobalDefines.SCENE_INDEX.YORISHIRO_TREE, false);
			h.RunUntil(() => Application.loadedLevelName == "YorishiroTree" && YorishiroTreeData.GetInstance() != null
				&& YorishiroTreeData.GetInstance().m_Tree != null && ComManager.IsEnd() && !SceneYorishiroTree.IsRequesting()
				&& ResidentManager.Instance.isEffectEnd, "the tree");
		}

		/// <summary>
		/// The tree entered with one spirit (made on the server; with lifeTime seconds of life if not 0 and the parameters
		/// given, as a client's view the server takes over): its instance id.
		/// </summary>
		public static ulong EnterWithSpirit(GameHarness h, long lifeTime = 0, JsonObject param = null)
		{
			ulong spirit = 0;
			Enter(h, s =>
			{
				Server(h, s, "spirits_add_nuts", new JsonObject { ["add_nuts"] = Nuts(1, 3) });
				spirit = (ulong)Server(h, s, "spirits_add", new JsonObject { ["spirits_add_id"] = 1 })["add_spirits_instance_id"];
				if (lifeTime != 0 || param != null)
				{
					JsonObject view = param ?? new JsonObject();
					view["instance_id"] = spirit;
					view["status"] = 1;
					view["life_time"] = lifeTime != 0 ? lifeTime : 7 * 24 * 3600;
					Server(h, s, "spirits_login", new JsonObject { ["spirits"] = new JsonArray(view) });
				}
			});
			h.TakeServerLog();
			return spirit;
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

		public static JsonArray Nuts(uint nutsId, int num)
		{
			return new JsonArray(new JsonObject { ["nuts_id"] = nutsId, ["num"] = num, ["pos_id"] = 0 });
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
