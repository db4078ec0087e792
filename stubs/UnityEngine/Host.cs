// Stand-in for the Unity engine (UnityEngine): the player loop (Host API), messages, coroutines, Invoke, Destroy, scenes, Time, Input.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    // A scene, the DontDestroyOnLoad scene, or one prefab asset (never sent a message).
    internal sealed class Realm
    {
        public string name = "";
        public int buildIndex = -1;
        public bool asset;
        public readonly List<GameObject> roots = new List<GameObject>();
    }

    // Host API: what Unity's player and the scene files would do. Only the example and tests call it.
    public static class Host
    {
        public static readonly List<string> Lines = new List<string>();
        public static readonly List<Exception> Exceptions = new List<Exception>();
        public static bool Echo = true;
        public static bool QuitRequested { get; internal set; }
        public static int Frame { get; private set; }
        public static readonly HashSet<string> InstalledPackages = new HashSet<string>();
        public static AndroidDialogRecord Dialog { get; internal set; }
        internal static event Action Resetting;   // the plug-in stand-ins forget their state

        internal static readonly List<Component> live = new List<Component>();   // components of loaded (non-asset) objects
        internal static Realm activeScene = new Realm(), ddol = new Realm { name = "DontDestroyOnLoad" };
        static readonly Stack<Realm> building = new Stack<Realm>();
        static int hold;            // > 0 while a scene's build runs: messages are held
        static bool inFrame, inEndOfFrame;
        static int pendingLoad = -1;
        static long awakes;
        static readonly Dictionary<int, (string name, Action build)> scenes = new Dictionary<int, (string, Action)>();
        internal static readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>(StringComparer.OrdinalIgnoreCase);
        static readonly List<(int due, Action action)> later = new List<(int, Action)>();
        static readonly List<(MonoBehaviour mb, string method, float due)> invokes = new List<(MonoBehaviour, string, float)>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<(Object obj, float due)> destroys = new List<(Object, float)>();
        const float Eps = 1e-4f;

        internal static Realm CreationRealm => building.Count > 0 ? building.Peek() : activeScene;
        internal static IEnumerable<Realm> LoadedRealms() { yield return activeScene; yield return ddol; }
        internal static int CurIndex => inFrame ? Frame : Frame - 1;

        // ---- host calls ----
        public static void Reset()
        {
            foreach (var r in new[] { activeScene, ddol }.Concat(building))
                foreach (var root in r.roots.ToArray()) if (!r.asset) DestroyNow(root);
            activeScene = new Realm(); ddol = new Realm { name = "DontDestroyOnLoad" };
            building.Clear(); hold = 0; pendingLoad = -1; inFrame = inEndOfFrame = false;
            scenes.Clear(); prefabs.Clear(); later.Clear(); invokes.Clear(); coroutines.Clear(); destroys.Clear(); live.Clear();
            Resources.Clear(); PlayerPrefs.Forget(); Input.Clear(); EventSystem.Clear(); Physics2D.Clear(); Animator.playing.Clear();
            Frame = 0; Lines.Clear(); Exceptions.Clear(); QuitRequested = false;
            Screen.width = 1080; Screen.height = 1920; Application.Defaults();
            InstalledPackages.Clear(); Dialog = null; Random.rng = new System.Random(1);
            Resetting?.Invoke();
        }

        public static void RegisterScene(int buildIndex, string name, Action build) => scenes[buildIndex] = (name, build);

        public static GameObject Prefab(string resourcesPath, Func<GameObject> build)
        {
            building.Push(new Realm { name = resourcesPath ?? "prefab", asset = true });
            GameObject go;
            try { go = build(); } finally { building.Pop(); }
            if (resourcesPath != null) prefabs[Resources.Key(resourcesPath)] = go;
            return go;
        }

        public static void Start(int buildIndex = 0) { pendingLoad = -1; LoadScene(buildIndex); }
        public static void Step(int frames = 1) { for (int i = 0; i < frames; i++) RunFrame(); }
        public static void Wait(float seconds) => Step((int)Math.Ceiling(seconds * 60 - 1e-3));

        public static void Press(Vector2 screenPoint) { Input.mouse = screenPoint; Input.held = Input.down = true; Step(); }
        public static void Move(Vector2 screenPoint, int steps)
        {
            Vector2 from = Input.mouse;
            if (steps < 1) steps = 1;
            for (int i = 1; i <= steps; i++) { Input.mouse = Vector2.Lerp(from, screenPoint, i / (float)steps); Step(); }
        }
        public static void Release() { if (Input.held) Input.up = true; Input.held = false; Step(); }

        public static void Report(string kind, string text)
        {
            var line = kind + ": " + text;
            Lines.Add(line);
            if (Echo) Console.WriteLine(line);
        }
        public static void Later(Action action, int frames = 1) => later.Add((CurIndex + Math.Max(frames, 1), action));

        // Not in the contract: the player going to the background and back (OnApplicationFocus / OnApplicationPause).
        public static void Pause(bool paused)
        {
            foreach (var mb in Behaviours().Where(b => b.awoken && b.gameObject.activeInHierarchy).ToList())
            {
                if (paused) { Send(mb, "OnApplicationFocus", false); Send(mb, "OnApplicationPause", true); }
                else { Send(mb, "OnApplicationPause", false); Send(mb, "OnApplicationFocus", true); }
            }
        }

        // ---- the frame ----
        static void RunFrame()
        {
            inFrame = true;
            try
            {
                foreach (var l in later.Where(l => l.due <= Frame).ToList()) { later.Remove(l); Try(l.action, null, "Later"); }
                if (pendingLoad >= 0) { int i = pendingLoad; pendingLoad = -1; LoadScene(i); }
                for (int pass = 0; pass < 8; pass++)
                {
                    var list = Behaviours().Where(mb => mb.awoken && !mb.started && Runnable(mb)).OrderBy(mb => mb.awakeOrder).ToList();   // Start in Awake order
                    if (list.Count == 0) break;
                    foreach (var mb in list) if (!mb.started && Runnable(mb)) { mb.started = true; Send(mb, "Start"); }
                }
                Physics2D.Step();
                EventSystem.Process();
                foreach (var mb in Behaviours().ToList()) if (mb.started && Runnable(mb)) Send(mb, "Update");
                Animator.Tick();
                foreach (var inv in invokes.Where(i => Time.time >= i.due - Eps).OrderBy(i => i.due).ToList())
                {
                    invokes.Remove(inv);
                    if (!inv.mb) continue;
                    var m = FindMethod(inv.mb.GetType(), inv.method, 0);
                    if (m == null) Report("error", "Trying to Invoke method: " + inv.mb.GetType().Name + "." + inv.method + " couldn't be called.");
                    else Call(inv.mb, m, Array.Empty<object>());
                }
                RunCoroutines(false);
                inEndOfFrame = true;
                RunCoroutines(true);
                for (int pass = 0; pass < 8; pass++)
                {
                    var due = destroys.Where(d => d.due < 0 || Time.time >= d.due - Eps).ToList();
                    if (due.Count == 0) break;
                    foreach (var d in due) { destroys.Remove(d); DestroyNow(d.obj); }
                }
                live.RemoveAll(c => c.destroyed);
                coroutines.RemoveAll(c => c.done);
            }
            finally { inFrame = inEndOfFrame = false; }
            Frame++;
            Input.down = Input.up = false;
        }

        internal static IEnumerable<MonoBehaviour> Behaviours() => live.OfType<MonoBehaviour>();
        static bool Runnable(MonoBehaviour mb) => mb.onEnabled && mb.isActiveAndEnabled && !Doomed(mb);
        static bool Doomed(Component c)
        {
            if (c.doomed) return true;
            for (var t = c.transform; t != null; t = t.parentT) if (t.gameObject.doomed) return true;
            return false;
        }

        // ---- lifecycle ----
        internal static void Wake(MonoBehaviour mb)
        {
            if (hold > 0 || mb.destroyed || !mb.gameObject.Live) return;
            if (!mb.awoken) { mb.awoken = true; mb.awakeOrder = ++awakes; Send(mb, "Awake"); }
            if (!mb.destroyed && mb.m_Enabled && !mb.onEnabled && mb.gameObject.activeInHierarchy) { mb.onEnabled = true; Send(mb, "OnEnable"); }
        }
        internal static void Activate(GameObject go)
        {
            if (hold > 0 || !go.Live) return;
            foreach (var c in go.components.ToArray()) if (c is MonoBehaviour mb && go.activeInHierarchy) Wake(mb);
            foreach (var ch in go.transform.children.ToArray()) if (ch.gameObject.m_Active && go.activeInHierarchy) Activate(ch.gameObject);
        }
        static void Deactivate(GameObject go)
        {
            if (!go.Live) return;
            foreach (var col in go.components.OfType<Collider2D>().ToList()) Physics2D.Depart(col);
            foreach (var c in go.components.ToArray())
                if (c is MonoBehaviour mb)
                {
                    StopCoroutines(mb);
                    if (mb.onEnabled) { mb.onEnabled = false; Send(mb, "OnDisable"); }
                }
            foreach (var ch in go.transform.children.ToArray()) if (ch.gameObject.m_Active) Deactivate(ch.gameObject);
        }
        internal static void ActiveChanged(GameObject go, bool was)
        {
            bool now = go.activeInHierarchy;
            if (!was && now) Activate(go);
            else if (was && !now) Deactivate(go);
        }
        internal static void BehaviourEnabledChanged(MonoBehaviour mb)
        {
            if (!mb.awoken || hold > 0 || !mb.gameObject.Live) return;
            if (mb.m_Enabled && !mb.onEnabled && mb.gameObject.activeInHierarchy) { mb.onEnabled = true; Send(mb, "OnEnable"); }
            else if (!mb.m_Enabled && mb.onEnabled) { mb.onEnabled = false; Send(mb, "OnDisable"); }
        }

        internal static void DestroyLater(Object o, float t)
        {
            if (o is null || o.destroyed) return;
            if (t <= 0) { o.doomed = true; destroys.Add((o, -1)); }
            else destroys.Add((o, Time.time + t));
        }
        internal static void DestroyNow(Object o)
        {
            if (o is null || o.destroyed) return;
            if (o is GameObject go)
            {
                if (go.activeInHierarchy) Deactivate(go);
                var all = new List<GameObject>();
                void Walk(GameObject g) { all.Add(g); foreach (var ch in g.transform.children.ToArray()) Walk(ch.gameObject); }
                Walk(go);
                foreach (var g in all)
                    foreach (var c in g.components.ToArray())
                        if (c is MonoBehaviour mb && mb.awoken && g.Live && !mb.destroyed) Send(mb, "OnDestroy");
                if (go.destroyed) return;
                var p = go.transform.parentT;
                if (p != null) p.children.Remove(go.transform); else go.realm.roots.Remove(go);
                foreach (var g in all) { g.destroyed = true; foreach (var c in g.components) c.destroyed = true; }
            }
            else if (o is Transform) Report("error", "Destroying the transform component is not permitted.");
            else if (o is Component c)
            {
                if (c is MonoBehaviour mb && c.gameObject.Live)
                {
                    StopCoroutines(mb);
                    if (mb.onEnabled) { mb.onEnabled = false; Send(mb, "OnDisable"); }
                    if (mb.awoken) Send(mb, "OnDestroy");
                }
                if (c is Collider2D col) Physics2D.Depart(col);
                c.gameObject.components.Remove(c);
                c.destroyed = true;
            }
            else o.destroyed = true;
        }

        internal static void KeepOnLoad(Object target)
        {
            var go = target as GameObject ?? (target as Component)?.gameObject;
            if (go == null || go.realm.asset) return;
            var root = go.transform.root.gameObject;
            if (root.realm == ddol) return;
            root.realm.roots.Remove(root);
            ddol.roots.Add(root);
            Transform.SetRealm(root, ddol);
        }

        // ---- scenes ----
        internal static void RequestLoad(int buildIndex) => pendingLoad = buildIndex;
        static void LoadScene(int index)
        {
            if (!scenes.TryGetValue(index, out var s)) { Report("error", "Scene with build index " + index + " couldn't be loaded: not registered"); return; }
            foreach (var root in activeScene.roots.ToArray()) DestroyNow(root);
            var realm = new Realm { name = s.name, buildIndex = index };
            activeScene = realm;
            building.Push(realm); hold++;
            try { s.build(); } finally { hold--; building.Pop(); }
            foreach (var root in realm.roots.ToArray()) if (root.m_Active && !root.destroyed) Activate(root);
            SceneManager.RaiseLoaded(new Scene(realm));
            Report("scene", s.name + " (" + index + ") loaded");
        }

        // ---- messages ----
        static readonly Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();
        internal static MethodInfo FindMethod(Type type, string name, int argc)
        {
            if (methods.TryGetValue((type, name, argc), out var found)) return found;
            for (var t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                found = t.GetMethods(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                    .FirstOrDefault(m => m.Name == name && !m.IsGenericMethodDefinition && (argc < 0 || m.GetParameters().Length == argc));
                if (found != null) break;
            }
            return methods[(type, name, argc)] = found;
        }
        internal static void Send(MonoBehaviour mb, string method, params object[] args)
        {
            var m = FindMethod(mb.GetType(), method, args.Length);
            if (m != null) Call(mb, m, args);
        }
        static void Call(MonoBehaviour mb, MethodInfo m, object[] args)
        {
            try
            {
                if (m.Invoke(mb, args) is IEnumerator e) StartCoroutine(mb, e);
            }
            catch (TargetInvocationException ex) { Fail(ex.InnerException ?? ex, mb, m.Name); }
            catch (ArgumentException ex) { Fail(ex, mb, m.Name); }
        }
        internal static void Fail(Exception ex, Object where, string method)
        {
            Exceptions.Add(ex);
            string on = where is null ? "" : where is Component c && c.gameObject != null ? c.gameObject.name + "/" + c.GetType().Name + "." : where.name + ".";
            Report("error", ex.GetType().Name + ": " + ex.Message + " (" + on + method + ")");
        }
        internal static void Try(Action a, Object where, string method)
        {
            try { a(); } catch (Exception ex) { Fail(ex, where, method); }
        }
        internal static void SendMessage(GameObject go, string method, object value)
        {
            if (!go.Live || !go.activeInHierarchy) return;
            foreach (var c in go.components.ToArray())
            {
                if (c is not MonoBehaviour mb || mb.destroyed) continue;
                var m = FindMethod(mb.GetType(), method, value == null ? 0 : 1) ?? FindMethod(mb.GetType(), method, value == null ? 1 : 0);
                if (m == null) continue;
                var ps = m.GetParameters();
                object[] args = Array.Empty<object>();
                if (ps.Length == 1)
                {
                    var pt = ps[0].ParameterType;
                    object v = value;
                    if (v != null && !pt.IsInstanceOfType(v) && v is IConvertible && (pt.IsPrimitive || pt.IsEnum)) v = Convert.ChangeType(v, pt);
                    args = new[] { v };
                }
                else if (ps.Length > 1) continue;
                Call(mb, m, args);
            }
        }

        // ---- coroutines and Invoke ----
        internal static Coroutine StartCoroutine(MonoBehaviour mb, IEnumerator routine)
        {
            if (routine == null) return null;
            if (!mb.gameObject.Live || !mb.gameObject.activeInHierarchy)
            {
                Report("error", "Coroutine couldn't be started because the the game object '" + mb.name + "' is inactive!");
                return null;
            }
            var co = new Coroutine { owner = mb };
            co.stack.Push(routine);
            coroutines.Add(co);
            Advance(co);
            return co;
        }
        internal static void StopCoroutines(MonoBehaviour mb) { foreach (var c in coroutines) if (c.owner == (object)mb) c.done = true; }
        static void Advance(Coroutine co)
        {
            while (true)
            {
                if (co.done) return;
                if (co.stack.Count == 0) { co.done = true; return; }
                var top = co.stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception ex) { co.done = true; Fail(ex, co.owner, "coroutine"); return; }
                if (!more) { co.stack.Pop(); continue; }
                var y = top.Current;
                co.wait = y;
                co.frame = CurIndex + 1;
                switch (y)
                {
                    case WaitForSeconds w: co.time = Time.time + w.seconds; return;
                    case WaitForEndOfFrame _: if (!inEndOfFrame) co.frame = CurIndex; return;
                    case WaitWhile ww: if (!Holds(co, ww)) continue; return;
                    case Coroutine c: if (c.done) continue; return;
                    case IEnumerator e: co.stack.Push(e); continue;
                    default: co.wait = null; return;
                }
            }
        }
        static bool Holds(Coroutine co, WaitWhile w)
        {
            try { return w.predicate(); }
            catch (Exception ex) { co.done = true; Fail(ex, co.owner, "WaitWhile"); return true; }
        }
        static void RunCoroutines(bool endOfFrame)
        {
            foreach (var co in coroutines.ToList())
            {
                if (co.done) continue;
                if (!co.owner || !co.owner.gameObject.activeInHierarchy) { co.done = true; continue; }
                if (Frame < co.frame || (co.wait is WaitForEndOfFrame) != endOfFrame) continue;
                bool ready = co.wait switch
                {
                    WaitForSeconds _ => Time.time >= co.time - Eps,
                    WaitWhile w => !Holds(co, w),
                    Coroutine c => c.done,
                    _ => true
                };
                if (ready && !co.done) Advance(co);
            }
        }
        internal static void AddInvoke(MonoBehaviour mb, string method, float time) => invokes.Add((mb, method, Time.time + time));
    }

    public static class Time
    {
        /// <summary>
        /// deltaTime is a fixed 1/60 here and time is the frame count divided by 60, so each Step
        /// moves time forward by exactly one sixtieth of a second. Unity measures both from the
        /// real clock, so they vary with frame length.
        /// </summary>
        public static float deltaTime => 1f / 60f;
        public static float time => Host.Frame / 60f;
        public static int frameCount => Host.Frame;
    }

    public enum KeyCode { None = 0, Escape = 27, Mouse0 = 323 }

    public static class Input
    {
        internal static Vector3 mouse;
        internal static bool held, down, up;
        internal static void Clear() { mouse = Vector3.zero; held = down = up = false; }
        public static bool multiTouchEnabled { get; set; } = true;
        public static Vector3 mousePosition => new Vector3(mouse.x, mouse.y, 0);
        /// <summary>
        /// Only the left mouse button is simulated. Every other KeyCode gives false here, whereas
        /// Unity reports the real keyboard state. This enum also declares just three of Unity's key
        /// codes.
        /// </summary>
        public static bool GetKey(KeyCode key) => key == KeyCode.Mouse0 && held;
        public static bool GetKeyDown(KeyCode key) => key == KeyCode.Mouse0 && down;
        public static bool GetKeyUp(KeyCode key) => key == KeyCode.Mouse0 && up;
        /// <summary>
        /// Any button other than 0 gives false in this stub, unlike Unity, which reports the right
        /// and middle buttons too.
        /// </summary>
        public static bool GetMouseButton(int button) => button == 0 && held;
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        readonly Realm realm;
        internal Scene(Realm realm) { this.realm = realm; }
        public int buildIndex => realm?.buildIndex ?? -1;
        public string name => realm?.name;
        public GameObject[] GetRootGameObjects() => realm == null ? new GameObject[0] : realm.roots.Where(g => !g.destroyed).ToArray();
    }

    public static class SceneManager
    {
        public static event UnityEngine.Events.UnityAction<Scene, LoadSceneMode> sceneLoaded;
        public static Scene GetActiveScene() => new Scene(Host.activeScene);
        public static void LoadScene(int sceneBuildIndex) => Host.RequestLoad(sceneBuildIndex);
        internal static void RaiseLoaded(Scene s)
        {
            var h = sceneLoaded;
            if (h == null) return;
            foreach (UnityEngine.Events.UnityAction<Scene, LoadSceneMode> d in h.GetInvocationList())
                Host.Try(() => d(s, LoadSceneMode.Single), d.Target as Object, d.Method.Name);
        }
    }
}
