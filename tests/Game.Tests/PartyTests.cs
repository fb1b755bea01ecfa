using System.Collections.Generic;
using System.Text.Json.Nodes;
using CommunicationRTD;
using Xunit;

namespace Game.Tests
{
	// Forming the party on MMUnitPartyBase: a slot's unit menu opens MMUnitPartyList, whose choice is sent (form_units).
	public class PartyTests
	{
		// The party screen lets the leader be chosen for any slot: chosen for an empty one it stays the leader (PartyInfo keeps
		// the leader's slot filled), and a quest starts with the party.
		[Fact]
		public void TheLeaderChosenForAnEmptySlotStaysTheLeaderAndAQuestStarts()
		{
			using (GameHarness h = new GameHarness())
			{
				h.NewPlayer();
				MasterDataRTD.UnitData leader = ClientData.GetUnitData(ClientData.m_PartyInfo.GetLeaderInstanceID());
				UnitKit.UnitMenu(h);
				MMUnitPartyBase party = UnitKit.Open<MMUnitPartyBase>(h, "click:Button_01");
				Assert.Null(party.m_UnitPanels[2].unit);
				UnitKit.Open<MMUnitPartyList>(h, "click:unitIcon3,click:Button_sele_fav");
				h.Play("click:" + UnitKit.Row(leader) + ",click:Button_sele_fav");
				UnitKit.Open<MMUnitPartyBase>(h, "wait:1");
				Assert.Equal(new ulong[] { leader.instance_id, 0, 0, 0, 0 }, ClientData.m_PartyInfo.party[0].instanceIds);
				Assert.Same(leader, party.m_UnitPanels[0].unit);

				h.Play("click:m_TabColliders0,wait:60");
				QuestScreens.OpenFrontier(h);
				h.Play(QuestScreens.Row(h, 10001) + "," + QuestScreens.HelperAndStart);
				Assert.Equal(PROC_CODE.OK, QuestScreens.StartQuest(h));
				Assert.Equal(leader.instance_id, Party.PartyUnit[0].CharaData.m_UnitData.instance_id);
				Assert.Empty(UnityEngine.EngineHost.Exceptions);
				JsonObject player;
				Assert.Equal(leader.instance_id, (ulong)UnitKit.Held(h, out player)["party"]["party"][0]["instanceIds"][0]);
			}
		}

		[Fact]
		public void ThePartyFormedOnTheScreenIsWhatTheServerAndClientDataHold()
		{
			using (GameHarness h = new GameHarness())
			{
				// The tutorial leaves two units besides the leader: a lesson's drop and the rare gacha's unit.
				h.NewPlayer();
				ulong leader = ClientData.m_PartyInfo.GetLeaderInstanceID();
				List<MasterDataRTD.UnitData> got = ClientData.m_PlayerUnits.FindAll(u => u.instance_id != leader);
				UnitKit.UnitMenu(h);
				MMUnitPartyBase party = UnitKit.Open<MMUnitPartyBase>(h, "click:Button_01");
				h.TakeServerLog();

				// Each slot: its unit menu's change button, then a unit of the list and its select button. Each choice is sent
				// as the list returns to the party.
				UnitKit.Open<MMUnitPartyList>(h, "click:unitIcon2,click:Button_sele_fav");
				h.Play("click:" + UnitKit.Row(got[0]) + ",click:Button_sele_fav");
				Assert.Equal(new List<string> { "form_units 1000" }, UnitKit.Served(h, "form_units"));
				UnitKit.Open<MMUnitPartyBase>(h, "wait:1");
				UnitKit.Open<MMUnitPartyList>(h, "click:unitIcon3,click:Button_sele_fav");
				h.Play("click:" + UnitKit.Row(got[1]) + ",click:Button_sele_fav");
				Assert.Equal(new List<string> { "form_units 1000" }, UnitKit.Served(h, "form_units"));
				UnitKit.Open<MMUnitPartyBase>(h, "wait:1");

				ulong[] formed = { leader, got[0].instance_id, got[1].instance_id, 0, 0 };
				Assert.Equal(formed, ClientData.m_PartyInfo.party[0].instanceIds);
				Assert.Same(got[1], party.m_UnitPanels[2].unit);
				JsonObject player;
				JsonObject held = UnitKit.Held(h, out player);
				Assert.Equal(0, (int)held["party"]["active"]);
				Assert.Equal(formed, ((JsonArray)held["party"]["party"][0]["instanceIds"]).GetValues<ulong>());
			}
		}
	}
}
