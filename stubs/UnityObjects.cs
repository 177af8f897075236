// Stand-in for the Unity engine (headless): objects, components, the transform hierarchy and the
// MonoBehaviour lifecycle, run by Engine on simulated time.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public enum SendMessageOptions
    {
        DontRequireReceiver
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class HideInInspector : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class RequireComponent : Attribute
    {
        /// <summary>
        /// The type is dropped, so AddComponent here never adds the required component first, as
        /// Unity does.
        /// </summary>
        public RequireComponent(Type type)
        {
        }
    }

    /// <summary>
    /// A destroyed object equals null and is false as a bool, as in Unity.
    /// </summary>
    public class Object
    {
        private string m_name = "";
        internal bool m_destroyed;

        public virtual string name
        {
            get { return m_name; }
            set { m_name = value; }
        }

        public static implicit operator bool(Object o)
        {
            return !(o is null) && !o.m_destroyed;
        }

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = !a;
            bool bNull = !b;
            if (aNull || bNull)
            {
                return aNull && bNull;
            }
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public override bool Equals(object other)
        {
            return other is Object o ? this == o : (other == null && !this);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        /// <summary>
        /// Unlike Unity, destruction happens at once, with OnDisable and OnDestroy run on the spot,
        /// rather than after the current Update loop; and only a GameObject can be passed, since a
        /// component, which Unity would remove on its own, fails the cast.
        /// </summary>
        public static void Destroy(Object obj)
        {
            ((GameObject)obj).DestroyTree();
        }

        public static void DontDestroyOnLoad(Object obj)
        {
            var go = obj as GameObject ?? (obj as Component)?.gameObject;
            go.transform.root.gameObject.m_keptOnLoad = true;
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            return FindObjectsOfType<T>().FirstOrDefault();
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            return Engine.s_objects.Where(x => x.activeInHierarchy).SelectMany(x => x.m_components).OfType<T>().ToArray();
        }
    }

    public class GameObject : Object
    {
        internal readonly List<Component> m_components = new List<Component>();
        internal bool m_keptOnLoad;
        private bool m_activeSelf = true;

        /// <summary>
        /// A UI object asks for typeof(RectTransform), as in Unity.
        /// </summary>
        public GameObject(string name = "GameObject", params Type[] components)
        {
            this.name = name;
            // Only RectTransform is looked for; any other type in components is not added, whereas
            // Unity adds every listed component.
            var transform = components.Contains(typeof(RectTransform)) ? new RectTransform() : new Transform();
            transform.m_gameObject = this;
            m_components.Add(transform);
            Engine.s_objects.Add(this);
        }

        public Transform transform { get { return (Transform)m_components[0]; } }

        public GameObject gameObject { get { return this; } }

        /// <summary>
        /// Any string is kept as a tag here; Unity throws when a tag not defined in the project is
        /// set.
        /// </summary>
        public string tag { get; set; } = "Untagged";

        public int layer { get; set; }

        public bool activeSelf { get { return m_activeSelf; } }

        public bool activeInHierarchy
        {
            get
            {
                var parent = transform.parent;
                return m_activeSelf && !m_destroyed && (parent is null || parent.gameObject.activeInHierarchy);
            }
        }

        public void SetActive(bool value)
        {
            if (m_activeSelf != value)
            {
                Engine.ChangeActive(this, () => m_activeSelf = value);
            }
        }

        public bool CompareTag(string tag)
        {
            return this.tag == tag;
        }

        public T AddComponent<T>() where T : Component
        {
            var component = Activator.CreateInstance<T>();
            component.m_gameObject = this;
            m_components.Add(component);
            Engine.Added(component);
            return component;
        }

        public T GetComponent<T>()
        {
            foreach (var c in m_components)
            {
                if (c is T t)
                {
                    return t;
                }
            }
            return default(T);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var found = new List<T>();
            if (includeInactive || activeInHierarchy)
            {
                found.AddRange(m_components.OfType<T>());
                foreach (var child in transform.m_children)
                {
                    found.AddRange(child.gameObject.GetComponentsInChildren<T>(includeInactive));
                }
            }
            return found.ToArray();
        }

        public void SendMessage(string methodName, SendMessageOptions options)
        {
            Send(methodName, null, false);
        }

        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            Send(methodName, value, true);
        }

        /// <summary>
        /// Reaches every component with the method, private ones too; a value goes to a
        /// one-parameter method, else a parameterless one is called.
        /// </summary>
        private void Send(string methodName, object value, bool hasValue)
        {
            foreach (var c in m_components.ToList())
            {
                var method = (hasValue ? Engine.FindMethod(c.GetType(), methodName, 1) : null) ?? Engine.FindMethod(c.GetType(), methodName, 0);
                if (method != null)
                {
                    Engine.Call(c, method, method.GetParameters().Length == 1 ? new[] { value } : null);
                }
            }
        }

        internal void DestroyTree()
        {
            if (m_destroyed)
            {
                return;
            }
            bool active = activeInHierarchy;
            foreach (var child in transform.m_children.ToList())
            {
                child.gameObject.DestroyTree();
            }
            foreach (var c in m_components.OfType<MonoBehaviour>().ToList())
            {
                Engine.Retire(c, active);
            }
            transform.parent?.m_children.Remove(transform);
            foreach (var c in m_components)
            {
                c.m_destroyed = true;
            }
            m_destroyed = true;
            Engine.s_objects.Remove(this);
        }
    }

    public class MissingReferenceException : Exception
    {
        public MissingReferenceException(string message) : base(message)
        {
        }
    }

    public class Component : Object
    {
        internal GameObject m_gameObject;

        public GameObject gameObject { get { return m_gameObject; } }

        // As in Unity, a destroyed component's transform can no longer be read.
        public Transform transform
        {
            get
            {
                if (m_destroyed)
                {
                    throw new MissingReferenceException(GetType().Name + " has been destroyed");
                }
                return m_gameObject.transform;
            }
        }

        public override string name
        {
            get { return m_gameObject.name; }
            set { m_gameObject.name = value; }
        }

        public bool CompareTag(string tag)
        {
            return m_gameObject.CompareTag(tag);
        }

        public T GetComponent<T>()
        {
            return m_gameObject.GetComponent<T>();
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            return m_gameObject.GetComponentsInChildren<T>(includeInactive);
        }
    }

    public class Behaviour : Component
    {
        private bool m_enabled = true;

        public bool enabled
        {
            get { return m_enabled; }
            set
            {
                if (m_enabled != value)
                {
                    m_enabled = value;
                    OnEnabledChanged();
                }
            }
        }

        internal virtual void OnEnabledChanged()
        {
        }
    }

    public class Transform : Component
    {
        internal readonly List<Transform> m_children = new List<Transform>();
        private Transform m_parent;
        private Vector3 m_localPosition;
        private Quaternion m_localRotation = Quaternion.identity;

        public Vector3 localPosition
        {
            get { return m_localPosition; }
            set { m_localPosition = value; }
        }

        public Vector3 localScale { get; set; } = Vector3.one;

        public Transform parent { get { return m_parent; } }

        public Transform root { get { return m_parent is null ? this : m_parent.root; } }

        public Vector3 position
        {
            get { return m_parent is null ? m_localPosition : m_parent.TransformPoint(m_localPosition); }
            set { m_localPosition = m_parent is null ? value : m_parent.InverseTransformPoint(value); }
        }

        public Quaternion rotation
        {
            get { return m_parent is null ? m_localRotation : m_parent.rotation * m_localRotation; }
            set { m_localRotation = m_parent is null ? value : Quaternion.Inverse(m_parent.rotation) * value; }
        }

        public Vector3 up { get { return rotation * Vector3.up; } }

        public Vector3 right { get { return rotation * Vector3.right; } }

        public int childCount { get { return m_children.Count; } }

        public Vector3 TransformPoint(Vector3 point)
        {
            var p = m_localRotation * Vector3.Scale(localScale, point) + m_localPosition;
            return m_parent is null ? p : m_parent.TransformPoint(p);
        }

        public Vector3 InverseTransformPoint(Vector3 point)
        {
            var p = Quaternion.Inverse(m_localRotation) * ((m_parent is null ? point : m_parent.InverseTransformPoint(point)) - m_localPosition);
            var s = localScale;
            return new Vector3(s.x == 0 ? 0 : p.x / s.x, s.y == 0 ? 0 : p.y / s.y, s.z == 0 ? 0 : p.z / s.z);
        }

        /// <summary>
        /// Keeps the world position and rotation, as Unity's default does.
        /// </summary>
        public void SetParent(Transform parent)
        {
            var worldPosition = position;
            var worldRotation = rotation;
            Engine.ChangeActive(gameObject, () =>
            {
                m_parent?.m_children.Remove(this);
                m_parent = parent;
                parent?.m_children.Add(this);
            });
            position = worldPosition;
            rotation = worldRotation;
        }

        public Transform GetChild(int index)
        {
            return m_children[index];
        }

        public int GetSiblingIndex()
        {
            // A root object reads 0 here; Unity gives its place among the scene's root objects.
            return m_parent is null ? 0 : m_parent.m_children.IndexOf(this);
        }

        public Transform Find(string name)
        {
            // Only direct children are matched, by whole name; a path such as "a/b", which Unity's
            // Find follows down the hierarchy, finds nothing here.
            return m_children.FirstOrDefault(x => x.name == name);
        }
    }

    /// <summary>
    /// anchoredPosition is the local position's x and y.
    /// </summary>
    public class RectTransform : Transform
    {
        public Vector2 anchoredPosition
        {
            // Anchors and pivot play no part here, whereas in Unity anchoredPosition is measured
            // from the anchor reference point.
            get { return localPosition; }
            set { localPosition = new Vector3(value.x, value.y, localPosition.z); }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool m_awakened;
        internal bool m_started;
        internal readonly List<Coroutine> m_coroutines = new List<Coroutine>();
        internal readonly List<Engine.PendingInvoke> m_invokes = new List<Engine.PendingInvoke>();
        internal Action m_fixedUpdate;
        internal Action m_update;
        internal Action m_lateUpdate;

        internal override void OnEnabledChanged()
        {
            if (m_awakened && gameObject.activeInHierarchy)
            {
                Engine.Message(this, enabled ? "OnEnable" : "OnDisable");
            }
        }

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            return Engine.StartCoroutine(this, routine, null);
        }

        public Coroutine StartCoroutine(string methodName)
        {
            // A name with no parameterless method leaves method null and ends in a
            // NullReferenceException, where Unity logs that the coroutine could not be started.
            var method = Engine.FindMethod(GetType(), methodName, 0);
            return Engine.StartCoroutine(this, (IEnumerator)method.Invoke(this, null), methodName);
        }

        public void StopCoroutine(Coroutine routine)
        {
            Engine.StopCoroutines(this, x => x == routine);
        }

        public void StopCoroutine(IEnumerator routine)
        {
            Engine.StopCoroutines(this, x => x.m_routine == routine);
        }

        public void StopCoroutine(string methodName)
        {
            Engine.StopCoroutines(this, x => x.m_methodName == methodName);
        }

        public void Invoke(string methodName, float time)
        {
            InvokeRepeating(methodName, time, 0f);
        }

        public void InvokeRepeating(string methodName, float time, float repeatRate)
        {
            m_invokes.Add(new Engine.PendingInvoke
            {
                method = Engine.FindMethod(GetType(), methodName, 0),
                due = Time.time + time,
                rate = repeatRate,
                frame = Time.frameCount
            });
        }
    }

    public class YieldInstruction
    {
    }

    public class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_seconds;

        public WaitForSeconds(float seconds)
        {
            m_seconds = seconds;
        }
    }

    public class WaitForEndOfFrame : YieldInstruction
    {
    }

    public abstract class CustomYieldInstruction
    {
        public abstract bool keepWaiting { get; }
    }

    public class Coroutine : YieldInstruction
    {
        internal MonoBehaviour m_owner;
        internal IEnumerator m_routine;
        internal string m_methodName;
        internal object m_wait;
        internal float m_resumeAt;
        internal int m_frame;
        internal bool m_done;
    }

    /// <summary>
    /// The engine's loop, driven by the host: one Step is one frame of simulated time.
    /// </summary>
    public static class Engine
    {
        internal class PendingInvoke
        {
            public MethodInfo method;
            public float due;
            public float rate;
            public int frame;
        }

        private const float Epsilon = 1e-4f;

        internal static readonly List<GameObject> s_objects = new List<GameObject>();
        private static readonly List<MonoBehaviour> s_behaviours = new List<MonoBehaviour>();
        private static readonly Dictionary<(Type, string, int), MethodInfo> s_methods = new Dictionary<(Type, string, int), MethodInfo>();
        private static readonly Dictionary<string, Action> s_scenes = new Dictionary<string, Action>();
        private static List<Component> s_pending = new List<Component>();
        private static int s_building;
        private static string s_sceneToLoad;
        internal static AsyncOperation s_asyncLoad;
        internal static string s_activeScene = "";

        public static void RegisterScene(string name, Action build)
        {
            s_scenes[name] = build;
        }

        /// <summary>
        /// Objects made while build runs get Awake and OnEnable only after it returns, in creation
        /// order.
        /// </summary>
        public static void Build(Action build)
        {
            s_building++;
            try
            {
                build();
            }
            finally
            {
                s_building--;
            }
            if (s_building == 0)
            {
                var pending = s_pending;
                s_pending = new List<Component>();
                foreach (var c in pending.OfType<MonoBehaviour>())
                {
                    if (!c.m_destroyed && !c.m_awakened && c.gameObject.activeInHierarchy)
                    {
                        Awaken(c);
                    }
                }
            }
        }

        public static void Step()
        {
            Time.frameCount++;
            Time.time = Time.frameCount * Time.deltaTime;

            foreach (var mb in Live())
            {
                if (!mb.m_started && mb.m_awakened && mb.enabled && mb.gameObject.activeInHierarchy)
                {
                    mb.m_started = true;
                    var method = FindMethod(mb.GetType(), "Start", 0);
                    if (method != null && Call(mb, method, null) is IEnumerator routine)
                    {
                        StartCoroutine(mb, routine, null);
                    }
                }
            }

            // Each Step runs FixedUpdate and the physics step exactly once, whereas Unity runs
            // them as many times per frame as whole fixed timesteps have passed, possibly none.
            Run(x => x.m_fixedUpdate);
            Physics2D.Step();
            Run(x => x.m_update);
            foreach (var mb in Live().Where(x => x.gameObject.activeInHierarchy))
            {
                ResumeCoroutines(mb, false);
                RunInvokes(mb);
            }
            Run(x => x.m_lateUpdate);
            foreach (var mb in Live().Where(x => x.gameObject.activeInHierarchy))
            {
                ResumeCoroutines(mb, true);
            }

            if (s_asyncLoad != null && s_asyncLoad.allowSceneActivation)
            {
                s_sceneToLoad = s_asyncLoad.m_sceneName;
            }
            if (s_sceneToLoad != null)
            {
                LoadNow(s_sceneToLoad);
            }
        }

        public static void Run(float seconds)
        {
            int frames = (int)Math.Round(seconds / Time.deltaTime);
            for (int i = 0; i < frames && !Application.quitRequested; i++)
            {
                Step();
            }
        }

        public static void SetLayer(int layer, string name)
        {
            LayerMask.s_names[layer] = name;
        }

        /// <summary>
        /// Drops everything for a fresh start (tests): no callbacks run.
        /// </summary>
        public static void Reset()
        {
            foreach (var go in s_objects)
            {
                go.m_destroyed = true;
                go.m_components.ForEach(x => x.m_destroyed = true);
            }
            s_objects.Clear();
            s_behaviours.Clear();
            s_pending.Clear();
            s_scenes.Clear();
            s_sceneToLoad = null;
            s_asyncLoad = null;
            s_activeScene = "";
            Physics2D.Clear();
            AstarPath.Clear();
            LayerMask.s_names.Clear();
            Time.frameCount = 0;
            Time.time = 0f;
            PlayerPrefs.s_values.Clear();
            Input.s_keys = new FrameValues<int>();
            Resources.s_assets.Clear();
            Application.quitRequested = false;
            Random.Reseed();
        }

        internal static void LoadScene(string name)
        {
            s_sceneToLoad = name;
        }

        private static void LoadNow(string name)
        {
            s_sceneToLoad = null;
            s_asyncLoad = null;
            foreach (var go in s_objects.Where(x => x.transform.parent is null && !x.m_keptOnLoad).ToList())
            {
                go.DestroyTree();
            }
            Console.WriteLine("[scene] " + name);
            s_activeScene = name;
            Build(s_scenes[name]);
        }

        private static List<MonoBehaviour> Live()
        {
            return s_behaviours.ToList();
        }

        private static void Run(Func<MonoBehaviour, Action> pick)
        {
            foreach (var mb in Live())
            {
                var action = pick(mb);
                if (action != null && mb.m_started && !mb.m_destroyed && mb.enabled && mb.gameObject.activeInHierarchy)
                {
                    try
                    {
                        action();
                    }
                    catch (Exception e)
                    {
                        Console.WriteLine("[exception] " + e);
                    }
                }
            }
        }

        internal static void Added(Component c)
        {
            if (c is Collider2D collider)
            {
                Physics2D.s_colliders.Add(collider);
            }
            else if (c is Rigidbody2D body)
            {
                Physics2D.s_bodies.Add(body);
            }
            if (!(c is MonoBehaviour mb))
            {
                return;
            }
            mb.m_fixedUpdate = Callback(mb, "FixedUpdate");
            mb.m_update = Callback(mb, "Update");
            mb.m_lateUpdate = Callback(mb, "LateUpdate");
            s_behaviours.Add(mb);
            if (s_building > 0)
            {
                s_pending.Add(mb);
            }
            else if (mb.gameObject.activeInHierarchy)
            {
                Awaken(mb);
            }
        }

        private static Action Callback(MonoBehaviour mb, string name)
        {
            var method = FindMethod(mb.GetType(), name, 0);
            return method == null ? null : (Action)Delegate.CreateDelegate(typeof(Action), mb, method);
        }

        private static void Awaken(MonoBehaviour mb)
        {
            mb.m_awakened = true;
            Message(mb, "Awake");
            if (mb.enabled && !mb.m_destroyed && mb.gameObject.activeInHierarchy)
            {
                Message(mb, "OnEnable");
            }
        }

        /// <summary>
        /// Runs a change of active state or parent, then sends OnEnable/OnDisable (and a first Awake)
        /// to every object under go whose activeInHierarchy it changed.
        /// </summary>
        internal static void ChangeActive(GameObject go, Action change)
        {
            var tree = go.GetComponentsInChildren<Transform>(true).Select(x => x.gameObject).ToList();
            var before = tree.Select(x => x.activeInHierarchy).ToList();
            change();
            for (int i = 0; i < tree.Count; i++)
            {
                bool now = tree[i].activeInHierarchy;
                if (now == before[i])
                {
                    continue;
                }
                foreach (var mb in tree[i].m_components.OfType<MonoBehaviour>().ToList())
                {
                    if (!now)
                    {
                        mb.m_coroutines.Clear();
                        mb.m_invokes.Clear();
                    }
                    if (now && !mb.m_awakened)
                    {
                        if (s_building == 0)
                        {
                            Awaken(mb);
                        }
                        else if (!s_pending.Contains(mb))
                        {
                            s_pending.Add(mb);
                        }
                    }
                    else if (mb.m_awakened && mb.enabled)
                    {
                        Message(mb, now ? "OnEnable" : "OnDisable");
                    }
                }
            }
        }

        /// <summary>
        /// OnDisable and OnDestroy for a behaviour being destroyed.
        /// </summary>
        internal static void Retire(MonoBehaviour mb, bool active)
        {
            if (mb.m_awakened)
            {
                if (active && mb.enabled)
                {
                    Message(mb, "OnDisable");
                }
                Message(mb, "OnDestroy");
            }
            mb.m_coroutines.Clear();
            mb.m_invokes.Clear();
            s_behaviours.Remove(mb);
        }

        internal static MethodInfo FindMethod(Type type, string name, int parameterCount)
        {
            var key = (type, name, parameterCount);
            if (!s_methods.TryGetValue(key, out var method))
            {
                for (var t = type; method == null && t != null && t != typeof(Object); t = t.BaseType)
                {
                    method = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(x => x.Name == name && x.GetParameters().Length == parameterCount);
                }
                s_methods[key] = method;
            }
            return method;
        }

        internal static void Message(MonoBehaviour mb, string name)
        {
            var method = FindMethod(mb.GetType(), name, 0);
            if (method != null)
            {
                Call(mb, method, null);
            }
        }

        /// <summary>
        /// As in Unity, an exception in one script is logged and the frame goes on.
        /// </summary>
        internal static object Call(object target, MethodInfo method, object[] args)
        {
            try
            {
                return method.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                Console.WriteLine("[exception] " + e.InnerException);
                return null;
            }
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            var co = new Coroutine { m_owner = owner, m_routine = routine, m_methodName = methodName };
            owner.m_coroutines.Add(co);
            Advance(co);
            return co;
        }

        internal static void StopCoroutines(MonoBehaviour owner, Func<Coroutine, bool> match)
        {
            foreach (var co in owner.m_coroutines.Where(match).ToList())
            {
                co.m_done = true;
                owner.m_coroutines.Remove(co);
            }
        }

        private static void Advance(Coroutine co)
        {
            co.m_frame = Time.frameCount;
            bool more;
            try
            {
                more = co.m_routine.MoveNext();
            }
            catch (Exception e)
            {
                Console.WriteLine("[exception] " + e);
                more = false;
            }
            if (co.m_done)
            {
                return;
            }
            if (more)
            {
                co.m_wait = co.m_routine.Current;
                if (co.m_wait is WaitForSeconds wait)
                {
                    co.m_resumeAt = Time.time + wait.m_seconds;
                }
                return;
            }
            co.m_done = true;
            co.m_owner.m_coroutines.Remove(co);
        }

        private static void ResumeCoroutines(MonoBehaviour mb, bool endOfFrame)
        {
            foreach (var co in mb.m_coroutines.ToList())
            {
                if (co.m_done || !mb.gameObject.activeInHierarchy || (co.m_wait is WaitForEndOfFrame) != endOfFrame)
                {
                    continue;
                }
                bool ready = endOfFrame || (co.m_frame < Time.frameCount && (co.m_wait switch
                {
                    WaitForSeconds _ => Time.time >= co.m_resumeAt - Epsilon,
                    CustomYieldInstruction custom => !custom.keepWaiting,
                    _ => true
                }));
                if (ready)
                {
                    Advance(co);
                }
            }
        }

        private static void RunInvokes(MonoBehaviour mb)
        {
            foreach (var invoke in mb.m_invokes.ToList())
            {
                if (invoke.frame >= Time.frameCount || Time.time < invoke.due - Epsilon || !mb.m_invokes.Contains(invoke))
                {
                    continue;
                }
                if (invoke.rate > 0f)
                {
                    invoke.due += invoke.rate;
                }
                else
                {
                    mb.m_invokes.Remove(invoke);
                }
                Call(mb, invoke.method, null);
            }
        }
    }
}
