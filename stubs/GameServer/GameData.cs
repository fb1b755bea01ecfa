// Stand-in for the game's server (not rebuilt): the data files of data/. master/<TABLE>.json are the master tables the
// client downloads with get_master (file name = the MASTERDB name, its index = the table's type number), levels.json the
// level data per quest (get_level_master), server.json the rules only the server knows (starting values, prices, gacha
// and drop tables, presents, helpers), com_text.json the common texts, dlc/<file> the downloadable asset bundles there
// are placeholders of (a placeholder bundle names the blank prefabs it holds, one a line; see the engine stand-in's
// AssetBundle). A table's hash is the MD5 of its rows as served.
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json.Nodes;

namespace GameServer
{
	sealed class GameData
	{
		/// <summary>The master tables in the order of the client's MASTERDB enum (the type numbers).</summary>
		public static readonly string[] MasterNames =
		{
			"USER_RANK_MASTER", "UNIT_MASTER", "PARTY_SKILL_MASTER", "PARTY_SKILL_RANK_MASTER", "ACTIVE_SKILL_MASTER",
			"ACTIVE_SKILL_RANK_MASTER", "ENEMY_UNIT_MASTER", "ENEMY_DROP_MASTER", "QUEST_MASTER", "GACHA_ITEM_MASTER",
			"GACHA_TABLE_MASTER", "SHOP_PRODUCT_MASTER", "SHOP_PRODUCT_MASTER_ANDROID", "LOGIN_BONUS_MASTER",
			"SEQUENCE_LOGIN_BONUS_MASTER", "LEVELDATA_LIST_MASTER", "GLOBAL_PARAM_MASTER", "QUEST_CHALLENGE_MASTER",
			"QUEST_CHALLENGE_REWARD_MASTER", "SP_EVENT_MASTER", "PANEL_SKILL_MASTER", "PANEL_SKILL_RANK_MASTER",
			"ACCESSORY_MASTER", "LIMIT_SKILL_MASTER", "LIMIT_SKILL_RANK_MASTER", "TALK_DIALOG_MASTER", "QUEST_AREA_MASTER",
			"QUEST_FIELD_MASTER", "QUEST_WORLD_MASTER", "MAP_EVENT_MASTER", "MAIN_ASSET_BUNDLE_MASTER",
			"QUEST_ASSET_BUNDLE_MASTER", "SPIRITS_TREE", "SPIRITS_TREE_NUTS", "SPIRITS_TREE_NUTS_POS", "SPIRITS_TREE_ADD",
			"SPIRITS_TREE_COLLECTION", "SPIRITS_TREE_ACTION", "SPIRITS_TREE_CHIBI_POS", "SPIRITS_TREE_PARAM",
			"SPIRITS_TREE_NUTS_QUEUE",
		};

		public const int USER_RANK = 0, UNIT = 1, QUEST = 8, GACHA_ITEM = 9, LOGIN_BONUS = 13, SEQUENCE_LOGIN_BONUS = 14,
			QUEST_CHALLENGE_REWARD = 18, ACCESSORY = 22, TALK_DIALOG = 25, QUEST_AREA = 26, QUEST_FIELD = 27, MAP_EVENT = 29,
			SPIRITS_TREE = 32, SPIRITS_TREE_ADD = 35, SPIRITS_TREE_COLLECTION = 36, SPIRITS_TREE_ACTION = 37, ENEMY_UNIT = 6;

		readonly JsonArray[] m_Tables = new JsonArray[MasterNames.Length];
		readonly Dictionary<int, JsonObject> m_Levels = new Dictionary<int, JsonObject>();

		public readonly JsonObject Rules;
		public readonly byte[] ComTextBytes;
		readonly string m_Dir;

		public GameData(string dir)
		{
			m_Dir = dir;
			for (int i = 0; i < MasterNames.Length; i++)
			{
				string file = Path.Combine(dir, "master", MasterNames[i] + ".json");
				m_Tables[i] = File.Exists(file) ? (JsonArray)JsonNode.Parse(File.ReadAllText(file)) : new JsonArray();
			}
			foreach (JsonObject level in J.Objects((JsonArray)JsonNode.Parse(File.ReadAllText(Path.Combine(dir, "levels.json")))))
			{
				// The party's lines (UnitTalkMaster: message_00 to message_122) that the file leaves out are empty: no line
				// for that moment.
				JsonObject talk = J.Obj(level, "unit_talk_master");
				for (int i = 0; talk != null && i <= 122; i++)
				{
					if (!talk.ContainsKey("message_" + i.ToString("00"))) talk["message_" + i.ToString("00")] = "";
				}
				level["hash"] = Md5(level.ToJsonString());
				m_Levels[J.Int(level, "level_data_id")] = level;
			}
			Rules = (JsonObject)JsonNode.Parse(File.ReadAllText(Path.Combine(dir, "server.json")));
			ComTextBytes = File.ReadAllBytes(Path.Combine(dir, "com_text.json"));
		}

		/// <summary>The downloadable file of that name (an asset bundle): its placeholder, else no bytes.</summary>
		public byte[] Dlc(string fileName)
		{
			string file = Path.Combine(m_Dir, "dlc", Path.GetFileName(fileName));
			return File.Exists(file) ? File.ReadAllBytes(file) : new byte[0];
		}

		public static bool IsMaster(int type) { return type >= 0 && type < MasterNames.Length; }

		public JsonArray Table(int type) { return m_Tables[type]; }

		/// <summary>
		/// The rows of a table as the client gets them. The monthly login bonus rows give only the day of the month; they
		/// are served as dates ("yyyy-M-d") of the current month, which is what the client's bonus calendar reads.
		/// </summary>
		public JsonArray Rows(int type, DateTime now)
		{
			JsonArray rows = (JsonArray)m_Tables[type].DeepClone();
			if (type == LOGIN_BONUS)
			{
				JsonArray dated = new JsonArray();
				foreach (JsonObject row in J.Objects(rows))
				{
					int day = J.Int(row, "day");
					if (day < 1 || day > DateTime.DaysInMonth(now.Year, now.Month)) continue;
					JsonObject copy = (JsonObject)row.DeepClone();
					copy["day"] = now.Year + "-" + now.Month + "-" + day;
					dated.Add(copy);
				}
				return dated;
			}
			return rows;
		}

		public string Hash(int type, DateTime now) { return Md5(Rows(type, now).ToJsonString()); }

		public JsonObject Row(int type, string key, long value)
		{
			foreach (JsonObject row in J.Objects(m_Tables[type]))
			{
				if (J.Long(row, key) == value) return row;
			}
			return null;
		}

		public JsonObject Unit(int id) { return Row(UNIT, "id", id); }
		public JsonObject Quest(int id) { return Row(QUEST, "id", id); }
		public JsonObject Level(int id) { JsonObject l; return m_Levels.TryGetValue(id, out l) ? l : null; }

		public JsonNode Rule(params string[] path)
		{
			JsonNode n = Rules;
			foreach (string p in path)
			{
				JsonObject o = n as JsonObject;
				if (o == null) return null;
				n = J.Get(o, p);
			}
			return n;
		}

		public int RuleInt(params string[] path) { return J.Int(Rule(path)); }

		public static string Md5(string text)
		{
			byte[] hash = MD5.HashData(Encoding.UTF8.GetBytes(text));
			return Convert.ToHexString(hash).ToLowerInvariant();
		}
	}
}
