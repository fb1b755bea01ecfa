using System.Collections.Generic;
using System.Text.Json.Nodes;
using CommunicationRTD;
using Xunit;

namespace Game.Tests
{
	// Selling units on MMUnitSell.
	public class SellTests
	{
		[Fact]
		public void TheSellScreenSellsTheChosenUnitsAndLeavesThePartyAndAnEmptyChoiceAlone()
		{
			using (GameHarness h = new GameHarness())
			{
				h.NewUser();
				UnitKit.MainMenuWith(h, typeof(MMUnitSell));
				List<MasterDataRTD.UnitData> got = UnitKit.Give(h, 30001, 1, 20001, 5, 20002, 1);
				MasterDataRTD.UnitData leader = ClientData.GetUnitData(ClientData.m_PartyInfo.GetLeaderInstanceID());
				int money = ClientData.m_ComPlayerData.game_money;
				h.TakeServerLog();

				MainMenu.Instance.ClickTabbar_Unit();
				MMUnitMenu menu = UnitKit.Screen<MMUnitMenu>();
				h.RunUntil(() => menu.menuActive, "the unit menu");
				UnitKit.Press(menu, "Button_06");
				MMUnitSell sell = UnitKit.Screen<MMUnitSell>();
				h.RunUntil(() => sell.menuActive, "the sell screen");

				// Nothing chosen: the sell button opens no dialog. The leader cannot be chosen.
				sell.ClickSell();
				h.RunFrames(5);
				Assert.False(sell.m_SellDialog.gameObject.activeSelf);
				UnitKit.Tap(sell, leader);
				h.RunFrames(2);
				Assert.Equal("0/10", sell.m_LabelSelectNum.text);

				UnitKit.Tap(sell, got[0]);
				h.RunFrames(2);
				UnitKit.Tap(sell, got[1]);
				h.RunFrames(2);
				Assert.Equal("2/10", sell.m_LabelSelectNum.text);
				// Growth Book 50 x level 1, Fire Drake 500 x level 5.
				Assert.Equal("2,550", sell.m_LabelPrice.text);
				sell.ClickSell();
				h.RunUntil(() => sell.m_SellDialog.gameObject.activeSelf, "the confirmation");
				sell.m_SellDialog.ClickOK();
				h.RunUntil(() => ComManager.IsEnd() && sell.m_LabelSelectNum.text == "0/10", "the sale's end");
				Assert.Equal(new List<string> { "sale_unit 1000" }, h.TakeServerLog());

				Assert.Equal(money + 2550, ClientData.m_ComPlayerData.game_money);
				Assert.Equal(new[] { leader.instance_id, got[2].instance_id }, ClientData.m_PlayerUnits.ConvertAll(u => u.instance_id).ToArray());
				JsonObject player;
				JsonObject held = UnitKit.Held(h, out player);
				Assert.Equal(money + 2550, (int)player["game_money"]);
				Assert.Equal(2, ((JsonArray)held["units"]).Count);
				Assert.NotNull(UnitKit.HeldUnit(held, leader.instance_id));
				Assert.NotNull(UnitKit.HeldUnit(held, got[2].instance_id));
			}
		}
	}
}
