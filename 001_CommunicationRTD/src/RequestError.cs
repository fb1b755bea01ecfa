/// <summary>
/// Result of a request as ComManager.m_LastError holds it; NoError is the accepted result.
/// </summary>
public static class RequestError
{
	public const CommunicationRTD.PROC_CODE NoError = CommunicationRTD.PROC_CODE.OK;
}
