/// <summary>
/// Result code names used by the master DB download; they are the values of
/// CommunicationRTD.PROC_CODE that ComManager.GetReturnCode returns.
/// </summary>
public static class RestKit
{
	public static class ERROR_CODE
	{
		public const CommunicationRTD.PROC_CODE OK = CommunicationRTD.PROC_CODE.OK;
	}
}
