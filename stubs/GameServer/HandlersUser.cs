// Stand-in for the game's server (not rebuilt): account endpoints — create_user, auth_user, login (login days and
// bonuses), names, moving the save data, the flags the client saves, tutorial progress, talks, bonuses, status.
using System;
using System.Collections.Generic;
using System.Text.Json.Nodes;

namespace GameServer
{
	sealed partial class Game
	{
		void RegisterUser()
		{
			On("create_user", CreateUser);
			On("auth_user", AuthUser);
			On("login", Login);
			On("change_user_name", c => { c.User.Name = CheckName(J.Str(c.Req, "user_name")); return Strings(c.User.Name); });
			On("make_password", MakePassword);
			On("move_save_data", MoveSaveData);
			On("save_tutorial_flags", SaveTutorialFlags);
			On("save_local_flags", SaveLocalFlags);
			On("save_unit_favorite_flags", SaveUnitFavoriteFlags);
			On("save_quest_new_flags", c => SaveFlags(c, c.User.QuestNewFlags, GameData.QUEST, "quest_id", 6));
			On("save_quest_area_new_flags", c => SaveFlags(c, c.User.AreaNewFlags, GameData.QUEST_AREA, "area_id", -1));
			On("save_quest_field_new_flags", c => SaveFlags(c, c.User.FieldNewFlags, GameData.QUEST_FIELD, "field_id", -1));
			On("save_talk_dialog_flags", SaveTalkDialogFlags);
			On("get_talk_dialog", GetTalkDialog);
			On("notify_tutorial_progress", NotifyTutorialProgress);
			On("push_notification_setting", c => { c.User.PushEnable = J.Int(c.Req, "enable_flag") != 0; return Strings(c.User.PushEnable ? 1 : 0); });
			On("post_review_present", PostReviewPresent);
			On("post_bonus", PostBonus);
			On("accept_invite_usercode", AcceptInviteUsercode);
			On("get_status", GetStatus);
		}

		string CheckName(string name)
		{
			name = name == null ? "" : name.Trim();
			int max = Data.RuleInt("name_max_length");
			Check(name.Length > 0 && (max <= 0 || name.Length <= max) && name.IndexOfAny(new[] { '<', '>', '&', '"', '\\' }) < 0, NG_NAME);
			return name;
		}

		JsonNode CreateUser(Call c)
		{
			string uuid = J.Str(c.Req, "uuid");
			Check(!string.IsNullOrEmpty(uuid), BAD_REQUEST);
			// A known uuid: NO_USER, upon which the client sends the request again with a new one.
			Check(!m_ByUuid.ContainsKey(uuid), NO_USER);
			string name = CheckName(J.Str(c.Req, "user_name"));
			int unitNo = J.Int(c.Req, "unit_no");
			Check(InRule("starter_units", unitNo) && Data.Unit(unitNo) != null, BAD_REQUEST);
			User u = NewUser(uuid, name, c.Now);
			Unit first = AddUnit(u, unitNo, 1, c.Now);
			u.Parties[0][0] = first.Id;
			User.SetBit(u.TutorialNew, 0, true);
			JsonObject r = PlayerJson(u);
			r["get_units"] = new JsonArray(UnitInfoJson(u, first));
			r["party"] = PartyJson(u);
			r["sv_local_now_date"] = J.Date(c.Now);
			r["ver_folder"] = J.Clone(Data.Rule("ver_folder"));
			return r;
		}

		bool InRule(string name, long value)
		{
			foreach (JsonNode n in Data.Rule(name) as JsonArray ?? new JsonArray())
			{
				if (J.Long(n) == value) return true;
			}
			return false;
		}

		JsonNode AuthUser(Call c)
		{
			string uuid = J.Str(c.Req, "uuid");
			User u;
			Check(!string.IsNullOrEmpty(uuid) && m_ByUuid.TryGetValue(uuid, out u), INVALID_USER);
			u = m_ByUuid[uuid];
			c.User = u;
			c.Session = OpenSession(u);
			u.LastPlay = c.Now;
			UpdateActionPoint(u, c.Now);
			JsonObject r = PlayerJson(u);
			if (m_MovedUuids.Contains(uuid))
			{
				// The data was moved to another device: bit 1 of system_flag, upon which this device drops its save.
				r["system_flag"] = 1;
			}
			return r;
		}

		JsonNode Login(Call c)
		{
			User u = c.User;
			DateTime today = c.Now.Date;
			bool bonus = u.LastLoginDay != today;
			if (bonus)
			{
				if (u.LastLoginDay.Year != today.Year || u.LastLoginDay.Month != today.Month) u.LoginDays = 0;
				u.LoginDays++;
				u.TotalLoginDays++;
				u.SequenceLoginDays = u.LastLoginDay == today.AddDays(-1) ? u.SequenceLoginDays + 1 : 1;
				u.LastLoginDay = today;
				// The monthly bonus of the n-th login day of the month. The sequence bonus of n days in a row is no present:
				// the client raises the party's values from sequence_login_days and the sequence table.
				JsonObject monthly = Data.Row(GameData.LOGIN_BONUS, "day", u.LoginDays);
				if (monthly != null)
				{
					int type = J.Int(monthly, "present_type");
					SendPresent(u, 0, "", type, J.Int(monthly, "present_param"), type == 4 ? 1 : 0, "Login bonus: day " + u.LoginDays + ".", c.Now);
				}
			}
			JsonArray collection = new JsonArray();
			foreach (var e in u.Collected) collection.Add(new JsonObject { ["unit_id"] = e.Key, ["status"] = 100, ["level"] = Math.Min(255, e.Value) });
			JsonArray events = new JsonArray();
			foreach (var e in u.MapEventCount) events.Add(new JsonObject { ["event_id"] = e.Key, ["count"] = e.Value });
			JsonObject r = new JsonObject
			{
				["friend_point"] = u.FriendPoint,
				["help_count"] = u.HelpCount,
				["received_friend_point"] = u.ReceivedFriendPoint,
				["login_days"] = u.LoginDays,
				["login_bonus"] = bonus,
				["sequence_login_days"] = u.SequenceLoginDays,
				["review_bonus"] = u.ReviewDone,
				["move_password"] = u.MovePassword ?? "",
				["payment_total"] = 0,
				["bonus_flags"] = J.Bytes(u.BonusFlags),
				["push_enable_flag"] = u.PushEnable,
				["tomorrow_timestamp"] = Unix(today.AddDays(1)),
				["sv_local_now_date"] = J.Date(c.Now),
				["unit_collection"] = collection,
				["quest_challenge_state"] = ChallengeJson(u, 0),
				["quest_challenge_reward_state"] = RewardStateJson(u),
				["sp_event_point_list"] = new JsonArray(),
				["map_event_count"] = events,
			};
			// Reported once: the friend points and helps the user's units earned as helpers since the last login.
			u.ReceivedFriendPoint = 0;
			u.HelpCount = 0;
			return r;
		}

		JsonNode MakePassword(Call c)
		{
			c.User.MovePassword = m_Random.Next(100000, 1000000).ToString();
			return new JsonObject { ["password"] = c.User.MovePassword };
		}

		JsonNode MoveSaveData(Call c)
		{
			User from = FindUser(J.Long(c.Req, "move_user_id"));
			Check(from == null || from != c.User, MOVESAVEDATA_EQUAL_USERID);
			string password = J.Str(c.Req, "password");
			Check(from != null && !from.Npc && from.MovePassword != null && from.MovePassword == password, LOGIC_ERROR);
			// This device's uuid now opens the moved data; the old device is told so at its next auth.
			if (from.Uuid != null) m_MovedUuids.Add(from.Uuid);
			string uuid = c.User.Uuid;
			c.User.Uuid = null;
			from.Uuid = uuid;
			m_ByUuid[uuid] = from;
			from.MovePassword = null;
			c.User = from;
			c.Session = OpenSession(from);
			return Strings(from.Id);
		}

		JsonNode SaveTutorialFlags(Call c)
		{
			User u = c.User;
			int i = 0;
			foreach (long b in J.Longs(c.Req, "tutorial_flags"))
			{
				if (i < u.TutorialFlags.Length) u.TutorialFlags[i] |= (byte)b;
				i++;
			}
			if (c.Req.ContainsKey("flag_no")) User.SetBit(u.TutorialFlags, J.Int(c.Req, "flag_no"), true);
			return new JsonObject { ["tutorial_flags"] = J.Bytes(u.TutorialFlags) };
		}

		JsonNode SaveLocalFlags(Call c)
		{
			JsonArray a = J.Arr(c.Req, "unit_collection_flags");
			byte[] flags = new byte[a.Count];
			for (int i = 0; i < flags.Length; i++) flags[i] = (byte)J.Long(a[i]);
			c.User.UnitCollectionFlags = flags;
			// Data revision 4 done: the client sends its local flags only once.
			User.SetBit(c.User.TutorialFlags, 4, true);
			int set = 0;
			for (int i = 0; i < flags.Length * 8; i++) if (User.GetBit(flags, i)) set++;
			return Strings(set);
		}

		JsonNode SaveUnitFavoriteFlags(Call c)
		{
			List<ulong> changed = new List<ulong>();
			foreach (JsonObject f in J.Objects(J.Arr(c.Req, "flags")))
			{
				Unit unit = c.User.FindUnit(J.ULong(f, "instance_id"));
				if (unit == null) continue;
				unit.Favorite = J.Int(f, "flag") != 0 ? 1 : 0;
				changed.Add(unit.Id);
			}
			User.SetBit(c.User.TutorialFlags, 5, true);
			return Strings(changed);
		}

		/// <summary>New flags by the flag_no of the quest, area or field named in each entry.</summary>
		JsonNode SaveFlags(Call c, byte[] flags, int table, string idKey, int revisionBit)
		{
			List<long> changed = new List<long>();
			foreach (JsonObject f in J.Objects(J.Arr(c.Req, "flags")))
			{
				JsonObject row = Data.Row(table, "id", J.Long(f, idKey));
				if (row == null) continue;
				User.SetBit(flags, J.Int(row, "flag_no"), J.Int(f, "flag") != 0);
				changed.Add(J.Long(f, idKey));
			}
			if (revisionBit >= 0) User.SetBit(c.User.TutorialFlags, revisionBit, true);
			return Strings(changed);
		}

		JsonNode SaveTalkDialogFlags(Call c)
		{
			JsonObject header = Data.Row(GameData.TALK_DIALOG, "id", J.Long(c.Req, "talk_id"));
			Check(header != null, LOGIC_ERROR);
			User.SetBit(c.User.TalkReadFlags, J.Int(header, "flag_no"), J.Int(c.Req, "flag") != 0);
			return Strings(J.Long(header, "id"));
		}

		JsonNode GetTalkDialog(Call c)
		{
			long id = J.Long(c.Req, "talk_id");
			foreach (JsonObject talk in J.Objects(Data.Rule("talks") as JsonArray))
			{
				if (J.Long(talk, "talk_id") == id) return talk.DeepClone();
			}
			throw new Refuse(LOGIC_ERROR);
		}

		JsonNode NotifyTutorialProgress(Call c)
		{
			int no = J.Int(c.Req, "tutorial_no");
			Check(no >= 0 && no < 32, BAD_REQUEST);
			User.SetBit(J.Int(c.Req, "user_type") == 1 ? c.User.TutorialNew : c.User.TutorialExi, no, true);
			return Strings(no);
		}

		JsonNode PostReviewPresent(Call c)
		{
			if (!c.User.ReviewDone)
			{
				c.User.ReviewDone = true;
				SendPresent(c.User, Data.Rule("review_present") as JsonObject, c.Now);
			}
			return new JsonObject { ["tutorial_flags"] = J.Bytes(c.User.TutorialFlags) };
		}

		JsonNode PostBonus(Call c)
		{
			int bit = J.Int(c.Req, "bit");
			Check(bit >= 0 && bit < c.User.BonusFlags.Length * 8, BAD_REQUEST);
			if (!User.GetBit(c.User.BonusFlags, bit))
			{
				User.SetBit(c.User.BonusFlags, bit, true);
				SendPresent(c.User, Data.Rule("bonus_rewards", bit.ToString()) as JsonObject, c.Now);
			}
			return new JsonObject { ["bonus_flags"] = J.Bytes(c.User.BonusFlags) };
		}

		JsonNode AcceptInviteUsercode(Call c)
		{
			long code = J.Long(c.Req, c.Req.ContainsKey("user_code") ? "user_code" : "invite_user_id");
			User inviter = FindUser(code);
			Check(inviter != null && inviter != c.User && !inviter.Npc, NO_USER);
			Check(!c.User.InviteUsed, LOGIC_ERROR);
			c.User.InviteUsed = true;
			JsonObject gift = Data.Rule("invite_present") as JsonObject;
			SendPresent(c.User, gift, c.Now);
			SendPresent(inviter, gift, c.Now);
			return Strings(inviter.Id);
		}

		JsonNode GetStatus(Call c)
		{
			// draw_info: how many gachas are open now.
			int open = 0;
			foreach (JsonObject g in J.Objects(Data.Table(GameData.GACHA_ITEM))) if (GachaOpen(g, c.Now)) open++;
			return new JsonObject { ["draw_info"] = open };
		}
	}
}
