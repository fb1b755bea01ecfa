using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	// The save data's move to another device: a password made on the old device, the transfer form on the new one (a
	// second data folder), both reached through the Etc menu's data transfer.
	public class TransferTests
	{
		static void UseDevice(GameHarness h, string dataDir)
		{
			typeof(GameHarness).GetProperty("DataDir").SetValue(h, dataDir);
			h.Restart();
		}

		static string Label(string name)
		{
			return GameObject.Find(name).GetComponent<UILabel>().text;
		}

		/// <summary>The message of the one-button dialog on screen.</summary>
		static string Shown()
		{
			return GameHarness.Shown(DlgType.Button1).Messages[0].text;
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
					ShopSteps.Play(h, "click:m_TabColliders5,click:Button_16_transfar,click:Button_pass");
					Assert.Equal(new List<string> { "make_password 1000" }, h.TakeServerLog());
					// The player reads them off the screen (read:PATH).
					Assert.Equal(moved.ToString(), h.Read("m_Label_UserID"));
					string password = h.Read("m_Label_Password");
					Assert.Matches("^[0-9]{6}$", password);

					UseDevice(h, Path.Combine(first, "second-device"));
					uint own = h.NewPlayer();
					ShopSteps.Play(h, "click:m_TabColliders5,click:Button_16_transfar,click:Button_enter");
					Assert.Equal(GameText.Get("ETC_MOVE_DATA_ALERT"), Shown());
					ShopSteps.Play(h, "click:DialogButton1/ButtonOK");

					// Empty fields are refused before anything is sent, a wrong password by the server.
					ShopSteps.Play(h, "click:MMEtcMultiplaySearch/m_Btn");
					Assert.Equal(GameText.Get("ETC_MOVE_PASS_FAILD"), Shown());
					ShopSteps.Play(h, "click:DialogButton1/ButtonOK,text:m_Label_InputID=" + moved + ",text:m_Label_InputPass=" + (password == "123456" ? "654321" : "123456")
						+ ",click:MMEtcMultiplaySearch/m_Btn");
					Assert.Equal(GameText.Get("ETC_MOVE_PASS_FAILD"), Shown());
					Assert.Equal(new List<string> { "move_save_data 0105" }, h.TakeServerLog());

					ShopSteps.Play(h, "click:DialogButton1/ButtonOK,text:m_Label_InputPass=" + password + ",click:MMEtcMultiplaySearch/m_Btn");
					Assert.Equal(GameText.Get("ETC_MOVE_PASS_SUCCESS"), Shown());
					Assert.Equal(new List<string> { "move_save_data 1000" }, h.TakeServerLog());

					// After OK the game goes back to the title, where this device opens the moved user.
					h.Play("click:DialogButton1/ButtonOK,scene:TitleMenu,wait:60,tap,scene:MainMenu");
					h.RunUntil(() => ClientData.m_ComPlayerData.user_id != 0, "the moved user authorized");
					Assert.Equal(moved, ClientData.m_ComPlayerData.user_id);
					Assert.NotEqual(own, moved);

					// The old device's data is no more: its next start goes back to the title.
					UseDevice(h, first);
					h.Play("wait:60,tap");
					h.RunUntil(() => GameHarness.Shown(DlgType.Button1) != null, "the old device told its data moved");
					Assert.Equal(GameText.Get("ETC_MOVE_DATA_ALREADY"), Shown());
					h.Play("click:DialogButton1/ButtonOK,scene:TitleMenu");
					Assert.Null(ComManager.GetUUID());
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
				ShopSteps.Play(h, "click:m_TabColliders5,click:Button_16_transfar,click:Button_pass");
				string password = Label("m_Label_Password");
				ShopSteps.Play(h, "click:m_BackButton,click:Button_enter,click:DialogButton1/ButtonOK");
				h.TakeServerLog();

				ShopSteps.Play(h, "text:m_Label_InputID=" + id + ",text:m_Label_InputPass=" + password + ",click:MMEtcMultiplaySearch/m_Btn");

				Assert.Equal(new List<string> { "move_save_data 2501" }, h.TakeServerLog());
				Assert.Equal(CommunicationRTD.PROC_CODE.MOVE_SAME_USER_ID, ComManager.m_LastError);
				Assert.Equal(GameText.Get("ETC_MOVE_PASS_FAILD"), Shown());
				// The device keeps its own user id in the keychain.
				Assert.Equal(id.ToString(), LocalStorage.GetKeyChainItem(GlobalDefines.USERID_KEY, true));
				// The form takes another try; the device keeps its data.
				ShopSteps.Play(h, "click:DialogButton1/ButtonOK,click:MMEtcMultiplaySearch/m_Btn");
				Assert.Equal(new List<string> { "move_save_data 2501" }, h.TakeServerLog());
				Assert.Equal(id.ToString(), SaveDataManager.m_UserID);
			}
		}
	}
}
