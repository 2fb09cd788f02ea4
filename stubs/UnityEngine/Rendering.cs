// Plain stand-in for the engine: renderers, materials, meshes, textures, cameras, sound, animation, particles and GUI are recorded, not drawn.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Shader : Object
    {
        public static Shader Find(string name) => new Shader { name = name };
    }

    public class Material : Object
    {
        [NonSerialized] readonly Dictionary<string, object> props = new Dictionary<string, object>();
        public Shader shader;
        public Material() { name = "Material"; }
        public Material(Shader shader) { this.shader = shader; name = shader != null ? shader.name : "Material"; }
        public Material(Material source)
        {
            name = source.name; shader = source.shader; renderQueue = source.renderQueue;
            foreach (var kv in source.props) props[kv.Key] = kv.Value;
        }
        public Material(string contents) { name = "Material"; }
        public int renderQueue = 2000;
        T Get<T>(string key, T def) => props.TryGetValue(key, out var v) ? (T)v : def;
        public Texture mainTexture { get => GetTexture("_MainTex"); set => SetTexture("_MainTex", value); }
        public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }
        public Vector2 mainTextureOffset { get => GetTextureOffset("_MainTex"); set => SetTextureOffset("_MainTex", value); }
        public Vector2 mainTextureScale { get => GetTextureScale("_MainTex"); set => SetTextureScale("_MainTex", value); }
        public Texture GetTexture(string n) => Get<Texture>(n, null);
        public void SetTexture(string n, Texture t) => props[n] = t;
        public Color GetColor(string n) => Get(n + "#color", Color.white);
        public void SetColor(string n, Color c) => props[n + "#color"] = c;
        public Vector2 GetTextureOffset(string n) => Get(n + "#offset", Vector2.zero);
        public void SetTextureOffset(string n, Vector2 o) => props[n + "#offset"] = o;
        public Vector2 GetTextureScale(string n) => Get(n + "#scale", Vector2.one);
        public void SetTextureScale(string n, Vector2 s) => props[n + "#scale"] = s;
        public float GetFloat(string n) => Get(n + "#float", 0f);
        public void SetFloat(string n, float f) => props[n + "#float"] = f;
        public bool HasProperty(string n) => true;
        public void CopyPropertiesFromMaterial(Material m) { foreach (var kv in m.props) props[kv.Key] = kv.Value; }
        internal override Object CloneAsset() => new Material(this);
    }

    public class Renderer : Component
    {
        public bool enabled = true, castShadows = true, receiveShadows = true;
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
        public bool isVisible => enabled && gameObject.activeInHierarchy;
        public int sortingOrder;
        public Bounds bounds
        {
            get
            {
                var mf = GetComponent<MeshFilter>();
                Bounds b = mf != null && mf.sharedMesh != null ? mf.sharedMesh.bounds : new Bounds(Vector3.zero, Vector3.zero);
                Vector3 s = transform.lossyScale;
                return new Bounds(transform.TransformPoint(b.center), Vector3.Scale(b.size, new Vector3(Math.Abs(s.x), Math.Abs(s.y), Math.Abs(s.z))));
            }
        }
    }
    public class MeshRenderer : Renderer { }
    public class SkinnedMeshRenderer : Renderer { public Mesh sharedMesh; }
    public class LineRenderer : Renderer { }
    public class TrailRenderer : Renderer { public float time = 5f; }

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
        Vector2[] uv0 = new Vector2[0], uv1 = new Vector2[0];
        Color[] cols = new Color[0];
        Vector4[] tans = new Vector4[0];
        List<int[]> subs = new List<int[]> { new int[0] };
        public Bounds bounds;
        public Mesh() { name = ""; }
        public Vector3[] vertices { get => (Vector3[])verts.Clone(); set => verts = (Vector3[])(value ?? new Vector3[0]).Clone(); }
        public Vector3[] normals { get => (Vector3[])norms.Clone(); set => norms = (Vector3[])(value ?? new Vector3[0]).Clone(); }
        public Vector2[] uv { get => (Vector2[])uv0.Clone(); set => uv0 = (Vector2[])(value ?? new Vector2[0]).Clone(); }
        public Vector2[] uv2 { get => (Vector2[])uv1.Clone(); set => uv1 = (Vector2[])(value ?? new Vector2[0]).Clone(); }
        public Color[] colors { get => (Color[])cols.Clone(); set => cols = (Color[])(value ?? new Color[0]).Clone(); }
        public Vector4[] tangents { get => (Vector4[])tans.Clone(); set => tans = (Vector4[])(value ?? new Vector4[0]).Clone(); }
        public int vertexCount => verts.Length;
        public int[] triangles { get => subs.SelectMany(s => s).ToArray(); set { subs = new List<int[]> { (int[])(value ?? new int[0]).Clone() }; } }
        public int subMeshCount
        {
            get => subs.Count;
            set { while (subs.Count < value) subs.Add(new int[0]); if (value >= 0 && subs.Count > value) subs.RemoveRange(value, subs.Count - value); }
        }
        public int[] GetTriangles(int submesh) => (int[])subs[submesh].Clone();
        public int[] GetIndices(int submesh) => GetTriangles(submesh);
        public void SetTriangles(int[] t, int submesh) { if (submesh >= subs.Count) subMeshCount = submesh + 1; subs[submesh] = (int[])t.Clone(); }
        public void Clear() { verts = new Vector3[0]; norms = new Vector3[0]; uv0 = new Vector2[0]; uv1 = new Vector2[0]; cols = new Color[0]; tans = new Vector4[0]; subs = new List<int[]> { new int[0] }; bounds = default; }
        public void RecalculateBounds()
        {
            if (verts.Length == 0) { bounds = default; return; }
            var b = new Bounds(verts[0], Vector3.zero);
            foreach (var v in verts) b.Encapsulate(v);
            bounds = b;
        }
        public void RecalculateNormals()
        {
            var n = new Vector3[verts.Length];
            var t = triangles;
            for (int i = 0; i + 2 < t.Length; i += 3)
            {
                Vector3 f = Vector3.Cross(verts[t[i + 1]] - verts[t[i]], verts[t[i + 2]] - verts[t[i]]);
                n[t[i]] += f; n[t[i + 1]] += f; n[t[i + 2]] += f;
            }
            norms = n.Select(v => v.normalized).ToArray();
        }
        public void Optimize() { }
        internal override Object CloneAsset()
        {
            var m = new Mesh { name = name, verts = verts, norms = norms, uv0 = uv0, uv1 = uv1, cols = cols, tans = tans, bounds = bounds };
            m.subs = subs.Select(s => (int[])s.Clone()).ToList();
            return m;
        }
    }

    public enum TextureFormat { Alpha8 = 1, ARGB4444 = 2, RGB24 = 3, RGBA32 = 4, ARGB32 = 5, RGB565 = 7, DXT1 = 10, DXT5 = 12, PVRTC_RGB2 = 30, PVRTC_RGBA2 = 31, PVRTC_RGB4 = 32, PVRTC_RGBA4 = 33, ETC_RGB4 = 34 }
    public enum FilterMode { Point, Bilinear, Trilinear }
    public enum TextureWrapMode { Repeat, Clamp }

    public class Texture : Object
    {
        internal int w, h;
        public virtual int width { get => w; set => w = value; }
        public virtual int height { get => h; set => h = value; }
        public FilterMode filterMode = FilterMode.Bilinear;
        public TextureWrapMode wrapMode;
        public int anisoLevel = 1;
    }

    public class Texture2D : Texture
    {
        public TextureFormat format = TextureFormat.RGBA32;
        [NonSerialized] Color[] pixels;
        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
        public Texture2D(int width, int height, TextureFormat format, bool mipmap) { w = width; h = height; this.format = format; name = ""; }
        Color[] Pix => pixels ??= new Color[Math.Max(0, w * h)];
        public Color GetPixel(int x, int y) => x >= 0 && y >= 0 && x < w && y < h ? Pix[y * w + x] : Color.clear;
        public void SetPixel(int x, int y, Color c) { if (x >= 0 && y >= 0 && x < w && y < h) Pix[y * w + x] = c; }
        public Color[] GetPixels() => (Color[])Pix.Clone();
        public void SetPixels(Color[] c) { if (c.Length == w * h) pixels = (Color[])c.Clone(); }
        public void ReadPixels(Rect source, int destX, int destY) { }
        public void Apply() { }
        public void Apply(bool updateMipmaps) { }
        public bool Resize(int width, int height) { w = width; h = height; pixels = null; return true; }
        public byte[] EncodeToPNG() => Png.Blank(w, h);
        public bool LoadImage(byte[] data)
        {
            if (!Png.Size(data, out w, out h)) return false;
            pixels = null;
            return true;
        }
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
        // Only the signature and IHDR: enough for Size to read it back.
        internal static byte[] Blank(int w, int h) => new byte[] { 137, 80, 78, 71, 13, 10, 26, 10, 0, 0, 0, 13, 73, 72, 68, 82,
            (byte)(w >> 24), (byte)(w >> 16), (byte)(w >> 8), (byte)w, (byte)(h >> 24), (byte)(h >> 16), (byte)(h >> 8), (byte)h, 8, 6, 0, 0, 0 };
    }

    public class RenderTexture : Texture
    {
        public RenderTexture(int width, int height, int depth) { w = width; h = height; }
        public static RenderTexture active;
    }

    public enum CameraClearFlags { Skybox = 1, Color = 2, SolidColor = 2, Depth = 3, Nothing = 4 }

    public class Camera : Behaviour
    {
        public float fieldOfView = 60f, orthographicSize = 5f, nearClipPlane = 0.3f, farClipPlane = 1000f, depth;
        public bool orthographic;
        public int cullingMask = -1;
        public CameraClearFlags clearFlags = CameraClearFlags.Skybox;
        public Color backgroundColor = new Color(0.19f, 0.3f, 0.47f, 0f);
        public Rect rect = new Rect(0, 0, 1, 1);
        public RenderTexture targetTexture;
        [NonSerialized] float? aspectSet;
        public bool isOrthoGraphic { get => orthographic; set => orthographic = value; }
        public float aspect { get => aspectSet ?? (pixelHeight > 0 ? pixelWidth / pixelHeight : 1f); set => aspectSet = value; }
        public void ResetAspect() => aspectSet = null;
        public float pixelWidth => Screen.width * rect.width;
        public float pixelHeight => Screen.height * rect.height;
        public Rect pixelRect => new Rect(rect.x * Screen.width, rect.y * Screen.height, pixelWidth, pixelHeight);
        public static Camera main => Object.FindObjectsOfType(typeof(Camera)).Cast<Camera>().FirstOrDefault(c => c.tag == "MainCamera");
        public static Camera current => main;
        public static Camera[] allCameras => Object.FindObjectsOfType(typeof(Camera)).Cast<Camera>().ToArray();
        public static int allCamerasCount => allCameras.Length;
        public void Render() { }

        Vector2 Half(float dist) { float hh = orthographic ? orthographicSize : dist * (float)Math.Tan(fieldOfView * Mathf.Deg2Rad / 2); return new Vector2(hh * aspect, hh); }
        public Vector3 ViewportToWorldPoint(Vector3 v)
        {
            Vector2 half = Half(v.z);
            return transform.position + transform.right * ((v.x * 2 - 1) * half.x) + transform.up * ((v.y * 2 - 1) * half.y) + transform.forward * v.z;
        }
        public Vector3 WorldToViewportPoint(Vector3 p)
        {
            Vector3 l = Quaternion.Inverse(transform.rotation) * (p - transform.position);
            Vector2 half = Half(l.z);
            return new Vector3(half.x != 0 ? (l.x / half.x + 1) / 2 : 0, half.y != 0 ? (l.y / half.y + 1) / 2 : 0, l.z);
        }
        public Vector3 ScreenToViewportPoint(Vector3 p) => new Vector3((p.x - pixelRect.x) / pixelWidth, (p.y - pixelRect.y) / pixelHeight, p.z);
        public Vector3 ViewportToScreenPoint(Vector3 v) => new Vector3(v.x * pixelWidth + pixelRect.x, v.y * pixelHeight + pixelRect.y, v.z);
        public Vector3 ScreenToWorldPoint(Vector3 p) => ViewportToWorldPoint(ScreenToViewportPoint(p));
        public Vector3 WorldToScreenPoint(Vector3 p) => ViewportToScreenPoint(WorldToViewportPoint(p));
        public Ray ViewportPointToRay(Vector3 v) => orthographic
            ? new Ray(ViewportToWorldPoint(new Vector3(v.x, v.y, nearClipPlane)), transform.forward)
            : new Ray(transform.position, ViewportToWorldPoint(new Vector3(v.x, v.y, 1)) - transform.position);
        public Ray ScreenPointToRay(Vector3 p) => ViewportPointToRay(ScreenToViewportPoint(p));
    }

    public class Skybox : Behaviour { public Material material; }
    public enum LightType { Spot, Directional, Point }
    public class Light : Behaviour { public LightType type = LightType.Point; public Color color = Color.white; public float intensity = 1f, range = 10f; }
    public class AudioListener : Behaviour { public static float volume = 1f; public static bool pause; }

    public class AudioClip : Object { public float length; public int samples, channels = 1, frequency = 44100; }
    public enum AudioRolloffMode { Logarithmic, Linear, Custom }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float pitch = 1f, volume = 1f, maxDistance = 500f, minDistance = 1f, panLevel = 1f, spatialBlend, dopplerLevel = 1f, time;
        public bool loop, mute, playOnAwake = true, ignoreListenerVolume, bypassEffects;
        public int priority = 128;
        public AudioRolloffMode rolloffMode;
        [NonSerialized] bool playing;
        [NonSerialized] public int playCount;
        [NonSerialized] public int oneShotCount;
        public bool isPlaying => playing;
        public void Play() { playing = true; playCount++; }
        public void Play(ulong delay) => Play();
        public void PlayDelayed(float delay) => Play();
        public void PlayOneShot(AudioClip c) => oneShotCount++;
        public void PlayOneShot(AudioClip c, float volumeScale) => oneShotCount++;
        public void Stop() => playing = false;
        public void Pause() => playing = false;
        public static void PlayClipAtPoint(AudioClip c, Vector3 position, float volume = 1f) { }
    }

    public enum WrapMode { Once = 1, Loop = 2, PingPong = 4, Default = 0, ClampForever = 8, Clamp = 1 }
    public enum PlayMode { StopSameLayer = 0, StopAll = 4 }
    public class AnimationClip : Object { public float length = 1f; public WrapMode wrapMode; }
    public class AnimationState
    {
        public string name;
        public float speed = 1f, time, weight, normalizedTime, length = 1f;
        public bool enabled;
        public WrapMode wrapMode;
        public AnimationClip clip;
        public int layer;
    }

    public class Animation : Behaviour, System.Collections.IEnumerable
    {
        public AnimationClip clip;
        public bool playAutomatically = true, animatePhysics;
        public WrapMode wrapMode;
        [NonSerialized] readonly Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState>();
        [NonSerialized] readonly HashSet<string> playing = new HashSet<string>();
        [NonSerialized] public readonly List<string> played = new List<string>();
        public AnimationState this[string name] => states.TryGetValue(name, out var s) ? s : states[name] = new AnimationState { name = name };
        public System.Collections.IEnumerator GetEnumerator() => states.Values.ToList().GetEnumerator();
        public bool isPlaying => playing.Count > 0;
        public bool IsPlaying(string name) => playing.Contains(name);
        public bool Play() => Play(clip != null ? clip.name : "");
        public bool Play(PlayMode mode) => Play();
        public bool Play(string name) => Play(name, PlayMode.StopSameLayer);
        public bool Play(string name, PlayMode mode)
        {
            playing.Clear(); playing.Add(name); played.Add(name);
            var s = this[name]; s.enabled = true; s.time = 0;
            return true;
        }
        public void CrossFade(string name, float fadeLength = 0.3f, PlayMode mode = PlayMode.StopSameLayer) => Play(name, mode);
        public AnimationState PlayQueued(string name, QueueMode q = QueueMode.CompleteOthers) { Play(name); return this[name]; }
        public void Stop() { playing.Clear(); foreach (var s in states.Values) s.enabled = false; }
        public void Stop(string name) { playing.Remove(name); if (states.TryGetValue(name, out var s)) s.enabled = false; }
        public void Rewind() { foreach (var s in states.Values) s.time = 0; }
        public void Sample() { }
        public void AddClip(AnimationClip c, string name) => this[name].clip = c;
        public int GetClipCount() => states.Count;
    }
    public enum QueueMode { CompleteOthers, PlayNow }

    public class ParticleSystem : Component
    {
        public float emissionRate = 10f, startSize = 1f, startSpeed = 5f, startLifetime = 5f, duration = 5f, playbackSpeed = 1f, gravityModifier, startDelay, startRotation;
        public Color startColor = Color.white;
        public bool loop = true, playOnAwake, enableEmission = true;
        public int maxParticles = 1000;
        [NonSerialized] bool playing, paused;
        [NonSerialized] int count;
        public bool isPlaying => playing;
        public bool isPaused => paused;
        public bool isStopped => !playing && !paused;
        public int particleCount => count;
        public void Play() => Play(true);
        public void Play(bool withChildren) { foreach (var p in Systems(withChildren)) { p.playing = true; p.paused = false; } }
        public void Stop() => Stop(true);
        public void Stop(bool withChildren) { foreach (var p in Systems(withChildren)) { p.playing = false; p.paused = false; } }
        public void Pause(bool withChildren = true) { foreach (var p in Systems(withChildren)) { p.playing = false; p.paused = true; } }
        public void Clear(bool withChildren = true) { foreach (var p in Systems(withChildren)) p.count = 0; }
        public void Emit(int n) => count += Math.Max(0, n);
        public bool IsAlive(bool withChildren = true) => Systems(withChildren).Any(p => p.playing || p.count > 0);
        IEnumerable<ParticleSystem> Systems(bool children) => children ? gameObject.GetComponentsInChildren<ParticleSystem>(true) : new[] { this };
    }

    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }
    public enum FontStyle { Normal, Bold, Italic, BoldAndItalic }
    public enum ScaleMode { StretchToFill, ScaleAndCrop, ScaleToFit }
    public class Font : Object { }
    public class GUIStyleState { public Texture2D background; public Color textColor = Color.black; }
    public struct RectOffset { public int left, right, top, bottom; public RectOffset(int l, int r, int t, int b) { left = l; right = r; top = t; bottom = b; } }

    [Serializable]
    public class GUIStyle
    {
        public string name = "";
        public int fontSize;
        public Font font;
        public FontStyle fontStyle;
        public TextAnchor alignment;
        public bool wordWrap, richText = true, stretchWidth, stretchHeight;
        public float fixedWidth, fixedHeight;
        public GUIStyleState normal = new GUIStyleState(), hover = new GUIStyleState(), active = new GUIStyleState(), focused = new GUIStyleState();
        public RectOffset padding, margin, border;
        public GUIStyle() { }
        public GUIStyle(GUIStyle other) { if (other != null) { name = other.name; fontSize = other.fontSize; font = other.font; fontStyle = other.fontStyle; alignment = other.alignment; wordWrap = other.wordWrap; normal = other.normal; } }
        public static GUIStyle none => new GUIStyle();
        public Vector2 CalcSize(GUIContent c) => new Vector2((c?.text ?? "").Length * Math.Max(fontSize, 10) * 0.6f, Math.Max(fontSize, 10) * 1.2f);
        public static implicit operator GUIStyle(string name) => new GUIStyle { name = name };
    }

    public class GUIContent
    {
        public string text, tooltip;
        public Texture image;
        public GUIContent() { }
        public GUIContent(string text) { this.text = text; }
        public GUIContent(Texture image) { this.image = image; }
        public GUIContent(string text, Texture image) { this.text = text; this.image = image; }
        public static GUIContent none => new GUIContent("");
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
        public static Color color = Color.white, backgroundColor = Color.white, contentColor = Color.white;
        public static bool enabled = true, changed;
        public static int depth;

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
        public static void DrawTexture(Rect r, Texture t, ScaleMode mode, bool alphaBlend = true, float aspect = 0) => Record("DrawTexture", r, null, t, null);
        public static void DrawTextureWithTexCoords(Rect r, Texture t, Rect coords) => Record("DrawTexture", r, null, t, null);
        public static void Label(Rect r, string text) => Record("Label", r, text, null, null);
        public static void Label(Rect r, string text, GUIStyle style) => Record("Label", r, text, null, style);
        public static void Label(Rect r, Texture t) => Record("Label", r, null, t, null);
        public static void Label(Rect r, Texture t, GUIStyle style) => Record("Label", r, null, t, style);
        public static void Label(Rect r, GUIContent c, GUIStyle style = null) => Record("Label", r, c?.text, c?.image, style);
        public static void Box(Rect r, string text) => Record("Box", r, text, null, null);
        public static void Box(Rect r, string text, GUIStyle style) => Record("Box", r, text, null, style);
        public static void Box(Rect r, Texture t, GUIStyle style = null) => Record("Box", r, null, t, style);
        public static bool Button(Rect r, string text) { Record("Button", r, text, null, null); return Hit(r); }
        public static bool Button(Rect r, string text, GUIStyle style) { Record("Button", r, text, null, style); return Hit(r); }
        public static bool Button(Rect r, Texture t) { Record("Button", r, null, t, null); return Hit(r); }
        public static bool Button(Rect r, Texture t, GUIStyle style) { Record("Button", r, null, t, style); return Hit(r); }
        public static bool Button(Rect r, GUIContent c, GUIStyle style = null) { Record("Button", r, c?.text, c?.image, style); return Hit(r); }
        public static string TextField(Rect r, string text) { Record("TextField", r, text, null, null); return text; }
        public static string TextField(Rect r, string text, GUIStyle style) { Record("TextField", r, text, null, style); return text; }
        public static string TextField(Rect r, string text, int maxLength) { Record("TextField", r, text, null, null); return text; }
        public static string TextField(Rect r, string text, int maxLength, GUIStyle style) { Record("TextField", r, text, null, style); return text; }
        public static void FocusControl(string name) { }
        public static void SetNextControlName(string name) { }
    }

    public enum TouchScreenKeyboardType { Default, ASCIICapable, NumbersAndPunctuation, URL, NumberPad, PhonePad, NamePhonePad, EmailAddress }

    public class TouchScreenKeyboard
    {
        public string text;
        public bool done, active = true, wasCanceled;
        public TouchScreenKeyboardType type;
        public static bool hideInput, isSupported = true;
        public static TouchScreenKeyboard last;
        public static bool visible => last != null && last.active && !last.done;
        public static TouchScreenKeyboard Open(string text, TouchScreenKeyboardType type = TouchScreenKeyboardType.Default, bool autocorrection = true,
            bool multiline = false, bool secure = false, bool alert = false, string textPlaceholder = "")
        {
            Debug.Log("TouchScreenKeyboard.Open");
            return last = new TouchScreenKeyboard { text = text ?? "", type = type };
        }
    }
}
