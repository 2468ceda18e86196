// Stand-in for the game's server and its asset-bundle storage (not the game's server code): HTTP on
// 127.0.0.1, the client's envelope and cipher with the key rotation,
// and the bundle storage AssetBundleManager reads.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading;

namespace GameServer
{
    public sealed class Server : IDisposable
    {
        /// <summary>The key the client holds before any reply gave it one (ApiConnector.EncryptionKey).</summary>
        public const string InitialKey = "YOUR_INITIAL_ENCRYPTION_KEY";

        readonly HttpListener listener;
        readonly Thread thread;
        readonly Dictionary<string, Session> sessions;
        readonly string bundleDir, statePath;

        public readonly Game Game;
        public int Port { get; private set; }
        /// <summary>http://127.0.0.1:PORT/ : the root of both services.</summary>
        public string BaseUrl { get { return "http://127.0.0.1:" + Port + "/"; } }
        /// <summary>What ApiConnector.apiBaseURL must be: each request goes to ApiUrl + ApiName.</summary>
        public string ApiUrl { get { return BaseUrl; } }
        /// <summary>What AssetBundleManager.DomainName must be (no trailing slash); it appends "/ab/&lt;platform&gt;/&lt;rv&gt;/".</summary>
        public string AssetBundleDomain { get { return BaseUrl.TrimEnd('/'); } }
        /// <summary>The storage's folder for one platform and resource version, e.g. .../ab/Android/1/.</summary>
        public string AssetBundleUrl(string platform = "Android") { return AssetBundleDomain + "/ab/" + platform + "/" + Game.ResourceVersion + "/"; }

        /// <summary>
        /// Starts serving on 127.0.0.1:port (0: a free port). The master data and the offered bundles are read
        /// beside this assembly unless other paths are given. With a state file, the players and sessions are
        /// read from it and written to it after each call.
        /// </summary>
        public static Server Start(int port = 0, string masterDataPath = null, string bundleDir = null, string statePath = null)
        {
            string here = Path.GetDirectoryName(typeof(Server).Assembly.Location);
            return new Server(port, MasterData.Load(masterDataPath ?? Path.Combine(here, "MasterData.json")),
                bundleDir ?? Path.Combine(here, "AssetBundles"), statePath);
        }

        Server(int port, MasterData master, string bundleDir, string statePath)
        {
            this.bundleDir = bundleDir;
            this.statePath = statePath;
            for (int attempt = 0; ; attempt++)
            {
                Port = port != 0 ? port : FreePort();
                listener = new HttpListener();
                listener.Prefixes.Add(BaseUrl);
                try { listener.Start(); break; }
                catch (HttpListenerException) { listener.Close(); if (port != 0 || attempt >= 5) throw; }
            }
            Game = new Game(master, Bundles().Select(b => b[0] + " " + b[1]).ToList(), State.Load(statePath));
            sessions = Game.State.Sessions;
            thread = new Thread(Serve) { IsBackground = true, Name = "GameServer" };
            thread.Start();
        }

        static int FreePort()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int p = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return p;
        }

        public void Stop()
        {
            if (!listener.IsListening) return;
            listener.Stop();
            listener.Close();
        }

        public void Dispose() { Stop(); }

        void Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext ctx;
                try { ctx = listener.GetContext(); }
                catch (Exception) { return; }
                ThreadPool.QueueUserWorkItem(_ => Answer(ctx));
            }
        }

        void Answer(HttpListenerContext ctx)
        {
            try
            {
                string path = ctx.Request.Url.AbsolutePath.Trim('/');
                byte[] reply;
                int status = 200;
                string type = "application/json; charset=UTF-8";
                if (ctx.Request.HttpMethod == "POST" && path.Length > 0 && path.IndexOf('/') < 0)
                {
                    string body;
                    using (var reader = new StreamReader(ctx.Request.InputStream, Encoding.UTF8))
                        body = reader.ReadToEnd();
                    reply = Encoding.UTF8.GetBytes(Api(path, body));
                }
                else
                {
                    type = "application/octet-stream";
                    reply = ctx.Request.HttpMethod == "GET" ? Storage(path) : null;
                    if (reply == null) { status = 404; reply = new byte[0]; }
                }
                ctx.Response.StatusCode = status;
                ctx.Response.ContentType = type;
                ctx.Response.ContentLength64 = reply.Length;
                ctx.Response.OutputStream.Write(reply, 0, reply.Length);
                ctx.Response.Close();
            }
            catch (Exception e)
            {
                Console.Error.WriteLine("GameServer: " + e.Message);
                try { ctx.Response.Abort(); } catch (Exception) { }
            }
        }

        /// <summary>
        /// One API call: the outer JSON names the uuid and carries the body, AES-encrypted with the key the
        /// client holds; the reply is encrypted with that same key and hands over the next one.
        /// </summary>
        public string Api(string apiName, string requestText)
        {
            lock (Game)
            {
                DateTime now = Game.Now();
                var outer = Json.Parse(requestText) as Dictionary<string, object>;
                if (!Game.IsApi(apiName)) return Error(500, "unknown api: " + apiName, now);
                if (outer == null) return Error(500, "the request is not a JSON object", now);
                string uuid = outer.ContainsKey("uuid") ? Convert.ToString(outer["uuid"]) : "";
                Session session;
                if (!sessions.TryGetValue(uuid, out session)) sessions[uuid] = session = new Session();

                // The client may still hold the previous key (a reply it could not finish) or, after a
                // reboot, the first one.
                string usedKey = null, cipherText = outer.GetValueOrDefault("body") as string;
                Dictionary<string, object> body = null;
                bool decrypted = false;
                foreach (string key in new[] { session.Key, session.PreviousKey, InitialKey })
                {
                    string plain = key == null || cipherText == null ? null : Cipher.Decrypt(cipherText, key);
                    decrypted |= plain != null;
                    body = plain == null ? null : Json.Parse(plain) as Dictionary<string, object>;
                    if (body != null) { usedKey = key; break; }
                }
                if (body == null && decrypted) return Error(500, "the request body is not a JSON object", now);
                if (body == null) return Error(257, "the request body could not be decrypted", now);

                Dictionary<string, object> result;
                try { result = Game.Call(apiName, uuid, outer, body, now); }
                catch (ApiError e) { return Error(e.Status, e.Message, now); }

                if (apiName == "gameInit" || session.Id == "") session.Id = NewToken(24);
                session.PreviousKey = usedKey;
                session.Key = NewToken(32);
                Game.State.Save(statePath);
                var inner = new Dictionary<string, object>
                {
                    { "message", "" }, { "session_id", session.Id }, { "encryption_key", session.Key }, { "result", result },
                };
                return Json.Write(new Dictionary<string, object>
                {
                    { "STATUS", 0 }, { "message", "" }, { "now", now }, { "body", Cipher.Encrypt(Json.Write(inner), usedKey) },
                });
            }
        }

        static string Error(int status, string message, DateTime now)
        {
            return Json.Write(new Dictionary<string, object> { { "STATUS", status }, { "message", message }, { "now", now } });
        }

        static string NewToken(int length)
        {
            const string chars = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789";
            var sb = new StringBuilder();
            for (int i = 0; i < length; i++) sb.Append(chars[RandomNumberGenerator.GetInt32(chars.Length)]);
            return sb.ToString();
        }

        // ---- asset-bundle storage: <root>/ab/<platform>/<rv>/<bundle> ----

        /// <summary>The offered bundles: each file under the bundle folder, with a hash of its content.</summary>
        List<string[]> Bundles()
        {
            var list = new List<string[]>();
            if (!Directory.Exists(bundleDir)) return list;
            foreach (string f in Directory.GetFiles(bundleDir).OrderBy(f => f, StringComparer.Ordinal))
                list.Add(new[] { Path.GetFileName(f), Convert.ToHexString(MD5.HashData(File.ReadAllBytes(f))).ToLowerInvariant() });
            return list;
        }

        /// <summary>
        /// The manifest bundle is named after the platform folder (one bundle a line, "name hash"); any other
        /// name is a bundle the manifest offers. Every resource version gets the same storage.
        /// </summary>
        byte[] Storage(string path)
        {
            string[] parts = path.Split('/');
            if (parts.Length != 4 || parts[0] != "ab") return null;
            string name = Uri.UnescapeDataString(parts[3]);
            if (name == parts[1]) return Encoding.UTF8.GetBytes(string.Join("\n", Game.Manifest));
            return Game.Manifest.Any(l => l.Split(' ')[0] == name) ? File.ReadAllBytes(Path.Combine(bundleDir, name)) : null;
        }
    }

    /// <summary>A request the server cannot serve: sent as this STATUS with the message.</summary>
    public sealed class ApiError : Exception
    {
        public readonly int Status;
        public ApiError(int status, string message) : base(message) { Status = status; }
    }
}
