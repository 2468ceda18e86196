/*
 * Two obsolete enums, one for item kinds and one for vehicle crafting materials; every member has
 * an explicit number, and any use of either type raises a deprecation warning with the Japanese
 * message.
 */
using System;

/// <summary>
/// アイテム種別
/// </summary>
[Obsolete("ItemTypeは非推奨です。")]
public enum ItemType
{
	None                      = 0,
	Gold                      = 1,
	StaminaCandy              = 2,
	StaminaCake               = 3,
	MonthlyGemPresent         = 4,
	MonthlyPremiumGachaPresent= 5,
	StartDash                 = 6,
	MonthlyBoost              = 7,
	Gem                       = 8,
	LeagueBerthTicket         = 9,
	NormalGachaTicket         = 10,
	EventGachaTicket          = 11,
    Event2GachaTicket          = 12,
	DragonGachaTicket         = 13,
	PremiumGachaTicket        = 14,
    // ↓ ENUMのINDEXが変わってしまうと進行不可能になる
    //  Rarity_?GachaTicketTypeは直ではなく末尾に追記する

    Rarity4GachaTicket        = 15, 
    Rarity5GachaTicket        = 16, 
    Rarity6GachaTicket        = 17,


    /// <summary>
    /// Numbers run consecutively from 0 to 23 with no gaps.
    /// </summary>
    DefensePoint          = 18,
    ChampionPoint         = 19,
    FriendPoint           = 20,
    SummonBeast           = 21,       // 召喚獣
    Vehicle               = 22,       // 乗り物



    VehiclesMaterial      = 23,       // 乗り物クラフト素材






}

[Obsolete("ItemTypeは非推奨です。")]
public enum ItemVehiclesMaterialType
{
    None      = 0,         // データが存在したらアイテム画像が表示されなかったりバグる
    /// <summary>
    /// Materials are numbered 1 to 3 after None.
    /// </summary>
    Piggi     = 1,         
    Unicorn   = 2,         
    Dragon    = 3,         
}
