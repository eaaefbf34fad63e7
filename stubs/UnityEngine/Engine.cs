// Stand-in for the Unity player loop (not Unity API): frame steps, lifecycle messages, deferred
// destroys, scene loading and prefab registry, driven by the host and the tests.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    /// <summary>
    /// Runs the game one fixed frame at a time: awakening and starting behaviours, the phase hooks
    /// of the other stand-ins, Update/FixedUpdate/LateUpdate messages, destroys and scene loads.
    /// </summary>
    public static class Engine
    {
        /// <summary>
        /// Every Step advances time by exactly this fixed sixtieth of a second, unlike Unity, whose
        /// frame time is measured from the real clock and varies from frame to frame.
        /// </summary>
        public const float FrameTime = 1f / 60f;

        private static readonly Dictionary<string, Action> _sceneBuilders = new Dictionary<string, Action>();
        private static readonly Dictionary<string, GameObject> _prefabs = new Dictionary<string, GameObject>();
        private static readonly List<GameObject> _live = new List<GameObject>();
        private static readonly List<MonoBehaviour> _behaviours = new List<MonoBehaviour>();
        private static readonly List<Component> _pendingAwake = new List<Component>();
        private static readonly List<(Object obj, double due)> _pendingDestroy = new List<(Object, double)>();
        private static readonly List<(string name, AsyncOperation op)> _pendingLoads =
            new List<(string, AsyncOperation)>();
        private static SceneInfo _buildScene;
        private static int _sequence;

        static Engine()
        {
            ResetScenes();
        }

        public static int FrameCount { get; private set; }
        public static string ResourcesPath { get; set; } = "Resources";
        public static string PlayerPrefsPath { get; set; } = Path.Combine(Environment.CurrentDirectory, "PlayerPrefs.json");
        public static bool QuitRequested { get; internal set; }

        internal static event Action InputPhase;
        internal static event Action PhysicsPhase;
        internal static event Action AfterUpdate;
        internal static event Action TweenPhase;
        internal static event Action Resetting;

        internal static SceneInfo ActiveScene { get; private set; }
        internal static SceneInfo DontDestroyScene { get; private set; }
        internal static SceneInfo SceneForNewObjects => _buildScene ?? ActiveScene;

        public static void RegisterScene(string name, Action build) => _sceneBuilders[name] = build;

        public static GameObject CreatePrefab(string name) => new GameObject(null, name);

        public static void RegisterPrefab(string resourcesPath, GameObject prefab) => _prefabs[resourcesPath] = prefab;

        internal static GameObject FindPrefab(string path) => _prefabs.TryGetValue(path, out GameObject p) ? p : null;

        public static void Run(float seconds)
        {
            int frames = (int)Math.Round(seconds / FrameTime);
            for (int i = 0; i < frames; i++)
            {
                Step();
            }
        }

        public static void Step()
        {
            FrameCount++;
            Time.BeginFrame(FrameTime);
            AwakenPending();
            foreach (MonoBehaviour b in _behaviours.ToArray())
            {
                if (!b.Started && b.EnableCalled && b.Awoken)
                {
                    b.Started = true;
                    Send(b, Message.Start);
                }
            }
            Raise(InputPhase);
            while (Time.NextFixedStep())
            {
                Time.InFixedStep = true;
                Raise(PhysicsPhase);
                Tick(Message.FixedUpdate);
                Time.InFixedStep = false;
            }
            Tick(Message.Update);
            Raise(AfterUpdate);
            Raise(TweenPhase);
            Tick(Message.LateUpdate);
            ProcessDestroys();
            ProcessSceneLoads();
            _live.RemoveAll(g => Unlist(g));
            _behaviours.RemoveAll(b => b.IsDestroyed);
        }

        public static void Reset()
        {
            _pendingLoads.Clear();
            _pendingDestroy.Clear();
            foreach (GameObject go in _live.ToArray())
            {
                if (IsLive(go) && go.transform.parent is null)
                {
                    DestroyGameObject(go);
                }
            }
            foreach (GameObject go in _live)
            {
                go.Listed = false;
            }
            _live.Clear();
            _behaviours.Clear();
            _pendingAwake.Clear();
            _buildScene = null;
            ResetScenes();
            FrameCount = 0;
            QuitRequested = false;
            Time.Reset();
            Cursor.lockState = CursorLockMode.None;
            Cursor.visible = true;
            Resources.ClearCache();
            PlayerPrefs.Unload();
            Raise(Resetting);
        }

        /// <summary>Every live component of type T (scenes and DontDestroyOnLoad, no prefabs).</summary>
        internal static List<T> AllComponents<T>(bool includeInactive)
        {
            var result = new List<T>();
            foreach (GameObject go in _live.ToArray())
            {
                if (IsLive(go) && (includeInactive || go.activeInHierarchy))
                {
                    foreach (Component c in go.Components)
                    {
                        if (c is T t && !c.IsDestroyed)
                        {
                            result.Add(t);
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>Calls a message such as OnTriggerEnter(arg) on every MonoBehaviour of the GameObject.</summary>
        internal static void SendMessage(GameObject go, string message, object arg)
        {
            foreach (Component c in go.Components.ToArray())
            {
                if (c is MonoBehaviour b && !b.IsDestroyed)
                {
                    Invoke(b, MessageTable.Find(b.GetType(), message, 1), arg);
                }
            }
        }

        internal static bool IsLive(GameObject go) => go.Scene != null && !go.IsDestroyed;

        internal static void List(GameObject go)
        {
            if (!go.Listed && go.Scene != null)
            {
                go.Listed = true;
                _live.Add(go);
            }
        }

        private static bool Unlist(GameObject go)
        {
            bool drop = go.IsDestroyed || go.Scene == null;
            go.Listed &= !drop;
            return drop;
        }

        internal static int NextSequence() => ++_sequence;

        /// <summary>Puts a hierarchy into a scene (null: an asset); an asset put into a scene comes alive.</summary>
        internal static void MoveTree(GameObject root, SceneInfo scene)
        {
            if (root.Scene == scene)
            {
                return;
            }
            bool wasLive = root.Scene != null;
            SetScene(root, scene);
            if (!wasLive)
            {
                Refresh(root);
            }
        }

        private static void SetScene(GameObject go, SceneInfo scene)
        {
            go.Scene = scene;
            List(go);
            foreach (Transform child in go.transform.Children)
            {
                SetScene(child.gameObject, scene);
            }
        }

        /// <summary>Brings the lifecycle of a hierarchy in line with its active state.</summary>
        internal static void Refresh(GameObject go)
        {
            if (!IsLive(go))
            {
                return;
            }
            if (go.activeInHierarchy)
            {
                ActivateTree(go);
            }
            else
            {
                DeactivateTree(go);
            }
        }

        private static void ActivateTree(GameObject go)
        {
            foreach (Component c in go.Components.ToArray())
            {
                ActivateComponent(c);
            }
            foreach (Transform child in go.transform.Children.ToArray())
            {
                if (child.gameObject.activeSelf && child.parent == go.transform)
                {
                    ActivateTree(child.gameObject);
                }
            }
        }

        private static void DeactivateTree(GameObject go)
        {
            foreach (Component c in go.Components.ToArray())
            {
                DeactivateComponent(c);
            }
            foreach (Transform child in go.transform.Children.ToArray())
            {
                DeactivateTree(child.gameObject);
            }
        }

        /// <summary>Awake (once) and OnEnable of a component whose GameObject is live and active.</summary>
        internal static void ActivateComponent(Component c)
        {
            GameObject go = c.gameObject;
            if (c.IsDestroyed || c.InAwake || !IsLive(go) || !go.activeInHierarchy)
            {
                return;
            }
            if (_buildScene != null)
            {
                _pendingAwake.Add(c);
                return;
            }
            if (!c.Awoken)
            {
                c.Awoken = true;
                if (c is MonoBehaviour mb && mb.Messages.Ticks)
                {
                    int i = _behaviours.BinarySearch(mb, BehaviourOrder.Instance);
                    _behaviours.Insert(i < 0 ? ~i : i, mb);
                }
                c.InAwake = true;
                Guard(c.OnEngineAwake);
                Send(c, Message.Awake);
                c.InAwake = false;
            }
            if (!c.EnableCalled && c.EngineEnabled && !c.IsDestroyed && go.activeInHierarchy)
            {
                c.EnableCalled = true;
                Guard(c.OnEngineEnable);
                Send(c, Message.OnEnable);
            }
        }

        internal static void DeactivateComponent(Component c)
        {
            if (c.EnableCalled)
            {
                c.EnableCalled = false;
                Send(c, Message.OnDisable);
                Guard(c.OnEngineDisable);
            }
        }

        private static void AwakenPending()
        {
            while (_pendingAwake.Count > 0)
            {
                Component[] batch = _pendingAwake.OrderBy(c => MessageTable.OrderOf(c.GetType()))
                    .ThenBy(c => c.Sequence).ToArray();
                _pendingAwake.Clear();
                foreach (Component c in batch)
                {
                    ActivateComponent(c);
                }
            }
        }

        private static void Tick(Message message)
        {
            foreach (MonoBehaviour b in _behaviours.ToArray())
            {
                if (b.Started && b.EnableCalled && !b.IsDestroyed)
                {
                    Send(b, message);
                }
            }
        }

        private static void Send(Component c, Message message)
        {
            if (c is MonoBehaviour b)
            {
                Invoke(b, b.Messages.Methods[(int)message], null);
            }
        }

        private static void Invoke(MonoBehaviour b, System.Reflection.MethodInfo method, object arg)
        {
            if (method == null)
            {
                return;
            }
            try
            {
                method.Invoke(b, System.Reflection.BindingFlags.DoNotWrapExceptions, null,
                    arg == null ? null : new[] { arg }, null);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }

        private static void Guard(Action action)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }

        private static void Raise(Action hook)
        {
            if (hook == null)
            {
                return;
            }
            foreach (Action a in hook.GetInvocationList())
            {
                Guard(a);
            }
        }

        internal static void DestroyLater(Object obj, float delay)
        {
            if (!(obj is null) && !obj.IsDestroyed)
            {
                _pendingDestroy.Add((obj, Time.timeAsDouble + Math.Max(0f, delay)));
            }
        }

        private static void ProcessDestroys()
        {
            for (int round = 0; round < 100 && _pendingDestroy.Count > 0; round++)
            {
                double now = Time.timeAsDouble + 1e-6;
                Object[] due = _pendingDestroy.Where(p => p.due <= now).Select(p => p.obj).ToArray();
                if (due.Length == 0)
                {
                    return;
                }
                _pendingDestroy.RemoveAll(p => p.due <= now);
                foreach (Object obj in due)
                {
                    DestroyNow(obj);
                }
            }
        }

        private static void DestroyNow(Object obj)
        {
            if (obj is null || obj.IsDestroyed)
            {
                return;
            }
            if (obj is GameObject go)
            {
                DestroyGameObject(go);
            }
            else if (obj is Transform)
            {
                Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
            }
            else if (obj is Component c)
            {
                DeactivateComponent(c);
                Finish(c);
                c.gameObject.Components.Remove(c);
            }
            else
            {
                obj.IsDestroyed = true;
            }
        }

        /// <summary>OnDisable for the whole hierarchy, then OnDestroy, children first; then it is gone.</summary>
        private static void DestroyGameObject(GameObject root)
        {
            var order = new List<GameObject>();
            Collect(root, order);
            foreach (GameObject go in order)
            {
                foreach (Component c in go.Components.ToArray())
                {
                    DeactivateComponent(c);
                }
            }
            foreach (GameObject go in order)
            {
                foreach (Component c in go.Components.ToArray())
                {
                    Finish(c);
                }
            }
            root.transform.Link(null);
            foreach (GameObject go in order)
            {
                go.IsDestroyed = true;
            }
        }

        private static void Collect(GameObject go, List<GameObject> order)
        {
            foreach (Transform child in go.transform.Children.ToArray())
            {
                Collect(child.gameObject, order);
            }
            order.Add(go);
        }

        private static void Finish(Component c)
        {
            if (c.IsDestroyed)
            {
                return;
            }
            if (c.Awoken)
            {
                Send(c, Message.OnDestroy);
                Guard(c.OnEngineDestroy);
            }
            c.IsDestroyed = true;
            (c as MonoBehaviour)?.CancelDestroyToken();
        }

        internal static AsyncOperation QueueSceneLoad(string name)
        {
            if (name == null || !_sceneBuilders.ContainsKey(name))
            {
                Debug.LogError($"Scene '{name}' couldn't be loaded: no builder registered with Engine.RegisterScene.");
                return null;
            }
            var op = new AsyncOperation();
            _pendingLoads.Add((name, op));
            return op;
        }

        private static void ProcessSceneLoads()
        {
            var loads = _pendingLoads.ToArray();
            _pendingLoads.Clear();
            foreach (var load in loads)
            {
                LoadScene(load.name);
                load.op.Complete();
            }
        }

        /// <summary>Destroys the old scene's objects (not those under DontDestroyOnLoad), then builds the new active one.</summary>
        private static void LoadScene(string name)
        {
            foreach (GameObject go in _live.ToArray())
            {
                if (IsLive(go) && go.Scene != DontDestroyScene && go.transform.parent is null)
                {
                    DestroyGameObject(go);
                }
            }
            ActiveScene = _buildScene = new SceneInfo(name);
            try
            {
                // A scene here is whatever objects the code registered with RegisterScene creates,
                // not the contents of a scene file as in Unity.
                _sceneBuilders[name]();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
            finally
            {
                _buildScene = null;
            }
            AwakenPending();
        }

        private static void ResetScenes()
        {
            ActiveScene = new SceneInfo(string.Empty);
            DontDestroyScene = new SceneInfo("DontDestroyOnLoad");
        }

        /// <summary>Sorts behaviours by [DefaultExecutionOrder], then by creation.</summary>
        private sealed class BehaviourOrder : IComparer<MonoBehaviour>
        {
            public static readonly BehaviourOrder Instance = new BehaviourOrder();

            public int Compare(MonoBehaviour a, MonoBehaviour b)
            {
                int c = a.Messages.Order.CompareTo(b.Messages.Order);
                return c != 0 ? c : a.Sequence.CompareTo(b.Sequence);
            }
        }
    }
}
