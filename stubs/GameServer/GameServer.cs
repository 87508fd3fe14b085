// Stand-in for the game's REST server: answers each endpoint with the game's envelope
// {"response":{"head":{"status":0},"body":...}} and a body read from a data file named after the path.
// Any other path (not under /api/ or /debug/) is the asset host: a blank asset bundle, whose body names the engine type
// of its asset for the path's folder (data/assets.json), or is empty.
// It holds no game rules. Bound to 127.0.0.1 on the port given by GAME_SERVER_PORT (default 8300).
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;

namespace Jalriren.GameServer
{
	public class GameServerStandIn : IDisposable
	{
		public const int DefaultPort = 8300;
		// data folders, searched in order (a test may put its own folder first)
		public readonly List<string> dataDirs = new List<string>();
		// every request received: "METHOD /path body"
		public readonly List<string> requests = new List<string>();
		public int port { get; private set; }
		HttpListener listener;

		public static int PortFromSetting()
		{
			string s = Environment.GetEnvironmentVariable("GAME_SERVER_PORT");
			return string.IsNullOrEmpty(s) ? DefaultPort : int.Parse(s);
		}

		public static string DefaultDataDir()
		{
			return Path.Combine(AppContext.BaseDirectory, "data");
		}

		public GameServerStandIn Start(int port)
		{
			this.port = port;
			if (!dataDirs.Contains(DefaultDataDir())) dataDirs.Add(DefaultDataDir());   // the shared answers after a run's own
			listener = new HttpListener();
			listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
			listener.Start();
			new Thread(Serve) { IsBackground = true }.Start();
			return this;
		}

		void Serve()
		{
			while (listener != null && listener.IsListening) {
				HttpListenerContext ctx;
				try { ctx = listener.GetContext(); } catch { return; }
				try { Answer(ctx); } catch (Exception e) { Console.Error.WriteLine(e); }
			}
		}

		void Answer(HttpListenerContext ctx)
		{
			string method = ctx.Request.HttpMethod;
			string path = ctx.Request.Url.AbsolutePath.TrimStart('/');
			string body = new StreamReader(ctx.Request.InputStream, Encoding.UTF8).ReadToEnd();
			lock (requests) requests.Add(method + " /" + path + (body.Length > 0 ? " " + body : ""));
			Console.WriteLine("[GameServer] " + method + " /" + path);
			string file = Find(path, method);
			string text;
			int code = 200;
			if (!path.StartsWith("api/") && !path.StartsWith("debug/")) {
				text = AssetType(path);
			} else if (file == null) {
				code = 404;
				text = "{\"response\":{\"head\":{\"status\":2,\"message\":\"not found: /" + path + "\"},\"body\":{}}}";
			} else {
				text = Expand(File.ReadAllText(file, Encoding.UTF8).Trim());
				if (!text.StartsWith("{\"response\"")) text = "{\"response\":{\"head\":{\"status\":0},\"body\":" + text + "}}";
			}
			byte[] bytes = Encoding.UTF8.GetBytes(text);
			ctx.Response.StatusCode = code;
			ctx.Response.ContentType = "application/json; charset=utf-8";
			ctx.Response.ContentLength64 = bytes.Length;
			ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
			ctx.Response.Close();
		}

		// a data file may name a setting as ${NAME}: from 'settings', else the environment (FAYE_URL defaults to the local Faye server)
		public readonly Dictionary<string, string> settings = new Dictionary<string, string>();
		string Expand(string text)
		{
			return System.Text.RegularExpressions.Regex.Replace(text, @"\$\{(\w+)\}", m => {
				string name = m.Groups[1].Value, value;
				if (settings.TryGetValue(name, out value)) return value;
				value = Environment.GetEnvironmentVariable(name);
				if (value == null && name == "FAYE_URL") value = "http://127.0.0.1:" + (Environment.GetEnvironmentVariable("FAYE_PORT") ?? "8301") + "/faye";
				return value ?? "";
			});
		}

		// a blank asset bundle's body: the engine type of its asset, named for the path's folder in data/assets.json (else empty)
		string AssetType(string path)
		{
			foreach (string dir in dataDirs) {
				string file = Path.Combine(dir, "assets.json");
				if (!File.Exists(file)) continue;
				using var doc = System.Text.Json.JsonDocument.Parse(File.ReadAllText(file));
				if (doc.RootElement.TryGetProperty(path.Split('/')[0], out var type)) return type.GetString();
			}
			return "";
		}

		// "api/players.json" -> data/api/players.post.json (for POST), else data/api/players.json
		string Find(string path, string method)
		{
			string name = path.EndsWith(".json") ? path.Substring(0, path.Length - 5) : path;
			foreach (string dir in dataDirs) {
				string m = Path.Combine(dir, name + "." + method.ToLowerInvariant() + ".json");
				if (File.Exists(m)) return m;
				string p = Path.Combine(dir, name + ".json");
				if (File.Exists(p)) return p;
			}
			return null;
		}

		public void Dispose()
		{
			HttpListener l = listener;
			listener = null;
			if (l != null) l.Close();
		}

		public static void Main(string[] args)
		{
			GameServerStandIn server = new GameServerStandIn();
			for (int i = 0; i + 1 < args.Length; i++)
				if (args[i] == "--data") server.dataDirs.Add(args[++i]);
			server.Start(PortFromSetting());
			Console.WriteLine("[GameServer] listening on http://127.0.0.1:" + server.port + "/");
			Thread.Sleep(Timeout.Infinite);
		}
	}
}
