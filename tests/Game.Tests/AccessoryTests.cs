using System.Collections.Generic;
using System.Text.Json.Nodes;
using CommunicationRTD;
using Xunit;

namespace Game.Tests
{
	// Accessories: a unit made an accessory on MMUnitAccessoryConvert, worn and taken off on MMUnitAccessoryEquip (chosen
	// through the wearer's Dialog_AccessoryEquip), made a unit again from MMUnitAccessoryView's detail dialog.
	public class AccessoryTests
	{
		[Fact]
		public void AUnitIsMadeAnAccessoryWornTakenOffAndMadeAUnitAgain()
		{
			using (GameHarness h = new GameHarness())
			{
				// The tutorial's rare gacha gives a unit that becomes an accessory (Fire Drake, Water Sprite or Light Golem).
				h.NewPlayer();
				MasterDataRTD.UnitData unit = ClientData.m_PlayerUnits.Find(u => u.unit_id > 20000 && u.unit_id <= 20003);
				MasterDataRTD.UnitData leader = ClientData.GetUnitData(ClientData.m_PartyInfo.GetLeaderInstanceID());
				int money = ClientData.m_ComPlayerData.game_money;
				UnitKit.UnitMenu(h);
				UnitKit.Open<MMUnitAccessoryConvert>(h, "click:Button_05,click:Button_convert");
				h.TakeServerLog();

				h.Play("click:" + UnitKit.Row(unit) + ",click:m_ConvButton,click:m_ConvDialog/ButtonOK,click:DialogButton1/ButtonOK");
				Assert.Equal(new List<string> { "convert_unit_to_accessory 1000" }, UnitKit.Served(h, "convert_unit_to_accessory"));
				h.RunUntil(() => ClientData.GetUnitData(unit.instance_id) == null, "the unit gone from the list");
				MasterDataRTD.AccessoryData scale = Assert.Single(ClientData.m_PlayerAccessories);
				Assert.Equal(unit.unit_id, scale.unit_id);
				Assert.Equal(money - 1000, ClientData.m_ComPlayerData.game_money);

				// The leader's accessories (an empty slot's icon leads to the list), then the scale worn and taken off.
				UnitKit.UnitMenu(h);
				UnitKit.Open<MMUnitAccessoryEquipBase>(h, "click:Button_05,click:Button_equip");
				UnitKit.Open<MMUnitAccessoryEquip>(h, "click:" + UnitKit.Row(leader) + ",click:000/m_IconRootObject");
				h.Play("click:m_AccessoryList/m_Default/000,click:m_ConvButton");
				Assert.Equal(new List<string> { "equip_accessory 1000" }, UnitKit.Served(h, "equip_accessory"));
				h.RunUntil(() => scale.equip_instance_id != 0, "the accessory worn");
				Assert.Equal(leader.instance_id, scale.equip_instance_id);
				Assert.Equal(1, leader.GetEquipAcceNum());
				h.Play("click:m_ConvButton");
				Assert.Equal(new List<string> { "unequip_accessory 1000" }, UnitKit.Served(h, "unequip_accessory"));
				h.RunUntil(() => scale.equip_instance_id == 0, "the accessory taken off");
				Assert.Equal(0, leader.GetEquipAcceNum());

				UnitKit.UnitMenu(h);
				UnitKit.Open<MMUnitAccessoryView>(h, "click:Button_05,click:Button_view");
				List<ulong> had = ClientData.m_PlayerUnits.ConvertAll(u => u.instance_id);
				h.Play("click:m_AccessoryList/m_Default/000,click:Button_select,click:m_DetailDialog/ButtonConvUnit,click:m_ConvDialog/ButtonOK");
				Assert.Equal(new List<string> { "convert_accessory_to_unit 1000" }, UnitKit.Served(h, "convert_accessory_to_unit"));
				h.Play("click:DialogButton1/ButtonOK");
				h.RunUntil(() => ClientData.m_PlayerAccessories.Count == 0, "the accessory gone");
				MasterDataRTD.UnitData back = Assert.Single(ClientData.m_PlayerUnits, u => !had.Contains(u.instance_id));
				Assert.Equal(unit.unit_id, back.unit_id);
				JsonObject player;
				JsonObject held = UnitKit.Held(h, out player);
				Assert.Empty((JsonArray)held["accessories"]);
				Assert.Equal(unit.unit_id, (int)UnitKit.HeldUnit(held, back.instance_id)["unit_id"]);
			}
		}

		/// <summary>The unit made an accessory (its row on the convert screen) and worn by the leader (its first slot).</summary>
		static MasterDataRTD.AccessoryData WornByLeader(GameHarness h, MasterDataRTD.UnitData unit, MasterDataRTD.UnitData leader)
		{
			UnitKit.UnitMenu(h);
			UnitKit.Open<MMUnitAccessoryConvert>(h, "click:Button_05,click:Button_convert");
			h.Play("click:" + UnitKit.Row(unit) + ",click:m_ConvButton,click:m_ConvDialog/ButtonOK,click:DialogButton1/ButtonOK");
			h.RunUntil(() => ClientData.GetUnitData(unit.instance_id) == null && ComManager.IsEnd(), "the unit made an accessory");
			UnitKit.UnitMenu(h);
			UnitKit.Open<MMUnitAccessoryEquipBase>(h, "click:Button_05,click:Button_equip");
			UnitKit.Open<MMUnitAccessoryEquip>(h, "click:" + UnitKit.Row(leader) + ",click:000/m_IconRootObject");
			h.Play("click:m_AccessoryList/m_Default/000,click:m_ConvButton");
			MasterDataRTD.AccessoryData worn = Assert.Single(ClientData.m_PlayerAccessories);
			h.RunUntil(() => worn.equip_instance_id == leader.instance_id && ComManager.IsEnd(), "the accessory worn");
			UnitKit.UnitMenu(h);
			UnitKit.Open<MMUnitAccessoryView>(h, "click:Button_05,click:Button_view");
			h.TakeServerLog();
			return worn;
		}

		/// <summary>
		/// From the accessory view a worn accessory is made a unit again, and another sold: each asks first whether to take it
		/// off (ResidentManager's UIRemoveDialog), then the conversion's or the sale's own question; the wearer has it no more.
		/// The tutorial's rare gacha gives a unit that becomes an accessory.
		/// </summary>
		[Fact]
		public void WornAccessoriesAreMadeAUnitAgainOrSoldFromTheViewOnceTakenOff()
		{
			using (GameHarness h = new GameHarness())
			{
				h.NewPlayer();
				MasterDataRTD.UnitData unit = ClientData.m_PlayerUnits.Find(u => u.unit_id > 20000 && u.unit_id <= 20003);
				MasterDataRTD.UnitData leader = ClientData.GetUnitData(ClientData.m_PartyInfo.GetLeaderInstanceID());

				WornByLeader(h, unit, leader);
				h.Play("click:m_AccessoryList/m_Default/000,click:Button_select,click:m_DetailDialog/ButtonConvUnit,click:m_UIRemoveDialog/ButtonOK,click:m_ConvDialog/ButtonOK");
				Assert.Equal(new List<string> { "convert_accessory_to_unit 1000" }, UnitKit.Served(h, "convert_accessory_to_unit"));
				h.Play("click:DialogButton1/ButtonOK");
				h.RunUntil(() => ClientData.m_PlayerAccessories.Count == 0, "the accessory gone");
				Assert.Equal(0, leader.GetEquipAcceNum());
				unit = ClientData.m_PlayerUnits.Find(u => u.unit_id == unit.unit_id);

				MasterDataRTD.AccessoryData worn = WornByLeader(h, unit, leader);
				int money = ClientData.m_ComPlayerData.game_money;
				h.Play("click:m_AccessoryList/m_Default/000,click:Button_select,click:m_DetailDialog/ButtonSellAcce,click:m_UIRemoveDialog/ButtonOK,click:DialogButton2/ButtonOK");
				Assert.Equal(new List<string> { "sale_unit 1000" }, UnitKit.Served(h, "sale_unit"));
				h.RunUntil(() => ClientData.m_PlayerAccessories.Count == 0, "the accessory sold");
				Assert.Equal(0, leader.GetEquipAcceNum());
				Assert.Equal(money + worn.GetSalePrice(), ClientData.m_ComPlayerData.game_money);
				JsonObject player;
				JsonObject held = UnitKit.Held(h, out player);
				Assert.Empty((JsonArray)held["accessories"]);
				Assert.Equal(ClientData.m_ComPlayerData.game_money, (int)player["game_money"]);
				Assert.Empty(UnityEngine.EngineHost.Exceptions);
			}
		}

		/// <summary>
		/// A box of no accessory slots (server.json "start"), full from the start: the tutorial's rare gacha unit, which could
		/// become an accessory, is refused with a notice and nothing is sent.
		/// </summary>
		[Fact]
		public void TheConvertScreenRefusesAUnitWhenTheAccessoryBoxIsFull()
		{
			using (GameHarness h = new GameHarness("max_accessory", 0))
			{
				h.NewPlayer();
				MasterDataRTD.UnitData unit = ClientData.m_PlayerUnits.Find(u => u.unit_id > 20000 && u.unit_id <= 20003);
				UnitKit.UnitMenu(h);
				UnitKit.Open<MMUnitAccessoryConvert>(h, "click:Button_05,click:Button_convert");
				h.TakeServerLog();

				h.Play("click:" + UnitKit.Row(unit) + ",click:m_ConvButton");
				h.RunUntil(() => GameHarness.Shown(DlgType.Button1) != null, "the full box notice");
				Assert.False(ShopSteps.Screen<MMUnitAccessoryConvert>().m_ConvDialog.gameObject.activeSelf);
				h.Play("click:DialogButton1/ButtonOK");
				Assert.Empty(h.TakeServerLog());
				Assert.NotNull(ClientData.GetUnitData(unit.instance_id));
				JsonObject player;
				Assert.Empty((JsonArray)UnitKit.Held(h, out player)["accessories"]);
			}
		}
	}
}
