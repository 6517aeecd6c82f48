// Stands in for the game's web server that CompanionPlugin posts to: a small HTTP server on 127.0.0.1.
// POST .../signin/ (form token, job=1): a token the account sign-in issued (IssueToken) → JSON online_id
// and a session cookie. POST .../course/ (the cookie; job=1, user_id, title, file data): the file is stored
// in the folder as <n>.ted with its title in <n>.title. Refusals answer as the code reads them: an error
// status, and JSON in the X-GTCOM-JSON header (auth_error, result).
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Text.RegularExpressions;
using System.Threading;
using UnityEngine;

public class GameServer
{
	// Refuse every sign-in and upload with this auth_error (1 not signed in, 2 not a user, 6 chat
	// restricted, 8 content restricted, 9 banned, 10 suspended; 593/599 maintenance, also sent as the status).
	public static int? AuthError;
	// Refuse uploads with this result (AsyncTED.API_RESULT: 1 too many tracks).
	public static int? RefuseResult;
	// The server started last.
	public static GameServer Current;

	// Tokens the account sign-in handed out: token → user.
	static readonly ConcurrentDictionary<string, string> s_tokens = new ConcurrentDictionary<string, string>();

	const string SessionCookie = "session";
	readonly ConcurrentDictionary<string, string> m_sessions = new ConcurrentDictionary<string, string>();
	readonly HttpListener m_listener = new HttpListener();

	public int Port { get; private set; }
	public string Folder { get; private set; }

	public static GameServer Start(int port = 0, string folder = null)
	{
		if (port == 0)
		{
			var probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			port = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
		}
		var server = new GameServer { Port = port, Folder = folder ?? Path.Combine(Path.GetTempPath(), "GameServer") };
		Directory.CreateDirectory(server.Folder);
		server.m_listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
		server.m_listener.Start();
		new Thread(server.Serve) { IsBackground = true, Name = "GameServer" }.Start();
		Current = server;
		return server;
	}

	// Sends the host of the code's server URL (CompanionPlugin.URL) to the server started last.
	public static void MapHost()
	{
		Type plugin = AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType("CompanionPlugin")).FirstOrDefault(t => t != null)
			?? Type.GetType("CompanionPlugin, Assembly-CSharp", true);
		string url = (string)plugin.GetField("URL", BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public).GetValue(null);
		WWW.HostMap[new Uri(url).Host] = "127.0.0.1:" + Current.Port;
	}

	// The account sign-in's token for this user, which signin/ accepts.
	public static string IssueToken(string user)
	{
		string token = Convert.ToHexString(RandomNumberGenerator.GetBytes(16));
		s_tokens[token] = user;
		return token;
	}

	void Serve()
	{
		while (true)
		{
			HttpListenerContext context;
			try { context = m_listener.GetContext(); }
			catch (Exception) { return; }
			try { Handle(context.Request, context.Response); }
			catch (Exception e) { Console.Error.WriteLine("[GameServer] " + e); context.Response.Abort(); continue; }
			context.Response.Close();
		}
	}

	void Handle(HttpListenerRequest request, HttpListenerResponse response)
	{
		string path = request.Url.AbsolutePath;
		Dictionary<string, object> form = ReadForm(request);
		string user;
		if (request.HttpMethod != "POST" || !(form.TryGetValue("job", out object job) && (string)job == "1"))
		{
			Answer(response, path.EndsWith("/signin/") || path.EndsWith("/course/") ? 400 : 404, null, null);
		}
		else if (path.EndsWith("/signin/"))
		{
			if (AuthError != null) { RefuseAuth(response, AuthError.Value); return; }
			if (!form.TryGetValue("token", out object token) || !s_tokens.TryGetValue((string)token, out user)) { RefuseAuth(response, 1); return; }
			string session = Convert.ToHexString(RandomNumberGenerator.GetBytes(16));
			m_sessions[session] = user;
			response.AppendHeader("Set-Cookie", SessionCookie + "=" + session + "; path=/; HttpOnly");
			Answer(response, 200, null, new Dictionary<string, object> { { "online_id", user } });
		}
		else if (path.EndsWith("/course/"))
		{
			string session = (request.Headers["Cookie"] ?? "").Split(';').Select(c => c.Trim())
				.Where(c => c.StartsWith(SessionCookie + "=")).Select(c => c.Substring(SessionCookie.Length + 1)).FirstOrDefault();
			if (AuthError != null) { RefuseAuth(response, AuthError.Value); return; }
			if (session == null || !m_sessions.TryGetValue(session, out user)) { RefuseAuth(response, 1); return; }
			if (RefuseResult != null) { Answer(response, 400, new Dictionary<string, object> { { "result", RefuseResult.Value } }, null); return; }
			if (!form.TryGetValue("data", out object data) || !(data is byte[]) || !form.TryGetValue("title", out object title)) { Answer(response, 400, null, null); return; }
			int n = 1;
			Directory.CreateDirectory(Folder);
			while (File.Exists(Path.Combine(Folder, n + ".ted"))) n++;
			File.WriteAllBytes(Path.Combine(Folder, n + ".ted"), (byte[])data);
			File.WriteAllText(Path.Combine(Folder, n + ".title"), (string)title);
			Console.WriteLine("[GameServer] course " + n + " \"" + title + "\" from " + user + " (" + ((byte[])data).Length + " bytes)");
			Answer(response, 200, null, new Dictionary<string, object> { { "result", 0 } });
		}
		else Answer(response, 404, null, null);
	}

	// Below 500 the code reads auth_error from the JSON; from 500 on it reads the status.
	static void RefuseAuth(HttpListenerResponse response, int authError)
	{
		Answer(response, authError >= 500 ? authError : 401, new Dictionary<string, object> { { "auth_error", authError } }, null);
	}

	static void Answer(HttpListenerResponse response, int status, Dictionary<string, object> headerJson, Dictionary<string, object> body)
	{
		response.StatusCode = status;
		response.StatusDescription = status == 200 ? "OK" : status == 401 ? "Unauthorized" : status == 400 ? "Bad Request" : status == 404 ? "Not Found" : "Service Unavailable";
		if (headerJson != null) response.AppendHeader("X-GTCOM-JSON", JsonSerializer.Serialize(headerJson));
		byte[] bytes = Encoding.UTF8.GetBytes(body != null ? JsonSerializer.Serialize(body) : "");
		response.ContentType = "application/json; charset=utf-8";
		response.ContentLength64 = bytes.Length;
		response.OutputStream.Write(bytes, 0, bytes.Length);
	}

	// The form fields: text as string, files as byte[] (urlencoded or multipart/form-data).
	static Dictionary<string, object> ReadForm(HttpListenerRequest request)
	{
		var ms = new MemoryStream();
		request.InputStream.CopyTo(ms);
		byte[] body = ms.ToArray();
		var form = new Dictionary<string, object>();
		Match boundaryMatch = Regex.Match(request.ContentType ?? "", "^multipart/form-data;.*boundary=\"?([^\";]+)");
		if (!boundaryMatch.Success)
		{
			foreach (string pair in Encoding.UTF8.GetString(body).Split('&', StringSplitOptions.RemoveEmptyEntries))
			{
				int eq = pair.IndexOf('=');
				form[WebUtility.UrlDecode(eq < 0 ? pair : pair.Substring(0, eq))] = eq < 0 ? "" : WebUtility.UrlDecode(pair.Substring(eq + 1));
			}
			return form;
		}
		byte[] boundary = Encoding.ASCII.GetBytes("--" + boundaryMatch.Groups[1].Value);
		int pos = IndexOf(body, boundary, 0);
		while (pos >= 0 && pos + boundary.Length + 2 <= body.Length && body[pos + boundary.Length] != '-')
		{
			int start = pos + boundary.Length + 2;
			int headEnd = IndexOf(body, Encoding.ASCII.GetBytes("\r\n\r\n"), start);
			int next = IndexOf(body, boundary, headEnd + 4);
			if (headEnd < 0 || next < 0) break;
			string head = Encoding.UTF8.GetString(body, start, headEnd - start);
			byte[] data = body.AsSpan(headEnd + 4, next - 2 - (headEnd + 4)).ToArray();
			string name = Regex.Match(head, "\\bname=\"([^\"]*)\"").Groups[1].Value;
			form[name] = head.Contains("filename=") ? data : Encoding.UTF8.GetString(data);
			pos = next;
		}
		return form;
	}

	static int IndexOf(byte[] data, byte[] pattern, int from)
	{
		if (from < 0) return -1;
		int i = data.AsSpan(from).IndexOf(pattern);
		return i < 0 ? -1 : from + i;
	}
}
