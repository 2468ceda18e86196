// Stand-in for the Unity engine (headless, not Unity's code).
// WWW (real HTTP through HttpClient), WWWForm, AssetBundle and its manifest, Hash128, Caching.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Web;

namespace UnityEngine
{
    public class WWW : IDisposable
    {
        static readonly HttpClient s_http = new HttpClient(new SocketsHttpHandler { UseCookies = false }) { Timeout = Timeout.InfiniteTimeSpan };

        readonly string m_url;
        readonly int? m_cacheVersion;
        volatile bool m_done;
        volatile float m_progress;
        // What the game sees of the two: taken once a frame (See).
        int m_seenFrame = -1;
        bool m_seenDone;
        float m_seenProgress;
        byte[] m_bytes;
        string m_error;
        CancellationTokenSource m_cts;
        AssetBundle m_bundle;
        Texture2D m_texture;
        AudioClip m_audioClip;

        public WWW(string url) : this(url, null, null, null) { }
        public WWW(string url, byte[] postData, Dictionary<string, string> headers) : this(url, postData, headers, null) { }

        WWW(string url, byte[] postData, Dictionary<string, string> headers, int? cacheVersion)
        {
            m_url = url;
            m_cacheVersion = cacheVersion;
            string local = LocalPath(url);
            if (local != null)
            {
                try { m_bytes = File.ReadAllBytes(local); }
                catch (Exception) { m_error = "Couldn't open file " + local; }
                Complete();
                return;
            }
            m_cts = new CancellationTokenSource();
            CancellationToken token = m_cts.Token;
            Task.Run(() => Fetch(postData, headers, token));
        }

        public static WWW LoadFromCacheOrDownload(string url, int version, uint crc) { return new WWW(url, null, null, version); }

        public static string EscapeURL(string s) { return EscapeURL(s, Encoding.UTF8); }
        public static string EscapeURL(string s, Encoding e) { return s == null ? null : HttpUtility.UrlEncode(s, e ?? Encoding.UTF8); }

        public string url { get { return m_url; } }
        public bool isDone { get { See(); return m_seenDone; } }
        public float progress { get { See(); return m_seenProgress; } }
        public string error { get { return isDone ? m_error : null; } }
        public byte[] bytes { get { return isDone && m_bytes != null ? m_bytes : new byte[0]; } }
        public string text { get { return isDone ? AssetFactory.DecodeText(m_bytes) : ""; } }

        public Texture2D texture { get { return m_texture ?? (m_texture = (Texture2D)AssetFactory.Placeholder(typeof(Texture2D), LastSegment(m_url))); } }
        public Texture2D textureNonReadable { get { return texture; } }
        public AudioClip audioClip { get { return m_audioClip ?? (m_audioClip = (AudioClip)AssetFactory.Placeholder(typeof(AudioClip), LastSegment(m_url))); } }

        public AssetBundle assetBundle
        {
            get
            {
                if (!isDone || m_error != null || m_bytes == null) return null;
                return m_bundle ?? (m_bundle = new AssetBundle(LastSegment(m_url), m_bytes));
            }
        }

        public void Dispose()
        {
            if (!m_done) m_cts?.Cancel();
        }

        async Task Fetch(byte[] postData, Dictionary<string, string> headers, CancellationToken token)
        {
            try
            {
                using (var req = new HttpRequestMessage(postData != null ? HttpMethod.Post : HttpMethod.Get, m_url))
                {
                    if (postData != null)
                    {
                        req.Content = new ByteArrayContent(postData);
                        req.Content.Headers.TryAddWithoutValidation("Content-Type", "application/x-www-form-urlencoded");
                    }
                    if (headers != null)
                    {
                        foreach (KeyValuePair<string, string> kv in headers)
                        {
                            if (string.Equals(kv.Key, "Content-Type", StringComparison.OrdinalIgnoreCase))
                            {
                                if (req.Content == null) continue;
                                req.Content.Headers.Remove("Content-Type");
                                req.Content.Headers.TryAddWithoutValidation("Content-Type", kv.Value);
                            }
                            else if (string.Equals(kv.Key, "Content-Length", StringComparison.OrdinalIgnoreCase)) continue;
                            else if (!req.Headers.TryAddWithoutValidation(kv.Key, kv.Value))
                                req.Content?.Headers.TryAddWithoutValidation(kv.Key, kv.Value);
                        }
                    }
                    using (HttpResponseMessage resp = await s_http.SendAsync(req, HttpCompletionOption.ResponseHeadersRead, token))
                    {
                        long? total = resp.Content.Headers.ContentLength;
                        var ms = new MemoryStream();
                        using (Stream stream = await resp.Content.ReadAsStreamAsync(token))
                        {
                            var buffer = new byte[81920];
                            int n;
                            while ((n = await stream.ReadAsync(buffer, 0, buffer.Length, token)) > 0)
                            {
                                ms.Write(buffer, 0, n);
                                if (total > 0) m_progress = Math.Min(0.99f, (float)ms.Length / total.Value);
                                // The body ends at its Content-Length, whether or not the connection signals its end.
                                if (total.HasValue && ms.Length >= total.Value) break;
                            }
                        }
                        m_bytes = ms.ToArray();
                        int code = (int)resp.StatusCode;
                        if (code >= 400) m_error = code + " " + (resp.ReasonPhrase ?? resp.StatusCode.ToString());
                    }
                }
            }
            catch (OperationCanceledException) { m_error = "Request aborted"; }
            catch (HttpRequestException ex) { m_error = ex.InnerException != null ? ex.InnerException.Message : ex.Message; }
            catch (Exception ex) { m_error = ex.Message; }
            finally { Complete(); }
        }

        /// <summary>
        /// The fetch runs on another thread, but the game sees isDone and progress change only between frames and
        /// together, as Unity updates a WWW: progress is 1 in the frame that isDone turns true, never 0.99 read
        /// just before it (a loop that reads progress, then isDone, would keep the 0.99).
        /// </summary>
        void See()
        {
            if (m_seenFrame == Time.frameCount) return;
            m_seenFrame = Time.frameCount;
            m_seenDone = m_done;
            m_seenProgress = m_seenDone ? 1f : m_progress;
        }

        void Complete()
        {
            if (m_cacheVersion.HasValue && m_error == null) Caching.Add(m_url, m_cacheVersion.Value);
            m_progress = 1f;
            m_done = true;
        }

        /// <summary>file:// and Android's jar:file://...!/assets/ (the StreamingAssets folder) read local files.</summary>
        static string LocalPath(string url)
        {
            if (url == null) return null;
            int bang = url.IndexOf("!/assets/", StringComparison.Ordinal);
            if (url.StartsWith("jar:file://", StringComparison.OrdinalIgnoreCase) && bang >= 0)
                return Path.Combine(Application.streamingAssetsPath, url.Substring(bang + "!/assets/".Length));
            if (url.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
                return Uri.UnescapeDataString(url.Substring("file://".Length));
            return null;
        }

        internal static string LastSegment(string url)
        {
            string u = url ?? "";
            int q = u.IndexOfAny(new[] { '?', '#' });
            if (q >= 0) u = u.Substring(0, q);
            return u.Substring(u.LastIndexOf('/') + 1);
        }
    }

    public sealed class WWWForm
    {
        readonly List<(string name, byte[] data, string fileName, string mimeType)> m_fields = new List<(string, byte[], string, string)>();
        readonly string m_boundary = "standin" + Guid.NewGuid().ToString("N");
        bool m_multipart;

        public void AddField(string fieldName, string value) { m_fields.Add((fieldName, Encoding.UTF8.GetBytes(value ?? ""), null, null)); }

        public void AddBinaryData(string fieldName, byte[] contents, string fileName)
        {
            m_multipart = true;
            m_fields.Add((fieldName, contents ?? new byte[0], fileName ?? fieldName + ".dat", "application/octet-stream"));
        }

        public Dictionary<string, string> headers
        {
            get
            {
                return new Dictionary<string, string>
                {
                    { "Content-Type", m_multipart ? "multipart/form-data; boundary=\"" + m_boundary + "\"" : "application/x-www-form-urlencoded" }
                };
            }
        }

        public byte[] data
        {
            get
            {
                if (!m_multipart)
                    return Encoding.UTF8.GetBytes(string.Join("&", m_fields.Select(f =>
                        HttpUtility.UrlEncode(f.name) + "=" + HttpUtility.UrlEncode(f.data))));
                var ms = new MemoryStream();
                void Put(string s) { byte[] b = Encoding.UTF8.GetBytes(s); ms.Write(b, 0, b.Length); }
                foreach (var f in m_fields)
                {
                    Put("--" + m_boundary + "\r\nContent-Disposition: form-data; name=\"" + f.name + "\"");
                    if (f.fileName != null) Put("; filename=\"" + f.fileName + "\"\r\nContent-Type: " + f.mimeType);
                    else Put("\r\nContent-Type: text/plain; charset=\"utf-8\"");
                    Put("\r\n\r\n");
                    ms.Write(f.data, 0, f.data.Length);
                    Put("\r\n");
                }
                Put("--" + m_boundary + "--\r\n");
                return ms.ToArray();
            }
        }
    }

    public sealed class AssetBundleRequest : AsyncOperation
    {
        public Object asset { get; internal set; }
        public Object[] allAssets { get; internal set; }
    }

    /// <summary>A bundle's bytes are UTF-8 text: one asset name a line (for the manifest bundle, one bundle a line).</summary>
    public sealed class AssetBundle : Object
    {
        readonly string m_text;
        readonly Dictionary<(string, Type), Object> m_assets = new Dictionary<(string, Type), Object>();
        AssetBundleManifest m_manifest;

        internal AssetBundle(string bundleName, byte[] bytes)
        {
            name = bundleName;
            m_text = AssetFactory.DecodeText(bytes);
        }

        public T LoadAsset<T>(string name) where T : Object { return LoadAsset(name, typeof(T)) as T; }

        public Object LoadAsset(string name, Type type)
        {
            if (type == typeof(AssetBundleManifest)) return m_manifest ?? (m_manifest = AssetBundleManifest.Parse(m_text));
            return AssetFactory.Resolve(m_assets, AssetPath(name), type);
        }

        public AssetBundleRequest LoadAssetAsync<T>(string name) where T : Object
        {
            Object a = LoadAsset(name, typeof(T));
            return new AssetBundleRequest { asset = a, allAssets = a != null ? new[] { a } : new Object[0] };
        }

        public T[] LoadAssetWithSubAssets<T>(string name) where T : Object
        {
            T a = LoadAsset<T>(name);
            return a != null ? new[] { a } : new T[0];
        }

        /// <summary>A stand-in asset has no sub-assets: the request holds the asset alone.</summary>
        public AssetBundleRequest LoadAssetWithSubAssetsAsync<T>(string name) where T : Object
        {
            return LoadAssetAsync<T>(name);
        }

        /// <summary>The non-empty lines; an empty bundle (such as a manifest of no bundles) names its manifest.</summary>
        public string[] GetAllAssetNames()
        {
            string[] lines = Lines(m_text);
            return lines.Length > 0 ? lines : new[] { "assetbundlemanifest" };
        }

        public void Unload(bool unloadAllLoadedObjects)
        {
            if (unloadAllLoadedObjects)
                foreach (Object o in m_assets.Values)
                {
                    if (o is GameObject go) foreach (GameObject g in go.Subtree(true)) { foreach (Component c in g.m_components) c.m_destroyed = true; g.m_destroyed = true; }
                    else o.m_destroyed = true;
                }
            m_assets.Clear();
            m_destroyed = true;
        }

        internal static string[] Lines(string text)
        {
            return (text ?? "").Split('\n').Select(l => l.Trim()).Where(l => l.Length > 0).ToArray();
        }

        /// <summary>"assets/resources/prefabs/foo.prefab" resolves like Resources path "prefabs/foo".</summary>
        static string AssetPath(string name)
        {
            string p = AssetFactory.Clean(name);
            int r = p.LastIndexOf("resources/", StringComparison.OrdinalIgnoreCase);
            if (r >= 0 && (r == 0 || p[r - 1] == '/')) p = p.Substring(r + "resources/".Length);
            int slash = p.LastIndexOf('/'), dot = p.LastIndexOf('.');
            if (dot > slash + 1) p = p.Substring(0, dot);
            return p;
        }
    }

    /// <summary>Parsed from lines "name [hash [dep1,dep2,...]]".</summary>
    public sealed class AssetBundleManifest : Object
    {
        readonly List<string> m_bundles = new List<string>();
        readonly Dictionary<string, string> m_hashes = new Dictionary<string, string>();
        readonly Dictionary<string, string[]> m_deps = new Dictionary<string, string[]>();

        internal static AssetBundleManifest Parse(string text)
        {
            var m = new AssetBundleManifest { name = "AssetBundleManifest" };
            foreach (string line in AssetBundle.Lines(text))
            {
                string[] parts = line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
                string bundle = parts[0];
                if (!m.m_hashes.ContainsKey(bundle)) m.m_bundles.Add(bundle);
                m.m_hashes[bundle] = parts.Length > 1 ? parts[1] : "";
                m.m_deps[bundle] = parts.Length > 2 ? parts[2].Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries) : new string[0];
            }
            return m;
        }

        public string[] GetAllAssetBundles() { return m_bundles.ToArray(); }

        /// <summary>Direct and indirect dependencies.</summary>
        public string[] GetAllDependencies(string assetBundleName)
        {
            var result = new List<string>();
            var stack = new Stack<string>();
            stack.Push(assetBundleName);
            while (stack.Count > 0)
            {
                string[] deps;
                if (!m_deps.TryGetValue(stack.Pop(), out deps)) continue;
                foreach (string d in deps)
                    if (d != assetBundleName && !result.Contains(d)) { result.Add(d); stack.Push(d); }
            }
            return result.ToArray();
        }

        public Hash128 GetAssetBundleHash(string assetBundleName)
        {
            string h;
            return m_hashes.TryGetValue(assetBundleName, out h) ? Hash128.Parse(h) : new Hash128();
        }
    }

    public struct Hash128 : IEquatable<Hash128>
    {
        readonly string m_hex;
        Hash128(string hex) { m_hex = hex; }

        public static Hash128 Parse(string hashString) { return new Hash128((hashString ?? "").Trim().ToLowerInvariant()); }
        public bool isValid { get { return !string.IsNullOrEmpty(m_hex) && m_hex.Trim('0').Length > 0; } }
        public override string ToString() { return string.IsNullOrEmpty(m_hex) ? new string('0', 32) : m_hex; }
        public bool Equals(Hash128 other) { return ToString() == other.ToString(); }
        public override bool Equals(object obj) { return obj is Hash128 h && Equals(h); }
        public override int GetHashCode() { return ToString().GetHashCode(); }
        public static bool operator ==(Hash128 a, Hash128 b) { return a.Equals(b); }
        public static bool operator !=(Hash128 a, Hash128 b) { return !a.Equals(b); }
    }

    public static class Caching
    {
        static readonly HashSet<string> s_cached = new HashSet<string>();

        public static bool ready { get { return true; } }

        public static bool IsVersionCached(string url, int version)
        {
            lock (s_cached) return s_cached.Contains(version + " " + url);
        }

        internal static void Add(string url, int version) { lock (s_cached) s_cached.Add(version + " " + url); }
        internal static void Clear() { lock (s_cached) s_cached.Clear(); }
    }
}
