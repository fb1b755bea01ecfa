namespace CommunicationRTD
{
	/// <summary>
	/// UnitCollection.status: the same values as ClientData.UnitCollectionStatus (0 not acquired,
	/// 100 acquired).
	/// </summary>
	public enum COLLECT_STATUS_TYPE
	{
		GET = 100,
	}
}
