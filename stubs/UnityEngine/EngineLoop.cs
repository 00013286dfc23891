// A plain stand-in of UnityEngine (for running the game without Unity): the player loop and Time.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    /// <summary>Unity's player loop, stepped by the host one fixed frame at a time.</summary>
    public static class EngineLoop
    {
        /// <summary>
        /// Every Step advances time by exactly this step, 30 frames a second, whatever the real
        /// time: at timeScale 0.5 each frame adds 1/60 s to Time.time and 1/30 s to unscaledTime,
        /// while Unity measures deltaTime from the real frame.
        /// </summary>
        public const float FixedStep = 1f / 30f;
        public static event Action FrameStarted;
        public static event Action AfterUpdate;
        public static event Action Resetting;
        public static bool quitRequested;

        static readonly List<GameObject> _gameObjects = new List<GameObject>();
        static readonly List<Behaviour> _behaviours = new List<Behaviour>();
        internal static readonly List<Coroutine> _coroutines = new List<Coroutine>();
        static readonly List<(Object obj, double at)> _destroys = new List<(Object, double)>();
        static List<Behaviour> _batch;

        public static IEnumerable<GameObject> AllGameObjects => _gameObjects.Where(g => !g._destroyed).ToArray();

        /// <summary>One frame: Time, FrameStarted, scene loads, Start, Update, coroutines, AfterUpdate, LateUpdate, triggers, destroys.</summary>
        public static void Step()
        {
            Time.Advance();
            FrameStarted?.Invoke();
            SceneManager.RunPendingLoads();
            foreach (Behaviour b in Ordered(b => b._live && !b._started))
                if (b._live && !b._started)
                {
                    b._started = true;
                    if (Send(b, "Start") is IEnumerator routine) ((MonoBehaviour)b).StartCoroutine(routine);
                }
            foreach (Behaviour b in Ordered(b => b._live && b._started && Method(b.GetType(), "Update", 0) != null))
                if (b._live) Send(b, "Update");
            foreach (Coroutine c in _coroutines.ToArray())
                if (!c._done && Time.frameCount >= c._minFrame && Ready(c)) StepCoroutine(c);
            AfterUpdate?.Invoke();
            foreach (Behaviour b in Ordered(b => b._live && b._started && Method(b.GetType(), "LateUpdate", 0) != null))
                if (b._live) Send(b, "LateUpdate");
            // Triggers are checked only here, after LateUpdate, and this loop has no FixedUpdate
            // pass; Unity runs physics and trigger messages in its fixed-step loop before Update.
            Physics.CheckTriggers();
            List<(Object obj, double at)> due;
            while ((due = _destroys.Where(d => d.at <= Time.timeAsDouble + 1e-6).ToList()).Count > 0)
            {
                _destroys.RemoveAll(due.Contains);
                foreach (var d in due) DestroyNow(d.obj);
            }
            Cleanup();
        }

        /// <summary>Drops the whole world without messages and clears all engine state.</summary>
        public static void Reset()
        {
            foreach (GameObject g in _gameObjects)
            {
                g._destroyed = true;
                foreach (Component c in g._components) c._destroyed = true;
            }
            _gameObjects.Clear();
            _behaviours.Clear();
            _coroutines.Clear();
            _destroys.Clear();
            _batch = null;
            quitRequested = false;
            Object._nextId = 0;
            Time.Reset();
            Physics.Reset();
            SceneManager.Reset();
            PlayerPrefs.Reset();
            // Seed 0 makes each run after Reset draw the same random numbers; Unity seeds its
            // generator differently at each start.
            Random.InitState(0);
            Cursor.lockState = CursorLockMode.None;
            Cursor.visible = true;
            QualitySettings.Reset();
            RenderSettings.ambientLight = Color.black;
            RenderSettings.fogColor = Color.gray;
            Resetting?.Invoke();
        }

        internal static void Register(GameObject go) => _gameObjects.Add(go);
        internal static void Register(Behaviour b) => _behaviours.Add(b);

        static void Cleanup()
        {
            _gameObjects.RemoveAll(g => g._destroyed);
            _behaviours.RemoveAll(b => b._destroyed);
            _coroutines.RemoveAll(c => c._done);
        }

        static List<Behaviour> Ordered(Func<Behaviour, bool> filter) => _behaviours.Where(filter).OrderBy(b => Order(b.GetType())).ToList();

        static readonly Dictionary<Type, int> _orders = new Dictionary<Type, int>();
        static int Order(Type t)
        {
            if (!_orders.TryGetValue(t, out int o))
                _orders[t] = o = t.GetCustomAttribute<DefaultExecutionOrder>(true)?.order ?? 0;
            return o;
        }

        /// <summary>Awake/OnEnable of objects made inside build wait until it ends, then run in execution order.</summary>
        internal static void Batch(Action build)
        {
            if (_batch != null) { build(); return; }
            var batch = _batch = new List<Behaviour>();
            try { build(); }
            finally { _batch = null; }
            foreach (Behaviour b in batch.Distinct().OrderBy(b => Order(b.GetType()))) Sync(b);
        }

        internal static void SyncTree(GameObject go)
        {
            foreach (GameObject g in go.Tree().ToList())
                foreach (Behaviour b in g._components.OfType<Behaviour>().ToList()) Sync(b);
        }

        /// <summary>Brings a behaviour's messages in line with its state: Awake once when first active, then OnEnable/OnDisable.</summary>
        internal static void Sync(Behaviour b)
        {
            if (_batch != null) { _batch.Add(b); return; }
            if (b._destroyed) return;
            bool active = b._gameObject.activeInHierarchy;
            if (active && !b._awoken)
            {
                b._awoken = true;
                Send(b, "Awake");
                active = b._gameObject.activeInHierarchy && !b._destroyed;
            }
            if (!active) StopCoroutines(b);
            bool live = active && b.enabled;
            if (live == b._live) return;
            b._live = live;
            if (live) Send(b, "OnEnable");
            else { Send(b, "OnDisable"); b.OnBecameDead(); }
        }

        internal static void ScheduleDestroy(Object obj, float t) => _destroys.Add((obj, Time.timeAsDouble + t));

        /// <summary>OnDisable then OnDestroy on the object and its children, then it is gone.</summary>
        internal static void DestroyNow(Object obj)
        {
            if (obj == null) return;
            if (obj is Transform) { Debug.LogError("Destroying the transform component is not permitted.", obj); return; }
            if (obj is GameObject go) { DestroyTrees(new List<GameObject> { go }); return; }
            if (obj is Behaviour one)
            {
                if (one._live) { one._live = false; Send(one, "OnDisable"); one.OnBecameDead(); }
                if (one._awoken) Send(one, "OnDestroy");
                StopCoroutines(one);
            }
            obj._destroyed = true;
            if (obj is Component comp) comp._gameObject._components.Remove(comp);
        }

        /// <summary>Every OnDisable of the trees, then every OnDestroy, and only then are they gone, as a scene unloads.</summary>
        static void DestroyTrees(List<GameObject> roots)
        {
            List<GameObject> tree = roots.SelectMany(r => r.Tree()).ToList();
            List<Behaviour> behaviours = tree.SelectMany(g => g._components.OfType<Behaviour>()).ToList();
            foreach (Behaviour b in behaviours)
                if (b._live) { b._live = false; Send(b, "OnDisable"); b.OnBecameDead(); }
            foreach (Behaviour b in behaviours)
                if (b._awoken) Send(b, "OnDestroy");
            foreach (Behaviour b in behaviours) StopCoroutines(b);
            foreach (GameObject g in tree)
            {
                g._destroyed = true;
                foreach (Component c in g._components) c._destroyed = true;
            }
            foreach (GameObject r in roots) r.transform.SetParentRaw(null);
        }

        /// <summary>Destroys every scene object (not those kept by DontDestroyOnLoad) at once.</summary>
        internal static void DestroyScene()
        {
            DestroyTrees(_gameObjects.Where(g => !g._destroyed && g.transform.parent is null && !g._dontDestroyOnLoad).ToList());
            Cleanup();
        }

        internal static void StopCoroutines(MonoBehaviour owner)
        {
            foreach (Coroutine c in _coroutines)
                if (c._owner == (object)owner) c._done = true;
        }
        static void StopCoroutines(Behaviour b) { if (b is MonoBehaviour m) StopCoroutines(m); }

        static bool Ready(Coroutine c) => c._wait switch
        {
            WaitForSeconds => Time.timeAsDouble + 1e-6 >= c._resumeAt,
            Coroutine other => other._done,
            AsyncOperation op => op.isDone,
            _ => true,
        };

        /// <summary>Runs a coroutine until its next yield; nested IEnumerators (and CustomYieldInstructions) run first.</summary>
        internal static void StepCoroutine(Coroutine c)
        {
            while (!c._done)
            {
                if (c._owner._destroyed || !c._owner.gameObject.activeInHierarchy) { c._done = true; return; }
                if (c._stack.Count == 0) { c._done = true; return; }
                IEnumerator top = c._stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { c._done = true; Debug.LogException(e); return; }
                if (c._done) return;
                if (!more) { c._stack.Pop(); continue; }
                object y = top.Current;
                if (y is IEnumerator nested) { c._stack.Push(nested); continue; }
                c._wait = y;
                // Any yield, null included, resumes no earlier than the next frame's coroutine
                // pass after Update; in Unity a WaitForEndOfFrame resumes later in the same frame.
                c._minFrame = Time.frameCount + 1;
                if (y is WaitForSeconds w) c._resumeAt = Time.timeAsDouble + w._seconds;
                return;
            }
        }

        static readonly Dictionary<(Type, string, int), MethodInfo> _methods = new Dictionary<(Type, string, int), MethodInfo>();

        /// <summary>A message method of any access level, declared on the type or a base below MonoBehaviour/ScriptableObject.</summary>
        internal static MethodInfo Method(Type type, string name, int arity)
        {
            if (_methods.TryGetValue((type, name, arity), out MethodInfo m)) return m;
            if (typeof(MonoBehaviour).IsAssignableFrom(type) || typeof(ScriptableObject).IsAssignableFrom(type))
                for (Type t = type; m == null && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject); t = t.BaseType)
                    m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(x => x.Name == name && x.GetParameters().Length == arity && !x.IsGenericMethodDefinition);
            return _methods[(type, name, arity)] = m;
        }

        /// <summary>Calls a message if the object has it; an exception is logged, as Unity does.</summary>
        internal static object Send(Object target, string name, params object[] args)
        {
            MethodInfo m = Method(target.GetType(), name, args.Length);
            if (m == null) return null;
            try { return m.Invoke(target, args); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); return null; }
        }
    }

    public class Time
    {
        static double _time, _unscaledTime;
        public static float time => (float)_time;
        public static double timeAsDouble => _time;
        public static float unscaledTime => (float)_unscaledTime;
        public static float deltaTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float timeScale { get; set; } = 1f;
        public static int frameCount { get; private set; }

        internal static void Advance()
        {
            unscaledDeltaTime = EngineLoop.FixedStep;
            deltaTime = EngineLoop.FixedStep * timeScale;
            _time += deltaTime;
            _unscaledTime += unscaledDeltaTime;
            frameCount++;
        }

        internal static void Reset()
        {
            _time = _unscaledTime = 0;
            deltaTime = unscaledDeltaTime = 0f;
            timeScale = 1f;
            frameCount = 0;
        }
    }
}
