// Stand-in for the Unity engine (UnityEngine): WWW and WWWForm over HttpClient (the http_proxy environment setting is honoured).
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class WWWForm
	{
		internal readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
		internal readonly List<(string name, byte[] data, string file, string mime)> files = new List<(string, byte[], string, string)>();

		public void AddField(string fieldName, string value) => fields.Add(new KeyValuePair<string, string>(fieldName, value ?? ""));
		public void AddField(string fieldName, int i) => AddField(fieldName, i.ToString());
		public void AddBinaryData(string fieldName, byte[] contents) => AddBinaryData(fieldName, contents, null, null);
		public void AddBinaryData(string fieldName, byte[] contents, string fileName, string mimeType = null)
			=> files.Add((fieldName, contents ?? new byte[0], fileName ?? "file.dat", mimeType ?? "application/octet-stream"));

		internal HttpContent Build()
		{
			if (files.Count == 0) return new FormUrlEncodedContent(fields);
			var m = new MultipartFormDataContent();
			foreach (var f in fields) m.Add(new StringContent(f.Value, Encoding.UTF8), f.Key);
			foreach (var f in files)
			{
				var part = new ByteArrayContent(f.data);
				part.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue(f.mime);
				m.Add(part, f.name, f.file);
			}
			return m;
		}
	}

	public class WWW : CustomYieldInstruction, IDisposable
	{
		static HttpClient client;
		static string clientProxy;
		static readonly object clientLock = new object();

		// http_proxy が変わったら作り直す (テストが別のポートを使う場合)
		static HttpClient Client
		{
			get
			{
				lock (clientLock)
				{
					string p = Environment.GetEnvironmentVariable("http_proxy") ?? Environment.GetEnvironmentVariable("HTTP_PROXY") ?? "";
					if (client == null || p != clientProxy)
					{
						clientProxy = p;
						var h = new HttpClientHandler { UseProxy = true, Proxy = p != "" ? new WebProxy(p) : HttpClient.DefaultProxy };
						client = new HttpClient(h) { Timeout = TimeSpan.FromSeconds(60) };
					}
					return client;
				}
			}
		}

		volatile bool done;
		byte[] data = new byte[0];
		string err;

		public WWW(string url) : this(url, (WWWForm)null) { }
		public WWW(string url, WWWForm form)
		{
			this.url = url;
			var http = Client;
			Task.Run(async () =>
			{
				try
				{
					var req = new HttpRequestMessage(form == null ? HttpMethod.Get : HttpMethod.Post, url);
					if (form != null) req.Content = form.Build();
					using (var resp = await http.SendAsync(req))
					{
						data = await resp.Content.ReadAsByteArrayAsync();
						if (!resp.IsSuccessStatusCode) err = (int)resp.StatusCode + " " + resp.ReasonPhrase;
					}
				}
				catch (Exception e) { err = e.InnerException?.Message ?? e.Message; }
				finally { done = true; }
			});
		}

		public string url { get; }
		public bool isDone => done;
		public override bool keepWaiting => !done;
		public string error => done ? err : null;
		public byte[] bytes => done ? data : new byte[0];
		public string text => Encoding.UTF8.GetString(bytes);
		/// <summary>
		/// Only 0 or 1, unlike Unity, where progress rises as the download goes on.
		/// </summary>
		public float progress => done ? 1f : 0f;
		/// <summary>
		/// An empty AssetBundle is made on any successful request, whatever bytes arrived, whereas
		/// Unity builds the bundle from the downloaded data.
		/// </summary>
		public AssetBundle assetBundle => done && err == null ? new AssetBundle() : null;
		public void Dispose() { }
	}
}
