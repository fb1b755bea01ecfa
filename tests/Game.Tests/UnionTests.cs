using System.Collections.Generic;
using System.Text.Json.Nodes;
using CommunicationRTD;
using Xunit;

namespace Game.Tests
{
	// Fusion: the base chosen on MMUnitUnionBase, the materials on MMUnitUnionList, sent from MMUnitUnion (compose_unit).
	public class UnionTests
	{
		[Fact]
		public void TwoMaterialsFusedIntoABaseGiveItTheirExpAndAreGone()
		{
			using (GameHarness h = new GameHarness())
			{
				h.NewPlayer();
				List<MasterDataRTD.UnitData> got = UnitKit.Give(h, 20001, 1, 30001, 1, 30002, 1);
				MasterDataRTD.UnitData baseUnit = got[0];
				ulong[] materials = { got[1].instance_id, got[2].instance_id };
				int money = ClientData.m_ComPlayerData.game_money;
				UnitKit.UnitMenu(h);
				// The fusion's tips of the first visits are closed as they come.
				UnitKit.Open<MMUnitUnionBase>(h, "click:Button_02,click:DialogButton1/ButtonOK");
				MMUnitUnion union = UnitKit.Open<MMUnitUnion>(h, "click:" + UnitKit.Row(baseUnit) + ",click:Button_sele_fav,click:DialogButton1/ButtonOK");
				Assert.Same(baseUnit, MMUnitUnion.m_BaseUnit);
				UnitKit.Open<MMUnitUnionList>(h, "click:unitIcon0,click:DialogButton1/ButtonOK");
				UnitKit.Open<MMUnitUnion>(h, "click:" + UnitKit.Row(got[1]) + ",click:" + UnitKit.Row(got[2]) + ",click:Button_decide");
				Assert.Equal("510", union.m_LabelTotalExp.text);
				// The price: base level 1 x cost 5 x 2 materials.
				Assert.Equal("10", union.m_LabelPrice.text);
				h.TakeServerLog();

				h.Play("click:m_BtnGo");
				Assert.Equal(new List<string> { "compose_unit 1000" }, UnitKit.Served(h, "compose_unit"));
				h.RunUntil(() => union.menuActive, "the fusion's end");

				// Fire Drake (exp_base 15): 510 exp reach level 8 (15 x 28 = 420) on the way to 9 (540).
				Assert.Equal(8, baseUnit.level);
				Assert.Equal(510, baseUnit.total_exp);
				Assert.Equal(money - 10, ClientData.m_ComPlayerData.game_money);
				foreach (ulong m in materials) Assert.DoesNotContain(ClientData.m_PlayerUnits, u => u.instance_id == m);
				Assert.Null(union.m_UnitPanels[0].unit);
				JsonObject player;
				JsonObject held = UnitKit.Held(h, out player);
				Assert.Equal(510, (int)UnitKit.HeldUnit(held, baseUnit.instance_id)["total_exp"]);
				foreach (ulong m in materials) Assert.Null(UnitKit.HeldUnit(held, m));
				Assert.Equal(ClientData.m_ComPlayerData.game_money, (int)player["game_money"]);
			}
		}
	}
}
