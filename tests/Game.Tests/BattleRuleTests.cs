using System;
using System.Collections.Generic;
using CommunicationRTD;
using MasterDataRTD;
using Xunit;

namespace Game.Tests
{
	/// <summary>The Green Meadow's battle scene, entered once by a new player through the quest screens and started, for the rule tests.</summary>
	public sealed class BattleScene : IDisposable
	{
		public readonly GameHarness Harness;

		public BattleScene()
		{
			Harness = new GameHarness();
			QuestScreens.EnterBattle(Harness);
			if (ComManager.m_LastError != PROC_CODE.OK) throw new InvalidOperationException("order_quest failed");
			// The tests make parties of their own; Party.Init takes a party's life and soul from the battle's restore save
			// while there is one, so the quest's save is dropped as the main menu drops it.
			SaveDataManager.SaveFuncGameRestoreClear();
		}

		public void Dispose()
		{
			Harness.Dispose();
		}
	}

	// Rules the battle rests on, in the battle scene with the master tables from the server: the party's values from its
	// members (ClientData, Party), the party and active skills (PassiveSkillManager, ActiveSkillManager), a chain of
	// panels (BattlePanelManager, Chain).
	public class BattleRuleTests : IClassFixture<BattleScene>
	{
		readonly BattleScene m_Scene;

		public BattleRuleTests(BattleScene scene)
		{
			m_Scene = scene;
		}

		// "unit:level" per party slot, "-" for an empty one; made as the game makes a unit it shows at a level.
		static List<ClientData.UnitParty> MakeParty(string members)
		{
			List<ClientData.UnitParty> party = new List<ClientData.UnitParty>();
			foreach (string member in members.Split(','))
			{
				if (member == "-")
				{
					party.Add(null);
					continue;
				}
				string[] idLevel = member.Split(':');
				UnitData unit = new UnitData();
				unit.SetLevelData(int.Parse(idLevel[0]), int.Parse(idLevel[1]));
				party.Add(new ClientData.UnitParty { kind = ClientData.UnitParty.E_KIND.PLAYER, unit = unit });
			}
			while (party.Count < 6) party.Add(null);
			return party;
		}

		// The login bonuses of a streak of days, as the login sets them up.
		static void LoginStreak(int days)
		{
			ClientData.m_ComPlayerData.sequence_login_days = days;
			ClientData.SetUpSeqLoginBonus();
		}

		// The quest's party becomes these members (the Green Meadow takes 4).
		static void StartParty(string members, int streak = 0)
		{
			LoginStreak(streak);
			ClientData.m_UnitParty = MakeParty(members);
			Party.Init();
		}

		// Knight 300-900 life, 100-300 attack, 40-120 heal over levels 1-20, party skill "life +10%"; Archer 260/110/50 at
		// level 1, "attack +10%"; Wizard 240-720/120-360/60-180, "attack +10%". Login streaks: day 1 life +5%, day 2
		// attack +5%. An attack bonus is taken in floats (percent * 0.01f * attack) and cut to a whole number: 10% of 300
		// gives 29.
		[Theory]
		[InlineData("17270:1", 0, 260, 50, 0, 0, 120, 0)]
		[InlineData("17264:1", 0, 330, 40, 100, 0, 0, 0)]
		[InlineData("17264:20,17270:1,-,17273:10", 0, 1789, 286, 329, 0, 120, 256)]
		[InlineData("17264:20,17270:1,-,17273:10", 2, 1871, 286, 344, 0, 126, 267)]
		public void PartyValuesComeFromTheMembersTheirPartySkillsAndTheLoginStreak(string members, int streak, int life, int recover,
			int knight, int lancer, int archer, int wizard)
		{
			LoginStreak(streak);
			List<ClientData.UnitParty> party = MakeParty(members);

			Assert.Equal(life, ClientData.GetPartyHP(ref party, 4));
			Assert.Equal(recover, ClientData.GetPartyRecover(ref party, 4));
			Assert.Equal(new[] { knight, lancer, archer, wizard }, ClientData.GetPartyClassAttack(party, 4));

			// The quest's party takes that life, in full, with the quest's starting soul.
			StartParty(members, streak);
			Assert.Equal(Math.Min(life, GlobalDefines.PartyMaxLife), Party.MaxLife);
			Assert.Equal(Party.MaxLife, Party.Life);
			Assert.Equal(20, Party.Soul);
		}

		// Active skill ranks: Knight 1-19 "Slash" (10 soul), from 20 "Great Slash" (15); Wizard "Heal Wave" (12).
		[Theory]
		[InlineData("17264:1,17270:1", 0, 10, 10, 1, 10, true)]
		[InlineData("17264:20", 0, 10, 0, 3, 15, true)]
		[InlineData("17273:5,17264:1", 0, 10, 10, 2, 12, true)]
		[InlineData("17264:20", 10, 10, 0, 3, 15, false)]
		public void PartyAndActiveSkillsComeFromTheMembersMasterData(string members, int soulUsed, int lifeUp, int attackUp,
			int leaderSkill, int soulCost, bool enoughSoul)
		{
			StartParty(members);
			Party.FluctuationSoul(soulUsed);

			Assert.Equal(lifeUp != 0, PassiveSkillManager.FindPartySkill(PassiveSkillManager.PassiveSkillType.LIFE_UP));
			Assert.Equal(lifeUp, PassiveSkillManager.GetNonOverRapPartySkill(PassiveSkillManager.PassiveSkillType.LIFE_UP, PassiveSkillManager.PassiveSkillParam.PS_Param_num));
			Assert.Equal(attackUp, PassiveSkillManager.GetNonOverRapPartySkill(PassiveSkillManager.PassiveSkillType.ASSAULT_SUPPORT, PassiveSkillManager.PassiveSkillParam.PS_Param_num));
			ActiveSkillMaster skill = Party.PartyUnit[0].CharaData.m_AsMaster;
			Assert.Equal(leaderSkill, skill.id);
			Assert.Equal(soulCost, ActiveSkillManager.GetCorrectedSkillSoul(skill));
			Assert.Equal(enoughSoul, ActiveSkillManager.IsEnoughSoul(skill));
			// A skill heals from the party's full life.
			Assert.Equal(Party.MaxLife, ActiveSkillManager.HealLifeCalc());
		}

		// A chain sent from the panel board: one soul for each change of class, per class the panels and its longest run
		// in links. S sword, L lance, A archer, M magic, H heart.
		[Theory]
		[InlineData("SSS", 0, "S3/2")]
		[InlineData("SLS", 2, "S2/0 L1/0")]
		[InlineData("SSLLL", 1, "S2/1 L3/2")]
		[InlineData("HSHHAA", 3, "S1/0 A2/1 H3/1")]
		public void AChainPaysASoulForEachChangeOfClassAndCountsPanelsAndLinksPerClass(string chain, int soul, string counts)
		{
			StartParty("17264:1,17270:1");
			Dictionary<char, GlobalDefines.PANEL_ACTION_CLASS> classes = new Dictionary<char, GlobalDefines.PANEL_ACTION_CLASS>
			{
				{ 'S', GlobalDefines.PANEL_ACTION_CLASS.Sword }, { 'L', GlobalDefines.PANEL_ACTION_CLASS.Lance },
				{ 'A', GlobalDefines.PANEL_ACTION_CLASS.Archer }, { 'M', GlobalDefines.PANEL_ACTION_CLASS.Magic },
				{ 'H', GlobalDefines.PANEL_ACTION_CLASS.Heal },
			};
			GlobalDefines.PANEL_ACTION_CLASS[] panels = Array.ConvertAll(chain.ToCharArray(), c => classes[c]);
			BattlePanelManager board = SelectPanelManager.Instance.GetComponentInChildren<BattlePanelManager>();
			BattleManager battle = BattleManager.Instance;

			// The chain display while it is drawn: a link per panel after the first; a step back takes one off.
			Chain display = battle.m_Chain;
			for (int i = 1; i < panels.Length; i++) display.CountUp();
			display.CountDown();
			display.CountUp();
			Assert.Equal(panels.Length - 1, display.m_CurrentChain);

			Assert.Equal(soul, board.GetSoulCount(panels, panels.Length));
			board.SendClassPanels(panels, panels.Length);
			display.FadeOut(true);

			Assert.Equal(20 - soul, Party.Soul);
			Assert.True(battle.ActionFlg);
			Assert.Equal(panels.Length, battle.SelectBattlePanelLength);
			Assert.Equal(0, display.m_CurrentChain);
			List<string> sent = new List<string>();
			foreach (KeyValuePair<char, GlobalDefines.PANEL_ACTION_CLASS> c in classes)
			{
				BattleManager.ClassParam param = battle.classParam[(int)c.Value];
				if (param.AttackCnt > 0) sent.Add(c.Key + "" + param.AttackCnt + "/" + param.AttackLinkCnt);
			}
			Assert.Equal(counts, string.Join(" ", sent));
		}

		// The Goblin Chief (600 life, 60 attack) with one attack logic, against the Knight alone (330 life). POWUP_BY_LIFE (4):
		// param0 the attack added at no life left in percent of its attack (0 means 100), growing with the life lost,
		// from param1 percent of life down; FIRST_DEADLY (5): the first attack leaves param0 percent of the party's life
		// (0 means 5, rounded up), later ones are plain.
		[Theory]
		[InlineData(4, 100, 0, 50, -1, -1, 30)]
		[InlineData(4, 50, 0, 50, -1, -1, 15)]
		[InlineData(4, 100, 30, 50, -1, -1, 0)]
		[InlineData(4, 100, 30, 25, -1, -1, 45)]
		[InlineData(5, 0, 0, 100, 313, -1, 0)]
		[InlineData(5, 10, 0, 100, 297, -1, 0)]
		public void AnEnemysAttackLogicSetsItsPowerAndItsFirstBlow(int pattern, int param0, int param1, int lifePercent,
			int firstDamage, int secondDamage, int attackEnhance)
		{
			StartParty("17264:1");
			MasterDataRTD.EnemyArrange chief = ClientData.m_EnemyArrange.bossList[0];
			Enemy enemy = new UnityEngine.GameObject("Goblin Chief").AddComponent<Enemy>();
			enemy.Init(chief.enemy_id, true, chief);
			enemy.attackLogicManager.ClearAtkLogics();
			enemy.attackLogicManager.AddAtkLogic(enemy, pattern, param0, param1);
			enemy.Life = enemy.MaxLife * lifePercent / 100;
			enemy.attackLogicManager.ExecOnBattleStart(false);

			Assert.Equal(attackEnhance, enemy.attackLogicManager.GetAttackEnhances());
			foreach (int expected in new[] { firstDamage, secondDamage })
			{
				float damage = -1f;
				bool special = enemy.attackLogicManager.ExecCalcSpecialAttackDamage(ref damage);
				Assert.Equal(expected >= 0, special);
				Assert.Equal(expected, (int)damage);
			}
			UnityEngine.Object.Destroy(enemy.gameObject);
		}
	}
}
