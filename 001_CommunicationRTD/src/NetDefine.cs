/// <summary>
/// Names of the result codes used by some screens; they are the values of CommunicationRTD.PROC_CODE
/// that ComManager.GetReturnCode returns.
/// </summary>
public static class NetDefine
{
	public static class ReturnCode
	{
		public const CommunicationRTD.PROC_CODE SUCCESS = CommunicationRTD.PROC_CODE.OK;
	}
}
