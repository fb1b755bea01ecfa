// The game as the start program (Player/) joins it, for one test: a server stand-in of its own on a free loopback
// port, a fresh data folder, the engine reset and the scenes built by SceneContent, frames run at 1/30 s game time.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Reflection;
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
		public GameHarness() : this(null, 0)
		{
		}

		/// <summary>
		/// The same with a server whose new users start with another value (server.json "start": free_paid_point, max_unit,
		/// ...), as a user may edit it: the server runs on a copy of its data folder with that value.
		/// </summary>
		public GameHarness(string startKey, int startValue)
		{
			DataDir = Path.Combine(Path.GetTempPath(), "rtd-test-" + Guid.NewGuid().ToString("N"));
			Server = GameServer.Server.Start(0, startKey == null ? null : ServerData(startKey, startValue));
			Server.Log = line => { lock (m_ServerLog) m_ServerLog.Add(line); };
			Restart();
		}

		string ServerData(string startKey, int startValue)
		{
			string from = Path.Combine(AppContext.BaseDirectory, "data"), to = DataDir + "-server";
			foreach (string file in Directory.GetFiles(from, "*", SearchOption.AllDirectories))
			{
				string copy = Path.Combine(to, Path.GetRelativePath(from, file));
				Directory.CreateDirectory(Path.GetDirectoryName(copy));
				File.Copy(file, copy);
			}
			JsonObject rules = (JsonObject)JsonNode.Parse(File.ReadAllText(Path.Combine(to, "server.json")));
			rules["start"][startKey] = startValue;
			File.WriteAllText(Path.Combine(to, "server.json"), rules.ToJsonString());
			return to;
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
			// A reply takes as many frames on a busy machine as on an idle one: the input lists' fixed waits hold.
			EngineHost.NetworkWait = 5f;
			Application.LoadLevel(0);
			RunUntil(() => Application.loadedLevelName == "TitleMenu" && SceneManager.isLoaded && ResidentManager.Instance != null
				&& ResidentManager.Instance.isComTextLoaded && ComManager.Instance != null, "the title with the resident scene");
		}

		// The static fields of the game and of its plug-ins' stand-ins (their events among them) that hold a plain value (a
		// number, a flag, an enum, a text) or nothing, as a new process starts with them (taken when the tests load, before any
		// test); every start puts them back before the resets below.
		static List<KeyValuePair<FieldInfo, object>> s_StartStatics;

		[System.Runtime.CompilerServices.ModuleInitializer]
		internal static void TakeStartStatics()
		{
			s_StartStatics = StartStatics();
		}

		static List<KeyValuePair<FieldInfo, object>> StartStatics()
		{
			List<KeyValuePair<FieldInfo, object>> list = new List<KeyValuePair<FieldInfo, object>>();
			foreach (Type t in typeof(ClientData).Assembly.GetTypes().Concat(typeof(GoogleIABManager).Assembly.GetTypes()))
			{
				if (t.ContainsGenericParameters) continue;
				foreach (FieldInfo f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.IsLiteral || f.IsInitOnly || f.Name.Contains("<")) continue;
					object value = f.GetValue(null);
					if (value == null || value is string || f.FieldType.IsPrimitive || f.FieldType.IsEnum) list.Add(new KeyValuePair<FieldInfo, object>(f, value));
				}
			}
			return list;
		}

		// What a new process starts with and the game does not reset itself (as ComManager does when the data moved away).
		static void ResetGameState()
		{
			foreach (KeyValuePair<FieldInfo, object> start in s_StartStatics) start.Key.SetValue(null, start.Value);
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
			SaveDataManager.m_UnitUnlockFlag = new BitFlag(256, false);
			// The saved flags a fresh data folder does not hold keep their start values (SaveDataManager.Load leaves a
			// flag whose key is missing as it was).
			SaveDataManager.m_UnitNewFlag = new BitFlag(256, true);
			SaveDataManager.m_YorishiroNewFlag = new BitFlag(16, true);
			SaveDataManager.m_QuestNewFlag = new BitFlag(1024, true);
			SaveDataManager.m_QuestFirstSelectFlag = new BitFlag(1024, true);
			ClientData.m_ExtLife.InitPram();
			ClientData.m_ExtAttack.InitPram();
			ClientData.m_ExtHeal.InitPram();
			ClientData.m_ExtFriendPt.InitPram();
			if (ClientData.m_PlayerUnits != null) ClientData.m_PlayerUnits.Clear();
			ClientData.m_UnitParty.Clear();
			ClientData.m_PartyInfo = null;
			UIMenuCtrl.m_CloseMenuCount = 0;
			UIMenuCtrl.m_OpenMenuCount = 0;
			UIMenuCtrl.m_Initialized = false;
		}

		public void Dispose()
		{
			EngineHost.Reset();
			Server.Dispose();
			foreach (string dir in new[] { DataDir, DataDir + "-server" })
			{
				try { Directory.Delete(dir, true); } catch (IOException) { } catch (UnauthorizedAccessException) { }
			}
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

		/// <summary>The text of the label PATH on screen, as the step read:PATH prints it ("[player] PATH: text").</summary>
		public string Read(string path)
		{
			string line = "[player] " + path + ": ", log = Logged(() => Play("read:" + path));
			return log.Substring(log.IndexOf(line) + line.Length).Split('\n')[0].TrimEnd('\r');
		}

		/// <summary>The game's log (the console's lines) while play() runs.</summary>
		public static string Logged(Action play)
		{
			StringWriter log = new StringWriter();
			TextWriter console = Console.Out;
			Console.SetOut(log);
			try
			{
				play();
			}
			finally
			{
				Console.SetOut(console);
			}
			return log.ToString();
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

		// The lessons' steps: the tutorial's OK (its dialog), and a drag through the battle's eight panels (the top row from
		// the right, then the bottom row from the left), which chains every panel a lesson lets the party take.
		const string DT = "click:Dialog_tutorial(Clone)/ButtonOK";
		const string SN = "560;216;400;216;240;216;80;216;80;72;240;72;400;72;560;72";
		const string QuestRow = "click:000,wait:30,click:000/A,wait:30,click:m_BtnGoQuestTrans/Button,scene:Main";

		/// <summary>
		/// The README's new-player tutorial after the first run, by input, from a later start of the title: the login
		/// bonus, talk 20000 and the quest list's lesson 80001 (row 000, the helper row 000, the party's confirm), its battle
		/// and result (a new unit shown, the first clear's reward), talk 20001 and the unit evolve lesson (the unit tab,
		/// evolution, the starter at its last level, the route dialog, the lesson's book, Go, the evolved unit's show and
		/// detail), talk 20002 and lesson 80002 (the souls and the helper's skill), talk 20003 and lesson 80005 (life and
		/// healing; its first clear opens the accessories), talk 20004 and the no-loop question (OK), talk 20005 and the rare
		/// gacha (the gacha tab, the rare draw, its show and detail), the main menu's guides, the world map's field, the
		/// field map's guide, the tutorial's last page (notify_tutorial_progress 13), the main menu with the tutorial done.
		/// The battles' steps wait fixed frames: the lessons' dialogs come at set turns.
		/// </summary>
		public const string Tutorial = "wait:60,tap,scene:MainMenu,click:m_UILoginBonusDialog/ButtonOK,click:DialogButton1/ButtonOK,"
			// talk 20000, lesson 80001 (moves, a chain, the soul skill's panels, the boss)
			+ "wait:60,tap,wait:30,tap,wait:60," + QuestRow + ","
			+ "wait:100,tap:240;216,wait:80,tap:240;72,wait:80,tap:560;216,wait:80,tap:240;216,wait:80,tap:80;216,wait:150," + DT + ",wait:40,drag:560;216;560;72,wait:150,tap:80;72,wait:200," + DT + ",wait:40,drag:" + SN + ",wait:150," + DT + ",wait:40," + DT + ",wait:150," + DT + ",wait:40,drag:" + SN + ",wait:150,tap:560;216,wait:80,tap:560;216,wait:80,tap:560;216,wait:80,tap:560;216,wait:150," + DT + ",wait:40,drag:" + SN + ",wait:150," + DT + ",wait:40," + DT + ",wait:60,click:DialogButton1/ButtonOK" + ","
			+ "scene:MainMenu,taps:m_Bg,click:m_Bg,taps:m_DialogReward/ButtonOK,click:m_DialogReward/ButtonOK,"
			// talk 20001, the unit evolve lesson
			+ "wait:100,tap,wait:100,click:m_TabColliders1,wait:160,click:Button_03,wait:150,click:DialogGuidChara/ButtonOK,wait:60,"
			+ "click:m_UnitList/m_Default/000,wait:60,click:Button_sele_fav,wait:60,click:m_EvoRootSelectDialog/ButtonSelect,wait:100,"
			+ "click:DialogGuidChara/ButtonOK,wait:60,click:m_BtnGo,taps:m_Bg,click:m_Bg,wait:100,click:DialogGuidChara/ButtonOK,"
			// talk 20002, lesson 80002 (the souls, the helper's skill)
			+ "wait:100,tap,wait:100,tap,wait:60," + QuestRow + ","
			+ "wait:100," + DT + ",wait:40,tap:80;72,wait:80,tap:560;216,wait:150," + DT + ",wait:40," + DT + ",wait:40,click:UIIconManager/m_CharaIcon_43,wait:40,click:ActiveSkillManager/Dialog/ButtonOK,wait:200," + DT + ",wait:150," + DT + ",wait:40," + DT + ",wait:40,tap:560;216,wait:80,tap:560;216,wait:80,tap:560;216,wait:80,tap:560;216,wait:80,tap:560;216,wait:80,tap:560;216,wait:80,tap:560;216,wait:80,tap:560;216,wait:150," + DT + ",wait:40,click:UIIconManager/m_CharaIcon_43,wait:40,click:ActiveSkillManager/Dialog/ButtonOK,wait:200,click:DialogButton1/ButtonOK" + ","
			+ "scene:MainMenu,taps:m_DialogReward/ButtonOK,click:m_DialogReward/ButtonOK,"
			// talk 20003, lesson 80005 (life, healing), the accessories' dialog
			+ "wait:100,tap,wait:100,tap,wait:60," + QuestRow + ","
			+ "wait:100," + DT + ",wait:40," + DT + ",wait:40,tap:80;72,wait:100," + DT + ",wait:40,tap:560;72,wait:80,tap:560;72,wait:80,tap:560;216,wait:80,tap:560;72,wait:150,drag:240;216;80;72,wait:150," + DT + ",wait:40," + DT + ",wait:40,tap:560;216,wait:80,tap:560;216,wait:80,tap:560;216,wait:80,tap:560;216,wait:80,tap:560;216,wait:80,tap:560;216,wait:150,drag:560;216;400;216;240;216;80;216,wait:150,drag:" + SN + ",wait:150," + DT + ",wait:40,drag:80;72;240;72;400;72;560;72,wait:150," + DT + ",wait:60,click:DialogButton1/ButtonOK" + ","
			+ "scene:MainMenu,taps:m_DialogReward/ButtonOK,click:m_DialogReward/ButtonOK,wait:60,click:DialogButton1/ButtonOK,"
			// talk 20004, the no-loop question, talk 20005, the rare gacha
			+ "wait:100,tap,wait:100,click:DialogButton2/ButtonOK,wait:100,tap,wait:100,click:m_TabColliders3,wait:100,"
			+ "click:m_ButtonOriginal_05,wait:60,click:DialogButton1T3/ButtonOK,taps:m_Bg,click:m_Bg,"
			// the guides, the world map, the field map, the tutorial's last page
			+ "wait:100,3*click:DialogGuidChara/ButtonOK+wait:60,click:FieldIcon_00_1,wait:100,click:DialogGuidChara/ButtonOK,"
			+ "scene:Tutorial,click:m_FirstMsgDialog/ButtonOK,scene:MainMenu";

		/// <summary>
		/// A new player past the new-player tutorial, as a user gets there: the first run by input, the rest of the
		/// tutorial by input (Tutorial) from a later start, then a start of the title into the main menu (the day's login
		/// bonus closed), ready for a change. Gives the user id.
		/// </summary>
		public uint NewPlayer()
		{
			Play(FirstRun, 9000);
			RunUntil(() => TakeServerLog().Contains("clear_quest3 1000"), "the first run's clear_quest3");
			Restart();
			Play(Tutorial, 20000);
			RunUntil(() => MainMenu.Instance != null && MainMenu.curTutoFlow_New == GlobalDefines.E_TUTO_NEW_500.COMPLEAT && ComManager.IsEnd(), "the tutorial's end");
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
