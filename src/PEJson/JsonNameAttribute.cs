using System;

namespace PEJson
{
    /// <summary>
    /// Gives the JSON key of a field; a field without it uses its own name as the key.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class JsonNameAttribute : Attribute
    {
        public string Name { get; private set; }

        public JsonNameAttribute(string name)
        {
            Name = name;
        }
    }

    /// <summary>
    /// The same role as JsonName, under another name. Every field is optional to JsonUtil (a
    /// missing key leaves the field as it is), so the two flags change nothing.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class JsonFieldAttribute : JsonNameAttribute
    {
        public JsonFieldAttribute(string name, bool optional, bool nullable) : base(name)
        {
        }
    }
}
