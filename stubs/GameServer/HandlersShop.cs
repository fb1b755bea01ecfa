// Stand-in for the game's server (not rebuilt): what quartz and friend points buy — action points, more unit, friend
// and accessory slots, gacha draws from the gacha tables of server.json — and the store. The store is one that was
// not paid: the product list is served, a purchase can begin, but no receipt is ever accepted (PURCHASE_FUNCTION_FAILD),
// so no quartz is added.
using System;
using System.Globalization;
using System.Text.Json.Nodes;

namespace GameServer
{
	sealed partial class Game
	{
		void RegisterShop()
		{
			On("buy_recover_ap", BuyRecoverAp);
			On("buy_max_unit", c => BuySlots(c, "max_unit"));
			On("buy_max_friend", c => BuySlots(c, "max_friend"));
			On("buy_max_accessory", c => BuySlots(c, "max_accessory"));
			On("buy_gacha", BuyGacha);
			On("buy_gacha_special", BuyGacha);
			On("get_gacha_banner", GetGachaBanner);
			On("get_product_list", GetProductList);
			On("get_shop_list", c => J.Array(J.Objects(Data.Rule("products") as JsonArray), p => ProductJson(c.User, p)));
			On("app_store_purchase_begin", PurchaseBegin);
			On("google_play_bill_begin", PurchaseBegin);
			On("app_store_purchase_point", PurchasePoint);
			On("google_play_bill_point", PurchasePoint);
			On("purchase_cancel", PurchaseCancel);
		}

		JsonNode BuyRecoverAp(Call c)
		{
			User u = c.User;
			Check(u.ActionPoint < u.MaxActionPoint, ACTION_POINT_FULL);
			Check(u.TakeQuartz(Data.RuleInt("prices", "recover_ap")), PAID_POINT_NOT_ENOUGH);
			u.ActionPoint = u.MaxActionPoint;
			return BoughtJson(u);
		}

		/// <summary>One more step of slots; BUY_MAX_FRIEND_LIMIT (the client's answer for all three) past the limit.</summary>
		JsonNode BuySlots(Call c, string kind)
		{
			User u = c.User;
			int step = Data.RuleInt("steps", kind);
			int limit = Data.RuleInt("limits", kind);
			int current = kind == "max_unit" ? u.MaxUnit : kind == "max_friend" ? u.MaxFriend : u.MaxAccessory;
			Check(current + step <= limit, BUY_MAX_FRIEND_LIMIT);
			Check(u.TakeQuartz(Data.RuleInt("prices", kind)), PAID_POINT_NOT_ENOUGH);
			if (kind == "max_unit") u.MaxUnit += step;
			else if (kind == "max_friend") u.MaxFriend += step;
			else u.MaxAccessory += step;
			return BoughtJson(u);
		}

		JsonObject BoughtJson(User u)
		{
			return PlayerJson(u);
		}

		/// <summary>begin_date and end_date are UTC times as the digits yyyyMMddHH; 0 is no bound.</summary>
		static bool GachaOpen(JsonObject g, DateTime now)
		{
			DateTime utc = now.ToUniversalTime();
			long begin = J.Long(g, "begin_date"), end = J.Long(g, "end_date");
			return (begin == 0 || utc >= GachaDate(begin)) && (end == 0 || utc <= GachaDate(end));
		}

		static DateTime GachaDate(long digits)
		{
			DateTime t;
			return DateTime.TryParseExact(digits.ToString(), "yyyyMMddHH", CultureInfo.InvariantCulture, DateTimeStyles.None, out t) ? t : DateTime.MinValue;
		}

		/// <summary>
		/// Draws (by the item's count_type: 1, 10 or 11 units) from the gacha's table, weighted. Type 0 is free, 1 costs
		/// friend points, 2 quartz; the first tutorial draw (tutorial_flag) is free.
		/// </summary>
		JsonNode BuyGacha(Call c)
		{
			User u = c.User;
			JsonObject item = Data.Row(GameData.GACHA_ITEM, "id", J.Int(c.Req, "gacha_id"));
			Check(item != null, BAD_REQUEST);
			Check(GachaOpen(item, c.Now), GACHA_OUT_OF_PERIOD);
			JsonArray table = Data.Rule("gacha_tables", J.Int(item, "id").ToString()) as JsonArray;
			Check(table != null && table.Count > 0, LOGIC_ERROR);
			int draws = Math.Max(1, Data.RuleInt("gacha_draws", J.Int(item, "count_type").ToString()));
			Check(u.Units.Count + draws <= u.MaxUnit, LOGIC_ERROR);
			int price = J.Int(item, "price");
			bool tutorial = J.Bool(c.Req, "tutorial_flag") && !User.GetBit(u.TutorialNew, 10);
			if (tutorial)
			{
				User.SetBit(u.TutorialNew, 10, true);
			}
			else if (J.Int(item, "type") == 1)
			{
				Check(u.FriendPoint >= price, PAID_POINT_NOT_ENOUGH);
				u.FriendPoint -= price;
			}
			else if (J.Int(item, "type") == 2)
			{
				Check(u.TakeQuartz(price), PAID_POINT_NOT_ENOUGH);
			}
			int total = 0;
			foreach (JsonObject e in J.Objects(table)) total += Math.Max(0, J.Int(e, "weight"));
			// The units of one purchase come as one batch (get_units[0]), in the order drawn.
			JsonArray got = new JsonArray();
			for (int i = 0; i < draws; i++)
			{
				int roll = m_Random.Next(Math.Max(1, total));
				foreach (JsonObject e in J.Objects(table))
				{
					roll -= Math.Max(0, J.Int(e, "weight"));
					if (roll >= 0) continue;
					Unit unit = AddUnit(u, J.Int(e, "unit_id"), Math.Max(1, J.Int(e, "level")), c.Now);
					got.Add(UnitDataJson(u, unit));
					break;
				}
			}
			JsonObject r = Full(c);
			r["result"] = PlayerJson(u);
			r["get_units"] = new JsonArray(got);
			return r;
		}

		JsonNode GetGachaBanner(Call c)
		{
			JsonArray banners = new JsonArray();
			foreach (JsonObject g in J.Objects(Data.Table(GameData.GACHA_ITEM)))
			{
				if (!GachaOpen(g, c.Now)) continue;
				int id = J.Int(g, "id");
				banners.Add(new JsonObject { ["gacha_id"] = id, ["priority"] = banners.Count, ["banner_texture"] = "banner/gacha_" + id + ".png" });
			}
			return new JsonObject { ["get_gacha_banner"] = banners };
		}

		/// <summary>ProductData, with rest_buy_count for products sold a limited number of times.</summary>
		static JsonObject ProductJson(User u, JsonObject p)
		{
			JsonObject o = (JsonObject)p.DeepClone();
			if (J.Int(p, "always_buy") == 0) o["rest_buy_count"] = J.Int(p, "rest_buy_count");
			return o;
		}

		JsonNode GetProductList(Call c)
		{
			return new JsonObject
			{
				["sv_now_utc_date"] = J.Date(c.Now.ToUniversalTime()),
				["get_product_list"] = J.Array(J.Objects(Data.Rule("products") as JsonArray), p => ProductJson(c.User, p)),
				["error"] = "",
			};
		}

		JsonObject FindProduct(string id)
		{
			foreach (JsonObject p in J.Objects(Data.Rule("products") as JsonArray)) if (J.Str(p, "product_id") == id) return p;
			return null;
		}

		/// <summary>Notes the product the user is about to buy and answers the current quartz (UserQuartzInfo[]).</summary>
		JsonNode PurchaseBegin(Call c)
		{
			User u = c.User;
			JsonObject p = FindProduct(J.Str(c.Req, "product_id"));
			Check(p != null, PURCHASE_FUNCTION_FAILD);
			Check(J.Int(p, "always_buy") != 0 || J.Int(p, "rest_buy_count") > 0, PURCHASE_OVER_LIMIT);
			u.PendingProduct = J.Str(p, "product_id");
			return new JsonArray(QuartzJson(u));
		}

		/// <summary>No store has been paid: the receipt is never accepted and no quartz is added.</summary>
		JsonNode PurchasePoint(Call c)
		{
			c.User.PendingProduct = null;
			throw new Refuse(PURCHASE_FUNCTION_FAILD);
		}

		JsonNode PurchaseCancel(Call c)
		{
			string product = c.User.PendingProduct;
			c.User.PendingProduct = null;
			return product != null ? Strings(product) : Strings();
		}

		static JsonObject QuartzJson(User u)
		{
			return new JsonObject
			{
				["total_paid_point"] = u.TotalPaidPoint,
				["paid_point"] = u.PaidPoint,
				["free_paid_point"] = u.FreePaidPoint,
				["payment_total"] = 0,
			};
		}
	}
}
