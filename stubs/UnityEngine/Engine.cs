// Stand-in for the Unity player's scene lifecycle and frame loop: waking components, the per-frame
// message order, destruction at the end of the frame and scene loading. The host (example/) drives it.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        internal static readonly List<GameObject> SceneObjects = new List<GameObject>();
        private static readonly Dictionary<int, Action> _scenes = new Dictionary<int, Action>();
        private static readonly List<Object> _toDestroy = new List<Object>();
        private static bool _live;
        private static bool _building;
        internal static int? PendingScene;

        public static int ActiveScene { get; private set; } = -1;
        public static IReadOnlyList<GameObject> Objects => SceneObjects;
        public static bool QuitRequested { get; internal set; }

        /// <summary>
        /// Forgets every scene, asset registration and state, so a host or test can start anew.
        /// </summary>
        public static void Reset()
        {
            SceneObjects.Clear();
            _scenes.Clear();
            _toDestroy.Clear();
            _live = false;
            _building = false;
            PendingScene = null;
            ActiveScene = -1;
            QuitRequested = false;
            Coroutines.Clear();
            Time.Reset();
            Input.Reset();
            UnityEngine.AI.NavMesh.RemoveAllNavMeshData();
            UnityEngine.Localization.Settings.LocalizationSettings.Reset();
            Physics.Reset();
            Random.Reset();
        }

        public static void RegisterScene(int index, Action build) => _scenes[index] = build;

        internal static void Register(GameObject go)
        {
            if (!_live && !_building)
            {
                go.IsAsset = true;
                return;
            }
            SceneObjects.Add(go);
        }

        internal static bool IsLive(GameObject go) => !go.IsAsset && !_building && !go._destroyed;

        internal static void ComponentAdded(Component c)
        {
            if (c is Behaviour b && IsLive(c.gameObject)) Sync(b);
        }

        internal static void EnabledChanged(Behaviour b)
        {
            if (IsLive(b.gameObject)) Sync(b);
        }

        internal static List<Behaviour> Snapshot(GameObject root)
        {
            var list = new List<Behaviour>();
            Collect(root, list);
            return list;
        }

        private static void Collect(GameObject go, List<Behaviour> list)
        {
            list.AddRange(go.Components.OfType<Behaviour>());
            foreach (Transform child in go.transform) Collect(child.gameObject, list);
        }

        internal static void ApplyActivation(List<Behaviour> behaviours)
        {
            foreach (var b in behaviours)
            {
                if (IsLive(b.gameObject) && !b._destroyed) Sync(b);
            }
        }

        internal static void WakeTree(GameObject root)
        {
            if (IsLive(root)) ApplyActivation(Snapshot(root));
        }

        /// <summary>
        /// Brings one behaviour's messages in line with its state: Awake once its object is active,
        /// then OnEnable or OnDisable as it becomes enabled and active or stops being so.
        /// </summary>
        internal static void Sync(Behaviour b)
        {
            bool active = b.gameObject.activeInHierarchy;
            if (active && !b._awoken)
            {
                b._awoken = true;
                Messages.Send(b, "Awake");
            }
            bool wanted = b._enabled && b.gameObject.activeInHierarchy && !b._destroyed;
            if (wanted && !b._enableSent)
            {
                b._enableSent = true;
                Messages.Send(b, "OnEnable");
            }
            else if (!wanted && b._enableSent)
            {
                b._enableSent = false;
                Messages.Send(b, "OnDisable");
            }
            if (!b.gameObject.activeInHierarchy || b._destroyed) Coroutines.StopAll(b);
        }

        internal static void DestroyAtEndOfFrame(Object obj)
        {
            if (obj is GameObject go && go.IsAsset || obj is Component c && c.gameObject.IsAsset)
            {
                return;
            }
            _toDestroy.Add(obj);
        }

        private static void DestroyNow(Object obj)
        {
            if (obj._destroyed) return;
            if (obj is GameObject go)
            {
                go.transform.SetParent(null);
                DestroyTree(go);
            }
            else if (obj is Component c)
            {
                c._destroyed = true;
                // Destroyed scripts get OnDisable but never OnDestroy; Unity sends OnDestroy after
                // OnDisable to each destroyed script that had awoken.
                if (c is Behaviour b) Sync(b);
                c.gameObject.Components.Remove(c);
            }
        }

        private static void DestroyTree(GameObject go)
        {
            foreach (Transform child in go.transform.Cast<Transform>().ToList()) DestroyTree(child.gameObject);
            go._destroyed = true;
            foreach (var c in go.Components.ToList())
            {
                c._destroyed = true;
                // As in DestroyNow, no OnDestroy follows, unlike Unity.
                if (c is Behaviour b) Sync(b);
            }
            SceneObjects.Remove(go);
        }

        private static IEnumerable<MonoBehaviour> LiveBehaviours()
        {
            // Scripts are visited in the order their objects were registered; Unity instead
            // follows Script Execution Order settings and otherwise promises no order.
            foreach (var go in SceneObjects.ToArray())
            {
                if (go._destroyed || !go.activeInHierarchy) continue;
                foreach (var c in go.Components.ToArray())
                {
                    if (c is MonoBehaviour m && m.isActiveAndEnabled) yield return m;
                }
            }
        }

        internal static IEnumerable<T> LiveComponents<T>() where T : Component
        {
            foreach (var go in SceneObjects.ToArray())
            {
                if (go._destroyed || !go.activeInHierarchy) continue;
                foreach (var c in go.Components.ToArray())
                {
                    if (c is T t && !c._destroyed) yield return t;
                }
            }
        }

        private static void SendToAll(string message)
        {
            foreach (var m in LiveBehaviours())
            {
                if (m._started && m.isActiveAndEnabled) Messages.Send(m, message);
            }
        }

        /// <summary>
        /// One frame: Start, FixedUpdate, the physics step, Update, coroutines, LateUpdate, then the
        /// end of frame (destroys and a requested scene change).
        /// </summary>
        public static void Frame()
        {
            if (!_live)
            {
                EndOfFrame();
                return;
            }
            foreach (var m in LiveBehaviours())
            {
                if (!m._started && m.isActiveAndEnabled)
                {
                    m._started = true;
                    Messages.Send(m, "Start");
                }
            }
            // Runs exactly once per frame with the frame's delta time; Unity runs FixedUpdate zero
            // or more times per frame at a fixed timestep.
            SendToAll("FixedUpdate");
            Physics.Step(Time.deltaTime);
            Coroutines.Resume(Coroutines.Wait.FixedUpdate);
            SendToAll("Update");
            foreach (var agent in LiveComponents<UnityEngine.AI.NavMeshAgent>().ToList()) agent.Step(Time.deltaTime);
            Coroutines.Resume(Coroutines.Wait.Update);
            SendToAll("LateUpdate");
            Coroutines.Resume(Coroutines.Wait.EndOfFrame);
            EndOfFrame();
            Time.Advance();
            Input.EndFrame();
        }

        private static void EndOfFrame()
        {
            while (_toDestroy.Count > 0)
            {
                var list = _toDestroy.ToList();
                _toDestroy.Clear();
                foreach (var obj in list) DestroyNow(obj);
            }
            if (PendingScene.HasValue)
            {
                int index = PendingScene.Value;
                PendingScene = null;
                LoadNow(index);
            }
        }

        private static void LoadNow(int index)
        {
            foreach (var go in SceneObjects.Where(g => g.transform.parent == null).ToList()) DestroyTree(go);
            SceneObjects.Clear();
            Coroutines.Clear();
            _building = true;
            _live = true;
            ActiveScene = index;
            try
            {
                _scenes[index]();
            }
            finally
            {
                _building = false;
            }
            foreach (var go in SceneObjects.ToList())
            {
                foreach (var b in go.Components.OfType<Behaviour>().ToList())
                {
                    if (!go._destroyed && !b._destroyed) Sync(b);
                }
            }
        }

        internal static void Quit()
        {
            foreach (var m in LiveBehaviours()) Messages.Send(m, "OnApplicationQuit");
            QuitRequested = true;
        }
    }

    /// <summary>
    /// Calls a script's message method by name, as the engine does, logging an exception the way the
    /// player's console would instead of stopping the frame.
    /// </summary>
    internal static class Messages
    {
        private static readonly Dictionary<(Type, string), MethodInfo> _cache = new Dictionary<(Type, string), MethodInfo>();

        internal static MethodInfo Find(Type type, string name)
        {
            if (_cache.TryGetValue((type, name), out var found)) return found;
            MethodInfo method = null;
            for (var t = type; t != null && t != typeof(MonoBehaviour) && method == null; t = t.BaseType)
            {
                method = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(m => m.Name == name && m.GetParameters().Length <= 1);
            }
            _cache[(type, name)] = method;
            return method;
        }

        internal static void Send(Component target, string name, object argument = null)
        {
            var method = Find(target.GetType(), name);
            if (method == null) return;
            try
            {
                // The return value is dropped, so a message written as an IEnumerator, such as
                // Start, never runs its body; Unity starts such a message as a coroutine.
                method.Invoke(target, method.GetParameters().Length == 1 ? new[] { argument } : null);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
            }
        }
    }
}
