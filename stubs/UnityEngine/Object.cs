// Stand-in for the Unity engine's object model (UnityEngine.Object, GameObject, Component, Behaviour,
// MonoBehaviour, ScriptableObject): names, tags, activation, components, finding, destroying and
// cloning, with Unity's rule that a destroyed object compares equal to null. No rendering.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        static int nextId = 1;
        internal bool destroyed;
        int id = nextId++;
        string objName = "";

        public virtual string name { get { return objName; } set { objName = value; } }

        static bool IsNull(Object o) => ReferenceEquals(o, null) || o.destroyed;
        public static bool operator ==(Object a, Object b) =>
            IsNull(a) ? IsNull(b) : !IsNull(b) && ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !IsNull(o);
        public override bool Equals(object o) => o is Object ob ? this == ob : o == null && destroyed;
        public override int GetHashCode() => id;
        public override string ToString() => name + " (" + GetType().FullName + ")";

        internal virtual void DestroyNow() { destroyed = true; }

        /// <summary>
        /// The object is destroyed at once here, with OnDisable and OnDestroy sent on the spot,
        /// whereas Unity's Destroy waits until the end of the current frame; DestroyImmediate is
        /// therefore the same call.
        /// </summary>
        public static void Destroy(Object obj) { if (obj) obj.DestroyNow(); }
        public static void DestroyImmediate(Object obj) => Destroy(obj);

        public static void DontDestroyOnLoad(Object obj)
        {
            GameObject go = obj as GameObject ?? (obj as Component)?.gameObject;
            if (go) go.transform.root.gameObject.keepOnLoad = true;
        }

        public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));
        public static Object FindObjectOfType(Type t) => FindObjectsOfType(t).FirstOrDefault();
        public static T[] FindObjectsOfType<T>() where T : Object => FindObjectsOfType(typeof(T)).Cast<T>().ToArray();
        public static Object[] FindObjectsOfType(Type t)
        {
            var found = new List<Object>();
            foreach (GameObject go in GameObject.Live)
            {
                if (!go.activeInHierarchy) continue;
                if (t.IsAssignableFrom(typeof(GameObject))) found.Add(go);
                foreach (Component c in go.components)
                    if (t.IsInstanceOfType(c)) found.Add(c);
            }
            return found.ToArray();
        }

        public static Object Instantiate(Object original)
        {
            if (original is GameObject go) return go.Clone(null);
            if (original is Component c) return c.gameObject.Clone(null).GetComponent(c.GetType());
            // Other objects are copied field by field, so the copy shares arrays, lists and other
            // reference-typed fields with the original and keeps its name; Unity copies the
            // serialized data and names the copy with "(Clone)" appended.
            var copy = (Object)original.MemberwiseClone();
            copy.id = nextId++;
            return copy;
        }
        public static T Instantiate<T>(T original) where T : Object => (T)Instantiate((Object)original);

        internal Object CloneShallow()
        {
            var copy = (Object)MemberwiseClone();
            copy.id = nextId++;
            return copy;
        }
    }

    public sealed class GameObject : Object
    {
        internal static readonly List<GameObject> Live = new List<GameObject>();
        internal readonly List<Component> components = new List<Component>();
        internal bool keepOnLoad;
        internal bool template;   // a prefab loaded from Resources: not in the scene
        bool active = true;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, false) { }
        public GameObject(string name, params Type[] types) : this(name, false)
        {
            foreach (Type t in types) AddComponent(t);
        }
        internal GameObject(string name, bool asTemplate)
        {
            this.name = name;
            template = asTemplate;
            components.Add(new Transform { gameObject = this });
            if (!template) Live.Add(this);
        }

        public Transform transform => (Transform)components[0];
        public GameObject gameObject => this;
        public string tag { get; set; } = "Untagged";
        public int layer { get; set; }
        public bool activeSelf => active;
        public bool activeInHierarchy => !destroyed && !template && active &&
            (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            if (active == value) return;
            var before = Behaviours().Where(b => b.isActiveAndEnabled).ToList();
            active = value;
            if (value)
                foreach (Behaviour b in Behaviours().ToList()) b.Activate();
            else
                foreach (Behaviour b in before) EngineHost.Send(b, "OnDisable");
        }

        IEnumerable<Behaviour> Behaviours() =>
            GetComponentsInChildren<Behaviour>(true).Where(b => b.gameObject.activeInHierarchy);

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type t)
        {
            // As in the engine, a RectTransform takes the Transform's place.
            if (t == typeof(RectTransform)) return transform.ToRect();
            var c = (Component)Activator.CreateInstance(t, true);
            InitSerialized(c, 0);
            c.gameObject = this;
            components.Add(c);
            if (c is Behaviour b) b.Activate();
            return c;
        }

        // Unity fills a new component's serialized fields: empty arrays, lists and strings, and new
        // instances of serializable classes (UnityEvents among them).
        internal static void InitSerialized(object o, int depth)
        {
            if (depth > 3) return;
            for (Type t = o.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || !(f.IsPublic || f.IsDefined(typeof(SerializeField))) || f.IsDefined(typeof(NonSerializedAttribute)) || f.GetValue(o) != null)
                        continue;
                    Type ft = f.FieldType;
                    object v = null;
                    if (ft == typeof(string)) v = "";
                    else if (ft.IsArray && ft.GetArrayRank() == 1) v = Array.CreateInstance(ft.GetElementType(), 0);
                    else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>)) v = Activator.CreateInstance(ft);
                    else if (ft.IsClass && !ft.IsAbstract && !typeof(Object).IsAssignableFrom(ft) && ft.IsDefined(typeof(SerializableAttribute), false)
                        && ft.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
                    {
                        v = Activator.CreateInstance(ft, true);
                        InitSerialized(v, depth + 1);
                    }
                    if (v != null) f.SetValue(o, v);
                }
        }

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
        public Component GetComponent(Type t) => components.FirstOrDefault(c => t.IsInstanceOfType(c) && !c.destroyed);
        public Component GetComponent(string typeName) => components.FirstOrDefault(c => c.GetType().Name == typeName);
        public T[] GetComponents<T>() => components.Where(c => c is T && !c.destroyed).Cast<T>().ToArray();
        public T GetComponentInChildren<T>() => GetComponentsInChildren<T>(false).FirstOrDefault();
        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            var found = new List<T>();
            Collect(this, includeInactive, found);
            return found.ToArray();
        }
        static void Collect<T>(GameObject go, bool includeInactive, List<T> found)
        {
            if (!includeInactive && !go.activeInHierarchy && !go.template) return;
            found.AddRange(go.GetComponents<T>());
            foreach (Transform child in go.transform) Collect(child.gameObject, includeInactive, found);
        }
        public T GetComponentInParent<T>()
        {
            for (Transform t = transform; t != null; t = t.parent)
            {
                T c = t.gameObject.GetComponent<T>();
                if (c != null && !(c is Object o && !o)) return c;
            }
            return default(T);
        }

        public void SendMessage(string methodName) => SendMessage(methodName, null, SendMessageOptions.RequireReceiver);
        public void SendMessage(string methodName, object value) => SendMessage(methodName, value, SendMessageOptions.RequireReceiver);
        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            bool received = false;
            foreach (Component c in components.ToList())
                if (c is MonoBehaviour mb && !c.destroyed)
                    received |= EngineHost.SendWith(mb, methodName, value);
            if (!received && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }

        public static GameObject Find(string name)
        {
            if (name.Contains("/"))
            {
                string[] parts = name.Trim('/').Split('/');
                foreach (GameObject root in Live.Where(g => g.transform.parent == null && g.name == parts[0] && g.activeInHierarchy))
                {
                    Transform t = root.transform.Find(string.Join("/", parts.Skip(1)));
                    if (parts.Length == 1) return root;
                    if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
                }
                return null;
            }
            return Live.FirstOrDefault(g => g.name == name && g.activeInHierarchy);
        }
        /// <summary>
        /// A tag that matches no object gives null here, and an empty array in
        /// FindGameObjectsWithTag, whether or not the tag is defined; Unity throws a UnityException
        /// for a tag that is not defined.
        /// </summary>
        public static GameObject FindGameObjectWithTag(string tag) => Live.FirstOrDefault(g => g.tag == tag && g.activeInHierarchy);
        public static GameObject[] FindGameObjectsWithTag(string tag) => Live.Where(g => g.tag == tag && g.activeInHierarchy).ToArray();

        internal override void DestroyNow()
        {
            if (destroyed) return;
            foreach (Transform child in transform.Cast<Transform>().ToList()) child.gameObject.DestroyNow();
            bool wasActive = activeInHierarchy;
            foreach (Component c in components.ToList())
            {
                if (wasActive && c is Behaviour b && b.enabled) EngineHost.Send(b, "OnDisable");
                if (c is MonoBehaviour mb) EngineHost.Send(mb, "OnDestroy");
                c.destroyed = true;
            }
            destroyed = true;
            transform.SetParent(null, true);
            Live.Remove(this);
        }

        // A copy of this object and its children in the scene; fields that point into the copied
        // hierarchy are pointed at the copies, as Unity does.
        internal GameObject Clone(Transform parent)
        {
            var map = new Dictionary<Object, Object>();
            GameObject copy = CloneTree(map);
            foreach (Object o in map.Values)
                if (o is Component c && !(c is Transform)) Remap(c, map);
            if (parent != null) copy.transform.SetParent(parent, false);
            copy.name = name + "(Clone)";
            foreach (Behaviour b in copy.GetComponentsInChildren<Behaviour>(true).ToList()) b.Activate();
            return copy;
        }

        GameObject CloneTree(Dictionary<Object, Object> map)
        {
            var copy = new GameObject(name) { tag = tag, layer = layer, active = active };
            map[this] = copy;
            Transform src = transform, dst = copy.transform;
            dst.localPosition = src.localPosition; dst.localRotation = src.localRotation; dst.localScale = src.localScale;
            map[src] = dst;
            foreach (Component c in components.Skip(1))
            {
                var cc = (Component)c.CloneShallow();
                cc.gameObject = copy;
                cc.ResetRuntimeState();
                copy.components.Add(cc);
                map[c] = cc;
            }
            foreach (Transform child in src)
            {
                GameObject cg = child.gameObject.CloneTree(map);
                cg.transform.SetParent(dst, false);
            }
            return copy;
        }

        // Serializable plain objects held in fields are copied too, with their references pointed
        // the same way.
        static void Remap(object c, Dictionary<Object, Object> map, int depth = 0)
        {
            for (Type t = c.GetType(); t != null && t != typeof(Component) && t != typeof(object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    object v = f.GetValue(c);
                    if (v is Object o && map.TryGetValue(o, out Object nv))
                        f.SetValue(c, nv);
                    else if (v != null && depth < 7 && f.FieldType.IsClass && !typeof(Object).IsAssignableFrom(f.FieldType)
                        && f.FieldType.IsSerializable && !(v is System.Collections.IEnumerable) && !(v is Delegate) && !(v is Events.UnityEventBase))
                    {
                        object copy = MemberwiseCloneOf(v);
                        Remap(copy, map, depth + 1);
                        f.SetValue(c, copy);
                    }
                }
        }

        static readonly MethodInfo memberwiseClone = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);
        static object MemberwiseCloneOf(object v) => memberwiseClone.Invoke(v, null);
    }

    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

    public class Component : Object
    {
        internal GameObject go;
        public GameObject gameObject { get { return go; } internal set { go = value; } }
        public Transform transform => go.transform;
        public override string name { get { return go.name; } set { go.name = value; } }
        public string tag { get { return go.tag; } set { go.tag = value; } }
        public T GetComponent<T>() => go.GetComponent<T>();
        public T GetComponentInParent<T>() => go.GetComponentInParent<T>();
        public void SendMessage(string methodName) => go.SendMessage(methodName);
        public void SendMessage(string methodName, object value) => go.SendMessage(methodName, value);
        public void SendMessage(string methodName, object value, SendMessageOptions options) => go.SendMessage(methodName, value, options);
        internal virtual void ResetRuntimeState() { }

        internal override void DestroyNow()
        {
            // A Transform is silently left in place here; Unity also keeps it but logs an error
            // that the transform component cannot be destroyed.
            if (destroyed || this is Transform) return;
            if (this is Behaviour b && b.isActiveAndEnabled) EngineHost.Send(b, "OnDisable");
            if (this is MonoBehaviour) EngineHost.Send(this, "OnDestroy");
            destroyed = true;
            go.components.Remove(this);
        }
    }

    public class Behaviour : Component
    {
        bool isEnabled = true;
        internal bool awoken, started;

        public bool enabled
        {
            get { return isEnabled; }
            set
            {
                if (isEnabled == value) return;
                isEnabled = value;
                if (!gameObject.activeInHierarchy) return;
                if (value) Activate(); else EngineHost.Send(this, "OnDisable");
            }
        }
        public bool isActiveAndEnabled => isEnabled && !destroyed && go != null && go.activeInHierarchy;

        // Awake the first time the object is active, then OnEnable each time it becomes active.
        internal void Activate()
        {
            if (destroyed || !gameObject.activeInHierarchy) return;
            if (!awoken) { awoken = true; EngineHost.Send(this, "Awake"); }
            if (isEnabled && !destroyed) EngineHost.Send(this, "OnEnable");
        }
        internal override void ResetRuntimeState() { awoken = started = false; }
    }

    public class MonoBehaviour : Behaviour
    {
        internal List<Coroutine> coroutines = new List<Coroutine>();

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            var co = new Coroutine(this, routine);
            coroutines.Add(co);
            co.Step();
            return co;
        }
        public Coroutine StartCoroutine(string methodName)
        {
            var m = EngineHost.FindMethod(GetType(), methodName, 0);
            return StartCoroutine((IEnumerator)m.Invoke(this, null));
        }
        public void StopCoroutine(Coroutine routine) { if (routine != null) routine.Stop(); }
        public void StopAllCoroutines() { foreach (Coroutine co in coroutines.ToArray()) co.Stop(); }

        public void Invoke(string methodName, float time) =>
            EngineHost.Later(Time.time + time, () => { if (this) EngineHost.Send(this, methodName); });
        internal override void ResetRuntimeState() { base.ResetRuntimeState(); coroutines = new List<Coroutine>(); }
    }

    public class ScriptableObject : Object
    {
        /// <summary>
        /// Neither Awake nor OnEnable is sent to the new instance here, though Unity sends both
        /// when it creates a ScriptableObject.
        /// </summary>
        public static T CreateInstance<T>() where T : ScriptableObject
        {
            var o = (T)Activator.CreateInstance(typeof(T), true);
            GameObject.InitSerialized(o, 0);
            return o;
        }
    }
}
