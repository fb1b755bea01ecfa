/*
 * Runs the account's jobs end to end through GameHarness, with a fresh harness per test whose
 * using block disposes it when the test ends. Steps go either through input (Play scripts, title
 * presses polled by RunUntil) or through ComManager coroutines driven by Run and Start. Results
 * are checked on both sides: the client's statics in ClientData and SaveDataManager, and the
 * server through its request log and direct Api calls. TakeServerLog hands back only the entries
 * since the last take, so each test drains it before the step it checks.
 */
using System;
using System.Collections.Generic;
using CommunicationRTD;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	// Jobs of the account: the first run creates the user, the title authorizes it, the main menu logs in.
	public class AccountTests
	{
		[Fact]
		public void FirstRunCreatesTheUserThroughTheInstallerAfterAnEmptyAndAnNgName()
		{
			using (GameHarness h = new GameHarness())
			{
				TitleMenu title = UnityEngine.Object.FindObjectOfType<TitleMenu>();
				// The predicate presses Start on every check, so the title is pressed again and
				// again until the Tutorial scene has loaded.
				h.RunUntil(() => { title.OnButton_Start(); return Application.loadedLevelName == "Tutorial"; }, "the tutorial for a new player");
				// Starter 1, an empty name (INST_NAME_ERROR), a name the server refuses (ER_NG_NAME), then a good one, confirmed.
				h.Play("click:m_FirstMsgDialog/ButtonOK,click:m_SelectChara1,click:m_SelectDialog/ButtonOK,click:m_PartyDialog/ButtonOK,"
					+ "click:m_NameInputMsg/ButtonOK,click:m_NameInputDialog/ButtonOK,click:DialogButton1/ButtonOK,"
					+ "text:<Player>,click:m_NameInputDialog/ButtonOK,click:DialogButton2/ButtonOK,click:DialogButton1/ButtonOK,"
					+ "text:Player1,click:m_NameInputDialog/ButtonOK,click:DialogButton2/ButtonOK");
				h.RunUntil(() => SaveDataManager.m_UserID != SaveDataManager.USERID_NA, "the new user saved");

				// Three names were entered but only two requests reached the server: the empty
				// name is stopped on the client, the refused one is the first entry and the
				// accepted one the second.
				Assert.Equal(new List<string> { "create_user 2002", "create_user 1000" }, h.TakeServerLog());
				Assert.Equal("Player1", ClientData.m_ComPlayerData.user_name);
				// Index 1 matches the starter picked by m_SelectChara1, and the new account holds
				// that one unit only.
				Assert.Equal(GlobalDefines.MainUnitNumber[1], Assert.Single(ClientData.m_PlayerUnits).unit_id);
				// The device keeps the key of the new account: the server knows it as this user.
				SaveDataManager.Load();
				Assert.Equal(ClientData.m_ComPlayerData.user_id.ToString(), SaveDataManager.m_UserID);
				// Authorizes with the saved UUID straight at the server, not through the client,
				// so the match below shows that the key on the device belongs to the user the
				// client believes it has.
				System.Text.Json.Nodes.JsonObject auth = h.Api("auth_user", new System.Text.Json.Nodes.JsonObject { ["uuid"] = SaveDataManager.m_UUID });
				Assert.Equal(ClientData.m_ComPlayerData.user_id, (uint)auth["result"]["user_id"]);
			}
		}

		[Fact]
		public void AuthorizedSessionCarriesTheNextRequest()
		{
			using (GameHarness h = new GameHarness())
			{
				uint id = h.NewUser();
				// NewUser both creates and authorizes, which is what leaves a session for the next
				// request to use.
				Assert.Equal(new List<string> { "create_user 1000", "auth_user 1000" }, h.TakeServerLog());
				Assert.True(id > 0);

				Assert.Equal(PROC_CODE.OK, h.Run(ComManager.Instance.GetUnits()));
				// Sent with the session of the authorization: no second auth_user, no AUTH_REQUIRED.
				Assert.Equal(new List<string> { "get_units 1000" }, h.TakeServerLog());
				Assert.Equal(17270, Assert.Single(ClientData.m_PlayerUnits).unit_id);
			}
		}

		[Fact]
		public void AnUnknownUuidIsRefusedAsAnInvalidUser()
		{
			using (GameHarness h = new GameHarness())
			{
				// A freshly made GUID was never registered, so the server cannot know it.
				SaveDataManager.m_UUID = Guid.NewGuid().ToString();
				h.Start(ComManager.Instance.FirstAuthorizeUser());
				h.RunUntil(() => GameHarness.Shown(DlgType.NetError) != null, "the error dialog");

				Assert.Equal(PROC_CODE.INVAILD_USR, ComManager.m_LastError);
				// The shown code is the reply's code in four upper-case hex digits: 0x0107 gives
				// "0107".
				Assert.Equal("0107", ComManager.m_DisplayErrorCode);
				Assert.Equal(0u, ClientData.m_ComPlayerData.user_id);
				// The authorization stays unfinished while the error dialog is open, and user_id
				// keeps 0 because nothing was taken from the refused reply.
				Assert.False(ComManager.IsEnd());
			}
		}

		[Fact]
		public void TheDaysFirstLoginGivesTheBonusAndASecondDoesNot()
		{
			using (GameHarness h = new GameHarness())
			{
				h.NewUser();
				Assert.Equal(PROC_CODE.OK, h.Run(ComManager.Instance.Login()));
				Assert.True(ClientData.m_PlayerLogin.login_bonus);
				Assert.Equal(1, ClientData.m_PlayerLogin.login_days);
				Assert.Equal(PROC_CODE.OK, h.Run(ComManager.Instance.GetPresents()));
				int presents = ClientData.m_Presents.Count;
				Assert.True(presents > 0, "no login bonus in the present box");

				// Same day, same user: the second login gets no bonus, the day count stays at 1
				// and no present is added.
				Assert.Equal(PROC_CODE.OK, h.Run(ComManager.Instance.Login()));
				Assert.False(ClientData.m_PlayerLogin.login_bonus);
				Assert.Equal(1, ClientData.m_PlayerLogin.login_days);
				Assert.Equal(PROC_CODE.OK, h.Run(ComManager.Instance.GetPresents()));
				Assert.Equal(presents, ClientData.m_Presents.Count);
			}
		}

		[Fact]
		public void TheClockRunsFromTheServerTimeGivenAtLogin()
		{
			using (GameHarness h = new GameHarness())
			{
				h.NewUser();
				DateTime before = DateTime.Now;
				Assert.Equal(PROC_CODE.OK, h.Run(ComManager.Instance.Login()));
				DateTime after = DateTime.Now;
				DateTime login = ClientData.GetLoginTime();
				// The server runs on this machine's clock; its time comes to the second.
				Assert.InRange(login, before.AddSeconds(-1), after);
				Assert.Equal(login, ClientData.m_PlayerLoginTime);

				h.RunFrames(300);
				// 300 frames are expected to move the client's clock by about ten seconds, which
				// the 9 to 11 bounds allow for.
				Assert.InRange((ClientData.GetNowTime_from_Login() - login).TotalSeconds, 9, 11);
			}
		}

		[Fact]
		public void SaveDataBringsTheAccountAndSettingsToTheNextStart()
		{
			using (GameHarness h = new GameHarness())
			{
				uint id = h.NewUser();
				string uuid = SaveDataManager.m_UUID;
				SaveDataManager.m_BGM = false;
				// Only what Save writes reaches Restart, so the BGM setting has to be saved before
				// it.
				SaveDataManager.Save();

				h.Restart();
				Assert.Equal(uuid, SaveDataManager.m_UUID);
				Assert.Equal(id.ToString(), SaveDataManager.m_UserID);
				Assert.False(SaveDataManager.m_BGM);
				// After the restart the saved ids are back, but the client has not been authorized
				// yet, so the player data is still empty.
				Assert.Equal(0u, ClientData.m_ComPlayerData.user_id);
				// The title authorizes the saved account.
				TitleMenu title = UnityEngine.Object.FindObjectOfType<TitleMenu>();
				h.RunUntil(() => { title.OnButton_Start(); return ClientData.m_ComPlayerData.user_id != 0; }, "the saved user authorized");
				Assert.Equal(id, ClientData.m_ComPlayerData.user_id);
			}
		}
	}
}
