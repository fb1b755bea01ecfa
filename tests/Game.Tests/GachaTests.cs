using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;
using CommunicationRTD;
using MasterDataRTD;
using UnityEngine;
using Xunit;
using MENU_MODE = UIMainMenu.MENU_MODE;

namespace Game.Tests
{
	// Jobs of the gacha on MMGachaMenu and MMGachaCommon: a draw bought with quartz, one with friend points (buy_gacha), ten
	// with friend points shown on Dialog_GetUnits (buy_gacha_special), the drawn units in the unit list at once; ten refused
	// for too few quartz, whose "buy" leads to the quartz shop; the rules the client picks a gacha by.
	public class GachaTests
	{
		const int FriendGacha = 1, RareGacha = 2, RareGacha10 = 3, PastGacha = 4, FriendGacha10 = 5;
		static readonly int[] RareUnits = { 20001, 20002, 20003, 20004 };
		static readonly int[] FriendUnits = { 30001, 30002, 20004 };

		static JsonArray ServerUnits(GameHarness h)
		{
			return (JsonArray)ShopSteps.ServerCall(h, "get_units")["result"]["units"];
		}

		/// <summary>The unit list opened from the unit tab: each drawn unit has its row there (m_UnitList/m_Default/NNN).</summary>
		static void InUnitList(GameHarness h, IEnumerable<UnitData> drawn)
		{
			UnitKit.UnitMenu(h);
			UnitKit.Open<MMUnitView>(h, "click:Button_07");
			foreach (UnitData u in drawn)
			{
				GameObject row = GameObject.Find(UnitKit.Row(u));
				Assert.True(row != null, "no row of the drawn unit " + u.unit_id);
				Assert.Equal(u.instance_id, row.GetComponent<UnitPanel>().unit.instance_id);
			}
		}

		[Fact]
		public void ADrawForQuartzAndOneForFriendPointsBringTheirUnits()
		{
			using (GameHarness h = new GameHarness())
			{
				h.NewPlayer();
				int quartz = ClientData.m_ComPlayerData.total_paid_point, points = ClientData.m_ComPlayerData.friend_point;
				GachaItemMaster rare = ClientData.GetGachaItemMasterRecordByID(RareGacha);
				GachaItemMaster friend = ClientData.GetGachaItemMasterRecordByID(FriendGacha);
				UnitKit.GachaMenu(h);
				h.TakeServerLog();

				// The rare gacha: its confirmation, then a touch (once its prompt shows, after the fade) draws the book; the new
				// unit's detail ends the show.
				h.Play("click:m_ButtonOriginal_05,click:DialogButton1T3/ButtonOK");
				Assert.Equal(new List<string> { "buy_gacha 1000" }, UnitKit.Served(h, "buy_gacha"));
				UnitData got = Assert.Single(Assert.Single(ClientData.m_GachaGetUnits).m_GetUnits);
				UnitKit.Open<MMUnitDetail>(h, "wait:60,tap");
				Assert.Equal(got.master.name, ShopSteps.Screen<MMUnitDetail>().m_LabelUnitName.text);
				Assert.Contains(got.unit_id, RareUnits);
				Assert.Equal(quartz - rare.price, ClientData.m_ComPlayerData.total_paid_point);

				// The friend gacha: its points' dialog offers one draw (OK) or ten, then the confirmation and the crane's start.
				UnitKit.GachaMenu(h);
				h.Play("click:m_ButtonOriginal_00,click:DialogButton2/ButtonOK,click:DialogButton1T3/ButtonOK");
				Assert.Equal("buy_gacha 1000", Assert.Single(UnitKit.Served(h, "buy_gacha"), l => l.StartsWith("buy_gacha")));
				UnitData second = Assert.Single(Assert.Single(ClientData.m_GachaGetUnits).m_GetUnits);
				UnitKit.Open<MMUnitDetail>(h, "click:Button_start");
				Assert.Contains(second.unit_id, FriendUnits);
				Assert.Equal(points - friend.price, ClientData.m_ComPlayerData.friend_point);

				// The server holds both units, by the instances the client was shown, and took the quartz and the points.
				JsonObject user = ShopSteps.ServerUser(h);
				Assert.Equal(quartz - rare.price, (int)user["total_paid_point"]);
				Assert.Equal(points - friend.price, (int)user["friend_point"]);
				List<ulong> held = ServerUnits(h).Select(u => (ulong)u["instance_id"]).ToList();
				Assert.Contains(got.instance_id, held);
				Assert.Contains(second.instance_id, held);
				// The unit list at once, without a new start, shows both.
				InUnitList(h, new[] { got, second });
			}
		}

		[Fact]
		public void TenDrawsForFriendPointsShowTheirUnitsOnTheGetUnitsDialog()
		{
			using (GameHarness h = new GameHarness())
			{
				h.NewPlayer();
				int points = ClientData.m_ComPlayerData.friend_point;
				UnitKit.GachaMenu(h);
				h.TakeServerLog();

				// The points' dialog offers one draw (OK) or ten (its other button); then the confirmation and the crane.
				h.Play("click:m_ButtonOriginal_00,click:DialogButton2/ButtonCancel,click:DialogButton1T3/ButtonOK");
				Assert.Equal("buy_gacha_special 1000", Assert.Single(UnitKit.Served(h, "buy_gacha_special"), l => l.StartsWith("buy_")));
				UnitData[] ten = Assert.Single(ClientData.m_GachaGetUnits).m_GetUnits;
				Assert.Equal(10, ten.Length);
				Assert.All(ten, u => Assert.Contains(u.unit_id, FriendUnits));
				// The books open one by one; a unit new to the player shows its detail first, which a touch closes.
				h.Play("click:Button_start");
				GameObject ok = null;
				h.RunUntil(() =>
				{
					if (MainMenu.Instance.m_MenuMode == MENU_MODE.UNIT_DETAIL && ShopSteps.Screen<MMUnitDetail>().menuActive) h.Play("click:m_Bg");
					ok = GameObject.Find("m_Dialog_GetUnits/ButtonOK");
					return ok != null;
				}, "the get units dialog's OK");
				Assert.Equal(10, Array.FindAll(ShopSteps.Screen<MMGachaCommon>().GetComponentsInChildren<SellUnitIcon>(), i => i.gameObject.activeInHierarchy).Length);
				h.Play("click:m_Dialog_GetUnits/ButtonOK,click:DialogButton1/ButtonOK");
				Assert.Equal(points - ClientData.GetGachaItemMasterRecordByID(FriendGacha10).price, ClientData.m_ComPlayerData.friend_point);
				List<ulong> held = ServerUnits(h).Select(u => (ulong)u["instance_id"]).ToList();
				Assert.All(ten, u => Assert.Contains(u.instance_id, held));
				InUnitList(h, ten);
			}
		}

		/// <summary>
		/// The first run's result: the book of a unit new to the player opens on the gacha's screen (MMGachaCommon), then the
		/// unit's detail, whose touch leads back to the result.
		/// </summary>
		[Fact]
		public void AQuestsNewUnitIsShownOnTheGachaScreenAndTheResultGoesOn()
		{
			using (GameHarness h = new GameHarness())
			{
				h.Play(GameHarness.FirstRun, 9000);
				h.RunUntil(() =>
				{
					if (MainMenu.Instance.m_MenuMode == MENU_MODE.QUEST_RESULT) h.Play("tap,wait:20");
					return MainMenu.Instance.m_MenuMode == MENU_MODE.UNIT_DETAIL && ShopSteps.Screen<MMUnitDetail>().menuActive;
				}, "the new unit's detail");
				Assert.Equal(MENU_MODE.GACHA_COMMON, MainMenu.m_BackMode);
				Assert.True(MMGachaCommon.RESULT_MODE);
				h.Play("click:m_Bg");
				h.RunUntil(() => MainMenu.Instance.m_MenuMode == MENU_MODE.QUEST_RESULT, "the result again");
			}
		}

		[Fact]
		public void TenDrawsForTooFewQuartzAreRefusedAndTheirBuyButtonLeadsToTheQuartzShop()
		{
			using (GameHarness h = new GameHarness())
			{
				h.NewPlayer();
				int quartz = ClientData.m_ComPlayerData.total_paid_point;
				Assert.True(ClientData.GetGachaItemMasterRecordByID(RareGacha10).price > quartz);
				GachaGetUnitDatas[] shown = ClientData.m_GachaGetUnits;
				UnitKit.GachaMenu(h);
				h.TakeServerLog();

				// The menu's buttons: _00 the friend gacha, _05 the rare gacha, _06 its ten draws.
				h.Play("click:m_ButtonOriginal_06");
				h.RunUntil(() => GameHarness.Shown(DlgType.Button1) != null, "the refusal");
				Assert.Equal(MENU_MODE.GACHA_COMMON, MainMenu.Instance.m_MenuMode);
				h.RunFrames(30);
				Assert.DoesNotContain(h.TakeServerLog(), l => l.StartsWith("buy_gacha"));
				Assert.Same(shown, ClientData.m_GachaGetUnits);
				Assert.Equal(quartz, ClientData.m_ComPlayerData.total_paid_point);
				Assert.Equal(quartz, (int)ShopSteps.ServerUser(h)["total_paid_point"]);

				// The refusal's "buy" opens the quartz shop; the menu then takes the next tab.
				h.Play("click:DialogButton1/ButtonOK");
				MMShopQuartz shop = ShopSteps.Screen<MMShopQuartz>();
				h.RunUntil(() => MainMenu.Instance.m_MenuMode == MENU_MODE.SHOP_QUARTZ && shop.menuActive && ComManager.IsEnd(), "the quartz shop");
				Assert.Contains("get_product_list 1000", h.TakeServerLog());
				UnitKit.UnitMenu(h);
				Assert.Equal(MENU_MODE.UNIT_MENU, MainMenu.Instance.m_MenuMode);
			}
		}

		[Theory]
		[InlineData(1, 0, 1)]
		[InlineData(1, 1, FriendGacha10)]
		[InlineData(2, 0, RareGacha)]
		[InlineData(2, 1, RareGacha10)]
		[InlineData(3, -1, 0)]
		public void TheClientPicksTheOpenGachaOfAKindAndCount(int itemType, int countType, int expectedId)
		{
			using (GameHarness h = new GameHarness())
			{
				ShopSteps.ToMainMenu(h);
				GachaItemMaster picked = ClientData.GetGachaItemMasterRecord(itemType, countType);
				Assert.Equal(expectedId, picked == null ? 0 : picked.id);
			}
		}

		[Fact]
		public void AGachaPastItsPeriodIsClosedOnBothSides()
		{
			using (GameHarness h = new GameHarness())
			{
				ShopSteps.ToMainMenu(h);
				GachaItemMaster past = ClientData.GetGachaItemMasterRecordByID(PastGacha);
				Assert.False(ClientData.CheckGachaOpen(past));
				GachaGetUnitDatas[] shown = ClientData.m_GachaGetUnits;

				Assert.Equal(PROC_CODE.GACHA_OUT_OF_PERIOD, h.Run(ComManager.Instance.BuyGacha(past.id)));
				Assert.Null(GameHarness.Shown(DlgType.NetError));
				Assert.Same(shown, ClientData.m_GachaGetUnits);
				Assert.Equal(10, ClientData.m_ComPlayerData.total_paid_point);
				Assert.Equal(10, (int)ShopSteps.ServerUser(h)["total_paid_point"]);
			}
		}

		[Theory]
		[InlineData(1, 49, 50, false)]
		[InlineData(10, 40, 50, false)]
		[InlineData(10, 41, 50, true)]
		[InlineData(11, 40, 50, true)]
		public void ADrawNeedsRoomInTheUnitBoxForAllItsUnits(int draws, int units, int maxUnit, bool full)
		{
			ClientData.m_ComPlayerData = new ComPlayerData { max_unit = maxUnit };
			ClientData.m_PlayerUnitsSort = new List<UnitData>();
			for (int i = 0; i < units; i++) ClientData.m_PlayerUnitsSort.Add(new UnitData());
			try
			{
				Assert.Equal(full, MMUnitOver.CheckUnitLimit(draws));
			}
			finally
			{
				ClientData.m_PlayerUnitsSort = null;
				ClientData.m_ComPlayerData = new ComPlayerData();
			}
		}
	}
}
