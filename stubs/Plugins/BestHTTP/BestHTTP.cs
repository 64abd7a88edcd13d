// Stand-in for BestHTTP: real HTTP over HttpClient (file:// read from disk); results and callbacks land on the main thread via Frames.Post.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net.Http;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;

namespace BestHTTP.Logger
{
    /// <summary>
    /// Send marks a request Processing and runs it on a worker task, where HTTPManager.Run either
    /// reads a file URI from disk or sends it through the shared HttpClient with its fields and
    /// headers, copying the body in 16384-byte reads. The outcome is classed as Finished, Aborted,
    /// ConnectionTimedOut, TimedOut or Error and given to Complete, which sets State and Response
    /// once and then invokes the callback; coroutines poll MoveNext until then.
    /// </summary>
    public enum Loglevels { All, Information, Warning, Error, Exception, None }
    public class DefaultLogger { public Loglevels Level = Loglevels.Error; }
}

namespace BestHTTP.Authentication
{
    public enum AuthenticationTypes { Unknown, Basic, Digest }
}

namespace BestHTTP
{
    public enum HTTPMethods { Get, Head, Post, Put, Delete, Patch }
    public enum HTTPRequestStates { Initial, Queued, Processing, Finished, Error, Aborted, ConnectionTimedOut, TimedOut }
    public delegate void OnRequestFinishedDelegate(HTTPRequest originalRequest, HTTPResponse response);
    public delegate void OnDownloadProgressDelegate(HTTPRequest originalRequest, int downloaded, int downloadLength);

    public static class HTTPManager
    {
        public static Logger.DefaultLogger Logger = new Logger.DefaultLogger();

        static readonly HttpRequestOptionsKey<HTTPRequest> Key = new HttpRequestOptionsKey<HTTPRequest>("req");
        // One pooled client; the connect step honours each request's own ConnectTimeout.
        static readonly HttpClient Client = new HttpClient(new SocketsHttpHandler
        {
            AutomaticDecompression = System.Net.DecompressionMethods.None,
            UseCookies = false,
            ConnectCallback = async (ctx, ct) =>
            {
                ctx.InitialRequestMessage.Options.TryGetValue(Key, out HTTPRequest req);
                var s = new Socket(SocketType.Stream, ProtocolType.Tcp) { NoDelay = true };
                using var cts = CancellationTokenSource.CreateLinkedTokenSource(ct);
                if (req != null && req.ConnectTimeout > TimeSpan.Zero) cts.CancelAfter(req.ConnectTimeout);
                try { await s.ConnectAsync(ctx.DnsEndPoint, cts.Token); }
                catch (OperationCanceledException) when (!ct.IsCancellationRequested)
                { s.Dispose(); if (req != null) req.connectTimedOut = true; throw new TimeoutException("Connection timed out"); }
                catch { s.Dispose(); throw; }
                return new NetworkStream(s, true);
            }
        }) { Timeout = Timeout.InfiniteTimeSpan };

        internal static async Task<HTTPResponse> Run(HTTPRequest r, CancellationToken ct)
        {
            if (r.Uri.IsFile) return new HTTPResponse { StatusCode = 200, Data = await File.ReadAllBytesAsync(r.Uri.LocalPath, ct) };
            var msg = new HttpRequestMessage(new HttpMethod(r.MethodType.ToString().ToUpperInvariant()), r.Uri);
            msg.Options.Set(Key, r);
            if (r.fields.Count > 0) msg.Content = new FormUrlEncodedContent(r.fields);
            if (r.DisableCache) msg.Headers.TryAddWithoutValidation("Cache-Control", "no-cache");
            bool customEncoding = false;
            foreach (var h in r.headers)
            {
                customEncoding |= h.Key.Equals("Accept-Encoding", StringComparison.OrdinalIgnoreCase);
                if (!msg.Headers.TryAddWithoutValidation(h.Key, h.Value)) msg.Content?.Headers.TryAddWithoutValidation(h.Key, h.Value);
            }
            if (!customEncoding) msg.Headers.TryAddWithoutValidation("Accept-Encoding", "gzip, identity");
            using var resp = await Client.SendAsync(msg, HttpCompletionOption.ResponseHeadersRead, ct);
            var result = new HTTPResponse { StatusCode = (int)resp.StatusCode, Message = resp.ReasonPhrase };
            foreach (var h in resp.Headers.Concat(resp.Content.Headers)) result.Headers[h.Key.ToLowerInvariant()] = h.Value.ToList();
            int length = (int)(resp.Content.Headers.ContentLength ?? 0), read = 0, n;
            Stream body = await resp.Content.ReadAsStreamAsync(ct);
            if (resp.Content.Headers.ContentEncoding.Contains("gzip")) body = new GZipStream(body, CompressionMode.Decompress);
            var ms = new MemoryStream();
            var buf = new byte[16384];
            while ((n = await body.ReadAsync(buf, ct)) > 0)
            {
                ms.Write(buf, 0, n);
                read += n;
                if (r.OnProgress != null) { int done = read; Frames.Post(() => r.OnProgress?.Invoke(r, done, Math.Max(length, done))); }
            }
            result.Data = ms.ToArray();
            return result;
        }
    }

    public class HTTPResponse
    {
        public int StatusCode;
        public string Message;
        public byte[] Data;
        public Dictionary<string, List<string>> Headers = new Dictionary<string, List<string>>();
        public bool IsSuccess => (StatusCode >= 200 && StatusCode < 300) || StatusCode == 304;
        public string DataAsText => Data == null ? null : System.Text.Encoding.UTF8.GetString(Data);
    }

    /// Yieldable in a coroutine: MoveNext is true until the request has finished, failed, timed out or been aborted.
    public class HTTPRequest : IEnumerator, IDisposable
    {
        public Uri Uri;
        public HTTPMethods MethodType;
        public OnRequestFinishedDelegate Callback;
        public OnDownloadProgressDelegate OnProgress;
        public TimeSpan Timeout = TimeSpan.FromSeconds(60);
        public TimeSpan ConnectTimeout = TimeSpan.FromSeconds(20);
        /// <summary>
        /// In this stub DisableCache only adds a no-cache request header, since BestHTTP's own
        /// local response cache, which the flag bypasses there, does not exist here.
        /// </summary>
        public bool DisableCache;
        /// <summary>
        /// UseAlternateSSL is never read here, so every request uses HttpClient's platform TLS,
        /// whereas BestHTTP switches to its bundled alternate TLS.
        /// </summary>
        public bool UseAlternateSSL;
        public HTTPRequestStates State { get; private set; }
        public HTTPResponse Response { get; private set; }
        public Exception Exception { get; private set; }
        internal readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
        internal readonly List<KeyValuePair<string, string>> headers = new List<KeyValuePair<string, string>>();
        internal volatile bool connectTimedOut;
        CancellationTokenSource abort = new CancellationTokenSource();

        public HTTPRequest(Uri uri, HTTPMethods methodType = HTTPMethods.Get, OnRequestFinishedDelegate callback = null)
        { Uri = uri; MethodType = methodType; Callback = callback; }
        public HTTPRequest(Uri uri, OnRequestFinishedDelegate callback) : this(uri, HTTPMethods.Get, callback) { }

        public void AddField(string name, string value) => fields.Add(new KeyValuePair<string, string>(name, value));
        public void AddHeader(string name, string value) => headers.Add(new KeyValuePair<string, string>(name, value));

        public HTTPRequest Send()
        {
            State = HTTPRequestStates.Processing;
            Task.Run(async () =>
            {
                using var cts = CancellationTokenSource.CreateLinkedTokenSource(abort.Token);
                if (Timeout > TimeSpan.Zero) cts.CancelAfter(Timeout);
                HTTPResponse resp = null; Exception ex = null; HTTPRequestStates st;
                try { resp = await HTTPManager.Run(this, cts.Token); st = HTTPRequestStates.Finished; }
                catch (Exception e)
                {
                    ex = e;
                    st = abort.IsCancellationRequested ? HTTPRequestStates.Aborted
                        : connectTimedOut ? HTTPRequestStates.ConnectionTimedOut
                        : cts.IsCancellationRequested ? HTTPRequestStates.TimedOut : HTTPRequestStates.Error;
                }
                Frames.Post(() => Complete(st, resp, ex));
            });
            return this;
        }

        void Complete(HTTPRequestStates st, HTTPResponse resp, Exception ex)
        {
            if (State >= HTTPRequestStates.Finished) return;
            State = st; Response = resp; Exception = st == HTTPRequestStates.Error ? ex : null;
            if (st != HTTPRequestStates.Finished && st != HTTPRequestStates.Aborted && HTTPManager.Logger.Level <= Logger.Loglevels.Error)
                Debug.LogWarning("HTTPRequest " + Uri + " " + st + (ex != null ? ": " + ex.Message : ""));
            Callback?.Invoke(this, resp);
        }

        public void Abort()
        {
            if (State >= HTTPRequestStates.Finished) return;
            abort.Cancel();
            if (State < HTTPRequestStates.Processing) Complete(HTTPRequestStates.Aborted, null, null);
        }

        public void Dispose() { abort.Cancel(); Response = null; }

        public object Current => null;
        public bool MoveNext() => State < HTTPRequestStates.Finished;
        public void Reset() { }
    }
}
