// Stand-in of the game's HTTP server: the listener on 127.0.0.1, the API envelope and the file downloads.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Threading;
using System.Web;

namespace GameServer
{
	/// <summary>
	/// The game server stand-in. API: POST form-urlencoded to "{dir}/{name}.php", JSON envelope
	/// {res, servertime, msg, master_update, ...body}. Files: "master.json", "stage_layout/{file}",
	/// "asset/{platform}{lang}/{file}" (from bundles/), "images/..." from the data folder.
	/// </summary>
	public partial class Server
	{
		static readonly JsonSerializerOptions JSON_OPT = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

		HttpListener m_listener;
		readonly object m_lock = new object();

		/// <summary>Port listened on (the free one picked when Start was given 0).</summary>
		public int Port { get; private set; }
		/// <summary>"http://127.0.0.1:{Port}/": the API host and the downloads base.</summary>
		public string BaseUrl { get { return "http://127.0.0.1:" + Port + "/"; } }
		/// <summary>The data folder (master.json, server.json, stage_layout/, bundles/, images/).</summary>
		public string DataDir { get; private set; }
		/// <summary>Optional JSON file keeping the user records across runs (null: memory only).</summary>
		public string StorePath { get; private set; }
		/// <summary>Receives one line per request when set.</summary>
		public Action<string> Log { get; set; }

		public Server(string _data_dir = null, string _store_path = null)
		{
			DataDir = _data_dir ?? Path.Combine(AppContext.BaseDirectory, "GameServerData");
			StorePath = _store_path;
		}

		/// <summary>Starts listening on 127.0.0.1:_port (0 = a free port) and returns once listening.</summary>
		public void Start(int _port)
		{
			LoadData();
			LoadStore();
			for (int attempt = 0; ; attempt++)
			{
				int port = _port != 0 ? _port : FreePort();
				var listener = new HttpListener();
				listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
				try
				{
					listener.Start();
				}
				catch (HttpListenerException) when (_port == 0 && attempt < 5)
				{
					listener.Close();
					continue;
				}
				m_listener = listener;
				Port = port;
				break;
			}
			var listening = m_listener;
			new Thread(() => Accept(listening)) { IsBackground = true, Name = "GameServer" }.Start();
		}

		public void Stop()
		{
			var listener = m_listener;
			m_listener = null;
			if (listener != null)
			{
				listener.Close();
			}
		}

		static int FreePort()
		{
			var probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			int port = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
			return port;
		}

		void Accept(HttpListener _listener)
		{
			while (_listener.IsListening)
			{
				HttpListenerContext ctx;
				try
				{
					ctx = _listener.GetContext();
				}
				catch (Exception)
				{
					return;
				}
				ThreadPool.QueueUserWorkItem(_ => Handle(ctx));
			}
		}

		void Handle(HttpListenerContext _ctx)
		{
			var res = _ctx.Response;
			try
			{
				string path = Uri.UnescapeDataString(_ctx.Request.Url.AbsolutePath).TrimStart('/');
				byte[] body;
				if (path.EndsWith(".php", StringComparison.Ordinal))
				{
					NameValueCollection form = ReadForm(_ctx.Request);
					string json;
					lock (m_lock)
					{
						json = JsonSerializer.Serialize(Call(path, form), JSON_OPT);
						SaveStore();
					}
					if (Log != null) Log("POST /" + path + " " + Describe(form) + " -> " + json);
					body = Encoding.UTF8.GetBytes(json);
					res.ContentType = "application/json; charset=utf-8";
				}
				else
				{
					body = ReadFile(path);
					if (Log != null) Log(_ctx.Request.HttpMethod + " /" + path + (body == null ? " -> 404" : " -> " + body.Length + " bytes"));
					if (body == null)
					{
						res.StatusCode = 404;
						body = Encoding.UTF8.GetBytes("not found");
					}
					res.ContentType = path.EndsWith(".json", StringComparison.Ordinal) ? "application/json; charset=utf-8" : "application/octet-stream";
				}
				res.ContentLength64 = body.Length;
				res.OutputStream.Write(body, 0, body.Length);
			}
			catch (Exception e)
			{
				if (Log != null) Log("error: " + e);
				try { res.StatusCode = 500; } catch (Exception) { }
			}
			finally
			{
				try { res.Close(); } catch (Exception) { }
			}
		}

		static NameValueCollection ReadForm(HttpListenerRequest _req)
		{
			NameValueCollection form = HttpUtility.ParseQueryString(_req.Url.Query);
			if (_req.HasEntityBody)
			{
				using (var reader = new StreamReader(_req.InputStream, Encoding.UTF8))
				{
					form.Add(HttpUtility.ParseQueryString(reader.ReadToEnd()));
				}
			}
			return form;
		}

		static string Describe(NameValueCollection _form)
		{
			var sb = new StringBuilder();
			foreach (string k in _form.AllKeys)
			{
				sb.Append(sb.Length == 0 ? "" : "&").Append(k).Append('=').Append(_form[k]);
			}
			return sb.ToString();
		}

		/// <summary>GET files: the master JSON, stage layouts, bundles and notice images.</summary>
		byte[] ReadFile(string _path)
		{
			if (_path == "master.json")
			{
				return Encoding.UTF8.GetBytes(m_master_text);
			}
			string[] parts = _path.Split('/');
			foreach (string p in parts)
			{
				if (p.Length == 0 || p == "." || p == "..") return null;
			}
			string file = null;
			if (parts[0] == "stage_layout" && parts.Length == 2)
			{
				file = Path.Combine(DataDir, "stage_layout", parts[1]);
			}
			else if (parts[0] == "asset" && parts.Length == 3)
			{
				file = Path.Combine(DataDir, "bundles", parts[2]);
			}
			else if (parts[0] == "images")
			{
				file = Path.Combine(DataDir, Path.Combine(parts));
			}
			return file != null && File.Exists(file) ? File.ReadAllBytes(file) : null;
		}
	}
}
