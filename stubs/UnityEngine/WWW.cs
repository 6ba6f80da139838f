// Stand-in for Unity's WWW, WWWForm and Caching (engine): real HTTP through HttpClient in the background, files read from disk, bundles cached in a folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class WWW : IDisposable
	{
		static readonly HttpClient http = new HttpClient();
		internal static int inFlight;

		readonly CancellationTokenSource cancel = new CancellationTokenSource();
		readonly string cachePath;
		volatile bool done;
		volatile float got;
		byte[] data;

		public WWW(string url) : this(url, null, null) { }

		public WWW(string url, WWWForm form) : this(url, form, null) { }

		WWW(string url, WWWForm form, string cachePath)
		{
			this.url = url;
			this.cachePath = cachePath;
			responseHeaders = new Dictionary<string, string>();
			Interlocked.Increment(ref inFlight);
			Task.Run(() => Fetch(form));
		}

		public string url { get; }

		public bool isDone { get { return done; } }

		public float progress { get { return done ? 1f : got; } }

		/// <summary>Null on success; else e.g. "401 Unauthorized" or the failure's message.</summary>
		public string error { get; private set; }

		public Dictionary<string, string> responseHeaders { get; private set; }

		public byte[] bytes { get { return done ? data ?? new byte[0] : new byte[0]; } }

		public string text { get { return Encoding.UTF8.GetString(bytes); } }

		/// <summary>A placeholder bundle named after the file the URL names.</summary>
		public AssetBundle assetBundle
		{
			// Unlike Unity, which builds the bundle from the downloaded bytes, this stub returns a
			// new AssetBundle with only its name set, from the file name in the URL's path,
			// whatever the data holds.
			get { return done && error == null ? new AssetBundle { name = Path.GetFileNameWithoutExtension(new Uri(url, UriKind.RelativeOrAbsolute).IsAbsoluteUri ? new Uri(url).AbsolutePath : url) } : null; }
		}

		public void LoadImageIntoTexture(Texture2D tex)
		{
			if (done && error == null)
			{
				// Unity decodes the downloaded PNG or JPG into the texture. This stub never reads
				// the data and only sets the texture's name from the URL.
				tex.name = Path.GetFileNameWithoutExtension(url);
			}
		}

		/// <summary>The bundle from the cache folder when that version is there, else downloaded and kept there.</summary>
		public static WWW LoadFromCacheOrDownload(string url, int version) { return new WWW(url, null, Caching.PathOf(url, version)); }

		async Task Fetch(WWWForm form)
		{
			try
			{
				string file = cachePath != null && File.Exists(cachePath) ? cachePath : url.StartsWith("file://") ? new Uri(url).LocalPath : url.Contains("://") ? null : url;
				if (file != null)
				{
					if (!File.Exists(file))
					{
						throw new IOException("Couldn't open file " + file);
					}
					data = await File.ReadAllBytesAsync(file, cancel.Token);
				}
				else
				{
					await Download(form);
				}
			}
			catch (Exception e)
			{
				error = e.Message;
			}
			finally
			{
				done = true;
				Interlocked.Decrement(ref inFlight);
			}
		}

		async Task Download(WWWForm form)
		{
			var request = new HttpRequestMessage(form == null ? HttpMethod.Get : HttpMethod.Post, url);
			if (form != null)
			{
				request.Content = new ByteArrayContent(form.data);
				request.Content.Headers.TryAddWithoutValidation("Content-Type", form.headers["Content-Type"]);
			}
			using (HttpResponseMessage response = await http.SendAsync(request, HttpCompletionOption.ResponseHeadersRead, cancel.Token))
			{
				var headers = new Dictionary<string, string>();
				string reason = response.ReasonPhrase ?? response.StatusCode.ToString();
				headers["STATUS"] = "HTTP/" + response.Version.ToString(2) + " " + (int)response.StatusCode + " " + reason;
				foreach (var h in response.Headers.Concat(response.Content.Headers))
				{
					headers[h.Key.ToUpperInvariant()] = string.Join(", ", h.Value);
				}
				responseHeaders = headers;
				long? length = response.Content.Headers.ContentLength;
				var body = new MemoryStream();
				using (Stream stream = await response.Content.ReadAsStreamAsync(cancel.Token))
				{
					var buffer = new byte[16384];
					int n;
					while ((n = await stream.ReadAsync(buffer, cancel.Token)) > 0)
					{
						body.Write(buffer, 0, n);
						got = length > 0 ? Math.Min(0.99f, (float)body.Length / length.Value) : 0.5f;
					}
				}
				data = body.ToArray();
				if (!response.IsSuccessStatusCode)
				{
					error = (int)response.StatusCode + " " + reason;
				}
				else if (cachePath != null)
				{
					Directory.CreateDirectory(Path.GetDirectoryName(cachePath));
					File.WriteAllBytes(cachePath, data);
				}
			}
		}

		public void Dispose() { cancel.Cancel(); }
	}

	public class WWWForm
	{
		readonly List<string> fields = new List<string>();

		public void AddField(string fieldName, string value) { fields.Add(WebUtility.UrlEncode(fieldName) + "=" + WebUtility.UrlEncode(value)); }

		public void AddField(string fieldName, int i) { AddField(fieldName, i.ToString()); }

		/// <summary>The fields URL-encoded, as the body of a form POST.</summary>
		public byte[] data { get { return Encoding.UTF8.GetBytes(string.Join("&", fields)); } }

		public Dictionary<string, string> headers
		{
			get { return new Dictionary<string, string> { { "Content-Type", "application/x-www-form-urlencoded" } }; }
		}
	}

	public static class Caching
	{
		/// <summary>
		/// This is always true here. In Unity, ready can be false until the cache has been set up.
		/// </summary>
		public static bool ready { get { return true; } }

		/// <summary>The folder under persistentDataPath where downloaded bundles are kept.</summary>
		public static string path { get { return Path.Combine(Application.persistentDataPath, "Caching"); } }

		public static bool IsVersionCached(string url, int version) { return File.Exists(PathOf(url, version)); }

		public static bool CleanCache()
		{
			if (Directory.Exists(path))
			{
				Directory.Delete(path, true);
			}
			return true;
		}

		internal static string PathOf(string url, int version)
		{
			string hash = Convert.ToHexString(SHA1.HashData(Encoding.UTF8.GetBytes(url))).Substring(0, 16);
			return Path.Combine(path, hash + "_" + version);
		}
	}
}
