using System.Collections.Generic;
using System.Text.Json.Nodes;
using CommunicationRTD;
using Xunit;

namespace Game.Tests
{
	// Evolution: the base chosen on MMUnitEvoBase (its route on Dialog_EvoRootSelect), the materials on MMUnitEvoList, sent
	// from MMUnitEvo (evolve_unit); the evolved unit is shown on the gacha's screen. Ultimate evolution (ultimate_evolve).
	public class EvolveTests
	{
		/// <summary>A Knight at its last level chosen for evolution: the unit menu, the base and its route.</summary>
		static MMUnitEvo ToEvolution(GameHarness h, MasterDataRTD.UnitData knight)
		{
			UnitKit.UnitMenu(h);
			UnitKit.Open<MMUnitEvoBase>(h, "click:Button_03");
			return UnitKit.Open<MMUnitEvo>(h, "click:" + UnitKit.Row(knight) + ",click:Button_sele_fav,click:m_EvoRootSelectDialog/ButtonSelect");
		}

		[Fact]
		public void AnEvolutionWithoutItsMaterialsIsRefused()
		{
			using (GameHarness h = new GameHarness())
			{
				h.NewPlayer();
				// A Knight at its last level needs 30 evolution points; a Growth Book gives none.
				List<MasterDataRTD.UnitData> got = UnitKit.Give(h, 17264, 20, 30001, 1);
				MMUnitEvo evo = ToEvolution(h, got[0]);
				h.TakeServerLog();

				// No material: there is no go button to press.
				Assert.Null(UnityEngine.GameObject.Find("m_BtnGo"));
				UnitKit.Open<MMUnitEvoList>(h, "click:unitIcon01");
				UnitKit.Open<MMUnitEvo>(h, "click:" + UnitKit.Row(got[1]) + ",click:Button_decide");
				h.Play("click:m_BtnGo,wait:30");
				Assert.Empty(h.TakeServerLog());
				Assert.Equal(17264, ClientData.GetUnitData(got[0].instance_id).unit_id);
				Assert.NotNull(ClientData.GetUnitData(got[1].instance_id));
			}
		}

		[Fact]
		public void EvolvingTakesTheMaterialsAndTheMoneyAndTheUnitBecomesItsNextForm()
		{
			using (GameHarness h = new GameHarness())
			{
				h.NewPlayer();
				// An Evolution Book gives the 30 points a Knight at its last level needs, for 30 x 100 gold.
				List<MasterDataRTD.UnitData> got = UnitKit.Give(h, 17264, 20, 30002, 1);
				MasterDataRTD.UnitData knight = got[0];
				int money = ClientData.m_ComPlayerData.game_money;
				MMUnitEvo evo = ToEvolution(h, knight);
				UnitKit.Open<MMUnitEvoList>(h, "click:unitIcon01");
				UnitKit.Open<MMUnitEvo>(h, "click:" + UnitKit.Row(got[1]) + ",click:Button_decide");
				h.TakeServerLog();

				h.Play("click:m_BtnGo");
				Assert.Equal(new List<string> { "evolve_unit 1000" }, UnitKit.Served(h, "evolve_unit"));
				h.RunUntil(() => MainMenu.Instance.m_MenuMode == UIMainMenu.MENU_MODE.GACHA_COMMON, "the evolved unit's show");
				Assert.Equal(17265, ClientData.GetUnitData(knight.instance_id).unit_id);
				Assert.Equal(1, ClientData.GetUnitData(knight.instance_id).level);
				Assert.Null(ClientData.GetUnitData(got[1].instance_id));
				Assert.Equal(money - 3000, ClientData.m_ComPlayerData.game_money);
				JsonObject player;
				JsonObject held = UnitKit.Held(h, out player);
				Assert.Equal(17265, (int)UnitKit.HeldUnit(held, knight.instance_id)["unit_id"]);
				Assert.Null(UnitKit.HeldUnit(held, got[1].instance_id));
				Assert.Equal(money - 3000, (int)player["game_money"]);

				// The show ends on the unit's detail; a touch on it goes back to the evolution's list.
				UnitKit.Open<MMUnitDetail>(h, "wait:1");
				UnitKit.Open<MMUnitEvoBase>(h, "click:m_Bg");
			}
		}

		[Theory]
		[InlineData(2, 17266)]
		[InlineData(5, 17275)]
		public void AnUltimateEvolutionTakesTheFormOfTheChosenAttribute(int attribute, int form)
		{
			using (GameHarness h = new GameHarness())
			{
				UnitKit.UserWithMaster(h);
				h.Server.SendPresent(ClientData.m_ComPlayerData.user_id, 1, 10000, 0, "gold");
				// A Knight+ at its last level needs 80 points (three Evolution Books) and 8000 gold.
				List<MasterDataRTD.UnitData> got = UnitKit.Present(h, 17265, 40, 30002, 1, 30002, 1, 30002, 1);
				List<ulong> materials = new List<ulong> { got[1].instance_id, got[2].instance_id, got[3].instance_id };

				Assert.Equal(PROC_CODE.OK, h.Run(ComManager.Instance.UltimateEvolve(got[0].instance_id, materials, attribute)));
				Assert.Equal(PROC_CODE.OK, h.Run(ComManager.Instance.GetUnits()));

				Assert.Equal(form, ClientData.GetUnitData(got[0].instance_id).unit_id);
				foreach (ulong m in materials) Assert.Null(ClientData.GetUnitData(m));
				JsonObject player;
				JsonObject held = UnitKit.Held(h, out player);
				Assert.Equal(form, (int)UnitKit.HeldUnit(held, got[0].instance_id)["unit_id"]);
				Assert.Equal(2, ((JsonArray)held["units"]).Count);
				Assert.Equal(3000 + 10000 - 8000, (int)player["game_money"]);
			}
		}
	}
}
