// Stand-in for the game's server (not rebuilt): the console host. The port comes from the first argument or the
// setting GAME_SERVER_PORT (0 or absent: a free port); the server listens on 127.0.0.1 and prints its base URL, which
// is the value for the client's GAME_SERVER_URL. It runs until Ctrl+C or the end of the process.
using System;
using System.Threading;

namespace GameServer
{
	public static class Program
	{
		public static int Main(string[] args)
		{
			string text = args.Length > 0 ? args[0] : Environment.GetEnvironmentVariable("GAME_SERVER_PORT");
			int port = 0;
			if (!string.IsNullOrEmpty(text) && (!int.TryParse(text, out port) || port < 0 || port > 65535))
			{
				Console.Error.WriteLine("GameServer: not a port: " + text);
				return 2;
			}
			ManualResetEventSlim stop = new ManualResetEventSlim(false);
			using (Server server = Server.Start(port))
			{
				server.Log = line => Console.WriteLine(line);
				Console.CancelKeyPress += (s, e) => { e.Cancel = true; stop.Set(); };
				AppDomain.CurrentDomain.ProcessExit += (s, e) => stop.Set();
				Console.WriteLine(server.BaseUrl);
				stop.Wait();
			}
			return 0;
		}
	}
}
