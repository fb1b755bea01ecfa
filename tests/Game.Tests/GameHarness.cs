// The game as the start program (Player/) joins it, for one test: a server stand-in of its own on a free loopback
// port, a fresh data folder, the engine reset and the scenes built by SceneContent, frames run at 1/30 s game time.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Text.Json.Nodes;
using CommunicationRTD;
using UnityEngine;
using Xunit;
using Xunit.Sdk;

// The game and the engine keep static state: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
	public sealed class GameHarness : IDisposable
	{
		public const int Frames = 3000;
		static readonly HttpClient s_Http = new HttpClient(new SocketsHttpHandler { UseProxy = false });

		readonly List<string> m_ServerLog = new List<string>();
		Player.PlayerInput m_Player;

		public GameServer.Server Server { get; private set; }
		public string DataDir { get; private set; }
		public int Frame { get; private set; }

		/// <summary>Starts a server and boots the game on an empty data folder up to the title (resident scene up, common texts in).</summary>
		public GameHarness()
		{
			Server = GameServer.Server.Start();
			Server.Log = line => { lock (m_ServerLog) m_ServerLog.Add(line); };
			DataDir = Path.Combine(Path.GetTempPath(), "rtd-test-" + Guid.NewGuid().ToString("N"));
			Restart();
		}

		/// <summary>
		/// A new start of the program on the same data folder and server: the program before ends as the start program
		/// ends it (OnApplicationQuit), then the engine and the game's static state are reset.
		/// </summary>
		public void Restart()
		{
			EngineHost.ApplicationQuit();
			EngineHost.Reset();
			Environment.SetEnvironmentVariable("UNITY_DATA_DIR", DataDir);
			Environment.SetEnvironmentVariable("GAME_SERVER_URL", Server.BaseUrl);
			ResetGameState();
			Frame = 0;
			m_Player = null;
			EngineHost.Scenes = Player.SceneContent.Scenes;
			EngineHost.SceneLoader = Player.SceneContent.Load;
			EngineHost.PrefabLoader = Player.SceneContent.LoadPrefab;
			EngineHost.ExecutionOrder = Player.SceneContent.ExecutionOrder;
			Application.LoadLevel(0);
			RunUntil(() => Application.loadedLevelName == "TitleMenu" && SceneManager.isLoaded && ResidentManager.Instance != null
				&& ResidentManager.Instance.isComTextLoaded && ComManager.Instance != null, "the title with the resident scene");
		}

		// What a new process starts with and the game does not reset itself (as ComManager does when the data moved away).
		static void ResetGameState()
		{
			typeof(SceneManager).GetField("s_SceneLoading", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, false);
			typeof(SceneManager).GetField("s_ResidentLoading", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, false);
			ComManager.m_SeqEnd = true;
			ComManager.m_DelayDialogLock = false;
			ComManager.SetSessionID(null);
			ComManager.m_LastAuthorizeTime = DateTime.MinValue;
			ComManager.m_LastError = PROC_CODE.OK;
			ClientData.Clear();
			ClientData.ListDataClear();
			ClientData.QuestHierarchyClear();
			ClientData.m_ComPlayerData = new ComPlayerData();
			ClientData.m_PlayerLogin = null;
			ClientData.m_PlayerLoginTime = DateTime.MinValue;
			ClientData.m_SelectedQuest = null;
			ClientData.m_LastGetEnemyInfo = null;
			ClientData.m_QuestClearTalkID = 0;
			SaveDataManager.m_GameRestoreHeader = null;
			SaveDataManager.m_GameRestore = null;
			ClientData.mb_RequestLogin = true;
			ClientData.m_Battling = false;
			ClientData.m_BattleWin = false;
			ClientData.SetQuestAreaID(0);
			ClientData.m_MapEventID = 0;
			ClientData.m_useLastMapWorld = true;
			ClientData.m_useLastEventList = false;
			MainMenu.m_SelectedQuest = null;
			MainMenu.m_HelperData = null;
			MMGachaCommon.EVOLUSION_MODE = false;
			MMGachaCommon.m_GachaProduction = MMGachaCommon.E_GACHA_PRODUCTION.NORMAL_BRANCH;
			SaveDataManager.m_UnitUnlockFlag = new BitFlag(256, false);
			ClientData.m_ExtLife.InitPram();
			ClientData.m_ExtAttack.InitPram();
			ClientData.m_ExtHeal.InitPram();
			ClientData.m_ExtFriendPt.InitPram();
			if (ClientData.m_PlayerUnits != null) ClientData.m_PlayerUnits.Clear();
			ClientData.m_UnitParty.Clear();
			ClientData.m_PartyInfo = null;
			MMGachaCommon.RESULT_MODE = false;
			UIMenuCtrl.m_CloseMenuCount = 0;
			UIMenuCtrl.m_OpenMenuCount = 0;
			UIMenuCtrl.m_Initialized = false;
			PlayGameServices.signOut();
		}

		public void Dispose()
		{
			EngineHost.Reset();
			Server.Dispose();
			try { Directory.Delete(DataDir, true); } catch (IOException) { } catch (UnauthorizedAccessException) { }
		}

		// ---- frames ----

		public void RunFrames(int count)
		{
			for (int i = 0; i < count; i++) Step();
		}

		/// <summary>Runs frames until done() holds; fails after maxFrames with the scene, the last result and the scripts' exceptions.</summary>
		public void RunUntil(Func<bool> done, string what, int maxFrames = Frames)
		{
			for (int i = 0; i < maxFrames; i++)
			{
				if (done()) return;
				Step();
			}
			if (done()) return;
			throw new XunitException("no " + what + " after " + maxFrames + " frames (scene " + Application.loadedLevelName + ", ComManager.m_LastError "
				+ ComManager.m_LastError + ", player input left: " + (m_Player != null ? m_Player.Pending : null) + ")\n" + Exceptions());
		}

		void Step()
		{
			if (m_Player != null) m_Player.Step(Frame);
			EngineHost.RunFrame();
			Frame++;
		}

		/// <summary>The exceptions the scripts threw, one line each with its count.</summary>
		public static string Exceptions()
		{
			Dictionary<string, int> seen = new Dictionary<string, int>();
			foreach (Exception e in EngineHost.Exceptions)
			{
				string key = e.GetType().Name + ": " + e.Message + " " + (e.StackTrace == null ? "" : e.StackTrace.Split('\n')[0].Trim());
				int n;
				seen.TryGetValue(key, out n);
				seen[key] = n + 1;
			}
			StringBuilder sb = new StringBuilder("exceptions: " + EngineHost.Exceptions.Count);
			foreach (KeyValuePair<string, int> e in seen) sb.Append("\n  " + e.Value + " x " + e.Key);
			return sb.ToString();
		}

		/// <summary>The player's steps as the start program takes them (README "## Start": tap, click:PATH, text:TEXT, ...), run to the last.</summary>
		public void Play(string steps, int maxFrames = Frames)
		{
			m_Player = new Player.PlayerInput(steps);
			RunUntil(() => m_Player.Pending == null, "end of the input \"" + steps + "\"", maxFrames);
		}

		/// <summary>The resident dialog of the type when it is on screen, else null.</summary>
		public static Dialog Shown(DlgType type)
		{
			foreach (Dialog d in ResidentManager.Instance.Dialogs)
			{
				if (d.mType == type && d.dmode != Dialog.Mode.Deactive) return d;
			}
			return null;
		}

		// ---- ComManager ----

		/// <summary>Starts a coroutine on ComManager as the screens do; the result tells when it has ended.</summary>
		public Func<bool> Start(IEnumerator routine)
		{
			bool[] done = { false };
			ComManager.Instance.StartCoroutine(Wrap(routine, done));
			return () => done[0] && ComManager.IsEnd();
		}

		static IEnumerator Wrap(IEnumerator routine, bool[] done)
		{
			yield return ComManager.Instance.StartCoroutine(routine);
			done[0] = true;
		}

		/// <summary>Runs a ComManager coroutine to its end and gives ComManager.m_LastError.</summary>
		public PROC_CODE Run(IEnumerator routine, int maxFrames = Frames)
		{
			RunUntil(Start(routine), "end of the request", maxFrames);
			return ComManager.m_LastError;
		}

		/// <summary>
		/// A new account as the first run makes it (create_user with the Installer's calls, the save), then authorized as the
		/// title does for a known user. Gives the user id the server assigned.
		/// </summary>
		public uint NewUser(string name = "Tester", int unitNo = 17270)
		{
			ComManager.CreateAPIToken();
			ComManager.CreateUUID(name, unitNo);
			RunUntil(ComManager.IsEnd, "create_user");
			Expect(PROC_CODE.OK, "create_user");
			SaveDataManager.m_UserID = ClientData.m_ComPlayerData.user_id.ToString();
			SaveDataManager.Save();
			Run(ComManager.Instance.FirstAuthorizeUser());
			Expect(PROC_CODE.OK, "auth_user");
			return ClientData.m_ComPlayerData.user_id;
		}

		/// <summary>The README's first run by input: the Installer makes the user, the tutorial battle is won, the main menu sends its clear.</summary>
		public const string FirstRun = "wait:60,tap,click:m_FirstMsgDialog/ButtonOK,click:m_SelectChara1,click:m_SelectDialog/ButtonOK,click:m_PartyDialog/ButtonOK,"
			+ "click:m_NameInputMsg/ButtonOK,text:Player1,click:m_NameInputDialog/ButtonOK,click:DialogButton2/ButtonOK,scene:Main,wait:150,"
			+ "35*tap:560;216+wait:90+click:Dialog_tutorial(Clone)/ButtonOK,click:DialogButton1/ButtonOK,scene:MainMenu";

		/// <summary>
		/// A new player past the new-player tutorial, as a user gets there: the first run by input, the rest of the
		/// tutorial, then a start of the title into the main menu (the day's login bonus closed), ready for a change.
		/// Gives the user id.
		/// </summary>
		public uint NewPlayer()
		{
			UnityEngine.Random.seed = 1;
			Play(FirstRun, 9000);
			RunUntil(() => TakeServerLog().Contains("clear_quest3 1000"), "the first run's clear_quest3");
			// TODO(tutorial): the rest of the new-player tutorial by input; until then the server is told it is done (and that its
			// last lesson opened the accessories, tutorial flag 15).
			Api("notify_tutorial_progress", new JsonObject { ["user_type"] = 1, ["tutorial_no"] = (int)GlobalDefines.E_TUTO_NEW_500.COMPLEAT }, ServerSession());
			Api("save_tutorial_flags", new JsonObject { ["flag_no"] = 15 }, ServerSession());
			StartAgain();
			return ClientData.m_ComPlayerData.user_id;
		}

		/// <summary>
		/// A new start of the program on the same data folder (Restart), from the title into the main menu by input, the
		/// day's login bonus closed, ready for a change; the server's log cleared.
		/// </summary>
		public void StartAgain()
		{
			Restart();
			Play("wait:60,tap,scene:MainMenu");
			RunUntil(() => MainMenu.Instance != null && ((MainMenu.Instance.IsMenuChangeEnable() && MainMenu.Instance.m_MenuMode != UIMainMenu.MENU_MODE.LOGIN) || GameObject.Find("m_UILoginBonusDialog") != null), "the main menu or the login bonus");
			if (GameObject.Find("m_UILoginBonusDialog") != null) Play("click:m_UILoginBonusDialog/ButtonOK,click:DialogButton1/ButtonOK");
			RunUntil(() => UIMenuCtrl.m_Initialized && MainMenu.Instance.m_MenuMode != UIMainMenu.MENU_MODE.LOGIN && MainMenu.Instance.IsMenuChangeEnable() && ComManager.IsEnd()
				&& UIMenuCtrl.m_OpenMenuCount == 0 && UIMenuCtrl.m_CloseMenuCount == 0, "the main menu ready for a change");
			TakeServerLog();
		}

		static void Expect(PROC_CODE code, string what)
		{
			if (ComManager.m_LastError != code) throw new XunitException(what + " ended with " + ComManager.m_LastError + " (code " + ComManager.m_DisplayErrorCode + ")\n" + Exceptions());
		}

		// ---- the server ----

		/// <summary>The calls the server served so far ("endpoint CODE", code in hex), and clears the list.</summary>
		public List<string> TakeServerLog()
		{
			lock (m_ServerLog)
			{
				List<string> log = new List<string>(m_ServerLog);
				m_ServerLog.Clear();
				return log;
			}
		}

		/// <summary>One API call straight to the server (not through the game): the reply JSON.</summary>
		public JsonObject Api(string name, JsonObject request, string session = null)
		{
			using (HttpRequestMessage msg = new HttpRequestMessage(HttpMethod.Post, Server.BaseUrl + "/rtd/6.0.2/api/" + name + ".php"))
			{
				msg.Content = new FormUrlEncodedContent(new[] { new KeyValuePair<string, string>("request", request.ToJsonString()) });
				if (session != null) msg.Headers.Add("Cookie", "RTDSESSID=" + session);
				using (HttpResponseMessage res = s_Http.Send(msg))
				using (GZipStream gz = new GZipStream(res.Content.ReadAsStream(), CompressionMode.Decompress))
				using (StreamReader r = new StreamReader(gz, Encoding.UTF8))
				{
					return (JsonObject)JsonNode.Parse(r.ReadToEnd());
				}
			}
		}

		/// <summary>
		/// A session of the game's saved account straight with the server (auth_user), for reading what the server holds. The
		/// game's own session ends with it: its next request authorizes again.
		/// </summary>
		public string ServerSession()
		{
			JsonObject reply = Api("auth_user", new JsonObject { ["uuid"] = SaveDataManager.m_UUID });
			return (string)reply["session_id"];
		}

		/// <summary>A loopback address where nothing listens.</summary>
		public static string DeadUrl()
		{
			TcpListener l = new TcpListener(IPAddress.Loopback, 0);
			l.Start();
			int port = ((IPEndPoint)l.LocalEndpoint).Port;
			l.Stop();
			return "http://127.0.0.1:" + port;
		}
	}
}
