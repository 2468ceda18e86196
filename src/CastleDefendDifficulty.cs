/*
 * Difficulty levels with explicit, uneven values: 0, 1, 3, 6 and 10.
 */
using UnityEngine;

public enum CastleDefendDifficulty
{
    None      = 0,
    Easy      = 1,
    Normal    = 3,
    Hard      = 6,
    VeryHard  = 10,
}
