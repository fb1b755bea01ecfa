namespace MasterDataRTD
{
	/// <summary>
	/// One library entry the player has: unit and its entry state.
	/// </summary>
	[System.Serializable]
	public class SpiritsCollection
	{
		public uint unit_id;
		public byte status;
	}
}
