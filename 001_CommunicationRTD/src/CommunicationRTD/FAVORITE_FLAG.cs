namespace CommunicationRTD
{
	/// <summary>
	/// Value of a unit's favorite field, as sent to and from the server.
	/// </summary>
	public enum FAVORITE_FLAG
	{
		ON = 1,
	}
}
