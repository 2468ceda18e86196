// Stand-in for the Unity engine (headless, not Unity's code).
// The frame loop (host API), message dispatch by reflection, coroutines, destruction and Instantiate.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;

namespace UnityEngine
{
    /// <summary>Host API (not Unity's): drives frames for the start and the tests.</summary>
    public static class PlayerLoop
    {
        internal sealed class Messages
        {
            public MethodInfo Awake, OnEnable, OnDisable, Start, Update, LateUpdate, FixedUpdate, OnDestroy, OnApplicationPause, OnApplicationQuit;
        }

        static readonly Dictionary<Type, Messages> s_messages = new Dictionary<Type, Messages>();
        static readonly List<GameObject> s_objects = new List<GameObject>();
        static readonly List<MonoBehaviour> s_behaviours = new List<MonoBehaviour>();
        static readonly List<Coroutine> s_coroutines = new List<Coroutine>();
        static readonly List<Coroutine> s_endOfFrame = new List<Coroutine>();
        static readonly List<Object> s_pendingDestroy = new List<Object>();
        static readonly Dictionary<string, Action> s_scenes = new Dictionary<string, Action>();
        static string s_pendingLevel;
        static int s_frame;
        static double s_lastFrameStart = -1, s_fixedAccum;
        static bool s_needsCompact;
        internal static readonly Stopwatch s_clock = Stopwatch.StartNew();
        internal static bool s_quitRequested;

        public static bool Paced { get; set; } = true;
        public static int FrameCount { get { return s_frame; } }
        public static bool QuitRequested { get { return s_quitRequested; } }

        public static IEnumerable<GameObject> SceneRoots
        {
            get { return LiveObjects().Where(go => go.transform.m_parent == null).ToList(); }
        }

        public static void Initialize(string dataPath, string persistentDataPath)
        {
            for (int pass = 0; pass < 3; pass++)
            {
                var roots = LiveObjects().Where(go => go.transform.m_parent == null).ToList();
                if (roots.Count == 0) break;
                foreach (GameObject go in roots) DestroyNow(go);
                s_pendingDestroy.Clear();
            }
            s_objects.Clear();
            s_behaviours.Clear();
            s_coroutines.Clear();
            s_endOfFrame.Clear();
            s_pendingDestroy.Clear();
            s_scenes.Clear();
            s_pendingLevel = null;
            s_frame = 0;
            s_lastFrameStart = -1;
            s_fixedAccum = 0;
            s_quitRequested = false;
            Debug.s_callback = null;
            Time.Reset();
            s_clock.Restart();
            Application.targetFrameRate = -1;
            Application.s_dataPath = dataPath;
            Application.s_persistentDataPath = persistentDataPath;
            Directory.CreateDirectory(persistentDataPath);
            Resources.ClearCache();
            Caching.Clear();
            PlayerPrefs.Load();
        }

        public static void RegisterScene(string name, Action build) { s_scenes[name] = build; }

        public static void RunFrame()
        {
            // A targetFrameRate of zero or below runs at 60 frames here; in Unity, -1 means the
            // platform's default rate.
            int fps = Application.targetFrameRate <= 0 ? 60 : Application.targetFrameRate;
            double now = s_clock.Elapsed.TotalSeconds;
            double dt = 1.0 / fps;
            // When paced, frame time is capped at 0.1 seconds here; Unity caps it with
            // Time.maximumDeltaTime, which defaults to about a third of a second.
            if (Paced && s_lastFrameStart >= 0) dt = Math.Min(now - s_lastFrameStart, 0.1);
            s_lastFrameStart = now;
            s_frame++;

            double scaled = dt * Time.timeScale;
            Time.s_unscaledDeltaTime = (float)dt;
            Time.s_deltaTime = (float)scaled;
            Time.s_unscaledTime += dt;
            Time.s_time += scaled;

            s_fixedAccum += scaled;
            int steps = 0;
            while (Time.fixedDeltaTime > 0 && s_fixedAccum >= Time.fixedDeltaTime && steps < 5)
            {
                s_fixedAccum -= Time.fixedDeltaTime;
                steps++;
                Time.s_inFixedUpdate = true;
                try { SendToRunning(m => m.FixedUpdate); }
                finally { Time.s_inFixedUpdate = false; }
            }
            // After five fixed steps in one frame, the rest of the backlog is dropped. Unity
            // instead bounds the catch-up by Time.maximumDeltaTime, not by a count of steps.
            if (steps == 5) s_fixedAccum = 0;

            RunStarts();
            SendToRunning(m => m.Update);
            ResumeCoroutines();
            SendToRunning(m => m.LateUpdate);
            RunEndOfFrame();
            ProcessDestroys();
            ProcessLevelLoad();
            Compact();

            if (Paced)
            {
                double wait = s_lastFrameStart + 1.0 / fps - s_clock.Elapsed.TotalSeconds;
                if (wait > 0) Thread.Sleep(TimeSpan.FromSeconds(wait));
            }
        }

        public static void SendApplicationPause(bool paused)
        {
            foreach (MonoBehaviour mb in s_behaviours.ToArray())
                if (IsAwakeAndActive(mb)) Send(mb, mb.m_messages.OnApplicationPause, new object[] { paused });
        }

        public static void SendApplicationQuit()
        {
            foreach (MonoBehaviour mb in s_behaviours.ToArray())
                if (IsAwakeAndActive(mb)) Send(mb, mb.m_messages.OnApplicationQuit, null);
        }

        // ---- registry ----

        internal static void RegisterObject(GameObject go) { s_objects.Add(go); }

        internal static IEnumerable<GameObject> LiveObjects()
        {
            for (int i = 0; i < s_objects.Count; i++)
                if (!s_objects[i].m_destroyed) yield return s_objects[i];
        }

        static bool IsAwakeAndActive(MonoBehaviour mb)
        {
            return !mb.m_destroyed && mb.m_awoken && mb.m_go != null && mb.m_go.activeInHierarchy;
        }

        static void Compact()
        {
            if (!s_needsCompact) return;
            s_needsCompact = false;
            s_objects.RemoveAll(go => go.m_destroyed);
            s_behaviours.RemoveAll(mb => mb.m_destroyed);
        }

        // ---- messages ----

        internal static Messages GetMessages(Type type)
        {
            Messages m;
            if (s_messages.TryGetValue(type, out m)) return m;
            m = new Messages
            {
                Awake = Find(type, "Awake"),
                OnEnable = Find(type, "OnEnable"),
                OnDisable = Find(type, "OnDisable"),
                Start = Find(type, "Start"),
                Update = Find(type, "Update"),
                LateUpdate = Find(type, "LateUpdate"),
                FixedUpdate = Find(type, "FixedUpdate"),
                OnDestroy = Find(type, "OnDestroy"),
                OnApplicationPause = Find(type, "OnApplicationPause", typeof(bool)),
                OnApplicationQuit = Find(type, "OnApplicationQuit"),
            };
            s_messages[type] = m;
            return m;
        }

        static MethodInfo Find(Type type, string name, params Type[] args)
        {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                MethodInfo mi = t.GetMethod(name, flags, null, args, null);
                if (mi != null && !mi.IsGenericMethodDefinition) return mi;
            }
            return null;
        }

        internal static void Send(MonoBehaviour mb, MethodInfo method, object[] args)
        {
            if (method == null) return;
            try
            {
                object result = method.Invoke(mb, BindingFlags.DoNotWrapExceptions, null, args, null);
                if (result is IEnumerator routine) StartCoroutine(mb, routine);
            }
            catch (Exception ex) { Debug.LogException(ex); }
        }

        static void SendToRunning(Func<Messages, MethodInfo> pick)
        {
            foreach (MonoBehaviour mb in s_behaviours.ToArray())
            {
                if (mb.m_destroyed || !mb.m_started || !mb.m_enabled) continue;
                MethodInfo m = pick(mb.m_messages);
                if (m != null && mb.m_go.activeInHierarchy) Send(mb, m, null);
            }
        }

        static void RunStarts()
        {
            foreach (MonoBehaviour mb in s_behaviours.ToArray())
            {
                if (mb.m_started || !mb.m_enabled || !IsAwakeAndActive(mb)) continue;
                mb.m_started = true;
                Send(mb, mb.m_messages.Start, null);
            }
        }

        // ---- components and activation ----

        internal static Component AddComponent(GameObject go, Type type)
        {
            if (type == null) throw new ArgumentNullException(nameof(type));
            if (Object.IsNull(go)) throw new NullReferenceException("The GameObject has been destroyed.");
            if (typeof(Transform).IsAssignableFrom(type)) return go.transform;
            if (!typeof(Component).IsAssignableFrom(type) || type.IsAbstract || type.ContainsGenericParameters)
                throw new ArgumentException("AddComponent: " + type + " is not a concrete Component type.");
            foreach (CustomAttributeData a in type.GetCustomAttributesData())
            {
                if (a.AttributeType.Name != "RequireComponent") continue;
                foreach (CustomAttributeTypedArgument arg in a.ConstructorArguments)
                    if (arg.Value is Type req && go.GetComponent(req) == null && !req.IsAbstract) AddComponent(go, req);
            }
            Component c = CreateComponent(type, go);
            go.m_components.Add(c);
            if (c is MonoBehaviour mb && !go.m_asset)
            {
                Register(mb);
                if (go.activeInHierarchy) AwakeAndEnable(mb);
            }
            return c;
        }

        internal static Component CreateComponent(Type type, GameObject owner)
        {
            Component c = null;
            GameObject saved = Component.s_pendingOwner;
            Component.s_pendingOwner = owner;
            try
            {
                if (type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
                    c = (Component)Activator.CreateInstance(type, true);
            }
            catch (TargetInvocationException ex) { Debug.LogException(ex.InnerException ?? ex); }
            finally { Component.s_pendingOwner = saved; }
            if (c == null)
            {
                c = (Component)RuntimeHelpers.GetUninitializedObject(type);
                if (c is Behaviour b) b.m_enabled = true;
            }
            c.InitObject();
            c.m_go = owner;
            return c;
        }

        internal static void Register(MonoBehaviour mb)
        {
            if (mb.m_registered) return;
            mb.m_registered = true;
            mb.m_messages = GetMessages(mb.GetType());
            s_behaviours.Add(mb);
        }

        static void AwakeAndEnable(MonoBehaviour mb)
        {
            if (mb.m_destroyed) return;
            if (!mb.m_awoken)
            {
                mb.m_awoken = true;
                Send(mb, mb.m_messages.Awake, null);
            }
            if (!mb.m_enableSent && mb.m_enabled && !mb.m_destroyed && mb.m_go.activeInHierarchy)
            {
                mb.m_enableSent = true;
                Send(mb, mb.m_messages.OnEnable, null);
            }
        }

        static void Disable(MonoBehaviour mb)
        {
            StopCoroutinesOf(mb);
            if (!mb.m_enableSent) return;
            mb.m_enableSent = false;
            Send(mb, mb.m_messages.OnDisable, null);
        }

        internal static void EnabledChanged(MonoBehaviour mb)
        {
            if (mb.m_destroyed || mb.m_go == null || !mb.m_awoken || !mb.m_go.activeInHierarchy) return;
            if (mb.m_enabled && !mb.m_enableSent)
            {
                mb.m_enableSent = true;
                Send(mb, mb.m_messages.OnEnable, null);
            }
            else if (!mb.m_enabled && mb.m_enableSent)
            {
                mb.m_enableSent = false;
                Send(mb, mb.m_messages.OnDisable, null);
            }
        }

        /// <summary>Awake (first time) and OnEnable for every behaviour under root that is now active.</summary>
        internal static void Activate(GameObject root)
        {
            foreach (GameObject go in root.Subtree(false))
            {
                foreach (Component c in go.m_components.ToArray())
                {
                    if (!go.activeInHierarchy) break;
                    if (c is MonoBehaviour mb && mb.m_go == go) AwakeAndEnable(mb);
                }
            }
        }

        static void Deactivate(GameObject root)
        {
            foreach (GameObject go in root.Subtree(true))
                foreach (Component c in go.m_components.ToArray())
                    if (c is MonoBehaviour mb) Disable(mb);
        }

        internal static void SetActive(GameObject go, bool value)
        {
            if (go.m_activeSelf == value) return;
            bool was = go.activeInHierarchy;
            go.m_activeSelf = value;
            bool now = go.activeInHierarchy;
            if (!was && now) Activate(go);
            else if (was && !now) Deactivate(go);
        }

        internal static void SetParent(Transform t, Transform parent, bool worldPositionStays)
        {
            if (ReferenceEquals(parent, t.m_parent)) return;
            for (Transform p = parent; p != null; p = p.m_parent)
                if (ReferenceEquals(p, t)) { Debug.LogError("SetParent: a transform cannot become a child of itself or of its descendants."); return; }
            bool was = t.m_go.activeInHierarchy;
            Vector3 world = t.position;
            t.m_parent?.m_children.Remove(t);
            t.m_parent = parent;
            parent?.m_children.Add(t);
            if (worldPositionStays) t.position = world;
            bool now = t.m_go.activeInHierarchy;
            if (!was && now) Activate(t.m_go);
            else if (was && !now) Deactivate(t.m_go);
        }

        /// <summary>Parents a transform without activation messages (building clones and templates).</summary>
        internal static void Attach(Transform child, Transform parent)
        {
            child.m_parent = parent;
            parent.m_children.Add(child);
        }

        // ---- destruction ----

        internal static void QueueDestroy(Object obj)
        {
            if (Object.IsNull(obj) || obj.m_destroyPending) return;
            if (obj is Transform)
            {
                Debug.LogError("Can't destroy Transform component of '" + obj.name + "'. Destroy the GameObject instead.");
                return;
            }
            GameObject owner = obj as GameObject ?? (obj as Component)?.m_go;
            if (owner != null && owner.m_asset)
            {
                Debug.LogError("Destroying assets is not permitted to avoid data loss (" + obj.name + ").");
                return;
            }
            obj.m_destroyPending = true;
            s_pendingDestroy.Add(obj);
        }

        static void ProcessDestroys()
        {
            while (s_pendingDestroy.Count > 0)
            {
                Object[] batch = s_pendingDestroy.ToArray();
                s_pendingDestroy.Clear();
                foreach (Object o in batch) DestroyNow(o);
            }
        }

        internal static void DestroyNow(Object o)
        {
            if (o.m_destroyed) return;
            s_needsCompact = true;
            if (o is GameObject go)
            {
                List<GameObject> tree = go.Subtree(true);
                foreach (GameObject g in tree)
                    foreach (Component c in g.m_components.ToArray())
                        if (c is MonoBehaviour mb && !mb.m_destroyed) Disable(mb);
                foreach (GameObject g in tree)
                    foreach (Component c in g.m_components.ToArray())
                        if (c is MonoBehaviour mb && mb.m_awoken && !mb.m_destroyed) Send(mb, mb.m_messages.OnDestroy, null);
                go.transform.m_parent?.m_children.Remove(go.transform);
                go.transform.m_parent = null;
                foreach (GameObject g in tree)
                {
                    foreach (Component c in g.m_components) c.m_destroyed = true;
                    g.m_destroyed = true;
                }
            }
            else if (o is Component comp)
            {
                if (comp is MonoBehaviour mb)
                {
                    Disable(mb);
                    if (mb.m_awoken) Send(mb, mb.m_messages.OnDestroy, null);
                }
                comp.m_go?.m_components.Remove(comp);
                comp.m_destroyed = true;
            }
            else o.m_destroyed = true;
        }

        // ---- levels ----

        internal static void RequestLevel(string name) { s_pendingLevel = name; }

        static void ProcessLevelLoad()
        {
            if (s_pendingLevel == null) return;
            string name = s_pendingLevel;
            s_pendingLevel = null;
            Action build;
            if (!s_scenes.TryGetValue(name, out build))
            {
                Debug.LogError("Level '" + name + "' couldn't be loaded because it has not been registered.");
                return;
            }
            foreach (GameObject go in LiveObjects().Where(g => g.transform.m_parent == null && !g.m_dontDestroy).ToList())
                DestroyNow(go);
            ProcessDestroys();
            try { build(); }
            catch (Exception ex) { Debug.LogException(ex); }
        }

        // ---- coroutines ----

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null)
            {
                Debug.LogError("StartCoroutine: routine is null.");
                return null;
            }
            if (owner.m_destroyed || owner.m_go == null || !owner.m_go.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var co = new Coroutine { m_owner = owner };
            co.m_stack.Push(routine);
            s_coroutines.Add(co);
            Advance(co);
            return co;
        }

        internal static void StopCoroutine(MonoBehaviour owner, Coroutine co)
        {
            if (co != null && co.m_owner == owner) co.m_done = true;
        }

        static void StopCoroutinesOf(MonoBehaviour mb)
        {
            foreach (Coroutine co in s_coroutines) if (co.m_owner == mb) co.m_done = true;
        }

        static bool OwnerRunning(Coroutine co)
        {
            MonoBehaviour o = co.m_owner;
            return !o.m_destroyed && o.m_go != null && o.m_go.activeInHierarchy;
        }

        /// <summary>Runs the coroutine until it yields something that does not let it go on at once.</summary>
        static void Advance(Coroutine co)
        {
            while (!co.m_done)
            {
                if (co.m_stack.Count == 0) { Finish(co); return; }
                IEnumerator top = co.m_stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception ex)
                {
                    Debug.LogException(ex);
                    Finish(co);
                    return;
                }
                if (co.m_done) return;
                if (!moved) { co.m_stack.Pop(); continue; }
                object y = top.Current;
                if (y is IEnumerator nested) { co.m_stack.Push(nested); continue; }
                if (y is Coroutine other)
                {
                    if (other.m_done) continue;
                    co.m_wait = other;
                    (other.m_waiters ?? (other.m_waiters = new List<Coroutine>())).Add(co);
                    return;
                }
                co.m_wait = y;
                co.m_waitFrame = s_frame;
                if (y is WaitForSeconds w) co.m_resumeAt = Time.s_time + w.m_seconds;
                else if (y is WaitForEndOfFrame) s_endOfFrame.Add(co);
                return;
            }
        }

        static void Finish(Coroutine co)
        {
            co.m_done = true;
            if (co.m_waiters == null) return;
            foreach (Coroutine w in co.m_waiters)
            {
                if (w.m_done || w.m_wait != co) continue;
                w.m_wait = null;
                if (OwnerRunning(w)) Advance(w); else w.m_done = true;
            }
            co.m_waiters = null;
        }

        static void ResumeCoroutines()
        {
            foreach (Coroutine co in s_coroutines.ToArray())
            {
                if (co.m_done) continue;
                if (!OwnerRunning(co)) { co.m_done = true; continue; }
                object w = co.m_wait;
                if (w is Coroutine || w is WaitForEndOfFrame || co.m_waitFrame >= s_frame) continue;
                bool ready;
                // Every other yielded value resumes on the next frame, after Update. Unity resumes
                // a WaitForFixedUpdate after the fixed step instead.
                if (w is WaitForSeconds) ready = Time.s_time + 1e-6 >= co.m_resumeAt;
                else if (w is AsyncOperation op) ready = op.isDone;
                else if (w is WWW www) ready = www.isDone;
                else ready = true;
                if (!ready) continue;
                co.m_wait = null;
                Advance(co);
            }
            s_coroutines.RemoveAll(c => c.m_done);
        }

        static void RunEndOfFrame()
        {
            Coroutine[] list = s_endOfFrame.ToArray();
            s_endOfFrame.Clear();
            foreach (Coroutine co in list)
            {
                if (co.m_done || !(co.m_wait is WaitForEndOfFrame)) continue;
                if (!OwnerRunning(co)) { co.m_done = true; continue; }
                co.m_wait = null;
                Advance(co);
            }
        }

    }

    /// <summary>Instantiate: clones a hierarchy (or a plain asset) and copies every instance field.</summary>
    internal static class Cloner
    {
        static readonly Dictionary<Type, FieldInfo[]> s_fields = new Dictionary<Type, FieldInfo[]>();

        internal static Object Instantiate(Object original)
        {
            if (Object.IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            GameObject srcRoot = original as GameObject ?? (original as Component)?.m_go;
            if (srcRoot == null)
            {
                Object copy = CreatePlain(original.GetType());
                map[original] = copy;
                CopyFields(original, copy, map);
                copy.name = original.name + "(Clone)";
                copy.hideFlags = original.hideFlags;
                return copy;
            }

            List<GameObject> sources = srcRoot.Subtree(true);
            var pairs = new List<KeyValuePair<Component, Component>>();
            foreach (GameObject src in sources)
            {
                var dst = new GameObject(src.name, false);
                dst.m_activeSelf = src.m_activeSelf;
                dst.layer = src.layer;
                dst.hideFlags = src.hideFlags;
                map[src] = dst;
                map[src.transform] = dst.transform;
                pairs.Add(new KeyValuePair<Component, Component>(src.transform, dst.transform));
                if (src != srcRoot)
                    PlayerLoop.Attach(dst.transform, (Transform)map[src.transform.m_parent]);
            }
            GameObject root = (GameObject)map[srcRoot];
            root.name = srcRoot.name + "(Clone)";
            foreach (GameObject src in sources)
            {
                var dst = (GameObject)map[src];
                foreach (Component c in src.m_components)
                {
                    if (c is Transform || c.m_destroyed) continue;
                    Component cc = PlayerLoop.CreateComponent(c.GetType(), dst);
                    dst.m_components.Add(cc);
                    map[c] = cc;
                    pairs.Add(new KeyValuePair<Component, Component>(c, cc));
                }
            }
            foreach (var p in pairs)
            {
                CopyFields(p.Key, p.Value, map);
                if (p.Key is Behaviour b) ((Behaviour)p.Value).m_enabled = b.m_enabled;
            }
            foreach (var p in pairs)
                if (p.Value is MonoBehaviour mb) PlayerLoop.Register(mb);
            if (root.activeInHierarchy) PlayerLoop.Activate(root);
            return map[original];
        }

        static Object CreatePlain(Type type)
        {
            Object o = null;
            try { o = (Object)Activator.CreateInstance(type, true); }
            catch (Exception) { }
            if (o == null) o = (Object)RuntimeHelpers.GetUninitializedObject(type);
            o.InitObject();
            return o;
        }

        static FieldInfo[] FieldsOf(Type type)
        {
            FieldInfo[] result;
            if (s_fields.TryGetValue(type, out result)) return result;
            var list = new List<FieldInfo>();
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (Type t = type; t != null && t != typeof(Object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(flags))
                    if (!f.IsDefined(typeof(NoCloneAttribute), false)) list.Add(f);
            result = list.ToArray();
            s_fields[type] = result;
            return result;
        }

        static void CopyFields(object src, object dst, Dictionary<Object, Object> map)
        {
            // Every instance field is copied, private and non-serialized ones too, except those
            // marked NoClone. Unity's Instantiate copies only serialized fields and leaves the
            // rest as the constructor set them.
            foreach (FieldInfo f in FieldsOf(src.GetType()))
            {
                object v = f.GetValue(src);
                object current = f.GetValue(dst);
                f.SetValue(dst, CloneValue(v, current, f.FieldType, map, 0));
            }
        }

        /// <summary>
        /// Object references are remapped into the clone; arrays and List&lt;T&gt; are new collections;
        /// UnityEngine helper classes (events) are fresh; [Serializable] classes are copied field by field;
        /// delegates and other non-serialized objects keep what the clone's constructor put there, if anything.
        /// </summary>
        static object CloneValue(object v, object current, Type fieldType, Dictionary<Object, Object> map, int depth)
        {
            if (v == null) return null;
            if (v is Object o)
            {
                Object m;
                return map.TryGetValue(o, out m) ? m : o;
            }
            Type t = v.GetType();
            if (t.IsValueType || v is string) return v;
            if (v is Delegate) return current is Delegate ? current : null;
            if (v is Array a)
            {
                Type et = t.GetElementType();
                if (et.IsValueType || et == typeof(string) || a.Rank != 1) return a.Clone();
                Array na = Array.CreateInstance(et, a.Length);
                for (int i = 0; i < a.Length; i++) na.SetValue(CloneValue(a.GetValue(i), null, et, map, depth + 1), i);
                return na;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                Type et = t.GetGenericArguments()[0];
                var src = (IList)v;
                var nl = (IList)Activator.CreateInstance(t, src.Count);
                foreach (object e in src) nl.Add(CloneValue(e, null, et, map, depth + 1));
                return nl;
            }
            if (t.Assembly == typeof(Object).Assembly)
            {
                ConstructorInfo ctor = t.GetConstructor(Type.EmptyTypes);
                return ctor != null ? ctor.Invoke(null) : v;
            }
            // Nested serializable objects are copied only to depth 7 here; Unity's serializer goes
            // to depth 10.
            if (t.IsDefined(typeof(SerializableAttribute), false) && depth < 7 && !(v is IEnumerable))
            {
                object copy;
                try { copy = Activator.CreateInstance(t, true); }
                catch (Exception) { copy = RuntimeHelpers.GetUninitializedObject(t); }
                const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
                for (Type bt = t; bt != null && bt != typeof(object); bt = bt.BaseType)
                    foreach (FieldInfo f in bt.GetFields(flags | BindingFlags.DeclaredOnly))
                        f.SetValue(copy, CloneValue(f.GetValue(v), f.GetValue(copy), f.FieldType, map, depth + 1));
                return copy;
            }
            if (current != null && !ReferenceEquals(current, v) && fieldType.IsInstanceOfType(current)) return current;
            return v;
        }
    }
}
