// Plain stand-in for the engine: renderers, materials, meshes, textures, cameras, sound, animation, particles and GUI are recorded, not drawn.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Shader : Object
    {
    }

    public class Material : Object
    {
        [NonSerialized] readonly Dictionary<string, object> props = new Dictionary<string, object>();
        public Shader shader;
        public Material() { name = "Material"; }
        public Material(Material source)
        {
            name = source.name; shader = source.shader; renderQueue = source.renderQueue;
            foreach (var kv in source.props) props[kv.Key] = kv.Value;
        }
        public int renderQueue = 2000;
        T Get<T>(string key, T def) => props.TryGetValue(key, out var v) ? (T)v : def;
        public Texture mainTexture { get => GetTexture("_MainTex"); set => SetTexture("_MainTex", value); }
        public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }
        public Texture GetTexture(string n) => Get<Texture>(n, null);
        public void SetTexture(string n, Texture t) => props[n] = t;
        public Color GetColor(string n) => Get(n + "#color", Color.white);
        public void SetColor(string n, Color c) => props[n + "#color"] = c;
        public Vector2 GetTextureOffset(string n) => Get(n + "#offset", Vector2.zero);
        public void SetTextureOffset(string n, Vector2 o) => props[n + "#offset"] = o;
        internal override Object CloneAsset() => new Material(this);
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        Material[] shared = { new Material() };
        [NonSerialized] bool instanced;
        public Material sharedMaterial { get => shared.Length > 0 ? shared[0] : null; set { shared = new[] { value }; instanced = false; } }
        public Material[] sharedMaterials { get => (Material[])shared.Clone(); set { shared = (Material[])value.Clone(); instanced = false; } }
        public Material material
        {
            get { Instance(); return shared.Length > 0 ? shared[0] : null; }
            set { shared = new[] { value }; instanced = true; }
        }
        public Material[] materials
        {
            get { Instance(); return (Material[])shared.Clone(); }
            set { shared = (Material[])value.Clone(); instanced = true; }
        }
        void Instance()
        {
            if (instanced) return;
            instanced = true;
            shared = shared.Select(m => m == null ? null : new Material(m) { name = m.name + " (Instance)" }).ToArray();
        }
    }
    public class MeshRenderer : Renderer { }

    public class MeshFilter : Component
    {
        Mesh sharedM;
        [NonSerialized] bool instanced;
        public Mesh sharedMesh { get => sharedM; set { sharedM = value; instanced = false; } }
        public Mesh mesh
        {
            get
            {
                if (!instanced) { sharedM = sharedM == null ? new Mesh() : (Mesh)sharedM.CloneAsset(); instanced = true; }
                return sharedM;
            }
            set { sharedM = value; instanced = true; }
        }
    }

    public class Mesh : Object
    {
        Vector3[] verts = new Vector3[0], norms = new Vector3[0];
        Vector2[] uv0 = new Vector2[0];
        List<int[]> subs = new List<int[]> { new int[0] };
        public Bounds bounds;
        public Mesh() { name = ""; }
        public Vector3[] vertices { get => (Vector3[])verts.Clone(); set => verts = (Vector3[])(value ?? new Vector3[0]).Clone(); }
        public Vector3[] normals { get => (Vector3[])norms.Clone(); set => norms = (Vector3[])(value ?? new Vector3[0]).Clone(); }
        public Vector2[] uv { get => (Vector2[])uv0.Clone(); set => uv0 = (Vector2[])(value ?? new Vector2[0]).Clone(); }
        public int vertexCount => verts.Length;
        public int[] triangles { get => subs.SelectMany(s => s).ToArray(); set { subs = new List<int[]> { (int[])(value ?? new int[0]).Clone() }; } }
        public int subMeshCount
        {
            get => subs.Count;
            set { while (subs.Count < value) subs.Add(new int[0]); if (value >= 0 && subs.Count > value) subs.RemoveRange(value, subs.Count - value); }
        }
        public int[] GetTriangles(int submesh) => (int[])subs[submesh].Clone();
        internal override Object CloneAsset()
        {
            var m = new Mesh { name = name, verts = verts, norms = norms, uv0 = uv0, bounds = bounds };
            m.subs = subs.Select(s => (int[])s.Clone()).ToList();
            return m;
        }
    }

    public enum TextureFormat { RGB24 = 3, RGBA32 = 4 }

    public class Texture : Object
    {
        internal int w, h;
        public virtual int width { get => w; set => w = value; }
        public virtual int height { get => h; set => h = value; }
    }

    public class Texture2D : Texture
    {
        public TextureFormat format = TextureFormat.RGBA32;
        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
        public Texture2D(int width, int height, TextureFormat format, bool mipmap) { w = width; h = height; this.format = format; name = ""; }
        /// <summary>
        /// ReadPixels leaves the texture unchanged in this stub, unlike Unity, which copies pixels
        /// from the active render target into it.
        /// </summary>
        public void ReadPixels(Rect source, int destX, int destY) { }
        /// <summary>
        /// Apply does nothing here; in Unity it uploads the changed pixels to the graphics card.
        /// </summary>
        public void Apply() { }
    }

    internal static class Png
    {
        internal static bool Size(byte[] d, out int w, out int h)
        {
            w = h = 0;
            if (d == null || d.Length < 24 || d[1] != 'P' || d[2] != 'N' || d[3] != 'G') return false;
            w = d[16] << 24 | d[17] << 16 | d[18] << 8 | d[19];
            h = d[20] << 24 | d[21] << 16 | d[22] << 8 | d[23];
            return true;
        }
    }

    public class Camera : Behaviour
    {
        public float fieldOfView = 60f, orthographicSize = 5f;
        public bool orthographic;
        public Rect rect = new Rect(0, 0, 1, 1);
        [NonSerialized] float? aspectSet;
        public bool isOrthoGraphic { get => orthographic; set => orthographic = value; }
        public float aspect { get => aspectSet ?? (pixelHeight > 0 ? pixelWidth / pixelHeight : 1f); set => aspectSet = value; }
        public float pixelWidth => Screen.width * rect.width;
        public float pixelHeight => Screen.height * rect.height;
    }

    public class Skybox : Behaviour { public Material material; }

    public class AudioSource : Behaviour
    {
        public float pitch = 1f, maxDistance = 500f;
        [NonSerialized] bool playing;
        [NonSerialized] public int playCount;
        public bool isPlaying => playing;
        public void Play() { playing = true; playCount++; }
        /// <summary>
        /// The delay is ignored and playback starts at once, unlike Unity, which starts the clip
        /// after the given seconds.
        /// </summary>
        public void PlayDelayed(float delay) => Play();
        public void Stop() => playing = false;
    }

    public enum PlayMode { StopSameLayer = 0 }
    public class AnimationState
    {
        public float time;
        public bool enabled;
    }

    public class Animation : Behaviour, System.Collections.IEnumerable
    {
        [NonSerialized] readonly Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState>();
        [NonSerialized] readonly HashSet<string> playing = new HashSet<string>();
        [NonSerialized] public readonly List<string> played = new List<string>();
        /// <summary>
        /// An unknown name gives a new empty state here, where Unity gives null.
        /// </summary>
        public AnimationState this[string name] => states.TryGetValue(name, out var s) ? s : states[name] = new AnimationState();
        public System.Collections.IEnumerator GetEnumerator() => states.Values.ToList().GetEnumerator();
        public bool IsPlaying(string name) => playing.Contains(name);
        public bool Play(string name) => Play(name, PlayMode.StopSameLayer);
        /// <summary>
        /// The mode is ignored and the call always returns true, even for a name with no clip,
        /// whereas Unity returns false when the animation cannot be played.
        /// </summary>
        public bool Play(string name, PlayMode mode)
        {
            playing.Clear(); playing.Add(name); played.Add(name);
            var s = this[name]; s.enabled = true; s.time = 0;
            return true;
        }
        public void Stop() { playing.Clear(); foreach (var s in states.Values) s.enabled = false; }
    }

    public class ParticleSystem : Component
    {
        public float emissionRate = 10f, startSize = 1f;
        [NonSerialized] bool playing;
        [NonSerialized] int count;
        public bool isPlaying => playing;
        public int particleCount => count;
        public void Play() => Play(true);
        public void Play(bool withChildren) { foreach (var p in Systems(withChildren)) { p.playing = true; } }
        public void Stop() => Stop(true);
        public void Stop(bool withChildren) { foreach (var p in Systems(withChildren)) { p.playing = false; } }
        /// <summary>
        /// Particles never die in this stub, so particleCount only grows; in Unity the count falls
        /// as particles expire.
        /// </summary>
        public void Emit(int n) => count += Math.Max(0, n);
        IEnumerable<ParticleSystem> Systems(bool children) => children ? gameObject.GetComponentsInChildren<ParticleSystem>(true) : new[] { this };
    }

    [Serializable]
    public class GUIStyle
    {
        public GUIStyle() { }
    }

    public static class GUI
    {
        public class Call
        {
            public string kind, text;
            public Rect rect;
            public Texture texture;
            public GUIStyle style;
            public Matrix4x4 matrix;
            public override string ToString() => $"{kind} {rect} {text ?? texture?.name}";
        }
        public static readonly List<Call> calls = new List<Call>();
        public static Matrix4x4 matrix = Matrix4x4.identity;
        public static bool enabled = true;

        static void Record(string kind, Rect r, string text, Texture tex, GUIStyle style) =>
            calls.Add(new Call { kind = kind, rect = r, text = text, texture = tex, style = style, matrix = matrix });

        static bool Hit(Rect r)
        {
            if (!enabled || !Input.GetMouseButtonDown(0)) return false;
            Vector3 m = Input.mousePosition;
            Vector3 p = matrix.inverse.MultiplyPoint3x4(new Vector3(m.x, Screen.height - m.y, 0));
            return r.Contains(new Vector2(p.x, p.y));
        }

        public static void DrawTexture(Rect r, Texture t) => Record("DrawTexture", r, null, t, null);
        public static void Label(Rect r, string text) => Record("Label", r, text, null, null);
        public static void Label(Rect r, string text, GUIStyle style) => Record("Label", r, text, null, style);
        /// <summary>
        /// The stub reports a click on the frame the mouse goes down inside the rect, while Unity's
        /// button reports it on release.
        /// </summary>
        public static bool Button(Rect r, string text, GUIStyle style) { Record("Button", r, text, null, style); return Hit(r); }
    }

    public enum TouchScreenKeyboardType { Default }

    public class TouchScreenKeyboard
    {
        public string text;
        public bool done;
        public static TouchScreenKeyboard last;
        public static TouchScreenKeyboard Open(string text, TouchScreenKeyboardType type = TouchScreenKeyboardType.Default, bool autocorrection = true,
            bool multiline = false, bool secure = false, bool alert = false, string textPlaceholder = "")
        {
            Debug.Log("TouchScreenKeyboard.Open");
            return last = new TouchScreenKeyboard { text = text ?? "" };
        }
    }
}
