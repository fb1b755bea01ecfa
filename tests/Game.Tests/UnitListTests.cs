using System.Collections.Generic;
using System.Text.Json.Nodes;
using CommunicationRTD;
using Xunit;

namespace Game.Tests
{
	// The unit list (MMUnitView): a unit's menu marks and unmarks it as a favourite (save_unit_favorite_flags) and opens its
	// detail (MMUnitDetail); the main menu's sort button and dialog sort it (MMUnitList.SortUnit); past 20 units its page
	// buttons turn it.
	public class UnitListTests
	{
		/// <summary>The page the list shows (its m_NowPage label).</summary>
		static string Page()
		{
			return UnityEngine.GameObject.Find("m_UnitList/m_NowPage").GetComponent<UILabel>().text;
		}

		/// <summary>The units of the list's rows on screen, in the rows' order (000, 001, ...).</summary>
		static List<MasterDataRTD.UnitData> Rows()
		{
			List<MasterDataRTD.UnitData> units = new List<MasterDataRTD.UnitData>();
			for (int i = 0; i < ClientData.m_PlayerUnitsSort.Count; i++)
			{
				units.Add(UnityEngine.GameObject.Find("m_UnitList/m_Default/" + i.ToString("000")).GetComponent<UnitPanel>().unit);
			}
			return units;
		}

		[Fact]
		public void TheUnitListIsSortedByTheKindChosenInTheSortDialog()
		{
			using (GameHarness h = new GameHarness())
			{
				// After the tutorial: the Knight+ (the leader), a lesson's drop and the rare gacha's unit.
				h.NewPlayer();
				UnitKit.UnitMenu(h);
				MMUnitView view = UnitKit.Open<MMUnitView>(h, "click:Button_07");
				Assert.Equal(3, Rows().Count);

				h.Play("click:m_UnitSort,click:m_DialogSortType/Button_Physical");
				h.RunUntil(() => view.menuActive && ClientData.m_UnitSortKind == ClientData.E_SORT.HP && !MainMenu.m_UnitSortSw, "the list sorted by life");
				List<MasterDataRTD.UnitData> rows = Rows();
				Assert.True(rows[0].hp >= rows[1].hp && rows[1].hp >= rows[2].hp);
				Assert.Equal(GameText.Get("MML_SORT2"), MainMenu.Instance.m_UnitSortLabel.text);

				// By the date got: in the order the units came.
				h.Play("click:m_UnitSort,click:m_DialogSortType/Button_Get");
				h.RunUntil(() => view.menuActive && ClientData.m_UnitSortKind == ClientData.E_SORT.DATE && !MainMenu.m_UnitSortSw, "the list sorted by date");
				rows = Rows();
				Assert.True(rows[0].instance_id < rows[1].instance_id && rows[1].instance_id < rows[2].instance_id);
				Assert.Equal(GameText.Get("MML_SORT1"), MainMenu.Instance.m_UnitSortLabel.text);
				Assert.Empty(UnityEngine.EngineHost.Exceptions);
			}
		}

		[Fact]
		public void AUnitIsMarkedAndUnmarkedAsAFavouriteAndItsDetailOpens()
		{
			using (GameHarness h = new GameHarness())
			{
				// The tutorial's rare gacha unit.
				h.NewPlayer();
				MasterDataRTD.UnitData unit = ClientData.m_PlayerUnits.FindLast(u => u.unit_id > 20000 && u.unit_id <= 20003);
				UnitKit.UnitMenu(h);
				UnitKit.Open<MMUnitView>(h, "click:Button_07");
				h.TakeServerLog();

				h.Play("click:" + UnitKit.Row(unit) + ",click:Button_sele_fav");
				Assert.Equal(new List<string> { "save_unit_favorite_flags 1000" }, UnitKit.Served(h, "save_unit_favorite_flags"));
				Assert.Equal(1, unit.favorite);
				JsonObject player;
				Assert.Equal(1, (int)UnitKit.HeldUnit(UnitKit.Held(h, out player), unit.instance_id)["favorite"]);

				h.Play("click:" + UnitKit.Row(unit) + ",click:Button_sele_fav");
				UnitKit.Served(h, "save_unit_favorite_flags");
				Assert.Equal(0, unit.favorite);
				Assert.Equal(0, (int)UnitKit.HeldUnit(UnitKit.Held(h, out player), unit.instance_id)["favorite"]);

				h.Play("click:" + UnitKit.Row(unit) + ",click:Button_detail");
				MMUnitDetail detail = ShopSteps.Screen<MMUnitDetail>();
				h.RunUntil(() => detail.menuActive, "the unit's detail");
				Assert.Equal(unit.master.name, detail.m_LabelUnitName.text);
			}
		}

		/// <summary>
		/// Past 20 units the list pages (MMUnitList's paging layout): its page buttons turn the page (ClickPageNext and
		/// ClickPageBack, then the unit view's ClickNextPage and ClickBackPage); back from the first page wraps to the last.
		/// </summary>
		[Fact]
		public void AListPastTwentyUnitsTurnsToItsSecondPageWhoseRowsAreTheUnitsFromTheTwentyFirstOn()
		{
			using (GameHarness h = new GameHarness("friend_point", 4000))
			{
				// The tutorial's three units in one list; then two friend gacha ten draws: 23 units, two pages, the first
				// layout's rows hidden.
				h.NewPlayer();
				UnitKit.UnitMenu(h);
				UnitKit.Open<MMUnitView>(h, "click:Button_07");
				UnitKit.TenDraws(h, UnitKit.FriendTen);
				UnitKit.TenDraws(h, UnitKit.FriendTen);
				UnitKit.Open<MMUnitMenu>(h, "click:m_TabColliders1");
				UnitKit.Open<MMUnitView>(h, "click:Button_07");
				Assert.Equal(23, ClientData.m_PlayerUnitsSort.Count);
				Assert.Null(UnityEngine.GameObject.Find("m_UnitList/m_Default/000"));
				Assert.Equal("1", Page());
				Assert.Equal("2", UnityEngine.GameObject.Find("m_UnitList/m_MaxPage").GetComponent<UILabel>().text);
				Assert.Null(UnityEngine.GameObject.Find("m_UnitList/m_Paging/020"));

				h.Play("click:m_UnitList/m_Paging/Button_PageNext");
				MasterDataRTD.UnitData unit = ClientData.m_PlayerUnitsSort[20];
				h.RunUntil(() => UnityEngine.GameObject.Find("m_UnitList/m_Paging/000").GetComponent<UnitPanel>().unit == unit, "the second page");
				Assert.Equal("2", Page());
				Assert.Null(UnityEngine.GameObject.Find("m_UnitList/m_Paging/003"));
				h.Play("click:m_UnitList/m_Paging/000,click:Button_sele_fav");
				UnitKit.Served(h, "save_unit_favorite_flags");
				Assert.Equal(1, unit.favorite);

				h.Play("click:m_UnitList/m_Paging/Button_PageBack");
				h.RunUntil(() => Page() == "1", "the first page");
				Assert.Equal(ClientData.m_PlayerUnitsSort[0], UnityEngine.GameObject.Find("m_UnitList/m_Paging/000").GetComponent<UnitPanel>().unit);
				h.Play("click:m_UnitList/m_Paging/Button_PageBack");
				h.RunUntil(() => Page() == "2", "back from the first page: the last");
				Assert.Empty(UnityEngine.EngineHost.Exceptions);
			}
		}
	}
}
