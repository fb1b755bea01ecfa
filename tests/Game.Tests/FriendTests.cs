using System;
using System.Collections.Generic;
using System.Text.Json.Nodes;
using CommunicationRTD;
using UnityEngine;
using Xunit;
using static Game.Tests.SocialSteps;
using MENU_MODE = UIMainMenu.MENU_MODE;

namespace Game.Tests
{
	// The friend jobs through the main menu's friend screens, another player acting straight on the same server.
	public class FriendTests
	{
		const int FRIEND = 0, SENT = 1, RECEIVED = 2;

		static FriendPanel Row(UIMenuCtrl screen, uint userId)
		{
			foreach (FriendPanel p in screen.GetComponentsInChildren<FriendPanel>())
			{
				if (p.friendData != null && p.friendData.user_id == userId) return p;
			}
			return null;
		}

		static bool Has(List<FriendData> list, uint userId)
		{
			return list.Exists(f => f.user_id == userId);
		}

		/// <summary>Other asks the player for friendship and the player accepts, straight on the server.</summary>
		static void BefriendOnServer(GameHarness h, Other other, uint player)
		{
			Call(h, other, "send_friend_request", new JsonObject { ["friend_user_id"] = player.ToString() });
			JsonObject reply = h.Api("accept_friend_request", new JsonObject { ["friend_user_id"] = new JsonArray(other.Id) }, h.ServerSession());
			Assert.Equal(0x1000, (int)reply["code"]);
		}

		[Fact]
		public void SearchingAUserCodeShowsThatUser()
		{
			using (GameHarness h = new GameHarness())
			{
				Other bob = NewOther(h, "Bob", 17264);
				ToMainMenu(h);
				MMFriendSearch search = Open<MMFriendSearch>(h, MENU_MODE.FRIEND_SEARCH);

				h.Play("text:" + bob.Id + ",click:m_InputDialog/ButtonOK");
				h.RunUntil(() => search.m_FriendData != null, "the search result");

				Assert.Equal(new List<string> { "select_user_code 1000" }, h.TakeServerLog());
				Assert.Equal(bob.Id, ClientData.m_SearchedFriend.user_id);
				Assert.Equal("Bob", ClientData.m_SearchedFriend.user_name);
				Assert.Equal(17264, ClientData.m_SearchedFriend.unit_id);
				// The result dialog shows the user found, with the leader unit built from the master.
				Assert.True(GameObject.Find("m_ResultDialog").activeInHierarchy);
				Assert.Equal(bob.Id, search.m_FriendPanel.friendData.user_id);
				Assert.Equal(17264, search.m_FriendPanel.friendData.unit.master.id);
			}
		}

		[Fact]
		public void SearchingOnesOwnOrAnUnknownCodeFindsNoOne()
		{
			using (GameHarness h = new GameHarness())
			{
				uint me = ToMainMenu(h);
				MMFriendSearch search = Open<MMFriendSearch>(h, MENU_MODE.FRIEND_SEARCH);

				// One's own code is not sent.
				h.Play("text:" + me + ",click:m_InputDialog/ButtonOK,wait:30");
				Assert.Empty(h.TakeServerLog());

				h.Play("text:999999,click:m_InputDialog/ButtonOK");
				h.RunUntil(() => GameHarness.Shown(DlgType.Button1) != null, "the no-user dialog");
				// NO_USER is no error for the search: the result is cleared and a dialog says so.
				Assert.Equal(new List<string> { "select_user_code 2001" }, h.TakeServerLog());
				Assert.Equal(PROC_CODE.OK, ComManager.m_LastError);
				Assert.Null(ClientData.m_SearchedFriend);
				Assert.Null(search.m_FriendData);
				Assert.False(GameObject.Find("m_ResultDialog") != null && GameObject.Find("m_ResultDialog").activeInHierarchy);
			}
		}

		[Fact]
		public void ARequestFromTheSearchWaitsForTheOtherUser()
		{
			using (GameHarness h = new GameHarness())
			{
				Other bob = NewOther(h, "Bob");
				uint me = ToMainMenu(h);
				Open<MMFriendSearch>(h, MENU_MODE.FRIEND_SEARCH);

				h.Play("text:" + bob.Id + ",click:m_InputDialog/ButtonOK,click:m_ResultDialog/ButtonOK,click:DialogButton1/ButtonOK");

				Assert.Equal(new List<string> { "select_user_code 1000", "send_friend_request 1000" }, h.TakeServerLog());
				Assert.Equal(new Dictionary<uint, int> { { me, RECEIVED } }, Friends(h, bob.Session));
				Assert.True(Has(ClientData.m_FriendsApply, bob.Id));
				Assert.Empty(ClientData.m_Friends);
				// The list from the server puts the request in the same place.
				Assert.Equal(PROC_CODE.OK, h.Run(ComManager.Instance.GetFriends()));
				Assert.True(Has(ClientData.m_FriendsApply, bob.Id));
				Assert.Empty(ClientData.m_FriendsPost);
			}
		}

		[Fact]
		public void AcceptingARequestMakesBothFriends()
		{
			using (GameHarness h = new GameHarness())
			{
				Other bob = NewOther(h, "Bob");
				uint me = ToMainMenu(h, id => Call(h, bob, "send_friend_request", new JsonObject { ["friend_user_id"] = id.ToString() }));
				Assert.True(Has(ClientData.m_FriendsPost, bob.Id));
				MMFriendPost post = Open<MMFriendPost>(h, MENU_MODE.FRIEND_POST);

				Press(post, RowButton(Row(post, bob.Id), "Button_01"));
				h.Play("click:DialogButton2/ButtonOK");
				h.RunUntil(() => ComManager.IsEnd() && ClientData.m_FriendsPost.Count == 0, "the request accepted");

				Assert.Equal(new List<string> { "accept_friend_request 1000" }, h.TakeServerLog());
				Assert.Equal(new Dictionary<uint, int> { { me, FRIEND } }, Friends(h, bob.Session));
				Assert.True(Has(ClientData.m_Friends, bob.Id));
			}
		}

		[Fact]
		public void DeletingAFriendEndsTheFriendshipOnBothSides()
		{
			using (GameHarness h = new GameHarness())
			{
				Other bob = NewOther(h, "Bob");
				Other cleo = NewOther(h, "Cleo");
				uint me = ToMainMenu(h, id => { BefriendOnServer(h, bob, id); BefriendOnServer(h, cleo, id); });
				MMFriendList list = Open<MMFriendList>(h, MENU_MODE.FRIEND_LIST);

				Press(list, RowButton(Row(list, bob.Id), "Button_01"));
				h.Play("click:DialogFriend/Button4,click:DialogButton2/ButtonOK");
				h.RunUntil(() => ComManager.IsEnd() && !Has(ClientData.m_Friends, bob.Id), "the friend deleted");

				Assert.Equal(new List<string> { "delete_friend 1000" }, h.TakeServerLog());
				Assert.Empty(Friends(h, bob.Session));
				Assert.Equal(new Dictionary<uint, int> { { me, FRIEND } }, Friends(h, cleo.Session));
				Assert.True(Has(ClientData.m_Friends, cleo.Id));
				Assert.Null(Row(list, bob.Id));
			}
		}

		[Fact]
		public void AFavouriteIsMarkedOnTheServerAndInTheList()
		{
			using (GameHarness h = new GameHarness())
			{
				Other bob = NewOther(h, "Bob");
				ToMainMenu(h, id => BefriendOnServer(h, bob, id));
				MMFriendList list = Open<MMFriendList>(h, MENU_MODE.FRIEND_LIST);
				FriendPanel row = Row(list, bob.Id);

				Press(list, RowButton(row, "Button_01"));
				h.Play("click:DialogFriend/Button1");
				h.RunUntil(() => ComManager.IsEnd() && row.friendData.isFavorite, "the favourite mark");
				// The row's badge turns to the favourite's and the list goes on, the mark kept.
				h.RunUntil(() => ShopSteps.Mode(list) == 100, "the list again");
				h.RunFrames(5);
				Assert.True(row.friendData.isFavorite);

				Assert.Equal(new List<string> { "favorite_friend 1000" }, h.TakeServerLog());
				JsonObject friends = h.Api("get_friends", new JsonObject(), h.ServerSession());
				Assert.True((bool)friends["result"][0]["isFavorite"]);
				Assert.True(ClientData.m_Friends.Find(f => f.user_id == bob.Id).isFavorite);
			}
		}

		[Fact]
		public void ARequestWithAFullFriendListIsRefused()
		{
			using (GameHarness h = new GameHarness())
			{
				Other bob = NewOther(h, "Bob");
				List<Other> friends = new List<Other>();
				for (int i = 0; i < 10; i++) friends.Add(NewOther(h, "F" + i));
				ToMainMenu(h, id => friends.ForEach(f => BefriendOnServer(h, f, id)));
				Assert.Equal(ClientData.m_ComPlayerData.max_friend, ClientData.m_Friends.Count);
				Open<MMFriendSearch>(h, MENU_MODE.FRIEND_SEARCH);

				h.Play("text:" + bob.Id + ",click:m_InputDialog/ButtonOK,click:m_ResultDialog/ButtonOK");
				h.RunUntil(() => GameHarness.Shown(DlgType.Button1) != null, "the full list dialog");

				// MY_FRIENDS_FULL is taken as FRIEND_OVER: a dialog, and no request kept anywhere.
				Assert.Equal(new List<string> { "select_user_code 1000", "send_friend_request 2200" }, h.TakeServerLog());
				Assert.Equal(PROC_CODE.FRIEND_OVER, ComManager.m_LastError);
				Assert.Empty(Friends(h, bob.Session));
				Assert.False(Has(ClientData.m_FriendsApply, bob.Id));
			}
		}

		// ---- rules ----

		/// <summary>
		/// Five friends (user id: rank, friends since day, last played hour, leader unit (style, attribute), level): 1: 5, 3, 1,
		/// 20002 (4, 2), 10; 2: 9, 1, 3, 20003 (2, 3), 5; 3: 2, 2, 2, 17264 (1, 1), 20; 4: 5, 4, 4, 20001 (1, 1), 30; 5: 1, 5, 0,
		/// an unknown unit, 1, which the unit table reads as its first unit (17264). Equal keys go by user id.
		/// </summary>
		[Theory]
		[InlineData(ClientData.E_SORT.DATE, new uint[] { 2, 3, 1, 4, 5 })]
		[InlineData(ClientData.E_SORT.LOG_IN_FIRST, new uint[] { 4, 2, 3, 1, 5 })]
		[InlineData(ClientData.E_SORT.LOG_IN_LATE, new uint[] { 5, 1, 3, 2, 4 })]
		[InlineData(ClientData.E_SORT.RANK_HIGH, new uint[] { 2, 1, 4, 3, 5 })]
		[InlineData(ClientData.E_SORT.RANK_LOW, new uint[] { 5, 3, 1, 4, 2 })]
		[InlineData(ClientData.E_SORT.ELEMENT, new uint[] { 4, 3, 5, 1, 2 })]
		[InlineData(ClientData.E_SORT.CLASS, new uint[] { 4, 3, 5, 2, 1 })]
		public void TheFriendListSortsByTheChosenKey(ClientData.E_SORT kind, uint[] order)
		{
			using (new GameHarness())
			{
				DateTime day = new DateTime(2024, 1, 1, 12, 0, 0);
				Func<uint, int, int, int, int, int, FriendData> friend = (id, rank, since, played, unit, level) => new FriendData
				{
					user_id = id, user_name = "F" + id, rank = rank, update_date = day.AddDays(since), last_play_date = day.AddHours(played),
					unit_id = unit, unit_level = level, equip_acce = new FriendEquipAccessory[0],
				};
				ClientData.CopyFriendData(DateTime.Now, new[]
				{
					friend(3, 2, 2, 2, 17264, 20), friend(5, 1, 5, 0, 99999, 1), friend(1, 5, 3, 1, 20002, 10),
					friend(4, 5, 4, 4, 20001, 30), friend(2, 9, 1, 3, 20003, 5),
				});

				ClientData.SortFriend(kind);

				Assert.Equal(order, ClientData.m_Friends.ConvertAll(f => f.user_id).ToArray());
			}
		}

		/// <summary>
		/// The friend limits (10 at the start): a request or an acceptance past one's own limit, an acceptance past the
		/// limit of the one who asked, a request to one whose list is full (it waits), and a request to one who has asked
		/// already. What the server answers, what the client makes of it, and what the other keeps.
		/// </summary>
		[Theory]
		[InlineData(false, true, false, false, "send_friend_request 2200", PROC_CODE.FRIEND_OVER, -1)]
		[InlineData(false, false, true, false, "send_friend_request 1000", PROC_CODE.OK, RECEIVED)]
		[InlineData(false, false, false, true, "send_friend_request 2202", PROC_CODE.ALREADY_FRIEND, SENT)]
		[InlineData(true, true, false, true, "accept_friend_request 2200", PROC_CODE.FRIEND_OVER, SENT)]
		[InlineData(true, false, true, true, "accept_friend_request 2201", PROC_CODE.FRIEND_OVER2, SENT)]
		public void FriendLimitsStopARequestOrAnAcceptance(bool accept, bool meFull, bool bobFull, bool bobAsked, string served, PROC_CODE result, int bobKeeps)
		{
			using (GameHarness h = new GameHarness())
			{
				uint me = h.NewUser();
				Other bob = NewOther(h, "Bob");
				if (bobAsked) Call(h, bob, "send_friend_request", new JsonObject { ["friend_user_id"] = me.ToString() });
				for (int i = 0; i < 10; i++)
				{
					if (meFull) BefriendOnServer(h, NewOther(h, "M" + i), me);
					if (bobFull)
					{
						Other f = NewOther(h, "B" + i);
						Call(h, f, "send_friend_request", new JsonObject { ["friend_user_id"] = bob.Id.ToString() });
						Call(h, bob, "accept_friend_request", new JsonObject { ["friend_user_id"] = new JsonArray(f.Id) });
					}
				}
				h.TakeServerLog();

				PROC_CODE got = h.Run(accept ? ComManager.Instance.AcceptFriendRequest(new[] { bob.Id }) : ComManager.Instance.SendFriendRequest(bob.Id));

				List<string> log = h.TakeServerLog();
				Assert.Equal(served, log[log.Count - 1]);
				Assert.Equal(result, got);
				Dictionary<uint, int> kept = Friends(h, bob.Session);
				if (bobKeeps < 0) Assert.False(kept.ContainsKey(me));
				else Assert.Equal(bobKeeps, kept[me]);
			}
		}
	}
}
