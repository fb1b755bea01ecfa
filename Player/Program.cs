// The start: does the engine's part and no more. It names the scenes and builds them when the game loads them
// (SceneContent), loads the first scene and runs frames until the game quits or the frame limit, acting for the
// player from the input list (PlayerInput). The game's log goes to the console.
//   Player [--frames N] [--input "step,step,..."]
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

namespace Player
{
	public static class Program
	{
		public static int Main(string[] args)
		{
			int frames = 3000;
			string input = "";
			for (int i = 0; i + 1 < args.Length; i += 2)
			{
				if (args[i] == "--frames") frames = int.Parse(args[i + 1], CultureInfo.InvariantCulture);
				else if (args[i] == "--input") input = args[i + 1];
				else
				{
					Console.Error.WriteLine("usage: Player [--frames N] [--input \"step,step,...\"]");
					return 2;
				}
			}
			PlayerInput player;
			try
			{
				player = new PlayerInput(input);
			}
			catch (ArgumentException e)
			{
				Console.Error.WriteLine(e.Message);
				return 2;
			}
			EngineHost.Scenes = SceneContent.Scenes;
			EngineHost.SceneLoader = SceneContent.Load;
			EngineHost.PrefabLoader = SceneContent.LoadPrefab;
			EngineHost.ExecutionOrder = SceneContent.ExecutionOrder;
			Application.LoadLevel(0);
			int frame = 0;
			while (!EngineHost.QuitRequested && frame < frames)
			{
				player.Step(frame);
				EngineHost.RunFrame();
				frame++;
			}
			EngineHost.ApplicationQuit();

			Console.WriteLine("[player] " + (EngineHost.QuitRequested ? "quit" : "frame limit") + " after " + frame + " frames in scene " + Application.loadedLevelName
				+ (player.Pending != null ? "; input not done: " + player.Pending : ""));
			Console.WriteLine("[player] ClientData: user " + ClientData.m_ComPlayerData.user_id + " \"" + ClientData.m_ComPlayerData.user_name + "\" rank "
				+ ClientData.m_ComPlayerData.rank + ", units " + Count(ClientData.m_PlayerUnits) + ", friends " + Count(ClientData.m_Friends)
				+ ", presents " + Count(ClientData.m_Presents) + ", unit masters " + Count(ClientData.m_UnitMaster) + ", quest masters "
				+ Count(ClientData.m_QuestMaster) + ", login " + (ClientData.m_PlayerLogin != null ? "day " + ClientData.m_PlayerLogin.login_days : "none"));
			Dictionary<string, int> seen = new Dictionary<string, int>();
			List<string> order = new List<string>();
			foreach (Exception e in EngineHost.Exceptions)
			{
				string at = e.StackTrace == null ? "" : e.StackTrace.Split('\n')[0].Trim();
				string key = e.GetType().Name + ": " + e.Message + " " + at;
				if (!seen.ContainsKey(key))
				{
					seen[key] = 0;
					order.Add(key);
				}
				seen[key]++;
			}
			Console.WriteLine("[player] exceptions: " + EngineHost.Exceptions.Count);
			foreach (string key in order) Console.WriteLine("  " + seen[key] + " x " + key);
			return 0;
		}

		static string Count(System.Collections.ICollection c) { return c == null ? "none" : c.Count.ToString(CultureInfo.InvariantCulture); }
	}
}
