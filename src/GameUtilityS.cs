using System;

/// <summary>
/// Value helpers shared by the battle effects and the table loaders.
/// </summary>
public static class GameUtilityS
{
    /// <summary>
    /// The bits of value that are set in mask (non-zero when any is).
    /// </summary>
    public static int SamplingBit(int value, int mask)
    {
        return value & mask;
    }

    /// <summary>
    /// The member of the enum type named by the text (case ignored).
    /// </summary>
    public static object StringToEnum(Type type, string text)
    {
        return Enum.Parse(type, text, true);
    }
}
