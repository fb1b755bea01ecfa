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
		static int CompareUserId(FriendData a, FriendData b)
		{
			if (a.user_id < b.user_id) { return -1; }
			if (a.user_id > b.user_id) { return 1; }
			return 0;
		}

		/// <summary>
		/// Leader unit level, higher first.
		/// </summary>
		static int CompareLevel(FriendData a, FriendData b)
		{
			if (a.unit_level < b.unit_level) { return 1; }
			if (a.unit_level > b.unit_level) { return -1; }
			return 0;
		}

		/// <summary>
		/// Attribute of the leader unit, in ascending order like the unit list; friends with no
		/// master go last.
		/// </summary>
		static int CompareAttribute(FriendData a, FriendData b)
		{
			MasterDataRTD.UnitMaster ma = GetUnitMaster(a);
			MasterDataRTD.UnitMaster mb = GetUnitMaster(b);
			if (ma == null || mb == null) {
				if (ma != null) { return -1; }
				if (mb != null) { return 1; }
				return 0;
			}
			if (ma.attribute < mb.attribute) { return -1; }
			if (ma.attribute > mb.attribute) { return 1; }
			return 0;
		}

		/// <summary>
		/// Weapon type (style) of the leader unit, ascending; friends with no master go last.
		/// </summary>
		static int CompareStyle(FriendData a, FriendData b)
		{
			MasterDataRTD.UnitMaster ma = GetUnitMaster(a);
			MasterDataRTD.UnitMaster mb = GetUnitMaster(b);
			if (ma == null || mb == null) {
				if (ma != null) { return -1; }
				if (mb != null) { return 1; }
				return 0;
			}
			if (ma.style < mb.style) { return -1; }
			if (ma.style > mb.style) { return 1; }
			return 0;
		}

		/// <summary>
		/// In the order the friendships began, oldest first.
		/// </summary>
		public class BeFriendComparer : IComparer<FriendData>
		{
			public int Compare(FriendData a, FriendData b)
			{
				int ret = a.update_date.CompareTo(b.update_date);
				if (ret != 0) { return ret; }
				return CompareUserId(a, b);
			}
		}

		/// <summary>
		/// Most recently played first.
		/// </summary>
		public class LogInComparer_First : IComparer<FriendData>
		{
			public int Compare(FriendData a, FriendData b)
			{
				int ret = b.last_play_date.CompareTo(a.last_play_date);
				if (ret != 0) { return ret; }
				return CompareUserId(a, b);
			}
		}

		/// <summary>
		/// Longest absent first.
		/// </summary>
		public class LogInComparer_Late : IComparer<FriendData>
		{
			public int Compare(FriendData a, FriendData b)
			{
				int ret = a.last_play_date.CompareTo(b.last_play_date);
				if (ret != 0) { return ret; }
				return CompareUserId(a, b);
			}
		}

		/// <summary>
		/// Highest user rank first.
		/// </summary>
		public class RankComparer_High : IComparer<FriendData>
		{
			public int Compare(FriendData a, FriendData b)
			{
				if (a.rank < b.rank) { return 1; }
				if (a.rank > b.rank) { return -1; }
				return CompareUserId(a, b);
			}
		}

		/// <summary>
		/// Lowest user rank first.
		/// </summary>
		public class RankComparer_Low : IComparer<FriendData>
		{
			public int Compare(FriendData a, FriendData b)
			{
				if (a.rank < b.rank) { return -1; }
				if (a.rank > b.rank) { return 1; }
				return CompareUserId(a, b);
			}
		}

		/// <summary>
		/// By the leader unit's attribute, then its level (higher first).
		/// </summary>
		public class ElementComparer : IComparer<FriendData>
		{
			public int Compare(FriendData a, FriendData b)
			{
				int ret = CompareAttribute(a, b);
				if (ret != 0) { return ret; }
				ret = CompareLevel(a, b);
				if (ret != 0) { return ret; }
				return CompareUserId(a, b);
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
				int ret = CompareStyle(a, b);
				if (ret != 0) { return ret; }
				ret = CompareAttribute(a, b);
				if (ret != 0) { return ret; }
				ret = CompareLevel(a, b);
				if (ret != 0) { return ret; }
				return CompareUserId(a, b);
			}
		}
	}
}
