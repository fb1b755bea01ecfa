using System.Collections.Generic;
using System.Text.Json.Nodes;
using CommunicationRTD;
using Xunit;

namespace Game.Tests
{
	// The unit list (get_units) and the favourite mark set on MMUnitView (save_unit_favorite_flags).
	public class UnitListTests
	{
		[Fact]
		public void TheUnitListComesFromTheServerAndAFavouriteMarkSurvivesARestart()
		{
			using (GameHarness h = new GameHarness())
			{
				h.NewUser();
				UnitKit.MainMenuWith(h, typeof(MMUnitView));
				List<MasterDataRTD.UnitData> got = UnitKit.Give(h, 20001, 7, 30002, 1);

				// The unit view: a tap on the drake, then the favourite button of the unit dialog.
				MainMenu.Instance.ClickTabbar_Unit();
				MMUnitMenu menu = UnitKit.Screen<MMUnitMenu>();
				h.RunUntil(() => menu.menuActive, "the unit menu");
				UnitKit.Press(menu, "Button_07");
				MMUnitView view = UnitKit.Screen<MMUnitView>();
				h.RunUntil(() => view.menuActive, "the unit view");
				h.TakeServerLog();
				UnitKit.Tap(view, got[0]);
				h.RunFrames(2);
				UnitKit.Press(MainMenu.Instance.m_DialogUnitMenu, "Button_sele_fav");
				h.RunFrames(2);
				h.RunUntil(ComManager.IsEnd, "the favourite sent");
				Assert.Equal(new List<string> { "save_unit_favorite_flags 1000" }, h.TakeServerLog());
				Assert.Equal(1, got[0].favorite);
				Assert.Equal(0, got[1].favorite);
				// ClientData's list is the server's, each unit with its master row.
				JsonObject player;
				JsonArray held = (JsonArray)UnitKit.Held(h, out player)["units"];
				Assert.Equal(held.Count, ClientData.m_PlayerUnits.Count);
				for (int i = 0; i < held.Count; i++)
				{
					MasterDataRTD.UnitData unit = ClientData.m_PlayerUnits[i];
					Assert.Equal((ulong)held[i]["instance_id"], unit.instance_id);
					Assert.Equal((int)held[i]["unit_id"], unit.unit_id);
					Assert.Equal((int)held[i]["level"], unit.level);
					Assert.Equal(unit.unit_id, unit.master.id);
				}
				Assert.Equal(7, got[0].level);
				Assert.Equal(1, (int)UnitKit.HeldUnit((JsonObject)held.Parent, got[0].instance_id)["favorite"]);

				h.Restart();
				UnitKit.MainMenuWith(h);
				Assert.Equal(1, ClientData.GetUnitData(got[0].instance_id).favorite);
				Assert.Equal(0, ClientData.GetUnitData(got[1].instance_id).favorite);
			}
		}
	}
}
