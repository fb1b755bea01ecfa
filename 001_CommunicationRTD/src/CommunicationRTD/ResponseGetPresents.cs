/*
 * Present box contents; entries are opened by serial_number through RequestOpenPresent.
 */
using System;
namespace CommunicationRTD
{
	[Serializable]
	public class ResponseGetPresents : ResponseCommon
	{
		public PresentData[] result;		//!< プレゼントボックス
	}
}
