// The SmartFox table server stand-in: TCP on 127.0.0.1, newline-delimited JSON (the wire of stubs/Plugins/Sfs2X),
// zone login ("Pokerzone"/"Blackjackzone"), the "joinRoom" extension request, ping-pong, and one table per joined client.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading;
using System.Threading.Tasks;

namespace GameServer
{
    public sealed class TableServer
    {
        readonly TcpListener listener;
        readonly List<TableSession> sessions = new List<TableSession>();
        int nextRoomId;

        public TableServer(int port) { listener = new TcpListener(IPAddress.Loopback, port); }

        public int Port { get { return ((IPEndPoint)listener.LocalEndpoint).Port; } }

        public void Start()
        {
            listener.Start();
            new Thread(Accept) { IsBackground = true, Name = "TableServer" }.Start();
        }

        public void Stop()
        {
            listener.Stop();
            lock (sessions) { foreach (TableSession s in sessions) s.Close(); sessions.Clear(); }
        }

        void Accept()
        {
            try
            {
                while (true)
                {
                    TableSession s = new TableSession(listener.AcceptTcpClient(), this);
                    lock (sessions) sessions.Add(s);
                    new Thread(s.Run) { IsBackground = true, Name = "TableSession" }.Start();
                }
            }
            catch (Exception) { }
        }

        internal int NewRoomId() { return Interlocked.Increment(ref nextRoomId); }
        internal void Remove(TableSession s) { lock (sessions) sessions.Remove(s); }
    }

    // The typed values of an incoming SFSObject: {"key":["i"|"l"|"d"|"s"|"b", value]}.
    sealed class SfsParams
    {
        readonly JsonObject o;
        public SfsParams(JsonObject o) { this.o = o ?? new JsonObject(); }
        JsonNode V(string k) { return o[k] == null ? null : o[k][1]; }
        public string Str(string k) { JsonNode v = V(k); return v == null ? null : v.ToString(); }
        public long Long(string k) { JsonNode v = V(k); return v == null ? 0 : (long)v.GetValue<double>(); }
        public int Int(string k) { return (int)Long(k); }
        public double Dbl(string k) { JsonNode v = V(k); return v == null ? 0 : v.GetValue<double>(); }
        public bool Bool(string k) { JsonNode v = V(k); return v != null && v.GetValue<bool>(); }
    }

    sealed class TableSession
    {
        readonly TcpClient client;
        readonly TableServer server;
        readonly StreamWriter writer;
        string zone;
        TableBase table;

        public TableSession(TcpClient client, TableServer server)
        {
            this.client = client; this.server = server;
            writer = new StreamWriter(client.GetStream(), new UTF8Encoding(false)) { AutoFlush = true, NewLine = "\n" };
        }

        public void Run()
        {
            try
            {
                StreamReader reader = new StreamReader(client.GetStream(), Encoding.UTF8);
                string line;
                while ((line = reader.ReadLine()) != null) Handle(JsonNode.Parse(line).AsObject());
            }
            catch (Exception e) when (e is IOException || e is ObjectDisposedException || e is SocketException) { }
            Close();
            server.Remove(this);
        }

        public void Close()
        {
            if (table != null) lock (table) { table.closed = true; World.Api?.TableOpen(table.userId, table.room, false); }
            client.Close();
        }

        void Handle(JsonObject m)
        {
            if ((string)m["op"] == "login")
            {
                zone = (string)m["zone"];
                bool ok = zone == "Pokerzone" || zone == "Blackjackzone";
                Write(new JsonObject { ["op"] = "login", ["ok"] = ok, ["zone"] = zone, ["error"] = ok ? null : "Zone not found: " + zone });
                return;
            }
            if ((string)m["op"] != "ext") return;
            string cmd = (string)m["cmd"];
            SfsParams p = new SfsParams(m["p"] as JsonObject);
            if (cmd == "joinRoom")
            {
                if (zone == null || table != null) return;
                string room = p.Str("roomId");
                table = zone == "Pokerzone" ? new PokerTable() : (TableBase)new BlackjackTable();
                table.session = this; table.room = room;
                Write(new JsonObject { ["op"] = "join", ["room"] = room, ["id"] = server.NewRoomId() });
                lock (table) table.Send("onRoomJoined", new JsonObject(), "serverTime", TableBase.Now());
            }
            else if (cmd == "updatePingPongRequest")
            {
                if (table == null) return;
                lock (table) table.Send("pingPongResponds", new JsonObject(), "clientTime", p.Dbl("clientTime"), "serverTime", TableBase.Now(), "tokenUpdated", false);
            }
            else if (table != null)
            {
                lock (table) if (!table.closed) table.Handle(cmd, p);
            }
        }

        internal void Write(JsonObject m)
        {
            try { lock (writer) writer.WriteLine(m.ToJsonString()); } catch (Exception) { }
        }
    }

    abstract class TableBase
    {
        internal TableSession session;
        internal string room;
        internal int userId; // the seated user, once known
        internal bool closed;

        public abstract void Handle(string cmd, SfsParams p);

        public static double Now() { return DateTimeOffset.UtcNow.ToUnixTimeMilliseconds(); }

        // An extension response: "sourceRoom", "time" and the payload as the JSON text "jsonformat", plus typed extras.
        public void Send(string cmd, JsonObject payload, params object[] extra)
        {
            JsonObject p = new JsonObject
            {
                ["sourceRoom"] = new JsonArray("s", room),
                ["time"] = new JsonArray("d", Now()),
                ["jsonformat"] = new JsonArray("s", payload.ToJsonString()),
            };
            for (int i = 0; i < extra.Length; i += 2)
            {
                object v = extra[i + 1];
                p[(string)extra[i]] = v is bool b ? new JsonArray("b", b) : v is string s ? new JsonArray("s", s) : new JsonArray("d", Convert.ToDouble(v));
            }
            session.Write(new JsonObject { ["op"] = "ext", ["cmd"] = cmd, ["p"] = p });
        }

        // Runs the action later under the table's lock, unless the table was closed meanwhile.
        protected void Later(int ms, Action a)
        {
            Task.Delay(ms).ContinueWith(_ => { lock (this) if (!closed) a(); });
        }

        protected static JsonObject Card(int c) { return new JsonObject { ["suit"] = c / 13, ["value"] = c % 13 }; }

        protected static JsonArray Cards(IEnumerable<int> cs)
        {
            JsonArray a = new JsonArray();
            foreach (int c in cs) a.Add(Card(c));
            return a;
        }

        // Cards are 0..51: suit = c / 13 (clubs, diamonds, hearts, spades), value = c % 13 (two .. ace), as PokerCard reads them.
        protected static List<int> Shuffled(int decks)
        {
            List<int> d = new List<int>();
            for (int i = 0; i < 52 * decks; i++) d.Add(i % 52);
            for (int i = d.Count - 1; i > 0; i--) { int j = Random.Shared.Next(i + 1); (d[i], d[j]) = (d[j], d[i]); }
            return d;
        }

        protected static int Draw(List<int> deck) { int c = deck[deck.Count - 1]; deck.RemoveAt(deck.Count - 1); return c; }
    }
}
