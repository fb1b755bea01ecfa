using System;
using System.Collections.Generic;
using System.Text.Json.Nodes;
using CommunicationRTD;
using MasterDataRTD;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	// The rules the unit jobs rest on: levels and experience, the fusion the client predicts against what the server
	// grants, the conditions of an evolution, the party's slots and leader, and the accessories' effects on a unit.
	public class UnitRulesTests
	{
		/// <summary>A unit of a master of its own (ClientData's unit table holds only it while body runs).</summary>
		static void WithUnit(UnitMaster master, Action<UnitData> body)
		{
			UnitMaster[] table = ClientData.m_UnitMaster;
			GlobalParamsMaster[] globals = ClientData.m_GlobalParamsMaster;
			ClientData.m_UnitMaster = new[] { master };
			ClientData.m_GlobalParamsMaster = null;
			try
			{
				UnitData unit = new UnitData();
				unit.SetLevelData(master.id, 1);
				body(unit);
			}
			finally
			{
				ClientData.m_UnitMaster = table;
				ClientData.m_GlobalParamsMaster = globals;
			}
		}

		// Exp base 10: level n is finished at 10 x (1 + ... + n); the last level is 20. Life runs from 300 to 900.
		[Theory]
		[InlineData(1, 5, 1, 5, 0, false, 300)]
		[InlineData(1, 25, 2, 15, 0, true, 331)]
		[InlineData(1, 1900, 20, 0, 0, true, 900)]
		[InlineData(19, 10000, 20, 0, 9810, true, 900)]
		[InlineData(20, 50, 20, 0, 50, false, 900)]
		public void ExpRaisesTheLevelUpToTheLastAndKeepsWhatIsLeft(int level, int exp, int newLevel, int curExp, int left, bool levelUp, int hp)
		{
			WithUnit(new UnitMaster { id = 1, lv_max = 20, exp_base = 10, life = 300, life_max = 900, attack = 100, attack_max = 300, heal = 40, heal_max = 120 }, unit =>
			{
				unit.SetLevelData(1, level);
				bool lvUP = false, skillUP = false;
				unit.AddUnitExp(ref exp, ref lvUP, ref skillUP);
				Assert.Equal(newLevel, unit.level);
				Assert.Equal(curExp, unit.cur_exp);
				Assert.Equal(left, exp);
				Assert.Equal(levelUp, lvUP);
				Assert.Equal(hp, unit.hp);
			});
		}

		// What UnitSelector predicts for one material (union_pt x level; the base's level x cost) against what compose_unit
		// grants: a material of another attribute gives the prediction, one of the base's attribute more (a great fusion, type
		// 2). The units come by play: the friend gacha's and the rare gacha's ten draws (a new user with 55 quartz).
		[Fact]
		public void TheServerGrantsTheFusionTheClientPredicts()
		{
			using (GameHarness h = new GameHarness("free_paid_point", 55))
			{
				h.NewPlayer();
				List<UnitData> friend = UnitKit.TenDraws(h, UnitKit.FriendTen);
				List<UnitData> rare = UnitKit.TenDraws(h, UnitKit.RareTen);
				// The leader (a fire Knight+) and a friend gacha unit (of no attribute, or dark).
				Fuse(h, ClientData.GetUnitData(ClientData.m_PartyInfo.GetLeaderInstanceID()), friend[0], 1);
				// Of the rare gacha's four attributes, three of the ten units share one: the second fused into the first, which
				// then, above level 1, into the third.
				List<UnitData> same = rare.ConvertAll(u => rare.FindAll(o => o.master.attribute == u.master.attribute)).Find(l => l.Count >= 3);
				Fuse(h, same[0], same[1], 2);
				UnitData grown = ClientData.GetUnitData(same[0].instance_id);
				Assert.True(grown.level > 1);
				Fuse(h, same[2], grown, 2);
			}
		}

		static void Fuse(GameHarness h, UnitData baseUnit, UnitData material, int type)
		{
			UnitSelector selector = new UnitSelector();
			selector.SetupFromUnits(6, baseUnit, new[] { material, null, null, null, null, null });
			int exp = selector.GetUnitUnionExp();
			Assert.Equal(material.master.union_pt * material.level, exp);
			Assert.Equal(baseUnit.level * baseUnit.master.cost, selector.GetUnitUnionPrice());
			int money = (int)ShopSteps.ServerUser(h)["game_money"];

			Assert.Equal(PROC_CODE.OK, h.Run(ComManager.Instance.ComposeUnit(baseUnit.instance_id, new List<ulong> { material.instance_id })));
			Assert.Equal(type, ComManager.m_ComposeUnitResultType);
			if (type == 1) Assert.Equal(exp, ComManager.m_ComposeUnitResultExp);
			else Assert.True(ComManager.m_ComposeUnitResultExp > exp);
			JsonObject player;
			JsonObject held = UnitKit.Held(h, out player);
			Assert.Equal(baseUnit.total_exp + ComManager.m_ComposeUnitResultExp, (int)UnitKit.HeldUnit(held, baseUnit.instance_id)["total_exp"]);
			Assert.Equal(money - selector.GetUnitUnionPrice(), (int)player["game_money"]);
			Assert.Equal(PROC_CODE.OK, h.Run(ComManager.Instance.GetUnits()));
		}

		// What keeps MMUnitEvo's go button off (a base below its last level, too few evolution points) is what the server
		// refuses; a refused request ends in the error dialog and the title. Below its last level: the leader (a Knight+ at
		// 14) with the Evolution Books of three Dark Forest bosses (90 of its 80 points). Short of points: the Lancer the Ogre's
		// Den's boss leaves at its last level with the tutorial's rare gacha unit (15 of its 30 points).
		[Theory]
		[InlineData("level")]
		[InlineData("points")]
		public void AnEvolutionTheClientWouldNotOfferIsRefused(string lacking)
		{
			using (GameHarness h = new GameHarness())
			{
				h.NewPlayer();
				UnitData baseUnit;
				UnitData[] materials;
				if (lacking == "level")
				{
					foreach (int quest in new[] { 10001, 10002, 10002, 10002 }) QuestScreens.Clear(h, quest);
					baseUnit = ClientData.GetUnitData(ClientData.m_PartyInfo.GetLeaderInstanceID());
					materials = ClientData.m_PlayerUnits.FindAll(u => u.unit_id == 30002).GetRange(0, 3).ToArray();
				}
				else
				{
					foreach (int quest in new[] { 10001, 10002, 10003 }) QuestScreens.Clear(h, quest);
					baseUnit = ClientData.m_PlayerUnits.Find(u => u.unit_id == 17267);
					materials = new[] { ClientData.m_PlayerUnits.Find(u => u.unit_id > 20000 && u.unit_id <= 20003) };
				}
				int baseId = baseUnit.unit_id;
				// The four material slots of the evolution screen.
				UnitSelector selector = new UnitSelector();
				UnitData[] slots = new UnitData[4];
				materials.CopyTo(slots, 0);
				selector.SetupFromUnits(slots.Length, baseUnit, slots);
				Assert.Equal(lacking == "level", baseUnit.level < baseUnit.master.lv_max);
				Assert.Equal(lacking == "points", selector.GetTotalEvoPoint() < baseUnit.NextEvoPoint());
				Assert.True(selector.GetUnitEvoPrice() <= ClientData.m_ComPlayerData.game_money);
				h.TakeServerLog();

				h.Start(ComManager.Instance.EvolveUnit(baseUnit.instance_id, new List<ulong>(Array.ConvertAll(materials, m => m.instance_id)), baseUnit.NextEvoPoint()));
				h.RunUntil(() => GameHarness.Shown(DlgType.NetError) != null, "the error dialog");
				Assert.Equal(PROC_CODE.ERROR, ComManager.m_LastError);
				Assert.Equal("0105", ComManager.m_DisplayErrorCode);
				Assert.Equal(new List<string> { "evolve_unit 0105" }, h.TakeServerLog());
				h.Play("click:DialogNetError/ButtonOK");
				h.RunUntil(() => Application.loadedLevelName == "TitleMenu", "the title");

				JsonObject player;
				JsonObject held = UnitKit.Held(h, out player);
				Assert.Equal(baseId, (int)UnitKit.HeldUnit(held, baseUnit.instance_id)["unit_id"]);
				foreach (UnitData m in materials) Assert.NotNull(UnitKit.HeldUnit(held, m.instance_id));
				Assert.Equal(ClientData.m_ComPlayerData.game_money, (int)player["game_money"]);
			}
		}

		// A party of units 1 to 4 (slots 0-2 main, 3-4 sub); a unit put into a slot where it already sits elsewhere in the
		// party trades places. The main members' cost (units of cost 1, 2, 4, 8, 16) tells who is in the main slots.
		[Theory]
		[InlineData(1, 5, "1,5,3,4,0", 1, 1 + 16 + 4)]
		[InlineData(0, 2, "2,1,3,4,0", 2, 2 + 1 + 4)]
		[InlineData(2, 4, "1,2,4,3,0", 1, 1 + 2 + 8)]
		public void APartySlotTakesTheUnitAndTheLeaderIsSlotZero(int slot, int unitId, string formed, int leader, int mainCost)
		{
			PartyInfo saved = ClientData.m_PartyInfo;
			try
			{
				PartyInfo info = new PartyInfo { active = 1, party = new PartyInfo.Units[2] };
				info.party[0].instanceIds = new ulong[5];
				info.party[1].instanceIds = new ulong[] { 1, 2, 3, 4, 0 };
				ClientData.m_PartyInfo = info;
				info.SetActivePartyMember(slot, (ulong)unitId);

				Assert.Equal(formed, string.Join(",", info.party[1].instanceIds));
				Assert.Equal(new ulong[5], info.party[0].instanceIds);
				Assert.Equal((ulong)leader, info.GetLeaderInstanceID());
				Assert.True(new UnitData { instance_id = (ulong)leader }.IsLeader());
				Assert.False(new UnitData { instance_id = (ulong)unitId == (ulong)leader ? 3UL : (ulong)unitId }.IsLeader());
				List<ClientData.UnitParty> main = new List<ClientData.UnitParty>();
				for (int i = 0; i < PartyInfo.MAIN_MEMBER_NUM; i++)
				{
					ulong id = info.GetInstanceID(1, i);
					Assert.True(info.IsSameMainMember(id));
					main.Add(new ClientData.UnitParty { kind = ClientData.UnitParty.E_KIND.PLAYER, unit = new UnitData { instance_id = id, master = new UnitMaster { cost = 1 << (int)(id - 1) } } });
				}
				Assert.Equal(mainCost, ClientData.GetPartyCost(ref main));
				Assert.True(info.IsSomeSubMember(info.GetInstanceID(1, 3)));
				Assert.False(info.IsSameMainMember(info.GetInstanceID(1, 3)));
			}
			finally
			{
				ClientData.m_PartyInfo = saved;
			}
		}

		// One accessory on a unit of 1000 life, 200 attack, 100 heal: its effect class (AccessoryFactory by type) changes
		// the status it names and the value of AccessoryEquipment it sets.
		[Theory]
		[InlineData(AccessoryType.BASE_PARAM_FIXED, 100, 50, 20, 0, 0, 0, 0, 1100, 250, 120, null, 0)]
		[InlineData(AccessoryType.BASE_PARAM_RATE, 10, 20, 30, 0, 0, 0, 0, 1100, 240, 130, null, 0)]
		[InlineData(AccessoryType.ENHANCE_DOUBLING_ENH_PARAM, 100, 0, 0, 0, 50, 10, 20, 1650, 220, 120, "lifeEnhanceScale", 150)]
		[InlineData(AccessoryType.ELEMENT_DRAGON_ENHANCE, 15, 25, 0, 0, 2, 0, 0, 1000, 200, 100, "dragonEnhance", 15)]
		[InlineData(AccessoryType.ELE_DRA_ENH_PARAM_FIXED, 10, 0, 0, 30, 2, 0, 0, 1010, 200, 100, "dragonEnhance", 30)]
		[InlineData(AccessoryType.ATTRI_PANEL_GRADEUP_ENH_PARAM, 0, 30, 0, 2, 0, 0, 0, 1000, 230, 100, "attriPanelGradeUp", 2)]
		[InlineData(AccessoryType.SUPER_ATTACK_GRADEUP, 3, 0, 0, 0, 0, 0, 0, 1000, 200, 100, "spAttackGradeUp", 3)]
		[InlineData(AccessoryType.CUTIN_GRADEUP, 2, 0, 0, 0, 0, 0, 0, 1000, 200, 100, "cutInGradeUp", 2)]
		[InlineData(AccessoryType.WEAKNESS_ATTACK, 40, 0, 0, 0, 0, 0, 0, 1000, 200, 100, "weaknessEnhance", 40)]
		[InlineData(AccessoryType.WEAKNESS_ATTACK_ELE_ENH_PARAM, 0, 0, 10, 0, 0, 25, 0, 1000, 200, 110, "weaknessEnhance", 25)]
		[InlineData(AccessoryType.SUPER_DEFENCE, 12, 0, 0, 0, 0, 0, 0, 1000, 200, 100, "spDefenceRate", 12)]
		[InlineData(AccessoryType.FIRST_ATTACK, 7, 0, 0, 0, 0, 0, 0, 1000, 200, 100, "firstAtkRate", 7)]
		[InlineData(AccessoryType.COUNTERRATE_ATTACKUP, 20, 35, 0, 0, 0, 0, 0, 1000, 200, 100, "counterAtkEnhance", 35)]
		[InlineData(AccessoryType.COUNTERRATEUP_ELE_ENH_PARAM, 50, 0, 0, 0, 0, 9, 0, 1050, 200, 100, "counterRate", 9)]
		[InlineData(AccessoryType.MOB_KILLER, 60, 0, 0, 0, 0, 0, 0, 1000, 200, 100, "mobKillerEnhance", 60)]
		[InlineData(AccessoryType.CHASE_DAMAGE_UP, 11, 0, 0, 0, 0, 0, 0, 1000, 200, 100, "chaseDamageEnhance", 11)]
		[InlineData(AccessoryType.COUNTER_DAMAGE_UP, 13, 0, 0, 0, 0, 0, 0, 1000, 200, 100, "counterDamageEnhance", 13)]
		[InlineData(AccessoryType.INITIAL_SOUL_GRADEUP, 4, 0, 0, 0, 0, 0, 0, 1000, 200, 100, "initialSoulUp", 4)]
		public void AnAccessoryChangesTheValuesOfItsEffect(AccessoryType type, int num1, int num2, int num3, int num4, int attribute, int suA1, int style,
			int hp, int attack, int heal, string value, int expected)
		{
			WithUnit(new UnitMaster { id = 1, lv_max = 1, life = 1000, attack = 200, heal = 100 }, unit =>
			{
				AccessoryMaster master = new AccessoryMaster
				{
					id = 2, type = (int)type, num_01 = num1, num_02 = num2, num_03 = num3, num_04 = num4, attribute = attribute, su_a1 = suA1, style = style,
				};
				unit.accessories = new[] { new AccessoryData { unit_id = 2, master = master }, null, null, null, null, null };
				unit.UpdateAccessoryMaster();

				Assert.True(unit.acceEquip.IsEquipment(type));
				Assert.Equal(1, unit.GetEquipAcceNum());
				Assert.Equal(hp, unit.hp);
				Assert.Equal(attack, unit.attack);
				Assert.Equal(heal, unit.heal);
				if (value != null) Assert.Equal(expected, (int)typeof(AccessoryEquipment).GetProperty(value).GetValue(unit.acceEquip));
			});
		}
	}
}
