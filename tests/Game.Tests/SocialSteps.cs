// Steps the friend, present, quest and tree tests share: other users straight on the server (their quests among them),
// a player past the tutorial in the main menu, the row of a screen's list that shows a friend.
using System;
using System.Collections.Generic;
using System.Text.Json.Nodes;
using CommunicationRTD;
using Xunit;

namespace Game.Tests
{
	static class SocialSteps
	{
		/// <summary>Another player on the same server (create_user and auth_user): its id and a session of its own.</summary>
		public sealed class Other
		{
			public uint Id;
			public string Name;
			public string Session;
		}

		public static Other NewOther(GameHarness h, string name, int unitNo = 17264)
		{
			string uuid = Guid.NewGuid().ToString();
			JsonObject created = h.Api("create_user", new JsonObject { ["uuid"] = uuid, ["user_name"] = name, ["unit_no"] = unitNo });
			Assert.Equal(0x1000, (int)created["code"]);
			JsonObject auth = h.Api("auth_user", new JsonObject { ["uuid"] = uuid });
			return new Other { Id = (uint)created["result"]["user_id"], Name = name, Session = (string)auth["session_id"] };
		}

		/// <summary>A server call of another player; the reply's code must be SUCCESS.</summary>
		public static JsonNode Call(GameHarness h, Other o, string api, JsonObject request)
		{
			JsonObject reply = h.Api(api, request, o.Session);
			Assert.True((int)reply["code"] == 0x1000, api + " answered " + reply.ToJsonString());
			return reply["result"];
		}

		/// <summary>A friend gacha draw of another player (200 of the 2000 friend points a player starts with): the unit drawn.</summary>
		public static JsonObject Draw(GameHarness h, Other o)
		{
			JsonObject reply = h.Api("buy_gacha", new JsonObject { ["gacha_id"] = 1 }, o.Session);
			Assert.Equal(0x1000, (int)reply["code"]);
			return (JsonObject)reply["get_units"][0][0];
		}

		/// <summary>
		/// A quest ordered and cleared straight on the server, as the battle and the result screen send them: every enemy beaten
		/// and its book taken. Gives the clear's entry (its user and the units got).
		/// </summary>
		public static JsonObject ClearOnServer(GameHarness h, Other o, int questId)
		{
			JsonNode order = Call(h, o, "order_quest", new JsonObject { ["quest_id"] = questId });
			JsonArray books = new JsonArray();
			foreach (JsonNode e in (JsonArray)order["enemy_info_list"])
			{
				if ((int)e["drop_unit_id"] != 0) books.Add(new JsonObject { ["unit_id"] = (int)e["drop_unit_id"], ["level"] = (int)e["drop_unit_level"] });
			}
			JsonObject clear = new JsonObject { ["quest_id"] = questId, ["units"] = books };
			return (JsonObject)Call(h, o, "clear_quest3", new JsonObject { ["list"] = new JsonArray(clear) })[0];
		}

		/// <summary>The friend list the server keeps for a player: user id → friend_status (0 friend, 1 sent, 2 received).</summary>
		public static Dictionary<uint, int> Friends(GameHarness h, string session)
		{
			JsonObject reply = h.Api("get_friends", new JsonObject(), session);
			Dictionary<uint, int> list = new Dictionary<uint, int>();
			foreach (JsonNode f in (JsonArray)reply["result"]) list[(uint)f["user_id"]] = (int)f["friend_status"];
			return list;
		}

		/// <summary>
		/// A new player past the tutorial (GameHarness.NewPlayer); when others act meanwhile (before() runs with the
		/// player's id), the program is started again, so that the main menu's downloads bring what they did.
		/// </summary>
		public static uint ToMainMenu(GameHarness h, Action<uint> before = null)
		{
			uint id = h.NewPlayer();
			if (before == null) return id;
			before(id);
			h.StartAgain();
			return id;
		}

		/// <summary>The name of the row of a screen's friend list that shows the user ("000", ...), null if none does.</summary>
		public static string Row(UIMenuCtrl screen, uint userId)
		{
			foreach (FriendPanel p in screen.GetComponentsInChildren<FriendPanel>())
			{
				if (p.friendData != null && p.friendData.user_id == userId) return p.name;
			}
			return null;
		}
	}
}
