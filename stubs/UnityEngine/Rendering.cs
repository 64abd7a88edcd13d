// Stand-in for Unity's renderers, cameras, particles, animator and audio: nothing is drawn or heard; they keep
// the values set on them, cameras map viewport/screen/world points for an orthographic view, renderers become
// visible and invisible as they enter and leave a camera's view, and play states follow the engine clock.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Renderer : Component
    {
        static readonly List<string> sortingLayers = new List<string> { "Default" };
        static readonly List<Renderer> live = new List<Renderer>();
        static readonly HashSet<Renderer> seen = new HashSet<Renderer>();
        public Renderer() { live.Add(this); }
        public bool enabled { get; set; } = true;
        /// <summary>Seen by a camera at the last frame's end.</summary>
        public bool isVisible => seen.Contains(this);

        /// <summary>After LateUpdate, as Unity's culling does: the scripts on a renderer's object get OnBecameVisible when a camera
        /// starts to see it (enabled, on an active object, its layer in the camera's mask, its position in the view) and
        /// OnBecameInvisible when none does any more.</summary>
        internal static void Cull()
        {
            live.RemoveAll(r => r.destroyed);
            seen.RemoveWhere(r => r.destroyed);
            Camera[] cameras = Camera.allCameras;
            foreach (Renderer r in live.ToArray())
            {
                bool now = r.enabled && r.gameObject.activeInHierarchy && cameras.Any(c => c.Sees(r.gameObject.layer, r.transform.position));
                if (now == seen.Contains(r)) continue;
                if (now) seen.Add(r); else seen.Remove(r);
                foreach (MonoBehaviour mb in r.gameObject.GetComponents<MonoBehaviour>()) Messages.Call(mb, now ? "OnBecameVisible" : "OnBecameInvisible");
            }
        }
        public Material material { get; set; }
        public int sortingOrder { get; set; }
        public int sortingLayerID { get; set; }
        /// <summary>Each layer name gets a stable id the first time it is used, "Default" being 0.</summary>
        public string sortingLayerName
        {
            get => sortingLayerID >= 0 && sortingLayerID < sortingLayers.Count ? sortingLayers[sortingLayerID] : "Default";
            set
            {
                int i = sortingLayers.IndexOf(value);
                if (i < 0) { sortingLayers.Add(value); i = sortingLayers.Count - 1; }
                sortingLayerID = i;
            }
        }
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
    }

    public class MeshRenderer : Renderer
    {
    }

    public class Camera : Behaviour
    {
        float? fixedAspect;
        public float fieldOfView { get; set; } = 60f;
        public float fov { get => fieldOfView; set => fieldOfView = value; }
        public bool orthographic { get; set; } = true;
        public float orthographicSize { get; set; } = 5f;
        public int cullingMask { get; set; } = -1;
        public float depth { get; set; }
        public RenderTexture targetTexture { get; set; }
        public float aspect { get => fixedAspect ?? (float)Screen.width / Screen.height; set => fixedAspect = value; }

        /// <summary>Enabled cameras on active objects.</summary>
        public static Camera[] allCameras => FindObjectsOfType<Camera>().Where(c => c.enabled && c.gameObject.activeInHierarchy).ToArray();
        /// <summary>The first enabled camera tagged "MainCamera".</summary>
        public static Camera main => allCameras.FirstOrDefault(c => c.gameObject.tag == "MainCamera");

        /// <summary>Nothing is drawn here.</summary>
        public void Render() { }

        public Vector3 ViewportToWorldPoint(Vector3 v)
        {
            Vector3 p = transform.position;
            return new Vector3(p.x + (v.x - 0.5f) * 2f * orthographicSize * aspect, p.y + (v.y - 0.5f) * 2f * orthographicSize, p.z + v.z);
        }

        internal bool Sees(int layer, Vector3 w)
        {
            Vector3 v = WorldToViewportPoint(w);
            return (cullingMask & (1 << layer)) != 0 && v.x >= 0f && v.x <= 1f && v.y >= 0f && v.y <= 1f;
        }

        public Vector3 WorldToViewportPoint(Vector3 w)
        {
            Vector3 p = transform.position;
            return new Vector3((w.x - p.x) / (2f * orthographicSize * aspect) + 0.5f, (w.y - p.y) / (2f * orthographicSize) + 0.5f, w.z - p.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 s) => ViewportToWorldPoint(new Vector3(s.x / Screen.width, s.y / Screen.height, s.z));

        public Ray ScreenPointToRay(Vector3 s)
        {
            Vector3 o = ScreenToWorldPoint(new Vector3(s.x, s.y, 0f));
            return new Ray(o, Vector3.forward);
        }
    }

    public class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }
        public bool enableEmission { get; set; } = true;
        public void Play() { isPlaying = true; }
        public void Stop() { isPlaying = false; }
        /// <summary>No particles are simulated, so there are none to clear.</summary>
        public void Clear() { }
    }

    public class Animator : Behaviour
    {
        readonly Dictionary<string, int> ints = new Dictionary<string, int>();
        public float speed { get; set; } = 1f;
        public void SetInteger(string name, int value) { ints[name] = value; }
        public int GetInteger(string name) => ints.TryGetValue(name, out var v) ? v : 0;
    }

    public class AudioSource : Behaviour
    {
        bool playing;
        float startAt;
        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public bool mute { get; set; }
        public bool loop { get; set; }

        /// <summary>Playing from the call until the delay plus the clip's length has passed on the engine clock (for ever when looping).</summary>
        public bool isPlaying => playing && (loop || Time.time < startAt + (clip != null ? clip.length : 0f));

        public void PlayDelayed(float delay) { playing = clip != null; startAt = Time.time + delay; }
        public void Stop() { playing = false; }
    }

    public static class AudioListener
    {
        public static float volume { get; set; } = 1f;
    }
}
