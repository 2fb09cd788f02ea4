// Plain stand-in for the engine: the player loop, the host class, Time, coroutines and Instantiate.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public static class EngineHost
    {
        public static float frameTime = 0.02f;
        public static event Action<string> LevelLoaded;

        public static void RunFrames(int n) { for (int i = 0; i < n; i++) Scene.Frame(); }
        public static void RunSeconds(float seconds) => RunFrames(Math.Max(1, (int)Math.Ceiling(seconds / frameTime - 1e-4)));
        public static GameObject Prefab(string name) => new GameObject(name, true);

        public static void Reset()
        {
            foreach (var g in Scene.objects.Where(g => g.transform.parent == null).ToList()) Scene.DestroyNow(g);
            Scene.objects.Clear(); Scene.components.Clear(); Scene.invokes.Clear(); Scene.routines.Clear();
            Scene.pendingDestroys.Clear(); Scene.pendingLevel = null; Scene.fixedAcc = 0;
            Time.Reset(); Input.Clear(); Physics.Clear(); Resources.cache.Clear();
            Application.loadedLevelName = ""; Application.loadedLevel = -1; Application.openedURLs.Clear();
            PlayerPrefs.Reload();
            GUI.calls.Clear(); GUI.matrix = Matrix4x4.identity;
            lock (Debug.log) Debug.log.Clear();
            Debug.isDebugBuild = true;
        }

        internal static void RaiseLevelLoaded(string name)
        {
            if (LevelLoaded == null) return;
            foreach (Action<string> h in LevelLoaded.GetInvocationList())
                try { h(name); } catch (Exception e) { Debug.LogException(e); }
        }
    }

    public static class Time
    {
        internal static float frameDelta;
        internal static bool inFixed;
        public static float time { get; internal set; }
        public static float deltaTime => inFixed ? fixedDeltaTime : frameDelta;
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float timeScale { get; set; } = 1f;
        public static float realtimeSinceStartup { get; internal set; }
        public static float unscaledDeltaTime { get; internal set; }
        public static int frameCount { get; internal set; }
        internal static void Reset()
        {
            time = frameDelta = realtimeSinceStartup = unscaledDeltaTime = 0;
            timeScale = 1f; frameCount = 0; inFixed = false;
        }
    }

    public class YieldInstruction { }
    public sealed class WaitForSeconds : YieldInstruction { internal readonly float seconds; public WaitForSeconds(float seconds) { this.seconds = seconds; } }
    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal bool done, endOfFrame;
        internal int yieldFrame;
        internal float waitUntil;
        internal object waitFor;
        internal Coroutine() { }
    }

    internal static class Scene
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Component> components = new List<Component>();
        internal static readonly List<Coroutine> routines = new List<Coroutine>();
        internal static readonly List<(Object obj, float due)> pendingDestroys = new List<(Object, float)>();
        internal static string pendingLevel;
        internal static double fixedAcc;

        internal sealed class InvokeEntry { public MonoBehaviour owner; public string method; public float due, repeat; }
        internal static readonly List<InvokeEntry> invokes = new List<InvokeEntry>();

        // ---- messages ----
        static readonly Dictionary<(Type, string, bool), MethodInfo> methodCache = new Dictionary<(Type, string, bool), MethodInfo>();
        internal static MethodInfo FindMethod(Type type, string name, bool preferArg)
        {
            lock (methodCache)
            {
                if (methodCache.TryGetValue((type, name, preferArg), out var m)) return m;
                MethodInfo zero = null, one = null;
                for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
                    foreach (var mi in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (mi.Name != name || mi.IsGenericMethodDefinition) continue;
                        int n = mi.GetParameters().Length;
                        if (n == 0 && zero == null) zero = mi;
                        if (n == 1 && one == null) one = mi;
                    }
                m = preferArg ? one ?? zero : zero ?? one;
                methodCache[(type, name, preferArg)] = m;
                return m;
            }
        }

        internal static bool Call(Component target, string name, object arg, bool withArg)
        {
            var m = FindMethod(target.GetType(), name, withArg && arg != null);
            if (m == null) return false;
            try
            {
                object[] args = null;
                if (m.GetParameters().Length == 1)
                {
                    var pt = m.GetParameters()[0].ParameterType;
                    args = new[] { arg ?? (pt.IsValueType ? Activator.CreateInstance(pt) : null) };
                }
                object r = m.Invoke(target, args);
                // Here any message whose method returns IEnumerator is run as a coroutine, Awake
                // and Update included. Unity runs only some messages, such as Start, that way.
                if (r is IEnumerator e && target is MonoBehaviour mb) StartCoroutine(mb, e);
            }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e, target); }
            catch (Exception e) { Debug.LogException(e, target); }
            return true;
        }

        internal static Type FindType(string name)
        {
            foreach (var a in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type[] types;
                try { types = a.GetTypes(); } catch (ReflectionTypeLoadException e) { types = e.Types.Where(t => t != null).ToArray(); }
                var t = types.FirstOrDefault(x => typeof(Component).IsAssignableFrom(x) && TypeNamed(x, name));
                if (t != null) return t;
            }
            return null;
        }
        internal static bool TypeNamed(Type t, string name) => t.Name == name || t.FullName == name;

        // ---- lifecycle ----
        internal static void Awaken(Component c)
        {
            if (!(c is Behaviour b) || b.awoken || c.destroyed) return;
            b.awoken = true;
            Call(b, "Awake", null, false);
            if (!b.destroyed && b.enabled && b.gameObject.activeInHierarchy) Call(b, "OnEnable", null, false);
        }

        static IEnumerable<GameObject> ActiveChain(GameObject g)
        {
            yield return g;
            foreach (Transform c in g.transform)
                if (c.gameObject.activeSelfFlag) foreach (var d in ActiveChain(c.gameObject)) yield return d;
        }

        internal static void ActivationChanged(GameObject g, bool was)
        {
            if (!g.IsLive) return;
            bool now = g.activeInHierarchy;
            if (was == now) return;
            foreach (var o in ActiveChain(g).ToList())
                foreach (var c in o.comps.ToList())
                {
                    if (c.destroyed || !(c is Behaviour b)) continue;
                    if (now)
                    {
                        if (!b.awoken) Awaken(b);
                        else if (b.enabled) Call(b, "OnEnable", null, false);
                    }
                    else
                    {
                        if (b.awoken && b.enabled) Call(b, "OnDisable", null, false);
                        if (b is MonoBehaviour mb) StopCoroutines(r => r.owner == mb);
                    }
                }
        }

        internal static void ScheduleDestroy(Object obj, float t)
        {
            if (ReferenceEquals(obj, null) || obj.destroyed) return;
            pendingDestroys.Add((obj, Time.time + t));
        }

        internal static void DestroyNow(Object obj)
        {
            if (ReferenceEquals(obj, null) || obj.destroyed) return;
            if (obj is GameObject g)
            {
                var all = g.transform.Walk().Select(t => t.gameObject).ToList();
                if (g.IsLive && g.activeInHierarchy)
                    foreach (var o in ActiveChain(g).ToList())
                        foreach (var b in o.comps.OfType<Behaviour>().ToList())
                            if (b.awoken && b.enabled && !b.destroyed) Call(b, "OnDisable", null, false);
                foreach (var o in all)
                    foreach (var b in o.comps.OfType<Behaviour>().ToList())
                        if (b.awoken && !b.destroyed) Call(b, "OnDestroy", null, false);
                g.transform.SetParentRaw(null);
                foreach (var o in all)
                {
                    foreach (var c in o.comps) Forget(c);
                    o.destroyed = true;
                    objects.Remove(o);
                }
            }
            else if (obj is Transform)
                Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
            else if (obj is Component c)
            {
                if (c is Behaviour b && b.awoken)
                {
                    if (b.enabled && c.gameObject.activeInHierarchy && c.gameObject.IsLive) Call(b, "OnDisable", null, false);
                    Call(b, "OnDestroy", null, false);
                }
                c.gameObject.comps.Remove(c);
                Forget(c);
            }
            else obj.destroyed = true;
        }

        static void Forget(Component c)
        {
            c.destroyed = true;
            components.Remove(c);
            if (c is MonoBehaviour mb) { StopCoroutines(r => r.owner == mb); invokes.RemoveAll(i => i.owner == mb); }
        }

        // ---- invokes and coroutines ----
        internal static void AddInvoke(MonoBehaviour owner, string method, float delay, float repeat) =>
            invokes.Add(new InvokeEntry { owner = owner, method = method, due = Time.time + delay, repeat = repeat });

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null) return null;
            if (owner.destroyed || !owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var co = new Coroutine { owner = owner, routine = routine };
            routines.Add(co);
            Step(co);
            return co;
        }

        internal static void StopCoroutines(Predicate<Coroutine> which)
        {
            foreach (var r in routines.Where(r => which(r)).ToList()) { r.done = true; routines.Remove(r); }
        }

        static void Step(Coroutine co)
        {
            co.waitFor = null; co.endOfFrame = false;
            bool more;
            try { more = co.routine.MoveNext(); }
            catch (Exception e) { Debug.LogException(e, co.owner); more = false; }
            if (!more || co.done)
            {
                co.done = true; routines.Remove(co);
                foreach (var parent in routines.Where(r => r.waitFor == co).ToList()) if (routines.Contains(parent)) Step(parent);
                return;
            }
            co.yieldFrame = Time.frameCount;
            object y = co.routine.Current;
            if (y is WaitForSeconds w) co.waitUntil = Time.time + w.seconds;
            else if (y is WaitForEndOfFrame) co.endOfFrame = true;
            else if (y is IEnumerator inner) co.waitFor = StartCoroutine(co.owner, inner);
            else if (y is Coroutine || y is WWW) co.waitFor = y;
        }

        static bool Ready(Coroutine co, bool endPhase)
        {
            if (co.done) return false;
            if (endPhase) return co.endOfFrame;
            if (co.endOfFrame || co.yieldFrame >= Time.frameCount) return false;
            if (co.waitFor is Coroutine c) return c.done;
            if (co.waitFor is WWW www) return www.isDone;
            return Time.time >= co.waitUntil;
        }

        static void RunCoroutines(bool endPhase)
        {
            foreach (var co in routines.ToList())
                if (Ready(co, endPhase) && routines.Contains(co)) Step(co);
        }

        // ---- the frame ----
        static bool Runs(MonoBehaviour m) => !m.destroyed && m.enabled && m.started && m.gameObject.activeInHierarchy && m.gameObject.IsLive;

        static void CallAll(string name)
        {
            foreach (var m in components.OfType<MonoBehaviour>().Where(m => Runs(m) && FindMethod(m.GetType(), name, false) != null).ToList())
                if (Runs(m)) Call(m, name, null, false);
        }

        internal static void Frame()
        {
            Time.frameCount++;
            // unscaledDeltaTime and realtimeSinceStartup advance by the fixed EngineHost.frameTime
            // each frame, not by wall-clock time as in Unity. A frame therefore always lasts
            // exactly frameTime seconds, however long its code takes to run.
            Time.unscaledDeltaTime = EngineHost.frameTime;
            Time.realtimeSinceStartup += EngineHost.frameTime;
            Time.frameDelta = EngineHost.frameTime * Time.timeScale;
            Time.time += Time.frameDelta;
            Input.BeginFrame();

            for (int pass = 0; pass < 100; pass++)
            {
                var pending = components.OfType<MonoBehaviour>().Where(m => !m.started && m.awoken && !m.destroyed && m.enabled
                    && m.gameObject.activeInHierarchy && m.gameObject.IsLive).ToList();
                if (pending.Count == 0) break;
                foreach (var m in pending)
                    if (!m.started && !m.destroyed && m.enabled && m.gameObject.activeInHierarchy)
                    {
                        m.started = true;
                        Call(m, "Start", null, false);
                    }
            }

            if (Time.timeScale > 0)
            {
                fixedAcc += Time.frameDelta;
                // Fixed steps catch up on all accumulated time with no cap like Unity's
                // Time.maximumDeltaTime. With the default frameTime and fixedDeltaTime (both 0.02)
                // this gives one FixedUpdate per frame. At timeScale 2, frameDelta is 0.04, so it
                // gives two.
                while (fixedAcc >= Time.fixedDeltaTime - 1e-6)
                {
                    fixedAcc -= Time.fixedDeltaTime;
                    Time.inFixed = true;
                    try { CallAll("FixedUpdate"); Physics.Step(Time.fixedDeltaTime); }
                    finally { Time.inFixed = false; }
                }
            }

            CallAll("Update");

            foreach (var inv in invokes.Where(i => i.due <= Time.time).OrderBy(i => i.due).ToList())
            {
                if (!invokes.Contains(inv)) continue;
                if (inv.repeat > 0) inv.due += inv.repeat; else invokes.Remove(inv);
                if (inv.owner.destroyed) { invokes.Remove(inv); continue; }
                var m = FindMethod(inv.owner.GetType(), inv.method, false);
                if (m == null || m.GetParameters().Length != 0) { Debug.LogError("Trying to Invoke method: " + inv.owner.GetType().Name + "." + inv.method + " couldn't be called."); continue; }
                Call(inv.owner, inv.method, null, false);
            }

            RunCoroutines(false);
            CallAll("LateUpdate");
            GUI.calls.Clear();
            GUI.matrix = Matrix4x4.identity;
            // OnGUI is called once per frame here, while Unity calls it once per GUI event
            // (layout, repaint and each input event).
            CallAll("OnGUI");
            RunCoroutines(true);

            foreach (var d in pendingDestroys.Where(p => p.due <= Time.time).ToList())
            {
                pendingDestroys.Remove(d);
                DestroyNow(d.obj);
            }
            if (pendingLevel != null)
            {
                string level = pendingLevel;
                pendingLevel = null;
                // Only the unloading of the old level happens here: the new level creates no
                // objects. Behaviours get no OnLevelWasLoaded message, as they would in Unity; the
                // host is told through EngineHost.LevelLoaded instead.
                foreach (var g in objects.Where(g => g.IsLive && g.transform.parent == null && !g.keepOnLoad).ToList()) DestroyNow(g);
                Application.loadedLevelName = level;
                Application.loadedLevel = Application.LevelIndex(level);
                Debug.Log("LoadLevel: " + level);
                EngineHost.RaiseLevelLoaded(level);
            }
        }
    }

    // Instantiate: copies a GameObject hierarchy the way the engine's serializer does.
    internal static class Cloner
    {
        static readonly object Skip = new object();

        internal static Object Instantiate(Object original, Vector3? pos, Quaternion? rot)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject src = original as GameObject ?? (original as Component)?.gameObject;
            if (src == null)
            {
                var copy = original is Material mat ? new Material(mat) : original.CloneAsset();
                copy.destroyed = false;
                copy.name = original.name + "(Clone)";
                return copy;
            }
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            var pairs = new List<(Component, Component)>();
            var root = CloneTree(src, null, map, pairs);
            foreach (var (a, b) in pairs) CopyFields(a, b, map);
            root.name = src.name + "(Clone)";
            root.transform.localPosition = pos ?? src.transform.position;
            root.transform.localRotation = rot ?? src.transform.rotation;
            root.transform.localScale = src.transform.localScale;
            root.assetRoot = false;
            Scene.ActivationChanged(root, false);
            return (Object)map[original];
        }

        static GameObject CloneTree(GameObject src, GameObject parent, Dictionary<object, object> map, List<(Component, Component)> pairs)
        {
            var g = new GameObject(src.name, parent == null);
            g.layer = src.layer; g.tag = src.tag; g.isStatic = src.isStatic; g.activeSelfFlag = src.activeSelfFlag; g.keepOnLoad = false;
            map[src] = g; map[src.transform] = g.transform;
            if (parent != null) g.transform.SetParentRaw(parent.transform);
            g.transform.localPosition = src.transform.localPosition;
            g.transform.localRotation = src.transform.localRotation;
            g.transform.localScale = src.transform.localScale;
            foreach (var c in src.comps.Skip(1).Where(c => !c.destroyed))
            {
                var n = (Component)Activator.CreateInstance(c.GetType(), true);
                n.go = g;
                if (c is Behaviour cb) ((Behaviour)n).enabled = cb.enabled;
                g.comps.Add(n);
                Scene.components.Add(n);
                map[c] = n;
                pairs.Add((c, n));
            }
            foreach (Transform child in src.transform) CloneTree(child.gameObject, g, map, pairs);
            return g;
        }

        static void CopyFields(object src, object dst, Dictionary<object, object> map)
        {
            for (Type t = src.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(object); t = t.BaseType)
            {
                bool engine = t.Assembly == typeof(Object).Assembly;
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsDefined(typeof(NonSerializedAttribute)) || (f.IsInitOnly && !engine)) continue;
                    if (!engine && !f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) continue;
                    object v = Copy(f.GetValue(src), map, 0);
                    if (v == Skip) { if (engine) f.SetValue(dst, f.GetValue(src)); continue; }
                    f.SetValue(dst, v);
                }
            }
        }

        static bool PlainSerializable(Type t) => t.IsDefined(typeof(SerializableAttribute), false) && t.IsClass && !t.IsAbstract && !typeof(Delegate).IsAssignableFrom(t)
            && !(t.Namespace ?? "").StartsWith("System");

        static object Copy(object v, Dictionary<object, object> map, int depth)
        {
            // Null stays null in the copy. Unity's serializer would give an Instantiate clone an
            // empty array or list, or a new object of a serializable class, in place of null.
            if (v == null) return null;
            if (v is Object o) return map.TryGetValue(o, out var m) ? m : o;
            Type t = v.GetType();
            if (t.IsValueType || v is string) return v;
            if (depth > 8) return Skip;
            if (v is Array a && t.GetArrayRank() == 1)
            {
                var r = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) { var e = Copy(a.GetValue(i), map, depth + 1); if (e == Skip) return Skip; r.SetValue(e, i); }
                return r;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var r = (IList)Activator.CreateInstance(t);
                foreach (var x in (IList)v) { var e = Copy(x, map, depth + 1); if (e == Skip) return Skip; r.Add(e); }
                return r;
            }
            if (PlainSerializable(t))
            {
                object r;
                // The copy keeps the value's runtime type. Unity's serializer stores a plain
                // serializable object by the field's declared type, so a derived instance would
                // come back as the base type.
                try { r = Activator.CreateInstance(t, true); } catch { r = RuntimeHelpers.GetUninitializedObject(t); }
                for (Type bt = t; bt != null && bt != typeof(object); bt = bt.BaseType)
                    foreach (var f in bt.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (f.IsDefined(typeof(NonSerializedAttribute)) || f.IsInitOnly || (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null)) continue;
                        var e = Copy(f.GetValue(v), map, depth + 1);
                        if (e != Skip) f.SetValue(r, e);
                    }
                return r;
            }
            return Skip;
        }
    }
}
