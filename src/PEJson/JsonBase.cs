namespace PEJson
{
    /// <summary>
    /// Base of the classes that JsonUtil builds from JSON and PLMiniJSON's Serializer writes as JSON
    /// objects, one member per field.
    /// </summary>
    public class JsonBase
    {
    }
}
