namespace PEJson
{
    /// <summary>
    /// A class that is not a JSON object (e.g. api_json.pvp_player, a JSON array): JsonUtil hands
    /// it the parsed value to read, and the Serializer writes what Serialize returns.
    /// </summary>
    public interface JsonBaseIliegalType
    {
        void Build(object o);

        object Serialize();
    }
}
