using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Text;
using System.Text.Json;
using PEJson;

namespace PLMiniJSON
{
    /// <summary>
    /// Reads JSON into Dictionary&lt;string, object&gt;, List&lt;object&gt;, long, double, string,
    /// bool and null, and writes such trees and JsonBase objects back as JSON.
    /// </summary>
    public class Json
    {
        /// <summary>
        /// Whole numbers become long, other numbers double. Gives null when the text is not JSON.
        /// </summary>
        public static object Deserialize(string json)
        {
            if (json == null)
            {
                return null;
            }
            try
            {
                using (JsonDocument document = JsonDocument.Parse(json))
                {
                    return ToObject(document.RootElement);
                }
            }
            catch (JsonException)
            {
                return null;
            }
        }

        /// <summary>
        /// pretty breaks lines and indents; non-ASCII characters are written as they are.
        /// </summary>
        public static string Serialize(object obj, bool pretty)
        {
            return Serializer.Serialize(obj, pretty);
        }

        private static object ToObject(JsonElement element)
        {
            switch (element.ValueKind)
            {
                case JsonValueKind.Object:
                    var dic = new Dictionary<string, object>();
                    foreach (JsonProperty property in element.EnumerateObject())
                    {
                        dic[property.Name] = ToObject(property.Value);
                    }
                    return dic;
                case JsonValueKind.Array:
                    var list = new List<object>();
                    foreach (JsonElement item in element.EnumerateArray())
                    {
                        list.Add(ToObject(item));
                    }
                    return list;
                case JsonValueKind.String:
                    return element.GetString();
                case JsonValueKind.Number:
                    long whole;
                    if (element.GetRawText().IndexOfAny(new char[] { '.', 'e', 'E' }) < 0 && element.TryGetInt64(out whole))
                    {
                        return whole;
                    }
                    return element.GetDouble();
                case JsonValueKind.True:
                    return true;
                case JsonValueKind.False:
                    return false;
                default:
                    return null;
            }
        }

        /// <summary>
        /// The one JSON writer of the game (JsonBaseImpl.ToEscapedJson hands on to it).
        /// </summary>
        public sealed class Serializer
        {
            private StringBuilder builder = new StringBuilder();
            private bool pretty;
            private bool escapeNonAscii;
            private int indent;

            private Serializer(bool pretty, bool escapeNonAscii)
            {
                this.pretty = pretty;
                this.escapeNonAscii = escapeNonAscii;
            }

            /// <summary>
            /// pretty breaks lines and indents with tabs (for logs); escapeNonAscii writes every
            /// character above '~' as \uXXXX, so the text is plain ASCII.
            /// </summary>
            public static string Serialize(object obj, bool pretty, bool escapeNonAscii = false)
            {
                var serializer = new Serializer(pretty, escapeNonAscii);
                serializer.SerializeValue(obj);
                return serializer.builder.ToString();
            }

            private void SerializeValue(object value)
            {
                if (value == null)
                {
                    builder.Append("null");
                }
                else if (value is string || value is char)
                {
                    SerializeString(value.ToString());
                }
                else if (value is bool)
                {
                    builder.Append((bool)value ? "true" : "false");
                }
                else if (value is IDictionary)
                {
                    var members = new List<KeyValuePair<string, object>>();
                    foreach (DictionaryEntry entry in (IDictionary)value)
                    {
                        members.Add(new KeyValuePair<string, object>(entry.Key.ToString(), entry.Value));
                    }
                    SerializeObject(members);
                }
                else if (value is IList)
                {
                    SerializeArray((IList)value);
                }
                else if (value is JsonBaseIliegalType)
                {
                    SerializeValue(((JsonBaseIliegalType)value).Serialize());
                }
                else if (value is JsonBase)
                {
                    SerializeObject(FieldsOf(value));
                }
                else if (value is DateTime)
                {
                    // The form JsonUtil reads back.
                    SerializeString(((DateTime)value).ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture));
                }
                else if (value is float || value is double)
                {
                    string number = value is float
                        ? ((float)value).ToString("R", CultureInfo.InvariantCulture)
                        : ((double)value).ToString("R", CultureInfo.InvariantCulture);
                    builder.Append(number);
                    // Keeps a decimal point, so the number is read back as double, not long.
                    if (number.IndexOfAny(new char[] { '.', 'E' }) < 0)
                    {
                        builder.Append(".0");
                    }
                }
                else if (value is int || value is uint || value is long || value is ulong
                    || value is short || value is ushort || value is byte || value is sbyte)
                {
                    builder.Append(Convert.ToString(value, CultureInfo.InvariantCulture));
                }
                else
                {
                    SerializeString(value.ToString());
                }
            }

            /// <summary>
            /// The fields of a JsonBase: the public ones, or the private ones when the class has no
            /// public field (VersionInfo). The key is the JsonName or the field name.
            /// </summary>
            private static List<KeyValuePair<string, object>> FieldsOf(object obj)
            {
                FieldInfo[] fields = obj.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance);
                if (fields.Length == 0)
                {
                    fields = obj.GetType().GetFields(BindingFlags.NonPublic | BindingFlags.Instance);
                }
                var members = new List<KeyValuePair<string, object>>();
                foreach (FieldInfo field in fields)
                {
                    members.Add(new KeyValuePair<string, object>(JsonUtil.KeyOf(field), field.GetValue(obj)));
                }
                return members;
            }

            private void SerializeObject(List<KeyValuePair<string, object>> members)
            {
                if (members.Count == 0)
                {
                    builder.Append("{}");
                    return;
                }
                builder.Append('{');
                indent++;
                for (int i = 0; i < members.Count; i++)
                {
                    if (i > 0)
                    {
                        builder.Append(',');
                    }
                    NewLine();
                    SerializeString(members[i].Key);
                    builder.Append(pretty ? ": " : ":");
                    SerializeValue(members[i].Value);
                }
                indent--;
                NewLine();
                builder.Append('}');
            }

            private void SerializeArray(IList array)
            {
                if (array.Count == 0)
                {
                    builder.Append("[]");
                    return;
                }
                builder.Append('[');
                indent++;
                for (int i = 0; i < array.Count; i++)
                {
                    if (i > 0)
                    {
                        builder.Append(',');
                    }
                    NewLine();
                    SerializeValue(array[i]);
                }
                indent--;
                NewLine();
                builder.Append(']');
            }

            private void NewLine()
            {
                if (pretty)
                {
                    builder.Append('\n');
                    builder.Append('\t', indent);
                }
            }

            private void SerializeString(string str)
            {
                builder.Append('"');
                foreach (char c in str)
                {
                    switch (c)
                    {
                        case '"':
                            builder.Append("\\\"");
                            break;
                        case '\\':
                            builder.Append("\\\\");
                            break;
                        case '\b':
                            builder.Append("\\b");
                            break;
                        case '\f':
                            builder.Append("\\f");
                            break;
                        case '\n':
                            builder.Append("\\n");
                            break;
                        case '\r':
                            builder.Append("\\r");
                            break;
                        case '\t':
                            builder.Append("\\t");
                            break;
                        default:
                            if (c < ' ' || (escapeNonAscii && c > '~'))
                            {
                                builder.Append("\\u");
                                builder.Append(((int)c).ToString("x4"));
                            }
                            else
                            {
                                builder.Append(c);
                            }
                            break;
                    }
                }
                builder.Append('"');
            }
        }
    }
}
