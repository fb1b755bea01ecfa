using System;
namespace CommunicationRTD
{
	/// <summary>
	/// One entry per cleared floor, in the order of the request's list.
	/// </summary>
	[Serializable]
	public class ResponseClearQuest2 : ResponseCommon
	{
		[Serializable]
		public class ClearQuest2
		{
			public ComPlayerData user;
			public UnitInfo[] get_units;
			public int     present_type;
			public int     present_param;
			public int     present_param_1;
		}

		public ClearQuest2[] result;
	}
}
