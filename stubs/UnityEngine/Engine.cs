// Stand-in for the engine's player loop: scenes, frames, messages, coroutines and the main-loop task scheduler.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;

namespace UnityEngine
{
    public static class Engine
    {
        public static System.IO.TextWriter Out = Console.Out;
        public static Dictionary<string, Action> Scenes = new Dictionary<string, Action>();
        public static Dictionary<string, Func<GameObject>> Prefabs = new Dictionary<string, Func<GameObject>>(StringComparer.OrdinalIgnoreCase);
        public static string ResourcesDir = System.IO.Path.Combine(AppContext.BaseDirectory, "Resources");
        public static bool Quitting;
        public static List<Exception> Exceptions = new List<Exception>();  // every exception a message, coroutine or handler threw
        public static string ActiveScene = "";

        internal static List<GameObject> world = new List<GameObject>();       // live objects in the hierarchy, creation order
        internal static List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static List<Coroutine> routines = new List<Coroutine>();
        internal static List<Object> doomed = new List<Object>();
        internal static List<GameObject> building;                               // objects made by the running scene/prefab builder
        internal static bool buildingAsset;
        internal static Dictionary<string, GameObject> prefabCache = new Dictionary<string, GameObject>(StringComparer.OrdinalIgnoreCase);
        static string pendingScene;
        static LoopScheduler scheduler = new LoopScheduler();

        public static void Reset()
        {
            foreach (var go in world.Concat(prefabCache.Values).ToArray()) Kill(go);
            world.Clear(); behaviours.Clear(); routines.Clear(); doomed.Clear(); prefabCache.Clear(); Exceptions.Clear();
            building = null; buildingAsset = false; pendingScene = null; ActiveScene = ""; Quitting = false;
            scheduler = new LoopScheduler();
            Time.Reset(); Random.InitState(12345); Input.Reset(); Resources.index = null;
            Batch.BatchPlugin.instance.Unlock.Forget(); Social.Forget(); global::LocalNotification.Scheduled.Clear();   // the SDKs' memory of the last run
            Purchasing.StoreStandIn.Forget();
        }

        static void Kill(GameObject go)
        {
            go.destroyed = true;
            foreach (var c in go.comps) c.destroyed = true;
            foreach (var t in go.transform.children) Kill(t.go);
            if (go.hidden != null) foreach (var h in go.hidden) Kill(h);
        }

        public static void Boot(string scene) => Run(() => LoadSceneNow(scene));

        public static void Frame() => Run(FrameBody);
        public static void RunFrames(int n) { for (int i = 0; i < n; i++) Frame(); }
        // Frames until s seconds of game time have passed (while the game is paused, s seconds of frames).
        public static void RunSeconds(float s)
        {
            float end = Time.time + s - 0.0001f;
            for (int n = 0, cap = (int)Math.Ceiling(s * 60); Time.time < end && (Time.timeScale > 0 || n < cap); n++) Frame();
        }

        public static void ApplicationPause(bool paused) => Run(() =>
        {
            foreach (var mb in behaviours.ToArray()) if (Alive(mb) && mb.go.activeInHierarchy) Send(mb, "OnApplicationPause", paused);
        });

        // Runs an action (a host's button press, ...) on the main loop: Task continuations it queues run right after it.
        public static void Run(Action a)
        {
            var t = new Task(() => { a(); Drain(); });
            t.RunSynchronously(scheduler);
            if (t.IsFaulted) System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(t.Exception.InnerException).Throw();
        }

        public static GameObject[] Roots => world.Where(g => g.transform._parent is null && !g.destroyed).ToArray();   // live roots, creation order

        static void FrameBody()
        {
            Time.Advance();
            Input.BeginFrame();
            for (bool any = true; any;)
            {
                any = false;
                foreach (var mb in behaviours.ToArray())
                    if (!mb.started && mb.awoken && Active(mb)) { mb.started = true; any = true; Send(mb, "Start"); }
            }
            // FixedUpdate runs exactly once per frame, just before Update. Unity runs it zero, one
            // or several times per frame, depending on the fixed timestep and the elapsed time.
            Each("FixedUpdate"); Each("Update");
            foreach (var c in routines.ToArray())
                if (!c.done && c.mode != Coroutine.EndOfFrame && Time.frameCount > c.frame
                    && (c.mode == Coroutine.Next || (c.mode == Coroutine.Seconds && Time.time >= c.until) || (c.mode == Coroutine.Other && c.other.done)))
                    Step(c);
            Each("LateUpdate");
            Drain();
            foreach (var c in routines.ToArray()) if (!c.done && c.mode == Coroutine.EndOfFrame) Step(c);
            Drain();
            routines.RemoveAll(c => c.done);
            while (doomed.Count > 0) { var d = doomed.ToArray(); doomed.Clear(); foreach (var o in d) Object.DestroyNow(o); }
            if (pendingScene != null) { var s = pendingScene; pendingScene = null; LoadSceneNow(s); }
            Input.EndFrame();
        }

        static void Each(string msg)
        {
            foreach (var mb in behaviours.ToArray()) if (mb.started && Active(mb)) Send(mb, msg);
        }

        internal static void Drain()
        {
            while (true)
            {
                Task t;
                lock (scheduler.queue) { if (scheduler.queue.Count == 0) return; t = scheduler.queue.Dequeue(); }
                scheduler.Execute(t);
            }
        }

        internal static bool placeholderMode, placeholderAsset;

        internal static void Register(GameObject go)
        {
            if (placeholderMode) { go.placeholder = true; go.asset = placeholderAsset; return; }
            if (building != null) { building.Add(go); go.building = true; go.asset = buildingAsset; }
            if (!go.asset) world.Add(go);
        }

        internal static void LoadScene(string name) => pendingScene = name;

        static void LoadSceneNow(string name)
        {
            if (!Scenes.TryGetValue(name, out var build)) throw new ArgumentException("no scene " + name);
            foreach (var go in world.ToArray()) if (go.transform.parent == null && !go.dontDestroy && !go.destroyed) Object.DestroyNow(go);
            ActiveScene = name;
            var made = Build(build, false);
            foreach (var go in made) if (!go.destroyed && go.activeInHierarchy) Wake(go);
        }

        // Runs a scene or prefab builder, then fills the inspector fields it left unset.
        internal static List<GameObject> Build(Action build, bool asset)
        {
            var saved = building; var savedAsset = buildingAsset;
            var made = building = new List<GameObject>(); buildingAsset = asset;
            try { build(); }
            finally { building = saved; buildingAsset = savedAsset; }
            foreach (var go in made.ToArray()) if (!go.destroyed) foreach (var c in go.comps.ToArray()) Placeholders.Fill(c, go.transform.root.gameObject);
            foreach (var go in made) go.building = false;
            return made;
        }

        internal static GameObject LoadPrefab(string path)
        {
            if (prefabCache.TryGetValue(path, out var p)) return p;
            if (!Prefabs.TryGetValue(path, out var f)) return null;
            GameObject root = null;
            Build(() => root = f(), true);
            return prefabCache[path] = root;
        }

        // Awake + OnEnable for the behaviours of one object that has come alive.
        internal static void Wake(GameObject go)
        {
            if (go.live) foreach (var c in go.comps.ToArray()) if (c is MonoBehaviour mb) WakeOne(mb);
        }

        internal static void WakeOne(MonoBehaviour mb)
        {
            if (mb.destroyed) return;
            if (!mb.awoken) { mb.awoken = true; Send(mb, "Awake"); }
            if (mb.enabled && !mb.onEnabled && mb.go.activeInHierarchy && !mb.destroyed) { mb.onEnabled = true; Send(mb, "OnEnable"); }
        }

        internal static void Sleep(GameObject go)
        {
            if (go.live) foreach (var c in go.comps.ToArray())
                if (c is MonoBehaviour mb)
                {
                    mb.StopAllCoroutines();
                    if (mb.onEnabled) { mb.onEnabled = false; Send(mb, "OnDisable"); }
                }
        }

        internal static bool Alive(MonoBehaviour mb) => !mb.destroyed && mb.go != null && !mb.go.asset && !mb.go.building && !mb.go.destroyed;
        static bool Active(MonoBehaviour mb) => Alive(mb) && mb.enabled && mb.go.activeInHierarchy;

        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

        internal static void Send(MonoBehaviour mb, string msg, params object[] args)
        {
            var type = mb.GetType();
            if (!methods.TryGetValue((type, msg), out var m))
            {
                for (var t = type; m == null && t != typeof(MonoBehaviour) && t != null; t = t.BaseType)
                    foreach (var c in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (c.Name == msg && c.GetParameters().Length == args.Length) { m = c; break; }
                methods[(type, msg)] = m;
            }
            if (m == null) return;
            try
            {
                var r = m.Invoke(mb, args);
                if (r is IEnumerator e) mb.StartCoroutine(e);
            }
            catch (TargetInvocationException e) { Report(e.InnerException, type.Name + "." + msg); }
        }

        internal static void Report(Exception e, string where)
        {
            Exceptions.Add(e);
            Out.WriteLine("exception in " + where + ": " + e.GetType().Name + ": " + e.Message);
        }

        internal static void Step(Coroutine c)
        {
            c.frame = Time.frameCount;
            while (true)
            {
                var top = c.stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e) { c.done = true; Report(e, "coroutine of " + c.owner.GetType().Name); return; }
                if (c.done) return;
                if (!moved)
                {
                    c.stack.Pop();
                    if (c.stack.Count == 0) { c.done = true; return; }
                    continue;
                }
                var y = top.Current;
                if (y is IEnumerator inner) { c.stack.Push(inner); continue; }
                if (y is WaitForSeconds w) { c.mode = Coroutine.Seconds; c.until = Time.time + w.seconds; }
                else if (y is WaitForEndOfFrame) c.mode = Coroutine.EndOfFrame;
                else if (y is Coroutine o) { c.mode = Coroutine.Other; c.other = o; }
                else c.mode = Coroutine.Next;
                return;
            }
        }

        sealed class LoopScheduler : TaskScheduler
        {
            public readonly Queue<Task> queue = new Queue<Task>();
            protected override void QueueTask(Task task) { lock (queue) queue.Enqueue(task); }
            protected override bool TryExecuteTaskInline(Task task, bool queued) => !queued && TryExecuteTask(task);
            protected override IEnumerable<Task> GetScheduledTasks() { lock (queue) return queue.ToArray(); }
            public void Execute(Task t) => TryExecuteTask(t);
        }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal const int Next = 0, Seconds = 1, EndOfFrame = 2, Other = 3;
        internal MonoBehaviour owner;
        internal Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal int mode, frame;
        internal float until;
        internal Coroutine other;
        internal bool done;
    }

    public class YieldInstruction { }
    public sealed class WaitForSeconds : YieldInstruction { internal float seconds; public WaitForSeconds(float seconds) { this.seconds = seconds; } }
    public sealed class WaitForEndOfFrame : YieldInstruction { }
}
