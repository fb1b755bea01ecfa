// Stand-in for the game's server (not rebuilt): get_master (a hash per table and, when asked, its rows),
// get_level_master (the level data of a quest) and get_field_crash_master (the events of a field crash).
using System.Text.Json.Nodes;

namespace GameServer
{
	sealed partial class Game
	{
		void RegisterMaster()
		{
			On("get_master", GetMaster);
			On("get_level_master", GetLevelMaster);
			On("get_field_crash_master", GetFieldCrashMaster);
		}

		/// <summary>
		/// One entry per requested table, in the request's order (the client reads the changed flags by index):
		/// changed when the client's hash differs from the table's; the rows too unless compare_hash_only.
		/// </summary>
		JsonNode GetMaster(Call c)
		{
			bool hashOnly = J.Bool(c.Req, "compare_hash_only");
			JsonArray result = new JsonArray();
			foreach (JsonObject ask in J.Objects(J.Arr(c.Req, "get_data_list")))
			{
				int type = J.Int(ask, "type", -1);
				Check(GameData.IsMaster(type), BAD_REQUEST);
				string hash = Data.Hash(type, c.Now);
				JsonObject entry = new JsonObject { ["type"] = type, ["hash"] = hash, ["changed"] = J.Str(ask, "hash") != hash };
				if (!hashOnly) entry["data_list"] = Data.Rows(type, c.Now);
				result.Add(entry);
			}
			User u = c.User;
			JsonObject r = Full(c);
			r["quest_clear_flags"] = J.Bytes(u.QuestClearFlags);
			r["quest_new_flags"] = J.Bytes(u.QuestNewFlags);
			r["quest_challenge_state"] = ChallengeJson(u, 0);
			r["quest_challenge_reward_state"] = RewardStateJson(u);
			r["ver_folder"] = J.Clone(Data.Rule("ver_folder"));
			r["result"] = result;
			return r;
		}

		JsonNode GetLevelMaster(Call c)
		{
			JsonObject ask = J.Obj(c.Req, "get_level_list");
			JsonObject level = Data.Level(J.Int(ask, "level_data_id"));
			Check(level != null, LOGIC_ERROR);
			return level.DeepClone();
		}

		JsonNode GetFieldCrashMaster(Call c)
		{
			JsonArray events = Data.Rule("field_crash", J.Int(c.Req, "field_crash_id").ToString()) as JsonArray;
			return new JsonObject { ["fc_event_data"] = events != null ? events.DeepClone() : new JsonArray() };
		}
	}
}
