using System;
namespace CommunicationRTD
{
	/// <summary>
	/// Sets the three members of the main party; a slot without a unit stays 0.
	/// </summary>
	[Serializable]
	public class RequestUnitForm : RequestCommon
	{
		[Serializable]
		public class Member
		{
			public ulong unit_instance_id_1;
			public ulong unit_instance_id_2;
			public ulong unit_instance_id_3;
		}

		public Member members;

		public RequestUnitForm(int retryCount, String requestToken)
			: base(retryCount, requestToken)
		{
		}
	}
}
