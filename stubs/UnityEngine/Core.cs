/*
 * Stand-in for Unity's engine core: Object, GameObject, Component, Transform, MonoBehaviour. It
 * keeps the GameObject tree of one global scene and wakes components as Unity does: Awake when a
 * component first becomes active in the hierarchy. Start, Update, coroutines, invokes and deferred
 * destroys run from Engine.Frame, which the host calls once a frame. No renderer.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        internal bool _destroyed;
        private string _name;

        public virtual string name { get { return _name; } set { _name = value; } }

        // A destroyed object compares equal to null, as in Unity.
        public static bool operator ==(Object a, Object b)
        {
            bool aNull = ReferenceEquals(a, null) || a._destroyed;
            bool bNull = ReferenceEquals(b, null) || b._destroyed;
            if (aNull || bNull)
                return aNull && bNull;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) { return !(a == b); }

        public static implicit operator bool(Object o) { return o != null; }

        public override bool Equals(object other) { return other is Object o ? this == o : (other == null && _destroyed); }

        public override int GetHashCode() { return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this); }

        /// <summary>
        /// Gives only the name; Unity's ToString adds the type in parentheses, as in "Cube
        /// (UnityEngine.GameObject)".
        /// </summary>
        public override string ToString() { return name; }

        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)Instantiate((Object)original);
        }

        public static Object Instantiate(Object original)
        {
            if (original is GameObject go)
                return Prefabs.Clone(go);
            if (original is Component c)
            {
                GameObject copy = Prefabs.Clone(c.gameObject);
                int index = c.gameObject._components.IndexOf(c);
                return copy._components[index];
            }
            Object clone = (Object)Activator.CreateInstance(original.GetType(), true);
            Prefabs.CopyFields(original, clone, new Dictionary<Object, Object>());
            clone.name = original.name + "(Clone)";
            return clone;
        }

        /// <summary>Destroyed at the end of the frame.</summary>
        public static void Destroy(Object obj)
        {
            if (!ReferenceEquals(obj, null) && !Engine._pendingDestroy.Contains(obj))
                Engine._pendingDestroy.Add(obj);
        }

        public static void DestroyImmediate(Object obj)
        {
            Engine.DestroyNow(obj);
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            return FindObjectsOfType<T>().FirstOrDefault();
        }

        /// <summary>Active objects of the scene only, as in Unity.</summary>
        public static T[] FindObjectsOfType<T>() where T : Object
        {
            List<T> found = new List<T>();
            foreach (GameObject root in Engine._roots.ToList())
                found.AddRange(root.GetComponentsInChildren<T>(false));
            return found.ToArray();
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> _components = new List<Component>();
        internal bool _active = true;
        internal bool _isAsset;

        public GameObject(string name) : this(name, false) { }

        internal GameObject(string name, bool isAsset)
        {
            this.name = name;
            _isAsset = isAsset;
            Attach(new Transform());
            if (!isAsset)
                Engine._roots.Add(this);
        }

        public Transform transform { get; private set; }

        public bool activeSelf { get { return _active; } }

        public bool activeInHierarchy
        {
            get
            {
                if (!_active || _isAsset || _destroyed)
                    return false;
                return transform.parent == null || transform.parent.gameObject.activeInHierarchy;
            }
        }

        internal void Attach(Component component)
        {
            component._gameObject = this;
            if (component is Transform t)
            {
                if (transform != null)
                {
                    t._parent = transform._parent;
                    t._children.AddRange(transform._children);
                    foreach (Transform child in t._children)
                        child._parent = t;
                    if (t._parent != null)
                        t._parent._children[t._parent._children.IndexOf(transform)] = t;
                    _components[_components.IndexOf(transform)] = t;
                }
                else
                {
                    _components.Add(t);
                }
                transform = t;
                return;
            }
            _components.Add(component);
        }

        public void SetActive(bool value)
        {
            if (_active == value)
                return;
            bool was = activeInHierarchy;
            _active = value;
            // Only Awake runs on activation in this stub. Unity also calls OnEnable each time an
            // object becomes active and OnDisable when it goes inactive; neither is ever called
            // here.
            if (!was && activeInHierarchy)
                Engine.Wake(this);
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type type)
        {
            // Only the first type of each RequireComponent is added in this stub. Unity also adds
            // the second and third types the attribute can name.
            foreach (RequireComponent required in type.GetCustomAttributes<RequireComponent>(true))
            {
                if (GetComponent(required.m_Type0) == null)
                    AddComponent(required.m_Type0);
            }
            Component component = (Component)Activator.CreateInstance(type, true);
            Attach(component);
            if (activeInHierarchy)
                Engine.WakeComponent(component);
            return component;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in _components)
            {
                if (c is T t && !c._destroyed)
                    return t;
            }
            return default(T);
        }

        public Component GetComponent(Type type)
        {
            return _components.FirstOrDefault(c => type.IsInstanceOfType(c) && !c._destroyed);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            List<T> found = new List<T>();
            Collect(found, includeInactive);
            return found.ToArray();
        }

        private void Collect<T>(List<T> found, bool includeInactive)
        {
            if (_destroyed || (!includeInactive && !activeInHierarchy))
                return;
            foreach (Component c in _components)
            {
                if (c is T t && !c._destroyed)
                    found.Add(t);
            }
            foreach (Transform child in transform._children.ToList())
                child.gameObject.Collect(found, includeInactive);
        }

        /// <summary>Calls the named method, private ones too, on every component that has it.</summary>
        public void SendMessage(string methodName)
        {
            // A method name that no component has is passed over in silence. Unity's SendMessage
            // by default logs an error that the message has no receiver.
            foreach (Component c in _components.ToList())
            {
                MethodInfo method = Engine.FindMethod(c.GetType(), methodName);
                if (method != null)
                    method.Invoke(c, null);
            }
        }
    }

    public class Component : Object
    {
        internal GameObject _gameObject;
        internal bool _awake;

        public GameObject gameObject { get { return _gameObject; } }

        public Transform transform { get { return _gameObject.transform; } }

        public override string name { get { return _gameObject.name; } set { _gameObject.name = value; } }

        public T GetComponent<T>() { return _gameObject.GetComponent<T>(); }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return _gameObject.GetComponentsInChildren<T>(includeInactive); }

        public void SendMessage(string methodName) { _gameObject.SendMessage(methodName); }

        internal virtual void OnEngineAwake() { }

        internal virtual void OnEngineUpdate() { }
    }

    /// <summary>
    /// Behaviour has no enabled flag in this stub, so a component can be turned off only with its
    /// GameObject, unlike Unity.
    /// </summary>
    public class Behaviour : Component
    {
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool _started;

        internal override void OnEngineAwake() { Engine.Call(this, "Awake"); }

        /// <summary>
        /// Update is the only per-frame message sent in this stub. Unity also sends FixedUpdate and
        /// LateUpdate, which are never called here.
        /// </summary>
        internal override void OnEngineUpdate() { Engine.Call(this, "Update"); }

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            Coroutine coroutine = new Coroutine(this, routine);
            coroutine.Step();
            return coroutine;
        }

        public void StopCoroutine(Coroutine routine)
        {
            routine._done = true;
        }

        public void InvokeRepeating(string methodName, float time, float repeatRate)
        {
            Engine._invokes.Add(new Engine.Invoke { owner = this, method = methodName, next = Time.time + time, rate = repeatRate });
        }
    }

    public class ScriptableObject : Object
    {
    }

    public class Transform : Component, IEnumerable
    {
        internal Transform _parent;
        internal readonly List<Transform> _children = new List<Transform>();
        [SerializeField]
        private Vector3 _localPosition;
        [SerializeField]
        private Quaternion _localRotation = Quaternion.identity;
        [SerializeField]
        private Vector3 _localScale = Vector3.one;

        public Vector3 localPosition { get { return _localPosition; } set { _localPosition = value; } }
        public Quaternion localRotation { get { return _localRotation; } set { _localRotation = value; } }
        public Vector3 localScale { get { return _localScale; } set { _localScale = value; } }

        /// <summary>World position: the parents' positions added up (no rotation or scale).</summary>
        public Vector3 position
        {
            get { return _parent == null ? _localPosition : _parent.position + _localPosition; }
            set { _localPosition = _parent == null ? value : value - _parent.position; }
        }

        public Transform parent { get { return _parent; } set { SetParent(value); } }

        public int childCount { get { return _children.Count; } }

        public Transform GetChild(int index) { return _children[index]; }

        public void SetParent(Transform newParent, bool worldPositionStays = true)
        {
            GameObject go = gameObject;
            bool was = go.activeInHierarchy;
            // Only the world position is kept when worldPositionStays is set. Unity keeps the
            // world rotation and scale as well.
            Vector3 world = position;
            if (_parent != null)
                _parent._children.Remove(this);
            else
                Engine._roots.Remove(go);
            _parent = newParent;
            if (_parent != null)
                _parent._children.Add(this);
            else if (!go._isAsset)
                Engine._roots.Add(go);
            if (worldPositionStays)
                position = world;
            if (!was && go.activeInHierarchy)
                Engine.Wake(go);
        }

        public IEnumerator GetEnumerator() { return _children.ToList().GetEnumerator(); }
    }

    public class RectTransform : Transform
    {
        [SerializeField]
        private Vector2 _sizeDelta;

        public Vector2 sizeDelta { get { return _sizeDelta; } set { _sizeDelta = value; } }

        /// <summary>
        /// The rect here starts at 0,0 and takes its size from sizeDelta. In Unity the rect is
        /// placed by the pivot (x is -pivot.x * width) and its size also depends on the anchors, so
        /// the two agree only when the anchors meet at a pivot of 0,0.
        /// </summary>
        public Rect rect { get { return new Rect(0, 0, _sizeDelta.x, _sizeDelta.y); } }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour _owner;
        private readonly Stack<IEnumerator> _stack = new Stack<IEnumerator>();
        internal object _waitingOn;
        internal int _frame;
        internal bool _done;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            _owner = owner;
            _stack.Push(routine);
        }

        /// <summary>Runs the routine to its next yield and files it where that yield waits.</summary>
        internal void Step()
        {
            if (_done)
                return;
            while (_stack.Count > 0)
            {
                // Activity is checked only when the coroutine is stepped. An object that goes
                // inactive and active again before its wait ends therefore resumes the routine,
                // whereas Unity stops every coroutine of an object as soon as it is deactivated.
                // Starting one on an inactive object also ends it silently here, where Unity logs
                // an error.
                if (_owner._destroyed || !_owner.gameObject.activeInHierarchy)
                {
                    _done = true;
                    return;
                }
                IEnumerator top = _stack.Peek();
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    _done = true;
                    return;
                }
                if (!more)
                {
                    _stack.Pop();
                    continue;
                }
                object current = top.Current;
                if (current is IEnumerator nested && !(current is CustomYieldInstruction))
                {
                    _stack.Push(nested);
                    continue;
                }
                _waitingOn = current;
                _frame = Time.frameCount;
                if (current is WaitForEndOfFrame)
                    Engine._endOfFrame.Add(this);
                else
                    Engine._coroutines.Add(this);
                return;
            }
            _done = true;
        }

        internal bool Ready()
        {
            switch (_waitingOn)
            {
                case Coroutine other: return other._done;
                case CustomYieldInstruction custom: return _frame < Time.frameCount && !custom.keepWaiting;
                case AsyncOperation operation: return operation.isDone;
                default: return _frame < Time.frameCount;
            }
        }
    }

    public class YieldInstruction
    {
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public void Reset() { }
    }

    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }
    }

    /// <summary>
    /// The host's entry: Frame advances one frame, Reset empties the scene for a new run.
    /// </summary>
    public static class Engine
    {
        internal class Invoke
        {
            public MonoBehaviour owner;
            public string method;
            public float next;
            public float rate;
        }

        internal static readonly List<GameObject> _roots = new List<GameObject>();
        internal static readonly List<Object> _pendingDestroy = new List<Object>();
        internal static List<Coroutine> _coroutines = new List<Coroutine>();
        internal static List<Coroutine> _endOfFrame = new List<Coroutine>();
        internal static readonly List<Invoke> _invokes = new List<Invoke>();
        private static readonly Dictionary<(Type, string), MethodInfo> _methods = new Dictionary<(Type, string), MethodInfo>();

        /// <summary>The root objects of the scene.</summary>
        public static GameObject[] roots { get { return _roots.ToArray(); } }

        public static void Reset()
        {
            foreach (GameObject root in _roots.ToList())
                DestroyNow(root);
            _roots.Clear();
            _pendingDestroy.Clear();
            _coroutines.Clear();
            _endOfFrame.Clear();
            _invokes.Clear();
            Time.time = 0;
            Time.frameCount = 0;
            Input.Clear();
            Resources.ClearCache();
        }

        public static void Frame(float deltaTime = 1f / 60f)
        {
            Time.deltaTime = deltaTime;
            Time.time += deltaTime;
            Time.frameCount++;
            Input.BeginFrame();

            List<Component> live = new List<Component>();
            foreach (GameObject root in _roots.ToList())
                live.AddRange(root.GetComponentsInChildren<Component>(false));
            foreach (Component c in live)
            {
                if (c is MonoBehaviour mb && !mb._started && Alive(c))
                {
                    mb._started = true;
                    Call(mb, "Start");
                }
            }
            foreach (Component c in live)
            {
                if (Alive(c))
                    c.OnEngineUpdate();
            }

            foreach (Invoke invoke in _invokes.ToList())
            {
                if (invoke.owner._destroyed)
                    _invokes.Remove(invoke);
                else if (invoke.owner.gameObject.activeInHierarchy && Time.time >= invoke.next)
                {
                    invoke.next += invoke.rate;
                    Call(invoke.owner, invoke.method);
                }
            }

            List<Coroutine> waiting = _coroutines;
            _coroutines = new List<Coroutine>();
            foreach (Coroutine coroutine in waiting)
            {
                if (coroutine.Ready())
                    coroutine.Step();
                else
                    _coroutines.Add(coroutine);
            }

            List<Coroutine> endOfFrame = _endOfFrame;
            _endOfFrame = new List<Coroutine>();
            foreach (Coroutine coroutine in endOfFrame)
                coroutine.Step();

            foreach (Object obj in _pendingDestroy.ToList())
                DestroyNow(obj);
            _pendingDestroy.Clear();
            Input.EndFrame();
        }

        private static bool Alive(Component c)
        {
            return !c._destroyed && c.gameObject.activeInHierarchy;
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj is GameObject go)
            {
                if (go.transform._parent != null)
                    go.transform._parent._children.Remove(go.transform);
                _roots.Remove(go);
                MarkDestroyed(go);
            }
            else if (obj is Component c)
            {
                // No OnDisable or OnDestroy message is sent on destroy in this stub, unlike Unity.
                c._gameObject._components.Remove(c);
                c._destroyed = true;
            }
            else if (!ReferenceEquals(obj, null))
            {
                obj._destroyed = true;
            }
        }

        private static void MarkDestroyed(GameObject go)
        {
            go._destroyed = true;
            foreach (Component c in go._components)
                c._destroyed = true;
            foreach (Transform child in go.transform._children)
                MarkDestroyed(child.gameObject);
        }

        /// <summary>Awakes, parents first, every component of a subtree that is now active.</summary>
        internal static void Wake(GameObject go)
        {
            if (!go.activeInHierarchy)
                return;
            foreach (Component c in go._components.ToList())
            {
                if (!go.activeInHierarchy)
                    return;
                WakeComponent(c);
            }
            foreach (Transform child in go.transform._children.ToList())
                Wake(child.gameObject);
        }

        internal static void WakeComponent(Component c)
        {
            if (c._destroyed || c._awake)
                return;
            c._awake = true;
            c.OnEngineAwake();
        }

        internal static MethodInfo FindMethod(Type type, string name)
        {
            if (_methods.TryGetValue((type, name), out MethodInfo found))
                return found;
            for (Type t = type; t != null && found == null; t = t.BaseType)
                found = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
            _methods[(type, name)] = found;
            return found;
        }

        internal static void Call(Component c, string name)
        {
            MethodInfo method = FindMethod(c.GetType(), name);
            if (method == null)
                return;
            try
            {
                // The return value is dropped, so a Start or other message written as an
                // IEnumerator never runs its body here. Unity runs such a Start as a coroutine.
                method.Invoke(c, null);
            }
            catch (TargetInvocationException e)
            {
                // As in Unity, an exception in a script is logged and the frame goes on.
                Debug.LogException(e.InnerException);
            }
        }
    }
}
