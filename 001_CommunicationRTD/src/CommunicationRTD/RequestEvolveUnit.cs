/*
 * Unit evolution request: base and material instance ids, plus add_point, the tutorial flag and
 * the client's master hashes.
 */
using System;
using System.Collections.Generic;
namespace CommunicationRTD
{
	[Serializable]
	public class RequestEvolveUnit : RequestCommon
	{
		public ulong dst_unit_instance_id;			//!< ベース
		public List<ulong> src_unit_instance_id;	//!< 素材
		public int add_point;
		public bool tutorial_flag;
		public Dictionary<string, string> hashes;

		public RequestEvolveUnit(int retryCount, String requestToken)
			: base(retryCount, requestToken)
		{
		}
	}
}
