// Stand-in for Unity's WWW, WWWForm and Caching: real downloads over HttpClient (file:// read from disk),
// a WWW is yielded on in a coroutine until done, and versioned downloads are kept in a cache folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWW : CustomYieldInstruction, IDisposable
    {
        static readonly HttpClient http = new HttpClient();

        volatile bool done;
        byte[] bytesRead;
        string err;
        float prog;
        readonly string cacheFile;
        AssetBundle bundle;
        Texture2D tex;

        public string url { get; }
        public bool isDone => done;
        public float progress => done ? 1f : prog;
        public string error => done ? err : null;
        public byte[] bytes => done ? bytesRead ?? new byte[0] : new byte[0];
        public string data => text;
        public string text => done && bytesRead != null ? Encoding.UTF8.GetString(bytesRead) : "";
        public override bool keepWaiting => !done;

        public Texture2D texture
        {
            get
            {
                if (!done) return null;
                if (tex == null) { tex = new Texture2D(2, 2); tex.LoadImage(bytes); }
                return tex;
            }
        }

        public AssetBundle assetBundle => done && err == null ? bundle ??= new AssetBundle(bytesRead) : null;

        public WWW(string url) : this(url, null) { }

        WWW(string url, string cacheFile)
        {
            this.url = url;
            this.cacheFile = cacheFile;
            if (cacheFile != null && File.Exists(cacheFile)) { bytesRead = File.ReadAllBytes(cacheFile); done = true; return; }
            _ = Fetch();
        }

        /// <summary>Serves the bundle from the cache folder when this version is there, else downloads and keeps it.</summary>
        public static WWW LoadFromCacheOrDownload(string url, int version) => new WWW(url, Caching.PathFor(url, version));

        async Task Fetch()
        {
            try
            {
                var uri = new Uri(url);
                if (uri.IsFile) bytesRead = await File.ReadAllBytesAsync(uri.LocalPath);
                else
                {
                    using var resp = await http.GetAsync(uri);
                    bytesRead = await resp.Content.ReadAsByteArrayAsync();
                    if (!resp.IsSuccessStatusCode) err = (int)resp.StatusCode + " " + resp.ReasonPhrase;
                }
                if (err == null && cacheFile != null)
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(cacheFile));
                    File.WriteAllBytes(cacheFile, bytesRead);
                }
            }
            catch (Exception e) { err = e.Message; }
            prog = 1f;
            done = true;
        }

        /// <summary>
        /// This does nothing here; Unity's Dispose aborts an unfinished download and frees its
        /// resources.
        /// </summary>
        public void Dispose() { }
    }

    public class WWWForm
    {
        readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
        readonly List<(string name, byte[] contents, string fileName, string mimeType)> files = new List<(string, byte[], string, string)>();

        public Dictionary<string, string> headers { get; } = new Dictionary<string, string>();
        public IReadOnlyList<KeyValuePair<string, string>> Fields => fields;

        public void AddField(string fieldName, string value) { fields.Add(new KeyValuePair<string, string>(fieldName, value)); }
        public void AddField(string fieldName, int i) { AddField(fieldName, i.ToString()); }
        public void AddBinaryData(string fieldName, byte[] contents, string fileName = null, string mimeType = null)
        {
            // This is stored but never read in this stub; Unity sends such data as a multipart
            // form part.
            files.Add((fieldName, contents, fileName, mimeType));
        }
    }

    public static class Caching
    {
        static string Root => Path.Combine(Application.persistentDataPath, "UnityCache");

        public static bool ready => true;

        internal static string PathFor(string url, int version) =>
            Path.Combine(Root, Convert.ToHexString(SHA1.HashData(Encoding.UTF8.GetBytes(url))) + "_" + version);

        public static bool IsVersionCached(string url, int version) => File.Exists(PathFor(url, version));

        public static bool CleanCache()
        {
            if (Directory.Exists(Root)) Directory.Delete(Root, true);
            return true;
        }
    }
}

namespace UnityEngine.Networking
{
    /// <summary>src only imports this namespace; this is the request type it would hold.</summary>
    public class UnityWebRequest : IDisposable
    {
        public string url { get; set; }
        public void Dispose() { }
    }
}
