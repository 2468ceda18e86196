/// <summary>
/// Shop item kinds with fixed values, None 0 through Gacha 3.
/// </summary>
public enum ShopItemType
{
    None = 0,
    Item = 1,
    Unit = 2,
    Gacha = 3
}
