using System;
namespace CommunicationRTD
{
	/// <summary>
	/// A player offered as helper for a quest (get_helpers reply), also made up locally for a
	/// quest's fixed event helper. It is kept in the game restore data, with the helper unit's
	/// attack turn count.
	/// </summary>
	[Serializable]
	public class HelperData
	{
		public uint     user_id;
		public String   user_name;
		public int      rank;
		public DateTime last_play_date;
		public bool     friend;              //!< フレンドかどうか
		public bool     friend_point;        //!< true: 友人ポイント取得済み
		public int      unit_id;
		public int      unit_level;
		public int      unit_bonus_life;
		public int      unit_bonus_attack;
		public int      unit_bonus_heal;
		public FriendEquipAccessory[] equip_acce;	//!< 装備アクセサリ
		public int      attackTurnCount;     //!< 冒険再開用
	}
}
