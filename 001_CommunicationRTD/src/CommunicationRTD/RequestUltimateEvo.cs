/*
 * Ultimate evolution request: base and materials as in RequestEvolveUnit, plus the attribute the
 * evolved unit takes, and master hashes.
 */
using System;
using System.Collections.Generic;
namespace CommunicationRTD
{
	[Serializable]
	public class RequestUltimateEvo : RequestCommon
	{
		public ulong dst_unit_instance_id;			//!< ベース
		public List<ulong> src_unit_instance_id;	//!< 素材
		public int ultimate_evolve_attribute;		//!< 進化後の属性
		public Dictionary<string, string> hashes;

		public RequestUltimateEvo(int retryCount, String requestToken)
			: base(retryCount, requestToken)
		{
		}
	}
}
