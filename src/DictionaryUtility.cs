using System.Collections.Generic;

/// <summary>
/// Dictionary helpers for parsed JSON.
/// </summary>
public static class DictionaryUtility
{
    /// <summary>
    /// True when the dictionary exists and holds the key.
    /// </summary>
    public static bool ContainsStringKey(string key, Dictionary<string, object> dic)
    {
        return dic != null && key != null && dic.ContainsKey(key);
    }
}
