// Stand-in for the game's server (not rebuilt): friends (list, search by user code = user id, request, accept,
// delete, favourite, with the friend limits), helpers for quests, and the present box (list, send a unit to a friend,
// open). The other users are the ones created on this server and the helper characters of server.json.
using System;
using System.Collections.Generic;
using System.Text.Json.Nodes;

namespace GameServer
{
	sealed partial class Game
	{
		const int HELPERS_MAX = 10;

		void RegisterSocial()
		{
			On("get_friends", GetFriends);
			On("get_helpers", GetHelpers);
			On("select_user_code", SelectUserCode);
			On("send_friend_request", SendFriendRequest);
			On("accept_friend_request", AcceptFriendRequest);
			On("delete_friend", DeleteFriend);
			On("favorite_friend", FavoriteFriend);
			On("get_presents", GetPresents);
			On("send_present", SendPresentTo);
			On("open_present", OpenPresent);
		}

		JsonNode GetFriends(Call c)
		{
			JsonArray list = new JsonArray();
			foreach (var e in c.User.Friends)
			{
				User f = FindUser(e.Key);
				if (f == null) continue;
				JsonObject o = new JsonObject
				{
					["user_id"] = f.Id,
					["user_name"] = f.Name,
					["rank"] = f.Rank,
					["friend_status"] = e.Value.Status,
					["invite_flag"] = 0,
					["update_date"] = J.Date(e.Value.Since),
					["last_play_date"] = J.Date(f.LastPlay),
					["isFavorite"] = e.Value.Favorite,
					["isInvalid"] = false,
				};
				LeaderFields(f, o);
				list.Add(o);
			}
			return list;
		}

		/// <summary>Friends first (favourites first), then other users nearest in rank; up to ten.</summary>
		JsonNode GetHelpers(Call c)
		{
			User u = c.User;
			List<User> others = new List<User>();
			foreach (User o in m_Users.Values)
			{
				// Users whose data moved away (no uuid) are not offered.
				if (o != u && (o.Npc || o.Uuid != null)) others.Add(o);
			}
			others.Sort((a, b) =>
			{
				int ka = HelperOrder(u, a), kb = HelperOrder(u, b);
				return ka != kb ? ka.CompareTo(kb) : a.Id.CompareTo(b.Id);
			});
			JsonArray list = new JsonArray();
			foreach (User o in others)
			{
				if (list.Count >= HELPERS_MAX) break;
				if (o.Leader() == null && o.Units.Count == 0) continue;
				FriendLink link;
				DateTime day;
				JsonObject h = new JsonObject
				{
					["user_id"] = o.Id,
					["user_name"] = o.Name,
					["rank"] = o.Rank,
					["last_play_date"] = J.Date(o.LastPlay),
					["friend"] = u.Friends.TryGetValue(o.Id, out link) && link.Status == FriendLink.FRIEND,
					["friend_point"] = u.HelperPointDay.TryGetValue(o.Id, out day) && day == c.Now.Date,
				};
				LeaderFields(o, h);
				h["attackTurnCount"] = 0;
				list.Add(h);
			}
			return list;
		}

		/// <summary>
		/// Favourite friends, friends, then by rank distance. A new player in the tutorial (its last step, 13, not told)
		/// is offered the stand-in's own helpers first: the lessons are made for them, whoever else plays.
		/// </summary>
		static int HelperOrder(User u, User o)
		{
			FriendLink link;
			if (u.Friends.TryGetValue(o.Id, out link) && link.Status == FriendLink.FRIEND) return link.Favorite ? -2000000 : -1000000;
			if (o.Npc && !User.GetBit(u.TutorialNew, TUTORIAL_DONE)) return -500000 + Math.Abs(o.Rank - u.Rank);
			return Math.Abs(o.Rank - u.Rank);
		}

		/// <summary>The new-player tutorial's last step (GlobalDefines.E_TUTO_NEW_500.COMPLEAT).</summary>
		const int TUTORIAL_DONE = 13;

		/// <summary>The user of a code (the user id); NO_USER for none or oneself.</summary>
		User Other(Call c, long code)
		{
			User o = FindUser(code);
			Check(o != null && o != c.User, NO_USER);
			return o;
		}

		JsonNode SelectUserCode(Call c)
		{
			User o = Other(c, J.Long(c.Req, "user_id"));
			JsonObject r = new JsonObject
			{
				["user_id"] = o.Id,
				["user_name"] = o.Name,
				["rank"] = o.Rank,
				["last_play_date"] = J.Date(o.LastPlay),
			};
			LeaderFields(o, r);
			return r;
		}

		JsonNode SendFriendRequest(Call c)
		{
			User u = c.User;
			User o = Other(c, J.Long(c.Req, "friend_user_id"));
			// Already friends, or a request either way: FRIEND_REQUEST_RECEIVED. A full list of the other user's stops
			// only the acceptance (the client takes TARGET_FRIENDS_FULL from accept_friend_request alone).
			Check(!u.Friends.ContainsKey(o.Id), FRIEND_REQUEST_RECEIVED);
			Check(u.FriendCount() < u.MaxFriend, MY_FRIENDS_FULL);
			u.Friends[o.Id] = new FriendLink { Status = FriendLink.SENT, Since = c.Now };
			o.Friends[u.Id] = new FriendLink { Status = FriendLink.RECEIVED, Since = c.Now };
			return Strings(o.Id);
		}

		JsonNode AcceptFriendRequest(Call c)
		{
			User u = c.User;
			List<User> from = new List<User>();
			foreach (long id in J.Longs(c.Req, "friend_user_id"))
			{
				User o = Other(c, id);
				FriendLink link;
				Check(u.Friends.TryGetValue(o.Id, out link) && link.Status == FriendLink.RECEIVED && !from.Contains(o), NO_USER);
				Check(o.FriendCount() < o.MaxFriend, TARGET_FRIENDS_FULL);
				from.Add(o);
			}
			Check(from.Count > 0, BAD_REQUEST);
			Check(u.FriendCount() + from.Count <= u.MaxFriend, MY_FRIENDS_FULL);
			foreach (User o in from)
			{
				u.Friends[o.Id] = new FriendLink { Status = FriendLink.FRIEND, Since = c.Now };
				o.Friends[u.Id] = new FriendLink { Status = FriendLink.FRIEND, Since = c.Now };
			}
			return Strings(from.ConvertAll(o => o.Id));
		}

		/// <summary>Ends a friendship, or withdraws or refuses a request, on both sides.</summary>
		JsonNode DeleteFriend(Call c)
		{
			User u = c.User;
			List<User> gone = new List<User>();
			foreach (long id in J.Longs(c.Req, "friend_user_id"))
			{
				User o = Other(c, id);
				Check(u.Friends.ContainsKey(o.Id), NO_USER);
				gone.Add(o);
			}
			Check(gone.Count > 0, BAD_REQUEST);
			foreach (User o in gone)
			{
				u.Friends.Remove(o.Id);
				o.Friends.Remove(u.Id);
			}
			return Strings(gone.ConvertAll(o => o.Id));
		}

		JsonNode FavoriteFriend(Call c)
		{
			User o = Other(c, J.Long(c.Req, "friend_user_id"));
			FriendLink link;
			Check(c.User.Friends.TryGetValue(o.Id, out link) && link.Status == FriendLink.FRIEND, NO_USER);
			link.Favorite = J.Int(c.Req, "favorite") != 0;
			return Strings(o.Id, link.Favorite ? 1 : 0);
		}

		JsonNode GetPresents(Call c)
		{
			return J.Array(c.User.Presents, p => new JsonObject
			{
				["serial_number"] = p.Serial,
				["send_user_id"] = p.From,
				["send_user_name"] = p.FromName,
				["present_type"] = p.Type,
				["present_param_0"] = p.Param0,
				["present_param_1"] = p.Param1,
				["message"] = p.Message,
				["date"] = J.Date(p.Date),
				["open_limit"] = 0,
			});
		}

		/// <summary>
		/// A unit to a friend's present box (type 4: unit id, level); not the leader, not one in a party, and only a unit
		/// whose master row allows presents.
		/// </summary>
		JsonNode SendPresentTo(Call c)
		{
			User u = c.User;
			User o = Other(c, J.Long(c.Req, "friend_user_id"));
			FriendLink link;
			Check(u.Friends.TryGetValue(o.Id, out link) && link.Status == FriendLink.FRIEND, NO_USER);
			Unit unit = u.FindUnit(J.ULong(c.Req, "unit_instance_id"));
			Check(unit != null && !u.InParty(unit.Id) && J.Int(Data.Unit(unit.UnitId), "present") != 0, LOGIC_ERROR);
			RemoveUnit(u, unit);
			SendPresent(o, u.Id, u.Name, 4, unit.UnitId, unit.Level, "", c.Now);
			return Strings(o.Id, unit.UnitId, unit.Level);
		}

		JsonNode OpenPresent(Call c)
		{
			User u = c.User;
			List<Present> open = new List<Present>();
			foreach (long serial in J.Longs(c.Req, "serial_number_list"))
			{
				Present p = u.Presents.Find(x => x.Serial == (ulong)serial);
				Check(p != null && !open.Contains(p), LOGIC_ERROR);
				open.Add(p);
			}
			Check(open.Count > 0, BAD_REQUEST);
			JsonArray got = new JsonArray();
			int opened = 0;
			foreach (Present p in open)
			{
				Unit unit;
				try
				{
					unit = GivePresent(u, p.Type, p.Param0, p.Param1, c.Now);
				}
				catch (Refuse)
				{
					// Past a limit: refused if it is the first, else the ones before it are opened.
					if (opened == 0) throw;
					break;
				}
				opened++;
				u.Presents.Remove(p);
				if (unit != null) got.Add(UnitDataJson(u, unit));
			}
			return new JsonObject { ["user"] = PlayerJson(u), ["get_units"] = got };
		}
	}
}
