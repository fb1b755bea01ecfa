using System.Collections.Generic;
using System.Text.Json.Nodes;
using CommunicationRTD;
using Xunit;

namespace Game.Tests
{
	// Jobs of the shop's screens: quartz for action points and for more unit, friend and accessory slots, the quartz
	// store (which never takes money here), and the review reward.
	public class ShopTests
	{
		/// <summary>Orders a quest of 5 action points, as the quest screen does before a battle.</summary>
		static void SpendActionPoints(GameHarness h)
		{
			ClientData.m_SelectedQuest = ClientData.GetQuestMaster(10002);
			ClientData.m_QuestHierarchy = 0;
			ComManager.Instance.OrderQuest(10002, 0u, 0);
			h.RunUntil(ComManager.IsEnd, "order_quest");
			Assert.Equal(PROC_CODE.OK, ComManager.m_LastError);
			h.TakeServerLog();
		}

		static int Field(string name)
		{
			return (int)typeof(ComPlayerData).GetField(name).GetValue(ClientData.m_ComPlayerData);
		}

		[Theory]
		[InlineData(UIMainMenu.MENU_MODE.SHOP_AP, "buy_recover_ap", "action_point")]
		[InlineData(UIMainMenu.MENU_MODE.SHOP_SLOT_PLUS, "buy_max_unit", "max_unit")]
		[InlineData(UIMainMenu.MENU_MODE.SHOP_FRIEND_PLUS, "buy_max_friend", "max_friend")]
		[InlineData(UIMainMenu.MENU_MODE.SHOP_ACCESSORY_SLOT_PLUS, "buy_max_accessory", "max_accessory")]
		public void AQuartzBuysFiveMoreOnTheScreensConfirmation(UIMainMenu.MENU_MODE screen, string endpoint, string field)
		{
			using (GameHarness h = new GameHarness())
			{
				ShopSteps.ToMainMenu(h);
				SpendActionPoints(h);
				int before = Field(field);

				MainMenu.Instance.ChangeMenu(screen, true);
				h.RunUntil(() => GameHarness.Shown(DlgType.Button2) != null, "the confirmation");
				h.Play("click:DialogButton2/ButtonOK");
				h.RunUntil(() => GameHarness.Shown(DlgType.Button1) != null && ComManager.IsEnd(), "the purchase's message");

				Assert.Equal(new List<string> { endpoint + " 1000" }, h.TakeServerLog());
				Assert.Equal(before + 5, Field(field));
				Assert.Equal(9, ClientData.m_ComPlayerData.total_paid_point);
				JsonObject user = ShopSteps.ServerUser(h);
				Assert.Equal(before + 5, (int)user[field]);
				Assert.Equal(9, (int)user["total_paid_point"]);
			}
		}

		[Fact]
		public void BoughtUnitSlotsCloseTheirScreenAndTheShopGoesOn()
		{
			using (GameHarness h = new GameHarness())
			{
				h.NewPlayer();
				int slots = ClientData.m_ComPlayerData.max_unit;
				ShopSteps.Play(h, "click:m_TabColliders2");
				ShopSteps.Play(h, "click:m_PlayerInfo/Button_slotplus");
				h.Play("click:DialogButton2/ButtonOK");
				h.RunUntil(() => GameHarness.Shown(DlgType.Button1) != null && ComManager.IsEnd(), "the purchase's message");
				Assert.Equal(slots + 5, ClientData.m_ComPlayerData.max_unit);

				// The screen closes in the frame after OK, when it sees its message close (the dialogs run after the
				// screens), and the shop takes presses again.
				ShopSteps.Play(h, "click:DialogButton1/ButtonOK");
				Assert.Equal(100, ShopSteps.Mode(ShopSteps.Screen<MMShop>()));
				Assert.False(ShopSteps.Screen<MMShopUnitSlot>().menuActive);
			}
		}

		[Theory]
		[InlineData(10, 20, 100, 10)]
		[InlineData(10, 20, 750, 12)]
		[InlineData(19, 20, 900, 20)]
		[InlineData(0, 20, 100000, 20)]
		public void ActionPointsComeBackOneInEvery300SecondsUpToTheMaximum(int ap, int max, int secondsAgo, int expected)
		{
			// What the client holds from the server (the points and the time their recovery counts from), as a new start
			// finds it.
			long now = System.DateTimeOffset.UtcNow.ToUnixTimeSeconds();
			ClientData.m_ComPlayerData = new ComPlayerData { action_point = ap, max_action_point = max, action_point_recover = (ulong)(now - secondsAgo) };
			ClientData.m_APRecoverSaverUpdate = 0;
			ClientData.m_APRecoverCheckAP = 0;
			try
			{
				bool recovered = ClientData.RecoverPlayerAP();
				Assert.Equal(expected, ClientData.m_ComPlayerData.action_point);
				Assert.Equal(expected > ap, recovered);
			}
			finally
			{
				ClientData.m_ComPlayerData = new ComPlayerData();
			}
		}

		[Fact]
		public void AFullActionPointBarIsNotRecovered()
		{
			using (GameHarness h = new GameHarness())
			{
				ShopSteps.ToMainMenu(h);
				Assert.Equal(ClientData.m_ComPlayerData.max_action_point, ClientData.m_ComPlayerData.action_point);

				// The screen tells so at once, offers no purchase and sends nothing; OK leads back.
				MMShopAP screen = ShopSteps.Screen<MMShopAP>();
				MainMenu.Instance.ChangeMenu(UIMainMenu.MENU_MODE.SHOP_AP, true);
				h.RunUntil(() => GameHarness.Shown(DlgType.Button1) != null, "the message");
				Assert.Null(GameHarness.Shown(DlgType.Button2));
				h.Play("click:DialogButton1/ButtonOK");
				h.RunUntil(() => ShopSteps.Mode(screen) == 3000, "the way back");
				Assert.Empty(h.TakeServerLog());

				// The server refuses it too, and the client takes it as the screen's own case, without an error dialog.
				Assert.Equal(PROC_CODE.ACTION_POINT_FULL, h.Run(ComManager.Instance.BuyActionPoint()));
				Assert.Null(GameHarness.Shown(DlgType.NetError));
				Assert.Equal(10, ClientData.m_ComPlayerData.total_paid_point);
				Assert.Equal(10, (int)ShopSteps.ServerUser(h)["total_paid_point"]);
			}
		}

		[Fact]
		public void AQuartzPurchaseTheStoreDoesNotPayAddsNoQuartz()
		{
			using (GameHarness h = new GameHarness())
			{
				ShopSteps.ToMainMenu(h);
				MMShopQuartz shop = ShopSteps.Screen<MMShopQuartz>();
				MainMenu.Instance.ChangeMenu(UIMainMenu.MENU_MODE.SHOP_QUARTZ, true);
				h.RunUntil(() => ShopSteps.Mode(shop) == 5700, "the product list");
				Assert.Equal(new List<string> { "get_product_list 1000" }, h.TakeServerLog());
				Assert.Equal(3, shop.m_List.Count);
				Assert.Equal("quartz_001", StoreManager.Instance.saleProductList[0].product_id);

				h.Play("click:ShopItem_01/01");
				h.RunUntil(() => ShopSteps.Mode(shop) == 5700 && ComManager.IsEnd(), "the product list again");

				// The store reports the purchase cancelled: the begun purchase is cancelled on the server, no receipt is sent.
				Assert.Equal(new List<string> { "google_play_bill_begin 1000", "purchase_cancel 1000" }, h.TakeServerLog());
				Assert.False(StoreManager.Instance.paymentSuccess);
				Assert.Equal("", ShopSteps.Dialogs());
				Assert.Equal(10, ClientData.m_ComPlayerData.total_paid_point);
				Assert.Equal(10, (int)ShopSteps.ServerUser(h)["total_paid_point"]);
			}
		}

		[Theory]
		[InlineData("app_store_purchase_point")]
		[InlineData("google_play_bill_point")]
		public void AReceiptIsNeverAcceptedAndAddsNoQuartz(string endpoint)
		{
			using (GameHarness h = new GameHarness())
			{
				ShopSteps.ToMainMenu(h);
				PROC_CODE result = h.Run(endpoint == "app_store_purchase_point"
					? ComManager.Instance.AppStorePurchasePoint("receipt", "1.20")
					: ComManager.Instance.GooglePlayBillPoint("{}", "signature", "{\"productId\":\"quartz_006\"}"));

				Assert.Equal(PROC_CODE.INVALID_PURCHASE, result);
				Assert.Equal(new List<string> { endpoint + " 2400" }, h.TakeServerLog());
				Assert.Equal(10, ClientData.m_ComPlayerData.total_paid_point);
				Assert.Equal(10, (int)ShopSteps.ServerUser(h)["total_paid_point"]);
			}
		}

		[Theory]
		[InlineData(0, 1)]
		[InlineData(9995, 0)]
		public void AQuartzPurchaseBeginsOnlyBelowTheHoldingLimit(int quartz, int begun)
		{
			using (GameHarness h = new GameHarness())
			{
				ShopSteps.StartWith(h, "free_paid_point", quartz);
				ShopSteps.ToMainMenu(h);
				MMShopQuartz shop = ShopSteps.Screen<MMShopQuartz>();
				MainMenu.Instance.ChangeMenu(UIMainMenu.MENU_MODE.SHOP_QUARTZ, true);
				h.RunUntil(() => ShopSteps.Mode(shop) == 5700, "the product list");
				h.TakeServerLog();

				// The second product adds 6: 9995 + 6 is past the 9999 the client allows.
				h.Play("click:ShopItem_02/02");
				h.RunUntil(() => ComManager.IsEnd() && (ShopSteps.Mode(shop) == 5700 || ShopSteps.Mode(shop) == 6200), "the purchase's end");

				Assert.Equal(begun, h.TakeServerLog().FindAll(l => l.StartsWith("google_play_bill_begin")).Count);
				Assert.Equal(begun == 0 ? 6200 : 5700, ShopSteps.Mode(shop));
				Assert.Equal(quartz, ClientData.m_ComPlayerData.total_paid_point);
			}
		}

		[Fact]
		public void TheReviewGivesItsPresentOnce()
		{
			const string Thanks = "Thank you for your review!";
			using (GameHarness h = new GameHarness())
			{
				ShopSteps.ToMainMenu(h);
				Assert.False(ClientData.m_PlayerLogin.review_bonus);
				MMShop shop = ShopSteps.Screen<MMShop>();
				MainMenu.Instance.ChangeMenu(UIMainMenu.MENU_MODE.SHOP_MENU, true);
				h.RunUntil(() => ShopSteps.Mode(shop) == 100, "the shop");

				shop.SendMessage("OnClickReview");
				h.Play("click:DialogButton2/ButtonOK");
				h.RunUntil(() => ShopSteps.Mode(shop) == 301 && ComManager.IsEnd(), "the review page");

				Assert.Equal(new List<string> { "post_review_present 1000" }, h.TakeServerLog());
				Assert.True(ClientData.m_PlayerLogin.review_bonus);
				Assert.Equal(System.DateTime.MinValue, ClientData.m_PresentDataTime);
				Assert.Equal(PROC_CODE.OK, h.Run(ComManager.Instance.GetPresents()));
				PresentData gift = Assert.Single(ClientData.m_Presents, p => p.message == Thanks);
				Assert.Equal(3, gift.present_type);
				Assert.Equal(5, gift.present_param_0);

				// A second review brings nothing more; the next login knows it is done.
				Assert.Equal(PROC_CODE.OK, h.Run(ComManager.Instance.PostReviewPresent()));
				JsonArray held = (JsonArray)ShopSteps.ServerCall(h, "get_presents")["result"];
				Assert.Single(held, p => (string)p["message"] == Thanks);
				Assert.True((bool)ShopSteps.ServerCall(h, "login")["result"]["review_bonus"]);
			}
		}
	}
}
