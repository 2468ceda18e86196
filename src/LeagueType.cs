/*
 * League tiers numbered Bronze 1 through Champions 6, None zero.
 */
using UnityEngine;

public enum LeagueType
{
    None,
    Bronze,
    Silver,
    Gold,
    Crystal,
    Master,
    Champions,
}
