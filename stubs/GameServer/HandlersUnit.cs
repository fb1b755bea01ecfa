// Stand-in for the game's server (not rebuilt): units and accessories — get_units, form_units, compose_unit (exp from
// the materials), evolve_unit / ultimate_evolve (the next form, evolution points and money), sp_compose_unit (bonus
// points from a crystal), sale_unit (money and action points back), get_tutorial_unit, accessory conversion and
// equipping. The rules are the client's own (MasterDataRTD.UnitData, MMUnitEvo, MMUnitSpComp, MMUnitAccessoryView).
using System;
using System.Collections.Generic;
using System.Text.Json.Nodes;

namespace GameServer
{
	sealed partial class Game
	{
		const int ACCESSORY_SLOTS = 6;

		void RegisterUnit()
		{
			On("get_units", GetUnits);
			On("form_units", FormUnits);
			On("compose_unit", ComposeUnit);
			On("evolve_unit", c => EvolveUnit(c, false));
			On("ultimate_evolve", c => EvolveUnit(c, true));
			On("sp_compose_unit", SpComposeUnit);
			On("sale_unit", SaleUnit);
			On("get_tutorial_unit", GetTutorialUnit);
			On("convert_unit_to_accessory", ConvertUnitToAccessory);
			On("convert_accessory_to_unit", ConvertAccessoryToUnit);
			On("equip_accessory", c => EquipAccessory(c, true));
			On("unequip_accessory", c => EquipAccessory(c, false));
		}

		JsonNode GetUnits(Call c)
		{
			User u = c.User;
			return new JsonObject
			{
				["units"] = J.Array(u.Units, unit => UnitDataJson(u, unit)),
				["accessories"] = J.Array(u.Accessories, AccessoryJson),
				["party"] = PartyJson(u),
			};
		}

		JsonNode FormUnits(Call c)
		{
			User u = c.User;
			JsonObject party = J.Obj(c.Req, "party");
			JsonObject members = J.Obj(c.Req, "members");
			if (party != null)
			{
				JsonArray parties = J.Arr(party, "party");
				int active = J.Int(party, "active");
				Check(active >= 0 && active < u.Parties.Length && parties.Count <= u.Parties.Length, BAD_REQUEST);
				ulong[][] next = new ulong[u.Parties.Length][];
				for (int i = 0; i < next.Length; i++)
				{
					next[i] = new ulong[u.Parties[i].Length];
					List<long> ids = i < parties.Count ? J.Longs(parties[i] as JsonObject, "instanceIds") : new List<long>();
					Check(ids.Count <= next[i].Length, BAD_REQUEST);
					for (int j = 0; j < ids.Count; j++) next[i][j] = CheckMember(u, next[i], (ulong)ids[j]);
				}
				u.Parties = next;
				u.ActiveParty = active;
			}
			else if (members != null)
			{
				ulong[] slots = (ulong[])u.Parties[u.ActiveParty].Clone();
				for (int j = 0; j < 3 && j < slots.Length; j++) slots[j] = 0;
				for (int j = 0; j < 3 && j < slots.Length; j++) slots[j] = CheckMember(u, slots, J.ULong(members, "unit_instance_id_" + (j + 1)));
				u.Parties[u.ActiveParty] = slots;
			}
			else
			{
				throw new Refuse(BAD_REQUEST);
			}
			return new JsonObject { ["party"] = PartyJson(u) };
		}

		static ulong CheckMember(User u, ulong[] party, ulong id)
		{
			if (id == 0) return 0;
			Check(u.FindUnit(id) != null && Array.IndexOf(party, id) < 0, LOGIC_ERROR);
			return id;
		}

		/// <summary>Materials: owned, not the base, not in a party, each once.</summary>
		List<Unit> Materials(User u, Unit baseUnit, List<long> ids)
		{
			List<Unit> list = new List<Unit>();
			foreach (long id in ids)
			{
				Unit m = u.FindUnit((ulong)id);
				Check(m != null && m != baseUnit && !list.Contains(m) && !u.InParty(m.Id), LOGIC_ERROR);
				list.Add(m);
			}
			return list;
		}

		/// <summary>
		/// The base gets the union points of the materials (union_pt per level); half again when a material shares the
		/// base's attribute (result type 2, else 1). The fusion costs the base's level times its cost per material
		/// (UnitSelector.GetUnitUnionPrice).
		/// </summary>
		JsonNode ComposeUnit(Call c)
		{
			User u = c.User;
			Unit baseUnit = u.FindUnit(J.ULong(c.Req, "dst_unit_instance_id"));
			Check(baseUnit != null, LOGIC_ERROR);
			List<Unit> mats = Materials(u, baseUnit, J.Longs(c.Req, "src_unit_instance_id"));
			Check(mats.Count > 0, BAD_REQUEST);
			JsonObject bm = Data.Unit(baseUnit.UnitId);
			int attr = J.Int(bm, "attribute");
			long exp = 0;
			long cost = (long)baseUnit.Level * J.Int(bm, "cost") * mats.Count;
			int type = 1;
			foreach (Unit m in mats)
			{
				JsonObject mm = Data.Unit(m.UnitId);
				long pt = (long)J.Int(mm, "union_pt") * m.Level;
				if (attr != 0 && J.Int(mm, "attribute") == attr)
				{
					pt = pt * 3 / 2;
					type = 2;
				}
				exp += pt;
			}
			Check(u.GameMoney >= cost, LOGIC_ERROR);
			AddMoney(u, -cost);
			foreach (Unit m in mats) RemoveUnit(u, m);
			int add = (int)Math.Min(exp, int.MaxValue);
			AddUnitExp(baseUnit, add);
			Collect(u, baseUnit);
			return new JsonObject { ["add_exp"] = add, ["type"] = type };
		}

		/// <summary>
		/// The base becomes its next form (rev_unit_id, or for ultimate_evolve the form of the chosen attribute: 2 fire,
		/// 3 water, 4 light, 5 dark) at level 1 with its bonuses, keeping its instance id. The base must be at its last
		/// level, and for ultimate_evolve have its max_attribute_exp; the materials' evo_pt must reach the base's need_pt
		/// (not in the tutorial); it costs need_pt x 100 gold (MMUnitEvo's checks).
		/// </summary>
		JsonNode EvolveUnit(Call c, bool ultimate)
		{
			User u = c.User;
			Unit baseUnit = u.FindUnit(J.ULong(c.Req, "dst_unit_instance_id"));
			Check(baseUnit != null, LOGIC_ERROR);
			JsonObject bm = Data.Unit(baseUnit.UnitId);
			string key = "rev_unit_id";
			if (ultimate)
			{
				switch (J.Int(c.Req, "ultimate_evolve_attribute"))
				{
				case 2: key = "ultimate_rev_unit_id_fire"; break;
				case 3: key = "ultimate_rev_unit_id_water"; break;
				case 4: key = "ultimate_rev_unit_id_shine"; break;
				case 5: key = "ultimate_rev_unit_id_dark"; break;
				}
			}
			int next = J.Int(bm, key);
			Check(next != 0 && Data.Unit(next) != null, LOGIC_ERROR);
			Check(baseUnit.Level >= J.Int(bm, "lv_max"), LOGIC_ERROR);
			Check(!ultimate || baseUnit.AttributeExp >= J.Int(bm, "max_attribute_exp"), LOGIC_ERROR);
			List<Unit> mats = Materials(u, baseUnit, J.Longs(c.Req, "src_unit_instance_id"));
			int need = J.Int(bm, "need_pt");
			int points = 0;
			foreach (Unit m in mats) points += J.Int(Data.Unit(m.UnitId), "evo_pt");
			Check(points >= need || (!ultimate && J.Bool(c.Req, "tutorial_flag")), LOGIC_ERROR);
			Check(u.GameMoney >= need * 100, LOGIC_ERROR);
			AddMoney(u, -need * 100);
			foreach (Unit m in mats) RemoveUnit(u, m);
			baseUnit.UnitId = next;
			baseUnit.Level = 1;
			baseUnit.Exp = 0;
			Collect(u, baseUnit);
			return UnitDataJson(u, baseUnit);
		}

		/// <summary>
		/// A crystal (material_type 20 life, 30 attack, 40 heal, 50 limit, 60 reset) gives the base one bonus point; the
		/// cost is (bonus points + 1) x 1000 gold, or 1000 for a reset.
		/// </summary>
		JsonNode SpComposeUnit(Call c)
		{
			User u = c.User;
			Unit baseUnit = u.FindUnit(J.ULong(c.Req, "dst_unit_instance_id"));
			Check(baseUnit != null, LOGIC_ERROR);
			List<Unit> mats = Materials(u, baseUnit, J.Longs(c.Req, "src_unit_instance_id"));
			Check(mats.Count == 1, BAD_REQUEST);
			int type = J.Int(Data.Unit(mats[0].UnitId), "material_type");
			int total = baseUnit.BonusLife + baseUnit.BonusAttack + baseUnit.BonusHeal;
			int max = J.Int(Data.Unit(baseUnit.UnitId), "bonus_limit_base") + baseUnit.BonusLimit;
			int cost = type == 60 ? 1000 : (total + 1) * 1000;
			Check(type == 20 || type == 30 || type == 40 || type == 50 || type == 60, LOGIC_ERROR);
			Check(type == 50 || type == 60 || total < max, LOGIC_ERROR);
			Check(u.GameMoney >= cost, LOGIC_ERROR);
			AddMoney(u, -cost);
			RemoveUnit(u, mats[0]);
			switch (type)
			{
			case 20: baseUnit.BonusLife++; break;
			case 30: baseUnit.BonusAttack++; break;
			case 40: baseUnit.BonusHeal++; break;
			case 50: baseUnit.BonusLimit++; break;
			case 60: baseUnit.BonusLife = baseUnit.BonusAttack = baseUnit.BonusHeal = 0; break;
			}
			return UnitDataJson(u, baseUnit);
		}

		/// <summary>
		/// Sells units or accessories (the ids may name either): each pays its unit's sale price times its level
		/// (UnitSelector.GetUnitSellPrice; an accessory counts as level 1) and gives back its ap_rec_val action points
		/// (up to the maximum). A favourite or a unit in a party cannot be sold.
		/// </summary>
		JsonNode SaleUnit(Call c)
		{
			User u = c.User;
			List<long> ids = J.Longs(c.Req, "unit_instance_id");
			Check(ids.Count > 0, BAD_REQUEST);
			long money = 0, ap = 0;
			List<Unit> units = new List<Unit>();
			List<Accessory> accs = new List<Accessory>();
			foreach (long id in ids)
			{
				Unit unit = u.FindUnit((ulong)id);
				Accessory acc = unit == null ? u.FindAccessory((ulong)id) : null;
				Check((unit != null && unit.Favorite == 0 && !u.InParty(unit.Id) && !units.Contains(unit)) || (acc != null && !accs.Contains(acc)), LOGIC_ERROR);
				JsonObject m = Data.Unit(unit != null ? unit.UnitId : acc.UnitId);
				money += (long)J.Int(m, "sale") * (unit != null ? unit.Level : 1);
				ap += J.Int(m, "ap_rec_val");
				if (unit != null) units.Add(unit); else accs.Add(acc);
			}
			foreach (Unit unit in units) RemoveUnit(u, unit);
			foreach (Accessory acc in accs) u.Accessories.Remove(acc);
			AddMoney(u, money);
			int before = u.ActionPoint;
			if (u.ActionPoint < u.MaxActionPoint) u.ActionPoint = (int)Math.Min(u.MaxActionPoint, u.ActionPoint + ap);
			return new JsonObject
			{
				["action_point"] = u.ActionPoint,
				["action_point_recover"] = u.ApBase,
				["recover_point"] = u.ActionPoint - before,
			};
		}

		/// <summary>The starter unit for an existing user who has none yet (the tutorial for old users); once.</summary>
		JsonNode GetTutorialUnit(Call c)
		{
			User u = c.User;
			int unitNo = J.Int(c.Req, "unit_no");
			Check(InRule("starter_units", unitNo) && Data.Unit(unitNo) != null, BAD_REQUEST);
			JsonArray got = new JsonArray();
			if (!User.GetBit(u.TutorialExi, 0) && !User.GetBit(u.TutorialNew, 0))
			{
				Unit unit = AddUnit(u, unitNo, 1, c.Now);
				ulong[] party = u.Parties[u.ActiveParty];
				int free = Array.IndexOf(party, 0UL);
				if (party[0] == 0) party[0] = unit.Id;
				else if (free >= 0) party[free] = unit.Id;
				User.SetBit(u.TutorialExi, 0, true);
				got.Add(UnitInfoJson(u, unit));
			}
			return new JsonObject { ["get_units"] = got, ["party"] = PartyJson(u) };
		}

		/// <summary>A unit whose id has an accessory master row becomes that accessory, for the row's conv_money.</summary>
		JsonNode ConvertUnitToAccessory(Call c)
		{
			User u = c.User;
			Unit unit = u.FindUnit(J.ULong(c.Req, "instance_id"));
			Check(unit != null && !u.InParty(unit.Id), LOGIC_ERROR);
			JsonObject am = Data.Row(GameData.ACCESSORY, "id", unit.UnitId);
			Check(am != null && u.Accessories.Count < u.MaxAccessory, LOGIC_ERROR);
			int cost = J.Int(am, "conv_money");
			Check(u.GameMoney >= cost, LOGIC_ERROR);
			AddMoney(u, -cost);
			RemoveUnit(u, unit);
			Accessory acc = new Accessory { Id = m_NextInstance++, UnitId = unit.UnitId };
			u.Accessories.Add(acc);
			return new JsonObject { ["conv_acce"] = AccessoryJson(acc) };
		}

		JsonNode ConvertAccessoryToUnit(Call c)
		{
			User u = c.User;
			Accessory acc = u.FindAccessory(J.ULong(c.Req, "instance_id"));
			Check(acc != null && Data.Unit(acc.UnitId) != null && u.Units.Count < u.MaxUnit, LOGIC_ERROR);
			u.Accessories.Remove(acc);
			Unit unit = AddUnit(u, acc.UnitId, 1, c.Now);
			return new JsonObject { ["conv_unit"] = UnitDataJson(u, unit) };
		}

		JsonNode EquipAccessory(Call c, bool equip)
		{
			User u = c.User;
			Unit unit = u.FindUnit(J.ULong(c.Req, "unit_instance_id"));
			Accessory acc = u.FindAccessory(J.ULong(c.Req, "acce_instance_id"));
			Check(unit != null && acc != null, LOGIC_ERROR);
			if (equip)
			{
				int worn = 0;
				foreach (Accessory a in u.Accessories) if (a.EquipUnit == unit.Id && a != acc) worn++;
				Check(worn < ACCESSORY_SLOTS, LOGIC_ERROR);
				acc.EquipUnit = unit.Id;
			}
			else
			{
				Check(acc.EquipUnit == unit.Id, LOGIC_ERROR);
				acc.EquipUnit = 0;
			}
			return AccessoryJson(acc);
		}
	}
}
