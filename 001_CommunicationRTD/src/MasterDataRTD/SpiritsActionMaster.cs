namespace MasterDataRTD
{
	/// <summary>
	/// Row of the spirit action table. An action lasts action_sec seconds and every param_up_sec
	/// seconds adds the *_ps values to the spirit.
	/// </summary>
	[System.Serializable]
	public class SpiritsActionMaster
	{
		public uint action_id;
		public string action_name;
		public uint action_sec;
		public uint param_up_sec;
		public ushort energy_ps;
		public ushort intelli_ps;
		public ushort personality_ps;
		public ushort luck_ps;
		public ushort guts_ps;
		public ushort weight_ps;
		public ushort sleep_ps;
	}
}
