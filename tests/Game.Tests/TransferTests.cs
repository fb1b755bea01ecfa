using System.Collections.Generic;
using System.IO;
using CommunicationRTD;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	// The save data's move to another device: a password made on the old device, the transfer screen on the new one.
	public class TransferTests
	{
		static void UseDevice(GameHarness h, string dataDir)
		{
			typeof(GameHarness).GetProperty("DataDir").SetValue(h, dataDir);
			h.Restart();
		}

		/// <summary>The Etc menu's transfer menu: the password it makes for this device.</summary>
		static string MakePassword(GameHarness h)
		{
			ShopSteps.Play(h, "click:m_TabColliders5,click:Button_16_transfar,click:Button_pass");
			Assert.Equal(new List<string> { "make_password 1000" }, h.TakeServerLog());
			ShopSteps.Play(h, "click:m_BackButton,click:m_BackButton");
			return ClientData.m_PlayerLogin.move_password;
		}

		/// <summary>The transfer form, from the Etc menu's transfer menu: its answer to a user id and password typed in and sent.</summary>
		static MMEtcMultiplaySearch SendTransfer(GameHarness h, uint userId, string password)
		{
			MMEtcMultiplaySearch screen = ShopSteps.Screen<MMEtcMultiplaySearch>();
			ShopSteps.Play(h, "click:m_TabColliders5,click:Button_16_transfar,click:Button_enter");
			h.Play("click:DialogButton1/ButtonOK");
			h.RunUntil(() => ShopSteps.Mode(screen) == 3, "the transfer form");
			h.TakeServerLog();
			h.Play("text:m_Label_InputID=" + userId + ",text:m_Label_InputPass=" + password + ",click:m_Btn");
			h.RunUntil(() => ComManager.IsEnd() && GameHarness.Shown(DlgType.Button1) != null && ShopSteps.Mode(screen) != 5, "the transfer's answer");
			return screen;
		}

		[Fact]
		public void TheSaveDataMovesToASecondDeviceWithItsPassword()
		{
			using (GameHarness h = new GameHarness())
			{
				string first = h.DataDir;
				try
				{
					uint moved = h.NewPlayer();
					string password = MakePassword(h);
					Assert.Matches("^[0-9]{6}$", password);

					UseDevice(h, Path.Combine(first, "second-device"));
					h.NewPlayer();
					string uuid = SaveDataManager.m_UUID;
					Assert.NotEqual(moved, ClientData.m_ComPlayerData.user_id);
					MMEtcMultiplaySearch screen = SendTransfer(h, moved, password);
					Assert.Equal(new List<string> { "move_save_data 1000" }, h.TakeServerLog());
					Assert.Equal(100, ShopSteps.Mode(screen));

					// After OK the game goes back to the title, where this device opens the moved user.
					h.Play("click:DialogButton1/ButtonOK");
					h.RunUntil(() => Application.loadedLevelName == "TitleMenu" && ComManager.IsEnd(), "the title");
					h.Play("wait:60,tap");
					h.RunUntil(() => ClientData.m_ComPlayerData.user_id != 0, "the moved user authorized");
					Assert.Equal(moved, ClientData.m_ComPlayerData.user_id);
					Assert.Equal(uuid, SaveDataManager.m_UUID);
					Assert.Equal(moved.ToString(), LocalStorage.GetKeyChainItem(GlobalDefines.USERID_KEY, true));
					Assert.Equal(moved, (uint)ShopSteps.ServerUser(h)["user_id"]);
				}
				finally
				{
					typeof(GameHarness).GetProperty("DataDir").SetValue(h, first);
				}
			}
		}

		[Fact]
		public void MovingAUserOntoItselfIsRefusedAndChangesNothing()
		{
			using (GameHarness h = new GameHarness())
			{
				uint id = h.NewPlayer();

				MMEtcMultiplaySearch screen = SendTransfer(h, id, MakePassword(h));

				Assert.Equal(new List<string> { "move_save_data 2501" }, h.TakeServerLog());
				Assert.Equal(PROC_CODE.MOVE_SAME_USER_ID, ComManager.m_LastError);
				Assert.Null(GameHarness.Shown(DlgType.NetError));
				// The screen says it failed and lets the player try again; the device keeps its data.
				Assert.Equal(50, ShopSteps.Mode(screen));
				h.Play("click:DialogButton1/ButtonOK");
				h.RunUntil(() => ShopSteps.Mode(screen) == 3, "the transfer form again");
				Assert.Equal("MainMenu", Application.loadedLevelName);
				Assert.Equal(id.ToString(), SaveDataManager.m_UserID);
				Assert.Equal(id, (uint)ShopSteps.ServerUser(h)["user_id"]);
			}
		}
	}
}
