// Stand-in for the game's server (not rebuilt): the tree of spirits (spirits_*). Every call sends the client's view
// (its spirits' parameters, the nuts on the tree, the tree's nut clock) which is taken over for the spirits the server
// knows; then the call's change is made and the whole tree state is answered (ResultBase_YorishiroTree). A client
// clock more than spirits.time_slip_seconds off gets YORITREE_TIME_SLIPPED. A user's tree starts as the rule spirits.new_tree
// says (the nuts in hand; its nut clock set back grown_seconds, so that nuts have grown on the first visit), and a new spirit
// lives spirits.life_seconds of the client's clock.
using System;
using System.Collections.Generic;
using System.Text.Json.Nodes;

namespace GameServer
{
	sealed partial class Game
	{
		void RegisterTree()
		{
			On("spirits_login", c => TreeCall(c, TreeLogin));
			On("spirits_add", c => TreeCall(c, TreeAdd));
			On("spirits_convert", c => TreeCall(c, TreeConvert));
			On("spirits_add_nuts", c => TreeCall(c, TreeAddNuts));
			On("spirits_tree_levelup", c => TreeCall(c, TreeLevelup));
			On("spirits_command", c => TreeCall(c, TreeCommand));
			On("spirits_dead", c => TreeCall(c, TreeDead));
		}

		JsonNode TreeCall(Call c, Func<Call, Tree, JsonObject> action)
		{
			User u = c.User;
			long now = Unix(c.Now);
			long client = J.Long(c.Req, "cl_timestamp");
			Check(client == 0 || Math.Abs(client - now) <= Data.RuleInt("spirits", "time_slip_seconds"), YORITREE_TIME_SLIPPED);
			if (u.Tree == null)
			{
				u.Tree = new Tree { LastCreateDate = now - Data.RuleInt("spirits", "new_tree", "grown_seconds") };
				foreach (KeyValuePair<string, JsonNode> n in (JsonObject)Data.Rule("spirits", "new_tree", "nuts")) u.Tree.Nuts[long.Parse(n.Key)] = J.Long(n.Value);
			}
			Tree t = u.Tree;
			foreach (JsonObject s in J.Objects(J.Arr(c.Req, "spirits")))
			{
				Spirit sp = t.Spirits.Find(x => x.Id == J.ULong(s, "instance_id"));
				if (sp == null) continue;
				sp.Status = J.Int(s, "status");
				sp.Energy = J.Int(s, "energy");
				sp.Intelli = J.Int(s, "intelli");
				sp.Personality = J.Int(s, "personality");
				sp.Luck = J.Int(s, "luck");
				sp.Guts = J.Int(s, "guts");
				sp.Weight = J.Int(s, "weight");
				sp.Sleep = J.Int(s, "sleep");
				sp.LifeTime = J.Long(s, "life_time");
				sp.UseNuts = J.Int(s, "use_nuts");
			}
			JsonArray put = J.Get(c.Req, "put_nuts") as JsonArray;
			if (put != null)
			{
				t.PutNuts.Clear();
				foreach (JsonObject n in J.Objects(put)) t.PutNuts[J.Long(n, "pos_id")] = new[] { J.Long(n, "nuts_id"), J.Long(n, "num") };
			}
			JsonObject tree = J.Obj(c.Req, "tree");
			if (tree != null && J.Long(tree, "last_create_date") != 0)
			{
				t.CreateNutsIndex = J.Int(tree, "create_nuts_index");
				t.LastCreateDate = J.Long(tree, "last_create_date");
			}
			JsonObject r = action(c, t);
			r["spirits"] = J.Array(t.Spirits, SpiritJson);
			r["tree"] = new JsonObject { ["level"] = t.Level, ["create_nuts_index"] = t.CreateNutsIndex, ["last_create_date"] = t.LastCreateDate };
			r["put_nuts"] = J.Array(t.PutNuts, e => new JsonObject { ["nuts_id"] = e.Value[0], ["num"] = e.Value[1], ["pos_id"] = e.Key });
			r["nuts"] = J.Array(t.Nuts, e => new JsonObject { ["nuts_id"] = e.Key, ["num"] = e.Value });
			r["collection"] = J.Array(t.Collection, e => new JsonObject { ["unit_id"] = e.Key, ["status"] = e.Value });
			r["timestamp"] = now;
			return r;
		}

		static JsonNode SpiritJson(Spirit s)
		{
			return new JsonObject
			{
				["instance_id"] = s.Id,
				["status"] = s.Status,
				["energy"] = s.Energy,
				["intelli"] = s.Intelli,
				["personality"] = s.Personality,
				["luck"] = s.Luck,
				["guts"] = s.Guts,
				["weight"] = s.Weight,
				["sleep"] = s.Sleep,
				["life_time"] = s.LifeTime,
				["update_date"] = s.UpdateDate,
				["action_id"] = s.ActionId,
				["action_sec"] = s.ActionSec,
				["last_action_id"] = s.LastActionId,
				["use_nuts"] = s.UseNuts,
			};
		}

		JsonObject TreeLogin(Call c, Tree t)
		{
			// is_tutorial: the first visit to the tree.
			JsonObject r = new JsonObject { ["is_tutorial"] = t.Visits == 0 ? 1 : 0 };
			t.Visits++;
			return r;
		}

		/// <summary>A spirit made by the recipe (SPIRITS_TREE_ADD): it takes the recipe's nuts; the tree's level caps the number of spirits.</summary>
		JsonObject TreeAdd(Call c, Tree t)
		{
			JsonObject recipe = Data.Row(GameData.SPIRITS_TREE_ADD, "id", J.Long(c.Req, "spirits_add_id"));
			Check(recipe != null, BAD_REQUEST);
			JsonObject level = Data.Row(GameData.SPIRITS_TREE, "level", t.Level);
			Check(t.Spirits.Count < (level != null ? J.Int(level, "spirits_max") : Data.RuleInt("spirits", "max")), LOGIC_ERROR);
			long nutsId = J.Long(recipe, "nuts_id"), need = J.Long(recipe, "nuts_num"), have;
			t.Nuts.TryGetValue(nutsId, out have);
			Check(have >= need, LOGIC_ERROR);
			if (need > 0) t.Nuts[nutsId] = have - need;
			long now = Unix(c.Now);
			Spirit s = new Spirit { Id = m_NextInstance++, UpdateDate = now, LifeTime = Data.RuleInt("spirits", "life_seconds") };
			t.Spirits.Add(s);
			return new JsonObject { ["add_spirits_instance_id"] = s.Id };
		}

		/// <summary>A spirit turns into the unit convert_unit_id (one of the tree's collection), which the user gets.</summary>
		JsonObject TreeConvert(Call c, Tree t)
		{
			User u = c.User;
			Spirit s = t.Spirits.Find(x => x.Id == J.ULong(J.Obj(c.Req, "convert_spirits"), "instance_id"));
			int unitId = J.Int(c.Req, "convert_unit_id");
			Check(s != null && Data.Row(GameData.SPIRITS_TREE_COLLECTION, "unit_id", unitId) != null && Data.Unit(unitId) != null, LOGIC_ERROR);
			Check(u.Units.Count < u.MaxUnit, LOGIC_ERROR);
			t.Spirits.Remove(s);
			AddUnit(u, unitId, 1, c.Now);
			t.Collection[unitId] = 1;
			return new JsonObject { ["unit_id"] = unitId };
		}

		JsonObject TreeAddNuts(Call c, Tree t)
		{
			foreach (JsonObject n in J.Objects(J.Arr(c.Req, "add_nuts")))
			{
				long id = J.Long(n, "nuts_id"), num = Math.Max(0, J.Long(n, "num"));
				long have;
				t.Nuts.TryGetValue(id, out have);
				t.Nuts[id] = have + num;
				t.PutNuts.Remove(J.Long(n, "pos_id"));
			}
			return new JsonObject();
		}

		/// <summary>The tree grows one level, taking the units the level's row (SPIRITS_TREE unit_id_1..3) asks for, one each.</summary>
		JsonObject TreeLevelup(Call c, Tree t)
		{
			User u = c.User;
			int level = J.Int(c.Req, "level");
			JsonObject row = Data.Row(GameData.SPIRITS_TREE, "level", level);
			Check(level == t.Level + 1 && row != null, LOGIC_ERROR);
			List<int> wanted = new List<int>();
			foreach (string key in new[] { "unit_id_1", "unit_id_2", "unit_id_3" })
			{
				if (J.Int(row, key) > 0) wanted.Add(J.Int(row, key));
			}
			List<Unit> units = new List<Unit>();
			foreach (long id in J.Longs(c.Req, "instance_ids"))
			{
				Unit unit = u.FindUnit((ulong)id);
				Check(unit != null && !units.Contains(unit) && !u.InParty(unit.Id) && wanted.Remove(unit.UnitId), LOGIC_ERROR);
				units.Add(unit);
			}
			Check(wanted.Count == 0, LOGIC_ERROR);
			foreach (Unit unit in units) RemoveUnit(u, unit);
			t.Level = level;
			return new JsonObject();
		}

		/// <summary>
		/// The spirit starts the action (SPIRITS_TREE_ACTION), or ends the one it has (action 0). Its parameters grow while the
		/// action runs, on the client, which sends them with every call.
		/// </summary>
		JsonObject TreeCommand(Call c, Tree t)
		{
			Spirit s = t.Spirits.Find(x => x.Id == J.ULong(c.Req, "instance_id"));
			long actionId = J.Long(c.Req, "action_id");
			JsonObject action = actionId == 0 ? null : Data.Row(GameData.SPIRITS_TREE_ACTION, "action_id", actionId);
			Check(s != null && (actionId == 0 || action != null), LOGIC_ERROR);
			s.LastActionId = s.ActionId;
			s.ActionId = actionId;
			s.ActionSec = action != null ? J.Long(action, "action_sec") : 0;
			s.UpdateDate = Unix(c.Now);
			return new JsonObject();
		}

		JsonObject TreeDead(Call c, Tree t)
		{
			Spirit s = t.Spirits.Find(x => x.Id == J.ULong(c.Req, "instance_id"));
			Check(s != null, LOGIC_ERROR);
			t.Spirits.Remove(s);
			return new JsonObject();
		}
	}
}
