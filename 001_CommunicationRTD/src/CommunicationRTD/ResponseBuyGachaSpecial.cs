using System;
namespace CommunicationRTD
{
	/// <summary>
	/// Reply to the ten-draw gacha; the same shape as a single draw.
	/// </summary>
	[Serializable]
	public class ResponseBuyGachaSpecial : ResponseBuyGacha
	{
	}
}
