// Stand-in for the game's server (not the game's code): the JSON and the cipher the client's protocol uses.
// Values are plain trees: Dictionary<string, object>, List<object>, long, double, string, bool, null.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Security.Cryptography;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace GameServer
{
    /// <summary>JSON text that is written into a reply as it stands (the master data file).</summary>
    public sealed class RawJson
    {
        public readonly string Text;
        public RawJson(string text) { Text = text; }
    }

    public static class Json
    {
        public const string DateFormat = "yyyy-MM-dd HH:mm:ss";

        /// <summary>Parses JSON text into a plain tree; null when the text is not JSON.</summary>
        public static object Parse(string text)
        {
            try
            {
                using (JsonDocument doc = JsonDocument.Parse(text))
                    return From(doc.RootElement);
            }
            catch (JsonException) { return null; }
            catch (ArgumentException) { return null; }
        }

        static object From(JsonElement e)
        {
            switch (e.ValueKind)
            {
                case JsonValueKind.Object:
                    var d = new Dictionary<string, object>();
                    foreach (JsonProperty p in e.EnumerateObject()) d[p.Name] = From(p.Value);
                    return d;
                case JsonValueKind.Array:
                    var l = new List<object>();
                    foreach (JsonElement x in e.EnumerateArray()) l.Add(From(x));
                    return l;
                case JsonValueKind.String: return e.GetString();
                case JsonValueKind.Number:
                    string raw = e.GetRawText();
                    long n;
                    if (raw.IndexOfAny(new[] { '.', 'e', 'E' }) < 0 && e.TryGetInt64(out n)) return n;
                    return e.GetDouble();
                case JsonValueKind.True: return true;
                case JsonValueKind.False: return false;
                default: return null;
            }
        }

        /// <summary>
        /// Writes a tree the way the client reads values: whole numbers without a decimal point, floats with
        /// one, dates as "yyyy-MM-dd HH:mm:ss" strings.
        /// </summary>
        public static string Write(object value)
        {
            var sb = new StringBuilder();
            Write(sb, value);
            return sb.ToString();
        }

        static void Write(StringBuilder sb, object v)
        {
            if (v == null) sb.Append("null");
            else if (v is RawJson) sb.Append(((RawJson)v).Text);
            else if (v is string) WriteString(sb, (string)v);
            else if (v is bool) sb.Append((bool)v ? "true" : "false");
            else if (v is double || v is float)
            {
                string s = Convert.ToDouble(v).ToString("R", CultureInfo.InvariantCulture);
                sb.Append(s);
                if (s.IndexOfAny(new[] { '.', 'E', 'e' }) < 0) sb.Append(".0");
            }
            else if (v is DateTime) WriteString(sb, ((DateTime)v).ToString(DateFormat, CultureInfo.InvariantCulture));
            else if (v is Enum) sb.Append(Convert.ToInt64(v).ToString(CultureInfo.InvariantCulture));
            else if (v is IConvertible && !(v is char)) sb.Append(Convert.ToDecimal(v).ToString(CultureInfo.InvariantCulture));
            else if (v is IDictionary)
            {
                sb.Append('{');
                bool first = true;
                foreach (DictionaryEntry e in (IDictionary)v)
                {
                    if (!first) sb.Append(',');
                    first = false;
                    WriteString(sb, Convert.ToString(e.Key, CultureInfo.InvariantCulture));
                    sb.Append(':');
                    Write(sb, e.Value);
                }
                sb.Append('}');
            }
            else if (v is IEnumerable)
            {
                sb.Append('[');
                bool first = true;
                foreach (object x in (IEnumerable)v)
                {
                    if (!first) sb.Append(',');
                    first = false;
                    Write(sb, x);
                }
                sb.Append(']');
            }
            else WriteString(sb, v.ToString());
        }

        static readonly JsonSerializerOptions Plain = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

        static void WriteString(StringBuilder sb, string s) { sb.Append(JsonSerializer.Serialize(s, Plain)); }
    }

    /// <summary>
    /// The client's wire cipher (src/Encryption.cs): AES-256-CBC, PKCS7, a zero IV, the key string's UTF-8
    /// bytes cut or zero-padded to 32, standard Base64.
    /// </summary>
    public static class Cipher
    {
        static Aes Create(string key)
        {
            var keyBytes = new byte[32];
            byte[] k = Encoding.UTF8.GetBytes(key ?? "");
            Array.Copy(k, keyBytes, Math.Min(k.Length, 32));
            Aes aes = Aes.Create();
            aes.Mode = CipherMode.CBC;
            aes.Padding = PaddingMode.PKCS7;
            aes.Key = keyBytes;
            aes.IV = new byte[16];
            return aes;
        }

        public static string Encrypt(string text, string key)
        {
            using (Aes aes = Create(key))
            using (ICryptoTransform t = aes.CreateEncryptor())
            {
                byte[] plain = Encoding.UTF8.GetBytes(text);
                return Convert.ToBase64String(t.TransformFinalBlock(plain, 0, plain.Length));
            }
        }

        /// <summary>Null when the text is not Base64 or was not encrypted with this key.</summary>
        public static string Decrypt(string base64, string key)
        {
            try
            {
                byte[] data = Convert.FromBase64String(base64);
                using (Aes aes = Create(key))
                using (ICryptoTransform t = aes.CreateDecryptor())
                    return new UTF8Encoding(false, true).GetString(t.TransformFinalBlock(data, 0, data.Length));
            }
            catch (FormatException) { return null; }
            catch (CryptographicException) { return null; }
            catch (ArgumentException) { return null; }
        }
    }
}
