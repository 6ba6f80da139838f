// Stand-in for the game's server: HTTP on 127.0.0.1 (API under /api/, blank files under /asset/ and /event/).
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Threading;

public static class GameServerHost
{
	/// <summary>The run's state, fresh at each Start. Lock it while reading it from another thread.</summary>
	public static GameState State { get; private set; }

	/// <summary>The server's clock (play point recovery, daily limits, login bonus, token expiry).</summary>
	public static Func<DateTimeOffset> Clock = () => DateTimeOffset.UtcNow;

	/// <summary>The API routes asked for, in order (lock State while reading).</summary>
	public static readonly List<string> Requests = new List<string>();

	static readonly object gate = new object();
	static HttpListener listener;
	static string baseUrl;
	static readonly JsonSerializerOptions options = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
	/// <summary>The blank file: a 1x1 transparent PNG.</summary>
	static readonly byte[] blank = Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mNkYPhfDwAChwGA60e6kgAAAABJRU5ErkJggg==");

	/// <summary>Serves on 127.0.0.1:port (a free port when 0) and returns "http://127.0.0.1:PORT/". Already running: its address.</summary>
	public static string Start(int port = 0)
	{
		lock (gate)
		{
			if (listener != null)
			{
				return baseUrl;
			}
			State = new GameState(Master.Load(Path.Combine(AppContext.BaseDirectory, "master.json")));
			for (int attempt = 0; ; attempt++)
			{
				int p = port != 0 ? port : FreePort();
				HttpListener l = new HttpListener();
				l.Prefixes.Add("http://127.0.0.1:" + p + "/");
				try
				{
					l.Start();
				}
				catch (HttpListenerException)
				{
					// A free port can be taken between the probe and the bind: try another.
					if (port != 0 || attempt >= 5) throw;
					continue;
				}
				listener = l;
				baseUrl = "http://127.0.0.1:" + p + "/";
				break;
			}
			HttpListener current = listener;
			new Thread(() => Serve(current)) { IsBackground = true, Name = "GameServer" }.Start();
			return baseUrl;
		}
	}

	public static void Stop()
	{
		lock (gate)
		{
			if (listener == null)
			{
				return;
			}
			listener.Close();
			listener = null;
		}
	}

	static int FreePort()
	{
		TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
		probe.Start();
		int port = ((IPEndPoint)probe.LocalEndpoint).Port;
		probe.Stop();
		return port;
	}

	/// <summary>One request at a time, in arrival order.</summary>
	static void Serve(HttpListener l)
	{
		while (true)
		{
			HttpListenerContext ctx;
			try
			{
				ctx = l.GetContext();
			}
			catch (Exception e) when (e is HttpListenerException || e is ObjectDisposedException || e is InvalidOperationException)
			{
				return;
			}
			try
			{
				Handle(ctx);
			}
			catch (Exception e)
			{
				Console.Error.WriteLine("GameServer: " + ctx.Request.Url.AbsolutePath + ": " + e);
				try { Write(ctx, 500, "text/plain", Encoding.UTF8.GetBytes("Internal Server Error")); } catch (Exception) { }
			}
		}
	}

	static void Handle(HttpListenerContext ctx)
	{
		string path = ctx.Request.Url.AbsolutePath;
		if (path.StartsWith("/asset/") || path.StartsWith("/event/"))
		{
			Write(ctx, 200, "image/png", blank);
			return;
		}
		if (!path.StartsWith("/api/"))
		{
			Write(ctx, 404, "text/plain", Encoding.UTF8.GetBytes("Not Found"));
			return;
		}
		string body;
		using (StreamReader reader = new StreamReader(ctx.Request.InputStream, Encoding.UTF8))
		{
			body = reader.ReadToEnd();
		}
		Reply reply;
		lock (State)
		{
			Requests.Add(path.Substring(5).Trim('/'));
			reply = Api.Handle(State, Requests[Requests.Count - 1], ParseForm(body), baseUrl);
		}
		Write(ctx, reply.Code, "application/json; charset=utf-8", Encoding.UTF8.GetBytes(reply.Body.ToJsonString(options)));
	}

	/// <summary>application/x-www-form-urlencoded. A field sent twice (login's player_id, a replayed login_token) keeps its first value.</summary>
	static Dictionary<string, string> ParseForm(string body)
	{
		Dictionary<string, string> form = new Dictionary<string, string>();
		foreach (string pair in body.Split('&', StringSplitOptions.RemoveEmptyEntries))
		{
			int i = pair.IndexOf('=');
			form.TryAdd(Decode(i < 0 ? pair : pair.Substring(0, i)), i < 0 ? "" : Decode(pair.Substring(i + 1)));
		}
		return form;
	}

	static string Decode(string s)
	{
		return Uri.UnescapeDataString(s.Replace('+', ' '));
	}

	static void Write(HttpListenerContext ctx, int code, string type, byte[] bytes)
	{
		ctx.Response.StatusCode = code;
		ctx.Response.ContentType = type;
		ctx.Response.ContentLength64 = bytes.Length;
		ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
		ctx.Response.Close();
	}
}
