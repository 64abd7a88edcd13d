// Stand-in for the SmartFox 2X client: a real TCP client to the GameServer table server (newline-delimited JSON,
// SFSObject values typed as ["s"|"i"|"l"|"d"|"b", value]); events are queued on the socket thread and delivered
// from ProcessEvents when ThreadSafeMode is on. A host given as "host:port" overrides the port passed to Connect.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading;
using Sfs2X.Core;
using Sfs2X.Entities;
using Sfs2X.Entities.Data;
using Sfs2X.Requests;

namespace Sfs2X
{
	/// <summary>
	/// Connect starts a background thread that opens the socket and raises the connection result.
	/// The thread then reads lines until the stream ends, turning login, join, roomRemove and ext
	/// messages into events and keeping joined rooms by name. Raise builds each event's parameter
	/// table from key/value pairs and queues it, or calls the listeners at once on the socket
	/// thread when ThreadSafeMode is off. Listeners, rooms, the queue and the manual-close flag
	/// share one lock. Dispatch copies the listener list first, so a listener may add or remove
	/// listeners. Requests are sent as single JSON lines and are dropped while not connected.
	/// </summary>
	public class SmartFox
	{
		readonly object sync = new object();
		readonly Dictionary<string, List<EventListenerDelegate>> listeners = new Dictionary<string, List<EventListenerDelegate>>();
		readonly Queue<BaseEvent> queue = new Queue<BaseEvent>();
		readonly Dictionary<string, Room> rooms = new Dictionary<string, Room>();
		TcpClient client;
		StreamWriter writer;
		bool manualClose;

		public bool ThreadSafeMode = true;
		/// <summary>
		/// This flag does nothing here, while the SmartFox client uses it to fall back to an HTTP
		/// tunnel.
		/// </summary>
		public bool UseBlueBox;
		public bool IsConnected { get; private set; }
		public bool IsConnecting { get; private set; }
		public string ConnectionMode { get { return "socket"; } }

		public SmartFox() { }
		/// <summary>
		/// debug is ignored here, while the SmartFox client uses it to turn on debug logging.
		/// </summary>
		public SmartFox(bool debug) { }

		public void AddEventListener(string type, EventListenerDelegate listener)
		{
			lock (sync)
			{
				if (!listeners.TryGetValue(type, out List<EventListenerDelegate> l)) listeners[type] = l = new List<EventListenerDelegate>();
				l.Add(listener);
			}
		}

		public void RemoveEventListener(string type, EventListenerDelegate listener)
		{
			lock (sync) { if (listeners.TryGetValue(type, out List<EventListenerDelegate> l)) l.Remove(listener); }
		}

		public void RemoveAllEventListeners() { lock (sync) listeners.Clear(); }

		public Room GetRoomByName(string name)
		{
			lock (sync) return name != null && rooms.TryGetValue(name, out Room r) ? r : null;
		}

		public void Connect(string host, int port)
		{
			if (IsConnected || IsConnecting) return;
			int colon = host.LastIndexOf(':');
			if (colon > 0) { port = int.Parse(host.Substring(colon + 1)); host = host.Substring(0, colon); }
			IsConnecting = true;
			manualClose = false;
			new Thread(() => Run(host, port)) { IsBackground = true, Name = "Sfs2X" }.Start();
		}

		void Run(string host, int port)
		{
			StreamReader reader;
			try
			{
				client = new TcpClient();
				client.Connect(host, port);
				NetworkStream stream = client.GetStream();
				writer = new StreamWriter(stream, new UTF8Encoding(false)) { AutoFlush = true, NewLine = "\n" };
				reader = new StreamReader(stream, Encoding.UTF8);
				IsConnected = true;
			}
			catch (Exception ex)
			{
				IsConnecting = false;
				Raise(SFSEvent.CONNECTION, "success", false, "errorMessage", ex.Message);
				return;
			}
			IsConnecting = false;
			Raise(SFSEvent.CONNECTION, "success", true);
			try
			{
				string line;
				while ((line = reader.ReadLine()) != null) Receive(JsonNode.Parse(line).AsObject());
			}
			catch (Exception) { }
			bool wasManual;
			lock (sync) { wasManual = manualClose; rooms.Clear(); }
			IsConnected = false;
			if (!wasManual) Raise(SFSEvent.CONNECTION_LOST, "reason", "unknown");
		}

		void Receive(JsonObject m)
		{
			switch ((string)m["op"])
			{
				case "login":
					if ((bool)m["ok"]) Raise(SFSEvent.LOGIN, "zone", (string)m["zone"]);
					else Raise(SFSEvent.LOGIN_ERROR, "errorMessage", (string)m["error"], "errorCode", (short)1);
					break;
				case "join":
					Room room = new Room((int)m["id"], (string)m["room"]);
					lock (sync) rooms[room.Name] = room;
					Raise(SFSEvent.ROOM_JOIN, "room", room);
					break;
				case "roomRemove":
					Room gone;
					lock (sync) { rooms.TryGetValue((string)m["room"], out gone); rooms.Remove((string)m["room"]); }
					if (gone != null) Raise(SFSEvent.ROOM_REMOVE, "room", gone);
					break;
				case "ext":
					Raise(SFSEvent.EXTENSION_RESPONSE, "cmd", (string)m["cmd"], "params", SFSObject.FromWire(m["p"].AsObject()));
					break;
			}
		}

		void Raise(string type, params object[] kv)
		{
			Hashtable p = new Hashtable();
			for (int i = 0; i < kv.Length; i += 2) p[kv[i]] = kv[i + 1];
			BaseEvent e = new SFSEvent(type, p);
			if (ThreadSafeMode) lock (sync) queue.Enqueue(e);
			else Dispatch(e);
		}

		void Dispatch(BaseEvent e)
		{
			EventListenerDelegate[] l;
			lock (sync) l = listeners.TryGetValue(e.Type, out List<EventListenerDelegate> found) ? found.ToArray() : new EventListenerDelegate[0];
			foreach (EventListenerDelegate d in l) d(e);
		}

		public void ProcessEvents()
		{
			while (true)
			{
				BaseEvent e;
				lock (sync) { if (queue.Count == 0) return; e = queue.Dequeue(); }
				Dispatch(e);
			}
		}

		public void Send(IRequest request)
		{
			if (!IsConnected) return;
			string line = request.ToWire().ToJsonString();
			try { lock (writer) writer.WriteLine(line); } catch (Exception) { }
		}

		public void Disconnect()
		{
			if (client == null || !IsConnected) return;
			lock (sync) manualClose = true;
			client.Close();
			IsConnected = false;
			Raise(SFSEvent.CONNECTION_LOST, "reason", "manual");
		}
	}
}

namespace Sfs2X.Core
{
	public delegate void EventListenerDelegate(BaseEvent evt);

	public class BaseEvent
	{
		public string Type { get; private set; }
		public IDictionary Params { get; private set; }
		public BaseEvent(string type, IDictionary args) { Type = type; Params = args ?? new Hashtable(); }
	}

	public class SFSEvent : BaseEvent
	{
		public const string CONNECTION = "connection";
		public const string CONNECTION_LOST = "connectionLost";
		public const string CONNECTION_RESUME = "connectionResume";
		public const string CONNECTION_RETRY = "connectionRetry";
		public const string LOGIN = "login";
		public const string LOGIN_ERROR = "loginError";
		public const string LOGOUT = "logout";
		public const string ROOM_JOIN = "roomJoin";
		public const string ROOM_REMOVE = "roomRemove";
		public const string EXTENSION_RESPONSE = "extensionResponse";
		public const string PUBLIC_MESSAGE = "publicMessage";
		public const string OBJECT_MESSAGE = "objectMessage";
		public SFSEvent(string type, IDictionary args) : base(type, args) { }
	}
}

namespace Sfs2X.Entities
{
	public class Room
	{
		public int Id { get; private set; }
		public string Name { get; private set; }
		public Room(int id, string name) { Id = id; Name = name; }
	}
}

namespace Sfs2X.Entities.Data
{
	public interface ISFSObject
	{
		void PutUtfString(string key, string val);
		void PutInt(string key, int val);
		void PutLong(string key, long val);
		void PutDouble(string key, double val);
		void PutBool(string key, bool val);
		string GetUtfString(string key);
		int GetInt(string key);
		long GetLong(string key);
		double GetDouble(string key);
		bool GetBool(string key);
	}

	public class SFSObject : ISFSObject
	{
		readonly Dictionary<string, object> data = new Dictionary<string, object>();

		public static SFSObject NewInstance() { return new SFSObject(); }
		public void PutUtfString(string key, string val) { data[key] = val; }
		public void PutInt(string key, int val) { data[key] = val; }
		public void PutLong(string key, long val) { data[key] = val; }
		public void PutDouble(string key, double val) { data[key] = val; }
		public void PutBool(string key, bool val) { data[key] = val; }
		public bool ContainsKey(string key) { return data.ContainsKey(key); }
		public string GetUtfString(string key) { return data.TryGetValue(key, out object v) ? (string)v : null; }
		public int GetInt(string key) { return data.TryGetValue(key, out object v) ? Convert.ToInt32(v) : 0; }
		public long GetLong(string key) { return data.TryGetValue(key, out object v) ? Convert.ToInt64(v) : 0; }
		public double GetDouble(string key) { return data.TryGetValue(key, out object v) ? Convert.ToDouble(v) : 0; }
		public bool GetBool(string key) { return data.TryGetValue(key, out object v) && (bool)v; }

		internal JsonObject ToWire()
		{
			JsonObject o = new JsonObject();
			foreach (KeyValuePair<string, object> kv in data)
			{
				object v = kv.Value;
				if (v is string || v == null) o[kv.Key] = new JsonArray("s", (string)v);
				else if (v is int i) o[kv.Key] = new JsonArray("i", i);
				else if (v is long l) o[kv.Key] = new JsonArray("l", l);
				else if (v is double d) o[kv.Key] = new JsonArray("d", d);
				else o[kv.Key] = new JsonArray("b", (bool)v);
			}
			return o;
		}

		internal static SFSObject FromWire(JsonObject o)
		{
			SFSObject s = new SFSObject();
			foreach (KeyValuePair<string, JsonNode> kv in o)
			{
				JsonNode v = kv.Value[1];
				switch ((string)kv.Value[0])
				{
					case "s": s.data[kv.Key] = (string)v; break;
					case "i": s.data[kv.Key] = (int)v; break;
					case "l": s.data[kv.Key] = (long)v; break;
					case "d": s.data[kv.Key] = (double)v; break;
					default: s.data[kv.Key] = (bool)v; break;
				}
			}
			return s;
		}
	}
}

namespace Sfs2X.Requests
{
	public interface IRequest { JsonObject ToWire(); }

	public class LoginRequest : IRequest
	{
		readonly string user, password, zone;
		public LoginRequest(string userName, string password, string zoneName) { user = userName; this.password = password; zone = zoneName; }
		public JsonObject ToWire() { return new JsonObject { ["op"] = "login", ["user"] = user, ["password"] = password, ["zone"] = zone }; }
	}

	public class ExtensionRequest : IRequest
	{
		readonly string cmd;
		readonly SFSObject parameters;
		readonly Room room;
		/// <summary>
		/// useUDP is ignored, so every request goes over the one TCP stream.
		/// </summary>
		public ExtensionRequest(string extCmd, ISFSObject parameters, Room room = null, bool useUDP = false)
		{
			cmd = extCmd; this.parameters = (SFSObject)parameters ?? new SFSObject(); this.room = room;
		}
		public JsonObject ToWire() { return new JsonObject { ["op"] = "ext", ["cmd"] = cmd, ["room"] = room == null ? null : room.Name, ["p"] = parameters.ToWire() }; }
	}
}

// Namespaces that src only names in `using` directives.
namespace Sfs2X.Util { public static class ConfigDefaults { } }
namespace Sfs2X.Logging { public enum LogLevel { DEBUG, INFO, WARN, ERROR } }
namespace Sfs2X.Exceptions { public class SFSError : Exception { public SFSError(string message) : base(message) { } } }
namespace Sfs2X.Entities.Variables { public interface UserVariable { } }
