namespace MasterDataRTD
{
	/// <summary>
	/// Row of the enemy unit table. life, attack and defense are the level 1 values; up_life,
	/// up_attack and up_defense the percent added per level above 1.
	/// </summary>
	[System.Serializable]
	public class EnemyUnitMaster
	{
		public int id;
		public string name;
		public string model;
		public int icon;
		public string texture;
		public int flag;
		public int type;
		public int life;
		public int attack;
		public int defense;
		public int turn;
		public int soul_pt;
		public int gold_pt;
		public int attribute;
		public int shadow;
		public int up;
		public int up_life;
		public int up_attack;
		public int up_defense;
		public int ui;
		public int chara_kind;
		public int chara_symbol;
		public int chara_flag_no;
		public int atk_ef_id;
		public uint logic_group_id;
		public int p0;
		public int p0_01;
		public int p1;
		public int p1_01;
		public int pat;
		public int pat_01;
	}
}
