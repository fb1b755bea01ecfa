using System.Collections.Generic;
using System.Globalization;
using System.Text.Json.Nodes;
using CommunicationRTD;
using GameStatusManager;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	// Selling units on MMUnitSell and its Dialog_Sell (sale_unit); the over-the-limit screen that leads there.
	public class SellTests
	{
		[Fact]
		public void TheSellScreenSellsTheChosenUnitsAndLeavesThePartyAndAnEmptyChoiceAlone()
		{
			using (GameHarness h = new GameHarness())
			{
				// The friend gacha's ten draws: two of their units sold, a third left.
				h.NewPlayer();
				List<MasterDataRTD.UnitData> got = UnitKit.TenDraws(h, UnitKit.FriendTen);
				MasterDataRTD.UnitData leader = ClientData.GetUnitData(ClientData.m_PartyInfo.GetLeaderInstanceID());
				int money = ClientData.m_ComPlayerData.game_money;
				UnitKit.UnitMenu(h);
				MMUnitSell sell = UnitKit.Open<MMUnitSell>(h, "click:Button_06");
				h.TakeServerLog();

				// Nothing chosen: the sell button opens no dialog. The leader cannot be chosen.
				h.Play("click:Button_sell,wait:5,click:" + UnitKit.Row(leader) + ",wait:5");
				Assert.False(sell.m_SellDialog.gameObject.activeSelf);
				Assert.Equal("0/10", sell.m_LabelSelectNum.text);

				h.Play("click:" + UnitKit.Row(got[0]) + ",click:" + UnitKit.Row(got[1]) + ",click:Button_sell");
				Assert.Equal("2/10", sell.m_LabelSelectNum.text);
				// Each unit pays its sale price times its level (Growth Book 50, Evolution Book 50, Shadow Cat 500).
				int price = got[0].master.sale * got[0].level + got[1].master.sale * got[1].level;
				Assert.Equal(price.ToString("#,0", CultureInfo.InvariantCulture), sell.m_LabelPrice.text);
				h.Play("click:m_SellDialog/ButtonOK");
				Assert.Equal(new List<string> { "sale_unit 1000" }, UnitKit.Served(h, "sale_unit"));
				h.RunUntil(() => sell.m_LabelSelectNum.text == "0/10", "the list after the sale");

				Assert.Equal(money + price, ClientData.m_ComPlayerData.game_money);
				Assert.Null(ClientData.GetUnitData(got[0].instance_id));
				Assert.Null(ClientData.GetUnitData(got[1].instance_id));
				Assert.NotNull(ClientData.GetUnitData(got[2].instance_id));
				JsonObject player;
				JsonObject held = UnitKit.Held(h, out player);
				Assert.Equal(money + price, (int)player["game_money"]);
				Assert.Equal(ClientData.m_PlayerUnits.Count, ((JsonArray)held["units"]).Count);
				Assert.Null(UnitKit.HeldUnit(held, got[0].instance_id));
				Assert.NotNull(UnitKit.HeldUnit(held, leader.instance_id));
			}
		}

		/// <summary>
		/// A box of three units, full after the tutorial: the book a quest's boss leaves takes it over its limit, and after
		/// the result the main menu opens on the over-the-limit screen (MMUnitOver), whose dialog offers more room, a fusion
		/// or a sale; the sale leads to the sell screen.
		/// </summary>
		[Fact]
		public void ABoxOverItsLimitShowsTheOverScreenWhichLeadsToTheSale()
		{
			using (GameHarness h = new GameHarness("max_unit", 3))
			{
				QuestScreens.EnterBattle(h);
				Assert.Equal(ClientData.m_ComPlayerData.max_unit, ClientData.m_PlayerUnits.Count);
				QuestScreens.Fight(h, () => QuestScreens.InState(GameState.GameStateGameClear));
				h.Play("click:DialogButton1/ButtonOK,scene:MainMenu");
				for (int i = 0; i < 30 && GameObject.Find("m_DialogReward/ButtonOK") == null; i++)
				{
					h.Play((MainMenu.Instance.m_MenuMode == UIMainMenu.MENU_MODE.UNIT_DETAIL ? "click:MMUnitDetail/m_Bg" : "tap") + ",wait:30");
				}
				h.Play("click:m_DialogReward/ButtonOK,click:m_HelpersDialog/ButtonOK,click:m_FriendsDialog/ButtonOK");
				Assert.True(ClientData.m_PlayerUnits.Count > ClientData.m_ComPlayerData.max_unit);
				MMUnitOver over = ShopSteps.Screen<MMUnitOver>();
				h.RunUntil(() => over.menuActive && GameHarness.Shown(DlgType.Button3) != null, "the over-the-limit screen and its dialog");
				UnitKit.Open<MMUnitSell>(h, "click:DialogButton3/Button3");
			}
		}
	}
}
