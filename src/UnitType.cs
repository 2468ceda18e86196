/*
 * Unit roles, battle unit or summoner unit, with None at zero.
 */
using UnityEngine;

public enum UnitType
{
    None,
    BattleUnit,          //戦闘ユニット
    SummonerUnit,        //召喚者ユニット
}
