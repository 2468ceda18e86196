// Stand-in for the Unity engine (headless, not Unity's code).
// Object model: Object, GameObject, Component, Behaviour, MonoBehaviour, Transform, RectTransform,
// ScriptableObject, yield instructions, Time and Debug.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    [Flags]
    public enum HideFlags { None = 0, HideInHierarchy = 1, HideInInspector = 2, DontSaveInEditor = 4, NotEditable = 8, DontSaveInBuild = 16, DontUnloadUnusedAsset = 32, DontSave = 52, HideAndDontSave = 61 }

    /// <summary>Marks stand-in bookkeeping fields that Instantiate must not copy.</summary>
    [AttributeUsage(AttributeTargets.Field)]
    internal sealed class NoCloneAttribute : Attribute { }

    public class Object
    {
        static int s_nextId;
        [NoClone] internal int m_id;
        [NoClone] internal bool m_destroyed;
        [NoClone] internal bool m_destroyPending;
        [NoClone] string m_name;

        public Object() { m_id = ++s_nextId; }

        internal void InitObject() { if (m_id == 0) m_id = ++s_nextId; }

        public string name { get { return GetName(); } set { SetName(value); } }
        internal virtual string GetName() { return m_name; }
        internal virtual void SetName(string value) { m_name = value; }

        public HideFlags hideFlags { get; set; }

        public int GetInstanceID() { InitObject(); return m_id; }

        internal static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.m_destroyed; }

        public static bool operator ==(Object a, Object b)
        {
            bool an = IsNull(a), bn = IsNull(b);
            if (an || bn) return an && bn;
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public static implicit operator bool(Object exists) { return !IsNull(exists); }

        public override bool Equals(object other)
        {
            Object o = other as Object;
            if (o is null) return other == null && m_destroyed;
            return this == o;
        }
        public override int GetHashCode() { return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this); }
        public override string ToString() { return m_destroyed ? "null" : name + " (" + GetType().FullName + ")"; }

        public static Object Instantiate(Object original) { return Cloner.Instantiate(original); }
        public static T Instantiate<T>(T original) where T : Object { return (T)Cloner.Instantiate(original); }
        public static void Destroy(Object obj) { PlayerLoop.QueueDestroy(obj); }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (!IsNull(go)) go.transform.root.gameObject.m_dontDestroy = true;
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            var result = new List<T>();
            foreach (GameObject go in PlayerLoop.LiveObjects())
            {
                if (!go.activeInHierarchy) continue;
                if (go is T g) result.Add(g);
                foreach (Component c in go.m_components)
                    if (c is T t && !c.m_destroyed) result.Add(t);
            }
            return result.ToArray();
        }
    }

    public class Component : Object
    {
        [ThreadStatic] internal static GameObject s_pendingOwner;
        [NoClone] internal GameObject m_go;

        public Component() { m_go = s_pendingOwner; }

        public GameObject gameObject { get { return m_go; } }
        public Transform transform { get { return m_go?.transform; } }

        internal override string GetName() { return m_go != null ? m_go.name : base.GetName(); }
        internal override void SetName(string value) { if (m_go != null) m_go.name = value; else base.SetName(value); }

        public T GetComponent<T>() { return m_go.GetComponent<T>(); }
        public Component GetComponent(Type type) { return m_go.GetComponent(type); }
        public T[] GetComponents<T>() { return m_go.GetComponents<T>(); }
        public T GetComponentInChildren<T>() { return m_go.GetComponentInChildren<T>(); }
        public T[] GetComponentsInChildren<T>() { return m_go.GetComponentsInChildren<T>(false); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) { return m_go.GetComponentsInChildren<T>(includeInactive); }
    }

    public class Behaviour : Component
    {
        internal bool m_enabled = true;

        public bool enabled
        {
            get { return m_enabled; }
            set
            {
                if (m_enabled == value) return;
                m_enabled = value;
                if (this is MonoBehaviour mb) PlayerLoop.EnabledChanged(mb);
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        [NoClone] internal bool m_awoken, m_started, m_enableSent, m_registered;
        [NoClone] internal PlayerLoop.Messages m_messages;

        public Coroutine StartCoroutine(IEnumerator routine) { return PlayerLoop.StartCoroutine(this, routine); }
        public void StopCoroutine(Coroutine routine) { PlayerLoop.StopCoroutine(this, routine); }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_components = new List<Component>();
        internal bool m_activeSelf = true;
        internal readonly bool m_asset;
        internal bool m_dontDestroy;
        readonly RectTransform m_transform;

        public GameObject() : this("New Game Object", false) { }
        public GameObject(string name) : this(name, false) { }
        public GameObject(string name, params Type[] components) : this(name, false)
        {
            foreach (Type t in components) AddComponent(t);
        }

        internal GameObject(string name, bool asset)
        {
            this.name = name;
            m_asset = asset;
            Component.s_pendingOwner = this;
            // Every GameObject gets a RectTransform here, so casting transform to RectTransform
            // always succeeds. Unity gives a plain Transform to objects not made for UI.
            try { m_transform = new RectTransform(); }
            finally { Component.s_pendingOwner = null; }
            m_transform.m_go = this;
            m_components.Add(m_transform);
            if (!asset) PlayerLoop.RegisterObject(this);
        }

        public Transform transform { get { return m_transform; } }
        public GameObject gameObject { get { return this; } }
        public int layer { get; set; }
        public bool activeSelf { get { return m_activeSelf; } }
        public bool activeInHierarchy { get { return !m_asset && !m_destroyed && ActiveChain; } }

        /// <summary>activeSelf of this object and all its parents (assets included).</summary>
        internal bool ActiveChain
        {
            get
            {
                for (Transform t = m_transform; t != null; t = t.m_parent)
                    if (!t.m_go.m_activeSelf) return false;
                return true;
            }
        }

        public void SetActive(bool value) { PlayerLoop.SetActive(this, value); }

        public T GetComponent<T>()
        {
            foreach (Component c in m_components) if (c is T t) return t;
            return default(T);
        }
        public Component GetComponent(Type type)
        {
            foreach (Component c in m_components) if (type.IsInstanceOfType(c)) return c;
            return null;
        }
        public T[] GetComponents<T>() { return m_components.OfType<T>().ToArray(); }

        public T GetComponentInChildren<T>()
        {
            foreach (GameObject go in Subtree(false))
                foreach (Component c in go.m_components) if (c is T t) return t;
            return default(T);
        }
        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            var list = new List<T>();
            foreach (GameObject go in Subtree(includeInactive))
                foreach (Component c in go.m_components) if (c is T t) list.Add(t);
            return list.ToArray();
        }

        /// <summary>This object and its descendants, depth first; inactive branches skipped unless asked.</summary>
        internal List<GameObject> Subtree(bool includeInactive)
        {
            var list = new List<GameObject>();
            if (includeInactive || ActiveChain) Collect(this, list, includeInactive);
            return list;
        }
        static void Collect(GameObject go, List<GameObject> list, bool includeInactive)
        {
            list.Add(go);
            foreach (Transform child in go.m_transform.m_children)
                if (includeInactive || child.m_go.m_activeSelf) Collect(child.m_go, list, includeInactive);
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        public Component AddComponent(Type componentType) { return PlayerLoop.AddComponent(this, componentType); }

        public static GameObject Find(string name)
        {
            if (name == null) return null;
            bool rooted = name.StartsWith("/");
            string[] segs = name.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
            if (segs.Length == 0) return null;
            foreach (GameObject go in PlayerLoop.LiveObjects())
            {
                if (go.name != segs[0] || !go.activeInHierarchy) continue;
                if (rooted && go.m_transform.m_parent != null) continue;
                Transform t = go.m_transform;
                for (int i = 1; i < segs.Length && t != null; i++) t = t.FindChildNamed(segs[i]);
                if (t != null && t.m_go.activeInHierarchy) return t.m_go;
            }
            return null;
        }
    }

    public class Transform : Component, IEnumerable
    {
        [NoClone] internal Transform m_parent;
        [NoClone] internal readonly List<Transform> m_children = new List<Transform>();
        internal Vector3 m_localPosition;
        internal Quaternion m_localRotation = Quaternion.identity;
        internal Vector3 m_localScale = Vector3.one;

        public Transform parent { get { return m_parent; } set { SetParent(value, true); } }
        public void SetParent(Transform parent) { SetParent(parent, true); }
        public void SetParent(Transform parent, bool worldPositionStays) { PlayerLoop.SetParent(this, parent, worldPositionStays); }

        public Vector3 localPosition { get { return m_localPosition; } set { m_localPosition = value; } }
        public Vector3 localScale { get { return m_localScale; } set { m_localScale = value; } }
        public Quaternion localRotation { get { return m_localRotation; } set { m_localRotation = value; } }

        /// <summary>World position: the sum of the local positions up the chain (no scale or rotation).</summary>
        public Vector3 position
        {
            get
            {
                Vector3 p = m_localPosition;
                for (Transform t = m_parent; t != null; t = t.m_parent) p = Add(p, t.m_localPosition);
                return p;
            }
            set
            {
                Vector3 pp = m_parent != null ? m_parent.position : Vector3.zero;
                m_localPosition = new Vector3(value.x - pp.x, value.y - pp.y, value.z - pp.z);
            }
        }

        public Quaternion rotation
        {
            get
            {
                Quaternion q = m_localRotation;
                for (Transform t = m_parent; t != null; t = t.m_parent) q = t.m_localRotation * q;
                return q;
            }
            // This stores the value as the local rotation and ignores the parents. Unity's setter
            // takes a world rotation and converts it through the parents' rotations.
            set { m_localRotation = value; }
        }

        public int childCount { get { return m_children.Count; } }
        public Transform GetChild(int index) { return m_children[index]; }

        public Transform root
        {
            get
            {
                Transform t = this;
                while (t.m_parent != null) t = t.m_parent;
                return t;
            }
        }

        /// <summary>
        /// This only adds this transform's world position. Unity also applies this transform's
        /// rotation and scale to the point.
        /// </summary>
        public Vector3 TransformPoint(Vector3 point) { return Add(position, point); }

        public void DetachChildren()
        {
            foreach (Transform child in m_children.ToArray()) child.SetParent(null, true);
        }

        /// <summary>Path "a/b/c" relative to this transform; inactive children are included.</summary>
        public Transform Find(string name)
        {
            if (name == null) throw new ArgumentNullException(nameof(name));
            Transform t = this;
            foreach (string seg in name.Split('/'))
            {
                if (seg.Length == 0) continue;
                t = t.FindChildNamed(seg);
                if (t == null) return null;
            }
            return t;
        }
        public Transform FindChild(string name) { return Find(name); }

        internal Transform FindChildNamed(string n)
        {
            foreach (Transform c in m_children) if (!c.m_destroyed && c.m_go.name == n) return c;
            return null;
        }

        public IEnumerator GetEnumerator() { return m_children.ToArray().GetEnumerator(); }

        static Vector3 Add(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
    }

    /// <summary>Stored values only; there is no layout. anchoredPosition is localPosition's x/y.</summary>
    public sealed class RectTransform : Transform
    {
        Vector2 m_sizeDelta = new Vector2(100f, 100f);
        Vector2 m_anchorMin = new Vector2(0.5f, 0.5f);
        Vector2 m_anchorMax = new Vector2(0.5f, 0.5f);
        Vector2 m_pivot = new Vector2(0.5f, 0.5f);

        public Vector2 sizeDelta { get { return m_sizeDelta; } set { m_sizeDelta = value; } }
        public Vector2 anchorMin { get { return m_anchorMin; } set { m_anchorMin = value; } }
        public Vector2 anchorMax { get { return m_anchorMax; } set { m_anchorMax = value; } }
        public Vector2 pivot { get { return m_pivot; } set { m_pivot = value; } }

        public Vector2 anchoredPosition
        {
            get { return new Vector2(m_localPosition.x, m_localPosition.y); }
            set { m_localPosition = new Vector3(value.x, value.y, m_localPosition.z); }
        }
        public Vector3 anchoredPosition3D { get { return m_localPosition; } set { m_localPosition = value; } }

        public Vector2 offsetMin
        {
            get { Vector2 a = anchoredPosition; return new Vector2(a.x - m_sizeDelta.x * m_pivot.x, a.y - m_sizeDelta.y * m_pivot.y); }
            set { SetOffsets(value, offsetMax); }
        }
        public Vector2 offsetMax
        {
            get { Vector2 a = anchoredPosition; return new Vector2(a.x + m_sizeDelta.x * (1f - m_pivot.x), a.y + m_sizeDelta.y * (1f - m_pivot.y)); }
            set { SetOffsets(offsetMin, value); }
        }
        void SetOffsets(Vector2 min, Vector2 max)
        {
            m_sizeDelta = new Vector2(max.x - min.x, max.y - min.y);
            anchoredPosition = new Vector2(min.x + m_sizeDelta.x * m_pivot.x, min.y + m_sizeDelta.y * m_pivot.y);
        }

        public Rect rect
        {
            // The rect comes from sizeDelta and pivot alone. In Unity, anchors that differ also
            // add their share of the parent's size.
            get { return new Rect(-m_pivot.x * m_sizeDelta.x, -m_pivot.y * m_sizeDelta.y, m_sizeDelta.x, m_sizeDelta.y); }
        }
    }

    public class ScriptableObject : Object
    {
    }

    public class YieldInstruction
    {
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour m_owner;
        internal readonly Stack<IEnumerator> m_stack = new Stack<IEnumerator>();
        internal bool m_done;
        internal object m_wait;
        internal int m_waitFrame;
        internal double m_resumeAt;
        internal List<Coroutine> m_waiters;
        internal Coroutine() { }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_seconds;
        public WaitForSeconds(float seconds) { m_seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    public class AsyncOperation : YieldInstruction
    {
        internal bool m_done = true;
        public bool isDone { get { return m_done; } }
        /// <summary>
        /// Progress is only ever 0 or 1 here, where Unity reports fractional progress while an
        /// operation runs.
        /// </summary>
        public float progress { get { return m_done ? 1f : 0f; } }
    }

    public static class Time
    {
        internal static double s_time, s_unscaledTime;
        internal static float s_deltaTime, s_unscaledDeltaTime;
        internal static bool s_inFixedUpdate;
        static float s_timeScale = 1f;

        public static float time { get { return (float)s_time; } }
        public static float deltaTime { get { return s_inFixedUpdate ? fixedDeltaTime : s_deltaTime; } }
        public static float unscaledDeltaTime { get { return s_unscaledDeltaTime; } }
        public static float timeScale { get { return s_timeScale; } set { s_timeScale = value < 0f ? 0f : value; } }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float realtimeSinceStartup { get { return (float)PlayerLoop.s_clock.Elapsed.TotalSeconds; } }
        public static int frameCount { get { return PlayerLoop.FrameCount; } }

        internal static void Reset()
        {
            s_time = s_unscaledTime = 0;
            s_deltaTime = s_unscaledDeltaTime = 0f;
            s_timeScale = 1f;
            fixedDeltaTime = 0.02f;
            s_inFixedUpdate = false;
        }
    }

    public enum LogType { Error = 0, Assert = 1, Warning = 2, Log = 3, Exception = 4 }

    /// <summary>
    /// This interface is empty in the stub. Unity's ILogger has logging members such as Log.
    /// </summary>
    public interface ILogger
    {
    }

    public static class Debug
    {
        sealed class ConsoleLogger : ILogger { }

        internal static Application.LogCallback s_callback;
        [ThreadStatic] static bool s_inCallback;

        public static bool developerConsoleVisible { get; set; }
        /// <summary>
        /// This is always false, where Unity returns true in the editor and in development builds.
        /// </summary>
        public static bool isDebugBuild { get { return false; } }
        public static ILogger logger { get; } = new ConsoleLogger();

        public static void Log(object message) { Write(LogType.Log, Text(message), ""); }
        public static void LogWarning(object message) { Write(LogType.Warning, Text(message), ""); }
        public static void LogError(object message) { Write(LogType.Error, Text(message), ""); }
        public static void LogErrorFormat(string format, params object[] args) { Write(LogType.Error, string.Format(format, args), ""); }
        public static void LogException(Exception exception)
        {
            if (exception == null) { Write(LogType.Exception, "Null", ""); return; }
            Write(LogType.Exception, exception.GetType().FullName + ": " + exception.Message, exception.StackTrace ?? "");
        }

        static string Text(object message) { return message == null ? "Null" : message.ToString(); }

        /// <summary>One console line, then the registered log callback.</summary>
        internal static void Write(LogType type, string condition, string stackTrace)
        {
            string line = condition ?? "";
            switch (type)
            {
                case LogType.Warning: line = "Warning: " + line; break;
                case LogType.Error: line = "Error: " + line; break;
                case LogType.Assert: line = "Assert: " + line; break;
                case LogType.Exception:
                    line = "Exception: " + line;
                    string frame = FirstFrame(stackTrace);
                    if (frame != null) line += " at " + frame;
                    break;
            }
            Console.Out.WriteLine(line.Replace("\r\n", " ").Replace('\n', ' ').Replace('\r', ' '));

            Application.LogCallback callback = s_callback;
            if (callback == null || s_inCallback) return;
            s_inCallback = true;
            try { callback(condition, stackTrace, type); }
            catch (Exception ex) { Console.Out.WriteLine("Exception: " + ex.GetType().FullName + ": " + ex.Message + " (in a log callback)"); }
            finally { s_inCallback = false; }
        }

        static string FirstFrame(string stackTrace)
        {
            if (string.IsNullOrEmpty(stackTrace)) return null;
            // The first frame outside the framework, so a failing List indexer names its caller.
            string[] frames = stackTrace.Split('\n').Select(f => f.Trim()).Where(f => f.Length > 0).ToArray();
            string first = frames.FirstOrDefault(f => !f.StartsWith("at System.")) ?? frames.FirstOrDefault();
            if (first != null && first.StartsWith("at ")) first = first.Substring(3);
            return string.IsNullOrEmpty(first) ? null : first;
        }
    }
}
