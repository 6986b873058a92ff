// Game server stand-in: the HTTP part (connect server /get_server, resource index /get_resource, the pack files, /log) on 127.0.0.1.
namespace GameServerStandIn
{
	using System;
	using System.Collections.Generic;
	using System.IO;
	using System.Net;
	using System.Text;
	using System.Text.Json;
	using System.Threading;

	public class HttpServer
	{
		readonly Settings m_Settings;
		readonly ResourcePacks m_Packs;
		readonly HttpListener m_Listener = new HttpListener();
		Thread m_Thread;

		public HttpServer(Settings settings)
		{
			m_Settings = settings;
			m_Packs = new ResourcePacks(settings.DataDir);
			m_Listener.Prefixes.Add("http://" + settings.HttpAddr + "/");
		}

		public void Start()
		{
			m_Listener.Start();
			m_Thread = new Thread(Loop) { IsBackground = true, Name = "http" };
			m_Thread.Start();
		}

		public void Stop()
		{
			try { m_Listener.Stop(); } catch (ObjectDisposedException) { }
		}

		void Loop()
		{
			while (m_Listener.IsListening)
			{
				HttpListenerContext ctx;
				try { ctx = m_Listener.GetContext(); }
				catch (HttpListenerException) { return; }
				catch (InvalidOperationException) { return; }
				ThreadPool.QueueUserWorkItem(_ => Serve(ctx));
			}
		}

		void Serve(HttpListenerContext ctx)
		{
			var req = ctx.Request;
			string path = req.Url.AbsolutePath;
			Dictionary<string, string> form = ReadForm(req);
			int status = 200;
			byte[] body;
			string note;
			try
			{
				switch (path)
				{
					case "/get_server": body = GetServer(form, out note); break;
					case "/get_resource": body = GetResource(form, out note); break;
					case "/log":
					case "/post_relics": body = Encoding.UTF8.GetBytes("ok"); note = "logged"; break;
					case "/urls": body = Urls(out note); break;
					default:
						body = m_Packs.Find(m_Packs.Scan(), path, out note);
						if (body == null)
						{
							status = 404;
							body = Encoding.UTF8.GetBytes("not found");
							note = "not found";
						}
						break;
				}
			}
			catch (Exception e)
			{
				status = 500;
				body = Encoding.UTF8.GetBytes(e.Message);
				note = "error: " + e.Message;
			}

			var sb = new StringBuilder();
			sb.Append("[http] ").Append(req.HttpMethod).Append(' ').Append(req.Url.PathAndQuery);
			foreach (var kv in form) sb.Append("\n    ").Append(kv.Key).Append('=').Append(kv.Value);
			sb.Append("\n    -> ").Append(status).Append(' ').Append(note).Append(" (").Append(body.Length).Append(" bytes)");
			Log.Line(sb.ToString());

			try
			{
				ctx.Response.StatusCode = status;
				ctx.Response.ContentType = path.EndsWith(".csv") || status != 200 ? "text/plain; charset=utf-8" : "application/octet-stream";
				if (path == "/get_server" || path == "/get_resource" || path == "/urls" || path.EndsWith("/" + ResourcePacks.IndexName))
					ctx.Response.ContentType = "application/json; charset=utf-8";
				ctx.Response.ContentLength64 = body.Length;
				ctx.Response.OutputStream.Write(body, 0, body.Length);
				ctx.Response.OutputStream.Close();
			}
			catch (Exception e)
			{
				Log.Line("[http] answer to " + path + " failed: " + e.Message);
			}
		}

		// The client posts url-encoded forms (HttpWebUploadFormTask); the query string counts too.
		static Dictionary<string, string> ReadForm(HttpListenerRequest req)
		{
			var form = new Dictionary<string, string>();
			AddPairs(form, req.Url.Query.TrimStart('?'));
			if (req.HasEntityBody)
			{
				using (var reader = new StreamReader(req.InputStream, req.ContentEncoding ?? Encoding.UTF8))
				{
					string text = reader.ReadToEnd();
					string type = req.ContentType ?? "";
					if (type.StartsWith("application/x-www-form-urlencoded") || type == "")
						AddPairs(form, text);
					else
						form["(body " + type + ")"] = text;
				}
			}
			return form;
		}

		static void AddPairs(Dictionary<string, string> form, string text)
		{
			if (string.IsNullOrEmpty(text)) return;
			foreach (string pair in text.Split('&'))
			{
				if (pair.Length == 0) continue;
				int eq = pair.IndexOf('=');
				string k = Uri.UnescapeDataString((eq < 0 ? pair : pair.Substring(0, eq)).Replace('+', ' '));
				string v = eq < 0 ? "" : Uri.UnescapeDataString(pair.Substring(eq + 1).Replace('+', ' '));
				form[k] = v;
			}
		}

		// GStatusStartUp's GetServerResponseVO. Every address is this server on 127.0.0.1: the game
		// socket as login_addr, this HTTP server as the resource, connect and log server.
		byte[] GetServer(Dictionary<string, string> form, out string note)
		{
			string missing = Missing(form, "version", "locale", "platform");
			var answer = new Dictionary<string, object>
			{
				{ "status", missing == null },
				{ "msg", missing == null ? "" : "missing form field: " + missing },
				{ "login_addr", m_Settings.GameAddr },
				{ "resource_addr", m_Settings.HttpAddr },
				{ "connect_addr", m_Settings.HttpAddr },
				{ "log_addr", m_Settings.HttpAddr },
				{ "clear_token", m_Settings.ClearToken },
				{ "hidden", m_Settings.Hidden },
			};
			string json = JsonSerializer.Serialize(answer);
			note = json;
			return Encoding.UTF8.GetBytes(json);
		}

		// GStatusDownLoad's Dictionary<string, ResourceResponseVO>, keyed by FileCategory value.
		byte[] GetResource(Dictionary<string, string> form, out string note)
		{
			string json = m_Packs.ResourceIndexJson(m_Packs.Scan());
			note = json;
			return Encoding.UTF8.GetBytes(json);
		}

		// LoginView's docker server list: this machine.
		byte[] Urls(out string note)
		{
			string json = JsonSerializer.Serialize(new Dictionary<string, object> { { "urls", new[] { Settings.Host } } });
			note = json;
			return Encoding.UTF8.GetBytes(json);
		}

		static string Missing(Dictionary<string, string> form, params string[] keys)
		{
			foreach (string k in keys)
				if (!form.ContainsKey(k)) return k;
			return null;
		}
	}
}
