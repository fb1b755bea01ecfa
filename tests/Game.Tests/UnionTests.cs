using System.Collections.Generic;
using System.Text.Json.Nodes;
using CommunicationRTD;
using Xunit;

namespace Game.Tests
{
	// Fusion: the base chosen on MMUnitUnionBase, the materials on MMUnitUnionList, sent from MMUnitUnion.
	public class UnionTests
	{
		[Fact]
		public void TheUnionScreenAddsTheMaterialsExpToTheBaseAndTakesTheMaterials()
		{
			using (GameHarness h = new GameHarness())
			{
				h.NewUser();
				UnitKit.MainMenuWith(h, typeof(MMUnitUnionBase), typeof(MMUnitUnionList));
				List<MasterDataRTD.UnitData> got = UnitKit.Give(h, 20001, 1, 30001, 1, 30002, 1);
				MasterDataRTD.UnitData baseUnit = got[0];
				ulong[] materials = { got[1].instance_id, got[2].instance_id };
				int money = ClientData.m_ComPlayerData.game_money;
				h.TakeServerLog();

				// Unit menu, fusion: the base, then two materials on the list.
				MainMenu.Instance.ClickTabbar_Unit();
				MMUnitMenu menu = UnitKit.Screen<MMUnitMenu>();
				h.RunUntil(() => menu.menuActive, "the unit menu");
				UnitKit.Press(menu, "Button_02");
				MMUnitUnionBase bases = UnitKit.Screen<MMUnitUnionBase>();
				h.RunUntil(() => bases.menuActive, "the base list");
				UnitKit.Tap(bases, baseUnit);
				h.RunFrames(2);
				UnitKit.Press(MainMenu.Instance.m_DialogUnitMenu, "Button_sele_fav");
				MMUnitUnion union = UnitKit.Screen<MMUnitUnion>();
				h.RunUntil(() => union.menuActive, "the fusion screen");
				Assert.Same(baseUnit, MMUnitUnion.m_BaseUnit);
				UnitKit.Press(union, "unitIcon0");
				MMUnitUnionList list = UnitKit.Screen<MMUnitUnionList>();
				h.RunUntil(() => list.menuActive, "the material list");
				UnitKit.Tap(list, got[1]);
				h.RunFrames(2);
				UnitKit.Tap(list, got[2]);
				h.RunFrames(2);
				list.LetsCombine();
				h.RunUntil(() => union.menuActive, "the fusion screen with the materials");
				Assert.Equal("510", union.m_LabelTotalExp.text);
				// The price: base level 1 x cost 5 x 2 materials.
				Assert.Equal("10", union.m_LabelPrice.text);

				union.ClickGo();
				h.RunUntil(() => union.menuActive && ComManager.IsEnd(), "the fusion's end");
				Assert.Equal(new List<string> { "compose_unit 1000" }, h.TakeServerLog());

				// Fire Drake (exp_base 15): 510 exp reach level 8 (15 x 28 = 420) on the way to 9 (540).
				Assert.Equal(510, ComManager.m_ComposeUnitResultExp);
				Assert.Equal(8, baseUnit.level);
				Assert.Equal(510, baseUnit.total_exp);
				Assert.Equal(money - 10, ClientData.m_ComPlayerData.game_money);
				foreach (ulong m in materials) Assert.DoesNotContain(ClientData.m_PlayerUnits, u => u.instance_id == m);
				Assert.Null(union.m_UnitPanels[0].unit);

				JsonObject player;
				JsonObject held = UnitKit.Held(h, out player);
				Assert.Equal(8, (int)UnitKit.HeldUnit(held, baseUnit.instance_id)["level"]);
				Assert.Equal(510, (int)UnitKit.HeldUnit(held, baseUnit.instance_id)["total_exp"]);
				foreach (ulong m in materials) Assert.Null(UnitKit.HeldUnit(held, m));
				Assert.Equal(ClientData.m_ComPlayerData.game_money, (int)player["game_money"]);
			}
		}
	}
}
