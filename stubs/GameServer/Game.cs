// Stand-in for the game's server (not rebuilt): the endpoints of ComManager's PhpData table, by name, over the state in
// memory. Each reply is the JSON the client parses for that endpoint: "code" first (COM_RESULT), "session_id", and on
// success "result" in the shape of the CommunicationRTD.Response* class. Sessions: auth_user opens one per user (the
// RTDSESSID header, sent again with every reply of that session); a request without a known session gets AUTH_REQUIRED,
// upon which the client authorizes again.
using System;
using System.Collections.Generic;
using System.Text.Json.Nodes;

namespace GameServer
{
	sealed partial class Game
	{
		// COM_RESULT values the server sends.
		public const int SUCCESS = 0x1000, BAD_REQUEST = 0x0101, AUTH_REQUIRED = 0x0103, LOGIC_ERROR = 0x0105,
			INVALID_USER = 0x0107, NO_USER = 0x2001, NG_NAME = 0x2002, ACTION_POINT_FULL = 0x2100,
			PAID_POINT_NOT_ENOUGH = 0x2101, QUEST_BAD_CONDITION = 0x2102, MY_FRIENDS_FULL = 0x2200,
			TARGET_FRIENDS_FULL = 0x2201, FRIEND_REQUEST_RECEIVED = 0x2202, BUY_MAX_FRIEND_LIMIT = 0x2203,
			GACHA_OUT_OF_PERIOD = 0x2300, PURCHASE_FUNCTION_FAILD = 0x2400, PURCHASE_OVER_LIMIT = 0x2403,
			MOVESAVEDATA_EQUAL_USERID = 0x2501, YORITREE_TIME_SLIPPED = 0x2600;

		/// <summary>One request: its JSON, the user of its session (null before auth) and the time it is served.</summary>
		sealed class Call
		{
			public JsonObject Req;
			public User User;
			public string Session;
			public DateTime Now;
		}

		/// <summary>A refusal: the handler stops and the reply carries only the code.</summary>
		sealed class Refuse : Exception
		{
			public readonly int Code;
			public Refuse(int code) { Code = code; }
		}

		delegate JsonNode Handler(Call c);

		public readonly GameData Data;
		readonly object m_Lock = new object();
		readonly Dictionary<string, Handler> m_Handlers = new Dictionary<string, Handler>();
		readonly HashSet<string> m_NoSession = new HashSet<string> { "create_user", "auth_user", "get_status" };
		readonly Dictionary<uint, User> m_Users = new Dictionary<uint, User>();
		readonly Dictionary<string, User> m_ByUuid = new Dictionary<string, User>();
		readonly HashSet<string> m_MovedUuids = new HashSet<string>();
		readonly Dictionary<string, uint> m_Sessions = new Dictionary<string, uint>();
		readonly Random m_Random = new Random();
		uint m_NextUserId = 100001;
		ulong m_NextInstance = 1001;
		ulong m_NextSerial = 1;

		public Game(GameData data)
		{
			Data = data;
			RegisterUser();
			RegisterMaster();
			RegisterQuest();
			RegisterUnit();
			RegisterShop();
			RegisterSocial();
			RegisterTree();
			foreach (JsonObject npc in J.Objects(Data.Rule("npc_users") as JsonArray))
			{
				AddNpc(npc, DateTime.Now);
			}
		}

		void On(string name, Handler h) { m_Handlers[name] = h; }

		/// <summary>Serves one API call; sessionOut is the value for the RTDSESSID header (null: none).</summary>
		public JsonObject Api(string name, JsonObject req, string session, out string sessionOut)
		{
			lock (m_Lock)
			{
				Call c = new Call { Req = req ?? new JsonObject(), Now = DateTime.Now };
				uint userId;
				User user;
				if (session != null && m_Sessions.TryGetValue(session, out userId) && m_Users.TryGetValue(userId, out user))
				{
					c.User = user;
					c.Session = session;
				}
				sessionOut = c.Session;
				Handler h;
				if (!m_Handlers.TryGetValue(name, out h))
				{
					return Reply(BAD_REQUEST, c, null);
				}
				if (req == null)
				{
					return Reply(BAD_REQUEST, c, null);
				}
				if (c.User == null && !m_NoSession.Contains(name))
				{
					return Reply(AUTH_REQUIRED, c, null);
				}
				if (c.User != null)
				{
					c.User.LastPlay = c.Now;
					UpdateActionPoint(c.User, c.Now);
				}
				try
				{
					JsonNode result = h(c);
					sessionOut = c.Session;
					JsonObject full = result as JsonObject;
					if (full != null && full.ContainsKey("code"))
					{
						return full;
					}
					return Reply(SUCCESS, c, result);
				}
				catch (Refuse r)
				{
					sessionOut = c.Session;
					return Reply(r.Code, c, null);
				}
			}
		}

		static JsonObject Reply(int code, Call c, JsonNode result)
		{
			JsonObject o = new JsonObject { ["code"] = code, ["session_id"] = c.Session };
			if (code == SUCCESS) o["result"] = result ?? new JsonArray();
			return o;
		}

		/// <summary>A reply with more top-level fields than "result" (master hashes, gacha units, map events).</summary>
		static JsonObject Full(Call c, int code = SUCCESS)
		{
			return new JsonObject { ["code"] = code, ["session_id"] = c.Session };
		}

		/// <summary>
		/// The string[] result of the calls whose reply carries no data (ResponseSimple and the like): what the call
		/// changed, as text.
		/// </summary>
		static JsonArray Strings(System.Collections.IEnumerable items)
		{
			JsonArray a = new JsonArray();
			foreach (object o in items) a.Add(Convert.ToString(o, System.Globalization.CultureInfo.InvariantCulture));
			return a;
		}

		static JsonArray Strings(params object[] items) { return Strings((System.Collections.IEnumerable)items); }

		static void Check(bool ok, int code)
		{
			if (!ok) throw new Refuse(code);
		}

		static long Unix(DateTime t) { return (long)(t.ToUniversalTime() - DateTime.UnixEpoch).TotalSeconds; }

		// ---- users ----

		User NewUser(string uuid, string name, DateTime now)
		{
			User u = new User { Id = m_NextUserId++, Uuid = uuid, Name = name, Created = now, LastPlay = now };
			u.ActionPoint = Data.RuleInt("start", "action_point");
			u.MaxActionPoint = Data.RuleInt("start", "max_action_point");
			u.ApBase = Unix(now);
			u.GameMoney = Data.RuleInt("start", "game_money");
			u.PaidPoint = Data.RuleInt("start", "paid_point");
			u.FreePaidPoint = Data.RuleInt("start", "free_paid_point");
			u.FriendPoint = Data.RuleInt("start", "friend_point");
			u.MaxUnit = Data.RuleInt("start", "max_unit");
			u.MaxCost = Data.RuleInt("start", "max_cost");
			u.MaxFriend = Data.RuleInt("start", "max_friend");
			u.MaxAccessory = Data.RuleInt("start", "max_accessory");
			int count = Math.Max(1, Data.RuleInt("party", "count"));
			int members = Math.Max(1, Data.RuleInt("party", "members"));
			u.Parties = new ulong[count][];
			for (int i = 0; i < count; i++) u.Parties[i] = new ulong[members];
			m_Users[u.Id] = u;
			if (uuid != null) m_ByUuid[uuid] = u;
			return u;
		}

		void AddNpc(JsonObject npc, DateTime now)
		{
			User u = NewUser(null, J.Str(npc, "user_name"), now);
			u.Npc = true;
			u.Rank = Math.Max(1, J.Int(npc, "rank"));
			JsonObject rank = Data.Row(GameData.USER_RANK, "rank", u.Rank);
			if (rank != null) u.Exp = J.Int(rank, "need_exp");
			Unit leader = AddUnit(u, J.Int(npc, "unit_id"), Math.Max(1, J.Int(npc, "unit_level")), now);
			u.Parties[0][0] = leader.Id;
		}

		User FindUser(long id)
		{
			User u;
			return id > 0 && id <= uint.MaxValue && m_Users.TryGetValue((uint)id, out u) ? u : null;
		}

		string OpenSession(User u)
		{
			List<string> old = new List<string>();
			foreach (KeyValuePair<string, uint> s in m_Sessions) if (s.Value == u.Id) old.Add(s.Key);
			foreach (string s in old) m_Sessions.Remove(s);
			string id = Guid.NewGuid().ToString("N");
			m_Sessions[id] = u.Id;
			return id;
		}

		/// <summary>One point per ap_recover_seconds up to the maximum, counted from ApBase.</summary>
		void UpdateActionPoint(User u, DateTime now)
		{
			long step = Math.Max(1, Data.RuleInt("ap_recover_seconds"));
			long t = Unix(now);
			if (u.ActionPoint >= u.MaxActionPoint)
			{
				u.ApBase = t;
				return;
			}
			long gained = (t - u.ApBase) / step;
			if (gained <= 0) return;
			u.ActionPoint = (int)Math.Min(u.MaxActionPoint, u.ActionPoint + gained);
			u.ApBase = u.ActionPoint >= u.MaxActionPoint ? t : u.ApBase + gained * step;
		}

		void AddMoney(User u, long money)
		{
			u.GameMoney = (int)Math.Clamp(u.GameMoney + money, 0, Data.RuleInt("limits", "game_money"));
		}

		void AddFriendPoint(User u, long fp)
		{
			u.FriendPoint = (int)Math.Clamp(u.FriendPoint + fp, 0, Data.RuleInt("limits", "friend_point"));
		}

		/// <summary>Player exp; ranks go up while the exp reaches the next rank's need_exp, each paying its row's rewards.</summary>
		void AddPlayerExp(User u, long exp)
		{
			u.Exp = (int)Math.Min(int.MaxValue, u.Exp + Math.Max(0, exp));
			while (true)
			{
				JsonObject next = Data.Row(GameData.USER_RANK, "rank", u.Rank + 1);
				if (next == null || u.Exp < J.Int(next, "need_exp")) break;
				u.Rank++;
				AddMoney(u, J.Int(next, "game_money"));
				AddFriendPoint(u, J.Int(next, "friend_point"));
				int flags = J.Int(next, "flags");
				if ((flags & 1) != 0) u.MaxActionPoint++;
				if ((flags & 4) != 0) u.MaxFriend++;
				u.ActionPoint = Math.Max(u.ActionPoint, u.MaxActionPoint);
			}
		}

		// ---- units: the level rules of the client's UnitData ----

		static int LevelExp(JsonObject master, int lv)
		{
			if (master == null || lv <= 0) return 0;
			int lvMax = J.Int(master, "lv_max");
			if (lvMax > 0 && lv >= lvMax) lv = lvMax - 1;
			long exp = (long)J.Int(master, "exp_base") * lv * (lv + 1) / 2;
			return exp > int.MaxValue ? int.MaxValue : (int)exp;
		}

		/// <summary>Adds exp to the unit, levelling up to lv_max; returns the exp it could not take.</summary>
		int AddUnitExp(Unit unit, int exp)
		{
			JsonObject m = Data.Unit(unit.UnitId);
			if (m == null || exp <= 0) return Math.Max(0, exp);
			int lvMax = J.Int(m, "lv_max");
			while (exp > 0 && unit.Level < lvMax)
			{
				int need = LevelExp(m, unit.Level) - unit.Exp;
				if (need <= 0)
				{
					unit.Level++;
					continue;
				}
				if (exp >= need)
				{
					unit.Exp += need;
					exp -= need;
					unit.Level++;
				}
				else
				{
					unit.Exp += exp;
					exp = 0;
				}
			}
			return exp;
		}

		Unit AddUnit(User u, int unitId, int level, DateTime now)
		{
			JsonObject m = Data.Unit(unitId);
			int lvMax = m != null ? Math.Max(1, J.Int(m, "lv_max")) : 1;
			level = Math.Clamp(level, 1, lvMax);
			Unit unit = new Unit { Id = m_NextInstance++, UnitId = unitId, Level = level, Exp = LevelExp(m, level - 1), Got = now };
			u.Units.Add(unit);
			Collect(u, unit);
			return unit;
		}

		static void Collect(User u, Unit unit)
		{
			int lv;
			u.Collected.TryGetValue(unit.UnitId, out lv);
			u.Collected[unit.UnitId] = Math.Max(lv, unit.Level);
		}

		void RemoveUnit(User u, Unit unit)
		{
			u.Units.Remove(unit);
			u.RemoveFromParties(unit.Id);
			foreach (Accessory a in u.Accessories)
			{
				if (a.EquipUnit == unit.Id) a.EquipUnit = 0;
			}
		}

		// ---- presents ----

		void SendPresent(User to, uint from, string fromName, int type, int p0, int p1, string message, DateTime now)
		{
			to.Presents.Add(new Present { Serial = m_NextSerial++, From = from, FromName = fromName ?? "", Type = type, Param0 = p0, Param1 = p1, Message = message ?? "", Date = now });
		}

		void SendPresent(User to, JsonObject rule, DateTime now)
		{
			if (rule == null) return;
			SendPresent(to, 0, "", J.Int(rule, "type"), J.Int(rule, "param_0"), J.Int(rule, "param_1"), J.Str(rule, "message"), now);
		}

		/// <summary>
		/// Gives a present's contents (type 1 gold, 2 friend points, 3 and 5 quartz, 4 a unit of id param_0 at level
		/// param_1); refuses when it would pass a limit. Returns the unit given, if any.
		/// </summary>
		Unit GivePresent(User u, int type, int p0, int p1, DateTime now)
		{
			switch (type)
			{
			case 1:
				Check(u.GameMoney + (long)p0 <= Data.RuleInt("limits", "game_money"), LOGIC_ERROR);
				AddMoney(u, p0);
				return null;
			case 2:
				Check(u.FriendPoint + (long)p0 <= Data.RuleInt("limits", "friend_point"), LOGIC_ERROR);
				AddFriendPoint(u, p0);
				return null;
			case 3:
			case 5:
				Check(u.TotalPaidPoint + (long)p0 <= Data.RuleInt("limits", "paid_point"), LOGIC_ERROR);
				u.FreePaidPoint += p0;
				return null;
			case 4:
				Check(Data.Unit(p0) != null, LOGIC_ERROR);
				Check(u.Units.Count < u.MaxUnit, LOGIC_ERROR);
				return AddUnit(u, p0, Math.Max(1, p1), now);
			default:
				throw new Refuse(LOGIC_ERROR);
			}
		}

		// ---- reply shapes ----

		/// <summary>CommunicationRTD.ComPlayerData.</summary>
		JsonObject PlayerJson(User u)
		{
			return new JsonObject
			{
				["user_id"] = u.Id,
				["user_name"] = u.Name,
				["action_point"] = u.ActionPoint,
				["action_point_recover"] = u.ApBase,
				["max_action_point"] = u.MaxActionPoint,
				["game_money"] = u.GameMoney,
				["total_paid_point"] = u.TotalPaidPoint,
				["paid_point"] = u.PaidPoint,
				["free_paid_point"] = u.FreePaidPoint,
				["friend_point"] = u.FriendPoint,
				["rank"] = u.Rank,
				["exp"] = u.Exp,
				["max_unit"] = u.MaxUnit,
				["max_cost"] = u.MaxCost,
				["max_friend"] = u.MaxFriend,
				["max_accessory"] = u.MaxAccessory,
				["login_days"] = u.LoginDays,
				["sequence_login_days"] = u.SequenceLoginDays,
				["system_flag"] = 0,
				["payment_total"] = 0,
				["remaining_sec"] = 0,
				["tutorial_flags"] = J.Bytes(u.TutorialFlags),
				["quest_clear_flags"] = J.Bytes(u.QuestClearFlags),
				["quest_new_flags"] = J.Bytes(u.QuestNewFlags),
				["talk_dialog_read_flags"] = J.Bytes(u.TalkReadFlags),
				["quest_area_new_flags"] = J.Bytes(u.AreaNewFlags),
				["quest_field_new_flags"] = J.Bytes(u.FieldNewFlags),
				["quest_challenge_state"] = ChallengeJson(u, 0),
				["quest_challenge_reward_state"] = RewardStateJson(u),
				["tutorial_new_500"] = J.Bytes(u.TutorialNew),
				["tutorial_exi_500"] = J.Bytes(u.TutorialExi),
			};
		}

		/// <summary>QuestChallengeState list, of one quest or (0) of all.</summary>
		static JsonArray ChallengeJson(User u, int questId)
		{
			JsonArray a = new JsonArray();
			foreach (long[] s in u.Challenges)
			{
				if (questId != 0 && s[0] != questId) continue;
				a.Add(new JsonObject { ["quest_id"] = s[0], ["challenge_id"] = s[1], ["state"] = 1 });
			}
			return a;
		}

		static JsonArray RewardStateJson(User u)
		{
			JsonArray a = new JsonArray();
			foreach (int id in u.ChallengeRewards) a.Add(new JsonObject { ["reward_id"] = id, ["state"] = 1 });
			return a;
		}

		/// <summary>CommunicationRTD.UnitInfo.</summary>
		JsonObject UnitInfoJson(User u, Unit unit)
		{
			string date = J.Date(unit.Got);
			return new JsonObject
			{
				["instance_id"] = unit.Id,
				["user_id"] = u.Id,
				["unit_id"] = unit.UnitId,
				["member_id"] = 0,
				["leader"] = 0,
				["level"] = unit.Level,
				["exp"] = unit.Exp,
				["bonus_life"] = unit.BonusLife,
				["bonus_attack"] = unit.BonusAttack,
				["bonus_heal"] = unit.BonusHeal,
				["bonus_limit"] = unit.BonusLimit,
				["attribute_exp"] = unit.AttributeExp,
				["last_active_date"] = date,
				["last_use_date"] = date,
				["last_breed_date"] = date,
			};
		}

		/// <summary>MasterDataRTD.UnitData (the fields the server gives; the client fills in the rest).</summary>
		JsonObject UnitDataJson(User u, Unit unit)
		{
			return new JsonObject
			{
				["instance_id"] = unit.Id,
				["user_id"] = u.Id,
				["unit_id"] = unit.UnitId,
				["member_id"] = 0,
				["level"] = unit.Level,
				["total_exp"] = unit.Exp,
				["cur_exp"] = unit.Exp - LevelExp(Data.Unit(unit.UnitId), unit.Level - 1),
				["favorite"] = unit.Favorite,
				["bonus_limit"] = unit.BonusLimit,
				["bonus_life"] = unit.BonusLife,
				["bonus_attack"] = unit.BonusAttack,
				["bonus_heal"] = unit.BonusHeal,
				["attribute_exp"] = unit.AttributeExp,
			};
		}

		static JsonObject AccessoryJson(Accessory a)
		{
			return new JsonObject { ["instance_id"] = a.Id, ["unit_id"] = a.UnitId, ["equip_instance_id"] = a.EquipUnit };
		}

		/// <summary>MasterDataRTD.PartyInfo.</summary>
		static JsonObject PartyJson(User u)
		{
			JsonArray parties = new JsonArray();
			foreach (ulong[] p in u.Parties) parties.Add(new JsonObject { ["instanceIds"] = J.Array(p, id => (JsonNode)id) });
			return new JsonObject { ["active"] = u.ActiveParty, ["party"] = parties };
		}

		/// <summary>The leader unit fields other users see (friend list, helpers, search).</summary>
		void LeaderFields(User u, JsonObject o)
		{
			Unit leader = u.Leader() ?? (u.Units.Count > 0 ? u.Units[0] : null);
			o["unit_id"] = leader != null ? leader.UnitId : 0;
			o["unit_level"] = leader != null ? leader.Level : 0;
			o["unit_bonus_life"] = leader != null ? leader.BonusLife : 0;
			o["unit_bonus_attack"] = leader != null ? leader.BonusAttack : 0;
			o["unit_bonus_heal"] = leader != null ? leader.BonusHeal : 0;
			JsonArray acce = new JsonArray();
			if (leader != null)
			{
				foreach (Accessory a in u.Accessories)
				{
					if (a.EquipUnit == leader.Id) acce.Add(new JsonObject { ["unit_id"] = a.UnitId });
				}
			}
			o["equip_acce"] = acce;
		}
	}
}
