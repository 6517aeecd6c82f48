// Stands in for the Unity engine: WWW (real HTTP through HttpClient, run in the background; a local file is read at once) and WWWForm.
// WWW.HostMap maps a host name to a loopback address, like a hosts file; other hosts are not reached.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class WWW : IDisposable
	{
		public static Dictionary<string, string> HostMap = new Dictionary<string, string>();
		static readonly HttpClient s_client = new HttpClient(new HttpClientHandler { UseCookies = false });

		readonly CancellationTokenSource m_cancel = new CancellationTokenSource();
		volatile bool m_done;
		Texture2D m_texture;

		public string url { get; private set; }
		public bool isDone { get { return m_done; } }
		public string error { get; private set; }
		public byte[] bytes { get; private set; }
		public Dictionary<string, string> responseHeaders { get; private set; }

		public WWW(string url) : this(url, (byte[])null, null) { }
		public WWW(string url, byte[] postData, Dictionary<string, string> headers)
		{
			this.url = url;
			bytes = new byte[0];
			responseHeaders = new Dictionary<string, string>();
			if (url.StartsWith("file://")) Send(postData, headers);
			else Task.Run(() => Send(postData, headers));
		}

		public string text
		{
			get { using (var r = new StreamReader(new MemoryStream(bytes ?? new byte[0]), Encoding.UTF8, true)) return r.ReadToEnd(); }
		}

		public Texture2D texture
		{
			get
			{
				// A body that is not an image leaves a blank 2×2 texture here, whereas Unity gives
				// a small question-mark image.
				if (m_texture == null) { m_texture = new Texture2D(2, 2); m_texture.LoadImage(bytes); }
				return m_texture;
			}
		}

		public void Dispose() { m_cancel.Cancel(); }

		async Task Send(byte[] postData, Dictionary<string, string> headers)
		{
			try
			{
				var uri = new Uri(url);
				if (uri.IsFile) { bytes = File.ReadAllBytes(uri.LocalPath); return; }
				uri = MapHost(uri);
				var request = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, uri);
				if (postData != null) request.Content = new ByteArrayContent(postData);
				if (headers != null)
					foreach (var h in headers)
						if (!request.Headers.TryAddWithoutValidation(h.Key, h.Value) && request.Content != null)
						{
							request.Content.Headers.Remove(h.Key);
							request.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
						}
				using (HttpResponseMessage response = await s_client.SendAsync(request, m_cancel.Token))
				{
					bytes = await response.Content.ReadAsByteArrayAsync();
					var received = new Dictionary<string, string>();
					foreach (var h in response.Headers.Concat(response.Content.Headers))
						received[h.Key.ToUpperInvariant()] = string.Join(", ", h.Value);
					received["STATUS"] = "HTTP/" + response.Version + " " + (int)response.StatusCode + " " + response.ReasonPhrase;
					responseHeaders = received;
					if ((int)response.StatusCode >= 400) error = (int)response.StatusCode + " " + response.ReasonPhrase;
				}
			}
			catch (Exception e)
			{
				error = e is OperationCanceledException ? "aborted" : e.Message;
			}
			finally { m_done = true; }
		}

		static Uri MapHost(Uri uri)
		{
			if (HostMap.TryGetValue(uri.Authority, out string target) || HostMap.TryGetValue(uri.Host, out target))
				return new Uri((target.Contains("://") ? target : "http://" + target).TrimEnd('/') + uri.PathAndQuery);
			if (uri.IsLoopback) return uri;
			throw new HttpRequestException("Cannot resolve destination host: " + uri.Host + " is not in WWW.HostMap");
		}
	}

	public class WWWForm
	{
		readonly List<(string name, byte[] data, string fileName, string mime)> m_fields = new List<(string, byte[], string, string)>();
		readonly string m_boundary = "----------" + Guid.NewGuid().ToString("N");
		bool m_multipart;

		public void AddField(string fieldName, string value) { m_fields.Add((fieldName, Encoding.UTF8.GetBytes(value ?? ""), null, null)); }
		public void AddBinaryData(string fieldName, byte[] contents, string fileName, string mimeType)
		{
			m_multipart = true;
			m_fields.Add((fieldName, contents, fileName ?? fieldName + ".dat", mimeType ?? "application/octet-stream"));
		}

		public Dictionary<string, string> headers
		{
			get
			{
				return new Dictionary<string, string> {
					{ "Content-Type", m_multipart ? "multipart/form-data; boundary=" + m_boundary : "application/x-www-form-urlencoded" } };
			}
		}

		public byte[] data
		{
			get
			{
				if (!m_multipart)
					return Encoding.UTF8.GetBytes(string.Join("&", m_fields.Select(f =>
						WebUtility.UrlEncode(f.name) + "=" + WebUtility.UrlEncode(Encoding.UTF8.GetString(f.data)))));
				var ms = new MemoryStream();
				Action<string> write = s => { byte[] b = Encoding.UTF8.GetBytes(s); ms.Write(b, 0, b.Length); };
				foreach (var f in m_fields)
				{
					write("--" + m_boundary + "\r\nContent-Disposition: form-data; name=\"" + f.name + "\"");
					if (f.fileName != null) write("; filename=\"" + f.fileName + "\"\r\nContent-Type: " + f.mime);
					else write("\r\nContent-Type: text/plain; charset=utf-8");
					write("\r\n\r\n");
					ms.Write(f.data, 0, f.data.Length);
					write("\r\n");
				}
				write("--" + m_boundary + "--\r\n");
				return ms.ToArray();
			}
		}
	}
}
