using System;
namespace CommunicationRTD
{
	/// <summary>
	/// Experience a party unit gained in one cleared quest (clear_quest3 reply).
	/// </summary>
	[Serializable]
	public class GrownUnit
	{
		public ulong   instance_id;      //!< ユニットインスタンスID
		public int     unit_exp;         //!< 獲得した経験値
	}
}
