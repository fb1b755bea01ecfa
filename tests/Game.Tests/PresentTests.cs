using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;
using CommunicationRTD;
using Xunit;
using static Game.Tests.SocialSteps;
using MENU_MODE = UIMainMenu.MENU_MODE;

namespace Game.Tests
{
	// Presents: a unit sent to a friend (as the friend list's present screen sends it) and the present box.
	public class PresentTests
	{
		static JsonArray ServerPresents(GameHarness h, string session)
		{
			return (JsonArray)h.Api("get_presents", new JsonObject(), session)["result"];
		}

		static List<ulong> ServerUnits(GameHarness h, string session)
		{
			List<ulong> ids = new List<ulong>();
			foreach (JsonNode u in (JsonArray)h.Api("get_units", new JsonObject(), session)["result"]["units"]) ids.Add((ulong)u["instance_id"]);
			return ids;
		}

		[Fact]
		public void AUnitSentToAFriendLandsInTheFriendsPresentBox()
		{
			using (GameHarness h = new GameHarness())
			{
				Other bob = NewOther(h, "Bob");
				uint me = ToMainMenu(h, id =>
				{
					Call(h, bob, "send_friend_request", new JsonObject { ["friend_user_id"] = id.ToString() });
					h.Api("accept_friend_request", new JsonObject { ["friend_user_id"] = new JsonArray(bob.Id) }, h.ServerSession());
				});
				// A spare to give: one draw of the friend gacha (its points' dialog, the confirmation, the crane, the unit's detail).
				UnitKit.GachaMenu(h);
				ShopSteps.Play(h, "click:m_ButtonOriginal_00,click:DialogButton2/ButtonOK,click:DialogButton1T3/ButtonOK,click:Button_start,click:MMUnitDetail/m_Bg");
				ulong drawn = Assert.Single(Assert.Single(ClientData.m_GachaGetUnits).m_GetUnits).instance_id;
				MasterDataRTD.UnitData spare = ClientData.m_PlayerUnits.Find(u => u.instance_id == drawn);

				// The friend's menu in the friend list: a present, the unit picked, confirmed.
				ShopSteps.Play(h, "click:m_TabColliders4,click:Button_0_list");
				ShopSteps.Play(h, "click:" + Row(ShopSteps.Screen<MMFriendList>(), bob.Id) + "/Button_01,click:DialogFriend/Button3");
				Assert.Equal(MENU_MODE.FRIEND_LIST_SELECT_PRESENT, MainMenu.Instance.m_MenuMode);
				h.TakeServerLog();
				ShopSteps.Play(h, "click:" + UnitKit.Row(spare));
				Assert.Equal(string.Format(GameText.Get("DLG_PRESENT"), "Bob", spare.master.name), ShopSteps.Open(DlgType.Button2).Messages[0].text);
				ShopSteps.Play(h, "click:DialogButton2/ButtonOK");

				Assert.Equal(new List<string> { "send_present 1000" }, h.TakeServerLog());
				Assert.Equal(MENU_MODE.FRIEND_LIST, MainMenu.Instance.m_MenuMode);
				JsonNode present = Assert.Single(ServerPresents(h, bob.Session));
				Assert.Equal(me, (uint)present["send_user_id"]);
				Assert.Equal(4, (int)present["present_type"]);
				Assert.Equal(spare.unit_id, (int)present["present_param_0"]);
				Assert.DoesNotContain(spare.instance_id, ServerUnits(h, h.ServerSession()));
				Assert.DoesNotContain(ClientData.m_PlayerUnits, u => u.instance_id == spare.instance_id);
			}
		}

		/// <summary>A unit whose master row allows no presents (a crystal) is refused, as the friend list's present screen leaves it out.</summary>
		[Fact]
		public void AUnitWhoseRowAllowsNoPresentIsNotSent()
		{
			using (GameHarness h = new GameHarness())
			{
				Other bob = NewOther(h, "Bob"), alice = NewOther(h, "Alice");
				Call(h, bob, "send_friend_request", new JsonObject { ["friend_user_id"] = alice.Id.ToString() });
				Call(h, alice, "accept_friend_request", new JsonObject { ["friend_user_id"] = new JsonArray(bob.Id) });
				// Alice's crystal: the Green Meadow's boss leaves a Life Crystal.
				JsonNode crystal = ((JsonArray)ClearOnServer(h, alice, 10001)["get_units"]).First(u => (int)u["unit_id"] == 30003);

				JsonObject reply = h.Api("send_present", new JsonObject { ["friend_user_id"] = bob.Id, ["unit_instance_id"] = (ulong)crystal["instance_id"] }, alice.Session);

				Assert.Equal(0x0105, (int)reply["code"]);
				Assert.Empty(ServerPresents(h, bob.Session));
				Assert.Contains((ulong)crystal["instance_id"], ServerUnits(h, alice.Session));
			}
		}

		/// <summary>The Etc menu's present box opened: the name of the row that shows the present ("000", ...).</summary>
		static string OpenBox(GameHarness h, Predicate<PresentData> present)
		{
			ShopSteps.Play(h, "click:m_TabColliders5,click:Button_01_present");
			foreach (PresentPanel p in ShopSteps.Screen<MMEtcPresent>().GetComponentsInChildren<PresentPanel>())
			{
				if (p.present != null && ClientData.m_Presents.Contains(p.present) && present(p.present)) return p.name;
			}
			return null;
		}

		[Fact]
		public void APresentOpenedInTheBoxGivesItsContents()
		{
			using (GameHarness h = new GameHarness())
			{
				// The gold the tutorial left in the box (the first day's login bonus).
				ToMainMenu(h);
				int money = ClientData.m_ComPlayerData.game_money;
				string row = OpenBox(h, p => p.present_type == 1);
				PresentData gift = ClientData.m_Presents.Find(p => p.present_type == 1);
				int held = ClientData.m_Presents.Count;
				h.TakeServerLog();

				ShopSteps.Play(h, "click:" + row + "/Button_cnf,click:DialogButton2/ButtonOK");

				Assert.Equal(new List<string> { "open_present 1000" }, h.TakeServerLog());
				Assert.Equal(money + gift.present_param_0, ClientData.m_ComPlayerData.game_money);
				Assert.Equal(held - 1, ClientData.m_Presents.Count);
				Assert.DoesNotContain(ClientData.m_Presents, p => p.serial_number == gift.serial_number);
				string session = h.ServerSession();
				Assert.Equal(held - 1, ServerPresents(h, session).Count);
				Assert.Equal(money + gift.present_param_0, (int)h.Api("auth_user", new JsonObject { ["uuid"] = SaveDataManager.m_UUID })["result"]["game_money"]);
			}
		}

		[Fact]
		public void SeveralPresentsOpenAtOnce()
		{
			using (GameHarness h = new GameHarness())
			{
				Other bob = NewOther(h, "Bob");
				JsonObject sent = Draw(h, bob);
				ToMainMenu(h, id =>
				{
					Call(h, bob, "send_friend_request", new JsonObject { ["friend_user_id"] = id.ToString() });
					h.Api("accept_friend_request", new JsonObject { ["friend_user_id"] = new JsonArray(bob.Id) }, h.ServerSession());
					Call(h, bob, "send_present", new JsonObject { ["friend_user_id"] = id.ToString(), ["unit_instance_id"] = sent["instance_id"].ToString() });
				});
				// Bob's unit and the gold the tutorial left (the first day's login bonus).
				Assert.Equal(PROC_CODE.OK, h.Run(ComManager.Instance.GetPresents()));
				h.TakeServerLog();
				PresentData[] presents = ClientData.m_Presents.ToArray();
				Assert.Contains(presents, p => p.present_type == 1);
				int money = ClientData.m_ComPlayerData.game_money;
				int units = ClientData.m_PlayerUnits.Count;
				int gold = 0;
				foreach (PresentData p in presents) if (p.present_type == 1) gold += p.present_param_0;

				Assert.Equal(PROC_CODE.OK, h.Run(ComManager.Instance.OpenPresent(Array.ConvertAll(presents, p => p.serial_number))));

				Assert.Equal(new List<string> { "open_present 1000" }, h.TakeServerLog());
				Assert.Equal(money + gold, ClientData.m_ComPlayerData.game_money);
				Assert.Equal(units + 1, ClientData.m_PlayerUnits.Count);
				Assert.Equal((int)sent["unit_id"], ClientData.m_PresentUnit.unit_id);
				Assert.Contains(ClientData.m_PlayerUnits, u => u.instance_id == ClientData.m_PresentUnit.instance_id && u.unit_id == (int)sent["unit_id"]);
				string session = h.ServerSession();
				Assert.Empty(ServerPresents(h, session));
				Assert.Contains(ClientData.m_PresentUnit.instance_id, ServerUnits(h, session));
			}
		}

		[Fact]
		public void AnEmptyBoxSaysSoAndGoesBack()
		{
			using (GameHarness h = new GameHarness())
			{
				// The box holds what the tutorial left (the first day's login bonus).
				ToMainMenu(h);
				OpenBox(h, p => true);
				Assert.NotEmpty(ClientData.m_Presents);
				while (ClientData.m_Presents.Count > 0) ShopSteps.Play(h, "click:000/Button_cnf,click:DialogButton2/ButtonOK");
				// With the last present the box goes back by itself.
				Assert.Equal(MENU_MODE.ETC_MENU, MainMenu.Instance.m_MenuMode);
				Assert.Empty(ServerPresents(h, h.ServerSession()));

				ShopSteps.Play(h, "click:Button_01_present");
				Assert.NotNull(ShopSteps.Open(DlgType.Button1));
				ShopSteps.Play(h, "click:DialogButton1/ButtonOK");

				Assert.Equal(MENU_MODE.ETC_MENU, MainMenu.Instance.m_MenuMode);
				Assert.Empty(ClientData.m_Presents);
			}
		}

		// ---- rules ----

		static PresentData Present(int type, int param0, int param1, DateTime date, int openLimit = 0)
		{
			return new PresentData { serial_number = 9001, send_user_id = 0, send_user_name = "", present_type = type, present_param_0 = param0,
				present_param_1 = param1, message = "", date = date, open_limit = openLimit };
		}

		/// <summary>
		/// Before asking the server the box checks what a present would bring against the player's limits (gold 9999999,
		/// friend points 10000, quartz 999): past one it says so and sends nothing. The player starts at the limit (the
		/// server's start value) and gets the present by play: the gold the tutorial left (the first day's login bonus), the
		/// friend points of an invitation (another player enters the player's code), the quartz of the shop's review.
		/// </summary>
		[Theory]
		[InlineData(1, "game_money", 9999999, "game_money")]
		[InlineData(2, "friend_point", 10000, "friend_point")]
		[InlineData(3, "free_paid_point", 999, "total_paid_point")]
		public void APresentPastALimitIsNotOpened(int type, string startKey, int startValue, string field)
		{
			using (GameHarness h = new GameHarness(startKey, startValue))
			{
				ToMainMenu(h, type != 2 ? null : id => Call(h, NewOther(h, "Bob"), "accept_invite_usercode", new JsonObject { ["user_code"] = id }));
				if (type == 3) ShopSteps.Play(h, "click:m_TabColliders2,click:m_ReviewButton,click:DialogButton2/ButtonOK,click:DialogButton1/ButtonOK");
				int value = (int)typeof(ComPlayerData).GetField(field).GetValue(ClientData.m_ComPlayerData);
				string row = OpenBox(h, p => p.present_type == type);
				int held = ClientData.m_Presents.Count;
				h.TakeServerLog();

				ShopSteps.Play(h, "click:" + row + "/Button_cnf,click:DialogButton2/ButtonOK");

				Assert.NotNull(ShopSteps.Open(DlgType.Button1));
				h.RunFrames(30);
				Assert.Empty(h.TakeServerLog());
				Assert.Equal(held, ClientData.m_Presents.Count);
				Assert.Equal(value, (int)typeof(ComPlayerData).GetField(field).GetValue(ClientData.m_ComPlayerData));
			}
		}

		/// <summary>
		/// A present with an opening limit can be opened for 7 days from the day it came; its row shows what is left in whole
		/// days, hours or minutes (at least one minute, also once past), one without a limit shows none.
		/// </summary>
		[Theory]
		[InlineData(0, 60, "NONE", null)]
		[InlineData(1, 60 * 24 - 30, "6", "CMN_DAY")]
		[InlineData(1, 60 * 24 * 6 + 90, "22", "CMN_HOUR")]
		[InlineData(1, 60 * 24 * 7 - 30.5, "30", "CMN_MIN")]
		[InlineData(1, 60 * 24 * 8, "1", "CMN_MIN")]
		public void APresentsRowShowsTheTimeLeftToOpenIt(int openLimit, double ageMinutes, string left, string unit)
		{
			using (GameHarness h = new GameHarness())
			{
				ToMainMenu(h);
				// The box as its fetch would leave it.
				ClientData.CopyPresentData(DateTime.Now, new[] { Present(1, 100, 0, DateTime.Now.AddMinutes(-ageMinutes), openLimit) });
				string name = OpenBox(h, p => true);
				PresentPanel row = ShopSteps.Screen<MMEtcPresent>().transform.Find(name).GetComponent<PresentPanel>();

				string expected = unit == null ? GameText.Get(left) : GameText.Get("CMN_ATO") + left + GameText.Get(unit);
				Assert.Equal(expected, row.m_LimitDate.text);
			}
		}
	}
}
