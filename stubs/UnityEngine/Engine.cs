// Stand-in for the Unity engine (headless; written for this project, not Unity's code).
// Input, screen, device info, rendering/audio/animation/physics components and attributes.
// Drawing, sound and physics have no effect here: their members are stored values or no-ops.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;

namespace UnityEngine
{
    // ---- Input, screen, device ----

    public enum KeyCode
    {
        None = 0, Return = 13, Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        Z = 122, UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276,
    }

    /// <summary>No touches or keys; the mouse is only what the start feeds (FeedMouse), else none.</summary>
    public static class Input
    {
        static int s_button = -1;
        static bool s_down, s_up;
        static Vector3 s_mousePosition;

        /// <summary>
        /// The start's hand on the mouse until the next call: button pressed this frame (down), released
        /// this frame (up) or held, at a screen position; button -1 is no button.
        /// </summary>
        public static void FeedMouse(int button, bool down, bool up, Vector3 position)
        {
            s_button = button; s_down = down; s_up = up; s_mousePosition = position;
        }

        public static bool multiTouchEnabled { get; set; } = true;
        public static int touchCount { get { return 0; } }
        public static Touch[] touches { get { return new Touch[0]; } }
        public static Touch GetTouch(int index) { throw new ArgumentException("Index out of bounds."); }
        public static Vector3 mousePosition { get { return s_mousePosition; } }
        /// <summary>
        /// Keys are never down in this stub, unlike Unity, which reports the keyboard state.
        /// </summary>
        public static bool GetKey(KeyCode key) { return false; }
        public static bool GetKeyDown(KeyCode key) { return false; }
        public static bool GetKeyUp(KeyCode key) { return false; }
        public static bool GetMouseButton(int button) { return button == s_button && !s_up; }
        public static bool GetMouseButtonDown(int button) { return button == s_button && s_down; }
        public static bool GetMouseButtonUp(int button) { return button == s_button && s_up; }
        /// <summary>
        /// Every axis reads 0 here, unlike Unity, which returns the axis's current input value.
        /// </summary>
        public static float GetAxis(string axisName) { return 0f; }
    }

    public static class Screen
    {
        /// <summary>
        /// This stub gives a fixed 1136 by 640, unlike Unity, which reports the actual display or
        /// window size. The Camera projections below are built on these figures.
        /// </summary>
        public static int width { get { return 1136; } }
        public static int height { get { return 640; } }
        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }

    public enum DeviceType { Unknown, Handheld, Console, Desktop }

    public static class SystemInfo
    {
        public static string deviceModel { get { return "Headless " + RuntimeInformation.OSArchitecture; } }
        public static string operatingSystem { get { return RuntimeInformation.OSDescription; } }
        public static string deviceName { get { return Environment.MachineName; } }
        public static DeviceType deviceType { get { return DeviceType.Desktop; } }

        static string uniqueId;
        /// <summary>Stable per machine: a hash of the machine id (or the machine name).</summary>
        public static string deviceUniqueIdentifier
        {
            get
            {
                if (uniqueId == null)
                {
                    string seed = Environment.MachineName;
                    try
                    {
                        if (System.IO.File.Exists("/etc/machine-id"))
                            seed = System.IO.File.ReadAllText("/etc/machine-id").Trim() + seed;
                    }
                    catch (Exception) { }
                    byte[] hash = SHA1.HashData(Encoding.UTF8.GetBytes(seed));
                    uniqueId = Convert.ToHexString(hash).ToLowerInvariant();
                }
                return uniqueId;
            }
        }
    }

    /// <summary>Memory figures from the .NET runtime and the process.</summary>
    public static class Profiler
    {
        static uint Clamp(long v) { return v < 0 ? 0u : v > uint.MaxValue ? uint.MaxValue : (uint)v; }
        public static uint GetMonoUsedSize() { return Clamp(GC.GetTotalMemory(false)); }
        public static uint GetMonoHeapSize()
        {
            GCMemoryInfo info = GC.GetGCMemoryInfo();
            return Clamp(Math.Max(GC.GetTotalMemory(false), Math.Max(info.HeapSizeBytes, info.TotalCommittedBytes)));
        }
        public static uint GetTotalAllocatedMemory() { return Clamp(Process.GetCurrentProcess().WorkingSet64); }
        public static uint GetTotalReservedMemory()
        {
            Process p = Process.GetCurrentProcess();
            return Clamp(Math.Max(p.PrivateMemorySize64, p.WorkingSet64));
        }
    }

    public static class GUI
    {
        public static void Label(Rect position, string text) { }
    }

    // ---- Camera and canvas ----

    public enum RenderMode { ScreenSpaceOverlay, ScreenSpaceCamera, WorldSpace }

    /// <summary>An orthographic camera; the projections are linear maps over the Screen size.</summary>
    public class Camera : Behaviour
    {
        public float nearClipPlane { get; set; } = 0.3f;
        public float farClipPlane { get; set; } = 1000f;
        public float orthographicSize { get; set; } = 5f;
        public bool orthographic { get; set; } = true;
        public float aspect { get { return (float)Screen.width / Screen.height; } }

        /// <summary>The first enabled camera in the scene, or null.</summary>
        public static Camera main
        {
            // Any enabled camera qualifies here, whereas Unity takes only an enabled camera tagged
            // MainCamera.
            get
            {
                foreach (Camera c in FindObjectsOfType<Camera>())
                    if (c != null && c.enabled) return c;
                return null;
            }
        }

        Vector3 Origin { get { return gameObject != null ? transform.position : Vector3.zero; } }
        float ViewHeight { get { return orthographicSize * 2f; } }
        float ViewWidth { get { return ViewHeight * aspect; } }

        /// <summary>
        /// This stub always maps orthographically, even when orthographic is false; Unity projects
        /// with perspective in that case.
        /// </summary>
        public Vector3 ViewportToWorldPoint(Vector3 v)
        {
            Vector3 o = Origin;
            return new Vector3(o.x + (v.x - 0.5f) * ViewWidth, o.y + (v.y - 0.5f) * ViewHeight, o.z + v.z);
        }

        public Vector3 WorldToViewportPoint(Vector3 w)
        {
            Vector3 o = Origin;
            return new Vector3((w.x - o.x) / ViewWidth + 0.5f, (w.y - o.y) / ViewHeight + 0.5f, w.z - o.z);
        }

        public Vector3 ScreenToViewportPoint(Vector3 s)
        {
            return new Vector3(s.x / Screen.width, s.y / Screen.height, s.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 w)
        {
            Vector3 v = WorldToViewportPoint(w);
            return new Vector3(v.x * Screen.width, v.y * Screen.height, v.z);
        }
    }

    public class Canvas : Behaviour
    {
        public RenderMode renderMode { get; set; } = RenderMode.ScreenSpaceOverlay;
        public Camera worldCamera { get; set; }
        public int sortingLayerID { get; set; }
        public int sortingOrder { get; set; }
    }

    // ---- Rendering assets and renderers ----

    public class Texture : Object
    {
        public int width { get; set; }
        public int height { get; set; }
    }

    public class Texture2D : Texture
    {
        public Texture2D() { }
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Vector2 pivot { get; private set; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            return new Sprite { texture = texture, rect = rect, pivot = pivot, name = texture != null ? texture.name : "" };
        }
    }

    public class Material : Object
    {
        internal Renderer owner;
        public Material() { }
        public Material(Material source)
        {
            if (source == null) return;
            name = source.name;
            mainTexture = source.mainTexture;
            mainTextureOffset = source.mainTextureOffset;
            mainTextureScale = source.mainTextureScale;
        }
        public Texture mainTexture { get; set; }
        public Vector2 mainTextureOffset { get; set; } = Vector2.zero;
        public Vector2 mainTextureScale { get; set; } = Vector2.one;
    }

    /// <summary>Values kept by name; colors are stored as vectors (r, g, b, a).</summary>
    public class MaterialPropertyBlock
    {
        readonly Dictionary<string, Vector4> vectors = new Dictionary<string, Vector4>();
        public void SetColor(string name, Color value) { vectors[name] = value; }
        public void SetVector(string name, Vector4 value) { vectors[name] = value; }
        public Vector4 GetVector(string name) { Vector4 v; return vectors.TryGetValue(name, out v) ? v : Vector4.zero; }
        public Color GetColor(string name) { return GetVector(name); }
        public void Clear() { vectors.Clear(); }
        internal void CopyFrom(MaterialPropertyBlock other)
        {
            vectors.Clear();
            foreach (var kv in other.vectors) vectors[kv.Key] = kv.Value;
        }
    }

    public class Renderer : Component
    {
        Material material_;
        readonly MaterialPropertyBlock block = new MaterialPropertyBlock();
        public bool enabled { get; set; } = true;
        /// <summary>Reading gives this renderer its own copy of its material (made on first read).</summary>
        public Material material
        {
            get
            {
                if (material_ == null || !ReferenceEquals(material_.owner, this))
                {
                    material_ = new Material(material_) { owner = this };
                    material_.name = (material_.name ?? name) + " (Instance)";
                }
                return material_;
            }
            set { material_ = value; }
        }
        public int sortingLayerID { get; set; }
        public string sortingLayerName { get; set; } = "Default";
        public int sortingOrder { get; set; }
        public void SetPropertyBlock(MaterialPropertyBlock properties) { block.CopyFrom(properties); }
        public void GetPropertyBlock(MaterialPropertyBlock dest) { dest.CopyFrom(block); }
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
    }

    public class ParticleSystemRenderer : Renderer { }

    public class TextMesh : Component
    {
        public string text { get; set; } = "";
    }

    // ---- Audio ----

    public class AudioClip : Object
    {
        /// <summary>Seconds; 0 for the blank placeholder clips a headless run loads.</summary>
        public float length { get; set; }
    }

    /// <summary>
    /// Plays nothing (each play is a console line). isPlaying is true from Play until Stop/Pause, or until the clip's length has
    /// passed for a clip that does not loop (placeholder clips have length 0, so they end at once).
    /// </summary>
    public class AudioSource : Behaviour
    {
        bool playing, paused;
        float playStart, oneShotEnd = float.NegativeInfinity;
        public AudioClip clip { get; set; }
        public bool loop { get; set; }
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public bool mute { get; set; }

        static float Now { get { return Time.realtimeSinceStartup; } }

        public bool isPlaying
        {
            get
            {
                if (paused) return false;
                if (oneShotEnd > Now) return true;
                if (!playing) return false;
                if (loop) return true;
                return clip != null && Now - playStart < clip.length;
            }
        }

        public void Play() { playing = true; paused = false; playStart = Now; Played(clip); }
        public void Stop() { playing = false; paused = false; oneShotEnd = float.NegativeInfinity; }
        public void Pause() { if (isPlaying) paused = true; }
        public void UnPause() { paused = false; }
        public void PlayOneShot(AudioClip clip)
        {
            float end = Now + (clip != null ? clip.length : 0f);
            if (end > oneShotEnd) oneShotEnd = end;
            Played(clip);
        }

        /// <summary>No sound device: each play is one console line saying what would be heard.</summary>
        void Played(AudioClip what)
        {
            Debug.Log("AudioSource " + gameObject.name + ": plays " + (what != null ? what.name : "no clip")
                      + " at volume " + volume.ToString("0.###", System.Globalization.CultureInfo.InvariantCulture));
        }
        /// <summary>
        /// volumeScale is ignored here; Unity multiplies the source volume by it for this clip.
        /// </summary>
        public void PlayOneShot(AudioClip clip, float volumeScale) { PlayOneShot(clip); }
    }

    // ---- Animation ----

    public class AnimationClip : Object
    {
        public float length { get; set; }
    }

    public class AnimationState
    {
        public AnimationClip clip { get; internal set; }
        public string name { get; internal set; }
        public float speed { get; set; } = 1f;
        public float time { get; set; }
    }

    /// <summary>Legacy animation: a default clip with its AnimationState.</summary>
    public class Animation : Behaviour, IEnumerable
    {
        AnimationState state;
        public AnimationClip clip { get; set; }
        public bool isPlaying { get; private set; }

        // A clone gets a blank state from Instantiate, so the state is rebuilt when it no longer
        // belongs to the current clip.
        AnimationState State
        {
            get
            {
                if (clip == null) return null;
                if (state == null || !ReferenceEquals(state.clip, clip))
                    state = new AnimationState { clip = clip, name = clip.name };
                return state;
            }
        }

        public bool Play() { isPlaying = clip != null; return isPlaying; }
        public void Stop() { isPlaying = false; if (State != null) State.time = 0f; }
        public IEnumerator GetEnumerator()
        {
            AnimationState s = State;
            return (s == null ? new AnimationState[0] : new[] { s }).GetEnumerator();
        }
    }

    public struct AnimatorStateInfo
    {
        internal int fullHash, shortHash;
        internal float len, normTime;
        public int fullPathHash { get { return fullHash; } }
        public int shortNameHash { get { return shortHash; } }
        public float length { get { return len; } }
        public float normalizedTime { get { return normTime; } }
    }

    /// <summary>
    /// Tracks which state was played and when. No clip data exists headless, so every state has
    /// length 0 and counts as finished as soon as it starts.
    /// </summary>
    public class Animator : Behaviour
    {
        int fullHash, shortHash;
        float startTime;
        public float speed { get; set; } = 1f;
        public int layerCount { get { return 1; } }
        public bool isInitialized { get { return gameObject != null; } }

        public void Play(string stateName) { Play(stateName, -1, 0f); }
        public void Play(string stateName, int layer) { Play(stateName, layer, 0f); }
        /// <summary>
        /// This stub ignores layer and normalizedTime; Unity starts the state at normalizedTime on
        /// that layer.
        /// </summary>
        public void Play(string stateName, int layer, float normalizedTime)
        {
            shortHash = StringToHash(stateName);
            fullHash = StringToHash("Base Layer." + stateName);
            startTime = Time.time;
        }

        public void Play(int stateNameHash) { Play(stateNameHash, -1, 0f); }
        public void Play(int stateNameHash, int layer) { Play(stateNameHash, layer, 0f); }
        public void Play(int stateNameHash, int layer, float normalizedTime)
        {
            if (stateNameHash != fullHash && stateNameHash != shortHash) shortHash = stateNameHash;
            fullHash = stateNameHash;
            startTime = Time.time;
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            return new AnimatorStateInfo { fullHash = fullHash, shortHash = shortHash, len = 0f, normTime = 1f };
        }

        /// <summary>Seconds played since the last Play, scaled by speed.</summary>
        public float GetTime() { return (Time.time - startTime) * speed; }

        static uint[] crcTable;
        /// <summary>CRC-32 of the UTF-8 name: stable across runs.</summary>
        public static int StringToHash(string name)
        {
            if (crcTable == null)
            {
                var t = new uint[256];
                for (uint n = 0; n < 256; n++)
                {
                    uint c = n;
                    for (int k = 0; k < 8; k++) c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1;
                    t[n] = c;
                }
                crcTable = t;
            }
            uint crc = 0xFFFFFFFFu;
            foreach (byte b in Encoding.UTF8.GetBytes(name ?? ""))
                crc = crcTable[(crc ^ b) & 0xFF] ^ (crc >> 8);
            return unchecked((int)(crc ^ 0xFFFFFFFFu));
        }
    }

    public class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }
        public bool isPaused { get; private set; }
        public float time { get; set; }
        public float duration { get; set; } = 5f;
        public float playbackSpeed { get; set; } = 1f;
        public float startRotation { get; set; }
        public bool loop { get; set; }
        public void Play() { isPlaying = true; isPaused = false; }
        public void Pause() { isPlaying = false; isPaused = true; }
        public void Stop() { isPlaying = false; isPaused = false; }
    }

    // ---- Physics (stored values only; nothing moves by itself) ----

    public class Rigidbody2D : Component
    {
        bool sleeping;
        public Vector2 velocity { get; set; }
        public float gravityScale { get; set; } = 1f;
        public bool IsSleeping() { return sleeping; }
        public void Sleep() { sleeping = true; }
        public void WakeUp() { sleeping = false; }
    }

    public class Rigidbody : Component
    {
        /// <summary>
        /// This stub moves the transform at once, unlike Unity, which applies MovePosition during
        /// the next physics step.
        /// </summary>
        public void MovePosition(Vector3 position) { if (gameObject != null) transform.position = position; }
        public void MoveRotation(Quaternion rotation) { if (gameObject != null) transform.rotation = rotation; }
    }

    public class Joint : Component
    {
        public Vector3 connectedAnchor { get; set; }
    }

    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
    }

    // ---- Android bridge: nothing on the other side ----

    public class AndroidJavaObject : IDisposable
    {
        public AndroidJavaObject(string className, params object[] args) { }
        /// <summary>
        /// No Java runs behind this stub: every call does nothing or returns default(T), where
        /// Unity calls into Java through JNI.
        /// </summary>
        public T GetStatic<T>(string fieldName) { return default(T); }
        public void CallStatic(string methodName, params object[] args) { }
        public T CallStatic<T>(string methodName, params object[] args) { return default(T); }
        public void Call(string methodName, params object[] args) { }
        public T Call<T>(string methodName, params object[] args) { return default(T); }
        public void Dispose() { }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }

    // ---- Serialization and attributes ----

    public interface ISerializationCallbackReceiver
    {
        void OnBeforeSerialize();
        void OnAfterDeserialize();
    }

    [AttributeUsage(AttributeTargets.All)]
    public sealed class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property, Inherited = true)]
    public abstract class PropertyAttribute : Attribute
    {
        public int order { get; set; }
    }

    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property, Inherited = true)]
    public sealed class RangeAttribute : PropertyAttribute
    {
        public readonly float min, max;
        public RangeAttribute(float min, float max) { this.min = min; this.max = max; }
    }

    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property, Inherited = true)]
    public class TooltipAttribute : PropertyAttribute
    {
        public readonly string tooltip;
        public TooltipAttribute(string tooltip) { this.tooltip = tooltip; }
    }

    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property, Inherited = true, AllowMultiple = true)]
    public class HeaderAttribute : PropertyAttribute
    {
        public readonly string header;
        public HeaderAttribute(string header) { this.header = header; }
    }

    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property, Inherited = true, AllowMultiple = true)]
    public class SpaceAttribute : PropertyAttribute
    {
        public readonly float height;
        public SpaceAttribute() { height = 8f; }
        public SpaceAttribute(float height) { this.height = height; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public Type m_Type0;
        public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ExecuteInEditMode : Attribute { }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class CreateAssetMenuAttribute : Attribute
    {
        public string menuName { get; set; }
        public string fileName { get; set; }
        public int order { get; set; }
    }
}

