/*
 * Outcomes of a hit: damage, recovery, miss, shield or neglect, None default.
 */
using UnityEngine;

public enum HitJudgmentType
{
    None,
    Damage,
    Recovery,
    Miss,
    Shield,
    Neglect,
}
