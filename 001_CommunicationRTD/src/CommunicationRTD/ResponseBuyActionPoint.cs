using System;
namespace CommunicationRTD
{
	/// <summary>
	/// Player state after a purchase with stones; also the reply to the unit, friend and accessory
	/// slot purchases.
	/// </summary>
	[Serializable]
	public class ResponseBuyActionPoint : ResponseCommon
	{
		public ComPlayerData result;
	}
}
