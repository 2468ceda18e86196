/*
 * Summoner control mode, manual or auto, with None at zero.
 */
using UnityEngine;

public enum PlayerSummonerControlType
{
    None,
    Manual,             //マニュアル
    Auto,               //オート
}
