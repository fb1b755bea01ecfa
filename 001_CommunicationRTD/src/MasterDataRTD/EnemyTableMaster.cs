namespace MasterDataRTD
{
	/// <summary>
	/// Enemy table of a level: the enemies per arrangement slot (set_id 0-99) and the bosses of a
	/// boss rush in order.
	/// </summary>
	[System.Serializable]
	public class EnemyTableMaster
	{
		public int id;
		public EnemyArrange[] enemy_list;
		public BossRushArrange[] boss_list;
	}
}
