namespace MasterDataRTD
{
	/// <summary>
	/// Row of the quest table: where the quest sits (area, map event, special event), what it
	/// costs and gives, its level map, music and panel mix, its party size (pt_num, helper
	/// included) and the rules it opens with (open_type).
	/// </summary>
	[System.Serializable]
	public class QuestMaster
	{
		/// <summary>
		/// What kind of quest this is: an ordinary one, one of a special event, or one opened
		/// by a map event.
		/// </summary>
		public enum E_QUEST_KIND
		{
			NORMAL = 0,
			SP_EVENT,
			MAP_EVENT,
		}

		/// <summary>Party size when the row gives none: three members and the helper.</summary>
		public const int DEFAULT_PT_NUM = 4;

		public int id;
		public string name;
		public string name_sub;
		public string banner;
		public int flag_no;
		public int display_order;
		public int division;
		public int parent_area_id;
		public uint parent_map_event_id;
		public int sp_event_id;
		public int open_sp_event_id;
		public int open_sp_event_point;
		public int[] open_type;
		public string open_date;
		public string close_date;
		public int open_leader_ui_id;
		public int bonus_attribute;
		public int stamina;
		public int distance;
		public int quest_difficulty;
		public int zbtn_kind;
		public uint reward_soul;
		public int pt_num;
		public int map;
		public int field_crash_id;
		public int event_effect_flag;
		public int bf;
		public int bb;
		public int bgm_f;
		public int bgm_b;
		public int h_id;
		public int h_lv;
		public int panel_sword;
		public int panel_lance;
		public int panel_archer;
		public int panel_cane;
		public int panel_heart;
		public int panel_sp;
		public int challenge_id_0;
		public int challenge_id_1;
		public int challenge_id_2;
		public int quest_conv_release_seq_id1_1;
		public int quest_conv_release_seq_id2_1;

		/// <summary>
		/// Number of party members the quest takes, helper included (6 for the large-party
		/// quests); DEFAULT_PT_NUM when the row leaves it 0.
		/// </summary>
		public int PT_NUM
		{
			get { return (pt_num > 0) ? pt_num : DEFAULT_PT_NUM; }
		}

		/// <summary>
		/// Kind of the quest: a map event quest when it belongs to a map event, a special event
		/// quest when it belongs to a special event, otherwise a normal one.
		/// </summary>
		public E_QUEST_KIND GetCurQuestType()
		{
			if (parent_map_event_id != 0)
			{
				return E_QUEST_KIND.MAP_EVENT;
			}
			if (sp_event_id != 0)
			{
				return E_QUEST_KIND.SP_EVENT;
			}
			return E_QUEST_KIND.NORMAL;
		}

		/// <summary>
		/// True when the quest's open rules include openType (for example 14, the party may not
		/// be changed).
		/// </summary>
		public bool GetOpenTypeInclude(int openType)
		{
			if (open_type == null)
			{
				return false;
			}
			for (int i = 0; i < open_type.Length; i++)
			{
				if (open_type[i] == openType)
				{
					return true;
				}
			}
			return false;
		}

		public bool GetOpenTypeInclude(GlobalDefine.QuestOpenType openType)
		{
			return GetOpenTypeInclude((int)openType);
		}
	}
}
