// Plain stand-in for the game's server: answers from files in a data folder on 127.0.0.1 and records every request it gets.
// Its socket.io endpoint (/socket.io/, engine.io text framing over a websocket) echoes a chat to every socket as the real server broadcasts it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Net.WebSockets;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;

namespace GameServer
{
	// One request as the server saw it (a socket.io event is Method "SOCKET", Route the event name, Data its payload). Params are the fields of the JSON object the client posts in the form field "data"
	// (strings as they are, other values as JSON text); a body without that field gives its form fields instead.
	public class Request
	{
		public string Method;
		public string Route;
		public string Body;
		public string Data;
		public Dictionary<string, string> Params = new Dictionary<string, string>();
	}

	// GET /a/b answers with <data>/a/b (404 when missing); POST /a/b answers with <data>/a/b.json, or with the plainest success
	// body when that file is missing. The client's encryption is not undone: keep RequestHandler.cryption off with this server.
	public class Server
	{
		public const string SuccessBody = "{\"error_code\":0,\"result\":\"success\"}";

		readonly List<Request> m_requests = new List<Request>();
		readonly List<WebSocket> m_sockets = new List<WebSocket>();
		HttpListener m_listener;
		string m_dataFolder;

		public int Port { get; private set; }

		// The folder the answers come from, where a test may lay an answer of its own between steps.
		public string DataFolder
		{
			get { return m_dataFolder; }
		}

		public string Url
		{
			get { return "http://127.0.0.1:" + Port + "/"; }
		}

		// A copy of the requests received so far, oldest first.
		public List<Request> Requests
		{
			get
			{
				lock (m_requests)
				{
					return new List<Request>(m_requests);
				}
			}
		}

		// Port 0 takes a free port (read it back from Port).
		public void Start(int port, string dataFolder)
		{
			if (port == 0)
			{
				TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
				probe.Start();
				port = ((IPEndPoint)probe.LocalEndpoint).Port;
				probe.Stop();
			}
			Port = port;
			m_dataFolder = Path.GetFullPath(dataFolder);
			m_listener = new HttpListener();
			m_listener.Prefixes.Add(Url);
			m_listener.Start();
			Task.Run(Loop);
		}

		public void Stop()
		{
			if (m_listener != null)
			{
				// The open sockets are closed first (close frames both ways): closing the listener under them writes an HTTP answer into the websocket.
				List<WebSocket> sockets;
				lock (m_sockets)
				{
					sockets = new List<WebSocket>(m_sockets);
				}
				foreach (WebSocket socket in sockets)
				{
					try
					{
						socket.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, "", CancellationToken.None).Wait(1000);
					}
					catch (Exception)
					{
					}
				}
				// each socket's loop takes itself off the list once the client's close frame is in
				for (int i = 0; i < 100 && SocketCount() > 0; i++)
				{
					Thread.Sleep(20);
				}
				m_listener.Close();
				m_listener = null;
			}
		}

		int SocketCount()
		{
			lock (m_sockets)
			{
				return m_sockets.Count;
			}
		}

		async Task Loop()
		{
			HttpListener listener = m_listener;
			while (listener.IsListening)
			{
				HttpListenerContext context;
				try
				{
					context = await listener.GetContextAsync();
				}
				catch (Exception)
				{
					return;
				}
				if (context.Request.IsWebSocketRequest && context.Request.Url.AbsolutePath.StartsWith("/socket.io/", StringComparison.Ordinal))
				{
					_ = Task.Run(() => SocketIO(context));
					continue;
				}
				_ = Task.Run(() => Answer(context));
			}
		}

		void Answer(HttpListenerContext context)
		{
			try
			{
				Request request = Record(context.Request);
				Console.WriteLine("[GameServer] " + request.Method + " " + request.Route + (request.Data != null ? " " + request.Data : ""));

				string path = FilePath(request.Route, request.Method == "POST" ? ".json" : "");
				byte[] body = null;
				if (path != null && File.Exists(path))
				{
					body = File.ReadAllBytes(path);
				}
				else if (request.Method == "POST")
				{
					body = Encoding.UTF8.GetBytes(SuccessBody);
				}

				HttpListenerResponse response = context.Response;
				if (body == null)
				{
					response.StatusCode = 404;
					body = Encoding.UTF8.GetBytes("not found: " + request.Route);
				}
				response.ContentLength64 = body.Length;
				response.OutputStream.Write(body, 0, body.Length);
				response.Close();
			}
			catch (Exception e)
			{
				Console.WriteLine("[GameServer] " + e.Message);
				context.Response.Abort();
			}
		}

		Request Record(HttpListenerRequest httpRequest)
		{
			Request request = new Request();
			request.Method = httpRequest.HttpMethod;
			request.Route = Uri.UnescapeDataString(httpRequest.Url.AbsolutePath);
			using (StreamReader reader = new StreamReader(httpRequest.InputStream, Encoding.UTF8))
			{
				request.Body = reader.ReadToEnd();
			}

			Dictionary<string, string> fields = ParseForm(request.Body);
			if (fields.TryGetValue("data", out request.Data))
			{
				ReadParams(request.Data, request.Params);
			}
			else
			{
				request.Params = fields;
			}

			lock (m_requests)
			{
				m_requests.Add(request);
			}
			return request;
		}

		static Dictionary<string, string> ParseForm(string body)
		{
			Dictionary<string, string> fields = new Dictionary<string, string>();
			foreach (string pair in body.Split('&', StringSplitOptions.RemoveEmptyEntries))
			{
				int at = pair.IndexOf('=');
				string name = at < 0 ? pair : pair.Substring(0, at);
				string value = at < 0 ? "" : pair.Substring(at + 1);
				fields[Unescape(name)] = Unescape(value);
			}
			return fields;
		}

		static string Unescape(string s)
		{
			return Uri.UnescapeDataString(s.Replace('+', ' '));
		}

		// Encrypted or otherwise not a JSON object: no params, the raw text stays in Data.
		static void ReadParams(string json, Dictionary<string, string> result)
		{
			try
			{
				using (JsonDocument doc = JsonDocument.Parse(json))
				{
					if (doc.RootElement.ValueKind != JsonValueKind.Object)
					{
						return;
					}
					foreach (JsonProperty property in doc.RootElement.EnumerateObject())
					{
						JsonElement value = property.Value;
						result[property.Name] = value.ValueKind == JsonValueKind.String ? value.GetString() : value.GetRawText();
					}
				}
			}
			catch (JsonException)
			{
			}
		}

		// socket.io: open, connect, then events 42["name",{"data":"..."}]. c2s_login keeps the user index; c2s_chat and
		// c2s_chat_clan go back to every socket as s2c_chat / s2c_chat_clan with {"name", "m"} in "data" (not encrypted).
		async Task SocketIO(HttpListenerContext context)
		{
			WebSocket socket = (await context.AcceptWebSocketAsync(null)).WebSocket;
			string user = "";
			lock (m_sockets)
			{
				m_sockets.Add(socket);
			}
			// WebSocketSharp, under the client's socket, fails on a message that comes before its open event has returned
			await Task.Delay(200);
			Send(socket, "0{\"sid\":\"" + Guid.NewGuid().ToString("N") + "\",\"upgrades\":[],\"pingInterval\":25000,\"pingTimeout\":60000,\"maxPayload\":1000000}");
			try
			{
				byte[] buffer = new byte[65536];
				while (socket.State == WebSocketState.Open)
				{
					StringBuilder text = new StringBuilder();
					WebSocketReceiveResult result;
					do
					{
						result = await socket.ReceiveAsync(new ArraySegment<byte>(buffer), CancellationToken.None);
						text.Append(Encoding.UTF8.GetString(buffer, 0, result.Count));
					}
					while (result.EndOfMessage == false);
					if (result.MessageType == WebSocketMessageType.Close)
					{
						if (socket.State == WebSocketState.CloseReceived)
						{
							await socket.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, "", CancellationToken.None);
						}
						break;
					}

					string packet = text.ToString();
					if (packet.StartsWith("40", StringComparison.Ordinal))
					{
						Send(socket, "40{\"sid\":\"" + Guid.NewGuid().ToString("N") + "\"}");
					}
					else if (packet.StartsWith("42", StringComparison.Ordinal))
					{
						user = OnEvent(packet.Substring(2), user);
					}
				}
			}
			catch (Exception e)
			{
				Console.WriteLine("[GameServer] socket: " + e.Message);
			}
			lock (m_sockets)
			{
				m_sockets.Remove(socket);
			}
		}

		string OnEvent(string json, string user)
		{
			string name;
			string data = null;
			using (JsonDocument doc = JsonDocument.Parse(json))
			{
				name = doc.RootElement[0].GetString();
				JsonElement field;
				if (doc.RootElement.GetArrayLength() > 1 && doc.RootElement[1].ValueKind == JsonValueKind.Object && doc.RootElement[1].TryGetProperty("data", out field))
				{
					data = field.ValueKind == JsonValueKind.String ? field.GetString() : field.GetRawText();
				}
			}

			Request request = new Request { Method = "SOCKET", Route = name, Body = json, Data = data };
			if (data != null)
			{
				ReadParams(data, request.Params);
			}
			lock (m_requests)
			{
				m_requests.Add(request);
			}
			Console.WriteLine("[GameServer] SOCKET " + name + " " + data);

			if (name == "c2s_login" && request.Params.ContainsKey("u_idx"))
			{
				return request.Params["u_idx"];
			}
			if (name == "c2s_chat" || name == "c2s_chat_clan")
			{
				string chat = JsonSerializer.Serialize(new Dictionary<string, string> { { "name", user }, { "m", data } });
				string packet = "42[" + JsonSerializer.Serialize("s2c_" + name.Substring(4)) + "," + JsonSerializer.Serialize(new Dictionary<string, string> { { "data", chat } }) + "]";
				List<WebSocket> sockets;
				lock (m_sockets)
				{
					sockets = new List<WebSocket>(m_sockets);
				}
				foreach (WebSocket socket in sockets)
				{
					Send(socket, packet);
				}
			}
			return user;
		}

		// One send at a time on a socket.
		static void Send(WebSocket socket, string packet)
		{
			byte[] bytes = Encoding.UTF8.GetBytes(packet);
			try
			{
				lock (socket)
				{
					socket.SendAsync(new ArraySegment<byte>(bytes), WebSocketMessageType.Text, true, CancellationToken.None).Wait();
				}
			}
			catch (Exception)
			{
			}
		}

		// The file for a route inside the data folder, or null for a route that leaves it.
		string FilePath(string route, string extension)
		{
			string path = Path.GetFullPath(Path.Combine(m_dataFolder, route.TrimStart('/') + extension));
			string root = m_dataFolder.TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
			return path.StartsWith(root, StringComparison.Ordinal) ? path : null;
		}
	}
}
