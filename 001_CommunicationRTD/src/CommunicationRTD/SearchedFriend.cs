using System;
namespace CommunicationRTD
{
	/// <summary>
	/// The user found by a user code search (select_user_code reply).
	/// </summary>
	[Serializable]
	public class SearchedFriend
	{
		public uint     user_id;
		public String   user_name;
		public int      rank;
		public DateTime last_play_date;
		public int      unit_id;
		public int      unit_level;
		public int      unit_bonus_life;
		public int      unit_bonus_attack;
		public int      unit_bonus_heal;
		public FriendEquipAccessory[] equip_acce;
	}
}
