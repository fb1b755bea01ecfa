using System.Collections.Generic;
using System.Text.Json.Nodes;
using CommunicationRTD;
using Xunit;

namespace Game.Tests
{
	// Bonus points from crystals (sp_compose_unit), as MMUnitSpComp sends them one at a time.
	public class SpComposeTests
	{
		[Fact]
		public void CrystalsGiveTheirBonusPointsForARisingPriceAndAreUsedUp()
		{
			using (GameHarness h = new GameHarness())
			{
				UnitKit.UserWithMaster(h);
				// A Knight, a Life Crystal and a Power Crystal.
				List<MasterDataRTD.UnitData> got = UnitKit.Present(h, 17264, 1, 30003, 1, 30004, 1);
				MasterDataRTD.UnitData knight = got[0];
				int hp = knight.hp, attack = knight.attack;
				int money = ClientData.m_ComPlayerData.game_money;

				Assert.Equal(PROC_CODE.OK, h.Run(ComManager.Instance.SpComposeUnit(knight.instance_id, got[1].instance_id)));
				Assert.Equal(PROC_CODE.OK, h.Run(ComManager.Instance.SpComposeUnit(knight.instance_id, got[2].instance_id)));
				Assert.Equal(PROC_CODE.OK, h.Run(ComManager.Instance.GetUnits()));

				knight = ClientData.GetUnitData(knight.instance_id);
				Assert.Equal(1, knight.bonus_life);
				Assert.Equal(1, knight.bonus_attack);
				Assert.Equal(2, knight.GetTotalBonus());
				// One point is a step of global parameter 1000 (life 10) or 1001 (attack 5).
				Assert.Equal(hp + 10, knight.hp);
				Assert.Equal(attack + 5, knight.attack);
				Assert.Null(ClientData.GetUnitData(got[1].instance_id));
				Assert.Null(ClientData.GetUnitData(got[2].instance_id));
				JsonObject player;
				JsonObject held = UnitKit.Held(h, out player);
				JsonObject unit = UnitKit.HeldUnit(held, knight.instance_id);
				Assert.Equal(1, (int)unit["bonus_life"]);
				Assert.Equal(1, (int)unit["bonus_attack"]);
				Assert.Equal(2, ((JsonArray)held["units"]).Count);
				// (bonus points + 1) x 1000: 1000, then 2000.
				Assert.Equal(money - 3000, (int)player["game_money"]);
			}
		}
	}
}
