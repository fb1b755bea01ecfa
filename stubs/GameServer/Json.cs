// Stand-in for the game's server (not rebuilt): helpers to read the client's request JSON (LitJson writes numbers, and
// some requests carry numbers as decimal strings) and to build the reply JSON.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.Json.Nodes;

namespace GameServer
{
	static class J
	{
		public static JsonNode Get(JsonObject o, string key)
		{
			JsonNode n;
			return o != null && o.TryGetPropertyValue(key, out n) ? n : null;
		}

		public static long Long(JsonNode n, long def = 0)
		{
			JsonValue v = n as JsonValue;
			if (v == null) return def;
			long l;
			if (v.TryGetValue(out l)) return l;
			ulong ul;
			if (v.TryGetValue(out ul)) return (long)ul;
			double d;
			if (v.TryGetValue(out d)) return (long)d;
			bool b;
			if (v.TryGetValue(out b)) return b ? 1 : 0;
			string s;
			if (v.TryGetValue(out s))
			{
				if (long.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out l)) return l;
				if (bool.TryParse(s, out b)) return b ? 1 : 0;
			}
			return def;
		}

		public static long Long(JsonObject o, string key, long def = 0) { return Long(Get(o, key), def); }
		public static int Int(JsonObject o, string key, int def = 0) { return (int)Long(Get(o, key), def); }
		public static int Int(JsonNode n, int def = 0) { return (int)Long(n, def); }
		public static ulong ULong(JsonObject o, string key) { return (ulong)Long(Get(o, key), 0); }
		public static bool Bool(JsonObject o, string key) { return Long(Get(o, key), 0) != 0; }

		public static string Str(JsonObject o, string key)
		{
			JsonValue v = Get(o, key) as JsonValue;
			if (v == null) return null;
			string s;
			if (v.TryGetValue(out s)) return s;
			return v.ToJsonString();
		}

		public static JsonObject Obj(JsonObject o, string key) { return Get(o, key) as JsonObject; }

		public static JsonArray Arr(JsonObject o, string key) { return Get(o, key) as JsonArray ?? new JsonArray(); }

		/// <summary>The numbers of an array field (numbers or decimal strings); a single number gives one.</summary>
		public static List<long> Longs(JsonObject o, string key)
		{
			List<long> list = new List<long>();
			JsonNode n = Get(o, key);
			JsonArray a = n as JsonArray;
			if (a != null)
			{
				foreach (JsonNode e in a) list.Add(Long(e));
			}
			else if (n != null)
			{
				list.Add(Long(n));
			}
			return list;
		}

		public static IEnumerable<JsonObject> Objects(JsonArray a)
		{
			if (a == null) yield break;
			foreach (JsonNode n in a)
			{
				JsonObject o = n as JsonObject;
				if (o != null) yield return o;
			}
		}

		public static JsonArray Bytes(byte[] b)
		{
			JsonArray a = new JsonArray();
			foreach (byte x in b) a.Add(x);
			return a;
		}

		public static JsonArray Array<T>(IEnumerable<T> items, Func<T, JsonNode> make)
		{
			JsonArray a = new JsonArray();
			foreach (T item in items) a.Add(make(item));
			return a;
		}

		public static string Date(DateTime t) { return t.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture); }

		public static JsonNode Clone(JsonNode n) { return n == null ? null : n.DeepClone(); }
	}
}
