using System;


/// <summary>
/// Store display process type 
/// </summary>
public enum ShopType
{
    /// <summary>
    /// Explicit values; Premium at 7 is the highest.
    /// </summary>
    None = 0,
    Random = 1,
    Gacha = 2,
    Friend = 3,
    Champion = 4,
    Defender = 5,
    Gem  = 6,
    Premium = 7
}
