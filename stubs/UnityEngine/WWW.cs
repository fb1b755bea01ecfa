// Stand-in for the Unity engine: WWW and WWWForm, sending real HTTP with System.Net.Http (GET, or POST when there is
// post data). Setting GAME_SERVER_URL (e.g. http://127.0.0.1:5123): the scheme, host and port of every URL are
// replaced by it, path and query kept. A request whose host is not this machine is not sent and ends with the error
// "no network". Responses are handed over as received (a gzip body stays compressed; no redirects, no proxy).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class WWW : IDisposable
	{
		static readonly HttpClient s_Client = new HttpClient(new SocketsHttpHandler
		{
			AutomaticDecompression = DecompressionMethods.None,
			AllowAutoRedirect = false,
			UseProxy = false,
			UseCookies = false,
		});

		static readonly List<WWW> s_InFlight = new List<WWW>();

		readonly CancellationTokenSource m_Cancel = new CancellationTokenSource();
		readonly Task m_Task;
		volatile bool m_Done;
		byte[] m_Bytes;
		string m_Error;
		readonly Dictionary<string, string> m_ResponseHeaders = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
		Texture2D m_Texture;
		AssetBundle m_AssetBundle;

		public WWW(string url) : this(url, null, null) { }

		public WWW(string url, byte[] postData, Hashtable headers)
		{
			List<KeyValuePair<string, string>> sent = new List<KeyValuePair<string, string>>();
			if (headers != null)
			{
				foreach (DictionaryEntry e in headers) sent.Add(new KeyValuePair<string, string>(e.Key.ToString(), e.Value == null ? "" : e.Value.ToString()));
			}
			lock (s_InFlight) s_InFlight.Add(this);
			CancellationToken token = m_Cancel.Token;
			m_Task = Task.Run(() => Fetch(url, postData, sent, token));
		}

		/// <summary>
		/// The version is ignored and nothing is cached in this stub, so every call downloads
		/// again. Unity keeps the downloaded asset bundle in its cache under that version.
		/// </summary>
		public static WWW LoadFromCacheOrDownload(string url, int version) { return new WWW(url); }

		public bool isDone { get { return m_Done; } }
		public string error { get { return m_Done ? m_Error : null; } }
		public byte[] bytes { get { return m_Done ? m_Bytes ?? new byte[0] : null; } }
		public string text { get { byte[] b = bytes; return b == null ? "" : Encoding.UTF8.GetString(b); } }

		public Dictionary<string, string> responseHeaders
		{
			get { return m_Done ? m_ResponseHeaders : new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase); }
		}

		public Texture2D texture
		{
			get
			{
				if (!m_Done) return new Texture2D(2, 2);
				if (m_Texture == null)
				{
					m_Texture = new Texture2D(2, 2);
					if (m_Bytes != null) m_Texture.LoadImage(m_Bytes);
				}
				return m_Texture;
			}
		}

		public AssetBundle assetBundle
		{
			get
			{
				if (!m_Done || m_Error != null) return null;
				if (m_AssetBundle == null) m_AssetBundle = new AssetBundle(m_Bytes);
				return m_AssetBundle;
			}
		}

		public void Dispose() { m_Cancel.Cancel(); }

		async Task Fetch(string url, byte[] postData, List<KeyValuePair<string, string>> headers, CancellationToken token)
		{
			try
			{
				string refusal;
				Uri uri = Map(url, out refusal);
				if (uri == null)
				{
					m_Error = refusal;
				}
				else if (uri.IsFile)
				{
					m_Bytes = File.ReadAllBytes(uri.LocalPath);
				}
				else
				{
					using (HttpRequestMessage request = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, uri))
					{
						string contentType = null;
						if (postData != null)
						{
							request.Content = new ByteArrayContent(postData);
							contentType = "application/x-www-form-urlencoded";
						}
						foreach (KeyValuePair<string, string> h in headers)
						{
							if (string.Equals(h.Key, "Content-Type", StringComparison.OrdinalIgnoreCase)) contentType = h.Value;
							else if (!request.Headers.TryAddWithoutValidation(h.Key, h.Value) && request.Content != null) request.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
						}
						if (contentType != null && request.Content != null) request.Content.Headers.TryAddWithoutValidation("Content-Type", contentType);
						using (HttpResponseMessage response = await s_Client.SendAsync(request, token).ConfigureAwait(false))
						{
							m_Bytes = await response.Content.ReadAsByteArrayAsync(token).ConfigureAwait(false);
							m_ResponseHeaders["STATUS"] = "HTTP/" + response.Version + " " + (int)response.StatusCode + " " + response.ReasonPhrase;
							foreach (KeyValuePair<string, IEnumerable<string>> h in response.Headers) m_ResponseHeaders[h.Key] = string.Join(", ", h.Value);
							foreach (KeyValuePair<string, IEnumerable<string>> h in response.Content.Headers) m_ResponseHeaders[h.Key] = string.Join(", ", h.Value);
							if (!response.IsSuccessStatusCode) m_Error = (int)response.StatusCode + " " + response.ReasonPhrase;
						}
					}
				}
			}
			catch (OperationCanceledException) when (token.IsCancellationRequested)
			{
				m_Error = "aborted";
			}
			catch (Exception e)
			{
				m_Error = e.Message;
			}
			finally
			{
				m_Done = true;
				lock (s_InFlight) s_InFlight.Remove(this);
			}
		}

		static Uri Map(string url, out string error)
		{
			error = null;
			Uri uri;
			if (!Uri.TryCreate(url, UriKind.Absolute, out uri))
			{
				error = "malformed URL: " + url;
				return null;
			}
			if (uri.IsFile) return uri;
			string server = Environment.GetEnvironmentVariable("GAME_SERVER_URL");
			if (!string.IsNullOrEmpty(server))
			{
				Uri b;
				if (!Uri.TryCreate(server, UriKind.Absolute, out b))
				{
					error = "GAME_SERVER_URL is not a URL: " + server;
					return null;
				}
				uri = new UriBuilder(uri) { Scheme = b.Scheme, Host = b.Host, Port = b.Port }.Uri;
			}
			if (!uri.IsLoopback)
			{
				error = "no network";
				return null;
			}
			return uri;
		}

		// Used by EngineHost.RunFrame: wait (up to the given real time) until one request on its way has ended.
		internal static void WaitForAny(float seconds)
		{
			Task[] tasks;
			lock (s_InFlight)
			{
				tasks = new Task[s_InFlight.Count];
				for (int i = 0; i < tasks.Length; i++) tasks[i] = s_InFlight[i].m_Task;
			}
			if (tasks.Length > 0) Task.WaitAny(tasks, (int)(seconds * 1000f));
		}

		internal static void AbandonAll()
		{
			lock (s_InFlight)
			{
				foreach (WWW w in s_InFlight) w.m_Cancel.Cancel();
				s_InFlight.Clear();
			}
		}
	}

	public class WWWForm
	{
		readonly List<string> m_Names = new List<string>();
		readonly List<byte[]> m_Values = new List<byte[]>();

		public void AddField(string fieldName, string value)
		{
			m_Names.Add(fieldName);
			m_Values.Add(Encoding.UTF8.GetBytes(value ?? ""));
		}

		public void AddField(string fieldName, int i) { AddField(fieldName, i.ToString(System.Globalization.CultureInfo.InvariantCulture)); }

		public Hashtable headers
		{
			get
			{
				Hashtable h = new Hashtable();
				h["Content-Type"] = "application/x-www-form-urlencoded";
				return h;
			}
		}

		public byte[] data
		{
			get
			{
				MemoryStream s = new MemoryStream();
				for (int i = 0; i < m_Names.Count; i++)
				{
					if (i > 0) s.WriteByte((byte)'&');
					byte[] name = Encoding.UTF8.GetBytes(m_Names[i]);
					Write(s, WebUtility.UrlEncodeToBytes(name, 0, name.Length));
					s.WriteByte((byte)'=');
					Write(s, WebUtility.UrlEncodeToBytes(m_Values[i], 0, m_Values[i].Length));
				}
				return s.ToArray();
			}
		}

		static void Write(Stream s, byte[] b) { s.Write(b, 0, b.Length); }
	}
}
