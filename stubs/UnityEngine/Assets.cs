// Stand-in for the Unity engine (headless, not Unity's code).
// Application, PlayerPrefs, Resources (files, prefab templates, placeholders), TextAsset.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

    public enum SystemLanguage { Chinese, English, Japanese, Korean, Spanish, Unknown }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        internal static string s_dataPath = Directory.GetCurrentDirectory();
        internal static string s_persistentDataPath = Path.Combine(Path.GetTempPath(), "unity-standin-data");

        public static int targetFrameRate { get; set; } = -1;
        public static string dataPath { get { return s_dataPath; } }
        public static string streamingAssetsPath { get { return Path.Combine(s_dataPath, "StreamingAssets"); } }
        public static string persistentDataPath { get { return s_persistentDataPath; } }
        public static string temporaryCachePath
        {
            get { string p = Path.Combine(s_persistentDataPath, "Cache"); Directory.CreateDirectory(p); return p; }
        }
        public static NetworkReachability internetReachability { get { return NetworkReachability.ReachableViaLocalAreaNetwork; } }
        public static SystemLanguage systemLanguage { get { return SystemLanguage.English; } }

        public static void OpenURL(string url) { Console.Out.WriteLine("Application.OpenURL: " + url); }
        public static void CaptureScreenshot(string filename) { }
        public static void LoadLevel(string name) { PlayerLoop.RequestLevel(name); }
        public static void Quit() { PlayerLoop.s_quitRequested = true; }
        public static void RegisterLogCallback(LogCallback handler) { Debug.s_callback = handler; }
    }

    /// <summary>Strings kept in PlayerPrefs.json under persistentDataPath, written on every change.</summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, string> s_values = new Dictionary<string, string>();

        static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); } }

        internal static void Load()
        {
            s_values = new Dictionary<string, string>();
            try
            {
                if (File.Exists(FilePath))
                    s_values = JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(FilePath)) ?? s_values;
            }
            catch (Exception ex) { Debug.LogWarning("PlayerPrefs could not be read: " + ex.Message); }
        }

        static void Write()
        {
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllText(FilePath, JsonSerializer.Serialize(s_values));
        }

        public static void SetString(string key, string value) { s_values[key] = value ?? ""; Write(); }
        public static string GetString(string key) { return GetString(key, ""); }
        public static string GetString(string key, string defaultValue)
        {
            string v;
            return s_values.TryGetValue(key, out v) ? v : defaultValue;
        }
        public static bool HasKey(string key) { return s_values.ContainsKey(key); }
    }

    public class TextAsset : Object
    {
        internal byte[] m_bytes = new byte[0];
        internal TextAsset() { }

        public byte[] bytes { get { return m_bytes; } }
        public string text { get { return AssetFactory.DecodeText(m_bytes); } }
        public override string ToString() { return text; }
    }

    public static class Resources
    {
        static readonly Dictionary<(string, Type), Object> s_cache = new Dictionary<(string, Type), Object>();

        public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }
        public static Object Load(string path) { return Load(path, typeof(Object)); }
        public static Object Load(string path, Type systemTypeInstance)
        {
            return AssetFactory.Resolve(s_cache, path, systemTypeInstance);
        }

        public static T[] LoadAll<T>(string path) where T : Object
        {
            Type type = typeof(T);
            string clean = AssetFactory.Clean(path);
            if (type == typeof(TextAsset) || type == typeof(Object))
            {
                string dir = Path.Combine(AssetFactory.Root, clean);
                var found = new List<T>();
                if (Directory.Exists(dir))
                {
                    foreach (string name in Directory.GetFiles(dir).Where(f => !f.EndsWith(".meta"))
                                 .Select(Path.GetFileNameWithoutExtension).Distinct().OrderBy(n => n, StringComparer.Ordinal))
                    {
                        string sub = clean.Length > 0 ? clean + "/" + name : name;
                        if (AssetFactory.Resolve(s_cache, sub, typeof(TextAsset)) is T t) found.Add(t);
                    }
                }
                if (found.Count > 0 || type == typeof(TextAsset)) return found.ToArray();
            }
            T one = Load(path, type) as T;
            return one != null ? new[] { one } : new T[0];
        }

        public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation(); }

        internal static void ClearCache() { s_cache.Clear(); }
    }

    /// <summary>
    /// How an asset path becomes an object (Resources and asset bundles): TextAsset from a file, a
    /// "prefab" template for a path naming a MonoBehaviour class, otherwise a blank placeholder.
    /// </summary>
    internal static class AssetFactory
    {
        const int TemplateDepth = 3;
        static readonly HashSet<Assembly> s_scanned = new HashSet<Assembly>();
        static readonly Dictionary<string, Type> s_exact = new Dictionary<string, Type>();
        static readonly Dictionary<string, Type> s_ignoreCase = new Dictionary<string, Type>(StringComparer.OrdinalIgnoreCase);
        // A view's plain values: [Serializable] classes and structs set through their public fields too.
        static readonly JsonSerializerOptions s_fieldsToo = new JsonSerializerOptions { IncludeFields = true };
        // Object fields a view sets to "@path": set once the whole template is built.
        static readonly List<Tuple<object, FieldInfo, string>> s_links = new List<Tuple<object, FieldInfo, string>>();

        internal static string Root { get { return Path.Combine(Application.dataPath, "Resources"); } }

        internal static string Clean(string path) { return (path ?? "").Replace('\\', '/').Trim('/'); }

        static string LastSegment(string path) { int i = path.LastIndexOf('/'); return i < 0 ? path : path.Substring(i + 1); }

        internal static string DecodeText(byte[] bytes)
        {
            if (bytes == null) return "";
            int skip = bytes.Length >= 3 && bytes[0] == 0xEF && bytes[1] == 0xBB && bytes[2] == 0xBF ? 3 : 0;
            return Encoding.UTF8.GetString(bytes, skip, bytes.Length - skip);
        }

        internal static Object Resolve(Dictionary<(string, Type), Object> cache, string path, Type type)
        {
            path = Clean(path);
            if (type == null) type = typeof(Object);
            Object hit;
            if (cache.TryGetValue((path, type), out hit) && !Object.IsNull(hit)) return hit;
            Object o = Make(cache, path, type);
            if (!Object.IsNull(o)) cache[(path, type)] = o;
            return o;
        }

        static Object Make(Dictionary<(string, Type), Object> cache, string path, Type type)
        {
            string last = LastSegment(path);
            if (type == typeof(TextAsset)) return ReadText(path);
            if (type == typeof(Object) || typeof(ScriptableObject).IsAssignableFrom(type))
            {
                JsonElement view = ReadView(path);
                Type asset = FindAsset(Str(view, "component"));
                if (asset != null && type.IsAssignableFrom(asset)) return MakeAsset(asset, last, view);
            }
            // An untyped load under Sounds/ (Sounds/BGM|SE|Voice) is a sound; elsewhere a prefab.
            if (type == typeof(Object)) return ReadText(path) ?? Resolve(cache, path, path.StartsWith("Sounds/") ? typeof(AudioClip) : typeof(GameObject));
            if (type == typeof(GameObject))
            {
                JsonElement view = ReadView(path);
                Type cls = FindBehaviour(Str(view, "component") ?? last);
                var go = new GameObject(last, true);
                AddTemplateComponent(go, cls, 0, view);
                foreach (var link in s_links) link.Item2.SetValue(link.Item1, Linked(go, link.Item3, link.Item2.FieldType));
                s_links.Clear();
                return go;
            }
            if (typeof(Component).IsAssignableFrom(type))
            {
                var go = (GameObject)Resolve(cache, path, typeof(GameObject));
                Component c = go.GetComponent(type);
                if (c == null && !type.IsAbstract && !type.ContainsGenericParameters) c = AddTemplateComponent(go, type, 0, default(JsonElement));
                return c;
            }
            if (type.IsAbstract || type.ContainsGenericParameters) return null;
            return Placeholder(type, last);
        }

        /// <summary>A ScriptableObject class (e.g. BattleEffectParameters) by simple name, or null.</summary>
        static Type FindAsset(string name)
        {
            if (string.IsNullOrEmpty(name)) return null;
            foreach (Assembly asm in AppDomain.CurrentDomain.GetAssemblies())
            {
                if (asm.IsDynamic || (asm != typeof(Object).Assembly && !asm.GetReferencedAssemblies().Any(r => r.Name == "UnityEngine"))) continue;
                Type t = asm.GetTypes().FirstOrDefault(x => x.Name == name && typeof(ScriptableObject).IsAssignableFrom(x) && !x.IsAbstract);
                if (t != null) return t;
            }
            return null;
        }

        /// <summary>A ScriptableObject asset: its fields as the view says, then its after-load callback.</summary>
        static Object MakeAsset(Type type, string name, JsonElement view)
        {
            Object o = Placeholder(type, name);
            FillFields(o, null, 0, view);
            (o as ISerializationCallbackReceiver)?.OnAfterDeserialize();
            return o;
        }

        internal static Object Placeholder(Type type, string name)
        {
            Object o = null;
            try { o = (Object)Activator.CreateInstance(type, true); }
            catch (Exception) { }
            if (o == null) o = (Object)RuntimeHelpers.GetUninitializedObject(type);
            o.InitObject();
            o.name = name;
            return o;
        }

        static TextAsset ReadText(string path)
        {
            string full = Path.Combine(Root, path);
            string dir = Path.GetDirectoryName(full), last = Path.GetFileName(full);
            if (string.IsNullOrEmpty(last) || !Directory.Exists(dir)) return null;
            string[] files = Directory.GetFiles(dir).Where(f => !f.EndsWith(".meta") && !f.EndsWith(".prefab")).OrderBy(f => f, StringComparer.Ordinal).ToArray();
            string file = files.FirstOrDefault(f => Path.GetFileNameWithoutExtension(f) == last)
                          ?? files.FirstOrDefault(f => string.Equals(Path.GetFileNameWithoutExtension(f), last, StringComparison.OrdinalIgnoreCase));
            if (file == null) return null;
            return new TextAsset { name = last, m_bytes = File.ReadAllBytes(file) };
        }

        /// <summary>A non-abstract, non-generic component class (not Transform) by simple name; the Game assembly first.</summary>
        internal static Type FindBehaviour(string name)
        {
            foreach (Assembly asm in AppDomain.CurrentDomain.GetAssemblies())
            {
                if (asm.IsDynamic || !s_scanned.Add(asm)) continue;
                bool game = asm.GetName().Name == "Game";
                if (asm != typeof(MonoBehaviour).Assembly && !asm.GetReferencedAssemblies().Any(r => r.Name == "UnityEngine")) continue;
                Type[] types;
                try { types = asm.GetTypes(); }
                catch (ReflectionTypeLoadException ex) { types = ex.Types.Where(t => t != null).ToArray(); }
                foreach (Type t in types)
                {
                    if (t.IsAbstract || t.ContainsGenericParameters || !typeof(Component).IsAssignableFrom(t) || typeof(Transform).IsAssignableFrom(t)) continue;
                    if (game) { s_exact[t.Name] = t; s_ignoreCase[t.Name] = t; }
                    else { s_exact.TryAdd(t.Name, t); s_ignoreCase.TryAdd(t.Name, t); }
                }
            }
            Type found;
            if (s_exact.TryGetValue(name, out found) || s_ignoreCase.TryGetValue(name, out found)) return found;
            return null;
        }

        /// <summary>
        /// A prefab's view, Resources/&lt;path&gt;.prefab (JSON), says what the path alone cannot:
        /// {"component": class name, "fields": {field: a value, a count of children (or a list of their views, null for an empty slot) for
        /// a list or array of objects (blank placeholders for one of assets such as sprites), the view of the child made for
        /// an object field, or the view of a [Serializable] field's object (also one its class makes)}, "children": {name: view of a child
        /// object, which may have no component}, "components": {class name: view of a further component on the
        /// same object}, "active": false for an object saved inactive, "position": [x, y, z] its local position}; an object field set to "@path" holds the
        /// object at that path below the prefab's root ("@" the root) instead of a child of its own; a ScriptableObject field set to a
        /// path holds that asset of Resources (e.g. "ScriptableObject/Effects/X"). Undefined when there is none.
        /// A view whose "component" is a ScriptableObject class (e.g. ScriptableObject/Effects/X.prefab naming
        /// BattleEffectParameters) makes that asset, its fields set as "fields" says.
        /// Resources/Templates/&lt;class&gt;.prefab is the view of every template object made for that class or a
        /// class derived from it.
        /// </summary>
        static JsonElement ReadView(string path)
        {
            string file = Path.Combine(Root, path + ".prefab");
            if (!File.Exists(file)) return default(JsonElement);
            using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(file))) return doc.RootElement.Clone();
        }

        static string Str(JsonElement view, string name)
        {
            JsonElement v;
            return view.ValueKind == JsonValueKind.Object && view.TryGetProperty(name, out v) ? v.GetString() : null;
        }

        static Component AddTemplateComponent(GameObject go, Type type, int depth, JsonElement view)
        {
            Component c = type != null ? PlayerLoop.AddComponent(go, type) : null;
            if (view.ValueKind != JsonValueKind.Object)
                for (Type t = type; t != null && view.ValueKind != JsonValueKind.Object; t = t.BaseType) view = ReadView("Templates/" + t.Name);
            JsonElement children;
            if (view.ValueKind == JsonValueKind.Object && view.TryGetProperty("children", out children))
                foreach (JsonProperty child in children.EnumerateObject())
                {
                    var o = new GameObject(child.Name, true);
                    PlayerLoop.Attach(o.transform, go.transform);
                    Type cls = FindBehaviour(Str(child.Value, "component") ?? "");
                    AddTemplateComponent(o, cls, depth + 1, child.Value);
                }
            if (c is MonoBehaviour mb) FillFields(mb, go, depth, view);
            JsonElement more;
            if (view.ValueKind == JsonValueKind.Object && view.TryGetProperty("components", out more))
                foreach (JsonProperty extra in more.EnumerateObject())
                {
                    Type cls = FindBehaviour(extra.Name);
                    if (cls != null) AddTemplateComponent(go, cls, depth, extra.Value);
                }
            JsonElement active;
            if (view.ValueKind == JsonValueKind.Object && view.TryGetProperty("active", out active) && active.ValueKind == JsonValueKind.False)
                go.SetActive(false);
            JsonElement at;
            if (view.ValueKind == JsonValueKind.Object && view.TryGetProperty("position", out at))
                go.transform.localPosition = new Vector3(at[0].GetSingle(), at[1].GetSingle(), at[2].GetSingle());
            return c;
        }

        /// <summary>What "@path" names: the object at path below the template's root ("@" the root), as type ft.</summary>
        static object Linked(GameObject root, string path, Type ft)
        {
            Transform t = path.Length == 0 ? root.transform : root.transform.Find(path);
            if (t == null) return null;
            if (ft == typeof(GameObject)) return t.gameObject;
            return typeof(Transform).IsAssignableFrom(ft) ? t : (object)t.GetComponent(ft);
        }

        /// <summary>The child object a template makes for an object field, named name, of type ft.</summary>
        static object TemplateChild(GameObject go, string name, Type ft, int depth, JsonElement view)
        {
            var child = new GameObject(name, true);
            PlayerLoop.Attach(child.transform, go.transform);
            Type cls = FindBehaviour(Str(view, "component") ?? "");
            if (ft == typeof(GameObject) || typeof(Transform).IsAssignableFrom(ft))
            {
                AddTemplateComponent(child, cls, depth + 1, view);
                return ft == typeof(GameObject) ? (object)child : child.transform;
            }
            return AddTemplateComponent(child, cls != null && ft.IsAssignableFrom(cls) ? cls : ft, depth + 1, view);
        }

        static bool IsObjectType(Type ft)
        {
            return ft == typeof(GameObject) || (typeof(Component).IsAssignableFrom(ft) && !ft.IsAbstract && !ft.ContainsGenericParameters);
        }

        /// <summary>
        /// Null serialized fields get what a saved prefab would hold: child objects for GameObject and
        /// Component fields (named after the field), empty strings, arrays and lists, new [Serializable] objects
        /// (filled the same way, their object fields also children of go).
        /// </summary>
        static void FillFields(object c, GameObject go, int depth, JsonElement view)
        {
            JsonElement fields = default(JsonElement), setting;
            bool hasView = view.ValueKind == JsonValueKind.Object && view.TryGetProperty("fields", out fields);
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (Type t = c.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject) && t != typeof(object); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(flags))
                {
                    if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false)) continue;
                    if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), true)) continue;
                    Type ft = f.FieldType;
                    if (hasView && fields.TryGetProperty(f.Name, out setting) && setting.ValueKind != JsonValueKind.Object)
                    {
                        if (setting.ValueKind == JsonValueKind.String && setting.GetString().StartsWith("@") && IsObjectType(ft))
                        {
                            s_links.Add(Tuple.Create(c, f, setting.GetString().Substring(1)));
                            continue;
                        }
                        if (setting.ValueKind == JsonValueKind.String && typeof(ScriptableObject).IsAssignableFrom(ft))
                        {
                            f.SetValue(c, Resources.Load(setting.GetString(), ft)); // a reference to an asset
                            continue;
                        }
                        Type element = ft.IsArray ? ft.GetElementType()
                            : ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>) ? ft.GetGenericArguments()[0] : null;
                        // A count for a list of assets (sprites, clips...) gives that many blank placeholders.
                        bool assets = element != null && !IsObjectType(element) && typeof(Object).IsAssignableFrom(element) && setting.ValueKind == JsonValueKind.Number;
                        if (element != null && (IsObjectType(element) || assets))
                        {
                            var items = new List<object>();
                            bool each = setting.ValueKind == JsonValueKind.Array; // a list of the views of its objects
                            for (int i = 0; i < (each ? setting.GetArrayLength() : setting.GetInt32()); i++)
                                items.Add(assets ? Placeholder(element, f.Name + i) : each && setting[i].ValueKind == JsonValueKind.Null ? null // an empty slot
                                    : TemplateChild(go, f.Name + i, element, depth, each ? setting[i] : default(JsonElement)));
                            IList list = ft.IsArray ? (IList)Array.CreateInstance(element, items.Count) : (IList)Activator.CreateInstance(ft);
                            for (int i = 0; i < items.Count; i++) { if (ft.IsArray) list[i] = items[i]; else list.Add(items[i]); }
                            f.SetValue(c, list);
                        }
                        else f.SetValue(c, setting.Deserialize(ft, s_fieldsToo));
                        continue;
                    }
                    object held = f.GetValue(c);
                    // A [Serializable] object the class makes itself is filled as its view says.
                    if (held != null && hasView && fields.TryGetProperty(f.Name, out setting) && !(held is Object) && ft.IsDefined(typeof(SerializableAttribute), false))
                        FillFields(held, go, depth + 1, setting);
                    if (held != null) continue;
                    object value = null;
                    if (IsObjectType(ft))
                    {
                        if (depth >= TemplateDepth || go == null) continue; // an asset (go null) makes no objects
                        JsonElement childView = hasView && fields.TryGetProperty(f.Name, out setting) ? setting : default(JsonElement);
                        value = TemplateChild(go, f.Name, ft, depth, childView);
                    }
                    else if (ft == typeof(string)) value = "";
                    else if (ft.IsArray && ft.GetArrayRank() == 1) value = Array.CreateInstance(ft.GetElementType(), 0);
                    else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>)) value = Activator.CreateInstance(ft);
                    else if (ft.IsClass && !ft.IsAbstract && !typeof(Object).IsAssignableFrom(ft) && !typeof(Delegate).IsAssignableFrom(ft)
                             && ft.IsDefined(typeof(SerializableAttribute), false) && ft.GetConstructor(Type.EmptyTypes) != null)
                    {
                        value = Activator.CreateInstance(ft);
                        if (depth < TemplateDepth) FillFields(value, go, depth + 1, hasView && fields.TryGetProperty(f.Name, out setting) ? setting : default(JsonElement));
                    }
                    if (value != null) f.SetValue(c, value);
                }
            }
        }
    }
}
