using System;
using System.Collections.Generic;
using System.Text.Json.Nodes;
using CommunicationRTD;
using UnityEngine;
using Xunit;
using static Game.Tests.SocialSteps;

namespace Game.Tests
{
	// The friend jobs through the friend menu's screens as a player past the tutorial presses them, another player
	// acting straight on the same server.
	public class FriendTests
	{
		const int FRIEND = 0, SENT = 1, RECEIVED = 2;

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

		/// <summary>The friend menu's button pressed (Button_0_list, Button_1_post, Button_2_apply, Button_3_search): its screen.</summary>
		static T Open<T>(GameHarness h, string button) where T : UIMenuCtrl
		{
			ShopSteps.Play(h, "click:m_TabColliders4");
			ShopSteps.Play(h, "click:" + button);
			T screen = ShopSteps.Screen<T>();
			Assert.True(screen.menuActive);
			h.TakeServerLog();
			return screen;
		}

		[Fact]
		public void SearchingAUserCodeShowsThatUser()
		{
			using (GameHarness h = new GameHarness())
			{
				Other bob = NewOther(h, "Bob", 17264);
				ToMainMenu(h);
				// The Facebook button asks the player to sign in; the sign-in fails here and the search goes on.
				MMFriendSearch search = Open<MMFriendSearch>(h, "Button_3_search");
				ShopSteps.Play(h, "click:m_FaceBookButton");

				ShopSteps.Play(h, "text:" + bob.Id + ",click:m_InputDialog/ButtonOK");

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
				MMFriendSearch search = Open<MMFriendSearch>(h, "Button_3_search");

				// One's own code is not sent.
				h.Play("text:" + me + ",click:m_InputDialog/ButtonOK,wait:30");
				Assert.Empty(h.TakeServerLog());

				ShopSteps.Play(h, "text:999999,click:m_InputDialog/ButtonOK");
				// NO_USER is no error for the search: the result is cleared and a dialog says so.
				Assert.NotNull(ShopSteps.Open(DlgType.Button1));
				Assert.Equal(new List<string> { "select_user_code 2001" }, h.TakeServerLog());
				Assert.Equal(PROC_CODE.OK, ComManager.m_LastError);
				Assert.Null(ClientData.m_SearchedFriend);
				Assert.Null(search.m_FriendData);
				Assert.False(GameObject.Find("m_ResultDialog") != null && GameObject.Find("m_ResultDialog").activeInHierarchy);
			}
		}

		[Fact]
		public void ARequestFromTheSearchWaitsForTheOtherUserAndShowsAmongTheApplications()
		{
			using (GameHarness h = new GameHarness())
			{
				Other bob = NewOther(h, "Bob");
				uint me = ToMainMenu(h);
				Open<MMFriendSearch>(h, "Button_3_search");

				h.Play("text:" + bob.Id + ",click:m_InputDialog/ButtonOK,click:m_ResultDialog/ButtonOK,click:DialogButton1/ButtonOK");

				Assert.Equal(new List<string> { "select_user_code 1000", "send_friend_request 1000" }, h.TakeServerLog());
				Assert.Equal(new Dictionary<uint, int> { { me, RECEIVED } }, Friends(h, bob.Session));
				Assert.True(Has(ClientData.m_FriendsApply, bob.Id));
				Assert.Empty(ClientData.m_Friends);
				// The sent requests' screen lists it.
				ShopSteps.Play(h, "click:m_BackButton");
				MMFriendApply apply = Open<MMFriendApply>(h, "Button_2_apply");
				Assert.NotNull(Row(apply, bob.Id));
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
				MMFriendPost post = Open<MMFriendPost>(h, "Button_1_post");

				ShopSteps.Play(h, "click:" + Row(post, bob.Id) + "/Button_01,click:DialogButton2/ButtonOK");

				Assert.Equal(new List<string> { "accept_friend_request 1000" }, h.TakeServerLog());
				Assert.Empty(ClientData.m_FriendsPost);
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
				MMFriendList list = Open<MMFriendList>(h, "Button_0_list");

				ShopSteps.Play(h, "click:" + Row(list, bob.Id) + "/Button_01,click:DialogFriend/Button4,click:DialogButton2/ButtonOK");

				Assert.Equal(new List<string> { "delete_friend 1000" }, h.TakeServerLog());
				Assert.Empty(Friends(h, bob.Session));
				Assert.Equal(new Dictionary<uint, int> { { me, FRIEND } }, Friends(h, cleo.Session));
				Assert.False(Has(ClientData.m_Friends, bob.Id));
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
				MMFriendList list = Open<MMFriendList>(h, "Button_0_list");

				ShopSteps.Play(h, "click:" + Row(list, bob.Id) + "/Button_01,click:DialogFriend/Button1");

				Assert.Equal(new List<string> { "favorite_friend 1000" }, h.TakeServerLog());
				JsonObject friends = h.Api("get_friends", new JsonObject(), h.ServerSession());
				Assert.True((bool)friends["result"][0]["isFavorite"]);
				// The row's badge turns to the favourite's and the list goes on, the mark kept.
				Assert.Equal(100, ShopSteps.Mode(list));
				Assert.True(ClientData.m_Friends.Find(f => f.user_id == bob.Id).isFavorite);
			}
		}

		[Fact]
		public void ARequestWithAFullFriendListIsRefused()
		{
			using (GameHarness h = new GameHarness())
			{
				Other bob = NewOther(h, "Bob");
				// As many friends as the player's rank allows after the tutorial.
				ToMainMenu(h, id => { for (int i = 0; i < ClientData.m_ComPlayerData.max_friend; i++) BefriendOnServer(h, NewOther(h, "F" + i), id); });
				Assert.Equal(ClientData.m_ComPlayerData.max_friend, ClientData.m_Friends.Count);
				Open<MMFriendSearch>(h, "Button_3_search");

				ShopSteps.Play(h, "text:" + bob.Id + ",click:m_InputDialog/ButtonOK,click:m_ResultDialog/ButtonOK");

				// MY_FRIENDS_FULL is taken as FRIEND_OVER: a dialog, and no request kept anywhere.
				Assert.NotNull(ShopSteps.Open(DlgType.Button1));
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
