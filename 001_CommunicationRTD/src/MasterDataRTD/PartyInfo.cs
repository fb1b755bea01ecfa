namespace MasterDataRTD
{
	/// <summary>
	/// The player's parties as the server keeps them: party[i].instanceIds are the unit instance
	/// ids of party i by slot (0 empty), active the index of the party in use. Slot 0 is the
	/// leader, slots 0 to 2 the main members, later slots the sub members that only quests for
	/// larger parties take along.
	/// </summary>
	[System.Serializable]
	public class PartyInfo
	{
		/// <summary>Number of main member slots (leader included).</summary>
		public const int MAIN_MEMBER_NUM = 3;

		public int active;
		public Units[] party;

		/// <summary>
		/// Unit instance ids of one party by slot. A value type, so a new array of parties has
		/// every entry ready to take its ids.
		/// </summary>
		[System.Serializable]
		public struct Units
		{
			public ulong[] instanceIds;
		}

		/// <summary>
		/// Index of the party in use.
		/// </summary>
		public int ActivePartyNum()
		{
			return active;
		}

		/// <summary>
		/// Instance id in slot member_num of party party_num, 0 when there is none.
		/// </summary>
		public ulong GetInstanceID(int party_num, int member_num)
		{
			if (party == null || party_num < 0 || party_num >= party.Length)
			{
				return 0;
			}
			ulong[] ids = party[party_num].instanceIds;
			if (ids == null || member_num < 0 || member_num >= ids.Length)
			{
				return 0;
			}
			return ids[member_num];
		}

		/// <summary>
		/// Instance id of the active party's leader (slot 0), 0 when there is none.
		/// </summary>
		public ulong GetLeaderInstanceID()
		{
			return GetInstanceID(active, 0);
		}

		/// <summary>
		/// Slot of the unit in the active party, or -1 when it is not in it.
		/// </summary>
		public int GetActivePartyMemberID(ulong instance_id)
		{
			return GetMemberSlot(active, instance_id);
		}

		/// <summary>
		/// Puts the unit into slot member_num of the active party. When the unit already sits in
		/// another slot of that party, the unit that was in member_num moves to that slot, so the
		/// two trade places; the leader's slot is never left empty (the leader chosen for an empty
		/// slot stays the leader).
		/// </summary>
		public void SetActivePartyMember(int member_num, ulong instance_id)
		{
			if (party == null || active < 0 || active >= party.Length)
			{
				return;
			}
			ulong[] ids = party[active].instanceIds;
			if (ids == null || member_num < 0 || member_num >= ids.Length)
			{
				return;
			}
			int oldSlot = GetMemberSlot(active, instance_id);
			if (oldSlot >= 0 && oldSlot != member_num)
			{
				if (oldSlot == 0 && ids[member_num] == 0)
				{
					return;
				}
				ids[oldSlot] = ids[member_num];
			}
			ids[member_num] = instance_id;
		}

		/// <summary>
		/// True when the unit is a main member (slots 0 to 2) of any party.
		/// </summary>
		public bool IsSameMainMember(ulong instance_id)
		{
			return FindInParties(instance_id, 0, MAIN_MEMBER_NUM);
		}

		/// <summary>
		/// True when the unit is a sub member (a slot after the main members) of any party.
		/// </summary>
		public bool IsSomeSubMember(ulong instance_id)
		{
			return FindInParties(instance_id, MAIN_MEMBER_NUM, int.MaxValue);
		}

		int GetMemberSlot(int party_num, ulong instance_id)
		{
			if (instance_id == 0 || party == null || party_num < 0 || party_num >= party.Length)
			{
				return -1;
			}
			ulong[] ids = party[party_num].instanceIds;
			if (ids == null)
			{
				return -1;
			}
			for (int i = 0; i < ids.Length; i++)
			{
				if (ids[i] == instance_id)
				{
					return i;
				}
			}
			return -1;
		}

		bool FindInParties(ulong instance_id, int firstSlot, int endSlot)
		{
			if (instance_id == 0 || party == null)
			{
				return false;
			}
			for (int i = 0; i < party.Length; i++)
			{
				ulong[] ids = party[i].instanceIds;
				if (ids == null)
				{
					continue;
				}
				for (int j = firstSlot; j < ids.Length && j < endSlot; j++)
				{
					if (ids[j] == instance_id)
					{
						return true;
					}
				}
			}
			return false;
		}
	}
}
