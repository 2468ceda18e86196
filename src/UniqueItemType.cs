/// <summary>
/// Currency and point kinds, None at zero, RealMoney through ChampionsPoint following.
/// </summary>
public enum UniqueItemType
{
    None,           // データが存在したらアイテム画像が表示されなかったりバグる
    RealMoney,      // 購入時に必要なやつ
    Gem,            // 購入時に必要なやつ
    Gold,           // 購入時に必要なやつ
    FriendPoint,
    DefensePoint,
    ChampionsPoint
}
