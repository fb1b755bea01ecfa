/*
 * Unit compose request: one base unit and a list of material units, all named by instance id.
 */
using System;
using System.Collections.Generic;
namespace CommunicationRTD
{
	[Serializable]
	public class RequestComposeUnit : RequestCommon
	{
		public ulong dst_unit_instance_id;			//!< ベース
		public List<ulong> src_unit_instance_id;	//!< 素材

		public RequestComposeUnit(int retryCount, String requestToken)
			: base(retryCount, requestToken)
		{
		}
	}
}
