// Stand-in for the engine's player loop: keeps the live objects, calls the life-cycle messages in
// Unity's order, runs coroutines and invokes on simulated time, clones and destroys objects, and
// loads scenes through the builders that the host registers. Not part of Unity's API.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;

namespace UnityEngine
{
    public static class Runtime
    {
        /// <summary>Unscaled seconds a frame; game time advances by this times Time.timeScale.</summary>
        public const float FrameStep = 0.02f;
        static readonly List<GameObject> objects = new List<GameObject>();
        static readonly HashSet<Component> awoken = new HashSet<Component>();
        static readonly HashSet<Component> enabledCalled = new HashSet<Component>();
        static readonly HashSet<Component> started = new HashSet<Component>();
        static readonly List<(Object obj, float at)> toDestroy = new List<(Object, float)>();
        static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        static readonly Dictionary<Type, ScriptableObject> assets = new Dictionary<Type, ScriptableObject>();
        static readonly HashSet<string> tags = new HashSet<string> { "Untagged", "MainCamera", "Player", "Respawn", "Finish", "EditorOnly", "GameController" };
        static string pendingScene;
        static AsyncOperation pendingOperation;
        static int buildDepth;

        public static string SceneName { get; private set; } = "";
        public static bool Building { get { return buildDepth > 0; } }
        public static Action<string> OnSceneLoaded;
        public static Action<Exception> OnException = e =>
        {
            if (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
            Console.WriteLine(e.GetType().Name + ": " + e.Message + "\n" + string.Join("\n", (e.StackTrace ?? "").Split('\n').Take(3)));
        };

        internal class Invocation
        {
            internal readonly string method;
            internal float at;
            internal readonly float repeat;
            internal Invocation(string method, float at, float repeat) { this.method = method; this.at = at; this.repeat = repeat; }
        }

        /// <summary>
        /// Game code runs on this scheduler, so a task continuation that the code starts (ContinueWith)
        /// is queued and runs at the start of the next frame on the main thread: the same order every run.
        /// </summary>
        sealed class MainThread : TaskScheduler
        {
            readonly Queue<Task> queue = new Queue<Task>();
            protected override void QueueTask(Task task) { lock (queue) queue.Enqueue(task); }
            protected override bool TryExecuteTaskInline(Task task, bool taskWasPreviouslyQueued) { return TryExecuteTask(task); }
            protected override IEnumerable<Task> GetScheduledTasks() { lock (queue) return queue.ToArray(); }
            internal void Drain()
            {
                int n;
                lock (queue) n = queue.Count;
                for (int i = 0; i < n; i++)
                {
                    Task t;
                    lock (queue) t = queue.Dequeue();
                    TryExecuteTask(t);
                }
            }
        }
        static readonly MainThread main = new MainThread();

        /// <summary>Runs game code on the main thread's scheduler; an exception is logged as the engine logs it.</summary>
        public static void Run(Action action)
        {
            var t = new Task(action);
            // The action runs as a task on main, so inside game code TaskScheduler.Current is this
            // scheduler. A ContinueWith without an explicit scheduler is therefore queued here and
            // drained at the next frame start. In Unity, game code does not run inside a task, so
            // such a continuation goes to the thread pool.
            t.RunSynchronously(main);
            if (t.IsFaulted) OnException(t.Exception.InnerException);
        }

        public static void RegisterScene(string name, Action build) { scenes[name] = build; }
        public static bool HasScene(string name) { return scenes.ContainsKey(name); }
        public static void RegisterAsset(ScriptableObject asset) { assets[asset.GetType()] = asset; }
        public static void RegisterTags(params string[] names) { foreach (string t in names) tags.Add(t); }
        internal static void CheckTag(string tag)
        {
            if (!tags.Contains(tag)) throw new UnityException("Tag: " + tag + " is not defined.");
        }

        /// <summary>Forgets every object, scene and time: a fresh player, as for a new test.</summary>
        /// <summary>Stand-ins of outside services forget their state with the player's.</summary>
        public static event Action Resetting;

        public static void Reset()
        {
            Resetting?.Invoke();
            foreach (GameObject g in objects) g.destroyed = true;
            objects.Clear(); awoken.Clear(); enabledCalled.Clear(); started.Clear(); toDestroy.Clear();
            pendingScene = null; pendingOperation = null; buildDepth = 0; SceneName = "";
            Time.Reset();
            PlayerPrefs.Reload();
            Physics2D.Reset();
        }

        internal static void Register(GameObject g) { objects.Add(g); }
        internal static IEnumerable<GameObject> Objects() { return objects.Where(g => !g.destroyed && !g.isAsset).ToList(); }
        public static IEnumerable<GameObject> SceneObjects() { return Objects(); }
        /// <summary>The scene's objects and the prefabs.</summary>
        public static IEnumerable<GameObject> AllObjects() { return objects.Where(g => !g.destroyed).ToList(); }

        internal static IEnumerable<T> FindAll<T>(bool includeInactive)
        {
            return Objects().Where(g => includeInactive || g.activeInHierarchy)
                .SelectMany(g => g.components.Where(c => !c.destroyed && (includeInactive || !(c is Behaviour b) || b.enabled)))
                .OfType<T>().ToList();
        }

        /// <summary>A prefab: an object kept out of the scene, that only Instantiate brings in.</summary>
        public static GameObject Prefab(string name)
        {
            GameObject g = new GameObject(name, true);
            return g;
        }

        /// <summary>Loads a scene now: the old scene's objects go, but those kept by DontDestroyOnLoad.</summary>
        public static void LoadScene(string name)
        {
            if (!scenes.TryGetValue(name, out Action build))
                throw new ArgumentException("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings");
            foreach (GameObject g in objects.Where(o => !o.keep && !o.destroyed && o.transform.parent == null).ToList()) DestroyNow(g);
            objects.RemoveAll(g => g.destroyed);
            SceneName = name;
            Build(build);
            OnSceneLoaded?.Invoke(name);
        }

        /// <summary>Runs a builder with messages held back, fills unset references, then wakes what it made.</summary>
        public static void Build(Action build)
        {
            int before = objects.Count;
            buildDepth++;
            try
            {
                build();
                foreach (GameObject g in objects.Skip(before).ToList()) foreach (Component c in g.components.ToList()) AutoFill.Fill(c);
            }
            finally { buildDepth--; }
            foreach (GameObject g in objects.Skip(before).ToList())
                if (!g.isAsset && g.transform.parent == null) Wake(g);
        }

        internal static void RequestScene(string name, AsyncOperation operation)
        {
            if (!scenes.ContainsKey(name)) throw new ArgumentException("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings");
            pendingScene = name;
            pendingOperation = operation;
        }

        static bool Live(Component c) { return !c.destroyed && !c.gameObject.destroyed && !c.gameObject.isAsset; }
        static bool Running(Component c) { return Live(c) && c.gameObject.activeInHierarchy && (!(c is Behaviour b) || b.enabled); }

        /// <summary>Awake and OnEnable for everything newly active under g.</summary>
        static void Wake(GameObject g)
        {
            if (Building || g.isAsset || !g.activeInHierarchy) return;
            List<Transform> all = g.transform.SelfAndDescendants().Where(t => t.gameObject.activeInHierarchy).ToList();
            foreach (Transform t in all)
                foreach (Component c in t.gameObject.components.ToList())
                {
                    if (!Live(c) || !t.gameObject.activeInHierarchy) continue;
                    if (awoken.Add(c)) Call(c, "Awake");
                    if (c is Behaviour b && b.enabled && Live(c) && t.gameObject.activeInHierarchy && enabledCalled.Add(c)) Call(c, "OnEnable");
                }
        }

        static void Sleep(GameObject g)
        {
            foreach (Transform t in g.transform.SelfAndDescendants().ToList())
                foreach (Component c in t.gameObject.components.ToList())
                {
                    if (c is MonoBehaviour m) m.StopAllCoroutines();
                    if (enabledCalled.Remove(c)) Call(c, "OnDisable");
                }
        }

        internal static void ActiveChanged(GameObject g, bool nowActive)
        {
            if (Building || g.isAsset) return;
            if (nowActive) Wake(g); else Sleep(g);
        }

        internal static void ComponentAdded(Component c)
        {
            if (Building || c.gameObject.isAsset || !c.gameObject.activeInHierarchy) return;
            if (awoken.Add(c)) Call(c, "Awake");
            if (c is Behaviour b && b.enabled && Live(c) && enabledCalled.Add(c)) Call(c, "OnEnable");
        }

        internal static void EnabledChanged(Behaviour b)
        {
            if (Building || !Live(b) || !b.gameObject.activeInHierarchy) return;
            if (b.enabled)
            {
                if (awoken.Add(b)) Call(b, "Awake");
                if (enabledCalled.Add(b)) Call(b, "OnEnable");
            }
            else if (enabledCalled.Remove(b)) Call(b, "OnDisable");
        }

        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        internal static MethodInfo FindMethod(Type type, string name)
        {
            if (methods.TryGetValue((type, name), out MethodInfo m)) return m;
            for (Type t = type; t != null && m == null; t = t.BaseType)
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(x => x.Name == name);
            return methods[(type, name)] = m;
        }

        /// <summary>Calls a message by name, as the engine does; an exception is logged and play goes on.</summary>
        public static object Call(object target, string name, params object[] args)
        {
            MethodInfo m = FindMethod(target.GetType(), name);
            if (m == null) return null;
            object[] a = m.GetParameters().Length == 0 ? null : args;
            try
            {
                object result = m.Invoke(target, a);
                if (result is IEnumerator routine && target is MonoBehaviour mb) mb.StartCoroutine(routine);
                return result;
            }
            catch (TargetInvocationException e) { OnException(e.InnerException); }
            return null;
        }

        // ---------- frames ----------

        /// <summary>One frame: Start, Update, coroutines and invokes, LateUpdate, physics, end of frame, destroys.</summary>
        public static void Step() { Run(StepFrame); }

        static void StepFrame()
        {
            main.Drain();
            // Every frame here advances by the same fixed FrameStep, unlike Unity, where frame
            // length follows real elapsed time.
            Time.Advance(FrameStep);
            List<Component> live = Objects().SelectMany(g => g.components).ToList();
            foreach (Component c in live)
                if (c is MonoBehaviour && Running(c) && started.Add(c)) Call(c, "Start");
            foreach (Component c in live)
                if (c is MonoBehaviour && Running(c) && started.Contains(c)) Call(c, "Update");
            foreach (MonoBehaviour m in live.OfType<MonoBehaviour>())
            {
                if (!Live(m)) continue;
                foreach (Invocation i in m.invokes.ToList())
                {
                    if (i.at > Time.time || !m.invokes.Contains(i)) continue;
                    if (i.repeat > 0f) i.at += i.repeat; else m.invokes.Remove(i);
                    Call(m, i.method);
                }
                foreach (Coroutine co in m.coroutines.ToList())
                    if (!(co.waitFor is WaitForEndOfFrame) && Ready(co)) Advance(co);
            }
            foreach (Component c in live)
                if (c is MonoBehaviour && Running(c) && started.Contains(c)) Call(c, "LateUpdate");
            // Trigger and collision messages come after LateUpdate in this stub. Unity runs
            // physics and its callbacks in the fixed-update stage, ahead of Update.
            Physics2D.Step();
            foreach (MonoBehaviour m in live.OfType<MonoBehaviour>())
                foreach (Coroutine co in m.coroutines.ToList())
                    if (co.waitFor is WaitForEndOfFrame) Advance(co);
            FlushDestroys();
            if (pendingScene != null && (pendingOperation == null || pendingOperation.allowSceneActivation))
            {
                string next = pendingScene;
                AsyncOperation op = pendingOperation;
                pendingScene = null; pendingOperation = null;
                LoadScene(next);
                if (op != null) op.isDone = true;
            }
        }

        static bool Ready(Coroutine co)
        {
            switch (co.waitFor)
            {
                case WaitForSeconds _: return Time.time >= co.resumeAt;
                case Coroutine inner: return inner.done;
                case AsyncOperation op: return op.isDone;
                case CustomYieldInstruction cy: return !cy.keepWaiting;
                default: return true;
            }
        }

        internal static void Advance(Coroutine co)
        {
            while (!co.done && co.stack.Count > 0)
            {
                if (!Live(co.owner)) { co.done = true; break; }
                IEnumerator top = co.stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { OnException(e); co.done = true; break; }
                if (!more) { co.stack.Pop(); continue; }
                object y = top.Current;
                if (y is IEnumerator nested) { co.stack.Push(nested); continue; }
                co.waitFor = y;
                if (y is WaitForSeconds w) co.resumeAt = Time.time + w.seconds;
                return;
            }
            co.done = true;
            co.owner.coroutines.Remove(co);
        }

        // ---------- destroy ----------

        internal static void Destroy(Object obj, float delay)
        {
            if (obj is null) return;
            toDestroy.Add((obj, Time.time + delay));
        }

        static void FlushDestroys()
        {
            foreach (var d in toDestroy.Where(d => d.at <= Time.time).ToList())
            {
                toDestroy.Remove(d);
                DestroyNow(d.obj);
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj is null || obj.destroyed) return;
            if (obj is GameObject g)
            {
                foreach (Transform t in g.transform.SelfAndDescendants().Reverse().ToList())
                {
                    foreach (Component c in t.gameObject.components.ToList()) DestroyComponent(c);
                    t.gameObject.destroyed = true;
                }
                g.transform.parentValue?.children.Remove(g.transform);
                g.transform.parentValue = null;
            }
            else if (obj is Transform tr) DestroyNow(tr.gameObject);
            else if (obj is Component c) { DestroyComponent(c); c.gameObject.components.Remove(c); }
            else obj.destroyed = true;
        }

        static void DestroyComponent(Component c)
        {
            if (c.destroyed) return;
            if (c is MonoBehaviour m) { m.StopAllCoroutines(); m.invokes.Clear(); }
            if (enabledCalled.Remove(c)) Call(c, "OnDisable");
            if (awoken.Remove(c)) Call(c, "OnDestroy");
            started.Remove(c);
            c.destroyed = true;
        }

        // ---------- instantiate ----------

        internal static Object Clone(Object original, Vector3? position, Quaternion? rotation, Transform parent)
        {
            if (original is ScriptableObject so)
            {
                ScriptableObject copy = (ScriptableObject)Activator.CreateInstance(so.GetType(), true);
                CopyFields(so, copy, new Dictionary<Object, Object>());
                copy.name = so.name + "(Clone)";
                return copy;
            }
            GameObject source = original as GameObject ?? ((Component)original).gameObject;
            var map = new Dictionary<Object, Object>();
            GameObject clone;
            buildDepth++;
            try
            {
                clone = CloneTree(source, map);
                clone.name = source.name + "(Clone)";
                foreach (var pair in map.ToList())
                    if (pair.Key is Component c && !(c is Transform)) CopyFields(c, (Component)pair.Value, map);
                Transform t = clone.transform;
                t.localPosition = source.transform.localPosition;
                t.localRotation = source.transform.localRotation;
                t.localScale = source.transform.localScale;
                if (parent != null) t.SetParent(parent, position.HasValue);
                if (position.HasValue) t.position = position.Value;
                if (rotation.HasValue) t.rotation = rotation.Value;
                if (parent != null && !position.HasValue) t.localPosition = source.transform.localPosition;
            }
            finally { buildDepth--; }
            if (!Building) Wake(clone);
            return original is GameObject ? clone : map[original];
        }

        static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map)
        {
            GameObject g = new GameObject(source.name, false) { tag = source.tag, layer = source.layer, active = source.active };
            map[source] = g;
            map[source.transform] = g.transform;
            foreach (Component c in source.components.Skip(1).Where(c => !c.destroyed))
            {
                Component copy = (Component)Activator.CreateInstance(c.GetType(), true);
                copy.gameObject = g;
                copy.name = g.name;
                g.components.Add(copy);
                map[c] = copy;
                if (c is Behaviour b) ((Behaviour)copy).enabled = b.enabled;
            }
            foreach (Transform child in source.transform.children.ToList())
            {
                GameObject cg = CloneTree(child.gameObject, map);
                cg.transform.parentValue = g.transform;
                g.transform.children.Add(cg.transform);
                cg.transform.localPosition = child.localPosition;
                cg.transform.localRotation = child.localRotation;
                cg.transform.localScale = child.localScale;
            }
            return g;
        }

        /// <summary>Copies the serialized fields, pointing references inside the copied hierarchy at the copy.</summary>
        static void CopyFields(object from, object to, Dictionary<Object, Object> map)
        {
            foreach (FieldInfo f in SerializedFields.Fields(from.GetType()))
                f.SetValue(to, Remap(f.GetValue(from), map));
        }

        internal static object Remap(object value, Dictionary<Object, Object> map)
        {
            switch (value)
            {
                case null: return null;
                case Object o: return map.TryGetValue(o, out Object m) ? m : o;
                case string _: return value;
                case Array a:
                    Array na = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                    for (int i = 0; i < a.Length; i++) na.SetValue(Remap(a.GetValue(i), map), i);
                    return na;
                case IList l when value.GetType().IsGenericType:
                    IList nl = (IList)Activator.CreateInstance(value.GetType());
                    foreach (object item in l) nl.Add(Remap(item, map));
                    return nl;
            }
            Type t = value.GetType();
            if (t.IsPrimitive || t.IsEnum || t.IsValueType) return value;
            if (t.IsSerializable || t.Namespace != null && t.Namespace.StartsWith("UnityEngine"))
            {
                object copy = Activator.CreateInstance(t, true);
                CopyFields(value, copy, map);
                return copy;
            }
            return value;
        }

        internal static ScriptableObject Asset(Type t) { return assets.TryGetValue(t, out ScriptableObject a) ? a : null; }
    }

    public class UnityException : Exception { public UnityException(string message) : base(message) { } }
}
