namespace MasterDataRTD
{
	/// <summary>
	/// Row of the tree table: the values of one tree level.
	/// </summary>
	[System.Serializable]
	public class SpiritsTreeMaster
	{
		public ushort level;
		public ushort spirits_max;			// この木で暮らせるちびしろの数
		public uint nuts_create_sec;		// 実が1つなるまでの秒数
		public int unit_id_1;				// このレベルへ育てるのに使うユニット(0なら無し)
		public int unit_id_2;
		public int unit_id_3;
	}
}
