using System.Collections.Generic;
using System.Reflection;
using System.Text.Json.Nodes;
using CommunicationRTD;
using MasterDataRTD;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	// Jobs of the player's settings and records: the options screen (push notices, sound), the unit library's flags and
	// the tutorial's progress.
	public class SettingsTests
	{
		[Fact]
		public void TurningPushOffIsSentToTheServerAndTheSwitchesAreSaved()
		{
			using (GameHarness h = new GameHarness())
			{
				ShopSteps.ToMainMenu(h);
				Assert.True(SaveDataManager.m_PUSH);
				Assert.True(SaveDataManager.m_BGM);
				MMEtcOption screen = ShopSteps.Screen<MMEtcOption>();
				MainMenu.Instance.ChangeMenu(UIMainMenu.MENU_MODE.ETC_OPTION, true);
				h.RunUntil(() => ShopSteps.Mode(screen) == 100, "the options");

				h.Play("click:PUSH_OFF,click:BGM_OFF");
				h.RunUntil(() => !SaveDataManager.m_BGM && ShopSteps.Mode(screen) == 100 && ComManager.IsEnd(), "both switches taken");

				Assert.Equal(new List<string> { "push_notification_setting 1000" }, h.TakeServerLog());
				Assert.False(SaveDataManager.m_PUSH);
				Assert.False(ClientData.m_PlayerLogin.push_enable_flag);
				Assert.False((bool)ShopSteps.ServerCall(h, "login")["result"]["push_enable_flag"]);

				h.Restart();
				Assert.False(SaveDataManager.m_PUSH);
				Assert.False(SaveDataManager.m_BGM);
				Assert.True(SaveDataManager.m_SE);
			}
		}

		[Fact]
		public void TheLibraryFlagsGoToTheServerOnceAndOpenTheLibrary()
		{
			using (GameHarness h = new GameHarness())
			{
				List<string> boot = ShopSteps.ToMainMenu(h);
				UnitData starter = Assert.Single(ClientData.m_PlayerUnits);
				Assert.True(SaveDataManager.m_UnitUnlockFlag.GetBit(starter.master.flag_no));
				Assert.Contains("save_local_flags 1000", boot);
				// The server takes them as data revision 4 done.
				int revisions = (int)ShopSteps.ServerUser(h)["tutorial_flags"][0];
				Assert.NotEqual(0, revisions & (1 << GlobalDefines.DATA_REVISION_NUMBER_4));

				// The library shows the unit the flags open, and keeps the others locked.
				MMEtcUnitLibrary library = ShopSteps.Screen<MMEtcUnitLibrary>();
				MainMenu.Instance.ChangeMenu(UIMainMenu.MENU_MODE.ETC_UNIT_LIBRARY, true);
				h.RunUntil(() => ShopSteps.Mode(library) == 100, "the library");
				List<UnitData> entries = (List<UnitData>)typeof(MMEtcUnitLibrary).GetField("m_Units", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(library);
				Assert.Contains(entries, e => e.master.id == starter.unit_id && e.unit_id == starter.unit_id);
				Assert.Contains(entries, e => e.master.id != starter.unit_id && e.unit_id == 0);

				// The next start has nothing to send, and the flags stay with the device.
				h.Restart();
				List<string> next = ShopSteps.ToWorldMap(h);
				Assert.DoesNotContain("save_local_flags 1000", next);
				Assert.True(SaveDataManager.m_UnitUnlockFlag.GetBit(starter.master.flag_no));
			}
		}

		[Fact]
		public void TutorialProgressIsHeldByTheServerAndReadAtTheNextStart()
		{
			using (GameHarness h = new GameHarness())
			{
				h.NewUser();
				h.TakeServerLog();
				Assert.False(ClientData.GetNewTutoCompFlag(GlobalDefines.E_TUTO_NEW_500.QUEST_FINAL_INST));
				Assert.False(ClientData.GetNewTutoCompFlag(GlobalDefines.E_TUTO_NEW_500.COMPLEAT));

				// The steps the first-run tutorial reports after its last quest and at its end.
				Assert.Equal(PROC_CODE.OK, h.Run(ComManager.Instance.NotifyTutorialProgress((int)GlobalDefines.E_TUTO_NEW_500.QUEST_FINAL_INST)));
				Assert.Equal(PROC_CODE.OK, h.Run(ComManager.Instance.NotifyTutorialProgress((int)GlobalDefines.E_TUTO_NEW_500.COMPLEAT)));
				Assert.Equal(new List<string> { "notify_tutorial_progress 1000", "notify_tutorial_progress 1000" }, h.TakeServerLog());
				JsonArray held = (JsonArray)ShopSteps.ServerUser(h)["tutorial_new_500"];
				Assert.Equal((1 << 4) | (1 << 5), (int)held[1] & ((1 << 4) | (1 << 5)));

				h.Restart();
				TitleMenu title = Object.FindObjectOfType<TitleMenu>();
				h.RunUntil(() => { title.OnButton_Start(); return ClientData.m_ComPlayerData.user_id != 0; }, "the saved user authorized");
				Assert.True(ClientData.GetNewTutoCompFlag(GlobalDefines.E_TUTO_NEW_500.QUEST_FINAL_INST));
				Assert.True(ClientData.GetNewTutoCompFlag(GlobalDefines.E_TUTO_NEW_500.COMPLEAT));
				Assert.False(ClientData.GetNewTutoCompFlag(GlobalDefines.E_TUTO_NEW_500.RARE_GACHA));
			}
		}
	}
}
