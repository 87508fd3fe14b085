// Stand-in for the Unity engine: WWW, real HTTP requests (HttpClient); the host map sends example hosts to local servers;
// LoadFromCacheOrDownload keeps bundles in Caching.
using System;
using System.Threading;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
	public sealed class WWW : IDisposable
	{
		// Setting UNITY_HOST_MAP: "*.game.example=http://127.0.0.1:8300;cdn.example=http://127.0.0.1:8300" (also EngineHost.MapHost).
		internal static readonly Dictionary<string, string> hostMap = (Environment.GetEnvironmentVariable("UNITY_HOST_MAP") ?? "")
			.Split(';').Select(e => e.Split(new[] { '=' }, 2)).Where(e => e.Length == 2).ToDictionary(e => e[0].Trim(), e => e[1].Trim());
		static readonly HttpClient client = new HttpClient(new HttpClientHandler { UseCookies = false });

		volatile bool done;
		internal static int inFlight;
		byte[] data = new byte[0];
		string err;
		public string url { get; private set; }
		public Dictionary<string, string> responseHeaders { get; private set; } = new Dictionary<string, string>();

		public WWW(string url) : this(url, null, null) { }
		public WWW(string url, byte[] postData, Dictionary<string, string> headers) : this(url, postData, headers, null) { }
		WWW() { }

		// A bundle kept in Caching under that name and hash loads without a request; else it is downloaded and kept.
		public static WWW LoadFromCacheOrDownload(string url, Hash128 hash, uint crc = 0)
		{
			string cachePath = Caching.PathOf(url, hash);
			return File.Exists(cachePath) ? new WWW { url = url, data = File.ReadAllBytes(cachePath), done = true } : new WWW(url, null, null, cachePath);
		}

		WWW(string url, byte[] postData, Dictionary<string, string> headers, string cachePath)
		{
			this.url = url;
			var request = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, Map(url));
			if (postData != null) request.Content = new ByteArrayContent(postData);
			if (headers != null)
				foreach (var h in headers)
					if (!request.Headers.TryAddWithoutValidation(h.Key, h.Value)) request.Content?.Headers.TryAddWithoutValidation(h.Key, h.Value);
			Interlocked.Increment(ref inFlight);
			Task.Run(async () =>
			{
				try
				{
					using (var response = await client.SendAsync(request))
					{
						data = await response.Content.ReadAsByteArrayAsync();
						var hs = new Dictionary<string, string> { ["STATUS"] = "HTTP/" + response.Version + " " + (int)response.StatusCode + " " + response.ReasonPhrase };
						foreach (var h in response.Headers.Concat(response.Content.Headers)) hs[h.Key.ToUpperInvariant()] = h.Value.Last();
						responseHeaders = hs;
						if (!response.IsSuccessStatusCode) err = (int)response.StatusCode + " " + response.ReasonPhrase;
						else if (cachePath != null) { Directory.CreateDirectory(Path.GetDirectoryName(cachePath)); File.WriteAllBytes(cachePath, data); }
					}
				}
				catch (Exception e) { err = e.InnerException?.Message ?? e.Message; }
				done = true;
				Interlocked.Decrement(ref inFlight);
			});
		}

		static string Map(string url)
		{
			if (!url.Contains("://")) url = "http://" + url;   // the engine's rule: a URL without a scheme is http
			var uri = new Uri(url);
			foreach (var m in hostMap)
			{
				var p = m.Key;
				if (p.StartsWith("*.") ? uri.Host.EndsWith(p.Substring(1)) || uri.Host == p.Substring(2) : uri.Host == p)
					return m.Value.TrimEnd('/') + uri.PathAndQuery;
			}
			return url;
		}

		public bool isDone { get { return done; } }
		/// <summary>
		/// Progress jumps from 0 to 1 in this stub, while Unity reports values in between during a
		/// download.
		/// </summary>
		public float progress { get { return done ? 1f : 0f; } }
		public string error { get { return done ? err : null; } }
		public byte[] bytes { get { return data; } }
		public string text { get { return Encoding.UTF8.GetString(data).TrimStart('\uFEFF'); } }
		AssetBundle bundle;
		public AssetBundle assetBundle { get { return done && err == null ? bundle ?? (bundle = new AssetBundle(url, text)) : null; } }
		/// <summary>
		/// The texture ignores the downloaded bytes and comes from Placeholders.Blank, while Unity
		/// decodes the image data.
		/// </summary>
		public Texture2D texture { get { return (Texture2D)Placeholders.Blank(typeof(Texture2D)); } }
		public void Dispose() { }

		public static string EscapeURL(string s) { return WebUtility.UrlEncode(s); }
	}
}
