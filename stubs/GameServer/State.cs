// Stand-in for the game's server (not rebuilt): what it keeps in memory per user (no file, no database): account,
// points, flags, units, accessories, parties, friends, presents, the quest in progress, the tree of spirits.
using System;
using System.Collections.Generic;
using System.Text.Json.Nodes;

namespace GameServer
{
	sealed class Unit
	{
		public ulong Id;
		public int UnitId;
		public int Level = 1;
		public int Exp;
		public int BonusLife, BonusAttack, BonusHeal, BonusLimit, AttributeExp;
		public int Favorite;
		public DateTime Got;
	}

	sealed class Accessory
	{
		public ulong Id;
		public int UnitId;
		public ulong EquipUnit;
	}

	sealed class Present
	{
		public ulong Serial;
		public uint From;
		public string FromName = "";
		public int Type, Param0, Param1;
		public string Message = "";
		public DateTime Date;
	}

	sealed class FriendLink
	{
		/// <summary>friend_status as the client sorts it (ClientData.CopyFriendData): 1 a request sent, 2 one received.</summary>
		public const int FRIEND = 0, SENT = 1, RECEIVED = 2;
		public int Status;
		public DateTime Since;
		public bool Favorite;
	}

	/// <summary>The quest the user has ordered and not yet cleared or given up.</summary>
	sealed class QuestRun
	{
		public int QuestId;
		public int Floor;
		public int Continue;
		/// <summary>The party fell and no continue has followed yet.</summary>
		public bool GameOver;
		public uint Helper;
		/// <summary>The enemies of the current floor as order_quest told the client (EnemyInfo shape).</summary>
		public JsonArray Enemies = new JsonArray();
		/// <summary>Books the enemies of all floors so far may drop (unit id per drop); clear_quest takes from it.</summary>
		public List<int> Drops = new List<int>();
	}

	sealed class Spirit
	{
		public ulong Id;
		public int Status = 1;
		public int Energy, Intelli, Personality, Luck, Guts, Weight, Sleep;
		public long LifeTime;
		public long UpdateDate;
		public long ActionId, ActionSec, LastActionId;
		public int UseNuts;
	}

	sealed class Tree
	{
		public int Level = 1;
		public int CreateNutsIndex;
		public long LastCreateDate;
		public int Visits;
		public List<Spirit> Spirits = new List<Spirit>();
		/// <summary>Nuts hanging on the tree: position → (nuts id, number).</summary>
		public SortedDictionary<long, long[]> PutNuts = new SortedDictionary<long, long[]>();
		/// <summary>Nuts the user has: nuts id → number.</summary>
		public SortedDictionary<long, long> Nuts = new SortedDictionary<long, long>();
		/// <summary>Units the spirits turned into: unit id → status.</summary>
		public SortedDictionary<long, int> Collection = new SortedDictionary<long, int>();
	}

	sealed class User
	{
		public uint Id;
		public string Uuid;
		public string Name;
		public bool Npc;
		public DateTime Created;
		public DateTime LastPlay;

		public int ActionPoint, MaxActionPoint;
		/// <summary>Unix seconds from which the next action point is counted (ComPlayerData.action_point_recover).</summary>
		public long ApBase;
		public int GameMoney, PaidPoint, FreePaidPoint, FriendPoint;
		public int Rank = 1, Exp;
		public int MaxUnit, MaxCost, MaxFriend, MaxAccessory;

		public int LoginDays, SequenceLoginDays, TotalLoginDays;
		public DateTime LastLoginDay = DateTime.MinValue;
		public int ReceivedFriendPoint, HelpCount;
		public Dictionary<uint, DateTime> HelperPointDay = new Dictionary<uint, DateTime>();

		public byte[] TutorialFlags = new byte[256];
		public byte[] QuestClearFlags = new byte[1024];
		public byte[] QuestNewFlags = new byte[1024];
		public byte[] TalkReadFlags = new byte[1024];
		public byte[] AreaNewFlags = new byte[512];
		public byte[] FieldNewFlags = new byte[512];
		public byte[] TutorialNew = new byte[4];
		public byte[] TutorialExi = new byte[4];
		public byte[] BonusFlags = new byte[16];
		public byte[] UnitCollectionFlags = new byte[0];
		/// <summary>Achieved missions: (quest id, challenge id).</summary>
		public List<long[]> Challenges = new List<long[]>();
		public HashSet<int> ChallengeRewards = new HashSet<int>();
		public Dictionary<uint, uint> MapEventCount = new Dictionary<uint, uint>();
		/// <summary>Units ever held: unit id → highest level (LoginData.unit_collection).</summary>
		public SortedDictionary<int, int> Collected = new SortedDictionary<int, int>();

		public bool PushEnable = true;
		public bool ReviewDone;
		public string MovePassword;
		public bool InviteUsed;
		public string PendingProduct;

		public List<Unit> Units = new List<Unit>();
		public List<Accessory> Accessories = new List<Accessory>();
		public int ActiveParty;
		public ulong[][] Parties;
		public Dictionary<uint, FriendLink> Friends = new Dictionary<uint, FriendLink>();
		public List<Present> Presents = new List<Present>();
		public QuestRun Run;
		public Tree Tree;

		public int TotalPaidPoint { get { return PaidPoint + FreePaidPoint; } }

		public Unit FindUnit(ulong id) { return Units.Find(u => u.Id == id); }
		public Accessory FindAccessory(ulong id) { return Accessories.Find(a => a.Id == id); }

		public bool InParty(ulong id)
		{
			foreach (ulong[] party in Parties)
			{
				if (Array.IndexOf(party, id) >= 0) return true;
			}
			return false;
		}

		public void RemoveFromParties(ulong id)
		{
			foreach (ulong[] party in Parties)
			{
				for (int i = 0; i < party.Length; i++)
				{
					if (party[i] == id) party[i] = 0;
				}
			}
		}

		public Unit Leader()
		{
			ulong[] party = Parties[ActiveParty];
			return party.Length > 0 ? FindUnit(party[0]) : null;
		}

		public int FriendCount()
		{
			int n = 0;
			foreach (FriendLink l in Friends.Values) if (l.Status == FriendLink.FRIEND) n++;
			return n;
		}

		/// <summary>Takes quartz, the free kind first; false (nothing taken) when there is not enough.</summary>
		public bool TakeQuartz(int price)
		{
			if (price < 0 || TotalPaidPoint < price) return false;
			int free = Math.Min(FreePaidPoint, price);
			FreePaidPoint -= free;
			PaidPoint -= price - free;
			return true;
		}

		public static bool GetBit(byte[] flags, int no) { return no >= 0 && no / 8 < flags.Length && (flags[no / 8] & (1 << (no % 8))) != 0; }

		public static void SetBit(byte[] flags, int no, bool on)
		{
			if (no < 0 || no / 8 >= flags.Length) return;
			if (on) flags[no / 8] |= (byte)(1 << (no % 8));
			else flags[no / 8] &= (byte)~(1 << (no % 8));
		}
	}
}
