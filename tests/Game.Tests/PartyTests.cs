using System.Collections.Generic;
using System.Text.Json.Nodes;
using CommunicationRTD;
using Xunit;

namespace Game.Tests
{
	// Forming the party on MMUnitPartyBase with MMUnitPartyList (form_units).
	public class PartyTests
	{
		static void PutInSlot(GameHarness h, MMUnitPartyBase party, int slot, MasterDataRTD.UnitData unit)
		{
			party.PushButton(party.m_UnitPanels[slot].gameObject);
			h.RunFrames(2);
			UnitKit.Press(MainMenu.Instance.m_DialogUnitMenu, "Button_sele_fav");
			MMUnitPartyList list = UnitKit.Screen<MMUnitPartyList>();
			h.RunUntil(() => list.menuActive, "the unit list of the party");
			UnitKit.Tap(list, unit);
			h.RunFrames(3);
			UnitKit.Press(MainMenu.Instance.m_DialogUnitMenu, "Button_sele_fav");
			h.RunUntil(() => party.menuActive && ComManager.IsEnd(), "the party again");
		}

		[Fact]
		public void ThePartyFormedOnTheScreenIsWhatTheServerAndClientDataHold()
		{
			using (GameHarness h = new GameHarness())
			{
				h.NewUser();
				UnitKit.MainMenuWith(h, typeof(MMUnitPartyBase), typeof(MMUnitPartyList));
				List<MasterDataRTD.UnitData> got = UnitKit.Give(h, 20001, 7, 20002, 1);
				ulong leader = ClientData.m_PartyInfo.GetLeaderInstanceID();
				h.TakeServerLog();

				MainMenu.Instance.ClickTabbar_Unit();
				MMUnitMenu menu = UnitKit.Screen<MMUnitMenu>();
				h.RunUntil(() => menu.menuActive, "the unit menu");
				UnitKit.Press(menu, "Button_01");
				MMUnitPartyBase party = UnitKit.Screen<MMUnitPartyBase>();
				h.RunUntil(() => party.menuActive, "the party");
				PutInSlot(h, party, 1, got[0]);
				PutInSlot(h, party, 2, got[1]);
				Assert.Same(got[1], party.m_UnitPanels[2].unit);
				// Each choice is sent as the list returns to the party.
				Assert.Equal(new List<string> { "form_units 1000", "form_units 1000" }, h.TakeServerLog());

				ulong[] formed = { leader, got[0].instance_id, got[1].instance_id, 0, 0 };
				Assert.Equal(formed, ClientData.m_PartyInfo.party[0].instanceIds);
				Assert.Equal(got[0], ClientData.m_UnitParty[1].unit);
				Assert.Equal(got[1], ClientData.m_UnitParty[2].unit);
				JsonObject player;
				JsonObject held = UnitKit.Held(h, out player);
				Assert.Equal(0, (int)held["party"]["active"]);
				Assert.Equal(formed, ((JsonArray)held["party"]["party"][0]["instanceIds"]).GetValues<ulong>());
			}
		}
	}
}
