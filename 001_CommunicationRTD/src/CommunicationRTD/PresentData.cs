using System;
namespace CommunicationRTD
{
	/// <summary>
	/// One present in the present box. send_user_id 0 is a present from the game; present_type
	/// then says what it is (4 is a unit, with unit id and level in present_param_0 and _1).
	/// </summary>
	[Serializable]
	public class PresentData
	{
		public ulong    serial_number;       //!< プレゼント番号
		public uint     send_user_id;        //!< 送り主 (0: 運営)
		public String   send_user_name;
		public int      present_type;
		public int      present_param_0;
		public int      present_param_1;
		public String   message;             //!< 運営からのメッセージ (空なら定型文)
		public DateTime date;                //!< 受け取った日時
		public int      open_limit;          //!< 0: 受け取り期限なし
	}
}
