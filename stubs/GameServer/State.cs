// Stand-in for the game's server (not the game's code): what the server keeps between its starts, its
// players, the next user id and each uuid's session, in a state file read when it starts.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace GameServer
{
    /// <summary>A uuid's session: the key its next request is encrypted with, the one before it, the session_id.</summary>
    public sealed class Session { public string Key = Server.InitialKey, PreviousKey, Id = ""; }

    public sealed class State
    {
        public uint NextUserId = 1;
        public Dictionary<string, PlayerState> Players = new Dictionary<string, PlayerState>();
        public Dictionary<string, Session> Sessions = new Dictionary<string, Session>();

        /// <summary>Every public field of the state and the classes in it; an `object` is a plain tree (Json.cs).</summary>
        static readonly JsonSerializerOptions Options = new JsonSerializerOptions { IncludeFields = true, Converters = { new PlainTree() } };

        /// <summary>The state in the file, or a new one when there is no file (or none is named).</summary>
        public static State Load(string path)
        {
            return path != null && File.Exists(path) ? JsonSerializer.Deserialize<State>(File.ReadAllText(path), Options) : new State();
        }

        /// <summary>Writes the state to the file (none when no file is named), whole or not at all.</summary>
        public void Save(string path)
        {
            if (path == null) return;
            File.WriteAllText(path + ".new", JsonSerializer.Serialize(this, Options));
            File.Move(path + ".new", path, true);
        }

        sealed class PlainTree : JsonConverter<object>
        {
            public override object Read(ref Utf8JsonReader reader, Type type, JsonSerializerOptions options)
            {
                using (JsonDocument doc = JsonDocument.ParseValue(ref reader))
                    return Json.Parse(doc.RootElement.GetRawText());
            }

            public override void Write(Utf8JsonWriter writer, object value, JsonSerializerOptions options) { writer.WriteRawValue(Json.Write(value)); }
        }
    }
}
