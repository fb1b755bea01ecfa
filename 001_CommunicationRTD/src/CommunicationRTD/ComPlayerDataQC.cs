using System;
namespace CommunicationRTD
{
	/// <summary>
	/// Player state after one cleared quest of a multi-quest clear; MMResult copies entry i back
	/// into ClientData.m_ComPlayerData when it shows the result of quest i. Only the counters
	/// (points, money, rank, limits, login days) are filled in.
	/// </summary>
	[Serializable]
	public class ComPlayerDataQC : ComPlayerData
	{
	}
}
