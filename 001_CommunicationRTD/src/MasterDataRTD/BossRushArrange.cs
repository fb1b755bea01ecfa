namespace MasterDataRTD
{
	/// <summary>
	/// One boss of a level's boss list, in fighting order, with the music its battle plays.
	/// </summary>
	[System.Serializable]
	public class BossRushArrange : EnemyArrange
	{
		public int bgm_id;
	}
}
