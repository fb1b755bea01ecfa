namespace MasterDataRTD
{
	/// <summary>
	/// Row of the spirit parameter bands: the text shown for a value from min to max.
	/// </summary>
	[System.Serializable]
	public class SpiritsParamMaster
	{
		public int level;
		public ushort min;
		public ushort max;
		public string text;
	}
}
