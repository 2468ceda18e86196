using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace PEJson
{
    /// <summary>
    /// Builds JsonBase classes from the tree PLMiniJSON.Json.Deserialize gives. Fields are filled
    /// by PlayerUpdateUtil from their declared types; this class adds the kinds of value that are
    /// not single numbers, strings or dates.
    /// </summary>
    public static class JsonUtil
    {
        public static T Build<T>(IDictionary dic)
        {
            if (dic == null)
            {
                return default(T);
            }
            return (T)BuildValue(typeof(T), dic);
        }

        public static T[] BuildArray<T>(List<object> list)
        {
            if (list == null)
            {
                return null;
            }
            return (T[])BuildValue(typeof(T[]), list);
        }

        /// <summary>
        /// Gives null when the text is not JSON or not a JSON object.
        /// </summary>
        public static T BuildFromString<T>(string json)
        {
            return Build<T>(PLMiniJSON.Json.Deserialize(json) as IDictionary);
        }

        public static string HashToString(IDictionary dic)
        {
            return PLMiniJSON.Json.Serialize(dic, false);
        }

        /// <summary>
        /// The JSON key of a field: the name in its JsonName (or JsonField) attribute, else its own name.
        /// </summary>
        internal static string KeyOf(FieldInfo field)
        {
            var attribute = (JsonNameAttribute)Attribute.GetCustomAttribute(field, typeof(JsonNameAttribute));
            return attribute != null ? attribute.Name : field.Name;
        }

        /// <summary>
        /// Converts a parsed value that is not a single number, string or date to type: nested
        /// JsonBase objects, JsonBaseIliegalType, arrays, List, Dictionary with string keys. Gives
        /// null when the value does not fit the type.
        /// </summary>
        internal static object BuildValue(Type type, object value)
        {
            // A value that already has the type, e.g. for an object field, is kept as parsed.
            if (type.IsInstanceOfType(value))
            {
                return value;
            }
            if (typeof(JsonBaseIliegalType).IsAssignableFrom(type))
            {
                var illegal = (JsonBaseIliegalType)Activator.CreateInstance(type, true);
                illegal.Build(value);
                return illegal;
            }

            var list = value as IList;
            if (list != null && (type.IsArray || IsGeneric(type, typeof(List<>))))
            {
                Type elementType = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
                Array array = Array.CreateInstance(elementType, list.Count);
                for (int i = 0; i < list.Count; i++)
                {
                    array.SetValue(PlayerUpdateUtil.ToType(elementType, list[i]), i);
                }
                return type.IsArray ? array : Activator.CreateInstance(type, array);
            }

            var dic = value as IDictionary;
            if (dic != null && IsGeneric(type, typeof(Dictionary<,>)) && type.GetGenericArguments()[0] == typeof(string))
            {
                Type valueType = type.GetGenericArguments()[1];
                var result = (IDictionary)Activator.CreateInstance(type);
                foreach (DictionaryEntry entry in dic)
                {
                    result[entry.Key.ToString()] = PlayerUpdateUtil.ToType(valueType, entry.Value);
                }
                return result;
            }
            if (dic != null && typeof(JsonBase).IsAssignableFrom(type))
            {
                object instance = Activator.CreateInstance(type, true);
                var row = dic as Dictionary<string, object>;
                if (row == null)
                {
                    // Another kind of dictionary (e.g. from a plugin) is copied with string keys.
                    row = new Dictionary<string, object>();
                    foreach (DictionaryEntry entry in dic)
                    {
                        row[entry.Key.ToString()] = entry.Value;
                    }
                }
                PlayerUpdateUtil.Update(row, instance);
                return instance;
            }
            return null;
        }

        private static bool IsGeneric(Type type, Type definition)
        {
            return type.IsGenericType && type.GetGenericTypeDefinition() == definition;
        }
    }
}
