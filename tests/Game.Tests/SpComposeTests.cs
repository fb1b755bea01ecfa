using System.Collections.Generic;
using System.Text.Json.Nodes;
using CommunicationRTD;
using Xunit;

namespace Game.Tests
{
	// Bonus points from crystals (sp_compose_unit), as MMUnitSpComp sends them one at a time.
	public class SpComposeTests
	{
		// The Green Meadow's boss leaves a Life Crystal; special compose (the base on MMUnitSpCompBase, the crystal on
		// MMUnitSpCompList, each screen's tips at its first visit) gives the leader its life bonus on MMUnitSpComp, whose
		// models stand on blank art, and shows the leader's detail.
		[Fact]
		public void ACrystalGotByPlayGivesTheLeaderItsBonusBySpecialCompose()
		{
			using (GameHarness h = new GameHarness())
			{
				h.NewPlayer();
				QuestScreens.Clear(h, 10001);
				MasterDataRTD.UnitData leader = ClientData.GetUnitData(ClientData.m_PartyInfo.GetLeaderInstanceID());
				MasterDataRTD.UnitData crystal = ClientData.m_PlayerUnits.Find(u => u.unit_id == 30003);
				int hp = leader.hp, money = ClientData.m_ComPlayerData.game_money;
				UnitKit.UnitMenu(h);
				UnitKit.Open<MMUnitSpCompBase>(h, "click:Button_04");
				UnitKit.Open<MMUnitSpCompList>(h, "click:DialogButton1/ButtonOK,click:" + UnitKit.Row(leader) + ",click:Button_sele_fav");
				MMUnitSpComp sp = UnitKit.Open<MMUnitSpComp>(h, "click:DialogButton1/ButtonOK,click:" + UnitKit.Row(crystal) + ",click:Button_sele_fav");
				Assert.NotNull(sp.GetComponentInChildren<Character>());
				h.TakeServerLog();

				h.Play("click:DialogButton1/ButtonOK,click:m_BtnGo");
				Assert.Equal(new List<string> { "sp_compose_unit 1000" }, UnitKit.Served(h, "sp_compose_unit"));
				UnitKit.Open<MMUnitDetail>(h, "wait:1");
				leader = ClientData.GetUnitData(leader.instance_id);
				Assert.Equal(1, leader.bonus_life);
				Assert.Equal(hp + 10, leader.hp);
				JsonObject held = UnitKit.UsedUp(h, money - 1000, crystal);
				Assert.Equal(1, (int)UnitKit.HeldUnit(held, leader.instance_id)["bonus_life"]);
				Assert.Empty(UnityEngine.EngineHost.Exceptions);
			}
		}

		[Fact]
		public void CrystalsGiveTheirBonusPointsForARisingPriceAndAreUsedUp()
		{
			using (GameHarness h = new GameHarness())
			{
				// Two clears of the Green Meadow: its boss leaves a Life Crystal each time, its other enemies may leave a Power
				// Crystal. Two of them go to the leader (a Knight+).
				h.NewPlayer();
				QuestScreens.Clear(h, 10001);
				QuestScreens.Clear(h, 10001);
				MasterDataRTD.UnitData knight = ClientData.GetUnitData(ClientData.m_PartyInfo.GetLeaderInstanceID());
				List<MasterDataRTD.UnitData> got = ClientData.m_PlayerUnits.FindAll(u => u.unit_id == 30003 || u.unit_id == 30004).GetRange(0, 2);
				int life = got.FindAll(u => u.unit_id == 30003).Count, attack = 2 - life;
				int hp = knight.hp, power = knight.attack;
				int money = ClientData.m_ComPlayerData.game_money, units = ClientData.m_PlayerUnits.Count;

				Assert.Equal(PROC_CODE.OK, h.Run(ComManager.Instance.SpComposeUnit(knight.instance_id, got[0].instance_id)));
				Assert.Equal(PROC_CODE.OK, h.Run(ComManager.Instance.SpComposeUnit(knight.instance_id, got[1].instance_id)));
				Assert.Equal(PROC_CODE.OK, h.Run(ComManager.Instance.GetUnits()));

				knight = ClientData.GetUnitData(knight.instance_id);
				Assert.Equal(life, knight.bonus_life);
				Assert.Equal(attack, knight.bonus_attack);
				Assert.Equal(2, knight.GetTotalBonus());
				// One point is a step of global parameter 1000 (life 10) or 1001 (attack 5).
				Assert.Equal(hp + 10 * life, knight.hp);
				Assert.Equal(power + 5 * attack, knight.attack);
				Assert.Null(ClientData.GetUnitData(got[0].instance_id));
				Assert.Null(ClientData.GetUnitData(got[1].instance_id));
				JsonObject player;
				JsonObject held = UnitKit.Held(h, out player);
				JsonObject unit = UnitKit.HeldUnit(held, knight.instance_id);
				Assert.Equal(life, (int)unit["bonus_life"]);
				Assert.Equal(attack, (int)unit["bonus_attack"]);
				Assert.Equal(units - 2, ((JsonArray)held["units"]).Count);
				// (bonus points + 1) x 1000: 1000, then 2000.
				Assert.Equal(money - 3000, (int)player["game_money"]);
			}
		}
	}
}
