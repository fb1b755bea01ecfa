using System.Collections.Generic;
using System.Text.Json.Nodes;
using CommunicationRTD;
using Xunit;

namespace Game.Tests
{
	// Accessories: units made into accessories on MMUnitAccessoryConvert and back, worn and taken off.
	public class AccessoryTests
	{
		[Fact]
		public void TheConvertScreenMakesAUnitAnAccessoryUntilTheBoxIsFull()
		{
			using (GameHarness h = new GameHarness())
			{
				h.NewUser();
				UnitKit.MainMenuWith(h, typeof(MMUnitAccessoryMenu), typeof(MMUnitAccessoryConvert));
				h.Server.SendPresent(ClientData.m_ComPlayerData.user_id, 1, 20000, 0, "gold");
				int[] drakes = new int[42];
				for (int i = 0; i < drakes.Length; i += 2) { drakes[i] = 20001; drakes[i + 1] = 1; }
				List<MasterDataRTD.UnitData> got = UnitKit.Give(h, drakes);
				// The box (20) all but full.
				for (int i = 0; i < 19; i++) Assert.Equal(PROC_CODE.OK, h.Run(ComManager.Instance.ConvertUnitToAccessory(got[i].instance_id)));
				Assert.Equal(PROC_CODE.OK, h.Run(ComManager.Instance.GetUnits()));
				Assert.Equal(19, ClientData.m_PlayerAccessories.Count);
				Assert.Equal(20, ClientData.m_ComPlayerData.max_accessory);
				int money = ClientData.m_ComPlayerData.game_money;
				h.TakeServerLog();

				MainMenu.Instance.ClickTabbar_Unit();
				MMUnitMenu menu = UnitKit.Screen<MMUnitMenu>();
				h.RunUntil(() => menu.menuActive, "the unit menu");
				UnitKit.Press(menu, "Button_05");
				MMUnitAccessoryMenu acce = UnitKit.Screen<MMUnitAccessoryMenu>();
				h.RunUntil(() => acce.menuActive, "the accessory menu");
				UnitKit.Press(acce, "Button_convert");
				MMUnitAccessoryConvert convert = UnitKit.Screen<MMUnitAccessoryConvert>();
				h.RunUntil(() => convert.menuActive, "the convert screen");

				UnitKit.Tap(convert, got[19]);
				h.RunFrames(2);
				Assert.Equal("1,000", convert.m_LabelPrice.text);
				convert.ClickConvert();
				h.RunUntil(() => convert.m_ConvDialog.gameObject.activeSelf && !convert.m_ConvDialog.animation.isPlaying, "the confirmation");
				convert.m_ConvDialog.ClickOK();
				h.RunUntil(() => GameHarness.Shown(DlgType.Button1) != null, "the dialog of the converted unit");
				h.Play("click:DialogButton1/ButtonOK");
				h.RunUntil(() => convert.menuActive && ClientData.GetUnitData(got[19].instance_id) == null, "the unit gone from the list");
				Assert.Equal(new List<string> { "convert_unit_to_accessory 1000" }, h.TakeServerLog());
				Assert.Equal(money - 1000, ClientData.m_ComPlayerData.game_money);
				Assert.Equal(20, ClientData.m_PlayerAccessories.Count);
				Assert.Equal(20001, ClientData.m_PlayerAccessories[19].unit_id);

				// The box is full: the next one is refused with a notice and nothing is sent.
				UnitKit.Tap(convert, got[20]);
				h.RunFrames(2);
				convert.ClickConvert();
				h.RunUntil(() => GameHarness.Shown(DlgType.Button1) != null, "the full box notice");
				Assert.False(convert.m_ConvDialog.gameObject.activeSelf);
				h.Play("click:DialogButton1/ButtonOK");
				Assert.Empty(h.TakeServerLog());
				Assert.NotNull(ClientData.GetUnitData(got[20].instance_id));

				JsonObject player;
				JsonObject held = UnitKit.Held(h, out player);
				Assert.Equal(20, ((JsonArray)held["accessories"]).Count);
				Assert.Null(UnitKit.HeldUnit(held, got[19].instance_id));
				Assert.NotNull(UnitKit.HeldUnit(held, got[20].instance_id));
				// The conversions of the set-up were sent without the screen, which takes the money on the client.
				Assert.Equal(money - 19 * 1000 - 1000, (int)player["game_money"]);
			}
		}

		[Fact]
		public void AnAccessoryIsWornTakenOffAndMadeAUnitAgain()
		{
			using (GameHarness h = new GameHarness())
			{
				UnitKit.UserWithMaster(h);
				List<MasterDataRTD.UnitData> got = UnitKit.Give(h, 17264, 1, 20001, 1, 20002, 1);
				MasterDataRTD.UnitData knight = got[0];
				Assert.Equal(PROC_CODE.OK, h.Run(ComManager.Instance.ConvertUnitToAccessory(got[1].instance_id)));
				Assert.Equal(PROC_CODE.OK, h.Run(ComManager.Instance.ConvertUnitToAccessory(got[2].instance_id)));
				MasterDataRTD.AccessoryData scale = ClientData.m_PlayerAccessories[0], dew = ClientData.m_PlayerAccessories[1];
				Assert.Equal(20001, scale.unit_id);
				Assert.Equal(20002, dew.unit_id);

				Assert.Equal(PROC_CODE.OK, h.Run(ComManager.Instance.EquipAccessory(knight.instance_id, scale.instance_id)));
				Assert.Equal(PROC_CODE.OK, h.Run(ComManager.Instance.EquipAccessory(knight.instance_id, dew.instance_id)));
				Assert.Equal(PROC_CODE.OK, h.Run(ComManager.Instance.UnEquipAccessory(knight.instance_id, scale.instance_id)));
				Assert.Equal(PROC_CODE.OK, h.Run(ComManager.Instance.ConvertAccessoryToUnit(scale.instance_id)));
				MasterDataRTD.UnitData drake = ClientData.m_PlayerUnits.Find(u => u.unit_id == 20001 && u.instance_id != got[1].instance_id);
				Assert.NotNull(drake);
				Assert.Equal(PROC_CODE.OK, h.Run(ComManager.Instance.GetUnits()));

				// The Knight wears the dew alone; the scale is a unit again.
				MasterDataRTD.AccessoryData worn = Assert.Single(ClientData.m_PlayerAccessories);
				Assert.Equal(dew.instance_id, worn.instance_id);
				Assert.Equal(knight.instance_id, worn.equip_instance_id);
				knight = ClientData.GetUnitData(knight.instance_id);
				Assert.Equal(1, knight.GetEquipAcceNum());
				Assert.Same(worn, knight.accessories[0]);
				Assert.NotNull(ClientData.GetUnitData(drake.instance_id));
				JsonObject player;
				JsonObject held = UnitKit.Held(h, out player);
				JsonObject acce = (JsonObject)Assert.Single((JsonArray)held["accessories"]);
				Assert.Equal(dew.instance_id, (ulong)acce["instance_id"]);
				Assert.Equal(knight.instance_id, (ulong)acce["equip_instance_id"]);
				Assert.Equal(20001, (int)UnitKit.HeldUnit(held, drake.instance_id)["unit_id"]);
			}
		}
	}
}