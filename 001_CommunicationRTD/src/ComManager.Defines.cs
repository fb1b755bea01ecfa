public partial class ComManager : Singleton<ComManager>
{
	/// <summary>
	/// Names some screens use for the accepted result of a request; compared with GetReturnCode(),
	/// so they are PROC_CODE values.
	/// </summary>
	public static class RETURN_CODE
	{
		public const CommunicationRTD.PROC_CODE DONE = CommunicationRTD.PROC_CODE.OK;
	}

	public static class ENUM_RETURN_CODE
	{
		public const CommunicationRTD.PROC_CODE RCODE_0 = CommunicationRTD.PROC_CODE.OK;
	}
}
