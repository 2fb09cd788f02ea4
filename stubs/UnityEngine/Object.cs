// Plain stand-in for the engine: Object, GameObject, Component, Behaviour, MonoBehaviour, Transform.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Only RequireReceiver exists here. Unity also defines DontRequireReceiver, so in this stub
    /// the missing-receiver error in SendMessage cannot be switched off.
    /// </summary>
    public enum SendMessageOptions { RequireReceiver }
    /// <summary>
    /// Only Self exists here. Unity also defines Space.World, so nothing here can pass that value
    /// to Rotate, whose else branch handles world space.
    /// </summary>
    public enum Space { Self }

    public class Object
    {
        [NonSerialized] internal bool destroyed;
        [NonSerialized] string objName = "";

        public string name { get => GetName(); set => SetName(value); }
        internal virtual string GetName() => objName;
        internal virtual void SetName(string n) => objName = n ?? "";

        static bool IsNull(Object o) => ReferenceEquals(o, null) || o.destroyed;
        public static bool operator ==(Object a, Object b) { bool an = IsNull(a), bn = IsNull(b); return an || bn ? an && bn : ReferenceEquals(a, b); }
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !IsNull(o);
        public override bool Equals(object o) => base.Equals(o);
        public override int GetHashCode() => base.GetHashCode();
        public override string ToString() => name + " (" + GetType().FullName + ")";

        public static void Destroy(Object obj) => Destroy(obj, 0f);
        public static void Destroy(Object obj, float t) => Scene.ScheduleDestroy(obj, t);
        public static void DontDestroyOnLoad(Object target)
        {
            if (target is Component c) target = c.gameObject;
            if (target is GameObject g) g.keepOnLoad = true;
        }

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) => Cloner.Instantiate(original, position, rotation);
        public static T Instantiate<T>(T original) where T : Object => (T)Cloner.Instantiate(original, null, null);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => (T)Cloner.Instantiate(original, position, rotation);
        internal virtual Object CloneAsset() => (Object)MemberwiseCloneFresh();
        internal object MemberwiseCloneFresh() { var o = (Object)MemberwiseClone(); return o; }

        public static Object FindObjectOfType(Type type) => FindObjectsOfType(type).FirstOrDefault();
        public static Object[] FindObjectsOfType(Type type)
        {
            if (typeof(GameObject).IsAssignableFrom(type))
                return Scene.objects.Where(g => g.IsLive && g.activeInHierarchy).ToArray();
            return Scene.components.Where(c => type.IsInstanceOfType(c) && c.gameObject.IsLive && c.gameObject.activeInHierarchy).ToArray();
        }
        public static T[] FindObjectsOfType<T>() where T : Object => FindObjectsOfType(typeof(T)).Cast<T>().ToArray();
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> comps = new List<Component>();
        internal bool activeSelfFlag = true, assetRoot, keepOnLoad;
        public int layer;
        public string tag = "Untagged";
        public bool isStatic;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name, params Type[] components) : this(name, false)
        {
            foreach (var t in components) AddComponent(t);
        }
        internal GameObject(string name, bool asset)
        {
            this.name = name;
            assetRoot = asset;
            Scene.objects.Add(this);
            var t = new Transform();
            t.go = this;
            comps.Add(t);
            Scene.components.Add(t);
        }

        public Transform transform => (Transform)comps[0];
        public bool activeSelf => activeSelfFlag;
        public bool activeInHierarchy => !destroyed && activeSelfFlag && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
        internal bool IsAsset => transform.root.gameObject.assetRoot;
        internal bool IsLive => !destroyed && !IsAsset;

        public void SetActive(bool value)
        {
            if (activeSelfFlag == value) return;
            bool was = activeInHierarchy;
            activeSelfFlag = value;
            Scene.ActivationChanged(this, was);
        }

        public Component AddComponent(Type type)
        {
            foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (var r in new[] { rc.m_Type0, rc.m_Type1, rc.m_Type2 })
                    if (r != null && GetComponent(r) == null) AddComponent(r);
            var c = (Component)Activator.CreateInstance(type, true);
            c.go = this;
            comps.Add(c);
            Scene.components.Add(c);
            if (activeInHierarchy && !IsAsset) Scene.Awaken(c);
            return c;
        }
        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(string className) => AddComponent(Scene.FindType(className) ?? throw new ArgumentException("No component type " + className));

        public Component GetComponent(Type type) => comps.FirstOrDefault(c => !c.destroyed && type.IsInstanceOfType(c));
        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
        public Component GetComponent(string type) => comps.FirstOrDefault(c => !c.destroyed && Scene.TypeNamed(c.GetType(), type));
        public Component[] GetComponents(Type type) => comps.Where(c => !c.destroyed && type.IsInstanceOfType(c)).ToArray();
        public T[] GetComponents<T>() => GetComponents(typeof(T)).Cast<T>().ToArray();
        public Component GetComponentInChildren(Type type) => GetComponentsInChildren(type, false).FirstOrDefault();
        public T GetComponentInChildren<T>() => (T)(object)GetComponentInChildren(typeof(T));
        public Component[] GetComponentsInChildren(Type type, bool includeInactive = false) =>
            transform.Walk().Where(t => includeInactive || t.gameObject.activeInHierarchy)
                .SelectMany(t => t.gameObject.GetComponents(type)).ToArray();
        public T[] GetComponentsInChildren<T>(bool includeInactive) => GetComponentsInChildren(typeof(T), includeInactive).Cast<T>().ToArray();

        public Renderer renderer => GetComponent<Renderer>();
        public Collider collider => GetComponent<Collider>();
        public Rigidbody rigidbody => GetComponent<Rigidbody>();
        public AudioSource audio => GetComponent<AudioSource>();
        public Animation animation => GetComponent<Animation>();
        public ParticleSystem particleSystem => GetComponent<ParticleSystem>();

        public void SendMessage(string methodName) => SendMessage(methodName, null, SendMessageOptions.RequireReceiver);
        public void SendMessage(string methodName, object value) => SendMessage(methodName, value, SendMessageOptions.RequireReceiver);
        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            if (destroyed) return;
            bool found = false;
            foreach (var mb in comps.OfType<MonoBehaviour>().ToArray())
                if (!mb.destroyed) found |= Scene.Call(mb, methodName, value, true);
            if (!found && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }

        public static GameObject Find(string name)
        {
            if (name.Contains('/'))
            {
                var p = name.TrimStart('/').Split(new[] { '/' }, 2);
                return Scene.objects.Where(g => g.IsLive && g.transform.parent == null && g.name == p[0])
                    .Select(g => p.Length > 1 ? g.transform.Find(p[1]) : g.transform).FirstOrDefault(t => t != null && t.gameObject.activeInHierarchy)?.gameObject;
            }
            return Scene.objects.FirstOrDefault(g => g.IsLive && g.activeInHierarchy && g.name == name);
        }
    }

    public class Component : Object
    {
        [NonSerialized] internal GameObject go;
        public GameObject gameObject => go;
        public Transform transform => go?.transform;
        public string tag { get => go.tag; set => go.tag = value; }
        internal override string GetName() => go != null ? go.name : base.GetName();
        internal override void SetName(string n) { if (go != null) go.name = n; else base.SetName(n); }
        public bool CompareTag(string t) => go.tag == t;

        public Renderer renderer => go.renderer;
        public Collider collider => go.collider;
        public Rigidbody rigidbody => go.rigidbody;
        public AudioSource audio => go.audio;
        public Animation animation => go.animation;

        public Component GetComponent(Type type) => go.GetComponent(type);
        public T GetComponent<T>() => go.GetComponent<T>();
        public Component GetComponent(string type) => go.GetComponent(type);
        public T[] GetComponents<T>() => go.GetComponents<T>();
        public T GetComponentInChildren<T>() => go.GetComponentInChildren<T>();
        public Component[] GetComponentsInChildren(Type type, bool includeInactive = false) => go.GetComponentsInChildren(type, includeInactive);
        public T[] GetComponentsInChildren<T>() => go.GetComponentsInChildren<T>(false);
        public T[] GetComponentsInChildren<T>(bool includeInactive) => go.GetComponentsInChildren<T>(includeInactive);

        public void SendMessage(string methodName) => go.SendMessage(methodName);
        public void SendMessage(string methodName, object value) => go.SendMessage(methodName, value);
    }

    public class Behaviour : Component
    {
        [NonSerialized] bool enabledFlag = true;
        [NonSerialized] internal bool awoken;
        public bool enabled
        {
            get => enabledFlag;
            set
            {
                if (enabledFlag == value) return;
                enabledFlag = value;
                if (awoken && !destroyed && go.activeInHierarchy && go.IsLive)
                    Scene.Call(this, value ? "OnEnable" : "OnDisable", null, false);
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        [NonSerialized] internal bool started;
        public static void print(object message) => Debug.Log(message);

        public void Invoke(string methodName, float time) => Scene.AddInvoke(this, methodName, time, -1f);
        public void CancelInvoke(string methodName) => Scene.invokes.RemoveAll(i => i.owner == this && i.method == methodName);

        public Coroutine StartCoroutine(IEnumerator routine) => Scene.StartCoroutine(this, routine);
    }

    public class Transform : Component, IEnumerable
    {
        [NonSerialized] Vector3 localPos;
        [NonSerialized] Quaternion localRot = Quaternion.identity;
        [NonSerialized] Vector3 localScl = Vector3.one;
        [NonSerialized] Transform parentT;
        [NonSerialized] internal readonly List<Transform> children = new List<Transform>();

        public Vector3 localPosition { get => localPos; set => localPos = value; }
        public Quaternion localRotation { get => localRot; set => localRot = Quaternion.Normalize(value); }
        public Vector3 localScale { get => localScl; set => localScl = value; }
        public Vector3 localEulerAngles { get => localRot.eulerAngles; set => localRot = Quaternion.Euler(value); }

        public Vector3 position
        {
            get => parentT == null ? localPos : parentT.localToWorldMatrix.MultiplyPoint3x4(localPos);
            set => localPos = parentT == null ? value : parentT.worldToLocalMatrix.MultiplyPoint3x4(value);
        }
        public Quaternion rotation
        {
            get => parentT == null ? localRot : parentT.rotation * localRot;
            set => localRot = Quaternion.Normalize(parentT == null ? value : Quaternion.Inverse(parentT.rotation) * value);
        }
        public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
        public Vector3 lossyScale => parentT == null ? localScl : Vector3.Scale(parentT.lossyScale, localScl);
        public Vector3 right { get => rotation * Vector3.right; set => rotation = Quaternion.FromToRotation(Vector3.right, value); }
        public Vector3 up { get => rotation * Vector3.up; set => rotation = Quaternion.FromToRotation(Vector3.up, value); }

        public Matrix4x4 localToWorldMatrix
        {
            get { var m = Matrix4x4.TRS(localPos, localRot, localScl); return parentT == null ? m : parentT.localToWorldMatrix * m; }
        }
        public Matrix4x4 worldToLocalMatrix => localToWorldMatrix.inverse;

        public Transform parent { get => parentT; set => SetParent(value, true); }
        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (p == this || (p != null && p.IsChildOf(this))) return;
            Vector3 pos = position, scl = lossyScale; Quaternion rot = rotation;
            bool was = go.activeInHierarchy, wasLive = go.IsLive;
            parentT?.children.Remove(this);
            parentT = p;
            p?.children.Add(this);
            if (worldPositionStays)
            {
                position = pos; rotation = rot;
                Vector3 ps = p == null ? Vector3.one : p.lossyScale;
                localScl = new Vector3(ps.x != 0 ? scl.x / ps.x : scl.x, ps.y != 0 ? scl.y / ps.y : scl.y, ps.z != 0 ? scl.z / ps.z : scl.z);
            }
            if (go.IsLive) Scene.ActivationChanged(go, wasLive && was);
        }
        internal void SetParentRaw(Transform p) { parentT?.children.Remove(this); parentT = p; p?.children.Add(this); }

        public Transform root { get { var t = this; while (t.parentT != null) t = t.parentT; return t; } }
        public int childCount => children.Count;
        public IEnumerator GetEnumerator() => children.ToList().GetEnumerator();
        public bool IsChildOf(Transform p) { for (var t = this; t != null; t = t.parentT) if (t == p) return true; return false; }
        internal IEnumerable<Transform> Walk() { yield return this; foreach (var c in children.ToList()) foreach (var d in c.Walk()) yield return d; }

        public Transform Find(string name)
        {
            Transform t = this;
            foreach (var part in name.Split('/'))
            {
                t = t.children.FirstOrDefault(c => c.gameObject.name == part);
                if (t == null) return null;
            }
            return t;
        }
        public Transform FindChild(string name) => Find(name);

        public Vector3 TransformPoint(Vector3 p) => localToWorldMatrix.MultiplyPoint3x4(p);

        public void Rotate(Vector3 euler, Space space)
        {
            var q = Quaternion.Euler(euler);
            if (space == Space.Self) localRotation = localRot * q; else rotation = q * rotation;
        }
        public void Rotate(float x, float y, float z) => Rotate(new Vector3(x, y, z), Space.Self);
        public void LookAt(Transform target) => LookAt(target.position, Vector3.up);
        public void LookAt(Vector3 worldPosition, Vector3 worldUp)
        {
            Vector3 d = worldPosition - position;
            if (d.sqrMagnitude > 1e-12f) rotation = Quaternion.LookRotation(d, worldUp);
        }
    }

    /// <summary>
    /// Unity's RequireComponent also has constructors that take two or three types. This one sets
    /// only m_Type0, so m_Type1 and m_Type2 are always null when AddComponent loops over them.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public Type m_Type0, m_Type1, m_Type2;
        public RequireComponent(Type t) { m_Type0 = t; }
    }
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class AddComponentMenu : Attribute { public AddComponentMenu(string menuName) { } }
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }
}
