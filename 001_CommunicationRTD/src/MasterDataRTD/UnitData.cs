namespace MasterDataRTD
{
	/// <summary>
	/// A unit the player (or a friend or helper) has. The server gives its instance, unit id,
	/// level, total experience, bonuses and party membership; SetMasterRecord and SetLevelData
	/// fill in the rest from the master tables: the unit master, the skills of its level, the
	/// experience inside its level, the worn accessories and the resulting status.
	/// Status: the level value runs straight from the master's level 1 value to its lv_max
	/// value; each bonus point adds the step of global parameter 1000 (life), 1001 (attack) or
	/// 1002 (heal) and gives baseHP, baseAttack and baseHeal; the accessories then add their
	/// percent (Mag), their fixed amount (Enhance) and their scale (EnhanceScale, percent) to
	/// give hp, attack and heal.
	/// </summary>
	[System.Serializable]
	public class UnitData
	{
		/// <summary>Global parameter ids of the status step one bonus point adds.</summary>
		private const int GLOBAL_PARAM_BONUS_LIFE = 1000;
		private const int GLOBAL_PARAM_BONUS_ATTACK = 1001;
		private const int GLOBAL_PARAM_BONUS_HEAL = 1002;

		public ulong instance_id;
		public uint user_id;
		public int unit_id;
		public int member_id;
		public int level;
		public int total_exp;
		public int cur_exp;
		public int favorite;
		public int bonus_limit;
		public int bonus_life;
		public int bonus_attack;
		public int bonus_heal;
		public int attribute_exp;
		public int attackTurnCount;
		public bool isHelper;

		public UnitMaster master;
		public ActiveSkillMaster activeSkill;
		public PartySkillMaster partySkill;
		public PanelSkillMaster panelSkill;
		public LimitSkillMaster limitSkill;

		public int baseHP;
		public int baseAttack;
		public int baseHeal;
		public int hp;
		public int attack;
		public int heal;

		/// <summary>Worn accessories by slot (null for an empty slot).</summary>
		public AccessoryData[] accessories;

		/// <summary>The effects of the worn accessories, rebuilt with the status.</summary>
		[System.NonSerialized]
		public AccessoryEquipment acceEquip;

		/// <summary>
		/// Looks up the unit master of unit_id and fills in everything that follows from it and
		/// from the level: skills, experience inside the level, the accessories an own unit wears
		/// (a friend's stay as SetFriendEquipAcceData set them) and the status. master stays null
		/// when the unit table has no such id.
		/// </summary>
		public void SetMasterRecord()
		{
			master = FindUnitMaster(unit_id);
			if (master == null)
			{
				activeSkill = null;
				partySkill = null;
				panelSkill = null;
				limitSkill = null;
				return;
			}

			UpdateSkills();
			UpdateCurExp();
			if (instance_id != 0)
			{
				accessories = ClientData.GetEquipAccessories(instance_id);
			}
			UpdateStatus();
		}

		/// <summary>
		/// Makes this the unit unit_id at level lv with the experience at the start of that level,
		/// as shown for units the player does not hold (library, friends, helpers). Bonuses and
		/// accessories already set are kept; master stays null for an id the unit table lacks
		/// (0 for a locked library entry).
		/// </summary>
		public void SetLevelData(int unit_id, int lv)
		{
			this.unit_id = unit_id;
			level = lv;
			master = FindUnitMaster(unit_id);
			total_exp = GetLevelExp(level - 1);
			cur_exp = 0;
			UpdateSkills();
			UpdateStatus();
		}

		/// <summary>
		/// Sets the accessories of a friend's or helper's unit from the ids the server sends
		/// (up to six; unknown ones are left out).
		/// </summary>
		public void SetFriendEquipAcceData(CommunicationRTD.FriendEquipAccessory[] equip_acce)
		{
			accessories = ClientData.GetFriendEquipAccessories(equip_acce);
			UpdateStatus();
		}

		/// <summary>
		/// Re-reads which of the player's accessories this unit wears (for an own unit) and
		/// recomputes the status with them.
		/// </summary>
		public void UpdateAccessoryMaster()
		{
			if (instance_id != 0)
			{
				accessories = ClientData.GetEquipAccessories(instance_id);
			}
			UpdateStatus();
		}

		/// <summary>Number of accessories the unit wears.</summary>
		public int GetEquipAcceNum()
		{
			int num = 0;
			if (accessories != null)
			{
				for (int i = 0; i < accessories.Length; i++)
				{
					if (accessories[i] != null)
					{
						num++;
					}
				}
			}
			return num;
		}

		/// <summary>True when the unit leads the party in use.</summary>
		public bool IsLeader()
		{
			if (instance_id == 0 || ClientData.m_PartyInfo == null)
			{
				return false;
			}
			return instance_id == ClientData.m_PartyInfo.GetLeaderInstanceID();
		}

		/// <summary>Bonus points the unit has, life, attack and heal together.</summary>
		public int GetTotalBonus()
		{
			return bonus_life + bonus_attack + bonus_heal;
		}

		/// <summary>Bonus points the unit can have: the master's limit plus the raised limit.</summary>
		public int GetMaxBonus()
		{
			int limit_base = (master != null) ? master.bonus_limit_base : 0;
			return limit_base + bonus_limit;
		}

		/// <summary>
		/// Total experience needed to finish level lv (to reach lv + 1): the master's exp_base
		/// times 1 + 2 + ... + lv. 0 for lv 0 or less; past the last level it stays at the total
		/// of level lv_max - 1.
		/// </summary>
		public int GetLevelExp(int lv)
		{
			if (master == null || lv <= 0)
			{
				return 0;
			}
			if (master.lv_max > 0 && lv >= master.lv_max)
			{
				lv = master.lv_max - 1;
			}
			long exp = (long)master.exp_base * lv * (lv + 1) / 2;
			return (exp > int.MaxValue) ? int.MaxValue : (int)exp;
		}

		/// <summary>Experience the current level spans.</summary>
		public int GetNextLevelExp()
		{
			return GetLevelExp(level) - GetLevelExp(level - 1);
		}

		/// <summary>
		/// Adds up to exp experience. Levels go up while the experience reaches the next level,
		/// up to lv_max; exp is left holding what could not be used (at lv_max). lvUP is set when
		/// the level rose and skillUP when a skill changed with it.
		/// </summary>
		public void AddUnitExp(ref int exp, ref bool lvUP, ref bool skillUP)
		{
			if (master == null || exp <= 0)
			{
				return;
			}

			int startLevel = level;
			while (exp > 0 && level < master.lv_max)
			{
				int need = GetLevelExp(level) - total_exp;
				if (need <= 0)
				{
					level++;
					continue;
				}
				if (exp >= need)
				{
					total_exp += need;
					exp -= need;
					level++;
				}
				else
				{
					total_exp += exp;
					exp = 0;
				}
			}
			UpdateCurExp();

			if (level != startLevel)
			{
				lvUP = true;
				int activeId = SkillId(activeSkill);
				int partyId = (partySkill != null) ? partySkill.id : 0;
				int panelId = (panelSkill != null) ? panelSkill.id : 0;
				int limitId = (limitSkill != null) ? limitSkill.id : 0;
				UpdateSkills();
				UpdateStatus();
				if (activeId != SkillId(activeSkill)
					|| partyId != ((partySkill != null) ? partySkill.id : 0)
					|| panelId != ((panelSkill != null) ? panelSkill.id : 0)
					|| limitId != ((limitSkill != null) ? limitSkill.id : 0))
				{
					skillUP = true;
				}
			}
		}

		/// <summary>Fusion experience the unit gives as material: the master's union_pt per level.</summary>
		public int UnionPoint()
		{
			return (master != null) ? master.union_pt * level : 0;
		}

		/// <summary>Evolution points the unit gives as material.</summary>
		public int UnitEvoPoint()
		{
			return (master != null) ? master.evo_pt : 0;
		}

		/// <summary>Evolution points the unit needs to evolve.</summary>
		public int NextEvoPoint()
		{
			return (master != null) ? master.need_pt : 0;
		}

		/// <summary>Soul the active skill costs, 0 without one.</summary>
		public int GetActiveSkillSoul()
		{
			return (activeSkill != null) ? activeSkill.soul : 0;
		}

		public void GetActiveSkillNameDesc(ref string name, ref string desc)
		{
			if (activeSkill != null)
			{
				SetNameDesc(activeSkill.name, activeSkill.text, ref name, ref desc);
			}
			else
			{
				SetNameDesc(null, null, ref name, ref desc);
			}
		}

		public void GetPartySkillNameDesc(ref string name, ref string desc)
		{
			if (partySkill != null)
			{
				SetNameDesc(partySkill.name, partySkill.text, ref name, ref desc);
			}
			else
			{
				SetNameDesc(null, null, ref name, ref desc);
			}
		}

		public void GetPanelSkillNameDesc(ref string name, ref string desc)
		{
			if (panelSkill != null)
			{
				SetNameDesc(panelSkill.name, panelSkill.text, ref name, ref desc);
			}
			else
			{
				SetNameDesc(null, null, ref name, ref desc);
			}
		}

		public void GetLimitSkillNameDesc(ref string name, ref string desc)
		{
			if (limitSkill != null)
			{
				SetNameDesc(limitSkill.name, limitSkill.text, ref name, ref desc);
			}
			else
			{
				SetNameDesc(null, null, ref name, ref desc);
			}
		}

		/// <summary>
		/// A missing name or text is given as a single space, as the screens show an empty skill.
		/// </summary>
		static void SetNameDesc(string srcName, string srcDesc, ref string name, ref string desc)
		{
			name = string.IsNullOrEmpty(srcName) ? " " : srcName;
			desc = string.IsNullOrEmpty(srcDesc) ? " " : srcDesc;
		}

		static int SkillId(ActiveSkillMaster skill)
		{
			return (skill != null) ? skill.id : 0;
		}

		/// <summary>
		/// The unit master row of id, or null when the unit table is not loaded or has no such id.
		/// </summary>
		public static UnitMaster FindUnitMaster(int id)
		{
			UnitMaster[] table = ClientData.m_UnitMaster;
			if (table == null)
			{
				return null;
			}
			for (int i = 0; i < table.Length; i++)
			{
				if (table[i] != null && table[i].id == id)
				{
					return table[i];
				}
			}
			return null;
		}

		void UpdateCurExp()
		{
			cur_exp = total_exp - GetLevelExp(level - 1);
			if (cur_exp < 0)
			{
				cur_exp = 0;
			}
		}

		/// <summary>
		/// The skills of the unit at its level, through the rank tables; a skill whose tables are
		/// not loaded is null.
		/// </summary>
		void UpdateSkills()
		{
			activeSkill = null;
			partySkill = null;
			panelSkill = null;
			limitSkill = null;
			if (master == null)
			{
				return;
			}
			if (ClientData.IsLoadedMasterDB(MASTERDB.ACTIVE_SKILL_MASTER) && ClientData.IsLoadedMasterDB(MASTERDB.ACTIVE_SKILL_RANK_MASTER))
			{
				activeSkill = ClientData.GetActiveSkillMaster(master, level);
			}
			if (ClientData.IsLoadedMasterDB(MASTERDB.PARTY_SKILL_MASTER) && ClientData.IsLoadedMasterDB(MASTERDB.PARTY_SKILL_RANK_MASTER))
			{
				partySkill = ClientData.GetPartySkillMaster(master, level);
			}
			if (ClientData.IsLoadedMasterDB(MASTERDB.PANEL_SKILL_MASTER) && ClientData.IsLoadedMasterDB(MASTERDB.PANEL_SKILL_RANK_MASTER))
			{
				panelSkill = ClientData.GetPanelSkillMaster(master, level);
			}
			if (ClientData.IsLoadedMasterDB(MASTERDB.LIMIT_SKILL_MASTER) && ClientData.IsLoadedMasterDB(MASTERDB.LIMIT_SKILL_RANK_MASTER))
			{
				limitSkill = ClientData.GetLimitSkillMaster(master, level);
			}
		}

		/// <summary>
		/// Recomputes baseHP/baseAttack/baseHeal and hp/attack/heal (see the class summary) and
		/// rebuilds acceEquip from the accessories.
		/// </summary>
		void UpdateStatus()
		{
			if (acceEquip == null)
			{
				acceEquip = new AccessoryEquipment();
			}
			acceEquip.Init(accessories);

			if (master == null)
			{
				baseHP = baseAttack = baseHeal = 0;
				hp = attack = heal = 0;
				return;
			}

			baseHP = LevelValue(master.life, master.life_max) + bonus_life * BonusStep(GLOBAL_PARAM_BONUS_LIFE);
			baseAttack = LevelValue(master.attack, master.attack_max) + bonus_attack * BonusStep(GLOBAL_PARAM_BONUS_ATTACK);
			baseHeal = LevelValue(master.heal, master.heal_max) + bonus_heal * BonusStep(GLOBAL_PARAM_BONUS_HEAL);

			hp = WithAccessories(baseHP, acceEquip.lifeMag, acceEquip.lifeEnhance, acceEquip.lifeEnhanceScale);
			attack = WithAccessories(baseAttack, acceEquip.atkMag, acceEquip.atkEnhance, acceEquip.atkEnhanceScale);
			heal = WithAccessories(baseHeal, acceEquip.healMag, acceEquip.healEnhance, acceEquip.healEnhanceScale);
		}

		int LevelValue(int valueLv1, int valueMax)
		{
			if (master.lv_max <= 1 || level <= 1)
			{
				return valueLv1;
			}
			int lv = (level > master.lv_max) ? master.lv_max : level;
			return valueLv1 + (int)((long)(valueMax - valueLv1) * (lv - 1) / (master.lv_max - 1));
		}

		static int BonusStep(int globalParamId)
		{
			if (ClientData.m_GlobalParamsMaster == null)
			{
				return 0;
			}
			GlobalParamsMaster param = ClientData.GetGlobalParamsMasterRecord(globalParamId);
			return (param != null) ? param.val : 0;
		}

		static int WithAccessories(int baseValue, int mag, int enhance, int scale)
		{
			long value = (long)baseValue * (100 + mag) / 100 + enhance;
			value = value * scale / 100;
			return (int)value;
		}
	}
}
