using System;
using System.Collections.Generic;
using UnityEngine;
using MasterDataRTD;

/// <summary>
/// Works out which quests the player can order now, and from them which areas, fields, worlds and
/// map events are open. The lists are rebuilt by QuestActiveCheckInitialize and, when something
/// may have changed, by QuestActiveCheckUpdate.
///
/// A quest is open when all of these hold:
/// - its schedule: open_date and close_date (local time such as "2016/03/07 15:00:00"; empty for
///   no bound) enclose the present;
/// - its leader: open_leader_ui_id is 0 or the party leader's ui_id;
/// - for a normal quest (division 10000): its area is open and the quest before it in the area
///   (display_order, then master order) has been cleared;
/// - for a map event quest: its map event is open (its field is open, uses remain, and the
///   present hour lies in the event's hours).
/// An open quest gives the bonus in its bonus_attribute (QUEST_ATTRIBUTE, 0 for none).
/// An area is open when its connect_area_id is 0, or when every normal quest of that connected
/// area (the one the field map draws the line to) has been cleared. A field is open when one of
/// its areas (parent_field_id) is, and a world when one of its fields (parent_world_id) is.
/// </summary>
public class UtilQuest
{
	public const int DIVISION_NORMAL = 10000;
	public const int DIVISION_EVENT = 20000;
	public const int DIVISION_SPECIAL = 30000;

	/// <summary>
	/// An area of an open field. isEvent marks an area whose quests all belong to the event or
	/// special lists; the field map leaves those out.
	/// </summary>
	public class AreaMasterParam
	{
		public QuestAreaMaster master;
		public bool isEvent;
	}

	/// <summary>
	/// An open field and all its areas in master order.
	/// </summary>
	public class FieldMasterParam
	{
		public QuestFieldMaster master;
		public List<QuestAreaMaster> childMaster = new List<QuestAreaMaster>();
	}

	/// <summary>
	/// A map event of an open field that still has uses left.
	/// </summary>
	public class MapEventMasterParam
	{
		public MapEventMaster master;
	}

	/// <summary>
	/// An open world.
	/// </summary>
	public class WorldMasterParam
	{
		public QuestWorldMaster master;
	}

	/// <summary>
	/// Ids of the open quests in quest master order. The array is as long as the quest master and
	/// ends with zeros, so a reader walking the master can compare the next open id safely.
	/// </summary>
	public static int[] m_QuestActiveList = null;
	/// <summary>Time left for each entry of m_QuestActiveList, in ticks; 0 when it has no end.</summary>
	public static long[] m_QuestRemainList = null;
	/// <summary>Bonus of each entry of m_QuestActiveList (QUEST_ATTRIBUTE; 0 for none).</summary>
	public static int[] m_QuestAttribList = null;
	/// <summary>ui_id of the leader the lists were built for (0 without a leader).</summary>
	public static int m_QuestActiveCheckLeaderUiid = 0;
	/// <summary>True when the last update changed the set of open quests.</summary>
	public static bool m_QuestActiveListChanged = false;

	public static List<WorldMasterParam> m_ActiveWorldList = new List<WorldMasterParam>();
	public static List<FieldMasterParam> m_ActiveFieldList = new List<FieldMasterParam>();
	public static List<MapEventMasterParam> m_ActiveMapEventList = new List<MapEventMasterParam>();

	private static Dictionary<uint, AreaMasterParam> s_AreaParams = new Dictionary<uint, AreaMasterParam>();
	private static HashSet<uint> s_OpenAreas = new HashSet<uint>();
	private static Dictionary<int, int> s_ActiveIndex = new Dictionary<int, int>();
	private static DateTime s_NextCheckTime = DateTime.MaxValue;
	private static bool s_Built = false;

	//=========================================================================
	// 更新
	//=========================================================================

	/// <summary>
	/// Builds every list from the present state.
	/// </summary>
	public static void QuestActiveCheckInitialize()
	{
		Build();
		m_QuestActiveListChanged = false;
	}

	/// <summary>
	/// Builds the lists again when force is set, when they were never built or the quest master
	/// changed size, when the leader changed or when a quest or map event opened or closed since
	/// the last build. Returns true when it built them; m_QuestActiveListChanged then tells whether
	/// the open quests changed.
	/// </summary>
	public static bool QuestActiveCheckUpdate(bool force)
	{
		QuestMaster[] quests = ClientData.GetQuestMaster();
		if (!force && s_Built && m_QuestActiveList != null
			&& quests != null && m_QuestActiveList.Length == quests.Length
			&& GetLeaderUiid() == m_QuestActiveCheckLeaderUiid
			&& ClientData.GetNowTime() < s_NextCheckTime)
		{
			return false;
		}
		int[] before = m_QuestActiveList;
		Build();
		m_QuestActiveListChanged = !SameList(before, m_QuestActiveList);
		return true;
	}

	//=========================================================================
	// 参照
	//=========================================================================

	/// <summary>
	/// True when the quest can be ordered now.
	/// </summary>
	public static bool GetOpenQuest(int questId)
	{
		EnsureBuilt();
		return s_ActiveIndex.ContainsKey(questId);
	}

	/// <summary>
	/// True when a quest of the division (10000 normal, 20000 event, 30000 special) is open.
	/// </summary>
	public static bool GetOpenCategory(int division)
	{
		EnsureBuilt();
		QuestMaster[] quests = ClientData.GetQuestMaster();
		if (quests == null)
		{
			return false;
		}
		for (int i = 0; i < quests.Length; i++)
		{
			if (quests[i] != null && quests[i].division == division && s_ActiveIndex.ContainsKey(quests[i].id))
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Bonus of an open quest (1 half stamina, 2 double money, 3 double experience, 4 double
	/// soul, 5 double drops), 0 for none or for a quest that is not open.
	/// </summary>
	public static int GetQuestAttribute(int questId)
	{
		EnsureBuilt();
		int index;
		if (m_QuestAttribList != null && s_ActiveIndex.TryGetValue(questId, out index))
		{
			return m_QuestAttribList[index];
		}
		return 0;
	}

	/// <summary>
	/// Stamina the quest takes: its stamina, halved (rounded down) while it has the half stamina
	/// bonus.
	/// </summary>
	public static int GetNeedStamina(QuestMaster quest)
	{
		if (quest == null)
		{
			return 0;
		}
		int stamina = quest.stamina;
		if (GetQuestAttribute(quest.id) == (int)QUEST_ATTRIBUTE.HP_HALF)
		{
			stamina = (int)Mathf.Floor((float)quest.stamina * 0.5f);
		}
		return stamina;
	}

	/// <summary>
	/// True while the area is not open.
	/// </summary>
	public static bool IsAreaLock(QuestAreaMaster area)
	{
		if (area == null)
		{
			return true;
		}
		EnsureBuilt();
		return !s_OpenAreas.Contains(area.id);
	}

	/// <summary>
	/// The area when its field is open, else null.
	/// </summary>
	public static AreaMasterParam GetAreaMasterParam(uint areaId)
	{
		EnsureBuilt();
		AreaMasterParam param;
		if (s_AreaParams.TryGetValue(areaId, out param))
		{
			return param;
		}
		return null;
	}

	/// <summary>
	/// The field when it is open, else null.
	/// </summary>
	public static FieldMasterParam GetFieldMasterParam(uint fieldId)
	{
		EnsureBuilt();
		for (int i = 0; i < m_ActiveFieldList.Count; i++)
		{
			if (m_ActiveFieldList[i].master.id == fieldId)
			{
				return m_ActiveFieldList[i];
			}
		}
		return null;
	}

	//=========================================================================
	// 構築
	//=========================================================================

	private static void EnsureBuilt()
	{
		if (!s_Built)
		{
			Build();
		}
	}

	private static void Build()
	{
		DateTime now = ClientData.GetNowTime();
		DateTime nowUTC = ClientData.GetNowTimeUTC();
		s_NextCheckTime = DateTime.MaxValue;
		m_QuestActiveCheckLeaderUiid = GetLeaderUiid();

		QuestMaster[] quests = ClientData.GetQuestMaster();
		QuestAreaMaster[] areas = ClientData.GetQuestAreaMaster();
		QuestFieldMaster[] fields = ClientData.GetQuestFieldMaster();
		QuestWorldMaster[] worlds = ClientData.GetQuestWorldMaster();
		MapEventMaster[] mapEvents = ClientData.GetMapEventMaster();

		// エリアの開放
		Dictionary<uint, List<QuestMaster>> areaQuests = GroupNormalQuests(quests);
		s_OpenAreas.Clear();
		if (areas != null)
		{
			Dictionary<uint, QuestAreaMaster> areaTable = new Dictionary<uint, QuestAreaMaster>();
			for (int i = 0; i < areas.Length; i++)
			{
				if (areas[i] != null)
				{
					areaTable[areas[i].id] = areas[i];
				}
			}
			Dictionary<uint, bool> memo = new Dictionary<uint, bool>();
			for (int i = 0; i < areas.Length; i++)
			{
				if (areas[i] != null && IsAreaOpen(areas[i].id, areaTable, areaQuests, memo))
				{
					s_OpenAreas.Add(areas[i].id);
				}
			}
		}

		// フィールドとワールド
		m_ActiveFieldList.Clear();
		s_AreaParams.Clear();
		HashSet<uint> openFields = new HashSet<uint>();
		if (fields != null)
		{
			for (int i = 0; i < fields.Length; i++)
			{
				QuestFieldMaster field = fields[i];
				if (field == null)
				{
					continue;
				}
				FieldMasterParam param = new FieldMasterParam();
				param.master = field;
				bool open = false;
				if (areas != null)
				{
					for (int j = 0; j < areas.Length; j++)
					{
						if (areas[j] != null && areas[j].parent_field_id == field.id)
						{
							param.childMaster.Add(areas[j]);
							open |= s_OpenAreas.Contains(areas[j].id);
						}
					}
				}
				if (!open)
				{
					continue;
				}
				openFields.Add(field.id);
				m_ActiveFieldList.Add(param);
				for (int j = 0; j < param.childMaster.Count; j++)
				{
					AreaMasterParam areaParam = new AreaMasterParam();
					areaParam.master = param.childMaster[j];
					areaParam.isEvent = IsEventArea(param.childMaster[j].id, quests);
					s_AreaParams[areaParam.master.id] = areaParam;
				}
			}
		}
		m_ActiveWorldList.Clear();
		if (worlds != null)
		{
			for (int i = 0; i < worlds.Length; i++)
			{
				if (worlds[i] == null)
				{
					continue;
				}
				for (int j = 0; j < m_ActiveFieldList.Count; j++)
				{
					if (m_ActiveFieldList[j].master.parent_world_id == worlds[i].id)
					{
						WorldMasterParam param = new WorldMasterParam();
						param.master = worlds[i];
						m_ActiveWorldList.Add(param);
						break;
					}
				}
			}
		}

		// マップイベント
		m_ActiveMapEventList.Clear();
		if (mapEvents != null)
		{
			for (int i = 0; i < mapEvents.Length; i++)
			{
				MapEventMaster mapEvent = mapEvents[i];
				if (mapEvent == null || !openFields.Contains(mapEvent.parent_field_id))
				{
					continue;
				}
				if (mapEvent.max_count - ClientData.GetMapEventCount(mapEvent.id) < 1)
				{
					continue;
				}
				MapEventMasterParam param = new MapEventMasterParam();
				param.master = mapEvent;
				m_ActiveMapEventList.Add(param);
			}
		}

		// クエスト
		int questNum = (quests == null) ? 0 : quests.Length;
		int[] activeList = new int[questNum];
		long[] remainList = new long[questNum];
		int[] attribList = new int[questNum];
		s_ActiveIndex.Clear();
		int count = 0;
		for (int i = 0; i < questNum; i++)
		{
			QuestMaster quest = quests[i];
			if (quest == null)
			{
				continue;
			}
			long remain;
			if (!IsQuestOpen(quest, now, nowUTC, areaQuests, out remain))
			{
				continue;
			}
			activeList[count] = quest.id;
			remainList[count] = remain;
			attribList[count] = quest.bonus_attribute;
			s_ActiveIndex[quest.id] = count;
			count++;
		}
		m_QuestActiveList = activeList;
		m_QuestRemainList = remainList;
		m_QuestAttribList = attribList;
		// Without quest master data the lists stay empty and are built again on the next use.
		s_Built = (quests != null);
	}

	/// <summary>
	/// Normal quests by area, each list in play order (display_order, then master order).
	/// </summary>
	private static Dictionary<uint, List<QuestMaster>> GroupNormalQuests(QuestMaster[] quests)
	{
		Dictionary<uint, List<QuestMaster>> table = new Dictionary<uint, List<QuestMaster>>();
		if (quests == null)
		{
			return table;
		}
		for (int i = 0; i < quests.Length; i++)
		{
			QuestMaster quest = quests[i];
			if (quest == null || quest.division != DIVISION_NORMAL || quest.parent_area_id == 0)
			{
				continue;
			}
			List<QuestMaster> list;
			if (!table.TryGetValue((uint)quest.parent_area_id, out list))
			{
				list = new List<QuestMaster>();
				table[(uint)quest.parent_area_id] = list;
			}
			// 挿入ソート(同じdisplay_orderはマスター順)
			int pos = list.Count;
			while (pos > 0 && list[pos - 1].display_order > quest.display_order)
			{
				pos--;
			}
			list.Insert(pos, quest);
		}
		return table;
	}

	private static bool IsAreaOpen(uint areaId, Dictionary<uint, QuestAreaMaster> areaTable, Dictionary<uint, List<QuestMaster>> areaQuests, Dictionary<uint, bool> memo)
	{
		bool result;
		if (memo.TryGetValue(areaId, out result))
		{
			return result;
		}
		// 循環した接続は開かない
		memo[areaId] = false;
		QuestAreaMaster area;
		if (!areaTable.TryGetValue(areaId, out area))
		{
			return false;
		}
		if (area.connect_area_id == 0)
		{
			result = true;
		}
		else
		{
			List<QuestMaster> prevQuests;
			if (areaQuests.TryGetValue(area.connect_area_id, out prevQuests) && prevQuests.Count > 0)
			{
				result = true;
				for (int i = 0; i < prevQuests.Count; i++)
				{
					if (!ClientData.GetQuestClearFlag(prevQuests[i].flag_no))
					{
						result = false;
						break;
					}
				}
			}
			else
			{
				// クエストの無いエリアは、そのエリアが開いていれば通れる
				result = IsAreaOpen(area.connect_area_id, areaTable, areaQuests, memo);
			}
		}
		memo[areaId] = result;
		return result;
	}

	private static bool IsEventArea(uint areaId, QuestMaster[] quests)
	{
		if (quests == null)
		{
			return false;
		}
		bool hasQuest = false;
		for (int i = 0; i < quests.Length; i++)
		{
			if (quests[i] == null || (uint)quests[i].parent_area_id != areaId)
			{
				continue;
			}
			if (quests[i].division == DIVISION_NORMAL)
			{
				return false;
			}
			if (quests[i].division == DIVISION_EVENT || quests[i].division == DIVISION_SPECIAL)
			{
				hasQuest = true;
			}
		}
		return hasQuest;
	}

	/// <summary>
	/// Applies the rules of the class comment; remain is the time left until the quest closes (0
	/// when it has no end). Also moves the next check time to the next opening or closing.
	/// </summary>
	private static bool IsQuestOpen(QuestMaster quest, DateTime now, DateTime nowUTC, Dictionary<uint, List<QuestMaster>> areaQuests, out long remain)
	{
		remain = 0;

		// 期間
		DateTime openDate;
		if (TryParseDate(quest.open_date, out openDate) && now < openDate)
		{
			NoteCheckTime(openDate);
			return false;
		}
		DateTime closeDate;
		bool hasClose = TryParseDate(quest.close_date, out closeDate);
		if (hasClose)
		{
			if (now >= closeDate)
			{
				return false;
			}
			NoteCheckTime(closeDate);
			remain = (closeDate - now).Ticks;
		}

		// リーダー
		if (quest.open_leader_ui_id != 0 && quest.open_leader_ui_id != m_QuestActiveCheckLeaderUiid)
		{
			return false;
		}

		// マップイベント
		if (quest.parent_map_event_id != 0)
		{
			MapEventMaster mapEvent = null;
			for (int i = 0; i < m_ActiveMapEventList.Count; i++)
			{
				if (m_ActiveMapEventList[i].master.id == (uint)quest.parent_map_event_id)
				{
					mapEvent = m_ActiveMapEventList[i].master;
					break;
				}
			}
			if (mapEvent == null)
			{
				return false;
			}
			TimeSpan untilChange;
			bool open = IsMapEventOpenTime(mapEvent, nowUTC, out untilChange);
			NoteCheckTime(now + untilChange);
			if (!open)
			{
				return false;
			}
			if (remain == 0 || untilChange.Ticks < remain)
			{
				remain = untilChange.Ticks;
			}
			return true;
		}

		// 通常クエストの進行
		if (quest.division == DIVISION_NORMAL && quest.parent_area_id != 0)
		{
			if (!s_OpenAreas.Contains((uint)quest.parent_area_id))
			{
				return false;
			}
			List<QuestMaster> list;
			if (areaQuests.TryGetValue((uint)quest.parent_area_id, out list))
			{
				int index = list.IndexOf(quest);
				if (index > 0 && !ClientData.GetQuestClearFlag(list[index - 1].flag_no))
				{
					return false;
				}
			}
		}
		return true;
	}

	/// <summary>
	/// True while the present UTC hour and minute lie in the event's hours (HHMM values; a close
	/// before the open wraps past midnight, equal values mean the whole day). untilChange is the
	/// time until it next opens or closes.
	/// </summary>
	private static bool IsMapEventOpenTime(MapEventMaster mapEvent, DateTime nowUTC, out TimeSpan untilChange)
	{
		int nowMinute = nowUTC.Hour * 60 + nowUTC.Minute;
		int openMinute = (mapEvent.open_timezone / 100) * 60 + (mapEvent.open_timezone % 100);
		int closeMinute = (mapEvent.close_timezone / 100) * 60 + (mapEvent.close_timezone % 100);
		bool open;
		if (openMinute < closeMinute)
		{
			open = (openMinute <= nowMinute && nowMinute < closeMinute);
		}
		else
		{
			open = (openMinute <= nowMinute || nowMinute < closeMinute);
		}
		int target = open ? closeMinute : openMinute;
		int minutes = target - nowMinute;
		if (minutes <= 0)
		{
			minutes += 24 * 60;
		}
		untilChange = TimeSpan.FromMinutes(minutes) - TimeSpan.FromSeconds(nowUTC.Second);
		if (untilChange.Ticks <= 0)
		{
			untilChange = TimeSpan.FromSeconds(1);
		}
		return open;
	}

	private static void NoteCheckTime(DateTime time)
	{
		if (time < s_NextCheckTime)
		{
			s_NextCheckTime = time;
		}
	}

	private static bool TryParseDate(string text, out DateTime date)
	{
		date = DateTime.MinValue;
		if (string.IsNullOrEmpty(text))
		{
			return false;
		}
		return DateTime.TryParse(text, System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out date);
	}

	private static int GetLeaderUiid()
	{
		UnitMaster leader = ClientData.GetLeaderUnitMasterRecord();
		return (leader == null) ? 0 : leader.ui_id;
	}

	private static bool SameList(int[] a, int[] b)
	{
		if (a == null || b == null)
		{
			return a == b;
		}
		if (a.Length != b.Length)
		{
			return false;
		}
		for (int i = 0; i < a.Length; i++)
		{
			if (a[i] != b[i])
			{
				return false;
			}
		}
		return true;
	}
}
