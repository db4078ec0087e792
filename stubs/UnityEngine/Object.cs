// Stand-in for the Unity engine (UnityEngine): Object, GameObject, Component, Behaviour, MonoBehaviour, attributes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public class Object
    {
        internal string m_Name = "";
        internal bool destroyed, doomed;   // doomed: Destroy was called, the end of the frame removes it

        public string name { get => GetName(); set => SetName(value); }
        internal virtual string GetName() => m_Name;
        internal virtual void SetName(string v) => m_Name = v;

        public static implicit operator bool(Object o) => o is not null && !o.destroyed;
        public static bool operator ==(Object a, Object b)
        {
            if (a is null) return b is null || b.destroyed;
            if (b is null) return a.destroyed;
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object o) => ReferenceEquals(this, o);
        public override int GetHashCode() => System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this);
        public override string ToString() => name + " (" + GetType().FullName + ")";

        public static void Destroy(Object obj) => Host.DestroyLater(obj, 0f);
        public static void Destroy(Object obj, float t) => Host.DestroyLater(obj, t);
        public static void DontDestroyOnLoad(Object target) => Host.KeepOnLoad(target);

        public static T Instantiate<T>(T original) where T : Object => Cloner.Instantiate(original, null, false, default, default);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => Cloner.Instantiate(original, parent, false, default, default);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object =>
            Cloner.Instantiate(original, parent, true, position, rotation);

        internal Object ShallowClone() => (Object)MemberwiseClone();
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal Realm realm;
        internal bool m_Active = true;
        string m_Tag = "Untagged";

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, Host.CreationRealm, true) { }
        public GameObject(string name, params Type[] components) : this(name)
        {
            foreach (var t in components) AddComponent(t);
        }
        internal GameObject(string name, Realm realm, bool root)
        {
            m_Name = name;
            this.realm = realm;
            var t = new Transform();
            t.m_GameObject = this;
            components.Add(t);
            if (root) realm.roots.Add(this);
        }

        public Transform transform => (Transform)components[0];
        public GameObject gameObject => this;
        /// <summary>
        /// Any string is accepted, while Unity throws for a tag that is not defined in the tag
        /// manager.
        /// </summary>
        public string tag { get => m_Tag; set => m_Tag = value; }
        public bool CompareTag(string t) => m_Tag == t;
        public bool activeSelf => m_Active;
        public bool activeInHierarchy { get { for (var t = transform; t != null; t = t.parentT) if (!t.gameObject.m_Active) return false; return true; } }
        public Scene scene => new Scene(realm);
        internal bool Live => !realm.asset && !destroyed;

        public void SetActive(bool value)
        {
            if (m_Active == value) return;
            bool was = activeInHierarchy;
            m_Active = value;
            Host.ActiveChanged(this, was);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type)
        {
            if (type == typeof(Transform)) return transform;
            if (type == typeof(RectTransform)) return ToRect();
            foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
                if (GetComponent(rc.m_Type0) == null) AddComponent(rc.m_Type0);
            var c = (Component)Activator.CreateInstance(type, true);
            c.m_GameObject = this;
            components.Add(c);
            if (!realm.asset) Host.live.Add(c);
            c.OnAdded();
            if (c is MonoBehaviour mb && Live && activeInHierarchy) Host.Wake(mb);
            return c;
        }

        RectTransform ToRect()
        {
            if (transform is RectTransform r) return r;
            var old = transform;
            var rt = new RectTransform { m_GameObject = this, parentT = old.parentT, children = old.children };
            rt.m_LocalRotation = old.m_LocalRotation; rt.m_LocalScale = old.m_LocalScale;
            if (old.parentT != null) old.parentT.children[old.parentT.children.IndexOf(old)] = rt;
            foreach (var ch in rt.children) ch.parentT = rt;
            components[0] = rt;
            rt.localPosition = old.m_LocalPosition;
            old.destroyed = true;
            return rt;
        }

        static bool Usable(Component c) => c is not null && !c.destroyed;
        public T GetComponent<T>() { foreach (var c in components) if (c is T t && Usable(c)) return t; return default; }
        public Component GetComponent(Type type) { foreach (var c in components) if (type.IsInstanceOfType(c) && Usable(c)) return c; return null; }
        public T[] GetComponents<T>() => components.Where(Usable).OfType<T>().ToArray();
        public T GetComponentInParent<T>()
        {
            for (var t = transform; t != null; t = t.parentT) { var c = t.gameObject.GetComponent<T>(); if (c != null) return c; }
            return default;
        }
        public T GetComponentInChildren<T>() => GetComponentsInChildren<T>(false).FirstOrDefault();
        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            var list = new List<T>();
            Collect(this, list, includeInactive);
            return list.ToArray();
        }
        static void Collect<T>(GameObject go, List<T> list, bool inactive)
        {
            if (!inactive && !go.activeInHierarchy) return;
            list.AddRange(go.GetComponents<T>());
            foreach (var ch in go.transform.children.ToArray()) Collect(ch.gameObject, list, inactive);
        }

        public void SendMessage(string methodName, object value = null) => Host.SendMessage(this, methodName, value);

        public static GameObject Find(string name)
        {
            foreach (var realm in Host.LoadedRealms())
                foreach (var root in realm.roots.ToArray())
                {
                    var f = FindIn(root, name);
                    if (f != null) return f;
                }
            return null;
        }
        static GameObject FindIn(GameObject go, string name)
        {
            if (!go.m_Active || go.destroyed) return null;
            if (go.m_Name == name) return go;
            foreach (var ch in go.transform.children) { var f = FindIn(ch.gameObject, name); if (f != null) return f; }
            return null;
        }
    }

    public class Component : Object
    {
        internal GameObject m_GameObject;
        public GameObject gameObject => m_GameObject;
        public Transform transform => m_GameObject.transform;
        public string tag { get => m_GameObject.tag; set => m_GameObject.tag = value; }
        internal override string GetName() => m_GameObject != null ? m_GameObject.name : m_Name;
        internal override void SetName(string v) { if (m_GameObject != null) m_GameObject.name = v; else m_Name = v; }
        internal virtual void OnAdded() { }

        public bool CompareTag(string t) => m_GameObject.CompareTag(t);
        public T GetComponent<T>() => m_GameObject.GetComponent<T>();
        public Component GetComponent(Type type) => m_GameObject.GetComponent(type);
        public T[] GetComponents<T>() => m_GameObject.GetComponents<T>();
        public T GetComponentInParent<T>() => m_GameObject.GetComponentInParent<T>();
        public T GetComponentInChildren<T>() => m_GameObject.GetComponentInChildren<T>();
        public T[] GetComponentsInChildren<T>(bool includeInactive) => m_GameObject.GetComponentsInChildren<T>(includeInactive);
        public void SendMessage(string methodName, object value = null) => m_GameObject.SendMessage(methodName, value);
    }

    public class Behaviour : Component
    {
        [SerializeField] internal bool m_Enabled = true;
        public bool enabled
        {
            get => m_Enabled;
            set { if (m_Enabled == value) return; m_Enabled = value; EnabledChanged(); }
        }
        public bool isActiveAndEnabled => m_Enabled && !destroyed && m_GameObject != null && m_GameObject.activeInHierarchy;
        internal virtual void EnabledChanged() { }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started, onEnabled;
        internal long awakeOrder;
        internal override void EnabledChanged() => Host.BehaviourEnabledChanged(this);

        public Coroutine StartCoroutine(IEnumerator routine) => Host.StartCoroutine(this, routine);
        public void Invoke(string methodName, float time) => Host.AddInvoke(this, methodName, time);
        public static void print(object message) => Debug.Log(message);
    }

    public sealed class Coroutine
    {
        internal MonoBehaviour owner;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal object wait;       // what it waits for: null = frame, WaitForSeconds, WaitForEndOfFrame, WaitWhile, Coroutine
        internal int frame;         // resume no earlier than this frame
        internal float time;        // WaitForSeconds: resume at this time
        internal bool done;
    }

    public class YieldInstruction { }
    public sealed class WaitForSeconds : YieldInstruction { internal float seconds; public WaitForSeconds(float seconds) { this.seconds = seconds; } }
    public sealed class WaitForEndOfFrame : YieldInstruction { }
    public sealed class WaitWhile { internal Func<bool> predicate; public WaitWhile(Func<bool> predicate) { this.predicate = predicate; } }

    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
    /// <summary>
    /// The header text and the space height are discarded, while Unity's attributes keep them in
    /// public fields for the Inspector.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)] public sealed class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)] public sealed class SpaceAttribute : Attribute { public SpaceAttribute(float height) { } }
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
    public sealed class RequireComponent : Attribute
    {
        public Type m_Type0;
        /// <summary>
        /// Only one required type can be given, while Unity's attribute also has constructors
        /// taking two or three.
        /// </summary>
        public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
    }
}

namespace UnityEngine.Serialization
{
    /// <summary>
    /// The old field name is dropped, while Unity's attribute keeps it as oldName.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    internal sealed class FormerlySerializedAsAttribute : Attribute { public FormerlySerializedAsAttribute(string oldName) { } }
}
