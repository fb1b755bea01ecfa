namespace MasterDataRTD
{
	/// <summary>
	/// One enemy placed by a level's enemy table: set_id is its arrangement slot (0 the boss,
	/// 99 the death enemy, the others the cells' enemy numbers), enemy_id its enemy unit,
	/// lv_max its level and drop_id what it drops (or, for stairs, the quest they lead to).
	/// </summary>
	[System.Serializable]
	public class EnemyArrange
	{
		public int set_id;
		public int enemy_id;
		public int lv_max;
		public int drop_id;

		/// <summary>
		/// The enemy unit data of enemy_id, looked up in the loaded enemy table; null when the
		/// id is not there.
		/// </summary>
		public EnemyData enemyData
		{
			get { return ClientData.GetEnemyData(enemy_id); }
		}
	}
}
