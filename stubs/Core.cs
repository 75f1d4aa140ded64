// Stand-in for the Unity engine's object model: objects, game objects, components, transforms and
// the message life cycle. Only the members the game and its start call.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        private string _name = "";
        internal bool _destroyed;

        public virtual string name { get { return _name; } set { _name = value; } }

        public static implicit operator bool(Object o) { return !ReferenceEquals(o, null) && !o._destroyed; }

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = !a, bNull = !b;
            return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public override bool Equals(object other) { return ReferenceEquals(this, other); }
        public override int GetHashCode() { return base.GetHashCode(); }

        /// <summary>
        /// Copies a game object tree (or the tree of a component's game object); references into the
        /// original tree are pointed at the copy's own objects.
        /// </summary>
        public static T Instantiate<T>(T original) where T : Object
        {
            GameObject source = original as GameObject ?? ((Component)(Object)original).gameObject;
            var map = new Dictionary<Object, Object>();
            GameObject copy = CopyTree(source, null, map);
            foreach (var pair in map)
            {
                if (pair.Key is Component)
                    CopyFields((Component)pair.Key, (Component)pair.Value, map);
            }
            Player.Wake(copy);
            return (T)map[original];
        }

        private static GameObject CopyTree(GameObject source, Transform parent, Dictionary<Object, Object> map)
        {
            var copy = new GameObject(source.name, source.transform is RectTransform ? typeof(RectTransform) : null);
            copy.name = source.name + (parent == null ? "(Clone)" : "");
            copy.layer = source.layer;
            copy.tag = source.tag;
            copy._activeSelf = source.activeSelf;
            map[source] = copy;
            map[source.transform] = copy.transform;
            if (parent != null)
                copy.transform.SetParent(parent, false);
            foreach (var component in source._components)
            {
                if (!(component is Transform))
                    map[component] = copy.AddComponentSilently(component.GetType());
            }
            foreach (var child in source.transform._children)
                CopyTree(child.gameObject, copy.transform, map);
            return copy;
        }

        /// <summary>
        /// Copies what Unity serializes: public fields of the game's scripts, every field of the
        /// engine's own components; plain values, strings, objects and arrays, never events or lists.
        /// </summary>
        private static void CopyFields(Component source, Component target, Dictionary<Object, Object> map)
        {
            for (Type t = source.GetType(); t != typeof(Object); t = t.BaseType)
            {
                bool engineType = t.Assembly == typeof(Object).Assembly;
                var flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly | (engineType ? BindingFlags.NonPublic : 0);
                // Only public fields are read from the game's scripts, so a private field marked
                // SerializeField is not copied, unlike in Unity, which serializes it. List fields
                // and fields of plain serializable classes are also skipped here, where Unity
                // copies both.
                foreach (var field in t.GetFields(flags))
                {
                    if (field.IsInitOnly || NotCopied.Contains(field.Name))
                        continue;
                    object value = field.GetValue(source);
                    if (value is Object o && map.TryGetValue(o, out var mapped))
                        value = mapped;
                    else if (value is Array a && a.Rank == 1)
                        value = CopyArray(a, map);
                    else if (value != null && !(value is ValueType) && !(value is string) && !(value is Object))
                        continue;
                    field.SetValue(target, value);
                }
            }
        }

        private static readonly HashSet<string> NotCopied = new HashSet<string> { "_parent", "_awoken", "_started" };

        private static Array CopyArray(Array source, Dictionary<Object, Object> map)
        {
            var copy = (Array)source.Clone();
            for (int i = 0; i < copy.Length; i++)
            {
                if (copy.GetValue(i) is Object o && map.TryGetValue(o, out var mapped))
                    copy.SetValue(mapped, i);
            }
            return copy;
        }

        /// <summary>Destroyed at the end of the frame.</summary>
        public static void Destroy(Object obj)
        {
            Player.DestroyLater(obj);
        }

        public static void DestroyImmediate(Object obj)
        {
            Player.DestroyNow(obj);
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> _components = new List<Component>();
        internal bool _activeSelf = true;
        internal bool _asset;

        public GameObject() : this("New Game Object") { }

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            bool rect = Array.IndexOf(components ?? new Type[0], typeof(RectTransform)) > -1;
            transform = rect ? new RectTransform() : new Transform();
            transform.gameObject = this;
            _components.Add(transform);
            Player.AddRoot(this);
            foreach (var type in components ?? new Type[0])
            {
                if (type != null && type != typeof(RectTransform))
                    AddComponent(type);
            }
        }

        public Transform transform { get; private set; }
        public GameObject gameObject { get { return this; } }
        public int layer { get; set; }
        public string tag { get; set; } = "Untagged";
        public bool activeSelf { get { return _activeSelf; } }

        public bool activeInHierarchy
        {
            get
            {
                if (!_activeSelf || _destroyed) return false;
                var parent = transform.parent;
                return parent == null ? !_asset : parent.gameObject.activeInHierarchy;
            }
        }

        public void SetActive(bool value)
        {
            if (_activeSelf == value) return;
            bool wasActive = activeInHierarchy;
            _activeSelf = value;
            if (value && !wasActive && activeInHierarchy)
                Player.Wake(this);
            else if (!value && wasActive)
                Player.Sleep(this);
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component AddComponent(Type type)
        {
            var component = AddComponentSilently(type);
            if (activeInHierarchy && component is Behaviour behaviour)
                Player.WakeBehaviour(behaviour);
            return component;
        }

        internal Component AddComponentSilently(Type type)
        {
            var component = (Component)Activator.CreateInstance(type, true);
            component.gameObject = this;
            _components.Add(component);
            if (component is Behaviour behaviour)
                Player.Register(behaviour);
            return component;
        }

        public T GetComponent<T>()
        {
            foreach (var c in _components)
                if (c is T t) return t;
            return default(T);
        }

        public T[] GetComponents<T>()
        {
            var list = new List<T>();
            foreach (var c in _components)
                if (c is T t) list.Add(t);
            return list.ToArray();
        }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            var all = GetComponentsInChildren<T>(includeInactive);
            return all.Length > 0 ? all[0] : default(T);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var list = new List<T>();
            Collect(this, includeInactive, list);
            return list.ToArray();
        }

        private static void Collect<T>(GameObject go, bool includeInactive, List<T> list)
        {
            if (!includeInactive && !go.activeInHierarchy) return;
            foreach (var c in go._components)
                if (c is T t) list.Add(t);
            foreach (var child in go.transform._children)
                Collect(child.gameObject, includeInactive, list);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform { get { return gameObject.transform; } }
        public override string name { get { return gameObject.name; } set { gameObject.name = value; } }
        public string tag { get { return gameObject.tag; } set { gameObject.tag = value; } }

        public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
        public T[] GetComponents<T>() { return gameObject.GetComponents<T>(); }
        public T GetComponentInChildren<T>(bool includeInactive = false) { return gameObject.GetComponentInChildren<T>(includeInactive); }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return gameObject.GetComponentsInChildren<T>(includeInactive); }
    }

    public class Behaviour : Component
    {
        internal bool _enabled = true;
        internal bool _awoken;
        internal bool _started;
        internal Action _update, _onGUI, _onPostRender;

        public bool enabled
        {
            get { return _enabled; }
            set
            {
                if (_enabled == value) return;
                _enabled = value;
                if (_awoken && gameObject.activeInHierarchy)
                    Player.Send(this, value ? "OnEnable" : "OnDisable");
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine) { return Player.StartCoroutine(this, routine); }
        public void StopCoroutine(Coroutine routine) { routine._done = true; }
    }

    public class Transform : Component
    {
        internal readonly List<Transform> _children = new List<Transform>();
        private Transform _parent;
        private Vector3 _localPosition;
        private Quaternion _localRotation = Quaternion.identity;
        private Vector3 _localScale = Vector3.one;
        // As in Unity, the euler angles last set are kept and read back; the rotation follows from
        // them when it is needed.
        private Vector3 _localEuler;
        private bool _hasEuler, _rotationStale;

        public Vector3 localPosition { get { return _localPosition; } set { _localPosition = value; } }
        public Vector3 localScale { get { return _localScale; } set { _localScale = value; } }

        public Quaternion localRotation
        {
            get
            {
                if (_rotationStale) { _localRotation = Quaternion.Euler(_localEuler); _rotationStale = false; }
                return _localRotation;
            }
            set { _localRotation = value; _hasEuler = _rotationStale = false; }
        }

        public Vector3 localEulerAngles
        {
            get { return _hasEuler ? _localEuler : _localRotation.eulerAngles; }
            set { _localEuler = value; _hasEuler = _rotationStale = true; }
        }

        public Quaternion rotation
        {
            get { return _parent == null ? localRotation : _parent.rotation * localRotation; }
            set { localRotation = _parent == null ? value : _parent.rotation.inverse * value; }
        }

        public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }

        public Vector3 position
        {
            get { return _parent == null ? _localPosition : _parent.TransformPoint(_localPosition); }
            set { _localPosition = _parent == null ? value : _parent.InverseTransformPoint(value); }
        }

        internal Vector3 lossyScale
        {
            get { return _parent == null ? _localScale : Vector3.Scale(_parent.lossyScale, _localScale); }
        }

        public Vector3 forward { get { return rotation * Vector3.forward; } }

        public Transform parent
        {
            get { return _parent; }
            set { SetParent(value, true); }
        }

        public void SetParent(Transform newParent, bool worldPositionStays)
        {
            Vector3 worldPosition = position, scale = lossyScale;
            Quaternion worldRotation = rotation;
            if (_parent != null) _parent._children.Remove(this);
            else Player.RemoveRoot(gameObject);
            _parent = newParent;
            if (_parent != null) _parent._children.Add(this);
            else Player.AddRoot(gameObject);
            if (worldPositionStays)
            {
                position = worldPosition;
                rotation = worldRotation;
                Vector3 parentScale = _parent == null ? Vector3.one : _parent.lossyScale;
                _localScale = new Vector3(Divide(scale.x, parentScale.x), Divide(scale.y, parentScale.y), Divide(scale.z, parentScale.z));
            }
        }

        private static float Divide(float a, float b) { return b == 0 ? a : a / b; }

        internal Vector3 TransformPoint(Vector3 local) { return position + rotation * Vector3.Scale(lossyScale, local); }

        public Vector3 InverseTransformPoint(Vector3 world)
        {
            return InverseTransformDirection(world - position);
        }

        /// <summary>Undoes rotation and scale; a zero scale axis maps to zero.</summary>
        internal Vector3 InverseTransformDirection(Vector3 world)
        {
            // Unlike Unity's InverseTransformDirection, which undoes only rotation and ignores
            // scale, this also divides by the scale; InverseTransformPoint and the position setter
            // rely on that.
            Vector3 v = rotation.inverse * world, s = lossyScale;
            return new Vector3(s.x == 0 ? 0 : v.x / s.x, s.y == 0 ? 0 : v.y / s.y, s.z == 0 ? 0 : v.z / s.z);
        }

        public void LookAt(Transform target)
        {
            Vector3 direction = target.position - position;
            if (direction.sqrMagnitude > 0) rotation = Quaternion.LookRotation(direction);
        }
    }

    /// <summary>A UI transform: the anchored position is the local x and y, the rect centred on it.</summary>
    public class RectTransform : Transform
    {
        public Vector2 sizeDelta = new Vector2(100, 100);

        public Vector2 anchoredPosition
        {
            get { return localPosition; }
            set { localPosition = new Vector3(value.x, value.y, localPosition.z); }
        }

        public Rect rect { get { return new Rect(-sizeDelta.x / 2, -sizeDelta.y / 2, sizeDelta.x, sizeDelta.y); } }
    }

    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float _seconds;
        public WaitForSeconds(float seconds) { _seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour _owner;
        internal IEnumerator _routine;
        internal object _wait;
        internal int _frame;
        internal float _until;
        internal bool _done;
    }

    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get { return Player.FrameTime; } }
        /// <summary>
        /// A fixed value with no setter; Unity's default is also 0.02, but there it can be changed.
        /// </summary>
        public static float fixedDeltaTime { get { return 0.02f; } }
        public static int frameCount { get; internal set; }
        public static float timeSinceLevelLoad { get { return time - Player.LevelLoadTime; } }
    }
}
