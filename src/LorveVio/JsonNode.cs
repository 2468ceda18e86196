using System.Collections;
using System.Collections.Generic;

namespace LorveVio
{
    /// <summary>
    /// One value of the tree PLMiniJSON.Json.Deserialize gives (Dictionary, List, long, double,
    /// string, bool or null), with lookups that give null instead of throwing.
    /// </summary>
    public class JsonNode
    {
        private object _Value;

        private JsonNode(object value)
        {
            _Value = value;
        }

        /// <summary>
        /// Gives null when the text is not JSON.
        /// </summary>
        public static JsonNode Parse(string json)
        {
            object value = PLMiniJSON.Json.Deserialize(json);
            if (null == value)
            {
                return null;
            }
            return new JsonNode(value);
        }

        // Member of an object; null when the key is missing or this is not an object.
        public JsonNode this[string key]
        {
            get
            {
                var dic = _Value as Dictionary<string, object>;
                object value;
                if (null == dic || !dic.TryGetValue(key, out value))
                {
                    return null;
                }
                return new JsonNode(value);
            }
        }

        // Element of an array; null when out of range or this is not an array.
        public JsonNode this[int index]
        {
            get
            {
                var list = _Value as List<object>;
                if (null == list || index < 0 || index >= list.Count)
                {
                    return null;
                }
                return new JsonNode(list[index]);
            }
        }

        // Number of members or elements; 0 for a single value.
        public int Count
        {
            get
            {
                var collection = _Value as ICollection;
                return null != collection ? collection.Count : 0;
            }
        }

        // The value as T (e.g. string, Int64?); default(T) when it is of another type.
        public T Get<T>()
        {
            if (_Value is T)
            {
                return (T)_Value;
            }
            return default(T);
        }

        public object GetObject()
        {
            return _Value;
        }
    }
}
