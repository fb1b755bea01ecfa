using System.Collections.Generic;
using System.Reflection;
using System.Text.Json.Nodes;
using CommunicationRTD;
using MasterDataRTD;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	// Jobs of the player's settings and records, from the Etc menu: the options screen (push notices, sound), the unit
	// library's flags; and the tutorial's progress.
	public class SettingsTests
	{
		[Fact]
		public void TurningPushOffIsSentToTheServerAndTheSwitchesAreSaved()
		{
			using (GameHarness h = new GameHarness())
			{
				h.NewPlayer();
				Assert.True(SaveDataManager.m_PUSH);
				Assert.True(SaveDataManager.m_BGM);
				ShopSteps.Play(h, "click:m_TabColliders5,click:Button_04_option");

				ShopSteps.Play(h, "click:PUSH_OFF,click:BGM_OFF");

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
				h.NewPlayer();
				UnitData starter = ClientData.m_PlayerUnits[0];
				Assert.True(SaveDataManager.m_UnitUnlockFlag.GetBit(starter.master.flag_no));
				// The server took them as data revision 4 done.
				int revisions = (int)ShopSteps.ServerUser(h)["tutorial_flags"][0];
				Assert.NotEqual(0, revisions & (1 << GlobalDefines.DATA_REVISION_NUMBER_4));

				// The library shows the unit the flags open, and keeps the others locked.
				ShopSteps.Play(h, "click:m_TabColliders5,click:Button_02_library");
				MMEtcUnitLibrary library = ShopSteps.Screen<MMEtcUnitLibrary>();
				List<UnitData> entries = (List<UnitData>)typeof(MMEtcUnitLibrary).GetField("m_Units", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(library);
				Assert.Contains(entries, e => e.master.id == starter.unit_id && e.unit_id == starter.unit_id);
				Assert.Contains(entries, e => e.master.id != starter.unit_id && e.unit_id == 0);

				// The next start has nothing to send, and the flags stay with the device.
				h.Restart();
				h.Play("wait:60,tap,scene:MainMenu");
				ShopSteps.Play(h, "wait:60");
				Assert.DoesNotContain("save_local_flags 1000", h.TakeServerLog());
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
				h.Play("wait:60,tap");
				h.RunUntil(() => ClientData.m_ComPlayerData.user_id != 0, "the saved user authorized");
				Assert.True(ClientData.GetNewTutoCompFlag(GlobalDefines.E_TUTO_NEW_500.QUEST_FINAL_INST));
				Assert.True(ClientData.GetNewTutoCompFlag(GlobalDefines.E_TUTO_NEW_500.COMPLEAT));
				Assert.False(ClientData.GetNewTutoCompFlag(GlobalDefines.E_TUTO_NEW_500.RARE_GACHA));
			}
		}
	}
}
