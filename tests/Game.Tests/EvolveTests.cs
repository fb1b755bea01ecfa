using System.Collections.Generic;
using System.Text.Json.Nodes;
using CommunicationRTD;
using Xunit;

namespace Game.Tests
{
	// Evolution: the base chosen on MMUnitEvoBase (its route on Dialog_EvoRootSelect), the materials on MMUnitEvoList, sent
	// from MMUnitEvo (evolve_unit); the evolved unit is shown on the gacha's screen. Ultimate evolution (ultimate_evolve).
	public class EvolveTests
	{
		/// <summary>A unit at its last level chosen for evolution: the unit menu, the base and its route.</summary>
		static MMUnitEvo ToEvolution(GameHarness h, MasterDataRTD.UnitData unit)
		{
			UnitKit.UnitMenu(h);
			UnitKit.Open<MMUnitEvoBase>(h, "click:Button_03");
			return UnitKit.Open<MMUnitEvo>(h, "click:" + UnitKit.Row(unit) + ",click:Button_sele_fav,click:m_EvoRootSelectDialog/ButtonSelect");
		}

		/// <summary>
		/// A player past the tutorial gets by play what an evolution needs: the Dark Forest's boss leaves an Evolution Book, the
		/// Ogre's Den's a Lancer at its last level. The Lancer chosen with the rare gacha's unit alone (15 of the 30 points
		/// it needs) is refused: its go button sends nothing. With the book too it evolves (evolve_unit), for 30 x 100 gold.
		/// </summary>
		[Fact]
		public void AUnitGotByPlayIsRefusedWithTooFewPointsThenEvolvesIntoItsNextForm()
		{
			using (GameHarness h = new GameHarness())
			{
				h.NewPlayer();
				foreach (int quest in new[] { 10001, 10002, 10003 }) QuestScreens.Clear(h, quest);
				MasterDataRTD.UnitData lancer = ClientData.m_PlayerUnits.Find(u => u.unit_id == 17267);
				MasterDataRTD.UnitData book = ClientData.m_PlayerUnits.Find(u => u.unit_id == 30002);
				MasterDataRTD.UnitData spare = ClientData.m_PlayerUnits.Find(u => u.unit_id > 20000 && u.unit_id <= 20004);
				Assert.Equal(20, lancer.level);
				int money = ClientData.m_ComPlayerData.game_money;
				MMUnitEvo evo = ToEvolution(h, lancer);
				h.TakeServerLog();

				UnitKit.Open<MMUnitEvoList>(h, "click:unitIcon01");
				UnitKit.Open<MMUnitEvo>(h, "click:" + UnitKit.Row(spare) + ",click:Button_decide");
				h.Play("click:m_BtnGo,wait:30");
				Assert.Empty(h.TakeServerLog());
				Assert.Equal(17267, lancer.unit_id);
				// The list starts its choice anew: the unit and the book.
				UnitKit.Open<MMUnitEvoList>(h, "click:unitIcon01");
				UnitKit.Open<MMUnitEvo>(h, "click:" + UnitKit.Row(spare) + ",click:" + UnitKit.Row(book) + ",click:Button_decide");

				h.Play("click:m_BtnGo");
				Assert.Equal(new List<string> { "evolve_unit 1000" }, UnitKit.Served(h, "evolve_unit"));
				h.RunUntil(() => MainMenu.Instance.m_MenuMode == UIMainMenu.MENU_MODE.GACHA_COMMON, "the evolved unit's show");
				Assert.Equal(17268, ClientData.GetUnitData(lancer.instance_id).unit_id);
				Assert.Equal(1, ClientData.GetUnitData(lancer.instance_id).level);
				JsonObject held = UnitKit.UsedUp(h, money - 3000, book, spare);
				Assert.Equal(17268, (int)UnitKit.HeldUnit(held, lancer.instance_id)["unit_id"]);
				Assert.Empty(UnityEngine.EngineHost.Exceptions);

				// The show ends on the unit's detail; a touch on it goes back to the evolution's list.
				UnitKit.Open<MMUnitDetail>(h, "wait:1");
				UnitKit.Open<MMUnitEvoBase>(h, "click:m_Bg");
			}
		}

		/// <summary>
		/// The leader after the tutorial, a Knight+ (14), brought to its last level (40) by play: fused with rare gacha units,
		/// ten draws at a time, on a server whose new users start with 1000 quartz; three Dark Forest bosses leave the
		/// Evolution Books for its 80 points.
		/// </summary>
		[Theory]
		[InlineData(2, 17266)]
		[InlineData(5, 17275)]
		public void AnUltimateEvolutionTakesTheFormOfTheChosenAttribute(int attribute, int form)
		{
			using (GameHarness h = new GameHarness("free_paid_point", 1000))
			{
				h.NewPlayer();
				foreach (int quest in new[] { 10001, 10002, 10002, 10002 }) QuestScreens.Clear(h, quest);
				MasterDataRTD.UnitData knight = ClientData.GetUnitData(ClientData.m_PartyInfo.GetLeaderInstanceID());
				string draw = UnitKit.RareTen;
				while (knight.level < knight.master.lv_max)
				{
					List<MasterDataRTD.UnitData> ten = UnitKit.TenDraws(h, draw);
					draw = UnitKit.TenMore;
					// Five materials a fusion (the fusion screen takes six).
					for (int i = 0; i < ten.Count; i += 5)
					{
						Assert.Equal(PROC_CODE.OK, h.Run(ComManager.Instance.ComposeUnit(knight.instance_id, ten.GetRange(i, 5).ConvertAll(u => u.instance_id))));
					}
					Assert.Equal(PROC_CODE.OK, h.Run(ComManager.Instance.GetUnits()));
					knight = ClientData.GetUnitData(knight.instance_id);
				}
				List<ulong> materials = ClientData.m_PlayerUnits.FindAll(u => u.unit_id == 30002).GetRange(0, 3).ConvertAll(u => u.instance_id);
				int units = ClientData.m_PlayerUnits.Count, money = (int)ShopSteps.ServerUser(h)["game_money"];

				Assert.Equal(PROC_CODE.OK, h.Run(ComManager.Instance.UltimateEvolve(knight.instance_id, materials, attribute)));
				Assert.Equal(PROC_CODE.OK, h.Run(ComManager.Instance.GetUnits()));

				Assert.Equal(form, ClientData.GetUnitData(knight.instance_id).unit_id);
				foreach (ulong m in materials) Assert.Null(ClientData.GetUnitData(m));
				JsonObject player;
				JsonObject held = UnitKit.Held(h, out player);
				Assert.Equal(form, (int)UnitKit.HeldUnit(held, knight.instance_id)["unit_id"]);
				Assert.Equal(units - 3, ((JsonArray)held["units"]).Count);
				// 80 points x 100 gold.
				Assert.Equal(money - 8000, (int)player["game_money"]);
			}
		}
	}
}
