using System.Collections.Generic;
using System.Text.Json.Nodes;
using CommunicationRTD;
using UnityEngine;
using Xunit;
using MENU_MODE = UIMainMenu.MENU_MODE;

namespace Game.Tests
{
	// Jobs of the shop as a player past the tutorial presses it (the shop tab's buttons, the header's): quartz for action
	// points and for more unit, friend and accessory slots, the quartz store (which never takes money here), and the
	// review reward.
	public class ShopTests
	{
		/// <summary>
		/// A quest of area 2 started from the world map (its first row, the first helper) and given up at once with the
		/// battle's back key: the action points it took stay spent. Back in the main menu.
		/// </summary>
		const string SpendActionPoints = "click:FieldIcon_00_1,wait:60,click:AreaIcon_01_area_icon_02,wait:60,click:000,click:001/A,"
			+ "click:m_BtnGoQuestTrans/Button,scene:Main,wait:400,key:Escape,click:DialogButton2/ButtonOK,scene:MainMenu";

		static int Field(string name)
		{
			return (int)typeof(ComPlayerData).GetField(name).GetValue(ClientData.m_ComPlayerData);
		}

		[Fact]
		public void TheShopsButtonsOpenTheirScreens()
		{
			using (GameHarness h = new GameHarness())
			{
				h.NewPlayer();
				ShopSteps.Play(h, "click:m_TabColliders2");
				// The accessory slots' button shows: the tutorial's last lesson opened the accessories.
				Assert.True(ClientData.openAccessory && GameObject.Find("Button_5_accessory_slotplus") != null);
				List<MENU_MODE> seen = new List<MENU_MODE>();

				// The quartz store; back.
				ShopSteps.Play(h, "click:Button_1_quartz");
				seen.Add(MainMenu.Instance.m_MenuMode);
				ShopSteps.Play(h, "click:m_BackButton");
				// Action points (full: a message); unit, friend and accessory slots (a confirmation, cancelled): each leads back.
				foreach (string button in new[] { "Button_2_stamina", "Button_3_slotplus", "Button_4_friendplus", "Button_5_accessory_slotplus" })
				{
					ShopSteps.Play(h, "click:" + button);
					seen.Add(MainMenu.Instance.m_MenuMode);
					ShopSteps.Play(h, GameHarness.Shown(DlgType.Button1) != null ? "click:DialogButton1/ButtonOK" : "click:DialogButton2/ButtonCancel");
					Assert.Equal(MENU_MODE.SHOP_MENU, MainMenu.Instance.m_MenuMode);
				}

				Assert.Equal(new[] { MENU_MODE.SHOP_QUARTZ, MENU_MODE.SHOP_AP, MENU_MODE.SHOP_SLOT_PLUS, MENU_MODE.SHOP_FRIEND_PLUS, MENU_MODE.SHOP_ACCESSORY_SLOT_PLUS }, seen);
				Assert.Equal(new List<string> { "get_product_list 1000" }, h.TakeServerLog());
				Assert.Equal(100, ShopSteps.Mode(ShopSteps.Screen<MMShop>()));
			}
		}

		/// <summary>
		/// A quartz for five more: the header's buttons (unit and accessory slots; action points, in full, after a quest) and
		/// the shop's (friend slots); the screen closes after its message and the menu goes on.
		/// </summary>
		[Theory]
		[InlineData("m_PlayerInfo/Button_slotplus", "buy_max_unit", "max_unit")]
		[InlineData("Button_4_friendplus", "buy_max_friend", "max_friend")]
		[InlineData("m_PlayerInfo/Button_accessory_slotplus", "buy_max_accessory", "max_accessory")]
		[InlineData("m_PlayerInfo/Button_stamina", "buy_recover_ap", "action_point")]
		public void AQuartzBuysFiveMoreOnTheScreensConfirmation(string button, string endpoint, string field)
		{
			using (GameHarness h = new GameHarness())
			{
				h.NewPlayer();
				if (field == "action_point") h.Play(SpendActionPoints);
				// Action points come back in full, the others grow by five.
				int expected = field == "action_point" ? ClientData.m_ComPlayerData.max_action_point : Field(field) + 5;
				Assert.NotEqual(expected, Field(field));
				int quartz = ClientData.m_ComPlayerData.total_paid_point;
				ShopSteps.Play(h, "click:m_TabColliders2");
				h.TakeServerLog();

				ShopSteps.Play(h, "click:" + button);
				UIMenuCtrl screen = System.Array.Find(MainMenu.Instance.m_MenuCtrls, c => c.m_MyMode == MainMenu.Instance.m_MenuMode);
				ShopSteps.Play(h, "click:DialogButton2/ButtonOK");

				Assert.Equal(new List<string> { endpoint + " 1000" }, h.TakeServerLog());
				Assert.Equal(expected, Field(field));
				Assert.Equal(quartz - 1, ClientData.m_ComPlayerData.total_paid_point);
				JsonObject user = ShopSteps.ServerUser(h);
				Assert.Equal(expected, (int)user[field]);
				Assert.Equal(quartz - 1, (int)user["total_paid_point"]);
				ShopSteps.Play(h, "click:DialogButton1/ButtonOK");
				Assert.False(screen.gameObject.activeSelf);
				Assert.NotEqual(screen.m_MyMode, MainMenu.Instance.m_MenuMode);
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
				h.NewPlayer();
				Assert.Equal(ClientData.m_ComPlayerData.max_action_point, ClientData.m_ComPlayerData.action_point);
				int quartz = ClientData.m_ComPlayerData.total_paid_point;

				// The header's button: the screen tells so at once, offers no purchase and sends nothing; OK leads back.
				ShopSteps.Play(h, "click:m_PlayerInfo/Button_stamina");
				Assert.Equal(MENU_MODE.SHOP_AP, MainMenu.Instance.m_MenuMode);
				Assert.NotNull(ShopSteps.Open(DlgType.Button1));
				ShopSteps.Play(h, "click:DialogButton1/ButtonOK");
				Assert.Equal(MENU_MODE.WORLD_MAP, MainMenu.Instance.m_MenuMode);
				Assert.Empty(h.TakeServerLog());

				// The server refuses it too, and the client takes it as the screen's own case, without an error dialog.
				Assert.Equal(PROC_CODE.ACTION_POINT_FULL, h.Run(ComManager.Instance.BuyActionPoint()));
				Assert.Null(GameHarness.Shown(DlgType.NetError));
				Assert.Equal(quartz, ClientData.m_ComPlayerData.total_paid_point);
				Assert.Equal(quartz, (int)ShopSteps.ServerUser(h)["total_paid_point"]);
			}
		}

		[Fact]
		public void AQuartzPurchaseTheStoreDoesNotPayAddsNoQuartz()
		{
			using (GameHarness h = new GameHarness())
			{
				h.NewPlayer();
				int quartz = ClientData.m_ComPlayerData.total_paid_point;
				MMShopQuartz shop = ShopSteps.Screen<MMShopQuartz>();
				ShopSteps.Play(h, "click:m_PlayerInfo/Button_quartz");
				Assert.Equal(5700, ShopSteps.Mode(shop));
				Assert.Equal(new List<string> { "get_product_list 1000" }, h.TakeServerLog());
				Assert.Equal(3, shop.m_List.Count);
				Assert.Equal("quartz_001", StoreManager.Instance.saleProductList[0].product_id);

				ShopSteps.Play(h, "click:ShopItem_01/01");

				// The store reports the purchase cancelled: the begun purchase is cancelled on the server, no receipt is sent.
				Assert.Equal(5700, ShopSteps.Mode(shop));
				Assert.Equal(new List<string> { "google_play_bill_begin 1000", "purchase_cancel 1000" }, h.TakeServerLog());
				Assert.False(StoreManager.Instance.paymentSuccess);
				Assert.Equal("", ShopSteps.Dialogs());
				Assert.Equal(quartz, ClientData.m_ComPlayerData.total_paid_point);
				Assert.Equal(quartz, (int)ShopSteps.ServerUser(h)["total_paid_point"]);
			}
		}

		[Theory]
		[InlineData("app_store_purchase_point")]
		[InlineData("google_play_bill_point")]
		public void AReceiptIsNeverAcceptedAndAddsNoQuartz(string endpoint)
		{
			using (GameHarness h = new GameHarness())
			{
				h.NewPlayer();
				int quartz = ClientData.m_ComPlayerData.total_paid_point;
				PROC_CODE result = h.Run(endpoint == "app_store_purchase_point"
					? ComManager.Instance.AppStorePurchasePoint("receipt", "1.20")
					: ComManager.Instance.GooglePlayBillPoint("{}", "signature", "{\"productId\":\"quartz_006\"}"));

				Assert.Equal(PROC_CODE.INVALID_PURCHASE, result);
				Assert.Equal(new List<string> { endpoint + " 2400" }, h.TakeServerLog());
				Assert.Equal(quartz, ClientData.m_ComPlayerData.total_paid_point);
				Assert.Equal(quartz, (int)ShopSteps.ServerUser(h)["total_paid_point"]);
			}
		}

		/// <summary>The second product adds 6: with 9995 (the server's start for new users) that is past the 9999 the client allows.</summary>
		[Theory]
		[InlineData(100, 1)]
		[InlineData(9995, 0)]
		public void AQuartzPurchaseBeginsOnlyBelowTheHoldingLimit(int start, int begun)
		{
			using (GameHarness h = new GameHarness("free_paid_point", start))
			{
				h.NewPlayer();
				int quartz = ClientData.m_ComPlayerData.total_paid_point;
				MMShopQuartz shop = ShopSteps.Screen<MMShopQuartz>();
				ShopSteps.Play(h, "click:m_PlayerInfo/Button_quartz");
				h.TakeServerLog();

				ShopSteps.Play(h, "click:ShopItem_02/02");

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
				h.NewPlayer();
				Assert.False(ClientData.m_PlayerLogin.review_bonus);
				ShopSteps.Play(h, "click:m_TabColliders2");

				// The review page opens outside the game; back in the shop a dialog thanks the player.
				ShopSteps.Play(h, "click:m_ReviewButton,click:DialogButton2/ButtonOK");
				Assert.Equal(GameText.Get("REVIEW_AFTER"), ShopSteps.Open(DlgType.Button1).Messages[0].text);
				ShopSteps.Play(h, "click:DialogButton1/ButtonOK");

				Assert.Equal(new List<string> { "post_review_present 1000" }, h.TakeServerLog());
				Assert.True(ClientData.m_PlayerLogin.review_bonus);
				Assert.Null(GameObject.Find("m_ReviewButton"));
				// The present box fetches again and holds the reward.
				ShopSteps.Play(h, "click:m_TabColliders5,click:Button_01_present");
				Assert.Equal(new List<string> { "get_presents 1000" }, h.TakeServerLog());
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
