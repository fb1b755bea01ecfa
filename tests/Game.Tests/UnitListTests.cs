using System.Collections.Generic;
using System.Text.Json.Nodes;
using CommunicationRTD;
using Xunit;

namespace Game.Tests
{
	// The unit list (MMUnitView): a unit's menu marks and unmarks it as a favourite (save_unit_favorite_flags) and opens its
	// detail (MMUnitDetail).
	public class UnitListTests
	{
		[Fact]
		public void AUnitIsMarkedAndUnmarkedAsAFavouriteAndItsDetailOpens()
		{
			using (GameHarness h = new GameHarness())
			{
				h.NewPlayer();
				MasterDataRTD.UnitData drake = UnitKit.Give(h, 20001, 7)[0];
				UnitKit.UnitMenu(h);
				UnitKit.Open<MMUnitView>(h, "click:Button_07");
				h.TakeServerLog();

				h.Play("click:" + UnitKit.Row(drake) + ",click:Button_sele_fav");
				Assert.Equal(new List<string> { "save_unit_favorite_flags 1000" }, UnitKit.Served(h, "save_unit_favorite_flags"));
				Assert.Equal(1, drake.favorite);
				JsonObject player;
				Assert.Equal(1, (int)UnitKit.HeldUnit(UnitKit.Held(h, out player), drake.instance_id)["favorite"]);

				h.Play("click:" + UnitKit.Row(drake) + ",click:Button_sele_fav");
				UnitKit.Served(h, "save_unit_favorite_flags");
				Assert.Equal(0, drake.favorite);
				Assert.Equal(0, (int)UnitKit.HeldUnit(UnitKit.Held(h, out player), drake.instance_id)["favorite"]);

				h.Play("click:" + UnitKit.Row(drake) + ",click:Button_detail");
				MMUnitDetail detail = ShopSteps.Screen<MMUnitDetail>();
				h.RunUntil(() => detail.menuActive, "the unit's detail");
				Assert.Equal(drake.master.name, detail.m_LabelUnitName.text);
			}
		}
	}
}
