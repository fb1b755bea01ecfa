/*
 * Special compose of one base unit with exactly one material unit, both by instance id.
 */
using System;
namespace CommunicationRTD
{
	[Serializable]
	public class RequestSpComposeUnit : RequestCommon
	{
		public ulong dst_unit_instance_id;	//!< ベース
		public ulong src_unit_instance_id;	//!< 素材

		public RequestSpComposeUnit(int retryCount, String requestToken)
			: base(retryCount, requestToken)
		{
		}
	}
}
