using System.Collections.Generic;
using System.Text.Json.Nodes;
using CommunicationRTD;
using Xunit;

namespace Game.Tests
{
	// Evolution (evolve_unit) and ultimate evolution (ultimate_evolve) as MMUnitEvo sends them.
	public class EvolveTests
	{
		[Fact]
		public void EvolvingTakesTheMaterialsAndTheMoneyAndTheUnitBecomesItsNextForm()
		{
			using (GameHarness h = new GameHarness())
			{
				UnitKit.UserWithMaster(h);
				// A Knight at its last level; an Evolution Book gives the 30 points it needs, for 30 x 100 gold.
				List<MasterDataRTD.UnitData> got = UnitKit.Give(h, 17264, 20, 30002, 1);
				MasterDataRTD.UnitData knight = got[0];
				Assert.Equal(30, knight.NextEvoPoint());
				int money = ClientData.m_ComPlayerData.game_money;

				Assert.Equal(PROC_CODE.OK, h.Run(ComManager.Instance.EvolveUnit(knight.instance_id, new List<ulong> { got[1].instance_id }, knight.NextEvoPoint())));
				Assert.Equal(PROC_CODE.OK, h.Run(ComManager.Instance.GetUnits()));

				MasterDataRTD.UnitData evolved = ClientData.GetUnitData(knight.instance_id);
				Assert.Equal(17265, evolved.unit_id);
				Assert.Equal(1, evolved.level);
				Assert.Null(ClientData.GetUnitData(got[1].instance_id));
				JsonObject player;
				JsonObject held = UnitKit.Held(h, out player);
				Assert.Equal(17265, (int)UnitKit.HeldUnit(held, knight.instance_id)["unit_id"]);
				Assert.Null(UnitKit.HeldUnit(held, got[1].instance_id));
				Assert.Equal(money - 3000, (int)player["game_money"]);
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
				List<MasterDataRTD.UnitData> got = UnitKit.Give(h, 17265, 40, 30002, 1, 30002, 1, 30002, 1);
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
