namespace PEJson
{
    public static class JsonBaseImpl
    {
        /// <summary>
        /// Writes obj as JSON with every non-ASCII character escaped as \uXXXX, so the text is
        /// the same bytes in any encoding. pretty breaks lines and indents.
        /// </summary>
        public static string ToEscapedJson(object obj, bool pretty)
        {
            return PLMiniJSON.Json.Serializer.Serialize(obj, pretty, true);
        }
    }
}
