// Stand-in for the game's server (not rebuilt): the HTTP side. HttpListener on 127.0.0.1; serves by path only:
// /rtd/<ver>/api/<name>.php (form field "request" = JSON, cookie RTDSESSID) answered as gzip-compressed JSON with the
// RTDSESSID header, the com_text JSON, a blank PNG for any image (of the size its file name ends in, as in
// banner_640x120.png, else 1x1), the title banner's touch count (banner/analyze), and an empty file for asset bundles
// under /rtd/dlc/.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

namespace GameServer
{
	public sealed class Server : IDisposable
	{
		static readonly Regex ApiPath = new Regex(@"^/rtd/[^/]+/api/([A-Za-z0-9_]+)\.php$");

		readonly HttpListener m_Listener;
		readonly Game m_Game;
		volatile bool m_Stopped;

		/// <summary>Base address, e.g. http://127.0.0.1:5123 (the value for the client's GAME_SERVER_URL).</summary>
		public string BaseUrl { get; private set; }
		public int Port { get; private set; }
		/// <summary>Gets one line per request (endpoint and result code) when set.</summary>
		public Action<string> Log { get; set; }

		Server(HttpListener listener, int port, Game game)
		{
			m_Listener = listener;
			m_Game = game;
			Port = port;
			BaseUrl = "http://127.0.0.1:" + port;
		}

		/// <summary>
		/// Starts listening on 127.0.0.1:port (0: a free port). dataDir is the folder of the data files (default: the
		/// "data" folder beside the program).
		/// </summary>
		public static Server Start(int port = 0, string dataDir = null)
		{
			Game game = new Game(new GameData(dataDir ?? Path.Combine(AppContext.BaseDirectory, "data")));
			for (int attempt = 0; ; attempt++)
			{
				int p = port != 0 ? port : FreePort();
				HttpListener listener = new HttpListener();
				listener.Prefixes.Add("http://127.0.0.1:" + p + "/");
				try
				{
					listener.Start();
				}
				catch (HttpListenerException)
				{
					listener.Close();
					if (port != 0 || attempt >= 10) throw;
					continue;
				}
				Server server = new Server(listener, p, game);
				Task.Run(server.Loop);
				return server;
			}
		}

		static int FreePort()
		{
			TcpListener l = new TcpListener(IPAddress.Loopback, 0);
			l.Start();
			int p = ((IPEndPoint)l.LocalEndpoint).Port;
			l.Stop();
			return p;
		}

		public void Dispose()
		{
			if (m_Stopped) return;
			m_Stopped = true;
			try { m_Listener.Stop(); m_Listener.Close(); } catch (ObjectDisposedException) { }
		}

		async Task Loop()
		{
			while (!m_Stopped)
			{
				HttpListenerContext ctx;
				try
				{
					ctx = await m_Listener.GetContextAsync().ConfigureAwait(false);
				}
				catch (Exception) when (m_Stopped)
				{
					return;
				}
				catch (HttpListenerException)
				{
					continue;
				}
				_ = Task.Run(() => Handle(ctx));
			}
		}

		void Handle(HttpListenerContext ctx)
		{
			HttpListenerResponse res = ctx.Response;
			try
			{
				string path = ctx.Request.Url.AbsolutePath;
				Match m = ApiPath.Match(path);
				if (m.Success)
				{
					HandleApi(ctx, m.Groups[1].Value);
				}
				else if (path.EndsWith(".json", StringComparison.OrdinalIgnoreCase) && Path.GetFileName(path).StartsWith("com_text", StringComparison.OrdinalIgnoreCase))
				{
					Send(res, m_Game.Data.ComTextBytes, "application/json");
				}
				else if (IsImage(path))
				{
					Send(res, Png.For(path), "image/png");
				}
				else if (path.EndsWith("/banner/analyze", StringComparison.Ordinal))
				{
					// The title banner's touch count: who touched it and whether it opened the app (goto 1) or the store (0).
					Dictionary<string, string> query = ReadForm(ctx.Request);
					Log?.Invoke("banner_analyze user " + query.GetValueOrDefault("user_id") + " goto " + query.GetValueOrDefault("goto"));
					Send(res, new byte[0], "text/plain");
				}
				else if (path.StartsWith("/rtd/dlc/", StringComparison.Ordinal))
				{
					Send(res, m_Game.Data.Dlc(path), "application/octet-stream");
				}
				else
				{
					res.StatusCode = 404;
					Send(res, Encoding.UTF8.GetBytes("not found"), "text/plain");
				}
			}
			catch (Exception e)
			{
				try
				{
					res.StatusCode = 500;
					Send(res, Encoding.UTF8.GetBytes(e.Message), "text/plain");
				}
				catch (Exception) { }
				Log?.Invoke("error " + ctx.Request.Url.AbsolutePath + ": " + e);
			}
		}

		static bool IsImage(string path)
		{
			string ext = Path.GetExtension(path).ToLowerInvariant();
			return ext == ".png" || ext == ".jpg" || ext == ".jpeg";
		}

		void HandleApi(HttpListenerContext ctx, string name)
		{
			Dictionary<string, string> form = ReadForm(ctx.Request);
			string text;
			JsonObject request = null;
			if (form.TryGetValue("request", out text))
			{
				try { request = JsonNode.Parse(text) as JsonObject; } catch (Exception) { request = null; }
			}
			Cookie cookie = ctx.Request.Cookies["RTDSESSID"];
			string session = cookie != null ? cookie.Value : null;
			string sessionOut;
			JsonObject reply = m_Game.Api(name, request, session, out sessionOut);
			Log?.Invoke(name + " " + ((int)reply["code"]).ToString("X4"));
			if (sessionOut != null)
			{
				ctx.Response.Headers["RTDSESSID"] = sessionOut;
			}
			Send(ctx.Response, Gzip(Encoding.UTF8.GetBytes(reply.ToJsonString())), "application/json");
		}

		static Dictionary<string, string> ReadForm(HttpListenerRequest req)
		{
			Dictionary<string, string> form = new Dictionary<string, string>();
			AddPairs(form, req.Url.Query.TrimStart('?'));
			if (req.HasEntityBody)
			{
				using (StreamReader r = new StreamReader(req.InputStream, Encoding.UTF8))
				{
					AddPairs(form, r.ReadToEnd());
				}
			}
			return form;
		}

		static void AddPairs(Dictionary<string, string> form, string text)
		{
			foreach (string pair in text.Split('&'))
			{
				if (pair.Length == 0) continue;
				int eq = pair.IndexOf('=');
				string key = WebUtility.UrlDecode(eq < 0 ? pair : pair.Substring(0, eq));
				form[key] = eq < 0 ? "" : WebUtility.UrlDecode(pair.Substring(eq + 1));
			}
		}

		static byte[] Gzip(byte[] data)
		{
			using (MemoryStream output = new MemoryStream())
			{
				using (GZipStream gzip = new GZipStream(output, CompressionLevel.Fastest))
				{
					gzip.Write(data, 0, data.Length);
				}
				return output.ToArray();
			}
		}

		static void Send(HttpListenerResponse res, byte[] body, string contentType)
		{
			res.ContentType = contentType;
			res.ContentLength64 = body.Length;
			res.OutputStream.Write(body, 0, body.Length);
			res.OutputStream.Close();
		}
	}

	/// <summary>Transparent PNGs, the placeholders for the images the client downloads.</summary>
	static class Png
	{
		static readonly Regex SizedName = new Regex(@"_(\d{1,4})x(\d{1,4})\.png$", RegexOptions.IgnoreCase);
		const int MaxSide = 2048;

		public static readonly byte[] Blank = Convert.FromBase64String(
			"iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mNkYPhfDwAChwGA60e6kgAAAABJRU5ErkJggg==");

		/// <summary>The image for a path: of the size its file name ends in ("_640x120.png"), else 1x1.</summary>
		public static byte[] For(string path)
		{
			Match m = SizedName.Match(Path.GetFileName(path));
			if (!m.Success) return Blank;
			int width = int.Parse(m.Groups[1].Value), height = int.Parse(m.Groups[2].Value);
			if (width < 1 || height < 1 || width > MaxSide || height > MaxSide) return Blank;
			return Make(width, height);
		}

		static byte[] Make(int width, int height)
		{
			// 8-bit RGBA rows, each a filter byte (0) and zeroed pixels.
			byte[] rows = new byte[(width * 4 + 1) * height];
			byte[] packed;
			using (MemoryStream z = new MemoryStream())
			{
				using (ZLibStream zs = new ZLibStream(z, CompressionLevel.Fastest, true))
				{
					zs.Write(rows, 0, rows.Length);
				}
				packed = z.ToArray();
			}
			byte[] header = new byte[13];
			BigEndian(header, 0, (uint)width);
			BigEndian(header, 4, (uint)height);
			header[8] = 8;
			header[9] = 6;
			using (MemoryStream png = new MemoryStream())
			{
				png.Write(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G', 13, 10, 26, 10 }, 0, 8);
				Chunk(png, "IHDR", header);
				Chunk(png, "IDAT", packed);
				Chunk(png, "IEND", new byte[0]);
				return png.ToArray();
			}
		}

		static void Chunk(MemoryStream png, string type, byte[] data)
		{
			byte[] word = new byte[4];
			BigEndian(word, 0, (uint)data.Length);
			png.Write(word, 0, 4);
			byte[] body = new byte[4 + data.Length];
			Encoding.ASCII.GetBytes(type, 0, 4, body, 0);
			Array.Copy(data, 0, body, 4, data.Length);
			png.Write(body, 0, body.Length);
			BigEndian(word, 0, Crc32(body));
			png.Write(word, 0, 4);
		}

		static void BigEndian(byte[] b, int at, uint v)
		{
			b[at] = (byte)(v >> 24);
			b[at + 1] = (byte)(v >> 16);
			b[at + 2] = (byte)(v >> 8);
			b[at + 3] = (byte)v;
		}

		static uint Crc32(byte[] data)
		{
			uint crc = 0xFFFFFFFF;
			foreach (byte b in data)
			{
				crc ^= b;
				for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320u : crc >> 1;
			}
			return ~crc;
		}
	}
}
