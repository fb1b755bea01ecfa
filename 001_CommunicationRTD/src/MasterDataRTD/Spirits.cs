namespace MasterDataRTD
{
	/// <summary>
	/// One spirit (chibi) on the tree: its stats, remaining life and current action.
	/// </summary>
	[System.Serializable]
	public class Spirits
	{
		public ulong instance_id;
		public byte status;
		public ushort energy;
		public ushort intelli;
		public ushort personality;
		public ushort luck;
		public ushort guts;
		public ushort weight;
		public ushort sleep;
		public uint life_time;
		public ulong update_date;
		public uint action_id;
		public uint action_sec;
		public uint last_action_id;
		public ushort use_nuts;
	}
}
