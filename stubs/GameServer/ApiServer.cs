// The game's REST API stand-in: HTTP on 127.0.0.1, takes the client's form field "data" (JSON) posted to ".../v1.0/<method>.json"
// and answers {"data":{"responseList":[reply],"time":"<ms>"}}, each reply carrying the "cmd" its service routes by and the request's cmdId.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading.Tasks;

namespace GameServer
{
    public sealed partial class ApiServer
    {
        readonly int port, tablePort;
        readonly World w = new World();
        HttpListener listener;

        public ApiServer(int port, int tablePort) { this.port = port; this.tablePort = tablePort; w.Images = "http://127.0.0.1:" + port + "/images/"; World.Api = w; }

        public void Start()
        {
            listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            Task.Run(Loop);
        }

        public void Stop()
        {
            var l = listener; listener = null;
            try { l?.Stop(); l?.Close(); } catch (ObjectDisposedException) { }
        }

        async Task Loop()
        {
            var l = listener;
            while (l != null && l.IsListening)
            {
                HttpListenerContext ctx;
                try { ctx = await l.GetContextAsync(); } catch (Exception) { return; }
                _ = Task.Run(() => Serve(ctx));
            }
        }

        // The offer's pictures (its banner and the deals button's), a blank 1x1 PNG.
        static readonly byte[] Blank = Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAQAAAC1HAwCAAAAC0lEQVR42mNkYAAAAAYAAjCB0C8AAAAASUVORK5CYII=");

        void Serve(HttpListenerContext ctx)
        {
            string path = ctx.Request.Url.AbsolutePath;
            if (path.StartsWith("/images/"))
            {
                ctx.Response.ContentType = "image/png";
                try { ctx.Response.OutputStream.Write(Blank, 0, Blank.Length); ctx.Response.Close(); } catch (Exception) { }
                return;
            }
            int at = path.IndexOf("v1.0/", StringComparison.Ordinal);
            string body;
            using (var r = new StreamReader(ctx.Request.InputStream, Encoding.UTF8)) body = r.ReadToEnd();
            JsonObject req = ParseData(body, ctx.Request.ContentType) ?? new JsonObject();
            JsonObject reply;
            lock (w) reply = Handle(at < 0 ? path : path.Substring(at), req);
            var envelope = new JsonObject { ["data"] = new JsonObject { ["responseList"] = new JsonArray(reply), ["time"] = World.NowMs.ToString("F0") } };
            byte[] bytes = Encoding.UTF8.GetBytes(envelope.ToJsonString());
            ctx.Response.StatusCode = at < 0 ? 404 : 200;
            ctx.Response.ContentType = "application/json";
            ctx.Response.ContentLength64 = bytes.Length;
            try { ctx.Response.OutputStream.Write(bytes, 0, bytes.Length); ctx.Response.Close(); } catch (Exception) { }
        }

        // The client posts a form with one field "data" holding the JSON (url-encoded or multipart); a bare JSON body is taken as is.
        static JsonObject ParseData(string body, string contentType)
        {
            string json = body;
            if (contentType != null && contentType.StartsWith("multipart/", StringComparison.OrdinalIgnoreCase))
            {
                int name = body.IndexOf("name=\"data\"", StringComparison.Ordinal);
                int start = name < 0 ? -1 : body.IndexOf("\r\n\r\n", name, StringComparison.Ordinal);
                string boundary = "--" + contentType.Substring(contentType.IndexOf("boundary=", StringComparison.Ordinal) + 9).Trim('"');
                if (start >= 0) { start += 4; json = body.Substring(start, body.IndexOf("\r\n" + boundary, start, StringComparison.Ordinal) - start); }
            }
            else if (!body.TrimStart().StartsWith("{"))
            {
                foreach (var pair in body.Split('&'))
                {
                    int eq = pair.IndexOf('=');
                    if (eq > 0 && WebUtility.UrlDecode(pair.Substring(0, eq)) == "data") json = WebUtility.UrlDecode(pair.Substring(eq + 1));
                }
            }
            try { return JsonNode.Parse(json) as JsonObject; } catch (Exception) { return null; }
        }

        JsonObject Handle(string method, JsonObject req)
        {
            var user = w.ByToken(Str(req, "token"));
            if (user != null) user.LastSeen = World.NowMs;
            JsonObject reply;
            if (!handlers.TryGetValue(method, out var h)) reply = Error("unknown_method", "Unknown method " + method);
            else if (user == null && !noUser.Contains(method)) reply = Error("session_expired", "Not logged in");
            else reply = h(req, user);
            if (req["cmdId"] != null) reply["cmdId"] = Num(req, "cmdId");
            return reply;
        }

        // The "Error" reply that ErrorService reads (PokerController aborts a join only on action "close_game").
        static JsonObject Error(string languageKey, string message, string headerKey = "error", string action = "none") => new JsonObject
        {
            ["cmd"] = "Error", ["code"] = 1, ["messageCode"] = 1, ["message"] = message, ["headerKey"] = headerKey,
            ["languageKey"] = languageKey, ["buttonKey"] = "ok", ["action"] = action,
        };

        static JsonObject Cmd(string cmd, JsonObject o = null) { o ??= new JsonObject(); o["cmd"] = cmd; return o; }

        // Numbers may arrive as JSON numbers or as strings (e.g. bigWinId).
        static double Num(JsonObject o, string key, double dflt = 0)
        {
            var n = o?[key] as JsonValue;
            if (n == null) return dflt;
            if (n.TryGetValue(out double d)) return d;
            if (n.TryGetValue(out long l)) return l;
            if (n.TryGetValue(out int i)) return i;
            if (n.TryGetValue(out string s) && double.TryParse(s, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out d)) return d;
            if (n.TryGetValue(out bool b)) return b ? 1 : 0;
            return dflt;
        }
        static int Int(JsonObject o, string key, int dflt = 0) => (int)Num(o, key, dflt);
        static string Str(JsonObject o, string key) => o?[key] is JsonValue v && v.TryGetValue(out string s) ? s : (o?[key] is JsonValue n ? n.ToJsonString() : "");
        static bool Bool(JsonObject o, string key) => Num(o, key) != 0;
    }
}
