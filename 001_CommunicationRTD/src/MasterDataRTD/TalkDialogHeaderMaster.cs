namespace MasterDataRTD
{
	/// <summary>
	/// Row of the talk dialog table: which talk (id) plays for a trigger type and parameter;
	/// flag_no is its read flag.
	/// </summary>
	[System.Serializable]
	public class TalkDialogHeaderMaster
	{
		public uint id;
		public byte type;
		public uint param;
		public int flag_no;
	}
}
