using System;
using System.Collections.Generic;
namespace CommunicationRTD
{
	/// <summary>
	/// One entry of the friend list (get_friends reply). friend_status says which list it goes to
	/// (0 friend, 1 request sent, 2 request received). unit is not sent by the server: ClientData
	/// builds it from unit_id, unit_level, the bonuses and equip_acce.
	/// </summary>
	[Serializable]
	public class FriendData
	{
		public uint     user_id;
		public String   user_name;
		public int      rank;
		public int      friend_status;
		public int      invite_flag;
		public DateTime update_date;         //!< フレンドになった日時
		public DateTime last_play_date;      //!< 最終プレイ日時
		public bool     isFavorite;          //!< お気に入り
		public bool     isInvalid;           //!< 無効になったユーザー
		public int      unit_id;
		public int      unit_level;
		public int      unit_bonus_life;
		public int      unit_bonus_attack;
		public int      unit_bonus_heal;
		public FriendEquipAccessory[] equip_acce;
		public MasterDataRTD.UnitData unit;

		/// <summary>
		/// Local copy of the flag the favorite_friend request has set on the server.
		/// </summary>
		public void SetFavorite(bool favorite)
		{
			isFavorite = favorite;
		}

		/// <summary>
		/// Master of the friend's leader unit: the one its UnitData holds, or looked up by
		/// unit_id when the UnitData is not built yet (an unknown id reads as the table's first
		/// unit). Null only when there is no unit table.
		/// </summary>
		static MasterDataRTD.UnitMaster GetUnitMaster(FriendData data)
		{
			if (data.unit != null && data.unit.master != null) {
				return data.unit.master;
			}
			return ClientData.GetUnitMasterRecord(data.unit_id);
		}

		/// <summary>
		/// Last key of every order, so friends that are equal on the other keys keep a fixed order.
		/// </summary>
		static int ThenUserId(int ret, FriendData a, FriendData b)
		{
			return (ret != 0) ? ret : a.user_id.CompareTo(b.user_id);
		}

		/// <summary>
		/// A key of the leader unit's master (attribute, style), in ascending order like the unit
		/// list; friends with no master go last.
		/// </summary>
		static int CompareMaster(FriendData a, FriendData b, Func<MasterDataRTD.UnitMaster, int> key)
		{
			MasterDataRTD.UnitMaster ma = GetUnitMaster(a);
			MasterDataRTD.UnitMaster mb = GetUnitMaster(b);
			if (ma == null || mb == null) {
				return (ma == null ? 1 : 0) - (mb == null ? 1 : 0);
			}
			return key(ma).CompareTo(key(mb));
		}

		/// <summary>
		/// In the order the friendships began, oldest first.
		/// </summary>
		public class BeFriendComparer : IComparer<FriendData>
		{
			public int Compare(FriendData a, FriendData b)
			{
				return ThenUserId(a.update_date.CompareTo(b.update_date), a, b);
			}
		}

		/// <summary>
		/// Most recently played first.
		/// </summary>
		public class LogInComparer_First : IComparer<FriendData>
		{
			public int Compare(FriendData a, FriendData b)
			{
				return ThenUserId(b.last_play_date.CompareTo(a.last_play_date), a, b);
			}
		}

		/// <summary>
		/// Longest absent first.
		/// </summary>
		public class LogInComparer_Late : IComparer<FriendData>
		{
			public int Compare(FriendData a, FriendData b)
			{
				return ThenUserId(a.last_play_date.CompareTo(b.last_play_date), a, b);
			}
		}

		/// <summary>
		/// Highest user rank first.
		/// </summary>
		public class RankComparer_High : IComparer<FriendData>
		{
			public int Compare(FriendData a, FriendData b)
			{
				return ThenUserId(b.rank.CompareTo(a.rank), a, b);
			}
		}

		/// <summary>
		/// Lowest user rank first.
		/// </summary>
		public class RankComparer_Low : IComparer<FriendData>
		{
			public int Compare(FriendData a, FriendData b)
			{
				return ThenUserId(a.rank.CompareTo(b.rank), a, b);
			}
		}

		/// <summary>
		/// By the leader unit's attribute, then its level (higher first).
		/// </summary>
		public class ElementComparer : IComparer<FriendData>
		{
			public int Compare(FriendData a, FriendData b)
			{
				int ret = CompareMaster(a, b, m => m.attribute);
				if (ret == 0) { ret = b.unit_level.CompareTo(a.unit_level); }
				return ThenUserId(ret, a, b);
			}
		}

		/// <summary>
		/// By the leader unit's weapon type, then attribute and level, as the unit list's class
		/// order.
		/// </summary>
		public class WeaponComparer : IComparer<FriendData>
		{
			public int Compare(FriendData a, FriendData b)
			{
				int ret = CompareMaster(a, b, m => m.style);
				if (ret == 0) { ret = CompareMaster(a, b, m => m.attribute); }
				if (ret == 0) { ret = b.unit_level.CompareTo(a.unit_level); }
				return ThenUserId(ret, a, b);
			}
		}
	}
}
