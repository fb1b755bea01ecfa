/*
 * Helper candidates; the chosen one's ids go into RequestOrderQuest.
 */
using System;
namespace CommunicationRTD
{
	[Serializable]
	public class ResponseHelpers : ResponseCommon
	{
		public HelperData[] result;		//!< 助っ人の候補
	}
}
