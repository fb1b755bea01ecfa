// Stand-in for the game's server (not rebuilt): quests — order_quest (takes action points and a map event's run, decides the enemies and their
// drops from the level data), clear_quest / clear_quest2 / clear_quest3 (exp, money, unit exp, the dropped books,
// missions, first-clear reward), continue_quest, get_quest_info, notify_gameover_retire, mission rewards, map events.
using System;
using System.Collections.Generic;
using System.Text.Json.Nodes;

namespace GameServer
{
	sealed partial class Game
	{
		void RegisterQuest()
		{
			On("order_quest", OrderQuest);
			On("clear_quest", c => ClearQuests(c, 1));
			On("clear_quest2", c => ClearQuests(c, 2));
			On("clear_quest3", c => ClearQuests(c, 3));
			On("continue_quest", ContinueQuest);
			On("get_quest_info", GetQuestInfo);
			On("notify_gameover_retire", NotifyGameoverRetire);
			On("post_quest_challenge_reward", PostQuestChallengeReward);
			On("post_map_event", PostMapEvent);
		}

		JsonNode OrderQuest(Call c)
		{
			User u = c.User;
			int questId = J.Int(c.Req, "quest_id");
			JsonObject quest = Data.Quest(questId);
			Check(quest != null && Data.Level(questId) != null, QUEST_BAD_CONDITION);
			int floor = Math.Max(0, J.Int(c.Req, "floor"));
			int resume = J.Int(c.Req, "resume_id");
			QuestRun run = u.Run;
			bool same = run != null && run.QuestId == questId;
			if (same && resume == questId && floor == run.Floor)
			{
				// Resuming the quest in progress: the same enemies, no action points.
			}
			else if (same && floor > run.Floor)
			{
				// The next floor of the quest in progress.
				run.Floor = floor;
				MakeEnemies(run, questId, floor);
			}
			else
			{
				int cost = J.Int(quest, "stamina");
				if (J.Int(c.Req, "bonus_stamina") == 1) cost = (cost + 1) / 2;
				Check(u.ActionPoint >= cost, QUEST_BAD_CONDITION);
				// A map event's quest uses one of the event's runs.
				uint mapEvent = (uint)J.Long(quest, "parent_map_event_id");
				if (mapEvent != 0)
				{
					JsonObject ev = Data.Row(GameData.MAP_EVENT, "id", mapEvent);
					uint used;
					u.MapEventCount.TryGetValue(mapEvent, out used);
					Check(ev != null && used < J.Int(ev, "max_count"), QUEST_BAD_CONDITION);
					u.MapEventCount[mapEvent] = used + 1;
				}
				u.ActionPoint -= cost;
				run = new QuestRun { QuestId = questId, Floor = floor };
				u.Run = run;
				User helper = FindUser(J.Long(c.Req, "helper_user_id"));
				if (helper != null && helper != u)
				{
					run.Helper = helper.Id;
					HelperFriendPoint(u, helper, c.Now);
				}
				MakeEnemies(run, questId, floor);
			}
			return new JsonObject
			{
				["action_point"] = u.ActionPoint,
				["action_point_recover"] = u.ApBase,
				["enemy_info_list"] = run.Enemies.DeepClone(),
			};
		}

		/// <summary>Friend points for using a helper, once a day per helper; the helper's owner gets as many.</summary>
		void HelperFriendPoint(User u, User helper, DateTime now)
		{
			DateTime day;
			if (u.HelperPointDay.TryGetValue(helper.Id, out day) && day == now.Date) return;
			u.HelperPointDay[helper.Id] = now.Date;
			FriendLink link;
			bool friend = u.Friends.TryGetValue(helper.Id, out link) && link.Status == FriendLink.FRIEND;
			int fp = Data.RuleInt("helper_friend_point", friend ? "friend" : "other");
			AddFriendPoint(u, fp);
			AddFriendPoint(helper, fp);
			helper.ReceivedFriendPoint += fp;
			helper.HelpCount++;
		}

		/// <summary>
		/// The enemies of one floor (EnemyInfo): one per map cell holding an enemy set of the level's enemy table, then
		/// the bosses; each may drop a book from its drop table.
		/// </summary>
		void MakeEnemies(QuestRun run, int questId, int floor)
		{
			JsonObject level = Data.Level(questId);
			JsonObject table = J.Obj(level, "enemy_table_master");
			string map = J.Str(level, "map_data") ?? "";
			int width = Math.Max(1, J.Int(level, "width"));
			int cells = Math.Min(width * J.Int(level, "height"), map.Length / 2);
			run.Enemies = new JsonArray();
			for (int i = 0; i < cells; i++)
			{
				int content = Convert.ToInt32(map.Substring(i * 2, 2), 16) & 31;
				if (content == 0 || content >= 24) continue;
				JsonObject arrange = FindArrange(J.Arr(table, "enemy_list"), content);
				if (arrange == null || J.Int(arrange, "enemy_id") == 0) continue;
				run.Enemies.Add(EnemyInfo(run, 0, J.Int(arrange, "enemy_id"), i % width, i / width, arrange, floor));
			}
			foreach (JsonObject boss in J.Objects(J.Arr(table, "boss_list")))
			{
				run.Enemies.Add(EnemyInfo(run, 1, J.Int(boss, "set_id"), 0, 0, boss, floor));
			}
		}

		static JsonObject FindArrange(JsonArray list, int setId)
		{
			foreach (JsonObject a in J.Objects(list)) if (J.Int(a, "set_id") == setId) return a;
			return null;
		}

		JsonObject EnemyInfo(QuestRun run, int type, int enemyId, int x, int y, JsonObject arrange, int floor)
		{
			JsonObject enemy = Data.Row(GameData.ENEMY_UNIT, "id", J.Int(arrange, "enemy_id"));
			int dropUnit = 0, dropLevel = 0;
			foreach (JsonObject d in J.Objects(Data.Rule("drops", J.Int(arrange, "drop_id").ToString()) as JsonArray))
			{
				if (m_Random.Next(100) < J.Int(d, "rate"))
				{
					dropUnit = J.Int(d, "unit_id");
					dropLevel = Math.Max(1, J.Int(d, "level"));
					run.Drops.Add(dropUnit);
					break;
				}
			}
			return new JsonObject
			{
				["enemy_type"] = type,
				["enemy_id"] = enemyId,
				["x"] = x,
				["y"] = y,
				["flag"] = true,
				["drop_unit_id"] = dropUnit,
				["drop_unit_level"] = dropLevel,
				["unit_exp"] = enemy != null ? J.Int(enemy, "soul_pt") * (floor + 1) : 0,
				["add_attribute_exp"] = enemy != null && J.Int(enemy, "attribute") != 0 ? 1 : 0,
				["sp_event_point"] = 0,
			};
		}

		/// <summary>
		/// clear_quest (1: one quest, with the yorishiro unit), clear_quest2 (a list of floors) and clear_quest3 (a list
		/// with unit exp for the party). Every entry must be the quest in progress; books count only if its enemies drop
		/// them. The reply entry's user is the player after that entry.
		/// </summary>
		JsonNode ClearQuests(Call c, int version)
		{
			User u = c.User;
			List<JsonObject> list = new List<JsonObject>();
			if (version == 1) list.Add(c.Req);
			else list.AddRange(J.Objects(J.Arr(c.Req, "list")));
			Check(list.Count > 0, BAD_REQUEST);
			Check(u.Run != null, LOGIC_ERROR);
			foreach (JsonObject q in list) Check(J.Int(q, "quest_id") == u.Run.QuestId, LOGIC_ERROR);
			List<long> party = J.Longs(c.Req, "party_instance_id");
			JsonArray results = new JsonArray();
			foreach (JsonObject q in list)
			{
				results.Add(ClearOne(c, q, party, version));
			}
			u.Run = null;
			if (version == 1)
			{
				JsonObject r = (JsonObject)results[0];
				int soulExp = (int)Math.Clamp(J.Long(c.Req, "yorisiro_exp"), 0, int.MaxValue);
				ulong yorisiro = 0;
				if (soulExp > 0)
				{
					Unit unit = AddUnit(u, 50000, 1, c.Now);
					unit.Exp = soulExp;
					yorisiro = unit.Id;
				}
				results.RemoveAt(0);
				r.Remove("present_param_1");
				r["yorisiro_instance_id"] = yorisiro;
				return r;
			}
			return results;
		}

		JsonObject ClearOne(Call c, JsonObject q, List<long> party, int version)
		{
			User u = c.User;
			JsonObject quest = Data.Quest(u.Run.QuestId);
			int money = (int)Math.Clamp(J.Long(q, "game_money"), 0, 1000000);
			int exp = (int)Math.Clamp(J.Long(q, "exp"), 0, 1000000);
			AddMoney(u, money);
			AddPlayerExp(u, exp);

			JsonArray got = new JsonArray();
			foreach (JsonObject book in J.Objects(J.Arr(q, "units")))
			{
				int id = J.Int(book, "unit_id");
				if (!u.Run.Drops.Remove(id) || Data.Unit(id) == null) continue;
				// A full box takes the books all the same: over its limit, the client asks the player to make room.
				got.Add(UnitInfoJson(u, AddUnit(u, id, Math.Max(1, J.Int(book, "level")), c.Now)));
			}

			foreach (long id in J.Longs(q, "challenge_id_list"))
			{
				bool ofQuest = id != 0 && (J.Long(quest, "challenge_id_0") == id || J.Long(quest, "challenge_id_1") == id || J.Long(quest, "challenge_id_2") == id);
				if (ofQuest && !u.Challenges.Exists(s => s[0] == u.Run.QuestId && s[1] == id)) u.Challenges.Add(new long[] { u.Run.QuestId, id });
			}

			int presentType = 0, present0 = 0, present1 = 0;
			int flagNo = J.Int(quest, "flag_no");
			if (!User.GetBit(u.QuestClearFlags, flagNo))
			{
				User.SetBit(u.QuestClearFlags, flagNo, true);
				JsonObject first = Data.Rule("first_clear_present") as JsonObject;
				if (first != null)
				{
					presentType = J.Int(first, "type");
					present0 = J.Int(first, "param_0");
					present1 = J.Int(first, "param_1");
					try
					{
						Unit unit = GivePresent(u, presentType, present0, present1, c.Now);
						if (unit != null) got.Add(UnitInfoJson(u, unit));
					}
					catch (Refuse)
					{
						SendPresent(u, 0, "", presentType, present0, present1, "", c.Now);
					}
				}
				// Tutorial quests: "QUEST_01_CLEAR" of the new user's or the existing user's tutorial.
				string tutorial = J.Str(Data.Rule("tutorial_quests") as JsonObject, u.Run.QuestId.ToString());
				if (tutorial != null) User.SetBit(tutorial == "new" ? u.TutorialNew : u.TutorialExi, 1, true);
				// A quest whose first clear opens a function sets that function's tutorial flag (15: the accessories).
				JsonNode opens = Data.Rule("open_on_first_clear", u.Run.QuestId.ToString());
				if (opens != null) User.SetBit(u.TutorialFlags, J.Int(opens), true);
			}

			// Attribute exp (clear_quest2 and 3) to the party units of that attribute, up to their max_attribute_exp.
			string[] attrKeys = { "attribute_exp_none", "attribute_exp_fire", "attribute_exp_water", "attribute_exp_shine", "attribute_exp_dark" };
			foreach (long id in party)
			{
				Unit unit = version > 1 && id != 0 ? u.FindUnit((ulong)id) : null;
				JsonObject m = unit != null ? Data.Unit(unit.UnitId) : null;
				int attr = J.Int(m, "attribute");
				if (m == null || attr < 0 || attr >= attrKeys.Length) continue;
				long add = Math.Max(0, J.Long(q, attrKeys[attr]));
				unit.AttributeExp = (int)Math.Min(J.Int(m, "max_attribute_exp"), unit.AttributeExp + add);
			}

			JsonArray grown = new JsonArray();
			int rest = 0;
			int unitExp = version == 3 ? (int)Math.Clamp(J.Long(q, "unit_exp"), 0, 1000000) : 0;
			if (unitExp > 0)
			{
				foreach (long id in party)
				{
					Unit unit = id != 0 ? u.FindUnit((ulong)id) : null;
					if (unit == null) continue;
					int left = AddUnitExp(unit, unitExp);
					Collect(u, unit);
					rest += left;
					grown.Add(new JsonObject { ["instance_id"] = unit.Id, ["unit_exp"] = unitExp - left });
				}
				// The exp that units at their highest level could not take is paid as gold.
				AddMoney(u, rest);
			}

			JsonObject r = new JsonObject
			{
				["user"] = PlayerJson(u),
				["get_units"] = got,
				["present_type"] = presentType,
				["present_param"] = present0,
				["present_param_1"] = present1,
			};
			if (version == 3)
			{
				r["grown_units"] = grown;
				r["add_game_money"] = rest;
				r["reward_game_money"] = money;
				r["reward_pp"] = exp;
			}
			return r;
		}

		JsonNode ContinueQuest(Call c)
		{
			User u = c.User;
			Check(u.Run != null, LOGIC_ERROR);
			Check(u.TakeQuartz(Data.RuleInt("prices", "continue")), PAID_POINT_NOT_ENOUGH);
			u.Run.Continue = Math.Max(u.Run.Continue + 1, J.Int(c.Req, "quest_continue"));
			u.Run.GameOver = false;
			return PlayerJson(u);
		}

		/// <summary>ServerBattleInfo per floor of the quest in progress (the current floor is status 1, in progress).</summary>
		JsonNode GetQuestInfo(Call c)
		{
			User u = c.User;
			JsonArray floors = new JsonArray();
			if (u.Run != null)
			{
				for (int f = 0; f <= u.Run.Floor; f++)
				{
					floors.Add(new JsonObject
					{
						["quest_status"] = f == u.Run.Floor ? 1 : 0,
						["quest_continue"] = f == u.Run.Floor ? u.Run.Continue : 0,
						["quest_challenge_state"] = ChallengeJson(u, u.Run.QuestId),
					});
				}
			}
			JsonObject r = Full(c);
			r["result"] = floors;
			r["ver_folder"] = J.Clone(Data.Rule("ver_folder"));
			return r;
		}

		/// <summary>
		/// Type 0 tells of a game over, after which the player may still continue: the run stays open. A second game over
		/// notice without a continue between (the player gave up) and a retire (type 1) end the run.
		/// </summary>
		JsonNode NotifyGameoverRetire(Call c)
		{
			User u = c.User;
			int questId = J.Int(c.Req, "quest_id");
			if (u.Run == null || u.Run.QuestId != questId) return Strings();
			if (J.Int(c.Req, "type") == 0 && !u.Run.GameOver) u.Run.GameOver = true;
			else u.Run = null;
			return Strings(questId);
		}

		JsonNode PostQuestChallengeReward(Call c)
		{
			User u = c.User;
			int id = J.Int(c.Req, "reward_id");
			JsonObject row = Data.Row(GameData.QUEST_CHALLENGE_REWARD, "id", id);
			Check(row != null, BAD_REQUEST);
			Check(!u.ChallengeRewards.Contains(id) && u.Challenges.Count >= J.Int(row, "point"), LOGIC_ERROR);
			u.ChallengeRewards.Add(id);
			JsonObject gift = Data.Rule("challenge_rewards", id.ToString()) as JsonObject;
			SendPresent(u, gift, c.Now);
			return new JsonObject
			{
				["reward_id"] = id,
				["present_type"] = J.Int(gift, "type"),
				["present_param_0"] = J.Int(gift, "param_0"),
				["present_param_1"] = J.Int(gift, "param_1"),
			};
		}

		JsonNode PostMapEvent(Call c)
		{
			User u = c.User;
			uint id = (uint)J.Long(c.Req, "event_id");
			JsonObject ev = Data.Row(GameData.MAP_EVENT, "id", id);
			Check(ev != null, BAD_REQUEST);
			uint count;
			u.MapEventCount.TryGetValue(id, out count);
			Check(count < J.Int(ev, "max_count"), LOGIC_ERROR);
			u.MapEventCount[id] = count + 1;
			SendPresent(u, Data.Rule("map_event_rewards", id.ToString()) as JsonObject, c.Now);
			JsonArray counts = new JsonArray();
			foreach (var e in u.MapEventCount) counts.Add(new JsonObject { ["event_id"] = e.Key, ["count"] = e.Value });
			JsonObject r = Full(c);
			r["result"] = new JsonArray();
			r["map_event_count"] = counts;
			return r;
		}
	}
}
