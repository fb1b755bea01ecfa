/*
 * Checks how ComManager turns server replies into results and what it does when requests fail. The
 * private static ChangeReturnValue is called by reflection with raw reply JSON, and each case maps
 * a code onto PROC_CODE and the shown error code. A live request is also sent to an unreachable
 * server or to a FailingServer that answers 500. The test then watches the retries and the
 * reconnect dialog, and checks that the request finishes once GAME_SERVER_URL points back at the
 * harness's server.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Reflection;
using System.Threading.Tasks;
using CommunicationRTD;
using Xunit;

namespace Game.Tests
{
	// The rules every request rests on: how a reply's code becomes the client's result, and what a failed request does.
	public class ComManagerRulesTests
	{
		/// <summary>
		/// Picks the overload taking two strings; the tests pass the reply text and null, and
		/// invoke it with no target since it is static.
		/// </summary>
		static readonly MethodInfo s_ChangeReturnValue = typeof(ComManager).GetMethod("ChangeReturnValue", BindingFlags.NonPublic | BindingFlags.Static,
			null, new[] { typeof(string), typeof(string) }, null);

		[Theory]
		[InlineData(0x1000, PROC_CODE.OK)]
		[InlineData(0x0106, PROC_CODE.INVALID_VERSION)]
		[InlineData(0x0107, PROC_CODE.INVAILD_USR)]
		[InlineData(0x0100, PROC_CODE.ERROR)]
		[InlineData(0x0102, PROC_CODE.ERROR)]
		[InlineData(0x0111, PROC_CODE.ERROR)]
		[InlineData(0x2101, PROC_CODE.ERROR)]
		[InlineData(0x0103, PROC_CODE.RETRY)]
		[InlineData(0x0108, PROC_CODE.RESTART)]
		[InlineData(0x0109, PROC_CODE.NO_CHANGE)]
		[InlineData(0x0112, PROC_CODE.DB_DEADLOCK)]
		[InlineData(0x0120, PROC_CODE.SERVER_MENTENANCE)]
		[InlineData(0x0121, PROC_CODE.SERVICE_CLOSE)]
		[InlineData(0x0130, PROC_CODE.DIFF_TIME_CL_SV)]
		[InlineData(0x2001, PROC_CODE.OK)]
		[InlineData(0x2002, PROC_CODE.NG_NAME)]
		[InlineData(0x2100, PROC_CODE.ACTION_POINT_FULL)]
		[InlineData(0x2102, PROC_CODE.QUEST_BAD_CONDITION)]
		[InlineData(0x2201, PROC_CODE.OK)]
		[InlineData(0x2203, PROC_CODE.BUY_MAX_FRIEND_LIMIT)]
		[InlineData(0x2300, PROC_CODE.GACHA_OUT_OF_PERIOD)]
		[InlineData(0x2400, PROC_CODE.INVALID_PURCHASE)]
		[InlineData(0x2401, PROC_CODE.PURCHASE_DIFFERENT)]
		[InlineData(0x2402, PROC_CODE.PURCHASE_OUT_OF_PERIOD)]
		[InlineData(0x2403, PROC_CODE.PURCHASE_OVER_LIMIT)]
		[InlineData(0x2404, PROC_CODE.PURCHASE_STOP)]
		[InlineData(0x2500, PROC_CODE.MOVE_DATA_DEF_PLATFORM)]
		[InlineData(0x2501, PROC_CODE.MOVE_SAME_USER_ID)]
		[InlineData(0x2600, PROC_CODE.YORITREE_RETURN_TITLE)]
		[InlineData(0x7777, PROC_CODE.RETRY)]
		public void AReplysCodeBecomesTheClientsResult(int code, PROC_CODE expected)
		{
			// A reply of a call without data (delete_friend), as the server sends it.
			ComManager.m_LastPHP = ComManager.PHP.ADRS_DELETE_FRIEND;
			// The reply handling writes its outcome to the statics m_LastError and
			// m_DisplayErrorCode, which the asserts read.
			s_ChangeReturnValue.Invoke(null, new object[] { "{\"code\":" + code + ",\"session_id\":\"s\",\"result\":[]}", null });
			Assert.Equal(expected, ComManager.m_LastError);
			Assert.Equal(code.ToString("X4"), ComManager.m_DisplayErrorCode);
		}

		/// <summary>A server that answers every request with 500 and records the paths.</summary>
		sealed class FailingServer : IDisposable
		{
			readonly HttpListener m_Listener = new HttpListener();
			public readonly List<string> Paths = new List<string>();
			public readonly string Url = GameHarness.DeadUrl();

			public FailingServer()
			{
				// HttpListener needs its prefixes to end in a slash.
				m_Listener.Prefixes.Add(Url + "/");
				m_Listener.Start();
				// The accept loop runs on a pool thread. Closing the listener in Dispose makes
				// GetContextAsync throw, and the empty catch ends the loop there.
				Task.Run(async () =>
				{
					try
					{
						while (true)
						{
							HttpListenerContext c = await m_Listener.GetContextAsync();
							// Paths is filled from the pool thread while the test reads it, so
							// adds are done under its lock.
							lock (Paths) Paths.Add(c.Request.Url.AbsolutePath);
							c.Response.StatusCode = 500;
							c.Response.Close();
						}
					}
					catch (Exception) { }
				});
			}

			public void Dispose() { m_Listener.Close(); }
		}

		[Theory]
		[InlineData(false)]
		[InlineData(true)]
		public void AFailedRequestIsRetriedThenAsksToReconnectAndGoesOnWhenTheServerIsBack(bool answers500)
		{
			using (GameHarness h = new GameHarness())
			using (FailingServer failing = new FailingServer())
			{
				h.NewUser();
				h.TakeServerLog();
				// false points the client at an address with nothing listening; true points it at
				// the failing server, whose recorded paths show the attempts.
				Environment.SetEnvironmentVariable("GAME_SERVER_URL", answers500 ? failing.Url : GameHarness.DeadUrl());
				Func<bool> done = h.Start(ComManager.Instance.GetUnits());
				h.RunUntil(() => GameHarness.Shown(DlgType.NetError) != null, "the reconnect dialog");
				Assert.Equal(PROC_CODE.RETRY, ComManager.m_LastError);
				// The request is left waiting at the dialog, not ended as failed, which is why the
				// same done predicate can be awaited after reconnecting.
				Assert.False(done());
				if (answers500)
				{
					// Five attempts: the request, then (the session taken as lost) four authorizations.
					Assert.Equal(new List<string> { "/rtd/6.0.2/api/get_units.php", "/rtd/6.0.2/api/auth_user.php", "/rtd/6.0.2/api/auth_user.php",
						"/rtd/6.0.2/api/auth_user.php", "/rtd/6.0.2/api/auth_user.php" }, failing.Paths);
				}

				Environment.SetEnvironmentVariable("GAME_SERVER_URL", h.Server.BaseUrl);
				h.Play("click:DialogNetError/ButtonOK");
				h.RunUntil(done, "the request after reconnecting");
				Assert.Equal(PROC_CODE.OK, ComManager.m_LastError);
				// Reconnecting authorizes again before sending the waiting get_units, both now
				// answered OK by the real server.
				Assert.Equal(new List<string> { "auth_user 1000", "get_units 1000" }, h.TakeServerLog());
				Assert.Single(ClientData.m_PlayerUnits);
			}
		}
	}
}
