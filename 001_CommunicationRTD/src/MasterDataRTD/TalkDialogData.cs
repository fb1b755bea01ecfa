namespace MasterDataRTD
{
	/// <summary>
	/// A talk dialog as the server sends it: its id and its lines in order.
	/// </summary>
	[System.Serializable]
	public class TalkDialogData
	{
		public uint talk_id;
		public TalkLine[] talk_list;

		/// <summary>
		/// One line of the dialog: who speaks, with which face, and the text.
		/// </summary>
		[System.Serializable]
		public class TalkLine
		{
			public int chara_id;
			public int face;
			public string name;
			public string text;
		}
	}
}
