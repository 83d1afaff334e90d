// Stand-in for the game's web server and the ad server: a small HTTP/1.1 server on loopback.
// The game reaches it as a proxy (http_proxy), so a request line may carry an absolute URL with
// any host; only the path after the host is used for routing.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

namespace GameServer
{
	/// <summary>A parsed request: its path and its form fields (url-encoded or multipart).</summary>
	public class Request
	{
		public string Path;
		public Dictionary<string, byte[]> Form = new Dictionary<string, byte[]>();
		public byte[] Body = new byte[0];

		public bool Has(string key) { return Form.ContainsKey(key); }
		public string Str(string key) { return Form.TryGetValue(key, out var v) ? Encoding.UTF8.GetString(v) : null; }
		public byte[] Bytes(string key) { return Form.TryGetValue(key, out var v) ? v : null; }
		public int Int(string key, int def = 0) { return int.TryParse(Str(key), out int i) ? i : def; }
	}

	public static class HttpServer
	{
		/// <summary>Listens on 127.0.0.1:port and answers each request with handler(request) as the body.</summary>
		public static void Run(int port, Func<Request, byte[]> handler)
		{
			var listener = new TcpListener(IPAddress.Loopback, port);
			listener.Start();
			while (true)
			{
				TcpClient client = listener.AcceptTcpClient();
				Task.Run(() => Serve(client, handler));
			}
		}

		static void Serve(TcpClient client, Func<Request, byte[]> handler)
		{
			using (client)
			using (var stream = client.GetStream())
			{
				var input = new BufferedStream(stream);
				try
				{
					while (true)
					{
						string line = ReadLine(input);
						if (string.IsNullOrEmpty(line)) return;
						string[] parts = line.Split(' ');
						var headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
						string h;
						while (!string.IsNullOrEmpty(h = ReadLine(input)))
						{
							int c = h.IndexOf(':');
							if (c > 0) headers[h.Substring(0, c).Trim()] = h.Substring(c + 1).Trim();
						}
						var req = new Request { Path = PathOf(parts.Length > 1 ? parts[1] : "/") };
						req.Body = ReadBody(input, headers);
						ParseForm(req, headers.TryGetValue("Content-Type", out var ct) ? ct : "");
						byte[] body;
						int status = 200;
						try { body = handler(req); }
						catch (Exception e) { Console.Error.WriteLine(e); body = new byte[0]; status = 500; }
						if (body == null) { body = new byte[0]; status = 404; }
						// Every non-200 status (404 or 500) goes out with the reason phrase
						// "Error", where common servers send "Not Found" or "Internal Server
						// Error". The status code is still correct.
						string head = "HTTP/1.1 " + status + (status == 200 ? " OK" : " Error") + "\r\nContent-Type: application/octet-stream\r\nContent-Length: "
							+ body.Length + "\r\n\r\n";
						stream.Write([.. Encoding.ASCII.GetBytes(head), .. body]);
						if (headers.TryGetValue("Connection", out var conn) && conn.Equals("close", StringComparison.OrdinalIgnoreCase)) return;
					}
				}
				catch (IOException) { }
			}
		}

		/// <summary>"http://host/index.php/boot/top" or "/index.php/boot/top" gives "index.php/boot/top".</summary>
		static string PathOf(string target)
		{
			int scheme = target.IndexOf("://", StringComparison.Ordinal);
			if (scheme >= 0)
			{
				int slash = target.IndexOf('/', scheme + 3);
				target = slash < 0 ? "/" : target.Substring(slash);
			}
			int q = target.IndexOf('?');
			// The query string is cut off here and never parsed, so only body fields reach
			// Request.Form. A PHP script behind these index.php paths would also get query
			// parameters in $_GET.
			if (q >= 0) target = target.Substring(0, q);
			return target.TrimStart('/');
		}

		static string ReadLine(Stream s)
		{
			var sb = new StringBuilder();
			int b;
			while ((b = s.ReadByte()) >= 0 && b != '\n')
				if (b != '\r') sb.Append((char)b);
			return b < 0 && sb.Length == 0 ? null : sb.ToString();
		}

		static byte[] ReadBody(Stream s, Dictionary<string, string> headers)
		{
			var ms = new MemoryStream();
			if (headers.TryGetValue("Transfer-Encoding", out var te) && te.Contains("chunked"))
			{
				int n;
				while ((n = Convert.ToInt32(ReadLine(s).Split(';')[0].Trim(), 16)) > 0)
				{
					ReadExactly(s, ms, n);
					ReadLine(s);
				}
				while (!string.IsNullOrEmpty(ReadLine(s))) { }
			}
			else if (headers.TryGetValue("Content-Length", out var cl))
				ReadExactly(s, ms, int.Parse(cl));
			return ms.ToArray();
		}

		static void ReadExactly(Stream s, MemoryStream to, int n)
		{
			byte[] buf = new byte[n];
			s.ReadExactly(buf, 0, n);
			to.Write(buf, 0, n);
		}

		static void ParseForm(Request req, string contentType)
		{
			if (contentType.StartsWith("multipart/form-data", StringComparison.OrdinalIgnoreCase))
			{
				int b = contentType.IndexOf("boundary=", StringComparison.OrdinalIgnoreCase);
				string boundary = contentType.Substring(b + 9).Split(';')[0].Trim('"');
				ParseMultipart(req, Encoding.ASCII.GetBytes("--" + boundary));
			}
			else
			{
				foreach (string pair in Encoding.ASCII.GetString(req.Body).Split('&', StringSplitOptions.RemoveEmptyEntries))
				{
					string[] kv = pair.Split('=', 2);
					string key = WebUtility.UrlDecode(kv[0]);
					req.Form[key] = Encoding.UTF8.GetBytes(kv.Length > 1 ? WebUtility.UrlDecode(kv[1]) : "");
				}
			}
		}

		/// <summary>Each part: headers (Content-Disposition: form-data; name="x"), a blank line, then the value up to CRLF and the next boundary.</summary>
		static void ParseMultipart(Request req, byte[] boundary)
		{
			byte[] body = req.Body;
			int pos = IndexOf(body, boundary, 0);
			while (pos >= 0)
			{
				int start = pos + boundary.Length;
				if (start + 2 > body.Length || (body[start] == '-' && body[start + 1] == '-')) break;
				int headEnd = IndexOf(body, Encoding.ASCII.GetBytes("\r\n\r\n"), start);
				int next = IndexOf(body, boundary, headEnd);
				if (headEnd < 0 || next < 0) break;
				string head = Encoding.UTF8.GetString(body, start, headEnd - start);
				var m = Regex.Match(head, "[; ]name=\"?([^\";\r\n]*)", RegexOptions.IgnoreCase);
				if (m.Success)
				{
					string name = m.Groups[1].Value;
					int from = headEnd + 4, to = next - 2;
					req.Form[name] = body.AsSpan(from, Math.Max(0, to - from)).ToArray();
				}
				pos = next;
			}
		}

		static int IndexOf(byte[] data, byte[] what, int from)
		{
			if (from < 0) return -1;
			int i = data.AsSpan(from).IndexOf(what);
			return i < 0 ? -1 : from + i;
		}
	}
}
