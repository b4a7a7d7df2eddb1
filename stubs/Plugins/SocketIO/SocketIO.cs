// Small working version of SocketIO for Unity written for this project: a socket.io client (engine.io v4 text framing) over WebSocketSharp; JSON goes through Newtonsoft.Json.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;
using WebSocketSharp;

// A JSON value as the socket hands it over.
public class JSONObject
{
	private readonly JToken m_token;

	private JSONObject(JToken token)
	{
		m_token = token;
	}

	public static JSONObject Create(string val, int maxDepth = -2, bool storeExcessLevels = false, bool strict = false)
	{
		using (JsonTextReader reader = new JsonTextReader(new StringReader(val)))
		{
			reader.DateParseHandling = DateParseHandling.None;
			return new JSONObject(JToken.ReadFrom(reader));
		}
	}

	internal static JSONObject From(JToken token)
	{
		return token == null ? null : new JSONObject(token);
	}

	// The field names of an object, in order; empty for anything else.
	public List<string> keys
	{
		get
		{
			List<string> result = new List<string>();
			JObject obj = m_token as JObject;
			if (obj != null)
			{
				foreach (JProperty property in obj.Properties())
				{
					result.Add(property.Name);
				}
			}
			return result;
		}
	}

	public JSONObject this[string key]
	{
		get
		{
			JObject obj = m_token as JObject;
			return obj == null ? null : From(obj[key]);
		}
	}

	public bool IsString
	{
		get { return m_token.Type == JTokenType.String; }
	}

	public string str
	{
		get { return IsString ? (string)m_token : null; }
	}

	public override string ToString()
	{
		return m_token.ToString(Formatting.None);
	}
}

namespace SocketIO
{
	public class SocketIOEvent
	{
		public string name;
		public JSONObject data;

		public SocketIOEvent(string name, JSONObject data)
		{
			this.name = name;
			this.data = data;
		}
	}

	// Talks socket.io to the server at url. Messages arrive on the socket's thread and are queued; Update hands them to the
	// handlers on the main thread. Besides the server's events it raises "open", "connect", "disconnect", "close" and "error".
	// The server sends the pings (engine.io v4), the client answers them; reconnectDelay and the ping settings are only held.
	public class SocketIOComponent : MonoBehaviour
	{
		public string url = "ws://127.0.0.1:4567/socket.io/?EIO=4&transport=websocket";
		public int reconnectDelay = 5;
		public float pingInterval = 25f;
		public float pingTimeout = 60f;

		private WebSocket m_socket;
		private volatile bool m_connected;
		private readonly Dictionary<string, List<Action<SocketIOEvent>>> m_handlers = new Dictionary<string, List<Action<SocketIOEvent>>>();
		private readonly ConcurrentQueue<SocketIOEvent> m_received = new ConcurrentQueue<SocketIOEvent>();

		public bool IsConnected
		{
			get { return m_connected; }
		}

		public void SetURL(string url)
		{
			this.url = url;
		}

		public void On(string ev, Action<SocketIOEvent> callback)
		{
			List<Action<SocketIOEvent>> list;
			if (!m_handlers.TryGetValue(ev, out list))
			{
				list = new List<Action<SocketIOEvent>>();
				m_handlers.Add(ev, list);
			}
			list.Add(callback);
		}

		public void Connect()
		{
			Drop();
			WebSocket socket = new WebSocket(url);
			socket.OnOpen += (sender, e) =>
			{
				if (socket != m_socket)
				{
					return;
				}
				m_connected = true;
				m_received.Enqueue(new SocketIOEvent("open", null));
			};
			socket.OnMessage += (sender, e) =>
			{
				if (e.IsText && socket == m_socket)
				{
					Receive(socket, e.Data);
				}
			};
			socket.OnError += (sender, e) =>
			{
				if (socket == m_socket)
				{
					m_received.Enqueue(new SocketIOEvent("error", null));
				}
			};
			socket.OnClose += (sender, e) =>
			{
				if (socket != m_socket)
				{
					return;
				}
				if (m_connected)
				{
					m_connected = false;
					m_received.Enqueue(new SocketIOEvent("disconnect", null));
				}
				m_received.Enqueue(new SocketIOEvent("close", null));
			};
			m_socket = socket;
			// WebSocketSharp's own ...Async calls use delegate BeginInvoke, which .NET does not have
			Task.Run(() => socket.Connect());
		}

		public void Close()
		{
			if (m_socket != null && m_socket.ReadyState == WebSocketState.Open)
			{
				m_socket.Send("41");
				WebSocket closing = m_socket;
				Task.Run(() => closing.Close());
			}
		}

		// Sends 42["ev",data].
		public void Emit(string ev, JSONObject data)
		{
			if (m_socket == null || m_socket.ReadyState != WebSocketState.Open)
			{
				Debug.LogWarning("SocketIOComponent: not connected, " + ev + " is not sent");
				return;
			}
			m_socket.Send("42[" + JsonConvert.ToString(ev) + (data == null ? "" : "," + data.ToString()) + "]");
		}

		// Runs on the socket's thread: answers the transport packets, queues the events.
		private void Receive(WebSocket socket, string packet)
		{
			if (packet.StartsWith("0", StringComparison.Ordinal))
			{
				socket.Send("40");
			}
			else if (packet == "2")
			{
				socket.Send("3");
			}
			else if (packet.StartsWith("40", StringComparison.Ordinal))
			{
				m_received.Enqueue(new SocketIOEvent("connect", null));
			}
			else if (packet.StartsWith("41", StringComparison.Ordinal))
			{
				m_received.Enqueue(new SocketIOEvent("disconnect", null));
			}
			else if (packet.StartsWith("44", StringComparison.Ordinal))
			{
				m_received.Enqueue(new SocketIOEvent("error", null));
			}
			else if (packet.StartsWith("42", StringComparison.Ordinal))
			{
				int start = packet.IndexOf('[');
				JArray args = start < 0 ? null : JArray.Parse(packet.Substring(start));
				if (args != null && args.Count > 0)
				{
					m_received.Enqueue(new SocketIOEvent((string)args[0], JSONObject.From(args.Count > 1 ? args[1] : null)));
				}
			}
		}

		private void Update()
		{
			SocketIOEvent ev;
			while (m_received.TryDequeue(out ev))
			{
				List<Action<SocketIOEvent>> list;
				if (m_handlers.TryGetValue(ev.name, out list))
				{
					foreach (Action<SocketIOEvent> handler in list.ToArray())
					{
						handler(ev);
					}
				}
			}
		}

		private void Drop()
		{
			if (m_socket != null)
			{
				WebSocket old = m_socket;
				m_socket = null;
				m_connected = false;
				if (old.ReadyState == WebSocketState.Open)
				{
					Task.Run(() => old.Close());
				}
			}
		}

		private void OnDestroy()
		{
			Drop();
		}
	}
}
