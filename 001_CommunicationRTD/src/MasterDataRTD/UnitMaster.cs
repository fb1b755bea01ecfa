namespace MasterDataRTD
{
	/// <summary>
	/// Row of the unit table. Besides what the screens show (name, rarity as category, class as
	/// style, attribute, icon, model, texts) it holds the unit's growth: life, attack and heal at
	/// level 1 and at lv_max (life_max, attack_max, heal_max), the experience to go from level 1
	/// to 2 (exp_base; level n to n+1 takes n times that), what the unit gives as material
	/// (union_pt fusion experience per level, evo_pt evolution points, sale money per level,
	/// ap_rec_val action points), the skills it has (rank table ids) and its evolutions.
	/// </summary>
	[System.Serializable]
	public class UnitMaster
	{
		public int id;
		public int g_id;
		public int ui_id;
		public int flag_no;
		public string name;
		public string story;
		public string ct_text;
		public string sct_text;
		public string sct6_text;
		public string icon_name;
		public string model;
		public int kind;
		public int category;
		public int style;
		public int attribute;
		public int sub_a1;
		public int cost;
		public int lv_max;
		public int life;
		public int attack;
		public int heal;
		public int life_max;
		public int attack_max;
		public int heal_max;
		public int exp_base;
		public int union_pt;
		public int evo_pt;
		public int sale;
		public int ap_rec_val;
		public int present;
		public int material_type;
		public int bonus_limit_base;
		public int max_attribute_exp;
		public int need_pt;
		public int rev_unit_id;
		public int ultimate_rev_unit_id_fire;
		public int ultimate_rev_unit_id_water;
		public int ultimate_rev_unit_id_shine;
		public int ultimate_rev_unit_id_dark;
		public int a_skill_id;
		public int p_skill_id;
		public int panel_skill_id;
		public int limit_skill_id;

		/// <summary>Sprite shown for a unit that has no icon of its own.</summary>
		public const string EMPTY_ICON = "icon_empty";

		[System.NonSerialized]
		string m_IconSpriteName;

		/// <summary>
		/// Prepares the names of the unit's icon sprites from the row (icon_name, or the empty
		/// icon when the row has none), so the icon screens can set them up.
		/// </summary>
		public void ReadyIcons()
		{
			m_IconSpriteName = string.IsNullOrEmpty(icon_name) ? EMPTY_ICON : icon_name;
		}

		/// <summary>
		/// Sprite name of the unit's icon in the unit icon atlases.
		/// </summary>
		public string GetIconSpriteName()
		{
			if (m_IconSpriteName == null)
			{
				ReadyIcons();
			}
			return m_IconSpriteName;
		}
	}
}
