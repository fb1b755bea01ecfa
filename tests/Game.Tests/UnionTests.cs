using System.Collections.Generic;
using System.Globalization;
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
				// The base: the tutorial's rare gacha unit (of fire, water or light); the materials: two units of the friend
				// gacha's ten draws (of no attribute, or dark), which share no attribute with it (no great fusion).
				h.NewPlayer();
				List<MasterDataRTD.UnitData> got = UnitKit.TenDraws(h, UnitKit.FriendTen);
				MasterDataRTD.UnitData baseUnit = ClientData.m_PlayerUnits.Find(u => u.unit_id > 20000 && u.unit_id <= 20003);
				ulong[] materials = { got[0].instance_id, got[1].instance_id };
				// Each material gives its union points times its level; the price is the base's level x its cost per material.
				int exp = got[0].master.union_pt * got[0].level + got[1].master.union_pt * got[1].level;
				int price = baseUnit.level * baseUnit.master.cost * 2;
				int money = ClientData.m_ComPlayerData.game_money;
				UnitKit.UnitMenu(h);
				// The fusion's tips of the first visits are closed as they come.
				UnitKit.Open<MMUnitUnionBase>(h, "click:Button_02,click:DialogButton1/ButtonOK");
				MMUnitUnion union = UnitKit.Open<MMUnitUnion>(h, "click:" + UnitKit.Row(baseUnit) + ",click:Button_sele_fav,click:DialogButton1/ButtonOK");
				Assert.Same(baseUnit, MMUnitUnion.m_BaseUnit);
				UnitKit.Open<MMUnitUnionList>(h, "click:unitIcon0,click:DialogButton1/ButtonOK");
				UnitKit.Open<MMUnitUnion>(h, "click:" + UnitKit.Row(got[0]) + ",click:" + UnitKit.Row(got[1]) + ",click:Button_decide");
				Assert.Equal(exp.ToString("#,0", CultureInfo.InvariantCulture), union.m_LabelTotalExp.text);
				Assert.Equal(price.ToString(), union.m_LabelPrice.text);
				h.TakeServerLog();

				h.Play("click:m_BtnGo");
				Assert.Equal(new List<string> { "compose_unit 1000" }, UnitKit.Served(h, "compose_unit"));
				h.RunUntil(() => union.menuActive, "the fusion's end");

				// Level n is finished at exp_base x (1 + ... + n): with exp_base 15, 510 exp reach level 8 (420) on the way to 9 (540).
				int level = 1;
				while (exp >= baseUnit.master.exp_base * level * (level + 1) / 2) level++;
				Assert.Equal(level, baseUnit.level);
				Assert.Equal(exp, baseUnit.total_exp);
				Assert.Equal(money - price, ClientData.m_ComPlayerData.game_money);
				foreach (ulong m in materials) Assert.DoesNotContain(ClientData.m_PlayerUnits, u => u.instance_id == m);
				Assert.Null(union.m_UnitPanels[0].unit);
				JsonObject player;
				JsonObject held = UnitKit.Held(h, out player);
				Assert.Equal(exp, (int)UnitKit.HeldUnit(held, baseUnit.instance_id)["total_exp"]);
				foreach (ulong m in materials) Assert.Null(UnitKit.HeldUnit(held, m));
				Assert.Equal(ClientData.m_ComPlayerData.game_money, (int)player["game_money"]);
			}
		}
	}
}
