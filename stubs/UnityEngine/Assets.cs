// Stand-in for Unity's assets: Resources (Load finds only what the host ships with Ship, else null), AssetBundle (the
// downloaded bytes, whose Unity-built contents can't be read here), ScriptableObject, and blank textures,
// sprites, materials, shaders and audio clips that keep the values set on them.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
    public static class Resources
    {
        static readonly Dictionary<string, Object> shipped = new Dictionary<string, Object>();
        /// <summary>The host ships an asset under a path; a GameObject becomes a prefab: outside the scene, never awake, copied by Instantiate.</summary>
        public static void Ship(string path, Object asset) { shipped[path] = asset; if (asset is GameObject g) g.isAsset = true; }
        public static Object Load(string path) => shipped.TryGetValue(path, out Object o) ? o : null;
        public static Object Load(string path, Type systemTypeInstance) => Pick(Load(path), systemTypeInstance);
        public static T Load<T>(string path) where T : Object => (T)Pick(Load(path), typeof(T));
        static Object Pick(Object o, Type t) => o is GameObject g && typeof(Component).IsAssignableFrom(t) ? g.GetComponent(t) : (t.IsInstanceOfType(o) ? o : null);
        /// <summary>
        /// This does nothing here, while Unity's frees the assets nothing references and returns an
        /// AsyncOperation.
        /// </summary>
        public static void UnloadUnusedAssets() { }
        /// <summary>Every live object of the type, inactive ones included (prefabs left out).</summary>
        public static T[] FindObjectsOfTypeAll<T>() where T : Object
        {
            var found = new List<T>();
            foreach (GameObject go in GameObject.all.ToArray())
                if (!go.destroyed && !go.transform.root.gameObject.isAsset) { if (go is T g) found.Add(g); found.AddRange(go.GetComponents<T>()); }
            return found.ToArray();
        }
    }

    public class AssetBundle : Object
    {
        internal readonly byte[] bytes;
        internal AssetBundle(byte[] bytes) { this.bytes = bytes; }
        public Object mainAsset => null;
        public bool Contains(string name) => false;
        public Object LoadAsset(string name) => null;
        public Object LoadAsset(string name, Type type) => null;
        public Object[] LoadAllAssets() => new Object[0];
        public void Unload(bool unloadAllLoadedObjects) { }
    }

    public class TextAsset : Object
    {
        public TextAsset(string text) { this.text = text; }
        public string text { get; }
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));
        /// <summary>
        /// This only constructs the object; Unity also runs Awake and OnEnable on a new
        /// ScriptableObject, and those are never called here.
        /// </summary>
        public static ScriptableObject CreateInstance(Type type) => (ScriptableObject)Activator.CreateInstance(type, true);
    }

    public enum TextureFormat { Alpha8 = 1, RGB24 = 3, RGBA32 = 4, ARGB32 = 5, DXT1 = 10, DXT5 = 12 }

    public class Texture : Object
    {
        protected int w, h;
        public virtual int width => w;
        public virtual int height => h;
    }

    public class Texture2D : Texture
    {
        byte[] image;
        public TextureFormat format { get; private set; }

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
        public Texture2D(int width, int height, TextureFormat format, bool mipmap) { w = width; h = height; this.format = format; }

        /// <summary>
        /// This does nothing here, while in Unity it uploads the changed pixels to the GPU.
        /// </summary>
        public void Apply() { }
        /// <summary>Copies from the active render target; nothing is rendered here, so the pixels stay blank.</summary>
        public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps = true) { }

        /// <summary>Takes the size of a PNG or JPEG image and keeps its bytes; false when the data is neither.</summary>
        public bool LoadImage(byte[] data)
        {
            if (data == null || data.Length < 24) return false;
            if (data[0] == 0x89 && data[1] == 'P' && data[2] == 'N' && data[3] == 'G')
            {
                w = BE(data, 16, 4); h = BE(data, 20, 4); image = data; format = TextureFormat.RGBA32; return true;
            }
            if (data[0] == 0xFF && data[1] == 0xD8)
                for (int i = 2; i + 9 < data.Length; i += 2 + BE(data, i + 2, 2))
                {
                    if (data[i] != 0xFF) return false;
                    byte m = data[i + 1];
                    if (m >= 0xC0 && m <= 0xCF && m != 0xC4 && m != 0xC8 && m != 0xCC)
                    {
                        h = BE(data, i + 5, 2); w = BE(data, i + 7, 2); image = data; format = TextureFormat.RGB24; return true;
                    }
                }
            return false;
        }

        /// <summary>The loaded PNG as it came, else a blank (black) PNG of this size.</summary>
        public byte[] EncodeToPNG()
        {
            if (image != null && image[0] == 0x89) return image;
            var raw = new byte[(w * 3 + 1) * h];
            var z = new MemoryStream();
            using (var zs = new ZLibStream(z, CompressionLevel.Fastest)) zs.Write(raw, 0, raw.Length);
            var png = new MemoryStream();
            png.Write(new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A });
            // The blank image is 8-bit RGB with no alpha (colour type 2), even for the default
            // RGBA32 format. Unity's EncodeToPNG keeps an alpha channel for RGBA32.
            Chunk(png, "IHDR", new byte[] { (byte)(w >> 24), (byte)(w >> 16), (byte)(w >> 8), (byte)w, (byte)(h >> 24), (byte)(h >> 16), (byte)(h >> 8), (byte)h, 8, 2, 0, 0, 0 });
            Chunk(png, "IDAT", z.ToArray());
            Chunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        static int BE(byte[] d, int at, int n) { int v = 0; for (int i = 0; i < n; i++) v = (v << 8) | d[at + i]; return v; }

        static void Chunk(Stream s, string type, byte[] body)
        {
            var b = new byte[8 + body.Length];
            for (int i = 0; i < 4; i++) b[4 + i] = (byte)type[i];
            Array.Copy(body, 0, b, 8, body.Length);
            int n = body.Length;
            b[0] = (byte)(n >> 24); b[1] = (byte)(n >> 16); b[2] = (byte)(n >> 8); b[3] = (byte)n;
            uint crc = 0xFFFFFFFF;
            for (int i = 4; i < b.Length; i++)
            {
                crc ^= b[i];
                for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320 : crc >> 1;
            }
            crc = ~crc;
            s.Write(b);
            s.Write(new[] { (byte)(crc >> 24), (byte)(crc >> 16), (byte)(crc >> 8), (byte)crc });
        }
    }

    public class RenderTexture : Texture
    {
        public static RenderTexture active { get; set; }
        public int depth { get; }
        public bool useMipMap { get; set; }
        public RenderTexture(int width, int height, int depth) { w = width; h = height; this.depth = depth; }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Vector2 pivot { get; private set; }
        public float pixelsPerUnit { get; private set; }

        /// <summary>
        /// The pivot is stored as passed. Unity's Create takes it normalized to the rect and its
        /// pivot property reads in pixels, so a 64×64 rect with pivot (0.5, 0.5) reads (32, 32) in
        /// Unity but (0.5, 0.5) here.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f) =>
            new Sprite { texture = texture, rect = rect, pivot = pivot, pixelsPerUnit = pixelsPerUnit };
    }

    public class Shader : Object
    {
    }

    public class Material : Object
    {
        readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        public Shader shader { get; set; }
        public Material(Shader shader) { this.shader = shader; }
        public Material(Material source) { shader = source.shader; floats = new Dictionary<string, float>(source.floats); }
        public float GetFloat(string name) => floats.TryGetValue(name, out var v) ? v : 0f;
        public void SetFloat(string name, float value) { floats[name] = value; }
    }

    public class AudioClip : Object
    {
        /// <summary>
        /// This is settable here, and a new clip has length 0. Unity's length is read-only and
        /// comes from the clip's audio data.
        /// </summary>
        public float length { get; set; }
    }
}
