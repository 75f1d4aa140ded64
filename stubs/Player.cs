// Stand-in for the Unity player: the scene list, the message life cycle and the frame loop, run in
// simulated time (a frame is 1/60 s and never waits on the clock).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace UnityEngine
{
    public static class Player
    {
        internal const float FrameTime = 1f / 60f;

        private static readonly List<GameObject> _roots = new List<GameObject>();
        private static readonly List<Behaviour> _behaviours = new List<Behaviour>();
        private static readonly List<Coroutine> _coroutines = new List<Coroutine>();
        private static readonly List<Object> _destroyQueue = new List<Object>();
        private static readonly Dictionary<string, Action> _scenes = new Dictionary<string, Action>();
        private static readonly Dictionary<(Type, string), MethodInfo> _messages = new Dictionary<(Type, string), MethodInfo>();
        private static bool _loading;
        private static string _pendingScene;

        internal static float LevelLoadTime;

        /// <summary>Where the stand-in device and services print.</summary>
        internal static TextWriter Output = Console.Out;

        internal static IEnumerable<GameObject> Roots { get { return _roots.ToArray(); } }

        /// <summary>Registers a scene under the name Application.LoadLevel asks for; build makes its objects.</summary>
        public static void RegisterScene(string name, Action build)
        {
            _scenes[name] = build;
        }

        /// <summary>
        /// Unloads the current scene and builds the named one; as in Unity, Awake and OnEnable run only
        /// once the whole scene exists.
        /// </summary>
        public static void LoadScene(string name)
        {
            foreach (var root in _roots.ToArray())
                DestroyNow(root);
            _coroutines.Clear();
            _loading = true;
            try
            {
                _scenes[name]();
            }
            finally
            {
                _loading = false;
            }
            LevelLoadTime = Time.time;
            foreach (var root in _roots.ToArray())
                Wake(root);
        }

        internal static void RequestScene(string name)
        {
            _pendingScene = name;
        }

        /// <summary>Takes a game object out of the scene as an asset (a prefab); it gets no messages.</summary>
        internal static void MakeAsset(GameObject go)
        {
            go._asset = true;
            _roots.Remove(go);
            foreach (var behaviour in go.GetComponentsInChildren<Behaviour>(true))
                _behaviours.Remove(behaviour);
        }

        internal static void AddRoot(GameObject go)
        {
            if (!go._asset && !_roots.Contains(go)) _roots.Add(go);
        }

        internal static void RemoveRoot(GameObject go)
        {
            _roots.Remove(go);
        }

        internal static void Register(Behaviour behaviour)
        {
            _behaviours.Add(behaviour);
            if (behaviour is Camera camera) Camera._all.Add(camera);
            // Only Update, OnGUI and OnPostRender are bound as per-frame messages, so FixedUpdate
            // and LateUpdate never run here, unlike Unity, which calls LateUpdate every frame and
            // FixedUpdate on each physics step.
            behaviour._update = Message(behaviour, "Update");
            behaviour._onGUI = Message(behaviour, "OnGUI");
            behaviour._onPostRender = Message(behaviour, "OnPostRender");
        }

        /// <summary>A per-frame message as a delegate, or null where the script has none.</summary>
        private static Action Message(Behaviour behaviour, string name)
        {
            var method = FindMessage(behaviour.GetType(), name);
            return method == null || method.ReturnType != typeof(void) ? null : (Action)Delegate.CreateDelegate(typeof(Action), behaviour, method);
        }

        private static void Call(Behaviour behaviour, Action message, string name)
        {
            try
            {
                message();
            }
            catch (Exception e)
            {
                LogError(behaviour.GetType().Name + "." + name, e);
            }
        }

        /// <summary>Errors in the game's code are logged and the frame goes on, as in Unity.</summary>
        private static void LogError(string where, Exception e)
        {
            // Errors go to standard error with the full exception text, where Unity would send
            // them to its console and log file.
            Console.Error.WriteLine("{0} in {1}: {2}", e.GetType().Name, where, e);
        }

        /// <summary>Calls a message on the most derived type that declares it; errors are logged, as Unity does.</summary>
        internal static object Send(Behaviour target, string message)
        {
            var method = FindMessage(target.GetType(), message);
            if (method == null) return null;
            try
            {
                return method.Invoke(target, null);
            }
            catch (TargetInvocationException e)
            {
                LogError(target.GetType().Name + "." + message, e.InnerException);
                return null;
            }
        }

        private static MethodInfo FindMessage(Type type, string message)
        {
            if (_messages.TryGetValue((type, message), out var found)) return found;
            var flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (Type t = type; t != null && t != typeof(Behaviour); t = t.BaseType)
            {
                found = t.GetMethod(message, flags, null, Type.EmptyTypes, null);
                if (found != null) break;
            }
            return _messages[(type, message)] = found;
        }

        internal static void WakeBehaviour(Behaviour behaviour)
        {
            if (_loading || behaviour._destroyed) return;
            if (!behaviour._awoken)
            {
                behaviour._awoken = true;
                Send(behaviour, "Awake");
            }
            if (behaviour._enabled && behaviour.gameObject.activeInHierarchy && !behaviour._destroyed)
                Send(behaviour, "OnEnable");
        }

        /// <summary>The object has become active: Awake (once) and OnEnable through its tree.</summary>
        internal static void Wake(GameObject go)
        {
            if (_loading || !go.activeInHierarchy) return;
            foreach (var component in go._components.ToArray())
            {
                if (component is Behaviour behaviour && go.activeInHierarchy)
                    WakeBehaviour(behaviour);
            }
            foreach (var child in go.transform._children.ToArray())
                Wake(child.gameObject);
        }

        /// <summary>The object has become inactive: OnDisable through its tree, its coroutines stop.</summary>
        internal static void Sleep(GameObject go)
        {
            foreach (var component in go._components.ToArray())
            {
                if (component is Behaviour behaviour && behaviour._awoken && behaviour._enabled)
                    Send(behaviour, "OnDisable");
                if (component is MonoBehaviour mono)
                    _coroutines.RemoveAll(c => c._owner == mono);
            }
            foreach (var child in go.transform._children.ToArray())
            {
                if (child.gameObject.activeSelf) Sleep(child.gameObject);
            }
        }

        internal static void DestroyLater(Object obj)
        {
            if (obj && !_destroyQueue.Contains(obj)) _destroyQueue.Add(obj);
        }

        internal static void DestroyNow(Object obj)
        {
            if (!obj) return;
            if (obj is GameObject go)
            {
                if (go.activeInHierarchy) Sleep(go);
                DestroyTree(go);
                if (go.transform.parent != null) go.transform.parent._children.Remove(go.transform);
                _roots.Remove(go);
            }
            else if (obj is Component component)
            {
                var behaviour = component as Behaviour;
                if (behaviour != null && behaviour._awoken && behaviour._enabled && component.gameObject.activeInHierarchy)
                    Send(behaviour, "OnDisable");
                Forget(component);
                component.gameObject._components.Remove(component);
            }
            else
            {
                obj._destroyed = true;
            }
        }

        private static void DestroyTree(GameObject go)
        {
            foreach (var component in go._components.ToArray())
                Forget(component);
            foreach (var child in go.transform._children.ToArray())
                DestroyTree(child.gameObject);
            go._destroyed = true;
        }

        private static void Forget(Component component)
        {
            if (component is Behaviour behaviour)
            {
                if (behaviour._awoken) Send(behaviour, "OnDestroy");
                _behaviours.Remove(behaviour);
                if (behaviour is Camera camera) Camera._all.Remove(camera);
                _coroutines.RemoveAll(c => c._owner == behaviour);
            }
            component._destroyed = true;
        }

        /// <summary>Runs the routine up to its first yield at once, as Unity does.</summary>
        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (!owner.gameObject.activeInHierarchy)
            {
                Console.Error.WriteLine("Coroutine couldn't be started because the game object '{0}' is inactive!", owner.name);
                return null;
            }
            var coroutine = new Coroutine { _owner = owner, _routine = routine };
            Step(coroutine);
            if (!coroutine._done) _coroutines.Add(coroutine);
            return coroutine;
        }

        private static void Step(Coroutine coroutine)
        {
            try
            {
                if (!coroutine._routine.MoveNext())
                {
                    coroutine._done = true;
                    return;
                }
            }
            catch (Exception e)
            {
                LogError("coroutine of " + coroutine._owner.GetType().Name, e);
                coroutine._done = true;
                return;
            }
            coroutine._wait = coroutine._routine.Current;
            coroutine._frame = Time.frameCount;
            if (coroutine._wait is WaitForSeconds wait)
                coroutine._until = Time.time + wait._seconds;
        }

        private static void ResumeCoroutines(bool endOfFrame)
        {
            foreach (var coroutine in _coroutines.ToArray())
            {
                if (coroutine._done || !_coroutines.Contains(coroutine)) continue;
                // Only a yield of null, WaitForSeconds or WaitForEndOfFrame ever becomes due, so a
                // routine that yields a nested Coroutine or any other yield instruction stays
                // parked for good; Unity instead resumes it once that coroutine ends or that
                // instruction completes.
                bool due = endOfFrame
                    ? coroutine._wait is WaitForEndOfFrame
                    : (coroutine._wait == null && coroutine._frame < Time.frameCount)
                      || (coroutine._wait is WaitForSeconds && Time.time >= coroutine._until);
                if (due) Step(coroutine);
            }
            _coroutines.RemoveAll(c => c._done);
        }

        private static List<Behaviour> ActiveBehaviours()
        {
            return _behaviours.FindAll(b => b._awoken && IsActive(b));
        }

        private static bool IsActive(Behaviour behaviour)
        {
            return !behaviour._destroyed && behaviour._enabled && behaviour.gameObject.activeInHierarchy;
        }

        /// <summary>
        /// One frame: Start for scripts that have not started, Update, coroutines, rendering
        /// (OnPostRender on camera objects, OnGUI), end-of-frame coroutines, destruction and scene loading.
        /// </summary>
        internal static void Frame()
        {
            Time.frameCount++;
            // Time follows the frame count rather than a clock, so each frame adds exactly 1/60 s:
            // frame 90 gives Time.time 1.5 whatever the real elapsed time, while in Unity the time
            // depends on how long frames actually take.
            Time.time = (float)(Time.frameCount / 60.0);
            var behaviours = ActiveBehaviours();
            foreach (var behaviour in behaviours)
            {
                if (!behaviour._started && IsActive(behaviour))
                {
                    behaviour._started = true;
                    if (Send(behaviour, "Start") is IEnumerator routine)
                        StartCoroutine((MonoBehaviour)behaviour, routine);
                }
            }
            foreach (var behaviour in behaviours)
            {
                if (behaviour._update != null && behaviour._started && IsActive(behaviour)) Call(behaviour, behaviour._update, "Update");
            }
            ResumeCoroutines(false);
            behaviours = ActiveBehaviours();
            foreach (var behaviour in behaviours)
            {
                if (behaviour._onPostRender != null && behaviour._started && behaviour.GetComponent<Camera>() is Camera camera && camera.enabled)
                    Call(behaviour, behaviour._onPostRender, "OnPostRender");
            }
            GUI.BeginFrame();
            foreach (var behaviour in behaviours)
            {
                if (behaviour._onGUI != null && behaviour._started && IsActive(behaviour))
                {
                    GUI.changed = false;
                    // OnGUI runs once per frame for each behaviour here, while Unity calls it
                    // several times a frame, once for layout, once for repaint and once for each
                    // input event.
                    Call(behaviour, behaviour._onGUI, "OnGUI");
                }
            }
            ResumeCoroutines(true);
            foreach (var obj in _destroyQueue.ToArray())
                DestroyNow(obj);
            _destroyQueue.Clear();
            Input.EndFrame();
            if (_pendingScene != null)
            {
                var scene = _pendingScene;
                _pendingScene = null;
                LoadScene(scene);
            }
        }

        /// <summary>Runs frames for the given simulated seconds.</summary>
        internal static void Run(float seconds)
        {
            // Seconds become a frame count and no time passes between frames: for example,
            // Run(0.5f) gives Math.Round(30) = 30 immediate frames.
            int frames = (int)Math.Round(seconds * 60);
            for (int i = 0; i < frames; i++)
                Frame();
        }
    }
}
