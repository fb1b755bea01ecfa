using System.Collections.Generic;

namespace MasterDataRTD
{
	/// <summary>
	/// The data of one level (quest map): the map itself (format 0 is the default map, map_data
	/// holds two characters per cell, width x height cells, party start cell), its enemy table,
	/// the party's talk lines, the enemies' attack logic, the event cut-ins and the talk shown
	/// on clearing it. hash identifies the version the client holds.
	/// </summary>
	[System.Serializable]
	public class LevelDataMaster
	{
		public int level_data_id;
		public string hash;
		public int format;
		public int width;
		public int height;
		public int start_x;
		public int start_y;
		public string map_data;
		public uint clear_talk_id;
		public EnemyTableMaster enemy_table_master;
		public UnitTalkMaster unit_talk_master;
		public LogicGroupData[] logic_group_data;
		public EventCutinMaster[] event_cutin_master;

		/// <summary>
		/// Map row -> index into event_cutin_master of the cut-in that starts there. When two
		/// cut-ins share a row the first one wins. Null when the level has no event cut-ins.
		/// </summary>
		public Dictionary<int, int> GetEventDataMatchTable()
		{
			if (event_cutin_master == null || event_cutin_master.Length == 0)
			{
				return null;
			}

			Dictionary<int, int> table = new Dictionary<int, int>(event_cutin_master.Length);
			for (int i = 0; i < event_cutin_master.Length; i++)
			{
				if (event_cutin_master[i] == null || event_cutin_master[i].cutin_master == null)
				{
					continue;
				}
				if (!table.ContainsKey(event_cutin_master[i].point))
				{
					table.Add(event_cutin_master[i].point, i);
				}
			}
			return table;
		}
	}
}
