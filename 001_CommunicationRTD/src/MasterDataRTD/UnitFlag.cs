namespace MasterDataRTD
{
	/// <summary>
	/// A per-unit flag kept on the device (for example the "new" mark of a unit just obtained),
	/// keyed by the unit's instance id.
	/// </summary>
	[System.Serializable]
	public class UnitFlag
	{
		public ulong instance_id;
		public bool flag;

		public UnitFlag()
		{
		}

		public UnitFlag(ulong instanceId, bool flagValue)
		{
			instance_id = instanceId;
			flag = flagValue;
		}
	}
}
